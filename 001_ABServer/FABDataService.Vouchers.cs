/*
 * Saves accounting vouchers by checking and completing the client's figures, then appending
 * parameter rows to one list of SetDataInfo that every later step also appends to. Each SaveUpdate
 * method follows the same path. It rejects bad input and works out missing amounts. It runs
 * DataValidationTransaction, which may change the mode, branch, currency, approval status and
 * number it receives by ref. When editing, it queues deletes of the old detail rows. It then
 * queues the header from VoucherHeadParams plus its own columns, then its lines, bills and TDS,
 * and ends in PostAndCommitVoucher. The parameter arrays are positional, so their order must match
 * the columns the named query types expect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// Accounting vouchers: journals, party payments and receipts, contra transfers between cash
    /// and bank, expense journals and GST input credit reversals. Each runs the common voucher
    /// checks, queues its header and lines, its bills and TDS, and the financial posting, as the
    /// given SaveUpdate_ReceiptPaymentVoucher does.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Common

        /// <summary>
        /// A ledger line of a voucher, in the order of the payment voucher's lines: id,
        /// updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, gl_id, party_id,
        /// amount_fc, amount_lc, remark, tender_no, bank_ref_id, bank_date, beneficiary,
        /// attribute1_id..attribute5_id, debit_credit, pdc_detail_id, payment_status,
        /// tds_section_id, tds_gl_id, tds_gross_amount, tds_rate, tds_amount,
        /// on_behalf_of_branch_id, project_id, work_order_id, site_id, project_activity_id,
        /// currency_code, conv_rate.
        /// </summary>
        private static QueryParamML[] LedgerDetailParams(APIExtendedData apiData, AbMenuMaster VType, string vid, string location_id, int sr_no, AbLedgerDetail ld)
        {
            // The caller's line object is changed here, not a copy. SetDefaultValuesAndCleanData
            // runs first, then missing attribute lists and TDS parts are replaced with empty
            // objects, and the caller keeps all of these changes after the call.
            ld.SetDefaultValuesAndCleanData();
            if (ld.attribute_list == null) ld.attribute_list = new List<AbIIDValue>();
            // The parameters below read attribute_list[0] to [4] directly, so the list must hold
            // at least five entries once PadToFive has filled it with empty values.
            PadToFive(ld.attribute_list, () => new AbIIDValue());
            if (ld.tds_info == null) ld.tds_info = new AbITDSInfo();
            if (ld.tds_info.section == null) ld.tds_info.section = new AbIIDValue();
            if (ld.tds_info.ledger == null) ld.tds_info.ledger = new AbIIDValue();
            // A missing reference (ledger, party, bank, project and so on) becomes an empty id
            // instead of throwing, so optional links can be left out by the client.
            Func<AbIIDValue, string> id = v => v == null ? "" : v.id;
            // The order of this array is the column order in the summary above. A conversion rate
            // of 0 is stored as 1, so a line without a rate keeps its local amount equal to its
            // document amount.
            return new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, ld.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.Int, sr_no),
                new QueryParamML(ParamTypeML.Guid, id(ld.ledger)),
                new QueryParamML(ParamTypeML.Guid, id(ld.party)),
                new QueryParamML(ParamTypeML.Decimal, ld.amount_fc),
                new QueryParamML(ParamTypeML.Decimal, ld.amount_lc),
                new QueryParamML(ParamTypeML.String, ld.remark, 250),
                new QueryParamML(ParamTypeML.String, ld.tender_no, 50),
                new QueryParamML(ParamTypeML.Guid, id(ld.bank_ref)),
                new QueryParamML(ParamTypeML.Date, ld.bank_date),
                new QueryParamML(ParamTypeML.String, ld.benificiery, 100),
                new QueryParamML(ParamTypeML.Guid, ld.attribute_list[0].id),
                new QueryParamML(ParamTypeML.Guid, ld.attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, ld.attribute_list[2].id),
                new QueryParamML(ParamTypeML.Guid, ld.attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, ld.attribute_list[4].id),
                new QueryParamML(ParamTypeML.Int, (int)ld.debit_credit),
                new QueryParamML(ParamTypeML.Guid, id(ld.pdc_detail)),
                new QueryParamML(ParamTypeML.Int, (int)ld.payment_status),
                new QueryParamML(ParamTypeML.Guid, ld.tds_info.section.id),
                new QueryParamML(ParamTypeML.Guid, ld.tds_info.ledger.id),
                new QueryParamML(ParamTypeML.Decimal, ld.tds_info.gross_amount),
                new QueryParamML(ParamTypeML.Decimal, ld.tds_info.rate),
                new QueryParamML(ParamTypeML.Decimal, ld.tds_info.tds_amount),
                new QueryParamML(ParamTypeML.Guid, id(ld.on_behalf_of_branch)),
                new QueryParamML(ParamTypeML.Guid, id(ld.project)),
                new QueryParamML(ParamTypeML.Guid, id(ld.work_order)),
                new QueryParamML(ParamTypeML.Guid, id(ld.site)),
                new QueryParamML(ParamTypeML.Guid, id(ld.project_activity)),
                new QueryParamML(ParamTypeML.String, ld.currency_code, 10),
                new QueryParamML(ParamTypeML.Decimal, ld.conversion_rate == 0 ? 1 : ld.conversion_rate) };
        }

        /// <summary>
        /// D, Dr and Debit all count as the debit side. Any other value, including an unset one, is
        /// treated as credit wherever the callers sum the credit side with !IsDebit.
        /// </summary>
        private static bool IsDebit(AbDebitCredit side)
        {
            return side == AbDebitCredit.Debit || side == AbDebitCredit.D || side == AbDebitCredit.Dr;
        }

        /// <summary>
        /// The ledger lines of a journal: at least two, each with a ledger and an amount, the
        /// local amount from the document amount and rate where it is missing, and the debits
        /// equal to the credits.
        /// </summary>
        private static ABServiceRetObject ValidateLedgerLines(APIExtendedData apiData, List<AbLedgerDetail> ledger_detail)
        {
            // Null entries in the list are ignored, so two real lines are needed even if the list
            // holds more elements. For example, a list of [line, null] fails.
            if (ledger_detail == null || ledger_detail.Count(l => l != null) < 2)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A journal needs at least two ledger lines");
            }
            // The loop fills in missing amounts on the caller's lines. The debit and credit sums
            // below, and the journal's total, therefore see the derived amounts rather than the
            // zeros the client sent.
            foreach (AbLedgerDetail ld in ledger_detail.Where(l => l != null))
            {
                if (ld.ledger == null || !AbValidateData.IsValidGUID(ld.ledger.id))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Ledger cannot be left blank");
                }
                // Local amount from document amount and rate, with a rate of 0 read as 1. Example:
                // amount_fc 10 at rate 82.5 gives amount_lc 825.00. With only amount_lc given, the
                // next line copies it into amount_fc.
                if (ld.amount_lc == 0) ld.amount_lc = Math.Round(ld.amount_fc * (ld.conversion_rate == 0 ? 1 : ld.conversion_rate), 2);
                if (ld.amount_fc == 0) ld.amount_fc = ld.amount_lc;
                // This check runs after both derivations, so a line with both amounts zero, or
                // with a negative local amount, stops the save.
                if (ld.amount_lc <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Amount of ledger " + ld.ledger.name + " must be more than zero");
                }
            }
            // Debits and credits are compared after rounding to two places. Example: debits
            // 100.004 and 50 against a credit of 150 round to 150.00 each and pass.
            double debit = ledger_detail.Where(l => l != null && IsDebit(l.debit_credit)).Sum(l => l.amount_lc);
            double credit = ledger_detail.Where(l => l != null && !IsDebit(l.debit_credit)).Sum(l => l.amount_lc);
            if (Math.Round(debit, 2) != Math.Round(credit, 2))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Debit " + Math.Round(debit, 2) + " and Credit " + Math.Round(credit, 2) + " do not match");
            }
            // Only the non-null lines are passed on for the ledger checks that need the database
            // or company settings.
            return LedgerRelatedValidation(apiData, ledger_detail.Where(l => l != null).ToList());
        }

        /// <summary>
        /// The voucher head most vouchers share: id, updated_at, enterprise_id, company_id,
        /// branch_id, category_id, vtype, prefix, num, suffix, vno, vdate, narration,
        /// approval_status; the voucher's own columns follow.
        /// </summary>
        private static List<QueryParamML> VoucherHeadParams(APIExtendedData apiData, AbMenuMaster VType, string id, string location_id, string category_id, AbIVoucherNumbering number, string vdate, string narration, AbApprovalStatus approval_status)
        {
            // A missing numbering becomes an empty one, so its prefix, num, suffix and vno are
            // written from a default object instead of throwing.
            if (number == null) number = new AbIVoucherNumbering();
            // A List is returned so each voucher can AddRange its own columns after these
            // fourteen; the combined order must match that voucher's query.
            return new List<QueryParamML> {
                new QueryParamML(ParamTypeML.Guid, id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, location_id),
                // "NotApplicable" (a voucher made by the server, such as a closing entry) has no category.
                new QueryParamML(ParamTypeML.Guid, category_id == "NotApplicable" ? "" : category_id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.String, number.prefix, 20),
                new QueryParamML(ParamTypeML.Int, number.num),
                new QueryParamML(ParamTypeML.String, number.suffix, 20),
                new QueryParamML(ParamTypeML.String, number.vno, 50),
                new QueryParamML(ParamTypeML.Date, vdate),
                new QueryParamML(ParamTypeML.String, narration, 500),
                new QueryParamML(ParamTypeML.Int, (int)approval_status) };
        }

        /// <summary>
        /// The financial posting and the transaction list of a voucher, after its rows.
        /// </summary>
        private static ABServiceRetObject PostAndCommitVoucher(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, string id, object data, AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            // The financial posting is queued before the transaction list, and a failure in either
            // is returned as is, without the voucher id set.
            ABServiceRetObject ret = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode, id, data, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The posting's message is kept because ret is replaced by the transaction list's
            // result. It is appended after that message, so the caller sees both.
            string message = ret.Message;
            ret = SaveTransactionList(apiData, VType, is_new_mode, id, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            ret.Message = ret.Message + message;
            // On success the voucher id goes back as IDValue, so the caller learns the id even
            // when DataValidationTransaction assigned it.
            ret.IDValue = id;
            return ret;
        }

        #endregion

        #region Journal

        /// <summary>
        /// A journal voucher (also a closing, a salary posting or an adjustment made by the
        /// server): balanced ledger lines, the party lines left open as bills, their TDS and the
        /// financial posting. SaveEtJournalVoucher: the voucher head, sub_type, amount.
        /// SaveEtJournalVoucherDetail: the ledger line.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_JournalVoucher(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIJournalVoucher journal_voucher)
        {
            if (journal_voucher == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : journal_voucher");
            }
            AbIJournalVoucher jv = journal_voucher;
            // Location and category may be missing; empty values let their ids be passed by ref
            // and read without null checks.
            if (jv.location == null) jv.location = new AbIIDValue();
            if (jv.category == null) jv.category = new AbIIDValue();
            // Validation runs before anything is queued, and it also fills in the lines' local and
            // document amounts that the sums below rely on.
            ABServiceRetObject ret = ValidateLedgerLines(apiData, jv.ledger_detail);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The voucher amount is the debit total in local currency. Since validation has made
            // debits equal credits, this is the whole journal. Example: debits 600 and 400 against
            // a credit of 1000 give 1000.
            double amount = jv.ledger_detail.Where(l => l != null && IsDebit(l.debit_credit)).Sum(l => l.amount_lc);

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            // The journal's currency is the first non-blank currency among its lines, or empty
            // when none has one; DataValidationTransaction may change it through ref.
            string currency_code = jv.ledger_detail.Select(l => l == null ? "" : l.currency_code).FirstOrDefault(c => !string.IsNullOrWhiteSpace(c)) ?? "";
            // is_new_mode, the location id, currency_code, approval_status and voucher_number are
            // passed by ref. Everything after this line uses the values this call leaves in them.
            ret = DataValidationTransaction(apiData, VType, ref is_new_mode, jv, jv.vdate, jv.id, amount, ref jv.location.id, "", jv.category.id, "", "", "",
                ref currency_code, jv.narration, jv.common_property, ref approval_status, ref jv.voucher_number, jv.attachments, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;

            // When editing, the old ledger lines are deleted before the new ones are queued, so a
            // line removed by the user does not remain.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtJournalVoucherDetail, jv.id, lstSetData);
            List<QueryParamML> head = VoucherHeadParams(apiData, VType, jv.id, jv.location.id, jv.category.id, jv.voucher_number, jv.vdate, jv.narration, approval_status);
            // sub_type and amount follow the shared header columns, in the order
            // SaveEtJournalVoucher expects.
            head.Add(new QueryParamML(ParamTypeML.Int, jv.sub_type.GetHashCode()));
            head.Add(new QueryParamML(ParamTypeML.Decimal, amount));
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtJournalVoucher, head.ToArray()));
            // Serial numbers start at 1 and count only non-null lines. Example: lines [A, null, B]
            // are numbered 1 and 2.
            int sr_no = 1;
            foreach (AbLedgerDetail ld in jv.ledger_detail.Where(l => l != null))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtJournalVoucherDetail, LedgerDetailParams(apiData, VType, jv.id, jv.location.id, sr_no++, ld)));
            }
            // The last argument is true only for the Short_Excess sub type; bills are queued after
            // the lines and before TDS and the posting.
            ret = SaveBillOutstanding(apiData, VType, jv.id, is_new_mode, jv, approval_status, lstSetData, jv.sub_type == TransactionSubType.Short_Excess);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            ret = SaveTDSPosting(apiData, VType, jv.id, is_new_mode, jv, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            return PostAndCommitVoucher(apiData, VType, is_new_mode, jv.id, jv, approval_status, lstSetData);
        }

        #endregion

        #region Party payment

        /// <summary>
        /// What reaches (or leaves) the cash/bank ledger of a party payment whose party stands on side: the
        /// total less discount and TDS plus interest, and the bank charges, the payer's cost, off a
        /// receipt and on top of a payment.
        /// </summary>
        internal static double NetBankReceipt(AbIPartyPayment info, AbDebitCredit side)
        {
            // Net is total less cash discount and TDS plus delay interest. Example: total 1000,
            // discount 20, TDS 10, interest 5 give 975.
            double net = info.total_fc - info.cash_discount_fc - info.tds_fc + info.delay_interest_fc;
            // On the Debit side (a payment) the bank charges are added, on any other side (a
            // receipt) they are taken off. With charges of 15, the example gives 990 for a payment
            // and 960 for a receipt.
            return Math.Round(side == AbDebitCredit.Debit ? net + info.bank_charges_fc : net - info.bank_charges_fc, 2);
        }

        /// <summary>
        /// Which side the party of a payment stands on: a receipt from a customer credits the
        /// party, a payment to a vendor debits it. The bills it settles tell (their opposite
        /// side); without bills the party's kind does.
        /// </summary>
        internal static AbDebitCredit GetPartyPaymentSide(APIExtendedData apiData, AbIPartyPayment info)
        {
            // Only the first bill with a non-zero adjustment and a valid bill id decides the side.
            // Lines without a bill id do not count, so a payment with only such lines falls
            // through to the party's kind.
            AbIPartyPaymentDetail bill = (info.payment_detail ?? new List<AbIPartyPaymentDetail>()).FirstOrDefault(d => d != null && d.adjust_now != 0 && AbValidateData.IsValidGUID(d.bill_id));
            // The party stands opposite the bill: a debit bill, such as a customer's invoice,
            // makes the party side Credit.
            if (bill != null) return ABConvertBusiness.ReverseDebitCredit(IsDebit((AbDebitCredit)bill.debit_credit) ? AbDebitCredit.Debit : AbDebitCredit.Credit);
            string error;
            DataSet ds = GetMiscParam(apiData, "select master_type from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, info.party == null ? "" : info.party.id));
            // When the party is not found, it is treated as a customer, which leads to the Credit
            // side.
            AbMenuMaster party_type = ABConvert.IsEmptyDataSet(ds) ? AbMenuMaster.Customer : (AbMenuMaster)ABConvert.ToInt32(ds.Tables[0].Rows[0]["master_type"]);
            // A vendor, or any master type that GetSalesOrPurchase reports as purchase, is
            // debited; every other kind is credited.
            return party_type == AbMenuMaster.Vendor || party_type.GetSalesOrPurchase() == AbSalesPurchase.Purchase ? AbDebitCredit.Debit : AbDebitCredit.Credit;
        }

        /// <summary>
        /// A receipt from or payment to a party through a cash or bank ledger, settling the
        /// party's bills it names (no more than each bill has outstanding) and leaving the rest
        /// on account. The figures must agree: the total is the bills settled plus the amount on
        /// account, the net received is the total less discount and TDS plus interest, and the
        /// bank takes it less the bank charges of a receipt or plus those of a payment.
        /// SaveEtPartyPayment: the voucher head, party_id, cash_bank_gl_id, currency_code,
        /// conv_rate, total_fc, total_lc, cash_discount_fc, cash_discount_lc,
        /// bank_charges_fc, bank_charges_lc, delay_interest_fc, delay_interest_lc, tds_fc, tds_lc,
        /// on_account_fc, on_account_lc, net_receipt_fc, net_receipt_lc, net_bank_receipt_fc,
        /// net_bank_receipt_lc, total_receipt_fc, total_receipt_lc, fluctuation, cheque_no,
        /// bank_ref_id, bank_ref_date, salesman_id, agent_id, party_email, payment_status,
        /// tds_section_id, tds_gl_id, tds_rate, debit_credit, ledger_attribute1_id..5_id.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PartyPayment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPartyPayment info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : party payment");
            }
            if (info.location == null) info.location = new AbIIDValue();
            if (info.category == null) info.category = new AbIIDValue();
            // The party and the cash/bank ledger are both required, because the bill check, the
            // side and the header all read their ids.
            if (info.party == null || !AbValidateData.IsValidGUID(info.party.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Party cannot be left blank");
            }
            if (info.cash_bank == null || !AbValidateData.IsValidGUID(info.cash_bank.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Cash/Bank ledger cannot be left blank");
            }
            if (info.tds_info == null) info.tds_info = new AbITDSInfo();
            if (info.ledger_attribute_list == null) info.ledger_attribute_list = new List<AbIIDValue>();
            // The header reads ledger_attribute_list[0] to [4] directly, so the list must hold at
            // least five entries once it is filled with empty values.
            PadToFive(info.ledger_attribute_list, () => new AbIIDValue());
            // A rate of 0 is stored as 1 on the payment itself, so the header's conv_rate and
            // every derived local amount use the same rate.
            if (info.conversion_rate == 0) info.conversion_rate = 1;
            double conv = info.conversion_rate;
            // Only lines with a non-zero adjustment take part. Their sign is ignored below
            // (Math.Abs), so negative and positive adjustments both count as settled amounts.
            List<AbIPartyPaymentDetail> bills = (info.payment_detail ?? new List<AbIPartyPaymentDetail>()).Where(d => d != null && d.adjust_now != 0).ToList();

            // The figures of the form, worked back where the client left them out.
            double settled = bills.Sum(d => Math.Abs(d.adjust_now));
            // Example: bills settled 300 and 200, with no total given but 100 on account, give a
            // total of 600.
            if (info.total_fc == 0) info.total_fc = settled + info.on_account_fc;
            // The reverse case: with a total of 600 given, bills of 500 and no on-account amount,
            // the remaining 100 is put on account. A total below the bills is left for the check
            // below to reject.
            if (info.on_account_fc == 0 && info.total_fc > settled) info.on_account_fc = Math.Round(info.total_fc - settled, 2);
            if (Math.Round(settled + info.on_account_fc, 2) != Math.Round(info.total_fc, 2))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Bills adjusted " + Math.Round(settled, 2) + " and on account " + Math.Round(info.on_account_fc, 2) + " do not make the total " + Math.Round(info.total_fc, 2));
            }
            // The net uses the document-currency figures as they now stand, before any local
            // amounts are worked out.
            double net = info.total_fc - info.cash_discount_fc - info.tds_fc + info.delay_interest_fc;
            // The side is needed before the bank figure, because bank charges are added for one
            // side and taken off for the other.
            AbDebitCredit side = GetPartyPaymentSide(apiData, info);
            // Each of these three is filled only when the client sent 0. A nonzero figure from the
            // client is kept even if it differs from the one worked out here.
            if (info.net_receipt_fc == 0) info.net_receipt_fc = Math.Round(net, 2);
            if (info.net_bank_receipt_fc == 0) info.net_bank_receipt_fc = NetBankReceipt(info, side);
            if (info.total_receipt_fc == 0) info.total_receipt_fc = info.net_receipt_fc;
            // A local amount sent by the client is kept; only a zero is replaced with the document
            // amount times the rate, rounded to two places. Example: 975 at rate 1.2 gives
            // 1170.00.
            Func<double, double, double> lc = (fc, given) => given != 0 ? given : Math.Round(fc * conv, 2);
            info.total_lc = lc(info.total_fc, info.total_lc);
            info.cash_discount_lc = lc(info.cash_discount_fc, info.cash_discount_lc);
            info.bank_charges_lc = lc(info.bank_charges_fc, info.bank_charges_lc);
            info.delay_interest_lc = lc(info.delay_interest_fc, info.delay_interest_lc);
            info.tds_lc = lc(info.tds_fc, info.tds_lc);
            info.on_account_lc = lc(info.on_account_fc, info.on_account_lc);
            info.net_receipt_lc = lc(info.net_receipt_fc, info.net_receipt_lc);
            info.net_bank_receipt_lc = lc(info.net_bank_receipt_fc, info.net_bank_receipt_lc);
            info.total_receipt_lc = lc(info.total_receipt_fc, info.total_receipt_lc);
            // This check comes after the total has been derived, so a form with only bills or only
            // an on-account amount passes, but one with neither fails.
            if (info.total_fc <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Amount must be more than zero");
            }
            // With TDS on the payment, the TDS record takes the local TDS amount. If no gross
            // amount was given, it takes the local total as the gross.
            if (info.tds_fc != 0)
            {
                info.tds_info.tds_amount = info.tds_lc;
                if (info.tds_info.gross_amount == 0) info.tds_info.gross_amount = info.total_lc;
            }

            // A bill cannot be settled beyond what it still has outstanding.
            string error;
            // Each settled bill is checked against the database, one query per bill. Only lines
            // with a valid bill id are checked.
            foreach (AbIPartyPaymentDetail d in bills.Where(b => AbValidateData.IsValidGUID(b.bill_id)))
            {
                // The balance excludes this voucher's own rows (vid <> id), so an edited payment
                // is not limited by its own earlier settlement. Rows that are cancelled are left
                // out.
                DataSet ds = GetMiscParam(apiData, "select ifnull(sum(case when debit_credit = 0 then amount else -amount end), 0) as balance from et_bill_outstanding where company_id = @1 and party_id = @2 and bill_id = @3 and vid <> @4" + DataAccess.NotCancelled("et_bill_outstanding", "et_bill_outstanding"),
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.party.id),
                    new QueryParamML(ParamTypeML.Guid, d.bill_id), new QueryParamML(ParamTypeML.Guid, info.id));
                // A query error stops the save before anything is queued, instead of being read as
                // a zero balance.
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                double outstanding = Math.Abs(ABConvert.IsEmptyDataSet(ds) ? 0 : ABConvert.ToDouble(ds.Tables[0].Rows[0]["balance"]));
                // The adjustment is converted to local currency at the bill's own rate, or at the
                // payment's rate when the bill has none. Example: 250 at rate 2 is 500.
                double adjust_lc = Math.Abs(d.adjust_now) * (d.conv_rate == 0 ? conv : d.conv_rate);
                // Both sides are rounded to two places. With 500 outstanding, the 500 in the
                // example passes, while 251 at rate 2 (502) is rejected.
                if (Math.Round(adjust_lc, 2) > Math.Round(outstanding, 2))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Bill " + d.bill_no + " has only " + Math.Round(outstanding, 2) + " outstanding");
                }
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            // The local total, the party, the cash/bank ledger and the salesman go to the common
            // checks; the remark serves as the narration, and no attachments are passed.
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id, info.total_lc, ref info.location.id, "", info.category.id,
                info.party.id, "", info.cash_bank.id, ref info.currency_code, info.remark, info.common_property, ref approval_status, ref info.voucher_number, null, lstSetData,
                false, info.salesman == null ? "" : info.salesman.id, "");
            if (ret.ReturnCode != APIReturnCode.Success) return ret;

            // When editing, this payment's earlier bill rows are deleted before
            // SaveBillOutstanding queues the new ones, so changed settlements do not add up twice.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeletePartyPaymentReceiptBillOS, info.id, lstSetData);
            Func<AbIIDValue, string> id = v => v == null ? "" : v.id;
            List<QueryParamML> head = VoucherHeadParams(apiData, VType, info.id, info.location.id, info.category.id, info.voucher_number, info.vdate, info.remark, approval_status);
            // The payment's columns follow the shared header in SaveEtPartyPayment's order. The
            // side worked out above is stored as debit_credit, just before the five ledger
            // attributes.
            head.AddRange(new[] {
                new QueryParamML(ParamTypeML.Guid, info.party.id),
                new QueryParamML(ParamTypeML.Guid, info.cash_bank.id),
                new QueryParamML(ParamTypeML.String, info.currency_code, 10),
                new QueryParamML(ParamTypeML.Decimal, conv),
                new QueryParamML(ParamTypeML.Decimal, info.total_fc),
                new QueryParamML(ParamTypeML.Decimal, info.total_lc),
                new QueryParamML(ParamTypeML.Decimal, info.cash_discount_fc),
                new QueryParamML(ParamTypeML.Decimal, info.cash_discount_lc),
                new QueryParamML(ParamTypeML.Decimal, info.bank_charges_fc),
                new QueryParamML(ParamTypeML.Decimal, info.bank_charges_lc),
                new QueryParamML(ParamTypeML.Decimal, info.delay_interest_fc),
                new QueryParamML(ParamTypeML.Decimal, info.delay_interest_lc),
                new QueryParamML(ParamTypeML.Decimal, info.tds_fc),
                new QueryParamML(ParamTypeML.Decimal, info.tds_lc),
                new QueryParamML(ParamTypeML.Decimal, info.on_account_fc),
                new QueryParamML(ParamTypeML.Decimal, info.on_account_lc),
                new QueryParamML(ParamTypeML.Decimal, info.net_receipt_fc),
                new QueryParamML(ParamTypeML.Decimal, info.net_receipt_lc),
                new QueryParamML(ParamTypeML.Decimal, info.net_bank_receipt_fc),
                new QueryParamML(ParamTypeML.Decimal, info.net_bank_receipt_lc),
                new QueryParamML(ParamTypeML.Decimal, info.total_receipt_fc),
                new QueryParamML(ParamTypeML.Decimal, info.total_receipt_lc),
                new QueryParamML(ParamTypeML.Decimal, info.fluctuation),
                new QueryParamML(ParamTypeML.String, info.cheque_no, 50),
                new QueryParamML(ParamTypeML.Guid, id(info.bank_ref)),
                new QueryParamML(ParamTypeML.Date, info.bank_ref_date),
                new QueryParamML(ParamTypeML.Guid, id(info.salesman)),
                new QueryParamML(ParamTypeML.Guid, id(info.agent)),
                new QueryParamML(ParamTypeML.String, info.party_email, 200),
                new QueryParamML(ParamTypeML.Int, (int)info.payment_status),
                new QueryParamML(ParamTypeML.Guid, id(info.tds_info.section)),
                new QueryParamML(ParamTypeML.Guid, id(info.tds_info.ledger)),
                new QueryParamML(ParamTypeML.Decimal, info.tds_info.rate),
                new QueryParamML(ParamTypeML.Int, (int)side),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[0].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[2].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[4].id) });
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtPartyPayment, head.ToArray()));

            // The last argument is false here, unlike a Short_Excess journal. Bills come before
            // TDS and the posting, as in the journal.
            ret = SaveBillOutstanding(apiData, VType, info.id, is_new_mode, info, approval_status, lstSetData, false);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            ret = SaveTDSPosting(apiData, VType, info.id, is_new_mode, info, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            return PostAndCommitVoucher(apiData, VType, is_new_mode, info.id, info, approval_status, lstSetData);
        }

        #endregion

        #region Contra, expense journal, ITC reversal

        /// <summary>
        /// Money moved from one cash or bank ledger to another (a deposit, a withdrawal, a
        /// transfer). SaveEtTransferJournalVoucher: the voucher head, from_tender_id,
        /// to_tender_id, amount, tender_no, bank_ref_id, dated.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_TransferJournalVoucher(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbITransferJournalVoucher transfer_journal_voucher)
        {
            AbITransferJournalVoucher t = transfer_journal_voucher;
            if (t == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : transfer_journal_voucher");
            }
            if (t.location == null) t.location = new AbIIDValue();
            if (t.category == null) t.category = new AbIIDValue();
            // Both cash/bank ledgers must be given before anything else is checked.
            if (t.from_tender == null || !AbValidateData.IsValidGUID(t.from_tender.id) || t.to_tender == null || !AbValidateData.IsValidGUID(t.to_tender.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "From and To ledgers cannot be left blank");
            }
            // The two ids are compared as Guids, so the same ledger written in a different letter
            // case or format is still caught.
            if (ABConvert.ToGuid(t.from_tender.id) == ABConvert.ToGuid(t.to_tender.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "From and To ledgers cannot be the same");
            }
            if (t.amount <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Amount must be more than zero");
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            // A transfer carries no currency of its own. An empty code goes to the checks, which
            // may set it through ref, and it is not stored in the header.
            string currency_code = "";
            // The from ledger is passed as the cash/bank ledger of the checks; there is no party.
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, t, t.vdate, t.id, t.amount, ref t.location.id, "", t.category.id, "", "", t.from_tender.id,
                ref currency_code, t.narration, t.common_property, ref approval_status, ref t.voucher_number, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            List<QueryParamML> head = VoucherHeadParams(apiData, VType, t.id, t.location.id, t.category.id, t.voucher_number, t.vdate, t.narration, approval_status);
            // The transfer's six columns follow the shared header, in the order
            // SaveEtTransferJournalVoucher expects.
            head.AddRange(new[] {
                new QueryParamML(ParamTypeML.Guid, t.from_tender.id),
                new QueryParamML(ParamTypeML.Guid, t.to_tender.id),
                new QueryParamML(ParamTypeML.Decimal, t.amount),
                new QueryParamML(ParamTypeML.String, t.tender_no, 50),
                new QueryParamML(ParamTypeML.Guid, t.bank_ref == null ? "" : t.bank_ref.id),
                new QueryParamML(ParamTypeML.Date, t.dated) });
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtTransferJournalVoucher, head.ToArray()));
            return PostAndCommitVoucher(apiData, VType, is_new_mode, t.id, t, approval_status, lstSetData);
        }

        /// <summary>
        /// An expense bill booked through ledgers: the party's bill for the net amount (taxable
        /// plus tax, less TDS, rounded), its expense ledger lines and any items. The figures must
        /// agree: taxable plus tax and round off make the bill. SaveEtExpenseJournalVoucher: the
        /// voucher head, party_id, ref_no, ref_date, currency_code, conv_rate, taxable_fc,
        /// taxable_lc, tax_code_id, tax_amount_fc, tax_amount_lc, igst_amount, cgst_amount,
        /// sgst_amount, round_off_fc, round_off_lc, bill_amount_fc, bill_amount_lc,
        /// net_amount_fc, net_amount_lc, item_id, tds_gl_id, tds_section_id, tds_rate,
        /// tds_amount. SaveEtExpenseJournalVoucherDetail: the ledger line.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ExpenseJournalVoucher(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIExpenseJournalVoucher expense_journal_voucher)
        {
            AbIExpenseJournalVoucher e = expense_journal_voucher;
            if (e == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : expense_journal_voucher");
            }
            if (e.location == null) e.location = new AbIIDValue();
            if (e.category == null) e.category = new AbIIDValue();
            if (e.party == null || !AbValidateData.IsValidGUID(e.party.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Party cannot be left blank");
            }
            if (e.tds_info == null) e.tds_info = new AbITDSInfo();
            if (e.conversion_rate == 0) e.conversion_rate = 1;
            double conv = e.conversion_rate;
            // Only lines with a valid ledger id count here and are saved below; the others are
            // dropped.
            if (e.ledger_detail == null || !e.ledger_detail.Any(l => l != null && l.ledger != null && AbValidateData.IsValidGUID(l.ledger.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Expense ledger cannot be left blank");
            }
            // With no taxable amount given, it is taken from the lines: debits add and credits
            // subtract. Example: debit 1000 and credit 50 give 950. Lines without a ledger are
            // still summed here.
            if (e.taxable_fc == 0) e.taxable_fc = e.ledger_detail.Where(l => l != null).Sum(l => IsDebit(l.debit_credit) ? l.amount_fc : -l.amount_fc);
            // The tax is derived only from IGST, CGST and SGST; cess is not part of this sum.
            if (e.tax_amount_fc == 0) e.tax_amount_fc = e.igst_amount + e.cgst_amount + e.sgst_amount;
            // Example: taxable 1000, tax 180 and round off -0.40 give a bill of 1179.60. The check
            // that follows holds by construction when the bill was derived, and guards a bill the
            // client sent.
            if (e.bill_amount_fc == 0) e.bill_amount_fc = Math.Round(e.taxable_fc + e.tax_amount_fc + e.round_off_fc, 2);
            if (Math.Round(e.taxable_fc + e.tax_amount_fc + e.round_off_fc, 2) != Math.Round(e.bill_amount_fc, 2))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Taxable, tax and round off do not make the bill amount " + Math.Round(e.bill_amount_fc, 2));
            }
            // The net amount is always recomputed, replacing any value from the client. TDS is
            // divided by the rate to bring it to document currency. Example: bill 1180, TDS 20,
            // rate 1 give a net of 1160.
            e.net_amount_fc = Math.Round(e.bill_amount_fc - e.tds_info.tds_amount / conv, 2);
            // Unlike the party payment, all local figures here are recomputed from the document
            // figures and the rate, even when the client sent them.
            e.taxable_lc = Math.Round(e.taxable_fc * conv, 2);
            e.tax_amount_lc = Math.Round(e.tax_amount_fc * conv, 2);
            e.round_off_lc = Math.Round(e.round_off_fc * conv, 2);
            e.bill_amount_lc = Math.Round(e.bill_amount_fc * conv, 2);
            e.net_amount_lc = Math.Round(e.net_amount_fc * conv, 2);

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, e, e.vdate, e.id, e.bill_amount_lc, ref e.location.id, "", e.category.id, e.party.id, "", "",
                ref e.currency_code, e.narration, e.common_property, ref approval_status, ref e.voucher_number, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The supplier's reference number is checked for duplicates only after the common
            // checks, which may have changed the location id used here.
            ret = IsReferenceNoDuplicate(apiData, VType, e.ref_no, e.vdate, e.location.id, e.party.id, e.id);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;

            // When editing, the old expense lines are deleted before the new ones are queued; the
            // bill's rows are handled the same way further down.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtExpenseJournalVoucherDetail, e.id, lstSetData);
            Func<AbIIDValue, string> id = v => v == null ? "" : v.id;
            List<QueryParamML> head = VoucherHeadParams(apiData, VType, e.id, e.location.id, e.category.id, e.voucher_number, e.vdate, e.narration, approval_status);
            // The expense voucher's columns follow the shared header in
            // SaveEtExpenseJournalVoucher's order, ending with the TDS ledger, section, rate and
            // amount.
            head.AddRange(new[] {
                new QueryParamML(ParamTypeML.Guid, e.party.id),
                new QueryParamML(ParamTypeML.String, e.ref_no, 50),
                new QueryParamML(ParamTypeML.Date, e.ref_date),
                new QueryParamML(ParamTypeML.String, e.currency_code, 10),
                new QueryParamML(ParamTypeML.Decimal, conv),
                new QueryParamML(ParamTypeML.Decimal, e.taxable_fc),
                new QueryParamML(ParamTypeML.Decimal, e.taxable_lc),
                new QueryParamML(ParamTypeML.Guid, id(e.tax_code)),
                new QueryParamML(ParamTypeML.Decimal, e.tax_amount_fc),
                new QueryParamML(ParamTypeML.Decimal, e.tax_amount_lc),
                new QueryParamML(ParamTypeML.Decimal, e.igst_amount),
                new QueryParamML(ParamTypeML.Decimal, e.cgst_amount),
                new QueryParamML(ParamTypeML.Decimal, e.sgst_amount),
                new QueryParamML(ParamTypeML.Decimal, e.round_off_fc),
                new QueryParamML(ParamTypeML.Decimal, e.round_off_lc),
                new QueryParamML(ParamTypeML.Decimal, e.bill_amount_fc),
                new QueryParamML(ParamTypeML.Decimal, e.bill_amount_lc),
                new QueryParamML(ParamTypeML.Decimal, e.net_amount_fc),
                new QueryParamML(ParamTypeML.Decimal, e.net_amount_lc),
                new QueryParamML(ParamTypeML.Guid, id(e.item)),
                new QueryParamML(ParamTypeML.Guid, id(e.tds_info.ledger)),
                new QueryParamML(ParamTypeML.Guid, id(e.tds_info.section)),
                new QueryParamML(ParamTypeML.Decimal, e.tds_info.rate),
                new QueryParamML(ParamTypeML.Decimal, e.tds_info.tds_amount) });
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtExpenseJournalVoucher, head.ToArray()));
            int sr_no = 1;
            foreach (AbLedgerDetail ld in e.ledger_detail.Where(l => l != null && l.ledger != null && AbValidateData.IsValidGUID(l.ledger.id)))
            {
                // A missing local amount is worked out at the voucher's rate, not the line's own
                // rate. LedgerDetailParams then stores the line's rate, or 1 when it is 0.
                if (ld.amount_lc == 0) ld.amount_lc = Math.Round(ld.amount_fc * conv, 2);
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtExpenseJournalVoucherDetail, LedgerDetailParams(apiData, VType, e.id, e.location.id, sr_no++, ld)));
            }

            // The party's bill: the net amount, on the vendor's side.
            AbIBillOutstanding bill = new AbIBillOutstanding();
            // The voucher is its own bill: its id serves as both voucher and bill id. Its number
            // is the supplier's reference, or the voucher number when the reference is blank, and
            // all three dates are the voucher date.
            bill.vid = bill.bill_id = e.id;
            bill.vno = bill.bill_no = string.IsNullOrWhiteSpace(e.ref_no) ? e.voucher_number.vno : e.ref_no;
            bill.vdate = bill.bill_date = bill.due_date = e.vdate;
            bill.detail_id = Guid.Empty.ToString();
            bill.location_id = e.location.id;
            bill.party_id = e.party.id;
            bill.sub_party_id = "";
            bill.outstanding_type = AbBillOutstandingType.BillOutstanding;
            bill.remark = e.narration;
            // The bill is the net amount after TDS, on the Credit side at the voucher's rate. In
            // the example above, the party is owed 1160.
            bill.SetAmount(e.net_amount_fc, conv, AbDebitCredit.Credit);
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtBillOutstanding, e.id, lstSetData);
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtBillOutstanding, BillOutstandingParams(apiData, VType, bill, e.currency_code, approval_status)));
            ret = SaveTDSPosting(apiData, VType, e.id, is_new_mode, e, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            return PostAndCommitVoucher(apiData, VType, is_new_mode, e.id, e, approval_status, lstSetData);
        }

        /// <summary>
        /// Input tax credit taken back (GSTR-3B table 4B): the credit of each tax reversed into
        /// the ledger debited, with interest where it is due. At least one tax must be reversed.
        /// SaveEtGSTITCReversalVoucher: id, updated_at, enterprise_id, company_id, branch_id,
        /// vtype, prefix, num, suffix, vno, vdate, reversal_reason, input_igst, input_cgst,
        /// input_sgst, input_cess, debit_ledger_id, int_expense_debit_gl_id,
        /// int_expense_debit_amount, int_payable_credit_gl_id, int_payable_credit_amount,
        /// remarks, approval_status.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_GSTITCReverse(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIGSTITCReverseVoucher voucher)
        {
            if (voucher == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher");
            }
            if (voucher.location == null) voucher.location = new AbIIDValue();
            // The four taxes are added up to test that something is reversed. This total is also
            // the amount given to the common checks.
            double total = voucher.input_igst + voucher.input_cgst + voucher.input_sgst + voucher.input_cess;
            if (total <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Tax to reverse must be more than zero");
            }
            if (voucher.debit_ledger == null || !AbValidateData.IsValidGUID(voucher.debit_ledger.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Debit ledger cannot be left blank");
            }
            // Interest is booked as a pair, expense debited and payable credited, so the two
            // amounts must be equal. Both zero means no interest.
            if (voucher.int_expense_debit_amount != voucher.int_payable_credit_amount)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Interest expense and interest payable must be the same amount");
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            string currency_code = "";
            // A reversal is edited by its id; a new one sent without an id is given one.
            if (is_new_mode && !AbValidateData.IsValidGUID(voucher.id)) voucher.id = Guid.NewGuid().ToString();
            string vid = voucher.id;
            // There is no category or party; the debit ledger is passed as the cash/bank ledger of
            // the checks, and Remarks as the narration.
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, voucher, voucher.vdate, vid, total, ref voucher.location.id, "", "", "", "", voucher.debit_ledger.id,
                ref currency_code, voucher.Remarks, voucher.common_property, ref approval_status, ref voucher.voucher_number, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            Func<AbIIDValue, string> id = v => v == null ? "" : v.id;
            // This voucher does not use VoucherHeadParams. Its own order has no category, the
            // reversal fields sit after vdate, and approval_status comes last.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtGSTITCReversalVoucher,
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, voucher.location.id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.String, voucher.voucher_number.prefix, 20),
                new QueryParamML(ParamTypeML.Int, voucher.voucher_number.num),
                new QueryParamML(ParamTypeML.String, voucher.voucher_number.suffix, 20),
                new QueryParamML(ParamTypeML.String, voucher.voucher_number.vno, 50),
                new QueryParamML(ParamTypeML.Date, voucher.vdate),
                new QueryParamML(ParamTypeML.Int, voucher.reversal_reason.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal, voucher.input_igst),
                new QueryParamML(ParamTypeML.Decimal, voucher.input_cgst),
                new QueryParamML(ParamTypeML.Decimal, voucher.input_sgst),
                new QueryParamML(ParamTypeML.Decimal, voucher.input_cess),
                new QueryParamML(ParamTypeML.Guid, voucher.debit_ledger.id),
                new QueryParamML(ParamTypeML.Guid, id(voucher.int_expense_debit_gl)),
                new QueryParamML(ParamTypeML.Decimal, voucher.int_expense_debit_amount),
                new QueryParamML(ParamTypeML.Guid, id(voucher.int_payable_credit_gl)),
                new QueryParamML(ParamTypeML.Decimal, voucher.int_payable_credit_amount),
                new QueryParamML(ParamTypeML.String, voucher.Remarks, 500),
                new QueryParamML(ParamTypeML.Int, (int)approval_status)));
            return PostAndCommitVoucher(apiData, VType, is_new_mode, vid, voucher, approval_status, lstSetData);
        }

        #endregion
    }
}
