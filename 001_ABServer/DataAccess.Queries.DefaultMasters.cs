/*
 * Registers, in m_ListSetSubQuery, the write texts that put a new company's starting masters in
 * place. Apart from the default-master text and the two mapping texts, every entry is built by
 * UpsertText on id = @0 with enterprise_id and company_id as key columns. So the caller passes
 * values in the listed column order, and the update branch rewrites every column except those
 * three. The mapping delete writes the integer values of ABMappingType members into its text when
 * the text is built.
 */
namespace ABServer
{
    /// <summary>
    /// The masters a new company starts with (FABConfigurationService.InsertDefaultRecords): tax
    /// codes, leave types, tenders, the POS counter, the cash customer and party, units, states,
    /// cities, the branch and warehouse, the single-line masters, and the default master of each
    /// menu. Each text takes the parameters in the order the company creation passes them.
    /// </summary>
    partial class DataAccess
    {
        const string PartyColumns = "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, print_name, inactive, party_category_id, firm_type, " +
            "under_party_id, contact_person, billing_address, billing_country, billing_state_id, billing_city_id, billing_pin, billing_phone, billing_email, " +
            "billing_longitude, billing_latitude, shipping_same_as_billing, shipping_address, shipping_country, shipping_state_id, shipping_city_id, shipping_pin, " +
            "shipping_phone, shipping_email, shipping_longitude, shipping_latitude, pan, party_gst_no, tan, is_subparty, under_ledger_id, sales_executive_id, agent_id, " +
            "price_category_id, payment_term_id, transporter_id, credit_limit, bank_account_no, bank_rtgs_no, bank_name, bank_branch, image, master_type, territory_id, " +
            "udf1, udf2, udf3, udf4, udf5, root_map_id, cin, msme_no, fssai_no, website, remark, allow_mobile_access, mobile_password, tds_applicable, gst_based_tds, " +
            "left_date, drug_license_no, other_license_1, other_license_2, inactive_gstn, gst_category, max_credit_days, opening_balance, tax_from_party, tax_style, " +
            "is_common, deductee_id, credit_control, rate_type, billing_type, whatsapp_no, alias, tds_section_type, approval_status";

        const string ItemGroupColumns = "id, updated_at, enterprise_id, company_id, name, code, code_no, parent_id, predefined, inactive, master_type, description, " +
            "group_image, print_name, item_mode, type, stock_unit_id, pack_unit_id, stock_vs_pack, gpack_unit_id, pack_vs_gpack, gst_classification_id, vat_tax_id, " +
            "rate_per, rate_per_purchase, garment_item_type, sales_gl_id, purchase_gl_id, minimum_level, inventory_gl_id, batch_wise_inventory, batch_wise_rate, " +
            "serial_tracking, exclude_in_cvss, drug_type, Separate_pack_unit, input_dimension, markup_per, markup_dealer_per";

