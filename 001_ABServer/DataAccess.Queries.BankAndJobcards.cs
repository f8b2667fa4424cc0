using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Documents (continued): bank statements and the reconciliation of bank ledgers, cash
    /// balances, payments sent through the bank, loyalty points, items asked for, requests to
    /// issue material, the analysis of an item's stock, batches merged, documents pulled from
    /// another company and POS customers' openings.
    /// </summary>
    partial class DataAccess
    {
        const string BankStatementColumns = "id, updated_at, enterprise_id, company_id, bank_id, txn_date, debit_credit, amount, cheque_no, value_date, remark, " +
            "trans_id, type, branch_id";
        const string LoyaltyColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, vno, counter_id, party_id, card_type_id, earn_redeem, vdate, points";

        // The signed quantity of stock rows under alias st.
        const string StSignedQty = "(case when st.ri_tag = 0 then st.qty else -st.qty end)";

        static void PopulateGetBankAndJobcards()
        {
            #region Bank reconciliation, cash, payments through the bank
            // Statement lines of a bank ledger (@2) in a period (@3..@4), @5 the caller's
            // conditions on b; ABSNo is filled by the caller with the matching entry's number.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBankStatement, new Query(
                "select b.id, 0 as ABSNo, b.txn_date, b.value_date, b.debit_credit, (case when b.debit_credit = 0 then b.amount else 0 end) as debit, " +
                " (case when b.debit_credit = 1 then b.amount else 0 end) as credit, b.amount, b.cheque_no, b.remark, b.trans_id, b.type, b.branch_id, " +
                " (select t.id from et_transaction_master t where t.company_id = b.company_id and t.bank_statement_id = b.id limit 1) as trans_master_id " +
                " from log_bank_statement b where b.enterprise_id = @0 and b.company_id = @1 and b.bank_id = @2 and date(b.txn_date) between date(@3) and date(@4) @5 " +
                " order by b.txn_date, b.updated_at"));
            // What the bank has passed of a bank ledger (@2) up to @3: entries with a clearing
            // date, leaving out @4 the document being entered.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBankClearedBalance, new Query(
                "select ifnull(sum(case when t.debit_credit = 0 then t.amount else -t.amount end), 0) as balance from et_transaction_master t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.gl_id = @2 and t.clearing_date is not null and date(t.clearing_date) <= date(@3) " +
                " and ifnull(t.vid, '') <> ifnull(@4, '')" + NotCancelled("t")));
            // The debit balance of cash ledgers (@2 quoted ids, of @4 the companies whose ledgers
            // the company uses) leaving out @3 the document being entered.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCashLedgerBalance, new Query(
                "select l.id as gl_id, l.name as gl_name, ifnull((select sum(case when t.debit_credit = 0 then t.amount else -t.amount end) from et_transaction_master t " +
                " where t.company_id = @1 and t.gl_id = l.id and ifnull(t.vid, '') <> ifnull(@3, '')" + NotCancelled("t") + "), 0) as debit_balance " +
                " from mst_ledger l where l.enterprise_id = @0 and l.company_id in (@4) and l.id in (@2)"));
            // Party payments from a bank ledger (@2) in a payment status (@3), money paid out (the
            // party debited; receipts are not sent): whom to pay, from and to which account, how
            // much, through which bank integration.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPaymentsPendingForInitiation, new Query(
                "select p.id, p.vno, p.vdate, p.party_id, pt.name as party_name, l.bank_acct_no, pt.bank_account_no as party_acct_no, pt.bank_rtgs_no as party_ifsc_code, " +
                " ifnull(nullif(p.net_bank_receipt_lc, 0), p.total_lc) as amount, ifnull((select ci.int_type from con_setup_integration ci where ci.company_id = p.company_id " +
                " and ci.bank_id = p.cash_bank_id limit 1), 0) as int_type from tr_payment p left outer join mst_party pt on pt.id = p.party_id " +
                " left outer join mst_ledger l on l.id = p.cash_bank_id where p.enterprise_id = @0 and p.company_id = @1 and p.cash_bank_id = @2 " +
                " and ifnull(p.payment_status, 0) = @3 and p.debit_credit = " + (int)AbDebitCredit.Debit + " and ifnull(p.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by p.vdate, p.vno"));
            #endregion

            #region Items asked for, openings of POS customers
            m_ListGetSubQuery.Add(GetQuerySubType.GetWantingPendingForProcess, new Query(
                "select w.id, w.item_id, ifnull(i.name, w.item_name) as item_name, i.code as item_code, w.updated_at as asked_at from log_wanting w " +
                " left outer join mst_item i on i.id = w.item_id where w.enterprise_id = @0 and w.company_id = @1 and ifnull(w.processed, 0) = 0 order by w.updated_at"));
            // The opening balances of POS customers of a counter (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSCustomerOpening, new Query(
                "select o.id, o.counter_id, o.pos_party_id, c.name as pos_party_name, c.phone, o.vdate, o.amount, o.debit_credit, o.remark from et_pos_customer_opening o " +
                " left outer join mst_pos_customer c on c.id = o.pos_party_id where o.enterprise_id = @0 and o.company_id = @1 and o.counter_id = @2 order by c.name"));
            #endregion

            #region Analysis of an item's stock
            // The item (@2, of @3 the companies whose items the company uses) with its units, last
            // sale and purchase rates and what came in and went out up to @4 (@5 the caller's
            // conditions on the stock rows st).
            string stock_rows = " from et_stock st where st.company_id = @1 and st.item_id = i.id and date(st.vdate) <= date(@4)" + NotCancelled("st", "et_stock") + "@5";
            System.Func<string, string> last_rate = vtypes => "(select st.doc_rate from et_stock st where st.company_id = @1 and st.item_id = i.id and st.vtype in (" + vtypes +
                ") and date(st.vdate) <= date(@4)" + NotCancelled("st", "et_stock") + "@5 order by st.vdate desc, st.updated_at desc limit 1)";
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemAnalysis, new Query(
                "select i.*, (select x.name from mst_item_unit x where x.id = i.stock_unit_id) as stock_unit_name, " +
                " (select x.name from mst_item_unit x where x.id = i.pack_unit_id) as pack_unit_name, (select x.name from mst_item_unit x where x.id = i.gpack_unit_id) as gpack_unit_name, " +
                " ifnull(" + last_rate((int)AbMenuMaster.SalesInvoice + ", " + (int)AbMenuMaster.POSInvoice) + ", 0) as last_sales_rate, " +
                " ifnull(" + last_rate((int)AbMenuMaster.Purchase + ", " + (int)AbMenuMaster.PurchaseInvoice) + ", 0) as last_purchase_rate, " +
                " ifnull((select sum(case when st.ri_tag = 0 then st.qty else 0 end)" + stock_rows + "), 0) as total_in, " +
                " ifnull((select sum(case when st.ri_tag = 0 then 0 else st.qty end)" + stock_rows + "), 0) as total_out, " +
                " ifnull((select sum" + StSignedQty + stock_rows + "), 0) as item_balance from mst_item i where i.company_id in (@3) and i.id = @2"));
            // Balances of the item (@2) up to @3 by location, warehouse, batch (@4 on b) and serial
            // (@4 on st).
            string item_stock = " from et_stock st where st.enterprise_id = @0 and st.company_id = @1 and st.item_id = @2 and date(st.vdate) <= date(@3) @4 ";
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemAnalysis_LocationWiseBalance, new Query(
                "select st.branch_id, (select x.name from mst_location x where x.id = st.branch_id) as location_name, sum" + StSignedQty + " as balance" + item_stock +
                " group by st.branch_id having round(sum" + StSignedQty + ", 6) <> 0 order by location_name"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemAnalysis_WarehouseWiseBalance, new Query(
                "select st.warehouse_id, (select x.name from mst_warehouse x where x.id = st.warehouse_id) as warehouse_name, sum" + StSignedQty + " as balance" + item_stock +
                " group by st.warehouse_id having round(sum" + StSignedQty + ", 6) <> 0 order by warehouse_name"));
            // A batch is netted at each location and warehouse as the batch list nets it (free
            // quantity with it; what an MRP is short of taken from the next MRP down, the lowest
            // keeping what none covers), then added up by batch and MRP.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemAnalysis_BatchWiseBalance, new Query(
                "select g.batch_no, max(g.manufacturing_date) as manufacturing_date, max(g.expiry_date) as expiry_date, g.mrp, max(g.sales_rate) as sales_rate, " +
                " sum(if(g.mrp = g.lowest, g.net, greatest(g.net, 0))) as balance from (select n.*, least(n.qty, sum(n.qty) over (partition by n.branch_id, n.warehouse_id, n.batch_no order by n.mrp desc)) as net, " +
                " min(n.mrp) over (partition by n.branch_id, n.warehouse_id, n.batch_no) as lowest from (select b.branch_id, b.warehouse_id, b.batch_no, max(b.manufacturing_date) as manufacturing_date, " +
                " max(b.expiry_date) as expiry_date, " + BatchMrp + " as mrp, max(case when b.ri_tag = 0 then b.sales_rate end) as sales_rate, " +
                " sum(case when b.ri_tag = 0 then b.qty + ifnull(b.free_qty, 0) else -(b.qty + ifnull(b.free_qty, 0)) end) as qty from et_batch b where b.enterprise_id = @0 and b.company_id = @1 and b.item_id = @2 " +
                " and date(b.vdate) <= date(@3)" + NotCancelled("b", "et_batch") + "@4 group by b.branch_id, b.warehouse_id, b.batch_no, " + BatchMrp + ") n) g " +
                " group by g.batch_no, g.mrp having round(sum(if(g.mrp = g.lowest, g.net, greatest(g.net, 0))), 6) <> 0 order by expiry_date, g.batch_no"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemAnalysis_SerialWiseBalance, new Query(
                "select m.value_1, m.value_2, m.value_3, sum(case when m.ri_tag = 0 then m.qty else -m.qty end) as balance from et_stock_multi_detail m " +
                " inner join et_stock st on st.id = m.stock_id where m.enterprise_id = @0 and m.company_id = @1 and m.item_id = @2 and date(st.vdate) <= date(@3) " +
                NotCancelled("m", "et_stock_multi_detail") + "@4 group by m.value_1, m.value_2, m.value_3 having sum(case when m.ri_tag = 0 then m.qty else -m.qty end) > 0 order by m.value_1"));
            #endregion

            #region Jobcards
            const string jobcard_head = "j.id, j.vtype, j.vno, j.vdate, j.branch_id, j.customer_id, (select x.name from mst_party x where x.id = j.customer_id) as customer_name, " +
                " j.service_item_id, (select x.name from mst_jobcard_service_item x where x.id = j.service_item_id) as service_item_name, j.description_of_item, j.issue_reported, " +
                " j.expected_delivery_datetime, j.estimation_given, j.closed ";
            // Jobcards open for a document of a type (@2 the caller's conditions on j: branch, not
            // yet billed, closed for a job invoice).
            m_ListGetSubQuery.Add(GetQuerySubType.FillPendingJobcard, new Query(
                "select " + jobcard_head + " from tr_jobcard j where j.enterprise_id = @0 and j.company_id = @1 and ifnull(j.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " @2 order by j.vdate desc, j.num desc"));
            // Jobcards of a period (@2..@3; @4 the branches on j) not yet closed.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingJobcardForClosed, new Query(
                "select " + jobcard_head + ", j.remark from tr_jobcard j where j.enterprise_id = @0 and j.company_id = @1 and date(j.vdate) between date(@2) and date(@3) " +
                " and ifnull(j.closed, 0) = 0 and ifnull(j.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @4 order by j.vdate, j.num"));
            // A jobcard (@2) with its lines, as a document made from it reads it.
            m_ListGetSubQuery.Add(GetQuerySubType.GetJobCardInfo, new Query(
                "select j.id, j.customer_id, (select x.name from mst_party x where x.id = j.customer_id) as customer_name, j.account_manager_id, " +
                " (select x.name from mst_sales_executive x where x.id = j.account_manager_id) as account_manager_name, j.salesman_id, " +
                " (select x.name from mst_sales_executive x where x.id = j.salesman_id) as salesman_name, j.description_of_item, " +
                " (select x.name from mst_jobcard_service_item x where x.id = j.service_item_id) as service_item_name, j.issue_reported, d.id as detail_id, d.item_id, " +
                " (select x.name from mst_item x where x.id = d.item_id) as item_name, d.sub_item_id, (select x.name from mst_sub_item x where x.id = d.sub_item_id) as sub_item_name, " +
                " d.attribute1_id, d.attribute2_id, d.attribute3_id, d.attribute4_id, d.attribute5_id, d.item_master_udf1, d.item_master_udf2, d.item_master_udf3, d.item_master_udf4, " +
                " d.item_master_udf5, d.unit_id, (select x.name from mst_item_unit x where x.id = d.unit_id) as unit_name, d.qty, d.rate, d.amount from tr_jobcard j " +
                " left outer join tr_jobcard_detail d on d.vid = j.id where j.enterprise_id = @0 and j.company_id = @1 and j.id = @2 order by d.sr_no"));
            // A jobcard (@2) to bill: its services and parts and the material issued against it
            // (less what came back), each with the GST of its item today.
            string item_tax = " left outer join mst_item it on it.id = x.item_id left outer join mst_gst_tax gt on gt.id = (select g.id from mst_gst_tax g " +
                " where g.master_id = it.gst_classification_id and date(g.effective_from) <= curdate() order by g.effective_from desc limit 1) " +
                " left outer join mst_tax_code tc on tc.id = gt.tax_code_id";
            m_ListGetSubQuery.Add(GetQuerySubType.GetJobCardBillingInfo, new Query(
                "select j.id, j.customer_id, (select p.name from mst_party p where p.id = j.customer_id) as customer_name, j.salesman_id, " +
                " (select s.name from mst_sales_executive s where s.id = j.salesman_id) as salesman_name, j.udf1, j.udf2, j.udf3, j.udf4, j.udf5, x.item_id, it.name as item_name, " +
                " x.sub_item_id, (select s.name from mst_sub_item s where s.id = x.sub_item_id) as sub_item_name, gt.tax_code_id as tax_id, ifnull(tc.rate, 0) as tax_rate, " +
                " ifnull(gt.cess_rate, 0) as cess_rate, ifnull(gt.cess_calculation, 0) as cess_calculation, ifnull(gt.state_cess_rate, 0) as state_cess_rate, " +
                " ifnull(gt.state_cess_calculation, 0) as state_cess_calculation, ifnull(gt.state_cess_on, 0) as state_cess_on, ifnull(x.unit_id, it.stock_unit_id) as unit_id, " +
                " (select u.name from mst_item_unit u where u.id = ifnull(x.unit_id, it.stock_unit_id)) as unit_name, x.qty, x.amount from tr_jobcard j inner join (" +
                "  select d.vid as jobcard_id, d.item_id, d.sub_item_id, d.unit_id, d.qty, d.amount, d.sr_no from tr_jobcard_detail d where d.company_id = @1 and d.vid = @2 " +
                "  union all select m.jobcard_id, d.item_id, d.sub_item_id, d.unit_id, (case when ifnull(d.ri_tag, 1) = 1 then d.qty else -d.qty end), " +
                "  (case when ifnull(d.ri_tag, 1) = 1 then d.amount else -d.amount end), 1000 + d.sr_no from tr_jobcard_material m inner join tr_jobcard_material_detail d on d.vid = m.id " +
                "  where m.company_id = @1 and m.jobcard_id = @2 and ifnull(m.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") x on x.jobcard_id = j.id " + item_tax +
                " where j.enterprise_id = @0 and j.company_id = @1 and j.id = @2 order by x.sr_no"));
            const string jobcard_extra = ", m.customer_id, (select x.name from mst_party x where x.id = m.customer_id) as customer_name, m.service_item_id, " +
                " (select x.name from mst_jobcard_service_item x where x.id = m.service_item_id) as service_item_name, m.closed";
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Jobcard, new Query(EditListText("tr_jobcard", "m", "m.amount", false, jobcard_extra)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Jobcard_Material, new Query(EditListText("tr_jobcard_material", "m", "m.amount", true,
                ", m.jobcard_id, (select x.vno from tr_jobcard x where x.id = m.jobcard_id) as jobcard_no")));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Jobcard, new Query(PrintText("tr_jobcard",
                "branch_id, customer_id, salesman_id, account_manager_id, service_item_id, category_id, warehouse_id", "tr_jobcard_detail", RecordLineColumns, true, "", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_JobcardMaterial, new Query(PrintText("tr_jobcard_material",
                "branch_id, party_id, salesman_id, category_id, warehouse_id", "tr_jobcard_material_detail", RecordLineColumns, true,
                ", (select x.vno from tr_jobcard x where x.id = h.jobcard_id) as jobcard_no")));
            #endregion

            // Serials written off as wastage (@2 the caller's conditions), keyed as the serial range
            // stock balance reads them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetWastageSerialNoRangeBased, new Query(
                "select w.branch_id as location_id, w.warehouse_id, w.item_id, w.serial_no, w.vid, w.vtype, w.vdate from tr_multi_detail_wastage w " +
                " where w.enterprise_id = @0 and w.company_id = @1 @2 order by w.item_id, w.serial_no"));

            #region Documents pulled from another company
            // Run in the other company's database: its sales invoices to the customer that stands
            // for this company (@0 its company, @1 the customer, @2..@3 the period), by line.
            const string pulled_lines = " det.id as detail_id, det.sr_no, det.item_id, it.name as item_name, it.code as item_code, it.barcode as item_barcode, " +
                " '' as cur_item_id, '' as cur_item_name, '' as cur_item_code, det.sub_item_id, det.unit_id, det.qty, det.free_qty, det.rate, det.mrp, det.amount, det.tax_id, " +
                " det.tax_rate, det.taxable, det.tax_amount, det.remark as det_remark ";
            m_ListGetSubQuery.Add(GetQuerySubType.PullSalesInvoiceFromOtherCompany, new Query(
                "select h.id, h.vtype, h.vno, h.vdate, h.ref_no, h.ref_date, h.party_id, h.currency_code, h.bill_value, h.taxable_total, h.tax_amount_total, h.round_off, " +
                " h.bill_amount, h.remark, " + pulled_lines + " from tr_invoice h inner join tr_invoice_detail det on det.vid = h.id left outer join mst_item it on it.id = det.item_id " +
                " where h.company_id = @0 and h.party_id = @1 and h.vtype = " + (int)AbMenuMaster.SalesInvoice + " and date(h.vdate) between date(@2) and date(@3) " +
                " and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by h.vdate, h.vno, det.sr_no"));
            // Its purchase orders to the vendor that stands for this company.
            m_ListGetSubQuery.Add(GetQuerySubType.PullPurchaseOrderFromOtherCompany, new Query(
                "select h.id, h.vtype, h.vno, h.vdate, h.ref_no, h.ref_date, h.delivery_date, h.party_id, h.currency_code, h.amount as order_amount, h.remark, " + pulled_lines +
                " from tr_order h inner join tr_order_detail det on det.vid = h.id left outer join mst_item it on it.id = det.item_id " +
                " where h.company_id = @0 and h.party_id = @1 and h.vtype = " + (int)AbMenuMaster.PurchaseOrder + " and date(h.vdate) between date(@2) and date(@3) " +
                " and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by h.vdate, h.vno, det.sr_no"));
            #endregion
        }

        static void PopulateSetBankAndJobcards()
        {
            #region Bank statements and reconciliation, payments through the bank
            m_ListSetSubQuery.Add(SetQuerySubType.SaveBankStatement, new Query(InsertText("log_bank_statement", BankStatementColumns)));
            // The statement lines of a bank (@2) in a period (@3..@4; @5 the caller's conditions
            // on log_bank_statement), freeing the entries matched to them.
            string statement_lines = "(select log_bank_statement.id from log_bank_statement where log_bank_statement.enterprise_id = @0 and log_bank_statement.company_id = @1 " +
                " and log_bank_statement.bank_id = @2 and log_bank_statement.txn_date between @3 and @4 @5)";
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteBankStatement, new Query(
                "update et_transaction_master set bank_statement_id = null where company_id = @1 and bank_statement_id in " + statement_lines +
                "; delete from log_bank_statement where enterprise_id = @0 and company_id = @1 and bank_id = @2 and txn_date between @3 and @4 @5"));
            // The clearing date (@9; none clears it) of a document's entry in a bank ledger: @2 the
            // document, @3 the bank ledger, @4/@5 the other side, @7 the amount, @8 its side.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveBankReconciliation, new Query(
                "update et_transaction_master set clearing_date = (case when @9 is null or year(@9) < 1900 then null else @9 end), sync_state = 0 " +
                " where enterprise_id = @0 and company_id = @1 and vid = @2 and gl_id = @3 and debit_credit = @8 and round(amount, 2) = round(@7, 2) " +
                " and (" + NoGuid("@4") + " or contra_glid = @4) and (" + NoGuid("@5") + " or contra_party_id = @5)"));
            // An entry (@2) matched to a statement line (@3): cleared on the line's date.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveBankReconciliationByStatement, new Query(
                "update et_transaction_master set bank_statement_id = @3, clearing_date = (select ifnull(b.value_date, b.txn_date) from log_bank_statement b where b.id = @3), " +
                " sync_state = 0 where enterprise_id = @0 and company_id = @1 and id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.UnClearBankReconciliationByStatement, new Query(
                "update et_transaction_master set bank_statement_id = null, clearing_date = null, sync_state = 0 where enterprise_id = @0 and company_id = @1 and bank_statement_id = @2"));
            // What the bank did with a payment (@0): its status (@1) and the bank's reference (UTR).
            m_ListSetSubQuery.Add(SetQuerySubType.Update_PaymentStatus, new Query(
                "update tr_payment set payment_status = @1, sync_state = 0 where id = @0; update tr_cash_bank_detail set payment_status = @1, sync_state = 0 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.Update_PaymentUTR, new Query(
                "update tr_payment set cheque_no = @1, sync_state = 0 where id = @0; update et_transaction_master set cheque_no = @1, sync_state = 0 where vid = @0"));
            #endregion

            #region Loyalty points, items asked for, requests to issue, POS customers' openings, batches merged
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLoyaltyPoints, new Query(InsertText("et_loyalty_point", LoyaltyColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtLoyaltyPoints, new Query(DeleteByText("et_loyalty_point")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWanting, new Query(InsertText("log_wanting", "id, updated_at, enterprise_id, company_id, item_id, item_name")));
            m_ListSetSubQuery.Add(SetQuerySubType.ProcessWanting, new Query("update log_wanting set processed = 1, processed_at = now(), sync_state = 0 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveProcessIssueRequest, new Query(InsertText("tr_process_issue_request",
                "id, updated_at, enterprise_id, company_id, for_date, category_id, item_id, qty, produced_now")));
            // The requests of a day (@2) and category (@3 the caller's condition on category_id).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteProcessIssueRequest, new Query(
                "delete from tr_process_issue_request where enterprise_id = @0 and company_id = @1 and date(for_date) = date(@2) @3"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePOSCustomerOpening, new Query(DeleteByText("et_pos_customer_opening", "counter_id")));
            // One batch of an item (@2: @3 number, @6 MRP) made another (@9.. its number, dates,
            // MRP, rate, manufacturer) in the stock of batches and in the documents' batch lines:
            // every row the batch list counts under it (an issue stored without an MRP too, and the
            // row of a cancellation with the row it reverses), and the documents' lines of those
            // rows (read before the stock's rows are renamed); a line that moves no batch (a bill
            // of a challan) with the line it came from.
            const string batch_set = "batch_no = @9, manufacturing_date = @10, expiry_date = @11, mrp = @12, sales_rate = @13, manufacturer_name = @14, sync_state = 0 " +
                " where enterprise_id = @0 and company_id = @1 and item_id = @2 and batch_no = @3 and ";
            string merged = "round(" + BatchMrp.Replace("b.ri_tag = 0", "b.ri_tag = ifnull(b.cancel_flag, 0)") + ", 2) = round(@6, 2)";
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Batch, new Query("update tr_batch t set " + batch_set + "(round(mrp, 2) = round(@6, 2) or exists (select 1 from et_batch b " +
                " where b.vid = t.vid and b.item_id = t.item_id and b.batch_no = t.batch_no and b.mrp = t.mrp and " + merged + ") or not exists (select 1 from et_batch e where e.detail_id = t.id) " +
                " and exists (select 1 from tr_linkage l inner join et_batch b on b.detail_id = l.parent_detail_id where l.detail_id = t.id and b.item_id = t.item_id and b.batch_no = t.batch_no and " + merged +
                ")); update et_batch b set " + batch_set + merged));
            #endregion
        }
    }
}
