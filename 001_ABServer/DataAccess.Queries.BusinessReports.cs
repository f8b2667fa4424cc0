using System;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The business reports (Rpt_*): ledgers and statements of parties, the trial balance and the
    /// balance sheet, outstanding bills, registers of documents, stock and GST. As
    /// FABReportService.GetReportData runs them: @0 enterprise, @1 company, @2 from date, @3 to
    /// date, @4 a condition pasted in (the menu's own, on the aliases each statement names);
    /// statements that ABReportService runs with other parameters say so where they stand.
    /// Postings (et_transaction_master) of approved documents are summed whole: a cancellation
    /// leaves the original and adds the opposite rows, so a cancelled voucher nets to nothing.
    /// Debit is 0, credit 1.
    /// </summary>
    partial class DataAccess
    {
        #region Fragments

        /// <summary>Debits less credits of the postings of alias t (amount, or cur_amount).</summary>
        static string Signed(string t, string column = "amount")
        {
            return " (case when " + t + ".debit_credit = " + (int)AbDebitCredit.Debit + " then " + t + "." + column + " else -" + t + "." + column + " end) ";
        }

        static string DebitOf(string t, string column = "amount")
        {
            return " (case when " + t + ".debit_credit = " + (int)AbDebitCredit.Debit + " then " + t + "." + column + " else 0 end) ";
        }

        static string CreditOf(string t, string column = "amount")
        {
            return " (case when " + t + ".debit_credit = " + (int)AbDebitCredit.Credit + " then " + t + "." + column + " else 0 end) ";
        }

        /// <summary>
        /// The postings the books count, of alias t: those of approved documents (a rejected voucher
        /// keeps its rows, marked rejected), as the trial balance and the dashboards count them.
        /// </summary>
        static string Approved(string t)
        {
            return " and " + t + ".approval_status = " + (int)AbApprovalStatus.Approved + " ";
        }

        /// <summary>
        /// The rows of alias t but those of a cancelled document: a cancel keeps the document's rows
        /// at cancel_flag 0 and adds its reversal at 1 (in et_transaction_master, or the table
        /// given), so a figure of the rows at 0 alone still counts the document.
        /// </summary>
        internal static string NotCancelled(string t, string table = "et_transaction_master")
        {
            return " and not exists (select 1 from " + table + " c where c.company_id = " + t + ".company_id and c.vid = " + t + ".vid and c.cancel_flag = 1) ";
        }

        /// <summary>
        /// The barcode rows (et_barcode, alias t) of lines that moved stock (et_stock of the document and line): a line whose
        /// stock its parent posted (a bill's from a challan's or GRN's, a challan's from a bill's) keeps its barcodes but moves none.
        /// Items that never post stock (services, raw material and composition based items, as FABStockPosting.Save skips them) count every row.
        /// </summary>
        internal static string MovedStock(string t)
        {
            return " and (exists (select 1 from et_stock m where m.company_id = " + t + ".company_id and m.vid = " + t + ".vid and m.detail_id = " + t + ".detail_id) or exists (select 1 from mst_item mi where mi.id = " + t + ".item_id and (mi.type = "
                + (int)AbItemType.Service + " or mi.item_mode in (" + (int)AbItemMode.RawMaterialBasedItem + ", " + (int)AbItemMode.CompositionBasedItem + ")))) ";
        }

        /// <summary>The rows of alias t from the from date (@2) to the end of the to date (@3).</summary>
        static string InPeriod(string t)
        {
            return " " + t + ".vdate >= @2 and " + t + ".vdate < date_add(@3, interval 1 day) ";
        }

        /// <summary>
        /// A party (P) as the statements show it: name, codes, phone and mail, the billing address
        /// with its city and state (PS, PC).
        /// </summary>
        const string ReportPartyColumns = " P.id as PartyID, P.id as party_id, P.name as Party, P.print_name as party_print_name, P.code as PartyCode, " +
            " P.billing_phone as CellNo, P.billing_email as Email, P.billing_address as address, P.billing_country as country_name, PS.name as state_name, " +
            " PC.name as city_name, P.billing_pin as pin, concat_ws(', ', nullif(P.billing_address, ''), PC.name, PS.name, nullif(P.billing_pin, '')) as full_address, " +
            " P.contact_person, P.pan, P.udf1 as party_udf1, P.udf2 as party_udf2, P.udf3 as party_udf3, P.udf4 as party_udf4, P.udf5 as party_udf5, " +
            " P.party_gst_no as gst, P.sales_executive_id as salesman_id, P.territory_id ";

        const string ReportPartyJoins = " left outer join mst_state PS on PS.id = P.billing_state_id left outer join mst_city PC on PC.id = P.billing_city_id ";

        /// <summary>
        /// The ledger a posting (TM) goes against: its contra ledger, else the largest posting of
        /// the other side of the same voucher.
        /// </summary>
        const string ContraLedgerName = " ifnull(CL.name, (select L2.name from et_transaction_master T2 inner join mst_ledger L2 on L2.id = T2.gl_id " +
            " where T2.company_id = TM.company_id and T2.vid = TM.vid and T2.debit_credit <> TM.debit_credit order by T2.amount desc limit 1)) ";

        /// <summary>
        /// Document kinds for IN lists (each at least one number): PurchaseSide every kind of the
        /// purchase side but the goods return note (it moves the goods only: the return made from
        /// it counts), Purchases those without the returns and notes, ReturnsAndNotes the
        /// returns, credit and debit notes of either side, DebitNotes the debit notes, Supplies the
        /// outward supplies: the sales side but its challans (an invoice of a challan is one), so no
        /// stock document (material issue, stock transfer, job-work challan); GoodsOnly the documents that only move goods (no
        /// bill: a goods return note, a jobber challan, a stock adjustment), an invoice of a challan not among them.
        /// </summary>
        internal static string PurchaseSide { get { return purchase_side ?? (purchase_side = Vtypes(v => IsPurchaseSide(v))); } }
        internal static string Purchases { get { return purchases ?? (purchases = Vtypes(v => IsPurchaseSide(v) && !NameHas(v, "return", "credit", "debit"))); } }
        internal static string ReturnsAndNotes { get { return returns_and_notes ?? (returns_and_notes = Vtypes(v => NameHas(v, "return", "credit", "debit"))); } }
        internal static string DebitNotes { get { return debit_notes ?? (debit_notes = Vtypes(v => NameHas(v, "debit"))); } }
        internal static string Supplies { get { return supplies ?? (supplies = Vtypes(v => !IsPurchaseSide(v) && ABConvertBusiness.GetSalesOrPurchase(v) == AbSalesPurchase.Sales && (!NameHas(v, "challan") || NameHas(v, "invoice")))); } }
        internal static string GoodsOnly { get { return goods_only ?? (goods_only = Vtypes(v => ABConvertBusiness.MovesGoodsOnly(v) && !NameHas(v, "invoice"))); } }
        static string purchase_side, purchases, returns_and_notes, debit_notes, supplies, goods_only;
        static ILookup<int, string> menu_names;

        internal static bool IsPurchaseSide(AbMenuMaster v)
        {
            return ABConvertBusiness.GetSalesOrPurchase(v) == AbSalesPurchase.Purchase && v != AbMenuMaster.GOOD_RETURN_NOTES || v == AbMenuMaster.FormInvoiceImport || v == AbMenuMaster.FormInvoiceArrival;
        }

        /// <summary>Whether one of the names of a menu number holds one of the words.</summary>
        internal static bool NameHas(AbMenuMaster v, params string[] words)
        {
            if (menu_names == null)
            {
                string[] names = Enum.GetNames(typeof(AbMenuMaster));
                menu_names = names.ToLookup(n => (int)Enum.Parse(typeof(AbMenuMaster), n));
            }
            return menu_names[(int)v].Any(n => words.Any(w => n.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        static string Vtypes(Func<AbMenuMaster, bool> pick)
        {
            var list = Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Select(v => (int)v).Where(v => v > 0 && v <= 1000).Distinct()
                .Where(v => pick((AbMenuMaster)v)).OrderBy(v => v).ToList();
            return list.Count == 0 ? "0" : string.Join(", ", list);
        }

        #endregion

        static void PopulateGetBusinessReports()
        {
            PopulateGetReportsLedger();
            PopulateGetReportsAccounts();
            PopulateGetReportsOutstanding();
            PopulateGetReportsRegisters();
            PopulateGetReportsStock();
            PopulateGetReportsGST();
            PopulateGetReportsMasters();
        }

        /// <summary>The party and item masters as lists (@4: the menu's condition on P or I).</summary>
        static void PopulateGetReportsMasters()
        {
            // Each party with its addresses, people, ledger, balance on @3 and its last bill (days since, filled by the report).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PartyMaster, new Query(
                "select P.id as voucher_id, P.master_type as ZoomType, " + ReportPartyColumns + ", P.master_type, P.shipping_address, P.shipping_pin, P.tan, P.cin, P.msme_no, " +
                " P.credit_limit, P.max_credit_days, P.inactive, L.name as ledger_name, PCG.name as party_category_name, SE.name as salesman_name, T.name as territory_name, " +
                " ifnull((select sum(" + Signed("tm") + ") from et_transaction_master tm where tm.company_id = @1 and tm.party_id = P.id and tm.vdate < date_add(@3, interval 1 day)" + Approved("tm") + "), 0) as balance, " +
                " (select max(i.vdate) from tr_invoice i where i.company_id = @1 and i.party_id = P.id and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") as last_bill_date, " +
                " 0 as days " +
                " from mst_party P " + ReportPartyJoins + " left outer join mst_ledger L on L.id = P.under_ledger_id left outer join mst_party_category PCG on PCG.id = P.party_category_id " +
                " left outer join mst_sales_executive SE on SE.id = P.sales_executive_id left outer join mst_territory T on T.id = P.territory_id " +
                " where P.enterprise_id = @0 and P.company_id in (@company_ids) @4 order by P.name"));
            // Each item with its group, category, brand, units, HSN, rates and stock on @3.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_ItemMaster, new Query(
                "select I.id as voucher_id, I.id as item_id, " + (int)AbMenuMaster.Item + " as ZoomType, I.name as item_name, I.code as item_code, I.print_name, I.group_id as item_group_id, " +
                " I.group_name, I.item_category_id, I.category_name, I.brand_id, I.brand_name, I.stock_unit_name, I.pack_unit_name, I.hsn_code, I.barcode, I.sales_rate, " +
                " I.purchase_rate, I.mrp, I.wholesale_rate, I.dealer_rate, I.minimum_level, I.maximum_level, I.udf1, I.udf2, I.udf3, I.udf4, I.udf5, I.inactive, '' as mapping_code, " +
                " ifnull((select sum(" + StockSigned("s") + ") from et_stock s where s.company_id = @1 and s.item_id = I.id and ifnull(s.with_jobber, 0) = 0 " +
                " and s.vdate < date_add(@3, interval 1 day)), 0) as balance " +
                " from mst_item_view I where I.enterprise_id = @0 and I.company_id in (@company_ids) @4 order by I.name"));
        }

        #region Ledgers and statements

        static void PopulateGetReportsLedger()
        {
            // The company as a statement heads it (ABReportService: @0 company, @1 from, @2 to, @3 the user).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CompanyInfo, new Query(
                "select EC.id as company_id, ifnull(C.company_name, EC.company_name) as company_name, EC.code as company_code, C.print_name as company_print_name, " +
                " C.short_name, ifnull(C.print_address, C.address) as address, ifnull(C.city_name, EC.city) as city_name, ifnull(C.state_name, EC.state) as state_name, " +
                " ifnull(C.country, EC.country) as country, ifnull(C.pin, EC.pin) as pin, C.phone, C.email, C.website, C.vat_gst_no as gst_no, C.pan, C.tan, C.cin, " +
                " C.company_logo, @1 as period_from, @2 as period_to, trim(concat(ifnull(U.first_name, ''), ' ', ifnull(U.last_name, ''))) as user_name " +
                " from enterprise.ent_company EC left outer join ent_company C on C.id = EC.id left outer join enterprise.ent_user U on U.id = @3 " +
                " where EC.id = @0"));

            // The postings of parties in the period, one row each (@4: the party kind, 0 for all;
            // @5: the caller's condition on P, TM). FABReportService puts the opening rows
            // (Rpt_PartyLedgerOpeningClosing) before each party's rows.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PartyLedger, new Query(
                "select " + ReportPartyColumns + ", TM.vid as voucher_id, TM.detail_id, TM.vtype as ZoomType, '' as voucher_name, TM.vdate as VDate, " +
                " TM.vno as VNo, TM.vno as Voucher_no, TM.remark as Remark, '' as item_description, TM.ref_doc_no, TM.currency_code, TM.branch_id, LOC.name as location_name, " +
                " TM.gl_id, GL.name as ledger_name, TM.sub_party_id, " + ContraLedgerName + " as ContraLedger, " + ContraLedgerName + " as ContraLedgerWithoutNarration, " +
                " CP.name as ContraParty, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name, " +
                DebitOf("TM") + " as Debit, " + CreditOf("TM") + " as Credit, TM.debit_credit as Debit_Credit, " + Signed("TM") + " as Net, cast(0 as decimal(20,6)) as Balance, " +
                DebitOf("TM", "cur_amount") + " as CurDebit, " + CreditOf("TM", "cur_amount") + " as CurCredit, " + Signed("TM", "cur_amount") + " as CurNet, " +
                " cast(0 as decimal(20,6)) as CurBalance " +
                " from et_transaction_master TM inner join mst_party P on P.id = TM.party_id " + ReportPartyJoins +
                " left outer join mst_ledger GL on GL.id = TM.gl_id left outer join mst_ledger CL on CL.id = TM.contra_glid left outer join mst_party CP on CP.id = TM.contra_party_id " +
                " left outer join mst_location LOC on LOC.id = TM.branch_id " +
                " left outer join mst_ledger_attributes A1 on A1.id = TM.attribute1_id left outer join mst_ledger_attributes A2 on A2.id = TM.attribute2_id " +
                " left outer join mst_ledger_attributes A3 on A3.id = TM.attribute3_id left outer join mst_ledger_attributes A4 on A4.id = TM.attribute4_id " +
                " left outer join mst_ledger_attributes A5 on A5.id = TM.attribute5_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and " + InPeriod("TM") + Approved("TM") + " and (@4 = 0 or P.master_type = @4 or ifnull(P.is_common, 0) = 1) @5 " +
                " order by P.name, P.id, TM.vdate, TM.debit_credit desc, TM.vno"));

            // The item lines of a party ledger's documents (invoices and challans: inv, P): @4 the
            // document kinds, @5 the caller's condition; one row a line, its attributes by number
            // and its quantities as the barcode columns read them.
            string itemLines = "select inv.id as vid, det.id as detail_id, inv.vtype, inv.vno, inv.vdate, P.id as party_id, det.item_id, I.name as item_name, I.code as item_code, " +
                " det.qty, det.rate, det.amount, A1.name as attrib_name_1, A2.name as attrib_name_2, A3.name as attrib_name_3, A4.name as attrib_name_4, A5.name as attrib_name_5, " +
                " det.qty as barcode_qty, det.pack_qty as barcode_pack_qty, det.gpack_qty as barcode_gpack_qty, det.sales_rate, det.effective_rate as pur_rate " +
                " from {0} inv inner join {1} det on det.vid = inv.id left outer join mst_party P on P.id = inv.party_id left outer join mst_item I on I.id = det.item_id " +
                " left outer join mst_item_attributes A1 on A1.id = det.attribute1_id left outer join mst_item_attributes A2 on A2.id = det.attribute2_id " +
                " left outer join mst_item_attributes A3 on A3.id = det.attribute3_id left outer join mst_item_attributes A4 on A4.id = det.attribute4_id " +
                " left outer join mst_item_attributes A5 on A5.id = det.attribute5_id " +
                " where inv.enterprise_id = @0 and inv.company_id = @1 and " + InPeriod("inv") + " and inv.vtype in (@4) " +
                " and ifnull(inv.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @5 ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PartyLedgerWithItemDetail, new Query(
                string.Format(itemLines, "tr_invoice", "tr_invoice_detail") + " union all " + string.Format(itemLines, "tr_delivery", "tr_delivery_detail") +
                " order by vid, detail_id"));

            // Documents found by number, remark, kind, date or amount (@2: the caller's condition
            // on T), as their latest save logged them.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_VoucherLog, new Query(
                "select T.vid, T.vid as voucher_id, T.vtype, '' as vtype_name, T.vno, T.vdate, T.amount, T.remark, T.party_id, P.name as party_name, T.branch_id, " +
                " L.name as location_name, T.document_status, T.mode, T.user_id, T.platform, T.updated_at " +
                " from log_transaction T left outer join mst_party P on P.id = T.party_id left outer join mst_location L on L.id = T.branch_id " +
                " where T.enterprise_id = @0 and T.company_id = @1 and T.id = (select x.id from log_transaction x where x.company_id = T.company_id and x.vid = T.vid " +
                " order by x.updated_at desc limit 1) @2 order by T.vdate desc, T.vno desc limit " + max_records));

            // The invoices of a period for a pick list (@2 from, @3 to, @4 the caller's
            // condition on i and mst_party).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_InvoiceSummary_VoucherNoList, new Query(
                "select i.id, i.id as voucher_id, i.vtype, i.vno, i.vdate, i.ref_no, i.party_id, mst_party.name as party_name, i.branch_id, i.bill_amount " +
                " from tr_invoice i left outer join mst_party on mst_party.id = i.party_id " +
                " where i.enterprise_id = @0 and i.company_id = @1 and i.vdate >= @2 and i.vdate <= @3 @4 order by i.vdate, i.vno"));

            // Each party's opening (before @2), the period's debits and credits and its closing,
            // with the same parameters; a party without postings has zeros.
            string partyBalances = "select " + ReportPartyColumns + ", " +
                " ifnull(sum(case when TM.vdate < @2 then " + Signed("TM") + " else 0 end), 0) as OpeningNet, " +
                " ifnull(sum(case when TM.vdate < @2 then " + Signed("TM", "cur_amount") + " else 0 end), 0) as OpeningCurNet, " +
                " ifnull(sum(case when TM.vdate >= @2 then " + DebitOf("TM") + " else 0 end), 0) as Debit, " +
                " ifnull(sum(case when TM.vdate >= @2 then " + CreditOf("TM") + " else 0 end), 0) as Credit, " +
                " ifnull(sum(" + Signed("TM") + "), 0) as ClosingNet, ifnull(sum(" + Signed("TM", "cur_amount") + "), 0) as ClosingCurNet " +
                " from mst_party P " + ReportPartyJoins +
                " left outer join et_transaction_master TM on TM.party_id = P.id and TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < date_add(@3, interval 1 day) " + Approved("TM") +
                " where P.enterprise_id = @0 and P.company_id in (@company_ids) and (@4 = 0 or P.master_type = @4 or ifnull(P.is_common, 0) = 1) @5 " +
                " group by P.id order by P.name, P.id";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PartyLedgerOpeningClosing, new Query(partyBalances));

            // The statement a party confirms: opening, the period and closing, shown as debit or
            // credit (@6: the company's currency, for parties without postings in another); the payment
            // reminder (src/ABReportService.cs) reads the closing as Balance.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_Party_Account_Confirmation, new Query(
                "select B.*, abs(B.OpeningNet) as Opening, case when B.OpeningNet >= 0 then 'Dr' else 'Cr' end as OpeningDrCr, " +
                " abs(B.ClosingNet) as Closing, case when B.ClosingNet >= 0 then 'Dr' else 'Cr' end as ClosingDrCr, B.ClosingNet as Balance, " +
                " ifnull((select max(T3.currency_code) from et_transaction_master T3 where T3.company_id = @1 and T3.party_id = B.PartyID and ifnull(T3.currency_code, '') <> ''), @6) as currency_code " +
                " from (" + partyBalances + ") B"));

            // Loan ledgers (@4: the caller's condition on tm): the opening of each, then its
            // postings in the period.
            const string LoanLedgerColumns = " L.id as ledger_id, L.name as ledger_name, L.code as ledger_code, L.loan_address, L.loan_pan, L.loan_roi, ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_LoanAccountsConfirmation, new Query(
                "select * from (" +
                " select " + LoanLedgerColumns + " null as voucher_id, 0 as ZoomType, cast(@2 as datetime) as vdate, ' Opening' as vno, 'Opening' as remark, '' as ContraLedger, " +
                " greatest(sum(" + Signed("tm") + "), 0) as debit, greatest(-sum(" + Signed("tm") + "), 0) as credit, sum(" + Signed("tm") + ") as net " +
                " from et_transaction_master tm inner join mst_ledger L on L.id = tm.gl_id " +
                " where tm.enterprise_id = @0 and tm.company_id = @1 and tm.vdate < @2 " + Approved("tm") + " and L.is_loan_account = 1 @4 group by L.id " +
                " union all " +
                " select " + LoanLedgerColumns + " tm.vid, tm.vtype, tm.vdate, tm.vno, tm.remark, " + ContraLedgerName.Replace("TM.", "tm.") + ", " +
                DebitOf("tm") + ", " + CreditOf("tm") + ", " + Signed("tm") +
                " from et_transaction_master tm inner join mst_ledger L on L.id = tm.gl_id left outer join mst_ledger CL on CL.id = tm.contra_glid " +
                " where tm.enterprise_id = @0 and tm.company_id = @1 and " + InPeriod("tm") + Approved("tm") + " and L.is_loan_account = 1 @4 " +
                ") R order by ledger_name, ledger_id, vdate, vno"));
            // One row a loan ledger: opening, the period and closing (@5: the company's currency).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_LoanAccountsConfirmationSummary, new Query(
                "select " + LoanLedgerColumns + " @5 as currency_code, " +
                " sum(case when tm.vdate < @2 then " + Signed("tm") + " else 0 end) as opening, " +
                " sum(case when tm.vdate >= @2 then " + DebitOf("tm") + " else 0 end) as debit, sum(case when tm.vdate >= @2 then " + CreditOf("tm") + " else 0 end) as credit, " +
                " sum(" + Signed("tm") + ") as closing " +
                " from et_transaction_master tm inner join mst_ledger L on L.id = tm.gl_id " +
                " where tm.enterprise_id = @0 and tm.company_id = @1 and tm.vdate < date_add(@3, interval 1 day) " + Approved("tm") + " and L.is_loan_account = 1 @4 " +
                " group by L.id order by L.name"));
            // The interest on those rows (opening and postings, signed as the ledger's) to the period's end: the ledger's rate,
            // how it is worked (loan_calculation, loan_compounding_on) and its TDS section; the report fills the rest.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_LoanInterestDetail, new Query(
                "select R.*, R.ledger_id as LedgerID, R.net as Amount, '' as drcr, 0 as delay_days, cast(0 as decimal(20,6)) as int_amount, cast(0 as decimal(20,6)) as Balance, " +
                " cast(0 as decimal(20,6)) as tds, L.loan_calculation, L.loan_compounding_on, L.tds_section_id " +
                " from (" + m_ListGetSubQuery[GetQuerySubType.Rpt_LoanAccountsConfirmation].MYSqlQuery + ") R inner join mst_ledger L on L.id = R.ledger_id " +
                " order by R.ledger_name, R.ledger_id, R.vdate, R.vno"));
        }

        #endregion

        #region Outstanding bills

        /// <summary>
        /// Open bills (et_bill_outstanding OS) of parties (mst_party) whose ledger's group is of
        /// the nature asked: what each bill still holds on the date given. The amounts are shown
        /// on the party's side (vendors' bills positive too).
        /// </summary>
        static string OutstandingText(string as_on, string nature, string group_by, string condition, string having, bool due_only)
        {
            string sign = " (case when OG.nature_type = " + (int)AbLedgerNature.Supplier + " then -1 else 1 end) ";
            bool bill = group_by.Contains("OS.bill_id");
            return "select OS.party_id, OS.party_id as PartyID, OS.sub_party_id, mst_party.name as Party, mst_party.code as PartyCode, mst_party.print_name as party_print_name, " +
                " SP.name as sub_party_name, mst_party.billing_phone as CellNo, mst_party.billing_email as Email, mst_party.billing_address as address, mst_party.sales_executive_id as salesman_id, " +
                " mst_party.territory_id, OG.nature_type, " +
                (bill ? " OS.bill_id, OS.bill_id as voucher_id, max(OS.bill_no) as bill_no, max(OS.bill_date) as bill_date, min(OS.vdate) as vdate, " +
                    " max(case when OS.vid = OS.bill_id then OS.vtype else 0 end) as ZoomType, max(OS.due_date) as due_date, max(OS.location_id) as branch_id, " +
                    " max(OS.cur_code) as currency_code, " +
                    " datediff(" + as_on + ", ifnull(max(OS.due_date), max(OS.bill_date))) as overdue_days, datediff(" + as_on + ", max(OS.bill_date)) as bill_days, " +
                    " " + sign + " * sum(case when OS.vid = OS.bill_id or OS.bill_id = OS.id or OS.vno = 'Opening' then " + Signed("OS") + " else 0 end) as bill_amount, "
                    : " null as bill_id, null as voucher_id, 0 as ZoomType, count(distinct OS.bill_id) as bills, ") +
                " " + sign + " * sum(" + Signed("OS") + ") as outstanding_lc, " + sign + " * sum(" + Signed("OS", "cur_amount") + ") as outstanding_fc " +
                " from et_bill_outstanding OS inner join mst_party on mst_party.id = OS.party_id left outer join mst_party SP on SP.id = OS.sub_party_id " +
                " left outer join mst_ledger OL on OL.id = mst_party.under_ledger_id left outer join mst_ledger_group OG on OG.id = OL.under_ledger_group_id " +
                " where OS.enterprise_id = @0 and OS.company_id = @1 and OS.vdate < date_add(" + as_on + ", interval 1 day) " + nature +
                (due_only ? " and ifnull((select min(ifnull(B1.due_date, B1.bill_date)) from et_bill_outstanding B1 where B1.company_id = OS.company_id and B1.bill_id = OS.bill_id), OS.bill_date) " +
                    " < date_add(" + as_on + ", interval 1 day) " : "") + condition +
                " group by " + group_by + " " + having + " order by mst_party.name, OS.party_id" + (bill ? ", bill_date, bill_no" : "");
        }

        static void PopulateGetReportsOutstanding()
        {
            // As ABReportService runs them: @2 the date, @3 the nature (customers, vendors), @4 the
            // caller's condition (OS, mst_party), @5 its having clause; the payment reminder reads each
            // bill's outstanding as Balance.
            const string ByBill = "OS.party_id, OS.sub_party_id, OS.bill_id", ByPartyBill = "OS.party_id, OS.bill_id";
            const string ByParty = "OS.party_id, OS.sub_party_id", ByPartyOnly = "OS.party_id";
            const string Nature = " and OG.nature_type = @3 ";
            const string Reminder = "select B.*, B.outstanding_lc as Balance from ({0}) B order by B.Party, B.PartyID, B.bill_date, B.bill_no";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OutStandings, new Query(Reminder.Replace("{0}", OutstandingText("@2", Nature, ByBill, " @4", "@5", false))));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OutStandingsWithoutPartyWiseBreakUp, new Query(Reminder.Replace("{0}", OutstandingText("@2", Nature, ByPartyBill, " @4", "@5", false))));
            // What is due by the date, one row a party.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OutStandingsDueBased, new Query(OutstandingText("@2", Nature, ByParty, " @4", "@5", true)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OutStandingsDueBasedWithoutPartyWiseBreakUp, new Query(OutstandingText("@2", Nature, ByPartyOnly, " @4", "@5", true)));

            // The reports (@3 the date, @4 the menu's condition): the open bills, settled ones left out.
            string open = " having abs(sum(" + Signed("OS") + ")) > 0.001 ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingSubPartyLevel, new Query(OutstandingText("@3", "", ByBill, " @4", open, false)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingPartyLevel, new Query(OutstandingText("@3", "", ByPartyBill, " @4", open, false)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GroupCustomerVendorBillwiseOutstandingSubPartyLevel, new Query(OutstandingText("@3", "", ByBill, " @4", open, false)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GroupCustomerVendorBillwiseOutstandingPartyLevel, new Query(OutstandingText("@3", "", ByPartyBill, " @4", open, false)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorBillwiseOutstanding_DueBased_SubPartyLevel, new Query(OutstandingText("@3", "", ByBill, " @4", open, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorBillwiseOutstanding_DueBased_PartyLevel, new Query(OutstandingText("@3", "", ByPartyBill, " @4", open, true)));

            // The open bills' ageing (@3 the date, @4 the menu's condition): each bill with what it still holds, its due
            // date (else its date) and the days past it; the shaping puts the amount in its month or its band of days.
            string ageing = "select B.*, {0}B.outstanding_lc as outstanding_amount, {0}B.outstanding_fc as outstanding_amount_fc, ifnull(B.due_date, B.bill_date) as bill_due_date, " +
                " B.overdue_days as date_diff, cast(0 as decimal(20,6)) as not_due, cast(0 as decimal(20,6)) as AgeingOther" +
                string.Concat(Enumerable.Range(1, 12).Select(i => ", cast(0 as decimal(20,6)) as Ageing" + i)) +
                "{1} from (" + OutstandingText("@3", "", ByPartyBill, " @4", open, false) + ") B {2} order by {3}B.Party, B.PartyID, B.bill_date, B.bill_no";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_PartyLevel, new Query(string.Format(ageing, "", "", "", "")));
            // The same by the party's ledger (BL) and its group (BG), each bill's outstanding signed against the ledger's side
            // (what a customer owes, and what is owed to a vendor, below zero; an advance either way above), as the ledger-wise
            // month ageing reads it (src/FABReportModifyDataset.StockAgeingValuation.cs).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_LedgerWise, new Query(string.Format(ageing, "-",
                ", BL.id as ledger_id, BL.name as ledger_name, BG.id as ledger_group_id, BG.name as ledger_group_name",
                " inner join mst_party BP on BP.id = B.PartyID left outer join mst_ledger BL on BL.id = BP.under_ledger_id left outer join mst_ledger_group BG on BG.id = BL.under_ledger_group_id ",
                "BG.name, BL.name, ")));

            // The parties' postings to the date (@3, @4 the menu's condition on P, OG, TM), each with its side, amount, date and the
            // days past its bill's due date (else its date): the shaping knocks the credits off the oldest debits (a vendor's the
            // other way round) and bands what is left.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_FifoBased, new Query(
                "select " + ReportPartyColumns + ", TM.sub_party_id, SP.name as sub_party_name, TM.vdate, TM.debit_credit, TM.amount, " +
                " datediff(@3, ifnull((select max(OS.due_date) from et_bill_outstanding OS where OS.company_id = TM.company_id and OS.bill_id = TM.vid), TM.vdate)) as date_diff, " +
                " cast(0 as decimal(20,6)) as not_due" + string.Concat(Enumerable.Range(1, 7).Select(i => ", cast(0 as decimal(20,6)) as Ageing" + i)) +
                ", cast(0 as decimal(20,6)) as advance, cast(0 as decimal(20,6)) as outstanding " +
                " from et_transaction_master TM inner join mst_party P on P.id = TM.party_id " + ReportPartyJoins + " left outer join mst_party SP on SP.id = TM.sub_party_id " +
                " left outer join mst_ledger OL on OL.id = P.under_ledger_id left outer join mst_ledger_group OG on OG.id = OL.under_ledger_group_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < date_add(@3, interval 1 day) " + Approved("TM") + NotCancelled("TM") + " @4 order by P.name, P.id, TM.vdate"));
        }

        #endregion

        #region Registers of documents

        /// <summary>
        /// A document register, one row a line (H the header, D its line): the document with its
        /// party, place, people and totals, the line with its item and taxes. Cancelled documents
        /// are left out; @4 narrows the rows.
        /// </summary>
        static string RegisterText(string header, string detail, bool has_ref = true, string extra = "")
        {
            return "select H.id as voucher_id, H.vtype as ZoomType, H.vtype, '' as voucher_name, H.vno, H.vdate, H.prefix, H.num, " +
                (has_ref ? " H.ref_no, H.ref_date, H.party_gst_no, " : " '' as ref_no, null as ref_date, '' as party_gst_no, ") +
                " H.branch_id, LOC.name as location_name, ifnull(D.warehouse_id, H.warehouse_id) as warehouse_id, WH.name as warehouse_name, H.category_id, DC.name as category_name, " +
                " H.party_id, P.name as party_name, P.code as party_code, P.master_type as party_type, POS.name as place_of_supply, H.salesman_id, SE.name as salesman_name, " +
                " H.agent_id, AG.name as agent_name, H.currency_code, H.conv_rate, H.bill_value, H.item_misc1_total, H.item_misc2_total, H.item_misc3_total, H.taxable_total, " +
                " H.tax_amount_total, H.cess_amount_total, H.misc1_value as voucher_misc1_value, H.misc2_value as voucher_misc2_value, H.misc3_value as voucher_misc3_value, " +
                " H.round_off, H.bill_amount, H.cur_bill_amount, H.shipping_charges, H.no_of_packet, H.weight, H.remark, H.document_status, H.approval_status, " +
                " D.id as detail_id, D.sr_no, D.item_id, I.name as item_name, I.code as item_code, I.group_id as item_group_id, IG.name as group_name, " +
                " I.item_category_id, IC.name as item_category_name, I.brand_id, GC.name as hsn_code, D.sub_item_id, SI.name as sub_item_name, D.unit_id, U.name as unit_name, " +
                " D.qty, D.pack_qty, D.gpack_qty, D.free_qty, D.rate, D.mrp, D.amount, D.taxable, D.tax_id, TX.name as tax_name, D.tax_rate, D.tax_amount, " +
                " D.igst_tax_rate, D.igst_tax_amount, D.cgst_tax_rate, D.cgst_tax_amount, D.sgst_tax_rate, D.sgst_tax_amount, D.cess_amount, " +
                " D.misc1_value, D.misc2_value, D.misc3_value, D.effective_rate, D.bundle_parent_id, D.remark as detail_remark" + extra +
                " from " + header + " H inner join " + detail + " D on D.vid = H.id " +
                " left outer join mst_party P on P.id = H.party_id left outer join mst_location LOC on LOC.id = H.branch_id " +
                " left outer join mst_warehouse WH on WH.id = ifnull(D.warehouse_id, H.warehouse_id) left outer join mst_document_category DC on DC.id = H.category_id " +
                " left outer join mst_state POS on POS.id = H.place_of_supply_id left outer join mst_sales_executive SE on SE.id = H.salesman_id " +
                " left outer join mst_agent_broker AG on AG.id = H.agent_id left outer join mst_item I on I.id = D.item_id " +
                " left outer join mst_item_group IG on IG.id = I.group_id left outer join mst_item_category IC on IC.id = I.item_category_id " +
                " left outer join mst_gst_classification GC on GC.id = I.gst_classification_id left outer join mst_sub_item SI on SI.id = D.sub_item_id " +
                " left outer join mst_item_unit U on U.id = D.unit_id left outer join mst_tax_code TX on TX.id = D.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @4 " +
                " order by H.vdate, H.vno, H.id, D.sr_no";
        }

        static void PopulateGetReportsRegisters()
        {
            string invoices = RegisterText("tr_invoice", "tr_invoice_detail", true, ", H.eway_bill_no, H.einv_irn, H.due_date, H.tds_amount");
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_InvoiceRegister, new Query(invoices));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PurchaseRegisterCustom, new Query(invoices));
            // A row a serial of each line (MD): the serial matrix (ModifyDataset_SalesRegisterSerialMatrixWise) lays a line's value_1 across, value_2 down
            // (a line's serials in the order of value_2, value_1).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_InvoiceRegisterWithSerialNo, new Query(RegisterText("tr_invoice", "tr_invoice_detail", true,
                ", MD.value_1 as md_value1, MD.value_2 as md_value2, MD.value_3 as md_value3, MD.qty as md_qty, MD.pack_qty as md_pack_qty")
                .Replace(" left outer join mst_party P ", " inner join tr_multi_detail MD on MD.detail_id = D.id left outer join mst_party P ") + ", MD.value_2, MD.value_1"));
            // The tenders POS bills were paid by, a row a tender of a bill with its day, location and counter.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_POSDayWiseTenderSummaryCounterDayWise, new Query(
                "select H.id as voucher_id, H.vtype as ZoomType, H.vno, H.vdate, H.branch_id, LOC.name as location_name, H.pos_counter_id as counter_id, C.counter_no as counter_name, " +
                " T.tender_id, TT.name as tender_name, T.amount from et_tender T inner join tr_invoice H on H.id = T.vid inner join mst_tender_type TT on TT.id = T.tender_id " +
                " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_pos_counter C on C.id = H.pos_counter_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and H.vtype = " + (int)AbMenuMaster.POSInvoice + " and " + InPeriod("H") +
                " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @4 order by H.vdate, H.vno, TT.name"));
            // The sales register of the VAT books (Rpt_NepaliSalesRegister; its shaping turns the returns' and notes'
            // figures negative): each line's buyer PAN, its taxable value as an export, non-taxable (no tax) or taxable
            // sale, and the tax of a taxable sale.
            string export = " H.gst_type in (" + string.Join(", ", new[] { AbSalesGSTType.Export, AbSalesGSTType.GST_EXPORT_WithIGST, AbSalesGSTType.EXPORT_BONDED,
                AbSalesGSTType.ExportWithOutPayment, AbSalesGSTType.ExportWithTax }.Select(v => (int)v)) + ") ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_NepaliSalesRegister, new Query(RegisterText("tr_invoice", "tr_invoice_detail", true, ", P.pan, " +
                " case when " + export + " then D.taxable else 0 end as taxable_export, case when not " + export + " and D.tax_rate = 0 then D.taxable else 0 end as non_taxable, " +
                " case when not " + export + " and D.tax_rate <> 0 then D.taxable else 0 end as taxable_sales, case when not " + export + " and D.tax_rate <> 0 then D.tax_amount else 0 end as tax_amount_sales")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OrderRegister, new Query(RegisterText("tr_order", "tr_order_detail", true, ", H.delivery_date, D.delivery_date as detail_delivery_date")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_DispatchRegister, new Query(RegisterText("tr_delivery", "tr_delivery_detail", true, ", H.eway_bill_no, H.vehicle_no")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_EstimateRegister, new Query(RegisterText("tr_estimate", "tr_estimate_detail")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_RequisitionRegister, new Query(RegisterText("tr_requisition", "tr_requisition_detail", false)));
            // The items booked (Rental_Item_Booking_Detail_Report, which GetMobileReportData lays out by item group and
            // delivery date): each order line (@4 the menu's orders) to be delivered in @2..@3, the line's date else the order's.
            string delivery = " ifnull(D.delivery_date, H.delivery_date) ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_RentalItemBookingRegister, new Query(
                "select H.id as voucher_id, H.vtype as ZoomType, H.vno, H.vdate, H.branch_id, LOC.name as Location, ifnull(P.name, PC.name) as party_name, D.item_id, " +
                " I.name as item_name, IG.name as group_name, (select x.name from mst_item_attributes x where x.id = D.attribute1_id) as attribute1_name, date(" + delivery + ") as delivery_date, D.qty " +
                " from tr_order H inner join tr_order_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id left outer join mst_pos_customer PC on PC.id = H.pos_party_id " +
                " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_item I on I.id = D.item_id left outer join mst_item_group IG on IG.id = I.group_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + delivery + " >= @2 and " + delivery + " < date_add(@3, interval 1 day) " +
                " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @4 order by group_name, delivery_date, item_name, H.vdate"));

            // One row a document: its totals, the taxes and quantity of its lines.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_InvoiceBillSummary, new Query(
                "select R.voucher_id, R.ZoomType, R.vtype, R.voucher_name, R.vno, R.vdate, R.ref_no, R.ref_date, R.party_gst_no, R.branch_id, R.location_name, R.party_id, R.party_name, " +
                " R.party_code, R.place_of_supply, R.salesman_id, R.salesman_name, R.agent_name, R.currency_code, R.conv_rate, R.bill_value, R.item_misc1_total, R.item_misc2_total, " +
                " R.item_misc3_total, R.taxable_total, R.tax_amount_total, R.voucher_misc1_value, R.voucher_misc2_value, R.voucher_misc3_value, R.round_off, R.bill_amount, " +
                " R.cur_bill_amount, R.shipping_charges, R.no_of_packet, R.weight, R.remark, R.document_status, " +
                " sum(R.qty) as total_qty, sum(R.igst_tax_amount) as igst_tax_amount, sum(R.cgst_tax_amount) as cgst_tax_amount, sum(R.sgst_tax_amount) as sgst_tax_amount, " +
                " sum(R.cess_amount) as cess_amount from (" + invoices + ") R group by R.voucher_id order by R.vdate, R.vno"));

            // Order lines not yet fully taken by later documents (@3: the date), with what is left; a cancelled one's turning-round rows give its qty back.
            // The columns the pending summary shapes by item (ModifyDataset_PendingSalesOrderSummary: voucher_id as text, the item's stock, ...; the raw material planning's
            // order_amount and minimum_level) come too.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PendingOrder, new Query(
                "select R.*, R.qty - R.taken_qty as pending_qty, cast(0 as decimal(20,6)) as pending_value from (" +
                RegisterText("tr_order", "tr_order_detail", true, ", H.delivery_date, ifnull((select sum(lk.qty) from tr_linkage lk where lk.company_id = D.company_id " +
                    " and lk.parent_detail_id = D.id and lk.vdate < date_add(@3, interval 1 day)), 0) as taken_qty, H.id as order_id, LOC.name as Location, H.ref_no as Ord_Ref_no, " +
                    " H.ref_date as Ord_Ref_Date, P.name as Party, D.sr_no as Sequence, SE.name as sales_man, H.bill_amount as order_amount, I.minimum_level, GetItemBalance(H.enterprise_id, H.company_id, D.item_id, '', '', '', @3) as stock_qty")
                    .Replace("select H.id as voucher_id,", "select concat(H.id, '') as voucher_id,")
                    .Replace(InPeriod("H"), " H.vdate < date_add(@3, interval 1 day) ")
                    .Replace(" @4 ", " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Close + " @4 ") +
                ") R where R.qty - R.taken_qty > 0"));
        }

        #endregion

        #region Stock

        /// <summary>Receipts add, issues take away (alias s).</summary>
        static string StockSigned(string s, string column = "qty")
        {
            return " (case when " + s + ".ri_tag = 0 then " + s + "." + column + " else -" + s + "." + column + " end) ";
        }

        /// <summary>The value of a stock row at its cost (a receipt's effective rate, a sales return's cost as the stock posting sets it).</summary>
        static string StockValue(string s)
        {
            return " (" + s + ".qty * ifnull(nullif(" + s + ".cost_price, 0), " + s + ".effective_rate)) ";
        }

        const string StockItemColumns = " ST.item_id, I.name as item_name, I.code as item_code, I.group_id as item_group_id, IG.name as group_name, I.item_category_id, " +
            " IC.name as category_name, I.stock_unit_id as unit_id, U.name as unit_name, I.rate_per, I.gst_classification_id ";
        const string StockItemJoins = " inner join mst_item I on I.id = ST.item_id left outer join mst_item_group IG on IG.id = I.group_id " +
            " left outer join mst_item_category IC on IC.id = I.item_category_id left outer join mst_item_unit U on U.id = I.stock_unit_id ";
        /// <summary>Stock rows of the company (not with job workers) up to the end of @3, less the rows of cancelled documents
        /// and the rows turning them round (cancel_flag); @4 narrows them (ST).</summary>
        const string StockRowsTo = " where ST.enterprise_id = @0 and ST.company_id = @1 and ST.vdate < date_add(@3, interval 1 day) and ifnull(ST.with_jobber, 0) = 0 " +
            " and ST.vid not in (select vid from et_stock where company_id = @1 and ifnull(cancel_flag, 0) = 1) @4 ";

        static void PopulateGetReportsStock()
        {
            // Each item's opening (before @2) and then its movements of the period, quantities
            // and value signed (the report runs the balances).
            string ledger = "select * from (" +
                " select " + StockItemColumns + ", null as sub_item_id, null as voucher_id, 0 as ZoomType, '' as voucher_name, cast(@2 as datetime) as vdate, 'Opening' as vno, " +
                " '' as party_name, null as branch_id, '' as location_name, null as warehouse_id, '' as warehouse_name, 0 as ri_tag, " +
                " greatest(sum(" + StockSigned("ST") + "), 0) as in_qty, greatest(-sum(" + StockSigned("ST") + "), 0) as out_qty, sum(" + StockSigned("ST") + ") as qty, " +
                " sum(" + StockSigned("ST", "pack_qty") + ") as pack_qty, sum(" + StockSigned("ST", "gpack_qty") + ") as gpack_qty, cast(0 as decimal(20,6)) as rate, " +
                " sum(case when ST.ri_tag = 0 then 1 else -1 end * " + StockValue("ST") + ") as amount " +
                " from et_stock ST " + StockItemJoins + StockRowsTo.Replace("date_add(@3, interval 1 day)", "@2") + " group by ST.item_id " +
                " union all " +
                " select " + StockItemColumns + ", ST.sub_item_id, ST.vid, ST.vtype, '', ST.vdate, ST.vno, P.name, ST.branch_id, LOC.name, ST.warehouse_id, WH.name, ST.ri_tag, " +
                " case when ST.ri_tag = 0 then ST.qty else 0 end, case when ST.ri_tag = 0 then 0 else ST.qty end, " + StockSigned("ST") + ", " +
                StockSigned("ST", "pack_qty") + ", " + StockSigned("ST", "gpack_qty") + ", case when ST.qty <> 0 then " + StockValue("ST") + " / ST.qty else 0 end, " +
                " case when ST.ri_tag = 0 then 1 else -1 end * " + StockValue("ST") +
                " from et_stock ST " + StockItemJoins + " left outer join mst_party P on P.id = ST.party_id left outer join mst_location LOC on LOC.id = ST.branch_id " +
                " left outer join mst_warehouse WH on WH.id = ST.warehouse_id " + StockRowsTo.Replace(" ST.vdate <", " ST.vdate >= @2 and ST.vdate <") +
                ") R order by item_name, item_id, case when vno = 'Opening' and voucher_id is null then 0 else 1 end, vdate, ri_tag, vno";
            ledger = ledger.Replace(" from et_stock ST ", " , cast(0 as decimal(20,6)) as Balance_Qty, cast(0 as decimal(20,6)) as Balance_PackQty, " +
                " cast(0 as decimal(20,6)) as Balance_gPackQty, cast(0 as decimal(20,6)) as Balance_Amount from et_stock ST ");
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockLedger, new Query(ledger));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockLedgerSubItemWise, new Query(ledger));

            // Each item's opening, receipts, issues and closing (quantity and value at cost).
            string trial = "select " + StockItemColumns + ", " +
                " sum(case when ST.vdate < @2 then " + StockSigned("ST") + " else 0 end) as opening, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag = 0 then ST.qty else 0 end) as received, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag <> 0 then ST.qty else 0 end) as issued, sum(" + StockSigned("ST") + ") as closing, " +
                " sum(case when ST.vdate < @2 then case when ST.ri_tag = 0 then 1 else -1 end * " + StockValue("ST") + " else 0 end) as opening_value, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag = 0 then " + StockValue("ST") + " else 0 end) as received_value, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag <> 0 then " + StockValue("ST") + " else 0 end) as issued_value, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag = 0 then ST.amount else 0 end) as avg_purchase_rate, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag <> 0 then ST.amount else 0 end) as avg_sales_rate, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag = 0 then ST.qty else 0 end) as during_received, " +
                " sum(case when ST.vdate >= @2 and ST.ri_tag <> 0 then ST.qty else 0 end) as during_issue, '' as tax_code_name " +
                " from et_stock ST " + StockItemJoins + StockRowsTo + " group by ST.item_id order by I.name";
            // The stock summary's shaping divides the averages' amounts by their quantities; the other reports take the average rates from here.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockSummary, new Query(trial));
            foreach (string sum in new[] { "sum(case when ST.vdate >= @2 and ST.ri_tag = 0 then ST.{0} else 0 end)", "sum(case when ST.vdate >= @2 and ST.ri_tag <> 0 then ST.{0} else 0 end)" })
                trial = trial.Replace(string.Format(sum, "amount") + " as", "ifnull(" + string.Format(sum, "amount") + " / nullif(" + string.Format(sum, "qty") + ", 0), 0) as");
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockTrial, new Query(trial));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_ItemMovementAnalysis, new Query(trial));
            // The same by location and warehouse.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockTrial_LocationWarehouseWise, new Query(trial
                .Replace(" from et_stock ST ", ", ST.branch_id, LOC.name as location_name, ST.warehouse_id, WH.name as warehouse_name from et_stock ST " +
                    " left outer join mst_location LOC on LOC.id = ST.branch_id left outer join mst_warehouse WH on WH.id = ST.warehouse_id ")
                .Replace(" group by ST.item_id order by I.name", " group by ST.item_id, ST.branch_id, ST.warehouse_id order by I.name, LOC.name, WH.name")));

            // The tax code in force on @2 for the items of the stock summary (@3: the item condition on mst_item).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockSummary_TaxInfo, new Query(
                "select mst_item.id as item_id, TX.name as tax_code_name, TX.rate as tax_rate from mst_item " +
                " inner join mst_gst_tax G on G.id = (select G2.id from mst_gst_tax G2 where G2.company_id = mst_item.company_id and G2.master_id = mst_item.gst_classification_id " +
                " and (G2.effective_from is null or G2.effective_from <= @2) order by G2.effective_from desc limit 1) " +
                " left outer join mst_tax_code TX on TX.id = ifnull(G.tax_id, G.tax_code_id) " +
                " where mst_item.enterprise_id = @0 and mst_item.company_id in (@company_ids) @3"));

            // The closing stock of each item at each location and warehouse, valued by the
            // company's method on @3 at its valuation level (the location, the warehouse only where the level has them).
            string level = "(select V.stock_valuation_level from con_setup_inventory V where V.company_id = @1 limit 1)";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockValuation, new Query(
                "select R.*, round(R.closing_qty * R.rate_valuation, 2) as amount, R.rate_valuation * ifnull(nullif(R.rate_per, 0), 1) as rate from (" +
                " select " + StockItemColumns + ", ST.branch_id, LOC.name as location_name, ST.warehouse_id, WH.name as warehouse_name, I.mrp, " +
                " sum(" + StockSigned("ST") + ") as closing_qty, sum(" + StockSigned("ST", "pack_qty") + ") as closing_pack_qty, " +
                " GetStockValuationFinal(@0, @1, ST.item_id, '', if(" + level + " in (1, 3), ST.branch_id, ''), if(" + level + " in (2, 3), ST.warehouse_id, ''), '', 0, '', date_add(@3, interval 1 day) - interval 1 second, " +
                " ifnull((select V.stock_valuation_method from con_setup_inventory V where V.company_id = @1 limit 1), 0), 0, 0) as rate_valuation " +
                " from et_stock ST " + StockItemJoins + " left outer join mst_location LOC on LOC.id = ST.branch_id left outer join mst_warehouse WH on WH.id = ST.warehouse_id " +
                StockRowsTo + " group by ST.item_id, ST.branch_id, ST.warehouse_id having sum(" + StockSigned("ST") + ") <> 0) R order by R.item_name, R.location_name, R.warehouse_name"));
            // The stock statement for the bank (RPT_Stock_Statement_Bank): the valued stock on @3
            // with the company's code, and beside it what each party owes or is owed on @3.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockStatementForBank, new Query(
                "select (select c.code from ent_company c where c.id = @1) as company_code, SV.* from (" + m_ListGetSubQuery[GetQuerySubType.Rpt_StockValuation].MYSqlQuery + ") SV"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockStatementForBank_PartyBalance, new Query(
                OutstandingText("@3", "", "OS.party_id", "", " having abs(sum(" + Signed("OS") + ")) > 0.001 ", false)));
            // At the MRP of each item.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockValuationBasedOnMRP, new Query(
                m_ListGetSubQuery[GetQuerySubType.Rpt_StockValuation].MYSqlQuery.Replace(" GetStockValuationFinal(", " I.mrp + 0 * GetStockValuationFinal(")));

            // The stock of each item at each location and warehouse on @3, for the valuation
            // by the receipts that make it up (Rpt_StockValuationDetail_Transaction).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockValuationDetail_Balance, new Query(
                "select " + StockItemColumns + ", ST.branch_id, LOC.name as location_name, ST.warehouse_id, WH.name as warehouse_name, sum(" + StockSigned("ST") + ") as balance " +
                " from et_stock ST " + StockItemJoins + " left outer join mst_location LOC on LOC.id = ST.branch_id left outer join mst_warehouse WH on WH.id = ST.warehouse_id " +
                StockRowsTo + " group by ST.item_id, ST.branch_id, ST.warehouse_id having sum(" + StockSigned("ST") + ") > 0 order by I.name, LOC.name, WH.name"));
            // Stock rows up to @2, cancelled documents left out as in the balance (@3: the caller's condition on ST and mst_item),
            // with the extra cost booked on them.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockValuationDetail_Transaction, new Query(
                "select ST.item_id, ST.branch_id, ST.warehouse_id, ST.vtype, ST.vid, ST.vno, ST.vdate, ST.ri_tag, ST.qty, " +
                " ifnull(nullif(ST.cost_price, 0), ST.effective_rate) as effective_rate, " +
                " ifnull((select sum(x.amount) from et_extra_cost x where x.company_id = ST.company_id and x.po_detail_id = ST.detail_id and x.debit_credit = " + (int)AbDebitCredit.Debit + "), 0) as debit_amount, " +
                " ifnull((select sum(x.amount) from et_extra_cost x where x.company_id = ST.company_id and x.po_detail_id = ST.detail_id and x.debit_credit = " + (int)AbDebitCredit.Credit + "), 0) as credit_amount " +
                " from et_stock ST inner join mst_item on mst_item.id = ST.item_id " +
                " where ST.enterprise_id = @0 and ST.company_id = @1 and ST.vdate <= @2 and ifnull(ST.with_jobber, 0) = 0" + NotCancelled("ST", "et_stock") + "@3 order by ST.item_id, ST.vdate, ST.vno"));

            // The closing quantity of each item (and sub item) on @3; FABReportService adds its
            // receipts (Rpt_StockAgeing_Receiving) to place the stock in age buckets.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockAgeing, new Query(
                "select " + StockItemColumns + ", ST.sub_item_id, SI.name as sub_item_name, sum(" + StockSigned("ST") + ") as closing, 0 as AgeingDays, " +
                " cast(0 as decimal(20,6)) as not_due, cast(0 as decimal(20,6)) as Ageing1, cast(0 as decimal(20,6)) as Ageing2, cast(0 as decimal(20,6)) as Ageing3, " +
                " cast(0 as decimal(20,6)) as Ageing4, cast(0 as decimal(20,6)) as Ageing5, cast(0 as decimal(20,6)) as Ageing6, cast(0 as decimal(20,6)) as Ageing7 " +
                " from et_stock ST " + StockItemJoins + " left outer join mst_sub_item SI on SI.id = ST.sub_item_id " + StockRowsTo +
                " group by ST.item_id, ST.sub_item_id having sum(" + StockSigned("ST") + ") > 0 order by I.name"));
            // Receipts up to @3, the latest first.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockAgeing_Receiving, new Query(
                "select ST.item_id, ST.sub_item_id, ST.vdate, ST.qty from et_stock ST " + StockRowsTo + " and ST.ri_tag = 0 order by ST.vdate desc, ST.vno desc"));

            // The closing stock (and packs) of each item at each location and warehouse on @3, by
            // category; the valuation's shaping prices it by the company's method and sums it by item.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_StockValuationNew_ItemBalanceLocationWarehouseWise, new Query(
                "select " + StockItemColumns + ", I.type as item_type, I.sales_description, I.barcode, I.rack_box, I.stock_vs_pack, ST.branch_id, LOC.name as location_name, " +
                " ST.warehouse_id, WH.name as warehouse_name, sum(" + StockSigned("ST") + ") as closing_stk_qty, sum(" + StockSigned("ST", "pack_qty") + ") as closing_pack_qty " +
                " from et_stock ST " + StockItemJoins + " left outer join mst_location LOC on LOC.id = ST.branch_id left outer join mst_warehouse WH on WH.id = ST.warehouse_id " +
                StockRowsTo + " group by ST.item_id, ST.branch_id, ST.warehouse_id having sum(" + StockSigned("ST") + ") <> 0 order by IC.name, I.name, LOC.name, WH.name"));
        }

        #endregion

        #region GST returns

        /// <summary>
        /// Outward supplies for GSTR-1 (G): each sales invoice or note (H) by tax rate, with the
        /// buyer's GSTIN (the document's, else the party's), its state (the place of supply, else the
        /// party's; a POS bill's its POS customer's, else the location's, as its tax split takes it)
        /// and the supplying location's, and the taxes summed (signed: a credit note's or return's less); @4 narrows the documents (H, LOC).
        /// </summary>
        static string GstSupplies(bool notes, bool signed = false)
        {
            string sg = signed ? " * case when H.vtype in (" + DebitNotes + ") then 1 else -1 end" : "";
            return " (select H.id as voucher_id, H.vtype, H.vno as InvNo, H.vdate as InvDate, H.vno, H.vdate, H.bill_amount as invoice_value, H.taxable_total, H.bill_amount, " +
                " H.gst_type, ifnull(H.rcm_applicable, 0) as rcm, ifnull(H.e_comm_party_gst, '') as e_commerce_gstin, H.reason_for_issue_note as reason, H.shipping_tracking_no, " +
                " H.shipping_date, PORT.code as port_code, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as gst, ifnull(P.gst_category, 0) as gst_category, " +
                " ifnull(P.inactive_gstn, 0) as inactive_gstn, P.gst_effective_from, H.party_id, P.name as party_name, concat(lpad(ifnull(POS.code_no, ''), 2, '0'), '-', ifnull(POS.name, '')) as place_of_supply, " +
                " lpad(POS.code_no, 2, '0') as party_state_code, POS.name as party_state, lpad(LS.code_no, 2, '0') as location_state_code, LS.name as location_state, LOC.gst_no as location_gstin, H.branch_id, " +
                " case when ifnull(POS.id, LOC.state_id) = LOC.state_id then 'INTRA' else 'INTER' end as supply_type, " +
                " case when H.vdate >= '2024-08-01' then 100000 else 250000 end as b2c_large_limit, " +
                // The value held against that limit: a note's is the invoice's it returns (linked, else its ref_vno).
                (notes ? " coalesce((select R.bill_amount from tr_linkage lk inner join tr_invoice R on R.id = lk.parent_vid where lk.company_id = H.company_id and lk.vid = H.id " +
                    " and ifnull(lk.cancel_flag, 0) = 0 limit 1), (select R.bill_amount from tr_invoice R where R.company_id = H.company_id and R.vno = H.ref_vno and R.party_id = H.party_id " +
                    " and R.vtype in (" + Supplies + ") and R.vtype not in (" + ReturnsAndNotes + ") limit 1), H.bill_amount)" : " H.bill_amount") + " as b2c_value, " +
                " case when H.vtype in (" + DebitNotes + ") then 'D' else 'C' end as document_type, " +
                " ifnull((select lk.parent_vno from tr_linkage lk where lk.company_id = H.company_id and lk.vid = H.id and ifnull(lk.cancel_flag, 0) = 0 limit 1), H.ref_vno) as AgainstInvNo, " +
                " ifnull((select lk.parent_vdate from tr_linkage lk where lk.company_id = H.company_id and lk.vid = H.id and ifnull(lk.cancel_flag, 0) = 0 limit 1), H.ref_date) as AgainstInvDate, " +
                " D.tax_rate, sum(D.taxable" + sg + ") as taxable, sum(D.amount" + sg + ") as amount, sum(D.tax_amount" + sg + ") as tax_amount, sum(D.igst_tax_amount" + sg + ") as igst_tax_amount, " +
                " sum(D.cgst_tax_amount" + sg + ") as cgst_tax_amount, sum(D.sgst_tax_amount" + sg + ") as sgst_tax_amount, sum(D.cess_amount" + sg + ") as cess, " +
                " sum(case when ifnull(TX.gst_applicable, 1) = 0 or TX.code = 'Ex' then D.taxable else 0 end" + sg + ") as exempted, sum(case when TX.code = 'NonGST' then D.taxable else 0 end" + sg + ") as nongst " +
                " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id " +
                " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_state LS on LS.id = LOC.state_id left outer join mst_pos_customer PC on PC.id = H.pos_party_id " +
                " left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, case when H.vtype in (" + Vtypes(v => v.ToModuleType() == AbModules.POS) + ") then ifnull(PC.state_id, LOC.state_id) else P.billing_state_id end) " +
                " left outer join mst_port PORT on PORT.id = H.port_id " +
                " left outer join mst_tax_code TX on TX.id = D.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and H.vtype in (" + Supplies + ") and H.vtype " + (notes ? "" : "not ") + "in (" + ReturnsAndNotes + ") @4 " +
                " group by H.id, D.tax_rate) G ";
        }

        /// <summary>
        /// The lines of the documents of GSTR-3B (X): side O outward (sales, their returns and
        /// notes less), I inward (purchases, their returns and notes less); kind A taxed, B zero
        /// rated, C nil rated or exempt, E non-GST (outward, also by the sales GST type), inward by
        /// Gstr3BInwardKind; itc 'ITC' on the lines of 4 (C) (Gstr3BRowLines: the credit and the
        /// reverse charge's), rc 'RC' on the lines of 3.1 (d), all of the reverse charge's (imports
        /// under it too) but non-GST; inter- or intra-state by the place of supply
        /// (the document's, else the party's; a POS bill's its POS customer's, else the location's, as
        /// GstSupplies) against the state of the GSTIN filed (the location's, else the company's); @4 narrows H and LOC.
        /// </summary>
        static string Gstr3BLines()
        {
            string exports = string.Join(", ", new[] { AbSalesGSTType.Export, AbSalesGSTType.GST_EXPORT_WithIGST, AbSalesGSTType.EXPORT_BONDED, AbSalesGSTType.ExportWithOutPayment,
                AbSalesGSTType.ExportWithTax, AbSalesGSTType.GST_SEZ_WithIGST, AbSalesGSTType.SEZ, AbSalesGSTType.SEZUnit }.Select(v => (int)v));
            string inward = " H.vtype in (" + PurchaseSide + ") ";
            string nil = " (det.tax_rate = 0 or ifnull(TX.gst_applicable, 1) = 0) ", non_gst = " ((H.gst_type = " + (int)AbSalesGSTType.GST_Exclude + " and not " + inward + ") or ifnull(TX.code, '') = 'NonGST') ";
            string rcm = ReverseCharge();
            return " (select case when " + inward + " then 'I' else 'O' end as side, " +
                " case when " + inward + " then " + Gstr3BInwardKind() +
                " else case when " + non_gst + " then 'E' when H.gst_type in (" + exports + ") then 'B' when " + nil + " then 'C' else 'A' end end as kind, " +
                " case when " + inward + " and " + Gstr3BRowLines(ABGstr3BITC._NetITCAvailable) + " then 'ITC' end as itc, " +
                " case when " + inward + " and not " + non_gst + " and " + rcm + " then 'RC' end as rc, " +
                " case when lpad(ifnull(POS.code_no, left(" + FABReportService.LocationGstin + ", 2)), 2, '0') = left(" + FABReportService.LocationGstin + ", 2) then 'INTRA' else 'INTER' end as supply_type, " +
                " ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as gst, POS.name as state_name, " + FABReportService.LocationGstin + " as gstin, " +
                " S.sign * det.taxable as taxable, S.sign * det.igst_tax_amount as igst, S.sign * det.cgst_tax_amount as cgst, S.sign * det.sgst_tax_amount as sgst, S.sign * det.cess_amount as cess " +
                " from tr_invoice H inner join (select 1 as sign union all select -1) S on S.sign = case when H.vtype in (" + ReturnsAndNotes + ") and (H.vtype in (" + PurchaseSide + ") or H.vtype not in (" + DebitNotes + ")) then -1 else 1 end " +
                " inner join tr_invoice B on B.id = H.id inner join tr_invoice_detail det on det.vid = H.id left outer join mst_item on mst_item.id = det.item_id " +
                " left outer join mst_party P on P.id = H.party_id left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_pos_customer PC on PC.id = H.pos_party_id " +
                " left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, case when H.vtype in (" + Vtypes(v => v.ToModuleType() == AbModules.POS) + ") then ifnull(PC.state_id, LOC.state_id) else P.billing_state_id end) " +
                " left outer join mst_tax_code TX on TX.id = det.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (" + inward + " or H.vtype in (" + Supplies + ")) @4) X ";
        }

        /// <summary>
        /// The GSTR-3B kind of an inward line (H, B, det, mst_item, TX), as the rows of 4 (A) and (D)
        /// and their zoom list them (FABReportService.GetITCFilter, on B, det and mst_item): NG non-GST
        /// (by the tax code), IMPG imports of goods, IMPS of services (under reverse charge too, as
        /// the row's remark takes them), RCM the other reverse charge (ReverseCharge), INEL
        /// ineligible credit, NIL nil rated or exempt, OTH the other credit, NO4A the rest.
        /// </summary>
        internal static string Gstr3BInwardKind()
        {
            Func<ABGstr3BITC, string> itc = c => " (1 = 1 " + FABReportService.GetITCFilter(c) + ") ";
            return " case when ifnull(TX.code, '') = 'NonGST' then 'NG' when " + itc(ABGstr3BITC._ImportsofGoods) + " then 'IMPG' when " + itc(ABGstr3BITC._ImportsofService) + " then 'IMPS' " +
                " when " + ReverseCharge() + " then 'RCM' when " + itc(ABGstr3BITC._Ineligible) + " then 'INEL' when (det.tax_rate = 0 or ifnull(TX.gst_applicable, 1) = 0) then 'NIL' " +
                " when " + itc(ABGstr3BITC._AllOtherITC) + " then 'OTH' else 'NO4A' end ";
        }

        /// <summary>
        /// The inward lines (H, B, det, mst_item, TX) a row of GSTR-3B's 4 counts, by its zoom key (FABReportModifyDataset.Gstr3B.cs), as
        /// its zoom lists them: 4 (C) the credit (GetITCFilter's) and the reverse charge's, the rows of 4 (A) and (D) the lines of
        /// their kind (Gstr3BInwardKind), and none for the rows no kind counts (4 (A) (4), (B), (D) (1)).
        /// </summary>
        internal static string Gstr3BRowLines(ABGstr3BITC row)
        {
            if (row == ABGstr3BITC._NetITCAvailable) return " ((1 = 1 " + FABReportService.GetITCFilter(row) + ") or " + ReverseCharge() + ") ";
            string kind = row == ABGstr3BITC._ImportsofGoods ? "IMPG" : row == ABGstr3BITC._ImportsofService ? "IMPS" : row == ABGstr3BITC._InwardSupplyliableReverseCharge ? "RCM"
                : row == ABGstr3BITC._AllOtherITC ? "OTH" : row == ABGstr3BITC._Ineligible ? "INEL" : null;
            return kind == null ? " 1 = 2 " : Gstr3BInwardKind() + " = '" + kind + "' ";
        }

        /// <summary>A purchase (H) under reverse charge: the flag, or a reverse charge GST type (as the posting and the grid's remarks take it).</summary>
        static string ReverseCharge()
        {
            return " (ifnull(H.rcm_applicable, 0) = 1 or H.gst_type in (" + string.Join(", ", new[] { AbPurchaseGSTType.RCMEXPENSES, AbPurchaseGSTType.REVERSE_CHARGE_VIA_ISD,
                AbPurchaseGSTType.Reverse_charge_URD, AbPurchaseGSTType.Reverse_charge_registered }.Select(v => (int)v)) + ")) ";
        }

        /// <summary>The sum of a figure (taxable, igst, ...) of the lines of a side and kinds (or credit class), as the column named.</summary>
        static string Gstr3BSum(string figure, string side, string kinds, string name, string supply_type = null)
        {
            return " round(sum(case when X.side = '" + side + "' and (X.kind in (" + kinds + ") or X.itc in (" + kinds + ") or X.rc in (" + kinds + "))" + (supply_type == null ? "" : " and X.supply_type = '" + supply_type + "'") +
                " then X." + figure + " else 0 end), 2) as " + name;
        }

        /// <summary>
        /// Inward supplies for GSTR-2 (G): each purchase invoice or note (H) by tax rate, with the
        /// supplier's GSTIN (the document's, else the party's), its bill number and date, the
        /// place of supply (the document's, else the receiving location's state), the taxes
        /// summed and rcm_applicable 1 under reverse charge (ReverseCharge); @4 narrows the
        /// documents (H, LOC).
        /// </summary>
        static string GstPurchases(bool notes)
        {
            return " (select H.id as voucher_id, H.vtype, ifnull(nullif(H.ref_no, ''), H.vno) as InvNo, ifnull(H.ref_date, H.vdate) as InvDate, H.vno, H.vdate, H.bill_amount as TotalInvoiceValue, " +
                " H.gst_type, case when " + ReverseCharge() + " then 1 else 0 end as rcm_applicable, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as gst, H.party_id, P.name as PartyName, " +
                " lpad(POS.code_no, 2, '0') as PlaceOfSupplyCode, POS.name as PlaceOfSupply, concat(lpad(ifnull(POS.code_no, ''), 2, '0'), '-', ifnull(POS.name, '')) as place_of_supply, H.branch_id, " +
                " case when H.vtype in (" + DebitNotes + ") then 'D' else 'C' end as NoteType, " +
                " ifnull((select lk.parent_vno from tr_linkage lk where lk.company_id = H.company_id and lk.vid = H.id and ifnull(lk.cancel_flag, 0) = 0 limit 1), H.ref_vno) as AgainstInvNo, " +
                " ifnull((select lk.parent_vdate from tr_linkage lk where lk.company_id = H.company_id and lk.vid = H.id and ifnull(lk.cancel_flag, 0) = 0 limit 1), H.ref_date) as AgainstInvDate, " +
                " D.tax_rate, sum(D.taxable) as TotalTaxableValue, sum(D.amount) as amount, sum(D.tax_amount) as tax_amount, sum(D.igst_tax_amount) as TotalIGST, " +
                " sum(D.cgst_tax_amount) as TotalCGST, sum(D.sgst_tax_amount) as TotalSGST, sum(D.cess_amount) as TotalCess, " +
                " sum(case when ifnull(TX.gst_applicable, 1) = 0 or TX.code = 'Ex' then D.taxable else 0 end) as exempted, sum(case when TX.code = 'NonGST' then D.taxable else 0 end) as nongst " +
                " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id " +
                " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, LOC.state_id) " +
                " left outer join mst_tax_code TX on TX.id = D.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and H.vtype in (" + PurchaseSide + ") and H.vtype " + (notes ? "" : "not ") + "in (" + ReturnsAndNotes + ") @4 " +
                " group by H.id, D.tax_rate) G ";
        }

        /// <summary>
        /// GSTR-1's advances (A) by voucher and rate, with the columns of the summary's supplies
        /// (GstR1Columns): received, the advance receipts' lines with their tax (et_advance_payment of
        /// a receipt, SaveUpdate_PaymentReceiptVoucher; the rate is their tax on their taxable); or
        /// adjusted, the advance a sale's line takes (tr_invoice_detail.advance), its taxable and
        /// tax in the line's proportion; @4 narrows the documents (H, LOC).
        /// </summary>
        static string GstAdvances(bool adjusted)
        {
            string share = " * D.advance / nullif(D.taxable + D.tax_amount + D.cess_amount, 0)";
            string tax = adjusted ? "" : " A.igst + A.cgst + A.sgst";
            return " (select H.id as voucher_id, H.vtype, H.vno, H.vdate, " + (adjusted ? "H.gst_type, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, ''))" : "0 as gst_type, ifnull(P.party_gst_no, '')") +
                " as gst, ifnull(P.gst_category, 0) as gst_category, ifnull(P.inactive_gstn, 0) as inactive_gstn, P.gst_effective_from, P.id as party_id, P.name as party_name, " +
                " concat(lpad(ifnull(POS.code_no, ''), 2, '0'), '-', ifnull(POS.name, '')) as place_of_supply, POS.name as party_state, LS.name as location_state, H.branch_id, " +
                " case when ifnull(POS.id, LOC.state_id) = LOC.state_id then 'INTRA' else 'INTER' end as supply_type, " +
                (adjusted ? " H.taxable_total, H.bill_amount, D.tax_rate, round(sum(D.taxable" + share + "), 2) as taxable, sum(D.advance) as amount, round(sum(D.tax_amount" + share + "), 2) as tax_amount, " +
                    " round(sum(D.igst_tax_amount" + share + "), 2) as igst_tax_amount, round(sum(D.cgst_tax_amount" + share + "), 2) as cgst_tax_amount, " +
                    " round(sum(D.sgst_tax_amount" + share + "), 2) as sgst_tax_amount, round(sum(D.cess_amount" + share + "), 2) as cess " +
                    " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id " +
                    " left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, P.billing_state_id) "
                  : " sum(A.taxable) as taxable_total, sum(A.amount) as bill_amount, round((" + tax + ") * 100 / nullif(A.taxable, 0), 2) as tax_rate, sum(A.taxable) as taxable, sum(A.amount) as amount, " +
                    " sum(" + tax + ") as tax_amount, sum(A.igst) as igst_tax_amount, sum(A.cgst) as cgst_tax_amount, sum(A.sgst) as sgst_tax_amount, sum(A.cess) as cess " +
                    " from tr_cash_bank H inner join et_advance_payment A on A.vid = H.id left outer join mst_party P on P.id = A.party_id " +
                    " left outer join mst_state POS on POS.id = P.billing_state_id ") +
                " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_state LS on LS.id = LOC.state_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                (adjusted ? " and D.advance <> 0 and H.vtype in (" + Supplies + ") and H.vtype not in (" + ReturnsAndNotes + ")"
                  : " and A.advance_type = " + (int)AbDebitCredit.Credit) + " @4 group by H.id, " + (adjusted ? "D.tax_rate" : "tax_rate") + ") A ";
        }

        /// <summary>The columns of GSTR-1's supplies and advances that its summary (UpdateGSTR1) reads and shows.</summary>
        const string GstR1Columns = "voucher_id, vtype, vno, vdate, gst_type, gst, gst_category, inactive_gstn, gst_effective_from, party_id, party_name, place_of_supply, party_state, " +
            "location_state, branch_id, supply_type, taxable_total, bill_amount, tax_rate, taxable, amount, tax_amount, igst_tax_amount, cgst_tax_amount, sgst_tax_amount, cess";

        static void PopulateGetReportsGST()
        {
            string exports = string.Join(", ", new[] { AbSalesGSTType.Export, AbSalesGSTType.GST_EXPORT_WithIGST, AbSalesGSTType.EXPORT_BONDED, AbSalesGSTType.ExportWithOutPayment,
                AbSalesGSTType.ExportWithTax }.Select(v => (int)v));
            string invoice_type = " case when G.gst_type in (" + (int)AbSalesGSTType.GST_SEZ_WithIGST + ", " + (int)AbSalesGSTType.SEZ + ", " + (int)AbSalesGSTType.SEZUnit + ") " +
                " then case when G.igst_tax_amount > 0 then 'SEWP' else 'SEWOP' end when G.gst_type = " + (int)AbSalesGSTType.DeemedExport + " then 'DE' else 'R' end as invoice_type, " +
                " case when G.rcm = 1 then 'Y' else 'N' end as reverse_charge ";
            string order = " order by G.InvDate, G.InvNo, G.tax_rate";

            // Invoices to registered buyers (SEZ and deemed exports among them), their taxed lines (the others are in the nil table).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_B2BInvoiceDetail, new Query(
                "select G.*, G.gst as gst_no, " + invoice_type + " from " + GstSupplies(false) + " where G.gst <> '' and G.gst_type not in (" + exports + ") and G.tax_rate <> 0" + order));
            // Inter-state invoices above the limit to unregistered buyers.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_B2CLarge, new Query(
                "select G.* from " + GstSupplies(false) + " where G.gst = '' and G.gst_type not in (" + exports + ") and G.supply_type = 'INTER' " +
                " and G.invoice_value > G.b2c_large_limit and G.tax_rate <> 0" + order));
            // The other taxed supplies to unregistered buyers (E: through an e-commerce operator), less their notes.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_B2CSmall, new Query(
                "select G.*, case when G.e_commerce_gstin <> '' then 'E' else 'OE' end as type from (select * from " + GstSupplies(false) + " union all select * from " + GstSupplies(true, true) + ") G " +
                " where G.gst = '' and G.gst_type not in (" + exports + ") and not (G.supply_type = 'INTER' and G.b2c_value > G.b2c_large_limit) and G.tax_rate <> 0" + order));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_ExportsSummary, new Query(
                "select G.*, case when G.igst_tax_amount > 0 then 'WPAY' else 'WOPAY' end as export_type, G.taxable as TotalTaxableValue, G.cess as cess_amount from " +
                GstSupplies(false) + " where G.gst_type in (" + exports + ")" + order));
            // Credit and debit notes (and returns) of registered buyers, and of the others that
            // are exports or large inter-state ones.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_CreditDebitNote, new Query(
                "select G.*, G.gst as gst_no, G.invoice_value as note_voucher_value, 'N' as pre_gst, " + invoice_type + " from " + GstSupplies(true) + " where G.gst <> ''" + order));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_CreditDebitNote_NonReg, new Query(
                "select G.*, G.invoice_value as note_voucher_value, 'N' as pre_gst, " + invoice_type + ", " +
                " case when G.gst_type in (" + exports + ") then case when G.igst_tax_amount > 0 then 'EXPWP' else 'EXPWOP' end else 'B2CL' end as ur_type from " + GstSupplies(true) +
                " where G.gst = '' and (G.gst_type in (" + exports + ") or (G.supply_type = 'INTER' and G.b2c_value > G.b2c_large_limit))" + order));
            // Supplies without tax: the four rows of the return (1 inter-state and 2 intra-state
            // to registered buyers, 3 and 4 to unregistered ones).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_NilRatesSupplies, new Query(
                "select case when G.gst <> '' then 0 else 2 end + case when G.supply_type = 'INTER' then 1 else 2 end as Seq, " +
                " sum(case when G.gst_type = " + (int)AbSalesGSTType.GST_Exclude + " then 0 else G.exempted end) as ExemptedAmount, " +
                " sum(case when G.gst_type = " + (int)AbSalesGSTType.GST_Exclude + " then G.taxable else G.nongst end) as NonGSTSuppliesAmount, " +
                " sum(case when G.gst_type = " + (int)AbSalesGSTType.GST_Exclude + " then 0 else G.taxable - G.exempted - G.nongst end) as NillRatedAmount " +
                " from " + GstSupplies(false) + " where G.tax_rate = 0 and G.gst_type not in (" + exports + ") group by 1 order by 1"));

            // By HSN/SAC, unit and rate: quantities and values of invoices less those of notes.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_HSN_SAC_SummaryOutwardSupplies, new Query(
                "select GC.name as HSNCode, GC.name as hsn_code, ifnull(nullif(GC.id_name, ''), GC.name) as HSNDescription, ifnull(GC.type, 0) as HSNType, ifnull(U.uqc, U.name) as Unit, ifnull(U.uqc, U.name) as uqc, " +
                " D.tax_rate as Tax_Rate, D.tax_rate, sum(S.sign * D.qty) as Qty, sum(S.sign * D.taxable) as TaxableValue, sum(S.sign * D.igst_tax_amount) as TotalIGST, " +
                " sum(S.sign * D.cgst_tax_amount) as TotalCGST, sum(S.sign * D.sgst_tax_amount) as TotalSGST, sum(S.sign * D.cess_amount) as cess, " +
                " sum(S.sign * (D.taxable + D.tax_amount + D.cess_amount)) as TotalValue " +
                " from tr_invoice H inner join (select 1 as sign union all select -1) S on S.sign = case when H.vtype in (" + ReturnsAndNotes + ") and H.vtype not in (" + DebitNotes + ") then -1 else 1 end " +
                " inner join tr_invoice_detail D on D.vid = H.id left outer join mst_item I on I.id = D.item_id left outer join mst_gst_classification GC on GC.id = I.gst_classification_id " +
                " left outer join mst_item_unit U on U.id = D.unit_id left outer join mst_location LOC on LOC.id = H.branch_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and H.vtype in (" + Supplies + ") @4 group by GC.name, GC.id_name, GC.type, ifnull(U.uqc, U.name), D.tax_rate order by GC.name, D.tax_rate"));

            // The documents issued in the period: each series' first and last number, how many
            // and how many cancelled.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1_DocumentSummary, new Query(
                "select case when H.vtype in (" + DebitNotes + ") then 'Debit Note' when H.vtype in (" + ReturnsAndNotes + ") then 'Credit Note' " +
                " else 'Invoices for outward supply' end as type, H.vtype, H.vtype as ZoomType, ifnull(H.prefix, '') as prefix, " +
                " (select x.vno from tr_invoice x where x.company_id = H.company_id and x.vtype = H.vtype and ifnull(x.prefix, '') = ifnull(H.prefix, '') and " + InPeriod("x") +
                " order by x.num, x.vno limit 1) as min_num, " +
                " (select x.vno from tr_invoice x where x.company_id = H.company_id and x.vtype = H.vtype and ifnull(x.prefix, '') = ifnull(H.prefix, '') and " + InPeriod("x") +
                " order by x.num desc, x.vno desc limit 1) as max_num, count(*) as total, " +
                " sum(case when ifnull(H.document_status, 0) = " + (int)AbDocumentStatus.Cancelled + " then 1 else 0 end) as cancelled " +
                " from tr_invoice H left outer join mst_location LOC on LOC.id = H.branch_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and H.vtype in (" + Supplies + ") @4 " +
                " group by H.vtype, ifnull(H.prefix, '') order by 1, H.vtype"));

            // GSTR-3B: one row of the return's figures (3.1 outward and reverse charge, 4 credit,
            // 5 inward exempt and non-GST) of the GSTIN filed; 4 (A) (4), 4 (B) and 4 (D) (1), whose
            // zoom names no case of the ITC filter, are not kept in documents.
            System.Collections.Generic.List<string> figures = new System.Collections.Generic.List<string>();
            Action<string, string, string> section = (name, side, kinds) =>
            {
                foreach (string f in new[] { "taxable|Taxable", "igst|IGST", "cgst|CGST", "sgst|SGST", "cess|Cess" })
                    figures.Add(Gstr3BSum(f.Split('|')[0], side, kinds, name + "_" + f.Split('|')[1]));
            };
            section("_31A", "O", "'A'"); section("_31B", "O", "'B'"); section("_31C", "O", "'C'"); section("_31D", "I", "'RC'"); section("_31E", "O", "'E'");
            section("_4A1", "I", "'IMPG'"); section("_4A2", "I", "'IMPS'"); section("_4A3", "I", "'RCM'"); section("_4A4", "I", "''"); section("_4A5", "I", "'OTH'");
            section("_4B1", "I", "''"); section("_4B2", "I", "''"); section("_4C", "I", "'ITC'"); section("_4D1", "I", "''"); section("_4D2", "I", "'INEL'");
            figures.Add(Gstr3BSum("taxable", "I", "'NIL'", "_5A_InterState", "INTER")); figures.Add(Gstr3BSum("taxable", "I", "'NIL'", "_5A_IntraState", "INTRA"));
            figures.Add(Gstr3BSum("taxable", "I", "'NG'", "_5B_InterState", "INTER")); figures.Add(Gstr3BSum("taxable", "I", "'NG'", "_5B_IntraState", "INTRA"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR3B, new Query(
                "select ifnull(max(X.gstin), (select c.vat_gst_no from ent_company c where c.id = @1)) as gst_no, (select c.code from ent_company c where c.id = @1) as company_code, " +
                string.Join(", ", figures) + " from " + Gstr3BLines()));
            // 3.2: inter-state taxed supplies to unregistered persons by place of supply.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR3B_2, new Query(
                "select X.state_name, 'Supplies made to Unregistered Person' as nature, round(sum(X.taxable), 2) as taxable, round(sum(X.igst), 2) as tax_amount from " + Gstr3BLines() +
                " where X.side = 'O' and X.kind = 'A' and X.gst = '' and X.supply_type = 'INTER' group by X.state_name order by X.state_name"));
            // The GSTR-3B rows' zoom: the lines of the inward documents of the period, each with its
            // item and tax; @4 the lines of the row zoomed (Gstr3BRowLines) with the GSTIN and location chosen (on H, the same document).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GstReport3BITC, new Query(
                "select H.id as voucher_id, H.vtype as ZoomType, H.vtype, '' as voucher_name, H.vno, H.vdate, H.gst_type, H.branch_id, LOC.name as location_name, " +
                " ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as party_gst_no, P.name as party_name, mst_item.name as item_name, det.tax_rate, det.taxable, " +
                " det.igst_tax_amount as igst, det.cgst_tax_amount as cgst, det.sgst_tax_amount as sgst, det.cess_amount as cess " +
                " from tr_invoice H inner join tr_invoice B on B.id = H.id inner join tr_invoice_detail det on det.vid = H.id left outer join mst_item on mst_item.id = det.item_id " +
                " left outer join mst_party P on P.id = H.party_id left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_tax_code TX on TX.id = det.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and H.vtype in (" + PurchaseSide + ") @4 order by H.vdate, H.vno"));
            // 6.1: the tax of each head (outward less nothing paid yet) set off by the credit of
            // 4 (C): integrated credit first on integrated tax, then on central and state tax;
            // central and state credit on their own head, then on integrated tax; the rest in cash,
            // as is the reverse charge of 3.1 (d) (R).
            string t = "(select " + Gstr3BSum("igst", "O", "'A', 'B'", "Li") + ", " + Gstr3BSum("cgst", "O", "'A', 'B'", "Lc") + ", " + Gstr3BSum("sgst", "O", "'A', 'B'", "Ls") + ", " +
                Gstr3BSum("cess", "O", "'A', 'B'", "Lcs") + ", " + Gstr3BSum("igst", "I", "'ITC'", "Ci") + ", " + Gstr3BSum("cgst", "I", "'ITC'", "Cc") + ", " +
                Gstr3BSum("sgst", "I", "'ITC'", "Cs") + ", " + Gstr3BSum("cess", "I", "'ITC'", "Ccs") + ", " + Gstr3BSum("igst", "I", "'RC'", "Ri") + ", " +
                Gstr3BSum("cgst", "I", "'RC'", "Rc") + ", " + Gstr3BSum("sgst", "I", "'RC'", "Rs") + ", " + Gstr3BSum("cess", "I", "'RC'", "Rcs") + " from " + Gstr3BLines() + ") T";
            string u1 = "(select T.*, greatest(least(T.Li, T.Ci), 0) as u_ii from " + t + ") U1";
            string u2 = "(select U1.*, greatest(least(U1.Lc, U1.Ci - U1.u_ii), 0) as u_ic from " + u1 + ") U2";
            string u3 = "(select U2.*, greatest(least(U2.Ls, U2.Ci - U2.u_ii - U2.u_ic), 0) as u_is, greatest(least(U2.Lc - U2.u_ic, U2.Cc), 0) as u_cc from " + u2 + ") U3";
            string u4 = "(select U3.*, greatest(least(U3.Ls - U3.u_is, U3.Cs), 0) as u_ss, greatest(least(U3.Li - U3.u_ii, U3.Cc - U3.u_cc), 0) as u_ci, greatest(least(U3.Lcs, U3.Ccs), 0) as u_cscs from " + u3 + ") U4";
            string u = "(select U4.*, greatest(least(U4.Li - U4.u_ii - U4.u_ci, U4.Cs - U4.u_ss), 0) as u_si from " + u4 + ") U";
            Func<string, string, string, string, string, string, string> head = (description, cash, i, c, st, cs) =>
                "select '" + description + "' as Description, greatest(" + cash + ", 0) as paid_in_cash, 0 as interest, " + i + " as itc_integrated_tax, " + c + " as itc_central_tax, " +
                st + " as itc_state_tax, 0 as late_fee, " + cs + " as itc_cess from " + u;
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR3B_3, new Query(
                head("Integrated Tax", "U.Li - U.u_ii - U.u_ci - U.u_si + U.Ri", "U.u_ii", "U.u_ci", "U.u_si", "0") + " union all " +
                head("Central Tax", "U.Lc - U.u_ic - U.u_cc + U.Rc", "U.u_ic", "U.u_cc", "0", "0") + " union all " +
                head("State/UT Tax", "U.Ls - U.u_is - U.u_ss + U.Rs", "U.u_is", "0", "U.u_ss", "0") + " union all " +
                head("Cess", "U.Lcs - U.u_cscs + U.Rcs", "0", "0", "0", "U.u_cscs")));

            // Tax deducted at source in the period: each deduction with its voucher, deductee,
            // section and rate, what it was deducted on and how much (@4 narrows T).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_TDSRegister, new Query(
                "select T.id as detail_id, T.vid as voucher_id, T.vtype, T.vtype as ZoomType, T.vno, T.vdate, T.branch_id, LOC.name as location_name, T.deductee_party_id as party_id, " +
                " P.name as party_name, P.code as party_code, P.pan, T.section_id as tds_section_id, T.rate as tds_rate, T.gross_amount, T.tds_amount, T.tds_gl_id, GL.name as tds_ledger_name " +
                " from et_tds T left outer join mst_party P on P.id = T.deductee_party_id left outer join mst_location LOC on LOC.id = T.branch_id left outer join mst_ledger GL on GL.id = T.tds_gl_id " +
                " where T.enterprise_id = @0 and T.company_id = @1 and " + InPeriod("T") + NotCancelled("T") + " @4 order by T.vdate, T.vno"));

            // GSTR-2 sections: taxed purchases from registered (gst set) and other suppliers,
            // imports, their notes, nil rated/exempt/non-GST by inter/intra-state, reverse charge,
            // HSN summary (notes less); Rpt_GSTR2 the return's screen: by supplier, then the imports
            // and the HSN summary, after the suppliers so that its shaping (UpdateGSTR2) sums no
            // import into a supplier's B2B row; an import under reverse charge stands among the
            // imports only.
            string imports = string.Join(", ", new[] { AbPurchaseGSTType.IMPORT, AbPurchaseGSTType.IMPORTEXPENSES, AbPurchaseGSTType.IMPORTOWNGOODS, AbPurchaseGSTType.Import_SEZ,
                AbPurchaseGSTType.Import_Service }.Select(v => (int)v));
            string taxed = " G.tax_rate <> 0 ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_B2BInvoice, new Query(
                "select G.* from " + GstPurchases(false) + " where " + taxed + " and G.gst_type not in (" + imports + ") order by G.gst, G.InvDate, G.InvNo, G.tax_rate"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_Import, new Query(
                "select G.* from " + GstPurchases(false) + " where G.gst_type in (" + imports + ") order by G.InvDate, G.InvNo, G.tax_rate"));
            // GSTR-4 (a composition dealer's return, TAXPRO_* sections): purchases from registered
            // and unregistered suppliers, imports of services, their notes, as the GSTR-4 JSON and
            // summary read them (reverse_charge Yes/No, document_type Credit Note/Debit Note); and the
            // turnover taxed at the company's composition rate. Rpt_GSTR4 the summary's empty table,
            // which its shaping (ModifyDataset_GSTR4) fills from those, narrowing them (@4) by
            // mst_location.gst_no: the location is joined under its own name too.
            string gstr4 = "select G.gst, G.InvNo as ref_no, G.InvDate as VDate, G.vno, G.TotalInvoiceValue as bill_value, G.place_of_supply, " +
                " case when G.rcm_applicable = 1 then 'Yes' else 'No' end as reverse_charge, 'R' as invoice_type, case when G.TotalIGST <> 0 then 'INTER' else 'INTRA' end as supply_type, " +
                " 'OTH' as inward_supply_type, case when G.NoteType = 'D' then 'Debit Note' else 'Credit Note' end as document_type, G.AgainstInvNo, G.AgainstInvDate, G.tax_rate, G.TotalTaxableValue as taxable, G.TotalIGST as igst, " +
                " G.TotalCGST as cgst, G.TotalSGST as sgst, G.TotalCess as cess from ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4, new Query("select " + string.Join(", ", new[] { "description", "sub_description", "no_of_supplier", "no_of_notes",
                "no_of_invoice", "invoice_value", "taxable", "igst", "cgst", "sgst", "cess", "voucher_id" }.Select(c => "cast('' as char(100)) as " + c)) + ", 0 as ZoomType from dual where 1 = 0"));
            string own_location = " left outer join mst_location LOC on LOC.id = H.branch_id ";
            Func<bool, string> g4p = notes => GstPurchases(notes).Replace(own_location, own_location + " left outer join mst_location on mst_location.id = H.branch_id ");
            Func<bool, string> g4s = notes => GstSupplies(notes).Replace(own_location, own_location + " left outer join mst_location on mst_location.id = H.branch_id ");
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_4A_B2B, new Query(gstr4 + g4p(false) + " where G.gst <> '' and G.gst_type not in (" + imports + ") order by G.gst, G.InvDate, G.InvNo"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_4C_B2BUR, new Query(gstr4 + g4p(false) + " where G.gst = '' and G.gst_type not in (" + imports + ") order by G.InvDate, G.InvNo"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_4D_Imps, new Query(gstr4 + g4p(false) + " where G.gst_type = " + (int)AbPurchaseGSTType.Import_Service + " order by G.InvDate, G.InvNo"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_5B_CDNR, new Query(gstr4 + g4p(true) + " where G.gst <> '' order by G.gst, G.vdate, G.vno"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_5B_CDNUR, new Query(gstr4 + g4p(true) + " where G.gst = '' order by G.vdate, G.vno"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR4_6_TXOSA, new Query(
                "select R.rate_of_tax, R.taxable, round(R.taxable * R.rate_of_tax / 200, 2) as cgst, round(R.taxable * R.rate_of_tax / 200, 2) as sgst, " +
                " 'Turnover' as Description, '' as Reason from (select ifnull((select c.rate_of_tax from ent_company c where c.id = @1), 0) as rate_of_tax, " +
                " ifnull(sum(case when G.document_type = 'C' and G.vtype in (" + ReturnsAndNotes + ") then -G.taxable else G.taxable end), 0) as taxable " +
                " from (select G.* from " + g4s(false) + " union all select Y.* from " + g4s(true).Replace(") G ", ") Y ") + ") G) R where R.taxable <> 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_CreditDebitNotes, new Query(
                "select G.*, G.TotalTaxableValue as Taxable, G.TotalIGST as IGSTAmount, G.TotalCGST as CGSTAmount, G.TotalSGST as SGSTAmount, G.TotalCess as CessAmount from " +
                GstPurchases(true) + " order by G.gst, G.InvDate, G.InvNo, G.tax_rate"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_ReverseChargeInput, new Query(
                "select G.*, G.TotalTaxableValue as Taxable, G.TotalCess as CessAmount from " + GstPurchases(false) + " where G.rcm_applicable = 1 order by G.InvDate, G.InvNo, G.tax_rate"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_NilRated, new Query(
                "select case when G.PlaceOfSupplyCode = left(G.gst, 2) or G.gst = '' then 'Intra-State supplies' else 'Inter-State supplies' end as Description, 0 as CoumpoundingDealer, " +
                " sum(G.TotalTaxableValue - G.exempted - G.nongst) as NillRatedSupply, sum(G.exempted) as ExemptedSupply, sum(G.nongst) as NonGSTSupply " +
                " from " + GstPurchases(false) + " where G.tax_rate = 0 group by 1 order by 1"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2_HSN_SACSummaryInwardSupplies, new Query(
                m_ListGetSubQuery[GetQuerySubType.Rpt_GSTR1_HSN_SAC_SummaryOutwardSupplies].MYSqlQuery.Replace(" and H.vtype in (" + Supplies + ") @4", " and H.vtype in (" + PurchaseSide + ") @4")
                .Replace(" when H.vtype in (" + ReturnsAndNotes + ") and H.vtype not in (" + DebitNotes + ") then -1", " when H.vtype in (" + ReturnsAndNotes + ") then -1")
                .Replace(" sum(S.sign * D.cess_amount) as cess, ", " sum(S.sign * D.cess_amount) as cess, sum(S.sign * D.cess_amount) as CessAmount, ")));
            string row = " G.gst as gst_no, G.PartyName as party_name, G.voucher_id, G.vtype, G.InvNo, G.InvDate, G.tax_rate, G.TotalTaxableValue as taxable, G.TotalTaxableValue + G.tax_amount as amount, " +
                " G.tax_amount, G.TotalIGST as igst_tax_amount, G.TotalCGST as cgst_tax_amount, G.TotalSGST as sgst_tax_amount, null as hsn_code ";
            string hsn = m_ListGetSubQuery[GetQuerySubType.Rpt_GSTR2_HSN_SACSummaryInwardSupplies].MYSqlQuery.Replace(" D.tax_rate as Tax_Rate, D.tax_rate,", " D.tax_rate,");
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2, new Query(
                "select * from (select 'B2B Invoice' as type, " + (int)AbMenuMaster.B2B + " as ZoomType, " + row + " from " + GstPurchases(false) + " where " + taxed + " and G.gst <> '' and G.rcm_applicable = 0 " +
                " and G.gst_type not in (" + imports + ") union all select 'Credit/Debit Note', 0, " + row + " from " + GstPurchases(true) +
                " union all select 'Reverse Charge Liability', 0, " + row + " from " + GstPurchases(false) + " where G.rcm_applicable = 1 and G.gst_type not in (" + imports + ")" +
                " union all select 'Import', 0, " + row + " from " + GstPurchases(false) + " where G.gst_type in (" + imports + ")" +
                " union all select 'HSN/SAC Summary', 0, '', HS.HSNDescription, null, null, null, null, HS.tax_rate, HS.TaxableValue, HS.TaxableValue + HS.TotalIGST + HS.TotalCGST + HS.TotalSGST, " +
                " HS.TotalIGST + HS.TotalCGST + HS.TotalSGST, HS.TotalIGST, HS.TotalCGST, HS.TotalSGST, HS.HSNCode from (" + hsn + ") HS) R " +
                " order by field(R.type, 'Import', 'HSN/SAC Summary'), R.gst_no, R.type desc, R.InvDate, R.hsn_code"));

            // GSTR-1 Annexure-1's sections, the menus its summary's rows (UpdateGSTR1Annexure1) zoom to:
            // each document of the section by rate, with its HSN codes. 3A-3F and 4 the supplies (G: invoices, notes less), 3H-3K the purchase invoices (P).
            string sez = (int)AbSalesGSTType.GST_SEZ_WithIGST + ", " + (int)AbSalesGSTType.SEZ + ", " + (int)AbSalesGSTType.SEZUnit;
            Func<string, string> hsn_of = g => " (select group_concat(distinct GC.name) from tr_invoice_detail d2 inner join mst_item I on I.id = d2.item_id " +
                " inner join mst_gst_classification GC on GC.id = I.gst_classification_id where d2.vid = " + g + ".voucher_id and d2.tax_rate = " + g + ".tax_rate) as hsn_code, ";
            string annex_out = "select G.voucher_id, G.vtype as ZoomType, G.party_name, G.party_state, G.gst as party_gst, case when G.vtype not in (" + ReturnsAndNotes + ") then 'Invoice' " +
                " when G.document_type = 'D' then 'Debit Note' else 'Credit Note' end as document_type, G.vno, G.vdate, G.bill_amount as bill_total_amount, " + hsn_of("G") +
                " G.tax_rate, G.taxable, G.igst_tax_amount, G.cgst_tax_amount, G.sgst_tax_amount, G.cess as cess_amount, G.shipping_tracking_no, G.shipping_date, G.e_commerce_gstin, " +
                " case when G.vtype in (" + ReturnsAndNotes + ") then 0 else G.taxable end as supply_made, case when G.vtype in (" + ReturnsAndNotes + ") then -G.taxable else 0 end as supply_return, " +
                " G.taxable as supply_net from (select * from " + GstSupplies(false) + " union all select * from " + GstSupplies(true, true) + ") G where G.tax_rate <> 0 and ";
            string annex_in = "select P.voucher_id, P.vtype as ZoomType, P.PartyName as party_name, P.PlaceOfSupply as party_state, P.gst as party_gst, 'Invoice' as document_type, " +
                " P.InvNo as vno, P.InvDate as vdate, P.TotalInvoiceValue as bill_total_amount, " + hsn_of("P") + " P.tax_rate, P.TotalTaxableValue as taxable, P.TotalIGST as igst_tax_amount, " +
                " P.TotalCGST as cgst_tax_amount, P.TotalSGST as sgst_tax_amount, P.TotalCess as cess_amount, B.bill_of_entry_no, B.bill_of_entry_date from " +
                GstPurchases(false).Replace(") G ", ") P ") + " inner join tr_invoice B on B.id = P.voucher_id where ";
            foreach (var s in new[] {
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3A_B2C, annex_out + "G.gst = '' and G.gst_type not in (" + exports + ", " + sez + ")"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3B_B2B, annex_out + "G.gst <> '' and G.gst_type not in (" + exports + ", " + sez + ")"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3C_ExpWithPay, annex_out + "G.gst_type in (" + exports + ") and G.igst_tax_amount <> 0"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3D_ExpWithoutPay, annex_out + "G.gst_type in (" + exports + ") and G.igst_tax_amount = 0"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3E_SEZWithPay, annex_out + "G.gst_type in (" + sez + ") and G.igst_tax_amount <> 0"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3F_SEZWithoutPay, annex_out + "G.gst_type in (" + sez + ") and G.igst_tax_amount = 0"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_4_ECom, annex_out + "G.e_commerce_gstin <> ''"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3H_RCM, annex_in + "P.rcm_applicable = 1 and P.gst_type not in (" + imports + ")"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3I_IMPS, annex_in + "P.gst_type = " + (int)AbPurchaseGSTType.Import_Service),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3J_IMPG, annex_in + "P.gst_type in (" + (int)AbPurchaseGSTType.IMPORT + ", " + (int)AbPurchaseGSTType.IMPORTEXPENSES + ", " +
                    (int)AbPurchaseGSTType.IMPORTOWNGOODS + ")"),
                Tuple.Create(GetQuerySubType.Rpt_GSTR1Annexure1_3K_IMPGSEZ, annex_in + "P.gst_type = " + (int)AbPurchaseGSTType.Import_SEZ) })
            {
                m_ListGetSubQuery.Add(s.Item1, new Query(s.Item2 + " order by vdate, vno, tax_rate"));
            }

            // GSTR-2A against the books, by supplier and month: the tax of the purchases of each
            // supplier's GSTIN (books) and of the invoices the portal gave for the GSTIN filed
            // (taxpro_gstr2a, by the month downloaded); @4 narrows both (H, LOC).
            string own = FABReportService.LocationGstin;
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR2AReconciliationPartyMonthSummary, new Query(
                "select (select p.id from mst_party p where p.company_id = @1 and p.party_gst_no = X.ctin order by p.name limit 1) as party_id, " +
                " ifnull((select p.name from mst_party p where p.company_id = @1 and p.party_gst_no = X.ctin order by p.name limit 1), X.ctin) as party_name, X.ctin, X.ctin as gst_no, X.for_month, " +
                " round(sum(X.books), 2) as tax_amount, round(sum(X.gstn), 2) as gstn_tax_amount, round(sum(X.books) - sum(X.gstn), 2) as diff_tax_amount from (" +
                " select G.gst as ctin, month(G.vdate) as for_month, G.tax_amount * case when G.vtype in (" + ReturnsAndNotes + ") then -1 else 1 end as books, 0 as gstn " +
                " from (select * from " + GstPurchases(false) + " union all select * from " + GstPurchases(true) + ") G where G.gst <> '' " +
                " union all select A.ctin, A.upload_month, 0, ifnull(A.iamt, 0) + ifnull(A.camt, 0) + ifnull(A.samt, 0) + ifnull(A.csamt, 0) " +
                " from taxpro_gstr2a A inner join (select cast(null as char(50)) as gst_no) LOC inner join (select cast(@1 as char(36)) as company_id, cast(null as char(36)) as branch_id) H " +
                " where A.company_id = @1 and A.gstin = " + own + " and A.upload_year * 100 + A.upload_month between year(@2) * 100 + month(@2) and year(@3) * 100 + month(@3) @4) X " +
                " group by X.ctin, X.for_month order by party_name, X.ctin, X.for_month"));

            // The Gulf VAT return (MENU_VATRETURN): each supply or purchase-side document of the period (no stock document) with its VAT type, the
            // emirate (state) of supply, the party's country, taxable, tax and amount; its shaping
            // builds the return's rows (heading1, heading2, row_index) from them. A period without
            // documents gives one empty row of the Default state (which the shaping leaves out), so
            // its return is built with nothing in it.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_VATReturn_MiddleEast, new Query(
                "select cast('' as char(200)) as heading1, cast('' as char(200)) as heading2, 0 as row_index, X.vtype, X.gst_type, X.ref_date, " +
                " cast(coalesce(X.state_name, 'Default') as char(100)) as state_name, cast(ifnull(X.country_name, '') as char(100)) as country_name, " +
                " ifnull(X.taxable, 0) as taxable, ifnull(X.tax_amount, 0) as tax_amount, ifnull(X.amount, 0) as amount, cast(0 as decimal(18, 2)) as adjustment " +
                " from (select 1 as one) O left outer join (select H.vtype, H.gst_type, H.ref_date, ifnull(POS.name, '') as state_name, ifnull(P.billing_country, '') as country_name, " +
                " sum(D.taxable) as taxable, sum(D.tax_amount) as tax_amount, sum(D.amount) as amount " +
                " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id " +
                " left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, P.billing_state_id) " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (H.vtype in (" + PurchaseSide + ") or H.vtype in (" + Supplies + ")) @4 group by H.id) X on 1 = 1"));

            // The FTA audit file (DownloadFTAVATAuditFile) of the period: the lines of purchases and
            // of supplies with the party's name and TRN, value and VAT in the company's currency and
            // the document's, and the postings of the general ledger with the document each came from.
            string audit_lines = " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id " +
                " left outer join mst_item I on I.id = D.item_id left outer join mst_tax_code TX on TX.id = D.tax_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled;
            string audit_columns = " H.vdate as InvoiceDate, H.vno as InvoiceNo, ifnull(H.ref_no, '') as PermitNo, H.id as TransactionID, D.sequence as LineNo, " +
                " ifnull(I.name, '') as ProductDescription, ";
            m_ListGetSubQuery.Add(GetQuerySubType.GetFTAAudit_Purchase, new Query(
                "select P.name as SupplierName, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as SupplierTRN, " + audit_columns +
                " D.taxable as PurchaseValueAED, D.tax_amount as VATValueAED, ifnull(TX.name, '') as TaxCode, H.currency_code as FCYCode, " +
                " D.taxable / ifnull(nullif(H.conv_rate, 0), 1) as PurchaseFCY, D.tax_amount / ifnull(nullif(H.conv_rate, 0), 1) as VATFCY " +
                audit_lines + " and H.vtype in (" + Purchases + ") order by H.vdate, H.vno, D.sequence"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetFTAAudit_Supply, new Query(
                "select P.name as CustomerName, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as CustomerTRN, " + audit_columns +
                " D.taxable as SupplyValueAED, D.tax_amount as VATValueAED, ifnull(TX.name, '') as TaxCode, cast(ifnull(P.billing_country, '') as char(100)) as Country, " +
                " H.currency_code as FCYCode, D.taxable / ifnull(nullif(H.conv_rate, 0), 1) as SupplyFCY, D.tax_amount / ifnull(nullif(H.conv_rate, 0), 1) as VATFCY " +
                audit_lines + " and H.vtype in (" + Supplies + ") and H.vtype not in (" + ReturnsAndNotes + ") order by H.vdate, H.vno, D.sequence"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetFTAAudit_GL, new Query(
                "select TM.vdate as TransactionDate, GL.code as AccountID, GL.name as AccountName, ifnull(TM.remark, '') as TransactionDescription, ifnull(P.name, '') as Name, " +
                " TM.id as TransactionID, TM.vno as SourceDocumentID, cast('' as char(100)) as SourceType, TM.vtype, " + DebitOf("TM") + " as Debit, " + CreditOf("TM") + " as Credit " +
                " from et_transaction_master TM left outer join mst_ledger GL on GL.id = TM.gl_id left outer join mst_party P on P.id = TM.party_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and " + InPeriod("TM") + NotCancelled("TM") + " order by TM.vdate, TM.vno"));

            // The supplies as the GSTR-1 summary sorts them (one row an invoice and rate), the
            // returns' and notes' amounts negative: the sorting (UpdateGSTR1) turns each kind to
            // its side and takes the note rows off the total.
            // The advances received and adjusted follow, one row a voucher, as the summary keeps them.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR1, new Query(
                "select R.*, R.gst as party_gst, R.gst as gst_no from (select G." + GstR1Columns.Replace(", ", ", G.") + ", " + (int)AbMenuMaster.Report_GST_R1_Summary_Supplies + " as ZoomType, '' as Type from (" +
                "select * from " + GstSupplies(false) + " union all select * from " + GstSupplies(true).Replace("sum(D.", "-sum(D.") + ") G" +
                " union all select " + GstR1Columns.Replace("tax_rate, taxable, amount, tax_amount, igst_tax_amount, cgst_tax_amount, sgst_tax_amount, cess",
                    "max(tax_rate), sum(taxable), sum(amount), sum(tax_amount), sum(igst_tax_amount), sum(cgst_tax_amount), sum(sgst_tax_amount), sum(cess)") +
                ", " + (int)AbMenuMaster.Report_GST_R1_Advance_Summary + ", 'Advance Received' from " + GstAdvances(false) + " group by A.voucher_id" +
                " union all select " + GstR1Columns.Replace("tax_rate, taxable, amount, tax_amount, igst_tax_amount, cgst_tax_amount, sgst_tax_amount, cess",
                    "max(tax_rate), sum(taxable), sum(amount), sum(tax_amount), sum(igst_tax_amount), sum(cgst_tax_amount), sum(sgst_tax_amount), sum(cess)") +
                ", " + (int)AbMenuMaster.Report_GST_R1_HSN_Adjustment + ", 'Advance Adjusted' from " + GstAdvances(true) + " group by A.voucher_id) R order by R.vdate, R.vno"));
            // GSTR-1's advances by place of supply and rate (the file's at and txpd).
            foreach (bool adjusted in new[] { false, true })
            {
                m_ListGetSubQuery.Add(adjusted ? GetQuerySubType.Rpt_GSTR1_AdvanceAdjusted : GetQuerySubType.Rpt_GSTR1_Advance, new Query(
                    "select A.place_of_supply, A.supply_type, A.tax_rate, sum(A.taxable) as taxable, sum(A.amount) as amount, sum(A.igst_tax_amount) as igst, " +
                    " sum(A.cgst_tax_amount) as cgst, sum(A.sgst_tax_amount) as sgst, sum(A.cess) as cess from " + GstAdvances(adjusted) +
                    " group by A.place_of_supply, A.supply_type, A.tax_rate order by A.place_of_supply, A.tax_rate"));
            }
        }

        #endregion

        #region Trial balance, balance sheet, ledgers and books

        /// <summary>
        /// The chart of accounts as rows X: groups (COA) and ledgers (CHART_OF_ACCOUNT_LEDGER,
        /// sub-ledgers left out) with the group above (parent_id), the head (main_parent_code)
        /// and the name indented by depth.
        /// </summary>
        static readonly string CoaRows = " (select g.id, g.parent_id, concat(repeat('    ', " + Depth("g.code_prefix") + "), g.name) as name, g.code, " +
            " ifnull(nullif(g.main_parent_code, ''), concat(left(g.code, 1), '0000000')) as main_parent_code, " + (int)AbMenuMaster.COA + " as master_type, 0 as ZoomType, 1 as is_group " +
            " from mst_ledger_group g where g.enterprise_id = @0 and g.company_id in (@company_ids) " +
            " union all " +
            " select l.id, l.under_ledger_group_id, concat(repeat('    ', " + Depth("lg.code_prefix") + " + 1), l.name), l.code, " +
            " ifnull(nullif(l.main_parent_code, ''), lg.main_parent_code), " + (int)AbMenuMaster.CHART_OF_ACCOUNT_LEDGER + ", " + (int)AbMenuMaster.LEDGER + ", 0 " +
            " from mst_ledger l left outer join mst_ledger_group lg on lg.id = l.under_ledger_group_id " +
            " where l.enterprise_id = @0 and l.company_id in (@company_ids) and ifnull(l.is_subledger, 0) = 0) X ";

        /// <summary>The depth of a group by its code prefix: 1, 13, 1301, 130101 are 0, 1, 2, 3.</summary>
        static string Depth(string prefix)
        {
            return "(case when length(ifnull(" + prefix + ", '')) <= 2 then greatest(length(ifnull(" + prefix + ", '')) - 1, 0) else floor(length(" + prefix + ") / 2) end)";
        }

        /// <summary>The head of the ledger of a posting (GL, with its group GG).</summary>
        const string PostingHead = " ifnull(nullif(GL.main_parent_code, ''), GG.main_parent_code) ";

        /// <summary>
        /// Opening (before @2), the period's debits and credits and the closing of each ledger (B),
        /// from postings up to @3 narrowed by the text given (on TM).
        /// </summary>
        static string LedgerBalances(string condition)
        {
            return " (select TM.gl_id, sum(case when TM.vdate < @2 then " + Signed("TM") + " else 0 end) as opening, " +
                " sum(case when TM.vdate >= @2 then " + DebitOf("TM") + " else 0 end) as dr, sum(case when TM.vdate >= @2 then " + CreditOf("TM") + " else 0 end) as cr, " +
                " sum(" + Signed("TM") + ") as closing, " +
                // Income and expense count from the from date; the balance sheet heads from the start.
                " sum(case when " + PostingHead + " in ('30000000', '40000000') and TM.vdate < @2 then 0 else " + Signed("TM") + " end) as net " +
                " from et_transaction_master TM left outer join mst_ledger GL on GL.id = TM.gl_id left outer join mst_ledger_group GG on GG.id = GL.under_ledger_group_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < date_add(@3, interval 1 day) " + Approved("TM") + condition + " group by TM.gl_id) B ";
        }

        /// <summary>
        /// A ledger-like statement: for each key (the ledger, party, ...) its opening row (VNo
        /// Opening, dated @2) and then its postings of the period, with debit, credit and net in
        /// the company's and the voucher's currency. key_columns name the key and its labels from
        /// the joins given; the text condition narrows the postings (TM).
        /// </summary>
        static string LedgerStatement(string key_columns, string key, string joins, string condition, string order, string debit = "Debit", string credit = "Credit",
            string net = "Net", string balance = "Balance", string cur_debit = "CurDebit", string cur_credit = "CurCredit", string cur_net = "CurNet", string cur_balance = "CurBalance")
        {
            string amounts = " as " + net + ", cast(0 as decimal(20,6)) as " + balance + ", ";
            return "select * from (" +
                " select " + key_columns + ", null as voucher_id, null as detail_id, 0 as ZoomType, '' as voucher_name, cast(@2 as datetime) as VDate, 'Opening' as VNo, " +
                " 'Opening' as Voucher_no, '' as Remark, '' as ContraLedger, '' as ContraParty, null as branch_id, '' as location_name, '' as currency_code, 0 as Debit_Credit, " +
                " greatest(sum(" + Signed("TM") + "), 0) as " + debit + ", greatest(-sum(" + Signed("TM") + "), 0) as " + credit + ", sum(" + Signed("TM") + ")" + amounts +
                " greatest(sum(" + Signed("TM", "cur_amount") + "), 0) as " + cur_debit + ", greatest(-sum(" + Signed("TM", "cur_amount") + "), 0) as " + cur_credit + ", " +
                " sum(" + Signed("TM", "cur_amount") + ") as " + cur_net + ", cast(0 as decimal(20,6)) as " + cur_balance +
                " from et_transaction_master TM " + joins +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < @2 " + Approved("TM") + condition + " group by " + key +
                " union all " +
                " select " + key_columns + ", TM.vid, TM.detail_id, TM.vtype, '', TM.vdate, TM.vno, TM.vno, TM.remark, " + ContraLedgerName + ", CP.name, TM.branch_id, LOC.name, TM.currency_code, TM.debit_credit, " +
                DebitOf("TM") + ", " + CreditOf("TM") + ", " + Signed("TM") + ", 0, " + DebitOf("TM", "cur_amount") + ", " + CreditOf("TM", "cur_amount") + ", " + Signed("TM", "cur_amount") + ", 0 " +
                " from et_transaction_master TM " + joins +
                " left outer join mst_ledger CL on CL.id = TM.contra_glid left outer join mst_party CP on CP.id = TM.contra_party_id left outer join mst_location LOC on LOC.id = TM.branch_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and " + InPeriod("TM") + Approved("TM") + condition +
                ") R order by " + order + ", case when VNo = 'Opening' and voucher_id is null then 0 else 1 end, VDate, Debit_Credit, VNo";
        }

        /// <summary>As LedgerStatement, one row a month (month_name) after the opening row.</summary>
        static string MonthStatement(string key_columns, string key, string joins, string condition, string order)
        {
            return "select * from (" +
                " select " + key_columns + ", 'Opening' as month_name, '000000' as month_key, null as voucher_id, 0 as ZoomType, " +
                " greatest(sum(" + Signed("TM") + "), 0) as Debit, greatest(-sum(" + Signed("TM") + "), 0) as Credit, " +
                " greatest(sum(" + Signed("TM", "cur_amount") + "), 0) as Debit1, greatest(-sum(" + Signed("TM", "cur_amount") + "), 0) as Credit1, " +
                " sum(" + Signed("TM") + ") as Net, cast(0 as decimal(20,6)) as Balance " +
                " from et_transaction_master TM " + joins + " where TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < @2 " + Approved("TM") + condition + " group by " + key +
                " union all " +
                " select " + key_columns + ", date_format(TM.vdate, '%b-%Y'), date_format(TM.vdate, '%Y%m'), null, 0, " +
                " sum(" + DebitOf("TM") + "), sum(" + CreditOf("TM") + "), sum(" + DebitOf("TM", "cur_amount") + "), sum(" + CreditOf("TM", "cur_amount") + "), sum(" + Signed("TM") + "), 0 " +
                " from et_transaction_master TM " + joins + " where TM.enterprise_id = @0 and TM.company_id = @1 and " + InPeriod("TM") + Approved("TM") + condition +
                " group by " + key + ", date_format(TM.vdate, '%Y%m')" +
                ") R order by " + order + ", month_key";
        }

        static void PopulateGetReportsAccounts()
        {
            // Groups and the ledgers with postings: opening, the period and closing, each as a
            // debit or a credit (groups are totalled by the report), with the head each is under
            // (main_parent_*, as the ledgers never posted to that the group trial balance adds).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_TrialBalance, new Query(
                "select X.id as voucher_id, X.id as ledger_id, X.parent_id, X.name, X.code, X.main_parent_code, X.master_type, X.ZoomType, 0 as has_child, " +
                " greatest(ifnull(B.opening, 0), 0) as OpeningDebit, greatest(-ifnull(B.opening, 0), 0) as OpeningCredit, ifnull(B.dr, 0) as DuringDebit, ifnull(B.cr, 0) as DuringCredit, " +
                " greatest(ifnull(B.closing, 0), 0) as ClosingDebit, greatest(-ifnull(B.closing, 0), 0) as ClosingCredit, R.name as main_parent_name, cast(R.id as char) as main_parent_id " +
                " from " + CoaRows + " left outer join " + LedgerBalances("@4") + " on B.gl_id = X.id " +
                " left outer join mst_ledger_group R on R.enterprise_id = @0 and R.company_id in (@company_ids) and R.code = X.main_parent_code " +
                " where X.is_group = 1 or B.gl_id is not null order by X.code"));

            // The ledgers never posted to (@0, @1), for a trial balance that lists every ledger.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_TrialBalanceLedgerWithoutTransaction, new Query(
                "select l.id, l.id as voucher_id, l.name, l.code, " + (int)AbMenuMaster.CHART_OF_ACCOUNT_LEDGER + " as master_type, l.under_ledger_group_id as parent_id, " +
                (int)AbMenuMaster.LEDGER + " as ZoomType, R.name as main_parent_name, R.id as main_parent_id, 0 as has_child " +
                " from mst_ledger l left outer join mst_ledger_group lg on lg.id = l.under_ledger_group_id " +
                " left outer join mst_ledger_group R on R.company_id = l.company_id and R.code = ifnull(nullif(l.main_parent_code, ''), lg.main_parent_code) " +
                " where l.enterprise_id = @0 and l.company_id in (@company_ids) and ifnull(l.is_subledger, 0) = 0 " +
                " and not exists (select 1 from et_transaction_master t where t.company_id = @1 and t.gl_id = l.id) order by l.code"));

            // The sub-ledgers and parties under each ledger (@2 from, @3 to, @4 the caller's
            // condition on tm).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_TrialBalanceSubLedgerLevel, new Query(
                "select tm.gl_id, tm.sl_id, SL.name as sub_ledger_name, SL.code as sub_ledger_code, tm.party_id, P.name as party_name, P.code as party_code, P.master_type, " +
                " greatest(sum(case when tm.vdate < @2 then " + Signed("tm") + " else 0 end), 0) as OpeningDebit, " +
                " greatest(-sum(case when tm.vdate < @2 then " + Signed("tm") + " else 0 end), 0) as OpeningCredit, " +
                " sum(case when tm.vdate >= @2 then " + DebitOf("tm") + " else 0 end) as DuringDebit, sum(case when tm.vdate >= @2 then " + CreditOf("tm") + " else 0 end) as DuringCredit, " +
                " greatest(sum(" + Signed("tm") + "), 0) as ClosingDebit, greatest(-sum(" + Signed("tm") + "), 0) as ClosingCredit " +
                " from et_transaction_master tm left outer join mst_ledger SL on SL.id = tm.sl_id left outer join mst_party P on P.id = tm.party_id " +
                " where tm.enterprise_id = @0 and tm.company_id = @1 and tm.vdate <= @3 " + Approved("tm") + " @4 " +
                " group by tm.gl_id, tm.sl_id, tm.party_id order by SL.name, P.name"));

            // The chart with each ledger's closing on its own side: assets and expenses as debit
            // less credit, liabilities and income as credit less debit; income and expense for the
            // period only. @4 narrows the rows (on X: the heads of the report), @5 the postings (on
            // TM: the locations and projects chosen), @6 adds the account-wise statement's columns
            // (FABReportService.GetReportParameters). Every ledger has its row (the report drops
            // the zero ones when asked).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_BalanceSheet, new Query(
                "select X.id as voucher_id, X.parent_id, X.name as Name, X.code as Code, X.main_parent_code, X.master_type, X.ZoomType, '' as type, " +
                " (case when X.main_parent_code in ('10000000', '30000000') then -1 else 1 end) * ifnull(B.net, 0) as Closing @6 " +
                " from " + CoaRows + " left outer join " + LedgerBalances("@5") + " on B.gl_id = X.id " +
                " where 1 = 1 @4 order by X.code"));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GroupBalanceSheet, new Query(m_ListGetSubQuery[GetQuerySubType.Rpt_BalanceSheet].MYSqlQuery));

            // The balances the books open with (before @2): each ledger's amount with its side.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_OpeningBalanceSheet, new Query(
                "select X.id as voucher_id, X.parent_id, X.name, X.code, X.main_parent_code, X.master_type, X.ZoomType, " +
                " abs(ifnull(B.opening, 0)) as amount, case when ifnull(B.opening, 0) < 0 then " + (int)AbDebitCredit.Credit + " else " + (int)AbDebitCredit.Debit + " end as debit_credit " +
                " from " + CoaRows + " left outer join " + LedgerBalances("") + " on B.gl_id = X.id " +
                " where (X.is_group = 1 or ifnull(B.opening, 0) <> 0) @4 order by X.code"));

            // Each budget (con_budget_allocation BA) running in the period against what its ledger, or the ledgers of its group,
            // posted (debit less credit) in the budget's days of the period, at its location, project and site where it names one.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_BudgetVsActual, new Query(
                "select BA.id as voucher_id, BA.gl_id, ifnull(BL.name, BG.name) as ledger_name, ifnull(BL.code, BG.code) as ledger_code, BA.branch_id, LOC.name as location_name, " +
                " BA.project_id, BA.site_id, BA.for_year, BA.from_date, BA.to_date, BA.amount as budget, " +
                " ifnull((select sum(" + Signed("tm") + ") from et_transaction_master tm inner join mst_ledger TL on TL.id = tm.gl_id " +
                " where tm.company_id = BA.company_id and (tm.gl_id = BA.gl_id or TL.under_ledger_group_id = BA.gl_id) " + Approved("tm") +
                " and tm.vdate >= greatest(BA.from_date, @2) and tm.vdate < date_add(least(BA.to_date, @3), interval 1 day) and (BA.branch_id is null or tm.branch_id = BA.branch_id) " +
                " and (BA.project_id is null or tm.project_id = BA.project_id) and (BA.site_id is null or tm.site_id = BA.site_id)), 0) as actual " +
                " from con_budget_allocation BA left outer join mst_ledger BL on BL.id = BA.gl_id left outer join mst_ledger_group BG on BG.id = BA.gl_id " +
                " left outer join mst_location LOC on LOC.id = BA.branch_id " +
                " where BA.enterprise_id = @0 and BA.company_id = @1 and BA.from_date < date_add(@3, interval 1 day) and BA.to_date >= @2 @4 order by ledger_name, BA.from_date"));

            const string LedgerJoins = " inner join mst_ledger L on L.id = TM.gl_id ";
            const string LedgerKey = " L.id as LedgerID, L.id as ledger_id, L.name as Ledger, L.code as ledger_code ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GeneralLedger, new Query(
                LedgerStatement(LedgerKey, "L.id", LedgerJoins, " @4", "Ledger, LedgerID", cur_net: "cur_Net", cur_balance: "cur_Balance")));
            // Cash and bank ledgers only.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CashBankBook, new Query(
                LedgerStatement(LedgerKey + ", L.cash_bank_type", "L.id", LedgerJoins, " and L.cash_bank_type <> " + (int)ABCashBankType.None + " @4", "Ledger, LedgerID",
                    cur_debit: "DebitCur", cur_credit: "CreditCur", cur_net: "NetCur", cur_balance: "BalanceCur")));
            // The sub-ledgers (SL) under their ledgers.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_SubLedger, new Query(
                LedgerStatement(" SL.id as SubLedgerID, SL.name as SubLedger, L.id as LedgerID, L.id as ledger_id, L.name as Ledger", "SL.id, L.id",
                    LedgerJoins + " inner join mst_ledger SL on SL.id = TM.sl_id ", " @4", "Ledger, LedgerID, SubLedger, SubLedgerID")));

            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_MonthWiseLedger, new Query(
                MonthStatement(" L.id as ID, L.id as ledger_id, L.name as Name, L.code ", "L.id", LedgerJoins, " @4", "Name, ID")));
            // The POS customers' accounts: what their bills leave on a party (a credit sale, a spent
            // advance) and what they pay back, each posting a row under the POS customer (C).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_POSPartyLedger, new Query(
                LedgerStatement(" C.id as PartyID, C.id as party_id, C.name as Party, C.phone as CellNo, '' as item_description ", "C.id",
                    " inner join mst_pos_customer C on C.id = TM.pos_party_id ", " and TM.party_id is not null @4", "Party, PartyID")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_MonthWisePartyLedger, new Query(
                MonthStatement(" P.id as ID, P.id as party_id, P.name as Party, P.code ", "P.id", " inner join mst_party P on P.id = TM.party_id ", " @4", "Party, ID")));
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_MonthWiseSubLedger, new Query(
                MonthStatement(" SL.id as SubLedgerID, SL.name as SubLedger, L.id as ledger_id, L.name as Ledger ", "SL.id, L.id",
                    LedgerJoins + " inner join mst_ledger SL on SL.id = TM.sl_id ", " @4", "Ledger, SubLedger, SubLedgerID")));

            // The cash and bank ledgers' money: their opening, then each other ledger of their vouchers of the
            // period with what it brought in (debit) or took out (credit); the shaping adds the closing.
            string money = " from et_transaction_master TM inner join mst_ledger L on L.id = TM.gl_id where TM.enterprise_id = @0 and TM.company_id = @1 " + Approved("TM") + " @4 and ";
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_CashFlowStatement, new Query(
                "select 'Opening' as name, '' as code, null as voucher_id, 0 as ZoomType, case when ifnull(sum(" + Signed("TM") + "), 0) >= 0 then 0 else 1 end as debit_credit, " +
                " abs(ifnull(sum(" + Signed("TM") + "), 0)) as amount " + money + " TM.vdate < @2 and L.cash_bank_type <> " + (int)ABCashBankType.None +
                " union all select * from (select L.name, L.code, L.id as voucher_id, " + (int)AbMenuMaster.LEDGER + " as ZoomType, case when sum(" + Signed("TM") + ") < 0 then 0 else 1 end, " +
                " abs(sum(" + Signed("TM") + ")) " + money + InPeriod("TM") + " and L.cash_bank_type = " + (int)ABCashBankType.None + " and TM.vid in (select CB.vid from et_transaction_master CB " +
                " inner join mst_ledger CL on CL.id = CB.gl_id where CB.company_id = @1 and CL.cash_bank_type <> " + (int)ABCashBankType.None + ") group by L.id having sum(" + Signed("TM") + ") <> 0 order by L.name) F"));

            // Every posting of the period in date and voucher order.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_DayBook, new Query(
                "select TM.vdate, TM.vno, TM.vtype as ZoomType, '' as voucher_name, TM.vid as voucher_id, TM.gl_id, L.name as ledger_name, L.code as ledger_code, " +
                " TM.party_id, P.name as party_name, TM.remark, TM.branch_id, LOC.name as location_name, TM.currency_code, " +
                DebitOf("TM") + " as debit, " + CreditOf("TM") + " as credit, " + DebitOf("TM", "cur_amount") + " as cur_debit, " + CreditOf("TM", "cur_amount") + " as cur_credit " +
                " from et_transaction_master TM inner join mst_ledger L on L.id = TM.gl_id left outer join mst_party P on P.id = TM.party_id " +
                " left outer join mst_location LOC on LOC.id = TM.branch_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and " + InPeriod("TM") + Approved("TM") + " @4 order by TM.vdate, TM.vno, TM.vid, TM.debit_credit, L.name"));

            // Each party's opening, the period and closing (the party trial balance).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PartyTrial, new Query(
                "select P.id as party_id, P.id as voucher_id, P.name as party_name, P.code as party_code, P.master_type, L.name as ledger_name, " + (int)AbMenuMaster.MASTER_PARTY + " as ZoomType, " +
                " greatest(sum(case when TM.vdate < @2 then " + Signed("TM") + " else 0 end), 0) as OpeningDebit, " +
                " greatest(-sum(case when TM.vdate < @2 then " + Signed("TM") + " else 0 end), 0) as OpeningCredit, " +
                " sum(case when TM.vdate >= @2 then " + DebitOf("TM") + " else 0 end) as DuringDebit, sum(case when TM.vdate >= @2 then " + CreditOf("TM") + " else 0 end) as DuringCredit, " +
                " greatest(sum(" + Signed("TM") + "), 0) as ClosingDebit, greatest(-sum(" + Signed("TM") + "), 0) as ClosingCredit " +
                " from et_transaction_master TM inner join mst_party P on P.id = TM.party_id left outer join mst_ledger L on L.id = P.under_ledger_id " +
                " where TM.enterprise_id = @0 and TM.company_id = @1 and TM.vdate < date_add(@3, interval 1 day) " + Approved("TM") + " @4 group by P.id order by P.name"));
        }

        #endregion
    }
}
