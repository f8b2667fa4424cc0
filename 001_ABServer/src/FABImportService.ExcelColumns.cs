/*
 * Supplies helpers for spreadsheet import. GetDataTable fetches a short list for a master type and
 * returns it as a DataTable, choosing the conversion by the global offline flag. CreateFLNames
 * resets a name list to a single default-language entry. GetCalveRiaColumn maps a menu type to an
 * import class and turns that class's public fields or properties into column mappings. The three
 * methods share no state and need no call order; only GetDataTable reads global state,
 * ABGeneral.offlineparameters.offlinemode.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer {
    internal static partial class FABImportService {
        /// <summary>
        /// Asks FABDataService.GetShortList for the list of the given master type, passing
        /// SLD_HOMEPAGE as the menu, and returns null when the call does not report SUCCESS.
        /// Callers must therefore check for null before reading rows; an empty table and a failed
        /// call are told apart only this way.
        /// </summary>
        private static DataTable GetDataTable(APIExtendedData apiData, ABGeneral.AbMasterListType master_list_type, string new_id) {
            ABGeneral.ABServiceRetObject result = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ERROR, "Error");
            result = FABDataService.GetShortList(apiData, master_list_type, new_id, ABGeneral.AbMenuMaster.SLD_HOMEPAGE);
            // Any return code other than SUCCESS, whether an error or another status, ends here
            // with null rather than an empty table.
            if (result.ReturnCode != ABGeneral.APIReturnCode.SUCCESS) {
                return null;
            }
            // When not offline, the returned object is handed to ABConvert.JsonToDataTable to
            // build the table. In offline mode, the objDataTable already attached to the result is
            // returned as is.
            if (!ABGeneral.offlineparameters.offlinemode) {
                return ABGeneral.ABConvert.JsonToDataTable(result);
            }
            return result.objDataTable;
        }
        /// <summary>
        /// Works on the caller's list in place, so a list passed in ends up holding exactly one
        /// entry: the default-language name set to value.
        /// </summary>
        private static void CreateFLNames(List<ABGeneral.AbIFLName> fl_names, string value) {
            if (fl_names == null) {
                fl_names = new List<ABGeneral.AbIFLName>();
            }
            // Clearing first drops every existing name in any language. Without it, the new
            // default entry would be appended after them and index 0 below would point to an older
            // entry.
            fl_names.Clear();
            fl_names.Add(new ABGeneral.AbIFLName());
            // Index 0 is the entry just added, since the list was emptied two lines above.
            fl_names[0].language = ABGeneral.AbLanguage.Default;
            fl_names[0].name = value;
        }
        /// <summary>
        /// Lists the importable column names for one document or master type by reflecting over the
        /// public fields of its import class (the public properties of the classes that have no
        /// fields: opening bills, receipt/payment, journal and expense vouchers, material receipts
        /// and issues, jobwork, assembling, miscellaneous masters). Adding a public field to an import class adds a
        /// column for every menu type mapped to it. Renaming a field renames the column.
        /// </summary>
        internal static List<ABGeneral.ABExcelColumnMapping> GetCalveRiaColumn(ABGeneral.AbMenuMaster vtype) {
            // Typed as MemberInfo[] so it can hold either the FieldInfo[] from GetFields or the
            // PropertyInfo[] from GetProperties; it stays null for any menu type with no case
            // below.
            MemberInfo[] fields = null;
            // Several menu types share one import class, so they get identical columns. For
            // example, CUSTOMER_MASTER and SUPPLIER_MASTER both yield the AbIPartyMasterImport
            // columns.
            switch (vtype) {
                //ITEMS & SUB ITEMS
                case ABGeneral.AbMenuMaster.ITEM_MASTER:
                    // GetFields with no binding flags returns all public fields, static ones
                    // included, so a public static field on an import class would also become a
                    // column.
                    fields = typeof(AbIItemMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.ASSET_ITEM_MASTER:
                    fields = typeof(AbIAssetItemMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.SUB_ITEM_MASTER:
                    fields = typeof(AbISubItemMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.ITEM_SPECIFICATION:
                    fields = typeof(AbIItemSpecificationImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.BILL_OF_MATERIAL:
                    fields = typeof(AbIBillOfMaterialImport).GetFields();
                    break;

                //MASTERS
                case ABGeneral.AbMenuMaster.CUSTOMER_MASTER:
                case ABGeneral.AbMenuMaster.SUPPLIER_MASTER:
                    // Both party menus fall through to this one assignment, so a field added here
                    // shows up for customers and suppliers alike.
                    fields = typeof(AbIPartyMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.PROSPECT_MASTER:
                    fields = typeof(AbIProspectMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.EMPLOYEE_MASTER:
                    fields = typeof(AbIEmployeeMasterImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.GST_CLASSIFICATION:
                    fields = typeof(AbIGSTClassificationImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.MISCELLANEOUS_MASTER:
                    // This class is read through its public properties, so a public field added to
                    // it would not produce a column; only a public property would.
                    fields = typeof(AbIMiscellaneousMasterImport).GetProperties();
                    break;
                case ABGeneral.AbMenuMaster.POS_PARTY_MASTER:
                    fields = typeof(AbIPOSPartyMasterImport).GetFields();
                    break;

                //BILL OUTSTANDING
                case ABGeneral.AbMenuMaster.SALES_OPENING_BILL_OUTSTANDING:
                case ABGeneral.AbMenuMaster.PURCHASE_OPENING_BILL_OUTSTANDING:
                    // Sales and purchase opening bills share one property-based class, so both
                    // menus list the same columns.
                    fields = typeof(AbIOpeningBillOutstandingImport).GetProperties();
                    break;

                //SALES AND PURCHASE INVOICES
                case ABGeneral.AbMenuMaster.SALES_INVOICE:
                case ABGeneral.AbMenuMaster.PURCHASE_INVOICE:
                case ABGeneral.AbMenuMaster.SERVICE_SALES:
                case ABGeneral.AbMenuMaster.SERVICE_PURCHASE:
                case ABGeneral.AbMenuMaster.PRODUCTION_ISSUE:
                case ABGeneral.AbMenuMaster.PRODUCTION_RECEIPT:
                case ABGeneral.AbMenuMaster.IMPORT_INVOICE:
                case ABGeneral.AbMenuMaster.EXPORT_INVOICE:
                case ABGeneral.AbMenuMaster.SERVICE_INVOICE:
                case ABGeneral.AbMenuMaster.CRM_CALL_SERVICE:
                case ABGeneral.AbMenuMaster.CRM_CALL_INVOICE:
                    // Eleven menu types, from sales invoices to CRM call invoices, share the
                    // AbIInvoiceImport field list.
                    fields = typeof(AbIInvoiceImport).GetFields();
                    break;

                //INTER BRANCH
                case ABGeneral.AbMenuMaster.INTER_BRANCH_STOCK_TRANSFER:
                case ABGeneral.AbMenuMaster.INTER_BRANCH_STOCK_TRANSFER_SENT:
                case ABGeneral.AbMenuMaster.INTER_BRANCH_STOCK_TRANSFER_RECEIVED:
                    // The generic, sent and received inter-branch transfer menus all get the same
                    // columns.
                    fields = typeof(AbIInterBranchImport).GetFields();
                    break;

                //ORDERS
                case ABGeneral.AbMenuMaster.PURCHASE_ORDER:
                case ABGeneral.AbMenuMaster.SALES_ORDER:
                    fields = typeof(AbIOrderImport).GetFields();
                    break;

                //REQUISITION
                case ABGeneral.AbMenuMaster.REQUISITION:
                    fields = typeof(AbIRequisitionImport).GetFields();
                    break;

                //JOBCARD
                case ABGeneral.AbMenuMaster.JOBCARD:
                    fields = typeof(AbIJobcardImport).GetFields();
                    break;

                //CRM PROCESS
                case ABGeneral.AbMenuMaster.CRM_LEAD:
                    fields = typeof(AbICRMLeadImport).GetFields();
                    break;

                //SERVICE JOBWORK RECEIPT
                case ABGeneral.AbMenuMaster.SERVICE_JOBWORK_RECEIPT_SERVICE:
                case ABGeneral.AbMenuMaster.SERVICE_JOBWORK_RECEIPT_INVOICING:
                    fields = typeof(AbIJobworkRateImport).GetFields();
                    break;

                //OPENING STOCK
                case ABGeneral.AbMenuMaster.OPENING_STOCK_BARCODE:
                    fields = typeof(AbIOpeningStockBarcodeImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.OPENING_STOCK_FIXED_ASSET:
                    fields = typeof(AbIOpeningStockFixedAssetImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.OPENING_STOCK:
                    fields = typeof(AbIOpeningStockImport).GetFields();
                    break;

                //DELIVERY CHALLAN
                case ABGeneral.AbMenuMaster.DELIVERY_CHALLAN:
                case ABGeneral.AbMenuMaster.DELIVERY_CHALLAN_INVOICING:
                case ABGeneral.AbMenuMaster.SERVICE_JOBWORK_DELIVERY:
                case ABGeneral.AbMenuMaster.RETURNABLE_DELIVERY_CHALLAN:
                    // Four dispatch-style menus share AbIDispatchImport, so a change to that class
                    // affects all of them.
                    fields = typeof(AbIDispatchImport).GetFields();
                    break;

                //MARKETPLACE PAYMENT
                case ABGeneral.AbMenuMaster.MARKETPLACE_PAYMENT:
                    fields = typeof(AbIMarketPlacePaymentImport).GetFields();
                    break;

                //RECEIPT PAYMENT
                case ABGeneral.AbMenuMaster.RECEIPT:
                case ABGeneral.AbMenuMaster.PAYMENT:
                case ABGeneral.AbMenuMaster.JOURNAL_RECEIPT:
                case ABGeneral.AbMenuMaster.JOURNAL_PAYMENT:
                case ABGeneral.AbMenuMaster.ADVANCE:
                    // Receipt, payment, both journal receipt and payment types, and advance share
                    // one property-based class.
                    fields = typeof(AbIReceiptPaymentVoucherImport).GetProperties();
                    break;
                case ABGeneral.AbMenuMaster.JOURNAL_VOUCHER:
                    fields = typeof(AbIJournalVoucherImport).GetProperties();
                    break;
                case ABGeneral.AbMenuMaster.EXPENSES:
                    fields = typeof(AbIExpenseJournalImport).GetProperties();
                    break;
                case ABGeneral.AbMenuMaster.TRANSFER_VOUCHER:
                    // Unlike the other voucher classes above, the transfer and inter-branch fund
                    // transfer classes are read through their public fields.
                    fields = typeof(AbITransferJournalImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.INTER_BRANCH_FUND_TRANSFER:
                    fields = typeof(AbInterBranchFundTransferImport).GetFields();
                    break;

                //MATERIAL RECEIPT ISSUE PROD
                case ABGeneral.AbMenuMaster.MATERIAL_RECEIPT_ISSUE_PROD_ISSUE:
                case ABGeneral.AbMenuMaster.MATERIAL_RECEIPT_ISSUE_PROD_RECEIPT:
                    // The production issue and production receipt variants of material
                    // receipt/issue share AbIMaterialRecIssProdImport and are read by properties.
                    fields = typeof(AbIMaterialRecIssProdImport).GetProperties();
                    break;

                //MATERIAL RECEIPT ISSUE
                case ABGeneral.AbMenuMaster.MATERIAL_RECEIPT_ISSUE_RECEIPT:
                case ABGeneral.AbMenuMaster.MATERIAL_RECEIPT_ISSUE_ISSUE:
                case ABGeneral.AbMenuMaster.MATERIAL_RECEIPT_ISSUE_FA_EXCHANGE:
                    fields = typeof(AbIMaterialRecIssImport).GetProperties();
                    break;

                //SITE ALLOCATION
                case ABGeneral.AbMenuMaster.MATERIAL_RECIEPT_ISSUE_SITE_RECEIPT:
                case ABGeneral.AbMenuMaster.MATERIAL_RECIEPT_ISSUE_SITE_ISSUE:
                case ABGeneral.AbMenuMaster.MATERIAL_RECIEPT_ISSUE_SITE_ISS_DIRECT:
                    // The three site receipt and issue menus share one property-based class.
                    fields = typeof(AbIMaterialRecIssSiteImport).GetProperties();
                    break;

                //ASSEMBLING
                case ABGeneral.AbMenuMaster.PROD_ASSEMBLING:
                case ABGeneral.AbMenuMaster.PROD_DISASSEMBLING:
                    fields = typeof(AbIProdAssemblingImport).GetProperties();
                    break;

                //JOBWORK
                case ABGeneral.AbMenuMaster.JOBWORK_ISSUE_JOBWORK:
                case ABGeneral.AbMenuMaster.JOBWORK_RECEIPT_JOBWORK:
                case ABGeneral.AbMenuMaster.JOBWORK_ISSUE_JOBWORK_INVOICING:
                case ABGeneral.AbMenuMaster.JOBWORK_RECEIPT_JOBWORK_INVOICING:
                    // All four jobwork issue and receipt menus, with and without invoicing, use
                    // the properties of AbIJobworkImport.
                    fields = typeof(AbIJobworkImport).GetProperties();
                    break;

                //ESTIMATE
                case ABGeneral.AbMenuMaster.ESTIMATE:
                    fields = typeof(AbIEstimateImport).GetFields();
                    break;

                //BANK STATEMENT
                case ABGeneral.AbMenuMaster.MENU_BANK_STATEMENT_OLD:
                case ABGeneral.AbMenuMaster.MENU_BANK_STATEMENT_NEW:
                    // The old and new bank statement menus produce identical columns from the same
                    // class.
                    fields = typeof(AbIBankStatementImport).GetFields();
                    break;

                //TIMESHEET
                case ABGeneral.AbMenuMaster.TIMESHEET:
                    fields = typeof(AbITimesheetImport).GetFields();
                    break;

                //POS INVOICE
                case ABGeneral.AbMenuMaster.POS_INVOICE:
                    fields = typeof(AbIPOSInvoiceImport).GetFields();
                    break;

                //EMPLOYEE HR
                case ABGeneral.AbMenuMaster.ATTENDANCE:
                    // Each HR menu (attendance, leave application, leave adjustment) has its own
                    // import class read by public fields.
                    fields = typeof(AbIAttendanceImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.LEAVE_APPLICATION:
                    fields = typeof(AbILeaveApplicationImport).GetFields();
                    break;
                case ABGeneral.AbMenuMaster.LEAVE_ADJUSTMENT:
                    fields = typeof(AbILeaveAdjustmentImport).GetFields();
                    break;
            }
            // A menu type matched by no case gets an empty list rather than null, so callers can
            // iterate the result without a null check.
            if (fields == null) {
                return new List<ABGeneral.ABExcelColumnMapping>();
            }
            List<ABGeneral.ABExcelColumnMapping> colListFA = new List<ABGeneral.ABExcelColumnMapping>();
            // Each public field (or property) of the chosen import type becomes one spreadsheet column. The
            // order follows what GetFields (GetProperties) returns, and reflection does not promise declaration
            // order. Anything that relies on column position should match by ab_col_name instead.
            foreach (MemberInfo field in fields) {
                // Only ab_col_name is set on each mapping; every other member keeps the value the
                // ABExcelColumnMapping constructor gives it.
                var col = new ABGeneral.ABExcelColumnMapping();
                // The column name is the member name exactly as declared, with its casing, so
                // matching against spreadsheet headers depends on that spelling.
                col.ab_col_name = field.Name;
                colListFA.Add(col);
            }
            return colListFA;
        }
    }
}
