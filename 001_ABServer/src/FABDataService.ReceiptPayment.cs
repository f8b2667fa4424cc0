/*
 * Builds and submits the save commands for three kinds of records: promotions, loyalty cards, and
 * receipt or payment vouchers. Each save method first runs a shared validation routine and passes
 * it the same command list, so that routine may add commands of its own; any failed result is
 * returned unchanged. Each write is queued as a SetDataInfo holding a query subtype and an ordered
 * parameter array. Promotions and loyalty cards hand the finished list to DataAccess.SetData,
 * while vouchers pass it on through the outstanding-bill, TDS, finance-posting and
 * transaction-list helpers. For cash or bank vouchers whose tender has an integration type,
 * per-line lookups decide a payment status, and approved, unprocessed credit lines become transfer
 * requests returned as JSON on the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using ABGeneral;
using static Integration.BankIntegration.ICICI;
using Integration;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Saves a promotion by validating it, queuing a delete of its detail rows, then queuing
        /// the header and every detail row rebuilt from the input, and finally submitting them all
        /// together through DataAccess.SetData. Nothing is queued past validation if
        /// DataValidationMaster fails.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_Promotion(APIExtendedData apiData, bool is_new_mode, AbIPromotionMaster promotion)
        {
            // Commands are appended in the order they are built. The delete is added before any of
            // the detail inserts that follow it.
            List<SetDataInfo> lst_queries = new List<SetDataInfo>();

            ABMasterCodeConfig master_code_config = null;
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            // The list is passed in so the validation routine can add its own commands to it.
            // master_code_config and approval_status are filled by reference. Any result other
            // than Success is returned before this method queues anything.
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.PROMOTION_MASTER, is_new_mode, promotion, ref master_code_config, ref approval_status, promotion.id, promotion.name, null, lst_queries);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // Queued in both new and edit mode, keyed by enterprise, company and promotion id. On
            // an edit, the stored detail rows are cleared so the loops below can write the input's
            // full set again instead of merging with old rows.
            lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePromotionMasterItem, new QueryParamML[] 
                        {
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, promotion.id)
                        }
            ));
            // The header values form an ordered array without names, so position alone ties each
            // value to its column. Booleans are written as 1 or 0, enums as their int values, and
            // the name is capped at 150. Each save stamps DateTime.Now.
            lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMaster, new QueryParamML[] 
                                        {
                                            new QueryParamML(ParamTypeML.Guid, promotion.id),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.String, promotion.name, 150),
                                            new QueryParamML(ParamTypeML.Int, (int)promotion.promo_type),
                                            new QueryParamML(ParamTypeML.Date, promotion.from_date),
                                            new QueryParamML(ParamTypeML.Date, promotion.to_date),
                                            new QueryParamML(ParamTypeML.DateTime, promotion.from_time),
                                            new QueryParamML(ParamTypeML.DateTime, promotion.to_time),
                                            new QueryParamML(ParamTypeML.Int, (int)promotion.discount_on),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.discount_rate),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.x_qty),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.y_qty),
                                            new QueryParamML(ParamTypeML.Int, promotion.all_item?1:0),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.upto1),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.discount1),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.upto2),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.discount2),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.upto3),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.discount3),
                                            new QueryParamML(ParamTypeML.Int, promotion.inactive?1:0),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.upto4),
                                            new QueryParamML(ParamTypeML.Decimal, promotion.discount4),
                                            new QueryParamML(ParamTypeML.Int, (int)promotion.x_item_level),
                                            new QueryParamML(ParamTypeML.Int, (int)promotion.y_item_level),
                                            new QueryParamML(ParamTypeML.Int, promotion.sequence)
                                        }
            ));
            // skip_location_ids is a comma-separated string; null or whitespace-only input queues
            // nothing. Each piece must pass IsValidGUID or it is dropped silently. For example
            // "g1,,g2" yields rows for g1 and g2 only, because the empty piece fails the check.
            // Pieces are not trimmed before the check.
            if(promotion.skip_location_ids != null && promotion.skip_location_ids.Trim() != "")
            {
                foreach (string location_id in promotion.skip_location_ids.Split(','))
                {
                    if(AbValidateData.IsValidGUID(location_id))
                    {
                        // Each skipped location gets a fresh row id and the trailing flag 0. This
                        // flag is the only thing that separates it from the company entries below,
                        // which go through the same subtype.
                        lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMasterSkipLocation, new QueryParamML[] 
                                        {
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, promotion.id),
                                            new QueryParamML(ParamTypeML.Guid, location_id),
                                            new QueryParamML(ParamTypeML.Int, 0)
                                        }
                        ));
                    }
                }
            }
            // Company exclusions follow the same parsing rules as the location list. They are
            // stored through SavePromotionMasterSkipLocation with the trailing flag 1 instead of
            // 0.
            if (promotion.skip_company_ids != null && promotion.skip_company_ids.Trim() != "") 
            {
                foreach (string company_id in promotion.skip_company_ids.Split(','))
                {
                    if (AbValidateData.IsValidGUID(company_id))
                    {
                        lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMasterSkipLocation, new QueryParamML[] 
                                        {
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, promotion.id),
                                            new QueryParamML(ParamTypeML.Guid, company_id),
                                            new QueryParamML(ParamTypeML.Int,1)
                                        }
                        ));
                    }
                }
            }

            // X-side items are written with flag 0. Unlike the skip lists, the ids are not checked
            // with IsValidGUID here. A repeated id yields a repeated row, each with its own new
            // id.
            if (promotion.x_item_detail != null && promotion.x_item_detail.Count > 0)
            {
                foreach (string x_item_id in promotion.x_item_detail)
                {
                    lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMasterItem, new QueryParamML[] 
                                    {
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, promotion.id),
                                        new QueryParamML(ParamTypeML.Guid, x_item_id),
                                        new QueryParamML(ParamTypeML.Int, 0)
                                    }
                    ));
                }
            }

            // Y-side items use the same subtype as the X side and differ only in the trailing flag
            // 1.
            if (promotion.y_item_detail != null && promotion.y_item_detail.Count > 0)
            {
                foreach (string y_item_id in promotion.y_item_detail)
                {
                    lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMasterItem, new QueryParamML[] 
                                    {
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, promotion.id),
                                        new QueryParamML(ParamTypeML.Guid, y_item_id),
                                        new QueryParamML(ParamTypeML.Int, 1)
                                    }
                    ));
                }
            }
            // Each free-item mapping pairs an X item and quantity with a Y item and quantity, and
            // is stored as one row. XItem and YItem are read directly, so every mapping entry
            // needs both set.
            if (promotion.free_item_mapping != null && promotion.free_item_mapping.Count > 0)
            {
               
                foreach (AbIPromotionFreeItemMapping free_item_mapping_item in promotion.free_item_mapping)
                {
                  
                    lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePromotionMasterFreeItemMapping, new QueryParamML[] 
                                    {
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, promotion.id),
                                        new QueryParamML(ParamTypeML.Guid, free_item_mapping_item.XItem.id),
                                        new QueryParamML(ParamTypeML.Decimal, free_item_mapping_item.XQty),
                                        new QueryParamML(ParamTypeML.Guid, free_item_mapping_item.YItem.id),
                                        new QueryParamML(ParamTypeML.Decimal, free_item_mapping_item.YQty),
                                    }
                    ));
                }
            }
            // The outcome of writing the whole list is returned as is. This includes the commands
            // validation may have added.
            return DataAccess.SetData(apiData, lst_queries);

        }

        /// <summary>
        /// Saves a loyalty card after shared validation and a name-uniqueness check, then queues a
        /// single header command and submits it through DataAccess.SetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LoyaltyCard(APIExtendedData apiData, bool is_new_mode, ABILoyaltyCardMaster loyalty_card)
        {
            // tempStr only receives GetMisc's out message; the uniqueness decision rests on the
            // returned dataset alone.
            string tempStr = "";
            List<SetDataInfo> lst_queries = new List<SetDataInfo>();

            ABMasterCodeConfig master_code_config = null;
            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.LOYALTY_CARD, is_new_mode, loyalty_card, ref master_code_config, ref approval_status, loyalty_card.id, loyalty_card.name, null, lst_queries);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // The query looks for another card in the same enterprise and company with the same
            // name but a different id. A null name is searched as an empty string, and single
            // quotes are doubled, so O'Neil becomes 'O''Neil'. AsGuidText turns an id that does
            // not parse into empty-GUID text so the query still runs. A valid dataset means a
            // duplicate exists, and the negated check then rejects the save.
            if (!AbValidateData.IsNotValidDataSet(GetMisc(apiData, "select id from mst_loyalty_card  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and name = '" + (loyalty_card.name ?? "").Replace("'", "''") + "' and id <> '" + AsGuidText(loyalty_card.id) + "'" , DatabaseType.Online, out tempStr)))
            {
                return new ABServiceRetObject(APIReturnCode.DataValidationError, "Name should be unique");
            }

            // The name is capped at 50 characters here, and calculate_on is stored as its int
            // value. No detail rows exist for a card, so no delete precedes this save.
            lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLoyaltyCardMaster, new QueryParamML[] 
                                        {
                                            new QueryParamML(ParamTypeML.Guid, loyalty_card.id),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.String, loyalty_card.name, 50),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.per_amount),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.no_of_point),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.redeem_amount_per_point),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.minimum_redeem_points),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.birthday_discount),
                                            new QueryParamML(ParamTypeML.Decimal, loyalty_card.anniversary_discount),
                                            new QueryParamML(ParamTypeML.Int, (int)loyalty_card.calculate_on)
                                        }
            ));          
            return DataAccess.SetData(apiData, lst_queries);

        }

        /// <summary>
        /// Saves a receipt or payment voucher of type VType. The steps run in order: input cleanup,
        /// transaction, ledger and reference checks, the advance-total check, header and line
        /// commands, integration status per line, then the posting helpers. The result of
        /// SaveTransactionList is returned, with the finance posting message appended and any
        /// transfer requests attached as JSON.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ReceiptPaymentVoucher(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPaymentVoucher payment_voucher)
        {
            if (payment_voucher == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputValidationError, "Invalid Input : payment_voucher");
            }
            // Runs before anything reads the voucher, so the totals and checks below see the
            // cleaned values.
            payment_voucher.SetDefaultValuesAndCleanData();
            // The voucher's total, its debit lines in local currency (the credit lines balance
            // them), is passed to transaction validation.
            double totalLC = 0;
            // Example: lines D 100, C 60, C 40 give totalLC 100.
            foreach (AbLedgerDetail ld in payment_voucher.ledger_detail)
            {
                if (IsDebit(ld.debit_credit)) totalLC += ld.amount_lc;
            }
            List<SetDataInfo> lst_queries = new List<SetDataInfo>();

            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            // is_new_mode, the location id, currency_code and voucher_number are passed by
            // reference, so validation may change them. Later steps use the updated values: the
            // edit-mode delete, the bank-status lookup, and the voucher number parts written in
            // the header.
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, payment_voucher, payment_voucher.vdate, payment_voucher.id, totalLC, ref payment_voucher.location.id,
                "", payment_voucher.category.id, "", "",
                    payment_voucher.tender.id, ref payment_voucher.currency_code, payment_voucher.narration, payment_voucher.common_property, ref approval_status,
                    ref payment_voucher.voucher_number, payment_voucher.attachments, lst_queries);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // Checks the ledger lines as a group, after the voucher-level checks have passed.
            ret = LedgerRelatedValidation(apiData, payment_voucher.ledger_detail);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            string msg = "";
            // Looks for a duplicate reference number for this voucher type, date and location. The
            // voucher's own id is excluded so that re-saving it does not count as a duplicate.
            ret = IsReferenceNoDuplicate(apiData, VType, payment_voucher.ref_no, payment_voucher.vdate, payment_voucher.location.id, "", payment_voucher.id);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // For advance payments or receipts on a cash/bank voucher, when the company setting
            // puts tax in sales and purchase, each line's advance detail amounts must add up
            // exactly to its amount_fc. Example: a line of 1000 with details 600 and 400 passes;
            // 600 and 399.99 fails. Null details count as 0, so any non-zero line without details
            // fails. The first mismatch returns at once.
            foreach (AbLedgerDetail ld in payment_voucher.ledger_detail)
            {
                if (VType == AbMenuMaster.Cash_Bank_Voucher)
                {
                    if (payment_voucher.payment_voucher_type == AbPaymentVoucherType.AdvancePayment ||
                        payment_voucher.payment_voucher_type == AbPaymentVoucherType.AdvanceReceipt)
                    {
                        if (ServerStatic.GetCompanyGeneralSetup(apiData).tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.YES)
                        {
                            decimal totalAdv = 0;
                            if (ld.advance_payment_detail != null)
                            {
                                foreach (AbIAdvancePayment ap in ld.advance_payment_detail)
                                {
                                    totalAdv += (decimal)ap.amount;
                                }
                            }
                            if ((decimal)ld.amount_fc != totalAdv)
                            {
                                return new ABServiceRetObject(APIReturnCode.InputValidationError, "Advance detail total not match with Line amount.");
                            }
                        }
                    }
                }
            }

            // In edit mode the stored detail rows are deleted before the header and lines are
            // written again, so removed lines do not survive. A new voucher has nothing to delete.
            if (is_new_mode == false)
            {
                lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtPaymentVoucherDetail, new QueryParamML[] 
                        {
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, payment_voucher.id)
                        }
                ));
            }
            // The voucher number parts and the currency come from the values validation may have
            // updated. approval_status is the status validation returned, not a value from the
            // input.
            lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtPaymentVoucher, new QueryParamML[] 
                                        {
                                            new QueryParamML(ParamTypeML.Guid, payment_voucher.id),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, payment_voucher.location.id),
                                            new QueryParamML(ParamTypeML.Guid, payment_voucher.category.id),
                                            new QueryParamML(ParamTypeML.Int, (int)VType),
                                            new QueryParamML(ParamTypeML.Int, (int)payment_voucher.tender_posting_type),
                                            new QueryParamML(ParamTypeML.Guid, payment_voucher.tender.id),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.voucher_number.prefix),
                                            new QueryParamML(ParamTypeML.Int, payment_voucher.voucher_number.num),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.voucher_number.suffix),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.voucher_number.vno),
                                            new QueryParamML(ParamTypeML.Date, payment_voucher.vdate),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.currency_code, 10),
                                            new QueryParamML(ParamTypeML.Decimal, payment_voucher.conversion_rate),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.narration, 250),
                                            new QueryParamML(ParamTypeML.Int, (int)approval_status),
                                            new QueryParamML(ParamTypeML.Int, (int)payment_voucher.payment_voucher_type),
                                            new QueryParamML(ParamTypeML.String, payment_voucher.ref_no, 50)
                                        }
            ));
            // Lookups needed for bank integration run only for cash/bank vouchers whose tender
            // ledger has an integration type. Otherwise BankAccount and Ledger stay null and no
            // line can reach a payment status.
            AbIntegrationType integrationType = AbIntegrationType.None;
            DataSet BankAccount = null, Ledger = null;
            if (VType == AbMenuMaster.Cash_Bank_Voucher)
            {
                integrationType = GetIntegrationType(apiData, payment_voucher.tender.id);
                if (integrationType != AbIntegrationType.None)
                {
                    if (is_new_mode == false)
                    {
                        // For an existing voucher, this fetches the stored payment status of each
                        // detail row, keyed by line id. Lines already sent keep their status on
                        // re-save instead of being reset.
                        BankAccount = GetMisc(apiData, "Select ID, payment_status from tr_cash_bank_detail where vid = '" + AsGuidText(payment_voucher.id) + "'", DatabaseType.Online, out msg);
                    }
                    // The tender ledger's bank account number becomes the debit account of every
                    // transfer request built below.
                    Ledger = GetMisc(apiData, "Select bank_acct_no From mst_ledger Where ID = '" + AsGuidText(payment_voucher.tender.id) + "'", DatabaseType.Online, out msg);
                }
            }
            // 1-based line sequence written with each detail row. It rises only at the end of each
            // pass, so the first line gets 1.
            int i = 1;
            List<PaymentTransactionRequest> lst_Integration = new List<PaymentTransactionRequest>();
            foreach (AbLedgerDetail ld in payment_voucher.ledger_detail)
            {
                // Per-line cleanup runs again here, just before the line's values are written.
                ld.SetDefaultValuesAndCleanData();
                AbPaymentStatus payment_status = AbPaymentStatus.NONE;
               
                DataRow party = null;
                if (VType == AbMenuMaster.Cash_Bank_Voucher && integrationType != AbIntegrationType.None)
                {
                    // Only credit lines are candidates for an outgoing transfer; debit lines keep
                    // payment status NONE.
                    if (ld.debit_credit == AbDebitCredit.C)
                    {

                        DataSet bankDetail = null;
                        int p = 0;
                        AbIFinanceSetup finSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
                        // Finds the first of the five ledger document attribute slots set up as
                        // employee master. p is 1-based so that 0 can mean none was found.
                        // Example: a match at index 2 gives p = 3, and the employee id is then
                        // read from attribute_list[2].
                        for (int k = 0; k < 5; k++)
                        {
                            if (finSetup.ledger_document_attribute[k].field_master_type == ABAttributeMasterType.EMPLOYEE_MASTER)
                            {
                                p = k + 1; break;
                            }
                        }
                        // The payee comes from the first source that applies: the line's party if
                        // its id is a valid GUID, else the employee in the matched attribute slot,
                        // else the line's own ledger. Each query renames its columns to name,
                        // bank_account_no and bank_rtgs_no, so the code below reads one shape
                        // whichever table was used.
                        if (AbValidateData.IsValidGUID(ld.party.id))
                        {
                            bankDetail = GetMisc(apiData, "Select name, bank_account_no, bank_rtgs_no From mst_party Where ID = '" + ld.party.id + "'", DatabaseType.Online, out msg);
                        }
                        else if (p != 0 && AbValidateData.IsValidGUID(ld.attribute_list[p - 1].id))
                        {
                            bankDetail = GetMisc(apiData, "Select name, bank_ac_no as bank_account_no, swift_code as bank_rtgs_no From mst_employee Where ID = '" + ld.attribute_list[p - 1].id + "'", DatabaseType.Online, out msg);
                        }
                        else
                        {
                            bankDetail = GetMisc(apiData, "Select name, bank_acct_no as bank_account_no, rtgs_no as bank_rtgs_no From mst_ledger Where ID = '" + AsGuidText(ld.ledger.id) + "'", DatabaseType.Online, out msg);
                        }
                        // The first row of whichever lookup ran becomes the payee record. It is
                        // used both for the status decision and for the transfer request.
                        party = bankDetail.Tables[0].Rows[0];

                        // A status is set only when the payee has both a routing number and an
                        // account number; otherwise it stays NONE and no request is built. A new
                        // voucher marks the line NOT_PROCESSED. On an edit, a line with no stored
                        // row is NOT_PROCESSED, a stored line keeps its saved status, and an empty
                        // BankAccount set leaves the status at NONE.
                        if (ABConvert.ToString(party["bank_rtgs_no"]) != "" && ABConvert.ToString(party["bank_account_no"]) != "")
                        {
                            if (is_new_mode == true)
                            {
                                payment_status = AbPaymentStatus.NOT_PROCESSED;
                            }
                            else
                            {
                                if (AbValidateData.IsNotValidDataSet(BankAccount) == false)
                                {
                                    // DataTable.Select filters the rows already fetched in memory
                                    // by the line id; it does not run another query.
                                    DataRow[] drs = BankAccount.Tables[0].Select("ID = '" + AsGuidText(ld.id) + "'");
                                    if (drs == null || drs.Length == 0)
                                    {
                                        payment_status = AbPaymentStatus.NOT_PROCESSED;
                                    }
                                    else
                                    {
                                        payment_status = (AbPaymentStatus)ABConvert.ToInt32(drs[0]["payment_status"]);
                                    }
                                }
                            }
                        }
                    }
                }
                // One detail row per line: the five attribute slots are written positionally,
                // along with the TDS fields and the payment status worked out above. The sequence
                // number i keeps lines in input order.
                lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtPaymentVoucherDetail, new QueryParamML[] 
                {
                    new QueryParamML(ParamTypeML.Guid, ld.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, payment_voucher.id),
                    new QueryParamML(ParamTypeML.Guid, payment_voucher.location.id),
                    new QueryParamML(ParamTypeML.Int, (int)VType),
                    new QueryParamML(ParamTypeML.Int, i),
                    new QueryParamML(ParamTypeML.Guid, ld.ledger.id),
                    new QueryParamML(ParamTypeML.Guid, ld.party.id),
                    new QueryParamML(ParamTypeML.Decimal, ld.amount_fc),
                    new QueryParamML(ParamTypeML.Decimal, ld.amount_lc),
                    new QueryParamML(ParamTypeML.String, ld.remark, 250),
                    new QueryParamML(ParamTypeML.String, ld.tender_no, 50),
                    new QueryParamML(ParamTypeML.Guid, ld.bank_ref.id),
                    new QueryParamML(ParamTypeML.Date, ld.bank_date),
                    new QueryParamML(ParamTypeML.String, ld.benificiery, 100),
                    new QueryParamML(ParamTypeML.Guid, ld.attribute_list[0].id),
                    new QueryParamML(ParamTypeML.Guid, ld.attribute_list[1].id),
                    new QueryParamML(ParamTypeML.Guid, ld.attribute_list[2].id),
                    new QueryParamML(ParamTypeML.Guid, ld.attribute_list[3].id),
                    new QueryParamML(ParamTypeML.Guid, ld.attribute_list[4].id),
                    new QueryParamML(ParamTypeML.Int, (int)ld.debit_credit),
                    new QueryParamML(ParamTypeML.Guid, ld.pdc_detail.id),
                    new QueryParamML(ParamTypeML.Int, (int)payment_status),
                    new QueryParamML(ParamTypeML.Guid, ld.tds_info.section.id),
                    new QueryParamML(ParamTypeML.Guid, ld.tds_info.ledger.id),
                    new QueryParamML(ParamTypeML.Decimal, ld.tds_info.gross_amount),
                    new QueryParamML(ParamTypeML.Decimal, ld.tds_info.rate),
                    new QueryParamML(ParamTypeML.Decimal, ld.tds_info.tds_amount),
                    new QueryParamML(ParamTypeML.Guid, ld.on_behalf_of_branch.id),
                    new QueryParamML(ParamTypeML.Guid, ld.project.id),
                    new QueryParamML(ParamTypeML.Guid, ld.work_order.id),
                    new QueryParamML(ParamTypeML.Guid, ld.site.id),
                    new QueryParamML(ParamTypeML.Guid, ld.project_activity.id)
                }
                ));
                // Advance rows are tied to both the voucher and the line. Their direction comes
                // from the voucher type, not the line: D for AdvancePayment and C for everything
                // else, including AdvanceReceipt.
                if (ld.advance_payment_detail != null && ld.advance_payment_detail.Count > 0)
                {
                    foreach (AbIAdvancePayment ap in ld.advance_payment_detail)
                    {
                        lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtAdvancePaymentDetail,
                            new QueryParamML[] 
                            {
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, payment_voucher.id),
                                new QueryParamML(ParamTypeML.Guid, ld.id),
                                new QueryParamML(ParamTypeML.Int, (int)VType),
                                new QueryParamML(ParamTypeML.Guid, ld.party.id),
                                new QueryParamML(ParamTypeML.Guid, ap.item_id),
                                new QueryParamML(ParamTypeML.Decimal, ap.amount),
                                new QueryParamML(ParamTypeML.Decimal, ap.igst),
                                new QueryParamML(ParamTypeML.Decimal, ap.cgst),
                                new QueryParamML(ParamTypeML.Decimal, ap.sgst),
                                new QueryParamML(ParamTypeML.Decimal, ap.cess),
                                new QueryParamML(ParamTypeML.Decimal, ap.taxable),
                                new QueryParamML(ParamTypeML.Int, payment_voucher.payment_voucher_type ==AbPaymentVoucherType.AdvancePayment?(int)AbDebitCredit.D:(int)AbDebitCredit.C),
                                new QueryParamML(ParamTypeML.Guid, payment_voucher.location.id),
                                new QueryParamML(ParamTypeML.Date, payment_voucher.vdate),
                                new QueryParamML(ParamTypeML.Decimal, ap.state_cess)
                            }
                            ));
                    }
                }
                // Investment rows carry the line's own debit/credit value and its ledger. They are
                // written whenever present, whatever the voucher type.
                if (ld.investment_detail != null && ld.investment_detail.Count > 0)
                {
                    foreach (AbILedgerInvestmentDetail inv in ld.investment_detail)
                    {
                        lst_queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtInvestmentDetail,
                            new QueryParamML[] 
                            {
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, payment_voucher.id),
                                new QueryParamML(ParamTypeML.Int, (int)VType),
                                new QueryParamML(ParamTypeML.Guid, payment_voucher.location.id),
                                new QueryParamML(ParamTypeML.Date, payment_voucher.vdate),
                                new QueryParamML(ParamTypeML.Guid, ld.id),
                                new QueryParamML(ParamTypeML.Guid, ld.ledger.id),
                                new QueryParamML(ParamTypeML.Guid, inv.item.id),
                                new QueryParamML(ParamTypeML.Decimal, inv.amount),
                                new QueryParamML(ParamTypeML.Decimal, inv.qty),
                                new QueryParamML(ParamTypeML.Decimal, inv.rate),
                                new QueryParamML(ParamTypeML.Int, (int)ld.debit_credit),
                                new QueryParamML(ParamTypeML.Decimal, inv.Charges)
                            }
                            ));
                    }
                }
                //Integration
                if (payment_status == AbPaymentStatus.NOT_PROCESSED && approval_status == AbApprovalStatus.APPROVED)
                {

                    // A transfer request is built only for a line marked NOT_PROCESSED on an
                    // approved voucher. Such a line always went through the payee lookup, so party
                    // is set. corp_id and urn are left empty here. The line id becomes
                    // transaction_id, and the local-currency amount is the amount sent.
                    PaymentTransactionRequest pt = new PaymentTransactionRequest();
                    pt.corp_id = "";
                    pt.urn = "";
                    pt.payee_name = ABConvert.ToString(party["name"]);
                    pt.debit_account = ABConvert.ToString(Ledger.Tables[0].Rows[0]["bank_acct_no"]);
                    pt.credit_account = ABConvert.ToString(party["bank_account_no"]);
                    pt.ifsc_code = ABConvert.ToString(party["bank_rtgs_no"]);
                    pt.amount = ld.amount_lc;
                    pt.transaction_id = ld.id;
                    pt.otp_based = true;
                    lst_Integration.Add(pt);
                }

                // Runs on every pass, so the sequence matches the position in ledger_detail.
                i = i + 1;
            }
            // Each posting helper appends to the same list and runs in this order. The first
            // failure returns and skips the later helpers and the integration output.
            ret = SaveBillOutstanding(apiData, VType, payment_voucher.id, is_new_mode, payment_voucher, approval_status, lst_queries, false);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            ret = SaveTDSPosting(apiData, VType, payment_voucher.id, is_new_mode, payment_voucher, approval_status, lst_queries);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // The finance posting result is kept in its own variable so its message can be
            // appended to the final result.
            ABServiceRetObject ret_fin_post = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode, payment_voucher.id, payment_voucher, approval_status, lst_queries, false);
            if (ret_fin_post.ReturnCode != APIReturnCode.Success)
            {
                return ret_fin_post;
            }
            // Its result object becomes the method's return value, and the message and integration
            // data are added to it.
            ret = SaveTransactionList(apiData, VType, is_new_mode, payment_voucher.id, approval_status, lst_queries);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // Requests are attached as JSON only when at least one line qualified. Otherwise
            // JsonDataTable is left as SaveTransactionList set it.
            if (lst_Integration.Count > 0)
            {
                ret.JsonDataTable = ABConvert.ClassToJson(lst_Integration);
            }
            ret.Message = ret.Message + ret_fin_post.Message;
            return ret;
        }

        /// <summary>
        /// Normalizes an id for the hand-built SQL strings. Convert.ToString turns null into an
        /// empty string, which then fails to parse. A parsable id is returned as the caller's own
        /// text with outer whitespace trimmed, not re-formatted. Anything else becomes Guid.Empty's
        /// text, so the query stays well formed.
        /// </summary>
        private static string AsGuidText(object id)
        {
            string text = Convert.ToString(id);
            Guid parsed;
            return Guid.TryParse(text, out parsed) ? text.Trim() : Guid.Empty.ToString();
        }
    }
}
