/*
 * Serves the dashboard calls of the data service, turning per-widget and per-key-figure results
 * into JSON inside an ABServiceRetObject. Each call first resolves the caller's context through
 * APIExtendedData.GetExtendedData and passes any gate checks that apply (maintenance switch,
 * subscription expiry, product tier). It then computes the skip-branch id once and passes it, with
 * the filter, to the FABDataService helper for each requested widget or key figure. The fixed-list
 * calls take the types from the caller, while the dynamic calls read the user's saved dashboard
 * configuration and build their output from it. Failures come back as return codes, and exceptions
 * are logged and returned as Error results prefixed with the call's name.
 */
using System;
using System.Web;
using System.Data;
using System.Reflection;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ABGeneral;

using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers;
using StackExchange.Redis;

namespace ABServer {
    public partial class ABDataService : IABDataService {

        /// <summary>
        /// Returns one AbDashboardItem per requested widget type, in the order of widget_type_list,
        /// serialized as a JSON list. The first widget whose helper reports text through stmt ends
        /// the whole call, and any items already built are dropped.
        /// </summary>
        public ABServiceRetObject GetDashboardWidgetDataList(List<AbDashboardWidgetType> widget_type_list, AbIDashboardFilter filter) {
            // The maintenance switch is checked before the filter, so while it is on even a null
            // filter gets code OK, the notice text and an empty JSON list.
            if(FABDataService.StopAdvanceOperation(AdvanceOperationType.Dashboard)) { return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new List<AbDashboardItem>())); }

            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if(filter == null) {return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : filter");}
            string stmt = string.Empty;
            try {
                // retobject starts as a generic Error result; if no caller context can be
                // resolved, that object is returned as it stands.
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }

                List<AbDashboardItem> ret_data_list = new List<AbDashboardItem>();

                // Computed once here and reused for every widget so that all widgets in one
                // response see the same branch exclusion.
                string skip_branch_id = FABDataService.GetSkipBranchID(extendeddata);

                // A null widget_type_list makes the foreach throw, which the catch below turns
                // into an Error result. An empty list yields OK with an empty JSON list.
                foreach(AbDashboardWidgetType widget_type in widget_type_list) {
                    AbDashboardItem item = FABDataService.GetDashboardWidgetDataNew(extendeddata, widget_type, filter, skip_branch_id, out stmt);
                    // stmt is the helper's out channel for a failure message; a blank or
                    // whitespace value means success. For example, with three types where the
                    // second sets stmt, only that message is returned and no data is sent.
                    if(!string.IsNullOrWhiteSpace(stmt)) {
                        return new ABServiceRetObject(APIReturnCode.Error, stmt);
                    }

                    ret_data_list.Add(item);
                }

                // Only the data list is serialized here; ReturnOK is then given the filled object
                // to produce the success result.
                retobject.JsonDataTable = ABConvert.ClassToJson(ret_data_list);

                return AbGeneralFunction.ReturnOK(retobject);

            }catch(Exception ex) {
                // The exception is logged with the current method's metadata. The caller receives
                // code Error with "API: <method name>", a newline and the exception message, and
                // every method in this file repeats this pattern.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDashboardWidgetDataList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #region Fill Dashboard

        /// <summary>
        /// Builds the fixed dashboard of five widgets. The FinancialYearAnalysis widget's Data
        /// holds a whole serialized AbIDashboardOutput, which becomes the base object, and four
        /// more widgets are then attached to named fields of it.
        /// </summary>
        public ABServiceRetObject GetDashboardDataNew(AbIDashboardFilter filter) {
            if(FABDataService.StopAdvanceOperation(AdvanceOperationType.Dashboard)) { return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new AbIDashboardOutput())); }

            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if(filter == null) {return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : filter");}
            string stmt = string.Empty;
            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }
                // Unlike the maintenance check, an expired subscription is reported with its own
                // return code rather than as OK.
                if(FABDataService.IsSubscriptionExpired(extendeddata)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                string skip_branch_id = FABDataService.GetSkipBranchID(extendeddata);

                AbIDashboardOutput op = new AbIDashboardOutput();

                // This widget must be fetched first because its result replaces op entirely;
                // fields assigned before this point would be lost when op is replaced.
                AbDashboardItem first = FABDataService.GetDashboardWidgetDataNew(extendeddata, AbDashboardWidgetType.FinancialYearAnalysis, filter, skip_branch_id, out stmt);
                if(first != null) { op = ABConvert.JsonToClass(typeof(AbIDashboardOutput), first.Data) as AbIDashboardOutput; }

                // stmt is overwritten by each helper call and not read in this method. A null item
                // only leaves the matching field of op at the value it had after deserialization.
                first = FABDataService.GetDashboardWidgetDataNew(extendeddata, AbDashboardWidgetType.LastMonthAnalysisDirectExpense, filter, skip_branch_id, out stmt);
                if(first != null) { op.last_6_month_direct_expense = first; }

                first = FABDataService.GetDashboardWidgetDataNew(extendeddata, AbDashboardWidgetType.LastMonthAnalysisOperatingExpenses, filter, skip_branch_id, out stmt);
                if(first != null) { op.last_6_month_operational_expense = first; }

                first = FABDataService.GetDashboardWidgetDataNew(extendeddata, AbDashboardWidgetType.CashInflowOutflowLast6Month, filter, skip_branch_id, out stmt);
                if(first != null) { op.cash_inflow_outflow_last_6_month = first; }

                first = FABDataService.GetDashboardWidgetDataNew(extendeddata, AbDashboardWidgetType.Top6ItemSold, filter, skip_branch_id, out stmt);
                if(first != null) { op.top_6_item_sold = first; }

                // The response carries one object rather than a list, so callers of this method
                // read a different JSON shape than the list-returning calls.
                retobject.JsonDataTable = ABConvert.ClassToJson(op);

                return AbGeneralFunction.ReturnOK(retobject);

            }catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDashboardDataNew" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns extra dashboard counters; at present it fills only the count of items below
        /// their minimum stock level. It has no maintenance check, and the filter argument is not
        /// read.
        /// </summary>
        public ABServiceRetObject GetDashboardDataAdditional(AbIDashboardFilter filter) {
            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string stmt = "";

            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }
                if(FABDataService.IsSubscriptionExpired(extendeddata)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                // In MDB data mode for the service, the method returns a result built with code 0
                // and an empty message before any query runs.
                if(offlineparameters.isMDBDataModeforService()) { return new ABServiceRetObject(0, ""); }

                DashboardDataAdditionalInfo info = new DashboardDataAdditionalInfo();

                // Both ids go through EscapeSqlLiteral because they are concatenated inside
                // single-quoted literals in the SQL text below, including the arguments passed to
                // GetItemBalance.
                string enterprise_id = EscapeSqlLiteral(extendeddata.enterprise_id);
                string company_id = EscapeSqlLiteral(extendeddata.company_id);

                // Counts items of the item master type that have a positive minimum_level and a
                // GetItemBalance result below that level, where a null balance counts as 0. For
                // example, minimum 10 with balance 4 gives 6 > 0 and is counted, minimum 10 with a
                // null balance gives 10 and is counted, and a null minimum becomes 0 and is
                // excluded. The master_type number comes from
                // AbMenuMaster.MasterType_Item.GetHashCode().
                DataSet dsTemp = FABDataService.GetMisc(extendeddata, " select Count(*) as cnt " +
                                    " from mst_item " +
                                    " where enterprise_id = '" + enterprise_id + "' " +
                                    " and company_id = '" + company_id + "' " +
                                    " and ifnull(minimum_level, 0) > 0 " +
                                    " and minimum_level - ifnull(GetItemBalance('" + enterprise_id + "', '" + company_id + "', mst_item.id, '', '', '" + Guid.Empty + "', now()), 0) > 0 " +
                                    " and master_type = " + AbMenuMaster.MasterType_Item.GetHashCode(), DatabaseType.Online, out stmt);

                // The count is read only when the DataSet passes the validity check. Otherwise
                // item_with_min_level_count keeps its default, and the call still returns OK.
                if(!AbValidateData.IsNotValidDataSet(dsTemp)) {
                    info.item_with_min_level_count = ABConvert.ToInt32(dsTemp.Tables[0].Rows[0]["cnt"]);
                }

                retobject.JsonDataTable = ABConvert.ClassToJson(info);

                return AbGeneralFunction.ReturnOK(retobject);
            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDashboardDataAdditional" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Converts any value to its string form and escapes it with MySqlHelper.EscapeString for
        /// use inside a quoted MySQL literal. A null value becomes an empty string, so the query
        /// compares against ''.
        /// </summary>
        private static string EscapeSqlLiteral(object value) {
            if(value == null) { return string.Empty; }
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(value.ToString());
        }

        /// <summary>
        /// Works like GetDashboardWidgetDataList but for key figures: one AbDashboardKeyFigureItem
        /// per requested type, in request order.
        /// </summary>
        public ABServiceRetObject GetDashboardKeyFiguresDataList(List<AbDashboardKeyFigures> type_list, AbIDashboardFilter filter) {
            // This call uses the Key_Figures maintenance switch, not the Dashboard one, so the two
            // areas can be paused separately.
            if(FABDataService.StopAdvanceOperation(AdvanceOperationType.Key_Figures)) { return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new List<AbDashboardKeyFigureItem>())); }

            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if(filter == null) {return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : filter");}
            string stmt = string.Empty;
            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }

