/*
 * Implements ABDataService operations that read, reshape and write accounting data for the
 * enterprise and company resolved from the current call. Most operations follow one pattern:
 * pre-build a Fail result, resolve APIExtendedData from it and return that result if resolution
 * yields null, run a query or delegate to FABDataService or FABFinancePosting, and turn any
 * exception into a logged Fail result naming the operation. The reads implemented here return JSON
 * in JsonDataTable, built either from a reshaped DataTable or from populated entity objects.
 * Writes are queued as SetDataInfo entries and executed through DataAccess.SetData. Several
 * pass-through operations skip the context lookup and the try block and return whatever the helper
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Web;
using ABGeneral;
using Integration;
using RestSharp.Extensions;

using System.ServiceModel;
using System.Net.Http;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Builds a side-by-side ledger of a party's outstanding-bill entries. Rows of the
        /// PartyBalance voucher type are grouped by calendar day of updated_at, and within each day
        /// debit entries fill the Dr columns while credit entries fill the Cr columns of the same
        /// rows, in order. Only a null party_id is rejected; an empty string still reaches the
        /// query.
        /// </summary>
        public ABServiceRetObject DisplayAdhoc(string party_id)
        {
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_id");
            }
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                // Resolves the enterprise and company context for this call. A null result ends
                // the call with _ret_srv, the Fail result built just above and handed to
                // GetExtendedData.
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                string _error = string.Empty;
                // Of the values placed inside quotes, only party_id passes through
                // MySqlHelper.EscapeString. The voucher type is compared with the integer from
                // GetHashCode on AbMenuMaster.PartyBalance. Ordering by updated_at makes the rows
                // of one day arrive together and in time order, and that order decides how debits
                // and credits are paired below.
                DataSet ds = FABDataService.GetMisc(ex_data, @"select b.updated_at, b.vno, b.vdate, b.bill_no, b.bill_date, b.amount, b.debit_credit "
                + @" from et_bill_outstanding b "
                + @" where b.enterprise_id = '" + ex_data.enterprise_id + @"' and b.company_id = '" + ex_data.company_id + @"' and b.party_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(party_id) + @"' and b.vtype = " + AbMenuMaster.PartyBalance.GetHashCode() + @" Order By b.updated_at ", DatabaseType.Online, out _error, true);
                // A non-empty error text from the query takes priority over any data and becomes
                // the Fail message.
                if (!string.IsNullOrWhiteSpace(_error))
                    return (new ABServiceRetObject(APIReturnCode.Fail, _error));

                // No matching rows counts as success, with an empty message and no JsonDataTable.
                // Display_Currency instead reports NoRecordFound for the same situation.
                if (ABConvert.IsEmptyDataSet(ds))
                    return (new ABServiceRetObject(APIReturnCode.OK, ""));


                // Output shape: each row carries at most one debit entry (Dr columns) and one
                // credit entry (Cr columns) for the same day. UpdatedAt holds dd/MM/yyyy day text
                // rather than a DateTime.
                DataTable tab = new DataTable();
                tab.Columns.Add("UpdatedAt");
                tab.Columns.Add("DrVNo");
                tab.Columns.Add("DrVDate", typeof(DateTime));
                tab.Columns.Add("DrBillNo");
                tab.Columns.Add("DrBillDate", typeof(DateTime));
                tab.Columns.Add("DrAmount", typeof(double));
                tab.Columns.Add("CrVNo");
                tab.Columns.Add("CrVDate", typeof(DateTime));
                tab.Columns.Add("CrBillNo");
                tab.Columns.Add("CrBillDate", typeof(DateTime));
                tab.Columns.Add("CrAmount", typeof(double));

                // Maps day text to that day's debit and credit rows. Because the key drops the
                // time part, several updates on one day share a single group.
                Dictionary<string, tempAdhoc> temp = new Dictionary<string, tempAdhoc>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string updatedAt = ABConvert.ToDateTime(dr["updated_at"]).ToString("dd/MM/yyyy");
                    if (!temp.ContainsKey(updatedAt))
                        temp.Add(updatedAt, new tempAdhoc());

                    // A debit_credit of 0 is treated as debit; any other value sends the row to
                    // the credit list.
                    if (ABConvert.ToInt32(dr["debit_credit"]) == 0)
                        temp[updatedAt].lstDr.Add(dr);
                    else
                        temp[updatedAt].lstCr.Add(dr);
                }

                // k tracks the table row that the next credit of the current day should fill.
                int k = 0;
                foreach (string l in temp.Keys)
                {
                    // Each debit of the day becomes a new row with only UpdatedAt and the Dr
                    // columns set.
                    foreach (DataRow dr in temp[l].lstDr)
                    {
                        DataRow r = tab.NewRow();
                        r["UpdatedAt"] = l;
                        r["DrVNo"] = dr["vno"];
                        r["DrVDate"] = dr["vdate"];
                        r["DrBillNo"] = dr["bill_no"];
                        r["DrBillDate"] = dr["bill_date"];
                        r["DrAmount"] = dr["amount"];

                        tab.Rows.Add(r);
                    }
                    // Once the debits are appended, this is the index of the day's first debit
                    // row, so credits start pairing from there. Example: 4 rows already in the
                    // table plus 2 debits for this day gives 6 rows and k = 4.
                    k = tab.Rows.Count - temp[l].lstDr.Count;
                    // i counts credits from 1 so it can be compared with the number of debits for
                    // the day.
                    int i = 1;
                    foreach (DataRow dr in temp[l].lstCr)
                    {
                        DataRow r = null;

                        // Credit number i reuses the i-th debit row of the day while such a row
                        // exists; extra credits get their own rows with empty Dr columns.
                        // Continuing the example with 3 credits, the first two fill rows 4 and 5
                        // and the third adds row 6. With 3 debits and 1 credit instead, the last
                        // two debit rows keep empty Cr columns.
                        if (i <= temp[l].lstDr.Count)
                            r = tab.Rows[k];
                        else
                        {
                            r = tab.NewRow();
                            r["UpdatedAt"] = l;
                            tab.Rows.Add(r);
                        }

                        // k keeps advancing past the debit rows, but once i exceeds the debit
                        // count the branch above no longer reads it.
                        k++;
                        i++;
                        r["CrVNo"] = dr["vno"];
                        r["CrVDate"] = dr["vdate"];
                        r["CrBillNo"] = dr["bill_no"];
                        r["CrBillDate"] = dr["bill_date"];
                        r["CrAmount"] = dr["amount"];
                    }
                }

                // Serializes the paired table onto the pre-built result, which ReturnOK then
                // receives.
                _ret_srv.JsonDataTable = ABConvert.DataTableToJSon(tab);
                return AbGeneralFunction.ReturnOK((_ret_srv));
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported to the caller as Fail, with the operation
                // name and the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: DisplayAdhoc " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists pending post-dated or bounced cheque entries as AbLedgerDetail objects for the
        /// context's enterprise and company, optionally narrowed to one branch and one voucher
        /// type. location_id, vid and vdate must be non-null. payment_type is not checked, and
        /// values other than PDC and BounceCheque add no voucher-type filter.
        /// </summary>
        public ABServiceRetObject GetPendingPDC(string location_id, string vid, string vdate, AbPaymentVoucherType payment_type)
        {
            if (location_id == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: location_id");
            if (vid == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vid");
            if (vdate == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vdate");

            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                string _error = string.Empty;
                string _extra = string.Empty;
                // _extra is raw SQL spliced into the stored query through a ReplaceInQuery
                // parameter, so each fragment starts with " and". The branch filter applies only
                // when the company setup is multi-location; otherwise location_id is ignored,
                // though it must still be non-null.
                if (ServerStatic.GetCompanyGeneralSetup(ex_data).is_multi_location == true)
                    _extra += " and rec_det.branch_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(location_id) + "' ";

                // PDC and BounceCheque map to the PDC and BouncedCheque voucher-type codes. Any
                // other payment type adds no vtype condition and leaves filtering to the stored
                // query.
                if(payment_type == AbPaymentVoucherType.PDC)
                    _extra += " and rec_det.vtype = " +  AbMenuMaster.PDC.GetHashCode();
                else if(payment_type == AbPaymentVoucherType.BounceCheque)
                    _extra += " and rec_det.vtype = " + AbMenuMaster.BouncedCheque.GetHashCode();

                // Parameters go in this order: enterprise, company, the extra SQL, the voucher id,
                // then the date. Stripping the text of Guid.Empty from vid turns an empty-guid id
                // into an empty string before it is bound as a Guid parameter.
                DataSet ds = DataAccess.GetData(ex_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingPDC, out _error
                            , new QueryParamML(ParamTypeML.Guid, ex_data.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ex_data.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, _extra)
                            , new QueryParamML(ParamTypeML.Guid, vid.Replace(Guid.Empty.ToString(), ""))
                            , new QueryParamML(ParamTypeML.Date, vdate));
                if (!string.IsNullOrWhiteSpace(_error))
                    return (new ABServiceRetObject(APIReturnCode.Fail, _error));

                if (ABConvert.IsEmptyDataSet(ds))
                    return (new ABServiceRetObject(APIReturnCode.OK, ""));

                List<AbLedgerDetail> lst = new List<AbLedgerDetail>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbLedgerDetail ent = new AbLedgerDetail();
                    // The single amount column fills both amount_fc and amount_lc, with no rate
                    // applied.
                    ent.amount_fc = ABConvert.ToDouble(dr["amount"]);
                    ent.amount_lc = ABConvert.ToDouble(dr["amount"]);
                    ent.bank_date = ABConvert.ToDateTimeString(dr["dated"]);
                    ent.benificiery = "";
                    // A row whose vtype equals the PDC code is marked credit; every other vtype is
                    // marked debit.
                    ent.debit_credit = ABConvert.ToInt32(dr["vtype"]) == AbMenuMaster.PDC.GetHashCode() ? AbDebitCredit.Cr : AbDebitCredit.Dr;
                    ent.ledger.SetValue(dr["gl_id"], dr["gl_name"]);

                    ent.ledger_info.nature_type = (AbLedgerNature)ABConvert.ToInt32(dr["nature_type"]);
                    ent.ledger_info.code = ABConvert.ToString(dr["gl_code"]);
                    ent.ledger_info.is_party = FABDataService.IsParty(ex_data, ent.ledger_info.nature_type, ent.ledger.id);
                    ent.ledger_info.cash_bank_type = (AbCashBankType)ABConvert.ToInt32(dr["cash_bank_type"]);
                    // Five flags are created up front so the indexed assignments below have slots
                    // to write into. A column value of 1 sets a flag, and anything else clears it.
                    ent.ledger_info.attribute_applicable = new List<bool>() { false, false, false, false, false };
                    ent.ledger_info.attribute_applicable[0] = ABConvert.ToInt32(dr["attribute1_applicable"]) == 1 ? true : false;
                    ent.ledger_info.attribute_applicable[1] = ABConvert.ToInt32(dr["attribute2_applicable"]) == 1 ? true : false;
                    ent.ledger_info.attribute_applicable[2] = ABConvert.ToInt32(dr["attribute3_applicable"]) == 1 ? true : false;
                    ent.ledger_info.attribute_applicable[3] = ABConvert.ToInt32(dr["attribute4_applicable"]) == 1 ? true : false;
                    ent.ledger_info.attribute_applicable[4] = ABConvert.ToInt32(dr["attribute5_applicable"]) == 1 ? true : false;

                    ent.pdc_detail.SetValue(dr["id"]);
                    ent.party.SetValue(dr["party_id"], dr["party_name"]);
                    ent.bank_ref.SetValue(dr["bank_id"], dr["bank_name"]);
                    ent.remark = ABConvert.ToString(dr["remark"]);
                    ent.tender_no = ABConvert.ToString(dr["cheque_no"]);
                    lst.Add(ent);
                }

                // An empty list cannot reach this point because an empty data set already returned
                // OK. The JSON lists the entries in row order.
                _ret_srv.JsonDataTable = ABConvert.ClassToJson(lst);
                return AbGeneralFunction.ReturnOK((_ret_srv));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: GetPendingPDC " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Forwards the GSTIN straight to the TaxPro e-invoice integration and converts its answer
        /// through ReturnFromIntegration. No context lookup, null check or exception handling
        /// happens here.
        /// </summary>
        public ABServiceRetObject GSTNAllowedForEInvoice(string user_gstin)
        {
            return FABDataService.ReturnFromIntegration(Integration.GSPIntegrationService.TaxPro.EInvoice.GSTNAllowedForEInvoice(user_gstin));
        }

        #region Financial Posting

        /// <summary>
        /// Deserializes jsondata into the voucher class that matches VType, hands it to
        /// FABFinancePosting.SaveFinancialPosting and returns that call's result. Several types
        /// share one class; for example, every invoice and note type uses AbIInvoice. The
        /// opening-balance types expect a JSON array.
        /// </summary>
        public ABServiceRetObject ShowFinancialPosting(AbMenuMaster VType, string jsondata)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            // Null, empty or whitespace jsondata is rejected before any context lookup.
            if (jsondata == null || string.IsNullOrWhiteSpace(jsondata))
                return (new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : jsondata"));

            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                // voucher stays null for any VType not listed in the switch, so an unsupported
                // type ends as InvalidData rather than as an exception.
                object voucher = null;
                switch (VType)
                {
                    case AbMenuMaster.Sales:
                    case AbMenuMaster.SalesInvoice:
                    case AbMenuMaster.RetailInvoice:
                    case AbMenuMaster.PurchaseBill:
                    case AbMenuMaster.TaxableRetailInvoice:
                    case AbMenuMaster.ImportInvoice:
                    case AbMenuMaster.ExportInvoice:
                    case AbMenuMaster.DebitNote:
                    case AbMenuMaster.CreditNote:
                    case AbMenuMaster.DebitVoucher:
                    case AbMenuMaster.CreditVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbIInvoice), jsondata) as AbIInvoice;
                        break;
                    case AbMenuMaster.DeliveryChallan:
                    case AbMenuMaster.PurchaseRequisition:
                        voucher = ABConvert.JsonToClass(typeof(AbIDelivery), jsondata) as AbIDelivery;
                        break;
                    case AbMenuMaster.MarketPlacePayment:
                        voucher = ABConvert.JsonToClass(typeof(AbIMarketPlacePayment), jsondata) as AbIMarketPlacePayment;
                        break;
                    case AbMenuMaster.POSInvoice:
                        voucher = ABConvert.JsonToClass(typeof(AbIPOSInvoice), jsondata) as AbIPOSInvoice;
                        break;
                    case AbMenuMaster.Receipt:
                    case AbMenuMaster.PaymentVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbIPartyPayment), jsondata) as AbIPartyPayment;
                        break;
                    case AbMenuMaster.ExpenseJournalVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbIExpenseJournalVoucher), jsondata) as AbIExpenseJournalVoucher;
                        break;
                    case AbMenuMaster.PDC:
                    case AbMenuMaster.PDCReversal:
                    case AbMenuMaster.BouncedCheque:
                    case AbMenuMaster.BouncedChequeReversal:
                    case AbMenuMaster.StopCheque:
                        voucher = ABConvert.JsonToClass(typeof(AbIPaymentVoucher), jsondata) as AbIPaymentVoucher;
                        break;
                    case AbMenuMaster.ACC_JOURNAL:
                    case AbMenuMaster.JournalVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbIJournalVoucher), jsondata) as AbIJournalVoucher;
                        break;
                    case AbMenuMaster.ChitEntry:
                        voucher = ABConvert.JsonToClass(typeof(AbIMYMAdjustmentEntry), jsondata) as AbIMYMAdjustmentEntry;
                        break;
                    case AbMenuMaster.TransferJournalVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbITransferJournalVoucher), jsondata) as AbITransferJournalVoucher;
                        break;
                    case AbMenuMaster.InterBranchFundVoucher:
                        voucher = ABConvert.JsonToClass(typeof(AbInterBranchFundTransfer), jsondata) as AbInterBranchFundTransfer;
                        break;
                    case AbMenuMaster.ExpenseClaimProcess:
                        voucher = ABConvert.JsonToClass(typeof(AbIExpenseClaimProcess), jsondata) as AbIExpenseClaimProcess;
                        break;
                    case AbMenuMaster.GSTAdjustment:
                        voucher = ABConvert.JsonToClass(typeof(AbIGSTAdjustmentVoucher), jsondata) as AbIGSTAdjustmentVoucher;
                        break;
                    case AbMenuMaster.POSOrderBill:
                        voucher = ABConvert.JsonToClass(typeof(AbIPOSOrder), jsondata) as AbIPOSOrder;
                        break;
                    case AbMenuMaster.POSPaymentSettlement:
                        voucher = ABConvert.JsonToClass(typeof(AbIPOSPayment), jsondata) as AbIPOSPayment;
                        break;
                    case AbMenuMaster.POSTenderSettlement:
                        voucher = ABConvert.JsonToClass(typeof(AbIPOSTenderSettlement), jsondata) as AbIPOSTenderSettlement;
                        break;

                    case AbMenuMaster.Order:
                        voucher = ABConvert.JsonToClass(typeof(AbOrder), jsondata) as AbOrder;
                        break;
                    case AbMenuMaster.InterBranchIssue:
                    case AbMenuMaster.InterBranchReceipt:
                    case AbMenuMaster.InterBranchPayment:
                        voucher = ABConvert.JsonToClass(typeof(AbIInterBranch), jsondata) as AbIInterBranch;
                        break;
                    case AbMenuMaster.OpeningPartyBalance:
                    case AbMenuMaster.OpeningGSTINSetup:
                        voucher = ABConvert.JsonToClass(typeof(List<AbIOpeningBillsOutstanding>), jsondata) as List<AbIOpeningBillsOutstanding>;
                        break;
                    case AbMenuMaster.OpeningLedgerBalance:
                        voucher = ABConvert.JsonToClass(typeof(List<AbIOpeningFinancial>), jsondata) as List<AbIOpeningFinancial>;
                        break;
                }
                // Also catches JSON for which JsonToClass returns null or an object that fails the
                // as cast to the requested type.
                if (voucher == null)
                    return (new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : jsondata"));

                // Each call gets a newly generated GUID string and the Approved status. The
                // remaining flag arguments are fixed here, so callers cannot vary them.
                return FABFinancePosting.SaveFinancialPosting(ex_data, VType, false, System.Guid.NewGuid().ToString(), voucher, AbApprovalStatus.Approved, null, true);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: ShowFinancialPosting" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Bank Statement

        /// <summary>
        /// Deletes bank statement log entries for one bank between two dates, optionally limited to
        /// one branch, by queuing one DeleteBankStatement operation and executing it through
        /// DataAccess.SetData. Only branch_id gets null handling here; bank_id and the date strings
        /// go to the converters and the query as received.
        /// </summary>
        public ABServiceRetObject DeleteBankStatement(string bank_id, string branch_id, string from_date, string to_date)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");

            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                // A null or empty branch_id means all branches, so no branch condition is added.
                if (branch_id == null)
                    branch_id = "";
                string _extra = string.Empty;
                // The fragment is spliced into the query text, with branch_id escaped.
                if (branch_id != "")
                    _extra += "And log_bank_statement.branch_id='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(branch_id) + "'";
                // Both bounds are cut to midnight of their day. Example: a to_date of the 20th at
                // 18:00 becomes the 20th at 00:00, so whether entries later that day are deleted
                // depends on the comparison in the stored query.
                DateTime dt_fromdate = ABConvert.ToDateTimeFromString(from_date);
                dt_fromdate = new DateTime(dt_fromdate.Year, dt_fromdate.Month, dt_fromdate.Day, 0, 0, 0);
                DateTime dt_todate = ABConvert.ToDateTimeFromString(to_date);
                dt_todate = new DateTime(dt_todate.Year, dt_todate.Month, dt_todate.Day, 0, 0, 0);
                var list = new List<SetDataInfo>();

                // Parameters go in this order: enterprise, company, bank, from date, to date, then
                // the extra SQL.
                list.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.DeleteBankStatement,
                    new QueryParamML(ParamTypeML.Guid, ex_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ex_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, bank_id),
                    new QueryParamML(ParamTypeML.DateTime, dt_fromdate),
                    new QueryParamML(ParamTypeML.DateTime, dt_todate),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, _extra)));
                // The result of SetData is returned as is.
                return DataAccess.SetData(ex_data, list);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: DeleteBankStatement" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Currency
        /// <summary>
        /// Returns one currency's id, name, code, symbol and decimal digits as JSON, after checking
        /// that the user may list currencies.
        /// </summary>
        public ABServiceRetObject Display_Currency(string id)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            if (id == null)
                return (new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id"));
            AbCurrency ent = new AbCurrency();

            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                // The permission result replaces _ret_srv, so on success the JSON is attached to
                // that OK result; any other code is returned unchanged.
                _ret_srv = FABConfigurationService.CheckForUserPermission(ex_data, AbMenuMaster.Currency, AbDocumentRightBasedAction.List);
                if (_ret_srv.ReturnCode != APIReturnCode.OK)
                    return (_ret_srv);

                string _error = string.Empty;
                DataSet ds = DataAccess.GetData(ex_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstCurrency, out _error
                           , new QueryParamML(ParamTypeML.Guid, ex_data.enterprise_id)
                           , new QueryParamML(ParamTypeML.Guid, ex_data.company_id)
                           , new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(_error))
                    return (new ABServiceRetObject(APIReturnCode.Fail, _error));

                // Unlike DisplayAdhoc and GetPendingPDC, an id with no matching row is reported as
                // NoRecordFound.
                if (ABConvert.IsEmptyDataSet(ds))
                    return (new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found"));


                // Only the first row is read; any further rows for the same id are ignored.
                DataRow dr = ds.Tables[0].Rows[0];
                ent.id = ABConvert.ToString(dr["id"]);
                ent.name = ABConvert.ToString(dr["name"]);
                ent.code = ABConvert.ToString(dr["code"]);
                ent.currency_symbol = ABConvert.ToString(dr["symbol"]);
                ent.decimal_digit = ABConvert.ToInt32(dr["decimal_digit"]);

                _ret_srv.JsonDataTable = ABConvert.ClassToJson(ent);
                return AbGeneralFunction.ReturnOK((_ret_srv));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: Display_Currency" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves the call context and delegates the insert or update of a currency code and its
        /// decimal digits to FABDataService, with is_new_mode choosing between the two.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Currency(bool is_new_mode, string code, int decimal_digit)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                return (FABDataService.SaveUpdate_Currency(ex_data, is_new_mode, code, decimal_digit));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_Currency" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes straight through to FABDataService without resolving the context or catching
        /// exceptions here; both are left to the helper.
        /// </summary>
        public ABServiceRetObject DisplayCurrencyConversionRate(string master_id)
        {
            return (FABDataService.Display_CurrencyConversionRate(master_id));
        }

        /// <summary>
        /// Same pass-through pattern; effective_from is forwarded unparsed.
        /// </summary>
        public ABServiceRetObject GetLatestCurrencyConversionRate(string effective_from)
        {
            return (FABDataService.GetLatestCurrencyConversionRate(effective_from));
        }

        /// <summary>
        /// Forwards both the currency code and effective_from unchanged to the helper.
        /// </summary>
        public ABServiceRetObject GetCurrencyConversionRate(string currency_code, string effective_from)
        {
            return (FABDataService.GetCurrencyConversionRate(currency_code, effective_from));
        }

        /// <summary>
        /// Unlike the other save wrappers, this one runs the write itself. The helper receives the
        /// empty list, and its result decides whether SetData runs on that list. A non-OK result
        /// returns before anything in the list is executed.
        /// </summary>
        public ABServiceRetObject SaveUpdate_CurrencyConversionRate(bool is_new_mode, AbCurrencyConversionRate rate_master)
        {
            var list = new List<SetDataInfo>();
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                _ret_srv = FABDataService.SaveUpdate_CurrencyConversionRate(ex_data, is_new_mode, rate_master, list);
                if (_ret_srv.ReturnCode != APIReturnCode.OK)
                    return (_ret_srv);

                return (DataAccess.SetData(ex_data, list));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_CurrencyConversionRate" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Expense Head Master
        /// <summary>
        /// Forwards the id with the ExpenseHeadMaster menu code; no context lookup or exception
        /// handling happens here.
        /// </summary>
        public ABServiceRetObject Display_ExpenseHeadMaster(string id)
        {
            return FABDataService.Display_ExpenseHeadMaster(AbMenuMaster.ExpenseHeadMaster, id);
        }

        /// <summary>
        /// Adds only the context lookup and exception wrapping; the insert or update of the
        /// single-line master is done by FABDataService.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ExpenseHeadMaster(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                return (FABDataService.SaveUpdate_ExpenseHeadMaster(ex_data, is_new_mode, master));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_ExpenseHeadMaster" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Bank Ref
        /// <summary>
        /// Forwards the id with the BankRef menu code, in the same pass-through form as the expense
        /// head display.
        /// </summary>
        public ABServiceRetObject Display_BankRef(string id)
        {
            return FABDataService.Display_BankRef(AbMenuMaster.BankRef, id);
        }

        /// <summary>
        /// Same wrapper as the expense head save, with the master handed to the bank reference
        /// helper.
        /// </summary>
        public ABServiceRetObject SaveUpdate_BankRef(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                return (FABDataService.SaveUpdate_BankRef(ex_data, is_new_mode, master));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_BankRef" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Expense Journal Voucher
        /// <summary>
        /// The id comes first and the menu code second here, the reverse of the expense head and
        /// bank ref display helpers.
        /// </summary>
        public ABServiceRetObject Display_ExpenseJournalVoucher(string id)
        {
            return FABDataService.Display_ExpenseJournalVoucher(id, AbMenuMaster.ExpenseJournalVoucher);
        }

        /// <summary>
        /// Passes ExpenseJournalVoucher as the menu code along with the mode and the voucher, after
        /// the usual context lookup.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ExpenseJournalVoucher(bool is_new_mode, AbIExpenseJournalVoucher expense_journal_voucher)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);

                return (FABDataService.SaveUpdate_ExpenseJournalVoucher(ex_data, AbMenuMaster.ExpenseJournalVoucher, is_new_mode, expense_journal_voucher));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_ExpenseJournalVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region GST Classification

        /// <summary>
        /// Same wrapper pattern: context lookup, delegation to FABDataService, and a logged Fail
        /// result on exception.
        /// </summary>
        public ABServiceRetObject SaveUpdate_GSTClassification(bool is_new_mode, AbIGSTClassification info)
        {
            ABServiceRetObject _ret_srv = new ABServiceRetObject(APIReturnCode.Fail, "Error");
            try
            {
                APIExtendedData ex_data = APIExtendedData.GetExtendedData(_ret_srv, false);
                if (ex_data == null)
                    return (_ret_srv);
               
                return (FABDataService.SaveUpdate_GSTClassification(ex_data, is_new_mode, info));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Fail, "API: SaveUpdate_GSTClassification" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion


    }
}
