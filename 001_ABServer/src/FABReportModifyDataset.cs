/*
 * Reshapes a report's query result in place before it is returned. The method first makes sure
 * every table has the RowType, voucher_id and ZoomType columns. It then inserts party-ledger
 * opening rows when needed and updates descriptions. Next comes a switch on the query sub-type and
 * then a second switch on the menu report type, and each case hands the DataSet to its own
 * transformer. Last, row types, a Nepali date column and calculated fields are applied to every
 * report. A few branches also attach extra table data to the result, and any exception is logged
 * and turned into a failure result.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// The DataSet is modified in place, not copied. The filter values are read as strings and
        /// converted where they are used, so a missing or non-numeric flag simply yields a value
        /// that does not equal 1. The parameters list is passed on only to
        /// ModifyDataset_BOMProduction. On success the result carries a success code and an empty
        /// message.
        /// </summary>
        internal static ABServiceRetObject ModifyDataset(APIExtendedData apiData, AbMenuMaster ReportType, AbIReportFilter filter_data, DataAccess.GetQuerySubType QueryType, DataSet ds, List<QueryParamML> parameters)
        {
            // This one instance is returned on success. Most branches leave it untouched; only the
            // columnar stock trial, tender-wise-with-item and month-wise ageing branches assign
            // JsonDataTableExtn on it.
            ABServiceRetObject retData = new ABServiceRetObject(APIReturnCode.success, "");

            // Everything, including the column preparation, runs inside this try, so a failure in
            // any helper becomes a fail result instead of an exception to the caller. Changes
            // already made to ds before the failure stay in it.
            try
            {
                // Every table, not only the first, gets the three helper columns whatever the
                // query selected. The Contains checks stop Add from throwing a duplicate-name
                // exception when the query already returned a column of that name. Columns added
                // by name alone get the string type.
                foreach (DataTable dt in ds.Tables)
                {
                    if (!dt.Columns.Contains("RowType"))
                        dt.Columns.Add("RowType");
                    if (!dt.Columns.Contains("voucher_id"))
                        dt.Columns.Add("voucher_id");
                    if (!dt.Columns.Contains("ZoomType"))
                        dt.Columns.Add("ZoomType");
                }

                // This runs before UpdateDescriptionColumn and before the switch below. The
                // Rpt_PartyLedger branch of that switch therefore works on a dataset that already
                // holds the inserted opening rows.
                if (QueryType == DataAccess.GetQuerySubType.Rpt_PartyLedger)
                    ModifyDataset_PartyLedgerInsertOpening(ds, filter_data);

                // This runs for every query type. The description flag is true only when
                // chk_misc_2 converts to exactly 1; for example "1" gives true, while "0" or an
                // empty value gives false.
                UpdateDescriptionColumn(ReportType, ds, ABConvert.ToInt32(filter_data.chk_misc_2.value) == 1);

                // The offline-mode flag is read once here but used by only two production branches
                // below: the linkage-based job-work report and the production register.
                bool offlinedb = offlineparameters.isMDBDataModeforService();

                // A query sub-type with no case here passes through unchanged apart from the
                // common steps before and after the switch. Empty case labels stacked together
                // share the handling of the last label in the group.
                switch (QueryType)
                {
                    #region Ledger Reports

                    // Changes touch only the first table. Each CRLF pair in description becomes an
                    // HTML line break. A lone "\n" or "\r" is left as is, and since this runs
                    // after UpdateDescriptionColumn it acts on the updated text.
                    case DataAccess.GetQuerySubType.Rpt_LogMisc:
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                dr["description"] = ABConvert.ToString(dr["description"]).Replace("\r\n", "<br>");
                            }
                        }
                        break;

                    case DataAccess.GetQuerySubType.Rpt_SerialNoInwardVsOutward:
                        // The chk_misc_1 filter, converted to an integer, selects the mode: 1
                        // passes true and any other value passes false.
                        ModifyDataset_SerialNoInwardVsOutward(apiData, ds, ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1 ? true : false);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_SMSLog:
                        ModifyDataset_SMSLog(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MaterialReqPlanningCustom:
                        ModifyDataset_MaterialReqPlanningCustom(filter_data, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_BatchDetailWiseStockBalance:
                        {
                            // The two column names are passed by name, so the transformer works on
                            // whichever columns of ds carry these exact names.
                            ModifyDataset_MfgExpDateAsPerSetup(apiData, ds, "manufacturing_date", "expiry_date");
                        }
                        break;

                    case DataAccess.GetQuerySubType.Rpt_CVCurrencyFluctuationGainLossRealised:
                        ModifyDataset_CVCurrencyFluctuationGainLossRealised(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_DispatchVsInvoice:
                        ModifyDataset_DispatchVsInvoice(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MissingVoucherRegister:
                        ModifyDataset_MissingVoucherRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_YearWiseSalesColletion:
                        // Both the dataset and the menu report type are passed, so the same query
                        // sub-type can be shaped differently per menu entry.
                        ModifyDataset_YearWiseSalesColletion(ds,ReportType);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_CVCurrencyFluctuationGainLossAcrued:
                        ModifyDataset_CVCurrencyFluctuationGainLossAccrued(ds, ReportType);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_VoucherTypewisePartySummary:
                        ModifyDataset_VoucherTypewisePartySummary(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_InvestmentGainLossStatment:
                        ModifyDataset_InvestmentGainLossStatment(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_DepreciationSchedule:
                        // This is one of the few ledger-region transformers that also receives the
                        // API context and the whole filter.
                        ModifyDataset_DepreciationSchedule(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_BudgetVsActual:
                        ModifyDataset_BudgetVsActual(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_AttributeBasedAnalyses:
                        ModifyDataset_AttributeBasedAnalyses(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PartyTransactionTypeWiseLedger:
                        // Arguments follow the order used by every UpdateBalanceColumn call in
                        // this method: first the identifying column, then the per-row value
                        // column, then the column that receives the balance.
                        UpdateBalanceColumn(ds, "ID", "Net", "Balance");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PurchaseRegisterCustom:
                        ModifyDataset_PurchaseRegisterCustom(ds);
                        break;

                    // All four outstanding variants share one path. The outstanding step runs
                    // first with period_to parsed from its string form. Then the local-currency
                    // and foreign-currency running columns are computed separately, each keyed by
                    // party_id, so the running values see the rows as already changed by the
                    // outstanding step.
                    case DataAccess.GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingSubPartyLevel:
                    case DataAccess.GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingPartyLevel:
                    case DataAccess.GetQuerySubType.Rpt_GroupCustomerVendorBillwiseOutstandingSubPartyLevel:
                    case DataAccess.GetQuerySubType.Rpt_GroupCustomerVendorBillwiseOutstandingPartyLevel:

                        ModifyDataset_CustomerVendorBillwiseOutstanding(ds, ReportType, ABConvert.ToDateTimeFromString(filter_data.period_to.value));
                        ModifyDataset_RunningBalance(ds, new List<string> { "party_id" }, "outstanding_lc", "outstanding_lc_running");
                        ModifyDataset_RunningBalance(ds, new List<string> { "party_id" }, "outstanding_fc", "outstanding_fc_running");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_RatioAnalysis:
                        ModifyDatasetRatioAnalysis(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockSummary:
                        ModifyDatasetStockSummary(apiData, ReportType, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_OpeningBalanceSheetSubLedger:
                        ModifyDatasetOpeningBalanceSheetSubLedger(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockAgeing:
                        // The as-on date for ageing is the period_to filter converted with
                        // ToDateTime, not the ToDateTimeFromString parser used by the outstanding
                        // and GST branches.
                        ModifyDatasetStockAgeing(apiData, ds, ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockAgeingAttributeWise:
                        ModifyDatasetStockAgeingAttributeWise(apiData, ds, ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_LoanInterestDetail:
                        // The detail step always runs for this query type. The summary step is
                        // added only for the debtors/creditors summary menu entry, and it runs
                        // second on the same dataset, so it works on the detail step's output.
                        ModifyDatasetLoanInterestDetail(ds, ABConvert.ToDateTime(filter_data.period_to.value));
                        if (ReportType == AbMenuMaster.Rpt_LoanInterestSummary_DebtorsCreditors)
                            ModifyDatasetLoanInterestSummary(apiData, ds, ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_POSSalesRegisterTenderWise:
                        ModifyDatasetPOSSalesRegisterTenderWise(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_POSDayStartCloseRegister:
                        ModifyDatasetPOSDayStartCloseRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_POSSalesRegisterTenderWiseWithItem:
                        // This replaces any extension data on retData with what the transformer
                        // returns.
                        retData.JsonDataTableExtn = ModifyDatasetPOSSalesRegisterTenderWiseWithItem(apiData, ds);
                        break;

                    // Four invoice register variants share one transformer. The menu report type
                    // and both period bounds are passed so it can tell the variants and the date
                    // range apart.
                    case DataAccess.GetQuerySubType.Rpt_InvoiceRegister:
                    case DataAccess.GetQuerySubType.Rpt_InvoiceRegisterWithBundleDetail:
                    case DataAccess.GetQuerySubType.Rpt_InvoiceRegisterWithSerialNo:
                    case DataAccess.GetQuerySubType.Rpt_InvoiceRegisterWithDimension:
                        ModifyDatasetInvoiceRegister(apiData, ds, ReportType, ABConvert.ToDateTime(filter_data.period_from.value), ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_DispatchRegister:
                        // The two table-name strings tell the attribute step which header and
                        // detail tables to read; the other arguments match the invoice register
                        // call above.
                        ModifyDatasetAddAttribute(apiData, ds, "tr_delivery", "tr_delivery_detail", ABConvert.ToDateTime(filter_data.period_from.value), ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_InvoiceBillSummary:
                        ModifyDatasetInvoiceSummary(ds);
                        break;
                    // The month-wise stock trial gets the whole filter rather than single
                    // converted values.
                    case DataAccess.GetQuerySubType.Rpt_StockTrial_MonthWise:
                        ModifyDataset_StockTrial_Monthwise(ds, filter_data);
                        break;

                    // Three trial-balance-style query types share this block. For example, a group
                    // trial balance with skip_zero "1" skips the ledger insertion but still gets
                    // the roll-up with the skip flag set to true.
                    case DataAccess.GetQuerySubType.Rpt_Month_Locationwisetrial:
                    case DataAccess.GetQuerySubType.Rpt_Monthwise_Trial_Columnar:

                    case DataAccess.GetQuerySubType.Rpt_TrialBalance:
                        {
                            // Ledgers with no transactions are inserted only for group trial
                            // balances that keep zero rows. They are inserted before the roll-up
                            // below, so they take part in it. skip_zero is compared as the exact
                            // string "1", unlike the chk_misc flags, which are converted to
                            // integers.
                            if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupTrialBalance) && filter_data.skip_zero.value != "1")
                                InsertLedgerWithoutTransaction(apiData, ds);
                            // Six amount columns are passed to the roll-up. Both flags come from
                            // the filter: skip_zero as a string compare and chk_misc_1 as an
                            // integer equal to 1.
                            UpdateLedgerGroupBalance(ds, filter_data.skip_zero.value == "1", (ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1), new List<string> { "OpeningDebit", "OpeningCredit", "ClosingDebit", "ClosingCredit", "DuringDebit", "DuringCredit" });
                            // This runs after the roll-up, so it works on the rolled-up group
                            // amounts.
                            UpdateTrialBalanceOpeningClosing(ds);

                            // The sub-ledger level is added last, after the group roll-up and the
                            // opening/closing update, and only for group trial balances.
                            if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupTrialBalance))
                                InsertSubLedgerLevelInTrialBalance(apiData, ds, filter_data);
                        }
                        break;

                    case DataAccess.GetQuerySubType.Rpt_BarcodeRegister:
                        // The barcode register gets the API context and the full filter.
                        ModifyDataset_BarcodeRegister(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_BalanceSheet:
                    case DataAccess.GetQuerySubType.Rpt_GroupBalanceSheet:
                        {
                            // Profit is put into the dataset before the group roll-up, so that the
                            // Closing totals include it (on a balance sheet; a profit and loss
                            // statement's stands apart, added to its side below).
                            ModifyDatasetBalanceSheetForProfit(apiData, ReportType, ds, filter_data);
                            // Only the Closing column is rolled up here, unlike the six
                            // debit/credit columns rolled up for trial balances.
                            UpdateLedgerGroupBalance(ds, filter_data.skip_zero.value == "1", (ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1), new List<string> { "Closing" });

                            // Profit-variant group reports, the two-sided profit and loss forms and
                            // the offset-ledger P&L place the profit on the income or expense side.
                            // Other group balance sheet variants place the difference on the asset
                            // or liability side instead. The two branches never both run.
                            if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupBalanceSheetProfit) || IsProfitLossHorizontal(ReportType) || ReportType == AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_OffsetLedger)
                                AddProfitInIncomeOrExpense(ds);
                            else if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupBalanceSheet) || ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupBalanceSheet_VerticalHorizontal))
                                AddDifferenceInAssetOrLiability(ReportType, ds, apiData);

                            // This check is separate from the if/else above. A group balance sheet
                            // therefore gets both the difference step and the vertical total, with
                            // the difference step running first.
                            if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupBalanceSheet) || ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.Rpt_GroupBalanceSheet_Vertical))
                                AddTotalInBalanceSheetVertical(ds);
                        }
                        break;

                    case DataAccess.GetQuerySubType.Rpt_OpeningBalanceSheet:
                        // The roll-up here uses the amount column plus a debit_credit column and
                        // passes false for both flags. The opening balance sheet never uses the
                        // filter's skip-zero or chk_misc_1 settings.
                        UpdateLedgerGroupBalance(ds, false, false, new List<string> { "amount" }, "debit_credit");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GeneralLedger:
                        // These are the ledger-book arguments in order: the key column, the
                        // columns describing each key, the voucher number, contra account, voucher
                        // id and date columns, the debit/credit columns, and pairs mapping each
                        // net column to its balance column. The general ledger keeps two balances,
                        // one on Net and one on cur_Net.
                        ModifyDataset_CashBankBook(ds, QueryType, "LedgerID", new List<string> { "Ledger" }, "VNo", "ContraLedger", "voucher_id", "VDate", new List<string> { "Debit", "Credit" }, new List<BalanceColumn> { new BalanceColumn("Net", "Balance"), new BalanceColumn("cur_Net", "cur_Balance") }, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_CashBankBook:
                        // Compared with the general ledger, the cash/bank book also passes the
                        // DebitCur/CreditCur columns and a second balance pair on NetCur.
                        ModifyDataset_CashBankBook(ds, QueryType, "LedgerID", new List<string> { "Ledger" }, "VNo", "ContraLedger", "voucher_id", "VDate",
                            new List<string> { "Debit", "Credit", "DebitCur", "CreditCur" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance"), new BalanceColumn("NetCur", "BalanceCur") },
                            filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MonthWisePartyLedger:
                        // Month-wise books pass month_name as both the voucher-number and the
                        // contra column, and an empty string for the date column. Debit1/Credit1
                        // are added to the amount columns.
                        ModifyDataset_CashBankBook(ds, QueryType, "ID", new List<string> { "Party" }, "month_name", "month_name", "voucher_id", "", new List<string> { "Debit", "Credit", "Debit1", "Credit1" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance") }, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MonthWiseLedger:
                        // This has the same shape as the month-wise party ledger, keyed by ID and
                        // described by Name.
                        ModifyDataset_CashBankBook(ds, QueryType, "ID", new List<string> { "Name" }, "month_name", "month_name", "voucher_id", "", new List<string> { "Debit", "Credit", "Debit1", "Credit1" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance") }, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MonthWiseSubLedger:
                        // The month-wise sub-ledger is keyed by SubLedgerID and described by both
                        // Ledger and SubLedger.
                        ModifyDataset_CashBankBook(ds, QueryType, "SubLedgerID", new List<string> { "Ledger", "SubLedger" }, "month_name", "month_name", "voucher_id", "", new List<string> { "Debit", "Credit", "Debit1", "Credit1" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance") }, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PartyLedger:

                        // This is the only ledger book that passes six descriptive columns. It
                        // runs on the dataset that already holds the opening rows inserted before
                        // the switch.
                        ModifyDataset_CashBankBook(ds, QueryType, "PartyID", new List<string> { "Party", "party_print_name", "PartyCode", "CellNo", "address", "full_address" }, "Voucher_no", "ContraLedger", "voucher_id", "VDate",
                            new List<string> { "Debit", "Credit" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance"), new BalanceColumn("CurNet", "CurBalance") },
                            filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_POSPartyLedger:
                        // The POS party ledger keeps a single Net/Balance pair and only the Party
                        // description.
                        ModifyDataset_CashBankBook(ds, QueryType, "PartyID", new List<string> { "Party" }, "Voucher_no", "ContraLedger", "voucher_id", "VDate",
                            new List<string> { "Debit", "Credit" },
                            new List<BalanceColumn> { new BalanceColumn("Net", "Balance") },
                            filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_POSLoyaltyPointLedger:
                        // Loyalty points use party_id as the key, NetPoints as the value and
                        // BalancePoints as the balance.
                        UpdateBalanceColumn(ds, "party_id", "NetPoints", "BalancePoints");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_SubLedger:
                        // The descriptive columns are listed SubLedger first, then Ledger, the
                        // reverse of the month-wise sub-ledger order.
                        ModifyDataset_CashBankBook(ds, QueryType, "SubLedgerID", new List<string> { "SubLedger", "Ledger" }, "VNo", "ContraLedger", "voucher_id", "VDate",
                            new List<string> { "Debit", "Credit" }, new List<BalanceColumn> { new BalanceColumn("Net", "Balance") },
                            filter_data);
                        break;


                    case DataAccess.GetQuerySubType.Rpt_PartyLocationWiseLedger:
                        // The balance is keyed by PartyLocationID instead of the party itself.
                        UpdateBalanceColumn(ds, "PartyLocationID", "Net", "Balance");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_SubCustomerLedger:
                        // The sub-customer ledger is keyed by SubPartyID and described by the
                        // party and sub-party names.
                        ModifyDataset_CashBankBook(ds, QueryType, "SubPartyID", new List<string> { "Party", "SubPartyName" }, "VNo", "ContraLedger", "voucher_id", "VDate",
                            new List<string> { "Debit", "Credit" }, new List<BalanceColumn> { new BalanceColumn("Net", "Balance") },
                            filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_LedgerAttributeLedger:
                        // This is the only call that passes a fifth column, AttributeID, in
                        // addition to the key, value and balance columns.
                        UpdateBalanceColumn(ds, "LedgerID", "Net", "Balance", "AttributeID");
                        break;

                    #endregion Ledger Reports

                    #region Payroll Reports

                    case DataAccess.GetQuerySubType.Rpt_AttendanceRegisterForMonth:
                        // Attendance for a month gets the whole filter.
                        ModifyDataset_AttendanceRegisterForMonth(ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_LeaveLedger:
                        // Leave balances accumulate the nos column per emp_leave_id.
                        UpdateBalanceColumn(ds, "emp_leave_id", "nos", "Balance");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PFReturnRegister:
                        // The PF return register needs the API context but no filter.
                        ModifyDataset_PFReturnRegister(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_AbsenteeismRegister:
                        // The absenteeism register gets both the API context and the filter.
                        ModifyDataset_AbsenteeismRegister(apiData, ds, filter_data);
                        break;

                    #endregion Payroll Reports

                    #region Invoice / Delivery Reports

                    case DataAccess.GetQuerySubType.Rpt_LineLevelBarcodeRegister:
                        // The balance is keyed by the line_level_barcode column with lower-case
                        // net and balance column names.
                        UpdateBalanceColumn(ds, "line_level_barcode", "net", "balance");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PendingOrder:
                        ModifyDataset_PendingOrder(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GroupPendingDisp:
                        // The group pending dispatch report needs the API context.
                        ModifyDataset_GroupPendingDisp(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GroupSalesRegisterTenderWise:
                        ModifyDataset_GroupSalesRegisterTenderWise(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MarketPlacePaymentSummary:
                        // The Pending filter is converted to an integer and cast straight to
                        // AbPendingStatus. Its numeric value picks the status passed on.
                        ModifyDataset_MarketPlacePaymentSummary(ds, (AbPendingStatus)ABConvert.ToInt32(filter_data.Pending.value));
                        break;

                    #endregion Invoice / Delivery Reports

                    #region Stock Reports

                    case DataAccess.GetQuerySubType.Rpt_StockLedger:
                    case DataAccess.GetQuerySubType.Rpt_StockLedgerSubItemWise:
                        // Four balances per item_id are computed one after another, for quantity,
                        // pack quantity, gross pack quantity and amount. Each call reads and
                        // writes its own pair of columns.
                        UpdateBalanceColumn(ds, "item_id", "qty", "Balance_Qty");
                        UpdateBalanceColumn(ds, "item_id", "pack_qty", "Balance_PackQty");
                        UpdateBalanceColumn(ds, "item_id", "gpack_qty", "Balance_gPackQty");
                        UpdateBalanceColumn(ds, "item_id", "amount", "Balance_Amount");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_WIPStockBalance:
                        // WIP balance is keyed by the lower-case id column.
                        UpdateBalanceColumn(ds, "id", "qty", "balance_qty");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_JobberLedger:
                        // The jobber ledger repeats the stock ledger's four balances but keys them
                        // by party_item_id and names the pack columns slightly differently.
                        UpdateBalanceColumn(ds, "party_item_id", "qty", "Balance_Qty");
                        UpdateBalanceColumn(ds, "party_item_id", "pack_qty", "Balance_Pack_Qty");
                        UpdateBalanceColumn(ds, "party_item_id", "gpack_qty", "Balance_GPack_Qty");
                        UpdateBalanceColumn(ds, "party_item_id", "amount", "Balance_Amount");
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockTrial_AttributewiseWarehouseColumnar:
                        // The three columnar stock trial variants each return extension data that
                        // becomes part of the result.
                        retData.JsonDataTableExtn = ModifyDataset_StockTrial_AttributewiseWarehouseColumnar(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockTrial_4AttributewiseWarehouseColumnar:
                        retData.JsonDataTableExtn = ModifyDataset_StockTrial_4AttributewiseWarehouseColumnar(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockTrial_3AttributewiseWarehouseColumnar:
                        retData.JsonDataTableExtn = ModifyDataset_StockTrial_3AttributewiseWarehouseColumnar(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_SerialNoRangeBasedStockBalance:
                        // The serial-number range stock balance gets the API context and the
                        // filter.
                        ModifyDataset_SerialNoRangeBasedStockBalance(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ItemMovementAnalysis:
                        ModifyDataset_ItemMovementAnalysis(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PhysicalStockTakingVsActual:
                        // Physical stock taking compares against actual stock using the API
                        // context and the filter.
                        ModifyDataset_PhysicalStockTakingVsActual(apiData, ds, filter_data);
                        break;

                    // MRP-based valuation shares the standard valuation transformer.
                    case DataAccess.GetQuerySubType.Rpt_StockValuation:
                    case DataAccess.GetQuerySubType.Rpt_StockValuationBasedOnMRP:
                        ModifyDatasetStockValuation(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockValuationSubItem:
                        ModifyDatasetStockValuationSubItem(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_StockValuationDetail_Balance:
                        // Only the balance form of the valuation detail receives the filter.
                        ModifyDatasetStockValuationDetail(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ItemMaster:
                        ModifyDataset_ItemMaster(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_PartyMaster:
                        ModifyDataset_PartyMaster(ds);
                        break;

                    #endregion Stock Reports

                    #region Production Reports

                    case DataAccess.GetQuerySubType.Rpt_ProjectMRP:
                        // Project MRP needs the API context.
                        ModifyDataset_ProjectMRP(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MaterialRequisitionPlanning:
                        ModifyDatasetMaterialRequisitionPlanning(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_VoucherBased:
                        // This passes the menu report type so the voucher-based job-work
                        // comparison can vary per menu entry.
                        ModifyDataset_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_VoucherBased(apiData, ds, ReportType);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_LinkageBased:
                        // This runs only in offline mode and only when the Pending filter matches
                        // the Pending or Completed member. The flag is true for Pending and false
                        // for Completed; any other filter value leaves the dataset unchanged.
                        if (offlinedb && (ABConvert.ToInt32(filter_data.Pending.value) == AbPendingStatus.Pending.GetHashCode() || ABConvert.ToInt32(filter_data.Pending.value) == AbPendingStatus.Completed.GetHashCode()))
                            ModifyDataset_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_LinkageBased(ds, ABConvert.ToInt32(filter_data.Pending.value) == AbPendingStatus.Pending.GetHashCode());
                        break;

                    case DataAccess.GetQuerySubType.Rpt_MaterialIssueToProductionFloorVsReceipt_VoucherBased:
                        ModifyDataset_MaterialIssueToProductionFloorVsReceipt_VoucherBased(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ProductionRegister:
                        // Only in offline mode is the dataset changed, and this is the only branch
                        // that uses the query parameters.
                        if (offlinedb)
                            ModifyDataset_BOMProduction(apiData, ds, parameters);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ConsignmentWiseProductCosting:
                        // Consignment-wise product costing works on the dataset alone.
                        ModifyDataset_ConsignmentWiseProductCosting(ds);
                        break;

                    #endregion Production Reports

                    #region Profitability Reports

                    case DataAccess.GetQuerySubType.Rpt_LocationMonthWiseProfitability:
                        ModifyDataset_LocationMonthWiseProfitability(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ItemwiseProfitabilityStockBased:
                    case DataAccess.GetQuerySubType.Rpt_ItemGroupwiseProfitabilityStockBased:
                        // The query type is passed on because item-wise and item-group-wise
                        // reports share this transformer.
                        ModifyDatasetItemwiseProfitability(QueryType, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ItemwiseProfitabilitySalesBased:
                    case DataAccess.GetQuerySubType.Rpt_BarcodewiseProfitability:
                    case DataAccess.GetQuerySubType.Rpt_MultiDetailwiseProfitabilitySalesBased:
                    case DataAccess.GetQuerySubType.Rpt_BillWiseProfitability:
                    case DataAccess.GetQuerySubType.Rpt_PartyItemwiseProfitabilitySalesBased:
                        // Five sales-based profitability query types share one transformer.
                        ModifyDatasetItemwiseProfitabilitySalesBased(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_ItemwiseProfitabilityAttributeBased:
                        ModifyDataset_ItemwiseProfitabilityAttributeBased(ds);
                        break;

                    #endregion Profitability Reports

                    #region Tax Reports

                    case DataAccess.GetQuerySubType.Rpt_NepaliCBMSMaterializedView:
                        // The materialized-view report needs the API context.
                        ModifyDataset_NepaliCBMSMaterializedView(apiData, ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR1_HSN_SAC_SummaryOutwardSupplies:
                        ModifyDataset_GSTR1_HSN_SAC_SummaryOutwardSupplies(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_NepaliPurchaseVATMonthlyRegister:
                        ModifyDataset_NepaliPurchaseVATMonthlyRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_NepaliSalesVATMonthlyRegister:
                        ModifyDataset_NepaliSalesVATMonthlyRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_NepaliVATReturn:
                        ModifyDataset_NepaliVATReturn(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_HSNWiseTaxSummary:
                        ModifyDataset_HSNWiseTaxSummary(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR9:
                        // The GSTR-9, GSTR-9A and GSTR-4 branches each get the API context and the
                        // full filter.
                        ModifyDataset_GSTR9(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR9A:
                        ModifyDataset_GSTR9A(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR4:
                        ModifyDataset_GSTR4(apiData, ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR2AReconciliationSummary:
                    case DataAccess.GetQuerySubType.Rpt_GSTR2AReconciliationDetail:
                        // The summary and detail forms of the 2A reconciliation share one
                        // transformer.
                        ModifyDatasetGSTR2AReconciliation(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR2BReconciliationSummary:
                    case DataAccess.GetQuerySubType.Rpt_GSTR2BReconciliationDetail:
                        // For the 2B detail form, the detail step runs first and the shared
                        // reconciliation step runs after it. The summary form gets only the shared
                        // step.
                        if (QueryType == DataAccess.GetQuerySubType.Rpt_GSTR2BReconciliationDetail)
                            ModifyDatasetGSTR2BReconciliationDetail(apiData, ds, filter_data);
                        ModifyDatasetGSTR2BReconciliation(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR2AReconciliationPartyMonthSummary:
                        // The query type alone is not enough here; the menu entry must also be the
                        // 2A party-month summary.
                        if (ReportType == AbMenuMaster.Rpt_GSTR2AReconciliationPartyMonthSummary)
                            ModifyDatasetGSTR2AReconciliationPartyMonthSummary(ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR2BReconciliationPartyMonthSummary:
                        ModifyDatasetGSTR2BReconciliationPartyMonthSummary(ds, filter_data);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_VATReturn_MiddleEast:
                        // VAT return gets only the period start date.
                        ModifyDatasetVATReturn_MiddleEast(apiData, ds, ABConvert.ToDateTime(filter_data.period_from.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_NepaliSalesRegister:
                        // The dataset is changed only when the menu entry is the Nepali sales
                        // register itself.
                        if (ReportType == AbMenuMaster.Rpt_NepaliSalesRegister)
                            ModifyDatasetNepaliSalesRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_TDSRegister:
                        ModifyDatasetTDSRegister(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR1_ExportsSummary:
                        // Only the column's type is changed here; row values are not converted by
                        // this line.
                        ds.Tables[0].Columns["shipping_date"].DataType = typeof(DateTime);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR1:
                        // The flag is true when chk_misc_1 converts to 1, and the period end is
                        // parsed from its string form.
                        UpdateGSTR1(ds, ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1, ABConvert.ToDateTimeFromString(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR2:
                        UpdateGSTR2(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1:
                        UpdateGSTR1Annexure1(ds);
                        break;

                    #endregion Tax Reports

                    #region Interest Statements

                    case DataAccess.GetQuerySubType.Rpt_InterestStatementLedgerBasis:
                        // Both interest statements take the period end parsed from its string form
                        // as the as-on date.
                        ModifyDatasetInterestStatementLedgerBasis(ds, ABConvert.ToDateTimeFromString(filter_data.period_to.value));
                        break;

                    case DataAccess.GetQuerySubType.Rpt_InterestStatementBillToBill_Payments:
                        ModifyDatasetInterestStatementBillToBill(ds, ABConvert.ToDateTimeFromString(filter_data.period_to.value));
                        break;

                    #endregion Interest Statements

                    #region Log / Mismatch Reports

                    case DataAccess.GetQuerySubType.Rpt_MismatchReport_VoucherNoMismatch:
                        ModifyDataset_MismatchReport_VoucherNoMismatch(ds);
                        break;

                    case DataAccess.GetQuerySubType.Rpt_AttachmentLog:
                        // The argument order here is dataset first, then API context, unlike most
                        // branches.
                        ModifyDataset_AttachmentLog(ds, apiData);
                        break;

                    #endregion Log / Mismatch Reports

                    #region Cash Flow Statement

                    case DataAccess.GetQuerySubType.Rpt_CashFlowStatement:
                        ModifyDataset_CashFlowStatement(ds);
                        break;

                    #endregion Cash Flow Statement

                    #region Customer / Vendor Ageing

                    case DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_FifoBased:
                        // FIFO-based ageing gets the menu report type and the full filter.
                        ModifyDataset_AgeingFifoBased(apiData, ReportType, ds, filter_data);
                        break;

                    #endregion Customer / Vendor Ageing
                }

                // This second dispatch runs after the query-type switch, so its transformers see
                // data already reshaped above. Both switches can act on one request. For example,
                // the balance-sheet branch above checks for the offset-ledger profit and loss
                // report, which is also handled here.
                switch (ReportType)
                {
                    case AbMenuMaster.Rpt_CompanyWiseBudgetVsActual:
                        ModifyDataset_BudgetVsActual_ProjectSite(apiData, ds);
                        break;

                    case AbMenuMaster.Rpt_StockValuationNew_CategoryWise:
                        {
                            // Category-wise valuation runs first, then the item summary on its
                            // output. The summary flag comes from ToBool on chk_misc_1 rather than
                            // an integer compare.
                            ModifyDatasetStockValuationNew(apiData, ds, ReportType, filter_data);

                            ModifyDatasetStockValuationNew_ItemSummary(apiData, ds, ABConvert.ToBool(filter_data.chk_misc_1.value));
                        }
                        break;

                    case AbMenuMaster.Rpt_POSDayWiseTenderSummary:
                        // The cmb_misc_1 combo value is converted to an integer and cast to the
                        // tender summary option.
                        ModifyDatasetPOSDayWiseTenderSummary(ds, (ABPOSDayWiseTenderSummaryOption)ABConvert.ToInt32(filter_data.cmb_misc_1.value));
                        break;

                    case AbMenuMaster.Rpt_PartyLedgerWithItemDetail:
                    case AbMenuMaster.Rpt_PartyLedgerItemwise:
                        // Both item-detail party ledger forms share one transformer and pass the
                        // menu type so it can tell them apart.
                        ModifyDatasetPartyLedgerWithItemDetail(apiData, ReportType, ds, filter_data);
                        break;

                    case AbMenuMaster.Rpt_POSPartyLedgerWithItemDetail:
                        ModifyDatasetPOSPartyLedgerWithItemDetail(apiData, ReportType, ds, filter_data);
                        break;

                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Customerwise:
                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Vendorwise:
                    case AbMenuMaster.ReportCustomeAgeingAnalysesBilltoBill:
                    case AbMenuMaster.ReportCustomerVendor_AgeingAnalyses_BilltoBill_Payable:
                        // The four bill-to-bill ageing menu entries share one transformer. The
                        // flag is true only when chk_misc_1 is 1.
                        ModifyDatasetCustomerVendorAgeingAnalyses_BilltoBill(apiData, ReportType, ds, ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1 ? true : false);
                        break;

                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Customerwise:
                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Vendorwise:
                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Customerwise_Pivot:
                    case AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Vendorwise_Pivot:
                    case AbMenuMaster.CustomerAgeingAnalysisMonthWiseBilltoBillLedgerWise:
                    case AbMenuMaster.AgeingSundryDebtorsMonthWiseBilltoBillLedgerWise:
                    case AbMenuMaster.VendorAgeingDueonAnalysesMonthWiseBilltoBillLedgerWise:
                    case AbMenuMaster.AgeingSundryCreditorsMonthWiseBilltoBillLedgerWise:

                        // The eight month-wise ageing entries return extension data for the
                        // result. This assignment replaces any extension data set by the first
                        // switch.
                        retData.JsonDataTableExtn = ModifyDatasetCustomerVendorAgeingAnalysesMonthwise_BilltoBill(apiData, ReportType, ds, ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1 ? true : false, ABConvert.ToDateTime(filter_data.period_to.value));
                        break;

                    case AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise:
                    case AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise_WithLabel:
                        // The labelled and unlabelled serial matrix sales registers share one
                        // transformer.
                        ModifyDataset_SalesRegisterSerialMatrixWise(ds);
                        break;

                    case AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning:
                        // The three requirement-planning menu entries each have their own
                        // transformer, all needing the API context.
                        ModifyDataset_PendingSalesOrderRMRequisition(apiData, ds);
                        break;

                    case AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning_Summary:
                        ModifyDataset_PendingSalesOrderRMRequisitionSummary(apiData, ds);
                        break;

                    case AbMenuMaster.Rpt_DeliveryOrderIssueRequestRequirementPlanningSummary:
                        ModifyDataset_PendingIssueRequestRMRequisitionSummary(apiData, ds);
                        break;

                    case AbMenuMaster.Rpt_SalesOrder_PendingSummary:
                        // The pending sales order summary works on the dataset alone.
                        ModifyDataset_PendingSalesOrderSummary(ds);
                        break;

                    case AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_OffsetLedger:
                        // The trading layout is built first, then the horizontal layout is applied
                        // to that result.
                        ModifyDataset_ProfitLossStatement_WithTrading(ds);
                        ModifyDataset_Horizontal(ReportType, ds);

                        if (ds != null)
                        {
                            // This is the last row's index. The last row's Closing value is copied
                            // into Closing_Right on the same row; with 12 rows, row 11 is the one
                            // changed.
                            int rowCount = ds.Tables[0].Rows.Count - 1;
                            ds.Tables[0].Rows[rowCount]["Closing_Right"] = ds.Tables[0].Rows[rowCount]["Closing"];
                        }
                        break;

                    case AbMenuMaster.Rpt_OpeningBalanceSheet_VerticalHorizontal:
                    case AbMenuMaster.Rpt_BalanceSheetProfit_VerticalHorizontal:
                    case AbMenuMaster.Rpt_GroupBalanceSheetProfit:
                    case AbMenuMaster.Rpt_GroupBalanceSheet_VerticalHorizontal:
                    case AbMenuMaster.Rpt_GroupBalanceSheetProfit_VerticalHorizontal:
                    case AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_VerticalHorizontal:
                    case AbMenuMaster.Rpt_ProfitLossComparativeStatment_VerticalHorizontal:
                        // These seven two-sided menu entries only get the horizontal layout
                        // applied.
                        ModifyDataset_Horizontal(ReportType, ds);
                        break;

                    case AbMenuMaster.Rpt_GSTR3B_Grid:
                        // The GSTR-3B grid is shaped by menu type, not query type.
                        ModifyDataset_GSTR3BGrid(ds);
                        break;
                }

                // These three steps run for every report, after both switches, so they see any
                // rows or columns either switch added. Their order is fixed: row types, then the
                // Nepali date column, then calculated fields.
                UpdateRowType(ReportType, ds);
                AddColumnForNepaliDate(apiData, ds);
                AddCalculativeField(apiData, ReportType, ds);

                // The same retData instance created at the start is returned, with any extension
                // data set above.
                return retData;
            }
            catch (Exception Excp)
            {
                // The failure text joins the exception message with the names of both report type
                // values, so the log and the caller can tell which report failed.
                string reqdata = Excp.Message + " ReportType: " + ReportType.ToString() + " QueryType: " + QueryType.ToString();
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), Excp, reqdata);
                // A new object is returned here, so extension data set before the failure is not
                // part of the fail result. The message is the same text that was logged.
                return new ABServiceRetObject(APIReturnCode.fail_GenericException, reqdata);
            }
        }
    }
}
