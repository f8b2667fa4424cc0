/*
 * Imports ledgers, parties and sales invoices from tabular data into the accounting masters
 * through FABDataService save calls. The ledger and party imports each make two passes over the
 * same DataTable. The first pass saves one parent record per distinct name, and the second saves
 * child records whose parent id is found by name through GetID, so the parents must be saved
 * first. Failed rows are appended to dtFailed and successful saves add to the caller's
 * success_count. The invoice import parses JSON rows, groups them by invoice number and builds one
 * invoice per group with its lines and totals, either stopping or logging on failure as the
 * company setup decides.
 */
using ABGeneral;
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Web;

namespace ABServer
{
    static partial class FABImportService
    {
        #region Ledger Import

        /// <summary>
        /// Pass one saves a top-level ledger for each distinct LedgerName, and pass two saves a
        /// sub-ledger for each row with a non-blank SubLedgerName. Pass two finds each sub-ledger's
        /// parent by name, so it relies on pass one having run first.
        /// </summary>
        private static void Import_LedgerMaster_FromLANRERIA(APIExtendedData apiData, AbMenuMaster master_type, AbMenuMaster import_type, DataTable dt, DataTable dtFailed, ref int success_count)
        {
            int iImportCount = 0;
            // Names already saved in pass one. Rows that repeat a LedgerName, such as three rows
            // for one ledger with three sub-ledgers, save the parent only once. The check uses the
            // full column value, before the 50-character cut.
            List<string> lstCreatedLeadger = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {
                string sV = ABConvert.ToString(dr["LedgerName"]);
                if (lstCreatedLeadger.Contains(sV) == true)
                    continue;
                lstCreatedLeadger.Add(sV);
                AbILedgerInformation oLedger = new AbILedgerInformation();
                oLedger.SetDefaultValuesAndCleanData();
                oLedger.id = Guid.NewGuid().ToString();
                // Every imported ledger is placed under the ledger group that GetID resolves from
                // the name "Default". The lookup is repeated for each row.
                oLedger.under_ledger_group_id = GetID(apiData, AbMasterListType.MST_LEDGER_GROUP, "Default");
                // Ledger names are limited to 50 characters through LeftString. Pass two cuts
                // LedgerName the same way when it looks up the parent, so the two names line up.
                oLedger.name = ABConvert.LeftString(ABConvert.ToString(dr["LedgerName"]), 50);
                CreateFLNames(oLedger.fl_names, oLedger.name);

                // Only the sales ledger import type stores the source LedgerID in lanreria_mdb_id.
                // Other import types leave that field as SetDefaultValuesAndCleanData left it.
                if (import_type == AbMenuMaster.LANRERIA_SALES_LEDGER_MASTER)
                {
                    oLedger.lanreria_mdb_id = ABConvert.ToString(dr["LedgerID"]);
                }

                oLedger.under_ledger_id = "";
                oLedger.code_config.code = "";
                oLedger.code_config.code_no = 0;
                oLedger.code_config.code_prefix = "";
                oLedger.is_subledger = false;
                oLedger.inactive = false;
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                // AccountsType 0 maps to BANK and 1 maps to CASH. Any other value, such as 2, or
                // whatever ABConvert.ToInt32 returns for an empty cell, maps to None.
                if (ABConvert.ToInt32(dr["AccountsType"]) == 0)
                {
                    oLedger.cash_bank_type = AbCashBankType.BANK;
                }
                else if (ABConvert.ToInt32(dr["AccountsType"]) == 1)
                {
                    oLedger.cash_bank_type = AbCashBankType.CASH;
                }
                else
                {
                    oLedger.cash_bank_type = AbCashBankType.None;
                }
                oLedger.predefined = false;
                // Incremented before the save, so the first distinct ledger is numbered 1. That
                // number is what AddInFail records as the failing row's position.
                iImportCount++;

                ABServiceRetObject retLedger = FABDataService.SaveUpdate_Ledger(apiData, true, oLedger);
                // A null result and a non-success return code both count as failures. A null
                // result is logged with an empty message.
                if (retLedger == null || retLedger.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, iImportCount, ABConvert.ToString(dr["LedgerName"]), retLedger == null ? "" : retLedger.Message);
                }
                else
                {
                    success_count += 1;
                }
            }

