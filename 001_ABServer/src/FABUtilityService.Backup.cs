/*
 * Provides server-side helpers for printing, passwords, lookups and company backups.
 * GetDigitalSignatureInfo reads where a signature goes on a print format and caches the company
 * certificate on disk. CustomizeDatasetForBarcode repeats rows so each label gets its own row, and
 * ValidatePasswordPolicy checks a password against the stored policy. BackupTables builds one SQL
 * script in memory with GetRowDataQuery formatting each row. BackupCompanyData instead opens a
 * MySQL connection and writes each company table to CSV in pages through BackupTableData,
 * WriteHeaders, WriteRows and FormatValue. It then compresses the folder and either mails a
 * download link or returns the archive bytes.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ABServer;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        #region digital signature
        /// <summary>
        /// Returns a response filled only as far as the data allows, stopping at the first missing
        /// piece. A null apiData gives an empty response. An invalid format id or a missing
        /// placement row leaves only the city name set. Only ENTERPRISE_LEVEL sets
        /// print_digital_signature to true. COMPANY_LEVEL fills pfx_password and makes sure the
        /// company .pfx file exists on disk. Any other setting returns just the placement values.
        /// </summary>
        internal static ABPrintDocumentDigitalSignatureResponse GetDigitalSignatureInfo(APIExtendedData apiData, ABPrintMenuMaster vtype, string format_id, string location_city_name)
        {
            ABPrintDocumentDigitalSignatureResponse rpt_digital_sign = new ABPrintDocumentDigitalSignatureResponse();

            if (apiData == null)
            {
                return rpt_digital_sign;
            }

            // The caller's city wins unless it is null or whitespace, in which case the company
            // address city is used. This runs before the format id check, so even early returns
            // carry a city name.
            string city_name = !string.IsNullOrWhiteSpace(location_city_name) ? location_city_name : ServerStatic.GetCompanyBasicSetup(apiData).address.city_name;
            rpt_digital_sign.location_city_name = city_name;

            AbICompanyGeneralSetup cp = ServerStatic.GetCompanyGeneralSetup(apiData);

            // Only a well-formed GUID format id moves on to the database lookups. Otherwise the
            // response holds just the city name.
            if (!AbValidateData.IsValidGUID(format_id)) { return rpt_digital_sign; }

            string error = "";
            // The placement row is matched on enterprise, company, the hash code of vtype as
            // object_id, and the format id. Only the first returned row is read.
            DataSet ds = FABDataService.GetMisc(apiData, "select xlocation, ylocation, d_height, d_width " +
    " from con_print_configuration_digi_sign " +
    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
    " and object_id = " + vtype.GetHashCode() + " and format_id = '" + format_id + "'", 
                DatabaseType.Online, out error);
            if (AbValidateData.IsNotValidDataSet(ds)) { return rpt_digital_sign; }
            DataRow dr_digi_sign = ds.Tables[0].Rows[0];

            rpt_digital_sign.x_location = ABConvert.ToInt32(dr_digi_sign["xlocation"]);
            rpt_digital_sign.y_location = ABConvert.ToInt32(dr_digi_sign["ylocation"]);
            rpt_digital_sign.height = ABConvert.ToInt32(dr_digi_sign["d_height"]);
            rpt_digital_sign.width = ABConvert.ToInt32(dr_digi_sign["d_width"]);

            if (cp.digital_signature_required == ABDigitalSignature.ENTERPRISE_LEVEL)
            {
                rpt_digital_sign.print_digital_signature = true;
            }
            else if (cp.digital_signature_required == ABDigitalSignature.COMPANY_LEVEL)
            {
                // The certificate is cached as the company id plus .pfx under the digital-sign
                // service directory. Whether that file exists decides between writing it from the
                // database and just reading the password.
                string file_path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.DIGITAL_SIGN) + @"\" + apiData.company_id + ".pfx";
                if (!File.Exists(file_path))
                {
                    // Runs only when the cached file is absent. It loads both the stored file
                    // content and the encrypted password. Blank file_data returns without a
                    // password and without writing a file.
                    ds = FABDataService.GetMisc(apiData, "select file_data, file_pass " +
    " from con_setup_digi_sign " +
    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out error);
                    if (AbValidateData.IsNotValidDataSet(ds)) { return rpt_digital_sign; }
                    dr_digi_sign = ds.Tables[0].Rows[0];

                    if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr_digi_sign["file_data"]))) { return rpt_digital_sign; }
                    // The password is decrypted before the file bytes are decoded and saved, so
                    // the response returned after saving already carries it.
                    rpt_digital_sign.pfx_password = ABConvert.Decrypt(ABConvert.ToString(dr_digi_sign["file_pass"]));

                    // file_data is stored as base64 text. Convert.FromBase64String throws
                    // FormatException on text that is not valid base64, and nothing in this method
                    // catches it.
                    byte[] file_bytes = Convert.FromBase64String(ABConvert.ToString(dr_digi_sign["file_data"]));
                    if (file_bytes == null) { return rpt_digital_sign; }

                    SaveFile(file_path, file_bytes);
                    File.Exists(file_path);
                    return rpt_digital_sign;
                }

                // When the certificate is already on disk, only the encrypted password is read and
                // decrypted.
                ds = FABDataService.GetMisc(apiData, "select file_pass " +
    " from con_setup_digi_sign " +
    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out error);
                if (AbValidateData.IsNotValidDataSet(ds)) { return rpt_digital_sign; }
                dr_digi_sign = ds.Tables[0].Rows[0];
                rpt_digital_sign.pfx_password = ABConvert.Decrypt(ABConvert.ToString(dr_digi_sign["file_pass"]));
            }
            return rpt_digital_sign;
        }
        #endregion

        #region Print

        /// <summary>
        /// Sets the printing thread's culture to hi-IN just before output. Number and date
        /// formatting done later on that thread follows that culture.
        /// </summary>
        private static void Report_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("hi-IN");
        }

        /// <summary>
        /// Builds a PDF file name from the voucher number found in log_transaction. Example: vno
        /// "INV/12/15" gives "INV_12_15.pdf". It returns an empty string when apiData is null or no
        /// row matches.
        /// </summary>
        private static string GetFileName(APIExtendedData apiData, string voucher_id)
        {
            if (apiData == null)
            {
                return string.Empty;
            }

            string error = "";

            // Single quotes are removed because the id is pasted directly into the query text.
            voucher_id = voucher_id.Replace("'", "");
            DataSet ds = FABDataService.GetMisc(apiData, "select vno from log_transaction where vid = '" + voucher_id + "'", DatabaseType.Online, out error);

            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                return ABConvert.ToString(ds.Tables[0].Rows[0]["vno"]).Replace("/", "_") + ".pdf";
            }

            return string.Empty;
        }

        /// <summary>
        /// Every print document started through this handler is set to two copies.
        /// </summary>
        private static void PrintingSystem_StartPrint(object sender, DevExpress.XtraPrinting.PrintDocumentEventArgs e)
        {
            e.PrintDocument.PrinterSettings.Copies = 2;
        }

        /// <summary>
        /// Rewrites the first table in place so that each source row appears once per unit of
        /// quantity, giving one row per label. The quantity column is pack_qty for BARCODE prints,
        /// finish_qty for ITEM_PRODUCTION, and qty otherwise. If that column is missing, the
        /// dataset is left untouched.
        /// </summary>
        private static void CustomizeDatasetForBarcode(DataSet ds, ABPrintMenuMaster vtype, ABPrintType print_type)
        {
            if (ds == null || ds.Tables[0].Rows.Count <= 0) { return; }

            string qty_col_name = "qty";
            if (print_type == ABPrintType.BARCODE) { qty_col_name = "pack_qty"; }
            else if (vtype == ABPrintMenuMaster.ITEM_PRODUCTION) { qty_col_name = "finish_qty"; }

            if (!ds.Tables[0].Columns.Contains(qty_col_name)) { return; }

            // The copy must be taken before clearing the rows. After the clear it is the only
            // place the original values still exist.
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            // For production prints only the first row is kept and repeated. Example: finish_qty 3
            // gives three identical copies of row 0, and all other rows are dropped.
            if (vtype == ABPrintMenuMaster.ITEM_PRODUCTION)
            {
                int final_qty = ABConvert.ToInt32(dt.Rows[0][qty_col_name]);
                for (int idx = 1; idx <= final_qty; idx++)
                {
                    DataRow dr_new = ds.Tables[0].NewRow();
                    dr_new.ItemArray = dt.Rows[0].ItemArray;
                    ds.Tables[0].Rows.Add(dr_new);
                }
                return;
            }

            // Each row is repeated by its own quantity. A quantity of zero or less adds no copies,
            // so that row vanishes from the output.
            foreach (DataRow dr_detail in dt.Rows)
            {
                int qty = ABConvert.ToInt32(dr_detail[qty_col_name]);

                // Free quantity is added only when counting by qty, not by pack_qty or finish_qty.
                // Example: qty 4 and free_qty 1 produce five label rows.
                if (qty_col_name == "qty" && dt.Columns.Contains("free_qty"))
                {
                    qty += ABConvert.ToInt32(dr_detail["free_qty"]);
                }

                for (int idx = 1; idx <= qty; idx++)
                {
                    DataRow dr_new = ds.Tables[0].NewRow();
                    dr_new.ItemArray = dr_detail.ItemArray;
                    ds.Tables[0].Rows.Add(dr_new);
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks the rules in a fixed order: length, digits, special characters, then uppercase.
        /// It returns at the first failure, using the policy result object with
        /// PASS_VALIDATION_FAIL and a message. A policy minimum of zero or less switches that rule
        /// off. Success returns a fresh SUCCESS object, not the policy object.
        /// </summary>
        internal static ABServiceRetObject ValidatePasswordPolicy(string password)
        {
            int Numbercounter = 0;
            int SpecialCharCounter = 0;
            int UpperCaseCounter = 0;

            ABServiceRetObject pass_ret = FABConfigurationService.GetPasswordPolicy();
            // The policy arrives as JSON in JsonDataTable and is turned into an ABPasswordPolicy
            // before any rule is read.
            ABPasswordPolicy password_policy = ABConvert.JsonToClass(typeof(ABPasswordPolicy), pass_ret.JsonDataTable) as ABPasswordPolicy;

            if (password_policy.minimum_character_allowed > 0)
            {
                if (password.Length < password_policy.minimum_character_allowed)
                {
                    pass_ret.Message = "Password lenght is not correct";
                    pass_ret.ReturnCode = APIReturnCode.PASS_VALIDATION_FAIL;
                    return pass_ret;
                }
            }

            // Each character lands in at most one count, tested in the order digit, punctuation or
            // listed symbol, uppercase. $ ^ < > are named because char.IsPunctuation treats them
            // as symbols. Other symbols such as + or = count as nothing. Example: "Ab1$x" gives
            // one digit, one special and one uppercase.
            foreach (char c in password)
            {
                if (char.IsDigit(c))
                {
                    Numbercounter++;
                    continue;
                }
                else if (char.IsPunctuation(c) || c == '$' || c == '^' || c == '<' || c == '>')
                {
                    SpecialCharCounter++;
                    continue;
                }
                else if (char.IsUpper(c))
                {
                    UpperCaseCounter++;
                    continue;
                }
            }

            if (password_policy.minimum_numeric_allowed > 0)
            {
                if (Numbercounter < password_policy.minimum_numeric_allowed)
                {
                    pass_ret.Message = "Minimum numeric character policy voilation";
                    pass_ret.ReturnCode = APIReturnCode.PASS_VALIDATION_FAIL;
                    return pass_ret;

                }
            }

            if (password_policy.minimum_special_symbol_allowed > 0)
            {
                if (SpecialCharCounter < password_policy.minimum_special_symbol_allowed)
                {
                    pass_ret.Message = "Minimum Special character policy voilation";
                    pass_ret.ReturnCode = APIReturnCode.PASS_VALIDATION_FAIL;
                    return pass_ret;
                }
            }

            if (password_policy.minimum_upper_case_allowed > 0)
            {
                if (UpperCaseCounter < password_policy.minimum_upper_case_allowed)
                {
                    pass_ret.Message = "Minimum Upper case character policy voilation";
                    pass_ret.ReturnCode = APIReturnCode.PASS_VALIDATION_FAIL;
                    return pass_ret;
                }
            }

            return new ABServiceRetObject(APIReturnCode.SUCCESS);
        }

        /// <summary>
        /// Returns true only when the existence query returns a non-empty dataset. It returns false
        /// for NONE, a malformed id, a type with no table name, a query error or any exception.
        /// </summary>
        internal static bool IsIDExist(AbMenuMaster object_type, string id, DatabaseType db_type = DatabaseType.Online)
        {
            if (object_type == AbMenuMaster.NONE || !AbValidateData.IsValidGUID(id)) { return false; }
            ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.FAIL, "Error");

            string table_name = GetTableName(object_type, false);
            if (string.IsNullOrWhiteSpace(table_name)) { return false; }

            try
            {
                // The data context comes from a new FAIL return object rather than from any
                // caller-supplied context.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(rt);
                string error = string.Empty;

                DataSet ds = DataAccess.GetData(apiData, db_type, DataAccess.GetQuerySubType.IsIDExist, out error,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                        new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error)) { return false; }

                if (!ABConvert.IsEmptyDataSet(ds)) { return true; }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the code column of the first row that the GetParentCompanyCode query returns for
        /// apiData.company_id. Errors, no rows and exceptions all give an empty string.
        /// </summary>
        internal static string GetParentCompanyCode(APIExtendedData apiData)
        {
            ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.FAIL, "Error");

            try
            {
                string error = string.Empty;

                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetParentCompanyCode, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id));

                if (!string.IsNullOrWhiteSpace(error)) { return ""; }

                if (ABConvert.IsEmptyDataSet(ds)) { return ""; }

                return ABConvert.ToString(ds.Tables[0].Rows[0]["code"]);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Builds a MySQL dump-style script covering the company's rows and returns it as
        /// DocumentFile bytes. Data-database tables get a Delete followed by an INSERT. Enterprise
        /// tables get INSERT IGNORE with no delete. Any query error stops the build and returns
        /// FAIL with that error text. Exceptions are logged and returned as FAIL.
        /// </summary>
        internal static ABServiceRetObject BackupTables(APIExtendedData apiData, string tables_data_db, string tables_enterprise_db)
        {
            ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.FAIL, "Error");

            try
            {
                string error = string.Empty;
                StringBuilder sb = new StringBuilder();

                // These conditional comments save the session's character set, time zone, unique
                // and foreign key checks, SQL mode and notes into variables, then relax them so
                // tables load in any order. The closing block restores from the same variable
                // names, so the two blocks must stay paired.
                sb.AppendLine("/*!40101 SET @OLD_CHARACTER_SET_CLIENT=@@CHARACTER_SET_CLIENT */;");
                sb.AppendLine("/*!40101 SET @OLD_CHARACTER_SET_RESULTS=@@CHARACTER_SET_RESULTS */;");
                sb.AppendLine("/*!40101 SET @OLD_COLLATION_CONNECTION=@@COLLATION_CONNECTION */;");
                sb.AppendLine("/*!40101 SET NAMES utf8 */;");
                sb.AppendLine("/*!40103 SET @OLD_TIME_ZONE=@@TIME_ZONE */;");
                sb.AppendLine("/*!40103 SET TIME_ZONE='+00:00' */;");
                sb.AppendLine("/*!40014 SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0 */;");
                sb.AppendLine("/*!40014 SET @OLD_FOREIGN_KEY_CHECKS=@@FOREIGN_KEY_CHECKS, FOREIGN_KEY_CHECKS=0 */;");
                sb.AppendLine("/*!40101 SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='NO_AUTO_VALUE_ON_ZERO' */;");
                sb.AppendLine("/*!40111 SET @OLD_SQL_NOTES=@@SQL_NOTES, SQL_NOTES=0 */;" + Environment.NewLine + Environment.NewLine);


                // The table list comes from GetTablesNames, with the database name and the
                // caller's table list substituted into that query.
                DataSet ds_tables = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetTablesNames, out error,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, apiData.db_name),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, tables_data_db));

                foreach (DataRow dr_tables in ds_tables.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr_tables["table_name"]);

                    DataSet ds = null;

                    string company_id_condition = string.Empty;
                    // Picks the row filter for each table: enterprise-wide for the report view
                    // tables and ent_user, id for ent_company, and company_id for all others. The
                    // same string later feeds the Delete, so a restore removes exactly the set of
                    // rows it reinserts.
                    if (table_name == "con_report_view" || table_name == "con_report_view_column" || table_name == "ent_user")
                    {
                        company_id_condition = " And enterprise_id = '" + apiData.enterprise_id + "'";
                    }
                    else if (table_name == "ent_company")
                    {
                        company_id_condition = " And id = '" + apiData.company_id + "'";
                    }
                    else
                    {
                        company_id_condition = " And company_id = '" + apiData.company_id + "'";
                    }

                    ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetAllRecordsForTable, out error,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, company_id_condition));

                    if (!string.IsNullOrWhiteSpace(error)) { return new ABServiceRetObject(APIReturnCode.FAIL, error); }

                    // A table with no matching rows produces no statements at all, so a restore
                    // leaves that table's current rows in place.
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        string columns = string.Empty;

                        List<string> lstColumns = new List<string>();
                        foreach (DataColumn dc in ds.Tables[0].Columns)
                        {
                            columns = columns + dc.ColumnName + ",";
                            lstColumns.Add(dc.ColumnName);
                        }

                        if (lstColumns.Count > 0)
                        {
                            // Only the trailing comma is dropped. lstColumns keeps the same order,
                            // so the values from GetRowDataQuery line up with this column list.
                            columns = columns.Remove(columns.Length - 1);

                            sb.AppendLine("LOCK TABLES " + table_name + " WRITE;");
                            sb.AppendLine("/*!40000 ALTER TABLE " + table_name + " DISABLE KEYS */;");

                            // "where 1=1" lets the condition, which always starts with " And", be
                            // appended as is.
                            sb.AppendLine("Delete from " + table_name + " where 1=1 " + company_id_condition + ";");

                            sb.AppendLine("INSERT INTO " + table_name + " (" + columns + ") VALUES");
                            string rows = string.Empty;

                            foreach (DataRow dr_rec in ds.Tables[0].Rows)
                            {
                                // Each row becomes "(v1,v2,...)," on its own line. The next step
                                // swaps the last comma for a semicolon, making one multi-row
                                // INSERT. Example: two rows end as "(1,'a'),\n(2,'b');".
                                rows = rows + Environment.NewLine + "(" + GetRowDataQuery(lstColumns, ds.Tables[0].Columns, dr_rec) + "),";
                            }

                            rows = rows.Remove(rows.Length - 1) + ";";
                            sb.AppendLine(rows);

                            sb.AppendLine("/*!40000 ALTER TABLE " + table_name + " ENABLE KEYS */;");
                            sb.AppendLine("UNLOCK TABLES;" + Environment.NewLine + Environment.NewLine);
                        }
                    }
                }

                // The second pass lists tables of the "enterprise" schema and reads their rows
                // from the Static database rather than the Online one.
                DataSet ds_tables_arr = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetTablesNames, out error,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, "enterprise"),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, tables_enterprise_db));

                foreach (DataRow dr_tables in ds_tables_arr.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr_tables["table_name"]);

                    DataSet ds_rec = null;

                    // Tables not named below keep an empty condition, so all of their rows are
                    // exported.
                    string cond = string.Empty;
                    if (table_name == "ent_enterprise")
                    {
                        cond = " And id = '" + apiData.enterprise_id + "'";
                    }
                    else if (table_name == "ent_company")
                    {
                        cond = " And id = '" + apiData.company_id + "'";
                    }
                    else if (table_name == "ent_user")
                    {
                        cond = " And enterprise_id = '" + apiData.enterprise_id + "'";
                    }
                    else if (table_name == "ent_user_company_mapping")
                    {
                        cond = " And company_id = '" + apiData.company_id + "'";
                    }
                    else if (table_name == "ent_user_password")
                    {
                        cond = " And enterprise_id = '" + apiData.enterprise_id + "'";
                    }
                    else if (table_name == "ent_subscription")
                    {
                        cond = " And company_id = '" + apiData.company_id + "'";
                    }

                    ds_rec = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetAllRecordsForTable, out error,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, cond));

                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.FAIL, error);
                    }

                    if (!ABConvert.IsEmptyDataSet(ds_rec))
                    {
                        string columns = string.Empty;

                        List<string> lstColumns = new List<string>();
                        foreach (DataColumn dc in ds_rec.Tables[0].Columns)
                        {
                            columns = columns + dc.ColumnName + ",";
                            lstColumns.Add(dc.ColumnName);
                        }

                        if (lstColumns.Count > 0)
                        {
                            columns = columns.Remove(columns.Length - 1);

                            // The schema prefix makes the statements target the enterprise
                            // database whatever the default database is when the script runs.
                            table_name = "enterprise."+ table_name;
                            sb.AppendLine("LOCK TABLES " + table_name + " WRITE;");
                            sb.AppendLine("/*!40000 ALTER TABLE " + table_name + " DISABLE KEYS */;");

                            // With no Delete first, INSERT IGNORE keeps rows that already exist
                            // and skips duplicate keys instead of failing.
                            sb.AppendLine("INSERT IGNORE INTO " + table_name + " (" + columns + ") VALUES");
                            string rows = string.Empty;

                            foreach (DataRow dr_rec in ds_rec.Tables[0].Rows)
                            {
                                rows = rows + Environment.NewLine + "(" + GetRowDataQuery(lstColumns, ds_rec.Tables[0].Columns, dr_rec) + "),";
                            }

                            rows = rows.Remove(rows.Length - 1) + ";";
                            sb.AppendLine(rows);

                            sb.AppendLine("/*!40000 ALTER TABLE " + table_name + " ENABLE KEYS */;");
                            sb.AppendLine("UNLOCK TABLES;" + Environment.NewLine + Environment.NewLine);
                        }
                    }
                }


                sb.AppendLine("/*!40103 SET TIME_ZONE=@OLD_TIME_ZONE */;");
                sb.AppendLine("/*!40101 SET SQL_MODE=@OLD_SQL_MODE */;");
                sb.AppendLine("/*!40014 SET FOREIGN_KEY_CHECKS=@OLD_FOREIGN_KEY_CHECKS */;");
                sb.AppendLine("/*!40014 SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS */;");
                sb.AppendLine("/*!40101 SET CHARACTER_SET_CLIENT=@OLD_CHARACTER_SET_CLIENT */;");
                sb.AppendLine("/*!40101 SET CHARACTER_SET_RESULTS=@OLD_CHARACTER_SET_RESULTS */;");
                sb.AppendLine("/*!40101 SET COLLATION_CONNECTION=@OLD_COLLATION_CONNECTION */;");
                sb.AppendLine("/*!40111 SET SQL_NOTES=@OLD_SQL_NOTES */;");

                // A new GUID as the temp file name keeps simultaneous backups from overwriting
                // each other.
                string filepath = GetServiceSubDirectoryPath(AbFilePath.TempDirectory) + "\\" + Guid.NewGuid().ToString();

                File.WriteAllText(filepath, sb.ToString());

                bool IsFileTooLarge = false;
                // The read is capped at ABConvert.MaxArrayLength and reports through
                // IsFileTooLarge. The temp file is deleted before that flag is checked, so it is
                // removed whether or not the limit was hit.
                rt.DocumentFile = ABConvert.FileToByteArray(filepath, ABConvert.MaxArrayLength, out IsFileTooLarge);
                File.Delete(filepath);

                if (IsFileTooLarge)
                {
                    return new ABServiceRetObject(APIReturnCode.UPLOAD_FAILED_FILESIZE_EXCEEDED, "File Size Exceeded");
                }

                return AbGeneralFunction.ReturnOK(rt);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.FAIL, ex.Message);
            }
        }

        /// <summary>
        /// voucher_id may hold several ids separated by commas. Quotes are stripped, and each piece
        /// that is a valid GUID gets one log record: new id, local time, enterprise, company, user,
        /// voucher, format and the vtype hash code. All records go to SetData in a single call.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        internal static void LogPrint(APIExtendedData apiData, string voucher_id, string format_id, ABPrintMenuMaster vtype)
        {
            if (apiData == null)
            {
                return;
            }

            List<SetDataInfo> li_set_info = new List<SetDataInfo>();

            try
            {
                voucher_id = voucher_id.Replace("'", "");
                string[] arr = voucher_id.Split(new char[] { ',' });

                foreach (string id in arr)
                {
                    if (AbValidateData.IsValidGUID(id))
                    {
                        li_set_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.LogPrint,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                            new QueryParamML(ParamTypeML.Guid, id),
                            new QueryParamML(ParamTypeML.Guid, format_id),
                            new QueryParamML(ParamTypeML.Int, vtype.GetHashCode())
                            ));
                    }
                }

                DataAccess.SetData(apiData, li_set_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
            }
        }
        /// <summary>
        /// Pairs a query string with its parameter list. The constructor stores both references as
        /// given.
        /// </summary>
        public class DynamicQuery
        {
            public List<QueryParamML> lstObjParam;
            public string query = "";

            public DynamicQuery(string _query, List<QueryParamML> _lstObjParam)
            {
                query = _query;
                lstObjParam = _lstObjParam;
            }
        }

        /// <summary>
        /// Formats one row as a comma-separated list of SQL literals in lstColumns order. DBNull
        /// and byte arrays become null. Strings double backslashes and single quotes and are then
        /// quoted, so O'Brien becomes 'O''Brien'. Guid and DateTime values are quoted, dates via
        /// ToDateTimeString. All other types use their ToString text unquoted.
        /// </summary>
        private static string GetRowDataQuery(List<string> lstColumns, DataColumnCollection dcCollection, DataRow drRec)
        {
            string rec = string.Empty;
            foreach (string col in lstColumns)
            {
                DataColumn dc = dcCollection[col];
                if (drRec[dc.ColumnName] == DBNull.Value)
                {
                    rec += "null";
                }
                else if (dc.DataType == typeof(string))
                {
                    string str_val = ABConvert.ToString(drRec[dc.ColumnName]).Replace("\\", "\\\\").Replace("'", "''");
                    rec += "'" + str_val + "'";
                }
                else if (dc.DataType == typeof(Guid))
                {
                    rec += "'" + drRec[dc.ColumnName] + "'";
                }
                else if (dc.DataType == typeof(DateTime))
                {
                    rec += "'" + ABConvert.ToDateTimeString(drRec[dc.ColumnName]) + "'";
                }
                else if (dc.DataType == typeof(int) || dc.DataType == typeof(sbyte) || dc.DataType == typeof(float) || dc.DataType == typeof(decimal))
                {
                    rec += drRec[dc.ColumnName];
                }
                else if (dc.DataType == typeof(byte[]))
                {
                    rec += "null";
                }
                else
                {
                    rec += drRec[dc.ColumnName];
                }

                rec += ",";
            }

            // Strips the final comma. lstColumns must not be empty, or Remove(-1) throws; both
            // callers check Count first.
            rec = rec.Remove(rec.Length - 1);

            return rec;
        }

        /// <summary>
        /// Reads the enterprise database name, the company code and the requesting user's email
        /// from the Static database, and stores the name in apiData.db_name. It then writes each
        /// company table to CSV in a folder named code_ plus local time as yyyy_MM_dd_hh_mm_ss. In
        /// hosted mode it uploads the archive, mails a link and returns SUCCESS. Otherwise it
        /// returns the archive content itself. Exceptions return FAIL with the message.
        /// </summary>
        internal static ABServiceRetObject BackupCompanyData(APIExtendedData apiData, bool FentemexHostedMode)
        {
            try
            {
                string error = "";
                DataSet ds = FABDataService.GetMisc(null, "select e.db_name, c.code as comapny_code, (select email_id from ent_user where id = '"+apiData.user_id+"') as email_id " +
                    " from ent_company c " +
                    " left outer join ent_enterprise e on e.id = c.enterprise_id " +
                    " where c.id = '" + apiData.company_id + "'",DatabaseType.Static,out error);

                // An unknown company id, or a lookup that returns nothing, stops the backup with
                // FAIL naming that id.
                if (AbValidateData.IsNotValidDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.FAIL, "Invalid company_id: " + apiData.company_id); }

                DataRow dr_ent = ds.Tables[0].Rows[0];
                string db_name = ABConvert.ToString(dr_ent["db_name"]);
                apiData.db_name = db_name;
                string company_code = ABConvert.ToString(dr_ent["comapny_code"]);
                string email_id = ABConvert.ToString(dr_ent["email_id"]);

                // Server name, port and credentials for the connection string are looked up from
                // the enterprise database name.
                ABServerConnectionInfo server_info = DataAccess.GetFentemexOnlineServerInfo(db_name);

                string BackupDestination = AbResourceUtility.GetPath(AbFilePath.TempDirectory);

                string backup_directory_name = company_code + "_" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss");

                System.IO.Directory.CreateDirectory(BackupDestination + "\\" + backup_directory_name);

                // "Allow Zero Datetime=True" makes the connector return zero dates as
                // MySqlDateTime values instead of raising errors. FormatValue depends on that to
                // write them out.
                using (var conn = new MySql.Data.MySqlClient.MySqlConnection(@"server=" + server_info.server_name + ";port=" + server_info.port + ";database=" + db_name + ";user=" + server_info.user_id + ";password=" + server_info.password + ";Allow Zero Datetime=True;"))
                {
                    conn.Open();

                    // One open connection serves the table listing and every table's paged reads.
                    // It closes when the using block ends.
                    List<string> tableNames = GetTablesWithCompanyId(conn);
                    foreach (string tableName in tableNames)
                    {
                        string backupFilePath = Path.Combine(BackupDestination + "\\" + backup_directory_name, tableName + ".csv");
                        // Each table goes to its own CSV file named after the table inside the
                        // backup folder.
                        int rowCount = BackupTableData(conn, tableName, apiData.company_id, backupFilePath);
                    }
                }

                if (FentemexHostedMode)
                {
                    string compressed_file_path = AbResourceUtility.GetCompressedDirectory(BackupDestination + "\\" + backup_directory_name);
                    var file_data = ABConvert.FileToByteArray(compressed_file_path);
                    string FileNameWithExt = System.IO.Path.GetFileName(compressed_file_path);
                    SaveAttachmentFileToFTPServer(compressed_file_path, FileNameWithExt, file_data, AbFilePath.BackUpFolder);

                    // The mailed link is a fixed base address followed by the archive file name
                    // that was just passed to the upload.
                    string CalveriaDocsLink = "https://docs.backup-portal.example/Backup/" + FileNameWithExt;

                    MailDetail mail = new MailDetail();
                    mail.emailAddressTo = email_id;
                    mail.mailtype = mailtypes.BACKUP_COMPANY_DATA;
                    mail.strSubject = "Download Backup";
                    mail.strMessage = "Please click " + CalveriaDocsLink + " to Download Backup";

                    ABEmailUtility.SendEmail(apiData, mail, apiData.user_id);

                    System.IO.File.Delete(compressed_file_path); // delete compressed file after mail
                    DirectoryInfo directory = new DirectoryInfo(BackupDestination + "\\" + backup_directory_name);
                    directory.Delete(true);  // delete folder after mail
                }
                else
                {
                    // Both branches compress the same folder. Here the result is handed back to
                    // the caller instead of uploaded.
                    string compressed_file_path = AbResourceUtility.GetCompressedDirectory(BackupDestination + "\\" + backup_directory_name);

                    var file_data = ABConvert.FileToByteArray(compressed_file_path);

                    string FileNameWithExt = System.IO.Path.GetFileName(compressed_file_path);

                    ABServiceRetObject rt_backup = new ABServiceRetObject(APIReturnCode.SUCCESS);
                    // JsonDataTable carries the archive content as a string, and JsonDataTableExtn
                    // carries its file name so the caller can rebuild the file.
                    rt_backup.JsonDataTable = ABConvert.ByteArrayToString(file_data);
                    rt_backup.JsonDataTableExtn = FileNameWithExt;

                    System.IO.File.Delete(compressed_file_path);
                    DirectoryInfo directory = new DirectoryInfo(BackupDestination + "\\" + backup_directory_name);
                    directory.Delete(true);

                    return rt_backup;
                }                
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.FAIL, ex.Message);
            }

            return new ABServiceRetObject(APIReturnCode.SUCCESS);
        }


        internal class SchemaColumnInfo
        {
            internal string column_type;
        }

        /// <summary>
        /// Lists the distinct names of base tables in the connection's current database that have a
        /// company_id column, sorted by name.
        /// </summary>
        private static List<string> GetTablesWithCompanyId(MySql.Data.MySqlClient.MySqlConnection connection)
        {
            List<string> tableNames = new List<string>();
            using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(" SELECT distinct C.table_name " +
                        " FROM information_schema.columns C " +
                    " left outer join information_schema.tables t on t.table_name = c.table_name " +
                        " WHERE C.column_name = 'company_id' and t.table_type = 'Base Table' AND C.table_schema = DATABASE() " +
                        " order by C.table_name", connection))
            {
                using (MySql.Data.MySqlClient.MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tableNames.Add(reader.GetString(0));
                    }
                }
            }
            return tableNames;
        }

        /// <summary>
        /// Reads a table in pages of 10000 rows using LIMIT and OFFSET, and writes headers only on
        /// the first page. The loop stops when a page returns fewer rows than the page size.
        /// Example: 25000 rows take pages of 10000, 10000 and 5000 and return 25000. Exactly 20000
        /// rows need a third, empty page. The file is overwritten, not appended to.
        /// </summary>
        private static int BackupTableData(MySql.Data.MySqlClient.MySqlConnection connection, string tableName, string company_id, string backupFilePath)
        {
            int totalRowsBackedUp = 0;
            int chunkSize = 10000;

            using (StreamWriter writer = new StreamWriter(backupFilePath, false, Encoding.UTF8))
            {
                int offset = 0;

                while (true)
                {
                    // company_id is passed as a parameter, while the table name and paging numbers
                    // are placed in the text.
                    using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand($"SELECT * FROM {tableName} WHERE company_id = @companyId LIMIT {chunkSize} OFFSET {offset}", connection))
                    {
                        cmd.Parameters.AddWithValue("@companyId", company_id);
                        using (MySql.Data.MySqlClient.MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Headers come from the reader's column metadata, so a table with no
                            // matching rows still gets a header line.
                            if (offset == 0) // Write headers only for the first chunk
                            {
                                WriteHeaders(writer, reader);
                            }

                            int rowsInChunk = WriteRows(writer, reader);
                            totalRowsBackedUp += rowsInChunk;

                            if (rowsInChunk < chunkSize) // If fewer rows than chunkSize were retrieved, break the loop
                                break;

                            offset += chunkSize;
                        }
                    }
                }
            }

            return totalRowsBackedUp;
        }

        /// <summary>
        /// Writes column names separated by commas, unquoted, then ends the line.
        /// </summary>
        private static void WriteHeaders(StreamWriter writer, MySql.Data.MySqlClient.MySqlDataReader reader)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                writer.Write(reader.GetName(i) + (i < reader.FieldCount - 1 ? "," : ""));
            }
            writer.WriteLine();
        }

        /// <summary>
        /// Reads the reader to its end and writes one line per record through FormatValue. It
        /// returns the number of records written, which BackupTableData compares with the page
        /// size. Exceptions are rethrown unchanged.
        /// </summary>
        private static int WriteRows(StreamWriter writer, MySql.Data.MySqlClient.MySqlDataReader reader)
        {
            try
            {
                int rowCount = 0;
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        writer.Write(FormatValue(reader, i) + (i < reader.FieldCount - 1 ? "," : ""));
                    }
                    writer.WriteLine();
                    rowCount++;
                }
                return rowCount;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns one field into CSV text. Null becomes unquoted NULL, while strings are always
        /// quoted, so stored text "NULL" stays distinguishable. In strings, quotes are doubled and
        /// newline, carriage return and comma are swapped for markers so each record stays on one
        /// line. Example: a,"b" becomes "aAB_COMMA""b""".
        /// </summary>
        private static string FormatValue(MySql.Data.MySqlClient.MySqlDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return "NULL";

            Type type = reader.GetFieldType(index);
            string value = "";
            if (type == typeof(string))
            {
                // Escape double quotes by doubling them (CSV standard)
                value = "\"" + reader.GetString(index).Replace("\"", "\"\"").Replace("\n", "AB_NEWLINE").Replace("\r", "AB_RETURN").Replace(",", "AB_COMMA") + "\"";
            }
            else if (type == typeof(MySql.Data.Types.MySqlDateTime))
            {
                // A zero date (stored by the server where a date is left empty) is written as MySQL keeps it.
                MySql.Data.Types.MySqlDateTime date = reader.GetMySqlDateTime(index);
                // Valid dates use a 24-hour format. Invalid ones, such as zero dates, are written
                // as the all-zero date text.
                value = date.IsValidDateTime ? date.GetDateTime().ToString("yyyy-MM-dd HH:mm:ss") : "0000-00-00 00:00:00";
            }
            else if (type == typeof(Byte[]))
            {
                // Binary values are written as base64 text, which contains no commas or line
                // breaks.
                value = Convert.ToBase64String((Byte[])reader.GetValue(index));
            }
            else
            {
                // Other values use ToString with the current thread culture, so number formatting
                // follows whatever culture that thread has.
                value = reader.GetValue(index).ToString();
            }
            return value;
        }

    }
}
