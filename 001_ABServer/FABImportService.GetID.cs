using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABImportService
    {
        /// <summary>
        /// The id of the master of a list (the list a user picks it from) whose name or code is
        /// name (or code), under parent_id where the list has a parent (a sub item under its
        /// item, a state under its country). No name and no code: the company's default master
        /// of that kind (a list of vendors and customers together, of ledgers or of sub items, has none). Not found and with_create: a single-line master (attribute, category,
        /// unit, territory, common master, city) is made with that name, description and misc1 and its
        /// id returned. A party or an item (dataRow: the import row, masterParty: the document it
        /// is for) needs the whole master the row carries and is not made here: the caller gets
        /// "" and the document's save reports the row.
        /// </summary>
        internal static string GetID(APIExtendedData apiData, AbMasterListType master_list_type, string name = "", string parent_id = "", bool with_create = false,
            string description = "", object dataRow = null, AbMenuMaster masterParty = AbMenuMaster.None, string code = "", string misc1 = "")
        {
            name = ABConvert.ToString(name).Trim();
            code = ABConvert.ToString(code).Trim();
            parent_id = ABConvert.ToString(parent_id).Trim();
            AbMenuMaster master_type = ABConvertBusiness.ToMenuMaster(master_list_type);
            if (name.Length == 0 && code.Length == 0)
            {
                // Registration gives the ledger, sub item, tax, tax code, GST classification, salesman, TDS section and work site menus a
                // default entry of a fresh id, which no ledger, sub item, tax code, classification, salesman, section or site has, and the
                // state menu its "Default" row of number 99, no state of the country (FABConfigurationService.DefaultRecords.cs): none of them named is
                // none, as on a line typed without one (a Shopify order of no province); the LANRERIA party import asks MST_STATE for that row.
                return master_type == AbMenuMaster.None || master_type == AbMenuMaster.AbLedger || master_type == AbMenuMaster.SubItemMaster || master_type == AbMenuMaster.TAX
                    || master_type == AbMenuMaster.SALESMAN || master_type == AbMenuMaster.TDSSection || master_type == AbMenuMaster.Worksite || master_list_type == AbMasterListType.STATE
                    || master_type == AbMenuMaster.TaxCode || master_type == AbMenuMaster.GSTClassification
                    || master_list_type == AbMasterListType.Vendor_Customer ? string.Empty : GetDefaultMaster(apiData, null, master_type);
            }

            DataTable dt;
            if (parent_id.Length == 0)
            {
                dt = GetDataTable(apiData, master_list_type, "");
            }
            else
            {
                ABServiceRetObject list = FABDataService.GetShortList(apiData, master_list_type, "", AbMenuMaster.SLD_HOMEPAGE, parent_id);
                dt = list.ReturnCode != APIReturnCode.SUCCESS ? null : (offlineparameters.offlinemode ? list.objDataTable : ABConvert.JsonToDataTable(list));
                // The sub item list has every item's sub items: only those of the item asked for are its.
                foreach (DataRow r in dt == null || master_list_type != AbMasterListType.SubItem ? new List<DataRow>() : dt.Rows.Cast<DataRow>().ToList())
                {
                    if (!string.Equals(ABConvert.ToString(r["item_id"]), parent_id, StringComparison.OrdinalIgnoreCase)) dt.Rows.Remove(r);
                }
            }
            string id = FindID(dt, name, code);
            if (id.Length == 0 && dt == null && parent_id.Length == 0 && master_type != AbMenuMaster.None)
            {
                // A list the short lists don't serve: the master's own table, by name or code.
                id = GetID(apiData, master_type, code.Length > 0 ? code : name);
            }
            if (id.Length > 0 || !with_create || name.Length == 0)
            {
                return id;
            }
            return CreateSingleLineMaster(apiData, master_list_type, master_type, name, parent_id, description, code, misc1);
        }

        private static string FindID(DataTable dt, string name, string code)
        {
            if (dt == null || !dt.Columns.Contains("id"))
            {
                return string.Empty;
            }
            Func<DataRow, string, bool> same = (row, column) => dt.Columns.Contains(column)
                && string.Equals(ABConvert.ToString(row[column]).Trim(), column == "code" && code.Length > 0 ? code : name, StringComparison.OrdinalIgnoreCase);
            DataRow found = dt.Rows.Cast<DataRow>().FirstOrDefault(r => (name.Length > 0 && same(r, "name")) || same(r, "code"));
            return found == null ? string.Empty : ABConvert.ToString(found["id"]);
        }

        private static string CreateSingleLineMaster(APIExtendedData apiData, AbMasterListType master_list_type, AbMenuMaster master_type, string name,
            string parent_id, string description, string code, string misc1)
        {
            AbISingleLineMaster master = new AbISingleLineMaster();
            master.id = Guid.NewGuid().ToString();
            master.name = name;
            master.description = description ?? "";
            master.misc1 = misc1 ?? "";
            master.parent = parent_id;
            master.master_type = master_type;
            if (code.Length > 0)
            {
                master.code_config.code = code;
            }
            // The attribute's number is the last digit of the list's name (LedgerAttribute3).
            string list_name = master_list_type.ToString();
            master.sequence = char.IsDigit(list_name[list_name.Length - 1]) ? list_name[list_name.Length - 1] - '0' : 1;

            ABServiceRetObject ret;
            switch (master_type == AbMenuMaster.None ? "" : FABUtilityService.GetTableName(master_type))
            {
                case "mst_ledger_attributes": ret = FABDataService.SaveUpdate_LedgerAttribute(apiData, true, master); break;
                case "mst_item_attributes": ret = FABDataService.SaveUpdate_ItemAttribute(apiData, true, master, null); break;
                case "mst_fixed_asset_attributes": ret = FABDataService.SaveUpdate_FixedAssetAttribute(apiData, true, master); break;
                case "mst_item_master_attributes": ret = FABDataService.SaveUpdate_ItemMasterAttribute(apiData, true, master, null); break;
                case "mst_sub_item_master_attributes": ret = FABDataService.SaveUpdate_SubItemMasterAttribute(apiData, true, master, null); break;
                case "mst_item_category": ret = FABDataService.SaveUpdate_ItemCategory(apiData, true, master); break;
                case "mst_item_unit":
                    master.description = master.description.Length > 0 ? master.description : name;
                    master.sequence = 0;
                    ret = FABDataService.SaveUpdate_ItemUnit(apiData, true, master);
                    break;
                case "mst_territory": ret = FABDataService.SaveUpdate_Territory(apiData, true, master); break;
                case "mst_common": ret = FABDataService.SaveUpdate_CommonMaster(apiData, true, master); break;
                case "mst_city": ret = FABDataService.SaveUpdate_City(apiData, true, master); break;
                default: return string.Empty;
            }
            return ret != null && ret.ReturnCode == APIReturnCode.SUCCESS ? master.id : string.Empty;
        }
    }
}
