/*
 * Runs the service's queries against Access files through OLE DB, but only while offlineparameters
 * reports the offline data mode as on. Reads go from GetDataMDB through DatabaseName, which picks
 * the file, and PrepareQuery, which pastes in values. FillOleDb then turns @n markers into
 * positional ? parameters and fills a DataSet. SetDataMDB checks and prepares every write before
 * opening any file and groups the writes by file. ExecuteOleDb then opens one transaction per
 * file, resolves each "if not exists ... then ... else" statement by running its check, and
 * commits only after every query has run. GetSchema lists the plain tables of one file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using ABServer;

namespace ABGeneral
{
    /// <summary>
    /// Offline mode's data in Access files (offlineparameters.MDBPath: enterprise.accdb and one
    /// file per company), run with the Access form of each query (Query.MDBQuery).
    /// It works only while offlineparameters.isMDBDataModeforService() is on; otherwise every call
    /// returns an error before any OLE DB object is made (on Mono, making one aborts the process).
    /// OLE DB code is kept in methods of its own, reached only after that check.
    /// </summary>
    internal static class DataAccessMDB
    {
        /// <summary>
        /// Message for the mode check: GetDataMDB adds the query kind after it, SetDataMDB returns
        /// it alone and GetSchema throws it.
        /// </summary>
        private const string ModeOff = "Offline (Access) data mode is off";

        /// <summary>The OLE DB connection string of an Access file of MDBPath (".accdb" added when the name has no extension).</summary>
        internal static string GetConnectionString(string db_name)
        {
            // The password from offlineparameters.mdb_password goes after the Jet password key as
            // it is. For example, with MDBPath set to folder F, "acme" gives Data
            // Source=F\acme.accdb.
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + DatabaseFile(db_name) + ";Jet OLEDB:Database Password=" + offlineparameters.mdb_password + ";";
        }

        /// <summary>
        /// Works out the full file path for a database name: adds a default extension and places a
        /// relative name under MDBPath.
        /// </summary>
        private static string DatabaseFile(string db_name)
        {
            // A null name is read as empty. Path.GetExtension of "" is "", so an empty name
            // becomes ".accdb" under MDBPath.
            string file = (db_name ?? string.Empty).Trim();
            if (Path.GetExtension(file).Length == 0) file += ".accdb";
            // A rooted path is used as it is. A null MDBPath is read as empty because Path.Combine
            // throws on null.
            return Path.IsPathRooted(file) ? file : Path.Combine(offlineparameters.MDBPath ?? string.Empty, file);
        }

        // The file of a database kind: the enterprise file, or the company's own file.
        private static string DatabaseName(APIExtendedData apiData, DatabaseType dbType, string db_name, out string error)
        {
            error = string.Empty;
            // A name given by the caller wins, so dbType is not looked at and no error is set.
            if (!string.IsNullOrWhiteSpace(db_name)) return db_name;
            switch (dbType)
            {
                // Static data always maps to "enterprise", whatever apiData holds.
                case DatabaseType.Static:
                    return "enterprise";
                case DatabaseType.Online:
                    // offline_db_name is tried before db_name. With no apiData or both names
                    // blank, the result is null and error is set.
                    if (apiData != null && !string.IsNullOrWhiteSpace(apiData.offline_db_name)) return apiData.offline_db_name;
                    if (apiData != null && !string.IsNullOrWhiteSpace(apiData.db_name)) return apiData.db_name;
                    error = "No company database for " + dbType;
                    return null;
                // Any other kind has no Access file: the result is null and error says why, so
                // callers must check error before using the name.
                default:
                    error = "Database " + dbType + " has no offline (Access) file";
                    return null;
            }
        }

        /// <summary>
        /// Never throws. Problems come back in error, and the result is an empty DataSet or null,
        /// as emptyDataSetWhenError chooses.
        /// </summary>
        internal static DataSet GetDataMDB(APIExtendedData apiData, DatabaseType dbType, string db_name, DataAccess.GetQuerySubType getQuerySubType, string query, bool emptyDataSetWhenError, out string error, params ABServer.QueryParamML[] objParameters)
        {
            error = string.Empty;
            // Checked before anything else, so in any other mode no OLE DB type is touched.
            if (!offlineparameters.isMDBDataModeforService())
            {
                error = ModeOff + ": " + getQuerySubType;
                return emptyDataSetWhenError ? new DataSet() : null;
            }
            // The error from DatabaseName starts the message, and later checks append to it. Every
            // problem found goes into one log entry, and nothing is run.
            string name = DatabaseName(apiData, dbType, db_name, out error);
            if (string.IsNullOrWhiteSpace(query))
            {
                error += "Empty Query " + getQuerySubType;
            }
            // A nonzero result is read as the 1-based position of the bad parameter. So seq 2
            // reports objParameters[1].
            int seq = DataAccess.CheckAndModifyParametersForQuery(objParameters);
            if (seq != 0)
            {
                error += "Problem with input parameters. Seq " + seq + " Value: " + ABConvert.ToString(objParameters[seq - 1].m_ParamValue);
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), getQuerySubType + Environment.NewLine + error);
                return emptyDataSetWhenError ? new DataSet() : null;
            }
            try
            {
                // In-query values are pasted first. FillOleDb then changes the remaining @n
                // markers into ? parameters.
                return FillOleDb(GetConnectionString(name), PrepareQuery(apiData, query, objParameters), objParameters);
            }
            catch (Exception ex)
            {
                // error is overwritten here to carry the query text for the log.
                error = getQuerySubType + Environment.NewLine + query + Environment.NewLine + " Error: " + ex.Message;
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, error);
                return emptyDataSetWhenError ? new DataSet() : null;
            }
        }

        /// <summary>
        /// Every item is resolved, checked and prepared before any file opens. So the first bad
        /// item returns an error, and nothing from the batch is written.
        /// </summary>
        internal static ABServiceRetObject SetDataMDB(APIExtendedData apiData, List<SetDataInfo> lstSetDataInfo)
        {
            if (!offlineparameters.isMDBDataModeforService())
            {
                return new ABServiceRetObject(APIReturnCode.HandledException, ModeOff);
            }
            // A null list and an empty list get the same error.
            if (lstSetDataInfo == null || lstSetDataInfo.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.HandledException, "Query List is empty");
            }
            // Queries are grouped by file, in the order given; each file runs in one transaction.
            List<string> files = new List<string>();
            Dictionary<string, List<KeyValuePair<string, ABServer.QueryParamML[]>>> byFile = new Dictionary<string, List<KeyValuePair<string, ABServer.QueryParamML[]>>>();
            foreach (SetDataInfo info in lstSetDataInfo)
            {
                string error;
                string name = DatabaseName(apiData, info.dbType, info.db_name, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.HandledException, error);
                Query query;
                // The Access text comes from DataAccess.m_ListSetSubQuery by setQuerySubType. A
                // missing entry and a blank MDBQuery are both refused.
                if (!DataAccess.m_ListSetSubQuery.TryGetValue(info.setQuerySubType, out query) || string.IsNullOrWhiteSpace(query.MDBQuery))
                {
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Empty Query for " + info.setQuerySubType);
                }
                int seq = DataAccess.CheckAndModifyParametersForQuery(info.objParameters);
                if (seq != 0)
                {
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Problem with input parameters. Seq " + seq + " Value: " + ABConvert.ToString(info.objParameters[seq - 1].m_ParamValue));
                }
                // Names are grouped without regard to case. "Acme" then "acme" share one group and
                // one transaction, and it runs under the first spelling.
                string key = name.ToLowerInvariant();
                if (!byFile.ContainsKey(key)) { byFile[key] = new List<KeyValuePair<string, ABServer.QueryParamML[]>>(); files.Add(name); }
                // The stored text already holds the pasted ReplaceInQuery values. Its @n markers
                // stay until ExecuteOleDb binds them.
                byFile[key].Add(new KeyValuePair<string, ABServer.QueryParamML[]>(PrepareQuery(apiData, query.MDBQuery, info.objParameters), info.objParameters));
            }
            try
            {
                // The sum of ExecuteNonQuery counts over all files.
                int rows = ExecuteOleDb(files, byFile);
                return new ABServiceRetObject(APIReturnCode.Success, rows + " rows affected.");
            }
            catch (Exception ex)
            {
                // By this point ExecuteOleDb has rolled back every open transaction. Only the
                // message goes back to the caller.
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.HandledException, "Exception in query: " + ex.Message);
            }
        }

        /// <summary>The tables of the company's file (MySql) or of the enterprise file (other kinds), one row each in column table_name.
        /// Like the OLE DB schema read it stands for, it gives a DataSet or throws (its caller reads the table at once).</summary>
        internal static DataSet GetSchema(APIExtendedData ext_data, DatabaseType dbType, out string error)
        {
            error = string.Empty;
            if (!offlineparameters.isMDBDataModeforService())
            {
                throw new InvalidOperationException(ModeOff);
            }
            // Company data is found by DatabaseName with an empty name. Any other kind reads the
            // enterprise file.
            string name = dbType == DatabaseType.Online ? DatabaseName(ext_data, DatabaseType.Online, "", out error) : "enterprise";
            // Errors become exceptions here, unlike GetDataMDB, because this method gives a
            // DataSet or throws.
            if (!string.IsNullOrWhiteSpace(error)) throw new InvalidOperationException(error);
            return TablesOleDb(GetConnectionString(name));
        }

        // ReplaceInQuery values are pasted in and @company_ids becomes the company's id, as DataAccess does.
        private static string PrepareQuery(APIExtendedData apiData, string query, ABServer.QueryParamML[] objParameters)
        {
            // A null query is read as "", so the replacements below never see null.
            string sql = query ?? string.Empty;
            if (objParameters != null)
            {
                // Walks the parameters from last to first. The (?!\d) lookahead keeps "@1" from
                // matching the start of "@10".
                for (int i = objParameters.Length - 1; i >= 0; i--)
                {
                    if (objParameters[i].m_ParamType == ParamTypeML.ReplaceInQuery)
                    {
                        // "$" is doubled because Regex.Replace reads "$" in the replacement as a
                        // group reference. So the value "5$" is pasted as "5$".
                        sql = Regex.Replace(sql, "@" + i + @"(?!\d)", ABConvert.ToString(objParameters[i].m_ParamValue).Replace("$", "$$"));
                    }
                }
            }
            if (sql.Contains("@company_ids"))
            {
                // The id goes in quoted, for example '...'. With no apiData it becomes ''.
                sql = sql.Replace("@company_ids", "'" + (apiData == null ? "" : apiData.company_id) + "'");
            }
            return sql;
        }

        // Access parameters are positional: each @n becomes ?, and the values follow in the order the
        // markers stand in the text. An empty Guid or no date is NULL, as in DataAccess.SetData.
        private static List<object> PositionalValues(ref string sql, ABServer.QueryParamML[] objParameters)
        {
            // Worked example: "a=@1 and b=@0 and c=@1" becomes "a=? and b=? and c=?" with values
            // [p1, p0, p1]. A marker used twice gets its value twice.
            List<object> values = new List<object>();
            sql = Regex.Replace(sql, @"@(\d+)(?!\d)", m =>
            {
                int i = int.Parse(m.Groups[1].Value);
                // A marker past the end of the array, or with no array at all, stays in the text
                // as written, and no value is added for it.
                if (objParameters == null || i >= objParameters.Length) return m.Value;
                ABServer.QueryParamML p = objParameters[i];
                object v = p.m_ParamValue;
                // An empty Guid, a zero date string, or ABConvert.DBMinimumDate becomes NULL.
                if ((p.m_ParamType == ParamTypeML.Guid && ABConvert.ToGuid(v) == Guid.Empty) ||
                    ((p.m_ParamType == ParamTypeML.Date || p.m_ParamType == ParamTypeML.DateTime) && (ABConvert.ToString(v) == "0000-00-00 00:00:00" || ABConvert.ToDateTime(v) == ABConvert.DBMinimumDate)))
                {
                    v = null;
                }
                // A null value is sent as DBNull.Value, since OLE DB takes DBNull as SQL NULL.
                values.Add(v ?? DBNull.Value);
                return "?";
            });
            return values;
        }

        private static DataSet FillOleDb(string connection_string, string sql, ABServer.QueryParamML[] objParameters)
        {
            // The text is rewritten before the command is built, so its ? marks and the values
            // list stay in step.
            List<object> values = PositionalValues(ref sql, objParameters);
            using (OleDbConnection con = new OleDbConnection(connection_string))
            using (OleDbCommand cmd = new OleDbCommand(sql, con))
            {
                // OLE DB ignores the "?" names and binds parameters by the order they were added.
                foreach (object v in values) cmd.Parameters.AddWithValue("?", v);
                con.Open();
                DataSet ds = new DataSet();
                // With constraints off, Fill does not throw when a row breaks a key or null rule
                // of the schema it builds.
                ds.EnforceConstraints = false;
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
                {
                    adapter.Fill(ds);
                }
                // The DataSet is returned after the connection is disposed. Its filled rows are
                // kept in memory and stay usable.
                return ds;
            }
        }

        /// <summary>
        /// Runs the groups file by file, in first-seen order, and returns the total row count, or
        /// rethrows after rolling back everything opened.
        /// </summary>
        private static int ExecuteOleDb(List<string> files, Dictionary<string, List<KeyValuePair<string, ABServer.QueryParamML[]>>> byFile)
        {
            List<OleDbConnection> connections = new List<OleDbConnection>();
            List<OleDbTransaction> transactions = new List<OleDbTransaction>();
            int rows = 0;
            try
            {
                foreach (string file in files)
                {
                    OleDbConnection con = new OleDbConnection(GetConnectionString(file));
                    connections.Add(con);
                    // A connection is added to the list before it opens, and a transaction before
                    // any query runs. So both are undone or disposed when something later fails.
                    con.Open();
                    OleDbTransaction trans = con.BeginTransaction();
                    transactions.Add(trans);
                    foreach (KeyValuePair<string, ABServer.QueryParamML[]> q in byFile[file.ToLowerInvariant()])
                    {
                        string sql = q.Key;
                        // A statement that starts with "if not exists" (any case) is reduced to
                        // one branch inside the same transaction. Its check therefore sees earlier
                        // writes of this batch.
                        if (sql.TrimStart().StartsWith("if not exists", StringComparison.OrdinalIgnoreCase))
                        {
                            sql = InsertOrUpdateOleDb(con, trans, sql, q.Value);
                        }
                        // Markers are bound only after the branch is chosen, so only the markers
                        // of the kept branch get values.
                        List<object> values = PositionalValues(ref sql, q.Value);
                        using (OleDbCommand cmd = new OleDbCommand(sql, con, trans))
                        {
                            foreach (object v in values) cmd.Parameters.AddWithValue("?", v);
                            rows += cmd.ExecuteNonQuery();
                        }
                    }
                }
                // Files are committed only after every query of every file has run.
                foreach (OleDbTransaction t in transactions) t.Commit();
                return rows;
            }
            catch
            {
                // Each open transaction is rolled back. Errors from a rollback are ignored, so the
                // bare throw passes on the first exception with its stack.
                foreach (OleDbTransaction t in transactions)
                {
                    try { t.Rollback(); } catch (Exception) { }
                }
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so every opened connection is released.
                foreach (OleDbConnection c in connections) c.Dispose();
            }
        }

        // "if not exists (check) then insert else update": the check is run and one of the two kept.
        private static string InsertOrUpdateOleDb(OleDbConnection con, OleDbTransaction trans, string sql, ABServer.QueryParamML[] objParameters)
        {
            // Example: "if not exists (select count(*) from t where k=@0) then insert ... else
            // update ... end if". This gives check "select count(*) from t where k=@0", the insert
            // text, and the update text with "end if" removed.
            string main = Regex.Replace(sql, "if not exists", "", RegexOptions.IgnoreCase);
            // The text must contain " then " and " else ". Without them IndexOf returns -1 and
            // Substring throws, and ExecuteOleDb then rolls back. The 6 skipped is the length of
            // either word with its spaces.
            int then = main.IndexOf(" then ", StringComparison.OrdinalIgnoreCase);
            string check = main.Substring(0, then).Trim();
            main = main.Substring(then + 6);
            int els = main.IndexOf(" else ", StringComparison.OrdinalIgnoreCase);
            string insert = main.Substring(0, els);
            string update = main.Substring(els + 6);
            // Removes a trailing "end if" and any semicolons around it, so only the update
            // statement is left.
            update = Regex.Replace(update, @";?\s*end\s+if\s*;?\s*$", "", RegexOptions.IgnoreCase);
            // Strips one pair of outer brackets so the check runs as a bare select.
            if (check.StartsWith("(") && check.EndsWith(")")) check = check.Substring(1, check.Length - 2);
            // The check gets its own positional values. The chosen branch is bound later by
            // ExecuteOleDb.
            List<object> values = PositionalValues(ref check, objParameters);
            using (OleDbCommand cmd = new OleDbCommand(check, con, trans))
            {
                foreach (object v in values) cmd.Parameters.AddWithValue("?", v);
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    // A count is taken as its number; any other first value means a row was found.
                    bool exists = false;
                    if (reader.Read())
                    {
                        object first = reader.GetValue(0);
                        // Worked: count 0 means insert, count 3 means update, and a non-null text
                        // value means update. A DBNull first value means insert.
                        exists = first is int || first is long || first is short || first is double || first is decimal ? ABConvert.ToDouble(first) > 0 : first != DBNull.Value;
                    }
                    // No row at all leaves exists false, so the insert is kept.
                    return exists ? update.Trim() : insert.Trim();
                }
            }
        }

        private static DataSet TablesOleDb(string connection_string)
        {
            using (OleDbConnection con = new OleDbConnection(connection_string))
            {
                con.Open();
                // The OLE DB "Tables" schema also lists entries whose TABLE_TYPE is VIEW or SYSTEM
                // TABLE. Only rows of type "TABLE" are copied.
                DataTable schema = con.GetSchema("Tables");
                // The result is one table with one string column named table_name, so the caller
                // does not depend on the provider's column set.
                DataTable tables = new DataTable("Tables");
                tables.Columns.Add("table_name", typeof(string));
                foreach (DataRow dr in schema.Rows)
                {
                    if (ABConvert.ToString(dr["TABLE_TYPE"]) == "TABLE") tables.Rows.Add(ABConvert.ToString(dr["TABLE_NAME"]));
                }
                DataSet ds = new DataSet();
                ds.Tables.Add(tables);
                return ds;
            }
        }
    }
}
