/*
 * Maps menu and document types to their database tables, and exports one enterprise's data from a
 * MySQL database as SQL INSERT scripts. GetTableName is a standalone switch lookup.
 * ExportDataForEnterprise lists the base tables and orders them through GetExportOrder. For each
 * table it records the columns in a schema description and writes one INSERT statement per
 * selected row into numbered .sql files, starting a new file once a size threshold is reached. The
 * files are compressed into the returned object and then deleted, the schema goes back as JSON,
 * and any failure returns a SYSTEMEXCEPTION result that names the table being processed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.Text;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        /// <summary>
        /// Returns the table behind a menu type. The detail flag picks the line-item table for
        /// types that have a header/detail pair, and types that map to a single table ignore it.
        /// For example, tr_sales_invoice gives tr_invoice, or tr_invoice_detail when detail is
        /// true, while mst_supplier gives mst_party either way. Many menu types share one table, so
        /// a table name cannot be mapped back to a single menu type.
        /// </summary>
        internal static string GetTableName(AbMenuMaster master_type, bool detail = false)
        {
            // Starts empty, so a menu type that no case lists falls through and the method returns
            // an empty string; callers have to treat empty as "no table".
            string schemaName = string.Empty;

            // This check runs before the switch and takes priority over it, so any type it accepts
            // returns mst_common even if the switch also lists that type.
            if (ABConvertBusiness.IsCommonMasterCase(master_type)) { return "mst_common"; }

            switch (master_type)
            {
                case AbMenuMaster.mwfm_target:
                case AbMenuMaster.mwfm_target_competition:
                    schemaName = "mst_target_template"; break;
                case AbMenuMaster.mst_ent_admin_user_role: schemaName = "mst_user_role"; break;
                case AbMenuMaster.crm_contact_master:
                    schemaName = "abcrm_mst_contact"; break;
                case AbMenuMaster.mst_brand: schemaName = "mst_brand"; break;
                case AbMenuMaster.waba_campaign_master: schemaName = "mst_waba_campaign"; break;
                case AbMenuMaster.pick_pack_master: schemaName = "mst_pick_pack"; break;
                case AbMenuMaster.expense_claim_head_master: schemaName = "mst_expense_head"; break;
                case AbMenuMaster.crm_customer_prospect: schemaName = "abcrm_mst_prospect"; break;
                case AbMenuMaster.crm_lead_management:
                case AbMenuMaster.m_abcrm_lead: schemaName = "abcrm_tr_lead"; break;
                case AbMenuMaster.crm_customer_care_ticket: schemaName = "abcrm_tr_customer_care_ticket"; break;
                case AbMenuMaster.work_project_master: schemaName = "mst_work_project"; break;
                case AbMenuMaster.work_project_stage_master: schemaName = "mst_work_project_stage"; break;
                case AbMenuMaster.work_activity_master: schemaName = "mst_work_activity"; break;
                case AbMenuMaster.venture_project_revenue_category: schemaName = "mst_project_revenue_category"; break;
                case AbMenuMaster.work_site_master: schemaName = "mst_work_site"; break;
                case AbMenuMaster.mst_state: schemaName = "mst_state"; break;
                case AbMenuMaster.mst_sub_item: schemaName = "mst_sub_item"; break;
                case AbMenuMaster.mst_currency: schemaName = "mst_currency"; break;
                case AbMenuMaster.mst_ledger_group: schemaName = "mst_ledger_group"; break;
                case AbMenuMaster.mst_item_specification_type: schemaName = "mst_item_specification_type"; break;
                case AbMenuMaster.mst_item_specification_mapping: schemaName = "mst_item_specification_mapping"; break;
                case AbMenuMaster.mst_item_specification_group: schemaName = "mst_item_specification_group"; break;
                case AbMenuMaster.mst_item_specification_value: schemaName = "mst_item_specification_value"; break;
                case AbMenuMaster.mst_item_specification_template: schemaName = "mst_item_specification_template"; break;
                case AbMenuMaster.mst_free_item_template: schemaName = "mst_free_item_template"; break;
                case AbMenuMaster.mst_suggested_item_template: schemaName = "mst_suggested_item_template"; break;
                case AbMenuMaster.mst_similar_item_template: schemaName = "mst_similar_item_template"; break;
                case AbMenuMaster.mst_itemset_template: schemaName = "mst_itemset_template"; break;
                case AbMenuMaster.mst_supplier:
                case AbMenuMaster.mst_customer:
                    schemaName = "mst_party"; break;
                case AbMenuMaster.mst_agent_broker: schemaName = "mst_agent_broker"; break;
                case AbMenuMaster.jobcard_service_item_master: schemaName = "mst_jobcard_service_item"; break;
                case AbMenuMaster.mst_shift: schemaName = "mst_employee_shift"; break;
                case AbMenuMaster.mst_late_rule:
                case AbMenuMaster.mst_early_rule:
                    schemaName = "mst_employee_late_early_rule"; break;
                case AbMenuMaster.mst_city: schemaName = "mst_city"; break;
                case AbMenuMaster.mst_share_master: schemaName = "mst_investment"; break;
                case AbMenuMaster.mst_marketing_campaign: schemaName = "mst_coupon"; break;
                case AbMenuMaster.mst_employee_skillset: schemaName = "mst_skill_set"; break;
                case AbMenuMaster.mst_territory: schemaName = "mst_territory"; break;
                case AbMenuMaster.mst_employee_designation: schemaName = "mst_employee_designation"; break;
                case AbMenuMaster.mst_employee_department: schemaName = "mst_employee_department"; break;
                case AbMenuMaster.mst_employee_category: schemaName = "mst_employee_category"; break;
                case AbMenuMaster.mst_transporter: schemaName = "mst_transporter"; break;
                case AbMenuMaster.mst_price_category:
                case AbMenuMaster.mst_price_group:
                    schemaName = "mst_price_category"; break;
                case AbMenuMaster.production_floor: schemaName = "mst_production_floor"; break;
                case AbMenuMaster.doc_category_master:
                case AbMenuMaster.doc_employee_document_master:
                case AbMenuMaster.trainingMaterial:
                case AbMenuMaster.conductingEventMaster:
                case AbMenuMaster.DOCUMENT_CATEGORY_SALES:
                case AbMenuMaster.DOCUMENT_CATEGORY_PURCHASE:
                case AbMenuMaster.DOCUMENT_CATEGORY_INVENTORY:
                case AbMenuMaster.DOCUMENT_CATEGORY_POS:
                    schemaName = "mst_document_category"; break;
                case AbMenuMaster.mst_loyalty_card: schemaName = "mst_loyalty_card"; break;
                case AbMenuMaster.pos_counter_master: schemaName = "mst_pos_counter"; break;
                case AbMenuMaster.pay_leave_master: schemaName = "mst_employee_leave"; break;
                case AbMenuMaster.mst_employee: schemaName = "mst_employee"; break;
                case AbMenuMaster.mst_ledger: schemaName = "mst_ledger"; break;
                case AbMenuMaster.mst_ledger_consolidated: schemaName = "mst_ledger_attributes"; break;
                case AbMenuMaster.mst_sales_executive: schemaName = "mst_sales_executive"; break;
                case AbMenuMaster.mst_payment_terms: schemaName = "mst_payment_terms"; break;
                case AbMenuMaster.work_project_payment_stage_master: schemaName = "mst_payment_stage"; break;
                case AbMenuMaster.work_project_progress_milestone_master: schemaName = "mst_progress_milestone"; break;
                case AbMenuMaster.mst_platform_master:
                case AbMenuMaster.mst_farmer_master:
                    schemaName = "mst_party_category"; break;
                case AbMenuMaster.mst_unit: schemaName = "mst_item_unit"; break;
                case AbMenuMaster.mst_item_consolidated: schemaName = "mst_item_attributes"; break;
                case AbMenuMaster.mst_fixed_asset_consolidated: schemaName = "mst_fixed_asset_attributes"; break;
                case AbMenuMaster.mst_item_master_consolidated: schemaName = "mst_item_master_attributes"; break;
                case AbMenuMaster.work_timesheet_category: schemaName = "mst_timesheet_attributes"; break;
                case AbMenuMaster.mst_sub_item_master_consolidated: schemaName = "mst_sub_item_master_attributes"; break;
                case AbMenuMaster.mst_category: schemaName = "mst_item_category"; break;
                case AbMenuMaster.mst_user_ext_list:
                    schemaName = "ent_user"; break;
                case AbMenuMaster.mst_location: schemaName = "mst_location"; break;
                case AbMenuMaster.mst_port: schemaName = "mst_port"; break;
                case AbMenuMaster.mst_godown: schemaName = "mst_warehouse"; break;
                case AbMenuMaster.mst_license_master:
                case AbMenuMaster.mst_cloud_activation_master:
                case AbMenuMaster.ven_sigma_master:
                    schemaName = "mst_dispatch_from"; break;
                case AbMenuMaster.mst_tax_code: schemaName = "mst_tax_code"; break;
                case AbMenuMaster.mst_tax_category: schemaName = "mst_mapping_code_master"; break;
                case AbMenuMaster.mst_document_prefix: schemaName = "mst_prefix"; break;
                case AbMenuMaster.mst_item_classification: schemaName = "mst_gst_classification"; break;
                case AbMenuMaster.mst_department:
                case AbMenuMaster.mst_device_type:
                    schemaName = "mst_item_group"; break;
                case AbMenuMaster.mst_pos_customer: schemaName = "mst_pos_customer"; break;
                case AbMenuMaster.mst_tender_type: schemaName = "mst_tender_type"; break;
                case AbMenuMaster.mst_item_composition: schemaName = "tr_bom"; break;
                case AbMenuMaster.mst_rate:
                case AbMenuMaster.mwfm_rate:
                    schemaName = "mst_rate"; break;
                case AbMenuMaster.venture_quick_inventory: schemaName = "tr_physical_stock"; break;
                case AbMenuMaster.mst_charge_master_costcenter:
                case AbMenuMaster.mst_charge_master_serialnumber:
                    schemaName = "mst_partywise_charges"; break;
                case AbMenuMaster.mst_service_item:
                case AbMenuMaster.mst_item:
                    schemaName = "mst_item"; break;
                case AbMenuMaster.mst_bank: schemaName = "mst_bank"; break;
                case AbMenuMaster.mst_holidays: schemaName = "mst_holidays"; break;
                case AbMenuMaster.mst_roster_holidays: schemaName = "mst_roster_holidays"; break;
                case AbMenuMaster.tr_sales_quotation:
                case AbMenuMaster.tr_purchase_quotation:
                case AbMenuMaster.SalesInvoice:
                case AbMenuMaster.PurchaseInvoice:
                case AbMenuMaster.tr_sales_invoice:
                case AbMenuMaster.tr_purchase_invoice:
                case AbMenuMaster.tr_expenses_invoice:
                case AbMenuMaster.tr_memo_invoice:
                case AbMenuMaster.tr_debit_note:
                case AbMenuMaster.tr_credit_note:
                case AbMenuMaster.tr_purchase_return_invoice:
                case AbMenuMaster.tr_sales_return_invoice:
                case AbMenuMaster.tr_sales_discount_invoice:
                case AbMenuMaster.tr_purchase_discount_invoice:
                case AbMenuMaster.tr_sales_service_invoice:
                case AbMenuMaster.tr_purchase_service_invoice:
                case AbMenuMaster.tr_proforma_invoice:
                    // Every invoice-like type, sales and purchase alike, shares one header table
                    // and one detail table, so these documents are told apart by row data, not by
                    // table.
                    schemaName = detail ? "tr_invoice_detail" : "tr_invoice";
                    break;
                case AbMenuMaster.tr_itc_adjustment:
                    schemaName = detail ? "tr_gst_adjustment_detail" : "tr_gst_adjustment";
                    break;
                case AbMenuMaster.jobcard:
                    schemaName = detail ? "tr_jobcard_detail" : "tr_jobcard";
                    break;
                case AbMenuMaster.jobcard_material_issue:
                case AbMenuMaster.jobcard_material_receipt:
                    schemaName = detail ? "tr_jobcard_material_detail" : "tr_jobcard_material";
                    break;
                case AbMenuMaster.requisition:
                    schemaName = detail ? "tr_requisition_detail" : "tr_requisition";
                    break;
                case AbMenuMaster.tr_marketplace_payment_settlement:
                    schemaName = detail ? "tr_market_place_payment_detail" : "tr_market_place_payment";
                    break;
                // Dispatch, goods receipt and delivery-note types all share tr_delivery and its
                // detail table.
                case AbMenuMaster.DISPATCH:
                case AbMenuMaster.tr_sales_return_dn:
                case AbMenuMaster.tr_purchase_dn:
                case AbMenuMaster.tr_purchase_return_dn:
                case AbMenuMaster.GRN:
                case AbMenuMaster.MaterialReceiptNote:
                    schemaName = detail ? "tr_delivery_detail" : "tr_delivery";
                    break;
                // Receipts, payments, cash withdrawals and deposits, and post-dated cheques share
                // the cash/bank header and detail tables.
                case AbMenuMaster.tr_receipt:
                case AbMenuMaster.tr_payment:
                case AbMenuMaster.tr_cash_withdrawal:
                case AbMenuMaster.tr_cash_deposit:
                case AbMenuMaster.tr_post_dated_cheque:
                    schemaName = detail ? "tr_cash_bank_detail" : "tr_cash_bank";
                    break;
                case AbMenuMaster.tr_estimate: schemaName = detail ? "tr_estimate_detail" : "tr_estimate"; break;
                case AbMenuMaster.tr_expense_journal: schemaName = detail ? "tr_expense_journal_detail" : "tr_expense_journal"; break;
                case AbMenuMaster.tr_journal: schemaName = detail ? "tr_journal_detail" : "tr_journal"; break;
                case AbMenuMaster.tr_daily_attendance: schemaName = "tr_pay_attendence_daily"; break;
                case AbMenuMaster.tr_production_adjustment_fg:
                case AbMenuMaster.tr_production_adjustment_in:
                case AbMenuMaster.tr_production_adjustment_out:
                case AbMenuMaster.MaterialReceipt:
                case AbMenuMaster.MaterialAddition_Insert:
                case AbMenuMaster.MaterialSubtraction_Insert:
                case AbMenuMaster.MaterialAdjustment:
                case AbMenuMaster.MaterialConsumption:
                    schemaName = detail ? "tr_material_adjustment_detail" : "tr_material_adjustment"; break;
                case AbMenuMaster.tr_site_transfer_out:
                case AbMenuMaster.tr_site_transfer_in:
                case AbMenuMaster.tr_site_adj_out:
                case AbMenuMaster.tr_site_adj_in:
                    schemaName = detail ? "tr_material_site_detail" : "tr_material_site"; break;
                case AbMenuMaster.tr_boq:
                    schemaName = detail ? "tr_project_boq_detail" : "tr_project_boq"; break;
                case AbMenuMaster.tr_job_order_inward:
                case AbMenuMaster.tr_job_order_outward:
                case AbMenuMaster.external_job_order_receipt:
                case AbMenuMaster.external_job_order_issue:
                    schemaName = detail ? "tr_jobwork_detail" : "tr_jobwork"; break;
                // These two map to tr_payment with no detail variant, so passing detail as true
                // still returns the same table.
                case AbMenuMaster.tr_site_receipt:
                case AbMenuMaster.tr_site_issue:
                    schemaName = "tr_payment"; break;
                case AbMenuMaster.tr_issue_for_production:
                case AbMenuMaster.emizen_batch_production:
                    schemaName = detail ? "tr_bom_production_detail" : "tr_bom_production"; break;
                case AbMenuMaster.rac_plan: schemaName = "pbp_rcn_tr_prod_plan"; break;
                case AbMenuMaster.rac_boiling: schemaName = "pbp_rcn_tr_prod_boil"; break;
                case AbMenuMaster.rac_cutting: schemaName = "pbp_rcn_tr_prod_cutting"; break;
                case AbMenuMaster.rac_humidity: schemaName = "pbp_rcn_tr_prod_humidity"; break;
                case AbMenuMaster.rac_peeling: schemaName = "pbp_rcn_tr_prod_peeling"; break;
                case AbMenuMaster.rac_grading: schemaName = "pbp_rcn_tr_prod_grading"; break;
                case AbMenuMaster.tr_production_floor_in:
                case AbMenuMaster.tr_production_floor_out:
                case AbMenuMaster.tr_production_floor_adj:
                    schemaName = detail ? "tr_production_floor_material_detail" : "tr_production_floor_material"; break;
                case AbMenuMaster.tr_journal_voucher: schemaName = "tr_transfer_journal"; break;
                case AbMenuMaster.InterBranchIssue:
                case AbMenuMaster.InterBranchReceipt:
                    schemaName = detail ? "tr_interbranch_detail" : "tr_interbranch"; break;
                case AbMenuMaster.tr_fund_transfer_sender:
                    schemaName = "tr_interbranch_fund_transfer"; break;
                case AbMenuMaster.tr_sales_order:
                case AbMenuMaster.tr_purchase_order:
                case AbMenuMaster.tr_sales_order_invoice:
                case AbMenuMaster.POSOrderEntry:
                case AbMenuMaster.svPOSOrder:
                    schemaName = detail ? "tr_order_detail" : "tr_order"; break;
                case AbMenuMaster.tr_tender_settlement: schemaName = detail ? "tr_tender_settlement_detail" : "tr_tender_settlement"; break;
                case AbMenuMaster.tr_pos_payment: schemaName = "tr_pos_payment"; break;
                case AbMenuMaster.mst_item_weighment:
                    schemaName = "tr_item_weighment"; break;
                case AbMenuMaster.tr_leave_application:
                    schemaName = detail ? "tr_pay_leave_application_detail" : "tr_pay_leave_application"; break;
                case AbMenuMaster.tr_inventory_to_asset:
                    schemaName = detail ? "tr_inventory_to_asset_detail" : "tr_inventory_to_asset"; break;
                case AbMenuMaster.tr_asset_to_inventory: schemaName = "tr_asset_to_inventory"; break;
                case AbMenuMaster.tr_fixed_asset_transfer: schemaName = "tr_asset_transfer"; break;
                case AbMenuMaster.tr_pos_sales_order: schemaName = "tr_pos_alteration_order"; break;
                case AbMenuMaster.tr_pos_sales_delivery: schemaName = "tr_pos_alteration_delivery"; break;
                case AbMenuMaster.tr_work_timesheet: schemaName = detail ? "tr_timesheet_detail" : "tr_timesheet"; break;
                case AbMenuMaster.tr_expense_claim: schemaName = detail ? "tr_expense_claim_detail" : "tr_expense_claim"; break;
                case AbMenuMaster.tr_pdc_sender:
                case AbMenuMaster.tr_pdc_receiver:
                    schemaName = detail ? "tr_pdc_detail" : "tr_pdc"; break;
                case AbMenuMaster.tr_daily_to_monthly_leave_encashment: schemaName = "tr_pay_leave_encashment"; break;
                case AbMenuMaster.tr_leave_adjustment: schemaName = "tr_pay_leave_adjustment"; break;
                case AbMenuMaster.tr_employee_remark: schemaName = "tr_pay_employee_remark"; break;
                case AbMenuMaster.tr_employee_resignation: schemaName = "tr_pay_end_of_service"; break;
                case AbMenuMaster.mst_pos_promotion: schemaName = "mst_pos_promotion"; break;
                // These types are listed with an empty name, which gives the same result as a type
                // the switch does not list.
                case AbMenuMaster.mwfm_vendor_evaluation:
                case AbMenuMaster.mwfm_market_management:
                case AbMenuMaster.mwfm_new_product_recipe_planning:
                case AbMenuMaster.tr_monthly_attendance:
                case AbMenuMaster.pay_language:
                case AbMenuMaster.mst_tender:
                    schemaName = ""; break;
            }

            return schemaName;
        }

        /// <summary>
        /// Builds a full data export for the enterprise in apiData and returns it as compressed SQL
        /// scripts plus a JSON schema description. The input chooses the source database (db_type)
        /// and whether print formats are included (with_print_format). It also sets the target
        /// dialect (for_mysql), which changes column-name quoting, string escaping and date
        /// literals. Exceptions do not reach the caller; they come back as a SYSTEMEXCEPTION
        /// result.
        /// </summary>
        internal static ABServiceRetObject ExportDataForEnterprise(APIExtendedData apiData, ABGenerateScriptInput input)
        {
            // Declared outside the try so the outer catch can report which table was in progress;
            // it stays empty when the failure happens before the first table, such as while
            // opening the connection.
            string tableName = "";
            try
            {
                string enterprise_id = apiData.enterprise_id;

                // Size threshold in bytes (5 × 1024 × 1024) for one output file; once a part
                // reaches it, writing continues in a new numbered file.
                int splitSize = 5242880;

                string exportSubPath = GetServiceSubDirectoryPath(AbFilePath.EnterpriseExportScriptPath);
                // Collects one schema entry per exported table; its data field later carries the
                // compressed bytes for a moment and is cleared before the object is serialized.
                ABMySQLBackupScriptInfo info = new ABMySQLBackupScriptInfo();

                // Every part file path, in the order created, so all parts can be compressed
                // together and then deleted.
                List<string> files = new List<string>();

                // Defaults to the shared enterprise database. Only the Online type reads the
                // enterprise's own database name, and it takes the offline name when the
                // offline-mode flag is set.
                var databaseName = "enterprise";
                if (input.db_type == DatabaseType.Online)
                {
                    databaseName = (offlineparameters.offlinemode) ? apiData.offline_db_name : apiData.db_name;
                }

                // The connection is opened read-only, and one command object is reused for every
                // query below, so the enterprise id parameter stays on it once added.
                using (MySqlConnection conn = new MySqlConnection(DataAccess.GetConnectionString(input.db_type, databaseName, ReadWriteMode.ReadOnly)))
                {
                    conn.Open();

                    MySqlCommand command = conn.CreateCommand();
                    // Lists only base tables, so views are not exported; the first column of each
                    // result row is the table name.
                    command.CommandText = "SHOW full TABLES where table_type = 'BASE TABLE'";

                    List<string> tableNameList = new List<string>();
                    // Every table name is read before the next query runs, because the same
                    // connection is used for all later commands and a connection runs one command
                    // at a time while a reader is open.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) { tableNameList.Add(reader.GetString(0)); }
                    }

                    // GetExportOrder receives the connection and the table list, and the order it
                    // returns is the order in which each table's INSERT statements are written.
                    var exportOrder = GetExportOrder(conn, tableNameList);

                    // Files are named <enterprise id>_<timestamp>_<part>.sql. Part 1 is opened
                    // here, and later parts take their number from splitCounter, which starts at
                    // 2.
                    var fileName = enterprise_id + "_" + DateTime.Now.ToString("ddhhmmss") + "_";
                    string filePath = exportSubPath + "\\" + fileName + "1.sql";
                    files.Add(filePath);
                    int splitCounter = 2;

                    // One writer is shared across all tables and is swapped for a new one whenever
                    // a part fills, so one table's rows can span two files.
                    StreamWriter writer = new StreamWriter(filePath);
                    foreach (string table in exportOrder)
                    {
                        try
                        {
                            bool hasEnterprise = false;
                            // Recorded before any query on the table so that an error message
                            // names it.
                            tableName = table;

                            // These tables are skipped by name and appear neither in the scripts
                            // nor in the schema description.
                            if (table == "ab_version" || table == "ab_video_link" || table == "ent_subscription_addon" || table == "lic_machine_info" || table == "log_copy_company" || table == "offline_mobileapp_url" ||
                                table == "api_log" || table == "integration_log" || table == "lic_license_info" || table == "lic_license_manager" || table == "lic_order" || table == "lic_order_detail" || table == "lic_order_upgrade_detail" ||
                                table == "log_offline" || table == "log_communication" || table == "log_url" || table == "log_edit_detail" || table == "log_url_transaction" || table == "log_whatsapp_purchase" || table == "api_call_log" || table == "log_delete_company")
                            { continue; }

                            // Print formats are exported only when the caller asks for them;
                            // otherwise ab_print_format is skipped like the tables above.
                            if (!input.with_print_format && table == "ab_print_format") { continue; }

                            // Checks whether the table has an enterprise_id column; only whether a
                            // row comes back matters, and that answer picks the row filter below.
                            command.CommandText = "SHOW COLUMNS FROM " + table + " WHERE Field = 'enterprise_id'";
                            using (MySqlDataReader readerEnterprise = command.ExecuteReader())
                            {
                                hasEnterprise = readerEnterprise.HasRows;
                            }

                            ABMySQLBackupScriptTableInfo schemaInfo = new ABMySQLBackupScriptTableInfo();
                            Dictionary<string, ABMySQLBackupScriptColumnInfo> tableColumns = new Dictionary<string, ABMySQLBackupScriptColumnInfo>();

                            schemaInfo.table_name = table;
                            List<string> columnsList = new List<string>();
                            // SHOW COLUMNS returns columns in table order. The INSERT column list
                            // built from it is paired position by position with the SELECT *
                            // values below, so both have to keep the same order.
                            command.CommandText = "SHOW COLUMNS FROM " + table;
                            using (MySqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var fieldName = reader["Field"].ToString();
                                    if (!input.for_mysql)
                                    {
                                        // For a non-MySQL target these four column names are
                                        // wrapped in square brackets, and the bracketed form is
                                        // what goes into the schema entry and the INSERT column
                                        // list.
                                        if (fieldName == "password") { fieldName = "[password]"; }
                                        else if (fieldName == "month") { fieldName = "[month]"; }
                                        else if (fieldName == "action") { fieldName = "[action]"; }
                                        else if (fieldName == "image") { fieldName = "[image]"; }
                                    }
                                    columnsList.Add(fieldName);

                                    ABMySQLBackupScriptColumnInfo columnInfo = new ABMySQLBackupScriptColumnInfo();
                                    columnInfo.name = fieldName;
                                    columnInfo.data_type = reader["Type"].ToString();
                                    // SHOW COLUMNS reports nullability as YES or NO, so any value
                                    // other than YES is stored as not nullable.
                                    columnInfo.allow_null = (reader["Null"].ToString() == "YES");

                                    schemaInfo.columns.Add(columnInfo);

                                    // Keyed by the name after any bracketing; column names are
                                    // unique within one table, so Add does not meet a duplicate
                                    // key.
                                    tableColumns.Add(columnInfo.name, columnInfo);
                                }
                            }
                            // The schema entry is added before any rows are read, so a table with
                            // no matching rows still appears in the schema description.
                            info.schema.Add(schemaInfo);

                            // Tables with an enterprise_id column are limited to this enterprise's
                            // rows. ent_enterprise is matched on its id column instead, and every
                            // other table is exported in full.
                            if (hasEnterprise)
                            {
                                command.CommandText = "SELECT * FROM " + table + " WHERE enterprise_id = @enterpriseId";
                                // The parameter is added only once because the command is shared;
                                // every later filtered table reuses the same value.
                                if (!command.Parameters.Contains("@enterpriseId")) { command.Parameters.AddWithValue("@enterpriseId", enterprise_id); }
                            }
                            else if (table == "ent_enterprise")
                            {
                                command.CommandText = "SELECT * FROM " + table + " WHERE id = @enterpriseId";
                                if (!command.Parameters.Contains("@enterpriseId")) { command.Parameters.AddWithValue("@enterpriseId", enterprise_id); }
                            }
                            else
                            {
                                command.CommandText = "SELECT * FROM " + table;
                            }

                            using (MySqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // One INSERT statement is produced per row, and each statement
                                    // repeats the full column list.
                                    StringBuilder line = new StringBuilder("INSERT INTO " + table + " (" + string.Join(", ", columnsList) + ") VALUES(");

                                    // Each branch below appends one value followed by ", ", and
                                    // the last separator is trimmed after the loop.
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        object value = reader[i];

                                        if (value == DBNull.Value)
                                        {
                                            // Database nulls become the unquoted SQL keyword NULL.
                                            line.Append("NULL, ");
                                        }
                                        else if (value.GetType() == typeof(string))
                                        {
                                            // Single quotes are doubled first, then backslashes
                                            // are doubled for MySQL only, and then line breaks
                                            // become the AB_NEW_LINE token so each statement stays
                                            // on one line of the file. For example, it's followed
                                            // by a CRLF and ok becomes 'it''sAB_NEW_LINEok'.
                                            var strValue = value.ToString().Replace("'", "''");
                                            if (input.for_mysql) { strValue = strValue.Replace("\\", "\\\\"); }
                                            // CRLF is replaced before a lone LF, so a Windows line
                                            // break turns into one token instead of leaving a
                                            // carriage return behind.
                                            strValue = strValue.Replace("\r\n", "AB_NEW_LINE");
                                            strValue = strValue.Replace("\n", "AB_NEW_LINE");
                                            line.Append("'" + strValue + "', ");
                                        }
                                        else if (value.GetType() == typeof(byte[]))
                                        {
                                            // Binary values become uppercase hex with the dashes
                                            // from BitConverter removed, wrapped in AB_HEX_DATA
                                            // markers on both sides; the bytes 0x0A and 0xFF give
                                            // 'AB_HEX_DATA0AFFAB_HEX_DATA'.
                                            var strValue = "AB_HEX_DATA" + BitConverter.ToString(value as byte[]).Replace("-", "") + "AB_HEX_DATA";
                                            line.Append("'" + strValue + "', ");
                                        }
                                        else if (value.GetType() == typeof(Guid))
                                        {
                                            // Guids are written quoted, in their default ToString
                                            // form.
                                            string guid = value.ToString();

                                            line.Append("'" + guid + "', ");
                                        }
                                        else if (value.GetType() == typeof(int) || value.GetType() == typeof(short) || value.GetType() == typeof(int) || value.GetType() == typeof(long) || value.GetType() == typeof(decimal) || value.GetType() == typeof(float) || value.GetType() == typeof(double) || value.GetType() == typeof(sbyte))
                                        {
                                            // Numbers are written unquoted using the invariant
                                            // culture.
                                            string strValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                                            line.Append(strValue + ", ");
                                        }
                                        else if (value.GetType() == typeof(DateTime))
                                        {
                                            // MySQL gets a quoted yyyy-MM-dd HH:mm:ss literal.
                                            // Other targets get a #MM/dd/yyyy HH:mm:ss# literal,
                                            // formatted with the invariant culture so the
                                            // separators do not follow the server's culture
                                            // settings.
                                            if (input.for_mysql)
                                            { line.Append("'" + ABConvert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss") + "', "); }
                                            else
                                            { line.Append("#" + ABConvert.ToDateTime(value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#, "); }
                                        }
                                        else if (value.GetType() == typeof(bool))
                                        {
                                            // Booleans are written unquoted as 1 or 0.
                                            if (ABConvert.ToBool(value)) { line.Append("1, "); } else { line.Append("0, "); }
                                        }
                                        else
                                        {
                                            // Any other type, such as byte or TimeSpan, is written
                                            // quoted from its ToString form with single quotes
                                            // doubled. It does not get the newline or backslash
                                            // handling that strings get.
                                            var strValue = value.ToString().Replace("'", "''");
                                            line.Append("'" + strValue + "', ");
                                        }
                                    }
                                    // Trims the trailing ", " left by the last value before
                                    // closing the statement, so VALUES(1, 'a', becomes VALUES(1,
                                    // 'a');. Every value form ends in a quote, a hash, a letter or
                                    // a digit, so the trim never cuts into a value.
                                    string lineText = line.ToString().TrimEnd(' ', ',') + ");";

                                    writer.WriteLine(lineText);

                                    // The size is checked only after a whole statement has been
                                    // written, so a statement is never split across files, and a
                                    // part can go past the threshold by its final line.
                                    if (writer.BaseStream.Length >= splitSize)
                                    {
                                        writer.Close();
                                        writer.Dispose();

                                        // The next part keeps the same base name with the next
                                        // counter, giving _2.sql, then _3.sql, and so on.
                                        filePath = exportSubPath + "\\" + fileName + splitCounter + ".sql";
                                        writer = new StreamWriter(filePath);
                                        files.Add(filePath);
                                        splitCounter += 1;
                                    }
                                }
                            }
                        }
                        catch (Exception exx)
                        {
                            // A Guid format failure inside one table's export is skipped, so the
                            // loop carries on with the next table; any other failure ends the
                            // export. The table's rows written so far stay
                            // in the output, and its schema entry may already have been added to
                            // info.schema.
                            if (exx.Message.Contains("Unrecognized Guid format")) { continue; }
                            // On any other error, the current writer is released before the
                            // exception goes to the outer catch.
                            writer.Dispose();
                            throw;
                        }
                    }

                    // Closes the last part. That part is empty when the final statement had just
                    // filled the previous part, and it is still listed in files.
                    if (writer.BaseStream != null) { writer.Close(); writer.Dispose(); };
                }

                // All parts, including an empty last one, are compressed into one payload; the
                // .sql files are deleted after that, so only the compressed bytes remain.
                info.data = AbResourceUtility.CompressFiles(files.ToArray());
                foreach (var file in files)
                {
                    File.Delete(file);
                }

                // The compressed payload goes in DocumentFile. info.data is cleared before
                // serialization so the JSON in JsonDataTable carries only the schema descriptions
                // and not a second copy of the bytes.
                ABServiceRetObject obj = new ABServiceRetObject(APIReturnCode.SUCCESS, "") { DocumentFile = info.data };
                info.data = null;
                obj.JsonDataTable = ABConvert.ClassToJson(info);
                return obj;
            }
            catch (Exception ex)
            {
                // Any failure, including the rethrow from the inner catch, becomes a
                // SYSTEMEXCEPTION result whose message starts with the name of the table that was
                // being processed.
                return new ABServiceRetObject(APIReturnCode.SYSTEMEXCEPTION, "Table Name: " + tableName + " " + ex.Message);

            }
        }
    }
}
