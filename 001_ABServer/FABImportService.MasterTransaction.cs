/*
 * Turns spreadsheet rows, sent as a JSON array, into saved masters, opening balances and vouchers.
 * Import_MasterTransaction validates the call, raises ServerStatic.is_import for the run, clears
 * dicDefaultMaster, settles the date format and date range, and hands the rows to one import
 * chosen by the master type, its name or the format. Each import deserializes its rows, resolves
 * the names in them to ids through GetID, builds the objects, and saves them through
 * FABDataService. Every failure goes into one shared dtFailed table, numbered from 1, and
 * successes are added through the ref success_count. Some imports also return a result that
 * decides the overall outcome. Others only fill the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The import entry (Import_MasterTransaction): rows given as JSON go to the import of their
    /// kind.
    /// </summary>
    internal static partial class FABImportService
    {
        /// <summary>
        /// Gives the fallback when the value is blank or converts to either DBMinimumDate or
        /// DateTime.MinValue, so a missing bound never narrows the range.
        /// </summary>
        private static DateTime ImportDate(string value, DateTime fallback)
        {
            DateTime dt = ABConvert.ToDateTime(value);
            // For example, from_date "" gives DateTime.MinValue and to_date "" gives
            // DateTime.MaxValue, so the range then admits every date.
            return string.IsNullOrWhiteSpace(value) || dt == ABConvert.DBMinimumDate || dt == DateTime.MinValue ? fallback : dt;
        }

        /// <summary>An address of import rows: its state and city named are found among the masters, as the shop imports find them.</summary>
        private static ABAddressInfo ImportAddress(APIExtendedData apiData, string address, string country, string state, string city, string pin, string phone, string email, string longitude = "", string latitude = "")
        {
            // The texts are kept as given next to the ids found for them, so the state and city
            // names stay on the address even when no master matches.
            ABAddressInfo a = new ABAddressInfo();
            a.address = address;
            a.country = country;
            a.state_name = state;
            a.city_name = city;
            // The state is looked up with the row's country text as parent_id and is never
            // created, so a state that isn't found leaves an empty id.
            a.state = string.IsNullOrWhiteSpace(state) ? "" : GetID(apiData, AbMasterListType.STATE, state, country);
            // Unlike the state, a missing city is created as a single-line master through GetID's
            // with_create, under the state id just found. When no state was found, that parent is
            // empty and the search covers the whole city list.
            a.city = string.IsNullOrWhiteSpace(city) ? "" : GetID(apiData, AbMasterListType.CITY, city, a.state, true);
            a.pin = pin;
            a.phone = phone;
            a.email = email;
            a.longitude = longitude;
            a.latitude = latitude;
            return a;
        }

        /// <summary>
        /// Parties from import rows: each row is saved as a customer or vendor master (a party of the
        /// same name is updated).
        /// </summary>
        private static void Import_PartyMaster(APIExtendedData apiData, AbMenuMaster master_type, string json_data, string date_format, DataTable dtFailed, ref int success_count)
        {
            // The as-cast gives null when the JSON does not deserialize into this list; the whole
            // sheet is then reported once, as row 0.
            List<AbIPartyMasterImport> rows = ABConvert.JsonToClass(typeof(List<AbIPartyMasterImport>), json_data) as List<AbIPartyMasterImport>;
            if (rows == null)
            {
                // Row 0 marks a failure of the sheet as a whole, because data rows are reported
                // from 1 (i + 1).
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            // The side picked here is also the list searched for an existing party and for the
            // parent party, so a vendor sheet never matches customers.
            AbMasterListType list = ABConvertBusiness.IsSupplierCase(master_type) ? AbMasterListType.Vendor : AbMasterListType.SalesParty;
            for (int i = 0; i < rows.Count; i++)
            {
                AbIPartyMasterImport row = rows[i];
                // A blank name is reported under its 1-based row number, and the row is skipped
                // without any lookup or save.
                if (string.IsNullOrWhiteSpace(row.name))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, "", "Name cannot be left blank");
                    continue;
                }
                // Looks for an existing party with the row's name or code, and never creates one.
                // FindID matches the name column against the name, or the code column against the
                // code when a code is given. So a row whose code is already another party's code
                // updates that other party.
                string existing = GetID(apiData, list, row.name, "", false, "", null, master_type, ABConvert.ToString(row.code));
                AbIPartyMaster party = new AbIPartyMaster();
                // An existing party keeps its id and is updated. Otherwise a fresh id is made, and
                // the save below is told it is new through !IsValidGUID(existing).
                party.id = AbValidateData.IsValidGUID(existing) ? existing : Guid.NewGuid().ToString();
                party.master_type = master_type;
                party.name = row.name;
                // A blank print name falls back to the party name.
                party.print_name = string.IsNullOrWhiteSpace(row.print_name) ? row.name : row.print_name;
                party.code_config = new ABMasterCodeConfig();
                party.code_config.code = ABConvert.ToString(row.code);
                party.contact_person = row.contact_person;
                party.id_name = row.id_name;
                party.dl_no = row.dl_no;
                party.gst = row.gst;
                // The date is read in the sheet's date format and then stored as a date string.
                party.gst_effective_from = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(row.GSTEffectiveFrom, date_format)); // in the sheet's date format, as the other imports read dates
                party.cin = row.cin;
                party.pan = row.pan;
                // The masters the row names, found by name among those of the party's side (none named, none).
                Func<AbMasterListType, string, string> id = (l, n) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, l, n);
                bool vendor = list == AbMasterListType.Vendor;
                party.under_ledger_id = id(AbMasterListType.Ledger, row.under_ledger);
                party.under_party_id = id(list, row.under_party);
                // The party is a sub-party only when the parent named in the row was actually
                // found.
                party.is_subparty = AbValidateData.IsValidGUID(party.under_party_id);
                party.territory_id = id(AbMasterListType.Territory, row.territory);
                party.party_category_id = id(vendor ? AbMasterListType.PurchasePartyCategory : AbMasterListType.SalesPartyCategory, row.party_category);
                party.price_category_id = id(vendor ? AbMasterListType.PriceCategoryPurchase : AbMasterListType.PriceCategorySales, row.price_category);
                party.tds_section_id = id(AbMasterListType.TDSSection, row.tds_section);
                // TDS is marked applicable exactly when a TDS section was resolved, whatever other
                // column the sheet has.
                party.tds_applicable = AbValidateData.IsValidGUID(party.tds_section_id);
                party.payment_term_id = id(AbMasterListType.PaymentTerm, row.payment_term);
                party.sales_executive_id = id(AbMasterListType.Salesman, row.sales_executive);
                party.agent_id = id(AbMasterListType.Agent, row.agent);
                party.transporter_id = id(AbMasterListType.Transporter, row.transporter);
                party.root_map_id = id(AbMasterListType.RootMap, row.root_map);
                party.firm_type = GetComboValue(row.firm_type, typeof(Integration.AbFirmType));
                party.gst_category = (AbPartyGSTCategory)GetComboValue(row.gst_category, typeof(AbPartyGSTCategory));
                party.barcode_rate = (AbBatchRateCategory)GetComboValue(row.barcode_rate, typeof(AbBatchRateCategory));
                party.credit_limit = ABConvert.ToDouble(row.credit_limit);
                party.bank_name = row.bank_name;
                party.bank_branch = row.bank_branch;
                party.bank_account_no = row.bank_account_no;
                party.bank_rtgs_no = row.bank_rtgs_no;
                party.website = row.website;
                party.facebook = row.facebook;
                party.skype = row.skype;
                party.twitter = row.twitter;
                party.linkedin = row.linkedin;
                // Always five entries, in the order udf1 to udf5, so each position stays tied to
                // its column.
                party.udf_list = new List<string> { row.udf1, row.udf2, row.udf3, row.udf4, row.udf5 }.Select(u => ABConvert.ToString(u)).ToList();
                party.allow_mobile_access = ABConvert.ToBoolean(row.allow_mobile_access);
                party.mobile_access_password = row.mobile_access_password;
                party.customer_on_watch = ABConvert.ToBoolean(row.customer_on_watch);
                party.is_common = ABConvert.ToBoolean(row.is_common);
                party.billing_address = ImportAddress(apiData, row.billing_address, row.billing_country, row.billing_state, row.billing_city, row.billing_pin, row.billing_phone, row.billing_email, row.billing_longitude, row.billing_latitude);
                // A blank shipping address counts as "same as billing" even when the flag column
                // says no.
                party.shipping_address_same = ABConvert.ToBoolean(row.shipping_address_same) || string.IsNullOrWhiteSpace(row.shipping_address);
                // When the addresses are the same, the shipping address is the same ABAddressInfo
                // instance as the billing address, not a copy.
                party.shipping_address = party.shipping_address_same ? party.billing_address
                    : ImportAddress(apiData, row.shipping_address, row.shipping_country, row.shipping_state, row.shipping_city, row.shipping_pin, row.shipping_phone, row.shipping_email, row.shipping_longitude, row.shipping_latitude);
                party.is_import_mode = true;
                // The third argument tells the save whether the party is new, which was decided by
                // whether a party was found above.
                ABServiceRetObject ret = FABDataService.SaveUpdate_Party(apiData, master_type, !AbValidateData.IsValidGUID(existing), party);
                // Failures are reported with the save's own message, under the row number and
                // party name.
                if (ret.ReturnCode == APIReturnCode.Success) success_count++;
                else AbGeneralFunction.AddInFail(dtFailed, i + 1, row.name, ret.Message);
            }
        }

        /// <summary>
        /// Items from import rows (the Item format's columns, AbIItemMasterImport): each row is saved
        /// as a new item, its group, category, brand, units, classification, ledgers and attributes
        /// found among the masters by name or code (what a row leaves empty the item's group gives,
        /// as SaveUpdate_Item takes it), its code kept under manual item coding as the item master
        /// import from LANRERIA keeps one.
        /// </summary>
        private static void Import_ItemMaster(APIExtendedData apiData, AbMenuMaster master_type, string json_data, DataTable dtFailed, ref int success_count)
        {
            List<AbIItemMasterImport> rows = ABConvert.JsonToClass(typeof(List<AbIItemMasterImport>), json_data) as List<AbIItemMasterImport>;
            if (rows == null)
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            // Read once for the whole sheet. Its item coding setting decides whether the code
            // column is used for any row.
            AbIInventorySetup inv = ServerStatic.GetCompanyInventorySetup(apiData);
            // Indexed 0 to 4 to match attribute_1 to attribute_5 in the Select below.
            AbMasterListType[] attributes = { AbMasterListType.ItemMasterAttribute1_MasterItem, AbMasterListType.ItemMasterAttribute2_MasterItem, AbMasterListType.ItemMasterAttribute3_MasterItem,
                AbMasterListType.ItemMasterAttribute4_MasterItem, AbMasterListType.ItemMasterAttribute5_MasterItem };
            for (int i = 0; i < rows.Count; i++)
            {
                AbIItemMasterImport row = rows[i];
                if (string.IsNullOrWhiteSpace(row.name))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, "", "Name cannot be left blank");
                    continue;
                }
                AbIItemMaster item = new AbIItemMaster();
                // Defaults are set before the row's values are filled in, so any column the row
                // fills overrides them.
                item.SetDefaultValuesAndCleanData();
                // Every row gets a fresh id and is saved as new (true at the save below). No
                // existing item is looked up, so importing the same name twice is left to the save
                // to handle.
                item.id = Guid.NewGuid().ToString();
                item.is_import_mode = true;
                item.name = row.name.Trim();
                CreateFLNames(item.fl_names, item.name);
                // Under any coding other than MANUAL, the sheet's code column is ignored.
                if (inv.ItemCodingConfiguration == ABItemCodingConfiguration.MANUAL)
                    item.code_config.code = ABConvert.ToString(row.code);
                // Unlike the guarded lookups further down, the group, category, brand and stock
                // unit call GetID even with a blank cell. GetID then returns the company's default
                // master of that kind, unless the kind is one it leaves empty.
                item.item_group_id = GetID(apiData, AbMasterListType.Inventory_ItemGroup, row.group);
                item.item_category_id = GetID(apiData, AbMasterListType.Inventory_Category, row.item_category);
                item.brand_id = GetID(apiData, AbMasterListType.Inventory_Brand, row.brand);
                item.mapping_codes = GetMappingCodes(apiData, row.mapping_codes);
                item.type = GetComboValue(row.type, typeof(AbItemType));
                item.item_mode = GetComboValue(row.item_mode, typeof(AbItemMode));
                item.garment_item_type = (ABBusinessItemType)GetComboValue(row.garment_item_type, typeof(ABBusinessItemType));
                item.procurement = (ABItemProcurementType)GetComboValue(row.procurement, typeof(ABItemProcurementType));
                item.stock_unit_id = GetID(apiData, AbMasterListType.Inventory_Unit, row.stock_unit);
                // The pack and grand pack units stay blank when the cell is blank, instead of
                // taking a default.
                item.pack_unit_id = string.IsNullOrWhiteSpace(row.pack_unit) ? "" : GetID(apiData, AbMasterListType.Inventory_Unit, row.pack_unit);
                item.grand_pack_unit_id = string.IsNullOrWhiteSpace(row.gpack_unit) ? "" : GetID(apiData, AbMasterListType.Inventory_Unit, row.gpack_unit);
                item.stock_vs_pack = ABConvert.ToDouble(row.stock_vs_pack);
                item.pack_vs_gpack = ABConvert.ToDouble(row.pack_vs_gpack);
                item.rate_per = ABConvert.ToDouble(row.rate_per);
                item.gst_classification_id = string.IsNullOrWhiteSpace(row.gst_classification) ? "" : GetID(apiData, AbMasterListType.GST_Service_Classification, row.gst_classification);
                item.vat_tax_id = string.IsNullOrWhiteSpace(row.vat_tax_id) ? "" : GetID(apiData, AbMasterListType.GST_TaxCode, row.vat_tax_id);
                item.sales_gl_id = string.IsNullOrWhiteSpace(row.sales_gl) ? "" : GetID(apiData, AbMasterListType.Ledger, row.sales_gl);
                item.purchase_gl_id = string.IsNullOrWhiteSpace(row.purchase_gl) ? "" : GetID(apiData, AbMasterListType.Ledger, row.purchase_gl);
                item.inventory_gl_id = string.IsNullOrWhiteSpace(row.inventory_gl) ? "" : GetID(apiData, AbMasterListType.Ledger, row.inventory_gl);
                item.depreciation_gl_id = string.IsNullOrWhiteSpace(row.depreciation_gl) ? "" : GetID(apiData, AbMasterListType.Ledger, row.depreciation_gl);
                item.salesman_id = string.IsNullOrWhiteSpace(row.salesman) ? "" : GetID(apiData, AbMasterListType.Salesman, row.salesman);
                string[] names = { row.attribute_1, row.attribute_2, row.attribute_3, row.attribute_4, row.attribute_5 };
                // The element index a picks the attribute list for each column. with_create is
                // set, so an attribute name that isn't found is made as a single-line master and
                // its new id is used.
                string[] ids = names.Select((n, a) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, attributes[a], n, "", true)).ToArray();
                item.attribute1_id = ids[0];
                item.attribute2_id = ids[1];
                item.attribute3_id = ids[2];
                item.attribute4_id = ids[3];
                item.attribute5_id = ids[4];
                item.sales_description = row.sales_description;
                item.purchase_description = row.purchase_description;
                item.salt = row.salt;
                item.rack_box = row.rack_box;
                item.barcode = row.barcode;
                item.packet_barcode = row.packet_barcode;
                item.weigh_scale_barcode = row.weigh_scale_barcode;
                item.sales_rate = ABConvert.ToDouble(row.sales_rate);
                item.purchase_rate = ABConvert.ToDouble(row.purchase_rate);
                item.mrp = ABConvert.ToDouble(row.mrp);
                item.wholesale_rate = ABConvert.ToDouble(row.wholesale_rate);
                item.dealer_rate = ABConvert.ToDouble(row.dealer_rate);
                item.min_rate = ABConvert.ToDouble(row.min_rate);
                item.markup_percentage = ABConvert.ToDouble(row.markup_percentage);
                item.minimum_level = ABConvert.ToDouble(row.minimum_level);
                item.sales_misc_1 = ABConvert.ToDouble(row.sales_misc_1);
                item.sales_misc_2 = ABConvert.ToDouble(row.sales_misc_2);
                item.sales_misc_3 = ABConvert.ToDouble(row.sales_misc_3);
                item.purchase_misc_1 = ABConvert.ToDouble(row.purchase_misc_1);
                item.purchase_misc_2 = ABConvert.ToDouble(row.purchase_misc_2);
                item.purchase_misc_3 = ABConvert.ToDouble(row.purchase_misc_3);
                item.ask_udf_in_document = ABConvert.ToBoolean(row.ask_udf_in_document);
                item.sub_item_applicable = ABConvert.ToBoolean(row.SubItemApplicable);
                item.print_barcode = ABConvert.ToBoolean(row.print_barcode);
                item.gst_input_not_applicable = ABConvert.ToBoolean(row.gst_input_not_applicable);
                item.batch_wise_inventory = ABConvert.ToBoolean(row.batch_wise_inventory);
                item.batch_wise_rate = ABConvert.ToBoolean(row.batch_wise_rate);
                item.serial_tracking = ABConvert.ToBoolean(row.serial_tracking);
                item.input_dimension = ABConvert.ToBoolean(row.input_dimension);
                // Always five entries, in column order.
                item.udf_list = new List<string> { ABConvert.ToString(row.udf1), ABConvert.ToString(row.udf2), ABConvert.ToString(row.udf3), ABConvert.ToString(row.udf4), ABConvert.ToString(row.udf5) };
                ABServiceRetObject ret = FABDataService.SaveUpdate_Item(apiData, master_type, true, item);
                // A null result and a refused save are both reported under the row, the null one
                // with a fixed message.
                if (ret != null && ret.ReturnCode == APIReturnCode.Success) success_count++;
                else AbGeneralFunction.AddInFail(dtFailed, i + 1, row.name, ret == null ? "Not able to save item" : ret.Message);
            }
        }

        /// <summary>
        /// Job-work rates from import rows (Process, FinishItem, Rate; the layout the service
        /// job-work receipts import with): the process and the finished item are found among the
        /// items by name or code and the rates of the voucher type are replaced by the rows
        /// (SaveJobworkRate). A row whose items are not found is reported and left out.
        /// </summary>
        private static ABServiceRetObject Import_JobworkRate(APIExtendedData apiData, AbMenuMaster master_type, string json_data, DataTable dtFailed, ref int success_count)
        {
            // Rows carry only Process, FinishItem and Rate.
            List<AbIJobworkRateImport> rows = ABConvert.JsonToClass(typeof(List<AbIJobworkRateImport>), json_data) as List<AbIJobworkRateImport>;
            if (rows == null)
            {
                // Unlike the party and item imports, a bad sheet is returned as an
                // InValidJsonFormat result, which Import_MasterTransaction returns unchanged.
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");
            }
            AbIJobworkRateInfo info = new AbIJobworkRateInfo();
            // vtype gets the enum's hash code, which for an int-based enum is its numeric value.
            info.vtype = master_type.GetHashCode();
            for (int i = 0; i < rows.Count; i++)
            {
                AbIJobworkRateDetail d = new AbIJobworkRateDetail();
                // The same cell is passed as both name and code, so "P-01" matches an item named
                // P-01 or an item whose code is P-01.
                d.process_id = GetID(apiData, AbMasterListType.Item, rows[i].Process, code: rows[i].Process);
                d.finish_item_id = GetID(apiData, AbMasterListType.Item, rows[i].FinishItem, code: rows[i].FinishItem);
                d.rate = ABConvert.ToDouble(rows[i].Rate);
                // Both ids must be valid GUIDs. Otherwise the row is reported as "Process /
                // FinishItem" and is not added.
                if (!AbValidateData.IsValidGUID(d.process_id) || !AbValidateData.IsValidGUID(d.finish_item_id))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, rows[i].Process + " / " + rows[i].FinishItem, "Process or Finish Item not found");
                    continue;
                }
                info.rate_detail.Add(d);
            }
            // A single save is made with every row that was kept. It runs even when every row
            // failed and the list is empty.
            ABServiceRetObject ret = FABDataService.SaveJobworkRate(info);
            if (ret.ReturnCode == APIReturnCode.Success)
            {
                // Set, not added: the count is the number of kept rows, and it is set only when
                // the save succeeds.
                success_count = info.rate_detail.Count;
            }
            return ret;
        }

        /// <summary>
        /// Barcode opening stock from import rows (the OPENING_STOCK_BARCODE layout): each row's
        /// item (by name or code), sub item, unit and attributes are found among the masters, its
        /// branch and warehouse (the company's default where none is named) group the rows, and
        /// the opening of each branch and warehouse is replaced by its rows (SaveBarcodeOpeningStock).
        /// A row whose item is not found is reported and left out.
        /// </summary>
        private static ABServiceRetObject Import_BarcodeOpeningStock(APIExtendedData apiData, string json_data, DataTable dtFailed, ref int success_count)
        {
            List<AbIOpeningStockBarcodeImport> rows = ABConvert.JsonToClass(typeof(List<AbIOpeningStockBarcodeImport>), json_data) as List<AbIOpeningStockBarcodeImport>;
            if (rows == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");
            }
            // Indexed 0 to 4 to match Attribute1 to Attribute5.
            AbMasterListType[] attributes = { AbMasterListType.ItemAttribute1MasterMaster, AbMasterListType.ItemAttribute2MasterMaster, AbMasterListType.ItemAttribute3MasterMaster,
                AbMasterListType.ItemAttribute4MasterMaster, AbMasterListType.ItemAttribute5MasterMaster };
            // One opening per branch and warehouse pair, keyed as "location|warehouse".
            Dictionary<string, AbIBarcodeOpeningStock> openings = new Dictionary<string, AbIBarcodeOpeningStock>();
            for (int i = 0; i < rows.Count; i++)
            {
                AbIOpeningStockBarcodeImport row = rows[i];
                string error;
                // Searched by the Item cell as a name, or by the Code cell as a code.
                string item_id = GetID(apiData, AbMasterListType.Item, row.Item, code: row.Code);
                // The item's code, stock unit and garment type are read only for an id that was
                // found. The row is reported whenever no item row comes back.
                DataSet dsItem = AbValidateData.IsValidGUID(item_id) ? FABDataService.GetMiscParam(apiData, "select code, stock_unit_id, garment_item_type from mst_item where id = @1",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, item_id)) : null;
                if (ABConvert.IsEmptyDataSet(dsItem))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, row.Item, "Item not found");
                    continue;
                }
                DataRow item = dsItem.Tables[0].Rows[0];
                // A blank branch or warehouse goes to GetID with no name. GetID then returns the
                // company's default for these kinds, so such rows land in the default opening.
                string location_id = GetID(apiData, AbMasterListType.Location, row.Branch);
                string warehouse_id = GetID(apiData, AbMasterListType.Warehouse, row.Warehouse);
                // For example, two rows with branch id L and warehouse id W both get the key "L|W"
                // and go into one opening.
                string key = location_id + "|" + warehouse_id;
                if (!openings.ContainsKey(key))
                {
                    AbIBarcodeOpeningStock opening = new AbIBarcodeOpeningStock();
                    opening.location_id = location_id;
                    opening.warehouse_id = warehouse_id;
                    openings.Add(key, opening);
                }
                AbIBarcodeOpeningItemDetail d = new AbIBarcodeOpeningItemDetail();
                d.item_id = item_id;
                d.item_code = ABConvert.ToString(item["code"]);
                d.garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(item["garment_item_type"]);
                // The sub item is searched with the item's id as parent_id.
                d.sub_item_id = string.IsNullOrWhiteSpace(row.SubItem) ? "" : GetID(apiData, AbMasterListType.ItemSubItemMaster, row.SubItem, item_id);
                // A blank unit takes the item's stock unit read above.
                d.unit_id = string.IsNullOrWhiteSpace(row.Unit) ? ABConvert.ToString(item["stock_unit_id"]) : GetID(apiData, AbMasterListType.ItemUnit, row.Unit);
                string[] names = { row.Attribute1, row.Attribute2, row.Attribute3, row.Attribute4, row.Attribute5 };
                // Missing attributes are created, as in the item import.
                string[] ids = names.Select((n, a) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, attributes[a], n, "", true)).ToArray();
                d.attrib_id_1 = ids[0];
                d.attrib_id_2 = ids[1];
                d.attrib_id_3 = ids[2];
                d.attrib_id_4 = ids[3];
                d.attrib_id_5 = ids[4];
                d.barcode = ABConvert.ToString(row.Barcode).Trim();
                d.pack_qty = ABConvert.ToDouble(row.Pack);
                d.gpack_qty = ABConvert.ToDouble(row.GPack);
                d.qty = ABConvert.ToDouble(row.Qty);
                d.rate = ABConvert.ToDouble(row.Rate);
                d.mrp = ABConvert.ToDouble(row.MRP);
                d.wholesale_rate = ABConvert.ToDouble(row.WholesaleRate);
                d.sales_rate = ABConvert.ToDouble(row.SalesRate);
                // A blank amount is qty × rate. For example, qty 4 at rate 25 gives 100. A given
                // amount is kept as it is, even when it differs.
                d.amount = string.IsNullOrWhiteSpace(row.Amount) ? d.qty * d.rate : ABConvert.ToDouble(row.Amount);
                openings[key].item_detail.Add(d);
            }
            // Starts as a success, so a sheet in which every row failed still returns success,
            // with those rows reported.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            foreach (AbIBarcodeOpeningStock opening in openings.Values)
            {
                // Openings are saved one after another. The first refused save is returned at
                // once, and openings already saved before it are not undone here.
                ret = FABDataService.SaveBarcodeOpeningStock(opening, apiData);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                // Counts item lines, not openings.
                success_count += opening.item_detail.Count;
            }
            return ret;
        }

        /// <summary>
        /// Opening stock from import rows (the OPENING_STOCK layout): each row's item (by name or
        /// code) and sub item are found among the masters; the rows of one item and sub item make one
        /// opening line (their quantities and amounts added, the rate their average), each row's batch
        /// and serials that line's; the opening of the company's default location and warehouse is
        /// replaced by them (SaveOpeningStock). A row whose item or sub item is not found is reported
        /// and left out.
        /// </summary>
        private static ABServiceRetObject Import_OpeningStock(APIExtendedData apiData, string json_data, string date_format, DataTable dtFailed, ref int success_count)
        {
            List<AbIOpeningStockImport> rows = ABConvert.JsonToClass(typeof(List<AbIOpeningStockImport>), json_data) as List<AbIOpeningStockImport>;
            if (rows == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");
            }
            // Every row goes to the company's default location and warehouse. This layout has no
            // branch column read here.
            AbICompanyGeneralSetup setup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIOpeningStock opening = new AbIOpeningStock { location_id = setup.company_default_location_id, warehouse_id = setup.company_default_warehouse_id };
            // Keyed as "item|sub item", so rows of the same item and sub item add up into one
            // line.
            Dictionary<string, AbIOpeningItemDetail> lines = new Dictionary<string, AbIOpeningItemDetail>();
            // A blank date stays blank. Otherwise it is read in the sheet's format and stored as a
            // date string.
            Func<string, string> date = v => string.IsNullOrWhiteSpace(v) ? "" : ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(v, date_format));
            // Counts kept rows, not lines. A row that adds into an existing line still counts.
            int saved = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                AbIOpeningStockImport row = rows[i];
                string error;
                string item_id = GetID(apiData, AbMasterListType.Item, row.Item, code: row.Code);
                // Reads the stock unit and unit option that a new line takes.
                DataSet dsItem = AbValidateData.IsValidGUID(item_id) ? FABDataService.GetMiscParam(apiData, "select stock_unit_id, unit_option from mst_item where id = @1",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, item_id)) : null;
                if (ABConvert.IsEmptyDataSet(dsItem))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, row.Item, "Item not found");
                    continue;
                }
                // With SubItem as the list type, GetID drops the rows of other items' sub items,
                // so only this item's sub items can match.
                string sub_item_id = string.IsNullOrWhiteSpace(row.SubItem) ? "" : GetID(apiData, AbMasterListType.SubItem, row.SubItem, item_id);
                // A sub item that is named but not found is reported, instead of quietly falling
                // back to the item alone.
                if (!string.IsNullOrWhiteSpace(row.SubItem) && !AbValidateData.IsValidGUID(sub_item_id))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, row.Item + " / " + row.SubItem, "Sub item not found");
                    continue;
                }
                string key = item_id + "|" + sub_item_id;
                if (!lines.ContainsKey(key))
                {
                    // The first row of a key creates the line with the item's stock unit and unit
                    // option, and adds it to the opening at once. Later rows change that same
                    // object through lines[key].
                    lines.Add(key, new AbIOpeningItemDetail { item_id = item_id, sub_item_id = sub_item_id, unit_id = ABConvert.ToString(dsItem.Tables[0].Rows[0]["stock_unit_id"]),
                        unit_option = (ABUnitOption)ABConvert.ToInt32(dsItem.Tables[0].Rows[0]["unit_option"]) });
                    opening.item_detail.Add(lines[key]);
                }
                AbIOpeningItemDetail d = lines[key];
                // For example, row 1 has qty 10 at rate 5 with no amount, which gives amount 50
                // and rate 5. Row 2 adds qty 30 with amount 240, giving qty 40, amount 290 and
                // rate 290 / 40 = 7.25.
                double qty = ABConvert.ToDouble(row.Qty), pack = ABConvert.ToDouble(row.Pack), gpack = ABConvert.ToDouble(row.Gpack);
                d.qty += qty;
                d.pack_qty += pack;
                d.gpack_qty += gpack;
                d.amount += string.IsNullOrWhiteSpace(row.Amount) ? qty * ABConvert.ToDouble(row.Rate) : ABConvert.ToDouble(row.Amount);
                // When the quantities so far add up to 0, the rate is this row's rate, which
                // avoids dividing by zero.
                d.rate = d.qty == 0 ? ABConvert.ToDouble(row.Rate) : d.amount / d.qty;
                // A batch takes this row's own quantities, not the line's running totals.
                if (!string.IsNullOrWhiteSpace(row.batch_no))
                {
                    opening.batch_details.Add(new AbBatchInfo { item_id = item_id, sub_item_id = sub_item_id, batch_no = row.batch_no.Trim(), batch_qty = qty, batch_pack_qty = pack,
                        batch_gpack_qty = gpack, barcode = ABConvert.ToString(row.batch_barcode).Trim(), mrp = ABConvert.ToDouble(row.batch_mrp), sale_rate = ABConvert.ToDouble(row.batch_sales_rate),
                        manufacturing_date = date(row.batch_manufacturing_date), expiry_date = date(row.batch_expiry_date), manufacturer_name = ABConvert.ToString(row.batch_manufacturer),
                        free_qty = ABConvert.ToDouble(row.batch_free_qty) });
                }
                // A serial row needs Serial1. Serial2 and Serial3 are optional.
                if (!string.IsNullOrWhiteSpace(row.Serial1))
                {
                    opening.multi_details.Add(new AbIMultiDetailRow { item_id = item_id, sub_item_id = sub_item_id, imei1 = row.Serial1.Trim(), imei2 = ABConvert.ToString(row.Serial2).Trim(),
                        imei3 = ABConvert.ToString(row.Serial3).Trim(), qty = qty, pack_qty = pack, grand_pack_qty = gpack });
                }
                saved++;
            }
            // When no row was kept, nothing is saved, so the existing opening is not replaced by
            // an empty one.
            if (saved == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
            ABServiceRetObject ret = FABDataService.SaveOpeningStock(opening, apiData);
            // Set, not added, to the number of kept rows, and only on a successful save.
            if (ret.ReturnCode == APIReturnCode.Success) success_count = saved;
            return ret;
        }

        /// <summary>
        /// Fixed asset openings from import rows (the OPENING_STOCK_FIXED_ASSET layout): each row's
        /// asset item, vendor and attributes are found among the masters by name, its branch (the company's
        /// default where none is named) groups the rows, and the asset opening of each branch is
        /// replaced by its rows (SaveFixedAssetOpeningStock). A row whose asset item is not found is
        /// reported and left out.
        /// </summary>
        private static ABServiceRetObject Import_FixedAssetOpeningStock(APIExtendedData apiData, string json_data, string date_format, DataTable dtFailed, ref int success_count)
        {
            List<AbIOpeningStockFixedAssetImport> rows = ABConvert.JsonToClass(typeof(List<AbIOpeningStockFixedAssetImport>), json_data) as List<AbIOpeningStockFixedAssetImport>;
            if (rows == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");
            }
            AbMasterListType[] attributes = { AbMasterListType.FixedAsset1_MasterItem, AbMasterListType.FixedAsset2_MasterItem, AbMasterListType.FixedAsset3_MasterItem,
                AbMasterListType.FixedAsset4_MasterItem, AbMasterListType.FixedAsset5_MasterItem };
            Dictionary<string, AbIFixedAssetOpeningStock> openings = new Dictionary<string, AbIFixedAssetOpeningStock>();
            for (int i = 0; i < rows.Count; i++)
            {
                AbIOpeningStockFixedAssetImport row = rows[i];
                // Searched by name only. This layout passes no code.
                string asset_item_id = GetID(apiData, AbMasterListType.AssetItem, row.asset_item);
                if (!AbValidateData.IsValidGUID(asset_item_id))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, row.asset_item, "Asset item not found");
                    continue;
                }
                // A blank branch gives the company's default location through GetID, and the
                // location id groups the rows.
                string location_id = GetID(apiData, AbMasterListType.Location, row.Branch);
                if (!openings.ContainsKey(location_id))
                {
                    openings.Add(location_id, new AbIFixedAssetOpeningStock { location_id = location_id });
                }
                string[] names = { row.attribute1, row.attribute2, row.attribute3, row.attribute4, row.attribute5 };
                // Unlike the barcode and item imports, attributes that aren't found are not
                // created here.
                string[] ids = names.Select((n, a) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, attributes[a], n)).ToArray();
                openings[location_id].item_detail.Add(new AbIFixedAssetOpeningItemDetail
                {
                    asset_item_id = asset_item_id, asset_code = ABConvert.ToString(row.asset_no).Trim(), asset_prefix = ABConvert.ToString(row.asset_prefix).Trim(),
                    asset_num = ABConvert.ToInt32(row.asset_num), purchase_date = ABConvert.ToDateTimeFromString(row.purchase_date, date_format),
                    purchase_no = ABConvert.ToString(row.purchase_bill_no).Trim(), vendor_id = string.IsNullOrWhiteSpace(row.vendor) ? "" : GetID(apiData, AbMasterListType.Vendor, row.vendor),
                    cost = ABConvert.ToDouble(row.cost), opening_dep = ABConvert.ToDouble(row.opening_dep), bal_dep_month = ABConvert.ToDouble(row.bal_dep_month),
                    attribute1_id = ids[0], attribute2_id = ids[1], attribute3_id = ids[2], attribute4_id = ids[3], attribute5_id = ids[4],
                });
            }
            // Starts as a success, so a sheet in which every asset failed still returns success,
            // with those rows reported.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            foreach (AbIFixedAssetOpeningStock opening in openings.Values)
            {
                // The first refused save is returned at once. Branches saved before it stay saved.
                ret = FABDataService.SaveFixedAssetOpeningStock(opening);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                success_count += opening.item_detail.Count;
            }
            return ret;
        }

        /// <summary>
        /// Opening bills from import rows (the SALES_/PURCHASE_OPENING_BILL_OUTSTANDING layout): each
        /// row's party (a customer, or a supplier on the purchase side), location, salesman and agent
        /// are found among the masters by name, and each party's rows are saved as its opening bills,
        /// as entered by hand (SaveOpeningBillsOutstanding, under the party's id; a blank side is the
        /// party's). A row whose party is not found, or whose party's bills are refused, is reported.
        /// </summary>
        private static void Import_OpeningBillsOutstanding(APIExtendedData apiData, AbMenuMaster master_type, string json_data, string date_format, DataTable dtFailed, ref int success_count)
        {
            List<AbIOpeningBillOutstandingImport> rows = ABConvert.JsonToClass(typeof(List<AbIOpeningBillOutstandingImport>), json_data) as List<AbIOpeningBillOutstandingImport>;
            if (rows == null)
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            // Any other master type reaching here is treated as the sales side.
            bool purchase = master_type == AbMenuMaster.PURCHASE_OPENING_BILL_OUTSTANDING;
            // The guard keeps blank cells blank instead of taking GetID's default master.
            Func<AbMasterListType, string, string> id = (l, n) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, l, n);
            Func<string, string> date = v => string.IsNullOrWhiteSpace(v) ? "" : ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(v, date_format));
            // Keyed by row index, so a party's refusal can be reported on each of its rows,
            // together with that row's party text.
            Dictionary<int, AbIOpeningBillsOutstanding> bills = new Dictionary<int, AbIOpeningBillsOutstanding>();
            for (int i = 0; i < rows.Count; i++)
            {
                AbIOpeningBillOutstandingImport row = rows[i];
                // A blank Dr/Cr gives Credit on the purchase side and Debit on the sales side.
                // Otherwise the cell is read by GetDebitCredit.
                AbIOpeningBillsOutstanding b = new AbIOpeningBillsOutstanding { bill_no = ABConvert.ToString(row.bill_no).Trim(), bill_date = date(row.bill_date), due_date = date(row.due_date),
                    currency = ABConvert.ToString(row.currency_code), conversion_rate = ABConvert.ToDouble(row.conv_rate), outstanding_fc = ABConvert.ToDouble(row.outstanding_fc),
                    outstanding_lc = ABConvert.ToDouble(row.outstanding_lc), debit_credit = string.IsNullOrWhiteSpace(row.debit_credit) ? (purchase ? AbDebitCredit.Credit : AbDebitCredit.Debit)
                    : GetDebitCredit(row.debit_credit) };
                // The party is searched among vendors on the purchase side and among customers
                // otherwise.
                b.party.id = id(purchase ? AbMasterListType.Vendor : AbMasterListType.SalesParty, row.party);
                b.location.id = id(AbMasterListType.Location, row.location);
                b.salesman.id = id(AbMasterListType.Salesman, row.salesman);
                b.agent.id = id(AbMasterListType.Agent, row.agent);
                // Only rows whose party was found go on to be saved.
                if (AbValidateData.IsValidGUID(b.party.id)) bills.Add(i, b);
                else AbGeneralFunction.AddInFail(dtFailed, i + 1, row.party, "Party not found");
            }
            // Each party's rows are saved together, as one call under the party's id, on the
            // payable or receivable form.
            foreach (var party in bills.GroupBy(b => b.Value.party.id))
            {
                ABServiceRetObject ret = FABDataService.SaveOpeningBillsOutstanding(apiData, true, party.Key, purchase ? AbMenuMaster.FormOO_Payable : AbMenuMaster.FormOO_Receivable,
                    party.Select(b => b.Value).ToList());
                // A refused party is reported on each of its rows and does not stop the other
                // parties from being saved.
                if (ret.ReturnCode == APIReturnCode.Success) success_count += party.Count();
                else foreach (var b in party) AbGeneralFunction.AddInFail(dtFailed, b.Key + 1, rows[b.Key].party, ret.Message);
            }
        }

        /// <summary>
        /// Receipts, payments and journals from import rows (the RECEIPT/PAYMENT layout, AbIReceiptPaymentVoucherImport:
        /// a ledger line a row, the head repeated; the JOURNAL_VOUCHER layout's columns read here are named
        /// alike): the rows of one voucher number make one voucher, each row's party (on its ledger) or ledger
        /// found by name, a receipt's or payment's set against its cash/bank ledger for what the rows net to,
        /// saved as one entered by hand (SaveUpdate_ReceiptPaymentVoucher; a journal SaveUpdate_JournalVoucher
        /// under ACC_JOURNAL; a blank Dr/Cr is a receipt's credit, a payment's or journal's debit). A voucher
        /// of a name not found, or one the save refuses, is reported on each of its rows.
        /// </summary>
        private static void Import_ReceiptPaymentVoucher(APIExtendedData apiData, AbMenuMaster master_type, string json_data, string date_format, DataTable dtFailed, ref int success_count)
        {
            List<AbIReceiptPaymentVoucherImport> rows = ABConvert.JsonToClass(typeof(List<AbIReceiptPaymentVoucherImport>), json_data) as List<AbIReceiptPaymentVoucherImport>;
            if (rows == null)
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            // A master type that is neither RECEIPT nor JOURNAL_VOUCHER is handled as a payment.
            bool receipt = master_type == AbMenuMaster.RECEIPT, journal = master_type == AbMenuMaster.JOURNAL_VOUCHER;
            Func<AbMasterListType, string, string> id = (l, n) => string.IsNullOrWhiteSpace(n) ? "" : GetID(apiData, l, n);
            // Rows are grouped by their trimmed voucher number, and each keeps its original index
            // for reporting. Rows whose numbers trim to the same text become one voucher.
            foreach (var voucher in rows.Select((r, i) => new { r, i }).GroupBy(x => ABConvert.ToString(x.r.vno).Trim()))
            {
                // The head columns (date, narration, reference, currency, rate, branch and
                // cash/bank) are read from the group's first row only.
                AbIReceiptPaymentVoucherImport head = voucher.First().r;
                AbIPaymentVoucher pv = new AbIPaymentVoucher { id = Guid.NewGuid().ToString(), vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(head.vdate, date_format)),
                    narration = ABConvert.ToString(head.narration), ref_no = ABConvert.ToString(head.ref_no), currency_code = ABConvert.ToString(head.currency_code), conversion_rate = ABConvert.ToDouble(head.conv_rate) };
                pv.location.id = id(AbMasterListType.Location, head.branch);
                // Holds the last problem found. A later line's problem replaces an earlier one,
                // and the voucher is reported with that one message.
                string missing = "";
                foreach (var x in voucher)
                {
                    // A blank Dr/Cr on a line gives Credit for a receipt and Debit for a payment
                    // or journal.
                    AbLedgerDetail ld = new AbLedgerDetail { id = Guid.NewGuid().ToString(), amount_fc = ABConvert.ToDouble(x.r.detail_amount_fc), amount_lc = ABConvert.ToDouble(x.r.detail_amount_lc),
                        remark = ABConvert.ToString(x.r.detail_remark), tender_no = ABConvert.ToString(x.r.detail_tender_no), debit_credit = string.IsNullOrWhiteSpace(x.r.detail_debit_credit)
                        ? (receipt ? AbDebitCredit.Credit : AbDebitCredit.Debit) : GetDebitCredit(x.r.detail_debit_credit) };
                    // Whichever amount is missing is derived from the other at the head's rate,
                    // with a rate of 0 treated as 1. For example, at rate 80 an amount_lc of 800
                    // with no amount_fc gives amount_fc 10.
                    if (ld.amount_fc == 0) ld.amount_fc = ld.amount_lc / (pv.conversion_rate == 0 ? 1 : pv.conversion_rate);
                    if (ld.amount_lc == 0) ld.amount_lc = ld.amount_fc * (pv.conversion_rate == 0 ? 1 : pv.conversion_rate);
                    // The party is searched across vendors and customers together.
                    ld.party.id = id(AbMasterListType.Vendor_Customer, x.r.detail_party);
                    string error;
                    DataSet party = AbValidateData.IsValidGUID(ld.party.id) ? FABDataService.GetMiscParam(apiData, "select under_ledger_id from mst_party where id = @1", DatabaseType.Online, out error,
                        new QueryParamML(ParamTypeML.Guid, ld.party.id)) : null;
                    // A line with a party but no ledger posts to the party's under_ledger_id.
                    // Otherwise the ledger named in the row is used.
                    ld.ledger.id = string.IsNullOrWhiteSpace(x.r.detail_ledger) && !ABConvert.IsEmptyDataSet(party) ? ABConvert.ToString(party.Tables[0].Rows[0]["under_ledger_id"])
                        : id(AbMasterListType.Ledger, x.r.detail_ledger);
                    // A named party that isn't found takes priority. Otherwise, any line left
                    // without a valid ledger makes the voucher fail.
                    if (!string.IsNullOrWhiteSpace(x.r.detail_party) && !AbValidateData.IsValidGUID(ld.party.id)) missing = "Party not found";
                    else if (!AbValidateData.IsValidGUID(ld.ledger.id)) missing = "Ledger not found";
                    pv.ledger_detail.Add(ld);
                }
                // Net is credits minus debits, in local and in foreign currency. For example, two
                // credit lines of 500 and 300 give 800, and the cash/bank line becomes a debit of
                // 800. A payment's single debit of 1000 gives -1000, and so a credit of 1000.
                double net = pv.ledger_detail.Sum(l => l.debit_credit == AbDebitCredit.Debit ? -l.amount_lc : l.amount_lc), net_fc = pv.ledger_detail.Sum(l => l.debit_credit == AbDebitCredit.Debit ? -l.amount_fc : l.amount_fc);
                AbLedgerDetail bank = new AbLedgerDetail { id = Guid.NewGuid().ToString(), amount_fc = Math.Abs(net_fc), amount_lc = Math.Abs(net), debit_credit = net >= 0 ? AbDebitCredit.Debit : AbDebitCredit.Credit };
                // Looked up for every voucher, but a missing cash/bank only counts against
                // receipts and payments.
                bank.ledger.id = id(AbMasterListType.CashBank, head.cash_bank);
                if (!journal && !AbValidateData.IsValidGUID(bank.ledger.id)) missing = "Cash/Bank not found";
                // The cash/bank line goes first. A journal gets no such line, so its own lines
                // must balance.
                if (!journal) pv.ledger_detail.Insert(0, bank);
                // A voucher with a problem gets an InvalidInput result and is never saved. A
                // journal is saved as a new AbIJournalVoucher that carries only the id, date,
                // narration, location and lines.
                ABServiceRetObject ret = missing != "" ? new ABServiceRetObject(APIReturnCode.InvalidInput, missing) : !journal ? FABDataService.SaveUpdate_ReceiptPaymentVoucher(apiData, master_type, true, pv)
                    : FABDataService.SaveUpdate_JournalVoucher(apiData, AbMenuMaster.ACC_JOURNAL, true, new AbIJournalVoucher { id = pv.id, vdate = pv.vdate, narration = pv.narration, location = pv.location, ledger_detail = pv.ledger_detail });
                // Counts vouchers, not rows. A failure is reported on every row of the voucher,
                // under its voucher number.
                if (ret.ReturnCode == APIReturnCode.Success) success_count++;
                else foreach (var x in voucher) AbGeneralFunction.AddInFail(dtFailed, x.i + 1, voucher.Key, ret.Message);
            }
        }

        /// <summary>
        /// Imports masters or documents given as JSON rows for a master or voucher type: parties,
        /// item mapping codes and bundles, POS invoices and other documents (rows sharing a voucher
        /// number make one document, dated inside from_date..to_date when given). The result's
        /// message counts what was saved and what failed; JsonDataTable lists the failed rows.
        /// </summary>
        internal static ABServiceRetObject Import_MasterTransaction(APIExtendedData apiData, AbMenuMaster master_type, string format, string json_data, string from_date = "", string to_date = "",
            CustomerSpecific customer_specific = CustomerSpecific.None)
        {
            // These three checks return before is_import is set, so they need no cleanup.
            if (apiData == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : apiData");
            }
            if (string.IsNullOrWhiteSpace(json_data))
            {
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "No row to import");
            }
            if (FABDataService.IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            // Set for the whole run. The finally block clears it again even when an import throws
            // or returns early.
            ServerStatic.is_import = true;
            // Cleared before any row is read.
            dicDefaultMaster = null;
            DataTable dtFailed = new DataTable();
            int success_count = 0;
            DateTime dtFrom = ImportDate(from_date, DateTime.MinValue);
            DateTime dtTo = ImportDate(to_date, DateTime.MaxValue);
            // A format that is blank or has no 'y' falls back to dd/MM/yyyy. A mapping id is a
            // GUID written in hex digits, which never contain 'y', so it always gets the fallback
            // date format.
            string date_format = string.IsNullOrWhiteSpace(format) || !format.ToLower().Contains("y") ? "dd/MM/yyyy" : format;
            // Imports that return nothing leave this success in place, and their outcome shows
            // only through the counts and dtFailed.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            try
            {
                // A saved column mapping (its id as the format) names the sheet's columns.
                if (AbValidateData.IsValidGUID(format)) json_data = UpdateJsonAsPerFormat(apiData, format, json_data, master_type);
                // Lower-cased so the "mapping" and "bundle" checks below match any casing of the
                // type's name.
                string name = master_type.ToString().ToLowerInvariant();
                // The order of these branches matters. Exact types are checked first, then the
                // name checks (mapping before bundle), then the format, and everything left over
                // goes to Import_Invoice.
                if (master_type == AbMenuMaster.Customer || master_type == AbMenuMaster.Vendor)
                {
                    Import_PartyMaster(apiData, master_type, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.Item)
                {
                    Import_ItemMaster(apiData, master_type, json_data, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.Ledger)
                {
                    // The Ledger format's columns are the ledger import's (LedgerID, LedgerName, AccountsType); a sheet without sub-ledgers has none to make.
                    DataTable dtLedgers = ABConvert.JsonToDataTable(json_data);
                    // This return is inside the try, so the finally still clears is_import. It
                    // does skip the failed-rows JSON.
                    if (dtLedgers == null)
                    {
                        return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");
                    }
                    // An empty SubLedgerName column is added when the sheet has none, so the
                    // ledger import can always read that column.
                    if (!dtLedgers.Columns.Contains("SubLedgerName")) dtLedgers.Columns.Add("SubLedgerName");
                    Import_LedgerMaster_FromLANRERIA(apiData, master_type, master_type, dtLedgers, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.EmployeeMaster)
                {
                    Import_EmployeeMaster(apiData, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.LeaveApplication)
                {
                    Import_LeaveApplication(apiData, master_type, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.Mapping_Code || name.Contains("mapping"))
                {
                    ret = Import_ItemMappingCode(apiData, json_data, dtFailed, ref success_count);
                }
                else if (name.Contains("bundle"))
                {
                    ret = Import_BundleItem(apiData, json_data, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.SERVICE_JOBWORK_RECEIPT_SERVICE || master_type == AbMenuMaster.SERVICE_JOBWORK_RECEIPT_INVOICING)
                {
                    ret = Import_JobworkRate(apiData, master_type, json_data, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.OPENING_STOCK_BARCODE)
                {
                    ret = Import_BarcodeOpeningStock(apiData, json_data, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.OPENING_STOCK)
                {
                    ret = Import_OpeningStock(apiData, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.OPENING_STOCK_FIXED_ASSET)
                {
                    ret = Import_FixedAssetOpeningStock(apiData, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.SALES_OPENING_BILL_OUTSTANDING || master_type == AbMenuMaster.PURCHASE_OPENING_BILL_OUTSTANDING)
                {
                    Import_OpeningBillsOutstanding(apiData, master_type, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.RECEIPT || master_type == AbMenuMaster.PAYMENT || master_type == AbMenuMaster.JOURNAL_VOUCHER)
                {
                    Import_ReceiptPaymentVoucher(apiData, master_type, json_data, date_format, dtFailed, ref success_count);
                }
                else if (master_type == AbMenuMaster.InvoicePOS || master_type == AbMenuMaster.POSInvoice)
                {
                    // The POS import also receives the date range and customer_specific, so it can
                    // filter and shape its rows.
                    ret = Import_POSInvoice(apiData, json_data, dtFailed, dtFrom, dtTo, ref success_count, date_format, customer_specific);
                }
                else if (string.Equals(format, "Branelin", StringComparison.OrdinalIgnoreCase))
                {
                    ret = Import_Invoice_Branelin(apiData, master_type, format, json_data, dtFrom, dtTo, dtFailed, ref success_count, date_format);
                }
                else
                {
                    ret = Import_Invoice(apiData, master_type, format, json_data, dtFrom, dtTo, dtFailed, ref success_count, date_format);
                }
            }
            catch (Exception ex)
            {
                // Once logged, the exception becomes an Error result. Rows already recorded as
                // failed are still attached below.
                ABLogger.LogException(apiData, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                ret = new ABServiceRetObject(APIReturnCode.Error, "API: Import_MasterTransaction" + Environment.NewLine + ex.Message);
            }
            finally
            {
                ServerStatic.is_import = false;
            }
            // A failed result keeps its own message. Failed rows are attached only when there are
            // any, and no success count is reported.
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                if (dtFailed.Rows.Count > 0) ret.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
                return ret;
            }
            // For example, with 12 saved and 3 failed, the message ends in "Import Result: Success
            // 12 Failed 3". When nothing was saved and nothing failed, only the prefix remains.
            string res = master_type.ToMenuString().full_name + " Import Result: ";
            if (success_count > 0) res += "Success " + success_count;
            if (dtFailed.Rows.Count > 0) res += " Failed " + dtFailed.Rows.Count;
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Success, res);
            // Always attached on success, even when empty, so the caller can read it
            // unconditionally.
            result.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
            // The saved count is written with the invariant culture, so it parses the same way
            // everywhere.
            result.IDValue = success_count.ToString(CultureInfo.InvariantCulture);
            return result;
        }
    }
}
