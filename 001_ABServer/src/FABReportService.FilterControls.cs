/*
 * Turns a report type into the set of filter controls its screen should show, serialised as one
 * JSON object on the returned result. GetReportFilter rejects NONE, reads the request context,
 * loads the company's general, inventory, HR payroll, sales, purchase and finance setups, and maps
 * the report type to a module. It then walks the stored filter rows for that report and, by each
 * row's name, fills one control on an AbIReportFilter. Each control gets a visible flag, caption,
 * lookup list type, multi-select flag, name, sequence and, for some controls, a starting value.
 * The company setups, the module and a few exact report types decide which lists, labels and
 * defaults apply. Any exception along the way is logged and turned into a FAIL result carrying the
 * report type and message.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace ABServer
{
    static partial class FABReportService
    {


        /// <summary>
        /// Returns an ABServiceRetObject whose JsonDataTable holds the serialised filter when the
        /// stored rows are found. The other outcomes are INVALID_INPUT_VALUE for NONE, the object
        /// GetExtendedData leaves behind when there is no context, a FAIL with text when anything
        /// throws, and a ReturnOK with no JSON when no rows are stored. Every control value comes
        /// from the loaded setup objects, the request context, the filter row or the report type
        /// itself; the method takes no other input.
        /// </summary>
        internal static ABServiceRetObject GetReportFilter(AbMenuMaster report_type)
        {
            // NONE is refused before any setup is loaded, so no company data is read for an empty
            // report type.
            if (report_type == AbMenuMaster.NONE)
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT_VALUE, "Invalid Input : report_type");

            // The result starts as FAIL. GetExtendedData may change it, and the early return
            // passes it on unchanged.
            ABServiceRetObject function_return = new ABServiceRetObject(APIReturnCode.FAIL);

            // One try covers setup loading, the row lookup, every switch case and the JSON step.
            // JsonDataTable is assigned only after the loop ends, so a throw in any case leaves
            // the caller with the FAIL from the catch and never with a half-filled filter object.
            try
            {
                // The request context is the only handle this method has on the company. It feeds
                // all six setup lookups, the filter row lookup and the location default, and the
                // CMB_MISC_1 case uses it again.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(function_return);
                // A null result means no request context is available. The FAIL object, possibly
                // set by GetExtendedData, goes back as is.
                if (extended_data == null)
                {
                    return function_return;
                }

                // All setups are loaded once before the loop. A control whose setup is null would
                // throw inside its case and fail the whole request through the catch.
                AbICompanyGeneralSetup company_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);
                // The inventory setup is read by more cases than any other setup. It feeds the
                // fixed-asset document category, the item caption, the sub-item flag, all four
                // inventory attribute families and both warehouse controls.
                AbIInventorySetup company_inventory_setup = ServerStatic.GetCompanyInventorySetup(extended_data);
                // Only the five timesheet attribute cases read this setup, so any report that
                // lists no timesheet attribute never touches it beyond this call.
                AbIHRPayrollOthers hr_payroll_other_setup = ServerStatic.GetHRPayrollOthersSetup(extended_data);
                // Read by the sales branches of document category, party, sub-party and contra
                // party, by both salesman controls, and by both agent controls when the module is
                // SALES.
                AbISalesSetup sales_setup = ServerStatic.GetCompanySalesSetup(extended_data);
                // Read by the purchase branches of document category, party, sub-party and contra
                // party. The two agent controls also read it for every module that is not SALES,
                // so a finance report's agent visibility depends on purchase setup.
                AbIPurchaseSetup purchase_setup = ServerStatic.GetCompanyPurchaseSetup(extended_data);
                // Read only by the finance branch of document category and by the five ledger
                // attribute cases.
                AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(extended_data);
                // The module decides lookup lists, labels and defaults for several controls below,
                // so a report type that maps to an unexpected module changes many controls at
                // once.
                AbModules report_module = ABConvertBusiness.ToModuleType(report_type);

                    // Rows come back for this context and report type. A null list skips the loop
                    // and the JSON step and falls through to the final ReturnOK. An empty list
                    // runs no case but still serialises a fresh AbIReportFilter, so the client
                    // then gets an object whose controls all hold their constructed state.
                    List<AbIReportFilterItem> report_filter = ServerLocalStaticData.GetReportFilter(extended_data, report_type);
                    // Every case assigns into a control object already on this instance, for
                    // example reportFilterObject.item.caption, and none creates one. Each control
                    // property must therefore be non-null after construction, or the first case
                    // that touches it throws and the request fails.
                    AbIReportFilter reportFilterObject = new AbIReportFilter();
                    if (report_filter != null)
                    {
                        // Rows are handled one by one. If two rows map to the same control, the
                        // later row overwrites the earlier one's settings.
                        foreach (var item in report_filter)
                        {
                        
                            // Enum.Parse throws when item.name matches no AbReportControlType
                            // member (case aside: period_from is PERIOD_FROM). The catch below then fails the
                            // whole request, so one bad filter row blocks every control of the
                            // report.
                            AbReportControlType report_control_type = (AbReportControlType)ABConvert.ToInt32(Enum.Parse(typeof(AbReportControlType), item.name, true));

                            // The switch has no default branch. A row whose name parses to an
                            // AbReportControlType member with no case below passes the parse,
                            // matches nothing and leaves the output unchanged, which is different
                            // from a row with an unknown name, which throws.
                            switch (report_control_type)
                            {

                                // The period controls are shown whenever the report lists them,
                                // with no setup flag involved. No lookup list or multi-select is
                                // set for them, so those fields keep their defaults.
                                case AbReportControlType.PERIOD_FROM:
                                    reportFilterObject.period_from.applicable = true;
                                    // The key is the row's own spelling. Because the parse above
                                    // ignores case, a row named period_from keeps that lower-case
                                    // name here, while PERIOD_TO below always gets its fixed key.
                                    reportFilterObject.period_from.name = item.name;
                                    reportFilterObject.period_from.caption = item.caption;
                                    reportFilterObject.period_from.sequence = item.sequence;
                                    break;
                                // As with the from date, applicable is true without any setup
                                // check. Only name differs in where it comes from.
                                case AbReportControlType.PERIOD_TO:
                                    reportFilterObject.period_to.applicable = true;
                                    // The name is the fixed text "Date_To", not item.name, so
                                    // renaming the filter row does not change the key the client
                                    // gets for this control.
                                    reportFilterObject.period_to.name = "Date_To";
                                    reportFilterObject.period_to.sequence = item.sequence;
                                    reportFilterObject.period_to.caption = item.caption;
                                    break;
                                case AbReportControlType.DOCUMENT_CATEGORY:
                                    // The caption always comes from the row. No company or module
                                    // label is applied to document categories in any branch.
                                    reportFilterObject.document_categories.caption = item.caption;
                                    // Modules other than sales, purchase, finance and fixed asset
                                    // set no applicable flag or list type here. The control keeps
                                    // its defaults but still gets the caption, name and sequence.
                                    if (report_module == AbModules.SALES)
                                    {
                                        // For sales reports, visibility follows
                                        // sales_setup.document_classification. Switching
                                        // classification off in sales setup hides this control
                                        // even though the report lists it.
                                        reportFilterObject.document_categories.applicable = sales_setup.document_classification;
                                        reportFilterObject.document_categories.master_list_type = AbMasterListType.SALES_DOCUMENT_CATEGORY;
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        // Purchase and finance follow the same shape as sales:
                                        // their own setup's document_classification flag and their
                                        // own category list.
                                        reportFilterObject.document_categories.applicable = purchase_setup.document_classification;
                                        reportFilterObject.document_categories.master_list_type = AbMasterListType.PURCHASE_DOCUMENT_CATEGORY;
                                    }
                                    else if (report_module ==  AbModules.FINANCE)
                                    {
                                        reportFilterObject.document_categories.applicable = finance_setup.document_classification;
                                        reportFilterObject.document_categories.master_list_type = AbMasterListType.FINANCE_DOCUMENT_CATEGORY;
                                    }
                                    else if (report_module == AbModules.FIXASSET)
                                    {
                                        // Fixed-asset reports take the flag from the inventory
                                        // setup and use the item group 1 list for this control.
                                        reportFilterObject.document_categories.applicable = company_inventory_setup.document_classification;
                                        reportFilterObject.document_categories.master_list_type = AbMasterListType.ITEM_GROUP_1;
                                    }
                                    // multi_select, name and sequence are copied for every module,
                                    // including modules that set no applicable flag or list type
                                    // above. Those controls come out named and ordered but with
                                    // default visibility.
                                    reportFilterObject.document_categories.multi_select = item.multi_select;
                                    reportFilterObject.document_categories.name = item.name;                                    
                                    reportFilterObject.document_categories.sequence = item.sequence;
                                    break;

                                // The item control is always shown once listed. The branches below
                                // test exact report types first; only a report type outside both
                                // special groups reaches the label-based general branch.
                                case AbReportControlType.ITEM:
                                    reportFilterObject.item.applicable = true;
                                    if (report_type == AbMenuMaster.PRODUCTION_REQUIREMENT_ANALYSIS)
                                    {
                                        // Production requirement analysis picks from
                                        // bill-of-material items instead of the plain item list,
                                        // so its item picker offers only items that have a bill of
                                        // material list entry.
                                        reportFilterObject.item.master_list_type = AbMasterListType.ITEM_BILL_OF_MATERIAL;
                                        // When an item label is set it is prefixed with "Finish ",
                                        // e.g. a label "Product" gives the caption "Finish
                                        // Product". A blank label falls back to the row caption.
                                        reportFilterObject.item.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_label) ? "Finish " + company_inventory_setup.item_label : item.caption;
                                    }
                                    else if (report_type == AbMenuMaster.FIXED_ASSET || report_type == AbMenuMaster.FIXED_ASSET_REVALUATION_BY_CV || report_type == AbMenuMaster.FIXED_ASSET_REVALUATION_BY_FV)
                                    {
                                        // The three fixed-asset report types share the asset list.
                                        // Any other fixed-asset report type not named in this
                                        // condition gets the plain item list and label logic.
                                        reportFilterObject.item.master_list_type = AbMasterListType.ASSET;
                                        // The three fixed-asset report types always show "Asset
                                        // Item", ignoring both the item label and the row caption.
                                        reportFilterObject.item.caption = "Asset Item";
                                    }
                                    else
                                    {
                                        // Every other report type picks from the plain item list.
                                        reportFilterObject.item.master_list_type = AbMasterListType.ITEM;
                                        // Here a set item label replaces the caption as is. For
                                        // example, label Product gives caption Product, with no
                                        // prefix. A label of only spaces counts as blank, because
                                        // IsNullOrWhiteSpace treats it as empty, and the row
                                        // caption is used.
                                        reportFilterObject.item.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_label) ? company_inventory_setup.item_label : item.caption;
                                    }
                                    // These three fields come from the row whichever branch above
                                    // was taken.
                                    reportFilterObject.item.multi_select = item.multi_select;
                                    reportFilterObject.item.name = item.name;
                                    reportFilterObject.item.sequence = item.sequence;
                                    break;

                                case AbReportControlType.SUB_ITEM:
                                    // The sub-item control is shown only when the inventory setup
                                    // has a sub-item option other than NONE.
                                    reportFilterObject.sub_item.applicable = company_inventory_setup.sub_item != AbSubItemNo.NONE;
                                    reportFilterObject.sub_item.caption = item.caption;
                                    // The sub-item list type is fixed and does not depend on the
                                    // report module or type.
                                    reportFilterObject.sub_item.master_list_type = AbMasterListType.ITEM_SUB_ITEM;
                                    // Only applicable depends on setup. Caption, multi-select,
                                    // name and sequence are always taken from the row for
                                    // sub-item.
                                    reportFilterObject.sub_item.multi_select = item.multi_select;
                                    reportFilterObject.sub_item.name = item.name;
                                    reportFilterObject.sub_item.sequence = item.sequence;
                                    break;
                                case AbReportControlType.ITEM_ATTRIBUTE_1:
                                    // Attribute controls map control number n to list index n-1,
                                    // so attribute 1 reads [0]. If the list is null or shorter
                                    // than n, nothing is set and the control keeps its defaults,
                                    // including name and sequence.
                                    if (company_inventory_setup.item_document_attribute != null)
                                    {
                                        // The Count >= 1 test guards the [0] reads that follow, so
                                        // index 0 is read only when the setup holds at least one
                                        // attribute.
                                        if (company_inventory_setup.item_document_attribute.Count >= 1)
                                        {
                                            // Whether the control is shown follows the setup
                                            // entry's is_applicable flag, not the presence of the
                                            // filter row.
                                            reportFilterObject.item_attribute1.applicable = company_inventory_setup.item_document_attribute[0].is_applicable;
                                            // A blank setup caption falls back to the row caption.
                                            reportFilterObject.item_attribute1.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_document_attribute[0].caption) ? company_inventory_setup.item_document_attribute[0].caption : item.caption;
                                            // Each attribute number has its own list type.
                                            // Attribute 1 always uses ITEM_DOCUMENT_ATTRIBUTE_1
                                            // whatever its caption says.
                                            reportFilterObject.item_attribute1.master_list_type = AbMasterListType.ITEM_DOCUMENT_ATTRIBUTE_1;
                                            // The setup entry decides only visibility and caption.
                                            // Multi-select, name and sequence still come from the
                                            // filter row.
                                            reportFilterObject.item_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.item_attribute1.name = item.name;
                                            reportFilterObject.item_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Attribute 2 needs at least two setup entries and reads index 1.
                                // With exactly one entry, attribute 1 is filled while this control
                                // keeps its defaults.
                                case AbReportControlType.ITEM_ATTRIBUTE_2:
                                    if (company_inventory_setup.item_document_attribute != null)
                                    {
                                        // Count >= 2 makes index 1 safe to read.
                                        if (company_inventory_setup.item_document_attribute.Count >= 2)
                                        {
                                            reportFilterObject.item_attribute2.applicable = company_inventory_setup.item_document_attribute[1].is_applicable;
                                            reportFilterObject.item_attribute2.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_document_attribute[1].caption) ? company_inventory_setup.item_document_attribute[1].caption : item.caption;
                                            reportFilterObject.item_attribute2.master_list_type = AbMasterListType.ITEM_DOCUMENT_ATTRIBUTE_2;
                                            reportFilterObject.item_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.item_attribute2.name = item.name;
                                            reportFilterObject.item_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Worked case: a setup list of three entries fills attributes 1, 2
                                // and 3 from indexes 0, 1 and 2. This is the last attribute such a
                                // list can fill.
                                case AbReportControlType.ITEM_ATTRIBUTE_3:
                                    if (company_inventory_setup.item_document_attribute != null)
                                    {
                                        if (company_inventory_setup.item_document_attribute.Count >= 3)
                                        {
                                            reportFilterObject.item_attribute3.applicable = company_inventory_setup.item_document_attribute[2].is_applicable;
                                            reportFilterObject.item_attribute3.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_document_attribute[2].caption) ? company_inventory_setup.item_document_attribute[2].caption : item.caption;
                                            reportFilterObject.item_attribute3.master_list_type = AbMasterListType.ITEM_DOCUMENT_ATTRIBUTE_3;
                                            reportFilterObject.item_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.item_attribute3.name = item.name;
                                            reportFilterObject.item_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // With that three-entry list, Count >= 4 fails here, so attributes
                                // 4 and 5 stay at their defaults even when the report lists them.
                                case AbReportControlType.ITEM_ATTRIBUTE_4:
                                    if (company_inventory_setup.item_document_attribute != null)
                                    {
                                        if (company_inventory_setup.item_document_attribute.Count >= 4)
                                        {
                                            reportFilterObject.item_attribute4.applicable = company_inventory_setup.item_document_attribute[3].is_applicable;
                                            reportFilterObject.item_attribute4.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_document_attribute[3].caption) ? company_inventory_setup.item_document_attribute[3].caption : item.caption;
                                            reportFilterObject.item_attribute4.master_list_type = AbMasterListType.ITEM_DOCUMENT_ATTRIBUTE_4;
                                            reportFilterObject.item_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.item_attribute4.name = item.name;
                                            reportFilterObject.item_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Index 4 is the highest this family reads. A setup list with six
                                // or more entries has its extra entries ignored, because no
                                // control maps to them.
                                case AbReportControlType.ITEM_ATTRIBUTE_5:
                                    if (company_inventory_setup.item_document_attribute != null)
                                    {
                                        if (company_inventory_setup.item_document_attribute.Count >= 5)
                                        {
                                            reportFilterObject.item_attribute5.applicable = company_inventory_setup.item_document_attribute[4].is_applicable;
                                            reportFilterObject.item_attribute5.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_document_attribute[4].caption) ? company_inventory_setup.item_document_attribute[4].caption : item.caption;
                                            reportFilterObject.item_attribute5.master_list_type = AbMasterListType.ITEM_DOCUMENT_ATTRIBUTE_5;
                                            reportFilterObject.item_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.item_attribute5.name = item.name;
                                            reportFilterObject.item_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;

                                // Same rule as the item attributes, read from
                                // fixed_asset_attribute: control n uses index n-1, and a short or
                                // null list leaves the control untouched.
                                case AbReportControlType.FIXED_ASSET_ATTRIBUTE_1:
                                    // Fixed-asset attributes are read from the inventory setup
                                    // object. There is no separate fixed-asset setup in this
                                    // method.
                                    if (company_inventory_setup.fixed_asset_attribute != null)
                                    {
                                        if (company_inventory_setup.fixed_asset_attribute.Count >= 1)
                                        {
                                            // As with item attributes, the setup entry's
                                            // is_applicable flag decides visibility, so the report
                                            // can list a fixed-asset attribute the company has
                                            // switched off and it stays hidden.
                                            reportFilterObject.fixed_asset_attribute1.applicable = company_inventory_setup.fixed_asset_attribute[0].is_applicable;
                                            reportFilterObject.fixed_asset_attribute1.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.fixed_asset_attribute[0].caption) ? company_inventory_setup.fixed_asset_attribute[0].caption : item.caption;
                                            // The list type follows the control number, so
                                            // attribute 1 always offers FIXED_ASSET_ATTRIBUTE_1
                                            // values.
                                            reportFilterObject.fixed_asset_attribute1.master_list_type = AbMasterListType.FIXED_ASSET_ATTRIBUTE_1;
                                            reportFilterObject.fixed_asset_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.fixed_asset_attribute1.name = item.name;
                                            reportFilterObject.fixed_asset_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Fixed-asset attribute 2 needs two entries and reads index 1; a
                                // shorter list leaves it untouched.
                                case AbReportControlType.FIXED_ASSET_ATTRIBUTE_2:
                                    if (company_inventory_setup.fixed_asset_attribute != null)
                                    {
                                        if (company_inventory_setup.fixed_asset_attribute.Count >= 2)
                                        {
                                            reportFilterObject.fixed_asset_attribute2.applicable = company_inventory_setup.fixed_asset_attribute[1].is_applicable;
                                            reportFilterObject.fixed_asset_attribute2.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.fixed_asset_attribute[1].caption) ? company_inventory_setup.fixed_asset_attribute[1].caption : item.caption;
                                            reportFilterObject.fixed_asset_attribute2.master_list_type = AbMasterListType.FIXED_ASSET_ATTRIBUTE_2;
                                            reportFilterObject.fixed_asset_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.fixed_asset_attribute2.name = item.name;
                                            reportFilterObject.fixed_asset_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.FIXED_ASSET_ATTRIBUTE_3:
                                    if (company_inventory_setup.fixed_asset_attribute != null)
                                    {
                                        if (company_inventory_setup.fixed_asset_attribute.Count >= 3)
                                        {
                                            reportFilterObject.fixed_asset_attribute3.applicable = company_inventory_setup.fixed_asset_attribute[2].is_applicable;
                                            reportFilterObject.fixed_asset_attribute3.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.fixed_asset_attribute[2].caption) ? company_inventory_setup.fixed_asset_attribute[2].caption : item.caption;
                                            reportFilterObject.fixed_asset_attribute3.master_list_type = AbMasterListType.FIXED_ASSET_ATTRIBUTE_3;
                                            reportFilterObject.fixed_asset_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.fixed_asset_attribute3.name = item.name;
                                            reportFilterObject.fixed_asset_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Attributes 4 and 5 need four and five entries; a company with
                                // fewer defined attributes gets these two at their defaults.
                                case AbReportControlType.FIXED_ASSET_ATTRIBUTE_4:
                                    if (company_inventory_setup.fixed_asset_attribute != null)
                                    {
                                        if (company_inventory_setup.fixed_asset_attribute.Count >= 4)
                                        {
                                            reportFilterObject.fixed_asset_attribute4.applicable = company_inventory_setup.fixed_asset_attribute[3].is_applicable;
                                            reportFilterObject.fixed_asset_attribute4.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.fixed_asset_attribute[3].caption) ? company_inventory_setup.fixed_asset_attribute[3].caption : item.caption;
                                            reportFilterObject.fixed_asset_attribute4.master_list_type = AbMasterListType.FIXED_ASSET_ATTRIBUTE_4;
                                            reportFilterObject.fixed_asset_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.fixed_asset_attribute4.name = item.name;
                                            reportFilterObject.fixed_asset_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.FIXED_ASSET_ATTRIBUTE_5:
                                    if (company_inventory_setup.fixed_asset_attribute != null)
                                    {
                                        if (company_inventory_setup.fixed_asset_attribute.Count >= 5)
                                        {
                                            reportFilterObject.fixed_asset_attribute5.applicable = company_inventory_setup.fixed_asset_attribute[4].is_applicable;
                                            reportFilterObject.fixed_asset_attribute5.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.fixed_asset_attribute[4].caption) ? company_inventory_setup.fixed_asset_attribute[4].caption : item.caption;
                                            reportFilterObject.fixed_asset_attribute5.master_list_type = AbMasterListType.FIXED_ASSET_ATTRIBUTE_5;
                                            reportFilterObject.fixed_asset_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.fixed_asset_attribute5.name = item.name;
                                            reportFilterObject.fixed_asset_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;

                                // Same rule, read from item_master_attribute.
                                case AbReportControlType.ITEM_MASTER_ATTRIBUTE_1:
                                    // Item master attributes come from the inventory setup's
                                    // item_master_attribute list, separate from the document
                                    // attributes handled above, so the two families can have
                                    // different counts and captions.
                                    if (company_inventory_setup.item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.item_master_attribute.Count >= 1)
                                        {
                                            // Visibility here follows the master attribute entry,
                                            // not the document attribute with the same number.
                                            reportFilterObject.item_master_attribute1.applicable = company_inventory_setup.item_master_attribute[0].is_applicable;
                                            reportFilterObject.item_master_attribute1.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_master_attribute[0].caption) ? company_inventory_setup.item_master_attribute[0].caption : item.caption;
                                            reportFilterObject.item_master_attribute1.master_list_type = AbMasterListType.ITEM_MASTER_ATTRIBUTE_1;
                                            reportFilterObject.item_master_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.item_master_attribute1.name = item.name;
                                            reportFilterObject.item_master_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Master attribute 2 reads index 1 once at least two entries
                                // exist.
                                case AbReportControlType.ITEM_MASTER_ATTRIBUTE_2:
                                    if (company_inventory_setup.item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.item_master_attribute.Count >= 2)
                                        {
                                            reportFilterObject.item_master_attribute2.applicable = company_inventory_setup.item_master_attribute[1].is_applicable;
                                            reportFilterObject.item_master_attribute2.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_master_attribute[1].caption) ? company_inventory_setup.item_master_attribute[1].caption : item.caption;
                                            reportFilterObject.item_master_attribute2.master_list_type = AbMasterListType.ITEM_MASTER_ATTRIBUTE_2;
                                            reportFilterObject.item_master_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.item_master_attribute2.name = item.name;
                                            reportFilterObject.item_master_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.ITEM_MASTER_ATTRIBUTE_3:
                                    if (company_inventory_setup.item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.item_master_attribute.Count >= 3)
                                        {
                                            reportFilterObject.item_master_attribute3.applicable = company_inventory_setup.item_master_attribute[2].is_applicable;
                                            reportFilterObject.item_master_attribute3.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_master_attribute[2].caption) ? company_inventory_setup.item_master_attribute[2].caption : item.caption;
                                            reportFilterObject.item_master_attribute3.master_list_type = AbMasterListType.ITEM_MASTER_ATTRIBUTE_3;
                                            reportFilterObject.item_master_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.item_master_attribute3.name = item.name;
                                            reportFilterObject.item_master_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.ITEM_MASTER_ATTRIBUTE_4:
                                    if (company_inventory_setup.item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.item_master_attribute.Count >= 4)
                                        {
                                            reportFilterObject.item_master_attribute4.applicable = company_inventory_setup.item_master_attribute[3].is_applicable;
                                            reportFilterObject.item_master_attribute4.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_master_attribute[3].caption) ? company_inventory_setup.item_master_attribute[3].caption : item.caption;
                                            reportFilterObject.item_master_attribute4.master_list_type = AbMasterListType.ITEM_MASTER_ATTRIBUTE_4;
                                            reportFilterObject.item_master_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.item_master_attribute4.name = item.name;
                                            reportFilterObject.item_master_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Master attribute 5 reads index 4, the highest index in this
                                // family.
                                case AbReportControlType.ITEM_MASTER_ATTRIBUTE_5:
                                    if (company_inventory_setup.item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.item_master_attribute.Count >= 5)
                                        {
                                            reportFilterObject.item_master_attribute5.applicable = company_inventory_setup.item_master_attribute[4].is_applicable;
                                            reportFilterObject.item_master_attribute5.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.item_master_attribute[4].caption) ? company_inventory_setup.item_master_attribute[4].caption : item.caption;
                                            reportFilterObject.item_master_attribute5.master_list_type = AbMasterListType.ITEM_MASTER_ATTRIBUTE_5;
                                            reportFilterObject.item_master_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.item_master_attribute5.name = item.name;
                                            reportFilterObject.item_master_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;

                                // Timesheet attributes come from the HR payroll setup, not the
                                // inventory setup. Control n reads index n-1.
                                case AbReportControlType.TIMESHEET_ATTRIBUTE_1:
                                    // Only the list is null-checked here. The timesheet cases
                                    // otherwise follow the same index and fallback rules as the
                                    // inventory families.
                                    if (hr_payroll_other_setup.timesheet_attribute != null)
                                    {
                                        if (hr_payroll_other_setup.timesheet_attribute.Count >= 1)
                                        {
                                            // A timesheet attribute the HR setup marks as not
                                            // applicable stays hidden even when the report lists
                                            // it.
                                            reportFilterObject.timesheet_attribute1.applicable = hr_payroll_other_setup.timesheet_attribute[0].is_applicable;
                                            reportFilterObject.timesheet_attribute1.caption = !String.IsNullOrWhiteSpace(hr_payroll_other_setup.timesheet_attribute[0].caption) ? hr_payroll_other_setup.timesheet_attribute[0].caption : item.caption;
                                            reportFilterObject.timesheet_attribute1.master_list_type = AbMasterListType.TIMESHEET_ATTRIBUTE_1;
                                            reportFilterObject.timesheet_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.timesheet_attribute1.name = item.name;
                                            reportFilterObject.timesheet_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.TIMESHEET_ATTRIBUTE_2:
                                    if (hr_payroll_other_setup.timesheet_attribute != null)
                                    {
                                        if (hr_payroll_other_setup.timesheet_attribute.Count >= 2)
                                        {
                                            reportFilterObject.timesheet_attribute2.applicable = hr_payroll_other_setup.timesheet_attribute[1].is_applicable;
                                            reportFilterObject.timesheet_attribute2.caption = !String.IsNullOrWhiteSpace(hr_payroll_other_setup.timesheet_attribute[1].caption) ? hr_payroll_other_setup.timesheet_attribute[1].caption : item.caption;
                                            reportFilterObject.timesheet_attribute2.master_list_type = AbMasterListType.TIMESHEET_ATTRIBUTE_2;
                                            reportFilterObject.timesheet_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.timesheet_attribute2.name = item.name;
                                            reportFilterObject.timesheet_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.TIMESHEET_ATTRIBUTE_3:
                                    if (hr_payroll_other_setup.timesheet_attribute != null)
                                    {
                                        if (hr_payroll_other_setup.timesheet_attribute.Count >= 3)
                                        {
                                            reportFilterObject.timesheet_attribute3.applicable = hr_payroll_other_setup.timesheet_attribute[2].is_applicable;
                                            reportFilterObject.timesheet_attribute3.caption = !String.IsNullOrWhiteSpace(hr_payroll_other_setup.timesheet_attribute[2].caption) ? hr_payroll_other_setup.timesheet_attribute[2].caption : item.caption;
                                            reportFilterObject.timesheet_attribute3.master_list_type = AbMasterListType.TIMESHEET_ATTRIBUTE_3;
                                            reportFilterObject.timesheet_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.timesheet_attribute3.name = item.name;
                                            reportFilterObject.timesheet_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.TIMESHEET_ATTRIBUTE_4:
                                    if (hr_payroll_other_setup.timesheet_attribute != null)
                                    {
                                        if (hr_payroll_other_setup.timesheet_attribute.Count >= 4)
                                        {
                                            reportFilterObject.timesheet_attribute4.applicable = hr_payroll_other_setup.timesheet_attribute[3].is_applicable;
                                            reportFilterObject.timesheet_attribute4.caption = !String.IsNullOrWhiteSpace(hr_payroll_other_setup.timesheet_attribute[3].caption) ? hr_payroll_other_setup.timesheet_attribute[3].caption : item.caption;
                                            reportFilterObject.timesheet_attribute4.master_list_type = AbMasterListType.TIMESHEET_ATTRIBUTE_4;
                                            reportFilterObject.timesheet_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.timesheet_attribute4.name = item.name;
                                            reportFilterObject.timesheet_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Timesheet attribute 5 needs five entries in the HR setup list.
                                case AbReportControlType.TIMESHEET_ATTRIBUTE_5:
                                    if (hr_payroll_other_setup.timesheet_attribute != null)
                                    {
                                        if (hr_payroll_other_setup.timesheet_attribute.Count >= 5)
                                        {
                                            reportFilterObject.timesheet_attribute5.applicable = hr_payroll_other_setup.timesheet_attribute[4].is_applicable;
                                            reportFilterObject.timesheet_attribute5.caption = !String.IsNullOrWhiteSpace(hr_payroll_other_setup.timesheet_attribute[4].caption) ? hr_payroll_other_setup.timesheet_attribute[4].caption : item.caption;
                                            reportFilterObject.timesheet_attribute5.master_list_type = AbMasterListType.TIMESHEET_ATTRIBUTE_5;
                                            reportFilterObject.timesheet_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.timesheet_attribute5.name = item.name;
                                            reportFilterObject.timesheet_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;

                                // Same rule, read from sub_item_master_attribute.
                                case AbReportControlType.SUB_ITEM_MASTER_ATTRIBUTE_1:
                                    // These sub-item attributes do not look at the sub-item option
                                    // that hides the SUB_ITEM control. Each is shown purely by its
                                    // own is_applicable flag, so a company with sub-items off can
                                    // still see one if the flag is set.
                                    if (company_inventory_setup.sub_item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.sub_item_master_attribute.Count >= 1)
                                        {
                                            // The entry at index 0 drives attribute 1, and a blank
                                            // entry caption falls back to the row caption as in
                                            // the other families.
                                            reportFilterObject.sub_item_master_attribute1.applicable = company_inventory_setup.sub_item_master_attribute[0].is_applicable;
                                            reportFilterObject.sub_item_master_attribute1.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.sub_item_master_attribute[0].caption) ? company_inventory_setup.sub_item_master_attribute[0].caption : item.caption;
                                            reportFilterObject.sub_item_master_attribute1.master_list_type = AbMasterListType.SUB_ITEM_MASTER_ATTRIBUTE_1;
                                            reportFilterObject.sub_item_master_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.sub_item_master_attribute1.name = item.name;
                                            reportFilterObject.sub_item_master_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.SUB_ITEM_MASTER_ATTRIBUTE_2:
                                    if (company_inventory_setup.sub_item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.sub_item_master_attribute.Count >= 2)
                                        {
                                            reportFilterObject.sub_item_master_attribute2.applicable = company_inventory_setup.sub_item_master_attribute[1].is_applicable;
                                            reportFilterObject.sub_item_master_attribute2.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.sub_item_master_attribute[1].caption) ? company_inventory_setup.sub_item_master_attribute[1].caption : item.caption;
                                            reportFilterObject.sub_item_master_attribute2.master_list_type = AbMasterListType.SUB_ITEM_MASTER_ATTRIBUTE_2;
                                            reportFilterObject.sub_item_master_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.sub_item_master_attribute2.name = item.name;
                                            reportFilterObject.sub_item_master_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.SUB_ITEM_MASTER_ATTRIBUTE_3:
                                    if (company_inventory_setup.sub_item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.sub_item_master_attribute.Count >= 3)
                                        {
                                            reportFilterObject.sub_item_master_attribute3.applicable = company_inventory_setup.sub_item_master_attribute[2].is_applicable;
                                            reportFilterObject.sub_item_master_attribute3.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.sub_item_master_attribute[2].caption) ? company_inventory_setup.sub_item_master_attribute[2].caption : item.caption;
                                            reportFilterObject.sub_item_master_attribute3.master_list_type = AbMasterListType.SUB_ITEM_MASTER_ATTRIBUTE_3;
                                            reportFilterObject.sub_item_master_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.sub_item_master_attribute3.name = item.name;
                                            reportFilterObject.sub_item_master_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.SUB_ITEM_MASTER_ATTRIBUTE_4:
                                    if (company_inventory_setup.sub_item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.sub_item_master_attribute.Count >= 4)
                                        {
                                            reportFilterObject.sub_item_master_attribute4.applicable = company_inventory_setup.sub_item_master_attribute[3].is_applicable;
                                            reportFilterObject.sub_item_master_attribute4.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.sub_item_master_attribute[3].caption) ? company_inventory_setup.sub_item_master_attribute[3].caption : item.caption;
                                            reportFilterObject.sub_item_master_attribute4.master_list_type = AbMasterListType.SUB_ITEM_MASTER_ATTRIBUTE_4;
                                            reportFilterObject.sub_item_master_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.sub_item_master_attribute4.name = item.name;
                                            reportFilterObject.sub_item_master_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Sub-item master attribute 5 reads index 4 and needs five
                                // entries.
                                case AbReportControlType.SUB_ITEM_MASTER_ATTRIBUTE_5:
                                    if (company_inventory_setup.sub_item_master_attribute != null)
                                    {
                                        if (company_inventory_setup.sub_item_master_attribute.Count >= 5)
                                        {
                                            reportFilterObject.sub_item_master_attribute5.applicable = company_inventory_setup.sub_item_master_attribute[4].is_applicable;
                                            reportFilterObject.sub_item_master_attribute5.caption = !String.IsNullOrWhiteSpace(company_inventory_setup.sub_item_master_attribute[4].caption) ? company_inventory_setup.sub_item_master_attribute[4].caption : item.caption;
                                            reportFilterObject.sub_item_master_attribute5.master_list_type = AbMasterListType.SUB_ITEM_MASTER_ATTRIBUTE_5;
                                            reportFilterObject.sub_item_master_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.sub_item_master_attribute5.name = item.name;
                                            reportFilterObject.sub_item_master_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Item group is always shown once listed, with a fixed list and
                                // the row caption; no inventory setting hides it.
                                case AbReportControlType.ITEM_GROUP:
                                    reportFilterObject.item_group.applicable = true;
                                    reportFilterObject.item_group.caption = item.caption;
                                    reportFilterObject.item_group.master_list_type = AbMasterListType.ITEM_GROUP;
                                    reportFilterObject.item_group.multi_select = item.multi_select;
                                    reportFilterObject.item_group.name = item.name;
                                    reportFilterObject.item_group.sequence = item.sequence;
                                    break;

                                // The ledger control is always shown. Only its list type varies,
                                // by exact report type.
                                case AbReportControlType.LEDGER:
                                    reportFilterObject.ledger.applicable = true;
                                    reportFilterObject.ledger.caption = item.caption;
                                    // The two ageing reports and the open invoice status report
                                    // list primary party ledgers only. Posting pattern lists all
                                    // ledgers, and every other report lists finance ledgers.
                                    if (report_type == AbMenuMaster.AGEING_ANALYSIS_RECEIVABLE || report_type == AbMenuMaster.AGEING_ANALYSIS_PAYABLE || report_type == AbMenuMaster.OPEN_INVOICE_STATUS_REPORT)
                                    {
                                        // All three report types here share the primary party
                                        // ledger list.
                                        reportFilterObject.ledger.master_list_type = AbMasterListType.FINANCE_ALL_PRIMARY_PARTY_LEDGER;
                                    }
                                    else if (report_type == AbMenuMaster.POSTING_PATTERN_REPORT)
                                    {
                                        // The posting pattern report gets the widest list of every
                                        // ledger.
                                        reportFilterObject.ledger.master_list_type = AbMasterListType.ALL_LEDGER;
                                    }
                                    else
                                    {
                                        // Any report type not named above, including other
                                        // outstanding reports, gets finance ledgers.
                                        reportFilterObject.ledger.master_list_type = AbMasterListType.FINANCE_LEDGER;
                                    }
                                    reportFilterObject.ledger.multi_select = item.multi_select;
                                    reportFilterObject.ledger.name = item.name;
                                    reportFilterObject.ledger.sequence = item.sequence;
                                    break;

                                // GSTIN is shown whenever listed. No company tax setting is
                                // checked here, unlike the tax code control below.
                                case AbReportControlType.GST_NO:
                                    reportFilterObject.gstin.applicable = true;
                                    reportFilterObject.gstin.caption = item.caption;
                                    reportFilterObject.gstin.master_list_type = AbMasterListType.GST_NO;
                                    reportFilterObject.gstin.multi_select = item.multi_select;
                                    reportFilterObject.gstin.name = item.name;
                                    reportFilterObject.gstin.sequence = item.sequence;
                                    break;

                                // The sub-ledger list is the finance one for every module,
                                // including sales and purchase reports.
                                case AbReportControlType.SUB_LEDGER:
                                    reportFilterObject.sub_ledger.applicable = true;
                                    reportFilterObject.sub_ledger.caption = item.caption;
                                    reportFilterObject.sub_ledger.master_list_type = AbMasterListType.FINANCE_SUB_LEDGER;
                                    reportFilterObject.sub_ledger.multi_select = item.multi_select;
                                    reportFilterObject.sub_ledger.name = item.name;
                                    reportFilterObject.sub_ledger.sequence = item.sequence;
                                    break;

                                // Ledger attributes come from the finance setup. Control n reads
                                // index n-1, and a short or null list leaves the control
                                // untouched.
                                case AbReportControlType.LEDGER_ATTRIBUTE_1:
                                    // Ledger attributes read
                                    // finance_setup.ledger_document_attribute with the same rule
                                    // as the other families: control n needs n entries and reads
                                    // index n-1.
                                    if (finance_setup.ledger_document_attribute != null)
                                    {
                                        if (finance_setup.ledger_document_attribute.Count >= 1)
                                        {
                                            // Visibility follows the finance setup entry, so a
                                            // ledger attribute the company has not enabled stays
                                            // hidden.
                                            reportFilterObject.ledger_attribute1.applicable = finance_setup.ledger_document_attribute[0].is_applicable;
                                            reportFilterObject.ledger_attribute1.caption = !String.IsNullOrWhiteSpace(finance_setup.ledger_document_attribute[0].caption) ? finance_setup.ledger_document_attribute[0].caption : item.caption;
                                            // The list type follows the control number; attribute
                                            // 1 always uses LEDGER_DOCUMENT_ATTRIBUTE_1.
                                            reportFilterObject.ledger_attribute1.master_list_type = AbMasterListType.LEDGER_DOCUMENT_ATTRIBUTE_1; ;
                                            reportFilterObject.ledger_attribute1.multi_select = item.multi_select;
                                            reportFilterObject.ledger_attribute1.name = item.name;
                                            reportFilterObject.ledger_attribute1.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.LEDGER_ATTRIBUTE_2:
                                    if (finance_setup.ledger_document_attribute != null)
                                    {
                                        if (finance_setup.ledger_document_attribute.Count >= 2)
                                        {
                                            reportFilterObject.ledger_attribute2.applicable = finance_setup.ledger_document_attribute[1].is_applicable;
                                            reportFilterObject.ledger_attribute2.caption = !String.IsNullOrWhiteSpace(finance_setup.ledger_document_attribute[1].caption) ? finance_setup.ledger_document_attribute[1].caption : item.caption;
                                            reportFilterObject.ledger_attribute2.master_list_type = AbMasterListType.LEDGER_DOCUMENT_ATTRIBUTE_2;
                                            reportFilterObject.ledger_attribute2.multi_select = item.multi_select;
                                            reportFilterObject.ledger_attribute2.name = item.name;
                                            reportFilterObject.ledger_attribute2.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.LEDGER_ATTRIBUTE_3:
                                    if (finance_setup.ledger_document_attribute != null)
                                    {
                                        if (finance_setup.ledger_document_attribute.Count >= 3)
                                        {
                                            reportFilterObject.ledger_attribute3.applicable = finance_setup.ledger_document_attribute[2].is_applicable;
                                            reportFilterObject.ledger_attribute3.caption = !String.IsNullOrWhiteSpace(finance_setup.ledger_document_attribute[2].caption) ? finance_setup.ledger_document_attribute[2].caption : item.caption;
                                            reportFilterObject.ledger_attribute3.master_list_type = AbMasterListType.LEDGER_DOCUMENT_ATTRIBUTE_3;
                                            reportFilterObject.ledger_attribute3.multi_select = item.multi_select;
                                            reportFilterObject.ledger_attribute3.name = item.name;
                                            reportFilterObject.ledger_attribute3.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                case AbReportControlType.LEDGER_ATTRIBUTE_4:
                                    if (finance_setup.ledger_document_attribute != null)
                                    {
                                        if (finance_setup.ledger_document_attribute.Count >= 4)
                                        {
                                            reportFilterObject.ledger_attribute4.applicable = finance_setup.ledger_document_attribute[3].is_applicable;
                                            reportFilterObject.ledger_attribute4.caption = !String.IsNullOrWhiteSpace(finance_setup.ledger_document_attribute[3].caption) ? finance_setup.ledger_document_attribute[3].caption : item.caption;
                                            reportFilterObject.ledger_attribute4.master_list_type = AbMasterListType.LEDGER_DOCUMENT_ATTRIBUTE_4;
                                            reportFilterObject.ledger_attribute4.multi_select = item.multi_select;
                                            reportFilterObject.ledger_attribute4.name = item.name;
                                            reportFilterObject.ledger_attribute4.sequence = item.sequence;
                                        }
                                    }
                                    break;
                                // Ledger attribute 5 reads index 4, the last entry any ledger
                                // attribute control uses.
                                case AbReportControlType.LEDGER_ATTRIBUTE_5:
                                    if (finance_setup.ledger_document_attribute != null)
                                    {
                                        if (finance_setup.ledger_document_attribute.Count >= 5)
                                        {
                                            reportFilterObject.ledger_attribute5.applicable = finance_setup.ledger_document_attribute[4].is_applicable;
                                            reportFilterObject.ledger_attribute5.caption = !String.IsNullOrWhiteSpace(finance_setup.ledger_document_attribute[4].caption) ? finance_setup.ledger_document_attribute[4].caption : item.caption;
                                            reportFilterObject.ledger_attribute5.master_list_type = AbMasterListType.LEDGER_DOCUMENT_ATTRIBUTE_5;
                                            reportFilterObject.ledger_attribute5.multi_select = item.multi_select;
                                            reportFilterObject.ledger_attribute5.name = item.name;
                                            reportFilterObject.ledger_attribute5.sequence = item.sequence;
                                        }
                                    }
                                    break;

                                case AbReportControlType.LOCATION:
                                    // The location controls are shown only for multi-location
                                    // companies. The caption uses the company's location label
                                    // when one is set.
                                    reportFilterObject.location.applicable = company_setup.is_multi_location;
                                    // Example: a location label Branch gives the caption Branch,
                                    // with no prefix. A blank label leaves the row caption.
                                    reportFilterObject.location.caption = !String.IsNullOrWhiteSpace(company_setup.location_label) ? company_setup.location_label : item.caption;
                                    // Group reports list all locations. Other reports list only
                                    // the user's locations.
                                    if (ABConvertBusiness.IsGroupReport(report_type))
                                    {
                                        // The group-report check uses only the report type, not
                                        // the user, so every user of a group report sees the same
                                        // location list.
                                        reportFilterObject.location.master_list_type = AbMasterListType.LOCATION;
                                    }
                                    else
                                    {
                                        reportFilterObject.location.master_list_type = AbMasterListType.USER_LOCATION;
                                    }
                                    // multi_select is copied before the default test below reads
                                    // it back from the control. The test must stay after this
                                    // assignment, or it would read the control's earlier
                                    // multi-select state.
                                    reportFilterObject.location.multi_select = item.multi_select;
                                    reportFilterObject.location.name = item.name;
                                    reportFilterObject.location.sequence = item.sequence;
                                    // The default location is set only when the control is shown
                                    // and single-select. A multi-select or hidden location control
                                    // never gets a default.
                                    if (reportFilterObject.location.applicable == true && reportFilterObject.location.multi_select == false && !string.IsNullOrWhiteSpace(extended_data.default_location_id))
                                    {
                                        // The id is wrapped in single quotes, e.g. an id of 12
                                        // becomes '12'. Whatever reads this value expects a quoted
                                        // list item, so passing the bare id would change its
                                        // format.
                                        reportFilterObject.location.value = "'" + extended_data.default_location_id + "'";
                                    }
                                    break;
                                case AbReportControlType.LOCATION_TO:
                                    // The to-location control uses the same multi-location flag as
                                    // the from-location control, so the two are shown or hidden
                                    // together.
                                    reportFilterObject.to_location.applicable = company_setup.is_multi_location;
                                    // A set label is prefixed with "To ", e.g. "Branch" becomes
                                    // "To Branch".
                                    reportFilterObject.to_location.caption = !String.IsNullOrWhiteSpace(company_setup.location_label) ? "To " + company_setup.location_label : item.caption;
                                    // Group reports give both location controls the same LOCATION
                                    // list.
                                    if (ABConvertBusiness.IsGroupReport(report_type))
                                    {
                                        reportFilterObject.to_location.master_list_type = AbMasterListType.LOCATION;
                                    }
                                    else
                                    {
                                        // Unlike the from-location control, the non-group list
                                        // here is all locations, not only the user's.
                                        reportFilterObject.to_location.master_list_type = AbMasterListType.ALL_LOCATION;
                                    }
                                    // The to-location control never receives a default value,
                                    // whatever its multi-select setting.
                                    reportFilterObject.to_location.multi_select = item.multi_select;
                                    reportFilterObject.to_location.name = item.name;
                                    reportFilterObject.to_location.sequence = item.sequence;
                                    break;
                                // Voucher number is always shown once listed and looks up document
                                // numbers.
                                case AbReportControlType.VOUCHER_NO:
                                    reportFilterObject.voucher_no.applicable = true;
                                    reportFilterObject.voucher_no.caption = item.caption;
                                    reportFilterObject.voucher_no.master_list_type = AbMasterListType.DOCUMENT_NO;
                                    reportFilterObject.voucher_no.multi_select = item.multi_select;
                                    reportFilterObject.voucher_no.name = item.name;
                                    reportFilterObject.voucher_no.sequence = item.sequence;
                                    break;
                                // Counter is always shown once listed, with a fixed list and the
                                // row caption.
                                case AbReportControlType.COUNTER:
                                    reportFilterObject.counter.applicable = true;
                                    reportFilterObject.counter.caption = item.caption;
                                    reportFilterObject.counter.master_list_type = AbMasterListType.COUNTER;
                                    reportFilterObject.counter.multi_select = item.multi_select;
                                    reportFilterObject.counter.name = item.name;
                                    reportFilterObject.counter.sequence = item.sequence;
                                    break;

                                case AbReportControlType.WAREHOUSE_TO:
                                    // Both warehouse controls are shown only when warehouse
                                    // management is not NONE.
                                    reportFilterObject.to_warehouse.applicable = company_inventory_setup.manage_warehouse_option != AbManageWarehouse.NONE;
                                    // Unlike the location controls, the warehouse captions never
                                    // use a company label and always come from the row.
                                    reportFilterObject.to_warehouse.caption = item.caption;
                                    // Both warehouse controls use the same WAREHOUSE list, so the
                                    // from and to pickers offer the same choices.
                                    reportFilterObject.to_warehouse.master_list_type = AbMasterListType.WAREHOUSE;
                                    reportFilterObject.to_warehouse.multi_select = item.multi_select;
                                    reportFilterObject.to_warehouse.name = item.name;
                                    reportFilterObject.to_warehouse.sequence = item.sequence;
                                    break;

                                case AbReportControlType.WAREHOUSE:
                                    reportFilterObject.warehouse.applicable = company_inventory_setup.manage_warehouse_option != AbManageWarehouse.NONE;
                                    reportFilterObject.warehouse.caption = item.caption;
                                    reportFilterObject.warehouse.master_list_type = AbMasterListType.WAREHOUSE;
                                    reportFilterObject.warehouse.multi_select = item.multi_select;
                                    reportFilterObject.warehouse.name = item.name;
                                    reportFilterObject.warehouse.sequence = item.sequence;
                                    break;

                                // The party control is always shown. Its list and caption depend
                                // on the module first and then on the exact report type inside
                                // that module.
                                case AbReportControlType.PARTY:
                                    reportFilterObject.party.applicable = true;
                                    if (report_module == AbModules.SALES)
                                    {
                                        // These two analysis reports list all sales parties. Rate
                                        // differential lists primary party ledgers.
                                        if (report_type == AbMenuMaster.PRODUCTION_FACTOR_ANALYSIS || report_type == AbMenuMaster.REALIZATION_FACTOR_ANALYSIS)
                                        {
                                            // These two analysis reports use the wider list of all
                                            // sales parties instead of the default sales party
                                            // list.
                                            reportFilterObject.party.master_list_type = AbMasterListType.SALES_PARTY_ALL;
                                        }
                                        else if (report_type == AbMenuMaster.RATE_DIFFERENTIAL_REPORT)
                                        {
                                            reportFilterObject.party.master_list_type = AbMasterListType.SALES_PRIMARY_PARTY_LEDGER;
                                        }
                                        else
                                        {
                                            // Any other sales report falls back to the plain sales
                                            // party list.
                                            reportFilterObject.party.master_list_type = AbMasterListType.SALES_PARTY;
                                        }
                                        // A set customer label is used as is. For example, Client
                                        // gives caption Client, with no prefix, unlike the
                                        // sub-party and contra-party captions.
                                        reportFilterObject.party.caption = !String.IsNullOrWhiteSpace(sales_setup.customer_label) ? sales_setup.customer_label : item.caption;
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        // Sales-to-purchase and purchase performance list all
                                        // purchase parties. The purchase rate differential report
                                        // lists primary party ledgers.
                                        if (report_type == AbMenuMaster.SALES_TO_PURCHASE_ANALYSIS || report_type == AbMenuMaster.PURCHASE_PERFORMANCE_ANALYSIS)
                                        {
                                            // These two purchase reports take the wider list of
                                            // all purchase parties.
                                            reportFilterObject.party.master_list_type = AbMasterListType.PURCHASE_PARTY_ALL;
                                        }
                                        else if (report_type == AbMenuMaster.PURCHASE_RATE_DIFFERENTIAL_REPORT)
                                        {
                                            reportFilterObject.party.master_list_type = AbMasterListType.PURCHASE_PRIMARY_PARTY_LEDGER;
                                        }
                                        else
                                        {
                                            // Any other purchase report uses the plain purchase
                                            // party list.
                                            reportFilterObject.party.master_list_type = AbMasterListType.PURCHASE_PARTY;
                                        }
                                        // The vendor label is used as is when set, with no prefix.
                                        reportFilterObject.party.caption = !String.IsNullOrWhiteSpace(purchase_setup.Vendor_label) ? purchase_setup.Vendor_label : item.caption;
                                    }
                                    else
                                    {
                                        // Modules other than sales and purchase use the finance
                                        // party list and ignore any customer or vendor label.
                                        reportFilterObject.party.master_list_type = AbMasterListType.FINANCE_PARTY;
                                        reportFilterObject.party.caption = item.caption;
                                    }
                                    reportFilterObject.party.multi_select = item.multi_select;
                                    reportFilterObject.party.name = item.name;
                                    reportFilterObject.party.sequence = item.sequence;
                                    break;
                                // Party ledger is always shown and its caption always comes from
                                // the row. No customer or vendor label applies here.
                                case AbReportControlType.PARTY_LEDGER:
                                    reportFilterObject.party_ledger.applicable = true;
                                    reportFilterObject.party_ledger.caption = item.caption;
                                    if (report_module == AbModules.SALES)
                                    {
                                        // Sales, purchase and all other modules each get their own
                                        // party ledger list.
                                        reportFilterObject.party_ledger.master_list_type = AbMasterListType.SALES_PARTY_LEDGER;
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        reportFilterObject.party_ledger.master_list_type = AbMasterListType.PURCHASE_PARTY_LEDGER;
                                    }
                                    else
                                    {
                                        reportFilterObject.party_ledger.master_list_type = AbMasterListType.FINANCE_PARTY_LEDGER;
                                    }
                                    reportFilterObject.party_ledger.multi_select = item.multi_select;
                                    reportFilterObject.party_ledger.name = item.name;
                                    reportFilterObject.party_ledger.sequence = item.sequence;
                                    break;
                                // Sub-party is always shown; the module picks both the list and
                                // the caption source.
                                case AbReportControlType.SUB_PARTY:
                                    reportFilterObject.sub_party.applicable = true;
                                    if (report_module == AbModules.SALES)
                                    {
                                        reportFilterObject.sub_party.master_list_type = AbMasterListType.SALES_SUB_PARTY;
                                        // A set customer or vendor label gets a "Sub " prefix.
                                        // Otherwise the row caption is used.
                                        reportFilterObject.sub_party.caption = !String.IsNullOrWhiteSpace(sales_setup.customer_label) ? "Sub " + sales_setup.customer_label : item.caption;
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        reportFilterObject.sub_party.master_list_type = AbMasterListType.PURCHASE_SUB_PARTY;
                                        // Example: vendor label Supplier gives caption Sub
                                        // Supplier. A blank label uses the row caption with no
                                        // prefix.
                                        reportFilterObject.sub_party.caption = !String.IsNullOrWhiteSpace(purchase_setup.Vendor_label) ? "Sub " + purchase_setup.Vendor_label : item.caption;
                                    }
                                    else
                                    {
                                        // Reports outside sales and purchase use the sales
                                        // sub-party list and the row's own caption.
                                        reportFilterObject.sub_party.master_list_type = AbMasterListType.SALES_SUB_PARTY;
                                        // The caption here comes only from the row, with no label,
                                        // even though the sales sub-party list is used.
                                        reportFilterObject.sub_party.caption = item.caption;
                                    }
                                    reportFilterObject.sub_party.multi_select = item.multi_select;
                                    reportFilterObject.sub_party.name = item.name;
                                    reportFilterObject.sub_party.sequence = item.sequence;
                                    break;
                                case AbReportControlType.SALESMAN:
                                    // Both salesman controls are shown only when the sales
                                    // executive option is not NONE.
                                    reportFilterObject.salesman.applicable = sales_setup.sales_executive_option != AbSalesExecutiveOption.NONE;
                                    reportFilterObject.salesman.caption = item.caption;
                                    // Both salesman controls use the same executive list.
                                    reportFilterObject.salesman.master_list_type = AbMasterListType.SALES_EXECUTIVE;
                                    reportFilterObject.salesman.multi_select = item.multi_select;
                                    reportFilterObject.salesman.name = item.name;
                                    reportFilterObject.salesman.sequence = item.sequence;
                                    break;
                                case AbReportControlType.TRANS_SALESMAN:
                                    // The transaction salesman shares the visibility rule of
                                    // SALESMAN, so the two cannot be shown or hidden separately.
                                    reportFilterObject.trans_salesman.applicable = sales_setup.sales_executive_option != AbSalesExecutiveOption.NONE;
                                    reportFilterObject.trans_salesman.caption = item.caption;
                                    reportFilterObject.trans_salesman.master_list_type = AbMasterListType.SALES_EXECUTIVE;
                                    reportFilterObject.trans_salesman.multi_select = item.multi_select;
                                    reportFilterObject.trans_salesman.name = item.name;
                                    reportFilterObject.trans_salesman.sequence = item.sequence;
                                    break;
                                case AbReportControlType.AGENT:
                                    // Any module other than SALES reads the purchase setup flag,
                                    // including finance and other reports.
                                    reportFilterObject.agent.applicable = report_module == AbModules.SALES ? sales_setup.required_agent : purchase_setup.required_agent;
                                    reportFilterObject.agent.caption = item.caption;
                                    // Both agent controls share the AGENT list and take their
                                    // caption from the row.
                                    reportFilterObject.agent.master_list_type = AbMasterListType.AGENT;
                                    reportFilterObject.agent.multi_select = item.multi_select;
                                    reportFilterObject.agent.name = item.name;
                                    reportFilterObject.agent.sequence = item.sequence;
                                    break;
                                case AbReportControlType.TRANS_AGENT:
                                    // Same rule as the agent control: anything that is not SALES
                                    // uses purchase_setup.required_agent.
                                    reportFilterObject.trans_agent.applicable = report_module == AbModules.SALES ? sales_setup.required_agent : purchase_setup.required_agent;
                                    reportFilterObject.trans_agent.caption = item.caption;
                                    reportFilterObject.trans_agent.master_list_type = AbMasterListType.AGENT;
                                    reportFilterObject.trans_agent.multi_select = item.multi_select;
                                    reportFilterObject.trans_agent.name = item.name;
                                    reportFilterObject.trans_agent.sequence = item.sequence;
                                    break;
                                
                                case AbReportControlType.TAX_CODE_IN_SALES_AND_PURCHASE_INVOICE:
                                    // Tax code is shown only when tax applies in sales or
                                    // purchase.
                                    reportFilterObject.taxcode.applicable = company_setup.tax_applicable_in_sales_purchase != AbTaxApplicableInSalesPurchase.NONE;
                                    // The tax code caption always comes from the row.
                                    reportFilterObject.taxcode.caption = item.caption;
                                    reportFilterObject.taxcode.master_list_type = AbMasterListType.TAX_CODE_IN_SALES_AND_PURCHASE_INVOICE;
                                    reportFilterObject.taxcode.multi_select = item.multi_select;
                                    reportFilterObject.taxcode.name = item.name;
                                    reportFilterObject.taxcode.sequence = item.sequence;
                                    break;

                                
                                case AbReportControlType.COMPANY:
                                    // The company filter is shown only for a parent company.
                                    reportFilterObject.company.applicable = company_setup.is_parent_company;
                                    reportFilterObject.company.caption = item.caption;
                                    // The company list is set even when the control is hidden for
                                    // a non-parent company; only applicable changes.
                                    reportFilterObject.company.master_list_type = AbMasterListType.COMPANY;
                                    reportFilterObject.company.multi_select = item.multi_select;
                                    reportFilterObject.company.name = item.name;
                                    reportFilterObject.company.sequence = item.sequence;
                                    break;
                                
                                // Territory is always shown once listed, with a fixed list and the
                                // row caption.
                                case AbReportControlType.TERRITORY:
                                    reportFilterObject.territory.applicable = true;
                                    reportFilterObject.territory.caption = item.caption;
                                    reportFilterObject.territory.master_list_type = AbMasterListType.TERRITORY;
                                    reportFilterObject.territory.multi_select = item.multi_select;
                                    reportFilterObject.territory.name = item.name;
                                    reportFilterObject.territory.sequence = item.sequence;
                                    break;
                                
                                case AbReportControlType.PARTY_CATEGORY:
                                    reportFilterObject.party_category.applicable = true;
                                    reportFilterObject.party_category.caption = item.caption;
                                    // Any module other than SALES gets the purchase party-category
                                    // list, including finance reports.
                                    reportFilterObject.party_category.master_list_type = report_module == AbModules.SALES ? AbMasterListType.SALES_PARTY_CATEGORY : AbMasterListType.PURCHASE_PARTY_CATEGORY;
                                    reportFilterObject.party_category.multi_select = item.multi_select;
                                    reportFilterObject.party_category.name = item.name;
                                    reportFilterObject.party_category.sequence = item.sequence;
                                    break;
                                
                                // HSN code is always shown once listed, with a fixed list.
                                case AbReportControlType.HSN_CODE:
                                    reportFilterObject.hsn_code.applicable = true;
                                    reportFilterObject.hsn_code.caption = item.caption;
                                    reportFilterObject.hsn_code.master_list_type = AbMasterListType.HSN_CODE;
                                    reportFilterObject.hsn_code.multi_select = item.multi_select;
                                    reportFilterObject.hsn_code.name = item.name;
                                    reportFilterObject.hsn_code.sequence = item.sequence;
                                    break;
                                
                                // The user control is always shown once listed and looks up users.
                                case AbReportControlType.USER:
                                    reportFilterObject.user.applicable = true;
                                    reportFilterObject.user.caption = item.caption;
                                    reportFilterObject.user.master_list_type = AbMasterListType.USER;
                                    reportFilterObject.user.multi_select = item.multi_select;
                                    reportFilterObject.user.name = item.name;
                                    reportFilterObject.user.sequence = item.sequence;
                                    break;
                                
                                // Item type sets no lookup list type. It carries the row's
                                // combo_option instead, and it is given no starting value.
                                case AbReportControlType.ITEM_TYPE:
                                    reportFilterObject.item_type.applicable = true;
                                    reportFilterObject.item_type.caption = item.caption;
                                    reportFilterObject.item_type.multi_select = item.multi_select;
                                    reportFilterObject.item_type.name = item.name;
                                    reportFilterObject.item_type.sequence = item.sequence;
                                    reportFilterObject.item_type.combo_option = item.combo_option;
                                    break;
                                
                                // Same shape as item type: shown, row caption, row combo_option,
                                // no list type and no starting value.
                                case AbReportControlType.CHKCMBMISC1:
                                    reportFilterObject.chkcmbMisc1.applicable = true;
                                    reportFilterObject.chkcmbMisc1.caption = item.caption;
                                    reportFilterObject.chkcmbMisc1.multi_select = item.multi_select;
                                    reportFilterObject.chkcmbMisc1.name = item.name;
                                    reportFilterObject.chkcmbMisc1.sequence = item.sequence;
                                    reportFilterObject.chkcmbMisc1.combo_option = item.combo_option;
                                    break;
                                
                                // Salary/wages follows the same combo-only shape, with no starting
                                // value.
                                case AbReportControlType.SALARY_WAGES:
                                    reportFilterObject.salary_wages.applicable = true;
                                    reportFilterObject.salary_wages.caption = item.caption;
                                    reportFilterObject.salary_wages.multi_select = item.multi_select;
                                    reportFilterObject.salary_wages.name = item.name;
                                    reportFilterObject.salary_wages.sequence = item.sequence;
                                    reportFilterObject.salary_wages.combo_option = item.combo_option;
                                    break;
                                
                                case AbReportControlType.DOCUMENT_STATUS:
                                    reportFilterObject.document_status.applicable = true;
                                    reportFilterObject.document_status.caption = item.caption;
                                    reportFilterObject.document_status.multi_select = item.multi_select;
                                    reportFilterObject.document_status.name = item.name;
                                    reportFilterObject.document_status.sequence = item.sequence;
                                    // For enums backed by int, GetHashCode returns the underlying
                                    // value. This value is the two member values joined by a
                                    // comma, so the status filter starts with Active and Hold
                                    // selected.
                                    reportFilterObject.document_status.value = AbDocumentStatus.ACTIVE.GetHashCode().ToString() + "," + AbDocumentStatus.HOLD.GetHashCode().ToString();
                                    // Multi-select and combo_option come from the row. The
                                    // starting value set above does not depend on them.
                                    reportFilterObject.document_status.combo_option = item.combo_option;
                                    break;
                                
                                case AbReportControlType.DOCUMENT_APPROVED_STATUS:
                                    reportFilterObject.approval_status.applicable = true;
                                    reportFilterObject.approval_status.caption = item.caption;
                                    reportFilterObject.approval_status.multi_select = item.multi_select;
                                    reportFilterObject.approval_status.name = item.name;
                                    reportFilterObject.approval_status.sequence = item.sequence;
                                    if (!string.IsNullOrWhiteSpace(company_setup.default_approval))
                                    {
                                        // The company default is copied exactly as stored. This
                                        // value does not pass through GetHashCode, unlike the
                                        // fallback below.
                                        reportFilterObject.approval_status.value = company_setup.default_approval;
                                    }
                                    else
                                    {
                                        // When company setup has no default approval, the control
                                        // falls back to the value of AbApprovalStatus.NONE. That
                                        // is a number string, not an empty value.
                                        reportFilterObject.approval_status.value = AbApprovalStatus.NONE.GetHashCode().ToString();
                                    }
                                    // combo_option is set after the value in both branches, so the
                                    // approval choices always come from the row.
                                    reportFilterObject.approval_status.combo_option = item.combo_option;
                                    break;
                                
                                case AbReportControlType.GST_TYPE:
                                    reportFilterObject.gst_type.applicable = true;
                                    // GST type is always shown once listed. Its caption comes from
                                    // the row.
                                    reportFilterObject.gst_type.caption = item.caption; ;
                                    reportFilterObject.gst_type.multi_select = item.multi_select;
                                    reportFilterObject.gst_type.name = item.name;
                                    reportFilterObject.gst_type.sequence = item.sequence;
                                    if (report_module == AbModules.SALES)
                                    {
                                        // The GST type starts from the string GetAllValuesString
                                        // builds for the sales enum. Reports outside sales and
                                        // purchase leave the value unset.
                                        reportFilterObject.gst_type.value = GetAllValuesString(typeof(AbSalesGSTType));
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        // Purchase reports pass the purchase GST type enum to the
                                        // same helper, so sales and purchase GST controls start
                                        // from different enums.
                                        reportFilterObject.gst_type.value = GetAllValuesString(typeof(AbPurchaseGSTType));
                                    }

                                    reportFilterObject.gst_type.combo_option = item.combo_option;
                                    break;
                                
                                // Skip-zero is shown whenever listed and has no multi-select or
                                // combo options. Only its starting value depends on the report
                                // type.
                                case AbReportControlType.SKIP_ZERO:
                                    reportFilterObject.skip_zero.applicable = true;
                                    reportFilterObject.skip_zero.caption = item.caption;
                                    reportFilterObject.skip_zero.name = item.name;
                                    reportFilterObject.skip_zero.sequence = item.sequence;
                                    // The test is an explicit list of eight report types. For
                                    // example, PARTY_OUTSTANDING starts at 0, while
                                    // LEDGER_OUTSTANDING, which is not in the list, starts at 1,
                                    // as does any outstanding report added later unless it is
                                    // added here.
                                    if (report_type == AbMenuMaster.LEDGER_OUTSTANDING_PRIMARY || report_type == AbMenuMaster.PARTY_OUTSTANDING || report_type == AbMenuMaster.PARTY_OUTSTANDING_PRIMARY || report_type == AbMenuMaster.BILL_WISE_OUTSTANDING || report_type == AbMenuMaster.BILL_WISE_OUTSTANDING_PRIMARY || report_type == AbMenuMaster.RECEIVABLE_OUTSTANDING || report_type == AbMenuMaster.PAYABLE_OUTSTANDING || report_type == AbMenuMaster.PRIMARY_OUTSTANDING)
                                    {
                                        // Outstanding-type reports start with skip-zero set to
                                        // "0". Every other report starts with "1".
                                        reportFilterObject.skip_zero.value = "0";
                                    }
                                    else
                                    {
                                        reportFilterObject.skip_zero.value = "1";
                                    }
                                    break;
                                
                                // The first miscellaneous check box always starts at 0, whatever
                                // the report.
                                case AbReportControlType.CHK_MISC_1:
                                    reportFilterObject.chk_misc_1.applicable = true;
                                    reportFilterObject.chk_misc_1.caption = item.caption;
                                    reportFilterObject.chk_misc_1.name = item.name;
                                    reportFilterObject.chk_misc_1.sequence = item.sequence;
                                    reportFilterObject.chk_misc_1.value = "0";
                                    break;
                                
                                // The combo copies multi-select and combo_option from the row
                                // before its starting value is chosen below.
                                case AbReportControlType.CMB_MISC_1:
                                    reportFilterObject.cmb_misc_1.applicable = true;
                                    reportFilterObject.cmb_misc_1.caption = item.caption;
                                    reportFilterObject.cmb_misc_1.name = item.name;
                                    reportFilterObject.cmb_misc_1.sequence = item.sequence;
                                    reportFilterObject.cmb_misc_1.multi_select = item.multi_select;
                                    reportFilterObject.cmb_misc_1.combo_option = item.combo_option;
                                    // The balance-sheet test uses
                                    // ABConvertBusiness.IsBalanceSheetReport on the report type
                                    // alone, so it is independent of the module branches used
                                    // elsewhere.
                                    if (ABConvertBusiness.IsBalanceSheetReport(report_type))
                                    {
                                        // Balance-sheet reports seed this combo from the inventory
                                        // setup's stock_value_in_balance_sheet member value. This
                                        // re-reads the setup instead of using
                                        // company_inventory_setup fetched above.
                                        reportFilterObject.cmb_misc_1.value = ServerStatic.GetCompanyInventorySetup(extended_data).stock_value_in_balance_sheet.GetHashCode().ToString();
                                    }
                                    else
                                    {
                                        // Outside balance-sheet reports the combo starts at "0"
                                        // whatever the setup says.
                                        reportFilterObject.cmb_misc_1.value = "0";
                                    }
                                    break;
                                
                                // The second miscellaneous combo always starts at 0, for every
                                // report type.
                                case AbReportControlType.CMB_MISC_2:
                                    reportFilterObject.cmb_misc_2.applicable = true;
                                    reportFilterObject.cmb_misc_2.caption = item.caption;
                                    reportFilterObject.cmb_misc_2.name = item.name;
                                    reportFilterObject.cmb_misc_2.sequence = item.sequence;
                                    reportFilterObject.cmb_misc_2.value = "0";
                                    reportFilterObject.cmb_misc_2.multi_select = item.multi_select;
                                    reportFilterObject.cmb_misc_2.combo_option = item.combo_option;
                                    break;
                                
                                // The text box starts with an empty value and has no list,
                                // multi-select or combo options.
                                case AbReportControlType.TXT_MISC_1:
                                    reportFilterObject.txt_misc_1.applicable = true;
                                    reportFilterObject.txt_misc_1.caption = item.caption;
                                    reportFilterObject.txt_misc_1.name = item.name;
                                    reportFilterObject.txt_misc_1.sequence = item.sequence;
                                    reportFilterObject.txt_misc_1.value = "";
                                    break;
                                
                                // The second check box always starts at 0, like the first.
                                case AbReportControlType.CHK_MISC_2:
                                    reportFilterObject.chk_misc_2.applicable = true;
                                    reportFilterObject.chk_misc_2.caption = item.caption;
                                    reportFilterObject.chk_misc_2.name = item.name;
                                    reportFilterObject.chk_misc_2.sequence = item.sequence;
                                    reportFilterObject.chk_misc_2.value = "0";
                                    break;
                                
                                // Contra GL is always shown once listed and uses the contra ledger
                                // list for every module.
                                case AbReportControlType.CONTRA_GL:
                                    reportFilterObject.contra_gl.applicable = true;
                                    reportFilterObject.contra_gl.caption = item.caption;
                                    reportFilterObject.contra_gl.master_list_type = AbMasterListType.CONTRA_LEDGER;
                                    reportFilterObject.contra_gl.multi_select = item.multi_select;
                                    reportFilterObject.contra_gl.name = item.name;
                                    reportFilterObject.contra_gl.sequence = item.sequence;
                                    break;
                                
                                // The contra-party control is always shown. The module picks its
                                // list and caption source.
                                case AbReportControlType.CONTRA_PARTY:
                                    reportFilterObject.contra_party.applicable = true;
                                    if (report_module == AbModules.SALES)
                                    {
                                        // Sales contra party picks from primary party ledgers,
                                        // while the plain PARTY control for most sales reports
                                        // uses SALES_PARTY.
                                        reportFilterObject.contra_party.master_list_type = AbMasterListType.SALES_PRIMARY_PARTY_LEDGER;
                                        // A set label is prefixed with "Contra ". Other modules
                                        // use the finance party list and the row caption.
                                        reportFilterObject.contra_party.caption = !String.IsNullOrWhiteSpace(sales_setup.customer_label) ? "Contra " + sales_setup.customer_label : item.caption;
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        reportFilterObject.contra_party.master_list_type = AbMasterListType.PURCHASE_PRIMARY_PARTY_LEDGER;
                                        // Example: vendor label Supplier gives caption Contra
                                        // Supplier.
                                        reportFilterObject.contra_party.caption = !String.IsNullOrWhiteSpace(purchase_setup.Vendor_label) ? "Contra " + purchase_setup.Vendor_label : item.caption;
                                    }
                                    else
                                    {
                                        reportFilterObject.contra_party.master_list_type = AbMasterListType.FINANCE_PARTY;
                                        reportFilterObject.contra_party.caption = item.caption;
                                    }
                                    reportFilterObject.contra_party.multi_select = item.multi_select;
                                    reportFilterObject.contra_party.name = item.name;
                                    reportFilterObject.contra_party.sequence = item.sequence;
                                    break;


                                // The CRM contact control is always shown once listed.
                                case AbReportControlType.ABCRM_CONTACT:
                                    reportFilterObject.abcrm_contact.applicable = true;
                                    // CRM sales reports list business contacts. All other reports
                                    // list general CRM contacts.
                                    if (report_type == AbMenuMaster.ABCRM_SALES)
                                    {
                                        reportFilterObject.abcrm_contact.master_list_type = AbMasterListType.CRM_BUSINESS_CONTACTS;
                                    }
                                    else
                                    {
                                        reportFilterObject.abcrm_contact.master_list_type = AbMasterListType.CRM_CONTACTS;
                                    }
                                    // The caption always comes from the row, whichever contact
                                    // list applies.
                                    reportFilterObject.abcrm_contact.caption = item.caption;
                                    reportFilterObject.abcrm_contact.multi_select = item.multi_select;
                                    reportFilterObject.abcrm_contact.name = item.name;
                                    reportFilterObject.abcrm_contact.sequence = item.sequence;
                                    break;
                                
                                // Due date is set like the period controls: shown, with the row's
                                // name, sequence and caption, and no list or value.
                                case AbReportControlType.DUE_DATE:
                                    reportFilterObject.due_date.applicable = true;
                                    reportFilterObject.due_date.name = item.name;
                                    reportFilterObject.due_date.sequence = item.sequence;
                                    reportFilterObject.due_date.caption = item.caption;
                                    break;
                                
                                // Pending is always shown once listed. Multi-select and
                                // combo_option come from the row.
                                case AbReportControlType.PENDING:
                                    reportFilterObject.Pending.applicable = true;
                                    reportFilterObject.Pending.caption = item.caption;
                                    reportFilterObject.Pending.name = item.name;
                                    reportFilterObject.Pending.sequence = item.sequence;
                                    reportFilterObject.Pending.multi_select = item.multi_select;
                                    // The pending control starts at the value of
                                    // AbPendingStatus.PENDING.
                                    reportFilterObject.Pending.value = AbPendingStatus.PENDING.GetHashCode().ToString();
                                    // Only the starting value is fixed in code; the choices
                                    // offered come from the row's combo_option.
                                    reportFilterObject.Pending.combo_option = item.combo_option;
                                    break;
                                
                                // The ledger group control is always shown once listed. The branch
                                // order below matters: the primary checks run first, so a report
                                // that passes both a primary and a plain check gets primary
                                // groups.
                                case AbReportControlType.GENERAL_LEDGER_GROUP:
                                    reportFilterObject.ledger_group.applicable = true;
                                    reportFilterObject.ledger_group.caption = item.caption;

                                    // The primary variants of balance sheet and trial balance, and
                                    // their group forms, use primary groups. The plain variants
                                    // and account-group outstanding use secondary groups.
                                    // Everything else uses all finance groups.
                                    if (ABConvertBusiness.IsGroupReport(report_type, AbMenuMaster.BALANCE_SHEET_PRIMARY) || ABConvertBusiness.IsGroupReport(report_type, AbMenuMaster.TRIAL_BALANCE_PRIMARY))
                                    {
                                        reportFilterObject.ledger_group.master_list_type = AbMasterListType.FINANCE_PRIMARY_GROUP;
                                    }
                                    else if (ABConvertBusiness.IsGroupReport(report_type, AbMenuMaster.BALANCE_SHEET) || ABConvertBusiness.IsGroupReport(report_type, AbMenuMaster.TRIAL_BALANCE) || report_type == AbMenuMaster.ACCOUNT_GROUP_WISE_OUTSTANDING)
                                    {
                                        // Account group-wise outstanding is matched by exact type
                                        // here, not through IsGroupReport.
                                        reportFilterObject.ledger_group.master_list_type = AbMasterListType.FINANCE_SECONDARY_GROUP;
                                    }
                                    else
                                    {
                                        reportFilterObject.ledger_group.master_list_type = AbMasterListType.FINANCE_GROUP;
                                    }
                                    // multi_select, name and sequence come from the row for every
                                    // branch above.
                                    reportFilterObject.ledger_group.multi_select = item.multi_select;
                                    reportFilterObject.ledger_group.name = item.name;
                                    reportFilterObject.ledger_group.sequence = item.sequence;
                                    break;
                                
                                // The depreciation rule is always shown once listed and uses the
                                // row's combo_option.
                                case AbReportControlType.DEPRECIATION_RULE:
                                    reportFilterObject.depreciation_rule.applicable = true;
                                    reportFilterObject.depreciation_rule.caption = item.caption;
                                    reportFilterObject.depreciation_rule.name = item.name;
                                    reportFilterObject.depreciation_rule.sequence = item.sequence;
                                    // This control is always single-select. The multi_select flag
                                    // on the filter row is ignored here.
                                    reportFilterObject.depreciation_rule.multi_select = false;
                                    reportFilterObject.depreciation_rule.combo_option = item.combo_option;
                                    break;
                                
                                // Valuation method is always shown once listed. All of its fields
                                // come from the row, with no starting value.
                                case AbReportControlType.VALUATION_METHOD:
                                    reportFilterObject.valuation_method.applicable = true;
                                    reportFilterObject.valuation_method.caption = item.caption;
                                    reportFilterObject.valuation_method.name = item.name;
                                    reportFilterObject.valuation_method.sequence = item.sequence;
                                    reportFilterObject.valuation_method.multi_select = item.multi_select;
                                    reportFilterObject.valuation_method.combo_option = item.combo_option;
                                    break;
                                
                                // Stock location copies everything from the row. It has no link to
                                // the multi-location flag that governs LOCATION.
                                case AbReportControlType.STOCK_LOCATION:
                                    reportFilterObject.stock_location.applicable = true;
                                    reportFilterObject.stock_location.caption = item.caption;
                                    reportFilterObject.stock_location.name = item.name;
                                    reportFilterObject.stock_location.sequence = item.sequence;
                                    reportFilterObject.stock_location.multi_select = item.multi_select;
                                    reportFilterObject.stock_location.combo_option = item.combo_option;
                                    break;

                                // The month control is always shown once listed.
                                case AbReportControlType.MONTH:
                                    reportFilterObject.month.applicable = true;
                                    reportFilterObject.month.caption = item.caption;
                                    reportFilterObject.month.name = item.name;
                                    reportFilterObject.month.sequence = item.sequence;
                                    reportFilterObject.month.multi_select = item.multi_select;
                                    // The default month and year come from DateTime.Now, the
                                    // server's local clock, not the client's. Near a month or year
                                    // boundary they can differ from the user's date.
                                    reportFilterObject.month.value = System.DateTime.Now.Month.ToString();
                                    reportFilterObject.month.combo_option = item.combo_option;
                                    break;

                                case AbReportControlType.YEAR:
                                    reportFilterObject.year.applicable = true;
                                    reportFilterObject.year.caption = item.caption;
                                    reportFilterObject.year.name = item.name;
                                    reportFilterObject.year.sequence = item.sequence;
                                    reportFilterObject.year.multi_select = item.multi_select;
                                    // The full year number is written, e.g. four digits, taken
                                    // from the same server clock as the month.
                                    reportFilterObject.year.value = System.DateTime.Now.Year.ToString();
                                    reportFilterObject.year.combo_option = item.combo_option;
                                    break;

                                // The voucher type control is always shown once listed. Only its
                                // starting selection depends on report type and module.
                                case AbReportControlType.VTYPE:
                                    reportFilterObject.vtype.applicable = true;
                                    reportFilterObject.vtype.caption = item.caption;
                                    reportFilterObject.vtype.name = item.name;
                                    reportFilterObject.vtype.sequence = item.sequence;
                                    reportFilterObject.vtype.multi_select = item.multi_select;

                                    if (report_type == AbMenuMaster.LEDGER_OUTSTANDING)
                                    {
                                        // Ledger Outstanding is checked before the module, so it
                                        // always gets this list of voucher types whatever module
                                        // the report maps to.
                                        reportFilterObject.vtype.value = AbMenuMaster.CREDIT_NOTE.GetHashCode() + "," + AbMenuMaster.SALES_INVOICE.GetHashCode() + "," + AbMenuMaster.SALES_BOOKING.GetHashCode() + "," + AbMenuMaster.PAYMENT.GetHashCode() + "," + AbMenuMaster.RECEIPT.GetHashCode();
                                    }
                                    else if (report_module == AbModules.PURCHASE)
                                    {
                                        // Purchase reports start with five purchase-side voucher
                                        // types selected.
                                        reportFilterObject.vtype.value = AbMenuMaster.DEBIT_NOTE.GetHashCode() + "," + AbMenuMaster.PURCHASE_ORDER.GetHashCode() + "," + AbMenuMaster.PURCHASE_BILL.GetHashCode() + "," + AbMenuMaster.PURCHASE_INVOICE.GetHashCode() + "," + AbMenuMaster.PURCHASE_CREDIT_NOTE.GetHashCode();
                                    }
                                    else if (report_module == AbModules.SALES)
                                    {
                                        // Reports whose module is neither sales nor purchase,
                                        // other than Ledger Outstanding, leave vtype.value unset.
                                        reportFilterObject.vtype.value = AbMenuMaster.CREDIT_NOTE.GetHashCode() + "," + AbMenuMaster.SALES_ORDER.GetHashCode() + "," + AbMenuMaster.SALES_BILL.GetHashCode() + "," + AbMenuMaster.SALES_INVOICE.GetHashCode() + "," + AbMenuMaster.SALES_BOOKING.GetHashCode() + "," + AbMenuMaster.PAYMENT.GetHashCode() + "," + AbMenuMaster.RECEIPT.GetHashCode();
                                    }
                                    // combo_option is copied in every branch, including reports
                                    // that get no starting value.
                                    reportFilterObject.vtype.combo_option = item.combo_option;
                                    break;

                                // The cash/bank ledger control is always shown once listed; its
                                // list depends on exact report type.
                                case AbReportControlType.CASH_BANK_LEDGER:
                                    reportFilterObject.cb_ledger.applicable = true;
                                    reportFilterObject.cb_ledger.caption = item.caption;
                                    // Daily cash/bank posting and the cashier salary report each
                                    // use their own ledger list. All other reports list cash and
                                    // bank ledgers.
                                    if (report_type == AbMenuMaster.DAILY_CASH_BANK_POSTING)
                                    {
                                        // Daily cash/bank posting uses its own posting ledger
                                        // list.
                                        reportFilterObject.cb_ledger.master_list_type = AbMasterListType.FINANCE_CASH_POSTING_LEDGER;
                                    }
                                    else if (report_type == AbMenuMaster.CASHIER_SERVICE_CHARGE_SALARY_PAYMENT)
                                    {
                                        // The cashier salary report narrows the list to cash
                                        // ledgers only.
                                        reportFilterObject.cb_ledger.master_list_type = AbMasterListType.FINANCE_CASH_LEDGER;
                                    }
                                    else
                                    {
                                        // All other reports get the combined cash and bank ledger
                                        // list, the same list CONTRA_CB_GL uses.
                                        reportFilterObject.cb_ledger.master_list_type = AbMasterListType.FINANCE_CASH_BANK_LEDGER;
                                    }
                                    reportFilterObject.cb_ledger.multi_select = item.multi_select;
                                    reportFilterObject.cb_ledger.name = item.name;
                                    reportFilterObject.cb_ledger.sequence = item.sequence;

                                    break;
                                case AbReportControlType.CURRENCY:
                                    // Currency is shown only for multi-currency companies.
                                    reportFilterObject.currency.applicable = company_setup.is_multi_currency;
                                    reportFilterObject.currency.caption = item.caption;
                                    // Hidden or shown, the currency list type is always set.
                                    reportFilterObject.currency.master_list_type = AbMasterListType.CURRENCY;
                                    reportFilterObject.currency.multi_select = item.multi_select;
                                    reportFilterObject.currency.name = item.name;
                                    reportFilterObject.currency.sequence = item.sequence;
                                    break;
                                // The contra cash/bank ledger is always shown once listed and uses
                                // the general cash and bank list for every report.
                                case AbReportControlType.CONTRA_CB_GL:
                                    reportFilterObject.contra_cb_gl.applicable = true;
                                    reportFilterObject.contra_cb_gl.caption = item.caption;
                                    reportFilterObject.contra_cb_gl.master_list_type = AbMasterListType.FINANCE_CASH_BANK_LEDGER;
                                    reportFilterObject.contra_cb_gl.multi_select = item.multi_select;
                                    reportFilterObject.contra_cb_gl.name = item.name;
                                    reportFilterObject.contra_cb_gl.sequence = item.sequence;
                                    break;

                                // TDS section is always shown once listed and uses the finance TDS
                                // section list.
                                case AbReportControlType.TDS_SECTION:
                                    reportFilterObject.tds_section.applicable = true;
                                    reportFilterObject.tds_section.caption = item.caption;
                                    reportFilterObject.tds_section.master_list_type = AbMasterListType.FINANCE_TDS_SECTION;
                                    reportFilterObject.tds_section.multi_select = item.multi_select;
                                    reportFilterObject.tds_section.name = item.name;
                                    reportFilterObject.tds_section.sequence = item.sequence;
                                    break;

                                // Item category is always shown once listed, with no inventory
                                // setting controlling it.
                                case AbReportControlType.ITEM_CATEGORY:
                                    reportFilterObject.item_category.applicable = true;
                                    reportFilterObject.item_category.caption = item.caption;
                                    reportFilterObject.item_category.master_list_type = AbMasterListType.ITEM_CATEGORY;
                                    reportFilterObject.item_category.multi_select = item.multi_select;
                                    reportFilterObject.item_category.name = item.name;
                                    reportFilterObject.item_category.sequence = item.sequence;
                                    break;

                                // Project, work order and site follow the same shape: always
                                // shown, fixed list and row caption, multi-select, name and
                                // sequence.
                                case AbReportControlType.PROJECT:
                                    reportFilterObject.project.applicable = true;
                                    reportFilterObject.project.caption = item.caption;
                                    reportFilterObject.project.master_list_type = AbMasterListType.PROJECT;
                                    reportFilterObject.project.multi_select = item.multi_select;
                                    reportFilterObject.project.name = item.name;
                                    reportFilterObject.project.sequence = item.sequence;
                                    break;

                                case AbReportControlType.WORK_ORDER:
                                    reportFilterObject.work_order.applicable = true;
                                    reportFilterObject.work_order.caption = item.caption;
                                    reportFilterObject.work_order.master_list_type = AbMasterListType.WORK_ORDERS;
                                    reportFilterObject.work_order.multi_select = item.multi_select;
                                    reportFilterObject.work_order.name = item.name;
                                    reportFilterObject.work_order.sequence = item.sequence;
                                    break;

                                case AbReportControlType.SITE:
                                    reportFilterObject.site.applicable = true;
                                    reportFilterObject.site.caption = item.caption;
                                    reportFilterObject.site.master_list_type = AbMasterListType.SITE;
                                    reportFilterObject.site.multi_select = item.multi_select;
                                    reportFilterObject.site.name = item.name;
                                    reportFilterObject.site.sequence = item.sequence;
                                    break;

                                case AbReportControlType.TXT_LIST_1:
                                    reportFilterObject.txt_list_1.applicable = true;
                                    reportFilterObject.txt_list_1.caption = item.caption;
                                    // This is the only control whose lookup list comes from the
                                    // filter row itself rather than being fixed in code.
                                    reportFilterObject.txt_list_1.master_list_type = item.master_list_type;
                                    reportFilterObject.txt_list_1.multi_select = item.multi_select;
                                    reportFilterObject.txt_list_1.name = item.name;
                                    reportFilterObject.txt_list_1.sequence = item.sequence;
                                    break;
                                
                                // Asset number is shown with the row's caption, name and sequence
                                // only. No list type, multi-select or value is set, so those keep
                                // their defaults.
                                case AbReportControlType.ASSET_NO:
                                    reportFilterObject.asset_no.applicable = true;
                                    reportFilterObject.asset_no.caption = item.caption;
                                    reportFilterObject.asset_no.name = item.name;
                                    reportFilterObject.asset_no.sequence = item.sequence;
                                    break;

                                // The HR controls (employee, department, designation) are always
                                // shown once listed, each with its own fixed list and the row
                                // caption.
                                case AbReportControlType.EMPLOYEE:
                                    reportFilterObject.employee.applicable = true;
                                    reportFilterObject.employee.caption = item.caption;
                                    reportFilterObject.employee.master_list_type = AbMasterListType.EMPLOYEE;
                                    reportFilterObject.employee.multi_select = item.multi_select;
                                    reportFilterObject.employee.name = item.name;
                                    reportFilterObject.employee.sequence = item.sequence;
                                    break;
                                
                                case AbReportControlType.DEPARTMENT:
                                    reportFilterObject.department.applicable = true;
                                    reportFilterObject.department.caption = item.caption;
                                    reportFilterObject.department.master_list_type = AbMasterListType.DEPARTMENT;
                                    reportFilterObject.department.multi_select = item.multi_select;
                                    reportFilterObject.department.name = item.name;
                                    reportFilterObject.department.sequence = item.sequence;
                                    break;

                                case AbReportControlType.DESIGNATION:
                                    reportFilterObject.designation.applicable = true;
                                    reportFilterObject.designation.caption = item.caption;
                                    reportFilterObject.designation.master_list_type = AbMasterListType.DESIGNATION;
                                    reportFilterObject.designation.multi_select = item.multi_select;
                                    reportFilterObject.designation.name = item.name;
                                    reportFilterObject.designation.sequence = item.sequence;
                                    break;




                            }
                        }
                        // The JSON covers every control on reportFilterObject, not just those seen
                        // in the loop. Controls the report did not list keep whatever defaults
                        // AbIReportFilter gives them.
                        function_return.JsonDataTable = ABConvert.ClassToJson(reportFilterObject);
                        // This return skips the final ReturnOK below, so that final line runs only
                        // when no filter rows are found.
                        return AbGeneralFunction.ReturnOK(function_return);
                    }
            }
            catch (Exception eX)
            {
                // The report type is added to the log message so a failure can be traced to the
                // report that caused it.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), eX, eX.Message + " ReportType: " + report_type, "");
                // The error text sent back includes the report type and the exception message,
                // separated by a line break.
                return new ABServiceRetObject(APIReturnCode.FAIL, "API: GetReportFilter " + report_type.ToString() + Environment.NewLine + eX.Message.ToString());
            }

            // This is reached only when ServerLocalStaticData.GetReportFilter returns null. No
            // JsonDataTable is set on that path, so the caller gets the result of ReturnOK with no
            // filter JSON.
            return AbGeneralFunction.ReturnOK(function_return);
        }
    }           

}
