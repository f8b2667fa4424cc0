/*
 * Fills imported voucher item lines from item master data, imports item mapping codes and bundle
 * items from spreadsheet rows sent as JSON, and rewrites spreadsheet JSON to match a stored column
 * format. The import methods share one pattern: they check the first row for required columns,
 * group rows by item name, resolve names to ids through GetID, write per-row failures into the
 * caller's dtFailed table, and count successes through the ref success_count. Progress is reported
 * by setting the maximum to the number of groups and stepping it once per group. The smaller
 * helpers turn cell text into ids, enum values, debit or credit sides and date-time strings.
 */
using ABGeneral;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    internal static partial class FABImportService
    {
        /// <summary>
        /// Completes one voucher item line: only fields still holding an empty id or blank text are
        /// filled, so values supplied by the import are kept. The caller owns dicItemInfo and
        /// passes the same dictionary for every line of an import, so each item master is loaded
        /// once per item id. The line's item, posting_gl, tax, unit, pack_unit and grand_pack_unit
        /// objects must already exist, because their ids are read and written directly.
        /// </summary>
        private static void UpdateItemInfo(APIExtendedData apiData, AbMenuMaster vtype, AbItemDetail item_det, Dictionary<string, AbIItemMasterExcelInfo> dicItemInfo, string detail_hsn_code, string voucher_date, int gst_type)
        {
            // item_info is replaced on every call and rebuilt from the master further down, so
            // display info already on the line does not survive.
            item_det.item_info = new AbIItemInfoInDisplay();
            ABDefaultLedger ledd = ABDefaultLedger.SalesOrRevenue;
            AbModules module_type = vtype.ToModuleType();
            AbIIDValue acc_id_value = new AbIIDValue();
            AbICompanyGeneralSetup gs = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inv = ServerStatic.GetCompanyInventorySetup(apiData);
            AbIFinanceSetup fin = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbISalesSetup ss = ServerStatic.GetCompanySalesSetup(apiData);
            AbIPurchaseSetup ps = ServerStatic.GetCompanyPurchaseSetup(apiData);

            // The first matching branch picks the default ledger. gst_type is compared with the
            // enum's GetHashCode, which for an int-based enum is its numeric value. For example, a
            // Sales-module voucher with the scheme GST type takes SaleScheme, while the same
            // voucher with another GST type falls through to the later tests.
            if (module_type == AbModules.Sales && gst_type == AbSalesGSTType.Scheme.GetHashCode())
            {
                ledd = ABDefaultLedger.SaleScheme;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.SaleScheme));
            }
            else
            if (module_type == AbModules.Purchase && gst_type == AbPurchaseGSTType.Scheme.GetHashCode())
            {
                ledd = ABDefaultLedger.PurchaseScheme;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.PurchaseScheme));
            }
            else
            if (vtype == AbMenuMaster.Credit_Note || vtype == AbMenuMaster.Debit_Note)
            {
                ledd = ABDefaultLedger.SaleScheme;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.SaleScheme));
            }
            else
            if (vtype == AbMenuMaster.DEBIT_NOTE_PURCHASE)
            {
                ledd = ABDefaultLedger.PurchaseScheme;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.PurchaseScheme));
            }
            else
            if (vtype.IsCustomerCase() || vtype == AbMenuMaster.Sales || vtype == AbMenuMaster.Sales_Return || vtype == AbMenuMaster.Scheme_Sale_Bill || vtype == AbMenuMaster.GST_Sales)
            {
                ledd = ABDefaultLedger.SalesOrRevenue;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.SalesOrRevenue));
            }
            else
            {
                ledd = ABDefaultLedger.PurchaseExpense;
                acc_id_value.SetValue(fin.GetDefaultLedger(ABDefaultLedger.PurchaseExpense));
            }

            // The starting Voucher value is always overwritten. The sales setup's choice is used
            // only for SalesOrRevenue; SaleScheme, PurchaseScheme and PurchaseExpense all take the
            // purchase setup's choice.
            AbSalePurchasePostingGLBasedOn posting_gl_based_on = AbSalePurchasePostingGLBasedOn.Voucher;
            if (ledd == ABDefaultLedger.SalesOrRevenue)
            {
                posting_gl_based_on = ss.posting_gl_based_on;
            }
            else
            {
                posting_gl_based_on = ps.posting_gl_based_on;
            }

            AbIItemMasterExcelInfo item_master_info = null;
            // On the first line of an item, the master is loaded and stored in the cache. The
            // entry is added even when Display_Item returns null, so that item is not loaded again
            // during this import.
            if (!dicItemInfo.ContainsKey(item_det.item.id))
            {
                item_master_info = new AbIItemMasterExcelInfo();
                ABServiceRetObject result = FABDataService.Display_Item(apiData, item_det.item.id, true);
                if (result != null)
                {
                    item_master_info.item_master = ABConvert.JsonToClass(typeof(AbIItemMaster), result.JsonDataTable) as AbIItemMaster;

                }

                // Tax and GL are fetched only when a line of an item is missing one of them. A
                // later line of the same item that lacks them fetches them if the cache has none.
                if (ABConvert.ToGuid(item_det.posting_gl.id) == Guid.Empty || ABConvert.ToGuid(item_det.tax.id) == Guid.Empty)
                {
                    // The lookup always passes the Registered party category, whatever the
                    // voucher's party is. It also passes voucher_date and the ledger and posting
                    // basis chosen above.
                    item_master_info.tax_gl_info = FABDataService.GetTaxCodeAndPostingLedger(apiData, vtype, item_det.item.id, voucher_date, ledd, posting_gl_based_on, AbPartyGSTCategory.Registered, acc_id_value, gst_type);
                }

                // Add would throw on a duplicate key. The ContainsKey test above keeps each item
                // id to a single entry.
                dicItemInfo.Add(item_det.item.id, item_master_info);
            }
            else
            {
                // The cached object is shared, so tax_gl_info set here is also seen by every later
                // line of the same item.
                item_master_info = dicItemInfo[item_det.item.id];
                if (item_master_info.tax_gl_info == null && (ABConvert.ToGuid(item_det.posting_gl.id) == Guid.Empty || ABConvert.ToGuid(item_det.tax.id) == Guid.Empty))
                {
                    item_master_info.tax_gl_info = FABDataService.GetTaxCodeAndPostingLedger(apiData, vtype, item_det.item.id, voucher_date, ledd, posting_gl_based_on, AbPartyGSTCategory.Registered, acc_id_value, gst_type);
                }
            }

            item_det.item_info.CopyFrom(item_master_info.item_master);
            // The master's description is copied only when the line has none and the inventory
            // setup enables printing it. Sales vouchers take the sales description, and every
            // other type takes the purchase description.
            if (string.IsNullOrWhiteSpace(item_det.print_description) && inv.print_description_on_document)
            {
                item_det.print_description = vtype.GetSalesOrPurchase() == AbSalesPurchase.Sales ? item_master_info.item_master.sales_description : item_master_info.item_master.purchase_description;             
            }

            if (string.IsNullOrWhiteSpace(item_det.einvoice_description))
                item_det.einvoice_description = item_master_info.item_master.einvoice_description;

            // The stock unit is filled whenever it is empty. The pack unit is filled only if the
            // item uses more than its stock unit, and the grand pack unit only for the
            // GrandPackUnit option. For example, a StockUnitOnly item gets just unit.id.
            if (ABConvert.ToGuid(item_det.unit.id) == Guid.Empty)
            {
                item_det.unit.id = item_master_info.item_master.stock_unit_id;
            }

            if (ABConvert.ToGuid(item_det.pack_unit.id) == Guid.Empty && item_master_info.item_master.unit_option != ABUnitOption.StockUnitOnly)
            {
                item_det.pack_unit.id = item_master_info.item_master.pack_unit_id;
            }

            if (ABConvert.ToGuid(item_det.grand_pack_unit.id) == Guid.Empty && item_master_info.item_master.unit_option == ABUnitOption.GrandPackUnit)
            {
                item_det.grand_pack_unit.id = item_master_info.item_master.grand_pack_unit_id;
            }

            // tax_gl_info was fetched above whenever this line lacked either id, or it was already
            // present in the cache. That is why it is read here only under the same empty-id test.
            if (ABConvert.ToGuid(item_det.posting_gl.id) == Guid.Empty)
            {
                item_det.posting_gl.id = item_master_info.tax_gl_info.posting_gl_id;
            }

            // The rate is copied only together with the tax code, so a line that names its own tax
            // code keeps its own tax_rate.
            if (ABConvert.ToGuid(item_det.tax.id) == Guid.Empty)
            {
                item_det.tax.id = item_master_info.tax_gl_info.tax_code_id;
                item_det.tax_rate = item_master_info.tax_gl_info.tax_rate;
            }
        }

        /// <summary>
        /// Imports item mapping codes. Valid rows are grouped by item name, and each item is
        /// resolved or created. Each mapping master is resolved and created if missing. Every code
        /// not already stored for that item and master is queued, and all queued inserts are saved
        /// in one call at the end. Errors in the whole file return Unkhown with a message; errors
        /// in single rows go to dtFailed.
        /// </summary>
        private static ABServiceRetObject Import_ItemMappingCode(APIExtendedData apiData, string json_data, DataTable dtFailed, ref int success_count)
        {
            List<AbIItemMasterMappingCodeImport> itemList = ABConvert.JsonToClass(typeof(List<AbIItemMasterMappingCodeImport>), json_data) as List<AbIItemMasterMappingCodeImport>;
            if (itemList == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "Invalid excel format");
            }
            if (itemList.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "No row to import");
            }

            // Only the first row is checked here. A null property is read as a missing column,
            // while a blank cell in an existing column passes and is caught by the per-row checks
            // below.
            if (itemList[0].name == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "name column not define");
            }
            if (itemList[0].mapping_master == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "mapping_master column not define");
            }

            if (itemList[0].mapping_code == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "mapping_code column not define");
            }

            Dictionary<string, List<AbIItemMasterMappingCodeImport>> dicGroup = new Dictionary<string, List<AbIItemMasterMappingCodeImport>>();
            // A row with a blank name, master or code is logged with its zero-based position i and
            // skipped. Grouping uses the dictionary's default case-sensitive key comparison, so
            // names differing only in case or spacing form separate groups.
            for (int i = 0; i < itemList.Count; i++)
            {
                AbIItemMasterMappingCodeImport item = itemList[i];
                if (string.IsNullOrWhiteSpace(item.name))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i, "", "Name cannot be left blank");
                    continue;
                }

                if (string.IsNullOrWhiteSpace(item.mapping_master))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i, item.name, "Mapping Master cannot be left blank");
                    continue;
                }

                if (string.IsNullOrWhiteSpace(item.mapping_code))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i, item.name, "Mapping Code cannot be left blank");
                    continue;
                }

                if (!dicGroup.ContainsKey(item.name))
                {
                    dicGroup.Add(item.name, new List<AbIItemMasterMappingCodeImport>());
                }
                dicGroup[item.name].Add(item);
            }

            // One progress step is taken per distinct item name, not per row.
            AbGeneralFunction.SetOfflineProgressMax(dicGroup.Count);

            int i_ = 0;
            string query_r = "";
            List<SetDataInfo> list_item_code = new List<SetDataInfo>();
            foreach (string key in dicGroup.Keys)
            {
                i_++;
                AbIItemMasterMappingCodeImport item = dicGroup[key][0];
                AbGeneralFunction.IncreaseOfflineProgress();
                // The name and the code of the group's first row are used to find or create the
                // item. Codes in later rows of the same name are not used.
                string item_id = GetID(apiData, AbMasterListType.Inventory_ItemMaster, key, "", true, "", null, AbMenuMaster.None, item.code);
                if (ABConvert.ToGuid(item_id) == Guid.Empty)
                {
                    // A whole group that cannot be resolved is logged once, with row index 0 and
                    // not the rows' own positions.
                    AbGeneralFunction.AddInFail(dtFailed, 0, item.name, "Not able to create item with name: " + item.name);
                    continue;
                }

                foreach (AbIItemMasterMappingCodeImport mcod in dicGroup[key])
                {
                    string map_master_id = GetID(apiData, AbMenuMaster.Mapping_Code, mcod.mapping_master);
                    DataSet ds = null;
                    // An unknown mapping master is created at once, in its own SetData call
                    // outside the batch, so it stays even if the batch save at the end fails.
                    // Because the master is new, ds stays null and the code is queued without a
                    // duplicate check.
                    if (!map_master_id.IsValidGUID())
                    {
                        map_master_id = Guid.NewGuid().ToString();
                        DataAccess.SetData(apiData, new List<SetDataInfo>() { new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMappingCodeMaster, 
                            new QueryParamML(ParamTypeML.Guid, map_master_id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.String, mcod.mapping_master, 50), new QueryParamML(ParamTypeML.Int, AbMenuMaster.Mapping_Code.GetHashCode()), new QueryParamML(ParamTypeML.Bool, false)) });
                    }
                    else
                    {
                        // For an existing master, a row already holding the same item, master and
                        // code means the code is stored, and no insert is queued.
                        ds = FABDataService.GetMisc(apiData, "Select id  from mst_item_mapping_code " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and item_id = '" + item_id + "' and map_master_id = '" + map_master_id + "' and mapping_code = '" + EscapeSqlValue(mcod.mapping_code) + "'", DatabaseType.Online, out query_r);
                    }

                    // The code is queued when no existing row was found or when the master was
                    // just created. The code parameter carries a length of 50.
                    if (ds == null || ds.IsNotValidDataSet())
                    {
                        list_item_code.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMstItemMappingCode,
                             new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                             new QueryParamML(ParamTypeML.Guid, item_id), new QueryParamML(ParamTypeML.Guid, map_master_id), new QueryParamML(ParamTypeML.String, mcod.mapping_code, 50)));
                    }
                    // Every valid row of a resolved item is counted, including rows whose code was
                    // already stored and so was not inserted.
                    success_count++;

                }
            }

            // All pending inserts are saved together, and their result is returned. With nothing
            // queued, Success is returned with an empty message.
            if (list_item_code.Count > 0)
            {
                return DataAccess.SetData(apiData, list_item_code);
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
                  
        }

        /// <summary>
        /// Builds one bundle item per distinct name. The group's first row supplies the item's own
        /// fields, and every row of the group adds one bundle component. Each item is saved
        /// separately. A failed save is written to dtFailed, and the method still returns Success,
        /// so callers must read dtFailed and success_count to learn the outcome.
        /// </summary>
        private static ABServiceRetObject Import_BundleItem(APIExtendedData apiData, string json_data, DataTable dtFailed, ref int success_count)
        {
            AbIInventorySetup inv = ServerStatic.GetCompanyInventorySetup(apiData);
            List<AbIItemMasterBundleImport> itemList = ABConvert.JsonToClass(typeof(List<AbIItemMasterBundleImport>), json_data) as List<AbIItemMasterBundleImport>;
            if (itemList == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "Invalid excel format");
            }
            if (itemList.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "No row to import");
            }

            // The 5000-row limit counts every row, including rows later rejected for a blank name.
            if (itemList.Count > 5000)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "No Allowed more than 5000 rows in one excel");
            }

            // Only the name column is required. Other missing columns just give empty or zero
            // values through the conversions below.
            if (itemList[0].name == null)
            {
                return new ABServiceRetObject(APIReturnCode.Unkhown, "name column not define");
            }

            Dictionary<string, List<AbIItemMasterBundleImport>> dicGroup = new Dictionary<string, List<AbIItemMasterBundleImport>>();
            for (int i = 0; i < itemList.Count; i++)
            {
                AbIItemMasterBundleImport item = itemList[i];
                if (string.IsNullOrWhiteSpace(item.name))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i, "", "Name cannot be left blank");
                    continue;
                }

                if (!dicGroup.ContainsKey(item.name))
                {
                    dicGroup.Add(item.name, new List<AbIItemMasterBundleImport>());
                }
                dicGroup[item.name].Add(item);
            }

            AbGeneralFunction.SetOfflineProgressMax(dicGroup.Count);

            int i_ = 0;
            foreach (string key in dicGroup.Keys)
            {
                i_++;
                AbIItemMasterBundleImport item = dicGroup[key][0];
                AbGeneralFunction.IncreaseOfflineProgress();
                AbIItemMaster item_m = new AbIItemMaster();
                item_m.SetDefaultValuesAndCleanData();
                // A fresh id is generated for every group. No existing item with the same name is
                // looked up here.
                item_m.id = Guid.NewGuid().ToString();
                item_m.is_import_mode = true;
                item_m.name = item.name;
                item_m.barcode = item.barcode;
                item_m.packet_barcode = item.packet_barcode;

                // Mapping masters named in the cell are created while parsing, before the item is
                // saved, so they remain even if this item later fails.
                item_m.mapping_codes = GetMappingCodes(apiData, item.mapping_codes);

                // The tax code is checked only when the classification resolves. For example, a
                // found classification with a blank or unknown tax code skips the group, while an
                // unknown classification skips the check.
                item_m.gst_classification_id = GetID(apiData, AbMasterListType.GST_Service_Classification, item.gst_classification, item.gst_classification_tax_code);

                if (item_m.gst_classification_id.IsValidGUID() && !GetID(apiData, AbMasterListType.GST_TaxCode, item.gst_classification_tax_code).IsValidGUID())
                {
                    // Failures here are logged with i_, the one-based group counter, not the row
                    // position used for blank names.
                    AbGeneralFunction.AddInFail(dtFailed, i_, item.name, "Taxcode cannot be blank or invalid");
                    continue;
                }
               

                // There are no ledger columns, so sales and purchase ledgers are always the
                // company's default ledgers.
                item_m.sales_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.SalesOrRevenue).id;
                item_m.purchase_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.PurchaseExpense).id;
                CreateFLNames(item_m.fl_names, item.name);
                item_m.item_group_id = GetID(apiData, AbMasterListType.Inventory_ItemGroup, item.group);
                // A code from the sheet is used only under the NameCode coding configuration;
                // otherwise it is ignored.
                if (item.code != null && inv.ItemCodingConfiguration == ABItemCodingConfiguration.NameCode)
                    item_m.code_config.code = ABConvert.ToString(item.code);
                item_m.inactive = false;

                item_m.sub_item_applicable = false;
                item_m.bundles = new List<ABBundle>();
                // Indexes 0 to 4 are written directly, so udf_list must already hold at least five
                // slots after SetDefaultValuesAndCleanData.
                item_m.udf_list[0] = ABConvert.ToString(item.udf1);
                item_m.udf_list[1] = ABConvert.ToString(item.udf2);
                item_m.udf_list[2] = ABConvert.ToString(item.udf3);
                item_m.udf_list[3] = ABConvert.ToString(item.udf4);
                item_m.udf_list[4] = ABConvert.ToString(item.udf5);
                item_m.item_category_id = GetID(apiData, AbMasterListType.Inventory_Category, item.item_category);
                item_m.brand_id = GetID(apiData, AbMasterListType.Inventory_Brand, item.brand);
                item_m.item_image = null;
              
                // The mode is stored as the enum's numeric value, taken through GetHashCode.
                item_m.item_mode =  AbItemMode.Bundle.GetHashCode();
                item_m.stock_unit_id = GetID(apiData, AbMasterListType.Inventory_Unit, item.stock_unit);
                item_m.stock_vs_pack = 1;
                item_m.sales_misc_1 = ABConvert.ToDouble(item.sales_misc_1);
                item_m.sales_misc_2 = ABConvert.ToDouble(item.sales_misc_2);
                item_m.sales_misc_3 = ABConvert.ToDouble(item.sales_misc_3);
                item_m.sales_rate = ABConvert.ToDouble(item.sales_rate);
                item_m.mrp = ABConvert.ToDouble(item.mrp);
                item_m.min_rate = ABConvert.ToDouble(item.min_rate);
                item_m.purchase_misc_1 = ABConvert.ToDouble(item.purchase_misc_1);
                item_m.purchase_misc_2 = ABConvert.ToDouble(item.purchase_misc_2);
                item_m.purchase_misc_3 = ABConvert.ToDouble(item.purchase_misc_3);
                item_m.purchase_rate = ABConvert.ToDouble(item.purchase_rate);
                // The component list is built afresh. A component whose item name is not found
                // gets the empty string that GetID returns as its item_id.
                item_m.bundles = new List<ABBundle>();
                foreach (AbIItemMasterBundleImport b in dicGroup[key])
                {
                    ABBundle b1 = new ABBundle();
                    b1.item_id = GetID(apiData, AbMasterListType.Inventory_ItemMaster, b.bundle_item);
                    b1.qty = ABConvert.ToDouble(b.bundle_qty);
                    b1.cost_percentage = ABConvert.ToDouble(b.bundle_cost_per);
                    item_m.bundles.Add(b1);
                }

                // The bundle is saved under the Item_Bundle menu type. A null result is logged
                // with a generic message, and any other failure is logged with the returned
                // message.
                ABServiceRetObject result = FABDataService.SaveUpdate_Item(apiData, AbMenuMaster.Item_Bundle, true, item_m);
                if (result == null || result.ReturnCode != APIReturnCode.Success)
                {
                    AbGeneralFunction.AddInFail(dtFailed, i_, item.name, result == null ? "Not able to save item" : result.Message);
                }
                else
                {
                    success_count++;
                }
            }
            return new ABServiceRetObject(APIReturnCode.Success,"");
                   
        }
        /// <summary>
        /// Rewrites spreadsheet JSON to follow a stored format. Columns are renamed by their letter
        /// position, columns expected for vtype are added if missing, and configured default values
        /// are written into every row. Rows of the format named EMBSales get an extra transform.
        /// The input is returned unchanged when it does not parse to a table or the format has no
        /// rows.
        /// </summary>
        private static string UpdateJsonAsPerFormat(APIExtendedData apiData, string format_id, string json_data, AbMenuMaster vtype)
        {
            DataTable data = ABConvert.JsonToDataTable(json_data);
            if (data == null)
            {
                return json_data;
            }
            string query_r = "";
            DataSet dscol = FABDataService.GetMisc(apiData, "select name, ab_col_name, excel_col_name, default_value " +
                          " from mst_excel_format " +
                          " where master_id = '" + EscapeSqlValue(format_id) + "'", DatabaseType.Online, out query_r);

            if (dscol.IsNotValidDataSet())
            {
                return json_data;
            }
            foreach (DataRow dr in dscol.Tables[0].Rows)
            {
                string excel_col = ABConvert.ToString(dr["excel_col_name"]);

                if (!string.IsNullOrWhiteSpace(excel_col))
                {
                    // Columns are treated as one-based positions. If the number is 3, the column
                    // at index 2 is renamed, and positions beyond the table's column count are
                    // skipped. DataTable rejects duplicate column names, so two format rows naming
                    // the same ab_col_name raise an exception.
                    int col_no = ABConvert.GetExcelColumnNumber(excel_col);
                    if (col_no > 0)
                    {
                        if (data.Columns.Count >= col_no)
                        {
                            data.Columns[col_no - 1].ColumnName = ABConvert.ToString(dr["ab_col_name"]);
                        }
                    }
                }
            }

            // Missing expected columns are added empty, so later steps can assign their cells
            // without checking that they exist.
            List<ABExcelColumnMapping> CalveRiaCols = GetCalveRiaColumn(vtype);
            if (CalveRiaCols != null)
            {
                foreach (ABExcelColumnMapping col in CalveRiaCols)
                {
                    if (!data.Columns.Contains(col.ab_col_name))
                    {
                        data.Columns.Add(col.ab_col_name);
                    }
                }
            }

            // Defaults are applied after renaming and adding, so a default can target a column
            // created just above. The default overwrites every row's value, not only blank cells.
            foreach (DataRow dr in dscol.Tables[0].Rows)
            {
                string colValue = ABConvert.ToString(dr["default_value"]);
                if (!string.IsNullOrWhiteSpace(colValue))
                {
                    string colName = ABConvert.ToString(dr["ab_col_name"]);
                    if (data.Columns.Contains(colName))
                    {
                        foreach (DataRow drd in data.Rows)
                        {
                            drd[colName] = colValue;
                        }
                    }
                }
            }

            // The format name is read from the first format row only.
            if (ABConvert.ToString(dscol.Tables[0].Rows[0]["name"]) == "EMBSales")
            {
                UpdateDataForEMBSales(apiData, data);
            }
            json_data = ABConvert.DataTableToJSon(data);
            return json_data;
        }

        /// <summary>
        /// Reworks each row of the EMBSales layout in place. It sets the branch, a normalised date,
        /// the unit, cash or credit type, the taxable amount, tax rate and name, and a per-voucher
        /// bill total. The columns ref_vno, vdate, party, detail_amount, detail_tax_amount, vno and
        /// bill_amount must exist, because the DataRow indexer throws for an unknown column.
        /// </summary>
        private static void UpdateDataForEMBSales(APIExtendedData apiData, DataTable dt)
        {
            string query_r = "";
            DataSet branch_ds = FABDataService.GetMisc(apiData, "select name, code from mst_location where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out query_r);
            // Only tax codes at rate 0 or 18 are loaded, matching the only two rates this method
            // assigns below.
            DataSet tax_ds = FABDataService.GetMisc(apiData, "select name, rate from mst_tax_code where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and rate in (0, 18) ", DatabaseType.Online, out query_r);
            if (!dt.Columns.Contains("branch"))
            {
                dt.Columns.Add("branch");
            }

            Dictionary<string, double> Dvdic = new Dictionary<string, double>();
            foreach (DataRow dr in dt.Rows)
            {
                // The text of ref_vno before its first slash is passed through RightString with
                // its length minus eight. The result is matched against location codes, with
                // quotes doubled for the Select filter. When no code matches, that text itself is
                // stored as the branch.
                string reV = ABConvert.ToString(dr["ref_vno"]).Split(new char[] { '/' })[0];
                reV = ABConvert.RightString(reV, reV.Length - 8);
                DataRow[] bdr = branch_ds.Tables[0].Select("code = '" + reV.Replace("'", "''") + "'");
                if (bdr != null && bdr.Length > 0)
                {
                    dr["branch"] = bdr[0]["name"];
                }
                else
                {
                    dr["branch"] = reV;
                }
                // vdate is read as a day-month-year string and written back in the standard
                // date-time string form.
                dr["vdate"] = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFrom_DDMMYYYY(ABConvert.ToString(dr["vdate"])));
                dr["detail_unit"] = "NOS";

                // A party whose name begins with "cash", in any case, makes a Cash invoice posted
                // to the company's default cash ledger. Every other party makes a Credit invoice.
                if (ABConvert.ToString(dr["party"]).ToUpper().StartsWith("Cash".ToUpper()))
                {
                    dr["cctype"] = AbInvoiceType.Cash.ToString();
                    dr["cash_bank_gl"] = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.Cash).name;
                }
                else
                {
                    dr["cctype"] = AbInvoiceType.Credit.ToString();
                }

                // Amounts are tax-inclusive. For example, detail_amount 118 with detail_tax_amount
                // 18 gives taxable 100 and rate 18. Any nonzero tax amount gives rate 18, and zero
                // tax gives rate 0.
                dr["detail_taxable"] = ABConvert.ToDouble(dr["detail_amount"]) - ABConvert.ToDouble(dr["detail_tax_amount"]);
                if (ABConvert.ToDouble(dr["detail_tax_amount"]) == 0)
                {
                    dr["detail_tax_rate"] = 0;
                }
                else
                {
                    dr["detail_tax_rate"] = 18;
                }
                dr["tax_style"] = "Inclusive";

                bdr = tax_ds.Tables[0].Select("rate = " + ABConvert.ToDouble(dr["detail_tax_rate"]));
                if (bdr != null && bdr.Length > 0)
                {
                    dr["detail_tax"] = bdr[0]["name"];
                }
                // The first row met for a voucher number sums bill_amount over all rows of that
                // number. None of those rows has been rewritten yet at that point. For example,
                // two rows of one vno holding 50 and 70 both end up with 120.
                if (!Dvdic.ContainsKey(ABConvert.ToString(dr["vno"])))
                {
                    DataRow[] rows = dt.Select("vno = '" + ABConvert.ToString(dr["vno"]).Replace("'", "''") + "'");
                    double vamt = 0;
                    foreach (DataRow newrow in rows)
                    {
                        vamt += ABConvert.ToDouble(newrow["bill_amount"]);
                    }
                    Dvdic.Add(ABConvert.ToString(dr["vno"]), vamt);
                }
                dr["bill_amount"] = Dvdic[ABConvert.ToString(dr["vno"])];
            }
        }

        /// <summary>
        /// Parses a comma-separated list of name|code pairs, trimming both parts. An entry without
        /// a pipe is skipped, and text after a second pipe is ignored. For example, "A|1, B|2"
        /// gives two entries. A master name not found is created at once with a new id.
        /// </summary>
        private static List<ABMappingCode> GetMappingCodes(APIExtendedData apiData, string mapping_codes)
        {
            if (string.IsNullOrWhiteSpace(mapping_codes))
            {
                return new List<ABMappingCode>();
            }
            List<ABMappingCode> list = new List<ABMappingCode>();
            foreach (string s1 in mapping_codes.Split(new char[] { ',' }))
            {
                if (!s1.Contains("|"))
                    continue;
                string[] s = s1.Split(new char[] { '|' });
                ABMappingCode item = new ABMappingCode();
                item.name = s[0].Trim();
                item.code = s[1].Trim();
                 item.master_id = GetID(apiData, AbMenuMaster.Mapping_Code, item.name);
                if (!item.master_id.IsValidGUID())
                {
                    item.master_id = Guid.NewGuid().ToString();
                    DataAccess.SetData(apiData, new List<SetDataInfo>() { new SetDataInfo( DatabaseType.Online, DataAccess.SetQuerySubType.SaveMappingCodeMaster, new QueryParamML(ParamTypeML.Guid, item.master_id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.String, item.name, 50), new QueryParamML(ParamTypeML.Int, AbMenuMaster.Mapping_Code.GetHashCode()), new QueryParamML(ParamTypeML.Bool, false)) });

                }

                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Blank text, text starting with D in any case, or text starting with "0" gives Debit, and
        /// everything else gives Credit. For example, "Cr" and "1" give Credit, while "dr" and "0"
        /// give Debit.
        /// </summary>
        private static AbDebitCredit GetDebitCredit(string debit_credit)
        {
            if (string.IsNullOrWhiteSpace(debit_credit))
            {
                return AbDebitCredit.Debit;
            }
            if (debit_credit.ToUpper().Trim().StartsWith("D"))
            {
                return AbDebitCredit.Debit;
            }
            if (debit_credit.Trim().StartsWith("0"))
            {
                return AbDebitCredit.Debit;
            }
            return AbDebitCredit.Credit;
        }

        /// <summary>
        /// Joins the date part of date with the time of day of time. When time does not parse and
        /// is at least 19 characters long, its last eight characters are split on colons as hours,
        /// minutes and seconds. For example, text ending in 14:05:30 gives 14, 5 and 30.
        /// </summary>
        internal static string GetTime(string date, string time)
        {
            DateTime dt = ABConvert.ToDateTimeFromString(date);
            DateTime tm = ABConvert.ToDateTimeFromString(time);
            if (tm == ABConvert.DBMinimumDate && time.Length >= 19)
            {
                try
                {
                    string[] arr = ABConvert.RightString(time, 8).Split(":".ToCharArray());
                    if (arr != null && arr.Length > 2)
                    {
                        // An out-of-range part makes the DateTime constructor throw. The exception
                        // is caught and tm keeps its earlier value.
                        tm = new DateTime(dt.Year, dt.Month, dt.Day, ABConvert.ToInt(arr[0]), ABConvert.ToInt(arr[1]), ABConvert.ToInt(arr[2]));
                    }
                }
                catch (Exception)
                {
                }
            }
            return ABConvert.ToDateTimeString(new DateTime(dt.Year, dt.Month, dt.Day, tm.Hour, tm.Minute, tm.Second));
        }

        /// <summary>
        /// Turns cell text into an enum's integer value. Blank text gives 0, and "0" or "1" are
        /// taken as numbers. Other text goes to Enum.Parse, which is case-sensitive and also
        /// accepts numeric text, so "2" gives 2. A parse failure also gives 0, so 0 cannot tell
        /// blank text from bad text.
        /// </summary>
        internal static int GetComboValue(string value, Type enumType)
        {
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(value)))
            {
                return 0;
            }
            if (value == "0" || value == "1")
            {
                return ABConvert.ToInt32(value);
            }
            try
            {
                return ABConvert.ToInt32(Enum.Parse(enumType, value));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Finds a record's id by name or code in the table for the master type. It returns an
        /// empty string when the type has no table, when the query reports text in query_r, or when
        /// nothing matches. When several rows match, the id of the first row is returned.
        /// </summary>
        internal static string GetID(APIExtendedData apiData, AbMenuMaster MasterType, string name)
        {
            ABServiceRetObject apiReturn = new ABServiceRetObject(APIReturnCode.DBError, "Error");

            string table_name = FABUtilityService.GetTableName(MasterType, false);
            if (string.IsNullOrWhiteSpace(table_name))
            {
                return string.Empty;
            }
            string query_r = string.Empty;
            string safe_name = EscapeSqlValue(name);
            string where_condition = " And (name = '" + safe_name + "' or code = '" + safe_name + "') ";
            // Adjustment reasons match the name or the integer value of the text against rate; for
            // example, "5" also matches rate 5. Currencies match code_no the same way, and mapping
            // codes match on name only.
            if (MasterType == AbMenuMaster.ADJUSTMENT_REASON)
                where_condition = " And (name = '" + safe_name + "' or rate = " + ABConvert.ToInt32(name) + ") ";

            else if (MasterType == AbMenuMaster.Currency)
                where_condition = " And (name = '" + safe_name + "' or code_no = " + ABConvert.ToInt32(name) + ") ";

            else if (MasterType == AbMenuMaster.Mapping_Code)
                where_condition = " And name = '" + safe_name + "' ";


            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online,  DataAccess.GetQuerySubType.GetIDFromName,out query_r,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.ReplaceInQuery, where_condition));
            // Text returned in query_r is treated as a failed lookup, and the result is discarded.
            if (!string.IsNullOrWhiteSpace(query_r))
            {
                return string.Empty;
            }
            if (ds.IsEmptyDataSet())
            {
                return string.Empty;
            }
            return ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a quoted SQL literal;
        /// for example, it's becomes it''s. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
