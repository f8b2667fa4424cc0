/*
 * Exposes the warehouse, stock, serial-range and related lookup operations of the partial
 * ABDataService. Each public method first resolves the caller's APIExtendedData, which supplies
 * the enterprise and company ids that scope every query. Some methods hand that context straight
 * to FABDataService. Others build SQL themselves, either as parameter lists for named
 * DataAccess.GetData queries or as literal strings run through FABDataService.GetMisc, and return
 * the first result table serialized to JSON in ABServiceRetObject.JsonDataTable. Unexpected
 * exceptions are logged and returned as Error results whose text begins with "API: " and the
 * method name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using ABGeneral;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Config

        #region TaxCode

        /// <summary>
        /// Saves a new tax code or updates an existing one, chosen by is_new_mode; validation and
        /// persistence happen in FABDataService.SaveUpdate_TaxCode.
        /// </summary>
        public ABServiceRetObject SaveUpdate_TaxCode(Boolean is_new_mode, AbITaxCode tax_code)
        {
            // A null tax_code is rejected with InvalidInput before the request context is read or
            // anything is logged.
            if (tax_code == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : tax_code");
            }
            // The result starts as a generic Error so that the early return below has a failure
            // object to send back.
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // GetExtendedData is handed ret_obj, and a null return means no usable request
                // context; the method then returns ret_obj as GetExtendedData left it.
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                // The FABDataService result is returned as is, so its return code and message come
                // straight from the data layer.
                return FABDataService.SaveUpdate_TaxCode(ext_obj, is_new_mode, tax_code);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the FABDataService call, is logged with the
                // current method and becomes an Error whose message carries the method name and
                // the exception text.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_TaxCode" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion TaxCode

        #endregion Config

        #region Inter Branch Fund Transfer

        /// <summary>
        /// Passes the id and the InterBranchFundTransfer menu type straight to FABDataService; no
        /// request context lookup or exception handling happens at this level.
        /// </summary>
        public ABServiceRetObject Display_InterBranchFundTransfer(string id)
        {
            return FABDataService.Display_InterBranchFundTransfer(id, AbMenuMaster.InterBranchFundTransfer);
        }

        /// <summary>
        /// Saves or updates an inter-branch fund transfer, passing the InterBranchFundTransfer menu
        /// type so the data layer knows which document kind it is handling.
        /// </summary>
        public ABServiceRetObject SaveUpdate_InterBranchFundTransfer(Boolean is_new_mode, AbInterBranchFundTransfer info)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                // is_new_mode picks insert or update; info is forwarded unchecked, so any null
                // handling is left to FABDataService.
                return FABDataService.SaveUpdate_InterBranchFundTransfer(ext_obj, AbMenuMaster.InterBranchFundTransfer, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_InterBranchFundTransfer" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion Inter Branch Fund Transfer

        #region Warehouse
        /// <summary>
        /// Loads one warehouse for the caller's enterprise and company, checks the user's
        /// permission on the Warehouse menu, and returns the record as an AbIWarehouseInformation
        /// serialized to JSON.
        /// </summary>
        public ABServiceRetObject Display_Warehouse(string warehouse_id)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Only null is rejected here; a string that is not a GUID still reaches the query
            // parameter below.
            if (warehouse_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : warehouse_id");
            }
            AbIWarehouseInformation warehouse_information = new AbIWarehouseInformation();

            try
            {
                // The request context must be resolved before the permission check, because that
                // check and every query parameter depend on it.
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                //Check Permission
                ret_obj = FABConfigurationService.CheckForUserPermission(ext_obj, AbMenuMaster.Warehouse, AbDocumentRightBasedAction.None);
                // ret_obj is replaced by the permission result, so on success the same object that
                // reported OK later carries the JSON payload.
                if (ret_obj.ReturnCode != APIReturnCode.OK)
                {
                    return ret_obj;
                }

                string error_desc = string.Empty;
                // The three GUID parameters bind in this order (enterprise, company, warehouse) to
                // the Display_Warehouse query, so their order must match that query's
                // placeholders.
                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);
                QueryParamML qparm3 = new QueryParamML(ParamTypeML.Guid, warehouse_id);
                DataSet ds = DataAccess.GetData(
                        ext_obj
                        , DatabaseType.Online
                        , DataAccess.GetQuerySubType.Display_Warehouse
                        , out error_desc
                        , qparm1, qparm2, qparm3
                    );

                // A non-empty error_desc from DataAccess takes priority over the data set and is
                // returned as the Error message.
                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // An empty result gives NoRecordFound here, unlike the list methods below, which
                // answer OK with no data.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }
                // Only the first row is read; the query is filtered by one warehouse id, so at
                // most one matching row is expected.
                DataRow dr = ds.Tables[0].Rows[0];
                warehouse_information.id = ABConvert.ToGuid(dr["id"]).ToString();
                warehouse_information.name = ABConvert.ToString(dr["name"]);

                // DisplayCode fills code_config from the same row through a ref argument, so the
                // field is assigned in place and not by return value.
                FABDataService.DisplayCode(ref warehouse_information.code_config, dr);

                warehouse_information.address = new ABAddressInfo();
                warehouse_information.address.address = ABConvert.ToString(dr["address"]);
                warehouse_information.address.country = ABConvert.ToString(dr["country"]);
                // State and city are sent back as their ids (strings), each with its name.
                warehouse_information.address.state = ABConvert.ToGuid(dr["state_id"]).ToString();
                warehouse_information.address.state_name = ABConvert.ToString(dr["state_name"]);
                warehouse_information.address.city = ABConvert.ToGuid(dr["city_id"]).ToString();
                warehouse_information.address.city_name = ABConvert.ToString(dr["city_name"]);
                warehouse_information.address.pin = ABConvert.ToString(dr["pin"]);
                warehouse_information.address.phone = ABConvert.ToString(dr["phone"]);
                warehouse_information.address.email = ABConvert.ToString(dr["email"]);
                warehouse_information.address.longitude = ABConvert.ToString(dr["longitude"]);
                warehouse_information.address.latitude = ABConvert.ToString(dr["latitude"]);

                warehouse_information.predefined = ABConvert.ToBoolean(dr["predefined"]);
                warehouse_information.type = ABConvert.ToInt32(dr["type"]);

                // The party is built from the raw id and name cells, leaving any null or DBNull
                // handling to AbIIDValue.
                warehouse_information.party = new AbIIDValue(dr["party_id"], dr["party_name"]);

                // The fl_names lookup is keyed by the same enterprise, company and warehouse ids
                // and is given ret_obj, the object that later carries the reply.
                warehouse_information.fl_names = FABDataService.GetFLNames(ext_obj, ret_obj, ext_obj.enterprise_id, ext_obj.company_id, warehouse_id);

                // The whole AbIWarehouseInformation object is serialized into JsonDataTable, and
                // ReturnOK then marks ret_obj as successful.
                ret_obj.JsonDataTable = ABConvert.ClassToJson(warehouse_information);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_Warehouse" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves a new warehouse or updates an existing one. After the request context is resolved,
        /// all validation and storage happen in FABDataService.SaveUpdate_Warehouse.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Warehouse(bool is_new_mode, AbIWarehouseInformation warehouse_information)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }

                // warehouse_information is not checked for null here; the data-layer result is
                // returned unchanged.
                return FABDataService.SaveUpdate_Warehouse(ext_obj, is_new_mode, warehouse_information);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Warehouse" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion Warehouse

        #region Party Shipping Address

        /// <summary>
        /// Reads a shipping address for the given menu type and id by calling
        /// FABDataService.Display_ShippingAddress directly, with no context lookup or exception
        /// handling here.
        /// </summary>
        public ABServiceRetObject Display_DispatchShippingAddress(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_ShippingAddress(vtype, id);
        }

        /// <summary>
        /// Saves or updates a dispatch-from record through FABDataService.SaveUpdate_DispatchFrom,
        /// using the same context-then-delegate pattern as the other save methods.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DispatchShippingAddress(Boolean is_new_mode, AbIDispatchFromInformation info)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                return FABDataService.SaveUpdate_DispatchFrom(ext_obj, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                // The error text names SaveUpdate_DispatchFrom, the data-layer method being
                // called, not this service method's own name.
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_DispatchFrom" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion Party Shipping Address

        /// <summary>
        /// Prepares a string for embedding inside a single-quoted SQL literal in the hand-built
        /// queries of this class. Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled only when not in MDB data mode. For example, a\b becomes
            // a\\b outside that mode and stays a\b inside it.
            if (!offlineparameters.isMDBDataModeforService())
            {
                value = value.Replace("\\", "\\\\");
            }
            // Single quotes are always doubled, so O'Neil becomes O''Neil in every mode.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Lists catalog items of one business from the static database, with an extra check_item
        /// column fixed at 0, ordered by category and group name.
        /// </summary>
        public ABServiceRetObject GetDownloadItemList(string business, string brand)
        {
            string error_desc = "";
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                string conditon = "";
                // An empty brand or the word All, in any letter case, means no category filter;
                // any other value adds an escaped category equality test.
                if ((brand != "") && (brand.ToUpper() != "All".ToUpper()))
                {
                    conditon = conditon + " And category = '" + EscapeSqlLiteral(brand) + "'";
                }
                // The query runs against DatabaseType.Static, not Online, and is not scoped by
                // enterprise or company.
                DataSet ds = FABDataService.GetMisc(ext_obj, "select *, 0 as check_item from mst_item where business = '" + EscapeSqlLiteral(business) + "' " + conditon + " order by category, group_name  ", DatabaseType.Static, out error_desc);
                // error_desc is not consulted; the first table of the returned data set is
                // serialized as is.
                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDownloadItemList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fetches static catalog items whose integer ids are in item_ids, ordered by name. A null
        /// or empty list is rejected with InvalidInput.
        /// </summary>
        public ABServiceRetObject GetDownloadItemForSelectedIDs(List<int> item_ids)
        {
            if (item_ids == null || item_ids.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: item_ids");
            }
            string error_desc = "";
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                // The list starts with 0 so that each id can be appended with a leading comma; for
                // ids [5, 9] the text becomes 0,5,9.
                string values = "0";

                // The ids are ints, so they are written into the IN list as plain numbers without
                // quoting or escaping.
                foreach (int i in item_ids)
                {
                    values = values + "," + i;
                }
                // Duplicate ids only repeat a value in the IN list and so do not duplicate rows;
                // id 0 is always present in the list as well.
                DataSet ds = FABDataService.GetMisc(ext_obj, "select * from mst_item where id in (" + values + ") order by name ", DatabaseType.Static, out error_desc);
                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDownloadItemForSelectedIDs" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the jobwork rates for the caller's company and the given menu type, using the
        /// named GetJobworkRate query.
        /// </summary>
        public ABServiceRetObject GetJobworkRate(AbMenuMaster vtype)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                DataSet ds = null;
                string error_desc = string.Empty;
                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);
                // The menu type is bound as an int using the enum's GetHashCode, which for an
                // int-backed enum is its numeric value.
                QueryParamML qparm3 = new QueryParamML(ParamTypeML.Int, vtype.GetHashCode());
                ds = DataAccess.GetData(
                        ext_obj,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.GetJobworkRate,
                        out error_desc,
                        qparm1, qparm2, qparm3
                    );
                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // No rows is not an error here; the reply is OK with the message Data Not Exist
                // and no JSON table.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }
                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetJobworkRate" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the barcode opening stock rows for a location and warehouse, counted from the
        /// company's book start date. Both ids are required to be non-null even when the company
        /// setup does not use them.
        /// </summary>
        public ABServiceRetObject GetBarcodeOpeningStock(string location_id, string warehouse_id)
        {
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location_id");
            }

            if (warehouse_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : warehouse_id");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                DataSet ds = null;
                string error_desc = string.Empty;

                string cond1 = "";
                // The branch filter is added only for multi-location companies; ToGuid turns the
                // id into a GUID before it is placed in the text.
                if (ServerStatic.GetCompanyGeneralSetup(ext_obj).is_multi_location)
                {
                    cond1 = cond1 + " and st.branch_id = '" + ABConvert.ToGuid(location_id) + "'";
                }

                // The warehouse filter is added only when the inventory setup manages warehouses,
                // meaning its option is anything other than None.
                if (ServerStatic.GetCompanyInventorySetup(ext_obj).manage_warehouse_option != ABWarehouseOption.None)
                {
                    cond1 = cond1 + " and st.warehouse_id = '" + ABConvert.ToGuid(warehouse_id) + "'";
                }
                // The voucher type filter is always appended, so cond1 is never empty and always
                // restricts rows to BarcodeOpeningStock vouchers.
                cond1 = cond1 + " and b.vtype = " + AbMenuMaster.BarcodeOpeningStock.GetHashCode();

                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);
                // The company's book start date is bound as the date parameter; the caller
                // supplies no date.
                QueryParamML qparm3 = new QueryParamML(ParamTypeML.Date, ServerStatic.GetCompanyGeneralSetup(ext_obj).book_start_date);
                // cond1 is passed as ReplaceInQuery text, so it is inserted into the named query
                // rather than bound as a value. The st and b aliases it uses must exist in that
                // query.
                QueryParamML qparm4 = new QueryParamML(ParamTypeML.ReplaceInQuery, cond1);
                ds = DataAccess.GetData(
                        ext_obj,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.GetBarcodeOpeningStock,
                        out error_desc,
                        qparm1, qparm2, qparm3, qparm4
                    );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // An empty result returns OK with Data Not Exist, matching GetJobworkRate.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }
                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetBarcodeOpeningStock" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the rows of the named GetWantingPendingForProcess query for the caller's
        /// enterprise and company; it takes no other filter.
        /// </summary>
        public ABServiceRetObject GetWantingPendingForProcess()
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                string error_desc = string.Empty;

                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);

                DataSet ds = DataAccess.GetData(
                        ext_obj
                        , DatabaseType.Online
                        , DataAccess.GetQuerySubType.GetWantingPendingForProcess
                        , out error_desc
                        , qparm1, qparm2
                    );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // An invalid or empty data set is treated as no data: OK with an empty message and
                // no JSON table.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetWantingPendingForProcess" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns stock rows from the GetMovedOnlyStock query between two dates for the caller's
        /// company. Both dates are required to be non-null.
        /// </summary>
        public ABServiceRetObject GetMovedOnlyStock(string from_date, string to_date)
        {
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : to_date");
            }

            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }

                // The dates are rewritten by ABConvert's day-start and day-end helpers before
                // binding, so the query gets the converted strings, not the raw input.
                from_date = ABConvert.ToDateTime_DayStart(from_date);
                to_date = ABConvert.ToDateTime_DayEnd(to_date);

                string error_desc = string.Empty;

                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);
                QueryParamML qparm3 = new QueryParamML(ParamTypeML.Date, from_date);
                QueryParamML qparm4 = new QueryParamML(ParamTypeML.Date, to_date);

                DataSet ds = DataAccess.GetData(
                        ext_obj
                        , DatabaseType.Online
                        , DataAccess.GetQuerySubType.GetMovedOnlyStock
                        , out error_desc
                        , qparm1, qparm2, qparm3, qparm4
                    );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetMovedOnlyStock" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns bills between two dates, limited to one branch for multi-location companies, for
        /// the discount-update screen.
        /// </summary>
        public ABServiceRetObject GetBillForUpdateDiscount(string location_id, string from_date, string to_date)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                string error_desc = string.Empty;

                string cond = "";
                // location_id is used only for multi-location companies; otherwise it is ignored
                // and no branch filter is added.
                if (ServerStatic.GetCompanyGeneralSetup(ext_obj).is_multi_location)
                {
                    cond = cond + " and i.branch_id = '" + ABConvert.ToGuid(location_id) + "'";
                }

                QueryParamML qparm1 = new QueryParamML(ParamTypeML.Guid, ext_obj.enterprise_id);
                QueryParamML qparm2 = new QueryParamML(ParamTypeML.Guid, ext_obj.company_id);
                QueryParamML qparm3 = new QueryParamML(ParamTypeML.Date, from_date);
                QueryParamML qparm4 = new QueryParamML(ParamTypeML.Date, to_date);
                QueryParamML qparm5 = new QueryParamML(ParamTypeML.ReplaceInQuery, cond);

                DataSet ds = DataAccess.GetData(
                        ext_obj
                        , DatabaseType.Online
                        , DataAccess.GetQuerySubType.GetBillForUpdateDiscount
                        , out error_desc
                        , qparm1, qparm2, qparm3, qparm4, qparm5
                    );

                // When GetData returns null the reply is still OK, only without JsonDataTable;
                // error_desc is not examined in this method.
                if (ds != null)
                {
                    ret_obj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }
                return AbGeneralFunction.ReturnOK(ret_obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetBillForUpdateDiscount" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Checks whether a wastage serial number is still free for an item. It answers OK when no
        /// wastage row has that serial and Error when one already does.
        /// </summary>
        public ABServiceRetObject IsWastageSerialNoValid(string item_id, int serial_no)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                // Serial number zero is rejected before any query runs.
                if (ABConvert.ToInt32(serial_no) == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Serial No cannot be zero");
                }


                string error_desc = "";
                // item_id is escaped, while the enterprise and company ids come from the request
                // context and serial_no is an int written as a number.
                DataSet ds = FABDataService.GetMisc(
                        ext_obj
                        , "select serial_no "
                            + " from tr_multi_detail_wastage "
                            + " where enterprise_id = '" + ext_obj.enterprise_id + "'"
                            + " and company_id = '" + ext_obj.company_id + "'"
                            + " and item_id = '" + EscapeSqlLiteral(item_id) + "'"
                            + " and serial_no = " + serial_no + " "
                        , DatabaseType.Online
                        , out error_desc
                    );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // No matching row means the serial is unused, which is the success case.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                DataRow dr = ds.Tables[0].Rows[0];

                // Any matching row, whatever its content, produces the Wastage already exist
                // error.
                return new ABServiceRetObject(APIReturnCode.Error, "Wastage already exist");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: IsWastageSerialNoValid " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Checks a serial range from_range..to_range for an item against other vouchers. It fails
        /// on any wastage serial inside the range and then applies a per-serial receipt/issue
        /// balance rule. The voucher vid is excluded, so when an existing voucher is edited its own
        /// rows are not counted.
        /// </summary>
        public ABServiceRetObject IsSerialRangeValid(AbMenuMaster vtype, AbReceiptIssue receipt_issue, string vid, string item_id, string location_id, string warehouse_id, int from_range, int to_range)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }

                // Zero at either end is rejected before the order check, so a range such as 0..5
                // fails with this message first.
                if (ABConvert.ToInt32(from_range) == 0 || ABConvert.ToInt32(to_range) == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "From or To Number cannot be zero");
                }

                // A reversed range such as 9..3 is rejected, so the loops below always run from
                // low to high.
                if (ABConvert.ToInt32(from_range) > ABConvert.ToInt32(to_range))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "From cannot be greater than To Number");
                }

                string error_desc = "";
                string cond1 = "";

                //Inventory validation to be done based on warehouse and not branch
                if (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales
                    || (vtype == AbMenuMaster.SalesInvoice && receipt_issue == AbReceiptIssue.Receipt)
                    )
                {
                    // The branch and warehouse filters apply only to sales vouchers and to a
                    // SalesInvoice with Receipt; for other vouchers cond1 stays empty and every
                    // branch and warehouse is checked.
                    if (ServerStatic.GetCompanyGeneralSetup(ext_obj).is_multi_location)
                    {
                        cond1 = cond1 + " and branch_id = '" + ABConvert.ToGuid(location_id) + "'";
                    }

                    if (ServerStatic.GetCompanyInventorySetup(ext_obj).manage_warehouse_option != ABWarehouseOption.None)
                    {
                        // Both forms compare a null warehouse_id as an empty string; MDB data mode
                        // uses the & concatenation form, and other modes use ifnull.
                        if (offlineparameters.isMDBDataModeforService())
                        {
                            cond1 = cond1 + " and (warehouse_id & '') = '" + ABConvert.ToGuid(warehouse_id) + "'";
                        }
                        else
                        {
                            cond1 = cond1 + " and ifnull(warehouse_id, '') = '" + ABConvert.ToGuid(warehouse_id) + "'";
                        }
                    }
                }

                // First check: any wastage serial of this item inside the range on another voucher
                // fails the request, and product conversion vouchers are left out.
                DataSet ds = FABDataService.GetMisc(
                        ext_obj
                        , "select serial_no "
                            + " from tr_multi_detail_wastage "
                            + " where enterprise_id = '" + ext_obj.enterprise_id + "'"
                            + " and company_id = '" + ext_obj.company_id + "'"
                            + " and vtype not in (" + AbMenuMaster.ProductConversion.GetHashCode() + ")"
                            + " and item_id = '" + EscapeSqlLiteral(item_id) + "'"
                            + cond1
                            + " and vid <> '" + ABConvert.ToGuid(vid) + "'"
                            + " and " + from_range + " <= serial_no and serial_no <= " + to_range + " "
                        , DatabaseType.Online
                        , out error_desc
                    );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // The error reports the serial_no of the first returned row, with no ordering
                // applied.
                if (!(AbValidateData.IsNotValidDataSet(ds)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Wastage found with serial no: " + ds.Tables[0].Rows[0]["serial_no"]);
                }

                // Second query: it fetches every stored range of the item that overlaps the
                // request. The four OR tests cover a stored start inside the request, a stored end
                // inside it, and the request's start or end inside a stored range. For a request
                // of 10..12, stored ranges 8..10, 12..15 and 5..20 all match.
                ds = FABDataService.GetMisc(
                                ext_obj
                                , "select from_range, to_range, ri_tag "
                                    + " from tr_multi_detail_range "
                                    + " where enterprise_id = '" + ext_obj.enterprise_id + "'"
                                    + " and company_id = '" + ext_obj.company_id + "'"
                                    + " and vtype not in (" + AbMenuMaster.ProductConversion.GetHashCode() + ")"
                                    + " and item_id = '" + EscapeSqlLiteral(item_id) + "'"
                                    + cond1
                                    + " and vid <> '" + ABConvert.ToGuid(vid) + "'"
                                    + " and ("
                                    + "(" + from_range + " <= from_range and from_range <= " + to_range + ")"
                                    + "    OR (" + from_range + " <= to_range and to_range <= " + to_range + ")"
                                    + "    OR (from_range <= " + from_range + " and " + from_range + " <= to_range)"
                                    + "    OR (from_range <= " + to_range + " and " + to_range + " <= to_range)"
                                    + "  ) "
                                , DatabaseType.Online
                                , out error_desc
                            );

                if (!(string.IsNullOrWhiteSpace(error_desc)))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_desc);
                }
                // dicbalance maps each serial number to its net count over the fetched ranges:
                // plus one for each receipt and minus one for each issue.
                Dictionary<int, int> dicbalance = new Dictionary<int, int>();
                if (AbValidateData.IsNotValidDataSet(ds) == false)
                {
                    foreach (DataRow dr1 in ds.Tables[0].Rows)
                    {
                        // Every serial in each fetched range is expanded, even the parts outside
                        // the request, so a very wide stored range makes one entry per number.
                        for (int i = ABConvert.ToInt32(dr1["from_range"]); i <= ABConvert.ToInt32(dr1["to_range"]); i++)
                        {
                            if (!dicbalance.ContainsKey(i))
                            {
                                dicbalance.Add(i, 0);
                            }
                            // ri_tag 0 counts as a receipt and any other value counts as an issue.
                            // For example, a receipt of 10..12 and an issue of 11..11 give 10→1,
                            // 11→0 and 12→1.
                            if (ABConvert.ToInt32(dr1["ri_tag"]) == 0)
                            {
                                dicbalance[i]++;
                            }
                            else
                            {
                                dicbalance[i]--;
                            }
                        }
                    }
                }

                // For purchases, a serial already held (balance above zero) is refused. With the
                // balances above, a purchase of 10..12 stops at Serial No. 10 already received.
                if (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Purchase)
                {
                    for (int i = from_range; i <= to_range; i++)
                    {
                        if (dicbalance.ContainsKey(i) && dicbalance[i] > 0)
                        {
                            return new ABServiceRetObject(APIReturnCode.Error, "Serial No. " + i + " already received");
                        }
                    }
                }
                else
                {
                    // Every non-purchase voucher needs a positive balance for each serial. With
                    // the balances above, an issue of 11..12 fails at Serial No. 11 has no
                    // balance, because 11 is at zero.
                    for (int i = from_range; i <= to_range; i++)
                    {
                        if (!dicbalance.ContainsKey(i) || dicbalance[i] <= 0)
                        {
                            return new ABServiceRetObject(APIReturnCode.Error, "Serial No. " + i + " has no balance");
                        }
                    }
                }
                // Reaching here means no wastage clash and every serial in the range passed the
                // balance rule for this voucher kind.
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: IsSerialRangeValid " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the weighment code of an item through FABDataService, but only for a caller
        /// whose subscription has not expired.
        /// </summary>
        public ABServiceRetObject GetItemWeighmentCode(string item_id)
        {
            ABServiceRetObject ret_obj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_obj = APIExtendedData.GetExtendedData(ret_obj, false, "");
                if (ext_obj == null)
                {
                    return ret_obj;
                }
                // An expired subscription gives a SubscriptionExpired result, and the lookup is
                // never called.
                if (FABDataService.IsSubscriptionExpired(ext_obj))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return FABDataService.GetItemWeighmentCode(ext_obj, item_id);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetItemWeighmentCode " + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