            foreach (DataRow dr in dt.Rows)
            {
                // Pass two skips rows with a blank or whitespace SubLedgerName. Nothing removes
                // duplicates here, so two rows with the same sub-ledger name each make a save
                // call.
                string sSubLeadger = ABConvert.ToString(dr["SubLedgerName"]);
                if (string.IsNullOrWhiteSpace(sSubLeadger) == true)
                    continue;
                AbILedgerInformation oLedger = new AbILedgerInformation();
                oLedger.SetDefaultValuesAndCleanData();
                oLedger.id = Guid.NewGuid().ToString();
                oLedger.under_ledger_group_id = GetID(apiData, AbMasterListType.MST_LEDGER_GROUP, "Default");
                oLedger.name = ABConvert.LeftString(ABConvert.ToString(dr["SubLedgerName"]), 50);
                CreateFLNames(oLedger.fl_names, oLedger.name);
                if (import_type == AbMenuMaster.LANRERIA_SALES_LEDGER_MASTER)
                {
                    oLedger.lanreria_mdb_id = ABConvert.ToString(dr["SubLedgerID"]);
                }
                // The parent is looked up by LedgerName cut to 50 characters, under the same
                // "Default" group id. This matches the name and group that pass one saved.
                oLedger.under_ledger_id = GetID(apiData, AbMasterListType.MST_LEDGER, ABConvert.LeftString(ABConvert.ToString(dr["LedgerName"]), 50), oLedger.under_ledger_group_id);

                oLedger.code_config.code = "";
                oLedger.code_config.code_no = 0;
                oLedger.code_config.code_prefix = "";
                oLedger.is_subledger = true;
                oLedger.inactive = false;
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                oLedger.attribute_applicable.Add(false);
                if (ABConvert.ToInt32(dr["AccountsType"]) == 0)
                {
                    oLedger.cash_bank_type = AbCashBankType.BANK;
                }
                else if (ABConvert.ToInt32(dr["AccountsType"]) == 1)
                {
                    oLedger.cash_bank_type = AbCashBankType.CASH;
                }
                else
                {
                    oLedger.cash_bank_type = AbCashBankType.None;
                }
                oLedger.predefined = false;
                
                ABServiceRetObject retLedger = FABDataService.SaveUpdate_Ledger(apiData, true, oLedger);
                if (retLedger == null || retLedger.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, iImportCount, ABConvert.ToString(dr["SubLedgerName"]), retLedger == null ? "" : retLedger.Message);
                }
                else
                {
                    success_count += 1;
                }
            }
            // Runs once, after both passes, so every ledger and sub-ledger from this import has
            // already been saved when it is called.
            FABDataService.Update_IsParentTag_InLedger(apiData);
        }

        #endregion

        #region Party Import

        /// <summary>
        /// Uses the same two-pass pattern for parties. Pass one saves a parent party for each
        /// distinct PartyName, and pass two saves a sub-party for each row with a non-blank
        /// SubPartyName. master_type goes to SaveUpdate_Party and also decides whether the parent
        /// is looked up among customers or suppliers.
        /// </summary>
        private static void Import_PartyMaster_FromLANRERIA(APIExtendedData apiData, AbMenuMaster master_type, AbMenuMaster import_type, DataTable dt, DataTable dtFailed, ref int success_count)
        {
            int iImportCount = 0;
            // Used only as a set of names already saved; every value stored is 0.
            Dictionary<string, int> dictCreatedLeadger = new Dictionary<string, int>();

            // Create Parent Parties
            foreach (DataRow dr in dt.Rows)
            {
                string sPartyName = ABConvert.ToString(dr["PartyName"]);
                if (dictCreatedLeadger.ContainsKey(sPartyName))
                    continue;
                dictCreatedLeadger.Add(sPartyName, 0);
                AbIPartyMaster oParty = new AbIPartyMaster();
                oParty.id = Guid.NewGuid().ToString();
                oParty.name = sPartyName;
                CreateFLNames(oParty.fl_names, sPartyName);
                oParty.print_name = sPartyName;
                oParty.under_ledger_id = GetID(apiData, AbMasterListType.MST_LEDGER, ABConvert.ToString(dr["LedgerName"]));
                oParty.under_party_id = "";
                oParty.is_subparty = false;
                oParty.is_common = false;
                oParty.gst_category = AbPartyGSTCategory.Normal;
                oParty.tax_style = ABTaxStyle.Exclusive;
                oParty.code_config.code = "";
                oParty.code_config.code_prefix = "";
                oParty.code_config.code_no = 0;
                oParty.inactive = false;

                // Calling GetHashCode on an int-based enum returns its underlying integer, so
                // firm_type holds the numeric value of Others.
                oParty.firm_type = Integration.AbFirmType.Others.GetHashCode();
                
                oParty.territory_id = "";
                oParty.contact_person = "";
                oParty.billing_address = new ABAddressInfo();
                // The three address columns are joined with line breaks even when some are empty.
                // For example, Address1 "A" with the other two blank gives "A" followed by two
                // line breaks.
                oParty.billing_address.address = ABConvert.ToString(dr["Address1"]) + Environment.NewLine + ABConvert.ToString(dr["Address2"]) + Environment.NewLine + ABConvert.ToString(dr["Address3"]);
                oParty.billing_address.country = "IN";
                oParty.billing_address.state = GetID(apiData, AbMasterListType.MST_STATE);
                oParty.shipping_address_same = true;
                oParty.shipping_address = new ABAddressInfo();
                // The copy is taken after billing_address is fully filled, so the shipping address
                // gets the same address, country and state.
                oParty.shipping_address.Copy(oParty.billing_address);
                oParty.gst = "";
                oParty.gst_effective_from = "2017-07-01";
                oParty.cin = "";
                oParty.pan = ABConvert.ToString(dr["Pan"]);
                oParty.tds_applicable = false;
                oParty.tds_section_id = "";
                oParty.payment_term_id = "";
                oParty.price_category_id = "";
                oParty.party_category_id = "";
                oParty.sales_executive_id = "";
                oParty.agent_id = "";
                oParty.transporter_id = "";
                oParty.root_map_id = "";
                oParty.credit_limit = ABConvert.ToDouble(dr["CreditLimit"]);
                oParty.bank_name = "";
                oParty.bank_branch = "";
                oParty.bank_account_no = "";
                oParty.bank_rtgs_no = "";
                oParty.website = "";
                oParty.facebook = "";
                oParty.skype = "";
                oParty.twitter = "";
                oParty.linkedin = "";
                // Five empty user-defined field slots, matching the count used for the other
                // masters here.
                oParty.udf_list = new List<string>();
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.allow_mobile_access = false;
                oParty.mobile_access_password = "";
                oParty.customer_on_watch = false;
                oParty.image = null;

                if (import_type == AbMenuMaster.LANRERIA_SALES_LEDGER_MASTER)
                {
                    oParty.lanreria_mdb_id = ABConvert.ToString(dr["PartyID"]);
                }

                oParty.is_import_mode = true;
                ABServiceRetObject retParty = FABDataService.SaveUpdate_Party(apiData, master_type, true, oParty);
                // Incremented after the save but before the result is checked. The first parent
                // party is therefore still numbered 1 in the failure table.
                iImportCount++;
                if (retParty == null || retParty.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, iImportCount, sPartyName, retParty == null ? "" : retParty.Message);
                }
                else
                {
                    success_count += 1;
                }
            }
            // Reset so that sub-party failures are numbered from 1, separately from the parent
            // parties.
            iImportCount = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // Nothing removes duplicates in this pass. Each row with a non-blank SubPartyName
                // saves its own sub-party, and every field except the name and parent comes from
                // that row.
                string sSubPartyName = ABConvert.ToString(dr["SubPartyName"]);
                if (string.IsNullOrWhiteSpace(sSubPartyName) == true)
                    continue;
                AbIPartyMaster oParty = new AbIPartyMaster();
                oParty.id = Guid.NewGuid().ToString();
                oParty.name = sSubPartyName;
                CreateFLNames(oParty.fl_names, sSubPartyName);
                oParty.print_name = sSubPartyName;
                oParty.under_ledger_id = GetID(apiData, AbMasterListType.MST_LEDGER, ABConvert.ToString(dr["LedgerName"]));
                // The parent is searched among customers when master_type is CUSTOMER_MASTER and
                // among suppliers for any other value. For example, a supplier import finds the
                // row's PartyName in the supplier list.
                oParty.under_party_id = GetID(apiData, master_type == AbMenuMaster.CUSTOMER_MASTER ? AbMasterListType.MST_CUSTOMER : AbMasterListType.MST_SUPPLIER, ABConvert.ToString(dr["PartyName"]));
                oParty.is_subparty = true;
                oParty.is_common = false;
                oParty.gst_category = AbPartyGSTCategory.Normal;
                oParty.tax_style = ABTaxStyle.Exclusive;
                oParty.code_config.code = "";
                oParty.code_config.code_prefix = "";
                oParty.code_config.code_no = 0;
                oParty.inactive = false;

                oParty.firm_type = Integration.AbFirmType.Others.GetHashCode();

                oParty.territory_id = "";
                oParty.contact_person = "";
                oParty.billing_address = new ABAddressInfo();
                oParty.billing_address.address = ABConvert.ToString(dr["Address1"]) + Environment.NewLine + ABConvert.ToString(dr["Address2"]) + Environment.NewLine + ABConvert.ToString(dr["Address3"]);
                oParty.billing_address.country = "IN";
                oParty.billing_address.state = GetID(apiData, AbMasterListType.MST_STATE);
                oParty.shipping_address_same = true;
                oParty.shipping_address = new ABAddressInfo();
                oParty.shipping_address.Copy(oParty.billing_address);
                oParty.gst = "";
                oParty.gst_effective_from = "2017-07-01";
                oParty.cin = "";
                oParty.pan = ABConvert.ToString(dr["Pan"]);
                oParty.tds_applicable = false;
                oParty.tds_section_id = "";
                oParty.payment_term_id = "";
                oParty.price_category_id = "";
                oParty.party_category_id = "";
                oParty.sales_executive_id = "";
                oParty.agent_id = "";
                oParty.transporter_id = "";
                oParty.root_map_id = "";
                oParty.credit_limit = ABConvert.ToDouble(dr["CreditLimit"]);
                oParty.bank_name = "";
                oParty.bank_branch = "";
                oParty.bank_account_no = "";
                oParty.bank_rtgs_no = "";
                oParty.website = "";
                oParty.facebook = "";
                oParty.skype = "";
                oParty.twitter = "";
                oParty.linkedin = "";
                oParty.udf_list = new List<string>();
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.udf_list.Add("");
                oParty.allow_mobile_access = false;
                oParty.mobile_access_password = "";
                oParty.customer_on_watch = false;
                oParty.image = null;
                if (import_type == AbMenuMaster.LANRERIA_SALES_LEDGER_MASTER)
                {
                    oParty.lanreria_mdb_id = ABConvert.ToString(dr["SubPartyID"]);
                }

                oParty.is_import_mode = true;
                ABServiceRetObject retParty = FABDataService.SaveUpdate_Party(apiData, master_type, true, oParty);
                iImportCount++;
                if (retParty == null || retParty.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, iImportCount, sSubPartyName, retParty == null ? "" : retParty.Message);
                }
                else
                {
                    success_count += 1;
                }
            }
        }

        #endregion
        #region Barcode Import

        /// <summary>
        /// Returns the barcode sheet only for sales invoices of the company whose basic-setup code
        /// equals the literal shown. In every other case, and whenever the file, sheet or required
        /// columns are missing, it returns null, meaning there is no barcode data.
        /// </summary>
        private static DataTable GetBarcodeTable(APIExtendedData apiData, AbMenuMaster master_type)
        {
            if (master_type != AbMenuMaster.SALES_INVOICE || ServerStatic.GetCompanyBasicSetup(apiData).code != "055428")
                return null;
            string sFolderPath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.EXCEL_IMPORT);
            // Fixed file name SalesBarcode.xlsx, placed inside the Excel-import service folder and
            // joined with a backslash separator.
            string sFilePath = sFolderPath + "\\SalesBarcode.xlsx";

            if (!File.Exists(sFilePath))
            {
                return null;
            }

            // Only the first sheet of the workbook is read.
            string sSheetName = ABExcelReader.GetFirstSheetName(sFilePath);
            DataSet ds = ABExcelReader.GetDataFromExcel(sFilePath, sSheetName);
            if (AbValidateData.IsNotValidDataSet(ds))
                return null;
            // Both ref_no and detail_item must be present. Without either one, the result is null
            // rather than an error.
            if (!ds.Tables[0].Columns.Contains("ref_no") || !ds.Tables[0].Columns.Contains("detail_item"))
            {
                return null;
            }
            return ds.Tables[0];
        }

        #endregion

        /// <summary>
        /// Builds and saves one invoice per distinct "Invoice No" and returns SUCCESS after the
        /// last group. If excel_import_stop_at_error is set, the first party, item or save failure
        /// returns DEVELOPER_EXCEPTION at once, and later groups are not processed.
        /// </summary>
        private static ABServiceRetObject Import_Invoice_Branelin(APIExtendedData apiData, AbMenuMaster master_type, string format, string json_data, DateTime dtFrom, DateTime dtTo, DataTable dtFailed, ref int success_count, string date_format)
        {
            // A null table, for example from JSON that cannot be parsed, and a table with no rows
            // both end with the "No row to import" result.
            DataTable dt = ABConvert.JsonToDataTable(json_data);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.DEVELOPER_EXCEPTION, "No row to import");
            }

            // Making ref_no specific dictionary. Each dictionary item contain list of datarow from the table
            Dictionary<string, List<DataRow>> dict = new Dictionary<string, List<DataRow>>();
            // Groups rows by invoice number. For example, rows numbered A, B, A give A with rows 1
            // and 3, and B with row 2. Each group's first row also provides the invoice header.
            foreach (DataRow dr in dt.Rows)
            {
                string key = ABConvert.ToString(dr["Invoice No"]);

                if(!dict.ContainsKey(key))
                {
                    dict.Add(key, new List<DataRow>());
                }
                dict[key].Add(dr);
            }            

            // Company setups are read once for the whole import. excel_import_stop_at_error
            // decides whether each failure aborts or is logged and skipped.
            AbICompanyGeneralSetup company_generalsetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInfo company_basicinfo = ServerStatic.GetCompanyBasicSetup(apiData);
            AbICompanyInventorySetup company_inventorysetup = ServerStatic.GetCompanyInventorySetup(apiData);

            // Retain cassed models in memory. Help in fulling data models in API for each line
            Dictionary<string, AbIPartyInfo> dictPartyCache = new Dictionary<string, AbIPartyInfo>();
            Dictionary<string, AbIItemMasterExcelInfo> dictItemCache = new Dictionary<string, AbIItemMasterExcelInfo>();

            // Gettting master taxcode to update tax code ids for each line based on tax rate returned by branelin.
            string sError = "";
            // Loads every tax code for this enterprise and company once. Apostrophes in the ids
            // are doubled inside the SQL literal, and null ids become empty strings. Each line's
            // summed GST rate is later matched against this table.
            DataSet dsTaxCodes = FABDataService.GetMisc(apiData, 
                "select id, rate, name from mst_tax_code where enterprise_id = '" + (apiData.enterprise_id ?? "").Replace("'", "''") + "' and company_id = '" + (apiData.company_id ?? "").Replace("'", "''") + "'", DatabaseType.Online, out sError, true);


            // Party name column is either "Name1" or "Name_1"
            string sName1Column = dt.Columns.Contains("Name1") ? "Name1" : "Name_1";

            foreach (string ref_no in dict.Keys)
            {

                // Header fields come only from the group's first row; the other rows add only item
                // lines.
                DataRow dr = dict[ref_no][0];
                AbIInvoice oInvoice = new AbIInvoice();
                oInvoice.id = Guid.NewGuid().ToString();
                // Invoice Date is read as day-month-year text and converted to the date-string
                // format stored on the invoice.
                oInvoice.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFrom_DDMMYYYY(ABConvert.ToString(dr["Invoice Date"])));
                oInvoice.type = AbInvoiceType.NORMAL;
                oInvoice.gst_type = AbSalesGSTType.B2B.GetHashCode();
                oInvoice.voucher_number.vno = ref_no;
                oInvoice.location.id = GetID(apiData, AbMasterListType.MST_LOCATION);                
                oInvoice.warehouse.id = GetID(apiData, AbMasterListType.MST_STORAGELOCATION);
                oInvoice.category.id = GetID(apiData, AbMasterListType.MST_INVOICE_CATEGORY);
                // The party is resolved by name from the Name1 or Name_1 column. master_type and
                // the whole row are passed so that GetID has this row's context.
                oInvoice.party.id = GetID(apiData, AbMasterListType.MST_CUSTOMER, ABConvert.ToString(dr[sName1Column]), masterParty: master_type, dataRow: dr);
                
                AbIPartyInfo partyInfo;

                // An id that is not a valid GUID means the party could not be resolved. The import
                // either aborts with the voucher number, or logs a failure numbered 0 and skips
                // this whole invoice.
                if (!AbValidateData.IsValidGUID(oInvoice.party.id))
                {
                    if(company_generalsetup.excel_import_stop_at_error)
                        return new ABServiceRetObject(APIReturnCode.DEVELOPER_EXCEPTION, "VNo: " + ref_no + " Party id missing");
                    else { AbGeneralFunction.AddInFail(dtFailed, 0, "VNo: " + ref_no, "Party id missing"); continue; }
                }                   

                oInvoice.cash_bank_gl.id = "";                

                // Party details are cached by party id, so several invoices for the same customer
                // fetch them only once.
                partyInfo = null;
                if (dictPartyCache.ContainsKey(oInvoice.party.id))
                {
                    partyInfo = dictPartyCache[oInvoice.party.id];
                }
                else
                {
                    partyInfo = FABDataService.GetPartyInfoInImport(apiData, oInvoice.party.id);
                    dictPartyCache.Add(oInvoice.party.id, partyInfo);
                }

                // The invoice's email, addresses, GSTIN, contact person and place of supply are
                // copied from the party master, not from the row.
                oInvoice.party_email = partyInfo.billing_email;
                oInvoice.ref_vno = ABConvert.ToString(dr["Invoice No"]);
                oInvoice.billing_address = partyInfo.billing_address;
                oInvoice.party_gst_no = partyInfo.gst;
                oInvoice.party_contact_person = partyInfo.contact_person;
                oInvoice.shipping_address = partyInfo.shipping_address;
                // Currency is looked up by the row's Currency name, and the conversion rate is
                // fixed at 1.
                oInvoice.currency_code = GetID(apiData, AbMasterListType.MST_CURRENCY, ABConvert.ToString(dr["Currency"]));
                oInvoice.conversion_rate = 1;                
                oInvoice.salesman.id = GetID(apiData, AbMasterListType.MST_SALESPERSON, ABConvert.ToString(dr["Sales Person"]));
                oInvoice.ref_no = ABConvert.ToString(dr["Invoice No"]);
                // The reference date and due date are both set to the voucher date.
                oInvoice.ref_date = oInvoice.vdate;
                oInvoice.due_date = oInvoice.vdate;
                oInvoice.tax_style = ABTaxStyle.Exclusive.GetHashCode();
                oInvoice.remark = "Auto import through Branelin Invoice";
                oInvoice.logistic.place_of_supply.id = partyInfo.state.id;
                // Beat Desc and Beat Code fill the first two user-defined slots; the other three
                // stay empty.
                oInvoice.udf_list = new List<string>() { ABConvert.ToString(dr["Beat Desc"]), ABConvert.ToString(dr["Beat Code"]), "","","" };             
                oInvoice.item_detail = new List<AbItemDetail>();

                foreach (DataRow dr1 in dict[ref_no])
                {
                    AbItemDetail oItemLine = new AbItemDetail();
                    oItemLine.id = Guid.NewGuid().ToString();
                    // Carries the unit and HSN code to GetID as its dataRow argument for the item
                    // lookup.
                    AbIInvoiceImport oInvoiceRetailMaster = new AbIInvoiceImport();                    
                    oInvoiceRetailMaster.detail_unit = ABConvert.ToString(dr1["Base Unit"]);
                    oInvoiceRetailMaster.detail_hsn_code = ABConvert.ToString(dr1["HSN code"]);
                    oItemLine.item.id = GetID(apiData, AbMasterListType.MST_ITEM, ABConvert.ToString(dr1["Material Description"]), masterParty: master_type, dataRow: oInvoiceRetailMaster);

                    // If the item cannot be resolved, the import either aborts, or logs the
                    // failure and skips only this line. In the second case the invoice is still
                    // saved with its remaining lines.
                    if (ABConvert.ToGuid(oItemLine.item.id) == Guid.Empty)
                    {
                        if (company_generalsetup.excel_import_stop_at_error)
                        {
                            return new ABServiceRetObject(APIReturnCode.DEVELOPER_EXCEPTION, "VNo: " + ref_no + " Not able to create item with name: " + ABConvert.ToString(dr1["Material No"]));
                        }
                        else { AbGeneralFunction.AddInFail(dtFailed, 0, ref_no, "Not able to create item with name: " + ABConvert.ToString(dr1["Material No"])); continue; }
                    }
                    
                    // The misc1 fields hold the secondary trade discount rate and amount.
                    // misc1_value is added into item_misc1_total below.
                    oItemLine.misc1_rate = ABConvert.ToDouble(dr1["Sec Trade Disc"]);
                    oItemLine.misc1_value = ABConvert.ToDouble(dr1["Sec Dis Per Amt"]);
                    oItemLine.unit.id = GetID(apiData, AbMasterListType.MST_UNIT, ABConvert.ToString(dr1["Base Unit"]));
                    oItemLine.salesman.id = oInvoice.salesman.id;

                    oItemLine.print_description = ABConvert.ToString(dr1["Material Description"]);

                    // Fills item_info using the item cache. It must run before the tax lookup,
                    // because the fallback tax id comes from item_info.master_taxcode_id.
                    UpdateItemInfo(apiData, master_type, oItemLine, dictItemCache, ABConvert.ToString(dr1["HSN code"]), oInvoice.vdate, oInvoice.gst_type);

                    // Rate and amount fetching
                    oItemLine.qty = ABConvert.ToDouble(dr1["Quantity"]);
                    oItemLine.rate = ABConvert.ToDouble(dr1["Unit Price"]);
                    // Gross Amount is used when it is non-zero. Otherwise the amount is qty times
                    // rate, for example 4 × 25.5 = 102.
                    if (ABConvert.ToDouble(dr1["Gross Amount"]) != 0)
                    {
                        oItemLine.amount = ABConvert.ToDouble(dr1["Gross Amount"]);
                    }
                    else
                    {
                        oItemLine.amount = oItemLine.qty * oItemLine.rate;
                    }
                    
                    oItemLine.mrp = ABConvert.ToDouble(dr1["MRP"]);
                    oItemLine.remark = "Auto Import through Branelin Invoice";
                    
                    // Tax Info
                    oItemLine.tax_amount = ABConvert.ToDouble(dr1["CGST Amount"]) + ABConvert.ToDouble(dr1["SGST / UGST Amt"]) + ABConvert.ToDouble(dr1["IGST Amount"]);
                    // Sums the three GST percentages. For example, CGST 9 + SGST 9 + IGST 0 gives
                    // 18, which is then matched against the tax code rates.
                    oItemLine.tax_rate = (ABConvert.ToDouble(dr1["CGST %"]) + ABConvert.ToDouble(dr1["SGST / UGST %"]) + ABConvert.ToDouble(dr1["IGST %"]));
                    
                    // The first tax code whose rate equals the summed rate is used. If none
                    // matches, the item's master tax code is used instead.
                    DataRow[] drs = dsTaxCodes.Tables[0].Select("rate = " + oItemLine.tax_rate);
                    if (drs != null && drs.Length > 0)
                    {
                        oItemLine.tax.id = ABConvert.ToString(drs[0]["id"]);
                    }
                    else
                    {
                        oItemLine.tax.id = oItemLine.item_info.master_taxcode_id;
                    }
                    
                    // Taxable value comes from GST Base Value, not from amount. The header
                    // taxable_total can therefore differ from bill_value, which sums the line
                    // amounts.
                    oItemLine.taxable = ABConvert.ToDouble(dr1["GST Base Value"]);
                    oItemLine.state_cess_amount = 0;
                    oItemLine.state_cess_rate = 0;
                    oItemLine.other_cess_amount = 0;
                    oItemLine.other_cess_rate = 0;                    

                    // Header totals grow with each accepted line. Lines skipped above are left
                    // out, because the continue happens before this point.
                    oInvoice.document_billing_charges.item_misc1_total += oItemLine.misc1_value;
                    oInvoice.document_billing_charges.item_misc2_total += oItemLine.misc2_value;
                    oInvoice.document_billing_charges.item_misc3_total += oItemLine.misc3_value;
                    oInvoice.document_billing_charges.taxable_total += oItemLine.taxable;
                    oInvoice.document_billing_charges.tax_amount_total += oItemLine.tax_amount;
                    oInvoice.document_billing_charges.bill_value += oItemLine.amount;
                    oInvoice.item_detail.Add(oItemLine);                   
                }
                
                // Bill amount is the taxable total plus the tax total, for example 1000 + 180 =
                // 1180. The sum of the gross line amounts, kept in bill_value, is not used here.
                oInvoice.document_billing_charges.bill_amount = oInvoice.document_billing_charges.taxable_total + oInvoice.document_billing_charges.tax_amount_total;
                oInvoice.common_property.is_import_mode = true;
                // Save failures follow the same rule as party failures: abort with the voucher
                // number and message, or log the failure numbered 0 and move on to the next
                // invoice.
                ABServiceRetObject retInvoice = FABDataService.SaveUpdate_Invoice(apiData, master_type, true, oInvoice);
                if (retInvoice == null || retInvoice.ReturnCode != APIReturnCode.SUCCESS)
                {
                    if (company_generalsetup.excel_import_stop_at_error)
                        return new ABServiceRetObject(APIReturnCode.DEVELOPER_EXCEPTION, "VNo: " + ref_no + " " + (retInvoice == null ? "" : retInvoice.Message));
                    else { AbGeneralFunction.AddInFail(dtFailed, 0, ref_no, retInvoice == null ? "" : retInvoice.Message); continue; }
                }
                else
                {
                    success_count += 1;
                }                
            }

            return new ABServiceRetObject(APIReturnCode.SUCCESS);
        }
    }
}
