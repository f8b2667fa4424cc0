/*
 * Implements the item-master endpoints of the data service: item groups, sub-items, brands,
 * pick-pack lists and items, plus item lookups used when adding sales prices. Almost every
 * endpoint first builds an APIExtendedData context, and stops returning the pre-built error object
 * when that context is null. The Display methods for groups, brands and pick-packs check view
 * permission, run one DataAccess query keyed by enterprise, company and record id, then copy the
 * first row into a model that is returned as JSON. Saves and the remaining displays mostly forward
 * to FABDataService with the matching menu id. Caught exceptions are logged and returned as
 * ServerOrRuntimeError with the method name prefixed to the message.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Items
        /// <summary>
        /// Returns one item group as JSON, or InvalidInput for a null id, ResourceNotFound when the
        /// query yields no rows, or the permission result when view rights are missing. The lookup
        /// is scoped by the caller's enterprise and company plus the ids of that company's parent
        /// chain, and the zero checks below turn a stored ratio of 0 into 1.
        /// </summary>
        public ABServiceRetObject Display_ItemGroup(string id)
        {
            // Starts as a generic error so that any early return before a real result still
            // reports ServerOrRuntimeError.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            if (id == null)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.InvalidInput, "Invalid Input : id");

            ABItemGroup retInfo = new ABItemGroup();
            try
            {
                // On a null context the method returns ret unchanged; ret is the object handed to
                // GetExtendedData and starts as the generic error.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;
                // Replaces ret with the permission result; from here on ret is the object that is
                // filled and returned on success.
                ret = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.MenuItemGroup, AbDocumentRightBasedAction.CanView);
                if (ret.ReturnCode != APIReturnCode.OK)
                    return ret;

                string errmsg = string.Empty;

                // Builds the list of parent company ids, starting from the parent_company_id in
                // the company's general setup, so the query can also find groups owned by parent
                // companies.
                string parent_company_ids = FABDataService.GetRecursiveParentCompany(extended_data, ServerStatic.GetCompanyGeneralSetup(extended_data).parent_company_id);

                // Parameter order must match the Display_ItemGroup query: enterprise, company,
                // group id, then the parent company ids. The last one is ReplaceInQuery, so it is
                // substituted into the query text instead of being bound as a Guid.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ItemGroup, out errmsg, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.ReplaceInQuery, parent_company_ids) });
                if ((string.IsNullOrWhiteSpace(errmsg) == false))
                    return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.ResourceNotFound, "No Record Found");
                // Only the first row is read; any further rows the query returns are ignored.
                DataRow dr = ds.Tables[0].Rows[0];

                retInfo.id = ABConvert.ToString(dr["id"]);
                retInfo.name = ABConvert.ToString(dr["name"]);
                retInfo.description = ABConvert.ToString(dr["description"]);
                // Fills the code configuration of the result from the same row, passed by ref so
                // the helper can write into the field directly.
                FABDataService.DisplayCode(ref retInfo.code_config, dr);
                retInfo.parent_id = ABConvert.ToString(dr["parent_id"]);
                retInfo.predefined = ABConvert.ToBoolean(dr["predefined"]);
                retInfo.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // Foreign-language names are loaded in a separate lookup keyed by the same
                // enterprise, company and group id.
                retInfo.fl_names = FABDataService.GetFLNames(extended_data, ret, extended_data.enterprise_id, extended_data.company_id, id);
                // The binary image is read from the group_image column only when attachments are
                // enabled; otherwise group_image keeps its default.
                if (FABUtilityService.GetAttachmentMode(extended_data) != AbAttachmentMode.NoAttachment)
                    retInfo.group_image = FABDataService.GetAttachmentBinary(extended_data, AbMenuMaster.MenuItemGroup, id, dr["group_image"] as byte[], "");

                // The image URL is built even when attachments are off.
                retInfo.image_url = FABDataService.GetAttachmentURL(extended_data, AbMenuMaster.MenuItemGroup, id, FABDataService.URLType.MasterImageCase, "", "");

                retInfo.item_mode = (AbItemMode)ABConvert.ToInt32(dr["item_mode"]);
                retInfo.type = ABConvert.ToInt32(dr["type"]);
                retInfo.drug_type = (AbItemDrugType)ABConvert.ToInt32(dr["drug_type"]);
                // The Separate_pack_unit column is cast straight to ABUnitOption, so its stored
                // integer must match one of that enum's values.
                retInfo.unit_option = (ABUnitOption)ABConvert.ToInt32(dr["Separate_pack_unit"]);
                retInfo.stock_unit_id = ABConvert.ToString(dr["stock_unit_id"]);
                retInfo.pack_unit_id = ABConvert.ToString(dr["pack_unit_id"]);
                retInfo.stock_vs_pack = ABConvert.ToDouble(dr["stock_vs_pack"]);
                // A ratio of 0 becomes 1; for example a row with stock_vs_pack 0 returns 1, so a
                // later division or multiplication by the ratio keeps quantities unchanged.
                if (retInfo.stock_vs_pack == 0)
                    retInfo.stock_vs_pack = 1;
                retInfo.grand_pack_unit_id = ABConvert.ToString(dr["gpack_unit_id"]);
                retInfo.pack_vs_gpack = ABConvert.ToDouble(dr["pack_vs_gpack"]);
                if (retInfo.pack_vs_gpack == 0)
                    retInfo.pack_vs_gpack = 1;
                retInfo.gst_classification_id = ABConvert.ToString(dr["gst_classification_id"]);
                retInfo.vat_tax_id = ABConvert.ToString(dr["vat_tax_id"]);
                retInfo.rate_per = ABConvert.ToDouble(dr["rate_per"]);
                // rate_per and rate_per_purchase get the same 0 to 1 rule as the unit ratios.
                if (retInfo.rate_per == 0)
                    retInfo.rate_per = 1;
                retInfo.rate_per_purchase = ABConvert.ToDouble(dr["rate_per_purchase"]);
                if (retInfo.rate_per_purchase == 0)
                    retInfo.rate_per_purchase = 1;
                retInfo.markup_per = ABConvert.ToDouble(dr["markup_per"]);
                retInfo.markup_dealer_per = ABConvert.ToDouble(dr["markup_dealer_per"]);
                retInfo.garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(dr["garment_item_type"]);
                retInfo.sales_gl_id = ABConvert.ToString(dr["sales_gl_id"]);
                retInfo.purchase_gl_id = ABConvert.ToString(dr["purchase_gl_id"]);
                retInfo.minimum_level = ABConvert.ToDouble(dr["minimum_level"]);
                retInfo.inventory_gl_id = ABConvert.ToString(dr["inventory_gl_id"]);
                retInfo.batch_wise_inventory = ABConvert.ToBoolean(dr["batch_wise_inventory"]);
                retInfo.batch_wise_rate = ABConvert.ToBoolean(dr["batch_wise_rate"]);
                retInfo.serial_tracking = ABConvert.ToBoolean(dr["serial_tracking"]);
                retInfo.exclude_in_cvss = ABConvert.ToBoolean(dr["exclude_in_cvss"]);
                retInfo.input_dimension = ABConvert.ToBoolean(dr["input_dimension"]);
                ret.JsonDataTable = ABConvert.ClassToJson(retInfo);
                // ret still carries the permission-check result, so ReturnOK is applied to it
                // after the JSON is attached.
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception exp)
            {
                // The exception is logged with the current method before a ServerOrRuntimeError
                // carrying the message is returned.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: Display_ItemGroup" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Forwards the save to FABDataService under the item-group menu id; is_new_mode picks
        /// insert or update there.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ItemGroup(bool is_new_mode, ABItemGroup item_group)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                return FABDataService.SaveUpdate_ItemGroup(extended_data, AbMenuMaster.MenuItemGroup, is_new_mode, item_group);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_ItemGroup" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Checks only for a null id and a context; the lookup, permission handling and result come
        /// from FABDataService.Display_SubItem, and exceptions from these calls are not caught
        /// here.
        /// </summary>
        public ABServiceRetObject Display_SubItem(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            if (id == null)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.InvalidInput, "Invalid Input : id");

            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
            if (extended_data == null)
                return ret;

            return FABDataService.Display_SubItem(extended_data, id);
        }

        /// <summary>
        /// Forwards to FABDataService.SaveUpdate_SubItem with the MenuSubItem_NEW menu id.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SubItem(bool is_new_mode, ABSubItem sub_item)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                return FABDataService.SaveUpdate_SubItem(extended_data, AbMenuMaster.MenuSubItem_NEW, is_new_mode, sub_item);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_SubItem" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Creates sub-items from pipe-separated strings, always in new mode, one save per entry.
        /// Each entry must hold at least three fields, item_id|id|name; for "I1|S1|Red" the
        /// sub-item gets item_id I1, id S1 and name Red, and any fields after the third are
        /// ignored.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SubItemFromLANRERIA(List<string> sub_item_list)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            // A null or empty list is rejected with ServerOrRuntimeError, not InvalidInput.
            if (sub_item_list == null || sub_item_list.Count <= 0)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.ServerOrRuntimeError, "Invalid Input: sub_item_list");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                string errmsg = string.Empty;

                foreach (string item in sub_item_list)
                {
                    // An entry with fewer than three fields throws when indexed and ends in the
                    // catch block below, which reports the exception text.
                    string item_id = item.Split('|')[0];
                    string id = item.Split('|')[1];
                    string name = item.Split('|')[2];

                    ABSubItem sub_item = new ABSubItem();
                    sub_item.id = id;
                    sub_item.item_id = item_id;
                    sub_item.name = name;
                    // A fresh code config and a single English name equal to the given name are
                    // set, so each sub-item gets these defaults in place of caller-supplied
                    // values.
                    sub_item.code_config = new ABMasterCodeConfig();
                    sub_item.fl_names = new List<AbIFLName> { new AbIFLName(AbLanguage.ENGLISH, name) };
                    sub_item.inactive = false;

                    ret = FABDataService.SaveUpdate_SubItem(extended_data, AbMenuMaster.MenuSubItem_NEW, true, sub_item);
                    // The loop stops at the first failed save and returns that result; entries
                    // before it have already been passed to SaveUpdate_SubItem.
                    if (ret.ReturnCode != APIReturnCode.OK)
                        return ret;
                }

                // Success returns a new OK object with an empty message and no data.
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_SubItemFromLANRERIA" + Environment.NewLine + exp.Message.ToString());
            }
        }

        #endregion Items

        #region Brand

        /// <summary>
        /// Same flow as Display_ItemGroup for a brand: null id gives InvalidInput, then context,
        /// view permission, one query keyed by enterprise, company and brand id, and a copy of the
        /// first row into ABBrand. The query takes no parent company ids.
        /// </summary>
        public ABServiceRetObject Display_Brand(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            if (id == null)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.InvalidInput, "Invalid Input : id");

            ABBrand retInfo = new ABBrand();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;
                ret = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.MenuBrand, AbDocumentRightBasedAction.CanView);
                if (ret.ReturnCode != APIReturnCode.OK)
                    return ret;

                string errmsg = string.Empty;
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Brand, out errmsg, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id) });
                if ((string.IsNullOrWhiteSpace(errmsg) == false))
                    return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.ResourceNotFound, "No Record Found");
                DataRow dr = ds.Tables[0].Rows[0];

                retInfo.id = ABConvert.ToString(dr["id"]);
                retInfo.name = ABConvert.ToString(dr["name"]);
                FABDataService.DisplayCode(ref retInfo.code_config, dr);
                retInfo.salesman_id = ABConvert.ToString(dr["salesman_id"]);
                retInfo.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // The brand's binary image comes from the image_data column, and only when
                // attachments are enabled.
                if (FABUtilityService.GetAttachmentMode(extended_data) != AbAttachmentMode.NoAttachment)
                    retInfo.brand_image = FABDataService.GetAttachmentBinary(extended_data, AbMenuMaster.MenuBrand, id, dr["image_data"] as byte[], "");

                retInfo.image_url = FABDataService.GetAttachmentURL(extended_data, AbMenuMaster.MenuBrand, id, FABDataService.URLType.MasterImageCase, "", "");
                retInfo.fl_names = FABDataService.GetFLNames(extended_data, ret, extended_data.enterprise_id, extended_data.company_id, id);
                ret.JsonDataTable = ABConvert.ClassToJson(retInfo);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: Display_Brand" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Forwards the brand save to FABDataService under the brand menu id.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Brand(bool is_new_mode, ABBrand info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                return FABDataService.SaveUpdate_Brand(extended_data, AbMenuMaster.MenuBrand, is_new_mode, info);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_Brand" + Environment.NewLine + exp.Message.ToString());
            }
        }

        #endregion Brand

        #region PickPack

        /// <summary>
        /// Returns a pick-pack list with its detail lines. Header fields are read from the first
        /// row, and every row, the first included, becomes one detail line, so each row of the
        /// result set carries header columns alongside one detail.
        /// </summary>
        public ABServiceRetObject Display_PickPack(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            if (id == null)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.InvalidInput, "Invalid Input : id");

            ABPickPack retInfo = new ABPickPack();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;
                ret = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.MenuPickPack, AbDocumentRightBasedAction.CanView);
                if (ret.ReturnCode != APIReturnCode.OK)
                    return ret;

                string errmsg = string.Empty;
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.Display_PickPack, out errmsg, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id) });
                if ((string.IsNullOrWhiteSpace(errmsg) == false))
                    return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.ResourceNotFound, "No Record Found");
                DataRow dr = ds.Tables[0].Rows[0];

                // The record id is read from the master_id column here, unlike the id column used
                // by the other displays.
                retInfo.id = ABConvert.ToString(dr["master_id"]);
                retInfo.name = ABConvert.ToString(dr["name"]);
                retInfo.phone_no = ABConvert.ToString(dr["phone_no"]);
                retInfo.email = ABConvert.ToString(dr["email"]);
                retInfo.party_id = ABConvert.ToString(dr["party_id"]);
                retInfo.lot_qty = ABConvert.ToDouble(dr["lot_qty"]);
                retInfo.inactive = ABConvert.ToBoolean(dr["inactive"]);

                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    ABPickPackDetail detailRow = new ABPickPackDetail();
                    // Item and sub-item are stored as id and name pairs read from the row.
                    detailRow.item.SetValue(drow["item_id"], drow["item_name"]);
                    detailRow.sub_item.SetValue(drow["subitem_id"], drow["subitem_name"]);
                    detailRow.pack_qty = ABConvert.ToDouble(drow["pack_qty"]);
                    detailRow.qty = ABConvert.ToDouble(drow["qty"]);
                    // Only a stored 1 maps to true; 0 or any other value, such as another
                    // ABUnitOption value, maps to false.
                    detailRow.pack_unit_applicable = ABConvert.ToInt32(drow["Separate_pack_unit"]) == 1 ? true : false;
                    detailRow.sub_item_applicable = ABConvert.ToInt32(drow["sub_item_applicable"]) == 1 ? true : false;
                    // Unlike Display_ItemGroup, a stock_vs_pack of 0 is passed through unchanged
                    // here.
                    detailRow.stock_vs_pack = ABConvert.ToDouble(drow["stock_vs_pack"]);
                    retInfo.lst_detail.Add(detailRow);
                }
                ret.JsonDataTable = ABConvert.ClassToJson(retInfo);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: Display_PickPack" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Forwards the pick-pack save to FABDataService under the pick-pack menu id.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PickPack(bool is_new_mode, ABPickPack info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                return FABDataService.SaveUpdate_PickPack(extended_data, AbMenuMaster.MenuPickPack, is_new_mode, info);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_PickPack" + Environment.NewLine + exp.Message.ToString());
            }
        }

        #endregion PickPack

        #region Item_v2

        /// <summary>
        /// Forwards to FABDataService.Display_Item with false as its third argument; item_id is not
        /// checked here and there is no catch block.
        /// </summary>
        public ABServiceRetObject Display_Item(string item_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
            if (extended_data == null)
                return ret;

            return FABDataService.Display_Item(extended_data, item_id, false);
        }

        /// <summary>
        /// Forwards to FABDataService.SaveUpdate_Item under the MenuItem_NEW menu id.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Item(bool is_new_mode, AbIItemMaster item_information)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                return FABDataService.SaveUpdate_Item(extended_data, AbMenuMaster.MenuItem_NEW, is_new_mode, item_information);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_Item" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Saves an item from externally supplied data. For a new item, the group, category, unit
        /// and GST classification values are resolved to ids, with company defaults as fallback.
        /// For an existing item, the stored ids and unit ratios replace the incoming ones. In both
        /// cases the sales and purchase ledgers are set from the company's finance defaults.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ItemFromLANRERIA(bool is_new_mode, AbIItemMaster item_information)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                    return ret;

                string errmsg = string.Empty;
                DataRow dr_item = null;


                // An update request whose id is not found is turned into an insert by switching
                // is_new_mode to true, so the same call can create or update.
                if (is_new_mode == false)
                {
                    DataSet ds_item = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemInfoFromLANRERIA, out errmsg, new QueryParamML(ParamTypeML.Guid, item_information.id));
                    if ((string.IsNullOrWhiteSpace(errmsg) == false))
                        return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                    if (ABGeneral.ABConvert.IsEmptyDataSet(ds_item))
                        is_new_mode = true;
                    else
                        dr_item = ds_item.Tables[0].Rows[0];
                }

                if (is_new_mode)
                {
                    // Loads the default masters of all types for the enterprise and company; the
                    // Select calls below pick the first default of each needed type.
                    DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetDefaultMasterAll, out errmsg, new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id));
                    if ((string.IsNullOrWhiteSpace(errmsg) == false))
                        return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                    DataRow[] drs;

                    // A supplied group value is first resolved to an id by GetID; the fallback
                    // below also runs when that resolution leaves it blank.
                    if (string.IsNullOrWhiteSpace(item_information.item_group_id) == false)
                    {
                        item_information.item_group_id = FABImportService.GetID(extended_data, AbMasterListType.ItemGroup, item_information.item_group_id, "", false, "", null, 0, "", "");
                    }

                    if (string.IsNullOrWhiteSpace(item_information.item_group_id))
                    {
                        // GetHashCode on the enum gives its underlying integer, so the filter
                        // reads master_type = that number, and the first matching row supplies the
                        // default id.
                        drs = ds.Tables[0].Select("master_type = " + AbMenuMaster.MenuItemGroup.GetHashCode());
                        if (drs.Length > 0)
                            item_information.item_group_id = ABConvert.ToString(drs[0]["id"]);
                    }

                    if (string.IsNullOrWhiteSpace(item_information.item_category_id) == false)
                    {
                        item_information.item_category_id = FABImportService.GetID(extended_data, AbMasterListType.ItemCategory, item_information.item_category_id, "", false, "", null, 0, "", "");
                    }

                    if (string.IsNullOrWhiteSpace(item_information.item_category_id))
                    {
                        drs = ds.Tables[0].Select("master_type = " + AbMenuMaster.MenuItemCategory.GetHashCode());
                        if (drs.Length > 0)
                            item_information.item_category_id = ABConvert.ToString(drs[0]["id"]);
                    }

                    // Unlike group and category, the unit falls back to the default only when no
                    // value was supplied; if GetID resolves a supplied value to blank, it stays
                    // blank.
                    if (string.IsNullOrWhiteSpace(item_information.stock_unit_id) == false)
                    {
                        item_information.stock_unit_id = FABImportService.GetID(extended_data, AbMasterListType.Unit, item_information.stock_unit_id, "", false, "", null, 0, "", "");
                    }
                    else
                    {
                        drs = ds.Tables[0].Select("master_type = " + AbMenuMaster.MenuUnit.GetHashCode());
                        if (drs.Length > 0)
                            item_information.stock_unit_id = ABConvert.ToString(drs[0]["id"]);
                    }

                    // Any unit option other than No_Pack_Unit makes the pack unit equal to the
                    // stock unit, so new items start with one unit for both.
                    if (item_information.unit_option != ABUnitOption.No_Pack_Unit)
                        item_information.pack_unit_id = item_information.stock_unit_id;

                    // With Different_Grand_Pack_Unit the grand pack unit is also set to the stock
                    // unit.
                    if (item_information.unit_option == ABUnitOption.Different_Grand_Pack_Unit)
                        item_information.grand_pack_unit_id = item_information.stock_unit_id;

                    // The GST classification is only resolved when given; it has no default
                    // fallback, and vat_tax_id is left as supplied.
                    if (string.IsNullOrWhiteSpace(item_information.gst_classification_id) == false)
                    {
                        item_information.gst_classification_id = FABImportService.GetID(extended_data, AbMasterListType.GSTClassification, item_information.gst_classification_id, "", false, "", null, 0, "", "");
                    }
                }
                else
                {
                    // For an existing item, these stored values overwrite whatever the caller
                    // sent, so this path cannot change group, category, units, tax ids or unit
                    // ratios.
                    item_information.item_group_id = ABConvert.ToString(dr_item["group_id"]);
                    item_information.item_category_id = ABConvert.ToString(dr_item["item_category_id"]);
                    item_information.stock_unit_id = ABConvert.ToString(dr_item["stock_unit_id"]);
                    item_information.pack_unit_id = ABConvert.ToString(dr_item["pack_unit_id"]);
                    item_information.grand_pack_unit_id = ABConvert.ToString(dr_item["gpack_unit_id"]);
                    item_information.gst_classification_id = ABConvert.ToString(dr_item["gst_classification_id"]);
                    item_information.vat_tax_id = ABConvert.ToString(dr_item["vat_tax_id"]);
                    item_information.stock_vs_pack = ABConvert.ToDouble(dr_item["stock_vs_pack"]);
                    item_information.pack_vs_gpack = ABConvert.ToDouble(dr_item["pack_vs_gpack"]);
                }

                // Sales and purchase ledgers always come from the company finance setup defaults,
                // overriding any caller values on both paths.
                item_information.sales_gl_id = ServerStatic.GetCompanyFinanceSetup(extended_data).GetDefaultLedger(ABDefaultLedger.Sales_Account).id;
                item_information.purchase_gl_id = ServerStatic.GetCompanyFinanceSetup(extended_data).GetDefaultLedger(ABDefaultLedger.Purchase_Account).id;

                // is_new_mode may have been switched to true above, so an unknown id is saved as a
                // new item.
                ret = FABDataService.SaveUpdate_Item(extended_data, AbMenuMaster.MenuItem_NEW, is_new_mode, item_information);

                return ret;
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: SaveUpdate_ItemFromLANRERIA" + Environment.NewLine + exp.Message.ToString());
            }
        }

        #endregion Item_v2

        #region (For Sales Price Add)

        /// <summary>
        /// Searches up to 50 items by name or salt in the static database, ordered by name, without
        /// building a request context or checking permission. A blank search value gives
        /// InvalidInput, and no match gives OK with no data.
        /// </summary>
        public ABServiceRetObject GetItemForSalt(string search_value, AbItemSaltSearchOption search_option)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            if (string.IsNullOrWhiteSpace(search_value))
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : search_value");
            try
            {
                string errmsg = string.Empty;
                string filter = "";
                // Each backslash and single quote is doubled before the value is placed between
                // the quotes of a LIKE pattern; % and _ pass through unchanged and keep their LIKE
                // meaning.
                string safe_value = search_value.Replace("\\", "\\\\").Replace("'", "''");
                if (search_option == AbItemSaltSearchOption.ItemName)
                    filter = filter + " and name like '%" + safe_value + "%'";
                else if (search_option == AbItemSaltSearchOption.Salt)
                    filter = filter + " and ifnull(salt, '') like '%" + safe_value + "%'";
                else if (search_option == AbItemSaltSearchOption.Salt_for_Item)
                    filter = filter + " and salt in (Select salt from mst_item where name like '%" + safe_value + "%' ) ";


                // The WHERE 1=1 lets each filter start with "and"; an unrecognised search_option
                // leaves the filter empty and returns the first 50 items by name.
                DataSet ds = FABDataService.GetMisc(null, "Select id, name, group_name, category, salt, mrp " +
                    " from mst_item " +
                    " where 1=1 " + filter +
                    " order by name " +
                    " limit 50", DatabaseType.Static, out errmsg, true);

                if ((string.IsNullOrWhiteSpace(errmsg) == false))
                    return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, errmsg);
                // An empty result is reported as OK with an empty message, not as
                // ResourceNotFound.
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "API: GetItemForSalt" + Environment.NewLine + exp.Message.ToString());
            }
        }


        /// <summary>
        /// Forwards all voucher, party, location and rate parameters unchanged to
        /// FABDataService.GetItemInfo once a context exists.
        /// </summary>
        public ABServiceRetObject GetItemInfo(string item_id, int gst_type, string location_id, string party_id, string warehouse_id, string voucher_id, string voucher_date, AbMenuMaster vtype, string process_id, string pos_party_id, int is_return, string to_location_id, string rate_category_id, AbGetItemInfoCallingFrom calling_from)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
            if (extended_data == null)
                return ret;

            return FABDataService.GetItemInfo(extended_data, item_id, gst_type, location_id, party_id, warehouse_id, voucher_id, voucher_date, vtype, process_id, pos_party_id, is_return, to_location_id, rate_category_id, calling_from);
        }

        /// <summary>
        /// Forwards the sub-item lookup to FABDataService.GetSubItemInfo once a context exists.
        /// </summary>
        public ABServiceRetObject GetSubItemInfo(string item_id, string subitem_id, int gst_type, string party_id, string voucher_id, string voucher_date, AbMenuMaster vtype, string pos_party_id, int is_return, string rate_category_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ServerOrRuntimeError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
            if (extended_data == null)
                return ret;

            return FABDataService.GetSubItemInfo(extended_data, item_id, subitem_id, gst_type, party_id, voucher_id, voucher_date, vtype, pos_party_id, is_return, rate_category_id);
        }
        /// <summary>
        /// Calls FABDataService.GetItemInfoJobber directly, without creating a request context
        /// first.
        /// </summary>
        public ABServiceRetObject GetItemInfoJobber(string item_id, string location_id, string party_id, string warehouse_id, string voucher_id, string voucher_date, AbMenuMaster vtype)
        {
            return FABDataService.GetItemInfoJobber(item_id, location_id, party_id, warehouse_id, voucher_id, voucher_date, vtype);
        }

        #endregion (For Sales Price Add)
    }
}
