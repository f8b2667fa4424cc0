/*
 * Serves location, common-master, state and territory records, bulk email and bulk delete of
 * vouchers and masters, and approval, rejection and posting lists. Most methods follow one path:
 * start with an Error result, resolve the caller's APIExtendedData, sometimes check the user's
 * right for a menu type and action, then query through DataAccess or hand off to FABDataService.
 * Each DataAccess query takes the caller's enterprise_id and company_id as its first two
 * parameters, so every read is limited to that enterprise and company. Successful reads are turned
 * into JSON on the result and wrapped with AbGeneralFunction.ReturnOK. Methods with a try block
 * log any exception through ABLogger and return an Error result whose message starts with the API
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    /// <summary>
    /// Represents the ABDataService class.
    /// </summary>
    public partial class ABDataService : IABDataService
    {
        // This API is for getting the information of a location
        #region GetLocationInfo()

        /// <summary>
        /// This API is for getting the information of a location.
        /// </summary>
        /// <param name="location_id"> The Location ID </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject GetLocationInfo(string location_id)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // A null id is rejected as invalid input before any other work. The GUID format check
            // runs only after that, so the two cases give different return codes.
            if (location_id == null)
            return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : location_id");
            if (!AbValidateData.IsValidGUID(location_id))
            return new ABServiceRetObject(APIReturnCode.OK, "location_id is blank");            
            AbILocationInformation location_data = new AbILocationInformation();
            // return_data starts with the Error code and is passed into GetExtendedData. When that
            // call yields null, the same object is returned unchanged, so whatever GetExtendedData
            // wrote on it reaches the caller.
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                // update data
                string qs = string.Empty;
                // The load is delegated to FABDataService, which reports a failure through the out
                // string qs rather than by throwing. Any non-blank qs is returned to the caller as
                // the Error message.
                location_data = FABDataService.Display_Location(extended_data, location_id, out qs);

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // return data
                return_data.JsonDataTable = ABConvert.ClassToJson(location_data);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                // No extended data is in scope inside the catch, so null is passed to the logger
                // along with the current method and the exception message.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: GetLocationInfo" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion

        // This API is for displaying the information of a location
        #region Display_Location()

        /// <summary>
        /// This API is for displaying the information of a location.
        /// </summary>
        /// <param name="location_id"> The Location ID </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject Display_Location(string location_id)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // Same guard order as GetLocationInfo: null is invalid input, and a value that fails
            // the GUID check returns early before the extended data is fetched.
            if (location_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : location_id");
            if (!AbValidateData.IsValidGUID(location_id))
                return new ABServiceRetObject(APIReturnCode.OK, "location_id is blank");            
            AbILocationInformation location_data = new AbILocationInformation();
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                // update data
                string qs = string.Empty;
                // Loads the location through the same FABDataService call as GetLocationInfo, so
                // both APIs return the same JSON shape for the same id.
                location_data = FABDataService.Display_Location(extended_data, location_id, out qs);

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // return data
                return_data.JsonDataTable = ABConvert.ClassToJson(location_data);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: Display_Location" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion

        #region SaveUpdate_Location()

        /// <summary>
        /// Saves and Update the values into the Location table.
        /// </summary>
        /// <param name="is_new_mode"> Indicate that the Mode is New or not </param>
        /// <param name="location_information"> The Location Information </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject SaveUpdate_Location(bool is_new_mode, AbILocationInformation location_information)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // Does no checks of its own on is_new_mode or location_information. Validation, the
            // save itself and the returned result all come from
            // FABDataService.SaveUpdate_Location.
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                // return data
                return FABDataService.SaveUpdate_Location(extended_data, is_new_mode, location_information);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: SaveUpdate_Location" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion

        // This API is Save and Update the values into Common Master table
        #region SaveUpdate_CommonMaster()

        /// <summary>
        /// This API is Save and Update the values into Common Master table
        /// </summary>
        /// <param name="is_new_mode"> Indicate that the Mode is New or not </param>
        /// <param name="master">  Represents the AbISingleLineMaster object </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject SaveUpdate_CommonMaster(bool is_new_mode, AbISingleLineMaster master)
        {
            // Like SaveUpdate_Location, this is a thin wrapper. It only resolves the extended data
            // and returns the FABDataService result unchanged.
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                // return data
                return FABDataService.SaveUpdate_CommonMaster(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: SaveUpdate_CommonMaster" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion

        // This API is displaying common Master values.
        #region Display_CommonMaster()

        /// <summary>
        ///  This API is displaying common Master values.
        /// </summary>
        /// <param name="master_type"> The Master Type (Product Hierarchy, Product Category1..) </param>
        /// <param name="id"> The Id </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject Display_CommonMaster(AbMenuMaster master_type, string id)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // Only null is rejected here. The id is not checked as a GUID because some master
            // types look it up as a plain string (see the branch below).
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : id");
            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                // check for user permission
                return_data = FABConfigurationService.CheckForUserPermission(extended_data, master_type, AbDocumentRightBasedAction.DisplayMaster);
                if (return_data.ReturnCode != APIReturnCode.OK) return return_data;

                // update data
                string qs = string.Empty;

                DataSet dsAddress = null;

                // The two customer-care ticket master types are read with their own query, which
                // takes the master type as an int and the id as a raw string. Every other type
                // uses the common query with the id converted to a Guid.
                if (master_type == AbMenuMaster.CustomerCareTicketStatus || master_type == AbMenuMaster.CustomerCareTicketCategory)
                {
                    dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayCommonMasterCustomerCareTicketStatus, out qs,
                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                    new QueryParamML(ParamTypeML.Int, (int)master_type, 0),
                    new QueryParamML(ParamTypeML.String, id, 0)
                    );
                }
                else
                {
                    dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayCommonMaster, out qs,
                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(id), 0)
                    );
                }

                // Check order matters. A query error in qs comes first, then an empty result set
                // becomes NoDataFound. Only after both can the code safely index
                // Tables[0].Rows[0].
                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.NoDataFound, "No Record Found");
                // Only the first row is used. If the query returns more than one row, the rest are
                // ignored.
                DataRow row = dsAddress.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(row["id"]).ToString();
                master.name = ABConvert.ToString(row["name"]);
                // code_config is passed by ref, so DisplayCode fills the master's code settings
                // directly from the same row's columns.
                FABDataService.DisplayCode(ref master.code_config, row);
                master.inactive = ABConvert.ToBoolean(row["inactive"]);
                // return data
                return_data.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                // Along with the message, the log entry records the master type's hash code and
                // the requested id, so the failing record can be found.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message + " MasterType: " + master_type.GetHashCode() + " ID: " + id);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: Display_CommonMaster" + Environment.NewLine + @ex.Message);
            }

        }
        #endregion

        // This API is sending voucher with bulk email.
        #region TransactionBulkEmail()

        /// <summary>
        /// This API is sending voucher with bulk email.
        /// </summary>
        /// <param name="vtype"> The Menu Type Value </param>
        /// <param name="voucher_ids"> The Voucher IDs </param>
        /// <param name="called_from"> Indication by whom the API is calling. Called_from = Mobile / Web </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject TransactionBulkEmail(AbMenuMaster vtype, string voucher_ids, ABCalledFrom called_from)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // ABConvert.ToString is applied before the whitespace test, so null, empty and blank
            // lists are all rejected as invalid input.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(voucher_ids))) return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : voucher_ids");
            // Single quotes are stripped before the list is split on commas. For example,
            // "'a','b'" becomes "a,b" and then the ids a and b.
            voucher_ids = voucher_ids.Replace("'", "");
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                // update data
                string[] arrIds = voucher_ids.Split(',');
                // Each id is handed to ABEmailUtility one at a time, with AbMenuMaster.Undefined
                // as the last argument. There is no permission check here, unlike the bulk
                // deletes.
                foreach (string voucher_id in arrIds)
                {
                    ABEmailUtility.SendVoucherEmailSMS(extended_data, vtype, voucher_id, called_from, AbMenuMaster.Undefined);
                }
                // return data
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                // The error message includes the voucher type and the full, quote-stripped id list
                // so the failing batch can be identified.
                return new ABServiceRetObject(APIReturnCode.Error, @"API: TransactionBulkEmail" + Environment.NewLine + @ex.Message.ToString() + " VType: " + vtype.ToString() + ", voucher_ids = " + voucher_ids);
            }

        }
        #endregion

        // This API is deleting the list of document of Tranaction
        #region TransactionBulkDelete()

        /// <summary>
        /// This API is deleting the list of document of Tranaction.
        /// </summary>
        /// <param name="vtype"> The Menu Type Value </param>
        /// <param name="voucher_ids"> The Voucher IDs </param>
        /// <param name="remark"> The remarks </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject TransactionBulkDelete(AbMenuMaster vtype, string voucher_ids, string remark)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // Both the id list and a non-blank remark are required. The remark is later passed to
            // every Delete_Document call.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(voucher_ids))) return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : voucher_ids");
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(remark))) return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : remark");
            // Quotes and backslashes are removed because the list is later wrapped into a quoted,
            // comma-separated literal. For example, a,b becomes 'a','b'.
            voucher_ids = voucher_ids.Replace("'", "").Replace("\\", "");
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                // check for user permission
                return_data = FABConfigurationService.CheckForUserPermission(extended_data, vtype, AbDocumentRightBasedAction.Delete);
                // A denied delete permission ends the whole batch before any voucher is touched.
                if (return_data.ReturnCode != APIReturnCode.OK) return return_data;


                // Maps voucher id (vid) to voucher number (vno), so failures can be reported by
                // the number a user recognises rather than by the id.
                Dictionary<string, string> dicVIDVNO = new Dictionary<string, string>();
                string qs = string.Empty;
                // The ReplaceInQuery parameter is built by joining the ids with ','. For example,
                // x,y,z becomes 'x','y','z', which fills an IN-style list in the query.
                DataSet dsVNOs = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetVoucherNumberFromIDs, out qs,
                                                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                      new QueryParamML(ParamTypeML.Int, (int)vtype, 0),
                                                      new QueryParamML(ParamTypeML.ReplaceInQuery, "'" + voucher_ids.Replace(",", "','") + "'", 0)
                                                       );
                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // When the lookup returns no valid data, the map stays empty and every failure is
                // reported by its raw id instead.
                if (!AbValidateData.IsNotValidDataSet(dsVNOs))
                {
                    foreach (DataRow rowVNO in dsVNOs.Tables[0].Rows)
                    {
                        string vid = ABConvert.ToString(rowVNO["vid"]);
                        // Only the first vno per vid is kept. Repeated rows for the same id are
                        // skipped, so Add cannot throw on a duplicate key.
                        if (!dicVIDVNO.ContainsKey(vid))
                        {
                            dicVIDVNO.Add(vid, ABConvert.ToString(rowVNO["vno"]));
                        }
                    }
                }
                // The ids are split again from the same cleaned string. The lookup map above is
                // keyed by each split piece exactly as written, before any trimming.
                string[] arrIds = voucher_ids.Split(',');

                DataTable dtFail = new DataTable();
                foreach (string voucher_id in arrIds)
                {
                    String voucher_no_for_displaying = String.Empty;

                    // Picks the label for fail reports: the voucher number when the lookup found
                    // one, otherwise the id itself.
                    if (dicVIDVNO.ContainsKey(voucher_id))
                    {
                        voucher_no_for_displaying = dicVIDVNO[voucher_id];
                    }
                    else
                    {
                        voucher_no_for_displaying = voucher_id;
                    }
                    // Each id is trimmed before deletion, so spaces after commas do not reach
                    // Delete_Document. A failed delete does not stop the loop.
                    return_data = FABDataService.Delete_Document(vtype, voucher_id.Trim(), remark, false);
                    // Only non-OK results are collected in dtFail, one row per failed id with its
                    // display label and the delete's message.
                    if (return_data.ReturnCode != APIReturnCode.OK)
                    {
                        AbGeneralFunction.AddInFail(dtFail, 0, voucher_no_for_displaying, return_data.Message);
                    }
                }
                // The JSON list of failures is attached only when at least one delete failed. The
                // result is then wrapped with ReturnOK either way, so callers must read
                // JsonDataTable to see partial failures.
                if (dtFail.Rows.Count > 0) return_data.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: TransactionBulkDelete" + Environment.NewLine + @ex.Message);
            }

        }
        #endregion

        // This API is deleting the list of document of master
        #region MasterBulkDelete()

        /// <summary>
        /// This API is deleting the list of document of master
        /// </summary>
        /// <param name="mastertype"> The Master type </param>
        /// <param name="master_ids"> The Master IDs </param>
        /// <param name="remark"> The remarks </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject MasterBulkDelete(AbMenuMaster mastertype, string master_ids, string remark)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(master_ids))) return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : master_ids");
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(remark))) return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : remark");
            // Cleaned the same way as the voucher list in TransactionBulkDelete, because the ids
            // are wrapped into the same quoted-list form for the number lookup.
            master_ids = master_ids.Replace("'", "").Replace("\\", "");
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                // check for user permission
                return_data = FABConfigurationService.CheckForUserPermission(extended_data, mastertype, AbDocumentRightBasedAction.Delete);
                if (return_data.ReturnCode != APIReturnCode.OK) return return_data;


                Dictionary<string, string> dicVIDVNO = new Dictionary<string, string>();
                string qs = string.Empty;
                // Uses the master-number lookup. Its rows are read through the same vid and vno
                // columns as the voucher lookup.
                DataSet dsVNOs = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetMasterNumberFromIDs, out qs,
                                                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                      new QueryParamML(ParamTypeML.Int, (int)mastertype, 0),
                                                      new QueryParamML(ParamTypeML.ReplaceInQuery, "'" + master_ids.Replace(",", "','") + "'", 0)
                                                       );
                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // An empty lookup is not an error. Failures are then labelled with the raw master
                // id.
                if (!AbValidateData.IsNotValidDataSet(dsVNOs))
                {
                    foreach (DataRow rowVNO in dsVNOs.Tables[0].Rows)
                    {
                        string vid = ABConvert.ToString(rowVNO["vid"]);
                        if (!dicVIDVNO.ContainsKey(vid))
                        {
                            dicVIDVNO.Add(vid, ABConvert.ToString(rowVNO["vno"]));
                        }
                    }
                }
                string[] arrIds = master_ids.Split(',');

                DataTable dtFail = new DataTable();
                foreach (string master_id in arrIds)
                {
                    String master_no_for_displaying = String.Empty;

                    // Works like the voucher version: use the looked-up number when there is one,
                    // otherwise the id.
                    if (dicVIDVNO.ContainsKey(master_id))
                    {
                        master_no_for_displaying = dicVIDVNO[master_id];
                    }
                    else
                    {
                        master_no_for_displaying = master_id;
                    }

                    // For Contact masters, each id's contact_type is read first. Contacts that are
                    // not found, or whose contact_type is not 4, are skipped silently, with no
                    // delete and no fail row.
                    if (mastertype == AbMenuMaster.Contact)
                    {
                        DataSet ds = FABDataService.GetMisc(extended_data, "select contact_type " +
                            " from abcrm_mst_contact " +
                            " where enterprise_id = '" + extended_data.enterprise_id + "'" +
                            " and company_id = '" + extended_data.company_id + "'" +
                            " and id = '" + master_id + "'", DatabaseType.Online, out qs);
                        if (AbValidateData.IsNotValidDataSet(ds))
                            continue;

                        else if (ABConvert.ToInt32(ds.Tables[0].Rows[0]["contact_type"]) != 4)
                            continue;
                    }

                    // Every delete passes false as the fourth argument, the same as the
                    // transaction bulk delete. Failures are collected, not returned early.
                    return_data = FABDataService.Delete_Document(mastertype, master_id.Trim(), remark, false);
                    if (return_data.ReturnCode != APIReturnCode.OK)
                    {
                        AbGeneralFunction.AddInFail(dtFail, 0, master_no_for_displaying, return_data.Message);
                    }
                }
                // As in TransactionBulkDelete, the call reports OK overall, and any per-id
                // failures appear only in the attached JSON table.
                if (dtFail.Rows.Count > 0) return_data.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: MasterBulkDelete" + Environment.NewLine + @ex.Message);
            }

        }
        #endregion

        // This API is Save and Update Information to master State.
        #region SaveUpdate_State()

        /// <summary>
        /// This API is Save and Update Information to master State.
        /// </summary>
        /// <param name="is_new_mode"> Indicate that the Mode is New or not </param>
        /// <param name="master"> Represents AbISingleLineMaster object </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject SaveUpdate_State(bool is_new_mode, AbISingleLineMaster master)
        {
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // The extended data is fetched outside the try block, unlike the sibling methods. That
            // lets the catch pass it to the logger instead of null.
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
            try
            {
                if (extended_data == null) return return_data;
                return FABDataService.SaveUpdate_State(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                // extended_data may be null here if the exception came from the save call after a
                // failed lookup. It is passed on as is.
                ABLogger.LogException(extended_data, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: SaveUpdate_State" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion

        // This API is Displaying the master State values.
        #region Display_State()

        /// <summary>
        /// This API is Displaying the master State values.
        /// </summary>
        /// <param name="id"> The Id </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject Display_State(string id)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : id");
            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                // check for user permission
                return_data = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.MstState, AbDocumentRightBasedAction.DisplayMaster);
                if (return_data.ReturnCode != APIReturnCode.OK) return return_data;

                // update data
                string qs = string.Empty;
                // The id is passed to a Guid-typed parameter as a string. No GUID format check is
                // done first.
                DataSet dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstState, out qs,
                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                    new QueryParamML(ParamTypeML.Guid, id, 0)
                    );

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.NoDataFound, "No Record Found");
                DataRow row = dsAddress.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(row["id"]).ToString();
                master.name = ABConvert.ToString(row["name"]);
                FABDataService.DisplayCode(ref master.code_config, row);
                master.inactive = ABConvert.ToBoolean(row["inactive"]);
                // States also carry a parent value, taken from the row's country_code column.
                // Display_CommonMaster and Display_Territory do not set this field.
                master.parent = ABConvert.ToString(row["country_code"]);
                // return data
                return_data.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: Display_State" + Environment.NewLine + @ex.Message);
            }

        }
        #endregion

        #region SaveUpdate_Territory()

        /// <summary>
        /// Save and Update Information to master Territory.
        /// </summary>
        /// <param name="is_new_mode"> Indicate that the Mode is New or not </param>
        /// <param name="master">  Represents the AbISingleLineMaster object </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject SaveUpdate_Territory(bool is_new_mode, AbISingleLineMaster master)
        {
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;
                return FABDataService.SaveUpdate_Territory(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: SaveUpdate_Territory" + Environment.NewLine + @ex.Message);
            }
        }
        #endregion


        #region Display_Territory()

        /// <summary>
        /// Displaying the master Territory values.
        /// </summary>
        /// <param name="id"> The Id </param>
        /// <returns> The ABServiceRetObject Object </returns>
        public ABServiceRetObject Display_Territory(string id)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : id");
            AbISingleLineMaster master = new AbISingleLineMaster();
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                // check for user permission
                return_data = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.MstTerritory, AbDocumentRightBasedAction.DisplayMaster);
                if (return_data.ReturnCode != APIReturnCode.OK) return return_data;

                // update data
                string qs = string.Empty;
                // Same shape as Display_State: the scoped query takes the id as a Guid parameter,
                // and the MstTerritory permission is checked first.
                DataSet dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayTerritory, out qs,
                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                    new QueryParamML(ParamTypeML.Guid, id, 0)
                    );

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.NoDataFound, "No Record Found");
                DataRow row = dsAddress.Tables[0].Rows[0];
                master.id = ABConvert.ToGuid(row["id"]).ToString();
                master.name = ABConvert.ToString(row["name"]);
                FABDataService.DisplayCode(ref master.code_config, row);
                master.inactive = ABConvert.ToBoolean(row["inactive"]);
                // return data
                return_data.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: Display_Territory" + Environment.NewLine + @ex.Message);
            }

        }
        #endregion

        // This API is to determin if the database is initialized
        #region IsDatabaseInitialised()

        /// <summary>
        /// This API is to determin if the database is inialized.
        /// </summary>
        /// <returns> True or False (T/F) </returns>
        public bool IsDatabaseInitialised()
        {
            // error receives any query message but is never read, and return_data is not used. The
            // result depends only on the dataset check.
            string error = "";
            var return_data = new ABServiceRetObject(APIReturnCode.Error);

            // Passes null extended data and queries the Static database, so this works before any
            // user context exists.
            DataSet ds = FABDataService.GetMisc(null, "Select ID From ent_enterprise", DatabaseType.Static, out error);

            // Returns false whenever AbValidateData judges the dataset not valid, and true
            // otherwise.
            if (AbValidateData.IsNotValidDataSet(ds)) return false;

            return true;
        }
        #endregion

        // This API is getting miscellaneous data from DB
        #region GetMiscData()

        /// <summary>
        /// This API is getting miscellaneous data from DB.
        /// </summary>
        /// <param name="db_type"> The DatabaseType Value </param>
        /// <param name="query"> The query </param>
        /// <param name="error"> Out param of string </param>
        /// <returns> Dataset </returns>
        public DataSet GetMiscData(DatabaseType db_type, string query, out string error)
        {
            // initialise variables
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            // Without extended data the caller gets null, with the error text copied from
            // return_data. This method has no try block, so exceptions reach the caller.
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
            if (extended_data == null)
            {
                error = return_data.Message;
                return null;
            }

            // The {DB_NAME} token is replaced with the caller's offline_db_name before running.
            // For example, "select * from {DB_NAME}.t" runs against that database name.
            query = query.Replace("{DB_NAME}", extended_data.offline_db_name);
            return FABDataService.GetMisc(extended_data, query, db_type, out error);
        }
        #endregion

        //--------------For Approval-------------
        // This API is to get pending voucer for approval.
        public ABServiceRetObject GetPendingVoucherForApproval(string user_id, AbPendingApprovalType pending_type)
        {
            // Only a null user_id is rejected up front. The value is not checked as a GUID before
            // it is bound to a Guid parameter.
            if (user_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : user_id");

            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                String qs = string.Empty;

                DataSet dsAddress = null;

                // Master approvals use their own query, and every other pending type falls to the
                // voucher query. Both take the same three parameters.
                if (pending_type == AbPendingApprovalType.Master)
                {
                    dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingMasterForApproval, out qs,
                                                     new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                     new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                     new QueryParamML(ParamTypeML.Guid, user_id, 0)
                                                      );
                }
                else
                {
                    dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingVoucherForApproval, out qs,
                                                     new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                     new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                     new QueryParamML(ParamTypeML.Guid, user_id, 0)
                                                      );
                }

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // Unlike the Display APIs, an empty list is not NoDataFound here. It returns OK
                // with the message "No Record Found", so an empty queue is a normal result.
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");

                // UpdateMenuString runs on the table before it is serialised, so any changes it
                // makes to the master_type_name column from vtype are in the JSON.
                FABUtilityService.UpdateMenuString(extended_data, dsAddress.Tables[0], "master_type_name", "vtype");

                return_data.JsonDataTable = ABConvert.DataTableToJSon(dsAddress.Tables[0]);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: GetPendingVoucherForApproval" + Environment.NewLine + @ex.Message);
            }

        }
        //--------------End Approval-------------

        //--- For Reject Voucher ---
        public ABServiceRetObject GetRejectedVoucher(string user_id)
        {
            if (user_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : user_id");

            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                String qs = string.Empty;

                // Reads rejected vouchers for the given user, scoped by enterprise and company,
                // with the same parameter layout as the approval queries.
                DataSet dsAddress = dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetRejectedVoucher, out qs,
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                       new QueryParamML(ParamTypeML.Guid, user_id, 0)
                                                        );

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                // An empty result is reported as OK with "No Record Found", matching the approval
                // list.
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");

                // The column given here is vtype_name, not master_type_name. The menu text is
                // filled before the table is turned into JSON.
                FABUtilityService.UpdateMenuString(extended_data, dsAddress.Tables[0], "vtype_name", "vtype");

                return_data.JsonDataTable = ABConvert.DataTableToJSon(dsAddress.Tables[0]);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: GetRejectedVoucher" + Environment.NewLine + @ex.Message);
            }

        }

        /// <summary>
        /// Lists vouchers awaiting posting for the whole enterprise and company. It takes no user
        /// filter and does no permission check.
        /// </summary>
        public ABServiceRetObject GetPendingVoucherForPost()
        {
            var return_data = new ABServiceRetObject(APIReturnCode.Error);
            try
            {
                // get extended data
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(return_data, false, "");
                if (extended_data == null) return return_data;

                String qs = string.Empty;

                DataSet dsAddress = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingVoucherForPost, out qs,
                                                         new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                         new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0)
                                                          );

                if (!string.IsNullOrWhiteSpace(qs)) return new ABServiceRetObject(APIReturnCode.Error, qs);
                if (ABConvert.IsEmptyDataSet(dsAddress)) return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");

                // UpdateMenuString targets the voucher column of the table, using vtype, so the
                // serialised rows reflect its changes.
                FABUtilityService.UpdateMenuString(extended_data, dsAddress.Tables[0], "voucher", "vtype");

                return_data.JsonDataTable = ABConvert.DataTableToJSon(dsAddress.Tables[0]);
                return AbGeneralFunction.ReturnOK(return_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, @"API: GetPendingVoucherForPost" + Environment.NewLine + @ex.Message);
            }
        }
    }
}
