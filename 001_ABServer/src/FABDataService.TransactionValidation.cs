/*
 * Runs the server-side checks and queues the bookkeeping rows needed when a transaction document
 * is saved. DataValidationTransaction is the main gate: it rejects expired subscriptions, bad ids,
 * missing rights and blank locations, categories or currencies. It then settles the voucher number
 * and appends the stat, attribute, attachment, approval and edit-log rows to the caller's
 * lstSetData list. IsDetailWithLinkage_Deleted supports it on edits, while PartyAndLedgerMismatch,
 * LedgerRelatedValidation, SaveLoyaltyPoints, Get_GstInputNotApplicable and IsIGSTCase answer
 * narrower questions for other save paths. Lookups go through GetMisc or DataAccess.GetData
 * against the online database, and outcomes come back as ABServiceRetObject codes or plain
 * booleans.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Reads one item's gst_input_not_applicable flag. A malformed id, a failed query or a
        /// missing row all give false, so only a stored value of 1 gives true.
        /// </summary>
        internal static bool Get_GstInputNotApplicable(APIExtendedData apiData, string item_id)
        {
            if (AbValidateData.IsValidGUID(item_id) == false)
            {
                return false;
            }
            string strErr = "";
            var ds = GetMisc(apiData, "select gst_input_not_applicable from mst_item where id = '" + item_id + "'", DatabaseType.Online, out strErr, true);
            if (AbValidateData.IsNotValidDataSet(ds) == true)
            {
                return false;
            }
            return ABConvert.ToInt32(ds.Tables[0].Rows[0]["gst_input_not_applicable"]) == 1;
        }

        #region SaveLoyaltyPoints

        /// <summary>
        /// Queues a loyalty row for a POS invoice without touching the database. earn_redeem 0
        /// means earning, with points computed from the bill; any other value means redeeming, with
        /// points summed from the loyalty tenders. drLoyalty supplies the card type, the rate
        /// columns, calculate_on and minimum_redeem_points.
        /// </summary>
        private static void SaveLoyaltyPoints(APIExtendedData apiData, AbMenuMaster VType, AbIPOSInvoice pos_inv, int earn_redeem, System.Data.DataRow drLoyalty, List<SetDataInfo> lstSetData)
        {
            // On an earn pass the invoice's existing loyalty rows are queued for deletion first,
            // so the earn row queued below takes their place. This delete is queued even when the
            // checks that follow return without adding a new row.
            if (earn_redeem == 0)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtLoyaltyPoints,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, pos_inv.id)
                    ));
            }

            // Without a valid card type, or with a zero per_amount or no_of_point, nothing more is
            // queued. The zero check on per_amount also keeps the rate division below from
            // dividing by zero.
            if (AbValidateData.IsValidGUID(drLoyalty["loyalty_card_type_id"]) == false ||
                ABConvert.ToDouble(drLoyalty["per_amount"]) == 0 ||
                ABConvert.ToDouble(drLoyalty["no_of_point"]) == 0)
            {
                return;
            }
            double eam = 0;
            if (earn_redeem == 0)
            {
                double taxa = 0;
                // calculate_on is compared with the enum's integer value. InclusiveOfTax takes
                // taxable_total, or bill_amount when the company applies no tax in sales and
                // purchase; any other setting takes bill_amount.
                if (ABConvert.ToInt32(drLoyalty["calculate_on"]) == AbLoyalityCalculateOn.InclusiveOfTax.GetHashCode())
                {
                    taxa = pos_inv.document_billing_charges.taxable_total;

                    if (ServerStatic.GetCompanyGeneralSetup(apiData).tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.NotApplicable)
                    {
                        taxa = pos_inv.document_billing_charges.bill_amount;
                    }
                }
                else
                {
                    taxa = pos_inv.document_billing_charges.bill_amount;
                }
                // Example: no_of_point 1, per_amount 100 and a base of 2500 give 2500 × (1 / 100)
                // = 25 points. Fractions are kept, since nothing here rounds.
                eam = taxa * (ABConvert.ToDouble(drLoyalty["no_of_point"]) / ABConvert.ToDouble(drLoyalty["per_amount"]));
            }
            else
            {
                // A redeem adds up loyalty_point over every tender of type Loyalty. A null or
                // empty tender list leaves eam at 0.
                if(pos_inv.tender_detail!= null && pos_inv.tender_detail.Count > 0)
                {
                    foreach (AbITenderDetail t in pos_inv.tender_detail)
                    {
                        if (t.type == ABTenderType.Loyalty)
                        {
                            eam += t.loyalty_point;
                        }
                    }
                }
                // A redeem below minimum_redeem_points queues nothing. For example, a minimum of
                // 50 with tenders totalling 30 returns here.
                if (eam < ABConvert.ToDouble(drLoyalty["minimum_redeem_points"]))
                {
                    return;
                }
            }
            // This catches a zero or negative total, such as an earn on a zero bill, or a redeem
            // with no loyalty tender when the minimum is 0 or less.
            if (eam <= 0)
            {
                return;
            }
            // Each row gets a new GUID and the server's current time, VType as its integer value,
            // the voucher number as a string of up to 45 characters, and eam as a decimal.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLoyaltyPoints,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, pos_inv.id),
                    new QueryParamML(ParamTypeML.String, Convert.ToString(pos_inv.voucher_number.vno), 45),
                    new QueryParamML(ParamTypeML.Guid, pos_inv.counter.id),
                    new QueryParamML(ParamTypeML.Guid, pos_inv.pos_party.id),
                    new QueryParamML(ParamTypeML.Guid, drLoyalty["loyalty_card_type_id"]),
                    new QueryParamML(ParamTypeML.Int, earn_redeem),
                    new QueryParamML(ParamTypeML.Date, pos_inv.vdate),
                    new QueryParamML(ParamTypeML.Decimal, eam)
                    ));
        }

        #endregion

        #region LedgerRelatedValidation

        /// <summary>
        /// Checks each ledger line that carries a valid party id with PartyAndLedgerMismatch and
        /// returns the first failure as it stands. Lines without a party are skipped, and an empty
        /// list returns Success. The starting error value is never returned, because it is always
        /// overwritten before any return.
        /// </summary>
        internal static ABServiceRetObject LedgerRelatedValidation(APIExtendedData apiData, List<AbLedgerDetail> ledger_detail)
        {
            ABServiceRetObject abServiceRet = new ABServiceRetObject(APIReturnCode.APIServiceError, "");
            foreach (var item in ledger_detail)
            {
                if (AbValidateData.IsValidGUID(item.party.id))
                {
                    abServiceRet = PartyAndLedgerMismatch(apiData, item.party, item.ledger);
                    if (abServiceRet.ReturnCode != APIReturnCode.Success)
                    {
                        return abServiceRet;
                    }
                }
            }
            return (new ABServiceRetObject(APIReturnCode.Success, ""));
        }

        #endregion


        #region PartyAndLedgerMatch
        /// <summary>
        /// Fails only when the party exists and its under_ledger_id differs from ledger.id. It
        /// succeeds when there is no valid party, when the ledger is an accounts payable or
        /// receivable ledger in the finance setup, or when the party row cannot be read.
        /// </summary>
        internal static ABServiceRetObject PartyAndLedgerMismatch(APIExtendedData apiData, AbIIDValue party, AbIIDValue ledger)
        {
            string strErr = "";

            if (AbValidateData.IsValidGUID(party.id) == false)
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
            // Payable and receivable ledgers accept any party, so no lookup is made for them.
            if (finance_setup.IsAccountsPayable(ledger.id) ||
                finance_setup.IsAccountsReceivable(ledger.id))
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            // The ledger is joined with a left outer join, so the party row still comes back when
            // the ledger id matches no ledger; ledger_name then only affects the error text.
            var ds = GetMisc(apiData, "select mst_party.name, mst_party.under_ledger_id, mst_ledger.name as ledger_name "
                + " from mst_party "
                + " left outer join mst_ledger on mst_ledger.id = '" + ABConvert.ToGuid(ledger.id) + "' "
                + " where mst_party.id = '" + party.id + "' ", DatabaseType.Online, out strErr, true);

            if (AbValidateData.IsNotValidDataSet(ds) == false)
            {
                var _rsData = ds.Tables[0].Rows[0];
                // The comparison is a plain string match between the id sent in and the stored
                // value. For example, a party kept under ledger A but posted to ledger B gives
                // "Party <name> and Ledger <B name> Mismatch".
                if (ledger.id != ABConvert.ToString(_rsData["under_ledger_id"]))
                {
                    return (new ABServiceRetObject(APIReturnCode.APIServiceError, "Party " + ABConvert.ToString(_rsData["name"]) + " and Ledger " + ABConvert.ToString(_rsData["ledger_name"]) + " Mismatch"));
                }
            }


            return (new ABServiceRetObject(APIReturnCode.Success, ""));
        }
        #endregion

        #region DataValidationTransaction

        /// <summary>
        /// Validates a document before saving and queues its common rows into lstSetData. The ref
        /// parameters are rewritten along the way: is_new_mode may turn false, location_id and
        /// currency_code may be defaulted, voucher_number is replaced, and approval_status is set
        /// by the approval step. Passing "NotApplicable" for location_id, category_id or
        /// currency_code skips that check. The first failing step's result is returned, and rows
        /// queued before a later failure stay in lstSetData.
        /// </summary>
        internal static ABServiceRetObject DataValidationTransaction(APIExtendedData apiData, AbMenuMaster VType,
            ref bool is_new_mode,
             object data,
                          string vdate,
                          string id,
            double amount,
                          ref string location_id,
                          string counter_id,
                           string category_id,
                          string party_id,
                          string pos_party_id,
                          string gl_id,
                          ref string currency_code,
                          string remark,
                          AbITransactionCommonPorperies common_property,
                          ref AbApprovalStatus approval_status,
                          ref AbIVoucherNumbering voucher_number,
                          List<AbAttachment> attachments,
                           List<SetDataInfo> lstSetData,
                          bool SkipLogEdit = false,
            string salesman_id = "",
            string employee_id = "")
        {
            string strErr = "";
            // A document sent without its common properties is saved with the defaults the data
            // class's cleaning gives it.
            if (common_property == null) common_property = new AbITransactionCommonPorperies();
            // Any exception is logged with this method's details and returned as APIServiceError
            // carrying the exception message.
            try
            {
                if (IsSubscriptionExpired(apiData))
                {
                    return (new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired"));
                }

                if (data == null)
                {
                    return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : Cannot cast in main class"));
                }
                if (AbValidateData.IsValidGUID(id) == false)
                {
                    return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : ID"));
                }

                // A document sent as new is switched to edit when its id already exists in VType's
                // table. Rights, numbering, the stat row and the edit log then all treat it as a
                // modification. An empty table name leaves the mode as sent.
                if (is_new_mode == true)
                {
                    string tableName = FABUtilityService.GetTableName(VType, false);
                    if (string.IsNullOrWhiteSpace(tableName) == false)
                    {

                        // For a PosOrder, an existing row counts as an edit only while its
                        // document_status is not Complete. A Complete order with the same id stays
                        // in new mode.
                        if (VType == AbMenuMaster.PosOrder)
                        {
                            var ds = GetMisc(apiData, "select id, document_status from " + tableName + " where id = '" + id + "'", DatabaseType.Online, out strErr, true);
                            if (!AbValidateData.IsNotValidDataSet(ds))
                            {
                                if (ABConvert.ToInt32(ds.Tables[0].Rows[0]["document_status"]) != AbDocumentStatus.Complete.GetHashCode())
                                {
                                    is_new_mode = false;
                                }
                            }
                        }
                        else
                        {
                            var ds = GetMisc(apiData, "select id from " + tableName + " where id = '" + id + "'", DatabaseType.Online, out strErr, true);
                            if (AbValidateData.IsNotValidDataSet(ds) == false)
                            {
                                is_new_mode = false;
                            }
                        }


                    }
                }

                var company_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                var inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
                var finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
                var sales_setup = ServerStatic.GetCompanySalesSetup(apiData);
                var purchase_setup = ServerStatic.GetCompanyPurchaseSetup(apiData);


                var user_data_access = ServerStatic.GetUserDataAccess(apiData, apiData.user_id);
                // Default Location
                if (location_id != "NotApplicable" && AbValidateData.IsValidGUID(location_id) == false)
                {
                    // Any location that is not a valid GUID, including an empty string, is
                    // replaced by the company default. The value goes back to the caller through
                    // ref.
                    location_id = company_setup.company_default_location_id;
                }

                // The right checked follows the mode settled above: Add for new documents, Modify
                // for edits.
                var checkUserPermission = FABConfigurationService.CheckForUserPermission(apiData, VType,
                                                is_new_mode == true ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Modify);
                if (checkUserPermission.ReturnCode != APIReturnCode.Success)
                {
                    return checkUserPermission;
                }

                // A document that implements IABAPIClasses is given its defaults and cleaned in
                // place before its own IsValid runs, so every later step sees the cleaned values.
                // Other data types skip both calls.
                var obaip = data as IABAPIClasses;
                if (obaip != null)
                {
                    obaip.SetDefaultValuesAndCleanData();
                    checkUserPermission = obaip.IsValid(VType, false);
                    if (checkUserPermission.ReturnCode != APIReturnCode.Success)
                    {
                        return checkUserPermission;
                    }
                }

                // Validations
                var retValidation = CheckForTransactionRights(apiData, VType, is_new_mode, ABConvert.ToDateTime(vdate), id, amount, location_id);
                // CheckForTransactionRights receives the date converted from vdate and the
                // location after defaulting, not the raw input.
                if (retValidation.ReturnCode != APIReturnCode.Success)
                {
                    return retValidation;
                }

                // Validate user location access
                if (location_id != "NotApplicable" && company_setup.is_multi_location == true)
                {
                    // These checks run only for multi-location companies. A location that converts
                    // to the empty GUID is rejected, which also covers a company default that is
                    // itself empty.
                    if (ABConvert.ToGuid(location_id) == Guid.Empty)
                    {
                        return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Location cannot be left blank"));
                    }
                    // skip_location_ids lists the locations the user is barred from, so a match
                    // blocks the save.
                    if (user_data_access.skip_location_ids.Contains(location_id))
                    {
                        return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "User not authorized to access this location"));
                    }
                }

                // module_type selects the category setup below and gives the attachment category
                // further down.
                AbModules module_type = ABConvertBusiness.ToModuleType(VType);

                // Validate Category Mandatory, company_setup.document_classification = false, NotApplicable
                if (category_id != "NotApplicable" && (VType != AbMenuMaster.PosOrder && VType != AbMenuMaster.PosKitchenOrder))
                {
                    // The flag comes from the sales setup for customer documents and the purchase
                    // setup for supplier documents; other documents fall back to the inventory or
                    // finance setup by module. Documents of any other module never require a
                    // category, and POS and kitchen orders skip this block entirely.
                    var IsCategoryMandatory = false;
                    if (ABConvertBusiness.IsCustomerCase(VType))
                    {
                        IsCategoryMandatory = sales_setup.document_classification;
                    }
                    else if (ABConvertBusiness.IsSupplierCase(VType))
                    {
                        IsCategoryMandatory = purchase_setup.document_classification;
                    }
                    else if (module_type == AbModules.Inventory)
                    {
                        IsCategoryMandatory = inventory_setup.document_classification;
                    }
                    else if (module_type == AbModules.Finance)
                    {
                        IsCategoryMandatory = finance_setup.document_classification;
                    }
                    if (IsCategoryMandatory == true && ABConvert.ToGuid(category_id) == Guid.Empty)
                    {
                        return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Category cannot be left blank"));
                    }
                }

                // Currency Mandatory
                if (currency_code != "NotApplicable")
                {
                    // A multi-currency company must send a non-blank code. Otherwise whatever was
                    // sent is overwritten with the base currency and returned through ref.
                    if (company_setup.is_multi_currency == true)
                    {
                        if (string.IsNullOrWhiteSpace(currency_code))
                        {
                            return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Currency cannot be left blank"));
                        }
                    }
                    else
                    {
                        currency_code = company_setup.base_currency_code;
                    }
                }

                // Detail Delete Inuse - 
                var retDetailWithLinkageCheck = IsDetailWithLinkage_Deleted(apiData, data, id, VType, is_new_mode);
                // IsDetailWithLinkage_Deleted returns Success at once in new mode, so only edits
                // can fail here.
                if (retDetailWithLinkageCheck.ReturnCode != APIReturnCode.Success)
                {
                    return retDetailWithLinkageCheck;
                }

                // New Voucher Number

                voucher_number = GetVoucherNumber(apiData, VType, id, location_id, counter_id, category_id, vdate, ABConvert.ToString(voucher_number.prefix), voucher_number.num, is_new_mode, out strErr);

                // GetVoucherNumber reports problems only through strErr; any text there stops the
                // save with that message.
                if (string.IsNullOrWhiteSpace(strErr) == false)
                {
                    return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, strErr));
                }

                // A zero number is rejected even when GetVoucherNumber gave no error.
                if (voucher_number.num == 0)
                {
                    return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Voucher number cannot be zero"));
                }

                // The numbering setup is needed only to decide whether a failed stat save may be
                // retried.
                var singer_config = ServerStatic.GetVoucherNumberingSetup(apiData, VType);

                // Save Transaction Stat
                bool isWithoutTran = false;
                // A PosOrder whose common_property is Complete sets isWithoutTran, which skips
                // both the stat row and the edit log. The cast takes data to be an AbIPOSOrder for
                // this type.
                if (VType == AbMenuMaster.PosOrder)
                {
                    if ((data as AbIPOSOrder).common_property.document_status == AbDocumentStatus.Complete)
                    {
                        isWithoutTran = true;
                    }
                }

                if (isWithoutTran == false)
                {
                    // Every id goes through ABConvert.ToGuid, so a blank or invalid party,
                    // salesman, employee, category, gl or POS party id is stored as the empty GUID
                    // string; salesman and employee default to "".
                    AbTransactionStat transtat = new AbTransactionStat();
                    transtat.vid = id;
                    transtat.voucher_number.CopyFrom(voucher_number);
                    transtat.suffix = voucher_number.suffix;
                    transtat.vtype = VType.GetHashCode();
                    transtat.mode = common_property.TransactionStatMode;
                    transtat.vdate = vdate;
                    transtat.branch_id = ABConvert.ToGuid(location_id).ToString();
                    transtat.amount = amount;
                    transtat.remark = remark;
                    transtat.party_id = ABConvert.ToGuid(party_id).ToString();
                    transtat.salesman_id = ABConvert.ToGuid(salesman_id).ToString();
                    transtat.employee_id = ABConvert.ToGuid(employee_id).ToString();

                    transtat.category_id = ABConvert.ToGuid(category_id).ToString();
                    transtat.gl_id = ABConvert.ToGuid(gl_id).ToString();
                    transtat.pos_party_id = ABConvert.ToGuid(pos_party_id).ToString();
                    transtat.document_status = common_property.document_status;

                    // For any other numbering series, or for edits, a false result is passed over
                    // and validation carries on.
                    if (SaveTransactionStat(apiData, transtat, is_new_mode, lstSetData) == false)
                    {
                        // A failed stat save for a new Automatic_Single_Time voucher is treated as
                        // a number clash. The number is reset to 0 so GetVoucherNumber issues a
                        // fresh one, and the save is retried once. A failed retry stops the save
                        // with an error.
                        if (singer_config.numeric_series == AbVoucherNumericSeries.Automatic_Single_Time && is_new_mode == true)
                        {
                            // Zeroing num before the call makes GetVoucherNumber receive 0 as the
                            // number to keep.
                            voucher_number.num = 0;
                            voucher_number = GetVoucherNumber(apiData, VType, id, location_id, counter_id,
                                                            category_id, vdate, ABConvert.ToString(voucher_number.prefix), voucher_number.num, is_new_mode, out strErr);

                            if (string.IsNullOrWhiteSpace(strErr) == false)
                            {
                                return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, strErr));
                            }
                            // The new number is copied into the same stat object, so the second
                            // attempt differs from the first only in voucher number and suffix.
                            transtat.voucher_number.CopyFrom(voucher_number);
                            transtat.suffix = voucher_number.suffix;

                            if (SaveTransactionStat(apiData, transtat, is_new_mode, lstSetData) == false)
                            {
                                return (new ABServiceRetObject(APIReturnCode.APIServiceError, "Transaction stat could not be saved"));
                            }
                        }
                    }
                }

                // The voucher is also recorded as a single-line master entry, with vno as both
                // name and code, num as code_no, and inactive set to false.
                AbISingleLineMaster abModificationAsAttribute = new AbISingleLineMaster();
                abModificationAsAttribute.id = id;
                abModificationAsAttribute.name = voucher_number.vno;
                abModificationAsAttribute.master_type = VType;
                abModificationAsAttribute.code_config.code = voucher_number.vno;
                abModificationAsAttribute.code_config.code_no = voucher_number.num;
                abModificationAsAttribute.inactive = false;

                SaveAsAttribute(apiData, VType, is_new_mode, abModificationAsAttribute, lstSetData);

                #region Attachments

                // A null list skips attachments, while an empty list still reaches
                // SaveDocumentAttachment. Each attachment takes the module's integer value as its
                // category and the document's vdate.
                if (attachments != null)
                {
                    foreach (var item in attachments)
                    {
                        item.category = (ABAttachmentCategory)module_type.GetHashCode();
                        item.vdate = vdate;
                    }
                    var retAttach = SaveDocumentAttachment(apiData, id, VType.GetHashCode(), voucher_number.vno, attachments, lstSetData, false);

                    if (retAttach.ReturnCode != APIReturnCode.Success)
                    {
                        return retAttach;
                    }
                }
                // When data does not implement IABAPIClasses, an empty approval info object is
                // passed on. The approval step may change approval_status through ref.
                AbIVoucherApprovalInfo iVoucherApprovalInfo = new AbIVoucherApprovalInfo();
                var oai = data as IABAPIClasses;
                if (oai != null)
                {
                    iVoucherApprovalInfo = oai.GetVoucherDetail(VType);
                }

                FABAuthorization.SaveApprovalOnVoucherSave(apiData, iVoucherApprovalInfo, is_new_mode, data, ref approval_status, lstSetData);
                #endregion

                string jsonData = "";

                // SkipLogEdit only leaves the JSON empty; the edit log row itself is still queued
                // unless isWithoutTran is set.
                if (SkipLogEdit == false)
                {
                    jsonData = FABUserFriendlyJSON.GetUserFriendlyJSON(apiData, VType, data);
                }
                if (isWithoutTran == false)
                {
                    // The log action follows the settled mode, and the remark comes from
                    // common_property, which defaults to a new object when none was sent.
                    SaveEditLog(apiData, VType, id, voucher_number.vno, is_new_mode == true ? ABTransactionActionType.Add : ABTransactionActionType.Modify, common_property.edit_remark, jsonData, lstSetData);
                }

                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return (new ABServiceRetObject(APIReturnCode.APIServiceError, ex.Message));
            }
        }
        #endregion

        #region IsDetailWithLinkage_Deleted

        /// <summary>
        /// On an edit, sends the ids of the detail lines still in the document to the
        /// IsDetailWithLinkage_Deleted query. Any rows the query returns fail the save with one
        /// line per vno and voucher name. New documents, voucher types not listed here, and
        /// documents without a detail list pass.
        /// </summary>
        private static ABServiceRetObject IsDetailWithLinkage_Deleted(APIExtendedData apiData, object data, string vid, AbMenuMaster vtype, bool is_new_mode)
        {
            if (is_new_mode == true)
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            string detail_ids = string.Empty;
            List<AbItemDetail> item_detail = null;
            // Each voucher type is read through its own data class to reach item_detail.
            if (vtype == AbMenuMaster.EstimateVoucher)
            {
                item_detail = (data as AbEstimate).item_detail;
            }
            else if (vtype == AbMenuMaster.OrderVoucher || vtype == AbMenuMaster.OrderVoucher_v0)
            {
                item_detail = (data as AbOrder).item_detail;
            }
            else if (vtype == AbMenuMaster.Requisition)
            {
                item_detail = (data as AbIRequisition).item_detail;
            }
            else if (vtype == AbMenuMaster.DeliveryVoucher || vtype == AbMenuMaster.DeliveryVoucher_v0 ||
                     vtype == AbMenuMaster.PurchaseReceipt || vtype == AbMenuMaster.PosDelivery)
            {
                item_detail = (data as AbIDelivery).item_detail;
            }
            else if (vtype == AbMenuMaster.SalesInvoice || vtype == AbMenuMaster.BillOfEntry ||
                     vtype == AbMenuMaster.SalesInvoice_v0 || vtype == AbMenuMaster.PurchaseInvoice)
            {
                item_detail = (data as AbIInvoice).item_detail;
            }
            else if (vtype == AbMenuMaster.InterBranchReceipt || vtype == AbMenuMaster.InterBranchTransfer)
            {
                item_detail = (data as AbIInterBranch).item_detail;
            }
            else if (vtype == AbMenuMaster.PosKitchenOrder)
            {
                item_detail = (data as AbIPOSOrder).item_detail;
            }
            else if (vtype == AbMenuMaster.ProductionFloorIssue || vtype == AbMenuMaster.ProductionFloorReturn)
            {
                item_detail = (data as AbIProductionFloorMaterial).item_detail;
            }
            else if (vtype == AbMenuMaster.MaterialAdjustment)
            {
                item_detail = (data as AbIMaterialAdjustment).item_detail;
            }
            else if (vtype == AbMenuMaster.JobworkIssue || vtype == AbMenuMaster.JobworkReceipt)
            {
                item_detail = (data as AbIJobwork).item_detail;
            }
            else
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            if (item_detail == null)
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            // Lines whose id converts to the empty GUID are left out. Two saved lines with ids g1
            // and g2 build the text 'g1','g2', with the trailing comma removed below.
            foreach (var item in item_detail)
            {
                if (ABConvert.ToGuid(item.id) != Guid.Empty)
                {
                    detail_ids = detail_ids + "'" + ABConvert.ToGuid(item.id) + "',";
                }
            }

            // With no saved line left, the list holds only the quoted empty GUID, so the text put
            // into the query is never empty.
            if (string.IsNullOrWhiteSpace(detail_ids))
            {
                detail_ids = "'" + Guid.Empty + "'";
            }
            else
            {
                detail_ids = detail_ids.Remove(detail_ids.Length - 1);
            }

            string strErr = string.Empty;
            // The id list goes in as ReplaceInQuery, so it is placed into the query text rather
            // than bound like the GUID parameters.
            var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.IsDetailWithLinkage_Deleted, out strErr,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.ReplaceInQuery, detail_ids)
                );

            if (string.IsNullOrWhiteSpace(strErr) == false)
            {
                // A query error fails the save with that error instead of letting it through.
                return (new ABServiceRetObject(APIReturnCode.APIServiceError, strErr));
            }
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return (new ABServiceRetObject(APIReturnCode.Success, ""));
            }

            // UpdateMenuString is given the voucher_name and vtype columns before the message
            // below reads voucher_name.
            FABUtilityService.UpdateMenuString(apiData, ds.Tables[0], "voucher_name", "vtype");
            string message = "Some details deleted are exists in following linkage";
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                message = message + Environment.NewLine + ABConvert.ToString(dr["vno"]) + " (" + ABConvert.ToString(dr["voucher_name"]) + ")";
            }
            return (new ABServiceRetObject(APIReturnCode.InvalidInputParameter, message));
        }

        #endregion

        #region Location Permission & IsIGSTCase


        /// <summary>
        /// Returns true whenever the company is not on GST or the GST-mode query reports an error.
        /// A POS self pickup without a GST number returns false. Export with tax, Url and SEZ sales
        /// types, and Import on non-sales modules, return true. Otherwise the company's address
        /// (single location) or the location's address (multi-location) is compared with the place
        /// of supply, or with the party's country and state when no place of supply is given.
        /// </summary>
        internal static bool IsIGSTCase(APIExtendedData apiData, AbMenuMaster vtype, string location_id, string party_id, string place_of_supply_id, int gst_type, string gst_no, AbPOSDeliveryType delivery_type)
        {
            AbICompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
            if (company_general_setup.tax_applicable_in_sales_purchase != ABTaxInSalesPurchase.GST)
            {
                return true;
            }

            if (vtype == AbMenuMaster.PosOrder)
            {
                if (delivery_type == AbPOSDeliveryType.SelfPickup)
                {
                    if (string.IsNullOrWhiteSpace(gst_no))
                    {
                        return false;
                    }
                    else
                    {
                        // A self pickup with a GST number drops any place of supply, so the
                        // party's country and state decide.
                        place_of_supply_id = "";
                    }
                }
            }

            string strErr = string.Empty;
            var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetGSTMode, out strErr,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Guid, party_id)
                );

            if (string.IsNullOrWhiteSpace(strErr) == false)
            {
                return true;
            }
            // Only the first row is read; the query is expected to return exactly one.
            var _rsData = ds.Tables[0].Rows[0];

            bool retGSTOption = false;

            AbModules module_type = ABConvertBusiness.ToModuleType(vtype);
            // A customer's note (of the accounts menu) and the bill of job charges (of production) are of the sales side, as GetSalesOrPurchase and their posting take them.
            if (module_type == AbModules.Finance && vtype.IsCustomerCase() || vtype == AbMenuMaster.JobWorkOutwardInvoice) module_type = AbModules.Sales;
            // ApplicationService documents read the POS party's address columns, and all other
            // documents read the party's.
            string counter_country = module_type == AbModules.ApplicationService ? ABConvert.ToString(_rsData["pos_party_country"]) : ABConvert.ToString(_rsData["party_country"]);
            string counter_state = module_type == AbModules.ApplicationService ? ABConvert.ToString(_rsData["pos_party_state"]) : ABConvert.ToString(_rsData["party_state"]);
            // gst_type is compared with the enum integer values. Sales documents are tested
            // against the sales types and every other module against the purchase Import type.
            if ((module_type == AbModules.Sales && (gst_type == AbSalesGSTType.ExportWithTax.GetHashCode() || gst_type == AbSalesGSTType.Url.GetHashCode() || gst_type == AbSalesGSTType.SEZ.GetHashCode()))
                || (module_type != AbModules.Sales && gst_type == AbPurchaseGSTType.Import.GetHashCode()))
            {
                retGSTOption = true;
            }
            else if (company_general_setup.is_multi_location == false)
            {
                // Example: company country C and state S1 with a party in C and S2 gives true,
                // while a party in C and S1 gives false.
                if (ABConvert.ToGuid(place_of_supply_id) == Guid.Empty)
                {
                    if (ABConvert.ToString(_rsData["company_country"]) != counter_country ||
                         ABConvert.ToString(_rsData["company_state"]) != counter_state)
                    {
                        retGSTOption = true;
                    }
                }
                else
                {
                    // A given place of supply is compared with the stored company_state value
                    // alone, so the country is not checked on this branch.
                    if (ABConvert.ToString(_rsData["company_state"]) != place_of_supply_id)
                    {
                        retGSTOption = true;
                    }
                }
            }
            else
            {
                // Multi-location companies apply the same two tests using the document location's
                // country and state instead of the company's.
                if (ABConvert.ToGuid(place_of_supply_id) == Guid.Empty)
                {
                    if (ABConvert.ToString(_rsData["location_country"]) != counter_country ||
                         ABConvert.ToString(_rsData["location_state"]) != counter_state)
                    {
                        retGSTOption = true;
                    }
                }
                else
                {
                    if (ABConvert.ToString(_rsData["location_state"]) != place_of_supply_id)
                    {
                        retGSTOption = true;
                    }
                }
            }


            return retGSTOption;
        }

        #endregion
    }
}
