/*
 * Holds setup and tracking service calls that each follow one pattern: check required inputs, load
 * the caller's enterprise and company context with APIExtendedData.GetExtendedData, run queries or
 * queue write statements through DataAccess, and return an ABServiceRetObject. A missing context
 * returns the pre-built SystemError object, an error string from a query is returned as
 * SystemError, and an outer catch logs the exception and returns its message prefixed with the
 * method name. Voucher prefixes are deleted only when no transaction uses them. Closing a period
 * first runs the closing-voucher delete, then posts summary and per-branch detail journal
 * vouchers. Location points are saved with the distance from the user's last point of the current
 * day and an address looked up from the coordinates. Email and SMS templates are saved together
 * with their attachments in one SetData call.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region SetupMaster

        /// <summary>
        /// Deletes a voucher-numbering prefix for one vtype, but only after a direct query on
        /// log_transaction finds no row for this enterprise, company, vtype and prefix. An empty
        /// prefix passes the null check and is looked up like any other value.
        /// </summary>
        public ABServiceRetObject Delete_Prefix(AbMenuMaster vtype, string prefix)
        {
            // The enum is cast to int, so its zero member is treated as a missing vtype and
            // rejected before any context lookup.
            if ((int)vtype == 0)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : vtype");
            }
            if (prefix == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : prefix");
            }

            // If GetExtendedData returns null, this object is what the caller gets, so it is built
            // as a SystemError before the lookup.
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                string err;

                // The prefix goes through MySqlHelper.EscapeString before it is placed inside
                // quotes; the enterprise and company ids come from the request context, not from
                // the caller's arguments.
                DataSet ds = FABDataService.GetMisc(exdata, "select id from log_transaction " +
                                                            " where enterprise_id = '" + exdata.enterprise_id + "' and company_id = '" + exdata.company_id + "' and vtype = " + (int)vtype.GetHashCode() +
                                                            " and prefix = '" + MySqlHelper.EscapeString(prefix) +  "'" , ABGeneral.DatabaseType.Online, out err);
                // Any error text from the usage check stops the method before the delete is
                // queued.
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }
                // When IsNotValidDataSet is false the lookup produced a usable data set, which is
                // read here as the prefix being in use by a voucher, so the delete is refused.
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, "Cannot delete prefix, as used in voucher");
                }


                List<SetDataInfo> lst = new List<SetDataInfo>();
                // Parameter order is enterprise id, company id, vtype as int, prefix; it must
                // match the statement behind the Delete_Prefix sub-type.
                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_Prefix, new QueryParamML[]{ new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                                                new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                                                new QueryParamML(ParamTypeML.Int, (int)vtype.GetHashCode()),
                                                                                                                new QueryParamML(ParamTypeML.String, prefix)}));
                return DataAccess.SetData(exdata, lst);
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method, and its message is returned to
                // the caller after the method name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: Delete_Prefix" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists companies for the enterprise id given as the argument rather than the one in the
        /// context, although a context is still required. The first result table is returned as
        /// JSON in JsonDataTable.
        /// </summary>
        public ABServiceRetObject GetCompanyListForEnterprise(string enterprise_id)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                string err = string.Empty;
                // Error text from the query wins over an empty result; the two cases are checked
                // in that order.
                DataSet ds = DataAccess.GetData(exdata, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyListForEnterprise, out err,
                                                                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, enterprise_id)});
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    // An empty result counts as success: the caller gets AllOK with the message
                    // "Data Not Exist" and no JsonDataTable, so callers must tell "no rows" apart
                    // by the message or the missing data.
                    return new ABServiceRetObject(APIReturnCode.AllOK, "Data Not Exist");
                }
                else
                {
                    // Only Tables[0] is serialized; any further tables in the data set are
                    // ignored.
                    ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                    // The JSON sits on ret_obj, so ReturnOK is called on that object rather than
                    // building a new one.
                    return ret_obj.ReturnOK();
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: GetCompanyListForEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the remarks stored for one document id and one remark type, with the same
        /// empty-result and error handling as GetCompanyListForEnterprise.
        /// </summary>
        public ABServiceRetObject GetDocumentRemark(string vid, ABTransactionActionType remark_type)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");
            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                string err = string.Empty;
                // The document id is sent as a Guid parameter and the remark type as its int
                // value, taken from GetHashCode on the enum.
                DataSet ds = DataAccess.GetData(exdata, DatabaseType.Online, DataAccess.GetQuerySubType.GetDocumentRemark, out err,
                                                                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, vid),
                                                                                     new QueryParamML(ParamTypeML.Int, (int)remark_type.GetHashCode())});
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.AllOK, "Data Not Exist");
                }
                else
                {
                    ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                    return ret_obj.ReturnOK();
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: GetDocumentRemark" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Closes the books up to to_date in three ordered steps: run the DeleteClosingJV
        /// statement, post one two-line summary voucher per row of the summary query, then post one
        /// detail voucher per branch that reverses each ledger's balance. Every voucher is saved by
        /// its own SaveUpdate_JournalVoucher call as a Closing_Voucher, and the first save that
        /// does not return AllOK ends the method. Vouchers saved before that point were already
        /// passed to the save.
        /// </summary>
        public ABServiceRetObject CloseAccountingPeriod(string to_date)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");
            string err = string.Empty;

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }
                // Every line uses the company's base currency with conversion rate 1, which is why
                // amount_fc and amount_lc are set to the same value below.
                string currency_code = ServerStatic.GetCompanyGeneralSetup(exdata).base_currency_code;
                // The finance setup supplies the default Closing Summary and Capital ledgers used
                // on the summary vouchers.
                AbIFinanceSetup fin_setting = ServerStatic.GetCompanyFinanceSetup(exdata);


                AbIJournalVoucher jv = null;
                List<SetDataInfo> datalst = new List<SetDataInfo>();
                // The DeleteClosingJV statement for this company and to_date runs before any
                // voucher is built; if it does not return AllOK, nothing is posted.
                datalst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteClosingJV, new QueryParamML[]{ new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                                                new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                                                new QueryParamML(ParamTypeML.Date, to_date)}));
                ret_obj = DataAccess.SetData(exdata, datalst);
                if (ret_obj.ReturnCode != APIReturnCode.AllOK)
                {
                    return ret_obj;
                }


                #region Summary 

                // Each summary row carries a branch_id and a balance; each row becomes its own
                // voucher, even when two rows share a branch.
                DataSet ds = DataAccess.GetData(exdata, DatabaseType.Online, DataAccess.GetQuerySubType.GetLedgerBalanceSummary_ForClosing, out err,
                                                                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                     new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                     new QueryParamML(ParamTypeML.Date, to_date)});
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }

                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // The sign of balance sets the direction of both lines. For balance 500
                        // the Closing Summary ledger is credited 500 and Capital is debited 500;
                        // for -300 Closing Summary is debited 300 and Capital credited 300. A zero
                        // balance takes the else branches and posts zero-amount lines.
                        double balance = ABConvert.ToDouble(dr["balance"]);
                        jv = new AbIJournalVoucher();
                        // Closing vouchers are created already Approved, with voucher number 0,
                        // category "NotApplicable" and the location set from the row's branch.
                        jv.common_property.TransactionStatMode = (int)AbTransactionStatMode.Approved;
                        jv.id = Guid.NewGuid().ToString();
                        jv.narration = "Being closing summary transaction passed";
                        jv.location.id = ABConvert.ToString(dr["branch_id"]);
                        jv.category.id = "NotApplicable";
                        jv.voucher_number = new AbIVoucherNumbering();
                        jv.voucher_number.num = 0;
                        jv.vdate = to_date;
                        jv.sub_type = TransactionSubType.Closing_Summary;

                        jv.ledger_detail = new List<AbLedgerDetail>();
                        // Exactly two lines are built: pass 1 is the Closing Summary ledger and
                        // pass 2 is the Capital ledger, each with the opposite side to the other.
                        for (int i = 1; i <= 2; i++)
                        {
                            AbLedgerDetail ledger = new AbLedgerDetail();
                            ledger.id = Guid.NewGuid().ToString();
                            // Party, bank, tender and beneficiary fields are set to empty strings
                            // so each line carries no party or bank reference.
                            ledger.party.SetValue("", "");
                            ledger.currency_code = currency_code;
                            ledger.conversion_rate = 1;

                            if (i == 1)
                            {
                                ledger.ledger.SetValue(fin_setting.GetDefaultLedger(ABDefaultLedger.Ledger_Closing_Summary));
                                if (balance > 0)
                                {
                                    ledger.debit_credit = AbDebitCredit.Credit;
                                }
                                else
                                {
                                    ledger.debit_credit = AbDebitCredit.Debit;
                                }
                            }
                            else
                            {
                                ledger.ledger.SetValue(fin_setting.GetDefaultLedger(ABDefaultLedger.Capital));
                                if (balance > 0)
                                {
                                    ledger.debit_credit = AbDebitCredit.Debit;
                                    
                                }
                                else
                                {
                                    ledger.debit_credit = AbDebitCredit.Credit;

                                }
                            }
                            // Amounts are stored as absolute values; the sign of the balance is
                            // carried only by debit_credit.
                            ledger.amount_fc = Math.Abs(balance);
                            ledger.amount_lc = Math.Abs(balance);
                            ledger.remark = "Being closing summary transaction passed";
                            ledger.tender_no = "";
                            ledger.bank_ref.id = "";
                            ledger.bank_date = "";
                            ledger.benificiery = "";
                            // Indexes 0 to 4 assume a new AbLedgerDetail already holds at least
                            // five attribute entries; fewer would throw, and the outer catch would
                            // return SystemError.
                            ledger.attribute_list[0].id = "";
                            ledger.attribute_list[1].id = "";
                            ledger.attribute_list[2].id = "";
                            ledger.attribute_list[3].id = "";
                            ledger.attribute_list[4].id = "";
                            ledger.advance_payment_detail = null;
                            ledger.investment_detail = null;

                            jv.ledger_detail.Add(ledger);
                        }

                        // On failure the method returns this save's result straight away, so
                        // summary rows after the failing one are not posted and the detail step
                        // never runs.
                        ret_obj = FABDataService.SaveUpdate_JournalVoucher(exdata, AbMenuMaster.Closing_Voucher, true, jv);
                        if (ret_obj.ReturnCode != APIReturnCode.AllOK)
                        {
                            return ret_obj;
                        }

                    }
                }
                #endregion

                #region Details
                // The detail query returns one row per ledger balance, with branch_id, balance,
                // sl_id and gl_id; ds is reused, so the summary data is no longer reachable after
                // this call.
                ds = DataAccess.GetData(exdata, DatabaseType.Online, DataAccess.GetQuerySubType.GetLedgerBalanceDetail_ForClosing, out err,
                                                                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                     new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                     new QueryParamML(ParamTypeML.Date, to_date)});
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }

                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    // Records branches that already have a voucher, so each branch is posted once
                    // even though the outer loop visits every one of its rows.
                    List<string> lst = new List<string>();

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string branch_id = ABConvert.ToString(dr["branch_id"]);

                        // Rows with a blank branch_id are skipped altogether, so their balances
                        // get no detail line.
                        if (!string.IsNullOrWhiteSpace(branch_id))
                        {
                            if (!lst.Contains(branch_id))
                            {
                                lst.Add(branch_id);

                                jv = new AbIJournalVoucher();
                                jv.common_property.TransactionStatMode = (int)AbTransactionStatMode.Approved;
                                jv.id = Guid.NewGuid().ToString();
                                jv.narration = "Being closing detail transaction passed";
                                jv.location.id = branch_id;
                                jv.category.id = "NotApplicable";
                                jv.voucher_number = new AbIVoucherNumbering();
                                jv.voucher_number.num = 0;
                                jv.vdate = to_date;
                                jv.sub_type = TransactionSubType.Closing_Detail;


                                // Collects every row of the current branch from the same table.
                                // For rows A, A, B, the first A row builds one voucher holding
                                // both A rows, the second A row is skipped by the list check, and
                                // the B row builds its own voucher.
                                DataRow[] ledgers = ds.Tables[0].Select("branch_id = '" + branch_id + "'");
                                if (ledgers != null && ledgers.Length > 0)
                                {
                                    jv.ledger_detail = new List<AbLedgerDetail>();

                                    foreach (DataRow rw in ledgers)
                                    {
                                        double balance = ABConvert.ToDouble(rw["balance"]);

                                        AbLedgerDetail ledger = new AbLedgerDetail();
                                        ledger.id = Guid.NewGuid().ToString();
                                        ledger.party.SetValue("", "");
                                        ledger.currency_code = currency_code;
                                        ledger.conversion_rate = 1;


                                        // The sub-ledger id is used when it is a valid GUID;
                                        // otherwise the line falls back to the general ledger id
                                        // from the same row.
                                        string ledger_id = ABConvert.ToString(rw["sl_id"]);
                                        if (!AbValidateData.IsValidGUID(ledger_id))
                                        {
                                            ledger_id = ABConvert.ToString(rw["gl_id"]);
                                        }

                                        ledger.ledger.SetValue(ledger_id, "");
                                        // Each line reverses its own balance: a positive balance
                                        // is credited and zero or a negative balance is debited,
                                        // with the absolute value as the amount.
                                        if (balance > 0)
                                        {
                                            ledger.debit_credit = AbDebitCredit.Credit;
                                        }
                                        else
                                        {
                                            ledger.debit_credit = AbDebitCredit.Debit;
                                        }
                                        ledger.amount_fc = Math.Abs(balance);
                                        ledger.amount_lc = Math.Abs(balance);
                                        ledger.remark = "Being closing detail transaction passed";
                                        ledger.tender_no = "";
                                        ledger.bank_ref.id = "";
                                        ledger.bank_date = "";
                                        ledger.benificiery = "";
                                        ledger.attribute_list[0].id = "";
                                        ledger.attribute_list[1].id = "";
                                        ledger.attribute_list[2].id = "";
                                        ledger.attribute_list[3].id = "";
                                        ledger.attribute_list[4].id = "";
                                        ledger.advance_payment_detail = null;
                                        ledger.investment_detail = null;

                                        jv.ledger_detail.Add(ledger);
                                    }

                                    // Saved once per branch after all of that branch's lines are
                                    // added; a failure stops the loop, and later branches are not
                                    // posted.
                                    ret_obj = FABDataService.SaveUpdate_JournalVoucher(exdata, AbMenuMaster.Closing_Voucher, true, jv);
                                    if (ret_obj.ReturnCode != APIReturnCode.AllOK)
                                    {
                                        return ret_obj;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                // Success returns a fresh AllOK object with an empty message, not the result of
                // the last voucher save.
                return new ABServiceRetObject(APIReturnCode.AllOK, string.Empty);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: CloseAccountingPeriod" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns tracked location points in a date range, grouped by user. A null argument is
        /// rejected, but an empty or blank user_ids string adds no user filter, so every user of
        /// the company is returned.
        /// </summary>
        public ABServiceRetObject GetUserTracking(string user_ids, string from_date, string to_date)
        {
            if (user_ids == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : user_ids");
            }
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : to_date");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                string additional = "";
                string err = "";

                // The user filter is built as query text and passed in with the ReplaceInQuery
                // parameter type, not as a bound value.
                if (!string.IsNullOrWhiteSpace(user_ids))
                {
                    // Quotes and backslashes are stripped, then each comma-separated id is wrapped
                    // in quotes. For "u1,u2" the filter becomes " And t.user_id in ('u1','u2')".
                    // Spaces after commas are kept, so "u1, u2" gives the second id as ' u2'.
                    user_ids = user_ids.Replace("'", "").Replace("\\", "");
                    user_ids = "'" + user_ids.Replace(",", "','") + "'";
                    additional += " And t.user_id in (" + user_ids + ")";
                }


                // The dates are widened to the start of from_date and the end of to_date, so
                // points recorded on to_date itself are included.
                from_date = ABConvert.ToDateTime_DayStart(from_date);
                to_date = ABConvert.ToDateTime_DayEnd(to_date);
                DataSet ds = DataAccess.GetData(exdata, DatabaseType.Online, DataAccess.GetQuerySubType.GetUserTracking, out err,
                                                                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                     new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                     new QueryParamML(ParamTypeML.DateTime, from_date),
                                                                                     new QueryParamML(ParamTypeML.DateTime, to_date),
                                                                                     new QueryParamML(ParamTypeML.ReplaceInQuery, additional)});
                if (!String.IsNullOrWhiteSpace(err))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, err);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    // No rows is a success with an empty message and no JSON.
                    return new ABServiceRetObject(APIReturnCode.AllOK, "");
                }
                else
                {
                    // Users appear in the order their first row appears in the table. The users
                    // list keeps each user to one entry, and Select gathers all of that user's
                    // rows into its location list.
                    List<ABUserTrackingDetail> lst = new List<ABUserTrackingDetail>();

                    List<string> users = new List<string>();
                    foreach (DataRow crw in ds.Tables[0].Rows)
                    {
                        // The user name is taken from the first row seen for that user.
                        string user_id = ABConvert.ToString(crw["user_id"]);
                        if (!users.Contains(user_id))
                        {
                            users.Add(user_id);

                            ABUserTrackingDetail data = new ABUserTrackingDetail();

                            data.user_id = user_id;
                            data.user_name = ABConvert.ToString(crw["user_name"]);
                            data.location_detail = new List<ABUserTrackingLocationDetail>();
                            // Points are added in the order Select returns them; the timestamp and
                            // coordinates are copied as strings, without parsing.
                            foreach (DataRow rw in ds.Tables[0].Select("user_id = '" + user_id + "'"))
                            {
                                ABUserTrackingLocationDetail locationdata = new ABUserTrackingLocationDetail();

                                locationdata.location = ABConvert.ToString(rw["location"]);
                                locationdata.time = ABConvert.ToString(rw["updated_at"]);
                                locationdata.longitude = ABConvert.ToString(rw["longitude"]);
                                locationdata.latitude = ABConvert.ToString(rw["latitude"]);

                                data.location_detail.Add(locationdata);
                            }
                            lst.Add(data);
                        }
                    }

                    // The grouped list is serialized with ClassToJson, and the message is cleared
                    // so a success carries no "Error" text.
                    ret_obj.JsonDataTable = ABConvert.ClassToJson(lst);
                    ret_obj.Message = "";
                    return ret_obj.ReturnOK();
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: GetUserTracking" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Saves one location point sent in the nested location.coords shape. It logs the hit,
        /// works out the distance from the user's latest point recorded today, parses the device
        /// timestamp, looks up an address, and writes one tracking row. Problems with distance,
        /// time or address only fall back to defaults; only a context failure or the final write
        /// can fail the call.
        /// </summary>
        public ABServiceRetObject Save_UserTrackingMobile(AbIUserTrackingMobile info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : info");
            }

            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "APIHit : " + info.user_id + " " + info.location.timestamp + " " + info.location.coords.latitude, "Tracking");

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");
            List<SetDataInfo> lst = new List<SetDataInfo>();
            string errmsg = "";

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }


                // Distance stays 0 when the user has no point today, when the lookup or
                // calculation throws, or when the result is NaN, so the first point of a day is
                // stored with distance 0.
                double distance = 0;
                try
                {
                    DateTime now = DateTime.Now;
                    // "Today" is the server's current year, month and day compared against
                    // updated_at, and only the newest row by updated_at is read.
                    DataSet ds = FABDataService.GetMisc(exdata, "Select longitude, latitude From log_user_tracking " +
                                                                " Where user_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(info.user_id)) + "' and year(updated_at) = "+ now.Year + 
                                                                " and month(updated_at) = " + now.Month + " and day(updated_at) = "+now.Day+
                                                                " order by updated_at desc limit 1", DatabaseType.Online, out errmsg);
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        distance = FABUtilityService.GetDistanceBetweenPoints(ABConvert.ToDouble(ds.Tables[0].Rows[0]["latitude"]), ABConvert.ToDouble(ds.Tables[0].Rows[0]["longitude"]),
                                                                                ABConvert.ToDouble(info.location.coords.latitude), ABConvert.ToDouble(info.location.coords.longitude));
                    }
                    if(double.IsNaN(distance)) 
                    {
                        distance = 0;
                    }
                }
                catch (Exception)
                {
                    distance = 0;
                }

                // DBMinimumDate marks "not parsed"; if parsing fails, the timestamp is replaced by
                // the server's current time before the insert.
                DateTime timestamp = ABConvert.DBMinimumDate;
                string address = "";
                try
                {
                    try
                    {
                        // The T separator is replaced by a space and only the first 19 characters
                        // are kept, so a value shaped like yyyy-MM-ddTHH:mm:ss.fffZ is read as
                        // yyyy-MM-dd HH:mm:ss without fraction or zone, then passed through
                        // ToLocalTime.
                        timestamp = ABConvert.ToDateTimeFromString(ABConvert.LeftString(info.location.timestamp.Replace("T", " "), 19), "").ToLocalTime();
                    }
                    catch (Exception ex)
                    {
                        // A bad timestamp is only logged; the inner catch lets the address lookup
                        // below still run.
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Exception Time String : " + ex.Message + " " + info.location.timestamp + " " + info.location.coords.latitude, "Tracking");
                    }

                    // GetLocation takes longitude before latitude. ret_obj is overwritten here,
                    // but the method later returns the SetData result, so this value only decides
                    // whether the address is used.
                    ret_obj = ABGoogleIntegration.GetLocation(exdata, info.location.coords.longitude.ToString(), info.location.coords.latitude.ToString());
                    if (ret_obj.ReturnCode == APIReturnCode.AllOK)
                    {
                        // On AllOK the address text comes from JsonDataTable; any other result
                        // leaves the address empty.
                        address = ret_obj.JsonDataTable;
                    }
                }
                catch (Exception ex)
                {
                    // Reached when the address lookup throws; the row is still saved, with
                    // whatever timestamp and address were set before the failure.
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Exception Time String : " + ex.Message + " " + info.location.timestamp + " " + info.location.coords.latitude, "Tracking");
                }
                if (timestamp == ABConvert.DBMinimumDate)
                {
                    timestamp = DateTime.Now;
                }

                // Parameter order is new row id, timestamp, enterprise, company, user, longitude,
                // latitude, distance, address, party id, and it must match the Save_UserTracking
                // statement. Longitude and latitude are given length 20, and the address length
                // 200.
                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_UserTracking, new QueryParamML[]{
                                                                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                                        new QueryParamML(ParamTypeML.DateTime, timestamp),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.user_id),
                                                                                        new QueryParamML(ParamTypeML.String, info.location.coords.longitude, 20),
                                                                                        new QueryParamML(ParamTypeML.String, info.location.coords.latitude, 20),
                                                                                        new QueryParamML(ParamTypeML.Decimal, distance),
                                                                                        new QueryParamML(ParamTypeML.String, address, 200),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.party_id)}));


                // The insert runs through SetData, and its result is the method's result.
                return DataAccess.SetData(exdata, lst);
            }
            catch (Exception ex)
            {
                // The final failure is written with LogInfo under "Tracking", not with
                // LogException as in the other methods.
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Final Exception : " + ex.Message + " " + info.location.timestamp + " " + info.location.coords.latitude, "Tracking");

                return new ABServiceRetObject(APIReturnCode.SystemError, "API: Save_UserTracking" + Environment.NewLine + ex.Message.ToString());
            }
            
        }
        /// <summary>
        /// Saves one location point sent as flat fields, writing the same Save_UserTracking row as
        /// Save_UserTrackingMobile. It looks up an address only when the client sent none, and it
        /// parses the timestamp as given.
        /// </summary>
        public ABServiceRetObject Save_UserTracking(AbIUserTracking info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : info");
            }

            string errmsg = "";

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");
            List<SetDataInfo> lst = new List<SetDataInfo>();

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                // Same distance rule as the mobile call: 0 for the first point of the server's
                // current day, and 0 after any exception or a NaN result.
                double distance = 0;
                try
                {
                    DateTime now = DateTime.Now;
                    DataSet ds = FABDataService.GetMisc(exdata, "Select longitude, latitude From log_user_tracking " +
                                                                " Where user_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(info.user_id)) + "' and year(updated_at) = "+ now.Year + 
                                                                " and month(updated_at) = " + now.Month + " and day(updated_at) = "+now.Day+
                                                                " order by updated_at desc limit 1", DatabaseType.Online, out errmsg);
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        distance = FABUtilityService.GetDistanceBetweenPoints(ABConvert.ToDouble(ds.Tables[0].Rows[0]["latitude"]), ABConvert.ToDouble(ds.Tables[0].Rows[0]["longitude"]),
                                                                                ABConvert.ToDouble(info.latitude), ABConvert.ToDouble(info.longitude));
                    }

                    if(double.IsNaN(distance)) 
                    {
                        distance = 0;
                    }
                }
                catch (Exception)
                {
                    distance = 0;
                }



                // The address lookup runs only when info.location is blank, and a found address is
                // written back into the caller's info object, which is then used for the insert.
                if (string.IsNullOrWhiteSpace(info.location))
                {
                    ret_obj = ABGoogleIntegration.GetLocation(exdata, info.longitude, info.latitude);
                    if (ret_obj.ReturnCode == APIReturnCode.AllOK)
                    {
                        info.location = ret_obj.JsonDataTable;
                    }
                }

                // The timestamp string is parsed without the T replacement, truncation or
                // ToLocalTime used by the mobile call; a parse exception is swallowed and the
                // server's current time is used instead.
                DateTime timestamp = ABConvert.DBMinimumDate;
                try
                {
                    timestamp = ABConvert.ToDateTimeFromString(info.timestamp, "");
                }
                catch (Exception)
                {
                }
                if (timestamp == ABConvert.DBMinimumDate)
                {
                    timestamp = DateTime.Now;
                }


                // Same parameter order as the mobile insert, with info.location in the address
                // slot.
                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_UserTracking, new QueryParamML[]{
                                                                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                                        new QueryParamML(ParamTypeML.DateTime, timestamp),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.user_id),
                                                                                        new QueryParamML(ParamTypeML.String, info.longitude, 20),
                                                                                        new QueryParamML(ParamTypeML.String, info.latitude, 20),
                                                                                        new QueryParamML(ParamTypeML.Decimal, distance),
                                                                                        new QueryParamML(ParamTypeML.String, info.location, 200),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.party_id)}));


                return DataAccess.SetData(exdata, lst);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: Save_UserTracking" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves an email or SMS template and its attachments. The id is first passed through
        /// GetReplacedSMSTemplate, edits to built-in default templates for the vtype are refused,
        /// and SMS templates need a company SMS URL. The template statement and anything the
        /// attachment save adds to lst run together in one SetData call.
        /// </summary>
        public ABServiceRetObject Save_EmailSMSTemplate(AbIEmailSMSTemplate info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryDataMissing, "Invalid Input : info");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.SystemError, "Error");
            List<SetDataInfo> lst = new List<SetDataInfo>();

            try
            {
                APIExtendedData exdata = APIExtendedData.GetExtendedData(ret_obj, false);
                if (exdata == null)
                {
                    return ret_obj;
                }

                // The id is replaced before the default-template check, so the check and the save
                // both use the returned id.
                info.id = FABUtilityService.GetReplacedSMSTemplate(info.id);

                List<AbIEmailSMSTemplate> default_template = FABUtilityService.GetDefaultSMSTemplate(info.vtype);
                if (default_template.Count > 0)
                {
                    foreach (AbIEmailSMSTemplate temp in default_template)
                    {
                        // Ids are compared after ABConvert.ToGuid on both sides; a match with any
                        // default template for this vtype ends the call without saving anything.
                        if (ABConvert.ToGuid(temp.id) == ABConvert.ToGuid(info.id))
                        {
                            return new ABServiceRetObject(APIReturnCode.SystemError, "Default Template cannot be edit");
                        }
                    }
                }

                // Only SMS mode checks the company's sms_url; other modes skip this check.
                if (info.mode == AbTemplateMode.SMS && string.IsNullOrWhiteSpace(ServerStatic.GetCompanyGeneralSetup(exdata).sms_url))
                {
                    return new ABServiceRetObject(APIReturnCode.SystemError, "cannot create new SMS Template, when SMS URL is blank");
                }

                // Twenty-one parameters in a fixed order that must match the Save_EmailSMSTemplate
                // statement. Enums are sent as ints through GetHashCode, the two booleans as 1 or
                // 0, and the string lengths 75, 200 and 50 are passed alongside the text fields.
                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_EmailSMSTemplate, new QueryParamML[]{
                                                                                        new QueryParamML(ParamTypeML.Guid, info.id),
                                                                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.enterprise_id),
                                                                                        new QueryParamML(ParamTypeML.Guid, exdata.company_id),
                                                                                        new QueryParamML(ParamTypeML.String, info.name, 75),
                                                                                        new QueryParamML(ParamTypeML.String, info.subject, 200),
                                                                                        new QueryParamML(ParamTypeML.String, info.message),
                                                                                        new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode()),
                                                                                        new QueryParamML(ParamTypeML.Int, info.mode.GetHashCode()),
                                                                                        new QueryParamML(ParamTypeML.String, info.dlt_approval_id, 50),
                                                                                        new QueryParamML(ParamTypeML.Int, info.send_on.GetHashCode()),
                                                                                        new QueryParamML(ParamTypeML.String, info.cc, 200),
                                                                                        new QueryParamML(ParamTypeML.String, info.bcc, 200),
                                                                                        new QueryParamML(ParamTypeML.Int, info.attachment_required.GetHashCode()),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.sms_template_id),
                                                                                        new QueryParamML(ParamTypeML.Int, info.send_voucher_attachment ? 1 : 0),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.waba_campaign_id),
                                                                                        new QueryParamML(ParamTypeML.Int, info.whatsapp_send_type.GetHashCode()),
                                                                                        new QueryParamML(ParamTypeML.Int, info.send_digitally_signed_document ? 1 : 0),
                                                                                        new QueryParamML(ParamTypeML.String, info.send_to, 50),
                                                                                        new QueryParamML(ParamTypeML.Guid, info.print_format_id)}));

                // With a null attachments list, only the template statement runs; an empty list
                // still calls SaveDocumentAttachment.
                if (info.attachments != null)
                {
                    foreach (AbAttachment att in info.attachments)
                    {
                        // Each attachment is changed in place, marked as AlertTemplate and dated
                        // with the server's current time, before it is handed on.
                        att.category = ABAttachmentCategory.AlertTemplate;
                        att.vdate = ABConvert.ToDateTimeString(DateTime.Now);
                    }
                    // The template id, mode as int and name are passed along with lst, so
                    // statements the attachment save adds run in the same SetData call as the
                    // template.
                    ret_obj = FABDataService.SaveDocumentAttachment(exdata, info.id, info.mode.GetHashCode(), info.name, info.attachments, lst);
                    if(ret_obj.ReturnCode != APIReturnCode.AllOK)
                    {
                        // A failed attachment save returns before SetData, so neither the template
                        // nor any attachment statement is run.
                        return ret_obj;
                    }
                }

                return DataAccess.SetData(exdata, lst);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.SystemError, "API: Save_EmailSMSTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
    }
}
