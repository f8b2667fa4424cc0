/*
 * Splits one offline Access company database into one new .accdb file per financial period, each
 * file holding its own new company. The flow runs in fixed stages. It validates names, backs up
 * the old file and copies it once per row of dt. It then re-keys the company in each copy and
 * trims each copy to its period. Next it reads balances from the untouched old database and saves
 * them as openings in every copy except the first. Last, it deletes the old company's rows from
 * the old database. One APIExtendedData object, ext, is shared by all stages and selects the
 * database for each call, so it is reset before every read or write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using ABGeneral;
using System.Linq;
using Newtonsoft.Json;
using MySqlX.XDevAPI.Common;
using System.IO.Ports;

namespace ABServer
{
    #region OFFLINE SERVICES
    public partial class ABUtilityService : IABUtilityService
    {
        #region SPLIT MDB
        /// <summary>
        /// Splits the old company into one database per row of dt. Each row supplies NewDBName,
        /// NewCompanyName, FromDate and ToDate, and database names are given without the .accdb
        /// extension. The method returns an Error object early only for invalid names or for files
        /// that already exist. Every later call stores its result in RetObj, which is overwritten
        /// each time and not returned. If the method reaches its end, it returns Success with an
        /// empty message.
        /// </summary>
        public ABServiceRetObject OfflineMDBSplitFinancialPeriodWise(string old_company_id, string OldDBName, DataTable dt)
        {
            // Receives the out message from each GetMisc call. Each call overwrites it, and the
            // method never reads it.
            string Message = "";
            // File paths are built as bPath + name + ".accdb" with no separator added, so this
            // value must already end with a path separator.
            string bPath = ABGeneral.offlineparameters.MDBPath;

            // The id is concatenated into every SQL string below, so single quotes are doubled
            // here, once. A null becomes an empty string.
            old_company_id = (old_company_id ?? "").Replace("'", "''");

            // Starts as an Error result and is passed to GetExtendedData below, so ext is created
            // from this object before any data call runs.
            ABServiceRetObject RetObj = new ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");

            // Rebuilt as a fresh list before each batch, so each ExecuteMisc batch holds only the
            // statements meant for one database.
            List<string> CommandList = null;

            // Database names must be plain file names inside the MDB folder
            if (!IsValidDBFileName(OldDBName))
            {
                // Returns before any file is touched.
                return new ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Invalid Database Name");
            }
            // All names are checked before any file is copied, so one bad name stops the run with
            // nothing written.
            foreach (DataRow Row in dt.Rows)
            {
                // ABConvert.ToString is used for every NewDBName read, so the value checked here
                // is the same string used for the file names and dictionary keys later on.
                if (!IsValidDBFileName(ABConvert.ToString(Row["NewDBName"])))
                {
                    // Like the check above, this returns before the backup or any copy is made.
                    return new ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Invalid Database Name");
                }
            }

            // Backup Old File
            if (File.Exists(bPath + OldDBName + "_backup.accdb") == true)
            {
                // Because an existing backup stops the run, the method cannot run twice on the
                // same old database while its backup file is still present.
                return new ABServiceRetObject(ABGeneral.APIReturnCode.Error, bPath + OldDBName + "_backup.accdb File Already Exist");
            }
            else
            {
                // The overwrite flag has no effect here, because the branch above has already
                // ruled out an existing backup.
                File.Copy(bPath + OldDBName + ".accdb", bPath + OldDBName + "_backup.accdb", true);
            }

            // Check New File
            foreach (DataRow Row in dt.Rows)
            {
                // Read again in each later loop, and always through ABConvert.ToString, so the
                // dictionary lookups by this key match.
                string NewDBName = ABConvert.ToString(Row["NewDBName"]);
                // The run stops at the first target file that already exists. Copies made for
                // earlier rows stay on disk.
                if (File.Exists(bPath + NewDBName + ".accdb") == true)
                {
                    // The backup made above stays on disk when the method returns here.
                    return new ABServiceRetObject(ABGeneral.APIReturnCode.Error, bPath + NewDBName + ".accdb File Already Exist");
                }
                else
                {
                    // Each new file starts as a byte-for-byte copy of the old database, with all
                    // companies and all periods, before any statement runs on it.
                    File.Copy(bPath + OldDBName + ".accdb", bPath + NewDBName + ".accdb", true);
                }
            }

            // Generate a new company id for each new database
            Dictionary<string, string> dbCompany = new Dictionary<string, string>();
            // Each new company gets a fresh Guid, so its id is unrelated to the old id and differs
            // on every run.
            foreach (DataRow Row in dt.Rows)
            {
                // Dictionary.Add throws on a duplicate NewDBName, so each row must name a
                // different database.
                dbCompany.Add(ABConvert.ToString(Row["NewDBName"]), Guid.NewGuid().ToString());
            }

            // ext is the shared context passed to every FABDataService and FABHRPayroll call. Its
            // offline_db_name, db_name and company_id fields are rewritten before each block.
            APIExtendedData ext = APIExtendedData.GetExtendedData(RetObj, false, "");

            // Load Main Tables
            List<string> list_main_tables = AbGeneralFunction.GetTableListWithCompanyID();


            // Move old company data to the new company in each new database
            foreach (DataRow Row in dt.Rows)
            {
                // The same NewDBName string is the key for dbCompany and the file name for the
                // copy made above.
                string NewDBName = ABConvert.ToString(Row["NewDBName"]);
                // Looked up from dbCompany, so the later loops use the same new company id for
                // this database.
                string c_id = dbCompany[NewDBName];
                // In this loop FromDate is used only to set the new book start date.
                DateTime FromDate = ABConvert.ToDateTime(Row["FromDate"]);

                // ext selects which database FABDataService works on. It is switched back and
                // forth between the old and new databases throughout the method, so every block
                // sets it again before use.
                ext.offline_db_name = NewDBName;
                // db_name and offline_db_name are always set to the same name throughout the
                // method.
                ext.db_name = NewDBName;
                // ext.company_id names the new company while its copy is being edited.
                ext.company_id = c_id;
                               
                // A fresh batch holds only the statements for this one copy, and it is executed
                // once at the end of the loop body.
                CommandList = new List<string>();

                // Each copy starts as the full old database. Other companies are deleted, and the
                // old company row is renamed in place to the new id, name and code.
                CommandList.Add("Delete from ent_company where id not in ('" + old_company_id + "') ");
                // The code is the right-most 10 characters of the new database name. Quotes are
                // doubled because the value is concatenated into SQL.
                CommandList.Add("Update ent_company set id = '" + c_id + "', company_name = '" + ABConvert.ToString(Row["NewCompanyName"]).Replace("'", "''") + "', " +
                    "code = '" + ABConvert.RightString(NewDBName, 10).Replace("'", "''") + "' where id = '" + old_company_id + "' ");

                // Main Tables
                foreach (string TableName in list_main_tables)
                {
                    // Each statement touches at most 1000 rows of the table, because it goes
                    // through a Top 1000 subquery.
                    CommandList.Add("Delete From (Select Top 1000 id, company_id From " + TableName + " where company_id Not in ('" + old_company_id + "') ) as A ");
                    // Rows already owned by the old company are moved to the new company id in
                    // this copy. Rows of other companies are removed by the statement above.
                    CommandList.Add("Update (Select Top 1000 id, company_id From " + TableName + " where company_id = '" + old_company_id + "') as A set A.company_id = '" + c_id + "'  ");

                }

                // The new company's books start on the first day of its own period.
                CommandList.Add("Update con_setup_general Set book_start_date = #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# where company_id = '" + c_id + "'");


                // Execute
                FABDataService.ExecuteMisc(ext, CommandList, ABGeneral.DatabaseType.Online);

                // Propagate to new databases
                RetObj = FABDataService.ExecuteMisc(ext, "insert into ent_company (id, updated_at, enterprise_id, company_name, " +
                    "business_type, partner_type, code, offline_db_name, inactive) select '" + c_id + "', updated_at, enterprise_id, '" + ABConvert.ToString(Row["NewCompanyName"]).Replace("'", "''") + "', business_type, partner_type, '" +
                    ABConvert.RightString(NewDBName, 10).Replace("'", "''") + "', '" + NewDBName.Replace("'", "''") + "', inactive from ent_company where id = '" + old_company_id + "'");


                //User Locations
                DataSet DSUserLocations = FABDataService.GetMisc(ext, "select * from ent_user_company_mapping where company_id = '" + old_company_id + "' ", DatabaseType.Online, out Message, true);
                // The user mappings are read from the new copy, which still holds the old
                // company's mapping rows because it began as a full copy of the old file.
                if (!AbValidateData.IsNotValidDataSet(DSUserLocations))
                {
                    // Each user mapped to the old company gets a matching mapping to the new
                    // company, with the same user, enterprise and flags.
                    foreach (DataRow User in DSUserLocations.Tables[0].Rows)
                    {
                        // Each inserted mapping gets a new Guid id and today's date as updated_at,
                        // written as a US-order Access date literal. The four flags are written as
                        // integers.
                        RetObj = FABDataService.ExecuteMisc(ext, "insert into ent_user_company_mapping (id, updated_at, user_id, company_id, enterprise_id, is_active, is_default, is_guest, guest_email_verified) " +
                            "Values('" + Guid.NewGuid().ToString() + "', #" + DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#, '" + ABConvert.ToString(User["user_id"]) + "', '" + c_id + "', '" + ABConvert.ToString(User["enterprise_id"]) + "', " +
                            ABConvert.ToInt32(User["is_active"]) + ", " + ABConvert.ToInt32(User["is_default"]) + ", " + ABConvert.ToInt32(User["is_guest"]) + ", " + ABConvert.ToInt32(User["guest_email_verified"]) + ")");
                    }
                }
            }


            // Delete old company data
            RetObj = FABDataService.ExecuteMisc(ext, "Delete from ent_company where id = '" + old_company_id + "' ");
            // This delete, like the ent_company delete above it, runs against the database ext
            // selects after the loop, which is the new database of the last row in dt.
            RetObj = FABDataService.ExecuteMisc(ext, "Delete from ent_user_company_mapping where company_id = '" + old_company_id + "' ");

            // These are the tables that carry a VDate column. Each one is trimmed to the period of
            // each copy below.
            List<string> list_non_main_tables = AbGeneralFunction.GetTableListWithVDate();

            // counter is the 1-based position of the current row in dt, and it decides which side
            // of the period gets trimmed.
            int counter = 1;

            // Delete all non financial period transaction data 
            foreach (DataRow Row in dt.Rows)
            {
                // The database name and company id are read again so that ext can point to this
                // copy.
                string NewDBName = ABConvert.ToString(Row["NewDBName"]);
                string c_id = dbCompany[NewDBName];
                DateTime FromDate = ABConvert.ToDateTime(Row["FromDate"]);
                // ToDate is read here because the trimming filters need both ends of the period.
                DateTime ToDate = ABConvert.ToDateTime(Row["ToDate"]);

                // From here on, all statements in this loop run against the copy for this row.
                ext.offline_db_name = NewDBName;
                ext.db_name = NewDBName;
                ext.company_id = c_id;

                // Holds a where clause that starts with a space. It is appended to table names,
                // and the VDate name in it is swapped for other column names further down.
                string sqlAdditional = "";

                // The date filter depends on the row's position, so dt must list periods in date
                // order. Example: rows 04/01/2022–03/31/2023 and 04/01/2023–03/31/2024. The first
                // database deletes VDate > 03/31/2023. The last deletes VDate < 04/01/2023. A
                // middle row deletes on both sides. With a single row, only the counter == 1
                // branch runs.
                if (counter == 1)
                {
                    // Access date literals are wrapped in # and written in MM/dd/yyyy with the
                    // invariant culture, so they parse the same whatever the server culture is.
                    // Example: ToDate 03/31/2023 gives " where VDate > #03/31/2023# ".
                    sqlAdditional = " where VDate > #" + ToDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# ";
                }
                else if (counter == dt.Rows.Count) // Last Row
                {
                    // Example: FromDate 04/01/2023 gives " where VDate < #04/01/2023# ", so rows
                    // on FromDate itself are kept.
                    sqlAdditional = " where VDate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# ";
                }
                else
                {
                    // Rows dated exactly FromDate or ToDate are kept, because both comparisons are
                    // strict.
                    sqlAdditional = " where VDate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# or VDate > #" + ToDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# ";
                }


                // A fresh batch holds the trimming statements for this copy only.
                CommandList = new List<string>();

                // Detail rows are deleted before their header rows because each subquery reads the
                // header ids. Once the headers matching the same filter are gone, the subquery
                // finds nothing and the details would stay behind as orphans.
                CommandList.Add("Delete from tr_bom_production_detail where vid in (select id from tr_bom_production " + sqlAdditional + ")");
                // Every detail table here is linked to its header table by vid, and the header's
                // id is matched against the same date filter.
                CommandList.Add("Delete from tr_cash_bank_detail where vid in (select id from tr_cash_bank " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_delivery_detail where vid in (select id from tr_delivery " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_estimate_detail where vid in (select id from tr_estimate " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_expense_claim_detail where vid in (select id from tr_expense_claim " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_expense_journal_detail where vid in (select id from tr_expense_journal " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_gst_adjustment_detail where vid in (select id from tr_gst_adjustment " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_inventory_to_asset_detail where vid in (select id from tr_inventory_to_asset " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_invoice_detail where vid in (select id from tr_invoice " + sqlAdditional + ")");
                // Invoice main items hang off tr_invoice just like the invoice details, so they
                // are removed for the same invoices.
                CommandList.Add("Delete from tr_invoice_main_item where vid in (select id from tr_invoice " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_jobwork_detail where vid in (select id from tr_jobwork " + sqlAdditional + ")");
                // Jobber consumption rows are keyed to tr_jobwork headers, not to a consumption
                // header of their own.
                CommandList.Add("Delete from tr_jobber_consumption_detail where vid in (select id from tr_jobwork " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_journal_detail where vid in (select id from tr_journal " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_market_place_payment_detail where vid in (select id from tr_market_place_payment " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_material_adjustment_detail where vid in (select id from tr_material_adjustment " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_order_detail where vid in (select id from tr_order " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_pay_leave_application_detail where vid in (select id from tr_pay_leave_application " + sqlAdditional + ")");
                // Leave application summaries and details share the same header, so both are
                // trimmed from tr_pay_leave_application.
                CommandList.Add("Delete from tr_pay_leave_application_summary where vid in (select id from tr_pay_leave_application " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_pdc_detail where vid in (select id from tr_pdc " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_production_floor_material_detail where vid in (select id from tr_production_floor_material " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_timesheet_detail where vid in (select id from tr_timesheet " + sqlAdditional + ")");
                // Multi detail stock rows are linked by stock_id to et_stock rows, not by vid to a
                // voucher header.
                CommandList.Add("Delete from et_stock_multi_detail where stock_id in (select id from et_stock " + sqlAdditional + ")");
                // Tender rows are removed along with the invoices they are linked to by vid.
                CommandList.Add("Delete from et_tender where vid in (select id from tr_invoice " + sqlAdditional + ")");

                // Multi Detail
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_invoice) and vid in (select id from tr_invoice " + sqlAdditional + ")");
                // tr_multi_detail serves several header tables. The vtype filter limits each
                // statement to voucher types found in that header, and the vid filter limits it to
                // that header's out-of-period ids.
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_bom_production) and vid in (select id from tr_bom_production " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_delivery) and vid in (select id from tr_delivery " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_jobwork) and vid in (select id from tr_jobwork " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_material_adjustment) and vid in (select id from tr_material_adjustment " + sqlAdditional + ")");
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_order) and vid in (select id from tr_order " + sqlAdditional + ")");
                // These multi-detail deletes must also stay ahead of the VDate table loop below,
                // because their subqueries read the header tables that the loop may trim.
                CommandList.Add("Delete from tr_multi_detail where vtype in (select distinct vtype from tr_production_floor_material) and vid in (select id from tr_production_floor_material " + sqlAdditional + ")");


                // Year Month Table
                CommandList.Add("Delete From tr_pay_attendence_monthly where NOT ((tr_year = " + FromDate.Year + " and tr_month >= " + FromDate.Month + ") OR (tr_year = " + ToDate.Year + " and tr_month <= " + ToDate.Month + ")) ");
                // These tables are filtered by year and month, not by date. The kept window runs
                // from FromDate's month to ToDate's month. Example: From 04/2022 and To 03/2023
                // keep rows with (2022 and month >= 4) or (2023 and month <= 3). Every other row
                // is deleted.
                CommandList.Add("Delete From tr_pay_process where NOT ((tr_year = " + FromDate.Year + " and tr_month >= " + FromDate.Month + ") OR (tr_year = " + ToDate.Year + " and tr_month <= " + ToDate.Month + ")) ");

                // Every table in the VDate list gets the same filter as this copy, in the order
                // the list returns them.
                foreach (string TableName in list_non_main_tables)
                {
                    // Only these two table names go through the Top 1000 form.
                    if (TableName == "et_transaction_master" || TableName == "et_stock")
                    {
                        // At most 1000 matching rows are removed by this single statement.
                        CommandList.Add("Delete from (Select top 1000 * from " + TableName + sqlAdditional + ") ");
                    }
                    else
                    {
                        // Deletes every row of the table that matches the period filter, with no
                        // row limit.
                        CommandList.Add("Delete from " + TableName + sqlAdditional);
                    }
                }
                // The same date window is reused on tables whose date column has a different name.
                CommandList.Add("Delete from log_edit " + sqlAdditional.Replace("VDate", "action_date"));

                // Daily attendance is filtered on for_date with the same bounds as VDate.
                CommandList.Add("Delete from tr_pay_attendence_daily " + sqlAdditional.Replace("VDate", "for_date"));
                // Attendance process rows are trimmed the same way, on for_date.
                CommandList.Add("Delete from tr_pay_attendence_process " + sqlAdditional.Replace("VDate", "for_date"));



                // The whole trimming batch runs in one ExecuteMisc call against this copy. Its
                // return value is not kept.
                FABDataService.ExecuteMisc(ext, CommandList, ABGeneral.DatabaseType.Online);


                // The counter is advanced at the end, so the first and last checks above line up
                // with positions 1 and dt.Rows.Count.
                counter++;
            }

            // Create Opening in new DBs
            counter = 1;
            // This is the opening pass. It visits the rows in the same order as the trimming loop,
            // so position 1 is again the earliest period.
            foreach (DataRow Row in dt.Rows)
            {
                // The first period has nothing before it, so it gets no opening.
                if (counter == 1)
                {
                    // The counter is still advanced on the skipped row, so it matches the row's
                    // position for the rows after it.
                    counter++;
                    continue; // Since no opening at first row
                }

                // The target database and company id are fixed here for this row. The later save
                // blocks set ext back to these values before writing.
                string NewDBName = ABConvert.ToString(Row["NewDBName"]);
                string c_id = dbCompany[NewDBName];
                DateTime FromDate = ABConvert.ToDateTime(Row["FromDate"]);
                DateTime ToDate = ABConvert.ToDateTime(Row["ToDate"]);
                ext.offline_db_name = NewDBName;
                ext.db_name = NewDBName;
                // The three values set here are replaced by the old database's values below,
                // before the first query runs.
                ext.company_id = c_id;

                // One voucher id is shared by every opening saved for this period.
                Guid vid = Guid.NewGuid();



                // Get Bills Outstanding in Old DB as on From-Date and Save as Opening
                DataSet DsStock = null;

                // Openings are always read from the old database. It still holds every
                // transaction, while each new database has already been trimmed to its own period.
                ext.offline_db_name = OldDBName;
                // From here to each save, ext points at the old database and the old company.
                ext.db_name = OldDBName;
                // The old company id is still valid in the old file, because that file is only
                // cleaned up after this loop.
                ext.company_id = old_company_id;

                // The sum is signed, with debits positive and credits negative. The having clause
                // drops bills whose rounded balance is zero. This query uses vdate <= FromDate,
                // while the loyalty, leave and stock queries below use vdate < FromDate.
                DsStock = FABDataService.GetMisc(ext, "Select OS.enterprise_id, OS.bill_id, OS.bill_no, OS.bill_date, OS.location_id, OS.party_id, mst_ledger_group.nature_type, " +
                    "b.ref_no, b.ref_date, b.salesman_id, b.agent_id, iif(b.due_date is not null, b.due_date, b.vdate) as due_date,  val(b.bill_amount & '') * val(b.conv_rate & '') as bill_amount, val(b.bill_amount & '') as bill_amount_fc, " +
                    "iif(b.conv_rate is null, OS.conv_rate, b.conv_rate) as conv_rate, iif(b.currency_code is null, OS.cur_code, b.currency_code) as cur_code, " +
                    "Round(Sum(iif(OS.debit_credit = 0, OS.amount, - OS.amount)),2) as outstanding_lc,  " +
                    "Round(Sum(iif(OS.debit_credit = 0, OS.cur_amount, - OS.cur_amount)),2) as outstanding_fc " +
                    "from ((((et_bill_outstanding OS " +
                    " LEFT OUTER JOIN tr_invoice b ON b.ID = OS.bill_id) " +
                    " LEFT OUTER JOIN mst_party ON mst_party.id = OS.party_id) " +
                    " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = mst_party.under_ledger_id) " +
                    " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id) " +
                    " where OS.vdate <= #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by OS.enterprise_id, OS.bill_id, OS.bill_no, OS.bill_date, OS.location_id, OS.party_id, mst_ledger_group.nature_type, " +
                    "b.ref_no, b.ref_date, b.salesman_id, b.agent_id, iif(b.due_date is not null, b.due_date, b.vdate), " +
                    "val(b.bill_amount & '') * val(b.conv_rate & ''), val(b.bill_amount & ''), iif(b.conv_rate is null, OS.conv_rate, b.conv_rate), iif(b.currency_code is null, OS.cur_code, b.currency_code) " +
                    " having Round(Sum(iif(OS.debit_credit = 0, OS.amount, - OS.amount)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);

                // Openings are written only when the outstanding query returns a usable data set.
                // Otherwise nothing is saved for bills in this period.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // The loop makes two passes over the same result set: the first picks customer
                    // rows and the second picks supplier rows.
                    for (int i = 1; i <= 2; i++)
                    {
                        // DrList holds only the rows of the current pass's ledger nature. Rows of
                        // any other nature are never saved as bill openings.
                        DataRow[] DrList;
                        // The first pass selects customer rows.
                        if (i == 1)
                        {
                            // GetHashCode on an enum returns its underlying integer, which is what
                            // nature_type holds. Customers are handled in the first pass and
                            // suppliers in the second.
                            DrList = DsStock.Tables[0].Select("nature_type = " + AbLedgerNature.Customer.GetHashCode());
                        }
                        else
                        {
                            // The second pass selects supplier rows with the same kind of filter
                            // expression.
                            DrList = DsStock.Tables[0].Select("nature_type = " + AbLedgerNature.Supplier.GetHashCode());
                        }
                        // A save is made only when this pass found at least one row, so an empty
                        // pass writes no opening document.
                        if (DrList != null)
                        {
                            if (DrList.Length > 0)
                            {
                                // One list is built per pass, and all its bills are saved together
                                // in a single call.
                                List<AbIOpeningBillsOutstanding> OSList = new List<AbIOpeningBillsOutstanding>();

                                // Each grouped bill row becomes one opening bill.
                                foreach (DataRow Dr in DrList)
                                {

                                    // Each outstanding bill becomes one opening entry. Its nested
                                    // location, party, salesman and agent objects are filled by id
                                    // only.
                                    AbIOpeningBillsOutstanding Os = new AbIOpeningBillsOutstanding();
                                    Os.location.id = ABConvert.ToString(Dr["location_id"]);
                                    Os.party.id = ABConvert.ToString(Dr["party_id"]);

                                    Os.bill_no = ABConvert.ToString(Dr["bill_no"]);
                                    // The original bill id and number are carried over, so the
                                    // opening refers to the same bill as in the old database.
                                    Os.bill_id = ABConvert.ToString(Dr["bill_id"]);
                                    // The bill date keeps the original bill's date, while the
                                    // voucher date below is moved to the day before the period.
                                    Os.bill_date = ABConvert.ToDateTimeString(Dr["bill_date"]);

                                    Os.salesman.id = ABConvert.ToString(Dr["salesman_id"]);
                                    // Salesman and agent come from the joined invoice, so they are
                                    // empty when the bill has no matching tr_invoice row.
                                    Os.agent.id = ABConvert.ToString(Dr["agent_id"]);

                                    // Opening bills are dated the day before the period starts.
                                    // Example: FromDate 04/01/2023 gives 03/31/2023.
                                    Os.vdate = ABConvert.ToDateTimeString(FromDate.AddDays(-1));
                                    // The query falls back to the invoice's vdate when it has no
                                    // due date.
                                    Os.due_date = ABConvert.ToDateTimeString(Dr["due_date"]);

                                    // The currency and rate come from the invoice when it has
                                    // them, and otherwise from the outstanding rows.
                                    Os.currency = ABConvert.ToString(Dr["cur_code"]);
                                    // The conversion rate is taken from the same source as the
                                    // currency above.
                                    Os.conversion_rate = ABConvert.ToDouble(Dr["conv_rate"]);
                                    // Amounts are stored as positive values, and the sign is
                                    // carried by debit_credit.
                                    Os.outstanding_fc = Math.Abs(ABConvert.ToDouble(Dr["outstanding_fc"]));
                                    // Both the local and foreign balances lose their sign here.
                                    // The direction is kept only in debit_credit.
                                    Os.outstanding_lc = Math.Abs(ABConvert.ToDouble(Dr["outstanding_lc"]));

                                    // The same signed local balance maps to opposite directions
                                    // for customers and suppliers.
                                    if (i == 1)
                                    {
                                        // For customers, a positive balance, meaning debit exceeds
                                        // credit, is a Debit opening.
                                        Os.debit_credit = ABConvert.ToDouble(Dr["outstanding_lc"]) > 0 ? AbDebitCredit.Debit : AbDebitCredit.Credit;
                                    }
                                    else
                                    {
                                        // For suppliers, only a negative balance is a Debit
                                        // opening. Zero cannot reach here because of the having
                                        // clause.
                                        Os.debit_credit = ABConvert.ToDouble(Dr["outstanding_lc"]) < 0 ? AbDebitCredit.Debit : AbDebitCredit.Credit;
                                    }

                                    // Every grouped bill of the current nature is added to the one
                                    // list saved for this pass.
                                    OSList.Add(Os);

                                }
                                // ext is switched to the new database only after the list is built
                                // from the old database's rows.
                                ext.offline_db_name = NewDBName;
                                ext.db_name = NewDBName;
                                // The opening is saved under the new company id, not the old one.
                                ext.company_id = c_id;

                                // Both passes pass the same vid, so the customer and supplier
                                // openings for this period share one voucher id. The menu type
                                // decides which opening list each batch is saved as.
                                RetObj = FABDataService.SaveOpeningBillsOutstanding(ext, false, vid.ToString(), i == 1 ? AbMenuMaster.OpeningBillsOutstandingCustomers : AbMenuMaster.OpeningBillsOutstandingSuppliers, OSList);
                            }
                        }
                    }
                }


                // Get Loyalty as on From-Date and Save as OPening
                ext.offline_db_name = OldDBName;
                // ext was last pointed at the new database by the save above, so it is switched
                // back to the old database before the next read.
                ext.db_name = OldDBName;
                // The old company id is needed again for the reads that follow.
                ext.company_id = old_company_id;

                // Net loyalty points per enterprise, counter, party and card type before FromDate.
                // Earn rows (0) add and other rows subtract. Example: 150 earned and 40 redeemed
                // gives 110. Groups that net to zero are dropped.
                DsStock = FABDataService.GetMisc(ext, "select l.enterprise_id, l.counter_id, l.party_id, l.card_type_id, " +
                    " round(sum(iif(l.earn_redeem = 0, l.points, -l.points)),2) as points " +
                    " from et_loyalty_point l " +
                    " where l.vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by l.enterprise_id, l.counter_id, l.party_id, l.card_type_id " +
                    " having round(sum(iif(l.earn_redeem = 0, l.points, -l.points)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);

                // Loyalty openings are written row by row, one insert for each grouped balance.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // Each grouped balance becomes one et_loyalty_point row in the new database.
                    foreach (DataRow Dr in DsStock.Tables[0].Rows)
                    {

                        // Points are stored as positive values. A positive net balance becomes an
                        // earn entry (0), and a negative one becomes a redeem entry (1).
                        double Points = Math.Abs(ABConvert.ToDouble(Dr["points"]));
                        // Example: a net 110 gives Points 110 with EarnRedeem 0. A net -20 gives
                        // Points 20 with EarnRedeem 1.
                        int EarnRedeem = ABConvert.ToDouble(Dr["points"]) > 0 ? 0 : 1;

                        // ext is reset inside the loop before each insert, so every loyalty row
                        // goes to the new database.
                        ext.offline_db_name = NewDBName;
                        ext.db_name = NewDBName;
                        // The inserted row is tagged with the new company id, both in ext and in
                        // the insert itself.
                        ext.company_id = c_id;

                        // Loyalty openings are dated FromDate itself, not the day before.
                        RetObj = FABDataService.ExecuteMisc(ext, " INSERT INTO et_loyalty_point(id,updated_at,enterprise_id,company_id,vtype,vid,vno,vdate,counter_id,party_id,card_type_id,earn_redeem,points) " +
                            "Values('"+ Guid.NewGuid() + "',#"+ DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,'"+ Dr["enterprise_id"] + "','"+ c_id + "'," +
                            AbMenuMaster.LoyaltyOpening.GetHashCode()+ ",'"+ vid + "', 'Opening/001',#"+ FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,'" +
                            Dr["counter_id"]+"','"+ Dr["party_id"] + "','" + Dr["card_type_id"] + "',"+ EarnRedeem + "," + Points+")", ABGeneral.DatabaseType.Online, null);
                    }
                }

                // Get Leave as on From-Date and Save as OPening
                ext.offline_db_name = OldDBName;
                // ext is switched back to the old database after the loyalty inserts.
                ext.db_name = OldDBName;
                // The old company id is again used for the read below.
                ext.company_id = old_company_id;

                // Net leave per employee and leave code before FromDate. debit_credit 0 adds nos
                // and any other value subtracts it. Example: 12 days at 0 and 5 days at 1 give 7.
                DsStock = FABDataService.GetMisc(ext, "select l.enterprise_id, l.emp_id, l.leave_code_id, " +
                    " round(sum(iif(l.debit_credit = 0, l.nos, -l.nos)),2) as points " +
                    " from et_leave_transaction l " +
                    " where l.vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by l.enterprise_id, l.emp_id, l.leave_code_id " +
                    " having round(sum(iif(l.debit_credit = 0, l.nos, -l.nos)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);

                // The leave openings are written only when the query returns a usable data set.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // All leave balances go into one list that is saved in a single call.
                    List<ABOpeningLeave> list = new List<ABOpeningLeave>();

                    // Each grouped balance becomes one opening leave entry.
                    foreach (DataRow Dr in DsStock.Tables[0].Rows)
                    {
                        // Only the employee, leave code and count are set on each entry.
                        ABOpeningLeave obj = new ABOpeningLeave();

                        // Employee and leave code ids are copied unchanged, so they must exist in
                        // the new database, which they do because it began as a full copy.
                        obj.emp_id = ABConvert.ToString(Dr["emp_id"]);
                        obj.leave_code_id = ABConvert.ToString(Dr["leave_code_id"]);
                        // Leave balances keep their sign, unlike the other openings, which split
                        // out an absolute value and a direction.
                        obj.nos = ABConvert.ToDouble(Dr["points"]);

                        // Every non-zero balance is added to the list.
                        list.Add(obj);
                    }
                    // ext is switched to the new database just before the single save.
                    ext.offline_db_name = NewDBName;
                    ext.db_name = NewDBName;
                    ext.company_id = c_id;
                    // The leave save goes through FABHRPayroll instead of FABDataService, with the
                    // list passed before ext.
                    RetObj = FABHRPayroll.SaveUpdate_OpeningLeave(list, ext);
                }

                // Get Barcode Wise as on From-Date and Save as OPening in Stock
                ext.offline_db_name = OldDBName;
                // The barcode query reads from the old database, like the other openings.
                ext.db_name = OldDBName;
                // The old company id is set again, though the barcode query itself has no company
                // filter.
                ext.company_id = old_company_id;

                // The quantity is barcode stock received minus the quantity billed through the
                // listed invoice types. Credit notes count negative, so they add stock back.
                // Example: 10 received, 3 billed, 1 credited gives 10 - (3 - 1) = 8. When no
                // invoice rows exist, val(null & '') makes the subtraction 0.
                DsStock = FABDataService.GetMisc(ext, "select b.enterprise_id, b.barcode, b.item_id, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5, b.garment_item_type, b.sales_rate," +
                    " mst_item.stock_unit_id, inv.branch_id, inv.warehouse_id, invdet.sub_item_id, " +
                    " sum(b.qty) - val((select sum(iif(vtype = " + AbMenuMaster.PartyCreditNote.GetHashCode() + ", -qty, qty)) from tr_invoice_detail where item_id = b.item_id and barcode = b.barcode and vtype IN (" + AbMenuMaster.PartyDebitNote.GetHashCode() + ", " + AbMenuMaster.Billing.GetHashCode() + ", " + AbMenuMaster.WholesaleInvoice.GetHashCode() + ", " + AbMenuMaster.PartyCreditNote.GetHashCode() + ")) & '') as qty " +
                    " from (((et_barcode b " +
                    " left outer join tr_invoice inv on inv.id = b.vid) " +
                    " left outer join tr_invoice_detail invdet on invdet.id = b.detail_id) " +
                    " left outer join mst_item on mst_item.id = b.item_id) " +
                    " where (select top 1 vdate from et_stock where vid = b.vid) < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by b.enterprise_id, b.barcode, b.item_id, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5, b.garment_item_type, b.sales_rate," +
                    " mst_item.stock_unit_id, inv.branch_id, inv.warehouse_id, invdet.sub_item_id ", ABGeneral.DatabaseType.Online, out Message, true);

                // Barcode openings are built only when the query returns a usable data set.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // Keyed by "branch|warehouse". Each value collects every barcode line saved
                    // into one opening document.
                    Dictionary<string, AbIBarcodeOpeningStock> StockList = new Dictionary<string, AbIBarcodeOpeningStock>();

                    // Each grouped barcode row is either skipped or added to the document for its
                    // branch and warehouse.
                    foreach (DataRow Dr in DsStock.Tables[0].Rows)
                    {
                        // Barcodes with no net quantity are skipped, so no zero-quantity opening
                        // rows are written.
                        if (ABConvert.ToDouble(Dr["qty"]) != 0)
                        {
                            // Stock is grouped per branch and warehouse pair, and one opening
                            // document is saved for each pair. ToGuid gives the key a uniform
                            // form.
                            string KeyString = ABConvert.ToGuid(Dr["branch_id"]) + "|" + ABConvert.ToGuid(Dr["warehouse_id"]);
                            // The first barcode seen for a branch and warehouse pair creates that
                            // pair's document.
                            if (StockList.ContainsKey(KeyString) == false)
                            {
                                StockList.Add(KeyString, new AbIBarcodeOpeningStock());
                                // The document keeps the raw branch and warehouse ids, not the
                                // ToGuid form used in the key.
                                StockList[KeyString].location_id = ABConvert.ToString(Dr["branch_id"]);
                                // The warehouse id is set once, when the document is created.
                                StockList[KeyString].warehouse_id = ABConvert.ToString(Dr["warehouse_id"]);
                            }

                            // Each barcode with a non-zero quantity becomes one item line.
                            AbIBarcodeOpeningItemDetail OpeningItemRow = new AbIBarcodeOpeningItemDetail();

                            // Each line gets a new Guid id, so no line ids are reused from the old
                            // database.
                            OpeningItemRow.id = Guid.NewGuid().ToString();
                            OpeningItemRow.item_id = ABConvert.ToString(Dr["item_id"]);
                            // The sub item comes from the joined invoice detail row, so it is
                            // empty when the barcode has no matching detail.
                            OpeningItemRow.sub_item_id = ABConvert.ToString(Dr["sub_item_id"]);
                            // The unit is the item master's stock unit, not a unit taken from the
                            // barcode row.
                            OpeningItemRow.unit_id = ABConvert.ToString(Dr["stock_unit_id"]);
                            OpeningItemRow.attrib_id_1 = ABConvert.ToString(Dr["attrib_id_1"]);
                            OpeningItemRow.attrib_id_2 = ABConvert.ToString(Dr["attrib_id_2"]);
                            OpeningItemRow.attrib_id_3 = ABConvert.ToString(Dr["attrib_id_3"]);
                            OpeningItemRow.attrib_id_4 = ABConvert.ToString(Dr["attrib_id_4"]);
                            OpeningItemRow.attrib_id_5 = ABConvert.ToString(Dr["attrib_id_5"]);
                            // The barcode value itself is carried over, so the same barcode is
                            // valid in the new period.
                            OpeningItemRow.barcode = ABConvert.ToString(Dr["barcode"]);
                            // The stored integer is cast straight to ABBusinessItemType, with no
                            // check that it is a defined value.
                            OpeningItemRow.garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(Dr["garment_item_type"]);
                            // mrp is filled from the barcode's sales rate as well.
                            OpeningItemRow.mrp = ABConvert.ToDouble(Dr["sales_rate"]);
                            // Every rate field is filled from the barcode's sales rate, so amount
                            // equals qty times sales rate.
                            OpeningItemRow.sales_rate = ABConvert.ToDouble(Dr["sales_rate"]);
                            OpeningItemRow.wholesale_rate = ABConvert.ToDouble(Dr["sales_rate"]);
                            OpeningItemRow.dealer_rate = ABConvert.ToDouble(Dr["sales_rate"]);
                            // Pack quantities are not tracked for barcode openings and are always
                            // written as 0.
                            OpeningItemRow.pack_qty = 0;
                            OpeningItemRow.gpack_qty = 0;
                            // The quantity keeps its sign from the query, unlike the ordinary
                            // stock openings further down, which use Math.Abs.
                            OpeningItemRow.qty = ABConvert.ToDouble(Dr["qty"]);
                            OpeningItemRow.rate = ABConvert.ToDouble(Dr["sales_rate"]);
                            // Example: qty 8 at rate 499 gives an amount of 3992.
                            OpeningItemRow.amount = OpeningItemRow.qty * OpeningItemRow.rate;

                            // The line is added to its pair's document, which was created above if
                            // it was not there yet.
                            StockList[KeyString].item_detail.Add(OpeningItemRow);
                        }
                    }

                    // One SaveBarcodeOpeningStock call is made for each branch and warehouse pair.
                    foreach (string FinalKeyString in StockList.Keys)
                    {
                        // ext is reset before each save, so every pair's document goes to the new
                        // database.
                        ext.offline_db_name = NewDBName;
                        ext.db_name = NewDBName;
                        ext.company_id = c_id;
                        // RetObj keeps only the result of the last pair's save.
                        RetObj = FABDataService.SaveBarcodeOpeningStock(StockList[FinalKeyString], ext);
                    }
                }


                // Get Stock in Old DB as on From-Date and Save as Opening in Stock

                ext.offline_db_name = OldDBName;
                // The stock query reads from the old database.
                ext.db_name = OldDBName;
                // The stock, multi detail, batch and ledger queries below use ext.company_id in
                // their where clauses, so this must be the old company id.
                ext.company_id = old_company_id;

                // Net stock per branch, warehouse, item, sub item, unit, five attributes, party
                // and jobber flag before FromDate. ri_tag 0 adds and any other value subtracts.
                // Example: 100 in and 30 out gives 70. The amount is netted the same way.
                DsStock = FABDataService.GetMisc(ext, "Select st.enterprise_id, " +
                    "st.branch_id, st.warehouse_id, st.item_id, (st.sub_item_id & '') as sub_item_id, st.unit_id, st.attribute1_id, st.attribute2_id, st.attribute3_id, st.attribute4_id, st.attribute5_id, " +
                    "st.party_id, st.with_jobber, mst_item.Separate_pack_unit,  round(sum(iif(st.ri_tag = 0, st.qty, -st.qty)),2) as qty, round(sum(iif(st.ri_tag = 0, st.pack_qty, -st.pack_qty)),2) as pack_qty, 0 as gpack_qty, round(sum(iif(st.ri_tag = 0, st.amount, -st.amount)),2) as amount " +
                    "from et_stock st " +
                    "left outer join mst_item on mst_item.id = st.item_id " +
                    "where st.company_id = '" + ext.company_id + "' and st.vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    "group by st.enterprise_id, st.branch_id, st.warehouse_id, st.item_id, (st.sub_item_id & ''), st.unit_id, st.attribute1_id, st.attribute2_id, st.attribute3_id, st.attribute4_id, st.attribute5_id, " +
                    "st.party_id, st.with_jobber, mst_item.Separate_pack_unit " +
                    "having round(sum(iif(st.ri_tag = 0, st.qty, -st.qty)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);


                // ext is set to the same old database and company again before the multi detail
                // query.
                ext.offline_db_name = OldDBName;
                ext.db_name = OldDBName;
                // The company filter below uses this value.
                ext.company_id = old_company_id;

                // Net multi detail quantities per item, sub item and the three values, for
                // et_stock rows dated before FromDate. gpack_qty is always returned as 0.
                DataSet DsStockMulti = FABDataService.GetMisc(ext, "select md.enterprise_id, md.item_id, (md.sub_item_id & '') as sub_item_id, md.value_1, md.value_2, md.value_3, " +
                    " round(sum(iif(md.ri_tag = 0, md.qty, -md.qty)),2) as qty, round(sum(iif(md.ri_tag = 0, md.pack_qty, -md.pack_qty)),2) as pack_qty, 0 as gpack_qty " +
                    " from et_stock_multi_detail md " +
                    " where md.company_id = '" + ext.company_id + "' and md.stock_id in (select id from et_stock where vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#) " +
                    " group by md.enterprise_id, md.item_id, (md.sub_item_id & ''), md.value_1, md.value_2, md.value_3 " +
                    " having round(sum(iif(md.ri_tag = 0, md.qty, -md.qty)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);


                // ext is set to the old database again before the batch query.
                ext.offline_db_name = OldDBName;
                ext.db_name = OldDBName;
                // The batch query's company filter uses this value.
                ext.company_id = old_company_id;

                // Net batch quantities per branch, warehouse, item, sub item, batch, manufacturer,
                // dates and rates before FromDate. ri_tag 0 adds and any other value subtracts.
                DataSet DsStockBatch = FABDataService.GetMisc(ext, "select b.enterprise_id, b.branch_id, b.warehouse_id, b.item_id, (b.sub_item_id & '') as sub_item_id, b.batch_no, b.manufacturer_name, b.barcode, b.manufacturing_date, b.expiry_date, b.mrp, b.sales_rate, " +
                    " round(sum(iif(b.ri_tag = 0, b.qty, -b.qty)),2) as qty,  " +
                    " round(sum(iif(b.ri_tag = 0, b.pack_qty, -b.pack_qty)),2) as pack_qty,  " +
                    " round(sum(iif(b.ri_tag = 0, b.gpack_qty, -b.gpack_qty)),2) as gpack_qty  " +
                    " from et_batch b " +
                    " where b.company_id = '" + ext.company_id + "' and b.vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by b.enterprise_id, b.branch_id, b.warehouse_id, b.item_id, (b.sub_item_id & ''), b.batch_no, b.manufacturer_name, b.manufacturing_date, b.expiry_date, b.mrp, b.sales_rate " +
                    " having round(sum(iif(b.ri_tag = 0, b.qty, -b.qty)),2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);
                // Only the main stock result decides whether a stock opening is built. Multi
                // detail and batch rows are attached only under a matching stock row.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // Keyed by "branch|warehouse", the same way as the barcode openings, so there
                    // is one stock opening document per pair.
                    Dictionary<string, AbIOpeningStock> StockList = new Dictionary<string, AbIOpeningStock>();

                    // Each grouped stock row becomes one item line in its pair's document.
                    foreach (DataRow Dr in DsStock.Tables[0].Rows)
                    {
                        // ToGuid gives the branch and warehouse ids a uniform form in the key.
                        string KeyString = ABConvert.ToGuid(Dr["branch_id"]) + "|" + ABConvert.ToGuid(Dr["warehouse_id"]);
                        // The first row for a pair creates that pair's document.
                        if (StockList.ContainsKey(KeyString) == false)
                        {
                            // New documents start empty. Their item, multi detail and batch
                            // collections are filled below.
                            StockList.Add(KeyString, new AbIOpeningStock());
                            StockList[KeyString].location_id = ABConvert.ToString(Dr["branch_id"]);
                            // The document keeps the raw branch and warehouse ids.
                            StockList[KeyString].warehouse_id = ABConvert.ToString(Dr["warehouse_id"]);
                        }

                        // One item line is created for each grouped stock row.
                        AbIOpeningItemDetail OpeningItemRow = new AbIOpeningItemDetail();

                        // Quantities and amount are stored as positive values.
                        double qty = Math.Abs(ABConvert.ToDouble(Dr["qty"]));
                        // Pack quantities are made positive like qty. Their signs are not stored
                        // anywhere.
                        double pack_qty = Math.Abs(ABConvert.ToDouble(Dr["pack_qty"]));
                        // gpack_qty is always 0 here, because the stock query returns 0 for it.
                        double gpack_qty = Math.Abs(ABConvert.ToDouble(Dr["gpack_qty"]));
                        // Example: a net amount of -250 becomes 250, and the rate below is then
                        // worked out from the positive values.
                        double amount = Math.Abs(ABConvert.ToDouble(Dr["amount"]));
                        // The rate is the average cost over the net quantity. Example: amount 250
                        // over qty 10 gives 25. qty cannot be zero after rounding because of the
                        // having clause.
                        double rate = amount / qty;
                        double total_qty = ABConvert.ToDouble(Dr["qty"]);
                        
                        // The stored amount is the absolute net value, with no debit or credit
                        // direction.
                        OpeningItemRow.amount = amount;
                        OpeningItemRow.item_id = ABConvert.ToString(Dr["item_id"]);
                        OpeningItemRow.sub_item_id = ABConvert.ToString(Dr["sub_item_id"]);
                        // The unit comes from the et_stock row group, so the same item can appear
                        // on separate lines for different units.
                        OpeningItemRow.unit_id = ABConvert.ToString(Dr["unit_id"]);
                        OpeningItemRow.gpack_qty = gpack_qty;
                        OpeningItemRow.pack_qty = pack_qty;
                        // The item's Separate_pack_unit value is cast to ABUnitOption.
                        OpeningItemRow.unit_option = (ABUnitOption)ABConvert.ToInt32(Dr["Separate_pack_unit"]);
                        OpeningItemRow.qty = qty;
                        // The rate is the average cost worked out above from absolute values.
                        OpeningItemRow.rate = rate;

                        // The line joins its branch and warehouse document before any multi or
                        // batch rows are added.
                        StockList[KeyString].item_detail.Add(OpeningItemRow);

                        // Multi Detail
                        if (!AbValidateData.IsNotValidDataSet(DsStockMulti))
                        {
                            // Multi detail and batch rows are matched on item_id and sub_item_id
                            // only, not on branch or warehouse. sub_item_id was selected as
                            // (sub_item_id & '') in all three queries, so a null becomes an empty
                            // string and the string comparison in Select still matches.
                            DataRow[] DrMultiDetail = DsStockMulti.Tables[0].Select("item_id = '" + ABConvert.ToString(Dr["item_id"]) + "' and sub_item_id = '" + ABConvert.ToString(Dr["sub_item_id"]) + "'");
                            // Select returns an array, empty when no rows match, so the save sees
                            // only matching rows.
                            if (DrMultiDetail != null)
                            {
                                // Multi detail rows are attached only when at least one row
                                // matches this item.
                                if (DrMultiDetail.Length > 0)
                                {
                                    // Each matching multi detail group becomes one row on the
                                    // document.
                                    foreach (DataRow drMD in DrMultiDetail)
                                    {
                                        // One multi detail row is created for each matching group.
                                        AbIMultiDetailRow multiRow = new AbIMultiDetailRow();

                                        // value_1 to value_3 are stored as imei1 to imei3.
                                        multiRow.imei1 = ABConvert.ToString(drMD["value_1"]);
                                        multiRow.imei2 = ABConvert.ToString(drMD["value_2"]);
                                        multiRow.imei3 = ABConvert.ToString(drMD["value_3"]);
                                        multiRow.item_id = ABConvert.ToString(drMD["item_id"]);
                                        multiRow.sub_item_id = ABConvert.ToString(drMD["sub_item_id"]);
                                        // Multi detail quantities keep their signs from the query.
                                        multiRow.qty = ABConvert.ToDouble(drMD["qty"]);
                                        multiRow.pack_qty = ABConvert.ToDouble(drMD["pack_qty"]);
                                        // This is always 0, because the multi detail query returns
                                        // 0 as gpack_qty.
                                        multiRow.grand_pack_qty = ABConvert.ToDouble(drMD["gpack_qty"]);

                                        // Multi detail rows go on the document, not on the item
                                        // line.
                                        StockList[KeyString].multi_details.Add(multiRow);
                                    }
                                }
                            }
                        }
                        // Batch Detail
                        if (!AbValidateData.IsNotValidDataSet(DsStockBatch))
                        {
                            // Batch rows are matched on the same item and sub item key as the
                            // multi detail rows.
                            DataRow[] DrBatchDetail = DsStockBatch.Tables[0].Select("item_id = '" + ABConvert.ToString(Dr["item_id"]) + "' and sub_item_id = '" + ABConvert.ToString(Dr["sub_item_id"]) + "'");
                            // Select returns an array, empty when no batch matches.
                            if (DrBatchDetail != null)
                            {
                                // Batch rows are attached only when at least one batch matches.
                                if (DrBatchDetail.Length > 0)
                                {
                                    // Each matching batch group becomes one batch row.
                                    foreach (DataRow drBD in DrBatchDetail)
                                    {
                                        // One AbBatchInfo row is created for each matching batch
                                        // group.
                                        AbBatchInfo batchInfoRow = new AbBatchInfo();

                                        batchInfoRow.item_id = ABConvert.ToString(drBD["item_id"]);
                                        batchInfoRow.sub_item_id = ABConvert.ToString(drBD["sub_item_id"]);
                                        batchInfoRow.batch_no = ABConvert.ToString(drBD["batch_no"]);
                                        batchInfoRow.manufacturer_name = ABConvert.ToString(drBD["manufacturer_name"]);
                                        // The barcode comes from the batch row as selected.
                                        batchInfoRow.barcode = ABConvert.ToString(drBD["barcode"]);
                                        // Batch quantities keep their signs from the query.
                                        batchInfoRow.batch_qty = ABConvert.ToDouble(drBD["qty"]);
                                        batchInfoRow.batch_pack_qty = ABConvert.ToDouble(drBD["pack_qty"]);
                                        batchInfoRow.batch_gpack_qty = ABConvert.ToDouble(drBD["gpack_qty"]);
                                        // Dates are parsed to DateTime and then formatted with
                                        // ABConvert.ToDateTimeString, the same formatter used for
                                        // the bill dates above.
                                        batchInfoRow.expiry_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(drBD["expiry_date"]));
                                        batchInfoRow.manufacturing_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(drBD["manufacturing_date"]));
                                        // Each batch row carries its own warehouse id.
                                        batchInfoRow.warehouse_id = ABConvert.ToString(drBD["warehouse_id"]);
                                        batchInfoRow.mrp = ABConvert.ToDouble(drBD["mrp"]);
                                        // The batch sales rate is stored in sale_rate.
                                        batchInfoRow.sale_rate = ABConvert.ToDouble(drBD["sales_rate"]);

                                        // Batch rows are added to the document's batch_details
                                        // collection.
                                        StockList[KeyString].batch_details.Add(batchInfoRow);
                                    }
                                }
                            }
                        }
                    }

                    // One SaveOpeningStock call is made for each branch and warehouse document.
                    foreach (string FinalKeyString in StockList.Keys)
                    {
                        // ext is reset before each save so that every document goes to the new
                        // database.
                        ext.offline_db_name = NewDBName;
                        ext.db_name = NewDBName;
                        ext.company_id = c_id;
                        // RetObj keeps only the last document's result.
                        RetObj = FABDataService.SaveOpeningStock(StockList[FinalKeyString], ext);
                    }
                }

                // The ledger query reads from the old database.
                ext.offline_db_name = OldDBName;
                ext.db_name = OldDBName;
                // The ledger query's company filter uses this value.
                ext.company_id = old_company_id;

                // Net ledger balances before FromDate, for ledgers whose main_parent_code is one
                // of the two listed codes. debit_credit 0 adds and any other value subtracts.
                // Groups whose rounded local amount is zero are dropped.
                DsStock = FABDataService.GetMisc(ext, "select tm.enterprise_id, tm.branch_id, tm.gl_id, tm.sl_id, tm.party_id, tm.sub_party_id, tm.pos_party_id, tm.currency_code, tm.attribute1_id, tm.attribute2_id, tm.attribute3_id, tm.attribute4_id, tm.attribute5_id, " +
                    " round(sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)),2) as amount, round(sum(iif(tm.debit_credit = 0, tm.cur_amount, -tm.cur_amount)),2) as cur_amount " +
                    " from et_transaction_master tm " +
                    " left outer join mst_ledger l on l.id = tm.gl_id " +
                    " where tm.company_id = '" + ext.company_id + "' and l.main_parent_code in ('10000000', '20000000') " +
                    " and tm.vdate < #" + FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                    " group by tm.enterprise_id, tm.branch_id, tm.gl_id, tm.sl_id, tm.party_id, tm.sub_party_id, tm.pos_party_id, tm.currency_code, tm.attribute1_id, tm.attribute2_id, tm.attribute3_id, tm.attribute4_id, tm.attribute5_id " +
                    " having round(sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)), 2) <> 0 ", ABGeneral.DatabaseType.Online, out Message, true);


                // Ledger openings are written only when the query returns a usable data set.
                if (!AbValidateData.IsNotValidDataSet(DsStock))
                {
                    // Keyed by branch id, with one list of opening rows per branch.
                    Dictionary<string, List<AbIOpeningFinancial>> StockList = new Dictionary<string, List<AbIOpeningFinancial>>();

                    // Each grouped ledger balance becomes one opening row.
                    foreach (DataRow Dr in DsStock.Tables[0].Rows)
                    {
                        // Both amounts are stored as positive values, and the direction goes into
                        // debit_credit.
                        double amount = Math.Abs(ABConvert.ToDouble(Dr["amount"]));
                        // The absolute currency amount is used only for the rate below.
                        double cur_amount = Math.Abs(ABConvert.ToDouble(Dr["cur_amount"]));
                        // A positive net amount is a Debit opening, and anything else is a Credit
                        // opening.
                        AbDebitCredit debit_credit = ABConvert.ToDouble(Dr["amount"]) > 0 ? AbDebitCredit.Debit : AbDebitCredit.Credit;
                        // The rate is local amount per currency unit, and it is 0 when there is no
                        // currency amount. Example: 8300 over 100 gives 83.
                        double rate = cur_amount == 0 ? 0 : amount / cur_amount;

                        // Ledger openings are grouped by branch, and one save is made for each
                        // branch.
                        string KeyString = ABConvert.ToString(Dr["branch_id"]);

                        // The first row for a branch creates that branch's list.
                        if (StockList.ContainsKey(KeyString) == false)
                        {
                            // Each branch's list starts empty and is filled by the rows that
                            // follow.
                            StockList.Add(KeyString, new List<AbIOpeningFinancial>());
                        }
                        // One opening row is created for each grouped balance.
                        AbIOpeningFinancial OpeningRow = new AbIOpeningFinancial();

                        OpeningRow.amount = amount;
                        OpeningRow.debit_credit = debit_credit;
                        // Every ledger opening row is saved with is_ar_ap set to false.
                        OpeningRow.is_ar_ap = false;
                        // The ledger is the general ledger id from et_transaction_master.
                        OpeningRow.ledger_id = ABConvert.ToString(Dr["gl_id"]);
                        OpeningRow.location_id = ABConvert.ToString(Dr["branch_id"]);
                        // The party id is carried over, though the rows were also grouped by
                        // sl_id, sub party and POS party, which are not copied.
                        OpeningRow.party_id = ABConvert.ToString(Dr["party_id"]);
                        OpeningRow.attrib_id_1 = ABConvert.ToString(Dr["attribute1_id"]);
                        OpeningRow.attrib_id_2 = ABConvert.ToString(Dr["attribute2_id"]);
                        OpeningRow.attrib_id_3 = ABConvert.ToString(Dr["attribute3_id"]);
                        OpeningRow.attrib_id_4 = ABConvert.ToString(Dr["attribute4_id"]);
                        // The five attributes are copied across so that the opening keeps the same
                        // analysis split as the old balances.
                        OpeningRow.attrib_id_5 = ABConvert.ToString(Dr["attribute5_id"]);



                        // The row is added to its branch's list.
                        StockList[KeyString].Add(OpeningRow);
                    }

                    // One SaveOpeningFinancial call is made per branch.
                    foreach (string FinalKeyString in StockList.Keys)
                    {
                        // ext is reset before each save so that every list goes to the new
                        // database.
                        ext.offline_db_name = NewDBName;
                        ext.db_name = NewDBName;
                        ext.company_id = c_id;
                        // RetObj keeps only the last branch's result.
                        RetObj = FABDataService.SaveOpeningFinancial(StockList[FinalKeyString], ext);
                    }
                }


                // Advanced at the end of each non-first row, so it keeps matching the row's
                // position.
                counter++;
            }

            // Delete all old company data
            ext.offline_db_name = OldDBName;
            // The final cleanup runs against the old database, after every opening has been read
            // from it.
            ext.db_name = OldDBName;
            // The old company id is used in every delete in this batch.
            ext.company_id = old_company_id;

            // A fresh batch holds the cleanup statements for the old database.
            CommandList = new List<string>();

            // The list of tables with company_id is loaded again for the cleanup.
            list_main_tables = AbGeneralFunction.GetTableListWithCompanyID();

            // The old company's ent_company row is deleted first in the batch.
            CommandList.Add("Delete from ent_company where id = '" + old_company_id+"' ");

            // This loop adds the full set of deletes once for each row of dt. After the first set
            // has run, the repeated statements match no rows.
            foreach (DataRow Row in dt.Rows)
            {
                // Main Tables
                foreach (string TableName in list_main_tables)
                {
                    // These deletes have no Top 1000 limit, so each statement removes every row
                    // the old company owns in that table.
                    CommandList.Add("Delete from " + TableName + " where company_id = '" + old_company_id + "'");
                }
            }
            
            // Execute
            FABDataService.ExecuteMisc(ext, CommandList, ABGeneral.DatabaseType.Online);

            // Reaching this point returns Success, whatever results were stored in RetObj along
            // the way.
            return new ABServiceRetObject(ABGeneral.APIReturnCode.Success, "");
        }

        /// <summary>
        /// Returns true when IndexOfAny finds no invalid character and so returns -1. The check is
        /// used on the old name and on every new name before any file is written.
        /// </summary>
        private static bool IsValidDBFileName(string DBName)
        {
            // A null name is treated as empty. Any character invalid in a file name, including
            // path separators, fails the check, so a name cannot point outside the MDB folder.
            return (DBName ?? "").IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        #endregion

        }
    #endregion
}
