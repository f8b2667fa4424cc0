/*
 * Handles offline company data for the service: splitting Access (.accdb) files by company,
 * copying missing print formats and report settings from one company's offline database into
 * another's, dumping and restoring table backups, and returning unsynced rows, constant tables,
 * print formats and schema scripts as JSON. Several methods first obtain the caller's
 * APIExtendedData and return an AccessDenied "Error" result when it is missing. Reads come back as
 * DataSets from FABDataService.GetMisc or DataAccessMDB.GetDataMDB, and writes are lists of
 * SetDataInfo handed to DataAccess.SetData or DataAccessMDB.SetDataMDB. The file split depends on
 * its step order: backups, then new files copied, then the new files trimmed, then the old files
 * trimmed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using System.Reflection;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Dynamic;
using RestSharp;
using Newtonsoft.Json;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Net.Mail;
using ABGeneral;
using static ABGeneral.ABConvert;
using static ABGeneral.AbGeneralFunction;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Each row of dt moves one company (CompanyID) from file OldDBName to file NewDBName. For
        /// rows (A, B, c1), (A, B, c2), (A, C, c3): A_backup.accdb is made, B.accdb and C.accdb are
        /// copied from A, B keeps only c1 and c2, C keeps only c3, and c1, c2 and c3 are then
        /// deleted from A.
        /// </summary>
        public ABServiceRetObject OfflineMDBSplitCompanyWise(DataTable dt)
        {
            // ret_val starts as AccessDenied, so returning it unchanged when the extended data
            // can't be read reports a denial.
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            APIExtendedData data = APIExtendedData.GetExtendedData(ret_val, false);
            if (data == null)
            {
                return ret_val;
            }
            // File names are appended straight to this path, so it must already end with a
            // directory separator.
            string db_path = offlineparameters.MDBPath;
            List<string> old_dbs = new List<string>();
            // First pass makes one backup per distinct old file name; the list stops a file named
            // by several rows from being copied twice.
            foreach (DataRow dr in dt.Rows)
            {
                string old_dbname = ABConvert.ToString(dr["OldDBName"]);
                if (!old_dbs.Contains(old_dbname))
                {
                    old_dbs.Add(old_dbname);
                    // An existing backup stops the whole split before it is overwritten; backups
                    // already made earlier in this loop stay on disk.
                    if (File.Exists(db_path + old_dbname + "_backup.accdb"))
                    {
                        return new ABServiceRetObject(APIReturnCode.AccessDenied, db_path + old_dbname + "_backup.accdb File Already Exist");
                    }
                    File.Copy(db_path + old_dbname + ".accdb", db_path + old_dbname + "_backup.accdb", true);
                }
            }
            // The list is reset and reused to track distinct new file names.
            old_dbs = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string old_dbname = ABConvert.ToString(dr["OldDBName"]);
                string new_dbname = ABConvert.ToString(dr["NewDBName"]);
                // Each distinct new file is copied from the old file of the first row naming it;
                // later rows with the same new name but another old name copy nothing.
                if (!old_dbs.Contains(new_dbname))
                {
                    old_dbs.Add(new_dbname);
                    // An existing target file stops the split; the backups from the first pass
                    // remain.
                    if (File.Exists(db_path + new_dbname + ".accdb"))
                    {
                        return new ABServiceRetObject(APIReturnCode.AccessDenied, db_path + new_dbname + ".accdb File Already Exist");
                    }
                    File.Copy(db_path + old_dbname + ".accdb", db_path + new_dbname + ".accdb", true);
                }
            }


            // Groups company IDs by new file as comma-terminated text, e.g. rows (B, c1) and (B,
            // c2) give "c1,c2,".
            Dictionary<string, string> new_dbs = new Dictionary<string, string>();
            foreach (DataRow dr in dt.Rows)
            {
                string newdb = ABConvert.ToString(dr["NewDBName"]);
                if (!new_dbs.ContainsKey(newdb))
                {
                    new_dbs.Add(newdb, "");
                }
                new_dbs[newdb] = new_dbs[newdb] + ABConvert.ToGuid(dr["CompanyID"]) + ",";
            }
            // Tables that carry a company_id column, whose rows are trimmed along with
            // ent_company.
            List<string> tables = AbGeneralFunction.GetTableListWithCompanyID();
            foreach (string key in new_dbs.Keys)
            {
                // The shared data object is pointed at the current file name before its queries
                // run, and its company_id is replaced with a new GUID for each group.
                data.offline_db_name = key;
                data.db_name = key;
                data.company_id = Guid.NewGuid().ToString();
                string company_ids = new_dbs[key];
                // Drops the trailing comma and quotes each ID for an IN list: "c1,c2," becomes
                // "c1,c2" and then "'c1','c2'".
                company_ids = company_ids.Remove(company_ids.Length - 1);
                company_ids = "'" + company_ids.Replace(",", "','") + "'";
                List<string> list_query = new List<string>();
                // In the new file, every company not in this group is deleted, together with its
                // rows in each company-scoped table.
                list_query.Add("Delete from ent_company where id not in (" + company_ids + ") ");
                foreach (string table in tables)
                {
                    list_query.Add("Delete from " + table + " where company_id not in (" + company_ids + ") ");
                }
                FABDataService.ExecuteMisc(data, list_query, DatabaseType.Online);

                // The Static database records the new file name for each company moved into it.
                FABDataService.ExecuteMisc(data, "Update ent_company set offline_db_name = '" + MySqlHelper.EscapeString(key) + "' where id in (" + company_ids + ") ", DatabaseType.Static);
            }
            // Same grouping again, now keyed by the old file, so each old file loses every company
            // that rows move out of it.
            new_dbs = new Dictionary<string, string>();
            foreach (DataRow dr in dt.Rows)
            {
                string olddb = ABConvert.ToString(dr["OldDBName"]);
                if (!new_dbs.ContainsKey(olddb))
                {
                    new_dbs.Add(olddb, "");
                }
                new_dbs[olddb] = new_dbs[olddb] + ABConvert.ToGuid(dr["CompanyID"]) + ",";
            }
            foreach (string key in new_dbs.Keys)
            {
                data.offline_db_name = key;
                data.db_name = key;
                data.company_id = Guid.NewGuid().ToString();
                string company_ids = new_dbs[key];
                company_ids = company_ids.Remove(company_ids.Length - 1);
                company_ids = "'" + company_ids.Replace(",", "','") + "'";
                List<string> list_query = new List<string>();
                // Deletes the moved companies and their rows from the old file; they remain only
                // in the copied new file and the backup.
                list_query.Add("Delete from ent_company where id in (" + company_ids + ") ");
                foreach (string table in tables)
                {
                    list_query.Add("Delete from " + table + " where company_id in (" + company_ids + ") ");
                }
                FABDataService.ExecuteMisc(data, list_query, DatabaseType.Online);
            }
            return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Copies rows that exist in CompanyID1's offline database but not in CompanyID2's, for
        /// four tables in turn: print formats, report filters, report views and report view
        /// columns. A row counts as present when its ID already exists in the second database;
        /// present rows are left unchanged and not updated.
        /// </summary>
        public ABServiceRetObject MDBSync(string CompanyID1, string CompanyID2)
        {
            // Each company's offline database name is looked up separately, so the two may name
            // the same file.
            string db_name = FABDataService.GetOfflineDBName(CompanyID1);
            string db_name2 = FABDataService.GetOfflineDBName(CompanyID2);
            String result = "";
            DataSet ds1 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name, DataAccess.GetQuerySubType.GetMisc, "Select * from ab_print_format ", false, out result, null);
            DataSet ds2 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name2, DataAccess.GetQuerySubType.GetMisc, "Select * from ab_print_format ", false, out result, null);
            foreach (DataRow dr in ds1.Tables[0].Rows)
            {
                // DataTable.Select filters the second table in memory by the row's ID, formatted
                // through ToGuid; no match means the row is missing there.
                DataRow[] dr1 = ds2.Tables[0].Select("ID = '" + ABConvert.ToGuid(dr["ID"]) + "'");
                if (dr1 == null || dr1.Length == 0)
                {
                    // Parameters are positional, so their order must match the SavePrintFormat
                    // query; the insert time is the current time, not the source row's.
                    SetDataInfo data = new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePrintFormat, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, dr["ID"], 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, dr["enterprise_id"], 0),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 45),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"]), 0),
                        new QueryParamML(ParamTypeML.Binary, dr["format_data"] as byte[], 0),
                        new QueryParamML(ParamTypeML.Bool, ABConvert.ToBool(dr["predefined"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_type"]), 0),
                        new QueryParamML(ParamTypeML.Guid, "", 0)
                    });
                    // Setting db_name on the SetDataInfo sends the insert to the second company's
                    // file.
                    data.db_name = db_name2;
                    // Each missing row is saved in its own SetDataMDB call rather than in one
                    // batch.
                    DataAccessMDB.SetDataMDB(null, new List<SetDataInfo>
                    {
                        data
                    });
                }
            }
            // Same missing-by-ID copy for report filters.
            ds1 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name, DataAccess.GetQuerySubType.GetMisc, "Select * from ab_report_filter ", false, out result, null);
            ds2 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name2, DataAccess.GetQuerySubType.GetMisc, "Select * from ab_report_filter ", false, out result, null);
            foreach (DataRow dr in ds1.Tables[0].Rows)
            {
                DataRow[] dr1 = ds2.Tables[0].Select("ID = '" + ABConvert.ToGuid(dr["ID"]) + "'");
                if (dr1 == null || dr1.Length == 0)
                {
                    SetDataInfo data = new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveReportFilter, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, dr["ID"], 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, dr["enterprise_id"], 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["report_type"]), 0),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 45),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["caption"]), 45),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["multi_select"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sequence"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["master_list_type"]), 0)
                    });
                    data.db_name = db_name2;
                    DataAccessMDB.SetDataMDB(null, new List<SetDataInfo>
                    {
                        data
                    });
                }
            }
            // Same copy for report views, done before the columns below so a view's rows reach the
            // second file before the columns that point to it by view_id.
            ds1 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name, DataAccess.GetQuerySubType.GetMisc, "Select * from con_report_view ", false, out result, null);
            ds2 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name2, DataAccess.GetQuerySubType.GetMisc, "Select * from con_report_view ", false, out result, null);
            foreach (DataRow dr in ds1.Tables[0].Rows)
            {
                DataRow[] dr1 = ds2.Tables[0].Select("ID = '" + ABConvert.ToGuid(dr["ID"]) + "'");
                if (dr1 == null || dr1.Length == 0)
                {
                    SetDataInfo data = new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportView, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, dr["ID"], 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(dr["enterprise_id"]), 0),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["title"]), 50),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_company_name"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_date_time"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_user_name"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_page_no"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["report_type"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["is_default"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["type"]), 0)
                    });
                    data.db_name = db_name2;
                    DataAccessMDB.SetDataMDB(null, new List<SetDataInfo>
                    {
                        data
                    });
                }
            }
            // Same copy for report view columns, each carrying its view_id.
            ds1 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name, DataAccess.GetQuerySubType.GetMisc, "Select * from con_report_view_column ", false, out result, null);
            ds2 = DataAccessMDB.GetDataMDB(null, DatabaseType.Online, db_name2, DataAccess.GetQuerySubType.GetMisc, "Select * from con_report_view_column ", false, out result, null);
            foreach (DataRow dr in ds1.Tables[0].Rows)
            {
                DataRow[] dr1 = ds2.Tables[0].Select("ID = '" + ABConvert.ToGuid(dr["ID"]) + "'");
                if (dr1 == null || dr1.Length == 0)
                {
                    SetDataInfo data = new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportColumn, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, dr["ID"], 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(dr["enterprise_id"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["report_type"]), 0),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["view_name"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["band_caption"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["caption"]), 50),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sequence"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["width"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["total_type"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["group_index"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["wrap"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sort_index"]), 0),
                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(dr["view_id"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["type"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["visible"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["decimal_digit"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["column_type"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["merge"]), 0),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["merge_on"]), 50),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["specific_column"]), 0),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sort_descending"]), 0)
                    });
                    data.db_name = db_name2;
                    DataAccessMDB.SetDataMDB(null, new List<SetDataInfo>
                    {
                        data
                    });
                }
            }
            return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Builds two quoted, parenthesised lists of table names and passes them, with the caller's
        /// data, to BackupTables, which produces the backup result.
        /// </summary>
        public ABServiceRetObject FentemexDataBackup()
        {
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(ret_val, false);
                if (data == null)
                {
                    return ret_val;
                }

                // Table names are quoted and comma-separated so the text can be used inside an SQL
                // IN clause once wrapped.
                string allTableNames = "'ent_company', 'ent_user', 'con_favourite_menu', 'con_favourite_report', 'con_print_configuration', 'con_salary_component', 'con_schedule_document', 'con_setup_billing', 'con_setup_custom_fields', 'con_setup_def_ledger', 'con_setup_finance', 'con_setup_general', 'con_setup_hr_others', 'con_setup_hr_overtime', 'con_setup_hr_salary', 'con_setup_hr_statutory', 'con_setup_inventory', 'con_setup_purchase', 'con_setup_sales', 'con_uisetup_approval', 'con_uisetup_email_sms', 'con_uisetup_general', 'con_uisetup_numbering', 'con_user_permission_data_skip', 'con_user_permission_object', 'con_user_permission_others', 'mst_agent_broker', 'mst_bank', 'mst_city', 'mst_currency', 'mst_currency_conv_rate', 'mst_default_master', 'mst_document_category', 'mst_employee', 'mst_employee_category', 'mst_employee_department', 'mst_employee_designation', 'mst_employee_experience', 'mst_employee_leave_applicable', 'mst_employee_posting', 'mst_employee_qualification', 'mst_employee_salary', 'mst_gst_classification', 'mst_holidays', 'mst_holidays_detail', 'mst_item', 'mst_item_attributes', 'mst_item_bundle', 'mst_item_category', 'mst_item_group', 'mst_item_mapping_code', 'mst_item_unit', 'mst_language_description', 'mst_employee_leave', 'mst_ledger', 'mst_ledger_attributes', 'mst_ledger_group', 'mst_location', 'mst_loyalty_card', 'mst_mapping_code_master', 'mst_party', 'mst_party_category', 'mst_payment_terms', 'mst_pos_counter', 'mst_pos_customer', 'mst_prefix', 'mst_price_category', 'mst_production_floor', 'mst_rate', 'mst_sales_executive', 'mst_skill_set', 'mst_state', 'mst_tax_code', 'mst_tender_type', 'mst_territory', 'mst_transporter', 'mst_warehouse', 'et_asset_depreciation', 'et_asset_detail', 'et_asset_hand_position', 'et_batch', 'et_bill_outstanding', 'et_document_attachment', 'et_stock', 'et_stock_multi_detail', 'et_tds', 'et_tender', 'et_transaction_master', 'tr_asset_transfer', 'tr_pay_attendence_daily', 'tr_bom', 'tr_bom_production', 'tr_bom_production_detail', 'tr_cash_bank', 'tr_cash_bank_detail', 'tr_delivery', 'tr_delivery_detail', 'tr_estimate', 'tr_estimate_detail', 'tr_expense_journal', 'tr_expense_journal_detail', 'tr_inventory_to_asset', 'tr_inventory_to_asset_detail', 'tr_invoice', 'tr_invoice_detail', 'tr_journal', 'tr_journal_detail', 'tr_pay_leave_application', 'tr_pay_leave_application_detail', 'tr_pay_leave_application_summary', 'tr_linkage', 'tr_material_adjustment', 'tr_material_adjustment_detail', 'tr_multi_detail', 'tr_opening_bills_outstanding', 'tr_order', 'tr_order_detail', 'tr_payment', 'tr_pos_alteration_delivery', 'tr_pos_alteration_order', 'tr_production_floor_material', 'tr_production_floor_material_detail', 'tr_transfer_journal', 'log_edit', 'log_transaction', 'con_report_view', 'con_report_view_column'";
                // Wrapping turns "'a', 'b'" into "('a', 'b')".
                allTableNames = "(" + allTableNames + ")";
                // Second list of enterprise-level tables, given to BackupTables apart from the
                // first list.
                string enterpriseTables = "'ent_enterprise','ent_company','ent_user','ent_user_company_mapping','ent_user_password','ent_subscription'";
                enterpriseTables = "(" + enterpriseTables + ")";
                return FABUtilityService.BackupTables(data, allTableNames, enterpriseTables);
            }
            catch (Exception e)
            {
                // Exceptions are logged and their message is returned with AccessDenied.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.AccessDenied, e.Message);
            }
        }

        /// <summary>
        /// Runs an uploaded SQL dump. The file bytes are written to a temporary file, read back as
        /// lines, grouped into statement chunks and executed through one SetData call.
        /// </summary>
        public ABServiceRetObject FentemexDataRestore(ABServiceRetObject file_data)
        {
            if (file_data == null)
            {
                return new ABServiceRetObject(ABGeneral.APIReturnCode.InputInvalid, "Invalid Input : file_data");
            }
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(ret_val, false);
                if (data == null)
                {
                    return ret_val;
                }
                // A new GUID as file name keeps concurrent restores from sharing a temporary file.
                string newfile = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.temp) + @"\" + Guid.NewGuid();
                File.WriteAllBytes(newfile, file_data.DocumentFile);
                List<SetDataInfo> queries = new List<SetDataInfo>();
                string[] file_content;
                // The finally block deletes the temporary file even when reading it throws.
                try
                {
                    file_content = File.ReadAllLines(newfile);
                }
                finally
                {
                    File.Delete(newfile);
                }
                string running_query = string.Empty;
                foreach (string str in file_content)
                {
                    // Blank lines are dropped; every other line is appended with a line break to
                    // the chunk being built.
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        running_query = running_query + str + Environment.NewLine;
                        // A line containing "UNLOCK TABLES;" ends a chunk, e.g. "LOCK TABLES t
                        // WRITE;", "INSERT INTO t ...;", "UNLOCK TABLES;" become one three-line
                        // query.
                        if (str.Contains("UNLOCK TABLES;"))
                        {
                            queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[]
                            {
                              new QueryParamML(ParamTypeML.ReplaceInQuery, running_query)
                            }));
                            running_query = string.Empty;
                        }
                    }
                }
                // Text after the last UNLOCK marker, or a whole file without one, is sent as a
                // final chunk.
                if (!string.IsNullOrWhiteSpace(running_query))
                {
                    queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.ReplaceInQuery, running_query)
                    }));
                }

                // Every chunk goes in one SetData call with the caller's data, which returns the
                // overall result.
                return DataAccess.SetData(data, queries);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.AccessDenied, "API: FentemexDataRestore" + Environment.NewLine + e.Message.ToString());
            }
        }


        /// <summary>
        /// Returns, as one JSON DataSet, the enterprise's rows whose sync_state is null or 0 from
        /// seven queries. Keys starting with "enterprise." are read from the Static database and
        /// the rest from the Online database; each returned table is named by its key.
        /// </summary>
        public ABServiceRetObject GetUnSyncDataFromServerForSQLClient(string enterprise_id)
        {
            // A maintenance switch for SQL-client sync refuses the call before any query runs.
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.DataSyncSQLClient))
            {
                return new ABServiceRetObject(APIReturnCode.AccessDenied, "Sync Operation under maintenance, will come back soon");
            }
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            // The ID is escaped before being placed in the queries; a null ID becomes empty text.
            string safe_enterprise_id = MySqlHelper.EscapeString(enterprise_id ?? "");
            Dictionary<string, string> all_tables = new Dictionary<string, string>();
            // ifnull(sync_state,0) = 0 makes a null sync_state count as unsynced.
            all_tables.Add("enterprise.ent_enterprise", "Select * from enterprise.ent_enterprise where id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("enterprise.ent_user", "Select * from enterprise.ent_user where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("enterprise.ent_user_password", "Select * from enterprise.ent_user_password where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("enterprise.ent_company", "Select * from enterprise.ent_company where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("enterprise.ent_user_company_mapping", "Select * from enterprise.ent_user_company_mapping where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("ent_company", "Select * from ent_company where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            all_tables.Add("ent_user", "Select * from ent_user where enterprise_id = '" + safe_enterprise_id + "' and ifnull(sync_state,0) = 0");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(ret_val, false);
                if (data == null)
                {
                    return ret_val;
                }
                string result = string.Empty;
                DataSet ds;
                DataSet ds1 = new DataSet();
                foreach (string key in all_tables.Keys)
                {
                    ds = FABDataService.GetMisc(data, all_tables[key], key.StartsWith("enterprise.") ? DatabaseType.Static : DatabaseType.Online, out result, true);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        // The first read that reports an error ends the call with that message; no
                        // partial data is returned.
                        return new ABServiceRetObject(APIReturnCode.AccessDenied, result);
                    }
                    // Keys whose query returns no rows are left out, so the client receives tables
                    // only for keys with pending rows.
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        // Copy is needed because a DataTable can belong to only one DataSet;
                        // renaming the last added table to its key lets the client tell them
                        // apart.
                        ds1.Tables.Add(ds.Tables[0].Copy());
                        ds1.Tables[ds1.Tables.Count - 1].TableName = key;
                    }
                }
                ret_val.JsonDataTable = ABConvert.ClassToJson(ds1);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.AccessDenied, "API: GetUnSyncDataFromServerForSQLClient" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the two demo tables as one JSON DataSet, using a fresh APIExtendedData instead
        /// of the caller's, so it needs no caller context.
        /// </summary>
        public ABServiceRetObject GetConstantDataFromServer()
        {
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            try
            {
                List<string> tables = new List<string>();
                tables.Add("demo.ab_months");
                tables.Add("demo.ab_tables");

                APIExtendedData data = new APIExtendedData();
                data.db_name = "demo";

                string result = "";
                DataSet ds;
                DataSet ds1 = new DataSet();
                foreach (string tab in tables)
                {
                    // A table whose read returns nothing is left out of the output; each kept
                    // table is renamed to its qualified name.
                    ds = FABDataService.GetMisc(data, "Select * from " + tab + " Where 1=1 ", ABGeneral.DatabaseType.Online, out result, true);
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        ds1.Tables.Add(ds.Tables[0].Copy());
                        ds1.Tables[ds1.Tables.Count - 1].TableName = tab;
                    }
                }
                ret_val.JsonDataTable = ABConvert.ClassToJson(ds1);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.AccessDenied, "API: GetConstantDataFromServer" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns up to 10 print formats whose IDs are not in id_exist, a comma-separated list of
        /// IDs the client already has. Calling again with the grown list pages through the rest
        /// until none remain.
        /// </summary>
        public ABServiceRetObject GetConstantDataFromServerPrintFormatOnly(string id_exist)
        {
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
            try
            {
                string result = string.Empty;
                string cond = "";
                if (!string.IsNullOrWhiteSpace(id_exist))
                {
                    // Escaping happens before commas are turned into quote separators: "a,b"
                    // becomes "'a','b'".
                    id_exist = "'" + MySqlHelper.EscapeString(id_exist).Replace(",", "','") + "'";
                    cond = cond + " And id not in (" + id_exist + ") ";
                }
                DataSet ds = FABDataService.GetMisc(null, "Select * from ab_print_format where 1=1 " + cond + " limit 10 ", ABGeneral.DatabaseType.Static, out result, true);
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // No remaining formats returns OK with no JsonDataTable, which marks the end
                    // of paging.
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                ret_val.JsonDataTable = ABConvert.ClassToJson(ds);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.AccessDenied, "API: GetConstantDataFromServerPrintFormatOnly" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a schema script for a blank database: a CREATE DATABASE template plus the CREATE
        /// statements of every base table, view and function, with the source schema name replaced
        /// by the &lt;DB_NAME&gt; placeholder. With for_enterprise_db true the "enterprise" schema
        /// is read from the Static database; otherwise the enterprise's own db_name is looked up
        /// and read from the Online database.
        /// </summary>
        public ABServiceRetObject GetBlankDataScript(string enterprise_id, bool for_enterprise_db)
        {
            try
            {
                string result = "";
                ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.AccessDenied, "Error");
                string db_name = "enterprise";
                if (for_enterprise_db == false)
                {
                    DataSet ds1 = FABDataService.GetMisc(null, "select db_name from ent_enterprise where id = '" + MySqlHelper.EscapeString(enterprise_id ?? "") + "'", DatabaseType.Static, out result, true);
                    // An enterprise with no ent_enterprise row is refused before any schema is
                    // read.
                    if (AbValidateData.IsNotValidDataSet(ds1))
                    {
                        return new ABServiceRetObject(APIReturnCode.AccessDenied, "Invalid Data: enterprise_id");
                    }
                    db_name = ABConvert.ToString(ds1.Tables[0].Rows[0]["db_name"]);
                }
                DatabaseType dbtype = for_enterprise_db == true ? DatabaseType.Static : DatabaseType.Online;
                APIExtendedData data = new APIExtendedData();
                data.db_name = db_name;
                data.enterprise_id = enterprise_id;
                AbBlanScriptInfo info = new AbBlanScriptInfo();
                // The <DB_NAME> placeholder is left for the caller to replace with the new
                // database name.
                info.create_database = "CREATE DATABASE `<DB_NAME>` /*!40100 DEFAULT CHARACTER SET utf8 */;";

                // information_schema lists both base tables and views in the schema, and each one
                // is then read with its own SHOW CREATE statement.
                DataSet tables = FABDataService.GetMisc(data, "select table_name, table_type from information_schema.tables where table_schema in ('" + db_name + "') and table_type in ('BASE TABLE', 'VIEW');", dbtype, out result, true);
                foreach (DataRow dr in tables.Tables[0].Rows)
                {
                    string table_name = ABConvert.ToString(dr["table_name"]);
                    DataSet ds = FABDataService.GetMisc(data, "show create table " + db_name + "." + table_name + ";", dbtype, out result, true);
                    string query = string.Empty;
                    // MySQL's SHOW CREATE TABLE returns a "Create Table" column for base tables
                    // and a "Create View" column for views, so the column read depends on
                    // table_type.
                    if (ABConvert.ToString(dr["table_type"]) == "BASE TABLE")
                    {
                        // Only the backtick-quoted schema name is replaced, e.g. `db1`.`t` becomes
                        // `<DB_NAME>`.`t`.
                        query = ABConvert.ToString(ds.Tables[0].Rows[0]["Create Table"]).Replace("`" + db_name + "`", "`<DB_NAME>`");
                        info.create_tables.Add(query);
                    }
                    else if (ABConvert.ToString(dr["table_type"]) == "VIEW")
                    {
                        query = ABConvert.ToString(ds.Tables[0].Rows[0]["Create View"]).Replace("`" + db_name + "`", "`<DB_NAME>`");
                        info.create_views.Add(query);
                    }
                }

                DataSet functions = FABDataService.GetMisc(data, "SELECT ROUTINE_NAME FROM INFORMATION_SCHEMA.ROUTINES where ROUTINE_SCHEMA = '" + db_name + "' and ROUTINE_TYPE = 'FUNCTION';", dbtype, out result, true);
                // Only routines of type FUNCTION are scripted; with none, create_functions stays
                // empty.
                if (!AbValidateData.IsNotValidDataSet(functions))
                {
                    foreach (DataRow dr in functions.Tables[0].Rows)
                    {
                        string fun = ABConvert.ToString(FABDataService.GetMisc(data, "show create function " + db_name + "." + ABConvert.ToString(dr["ROUTINE_NAME"]) + ";", dbtype, out result, true).Tables[0].Rows[0]["Create Function"]);
                        info.create_functions.Add(fun);
                    }
                }
                ret_val.JsonDataTable = ABConvert.ClassToJson(info);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception e)
            {
                // Exceptions return their message with AccessDenied and are not logged here.
                return new ABServiceRetObject(APIReturnCode.AccessDenied, e.Message);
            }
        }
    }
}
