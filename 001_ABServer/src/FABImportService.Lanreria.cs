/*
 * Imports rows from a LANRERIA JSON payload into the system's item, ledger and party masters,
 * journal vouchers and opening stock. ImportFromLANRERIA turns the JSON into a DataTable and, for
 * transaction voucher master types, loads a table that maps old LANRERIA ids to new ids. It then
 * branches on the master type: masters go to per-type helpers, while journal vouchers and opening
 * stock are built inline from that mapping. Every path adds failed rows to one shared DataTable
 * and counts successes through a shared integer, and both end up in a single summary result.
 * GetDefaultMaster keeps per-company default master ids in a static cache, which each import run
 * clears before any work.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace ABServer
{
    #region Import
    internal static partial class FABImportService
    {
        /// <summary>
        /// Static cache of default master ids, keyed by company id and then by master type.
        /// ImportFromLANRERIA sets it to null, and GetDefaultMaster fills it on its first call
        /// after that.
        /// </summary>
        static Dictionary<string, Dictionary<AbMenuMaster, string>> dicDefaultMaster = null;

        /// <summary>
        /// Imports json_data for one master type and returns SUCCESS with a summary text and the
        /// failed rows as JSON. Rows that fail do not change the return code. It returns early with
        /// an error when the extended API data or the id mapping cannot be obtained, and with
        /// SUCCESS and an empty message when the payload has no rows.
        /// </summary>
        internal static ABServiceRetObject ImportFromLANRERIA(AbMenuMaster master_type, AbMenuMaster import_type, string json_data)
        {
            // This default error object is what the caller gets when no extended API data can be
            // read from it.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.UNKNOWN_ERROR, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
            if (apiData == null)
                return retObj;

            // The import flag is set before any master or voucher is built, so the save calls
            // below run with it already set.
            ServerStatic.is_import = true;
            AbICompanyGeneralSetup genSetupObj = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inventSetupObj = ServerStatic.GetCompanyInventorySetup(apiData);
            // Clearing the cache makes GetDefaultMaster query the database again during this run
            // instead of using ids left from an earlier import.
            dicDefaultMaster = null;
            DataTable dtFailed = new DataTable();
            string id_col = string.Empty;
            // id_col names the column in the old-versus-new table that holds old ids. It is set
            // only for the LANRERIA import type.
            if (import_type == AbMenuMaster.IMPORT_LANRERIA)
            {
                id_col = "lanreria_mdb_id";
            }
            int success_count = 0;

            // Used only as the row number of the single failure entry the opening stock branch can
            // add.
            int miscErrorI = 1;
            // A null or empty table ends the import with SUCCESS and an empty message, and nothing
            // is saved.
            DataTable dtSource = ABConvert.JsonToDataTable(json_data);
            if (dtSource == null || dtSource.Rows.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
            DataSet dsOldNewID = null;
            // The old-versus-new id table is loaded only when the master type is a transaction
            // voucher. The journal and opening stock branches read it, and a failed query or empty
            // result ends the import with an error.
            if (ABConvertBusiness.ToWorkFlowType(master_type.GetHashCode()) == AbMenuWorkFlowType.TRANSACTION_VOUCHER)
            {
                string err = string.Empty;
                // GetData reports query errors through err. The error check comes before the empty
                // check, so a failed query gives its own message.
                dsOldNewID = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetOldVsNewID, out err,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));

                if (!string.IsNullOrWhiteSpace(err))
                    return new ABServiceRetObject(APIReturnCode.UNKNOWN_ERROR, "Error in query GetOldVsNewID");
                if (ABConvert.IsEmptyDataSet(dsOldNewID))
                    return new ABServiceRetObject(APIReturnCode.UNKNOWN_ERROR, "GetOldVsNewID Data not found");
            }
            // A master type with no case here saves nothing, so the result only reads "<type>
            // Import Result: " with an empty failure table.
            switch (master_type)
            {
                case AbMenuMaster.ITEM_MASTER_IMPORT_LANRERIA:

                    // Each helper adds its failures to dtFailed and raises success_count through
                    // the ref parameter.
                    Import_ItemMaster_FromLANRERIA(apiData, master_type, import_type, dtSource, dtFailed, ref success_count);
                    break;
                case AbMenuMaster.LEDGER_MASTER_IMPORT_LANRERIA:

                    Import_LedgerMaster_FromLANRERIA(apiData, master_type, import_type, dtSource, dtFailed, ref success_count);
                    break;
                case AbMenuMaster.PARTY_MASTER_MDB:
                // Both party master types go to the same helper.
                case AbMenuMaster.PARTY_MASTER_IMPORT_LANRERIA:

                    Import_PartyMaster_FromLANRERIA(apiData, master_type, import_type, dtSource, dtFailed, ref success_count);
                    break;
                case AbMenuMaster.JOURNAL_VOUCHER:
                    // Source rows are grouped into vouchers by TransactionID and VoucherType. For
                    // example, three rows with TransactionID 15 and VoucherType 2 become one
                    // voucher under key "15|2" that holds their ledger lines.
                    Dictionary<string, AbIJournalVoucher> dicJV = new Dictionary<string, AbIJournalVoucher>();
                    // The journal category and location are looked up once, with an empty name,
                    // and reused for every voucher.
                    string journalMasterListType = GetID(apiData, AbMasterListType.JOURNAL_JOURNAL, "", "", true, "", null, 0, "", "");
                    string defaultLocation = GetID(apiData, AbMasterListType.JOURNAL_LOCATION, "", "", true, "", null, 0, "", "");
                    foreach (DataRow dr in dtSource.Rows)
                    {
                        string key = ABConvert.ToString(dr["TransactionID"]) + "|" + ABConvert.ToString(dr["VoucherType"]);
                        // Only the first row of a group sets the voucher header. Prefix, Suffix
                        // and VoucherDate on later rows of the same key are ignored.
                        if (!dicJV.ContainsKey(key))
                        {
                            AbIJournalVoucher jvoucher = new AbIJournalVoucher();
                            jvoucher.common_property.TransactionStatMode = (int)AbTransactionStatMode.A;
                            jvoucher.id = Guid.NewGuid().ToString();
                            jvoucher.location.id = defaultLocation;
                            jvoucher.category.id = journalMasterListType;
                            // The narration keeps the old voucher number and TransactionID, so a
                            // saved voucher can be traced back to its source rows.
                            jvoucher.narration = " Old Voucher No: " + ABConvert.ToString(dr["Prefix"]) + "/" + ABConvert.ToString(dr["VoucherNo"]) + "/" + ABConvert.ToString(dr["Suffix"]) +
                                " Old TransactionID: " + ABConvert.ToString(dr["TransactionID"]);
                            jvoucher.voucher_number.prefix = ABConvert.ToString(dr["Prefix"]);
                            jvoucher.voucher_number.suffix = ABConvert.ToString(dr["Suffix"]);
                            jvoucher.vdate = ABConvert.ToDateTimeString(dr["VoucherDate"]);
                            jvoucher.attachments = null;
                            dicJV.Add(key, jvoucher);
                        }

                        // Every source row adds one main ledger line to its voucher.
                        AbLedgerDetail led = new AbLedgerDetail();
                        led.id = Guid.NewGuid().ToString();
                        led.currency_code = genSetupObj.base_currency_code;
                        // With a conversion rate of 1, the foreign and local amounts are both the
                        // raw Amount.
                        led.conversion_rate = 1;
                        led.amount_fc = ABConvert.ToDouble(dr["Amount"]);
                        led.amount_lc = ABConvert.ToDouble(dr["Amount"]);
                        led.attribute_list[0].id = "";
                        led.attribute_list[1].id = "";
                        led.attribute_list[2].id = "";
                        led.attribute_list[3].id = "";
                        led.attribute_list[4].id = "";
                        led.bank_date = "";
                        led.tender_no = ABConvert.ToString(dr["ChequeNo"]);
                        led.bank_ref.id = "";
                        led.benificiery = "";
                        // A DebitCredit of 1 gives CREDIT. Any other value, including a missing
                        // one that converts to 0, gives DEBIT.
                        led.debit_credit = ABConvert.ToInt32(dr["DebitCredit"]) == 1 ? AbDebitCredit.CREDIT : AbDebitCredit.DEBIT;
                        DataRow[] dr2 = null;
                        // The two literal ledger names map to the company's default debtors and
                        // creditors ledgers. Any other value is treated as an old ledger id and
                        // looked up in the mapping table.
                        if (ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsReceivable")
                        {
                            led.ledger.id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_SALES_DEBTORS).id;
                        }
                        else if (ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsPayable")
                        {
                            led.ledger.id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS).id;
                        }
                        else
                        {
                            // Only mapping rows saved by the ledger master import match. If none
                            // match, the ledger id keeps whatever the new AbLedgerDetail holds.
                            dr2 = dsOldNewID.Tables[0].Select(id_col + " = '" + ABConvert.ToString(dr["AccountsLedgerID"]) + "' And master_type = " + AbMenuMaster.LEDGER_MASTER_IMPORT_LANRERIA.GetHashCode());
                            if (dr2 != null && dr2.Length > 0)
                            {
                                led.ledger.id = ABConvert.ToString(dr2[0]["id"]);
                            }
                        }
                        // Only lines on the default receivable or payable ledger get a party.
                        // AccountsCVID is matched against mapping rows from either party master
                        // type, and the first match wins.
                        if (ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsReceivable" || ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsPayable")
                        {
                            dr2 = dsOldNewID.Tables[0].Select(id_col + " = '" + ABConvert.ToString(dr["AccountsCVID"]) + "' And (master_type = " + ((int)AbMenuMaster.PARTY_MASTER_MDB).ToString()
                                + " OR master_type = " + ((int)AbMenuMaster.PARTY_MASTER_IMPORT_LANRERIA).ToString() + ")");
                            if (dr2 != null && dr2.Length > 0)
                            {
                                led.party.id = ABConvert.ToString(dr2[0]["id"]);
                            }
                        }
                        led.remark = ABConvert.ToString(dr["Narration"]);
                        dicJV[key].ledger_detail.Add(led);

                        // A nonzero CashBankID adds a contra line for the same amount on the other
                        // side. With DebitCredit 1 the main line is CREDIT and the contra line
                        // DEBIT; with 0 it is the reverse.
                        if (ABConvert.ToInt32(dr["CashBankID"]) != 0)
                        {
                            led = new AbLedgerDetail();
                            led.id = Guid.NewGuid().ToString();
                            led.amount_fc = ABConvert.ToDouble(dr["Amount"]);
                            led.amount_lc = ABConvert.ToDouble(dr["Amount"]);
                            led.attribute_list[0].id = "";
                            led.attribute_list[1].id = "";
                            led.attribute_list[2].id = "";
                            led.attribute_list[3].id = "";
                            led.attribute_list[4].id = "";
                            led.bank_date = "";
                            led.tender_no = ABConvert.ToString(dr["ChequeNo"]);
                            led.bank_ref.id = "";
                            led.benificiery = "";
                            led.debit_credit = ABConvert.ToInt32(dr["DebitCredit"]) == 0 ? AbDebitCredit.CREDIT : AbDebitCredit.DEBIT;
                            dr2 = null;
                            // The contra ledger is chosen by the same name checks on
                            // AccountsLedgerID. Only in the else branch is CashBankID looked up as
                            // an old ledger id.
                            if (ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsReceivable")
                            {
                                led.ledger.id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_SALES_DEBTORS).id;
                            }
                            else if (ABConvert.ToString(dr["AccountsLedgerID"]) == "DefaultAccountsPayable")
                            {
                                led.ledger.id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS).id;
                            }
                            else
                            {
                                dr2 = dsOldNewID.Tables[0].Select(id_col + " = '" + ABConvert.ToString(dr["CashBankID"]) + "' And master_type = " + AbMenuMaster.LEDGER_MASTER_IMPORT_LANRERIA.GetHashCode());
                                if (dr2 != null && dr2.Length > 0)
                                {
                                    led.ledger.id = ABConvert.ToString(dr2[0]["id"]);
                                }
                            }

                            // The contra line never carries a party, even when the main line does.
                            led.party.id = "";
                            led.remark = ABConvert.ToString(dr["Narration"]);
                            dicJV[key].ledger_detail.Add(led);
                        }
                    }
                    // Each voucher is saved on its own, so success_count counts vouchers, not
                    // source rows. A failure is recorded with row number 0 and the group key as
                    // its name.
                    foreach (var keyx in dicJV.Keys)
                    {
                        retObj = FABDataService.SaveUpdate_JournalVoucher(apiData, master_type, true, dicJV[keyx]);
                        if (retObj == null || retObj.ReturnCode != APIReturnCode.SUCCESS)
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, keyx, retObj == null ? "" : retObj.Message);
                        }
                        else
                            success_count += 1;
                    }
                    break;
                case AbMenuMaster.TRANSACTION_STOCK_OPENING:
                    # region OpeningStock


                    // All rows go into one opening stock document at the company's default
                    // location and warehouse, and it is saved once.
                    AbIOpeningStock openingObj = new AbIOpeningStock();

                    openingObj.location_id = genSetupObj.company_default_location_id;
                    openingObj.warehouse_id = genSetupObj.company_default_warehouse_id;
                    openingObj.multi_details = null;
                    // All three dictionaries are keyed by the new item id, so rows for the same
                    // item add into one item detail.
                    Dictionary<string, AbIOpeningItemDetail> dicItem = new Dictionary<string, AbIOpeningItemDetail>();
                    Dictionary<string, double> dicTotalPurchase = new Dictionary<string, double>();
                    Dictionary<string, double> dicConvStockVsPack = new Dictionary<string, double>();

                    foreach (DataRow dr in dtSource.Rows)
                    {
                        // SQty is rounded to two decimals. Rows with a zero or negative quantity
                        // are skipped whole and add no batch.
                        double itemQty = Math.Round(ABConvert.ToDouble(dr["SQty"]), 2);
                        if (itemQty <= 0)
                            continue;
                        string id = string.Empty;
                        // The old ItemID is mapped through rows saved by the item master import.
                        // An item with no mapping leaves id empty, and IsValidGUID then skips the
                        // row.
                        DataRow[] dr2 = dsOldNewID.Tables[0].Select(id_col + " = '" + ABConvert.ToString(dr["ItemID"]) + "' And master_type = " + AbMenuMaster.ITEM_MASTER_IMPORT_LANRERIA.GetHashCode());
                        if (dr2 != null && dr2.Length > 0)
                        {
                            id = ABConvert.ToString(dr2[0]["id"]);
                        }
                        if (!AbValidateData.IsValidGUID(id))
                            continue;
                        // The first row of an item sets its stock unit from ItemStockUnits. Later
                        // rows for the same item only add quantities.
                        if (!dicItem.ContainsKey(id))
                        {
                            AbIOpeningItemDetail openItemDet = new AbIOpeningItemDetail();
                            openItemDet.item_id = id;
                            openItemDet.unit_id = GetID(apiData, AbMasterListType.ITEM_UNIT_LIST, ABConvert.ToString(dr["ItemStockUnits"]), "", true, "", null, 0, "", "");
                            openItemDet.rate = 0;

                            dicItem.Add(id, openItemDet);
                            dicTotalPurchase.Add(id, 0);
                            if (ABConvert.ToDouble(dr["ItemConversionFactorStockVsPack"]) == 0)
                            {
                                dicConvStockVsPack.Add(id, 1);
                            }
                            else
                                dicConvStockVsPack.Add(id, Math.Round(1 / ABConvert.ToDouble(dr["ItemConversionFactorStockVsPack"]),0));
                        }

                        // Quantities and purchase value build up across rows. Purchase value is
                        // PQty × MediSRate × 0.75, so PQty 4 at MediSRate 50 adds 150.
                        dicItem[id].qty += itemQty;
                        dicItem[id].pack_qty += ABConvert.ToDouble(dr["PQty"]);
                        dicTotalPurchase[id] += ABConvert.ToDouble(dr["PQty"]) * ABConvert.ToDouble(dr["MediSRate"]) * 0.75;
                        // Every kept row becomes its own batch, whose number is taken from
                        // Description.
                        AbBatchInfo openBatch = new AbBatchInfo();
                        openBatch.item_id = id;
                        openBatch.sub_item_id = "";
                        openBatch.batch_no = ABConvert.ToString(dr["Description"]);
                        openBatch.batch_qty = itemQty;
                        openBatch.batch_pack_qty = ABConvert.ToDouble(dr["PQty"]);

                        string s1 = ABConvert.ToString(dr["ExpDate"]);
                        if (!string.IsNullOrWhiteSpace(s1))
                        {
                            // ExpDate is read as month/two-digit year, and only the first two
                            // parts are used. A value with no slash sets no expiry date.
                            string[] sarr = s1.Split("/".ToCharArray());
                            if (sarr.Length > 1)
                            {
                                // Day 28 plus 5 days always falls in the next month, and
                                // subtracting that day number gives the last day of the wanted
                                // month. For "02/25": 28 Feb 2025 + 5 = 5 Mar, minus 5 days = 28
                                // Feb 2025. For "01/25": 2 Feb minus 2 days = 31 Jan. A month
                                // outside 1 to 12 makes the DateTime constructor throw.
                                DateTime xdt = new DateTime(2000 + ABConvert.ToInt32(sarr[1]), ABConvert.ToInt32(sarr[0]), 28).AddDays(5);
                                //Last day of the month
                                xdt = xdt.AddDays(-1 * xdt.Day);
                                openBatch.expiry_date = ABConvert.ToDateTimeString(xdt);
                            }
                        }
                        // MfgDate is parsed the same way, so the manufacturing date is also the
                        // last day of its month.
                        s1 = ABConvert.ToString(dr["MfgDate"]);
                        if (!string.IsNullOrWhiteSpace(s1))
                        {
                            string[] sarr = s1.Split("/".ToCharArray());
                            if (sarr.Length > 1)
                            {
                                DateTime xdt = new DateTime(2000 + ABConvert.ToInt32(sarr[1]), ABConvert.ToInt32(sarr[0]), 28).AddDays(5);
                                //Last day of the month
                                xdt = xdt.AddDays(-1 * xdt.Day);
                                openBatch.manufacturing_date = ABConvert.ToDateTimeString(xdt);
                            }
                        }
                        // Sale rate and MRP both take MediSRate unchanged.
                        openBatch.sale_rate = ABConvert.ToDouble(dr["MediSRate"]);
                        openBatch.mrp = ABConvert.ToDouble(dr["MediSRate"]);

                        openingObj.batch_details.Add(openBatch);
                    }

                    foreach (string key in dicItem.Keys)
                    {
                        // The item rate is total purchase value divided by total pack quantity,
                        // for example 150 / 4 = 37.5. Because these are doubles, a total pack
                        // quantity of 0 gives Infinity or NaN instead of an exception.
                        dicItem[key].rate = dicTotalPurchase[key] / dicItem[key].pack_qty;
                        dicItem[key].amount = dicTotalPurchase[key];
                        openingObj.item_detail.Add(dicItem[key]);

                    }


                    // The whole document is saved in one call. A failure adds one entry with row
                    // number 1 and the name "Unknown Error".
                    retObj = FABDataService.SaveOpeningStock(openingObj, apiData);
                    if (retObj == null || retObj.ReturnCode != APIReturnCode.SUCCESS)
                    {
                        AbGeneralFunction.AddInFail(dtFailed, miscErrorI, "Unknown Error", retObj == null ? "" : retObj.Message);
                    }
                    success_count += 1;
                    #endregion
                    break;
            }
            // The summary reads, for example, "JOURNAL_VOUCHER Import Result: Success 3 Failed 1".
            // Either part is left out when its count is zero.
            string res = master_type.ToString() + " Import Result: ";
            if (success_count > 0)
                res += "Success " + success_count.ToString();
            if (dtFailed != null && dtFailed.Rows.Count > 0)
                res += " Failed " + dtFailed.Rows.Count.ToString();

            // The return code is SUCCESS whenever this point is reached, and failures are reported
            // only in JsonDataTable.
            retObj = new ABServiceRetObject(APIReturnCode.SUCCESS, res);
            retObj.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
            return retObj;
        }
        #region Item
        /// <summary>
        /// Parses a pipe-separated list of serial records. Each record's comma-separated fields
        /// fill imei1, imei2, imei3, qty, pack_qty, grand_pack_qty, MRP and sales_price in that
        /// order. For example "A1,B1|A2" gives two rows with qty 1: the first with imei1 A1 and
        /// imei2 B1, the second with imei1 A2.
        /// </summary>
        internal static List<AbIMultiDetailRow> SetMultiDetail(string item_id, string sub_item_id, string serial_detail)
        {
            // Null, empty or whitespace input returns an empty list, not null.
            if (string.IsNullOrWhiteSpace(serial_detail))
                return new List<AbIMultiDetailRow>();
            List<AbIMultiDetailRow> mlist = new List<AbIMultiDetailRow>();
            // Empty segments are kept, so a trailing "|" adds a row whose imei1 is an empty
            // string.
            string[] sarr = serial_detail.Split("|".ToCharArray());
            foreach (string s in sarr)
            {
                AbIMultiDetailRow mrow = new AbIMultiDetailRow();
                string[] serial_string = s.Split(",".ToCharArray());

                mrow.item_id = item_id;
                mrow.sub_item_id = sub_item_id;
                // These defaults stand when a record has fewer than four or five fields.
                mrow.qty = 1;
                mrow.pack_qty = 0;
                // Split always returns at least one element, so this branch runs for every record.
                if (serial_string.Length >= 1)
                {
                    mrow.imei1 = serial_string[0];
                }
                if (serial_string.Length >= 2)
                {
                    mrow.imei2 = serial_string[1];
                }
                if (serial_string.Length >= 3)
                {
                    mrow.imei3 = serial_string[2];
                }
                if (serial_string.Length >= 4)
                {
                    mrow.qty = ABConvert.ToDouble(serial_string[3]);
                }
                if (serial_string.Length >= 5)
                {
                    mrow.pack_qty = ABConvert.ToDouble(serial_string[4]);
                }
                if (serial_string.Length >= 6)
                {
                    mrow.grand_pack_qty = ABConvert.ToDouble(serial_string[5]);
                }
                if (serial_string.Length >= 7)
                {
                    mrow.MRP = ABConvert.ToDouble(serial_string[6]);
                }
                if (serial_string.Length >= 8)
                {
                    mrow.sales_price = ABConvert.ToDouble(serial_string[7]);
                }
                mlist.Add(mrow);
            }
            return mlist;
        }

        /// <summary>
        /// Gives the default master id for the current company and master type, or an empty string.
        /// On the first call after the cache is cleared, it loads every default master of the
        /// enterprise and company in one query.
        /// </summary>
        private static string GetDefaultMaster(APIExtendedData apiData, ABServiceRetObject retObject, AbMenuMaster master_type)
        {
            if (dicDefaultMaster == null)
            {
                string err = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetDefaultMasterAll, out err,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
                // On a query error the cache stays null, so the next call runs the query again.
                if (!string.IsNullOrWhiteSpace(err))
                    return string.Empty;
                // The cache is created before the empty check. An empty result therefore still
                // counts as loaded, and later calls return empty without querying.
                dicDefaultMaster = new Dictionary<string, Dictionary<AbMenuMaster, string>>();
                if (ABConvert.IsEmptyDataSet(ds))
                    return string.Empty;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbMenuMaster conv_master_type = (AbMenuMaster)ABConvert.ToInt32(dr["master_type"]);
                    if (!dicDefaultMaster.ContainsKey(apiData.company_id))
                    {
                        dicDefaultMaster.Add(apiData.company_id, new Dictionary<AbMenuMaster, string>());
                    }
                    // When several rows share a master type, the first row's id is kept.
                    if (!dicDefaultMaster[apiData.company_id].ContainsKey(conv_master_type))
                    {
                        dicDefaultMaster[apiData.company_id].Add(conv_master_type, ABConvert.ToString(dr["id"]));
                    }
                }
            }
            // A company missing from a cache loaded earlier gets an empty entry, so later lookups
            // for it return empty without a query.
            if (!dicDefaultMaster.ContainsKey(apiData.company_id))
            {
                dicDefaultMaster.Add(apiData.company_id, new Dictionary<AbMenuMaster, string>());
            }
            if (!dicDefaultMaster[apiData.company_id].ContainsKey(master_type))
            {
                return string.Empty;
            }
            return dicDefaultMaster[apiData.company_id][master_type];
        }

        /// <summary>
        /// Builds and saves one item master per source row. Each save is separate, so a failed row
        /// does not stop the rows after it.
        /// </summary>
        private static void Import_ItemMaster_FromLANRERIA(APIExtendedData apiData, AbMenuMaster master_type, AbMenuMaster import_type, DataTable dt, DataTable dtFailed, ref int success_count)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.UNKNOWN_ERROR, "Error");
            var inventConfig = ServerStatic.GetCompanyInventorySetup(apiData);
            int j = 0;
            foreach (DataRow dr in dt.Rows)
            {
                AbIItemMaster itemObj = new AbIItemMaster();
                // Defaults are applied first, and the fields set below then replace them.
                itemObj.SetDefaultValuesAndCleanData();
                itemObj.is_import_mode = true;
                itemObj.id = System.Guid.NewGuid().ToString();
                itemObj.name = ABConvert.ToString(dr["ItemDescription"]);
                CreateFLNames(itemObj.fl_names, ABConvert.ToString(dr["ItemDescription"]));
                itemObj.item_group_id = GetID(apiData, AbMasterListType.ITEM_ITEM_GROUP_LIST, ABConvert.ToString(dr["SubGroupName"]), "", true, "", null, 0, "", "");
                // The old ItemID goes into lanreria_mdb_id, the column the opening stock branch
                // matches on, but only for the LANRERIA import type.
                if (import_type == AbMenuMaster.IMPORT_LANRERIA)
                {
                    itemObj.lanreria_mdb_id = ABConvert.ToString(dr["ItemID"]);
                }
                // The source item code is kept only when item codes are entered manually.
                // Otherwise code_config is left as the defaults set it.
                if (inventConfig.ItemCodingConfiguration == ABItemCodingConfiguration.MANUAL)
                {
                    itemObj.code_config.code = ABConvert.ToString(dr["ItemCode"]);
                }
                itemObj.inactive = false;
                itemObj.bundles = new List<ABBundle>();
                itemObj.udf_list[0] = string.Empty;
                itemObj.udf_list[1] = string.Empty;
                itemObj.udf_list[2] = string.Empty;
                itemObj.udf_list[3] = string.Empty;
                itemObj.udf_list[4] = string.Empty;
                itemObj.sub_item_applicable = false;
                // The GST and the VAT tax list are both looked up by the same GSTClassification
                // text.
                itemObj.gst_classification_id = GetID(apiData, AbMasterListType.ITEM_GST_CLASSIFICATION, ABConvert.ToString(dr["GSTClassification"]), "", true, "", null, 0, "", "");
                itemObj.vat_tax_id = GetID(apiData, AbMasterListType.ITEM_TAX_CLASSIFICATION, ABConvert.ToString(dr["GSTClassification"]), "", true, "", null, 0, "", "");
                itemObj.inventory_gl_id = "";
                itemObj.item_category_id = GetID(apiData, AbMasterListType.ITEM_ITEM_CATEGORY_LIST, ABConvert.ToString(dr["TarrifHeading"]), "", true, "", null, 0, "", "");
                itemObj.item_image = null;
                itemObj.item_mode = 0;
                itemObj.minimum_level = 0;
                itemObj.maximum_level = 0;
                itemObj.metal_purity = 0;
                itemObj.predefined = false;
                itemObj.procurement = ABItemProcurementType.PROCURED;
                itemObj.purchase_description = ABConvert.ToString(dr["ItemDescription"]);
                itemObj.purchase_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_PURCHASE_DEFAULT).id;
                itemObj.purchase_misc_1 = 0;
                itemObj.purchase_misc_2 = 0;
                itemObj.purchase_misc_3 = 0;
                itemObj.purchase_rate = 0;
                itemObj.sales_description = ABConvert.ToString(dr["ItemDescription"]);
                itemObj.sales_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DEFAULT_SALES_DEFAULT).id;
                itemObj.sales_misc_1 = 0;
                itemObj.sales_misc_2 = 0;
                itemObj.sales_misc_3 = 0;
                itemObj.sales_rate = 0;
                itemObj.markup_percentage = 0;
                itemObj.mrp = 0;

                // PackApplicable is cast straight to ABUnitOption. A pack unit is looked up only
                // when the option is not NONE.
                itemObj.unit_option = (ABUnitOption)ABConvert.ToInt32(dr["PackApplicable"]);
                if (itemObj.unit_option != ABUnitOption.NONE)
                {
                    itemObj.pack_unit_id = GetID(apiData, AbMasterListType.ITEM_UNIT_LIST, ABConvert.ToString(dr["ItemPackUnits"]), "", true, "", null, 0, "", "");
                }
                itemObj.serial_tracking = false;
                itemObj.print_barcode = false;
                itemObj.input_dimension = false;
                itemObj.exclude_in_cvss = false;
                itemObj.stock_unit_id = GetID(apiData, AbMasterListType.ITEM_UNIT_LIST, ABConvert.ToString(dr["ItemStockUnits"]), "", true, "", null, 0, "", "");
                // Both values invert the stock-versus-pack factor, and rate_per is rounded to a
                // whole number. A factor of 0.1 gives 10 and 10; a factor of 0.3 gives about 3.333
                // and 3.
                itemObj.stock_vs_pack = 1 / ABConvert.ToDouble(dr["ItemConversionFactorStockVsPack"]);
                itemObj.rate_per = Math.Round(1 / ABConvert.ToDouble(dr["ItemConversionFactorStockVsPack"]), 0);
                // An ItemType outside these five cases leaves type as the defaults set it.
                switch ((ABItemType)ABConvert.ToInt32(dr["ItemType"]))
                {
                    case ABItemType.MEDICINES:
                        itemObj.type = AbItemType.PRODUCT.GetHashCode();
                        break;
                    case ABItemType.COSMETIC:
                        itemObj.type = AbItemType.PRODUCT.GetHashCode();
                        break;
                    case ABItemType.SURGICALS:
                        itemObj.type = AbItemType.EQUIPMENT.GetHashCode();
                        break;
                    case ABItemType.PATHOLOGY:
                        itemObj.type = AbItemType.SERVICES.GetHashCode();
                        break;
                    case ABItemType.RADIOLOGY:
                        itemObj.type = AbItemType.OTHER_MISC.GetHashCode();
                        break;
                }
                // A batch_applicable of 1 turns on both batch-wise inventory and batch-wise rate.
                // Any other value turns both off.
                itemObj.batch_wise_inventory = ABConvert.ToInt32(dr["batch_applicable"]) == 1 ? true : false;
                itemObj.batch_wise_rate = ABConvert.ToInt32(dr["batch_applicable"]) == 1 ? true : false;
                itemObj.depreciation_gl_id = "";
                retObj = FABDataService.SaveUpdate_Item(apiData, master_type, true, itemObj);
                // j goes up before the failure check, so failure row numbers start at 1 and match
                // the position of the source row.
                j += 1;
                if (retObj == null || retObj.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, j, ABConvert.ToString(dr["ItemDescription"]), retObj == null ? "" : retObj.Message);
                }
                else
                    success_count += 1;
            }
        }
        #endregion
    }
    #endregion
}
