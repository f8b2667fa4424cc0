using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// Edit-log comparison, document templates and drafts, POS day start/close, notifications.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Comparing two saved versions of a document

        /// <summary>
        /// The rows of the first version by their path (set by ShowFirstJSon).
        /// </summary>
        private static Dictionary<string, DataRow> dicJSONRows = new Dictionary<string, DataRow>();

        private static string JsonLeafText(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? "" : (token is JValue ? ABConvert.ToString(((JValue)token).Value) : token.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// One row per value of the first version (heading rows for objects and lists), with its
        /// path; the value is the old value.
        /// </summary>
        private static void ShowChildren(JEnumerable<JToken> children, string parent_name, string parent_path, DataTable dt)
        {
            foreach (JToken child in children)
            {
                string name = child is JProperty ? ((JProperty)child).Name : parent_name;
                string path = parent_path + "/" + (child is JProperty ? name : ABConvert.ToString(child.Path.Split('.').Last()));
                JToken value = child is JProperty ? ((JProperty)child).Value : child;
                DataRow dr = dt.NewRow();
                dr["name"] = name;
                dr["full_name"] = path;
                dr["status"] = "";
                if (value is JObject || value is JArray)
                {
                    dr["old_value"] = "";
                    dt.Rows.Add(dr);
                    ShowChildren(value.Children(), name, path, dt);
                }
                else
                {
                    dr["old_value"] = JsonLeafText(value);
                    dt.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Walks the second version: a value at a path of the first gets its new value and the
        /// status Modified when it differs; a path the first lacks is Added.
        /// </summary>
        private static void ShowSecondChildren(JEnumerable<JToken> children, string parent_name, string parent_path, DataTable dt)
        {
            foreach (JToken child in children)
            {
                string name = child is JProperty ? ((JProperty)child).Name : parent_name;
                string path = parent_path + "/" + (child is JProperty ? name : ABConvert.ToString(child.Path.Split('.').Last()));
                JToken value = child is JProperty ? ((JProperty)child).Value : child;
                bool container = value is JObject || value is JArray;
                string text = container ? "" : JsonLeafText(value);
                DataRow dr;
                if (dicJSONRows.TryGetValue(path, out dr))
                {
                    dr["new_value"] = text;
                    dr["status"] = ABConvert.ToString(dr["old_value"]) == text ? "" : "Modified";
                }
                else
                {
                    dr = dt.NewRow();
                    dr["name"] = name;
                    dr["full_name"] = path;
                    dr["status"] = "Added";
                    dr["old_value"] = "";
                    dr["new_value"] = text;
                    dt.Rows.Add(dr);
                    dicJSONRows[path] = dr;
                }
                if (container) ShowSecondChildren(value.Children(), name, path, dt);
            }
        }

        /// <summary>
        /// Two versions of a document from the edit log side by side: every value with its old and
        /// new text and whether it was modified, added or deleted.
        /// </summary>
        internal static DataTable GetDocumentJSONCompare(string json_old, string json_new)
        {
            DataTable dt = ShowFirstJSon(json_old);
            if (dt == null) return null;
            HashSet<DataRow> before = new HashSet<DataRow>(dt.Rows.Cast<DataRow>());
            ShowSecondJSon(json_new, dt);
            foreach (DataRow dr in before)
            {
                if (dr["new_value"] == DBNull.Value && !string.IsNullOrEmpty(ABConvert.ToString(dr["old_value"]))) dr["status"] = "Deleted";
            }
            return dt;
        }

        #endregion

        #region Document templates and drafts

        /// <summary>
        /// A template of a document type (a saved document to start new ones from), or the user's
        /// draft of one: con_document_template, the document as JSON in template_data.
        /// </summary>
        private static ABServiceRetObject SaveTemplateRow(APIExtendedData apiData, AbDocumentTemplate info, bool is_draft)
        {
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            List<SetDataInfo> lst = new List<SetDataInfo>();
            string id = FieldText(info, "id");
            AbMenuMaster vtype = info.vtype;
            if (is_draft)
            {
                // One draft per user and document type: the new one replaces the old.
                lst.Add(MiscSet(DatabaseType.Online, "delete from con_document_template where company_id = @1 and user_id = @2 and vtype = @3 and is_draft = 1",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, apiData.user_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode())));
            }
            if (!AbValidateData.IsValidGUID(id)) id = Guid.NewGuid().ToString();
            QueueRecordRow(apiData, "con_document_template", info, id, new Dictionary<string, QueryParamML> {
                { "is_draft", new QueryParamML(ParamTypeML.Bool, is_draft) },
                { "user_id", new QueryParamML(ParamTypeML.Guid, apiData.user_id) } }, lst);
            ABServiceRetObject ret = DataAccess.SetData(apiData, lst);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = id;
            return ret;
        }

        internal static ABServiceRetObject SaveDocumentTemplate(APIExtendedData apiData, AbDocumentTemplate info)
        {
            return SaveTemplateRow(apiData, info, false);
        }

        internal static ABServiceRetObject SaveDocumentDraft(APIExtendedData apiData, AbDocumentTemplate info)
        {
            return SaveTemplateRow(apiData, info, true);
        }

        internal static ABServiceRetObject DeleteDocumentTemplate(APIExtendedData apiData, string id)
        {
            if (!AbValidateData.IsValidGUID(id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            return DataAccess.SetData(apiData, new List<SetDataInfo> { MiscSet(DatabaseType.Online, "delete from con_document_template where company_id = @1 and id = @2",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id)) });
        }

        /// <summary>
        /// The templates of a document type (id and name), for the user to pick from.
        /// </summary>
        internal static DataTable GetDocumentTemplateList(APIExtendedData apiData, AbMenuMaster vtype)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select * from con_document_template where company_id = @1 and vtype = @2 and ifnull(is_draft, 0) = 0 order by name",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
            if (AbValidateData.IsNotValidDataSet(ds)) return null;
            if (ds.Tables[0].Columns.Contains("template_data")) ds.Tables[0].Columns.Remove("template_data");
            return ds.Tables[0];
        }

        private static AbDocumentTemplate LoadTemplate(APIExtendedData apiData, string sql, params QueryParamML[] values)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, sql, DatabaseType.Online, out error, values);
            if (ABConvert.IsEmptyDataSet(ds)) return null;
            AbDocumentTemplate info = new AbDocumentTemplate();
            ColumnsToRecord(ds.Tables[0].Rows[0], "", info);
            return info;
        }

        internal static AbDocumentTemplate DisplayDocumentTemplate(APIExtendedData apiData, string id)
        {
            return LoadTemplate(apiData, "select * from con_document_template where company_id = @1 and id = @2", new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
        }

        /// <summary>
        /// The user's draft of a document type, if any.
        /// </summary>
        internal static AbDocumentTemplate DisplayDocumentDraft(APIExtendedData apiData, AbMenuMaster vtype)
        {
            return LoadTemplate(apiData, "select * from con_document_template where company_id = @1 and user_id = @2 and vtype = @3 and is_draft = 1",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, apiData.user_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
        }

        #endregion

        #region POS day start and close

        internal enum DayStartCloseStatusCheckMode
        {
            DayStartCloseUI,
            FromInvoiceDelete,
            FromInvoiceSave
        }

        /// <summary>
        /// Where a counter stands for the day (tr_pos_day_start_close, a start row and a close row
        /// per day). For the day start/close form the last entry is returned; a bill of a counter
        /// that keeps day start/close may not be deleted once its day is closed.
        /// </summary>
        internal static ABServiceRetObject POSCheckDayStartCloseStatus(APIExtendedData apiData, string counter_id, DayStartCloseStatusCheckMode mode)
        {
            if (!AbValidateData.IsValidGUID(counter_id)) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            DataSet dsCounter = GetMiscParam(apiData, "select day_start_close_required from mst_pos_counter where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, counter_id));
            bool required = !ABConvert.IsEmptyDataSet(dsCounter) && ABConvert.ToBoolean(dsCounter.Tables[0].Rows[0]["day_start_close_required"]);
            DataSet ds = GetMiscParam(apiData, "select * from tr_pos_day_start_close where company_id = @1 and counter_id = @2 order by vdate desc, updated_at desc limit 1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, counter_id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (mode == DayStartCloseStatusCheckMode.DayStartCloseUI)
            {
                ABServiceRetObject ui = new ABServiceRetObject(APIReturnCode.Success, "");
                ui.JsonDataTable = ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.DataTableToJSon(ds.Tables[0]);
                return ui;
            }
            if (!required) return new ABServiceRetObject(APIReturnCode.Success, "");
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Error, "Day not started for the counter");
            bool closed = ds.Tables[0].Columns.Contains("is_close") && ABConvert.ToBoolean(ds.Tables[0].Rows[0]["is_close"]);
            if (closed)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Day closed for the counter on " + ABConvert.ToDateTimeString(ds.Tables[0].Rows[0]["vdate"]));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Records the start or close of a counter's day.
        /// </summary>
        internal static ABServiceRetObject SavePOSDayStartClose(APIExtendedData apiData, AbDayStartCloseInfo info)
        {
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : info");
            string id = FieldText(info, "id");
            if (!AbValidateData.IsValidGUID(id)) id = Guid.NewGuid().ToString();
            List<SetDataInfo> lst = new List<SetDataInfo>();
            QueueRecordRow(apiData, "tr_pos_day_start_close", info, id, new Dictionary<string, QueryParamML> { { "user_id", new QueryParamML(ParamTypeML.Guid, apiData.user_id) } }, lst);
            ABServiceRetObject ret = DataAccess.SetData(apiData, lst);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = id;
            return ret;
        }

        /// <summary>
        /// The opening balances (amount, loyalty points) of POS customers taken over from an
        /// earlier system.
        /// </summary>
        internal static ABServiceRetObject SavePOSCustomerOpening(APIExtendedData apiData, AbIOpeningPOSCustomer info)
        {
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : info");
            string id = FieldText(info, "id");
            if (!AbValidateData.IsValidGUID(id)) id = Guid.NewGuid().ToString();
            List<SetDataInfo> lst = new List<SetDataInfo>();
            QueueRecordRow(apiData, "et_pos_customer_opening", info, id, null, lst);
            ABServiceRetObject ret = DataAccess.SetData(apiData, lst);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = id;
            return ret;
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Queues a notification to a user, or, with no user, to every user of the enterprises of
        /// a kind (type, product, trial) that the pending list selects by those columns.
        /// </summary>
        internal static ABServiceRetObject Save_Notification(APIExtendedData apiData, int enterprise_type, int product_type, int is_trial, AbINotification info, string to_user_id, List<SetDataInfo> lstSetData)
        {
            if (info == null || string.IsNullOrWhiteSpace(info.message)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : message");
            lstSetData.Add(MiscSet(DatabaseType.Online,
                "insert into ntr_notification (id, updated_at, enterprise_id, from_user_id, to_user_id, message, enterprise_type, product_type, is_trial) values (@1, @2, @3, @4, @5, @6, @7, @8, @9)",
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, info.from_user_id), new QueryParamML(ParamTypeML.Guid, to_user_id), new QueryParamML(ParamTypeML.String, info.message),
                new QueryParamML(ParamTypeML.Int, enterprise_type), new QueryParamML(ParamTypeML.Int, product_type), new QueryParamML(ParamTypeML.Int, is_trial)));
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Tells the customer of an invoice on WhatsApp that its goods left in a dispatch batch.
        /// </summary>
        internal static void SendWhatsAppForBatch(APIExtendedData apiData, string batch_no, string vid)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select i.vno, i.vdate, p.name, p.billing_phone, t.name as transporter_name, i.shipping_tracking_no from tr_invoice i left outer join mst_party p on p.id = i.party_id left outer join mst_transporter t on t.id = i.shipping_company_id where i.id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return;
            DataRow dr = ds.Tables[0].Rows[0];
            string phone = ABConvert.ToString(dr["billing_phone"]);
            if (string.IsNullOrWhiteSpace(phone)) return;
            string message = "Dear " + ABConvert.ToString(dr["name"]) + ", the goods of invoice " + ABConvert.ToString(dr["vno"]) + " dated " + ABConvert.ToDateTime(dr["vdate"]).ToString("dd-MM-yyyy")
                + " are dispatched in batch " + batch_no
                + (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["transporter_name"])) ? "" : " through " + ABConvert.ToString(dr["transporter_name"]))
                + (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["shipping_tracking_no"])) ? "" : ", tracking no " + ABConvert.ToString(dr["shipping_tracking_no"])) + ". "
                + ServerStatic.GetCompanyBasicSetup(apiData).company_name;
            ABEmailUtility.SendWhatsAppMessage(apiData, phone, message, ABMessageType.Normal);
        }

        #endregion
    }
}
