/*
 * Maps report menus to the statement each one runs, a condition the menu adds to it, the qualified
 * column the location filter narrows, and whether the GSTIN filter applies. MenuReports builds
 * this table on first use and keeps it in a static field; GetMenuReportQuery and
 * GetReportParameters both read from it. GetReportData calls them in a fixed order: GetReportQuery
 * (which asks GetMenuReportQuery), then GetReportParameters, then DataAccess.GetData, then
 * AddReportTables. AddReportTables reruns the companion statements with the same parameter list
 * and appends their tables under fixed names, which GetReportData and the shaping then read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The report menus whose statement is not named as the menu is (RPT_SALES_REGISTER is the
    /// invoice register of sales documents, RPT_CASH_BOOK the cash ledgers' book, ...): the
    /// statement, the condition the menu puts on it (in the statement's own aliases) and the
    /// column the location filter narrows. GetReportData asks here first. Reports whose shaping
    /// reads a second table (the party ledger's opening rows, the stock ageing's receipts) get it
    /// here too.
    /// </summary>
    internal static partial class FABReportService
    {
        /// <summary>
        /// One entry of the menu table. query is the statement to run. condition is SQL appended to
        /// the statement's condition slot and must use that statement's aliases (H, D, TM, ST, OS,
        /// OG, L, X). It starts with " and " or is empty.
        /// </summary>
        private class MenuReport
        {
            internal DataAccess.GetQuerySubType query;
            internal string condition;
            /// <summary>
            /// The qualified column that receives the chosen locations as " and &lt;column&gt; in
            /// (...) ". When null, GetReportParameters adds no location condition, and for stock
            /// entries it also adds no item-line condition. The value "ST.branch_id" is what marks
            /// an entry's rows as stock rows.
            /// </summary>
            internal string location_column;
            /// <summary>
            /// When true, GetReportParameters also narrows the rows to the chosen GSTINs through
            /// LocationGstin. A statement with this flag set must therefore join its document as H
            /// and its location as LOC.
            /// </summary>
            internal bool gstin;
        }

        /// <summary>
        /// Stays null until the first call to MenuReports, which then builds the table once; every
        /// later lookup reuses that table.
        /// </summary>
        private static Dictionary<AbMenuMaster, MenuReport> dicMenuReport;

        /// <summary>The GSTIN a document (H) of a location (LOC) is filed under: the location's own, else the company's.</summary>
        internal const string LocationGstin = " ifnull(nullif(LOC.gst_no, ''), (select c.vat_gst_no from ent_company c where c.id = H.company_id)) ";

        /// <summary>
        /// Returns the cached table, or builds it if it does not exist yet. Both helpers write
        /// through the indexer rather than Add, so a menu listed twice keeps its last entry and no
        /// duplicate-key exception is thrown. A menu missing from this table falls back, in
        /// GetReportQuery, to matching its enum name against the Rpt_ statements.
        /// </summary>
        private static Dictionary<AbMenuMaster, MenuReport> MenuReports()
        {
            // Once the table is built, every later call returns here without rebuilding it.
            if (dicMenuReport != null) return dicMenuReport;
            // The table is filled in a local variable and assigned to dicMenuReport only at the
            // end, so the field stays null until every entry has been added.
            Dictionary<AbMenuMaster, MenuReport> dic = new Dictionary<AbMenuMaster, MenuReport>();
            // General helper. It takes the condition and location column as given and leaves gstin
            // false, so entries built with it never get the GSTIN filter.
            Action<DataAccess.GetQuerySubType, string, string, AbMenuMaster[]> add = (query, condition, location, menus) =>
            {
                // The same MenuReport object is shared by every menu in the array. Nothing here
                // modifies it afterwards.
                foreach (AbMenuMaster m in menus) dic[m] = new MenuReport { query = query, condition = condition, location_column = location };
            };
            // GSTR-1 sections, for the location chosen or the locations of the GSTIN filed.
            Action<DataAccess.GetQuerySubType, AbMenuMaster[]> gst = (query, menus) =>
            {
                // GST helper. It always leaves the condition empty, narrows the location on
                // H.branch_id, and sets gstin, so these returns can be asked for by location, by
                // GSTIN, or by both.
                foreach (AbMenuMaster m in menus) dic[m] = new MenuReport { query = query, condition = "", location_column = "H.branch_id", gstin = true };
            };
            // Each GST statement is reached from up to three menus, for example the GST module's
            // menu, the report menu and the summary's menu. All of them get the same statement and
            // filters.
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_B2BInvoiceDetail, new[] { AbMenuMaster.ABGST_GSTR1_B2B, AbMenuMaster.RPT_GSTR1_B2B, AbMenuMaster.Report_GST_R1_Summary_B2B });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_B2CLarge, new[] { AbMenuMaster.ABGST_GSTR1_B2CLarge, AbMenuMaster.RPT_GSTR1_B2Large, AbMenuMaster.Report_GST_R1_Summary_B2CL });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_B2CSmall, new[] { AbMenuMaster.ABGST_GSTR1_B2CSmall, AbMenuMaster.RPT_GSTR1_B2Small, AbMenuMaster.Report_GST_R1_Summary_B2CS });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_ExportsSummary, new[] { AbMenuMaster.ABGST_GSTR1_Export, AbMenuMaster.RPT_GSTR1_EXPORT, AbMenuMaster.Report_GST_R1_Summary_Export });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_CreditDebitNote, new[] { AbMenuMaster.ABGST_GSTR1_CreditDebitNoteRegistered, AbMenuMaster.RPT_GSTR1_CDNR,
                AbMenuMaster.Report_GST_R1_Summary_CrDrR });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_CreditDebitNote_NonReg, new[] { AbMenuMaster.ABGST_GSTR1_CreditDebitNoteUnRegistered, AbMenuMaster.RPT_GSTR1_CDNUR,
                AbMenuMaster.Report_GST_R1_Summary_CrDrUnR });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_NilRatesSupplies, new[] { AbMenuMaster.ABGST_GSTR1_Nil_Rated_Table, AbMenuMaster.RPT_GSTR1_Exemp, AbMenuMaster.Report_GST_R1_Summary_NillRated });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_HSN_SAC_SummaryOutwardSupplies, new[] { AbMenuMaster.ABGST_GSTR1_HSN, AbMenuMaster.RPT_GSTR1_HSN, AbMenuMaster.Report_GST_R1_HSN_Summery });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_DocumentSummary, new[] { AbMenuMaster.ABGST_GSTR1_Document, AbMenuMaster.RPT_GSTR1_Docs });
            // The GSTR-2 statement serves the return itself, its Excel tax register and the
            // dashboard. Each Excel sheet listed below gets its own section statement.
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2, new[] { AbMenuMaster.GSTR2, AbMenuMaster.GSTR2_ExcelDownload_TaxRegister, AbMenuMaster.RPT_GSTR2_Dashboard });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_B2BInvoice, new[] { AbMenuMaster.GSTR2_ExcelDownload_B2BInvoice });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_CreditDebitNotes, new[] { AbMenuMaster.GSTR2_ExcelDownload_CreditDebitNotes });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_HSN_SACSummaryInwardSupplies, new[] { AbMenuMaster.GSTR2_ExcelDownload_HSN });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_Import, new[] { AbMenuMaster.GSTR2_ExcelDownload_ImportInvoice });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_NilRated, new[] { AbMenuMaster.GSTR2_ExcelDownload_NilRated });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2_ReverseChargeInput, new[] { AbMenuMaster.GSTR2_ExcelDownload_ReverseChargeInput });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR2AReconciliationPartyMonthSummary, new[] { AbMenuMaster.Rpt_GSTR2AReconciliationPartyMonthSummary });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR3B, new[] { AbMenuMaster.TaxProGSTR3B, AbMenuMaster.RPT_GSTR3B_Dashboard, AbMenuMaster.Rpt_GSTR3B_Grid });
            gst(DataAccess.GetQuerySubType.Rpt_GstReport3BITC, new[] { AbMenuMaster.GstReport3BITC });
            // GSTR-4's sections (the TaxPro return of a composition dealer), the menus its summary's rows zoom to
            // (ModifyDataset_GSTR4) beside them; the summary itself is the menu it filters the GSTINs as.
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_4A_B2B, new[] { AbMenuMaster.TAXPRO_B2B, AbMenuMaster.menu_gstr4_b2b });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_4C_B2BUR, new[] { AbMenuMaster.TAXPRO_B2BUR, AbMenuMaster.menu_gstr4_b2bur });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_4D_Imps, new[] { AbMenuMaster.TAXPRO_B2B_IMPORTS, AbMenuMaster.menu_gstr4_imps });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_5B_CDNR, new[] { AbMenuMaster.TAXPRO_CDNR, AbMenuMaster.menu_gstr4_cdnr });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_5B_CDNUR, new[] { AbMenuMaster.TAXPRO_CDNUR, AbMenuMaster.menu_gstr4_cdnur });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR4_6_TXOSA, new[] { AbMenuMaster.TAXPRO_TAX_RATES_QUALIFYING_FOR_OUTWRD, AbMenuMaster.menu_gstr4_txos });
            // The GSTR-4 filing entry has no location column and no GSTIN flag, so
            // GetReportParameters adds nothing to its condition slot apart from item filters, and
            // it adds none of those either because this statement is not among the line
            // statements.
            add(DataAccess.GetQuerySubType.Rpt_GSTR4, "", null, new[] { AbMenuMaster.menu_gstr4_filing });
            // GSTR-9: its shaping narrows its own statements to the GSTIN's locations.
            add(DataAccess.GetQuerySubType.Rpt_GSTR9, "", null, new[] { AbMenuMaster.gstr9_report });
            // The GSTR-1 summary is listed after the GSTR-4 and GSTR-9 entries. Position in this
            // list only matters if a menu appears twice.
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1, new[] { AbMenuMaster.RPT_GSTR1_Dashboard, AbMenuMaster.IndiaGSTOutSummary, AbMenuMaster.Report_GST_R1_Summary_Summary });
            // GSTR-1's advances received with their tax and those adjusted on sales (GetGSTR1Json, the Excel's at and
            // atadj sheets, the summary's rows of their kind).
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_Advance, new[] { AbMenuMaster.ABGST_GSTR1_TaxLiability, AbMenuMaster.RPT_GSTR1_AT, AbMenuMaster.Report_GST_R1_Advance_Summary });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1_AdvanceAdjusted, new[] { AbMenuMaster.ABGST_GSTR1_AdvanceAdjusted, AbMenuMaster.RPT_GSTR1_AT_Adj, AbMenuMaster.Report_GST_R1_HSN_Adjustment });
            // GSTR-1 Annexure-1: the menus its summary's rows zoom to (UpdateGSTR1Annexure1) on their sections' statements.
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3A_B2C, new[] { AbMenuMaster.Report_GST_R1_Annex1_3A });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3B_B2B, new[] { AbMenuMaster.Report_GST_R1_Annex1_3B });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3C_ExpWithPay, new[] { AbMenuMaster.Report_GST_R1_Annex1_3C });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3D_ExpWithoutPay, new[] { AbMenuMaster.Report_GST_R1_Annex1_3D });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3E_SEZWithPay, new[] { AbMenuMaster.Report_GST_R1_Annex1_3E });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3F_SEZWithoutPay, new[] { AbMenuMaster.Report_GST_R1_Annex1_3F });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3H_RCM, new[] { AbMenuMaster.Report_GST_R1_Annex1_3H });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3I_IMPS, new[] { AbMenuMaster.Report_GST_R1_Annex1_3I });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3J_IMPG, new[] { AbMenuMaster.Report_GST_R1_Annex1_3J });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_3K_IMPGSEZ, new[] { AbMenuMaster.Report_GST_R1_Annex1_3K });
            gst(DataAccess.GetQuerySubType.Rpt_GSTR1Annexure1_4_ECom, new[] { AbMenuMaster.Report_GST_R1_Annex1_4 });
            // The sales registers leave out the purchase side and the documents that only move goods (a goods return note, a jobber challan, a stock adjustment).
            string purchases = DataAccess.Purchases, purchase_side = DataAccess.PurchaseSide + ", " + DataAccess.GoodsOnly, returns = DataAccess.ReturnsAndNotes;
            // Sales condition: a document counts as a sale when its vtype is neither on the
            // purchase or goods-only side nor a return or note. The DataAccess constants are
            // pasted inside "in (...)", so each one must be a comma-separated list of vtype
            // values.
            string sales = " and H.vtype not in (" + purchase_side + ") and H.vtype not in (" + returns + ") ";
            // Sales returns: the same exclusion of the purchase and goods-only side, but keeping
            // only the vtypes listed as returns and notes.
            string sales_returns = " and H.vtype not in (" + purchase_side + ") and H.vtype in (" + returns + ") ";
            // Purchase documents: only the vtypes listed in DataAccess.Purchases. Nothing else
            // from the other lists is excluded.
            string purchase_docs = " and H.vtype in (" + purchases + ") ";

            // The party ledger's menus, including the party masters' ledger view, narrow their
            // locations on the posting header TM. AddReportTables later adds the OpeningClosing
            // table for this statement.
            add(DataAccess.GetQuerySubType.Rpt_PartyLedger, "", "TM.branch_id", new[] { AbMenuMaster.RPT_PARTY_LEDGER, AbMenuMaster.RPT_PARTY_LEDGER_DETAIL, AbMenuMaster.RPT_CUSTOMER_STATEMENT, AbMenuMaster.RPT_VENDOR_STATEMENT,
                AbMenuMaster.Rpt_PartyLedgerWithItemDetail, AbMenuMaster.Rpt_PartyLedgerItemwise, AbMenuMaster.ReportPartyLedgerWithItemDetail_Sales,
                AbMenuMaster.MASTER_PARTY, AbMenuMaster.MASTER_FINANCE_PARTY });
            add(DataAccess.GetQuerySubType.Rpt_POSPartyLedger, "", "TM.branch_id", new[] { AbMenuMaster.Rpt_POSPartyLedgerWithItemDetail });
            add(DataAccess.GetQuerySubType.Rpt_Party_Account_Confirmation, "", "TM.branch_id", new[] { AbMenuMaster.RPT_Party_Account_Confirmation });
            add(DataAccess.GetQuerySubType.Rpt_LoanAccountsConfirmation, "", "tm.branch_id", new[] { AbMenuMaster.RPT_Loan_Account_Confirmation });
            add(DataAccess.GetQuerySubType.Rpt_LoanInterestDetail, "", "tm.branch_id", new[] { AbMenuMaster.Rpt_LoanInterestSummary_DebtorsCreditors });
            // A ledger opened from the trial balance (its zoom) as the ledger family shows it.
            add(DataAccess.GetQuerySubType.Rpt_SubLedger, "", "TM.branch_id", new[] { AbMenuMaster.MASTER_SUB_LEDGER });
            add(DataAccess.GetQuerySubType.Rpt_CashBankBook, "", "TM.branch_id", new[] { AbMenuMaster.LEDGER_BANK });
            // These ledger-type menus share the plain general ledger. GetReportData may still
            // switch the statement to the sub-ledger one when every ledger chosen is a sub-ledger.
            add(DataAccess.GetQuerySubType.Rpt_GeneralLedger, "", "TM.branch_id", new[] { AbMenuMaster.LEDGER_COST_CENTER, AbMenuMaster.LEDGER_LOT, AbMenuMaster.LEDGER_TAX,
                AbMenuMaster.LEDGER_TAX_LOCATION_WISE, AbMenuMaster.LEDGER_TAX_AGAINST_BILL });
            add(DataAccess.GetQuerySubType.Rpt_GeneralLedger, "", "TM.branch_id", new[] { AbMenuMaster.LEDGER, AbMenuMaster.RPT_ITEMLEDGER });
            // Every trial balance menu runs one statement. The menus differ only in how the
            // shaping lays out the rows.
            add(DataAccess.GetQuerySubType.Rpt_TrialBalance, "", "TM.branch_id", new[] { AbMenuMaster.RPT_LEDGER_BALANCE, AbMenuMaster.RPT_TRIAL_BALANCE, AbMenuMaster.TRIAL_BALANCE,
                AbMenuMaster.TRIAL_BALANCE_PRIMARY, AbMenuMaster.Rpt_GroupTrialBalance });
            // The balance sheet and profit-and-loss menus share Rpt_BalanceSheet and differ only
            // in which main_parent_code values their condition keeps. The location column is null
            // because GetReportParameters passes this statement's locations and projects as a
            // separate replaced parameter on the postings.
            add(DataAccess.GetQuerySubType.Rpt_BalanceSheet, " and X.main_parent_code in ('10000000', '20000000') ", null, new[] { AbMenuMaster.RPT_BALANCE_SHEET, AbMenuMaster.BALANCE_SHEET,
                AbMenuMaster.BALANCE_SHEET_GROUP, AbMenuMaster.BALANCE_SHEET_HORIZONTAL, AbMenuMaster.BALANCE_SHEET_PRIMARY, AbMenuMaster.BalanceSheetStatement, AbMenuMaster.BalanceSheetStatementV,
                AbMenuMaster.Rpt_GroupBalanceSheet, AbMenuMaster.Rpt_GroupBalanceSheet_Vertical, AbMenuMaster.Rpt_GroupBalanceSheet_VerticalHorizontal });
            add(DataAccess.GetQuerySubType.Rpt_BalanceSheet, " and X.main_parent_code in ('30000000', '40000000') ", null, new[] { AbMenuMaster.RPT_PROFIT_AND_LOSS, AbMenuMaster.PROFIT_LOSS,
                AbMenuMaster.PROFIT_LOSS_GROUP, AbMenuMaster.ProfitLossA, AbMenuMaster.ProfitLossFullStatement, AbMenuMaster.ProfitLossStatement, AbMenuMaster.ProfitLossStatementV,
                AbMenuMaster.ProfitLossStatement_Account, AbMenuMaster.Rpt_GroupBalanceSheetProfit_VerticalHorizontal, AbMenuMaster.Rpt_GroupBalanceSheetProfit,
                AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_VerticalHorizontal, AbMenuMaster.Rpt_ProfitLossComparativeStatment_VerticalHorizontal });
            // Entries with a null location column get no location condition from
            // GetReportParameters.
            add(DataAccess.GetQuerySubType.Rpt_OpeningBalanceSheet, "", null, new[] { AbMenuMaster.Rpt_OpeningBalanceSheet_VerticalHorizontal });
            add(DataAccess.GetQuerySubType.Rpt_BudgetVsActual, "", null, new[] { AbMenuMaster.Rpt_CompanyWiseBudgetVsActual });
            add(DataAccess.GetQuerySubType.Rpt_DayBook, "", "TM.branch_id", new[] { AbMenuMaster.RPT_DAY_BOOK, AbMenuMaster.DAY_BOOK });
            add(DataAccess.GetQuerySubType.Rpt_CashFlowStatement, "", "TM.branch_id", new[] { AbMenuMaster.RPT_CASH_FLOW });
            // The cash book and the bank book share one statement. Each one keeps only the ledgers
            // whose cash_bank_type matches its kind, with the enum value written into the SQL as
            // an integer.
            add(DataAccess.GetQuerySubType.Rpt_CashBankBook, " and L.cash_bank_type = " + (int)ABCashBankType.Cash + " ", "TM.branch_id", new[] { AbMenuMaster.RPT_CASH_BOOK });
            add(DataAccess.GetQuerySubType.Rpt_CashBankBook, " and L.cash_bank_type = " + (int)ABCashBankType.Bank + " ", "TM.branch_id", new[] { AbMenuMaster.RPT_BANK_BOOK, AbMenuMaster.BANK_BOOK,
                AbMenuMaster.BANK_BOOK_WITH_CHILD });
            // Receivables keep the outstanding rows of customer-nature groups and narrow them on
            // the outstanding row's own location_id. The payables entry further down uses the
            // supplier nature instead.
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingPartyLevel, " and OG.nature_type = " + (int)AbLedgerNature.Customer + " ", "OS.location_id",
                new[] { AbMenuMaster.RPT_RECEIVABLES, AbMenuMaster.RECEIVABLE_OUTSTANDING, AbMenuMaster.RPT_INVOICE_AGEING, AbMenuMaster.AGEING_ANALYSIS_RECEIVABLE });
            // The bill-to-bill ageing at party level, on the customer side. The next entry runs
            // the same statement for vendors, with the supplier nature.
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_PartyLevel, " and OG.nature_type = " + (int)AbLedgerNature.Customer + " ", "OS.location_id",
                new[] { AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Customerwise, AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Customerwise_Pivot,
                    AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Customerwise, AbMenuMaster.ReportCustomeAgeingAnalysesBilltoBill });
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_PartyLevel, " and OG.nature_type = " + (int)AbLedgerNature.Supplier + " ", "OS.location_id",
                new[] { AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Vendorwise, AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Vendorwise_Pivot,
                    AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Vendorwise, AbMenuMaster.ReportCustomerVendor_AgeingAnalyses_BilltoBill_Payable });
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_LedgerWise, " and OG.nature_type = " + (int)AbLedgerNature.Customer + " ", "OS.location_id",
                new[] { AbMenuMaster.AgeingSundryDebtorsMonthWiseBilltoBillLedgerWise, AbMenuMaster.CustomerAgeingAnalysisMonthWiseBilltoBillLedgerWise });
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_BilltoBill_LedgerWise, " and OG.nature_type = " + (int)AbLedgerNature.Supplier + " ", "OS.location_id",
                new[] { AbMenuMaster.AgeingSundryCreditorsMonthWiseBilltoBillLedgerWise, AbMenuMaster.VendorAgeingDueonAnalysesMonthWiseBilltoBillLedgerWise });
            // The FIFO ageing works from postings, so its location filter goes on TM.branch_id and
            // not on the outstanding rows' OS.location_id.
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorAgeingAnalyses_FifoBased, " and OG.nature_type = " + (int)AbLedgerNature.Customer + " ", "TM.branch_id",
                new[] { AbMenuMaster.FormRptCustomerAgeing });
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingPartyLevel, " and OG.nature_type = " + (int)AbLedgerNature.Supplier + " ", "OS.location_id",
                new[] { AbMenuMaster.RPT_PAYABLES, AbMenuMaster.PAYABLE_OUTSTANDING, AbMenuMaster.RPT_BILL_AGEING, AbMenuMaster.AGEING_ANALYSIS_PAYABLE });
            // The general outstanding menus add no nature condition, so customers and suppliers
            // both appear.
            add(DataAccess.GetQuerySubType.Rpt_CustomerVendorBillwiseOutstandingPartyLevel, "", "OS.location_id", new[] { AbMenuMaster.RPT_OUTSTANDING, AbMenuMaster.BILL_WISE_OUTSTANDING,
                AbMenuMaster.BILL_WISE_OUTSTANDING_PRIMARY, AbMenuMaster.PARTY_OUTSTANDING, AbMenuMaster.BILL_OUTSTANDING_REPORT, AbMenuMaster.PARTY_OUTSTANDING_PRIMARY,
                AbMenuMaster.PRIMARY_OUTSTANDING, AbMenuMaster.LEDGER_OUTSTANDING, AbMenuMaster.LEDGER_OUTSTANDING_PRIMARY, AbMenuMaster.ACCOUNT_GROUP_WISE_OUTSTANDING });
            // The sales registers and item or party views share the invoice register with the
            // sales condition. GetReportParameters also narrows their lines (D) by the item
            // filters.
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegister, sales, "H.branch_id", new[] { AbMenuMaster.RPT_SALES_REGISTER, AbMenuMaster.RPT_SALES_BY_ITEM, AbMenuMaster.RPT_SALES_BY_PARTY,
                AbMenuMaster.RPT_ITEM_INVOICE_DETAIL_BY_PARTY, AbMenuMaster.Sales_Item });
            add(DataAccess.GetQuerySubType.Rpt_InvoiceBillSummary, sales, "H.branch_id", new[] { AbMenuMaster.RPT_SALES_SUMMARY, AbMenuMaster.RPT_ITEM_INVOICE_SUMMARY_BY_PARTY });
            // The supplies the GSTR-1 summary splits: the sales, their returns and notes, of the GSTIN filed.
            dic[AbMenuMaster.Report_GST_R1_Summary_Supplies] = new MenuReport { query = DataAccess.GetQuerySubType.Rpt_InvoiceRegister,
                condition = " and H.vtype in (" + DataAccess.Supplies + ") ", location_column = "H.branch_id", gstin = true };
            // Same invoice register, now holding only the sales returns and notes.
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegister, sales_returns, "H.branch_id", new[] { AbMenuMaster.RPT_SALES_RETURN_REGISTER });
            // The Nepali sales register excludes only the purchase and goods-only side, so its
            // returns and notes are kept alongside the sales.
            add(DataAccess.GetQuerySubType.Rpt_NepaliSalesRegister, " and H.vtype not in (" + purchase_side + ") ", "H.branch_id", new[] { AbMenuMaster.Rpt_NepaliSalesRegister });
            // The purchase registers run the same invoice register with only purchase vtypes.
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegister, purchase_docs, "H.branch_id", new[] { AbMenuMaster.RPT_PURCHASE_REGISTER, AbMenuMaster.RPT_PURCHASE_BY_ITEM,
                AbMenuMaster.RPT_PURCHASE_BY_PARTY, AbMenuMaster.Purchase_Item });
            add(DataAccess.GetQuerySubType.Rpt_InvoiceBillSummary, purchase_docs, "H.branch_id", new[] { AbMenuMaster.RPT_PURCHASE_SUMMARY });
            // The registers whose shaping adds each bundle line's main item (ModifyDatasetInvoiceRegister), and the serial matrix.
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegister, sales, "H.branch_id", new[] { AbMenuMaster.SALES_BY_CUSTOM_BUNDLE });
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegister, purchase_docs, "H.branch_id", new[] { AbMenuMaster.PURCHASE_PRODUCTION_REGISTER });
            // The serial-number register is one of the line statements, so item filters apply to
            // its D rows as well.
            add(DataAccess.GetQuerySubType.Rpt_InvoiceRegisterWithSerialNo, sales, "H.branch_id", new[] { AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise,
                AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise_WithLabel });
            // The POS tender summary narrows by location on H but gets no item filters, because
            // its statement is not one of the line statements.
            add(DataAccess.GetQuerySubType.Rpt_POSDayWiseTenderSummaryCounterDayWise, "", "H.branch_id", new[] { AbMenuMaster.Rpt_POSDayWiseTenderSummary });
            // Order registers are line statements. The sales and purchase sides differ only by
            // their vtype condition.
            add(DataAccess.GetQuerySubType.Rpt_OrderRegister, sales, "H.branch_id", new[] { AbMenuMaster.RPT_SALES_ORDER_REGISTER, AbMenuMaster.RPT_SALES_ORDER_SUMMARY, AbMenuMaster.RPT_ITEM_ORDER_DETAIL });
            add(DataAccess.GetQuerySubType.Rpt_OrderRegister, purchase_docs, "H.branch_id", new[] { AbMenuMaster.RPT_PURCHASE_ORDER_REGISTER, AbMenuMaster.RPT_PURCHASE_ORDER_SUMMARY,
                AbMenuMaster.RPT_ITEM_PO_DETAIL_BY_PARTY, AbMenuMaster.RPT_ITEM_PO_SUMMARY_BY_PARTY });
            add(DataAccess.GetQuerySubType.Rpt_RentalItemBookingRegister, sales, "H.branch_id", new[] { AbMenuMaster.Rental_Item_Booking_Detail_Report });
            // Pending orders reuse the sales condition. The production-planning menus are listed
            // here alongside the plain pending list.
            add(DataAccess.GetQuerySubType.Rpt_PendingOrder, sales, "H.branch_id", new[] { AbMenuMaster.RPT_SALES_ORDER_PENDING_LIST, AbMenuMaster.RPT_SALES_ORDER_PENDING_SUMMARY,
                AbMenuMaster.SalesOrderPending, AbMenuMaster.rSOPendingDetails, AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning,
                AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning_Summary });
            add(DataAccess.GetQuerySubType.Rpt_PendingOrder, purchase_docs, "H.branch_id", new[] { AbMenuMaster.RPT_PURCHASE_ORDER_PENDING_LIST, AbMenuMaster.RPT_PURCHASE_ORDER_PENDING_SUMMARY,
                AbMenuMaster.PurchasePendingOrder });
            // The TDS register narrows by location on its own alias T.
            add(DataAccess.GetQuerySubType.Rpt_TDSRegister, "", "T.branch_id", new[] { AbMenuMaster.TDSReportVendor });
            // Stock statements narrow by location on ST.branch_id. That exact value also tells
            // GetReportParameters to apply the item, attribute and warehouse filters to the ST
            // rows.
            add(DataAccess.GetQuerySubType.Rpt_StockLedger, "", "ST.branch_id", new[] { AbMenuMaster.RPT_STOCK_REGISTER });
            add(DataAccess.GetQuerySubType.Rpt_StockTrial, "", "ST.branch_id", new[] { AbMenuMaster.STOCK_DETAILS, AbMenuMaster.InvReport_StockBalanceReport });
            add(DataAccess.GetQuerySubType.Rpt_StockSummary, "", "ST.branch_id", new[] { AbMenuMaster.RPT_Stock_Summary_AE });
            add(DataAccess.GetQuerySubType.Rpt_StockTrial_LocationWarehouseWise, "", "ST.branch_id", new[] { AbMenuMaster.Stock_Summary_LocationWise });
            add(DataAccess.GetQuerySubType.Rpt_StockValuation, "", "ST.branch_id", new[] { AbMenuMaster.RPT_STOCK_VALUATION, AbMenuMaster.Stock_Inventory_Valuation });
            add(DataAccess.GetQuerySubType.Rpt_StockValuationNew_ItemBalanceLocationWarehouseWise, "", "ST.branch_id", new[] { AbMenuMaster.Rpt_StockValuationNew_CategoryWise });
            // The bank stock statement also gets the PartyBalance table from AddReportTables.
            // GetReportData splits that table into customers and suppliers.
            add(DataAccess.GetQuerySubType.Rpt_StockStatementForBank, "", "ST.branch_id", new[] { AbMenuMaster.RPT_Stock_Statement_Bank });
            // The stock ageing also gets the Receiving table of receipts from AddReportTables.
            add(DataAccess.GetQuerySubType.Rpt_StockAgeing, "", "ST.branch_id", new[] { AbMenuMaster.RPT_STOCK_AGEING });
            add(DataAccess.GetQuerySubType.Rpt_StockValuationDetail_Balance, "", "ST.branch_id", new[] { AbMenuMaster.STOCK_VALUATION_DETAIL });
            add(DataAccess.GetQuerySubType.Rpt_ItemMovementAnalysis, "", "ST.branch_id", new[] { AbMenuMaster.RPT_ITEM_MOVEMENT });
            // The pay slip has no location column. GetReportParameters appends the month and year
            // after its condition, and AddReportTables adds CompanyInfo and LeaveBalance.
            add(DataAccess.GetQuerySubType.Rpt_GeneratePaySlip, "", null, new[] { AbMenuMaster.RPT_PAY_SLIP_EMPLOYEE });
            add(DataAccess.GetQuerySubType.Rpt_PFReturnRegister, "", null, new[] { AbMenuMaster.RPT_ECR_EPF_R2 });
            add(DataAccess.GetQuerySubType.Rpt_VATReturn_MiddleEast, "", "H.branch_id", new[] { AbMenuMaster.MENU_VATRETURN });
            // The field is set only once the whole table is complete.
            dicMenuReport = dic;
            return dic;
        }

        /// <summary>The statement of a menu listed here.</summary>
        internal static bool GetMenuReportQuery(AbMenuMaster report_type, out DataAccess.GetQuerySubType query_type)
        {
            // Looks a menu up in the table only. Matching on enum names is left to GetReportQuery.
            MenuReport r;
            // The out value is assigned before the lookup so it is defined even when the method
            // returns false.
            query_type = DataAccess.GetQuerySubType.GetMisc;
            if (!MenuReports().TryGetValue(report_type, out r)) return false;
            query_type = r.query;
            return true;
        }

        /// <summary>
        /// The parameters of a report's statement: the menu's condition with the location chosen
        /// pasted into the condition slot, and for the party ledger and account confirmation their own
        /// order (@4 the kind of party the menu shows, @5 the condition with the parties chosen, @6 the
        /// confirmation's currency of parties without postings in another), the item filters on the
        /// lines of a register, the stock rows (and their warehouse) or the GSTR-3B zoom; the balance sheet and
        /// profit and loss narrow their postings (@5) to the locations and projects chosen.
        /// </summary>
        internal static List<QueryParamML> GetReportParameters(APIExtendedData apiData, AbMenuMaster menu, DataAccess.GetQuerySubType query_type, List<QueryParamML> parameters, AbIReportFilter filter_data)
        {
            // Builds the statement's parameter list from the menu's entry and the filter items.
            MenuReport r;
            // A menu with no entry keeps the caller's list as it is: enterprise, company, from, to
            // and the empty condition.
            if (!MenuReports().TryGetValue(menu, out r)) return parameters;
            // The entry's condition is only read. Everything added below goes into this local
            // copy, so the cached entry is never changed.
            string condition = r.condition;
            // For the GSTR-3B ITC zoom, the gstin filter value carries "G|n", where n is the
            // ABGst3BITC category. The code splits that value into its GSTIN part and a condition
            // on the lines.
            if (menu == AbMenuMaster.GstReport3BITC)
            {
                // A GSTR-3B row zoomed: its key (voucher_id, "<GSTIN>|<ITC category>") comes as the GSTIN chosen; it lists the lines the row counts.
                string[] key = ABConvert.ToString(filter_data.gstin.value).Split('|');
                // The filter item itself is overwritten, so the GSTIN filter added below sees only
                // the GSTIN part. The caller's filter_data keeps that shortened value afterwards.
                filter_data.gstin.value = key[0];
                // A value without "|" gives no line condition; only the GSTIN is then applied.
                if (key.Length > 1) condition += " and " + DataAccess.Gstr3BRowLines((ABGstr3BITC)ABConvert.ToInt32(key[1]));
            }
            // The location condition uses the entry's column. AddFilter fills the {0} of the
            // pattern from the chosen location filter.
            if (r.location_column != null) condition += AddFilter(apiData, menu, filter_data.location, " and " + r.location_column + " in ({0}) ");
            // GSTIN entries compare each document's effective GSTIN (the location's own, or the
            // company's when that is empty) with the chosen GSTINs.
            if (r.gstin) condition += AddFilter(apiData, menu, filter_data.gstin, " and " + LocationGstin + " in ({0}) ");
            // The item filters (the item, its group, category, type and attributes; the line's attributes) on a register's lines (D), the stock rows (ST) or the GSTR-3B zoom's lines (det).
            string line = r.location_column == "ST.branch_id" ? "ST" : (new[] { DataAccess.GetQuerySubType.Rpt_InvoiceRegister, DataAccess.GetQuerySubType.Rpt_InvoiceRegisterWithSerialNo, DataAccess.GetQuerySubType.Rpt_OrderRegister, DataAccess.GetQuerySubType.Rpt_PendingOrder }.Contains(query_type) ? "D" : (query_type == DataAccess.GetQuerySubType.Rpt_GstReport3BITC ? "det" : null));
            // The item-master conditions are built once and then reused inside a subquery on
            // whichever line alias applies.
            string items = AddFilterItemMaster(apiData, menu, filter_data);
            // Item filters apply only when a line alias exists and at least one item condition was
            // produced; otherwise no subquery is added.
            if (line != null && items != "") condition += " and " + line + ".item_id in (select mst_item.id from mst_item where 1 = 1 " + items + ") ";
            // The attribute filter is added whenever a line alias exists, whether or not any item
            // filter was set.
            if (line != null) condition += AddAttributeFilter(apiData, menu, filter_data, " and " + line + ".attribute1_id in ({0}) ", AbMenuMaster.mst_item);
            // The warehouse filter applies only to stock rows, because only those carry
            // ST.warehouse_id.
            if (line == "ST") condition += AddFilter(apiData, menu, filter_data.warehouse, " and ST.warehouse_id in ({0}) ");
            // Keeps enterprise, company, from and to. The caller's empty condition placeholder is
            // dropped, and the condition built here is added back at the position this statement
            // expects.
            List<QueryParamML> list = parameters.Take(4).ToList();
            if (query_type == DataAccess.GetQuerySubType.Rpt_PartyLedger || query_type == DataAccess.GetQuerySubType.Rpt_Party_Account_Confirmation)
            {
                // The party kind is Master_Customer for the customer statement and Master_Vendor
                // for the vendor statement. Every other menu of these two statements passes 0.
                AbMenuMaster kind = menu == AbMenuMaster.RPT_CUSTOMER_STATEMENT ? AbMenuMaster.Master_Customer : (menu == AbMenuMaster.RPT_VENDOR_STATEMENT ? AbMenuMaster.Master_Vendor : 0);
                // The chosen parties narrow P.id. This happens only for these two statements; for
                // others the party filter is applied to the rows later in GetReportData.
                condition += AddFilter(apiData, menu, filter_data.party, " and P.id in ({0}) ");
                // The party kind goes right after the period and before the condition, which is
                // the order these two statements expect.
                list.Add(new QueryParamML(ParamTypeML.Int, (int)kind));
            }
            // The condition is always present in the list, as an empty string if no filter added
            // anything.
            list.Add(new QueryParamML(ParamTypeML.ReplaceInQuery, condition));
            // The account confirmation takes the company's base currency as its last parameter,
            // after the condition.
            if (query_type == DataAccess.GetQuerySubType.Rpt_Party_Account_Confirmation) list.Add(new QueryParamML(ParamTypeML.String, ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code));
            // The balance sheet statement takes two more replaced fragments after the condition:
            // the postings filter, then extra closing columns.
            if (query_type == DataAccess.GetQuerySubType.Rpt_BalanceSheet)
            {
                // The postings summed: of the locations and projects chosen.
                list.Add(new QueryParamML(ParamTypeML.ReplaceInQuery, AddFilter(apiData, menu, filter_data.location, " and TM.branch_id in ({0}) ")
                    + AddFilter(apiData, menu, filter_data.project, " and TM.project_id in ({0}) ")));
                // The account-wise statement has a closing column for each month, location or project the
                // statements by month, location and project (GetProfitLossStatementMonthWise, ...) lay beside it.
                list.Add(new QueryParamML(ParamTypeML.ReplaceInQuery, menu != AbMenuMaster.ProfitLossStatement_Account ? ""
                    : string.Concat(Enumerable.Range(1, 12).Select(i => ", cast(0 as decimal(20,6)) as Closing_" + i))));
            }
            // The pay slip's month and year come from the filter items as integers;
            // ABConvert.ToInt32 decides what an empty value becomes.
            if (query_type == DataAccess.GetQuerySubType.Rpt_GeneratePaySlip)
            {
                // The pay slip's month and year.
                list.Add(new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(filter_data.month.value)));
                // The year follows the month, in the order the statement reads them.
                list.Add(new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(filter_data.year.value)));
            }
            // Returns a new list. The caller's list is not changed, although filter_data may have
            // been changed for the GSTR-3B zoom.
            return list;
        }

        /// <summary>
        /// The second table a report's shaping reads, run with the report's parameters: the
        /// party ledger's opening and closing of each party (OpeningClosing), the receipts the
        /// stock ageing places the stock by (Receiving). Every column takes empty values, as the
        /// rows the shaping adds leave some out. Returns the error, if any.
        /// </summary>
        internal static string AddReportTables(APIExtendedData apiData, DataAccess.GetQuerySubType query_type, DataSet ds, List<QueryParamML> parameters)
        {
            // The shaping adds opening, total and difference rows that fill only some columns.
            foreach (DataTable table in ds.Tables)
            {
                // Applies to every table already in the DataSet, so the report's own table can
                // take the rows the shaping builds.
                foreach (DataColumn dc in table.Columns)
                {
                    // Added rows may leave a column empty, which would fail on a non-nullable
                    // column.
                    dc.AllowDBNull = true;
                    // The shaping writes totals and balances into existing cells, which a
                    // read-only column would reject.
                    dc.ReadOnly = false;
                }
            }
            // The report's other tables, in order: GSTR-3B's inter-state supplies (3.2) and set-off (6.1);
            // the parties' balances beside the bank's stock statement.
            var seconds = new List<KeyValuePair<DataAccess.GetQuerySubType, string>>();
            // Only the statements listed here get companion tables. Any other query_type leaves
            // the DataSet with its original tables and returns "".
            if (query_type == DataAccess.GetQuerySubType.Rpt_PartyLedger)
            {
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_PartyLedgerOpeningClosing, "OpeningClosing"));
            }
            else if (query_type == DataAccess.GetQuerySubType.Rpt_StockAgeing)
            {
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_StockAgeing_Receiving, "Receiving"));
            }
            else if (query_type == DataAccess.GetQuerySubType.Rpt_StockStatementForBank)
            {
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_StockStatementForBank_PartyBalance, "PartyBalance"));
            }
            else if (query_type == DataAccess.GetQuerySubType.Rpt_GSTR3B)
            {
                // The GSTR-3B companions are added in this order, so when the statement returns a
                // single table they land at Tables[1] and Tables[2], where GetReportData reads
                // them.
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_GSTR3B_2, "InterStateSupplies"));
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_GSTR3B_3, "SetOff"));
            }
            else if (query_type == DataAccess.GetQuerySubType.Rpt_GeneratePaySlip)
            {
                // GetReportData reads LeaveBalance by name, not by position, so the pay slip
                // depends on this table name.
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_GeneratePaySlip_CompanyInfo, "CompanyInfo"));
                seconds.Add(new KeyValuePair<DataAccess.GetQuerySubType, string>(DataAccess.GetQuerySubType.Rpt_GeneratePaySlip_LeaveBalance, "LeaveBalance"));
            }
            // Companion tables are added in list order, and the first failure stops the loop with
            // the tables added so far left in place.
            foreach (KeyValuePair<DataAccess.GetQuerySubType, string> second in seconds)
            {
                string name = second.Value;
                // A table name the DataSet already holds is not fetched again.
                if (ds.Tables.Contains(name)) continue;
                string error;
                // Each run gets fresh parameter objects built from the report's types and values,
                // with the same conditions and period as the main statement.
                DataSet ds2 = DataAccess.GetData(apiData, DatabaseType.Online, second.Key, out error, parameters.Select(p => new QueryParamML(p.m_ParamType, p.m_ParamValue)).ToArray());
                // A database error is returned as it is. GetReportData then answers with
                // APIReturnCode.Error.
                if (!string.IsNullOrWhiteSpace(error)) return error;
                // A companion returning no table is treated as an error, and the message names the
                // statement.
                if (ds2 == null || ds2.Tables.Count == 0) return second.Key + ": no data";
                // The first table is copied because a DataTable can belong to only one DataSet;
                // adding the original from ds2 would throw.
                DataTable dt = ds2.Tables[0].Copy();
                // The name under which GetReportData and the shaping look the table up.
                dt.TableName = name;
                // Only nullability is relaxed here. The copy's columns keep their ReadOnly
                // settings.
                foreach (DataColumn dc in dt.Columns) dc.AllowDBNull = true;
                // The table is appended after the report's own tables, so Tables[0] stays the
                // report's rows.
                ds.Tables.Add(dt);
            }
            // An empty string tells GetReportData that all companion tables were added.
            return "";
        }
    }
}
