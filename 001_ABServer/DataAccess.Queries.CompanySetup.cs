/*
 * Builds and registers the SQL texts for a company's profile and setups, its copy of users and
 * their permissions, and names in other languages. InsertText, UpdateText and UpsertText turn a
 * comma-separated column list into statement text. In that text each column's parameter number is
 * its position in the list, so one list and one parameter order serve both the insert branch and
 * the update branch. PopulateGetCompanySetup adds read texts to m_ListGetSubQuery, and
 * PopulateSetCompanySetup adds write texts to m_ListSetSubQuery. Lists that are replaced whole
 * come as a pair: a delete text scoped by company (and by type or master) and a one-row insert
 * text.
 */
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The company's profile and setups (general, finance, sales, purchase, inventory, HR, custom
    /// fields), the company's copy of its users and their permissions, and names in other
    /// languages.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// insert into table (columns) values (@0, @1, ...): the columns in the order of the
        /// caller's parameters.
        /// </summary>
        static string InsertText(string table, string columns)
        {
            // Spaces around each name are trimmed, so the column constants can be wrapped over
            // several lines.
            string[] names = columns.Split(',').Select(c => c.Trim()).ToArray();
            // For table log_otp and "id, updated_at, phone_no, valid_upto" this gives insert into
            // log_otp (id, updated_at, phone_no, valid_upto) values (@0, @1, @2, @3).
            return "insert into " + table + " (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + i)) + ")";
        }

        /// <summary>
        /// The pseudo-upsert DataAccess.SetData understands: the row matching key (a condition on
        /// the caller's parameters) is updated when it exists and inserted otherwise. The update
        /// leaves the id (@0) and the key columns as they are.
        /// </summary>
        static string UpsertText(string table, string key, string columns, params string[] key_columns)
        {
            // The key condition appears both in the exists test and in the update's where clause.
            // The insert and the update share one column list, so each value keeps the same @
            // number whichever branch runs.
            return "if not exists (select count(*) from " + table + " where " + key + ") then " + InsertText(table, columns) +
                " else " + UpdateText(table, key, columns, key_columns);
        }

        /// <summary>
        /// update table set column = @i ... where key: every column but the id (@0) and the key
        /// columns.
        /// </summary>
        static string UpdateText(string table, string key, string columns, params string[] key_columns)
        {
            // This uses the same split and trim as InsertText, so each position here matches the
            // insert's parameter number.
            string[] names = columns.Split(',').Select(c => c.Trim()).ToArray();
            // Index 0 (the id) is skipped, and so is any name in key_columns (an exact,
            // case-sensitive match). Every other column is set to the parameter of its position.
            // For con_setup_def_ledger with keys enterprise_id, company_id and type, this gives
            // set updated_at = @1, gl_id = @4 where company_id = @3 and type = @5.
            string sets = string.Join(", ", names.Select((c, i) => new { c, i })
                .Where(x => x.i > 0 && !key_columns.Contains(x.c)).Select(x => x.c + " = @" + x.i));
            return "update " + table + " set " + sets + " where " + key;
        }

        const string CompanyBasicColumns = "id, updated_at, enterprise_id, company_name, address, city, city_name, state, state_name, country, pin, longitude, latitude, " +
            "vat_gst_no, cin, business_type, print_name, company_logo, email, phone, website, facebook, skype, twitter, linkedin, pan, tan, establishment_code, esi_no, pf_no, " +
            "tds_person, custom_license_no, partner_type, code, short_name, print_address, eway_user_name, eway_password, gstn_user_name, gstn_password, vat_gst_status, " +
            "market_place_url, rate_of_tax, drug_license_no, other_license_caption1, other_license_caption2, other_license_value1, other_license_value2, turnover_lessthan_5cr, " +
            "service_goods_type, generate_einv_for_approved_voucher_only";

        const string GeneralSetupColumns = "id, updated_at, enterprise_id, company_id, is_multi_currency, base_currency_code, is_multi_location, location_label, book_start_date, " +
            "tax_applicable_in_sales_purchase, accounting_method, sms_url, manage_document_history, parent_company_id, customer_ageing, vendor_ageing, stock_ageing, " +
            "remove_currency_symbol_in_report, show_sample_company, whatsapp_url, email_from, email_display_name, email_password, email_smtp, email_port, email_ssl_required, " +
            "email_timeout, business_type, cess_applicable, whatsapp_user_name, whatsapp_password, vendor_parent_comp_id, google_api_key, print_location_address, " +
            "mobile_item_selection_mode, mobile_default_cvess_user_id, mobile_default_ess_user_id, attachment_path, excel_import_stop_at_error, print_location_name, " +
            "dashboard_figures_in, digital_signature_required, default_approval, waba_url, waba_apikey, waba_user_name, coa_from_parent_company";

        const string InventorySetupColumns = "id, updated_at, enterprise_id, company_id, item_label, maintain_packing_unit, manage_warehouse, use_lookup, manage_minimum_stock, " +
            "stock_valuation_method, document_classification, batchwise_inventory, rquired_item_serialno, serial_fields_count, required_print_name, input_service_date, " +
            "input_service_location, ItemCodingConfiguration, item_selection, allow_negative_stock, sub_item, maintain_gross_tare_weight, lookup_on, attribute_based_barcode, " +
            "attribute_based_extra_cost, free_qty, sales_days, stock_days, check_serial_balance, show_bundle_detail, exp_man_date_format, item_rate_decimal, " +
            "subitem_wise_stock_checking, stock_value_in_balance_sheet, item_dimension_required, check_item_duplicity_based_on, brandwise_product, pick_and_pack_option, " +
            "check_batch_balance, use_line_level_barcode, use_item_attribute, issue_to_floor_treat_as, serial_1_caption, serial_2_caption, serial_3_caption, " +
            "disallow_unit_change, batch_detail_attributes, treat_multidetail_as, multidetail_item_property_as_matrix, rate_based_on, allow_salesreturn_in_stockval, " +
            "allow_change_rate_per_unit, interbranch_issue_rate_based_on, ws_code_start_from, ws_code_start_length, ws_int_start_from, ws_int_start_length, " +
            "ws_deci_start_from, ws_deci_start_length, check_duplicate_serial_inward, barcode_validation, stock_valuation_level";

        const string UserPermissionColumns = "id, updated_at, user_id, enterprise_id, company_id, allow_backdate, allow_postdate, is_admin, multiple_financial_period, " +
            "access_main_dashboard, access_opening_transaction, master_modification, user_creation_type, allow_change_in_sales_rate, access_type, " +
            "allow_change_in_sales_discount, mobile_dashboard_type, restrict_for_timing, allowed_from_hour, allowed_upto_hour, allwed_weekdays, " +
            "allow_voucher_configuration, disallow_desktop_access, disallow_web_access, disallow_mobile_access, user_role_id, allow_digital_signature, " +
            "disallow_ui_config, disallow_widget, allow_backdays_view, auto_logout_timer";

        static void PopulateGetCompanySetup()
        {
            #region Company profile and general setup
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyInfo, new Query("select c.* from ent_company c where c.id = @0"));

            // The setup row with the currency symbol, the number of child companies and the name
            // of the company's capital ledger; the company's default location and warehouse are its
            // default masters where the row names none (they come first: the row's own columns of
            // the same name are read as default_location_id1, default_warehouse_id1).
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyGeneralSetup, new Query(
                "select ifnull(s.default_location_id, (select x.id from mst_location x where x.company_id = s.company_id and x.is_default = 1 order by x.code limit 1)) as default_location_id, " +
                " ifnull(s.default_warehouse_id, (select x.id from mst_warehouse x where x.company_id = s.company_id and x.is_default = 1 order by x.code limit 1)) as default_warehouse_id, s.*, " +
                " (select cur.currency_symbol from mst_currency cur where cur.company_id = s.company_id and cur.code = s.base_currency_code limit 1) as base_currency_symbol, " +
                " (select count(*) from con_setup_general ch where ch.parent_company_id = s.company_id) as child_company_count, " +
                " (select l.name from con_setup_def_ledger d inner join mst_ledger l on l.id = d.gl_id " +
                "   where d.company_id = s.company_id and d.type = " + (int)ABDefaultLedger.Capital + " limit 1) as capital_name " +
                " from con_setup_general s where s.company_id = @0"));

            // Gives each unit's id and its decimal digits for company @1 of enterprise @0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyGeneralSetup_ItemUnitInfo, new Query(
                "select u.id, u.decimal_digit from mst_item_unit u where u.enterprise_id = @0 and u.company_id = @1"));

            // Child companies and the customer that stands for each in this company.
            m_ListGetSubQuery.Add(GetQuerySubType.GetChildCompanyVsCustomer, new Query(
                "select ch.company_id as comp_id, c.company_name as comp_name, m.id2 as cust_id, p.name as cust_name " +
                " from con_setup_general ch " +
                " inner join enterprise.ent_company c on c.id = ch.company_id " +
                " left outer join map_common m on m.company_id = @0 and m.id1 = ch.company_id and m.mapping_type = " + (int)ABMappingType.ChildCompanyVsCustomer +
                " left outer join mst_party p on p.id = m.id2 " +
                " where ch.parent_company_id = @0"));
            #endregion

            #region Finance setup
            // Reads the whole finance setup row. The default ledgers, ledger groups and
            // depreciation rates come from the texts below.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFinanceSetup, new Query("select s.* from con_setup_finance s where s.company_id = @0"));
            // This is a left join, so a default ledger whose ledger row is missing still comes
            // back, with a null gl_name.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFinanceSetupDefLedger, new Query(
                "select d.type, d.gl_id, l.name as gl_name from con_setup_def_ledger d left outer join mst_ledger l on l.id = d.gl_id where d.company_id = @0"));
            // Ledger groups use the same shape; gl_group_name is null where the group row is
            // missing.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFinanceSetup_DefaultLedgerGroup, new Query(
                "select d.type, d.gl_group_id, g.name as gl_group_name from con_setup_def_ledger_group d left outer join mst_ledger_group g on g.id = d.gl_group_id where d.company_id = @0"));
            // Returns one row per depreciation ledger with its four rates, sorted by ledger name.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFinanceSetup_Depericiation, new Query(
                "select d.gl_id, l.name as gl_name, d.it_rate_slm, d.company_rate_slm, d.it_rate_wd, d.company_rate_wd " +
                " from con_setup_depreciation d left outer join mst_ledger l on l.id = d.gl_id where d.company_id = @0 order by l.name"));
            #endregion

            #region Sales, purchase, inventory and HR setups
            // Each of these setups is one row per company, read whole with s.*.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSalesSetup, new Query("select s.* from con_setup_sales s where s.company_id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetPurchaseSetup, new Query("select s.* from con_setup_purchase s where s.company_id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetInventorySetup, new Query("select s.* from con_setup_inventory s where s.company_id = @0"));
            // Both inventory keys read the same whole row, which also holds the columns written by
            // Update_CompanyInventorySetup2.
            m_ListGetSubQuery.Add(GetQuerySubType.GetInventorySetup2, new Query("select s.* from con_setup_inventory s where s.company_id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetHRPayrollOthers, new Query("select s.* from con_setup_hr_others s where s.company_id = @0"));

            // @3 adds a condition of the caller's own.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCustomFieldsConfiguration, new Query(
                "select f.* from con_setup_custom_fields f where f.enterprise_id = @0 and f.company_id = @1 and f.type = @2 @3 order by f.sequence"));
            // Returns the charges of one type (@1), ordered by is_item_wise and then by sequence
            // within each value.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBillingSetup, new Query(
                "select b.* from con_setup_billing b where b.company_id = @0 and b.type = @1 order by b.is_item_wise, b.sequence"));
            #endregion
        }

        static void PopulateSetCompanySetup()
        {
            #region Company profile and general setup
            // The company's profile is written when it is made and again on every change.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCompanyBasicInformation, new Query(UpsertText("ent_company", "id = @0", CompanyBasicColumns, "enterprise_id")));

            // The key is company_id = @3. The update branch keeps id, enterprise_id and
            // company_id, so a save does not move a setup row to another company or enterprise.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyGeneralSetup, new Query(UpsertText("con_setup_general", "company_id = @3", GeneralSetupColumns, "enterprise_id", "company_id")));

            // Whether the sample company is shown is one choice for the whole enterprise.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateShowSampleCompany, new Query(
                "update con_setup_general set show_sample_company = @1 where enterprise_id = @0"));
            #endregion

            #region Finance setup
            // On update, the finance setup writes updated_at (@1) and the columns from @4 onward;
            // id, enterprise_id and company_id keep their values.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyFinanceSetup, new Query(UpsertText("con_setup_finance", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, budger_exceed_control, tds_applicable, document_classification, allow_negative_cash, " +
                "bank_reconciallation_option, zoom_level_from_fin_statement, on_behalf_branch, manage_outstanding_at, budger_action, contract_revenue_recognition, " +
                "cash_bank_receipt_payment", "enterprise_id", "company_id")));

            // One default ledger of each type: a save replaces the ledger of its type.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedger, new Query(UpsertText("con_setup_def_ledger", "company_id = @3 and type = @5",
                "id, updated_at, enterprise_id, company_id, gl_id, type", "enterprise_id", "company_id", "type")));
            // This delete has its own layout: enterprise @0, company @1 and type @2, not the
            // positions the save uses.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteConCompanyFinanceSetupDefaultLedger, new Query(
                "delete from con_setup_def_ledger where enterprise_id = @0 and company_id = @1 and type = @2"));

            // Ledger groups follow the same rule: the key is company and type, and the update
            // changes only updated_at (@1) and gl_group_id (@4).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedgerGroup, new Query(UpsertText("con_setup_def_ledger_group", "company_id = @3 and type = @5",
                "id, updated_at, enterprise_id, company_id, gl_group_id, type", "enterprise_id", "company_id", "type")));
            // Removes one type (@2) of default ledger group for the company.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteConCompanyFinanceSetupDefaultProjectExpGroup, new Query(
                "delete from con_setup_def_ledger_group where enterprise_id = @0 and company_id = @1 and type = @2"));

            // The depreciation list is replaced whole. This clears every row of the company, and
            // the insert below adds one row per ledger.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteConCompanyFinanceSetupDepericiationDetail, new Query(
                "delete from con_setup_depreciation where enterprise_id = @0 and company_id = @1"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyFinanceSetupDeperciation, new Query(InsertText("con_setup_depreciation",
                "id, updated_at, enterprise_id, company_id, gl_id, it_rate_slm, company_rate_slm, it_rate_wd, company_rate_wd")));
            #endregion

            #region Custom fields and billing charges
            // Custom fields of one type are replaced as a set. This delete clears them, and
            // SaveCustomFieldsConfiguration inserts each field with its sequence, the order
            // GetCustomFieldsConfiguration reads them back in.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCustomFields, new Query(
                "delete from con_setup_custom_fields where enterprise_id = @0 and company_id = @1 and type = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCustomFieldsConfiguration, new Query(InsertText("con_setup_custom_fields",
                "id, updated_at, enterprise_id, company_id, type, sequence, caption, field_type, allow_blank, digits, is_applicable, field_master_type, ask_in_document")));

            // This column list is shared by both billing insert keys, so one charge-row layout
            // serves both.
            const string BillingColumns = "id, updated_at, enterprise_id, company_id, type, sequence, caption, is_item_wise, tax_behaviour, calculation_type, calculate_on, " +
                "posting_gl, add_deduct, slab_based_on, rate_based_on, rate";
            // DeleteAllBillingSetup and DeleteCommon carry the same text. Each clears every
            // billing row of one type (@2) for the company, leaving that type to be filled by the
            // insert texts.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAllBillingSetup, new Query("delete from con_setup_billing where enterprise_id = @0 and company_id = @1 and type = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanySetupBillingSetup, new Query(InsertText("con_setup_billing", BillingColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCommon, new Query("delete from con_setup_billing where enterprise_id = @0 and company_id = @1 and type = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyBillingChargesSetup, new Query(InsertText("con_setup_billing", BillingColumns)));
            #endregion

            #region Sales, purchase and inventory setups
            // The purchase setup is keyed by company_id = @3, like the other one-row setups.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanyPurchaseSetup, new Query(UpsertText("con_setup_purchase", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, vendor_label, input_logistic, document_classification, tax_configuration, stock_posting, round_off, " +
                "posting_gl_based_on, required_agent, input_billing_charges_on_grn, purchase_return_stock_posting, select_rate_category_on_document, " +
                "purchase_invoice_against_contract", "enterprise_id", "company_id")));

            // The sales setup uses the same layout: id @0, updated_at @1, enterprise @2, company
            // @3, then the settings.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveConCompanySalesSetup, new Query(UpsertText("con_setup_sales", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, customer_label, input_logistic, manage_party_credit_control, document_classification, required_sales_executive, " +
                "required_agent, tax_configuration, stock_posting, round_off, posting_gl_based_on, markup_based_sales_rate, input_billing_charges_on_delivery, " +
                "sales_rate_based_on_parent_company, use_multiple_mrp, show_purchase_rate, show_last_sales_rate, sales_return_stock_posting, use_promotion_on_b2b, " +
                "use_suggested_item, select_rate_category_on_document, calculate_purchase_markup, markup_roundoff, display_last_rate_in_pos, sales_invoice_against_contract",
                "enterprise_id", "company_id")));

            // This first part of the inventory setup creates the whole row from
            // InventorySetupColumns when the row is missing.
            m_ListSetSubQuery.Add(SetQuerySubType.Update_CompanyInventorySetup, new Query(UpsertText("con_setup_inventory", "company_id = @3", InventorySetupColumns, "enterprise_id", "company_id")));

            // The rest of the inventory setup, on the row the first part made.
            m_ListSetSubQuery.Add(SetQuerySubType.Update_CompanyInventorySetup2, new Query(
                "update con_setup_inventory set updated_at = @1, serial_wise_MRP_sale_price = @4, delivery_date_in_order = @5, treat_dispatch_as_challan_for_eway = @6, " +
                " production_process = @7, check_batch_expiry_in_sales = @8, project_material_cost_tracking = @9, project_cost_tracking_based_on = @10, " +
                " dimension_attributes = @11, serial_generation_based_on = @12, serial_generation_digit = @13 where enterprise_id = @2 and company_id = @3"));
            #endregion

            #region HR setups
            // Salary heads are replaced whole: all the company's heads are deleted, and each head
            // is inserted again with its sequence.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteHRPayrollSalary, new Query("delete from con_setup_hr_salary where enterprise_id = @0 and company_id = @1"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHRPayrollSalary, new Query(InsertText("con_setup_hr_salary",
                "id, updated_at, enterprise_id, company_id, description, alias, add_deduct, editable, presence_dependent, roundoff, salary_component, taxable, sequence, " +
                "salary_posting_gl_id, wages_posting_gl_id")));
            // Statutory, overtime and other HR settings are each one row per company, upserted on
            // company_id = @3.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHRPayrollStatutory, new Query(UpsertText("con_setup_hr_statutory", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, esi_applicable, esi_calculation, pf_applicable, pf_calculation, lwf_applicable, tds_applicable, tds_roundoff, " +
                "pt_applicable, pt_roundoff, pt_calculation, vpf_applicable, pf_admin_charges_part_of_ctc", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHRPayrollOverTime, new Query(UpsertText("con_setup_hr_overtime", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, ot_applicable, minimum_ot_hours, overtime_for, negative_ot, hours_per_month, roundoff", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHRPayrollOthers, new Query(UpsertText("con_setup_hr_others", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, attendance, leave_deduction_based_on, no_of_days, suppress_wo_holiday_for, payroll_cutoff_date, first_weekly_off, " +
                "second_weekly_off, timesheet_input_mode, off_compensate_mode, attendance_integration_db_type, timesheet_billing_option, salary_posting_branch, " +
                "salary_allocation_project_attributes, applicable_project_attributes_in_timesheet", "enterprise_id", "company_id")));
            #endregion

            #region Users of the company and their permissions
            // Inserts the company-side copy of a user. Its id (@0) comes from the caller, and
            // company_id comes last (@24).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserInDataDB, new Query(InsertText("ent_user",
                "id, updated_at, enterprise_id, login_name, title, first_name, last_name, phone_no, city, city_name, state, state_name, country, address, image, email, " +
                "user_type, partner_type, name, inactive, otp_based_login, user_signature, reporting_to_id, pin, company_id")));
            // This update has its own parameter layout, not the insert's: @0 is the id, @1 is
            // updated_at, and login_name starts at @2. Address, city, state, image, signature,
            // enterprise and company are left untouched, and sync_state is set back to 0 on each
            // update.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateUserInDataDB, new Query(
                "update ent_user set updated_at = @1, login_name = @2, title = @3, first_name = @4, last_name = @5, phone_no = @6, email = @7, user_type = @8, " +
                " partner_type = @9, name = @10, inactive = @11, otp_based_login = @12, reporting_to_id = @13, pin = @14, sync_state = 0 where id = @0"));

            // Roles belong to the enterprise and have no company column; the update keeps id and
            // enterprise_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserRole, new Query(UpsertText("mst_user_role", "id = @0",
                "id, updated_at, enterprise_id, name, master_type, code, code_no, inactive, is_super_admin", "enterprise_id")));

            // One permission row per user and company (the user's default location and counter,
            // saved with his data access, stay); the allowed actions are saved again after it.
            m_ListSetSubQuery.Add(SetQuerySubType.UserPermission_others, new Query(
                "if not exists (select count(*) from con_user_permission_others where user_id = @2 and company_id = @4) then " + InsertText("con_user_permission_others", UserPermissionColumns) +
                " else delete from con_user_permission_action where user_id = @2 and company_id = @4; " +
                UpdateText("con_user_permission_others", "user_id = @2 and company_id = @4", UserPermissionColumns, "user_id", "enterprise_id", "company_id")));

            // Stores one row per allowed action of a user in a company. The update branch of the
            // permission text deletes these rows, so they are inserted again after it.
            m_ListSetSubQuery.Add(SetQuerySubType.MstAddNewSubscribingUser_UserAction, new Query(InsertText("con_user_permission_action",
                "id, updated_at, enterprise_id, company_id, user_id, type, action")));

            // In an edit the permission of the companies not in @2 (quoted ids) is saved anew.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserAction, new Query(
                "delete from con_user_permission_action where enterprise_id = @0 and user_id = @1 and company_id not in (@2)"));
            #endregion

            // A user is kept as a contact of the company's CRM as well.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveABCRM_Contact, new Query(UpsertText("abcrm_mst_contact", "id = @0",
                "id, updated_at, enterprise_id, company_id, title, name, code, code_no, contact_type, res_address, res_phone, res_email, off_address, off_phone, " +
                "off_email, mailing_address_preference, dob, anniversary, whatsapp_no, spouse_name, spouse_dob, image_link, master_type, inactive", "enterprise_id")));

            #region Names in other languages
            // A master's names in other languages are replaced as a set. All rows for master_id @2
            // in the company are deleted, and SaveFLNames adds one row per language.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteFLNames, new Query(
                "delete from mst_language_description where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveFLNames, new Query(InsertText("mst_language_description",
                "id, updated_at, enterprise_id, company_id, master_id, master_type, language, name")));
            #endregion
        }
    }
}
