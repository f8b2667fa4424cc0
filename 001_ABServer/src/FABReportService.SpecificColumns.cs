/*
 * Sets the visibility and caption of report columns from the company setup, and picks the saved
 * view that a report opens with. ApplySpecificColumn takes one column and its specific-column
 * rule. It loads the company setups through ServerStatic, maps the report type to a module, and
 * then hides, shows or relabels the column in place. GetDefaultViewForReport runs one query on
 * con_report_view for the report type and the calling enterprise. It returns the id of the default
 * row or, when no row is default, the first row. The two methods share no state, and each works
 * only from apiData and its own arguments.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    internal static partial class FABReportService
    {
        /// <summary>
        /// Adjusts one report column in place from the company setup: it may hide the column,
        /// relabel it, or both. Most rules can only hide a column. They keep the current visible
        /// value when the setting allows and set 0 otherwise, so a column the caller already hid
        /// stays hidden. The salary headers are the one exception because they set visible to 1.
        /// Every setup object is loaded before the switch, even though each case reads at most one
        /// or two of them.
        /// </summary>
        internal static void ApplySpecificColumn(APIExtendedData apiData, AbMenuMaster ReportType, AbIReportColumn col, AbReportSpecificColumn SpecificColumn)
        {
            // The general setup is needed first because the currency check below reads
            // is_multi_currency from it. The tax mode, the multi-location flag and label, and the
            // customer, vendor and stock ageing lists also come from here.
            AbICompanyGeneralSetup general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
            // The inventory setup backs the largest share of rules: units, sub-items, serial
            // fields, warehouses, brands, item and inventory custom fields, service descriptions,
            // item, sub-item and fixed asset attributes, cost tracking, and document
            // classification in the Inventory module.
            AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
            // The sales setup is the Financials and CRM side of every module split below. It also
            // supplies the customer label, the sales executive option, and the document, customer
            // and POS customer custom field lists, which are read for every module.
            AbISalesSetup sales_setup = ServerStatic.GetCompanySalesSetup(apiData);
            // The purchase setup is the fallback side of the module splits, so any module other
            // than Financials or CRM reads its agent, billing and label settings from here. It
            // also holds the purchase document and vendor custom field lists.
            AbIPurchaseSetup purchase_setup = ServerStatic.GetCompanyPurchaseSetup(apiData);
            // The finance setup is read only by the document classification fallback and the five
            // ledger document attribute headers.
            AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
            // The statutory setup feeds only the ESI, TakeHomeSalary, LWF, PT and TDS flag checks
            // near the end of the switch.
            AbIHRPayrollStatutory statutory_setup = ServerStatic.GetHRPayrollStatutorySetup(apiData);
            // The other payroll setup holds the employee custom field list and the timesheet
            // attribute list used by the Employee headers.
            AbIHRPayrollOthers payroll_others = ServerStatic.GetHRPayrollOthersSetup(apiData);
            // The module decides which setup a split rule reads. Financials and CRM are always
            // grouped together as the sales side, and Purchase, Inventory and any other module
            // take the branches that follow them.
            AbModules module = ABConvertBusiness.ToModuleType(ReportType);
            // Declared once for the whole method because both the ageing case and the salary case
            // assign it. All sections of a C# switch share one declaration space, so a declaration
            // in each case would not compile.
            int index;

            // Currency-typed columns are hidden for single-currency companies before the
            // specific-column rule is looked at. The method returns at once, so no rule below can
            // show or relabel them.
            if (col.column_type == ABReportGridColumnType._currency && !general_setup.is_multi_currency)
            {
                // Visibility is an integer flag. Across the method it only ever becomes 0, becomes
                // 1 in the salary case, or keeps whatever the caller set.
                col.visible = 0;
                return;
            }
            // A column with no specific rule keeps its visibility and caption.
            if (SpecificColumn == AbReportSpecificColumn.None)
                return;

            // Each case keys on one specific-column value. A value with no case here matches
            // nothing and leaves the column exactly as it came in, the same as None.
            switch (SpecificColumn)
            {
                case AbReportSpecificColumn.GSTNo:
                    // The column shows only when the primary unit is in use, either alone or
                    // together with a secondary unit.
                    col.visible = (inventory_setup.unit_option == ABUnitOption.PrimaryUnit || inventory_setup.unit_option == ABUnitOption.Both) ? col.visible : 0;
                    break;

                // Visible only when both units are in use. With unit_option set to PrimaryUnit, a
                // GSTNo column keeps its visibility but this column is hidden.
                case AbReportSpecificColumn.SecondaryPrimaryUnit:
                    col.visible = (inventory_setup.unit_option == ABUnitOption.Both) ? col.visible : 0;
                    break;

                // Any sub-item setting other than None keeps the column, and only None hides it.
                case AbReportSpecificColumn.LinkedSubItem:
                    col.visible = (inventory_setup.sub_item != AbSubItemSetup.None) ? col.visible : 0;
                    break;

                // Shown only in GST mode, and any other tax mode for sales and purchase hides the
                // column. The same GST test drives the caption in the TRNCaption case below.
                case AbReportSpecificColumn.TaxInvoice:
                    col.visible = (general_setup.tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.GST) ? col.visible : 0;
                    break;

                case AbReportSpecificColumn.TRNCaption:
                    // Only the caption changes here, and the visibility is left as it is.
                    col.caption = (general_setup.tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.GST) ? "GST No" : "TRN No";
                    break;

                // Only the multi-location flag decides visibility. The location label is not
                // checked for blank before it becomes the caption.
                case AbReportSpecificColumn.Location:
                    col.visible = (general_setup.is_multi_location) ? col.visible : 0;
                    // The caption is always replaced with the location label, even when the column
                    // is hidden.
                    col.caption = general_setup.location_label;
                    break;

                case AbReportSpecificColumn.SerialDetails1:
                    col.visible = (inventory_setup.item_serialno_required && inventory_setup.no_of_serial_fields >= 1) ? col.visible : 0;
                    // A blank serial caption falls back to a numbered default label. The column
                    // shows only when serial numbers are required and at least this many serial
                    // fields are configured. With two fields, SerialDetails3 is hidden.
                    col.caption = (String.IsNullOrWhiteSpace(inventory_setup.serial_1_caption)) ? "MultiDetail 1" : inventory_setup.serial_1_caption;
                    break;

                // Follows the SerialDetails1 pattern with a threshold of 2 fields and the fallback
                // caption MultiDetail 2. When item_serialno_required is false, all three serial
                // columns are hidden whatever the field count.
                case AbReportSpecificColumn.SerialDetails2:
                    col.visible = (inventory_setup.item_serialno_required && inventory_setup.no_of_serial_fields >= 2) ? col.visible : 0;
                    col.caption = (String.IsNullOrWhiteSpace(inventory_setup.serial_2_caption)) ? "MultiDetail 2" : inventory_setup.serial_2_caption;
                    break;

                // Needs three or more serial fields. With no_of_serial_fields at 3 and a blank
                // serial_3_caption, the column keeps its visibility and reads MultiDetail 3.
                case AbReportSpecificColumn.SerialDetails3:
                    col.visible = (inventory_setup.item_serialno_required && inventory_setup.no_of_serial_fields >= 3) ? col.visible : 0;
                    col.caption = (String.IsNullOrWhiteSpace(inventory_setup.serial_3_caption)) ? "MultiDetail 3" : inventory_setup.serial_3_caption;
                    break;

                // Any warehouse option other than None keeps the column.
                case AbReportSpecificColumn.ManageWarehouseInventoryout:
                    col.visible = (inventory_setup.manage_warehouse_option != ABWarehouseOption.None) ? col.visible : 0;
                    break;

                // Hidden only when the sales executive option is None. This rule reads the sales
                // setup for every module, unlike the Agent rule below.
                case AbReportSpecificColumn.SalesExecutiveInvoices:
                    col.visible = sales_setup.sales_executive_option != ABSalesExecutiveOption.None ? col.visible : 0;
                    break;

                case AbReportSpecificColumn.Agent:
                    // Financials and CRM reports take the sales agent setting. Every other module,
                    // not only Purchase, falls back to the purchase setting.
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = sales_setup.required_agent ? col.visible : 0;
                    }
                    else
                    {
                        col.visible = purchase_setup.required_agent ? col.visible : 0;
                    }
                    break;

                // Shown only when products are managed brand-wise. The inventory flag is read for
                // every module.
                case AbReportSpecificColumn.ManageProductBrand:
                    col.visible = inventory_setup.manage_product_brandwise ? col.visible : 0;
                    break;

                case AbReportSpecificColumn.DocClassification:
                    // Financials and CRM use the sales flag, Purchase and Inventory use their own
                    // flags, and any other module uses the finance flag.
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = sales_setup.document_classification ? col.visible : 0;
                    }
                    else if (module == AbModules.Purchase)
                    {
                        col.visible = purchase_setup.document_classification ? col.visible : 0;
                    }
                    else if (module == AbModules.Inventory)
                    {
                        col.visible = inventory_setup.document_classification ? col.visible : 0;
                    }
                    else
                    {
                        col.visible = finance_setup.document_classification ? col.visible : 0;
                    }
                    break;

                case AbReportSpecificColumn.AgeingDays0:
                case AbReportSpecificColumn.AgeingDays1:
                case AbReportSpecificColumn.AgeingDays2:
                case AbReportSpecificColumn.AgeingDays3:
                case AbReportSpecificColumn.AgeingDays4:
                case AbReportSpecificColumn.AgeingDays5:
                case AbReportSpecificColumn.AgeingDays6:
                    // The chosen list is only read here and never changed. The module is fixed for
                    // the call, so the seven ageing columns of one report all work from the same
                    // list.
                    List<int> ageingConfig;
                    // Financials and CRM use customer ageing limits and Purchase uses vendor
                    // limits. Every other module uses stock ageing limits.
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        ageingConfig = general_setup.customer_ageing;
                    }
                    else if (module == AbModules.Purchase)
                    {
                        ageingConfig = general_setup.vendor_ageing;
                    }
                    else
                    {
                        ageingConfig = general_setup.stock_ageing;
                    }
                    // The bracket position is the gap between enum values, so AgeingDays0 to
                    // AgeingDays6 must stay consecutive and in order. Positions 0 to 5 are bounded
                    // brackets and 6 is the open "and above" bracket. The list used must hold at
                    // least six entries.
                    index = SpecificColumn.GetHashCode() - AbReportSpecificColumn.AgeingDays0.GetHashCode();

                    // A bracket whose limit is 0 is hidden and keeps its caption. Each other
                    // bracket starts one past the previous limit. With limits 30, 60, 90, 0, 0, 0
                    // the captions are "0 to 30", "31 to 60" and "61 to 90", and brackets 3 to 5
                    // are hidden.
                    if (index < 6)
                    {
                        // A non-zero limit that comes after a zero one is still shown. With limits
                        // 15, 45, 0, 120, 0, 0, AgeingDays3 stays visible and reads "1 to 120"
                        // because its previous limit is 0. The open bracket stops at the first 0
                        // and reads "46 and above".
                        col.visible = (ageingConfig[index] != 0) ? col.visible : 0;
                        if (ageingConfig[index] == 0)
                            break;

                        // The first bracket has no previous limit to build on, so it starts at 0.
                        // Every later bracket reads the limit at index - 1, which is why index 0
                        // needs its own branch.
                        if (index == 0)
                            col.caption = "0 to " + ageingConfig[index];
                        else if (index < 6)
                            col.caption = ((ageingConfig[index - 1]) + 1) + " to " + ageingConfig[index];
                    }
                    else
                    {
                        // The open bracket starts one past the last non-zero limit before the
                        // first 0. With 30, 60, 90, 0, 0, 0 it reads "91 and above". When the
                        // first limit is 0 it reads "0 and above". When all six limits are set,
                        // the last one is used, so 30, 60, 90, 120, 180, 365 gives "366 and
                        // above". This bracket is never hidden here.
                        bool is_disabled = false;
                        // Only the first six entries are inspected, one for each bounded bracket,
                        // and any further entries in the list are ignored.
                        for (int i = 0; i < 6; i++)
                        {
                            if (ageingConfig[i] == 0)
                            {
                                // The i > 0 test keeps the scan from reading the entry before
                                // index 0 when the very first limit is 0.
                                col.caption = (i > 0 ? (ageingConfig[i - 1]) + 1 : 0) + " and above";
                                // The flag records that a caption was already written, so the
                                // fallback for the case where all six limits are set does not
                                // overwrite it.
                                is_disabled = true;
                                break;
                            }
                        }
                        if (!is_disabled)
                        {
                            // Reached only when none of the six limits is 0, so the open bracket
                            // starts one past the sixth limit.
                            col.caption = ((ageingConfig[5]) + 1) + " and above";
                        }
                    }
                    break;

                // From and To locations use the same multi-location test as Location, so a
                // single-location company hides all three columns.
                case AbReportSpecificColumn.FromLocation:
                    col.visible = (general_setup.is_multi_location) ? col.visible : 0;
                    // The prefix keeps the From and To columns apart when both carry the same
                    // location label.
                    col.caption = "From " + general_setup.location_label;
                    break;

                case AbReportSpecificColumn.ToLocation:
                    col.visible = (general_setup.is_multi_location) ? col.visible : 0;
                    col.caption = "To " + general_setup.location_label;
                    break;

                case AbReportSpecificColumn.CustomerHeaders:
                    // The cashier-wise POS register report is named here, so it gets the customer
                    // label whatever module it maps to. Any other module not listed gets the
                    // vendor label.
                    if (module == AbModules.Financials || module == AbModules.CRM || ReportType == AbMenuMaster.POSRegisterCashierwiseReport)
                    {
                        // For customer and vendor headers only the caption changes, and visibility
                        // is left as the caller set it.
                        col.caption = sales_setup.customer_label;
                    }
                    else
                    {
                        // Purchase, Inventory and any other module not named above use the vendor
                        // label from the purchase setup.
                        col.caption = purchase_setup.Vendor_label;
                    }
                    break;

                // The item label replaces the caption for every module, and visibility is not
                // touched.
                case AbReportSpecificColumn.ItemHeaders:
                    col.caption = inventory_setup.item_label;
                    break;

                case AbReportSpecificColumn.Billing1Rate:
                    // Item-wise billing slots 0 to 2 map to Billing1 to Billing3. The setup list
                    // must hold at least three entries. Financials and CRM read the sales setup
                    // and every other module reads the purchase setup. The caption is the slot
                    // caption plus a suffix, so an empty slot caption leaves just " Rate", "
                    // Value" or " Total".
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        // For Financials and CRM reports, slot 0 of the sales list supplies both
                        // the applicability flag and the caption prefix.
                        col.visible = (sales_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[0].caption + " Rate";
                    }
                    else
                    {
                        // Other modules read the same slot from the purchase list, so the same
                        // column can carry one caption in a sales report and another in a purchase
                        // report.
                        col.visible = (purchase_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[0].caption + " Rate";
                    }
                    break;

                // Slot 1 follows the Billing1Rate pattern, with the same module split and the same
                // suffix.
                case AbReportSpecificColumn.Billing2Rate:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[1].caption + " Rate";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[1].caption + " Rate";
                    }
                    break;

                // Slot 2 is the last item-wise slot that these Rate cases read.
                case AbReportSpecificColumn.Billing3Rate:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[2].caption + " Rate";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[2].caption + " Rate";
                    }
                    break;

                // Value columns reuse the slots and flags of the Rate columns, so Billing1Rate and
                // Billing1Value are hidden or kept together. A slot captioned Freight gives
                // "Freight Rate" and "Freight Value".
                case AbReportSpecificColumn.Billing1Value:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[0].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[0].caption + " Value";
                    }
                    break;

                case AbReportSpecificColumn.Billing2Value:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[1].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[1].caption + " Value";
                    }
                    break;

                case AbReportSpecificColumn.Billing3Value:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[2].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[2].caption + " Value";
                    }
                    break;

                case AbReportSpecificColumn.DocumentRate1:
                    // Document-wise billing slots 0 to 2 follow the same module split as the
                    // item-wise slots above and need at least three entries.
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[0].caption + " Rate";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[0].caption + " Rate";
                    }
                    break;

                case AbReportSpecificColumn.DocumentRate2:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[1].caption + " Rate";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[1].caption + " Rate";
                    }
                    break;

                case AbReportSpecificColumn.DocumentRate3:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[2].caption + " Rate";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[2].caption + " Rate";
                    }
                    break;

                // The document-wise Value columns reuse the document slots and flags of the
                // DocumentRate columns. Unlike the item-wise set, these cases include no
                // document-wise Total column.
                case AbReportSpecificColumn.DocumentValue1:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[0].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[0].caption + " Value";
                    }
                    break;

                case AbReportSpecificColumn.DocumentValue2:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[1].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[1].caption + " Value";
                    }
                    break;

                case AbReportSpecificColumn.DocumentValue3:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_document_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_document_wise[2].caption + " Value";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_document_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_document_wise[2].caption + " Value";
                    }
                    break;

                // Total columns read the item-wise slots again, so one applicable slot yields
                // three columns, for example "Freight Rate", "Freight Value" and "Freight Total".
                case AbReportSpecificColumn.Billing1Total:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[0].caption + " Total";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[0].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[0].caption + " Total";
                    }
                    break;

                case AbReportSpecificColumn.Billing2Total:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[1].caption + " Total";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[1].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[1].caption + " Total";
                    }
                    break;

                case AbReportSpecificColumn.Billing3Total:
                    if (module == AbModules.Financials || module == AbModules.CRM)
                    {
                        col.visible = (sales_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = sales_setup.billing_setup_item_wise[2].caption + " Total";
                    }
                    else
                    {
                        col.visible = (purchase_setup.billing_setup_item_wise[2].is_applicable) ? col.visible : 0;
                        col.caption = purchase_setup.billing_setup_item_wise[2].caption + " Total";
                    }
                    break;


                // Custom field headers take slots 0 to 4 of the matching setup list, so each list
                // must hold at least five entries. Document headers always read the sales document
                // list, whatever the report module is.
                case AbReportSpecificColumn.DocumentUDF1Header:
                    // These cases only choose which custom field slot to pass on. How the column's
                    // visibility and caption follow from that slot is decided inside SetUDFColumn.
                    SetUDFColumn(col, sales_setup.sales_document_udf[0]);
                    break;
                case AbReportSpecificColumn.DocumentUDF2Header:
                    SetUDFColumn(col, sales_setup.sales_document_udf[1]);
                    break;
                case AbReportSpecificColumn.DocumentUDF3Header:
                    SetUDFColumn(col, sales_setup.sales_document_udf[2]);
                    break;
                case AbReportSpecificColumn.DocumentUDF4Header:
                    SetUDFColumn(col, sales_setup.sales_document_udf[3]);
                    break;
                case AbReportSpecificColumn.DocumentUDF5Header:
                    SetUDFColumn(col, sales_setup.sales_document_udf[4]);
                    break;
                // Customer master fields come from the sales setup for every module, Purchase
                // reports included.
                case AbReportSpecificColumn.CustomerUDF1Header:
                    SetUDFColumn(col, sales_setup.customer_master_udf[0]);
                    break;
                case AbReportSpecificColumn.CustomerUDF2Header:
                    SetUDFColumn(col, sales_setup.customer_master_udf[1]);
                    break;
                case AbReportSpecificColumn.CustomerUDF3Header:
                    SetUDFColumn(col, sales_setup.customer_master_udf[2]);
                    break;
                case AbReportSpecificColumn.CustomerUDF4Header:
                    SetUDFColumn(col, sales_setup.customer_master_udf[3]);
                    break;
                case AbReportSpecificColumn.CustomerUDF5Header:
                    SetUDFColumn(col, sales_setup.customer_master_udf[4]);
                    break;
                // POS customer fields have their own list in the sales setup, separate from the
                // customer master list above.
                case AbReportSpecificColumn.POSCustomerUDF1Header:
                    SetUDFColumn(col, sales_setup.pos_customer_master_udf[0]);
                    break;
                case AbReportSpecificColumn.POSCustomerUDF2Header:
                    SetUDFColumn(col, sales_setup.pos_customer_master_udf[1]);
                    break;
                case AbReportSpecificColumn.POSCustomerUDF3Header:
                    SetUDFColumn(col, sales_setup.pos_customer_master_udf[2]);
                    break;
                case AbReportSpecificColumn.POSCustomerUDF4Header:
                    SetUDFColumn(col, sales_setup.pos_customer_master_udf[3]);
                    break;
                case AbReportSpecificColumn.POSCustomerUDF5Header:
                    SetUDFColumn(col, sales_setup.pos_customer_master_udf[4]);
                    break;
                // Purchase document fields come from the purchase setup whatever the module is,
                // just as document headers always read the sales list.
                case AbReportSpecificColumn.POInvoiceUDF1Header:
                    SetUDFColumn(col, purchase_setup.purchase_document_udf[0]);
                    break;
                case AbReportSpecificColumn.POInvoiceUDF2Header:
                    SetUDFColumn(col, purchase_setup.purchase_document_udf[1]);
                    break;
                case AbReportSpecificColumn.POInvoiceUDF3Header:
                    SetUDFColumn(col, purchase_setup.purchase_document_udf[2]);
                    break;
                case AbReportSpecificColumn.POInvoiceUDF4Header:
                    SetUDFColumn(col, purchase_setup.purchase_document_udf[3]);
                    break;
                case AbReportSpecificColumn.POInvoiceUDF5Header:
                    SetUDFColumn(col, purchase_setup.purchase_document_udf[4]);
                    break;
                // Vendor master fields are read from the purchase setup for every module.
                case AbReportSpecificColumn.VendorUDF1Header:
                    SetUDFColumn(col, purchase_setup.vendor_master_udf[0]);
                    break;
                case AbReportSpecificColumn.VendorUDF2Header:
                    SetUDFColumn(col, purchase_setup.vendor_master_udf[1]);
                    break;
                case AbReportSpecificColumn.VendorUDF3Header:
                    SetUDFColumn(col, purchase_setup.vendor_master_udf[2]);
                    break;
                case AbReportSpecificColumn.VendorUDF4Header:
                    SetUDFColumn(col, purchase_setup.vendor_master_udf[3]);
                    break;
                case AbReportSpecificColumn.VendorUDF5Header:
                    SetUDFColumn(col, purchase_setup.vendor_master_udf[4]);
                    break;
                // Item master fields and inventory document fields both come from the inventory
                // setup.
                case AbReportSpecificColumn.ItemUDF1Header:
                    SetUDFColumn(col, inventory_setup.item_master_udf[0]);
                    break;
                case AbReportSpecificColumn.ItemUDF2Header:
                    SetUDFColumn(col, inventory_setup.item_master_udf[1]);
                    break;
                case AbReportSpecificColumn.ItemUDF3Header:
                    SetUDFColumn(col, inventory_setup.item_master_udf[2]);
                    break;
                case AbReportSpecificColumn.ItemUDF4Header:
                    SetUDFColumn(col, inventory_setup.item_master_udf[3]);
                    break;
                case AbReportSpecificColumn.ItemUDF5Header:
                    SetUDFColumn(col, inventory_setup.item_master_udf[4]);
                    break;
                case AbReportSpecificColumn.InventoryUDF1Header:
                    SetUDFColumn(col, inventory_setup.inventory_document_udf[0]);
                    break;
                case AbReportSpecificColumn.InventoryUDF2Header:
                    SetUDFColumn(col, inventory_setup.inventory_document_udf[1]);
                    break;
                case AbReportSpecificColumn.InventoryUDF3Header:
                    SetUDFColumn(col, inventory_setup.inventory_document_udf[2]);
                    break;
                case AbReportSpecificColumn.InventoryUDF4Header:
                    SetUDFColumn(col, inventory_setup.inventory_document_udf[3]);
                    break;
                case AbReportSpecificColumn.InventoryUDF5Header:
                    SetUDFColumn(col, inventory_setup.inventory_document_udf[4]);
                    break;

                case AbReportSpecificColumn.ServiceDescription1Header:
                    // A blank description hides the column. The caption is still copied, so a
                    // hidden column may carry a null or blank caption.
                    col.visible = !String.IsNullOrWhiteSpace(inventory_setup.service_item_description[0]) ? col.visible : 0;
                    col.caption = inventory_setup.service_item_description[0];
                    break;
                // Each service header reads its own slot. With the second description blank, only
                // ServiceDescription2Header is hidden and the other four keep their visibility.
                // The description list must hold at least five entries.
                case AbReportSpecificColumn.ServiceDescription2Header:
                    col.visible = !String.IsNullOrWhiteSpace(inventory_setup.service_item_description[1]) ? col.visible : 0;
                    col.caption = inventory_setup.service_item_description[1];
                    break;
                case AbReportSpecificColumn.ServiceDescription3Header:
                    col.visible = !String.IsNullOrWhiteSpace(inventory_setup.service_item_description[2]) ? col.visible : 0;
                    col.caption = inventory_setup.service_item_description[2];
                    break;
                case AbReportSpecificColumn.ServiceDescription4Header:
                    col.visible = !String.IsNullOrWhiteSpace(inventory_setup.service_item_description[3]) ? col.visible : 0;
                    col.caption = inventory_setup.service_item_description[3];
                    break;
                case AbReportSpecificColumn.ServiceDescription5Header:
                    col.visible = !String.IsNullOrWhiteSpace(inventory_setup.service_item_description[4]) ? col.visible : 0;
                    col.caption = inventory_setup.service_item_description[4];
                    break;

                // Employee custom fields come from the other payroll setup and, like the other
                // custom field headers, are passed to SetUDFColumn.
                case AbReportSpecificColumn.EmployeeUDF1Header:
                    SetUDFColumn(col, payroll_others.employee_master_udf[0]);
                    break;
                case AbReportSpecificColumn.EmployeeUDF2Header:
                    SetUDFColumn(col, payroll_others.employee_master_udf[1]);
                    break;
                case AbReportSpecificColumn.EmployeeUDF3Header:
                    SetUDFColumn(col, payroll_others.employee_master_udf[2]);
                    break;
                case AbReportSpecificColumn.EmployeeUDF4Header:
                    SetUDFColumn(col, payroll_others.employee_master_udf[3]);
                    break;
                case AbReportSpecificColumn.EmployeeUDF5Header:
                    SetUDFColumn(col, payroll_others.employee_master_udf[4]);
                    break;
                case AbReportSpecificColumn.Document1Header:
                    // Attribute columns show only when the attribute slot is applicable, and they
                    // take its caption as it is. Each attribute list must hold at least five
                    // entries.
                    col.visible = (finance_setup.ledger_document_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = finance_setup.ledger_document_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.Document2Header:
                    col.visible = (finance_setup.ledger_document_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = finance_setup.ledger_document_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.Document3Header:
                    col.visible = (finance_setup.ledger_document_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = finance_setup.ledger_document_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.Document4Header:
                    col.visible = (finance_setup.ledger_document_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = finance_setup.ledger_document_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.Document5Header:
                    col.visible = (finance_setup.ledger_document_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = finance_setup.ledger_document_attribute[4].caption;
                    break;
                // Item document attributes come from the inventory setup, and slots 0 to 4 map to
                // DocumentItem1 to DocumentItem5.
                case AbReportSpecificColumn.DocumentItem1Header:
                    col.visible = (inventory_setup.item_document_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_document_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.DocumentItem2Header:
                    col.visible = (inventory_setup.item_document_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_document_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.DocumentItem3Header:
                    col.visible = (inventory_setup.item_document_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_document_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.DocumentItem4Header:
                    col.visible = (inventory_setup.item_document_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_document_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.DocumentItem5Header:
                    col.visible = (inventory_setup.item_document_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_document_attribute[4].caption;
                    break;

                // Fixed asset attributes are read from the inventory setup, not from the finance
                // setup.
                case AbReportSpecificColumn.FixedAssets1Header:
                    col.visible = (inventory_setup.fixed_asset_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.fixed_asset_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.FixedAssets2Header:
                    col.visible = (inventory_setup.fixed_asset_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.fixed_asset_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.FixedAssets3Header:
                    col.visible = (inventory_setup.fixed_asset_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.fixed_asset_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.FixedAssets4Header:
                    col.visible = (inventory_setup.fixed_asset_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.fixed_asset_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.FixedAssets5Header:
                    col.visible = (inventory_setup.fixed_asset_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.fixed_asset_attribute[4].caption;
                    break;
                // Item master attributes are a separate list from the item master custom fields
                // handled through SetUDFColumn above.
                case AbReportSpecificColumn.Item1Header:
                    col.visible = (inventory_setup.item_master_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_master_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.Item2Header:
                    col.visible = (inventory_setup.item_master_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_master_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.Item3Header:
                    col.visible = (inventory_setup.item_master_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_master_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.Item4Header:
                    col.visible = (inventory_setup.item_master_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_master_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.Item5Header:
                    col.visible = (inventory_setup.item_master_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.item_master_attribute[4].caption;
                    break;
                // Sub-item attribute headers check only the flag of their own slot, not the
                // sub_item setting that drives the LinkedSubItem rule.
                case AbReportSpecificColumn.SubItem1Header:
                    col.visible = (inventory_setup.sub_item_master_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.sub_item_master_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.SubItem2Header:
                    col.visible = (inventory_setup.sub_item_master_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.sub_item_master_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.SubItem3Header:
                    col.visible = (inventory_setup.sub_item_master_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.sub_item_master_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.SubItem4Header:
                    col.visible = (inventory_setup.sub_item_master_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.sub_item_master_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.SubItem5Header:
                    col.visible = (inventory_setup.sub_item_master_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = inventory_setup.sub_item_master_attribute[4].caption;
                    break;
                // Employee headers read the timesheet attribute list from the other payroll setup.
                case AbReportSpecificColumn.Employee1Header:
                    col.visible = (payroll_others.timesheet_attribute[0].is_applicable) ? col.visible : 0;
                    col.caption = payroll_others.timesheet_attribute[0].caption;
                    break;
                case AbReportSpecificColumn.Employee2Header:
                    col.visible = (payroll_others.timesheet_attribute[1].is_applicable) ? col.visible : 0;
                    col.caption = payroll_others.timesheet_attribute[1].caption;
                    break;
                case AbReportSpecificColumn.Employee3Header:
                    col.visible = (payroll_others.timesheet_attribute[2].is_applicable) ? col.visible : 0;
                    col.caption = payroll_others.timesheet_attribute[2].caption;
                    break;
                case AbReportSpecificColumn.Employee4Header:
                    col.visible = (payroll_others.timesheet_attribute[3].is_applicable) ? col.visible : 0;
                    col.caption = payroll_others.timesheet_attribute[3].caption;
                    break;
                case AbReportSpecificColumn.Employee5Header:
                    col.visible = (payroll_others.timesheet_attribute[4].is_applicable) ? col.visible : 0;
                    col.caption = payroll_others.timesheet_attribute[4].caption;
                    break;

                // All ten salary header values share this one body, and only the computed index
                // differs between them.
                case AbReportSpecificColumn.TakeHomeSalaryHeader:
                case AbReportSpecificColumn.Salary2Header:
                case AbReportSpecificColumn.Salary3Header:
                case AbReportSpecificColumn.Salary4Header:
                case AbReportSpecificColumn.Salary5Header:
                case AbReportSpecificColumn.Salary6Header:
                case AbReportSpecificColumn.Salary7Header:
                case AbReportSpecificColumn.Salary8Header:
                case AbReportSpecificColumn.Salary9Header:
                case AbReportSpecificColumn.Salary10Header:
                    // The salary setup is fetched inside this case, so the fetch runs again for
                    // each salary header column that the caller passes in.
                    List<AbIHRPayrollSalary> salary_setup = ServerStatic.GetHRPayrollSalarySetup(apiData);
                    // The salary position is the gap from TakeHomeSalaryHeader, so these ten enum
                    // values must stay consecutive. The column shows only when the salary setup
                    // has an entry at that position. This case sets visible to 1 outright, so an
                    // earlier hide is overridden. With three salary entries, Salary4Header and
                    // above are hidden.
                    index = SpecificColumn.GetHashCode() - AbReportSpecificColumn.TakeHomeSalaryHeader.GetHashCode();

                    // A null salary setup or a short list hides the column instead of failing on
                    // the index.
                    if (salary_setup != null && salary_setup.Count > index)
                    {
                        // TakeHomeSalaryHeader gives index 0 and Salary10Header gives index 9, so
                        // a list of ten or more entries shows every salary header.
                        col.visible = 1;
                        // The caption is the entry's description as stored, and no fallback
                        // applies when it is blank.
                        col.caption = salary_setup[index].description;
                    }
                    else
                    {
                        // The caption is left unchanged when the column is hidden this way.
                        col.visible = 0;
                    }
                    break;
                case AbReportSpecificColumn.CostDetails1:
                	// Each cost column depends on its own project material cost tracking mode.
                	col.visible = (inventory_setup.IsApplicable(AbProjectMaterialCostTracking.DeliveryPlanning)) ? col.visible : 0;
					break;
				// CostDetails2 follows PO tracking and CostDetails3 follows all-documents
				// tracking. How IsApplicable matches these against the configured mode is decided
				// in the inventory setup.
				case AbReportSpecificColumn.CostDetails2:
					col.visible = (inventory_setup.IsApplicable(AbProjectMaterialCostTracking.PO)) ? col.visible : 0;
					break;
				case AbReportSpecificColumn.CostDetails3:
					col.visible = (inventory_setup.IsApplicable(AbProjectMaterialCostTracking.AllDocuments)) ? col.visible : 0;
                    break;
                // Each statutory case tests one flag of the statutory setup and can only hide its
                // column, never relabel it.
                case AbReportSpecificColumn.ESI:
                    col.visible = (statutory_setup.esi_applicable) ? col.visible : 0;
                    break;
                case AbReportSpecificColumn.TakeHomeSalary:
                    // This column is shown or hidden by the PF flag.
                    col.visible = (statutory_setup.pf_applicable) ? col.visible : 0;
                    break;
                case AbReportSpecificColumn.LWF:
                    col.visible = (statutory_setup.lwf_applicable) ? col.visible : 0;
                    break;
                case AbReportSpecificColumn.PT:
                    col.visible = (statutory_setup.pt_applicable) ? col.visible : 0;
                    break;
                case AbReportSpecificColumn.TDS:
                    col.visible = (statutory_setup.tds_applicable) ? col.visible : 0;
                    break;
                case AbReportSpecificColumn.OT:
                    // The overtime setup is fetched only for this case, not loaded together with
                    // the others at the top.
                    col.visible = (ServerStatic.GetHRPayrollOvertimeSetup(apiData).ot_applicable) ? col.visible : 0;
                    break;
            }
        }


        /// <summary>
        /// Returns the id of the saved view to open by default for a report, chosen from shared
        /// views (enterprise_id null) and this enterprise's own views. Returns an empty string when
        /// the query yields no usable data set.
        /// </summary>
        internal static string GetDefaultViewForReport(APIExtendedData apiData, AbMenuMaster report_type)
        {
            // GetMisc fills this through its out parameter.
            string lastQuery = "";
            String q;
            DataSet dataSet;

            // Backslashes and single quotes in the enterprise id are doubled before the id is
            // placed inside the SQL string literal.
            string enterpriseId = ABConvert.ToString(apiData.enterprise_id).Replace("\\", "\\\\").Replace("'", "''");
            // The report type goes into the query as its enum integer. Rows are ordered with the
            // enterprise's own rows before shared rows (descending, a null enterprise_id comes last
            // in MySQL and in Access), and that order decides which row wins below.
            q = "select id, is_default, enterprise_id from con_report_view where report_type = " + report_type.GetHashCode() + " and (enterprise_id is null or enterprise_id = '" + enterpriseId + "')  order by enterprise_id desc ";
            // Only the first table of the result is read below.
            dataSet = FABDataService.GetMisc(apiData, q, DatabaseType.Online, out lastQuery, true);
            // An empty string from this method means the query gave nothing usable, so callers
            // cannot tell that case apart from a report with no saved views.
            if (AbValidateData.IsNotValidDataSet(dataSet))
            {
                return "";
            }

            // Take rows that come back as own view A (not default), own view B (default) and
            // shared view C (default). B is returned because own rows sort first. With no default
            // flags at all, A is returned by the fallback below.
            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                // The first row flagged as default wins, in the query's sort order.
                if (ABConvert.ToInt32(dr["is_default"]) == 1)
                    return ABConvert.ToString(dr["id"]);
            }

            // When no row is flagged as default, the first row in the sort order is used. This
            // relies on the validity check above having rejected an empty result.
            return ABConvert.ToString(dataSet.Tables[0].Rows[0]["id"]);
        }
    }
}
