/*
 * Records ad hoc settlement of a party's open debit bills against its credit bills.
 * AdhocConvertToShortExcess posts the chosen amounts as an approved journal voucher on the party's
 * control ledger. Any foreign-currency difference between the two sides goes to the company's
 * short/excess default ledger, and the method then writes one bill-outstanding row per bill,
 * tagged with that voucher. SaveAdhocAdjustment posts no journal; it pairs debit bills against
 * credit bills greedily and writes the resulting bill-versus-payment rows. Both methods validate
 * input, resolve the request context, reject expired subscriptions, default the currency and read
 * the party's sub-party flag before passing their rows to DataAccess.SetData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using System.Reflection;

using ABGeneral;

// Related to : Adhoc Adjustment

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Turns the adjust_now amounts of the given bills into a short/excess journal plus
        /// matching outstanding rows. Needs a non-null info with non-null bill lists and a valid
        /// party GUID. The journal is saved first, and the outstanding rows are written only if
        /// that save returns APIReturnCode.None.
        /// </summary>
        public ABServiceRetObject AdhocConvertToShortExcess(ABAdhocAdjustment info)
        {
            // Default result; it is handed to GetExtendedData and returned from the next block
            // when no extended data comes back, so it holds Ex_Error unless that call altered it.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Ex_Error, "Error");

            // Validations
            #region Validation
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info");
            }
            // Only a null list is rejected, not an empty one; if both lists are empty, no journal
            // line is built and the call ends later with "No row to save".
            if (info.debit_bills == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.debit_bills");
            }
            if (info.credit_bills == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.credit_bills");
            }
            // party_id must be a well-formed GUID because it goes into the party query and onto
            // every bill line of the journal and every outstanding row.
            if (!AbValidateData.IsValidGUID(info.party_id))
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.party_id");
            }
            #endregion Validation

            // Main Process

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                {
                    return ret;
                }

                // Expired subscriptions are refused before anything is read or written.
                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.E_SubscriptionExpired, "SubscriptionExpired");
                }                
                // A blank currency code falls back to the company's base currency and is stored
                // back into info. That code is then written on every journal line and every
                // outstanding row.
                if (string.IsNullOrWhiteSpace(info.currency_code))
                {
                    info.currency_code = ServerStatic.GetCompanyGeneralSetup(extended_data).base_currency_code;
                }

                // Cehck if party is subparty and add it in detail
                string errmsg = "";
                // Reads the party record for two values: under_ledger_id, the control ledger that
                // receives every bill line of the journal, and is_subparty, used when the
                // outstanding rows are written.
                DataSet partyset = FABDataService.GetMisc(extended_data, "select under_ledger_id, id, under_party_id, is_subparty  " +
                    " from mst_party " +
                    " where enterprise_id = '" + extended_data.enterprise_id + "' " +
                    " and company_id = '" + extended_data.company_id + "' " +
                    " and id = '" + info.party_id + "'", DatabaseType.Online, out errmsg, true);
                // A missing party row stops the call here, before any journal is built.
                if (AbValidateData.IsNotValidDataSet(partyset))
                {
                    return new ABServiceRetObject(APIReturnCode.Ex_Error, "Invalid party_id");
                }
                // Only the first returned row is used; the query filters by the single party id.
                DataRow dr = partyset.Tables[0].Rows[0];
                string controlLedgerId = ABConvert.ToString(dr["under_ledger_id"]);



                // get Voucher Location --- from any detail location
                string vlocationid = "";
                // The voucher location is the first debit bill's location, because the loop breaks
                // after one item. The first credit bill's location is used only when there are no
                // debit bills or the first one has an empty-string location.
                foreach (AbIPartyPaymentDetail it in info.debit_bills)
                {
                    if (vlocationid == "")
                    {
                        vlocationid = it.bill_location_id;
                        break;
                    }
                }
                if (vlocationid == "")
                {
                    foreach (AbIPartyPaymentDetail it in info.credit_bills)
                    {
                        if (vlocationid == "")
                        {
                            vlocationid = it.bill_location_id;
                            break;
                        }
                    }
                }

                /////////////////////////// Now Save the Journal
                AbIJournalVoucher vr = new AbIJournalVoucher();
                // The voucher id is generated here rather than by the save, so the outstanding
                // rows below can carry it as vid.
                vr.id = System.Guid.NewGuid().ToString();
                vr.location.id = vlocationid;
                vr.category.id = ""; 

                vr.narration = "Auto JV From Adhoc Adjustment for Short/Excess";
                vr.sub_type = TransactionSubType.Short_Excess;

                // The voucher date is the server's current time, and the same value is copied to
                // every outstanding row as vdate.
                vr.vdate = ABConvert.ToDateTimeString(DateTime.Now);

                // The voucher is created with Approved and Open status; the outstanding rows below
                // are also saved as Approved.
                vr.common_property.approval_status = AbApprovalStatus.Approved;
                vr.common_property.document_status = AbDocumentStatus.Open;
                vr.category.id = "NotApplicable";
                // Starts as a new numbering object; its vno is read after the save and stamped on
                // each outstanding row.
                vr.voucher_number = new AbIVoucherNumbering();

                // Party Ledger
                double total_fc = 0;
                double dtotal_lc = 0;
                // Each debit bill with a nonzero adjust_now becomes a debit line on the party's
                // control ledger. The local amount is adjust_now times the bill's own conv_rate,
                // e.g. 100 at rate 80 gives 8000. The foreign and local sums feed the balancing
                // step.
                foreach (AbIPartyPaymentDetail it in info.debit_bills)
                {
                    if (it.adjust_now != 0)
                    {
                        AbLedgerDetail vrdt = new AbLedgerDetail();
                        vrdt.id = System.Guid.NewGuid().ToString();
                        vrdt.ledger.id = controlLedgerId;                        
                        vrdt.party.id = info.party_id;
                        vrdt.amount_fc = it.adjust_now;
                        vrdt.amount_lc = it.adjust_now * it.conv_rate;
                        vrdt.conversion_rate = it.conv_rate;
                        vrdt.currency_code = info.currency_code;
                        vrdt.debit_credit = AbDebitCredit.Debit;
                        vrdt.remark = "Auto JV From Adhoc Adjustment for Short/Excess";                        
                        vr.ledger_detail.Add(vrdt);
                        total_fc += vrdt.amount_fc;
                        dtotal_lc += vrdt.amount_lc;
                    }
                }

                // Counter Ledger
                double total_fc2 = 0;
                double dtotal_lc2 = 0;
                // Credit bills post the same way on the same control ledger and party, but on the
                // credit side and into their own totals.
                foreach (AbIPartyPaymentDetail it in info.credit_bills)
                {
                    if (it.adjust_now != 0)
                    {
                        AbLedgerDetail vrdt = new AbLedgerDetail();
                        vrdt.id = System.Guid.NewGuid().ToString();                        
                        vrdt.ledger.id = controlLedgerId;                        
                        vrdt.party.id = info.party_id;
                        vrdt.amount_fc = it.adjust_now;
                        vrdt.amount_lc = it.adjust_now * it.conv_rate;
                        vrdt.conversion_rate = it.conv_rate;
                        vrdt.currency_code = info.currency_code;
                        vrdt.debit_credit = AbDebitCredit.Credit;
                        vrdt.remark = "Auto JV From Adhoc Adjustment for Short/Excess";                        
                        vr.ledger_detail.Add(vrdt);                        
                        total_fc2 += vrdt.amount_fc;
                        dtotal_lc2 += vrdt.amount_lc;
                    }
                }

                // Add Etra row for Difference
                if (total_fc != total_fc2)
                {
                    // When the foreign totals differ, one balancing line goes to the short/excess
                    // default ledger. Example: debits of 100 fc / 8000 lc against credits of 90 fc
                    // / 7290 lc give a line of 10 fc and 710 lc at rate 71. It is placed on the
                    // credit side because debits are larger, so each side totals 100 fc and 8000
                    // lc.
                    string discountLedger = ServerStatic.GetCompanyFinanceSetup(extended_data).GetDefaultLedger(ABDefaultLedger.ShortExcess).id;
                    // A missing default ledger ends the call here, before anything has been saved.
                    if (ABConvert.ToGuid(discountLedger) == System.Guid.Empty)
                    {
                        return new ABServiceRetObject(APIReturnCode.Ex_Error, "Default Discount GL is not Set");
                    }
                    AbLedgerDetail vrdt = new AbLedgerDetail();                    
                    vrdt.id = System.Guid.NewGuid().ToString();
                    vrdt.ledger.id = discountLedger;
                    // The foreign totals differ in this branch, so amount_fc is nonzero and the
                    // rate division below has a nonzero divisor. Unlike the bill lines, this line
                    // has no party set.
                    vrdt.amount_fc = Math.Abs(total_fc - total_fc2);
                    vrdt.amount_lc = Math.Abs(dtotal_lc - dtotal_lc2);
                    vrdt.conversion_rate = vrdt.amount_lc / vrdt.amount_fc;
                    vrdt.currency_code = info.currency_code;
                    vrdt.debit_credit = total_fc > total_fc2 ? AbDebitCredit.Credit : AbDebitCredit.Debit; // Opposite Side
                    vrdt.remark = "Auto JV From Adhoc Adjustment for Short/Excess - Discount GL";                    
                    vr.ledger_detail.Add(vrdt);
                }

                // The count can be zero only when every bill has adjust_now of zero or there are
                // no bills.
                if (vr.ledger_detail.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Ex_Error, "No row to save");                    
                }

                // Saves the voucher under the journal voucher menu. Any result other than None is
                // returned to the caller as-is, and no outstanding rows are written.
                ret = FABDataService.SaveUpdate_JournalVoucher(extended_data, AbMenuMaster.JournalVoucher, true, vr);

                if(ret.ReturnCode != APIReturnCode.None)
                {
                    return ret;
                }

                // Post nto Penidng Bill Table
                List<AbIBillOutstanding> outstanding_list = new List<AbIBillOutstanding>();
                // Every bill produces one outstanding row linked to the saved voucher through vid
                // and vno. This includes bills with adjust_now of zero, which got no journal line.
                List<SetDataInfo> dbaList2 = new List<SetDataInfo>();
                foreach (AbIPartyPaymentDetail it in info.debit_bills)
                {
                    // Party
                    AbIBillOutstanding item = new AbIBillOutstanding();
                    item.bill_id = it.bill_id;
                    // The bill date is parsed and re-emitted in the standard date-time string
                    // form.
                    item.bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(it.bill_date));
                    item.bill_no = it.bill_no;
                    item.location_id = it.bill_location_id;
                    item.salesman_id = it.salesman_id;
                    item.due_date = it.due_date;
                    item.amount_fc = it.adjust_now;
                    item.amount_lc = it.adjust_now * it.conv_rate;
                    item.conversion_rate = it.conv_rate;
                    item.cash_discount = 0;
                    // The row's side is the bill's own debit_credit passed through
                    // ReverseDebitCredit; it is saved below as an integer.
                    item.debit_credit = ABConvertBusiness.ReverseDebitCredit((AbDebitCredit)it.debit_credit);
                    // detail_id is the empty GUID, so these rows point at the voucher as a whole,
                    // not at a particular journal line.
                    item.detail_id = (Guid.Empty).ToString();
                    item.fluctuation = 0;
                    item.outstanding_type = AbBillOutstandingType.BillOutstanding;
                    item.remark = "";
                    item.vdate = vr.vdate;
                    item.vid = vr.id;
                    item.vno = vr.voucher_number.vno;
                    item.party_id = info.party_id;
                    item.sub_party_id = it.sub_party_id;
                    outstanding_list.Add(item);
                }
                // Credit bills are mapped field for field in the same way as debit bills.
                foreach (AbIPartyPaymentDetail it in info.credit_bills)
                {
                    AbIBillOutstanding item = new AbIBillOutstanding();
                    item.bill_id = it.bill_id;
                    item.bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(it.bill_date));
                    item.bill_no = it.bill_no;
                    item.location_id = it.bill_location_id;
                    item.salesman_id = it.salesman_id;
                    item.due_date = it.due_date;
                    item.amount_fc = it.adjust_now;
                    item.amount_lc = it.adjust_now * it.conv_rate;
                    item.conversion_rate = it.conv_rate;
                    item.cash_discount = 0;
                    item.debit_credit = ABConvertBusiness.ReverseDebitCredit((AbDebitCredit)it.debit_credit);
                    item.detail_id = (Guid.Empty).ToString();
                    item.fluctuation = 0;
                    item.outstanding_type = AbBillOutstandingType.BillOutstanding;
                    item.remark = "";
                    item.vdate = vr.vdate;
                    item.vid = vr.id;
                    item.vno = vr.voucher_number.vno;
                    item.party_id = info.party_id;
                    item.sub_party_id = it.sub_party_id;
                    outstanding_list.Add(item);
                }
                // Save Outstanding List
                foreach (AbIBillOutstanding item in outstanding_list)
                {
                    // A due date that parses to ABConvert.DBMinimumDate is treated as unset and
                    // replaced by the bill date.
                    string due_date = item.due_date;
                    if (ABConvert.ToDateTimeFromString(due_date) == ABConvert.DBMinimumDate)
                    {
                        due_date = item.bill_date;
                    }
                    string sub_party_id = item.sub_party_id;
                    // When a row has no sub-party and the adjusted party itself has is_subparty =
                    // 1, the party's own id is written as the sub-party.
                    if (ABConvert.ToGuid(sub_party_id) == Guid.Empty && ABConvert.ToInt32(dr["is_subparty"]) == 1)
                    {
                        sub_party_id = info.party_id;
                    }
                    // Parameters for each row, in order: a new row id, the current time,
                    // enterprise and company, the voucher fields, the AdhocAdjustment menu code,
                    // then party, bill, side, amounts, currency, rate, status fields, salesman and
                    // the resolved due date. The remark is passed with a length of 250.
                    dbaList2.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtBillOutstanding,
                                                                     new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, System.Guid.NewGuid().ToString())
                                                                     ,new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                                                                     , new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, extended_data.company_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.vid)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.detail_id)
                                                                    , new QueryParamML(ParamTypeML.String, item.vno)
                                                                    , new QueryParamML(ParamTypeML.Date, item.vdate)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)(AbMenuMaster.AdhocAdjustment))
                                                                    , new QueryParamML(ParamTypeML.Guid, item.location_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.party_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, sub_party_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.bill_id)
                                                                    , new QueryParamML(ParamTypeML.String, item.bill_no)
                                                                    , new QueryParamML(ParamTypeML.Date, item.bill_date)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)item.debit_credit)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.amount_lc)
                                                                    , new QueryParamML(ParamTypeML.String, info.currency_code)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.conversion_rate)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.amount_fc)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.cash_discount)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)item.outstanding_type)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.fluctuation)
                                                                    , new QueryParamML(ParamTypeML.String, item.remark, 250)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)(AbApprovalStatus.Approved))
                                                                    ,new QueryParamML(ParamTypeML.Int, 0)
                                                                    ,new QueryParamML (ParamTypeML.Guid, item.salesman_id)
                                                                    ,new QueryParamML (ParamTypeML.Date, due_date)
                                        }));
                }
                // All outstanding rows go to DataAccess.SetData in one call, and a non-None result
                // is returned to the caller.
                ret = DataAccess.SetData(extended_data, dbaList2);
                if (ret.ReturnCode != APIReturnCode.None)
                {
                    return ret;
                }

                return new ABServiceRetObject(APIReturnCode.None, "");
            }
            catch (Exception ex)
            {
                // Any exception is logged with the current method and returned as Ex_Error, with
                // the method name and the exception message.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Ex_Error, "API: AdhocConvertToShortExcess " + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Settles debit bills against credit bills without a journal. Amounts are rounded and
        /// checked, then paired greedily; each pair yields two bill-versus-payment postings, and
        /// all postings are saved in one call. The adjust_now values of the passed-in bills are
        /// rounded in place and then consumed by the pairing.
        /// </summary>
        public ABServiceRetObject SaveAdhocAdjustment(ABAdhocAdjustment info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Ex_Error, "Error");

            // Validations
            #region Validation
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info");
            }
            if (info.debit_bills == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.debit_bills");
            }
            if (info.credit_bills == null)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.credit_bills");
            }
            if (!AbValidateData.IsValidGUID(info.party_id))
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : info.party_id");
            }

            // Rounding to 3 decimals happens before the limit check, so both the check and the
            // pairing work on the rounded values.
            foreach (AbIPartyPaymentDetail it in info.debit_bills)
            {
                it.adjust_now = Math.Round(it.adjust_now, 3);
            }
            foreach (AbIPartyPaymentDetail it in info.credit_bills)
            {
                it.adjust_now = Math.Round(it.adjust_now, 3);
            }
            // Check Amount
            foreach (AbIPartyPaymentDetail it in info.debit_bills)
            {
                // Any bill whose rounded adjust_now exceeds its outstanding_amount_fc rejects the
                // whole request. The message names the bill number and the side.
                if (it.adjust_now > it.outstanding_amount_fc)
                {
                    return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input Debit side For Bill " + it.bill_no + ":  Adjust now cannot be greater than outstanding amount");
                }
            }
            foreach (AbIPartyPaymentDetail it in info.credit_bills)
            {
                if (it.adjust_now > it.outstanding_amount_fc)
                {
                    return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input Credit side For Bill " + it.bill_no + ":  Adjust now cannot be greater than outstanding amount");
                }
            }
            #endregion Validation

            // Main Process
            List<AbIBillOutstanding> outstanding_list = new List<AbIBillOutstanding>();
            List<SetDataInfo> dbaList = new List<SetDataInfo>();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.E_SubscriptionExpired, "SubscriptionExpired");
                }                
                if (string.IsNullOrWhiteSpace(info.currency_code))
                {
                    info.currency_code = ServerStatic.GetCompanyGeneralSetup(extended_data).base_currency_code;
                }

                // Process
                info.fluctuation = 0;

                // Greedy pairing: each debit bill walks the credit bills in order, skipping those
                // already used up, and each pair settles the smaller remaining amount. Example:
                // debits A 100 and B 50 against credits C 120 and D 30 give A–C 100, then B–C 20,
                // then B–D 30, leaving every amount at zero.
                foreach (AbIPartyPaymentDetail it1 in info.debit_bills)
                {
                    foreach (AbIPartyPaymentDetail it2 in info.credit_bills)
                    {
                        if (it2.adjust_now != 0)
                        {
                            // The smaller of the two remaining amounts; on a tie the credit bill's
                            // amount is taken, which is the same value.
                            double adjusted_fc = it1.adjust_now >= it2.adjust_now ? it2.adjust_now : it1.adjust_now;
                            double convRate = 1;

                            // Conversion Rate for neutralise party to adjst
                            if ((it1.is_bill && it2.is_bill) || (!it1.is_bill && !it2.is_bill))
                            {
                                // When both entries are bills or neither is, the rate of the entry
                                // with the smaller remaining amount is used, and the credit
                                // entry's rate on a tie.
                                convRate = it1.adjust_now >= it2.adjust_now ? it2.conv_rate : it1.conv_rate;
                            }
                            else if (it1.is_bill)
                            {
                                // When exactly one entry is a bill, that bill's rate is used: here
                                // the debit entry's, in the else branch the credit entry's.
                                convRate = it1.conv_rate;
                            }
                            else
                            {
                                convRate = it2.conv_rate;
                            }

                            // Two postings per pair, one from each bill's side with the other bill
                            // as counterpart. Both use the same settled amount and rate, and each
                            // carries its own bill's party and sub-party ids.
                            outstanding_list.Add(FABDataService.GetBillVsPaymentPosting(it1, it2, adjusted_fc, convRate, it1.party_id, it1.sub_party_id));
                            outstanding_list.Add(FABDataService.GetBillVsPaymentPosting(it2, it1, adjusted_fc, convRate, it2.party_id, it2.sub_party_id));

                            // Both remaining amounts drop by the settled amount, so a credit bill
                            // partly used by one debit bill offers only its remainder to the next.
                            it1.adjust_now = it1.adjust_now - adjusted_fc;
                            it2.adjust_now = it2.adjust_now - adjusted_fc;

                            // The inner loop stops once the debit bill's remaining amount equals
                            // exactly zero.
                            if (it1.adjust_now == 0)
                            {
                                break;
                            }
                        }
                    }
                }

                // Check if party is subparty and add it in detail
                string errmsg = "";
                // The party is looked up only after pairing. A missing party returns Ex_Error
                // before anything is saved; otherwise its is_subparty flag drives the sub-party
                // fallback below.
                DataSet dset = FABDataService.GetMisc(extended_data, "select id, under_party_id, is_subparty  " +
                    " from mst_party " +
                    " where enterprise_id = '" + extended_data.enterprise_id + "' " +
                    " and company_id = '" + extended_data.company_id + "' " +
                    " and id = '" + info.party_id + "'", DatabaseType.Online, out errmsg, true);
                if (AbValidateData.IsNotValidDataSet(dset))
                {
                    return new ABServiceRetObject(APIReturnCode.Ex_Error, "Invalid party_id");
                }
                DataRow dr = dset.Tables[0].Rows[0];

                // Save Outstanding List
                foreach (AbIBillOutstanding item in outstanding_list)
                {
                    string due_date = item.due_date;
                    // Same defaults as in AdhocConvertToShortExcess: a minimum due date becomes
                    // the bill date, and an empty sub-party becomes the party id when the party is
                    // itself a sub-party.
                    if (ABConvert.ToDateTimeFromString(due_date) == ABConvert.DBMinimumDate)
                    {
                        due_date = item.bill_date;
                    }
                    string sub_party_id = item.sub_party_id;
                    if (ABConvert.ToGuid(sub_party_id) == Guid.Empty && ABConvert.ToInt32(dr["is_subparty"]) == 1)
                    {
                        sub_party_id = info.party_id;
                    }
                    // Same parameter layout as in AdhocConvertToShortExcess, but vid, detail_id,
                    // vno, vdate, side and amounts come from the postings built by
                    // GetBillVsPaymentPosting.
                    dbaList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtBillOutstanding,
                                                                     new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, System.Guid.NewGuid().ToString())
                                                                     ,new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                                                                     , new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, extended_data.company_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.vid)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.detail_id)
                                                                    , new QueryParamML(ParamTypeML.String, item.vno)
                                                                    , new QueryParamML(ParamTypeML.Date, item.vdate)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)(AbMenuMaster.AdhocAdjustment))
                                                                    , new QueryParamML(ParamTypeML.Guid, item.location_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.party_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, sub_party_id)
                                                                    , new QueryParamML(ParamTypeML.Guid, item.bill_id)
                                                                    , new QueryParamML(ParamTypeML.String, item.bill_no)
                                                                    , new QueryParamML(ParamTypeML.Date, item.bill_date)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)item.debit_credit)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.amount_lc)
                                                                    , new QueryParamML(ParamTypeML.String, info.currency_code)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.conversion_rate)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.amount_fc)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.cash_discount)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)item.outstanding_type)
                                                                    , new QueryParamML(ParamTypeML.Decimal, item.fluctuation)
                                                                    , new QueryParamML(ParamTypeML.String, item.remark, 250)
                                                                    , new QueryParamML(ParamTypeML.Int, (int)(AbApprovalStatus.Approved))
                                                                    ,new QueryParamML(ParamTypeML.Int, 0)
                                                                    ,new QueryParamML (ParamTypeML.Guid, item.salesman_id)
                                                                    ,new QueryParamML (ParamTypeML.Date, due_date)
                                        }));
                }
                // The SetData result is returned directly, so its code and message reach the
                // caller unchanged.
                return DataAccess.SetData(extended_data, dbaList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Ex_Error, "API: SaveAdhocAdjustment " + Environment.NewLine + ex.Message.ToString());
            }
        }       
    }
}
