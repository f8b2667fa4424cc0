/*
 * Serves a client's offline-sync cycle from the server side. It builds schema scripts from server
 * databases, ships import templates and update-script XML, lists sync tables, resets sync_state
 * flags and applies rows uploaded by a client. Most methods preset an ABServiceRetObject to Error,
 * put their payload in JsonDataTable as JSON and return through AbGeneralFunction.ReturnOK, while
 * early failures return a fresh object carrying the message. Methods that act for a caller take
 * per-request APIExtendedData from GetExtendedData and use its db_name as the caller's own
 * database. The "enterprise" schema is reached through DatabaseType.Static and company schemas
 * through DatabaseType.Online.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel.Activation;
using System.Web;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Builds an ordered list of DDL statements: CREATE DATABASE and every base table and view
        /// of the "enterprise" and "demo" schemas, then every function of both schemas, all
        /// returned as one JSON string array.
        /// </summary>
        public ABServiceRetObject GetBlankDataScriptFromServer(string company_id)
        {
            string db_name = "";
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // "demo" is the schema whose structure is copied for a company; "enterprise" is always
            // scripted under its own name.
            List<string> lstDB = new List<string>() { "enterprise", "demo" };

            List<string> lstQuery = new List<string>();
            List<string> lstLast = new List<string>();

            foreach (var item in lstDB)
            {
                // currentItem is only the name written into the output statements, while item
                // stays the schema that is actually read; with a company_id, demo's tables are
                // read from demo but scripted into the company's offline database name.
                var currentItem = item;
                if (currentItem == "demo" && !string.IsNullOrWhiteSpace(company_id))
                {
                    currentItem = FABDataService.GetOfflineDBName(company_id);
                }

                // Each schema's CREATE DATABASE is emitted before its tables, so the statements
                // that follow have a target database when run in list order.
                lstQuery.Add("CREATE DATABASE `" + currentItem + "` /*!40100 DEFAULT CHARACTER SET utf8 */;");
                // information_schema returns one row per base table or view of the source schema,
                // so views are scripted alongside tables.
                var ds = FABDataService.GetMisc(null, "select table_name, table_type from information_schema.tables where table_schema in ('" + item + "') and table_type in ('BASE TABLE', 'VIEW');", DatabaseType.Static, out db_name, true);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    var table_name = ABConvert.ToString(dr["table_name"]);
                    var ds_table = FABDataService.GetMisc(null, "show create table " + item + "." + table_name + ";", DatabaseType.Static, out db_name, true);
                    String query = String.Empty;
                    // SHOW CREATE TABLE puts the DDL in a "Create Table" column for base tables
                    // and in "Create View" for views, so the column is picked by table_type.
                    if (ABConvert.ToString(dr["table_type"]) == "BASE TABLE")
                    {
                        query = ABConvert.ToString(ds_table.Tables[0].Rows[0]["Create Table"]);
                    }
                    else if (ABConvert.ToString(dr["table_type"]) == "VIEW")
                    {
                        query = ABConvert.ToString(ds_table.Tables[0].Rows[0]["Create View"]);
                    }

                    // Every statement is requalified to the target schema. When the source
                    // qualifier is absent, each `table` occurrence gets the target prefix, e.g.
                    // "CREATE TABLE `mst_unit` (" becomes "CREATE TABLE `target`.`mst_unit` (";
                    // otherwise `demo`.`mst_unit` is swapped for `target`.`mst_unit`. Replace
                    // changes every occurrence in the text, not just the header.
                    if (!query.Contains("`" + item + "`.`" + table_name + "`"))
                    {
                        query = query.Replace("`" + table_name + "`", "`" + currentItem + "`.`" + table_name + "`");
                    }
                    else
                    {
                        query = query.Replace("`" + item + "`.`" + table_name + "`", "`" + currentItem + "`.`" + table_name + "`");
                    }

                    // These four tables are held back and appended after all other tables and
                    // views of both schemas, so they run later than everything else in the table
                    // phase.
                    if (table_name == "mst_item" || table_name == "et_stock" || table_name == "et_transaction_master" || table_name == "log_transaction")
                    {
                        lstLast.Add(query);
                    }
                    else
                    {
                        lstQuery.Add(query);
                    }
                }
            }

            // Held-back tables go after both schemas' tables but before any function.
            foreach (var item in lstLast)
            {
                lstQuery.Add(item);
            }

            // Functions come last and are read and scripted under the original schema names; their
            // text is not requalified to the offline name.
            foreach (var item in lstDB)
            {
                var ds = FABDataService.GetMisc(null, "SELECT ROUTINE_NAME FROM INFORMATION_SCHEMA.ROUTINES where ROUTINE_SCHEMA = '" + item + "' and ROUTINE_TYPE = 'FUNCTION';", DatabaseType.Static, out db_name, true);
                // A schema with no functions yields an invalid dataset and is skipped rather than
                // failing the call.
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    foreach(DataRow dr in ds.Tables[0].Rows)
                    {
                        var ds_function = FABDataService.GetMisc(null, "show create function " + item + "." + ABConvert.ToString(dr["ROUTINE_NAME"]) + ";", DatabaseType.Static, out db_name, true);
                        var query = ABConvert.ToString(ds_function.Tables[0].Rows[0]["Create Function"]);
                        lstQuery.Add(query);
                    }
                }
            }

            // The JSON array keeps the insertion order, which is the order the statements are
            // meant to run in.
            ret_value.JsonDataTable = ABConvert.ClassToJson(lstQuery);
            return AbGeneralFunction.ReturnOK(ret_value);
        }

        public ABServiceRetObject CreateSQLSchemaWithConstant()
        {
            return DataMaintenance.CreateSQLSchemaWithConstant();
        }

        /// <summary>
        /// Returns every file in the import-format folder as a list of name-and-content attachments
        /// serialized to JSON.
        /// </summary>
        public ABServiceRetObject GetImportExcelFormats()
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
			
            // A fixed local folder is tried first; only when it is missing is the service's
            // ImportExcelFormat subdirectory used, and if neither exists the call fails.
            string path = @"D:\jdoe\CalveRia\ABServer\ImportFormat";

            if(!Directory.Exists(path))
            {
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ImportExcelFormat);
            }

            if(!Directory.Exists(path))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Import Excel Directory Not Exist");
            }
			
			// Only files directly in the folder are returned; subfolders are not searched.
			string[] files = Directory.GetFiles(path);

            if(files == null || files.Length == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Import Excel Directory has no files");
            }

            List<ABGeneral.AbAttachment> lstFormat = new List<AbAttachment>();
            bool isMaxReached = false;
            // Each file becomes one attachment holding just the file name without its folder and
            // the bytes read by FileToByteArray.
            foreach(var item in files)
            {
                AbAttachment att = new AbAttachment();
                att.file_name = Path.GetFileName(item);
                att.attachment = ABConvert.FileToByteArray(item, 0, out isMaxReached);
                lstFormat.Add(att);
            }

            ret_value.JsonDataTable = ABConvert.ClassToJson(lstFormat);
            return AbGeneralFunction.ReturnOK(ret_value);
		}

        /// <summary>
        /// Returns the non-unique index columns of the "demo" schema as a JSON table of schema,
        /// table and column. information_schema.STATISTICS has one row per column of each index, so
        /// a two-column index gives two rows.
        /// </summary>
        public ABServiceRetObject GetIndexingFromServer()
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
            String db_name = "";

            DataSet ds = FABDataService.GetMisc(null, "select table_schema, table_name, column_name "
                                                + " from information_schema.STATISTICS "
                                                + " where table_schema in ('demo') and non_unique = 1", DatabaseType.Static, out db_name, true);
            // No index rows is treated as success: OK with an empty message and no JSON payload.
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }

            ret_value.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

            return AbGeneralFunction.ReturnOK(ret_value);
        }

        /// <summary>
        /// Reads a list of XMLQuery entries from UpdateDataStructure.xml and returns the SQL text
        /// for the requested database mode as a JSON string array.
        /// </summary>
        public ABServiceRetObject GetUpdateStructureFromServer(ABDBMode db_mode)
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
			
			// The XML is searched at two fixed local paths first and then in the service's Config
			// subdirectory; the first existing path wins.
			string path = @"D:\jdoe\CalveRia\ABServer\Configuration\UpdateDataStructure.xml";

			if (!File.Exists(path))
			{
				path = @"D:\asmith_dt\CalveRia\ABServer\Configuration\UpdateDataStructure.xml";
			}

			if (!File.Exists(path))
            {
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Config) + "\\UpdateDataStructure.xml";
            }

            if (!File.Exists(path))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "XML not exist on server");
            }

            // An unreadable or empty file gives null or an empty list, and both are reported as
            // having no content.
            var xml_query = AbGeneralFunction.ReadObjectFromFile(typeof(List<XMLQuery>), path) as List<XMLQuery>;

            if (xml_query == null || xml_query.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "XML has no content to update");
            }

            List<String> lstQuery = new List<string>();

            foreach (var item in xml_query)
            {
                // MySQL mode takes each entry's MySQL text; every other mode takes its MDB text.
                string sql = db_mode == ABDBMode.MySQL ? item.MySQL : item.MDB;
                // Entries blank for the chosen mode are skipped; if all are blank, the call fails
                // with the same message as an empty file.
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    lstQuery.Add(sql);
                }
            }

            if (lstQuery.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "XML has no content to update");
            }

            ret_value.JsonDataTable = ABConvert.ClassToJson(lstQuery);
            return AbGeneralFunction.ReturnOK(ret_value);
        }

        /// <summary>
        /// Same lookup and filtering as GetUpdateStructureFromServer, but the XML file name comes
        /// from the caller with ".xml" appended, e.g. file_name "Patch1" looks for Patch1.xml in
        /// each folder in turn.
        /// </summary>
        public ABServiceRetObject GetUpdateStructureFromServerForFile(ABDBMode db_mode, string file_name)
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string path = @"D:\jdoe\CalveRia\ABServer\Configuration\" + file_name + ".xml";

            if (!File.Exists(path))
            {
                path = @"D:\asmith_dt\CalveRia\ABServer\Configuration\" + file_name + ".xml";
            }

            if (!File.Exists(path))
            {
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Config) + "\\" + file_name + ".xml";
            }

            if (!File.Exists(path))
            {
                // The error names the requested file so the caller can tell which script was
                // missing.
                return new ABServiceRetObject(APIReturnCode.Error, file_name + ".XML not exist on server");
            }

            var xml_query = AbGeneralFunction.ReadObjectFromFile(typeof(List<XMLQuery>), path) as List<XMLQuery>;

            if (xml_query == null || xml_query.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "XML has no content to update");
            }

            List<String> lstQuery = new List<string>();

            foreach (var item in xml_query)
            {
                string sql = db_mode == ABDBMode.MySQL ? item.MySQL : item.MDB;
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    lstQuery.Add(sql);
                }
            }

            if (lstQuery.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "XML has no content to update");
            }

            ret_value.JsonDataTable = ABConvert.ClassToJson(lstQuery);
            return AbGeneralFunction.ReturnOK(ret_value);
        }


        /// <summary>
        /// Returns the rows of ab_tables that drive syncing. SYS and LIC table types and
        /// ent_subscription are left out, and rows are ordered by Seq so the client gets tables in
        /// sequence order.
        /// </summary>
        public ABServiceRetObject GetTableNameForSync()
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData ext_data = new APIExtendedData();
            // A fresh APIExtendedData pinned to "demo" is used instead of the caller's request
            // data, so the list always comes from the demo database.
            ext_data.db_name = "demo";
            string db_name = "";
	    string cond = " and table_type Not IN('SYS', 'LIC') and table_name not in ('ent_subscription')  Order By Seq ";
            var ds = FABDataService.GetMisc(ext_data, "Select * from ab_tables Where 1=1 " + cond, DatabaseType.Online, out db_name, true);
            // On an empty result the message returned is whatever db_name the GetMisc call wrote
            // into its out parameter.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.Error, db_name);
            }
            // Copy detaches the table from its DataSet before serialization.
            DataTable dtTables = ds.Tables[0].Copy();

            ret_value.JsonDataTable = ABConvert.DataTableToJSon(dtTables);
            return AbGeneralFunction.ReturnOK(ret_value);
        }

        /// <summary>
        /// this method will update offline data to sync state = 0
        /// </summary>
        /// <param name="enterprise_id"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public ABServiceRetObject RefreshSyncStateToOffline(string enterprise_id, string company_id)
        {
            // Sends one UPDATE per table so that a failing table does not stop the rest. Each
            // failure appends one line, e.g. "dbname.tablename, Error: message", to detail_data,
            // and the call returns OK only when no line was added.
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstInfo = new List<SetDataInfo>();

            try
            {
                // Without extended data, ret_value already carries the error filled in by
                // GetExtendedData and is returned as-is.
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_value, false);
                if (ext_data == null)
                {
                    return ret_value;
                }
                string error = string.Empty;
                string detail_data = string.Empty;

                // Online phase: every table of the caller's online schema is reset except those
                // starting with "ab_" and the named ones.
                DataSet dsOld = DataAccessMDB.GetSchema(ext_data, DatabaseType.Online, out error);
                foreach (DataRow dr in dsOld.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["table_name"]);
                    if(!table_name.StartsWith("ab_")
                                && table_name != "audit_remark"
                                && table_name != "audit_remark_action"
                                && table_name != "con_report_view"
                                && table_name != "con_report_view_column"
                                && table_name != "con_shortcut_keys"
                                && table_name != "ent_user"
                                && table_name != "last_update"
                                && table_name != "log_tally_import"
                                && table_name != "ntr_notification"
                                && table_name != "Paste Errors"
                                && table_name != "taxpro_gstr2a"
                                && table_name != "taxpro_gstr2b"
                                && table_name != "zoho_mapping"
                                && table_name != "amazon_report_data"
                                && table_name != "amazon_report_request"
                                && table_name != "amazon_report_settlement"
                                && table_name != "con_grid"
                                && table_name != "con_report_view_default"
                                && table_name != "con_uisetup_misc"
                                && table_name != "gsp_credential"
                                && table_name != "gstr_filing"
                                && table_name != "gstr_return_file_figure"
                                && table_name != "log_payment_link"
                                && table_name != "mst_user_role"
                                && table_name != "shopify_order"
              )
                    {
                        // Rows are matched on company_id; ent_company is the company record
                        // itself, so it is matched on its id instead.
                        var query = "Update " + table_name + " Set sync_state = 0 where company_id = '" + EscapeSqlValue(company_id) + "'";
                        if(table_name == "ent_company")
                        {
                            query = "Update " + table_name + " Set sync_state = 0 where id = '" + EscapeSqlValue(company_id) + "'";
                        }

                        // ret_value is reused for each table's result; the final outcome depends
                        // only on detail_data.
                        ret_value = DataAccess.SetData(ext_data, new List<SetDataInfo>() {
                            new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                new QueryParamML(ParamTypeML.ReplaceInQuery, query) })
                        });

                        if (ret_value.ReturnCode != APIReturnCode.OK)
                        {
                            detail_data = detail_data + ext_data.db_name + "." + table_name + ", Error: " + ret_value.Message + Environment.NewLine;
                        }
                    }
                }

                // Static phase: the same reset over the static schema's tables except the named
                // exclusions, executed with null extended data.
                DataSet dsEnt = DataAccessMDB.GetSchema(ext_data, DatabaseType.Static, out error);
                foreach (DataRow dr in dsEnt.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["table_name"]);

                    if(table_name != "ab_version"
                            && table_name != "api_key_data"
                            && table_name != "ent_enterprise"
                            && table_name != "ent_partner_extension"
                            && table_name != "ent_subscription_addon"
                            && table_name != "ent_user"
                            && table_name != "ent_user_password"
                            && table_name != "lic_license_info"
                            && table_name != "lic_machine_info"
                            && table_name != "lic_order"
                            && table_name != "log_delete_company"
                            && table_name != "tr_partner_lead"
                            && table_name != "tr_partner_rating"
                            && table_name != "tr_partner_transaction"
                            && table_name != "tr_partner_transaction"
                            && table_name != "ab_pincode"
                            && table_name != "ab_video_link"
                            && table_name != "ent_subscription_billing_detail"
                            && table_name != "ent_subscription_payment_detail"
                            && table_name != "integration_log"
                            && table_name != "log_copy_company"
                            && table_name != "currency_rate"
                            && table_name != "offline_mobileapp_url")
                    {
                        var query = "Update " + table_name + " Set sync_state = 0 where company_id = '" + EscapeSqlValue(company_id) + "'";
                        if (table_name == "ent_company")
                        {
                            query = "Update " + table_name + " Set sync_state = 0 where id = '" + EscapeSqlValue(company_id) + "'";
                        }

                        ret_value = DataAccess.SetData(null, new List<SetDataInfo>() {
                            new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                new QueryParamML(ParamTypeML.ReplaceInQuery, query) })
                        });

                        if (ret_value.ReturnCode != APIReturnCode.OK)
                        {
                            // Static failures are prefixed "Ent." instead of the database name so
                            // the two phases can be told apart in the message.
                            detail_data = detail_data + "Ent." + table_name + ", Error: " + ret_value.Message + Environment.NewLine;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(detail_data))
                {
                    return (new ABServiceRetObject(APIReturnCode.OK, ""));
                }
                else
                {
                    return (new ABServiceRetObject(APIReturnCode.Error, detail_data));
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a schema dataset without tables, is logged and returned
                // as an Error naming this API.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return (new ABServiceRetObject(APIReturnCode.Error, "API: RefreshSyncStateToOffline" + Environment.NewLine + ex.Message.ToString()));
            }
        }

        /// <summary>
        /// Applies one uploaded table to the server. The input is encrypted JSON of a DataSet, and
        /// only its first table is used. That table's TableName carries
        /// "schema.table.type.primaryColumns", e.g. "demo.mst_unit.MST.id". The type chooses the
        /// write strategy: MST/PRI upsert by id, SEC/CON delete by key then insert, LOG insert with
        /// new ids. Any other type writes nothing and returns OK with empty results.
        /// </summary>
        public ABServiceRetObject UpdateServerFromClient(string enterprise_id, string company_id, string input_json)
        {
			// Decryption happens before parsing; if parsing fails, the decrypted text is echoed in
			// the error message.
			input_json = ABConvert.Decrypt(input_json);
            var ds = ABConvert.JsonToClass(typeof(DataSet), input_json) as DataSet;
            if (ds == null)
            {
                return (new ABServiceRetObject(APIReturnCode.InputDecodingError, "Invalid Data: " + input_json));
            }

            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData ext_data = new APIExtendedData();

            // The placeholder instance is replaced; a null result means GetExtendedData has
            // already put an error into ret_value.
            ext_data = APIExtendedData.GetExtendedData(ret_value, false);
            if (ext_data == null)
            {
                return ret_value;
            }

            string db_name = string.Empty;
            
            DataTable dtOut = new DataTable();
            dtOut.Columns.Add("table_schema");
            dtOut.Columns.Add("table_name");
            dtOut.Columns.Add("id_value");

            DataTable dtIndividualFail = new DataTable();

            try
            {
                // Any schema other than "enterprise" is redirected to the caller's own database,
                // so clients cannot target another company's schema by name. A TableName with
                // fewer than four dot-separated parts throws inside the try and comes back as an
                // Error.
                var schemaName = ds.Tables[0].TableName.Split('.')[0];
                if(schemaName != "enterprise")
                {
                    schemaName = ext_data.db_name;
                }

                var tableName = ds.Tables[0].TableName.Split('.')[1];
                var tableType = ds.Tables[0].TableName.Split('.')[2];
                var primaryColumn = ds.Tables[0].TableName.Split('.')[3];

                // The table name is concatenated into SQL, so only letters, digits, underscore and
                // dot are accepted.
                if (string.IsNullOrWhiteSpace(tableName) || !System.Text.RegularExpressions.Regex.IsMatch(tableName, @"^[A-Za-z0-9_.]+$"))
                {
                    return (new ABServiceRetObject(APIReturnCode.Error, "invalid table name"));
                }

                // SEC requires primary columns here. An empty list for CON is caught later,
                // because an empty name fails the per-column regex.
                if(tableType == "SEC" && string.IsNullOrWhiteSpace(primaryColumn))
                {
                    return (new ABServiceRetObject(APIReturnCode.Error, "primary column missing"));
                }
                var dtData = ds.Tables[0];
                var fullTableName = schemaName + "." + tableName;
                if(schemaName.ToUpper() != "enterprise".ToUpper())
                {
                    fullTableName = ext_data.db_name + "." + tableName;
                }

                List<FABUtilityService.DynamicQuery> lstCommands = new List<FABUtilityService.DynamicQuery>();

                List<String> lstId = new List<string>();
                // Column metadata for building commands comes from Static for the enterprise
                // schema and Online otherwise.
                var schemaInfo = FABUtilityService.GetSchema(schemaName == "enterprise" ? DatabaseType.Static : DatabaseType.Online, tableName);

                if (tableType == "MST" || tableType == "PRI")
                {
                    // Each row is upserted on its own: a count by id decides between INSERT and
                    // UPDATE, and each command is executed separately so one bad row does not
                    // block the others.
                    foreach (DataRow dr in dtData.Rows)
                    {
                        //Check If Record exist in MySql or not.
                        var ds_check = FABDataService.GetMisc(ext_data, "select count(*) from " + fullTableName + " where id = '" + EscapeSqlValue(ABConvert.ToString(dr["id"])) + "'", DatabaseType.Online, out db_name, true);

                        FABUtilityService.DynamicQuery q = null;
                        // A null dataset or a count of zero means the row is new and is inserted.
                        if (ds_check == null || ABConvert.ToInt32(ds_check.Tables[0].Rows[0][0]) <= 0)
                        {
                            q = FABUtilityService.InsertCommand(fullTableName, dtData.Columns, dr, schemaInfo);
                        }
                        else
						{
							q = FABUtilityService.UpdateCommand(fullTableName, dtData.Columns, dr, schemaInfo);
                        }

                        var response = DataAccess.ExecuteCommands(ext_data, new List<FABUtilityService.DynamicQuery>() { q });

                        // Rows that succeed are listed in dtOut by schema, table and id so the
                        // client can mark them as synced.
                        if (response.ReturnCode == APIReturnCode.OK)
                        {
                            DataRow nr = dtOut.NewRow();
                            nr["table_schema"] = schemaName;
                            nr["table_name"] = tableName;
                            nr["id_value"] = ABConvert.ToString(dr["id"]);
                            dtOut.Rows.Add(nr);
                        }
                        else
                        {
                            // Failures whose message contains "Duplicate entry" are dropped: they
                            // appear neither in dtOut nor in the failure table.
                            if (!response.Message.Contains("Duplicate entry"))
                            {
                                AbGeneralFunction.AddInFail(dtIndividualFail, 1, fullTableName, response.Message);
                            }
                        }
                    }
                }
                else if (tableType == "SEC" || tableType == "CON")
                {
                    // primaryColumn is a comma list, e.g. "company_id,vtype,vid" gives three
                    // equality conditions. Every name must pass the regex and exist as a column,
                    // otherwise the whole call fails before anything is deleted.
                    string[] lstPrimary = primaryColumn.Split(',');

                    foreach (string pi in lstPrimary)
                    {
                        if (!System.Text.RegularExpressions.Regex.IsMatch(pi.Trim(), @"^[A-Za-z0-9_.]+$") || !dtData.Columns.Contains(pi.Trim()))
                        {
                            return (new ABServiceRetObject(APIReturnCode.Error, "invalid primary column"));
                        }
                    }

                    // All deletes run before any insert, so a later row sharing a key with an
                    // earlier one cannot delete the earlier row after it has been inserted.
                    foreach(DataRow dr in dtData.Rows)
                    {
                        string delq = "Delete From " + fullTableName + " where 1=1 ";
                        foreach (string pi in lstPrimary)
                        {
                            // The column's string value has commas removed and leading or trailing
                            // single quotes trimmed before escaping, e.g. 'A,1' becomes A1 in the
                            // condition.
                            string colVal = FABUtilityService.GetStringValue(dtData.Columns[pi.Trim()], dr);
                            colVal = colVal.Replace(",", "");
                            delq = delq + " And " + pi.Trim() + " = '" + EscapeSqlValue(colVal.Trim('\'')) + "'";
                        }

                        // The delete's result is not inspected; the insert pass runs regardless.
                        FABDataService.ExecuteMisc(ext_data, delq, DatabaseType.Online, null);
                    }

                    // Every row is then inserted; unlike MST/PRI, any failure, including a
                    // duplicate, is recorded in dtIndividualFail.
                    foreach (DataRow dr in dtData.Rows)
                    {
                        var q = FABUtilityService.InsertCommand(fullTableName, dtData.Columns, dr, schemaInfo);

                        lstId.Add(ABConvert.ToString(dr["id"]));
                        var response = DataAccess.ExecuteCommands(ext_data, new List<FABUtilityService.DynamicQuery>() { q });

                        if (response.ReturnCode == APIReturnCode.OK)
                        {
                            DataRow nr = dtOut.NewRow();
                            nr["table_schema"] = schemaName;
                            nr["table_name"] = tableName;
                            nr["id_value"] = ABConvert.ToString(dr["id"]);
                            dtOut.Rows.Add(nr);
                        }
                        else
                        {
                            AbGeneralFunction.AddInFail(dtIndividualFail, 1, fullTableName, response.Message);
                        }
                    }
                }
                else if (tableType == "LOG")
                {
                    foreach (DataRow dr in dtData.Rows)
                    {
                        // The client's id is saved in lstId before being replaced with a new GUID,
                        // so the server row gets a fresh id while the original is passed to
                        // ExecuteBulkCommand alongside the commands.
                        lstId.Add(ABConvert.ToString(dr["id"]));
                        dr["id"] = Guid.NewGuid();
                        lstCommands.Add(FABUtilityService.InsertCommand(fullTableName, dtData.Columns, dr, schemaInfo));

                        // Commands are flushed in batches of 100; any remainder is flushed after
                        // the loop.
                        if (lstCommands.Count == 100)
                        {
                            FABUtilityService.ExecuteBulkCommand(ext_data, lstCommands, lstId, dtOut, schemaName, tableName);
                        }
                    }

                    if (lstCommands.Count > 0)
                    {
                        FABUtilityService.ExecuteBulkCommand(ext_data, lstCommands, lstId, dtOut, schemaName, tableName);
                    }

                    // For log_edit, rows with action_type 2 make the server delete the referenced
                    // document, identified by vtype and vid, which the id rewrite above leaves
                    // unchanged.
                    if(tableName == "log_edit")
                    {
                        var dr_del = dtData.Select("action_type = 2");  //2 => Deleted Action

                        if(dr_del != null && dr_del.Length > 0)
                        {
                            foreach(var r in dr_del)
                            {
                                FABDataService.Delete_Document((AbMenuMaster)ABConvert.ToInt32(r["vtype"]), ABConvert.ToString(r["vid"]), string.Empty, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return (new ABServiceRetObject(APIReturnCode.Error, "API: UpdateServerFromClient" + Environment.NewLine + ex.Message.ToString()));
            }

            // ReturnCode is OK even when some rows failed; the caller must read JsonDataTableExtn
            // for per-row failures and JsonDataTable for the ids that succeeded.
            ret_value.JsonDataTable = ABConvert.DataTableToJSon(dtOut);
            ret_value.JsonDataTableExtn = ABConvert.DataTableToJSon(dtIndividualFail);
            ret_value.ReturnCode = APIReturnCode.OK;
            ret_value.Message = "";
            return ret_value;
        }

        /// <summary>
        /// Replaces a company's opening data in table_name: it deletes the company's existing
        /// opening rows, then inserts every row from json_data in a single ExecuteCommands call.
        /// </summary>
        public ABServiceRetObject UpdateOpeningDataToServer(string company_id, string json_data, string table_name, int opening_type)
        {
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<FABUtilityService.DynamicQuery> lstCommands = new List<FABUtilityService.DynamicQuery>();
            string vtype_Condition = string.Empty;

            // Unparseable JSON and a bad table name both return the preset generic "Error" result
            // with no detail.
            var dtData = ABConvert.JsonToDataTable(json_data);
            if (dtData == null)
            {
                return ret_value;
            }

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_value, false);
                if (ext_data == null)
                {
                    return ret_value;
                }

                // table_name is concatenated into SQL, so only letters, digits and underscore are
                // accepted, with no dot allowed here.
                if (string.IsNullOrWhiteSpace(table_name) || !System.Text.RegularExpressions.Regex.IsMatch(table_name, @"^[A-Za-z0-9_]+$"))
                {
                    return ret_value;
                }

                // opening_type 0 limits the delete to the ledger, receivable and payable vtypes
                // and 1 to transaction-master opening; any other value adds no vtype filter, so
                // every row of the company in the table is deleted. GetHashCode supplies each enum
                // member's numeric value for the IN list, which holds for an int-based enum.
                if (opening_type == 0)
                {
                    vtype_Condition = " and vtype in (" + AbMenuMaster.LedgerOpening.GetHashCode() + ", " + AbMenuMaster.Account_Receivable.GetHashCode() + ", " + AbMenuMaster.Account_Payable.GetHashCode() + ") ";
                }
                else if(opening_type == 1)
                {
                    vtype_Condition = " and vtype in (" + AbMenuMaster.TransactionMasterOpening.GetHashCode() + ") ";
                }

                // The delete runs before the inserts are even built, and its result is not
                // checked.
                FABDataService.ExecuteMisc(ext_data, "Delete From " + table_name + " where company_id = '" + EscapeSqlValue(company_id) + "'" + vtype_Condition, DatabaseType.Online, null);

                var schemaInfo = FABUtilityService.GetSchema(DatabaseType.Online, table_name);
                foreach(DataRow dr in dtData.Rows)
                {
                    lstCommands.Add(FABUtilityService.InsertCommand(table_name, dtData.Columns, dr, schemaInfo));
                }

                // The ExecuteCommands result is returned directly, so insert errors reach the
                // caller unchanged.
                ret_value = DataAccess.ExecuteCommands(ext_data, lstCommands);
                return ret_value;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return (new ABServiceRetObject(APIReturnCode.Error, "API: UpdateOpeningDataToServer" + Environment.NewLine + ex.Message.ToString()));
            }
        }

        /// <summary>
        /// This method will update company or enterprise tables to sync state = 0
        /// </summary>
        /// <param name="enterprise_id"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public ABServiceRetObject RefreshSyncStateToServer(AbMenuMaster option, string enterprise_id, string company_id)
        {
            // Resets sync_state to 0 on the server. CompanySync resets the company-export tables
            // filtered by company_id; any other option resets the enterprise-export tables
            // filtered by enterprise_id. All statements are collected first and run in one SetData
            // call.
            ABServiceRetObject ret_value = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_value, false);
            
            if(ext_data == null)
            {
                return ret_value;
            }

            string error = string.Empty;
            // The export table list is read from the static database with "demo" as the query
            // parameter; each row names a schema and a table.
            var ds = DataAccess.GetData(null, DatabaseType.Static, option == AbMenuMaster.CompanySync ? DataAccess.GetQuerySubType.GetSchemaCompanyExport : DataAccess.GetQuerySubType.GetSchemaEnterpriseExport, out error
                                                                        , new QueryParamML(ParamTypeML.String, "demo"));

            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }

            // With no tables listed the call returns OK at once, so the ent_company and
            // ent_enterprise resets below are not run either.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }

            List<SetDataInfo> lstSet = new List<SetDataInfo>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var schemaName = ABConvert.ToString(dr["table_schema"]);
                DatabaseType db_ser_type = DatabaseType.Static;
                // Rows whose schema is "Enterprise", compared case-insensitively, run against
                // Static; every other schema runs against Online.
                if (schemaName.ToUpper() != "Enterprise".ToUpper())
                {
                    db_ser_type = DatabaseType.Online;
                    var db_name = ext_data.db_name;
                }

                var query = "Update " + ABConvert.ToString(dr["table_name"]) + " Set sync_state = 0 ";
                if(option == AbMenuMaster.CompanySync)
                {
                    query = query + " where company_id = '" + EscapeSqlValue(company_id) + "'";
                }
                else
                {
                    query = query + " where enterprise_id = '" + EscapeSqlValue(enterprise_id) + "'";
                }

                lstSet.Add(new SetDataInfo(db_ser_type, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, query) 
                }));
            }

            // The company or enterprise record itself is reset on both the online and static
            // sides, since ent_company is matched on id or enterprise_id rather than company_id.
            if(option == AbMenuMaster.CompanySync)
            {
                lstSet.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update ent_company Set sync_state = 0 where id = '" + EscapeSqlValue(company_id) + "'") }));

                lstSet.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update ent_company Set sync_state = 0 where id = '" + EscapeSqlValue(company_id) + "'") }));
            }
            else
            {
                lstSet.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update ent_company Set sync_state = 0 where enterprise_id = '" + EscapeSqlValue(enterprise_id) + "'") }));

                // Enterprise mode also resets the static ent_enterprise row, matched on its id.
                lstSet.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update ent_enterprise Set sync_state = 0 where id = '" + EscapeSqlValue(enterprise_id) + "'") }));
            }

            return DataAccess.SetData(ext_data, lstSet);
        }
    }
}
