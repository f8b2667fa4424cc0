/*
 * Saves opening party bills and opening ledger balances, imported bank statement lines, orders
 * pulled from an order service or a Shopify store, and a set of vouchers and masters. Most methods
 * validate their input, build a list of SetDataInfo write commands, and pass the whole list to
 * DataAccess.SetData in one call; SaveShopifyOrder only appends to a list the caller runs. Where
 * earlier rows are replaced, their delete commands are queued ahead of the inserts in the same
 * list. Several vouchers hand their table names and posting kind to SaveRecordDocument, and some
 * also pass a callback that queues SaveBillOutstanding into the same list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using Integration;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// Opening balances (party bills and ledger balances), bank statements, pulled marketplace
    /// orders, and the remaining vouchers and masters kept field by field.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Opening bills and balances

        /// <summary>
        /// The bills parties owe or are owed when the books start, one row each
        /// (et_opening_bill_outstanding: id, updated_at, enterprise_id, company_id, vid, vtype,
        /// location_id, party_id, bill_id, bill_no, bill_date, due_date, currency_code, conv_rate,
        /// debit_credit, outstanding_fc, outstanding_lc, salesman_id, agent_id, vdate), each also
        /// open in the party's bills so payments settle it. A party's earlier openings at the
        /// location are replaced; a bill number stands once per party.
        /// </summary>
        internal static ABServiceRetObject SaveOpeningBillsOutstanding(APIExtendedData apiData, bool is_new_mode, string master_id, AbMenuMaster voucher_type, List<AbIOpeningBillsOutstanding> lstBills)
        {
            // A null list is rejected before any other check; null entries inside a list are only
            // filtered out further down.
            if (lstBills == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstBills");
            }
            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
            }
            // A new save needs the Add right on the given menu and an edit needs the Edit right; a
            // failed check is returned as it came back.
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, voucher_type, is_new_mode ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Edit);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // A missing or invalid master_id gets a fresh Guid, so a first save starts a new
            // opening document. Passing the returned IDValue back on later saves keeps the same
            // vid on the rows.
            if (!AbValidateData.IsValidGUID(master_id)) master_id = Guid.NewGuid().ToString();

            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            // Opening rows are dated the day before the books start, so a book start on the first
            // of a month dates them on the last day of the month before.
            string opening_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(general.book_start_date).AddDays(-1));
            // Null bills are dropped here, so the count written to the edit log counts only real
            // bills.
            List<AbIOpeningBillsOutstanding> bills = lstBills.Where(b => b != null).ToList();
            foreach (AbIOpeningBillsOutstanding b in bills)
            {
                // The checks stop at the first bad bill and nothing is queued or written. Defaults
                // already filled into earlier bills in this loop stay on those objects.
                if (b.party == null || !AbValidateData.IsValidGUID(b.party.id)) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Party cannot be left blank");
                if (string.IsNullOrWhiteSpace(b.bill_no)) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Bill No. cannot be left blank");
                // A bill needs at least one of its two amounts. When one amount is zero, it is
                // worked out from the other on the next lines.
                if (b.outstanding_fc == 0 && b.outstanding_lc == 0) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Outstanding of bill " + b.bill_no + " cannot be zero");
                if (b.location == null || !AbValidateData.IsValidGUID(b.location.id)) b.location = new AbIIDValue(general.company_default_location_id, "");
                // A zero rate becomes 1, which also keeps the division on the next line off zero.
                if (b.conversion_rate == 0) b.conversion_rate = 1;
                // The foreign amount is the local amount divided by the rate and is not rounded.
                // For example, 8000 local at rate 80 gives 100 foreign.
                if (b.outstanding_fc == 0) b.outstanding_fc = b.outstanding_lc / b.conversion_rate;
                // The local amount is the foreign amount times the rate, rounded to 2 places. For
                // example, 10.5 at rate 3.333 is 34.9965, which is stored as 35.
                if (b.outstanding_lc == 0) b.outstanding_lc = Math.Round(b.outstanding_fc * b.conversion_rate, 2);
                if (string.IsNullOrWhiteSpace(b.bill_date)) b.bill_date = opening_date;
                // A bill_id that is given is kept, so a re-save keeps the same bill identity. A
                // fresh Guid is made only when it is missing.
                if (!AbValidateData.IsValidGUID(b.bill_id)) b.bill_id = Guid.NewGuid().ToString();
            }
            // Bills are keyed on the party Guid plus the bill number, trimmed and upper-cased,
            // across all locations in the list. So "inv-1" and " INV-1 " clash for one party but
            // not for two parties. Only the first clashing group is reported.
            var duplicate = bills.GroupBy(b => ABConvert.ToGuid(b.party.id) + "|" + b.bill_no.Trim().ToUpperInvariant()).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
            {
                return new ABServiceRetObject(APIReturnCode.FieldValueReapeting, "Bill No. " + duplicate.First().bill_no + " is given twice for one party");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // One delete is queued per party and location pair in the list, ahead of every insert.
            // Parties left out of the list keep their earlier openings. When the company is not
            // multi-location, the location is passed as an empty string.
            foreach (var g in bills.GroupBy(b => new { party = ABConvert.ToGuid(b.party.id), location = ABConvert.ToGuid(b.location.id) }))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.DeleteEtOpeningBillsOutstanding,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, g.Key.party), new QueryParamML(ParamTypeML.String, general.is_multi_location ? g.Key.location.ToString() : "")));
            }
            foreach (AbIOpeningBillsOutstanding b in bills)
            {
                // Each opening row gets a new row id on every save. The enum's GetHashCode gives
                // its integer value for vtype. A blank due date falls back to the bill date.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtOpeningBillsOutstanding,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master_id),
                    new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, b.location.id),
                    new QueryParamML(ParamTypeML.Guid, b.party.id),
                    new QueryParamML(ParamTypeML.Guid, b.bill_id),
                    new QueryParamML(ParamTypeML.String, b.bill_no, 50),
                    new QueryParamML(ParamTypeML.Date, b.bill_date),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(b.due_date) ? b.bill_date : b.due_date),
                    new QueryParamML(ParamTypeML.String, b.currency, 10),
                    new QueryParamML(ParamTypeML.Decimal, b.conversion_rate),
                    new QueryParamML(ParamTypeML.Int, (int)b.debit_credit),
                    new QueryParamML(ParamTypeML.Decimal, b.outstanding_fc),
                    new QueryParamML(ParamTypeML.Decimal, b.outstanding_lc),
                    new QueryParamML(ParamTypeML.Guid, b.salesman == null ? "" : b.salesman.id),
                    new QueryParamML(ParamTypeML.Guid, b.agent == null ? "" : b.agent.id),
                    new QueryParamML(ParamTypeML.Date, opening_date)));
                // Each opening bill is also queued as an approved bill outstanding under the same
                // vid, with voucher number "Opening" and the opening date, so later payments can
                // settle it.
                AbIBillOutstanding open = new AbIBillOutstanding();
                open.vid = master_id;
                open.vno = "Opening";
                open.vdate = opening_date;
                // There is no detail line behind an opening, so detail_id is the empty Guid.
                open.detail_id = Guid.Empty.ToString();
                open.bill_id = b.bill_id;
                open.bill_no = b.bill_no;
                open.bill_date = b.bill_date;
                // Here the due date is copied as given, even when blank; only the opening row
                // above falls back to the bill date.
                open.due_date = b.due_date;
                open.location_id = b.location.id;
                open.party_id = b.party.id;
                open.sub_party_id = "";
                open.salesman_id = b.salesman == null ? "" : b.salesman.id;
                open.outstanding_type = AbBillOutstandingType.BillOutstanding;
                open.remark = "Opening";
                // SetAmount receives the foreign amount, the rate and the side; the local amount
                // computed above is not passed here.
                open.SetAmount(b.outstanding_fc, b.conversion_rate, b.debit_credit);
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtBillOutstanding, BillOutstandingParams(apiData, voucher_type, open, b.currency, AbApprovalStatus.Approved)));
            }
            // The edit log receives the same command list before SetData runs, and its detail text
            // is the count of bills saved.
            SaveEditLog(apiData, voucher_type, master_id, "Opening", is_new_mode ? ABTransactionActionType.Add : ABTransactionActionType.Modify, bills.Count + " bills", "", lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            // The opening's master id is returned only on success, so the caller can send it back
            // on the next edit.
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master_id;
            return ret;
        }

        /// <summary>
        /// The ledger balances when the books start, per location: one ledger entry each
        /// (et_transaction_master, as a voucher posts, dated the day before the books start), the
        /// earlier openings of the location replaced. When debits and credits differ, the
        /// difference stands in the finance setup's opening difference ledger.
        /// </summary>
        internal static ABServiceRetObject SaveOpeningFinancial(List<AbIOpeningFinancial> lstInfo, APIExtendedData apiData)
        {
            // The default Error result is the object that GetExtendedData fills when it cannot
            // resolve the caller.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (lstInfo == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstInfo");
            // A null apiData is resolved from the current call context; if that fails, the filled
            // error is returned.
            if (apiData == null)
            {
                apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
            }
            if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
            // Ledger openings always need the Add right on LedgerOpening, with no separate edit
            // check.
            ret = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.LedgerOpening, AbDocumentRightBasedAction.Add);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;

            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            string opening_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(general.book_start_date).AddDays(-1));
            // Null and zero-amount rows are dropped. A list holding only zeros therefore queues no
            // delete either, and it returns Success without clearing any location's openings.
            List<AbIOpeningFinancial> rows = lstInfo.Where(r => r != null && r.amount != 0).ToList();
            foreach (AbIOpeningFinancial r in rows)
            {
                if (!AbValidateData.IsValidGUID(r.ledger_id)) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Ledger cannot be left blank");
                if (!AbValidateData.IsValidGUID(r.location_id)) r.location_id = general.company_default_location_id;
                // A negative amount is stored positive on the other side. For example, -500 Debit
                // becomes 500 Credit.
                if (r.amount < 0)
                {
                    r.amount = -r.amount;
                    r.debit_credit = ABConvertBusiness.ReverseDebitCredit(r.debit_credit);
                }
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // A sub-ledger opens under its ledger (gl_id) with itself as sl_id, as SaveFinancialPosting posts it and the trial balance reads it.
            string error;
            // The sub-ledgers of the company are read once for the whole save. If the query fails,
            // dsSub is empty and every line posts to its own ledger with no sl_id.
            DataSet dsSub = GetMiscParam(apiData, "select id, under_ledger_id from mst_ledger where company_id = @1 and is_subledger = 1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id));
            // Each location is handled as one group. Its earlier openings are deleted through a
            // branch filter appended to the query text, and the key is a Guid, so only Guid text
            // goes into it.
            foreach (var location in rows.GroupBy(r => ABConvert.ToGuid(r.location_id)))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.DeleteEtOpeningFinancial,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, " And branch_id = '" + location.Key + "'")));
                // All lines of one location share one voucher id.
                string vid = Guid.NewGuid().ToString();
                List<AbIOpeningFinancial> lines = location.ToList();
                // The difference is debits minus credits, rounded to 2 places. For example, debits
                // of 1000 and credits of 750 give 250, which is balanced by a 250 credit to the
                // difference ledger; -250 gives a debit instead.
                double difference = Math.Round(lines.Sum(r => IsDebit(r.debit_credit) ? r.amount : -r.amount), 2);
                if (difference != 0)
                {
                    // A missing finance setup, or a difference ledger that is not set, ends the
                    // save with an error.
                    string gl = finance == null ? "" : finance.GetDefaultLedger(ABDefaultLedger.DIFFERENCE_IN_OPENING_BALANCE_ACCOUNT).id;
                    if (!AbValidateData.IsValidGUID(gl))
                    {
                        // This returns before SetData runs, so the commands queued for earlier
                        // locations in the list are not written either.
                        return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Debit and credit differ by " + difference + " and no opening difference ledger is set up");
                    }
                    // The balancing line is added to this location's copy of the lines only. It
                    // carries no party or attributes.
                    lines.Add(new AbIOpeningFinancial { ledger_id = gl, location_id = location.Key.ToString(), amount = Math.Abs(difference), debit_credit = difference > 0 ? AbDebitCredit.Credit : AbDebitCredit.Debit });
                }
                foreach (AbIOpeningFinancial r in lines)
                {
                    // The ledger id is looked up among the sub-ledgers. When it matches, the
                    // parent ledger goes in the gl_id slot and the sub-ledger in the sl_id slot;
                    // otherwise the ledger itself is the gl_id and sl_id is empty.
                    DataRow sub = ABConvert.IsEmptyDataSet(dsSub) ? null : dsSub.Tables[0].Select("id = '" + ABConvert.ToGuid(r.ledger_id) + "'").FirstOrDefault();
                    // The entry posts in the base currency at rate 1, so the same amount fills
                    // both amount slots. It is approved and carries the "Opening Balance"
                    // narration.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveTransactionMaster,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, r.location_id),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.LedgerOpening.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, Guid.Empty),
                        new QueryParamML(ParamTypeML.String, "Opening"),
                        new QueryParamML(ParamTypeML.Date, opening_date),
                        new QueryParamML(ParamTypeML.Guid, sub == null ? r.ledger_id : ABConvert.ToString(sub["under_ledger_id"])),
                        new QueryParamML(ParamTypeML.Guid, sub == null ? "" : r.ledger_id),
                        new QueryParamML(ParamTypeML.Guid, r.party_id),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.String, general.base_currency_code),
                        new QueryParamML(ParamTypeML.Decimal, r.amount),
                        new QueryParamML(ParamTypeML.Int, IsDebit(r.debit_credit) ? (int)AbDebitCredit.Debit : (int)AbDebitCredit.Credit),
                        new QueryParamML(ParamTypeML.String, "Opening Balance"),
                        new QueryParamML(ParamTypeML.Guid, r.attrib_id_1),
                        new QueryParamML(ParamTypeML.Guid, r.attrib_id_2),
                        new QueryParamML(ParamTypeML.Guid, r.attrib_id_3),
                        new QueryParamML(ParamTypeML.Guid, r.attrib_id_4),
                        new QueryParamML(ParamTypeML.Guid, r.attrib_id_5),
                        new QueryParamML(ParamTypeML.String, "", 20),
                        new QueryParamML(ParamTypeML.Date, null),
                        new QueryParamML(ParamTypeML.String, "", 45),
                        new QueryParamML(ParamTypeML.String, "", 45),
                        new QueryParamML(ParamTypeML.Decimal, 1),
                        new QueryParamML(ParamTypeML.Decimal, r.amount),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.Date, null),
                        new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Guid, ""),
                        new QueryParamML(ParamTypeML.Decimal, 1)));
                }
            }
            // When no rows survive the filter, Success is returned without a database call.
            if (lstSetData.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
            return DataAccess.SetData(apiData, lstSetData);
        }

        #endregion

        #region Bank statements and pulled orders

        /// <summary>
        /// Lines of a bank's statement (SaveBankStatement: id, updated_at, enterprise_id,
        /// company_id, bank_id, txn_date, debit_credit, amount, cheque_no, value_date, remark,
        /// trans_id, type, branch_id: the line's, else the branch the statement is saved for), for reconciliation against the bank ledger. A line already
        /// taken (same bank and bank reference) is not taken again; the count taken is returned.
        /// </summary>
        internal static ABServiceRetObject Save_BankStatement(APIExtendedData apiData, string bank_id, List<BankIntegration.ICICI.BankStatement> lstStatement, string branch_id = null)
        {
            // The bank ledger id must be a valid Guid, because both the duplicate lookup and every
            // saved line depend on it.
            if (!AbValidateData.IsValidGUID(bank_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : bank_id");
            }
            string error;
            // All bank references already stored for this bank are loaded. A query error leaves
            // the set empty, so no earlier line is treated as taken.
            DataSet dsOld = GetMiscParam(apiData, "select trans_id from log_bank_statement where company_id = @1 and bank_id = @2 and ifnull(trans_id, '') <> ''", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, bank_id));
            // The set ignores case. Because each new reference is added to it as well, a reference
            // repeated within the same batch is also taken only once.
            HashSet<string> taken = new HashSet<string>(ABConvert.IsEmptyDataSet(dsOld) ? Enumerable.Empty<string>() : dsOld.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r["trans_id"])), StringComparer.OrdinalIgnoreCase);
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            foreach (BankIntegration.ICICI.BankStatement s in lstStatement ?? new List<BankIntegration.ICICI.BankStatement>())
            {
                // Null lines and zero-amount lines are skipped without being counted.
                if (s == null || s.amount == 0) continue;
                // Lines with no bank reference are never treated as duplicates and are always
                // taken.
                if (!string.IsNullOrWhiteSpace(s.trans_id) && !taken.Add(s.trans_id.Trim())) continue;
                // The amount is stored as its absolute value, with the direction carried in
                // debit_credit. Dates are read as DD/MM/YYYY, and a blank value date takes the
                // transaction date.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveBankStatement,
                    new QueryParamML(ParamTypeML.Guid, AbValidateData.IsValidGUID(s.id) ? s.id : Guid.NewGuid().ToString()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, bank_id),
                    new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(s.txn_date)),
                    new QueryParamML(ParamTypeML.Int, s.debit_credit),
                    new QueryParamML(ParamTypeML.Decimal, Math.Abs(s.amount)),
                    new QueryParamML(ParamTypeML.String, s.cheque_no, 50),
                    new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(string.IsNullOrWhiteSpace(s.value_date) ? s.txn_date : s.value_date)),
                    new QueryParamML(ParamTypeML.String, s.remark, 500),
                    new QueryParamML(ParamTypeML.String, s.trans_id, 100),
                    new QueryParamML(ParamTypeML.String, s.type, 50),
                    new QueryParamML(ParamTypeML.Guid, AbValidateData.IsValidGUID(s.branch_id) ? s.branch_id : branch_id)));
            }
            // The message reports how many lines were queued. Zero lines means nothing is written
            // and the result is still Success.
            if (lstSetData.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "0 lines taken");
            ABServiceRetObject ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.Message = lstSetData.Count + " lines taken";
            return ret;
        }

        /// <summary>
        /// Returns the text of the first named field that holds non-blank text, or "" when none
        /// does. On a JToken each name is a JSON path, so "customer.first_name" or
        /// "shipping_lines[0].price" reach nested values; other objects are indexed by the name as
        /// written. A failure on one name is swallowed and the next name is tried. For example, a
        /// blank order_id and an id of 5 give "5".
        /// </summary>
        private static string DynamicText(dynamic obj, params string[] names)
        {
            foreach (string name in names)
            {
                try
                {
                    // SelectToken returns null for a path that does not exist, so a missing field
                    // falls through to the next name instead of failing.
                    object value = obj is Newtonsoft.Json.Linq.JToken ? ((Newtonsoft.Json.Linq.JToken)obj).SelectToken(name) : obj[name];
                    if (value != null && !string.IsNullOrWhiteSpace(value.ToString())) return value.ToString();
                }
                catch (Exception) { }
            }
            return "";
        }

        /// <summary>
        /// Orders pulled from an order management service or a Shopify store, kept (shopify_order,
        /// one row per ordered item, under the shop name: EasyEcom or the store's) until they are
        /// made into orders or invoices: the order's number and date, its discount, shipping and whether
        /// its prices include tax, the customer and addresses
        /// (a Shopify order's customer, billing_address and shipping_address), and each item's SKU,
        /// name, quantity, price and discount.
        /// </summary>
        internal static void SaveShopifyOrder(APIExtendedData apiData, dynamic orders, List<SetDataInfo> lstSetData, string shop_name = "EasyEcom")
        {
            // A null batch adds nothing. The commands are only appended here, so the caller must
            // run SetData on the list.
            if (orders == null) return;
            foreach (dynamic order in orders)
            {
                // An order with no order_id, invoice_id or id is skipped entirely.
                string order_id = DynamicText(order, "order_id", "invoice_id", "id");
                if (string.IsNullOrWhiteSpace(order_id)) continue;
                dynamic items = null;
                // Items come from the first of these keys present on the order, which covers the
                // different item key names used by the two sources. An order with none of them is
                // skipped.
                try { items = order["suborders"] ?? order["order_items"] ?? order["items"] ?? order["line_items"]; } catch (Exception) { }
                if (items == null) continue;
                foreach (dynamic item in items)
                {
                    // One row is written per item, with the order-level fields repeated on each
                    // row. Shipping address fields fall back to the billing-style fields when the
                    // shipping ones are blank. The customer id falls back to the phone or email.
                    // The order's total discount and shipping are copied onto every item row. A
                    // true taxes_included is stored as 1.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveShopifyOrder,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.String, shop_name),
                        new QueryParamML(ParamTypeML.String, order_id, 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "reference_code", "order_number", "order_id"), 100),
                        new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(DynamicText(order, "order_date", "created_at"))),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "customer_id", "customer_code", "customer.id", "contact_num", "phone", "email"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "customer_name", "billing_name", "customer.first_name", "billing_address.first_name"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "customer.last_name", "billing_address.last_name"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "email"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "contact_num", "phone"), 50),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "address_line_1", "billing_address_1", "billing_address.address1"), 200),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "address_line_2", "billing_address_2", "billing_address.address2"), 200),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "city", "billing_address.city"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "state", "billing_address.province"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "pin_code", "zip", "billing_address.zip"), 20),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "country", "billing_address.country_code"), 50),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "shipping_address_1", "address_line_1", "shipping_address.address1"), 200),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "shipping_address_2", "address_line_2", "shipping_address.address2"), 200),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "shipping_city", "city", "shipping_address.city"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "shipping_state", "state", "shipping_address.province"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "shipping_pincode", "pin_code", "shipping_address.zip"), 20),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "latitude"), 30),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "longitude"), 30),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "cancel_reason"), 200),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "payment_mode", "gateway"), 50),
                        new QueryParamML(ParamTypeML.String, DynamicText(order, "order_note", "notes", "note"), 500),
                        new QueryParamML(ParamTypeML.String, DynamicText(item, "sku", "marketplace_sku"), 100),
                        new QueryParamML(ParamTypeML.String, DynamicText(item, "productName", "product_name", "name"), 200),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(DynamicText(item, "item_quantity", "quantity"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(DynamicText(item, "selling_price", "price"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(DynamicText(item, "discount", "total_discount"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(DynamicText(order, "total_discount", "total_discounts"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(DynamicText(order, "total_shipping_charge", "total_shipping_price_set.shop_money.amount", "shipping_lines[0].price"))),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToBoolean(DynamicText(order, "taxes_included")) ? 1 : 0)));
                }
            }
        }

        #endregion

        #region Vouchers and masters kept field by field

        /// <summary>A cheque that came back unpaid: its entries turned round (tr_cheque_return and its ledger lines).</summary>
        internal static ABServiceRetObject SaveUpdate_ChequeReturn(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbChequeReturnInfo info)
        {
            // Its party lines are left open as bills (the cheque's amount due again), as a journal voucher's are.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_cheque_return", "tr_cheque_return_detail", DocumentPostings.Finance,
                (id, approval_status, lstSetData) => SaveBillOutstanding(apiData, VType, id, is_new_mode, info, approval_status, lstSetData, false));
        }

        /// <summary>Money sent from one branch to another (tr_interbranch_fund_transfer).</summary>
        internal static ABServiceRetObject SaveUpdate_InterBranchFundTransfer(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbInterBranchFundTransfer info)
        {
            // There is no detail table; the record is saved as a single row and posts to finance.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_interbranch_fund_transfer", null, DocumentPostings.Finance);
        }

        /// <summary>A sales/purchase journal (tr_sp_journal) with its ledger postings.</summary>
        internal static ABServiceRetObject SaveUpdate_SPJournal(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbISalesPurchaseJournal info)
        {
            // The header's party is the party of the lines on its ledger that name none, so that they post for it and open its bill.
            string error;
            // The party's control ledger is read from mst_party. A null info or party queries with
            // an empty id and finds no row.
            DataSet ds = GetMiscParam(apiData, "select under_ledger_id from mst_party where id = @1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, info == null || info.party == null ? "" : info.party.id));
            string party_gl = ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.ToString(ds.Tables[0].Rows[0]["under_ledger_id"]);
            // The lines are walked only when a valid control ledger was found; otherwise the loop
            // runs over an empty list.
            foreach (AbLedgerDetail line in (AbValidateData.IsValidGUID(party_gl) ? info.ledger_detail : null) ?? new List<AbLedgerDetail>())
            {
                // Only lines on the party's control ledger that name no valid party take the
                // header's party. Lines on other ledgers, or lines that already name a party, are
                // left as they are.
                if (line != null && line.ledger != null && ABConvert.ToGuid(line.ledger.id) == ABConvert.ToGuid(party_gl) && (line.party == null || !AbValidateData.IsValidGUID(line.party.id))) line.party = info.party;
            }
            // The callback runs with the saved id and approval status, so the party bills are
            // queued into the same command list as the journal itself.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_sp_journal", "tr_sp_journal_detail", DocumentPostings.Finance,
                (id, approval_status, lstSetData) => SaveBillOutstanding(apiData, VType, id, is_new_mode, info, approval_status, lstSetData, false));
        }

        /// <summary>A month/year-end adjustment entry (tr_mym_adjustment) with its ledger postings.</summary>
        internal static ABServiceRetObject SaveUpdate_MYMAdjustmentEntry(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIMYMAdjustmentEntry info)
        {
            // The entry is saved with its detail table and posts to finance, with no bill
            // outstanding step.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_mym_adjustment", "tr_mym_adjustment_detail", DocumentPostings.Finance);
        }

        /// <summary>A counter's tender settlement (tr_tender_settlement and its lines).</summary>
        internal static ABServiceRetObject SaveUpdate_POSTenderSettlement(APIExtendedData apiData, bool is_new_mode, AbIPOSTenderSettlement pos_tender_settlement)
        {
            // The menu is fixed to POSSettlement, so rights and vtype come from that menu whatever
            // the caller has open.
            return SaveRecordDocument(apiData, AbMenuMaster.POSSettlement, is_new_mode, pos_tender_settlement, "tr_tender_settlement", "tr_tender_settlement_detail", DocumentPostings.Finance);
        }

        /// <summary>A fixed asset moved between locations (tr_asset_transfer).</summary>
        internal static ABServiceRetObject SaveUpdate_AssetTransfer(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIAssetTransfer asset_transfer)
        {
            // Like the fund transfer, this is a single row with no detail table, posting to
            // finance.
            return SaveRecordDocument(apiData, VType, is_new_mode, asset_transfer, "tr_asset_transfer", null, DocumentPostings.Finance);
        }

        /// <summary>The materials a project's work needs (tr_project_boq and its lines).</summary>
        internal static ABServiceRetObject SaveUpdate_ProjectMaterialBOQ(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIProjectMaterialBOQ info)
        {
            // The BOQ is stored without any ledger or stock posting.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_project_boq", "tr_project_boq_detail", DocumentPostings.None);
        }

        /// <summary>
        /// A bill of materials: the materials one finished item is made of, one tr_bom row per
        /// material (master_id the bill, the finished item and quantity on each row, sequence the
        /// material's place), as Get_BillOfMaterial and production read them; an edit replaces them.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_BillOfMaterial(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIBillOfMaterial bill_of_material)
        {
            if (bill_of_material == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : " + VType);
            if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
            // The Save right is checked in both new and edit mode.
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, VType, AbDocumentRightBasedAction.Save);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // A missing id makes a new bill. That id becomes master_id on every material row and
            // is returned on success.
            if (!AbValidateData.IsValidGUID(bill_of_material.id)) bill_of_material.id = Guid.NewGuid().ToString();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Every earlier row of this bill is deleted first, in both modes, so an edit replaces
            // all of its materials.
            lstSetData.Add(MiscSet(DatabaseType.Online, "delete from tr_bom where company_id = @1 and master_id = @2",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, bill_of_material.id)));
            // The bill's own fields become columns shared by every row, and then branch_id,
            // master_id, vtype and user_id are set explicitly over them.
            Dictionary<string, QueryParamML> head = new Dictionary<string, QueryParamML>();
            RecordToColumns(bill_of_material, "", head);
            head["branch_id"] = new QueryParamML(ParamTypeML.Guid, bill_of_material.location == null ? "" : bill_of_material.location.id);
            head["master_id"] = new QueryParamML(ParamTypeML.Guid, bill_of_material.id);
            head["vtype"] = new QueryParamML(ParamTypeML.Int, VType.GetHashCode());
            head["user_id"] = new QueryParamML(ParamTypeML.Guid, apiData.user_id);
            // The counter advances only for non-null lines, so the materials are numbered 1, 2, 3
            // in list order. A line that already has a sequence keeps it.
            int sequence = 0;
            foreach (AbIBillOfMaterialDetail line in bill_of_material.rm_detail ?? new List<AbIBillOfMaterialDetail>())
            {
                if (line == null) continue;
                sequence++;
                if (line.sequence == 0) line.sequence = sequence;
                if (!AbValidateData.IsValidGUID(line.id)) line.id = Guid.NewGuid().ToString();
                // Each row starts from a copy of the header columns, and the line's own fields
                // overwrite same-named ones. The row id, time stamp, enterprise and company are
                // then forced.
                Dictionary<string, QueryParamML> columns = new Dictionary<string, QueryParamML>(head);
                RecordToColumns(line, "", columns);
                columns["id"] = new QueryParamML(ParamTypeML.Guid, line.id);
                columns["updated_at"] = new QueryParamML(ParamTypeML.DateTime, DateTime.Now);
                columns["enterprise_id"] = new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id);
                columns["company_id"] = new QueryParamML(ParamTypeML.Guid, apiData.company_id);
                // Only columns that tr_bom actually has are inserted. Parameters are numbered @1
                // to @n in the order of names, and the values are taken in that same order so the
                // two match.
                List<string> names = columns.Keys.Where(c => HasColumn(apiData, "tr_bom", c)).ToList();
                EmptyIdsAsNull(apiData, "tr_bom", columns);
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into tr_bom (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ")",
                    names.Select(c => columns[c]).ToArray()));
            }
            // The delete and the inserts go in one SetData call. An empty rm_detail leaves only
            // the delete, so the bill ends with no rows.
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = bill_of_material.id;
            return ret;
        }

        /// <summary>
        /// A voucher made while reconciling a bank statement for a line the books lack (bank
        /// charges, interest): a journal voucher of the bank and the other ledger, saved and posted
        /// as journal vouchers are.
        /// </summary>
        internal static ABServiceRetObject SaveRecoAdditionalVoucher(APIExtendedData apiData, ABBankStatementVoucherInfo info)
        {
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            // The statement voucher is copied into a journal voucher through a JSON round trip, so
            // only fields whose names match carry over.
            AbIJournalVoucher journal = ABConvert.JsonToClass(typeof(AbIJournalVoucher), ABConvert.ClassToJson(info)) as AbIJournalVoucher;
            journal.SetDefaultValuesAndCleanData();
            if (!AbValidateData.IsValidGUID(journal.id)) journal.id = Guid.NewGuid().ToString();
            // Lines without a valid id get new ones before the save.
            foreach (AbLedgerDetail line in journal.ledger_detail.Where(l => l != null && !AbValidateData.IsValidGUID(l.id))) line.id = Guid.NewGuid().ToString();
            // The voucher is always saved as a new journal voucher on the JournalVoucher menu, so
            // its rights and posting are those of a journal.
            return SaveUpdate_JournalVoucher(apiData, AbMenuMaster.JournalVoucher, true, journal);
        }

        /// <summary>
        /// A record of a master form kept field by field in its table, after the rights of its
        /// menu and the subscription.
        /// </summary>
        private static ABServiceRetObject SaveRecordMaster(APIExtendedData apiData, AbMenuMaster master_type, object record, string table)
        {
            // Subscription and rights are checked with the menu of the master, and the Save right
            // covers both adding and editing.
            if (record == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : " + master_type);
            if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.Save);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The id is read from the record's own field. A missing one is replaced by a new Guid,
            // which is passed to the row and returned, but it is not written back onto the record.
            string id = DocumentText(record, "id");
            if (!AbValidateData.IsValidGUID(id)) id = Guid.NewGuid().ToString();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // The master type is added as an extra column next to the record's own fields.
            QueueRecordRow(apiData, table, record, id, new Dictionary<string, QueryParamML> { { "master_type", new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()) } }, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = id;
            return ret;
        }

        /// <summary>A budget allocation of ledgers by period (con_budget_allocation).</summary>
        internal static ABServiceRetObject SaveBudgetAllocation(AbIBudgetAllocation info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The caller is resolved from the current call context; if that fails, the filled
            // error is returned.
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            // The rights checked are those of the BudgetCategory menu.
            return SaveRecordMaster(apiData, AbMenuMaster.BudgetCategory, info, "con_budget_allocation");
        }

        /// <summary>The specification values of an item (mst_item_specification_mapping).</summary>
        internal static ABServiceRetObject Save_ItemSpecification(ABIItemSpecification data)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            // The rights checked are those of the ItemProfile menu.
            return SaveRecordMaster(apiData, AbMenuMaster.ItemProfile, data, "mst_item_specification_mapping");
        }

        #endregion
    }
}
