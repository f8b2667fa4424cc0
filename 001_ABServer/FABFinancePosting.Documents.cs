using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The ledger posting of a document (FABFinancePosting.SaveFinancialPosting): the lines of the
    /// document become postings (an invoice: its items on their sales or purchase ledgers, its
    /// taxes, the party for the balance; a voucher with ledger lines: one posting a line), the
    /// additional postings of the document type are added, same ledgers are clubbed, a difference
    /// under one is rounded off, the ledgers' attributes, budgets and cash are checked, and the
    /// postings replace the document's rows of et_transaction_master.
    /// </summary>
    internal static partial class FABFinancePosting
    {
        private static bool IsDebit(AbDebitCredit dc)
        {
            return dc == AbDebitCredit.Debit || dc == AbDebitCredit.D || dc == AbDebitCredit.Dr;
        }

        private static object FieldOf(object data, string name)
        {
            if (data == null) return null;
            FieldInfo fi = data.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (fi != null) return fi.GetValue(data);
            PropertyInfo pi = data.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return pi == null ? null : pi.GetValue(data, null);
        }

        private static string IdOf(object data, string name)
        {
            object v = FieldOf(data, name);
            AbIIDValue idv = v as AbIIDValue;
            return idv != null ? ABConvert.ToString(idv.id) : ABConvert.ToString(v);
        }

        private static void FillHeaderInfo(object data, FinancialPostingHeaderInfo header_info)
        {
            header_info.location_id = IdOf(data, "location");
            if (string.IsNullOrWhiteSpace(header_info.location_id)) header_info.location_id = IdOf(data, "location_id");
            header_info.salesman_id = IdOf(data, "salesman");
            header_info.agent_id = IdOf(data, "agent");
            object vdate = FieldOf(data, "vdate");
            header_info.vdate = vdate is DateTime ? ABConvert.ToDateTimeString(vdate) : ABConvert.ToString(vdate);
            AbIVoucherNumbering vno = FieldOf(data, "voucher_number") as AbIVoucherNumbering;
            header_info.voucher_number = vno == null ? "" : vno.vno;
            header_info.ledger_attribute_list = FieldOf(data, "ledger_attribute_list") as List<AbIIDValue> ?? new List<AbIIDValue>();
        }

        /// <summary>
        /// The side of the party in a document: customers are debited on sales, vendors credited on
        /// purchases; returns turn it over, as a credit note to a customer and a debit note to a vendor do (a debit note to a
        /// customer debits it, a credit note to a vendor credits it, as their bills), and a stock transfer in is the other way round from one out.
        /// </summary>
        private static AbDebitCredit PartySide(AbMenuMaster VType)
        {
            string name = VType.ToString().ToLowerInvariant();
            bool reverse = name.Contains("return") || VType == AbMenuMaster.CreditNote || VType == AbMenuMaster.PurchaseDebitNote || VType == AbMenuMaster.CreditVoucher || VType == AbMenuMaster.DebitVoucher || VType == AbMenuMaster.StockTransferIn;
            bool supplier = ABConvertBusiness.IsSupplierCase(VType);
            AbDebitCredit side = supplier ? AbDebitCredit.Credit : AbDebitCredit.Debit;
            return reverse ? ABConvertBusiness.ReverseDebitCredit(side) : side;
        }

        private static AbIIDValue GetPartyGL(APIExtendedData apiData, string party_id)
        {
            AbIIDValue gl = new AbIIDValue();
            if (!AbValidateData.IsValidGUID(party_id)) return gl;
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select p.under_ledger_id, l.name from mst_party p left outer join mst_ledger l on l.id = p.under_ledger_id where p.id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id));
            if (!ABConvert.IsEmptyDataSet(ds)) gl.SetValue(ABConvert.ToString(ds.Tables[0].Rows[0]["under_ledger_id"]), ABConvert.ToString(ds.Tables[0].Rows[0]["name"]));
            return gl;
        }

        private static ABServiceRetObject InvoicePosting(APIExtendedData apiData, AbMenuMaster VType, AbIInvoice invoice, AbDebitCredit party_side, AbIIDValue party_gl, List<AbIFinancialPosting> lstPosting)
        {
            // Goods received, sent or adjusted (a GRN, a challan, a goods return note, a stock adjustment) are no bill, as SaveUpdate_Delivery's are not: the bill made from them posts.
            if (ABConvertBusiness.MovesGoodsOnly(VType)) return new ABServiceRetObject(APIReturnCode.Success, "");
            AbDebitCredit item_side = ABConvertBusiness.ReverseDebitCredit(party_side);
            bool supplier = ABConvertBusiness.IsSupplierCase(VType);
            List<ABBillingSetup> item_wise = supplier ? ServerStatic.GetCompanyPurchaseSetup(apiData).billing_setup_item_wise : ServerStatic.GetCompanySalesSetup(apiData).billing_setup_item_wise;
            List<ABBillingSetup> document_wise = supplier ? ServerStatic.GetCompanyPurchaseSetup(apiData).billing_setup_document_wise : ServerStatic.GetCompanySalesSetup(apiData).billing_setup_document_wise;
            // A charge with a posting ledger of its own goes to that ledger (GetSalesPurchaseAmount leaves
            // it out of the line): item-wise ones by line, document-wise ones for the document's total.
            var charges = new List<Tuple<ABBillingSetup, double, string>>();
            foreach (AbItemDetail item in invoice.item_detail ?? new List<AbItemDetail>())
            {
                double[] values = { item.misc1_value, item.misc2_value, item.misc3_value };
                for (int i = 0; i < 3; i++) charges.Add(Tuple.Create(GetBillingSetup(item_wise, document_wise, i), values[i], item.id));
            }
            AbIDocumentBillingCharges bc = invoice.document_billing_charges;
            double[] totals = bc == null ? new double[3] : new[] { bc.misc1_value, bc.misc2_value, bc.misc3_value };
            for (int i = 0; i < 3; i++) charges.Add(Tuple.Create(GetBillingSetup(item_wise, document_wise, i + 3), totals[i], ""));
            foreach (var charge in charges.Where(c => c.Item1 != null && c.Item2 != 0 && ABConvert.ToGuid(c.Item1.posting_gl) != Guid.Empty))
            {
                AbIFinancialPosting posting = new AbIFinancialPosting();
                double value = charge.Item1.add_deduct == ABBillSetupAddDeduct.Deduct ? -Math.Abs(charge.Item2) : charge.Item2;
                posting.SetAmount(value, invoice.conversion_rate, item_side, invoice.currency_code);
                posting.gl.SetValue(charge.Item1.posting_gl, charge.Item1.caption);
                posting.detail_id = charge.Item3;
                posting.contra_glid = party_gl.id;
                posting.contra_party_id = invoice.party.id;
                posting.remark = invoice.remark;
                lstPosting.Add(posting);
            }
            foreach (AbItemDetail item in invoice.item_detail ?? new List<AbItemDetail>())
            {
                double amount = GetSalesPurchaseAmount(VType, invoice, item, item_wise, document_wise);
                if (amount == 0) continue;
                LedgerParty lp = GetSalesPurchaseGL(apiData, VType, invoice, item);
                if (ABConvert.ToGuid(lp.ledger.id) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Posting ledger Missing for item " + item.item.name);
                }
                AbIFinancialPosting posting = new AbIFinancialPosting();
                posting.SetAmount(amount, invoice.conversion_rate, item_side, invoice.currency_code);
                posting.gl.SetValue(lp.ledger);
                posting.party_id = lp.party.id;
                posting.detail_id = item.id;
                posting.contra_glid = party_gl.id;
                posting.contra_party_id = invoice.party.id;
                posting.ref_doc_no = invoice.ref_no;
                posting.ref_doc_date = invoice.ref_date;
                posting.remark = invoice.remark;
                posting.SetProjectAttribute(item);
                lstPosting.Add(posting);
            }
            // The tax deducted at source from the bill goes to its ledger on the party's side; the party takes the rest, as its bill does.
            ABServiceRetObject ret = AddPostings(new[] { Tuple.Create(invoice.tds_info == null || invoice.tds_info.ledger == null ? "" : invoice.tds_info.ledger.id,
                invoice.tds_info == null ? 0 : invoice.tds_info.tds_amount, party_side, "TDS") }, "", lstPosting);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            return SaveTaxFinancialPosting(apiData, new ABServiceRetObject(APIReturnCode.Success, ""), VType, invoice.ref_no, invoice.ref_date, invoice.currency_code,
                item_side, party_gl.id, invoice.party.id, invoice.location.id, invoice.gst_type, invoice.item_detail ?? new List<AbItemDetail>(), invoice.remark, lstPosting);
        }

        /// <summary>
        /// A POS bill is posted as a sales invoice: its items (on their sales ledgers) and taxes,
        /// and the party of the bill (else of its counter) for what its tenders leave (TenderPosting).
        /// </summary>
        private static AbIInvoice POSAsInvoice(APIExtendedData apiData, AbIPOSInvoice pos)
        {
            if (pos == null) return null;
            AbIInvoice invoice = ABConvert.JsonToClass(typeof(AbIInvoice), ABConvert.ClassToJson(pos)) as AbIInvoice;
            if (invoice == null) return null;
            if (invoice.party == null) invoice.party = new AbIIDValue();
            string error;
            // A line names its sales ledger, else its item's, else the company's default sales ledger.
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            foreach (AbItemDetail line in (invoice.item_detail ?? new List<AbItemDetail>()).Where(l => l != null && l.item != null))
            {
                if (line.posting_gl == null) line.posting_gl = new AbIIDValue();
                if (AbValidateData.IsValidGUID(line.posting_gl.id)) continue;
                DataSet dsItem = FABDataService.GetMiscParam(apiData, "select sales_gl_id from mst_item where company_id = @1 and id = @2", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, line.item.id));
                string gl = ABConvert.IsEmptyDataSet(dsItem) ? "" : ABConvert.ToString(dsItem.Tables[0].Rows[0]["sales_gl_id"]);
                line.posting_gl.SetValue(AbValidateData.IsValidGUID(gl) || finance == null ? gl : finance.GetDefaultLedger(ABDefaultLedger.SalesAccount).id, "");
            }
            if (!AbValidateData.IsValidGUID(invoice.party.id) && pos.counter != null)
            {
                invoice.party.SetValue(CounterParty(apiData, pos.counter.id), "");
            }
            return invoice;
        }

        /// <summary>
        /// What a POS bill was paid by reaches each tender's posting ledger. A tender that names no
        /// ledger, or spends the customer's credit note or order advance, stays on the party.
        /// </summary>
        private static void TenderPosting(APIExtendedData apiData, AbIPOSInvoice pos, List<AbIFinancialPosting> lstPosting)
        {
            foreach (AbITenderDetail t in (pos.tender_detail ?? new List<AbITenderDetail>()).Where(x => x != null && x.amount != 0 && x.tender != null))
            {
                if (AbValidateData.IsValidGUID(t.credit_note_id) || (t.advance_order != null && AbValidateData.IsValidGUID(t.advance_order.id))) continue;
                string gl = CompanyRowValue(apiData, "mst_tender_type", "posting_gl_id", t.tender.id);
                if (ABConvert.ToGuid(gl) == Guid.Empty) continue;
                AbIFinancialPosting posting = new AbIFinancialPosting();
                posting.SetAmount(t.amount, pos.conversion_rate, AbDebitCredit.Debit, pos.currency_code);
                posting.gl.SetValue(gl, t.tender.name);
                posting.remark = pos.remark;
                lstPosting.Add(posting);
            }
        }

        /// <summary>One column of a company's master row (a POS counter's party, a tender type's posting ledger); "" when none.</summary>
        private static string CompanyRowValue(APIExtendedData apiData, string table, string column, string id)
        {
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select " + column + " from " + table + " where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            return ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.ToString(ds.Tables[0].Rows[0][column]);
        }

        /// <summary>
        /// The party a counter's documents post to: the counter's own, else (a counter saved with none, or a document of
        /// no counter at location_id) the party of a counter of its location first, else of any counter.
        /// </summary>
        private static string CounterParty(APIExtendedData apiData, string counter_id, string location_id = "")
        {
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select c.party_id from mst_pos_counter c where c.company_id = @1 and c.party_id is not null " +
                " order by c.id <=> @2 desc, c.location_id <=> ifnull((select t.location_id from mst_pos_counter t where t.id = @2), @3) desc, c.counter_no limit 1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, counter_id), new QueryParamML(ParamTypeML.Guid, location_id));
            return ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.ToString(ds.Tables[0].Rows[0]["party_id"]);
        }

        private static ABServiceRetObject LedgerLinePosting(IEnumerable lines, List<AbIFinancialPosting> lstPosting)
        {
            foreach (AbLedgerDetail line in lines.OfType<AbLedgerDetail>())
            {
                if (line.amount_lc == 0 && line.amount_fc == 0) continue;
                if (ABConvert.ToGuid(line.ledger.id) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger missing in a line of the voucher");
                }
                AbIFinancialPosting posting = new AbIFinancialPosting();
                bool foreign = line.amount_fc != 0 && line.conversion_rate != 0;
                posting.SetAmount(foreign ? line.amount_fc : line.amount_lc, foreign ? line.conversion_rate : 1, line.debit_credit, line.currency_code);
                posting.gl.SetValue(line.ledger);
                posting.party_id = line.party.id;
                posting.detail_id = line.id;
                posting.remark = line.remark;
                posting.cheque_no = line.tender_no;
                posting.bank_ref = line.bank_ref == null ? "" : line.bank_ref.id;
                posting.clearing_date = line.bank_date;
                posting.beneficiary = line.benificiery;
                posting.location_id = line.on_behalf_of_branch == null ? "" : line.on_behalf_of_branch.id;
                for (int i = 0; i < 5 && line.attribute_list != null && i < line.attribute_list.Count; i++) posting.attributes[i].SetValue(line.attribute_list[i]);
                posting.SetProjectAttribute(line);
                lstPosting.Add(posting);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// A receipt from or payment to a party: the party for the total (on the side the payment
        /// takes, GetPartyPaymentSide), the cash/bank ledger for what reached it (worked out as the
        /// save does where the form left it out), and on the cash/bank side the discount (the
        /// setup's scheme ledger of the side) and the TDS (its ledger); the bank charges (the
        /// setup's bank charges ledger) are a debit, the payer's cost; interest charged (the
        /// setup's interest ledger) goes to the party's side.
        /// </summary>
        private static ABServiceRetObject PartyPaymentPosting(APIExtendedData apiData, AbIPartyPayment info, AbIIDValue party_gl, List<AbIFinancialPosting> lstPosting)
        {
            if (ABConvert.ToGuid(party_gl.id) == Guid.Empty)
            {
                return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger of the party is not set: " + info.party.name);
            }
            AbDebitCredit side = FABDataService.GetPartyPaymentSide(apiData, info);
            AbDebitCredit other = ABConvertBusiness.ReverseDebitCredit(side);
            double rate = info.conversion_rate == 0 ? 1 : info.conversion_rate;
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbIIDValue discount_gl = finance == null ? new AbIIDValue() : finance.GetDefaultLedger(side == AbDebitCredit.Credit ? ABDefaultLedger.SaleScheme : ABDefaultLedger.PurchaseScheme);
            var lines = new[] {
                Tuple.Create(party_gl, info.total_fc, side, info.party.id, "party"),
                Tuple.Create(info.cash_bank, info.net_bank_receipt_fc != 0 ? info.net_bank_receipt_fc : FABDataService.NetBankReceipt(info, side), other, "", "cash/bank"),
                Tuple.Create(discount_gl, info.cash_discount_fc, other, "", "cash discount"),
                Tuple.Create(info.tds_info.ledger ?? new AbIIDValue(), info.tds_fc, other, "", "TDS"),
                Tuple.Create(finance == null ? new AbIIDValue() : finance.GetDefaultLedger(ABDefaultLedger.BankCharges), info.bank_charges_fc, AbDebitCredit.Debit, "", "bank charges"),
                Tuple.Create(finance == null ? new AbIIDValue() : finance.GetDefaultLedger(ABDefaultLedger.Interest), info.delay_interest_fc, side, "", "interest") };
            foreach (var line in lines.Where(l => Math.Round(l.Item2, 2) != 0))
            {
                if (ABConvert.ToGuid(line.Item1.id) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger missing for " + line.Item5);
                }
                AbIFinancialPosting posting = new AbIFinancialPosting();
                posting.SetAmount(line.Item2, rate, line.Item3, info.currency_code);
                posting.gl.SetValue(line.Item1);
                posting.party_id = line.Item4;
                posting.remark = info.remark;
                posting.cheque_no = info.cheque_no;
                posting.bank_ref = info.bank_ref == null ? "" : info.bank_ref.id;
                lstPosting.Add(posting);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// A GST set-off (GST adjustment voucher): each tax's liability paid with input credit,
        /// the tax's output ledger debited and the input ledger of the credit used credited. An
        /// input credit reversal: the debit ledger takes the reversed credit off the input
        /// ledgers, and the interest on it goes from the expense ledger to the payable one. The
        /// GST ledgers are those of the company's tax codes.
        /// </summary>
        private static ABServiceRetObject GSTPosting(APIExtendedData apiData, object data, List<AbIFinancialPosting> lstPosting)
        {
            DataRow gst = GstLedgers(apiData, "");
            var lines = new List<Tuple<string, double, AbDebitCredit, string>>();
            AbIGSTAdjustmentVoucher adjustment = data as AbIGSTAdjustmentVoucher;
            if (adjustment != null)
            {
                var heads = new[] { Tuple.Create("igst", adjustment.integrated_tax), Tuple.Create("cgst", adjustment.central_tax), Tuple.Create("sgst", adjustment.state_tax), Tuple.Create("cess", adjustment.cess) };
                foreach (var head in heads.Where(h => h.Item2 != null))
                {
                    var credits = new[] { Tuple.Create("igst", head.Item2.itc_integrated_tax), Tuple.Create("cgst", head.Item2.itc_central_tax), Tuple.Create("sgst", head.Item2.itc_state_tax),
                        Tuple.Create("cess", head.Item2.itc_cess) };
                    foreach (var credit in credits)
                    {
                        lines.Add(Tuple.Create(gst == null ? "" : ABConvert.ToString(gst["output_" + head.Item1]), credit.Item2, AbDebitCredit.Debit, head.Item1 + " output"));
                        lines.Add(Tuple.Create(gst == null ? "" : ABConvert.ToString(gst["input_" + credit.Item1]), credit.Item2, AbDebitCredit.Credit, credit.Item1 + " input"));
                    }
                }
            }
            else
            {
                AbIGSTITCReverseVoucher reversal = (AbIGSTITCReverseVoucher)data;
                var inputs = new[] { Tuple.Create("igst", reversal.input_igst), Tuple.Create("cgst", reversal.input_cgst), Tuple.Create("sgst", reversal.input_sgst), Tuple.Create("cess", reversal.input_cess) };
                lines.Add(Tuple.Create(reversal.debit_ledger.id, inputs.Sum(i => i.Item2), AbDebitCredit.Debit, "the debit"));
                lines.AddRange(inputs.Select(i => Tuple.Create(gst == null ? "" : ABConvert.ToString(gst["input_" + i.Item1]), i.Item2, AbDebitCredit.Credit, i.Item1 + " input")));
                lines.Add(Tuple.Create(reversal.int_expense_debit_gl == null ? "" : reversal.int_expense_debit_gl.id, reversal.int_expense_debit_amount, AbDebitCredit.Debit, "interest expense"));
                lines.Add(Tuple.Create(reversal.int_payable_credit_gl == null ? "" : reversal.int_payable_credit_gl.id, reversal.int_payable_credit_amount, AbDebitCredit.Credit, "interest payable"));
            }
            return AddPostings(lines, "", lstPosting);
        }

        /// <summary>The GST ledgers of a tax code (none named: of the company's tax codes).</summary>
        private static DataRow GstLedgers(APIExtendedData apiData, string tax_code_id)
        {
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select max(input_igst_ledger_id) as input_igst, max(input_central_gst_ledger_id) as input_cgst, " +
                " max(input_state_gst_ledger_id) as input_sgst, max(input_cess_ledger_id) as input_cess, max(output_igst_ledger_id) as output_igst, " +
                " max(output_central_gst_ledger_id) as output_cgst, max(output_state_gst_ledger_id) as output_sgst, max(output_cess_ledger_id) as output_cess " +
                " from mst_tax_code where company_id = @1 and (@2 is null or id = @2)", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, tax_code_id));
            return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>Postings of ledger, amount (in the company's currency), side and what it is for; a line of nil amount is left out.</summary>
        private static ABServiceRetObject AddPostings(IEnumerable<Tuple<string, double, AbDebitCredit, string>> lines, string party_id, List<AbIFinancialPosting> lstPosting)
        {
            foreach (var line in lines.Where(l => Math.Round(l.Item2, 2) != 0))
            {
                if (ABConvert.ToGuid(line.Item1) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger missing for " + line.Item4);
                }
                AbIFinancialPosting posting = new AbIFinancialPosting();
                posting.SetAmount(line.Item2, 1, line.Item3, "");
                posting.gl.SetValue(line.Item1, "");
                if (line.Item4 == "the party") posting.party_id = party_id;
                lstPosting.Add(posting);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// A transfer between tenders: the amount leaves the from tender's ledger and reaches the
        /// to tender's (a tender type posts to its posting ledger; an id of no tender type is the
        /// ledger itself).
        /// </summary>
        private static ABServiceRetObject TransferPosting(APIExtendedData apiData, AbITransferJournalVoucher t, List<AbIFinancialPosting> lstPosting)
        {
            Func<AbIIDValue, string> ledger = tender =>
            {
                string error, id = tender == null ? "" : tender.id;
                DataSet ds = FABDataService.GetMiscParam(apiData, "select posting_gl_id from mst_tender_type where company_id = @1 and id = @2", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                return ABConvert.IsEmptyDataSet(ds) ? id : ABConvert.ToString(ds.Tables[0].Rows[0]["posting_gl_id"]);
            };
            return AddPostings(new[] { Tuple.Create(ledger(t.to_tender), t.amount, AbDebitCredit.Debit, "the to tender"),
                Tuple.Create(ledger(t.from_tender), t.amount, AbDebitCredit.Credit, "the from tender") }, "", lstPosting);
        }

        /// <summary>
        /// An expense journal: its expense lines, the GST input of its tax code, the round off,
        /// the TDS deducted, and the party credited with the net amount.
        /// </summary>
        private static ABServiceRetObject ExpensePosting(APIExtendedData apiData, AbIExpenseJournalVoucher e, AbIIDValue party_gl, List<AbIFinancialPosting> lstPosting)
        {
            ABServiceRetObject ret = LedgerLinePosting(e.ledger_detail ?? new List<AbLedgerDetail>(), lstPosting);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            double conv = e.conversion_rate == 0 ? 1 : e.conversion_rate;
            DataRow gst = GstLedgers(apiData, e.tax_code == null ? "" : e.tax_code.id);
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            Func<string, string> input = tax => gst == null ? "" : ABConvert.ToString(gst["input_" + tax]);
            return AddPostings(new[] {
                Tuple.Create(input("igst"), e.igst_amount * conv, AbDebitCredit.Debit, "igst input"),
                Tuple.Create(input("cgst"), e.cgst_amount * conv, AbDebitCredit.Debit, "cgst input"),
                Tuple.Create(input("sgst"), e.sgst_amount * conv, AbDebitCredit.Debit, "sgst input"),
                Tuple.Create(finance == null ? "" : finance.GetDefaultLedger(ABDefaultLedger.RoundOff).id, e.round_off_lc, AbDebitCredit.Debit, "round off"),
                Tuple.Create(e.tds_info == null || e.tds_info.ledger == null ? "" : e.tds_info.ledger.id, e.tds_info == null ? 0 : e.tds_info.tds_amount, AbDebitCredit.Credit, "TDS"),
                Tuple.Create(party_gl == null ? "" : party_gl.id, e.net_amount_lc, AbDebitCredit.Credit, "the party") }, e.party == null ? "" : e.party.id, lstPosting);
        }

        /// <summary>
        /// Posts a document. data is the document as saved (an invoice, delivery, payment or journal
        /// voucher, ...). With show_only nothing is queued and JsonDataTable holds the postings;
        /// otherwise the postings go into lstSetData in place of the document's earlier ones.
        /// </summary>
        internal static ABServiceRetObject SaveFinancialPosting(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, string vid, object data, AbApprovalStatus approval_status,
            List<SetDataInfo> lstSetData, bool show_only = false, bool as_reference_adjust_separately = true)
        {
            if (apiData == null || data == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : data");
            }
            if (!AbValidateData.IsValidGUID(vid))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vid");
            }
            try
            {
                AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                FinancialPostingHeaderInfo header_info = new FinancialPostingHeaderInfo();
                FillHeaderInfo(data, header_info);
                List<AbIFinancialPosting> lstPosting = new List<AbIFinancialPosting>();
                AbDebitCredit party_side = PartySide(VType);
                AbIPOSInvoice pos = data as AbIPOSInvoice;
                AbIInvoice invoice = data as AbIInvoice ?? POSAsInvoice(apiData, pos);
                string party_id = IdOf(invoice ?? data, "party");
                AbIIDValue party_gl = GetPartyGL(apiData, party_id);
                ABServiceRetObject ret;

                if (invoice != null)
                {
                    // A document shown before it is saved has its tax split by the place of supply as the save splits it.
                    if (show_only) FABDataService.UpdateTaxInfo(apiData, VType, IdOf(invoice, "location"), pos != null ? IdOf(pos, "pos_party") : party_id, invoice.logistic == null ? "" : IdOf(invoice.logistic, "place_of_supply"),
                        invoice.gst_type, invoice.vdate, invoice.item_detail, invoice.rcm_applicable, invoice.party_gst_no, AbPOSDeliveryType.DineIn);
                    if (ABConvert.ToGuid(party_gl.id) == Guid.Empty && AbValidateData.IsValidGUID(party_id))
                    {
                        return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger of the party is not set: " + invoice.party.name);
                    }
                    ret = InvoicePosting(apiData, VType, invoice, party_side, party_gl, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    if (pos != null) TenderPosting(apiData, pos, lstPosting);
                }
                else if (data is AbIPartyPayment)
                {
                    ret = PartyPaymentPosting(apiData, (AbIPartyPayment)data, party_gl, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbITransferJournalVoucher)
                {
                    ret = TransferPosting(apiData, (AbITransferJournalVoucher)data, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIExpenseJournalVoucher)
                {
                    ret = ExpensePosting(apiData, (AbIExpenseJournalVoucher)data, party_gl, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIPOSPayment)
                {
                    // Received from a POS customer into the cash/bank ledger (contra_gl) from the party's ledger (the payment's
                    // party, else the party of a counter, of its location first, as a POS bill takes its counter's); a payment turns it over.
                    AbIPOSPayment pp = (AbIPOSPayment)data;
                    if (!AbValidateData.IsValidGUID(party_id))
                    {
                        party_id = CounterParty(apiData, "", header_info.location_id);
                        party_gl = GetPartyGL(apiData, party_id);
                    }
                    AbDebitCredit side = pp.rec_pay == AbPOSReceiptPayment.Payment ? AbDebitCredit.Credit : AbDebitCredit.Debit;
                    ret = AddPostings(new[] { Tuple.Create(pp.contra_gl == null ? "" : pp.contra_gl.id, pp.amount, side, "cash/bank"),
                        Tuple.Create(party_gl.id, pp.amount, ABConvertBusiness.ReverseDebitCredit(side), "the party") }, party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    lstPosting.Last().pos_party_id = pp.pos_party == null ? "" : pp.pos_party.id;
                }
                else if (data is AbIPOSOrder)
                {
                    // An advance paid on a POS order: into the cash/bank ledger (cash_bank, else the advance tender's) from the
                    // party (the order's, else its counter's) for the POS customer, until a bill spends it (TenderPosting).
                    AbIPOSOrder order = (AbIPOSOrder)data;
                    string gl = order.cash_bank == null ? "" : order.cash_bank.id;
                    if (!AbValidateData.IsValidGUID(gl) && order.advance_tender != null)
                        gl = CompanyRowValue(apiData, "mst_tender_type", "posting_gl_id", order.advance_tender.id);
                    if (!AbValidateData.IsValidGUID(party_id) && order.counter != null)
                    {
                        party_id = CounterParty(apiData, order.counter.id);
                        party_gl = GetPartyGL(apiData, party_id);
                    }
                    ret = AddPostings(new[] { Tuple.Create(gl, order.advance, AbDebitCredit.Debit, "cash/bank"),
                        Tuple.Create(party_gl.id, order.advance, AbDebitCredit.Credit, "the party") }, party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    if (lstPosting.Count > 0) lstPosting.Last().pos_party_id = order.pos_party == null ? "" : order.pos_party.id;
                }
                else if (data is AbIPOSAlterationDelivery)
                {
                    // The charges of an alteration handed back are owed by the party of its counter, for the POS customer, and are sales.
                    AbIPOSAlterationDelivery delivery = (AbIPOSAlterationDelivery)data;
                    party_id = delivery.counter == null ? "" : CounterParty(apiData, delivery.counter.id);
                    AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
                    ret = AddPostings(new[] { Tuple.Create(GetPartyGL(apiData, party_id).id, delivery.charges, AbDebitCredit.Debit, "the party"),
                        Tuple.Create(finance == null ? "" : finance.GetDefaultLedger(ABDefaultLedger.SalesAccount).id, delivery.charges, AbDebitCredit.Credit, "sales") }, party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    if (lstPosting.Count > 0) lstPosting.First().pos_party_id = delivery.pos_party == null ? "" : delivery.pos_party.id;
                }
                else if (data is AbIAssetTransfer)
                {
                    // An asset item handed to a party for its amount: the party owes it; the item's sales ledger (else the company's default) takes it.
                    AbIAssetTransfer transfer = (AbIAssetTransfer)data;
                    string gl = transfer.asset_item == null ? "" : CompanyRowValue(apiData, "mst_item", "sales_gl_id", transfer.asset_item.id);
                    AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
                    if (!AbValidateData.IsValidGUID(gl) && finance != null) gl = finance.GetDefaultLedger(ABDefaultLedger.SalesAccount).id;
                    ret = AddPostings(new[] { Tuple.Create(party_gl.id, transfer.amount, AbDebitCredit.Debit, "the party"), Tuple.Create(gl, transfer.amount, AbDebitCredit.Credit, "the asset item") }, party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIPOSTenderSettlement)
                {
                    // Each bill's tender settled reaches its tender type's ledger from the party its bill left it owed by (for the
                    // bill's POS customer): a tender whose type had a ledger at the bill was posted there then, one with none has nowhere to go.
                    foreach (AbIPOSTenderSettlementDetail line in ((AbIPOSTenderSettlement)data).tender_detail ?? new List<AbIPOSTenderSettlementDetail>())
                    {
                        string settle_error;
                        DataSet ds = line == null || line.amount == 0 ? null : FABDataService.GetMiscParam(apiData, "select tt.posting_gl_id, m.gl_id, m.party_id, m.pos_party_id from et_tender t " +
                            " inner join mst_tender_type tt on tt.id = t.tender_id inner join et_transaction_master m on m.id = (select x.id from et_transaction_master x where x.vid = t.vid and x.party_id is not null limit 1) " +
                            " where t.company_id = @1 and t.id = @2 and tt.posting_gl_id is not null and not exists (select 1 from et_transaction_master y where y.vid = t.vid and y.gl_id = tt.posting_gl_id)",
                            DatabaseType.Online, out settle_error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, line.tender_detail_id));
                        if (ABConvert.IsEmptyDataSet(ds)) continue;
                        DataRow bill = ds.Tables[0].Rows[0];
                        ret = AddPostings(new[] { Tuple.Create(ABConvert.ToString(bill["posting_gl_id"]), line.amount, AbDebitCredit.Debit, "the tender"),
                            Tuple.Create(ABConvert.ToString(bill["gl_id"]), line.amount, AbDebitCredit.Credit, "the party") }, ABConvert.ToString(bill["party_id"]), lstPosting);
                        if (ret.ReturnCode != APIReturnCode.Success) return ret;
                        lstPosting.Last().pos_party_id = ABConvert.ToString(bill["pos_party_id"]);
                    }
                }
                else if (data is AbIMarketPlacePayment)
                {
                    // The deposit reaches the cash/bank ledger from the marketplace's party; its fees and TCS name no ledger and stay on the party.
                    AbIMarketPlacePayment mp = (AbIMarketPlacePayment)data;
                    ret = AddPostings(new[] { Tuple.Create(mp.cash_bank_gl == null ? "" : mp.cash_bank_gl.id, mp.amount, AbDebitCredit.Debit, "cash/bank"),
                        Tuple.Create(party_gl.id, mp.amount, AbDebitCredit.Credit, "the party") }, party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIExpenseClaimProcess)
                {
                    // A claim processed: each line's expense ledger takes what was approved of it, paid from the cash/bank ledger; under the claim's branch and number.
                    AbIExpenseClaimProcess claim = (AbIExpenseClaimProcess)data;
                    string claim_error;
                    DataSet ds = FABDataService.GetMiscParam(apiData, "select d.id, d.expense_head_id, h.branch_id, h.vno from tr_expense_claim_detail d inner join tr_expense_claim h on h.id = d.vid " +
                        " where d.company_id = @1 and d.vid = @2", DatabaseType.Online, out claim_error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
                    var claim_lines = new List<Tuple<string, double, AbDebitCredit, string>>();
                    foreach (AbIExpenseClaimProcessDetail d in claim.detail)
                    {
                        DataRow row = ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(d.id));
                        claim_lines.Add(Tuple.Create(row == null ? "" : ABConvert.ToString(row["expense_head_id"]), d.approved_amount, AbDebitCredit.Debit, "the expense head"));
                    }
                    claim_lines.Add(Tuple.Create(claim.cash_bank_gl.id, claim.detail.Sum(d => d.approved_amount), AbDebitCredit.Credit, "cash/bank"));
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        header_info.location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["branch_id"]);
                        header_info.voucher_number = ABConvert.ToString(ds.Tables[0].Rows[0]["vno"]);
                    }
                    ret = AddPostings(claim_lines, "", lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIInterBranch)
                {
                    // Goods issued to another branch are owed by it, goods received from one are owed to it: the lines on their
                    // ledgers, and the other branch (the party of its location, SetBranchPartyGL) for the whole.
                    AbIInterBranch ib = (AbIInterBranch)data;
                    List<AbItemDetail> lines = ib.item_detail ?? new List<AbItemDetail>();
                    AbDebitCredit item_side = AbGeneralFunction.GetReceiptIssueMode(VType) == AbReceiptIssue.Issue ? AbDebitCredit.Credit : AbDebitCredit.Debit;
                    AbIFinancialPosting branch = new AbIFinancialPosting();
                    SetBranchPartyGL(apiData, ib.to_location == null ? "" : ib.to_location.id, branch);
                    ret = AddPostings(lines.Select(l => Tuple.Create(l.posting_gl == null ? "" : l.posting_gl.id, l.amount, item_side, "an item"))
                        .Concat(new[] { Tuple.Create(branch.gl.id, lines.Sum(l => l.amount), ABConvertBusiness.ReverseDebitCredit(item_side), "the party") }), branch.party_id, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else if (data is AbIOpeningStock || data is AbIBarcodeOpeningStock)
                {
                    // The opening's value in the Opening Stock ledger against Net Profit/Loss, at its location and warehouse (the
                    // detail, by which SaveOpeningStock and SaveBarcodeOpeningStock delete them), dated as its stock the day before the books start.
                    AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
                    double value = ((IEnumerable)FieldOf(data, "item_detail")).Cast<object>().Where(d => ABConvert.ToDouble(FieldOf(d, "qty")) != 0).Sum(d => ABConvert.ToDouble(FieldOf(d, "amount")));
                    ret = AddPostings(new[] { Tuple.Create(finance.GetDefaultLedger(ABDefaultLedger.OpeningStockAccount).id, value, AbDebitCredit.Debit, "opening stock"),
                        Tuple.Create(finance.GetDefaultLedger(ABDefaultLedger.NetProfitLoss).id, value, AbDebitCredit.Credit, "net profit/loss") }, "", lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    lstPosting.ForEach(p => p.detail_id = IdOf(data, "warehouse_id"));
                    header_info.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(generalSetup.book_start_date).AddDays(-1));
                    header_info.voucher_number = "Opening";
                }
                else if (data is AbIGSTAdjustmentVoucher || data is AbIGSTITCReverseVoucher)
                {
                    ret = GSTPosting(apiData, data, lstPosting);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                else
                {
                    IEnumerable lines = FieldOf(data, "ledger_detail") as IEnumerable;
                    if (lines == null && data is IEnumerable) lines = (IEnumerable)data;
                    if (lines != null)
                    {
                        ret = LedgerLinePosting(lines, lstPosting);
                        if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    }
                }

                ret = SaveAdditionalFinancialPosting(apiData, VType, data, header_info, lstPosting, show_only, party_side, party_gl);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;

                foreach (AbIFinancialPosting p in lstPosting)
                {
                    p.debit_credit = IsDebit(p.debit_credit) ? AbDebitCredit.Debit : AbDebitCredit.Credit;
                }

                if (invoice != null)
                {
                    // The party takes the balance of the other lines: items, taxes, deductions; a bill paid at once through its
                    // cash/bank ledger (a cash sale) is paid there, as a POS bill's tenders are, and opens no bill of the party.
                    bool paid = invoice.cash_bank_gl != null && AbValidateData.IsValidGUID(invoice.cash_bank_gl.id);
                    double balance = lstPosting.Sum(p => p.debit_credit == AbDebitCredit.Debit ? p.amount : -p.amount);
                    if (Math.Round(balance, 3) != 0)
                    {
                        if (ABConvert.ToGuid(party_gl.id) == Guid.Empty) return new ABServiceRetObject(APIReturnCode.POSTING_LEDGER_MISSING, "Ledger missing for the party");
                        AbIFinancialPosting partyPosting = new AbIFinancialPosting();
                        double rate = invoice.conversion_rate == 0 ? 1 : invoice.conversion_rate;
                        partyPosting.SetAmount(-balance / rate, rate, AbDebitCredit.Debit, invoice.currency_code);
                        partyPosting.gl.SetValue(paid ? invoice.cash_bank_gl : party_gl);
                        partyPosting.party_id = paid ? "" : invoice.party.id;
                        if (pos != null) partyPosting.pos_party_id = pos.pos_party == null ? "" : pos.pos_party.id;
                        partyPosting.ref_doc_no = invoice.ref_no;
                        partyPosting.ref_doc_date = invoice.ref_date;
                        partyPosting.remark = invoice.remark;
                        partyPosting.always_seperate_row = as_reference_adjust_separately;
                        lstPosting.Insert(0, partyPosting);
                    }
                }

                UpdateContraLedger(lstPosting);
                lstPosting = ClubSameLedger(lstPosting) ?? lstPosting;
                ret = AddRoundOff(apiData, VType, lstPosting);
                if (ret.ReturnCode != APIReturnCode.OK) return ret;

                foreach (AbIFinancialPosting p in lstPosting)
                {
                    if (string.IsNullOrWhiteSpace(p.location_id)) p.location_id = header_info.location_id;
                    if (string.IsNullOrWhiteSpace(p.vdate)) p.vdate = header_info.vdate;
                }

                string error;
                DataSet dsLedger = FABDataService.GetMiscParam(apiData, "select * from mst_ledger where company_id = @1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id));
                string message = "";
                if (!ABConvert.IsEmptyDataSet(dsLedger))
                {
                    bool all_known = lstPosting.All(p => dsLedger.Tables[0].Select("id = '" + ABConvert.ToGuid(p.gl.id) + "'").Length > 0);
                    if (all_known)
                    {
                        ret = CheckAttributeLedger(apiData, lstPosting, header_info.ledger_attribute_list, dsLedger, invoice == null ? null : invoice.item_detail);
                        if (ret.ReturnCode != APIReturnCode.OK) return ret;
                    }
                    ret = CheckBudget(apiData, lstPosting, dsLedger, header_info.location_id, header_info.vdate, vid);
                    if (ret.ReturnCode != APIReturnCode.OK) return ret;
                    message = ret.Message;
                    if (!ServerStatic.GetCompanyFinanceSetup(apiData).allow_negative_cash)
                    {
                        ret = CheckForNegativeCash(apiData, lstPosting, string.Join(", ", dsLedger.Tables[0].Select("cash_bank_type = " + (int)AbCashBankType.Cash).Select(r => "'" + r["id"] + "'")), vid);
                        if (ret.ReturnCode != APIReturnCode.OK) return ret;
                    }
                }

                if (show_only)
                {
                    ABServiceRetObject show = new ABServiceRetObject(APIReturnCode.OK, message);
                    show.JsonDataTable = ABConvert.ClassToJson(lstPosting);
                    return show;
                }

                lstSetData.Add(FABDataService.MiscSet(DatabaseType.Online, "delete from et_transaction_master where company_id = @1 and vid = @2",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
                double cons_rate = GetConsolidateConversionRate(apiData, generalSetup.base_currency_code, header_info.vdate);
                foreach (AbIFinancialPosting p in lstPosting)
                {
                    // A sub-ledger posts under its ledger (gl_id) with itself as sl_id, as the trial balance reads it.
                    DataRow sub = ABConvert.IsEmptyDataSet(dsLedger) ? null : dsLedger.Tables[0].Select("id = '" + ABConvert.ToGuid(p.gl.id) + "' and is_subledger = 1").FirstOrDefault();
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTransactionMaster,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, p.location_id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, p.detail_id),
                        new QueryParamML(ParamTypeML.String, header_info.voucher_number),
                        new QueryParamML(ParamTypeML.Date, p.vdate),
                        new QueryParamML(ParamTypeML.Guid, sub == null ? p.gl.id : ABConvert.ToString(sub["under_ledger_id"])),
                        new QueryParamML(ParamTypeML.Guid, sub == null ? null : p.gl.id),
                        new QueryParamML(ParamTypeML.Guid, p.party_id),
                        new QueryParamML(ParamTypeML.Guid, null),
                        new QueryParamML(ParamTypeML.String, string.IsNullOrWhiteSpace(p.currency_code) ? generalSetup.base_currency_code : p.currency_code),
                        new QueryParamML(ParamTypeML.Decimal, Math.Round(p.amount, 3)),
                        new QueryParamML(ParamTypeML.Int, p.debit_credit.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, ABConvert.LeftString(ABConvert.ToString(p.remark), 250)),
                        new QueryParamML(ParamTypeML.Guid, p.attributes[0].id),
                        new QueryParamML(ParamTypeML.Guid, p.attributes[1].id),
                        new QueryParamML(ParamTypeML.Guid, p.attributes[2].id),
                        new QueryParamML(ParamTypeML.Guid, p.attributes[3].id),
                        new QueryParamML(ParamTypeML.Guid, p.attributes[4].id),
                        new QueryParamML(ParamTypeML.String, p.cheque_no, 20),
                        new QueryParamML(ParamTypeML.Date, p.clearing_date),
                        new QueryParamML(ParamTypeML.String, p.bank_ref, 45),
                        new QueryParamML(ParamTypeML.String, p.beneficiary, 45),
                        new QueryParamML(ParamTypeML.Decimal, p.conv_rate == 0 ? 1 : p.conv_rate),
                        new QueryParamML(ParamTypeML.Decimal, Math.Round(p.cur_amount, 3)),
                        new QueryParamML(ParamTypeML.Guid, p.contra_glid),
                        new QueryParamML(ParamTypeML.Guid, null),
                        new QueryParamML(ParamTypeML.Guid, p.contra_party_id),
                        new QueryParamML(ParamTypeML.Guid, null),
                        new QueryParamML(ParamTypeML.String, p.ref_doc_no),
                        new QueryParamML(ParamTypeML.Date, p.ref_doc_date),
                        new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, p.pos_party_id),
                        new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Guid, p.bank_statement_id),
                        new QueryParamML(ParamTypeML.Guid, header_info.salesman_id),
                        new QueryParamML(ParamTypeML.Guid, header_info.agent_id),
                        new QueryParamML(ParamTypeML.Guid, p.project_id),
                        new QueryParamML(ParamTypeML.Guid, p.work_order_id),
                        new QueryParamML(ParamTypeML.Guid, p.site_id),
                        new QueryParamML(ParamTypeML.Guid, p.project_activity_id),
                        new QueryParamML(ParamTypeML.Decimal, cons_rate)));
                }
                if (!ABConvert.IsEmptyDataSet(dsLedger))
                {
                    SaveExtraCost(apiData, VType, vid, header_info.vdate, lstPosting, dsLedger, lstSetData);
                }
                return new ABServiceRetObject(APIReturnCode.Success, message);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveFinancialPosting " + VType + Environment.NewLine + ex.Message);
            }
        }
    }
}
