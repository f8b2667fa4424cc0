/*
 * Registers the SQL behind the document-type setup screens. PopulateGetDocumentSetup adds the
 * reads to m_ListGetSubQuery under GetQuerySubType keys, and PopulateSetDocumentSetup adds the
 * writes to m_ListSetSubQuery under SetQuerySubType keys. Nine of the eleven writes are built by
 * UpsertText or InsertText from a column list. The @n in the upserts' conditions are positions in
 * that list, so the caller's values must follow the same order. The prefix mappings and the print
 * configuration each pair a delete, covering one company's rows for a document type or object,
 * with single-row inserts.
 */
namespace ABServer
{
    /// <summary>
    /// The setup of each document type of a company (numbering, prefixes, general options, mail
    /// and SMS, approval, print), master approval and the menu rights of users and roles.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetDocumentSetup()
        {
            // Returns the id of each prefix of master type @2 named exactly @3 in the company. No
            // row means the type has no prefix of that name; a name stored twice returns two rows.
            m_ListGetSubQuery.Add(GetQuerySubType.IsDefaultPrefixExist, new Query(
                "select p.id from mst_prefix p where p.enterprise_id = @0 and p.company_id = @1 and p.master_type = @2 and p.name = @3"));

            // Who approves a master type (and who stands in).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MasterApprovalConfiguration, new Query(
                "select a.user_id, u.name as user_name, a.alternate_user_id, au.name as alternate_user_name " +
                " from con_master_approval a " +
                " left outer join ent_user u on u.id = a.user_id " +
                " left outer join ent_user au on au.id = a.alternate_user_id " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.master_type = @2"));

            // The menu rights granted to the user; a user without rights of his own has those of
            // his role (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayUserMenuRights2, new Query(
                "select r.menu_id, r.right_type, r.allowed from con_user_permission_object r " +
                " where r.enterprise_id = @0 and r.company_id = @1 and r.allowed = 1 " +
                " and (r.user_id = @2 or (r.user_role_id = @3 and not exists (select 1 from con_user_permission_object u where u.company_id = @1 and u.user_id = @2)))"));
        }

        static void PopulateSetDocumentSetup()
        {
            #region Numbering and prefixes
            // One numbering row per company and document type. The names after the column list
            // (enterprise_id, company_id, vtype) go to UpsertText as key columns. A column added
            // anywhere but the end would move company_id or vtype off @3 or @4, and the condition
            // would compare the wrong values.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveVoucherConfig, new Query(UpsertText("con_uisetup_numbering", "company_id = @3 and vtype = @4",
                "id, updated_at, enterprise_id, company_id, vtype, numeric_series, re_initialize_series, prefix, auto_prefix_based_on, default_prefix, digits, seperator",
                "enterprise_id", "company_id", "vtype")));
            // Plain SQL with its own parameters, so here @2 is the document type, not a column
            // position. It removes every prefix mapping of the company and type, so mappings
            // inserted by SaveVoucherConfigPrefixMapping after it form the whole set.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteVoucherConfigPrefixMapping, new Query(
                "delete from con_uisetup_numbering_prefix where enterprise_id = @0 and company_id = @1 and vtype = @2"));
            // Each row maps a master_id of the document type to a prefix, under the type's
            // auto_prefix_based_on setting.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveVoucherConfigPrefixMapping, new Query(InsertText("con_uisetup_numbering_prefix",
                "id, updated_at, enterprise_id, company_id, vtype, auto_prefix_based_on, master_id, prefix")));
            // A prefix is matched on its id (@0) alone, not on company and type like the setup
            // rows. IsDefaultPrefixExist is the read that finds a prefix by name.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePrefix, new Query(UpsertText("mst_prefix", "id = @0",
                "id, updated_at, enterprise_id, company_id, master_type, name, inactive", "enterprise_id", "company_id")));
            #endregion

            #region General, mail and SMS, approval and print setup of a document type
            // Same key as the numbering row (company_id @3, vtype @4), here on
            // con_uisetup_general. The column list runs over four string pieces joined with +, and
            // that order is the order of the values.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDocumentGeneralConfig, new Query(UpsertText("con_uisetup_general", "company_id = @3 and vtype = @4",
                "id, updated_at, enterprise_id, company_id, vtype, parent_document, validate_parent_qty, pull_document_option, parent_document_auto_expiring_days, " +
                "rate_preference, allowed_item_types, check_balance_on_pull, skip_location_filter, party_filter_based_on, check_unique_ref_no, item_list_option, " +
                "production_linked_to, parent_detail_level, create_rm_on_save, additional_financial_posting", "enterprise_id", "company_id", "vtype")));

            // Mail, SMS and WhatsApp options of a document type, one row per company and type,
            // matched on @3 and @4 like the other setup rows.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmailSMSConfig, new Query(UpsertText("con_uisetup_email_sms", "company_id = @3 and vtype = @4",
                "id, updated_at, enterprise_id, company_id, vtype, email_send_on, email_subject, email_message, email_cc, email_bcc, email_attachment_option, " +
                "sms_send_on, sms_template_id, sms_fix_number, whatsapp_send_on, email_send_voucher_attachment, whatsapp_message, " +
                "whatsapp_send_print_doc_attachment, send_digitally_signed_document, whatsapp_send_type, waba_campaign_id, notification_system, email_send_to, " +
                "sms_send_to, whatsapp_send_to", "enterprise_id", "company_id", "vtype")));

            // Approval setup per company and type: two approver pairs (user_1_id and user_2_id,
            // and their _2 columns), an auto-approval amount limit and a workflow id, matched on
            // @3 and @4.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDocumentApprovalConfiguration, new Query(UpsertText("con_uisetup_approval", "company_id = @3 and vtype = @4",
                "id, updated_at, enterprise_id, company_id, vtype, approval_required_at, auto_approval_amount_limit, user_1_id, user_2_id, skip_vouchers, " +
                "user_1_id_2, user_2_id_2, work_flow_id", "enterprise_id", "company_id", "vtype")));

            // Two statements in one text sharing @0 to @2, so an object's signature placements are
            // removed in the same call as its print setup.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePrintConfiguration, new Query(
                "delete from con_print_configuration where enterprise_id = @0 and company_id = @1 and object_id = @2; " +
                "delete from con_print_configuration_digi_sign where enterprise_id = @0 and company_id = @1 and object_id = @2"));
            // An InsertText with no condition, unlike the upserts above. DeletePrintConfiguration
            // clears the object's rows by the same enterprise, company and object_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePrintConfiguration, new Query(InsertText("con_print_configuration",
                "id, updated_at, enterprise_id, company_id, object_id, header_remark1, header_remark2, header_remark3, footer_remark1, footer_remark2, footer_remark3, " +
                "default_format_id, default_no_of_copies, print_branch_address, print_on_letter_head, term_condition1, term_condition2, term_condition3, " +
                "term_condition4, term_condition5, term_condition6, bank_detail1, bank_detail2, bank_detail3, bank_detail4, bank_detail5, payment_link1, " +
                "payment_link2, skip_signature_section, skip_format_selection, print_document_attachment, print_branch_name, print_branch_logo")));
            // One row per print format (format_id) of the object: where the digital signature goes
            // (xlocation, ylocation) and its size (d_height, d_width).
            m_ListSetSubQuery.Add(SetQuerySubType.SavePrintConfiguration_DigitalSignMapping, new Query(InsertText("con_print_configuration_digi_sign",
                "id, updated_at, enterprise_id, company_id, object_id, format_id, xlocation, ylocation, d_height, d_width")));

            // A report a user saved as a favourite, stored by report type and caption.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveReportInFavourite, new Query(InsertText("con_favourite_report",
                "id, updated_at, enterprise_id, company_id, user_id, report_type, caption")));
            #endregion
        }
    }
}
