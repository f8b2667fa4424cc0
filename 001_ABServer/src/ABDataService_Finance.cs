/*
 * Finance endpoints of the data service. Most methods first get the caller's context from
 * APIExtendedData.GetExtendedData and return at once if it is null. They then either hand the work
 * to FABDataService or build queries for DataAccess themselves. Writes are collected as
 * SetDataInfo lists and sent in one SetData call; reads come back as a DataSet, whose first table
 * is put on the reply as JSON. Payment dunes pass through four methods in turn: GetPaymentDunes
 * lists open bills, SavePaymentDunes turns settled amounts into party payments and collects the
 * payment requests those saves return, GetPaymentsPendingForInitiation lists requests by status,
 * and Update_PaymentStatus writes their status and UTR back.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ABGeneral;
using Integration;
using ICICI = Integration.BankIntegration.ICICI;

namespace ABServer
{
    public partial class ABDataService
    {
        /// <summary>
        /// Gets the caller context and hands the whole save to FABDataService; no subscription
        /// check is made at this level. Any exception is logged and returned as an ERROR result
        /// that names this API.
        /// </summary>
        public ABServiceRetObject SaveOpeningBillsOutstanding(bool is_new_mode, string master_id, AbMenuMaster voucher_type, List<AbIOpeningBillsOutstanding> lstBills)
        {
            // retObj starts as a generic ERROR and is passed to GetExtendedData, so when that
            // returns null, this same object, in whatever state GetExtendedData left it, is the
            // reply.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.SaveOpeningBillsOutstanding(apiData, is_new_mode, master_id, voucher_type, lstBills);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SaveOpeningBillsOutstanding" + Environment.NewLine + ex.Message.ToString());
            }
        }

		/// <summary>
		/// Only a null master_id is refused; an empty string goes on to GetEditList, after three
		/// empty filter arguments.
		/// </summary>
		public ABServiceRetObject List_OpeningBillsOutstanding(AbMenuMaster voucher_type, string master_id)
        {
            if (master_id == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : master_id");

			return FABDataService.GetEditList(voucher_type, "", "", "", master_id);
        }

        /// <summary>
        /// No context lookup or exception handling is done here, and null is passed as the second
        /// argument, so any exception from FABDataService propagates to the caller.
        /// </summary>
        public ABServiceRetObject SaveOpeningFinancial(List<AbIOpeningFinancial> lstInfo)
        {
            return FABDataService.SaveOpeningFinancial(lstInfo, null);
        }

        /// <summary>
        /// Deletes the company's opening financial rows, for one branch or for all of them. A null
        /// location_id is refused before any context lookup, but an empty one is accepted and
        /// covers every branch.
        /// </summary>
        public ABServiceRetObject DeleteOpeningFinancial(string location_id)
        {
            if (location_id == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : location_id");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

                // The general setup decides whether the branch filter below can apply at all.
                AbICompanyGeneralSetup info_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                List<SetDataInfo> smql = new List<SetDataInfo>();
                // For a company that is not multi-location, the branch is cleared, so the delete
                // covers the whole company whatever location_id was sent.
                if (!info_setup.is_multi_location) location_id = string.Empty;
                // The last parameter is text placed into the query: a valid GUID becomes an extra
                // "And branch_id = '...'" clause, and anything else, including the empty string
                // above, adds nothing. Example: location_id "abc" on a multi-location company
                // fails the GUID check, so every branch's rows are deleted.
                smql.Add(new SetDataInfo(DatabaseType.Online,
                                DataAccess.SetQuerySubType.DeleteEtOpeningFinancial_OnDeleteAPI,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, !AbValidateData.IsValidGUID(location_id) ? "" : " And branch_id = '" + location_id + "'")));
                // The single delete statement runs through SetData, whose result is returned
                // directly.
                return DataAccess.SetData(apiData, smql);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: DeleteOpeningFinancial" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Budget allocation is removed in two stages: FABDataService fills a statement list for
        /// the given year, location, project and site, and this method executes that list.
        /// </summary>
        public ABServiceRetObject DeleteBudgetAllocation(string location_id, int for_year, string project_id, string site_id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;

                if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

                // The list starts empty and is handed to FABDataService.DeleteBudgetAllocation to
                // fill; nothing is written until SetData runs.
                List<SetDataInfo> lstSmql = new List<SetDataInfo>();
                retObj = FABDataService.DeleteBudgetAllocation(apiData, lstSmql, location_id, for_year, project_id, site_id);
                // Any non-SUCCESS code from the builder is returned as is, and the list is never
                // executed.
                if (retObj.ReturnCode != APIReturnCode.SUCCESS) return retObj;
                return DataAccess.SetData(apiData, lstSmql);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: DeleteBudgetAllocation" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// No context lookup or exception handling is done here; FABDataService receives only the
        /// info object.
        /// </summary>
        public ABServiceRetObject SaveBudgetAllocation(AbIBudgetAllocation info)
        {
            return FABDataService.SaveBudgetAllocation(info);
        }

        /// <summary>
        /// Lists a party's entries that can be unadjusted, using one shared query whose columns
        /// depend on bill_payment.
        /// </summary>
        public ABServiceRetObject GetListForUnadjust(string party_id, AbUnadjustBillPayment bill_payment)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                string error = string.Empty;

                string query_fields = "";
                string query_field_vtype = "";
                // UNADJUST_PAYMENT reads the voucher's own vid, vno, vdate and os.vtype. Any other
                // value reads the bill columns instead, aliased to vid, vno and vdate so the
                // result keeps the same shape, and takes vtype from tr_invoice.
                if (bill_payment == AbUnadjustBillPayment.UNADJUST_PAYMENT)
                {
                    query_fields = " os.vid, os.vno, os.vdate ";
                    query_field_vtype = "os.vtype";
                }
                else
                {
                    query_fields = " os.bill_id as vid, os.bill_no as vno, os.bill_date as vdate ";
                    query_field_vtype = "tr_invoice.vtype";
                }

                // The party id goes in as a GUID parameter, while the two column texts are placed
                // straight into the query.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetListForUnadjust, out error,
                   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                   new QueryParamML(ParamTypeML.Guid, party_id),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, query_fields),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, query_field_vtype)
                   );

                // A query error takes precedence over any data. An empty result is SUCCESS with a
                // message and no JsonDataTable.
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.ERROR, error);
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.SUCCESS, "No Record Found");
                
                //Update Menu String
                FABUtilityService.UpdateMenuString(apiData, ds.Tables[0], "vtype", "object_id");

                // UpdateMenuString runs on the first table's vtype and object_id columns before
                // the table is serialized, so the JSON reflects those updates.
                retObj.JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(ds.Tables[0]);

                // The reply is retObj passed through ReturnOK, carrying the JSON set just above.
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetListForUnadjust" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Turns payment dunes rows into one party payment per party, saves each payment, and
        /// collects the payment requests the saves return into one JSON list.
        /// </summary>
        public ABServiceRetObject SavePaymentDunes(string location_id, string bank_id, List<AbPaymentDunes> lstPaymentDunes)
        {
            // A null list is refused. An empty list saves nothing and still reaches the
            // serialization of an empty request list.
            if (lstPaymentDunes == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : lstPaymentDunes");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null) return retObj;

                if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

                // The dictionary is keyed by party id, so several dues rows for one party merge
                // into one payment. The first row for a party sets up the header, including
                // cheque_no, and cheque numbers on later rows are not used.
                Dictionary<string, AbIPartyPayment> dicPartyPayment = new Dictionary<string, AbIPartyPayment>();
                foreach (AbPaymentDunes paymentDunes in lstPaymentDunes)
                {
                    // Rows with settle_now equal to zero are skipped entirely; any non-zero value,
                    // negative included, is counted.
                    if (paymentDunes.settle_now != 0)
                    {
                        if (!dicPartyPayment.ContainsKey(paymentDunes.party.id))
                        {
                            AbIPartyPayment info_payment = new AbIPartyPayment();
                            info_payment.amount = 0;
                            info_payment.cash_bank.id = bank_id;
                            // GetHashCode on an enum gives its underlying integer, which is how
                            // enum values are stored in these int fields here.
                            info_payment.common_property.TransactionStatMode = AbTransactionStatMode.NEW.GetHashCode();
                            info_payment.common_property.approval_status = AbApprovalStatus.NOT_APPLICABLE;
                            // The rate is fixed at 1 and the currency at INR, which is why each
                            // foreign-currency and local-currency total below receives the same
                            // amount.
                            info_payment.conversion_rate = 1;
                            info_payment.currency_code = "INR";
                            info_payment.id = Guid.NewGuid().ToString();
                            info_payment.location.id = location_id;
                            info_payment.party.SetValue(paymentDunes.party);
                            info_payment.cheque_no = paymentDunes.cheque_no;
                            // The voucher date is the server's current time, not a date taken from
                            // the dues rows.
                            info_payment.vdate = ABConvert.ToDateTimeString(DateTime.Now);
                            // Every payment gets the default general category for the company in
                            // apiData.
                            info_payment.category.id = FABDataService.GetDefaultMasterID(apiData, AbMenuMaster.INT_CATEGORY_GENERAL);
                            info_payment.remark = "Save from Payment Dunes";
                            info_payment.voucher_number = new AbIVoucherNumbering();
                            dicPartyPayment.Add(paymentDunes.party.id, info_payment);
                        }
                        // Only rows with a valid bill_id add a bill-wise detail line. Rows without
                        // one still add to the totals but are tied to no bill.
                        if (AbValidateData.IsValidGUID(paymentDunes.bill_id))
                        {
                            AbIPartyPaymentDetail info_detail = new AbIPartyPaymentDetail();
                            info_detail.adjust_now = paymentDunes.settle_now;
                            info_detail.bill_amount_fc = paymentDunes.settle_now;
                            info_detail.bill_amount_lc = paymentDunes.settle_now;
                            info_detail.conv_rate = 1;
                            // The side of the bill settled: the dues are vendors' bills, credits.
                            info_detail.debit_credit = AbDebitCredit.Credit.GetHashCode();
                            info_detail.id = Guid.NewGuid().ToString();
                            info_detail.ref_no = paymentDunes.ref_no;
                            info_detail.ref_date = paymentDunes.ref_date;
                            info_detail.bill_id = paymentDunes.bill_id;
                            info_detail.bill_no = paymentDunes.bill_no;
                            info_detail.bill_date = paymentDunes.bill_date;
                            dicPartyPayment[paymentDunes.party.id].payment_detail.Add(info_detail);
                        }
                        // Every counted row adds settle_now to the nine totals alike. Example:
                        // bills of 500 and 300 for one party give a single payment whose amount,
                        // total_fc, net_bank_receipt_lc and the other totals are each 800, with
                        // two detail lines.
                        dicPartyPayment[paymentDunes.party.id].total_fc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].total_lc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].total_receipt_fc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].total_receipt_lc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].amount += paymentDunes.settle_now;

                        dicPartyPayment[paymentDunes.party.id].net_receipt_fc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].net_receipt_lc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].net_bank_receipt_fc += paymentDunes.settle_now;
                        dicPartyPayment[paymentDunes.party.id].net_bank_receipt_lc += paymentDunes.settle_now;

                    }
                }

                // Parties are saved one at a time. The first null or non-SUCCESS result is
                // returned immediately, and the requests gathered so far are dropped from the
                // reply.
                List<ICICI.PaymentTransactionRequest> lstPayment = new List<ICICI.PaymentTransactionRequest>();
                foreach (string party_id in dicPartyPayment.Keys)
                {
                    // Each payment is saved as new under INT_PARTY_PAYMENT.
                    retObj = FABDataService.SaveUpdate_PartyPayment(apiData, AbMenuMaster.INT_PARTY_PAYMENT, true, dicPartyPayment[party_id]);
                    if ((retObj == null) || (retObj.ReturnCode != APIReturnCode.SUCCESS))
                        return retObj;
                    // A save may return JSON holding payment requests; these are appended to the
                    // combined list, and a save with empty JSON adds none.
                    if (!string.IsNullOrWhiteSpace(retObj.JsonDataTable))
                    {
                        List<ICICI.PaymentTransactionRequest> lst = ABConvert.JsonToClass(typeof(List<ICICI.PaymentTransactionRequest>), retObj.JsonDataTable) as List<ICICI.PaymentTransactionRequest>;
                        foreach (ICICI.PaymentTransactionRequest o in lst) lstPayment.Add(o);
                    }
                }
                // retObj is now the last party's result with its JSON replaced by the combined
                // list. When no party had a non-zero row, it is still the initial ERROR object,
                // and that object goes to ReturnOK.
                retObj.JsonDataTable = ABConvert.ClassToJson(lstPayment);

                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SavePaymentDunes" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the payments on one bank account that are in the given status and maps each row to
        /// a payment transaction request.
        /// </summary>
        public ABServiceRetObject GetPaymentsPendingForInitiation(string bank_id, AbPaymentStatus payment_status)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;

                if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

				string error = "";
                // payment_status is passed as its integer value, next to the company keys and the
                // bank id.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPaymentsPendingForInitiation, out error,
                   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                   new QueryParamML(ParamTypeML.Guid, bank_id),
                   new QueryParamML(ParamTypeML.Int, payment_status.GetHashCode())
                   );
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.ERROR, error);
                // No rows returns SUCCESS with an empty message and no JSON at all, rather than an
                // empty list.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.SUCCESS, "");

                List<ICICI.PaymentTransactionRequest> lstPayment = new List<ICICI.PaymentTransactionRequest>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // corp_id, urn and user_id are left empty here. The row supplies the payee,
                    // both account numbers, the IFSC and the amount, and its id becomes
                    // transaction_id, which Update_PaymentStatus later matches on.
                    ICICI.PaymentTransactionRequest o = new ICICI.PaymentTransactionRequest();
                    o.corp_id = "";
                    o.urn = "";
                    o.user_id = "";
                    o.payee_name = ABConvert.ToString(dr["party_name"]);
                    o.debit_account = ABConvert.ToString(dr["bank_acct_no"]);
                    o.credit_account = ABConvert.ToString(dr["party_acct_no"]);
                    o.ifsc_code = ABConvert.ToString(dr["party_ifsc_code"]);
                    o.amount = ABConvert.ToDouble(dr["amount"]);
                    o.transaction_id = ABConvert.ToString(dr["id"]);
                    // Every request is marked otp_based, whatever the row holds.
                    o.otp_based = true;
                    // The stored int_type integer is cast back to AbIntegrationType.
                    o.int_type = (AbIntegrationType)ABConvert.ToInt32(dr["int_type"]);
                    lstPayment.Add(o);
                }

                retObj.JsonDataTable = ABConvert.ClassToJson(lstPayment);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetPaymentsPendingForInitiation" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The menu type is fixed to INT_GST_ADJUSTMENT_VOUCHER; is_new_mode and the voucher are
        /// passed through unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_GSTAdjustmentVoucher(bool is_new_mode, AbIGSTAdjustmentVoucher adjustment_voucher)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.SaveUpdate_GSTAdjustmentVoucher(apiData, AbMenuMaster.INT_GST_ADJUSTMENT_VOUCHER, is_new_mode, adjustment_voucher);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SaveUpdate_GSTAdjustmentVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// No context lookup or exception handling is done here; the fixed GST adjustment menu type
        /// goes to FABDataService with the id.
        /// </summary>
        public ABServiceRetObject Display_GSTAdjustmentVoucher(string id)
        {
            return FABDataService.Display_GSTAdjustmentVoucher(id, AbMenuMaster.INT_GST_ADJUSTMENT_VOUCHER);
        }

        /// <summary>
        /// The caller picks the PDC voucher type, and it is passed through unchanged.
        /// </summary>
        public ABServiceRetObject Display_PDC(string id, AbMenuMaster vtype)
        {
            return FABDataService.Display_PDC(id, vtype);
        }

        /// <summary>
        /// Unlike the GST wrapper above, the voucher type comes from the caller, so one method
        /// serves every PDC type.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PDC(bool is_new_mode, AbMenuMaster vtype, AbIPDC pdc)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.SaveUpdate_PDC(apiData, vtype, is_new_mode, pdc);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SaveUpdate_PDC" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up bank branch details for an IFSC through the integration layer.
        /// </summary>
        public ABServiceRetObject GetIFSCDetail(string ifsc_code)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            // A null, empty or whitespace code is refused before any outside call.
            if (ifsc_code == null || string.IsNullOrWhiteSpace(ifsc_code))
                return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : ifsc_code");

            try
            {
                // The integration result is converted to a service reply by ReturnFromIntegration.
                // No caller context is resolved for this lookup.
                return FABDataService.ReturnFromIntegration(Integration.RazorPayIntegration.GetIFSCDetail(ifsc_code));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetIFSCDetail" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes the party, currency, date, voucher and location filters straight to
        /// FABDataService, with no context lookup or exception handling.
        /// </summary>
        public ABServiceRetObject GetBillOutstanding(AbMenuMaster voucher_type, string party_id, string cur_code, string vdate, string vid, string location_id)
        {
            return FABDataService.GetBillOutstanding(party_id, cur_code, vdate, vid, location_id);
        }

        /// <summary>
        /// Records status changes for existing payment transactions in a single SetData batch.
        /// </summary>
        public ABServiceRetObject Update_PaymentStatus(List<AbPaymentStatusUpdateInfo> lstInfo)
        {
            // A null list is refused; an empty list sends an empty batch to SetData.
            if (lstInfo == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : lstInfo");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;

                List<SetDataInfo> lstSmql = new List<SetDataInfo>();
                // Each entry adds a status update keyed by transaction_id. A disbursed payment
                // that has a ChequeNo also adds an update that stores ChequeNo as the UTR.
                // Example: three entries, one of them disbursed with a ChequeNo, give four
                // statements.
                foreach (AbPaymentStatusUpdateInfo o in lstInfo)
                {
                    lstSmql.Add(new SetDataInfo(DatabaseType.Online,
                                DataAccess.SetQuerySubType.Update_PaymentStatus,
                                new QueryParamML(ParamTypeML.Guid, o.transaction_id),
                                new QueryParamML(ParamTypeML.Int, o.payment_status.GetHashCode())));
                    if (o.payment_status== AbPaymentStatus.PAYMENT_DISBURSE
                        && !string.IsNullOrWhiteSpace(o.ChequeNo))
                    {
                        lstSmql.Add(new SetDataInfo(DatabaseType.Online,
                                    DataAccess.SetQuerySubType.Update_PaymentUTR,
                                    new QueryParamML(ParamTypeML.Guid, o.transaction_id),
                                    new QueryParamML(ParamTypeML.String, o.ChequeNo)));
                    }
                }
                return DataAccess.SetData(apiData, lstSmql);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: Update_PaymentStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists outstanding bills up to a given date, optionally limited to some parties and one
        /// branch, by building a text condition for the PaymentDunes query.
        /// </summary>
        public ABServiceRetObject GetPaymentDunes(string as_on, string party_ids, string branch_id)
        {
            // Null as_on or party_ids is refused, but an empty party_ids just means no party
            // filter.
            if (as_on == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Data: as_on");
            if (party_ids == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Data: party_ids");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;

                // The finance setup decides both whether the branch filter can apply and whether
                // sub-party columns are read.
                AbIFinanceSetup info_setup = ServerStatic.GetCompanyFinanceSetup(apiData);

                string error = "";
                string condition = "";

                // party_ids is a comma-separated list; entries are trimmed and only valid GUIDs
                // are kept. Example: "a, b" with only b a GUID gives in ('b'); if no entry is
                // valid, the clause becomes in (''), which matches no party.
                if (!string.IsNullOrWhiteSpace(party_ids))
                {
                    List<string> lstPartyIds = new List<string>();
                    foreach (string pid in party_ids.Split(','))
                    {
                        string party_id = pid.Trim();
                        if (AbValidateData.IsValidGUID(party_id)) lstPartyIds.Add(party_id);
                    }
                    condition += " And OS.party_id in ('" + string.Join("','", lstPartyIds) + "') ";
                }

                // The branch filter applies only when outstanding is kept per branch, a branch_id
                // is given, and the company is multi-location. Quotes and backslashes are removed
                // from branch_id before it is placed into the text.
                if (info_setup.IsOutStanding_BranchLevel() && !string.IsNullOrWhiteSpace(branch_id))
                {
                    AbICompanyGeneralSetup general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                    if (general_setup.is_multi_location)
                        condition += " And OS.location_id = '" + branch_id.Replace("'", "").Replace("\\", "") + "' ";
                }

                // In MDB data mode, val(x & '') stands in for ifnull(x, 0); the same switch recurs
                // for each clause below. A party qualifies if it is a party master or is marked
                // common.
                if (offlineparameters.isMDBDataModeforService())
                    condition += " and(mst_party.master_type = " + AbMenuMaster.INT_PARTY.GetHashCode() + " or val(mst_party.is_common & '') = 1) ";
                else
                    condition += " and(mst_party.master_type = " + AbMenuMaster.INT_PARTY.GetHashCode() + " or ifnull(mst_party.is_common, 0) = 1) ";

                string sub_party = "";
                string sub_party_grp = "";
                // At party level, the sub-party columns become a null id and an empty name, and
                // nothing is added to the grouping. Otherwise the sub-party id and name are
                // selected and grouped, and the grouping text ends with a comma so it can precede
                // further grouping columns.
                if (info_setup.IsOutStanding_PartyLevel())
                {
                    sub_party = "null as sub_party_id, '' as sub_party_name";
                    sub_party_grp = "";
                }
                else
                {
                    sub_party = "OS.sub_party_id, mst_subparty.name as sub_party_name";
                    sub_party_grp = "OS.sub_party_id, mst_subparty.name,";
                }

                // Only bills dated on or before as_on are kept. as_on is parsed and then written
                // in the date form each mode expects: #MM/dd/yyyy# with the invariant culture, or
                // a quoted yyyy-MM-dd.
                if (offlineparameters.isMDBDataModeforService())
                    condition += " and OS.bill_date <= #" + ABConvert.ToDateTimeFromString(as_on).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# ";
                else
                    condition += " and OS.bill_date <= '" + ABConvert.ToDateTimeFromString(as_on).ToString("yyyy-MM-dd") + "' ";

                // Bills whose vid has any cancelled outstanding row are left out.
                if (offlineparameters.isMDBDataModeforService())
                    condition += " and OS.vid not in (select vid from et_bill_outstanding where company_id = @1 and val(cancel_flag & '') = 1) ";
                else
                    condition += " and OS.vid not in (select vid from et_bill_outstanding where company_id = @1 and ifnull(cancel_flag, 0) = 1) ";

                // The condition and the two sub-party texts are placed into the query as text,
                // while the company keys are passed as GUID parameters.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PaymentDunes, out error,
                   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, condition),
                   new QueryParamML(ParamTypeML.String, "INR"),
                   new QueryParamML(ParamTypeML.Guid, Guid.Empty.ToString()),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, ""),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, sub_party),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, sub_party_grp)
                   );
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.ERROR, error);
                // Unlike the other readers here, an empty result is an ERROR, "Data Not Exist".
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.ERROR, "Data Not Exist");

                // due_days is created as an int column, so the fractional day count from TotalDays
                // loses its fraction when stored. Due dates in the future give negative values.
                ds.Tables[0].Columns.Add("due_days", typeof(int));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Debit-side bills have both outstanding amounts negated, so debit and credit
                    // rows carry opposite signs. Example: a Dr bill with 1200 outstanding is
                    // returned as -1200.
                    if (ABConvert.ToString(dr["debit_credit"]) == "Dr")
                    {
                        dr["outstanding_lc"] = -1 * ABConvert.ToDouble(dr["outstanding_lc"]);
                        dr["outstanding_fc"] = -1 * ABConvert.ToDouble(dr["outstanding_fc"]);
                    }
                    dr["due_days"] = DateTime.Now.Subtract(ABConvert.ToDateTime(dr["due_date"])).TotalDays;
                }
                retObj.JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetPaymentDunes" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The menu type is fixed to INT_INVESTMENT; no context lookup or exception handling is
        /// done here.
        /// </summary>
        public ABServiceRetObject Display_Investment(string id)
        {
            return FABDataService.Display_Investment(AbMenuMaster.INT_INVESTMENT, id);
        }

        /// <summary>
        /// This is the standard wrapper: a null context returns the initial object, and any
        /// exception is logged and returned as ERROR.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Investment(bool is_new_mode, AbIInvestmentMaster master)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.SaveUpdate_Investment(apiData, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SaveUpdate_Investment" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Runs the UndoAdhoc statement for one party, limited to rows updated on one calendar day
        /// when for_date is not blank.
        /// </summary>
        public ABServiceRetObject UndoAdhoc(string party_id, string for_date)
        {
            // Null arguments are refused before any context lookup; an empty for_date is accepted
            // and means no date filter.
            if (party_id == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : party_id");
            if (for_date == null) return new ABServiceRetObject(APIReturnCode.PARAMETER_INVALID, "Invalid Input : for_date");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");

            List<SetDataInfo> lstSmql = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;

                string condition = "";
                // The date is split into separate year, month and day comparisons on updated_at,
                // so the time of day is ignored. Example: a for_date on day 5 of month 3 adds year
                // = that year, month = 3 and day = 5.
                if (!string.IsNullOrWhiteSpace(for_date))
                {
                    DateTime d = ABConvert.ToDateTimeFromString(for_date);
                    condition += " and year(updated_at) = " + d.Year +
                                    " and month(updated_at) = " + d.Month +
                                    " and day(updated_at) = " + d.Day + " ";
                }

                lstSmql.Add(new SetDataInfo(DatabaseType.Online,
                                DataAccess.SetQuerySubType.UndoAdhoc,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, party_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, condition)));

                return DataAccess.SetData(apiData, lstSmql);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: Save_GridConfig" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The menu type is fixed to INT_CHEQUE_RETURN; is_new_mode and the info object go to
        /// FABDataService unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ChequeReturn(bool is_new_mode, AbChequeReturnInfo info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.SaveUpdate_ChequeReturn(apiData, AbMenuMaster.INT_CHEQUE_RETURN, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: SaveUpdate_ChequeReturn" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Unlike Display_PDC and Display_Investment, this resolves the caller context first and
        /// passes it to FABDataService with the id.
        /// </summary>
        public ABServiceRetObject Display_ChequeReturn(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false);
                if (apiData == null)
                    return retObj;
                return FABDataService.Display_ChequeReturn(apiData, id);
                
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: Display_ChequeReturn" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
