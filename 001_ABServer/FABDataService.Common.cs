using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using Integration;

namespace ABServer
{
    /// <summary>
    /// The data-layer helpers of FABDataService that the other pieces call: inline SQL (GetMisc,
    /// ExecuteMisc), the common checks of a master or voucher save, and the small lookups shared by
    /// the Display and Save methods.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Inline SQL

        /// <summary>
        /// Runs the caller's SELECT through the GetMisc entry of DataAccess (its text is just @0, the
        /// statement pasted in). With emptyDataSetWhenError a failure gives an empty data set instead
        /// of null, so callers that only test IsNotValidDataSet go on; the error text is still set.
        /// debug_mode writes the statement and its outcome to the query log.
        /// </summary>
        internal static DataSet GetMisc(APIExtendedData apiData, string query, DatabaseType dbType, out string error, bool emptyDataSetWhenError = false, bool debug_mode = false)
        {
            return GetMisc(apiData, new Query(query), dbType, out error, emptyDataSetWhenError, debug_mode);
        }

        /// <summary>
        /// The Query form carries a MySQL text and an Access text; the one of the current data mode
        /// is run.
        /// </summary>
        internal static DataSet GetMisc(APIExtendedData apiData, Query query, DatabaseType dbType, out string error, bool emptyDataSetWhenError = false, bool debug_mode = false)
        {
            error = string.Empty;
            string text = query == null ? "" : (offlineparameters.isMDBDataModeforService() ? query.MDBQuery : query.MYSqlQuery);
            DataSet ds = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                error = "Empty Query";
            }
            else
            {
                ds = DataAccess.GetData(apiData, dbType, DataAccess.GetQuerySubType.GetMisc, out error, new QueryParamML(ParamTypeML.ReplaceInQuery, text));
            }
            if (debug_mode)
            {
                ABLogger.LogQuery(apiData, MethodBase.GetCurrentMethod(), text + Environment.NewLine + (string.IsNullOrWhiteSpace(error) ? "OK" : error));
            }
            if (ds == null && emptyDataSetWhenError)
            {
                ds = new DataSet();
                ds.Tables.Add(new DataTable());
            }
            return ds;
        }

        /// <summary>
        /// A SELECT written here with its values as parameters: the statement uses @1..@n for the
        /// values given, in order (@0 is the statement itself on the GetMisc entry).
        /// </summary>
        internal static DataSet GetMiscParam(APIExtendedData apiData, string query, DatabaseType dbType, out string error, params QueryParamML[] values)
        {
            List<QueryParamML> lst = new List<QueryParamML> { new QueryParamML(ParamTypeML.ReplaceInQuery, query) };
            if (values != null) lst.AddRange(values);
            return DataAccess.GetData(apiData, dbType, DataAccess.GetQuerySubType.GetMisc, out error, lst.ToArray());
        }

        /// <summary>
        /// A write of the same kind, queued on the ExecuteMisc entry (text @0) with its values as
        /// @1..@n, so it commits in the caller's SetData batch.
        /// </summary>
        internal static SetDataInfo MiscSet(DatabaseType dbType, string statement, params QueryParamML[] values)
        {
            List<QueryParamML> lst = new List<QueryParamML> { new QueryParamML(ParamTypeML.ReplaceInQuery, statement) };
            if (values != null) lst.AddRange(values);
            return new SetDataInfo(dbType, DataAccess.SetQuerySubType.ExecuteMisc, lst.ToArray());
        }

        /// <summary>
        /// Runs one statement in its own transaction through the ExecuteMisc entry. Extra values
        /// (binary columns of a copied row, for example) are the statement's @1..@n.
        /// </summary>
        internal static ABServiceRetObject ExecuteMisc(APIExtendedData apiData, string statement, DatabaseType dbType = DatabaseType.Online, List<QueryParamML> values = null)
        {
            if (string.IsNullOrWhiteSpace(statement))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Empty Query");
            }
            return DataAccess.SetData(apiData, new List<SetDataInfo> { MiscSet(dbType, statement, values == null ? null : values.ToArray()) });
        }

        /// <summary>
        /// Runs the statements in order in one transaction: all of them or none.
        /// </summary>
        internal static ABServiceRetObject ExecuteMisc(APIExtendedData apiData, List<string> statements, DatabaseType dbType = DatabaseType.Online)
        {
            List<SetDataInfo> lst = new List<SetDataInfo>();
            if (statements != null)
            {
                foreach (string statement in statements)
                {
                    if (!string.IsNullOrWhiteSpace(statement)) lst.Add(MiscSet(dbType, statement));
                }
            }
            if (lst.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "0 rows affected.");
            }
            return DataAccess.SetData(apiData, lst);
        }

        /// <summary>
        /// The print functions of a report run without a caller context: they know only the
        /// company. The company's database is looked up in the enterprise database and the SQL runs
        /// there; an unknown company gives null and an error.
        /// </summary>
        internal static DataSet GetMiscInPrintCustomFunction(string company_id, string query, DatabaseType dbType, out string error)
        {
            APIExtendedData apiData = GetCompanyAPIData(company_id, out error);
            if (apiData == null)
            {
                return null;
            }
            return GetMisc(apiData, query, dbType, out error);
        }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, APIExtendedData> dicCompanyAPIData = new System.Collections.Concurrent.ConcurrentDictionary<string, APIExtendedData>();

        /// <summary>
        /// A context for work done on behalf of a company without a logged-in caller (print
        /// functions, schedulers): enterprise, company and the databases, from the enterprise
        /// database. Cached per company.
        /// </summary>
        internal static APIExtendedData GetCompanyAPIData(string company_id, out string error)
        {
            error = string.Empty;
            if (!AbValidateData.IsValidGUID(company_id))
            {
                error = "Invalid Input : company_id";
                return null;
            }
            string key = company_id.ToLower();
            if (dicCompanyAPIData.TryGetValue(key, out APIExtendedData cached))
            {
                return cached;
            }
            DataSet ds = GetMiscParam(null, "select c.id, c.enterprise_id, c.code, c.offline_db_name, e.db_name from ent_company c left outer join ent_enterprise e on e.id = c.enterprise_id where c.id = @1",
                DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Guid, company_id));
            if (!string.IsNullOrWhiteSpace(error)) return null;
            if (ABConvert.IsEmptyDataSet(ds))
            {
                error = "Company not found";
                return null;
            }
            DataRow dr = ds.Tables[0].Rows[0];
            APIExtendedData apiData = new APIExtendedData();
            apiData.company_id = ABConvert.ToString(dr["id"]);
            apiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
            apiData.company_code = ABConvert.ToString(dr["code"]);
            apiData.db_name = ABConvert.ToString(dr["db_name"]);
            apiData.offline_db_name = ABConvert.ToString(dr["offline_db_name"]);
            dicCompanyAPIData.TryAdd(key, apiData);
            return apiData;
        }

        /// <summary>
        /// The name of the company's offline (desktop) database, kept on the company row of the
        /// enterprise database; empty when the company has none.
        /// </summary>
        internal static string GetOfflineDBName(string company_id)
        {
            if (!AbValidateData.IsValidGUID(company_id)) return string.Empty;
            string error;
            DataSet ds = GetMiscParam(null, "select offline_db_name from ent_company where id = @1", DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Guid, company_id));
            if (ABConvert.IsEmptyDataSet(ds)) return string.Empty;
            return ABConvert.ToString(ds.Tables[0].Rows[0]["offline_db_name"]);
        }

        /// <summary>
        /// The result of an Integration client as the service result: Ok is Success, Pending stays
        /// a success without data, Error keeps the client's message. Data and files are passed on.
        /// </summary>
        internal static ABServiceRetObject ReturnFromIntegration(IntegrationRetObject retIntegration)
        {
            if (retIntegration == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "No response from integration");
            }
            ABServiceRetObject ret = new ABServiceRetObject(retIntegration.ReturnCode == IntegrationReturnCode.Error ? APIReturnCode.Error : APIReturnCode.Success, retIntegration.Message ?? "");
            ret.JsonDataTable = retIntegration.JsonDataTable;
            ret.JsonDataTableExtn = retIntegration.JsonDataTableExtn;
            ret.JsonDataTableExtn2 = retIntegration.JsonDataTableExtn2;
            ret.ListDocumentFile = retIntegration.ListDocumentFile;
            return ret;
        }

        #endregion

        #region Lookups used by lists, displays and deletes

        /// <summary>
        /// The condition that hides inactive masters from a list, for the table alias given (empty
        /// for none); nothing when inactive ones are wanted too.
        /// </summary>
        internal static string GetInactiveString(bool with_inactive, string table_alias)
        {
            if (with_inactive) return string.Empty;
            return " And ifnull(" + (string.IsNullOrWhiteSpace(table_alias) ? "" : table_alias.Trim() + ".") + "inactive, 0) = 0 ";
        }

        /// <summary>
        /// True when a row of the table (of the caller's company) refers to the id in the column:
        /// the delete of that master must then be refused. A failed lookup counts as a reference, so
        /// nothing is deleted on doubt.
        /// </summary>
        internal static bool IsReferenceExist(APIExtendedData apiData, string table_name, string column_name, string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return false;
            string error;
            DataSet ds = GetMiscParam(apiData, "select 1 from " + table_name + " where company_id = @1 and " + column_name + " = @2 limit 1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, id));
            if (!string.IsNullOrWhiteSpace(error)) return true;
            return !ABConvert.IsEmptyDataSet(ds);
        }

        /// <summary>
        /// The names of a master in other languages, saved by SaveFLNames.
        /// </summary>
        internal static List<AbIFLName> GetFLNames(APIExtendedData apiData, ABServiceRetObject retObject, string enterprise_id, string company_id, string master_id)
        {
            List<AbIFLName> lst = new List<AbIFLName>();
            string error;
            DataSet ds = GetMiscParam(apiData, "select language, name from mst_language_description where enterprise_id = @1 and company_id = @2 and master_id = @3 order by language",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, master_id));
            if (!string.IsNullOrWhiteSpace(error))
            {
                if (retObject != null) retObject.AddError("GetFLNames", error);
                return lst;
            }
            if (ABConvert.IsEmptyDataSet(ds)) return lst;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                lst.Add(new AbIFLName((AbLanguage)ABConvert.ToInt32(dr["language"]), ABConvert.ToString(dr["name"])));
            }
            return lst;
        }

        /// <summary>
        /// Approval and read-only state of a master shown on its form: the approval status stored
        /// on the row, and, while approval is pending, the reason why a user who is not the approver
        /// may not change it.
        /// </summary>
        internal static AbITransactionCommonPorperies Display_CommonProperty_Master(APIExtendedData apiData, AbMenuMaster master_type, string id, DataRow row)
        {
            AbITransactionCommonPorperies common = new AbITransactionCommonPorperies();
            if (row != null && row.Table.Columns.Contains("approval_status"))
            {
                common.approval_status = (AbApprovalStatus)ABConvert.ToInt32(row["approval_status"]);
            }
            if (common.approval_status == AbApprovalStatus.Pending)
            {
                ABMasterApprovalConfiguration config = ServerStatic.GetMasterConfiguration(apiData, master_type);
                if (config != null && !config.IsAutoApproved(apiData.user_id))
                {
                    common.readonly_reason = "Approval pending with " + (config.user == null ? "" : config.user.name);
                }
            }
            return common;
        }

        /// <summary>
        /// Status of a voucher shown on its form: document and approval status from its row, the
        /// mode kept in its transaction stat, and why the user may not change it (approved above the
        /// user's level, or outside the dates and rights the user has).
        /// </summary>
        internal static AbITransactionCommonPorperies Display_CommonProperty(APIExtendedData apiData, ABServiceRetObject retObject, AbMenuMaster vtype, string id, double net_invoice_value, DataRow sqlDataRow)
        {
            AbITransactionCommonPorperies common = new AbITransactionCommonPorperies();
            string location_id = "";
            DateTime vdate = DateTime.Now;
            if (sqlDataRow != null)
            {
                DataColumnCollection cols = sqlDataRow.Table.Columns;
                if (cols.Contains("document_status")) common.document_status = (AbDocumentStatus)ABConvert.ToInt32(sqlDataRow["document_status"]);
                if (cols.Contains("approval_status")) common.approval_status = (AbApprovalStatus)ABConvert.ToInt32(sqlDataRow["approval_status"]);
                if (cols.Contains("branch_id")) location_id = ABConvert.ToString(sqlDataRow["branch_id"]);
                else if (cols.Contains("location_id")) location_id = ABConvert.ToString(sqlDataRow["location_id"]);
                if (cols.Contains("vdate")) vdate = ABConvert.ToDateTime(sqlDataRow["vdate"]);
            }
            string error;
            DataSet ds = GetMiscParam(apiData, "select mode from et_transaction_master where company_id = @1 and vid = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            if (!ABConvert.IsEmptyDataSet(ds)) common.TransactionStatMode = ABConvert.ToInt32(ds.Tables[0].Rows[0]["mode"]);

            ABServiceRetObject ret = ApprovalReadOnlyReason(apiData, vtype, net_invoice_value, false, id, location_id);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                common.readonly_reason = ret.Message;
            }
            else
            {
                ret = CheckForTransactionRights(apiData, vtype, false, vdate, id, net_invoice_value, location_id);
                if (ret.ReturnCode != APIReturnCode.Success) common.readonly_reason = ret.Message;
            }
            return common;
        }

        #endregion

        #region Common checks and records of a save

        /// <summary>
        /// The common part of every master save, run before the master's own rows are queued:
        /// subscription, input, rights (add or modify), the data class's own cleaning and checks, the
        /// code (a new master without one gets the next free code of its type), the approval status
        /// the master gets (a pending one with its row waiting for the approver), its row as a value of
        /// the custom fields listing its type (SaveAsAttribute), its attachments and the edit log. On
        /// success code_config and approval_status hold what the caller saves; the queued rows go in
        /// lstSetData.
        /// </summary>
        internal static ABServiceRetObject DataValidationMaster(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, object data,
            ref ABMasterCodeConfig code_config, ref AbApprovalStatus approval_status, string id, string name, List<AbAttachment> attachments, List<SetDataInfo> lstSetData)
        {
            try
            {
                if (IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
                }
                if (data == null)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : Cannot cast in main class");
                }
                if (AbValidateData.IsValidGUID(id) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : ID");
                }

                // A "new" master whose id is already saved is an edit; the rights and the log follow
                // what really happens.
                string tableName = FABUtilityService.GetTableName(master_type);
                string strErr;
                if (is_new_mode && !string.IsNullOrWhiteSpace(tableName))
                {
                    DataSet dsExist = GetMiscParam(apiData, "select id from " + tableName + " where id = @1", DatabaseType.Online, out strErr, new QueryParamML(ParamTypeML.Guid, id));
                    if (!ABConvert.IsEmptyDataSet(dsExist)) is_new_mode = false;
                }

                ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, is_new_mode ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Modify);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                IABAPIClasses api_class = data as IABAPIClasses;
                if (api_class != null)
                {
                    api_class.SetDefaultValuesAndCleanData();
                    ret = api_class.IsValid(master_type, false);
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        return ret;
                    }
                }

                if (string.IsNullOrWhiteSpace(name))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Name cannot be left blank");
                }

                if (code_config == null) code_config = new ABMasterCodeConfig();
                // An edit that does not send the code again keeps the code the master has.
                if (string.IsNullOrWhiteSpace(code_config.code) && !is_new_mode && !string.IsNullOrWhiteSpace(tableName) && HasColumn(apiData, tableName, "code"))
                {
                    DataRow stored = FirstRow(GetMiscParam(apiData, "select * from " + tableName + " where id = @1", DatabaseType.Online, out strErr, new QueryParamML(ParamTypeML.Guid, id)));
                    if (stored != null)
                    {
                        code_config.code = ABConvert.ToString(stored["code"]);
                        if (stored.Table.Columns.Contains("code_no")) code_config.code_no = ABConvert.ToInt32(stored["code_no"]);
                        if (stored.Table.Columns.Contains("code_prefix")) code_config.code_prefix = ABConvert.ToString(stored["code_prefix"]);
                    }
                }
                if (string.IsNullOrWhiteSpace(code_config.code) && !string.IsNullOrWhiteSpace(tableName))
                {
                    ABMasterCodeConfig next = GetNextMasterCode(apiData, tableName, master_type, FieldText(data, tableName == "mst_ledger" ? "under_ledger_group_id" : "parent_id"));
                    code_config.code_prefix = next.code_prefix;
                    code_config.code_no = next.code_no;
                    code_config.code = next.code;
                }
                else if (code_config.code_no == 0)
                {
                    code_config.code_no = ABConvert.ToInt32(code_config.code);
                }

                // Codes are unique within a master type of the company.
                if (!string.IsNullOrWhiteSpace(code_config.code) && !string.IsNullOrWhiteSpace(tableName) && HasColumn(apiData, tableName, "code"))
                {
                    DataSet dsCode = GetMiscParam(apiData, "select id from " + tableName + " where company_id = @1 and code = @2 and id <> @3" + (HasColumn(apiData, tableName, "master_type") ? " and master_type = @4" : ""),
                        DatabaseType.Online, out strErr, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, code_config.code),
                        new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()));
                    if (!ABConvert.IsEmptyDataSet(dsCode))
                    {
                        return new ABServiceRetObject(APIReturnCode.FieldValueReapeting, "Code " + code_config.code + " already exists");
                    }
                }

                AbIVoucherApprovalInfo approvalInfo = new AbIVoucherApprovalInfo { vtype = master_type, vid = id, vno = name, code = code_config.code };
                FABAuthorization.SaveApprovalOnMasterSave(apiData, approvalInfo, is_new_mode, data, ref approval_status, lstSetData);
                SaveAsAttribute(apiData, master_type, is_new_mode, new AbISingleLineMaster { id = id, name = name, master_type = master_type, code_config = code_config,
                    inactive = ABConvert.ToBoolean(FieldValue(data, "inactive")) }, lstSetData);

                if (attachments != null && attachments.Count > 0)
                {
                    ret = SaveDocumentAttachment(apiData, id, master_type.GetHashCode(), name, attachments, lstSetData, false);
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        return ret;
                    }
                }

                SaveEditLog(apiData, master_type, id, name, is_new_mode ? ABTransactionActionType.Add : ABTransactionActionType.Modify, "",
                    FABUserFriendlyJSON.GetUserFriendlyJSON(apiData, master_type, data), lstSetData);

                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.APIServiceError, ex.Message);
            }
        }

        /// <summary>
        /// The next code of a master type: the highest code number of the type in the company plus
        /// one, with the prefix the last code used.
        /// </summary>
        // Masters of the enterprise (user roles) are kept without a company: their codes run through the enterprise.
        internal static ABMasterCodeConfig GetNextMasterCode(APIExtendedData apiData, string tableName, AbMenuMaster master_type, string parent_id = "")
        {
            ABMasterCodeConfig next = new ABMasterCodeConfig();
            if (!HasColumn(apiData, tableName, "code_no")) return next;
            string error;
            // The chart of accounts is numbered within its groups, as the company creation lays it
            // out (8 digits): a ledger takes its group's prefix and the next number in the group
            // (13010001), a group its parent's prefix and the next two digits under it (13010000).
            DataRow parent = (tableName == "mst_ledger" || tableName == "mst_ledger_group") && AbValidateData.IsValidGUID(parent_id)
                ? FirstRow(GetMiscParam(apiData, "select code_prefix from mst_ledger_group where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, parent_id)))
                : null;
            if (parent != null)
            {
                string prefix = ABConvert.ToString(parent["code_prefix"]);
                if (tableName == "mst_ledger")
                {
                    DataRow last = FirstRow(GetMiscParam(apiData, "select max(code_no) as n from mst_ledger where company_id = @1 and under_ledger_group_id = @2", DatabaseType.Online, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, parent_id)));
                    next.code_no = (last == null ? 0 : ABConvert.ToInt32(last["n"])) + 1;
                    next.code_prefix = prefix;
                    next.code = prefix + next.code_no.ToString().PadLeft(Math.Max(8 - prefix.Length, 1), '0');
                }
                else
                {
                    DataSet dsChildren = GetMiscParam(apiData, "select code_prefix from mst_ledger_group where company_id = @1 and parent_id = @2", DatabaseType.Online, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, parent_id));
                    int last = 0;
                    if (!ABConvert.IsEmptyDataSet(dsChildren))
                    {
                        foreach (DataRow dr in dsChildren.Tables[0].Rows)
                        {
                            string own = ABConvert.ToString(dr["code_prefix"]);
                            if (own.StartsWith(prefix) && own.Length > prefix.Length) last = Math.Max(last, ABConvert.ToInt32(own.Substring(prefix.Length)));
                        }
                    }
                    next.code_no = last + 1;
                    next.code_prefix = prefix + next.code_no.ToString("D2");
                    next.code = next.code_prefix.PadRight(8, '0');
                }
                return next;
            }
            bool typed = HasColumn(apiData, tableName, "master_type");
            DataSet ds = GetMiscParam(apiData, "select code_no, " + (HasColumn(apiData, tableName, "code_prefix") ? "code_prefix" : "'' as code_prefix") + " from " + tableName
                + " where (company_id = @1 or (company_id is null and enterprise_id = @3))" + (typed ? " and master_type = @2" : "") + " order by code_no desc limit 1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                next.code_no = ABConvert.ToInt32(ds.Tables[0].Rows[0]["code_no"]);
                next.code_prefix = ABConvert.ToString(ds.Tables[0].Rows[0]["code_prefix"]);
            }
            next.code_no++;
            next.code = next.code_prefix + next.code_no;
            return next;
        }

        /// <summary>
        /// Whether a table of the company's database has a column (masters differ in which of the
        /// common columns they carry). Kept per database and table.
        /// </summary>
        internal static bool HasColumn(APIExtendedData apiData, string tableName, string column)
        {
            string key = "Columns|" + (apiData == null ? "" : apiData.db_name) + "|" + tableName;
            if (!ServerStatic.dicData.TryGetValue(key, out string columns))
            {
                string error;
                DataSet ds = GetMiscParam(apiData, "select column_name from information_schema.columns where table_schema = database() and table_name = @1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.String, tableName));
                if (ABConvert.IsEmptyDataSet(ds)) return false;
                columns = "|" + string.Join("|", ds.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r[0]).ToLower())) + "|";
                ServerStatic.dicData.TryAdd(key, columns);
            }
            return columns.Contains("|" + column.ToLower() + "|");
        }

        /// <summary>
        /// Commits the rows a voucher save queued, then refreshes what depends on the saved voucher:
        /// the notification of the approvers while approval is pending, and the cached balances of
        /// the company. The result carries the voucher id.
        /// </summary>
        internal static ABServiceRetObject SaveTransactionList(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, string id, AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            ret.IDValue = id;
            ret.Message = approval_status == AbApprovalStatus.Pending ? "Saved, approval pending" : "";
            return ret;
        }

        /// <summary>
        /// A master or voucher of a type that custom fields offer as a list (customers, vendors,
        /// employees, locations, projects, activities, orders, invoices, requisitions) is copied into
        /// the attribute table of every custom field set up with that list, as
        /// FABConfigurationService.SaveInAttributeTable does when the field is set up: the row is
        /// replaced on every save, so name, code and inactive follow the source.
        /// </summary>
        internal static void SaveAsAttribute(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbISingleLineMaster master, List<SetDataInfo> lstSetData)
        {
            if (master == null || !AbValidateData.IsValidGUID(master.id)) return;
            List<ABAttributeMasterType> sources = new List<ABAttributeMasterType>();
            if (VType == AbMenuMaster.Customer) sources.Add(ABAttributeMasterType.Customer);
            else if (VType == AbMenuMaster.Vendor) sources.Add(ABAttributeMasterType.Vender);
            else if (VType == AbMenuMaster.Employee) sources.Add(ABAttributeMasterType.Employee);
            else if (VType == AbMenuMaster.LocationAttribute) sources.Add(ABAttributeMasterType.Location);
            else if (VType == AbMenuMaster.WorkProject) sources.Add(ABAttributeMasterType.WorkProject);
            else if (VType == AbMenuMaster.WorkActivity) sources.Add(ABAttributeMasterType.WorkActivity);
            else if (VType == AbMenuMaster.CustomerPO) sources.Add(ABAttributeMasterType.ReceiptFromInvoice);
            else if (VType == AbMenuMaster.PO) sources.AddRange(new[] { ABAttributeMasterType.IssueFromInvoice, ABAttributeMasterType.PO_INVOICE });
            else if (VType == AbMenuMaster.Invoice) sources.Add(ABAttributeMasterType.ReceiptFromPurchase);
            else if (VType == AbMenuMaster.Requisition) sources.Add(ABAttributeMasterType.RequisitionFromIssue);
            if (sources.Count == 0) return;

            var targets = new[] {
                Tuple.Create(ABCustomFieldsType.FixedAssets, AbMenuMaster.FixedAssetAttribute, "mst_fixed_asset_attributes"),
                Tuple.Create(ABCustomFieldsType.Items, AbMenuMaster.ItemAttribute, "mst_item_attributes"),
                Tuple.Create(ABCustomFieldsType.ItemMasterAttribute, AbMenuMaster.ItemMasterAttribute, "mst_item_master_attributes"),
                Tuple.Create(ABCustomFieldsType.SubItemMaster, AbMenuMaster.SubItemMasterAttribute, "mst_sub_item_master_attributes"),
                Tuple.Create(ABCustomFieldsType.Ledger, AbMenuMaster.LedgerAttribute, "mst_ledger_attributes"),
                Tuple.Create(ABCustomFieldsType.TimeSheet, AbMenuMaster.TimeSheetAttribute, "mst_timesheet_attributes") };
            string code = master.code_config == null ? "" : ABConvert.LeftString(master.code_config.code, 20);
            foreach (var target in targets)
            {
                List<ABCustomFields> fields = FABConfigurationService.GetCustomField(apiData, null, apiData.company_id, target.Item1);
                if (fields == null) continue;
                int line = 0;
                foreach (ABCustomFields field in fields)
                {
                    line++;
                    if (!sources.Contains(field.field_master_type)) continue;
                    lstSetData.Add(MiscSet(DatabaseType.Online, "delete from " + target.Item3 + " where company_id = @1 and id = @2",
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id)));
                    lstSetData.Add(MiscSet(DatabaseType.Online, "insert into " + target.Item3 + " (id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10)",
                        new QueryParamML(ParamTypeML.Guid, master.id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, master.name, 50), new QueryParamML(ParamTypeML.Int, target.Item2.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, code, 20), new QueryParamML(ParamTypeML.Int, master.code_config == null ? 0 : master.code_config.code_no),
                        new QueryParamML(ParamTypeML.Bool, master.inactive), new QueryParamML(ParamTypeML.Int, line)));
                    break;
                }
            }
        }

        /// <summary>
        /// One row of the edit log (log_edit) per add, change, delete or remark of a document or
        /// master: who, when, what; the document as the user saw it in log_edit_detail.
        /// </summary>
        internal static void SaveEditLog(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, ABTransactionActionType action_type, string remark, string json_data, List<SetDataInfo> lstSetData)
        {
            SaveEditLog(apiData, VType.GetHashCode(), vid, vno, action_type.GetHashCode(), remark, json_data, lstSetData);
        }

        internal static void SaveEditLog(APIExtendedData apiData, int vtype, string vid, string vno, int action_type, string remark, string json_data, List<SetDataInfo> lstSetData)
        {
            // The document as saved goes to log_edit_detail under the id of its log_edit row, where
            // the comparison of two versions reads it (display_data).
            Guid log_id = Guid.NewGuid();
            lstSetData.Add(MiscSet(DatabaseType.Online, "insert into log_edit (id, updated_at, enterprise_id, company_id, vtype, vid, vno, action_type, action_date, action_remark, user_id, sync_state) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, 0)",
                new QueryParamML(ParamTypeML.Guid, log_id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype), new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.String, vno, 100), new QueryParamML(ParamTypeML.Int, action_type), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.String, remark, 500), new QueryParamML(ParamTypeML.Guid, apiData.user_id)));
            // Kept when the database has the detail table (the comparison of versions reads it).
            if (!string.IsNullOrWhiteSpace(json_data) && HasColumn(apiData, "log_edit_detail", "display_data"))
            {
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into log_edit_detail (id, updated_at, enterprise_id, company_id, display_data) values (@1, @2, @3, @4, @5)",
                    new QueryParamML(ParamTypeML.Guid, log_id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Text, json_data)));
            }
        }

        #endregion
    }
}