                string skip_branch_id = FABDataService.GetSkipBranchID(extendeddata);

                List<AbDashboardKeyFigureItem> ret_data_list = new List<AbDashboardKeyFigureItem>();

                foreach(AbDashboardKeyFigures type in type_list) {
                    AbDashboardKeyFigureItem item = FABDataService.GetDashboardKeyFiguresData(extendeddata, type, filter, skip_branch_id, out stmt);
                    // As with widgets, the first non-blank stmt aborts the whole list and returns
                    // only that message with code Error.
                    if(!string.IsNullOrWhiteSpace(stmt)) {
                        return new ABServiceRetObject(APIReturnCode.Error, stmt);
                    }

                    ret_data_list.Add(item);
                }

                retobject.JsonDataTable = ABConvert.ClassToJson(ret_data_list);

                return AbGeneralFunction.ReturnOK(retobject);

            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDashboardKeyFiguresDataList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Builds key-figure groups from the user's saved "KeyFiguresGroup" configuration. Each
        /// configured group gets a title, three key figures with their values, and the widget to
        /// open when the group is zoomed.
        /// </summary>
        public ABServiceRetObject GetDynamicDashboardKeyFigures(AbIDashboardFilter filter) {
            if(FABDataService.StopAdvanceOperation(AdvanceOperationType.Key_Figures)) { return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new List<AbDashboardKeyFigureGroupItem>())); }

            // Here the filter check comes before retobject is created, but the maintenance check
            // still takes precedence over it.
            if(filter == null) {return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : filter");}
            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string stmt = string.Empty;
            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }

                List<AbDashboardKeyFigureGroupItem> ret_data_list = new List<AbDashboardKeyFigureGroupItem>();

                // retobject is replaced by the configuration lookup for this user. From here on,
                // early returns hand back that lookup's result rather than the generic Error
                // object.
                retobject = FABDataService.DisplayDashboardConfiguration(extendeddata, extendeddata.user_id, "KeyFiguresGroup");
                ABIDashboardConfig conf = new ABIDashboardConfig();

                if(retobject.ReturnCode != APIReturnCode.OK) {
                    return retobject;
                } else {
                    conf = ABConvert.JsonToClass(typeof(ABIDashboardConfig), retobject.JsonDataTable) as ABIDashboardConfig;
                    // When the configuration has no groups, the configuration response itself is
                    // returned unchanged, so the JSON holds the configuration and not a list of
                    // groups.
                    if(conf == null || conf.key_figure_groups == null || conf.key_figure_groups.Count <= 0) {
                        return retobject;
                    }
                }

                string skip_branch_id = FABDataService.GetSkipBranchID(extendeddata);

                // Groups are produced in configuration order, and each group type is handled
                // independently.
                foreach(ABIDashboardConfigKeyFigureGroupDetail widget in conf.key_figure_groups) {
                    AbDashboardKeyFigureGroupItem grp = new AbDashboardKeyFigureGroupItem();
                    grp.KeyFigureGroupType = widget.group_type;
                    grp.ZoomInfo = widget.zoom_info;
                    // For Sales, Purchase, SalesReturn, Receivables, Payables and ExpenseYTD, a
                    // zoom widget stored in the configuration is kept, and the default is used
                    // only when its widget_type is None. A group type with no case here is still
                    // added, with no title, no key figures and its stored zoom info.
                    switch(widget.group_type) {
                        case AbDashboardKeyFigureGroup.Sales:
                            grp.Title = "Sales";
                            // Each AbDashboardKeyFigureItem is created with two label strings and
                            // the key-figure type. Its Value is filled in later by the loop after
                            // the switch.
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("YTD:", "YTD", AbDashboardKeyFigures.YTDSales));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Sales for the Month :", AbDashboardKeyFigures.MonthlySales));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Sales for the Day   :", AbDashboardKeyFigures.DailySales));
                            // This check reads widget_type from the stored zoom_info, so that
                            // object must be present for these groups.
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Invoice_Sales, AbDashboardWidgetDataType.Graph, ABChartPallet.SalesPallet);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.Purchase:
                            grp.Title = "Purchase";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("YTD:", "YTD", AbDashboardKeyFigures.YTDPurchase));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Purchase for the Month :", AbDashboardKeyFigures.MonthlyPurchase));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Purchase for the Day   :", AbDashboardKeyFigures.DailyPurchase));
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Purchases, AbDashboardWidgetDataType.Graph, ABChartPallet.AshesofRoses);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.SalesReturn:
                            grp.Title = "Sales Return";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("YTD:", "YTD", AbDashboardKeyFigures.YTDSalesReturn));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Return for the Month :", AbDashboardKeyFigures.MonthlySalesReturn));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Return for the Day   :", AbDashboardKeyFigures.DailySalesReturn));
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Sales_Return_Invoice, AbDashboardWidgetDataType.Graph, ABChartPallet.Yellow);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.Receivables:
                            grp.Title = "Receivables";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Receivables :", "Receivables :", AbDashboardKeyFigures.Receivables));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Collection FTD :", AbDashboardKeyFigures.DailyCollection));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Collection MTD :", AbDashboardKeyFigures.MonthlyCollection));
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Debtors, AbDashboardWidgetDataType.Grid, ABChartPallet.BrownLand);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.Payables:
                            grp.Title = "Payables";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Payables :", "Payables :", AbDashboardKeyFigures.Payables));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Payment FTD :", AbDashboardKeyFigures.DailyPayments));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Payment MTD :", AbDashboardKeyFigures.MonthlyPayments));
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Payables, AbDashboardWidgetDataType.Grid, ABChartPallet.Mojo);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.ExpenseYTD:
                            grp.Title = "Expense YTD";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Expense:", "Expense   :", AbDashboardKeyFigures.YTDExpense));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Direct: ", "Direct Expense   :", AbDashboardKeyFigures.YTDDirectExpense));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Indirect: ", "Indirect Expense :", AbDashboardKeyFigures.YTDIndirectExpense));
                            if(grp.ZoomInfo.widget_type == AbDashboardWidgetType.None) {
                                grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Top15Expenses, AbDashboardWidgetDataType.Grid, ABChartPallet.Fiji);
                            }
                            break;
                        case AbDashboardKeyFigureGroup.ExpenseMTD:
                            grp.Title = "Expense MTD";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Expense:", "Expense   :", AbDashboardKeyFigures.MonthlyExpense));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Direct: ", "Direct Expense   :", AbDashboardKeyFigures.MonthlyDirectExpense));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Indirect: ", "Indirect Expense :", AbDashboardKeyFigures.MonthlyIndirectExpense));
                            // From ExpenseMTD onward, each case overwrites ZoomInfo
                            // unconditionally, so any zoom widget saved in the configuration for
                            // these groups is ignored.
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.LastMonthAnalysisDirectExpense, AbDashboardWidgetDataType.Grid, ABChartPallet.Edge);
                            break;
                        case AbDashboardKeyFigureGroup.CurrentAssetsLiability:
                            // The title is abbreviated, which keeps the text short for display.
                            grp.Title = "Cur.Assets/Liab.";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Investment/Capital :", "Investment/Capital :", AbDashboardKeyFigures.InvestmentCapital));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Asset :", "Current Asset :", AbDashboardKeyFigures.CurrentAssets));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Liabilities :", "Current Liabilities :", AbDashboardKeyFigures.CurrentLiabilities));
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.LastMonthAnalysisDirectExpense, AbDashboardWidgetDataType.Grid, ABChartPallet.Edge);
                            break;
                        case AbDashboardKeyFigureGroup.CashBank:
                            grp.Title = "Cash/Bank";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Cash/Bank Balance", "Cash/Bank Balance", AbDashboardKeyFigures.CashBankBalance));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Cash: ", "Cash Balance :", AbDashboardKeyFigures.CashBalance));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Bank: ", "Bank Balance :", AbDashboardKeyFigures.BankBalance));
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.CashBankLedger, AbDashboardWidgetDataType.Grid, ABChartPallet.CyanSky);
                            break;
                        case AbDashboardKeyFigureGroup.Invoices:
                            grp.Title = "Invoices";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("YTD", "YTD", AbDashboardKeyFigures.NoOfInvoice_YTD));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("MTD: ", "Count For the Month :", AbDashboardKeyFigures.NoOfInvoice_MTD));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("FTD: ", "Count For the Day  :", AbDashboardKeyFigures.NoOfInvoice_Today));
                            // Invoices, Masters, Employees and HRCost all assign the same zoom
                            // widget and palette.
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.CashInflowOutflowLast6Month, AbDashboardWidgetDataType.Grid, ABChartPallet.CyanSky);
                            break;
                        case AbDashboardKeyFigureGroup.Masters:
                            grp.Title = "Masters";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Custome: ", "Customer Count :", AbDashboardKeyFigures.NoOfCustomers));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Vendor: ", "Vendor Count   :", AbDashboardKeyFigures.NoOfVendors));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Item: ", "Item Count     :", AbDashboardKeyFigures.NoOfItems));
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.CashInflowOutflowLast6Month, AbDashboardWidgetDataType.Grid, ABChartPallet.CyanSky);
                            break;
                        case AbDashboardKeyFigureGroup.Employees:
                            grp.Title = "Employees";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Active:", "Active", AbDashboardKeyFigures.ActiveEmployee));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Left: ", "Left in Month : ", AbDashboardKeyFigures.LeftInMonth));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Join: ", "Join in Month : ", AbDashboardKeyFigures.JoinInMonth));
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.CashInflowOutflowLast6Month, AbDashboardWidgetDataType.Grid, ABChartPallet.CyanSky);
                            break;
                        case AbDashboardKeyFigureGroup.HRCost:
                            grp.Title = "HR Cost";
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("CTC: ", "Current Manpower CTC", AbDashboardKeyFigures.CurrentManPowerCost));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Salary: ", "Current Manpower CTC Salary", AbDashboardKeyFigures.CurrentManPowerSalary));
                            grp.KeyFigures.Add(new AbDashboardKeyFigureItem("Wages: ", "Current Manpower CTC Wages", AbDashboardKeyFigures.CurrentManPowerWages));
                            grp.ZoomInfo = new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.CashInflowOutflowLast6Month, AbDashboardWidgetDataType.Grid, ABChartPallet.CyanSky);
                            break;
                    }

                    // Each key figure in the group is looked up individually with the same filter
                    // and skip-branch id.
                    foreach(AbDashboardKeyFigureItem row in grp.KeyFigures) {
                        AbDashboardKeyFigureItem item = FABDataService.GetDashboardKeyFiguresData(extendeddata, row.KeyFigureType, filter, skip_branch_id, out stmt);
                        // A failed lookup does not fail the call. The row keeps the value it was
                        // constructed with, and the other key figures and groups continue.
                        if(string.IsNullOrWhiteSpace(stmt)) {
                            row.Value = item.Value;
                        } 
                    }

                    // The group is added whether or not its key-figure lookups succeeded.
                    ret_data_list.Add(grp);
                }

                retobject.JsonDataTable = ABConvert.ClassToJson(ret_data_list);

                return AbGeneralFunction.ReturnOK(retobject);

            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDynamicDashboardKeyFigures" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds widget data from the user's saved "Widget" configuration instead of a
        /// caller-supplied list. The configured view type and color palette are applied to each
        /// returned item.
        /// </summary>
        public ABServiceRetObject GetDynamicDashboardWidgets(AbIDashboardFilter filter) {
            if(FABDataService.StopAdvanceOperation(AdvanceOperationType.Dashboard)) { return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new List<AbDashboardItem>())); }

            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if(filter == null) {return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : filter");}
            string stmt = string.Empty;
            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }

                // retobject now holds the configuration lookup result, and a non-OK code is passed
                // straight back to the caller.
                retobject = FABDataService.DisplayDashboardConfiguration(extendeddata, extendeddata.user_id, "Widget");

                if(retobject.ReturnCode != APIReturnCode.OK) { return retobject; }

                ABIDashboardConfig conf = ABConvert.JsonToClass(typeof(ABIDashboardConfig), retobject.JsonDataTable) as ABIDashboardConfig;

                // No configured widgets gives code OK with an empty message and no JSON data,
                // which differs from the empty JSON list sent during maintenance.
                if(conf.widgets == null || conf.widgets.Count <= 0) { return new ABServiceRetObject(APIReturnCode.OK, ""); } 

                string skip_branch_id = FABDataService.GetSkipBranchID(extendeddata);

                List<AbDashboardItem> ret_data_list = new List<AbDashboardItem>();

                // Output follows configuration order minus skipped widgets. For example, with
                // three configured widgets where the second helper call returns null, the response
                // holds the first and third.
                foreach(ABIDashboardConfigWidgetDetail widget in conf.widgets) {
                    AbDashboardItem item = FABDataService.GetDashboardWidgetDataNew(extendeddata, widget.widget_type, filter, skip_branch_id, out stmt);
                    // Unlike GetDashboardWidgetDataList, stmt is not checked here; only a null
                    // item causes a widget to be skipped, and the remaining widgets are still
                    // returned.
                    if(item == null) { continue; }
                    // The configured view type and palette override whatever the helper put on the
                    // item, so the user's layout choice wins.
                    item.DataType = widget.view_type;
                    item.AbPallette = widget.color_pallet;
                    ret_data_list.Add(item);
                }

                retobject.JsonDataTable = ABConvert.ClassToJson(ret_data_list);

                return AbGeneralFunction.ReturnOK(retobject);

            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDynamicDashboardWidgets" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the monthly GSTR dashboard rows for the given GSTIN and year, serialized from a
        /// DataTable. gstin and fy are passed to the helper without checks here.
        /// </summary>
        public ABServiceRetObject GetGSTRDashboardMonthly (string gstin, int fy) {
            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            
            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }
                if(FABDataService.IsSubscriptionExpired(extendeddata)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                // Products of the Basic type are refused with code Error. This check runs after
                // the subscription check, so an expired Basic subscription is reported as expired.
                if(extendeddata.product_type == ABSubscriptionProductType.Basic) { return new ABServiceRetObject(APIReturnCode.Error, "Not available in Basic"); }

                // The GSTR period type is passed as the integer value of the AbCourierGSTRType
                // enum member.
                DataTable dt = FABDataService.GetGSTRDashboard(extendeddata, gstin, fy, (int)AbCourierGSTRType.Monthly);

                retobject.JsonDataTable = ABConvert.DataTableToJSon(dt);

                return AbGeneralFunction.ReturnOK(retobject);

            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetGSTRDashboardMonthly" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same flow as the monthly call, including the subscription and Basic product checks; only
        /// the GSTR type passed to GetGSTRDashboard differs.
        /// </summary>
        public ABServiceRetObject GetGSTRDashboardQuaterly(string gstin, int fy) {
            ABServiceRetObject retobject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try {
                APIExtendedData extendeddata = APIExtendedData.GetExtendedData(retobject);
                if(extendeddata == null) { return retobject; }
                if(FABDataService.IsSubscriptionExpired(extendeddata)) { return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }
                if(extendeddata.product_type == ABSubscriptionProductType.Basic) { return new ABServiceRetObject(APIReturnCode.Error, "Not available in Basic"); }

                // Uses the Quarterly type, so the helper receives the same gstin and fy but
                // returns rows for the quarterly period type.
                DataTable dt = FABDataService.GetGSTRDashboard(extendeddata, gstin, fy, (int)AbCourierGSTRType.Quarterly);

                retobject.JsonDataTable = ABConvert.DataTableToJSon(dt);

                return AbGeneralFunction.ReturnOK(retobject);

            } catch(Exception ex) {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetGSTRDashboardQuaterly" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }

}
