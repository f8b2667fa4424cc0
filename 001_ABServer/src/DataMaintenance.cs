/*
 * Backs up, restores and deletes the rows of one company or one enterprise, which are spread over
 * an enterprise database (DatabaseType.Static) and a data database (DatabaseType.Online). Both
 * databases are reached either through MySQL or through OLE DB. DataUtility holds the open
 * connections: each public method opens it with Connect, runs its statements through GetDataset,
 * Execute or UpdateBinary, and disposes it at the end. Backups are text scripts of Delete and
 * Insert statements written by GetInsertQuery, with binary column values moved into .bnr files of
 * Update-and-Base64 line pairs. Restore and delete retry failing statements until a round makes no
 * progress. CreateSQLSchemaWithConstant also dumps table definitions, routines, views and the rows
 * of a fixed set of tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using System.IO;
using System.ServiceModel.Web;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Stateless static helpers. Every operation creates its own DataUtility, so no connection or
    /// table list is kept between calls.
    /// </summary>
    public static class DataMaintenance
    {
        /// <summary>
        /// Turns a value into text that can sit inside a single-quoted SQL literal. A null value
        /// becomes an empty string. Single quotes are always doubled. Backslashes are doubled only
        /// when for_sql is set, because MySQL reads a backslash in a literal as an escape. For
        /// example, O'Neil\x becomes O''Neil\\x for MySQL and O''Neil\x otherwise.
        /// </summary>
        private static string SqlString(string value, bool for_sql)
        {
            if (value == null)
                return "";

            value = value.Replace("'", "''");
            if (for_sql)
                value = value.Replace(@"\", @"\\");

            return value;
        }

        /// <summary>
        /// Returns two lists of table names that hold company rows: index 0 for the enterprise
        /// database and index 1 for the data database. Callers map index 0 to DatabaseType.Static
        /// and index 1 to DatabaseType.Online. The data list starts with a fixed run of master
        /// tables so they keep their place at the front. DeleteCompany walks each list backwards,
        /// so these tables are deleted last.
        /// </summary>
        private static List<List<string>> GetCompanyTables(DataUtility data_util, bool for_sql)
        {
            string query = string.Empty;
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<string> ent_company_table = new List<string>();
            List<string> data_company_table = new List<string>();

            // ent_company is seeded here and skipped in both discovery branches below, so it
            // appears only once in each list.
            ent_company_table.Add("ent_company");

            // The order of these seeds is kept. Discovered tables are only appended after them,
            // and the Contains checks below stop duplicates.
            data_company_table.Add("ent_company");
            data_company_table.Add("mst_location");
            data_company_table.Add("mst_warehouse");
            data_company_table.Add("mst_ledger");
            data_company_table.Add("mst_item_unit");
            data_company_table.Add("mst_item_group");
            data_company_table.Add("mst_item");
            data_company_table.Add("mst_tax_code");
            data_company_table.Add("mst_party");

            // The OLE DB side has no information_schema. Instead, each table is probed by
            // selecting its company_id column, and a failing select is taken to mean the column
            // does not exist.
            if (!for_sql)
            {
                DataSet mdbTables = data_util.GetMDBSchema(DatabaseType.Online);
                foreach (DataRow dr in mdbTables.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["TABLE_NAME"]);
                    // These tables never take part in per-company work in the data file: the ab_
                    // tables, configuration tables, ent_company and ent_user.
                    if (table_name.StartsWith("ab_") || table_name == "audit_remark_action" || table_name == "con_report_view" || table_name == "con_report_view_column" || table_name == "con_shortcut_keys" || table_name == "ent_company" || table_name == "ent_user" || table_name == "last_update" || table_name == "ntr_notification" || table_name == "Paste Errors")
                        continue;

                    // The probe's result rows are discarded; only a returned error matters.
                    query = "select company_id from " + table_name;
                    ABServiceRetObject rtObj = data_util.Execute(query, false, DatabaseType.Online);
                    if (rtObj.ReturnCode == APIReturnCode.Error)
                        continue;

                    if (data_company_table.Contains(table_name))
                        continue;

                    data_company_table.Add(table_name);
                }

                DataSet mdbEntTables = data_util.GetMDBSchema(DatabaseType.Static);
                foreach (DataRow dr in mdbEntTables.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["TABLE_NAME"]);
                    // In the enterprise file, licence, partner, user, password and enterprise
                    // tables are excluded, as well as the ab_ tables and ent_company.
                    if (table_name.StartsWith("ab_") || table_name == "api_key_data" || table_name == "ent_company" || table_name == "ent_enterprise" || table_name == "ent_partner_extension" || table_name == "ent_subscription_addon" || table_name == "ent_user" || table_name == "ent_user_password" || table_name == "lic_license_info" || table_name == "lic_machine_info" || table_name == "lic_order" || table_name == "tr_partner_lead" || table_name == "tr_partner_rating" || table_name == "tr_partner_transaction")
                        continue;

                    query = "select company_id from " + table_name;
                    ABServiceRetObject rtObj = data_util.Execute(query, false, DatabaseType.Static);
                    if (rtObj.ReturnCode == APIReturnCode.Error)
                        continue;

                    if (ent_company_table.Contains(table_name))
                        continue;

                    ent_company_table.Add(table_name);
                }
            }
            else
            {
                // On MySQL, tables are found through information_schema.columns: any base table in
                // the connected data schema or in the enterprise schema that has a company_id
                // column. The filter on t.table_type drops views, even though the join is written
                // as an outer join.
                query = @" select c.table_schema, c.table_name " +
                        @" from information_schema.columns c " +
                        @" left outer join information_schema.tables t on t.table_schema = c.table_schema and t.table_name = c.table_name " +
                        @" where c.table_schema in ('" + data_util.DataDBName + @"', 'enterprise')" +
                        @" and c.column_name = 'company_id'" +
                        @" and t.table_type = 'BASE TABLE'";

                DataSet dsTables = data_util.GetDataset(query, true, DatabaseType.Online);
                foreach (DataRow dr in dsTables.Tables[0].Rows)
                {
                    // Rows from the enterprise schema go to the enterprise list. Every other row
                    // belongs to the data schema named by DataDBName.
                    if (ABConvert.ToString(dr["table_schema"]) == "enterprise")
                    {
                        if (!ent_company_table.Contains(ABConvert.ToString(dr["table_name"])))
                            ent_company_table.Add(ABConvert.ToString(dr["table_name"]));

                        continue;
                    }

                    if (!data_company_table.Contains(ABConvert.ToString(dr["table_name"])))
                        data_company_table.Add(ABConvert.ToString(dr["table_name"]));
                }
            }

            // The index order of this pair is a contract. Backup and delete both use i == 0 for
            // Static and i == 1 for Online.
            List<List<string>> tables = new List<List<string>>();
            tables.Add(ent_company_table);
            tables.Add(data_company_table);
            return tables;
        }
        private static ABServiceRetObject RestoreCompanyScriptBinary(DataUtility data_util, string company_id, string[] script_lines, bool for_sql, DatabaseType db_type)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Success, "");
            string cur_query = string.Empty;
            string cur_query_val = string.Empty;
            Dictionary<string, string> dctScriptVal = new Dictionary<string, string>();

            foreach (string line in script_lines)
            {
                if (line.Contains("Update "))
                {
                    // A pending statement is stored only if data was collected after it. An Update
                    // line followed directly by another Update line is replaced without being run.
                    if (cur_query_val != "")
                    {
                        dctScriptVal.Add(cur_query, cur_query_val);
                        cur_query_val = "";
                    }
                    cur_query = line;
                }
                else
                {
                    cur_query_val += line;
                }
            }

            // Flushes the last statement, which no following Update line closes.
            if (cur_query_val != "")
            {
                dctScriptVal.Add(cur_query, cur_query_val);
            }

            // Each failing update is passed to AddInFail with its error message. The collected
            // table is returned as JSON, and an empty table means every update succeeded.
            DataTable failed_queries_parsed = new DataTable();            
            foreach (string crrQry in dctScriptVal.Keys)
            {
                // The backup writes the data as Base64; a script written before that holds it as
                // UTF-8 text and is read as such.
                byte[] data;
                try
                {
                    data = Convert.FromBase64String(dctScriptVal[crrQry]);
                }
                catch (FormatException)
                {
                    data = System.Text.Encoding.UTF8.GetBytes(dctScriptVal[crrQry]);
                }
                // UpdateBinary binds the bytes to the @0 placeholder, so the data never passes
                // through the statement text.
                ABServiceRetObject ret = data_util.UpdateBinary(crrQry, data, for_sql, db_type);
                if (ret.ReturnCode == APIReturnCode.Error)
                {
                    AbGeneralFunction.AddInFail(failed_queries_parsed, 0, crrQry, ret.Message);
                }
            }

            // The return code stays Success even when updates failed; callers detect failures
            // through the JSON table.
            retObject.JsonDataTable = ABConvert.DataTableToJSon (failed_queries_parsed);
            return retObject;
        }
        /// <summary>
        /// Runs one backup script against the target databases. The caller passes the script as
        /// lines, plus the company, enterprise and user the rows should belong to. Text scripts are
        /// split into Delete and Insert statements and executed in two retrying passes. Binary
        /// scripts are handed to RestoreCompanyScriptBinary. The result carries the statements that
        /// still failed as a JSON table.
        /// </summary>
        public static ABServiceRetObject RestoreCompanyScript(string enterprise_id, string company_id, string user_id, string EnterpriseConnectionString, string DataConnectionString, bool for_sql, string[] script_lines, DatabaseType db_type, bool binary_data)
        {
            using (DataUtility data_util = new DataUtility())
            {
            if (data_util.Connect(EnterpriseConnectionString, DataConnectionString, for_sql) == false)
                return new ABServiceRetObject(APIReturnCode.Error, @"Unable to connect to enterprise databse");

            // The source company id is read from the first line that contains "Where company_id =
            // ". For "Delete From mst_item Where company_id = 'abc';", the text is cut at the
            // marker, and the rest, "'abc';", has its semicolon and quotes removed, giving abc.
            string script_company_id = "";
            foreach (string script_line in script_lines)
            {
                if (string.IsNullOrWhiteSpace(script_line))
                    continue;

                if (script_line.Contains("Where company_id = "))
                {
                    script_company_id = script_line.Replace("Where company_id = ", "|").Split('|')[1].Replace(";", "").Replace("'", "");
                    break;
                }
            }

            // An enterprise-database script that belongs to a different company is skipped
            // entirely. It is reported as Success with no failure table.
            if (script_company_id != company_id && db_type == DatabaseType.Static)
                return new ABServiceRetObject(APIReturnCode.Success, "");

            // Binary scripts are dispatched before any ID remapping, so their Update statements
            // run with the IDs written in the file.
            if (binary_data)
                return RestoreCompanyScriptBinary(data_util, company_id, script_lines, for_sql, db_type);

            // When the script came from another company, ReplaceIDs rewrites the company,
            // enterprise, user and row IDs. It also drops the lines that would touch ent_company
            // and ent_user_company_mapping.
            if (script_company_id != company_id)
                script_lines = ReplaceIDs(data_util, script_lines, script_company_id, company_id, enterprise_id, user_id, for_sql);

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Success, "");
            DataTable failed_queries_parsed = new DataTable();

            int len = script_lines.Length;

            List<string> lstDeleteQuery = new List<string>();
            List<string> lstInsertQuery = new List<string>();
            // Rebuilds whole statements from lines. Lines are appended, with no separator, until
            // the text ends with a semicolon. Empty lines, such as the blanks that ReplaceIDs
            // leaves, are absorbed into the next statement. A trailing fragment with no semicolon
            // is still kept once the end of the array is reached.
            for (int i = 0; i < len; i++)
            {
                string l = script_lines[i];
                while (!l.EndsWith(";"))
                {
                    i++;
                    if (i >= len)
                        break;

                    l += script_lines[i];
                }

                if (string.IsNullOrWhiteSpace(l))
                    continue;

                // Deletes are collected apart from everything else so that all of them run before
                // any Insert.
                if (l.StartsWith("Delete"))
                    lstDeleteQuery.Add(l);
                else
                    lstInsertQuery.Add(l);
            }
                                    
            // Pass 1 runs the deletes and pass 2 runs the inserts. Within a pass, failed
            // statements are retried in rounds, so a statement blocked by another row can succeed
            // once that row has been handled. For example, 5 inserts with 2 failing leads to a
            // second round of 2. If 1 still fails, a third round runs with that 1. If it fails
            // again, the count does not shrink, so it is recorded and the pass ends.
            for (int pass = 1; pass <= 2; pass++)
            {
                List<string> lstQuery = (pass == 1 ? lstDeleteQuery : lstInsertQuery);
                while (true)
                {
                    List<string> lstNext = new List<string>();

                    foreach (string query in lstQuery)
                    {
                        ABServiceRetObject ret = data_util.Execute(query, for_sql, db_type);
                        if (ret.ReturnCode == APIReturnCode.Error)
                        {
                            lstNext.Add(query);
                        }
                    }

                    if (lstNext.Count == 0)
                        break;

                    if (lstNext.Count == lstQuery.Count)
                    {
                        foreach (string query in lstNext)
                        {
                            // Statements that never succeed are recorded with an empty message,
                            // because the error from the last attempt is not kept.
                            AbGeneralFunction.AddInFail(failed_queries_parsed, 0, query, "");
                        }
                        break;
                    }

                    lstQuery = lstNext;
                }
            }

            retObject.JsonDataTable = ABConvert.DataTableToJSon(failed_queries_parsed);            
            return retObject;
            }
        }
        /// <summary>
        /// Produces a copy of the script in which every ID is swapped. The script's company id
        /// becomes the target company, the source enterprise becomes the target enterprise, every
        /// user mapped to the source company becomes the target user, and every other GUID-shaped
        /// quoted token gets a fresh GUID. Because one dictionary serves the whole script, an ID
        /// that appears in several statements gets the same replacement everywhere, so rows that
        /// reference each other stay linked.
        /// </summary>
        private static string[] ReplaceIDs(DataUtility data_util, string[] script_lines, string company_id_in_script, string company_id, string enterprise_id, string user_id, bool for_sql)
        {
            Dictionary<string, string> dct = new Dictionary<string, string>();
            dct.Add(company_id_in_script, company_id);

            // Looks up the users and enterprise linked to the source company in the enterprise
            // database. These IDs are mapped to the caller's own IDs instead of receiving random
            // ones.
            DataSet ds = data_util.GetDataset("select enterprise_id, user_id from ent_user_company_mapping where company_id = '" + SqlString(company_id_in_script, for_sql) + "'", for_sql, DatabaseType.Static);
            if (!AbValidateData.IsNotValidDataSet(ds))
                dct.Add(ABConvert.ToString(ds.Tables[0].Rows[0]["enterprise_id"]), enterprise_id);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dct.Add(ABConvert.ToString(dr["user_id"]), user_id);
            }

            StringBuilder sb = new StringBuilder();
            foreach (string l in script_lines)
            {
                if (string.IsNullOrWhiteSpace(l))
                    continue;

                // Rows of ent_company and ent_user_company_mapping are not copied across
                // companies, so the target company's own records stay as they are.
                if (l.StartsWith("Insert Into ent_company"))
                    continue;

                if (l.StartsWith("Delete From ent_company"))
                    continue;

                if (l.StartsWith("Delete From ent_user_company_mapping"))
                    continue;

                if (l.StartsWith("Insert Into ent_user_company_mapping"))
                    continue;

                sb.Append(l + Environment.NewLine);

                // Splitting on single quotes exposes each quoted literal as a piece. A piece is
                // treated as an ID only when it is 36 characters long with exactly four hyphens,
                // the 8-4-4-4-12 GUID layout. Pieces already in the dictionary keep their first
                // mapping.
                string[] uuids = l.Split('\'');
                foreach (string id in uuids)
                {
                    if (id.Length != 36)
                        continue;

                    if (id.Split('-').Length - 1 != 4)
                        continue;

                    if (dct.ContainsKey(id))
                        continue;

                    dct.Add(id, Guid.NewGuid().ToString());
                }
            }

            // Replacement is plain text over the whole script, one key at a time. Any occurrence
            // of an old ID, in any statement, takes the new value.
            string log = sb.ToString();
            int iReplaced = 0;
            foreach (string key in dct.Keys)
            {
                log = log.Replace(key, dct[key]);
                iReplaced++;
            }

            // The text is split on each newline character separately. With a CR LF newline, this
            // leaves an empty element between lines, which the statement-joining loop in
            // RestoreCompanyScript absorbs.
            script_lines = log.Split(Environment.NewLine.ToArray());
            return script_lines;
        }
        /// <summary>
        /// Writes a backup of one company. Rows are read from the source type given by FromSQL, and
        /// the statements are formatted for the target type given by ForSQL. The output goes to a
        /// folder named from the company code and the key, under the backup directory: one text
        /// script for the enterprise database, one for the data database, and a .bnr file beside
        /// either when binary columns were found. The result lists every file path written.
        /// </summary>
        public static ABServiceRetObject GetCompanyBackupScript(string company_id, string EnterpriseConnectionString, string DataConnectionString, bool FromSQL, bool ForSQL, string key)
        {
            using (DataUtility data_util = new DataUtility())
            {
            if (data_util.Connect(EnterpriseConnectionString, DataConnectionString, FromSQL) == false)
                return new ABServiceRetObject(APIReturnCode.Error, @"Unable to connect to enterprise databse");

            // The company must exist in ent_company of the data database, because its code names
            // the backup folder.
            DataSet ds = data_util.GetDataset("select enterprise_id, company_name, code from ent_company where id = '" + SqlString(company_id, FromSQL) + "'", FromSQL, DatabaseType.Online);
            if (AbValidateData.IsNotValidDataSet(ds) == true)
                return new ABServiceRetObject(APIReturnCode.Error, @"Invalid Company ID");

            DataRow dr = ds.Tables[0].Rows[0];
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string folder_name = ABConvert.ToString(dr["code"]) + "_" + key;
            string directory = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Backup) + @"\" + folder_name;
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception ex)
                {
                    return new ABServiceRetObject (APIReturnCode.Error,"Unable to create directory "+directory);
                }
            }

            // Both file names are fixed inside the folder. The text scripts are written with
            // AppendAllText, so a repeated backup under the same key adds to the existing files.
            string enterprise_file = directory + @"\Enterprise_Enterprise.txt";
            string data_file = directory + @"\Enterprise_Data.txt";

            List<List<string>> tables = GetCompanyTables(data_util, FromSQL);
            // Access date literals are enclosed in # and MySQL ones in single quotes. This value
            // also tells GetInsertQuery which date format and escaping to use.
            string date_quote = ForSQL ? "'" : "#";

            List<string> lstDestinationFile = new List<string>();

            for (int i = 0; i <= 1; i++)
            {
                List<string> tbls = tables[i];
                string destination_file = (i == 0 ? enterprise_file : data_file);

                List<BinaryDataInfo> lstBinaryData = new List<BinaryDataInfo>();
                lstDestinationFile.Add(destination_file);

                foreach (string table in tbls)
                {
                    string company_id_col = "company_id";
                    // ent_company holds the company itself, so it is matched on its id column
                    // rather than company_id.
                    if (table == "ent_company")
                        company_id_col = "id";

                    string delete_query = "";
                    StringBuilder insert_query = new StringBuilder();
                    string query = "Select * from " + table + " Where " + company_id_col + " = '" + SqlString(company_id, FromSQL) + "';";
                    // The rows are read with the source flag. Escaping in the written statements
                    // uses ForSQL, because those statements are meant for the target.
                    DataSet dt = data_util.GetDataset(query, FromSQL, (i == 0 ? DatabaseType.Static : DatabaseType.Online));
                    if (!AbValidateData.IsNotValidDataSet(dt))
                    {
                        // A Delete is written only for tables that returned rows. For the others,
                        // only blank lines are appended.
                        delete_query = @"Delete From " + table + " Where " + company_id_col + " = '" + SqlString(company_id, ForSQL) + "';" + Environment.NewLine + delete_query;

                        for (int j = 0, lenJ = dt.Tables[0].Rows.Count; j < lenJ; j++)
                        {
                            DataRow row = dt.Tables[0].Rows[j];
                            insert_query.Append(GetInsertQuery(row, dt.Tables[0].Columns, date_quote, table, lstBinaryData) + @";" + Environment.NewLine);
                        }
                    }

                    // Each table's Delete is followed by its Inserts. This is the layout
                    // RestoreCompanyScript expects when it separates statements by the text they
                    // start with.
                    File.AppendAllText(destination_file, delete_query);
                    File.AppendAllText(destination_file, Environment.NewLine + insert_query .ToString()+ Environment.NewLine + Environment.NewLine);
                }

                // Binary values are written to a file that has the same name with .bnr in place of
                // .txt. It is truncated first and then filled with pairs of lines: the Update
                // statement, then its Base64 data.
                if (lstBinaryData.Count > 0)
                {
                    destination_file = destination_file.Replace(".txt", ".bnr");
                    lstDestinationFile.Add(destination_file);

                    File.WriteAllText(destination_file, "");
                    foreach (BinaryDataInfo bin in lstBinaryData)
                    {
                        File.AppendAllText(destination_file, bin.Query + Environment.NewLine);
                        File.AppendAllText(destination_file, bin.Data + Environment.NewLine);
                    }
                }
            }

            retObj.JsonDataTable = ABConvert.ClassToJson (lstDestinationFile);
            retObj.ReturnCode = APIReturnCode.Success;
            retObj.Message = "Backup is complete in directory: " + folder_name;
            return retObj;
            }
        }
        /// <summary>
        /// Writes the enterprise-wide tables for one enterprise into two files in the backup
        /// directory, named with the enterprise id and the key. Each entry in the fixed table list
        /// is prefixed with &lt;enterprise&gt; or &lt;data&gt;, which picks both the database to
        /// read from and the file to write to. Unlike the company backup, the result carries no
        /// list of file paths.
        /// </summary>
        public static ABServiceRetObject GetEnterpriseBackupScript(string enterprise_id, string EnterpriseConnectionString, string DataConnectionString, bool FromSQL, bool ForSQL, string key)
        {
            using (DataUtility data_util = new DataUtility())
            {
            if (data_util.Connect(EnterpriseConnectionString, DataConnectionString, FromSQL) == false)
                return new ABServiceRetObject(APIReturnCode.Error, @"Unable to connect to enterprise databse");

            List<string> tables = new List<string>() { "<enterprise>.ent_enterprise", "<enterprise>.ent_user", "<enterprise>.ent_user_password",
                             "<data>.ab_print_format", "<data>.con_report_view", "<data>.con_report_view_column", "<data>.con_shortcut_keys",
                             "<data>.ent_user", "<data>.ntr_notification"};
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string directory = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Backup);

            string enterprise_file = directory + @"\Enterprise_Enterprise_" + enterprise_id + "_" + key + ".txt";
            string data_file = directory + @"\Enterprise_Data_" + enterprise_id + "_" + key + ".txt";

            string date_quote = ForSQL ? "'" : "#";

            List<string> lstDestinationFile = new List<string>();

            // This list holds the two prefixes, not file paths. Each one selects its own target
            // file inside the loop.
            lstDestinationFile.Add("<enterprise>");
            lstDestinationFile.Add("<data>");
            foreach (string dest in lstDestinationFile)
            {
                string destination_file = (dest == "<enterprise>" ? enterprise_file : data_file);

                List<BinaryDataInfo> lstBinaryData = new List<BinaryDataInfo>();
                string delete_query = string.Empty;
                string insert_query = string.Empty;
                foreach (string tableName in tables)
                {
                    if (!tableName.StartsWith(dest))
                        continue;

                    string table = tableName.Split('.')[1];

                    string enterprise_id_col = "enterprise_id";
                    // ent_enterprise is matched on its own id. It gets Insert statements but never
                    // a Delete.
                    if (table == "ent_enterprise")
                        enterprise_id_col = "id";

                    string where_cluase = " Where " + enterprise_id_col + " = '" + SqlString(enterprise_id, FromSQL) + "'";
                    string query = "Select * from " + table + where_cluase;

                    DataSet ds = data_util.GetDataset(query, FromSQL, (dest == "<enterprise>" ? DatabaseType.Static : DatabaseType.Online));
                    if (AbValidateData.IsNotValidDataSet(ds))
                        continue;

                    if(table != "ent_enterprise")
                        delete_query = @"Delete From " + table + where_cluase + ";" + Environment.NewLine + delete_query;

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        insert_query += GetInsertQuery(dr, ds.Tables[0].Columns, date_quote, table, lstBinaryData) + @";" + Environment.NewLine;
                    }
                }

                // All Deletes for this file are written first, then all Inserts, in a single
                // append.
                File.AppendAllText(destination_file, delete_query + Environment.NewLine + Environment.NewLine + insert_query);
                if (lstBinaryData.Count > 0)
                {
                    destination_file = destination_file.Replace(".txt", ".bnr");
                    File.WriteAllText(destination_file, "");
                    foreach (BinaryDataInfo bin in lstBinaryData)
                    {
                        File.AppendAllText(destination_file, bin.Query + Environment.NewLine);
                        File.AppendAllText(destination_file, bin.Data + Environment.NewLine);
                    }
                }
            }

            retObj.ReturnCode = APIReturnCode.Success;
            retObj.Message = "";
            return retObj;
            }
        }

        /// <summary>
        /// Removes every row of one company from both databases, then logs the deletion. All Delete
        /// statements are built first: the enterprise tables, then the data tables, each list
        /// walked backwards, so the seeded master tables and ent_company come last. The statements
        /// are then retried in rounds while each round clears at least one of them. The method
        /// reports Success even when some Deletes never succeed.
        /// </summary>
        internal static ABServiceRetObject DeleteCompany(string company_id, string user_id, string EnterpriseConnectionString, string DataConnectionString, bool ForSQL)
        {
            using (DataUtility data_util = new DataUtility())
            {
            if (data_util.Connect(EnterpriseConnectionString, DataConnectionString, ForSQL) == false)
                return new ABServiceRetObject(APIReturnCode.Error, @"Unable to connect to enterprise databse");

            // The company's code, name and enterprise are read before anything is deleted, because
            // they are needed for the log row written at the end.
            DataSet ds = data_util.GetDataset("select enterprise_id, company_name, code from ent_company where id = '" + SqlString(company_id, ForSQL) + "'", ForSQL, DatabaseType.Online);
            if (AbValidateData.IsNotValidDataSet(ds) == true)
                return new ABServiceRetObject(APIReturnCode.Error, @"Invalid Company ID");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<QueryInfo> lstUnprocessedQuery = new List<QueryInfo>();

            List<List<string>> tables = GetCompanyTables(data_util, ForSQL);
            for (int i = 0; i <= 1; i++)
            {
                List<string> tbls = tables[i];
                DatabaseType db_type = (i == 0 ? DatabaseType.Static : DatabaseType.Online);
                for (int j = tbls.Count - 1; j >= 0; j--)
                {
                    string table = tbls[j];
                    string company_id_col = "company_id";
                    if (table == "ent_company")
                        company_id_col = "id";

                    lstUnprocessedQuery.Add(new QueryInfo(db_type, "Delete From " + table + " Where " + company_id_col + " = '" + SqlString(company_id, ForSQL) + "'"));
                }
            }

            // Each round runs every remaining statement and keeps only the ones that failed. The
            // loop stops when none are left, or when a round fails on all of them. Statements that
            // fail in that last round are dropped without being reported.
            while (lstUnprocessedQuery.Count > 0)
            {
                List<QueryInfo> lstUnprocessedQuery_new = new List<QueryInfo>();
                foreach (QueryInfo qry in lstUnprocessedQuery)
                { 
                    if(data_util.Execute(qry.query, ForSQL, qry.db_type).ReturnCode == APIReturnCode.Error)
                        lstUnprocessedQuery_new.Add(new QueryInfo(qry.db_type, qry.query));
                }

                if (lstUnprocessedQuery_new.Count == lstUnprocessedQuery.Count)
                    break;

                lstUnprocessedQuery = lstUnprocessedQuery_new;
            }

            DataRow dr = ds.Tables[0].Rows[0];
            // The log row records the deleted company's id, code, name, enterprise and the acting
            // user. It is written to the enterprise database and stamped with the server's now().
            string query = @" INSERT INTO log_delete_company(id,updated_at,delete_enterprise_id,delete_company_id,delete_company_code,delete_company_name,user_id) " +
                           @" VALUES('" + Guid.NewGuid() + "',now(),'" + SqlString(ABConvert.ToString(dr["enterprise_id"]), ForSQL) + "','" + SqlString(company_id, ForSQL) + "','" + SqlString(ABConvert.ToString(dr["code"]), ForSQL) + "','" + SqlString(ABConvert.ToString(dr["company_name"]), ForSQL) + "','" + SqlString(user_id, ForSQL) + "') ";

            // The result of this insert is not checked, so a failed log entry does not change the
            // returned Success.
            data_util.Execute(query, ForSQL, DatabaseType.Static);
            return new ABServiceRetObject(APIReturnCode.Success, "");
            }
        }

        /// <summary>
        /// Tables whose rows, and not just their definitions, go into the constant dump. Names
        /// carry the demo. schema prefix because CreateSQLSchemaWithConstant compares them against
        /// "schema.table".
        /// </summary>
        private static List<string> GetConstantTables()
        {
            string db_prefix = @"demo.";
            return new List<string>() { db_prefix + "ab_accounts", db_prefix + "ab_accounts_communication", db_prefix + "ab_accounts_remark", db_prefix + "ab_accounts_task", db_prefix + "ab_accounts_task_action", db_prefix + "ab_months", db_prefix + "ab_tables", db_prefix + "ab_telecaller_data", db_prefix + "audit_remark", db_prefix + "audit_remark_action", db_prefix + "crm_user", db_prefix + "con_report_view", db_prefix + "con_report_view_column" };
        }
        /// <summary>
        /// Builds a MySQL CREATE TABLE statement from information_schema rows. Columns come in the
        /// order given. Index rows are grouped by INDEX_NAME into primary, unique (NON_UNIQUE = 0)
        /// and other keys. Foreign-key rows are grouped by CONSTRAINT_NAME. Every part ends with a
        /// comma, and the final one is cut off. For a table t with id char(36) NOT NULL, name
        /// varchar(50) NULL and a primary key on id, the output is "Create Table IF NOT EXISTS
        /// t(`id` char(36) NOT NULL ,`name` varchar(50) NULL , PRIMARY KEY (id)) ENGINE=InnoDB
        /// DEFAULT CHARSET=utf8;".
        /// </summary>
        private static string GetCreateTableScript(string table_name, DataRow[] drArrayColumns, DataRow[] drArrayKey, DataRow[] drArrayConst)
        {
            string CreateScript = "Create Table IF NOT EXISTS " + table_name + "(";
            foreach (DataRow dr in drArrayColumns)
            {
                CreateScript = CreateScript + "`" + ABConvert.ToString(dr["COLUMN_NAME"]) + "` " + ABConvert.ToString(dr["COLUMN_TYPE"]) + (ABConvert.ToString(dr["IS_NULLABLE"]) == "NO" ? " NOT NULL " : " NULL ") + ",";
            }

            if (drArrayKey != null && drArrayKey.Length > 0)
            {
                Dictionary<string, List<string>> dctPrimary = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> dctUnique = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> dctOthers = new Dictionary<string, List<string>>();

                foreach (DataRow dr in drArrayKey)
                {
                    string ind_name = ABConvert.ToString(dr["INDEX_NAME"]);
                    // MySQL always names the primary key index PRIMARY. Any other index name goes
                    // to the unique or the plain group, depending on NON_UNIQUE.
                    if (ind_name == "PRIMARY")
                    {
                        if (!dctPrimary.ContainsKey(ind_name))
                            dctPrimary.Add(ind_name, new List<string>());

                        dctPrimary[ind_name].Add(ABConvert.ToString(dr["COLUMN_NAME"]));
                        continue;
                    }

                    if (ABConvert.ToInt32(dr["NON_UNIQUE"]) == 0)
                    {
                        if (!dctUnique.ContainsKey(ind_name))
                            dctUnique.Add(ind_name, new List<string>());

                        dctUnique[ind_name].Add(ABConvert.ToString(dr["COLUMN_NAME"]));
                        continue;
                    }

                    if (!dctOthers.ContainsKey(ind_name))
                        dctOthers.Add(ind_name, new List<string>());

                    dctOthers[ind_name].Add(ABConvert.ToString(dr["COLUMN_NAME"]));
                }

                foreach (string key in dctPrimary.Keys)
                {
                    CreateScript += " PRIMARY KEY (";
                    foreach (string index in dctPrimary[key])
                    {
                        // Key columns are listed in the order their rows arrive and are not
                        // wrapped in backquotes.
                        CreateScript = CreateScript + index + ",";
                    }
                    CreateScript = CreateScript.Remove(CreateScript.Length - 1);
                    CreateScript += "),";
                }

                foreach (string key in dctUnique.Keys)
                {
                    CreateScript = CreateScript + " UNIQUE KEY `" + key + "` (";
                    foreach (string index in dctUnique[key])
                    {
                        CreateScript = CreateScript + index + ",";
                    }
                    CreateScript = CreateScript.Remove(CreateScript.Length - 1);
                    CreateScript += "),";
                }


                foreach (string key in dctOthers.Keys)
                {
                    CreateScript = CreateScript + " KEY `" + key + "` (";
                    foreach (string index in dctOthers[key])
                    {
                        CreateScript = CreateScript + index + ",";
                    }
                    CreateScript = CreateScript.Remove(CreateScript.Length - 1);
                    CreateScript += "),";
                }
                                
            }


            if (drArrayConst != null && drArrayConst.Length > 0)
            {
                Dictionary<string, List<string>> dctConst = new Dictionary<string, List<string>>();

                foreach (DataRow dr in drArrayConst)
                {
                    string cons_name = ABConvert.ToString(dr["CONSTRAINT_NAME"]);
                    if (!dctConst.ContainsKey(cons_name))
                        dctConst.Add(cons_name, new List<string>());

                    // Each part of a foreign key is packed as "column|referenced table|referenced
                    // column" so that it can be split again below.
                    dctConst[cons_name].Add(ABConvert.ToString (dr["COLUMN_NAME"]) + "|" + ABConvert.ToString(dr["REFERENCED_TABLE_NAME"]) + "|" + ABConvert.ToString(dr["REFERENCED_COLUMN_NAME"]));
                }

                foreach (string key in dctConst.Keys)
                {
                    CreateScript = CreateScript + " CONSTRAINT `" + key + "` FOREIGN KEY (";

                    string ref_table_name = string.Empty;
                    foreach (string grp in dctConst[key])
                    {
                        CreateScript = CreateScript + grp.Split ('|') [0]+ ",";
                        // All parts of one constraint point at the same table, so the table name
                        // kept from the last part stands for the whole constraint.
                        ref_table_name = grp.Split('|')[1];
                    }
                    CreateScript = CreateScript.Remove(CreateScript.Length - 1);
                    CreateScript += ")";

                    CreateScript = CreateScript + " REFERENCES " + ref_table_name + " (";

                    foreach (string grp in dctConst[key])
                    {
                        CreateScript = CreateScript + grp.Split('|')[2] + ",";
                    }
                    CreateScript = CreateScript.Remove(CreateScript.Length - 1);
                    CreateScript += "),";
                }
            }

            // Removes the trailing comma left by the last column, key or constraint before the
            // table options are appended.
            CreateScript = CreateScript.Remove(CreateScript.Length - 1);
            CreateScript += ") ENGINE=InnoDB DEFAULT CHARSET=utf8;";

            return CreateScript;
        }

        /// <summary>
        /// Connects as MySQL to the maintenance server, using the enterprise and demo schemas, and
        /// writes six text files to the backup directory: for each schema, a Main file, a Routine
        /// file and a View file. The Main files hold a CREATE TABLE statement for each table, plus
        /// Delete and Insert statements for the tables in GetConstantTables. Binary column values
        /// go to .bnr files beside them. The Routine and View files rebuild stored routines and
        /// views. The result lists only the two Main file paths.
        /// </summary>
        public static ABServiceRetObject CreateSQLSchemaWithConstant()
        {
            DataUtility data_util = new DataUtility();

            string DBServerForSqlConnection = ServiceBaseURL.MaintenanceDBServer;
            string DBServerPortForSqlConnection = "3306";
            string sql_userid = "<db_user>";
            string sql_pwd = "<db_password>";

            string sql_ent_connection_string = @"SERVER=" + DBServerForSqlConnection + ";PORT=" + DBServerPortForSqlConnection + ";DATABASE=enterprise;UID=" + sql_userid + ";PASSWORD=" + sql_pwd + ";Convert Zero Datetime = True;Allow User Variables=True;";
            string sql_data_connection_string = @"SERVER=" + DBServerForSqlConnection + ";PORT=" + DBServerPortForSqlConnection + ";DATABASE=demo;UID=" + sql_userid + ";PASSWORD=" + sql_pwd + ";Convert Zero Datetime = True;Allow User Variables=True;";
            if (data_util.Connect(sql_ent_connection_string, sql_data_connection_string, true) == false)
                return new ABServiceRetObject(APIReturnCode.Error, @"Unable to connect to enterprise databse");

            // One row per column of every non-view table in both schemas. The CASE ranks the
            // listed master tables ahead of all others, and ORDINAL_POSITION keeps each table's
            // columns in definition order.
            DataSet schemaDs = data_util.GetDataset("select c.*" +
                 @" from information_schema.columns c" +
                 @" left outer join information_schema.tables t on concat(t.table_schema, '.', t.table_name) = concat(c.table_schema, '.', c.table_name) " +
                 @" where c.table_schema in ('demo', 'enterprise')" +
                 @" and t.table_type <> 'VIEW' " +
                 @" Order By c.table_schema, (case c.table_name " +
                 @" when 'ent_company' then 1" +
                 @" when 'mst_location' then 2" +
                 @" when 'mst_warehouse' then 3" +
                 @" when 'mst_ledger' then 4" +
                 @" when 'mst_item_unit' then 5" +
                 @" when 'mst_item_group' then 6" +
                 @" when 'mst_item' then 7" +
                 @" when 'mst_tax_code' then 8" +
                 @" when 'mst_party' then 9" +
                 @" else 100 end), c.ORDINAL_POSITION; ", true, DatabaseType.Static);

            List<string> constantTables = GetConstantTables();
            List<string> processedTableSchema = new List<string>();
            string createTableScript = string.Empty;

            string prefix = "_" + DateTime.Now.Year + DateTime.Now.Month.ToString("D2") + DateTime.Now.Day.ToString("D2") + DateTime.Now.Hour.ToString("D2") + DateTime.Now.Minute.ToString("D2") + DateTime.Now.Second.ToString("D2") + DateTime.Now.Millisecond.ToString("D3");
            prefix = "";

            string dir = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Backup);

            string entMainFile = dir + @"\Constant_Enterprise_Main" + prefix + @".txt";
            string dataMainFile = dir + @"\Constant_Data_Main" + prefix + @".txt";

            string entRoutineFile = dir + @"\Constant_Enterprise_Routine" + prefix + @".txt";
            string dataRoutineFile = dir + @"\Constant_Data_Routine" + prefix + @".txt";

            string entViewFile = dir + @"\Constant_Enterprise_View" + prefix + @".txt";
            string dataViewFile = dir + @"\Constant_Data_View" + prefix + @".txt";

            List<string> schemaList = new List<string>() { "enterprise", "demo" };
            DataRow[] drTableCol = null;


            // Index and foreign-key rows are fetched once for both schemas and filtered per table
            // in memory. The key query keeps only rows with a referenced column, so only
            // foreign-key parts remain.
            DataSet indexDs = data_util.GetDataset("select * from information_schema.statistics where table_schema in ('demo', 'enterprise')", true, DatabaseType.Static);
            DataSet constDs = data_util.GetDataset("select * from information_schema.key_column_usage where constraint_schema in ('demo', 'enterprise') and referenced_column_name is not null ", true, DatabaseType.Static);

            foreach (string schema in schemaList)
            {
                drTableCol = schemaDs.Tables[0].Select("table_schema = '" + schema + "'");
                if (drTableCol == null || drTableCol.Length <= 0)
                    continue;

                string destFile = (schema == "enterprise" ? entMainFile : dataMainFile);

                List<BinaryDataInfo> lstBin = new List<BinaryDataInfo>();
                foreach (DataRow dr in drTableCol)
                {
                    string table_name = ABConvert.ToString(dr["table_name"]);
                    string table_with_schema = schema + "." + table_name;
                    // schemaDs has one row per column. The first column row of a table triggers
                    // its processing, and the later ones are skipped through this list.
                    if (processedTableSchema.Contains(table_with_schema))
                        continue;

                    processedTableSchema.Add(table_with_schema);

                    DataRow[] drDefinationColumn = schemaDs.Tables[0].Select("table_schema = '" + schema + "' And table_name = '" + table_name + "'");

                    DataRow[] drConst = null;
                    if (!AbValidateData.IsNotValidDataSet(constDs))
                    {
                        drConst = constDs.Tables[0].Select("table_schema = '" + schema + "' And table_name = '" + table_name + "'");
                    }

                    DataRow[] drTableIndex = null;
                    if (!AbValidateData.IsNotValidDataSet(indexDs))
                    {
                        drTableIndex = indexDs.Tables[0].Select("table_schema = '" + schema + "' And table_name = '" + table_name + "'");
                    }


                    createTableScript = @"------------------------------------ " + table_with_schema + " ------------------------------------" + Environment.NewLine;
                    createTableScript = createTableScript + GetCreateTableScript(table_name, drDefinationColumn, drTableIndex, drConst) + Environment.NewLine;

                    // Tables outside the constant list get only their definition.
                    if (!constantTables.Contains(table_with_schema))
                    {
                        createTableScript = createTableScript + Environment.NewLine + Environment.NewLine;
                        File.AppendAllText(destFile, createTableScript);
                        continue;
                    }

                    string where_cluase = "";
                    // For these tables, only rows with no enterprise_id are dumped. The same Where
                    // clause goes on the Delete, so a restore replaces only those rows.
                    if (table_name == "ab_print_format" || table_name == "con_report_view" || table_name == "con_report_view_column")
                    {
                        where_cluase += " Where enterprise_id is null";
                    }

                    string query = "Select * from " + table_name + where_cluase;
                    DataSet ds = data_util.GetDataset(query, true, schema == "enterprise" ? DatabaseType.Static : DatabaseType.Online);
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        createTableScript = createTableScript + @"Delete From " + table_name + where_cluase + ";" + Environment.NewLine;
                        for (int i = 0, len = ds.Tables[0].Rows.Count; i < len; i++)
                        {
                            DataRow dr2 = ds.Tables[0].Rows[i];
                            // The single quote is passed as the date quote, which selects MySQL
                            // date formats and backslash escaping in GetInsertQuery.
                            createTableScript = createTableScript + GetInsertQuery(dr2, ds.Tables[0].Columns, @"'", table_name, lstBin) + @";" + Environment.NewLine;
                        }
                    }

                    createTableScript = createTableScript + Environment.NewLine + Environment.NewLine;
                    File.AppendAllText(destFile, createTableScript);
                }

                // Binary values from every constant table in this schema share one .bnr file
                // beside the Main file.
                if (lstBin.Count > 0)
                {
                    destFile = destFile.Replace(".txt", ".bnr");
                    File.WriteAllText(destFile, "");
                    foreach (BinaryDataInfo bin in lstBin)
                    {
                        File.AppendAllText(destFile, bin.Query + Environment.NewLine);
                        File.AppendAllText(destFile, bin.Data + Environment.NewLine);
                    }
                }
            }

            // Routines are ordered with the enterprise schema first and, within each schema,
            // ExecuteQuery first.
            DataSet spds = data_util.GetDataset("select routine_name, routine_schema, routine_type, routine_definition from information_schema.routines " +
                                                @" where routine_schema in ('demo', 'enterprise') " +
                                                @" order by (case when routine_schema = 'enterprise' then 0 else 1 end), (case when routine_name = 'ExecuteQuery' then 0 else 1 end) ", true, DatabaseType.Static);
            DataSet paramDs = data_util.GetDataset(@"select specific_schema, specific_name, ordinal_position, parameter_name, routine_type, dtd_identifier from information_schema.PARAMETERS where specific_schema in ('demo', 'enterprise');", true, DatabaseType.Static);
            if (!AbValidateData.IsNotValidDataSet(spds))
            {
                foreach (string schema in schemaList)
                {
                    drTableCol = spds.Tables[0].Select("routine_schema = '" + schema + "'");
                    if (drTableCol == null || drTableCol.Length <= 0)
                        continue;

                    string destFile = (schema == "enterprise" ? entRoutineFile : dataRoutineFile);
                    foreach (DataRow dr in drTableCol)
                    {
                        string pramString = "";
                        string returnparamString = "";

                        // Parameters are matched by schema, routine type and name, and sorted by
                        // ordinal_position so they come out in declaration order.
                        DataRow[] drparam = paramDs.Tables[0].Select(@"specific_schema = '" + ABConvert.ToString(dr["routine_schema"]) + "' " +
                                                                        @" And routine_type = '" + ABConvert.ToString(dr["routine_type"]) + "' " +
                                                                        @" And specific_name = '" + ABConvert.ToString(dr["routine_name"]) + "'", "ordinal_position");
                        if (drparam != null && drparam.Length > 0)
                        {
                            foreach (DataRow dr2 in drparam)
                            {
                                // A parameter row with no name holds a function's return type. In
                                // information_schema.PARAMETERS, that row is the one at ordinal
                                // position 0.
                                if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr2["parameter_name"])))
                                {
                                    pramString = pramString + ABConvert.ToString (dr2["parameter_name"]) + " " + ABConvert.ToString(dr2["dtd_identifier"]) + ",";
                                }
                                else if(ABConvert.ToString (dr["routine_type"])=="FUNCTION")
                                {
                                    returnparamString = " RETURNS " + ABConvert.ToString(dr2["dtd_identifier"]);
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(pramString))
                        {
                            pramString = pramString.Remove(pramString.Length - 1);
                        }

                        // Rebuilds the header from the catalog. For a function f(a int) returning
                        // int, the line reads "CREATE DEFINER=`root`@`%` FUNCTION f(a int) RETURNS
                        // int", followed by the stored body and a semicolon.
                        createTableScript = "CREATE DEFINER=`root`@`%` " + ABConvert.ToString(dr["routine_type"]) + " " + ABConvert.ToString(dr["routine_name"]) + "(" + pramString + ")" + returnparamString + Environment.NewLine;
                        createTableScript = createTableScript + ABConvert.ToString(dr["routine_definition"]) + ";" + Environment.NewLine;
                        // Routine bodies can contain semicolons of their own, so each routine ends
                        // with a separate marker line.
                        createTableScript = createTableScript + "<<Routine End>>" + Environment.NewLine;

                        File.AppendAllText(destFile, createTableScript);
                    }
                }
            }

            DataSet viewDs = data_util.GetDataset("select table_schema, table_name, view_definition from information_schema.VIEWS where table_schema in ('demo', 'enterprise'); ", true, DatabaseType.Static);
            if (!AbValidateData.IsNotValidDataSet(viewDs))
            {
                
                foreach (string schema in schemaList)
                {
                    drTableCol = viewDs.Tables[0].Select("table_schema = '" + schema + "'");
                    if (drTableCol == null || drTableCol.Length <= 0)
                        continue;

                    string destFile = (schema == "enterprise" ? entViewFile : dataViewFile);
                    createTableScript = string.Empty;
                    foreach (DataRow dr in drTableCol)
                    {
                        createTableScript = createTableScript + "CREATE ALGORITHM = UNDEFINED DEFINER = `root`@`%` SQL SECURITY DEFINER VIEW ";
                        createTableScript = createTableScript + ABConvert.ToString(dr["table_name"]) + " As " + Environment.NewLine;
                        // Every occurrence of `demo` is removed from the stored view definition
                        // before it is written.
                        createTableScript = createTableScript + ABConvert.ToString(dr["view_definition"]).Replace (@"`demo`", "") + ";" + Environment.NewLine;
                        createTableScript = createTableScript + "<<View End>>" + Environment.NewLine;
                    }

                    // All views of one schema are collected and written in one append, each one
                    // ending with its own marker line.
                    File.AppendAllText(destFile, createTableScript);
                }
                
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Success, "");
            retObj.JsonDataTable = ABConvert.ClassToJson (new List<string>() { entMainFile, dataMainFile });

            return retObj;
        }

        /// <summary>
        /// Builds one Insert statement for a row, naming every column of the table. DateQuote picks
        /// the target dialect: # means Access, and a single quote means MySQL. For a table t with
        /// the row ID 'a1', name O'Neil, qty 5 and active true, the MySQL output is "Insert Into
        /// t(ID,name,qty,active) Values ('a1','O''Neil',5,1)". Binary columns are inserted as NULL
        /// and queued in lstBinaryData so the bytes can be written later by an Update.
        /// </summary>
        private static string GetInsertQuery(DataRow dr, DataColumnCollection dcCollection, string DateQuote, string TableName, List<BinaryDataInfo> lstBinaryData)
        {
            string insert_query = @"Insert Into " + TableName + "(";
            foreach (DataColumn dc in dcCollection)
            {
                insert_query = insert_query + dc.ColumnName + ",";
            }

            insert_query = insert_query.Remove(insert_query.Length - 1);
            insert_query += ") Values (";

            // The row's ID is taken before the loop, so that a binary column appearing before the
            // ID column still builds its Update with the right key.
            string ID = dcCollection.Contains("ID") ? ABConvert.ToString(dr["ID"]) : string.Empty;
            foreach (DataColumn dc in dcCollection)
            {
                if (dr[dc.ColumnName] == DBNull.Value)
                {
                    insert_query += "NULL,";
                    continue;
                }

                if (dc.ColumnName.ToUpper() == "ID")
                {
                    ID = ABConvert.ToString( dr[dc.ColumnName]);
                }

                if (dc.DataType == typeof(string) || dc.DataType == typeof(Guid))
                {
                    // The backslash doubling in SqlString is switched on only for a MySQL target.
                    insert_query = insert_query + "'" + SqlString(ABConvert.ToString(dr[dc.ColumnName]), DateQuote == "'") + "',";
                }
                else if (dc.DataType == typeof(DateTime))
                {
                    // Access date literals take month/day/year and MySQL literals take
                    // year-month-day. The vdate, ref_date and due_date columns are written as
                    // dates only, and every other date column also gets HH:mm:ss.
                    string dtFormat = (DateQuote == "#" ? "MM/dd/yyyy" : "yyyy-MM-dd");
                    if (dc.ColumnName == "vdate" || dc.ColumnName == "ref_date" || dc.ColumnName == "due_date")
                        insert_query += DateQuote + ABConvert.ToDateTimeLocal(dr[dc.ColumnName]).ToString(dtFormat) + DateQuote + ",";
                    else
                        insert_query = insert_query + DateQuote + ABConvert.ToDateTimeLocal(dr[dc.ColumnName]).ToString(dtFormat + " HH:mm:ss") + DateQuote + ",";
                }
                else if (dc.DataType == typeof(int) || dc.DataType == typeof(sbyte) || dc.DataType == typeof(byte) ||
                    dc.DataType == typeof(short) || dc.DataType == typeof(int) || dc.DataType == typeof(long) || dc.DataType == typeof(bool))
                {
                    // Integer and bool values are written as whole numbers, so true becomes 1 and
                    // false becomes 0.
                    insert_query = insert_query + Convert.ToInt64(dr[dc.ColumnName]) + ",";
                }
                else if (dc.DataType == typeof(double) || dc.DataType == typeof(float) || dc.DataType == typeof(decimal))
                {
                    insert_query = insert_query + ABConvert.ToDouble(dr[dc.ColumnName]) + ",";
                }
                else if (dc.DataType == typeof(Byte[]))
                {
                    // NULL holds the binary column's place in the Insert. The Update queued below
                    // fills the column once the row exists, so the .bnr file has to be restored
                    // after the text script.
                    insert_query += "NULL,";
                    byte[] picData = dr[dc.ColumnName] as byte[];

                    // Base64, so every byte comes back as it was and the data stays on one line.
                    string data = Convert.ToBase64String(picData);
                    byte[] data2 = Encoding.UTF8.GetBytes(data);

                    lstBinaryData.Add(new BinaryDataInfo("Update " + TableName + " Set " + dc.ColumnName + " = @0 Where ID = '" + ID + "'", data));
                }
                else
                {
                    // Values of any other column type are written as an empty string literal.
                    insert_query += "'',";
                }
            }

            insert_query = insert_query.Remove(insert_query.Length - 1);
            insert_query += ")";
            return insert_query;
        }

        /// <summary>
        /// Pairs a Delete statement with the database it must run against, so the retry rounds in
        /// DeleteCompany can mix both databases in one list.
        /// </summary>
        private class QueryInfo
        {
            internal DatabaseType db_type;
            internal string query = string.Empty;
            public QueryInfo(DatabaseType _db_type, string _query)
            {
                db_type = _db_type;
                query = _query;
            }
        }
        private class BinaryDataInfo
        {
            internal string Query;
            internal string Data;

            public BinaryDataInfo(string _Query, string _Data)
            {
                Query = _Query;
                Data = _Data;
            }
        }

        /// <summary>
        /// Holds either two MySQL connections or two OLE DB connections, depending on the flag
        /// given to Connect. Every method picks the enterprise connection for DatabaseType.Static
        /// and the data connection for any other type. Callers must pass the same ForSQL flag they
        /// connected with: the other pair stays null, so the call fails, and that failure is caught
        /// and returned as null or as an error.
        /// </summary>
        class DataUtility : IDisposable
        {
            private MySqlConnection conSQLEnt = null;
            private OleDbConnection conMDBEnt = null;
            private MySqlConnection conSQLData = null;
            private OleDbConnection conMDBData = null;
            internal string DataDBName = "";

            /// <summary>
            /// Explicit implementation, reached through the callers' using blocks. It disposes only
            /// the connections that were created, including ones left behind by a Connect that
            /// failed halfway.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (conSQLEnt != null) conSQLEnt.Dispose();
                if (conSQLData != null) conSQLData.Dispose();
                if (conMDBEnt != null) conMDBEnt.Dispose();
                if (conMDBData != null) conMDBData.Dispose();
            }

            /// <summary>
            /// Opens both connections of the chosen kind. It returns false if either one fails to
            /// open, and the exception is discarded. DataDBName records the data connection's
            /// database name, which GetCompanyTables uses to filter information_schema.
            /// </summary>
            internal bool Connect(string ent_connection_string, string data_connection_string, bool ForSQL)
            {
                try
                {
                    if (ForSQL == true)
                    {
                        conSQLEnt = new MySqlConnection(ent_connection_string);
                        conSQLEnt.Open();

                        conSQLData = new MySqlConnection(data_connection_string);
                        conSQLData.Open();

                        DataDBName = conSQLData.Database;
                    }
                    else
                    {
                        conMDBEnt = new OleDbConnection();
                        conMDBEnt.ConnectionString = ent_connection_string;
                        conMDBEnt.Open();

                        conMDBData = new OleDbConnection();
                        conMDBData.ConnectionString = data_connection_string;
                        conMDBData.Open();

                        DataDBName = conMDBData.Database;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            /// <summary>
            /// Fills a DataSet from a select, allowing up to 300 seconds. Any failure returns null
            /// instead of throwing.
            /// </summary>
            internal DataSet GetDataset(string query, bool ForSQL, DatabaseType db_type)
            {
                try
                {
                    DataSet ds = new DataSet();
                    if (ForSQL == true)
                    {
                        MySqlDataAdapter da = new MySqlDataAdapter(query, (db_type == DatabaseType.Static ? conSQLEnt : conSQLData));
                        da.SelectCommand.CommandTimeout = 300;
                        da.Fill(ds);
                    }
                    else
                    {
                        OleDbDataAdapter da = new OleDbDataAdapter(query, (db_type == DatabaseType.Static ? conMDBEnt : conMDBData));
                        da.SelectCommand.CommandTimeout = 300;
                        da.Fill(ds);
                    }
                    return ds;
                }
                catch
                {
                    return null;
                }
            }
            internal ABServiceRetObject UpdateBinary(string query, byte[] obj, bool ForSQL, DatabaseType db_type)
            {
                try
                {
                    if (ForSQL == true)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(query, (db_type == DatabaseType.Static ? conSQLEnt : conSQLData)))
                        {
                            cmd.Parameters.Add("@0", MySqlDbType.Binary).Value = obj;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        using (OleDbCommand cmd = new OleDbCommand(query, (db_type == DatabaseType.Static ? conMDBEnt : conMDBData)))
                        {
                            cmd.Parameters.Add("@0", OleDbType.Binary).Value = obj;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
                catch (Exception ex)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
                }
            }
            /// <summary>
            /// Runs a statement that returns no rows. A failure comes back as an Error return code
            /// with the exception message, which the retry loops in restore and delete rely on.
            /// </summary>
            internal ABServiceRetObject Execute(string query, bool ForSQL, DatabaseType db_type)
            {
                try
                {
                    if (ForSQL == true)
                    {
                        using (MySqlCommand cmd = new MySqlCommand(query, (db_type == DatabaseType.Static ? conSQLEnt : conSQLData)))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        using (OleDbCommand cmd = new OleDbCommand(query, (db_type == DatabaseType.Static ? conMDBEnt : conMDBData)))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
                catch (Exception ex)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
                }
            }
            /// <summary>
            /// Lists the tables of an OLE DB database. The fourth restriction filters on table
            /// type, and the result is wrapped in a DataSet so callers read it as Tables[0]. Any
            /// failure returns null.
            /// </summary>
            internal DataSet GetMDBSchema(DatabaseType db_type)
            {
                try
                {
                    DataTable data = (db_type == DatabaseType.Static ? conMDBEnt : conMDBData).GetSchema("Tables", new string[4] { null, null, null, "Table" });
                    if (data == null)
                        return null;

                    return new DataSet { Tables = { data } };
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }
    }
}
