/*
 * Runs the server's MySQL reads and writes: GetData turns a named query into a DataSet, and
 * SetData and ExecuteCommands run batches of statements inside transactions and report the rows
 * affected. Queries are looked up by sub-type. CheckAndModifyParametersForQuery validates and
 * normalizes their parameters. Placeholders named @0, @1 and so on are either inlined as text or
 * bound by array position, and GetQuery renders a literal copy of each statement for profiling and
 * error messages. GetConnection supplies the connections, choosing the schema from the database
 * type and the server from read or write settings, and each method closes what it opened in a
 * finally block. In MDB data mode, GetData and SetData hand off to DataAccessMDB before touching
 * MySQL.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

using System.Reflection;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Linq;

using StackExchange.Redis;

namespace ABServer
{
    internal partial class DataAccess
    {
        #region Get Methods
        /// <summary>
        /// Returns the filled DataSet, or null with error set when the connection, the query text,
        /// a parameter check or the execution fails, so callers must test for null instead of
        /// expecting an exception.
        /// </summary>
        internal static DataSet GetData(APIExtendedData apiData, DatabaseType dbType, GetQuerySubType getQuerySubType,out string error, params QueryParamML[] objParameters)
        {
            // Called before any query text or profiler text is built, so the conversions below run
            // under the culture it sets.
            FABUtilityService.SetThreadCulture();

            if (offlineparameters.isMDBDataModeforService())
            {
                // The MDB path takes the sub-type's MDBQuery instead of MYSqlQuery and fills error
                // itself.
                return DataAccessMDB.GetDataMDB(apiData, dbType, "", getQuerySubType, m_ListGetSubQuery[getQuerySubType].MDBQuery, false, out error, objParameters);
            }

            string strSelectQuery = m_ListGetSubQuery[getQuerySubType].MYSqlQuery;
            // Removes the square brackets around image, because MySQL does not accept brackets as
            // identifier quotes.
            strSelectQuery = strSelectQuery.Replace("[image]", "image");

            // @company_ids is expanded into a quoted literal list before anything is bound. When
            // coa_from_parent_company is set and parent_company_id is a non-empty Guid, "IN
            // (@company_ids)" becomes IN ('<company_id>', '<parent_company_id>'). Otherwise it
            // becomes IN ('<company_id>').
            if (strSelectQuery.Contains("@company_ids"))
            {
                AbICompanyGeneralSetup objCompanyGeneralSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                if (objCompanyGeneralSetup.coa_from_parent_company && ABConvert.ToGuid(objCompanyGeneralSetup.parent_company_id) != Guid.Empty)
                {
                    strSelectQuery = strSelectQuery.Replace("@company_ids", "'" + apiData.company_id + "', '" + objCompanyGeneralSetup.parent_company_id + "'");
                }
                else
                {
                    strSelectQuery = strSelectQuery.Replace("@company_ids", "'" + apiData.company_id + "'");
                }
            }

            error = string.Empty;
            String strCurrentQuery = string.Empty;
            MySqlConnection sqlConnection = null;
            try
            {
                sqlConnection = GetConnection(apiData,dbType, ReadWriteMode.Read, out error);
                // A non-empty error from GetConnection means the open failed. The message gains
                // the database type and, for Online, the database name actually used. The return
                // sits inside the try, so the finally still runs and receives a null connection.
                if (string.IsNullOrWhiteSpace(error) == false)
                {
                    error += "Unable to connect to data base " + dbType.ToString();
                    if (apiData != null && dbType == DatabaseType.Online)
                    {
                        error += " Database: " + (offlineparameters.offlinemode ? apiData.offline_db_name : apiData.db_name); 
                    }
                    return null;
                }

                // seq is 0 when every parameter passes, otherwise the 1-based position of the
                // first bad one. A bad Guid in the third slot gives seq 3, and the message below
                // reports objParameters[2].
                int seq = CheckAndModifyParametersForQuery(objParameters);
                // Every failed check is added to one message, which is then prefixed with the
                // sub-type and logged before null is returned.
                if (sqlConnection == null || string.IsNullOrWhiteSpace(strSelectQuery) || seq != 0)
                {
                    if (sqlConnection == null)
                    {
                        error += "Unable to connect to data base " + dbType.ToString();
                        if (apiData != null && dbType == DatabaseType.Online)
                        {
                            error += " Database: " + (offlineparameters.offlinemode ? apiData.offline_db_name : apiData.db_name);
                        }
                    }
                    if (string.IsNullOrWhiteSpace(strSelectQuery))
                    {
                        error += "Empty Quuery";
                    }

                    if (seq != 0)
                    {
                        error += "Problem with input parameters. Seq " + seq + " Value: " + ABConvert.ToString(objParameters[seq - 1].m_ParamValue);
                    }
                    error = getQuerySubType.ToString() + Environment.NewLine + error;
                    ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), error);
                    return null;
                }


                if (objParameters != null)
                {
                    // Walks from the highest index down so that longer placeholders are replaced
                    // first. With eleven parameters, @10 is replaced before @1; replacing @1 first
                    // would consume the start of @10 and leave a stray 0.
                    for (int i = objParameters.Length - 1; i >= 0; i--)
                    {
                        QueryParamML param = objParameters[i];
                        if (param.m_ParamType == ParamTypeML.ReplaceInQuery)
                        {
                            strSelectQuery = strSelectQuery.Replace("@" + i, ABConvert.ToString(param.m_ParamValue));
                        }
                    }
                }

                MySqlDataAdapter adapter = new MySqlDataAdapter(strSelectQuery, sqlConnection);

                //add parameters to command
                if (objParameters != null)
                {
                    // i counts every array position, including the skipped ReplaceInQuery ones, so
                    // the parameter named @i always matches the placeholder number in the query
                    // text.
                    int i = 0;
                    foreach (QueryParamML param in objParameters)
                    {
                        if (param.m_ParamType == ParamTypeML.ReplaceInQuery)
                        {
                            i++;
                            continue;
                        }
                        // Binds the values as CheckAndModifyParametersForQuery left them, for
                        // example dates already turned into formatted strings.
                        adapter.SelectCommand.Parameters.AddWithValue("@" + i, param.m_ParamValue);
                        i++;
                    }
                }

                // The literal copy is used only for the profiler text and error messages. The
                // adapter still runs the parameterized text.
                strCurrentQuery = GetQuery(strSelectQuery, objParameters);



                string profiler_query =  Environment.NewLine +"                     " + getQuerySubType.ToString() + "            "  + DateTime.Now +  Environment.NewLine
                    + strCurrentQuery + Environment.NewLine
                    + "---------------------------------------------------------------------------------------------------------------------------------------------------------------------";

                // When a profiler text holder exists, each executed query is appended to it with
                // its sub-type and a timestamp.
                if (offlineparameters.profiler_query != null)
                {
                    offlineparameters.profiler_query.Text += profiler_query;
                }




                ((MySqlDataAdapter)adapter).SelectCommand.CommandTimeout = 300;

                // use fill schema and find columnname id
                DataSet objDS = new DataSet();
                // Switched off so that Fill does not reject rows against keys that FillSchema
                // creates from the source table.
                objDS.EnforceConstraints = false;
                // Loading the schema before the rows lets the ID column's type be changed before
                // any value is read into it.
                adapter.FillSchema(objDS, SchemaType.Source);

                // Only for sub-types whose name starts with "flt" and that return an ID column: ID
                // is retyped to string, so its values load as text rather than in the type the
                // schema reported.
                if (objDS != null && objDS.Tables != null && objDS.Tables.Count > 0 && getQuerySubType.ToString().StartsWith("flt") && objDS.Tables[0].Columns.Contains("ID"))
                {
                    //find column name ID and DataType = Guid Than change to string
                    objDS.Tables[0].Columns["ID"].DataType = typeof(String);
                }


                adapter.Fill(objDS);

                if (objDS != null && objDS.Tables != null && objDS.Tables.Count > 0)
                {
                    foreach (DataTable dt in objDS.Tables)
                    {
                        // The returned tables carry no key or unique constraints from the source
                        // schema.
                        dt.Constraints.Clear();
                    }
                }
                return objDS;
            }
            catch (Exception ex)
            {
                // On an exception, error is rebuilt from the start: sub-type, the literal query
                // (empty if the failure came before GetQuery ran), inner message, message and
                // source.
                error = getQuerySubType.ToString();
                error += Environment.NewLine + strCurrentQuery;

                if (ex.InnerException != null)
                {
                    error += Environment.NewLine + " Inner Exception: " + ex.InnerException.Message;
                }
                else
                {
                    error += Environment.NewLine + " Inner Exception: " + "NULL ";
                }

                error += Environment.NewLine + " Error: " + ex.Message;
                error += Environment.NewLine + " Source: " + ex.Source;

                // The stack trace is added only when the text mentions MAX_ALLOWED_PACKET, MySQL's
                // packet size limit.
                if (error.ToUpper().Contains("MAX_ALLOWED_PACKET") == true)
                {
                    error += Environment.NewLine + " Stack Trace: " + ex.StackTrace;
                }
                error += Environment.NewLine;
                // Failures of the CustomReport sub-type are passed to the logger with a
                // "CustomReport_" prefix.
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, error, getQuerySubType == GetQuerySubType.CustomReport? "CustomReport_" : "");
                return null;
            }
            finally
            {
                //Close the current connection
                CloseConnection(apiData, sqlConnection);

            }
        }

        internal static string GetQuery(string strCurrentQuery, params QueryParamML[] objParameters)
        {
            if (objParameters == null)
            {
                return strCurrentQuery;
            }

            // Descending order for the same reason as in GetData: @10 must be replaced before @1.
            for (int i = (objParameters.Length - 1); i >= 0; i--)
            {
                QueryParamML param = objParameters[i];

                if (param.m_ParamType == ParamTypeML.Guid || param.m_ParamType == ParamTypeML.String)
                {
                    strCurrentQuery = strCurrentQuery.Replace("@" + i, "'" + ABConvert.ToString(param.m_ParamValue) + "'");

                }
                else if(param.m_ParamType == ParamTypeML.Date || param.m_ParamType == ParamTypeML.DateTime)
                {
                    strCurrentQuery = strCurrentQuery.Replace("@" + i, "'" + ABConvert.ToDateTimeString(param.m_ParamValue) + "'");
                }
                else
                {
                    strCurrentQuery = strCurrentQuery.Replace("@" + i, ABConvert.ToString(param.m_ParamValue));
                }
            }

            return strCurrentQuery;
        }


        /// <summary>
        /// Opens a connection for the database type and returns it, or returns null with error set
        /// to the exception message after logging it. The caller owns the connection and must close
        /// it.
        /// </summary>
        private static MySqlConnection GetConnection(APIExtendedData apiData,DatabaseType dbType, ReadWriteMode read_write, out string error)
        {
            MySqlConnection sqlConnection = null;
            error = "";

            try
            {
                string dbname = string.Empty;
                // Static, Support and AbSupport map to fixed schema names. Online reads apiData,
                // so apiData must be non-null for Online. Any other type leaves the name empty.
                switch (dbType)
                {
                    case DatabaseType.Static:
                        dbname = "enterprise";
                        break;
                    case DatabaseType.Support:
                        dbname = "support";
                        break;
                    case DatabaseType.AbSupport:
                        dbname = "absupport";
                        break;
                    case DatabaseType.Online:
                        // In offline mode, a non-blank offline_db_name wins; otherwise db_name is
                        // used.
                        if (offlineparameters.offlinemode == true && string.IsNullOrWhiteSpace(apiData.offline_db_name) == false)
                        {
                            dbname = apiData.offline_db_name;
                        }
                        else
                        {
                            dbname = apiData.db_name;
                        }
                        break;
                }
                sqlConnection = new MySqlConnection(GetConnectionString(dbType, dbname, read_write));
                sqlConnection.Open();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex);
                return null;
            }

            return sqlConnection;
        }

        /// <summary>
        /// Combines the server settings for the read or write side with the database name into one
        /// connection string.
        /// </summary>
        internal static string GetConnectionString(DatabaseType dbType, string dbname, ReadWriteMode read_write)
        {
            ABServerConnectionInfo dbInfo = GetServerInfo(read_write);

            if (offlineparameters.offlinemode == false)
            {
                // Outside offline mode, an Online database is sent to the per-database server
                // lookup below when the configured server name is blank, null, or one of the two
                // addresses listed. In offline mode the configured server is always kept.
                if (string.IsNullOrWhiteSpace(dbInfo.server_name) || dbInfo.server_name == "100.64.117.201" || dbInfo.server_name == "100.64.144.41")
                {
                    if (dbType == DatabaseType.Online)
                    {
                        dbInfo = GetFentemexOnlineServerInfo(dbname);
                    }
                }
            }

            // Convert Zero Datetime makes zero dates, such as the 0000-00-00 00:00:00 written by
            // CheckAndModifyParametersForQuery, read back as DateTime.MinValue instead of failing.
            // Allow User Variables lets query text use @-prefixed session variables without the
            // connector treating them as unbound parameters.
            return "SERVER=" + dbInfo.server_name + ";PORT=" + dbInfo.port + ";DATABASE=" + dbname + ";UID=" + dbInfo.user_id + ";PASSWORD=" + dbInfo.password
                + ";Convert Zero Datetime = True;SslMode=None;Allow User Variables=True;"; // SslMode=None keyword and value avoid unnecessary error message Server has sent 1 notes after EOF 
        }

        /// <summary>
        /// Server details for an Online database, chosen by its name. The port is fixed at 3306 and
        /// the credentials come from online_db_user_id and online_db_password.
        /// </summary>
        internal static ABServerConnectionInfo GetFentemexOnlineServerInfo(string dbname)
        {
            ABServerConnectionInfo dbInfo = new ABServerConnectionInfo();
            dbInfo.port = "3306";
            dbInfo.user_id = ConfigurationManager.AppSettings["online_db_user_id"];
            dbInfo.password = ConfigurationManager.AppSettings["online_db_password"];

            switch (dbname)
            {
                // The names in this case list go to HostedDBServer1, so a database moved to that
                // server has to be added here.
                case "abdemos":
                case "obvofen":
                case "renmelix":
                case "ab001":
                case "ab002":
                case "ab003":
                case "ab004":
                case "ab005":
                case "ab006":
                case "ab007":
                case "ab008":
                case "ab009":
                case "ab010":
                case "ab011":
                case "ab012":
                case "ab013":
                case "ab014":
                case "ab015":
                case "ab016":
                case "ab017":
                case "ab018":
                case "bdump001":
                case "bdump002":
                case "bdump003":
                case "bdump005":
                case "bdump006":
                case "bdump007":
                case "bdump008":
                case "bdump020":
                    dbInfo.server_name = ServiceBaseURL.HostedDBServer1;
                    break;
                // t001 goes to localhost and also swaps in local_db_password.
                case "t001":
                    dbInfo.server_name = "localhost";
                    dbInfo.password = ConfigurationManager.AppSettings["local_db_password"];
                    break;
                default:
                    // Every other name, including an empty one, goes to HostedDBServer2.
                    dbInfo.server_name = ServiceBaseURL.HostedDBServer2;
                    break;
            }
            return dbInfo;
        }

        private static ABServerConnectionInfo GetServerInfo(ReadWriteMode read_write)
        {
            ABServerConnectionInfo dbInfo = new ABServerConnectionInfo();

            // Any mode other than Read takes the write settings. A missing key leaves its field
            // null, and GetConnectionString treats a null server name like a blank one for Online.
            if (read_write == ReadWriteMode.Read)
            {
                dbInfo.port = ConfigurationManager.AppSettings["readport"];
                dbInfo.user_id = ConfigurationManager.AppSettings["readuser_id"];
                dbInfo.password = ConfigurationManager.AppSettings["readpassword"];
                dbInfo.server_name = ConfigurationManager.AppSettings["readserver_name"];
            }
            else
            {
                dbInfo.port = ConfigurationManager.AppSettings["writeport"];
                dbInfo.user_id = ConfigurationManager.AppSettings["writeuser_id"];
                dbInfo.password = ConfigurationManager.AppSettings["writepassword"];
                dbInfo.server_name = ConfigurationManager.AppSettings["writeserver_name"];
            }
            return dbInfo;
        }

        /// <summary>
        /// A null connection is ignored, because GetConnection returns null on failure. Close
        /// errors are logged and swallowed, so a finally block cannot replace the method's result
        /// or original exception.
        /// </summary>
        private static void CloseConnection(APIExtendedData apiData, MySqlConnection sqlConnection)
        {
            if (sqlConnection == null)
            {
                return;
            }
            try
            {
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Used on SetData's early returns to close every connection opened so far, including those
        /// that have already begun a transaction.
        /// </summary>
        private static void CloseConnections(APIExtendedData apiData, Dictionary<DatabaseType, QuerySet> mapQuerySetToDB)
        {
            foreach (QuerySet querySet in mapQuerySetToDB.Values)
            {
                CloseConnection(apiData, querySet.connection);
            }
        }
        #endregion


        #region Set Methods

        /// <summary>
        /// Takes the list of all queries to be set at a time and executes all of them together in a transaction
        /// </summary>
        /// <param name="lstSetDataInfo"> list of all set queries with relevant parameters</param>
        /// <returns> success or failure based on execution of query</returns>
        internal static ABServiceRetObject SetData(APIExtendedData apiData, List<SetDataInfo> lstSetDataInfo)
        {

            // The MDB check comes before the empty-list check, so in that mode even an empty list
            // goes to SetDataMDB.
            if (offlineparameters.isMDBDataModeforService())
            {
                return DataAccessMDB.SetDataMDB(apiData, lstSetDataInfo);
            }

            int result = 0;
            // Only its generic "Error" text is used, as the log message on the early-return paths.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.HandledException, "Error");

            if (lstSetDataInfo == null || lstSetDataInfo.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.HandledException, "Query List is empty");
            }

            FABUtilityService.SetThreadCulture();

            // One QuerySet per database type: a single write connection, one transaction on it,
            // and that database's statements in the order given.
            Dictionary<DatabaseType, QuerySet> mapQuerySetToDB = new Dictionary<DatabaseType, QuerySet>();

            string dbError = "";

            // This first pass validates every statement and opens connections before anything
            // runs, so a bad query or parameter stops the batch with nothing executed.
            foreach (SetDataInfo objSetDataInfo in lstSetDataInfo)
            {
                if (string.IsNullOrWhiteSpace(m_ListSetSubQuery[objSetDataInfo.setQuerySubType].MYSqlQuery))
                {
                    ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), retObject.Message);
                    CloseConnections(apiData, mapQuerySetToDB);
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Empty Query for " + objSetDataInfo.setQuerySubType.ToString());
                }

                int seq;
                // Also rewrites the parameter values in place, and the execution loop binds the
                // rewritten values. A non-UTC DateTime makes it throw instead of returning an
                // index.
                if ((seq = CheckAndModifyParametersForQuery(objSetDataInfo.objParameters)) != 0)
                {
                    ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), "Problem with input parameters. Seq " + seq + " Value: " + ABConvert.ToString(objSetDataInfo.objParameters[seq - 1].m_ParamValue));
                    CloseConnections(apiData, mapQuerySetToDB);
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Problem with input parameters. Seq " + seq + " Value: " + ABConvert.ToString(objSetDataInfo.objParameters[seq - 1].m_ParamValue));
                }

                // A connection is opened the first time a database type appears. Its entry is
                // added first, and CloseConnection ignores the entry's connection while it is
                // still null.
                if (mapQuerySetToDB.ContainsKey(objSetDataInfo.dbType) == false)
                {
                    mapQuerySetToDB.Add(objSetDataInfo.dbType, new QuerySet());

                    MySqlConnection con = GetConnection(apiData, objSetDataInfo.dbType, ReadWriteMode.Write, out dbError);

                    if (string.IsNullOrWhiteSpace(dbError) == false)
                    {
                        ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), retObject.Message);
                        CloseConnections(apiData, mapQuerySetToDB);
                        return new ABServiceRetObject(APIReturnCode.HandledException, dbError);
                    }
                    if (con == null)
                    {
                        ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), retObject.Message);
                        CloseConnections(apiData, mapQuerySetToDB);
                        return new ABServiceRetObject(APIReturnCode.HandledException, "Unable to connect to data base " + objSetDataInfo.dbType.ToString());
                    }



                    mapQuerySetToDB[objSetDataInfo.dbType].connection = con;
                    // The transaction begins at once, so every later statement for this database
                    // runs inside it.
                    mapQuerySetToDB[objSetDataInfo.dbType].trans = con.BeginTransaction();
                    mapQuerySetToDB[objSetDataInfo.dbType].lstSetDataInfo = new List<SetDataInfo>();
                }
                mapQuerySetToDB[objSetDataInfo.dbType].lstSetDataInfo.Add(objSetDataInfo);
            }


            string strCurrentQuery = "";
            SetQuerySubType setQuerySubType = SetQuerySubType.None;
            SetDataInfo objCurrentSetDataInfo = null;

            String formated_query = "";
            try
            {
                // Statements run grouped by database: all of one database type, then the next.
                // Their order is kept only within one database.
                foreach (DatabaseType key1 in mapQuerySetToDB.Keys)
                {
                    foreach (SetDataInfo dt in mapQuerySetToDB[key1].lstSetDataInfo)
                    {
                        strCurrentQuery = m_ListSetSubQuery[dt.setQuerySubType].MYSqlQuery;
                        strCurrentQuery = strCurrentQuery.Replace("[image]", "image");
                        setQuerySubType = dt.setQuerySubType;
                        objCurrentSetDataInfo = dt;

                        // A statement starting with "if not exists" is not sent as is.
                        // GetInsertOrUpdateQuery runs its check on this connection and returns
                        // either the insert or the update part, which then goes through the same
                        // parameter handling.
                        if (strCurrentQuery.Trim().StartsWith("if not exists", StringComparison.CurrentCultureIgnoreCase) == true)
                        {
                            strCurrentQuery = GetInsertOrUpdateQuery(strCurrentQuery, mapQuerySetToDB[key1].connection, dt.objParameters, mapQuerySetToDB[key1].trans);
                        }


                        if (dt.objParameters != null)
                        {
                            // Descending order so that @10 is replaced before @1.
                            for (int i = dt.objParameters.Length - 1; i >= 0; i--)
                            {
                                QueryParamML param = dt.objParameters[i];
                                if (param.m_ParamType == ParamTypeML.ReplaceInQuery)
                                {
                                    strCurrentQuery = strCurrentQuery.Replace("@" + i, ABConvert.ToString(param.m_ParamValue));
                                }
                            }
                        }

                        MySqlCommand commDelete = new MySqlCommand(strCurrentQuery, mapQuerySetToDB[key1].connection, mapQuerySetToDB[key1].trans);

                        //add parameters to command
                        if (dt.objParameters != null)
                        {
                            // Same index rule as in GetData. In addition, a Date or DateTime equal
                            // to DBMinimumDate and an empty Guid are bound as DB NULL.
                            int i = 0;
                            foreach (QueryParamML param in dt.objParameters)
                            {
                                if (param.m_ParamType == ParamTypeML.ReplaceInQuery)
                                {
                                    i++;
                                    continue;
                                }
                                if (param.m_ParamType == ParamTypeML.Date || param.m_ParamType == ParamTypeML.DateTime)
                                {
                                    if (ABConvert.ToDateTime(param.m_ParamValue) == ABConvert.DBMinimumDate)
                                    {
                                        commDelete.Parameters.AddWithValue("@" + i, System.DBNull.Value);
                                        i++;
                                        continue;
                                    }
                                }

                                if (param.m_ParamType == ParamTypeML.Guid && ABConvert.ToGuid(param.m_ParamValue) == Guid.Empty)
                                {
                                    commDelete.Parameters.AddWithValue("@" + i, System.DBNull.Value);
                                }
                                else
                                {
                                    commDelete.Parameters.AddWithValue("@" + i, param.m_ParamValue);
                                }
                                i++;
                            }
                        }


                        // The literal copy is built before execution, so the profiler, the tracing
                        // file and any error message show the statement that was about to run.
                        formated_query = GetQuery(strCurrentQuery, objCurrentSetDataInfo.objParameters);

                        string profiler_query = Environment.NewLine + "                     " + dt.setQuerySubType.ToString() + "            " + DateTime.Now + Environment.NewLine
                            + formated_query + Environment.NewLine
                            + "---------------------------------------------------------------------------------------------------------------------------------------------------------------------";

                        // The profiler text holder takes precedence. Otherwise, online and with
                        // apiData present, IsQueryTracing returns a company code when tracing is
                        // on, and the statement is appended to the Query_<code> file in the
                        // tracing log folder.
                        if (offlineparameters.profiler_query != null)
                        {
                            offlineparameters.profiler_query.Text += profiler_query;
                        }
                        else if (offlineparameters.offlinemode == false && apiData != null)
                        {
                            DateTime tracing_date;
                            string tracing_company_code = ServerLocalStaticData.IsQueryTracing(apiData.company_id, out tracing_date);
                            if (!string.IsNullOrWhiteSpace(tracing_company_code))
                            {
                                System.IO.File.AppendAllText(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Logs_QueryTracing) + @"\" + "Query_" + tracing_company_code, profiler_query);
                            }
                        }

                        // The counts from all statements are summed: two statements affecting 2
                        // and 3 rows give "5 rows affected."
                        result += commDelete.ExecuteNonQuery();

                    }
                }
                // Commits only after every statement on every database has run. Each database has
                // its own transaction, and they are committed one after another.
                foreach (DatabaseType dbType in mapQuerySetToDB.Keys)
                {
                    mapQuerySetToDB[dbType].trans.Commit();
                }
            }
            catch (MySqlException ex)
            {
                // Only MySqlException is handled here. Other exceptions leave the method after the
                // finally block closes the connections.
                result = -1;

                foreach (DatabaseType dbType in mapQuerySetToDB.Keys)
                {
                    // Attempt to roll back the transaction.
                    try
                    {
                        // Rollback errors are ignored, since the transaction may already have
                        // ended.
                        mapQuerySetToDB[dbType].trans.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        // Do nothing here; transaction is not active.
                    }
                }

                string error = string.Empty;
                string schema_error = string.Empty;

                // MySQL error 1451 is raised when a foreign key that still references a row
                // refuses its delete or update. It is returned as a short message with the failing
                // statement and is not logged.
                if (ex.Number == 1451)
                {
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Reference exists cannot delete: " + formated_query);
                }

                // Two texts are built. error goes to the log and gains the literal query, the
                // inner exception, the source, a stack trace on packet-size errors, and the
                // platform. schema_error is returned to the caller with only the sub-type, query,
                // message and platform.
                error = "Exception in query: " + setQuerySubType.ToString() + " " + formated_query + Environment.NewLine + ex.Message.ToString() + Environment.NewLine;
                schema_error = "Exception in query: " + setQuerySubType.ToString() + " " + formated_query + Environment.NewLine + ex.Message.ToString() + Environment.NewLine;

                if (objCurrentSetDataInfo != null)
                {
                    error += GetQuery(strCurrentQuery, objCurrentSetDataInfo.objParameters);
                }
                if (ex.InnerException != null)
                {
                    error += Environment.NewLine + " Inner Exception: " + ex.InnerException.Message;
                }
                else
                {
                    error += Environment.NewLine + " Inner Exception: " + "NULL ";
                }
                error += Environment.NewLine + " Source: " + ex.Source;
                if (error.ToUpper().Contains("MAX_ALLOWED_PACKET") == true)
                {
                    error += Environment.NewLine + " Stack Trace: " + ex.StackTrace;
                }

                // add only platform info
                if (apiData != null)
                {
                    // The platform label comes from the client type, with a fallback that matches
                    // api_key against one fixed key.
                    if (apiData.GetClientType() == ABClientType.Desktop)
                    {
                        schema_error += Environment.NewLine + " Platform: Desktop";
                        error += Environment.NewLine + " Platform: Desktop";
                    }
                    else if (apiData.GetClientType() == ABClientType.Mobile)
                    {
                        schema_error += Environment.NewLine + " Platform: Mobile";
                        error += Environment.NewLine + " Platform: Mobile";
                    }
                    else if (apiData.GetClientType() == ABClientType.Web)
                    {
                        schema_error += Environment.NewLine + " Platform: Web";
                        error += Environment.NewLine + " Platform: Web";
                    }
                    else if (apiData.api_key == "<WEB2_API_KEY>")
                    {
                        schema_error += Environment.NewLine + " Platform: Web 2";
                        error += Environment.NewLine + " Platform: Web 2";
                    }
                }
                // Logged with null apiData, so no caller context is attached to the entry.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, error);
                return new ABServiceRetObject(APIReturnCode.HandledException, schema_error);

            }
            finally
            {
                // Runs after commit, after rollback, and on the 1451 return alike, closing every
                // connection in the map.
                foreach (DatabaseType dbType in mapQuerySetToDB.Keys)
                {
                    CloseConnection(apiData, mapQuerySetToDB[dbType].connection);
                }
            }

            return new ABServiceRetObject(APIReturnCode.Success, result + " rows affected.");
        }
        #endregion

        internal static ABServiceRetObject ExecuteCommands(APIExtendedData apiData, List<FABUtilityService.DynamicQuery> lstQuery)
        {
            int result = 0;
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.HandledException, "Error");

            if (lstQuery == null || lstQuery.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.HandledException, "Query List is empty");
            }

            FABUtilityService.SetThreadCulture();

            string dbError = "";

            MySqlConnection con = GetConnection(apiData,DatabaseType.Online, ReadWriteMode.Write, out dbError);

            if (string.IsNullOrWhiteSpace(dbError) == false)
            {
                ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), dbError);
                return new ABServiceRetObject(APIReturnCode.HandledException, "Unable to connect to data base " + dbError);
            }
            if (con == null)
            {
                ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), retObject.Message);
                return new ABServiceRetObject(APIReturnCode.HandledException, "Unable to connect to data base ");
            }

            string strCurrentQuery = "";
            MySqlTransaction trans = null;

            try
            {
                trans = con.BeginTransaction();

                foreach (FABUtilityService.DynamicQuery objQuery in lstQuery)
                {
                    MySqlCommand commDynamic = new MySqlCommand(objQuery.query, con);
                    int i = 0;
                    foreach (QueryParamML param in objQuery.lstObjParam)
                    {
                        // Same rule as SetData: dates equal to DBMinimumDate and empty Guids
                        // become DB NULL.
                        if (param.m_ParamType == ParamTypeML.Date || param.m_ParamType == ParamTypeML.DateTime)
                        {
                            if (ABConvert.ToDateTime(param.m_ParamValue) == ABConvert.DBMinimumDate)
                            {
                                commDynamic.Parameters.AddWithValue("@" + i, System.DBNull.Value);
                                i++;
                                continue;
                            }
                        }
                        if (param.m_ParamType == ParamTypeML.Guid && ABConvert.ToGuid(param.m_ParamValue) == Guid.Empty)
                        {
                            commDynamic.Parameters.AddWithValue("@" + i, System.DBNull.Value);
                        }
                        else
                        {
                            commDynamic.Parameters.AddWithValue("@" + i, param.m_ParamValue);
                        }
                        i++;
                    }

                    // Keeps a literal copy of the current statement so the error message shows the
                    // one that failed.
                    strCurrentQuery = GetQuery(objQuery.query, objQuery.lstObjParam.ToArray());
                    result += commDynamic.ExecuteNonQuery();

                }
                trans.Commit();
            }
            catch (MySqlException ex)
            {
                result = -1;
                trans.Rollback();

                string error = "";
                // Unlike SetData, the 1451 message here does not include the statement.
                if (ex.Number == 1451)
                {
                    return new ABServiceRetObject(APIReturnCode.HandledException, "Reference exists cannot delete");
                }

                error = DateTime.Now + " Exception in query: " + ex.Message.ToString() + Environment.NewLine;
                error += strCurrentQuery;

                if (ex.InnerException != null)
                {
                    error += Environment.NewLine + " Inner Exception: " + ex.InnerException.Message;
                }
                else
                {
                    error += Environment.NewLine + " Inner Exception: " + "NULL ";
                }
                error += Environment.NewLine + " Source: " + ex.Source;
                if (error.ToUpper().Contains("MAX_ALLOWED_PACKET") == true)
                {
                    error += Environment.NewLine + " Stack Trace: " + ex.StackTrace;
                }

                // Frames the text with newlines and a dashed line before returning it.
                error = Environment.NewLine + error + Environment.NewLine + "-----------------------------------------------------------";

                return new ABServiceRetObject(APIReturnCode.HandledException, error);
            }
            finally
            {
                CloseConnection(apiData, con);
            }
            return new ABServiceRetObject(APIReturnCode.Success, result + " rows affected.");
        }

        /// <summary>
        /// Handle the insert or update queries coming from the generated reports
        /// </summary>
        /// <param name="strCurrentQuery"> query which is currently getting executed</param>
        /// <param name="con"> connection on which the check query is executed</param>
        /// <param name="objParameters"> parameters of the query</param>
        /// <param name="sqlTransaction"> current transaction</param>
        /// <returns></returns>
        private static string GetInsertOrUpdateQuery(string strCurrentQuery, MySqlConnection con, QueryParamML[] objParameters, MySqlTransaction sqlTransaction)
        {
            //"IF not exists (select description_id from descriptions where user_defined_name = 'Salesman') THEN insert into descriptions (username, active) values (@0, 1); ELSE update descriptions set username = @0 where user_defined_name = 'Salesman'; END IF;"
            String checkQuery = string.Empty;
            // The split follows the example in the comment above. Text before the first " then "
            // is the check, text between " then " and the first " else " is the insert, and the
            // rest, minus its END IF, is the update.
            String query = string.Empty;
            String updateQuery = string.Empty;
            try
            {
                string mainQuery = strCurrentQuery;
                // Removes every "if not exists", in any letter case, leaving "(select ...) THEN
                // ... ELSE ... END IF;".
                mainQuery = System.Text.RegularExpressions.Regex.Replace(mainQuery, @"if not exists", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                // The keywords are found with a space on each side. If " then " or " else " is
                // missing, IndexOf returns -1, Substring throws, and the catch logs and rethrows.
                checkQuery = mainQuery.Substring(0, mainQuery.IndexOf(" then ", StringComparison.CurrentCultureIgnoreCase));
                mainQuery = mainQuery.Substring(mainQuery.IndexOf(" then ", StringComparison.CurrentCultureIgnoreCase) + 6);

                // For the example, query becomes "insert into descriptions (username, active)
                // values (@0, 1);" and updateQuery starts at "update descriptions".
                query = mainQuery.Substring(0, mainQuery.IndexOf(" else ", StringComparison.CurrentCultureIgnoreCase));
                updateQuery = mainQuery.Substring(mainQuery.IndexOf(" else ", StringComparison.CurrentCultureIgnoreCase) + 6);
                // Strips a trailing "end if", with or without a semicolon and surrounding
                // whitespace, and only at the very end.
                updateQuery = System.Text.RegularExpressions.Regex.Replace(updateQuery, @"\s*end\s+if\s*;?\s*$", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

              

                // Only the check text gets its ReplaceInQuery values here. SetData inlines them
                // into the chosen branch afterwards.
                for (int i = (objParameters.Length - 1); i >= 0; i--)
                {
                    if (objParameters[i].m_ParamType == ParamTypeML.ReplaceInQuery && checkQuery.Contains("@" + i))
                    {
                        checkQuery = checkQuery.Replace("@" + i, objParameters[i].m_ParamValue + "");
                    }
                }

                MySqlDataAdapter adapter = new MySqlDataAdapter(checkQuery, con);

                // Binds only the parameters the check text mentions, converting by type: Guid and
                // String as strings, Int as Int32, Date and DateTime as formatted strings,
                // anything else raw.
                for (int i = 0; i < objParameters.Length; i++)
                {
                    if (objParameters[i].m_ParamType == ParamTypeML.ReplaceInQuery || checkQuery.Contains("@" + i) == false)
                    {
                        continue;
                    }

                    object value;
                    if (objParameters[i].m_ParamType == ParamTypeML.Guid || objParameters[i].m_ParamType == ParamTypeML.String)
                    {
                        value = ABConvert.ToString(objParameters[i].m_ParamValue);
                    }
                    else if (objParameters[i].m_ParamType == ParamTypeML.Int)
                    {
                        value = ABConvert.ToInt32(objParameters[i].m_ParamValue);
                    }
                    else if (objParameters[i].m_ParamType == ParamTypeML.Date || objParameters[i].m_ParamType == ParamTypeML.DateTime)
                    {
                        value = ABConvert.ToDateTimeString(objParameters[i].m_ParamValue);
                    }
                    else
                    {
                        value = objParameters[i].m_ParamValue;
                    }

                    adapter.SelectCommand.Parameters.AddWithValue("@" + i, value);
                }
                DataSet objDS = new DataSet();
                adapter.Fill(objDS);
                // Update is chosen only when the first cell of the first row converts to an
                // integer above zero. No table, no row, or a value of zero or less gives the
                // insert. A check written as a count therefore picks update when a match exists.
                if (objDS == null)
                {
                    return string.Empty;
                }
                else if (objDS.Tables.Count == 0 || objDS.Tables[0].Rows.Count == 0 || ABConvert.ToInt32(objDS.Tables[0].Rows[0][0]) <= 0)
                {
                    return query;
                }
                else
                {
                    return updateQuery;
                }
            }
            catch (Exception ex)
            {
                // Rethrown after logging the check text, so SetData's rollback handling still sees
                // a database failure.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, checkQuery);
                throw;
            }
        }

        /// <summary>
        /// Validates and normalizes all the parameters of a single query
        /// </summary>
        /// <param name="objParameters"> all the parameters of a single query</param>
        /// <returns> 0 when all the parameters are all right, otherwise the 1-based position of the first invalid parameter</returns>
        internal static int CheckAndModifyParametersForQuery(QueryParamML[] objParameters)
        {
            // A null array counts as valid.
            if (objParameters == null)
            {
                return 0;
            }
            // imptyidx is the 1-based position of the current parameter. It is incremented only
            // after a parameter passes, so it is the index returned on the first failure.
            int imptyidx = 1;
            foreach (QueryParamML param in objParameters)
            {
                switch (param.m_ParamType)
                {
                    // Guid: a blank value becomes null and is accepted. Any other value must parse
                    // in "D" format, 32 hex digits in hyphen-separated groups; on failure it is
                    // set to null and its position returned. Valid values are trimmed and
                    // lower-cased.
                    case ParamTypeML.Guid:
                        string strGuid = ABConvert.ToString(param.m_ParamValue);
                        if (string.IsNullOrWhiteSpace(strGuid))
                        {
                            param.m_ParamValue = null;
                            break;
                        }

                        Guid tempGuid;
                        if (Guid.TryParseExact(strGuid, "D", out tempGuid) == false)
                        {
                            param.m_ParamValue = null;
                            return imptyidx;
                        }

                        param.m_ParamValue = strGuid.Replace("'", "").Trim().ToLower();
                        break;

                    // MD5ID: a blank value becomes null. Otherwise the text must be exactly 32
                    // characters; only the length is checked. Single quotes are removed.
                    case ParamTypeML.MD5ID:
                        string strMD5ID = ABConvert.ToString(param.m_ParamValue);
                        if (string.IsNullOrWhiteSpace(strMD5ID))
                        {
                            param.m_ParamValue = null;
                            break;
                        }

                        if (strMD5ID.Length != 32)
                        {
                            param.m_ParamValue = null;
                            return imptyidx;
                        }

                        param.m_ParamValue = strMD5ID.Replace("'", "");
                        break;


                    // Date: DBMinimumDate or DateTime.MinValue becomes the zero date string. Other
                    // values lose their time of day, so any value at 14:30 becomes 00:00:00 on the
                    // same day.
                    case ParamTypeML.Date:
                        DateTime dt = ABConvert.ToDateTime(param.m_ParamValue);
                        if (dt == DBMinimumDate || dt == DateTime.MinValue)
                        {
                            param.m_ParamValue = "0000-00-00 00:00:00";
                            break;
                        }

                        param.m_ParamValue = dt.ToString("yyyy-MM-dd 00:00:00");

                        break;

                    // DateTime: the same zero-date rule applies. Any other value must have Kind
                    // Utc, so a Local or Unspecified value throws instead of returning a position.
                    // It is then formatted to whole seconds, dropping fractions.
                    case ParamTypeML.DateTime:
                        DateTime dt2 = ABConvert.ToDateTime(param.m_ParamValue);
                        if (dt2 == DBMinimumDate || dt2 == DateTime.MinValue)
                        {
                            param.m_ParamValue = "0000-00-00 00:00:00";
                        }
                        else
                        {
                            if (dt2.Kind != DateTimeKind.Utc)
                            {
                                throw new Exception("DateTime kind is not UTC");
                            }

                            param.m_ParamValue = dt2.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        break;
                }
                // Types not listed in the switch pass through unchanged and only advance the
                // position.
                imptyidx++;
            }
            return 0;
        }
    }
}
