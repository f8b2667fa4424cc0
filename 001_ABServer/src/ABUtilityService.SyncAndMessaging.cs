/*
 * Serves the client sync exchange, plus a set of outbound messaging and print-format utilities.
 * GetUnSyncDataFromServer and GetUnSyncOpeningDataFromServer read pending rows, collect them as
 * named DataTables in one DataSet and return that set as JSON. The client then reports the ids it
 * received through UpdateUnSyncIDToServer or UpdateOpeningUnSyncIDToServer. For the shared
 * financial and stock tables, regular sync leaves out the opening vtypes that the opening pair
 * selects, so no row of those tables is sent by both paths. The messaging methods decode
 * attachments, look up each recipient and send email, SMS or WhatsApp through ABEmailUtility.
 * EscapeSqlValue and GetTempAttachmentPath are shared helpers.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using MySql.Data.MySqlClient;
using System.ServiceModel.Activation;
using System.Web;
using System.Xml.Serialization;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {

        #region Synchornize related Function
        /// <summary>
        /// Returns GZip-compressed JSON of a DataSet with one table per sync-list entry whose seq
        /// lies in the half-open range from from_index up to to_index. SYS and LIC table types are
        /// skipped, and tables with no pending rows are left out. Any query error returns
        /// OtherError with its message at once, and tables already collected are dropped. With no
        /// tables in range, the result is OK with no data.
        /// </summary>
        public ABServiceRetObject GetUnSyncDataFromServer(string enterprise_id, string company_id, int from_index, int to_index)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                string err_msg = string.Empty;
                // The list of tables to sync is always read from the 'demo' database, not from the
                // caller's. The range is spliced into the query text, so from_index 10 and
                // to_index 20 select seq 10 through 19.
                DataSet ds_table_list = DataAccess.GetData(new APIExtendedData() { db_name = "demo" }, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetTablesToBeSync, out err_msg,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, " And table_type Not IN ('SYS', 'LIC') And seq >= " + from_index + " And seq < " + to_index));
                if (!string.IsNullOrWhiteSpace(err_msg))
                    return new ABServiceRetObject(APIReturnCode.OtherError, err_msg);
                if (ABConvert.IsEmptyDataSet(ds_table_list))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                DataSet ds_result = new DataSet();
                string sub_query = "";
                foreach (DataRow dr in ds_table_list.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["table_name"]);
                    string table_schema = ABConvert.ToString(dr["table_schema"]);
                    string table_full_name = "";
                    string table_type = ABConvert.ToString(dr["table_type"]);
                    string primary_col = ABConvert.ToString(dr["primary_col"]);

                    DatabaseType database_type = DatabaseType.Online;
                    // Schema 'enterprise', in any letter case, is read from the Static database
                    // and addressed by that schema name. Every other table is addressed in the
                    // caller's own database.
                    if (table_schema.ToUpper() == "enterprise".ToUpper())
                    {
                        database_type = DatabaseType.Static;
                        table_full_name = table_schema + "." + table_name;
                    }
                    else
                    {
                        table_full_name = ext_data.db_name + "." + table_name;
                    }

                    DataSet ds = null;
                    // These tables are enterprise-wide, so they are read by enterprise_id instead
                    // of by company and sync_state.
                    if (table_name == ABEnum.Table.ab_print_format.ToString() ||
                        table_name == ABEnum.Table.ntr_notification.ToString() ||
                        table_name == ABEnum.Table.ntr_notification_read.ToString() ||
                        table_name == ABEnum.Table.ent_user.ToString() ||
                        table_name == ABEnum.Table.ent_user_password.ToString() ||
                        table_name == ABEnum.Table.ent_company.ToString() ||
                        table_name == ABEnum.Table.con_report_view.ToString() ||
                        table_name == ABEnum.Table.con_report_view_column.ToString() ||
                        table_name == ABEnum.Table.con_shortcut_keys.ToString() ||
                        table_name == ABEnum.Table.mst_user_role.ToString() ||
                        table_name == ABEnum.Table.ab_report_filter.ToString() ||
                        table_name == ABEnum.Table.con_grid.ToString() ||
                        table_name == ABEnum.Table.con_report_calculative_column.ToString() ||
                        table_name == ABEnum.Table.con_report_view_default.ToString() ||
                        table_name == ABEnum.Table.con_uisetup_misc.ToString() ||
                        table_name == ABEnum.Table.con_user_dashboard_keyfigure.ToString() ||
                        table_name == ABEnum.Table.con_user_dashboard_widget.ToString() ||
                        table_name == ABEnum.Table.mst_excel_format.ToString())
                    {
                        ds = DataAccess.GetData(ext_data, database_type,
                            DataAccess.GetQuerySubType.GetUnSynDataForEnterpriseFromTable, out err_msg,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.Guid, enterprise_id));
                    }
                    else if (table_name == ABEnum.Table.ent_enterprise.ToString())
                    {
                        // ent_enterprise has a query of its own, also keyed by enterprise_id.
                        ds = DataAccess.GetData(ext_data, database_type,
                            DataAccess.GetQuerySubType.GetUnSynDataForEnterpriseTable, out err_msg,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.Guid, enterprise_id));
                    }
                    else                // Other All Table
                    {
                        // sub_query is reset for each table so that filters from the previous
                        // table do not carry over.
                        sub_query = "";
                        if (table_name == ABEnum.Table.tr_opening_bills_outstanding.ToString() ||
                            table_name == ABEnum.Table.et_bill_outstanding.ToString() ||
                            table_name == ABEnum.Table.et_transaction_master.ToString() ||
                            table_name == ABEnum.Table.tr_invoice.ToString())
                        {
                            // Opening-balance vtypes are left out here.
                            // GetUnSyncOpeningDataFromServer sends them with the matching 'vtype
                            // in' filter on the same tables.
                            sub_query = " and vtype not in (" + (int)AbMenuMaster.Opening_Bills_Outstanding + ", " + (int)AbMenuMaster.YEOpening_Bills_Outstanding + ", " + (int)AbMenuMaster.Opening_Bills_SecondCompany + ") ";
                        }
                        else if (table_name == ABEnum.Table.et_stock_multi_detail.ToString() ||
                            table_name == ABEnum.Table.et_stock.ToString() ||
                            table_name == ABEnum.Table.et_batch.ToString() ||
                            table_name == ABEnum.Table.tr_batch.ToString())
                        {
                            // In the same way, the stock-opening vtype is held back from these
                            // stock and batch tables.
                            sub_query = " and vtype not in (" + (int)AbMenuMaster.Stock_Opening + ") ";
                        }

                        if (table_type == "SEC" && primary_col != "")
                        {
                            // For SEC tables with a primary column, every row whose key value
                            // occurs in some unsynced row of the company is sent. A key group
                            // therefore travels whole: if one of three rows sharing a key is
                            // unsynced, all three are sent. ifnull counts a null sync_state as
                            // unsynced.
                            sub_query = sub_query + " and " + primary_col + " in ( Select distinct " + primary_col + " from " + table_full_name + " where company_id = '" + EscapeSqlValue(company_id) + "' and ifnull(sync_state ,0) = 0) ";
                        }
                        else
                        {
                            // All other tables send only the company's own rows whose sync_state
                            // is 0 or null.
                            sub_query = sub_query + " and company_id = '" + EscapeSqlValue(company_id) + "' and ifnull(sync_state ,0) = 0 ";
                        }
                        ds = DataAccess.GetData(ext_data, database_type,
                                DataAccess.GetQuerySubType.GetUnSynDataForCompanyFromTable, out err_msg,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.ReplaceInQuery, sub_query));
                    }
                    if (!string.IsNullOrWhiteSpace(err_msg))
                        return new ABServiceRetObject(APIReturnCode.OtherError, err_msg);

                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        // Copy is needed because a DataTable can belong to only one DataSet. The
                        // name joins schema, table, type and primary column with dots, for example
                        // 'acc.tr_invoice.SEC.master_id'. When primary_col is empty, the name ends
                        // with a dot.
                        ds_result.Tables.Add(ds.Tables[0].Copy());
                        ds_result.Tables[ds_result.Tables.Count - 1].TableName = table_schema + "." + table_name + "." + table_type + "." + primary_col;
                    }
                }

                // This payload is compressed. The opening variant returns plain JSON.
                ret_obj.JsonDataTable = ABConvert.GZipCompress(ABConvert.ClassToJson(ds_result));
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetUnSyncDataFromServer" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Sends opening data for one company. opening_type 0 takes the opening-bills vtypes from
        /// four financial tables; other values take stock tables, with the stock-opening vtype
        /// filter when the value is 1. A maintenance switch can refuse the call before anything is
        /// read. A first change check returns OK with no data when nothing has changed. Unlike
        /// GetUnSyncDataFromServer, each table is named only by its table name and the JSON is not
        /// compressed.
        /// </summary>
        public ABServiceRetObject GetUnSyncOpeningDataFromServer(string enterprise_id, string company_id, int opening_type)
        {
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.SyncOperation))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, "Sync Operation under maintenance, will come back soon");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                string err_msg = string.Empty;
                DataSet ds_has_change = null;
                if (opening_type == 0)
                {
                    ds_has_change = DataAccess.GetData(ext_data, DatabaseType.Online,
                        DataAccess.GetQuerySubType.IsOpeningFinancialChange, out err_msg,
                        new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id));
                }
                else
                {
                    ds_has_change = DataAccess.GetData(ext_data, DatabaseType.Online,
                        DataAccess.GetQuerySubType.IsOpeningStockChange, out err_msg,
                        new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id));
                }

                if (!string.IsNullOrWhiteSpace(err_msg))
                    return new ABServiceRetObject(APIReturnCode.OtherError, err_msg);
                // No change rows means there is nothing to send.
                if (ABConvert.IsEmptyDataSet(ds_has_change))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                DataSet ds_result = new DataSet();
                DataSet ds = null;
                string sub_query = "";
                List<string> lstTables = null;
                if (opening_type == 0)
                {
                    lstTables = new List<string>()
                    {
                        ABEnum.Table.tr_opening_bills_outstanding.ToString(), ABEnum.Table.et_bill_outstanding.ToString(),
                        ABEnum.Table.et_transaction_master.ToString(), ABEnum.Table.tr_invoice.ToString()
                    };
                }
                else
                {
                    // The stock list holds et_stock, et_stock_multi_detail and et_batch. tr_batch,
                    // which regular sync also filters, is not read here.
                    lstTables = new List<string>() { ABEnum.Table.et_stock.ToString(), ABEnum.Table.et_stock_multi_detail.ToString(), ABEnum.Table.et_batch.ToString() };
                }

                foreach (String table_name in lstTables)
                {
                    if (opening_type == 0)
                    {
                        sub_query = " and vtype in (" + (int)AbMenuMaster.Opening_Bills_Outstanding + ", " + (int)AbMenuMaster.YEOpening_Bills_Outstanding + ", " + (int)AbMenuMaster.Opening_Bills_SecondCompany + ") ";
                    }
                    else if (opening_type == 1)
                    {
                        sub_query = " and vtype in (" + (int)AbMenuMaster.Stock_Opening + ") ";
                    }
                    // Each table is filtered by the company_id argument together with the vtype
                    // filter. Tables with no rows are left out of the result.
                    ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetOpeningUnSynDataForCompanyFromTable, out err_msg,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                        new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, sub_query));
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        ds_result.Tables.Add(ds.Tables[0].Copy());
                        ds_result.Tables[ds_result.Tables.Count - 1].TableName = table_name;
                    }
                }

                ret_obj.JsonDataTable = ABConvert.ClassToJson(ds_result);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetUnSyncOpeningDataFromServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// result_json is a table of rows with table_name, table_schema and id_value. Consecutive
        /// rows for the same table and database are packed into one update of up to 300 quoted,
        /// escaped ids. A change of table or database, or reaching 300, closes the current batch.
        /// All batches then go to a single SetData call. For example, 650 rows for one table
        /// followed by 2 for another give batches of 300, 300, 50 and 2.
        /// </summary>
        public ABServiceRetObject UpdateUnSyncIDToServer(string result_json)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            DataTable table = ABConvert.JsonToDataTable(result_json);
            List<SetDataInfo> lstQueries = new List<SetDataInfo>();

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                String err_msg = string.Empty;
                Int32 count = 0;
                String query_param = string.Empty;
                String prev_table_name = string.Empty;
                String table_name = string.Empty;
                DatabaseType database_type = DatabaseType.Online;
                DatabaseType prev_database_type = DatabaseType.Online;
                foreach (DataRow dr in table.Rows)
                {
                    table_name = ABConvert.ToString(dr["table_name"]);
                    // table_name is spliced into the query text. Any character other than a
                    // letter, digit or underscore rejects the whole request before any update
                    // runs.
                    if (!table_name.All(c => char.IsLetterOrDigit(c) || c == '_'))
                        return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: table_name");
                    if (ABConvert.ToString(dr["table_schema"]).ToUpper() == "enterprise".ToUpper())
                    {
                        database_type = DatabaseType.Static;
                    }
                    else
                    {
                        database_type = DatabaseType.Online;
                    }

                    // Grouping looks only at consecutive rows: rows for tables A, B, A give three
                    // batches.
                    if (table_name != prev_table_name || database_type != prev_database_type)
                    {
                        if (query_param != "")
                        {
                            // Removes the trailing comma left by the append below: 'a','b',
                            // becomes 'a','b'.
                            query_param = query_param.Remove(query_param.Length - 1);
                            // The closed batch belongs to the previous group, so prev_table_name
                            // and prev_database_type are used here, not the current row's values.
                            lstQueries.Add(new SetDataInfo(prev_database_type, DataAccess.SetQuerySubType.UpdateUnSyncIDToServer,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, prev_table_name), new QueryParamML(ParamTypeML.ReplaceInQuery, query_param)));
                        }
                        count = 0;
                        query_param = string.Empty;
                        prev_table_name = table_name;
                        prev_database_type = database_type;
                    }

                    query_param = query_param + "'" + EscapeSqlValue(ABConvert.ToString(dr["id_value"])) + "'" + ",";
                    count += 1;

                    // At 300 ids the batch is closed for the current table and counting starts
                    // again. The same group then continues with a fresh list.
                    if (count == 300)
                    {
                        query_param = query_param.Remove(query_param.Length - 1);
                        lstQueries.Add(new SetDataInfo(database_type, DataAccess.SetQuerySubType.UpdateUnSyncIDToServer,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.ReplaceInQuery, query_param)));
                        count = 0;
                        query_param = "";
                    }
                }

                // The last open batch is added after the loop. table_name and database_type still
                // hold the last row's values, which belong to that batch.
                if (query_param != "")
                {
                    query_param = query_param.Remove(query_param.Length - 1);
                    lstQueries.Add(new SetDataInfo(database_type, DataAccess.SetQuerySubType.UpdateUnSyncIDToServer,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.ReplaceInQuery, query_param)));
                }
                // A non-OK result from SetData is returned unchanged; otherwise a fresh OK is
                // returned.
                ret_obj = DataAccess.SetData(ext_data, lstQueries);
                if (ret_obj.ReturnCode != APIReturnCode.OK)
                    return ret_obj;
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: UpdateUnSyncIDToServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs one update for company_id: the financial opening query when opening_type is 0, and
        /// the stock opening query for any other value.
        /// </summary>
        public ABServiceRetObject UpdateOpeningUnSyncIDToServer(string company_id, int opening_type)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            List<SetDataInfo> lstQueries = new List<SetDataInfo>();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                if (opening_type == 0)
                {
                    lstQueries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateOpeningFinUnSyncIDToServer,
                                        new QueryParamML(ParamTypeML.Guid, company_id)));
                }
                else
                {
                    lstQueries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateOpeningStockUnSyncIDToServer,
                                        new QueryParamML(ParamTypeML.Guid, company_id)));
                }
                ret_obj = DataAccess.SetData(ext_data, lstQueries);
                if (ret_obj.ReturnCode != APIReturnCode.OK)
                    return ret_obj;
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: UpdateOpeningUnSyncIDToServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject ResetCompanyStatic(string company_id)
        {
            // Removes every ServerLocalStaticData key that begins with company_id, then reports
            // OK.
            ServerLocalStaticData.DeleteAllKeysStartWith(company_id);
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        public ABServiceRetObject ResetEnterpriseStatic(string enterprise_id)
        {
            // Passes the call straight to FABUtilityService, without resolving a caller context
            // first.
            return FABUtilityService.ResetEnterpriseStatic(enterprise_id);
        }

        /// <summary>
        /// Clears only the transaction data of company_id, once the caller context has been
        /// resolved.
        /// </summary>
        public ABServiceRetObject ClearCompanyTransactionOnly(string company_id)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                ret_obj = FABUtilityService.ClearCompanyTransaction(ext_data, company_id);
                return ret_obj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, ex.Message);
            }
        }

        /// <summary>
        /// Clears transactions first, and masters only if that step returned OK. If the first step
        /// fails, its result is returned and the masters are left untouched.
        /// </summary>
        public ABServiceRetObject ClearCompanyMasterTransactionBoth(string company_id)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                ret_obj = FABUtilityService.ClearCompanyTransaction(ext_data, company_id);
                if (ret_obj.ReturnCode != APIReturnCode.OK)
                    return ret_obj;

                ret_obj = FABUtilityService.ClearCompanyMaster(ext_data, company_id);
                return ret_obj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Only logs the received info text and returns OK.
        /// </summary>
        public ABServiceRetObject ICICICallback(string info)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "******** ICICI Callback Hit " + info);
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        public ABServiceRetObject SampleCompanySaveData()
        {
            // Rejects every save with OtherError and a fixed message.
            return new ABServiceRetObject(APIReturnCode.OtherError, "Sample Company - Can not modify data");
        }

        public ABServiceRetObject ICICINewAccountRequest(string cellNo, string zipcode)
        {
            // Only the empty string is rejected. Any other value, null included, is logged
            // together with zipcode and answered with OK.
            if (cellNo == "") return new ABServiceRetObject(APIReturnCode.OtherError, "");
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "******** ICICI New Account request Cell No : " + cellNo + " Pin : " + zipcode);
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        #region Whatsaap
        /// <summary>
        /// phone_nos is a comma-separated list, and empty or whitespace entries are skipped.
        /// Attachments are written once to the temp folder, and the same list of paths is sent to
        /// every number. The method ends with OK unless an exception escapes.
        /// </summary>
        public ABServiceRetObject SendWhatsAppMessage(string phone_nos, string message, List<AbAttachment> attachments)
        {
            if (phone_nos == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: phone_nos");
            }
            if (message == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: message");
            }
            string[] arr_phone_nos = phone_nos.Split(',');

            List<string> mediaPathList = new List<string>();
            if (attachments != null)
            {
                foreach (AbAttachment attachment in attachments)
                {
                    byte[] bytes = null;
                    if (!string.IsNullOrWhiteSpace(attachment.base64string_attachment))
                    {
                        // Removes everything up to the first comma, such as the header of a data
                        // URL 'data:<type>;base64,<data>'. With no comma, IndexOf gives -1, so
                        // Substring(0) keeps the whole string. The stripped value is written back
                        // into the attachment.
                        attachment.base64string_attachment = attachment.base64string_attachment.Substring(attachment.base64string_attachment.IndexOf(',') + 1);
                        bytes = Convert.FromBase64String(attachment.base64string_attachment);
                    }
                    else
                    {
                        // Without base64 text the raw byte array is used. When both are missing,
                        // no file is written for that attachment.
                        bytes = attachment.attachment;
                    }
                    if (bytes != null)
                    {
                        string filePath = GetTempAttachmentPath(attachment.file_name);
                        FABUtilityService.SaveFile(filePath, bytes);
                        mediaPathList.Add(filePath);
                    }

                }
            }
            foreach (string phone_no in arr_phone_nos)
            {
                if (!string.IsNullOrWhiteSpace(phone_no))
                {
                    ABEmailUtility.SendWhatsAppMessage(null, phone_no, message, ABMessageType.None, mediaPathList);
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
        #endregion

        #region Send Report Email SMS Functions
        public ABServiceRetObject SendReport(AbMenuMaster report_type, string view_id, AbIReportFilter filter_data,
            ABNotificationSendTo report_send_to, AbIEmailSMSTemplate template, string fix_email_phone)
        {
            // Each argument is checked first, and report_type None counts as missing. Everything
            // is then passed to FABUtilityService.SendReport with the caller's context, and its
            // result is returned.
            if (report_type == AbMenuMaster.None)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: report_type");
            }
            if (view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: view_id");
            }
            if (fix_email_phone == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: fix_email_phone");
            }
            if (filter_data == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: filter_data");
            }
            if (template == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: template");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                return FABUtilityService.SendReport(ext_data, report_type, view_id, filter_data, report_send_to, template, fix_email_phone);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, ex.Message);
            }
        }
        #endregion
        #region ContactManagementSendEmailSMS
        /// <summary>
        /// Sends one templated message per contact id in the template's mode. Placeholders in the
        /// message, and in the subject for email, are filled per contact by
        /// ParseMessageContactManagement. Contacts that are not found are skipped without notice,
        /// and the result is OK once the loop ends.
        /// </summary>
        public ABServiceRetObject ContactManagementSendEmailSMS(AbIEmailSMSTemplate template, List<string> lstContacts)
        {
            if (template == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: template");
            }
            if (lstContacts == null || lstContacts.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: lstContacts");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            string err_msg = "";
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                List<string> lstAttachmentPaths = new List<string>();
                // WhatsApp attachments are resolved once, before the loop. Decoded bytes are saved
                // to temp files, and an attachment with no bytes falls back to its url.
                if (template.attachments != null && template.mode == ABNotificationMode.WhatsApp)
                {
                    foreach (AbAttachment attachment in template.attachments)
                    {
                        byte[] bytes = null;
                        if (!string.IsNullOrWhiteSpace(attachment.base64string_attachment))
                        {
                            // The stripped string is written back into the template. Base64 text
                            // contains no commas, so a later decode of the same attachment keeps
                            // the whole string.
                            attachment.base64string_attachment = attachment.base64string_attachment.Substring(attachment.base64string_attachment.IndexOf(',') + 1);
                            bytes = Convert.FromBase64String(attachment.base64string_attachment);
                        }
                        else
                        {
                            bytes = attachment.attachment;
                        }

                        if (bytes != null)
                        {
                            string path = GetTempAttachmentPath(attachment.file_name);
                            FABUtilityService.SaveFile(path, bytes);
                            lstAttachmentPaths.Add(path);
                        }
                        else if (!string.IsNullOrWhiteSpace(attachment.url))
                        {
                            lstAttachmentPaths.Add(attachment.url);
                        }
                    }
                }


                foreach (String contactID in lstContacts)
                {
                    // The contact id is escaped and quoted into the query. A contact that is not
                    // found gives an invalid data set and is skipped.
                    DataSet ds = FABDataService.GetMisc(ext_data, "select title, name, res_phone, res_email, off_phone, off_email, mailing_address_preference, whatsapp_no from abcrm_mst_contact where id = '" + EscapeSqlValue(contactID) + "'",
                        DatabaseType.Online, out err_msg);

                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];
                        string message = FABUtilityService.ParseMessageContactManagement(template.message, dr);
                        if (template.mode == ABNotificationMode.Email)
                        {
                            MailDetail md = new MailDetail();
                            md.mailtype = mailtypes.Generic;
                            md.strSubject = FABUtilityService.ParseMessageContactManagement(template.subject, dr);
                            md.strMessage = message;
                            md.name = ABConvert.ToString(dr["name"]);

                            // A preference equal to Residence picks the residence email; any other
                            // value picks the office email.
                            if (ABConvert.ToInt32(dr["mailing_address_preference"]) == ABCRM_MailingPreference.Residence.GetHashCode())
                            {
                                md.emailAddressTo = ABConvert.ToString(dr["res_email"]);
                            }
                            else
                            {
                                md.emailAddressTo = ABConvert.ToString(dr["off_email"]);
                            }

                            md.lstAttachmentData = null;
                            md.lstAttachmentPaths = null;
                            if (template.attachments != null && template.attachments.Count > 0)
                            {
                                // Email attachments are rebuilt in memory for each contact instead
                                // of being read from temp files.
                                md.lstAttachmentData = new List<AttachmentInfo>();
                                foreach (AbAttachment attchmnt1 in template.attachments)
                                {
                                    byte[] bytes = null;
                                    if (!string.IsNullOrWhiteSpace(attchmnt1.base64string_attachment))
                                    {
                                        attchmnt1.base64string_attachment = attchmnt1.base64string_attachment.Substring(attchmnt1.base64string_attachment.IndexOf(',') + 1);
                                        bytes = Convert.FromBase64String(attchmnt1.base64string_attachment);
                                    }
                                    else
                                    {
                                        bytes = attchmnt1.attachment;
                                    }

                                    AttachmentInfo attchmnt = new AttachmentInfo(attchmnt1.file_name, bytes);
                                    md.lstAttachmentData.Add(attchmnt);
                                }
                            }
                            ABEmailUtility.SendGenericMail(ext_data, md);
                        }
                        else if (template.mode == ABNotificationMode.SMS)
                        {
                            string phone_no = "";
                            // SMS follows the same residence-or-office rule, using the phone
                            // columns.
                            if (ABConvert.ToInt32(dr["mailing_address_preference"]) == ABCRM_MailingPreference.Residence.GetHashCode())
                            {
                                phone_no = ABConvert.ToString(dr["res_phone"]);
                            }
                            else
                            {
                                phone_no = ABConvert.ToString(dr["off_phone"]);
                            }
                            ABEmailUtility.SendGenericSMS(ext_data, phone_no, message, ABMessageType.None, template.dlt_approval_id);

                        }
                        else if (template.mode == ABNotificationMode.WhatsApp)
                        {
                            // whatsapp_no is used first. If it is blank, the phone of the
                            // preferred address is used instead.
                            string whatsapp_nos = ABConvert.ToString(dr["whatsapp_no"]);
                            if(string.IsNullOrWhiteSpace(whatsapp_nos))
                            {
                                if (ABConvert.ToInt32(dr["mailing_address_preference"]) == ABCRM_MailingPreference.Residence.GetHashCode())
                                {
                                    whatsapp_nos = ABConvert.ToString(dr["res_phone"]);
                                }
                                else
                                {
                                    whatsapp_nos = ABConvert.ToString(dr["off_phone"]);
                                }
                            }
                            // Sent as Transactional, with the attachment paths collected before
                            // the loop.
                            ABEmailUtility.SendWhatsAppMessage(ext_data, whatsapp_nos, message, ABMessageType.Transactional, lstAttachmentPaths);

                        }
                    }
                }

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, ex.Message);
            }
        }
        #endregion

        #region PickPackSendEmailSMS
        /// <summary>
        /// Sends one message per pick-pack master id to the party stored on that record. Unlike the
        /// contact version, subject and message are sent as written, with no placeholder parsing.
        /// SMS and WhatsApp both use phone_no.
        /// </summary>
        public ABServiceRetObject PickPackSendEmailSMS(AbIEmailSMSTemplate template, List<string> lstIDs)
        {
            if (template == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: template");
            }
            if (lstIDs == null || lstIDs.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: lstIDs");
            }

            string err_msg = "";
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_obj, false);
                if (ext_data == null)
                    return ret_obj;

                foreach (string master_id in lstIDs)
                {
                    // The left outer join keeps the pick-pack row when no customer matches, so
                    // email and phone are still read. Only the first row is used.
                    DataSet ds = FABDataService.GetMisc(ext_data,
                        "select p.phone_no, p.email, mst_pos_customer.name "
                        + " from mst_pick_pack p "
                        + " left outer join mst_pos_customer on mst_pos_customer.id = p.party_id "
                        + " where p.master_id = '" + EscapeSqlValue(master_id) + "'", DatabaseType.Online, out err_msg);
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];
                        
                        if (template.mode == ABNotificationMode.Email)
                        {
                            MailDetail md = new MailDetail();
                            md.mailtype = default(mailtypes);
                            md.strSubject = template.subject;
                            md.strMessage = template.message;
                            md.name = ABConvert.ToString(dr["name"]);
                            md.emailAddressTo = ABConvert.ToString(dr["email"]);

                            md.lstAttachmentData = null;
                            md.lstAttachmentPaths = null;
                            if (template.attachments != null && template.attachments.Count > 0)
                            {
                                md.lstAttachmentData = new List<AttachmentInfo>();
                                foreach (AbAttachment attchmnt1 in template.attachments)
                                {
                                    // Only the raw attachment bytes are used here; base64 text is
                                    // not decoded.
                                    AttachmentInfo attchmnt = new AttachmentInfo(attchmnt1.file_name, attchmnt1.attachment);
                                    md.lstAttachmentData.Add(attchmnt);
                                }
                            }
                            ABEmailUtility.SendGenericMail(ext_data, md);
                        }
                        else if (template.mode == ABNotificationMode.SMS)
                        {
                            string phone_no = ABConvert.ToString(dr["phone_no"]);

                            ABEmailUtility.SendGenericSMS(ext_data, phone_no, template.message, ABMessageType.None, template.dlt_approval_id);
                        }
                        else if (template.mode == ABNotificationMode.WhatsApp)
                        {
                            string whatsapp_no = ABConvert.ToString(dr["phone_no"]);
                            // WhatsApp messages here are sent without attachments.
                            ABEmailUtility.SendWhatsAppMessage(ext_data, whatsapp_no, template.message, ABMessageType.None, null);
                        }
                    }
                }

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.OtherError, ex.Message);
            }
        }
        #endregion

        #region PrintFormat Function for Offline Utility
        /// <summary>
        /// Lists every print format in the Static database, with its description, inactive and
        /// new_name columns, as JSON built from the first table.
        /// </summary>
        public ABServiceRetObject GetPrintFormatInOfflineUtility()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            string err_msg = "";
            DataSet ds_ext = FABDataService.GetMisc(null, "Select vtype, id, name, print_type, inactive, description, new_name " +
                " from ab_print_format ", DatabaseType.Static, out err_msg);

            ret.JsonDataTable = ABConvert.DataTableToJSon(ds_ext.Tables[0]);
            return ret;
        }

        public ABServiceRetObject SavePrintFormatFromOfflineUtility(string id, string description, bool is_format_good, string new_name)
        {
            // is_format_good true stores inactive 0, and false stores 1. The text values are
            // escaped and quoted, and the method always reports OK.
            FABDataService.ExecuteMisc(null, "update ab_print_format"
                + " set  description = '" + EscapeSqlValue(description) + "', "
                + " inactive = " + (is_format_good ? "0" : "1") + ", "
                + " new_name = '" + EscapeSqlValue(new_name) + "' where id = '" + EscapeSqlValue(id) + "'", DatabaseType.Static);
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
        #endregion

        /// <summary>
        /// Escapes special characters with MySqlHelper.EscapeString before a value is placed inside
        /// quotes in query text. Null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        private static string GetTempAttachmentPath(string file_name)
        {
            // Path.GetFileName drops any folder part of file_name, so ..\x\a.pdf becomes a.pdf and
            // the file is written directly into the Temp folder.
            return FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Temp) + "\\" + Path.GetFileName(file_name);
        }
    }
}
