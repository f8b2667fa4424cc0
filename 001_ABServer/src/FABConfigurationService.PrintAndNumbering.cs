/*
 * Reads and queues saves for per-voucher-type document settings: print layout, general document
 * behaviour, voucher numbering and user menu rights. The save methods do not write to the database
 * themselves. They check their input, then append parameterised SetDataInfo statements to the
 * caller's lstSetData in the order they must run, and whoever holds that list runs them. The
 * display methods query with DataAccess.GetData, map the first row onto a settings object and
 * return it serialised in JsonDataTable. Every save method checks, in this order: null settings
 * object (ERROR_Invalid_Input), null apiData (MySQLError "Error") and subscription expiry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// Queues a replacement of the print configuration for one voucher type, plus its
        /// digital-signature placement rows. An admin check and configuration.IsValid must both
        /// pass before anything is added to lstSetData, so a rejected call leaves the list as it
        /// was.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PrintConfiguration(
            APIExtendedData apiData,
            int voucher_type,
            AbIPrintConfiguration configuration,
            List<SetDataInfo> lstSetData)
        {
            // The configuration is checked before apiData, so a call with both null reports
            // invalid input rather than the generic error.
            if (configuration is null)
            {
                return new ABServiceRetObject(APIReturnCode.ERROR_Invalid_Input, "Invalid Input : configuration");
            }
            // Default result, returned unchanged when apiData is null. Later branches overwrite it
            // or return a fresh object.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            if (apiData is null) { return ret; }

            if (FABDataService.IsSubscriptionExpired(apiData)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            if (!FABConfigurationService.IsAdmin(apiData))
            {
                ret.Message = "User does not have administrative right";
                ret.ReturnCode = APIReturnCode.InventoryAsOfDateConfiguredInGlobalUnavilable;
                return ret;
            }

            // Validation returns a full result object, and any code other than Ok is passed back
            // to the caller as it is.
            ret = configuration.IsValid((AbMenuMaster)voucher_type, false);
            if (ret.ReturnCode != APIReturnCode.Ok) { return ret; }

            // The delete (of the row and of its signature mapping rows) is queued before the inserts,
            // so saving again replaces them instead of adding a second set.
            lstSetData.Add(new SetDataInfo
                (
                    DatabaseType.Online,
                    DataAccess.SetQuerySubType.DeletePrintConfiguration,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_type)
                ));

            // Each save gets a new row id and the current local time. enterprise_id, company_id
            // and voucher_type identify the row, the same three values the delete above uses.
            lstSetData.Add(new SetDataInfo
                (
                    DatabaseType.Online,
                    DataAccess.SetQuerySubType.SavePrintConfiguration,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_type),
                    new QueryParamML(ParamTypeML.String, configuration.header_remark1, 200),
                    new QueryParamML(ParamTypeML.String, configuration.header_remark2, 200),
                    new QueryParamML(ParamTypeML.String, configuration.header_remark3, 200),
                    new QueryParamML(ParamTypeML.String, configuration.footer_remark1, 200),
                    new QueryParamML(ParamTypeML.String, configuration.footer_remark2, 200),
                    new QueryParamML(ParamTypeML.String, configuration.footer_remark3, 200),
                    new QueryParamML(ParamTypeML.Guid, configuration.default_format.id),
                    new QueryParamML(ParamTypeML.Int, configuration.default_no_of_copies),
                    new QueryParamML(ParamTypeML.Bool, configuration.print_branch_address),
                    new QueryParamML(ParamTypeML.Bool, configuration.print_on_letter_head),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition1),  100),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition2),  100),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition3),  100),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition4),  100),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition5),  100),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.term_condition6),  250),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.bank_detail1),      40),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.bank_detail2),      40),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.bank_detail3),      40),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.bank_detail4),      40),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.bank_detail5),      40),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.payment_link1),     50),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(configuration.payment_link2),     50),
                    new QueryParamML(ParamTypeML.Bool, configuration.skip_signature_section),
                    new QueryParamML(ParamTypeML.Bool, configuration.skip_format_selection),
                    new QueryParamML(ParamTypeML.Bool, configuration.print_document_attachment),
                    new QueryParamML(ParamTypeML.Bool, configuration.print_branch_name),
                    new QueryParamML(ParamTypeML.Bool, configuration.print_branch_logo)
                ));

            // Signature placements are queued only when the company setup is found, digital
            // signatures are not set to No, and the request carries at least one mapping.
            AbICompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
            if (company_general_setup != null && company_general_setup.digital_signature_required != ABDigitalSignature.No &&
                configuration.digi_sign_mapping != null && configuration.digi_sign_mapping.Count > 0)
            {
                foreach (var bData in configuration.digi_sign_mapping)
                {
                    // A mapping whose format id is not a valid GUID is skipped without an error,
                    // so the method can still return Ok while saving fewer mappings than it was
                    // sent.
                    if (AbValidateData.IsValidGUID(bData.format.id))
                    {
                        lstSetData.Add(new SetDataInfo
                            (
                                DatabaseType.Online,
                                DataAccess.SetQuerySubType.SavePrintConfiguration_DigitalSignMapping,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, voucher_type),
                                new QueryParamML(ParamTypeML.Guid, bData.format.id),
                                new QueryParamML(ParamTypeML.Int, bData.xlocation),
                                new QueryParamML(ParamTypeML.Int, bData.ylocation),
                                new QueryParamML(ParamTypeML.Int, bData.height),
                                new QueryParamML(ParamTypeML.Int, bData.width)
                            ));
                    }
                }
            }
            // Ok here only means the statements were queued. Whether they succeed depends on when
            // the caller runs lstSetData.
            return new ABServiceRetObject(APIReturnCode.Ok, "");
        }

        /// <summary>
        /// Loads the general document settings for one voucher type and returns them as JSON. When
        /// no row exists, it returns Ok with the message DocumentGeneralConfigurationNotExist and
        /// leaves JsonDataTable unset, so the caller has to check the message, not the return code.
        /// </summary>
        internal static ABServiceRetObject Display_DocumentGeneralSetup(APIExtendedData apiData, AbMenuMaster voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            try
            {
                if (apiData is null) { return ret; }

                String sErr = String.Empty;
                // voucher_type.GetHashCode() supplies the enum's integer value as the Int key, the
                // same number the save methods receive as int voucher_type.
                DataSet dsData = DataAccess.GetData
                                (
                                    apiData,
                                    DatabaseType.Online,
                                    DataAccess.GetQuerySubType.GetDocumentGeneralConfiguration,
                                    out sErr,
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode())
                                );

                // A non-empty error string from the query is returned as MySQLError carrying that
                // text, before the data set is looked at.
                if (!String.IsNullOrWhiteSpace(sErr)) { return new ABServiceRetObject(APIReturnCode.MySQLError, sErr); }

                AbIDocumentGeneralConfiguration objRetData = new AbIDocumentGeneralConfiguration();
                if (ABConvert.IsEmptyDataSet(dsData))
                {
                    ret.ReturnCode = APIReturnCode.Ok;
                    ret.Message = "DocumentGeneralConfigurationNotExist";
                    return ret;
                }
                else
                {
                    //DocumentGeneralConfigurationExist
                    DataRow drOutput = dsData.Tables[0].Rows[0];
                    // Only the first row of the first table is read. Any further rows for the same
                    // key are ignored.
                    objRetData.parent_document = ABConvert.ToInt32(drOutput["parent_document"]);
                    objRetData.pull_document_option = (AbPullDocumentOption)ABConvert.ToInt32(drOutput["pull_document_option"]);
                    // Flags are stored as integers. Only 1 maps to true and any other value maps
                    // to false, which matches the 1/0 that SaveUpdate_DocumentGeneralSetup writes.
                    objRetData.validate_parent_qty = ABConvert.ToInt32(drOutput["validate_parent_qty"]) == 1;
                    objRetData.parent_detail_level = (AbParentDetailLevel)ABConvert.ToInt32(drOutput["parent_detail_level"]);
                    objRetData.create_rm_on_save = ABConvert.ToInt32(drOutput["create_rm_on_save"]) == 1;
                    objRetData.check_balance_on_pull = ABConvert.ToInt32(drOutput["check_balance_on_pull"]) == 1;
                    objRetData.skip_location_filter = ABConvert.ToInt32(drOutput["skip_location_filter"]) == 1;
                    objRetData.parent_document_auto_expiring_days = ABConvert.ToInt32(drOutput["parent_document_auto_expiring_days"]);
                    objRetData.rate_preference = (AbRatePreference)ABConvert.ToInt32(drOutput["rate_preference"]);
                    objRetData.party_filter_based_on = (AbParentDocumentPartyFilterBasedOn)ABConvert.ToInt32(drOutput["party_filter_based_on"]);
                    objRetData.check_unique_ref_no = (AbCheckUniqueRefNo)ABConvert.ToInt32(drOutput["check_unique_ref_no"]);
                    objRetData.item_list_option = (AbItemListOption)ABConvert.ToInt32(drOutput["item_list_option"]);
                    objRetData.production_linked_to = (AbProductionLinkedTo)ABConvert.ToInt32(drOutput["production_linked_to"]);
                    objRetData.allowed_item_types = ABConvert.ToString(drOutput["allowed_item_types"]);
                    objRetData.additional_financial_posting = ABConvert.ToString(drOutput["additional_financial_posting"]);
                }

                // The populated object is serialised to JSON, and ReturnOK builds the success
                // result from ret.
                ret.JsonDataTable = ABConvert.ClassToJson(objRetData);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into MySQLError, with the method name and the
                // exception message in the text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.MySQLError, "API: Display_DocumentGeneralSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads the numbering settings for one voucher type. When no row exists it returns
        /// built-in defaults instead of an empty result, so callers always get a usable
        /// configuration.
        /// </summary>
        internal static ABServiceRetObject Display_DocumentNumberingSetup(APIExtendedData apiData, AbMenuMaster voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            try
            {
                String sErr = string.Empty;
                DataSet ds = DataAccess.GetData
                            (
                                apiData,
                                DatabaseType.Online,
                                DataAccess.GetQuerySubType.GetVoucherNumberConfiguration,
                                out sErr,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode())
                            );

                if (!String.IsNullOrWhiteSpace(sErr)) { return new ABServiceRetObject(APIReturnCode.MySQLError, sErr); }

                AbIVoucherConfiguration objRetData = new AbIVoucherConfiguration();

                // Defaults when no numbering row exists: a financial-year series, no reset, no
                // prefix, auto prefix by user, no separator and 6 digits. prefix_mapping stays
                // empty.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    objRetData.numeric_series = AbVoucherNumericSeries.FinancialYear;
                    objRetData.re_initialize_series = AbVoucherReIntializeSeries.NoReset;
                    objRetData.prefix = AbVoucherPrefix.None;
                    objRetData.auto_prefix_based_on = AbVoucherAutoPrefixBasedOn.User;
                    objRetData.seperator = AbVoucherSeperator.None;
                    objRetData.digits = 6;
                }
                else
                {
                    DataRow drOutput = ds.Tables[0].Rows[0];
                    objRetData.numeric_series = (AbVoucherNumericSeries)ABConvert.ToInt32(drOutput["numeric_series"]);
                    objRetData.re_initialize_series = (AbVoucherReIntializeSeries)ABConvert.ToInt32(drOutput["re_initialize_series"]);
                    objRetData.prefix = (AbVoucherPrefix)ABConvert.ToInt32(drOutput["prefix"]);
                    objRetData.auto_prefix_based_on = (AbVoucherAutoPrefixBasedOn)ABConvert.ToInt32(drOutput["auto_prefix_based_on"]);
                    objRetData.seperator = (AbVoucherSeperator)ABConvert.ToInt32(drOutput["seperator"]);
                    objRetData.default_prefix = ABConvert.ToString(drOutput["default_prefix"]);
                    // The digit count is read as stored and then range-checked below.
                    objRetData.digits = ABConvert.ToInt32(drOutput["digits"]);

                    // Stored digit counts outside 2..6 fall back to 6. For example, a stored 8
                    // becomes 6, and a stored 0 (or a null, if ABConvert.ToInt32 maps it to 0)
                    // also becomes 6. A stored 4 is kept.
                    if (objRetData.digits < 2 || objRetData.digits > 6)
                    {
                        objRetData.digits = 6;
                    }

                    // The prefix mapping is read only when a numbering row exists. A query error
                    // here is returned, and an empty or invalid result leaves prefix_mapping
                    // empty.
                    DataSet dsPrefix = DataAccess.GetData
                        (
                            apiData,
                            DatabaseType.Online,
                            DataAccess.GetQuerySubType.GetVoucherNumberConfigurationPrefixMapping,
                            out sErr,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode())
                        );

                    if (!String.IsNullOrWhiteSpace(sErr)) { return new ABServiceRetObject(APIReturnCode.MySQLError, sErr); }

                    if (!AbValidateData.IsNotValidDataSet(dsPrefix))
                    {
                        foreach (DataRow dr in dsPrefix.Tables[0].Rows)
                        {
                            // Each mapping row becomes an id/value pair of master_id and prefix.
                            // SaveUpdate_DocumentNumberingSetup writes the same pair back as
                            // item.id and item.name.
                            objRetData.prefix_mapping.Add(new AbIIDValue(ABConvert.ToString(dr["master_id"]), ABConvert.ToString(dr["prefix"])));
                        }
                    }
                }

                ret.JsonDataTable = ABConvert.ClassToJson(objRetData);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.MySQLError, "API: Display_DocumentNumberingSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Queues the numbering settings for a voucher type, replaces its prefix mappings, and may
        /// register the default prefix. Unlike the print save, it has no admin check and no IsValid
        /// call.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_DocumentNumberingSetup(APIExtendedData apiData, int voucher_type, AbIVoucherConfiguration voucher_configuration, List<SetDataInfo> lstSetData)
        {
            if (voucher_configuration is null)
            {
                return new ABServiceRetObject(APIReturnCode.ERROR_Invalid_Input, "Invalid Input : voucher_configuration");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            if (apiData is null) { return ret; }

            if (FABDataService.IsSubscriptionExpired(apiData)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            // Inserts a fresh numbering row with a new id. The enum settings are written as
            // integers through GetHashCode, which is how Display_DocumentNumberingSetup reads them
            // back.
            lstSetData.Add(new SetDataInfo
                    (
                        DatabaseType.Online,
                        DataAccess.SetQuerySubType.SaveVoucherConfig,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, voucher_type),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.numeric_series.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.re_initialize_series.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.prefix.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.auto_prefix_based_on.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, voucher_configuration.default_prefix, 15),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.digits),
                        new QueryParamML(ParamTypeML.Int, voucher_configuration.seperator.GetHashCode())
                    ));

            // The delete of existing prefix mappings is queued after the settings insert and
            // before the new mappings. That order makes the list below replace the mappings rather
            // than add to them.
            lstSetData.Add(new SetDataInfo
                    (
                        DatabaseType.Online,
                        DataAccess.SetQuerySubType.DeleteVoucherConfigPrefixMapping,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, voucher_type)
                    ));

            // A null or empty prefix_mapping queues no inserts, so the delete above leaves the
            // voucher type with no mappings.
            if (voucher_configuration.prefix_mapping != null && voucher_configuration.prefix_mapping.Count > 0)
            {
                foreach (AbIIDValue item in voucher_configuration.prefix_mapping)
                {
                    // Every mapping row records the current auto_prefix_based_on. This tags the
                    // row with what the mapping's ids refer to at save time.
                    lstSetData.Add(new SetDataInfo
                                (
                                    DatabaseType.Online,
                                    DataAccess.SetQuerySubType.SaveVoucherConfigPrefixMapping,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Int, voucher_type),
                                    new QueryParamML(ParamTypeML.Int, voucher_configuration.auto_prefix_based_on.GetHashCode()),
                                    new QueryParamML(ParamTypeML.Guid, item.id),
                                    new QueryParamML(ParamTypeML.String, item.name, 15)
                                ));
                }
            }

            // This lookup runs right away, not as a queued statement. It therefore sees the
            // database as it is before any statement in lstSetData has run.
            if (!String.IsNullOrWhiteSpace(voucher_configuration.default_prefix))
            {
                String sError = String.Empty;
                // The lookup uses default_prefix with spaces stripped, the same as the insert below.
                DataSet ds = DataAccess.GetData
                            (
                                apiData,
                                DatabaseType.Online,
                                DataAccess.GetQuerySubType.IsDefaultPrefixExist,
                                out sError,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, voucher_type),
                                new QueryParamML(ParamTypeML.String, voucher_configuration.default_prefix.Replace(" ", ""))
                            );

                if (!String.IsNullOrWhiteSpace(sError)) { return new ABServiceRetObject(APIReturnCode.MySQLError, sError); }

                // The prefix is registered only when the lookup finds no match. Saving "IN V"
                // twice queues a single SavePrefix insert for "INV", and only the first time. The
                // stripped value is limited to 15 characters, like the other prefix parameters.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    lstSetData.Add(new SetDataInfo
                                (
                                    DatabaseType.Online,
                                    DataAccess.SetQuerySubType.SavePrefix,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Int, voucher_type),
                                    new QueryParamML(ParamTypeML.String, voucher_configuration.default_prefix.Replace(" ", ""), 15),
                                    new QueryParamML(ParamTypeML.Int, 0)
                                ));
                }
            }

            // This reset runs while the statements above are still only queued, so it happens
            // before the new numbering row is written.
            ServerStatic.ResetVoucherNumberingSetup(apiData, (AbMenuMaster)voucher_type);

            return new ABServiceRetObject(APIReturnCode.Ok, "");
        }

        /// <summary>
        /// Queues one insert of the general document settings for a voucher type. Booleans are
        /// written as 1 or 0 and enums as their integer values, the encoding
        /// Display_DocumentGeneralSetup expects when it reads them back.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_DocumentGeneralSetup(APIExtendedData apiData, int voucher_type, AbIDocumentGeneralConfiguration general_configuration, List<SetDataInfo> lstSetData)
        {
            if (general_configuration is null)
            {
                return new ABServiceRetObject(APIReturnCode.ERROR_Invalid_Input, "Invalid Input : general_configuration");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            if (apiData is null) { return ret; }

            if (FABDataService.IsSubscriptionExpired(apiData)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            lstSetData.Add(new SetDataInfo
                (
                    DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveDocumentGeneralConfig,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_type),
                    new QueryParamML(ParamTypeML.Int, general_configuration.parent_document),
                    new QueryParamML(ParamTypeML.Int, general_configuration.validate_parent_qty ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, general_configuration.pull_document_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.parent_document_auto_expiring_days),
                    new QueryParamML(ParamTypeML.Int, general_configuration.rate_preference.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, general_configuration.allowed_item_types),
                    new QueryParamML(ParamTypeML.Int, general_configuration.check_balance_on_pull ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, general_configuration.skip_location_filter ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, general_configuration.party_filter_based_on.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.check_unique_ref_no.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.item_list_option.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.production_linked_to.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.parent_detail_level.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, general_configuration.create_rm_on_save ? 1 : 0),
                    new QueryParamML(ParamTypeML.String, general_configuration.additional_financial_posting)
                ));

            return new ABServiceRetObject(APIReturnCode.Ok, "");
        }

        #region UserMenuRight

        /// <summary>
        /// Replaces the menu rights of one user or one user role for a single group of menus. It
        /// queues a delete that is limited by a menu_id range, then queues one insert for each
        /// right that is granted on each menu in that group.
        /// </summary>
        internal static ABServiceRetObject SaveUserMenuRights(APIExtendedData apiData,
        AbUserDataRightBasedOn right_based_on, String user_id, List<AbUserMenuRightDetail> lstDetail, AbMenuWorkFlowType saving_mode, List<SetDataInfo> lstSetData)
        {
            if (lstDetail == null)
            {
                return new ABServiceRetObject(APIReturnCode.ERROR_Invalid_Input, "Invalid Input : lstDetail");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.MySQLError, "Error");
            if (apiData is null) { return ret; }

            if (FABDataService.IsSubscriptionExpired(apiData)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

            Guid parsedUserId;
            // user_id must parse as a GUID before it is placed directly into the SQL text below. A
            // value that does not parse stops the call before anything is queued.
            if (!Guid.TryParse(user_id, out parsedUserId))
            {
                return new ABServiceRetObject(APIReturnCode.ERROR_Invalid_Input, "Invalid Input : user_id");
            }

            String appendQuery = "";
            // The filter column depends on whether the rights belong to a user or to a role. The
            // same choice decides which insert parameter receives user_id below.
            String user_column_name = right_based_on == AbUserDataRightBasedOn.User ? "user_id" : "user_role_id";

            // The MDB data mode and the online database get the same filter, written in the
            // expression syntax each one needs.
            if (offlineparameters.isMDBDataModeforService())
            {
                appendQuery += " and (" + user_column_name + " & '" + Guid.Empty + "') = '" + user_id + "'";
            }
            else
            {
                // ifnull maps a null column to the empty GUID. Rows with no user or role therefore
                // match only when user_id is the empty GUID.
                appendQuery += " and ifnull(" + user_column_name + ", '" + Guid.Empty + "') = '" + user_id + "'";
            }

            // These menu_id ranges must agree with ABConvertBusiness.ToWorkFlowType below. If a
            // range here is narrower than that mapping, old rows for some menus survive and are
            // inserted again as duplicates. Example: Registration (the masters) covers 2001..3000,
            // and Transaction (the documents) covers 1..1000 and 5401..5410.
            if (saving_mode == AbMenuWorkFlowType.Prosess)
            {
                appendQuery += " and menu_id >= 1001 && menu_id <= 2000 ";
            }
            else if (saving_mode == AbMenuWorkFlowType.Registration)
            {
                appendQuery += " and menu_id >= 2001 && menu_id <= 3000 ";
            }
            else if (saving_mode == AbMenuWorkFlowType.Transaction)
            {
                appendQuery += " and ((menu_id >= 1 && menu_id <= 1000) OR (menu_id >= 5401 && menu_id <= 5410)) ";
            }
            else if (saving_mode == AbMenuWorkFlowType.Transaction)
            {
                appendQuery += " and menu_id >= 4001 && menu_id <= 5300 ";
            }

            // appendQuery is passed as ReplaceInQuery, so it is spliced into the delete text
            // rather than bound as a value. The delete must run before the inserts below, or the
            // rights that are kept would end up duplicated.
            lstSetData.Add(new SetDataInfo
                        (
                            DatabaseType.Online,
                            DataAccess.SetQuerySubType.DeleteUserMenuRights,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, appendQuery)
                        ));

            foreach (AbUserMenuRightDetail row in lstDetail)
            {
                // Each row's menu is sorted into a workflow group, so rows sent for another group
                // can be filtered out.
                AbMenuWorkFlowType menu_workflow = ABConvertBusiness.ToWorkFlowType(row.menu_id.GetHashCode());

                // For the four named modes, only menus in the same group as saving_mode are
                // inserted. Any other saving_mode inserts every row, while the delete above adds
                // no menu_id limit for it.
                if (saving_mode == AbMenuWorkFlowType.Prosess || saving_mode == AbMenuWorkFlowType.Registration ||
                    saving_mode == AbMenuWorkFlowType.Master || saving_mode == AbMenuWorkFlowType.Transaction)
                {
                    if (menu_workflow != saving_mode) { continue; }
                }
                // One entry per right flag on the row. The dictionary only pairs each right type
                // with its flag for the loop below.
                Dictionary<ABRightTypeMaster, Boolean> rights = new Dictionary<ABRightTypeMaster, Boolean>();
                rights.Add(ABRightTypeMaster.MenuVisible, row.MenuAvailable);
                rights.Add(ABRightTypeMaster.AdminAllowed, row.AdminAllowed);
                rights.Add(ABRightTypeMaster.MasterNew, row.MasterNew);
                rights.Add(ABRightTypeMaster.MasterModify, row.MasterModify);
                rights.Add(ABRightTypeMaster.MasterDelete, row.MasterDelete);
                rights.Add(ABRightTypeMaster.MasterPrint, row.MasterPrint);
                rights.Add(ABRightTypeMaster.MasterExport, row.MasterExport);
                rights.Add(ABRightTypeMaster.TransactionNew, row.TransactionNew);
                rights.Add(ABRightTypeMaster.TransactionModify, row.TransactionModify);
                rights.Add(ABRightTypeMaster.TransactionDelete, row.TransactionDelete);
                rights.Add(ABRightTypeMaster.TransactionPrint, row.TransactionPrint);
                rights.Add(ABRightTypeMaster.TransactionExport, row.TransactionExport);
                rights.Add(ABRightTypeMaster.TransactionSchedule, row.TransactionSchedule);
                rights.Add(ABRightTypeMaster.TransactionBulkDelete, row.TransactionBulkDelete);
                rights.Add(ABRightTypeMaster.ReportPrint, row.ReportPrint);
                rights.Add(ABRightTypeMaster.ReportExport, row.ReportExport);
                rights.Add(ABRightTypeMaster.ReportSchedule, row.ReportSchedule);

                foreach (ABRightTypeMaster rts in rights.Keys)
                {
                    // Only granted rights are stored, so a right that is not granted has no row at
                    // all. As a result, the value written below is always 1.
                    if (rights[rts] == false) { continue; }

                    // For a user-based save, the user column gets user_id and the role column gets
                    // "". For a role-based save it is the other way round. The menu id and the
                    // right type are written as their integer values.
                    lstSetData.Add(new SetDataInfo
                                (
                                    DatabaseType.Online,
                                    DataAccess.SetQuerySubType.SaveUserMenuRights,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Guid, right_based_on == AbUserDataRightBasedOn.User ? user_id : ""),
                                    new QueryParamML(ParamTypeML.Int, row.menu_id.GetHashCode()),
                                    new QueryParamML(ParamTypeML.Int, rts.GetHashCode()),
                                    new QueryParamML(ParamTypeML.Int, rights[rts] ? 1 : 0),
                                    new QueryParamML(ParamTypeML.Guid, right_based_on == AbUserDataRightBasedOn.UserRole ? user_id : "")
                                ));
                }
            }
            // Returns Ok once the statements are queued. An empty lstDetail still queues the
            // delete and no inserts, which clears the rights in the selected range.
            return new ABServiceRetObject(APIReturnCode.Ok, "");
        }

        #endregion UserMenuRight
    }
}
