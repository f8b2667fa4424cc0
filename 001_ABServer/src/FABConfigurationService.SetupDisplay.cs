/*
 * Reads a company's sales, purchase and inventory setup, its Ghana tax-code mappings and the
 * companies of an enterprise from the online database, and turns each into a response. The
 * Display_ methods follow one path: check the input, run a named query through DataAccess.GetData,
 * stop with the query's error text if there is any, then copy the first row's columns onto a setup
 * object. The sales, purchase and inventory methods also attach custom-field lists from
 * GetCustomField, and the sales and purchase methods add billing setup from GetBillingSetup. The
 * object is then serialized to JSON in JsonDataTable, and any exception is logged and returned as
 * an unknown error. GetCompanyOfEnterprise instead returns a plain list built from a direct SQL
 * query through FABDataService.GetMisc.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        #region Company Sales Setup
        /// <summary>
        /// Builds the sales setup response for company_id. On success the JSON of an AbISalesSetup
        /// goes in JsonDataTable. A missing setup row is not treated as an error: it returns OK
        /// with the message "SalesSetupNotExist".
        /// </summary>
        internal static ABServiceRetObject Display_CompanySalesSetup(APIExtendedData apiData, string company_id)
        {
            // retValue starts as an unknown-error result and is only turned into success by
            // ReturnOK at the end, so any path that returns it early would report an error. It is
            // also handed to each GetCustomField call.
            ABServiceRetObject retValue = new ABServiceRetObject(APIReturnCode.UnKnownError, "Error");
            // Only null is rejected here. An empty or blank company_id goes on to the query.
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ParameterNull, "Invalid Input: company_id");
            }
            try
            {
                string errorMessage = string.Empty;

                // The company id is bound as a Guid-typed query parameter. errorMessage is filled
                // by GetData and checked before the data set is used.
                DataSet dsSalSetup = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetSalesSetup, out errorMessage, new QueryParamML(ParamTypeML.Guid, company_id));
                // A non-blank error message takes priority over whatever data set came back, and
                // its text is passed through to the caller.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.UnKnownError, errorMessage);
                }
                // An empty result returns the OK code with a message. Callers must read the
                // message, not the return code, to tell "no setup" apart from a filled result.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsSalSetup))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "SalesSetupNotExist");
                }
                AbISalesSetup result = new AbISalesSetup();
                // Only the first row of the first table is read. Any extra rows are ignored.
                DataRow drSalesSetup = dsSalSetup.Tables[0].Rows[0];
                result.customer_label = ABConvert.ToString(drSalesSetup["customer_label"]);
                // A blank or whitespace-only stored label falls back to "Customer", so the
                // response never carries an empty customer label.
                if (string.IsNullOrWhiteSpace(result.customer_label))
                {
                    result.customer_label = "Customer";
                }
                result.input_logistic = ABConvert.ToBool(drSalesSetup["input_logistic"]);
                result.manage_party_credit_control = ABConvert.ToBool(drSalesSetup["manage_party_credit_control"]);
                result.document_classification = ABConvert.ToBool(drSalesSetup["document_classification"]);
                // Integer columns are cast straight to their enums. The cast accepts any integer,
                // so a stored number is passed on as is even when it has no named member.
                result.sales_executive_option = (ABSalesExecutiveOption)ABConvert.ToInt32(drSalesSetup["required_sales_executive"]);
                result.required_agent = ABConvert.ToBool(drSalesSetup["required_agent"]);
                result.tax_configuration = (ABTaxConfiguration)ABConvert.ToInt32(drSalesSetup["tax_configuration"]);
                result.stock_posting = (ABSalesStockPostingOn)ABConvert.ToInt32(drSalesSetup["stock_posting"]);
                result.sales_return_stock_posting = (ABSalesReturnStockPostingOn)ABConvert.ToInt32(drSalesSetup["sales_return_stock_posting"]);
                result.round_off = ABConvert.ToInt32(drSalesSetup["round_off"]);
                result.markup_based_sales_rate = ABConvert.ToBool(drSalesSetup["markup_based_sales_rate"]);
                result.input_billing_charges_on_delivery = ABConvert.ToBool(drSalesSetup["input_billing_charges_on_delivery"]);
                result.sales_rate_based_on_parent_company = ABConvert.ToBool(drSalesSetup["sales_rate_based_on_parent_company"]);
                result.use_multiple_mrp = ABConvert.ToBool(drSalesSetup["use_multiple_mrp"]);
                result.show_purchase_rate = ABConvert.ToBool(drSalesSetup["show_purchase_rate"]);
                result.show_last_sales_rate = (ABLastSalesRateOption)ABConvert.ToInt32(drSalesSetup["show_last_sales_rate"]);
                result.use_promotion_on_b2b = ABConvert.ToBool(drSalesSetup["use_promotion_on_b2b"]);
                result.use_suggested_item = ABConvert.ToBool(drSalesSetup["use_suggested_item"]);
                result.select_rate_category_on_document = ABConvert.ToBool(drSalesSetup["select_rate_category_on_document"]);
                result.display_last_rate_in_pos = (ABDisplayLastRate)ABConvert.ToInt32(drSalesSetup["display_last_rate_in_pos"]);
                result.sales_invoice_against_contract = (ABInvoiceAgainstContract)ABConvert.ToInt32(drSalesSetup["sales_invoice_against_contract"]);
                result.posting_gl_based_on = (AbSalePurchasePostingGLBasedOn)ABConvert.ToInt32(drSalesSetup["posting_gl_based_on"]);
                result.calculate_purchase_markup = (AbCalculatePurchaseMarkup)ABConvert.ToInt32(drSalesSetup["calculate_purchase_markup"]);
                result.markup_roundoff = (AbRoundOffOption)ABConvert.ToInt32(drSalesSetup["markup_roundoff"]);


                // Three custom-field lists are fetched with separate calls for the sales document,
                // the party master and the POS customer master. Their results are assigned without
                // a status check in this method.
                result.sales_document_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.SalesDocument);

                result.customer_master_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.PartyMaster);
                result.pos_customer_master_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.POSCustomerMaster);

                // Both billing lists are created here and passed by reference to GetBillingSetup.
                // This means the result always carries list objects, never null, for the two
                // billing fields.
                result.billing_setup_document_wise = new List<ABBillingSetup>();
                result.billing_setup_item_wise = new List<ABBillingSetup>();
                // Billing status comes back through this separate object rather than retValue. It
                // starts as OK, so only a status changed by GetBillingSetup stops the method.
                ABServiceRetObject billingRet = new ABServiceRetObject(APIReturnCode.OK, "");
                GetBillingSetup(apiData, billingRet, company_id, ABBillingSetupType.SalesDocument, result.billing_setup_document_wise, result.billing_setup_item_wise);
                // Any status other than OK is returned unchanged, and the partly built sales setup
                // is dropped.
                if (billingRet.ReturnCode != APIReturnCode.OK) return billingRet;

                retValue.JsonDataTable = ABConvert.ClassToJson(result);
                return retValue.ReturnOK();
            }
            catch (Exception ex)
            {
                // The exception is logged with a null first argument, and the caller gets the
                // method name, a newline and the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnKnownError, "API: Display_CompanySalesSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Display Ghana Taxcode Mapping
        /// <summary>
        /// Returns one entry per Ghana mapping type, always the three types listed below in that
        /// order, whether or not a mapping row exists. The company comes from apiData.company_id
        /// rather than a parameter, so there is no separate null check.
        /// </summary>
        internal static ABServiceRetObject Display_GhanaTaxcodeMapping(APIExtendedData apiData)
        {
            ABServiceRetObject retValue = new ABServiceRetObject(APIReturnCode.UnKnownError, "Error");
            try
            {
                string errorMessage = string.Empty;

                // All mapping rows for the company are fetched in one query. Each type is then
                // matched against them in memory, instead of running one query per type.
                DataSet dsGhanaMapping = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_GhanaTaxcodeMapping, out errorMessage,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id));

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.UnKnownError, errorMessage);
                }

                // The fixed list sets both which types appear in the output and their order:
                // input, output, then suspension.
                List<ABMappingType> lstMappingTypes = new List<ABMappingType>();
                lstMappingTypes.Add(ABMappingType.Ghana_Input_Taxcode);
                lstMappingTypes.Add(ABMappingType.Ghana_Output_Taxcode);
                lstMappingTypes.Add(ABMappingType.Ghana_Suspension);
                List<AbIGhanaTaxcodeMapping> lstData = new List<AbIGhanaTaxcodeMapping>();
                foreach (ABMappingType mappingType in lstMappingTypes)
                {
                    AbIGhanaTaxcodeMapping item = new AbIGhanaTaxcodeMapping();
                    // For an int-based enum, GetHashCode yields its underlying integer value. That
                    // value is stored as the numeric mapping type and also used as the row filter
                    // below.
                    item.mapping_type = mappingType.GetHashCode();
                    // The display name strips the prefix and suffix from the member name. For
                    // example, "Ghana_Input_Taxcode" becomes "Input", "Ghana_Output_Taxcode"
                    // becomes "Output", and "Ghana_Suspension" becomes "Suspension".
                    item.mapping_type_name = mappingType.ToString().Replace("Ghana_", "").Replace("_Taxcode", "");
                    // Rows are searched only when the data set passes the validity check.
                    // Otherwise the item is still added, with its taxcode left as constructed.
                    if (!ABGeneral.AbValidateData.IsNotValidDataSet(dsGhanaMapping))
                    {
                        // DataTable.Select filters on the mapping_type column with an expression
                        // such as "mapping_type = N", where N is the enum's integer value.
                        DataRow[] drGhana = dsGhanaMapping.Tables[0].Select("mapping_type = " + mappingType.GetHashCode());
                        if (drGhana != null && drGhana.Length > 0)
                        {
                            // When several rows share a mapping type, only the first match
                            // supplies the tax code id and name.
                            item.taxcode.SetValue(ABConvert.ToString(drGhana[0]["tax_code_id"]), ABConvert.ToString(drGhana[0]["tax_code_name"]));
                        }
                    }
                    lstData.Add(item);
                }
                // The whole three-item list is serialized as one JSON array.
                retValue.JsonDataTable = ABConvert.ClassToJson(lstData);
                return retValue.ReturnOK();
            }
            catch (Exception ex)
            {
                // The caller gets the same log-and-wrap handling as the other Display_ methods,
                // with this method's name as the prefix.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnKnownError, "API: Display_GhanaTaxcodeMapping" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Purchase Setup
        /// <summary>
        /// Builds the purchase setup response for company_id in the same way as the sales setup. A
        /// missing row returns OK with "PurchaseSetupNotExist", and there is a smaller set of
        /// fields.
        /// </summary>
        internal static ABServiceRetObject Display_CompanyPurchaseSetup(APIExtendedData apiData, string company_id)
        {
            ABServiceRetObject retValue = new ABServiceRetObject(APIReturnCode.UnKnownError, "Error");

            // As with sales, only null is rejected. Other values go on to the query.
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ParameterNull, "Invalid Input: company_id");
            }
            try
            {
                string errorMessage = string.Empty;

                DataSet dsPurSetup = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPurchaseSetup, out errorMessage, new QueryParamML(ParamTypeML.Guid, company_id));
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.UnKnownError, errorMessage);
                }
                // "No setup" is signalled by the message, with the OK return code.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsPurSetup))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "PurchaseSetupNotExist");
                }

                AbIPurchaseSetup result = new AbIPurchaseSetup();
                // The variable named drSalesSetup holds the first row of the purchase setup query.
                DataRow drSalesSetup = dsPurSetup.Tables[0].Rows[0];
                result.Vendor_label = ABConvert.ToString(drSalesSetup["vendor_label"]);
                // A blank stored label falls back to "Vendor".
                if (string.IsNullOrWhiteSpace(result.Vendor_label))
                {
                    result.Vendor_label = "Vendor";
                }
                result.input_logistic = ABConvert.ToBool(drSalesSetup["input_logistic"]);
                result.required_agent = ABConvert.ToBool(drSalesSetup["required_agent"]);
                result.input_billing_charges_on_grn = ABConvert.ToBool(drSalesSetup["input_billing_charges_on_grn"]);
                result.select_rate_category_on_document = ABConvert.ToBool(drSalesSetup["select_rate_category_on_document"]);
                result.document_classification = ABConvert.ToBool(drSalesSetup["document_classification"]);
                // The enum fields are cast directly from the stored integers, with no range check.
                result.tax_configuration = (ABTaxConfiguration)ABConvert.ToInt32(drSalesSetup["tax_configuration"]);
                result.stock_posting = (ABPurchaseStockPostingOn)ABConvert.ToInt32(drSalesSetup["stock_posting"]);
                result.purchase_return_stock_posting = (ABPurchaseReturnStockPostingOn)ABConvert.ToInt32(drSalesSetup["purchase_return_stock_posting"]);
                result.round_off = ABConvert.ToInt32(drSalesSetup["round_off"]);
                result.posting_gl_based_on = (AbSalePurchasePostingGLBasedOn)ABConvert.ToInt32(drSalesSetup["posting_gl_based_on"]);
                result.purchase_invoice_against_contract = (ABInvoiceAgainstContract)ABConvert.ToInt32(drSalesSetup["purchase_invoice_against_contract"]);


                // Custom fields come in two lists, one for purchase documents and one for the
                // vendor master.
                result.purchase_document_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.PurchaseDocument);

                result.vendor_master_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.VendorMaster);

                result.billing_setup_document_wise = new List<ABBillingSetup>();
                result.billing_setup_item_wise = new List<ABBillingSetup>();
                // As in the sales method, billing status comes back through billingRet. The
                // result's two billing lists are passed in, and a non-OK status is returned in
                // place of the setup.
                ABServiceRetObject billingRet = new ABServiceRetObject(APIReturnCode.OK, "");
                GetBillingSetup(apiData, billingRet, company_id, ABBillingSetupType.PurchaseDocument, result.billing_setup_document_wise, result.billing_setup_item_wise);
                if (billingRet.ReturnCode != APIReturnCode.OK) return billingRet;

                retValue.JsonDataTable = ABConvert.ClassToJson(result);
                return retValue.ReturnOK();
            }
            catch (Exception ex)
            {
                // The caller gets the same log-and-wrap handling as the other Display_ methods,
                // with this method's name as the prefix.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnKnownError, "API: Display_CompanyPurchaseSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion


        #region Inventory Setup
        /// <summary>
        /// Builds the inventory setup response. It reads a primary setup row, an optional secondary
        /// setup row, five service item captions and several custom-field lists. A missing primary
        /// row returns OK with "InventorySetupNotExist".
        /// </summary>
        internal static ABServiceRetObject Display_CompanyInventorySetup(APIExtendedData apiData, string company_id)
        {
            ABServiceRetObject retValue = new ABServiceRetObject(APIReturnCode.UnKnownError, "Error");
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ParameterNull, "Invalid Input: company_id");
            }
            try
            {
                string errorMessage = string.Empty;

                DataSet dsInvSetup = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetInventorySetup, out errorMessage, new QueryParamML(ParamTypeML.Guid, company_id));
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.UnKnownError, errorMessage);
                }
                // Only the primary query decides whether the setup exists. The secondary query
                // further down is optional.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsInvSetup))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "InventorySetupNotExist");
                }
                AbIInventorySetup result = new AbIInventorySetup();
                DataRow drInventorySetup = dsInvSetup.Tables[0].Rows[0];
                result.item_label = ABConvert.ToString(drInventorySetup["item_label"]);
                // A blank stored label falls back to "Item".
                if (string.IsNullOrWhiteSpace(result.item_label))
                {
                    result.item_label = "Item";
                }
                // The maintain_packing_unit column feeds both the boolean here and the unit_option
                // enum on the next line.
                result.maintain_packing_unit = ABConvert.ToBool(drInventorySetup["maintain_packing_unit"]);
                result.unit_option = (ABUnitOption)ABConvert.ToInt32(drInventorySetup["maintain_packing_unit"]);
                // The manage_warehouse column is read twice. Any non-zero value sets the boolean,
                // while the exact number picks the warehouse option; for example, 2 gives true and
                // the option with value 2.
                result.manage_warehouse = ABConvert.ToInt32(drInventorySetup["manage_warehouse"]) != 0;
                result.manage_warehouse_option = (ABWarehouseOption)ABConvert.ToInt32(drInventorySetup["manage_warehouse"]);
                result.use_barcode_lookup = ABConvert.ToBool(drInventorySetup["use_lookup"]);
                result.manage_minimum_stock = ABConvert.ToBool(drInventorySetup["manage_minimum_stock"]);
                result.stock_valuation_method = (ABStockValuationMethod)ABConvert.ToInt32(drInventorySetup["stock_valuation_method"]);
                result.ItemCodingConfiguration = (ABItemCodingConfiguration)ABConvert.ToInt32(drInventorySetup["ItemCodingConfiguration"]);
                // Only a stored 1 enables negative stock. For example, 0 or 2 both give false.
                result.allow_negative_stock = ABConvert.ToInt32(drInventorySetup["allow_negative_stock"]) == 1;
                result.sub_item = (AbSubItemSetup)ABConvert.ToInt32(drInventorySetup["sub_item"]);
                result.lookup_on = (AbLookupOn)ABConvert.ToInt32(drInventorySetup["lookup_on"]);
                result.item_selection = (ABItemSelection)ABConvert.ToInt32(drInventorySetup["item_selection"]);
                result.item_rate_decimal = ABConvert.ToInt32(drInventorySetup["item_rate_decimal"]);
                result.attribute_based_extra_cost = (ABAttributeBasedExtraCost)ABConvert.ToInt32(drInventorySetup["attribute_based_extra_cost"]);
                result.check_item_duplicity_based_on = (ABCheckItemDuplicityBasedOn)ABConvert.ToInt32(drInventorySetup["check_item_duplicity_based_on"]);
                result.document_classification = ABConvert.ToBool(drInventorySetup["document_classification"]);
                result.batch_wise_inventory = ABConvert.ToBool(drInventorySetup["batchwise_inventory"]);
                result.check_batch_balance = ABConvert.ToBool(drInventorySetup["check_batch_balance"]);
                result.use_line_level_barcode = ABConvert.ToBool(drInventorySetup["use_line_level_barcode"]);
                result.disallow_unit_change = ABConvert.ToBool(drInventorySetup["disallow_unit_change"]);
                result.allow_change_rate_per_unit = ABConvert.ToBool(drInventorySetup["allow_change_rate_per_unit"]);
                result.allow_salesreturn_in_stockval = ABConvert.ToBool(drInventorySetup["allow_salesreturn_in_stockval"]);
                result.batch_detail_attributes = ABConvert.ToString(drInventorySetup["batch_detail_attributes"]);
                result.treat_multidetail_as = (ABTreatMultidetailAs)ABConvert.ToInt32(drInventorySetup["treat_multidetail_as"]);
                result.rate_based_on = (ABRateBasedOn)ABConvert.ToInt32(drInventorySetup["rate_based_on"]);
                result.interbranch_issue_rate_based_on = (ABInterBranchIssueRateBasedOn)ABConvert.ToInt32(drInventorySetup["interbranch_issue_rate_based_on"]);
                result.barcode_validation = (ABBarcodeValidation)ABConvert.ToInt32(drInventorySetup["barcode_validation"]);
                result.stock_valuation_level = (ABStockValuationLevel)ABConvert.ToInt32(drInventorySetup["stock_valuation_level"]);
                // multidetail_item_property_as_matrix is true only for a stored 1. The same column
                // is also cast to the serial_input_as enum on the next line.
                result.multidetail_item_property_as_matrix = ABConvert.ToInt32(drInventorySetup["multidetail_item_property_as_matrix"]) == 1;
                result.serial_input_as = (ABSerialInputAs)ABConvert.ToInt32(drInventorySetup["multidetail_item_property_as_matrix"]);
                // When no batch detail attributes are stored, the default is the Unit and Rate
                // enum values joined by a comma, in that order. The check runs after the column is
                // read, so a stored non-blank value always wins.
                if (string.IsNullOrWhiteSpace(result.batch_detail_attributes))
                {
                    result.batch_detail_attributes = ((int)AbBatchDetailAttribute.Unit).GetHashCode().ToString() + "," + ((int)AbBatchDetailAttribute.Rate).GetHashCode().ToString();
                }
                // The column name rquired_item_serialno is used as it stands, and it must match
                // the query's column exactly or the row lookup throws.
                result.item_serialno_required = ABConvert.ToBool(drInventorySetup["rquired_item_serialno"]);
                result.item_dimension_required = ABConvert.ToBool(drInventorySetup["item_dimension_required"]);
                result.check_serial_balance = ABConvert.ToBool(drInventorySetup["check_serial_balance"]);
                result.check_duplicate_serial_inward = ABConvert.ToBool(drInventorySetup["check_duplicate_serial_inward"]);
                result.show_bundle_detail = ABConvert.ToBool(drInventorySetup["show_bundle_detail"]);
                result.subitem_wise_stock_checking = ABConvert.ToBool(drInventorySetup["subitem_wise_stock_checking"]);
                // The serial field count and the three captions are read independently. The count
                // is not checked against which captions are filled.
                result.no_of_serial_fields = ABConvert.ToInt32(drInventorySetup["serial_fields_count"]);
                result.serial_1_caption = ABConvert.ToString(drInventorySetup["serial_1_caption"]);
                result.serial_2_caption = ABConvert.ToString(drInventorySetup["serial_2_caption"]);
                result.serial_3_caption = ABConvert.ToString(drInventorySetup["serial_3_caption"]);
                result.sales_days = ABConvert.ToInt32(drInventorySetup["sales_days"]);
                result.stock_days = ABConvert.ToInt32(drInventorySetup["stock_days"]);
                // Weigh-scale settings come as three start/length pairs read into
                // result.weigh_scale: code, integer part and decimal part.
                result.weigh_scale.code_start_from = ABConvert.ToInt32(drInventorySetup["ws_code_start_from"]);
                result.weigh_scale.code_start_length = ABConvert.ToInt32(drInventorySetup["ws_code_start_length"]);
                result.weigh_scale.integer_start_from = ABConvert.ToInt32(drInventorySetup["ws_int_start_from"]);
                result.weigh_scale.integer_start_length = ABConvert.ToInt32(drInventorySetup["ws_int_start_length"]);
                result.weigh_scale.decimal_start_from = ABConvert.ToInt32(drInventorySetup["ws_deci_start_from"]);
                result.weigh_scale.decimal_start_length = ABConvert.ToInt32(drInventorySetup["ws_deci_start_length"]);
                result.free_qty = (ABFreeQtyOption)ABConvert.ToInt32(drInventorySetup["free_qty"]);
                result.issue_to_floor_treat_as = (ABIssueToProdFloorTreatAs)ABConvert.ToInt32(drInventorySetup["issue_to_floor_treat_as"]);
                result.stock_value_in_balance_sheet = (ABStockValueInBS)ABConvert.ToInt32(drInventorySetup["stock_value_in_balance_sheet"]);
                result.exp_man_date_format = (ABExpManDateFormat)ABConvert.ToInt32(drInventorySetup["exp_man_date_format"]);
                result.print_description_on_document = ABConvert.ToBool(drInventorySetup["required_print_name"]);
                result.input_service_date = ABConvert.ToBool(drInventorySetup["input_service_date"]);
                result.service_location = ABConvert.ToBool(drInventorySetup["input_service_location"]);
                result.maintain_gross_tare_weight = ABConvert.ToBool(drInventorySetup["maintain_gross_tare_weight"]);
                result.item_document_attribute_input_as = (ABItemDocumentAttributeInputAs)ABConvert.ToInt32(drInventorySetup["attribute_based_barcode"]);
                result.manage_product_brandwise = ABConvert.ToBool(drInventorySetup["brandwise_product"]);
                result.pick_and_pack_option = (ABPickAndPackOption)ABConvert.ToInt32(drInventorySetup["pick_and_pack_option"]);

                // The second query reuses errorMessage, and its text is not checked. Its fields
                // are filled only when the set passes the validity check; otherwise they keep
                // whatever values AbIInventorySetup starts with.
                DataSet dsInvSetup2 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetInventorySetup2, out errorMessage, new QueryParamML(ParamTypeML.Guid, company_id));
                if (!AbValidateData.IsNotValidDataSet(dsInvSetup2))
                {
                    // As with the primary query, only the first row of the secondary setup is
                    // read.
                    DataRow drInvSetup2 = dsInvSetup2.Tables[0].Rows[0];
                    result.serial_wise_MRP_SalesPrice = ABConvert.ToBool(drInvSetup2["serial_wise_MRP_sale_price"]);
                    result.delivery_date_in_order = (ABDeliveryDateInOrder)ABConvert.ToInt32(drInvSetup2["delivery_date_in_order"]);
                    result.treat_dispatch_as_challan_for_eway = ABConvert.ToBool(drInvSetup2["treat_dispatch_as_challan_for_eway"]);
                    result.production_process = (ABProductionProcessBasedOn)ABConvert.ToInt32(drInvSetup2["production_process"]);
                    result.check_batch_expiry_in_sales = (ABCheckBatchExpiryInSales)ABConvert.ToInt32(drInvSetup2["check_batch_expiry_in_sales"]);
                    result.project_material_cost_tracking = ABConvert.ToString(drInvSetup2["project_material_cost_tracking"]);
                    result.project_cost_tracking_based_on = (ABProjectCostTrackingBasedOn)ABConvert.ToInt32(drInvSetup2["project_cost_tracking_based_on"]);
                    result.serial_generation_based_on = (ABSerialGenerationBasedOn)ABConvert.ToInt32(drInvSetup2["serial_generation_based_on"]);
                    result.serial_generation_digit = ABConvert.ToInt32(drInvSetup2["serial_generation_digit"]);
                    result.dimension_attributes = ABConvert.ToString(drInvSetup2["dimension_attributes"]);
                    // Blank dimension attributes default to the Length, Width, Height and Quantity
                    // enum values, comma-separated in that order. Because this sits inside the
                    // block, no default is applied when the secondary row is missing.
                    if (string.IsNullOrWhiteSpace(result.dimension_attributes))
                    {
                        result.dimension_attributes = ((int)AbDimensionAttribute.Length).GetHashCode().ToString() + "," +
                            ((int)AbDimensionAttribute.Width).GetHashCode().ToString() + "," +
                            ((int)AbDimensionAttribute.Height).GetHashCode().ToString() + "," +
                            ((int)AbDimensionAttribute.Quantity).GetHashCode().ToString();
                    }
                }


                // Service item description
                List<ABCustomFields> lstServiceItem = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.Service);

                // The captions of the first five service custom fields are copied in order. The
                // list must hold at least five entries, since a shorter or null list throws, and
                // the catch block below then reports the exception.
                result.service_item_description = new List<string>();
                for (int i = 1; i <= 5; i++)
                {
                    result.service_item_description.Add(lstServiceItem[i - 1].caption);
                }

                // Each remaining custom-field type is fetched with its own call, in this order:
                // item master, item document attribute, fixed asset attribute, item master
                // attributes, sub item master attributes, then inventory document.
                result.item_master_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.ItemMaster);

                result.item_document_attribute = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.ItemDocumentAttribute);

                result.fixed_asset_attribute = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.FixedAssetAttribute);

                result.item_master_attribute = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.ItemMasterAttributes);

                result.sub_item_master_attribute = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.SubItemMasterAttributes);

                result.inventory_document_udf = GetCustomField(apiData, retValue, company_id, ABCustomFieldsType.InventoryDocument);

                // Only here does the result reach the response. Any earlier exception leaves
                // JsonDataTable unset and goes to the catch block.
                retValue.JsonDataTable = ABConvert.ClassToJson(result);
                return retValue.ReturnOK();
            }
            catch (Exception ex)
            {
                // The caller gets the same log-and-wrap handling as the other Display_ methods,
                // with this method's name as the prefix.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnKnownError, "API: Display_CompanyInventorySetup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Get Companies of Enterprise
        /// <summary>
        /// Lists every company of an enterprise with its parent company id. It returns null rather
        /// than an empty list when the query result fails the validity check, so callers must
        /// handle null.
        /// </summary>
        internal static List<AbIEnterpriseCompany> GetCompanyOfEnterprise(APIExtendedData apiData, string enterprise_id)
        {
            string errorMessage = "";

            // The enterprise id is escaped with MySqlHelper.EscapeString and placed inside single
            // quotes in the SQL text, and a null id is sent as an empty string. The left outer
            // join keeps companies that have no con_setup_general row, so their parent_company_id
            // column comes back as a database null.
            DataSet dsEnt = FABDataService.GetMisc(apiData, " select ent_company.id as company_id, con_setup_general.parent_company_id " +
                                                           " from ent_company " +
                                                           " left outer join con_setup_general on con_setup_general.company_id = ent_company.id " +
                                                           " where ent_company.enterprise_id = '" + MySqlHelper.EscapeString(enterprise_id ?? string.Empty) + "' ",
                DatabaseType.Online, out errorMessage, true);

            // The returned errorMessage is not read. Only the data set's validity decides between
            // null and a list.
            if (ABGeneral.AbValidateData.IsNotValidDataSet(dsEnt)) return null;

            List<AbIEnterpriseCompany> listCompany = new List<AbIEnterpriseCompany>();
            // One entry is added per row, in the order the query returns them, with no
            // de-duplication.
            foreach (DataRow dr in dsEnt.Tables[0].Rows)
            {
                AbIEnterpriseCompany company = new AbIEnterpriseCompany();
                company.company_id = ABConvert.ToString(dr["company_id"]);
                company.parent_company_id = ABConvert.ToString(dr["parent_company_id"]);
                listCompany.Add(company);
            }
            return listCompany;
        }
        #endregion
    }
}
