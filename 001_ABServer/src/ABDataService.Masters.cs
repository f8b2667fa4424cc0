/*
 * Provides the service endpoints for several master records (item unit, item attribute, item
 * master attribute, sub item master attribute, item category, transporter), a serial number helper
 * and a stock balance import. Each Display endpoint follows the same path: it gets the caller's
 * extended data, checks the Display right for its menu, runs a query scoped by enterprise, company
 * and id, copies the first row into a DTO and returns it as JSON. The SaveUpdate endpoints only
 * resolve the extended data here and pass it to FABDataService. Every endpoint catches exceptions,
 * logs them and returns an Error result that names the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Net.Http;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using ABGeneral;
using SendGrid;
using SendGrid.Helpers.Mail;
namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Item Unit
        /// <summary>
        /// Returns one item unit as JSON in the generic single line DTO, reusing its fields:
        /// full_name goes to description, uqc to misc1 and decimal_digit to sequence. A null id
        /// gives InvalidInput, an empty result gives NoRecordFound, and any exception gives Error.
        /// </summary>
        public ABServiceRetObject Display_ItemUnit(string id)
        {
            // retobj starts as a generic error. It is handed to GetExtendedData and returned when
            // no extended data comes back, so that path never reports OK unless the call itself
            // changes retobj.
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Only null is rejected here. An empty or malformed id still reaches the query as a
            // Guid parameter.
            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                #region Authentication
                // xd carries the enterprise_id and company_id that scope both the permission check
                // and the query below.
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                // The permission result replaces retobj. When it is OK, this same object later
                // receives the JSON and is returned.
                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.ItemUnit, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                // The parameters are positional and must stay in the order enterprise, company, id
                // to match the query chosen by the subtype.
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayItemUnit, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                // The error message is checked before the data set, so a failed query reports its
                // message rather than NoRecordFound.
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                // Only the first row is read. Any further rows the query returns are ignored.
                DataRow dr = ds.Tables[0].Rows[0];

                // The id passes through a Guid conversion, so it is returned in standard Guid text
                // form, not as the raw column text.
                master.id = ABConvert.ToGuid(dr["id"]).ToString();
                master.name = ABConvert.ToString(dr["name"]);
                master.description = ABConvert.ToString(dr["full_name"]);
                master.misc1 = ABConvert.ToString(dr["uqc"]);
                
                // DisplayCode fills code_config from the same row. Because it is passed by ref,
                // code_config must stay a field and not become a property.
                FABDataService.DisplayCode(ref master.code_config, dr);

                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // The unit's decimal digit count is returned in the sequence field, so clients
                // read it from there.
                master.sequence = ABConvert.ToInt32(dr["decimal_digit"]);
                #endregion

                // ReturnOK is applied to the object that passed the permission check, now carrying
                // the serialized DTO.
                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                // The caught exception is logged, and its message is returned together with the
                // endpoint name, so the caller sees the failure text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_ItemUnit" + System.Environment.NewLine + e.Message.ToString());
            }
        }

        #endregion
        
        #region Item Attribute
        /// <summary>
        /// Resolves the caller's extended data and passes it, with is_new_mode and the DTO
        /// unchanged, to FABDataService.SaveUpdate_ItemAttribute, adding null as the last argument.
        /// No permission check is made in this method itself.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ItemAttribute(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion
                
                return FABDataService.SaveUpdate_ItemAttribute(xd, is_new_mode, master, null);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_ItemAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item attribute, shaped like Display_ItemUnit. sequence is read from its own
        /// column, and parent holds the owning item's id.
        /// </summary>
        public ABServiceRetObject Display_ItemAttribute(string id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.ItemAttribute, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayItemAttribute, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(dr["id"]).ToString();
                master.name = ABConvert.ToString(dr["name"]);

                FABDataService.DisplayCode(ref master.code_config, dr);

                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                master.sequence = ABConvert.ToInt32(dr["sequence"]);
                // parent is taken as plain column text, not normalized through a Guid conversion
                // as id is.
                master.parent = ABConvert.ToString(dr["item_id"]);
                #endregion

                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_ItemAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Item Master Attribute
        /// <summary>
        /// Resolves the extended data and delegates to
        /// FABDataService.SaveUpdate_ItemMasterAttribute with null as the last argument. No
        /// permission check is made here.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ItemMasterAttribute(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion
                
                return FABDataService.SaveUpdate_ItemMasterAttribute(xd, is_new_mode, master, null);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_ItemMasterAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item master attribute with id, name, sequence, code configuration and
        /// inactive flag, using the same auth, query and mapping steps as the other Display
        /// endpoints.
        /// </summary>
        public ABServiceRetObject Display_ItemMasterAttribute(string id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.ItemMasterAttribute, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayItemMasterAttribute, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(dr["id"]).ToString();
                master.name = ABConvert.ToString(dr["name"]);
                master.sequence = ABConvert.ToInt32(dr["sequence"]);

                FABDataService.DisplayCode(ref master.code_config, dr);

                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                #endregion

                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_ItemMasterAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Sub Item Master Attribute
        /// <summary>
        /// Resolves the extended data and delegates to
        /// FABDataService.SaveUpdate_SubItemMasterAttribute with null as the last argument. No
        /// permission check is made here.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SubItemMasterAttribute(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion
                
                return FABDataService.SaveUpdate_SubItemMasterAttribute(xd, is_new_mode, master, null);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_SubItemMasterAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one sub item master attribute. It differs from Display_ItemMasterAttribute only
        /// in the menu used for the right check and in the query subtype.
        /// </summary>
        public ABServiceRetObject Display_SubItemMasterAttribute(string id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.SubItemMasterAttribute, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplaySubItemMasterAttribute, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(dr["id"]).ToString();
                master.name = ABConvert.ToString(dr["name"]);
                master.sequence = ABConvert.ToInt32(dr["sequence"]);

                FABDataService.DisplayCode(ref master.code_config, dr);

                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                #endregion

                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_SubItemMasterAttribute" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Item Category
        /// <summary>
        /// Resolves the extended data and delegates to FABDataService.SaveUpdate_ItemCategory.
        /// Unlike the attribute save endpoints, it passes no fourth argument.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ItemCategory(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion
                
                return FABDataService.SaveUpdate_ItemCategory(xd, is_new_mode, master);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_ItemCategory" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item category, adding image data and an image URL to the usual id, name,
        /// code and inactive fields.
        /// </summary>
        public ABServiceRetObject Display_ItemCategory(string id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.ItemCategory, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayItemCategory, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(dr["id"]).ToString();
                master.name = ABConvert.ToString(dr["name"]);

                FABDataService.DisplayCode(ref master.code_config, dr);

                master.inactive = ABConvert.ToBoolean(dr["inactive"]);

                // The image bytes are loaded only when an attachment mode is set. The as cast
                // yields null when the column holds DBNull or a value that is not a byte array.
                // The URL on the next line is built in every case.
                if (FABUtilityService.GetAttachmentMode(xd) != AbAttachmentMode.NONE) master.image_data = FABDataService.GetAttachmentBinary(xd, (AbMenuMaster)FAB.ItemCategory, id, dr["image_data"] as byte[], "");
                master.image_url = FABDataService.GetAttachmentURL(xd, (AbMenuMaster)FAB.ItemCategory, id, FABDataService.URLType.MasterImageCase, "", "");
                #endregion

                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_ItemCategory" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Serial No. Automation
        /// <summary>
        /// Returns the serial prefix for an item and the next serial number to use after the ones
        /// already stored under that prefix. No permission check is made here.
        /// </summary>
        public ABServiceRetObject GetSerialNoItemBased(string item_id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (item_id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            // An id that is not a valid Guid is not an error. It returns OK with a message and no
            // JSON data.
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.OK, "item_id is blank");

            // If the item row is not found, obj is serialized with its defaults, because prefix
            // and start_from are only set inside the found branch.
            AbISerialAutoGenerateInfo obj = new AbISerialAutoGenerateInfo();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion

                string error_msg = string.Empty;

                #region Get Data
                // The item is filtered by enterprise and id only, not by company.
                DataSet ds1 = FABDataService.GetMisc(xd, "select barcode, barcode_prefix " +
                    " from mst_item " +
                    " where enterprise_id = '" + xd.enterprise_id + "' and id = '" + item_id + "'", DatabaseType.Online, out error_msg, true);
                // The IsNotValidDataSet result is negated, so the branch runs only when the item
                // row exists.
                if (!AbValidateData.IsNotValidDataSet(ds1))
                {
                    DataRow dr1 = ds1.Tables[0].Rows[0];
                    obj.item_prefix = ABConvert.ToString(dr1["barcode_prefix"]);
                    // A blank barcode_prefix falls back to the barcode itself as the prefix.
                    if (string.IsNullOrWhiteSpace(obj.item_prefix)) obj.item_prefix = ABConvert.ToString(dr1["barcode"]);

                    // 1 is the default kept when the prefix is blank or the max query returns no
                    // usable data set.
                    obj.start_from = 1;

                    #region Check For Max Item Serial
                    if (!string.IsNullOrWhiteSpace(obj.item_prefix))
                    {
                        // MySQL substring is 1-based, so Length + 1 starts right after the prefix.
                        // For prefix "AB" (length 2), "AB10" is read from position 3 as "10". The
                        // LIKE filter limits rows to values that begin with the escaped prefix.
                        DataSet ds2 = FABDataService.GetMisc(xd, "select max(cast(substring(value_1, " + (obj.item_prefix.Length + 1) + ") as unsigned)) as value_1 " +
                        " from tr_multi_detail " +
                        " where enterprise_id = '" + xd.enterprise_id + "' and item_id = '" + item_id + "' and value_1 like '" + MySqlHelper.EscapeString(obj.item_prefix) + "%'", DatabaseType.Online, out error_msg, true);
                        if (!AbValidateData.IsNotValidDataSet(ds2))
                        {
                            string max_item_serial = ABConvert.ToString(ds2.Tables[0].Rows[0]["value_1"]);
                            // The next serial is the highest number after the prefix among the
                            // stored serials, plus one. For example, with prefix "AB" and stored
                            // serials "AB9" and "AB10", the database strips the prefix and takes
                            // the maximum as a number, 10, so start_from becomes 11.
                            obj.start_from = ABConvert.ToInt32(max_item_serial) + 1;
                        }
                    }
                    #endregion
                }
                #endregion

                // error_msg is an out argument, so it holds the result of whichever GetMisc call
                // ran last. It is checked only after both queries.
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                retobj.JsonDataTable = ABConvert.ClassToJson(obj);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetSerialNoItemBased" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Update Stock Balance
        /// <summary>
        /// Imports stock balances from a JSON table with BranchID, ABItemID, ABSubItemID and
        /// Balance columns. Each branch is mapped to a company. For each company, one batch deletes
        /// its opening stock and inserts one stock row per input row of its branches.
        /// </summary>
        public ABServiceRetObject UpdateStockBalanceFromLANRERIA(string dt_json)
        {
            // Input is validated before authentication. Blank JSON, or JSON that does not convert
            // to a table, gives InvalidInput.
            if (string.IsNullOrWhiteSpace(dt_json)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : dt_json");
            
            DataTable dt = ABConvert.JsonToDataTable(dt_json);
            if (dt == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : dt_json");

            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                // The result maps branch ids to company ids for the enterprise, through its
                // lanreria_branch_id and company_id columns.
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyIDForLANRERIABranchID, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                #endregion

                #region Get LANRERIA data branch wise
                Dictionary<string, DataRow[]> dict = new Dictionary<string, DataRow[]>();

                foreach (DataRow drow in dt.Rows)
                {
                    string lanreria_branch_id = ABConvert.ToString(drow["BranchID"]);
                    // Rows whose branch has no mapped company are skipped without error, so their
                    // balances are not imported.
                    DataRow[] comp_rows = ds.Tables[0].Select("lanreria_branch_id = '" + lanreria_branch_id + "'");
                    if (comp_rows == null || comp_rows.Length <= 0) continue;

                    string company_id = ABConvert.ToString(comp_rows[0]["company_id"]);
                    // If two branches map to the same company, the rows of the later branch are
                    // appended to those already stored. Repeated rows of an already stored branch
                    // are skipped here, because the first visit already collected all of them.
                    if (dict.ContainsKey(company_id) == false)
                    {
                        // Example: input rows B1, B1, B2 with B1 and B2 both mapping to company
                        // C1. The first B1 row stores both B1 rows under C1, the second is
                        // skipped, and B2 then appends its row, leaving three rows for C1.
                        dict.Add(company_id, dt.Select("BranchID = '" + lanreria_branch_id + "'")); // all data against single branch
                    }
                    else if (!dict[company_id].Any(r => ABConvert.ToString(r["BranchID"]) == lanreria_branch_id))
                    {
                        dict[company_id] = dict[company_id].Concat(dt.Select("BranchID = '" + lanreria_branch_id + "'")).ToArray();
                    }
                }
                #endregion

                #region Get Opening Details
                // Item info supplies each item's unit_id, matched by item_id during the inserts.
                DataSet dsItem = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemInfoAtOpeningFromLANRERIA, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                #endregion

                #region Delete Opening Stock Company Wise
                // failed_ret keeps the most recent failure. A failing company does not stop the
                // others, and OK is returned only when every company passes both the right check
                // and the save. With no mapped companies, nothing is written and OK is returned.
                ABServiceRetObject failed_ret = null;
                foreach (string company_id in dict.Keys)
                {
                    // xd is switched to each company in turn so that the user's rights are
                    // checked and SetData runs in that company's context. After the loop, xd is
                    // left holding the last company processed.
                    xd.company_id = company_id;
                    // The Add right on OpeningStock is checked separately for each company, under
                    // that company's id.
                    retobj = FABConfigurationService.CheckForUserPermission(xd, AbMenuMaster.OpeningStock, AbDocumentRightBasedAction.Add);
                    if (retobj.ReturnCode != APIReturnCode.OK) { failed_ret = retobj; continue; }

                    #region GenerateSQL for Delete
                    string sql_append = "";
                    
                    List<SetDataInfo> qinfo_list = new List<SetDataInfo>();
                    // The delete is queued first, so it comes before the inserts in the same list
                    // passed to SetData.
                    qinfo_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtOpeningStock,
                        new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, sql_append)));
                    #endregion

                    #region Save in Company
                    // One new document number per company is shared by all of that company's
                    // inserted rows.
                    string doc_no = Guid.NewGuid().ToString();
                    // Every inserted row uses the same fixed constant date, not the current date.
                    string doc_date = ABConvert.ToDateTimeString(new DateTime(2010, 1, 1));

                    foreach (DataRow drow in dict[company_id])
                    {
                        // Each stock row gets its own new id.
                        Guid insert_guid = Guid.NewGuid();
                        // Input rows whose item is missing from the item info are skipped. The
                        // unit is taken from the first matching info row.
                        DataRow[] info = dsItem.Tables[0].Select("item_id = '" + ABConvert.ToGuid(drow["ABItemID"]) + "'");
                        if (info == null || info.Length <= 0) continue;

                        #region GenerateSQL for ET_Stock Insert
                        // The parameters are positional and must match the SaveEtStock query
                        // exactly. The input row supplies the item, the sub item and the Balance
                        // quantity, and DateTime.Now is taken once per row.
                        qinfo_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStock,
                            new QueryParamML(ParamTypeML.Guid, insert_guid.ToString()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, company_id),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Int, ((AbMenuMaster)FABJVDocCase.OpeningStockFromLANRERIA).GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, doc_no),
                            new QueryParamML(ParamTypeML.String, "001"),
                            new QueryParamML(ParamTypeML.Date, doc_date),
                            new QueryParamML(ParamTypeML.Guid, drow["ABItemID"]),
                            new QueryParamML(ParamTypeML.Guid, info[0]["unit_id"]),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Decimal, drow["Balance"]),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.String, "opening stock from lanreria"),
                            new QueryParamML(ParamTypeML.Int, 1),
                            new QueryParamML(ParamTypeML.Guid, drow["ABSubItemID"]),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.String, ""),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.String, "001"),
                            new QueryParamML(ParamTypeML.Date, doc_date),
                            new QueryParamML(ParamTypeML.Decimal, 0),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Guid, "")));
                        #endregion
                    }
                    #endregion

                    // Each company's delete and inserts go in one SetData call. Its failure is
                    // recorded, and the loop goes on to the next company.
                    retobj = DataAccess.SetData(xd, qinfo_list);
                    if (retobj.ReturnCode != APIReturnCode.OK) failed_ret = retobj;
                }
                #endregion

                // Returns the last recorded failure if there was one, otherwise a plain OK.
                return failed_ret ?? new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateStockBalanceFromLANRERIA" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region Transporter
        /// <summary>
        /// Returns one transporter with GST number, website, predefined flag and the fl_names list.
        /// Unlike the item Display endpoints, id is returned as raw column text, not passed through
        /// a Guid conversion.
        /// </summary>
        public ABServiceRetObject Display_Transporter(string id)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");

            AbITransporter master = new AbITransporter();
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;

                retobj = FABConfigurationService.CheckForUserPermission(xd, (AbMenuMaster)FAB.Transporter, AbDocumentRightBasedAction.Display);
                if (retobj.ReturnCode != APIReturnCode.OK) return retobj;
                #endregion

                #region Get Data
                string error_msg = string.Empty;
                DataSet ds = DataAccess.GetData(xd, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstTransporter, out error_msg,
                    new QueryParamML(ParamTypeML.Guid, xd.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, xd.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error_msg)) return new ABServiceRetObject(APIReturnCode.Error, error_msg);

                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToString(dr["id"]);
                master.name = ABConvert.ToString(dr["name"]);
                master.gst_no = ABConvert.ToString(dr["gst_no"]);
                master.website_url = ABConvert.ToString(dr["website_url"]);

                FABDataService.DisplayCode(ref master.code_config, dr);

                master.predefined = ABConvert.ToBoolean(dr["predefined"]);
                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                
                // fl_names is loaded by a separate call that also receives retobj, scoped by the
                // same enterprise, company and transporter id.
                master.fl_names = FABDataService.GetFLNames(xd, retobj, xd.enterprise_id, xd.company_id, id);
                #endregion

                retobj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_Transporter" + System.Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Resolves the extended data and delegates to FABDataService.SaveUpdate_Transporter. On an
        /// exception, the error text also holds the serialized transporter data.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Transporter(bool is_new_mode, AbITransporter transporter)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                #region Authentication
                APIExtendedData xd = APIExtendedData.GetExtendedData(retobj, false);
                if (xd == null) return retobj;
                #endregion
                
                return FABDataService.SaveUpdate_Transporter(xd, is_new_mode, transporter);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Transporter : Data: " + ABConvert.ClassToJson(transporter) + System.Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Passes the id straight to FABDataService.Display_TaxCode, with no extended data lookup,
        /// permission check or exception handling in this method.
        /// </summary>
        public ABServiceRetObject Display_TaxCode(string id)
        {
            return FABDataService.Display_TaxCode(id);
        }
    }
}
