/*
 * Builds the data behind a printed document or master record and returns it as JSON inside an
 * ABServiceRetObject. The print menu type picks a query subtype, and the comma-separated voucher
 * ids are rewritten as a quoted SQL list. The main query then runs against the static, support or
 * online database, depending on the type. The resulting DataSet is enriched with TDS and country
 * details, passed to ModifyDataset_PrintDocument, and grown with extra named tables chosen by
 * company setup and document type. The whole set, with schema, or only its first five tables is
 * then serialized. One error string, sErrorMsg, is reused by every fetch, and most fetches return
 * FAILURE as soon as it is non-blank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;
using System.ServiceModel.Web;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        #region Download Certificate
        #region Global_UseData_Services

        #region File_Download

        /// <summary>
        /// print_type is a raw int that only matters for the POS invoice, cheque-capable cash/bank
        /// and payment voucher cases, and it is cast to ABPrintType for
        /// ModifyDataset_PrintDocument. with_schema decides between full-dataset JSON and the five
        /// positional JSON slots at the end. voucher_id may hold several ids separated by commas.
        /// </summary>
        internal static ABServiceRetObject GetDocumentPrintData(APIExtendedData apiData, ABPrintMenuMaster vtype, string voucher_id, int print_type, bool with_schema)
        {
            // This object is filled with JSON and handed to ReturnOK only on the success path;
            // every early exit builds and returns a fresh object of its own instead.
            ABServiceRetObject oReturnObj = new ABServiceRetObject(APIReturnCode.FAILURE, "Error");
            // TRANSACTION_MENU is refused outright, before any setup lookup or query.
            if (vtype == ABPrintMenuMaster.TRANSACTION_MENU)
            {
                return new ABServiceRetObject(APIReturnCode.FAILURE_PARAMETER, "Invalid Input : master_type");
            }
            // Only null is refused here. An empty string passes and becomes the list '' after the
            // quoting loop below.
            if (voucher_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.FAILURE_PARAMETER, "Invalid Input : voucher_id");
            }
            try
            {
                // For SUBSCRIPTION_LICENSE these default setups are kept and never read, because
                // every later use sits inside the non-subscription block. They also stand where no
                // company is named (GetAllPrintFormat lays out every database's formats).
                AbIInventorySetup inventory_setup = new AbIInventorySetup();
                AbICompanyGeneralSetup general_setup = new AbICompanyGeneralSetup();
                if (vtype != ABPrintMenuMaster.SUBSCRIPTION_LICENSE)  //no inventory for subscription
                {
                    // If the company lookup returns null, the default-constructed setup is kept,
                    // so later reads of item_dimension_required, item_serialno_required and
                    // business_type still have an object to read.
                    inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData) ?? inventory_setup;
                    general_setup = ServerStatic.GetCompanyGeneralSetup(apiData) ?? general_setup;
                }
                // A vtype with no case below keeps None. CRM_DOWNLOAD_PARTNER_CERTIFICATE is one
                // of these; its branch further down names its own query and does not use iQuery.
                DataAccess.GetQuerySubType iQuery = DataAccess.GetQuerySubType.None;
                switch (vtype)
                {
                    // All of these share the invoice query. That subtype alone takes the extra
                    // join text for JOB_CANCEL, and it is one of the subtypes that get both the
                    // TDS update and the country update later.
                    case ABPrintMenuMaster.SALES_INVOICE:
                    case ABPrintMenuMaster.SALES:
                    case ABPrintMenuMaster.SALES_DEBIT_NOTE:
                    case ABPrintMenuMaster.SALES_CREDIT_NOTE:
                    case ABPrintMenuMaster.EXPORT_INVOICE:
                    case ABPrintMenuMaster.JOB_INVOICE:
                    case ABPrintMenuMaster.FNB_INVOICE:
                    case ABPrintMenuMaster.HOTEL_INVOICE:
                    case ABPrintMenuMaster.SERVICE_INVOICE:
                    case ABPrintMenuMaster.PO_INVOICE:
                    case ABPrintMenuMaster.JOB_CANCEL:
                    case ABPrintMenuMaster.JOBBER_PAYMENT:
                    case ABPrintMenuMaster.PURCHASE_INVOICE:
                    case ABPrintMenuMaster.PURCHASE_DEBIT_NOTE:
                    case ABPrintMenuMaster.PURCHASE_CREDIT_NOTE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Invoice;
                        break;
                    case ABPrintMenuMaster.JOBCARD:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Jobcard;
                        break;
                    case ABPrintMenuMaster.JOBCARD_MATERIAL:
                    case ABPrintMenuMaster.JOBCARD_EMPLOYEE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_JobcardMaterial;
                        break;
                    case ABPrintMenuMaster.PURCHASE_REQUISITION:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_PurchaseRequisition;
                        break;
                    case ABPrintMenuMaster.CRM_LEAD:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_CRMLead;
                        break;
                    case ABPrintMenuMaster.POS_SALES_INVOICE:
                        // The dispatch-detail variant is chosen only when print_type equals
                        // ABPrintType.POS_INVOICE_WITHDISPATCHDETAIL through GetHashCode. Any
                        // other print_type value gives the plain POS invoice query.
                        if (print_type == ABPrintType.POS_INVOICE_WITHDISPATCHDETAIL.GetHashCode())
                        {
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_POSInvoice_WithDispatchDetail;
                        }
                        else
                        {
                            //default.
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_POSInvoice;
                        }
                        break;
                    case ABPrintMenuMaster.CUSTOMER_MASTER:
                    case ABPrintMenuMaster.SUPPLIER_MASTER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_CustomerMaster;
                        break;
                    case ABPrintMenuMaster.SALES_PRICELIST:
                    case ABPrintMenuMaster.PURCHASE_PRICELIST:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_PriceList;
                        break;
                    case ABPrintMenuMaster.SALES_MARKETPLACE_INVOICE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_MarketPlace;
                        break;
                    case ABPrintMenuMaster.GST_ADJUSTMENT_VOUCHER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_GSTAdjustmentVoucher;
                        break;
                    case ABPrintMenuMaster.ITEM_MASTER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ItemMaster;
                        break;
                    case ABPrintMenuMaster.JOBWORK_PRODUCTION_RATE:
                    case ABPrintMenuMaster.JOBWORK_PRODUCTION_RATE_MDB:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_JobworkRate;
                        break;
                    case ABPrintMenuMaster.LEAVE_ENCASH_LEAVE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_LeaveEncashment;
                        break;
                    case ABPrintMenuMaster.EMPLOYEE_TIMESHEET:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Timesheet;
                        break;
                    case ABPrintMenuMaster.POS_RECEIPT_VOUCHER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_POSPaymentReceipt;
                        break;
                    case ABPrintMenuMaster.BILL_OF_MATERIAL:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_BillOfMaterial;
                        break;
                    case ABPrintMenuMaster.ITEM_ASSET:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_AssetItem;
                        break;
                    case ABPrintMenuMaster.INVENTORY_TO_ASSET:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_InventoryToAsset;
                        break;
                    case ABPrintMenuMaster.ASSET_FLOOR_TRANSFER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_AssetTransfer;
                        break;
                    case ABPrintMenuMaster.ASSET_TO_ITEM_TRANSFER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_AssetToInventory;
                        break;
                    case ABPrintMenuMaster.CRM_MANAGE_CONTACT:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_abCRM_ManageContact;
                        break;
                    case ABPrintMenuMaster.INTER_BRANCH_STOCK_TRANSFER:
                    case ABPrintMenuMaster.INTER_BRANCH_ORDER:
                    case ABPrintMenuMaster.INTER_BRANCH_INVOICE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_InterBranch;
                        break;
                    case ABPrintMenuMaster.SALES_ORDER:
                    case ABPrintMenuMaster.PURCHASE_ORDER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Order;
                        break;
                    case ABPrintMenuMaster.CONTRACT_EMP_REMARK:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_EmployeeRemark;
                        break;
                    case ABPrintMenuMaster.GST_ITC_REVERSAL:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_GSTITCReversal;
                        break;
                    case ABPrintMenuMaster.POS_ORDER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_POSOrder;
                        break;
                    case ABPrintMenuMaster.POS_ALTERATION_ORDER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_POSAlterationOrder;
                        break;
                    case ABPrintMenuMaster.POS_ALTERATION_DELIVERY:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_POSAlterationDelivery;
                        break;
                    case ABPrintMenuMaster.EMPLY_MASTER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Employee;
                        break;
                    case ABPrintMenuMaster.GST_OUTWARD_SUPPLY:
                    case ABPrintMenuMaster.STOCK_TRANSFER_CHALLAN:
                    case ABPrintMenuMaster.CONSIGNMENT_SALE_CHALLAN:
                    case ABPrintMenuMaster.INTER_BRANCH_DISPATCH_CHALLAN:
                    case ABPrintMenuMaster.DELIVERY_CHALLAN:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Dispatch;
                        break;
                    case ABPrintMenuMaster.CASH_PAYMENT:
                    case ABPrintMenuMaster.CASH_RECEIPT:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_CashBank;
                        break;
                    case ABPrintMenuMaster.BANK_PAYMENT:
                    case ABPrintMenuMaster.BANK_RECEIPT:
                    case ABPrintMenuMaster.AGENT_COMMISSION_VOUCHER:
                    case ABPrintMenuMaster.PAYMENT:
                        // For these four voucher kinds, a print_type matching BANK_CHEQUE switches
                        // to the cheque layout query. Every other value keeps the ordinary
                        // cash/bank query, which also receives the TDS update later.
                        if (print_type == ABPrintType.BANK_CHEQUE.GetHashCode())
                        {
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_CashBank_Cheque;
                        }
                        else
                        {
                            //default.
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_CashBank;
                        }
                        break;
                    case ABPrintMenuMaster.SALES_ESTIMATE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Estimate;
                        break;
                    case ABPrintMenuMaster.ITEM_WEIGHMENT:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ItemWeighment;
                        break;
                    case ABPrintMenuMaster.EXPENSE_JOURNAL:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ExpenseJournal;
                        break;
                    case ABPrintMenuMaster.JOURNAL_VOUCHER_CREDITNOTE:
                    case ABPrintMenuMaster.JOURNAL_VOUCHER:
                    case ABPrintMenuMaster.JOURNAL:
                    case ABPrintMenuMaster.CLOSING_VOUCHER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Journal;
                        break;
                    case ABPrintMenuMaster.POS_DAY_START_CLOSE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_POSDayStartClose;
                        break;
                    case ABPrintMenuMaster.STOCK_ADJUSTMENT_ISSUE:
                    case ABPrintMenuMaster.STOCK_ADJUSTMENT_RECEIPT:
                    case ABPrintMenuMaster.RESTAURANT_KOT:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_MaterialAdjustment;
                        break;
                    case ABPrintMenuMaster.GROSS_PROJECT_REQUEST:
                    case ABPrintMenuMaster.GROSS_PROJECT_BOQ:
                    case ABPrintMenuMaster.GROSS_PROJECT_CONSUMPTION:
                    case ABPrintMenuMaster.GROSS_PROJECT_CUSTOMERACCOUNT:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ProjectMaterial;
                        break;
                    case ABPrintMenuMaster.JOBWORK_RECEIPT:
                    case ABPrintMenuMaster.JOBWORK_ISSUE:
                    case ABPrintMenuMaster.MATERIAL_RECEIPT_CHALLAN:
                    case ABPrintMenuMaster.MATERIAL_ISSUE_CHALLAN:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_Jobwork_RecIss;
                        break;
                    case ABPrintMenuMaster.LEAVE_APPLICATION:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_LeaveApplication;
                        break;
                    case ABPrintMenuMaster.EXPENSE_CLAIM:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ExpenseClaim;
                        break;
                    case ABPrintMenuMaster.DEBIT_PDC:
                    case ABPrintMenuMaster.CREDIT_PDC:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_PDC;
                        break;
                    case ABPrintMenuMaster.END_OF_SERVICE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_EndOfService;
                        break;
                    case ABPrintMenuMaster.PAYMENT_VOUCHER:
                        // PAYMENT_VOUCHER uses its own cheque query for BANK_CHEQUE; otherwise it
                        // shares PrintDocument_PaymentReceipt with RECEIPT_VOUCHER below, which
                        // has no cheque alternative.
                        if (print_type == ABPrintType.BANK_CHEQUE.GetHashCode())
                        {
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_Payment_Cheque;
                        }
                        else
                        {
                            //default.
                            iQuery = DataAccess.GetQuerySubType.PrintDocument_PaymentReceipt;
                        }
                        break;
                    case ABPrintMenuMaster.RECEIPT_VOUCHER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_PaymentReceipt;
                        break;
                    case ABPrintMenuMaster.PRODUCTION_REQUEST:
                    case ABPrintMenuMaster.PRODUCTION_ISSUE:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_BOMProduction;
                        break;
                    case ABPrintMenuMaster.FLOOR_STOCK_ADJUSTMENT:
                    case ABPrintMenuMaster.FLOOR_STOCK_TRANSFER:
                    case ABPrintMenuMaster.RTV_TRANSFER:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_ProductionFloorMaterial;
                        break;
                    case ABPrintMenuMaster.TRANSFER_JOURNAL:
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_TransferJournal;
                        break;
                    case ABPrintMenuMaster.SUBSCRIPTION_LICENSE:
                        // This subtype is only run against the static database in the
                        // SUBSCRIPTION_LICENSE branch, which needs no company context.
                        iQuery = DataAccess.GetQuerySubType.PrintDocument_SubscriptionLicense;
                        break;
                }
                // One error string is passed as the out argument to every GetData call below, so
                // each check only sees the message left by the call just before it.
                string sErrorMsg = String.Empty;
                // The unquoted input is kept because the partner-certificate branch binds the id
                // as a string parameter instead of inserting the quoted list into the query.
                string sRawVoucherId = voucher_id;
                // Splitting on commas lets one call print several vouchers. Each piece is trimmed
                // of spaces and outer single quotes, its inner quotes are doubled, and it is
                // wrapped in quotes.
                string[] voucher_ids = voucher_id.Split(',');
                for (int v = 0; v < voucher_ids.Length; v++)
                {
                    // Worked example: the input " a1 ,'b'2' " splits into " a1 " and "'b'2' ".
                    // These become 'a1' and 'b''2', and the join below gives 'a1','b''2'.
                    voucher_ids[v] = "'" + voucher_ids[v].Trim().Trim('\'').Replace("'", "''") + "'";
                }
                // From here on voucher_id holds the quoted list, and that is the form every
                // ReplaceInQuery parameter and ModifyDataset_PrintDocument receive.
                voucher_id = String.Join(",", voucher_ids);
                DataSet dsMain = null;
                // The four branches below are mutually exclusive and each assigns dsMain. The
                // order matters, because the two JOBWORK_PRODUCTION_RATE types would otherwise
                // fall to the generic branch.
                if (vtype == ABPrintMenuMaster.SUBSCRIPTION_LICENSE)
                {
                    //directly fetch from master database. (no company connection will help.)
                    dsMain = DataAccess.GetData(null, DatabaseType.Static, iQuery,
                                                out sErrorMsg,
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                                );

                    // A non-blank message aborts at once with FAILURE and that message. The same
                    // pattern follows every required fetch in this method.
                    if (!String.IsNullOrWhiteSpace(sErrorMsg))
                        return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                }
                else if (vtype == ABPrintMenuMaster.CRM_DOWNLOAD_PARTNER_CERTIFICATE) // CRM Download Partner Certificate
                {
                    //Connect to deployment DB, i.e. CRM DB
                    dsMain = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.PrintDocument_CRM_DownloadPartnerCertificate,
                                                out sErrorMsg,
                                                new QueryParamML(ParamTypeML.String, sRawVoucherId.Trim().Trim('\''))
                                                );

                    // The certificate query runs on the support database with no apiData. A
                    // comma-separated input reaches it as a single string, because only the raw
                    // value with its outer quotes and spaces removed is bound.
                    if (!String.IsNullOrWhiteSpace(sErrorMsg))
                        return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                }
                else if (vtype == ABPrintMenuMaster.JOBWORK_PRODUCTION_RATE ||  // print menu for jobwork production rate
                    vtype == ABPrintMenuMaster.JOBWORK_PRODUCTION_RATE_MDB) // print menu for jobwork production rate MDB
                {
                    // The production-rate query takes no voucher id at all, only enterprise,
                    // company and the numeric menu type from vtype.GetHashCode(), so the ids
                    // supplied by the caller do not narrow it.
                    dsMain = DataAccess.GetData(apiData, DatabaseType.Online, iQuery,
                                                out sErrorMsg,
                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode())
                                                );

                    if (!String.IsNullOrWhiteSpace(sErrorMsg))
                        return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                }
                else if (iQuery == DataAccess.GetQuerySubType.PrintDocument_Invoice)
                {
                    // This text is inserted into the invoice query as its fourth parameter. For
                    // every vtype except JOB_CANCEL it stays empty and the query gets no
                    // jobber_consumption_amount column.
                    string sQueryMainJoin = "";//552.0 for finding jobber_consumption_amount
                    if (vtype == ABPrintMenuMaster.JOB_CANCEL)
                    {
                        // Both versions sum tr_jobber_consumption_detail amounts for the parent
                        // voucher. They differ only in how the parent vid is found: the MDB
                        // version looks it up in tr_linkage through det.id, while the other reads
                        // tr_linkage.parent_vid directly.
                        if (offlineparameters.isMDBDataModeforService())
                        {
                            sQueryMainJoin = " ,(select sum(amount) from tr_jobber_consumption_detail where company_id = @1 and vid = (select parent_vid from tr_linkage where detail_id = det.id)) as jobber_consumption_amount ";
                        }
                        else
                        {
                            //552.0 jobber_consumption_amount
                            sQueryMainJoin = " ,(select sum(amount) from tr_jobber_consumption_detail where company_id = @1 and vid = tr_linkage.parent_vid) as jobber_consumption_amount ";
                        }
                    }
                    // Parameter order is enterprise, company, quoted voucher list, then join text.
                    // The invoice query is the only one here that receives four parameters.
                    dsMain = DataAccess.GetData(apiData, DatabaseType.Online, iQuery,
                                                out sErrorMsg,
                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id),
                                                 new QueryParamML(ParamTypeML.ReplaceInQuery, sQueryMainJoin)//qry
                                                );

                    if (!String.IsNullOrWhiteSpace(sErrorMsg))
                        return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                }
                else
                {
                    // All remaining subtypes, including None for any vtype without a case, use the
                    // three-parameter form: enterprise, company and the quoted voucher list.
                    dsMain = DataAccess.GetData(apiData, DatabaseType.Online, iQuery,
                                               out sErrorMsg,
                                               new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                               new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                               new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                               );

                    if (!String.IsNullOrWhiteSpace(sErrorMsg))
                        return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                }

                // UpdateTDSInfo is given dsMain with tds_section_id as the source column and
                // tds_section_name as the column to fill; the other column-name arguments are
                // empty. It runs only for these five query subtypes.
                if (iQuery == DataAccess.GetQuerySubType.PrintDocument_CustomerMaster ||
                        iQuery == DataAccess.GetQuerySubType.PrintDocument_Invoice ||
                        iQuery == DataAccess.GetQuerySubType.PrintDocument_ExpenseJournal ||
                        iQuery == DataAccess.GetQuerySubType.PrintDocument_PaymentReceipt ||
                        iQuery == DataAccess.GetQuerySubType.PrintDocument_CashBank)
                {
                    //451.0 getting tax % and tax name for tds info.
                    FABDataService.UpdateTDSInfo(apiData, dsMain, "tds_section_id", "", "", "tds_section_name", "");
                }

                if (iQuery == DataAccess.GetQuerySubType.PrintDocument_Invoice ||
                    iQuery == DataAccess.GetQuerySubType.PrintDocument_Dispatch ||
                    iQuery == DataAccess.GetQuerySubType.PrintDocument_Order ||
                    iQuery == DataAccess.GetQuerySubType.PrintDocument_Estimate)
                {
                    // Each AbIIDValue pair names the same column twice, so UpdateCountryInfo works
                    // on wh_country, billing_country_name and shipping_country_name in place. This
                    // applies to invoice, dispatch, order and estimate prints only.
                    FABDataService.UpdateCountryInfo(dsMain, new List<AbIIDValue>()
                    {
                        new AbIIDValue("wh_country", "wh_country"),
                        new AbIIDValue("billing_country_name", "billing_country_name"),
                        new AbIIDValue("shipping_country_name", "shipping_country_name"),
                    });
                }
                

                //Modify logic operation on fetched dataset
                ModifyDataset_PrintDocument(apiData, dsMain, vtype, (ABPrintType) print_type, iQuery, voucher_id);

                //nine noon table.
                dsMain.Tables[0].TableName = "MainData";

                // The enrichment below runs after Tables[0] has passed through
                // ModifyDataset_PrintDocument and been renamed MainData. Lookups by that name
                // below depend on the rename coming first. Subscription licences skip all of it
                // and keep only their main table.
                if (vtype != ABPrintMenuMaster.SUBSCRIPTION_LICENSE)
                {
                    //add item master dimension detail
                    if (inventory_setup.item_dimension_required &&
                        vtype != ABPrintMenuMaster.CRM_MANAGE_CONTACT)
                    {
                        // The dimension table is fetched only when the company requires item
                        // dimensions, and never for CRM_MANAGE_CONTACT prints.
                        DataSet dsDim = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_DimensionDetailData,
                                          out sErrorMsg,
                                          new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                          new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                          new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                          );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        // Copy is needed because a DataTable can belong to only one DataSet;
                        // adding dsDim's own table to dsMain would throw. The same applies to
                        // every Tables[0].Copy() below.
                        dsMain.Tables.Add(dsDim.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "DimensionDetailData";

                        //552.0 for counting dimension, if there are multi rows
                        if (offlineparameters.isMDBDataModeforService())
                        {
                            // MainData is changed only in MDB mode, and only when MainData already
                            // has dimension_detail and detail_id columns and both tables have
                            // rows. Otherwise the DimensionDetailData table is added but nothing
                            // is merged.
                            if (dsMain.Tables["MainData"].Columns.Contains("dimension_detail") &&
                                dsMain.Tables["MainData"].Columns.Contains("detail_id") &&
                                dsMain.Tables["MainData"].Rows.Count > 0 && dsMain.Tables["DimensionDetailData"].Rows.Count > 0)
                            {
                                // The map groups dimension rows by detail_id so that each main row
                                // gets all its dimensions as one string.
                                Dictionary<string, string> dimdet_dic = new Dictionary<string, string>();
                                foreach (DataRow row in dsMain.Tables["DimensionDetailData"].Rows)
                                {
                                    string det_id = ABConvert.ToString(row["detail_id"]);
                                    if (!dimdet_dic.ContainsKey(det_id))
                                    {
                                        dimdet_dic.Add(det_id, string.Empty);
                                    }

                                    // Worked example: two dimension rows for detail 7, with 10,5,2
                                    // and 4,4,1, build "10 X 5 X 2,4 X 4 X 1,". The trailing comma
                                    // is kept.
                                    dimdet_dic[det_id] += ABConvert.ToString(row["length"]) + " X " + ABConvert.ToString(row["breadth"]) + " X " + ABConvert.ToString(row["height"]) + ",";
                                }

                                // Main rows whose detail_id has no dimension rows keep whatever
                                // dimension_detail value the main query returned.
                                foreach (DataRow row in dsMain.Tables["MainData"].Rows)
                                {
                                    string search_det_id = ABConvert.ToString(row["detail_id"]);
                                    if (dimdet_dic.ContainsKey(search_det_id))
                                    {
                                        row["dimension_detail"] = dimdet_dic[search_det_id];
                                    }
                                }
                            }
                        }
                    }
                    //optical detail
                    if (general_setup.business_type == ABBusinessType.OPTICAL_SHOP && vtype != ABPrintMenuMaster.CRM_MANAGE_CONTACT)
                    {
                        // Optical shops get an OpticalDetailData table, again for every type
                        // except CRM_MANAGE_CONTACT.
                        DataSet dsDim = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_OpticalData,
                                          out sErrorMsg,
                                          new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                          new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                          new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                          );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        dsMain.Tables.Add(dsDim.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "OpticalDetailData";
                    }
                    //jwellery detail
                    if (general_setup.business_type == ABBusinessType.JEWELLERY_SHOP)
                    {
                        // Unlike the optical and dimension steps, the jewellery table is added for
                        // every non-subscription type, CRM_MANAGE_CONTACT included.
                        DataSet dsDim = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_Jwellery,
                                          out sErrorMsg,
                                          new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                          new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                          new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                          );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        dsMain.Tables.Add(dsDim.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "JwelleryDetail";
                    }


                    //adding finaincal posting information.
                    if (ABConvertBusiness.ToWorkFlowType(vtype.GetHashCode()) == AbMenuWorkFlowType.TRANSACTION &&
                        ABConvertBusiness.ToModuleType((AbMenuMaster) vtype.GetHashCode()) != AbModules.PAYROLL)
                    {
                        // Posting rows are added only for documents whose workflow type is
                        // TRANSACTION and whose module is not PAYROLL. Both tests convert vtype
                        // through its numeric value into the AbMenuMaster mapping.
                        DataSet dsFinn = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_FinacialPosting,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        // UpdateMenuString is given MainData with the column names
                        // voucher_type_name and vtype. It runs before the posting table is added,
                        // so Tables[0] is still MainData here.
                        UpdateMenuString(apiData, dsMain.Tables[0], "voucher_type_name", "vtype"); //591.0 vtype
                        dsMain.Tables.Add(dsFinn.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "FinacialPostingData";
                    }


                    //added company informations, as a separate table.
                    bool bPrintDocumentAttachment = false;//590.0
                    // Company details are added for any transaction-workflow type and for the
                    // item, bill-of-material, customer and supplier masters, even when no
                    // financial posting table was added.
                    if (ABConvertBusiness.ToWorkFlowType(vtype.GetHashCode()) == AbMenuWorkFlowType.TRANSACTION ||
                        vtype == ABPrintMenuMaster.ITEM_MASTER ||
                        vtype == ABPrintMenuMaster.BILL_OF_MATERIAL ||
                        vtype == ABPrintMenuMaster.CUSTOMER_MASTER ||
                        vtype == ABPrintMenuMaster.SUPPLIER_MASTER) //591.0 vtype ||
                    {
                        // This call may also fill sErrorMsg, and the value it leaves behind is
                        // only read by the check just below.
                        DataTable _dtCompData = GetCompanyPrintData(apiData, (AbMenuMaster) vtype.GetHashCode(), voucher_id, out sErrorMsg); //591.0 vtype
                        // Unlike the fetches around it, an error or a null table here does not end
                        // the call; CompanyData is just left out, and the attachment flag stays
                        // false.
                        if (String.IsNullOrWhiteSpace(sErrorMsg) &&
                            _dtCompData != null)
                        {
                            dsMain.Tables.Add(_dtCompData.Copy());
                            //nine noon table.
                            dsMain.Tables[dsMain.Tables.Count - 1].TableName = "CompanyData";

                            //590.0 print_document_attachment
                            if (_dtCompData.Rows.Count > 0)
                            {
                                // Only the first company row decides the flag, and only a value of
                                // exactly 1 turns attachment printing on.
                                bPrintDocumentAttachment = ABConvert.ToInt32(_dtCompData.Rows[0]["print_document_attachment"]) == 1;
                            }
                        }
                    }

                    //590.0 adding print_document_attachment image data.
                    if (bPrintDocumentAttachment)
                    {
                        // An attachment table is fetched only when CompanyData was added and its
                        // flag was 1. As with company data, a failure here only omits the
                        // DocumentAttachment table.
                        DataTable _dtData = GetPrintDocumentAttachment(apiData, voucher_id, out sErrorMsg);
                        if (String.IsNullOrWhiteSpace(sErrorMsg) &&
                            _dtData != null)
                        {
                            dsMain.Tables.Add(_dtData.Copy());
                            //nine noon table.
                            dsMain.Tables[dsMain.Tables.Count - 1].TableName = "DocumentAttachment";
                        }
                    }


                    //ItemMaster Barcode print detail
                    if (isBarcodePrintDetailApplicable(apiData, vtype))
                    {
                        // isBarcodePrintDetailApplicable decides, from apiData and vtype, whether
                        // the barcode table is needed.
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_BarcodeDetailData,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        // The copy keeps the fetched columns; the row clear leaves an empty table
                        // of the same shape, ready to receive the repeated rows.
                        DataTable dtExtn = dsMulti.Tables[0].Copy();
                        //need to duplicate the detail as per qty (i.e barcode qty).
                        dtExtn.Rows.Clear();
                        foreach (DataRow row in dsMulti.Tables[0].Rows)
                        {
                            // Each source row is repeated qty times, so one label row prints per
                            // unit. A row with qty 3 becomes three identical rows, and a qty of 0
                            // or below adds none.
                            int qty = ABConvert.ToInt32(row["qty"]);
                            for (int i = 1; i <= qty; i++)
                            {
                                DataRow dr_extn = dtExtn.NewRow();
                                dr_extn.ItemArray = row.ItemArray;
                                dtExtn.Rows.Add(dr_extn);
                            }
                        }

                        // dtExtn is already a standalone copy owned by no DataSet, so it can be
                        // added without another Copy.
                        dsMain.Tables.Add(dtExtn);
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "BarcodeDetailData";
                    }

                    //adding multidetail
                    //390 serial no print
                    if (inventory_setup.item_serialno_required)
                    {
                        // Serial-number detail is fetched only when the company requires serial
                        // numbers and the document is one of these thirteen types.
                        if (vtype == ABPrintMenuMaster.STOCK_ADJUSTMENT_RECEIPT ||
                            vtype == ABPrintMenuMaster.POS_SALES_INVOICE ||
                            vtype == ABPrintMenuMaster.SALES_INVOICE ||
                            vtype == ABPrintMenuMaster.SALES ||
                            vtype == ABPrintMenuMaster.EXPORT_INVOICE ||
                            vtype == ABPrintMenuMaster.JOB_INVOICE ||
                            vtype == ABPrintMenuMaster.SERVICE_INVOICE ||
                            vtype == ABPrintMenuMaster.GST_OUTWARD_SUPPLY ||
                            vtype == ABPrintMenuMaster.BILL_OF_MATERIAL_DIRECT_ENTRY ||
                            vtype == ABPrintMenuMaster.JOBWORK_ISSUE ||
                            vtype == ABPrintMenuMaster.JOBWORK_RECEIPT ||
                            vtype == ABPrintMenuMaster.MATERIAL_RECEIPT_CHALLAN ||
                            vtype == ABPrintMenuMaster.MATERIAL_ISSUE_CHALLAN)
                        {
                            // BILL_OF_MATERIAL_DIRECT_ENTRY reads the raw-material variant of the
                            // multi-detail query; every other listed type reads the plain one.
                            // Either result is named MultiDetailData.
                            DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online,
                                           (vtype == ABPrintMenuMaster.BILL_OF_MATERIAL_DIRECT_ENTRY ? DataAccess.GetQuerySubType.PrintDocument_MultiDetailDataRawMaterial : DataAccess.GetQuerySubType.PrintDocument_MultiDetailData),
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                            if (!String.IsNullOrWhiteSpace(sErrorMsg))
                                return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                            dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                            //nine noon table.
                            dsMain.Tables[dsMain.Tables.Count - 1].TableName = "MultiDetailData";

                            //552.0 for counting multi detail, if there are multi rows
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                // As with dimensions, the merge into MainData happens only in MDB
                                // mode, when MainData has both multi_detail and detail_id columns
                                // and both tables have rows.
                                if (dsMain.Tables["MainData"].Columns.Contains("multi_detail") &&
                                    dsMain.Tables["MainData"].Columns.Contains("detail_id") &&
                                    dsMain.Tables["MainData"].Rows.Count > 0 && dsMain.Tables["MultiDetailData"].Rows.Count > 0)
                                {
                                    Dictionary<string, string> multidet_dic = new Dictionary<string, string>();
                                    foreach (DataRow row in dsMain.Tables["MultiDetailData"].Rows)
                                    {
                                        string det_id = ABConvert.ToString(row["detail_id"]);
                                        if (!multidet_dic.ContainsKey(det_id))
                                        {
                                            multidet_dic.Add(det_id, string.Empty);
                                        }

                                        // Worked example: value_1 values "S1" and "S2" under the
                                        // same detail_id produce "S1,S2," in that main row's
                                        // multi_detail.
                                        multidet_dic[det_id] += ABConvert.ToString(row["value_1"]) + ",";
                                    }

                                    foreach (DataRow row in dsMain.Tables["MainData"].Rows)
                                    {
                                        string search_det_id = ABConvert.ToString(row["detail_id"]);
                                        if (multidet_dic.ContainsKey(search_det_id))
                                        {
                                            row["multi_detail"] = multidet_dic[search_det_id];
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This runs for every BILL_OF_MATERIAL_DIRECT_ENTRY print, whether or not
                    // serial numbers are required, and adds the plain multi-detail query under the
                    // name MultiDetailDataRawMaterial.
                    if (vtype == ABPrintMenuMaster.BILL_OF_MATERIAL_DIRECT_ENTRY)
                    {
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_MultiDetailData,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "MultiDetailDataRawMaterial";
                    }
                    //POS tender detail
                    if (vtype == ABPrintMenuMaster.POS_SALES_INVOICE)
                    {
                        // POS invoices always get a TenderData table, whatever print_type chose
                        // for the main query.
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_TenderData,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "TenderData";
                    }

                    //bundle_detail for bundle trasaction
                    if (ABConvertBusiness.IsBundleCase((AbMenuMaster) vtype.GetHashCode()))
                    {
                        // IsBundleCase is checked first. The order-based branch below is reached
                        // only when it returns false, so at most one BundleDetailData table is
                        // ever added.
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_BundleDetailData,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);

                        dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "BundleDetailData";
                    }
                    //no bundle detail.
                    else if (vtype == ABPrintMenuMaster.SALES_ORDER ||
                        vtype == ABPrintMenuMaster.PURCHASE_ORDER)
                    {
                        // For sales and purchase orders, the item-based bundle query runs only
                        // when show_bundle_detail is set. That flag is read from a fresh
                        // GetCompanyInventorySetup call rather than from inventory_setup.
                        if (ServerStatic.GetCompanyInventorySetup(apiData).show_bundle_detail)
                        {
                            DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_BundleDetailDataItemBased,
                                              out sErrorMsg,
                                              new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                              new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                              new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                              );

                            if (!String.IsNullOrWhiteSpace(sErrorMsg))
                                return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                            dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                            //nine noon table.
                            dsMain.Tables[dsMain.Tables.Count - 1].TableName = "BundleDetailData";
                        }
                    }

                    //for Jobwork Issue & Jobwork Receipt
                    if (vtype == ABPrintMenuMaster.JOBWORK_ISSUE || vtype == ABPrintMenuMaster.JOBWORK_RECEIPT)
                    {
                        // Jobwork issue and receipt prints add a JobworkConsuption table, whose
                        // name keeps this spelling.
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_JobworkConsuption,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);


                        dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "JobworkConsuption";
                    }

                    if (vtype == ABPrintMenuMaster.EMPLY_MASTER) //for employee
                    {
                        // The employee salary query takes the current server time as its date, so
                        // the same employee can print different salary rows on different days.
                        DataSet dsMulti = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_EmployeeSalary,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id),//sub qry not inc
                                           new QueryParamML(ParamTypeML.Date, DateTime.Now)
                                           );

                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);


                        dsMain.Tables.Add(dsMulti.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "SalaryData";

                        //fetching the payroll posting period based on the executed date.
                        DataSet dsPost = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PrintDocument_EmployeePosting,
                                           out sErrorMsg,
                                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id),//sub qry not inc
                                           new QueryParamML(ParamTypeML.Date, DateTime.Now)
                                           );

                        // The posting-period query also uses DateTime.Now. A failure here returns
                        // FAILURE even though SalaryData has already been added to dsMain.
                        if (!String.IsNullOrWhiteSpace(sErrorMsg))
                            return new ABServiceRetObject(APIReturnCode.FAILURE, sErrorMsg);
                        dsMain.Tables.Add(dsPost.Tables[0].Copy());
                        //nine noon table.
                        dsMain.Tables[dsMain.Tables.Count - 1].TableName = "PostingData";
                    }
                }

                // With a schema, the whole DataSet, every named table included, goes into
                // JsonDataTable together with its schema, so table names matter to the reader.
                if (with_schema)
                {
                    //adding schema.
                    oReturnObj.WriteDatasetSchema(dsMain);

                    //getting data in json format
                    oReturnObj.JsonDataTable = ABConvert.ClassToJson(dsMain);
                }
                else
                {
                    // Without a schema, tables are mapped by position into five fixed slots, from
                    // JsonDataTable through JsonDataTableExtn4. Which table lands in which slot
                    // depends on which optional tables were added before it, and any table past
                    // the fifth is not sent.
                    if (dsMain.Tables.Count >= 1)
                    {
                        oReturnObj.JsonDataTable = ABConvert.DataTableToJSon(dsMain.Tables[0]);
                    }

                    if (dsMain.Tables.Count >= 2)
                    {
                        oReturnObj.JsonDataTableExtn = ABConvert.DataTableToJSon(dsMain.Tables[1]);
                    }

                    if (dsMain.Tables.Count >= 3)
                    {
                        oReturnObj.JsonDataTableExtn2 = ABConvert.DataTableToJSon(dsMain.Tables[2]);
                    }

                    if (dsMain.Tables.Count >= 4)
                    {
                        oReturnObj.JsonDataTableExtn3 = ABConvert.DataTableToJSon(dsMain.Tables[3]);
                    }

                    if (dsMain.Tables.Count >= 5)
                    {
                        oReturnObj.JsonDataTableExtn4 = ABConvert.DataTableToJSon(dsMain.Tables[4]);
                    }
                }
                // Reached only when no required fetch failed; the filled oReturnObj is passed to
                // ReturnOK, which builds the reply.
                return AbGeneralFunction.ReturnOK(oReturnObj);
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try, including one raised by a query helper or
                // by ModifyDataset_PrintDocument, is logged here with vtype appended to its
                // message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message + " " + vtype.ToString());
                // The caller receives FAILURE with the method name and the exception message on
                // separate lines; no partial dataset is returned.
                return new ABServiceRetObject(APIReturnCode.FAILURE, "API: GetDocumentPrintData" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #endregion
        #endregion

    }
}
