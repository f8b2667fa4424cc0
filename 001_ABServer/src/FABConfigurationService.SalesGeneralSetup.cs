/*
 * Builds database work and reads for a company's sales and general setup. SaveCompanySalesSetup
 * validates an incoming sales setup and appends parameterised save, custom-field, delete and
 * billing-charge commands to the caller's lstSetData list without running any of them.
 * SaveInAttributeTable appends a single raw INSERT ... SELECT that copies rows from a source
 * master into a per-type attribute table. Display_CompanyGeneralSetup reads the general setup row,
 * then fills currency formats, item unit formats and child companies from further queries, and
 * returns the whole object as JSON. EscapeSqlLiteral is applied wherever an id is pasted straight
 * into SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// Prepares a value for pasting between single quotes in SQL text by doubling each
        /// backslash and each single quote; for example ab'c\d becomes ab''c\\d. Null comes back as
        /// null, and string concatenation later turns it into an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Appends one INSERT ... SELECT to lstSetData that copies rows of the master chosen by
        /// master_type into the attribute table chosen by type, skipping rows already copied.
        /// Nothing is appended when either switch reaches its default case.
        /// </summary>
        private static void SaveInAttributeTable(string enterprise_id, string company_id, ABCustomFieldsType type, ABAttributeMasterType master_type, int seq, List<SetDataInfo> lstSetData)
        {
            // Both ids are concatenated into the query text below, so they are escaped once here
            // and reused in every clause.
            enterprise_id = EscapeSqlLiteral(enterprise_id);
            company_id = EscapeSqlLiteral(company_id);
            string tableName = "";
            // The AttributeMaster starting value never reaches the query, because each non-default
            // case overwrites it and the default case returns first.
            AbMenuMaster master_type_tmp = AbMenuMaster.AttributeMaster;
            // Any other field type has no attribute table: nothing is copied.
            switch (type)
            {
                case ABCustomFieldsType.FixedAssets:
                    master_type_tmp = AbMenuMaster.FixedAssetAttribute;
                    tableName = "mst_fixed_asset_attributes";
                    break;
                case ABCustomFieldsType.Items:
                    master_type_tmp = AbMenuMaster.ItemAttribute;
                    tableName = "mst_item_attributes";
                    break;
                case ABCustomFieldsType.ItemMasterAttribute:
                    master_type_tmp = AbMenuMaster.ItemMasterAttribute;
                    tableName = "mst_item_master_attributes";
                    break;
                case ABCustomFieldsType.SubItemMaster:
                    master_type_tmp = AbMenuMaster.SubItemMasterAttribute;
                    tableName = "mst_sub_item_master_attributes";
                    break;
                case ABCustomFieldsType.Ledger:
                    master_type_tmp = AbMenuMaster.LedgerAttribute;
                    tableName = "mst_ledger_attributes";
                    break;
                case ABCustomFieldsType.TimeSheet:
                    master_type_tmp = AbMenuMaster.TimeSheetAttribute;
                    tableName = "mst_timesheet_attributes";
                    break;
                default:
                    return;
            }
            // Each SELECT below must supply exactly these ten columns in this order.
            string query = " Insert Into " + tableName + "(id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence) ";
            switch (master_type)
            {
                case ABAttributeMasterType.Customer:
                    // Names are cut to 50 characters and codes to 20, and the master_type column
                    // receives the integer code of the attribute table's own menu type, not the
                    // source party's. Every copied row gets the same sequence value, seq.
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, inactive, " + seq + "  from mst_party " +
                      " where master_type = " + AbMenuMaster.Customer.GetHashCode();
                    break;

                case ABAttributeMasterType.Vender:
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, inactive, " + seq + "  from mst_party " +
                      " where master_type = " + AbMenuMaster.Vendor.GetHashCode();
                    break;

                case ABAttributeMasterType.Employee:
                    // Employee rows are always stored as active (inactive 0), because no column is
                    // read from mst_employee for this field.
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, 0, " + seq + "  from mst_employee " +
                      " where master_type = " + AbMenuMaster.Employee.GetHashCode();
                    break;

                case ABAttributeMasterType.Location:
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, inactive, " + seq + "  from mst_location " +
                      " where master_type = " + AbMenuMaster.Location.GetHashCode();
                    break;

                case ABAttributeMasterType.WorkProject:
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, inactive, " + seq + "  from mst_work_project " +
                      " where master_type = " + AbMenuMaster.WorkProject.GetHashCode();
                    break;

                case ABAttributeMasterType.WorkActivity:
                    query += " Select id, updated_at, enterprise_id, company_id, Left(name, 50), " + master_type_tmp.GetHashCode() + "," +
                      " Left(code, 20), code_no, inactive, " + seq + "  from mst_work_activity " +
                      " where master_type = " + AbMenuMaster.WorkActivity.GetHashCode();
                    break;

                case ABAttributeMasterType.AssetFromMaintenance:
                    // Asset rows get a new uuid each, and asset_no serves as both name and code.
                    // Assets listed in tr_asset_to_inventory for this enterprise and company are
                    // left out.
                    query += " Select uuid() as id, updated_at, enterprise_id, company_id, asset_no as name, " + master_type_tmp.GetHashCode() + "," +
                      " Left(asset_no, 20) as code, 0 as code_no, 0 as inactive, " + seq + "  from et_asset_detail " +
                      " where asset_no not in (select asset_no from tr_asset_to_inventory where enterprise_id = '" + enterprise_id + "' and company_id = '" + company_id + "') ";
                    break;

                case ABAttributeMasterType.ReceiptFromInvoice:
                    // The order, invoice and requisition cases store the document number vno as
                    // name, num as code_no, and 0 as inactive. This case reads tr_order rows of
                    // type CustomerPO.
                    query += " Select id, updated_at, enterprise_id, company_id, vno, " + master_type_tmp.GetHashCode() + "," +
                    " Left(vno, 20), num, 0, " + seq + "  from tr_order " +
                    " where vtype = " + AbMenuMaster.CustomerPO.GetHashCode();
                    break;

                case ABAttributeMasterType.IssueFromInvoice:
                    // This case reads tr_order rows of type PO.
                    query += " Select id, updated_at, enterprise_id, company_id, vno, " + master_type_tmp.GetHashCode() + "," +
                      " Left(vno, 20), num, 0, " + seq + "  from tr_order " +
                      " where vtype = " + AbMenuMaster.PO.GetHashCode();
                    break;

                case ABAttributeMasterType.ReceiptFromPurchase:
                    // This case reads tr_invoice rows of type Invoice.
                    query += " Select id, updated_at, enterprise_id, company_id, vno, " + master_type_tmp.GetHashCode() + "," +
                      " Left(vno, 20), num, 0, " + seq + "  from tr_invoice " +
                      " where vtype = " + AbMenuMaster.Invoice.GetHashCode();
                    break;

                case ABAttributeMasterType.RequisitionFromIssue:
                    // This case reads tr_requisition rows of type Requisition.
                    query += " Select id, updated_at, enterprise_id, company_id, vno, " + master_type_tmp.GetHashCode() + "," +
                      " Left(vno, 20), num, 0, " + seq + "  from tr_requisition " +
                      " where vtype = " + AbMenuMaster.Requisition.GetHashCode();
                    break;
                // A field with no source master (its own values) has nothing to copy.
                default:
                    return;
            }

            // Every case leaves an open where clause here.
            query += " and enterprise_id = '" + enterprise_id + "' And company_id = '" + company_id + "' ";
            // Asset rows get a fresh uuid on every run, so an earlier copy cannot be found by id;
            // instead it is matched on name, which holds asset_no. All other rows keep their
            // source id, so they are matched on id. In either case a second run with no new source
            // rows inserts nothing.
            if (master_type == ABAttributeMasterType.AssetFromMaintenance)
                query += " and asset_no not in (select name from " + tableName + " where enterprise_id = '" + enterprise_id + "' and company_id = '" + company_id + "') ";
            else
                query += " and id not in (select id from " + tableName + " where enterprise_id = '" + enterprise_id + "' and company_id = '" + company_id + "') ";

            // The finished text travels as one ReplaceInQuery parameter under ExecuteMisc, and it
            // runs only when the caller executes lstSetData.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, query, 0)));
        }

        private static bool SetupIsChanged(APIExtendedData apiData, ABCustomFieldsType type, int seq, ABAttributeMasterType master_type)
        {
            return true;
        }

        /// <summary>
        /// Turns a sales setup into queued commands: the main setup row, three custom-field groups,
        /// then a delete and re-insert of the SalesDocument billing charges. It returns OK once
        /// everything is queued; the database is not touched here.
        /// </summary>
        internal static ABServiceRetObject SaveCompanySalesSetup(APIExtendedData apiData, string enterprise_id, string company_id, AbISalesSetup SalesSetup, List<SetDataInfo> lstSetData)
        {
            // Validation comes first, so an invalid setup returns its own error before anything is
            // added to lstSetData.
            ABServiceRetObject returnObject = SalesSetup.IsValid();
            if (returnObject.ReturnCode != APIReturnCode.OK)
                return returnObject;

            // The parameter order has to match what SaveConCompanySalesSetup expects. Each save
            // supplies a new guid and the current local time. Some flags are sent as Bool and
            // others as Int 1 or 0, and enum options are sent through GetHashCode as integers.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanySalesSetup,
                   new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0),
                   new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                   new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                   new QueryParamML(ParamTypeML.Guid, company_id, 0),
                   new QueryParamML(ParamTypeML.String, SalesSetup.customer_label, 45),
                   new QueryParamML(ParamTypeML.Bool, SalesSetup.input_logistic, 0),

                   new QueryParamML(ParamTypeML.Bool, SalesSetup.manage_party_credit_control, 0),
                   new QueryParamML(ParamTypeML.Bool, SalesSetup.document_classification, 0),

                   new QueryParamML(ParamTypeML.Int, SalesSetup.sales_executive_option.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Bool, SalesSetup.required_agent, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.tax_configuration.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.stock_posting.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.round_off, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.posting_gl_based_on.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.markup_based_sales_rate ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.input_billing_charges_on_delivery ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.sales_rate_based_on_parent_company ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.use_multiple_mrp ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.show_purchase_rate ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.show_last_sales_rate.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.sales_return_stock_posting.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.use_promotion_on_b2b ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.use_suggested_item ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.select_rate_category_on_document ? 1 : 0, 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.calculate_purchase_markup.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.markup_roundoff.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.display_last_rate_in_pos.GetHashCode(), 0),
                   new QueryParamML(ParamTypeML.Int, SalesSetup.sales_invoice_against_contract.GetHashCode(), 0)
                   ));

            // Document, customer-master and POS-customer user-defined fields are saved through
            // SaveCustomField, each under its own ABCustomFieldsType.
            SaveCustomField(apiData, enterprise_id, company_id, SalesSetup.sales_document_udf, ABCustomFieldsType.Documents, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, SalesSetup.customer_master_udf, ABCustomFieldsType.Customers, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, SalesSetup.pos_customer_master_udf, ABCustomFieldsType.PosCustomer, lstSetData);


            // Removes every SalesDocument billing charge for this enterprise and company. It is
            // appended before the inserts below, so the two lists that follow replace the whole
            // set.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteCommon,
              new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
              new QueryParamML(ParamTypeML.Guid, company_id, 0),
              new QueryParamML(ParamTypeML.Int, (int)ABBillingSetupType.SalesDocument, 0)
              ));
            // seq numbers the item-wise charges from 1 in list order.
            int seq = 0;
            foreach (ABBillingSetup af in SalesSetup.billing_setup_item_wise)
            {
                // seq grows before the caption check, so a blank entry still takes a number. For
                // captions "Freight", "", "Packing", the stored sequences are 1 and 3.
                seq += 1;
                // Entries with a null, empty or whitespace caption are not saved.
                if (string.IsNullOrWhiteSpace(af.caption) == false)
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyBillingChargesSetup,
                                     new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0),
                                     new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                     new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                                     new QueryParamML(ParamTypeML.Guid, company_id, 0),
                                     new QueryParamML(ParamTypeML.Int, (int)ABBillingSetupType.SalesDocument, 0),
                                     new QueryParamML(ParamTypeML.Int, seq, 0),
                                     new QueryParamML(ParamTypeML.String, af.caption, 45),
                                     new QueryParamML(ParamTypeML.Int, 1, 0),
                                     new QueryParamML(ParamTypeML.Int, af.tax_behaviour.GetHashCode(), 0),
                                     new QueryParamML(ParamTypeML.Int, af.calculation_type.GetHashCode(), 0),
                                     new QueryParamML(ParamTypeML.Int, af.calculate_on.GetHashCode(), 0),
                                     new QueryParamML(ParamTypeML.Guid, af.posting_gl, 0),
                                     new QueryParamML(ParamTypeML.Int, af.add_deduct, 0),
                                     new QueryParamML(ParamTypeML.Int, af.slab_based_on.GetHashCode(), 0),
                                     new QueryParamML(ParamTypeML.Int, af.rate_based_on.GetHashCode(), 0),
                                     new QueryParamML(ParamTypeML.Decimal, af.rate, 0)
                                     ));
            }

            // Document-wise charges start again at 1 under the same SalesDocument type. The fixed
            // Int after the caption (1 above, 0 here) is the only stored field that tells the two
            // lists apart, and slab_based_on is always stored as 0 for document-wise rows.
            seq = 0;
            foreach (ABBillingSetup af in SalesSetup.billing_setup_document_wise)
            {
                seq += 1;
                if (string.IsNullOrWhiteSpace(af.caption) == false)
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyBillingChargesSetup,
                                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                    new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                                    new QueryParamML(ParamTypeML.Guid, company_id, 0),
                                    new QueryParamML(ParamTypeML.Int, (int)ABBillingSetupType.SalesDocument, 0),
                                    new QueryParamML(ParamTypeML.Int, seq, 0),
                                    new QueryParamML(ParamTypeML.String, af.caption, 45),
                                    new QueryParamML(ParamTypeML.Int, 0, 0),
                                    new QueryParamML(ParamTypeML.Int, af.tax_behaviour.GetHashCode(), 0),
                                    new QueryParamML(ParamTypeML.Int, af.calculation_type.GetHashCode(), 0),
                                    new QueryParamML(ParamTypeML.Int, af.calculate_on.GetHashCode(), 0),
                                    new QueryParamML(ParamTypeML.Guid, af.posting_gl, 0),
                                    new QueryParamML(ParamTypeML.Int, af.add_deduct, 0),
                                    new QueryParamML(ParamTypeML.Int, 0, 0),
                                    new QueryParamML(ParamTypeML.Int, af.rate_based_on.GetHashCode(), 0),
                                    new QueryParamML(ParamTypeML.Decimal, af.rate, 0)
                                    ));
            }

            // Reaching here means all commands are queued. No per-row check is made on the billing
            // entries beyond the caption.
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Reads the general setup for company_id and builds an AbICompanyGeneralSetup, adding
        /// financial period, currency formats, item unit formats and child companies. The result is
        /// returned as JSON in JsonDataTable.
        /// </summary>
        internal static ABServiceRetObject Display_CompanyGeneralSetup(APIExtendedData apiData, string company_id)
        {
            // This starts as an error and becomes a success only through ReturnOK at the end.
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.GenericError, "Error");
            // Only null is rejected here; an empty string still goes to the query.
            if (company_id == null)
                return new ABServiceRetObject(APIReturnCode.ParameterOrInputDataMissing, "Invalid Input: company_id");

            try
            {

                string ErrorMessage = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyGeneralSetup, out ErrorMessage,
                    new QueryParamML(ParamTypeML.Guid, company_id, 0)
                    );
                // A reported data error ends the call before the result set is inspected.
                if (string.IsNullOrWhiteSpace(ErrorMessage) == false)
                    return new ABServiceRetObject(APIReturnCode.GenericError, ErrorMessage);

                // A missing setup row is not treated as an error: the call returns OK with this
                // message and no JSON.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "CompanyGeneralSetUpNotExist");

                AbICompanyGeneralSetup retInfo = new AbICompanyGeneralSetup();

                // Only the first row is read, even when the query returns more.
                DataRow dr = ds.Tables[0].Rows[0];
                retInfo.is_multi_currency = ABConvert.ToBool(dr["is_multi_currency"]);
                retInfo.base_currency_code = ABConvert.ToString(dr["base_currency_code"]);
                retInfo.base_currency_symbol = ABConvert.ToString(dr["base_currency_symbol"]);
                retInfo.is_multi_location = ABConvert.ToBool(dr["is_multi_location"]);
                retInfo.coa_from_parent_company = ABConvert.ToBool(dr["coa_from_parent_company"]);
                retInfo.print_location_address = ABConvert.ToBool(dr["print_location_address"]);
                retInfo.print_location_name = ABConvert.ToBool(dr["print_location_name"]);
                retInfo.excel_import_stop_at_error = ABConvert.ToBool(dr["excel_import_stop_at_error"]);
                retInfo.location_label = ABConvert.ToString(dr["location_label"]);

                retInfo.company_default_location_id = ABConvert.ToString(dr["default_location_id"]);
                retInfo.company_default_warehouse_id = ABConvert.ToString(dr["default_warehouse_id"]);

                // A blank stored label falls back to "Location".
                if (string.IsNullOrWhiteSpace(retInfo.location_label))
                    retInfo.location_label = "Location";
                // Stored integers are cast directly to the enums, so a number with no named member
                // still produces a value of that enum type.
                retInfo.tax_applicable_in_sales_purchase = (ABTaxInSalesPurchase)ABConvert.ToInt32(dr["tax_applicable_in_sales_purchase"]);
                retInfo.cess_applicable = (ABCessApplicable)ABConvert.ToInt32(dr["cess_applicable"]);
                retInfo.digital_signature_required = (ABDigitalSignature)ABConvert.ToInt32(dr["digital_signature_required"]);
                retInfo.manage_document_history = ABConvert.ToBool(dr["manage_document_history"]);
                retInfo.remove_currency_symbol_in_report = ABConvert.ToBool(dr["remove_currency_symbol_in_report"]);
                retInfo.show_sample_company = ABConvert.ToBool(dr["show_sample_company"]);
                retInfo.parent_company_id = ABConvert.ToString(dr["parent_company_id"]);
                retInfo.vendor_for_parent_company.id = ABConvert.ToString(dr["vendor_parent_comp_id"]);
                // Any positive child count marks this company as a parent; for example a count of
                // 2 gives true and 0 gives false.
                retInfo.is_parent_company = ABConvert.ToInt32(dr["child_company_count"]) >= 1;
                retInfo.data_lock_upto = ABConvert.ToDateTimeString(dr["data_lock_upto"]);
                retInfo.book_start_date = ABConvert.ToDateTimeString(dr["book_start_date"]);


                // The period is built from book_start_date and the country in the company's basic
                // setup. Every period covering the current time calls SetValue, so the last
                // matching period in the list is the one kept, and the period stays empty if none
                // matches.
                retInfo.financial_period = new AbIPeriod();
                ABPeriodList periodList = FABUtilityService.GetFinancialPeriodList(ABConvert.ToDateTimeFromString(retInfo.book_start_date, ""),
                    ServerStatic.GetCompanyBasicSetup(apiData).address.country);
                foreach (ABPeriod ff in periodList)
                {
                    if (ff.IsCover(DateTime.Now, true))
                    {
                        retInfo.financial_period.SetValue(ABConvert.ToDateTimeString(ff.FromDate), ABConvert.ToDateTimeString(ff.ToDate));
                    }
                }

                // The capital account name is upper-cased before the checks below, so matching
                // ignores case.
                string capital_name = ABConvert.ToString(dr["capital_name"]).ToUpper();
                retInfo.accounting_method = (ABAccountingMethod)ABConvert.ToInt32(dr["accounting_method"]);
                retInfo.business_type = (ABBusinessType)ABConvert.ToInt32(dr["business_type"]);
                // Both words must appear: "Shareholders' Fund" gives PROPRIETARY, while
                // "Shareholders' Capital" or "Capital" gives PARTNERSHIP.
                retInfo.coa_type = (capital_name.Contains("SHAREHOLDER") && capital_name.Contains("FUND")) ? AbCOATemplate.PROPRIETARY : AbCOATemplate.PARTNERSHIP;

                //communication
                retInfo.sms_url = ABConvert.ToString(dr["sms_url"]);
                retInfo.whatsapp_url = ABConvert.ToString(dr["whatsapp_url"]);
                retInfo.whatsapp_user_name = ABConvert.ToString(dr["whatsapp_user_name"]);
                retInfo.whatsapp_password = ABConvert.ToString(dr["whatsapp_password"]);
                retInfo.whatsapp_id = ABConvert.ToString(dr["whatsapp_id"]);
                retInfo.whatsapp_active_Upto = ABConvert.ToString(dr["whatsapp_active_Upto"]);
                retInfo.whatsapp_channel_id = ABConvert.ToString(dr["whatsapp_channel_id"]);
                retInfo.waba_info.url = ABConvert.ToString(dr["waba_url"]);
                retInfo.waba_info.api_key = ABConvert.ToString(dr["waba_apikey"]);
                retInfo.waba_info.user_name = ABConvert.ToString(dr["waba_user_name"]);
                retInfo.google_api_key = ABConvert.ToString(dr["google_api_key"]);
                retInfo.attachment_path = ABConvert.ToString(dr["attachment_path"]);

                // Trailing commas are removed, so "a,b,," becomes "a,b".
                retInfo.default_approval = ABConvert.ToString(dr["default_approval"]).TrimEnd(',');
                // Each ageing column is handed as a string to SetAgeing, which builds that ageing
                // value.
                retInfo.customer_ageing = retInfo.SetAgeing(ABConvert.ToString(dr["customer_ageing"]));
                retInfo.vendor_ageing = retInfo.SetAgeing(ABConvert.ToString(dr["vendor_ageing"]));
                retInfo.stock_ageing = retInfo.SetAgeing(ABConvert.ToString(dr["stock_ageing"]));
                retInfo.mobile_item_selection_mode = (ABMobItemSelectionMode)ABConvert.ToInt32(dr["mobile_item_selection_mode"]);
                retInfo.dashboard_figures_in = (ABDashboardFigure)ABConvert.ToInt32(dr["dashboard_figures_in"]);

                retInfo.mobile_default_cvess_user_id = ABConvert.ToString(dr["mobile_default_cvess_user_id"]);
                retInfo.mobile_default_ess_user_id = ABConvert.ToString(dr["mobile_default_ess_user_id"]);

                retInfo.email_config.email_from = ABConvert.ToString(dr["email_from"]);
                retInfo.email_config.display_name = ABConvert.ToString(dr["email_display_name"]);
                retInfo.email_config.password = ABConvert.ToString(dr["email_password"]);
                retInfo.email_config.smtp = ABConvert.ToString(dr["email_smtp"]);
                retInfo.email_config.port = ABConvert.ToInt32(dr["email_port"]);
                retInfo.email_config.ssl_required = (ABConvert.ToInt32(dr["email_ssl_required"]) == 1);
                retInfo.email_config.timeout = ABConvert.ToInt32(dr["email_timeout"]);

                // Currency Format
                DataSet dsCurrency = FABDataService.GetMisc(apiData, "select code, decimal_digit from mst_currency where enterprise_id = '" + EscapeSqlLiteral(apiData.enterprise_id) + "' and company_id = '" + EscapeSqlLiteral(apiData.company_id) + "'", DatabaseType.Online, out ErrorMessage, true);
                // The list of all currencies drives the loop. dsCurrency holds the company's own
                // decimal_digit settings for those currencies and is read inside the loop. Unlike
                // the item-unit query below, the currency and child-company lookups use apiData's
                // ids, not the company_id argument.
                ds = FABUtilityService.GetAllCurrency();

                if (ABConvert.IsEmptyDataSet(ds) == false)
                {
                    retInfo.currency_format_info_list = new List<AbCurrencyFormatInfo>();
                    foreach (DataRow restrow in ds.Tables[0].Rows)
                    {
                        // If a currency row throws, it is left out and the loop goes on with the
                        // next row.
                        try
                        {
                            AbCurrencyFormatInfo temp = new AbCurrencyFormatInfo();
                            temp.CurrencyFormatInfo = new NumberFormatInfo();
                            temp.code = ABConvert.ToString(restrow["code"]);
                            temp.HundredSymbol = ABConvert.ToString(restrow["hundredth_name"]);
                            temp.CurrencyFormatInfo.CurrencySymbol = ABConvert.ToString(restrow["currency_symbol"]);
                            // A currency has 2 decimals unless the company's mst_currency table
                            // has a row with the same code.
                            int decimalDigit = 2;
                            DataRow[] rows = null;
                            if (AbValidateData.IsNotValidDataSet(dsCurrency) == false)
                                rows = dsCurrency.Tables[0].Select("code = '" + temp.code + "'");
                            if (rows != null && rows.Length > 0)
                                decimalDigit = ABConvert.ToInt32(rows[0]["decimal_digit"]);
                            // INR and BDT use continental grouping with 2 decimals, whatever
                            // decimal_digit says. Because the last group size repeats, 12345678
                            // prints as 1,23,45,678.
                            if (temp.code == "INR" || temp.code == "BDT")
                            {
                                temp.currency_style = AbCurrencyStyle.CONTINENTAL;
                                temp.CurrencyFormatInfo.CurrencyGroupSizes = new Int32[] { 3, 2, 2, 2, 2, 2, 2, 2, 2 };
                                temp.CurrencyFormatInfo.CurrencyDecimalDigits = 2;
                            }
                            else
                            {
                                temp.currency_style = AbCurrencyStyle.WESTERN;
                                temp.CurrencyFormatInfo.CurrencyGroupSizes = new Int32[] { 3, 3, 3, 3, 3, 3, 3, 3, 3 };
                                // Western currencies start from the catalogue's digit count. A
                                // non-zero company value replaces it, and the result is capped at
                                // 5. For example catalogue 3 with company 0 gives 3, and company 6
                                // gives 5.
                                int dec = ABConvert.ToInt32(restrow["decimal_digit"]);
                                if (decimalDigit != 0)
                                    dec = decimalDigit;
                                if (dec > 5)
                                    dec = 5;
                                temp.CurrencyFormatInfo.CurrencyDecimalDigits = dec;
                            }
                            temp.CurrencyFormatInfo.CurrencySymbol = ABConvert.ToString(restrow["currency_symbol"]);
                            retInfo.currency_format_info_list.Add(temp);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                //Unit_decimal_digit
                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyGeneralSetup_ItemUnitInfo, out ErrorMessage,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, company_id, 0));
                // An error from the unit query stops the call, even though the currency work has
                // already been done.
                if (string.IsNullOrWhiteSpace(ErrorMessage) == false)
                    return new ABServiceRetObject(APIReturnCode.GenericError, ErrorMessage);
                if (ABConvert.IsEmptyDataSet(ds) == false)
                {
                    retInfo.item_unit_format_info_list = new List<AbItemUnitFormatInfo>();
                    foreach (DataRow resrow in ds.Tables[0].Rows)
                    {
                        AbItemUnitFormatInfo temp = new AbItemUnitFormatInfo();
                        temp.id = ABConvert.ToString(resrow["id"]);
                        temp.unitNumberInfo = new NumberFormatInfo();
                        // A unit's decimal count is the absolute stored value, capped at 5: -3
                        // becomes 3 and 7 becomes 5.
                        if (Math.Abs(ABConvert.ToInt32(resrow["decimal_digit"])) > 5)
                        {
                            temp.unitNumberInfo.NumberDecimalDigits = 5;
                        }
                        else
                        {
                            temp.unitNumberInfo.NumberDecimalDigits = Math.Abs(ABConvert.ToInt32(resrow["decimal_digit"]));
                        }
                        retInfo.item_unit_format_info_list.Add(temp);
                    }
                }

                //Child Company Details
                DataSet dsOut = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetChildCompanyVsCustomer, out ErrorMessage,
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0));
                // Child companies and their linked customers are added only when the data set
                // passes IsNotValidDataSet. The ErrorMessage from this query is not examined.
                if (AbValidateData.IsNotValidDataSet(dsOut) == false)
                {
                    AbIGeneralChildCompany ctemp;
                    foreach (DataRow ddRow in dsOut.Tables[0].Rows)
                    {
                        ctemp = new AbIGeneralChildCompany();
                        ctemp.child_company.id = ABConvert.ToString(ddRow["comp_id"]);
                        ctemp.child_company.name = ABConvert.ToString(ddRow["comp_name"]);
                        ctemp.customer.id = ABConvert.ToString(ddRow["cust_id"]);
                        ctemp.customer.name = ABConvert.ToString(ddRow["cust_name"]);
                        retInfo.child_company_list.Add(ctemp);
                    }
                }

                // The whole setup object is serialised into JsonDataTable, and ReturnOK turns the
                // initial error object into a success.
                returnObject.JsonDataTable = ABConvert.ClassToJson(retInfo);
                return AbGeneralFunction.ReturnOK(returnObject);
            }
            catch (Exception ex)
            {
                // Any exception in the reads or mapping is logged and returned as GenericError,
                // with the method name followed by the exception message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: Display_CompanyGeneralSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
