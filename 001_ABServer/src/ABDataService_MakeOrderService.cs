/*
 * Exposes service endpoints of the partial ABDataService class for POS dispatch and packing,
 * logistics messages, bulk order-to-invoice conversion, customer opening balances and
 * credit-note/advance lookups. Each endpoint first builds a Failure result, asks
 * APIExtendedData.GetExtendedData for the caller's context (enterprise, company, user), and
 * returns that pre-built result when no context comes back. Reads go through DataAccess.GetData or
 * FABDataService.GetMisc, and their first table is returned as JSON in JsonDataTable. Writes are
 * gathered into a list of SetDataInfo entries and handed to DataAccess.SetData in one call. Most
 * endpoints log exceptions through ABLogger and turn them into a Failure result that carries the
 * message. GetPOSInvPendingForCourier returns its pre-built failure without logging, and the
 * customer-opening save and delete have no exception handler.
 */
namespace ABServer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Web;

    using ABGeneral;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;


    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal by doubling each backslash
        /// and each single quote; null becomes an empty string. Example: a\'b becomes a\\''b, which
        /// the database reads back as a\'b, so a backslash in the input cannot combine with the
        /// following quote into an escape sequence.
        /// </summary>
        private static string EscapeMySqlLiteral(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Hands the alteration-delivery save to FABDataService under the POSAlterationDelivery
        /// menu; is_new_mode and delivery pass through unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_POSAlterationDelivery(bool is_new_mode, AbIPOSAlterationDelivery delivery)
        {
            // Pre-built failure result. GetExtendedData receives it, and when no caller context is
            // available, this same object is what the method returns.
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj);
                if (ext_data == null) { return ret_obj; }

                return FABDataService.SaveUpdate_POSAlterationDelivery(ext_data,
                                                                       AbMenuMaster.POSAlterationDelivery,
                                                                       is_new_mode,
                                                                       delivery);
            }
            catch (Exception ex)
            {
                // The exception is logged and reported as Failure, with the endpoint name and the
                // exception message separated by a newline, so the caller never receives the
                // exception itself.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: SaveUpdate_POSAlterationDelivery" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Only a null counter_id is rejected; an empty string still goes to FABDataService, which
        /// runs the status check in DayStartCloseUI mode.
        /// </summary>
        public ABServiceRetObject POSCheckDayStartCloseStatus(string counter_id)
        {
            if (counter_id == null) { return new ABServiceRetObject(APIReturnCode.Failure, "Invalid Data: counter_id"); }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj);
                if (ext_data == null) { return ret_obj; }

                return FABDataService.POSCheckDayStartCloseStatus(ext_data, counter_id, FABDataService.DayStartCloseStatusCheckMode.DayStartCloseUI);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: POSCheckDayStartCloseStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists POS invoices pending dispatch for a period, either as a summary built by
        /// FABDataService or as detail rows queried here.
        /// </summary>
        public ABServiceRetObject GetPOSInvPendingForDispatch(string fromDate,
                                                              string toDate,
                                                              string counter_id,
                                                              bool is_summary,
                                                              AbPOSInvPendingOption pending_option,
                                                              AbPOSInvSearchOption search_option,
                                                              string search_value)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");

            // Only empty strings are rejected, and this happens before the context lookup; null
            // dates pass this check and reach the date conversion.
            if (fromDate == "" || toDate == "")
            { return new ABServiceRetObject(APIReturnCode.Failure, "Please select period"); }

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                string err_msg = "";

                // Widens the period to whole days, moving the start date to its day start and the
                // end date to its day end, so invoices at any time on the last day are included.
                fromDate = ABConvert.ToDateTime_DayStart(fromDate);
                toDate = ABConvert.ToDateTime_DayEnd(toDate);

                // The summary branch receives the widened dates and every filter option; the
                // detail branch below uses neither pending_option, search_option nor search_value.
                if (is_summary)
                {
                    return FABDataService.GetPOSInvPendingForDispatchSummary(ext_data,
                                                                             fromDate: fromDate,
                                                                             toDate: toDate,
                                                                             counter_id: counter_id,
                                                                             pending_option: pending_option,
                                                                             search_option: search_option,
                                                                             search_value: search_value);
                }

                // Optional counter filter that is spliced into the query text through
                // ReplaceInQuery. When ABConvert.ToGuid yields Guid.Empty, the filter stays empty
                // and all counters are listed.
                string fil = "";
                if (ABConvert.ToGuid(counter_id) != Guid.Empty) { fil = fil + " and inv.pos_counter_id = '" + counter_id + "' "; }

                // Parameters are passed positionally: enterprise, company, from date, to date,
                // then the filter text.
                DataSet ds1 = DataAccess.GetData(ext_data,
                                                 DatabaseType.Online,
                                                 DataAccess.GetQuerySubType.GetPOSInvPendingForDispatch,
                                                 out err_msg,
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                 new QueryParamML(ParamTypeML.Date, fromDate),
                                                 new QueryParamML(ParamTypeML.Date, toDate),
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, fil));

                // A non-blank err_msg takes precedence over any data and is returned as the
                // failure message.
                if (!string.IsNullOrWhiteSpace(err_msg)) { return new ABServiceRetObject(APIReturnCode.Failure, err_msg); }

                // A data set with no usable table counts as a success with an empty message and no
                // JsonDataTable, so callers must treat a missing table as zero rows.
                if (AbValidateData.IsNotValidDataSet(ds1)) { return new ABServiceRetObject(APIReturnCode.GeneralSuccess, ""); }

                // Only the first table is serialized; ret_data, which now carries the JSON, is
                // passed to ReturnOK to form the success result.
                ret_data.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: GetPOSInvPendingForDispatch" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists invoices pending courier for the caller's enterprise and company, with no further
        /// filter.
        /// </summary>
        public ABServiceRetObject GetPOSInvPendingForCourier()
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");

            // Any exception here returns the pre-built "Error" failure, without logging and
            // without the exception message.
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                string err_msg = "";

                DataSet ds1 = DataAccess.GetData(ext_data,
                                                 DatabaseType.Online,
                                                 DataAccess.GetQuerySubType.GetPOSInvPendingForCourier,
                                                 out err_msg,
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.company_id));

                if (!string.IsNullOrWhiteSpace(err_msg)) { return new ABServiceRetObject(APIReturnCode.Failure, err_msg); }

                if (AbValidateData.IsNotValidDataSet(ds1)) { return new ABServiceRetObject(APIReturnCode.GeneralSuccess, ""); }

                ret_data.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception)
            { return ret_data; }
        }

        /// <summary>
        /// Records dispatch quantities. Each entry with a valid detail_id queues one
        /// UpdatePOSDispatch row, plus an invoice tracking update when shipping data is present.
        /// The whole list then goes through a single SetData call. Entries whose detail_id is not a
        /// valid GUID are skipped without any error.
        /// </summary>
        public ABServiceRetObject UpdatePOSDispatch(List<AbDispatchQty> lstVID)
        {
            // Null or empty lists are rejected with IncorrectInput before any context lookup.
            if (lstVID == null || lstVID.Count <= 0) { return new ABServiceRetObject(APIReturnCode.IncorrectInput, "Invalid Input : lstVID"); }

            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                // Writes are refused once the subscription has expired; the read-only endpoints in
                // this class do not make this check.
                if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                List<SetDataInfo> lstQry = new List<SetDataInfo>();
                foreach (AbDispatchQty info in lstVID)
                {
                    if (AbValidateData.IsValidGUID(info.detail_id))
                    {
                        // The UpdatePOSDispatch layout takes 24 positional values, shared with
                        // UpdatePOSInvoicePackingDetail. Each row starts with a fresh GUID and the
                        // current local time. Here the slots that carry the LR number,
                        // transporter, batch fields, dispatch flag and shipping details in the
                        // packing call are filled with blanks, zero, false and a null date. The
                        // tenth value is fixed at 1, and the username is passed with a length of
                        // 50.
                        lstQry.Add(new SetDataInfo(fieldList: new[]
                                                              {
                                                                   new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                                                   new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                   new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                                   new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                                   new QueryParamML(ParamTypeML.Guid, info.detail_id),
                                                                   new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode()),
                                                                   new QueryParamML(ParamTypeML.Guid, info.vid),
                                                                   new QueryParamML(ParamTypeML.Guid, info.item_id),
                                                                   new QueryParamML(ParamTypeML.Decimal, info.disp_qty),
                                                                   new QueryParamML(ParamTypeML.Int, 1),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.Guid, ""),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.Int, 0),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.Bool, false),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.Date, null),
                                                                   new QueryParamML(ParamTypeML.String, ""),
                                                                   new QueryParamML(ParamTypeML.String, ext_data.username, 50)
                                                              },
                                                      dbType: DatabaseType.Online,
                                                      querySubType: DataAccess.SetQuerySubType.UpdatePOSDispatch));

                        // Either a shipping company or a document number is enough to trigger the
                        // invoice update, and both columns are then overwritten. A missing value
                        // is written as an empty string, because EscapeMySqlLiteral turns null
                        // into "".
                        if (!string.IsNullOrWhiteSpace(info.shipp_comp_id) || !string.IsNullOrWhiteSpace(info.shipp_doc_no))
                        {
                            // Only an empty vid skips the update. The statement is queued right
                            // after the dispatch row of the same entry, so the list keeps a
                            // row-then-invoice order per entry.
                            if (info.vid != "")
                            {
                                string up = " Update tr_invoice set shipping_tracking_no = '" + EscapeMySqlLiteral(info.shipp_doc_no) + "', "
                                                                 + " shipping_company_id='" + EscapeMySqlLiteral(info.shipp_comp_id) + "' "
                                          + " Where id = '" + EscapeMySqlLiteral(info.vid) + "'";

                                lstQry.Add(new SetDataInfo(fieldList: new[] { new QueryParamML(ParamTypeML.ReplaceInQuery, up) },
                                                           dbType: DatabaseType.Online,
                                                           querySubType: DataAccess.SetQuerySubType.ExecuteMisc));
                            }
                        }
                    }
                }

                // All queued statements go to SetData together, and its result is returned
                // unchanged; if no entry had a valid detail_id, the list passed in is empty.
                ret_data = DataAccess.SetData(ext_data, lstQry);
                return ret_data;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: UpdatePOSDispatch" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves packing and logistics details for an invoice's lines. It checks LR numbers and
        /// reads the current maximum batch numbers. It then queues a delete of the invoice's
        /// existing dispatch rows, followed by fresh rows and tracking updates, and runs them in
        /// one SetData call. On success it sends a WhatsApp message per batch. Any validation
        /// failure returns before SetData, so nothing that was queued gets written.
        /// </summary>
        public ABServiceRetObject UpdatePOSInvoicePackingDetail(List<AbPOSInvForDispatchBatchDetail> lstInfo)
        {
            if (lstInfo == null || lstInfo.Count <= 0) { return new ABServiceRetObject(APIReturnCode.IncorrectInput, "Invalid Input : lstInfo"); }

            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            string err_msg = "";
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                List<string> lst_lr = new List<string>();
                // Financial period that contains today's date, used to bound the LR-number check;
                // it comes from the server clock, not from the invoice date.
                ABPeriod p1 = FABUtilityService.GetFinancialPeriodForDate(ext_data, DateTime.Now);

                // The user's alias becomes the leading part of every generated batch number; it
                // stays empty when no user row is found.
                string user_alias = "";
                DataSet ds_alias = FABDataService.GetMisc(ext_data, "select alias from ent_user where id = '" + ext_data.user_id + "'", DatabaseType.Online, out err_msg, true);
                if (!AbValidateData.IsNotValidDataSet(ds_alias)) { user_alias = ABConvert.ToString(ds_alias.Tables[0].Rows[0]["alias"]); }

                foreach (AbPOSInvForDispatchBatchDetail info in lstInfo)
                {
                    // An LR number is checked only when it is non-blank and both the transporter
                    // and invoice ids are non-empty GUIDs. lst_lr ensures each LR number is
                    // checked once per request, even when several lines carry it.
                    if (!string.IsNullOrWhiteSpace(info.lr_no) && ABConvert.ToGuid(info.transporter.id) != Guid.Empty && ABConvert.ToGuid(info.vid) != Guid.Empty && !lst_lr.Contains(info.lr_no))
                    {
                        lst_lr.Add(info.lr_no);
                        // Looks for another invoice (a different id) of the same enterprise and
                        // company with the same transporter and LR number, dated within the
                        // period. ifnull lets null columns compare as empty strings. A single
                        // match rejects the whole request.
                        if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(ext_data,
                                                                                     " select id from tr_invoice "
                                                                                   + " where enterprise_id = '" + ext_data.enterprise_id + "' "
                                                                                        + " and company_id = '" + ext_data.company_id + "' "
                                                                                        + " and ifnull(shipping_company_id, '') = '" + EscapeMySqlLiteral(info.transporter.id) + "' "
                                                                                        + " and ifnull(shipping_tracking_no, '') = '" + EscapeMySqlLiteral(info.lr_no) + "' "
                                                                                        + " and id <> '" + EscapeMySqlLiteral(info.vid) + "' "
                                                                                        + " and vdate >= '" + p1.FromDate.ToString("yyyy-MM-dd 00:00:00") + "' "
                                                                                        + " and vdate <= '" + p1.ToDate.ToString("yyyy-MM-dd 23:59:59") + "' ",
                                                                                     DatabaseType.Online,
                                                                                     out err_msg,
                                                                                     true)))
                        {
                            return new ABServiceRetObject(APIReturnCode.Failure, "LR No: " + info.lr_no + " Exist For Transporter within Financial Period");
                        }
                    }
                }

                // The list begins with a DeletePOSDispatch keyed by the first entry's vid, so the
                // invoice's existing dispatch rows are cleared in the same SetData call that
                // inserts the new ones. Only lstInfo[0].vid is used for this delete and for the
                // existing-rows check below.
                List<SetDataInfo> lstQry = new List<SetDataInfo>();

                // Highest batch_num per batch_prefix across all dispatch rows of the company, read
                // once before the loop; every number generated below is derived from this snapshot
                // plus the caller's batch_num.
                DataSet ds_batch = FABDataService.GetMisc(ext_data, " select batch_prefix, max(batch_num) as max_batch_num "
                                                                  + " from tr_invoice_dispatch "
                                                                  + " where enterprise_id = '" + ext_data.enterprise_id + "' "
                                                                       + " and company_id = '" + ext_data.company_id + "' "
                                                                  + " group by batch_prefix ", DatabaseType.Online, out err_msg, true);

                //20210223 delete exist
                lstQry.Add(new SetDataInfo(fieldList: new[]
                                                      {
                                                           new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                           new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                           new QueryParamML(ParamTypeML.Guid, lstInfo[0].vid)
                                                      },
                                           dbType: DatabaseType.Online,
                                           querySubType: DataAccess.SetQuerySubType.DeletePOSDispatch));

                // Collects a comma-separated list of quoted invoice ids for the WhatsApp lookup
                // after saving, e.g. 'id1','id2', — the trailing comma is removed later.
                string vid = "";
                // A batch_no on any entry marks the request as a resave of existing packing data.
                // When no entry has one, it is a first save, and it is refused if dispatch rows
                // already exist for the invoice.
                bool is_batch_exist = false;
                foreach (AbPOSInvForDispatchBatchDetail info1 in lstInfo)
                {
                    if (!string.IsNullOrWhiteSpace(info1.batch_no))
                    {
                        is_batch_exist = true;
                        break;
                    }
                }
                if (!is_batch_exist)
                {
                    DataSet ds_exist = FABDataService.GetMisc(ext_data, "select id, user_name "
                                                                      + " from tr_invoice_dispatch "
                                                                      + " where enterprise_id = '" + ext_data.enterprise_id + "' "
                                                                           + " and company_id = '" + ext_data.company_id + "' "
                                                                           + " and vid = '" + EscapeMySqlLiteral(lstInfo[0].vid) + "' ", DatabaseType.Online, out err_msg, true);

                    // Returning here also drops the queued delete, since nothing runs until
                    // SetData; the message names the user stored on the existing rows.
                    if (!AbValidateData.IsNotValidDataSet(ds_exist)) { return new ABServiceRetObject(APIReturnCode.Failure, "Logistics for this order already updated by " + ABConvert.ToString(ds_exist.Tables[0].Rows[0]["user_name"])); }
                }

                foreach (AbPOSInvForDispatchBatchDetail info in lstInfo)
                {
                    // Lines without a valid detail_id are skipped entirely: they get no dispatch
                    // row, no batch number and no tracking update.
                    if (AbValidateData.IsValidGUID(info.detail_id))
                    {
                        // A number is generated only for lines without a batch_no. The caller's
                        // batch_num is added as an offset to the stored maximum for the same
                        // prefix. When no stored row exists for that prefix, batch_num is used
                        // directly, or 1 when it is zero or negative. Example: stored maximum 41
                        // for prefix P and batch_num 2 give 43.
                        if (string.IsNullOrWhiteSpace(info.batch_no))
                        {
                            int new_batch_num = info.batch_num > 0 ? info.batch_num : 1;
                            if (AbValidateData.IsNotValidDataSet(ds_batch))
                            { new_batch_num = info.batch_num > 0 ? info.batch_num : 1; }
                            else
                            {
                                // Finds this line's prefix in the snapshot through a
                                // DataTable.Select expression.
                                DataRow[] dr1 = ds_batch.Tables[0].Select("batch_prefix = '" + info.batch_prefix + "'");
                                if (dr1 != null && dr1.Length > 0)
                                { new_batch_num = ABConvert.ToInt32(dr1[0]["max_batch_num"]) + info.batch_num; }
                            }

                            // The generated values are written back into info so the row below
                            // stores them. Lines that already had a batch_no skip this step and
                            // instead get a "Resaved on … by …" remark.
                            info.batch_num = new_batch_num;
                            // D6 pads to six digits with leading zeros; with alias AB, prefix P
                            // and number 43, the result is ABP000043. Numbers above 999999 simply
                            // grow longer.
                            info.batch_no = user_alias + info.batch_prefix + new_batch_num.ToString("D6");
                        }
                        else
                        { info.remark = "Resaved on " + DateTime.Now.ToString("dd/MM/yyyy hh:mm") + " by " + ext_data.username; }

                        // When a line arrives with a batch_no but batch_num 0, the number is
                        // recovered through RightString over six characters, matching the
                        // six-digit padding above; for example, ABP000043 gives 43.
                        if (info.batch_num == 0 && !string.IsNullOrWhiteSpace(info.batch_no)) { info.batch_num = ABConvert.ToInt32(ABConvert.RightString(info.batch_no, 6)); }
                        // The Contains check on the accumulated string keeps each invoice id from
                        // being added twice.
                        if (!vid.Contains(info.vid)) { vid = vid + "'" + EscapeMySqlLiteral(info.vid) + "',"; }

                        // Same 24-value UpdatePOSDispatch layout as in UpdatePOSDispatch, filled
                        // here from the packing line. The tenth value is again 1, and the menu
                        // value is fixed to POSSalesEntry rather than taken from the line.
                        lstQry.Add(new SetDataInfo(fieldList: new[]
                                                              {
                                                                   new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                                                   new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                   new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                                   new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                                   new QueryParamML(ParamTypeML.Guid, info.detail_id),
                                                                   new QueryParamML(ParamTypeML.Int, AbMenuMaster.POSSalesEntry.GetHashCode()),
                                                                   new QueryParamML(ParamTypeML.Guid, info.vid),
                                                                   new QueryParamML(ParamTypeML.Guid, info.item.id),
                                                                   new QueryParamML(ParamTypeML.Decimal, info.qty),
                                                                   new QueryParamML(ParamTypeML.Int, 1),
                                                                   new QueryParamML(ParamTypeML.String, info.lr_no),
                                                                   new QueryParamML(ParamTypeML.Guid, info.transporter.id),
                                                                   new QueryParamML(ParamTypeML.String, info.batch_prefix),
                                                                   new QueryParamML(ParamTypeML.Int, info.batch_num),
                                                                   new QueryParamML(ParamTypeML.String, info.batch_no),
                                                                   new QueryParamML(ParamTypeML.Bool, info.is_dispatch),
                                                                   new QueryParamML(ParamTypeML.String, info.shipping_name),
                                                                   new QueryParamML(ParamTypeML.String, info.shipping_phone),
                                                                   new QueryParamML(ParamTypeML.String, info.shipping_city),
                                                                   new QueryParamML(ParamTypeML.String, info.shipping_state),
                                                                   new QueryParamML(ParamTypeML.String, info.shipping_address),
                                                                   new QueryParamML(ParamTypeML.Date, info.dispatch_date),
                                                                   new QueryParamML(ParamTypeML.String, info.remark),
                                                                   new QueryParamML(ParamTypeML.String, ext_data.username, 50)
                                                              },
                                                      dbType: DatabaseType.Online,
                                                      querySubType: DataAccess.SetQuerySubType.UpdatePOSDispatch));

                        // Same tracking update as in UpdatePOSDispatch, using the transporter id
                        // as shipping company and the LR number as tracking number. It is queued
                        // for every qualifying line of the invoice, and each one writes the same
                        // two columns.
                        if (!string.IsNullOrWhiteSpace(info.transporter.id) || !string.IsNullOrWhiteSpace(info.lr_no))
                        {
                            if (info.vid != "")
                            {
                                string up = " Update tr_invoice set shipping_tracking_no = '" + EscapeMySqlLiteral(info.lr_no) + "', "
                                                                 + " shipping_company_id='" + EscapeMySqlLiteral(info.transporter.id) + "' "
                                          + " Where id = '" + EscapeMySqlLiteral(info.vid) + "'";

                                lstQry.Add(new SetDataInfo(fieldList: new[] { new QueryParamML(ParamTypeML.ReplaceInQuery, up) },
                                                           dbType: DatabaseType.Online,
                                                           querySubType: DataAccess.SetQuerySubType.ExecuteMisc));
                            }
                        }
                    }
                }

                // All queued statements, the delete first, run in one SetData call.
                ret_data = DataAccess.SetData(ext_data, lstQry);
                // WhatsApp messages are sent only after a successful save and only when at least
                // one line was saved.
                if (ret_data.ReturnCode == APIReturnCode.GeneralSuccess && vid.Length > 0)
                {
                    // Removes the trailing comma so the list fits the SQL IN clause.
                    vid = vid.Remove(vid.Length - 1);

                    // Reads what is stored rather than the request, so every distinct (invoice,
                    // batch_no) pair of the listed invoices gets one message.
                    DataSet ds_wa_batch = FABDataService.GetMisc(ext_data, "select distinct vid, batch_no "
                                                                          + " from tr_invoice_dispatch "
                                                                          + " where enterprise_id = '" + ext_data.enterprise_id + "' "
                                                                               + " and company_id = '" + ext_data.company_id + "' "
                                                                               + " and vid in (" + vid + ")", DatabaseType.Online, out err_msg, true);
                    foreach (DataRow dr in ds_wa_batch.Tables[0].Rows)
                    { FABDataService.SendWhatsAppForBatch(ext_data, ABConvert.ToString(dr["batch_no"]), ABConvert.ToString(dr["vid"])); }
                }

                // The SetData result is returned whatever the WhatsApp sends did; their outcomes
                // are not inspected.
                return ret_data;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: UpdatePOSInvoicePackingDetail" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Re-sends WhatsApp batch messages for dispatch rows updated on the given calendar day.
        /// Rows are matched on the year, month and day of updated_at and sent in order of update
        /// time.
        /// </summary>
        public ABServiceRetObject ResendWhatsAppForBatch(string for_date)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            string err_msg = "";
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                // The time part of for_date is ignored; only its year, month and day reach the
                // query, as plain numbers.
                DateTime fromDate = ABConvert.ToDateTimeFromString(for_date);

                DataSet ds_wa_batch = FABDataService.GetMisc(ext_data, "select distinct vid, batch_no "
                                                                      + " from tr_invoice_dispatch "
                                                                      + " where enterprise_id = '" + ext_data.enterprise_id + "' "
                                                                           + " and company_id = '" + ext_data.company_id + "' "
                                                                           + " and year(updated_at) = " + fromDate.Year + " "
                                                                           + " and month(updated_at) = " + fromDate.Month + " "
                                                                           + " and day(updated_at) = " + fromDate.Day + "  "
                                                                      + " order by updated_at ", DatabaseType.Online, out err_msg, true);
                foreach (DataRow dr in ds_wa_batch.Tables[0].Rows)
                { FABDataService.SendWhatsAppForBatch(ext_data, ABConvert.ToString(dr["batch_no"]), ABConvert.ToString(dr["vid"])); }

                // Success is reported once the loop finishes, with no check on the individual
                // sends.
                return new ABServiceRetObject(APIReturnCode.GeneralSuccess, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: SendWhatsAppForBatch" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Converts each listed POS order into a new POS invoice, one at a time. Failures for
        /// individual orders are recorded in a Description/Reason table instead of stopping the
        /// run.
        /// </summary>
        public ABServiceRetObject ConvertBulkPOSOrderToInvoice(List<string> lstOrder)
        {
            if (lstOrder == null || lstOrder.Count <= 0) { return new ABServiceRetObject(APIReturnCode.IncorrectInput, "Invalid Input : lstVID"); }

            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                DataTable dtErr = new DataTable();
                dtErr.Columns.Add("Description");
                dtErr.Columns.Add("Reason");

                foreach (string order in lstOrder)
                {
                    // Orders are loaded through Display_POSOrder, which does not receive ext_data
                    // here; a failed load is recorded under the order id as given.
                    ABServiceRetObject ret_ord = FABDataService.Display_POSOrder(order, AbMenuMaster.POSOrderEntry);
                    if (ret_ord.ReturnCode != APIReturnCode.GeneralSuccess)
                    {
                        DataRow dr = dtErr.NewRow();
                        dr["Description"] = order;
                        dr["Reason"] = "Error in Getting Order: " + ret_ord.Message;
                        dtErr.Rows.Add(dr);
                    }
                    else
                    {
                        // The order JSON is deserialized to AbIPOSOrder and turned into an
                        // invoice. SaveUpdate_POSInvoice is called in new mode under
                        // POSSalesEntry, and a failed save is recorded under the order's voucher
                        // number.
                        AbIPOSOrder order_info = ABConvert.JsonToClass(typeof(AbIPOSOrder), ret_ord.JsonDataTable) as AbIPOSOrder;
                        AbIPOSInvoice invoice_info = FABDataService.GetPOSInvoiceFromOrder(ext_data, order_info);
                        ABServiceRetObject ret_inv = FABDataService.SaveUpdate_POSInvoice(ext_data, AbMenuMaster.POSSalesEntry, true, invoice_info);
                        if (ret_inv.ReturnCode != APIReturnCode.GeneralSuccess)
                        {
                            DataRow dr = dtErr.NewRow();
                            dr["Description"] = order_info.voucher_number.vno;
                            dr["Reason"] = "Error in Saving Invoice: " + ret_inv.Message;
                            dtErr.Rows.Add(dr);
                        }
                    }
                }

                // The overall result is OK even if every order failed. The error table is attached
                // only when it has rows, so a missing JsonDataTable means all orders converted.
                // Invoices already saved before an exception are not undone by this method.
                if (dtErr.Rows.Count > 0) { ret_data.JsonDataTable = ABConvert.DataTableToJSon(dtErr); }
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: ConvertBulkPOSOrderToInvoice" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads opening balances for one counter; only a null counter_id is rejected.
        /// </summary>
        public ABServiceRetObject GetPOSCustomerOpening(string counter_id)
        {
            if (counter_id == null) { return new ABServiceRetObject(APIReturnCode.IncorrectInput, "Invalid Input : counter_id"); }

            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                string err_msg = string.Empty;

                DataSet ds1 = DataAccess.GetData(ext_data,
                                                 DatabaseType.Online,
                                                 DataAccess.GetQuerySubType.GetPOSCustomerOpening,
                                                 out err_msg,
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                 new QueryParamML(ParamTypeML.Guid, counter_id));

                if (!string.IsNullOrWhiteSpace(err_msg)) { return new ABServiceRetObject(APIReturnCode.Failure, err_msg); }

                // An empty data set counts as a success with no data.
                if (ABConvert.IsEmptyDataSet(ds1)) { return new ABServiceRetObject(APIReturnCode.GeneralSuccess, ""); }

                ret_data.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: GetPOSCustomerOpening" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists credit notes for a party and tender as of a date. vid is escaped, quoted and
        /// spliced into the query text, while the other values are passed as typed parameters.
        /// </summary>
        public ABServiceRetObject GetPOSCreditNote(string pos_party_id, string tender_id, string as_on, string vid)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                string err = "";
                DataSet ds1 = DataAccess.GetData(ext_data,
                                                 DatabaseType.Online,
                                                 DataAccess.GetQuerySubType.GetPOSCreditNote,
                                                 out err,
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                 new QueryParamML(ParamTypeML.Guid, pos_party_id),
                                                 new QueryParamML(ParamTypeML.Guid, tender_id),
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, "'" + EscapeMySqlLiteral(vid) + "'"),
                                                 new QueryParamML(ParamTypeML.Date, as_on));

                if (!string.IsNullOrWhiteSpace(err)) { return new ABServiceRetObject(APIReturnCode.Failure, err); }

                if (AbValidateData.IsNotValidDataSet(ds1)) { return new ABServiceRetObject(APIReturnCode.GeneralSuccess, ""); }

                ret_data.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: GetPOSOrderAdvance" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same lookup shape and parameter order as GetPOSCreditNote, run against the
        /// GetPOSOrderAdvance query.
        /// </summary>
        public ABServiceRetObject GetPOSOrderAdvance(string pos_party_id, string tender_id, string as_on, string vid)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
                if (ext_data == null) { return ret_data; }

                string err = "";
                DataSet ds1 = DataAccess.GetData(ext_data,
                                                 DatabaseType.Online,
                                                 DataAccess.GetQuerySubType.GetPOSOrderAdvance,
                                                 out err,
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                 new QueryParamML(ParamTypeML.Guid, pos_party_id),
                                                 new QueryParamML(ParamTypeML.Guid, tender_id),
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, "'" + EscapeMySqlLiteral(vid) + "'"),
                                                 new QueryParamML(ParamTypeML.Date, as_on));

                if (!string.IsNullOrWhiteSpace(err)) { return new ABServiceRetObject(APIReturnCode.Failure, err); }

                if (AbValidateData.IsNotValidDataSet(ds1)) { return new ABServiceRetObject(APIReturnCode.GeneralSuccess, ""); }

                ret_data.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Failure, "API: GetPOSOrderAdvance" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// No exception handler: exceptions from GetExtendedData, the subscription check or
        /// FABDataService.SavePOSCustomerOpening reach the caller.
        /// </summary>
        public ABServiceRetObject SavePOSCustomerOpening(AbIOpeningPOSCustomer info)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");

            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
            if (ext_data == null) { return ret_data; }

            if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            return FABDataService.SavePOSCustomerOpening(ext_data, info);
        }
        /// <summary>
        /// Queues a single DeletePOSCustomerOpening for the counter within the caller's enterprise
        /// and company and runs it through SetData. counter_id is not validated here, and there is
        /// no exception handler.
        /// </summary>
        public ABServiceRetObject DeletePOSCustomerOpening(string counter_id)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Failure, "Error");

            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_data);
            if (ext_data == null) { return ret_data; }

            if (FABDataService.IsSubscriptionExpired(ext_data)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            List<SetDataInfo> lstQry = new List<SetDataInfo>();
            lstQry.Add(new SetDataInfo(fieldList: new[] { new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                                                          new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                                                          new QueryParamML(ParamTypeML.Guid, counter_id)},
                                       dbType: DatabaseType.Online,
                                       querySubType: DataAccess.SetQuerySubType.DeletePOSCustomerOpening));

            return DataAccess.SetData(ext_data, lstQry);
        }
    }
}