        static void PopulateSetDefaultMasters()
        {
            #region Taxes, leaves, tenders, counter, customer and party
            // For tax codes, the update branch rewrites the name, the rates and every GST and cess
            // ledger, but leaves id, enterprise and company as they are.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTax, new Query(UpsertText("mst_tax_code", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, rate, inactive, tax_type, central_gst_rate, state_gst_rate, " +
                "input_central_gst_ledger_id, input_state_gst_ledger_id, input_igst_ledger_id, output_central_gst_ledger_id, output_state_gst_ledger_id, " +
                "output_igst_ledger_id, rev_charge_central_gst_ledger_id, rev_charge_state_gst_ledger_id, rev_charge_igst_ledger_id, input_cess_ledger_id, " +
                "output_cess_ledger_id, cess_rate, gst_applicable, gh_get_fund_rate, gh_nhil_rate, gh_covid_rate", "enterprise_id", "company_id")));

            // Leave types and the masters after them use the same id-keyed upsert; only the
            // columns after company_id (@3) differ.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLeaveType, new Query(UpsertText("mst_employee_leave", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, leave_type, applicable_for, carry_forward, encashable, inactive, master_type", "enterprise_id", "company_id")));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveReceiptType, new Query(UpsertText("mst_tender_type", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, type, posting_gl_id, master_type, inactive, pine_lab_verification", "enterprise_id", "company_id")));

            m_ListSetSubQuery.Add(SetQuerySubType.SavePOSCounter, new Query(UpsertText("mst_pos_counter", "id = @0",
                "id, updated_at, enterprise_id, company_id, counter_no, location_id, warehouse_id, attribute1_id, attribute2_id, attribute3_id, attribute4_id, " +
                "attribute5_id, tax_style, party_id, pos_party_id, tender_id, hide_attr_panel, hide_tax_disc_panel, exchange, default_print_format_id, " +
                "day_start_close_required, document_category_id, salesman_id, max_allowed_discount_per", "enterprise_id", "company_id")));

            // The POS customer upsert also keeps enterprise and company on update; its columns
            // after company_id run from name (@4) to udf5.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCustomer, new Query(UpsertText("mst_pos_customer", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, gender, dob, loyalty_card_type_id, card_no, marital_status, anniversary, spouse_name, address, " +
                "country, state_id, city_id, pin, phone, email, longitude, latitude, master_type, password, referal_code, city_name, other_area, shipping_address, " +
                "code, bank_name, ifsc_code, account_no, opening_loyality_points, territory_id, gst_no, udf1, udf2, udf3, udf4, udf5", "enterprise_id", "company_id")));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveParty, new Query(UpsertText("mst_party", "id = @0", PartyColumns, "enterprise_id", "company_id")));
            #endregion

            #region Units, places, branch and warehouse
            // Units carry their decimal digits, which GetCompanyGeneralSetup_ItemUnitInfo reads
            // back per enterprise and company.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUnitType, new Query(UpsertText("mst_item_unit", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, is_default, print_name, decimal_digit, uqc_description, uqc", "enterprise_id", "company_id")));

            // Here company_id (@3) comes before enterprise_id (@4), unlike most lists, so the
            // caller's order differs. The update sets only updated_at = @1 and country_code = @2
            // where id = @0.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveApplicableCountries, new Query(UpsertText("mst_applicable_country", "id = @0",
                "id, updated_at, country_code, company_id, enterprise_id", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCurrency, new Query(UpsertText("mst_currency", "id = @0",
                "id, updated_at, enterprise_id, company_id, code, currency_symbol, name, decimal_digit", "enterprise_id", "company_id")));
            // States put name and country_code before the key columns, so enterprise_id is @4 and
            // company_id is @5 here, and both are kept on update.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveState, new Query(UpsertText("mst_state", "id = @0",
                "id, updated_at, name, country_code, enterprise_id, company_id, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCity, new Query(UpsertText("mst_city", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, state_id, code, code_no, inactive", "enterprise_id", "company_id")));

            // Branches and warehouses carry is_default. GetCompanyGeneralSetup picks the default
            // master with the lowest code when the setup row names no default location or
            // warehouse.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveBranch, new Query(UpsertText("mst_location", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, print_name, country, state_id, city_id, address, pin, phone, email, gst_no, " +
                "is_default, inactive, master_type, party_id, type, other_license_1", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWarehouse, new Query(UpsertText("mst_warehouse", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, print_name, country, state_id, city_id, address, pin, phone, email, gst_no, " +
                "contact_person, is_default, allow_negative_stock, master_type, branch_id, other_license_1, other_license_2, longitude, latitude, fssai_no, " +
                "drug_license_no, udf1, udf2, udf3, udf4, udf5, image", "enterprise_id", "company_id")));
            #endregion

            #region Single-line and other masters
            // Every upsert in this region starts with id @0, updated_at @1, enterprise @2 and
            // company @3, followed by its own columns.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDepartment, new Query(UpsertText("mst_employee_department", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, description, sequence", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDesignation, new Query(UpsertText("mst_employee_designation", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSkillSet, new Query(UpsertText("mst_skill_set", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, predefined, description, remark", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_EmployeeShift, new Query(UpsertText("mst_employee_shift", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, predefined, in_time, out_time", "enterprise_id", "company_id")));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveBrand, new Query(UpsertText("mst_brand", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, parent_id, inactive, master_type, image", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemCategory, new Query(UpsertText("mst_item_category", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, description, image", "enterprise_id", "company_id")));
            // Item groups use ItemGroupColumns, whose order sets the parameter numbers.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstItemGroup, new Query(UpsertText("mst_item_group", "id = @0", ItemGroupColumns, "enterprise_id", "company_id")));

            // Lead stages and ticket statuses: the stage number is kept as the code number.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveStageMaster, new Query(UpsertText("mst_common", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePartyCategory, new Query(UpsertText("mst_party_category", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePriceCategory, new Query(UpsertText("mst_price_category", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            // A document category names its default print format, location and warehouse by id,
            // and is_default and sequence travel with it.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDocumentCategory, new Query(UpsertText("mst_document_category", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, is_default, tax_inclusive, sequence, prefix, " +
                "default_print_format_id, default_location_id, default_warehouse_id", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePaymentTerms, new Query(UpsertText("mst_payment_terms", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, inactive, is_default, credit_days, advance_required, advance_per, predefined, code, code_no", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveProject, new Query(UpsertText("mst_work_project", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, predefined, customer_id, currency_code, tender_no, " +
                "contract_value, stage, approval_status", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAgent_Broker, new Query(UpsertText("mst_agent_broker", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, predefined, commission_rate, rate_on, amount_type", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMappingCode, new Query(UpsertText("mst_mapping_code_master", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, inactive", "enterprise_id", "company_id")));
            // Cost centres of the chart: an expense head under its ledger.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAccountCostCenter, new Query(UpsertText("mst_expense_head", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, parent_id, master_type, code, code_no, inactive", "enterprise_id", "company_id")));

            // The record a company takes by default for a menu (@1); one per menu.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDefaultMaster, new Query(
                "if not exists (select count(*) from mst_default_master where company_id = @3 and master_type = @1) then " +
                InsertText("mst_default_master", "master_id, master_type, enterprise_id, company_id, updated_at") +
                " else update mst_default_master set master_id = @0, updated_at = @4 where company_id = @3 and master_type = @1"));
            #endregion

            #region Mappings
            // Clears the company's map_common rows of the six listed mapping types in one
            // statement. The enum values are fixed into the text when it is built, and rows of
            // other mapping types stay.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_GhanaTaxcodeMapping, new Query(
                "delete from map_common where company_id = @0 and mapping_type in (" + (int)ABGeneral.ABMappingType.Ghana_Input_Taxcode + ", " +
                (int)ABGeneral.ABMappingType.Ghana_Output_Taxcode + ", " + (int)ABGeneral.ABMappingType.Ghana_Suspension + ", " + (int)ABGeneral.ABMappingType.NonGSTInput + ", " +
                (int)ABGeneral.ABMappingType.NonGSTInputFlat + ", " + (int)ABGeneral.ABMappingType.NonGSTExempt + ")"));
            // Each mapping row pairs id1 with id2 under a mapping_type. GetChildCompanyVsCustomer
            // reads this table with id1 as the child company and id2 as its customer.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMapCommon, new Query(InsertText("map_common",
                "id, updated_at, enterprise_id, company_id, id1, id2, mapping_type, mapping_name")));
            #endregion
        }
    }
}
