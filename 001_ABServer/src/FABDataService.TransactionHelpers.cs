/*
 * Prepares a voucher save: it queues writes for the voucher's side tables and runs the checks that
 * can reject the voucher first. The Save methods write nothing themselves. Each appends
 * SetDataInfo entries to a list owned by the caller, usually a delete of the existing rows
 * followed by one insert per valid input row, so a later run of that list replaces the old data.
 * The check methods read company setup and user permission through ServerStatic and query through
 * GetMisc or DataAccess.GetData. They return Success or an error ABServiceRetObject, and the first
 * failing rule decides the message. AutoGenerateSerialNumber is the one method that changes its
 * input: it adds serial rows to the item details in place, which
 * CheckDuplicateSerialNoInCurrentVoucher can then inspect.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ABGeneral;
using System.Linq;

namespace ABServer
{
    static partial class FABDataService
    {
        /// <summary>
        /// Accepts the second ids as one comma-separated string and forwards them to the list
        /// overload. Quotes and spaces are removed before splitting, so "a, 'b'" becomes ["a",
        /// "b"]. Empty segments are kept, so "a,,b" also yields an empty id.
        /// </summary>
        internal static void Save_MapCommon(APIExtendedData apiData, ABMappingType mapping_type, string id1, string id2s, List<SetDataInfo> lstSetData)
        {
            id2s = ABConvert.ToString(id2s).Replace("'", "").Replace(" ", "");
            // A blank or empty id list ends the call before the list overload runs, so not even
            // the delete of the existing mappings is queued and the stored mappings stay as they
            // are.
            if (String.IsNullOrWhiteSpace(id2s))
            {
                return;
            }

            List<string> lstIds = new List<string>();
            if (!String.IsNullOrWhiteSpace(id2s))
            {
                lstIds = id2s.Split(',').ToList();
            }

            Save_MapCommon(apiData, mapping_type, id1, lstIds, lstSetData);
        }

        /// <summary>
        /// Queues a replacement of every mapping of this type for id1: one delete, then one insert
        /// per entry of id2_list. A null list still queues the delete, which clears the mappings.
        /// An empty list behaves the same way, because the loop adds nothing.
        /// </summary>
        internal static void Save_MapCommon(APIExtendedData apiData, ABMappingType mapping_type, string id1, List<string> id2_list, List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteMapCommon, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, (int)mapping_type), new QueryParamML(ParamTypeML.Guid, id1)));

            if(id2_list==null)
            {
                return;
            }

            foreach (string id2 in id2_list)
            {
                // The check is on id1, not on id2: when id1 is not a valid GUID, no inserts are
                // queued for any id2, but the delete above is still queued. The id2 values
                // themselves are not validated.
                if (AbValidateData.IsValidGUID(id1))
                {
                    // Each row gets a fresh GUID and the current server time. The mapping type is
                    // stored twice, as its integer value and as its enum name, and both text
                    // parameters are sized to 50.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMapCommon, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                     new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                     new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id1), new QueryParamML(ParamTypeML.String, id2, 50),
                     new QueryParamML(ParamTypeML.Int, (int)mapping_type), new QueryParamML(ParamTypeML.String, mapping_type.ToString(), 50)));
                }
            }
        }

        /// <summary>
        /// Replaces the per-language names of one master record. A null or empty list returns
        /// before anything is queued, so the existing names are left untouched rather than cleared.
        /// </summary>
        internal static void SaveFLNames(List<AbIFLName> lstFLNames, string enterprise_id, string company_id, string master_id, AbMenuMaster master_type, List<SetDataInfo> lstSetData)
        {
           
            if (lstFLNames == null || lstFLNames.Count <= 0)
            {
                return;
            }

            // The delete is keyed on enterprise, company and master_id only; master_type is not
            // part of it and is written only with the new rows.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteFLNames, new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, master_id)));

            foreach (AbIFLName flname in lstFLNames)
            {
                // Blank names are skipped, so only languages with text get a row. The name
                // parameter is sized to 100.
                if (!String.IsNullOrWhiteSpace(flname.name))
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveFLNames, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                     new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, enterprise_id),
                     new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, master_id),
                     new QueryParamML(ParamTypeML.Int, (int)master_type), new QueryParamML(ParamTypeML.Int, (int)flname.language), new QueryParamML(ParamTypeML.String, flname.name, 100)));
                }
            }
        }

        /// <summary>
        /// Replaces the tender (payment) rows of voucher vid. The delete is queued before any
        /// check, so an empty or null list still clears the old tenders and returns Success.
        /// </summary>
        internal static ABServiceRetObject SaveTenderDetail(APIExtendedData apiData, string vid, string pos_party_id, bool is_new_mode, AbMenuMaster VType, List<AbITenderDetail> tender_detail, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteTenderDetail, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));

            if (tender_detail == null || tender_detail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success);
            }

            var sdc = AbDebitCredit.Debit;
            List<string> lstTenders = new List<string>();

            // Entries with a zero amount or without a valid tender GUID are skipped without error,
            // so they never reach the duplicate check.
            foreach (AbITenderDetail oT in tender_detail)
            {
                if ((oT.amount != 0) && AbValidateData.IsValidGUID(oT.tender.id))
                {
                    // A tender id may appear once per voucher. On the second occurrence the method
                    // returns an error at once. Entries already appended to lstSetData in this
                    // call, including the delete, remain in the caller's list.
                    if(lstTenders.Contains(oT.tender.id))
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Tender(s) are dupicated");
                    }

                    lstTenders.Add(oT.tender.id);

                    #region Party Ledger Dc
                    // Picks the debit/credit side stored with each tender. Sales invoices use
                    // Debit. For a credit note, a cash tender with no credit note id (empty GUID)
                    // uses Debit, and every other tender uses Credit. Debit notes use Credit. Any
                    // other voucher type keeps the initial Debit.
                    if (VType == AbMenuMaster.SalesInvoice)
                    {
                        sdc = AbDebitCredit.Debit;
                    }

                    else if (VType == AbMenuMaster.Credit_Note)
                    {
                        if (oT.type == ABTenderType.Cash)
                        {
                            if (oT.credit_note_id.ToGuid() == Guid.Empty)
                            {
                                sdc = AbDebitCredit.Debit;
                            }
                            else
                            {
                                sdc = AbDebitCredit.Credit;
                            }
                        }
                        else
                        {
                            sdc = AbDebitCredit.Credit;
                        }

                    }
                    else if (VType == AbMenuMaster.Debit_Note)
                    {
                        sdc = AbDebitCredit.Credit;
                    }

                    #endregion

                    // The parameter order here must match the column order expected by the
                    // SaveTenderDetail query. The tender number is sized to 50, and the card name
                    // and approval code to 45 each.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTenderDetail, 
                        new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                     new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                     new QueryParamML(ParamTypeML.Guid, apiData.company_id), 
                     new QueryParamML(ParamTypeML.Guid, vid),
                     new QueryParamML(ParamTypeML.Int, (int)VType),
                     new QueryParamML(ParamTypeML.Guid, oT.tender.id), new QueryParamML(ParamTypeML.Decimal, oT.given), new QueryParamML(ParamTypeML.Decimal, oT.amount), new QueryParamML(ParamTypeML.Guid, oT.bank.id),
                     new QueryParamML(ParamTypeML.Date, oT.tender_date), new QueryParamML(ParamTypeML.Int, (int)oT.card_type), new QueryParamML(ParamTypeML.Guid, oT.credit_note_id),
                     new QueryParamML(ParamTypeML.String, oT.tender_no, 50),
                     new QueryParamML(ParamTypeML.String, oT.name_on_card, 45),
                     new QueryParamML(ParamTypeML.String, oT.approval_code, 45),
                     new QueryParamML(ParamTypeML.Decimal, oT.loyalty_point), new QueryParamML(ParamTypeML.Decimal, oT.loyalty_rate),
                     new QueryParamML(ParamTypeML.Guid, oT.advance_order.id), new QueryParamML(ParamTypeML.Guid, pos_party_id),
                     new QueryParamML(ParamTypeML.Int, (int)sdc)));
                }
            }

            return new ABServiceRetObject(APIReturnCode.Success);
        }

        /// <summary>
        /// Queues one log_transaction row for the voucher and returns true. In new mode it first
        /// looks for an existing log row with the same company, vtype and voucher number. If one is
        /// found it returns false and queues nothing, which is how a repeated voucher number is
        /// reported.
        /// </summary>
        internal static bool SaveTransactionStat(APIExtendedData apiData, AbTransactionStat TransactionStat, bool is_new_mode, List<SetDataInfo> lstSetData)
        {
            string error = "";
            // The voucher number goes into the SQL text through EscapeSqlLiteral, while company_id
            // and vtype are concatenated directly.
            if (is_new_mode && !AbValidateData.IsNotValidDataSet(GetMisc(apiData,
                "select id from log_transaction where company_id = '" + apiData.company_id + "' and vtype = " + TransactionStat.vtype + " and vno = '" + EscapeSqlLiteral(TransactionStat.voucher_number.vno) + "'",
                DatabaseType.Online, out error, true)))
            {
                return false;
            }

            string platform = "";

            ABClientType cType = apiData.GetClientType();

            if (cType == ABClientType.Desktop)
            {
                platform += "D";
            }
            else if (cType == ABClientType.Web)
            {
                platform += "W";
            }
            else
            {
                platform += "M";
            }

            if (ServerStatic.is_import)
            {
                platform += "I";
            }
            else
            {
                platform += "U";
            }
            
            // The edit flag is 0 for a new voucher and 1 for a change. The remark is cut to its
            // first 200 characters through LeftString.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLogTransaction, new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                 new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                 new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, TransactionStat.vid),
                new QueryParamML(ParamTypeML.String, TransactionStat.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, TransactionStat.voucher_number.num), new QueryParamML(ParamTypeML.String, TransactionStat.suffix),
                    new QueryParamML(ParamTypeML.String, TransactionStat.voucher_number.vno), new QueryParamML(ParamTypeML.Int, TransactionStat.vtype),
                    new QueryParamML(ParamTypeML.Int, (is_new_mode ? 0 : 1)), new QueryParamML(ParamTypeML.Date, TransactionStat.vdate),
                    new QueryParamML(ParamTypeML.Guid, TransactionStat.branch_id), new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                    new QueryParamML(ParamTypeML.Decimal, TransactionStat.amount), new QueryParamML(ParamTypeML.String, ABConvert.LeftString(TransactionStat.remark,200)),
                    new QueryParamML(ParamTypeML.Guid, TransactionStat.party_id), new QueryParamML(ParamTypeML.Guid, TransactionStat.gl_id),
                    new QueryParamML(ParamTypeML.Guid, TransactionStat.pos_party_id), new QueryParamML(ParamTypeML.Int, (int)TransactionStat.document_status),
                    new QueryParamML(ParamTypeML.Guid, TransactionStat.salesman_id), new QueryParamML(ParamTypeML.Guid, TransactionStat.employee_id),
                    new QueryParamML(ParamTypeML.String, platform),new QueryParamML(ParamTypeML.Guid, TransactionStat.category_id)
                    ));

            return true;
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the value can sit inside a quoted SQL
        /// literal; for example, O'Neil becomes O''Neil. A null value comes back as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Looks up the ledger that a party sits under and returns it as an id/value pair. When the
        /// query returns no data, the AbIIDValue is returned as constructed, without SetValue; only
        /// the first row is used otherwise.
        /// </summary>
        internal static AbIIDValue GetPartyGL(APIExtendedData apiData, ABServiceRetObject retObject, string party_id)
        {
            AbIIDValue select_lstVal = new AbIIDValue();
            string result = "";

            DataSet dsPartyGl = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFinPostingSupportingData_Invoice, out result,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, party_id));

            if (ABConvert.IsEmptyDataSet(dsPartyGl))
            {
                return select_lstVal;
            }

            select_lstVal.SetValue(dsPartyGl.Tables[0].Rows[0]["under_ledger_id"], dsPartyGl.Tables[0].Rows[0]["under_ledger_name"]);

            return select_lstVal;
        }

        /// <summary>
        /// Decides whether the user may save a voucher on voucher_date. The checks run in a fixed
        /// order: a missing date, the back-date limit, the post-date limit, the data lock date, and
        /// finally the approval rules. The first check that fails supplies the returned code and
        /// message.
        /// </summary>
        internal static ABServiceRetObject CheckForTransactionRights(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, DateTime voucher_date,
            string voucher_id, double net_invoice_value, string location_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            AbICompanyGeneralSetup abSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInformation companyBasicInfo = ServerStatic.GetCompanyBasicSetup(apiData);

            AbIUserPermission userPermission = ServerStatic.GetUserPermission(apiData);
            
            if (voucher_date == ABConvert.DBMinimumDate)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidDate, "Invalid Date");
            }

            // Both day limits are capped at the value returned by BackPostDaysRights. The cap is
            // written into the permission object obtained above, not into a local copy.
            if (userPermission.allow_backdays > ABConvertBusiness.BackPostDaysRights())
            {
                userPermission.allow_backdays = ABConvertBusiness.BackPostDaysRights();
            }

            if (userPermission.allow_postdays > ABConvertBusiness.BackPostDaysRights())
            {
                userPermission.allow_postdays = ABConvertBusiness.BackPostDaysRights();
            }

            // For India the server date is used, as the client's evening time creates problems;
            // elsewhere the client's date-time is used when it is supplied, kept within the span of world time zones.

            DateTime currDate = DateTime.Now;

            // The client time is used only when the company address is known, the country is not
            // IN, and the client sent a time. It is then clamped to between UtcNow minus 12 hours
            // and UtcNow plus 14 hours. A client clock far off in either direction is pulled to
            // the nearer bound.
            if (companyBasicInfo?.address != null && companyBasicInfo.address.country != AbCountryCodeEnum.IN.ToString() && apiData.client_date_time != ABConvert.DBMinimumDate)
            {
                currDate = apiData.client_date_time;
                DateTime utcNow = DateTime.UtcNow;
                if (currDate < utcNow.AddHours(-12))
                {
                    currDate = utcNow.AddHours(-12);
                }
                if (currDate > utcNow.AddHours(14))
                {
                    currDate = utcNow.AddHours(14);
                }
            }

            // if voucher_date less than allowed date if for back entry
            // voucher_date greater than allowed date if for forward entry

            if (voucher_date < new DateTime(currDate.Year, currDate.Month, currDate.Day, 0, 0, 0).AddDays(-1* userPermission.allow_backdays))
            {
                return new ABServiceRetObject(APIReturnCode.UnauthorisedAccessDateRange, "User Permission for Back date entry (More than " + userPermission.allow_backdays + " days) not allowed, Voucher Date: " + voucher_date.ToString("dd/MM/yyyy"));
            }

            // The latest allowed date is the ToDateTime_DayEnd value for the current date, moved
            // forward allow_postdays days. With 2 post days and a current date of 10 March, the
            // limit is that value on 12 March.
            if (voucher_date > ABConvert.ToDateTime_DayEnd(new DateTime(currDate.Year, currDate.Month, currDate.Day)).AddDays(userPermission.allow_postdays))
            {
                return new ABServiceRetObject(APIReturnCode.UnauthorisedAccessDateRange, "User Permission for Post date entry (More than " + userPermission.allow_postdays + " days) not allowed, Voucher Date: " + voucher_date.ToString("dd/MM/yyyy"));

            }

            // The lock date is stored as text. When it converts to DBMinimumDate, no lock applies.
            // Otherwise, any voucher dated on or before it is refused, so the lock date itself is
            // also closed.
            if (ABConvert.ToDateTimeFromString(abSetup.data_lock_upto) != ABConvert.DBMinimumDate)
            {

                if (voucher_date <= ABConvert.ToDateTimeFromString(abSetup.data_lock_upto))
                {
                    return new ABServiceRetObject(APIReturnCode.UnauthorisedAccessDateRange, "Transaction in Lock period");
                }
            }

            // Approval runs last, so the date errors above take precedence over an approval
            // refusal.
            retObject = FABDataService.ApprovalReadOnlyReason(apiData, VType, net_invoice_value, is_new_mode, voucher_id, location_id);
            if (retObject.ReturnCode != APIReturnCode.Success)
            {
                return retObject;
            }



            return new ABServiceRetObject(APIReturnCode.Success); ;
        }

        /// <summary>
        /// Blocks edits to a voucher that has already been approved by someone, when the current
        /// user is not one of its approvers. New vouchers, amounts that the configuration approves
        /// automatically, and types with no configuration all return Success without any query.
        /// </summary>
        internal static ABServiceRetObject ApprovalReadOnlyReason(APIExtendedData apiData, AbMenuMaster VType, double voucher_amount, bool is_new_mode, string voucher_id, string location_id)
        {
            ABDocumentApprovalConfiguration configuration = ServerStatic.GetVoucherConfiguration(apiData, VType);
        
            if (configuration != null)
            {
                if (!configuration.IsAutoApproved(voucher_amount) && !is_new_mode)
                {
                    // Gathers every user who may approve: the valid GUIDs at level 1 and level 2,
                    // plus the users from both advancement settings. Invalid entries are dropped,
                    // but duplicates are kept, which does not matter for the Contains test below.
                    List<string> lstApproversAllowed = new List<string>();

                    if (configuration.users_at_level_1 != null)
                    {
                        foreach (string id in configuration.users_at_level_1)
                        {
                            if (AbValidateData.IsValidGUID(id))
                            {
                                lstApproversAllowed.Add(id);
                            }
                        }
                    }
                    if (configuration.users_at_level_2 != null)
                    {
                        foreach (string id in configuration.users_at_level_2)
                        {
                            if (AbValidateData.IsValidGUID(id))
                            {
                                lstApproversAllowed.Add(id);
                            }
                        }
                    }

                    FABDataService.AddAdvanceUser(configuration.approval_advanacement_1, lstApproversAllowed, location_id);
                    FABDataService.AddAdvanceUser(configuration.approval_advanacement_2, lstApproversAllowed, location_id);

                    // The user id is compared as a string with ordinary list equality, so it has
                    // to match the stored text form exactly.
                    if (!lstApproversAllowed.Contains(apiData.user_id.ToString()))
                    {
                        string result = string.Empty;
                        DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetMaxAuthLevelOfApproved, out result,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, voucher_id));

                        // Only when the voucher has a recorded approval level above 0 is the edit
                        // refused. A voucher with no approval yet, or an empty result, can still
                        // be edited by anyone.
                        if (!ABConvert.IsEmptyDataSet(ds))
                        {
                            int max_auth_level = ABConvert.ToInt32(ds.Tables[0].Rows[0]["max_auth_level"]);

                            if (max_auth_level > 0)
                            {
                                return new ABServiceRetObject(APIReturnCode.UnauthorisedAccessDateRange, "Voucher is approved at level " + max_auth_level + " and user not in approver list");
                            }
                        }
                    }

                }
            }
            return new ABServiceRetObject(APIReturnCode.Success); ;

        }

        /// <summary>
        /// Adds the default approver of one advancement setting, and for location-wise settings the
        /// users assigned to the voucher's location. A null setting adds nothing.
        /// </summary>
        private static void AddAdvanceUser(ABApprovalAdvancement approval_advanacement, List<string> allowed_users, string location_id)
        {
            if (approval_advanacement == null)
            {
                return;
            }

            if (AbValidateData.IsValidGUID(approval_advanacement.default_approver.id))
            {
                allowed_users.Add(approval_advanacement.default_approver.id);
            }

            // Location users are added only when the setting is location-wise and location_id is a
            // valid GUID. The location id is matched by exact string equality.
            if (approval_advanacement.approval_type == AbApprovalType.Locationwise && AbValidateData.IsValidGUID(location_id))
            {
                if (approval_advanacement.locationwise_users != null)
                {
                    foreach (ABApprovalAdvancementLocationInfo loc_info in approval_advanacement.locationwise_users)
                    {
                        if (loc_info.location_id == location_id)
                        {
                            if (AbValidateData.IsValidGUID(loc_info.user.id))
                            {
                                allowed_users.Add(loc_info.user.id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills in missing serial numbers for serial-tracked items by appending rows to each
        /// item's multi_details. It does this only when serial numbers are required, generation is
        /// by barcode prefix, and the voucher is not a customer-side type as judged by
        /// IsCustomerCase.
        /// </summary>
        private static void AutoGenerateSerialNumber(APIExtendedData apiData, AbMenuMaster vtype, List<AbItemDetail> item_detail)
        {
            AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
            if (!inventory_setup.item_serialno_required)
            {
                return;
            }

            if (inventory_setup.serial_generation_based_on != ABSerialGenerationBasedOn.BarcodePrefix)
            {
                return;
            }

            if (ABConvertBusiness.IsCustomerCase(vtype))
            {
                return;
            }

            string item_ids = "";
            foreach (AbItemDetail new_detail in item_detail)
            {
                // Collects each serial-tracked item that still has fewer serial rows than its
                // quantity. The same item id is listed once, because of the substring check
                // against the list built so far.
                if (new_detail.item_info.serial_tracking == 1)
                {
                    int itm_qty_entered = 0;

                    if (new_detail.multi_details != null)
                    {
                        itm_qty_entered = new_detail.multi_details.Count;
                    }

                    if (new_detail.qty <= (itm_qty_entered))
                    {
                        continue;
                    }

                    if (!AbValidateData.IsValidGUID(new_detail.item.id) || item_ids.Contains(new_detail.item.id))
                    {
                        continue;
                    }

                    item_ids += "'" + new_detail.item.id + "',";
                }
            }

            if (item_ids == "")
            {
                return;
            }

            string error = "";

            // Reads each item's barcode prefix and the highest num already used for that prefix in
            // the enterprise. Query receives two forms of the same statement, which differ only in
            // how a null prefix is turned into an empty string.
            DataSet withBarcodePrefix = GetMisc(apiData, new Query(
                "select i.id, i.barcode_prefix,  (select max(num) from tr_multi_detail where enterprise_id = '" + apiData.enterprise_id + "' and prefix = ifnull(i.barcode_prefix, '')) as max_num " +
                " from mst_item i " +
                " where i.enterprise_id = '" + apiData.enterprise_id + "' and i.company_id = '" + apiData.company_id + "' and i.id in (" + item_ids.TrimEnd(',') + ") "
                , "select i.id, i.barcode_prefix,  (select max(num) from tr_multi_detail where enterprise_id = '" + apiData.enterprise_id + "' and prefix = (i.barcode_prefix & '') ) as max_num " +
                " from mst_item i " +
                " where i.enterprise_id = '" + apiData.enterprise_id + "' and i.company_id = '" + apiData.company_id + "' and i.id in (" + item_ids.TrimEnd(',') + ") "),
                DatabaseType.Online, out error, true);

            if (AbValidateData.IsNotValidDataSet(withBarcodePrefix))
            {
                return;
            }

            // Sets the next free number per prefix: the stored maximum plus one. The first row
            // seen for a prefix sets it. Items that share a prefix share one counter, so their
            // serials continue one after another instead of repeating.
            Dictionary<string, int> prefix_num = new Dictionary<string, int>();

            foreach (DataRow dr in withBarcodePrefix.Tables[0].Rows)
            {
                string prefix = ABConvert.ToString(dr["barcode_prefix"]);

                if (prefix_num.ContainsKey(prefix))
                {
                    continue;
                }

                int max_num = ABConvert.ToInt32(dr["max_num"]) + 1;

                prefix_num.Add(prefix, max_num);
            }
                       
            int mDigit = inventory_setup.serial_generation_digit;

            // The digit count sets the zero padding through the "D" format. A setting of 0 becomes
            // 1, which means no padding.
            if (mDigit == 0)
            {
                mDigit = 1;
            }

            // The second pass repeats the shortfall test from the first pass, so only items that
            // are still short get new rows. Items left out of the query, such as those without a
            // valid id, find no row in Select and get no serials, although their multi_details
            // list may still be created empty.
            foreach (AbItemDetail new_detail in item_detail)
            {
                if (new_detail.item_info.serial_tracking == 1)
                {
                    int itm_qty_entered = 0;

                    if (new_detail.multi_details != null)
                    {
                        itm_qty_entered = new_detail.multi_details.Count;
                    }

                    if (new_detail.qty <= (itm_qty_entered))
                    {
                        continue;
                    }


                    if(new_detail.multi_details==null)
                    {
                        new_detail.multi_details = new List<AbIMultiDetailRow>();
                    }
                    DataRow[] Select_ForDefault = withBarcodePrefix.Tables[0].Select("id = '" + new_detail.item.id.ToString() + "'");
                    if (Select_ForDefault != null && Select_ForDefault.Length > 0)
                    {
                        string barcode_prefix = ABConvert.ToString(Select_ForDefault[0]["barcode_prefix"]);
                        
                        // Adds one row for each missing unit. For example, with qty 5, two rows
                        // already entered, prefix "AB", next number 42 and 4 digits, it adds
                        // AB0042, AB0043 and AB0044, and the counter ends at 45.
                        for (int i = 1; i <= new_detail.qty - itm_qty_entered; i++)
                        {
                            AbIMultiDetailRow addRow = new AbIMultiDetailRow
                            {
                                item_id = new_detail.item.id,
                                sub_item_id = new_detail.sub_item.id,
                                imei1 = barcode_prefix + prefix_num[barcode_prefix].ToString("D" + mDigit),
                                imei2 = "",
                                imei3 = "",
                                qty = 1,
                                pack_qty = 0,
                                grand_pack_qty = 0,
                                MRP = 0,
                                sales_price = 0,
                                prefix = barcode_prefix,
                                num = prefix_num[barcode_prefix]
                            };

                            new_detail.multi_details.Add(addRow);

                            prefix_num[barcode_prefix]++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports any serial value that appears more than once within this voucher. It runs only
        /// when both serial balance checking and the duplicate-inward check are switched on in the
        /// inventory setup.
        /// </summary>
        private static ABServiceRetObject CheckDuplicateSerialNoInCurrentVoucher(APIExtendedData apiData, List<AbItemDetail> item_detail)
        {
            AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);

            if (!inventory_setup.check_serial_balance)
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }


            if (!inventory_setup.check_duplicate_serial_inward)
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }

            List<string> serails = new List<string>();
            List<string> duplicates = new List<string>();
            string all_serial_nos = string.Empty;

            // imei1, imei2 and imei3 of every row across all items go into one pool. A value used
            // as imei1 on one row and as imei2 on another therefore counts as a duplicate, and
            // blank values are ignored.
            foreach (AbItemDetail new_detail in item_detail)
            {
                #region Serials
                if (new_detail.multi_details != null && new_detail.multi_details.Count > 0)
                {
                    foreach (AbIMultiDetailRow oMulti in new_detail.multi_details)
                    {
                        string serial = oMulti.imei1;
                        if (!String.IsNullOrWhiteSpace(serial))
                        {
                            if (serails.Contains(serial))
                            {
                                if (!duplicates.Contains(serial))
                                    duplicates.Add(serial);
                            }
                            else
                            {
                                serails.Add(serial);
                            }

                            all_serial_nos += "'" + serial + "',";
                        }

                        serial = oMulti.imei2;
                        if (!String.IsNullOrWhiteSpace(serial))
                        {
                            if (serails.Contains(serial))
                            {
                                if (!duplicates.Contains(serial))
                                    duplicates.Add(serial);
                            }
                            else
                            {
                                serails.Add(serial);
                            }
                        }

                        serial = oMulti.imei3;
                        if (!String.IsNullOrWhiteSpace(serial))
                        {
                            if (serails.Contains(serial))
                            {
                                if (!duplicates.Contains(serial))
                                    duplicates.Add(serial);
                            }
                            else
                            {
                                serails.Add(serial);
                            }
                        }
                    }
                }
                #endregion
            }

            // Each duplicate is named once, followed by a comma. With serials A, B, A the message
            // reads "Duplicate Serial No.: A,".
            if (duplicates.Count > 0)
            {
                string duplicate_serial = string.Empty;
                foreach (string ssdd in duplicates)
                {
                    duplicate_serial += ssdd + ",";
                }

                return new ABServiceRetObject(APIReturnCode.Error, "Duplicate Serial No.: " + duplicate_serial); 
            }

            return new ABServiceRetObject(APIReturnCode.Success); ;
        }

        /// <summary>
        /// Checks each line rate against the minimum rate for the party's price category on vdate.
        /// No items, no valid item ids, an invalid party or an unknown party all end in Success
        /// without any rate check.
        /// </summary>
        private static ABServiceRetObject MinimumRateValidation(APIExtendedData apiData, string party_id, string vdate, List<AbItemDetail> item_detail)
        {
            if (item_detail == null || item_detail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }

            string error = "";
            string item_ids = "";

            foreach (AbItemDetail tempItemDetail in item_detail)
            {
                if (AbValidateData.IsValidGUID(tempItemDetail.item.id) && !item_ids.Contains(tempItemDetail.item.id))
                {
                    item_ids += "'" + tempItemDetail.item.id + "',";
                }
            }

            if (String.IsNullOrWhiteSpace(item_ids) || !AbValidateData.IsValidGUID(party_id))
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }

            // Removes the trailing comma from the quoted id list. The list is then passed as
            // ReplaceInQuery, so it goes into the query text as it is, rather than as a bound
            // value.
            item_ids = item_ids.Remove(item_ids.Length - 1);

            DataSet ds = GetMisc(apiData, "select price_category_id from mst_party where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + party_id + "'",
                DatabaseType.Online, out error, true);

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }

            string price_category_id = ABConvert.ToString(ds.Tables[0].Rows[0]["price_category_id"]);

            ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemMinRate, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.ReplaceInQuery, item_ids), new QueryParamML(ParamTypeML.Guid, price_category_id),
                    new QueryParamML(ParamTypeML.Date, vdate));

            string min_rate_error = "";
            foreach (AbItemDetail tempItemDetail in item_detail)
            {
                DataRow[] select_ForDefault = ds.Tables[0].Select("item_id = '" + tempItemDetail.item.id + "'");
                if (select_ForDefault != null && select_ForDefault.Length > 0)
                {
                    double min_rate = ABConvert.ToDouble(select_ForDefault[0]["min_rate"]);

                    // A minimum of zero or less means no minimum is set for the item, so it is not
                    // checked.
                    if (min_rate <= 0)
                    {
                        continue;
                    }

                    // Each item below its minimum adds one line to the message. For example, a
                    // rate of 95 against a minimum of 100 adds "<name> violate Minimum Rate (100)
                    // validation". All failing items are reported together in one error.
                    if (tempItemDetail.rate < min_rate)
                    {
                        min_rate_error += tempItemDetail.item.name + " violate Minimum Rate (" + min_rate + ") validation " + Environment.NewLine;
                    }
                }

            }

            if (min_rate_error == "")
            {
                return new ABServiceRetObject(APIReturnCode.Success); ;
            }


            return new ABServiceRetObject(APIReturnCode.Error, min_rate_error); 
        }

    }
}
