/*
 * Adds the extra general-ledger entries a voucher needs beyond its main posting. It appends them
 * to a list the caller owns and reports either success or the first missing-ledger problem. The
 * voucher kind picks the rules. Invoices get labour-provision entries for claimed advances and
 * retentions, plus exchange-difference pairs that restate amounts booked earlier at the invoice's
 * current rate. Receipts and deliveries move item value between item ledgers and the default
 * expense or revenue ledger, and site issues and returns move stock value to or from the
 * material-site ledger. Company setups are read once before the branching, earlier rates come from
 * database lookups keyed by linked line or voucher ids, and apart from the labour-provision
 * entries every amount is added as two equal entries on opposite sides.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
    internal static partial class FABFinancePosting
    {
        /// <summary>
        /// On success it returns SUCCESS with an empty message. If a required default ledger or
        /// item ledger is missing, it returns an error at once, and any entries already appended
        /// stay in lstPosting, so the list is partial on failure. party_debit_credit is the side
        /// the party was posted on and party_gl is the party's ledger. header_info is written only
        /// in the receipt and delivery cases. data must be the voucher type that VType implies,
        /// because each case casts it with as and dereferences the result directly.
        /// </summary>
        private static ABServiceRetObject SaveAdditionalFinancialPosting(APIExtendedData apiData, AbMenuMaster VType, object data, FinancialPostingHeaderInfo header_info, List<AbIFinancialPosting> lstPosting, bool show_only, AbDebitCredit party_debit_credit, AbIIDValue party_gl)
        {
            // The document setup for this voucher type decides, through parent_document and
            // IsApplicable, which optional blocks run. The company setups supply default ledgers,
            // the base currency, the stock-posting modes and the valuation method. All of them are
            // fetched here, whichever case runs.
            AbIDocumentGeneralConfiguration documentSetup = ServerStatic.GetDocumentSetup(apiData, VType);
            AbIPurchaseSetup purchaseSetup = ServerStatic.GetCompanyPurchaseSetup(apiData);
            AbISalesSetup salesSetup = ServerStatic.GetCompanySalesSetup(apiData);
            AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbICompanyGeneralSetup companyGeneralSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);
            // Scratch state shared by every case and loop pass: adjAmt holds the amount of the
            // current pair, posting the entry being filled, and dsMisc the latest rate lookup.
            // Each is overwritten before it is read, so nothing carries over from one item to the
            // next.
            double adjAmt = 0;
            AbIFinancialPosting posting = null;
            DataSet dsMisc = null;
            string sqlCommand = "";
            // A VType with no case below adds nothing and goes straight to the success return.
            switch (VType)
            {
                case AbMenuMaster.SALES_INVOICE:
                    // Sales invoice handling runs four independent blocks in order.
                    // Labour-provision entries for claimed deductions come first, then three
                    // exchange-difference restatements that apply only when the invoice currency
                    // differs from the base currency.
                    AbIInvoice sInvoice = data as AbIInvoice;
                    // Processing for provisional expense
                    if (sInvoice.payment_stage == ABPaymentStageOption.NORMAL && salesSetup.sales_invoice_against_contract != ABInvoiceAgainstContract.NONE)
                    {
                        // Each entry pairs one claimed deduction from the billing charges with the
                        // default ledgers it maps to. Advance maps to RETENTION_ADVANCE, claim 1
                        // to RETENTION1, claim 2 to RETENTION3 and claim 3 to RETENTION2, and all
                        // four share LABOUR_PROVISION as the payable account.
                        List<ProvisionalExpPostingInfo> lstPrevisionalExpense = new List<ProvisionalExpPostingInfo>();
                        lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(sInvoice.document_billing_charges.less_adv_claimed_amt, ABDefaultLedger.RETENTION_ADVANCE, ABDefaultLedger.LABOUR_PROVISION));
                        lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(sInvoice.document_billing_charges.less_ret1_claimed_amt, ABDefaultLedger.RETENTION1, ABDefaultLedger.LABOUR_PROVISION));
                        lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(sInvoice.document_billing_charges.less_ret2_claimed_amt, ABDefaultLedger.RETENTION3, ABDefaultLedger.LABOUR_PROVISION));
                        lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(sInvoice.document_billing_charges.less_ret3_claimed_amt, ABDefaultLedger.RETENTION2, ABDefaultLedger.LABOUR_PROVISION));

                        // Zero amounts are skipped, so an invoice with no claims adds nothing here
                        // even when contract invoicing is enabled in the sales setup.
                        foreach (ProvisionalExpPostingInfo ele in lstPrevisionalExpense)
                        {
                            if (ele.Amount != 0)
                            {
                                AbIIDValue gl = financeSetup.GetDefaultLedger(ele.ExpenseAccount);
                                // An unconfigured ledger, whose id converts to Guid.Empty, stops
                                // the whole method with BAD_REQUEST naming the ledger enum. Claims
                                // earlier in the list may already have been appended.
                                if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                {
                                    return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpenseAccount.ToString());
                                }

                                posting = new AbIFinancialPosting();
                                // Posted in the invoice's own currency at its conversion rate, on
                                // the side opposite the party's. For example, a party posted as a
                                // debit on this invoice makes this entry a credit. The party
                                // ledger passed in is the contra account.
                                posting.SetAmount(ele.Amount, sInvoice.conversion_rate, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), sInvoice.currency_code);
                                posting.gl.SetValue(gl);
                                posting.party_id = sInvoice.party.id;
                                posting.ref_doc_date = sInvoice.ref_date;
                                posting.ref_doc_no = sInvoice.ref_no;
                                posting.contra_glid = party_gl.id;
                                posting.contra_party_id = sInvoice.party.id;
                                posting.remark = sInvoice.remark;

                                // Each claim adds a single entry here rather than a pair, carrying
                                // the party on both party_id and contra_party_id.
                                lstPosting.Add(posting);
                            }
                        }
                    }

                    // Advance restatement runs only when this invoice deducted advance, is in a
                    // foreign currency and is at the normal stage. The advance was booked at the
                    // advance invoice's rate, so the claimed part differs in base currency once it
                    // is valued at this invoice's rate.
                    if (sInvoice.document_billing_charges.less_adv_claimed_amt != 0 && sInvoice.currency_code != companyGeneralSetup.base_currency_code && sInvoice.payment_stage == ABPaymentStageOption.NORMAL)
                    {
                        // parent_document holds an integer. For an enum, GetHashCode returns the
                        // underlying value, so this compares against the numeric value of
                        // SALES_DELIVERY.
                        if (documentSetup.parent_document == AbMenuMaster.SALES_DELIVERY.GetHashCode())
                        {
                            foreach (AbItemDetail item in sInvoice.item_detail)
                            {
                                Guid parent_detail_id = ABConvert.ToGuid(item.parent.detail_id);
                                // Lines not created from a parent line, or with nothing claimed,
                                // skip the lookup entirely.
                                if (parent_detail_id != Guid.Empty && item.less_adv_claimed_amt != 0)
                                {
                                    // Finds the advance invoice's rate. The query starts from the
                                    // linkage row of this line's parent line, takes that row's
                                    // parent voucher, and then picks any invoice linked to the
                                    // same parent voucher whose stage equals ADVANCE's value.
                                    // ifnull turns the stage of a missing joined invoice into 0
                                    // before the comparison.
                                    dsMisc = FABDataService.GetMisc(apiData, "select advinv.conv_rate as old_conv_rate " +

                                                                     " from tr_linkage so_vs_disp " +

                                                                     " left outer join tr_linkage so_vs_advinv on so_vs_advinv.parent_vid = so_vs_disp.parent_vid " +

                                                                     " left outer join tr_invoice advinv on advinv.id = so_vs_advinv.vid " +

                                                                     " where so_vs_disp.detail_id = '" + parent_detail_id + "' and ifnull(advinv.payment_stage, 0) = " + ABPaymentStageOption.ADVANCE.GetHashCode(), DatabaseType.Online, out sqlCommand, true);

                                    // When the lookup gives no usable data set, the line gets no
                                    // adjustment. When several advance invoices match, only the
                                    // first row's rate is used.
                                    if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                    {
                                        // The stored rate is read as a double from the first row.
                                        double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                        // A stored rate of 0 is treated as 1, the base-currency
                                        // rate, so the difference is still computed against a
                                        // nonzero old rate.
                                        if (oldRate == 0)
                                        {
                                            oldRate = 1;
                                        }
                                        // Example: 1000 claimed in foreign currency, with the
                                        // advance booked at 80 and this invoice at 82, gives (82 -
                                        // 80) × 1000 = 2000 in base currency. A falling rate gives
                                        // a negative amount, which is passed to SetAmount with its
                                        // sign.
                                        adjAmt = (sInvoice.conversion_rate - oldRate) * item.less_adv_claimed_amt;
                                        if (adjAmt != 0)
                                        {
                                            posting = new AbIFinancialPosting();
                                            // adjAmt is already a base-currency figure, so it is
                                            // posted in base currency at rate 1.
                                            // Both legs of the pair use the same amount and rate,
                                            // so they stay equal.
                                            posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                            // First leg of the pair: the advance ledger, on the
                                            // side opposite the party, with the party attached and
                                            // the exchange-difference ledger as contra. Project
                                            // attributes come from the line.
                                            posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.RETENTION_ADVANCE));
                                            posting.party_id = sInvoice.party.id;
                                            posting.ref_doc_date = sInvoice.ref_date;
                                            posting.ref_doc_no = sInvoice.ref_no;
                                            // The exchange-difference default ledger is fetched
                                            // again for each use rather than cached in a local.
                                            posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                            posting.remark = sInvoice.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);

                                            // Second leg: the exchange-difference ledger on the
                                            // party's side for the same base amount, so the pair
                                            // nets to zero. party_id is left unset here, and the
                                            // party appears only as the contra party.
                                            posting = new AbIFinancialPosting();
                                            posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                            posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                            posting.ref_doc_date = sInvoice.ref_date;
                                            posting.ref_doc_no = sInvoice.ref_no;
                                            posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.RETENTION_ADVANCE).id;
                                            posting.contra_party_id = sInvoice.party.id;
                                            posting.remark = sInvoice.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Retention restatement: a foreign-currency invoice that releases retention 1,
                    // 2 or 3 restates each linked line from the rate of the normal progress
                    // invoice that billed it to this invoice's rate.
                    if (sInvoice.currency_code != companyGeneralSetup.base_currency_code)
                    {
                        if (sInvoice.payment_stage == ABPaymentStageOption.RETENTION_1 || sInvoice.payment_stage == ABPaymentStageOption.RETENTION_2 || sInvoice.payment_stage == ABPaymentStageOption.RETENTION_3)
                        {
                            // As in the advance block, the restatement applies only when the
                            // parent document type is the sales delivery.
                            if (documentSetup.parent_document == AbMenuMaster.SALES_DELIVERY.GetHashCode())
                            {
                                foreach (AbItemDetail item in sInvoice.item_detail)
                                {
                                    Guid parent_detail_id = ABConvert.ToGuid(item.parent.detail_id);
                                    // Only lines linked to a parent line are looked up. Unlike the
                                    // advance block, no claimed amount is required.
                                    if (parent_detail_id != Guid.Empty)
                                    {
                                        // Looks up a normal-stage invoice linked to the same
                                        // parent line, matching on parent_detail_id rather than on
                                        // detail_id as the advance query does, and returns that
                                        // invoice's rate.
                                        dsMisc = FABDataService.GetMisc(apiData, "select prginv.conv_rate as old_conv_rate " +

                                                                     " from tr_linkage disp_vs_prginv " +

                                                                     " left outer join tr_invoice prginv on prginv.id = disp_vs_prginv.vid " +

                                                                     " where disp_vs_prginv.parent_detail_id = '" + parent_detail_id + "' and ifnull(prginv.payment_stage, 0) = " + ABPaymentStageOption.NORMAL.GetHashCode(), DatabaseType.Online, out sqlCommand, true);

                                        if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                        {
                                            // Only the first returned row is read, and a stored
                                            // rate of 0 falls back to 1 as above.
                                            double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                            if (oldRate == 0)
                                            {
                                                oldRate = 1;
                                            }
                                            // Uses the full line amount, not a claimed amount.
                                            // Example: a line of 500, a progress invoice at 80 and
                                            // this invoice at 83 give (83 - 80) × 500 = 1500 in
                                            // base currency.
                                            adjAmt = (sInvoice.conversion_rate - oldRate) * item.amount;
                                            if (adjAmt != 0)
                                            {
                                                // The ledger is chosen by stage with the same
                                                // pairing as the claim list above: stage 1 to
                                                // RETENTION1, stage 2 to RETENTION3 and stage 3 to
                                                // RETENTION2. The enclosing check limits the stage
                                                // to these three, so one branch always sets the
                                                // ledger.
                                                AbIIDValue retentionLedger = new AbIIDValue();
                                                if (sInvoice.payment_stage == ABPaymentStageOption.RETENTION_1)
                                                {
                                                    retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.RETENTION1));
                                                }
                                                else if (sInvoice.payment_stage == ABPaymentStageOption.RETENTION_2)
                                                {
                                                    retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.RETENTION3));
                                                }
                                                else if (sInvoice.payment_stage == ABPaymentStageOption.RETENTION_3)
                                                {
                                                    retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.RETENTION2));
                                                }
                                                posting = new AbIFinancialPosting();
                                                // Here the retention ledger takes the party's side
                                                // and exchange difference takes the opposite side,
                                                // the reverse of the advance pair. Both legs are in
                                                // base currency at rate 1 because adjAmt is already
                                                // converted.
                                                posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(retentionLedger);
                                                posting.party_id = sInvoice.party.id;
                                                posting.ref_doc_date = sInvoice.ref_date;
                                                posting.ref_doc_no = sInvoice.ref_no;
                                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                                posting.remark = sInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);

                                                posting = new AbIFinancialPosting();
                                                // Balancing leg: the same amount on the opposite
                                                // side, with the contra pointing back to whichever
                                                // retention ledger was chosen.
                                                posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                                posting.ref_doc_date = sInvoice.ref_date;
                                                posting.ref_doc_no = sInvoice.ref_no;
                                                posting.contra_glid = retentionLedger.id;
                                                posting.contra_party_id = sInvoice.party.id;
                                                posting.remark = sInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Revenue restatement applies to normal-stage foreign-currency invoices. It
                    // runs only when the delivery's own setup has REVENUE applicable, in which
                    // case the delivery booked item value against revenue at its own rate and each
                    // line here moves that value to this invoice's rate.
                    if (sInvoice.currency_code != companyGeneralSetup.base_currency_code && sInvoice.payment_stage == ABPaymentStageOption.NORMAL)
                    {
                        if (documentSetup.parent_document == AbMenuMaster.SALES_DELIVERY.GetHashCode() && ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.SALES_DELIVERY).IsApplicable(ABAdditionalFinancialPosting.REVENUE))
                        {
                            foreach (AbItemDetail item in sInvoice.item_detail)
                            {
                                // The key here is the parent voucher id, not the detail id,
                                // because the rate is read from the delivery header.
                                Guid vid = ABConvert.ToGuid(item.parent.vid);
                                if (vid != Guid.Empty)
                                {
                                    // Reads conv_rate directly from the delivery row with that id,
                                    // so at most one row is expected.
                                    dsMisc = FABDataService.GetMisc(apiData, "select disp.conv_rate as old_conv_rate " +

                                                                     " from tr_deilvery disp " +

                                                                     " where disp.id = '" + vid + "'", DatabaseType.Online, out sqlCommand, true);

                                    if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                    {
                                        double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                        if (oldRate == 0)
                                        {
                                            oldRate = 1;
                                        }
                                        // Example: delivery at 80, invoice at 81.5 and a line
                                        // amount of 200 give 1.5 × 200 = 300 in base currency.
                                        adjAmt = (sInvoice.conversion_rate - oldRate) * item.amount;
                                        if (adjAmt != 0)
                                        {
                                            posting = new AbIFinancialPosting();
                                            // REVENUE goes on the party's side with the party
                                            // attached, and exchange difference goes on the
                                            // opposite side with the party only as the contra
                                            // party.
                                            posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                            posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.REVENUE));
                                            posting.party_id = sInvoice.party.id;
                                            posting.ref_doc_date = sInvoice.ref_date;
                                            posting.ref_doc_no = sInvoice.ref_no;
                                            posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                            posting.remark = sInvoice.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);

                                            posting = new AbIFinancialPosting();
                                            posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                            posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                            posting.ref_doc_date = sInvoice.ref_date;
                                            posting.ref_doc_no = sInvoice.ref_no;
                                            posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.REVENUE).id;
                                            posting.contra_party_id = sInvoice.party.id;
                                            posting.remark = sInvoice.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The sales case has no braces, so sInvoice and its other locals are in scope
                    // for the whole switch block. The later cases wrap their bodies in braces to
                    // keep their names local.
                    break;
                case AbMenuMaster.PURCHASE_INVOICE:
                    {
                        // Purchase invoice handling mirrors the sales rules. The goods receipt
                        // note is the parent, the purchase-side ledgers are used (advance labour,
                        // the accrued retentions and expense), and logistic provision entries are
                        // added at the end.
                        AbIInvoice pInvoice = data as AbIInvoice;
                        // Processing for provisional expense
                        if (pInvoice.payment_stage == ABPaymentStageOption.NORMAL && purchaseSetup.purchase_invoice_against_contract != ABInvoiceAgainstContract.NONE)
                        {
                            // The same four claims as on the sales side, mapped to ADVANCE_LABOUR
                            // and the ACCRU_RETENTION ledgers. Claim 2 again goes to
                            // ACCRU_RETENTION3 and claim 3 to ACCRU_RETENTION2.
                            List<ProvisionalExpPostingInfo> lstPrevisionalExpense = new List<ProvisionalExpPostingInfo>();
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.document_billing_charges.less_adv_claimed_amt, ABDefaultLedger.ADVANCE_LABOUR, ABDefaultLedger.LABOUR_PROVISION));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.document_billing_charges.less_ret1_claimed_amt, ABDefaultLedger.ACCRU_RETENTION1, ABDefaultLedger.LABOUR_PROVISION));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.document_billing_charges.less_ret2_claimed_amt, ABDefaultLedger.ACCRU_RETENTION3, ABDefaultLedger.LABOUR_PROVISION));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.document_billing_charges.less_ret3_claimed_amt, ABDefaultLedger.ACCRU_RETENTION2, ABDefaultLedger.LABOUR_PROVISION));

                            foreach (ProvisionalExpPostingInfo ele in lstPrevisionalExpense)
                            {
                                if (ele.Amount != 0)
                                {
                                    AbIIDValue gl = financeSetup.GetDefaultLedger(ele.ExpenseAccount);
                                    // A missing ledger aborts with BAD_REQUEST, exactly as in the
                                    // sales branch.
                                    if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                    {
                                        return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpenseAccount.ToString());
                                    }

                                    posting = new AbIFinancialPosting();
                                    // Same rule as the sales provisional entry: invoice currency,
                                    // invoice rate and the side opposite the party, with party_gl
                                    // as contra.
                                    posting.SetAmount(ele.Amount, pInvoice.conversion_rate, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), pInvoice.currency_code);
                                    posting.gl.SetValue(gl);
                                    posting.party_id = pInvoice.party.id;
                                    posting.ref_doc_date = pInvoice.ref_date;
                                    posting.ref_doc_no = pInvoice.ref_no;
                                    posting.contra_glid = party_gl.id;
                                    posting.contra_party_id = pInvoice.party.id;
                                    posting.remark = pInvoice.remark;

                                    lstPosting.Add(posting);
                                }
                            }
                        }

                        // Advance restatement for purchases runs only for foreign-currency normal
                        // invoices that deducted advance, and only when the parent document is the
                        // goods receipt note.
                        if (pInvoice.document_billing_charges.less_adv_claimed_amt != 0 && pInvoice.currency_code != companyGeneralSetup.base_currency_code && pInvoice.payment_stage == ABPaymentStageOption.NORMAL)
                        {
                            if (documentSetup.parent_document == AbMenuMaster.GOODS_RECEIPT_NOTE.GetHashCode())
                            {
                                foreach (AbItemDetail item in pInvoice.item_detail)
                                {
                                    Guid parent_detail_id = ABConvert.ToGuid(item.parent.detail_id);
                                    if (parent_detail_id != Guid.Empty && item.less_adv_claimed_amt != 0)
                                    {
                                        // Same linkage walk as the sales query: from the parent
                                        // line's linkage row to its parent voucher, then to an
                                        // invoice linked to that voucher whose stage is ADVANCE.
                                        dsMisc = FABDataService.GetMisc(apiData, "select advinv.conv_rate as old_conv_rate " +

                                                                         " from tr_linkage po_vs_grn " +

                                                                         " left outer join tr_linkage po_vs_advinv on po_vs_advinv.parent_vid = po_vs_grn.parent_vid " +

                                                                         " left outer join tr_invoice advinv on advinv.id = po_vs_advinv.vid " +

                                                                         " where po_vs_grn.detail_id = '" + parent_detail_id + "' and ifnull(advinv.payment_stage, 0) = " + ABPaymentStageOption.ADVANCE.GetHashCode(), DatabaseType.Online, out sqlCommand, true);

                                        if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                        {
                                            // Only the first row's rate is used, and a rate of 0
                                            // is treated as 1.
                                            double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                            if (oldRate == 0)
                                            {
                                                oldRate = 1;
                                            }
                                            // Example: 400 claimed, advance at 1.10 and invoice at
                                            // 1.05 give -0.05 × 400 = -20, a negative adjustment
                                            // passed to SetAmount unchanged.
                                            adjAmt = (pInvoice.conversion_rate - oldRate) * item.less_adv_claimed_amt;
                                            if (adjAmt != 0)
                                            {
                                                posting = new AbIFinancialPosting();
                                                // ADVANCE_LABOUR goes on the side opposite the party
                                                // with the party attached, and the next leg puts
                                                // exchange difference on the party's side.
                                                posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.ADVANCE_LABOUR));
                                                posting.party_id = pInvoice.party.id;
                                                posting.ref_doc_date = pInvoice.ref_date;
                                                posting.ref_doc_no = pInvoice.ref_no;
                                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                                posting.remark = pInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);

                                                posting = new AbIFinancialPosting();
                                                posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                                posting.ref_doc_date = pInvoice.ref_date;
                                                posting.ref_doc_no = pInvoice.ref_no;
                                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.ADVANCE_LABOUR).id;
                                                posting.contra_party_id = pInvoice.party.id;
                                                posting.remark = pInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Retention restatement for purchases follows the sales pattern, with the
                        // receipt as parent and the accrued retention ledgers.
                        if (pInvoice.currency_code != companyGeneralSetup.base_currency_code)
                        {
                            if (pInvoice.payment_stage == ABPaymentStageOption.RETENTION_1 || pInvoice.payment_stage == ABPaymentStageOption.RETENTION_2 || pInvoice.payment_stage == ABPaymentStageOption.RETENTION_3)
                            {
                                if (documentSetup.parent_document == AbMenuMaster.GOODS_RECEIPT_NOTE.GetHashCode())
                                {
                                    foreach (AbItemDetail item in pInvoice.item_detail)
                                    {
                                        Guid parent_detail_id = ABConvert.ToGuid(item.parent.detail_id);
                                        if (parent_detail_id != Guid.Empty)
                                        {
                                            // The progress invoice rate for the same parent line,
                                            // matched on parent_detail_id and filtered to the
                                            // NORMAL stage.
                                            dsMisc = FABDataService.GetMisc(apiData, "select prginv.conv_rate as old_conv_rate " +

                                                                         " from tr_linkage grn_vs_prginv " +

                                                                         " left outer join tr_invoice prginv on prginv.id = grn_vs_prginv.vid " +

                                                                         " where grn_vs_prginv.parent_detail_id = '" + parent_detail_id + "' and ifnull(prginv.payment_stage, 0) = " + ABPaymentStageOption.NORMAL.GetHashCode(), DatabaseType.Online, out sqlCommand, true);

                                            if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                            {
                                                double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                                if (oldRate == 0)
                                                {
                                                    oldRate = 1;
                                                }
                                                // The full line amount times the rate change, in
                                                // base currency.
                                                adjAmt = (pInvoice.conversion_rate - oldRate) * item.amount;
                                                if (adjAmt != 0)
                                                {
                                                    // Accrued retention ledgers by stage: stage 1 to
                                                    // ACCRU_RETENTION1, stage 2 to ACCRU_RETENTION3 and
                                                    // stage 3 to ACCRU_RETENTION2.
                                                    AbIIDValue retentionLedger = new AbIIDValue();
                                                    if (pInvoice.payment_stage == ABPaymentStageOption.RETENTION_1)
                                                    {
                                                        retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.ACCRU_RETENTION1));
                                                    }
                                                    else if (pInvoice.payment_stage == ABPaymentStageOption.RETENTION_2)
                                                    {
                                                        retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.ACCRU_RETENTION3));
                                                    }
                                                    else if (pInvoice.payment_stage == ABPaymentStageOption.RETENTION_3)
                                                    {
                                                        retentionLedger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.ACCRU_RETENTION2));
                                                    }
                                                    posting = new AbIFinancialPosting();
                                                    // The retention ledger takes the party's side, and
                                                    // the following leg puts exchange difference on the
                                                    // opposite side.
                                                    posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                                    posting.gl.SetValue(retentionLedger);
                                                    posting.party_id = pInvoice.party.id;
                                                    posting.ref_doc_date = pInvoice.ref_date;
                                                    posting.ref_doc_no = pInvoice.ref_no;
                                                    posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                                    posting.remark = pInvoice.remark;
                                                    posting.SetProjectAttribute(item);
                                                    lstPosting.Add(posting);

                                                    posting = new AbIFinancialPosting();
                                                    posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                                    posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                                    posting.ref_doc_date = pInvoice.ref_date;
                                                    posting.ref_doc_no = pInvoice.ref_no;
                                                    posting.contra_glid = retentionLedger.id;
                                                    posting.contra_party_id = pInvoice.party.id;
                                                    posting.remark = pInvoice.remark;
                                                    posting.SetProjectAttribute(item);
                                                    lstPosting.Add(posting);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Expense restatement runs only when the receipt's own setup has EXPENSE
                        // applicable, in which case the receipt booked item value against expense
                        // at its own rate.
                        if (pInvoice.currency_code != companyGeneralSetup.base_currency_code && pInvoice.payment_stage == ABPaymentStageOption.NORMAL)
                        {
                            if (documentSetup.parent_document == AbMenuMaster.GOODS_RECEIPT_NOTE.GetHashCode() && ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.GOODS_RECEIPT_NOTE).IsApplicable(ABAdditionalFinancialPosting.EXPENSE))
                            {
                                foreach (AbItemDetail item in pInvoice.item_detail)
                                {
                                    Guid vid = ABConvert.ToGuid(item.parent.vid);
                                    if (vid != Guid.Empty)
                                    {
                                        // Reads the rate from the receipt header row in the same
                                        // tr_deilvery table that the sales delivery lookup uses.
                                        dsMisc = FABDataService.GetMisc(apiData, "select grn.conv_rate as old_conv_rate " +

                                                                     " from tr_deilvery grn " +

                                                                     " where grn.id = '" + vid + "'", DatabaseType.Online, out sqlCommand, true);

                                        if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                        {
                                            double oldRate = ABConvert.ToDouble(dsMisc.Tables[0].Rows[0]["old_conv_rate"]);
                                            if (oldRate == 0)
                                            {
                                                oldRate = 1;
                                            }
                                            // Example: a line of 250, receipt at 0.90 and invoice
                                            // at 0.92 give 0.02 × 250 = 5.
                                            adjAmt = (pInvoice.conversion_rate - oldRate) * item.amount;
                                            if (adjAmt != 0)
                                            {
                                                posting = new AbIFinancialPosting();
                                                // EXPENSE goes on the party's side with the party
                                                // attached, and exchange difference goes opposite.
                                                // Both are in base currency at rate 1.
                                                posting.SetAmount(adjAmt, 1, party_debit_credit, companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXPENSE));
                                                posting.party_id = pInvoice.party.id;
                                                posting.ref_doc_date = pInvoice.ref_date;
                                                posting.ref_doc_no = pInvoice.ref_no;
                                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE).id;
                                                posting.remark = pInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);

                                                posting = new AbIFinancialPosting();
                                                posting.SetAmount(adjAmt, 1, ABConvertBusiness.ReverseDebitCredit(party_debit_credit), companyGeneralSetup.base_currency_code);
                                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.EXCHANGE_DIFFERENCE));
                                                posting.ref_doc_date = pInvoice.ref_date;
                                                posting.ref_doc_no = pInvoice.ref_no;
                                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.EXPENSE).id;
                                                posting.contra_party_id = pInvoice.party.id;
                                                posting.remark = pInvoice.remark;
                                                posting.SetProjectAttribute(item);
                                                lstPosting.Add(posting);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Logistic provisions on the purchase invoice are gated by the sales
                        // setup's stock_posting being NONE and by this invoice's setup having
                        // LOGISTIC applicable.
                        if (salesSetup.stock_posting == ABSalesStockPostingOn.NONE && documentSetup.IsApplicable(ABAdditionalFinancialPosting.LOGISTIC))
                        {
                            // Five buckets, each with its own expense and provision ledger:
                            // customs duty, CHA, freight, insurance and a combined other bucket.
                            List<ProvisionalExpPostingInfo> lstPrevisionalExpense = new List<ProvisionalExpPostingInfo>();
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.logistic.custom_duty, ABDefaultLedger.CUSTOM_DUTY, ABDefaultLedger.CUSTOM_DUTY_PROV));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.logistic.cha, ABDefaultLedger.CHA, ABDefaultLedger.CHA_PROV));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.logistic.freight, ABDefaultLedger.FREIGHT, ABDefaultLedger.FREIGHT_PROV));
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.logistic.insurance, ABDefaultLedger.INSURANCE, ABDefaultLedger.INSURANCE_PROV));
                            // The other bucket sums six charges and posts them as one pair. For
                            // example, handling 10 + documentation 5 + bank charges 2 + custom
                            // expense 3 + loading 0 + other 0 = 20.
                            lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(pInvoice.logistic.pur_handling + pInvoice.logistic.pur_documentation + pInvoice.logistic.pur_bank_charges + pInvoice.logistic.custom_expense + pInvoice.logistic.loading + pInvoice.logistic.other_expense, ABDefaultLedger.OTHER, ABDefaultLedger.OTHER_PROV));

                            foreach (ProvisionalExpPostingInfo ele in lstPrevisionalExpense)
                            {
                                if (ele.Amount != 0)
                                {
                                    AbIIDValue gl = financeSetup.GetDefaultLedger(ele.ExpenseAccount);
                                    AbIIDValue provGl = financeSetup.GetDefaultLedger(ele.ExpensePayableAccount);
                                    // Both ledgers must be configured. The expense ledger is
                                    // checked first, so when both are missing the error names
                                    // ExpenseAccount.
                                    if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                    {
                                        return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpenseAccount.ToString());
                                    }
                                    if (ABConvert.ToGuid(provGl.id) == Guid.Empty)
                                    {
                                        return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpensePayableAccount.ToString());
                                    }

                                    posting = new AbIFinancialPosting();
                                    // The sides are fixed whatever side the party was posted on:
                                    // debit expense with the provision ledger as contra, in
                                    // invoice currency at invoice rate. Neither leg carries a
                                    // party.
                                    posting.SetAmount(ele.Amount, pInvoice.conversion_rate, AbDebitCredit.D, pInvoice.currency_code);
                                    posting.gl.SetValue(gl);
                                    posting.ref_doc_date = pInvoice.ref_date;
                                    posting.ref_doc_no = pInvoice.ref_no;
                                    posting.contra_glid = provGl.id;
                                    posting.remark = pInvoice.remark;

                                    lstPosting.Add(posting);

                                    posting = new AbIFinancialPosting();
                                    // Credit leg on the provision ledger for the same amount and
                                    // rate, with the expense ledger as contra.
                                    posting.SetAmount(ele.Amount, pInvoice.conversion_rate, AbDebitCredit.C, pInvoice.currency_code);
                                    posting.gl.SetValue(provGl);
                                    posting.ref_doc_date = pInvoice.ref_date;
                                    posting.ref_doc_no = pInvoice.ref_no;
                                    posting.contra_glid = gl.id;
                                    posting.remark = pInvoice.remark;

                                    lstPosting.Add(posting);
                                }
                            }
                        }
                        break;
                    }
                case AbMenuMaster.GOODS_RECEIPT_NOTE:
                    {
                        // Goods receipt: the header fields are copied into header_info before any
                        // condition is checked, so the caller gets location, salesman, agent,
                        // date, voucher number and ledger attributes even when no entries are
                        // added.
                        AbIDelivery grn = data as AbIDelivery;
                        header_info.location_id = grn.location.id;
                        header_info.salesman_id = grn.salesman.id;
                        header_info.agent_id = grn.agent.id;
                        header_info.vdate = grn.vdate;
                        header_info.voucher_number = grn.voucher_number.vno;
                        header_info.ledger_attribute_list = grn.ledger_attribute_list;

                        // The default EXPENSE ledger. If it is unset, the item block below is
                        // skipped silently instead of failing.
                        AbIIDValue expenselLedger = financeSetup.GetDefaultLedger(ABDefaultLedger.EXPENSE);

                        // Runs when purchase stock is posted on receipt or on bill. The logistic
                        // block further down uses the same condition.
                        if (purchaseSetup.stock_posting == ABPurchaseStockPostingOn.ON_GRN || purchaseSetup.stock_posting == ABPurchaseStockPostingOn.ON_BILL)
                        {
                            if (documentSetup.IsApplicable(ABAdditionalFinancialPosting.EXPENSE) && ABConvert.ToGuid(expenselLedger.id) != Guid.Empty)
                            {
                                foreach (AbItemDetail item in grn.item_detail)
                                {
                                    // Every item must have a posting ledger. The first item
                                    // without one ends the method with POSTING_LEDGER_MISSING
                                    // naming the item, and the pairs of earlier items stay in the
                                    // list.
                                    if (ABConvert.ToGuid(item.posting_gl.id) == Guid.Empty)
                                    {
                                        return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Posting ledger Missing for item " + item.item.name);
                                    }

                                    // Value at the effective rate, for example qty 10 × 25.5 =
                                    // 255, in the receipt's currency and at its rate.
                                    adjAmt = item.qty * item.effective_rate;
                                    if (adjAmt != 0)
                                    {
                                        // Debit the item's posting ledger with EXPENSE as contra
                                        // and the party only as the contra party.
                                        posting = new AbIFinancialPosting();
                                        posting.SetAmount(adjAmt, grn.conversion_rate, AbDebitCredit.D, grn.currency_code);
                                        posting.gl.SetValue(item.posting_gl);
                                        posting.ref_doc_date = grn.ref_date;
                                        posting.ref_doc_no = grn.ref_no;
                                        posting.contra_glid = expenselLedger.id;
                                        posting.contra_party_id = grn.party.id;
                                        posting.remark = grn.remark;
                                        posting.SetProjectAttribute(item);
                                        lstPosting.Add(posting);

                                        posting = new AbIFinancialPosting();
                                        // Credit EXPENSE for the same amount, carrying the party
                                        // on party_id, so the party appears on one leg of each
                                        // pair.
                                        posting.SetAmount(adjAmt, grn.conversion_rate, AbDebitCredit.C, grn.currency_code);
                                        posting.gl.SetValue(expenselLedger);
                                        posting.party_id = grn.party.id;
                                        posting.ref_doc_date = grn.ref_date;
                                        posting.ref_doc_no = grn.ref_no;
                                        posting.contra_glid = item.posting_gl.id;
                                        posting.remark = grn.remark;
                                        posting.SetProjectAttribute(item);
                                        lstPosting.Add(posting);
                                    }
                                }
                            }
                        }

                        if (purchaseSetup.stock_posting == ABPurchaseStockPostingOn.ON_GRN || purchaseSetup.stock_posting == ABPurchaseStockPostingOn.ON_BILL)
                        {
                            // Same five logistic buckets as the purchase invoice, using the
                            // receipt's logistic figures. Here the guard is the purchase setup's
                            // stock-posting mode rather than the sales setup's.
                            if (documentSetup.IsApplicable(ABAdditionalFinancialPosting.LOGISTIC))
                            {
                                List<ProvisionalExpPostingInfo> lstPrevisionalExpense = new List<ProvisionalExpPostingInfo>();
                                lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(grn.logistic.custom_duty, ABDefaultLedger.CUSTOM_DUTY, ABDefaultLedger.CUSTOM_DUTY_PROV));
                                lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(grn.logistic.cha, ABDefaultLedger.CHA, ABDefaultLedger.CHA_PROV));
                                lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(grn.logistic.freight, ABDefaultLedger.FREIGHT, ABDefaultLedger.FREIGHT_PROV));
                                lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(grn.logistic.insurance, ABDefaultLedger.INSURANCE, ABDefaultLedger.INSURANCE_PROV));
                                lstPrevisionalExpense.Add(new ProvisionalExpPostingInfo(grn.logistic.pur_handling + grn.logistic.pur_documentation + grn.logistic.pur_bank_charges + grn.logistic.custom_expense + grn.logistic.loading + grn.logistic.other_expense, ABDefaultLedger.OTHER, ABDefaultLedger.OTHER_PROV));

                                foreach (ProvisionalExpPostingInfo ele in lstPrevisionalExpense)
                                {
                                    if (ele.Amount != 0)
                                    {
                                        AbIIDValue gl = financeSetup.GetDefaultLedger(ele.ExpenseAccount);
                                        AbIIDValue provGl = financeSetup.GetDefaultLedger(ele.ExpensePayableAccount);
                                        // A missing expense or provision ledger ends the method
                                        // with BAD_REQUEST naming the missing ledger.
                                        if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                        {
                                            return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpenseAccount.ToString());
                                        }
                                        if (ABConvert.ToGuid(provGl.id) == Guid.Empty)
                                        {
                                            return new ABServiceRetObject(APIReturnCode.BAD_REQUEST, "Default GL is not define for " + ele.ExpensePayableAccount.ToString());
                                        }

                                        posting = new AbIFinancialPosting();
                                        // Debit expense and credit provision at the receipt's
                                        // currency and rate, with no party on either leg.
                                        posting.SetAmount(ele.Amount, grn.conversion_rate, AbDebitCredit.D, grn.currency_code);
                                        posting.gl.SetValue(gl);
                                        posting.ref_doc_date = grn.ref_date;
                                        posting.ref_doc_no = grn.ref_no;
                                        posting.contra_glid = provGl.id;
                                        posting.remark = grn.remark;

                                        lstPosting.Add(posting);

                                        posting = new AbIFinancialPosting();
                                        posting.SetAmount(ele.Amount, grn.conversion_rate, AbDebitCredit.C, grn.currency_code);
                                        posting.gl.SetValue(provGl);
                                        posting.ref_doc_date = grn.ref_date;
                                        posting.ref_doc_no = grn.ref_no;
                                        posting.contra_glid = gl.id;
                                        posting.remark = grn.remark;

                                        lstPosting.Add(posting);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case AbMenuMaster.SALES_DELIVERY:
                    {
                        // Sales delivery posts item value against REVENUE only when four
                        // conditions hold: the business type is not BUSINESS_AND_CONSTRUCTION,
                        // sales stock is posted on delivery or bill, the delivery setup has
                        // REVENUE applicable, and the revenue ledger is configured.
                        AbIDelivery sales_do = data as AbIDelivery;
                        AbIIDValue revenueLedger = financeSetup.GetDefaultLedger(ABDefaultLedger.REVENUE);

                        if (companyGeneralSetup.business_type != ABBusinessType.BUSINESS_AND_CONSTRUCTION)
                        {
                            if (salesSetup.stock_posting == ABSalesStockPostingOn.ON_DELIVERY || salesSetup.stock_posting == ABSalesStockPostingOn.ON_BILL)
                            {
                                if (documentSetup.IsApplicable(ABAdditionalFinancialPosting.REVENUE) && ABConvert.ToGuid(revenueLedger.id) != Guid.Empty)
                                {
                                    // Unlike the receipt case, header_info is filled only when
                                    // this branch applies.
                                    header_info.location_id = sales_do.location.id;
                                    header_info.salesman_id = sales_do.salesman.id;
                                    header_info.agent_id = sales_do.agent.id;
                                    header_info.vdate = sales_do.vdate;
                                    header_info.voucher_number = sales_do.voucher_number.vno;
                                    header_info.ledger_attribute_list = sales_do.ledger_attribute_list;

                                    foreach (AbItemDetail item in sales_do.item_detail)
                                    {
                                        // A missing item posting ledger ends the method, as in the
                                        // receipt case.
                                        if (ABConvert.ToGuid(item.posting_gl.id) == Guid.Empty)
                                        {
                                            return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Posting ledger Missing for item " + item.item.name);
                                        }

                                        // qty × effective_rate, for example 4 × 150 = 600, in the
                                        // delivery currency and at its rate.
                                        adjAmt = item.qty * item.effective_rate;
                                        if (adjAmt != 0)
                                        {
                                            AbIIDValue item_posting_gl = item.posting_gl;

                                            if (companyGeneralSetup.business_type == ABBusinessType.BUSINESS_AND_CONSTRUCTION)
                                            {
                                                dsMisc = FABDataService.GetMisc(apiData, "select mst_project_revenue_category.unbilled_sales_gl_id " +

                                                                                 " from mst_item " +

                                                                                 " left outer join mst_project_revenue_category rc on rc.id = mst_item.project_revenue_category_id " +

                                                                                 " where mst_item.id = '" + ABConvert.ToGuid(item.item.id) + "'", DatabaseType.Online, out sqlCommand, true);

                                                if (!AbValidateData.IsNotValidDataSet(dsMisc))
                                                {
                                                    item_posting_gl.id = ABConvert.ToString(dsMisc.Tables[0].Rows[0]["unbilled_sales_gl_id"]);
                                                }
                                            }

                                            // Credit the item's posting ledger with REVENUE as
                                            // contra and the party as the contra party. The sides
                                            // are the reverse of the receipt pair.
                                            posting = new AbIFinancialPosting();
                                            posting.SetAmount(adjAmt, sales_do.conversion_rate, AbDebitCredit.C, sales_do.currency_code);
                                            posting.gl.SetValue(item_posting_gl);
                                            posting.ref_doc_date = sales_do.ref_date;
                                            posting.ref_doc_no = sales_do.ref_no;
                                            posting.contra_glid = revenueLedger.id;
                                            posting.contra_party_id = sales_do.party.id;
                                            posting.remark = sales_do.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);

                                            posting = new AbIFinancialPosting();
                                            // Debit REVENUE for the same amount with the party
                                            // attached and the item ledger as contra.
                                            posting.SetAmount(adjAmt, sales_do.conversion_rate, AbDebitCredit.D, sales_do.currency_code);
                                            posting.gl.SetValue(revenueLedger);
                                            posting.party_id = sales_do.party.id;
                                            posting.ref_doc_date = sales_do.ref_date;
                                            posting.ref_doc_no = sales_do.ref_no;
                                            posting.contra_glid = item_posting_gl.id;
                                            posting.remark = sales_do.remark;
                                            posting.SetProjectAttribute(item);
                                            lstPosting.Add(posting);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case AbMenuMaster.MATERIAL_SITE_ISSUE:
                    {
                        // Site issue: each item is valued through the stock valuation, so the
                        // amounts are posted in base currency at rate 1 whatever the voucher's
                        // currency.
                        AbIMaterialSite siteIssue = data as AbIMaterialSite;
                        foreach (AbItemDetail item in siteIssue.item_detail)
                        {
                            // GetStockValuation receives the item, location and warehouse, this
                            // voucher's id, a range from the book start date to the voucher date,
                            // the company's valuation method and the quantity. Its result is
                            // multiplied by qty, for example 3 × 40 = 120.
                            adjAmt = item.qty * FABDataService.GetStockValuation(apiData, apiData.enterprise_id, apiData.company_id, item.item.id, siteIssue.location.id, siteIssue.warehouse.id, "",
                                                                                siteIssue.id, ABConvert.ToDateTimeFromString(companyGeneralSetup.book_start_date, ""), ABConvert.ToDateTimeFromString(siteIssue.vdate, ""),
                                                                                inventorySetup.stock_valuation_method, 0, false, item.qty);
                            if (adjAmt != 0)
                            {
                                posting = new AbIFinancialPosting();
                                // Debit MAT_SITE with the item's posting ledger as contra. No
                                // party, reference number or reference date is set on either leg.
                                posting.SetAmount(adjAmt, 1, AbDebitCredit.D, companyGeneralSetup.base_currency_code);
                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.MAT_SITE));
                                posting.contra_glid = item.posting_gl.id;
                                posting.remark = siteIssue.remark;
                                posting.SetProjectAttribute(item);
                                lstPosting.Add(posting);

                                posting = new AbIFinancialPosting();
                                // Credit the item's posting ledger with MAT_SITE as contra, so the
                                // issue moves value out of the item ledger.
                                posting.SetAmount(adjAmt, 1, AbDebitCredit.C, companyGeneralSetup.base_currency_code);
                                posting.gl.SetValue(item.posting_gl);
                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.MAT_SITE).id;
                                posting.remark = siteIssue.remark;
                                posting.SetProjectAttribute(item);
                                lstPosting.Add(posting);
                            }
                        }
                        break;
                    }
                case AbMenuMaster.MATERIAL_SITE_RETURN:
                    {
                        // Site return values items the same way as an issue but swaps the sides,
                        // moving value back from MAT_SITE to the item ledger.
                        AbIMaterialSite siteReturn = data as AbIMaterialSite;
                        foreach (AbItemDetail item in siteReturn.item_detail)
                        {
                            adjAmt = item.qty * FABDataService.GetStockValuation(apiData, apiData.enterprise_id, apiData.company_id, item.item.id, siteReturn.location.id, siteReturn.warehouse.id, "",
                                                                                siteReturn.id, ABConvert.ToDateTimeFromString(companyGeneralSetup.book_start_date, ""), ABConvert.ToDateTimeFromString(siteReturn.vdate, ""),
                                                                                inventorySetup.stock_valuation_method, 0, false, item.qty);
                            if (adjAmt != 0)
                            {
                                posting = new AbIFinancialPosting();
                                // Credit MAT_SITE and, in the next leg, debit the item's posting
                                // ledger for the same base amount.
                                posting.SetAmount(adjAmt, 1, AbDebitCredit.C, companyGeneralSetup.base_currency_code);
                                posting.gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.MAT_SITE));
                                posting.contra_glid = item.posting_gl.id;
                                posting.remark = siteReturn.remark;
                                posting.SetProjectAttribute(item);
                                lstPosting.Add(posting);

                                posting = new AbIFinancialPosting();
                                posting.SetAmount(adjAmt, 1, AbDebitCredit.D, companyGeneralSetup.base_currency_code);
                                posting.gl.SetValue(item.posting_gl);
                                posting.contra_glid = financeSetup.GetDefaultLedger(ABDefaultLedger.MAT_SITE).id;
                                posting.remark = siteReturn.remark;
                                posting.SetProjectAttribute(item);
                                lstPosting.Add(posting);
                            }
                        }
                        break;
                    }
            }

            // Reached only when no ledger check failed. On success the message is empty.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }
    }
}
