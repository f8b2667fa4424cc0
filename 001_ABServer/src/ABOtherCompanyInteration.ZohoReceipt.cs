/*
 * Imports one payment from Zoho as a local party payment voucher. It fetches the payment's JSON
 * with a GET request and maps its fields into an AbIPartyPayment. The customer, cash/bank ledger
 * and each settled invoice are turned into local ids through GetID. The voucher is saved through
 * FABDataService, and the outcome is recorded either as an id mapping or as an error entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ABGeneral;


namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {

        internal partial class Zoho
        {
            private ABServiceRetObject PostReceipt(APIExtendedData apiData, string zoho_payment_id)
            {
                // The URL template carries a [payment_id] placeholder that is filled with the Zoho
                // payment id before the request is sent.
                string url = this.getUrl(urlType.GetPaymentDetail);
                url = url.Replace("[payment_id]", ABConvert.ToString(zoho_payment_id));

                string result = this.postData(url, "", requestType.Get);

                dynamic l_receipt = ABConvert.JsonToDynamicObject(result);
                // A missing body or a missing payment node stops the import, and the raw response
                // is returned as the error message.
                if ((l_receipt == null) || (l_receipt.payment == null))
                    return new ABServiceRetObject(APIReturnCode.ServerSideError, result);

                dynamic l_ref = l_receipt.payment;

                AbMenuMaster l_menu = AbMenuMaster.Party_Payment;

                // A valid GUID from this lookup is reused as the voucher id; otherwise a new GUID
                // is generated. The isEdit flag passed to the save call is chosen by the same
                // test.
                string id = GetID(apiData, l_menu, zoho_payment_id, "", false, "");

                Boolean isEdit = true;

                if (AbValidateData.IsValidGUID(id))
                    isEdit = false;
                else
                    id = Guid.NewGuid().ToString();

                AbIPartyPayment l_myRef = new AbIPartyPayment();
                l_myRef.id = id;
                l_myRef.location.id = "";

                l_myRef.voucher_number.vno = ABConvert.ToString(l_ref.payment_number);
                l_myRef.vdate = this.ToDate(l_ref.date);

                // The customer must resolve to a local GUID. If it does not, the method returns
                // before anything is saved.
                l_myRef.party.id = this.GetID(apiData, AbMenuMaster.Customer, ABConvert.ToString(l_ref.customer_id), ABConvert.ToString(l_ref.customer_name), false);

                if (!AbValidateData.IsValidGUID(l_myRef.party.id))
                    return new ABServiceRetObject(APIReturnCode.ServerSideError, "Can not find Party : " + l_myRef.voucher_number.vno + "   " + ABConvert.ToString(l_ref.customer_name));

                l_myRef.cash_bank.id = this.GetID(apiData, AbMenuMaster.Ledger_Master, ABConvert.ToString(l_ref.account_id), ABConvert.ToString(l_ref.account_name), true, "CB");

                if (!AbValidateData.IsValidGUID(l_myRef.cash_bank.id))
                    return new ABServiceRetObject(APIReturnCode.ServerSideError, "Can not find Party : " + l_myRef.voucher_number.vno + "   " + ABConvert.ToString(l_ref.account_name));

                l_myRef.category.id = "";

                l_myRef.party_email = "";

                l_myRef.amount = ABConvert.ToDouble(l_ref.amount);

                l_myRef.cheque_no = "";
                l_myRef.bank_ref.id = "";
                l_myRef.bank_ref_date = "";

                l_myRef.currency_code = ABConvert.ToString(l_ref.currency_code);
                l_myRef.conversion_rate = ABConvert.ToDouble(l_ref.exchange_rate);

                l_myRef.fluctuation = 0.0;
                l_myRef.tds_info = new AbITDSInfo();
                l_myRef.total_fc = ABConvert.ToDouble(l_ref.amount);
                l_myRef.total_lc = ABConvert.ToDouble(l_ref.amount);

                l_myRef.cash_discount_fc = ABConvert.ToDouble(l_ref.discount_amount);
                l_myRef.cash_discount_lc = ABConvert.ToDouble(l_ref.discount_amount);

                // This nets the cash discount out of the gross amount, e.g. amount 1000 and
                // discount 50 give 950. The local-currency figure is set equal to the foreign one.
                l_myRef.total_receipt_fc = ABConvert.ToDouble(l_ref.amount) - ABConvert.ToDouble(l_ref.discount_amount);
                l_myRef.total_receipt_lc = l_myRef.total_receipt_fc;

                // On-account starts at the unused amount and grows below for each invoice that has
                // no local bill.
                l_myRef.on_account_fc = ABConvert.ToDouble(l_ref.unused_amount);
                l_myRef.on_account_lc = ABConvert.ToDouble(l_ref.unused_amount);

                l_myRef.bank_charges_fc = ABConvert.ToDouble(l_ref.bank_charges);
                l_myRef.bank_charges_lc = ABConvert.ToDouble(l_ref.bank_charges);

                // Bank charges are subtracted from the gross amount, e.g. 1000 with charges 20
                // gives 980.
                l_myRef.net_bank_receipt_fc = ABConvert.ToDouble(l_ref.amount) - ABConvert.ToDouble(l_ref.bank_charges);
                l_myRef.net_bank_receipt_lc = l_myRef.net_bank_receipt_fc;

                l_myRef.remark = ABConvert.ToString(l_ref.description);

                if (l_ref.invoices != null && l_ref.invoices.Count > 0)
                {
                    // The dynamic JSON array is cast to IEnumerable so that foreach can walk its
                    // elements.
                    IEnumerable e = (IEnumerable)l_ref.invoices;
                    foreach (dynamic part in e)
                    {
                        AbIPartyPaymentDetail detail = new AbIPartyPaymentDetail();
                        // Each detail line gets a fresh GUID on every run.
                        detail.id = System.Guid.NewGuid().ToString();

                        detail.bill_no = ABConvert.ToString(part.invoice_number);
                        // Only invoices already mapped to a local bill become detail lines.
                        detail.bill_id = this.GetID(apiData, AbMenuMaster.Invoice, ABConvert.ToString(part.invoice_id), "", false);
                        if (AbValidateData.IsValidGUID(detail.bill_id))
                        {
                            detail.bill_date = ToDate(part.date);
                            detail.ref_no = "";
                            detail.ref_date = "";
                            detail.due_date = ToDate(part.due_date);
                            detail.conv_rate = 1.0;
                            // The side of the bill settled, a sales invoice's (debit), as the
                            // PayTM receipt gives it: the receipt credits the customer.
                            detail.debit_credit = AbDebitCredit.Debit.GetHashCode();

                            detail.adjust_now = ABConvert.ToDouble(part.amount_applied);

                            detail.cash_discount = ABConvert.ToDouble(part.discount_amount);
                            // The applied amount less the discount, e.g. 300 applied with 10
                            // discount gives 290.
                            detail.net_receipt = detail.adjust_now - detail.cash_discount;

                            l_myRef.payment_detail.Add(detail);
                        }
                        else
                        {
                            // An invoice with no local bill is not dropped: its net amount
                            // (applied minus discount, e.g. 300 − 10 = 290) is added to on-account
                            // in both currencies.
                            l_myRef.on_account_fc += ABConvert.ToDouble(part.amount_applied) - ABConvert.ToDouble(part.discount_amount);
                            l_myRef.on_account_lc += ABConvert.ToDouble(part.amount_applied) - ABConvert.ToDouble(part.discount_amount);
                        }
                    }
                }

                ABServiceRetObject l_Ret = FABDataService.SaveUpdate_PartyPayment(apiData, l_menu, isEdit, l_myRef);

                if (l_Ret != null && l_Ret.ReturnCode == APIReturnCode.OK)
                {
                    // The mapping is stored only on an OK result, linking the local id to the Zoho
                    // payment id so a later GetID for the same payment finds it.
                    AddMapping(apiData, id, ABConvert.ToString(zoho_payment_id), l_menu);
                }
                else
                    AddInError(l_menu.ToString(), zoho_payment_id, l_Ret != null ? l_Ret.Message : string.Empty);

                return l_Ret;
            }

        }

    }
}
