/*
 * Builds the database write requests that save a company's finance, inventory and purchase setup,
 * along with the user-defined field lists attached to each. No query runs here: every method
 * appends SetDataInfo entries to the caller's lstSetData, each one a query subtype plus an ordered
 * parameter array, so the order in which entries are added is the order the caller receives them.
 * Several child lists are replaced rather than merged, with a delete for the whole set queued
 * ahead of the fresh rows. The inventory and purchase methods validate first and return the
 * failing result before queuing anything. SaveCustomField is shared by all three and handles the
 * delete-then-reinsert of custom fields for one field type.
 */
using System;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// Queues the finance setup header row first, then default ledgers, project expense groups,
        /// depreciation rows and ledger document attributes, in that order. Unlike the other two
        /// save methods it runs no validation and returns nothing, so nothing here rejects bad
        /// input.
        /// </summary>
        internal static void SaveCompanyFinanceSetup(APIExtendedData apiData,
            string enterprise_id, string company_id, AbIFinanceSetup FinanceSetup,
            List<SetDataInfo> lstSetData)
        {
            // The header row starts with a new GUID and the current local time, followed by the
            // enterprise and company ids. Options are turned into ints with GetHashCode, which
            // gives an int-based enum member's numeric value, and booleans are sent as 1 or 0. The
            // array is built by position, so a new option has to be inserted at its matching slot.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyFinanceSetup,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.budget_exceed_control.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.tds_applicable ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.document_classification ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.allow_negative_cash ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.bank_reconciallation_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.zoom_level_from_fin_statement.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.on_behalf_branch ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.manage_outstanding_at.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.budget_action.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.contract_revenue_recognition.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, FinanceSetup.cash_bank_receipt_payment.GetHashCode())
                }));

            // A null or empty default_ledger list queues nothing, so the stored default ledgers
            // stay as they are; this set has no blanket delete.
            if (FinanceSetup.default_ledger != null && FinanceSetup.default_ledger.Count > 0)
            {
                foreach (AbIDefaultLedger d in FinanceSetup.default_ledger)
                {
                    // For each ledger type, an id that converts to Guid.Empty means the type was
                    // cleared, so a delete keyed by enterprise, company and type is queued instead
                    // of a save. Each entry therefore either removes or writes one type's mapping.
                    if (ABConvert.ToGuid(d.gl.id) == Guid.Empty)
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteConCompanyFinanceSetupDefaultLedger,
                            new QueryParamML[] {
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Int, d.type.GetHashCode())
                            }));
                    }
                    else
                    {
                        // Saves the chosen ledger for this type with a fresh row id and timestamp;
                        // d.gl.id is the GUID sent.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedger,
                            new QueryParamML[] {
                                new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Guid, d.gl.id),
                                new QueryParamML(ParamTypeML.Int, d.type.GetHashCode())
                            }));
                    }
                }
            }

            // When default_project_expense_group is null, nothing is queued for these groups. When
            // it is present, all four slots are processed, and each of the four members
            // (cost_of_material and the rest) is dereferenced, so they must be non-null.
            if (FinanceSetup.default_project_expense_group != null)
            {
                // Packs the four slots into pairs so that one loop can handle them. Each pair
                // holds a group code, which is the enum value written as text, and the id of the
                // selected ledger group; the loop reads the code from id and the group from name.
                List<ABGeneral.AbIIDValue> lst = new List<AbIIDValue>();
                lst.Add(new AbIIDValue(ABDefaultLedgerGroup.CostOfMaterial.GetHashCode().ToString(), FinanceSetup.default_project_expense_group.cost_of_material.id));
                lst.Add(new AbIIDValue(ABDefaultLedgerGroup.CostOfService.GetHashCode().ToString(), FinanceSetup.default_project_expense_group.cost_of_service.id));
                lst.Add(new AbIIDValue(ABDefaultLedgerGroup.CostOfManpower.GetHashCode().ToString(), FinanceSetup.default_project_expense_group.cost_of_manpower.id));
                lst.Add(new AbIIDValue(ABDefaultLedgerGroup.OtherCost.GetHashCode().ToString(), FinanceSetup.default_project_expense_group.other_cost.id));

                // Same rule as for default ledgers: a slot whose group id converts to Guid.Empty
                // gets a delete for its code, and any other slot gets a save. For example, if only
                // cost_of_service is filled, the queue gets a delete for material, a save for
                // service, then deletes for manpower and other.
                foreach (AbIIDValue e in lst)
                {
                    // ToInt32 turns the code text back into the number it was built from.
                    if (ABConvert.ToGuid(e.name) == Guid.Empty)
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteConCompanyFinanceSetupDefaultProjectExpGroup,
                            new QueryParamML[] {
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(e.id))
                            }));
                    }
                    else
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedgerGroup,
                            new QueryParamML[] {
                                new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Guid, e.name),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(e.id))
                            }));
                    }
                }
            }

            // Depreciation rows are always cleared first, even when the incoming list is null or
            // empty, so sending no depreciation details removes every stored one for the company.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteConCompanyFinanceSetupDepericiationDetail,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id)
                }));

            if (FinanceSetup.depericiation_detail != null && FinanceSetup.depericiation_detail.Count > 0)
            {
                foreach (AbIFinanceSetup_DepericiationDetail depr in FinanceSetup.depericiation_detail)
                {
                    // Each entry, repeats included, queues its own row with the GL id and the four
                    // rates (IT and company, for SLM and WD), which are passed through unchanged
                    // as decimals.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyFinanceSetupDeperciation,
                        new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, company_id),
                            new QueryParamML(ParamTypeML.Guid, depr.GL.id),
                            new QueryParamML(ParamTypeML.Decimal, depr.ITRate_SLM),
                            new QueryParamML(ParamTypeML.Decimal, depr.CompanyRate_SLM),
                            new QueryParamML(ParamTypeML.Decimal, depr.ITRate_WD),
                            new QueryParamML(ParamTypeML.Decimal, depr.CompanyRate_WD)
                        }));
                }
            }

            // Ledger document attributes go through the shared custom-field path, which deletes
            // the stored fields of that type and re-adds the non-blank ones.
            SaveCustomField(apiData, enterprise_id, company_id, FinanceSetup.ledger_document_attribute,
                ABCustomFieldsType.LedgerDocument, lstSetData);
        }

        /// <summary>
        /// Validates the inventory setup and normalises it, then queues two update rows and seven
        /// custom-field replacements, or six if service_item_description is null. It returns the
        /// validation result on failure and otherwise a success result with an empty message.
        /// </summary>
        internal static ABServiceRetObject Update_CompanyInventorySetup(APIExtendedData apiData,
            string enterprise_id, string company_id, AbIInventorySetup InventorySetup,
            List<SetDataInfo> lstSetData)
        {
            // On failure the method returns before touching lstSetData, so the caller's list gets
            // nothing from this call.
            ABServiceRetObject Validation = InventorySetup.IsValid();
            if (Validation.ReturnCode != APIReturnCode.Success) return Validation;

            // Runs after validation and before any property is read, so the parameters below see
            // the defaulted and cleaned values. Moving it below the query construction would send
            // the raw input.
            InventorySetup.SetDefaultValuesAndCleanData();

            // First of two update rows; the setup is split across Update_CompanyInventorySetup and
            // Update_CompanyInventorySetup2, and each row gets its own new GUID and timestamp.
            // String values carry a size argument (45, 20 or 30), enum options become ints through
            // GetHashCode, flags become 1 or 0, and one slot is fixed at 0. weigh_scale is read
            // field by field, so it must be non-null by this point.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Update_CompanyInventorySetup,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.String, InventorySetup.item_label, 45),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.unit_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.manage_warehouse_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.use_barcode_lookup ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.manage_minimum_stock ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.stock_valuation_method.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.document_classification ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.batch_wise_inventory ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.item_serialno_required ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.no_of_serial_fields),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.print_description_on_document ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.input_service_date ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.service_location ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.ItemCodingConfiguration.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.item_selection.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.allow_negative_stock ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.sub_item.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.maintain_gross_tare_weight ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.lookup_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.item_document_attribute_input_as.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.attribute_based_extra_cost.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.free_qty.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.sales_days),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.stock_days),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.check_serial_balance ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.show_bundle_detail ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.exp_man_date_format.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.item_rate_decimal),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.subitem_wise_stock_checking ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.stock_value_in_balance_sheet.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.item_dimension_required ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.check_item_duplicity_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.manage_product_brandwise.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.pick_and_pack_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.check_batch_balance ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.use_line_level_barcode ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.issue_to_floor_treat_as.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, InventorySetup.serial_1_caption, 20),
                    new QueryParamML(ParamTypeML.String, InventorySetup.serial_2_caption, 20),
                    new QueryParamML(ParamTypeML.String, InventorySetup.serial_3_caption, 20),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.disallow_unit_change ? 1 : 0),
                    new QueryParamML(ParamTypeML.String, InventorySetup.batch_detail_attributes, 30),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.treat_multidetail_as.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.serial_input_as.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.rate_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.allow_salesreturn_in_stockval ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.allow_change_rate_per_unit ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.interbranch_issue_rate_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.code_start_from),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.code_start_length),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.integer_start_from),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.integer_start_length),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.decimal_start_from),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.weigh_scale.decimal_start_length),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.check_duplicate_serial_inward ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.barcode_validation.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.stock_valuation_level.GetHashCode()),
                }));

            // The second update row carries the options left out of the first, with the same
            // enterprise and company ids.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Update_CompanyInventorySetup2,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.serial_wise_MRP_SalesPrice ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.delivery_date_in_order.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.treat_dispatch_as_challan_for_eway ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.production_process.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.check_batch_expiry_in_sales.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, InventorySetup.project_material_cost_tracking, 20),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.project_cost_tracking_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, InventorySetup.dimension_attributes, 30),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.serial_generation_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, InventorySetup.serial_generation_digit)
                }));

            // Service item descriptions are wrapped as custom fields and numbered 1 to 5 by
            // position.
            List<ABCustomFields> lstCustomField = new List<ABCustomFields>();
            // If the list is null, the ServiceItemDescription call is skipped entirely and the
            // stored descriptions stay untouched. The other custom-field types behave differently:
            // their stored rows are cleared even when their list is null.
            if (InventorySetup.service_item_description != null)
            {
                // Only the first five descriptions are used and any extras are ignored. With three
                // entries, i runs from 1 to 3 and adds items numbered 1, 2 and 3, while the Count
                // check keeps i = 4 and 5 from indexing past the end.
                for (int i = 1; i <= 5; i++)
                {
                    if (InventorySetup.service_item_description.Count >= i)
                        lstCustomField.Add(new ABCustomFields(InventorySetup.service_item_description[i - 1], i));
                }
                // An empty but non-null list still clears all stored descriptions, because
                // SaveCustomField queues its delete before it looks at the list.
                SaveCustomField(apiData, enterprise_id, company_id, lstCustomField, ABCustomFieldsType.ServiceItemDescription, lstSetData);
            }

            // Each remaining custom-field type is replaced in turn, and a null list here clears
            // the stored fields of that type.
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.inventory_document_udf, ABCustomFieldsType.InventoryDocument, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.item_master_udf, ABCustomFieldsType.ItemMaster, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.item_document_attribute, ABCustomFieldsType.ItemDocument, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.fixed_asset_attribute, ABCustomFieldsType.FixedAsset, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.item_master_attribute, ABCustomFieldsType.ItemMasterAttribute, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, InventorySetup.sub_item_master_attribute, ABCustomFieldsType.SubItemMasterAttribute, lstSetData);

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Validates, then queues the purchase setup row, the purchase document and vendor master
        /// custom fields, and the billing lines from both the item-wise and document-wise lists. It
        /// returns the failed validation result before queuing anything, and otherwise returns
        /// success.
        /// </summary>
        internal static ABServiceRetObject SaveCompanyPurchaseSetup(APIExtendedData apiData,
            string enterprise_id, string company_id, AbIPurchaseSetup PurchaseSetup,
            List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject Validation = PurchaseSetup.IsValid();
            if (Validation.ReturnCode != APIReturnCode.Success) return Validation;

            // No default-setting or cleaning step runs before these values are read. Unlike the
            // finance and inventory rows, flags here go through ParamTypeML.Bool rather than being
            // turned into 1 or 0, and round_off is sent as a plain int.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyPurchaseSetup,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.String, PurchaseSetup.Vendor_label, 45),
                    new QueryParamML(ParamTypeML.Bool, PurchaseSetup.input_logistic),
                    new QueryParamML(ParamTypeML.Bool, PurchaseSetup.document_classification),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.tax_configuration.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.stock_posting.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.round_off),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.posting_gl_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Bool, PurchaseSetup.required_agent),
                    new QueryParamML(ParamTypeML.Bool, PurchaseSetup.input_billing_charges_on_grn),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.purchase_return_stock_posting.GetHashCode()),
                    new QueryParamML(ParamTypeML.Bool, PurchaseSetup.select_rate_category_on_document),
                    new QueryParamML(ParamTypeML.Int, PurchaseSetup.purchase_invoice_against_contract.GetHashCode())
                }));

            // Both custom-field types are replaced before any billing line is queued.
            SaveCustomField(apiData, enterprise_id, company_id, PurchaseSetup.purchase_document_udf,
                ABCustomFieldsType.PurchaseDocument, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, PurchaseSetup.vendor_master_udf,
                ABCustomFieldsType.VendorMaster, lstSetData);

            // A line counter shared by both billing loops and reset between them.
            int line = 0;

            // Stored billing rows of the purchase document setup type are cleared before the lists are
            // written again.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAllBillingSetup,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.Int, ABBillingSetupType.PurchaseDocument.GetHashCode())
                }));

            // Both billing lists are enumerated directly, so they must be non-null. Rows from the
            // two lists share the PurchaseDocument setup type and line numbers that start at 1;
            // their eighth slot holds 1 here and 0 in the document-wise loop.
            foreach (ABBillingSetup b in PurchaseSetup.billing_setup_item_wise)
            {
                // line is increased before the caption test, so a blank row still uses up its
                // number and the saved rows keep their list positions. With the captions
                // "Freight", "" and "Insurance", the saved lines are 1 and 3.
                line++;

                // Rows whose caption is null, empty or whitespace are not saved. Because every
                // stored row of this type was deleted above, blanking a caption removes that line.
                if (!string.IsNullOrWhiteSpace(b.caption))
                {
                    // posting_gl is sent as the GUID parameter and add_deduct goes in as an int
                    // without conversion; slab_based_on is sent only for item-wise rows.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanySetupBillingSetup,
                        new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, company_id),
                            new QueryParamML(ParamTypeML.Int, ABBillingSetupType.PurchaseDocument.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, line),
                            new QueryParamML(ParamTypeML.String, b.caption, 45),
                            new QueryParamML(ParamTypeML.Int, 1),
                            new QueryParamML(ParamTypeML.Int, b.tax_behaviour.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, b.calculation_type.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, b.calculate_on.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, b.posting_gl),
                            new QueryParamML(ParamTypeML.Int, b.add_deduct),
                            new QueryParamML(ParamTypeML.Int, b.slab_based_on.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, b.rate_based_on.GetHashCode()),
                            new QueryParamML(ParamTypeML.Decimal, b.rate)
                        }));
                }
            }

            // Restarts the numbering so that document-wise lines also begin at 1.
            line = 0;
            foreach (ABBillingSetup b in PurchaseSetup.billing_setup_document_wise)
            {
                line++;

                if (!string.IsNullOrWhiteSpace(b.caption))
                {
                    // Same layout as the item-wise row, except that the eighth slot is 0 and the
                    // slab_based_on slot is fixed at 0.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanySetupBillingSetup,
                        new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, company_id),
                            new QueryParamML(ParamTypeML.Int, ABBillingSetupType.PurchaseDocument.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, line),
                            new QueryParamML(ParamTypeML.String, b.caption, 45),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.Int, b.tax_behaviour.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, b.calculation_type.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, b.calculate_on.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, b.posting_gl),
                            new QueryParamML(ParamTypeML.Int, b.add_deduct),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.Int, b.rate_based_on.GetHashCode()),
                            new QueryParamML(ParamTypeML.Decimal, b.rate)
                        }));
                }
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Replaces the stored custom fields of one type for the company: a delete for the type is
        /// queued first, then one save for each non-blank field, numbered by its position in the
        /// list. A field linked to a master record may also lead to a SaveInAttributeTable call
        /// when SetupIsChanged reports a change for that type, line and master type.
        /// </summary>
        internal static void SaveCustomField(APIExtendedData apiData, string enterprise_id,
            string company_id, List<ABCustomFields> lstCustomFields,
            ABCustomFieldsType type, List<SetDataInfo> lstSetData)
        {
            // The delete is queued before the null check, so a null or empty list leaves the type
            // with no stored fields.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteCustomFields,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id),
                    new QueryParamML(ParamTypeML.Int, type.GetHashCode())
                }));

            if (lstCustomFields == null) return;

            // Numbering starts at 1 and follows list position, not the count of saved fields.
            int line = 1;
            foreach (ABCustomFields f in lstCustomFields)
            {
                if (string.IsNullOrWhiteSpace(f.caption))
                {
                    line++;
                    continue;
                }

                // A field linked to any master type other than Nothing is forced to the Record
                // value type. ABCustomFields must be a reference type for this assignment through
                // the foreach variable to compile, so the change lands on the caller's object and
                // is the value saved below.
                if (f.field_master_type != ABAttributeMasterType.Nothing)
                    f.field_type = ABCustomFieldValueType.Record;

                // One configuration row for each kept field. allow_blank and ask_in_document are
                // sent as 1 or 0, while is_applicable uses ParamTypeML.Bool.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCustomFieldsConfiguration,
                    new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, company_id),
                        new QueryParamML(ParamTypeML.Int, type.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, line),
                        new QueryParamML(ParamTypeML.String, f.caption, 45),
                        new QueryParamML(ParamTypeML.Int, f.field_type.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, f.allow_blank ? 1 : 0),
                        new QueryParamML(ParamTypeML.Int, f.decimal_digit),
                        new QueryParamML(ParamTypeML.Bool, f.is_applicable),
                        new QueryParamML(ParamTypeML.Int, f.field_master_type.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, f.ask_in_document ? 1 : 0)
                    }));

                // Only these six field types can reach the attribute table. Other types, such as
                // InventoryDocument, ItemMaster, PurchaseDocument, VendorMaster and
                // ServiceItemDescription, stop after the configuration row.
                if (type == ABCustomFieldsType.FixedAsset
                    || type == ABCustomFieldsType.ItemDocument
                    || type == ABCustomFieldsType.ItemMasterAttribute
                    || type == ABCustomFieldsType.LedgerDocument
                    || type == ABCustomFieldsType.SubItemMasterAttribute
                    || type == ABCustomFieldsType.ProjectDocument)
                {
                    // Because of the forcing step above, any field whose master type is not
                    // Nothing already has the Record type here. The conditions are evaluated left
                    // to right, so SetupIsChanged is called only for fields whose master type is
                    // neither ItemMasterAttribute nor Nothing.
                    if (f.field_type == ABCustomFieldValueType.Record
                        && f.field_master_type != ABAttributeMasterType.ItemMasterAttribute
                        && f.field_master_type != ABAttributeMasterType.Nothing
                        && SetupIsChanged(apiData, type, line, f.field_master_type))
                    {
                        // Passes the same list and the field's line number, so anything added
                        // there follows this field's configuration row.
                        SaveInAttributeTable(enterprise_id, company_id, type, f.field_master_type, line, lstSetData);
                    }
                }

                // Advanced after a saved field as well as after a skipped one, so line always
                // equals the field's 1-based position in the list.
                line++;
            }
        }
    }
}
