/*
 * Serves login and several back-office helpers over one data layer. LoginUser resolves the caller
 * through APIExtendedData and refuses offline licences. It then records the login and builds an
 * ABUserValidationInfo with login counts, OTP, sales partner, feedback and survey state, which it
 * returns as JSON. GetSurveyIndex feeds that login result. The other methods stand alone: a
 * bill-against-payment outstanding record, a bill of materials expanded into MRP rows, a party's
 * April–March turnover, a log file append, and a scan of every enterprise database for vouchers
 * without detail rows whose stock entries point at another voucher. Offline mode, read from
 * offlineparameters, skips most support-database work.
 */
using System;
using ABGeneral;
using System.ServiceModel;
using System.Data;
using System.Web;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net.Http;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Does not look the user up by login_id or password itself: identity comes from
        /// APIExtendedData.GetExtendedData, the inputs are only checked for null or blank, and
        /// password is copied into the result. The reply carries JSON in JsonDataTable, encrypted
        /// unless the caller used one of two fixed keys, and any exception becomes a ServerError
        /// whose message names this API.
        /// </summary>
        internal static ABServiceRetObject LoginUser(string login_id, string password, bool GetAPIData = false)
        {
            // Prefilled as a ServerError so the early returns below, including the one for a null
            // apiData, hand back an error unless a later path overwrites it.
            ABServiceRetObject abRetObject = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            // Null inputs give MandatoryInputNull, while a non-null but blank login_id is caught
            // inside the try with EnterpriseIDInvalid; an empty password passes both checks.
            if (login_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryInputNull, "Invalid Input : login_id");
            }

            if (password == null)
            {
                return new ABServiceRetObject(APIReturnCode.MandatoryInputNull, "Invalid Input : password");
            }

            List<SetDataInfo> lstSelectDataSet = new List<SetDataInfo>();

            try
            {
                if (string.IsNullOrWhiteSpace(login_id))
                {
                    abRetObject.Message = "User Name cannot be left blank";
                    abRetObject.ReturnCode = APIReturnCode.EnterpriseIDInvalid;
                    return abRetObject;
                }

                // The resolved context supplies the enterprise, company, user, key and database
                // names used by every later step; when it comes back null, abRetObject is returned
                // as it stands.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(abRetObject, true);

                if (apiData == null)
                {
                    return abRetObject;
                }

                string msg = string.Empty;
                // The admin key skips the licence check. For other keys, if the first
                // ent_subscription row for this enterprise and company has a product_type that
                // counts as offline, online login is refused; with no row or a failed query (an
                // empty DataSet is requested on error), login goes on.
                if (apiData.api_key != "<admin-api-key>")
                {
                    DataSet data_retailer = GetMisc(apiData, 
                        $@"select product_type 
 from ent_subscription 
 where enterprise_id = '{apiData.enterprise_id}' and company_id = '{apiData.company_id}'", 
                        DatabaseType.Static, 
                        out msg, 
                        emptyDataSetWhenError: true);

                    if (!AbValidateData.IsNotValidDataSet(data_retailer) && ABConvertBusiness.IsOfflineProductType((ABSubscriptionProductType)ABConvert.ToInt32(data_retailer.Tables[0].Rows[0]["product_type"])))
                    {
                        return new ABServiceRetObject(APIReturnCode.ServerError, "You have offline license, can not login online..");
                    }
                }

                // The login log row gets a fresh Guid, the server's local time and the client
                // type's hash code, which for an enum is its numeric value.
                lstSelectDataSet.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLoginLog,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                    new QueryParamML(ParamTypeML.Int, apiData.GetClientType().GetHashCode())
                    ));

                // Only online mode bumps a per-enterprise counter in the support database, and
                // only for desktop or mobile clients; ReplaceInQuery puts the column name
                // dsk_log_count or mob_log_count into the query text.
                if (!offlineparameters.offlinemode)
                {
                    if (apiData.GetClientType() == ABClientType.Desktop || apiData.GetClientType() == ABClientType.Mobile)
                    {
                        lstSelectDataSet.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.UpdateLoginCount,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, apiData.GetClientType() == ABClientType.Desktop ? "dsk_log_count" : "mob_log_count")));
                    }
                }

                // Both writes go through one SetData call, and they run before the login counts
                // are read below.
                DataAccess.SetData(apiData, lstSelectDataSet);

                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online,
                        DataAccess.GetQuerySubType.GetEnterpriseCompanyLoginCount,
                        out msg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id));

                // A message from the count query ends the login as ServerError, after the log rows
                // above have already been written.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, msg);
                }

                ABUserValidationInfo user_info = new ABUserValidationInfo();

                user_info.api_key = apiData.api_key;

                user_info.user_id = apiData.user_id;
                user_info.user_name = apiData.username;
                user_info.master_type = apiData.master_type;

                user_info.password = password;

                user_info.enterprise_id = apiData.enterprise_id;
                user_info.default_company_id = apiData.company_id;
                user_info.company_id = apiData.company_id;

                // OTP login is turned on only when the context asks for it and a phone number is
                // on file; without a phone number the user logs in without OTP.
                user_info.otp_based_login = apiData.otp_based_login && !string.IsNullOrWhiteSpace(apiData.user_phone_no);
                user_info.mobile_dashboard_type = apiData.mobile_dashboard_type;

                // MDB data mode swaps in the offline database name.
                if (offlineparameters.isMDBDataModeforService())
                {
                    user_info.db_name = apiData.offline_db_name;
                }
                else
                {
                    user_info.db_name = apiData.db_name;
                }

                if (user_info.otp_based_login)
                {
                    // The code returned by SendOTP travels back inside the response.
                    user_info.otp = ABEmailUtility.SendOTP(apiData, apiData.user_phone_no, AbOTPFor.Login);
                }

                // A count of exactly 1 marks the first login of the enterprise or of the company;
                // with no count row both flags keep their defaults.
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    user_info.enterprise_first_time = ABConvert.ToInt32(ds.Tables[0].Rows[0]["enterprise_login_count"]) == 1;
                    user_info.company_first_time = ABConvert.ToInt32(ds.Tables[0].Rows[0]["company_login_count"]) == 1;
                }

                if (!offlineparameters.offlinemode)
                {
                    // Partner details are looked up only for a six-character code starting with
                    // "10": "104321" qualifies, while "204321" or "10432" do not. The first
                    // matching partner_onboarding row fills sales_partner_detail, and with no row
                    // it is never assigned.
                    if (!string.IsNullOrWhiteSpace(apiData.partner_code) && apiData.partner_code.Length == 6 && apiData.partner_code.StartsWith("10"))
                    {
                        DataSet ds_sales_partner = GetMisc(null, $@"select p.city, p.company_name, p.support_email as email, p.support_contact_person as first_name, p.last_name, p.office_address, p.support_phone_no as phone_no
 from partner_onboarding p
 where p.partner_code = '{MySql.Data.MySqlClient.MySqlHelper.EscapeString(apiData.partner_code)}'", DatabaseType.Support, out msg,
                            emptyDataSetWhenError: true);

                        if (!AbValidateData.IsNotValidDataSet(ds_sales_partner))
                        {
                            DataRow drow = ds_sales_partner.Tables[0].Rows[0];
                            user_info.sales_partner_detail = new ABSalesPartnerLoginedInfo();
                            user_info.sales_partner_detail.company_name = ABConvert.ToString(drow["company_name"]);
                            user_info.sales_partner_detail.fullname = ABConvert.ToString(drow["first_name"]) + " " + ABConvert.ToString(drow["last_name"]);
                            user_info.sales_partner_detail.phone = ABConvert.ToString(drow["phone_no"]);
                            user_info.sales_partner_detail.email = ABConvert.ToString(drow["email"]);
                            user_info.sales_partner_detail.office_address = ABConvert.ToString(drow["office_address"]);
                            user_info.sales_partner_detail.city = ABConvert.ToString(drow["city"]);
                        }
                    }
                }

                #region survey

                if (!offlineparameters.offlinemode)
                {
                    // Within 30 days of subscription_from, for example a subscription started 10
                    // days ago, no feedback is asked for.
                    if (ABConvert.ToDateTimeFromString(ServerStatic.GetSubscriptionInfo(apiData).subscription_from).AddDays(30) > DateTime.Now)
                    {
                        user_info.KYCPending = false;
                    }
                    else
                    {
                        // Mobile clients look for feedback that has a mobile rating and allow 30
                        // days; other clients look for feedback without a web rating and allow 60
                        // days. Both also need a non-zero overall rating and take the newest row
                        // by updated_at.
                        string cond = "";
                        int days = 0;
                        if (apiData.GetClientType() == ABClientType.Mobile)
                        {
                            cond = " and ifnull(rating_mobile, 0) <> 0 ";
                            days = -30;
                        }
                        else
                        {
                            cond = " and ifnull(rating_web, 0) = 0 ";
                            days = -60;
                        }

                        DataSet dsSurvey = GetMisc(null,
                                                   "Select * from feedback " +
                                                   " where enterprise_id = '" + apiData.enterprise_id + "' " +
                                                   " and ifnull(rating, 0) <> 0 " + cond + " order by updated_at desc limit 1",
                                                   DatabaseType.Support,
                                                   out msg, emptyDataSetWhenError: true);

                        // No matching feedback row means KYC is pending.
                        if (AbValidateData.IsNotValidDataSet(dsSurvey))
                        {
                            user_info.KYCPending = true;
                        }
                        else
                        {
                            DataRow drow = dsSurvey.Tables[0].Rows[0];

                            // With days = -60, feedback last updated 61 days ago is older than now
                            // minus 60 days, so KYC is pending; feedback 59 days old is not. The
                            // contact details are copied in both cases.
                            if (DateTime.Now.AddDays(days) > ABConvert.ToDateTime(drow["updated_at"]))
                            {
                                user_info.KYCPending = true;
                            }
                            else
                            {
                                user_info.KYCPending = false;
                            }

                            user_info.KYCDetail.contact_email = ABConvert.ToString(drow["email"]);
                            user_info.KYCDetail.contact_name = ABConvert.ToString(drow["name"]);
                            user_info.KYCDetail.contact_phone = ABConvert.ToString(drow["phone"]);
                            user_info.KYCDetail.enterprise_id = ABConvert.ToString(drow["enterprise_id"]);
                        }
                    }
                }
                else
                {
                    user_info.KYCPending = false;
                }
                #endregion

                // Survey state is filled in offline and online modes alike; GetSurveyIndex checks
                // offline mode itself.
                user_info.survey_done = GetSurveyIndex(apiData);

                // Two fixed keys get the user info as plain JSON; every other key gets it passed
                // through EncryptWebRequest.
                if (apiData.api_key == "<device-api-key>" || apiData.api_key == "<admin-api-key>")
                {
                    abRetObject.JsonDataTable = ABConvert.ClassToJson(user_info);
                }
                else
                {
                    abRetObject.JsonDataTable = ABConvert.EncryptWebRequest(ABConvert.ClassToJson(user_info));
                }

                // With GetAPIData set, the whole resolved context replaces the user info,
                // unencrypted, whatever the key.
                if (GetAPIData)
                {
                    abRetObject.JsonDataTable = ABConvert.ClassToJson(apiData);
                }

                return AbGeneralFunction.ReturnOK(abRetObject);
            }
            catch (Exception lx)
            {
                // The exception is logged against the current method, and its message is returned
                // after an "API: LoginUser" line.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), lx, lx.Message);
                return new ABServiceRetObject(APIReturnCode.ServerError, @"API: LoginUser" + Environment.NewLine + lx.Message.ToString());
            }
        }
        /// <summary>
        /// Returns 4 in offline mode, and also when the enterprise has no subscription outside the
        /// listed product types with a from_period at least three months old. Otherwise it reads
        /// the caller's own survey row from the support database. It returns 0 when there is none,
        /// 4 when more than five of the enterprise's rows already hold survey_index 4, and the
        /// stored survey_index otherwise.
        /// </summary>
        private static int GetSurveyIndex(APIExtendedData apiData)
        {
            if (offlineparameters.offlinemode)
            {
                return 4;
            }

            string msg = "";
            // The excluded product types enter the query as their numeric enum values. The cutoff
            // is today minus three months, formatted yyyy-MM-dd, so a subscription whose
            // from_period is two months back does not count yet.
            DataSet ds = GetMisc(null, $@" select count(*) as valid_enterprise 
 from ent_subscription 
 where enterprise_id = '{apiData.enterprise_id}' and product_type not in ({ABSubscriptionProductType.ABWeb.GetHashCode()}, 
 {ABSubscriptionProductType.Offline.GetHashCode()}, {ABSubscriptionProductType.Smart.GetHashCode()}, {ABSubscriptionProductType.Advanced.GetHashCode()}, {ABSubscriptionProductType.Premium.GetHashCode()}, {ABSubscriptionProductType.Neo.GetHashCode()})
 and from_period <= '{DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd")}'", 
 DatabaseType.Static, 
 out msg, 
 emptyDataSetWhenError: true);

            // The count row is read without a validity check; count(*) yields one row whenever the
            // query succeeds.
            if (ABConvert.ToInt32(ds.Tables[0].Rows[0]["valid_enterprise"]) <= 0)
            {
                return 4;
            }

            // One query returns the user's row together with a subquery count of the enterprise's
            // rows at survey_index 4, repeated on every row; only the first row is read.
            ds = GetMisc(null, $@"Select cu.survey_index, (select count(*) from ab_survey_24_nov where enterprise_id = '{apiData.enterprise_id}' and ifnull(survey_index, 0) = 4) as enterprise_count
 from ab_survey_24_nov cu
 where cu.user_id = '{apiData.user_id}' ", 
 DatabaseType.Support, 
 out msg, 
 emptyDataSetWhenError: true);

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return 0;
            }

            DataRow drow = ds.Tables[0].Rows[0];

            if (ABConvert.ToInt32(drow["enterprise_count"]) > 5)
            {
                return 4;
            }

            return ABConvert.ToInt32(drow["survey_index"]);
        }
        /// <summary>
        /// Builds an outstanding entry that ties a payment to a bill. bill_id, bill_no, location,
        /// salesman and due date come from the bill, while vid, vno, vdate and the debit or credit
        /// side come from the payment. The local amount is amount_fc times conv_rate, so 200 at a
        /// rate of 1.25 gives 250. Cash discount and fluctuation are zero. Both dates are parsed
        /// and reformatted into ABConvert's date-time string form.
        /// </summary>
        internal static AbIBillOutstanding GetBillVsPaymentPosting(AbIPartyPaymentDetail bill, AbIPartyPaymentDetail pay, double amount_fc, double conv_rate, string party_id, string sub_party_id)
        {
            return new AbIBillOutstanding()
            {
                bill_id = bill.bill_id,
                bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(bill.bill_date)),
                bill_no = bill.bill_no,
                location_id = bill.bill_location_id,
                salesman_id = bill.salesman_id,
                due_date = bill.due_date,
                amount_fc = amount_fc,
                amount_lc = amount_fc * conv_rate,
                conversion_rate = conv_rate,
                cash_discount = 0,
                debit_credit = (AbDebitCredit)pay.debit_credit,
                detail_id = Guid.Empty.ToString(),
                fluctuation = 0,
                outstanding_type = AbBillOutstandingType.Against,
                remark = "",
                vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(pay.bill_date)),
                vid = pay.bill_id,
                vno = pay.bill_no,
                party_id = party_id,
                sub_party_id = sub_party_id
            };
        }
        /// <summary>
        /// Expands BOM bom_master_id into rows of ds.Tables[0] for the MRP row dr, recursing into
        /// components that have their own BOM. dr is a template whose columns every new row copies,
        /// so the table must share its columns, including item_id, item_name, sub_item_id,
        /// sub_item_name, qty, cost_price and cost_amount. dr must also carry branch_id and qty.
        /// Neither dr nor the intermediate rows built for sub-BOMs are added to the table.
        /// </summary>
        internal static void AddBOMInProjectMRP(APIExtendedData apiData, Guid bom_master_id, DataSet ds, DataRow dr, int level, AbIInventorySetup InventorySetup)
        {
            // A call with a level above 3 adds nothing, so a component whose BOM would be expanded
            // below that depth contributes no rows to ds.
            if (level > 3)
            {
                return;
            }

            string msg = "";

            // For each component line, in BOM sequence, the query returns item and sub-item names
            // and the per-unit quantity. It also returns the first BOM that makes the component,
            // if any, and a stock valuation at dr's branch using the setup's valuation method,
            // which is used below as unit cost.
            DataSet ds1 = GetMisc(apiData, "select b.rm_item_id, mst_item.name as rm_item_name, b.rm_sub_item_id, mst_sub_item.name as rm_sub_item_name, b.rm_qty, " +
                " (select master_id from tr_bom where finish_item_id = b.rm_item_id limit 1) as rm_bom_master_id, " +
                " GetStockValuationFinal(b.enterprise_id, b.company_id, b.rm_item_id, '', '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(dr["branch_id"])) + @"', '', '', 0, '" + Guid.Empty + "', now(), " + InventorySetup.stock_valuation_method.GetHashCode() + ", 0, 0) as stock_val " +
                " from tr_bom b " +
                " left outer join mst_item on mst_item.id = b.rm_item_id " +
                " left outer join mst_sub_item on mst_sub_item.id = b.rm_sub_item_id " +
                " where b.enterprise_id = '" + apiData.enterprise_id + "' and b.company_id = '" + apiData.company_id + "' and b.master_id = '" + bom_master_id + "' order by b.sequence "
                , DatabaseType.Online, out msg, emptyDataSetWhenError: true);

            foreach (DataRow drow in ds1.Tables[0].Rows)
            {
                // A component with its own BOM is exploded further with a scaled quantity: parent
                // qty 10 and rm_qty 3 pass qty 30 down as the next parent quantity.
                if (ABConvert.ToGuid(drow["rm_bom_master_id"]) != Guid.Empty)
                {
                    DataRow dr_sub = ds.Tables[0].NewRow();
                    dr_sub.ItemArray = dr.ItemArray;
                    dr_sub["qty"] = ABConvert.ToDouble(dr["qty"]) * ABConvert.ToDouble(drow["rm_qty"]);
                    AddBOMInProjectMRP(apiData, ABConvert.ToGuid(drow["rm_bom_master_id"]), ds, dr_sub, level + 1, InventorySetup);
                }
                else
                {
                    // A plain component becomes a final row carrying dr's other columns; for
                    // example parent qty 10, rm_qty 2.5 and stock_val 4 give qty 25, cost_price 4
                    // and cost_amount 100.
                    DataRow drow1 = ds.Tables[0].NewRow();
                    drow1.ItemArray = dr.ItemArray;
                    drow1["item_id"] = drow["rm_item_id"];
                    drow1["item_name"] = drow["rm_item_name"];
                    drow1["sub_item_id"] = drow["rm_sub_item_id"];
                    drow1["sub_item_name"] = drow["rm_sub_item_name"];
                    // The quantity is the BOM quantity multiplied by the parent quantity at each
                    // level.
                    double req_qty = ABConvert.ToDouble(dr["qty"]) * ABConvert.ToDouble(drow["rm_qty"]);
                    drow1["qty"] = req_qty;
                    drow1["cost_price"] = drow["stock_val"];
                    drow1["cost_amount"] = req_qty * ABConvert.ToDouble(drow["stock_val"]);

                    ds.Tables[0].Rows.Add(drow1);
                }
            }
        }
        /// <summary>
        /// Reads the expired flag from the subscription info ServerStatic returns for this context.
        /// </summary>
        internal static bool IsSubscriptionExpired(APIExtendedData apiData)
        {
            return ServerStatic.GetSubscriptionInfo(apiData).subscription_expired;
        }
        /// <summary>
        /// Returns a party's invoice turnover when sales_case is true, or its delivery challan
        /// turnover otherwise, over the April–March year containing vdate. Any query message or
        /// empty result yields 0.
        /// </summary>
        internal static double GetTurnover(APIExtendedData apiData, string party_id, string vdate, bool sales_case)
        {
            Guid company_id = ABConvert.ToGuid(apiData.company_id);
            Guid enterprise_id = ABConvert.ToGuid(apiData.enterprise_id);

            DateTime dt_from = ABConvert.DBMinimumDate;
            DateTime dt_to = ABConvert.DBMinimumDate;
            DateTime date = ABConvert.ToDateTimeFromString(vdate);

            // April onward belongs to the year starting that April, and January to March to the
            // year that began the previous April. A vdate in June of year Y gives 1 April Y to 31
            // March Y+1 at 23:59:59, and one in February of Y gives 1 April Y-1 to 31 March Y.
            if (date.Month >= 4)
            {
                dt_from = new DateTime(date.Year, 4, 1, 0, 0, 0);
                dt_to = new DateTime(date.Year + 1, 3, 31, 23, 59, 59);
            }
            else
            {
                dt_from = new DateTime(date.Year - 1, 4, 1, 0, 0, 0);
                dt_to = new DateTime(date.Year, 3, 31, 23, 59, 59);
            }
            string msg = "";
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online,
                (sales_case ? DataAccess.GetQuerySubType.GetPartyInvoiceTurnOver : DataAccess.GetQuerySubType.GetPartyDeliveryChallanTurnOver),
                out msg,
                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                new QueryParamML(ParamTypeML.Guid, company_id),
                new QueryParamML(ParamTypeML.Guid, party_id),
                new QueryParamML(ParamTypeML.DateTime, dt_from),
                new QueryParamML(ParamTypeML.DateTime, dt_to));

            if (!string.IsNullOrWhiteSpace(msg) || AbValidateData.IsNotValidDataSet(ds))
            {
                return 0;
            }

            return ABConvert.ToDouble(ds.Tables[0].Rows[0]["turnover"]);
        }
        /// <summary>
        /// Appends the message as one line only when the file already exists, so creating or
        /// removing that file turns this logging on or off; the method never creates it.
        /// </summary>
        internal static void TempLog(string message)
        {
            string filepath = @"C:\ab_log\ab_log.txt";

            if (!File.Exists(filepath))
            {
                return;
            }

            File.AppendAllText(filepath, message + Environment.NewLine);
        }
        /// <summary>
        /// Looks in every database named in ent_enterprise, across six header/detail table pairs,
        /// for vouchers with no detail rows whose et_stock entries point at detail rows of another
        /// voucher in the same table. It returns the findings as a one-column text report in JSON,
        /// or DataNotExist when no query returns rows.
        /// </summary>
        internal static ABServiceRetObject CheckCalveriaMismatch()
        {
            string msg = "";

            DataSet ds_db = GetMisc(null, @"select distinct db_name from ent_enterprise order by db_name ", DatabaseType.Static, out msg, emptyDataSetWhenError: true);

            List<string> lst_tbl = new List<string>();
            lst_tbl.Add("tr_delivery.tr_delivery_detail");
            lst_tbl.Add("tr_invoice.tr_invoice_detail");
            lst_tbl.Add("tr_journal.tr_journal_detail");
            lst_tbl.Add("tr_material_adjustment.tr_material_adjustment_detail");
            lst_tbl.Add("tr_order.tr_order_detail");
            lst_tbl.Add("tr_cash_bank.tr_cash_bank_detail");

            List<string> lst_descr = new List<string>();

            // Each pass uses a new APIExtendedData with only db_name set; the query has no
            // enterprise or company filter, so its rows span all companies in that database.
            foreach (DataRow drow_db in ds_db.Tables[0].Rows)
            {
                APIExtendedData apiData = new APIExtendedData();
                apiData.db_name = ABConvert.ToString(drow_db["db_name"]);

                bool tbl_exist = false;

                foreach (string item in lst_tbl)
                {
                    // Each entry names a header and a detail table joined by a dot: arr[0] serves
                    // both the err_ and ok_ header joins, arr[1] both detail joins.
                    string[] arr = item.Split('.');

                    // A row appears for each stock entry of an err_ voucher with no detail rows
                    // (err_det.id is null) whose detail_id matches a detail row of some ok_
                    // voucher. The ordering by company, vtype, location and date drives the
                    // grouping below.
                    string qry = $@" select ent_company.code as company_code, mst_location.name as location_name, err_header.vtype, err_header.vno as err_vno, err_header.vdate as err_date, err_header.id as err_id, 
 mst_item.name as item_name, st.qty, ok_header.vno as ok_vno, ok_header.vdate as ok_date, ok_header.id as ok_id
 from {arr[0]} err_header 
 left outer join {arr[1]} err_det on err_det.vid = err_header.id 
 left outer join ent_company on ent_company.id = err_header.company_id 
 left outer join mst_location on mst_location.id = err_header.branch_id 
 left outer join et_stock st on st.vid = err_header.id 
 left outer join mst_item on mst_item.id = st.item_id
 left outer join {arr[1]} ok_det on ok_det.id = st.detail_id
 left outer join {arr[0]} ok_header on ok_header.id = ok_det.vid 
 where err_det.id is null And err_header.vtype < 1000 And err_header.vdate > '2023-04-01' And ok_header.id is not null 
 Order By company_code, vtype, location_name, err_date ";

                    DataSet ds = GetMisc(apiData, qry, DatabaseType.Online, out msg, emptyDataSetWhenError: true);

                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        string descr = "DB Name: " + ABConvert.ToString(drow_db["db_name"]);
                        // The database heading is added once, even when several tables report
                        // rows.
                        if (!lst_descr.Contains(descr))
                        {
                            lst_descr.Add(descr);
                        }

                        tbl_exist = true;

                        string company_code = "";
                        string location_name = "";
                        int vtype = 0;

                        // Holds the ok_id values already written for this table, so each ok_
                        // voucher is reported once however many rows share it.
                        List<string> lst_full = new List<string>();

                        // Grouping relies on the query's order by company, vtype and location; a
                        // new company resets the location and vtype so their headings print again.
                        foreach (DataRow drow in ds.Tables[0].Rows)
                        {
                            if (ABConvert.ToString(drow["company_code"]) != company_code)
                            {
                                company_code = ABConvert.ToString(drow["company_code"]);
                                lst_descr.Add("    Company Code: " + company_code);
                                location_name = "";
                                vtype = 0;
                            }

                            if (ABConvert.ToInt32(drow["vtype"]) != vtype)
                            {
                                vtype = ABConvert.ToInt32(drow["vtype"]);

                                lst_descr.Add("        VType: " + vtype.ToString().Replace("Et_",""));
                                location_name = "";
                            }

                            if (ABConvert.ToString(drow["location_name"]) != location_name)
                            {
                                location_name = ABConvert.ToString(drow["location_name"]);
                                lst_descr.Add("            Location: " + location_name);
                            }

                            string ok_id = ABConvert.ToString(drow["ok_id"]);

                            if (!string.IsNullOrWhiteSpace(ok_id) && !lst_full.Contains(ok_id))
                            {
                                lst_full.Add(ok_id);

                                // Gathers every row of this table's result with the same ok_id,
                                // whatever the current company or location heading. Items and
                                // error vouchers are each listed once, and an item shows the qty
                                // of its first row.
                                DataRow[] drows = ds.Tables[0].Select("ok_id = '"+ ok_id + "'");

                                lst_descr.Add("                OK Voucher No: " + ABConvert.ToString(drow["ok_vno"]) + " Dated: " + ABConvert.ToDateTime(drow["ok_date"]).ToString("dd/MM/yyyy"));

                                lst_descr.Add("                Item detail");

                                List<string> lst_inner = new List<string>();

                                foreach (DataRow drow_0 in drows)
                                {
                                    string item_name = ABConvert.ToString(drow_0["item_name"]);

                                    if (!lst_inner.Contains(item_name))
                                    {
                                        lst_inner.Add(item_name);
                                        lst_descr.Add("                " + item_name + " " + ABConvert.ToString(drow_0["qty"]));
                                    }
                                }

                                lst_descr.Add("                Error Vouchers");

                                List<string> lst_inner1 = new List<string>();

                                foreach (DataRow drow_0 in drows)
                                {
                                    string err_vno = ABConvert.ToString(drow_0["err_vno"]);

                                    if (!lst_inner1.Contains(err_vno))
                                    {
                                        lst_inner1.Add(err_vno);
                                        lst_descr.Add("                VNo: " + err_vno + ", Dated: " + ABConvert.ToDateTime(drow_0["err_date"]).ToString("dd/MM/yyyy"));
                                    }
                                }
                            }

                        }
                    }

                }

                // Two separator lines close each database that had any findings.
                if (tbl_exist)
                {
                    lst_descr.Add("---------------------------------------------------------------------");
                    lst_descr.Add("---------------------------------------------------------------------");
                }

            }

            // Lines are added only when some query returned rows, so an empty list means nothing
            // was found in any database.
            if(lst_descr.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.DataNotExist, "Data Not Exist");
            }

            // Each report line becomes one row of a single Description column before the JSON
            // conversion.
            DataTable dt_final = new DataTable();
            dt_final.Columns.Add("Description");

            foreach (var item in lst_descr)
            {
                DataRow drow_final = dt_final.NewRow();
                drow_final["Description"] = item;
                dt_final.Rows.Add(drow_final);
            }

            return AbGeneralFunction.ReturnOK(new ABServiceRetObject(APIReturnCode.OK, "")
            {
                JsonDataTable = ABConvert.DataTableToJSon(dt_final)
            });
        }
    }
}
