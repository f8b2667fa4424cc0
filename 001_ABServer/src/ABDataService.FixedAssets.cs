/*
 * Serves the fixed-asset endpoints of the data service: asset attributes, opening stock, asset
 * item groups and items, moves between inventory and assets, asset number generation, asset info
 * lookup and the asset number short list. Many methods follow one path. They start from a default
 * Error result, resolve the request context with APIExtendedData.GetExtendedData and check the
 * user's right on a menu. They then run a named DataAccess query whose first parameters are the
 * enterprise and company ids, map the first row into a DTO or table, and return it as JSON through
 * ReturnOK. Save and several display calls hand off to FABDataService together with the menu
 * constant they act under. Caught exceptions are logged and returned as an Error result that names
 * the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using ABGeneral;
using System.Reflection;
using Newtonsoft.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Resolves the request context and then passes is_new_mode and master unchanged to
        /// FABDataService.SaveUpdate_FixedAssetAttribute, whose result is returned as it is.
        /// </summary>
        public ABServiceRetObject SaveUpdate_FixedAssetAttribute(bool is_new_mode, AbISingleLineMaster master)
        {
            // This object is handed to GetExtendedData and is returned unchanged when no context
            // comes back, so whatever GetExtendedData writes into it reaches the caller; otherwise
            // the generic Error stays.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_FixedAssetAttribute(extData, is_new_mode, master);
            }
            catch (Exception ex)
            {
                // The logger gets null as its first argument plus the current method; the caller
                // sees "API: " and the endpoint name, a newline, then the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_FixedAssetAttribute" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one fixed-asset attribute by id and returns it serialized as AbISingleLineMaster
        /// JSON.
        /// </summary>
        public ABServiceRetObject Display_FixedAssetAttribute(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Only null is rejected before the context lookup; an empty or malformed id still goes
            // on to the query as its Guid parameter.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : id");
            }
            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                // The permission result replaces retObj, so on success the same object later
                // carries the JSON payload; the None action checks menu access without a
                // document-specific right.
                retObj = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.Fixed_Asset_Attribute, AbDocumentRightBasedAction.None);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                string error = "";
                // Parameter order is enterprise id, company id, then the record id, matching the
                // DisplayFixedAssetAttribute query's placeholders.
                DataSet dsTransfer = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayFixedAssetAttribute, out error,
                                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, extData.company_id),
                                    new QueryParamML(ParamTypeML.Guid, id));
                // A non-empty error text takes priority over any dataset that came back.
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // An empty result is reported as DataNotExist, not as Error, so callers can tell a
                // missing record from a failure.
                if (ABConvert.IsEmptyDataSet(dsTransfer) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotExist, "No Record Found");
                }
                // Only the first row is read; any further rows are ignored.
                DataRow headerdRow = dsTransfer.Tables[0].Rows[0];
                // The id goes through ToGuid and back to text, so it comes out in the Guid's
                // standard formatting, whereas Display_AssetItemGroup returns the column text as
                // stored.
                master.id = ABConvert.ToGuid(headerdRow["id"]).ToString();
                master.name = ABConvert.ToString(headerdRow["name"]);
                master.sequence = ABConvert.ToInt32(headerdRow["sequence"]);
                // DisplayCode fills master.code_config in place from the same row, which is why it
                // is passed by ref.
                FABDataService.DisplayCode(ref master.code_config,headerdRow);
                master.inactive = ABConvert.ToBoolean(headerdRow["inactive"]);

                retObj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_FixedAssetAttribute" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the fixed-asset opening stock, limited to one branch when the company uses
        /// multiple locations.
        /// </summary>
        public ABServiceRetObject GetFixedAssetOpeningStock(string location_id)
        {
            // The null check runs before retObj exists, so this path never touches the request
            // context.
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : location_id");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                // Unlike the Display_ endpoints, this one checks the View right on the
                // opening-stock menu.
                retObj = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.EntryFixedAssetOpeningStock, AbDocumentRightBasedAction.View);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                DataSet dsOpenStock = null;
                string error = string.Empty;
                string sReplaceInQuery = "";
                // With multi-location off, no branch text is added and location_id is never
                // parsed.
                if (ServerStatic.GetCompanyGeneralSetup(extData).is_multi_location)
                {
                    // The value passes through ToGuid before it is concatenated, so the fragment
                    // is " and det.branch_id = '<guid>'"; it relies on the query giving the row
                    // alias det.
                    sReplaceInQuery += " and det.branch_id = '" + ABConvert.ToGuid(location_id) + "'";
                }

                dsOpenStock = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFixedAssetOpeningStock, out error,
                        new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extData.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, sReplaceInQuery));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }

                // Having no opening stock counts as a normal state here: the code is OK with the
                // message "Data Not Exist", and JsonDataTable is not set.
                if (ABConvert.IsEmptyDataSet(dsOpenStock) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }

                // The whole first table is serialized, not a single row.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(dsOpenStock.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetFixedAssetOpeningStock" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes straight through with no context lookup, permission check or exception handling
        /// of its own here; all of that rests with FABDataService.SaveFixedAssetOpeningStock.
        /// </summary>
        public ABServiceRetObject SaveFixedAssetOpeningStock(AbIFixedAssetOpeningStock info)
        {
            return FABDataService.SaveFixedAssetOpeningStock(info);
        }

        /// <summary>
        /// Deletes the fixed-asset opening stock of the company, narrowed to one branch when
        /// multi-location is on.
        /// </summary>
        public ABServiceRetObject DeleteOpeningStockFixedAsset(string location_id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                // Subscription expiry is checked before the permission, so an expired subscription
                // reports SubscriptionExpired even to users who lack the Delete right.
                if (FABDataService.IsSubscriptionExpired(extData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                retObj = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.EntryFixedAssetOpeningStock, AbDocumentRightBasedAction.Delete);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                // The company setup is read once and kept in cgs, while GetFixedAssetOpeningStock
                // reads it inline.
                AbICompanyGeneralSetup cgs = ServerStatic.GetCompanyGeneralSetup(extData);

                List<SetDataInfo> ltList = new List<SetDataInfo>();
                string sReplaceInQuery = string.Empty;
                // location_id is neither null-checked nor parsed unless multi-location is on; with
                // it off, nothing narrows the delete to a branch.
                if (cgs.is_multi_location)
                {
                    // The filter uses an IN list that holds a single Guid, and the column name
                    // carries no table alias, unlike the read query.
                    sReplaceInQuery += " And branch_ID IN ('" + ABConvert.ToGuid(location_id) + "')";
                }

                // Exactly one statement is queued; SetData receives the list and its result is
                // returned directly, so its return code is the caller's answer.
                ltList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtFixedAssetOpeningStock,
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, sReplaceInQuery)));

                return DataAccess.SetData(extData, ltList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DeleteOpeningStockFixedAsset" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads an item group under the fixed-asset item group menu and returns it as ABItemGroup
        /// JSON, including translated names and the group image.
        /// </summary>
        public ABServiceRetObject Display_AssetItemGroup(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : id");
            }
            ABItemGroup master = new ABItemGroup();
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                retObj = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.Fixed_Asset_Item_Group, AbDocumentRightBasedAction.None);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                string error = "";

                // The parent chain is resolved from the company setup's parent_company_id and then
                // spliced as raw text into the Display_ItemGroup query as its fourth parameter.
                string parents = FABDataService.GetRecursiveParentCompany(extData, ServerStatic.GetCompanyGeneralSetup(extData).parent_company_id);
                DataSet dsTransfer = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ItemGroup, out error,
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, parents));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }

                if (ABConvert.IsEmptyDataSet(dsTransfer) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotExist, "No Record Found");
                }
                DataRow headerdRow = dsTransfer.Tables[0].Rows[0];
                // Here the id is copied as the column text, without the Guid round-trip used in
                // Display_FixedAssetAttribute.
                master.id = ABConvert.ToString(headerdRow["id"]);
                master.name = ABConvert.ToString(headerdRow["name"]);
                master.description = ABConvert.ToString(headerdRow["description"]);
                FABDataService.DisplayCode(ref master.code_config,headerdRow);
                master.parent_id = ABConvert.ToString(headerdRow["parent_id"]);
                master.predefined = ABConvert.ToBoolean(headerdRow["predefined"]);
                master.inactive = ABConvert.ToBoolean(headerdRow["inactive"]);
                // Translated names come from a separate lookup keyed by enterprise, company and
                // the requested id; retObj is passed along to it.
                master.fl_names = FABDataService.GetFLNames(extData, retObj, extData.enterprise_id, extData.company_id, id);
                // The as cast yields null when the column is DBNull or is not a byte array, so a
                // group without an image serializes a null image rather than throwing.
                master.group_image = headerdRow["group_image"] as Byte[];
                retObj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AssetItemGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the shared item-group save with the fixed-asset item group menu, so that routine
        /// acts under this menu rather than the inventory one.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AssetItemGroup(bool is_new_mode, ABItemGroup item_group)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_ItemGroup(extData, AbMenuMaster.Fixed_Asset_Item_Group, is_new_mode, item_group);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_AssetItemGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads an asset item together with its translated names, image, image URL and mapping
        /// codes, and returns it as AbIItemMaster JSON.
        /// </summary>
        public ABServiceRetObject Display_AssetItem(string item_id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : item_id");
            }
            AbIItemMaster info = new AbIItemMaster();
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                retObj = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.Fixed_Asset_Item, AbDocumentRightBasedAction.None);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                string error = "";
                // The item query is keyed only by enterprise id and item id; company id first
                // appears in the mapping-code query below.
                DataSet dsTransfer = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Item, out error,
                                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, item_id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                if (ABConvert.IsEmptyDataSet(dsTransfer) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotExist, "No Record Found");
                }

                DataRow headerdRow = dsTransfer.Tables[0].Rows[0];
                info.id = ABConvert.ToString(headerdRow["id"]);
                info.name = ABConvert.ToString(headerdRow["name"]);
                info.fl_names = FABDataService.GetFLNames(extData, retObj, extData.enterprise_id, extData.company_id, item_id);
                info.item_group_id = ABConvert.ToString(headerdRow["group_id"]);
                info.type = ABConvert.ToInt32(headerdRow["type"]);
                FABDataService.DisplayCode(ref info.code_config,headerdRow);
                info.inactive = ABConvert.ToBoolean(headerdRow["inactive"]);
                info.stock_unit_id = ABConvert.ToString(headerdRow["stock_unit_id"]);
                info.inventory_gl_id = ABConvert.ToString(headerdRow["inventory_gl_id"]);
                info.depreciation_gl_id = ABConvert.ToString(headerdRow["depreciation_gl_id"]);
                // The image binary is fetched only when an attachment mode is set, but image_url
                // is requested in every case, so an item can carry a URL with no bytes.
                if (FABUtilityService.GetAttachmentMode(extData) != AbAttachmentMode.None)
                {
                    info.item_image = FABDataService.GetAttachmentBinary(extData, AbMenuMaster.Fixed_Asset_Item, item_id, headerdRow["item_image"] as Byte[]);
                }
                info.image_url = FABDataService.GetAttachmentURL(extData, AbMenuMaster.Fixed_Asset_Item, item_id, FABDataService.URLType.MasterImageCase);
                // dsTransfer and error are reused; the out parameter overwrites error, so the
                // check below sees only this query's outcome.
                dsTransfer = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ItemMappingCode, out error,
                                       new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                                       new QueryParamML(ParamTypeML.Guid, extData.company_id),
                                       new QueryParamML(ParamTypeML.Guid, item_id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // mapping_codes is always set to a list, so the JSON carries an empty list rather
                // than null when no mapping rows exist.
                info.mapping_codes = new List<ABMappingCode>();
                if (!AbValidateData.IsNotValidDataSet(dsTransfer))
                {
                    foreach (DataRow dr in dsTransfer.Tables[0].Rows)
                    {
                        // Each row becomes one ABMappingCode built from map_master_id and
                        // mapping_code, with an empty string in the middle argument.
                        info.mapping_codes.Add(new ABMappingCode(ABConvert.ToString(dr["map_master_id"]), "", ABConvert.ToString(dr["mapping_code"])));
                    }
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AssetItem" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the shared item save with the Fixed_Asset_Item menu, the same menu constant this
        /// class uses to display asset items.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AssetItem(bool is_new_mode, AbIItemMaster item_information)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_Item(extData, AbMenuMaster.Fixed_Asset_Item, is_new_mode, item_information);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_AssetItem" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Delegates entirely, including context resolution, passing the Inventory_To_Asset menu.
        /// </summary>
        public ABServiceRetObject Display_InventoryToAsset(string id)
        {
            return FABDataService.Display_InventoryToAsset(id, AbMenuMaster.Inventory_To_Asset);
        }

        /// <summary>
        /// Resolves the request context, then saves through FABDataService under the
        /// Inventory_To_Asset menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_InventoryToAsset(bool is_new_mode, AbIInventoryToAsset asset)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_InventoryToAsset(extData, AbMenuMaster.Inventory_To_Asset, is_new_mode, asset);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_InventoryToAsset" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Delegates entirely, including context resolution, passing the Asset_To_Inventory menu.
        /// </summary>
        public ABServiceRetObject Display_AssetToInventory(string id)
        {
            return FABDataService.Display_AssetToInventory(id, AbMenuMaster.Asset_To_Inventory);
        }

        /// <summary>
        /// Resolves the request context, then saves through FABDataService under the
        /// Asset_To_Inventory menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AssetToInventory(bool is_new_mode, AbIAssetToInventory info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_AssetToInventory(extData, AbMenuMaster.Asset_To_Inventory, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_AssetToInventory" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a preview table of qty consecutive asset codes for an item, continuing from the
        /// highest number the query returns; nothing is written to the database here, and no
        /// permission check is made.
        /// </summary>
        public ABServiceRetObject GenerateAssetNo(string asset_item_id, double qty)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // A null id and any id that ToGuid turns into Guid.Empty are rejected the same way.
            if (asset_item_id == null || ABConvert.ToGuid(asset_item_id) == Guid.Empty)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : asset_item_id");
            }

            // Only zero is rejected: a negative qty passes, and the loop then adds no rows. A
            // fractional qty is cut down, for example 2.5 yields two rows, because the loop stops
            // once i is 3.
            if (qty == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : qty");
            }

            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                string error = string.Empty;
                DataSet dsGenerate = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GenerateAssetNo, out error,
                new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, extData.company_id),
                new QueryParamML(ParamTypeML.Guid, asset_item_id));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }

                // With no row back, numbering starts at 1 with an empty prefix.
                int nextNumber = 1;
                string prefix = string.Empty;
                if (!ABConvert.IsEmptyDataSet(dsGenerate))
                {
                    // The next number follows the stored maximum: max_num 41 with prefix "AS" and
                    // qty 3 gives AS0042, AS0043 and AS0044.
                    nextNumber = ABConvert.ToInt32(dsGenerate.Tables[0].Rows[0]["max_num"]) + 1;
                    prefix = ABConvert.ToString(dsGenerate.Tables[0].Rows[0]["prefix"]);
                }

                // Columns added by name alone default to string, so Num is stored as the text of
                // the number.
                DataTable dtGenerate = new DataTable();
                dtGenerate.Columns.Add("AssetCode");
                dtGenerate.Columns.Add("Prefix");
                dtGenerate.Columns.Add("Num");
                dtGenerate.Columns.Add("Attribute1");
                dtGenerate.Columns.Add("Attribute2");
                dtGenerate.Columns.Add("Attribute3");
                dtGenerate.Columns.Add("Attribute4");
                dtGenerate.Columns.Add("Attribute5");
                for (int i = 1; i <= qty; i++)
                {
                    DataRow newRow = dtGenerate.NewRow();
                    newRow["Prefix"] = prefix;
                    newRow["Num"] = nextNumber;
                    // D4 pads to at least four digits but never truncates: 7 becomes "0007" and
                    // 12345 stays "12345".
                    newRow["AssetCode"] = prefix + nextNumber.ToString("D4");
                    // The five attribute columns start as empty strings, so every generated row
                    // has the same shape.
                    newRow["Attribute1"] = "";
                    newRow["Attribute2"] = "";
                    newRow["Attribute3"] = "";
                    newRow["Attribute4"] = "";
                    newRow["Attribute5"] = "";
                    dtGenerate.Rows.Add(newRow);
                    nextNumber++;
                }
                retObj.JsonDataTable = ABConvert.DataTableToJSon(dtGenerate);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GenerateAssetNo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up the five attribute id and name pairs linked to an asset number and returns them
        /// as AbIAssetInfo JSON.
        /// </summary>
        public ABServiceRetObject GetAssetInfo(string asset_no)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Null, empty and whitespace-only asset numbers are all rejected before any context
            // lookup.
            if (asset_no == null || string.IsNullOrWhiteSpace(asset_no))
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : asset_no");
            }
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retObj, false);
                if (extData == null)
                {
                    return retObj;
                }

                string error = string.Empty;
                DataSet dsAssetInfo = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetAssetInfo, out error,
                new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, extData.company_id),
                new QueryParamML(ParamTypeML.String, asset_no));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // A missing asset is reported with the Error code (not DataNotExist) by changing
                // the initial retObj, since no permission call replaced it.
                if (ABConvert.IsEmptyDataSet(dsAssetInfo))
                {
                    retObj.ReturnCode = APIReturnCode.Error;
                    retObj.Message = "Asset info not found";
                    return retObj;
                }

                DataRow dr = dsAssetInfo.Tables[0].Rows[0];
                AbIAssetInfo asset_info = new AbIAssetInfo();
                // Each attribute gets its id and name columns as one pair, in slots 1 to 5.
                asset_info.attribute1.SetValue(dr["attribute1_id"], dr["attribute1_name"]);
                asset_info.attribute2.SetValue(dr["attribute2_id"], dr["attribute2_name"]);
                asset_info.attribute3.SetValue(dr["attribute3_id"], dr["attribute3_name"]);
                asset_info.attribute4.SetValue(dr["attribute4_id"], dr["attribute4_name"]);
                asset_info.attribute5.SetValue(dr["attribute5_id"], dr["attribute5_name"]);

                retObj.JsonDataTable = ABConvert.ClassToJson(asset_info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetAssetInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the asset number short list for one asset item; new_id is passed through to the
        /// list builder.
        /// </summary>
        public ABServiceRetObject ShortList_AssetNo(string asset_item_id, string new_id)
        {
            // Only null checks happen here; context resolution and error handling depend entirely
            // on GetShortList.
            if (asset_item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : asset_item_id");
            }
            if (new_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InValidInput, "Invalid Input : new_id");
            }
            // The first argument is null, and the asset item id is passed as parent_id, which
            // scopes the Asset_Number list to that item.
            ABServiceRetObject retObj = FABDataService.GetShortList(null,
                                                        AbMasterListType.Asset_Number,
                                                        new_id: new_id,
                                                        parent_id: asset_item_id);
            return retObj;
        }

    }
}
