/*
 * Serves the point-of-sale master data and order endpoints of ABDataService: customers, counters,
 * tender types, promotions, loyalty cards, coupons, courier dispatch and order status. Most
 * methods follow one path. They start from an Error result and resolve APIExtendedData for the
 * call, returning that same object if the lookup yields null. Some then check the subscription or
 * the user's View right. After that they either hand off to FABDataService or run DataAccess
 * queries scoped by enterprise_id and company_id. Reads copy rows onto ABGeneral objects,
 * serialize them into JsonDataTable and finish through AbGeneralFunction.ReturnOK. Writes collect
 * SetDataInfo entries for one DataAccess.SetData call, and caught exceptions are logged and
 * returned as Error results naming the API.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ABGeneral;


namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// API to Update POSCourierDispatchStatus
        /// </summary>
        /// <param name="batch_no">batch_no</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject UpdatePOSCourierDispatchStatus(string batch_no)
        {
            // Starts as an Error result so that any early return reports failure. It is passed to
            // GetExtendedData, and this same object is what the method returns when apiData comes
            // back null.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
            // Without extended data there are no enterprise_id or company_id values to scope the
            // queries, so the method stops here.
            if (apiData == null)
                return objRetObject;

            // Check for Subscription
            bool SubExpired = FABDataService.IsSubscriptionExpired(apiData);
            // An expired subscription blocks the update before any database access, the same check
            // ManagePOSOrderStatus makes.
            if (SubExpired)
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

            string dbError = "";
            // Doubles every single quote so the batch number stays inside the quoted literal of
            // the inline SQL below, for example O'K becomes O''K. A null batch_no is treated as an
            // empty string.
            string safe_batch_no = (batch_no ?? string.Empty).Replace("'", "''");
            // Raw SQL against the online database, limited to the caller's enterprise and company,
            // that reads the existing dispatch flag and date for the batch. Only this lookup uses
            // the escaped copy.
            DataSet ds = FABDataService.GetMisc(apiData, @"select is_dispatch, dispatch_date  from tr_invoice_dispatch 
                                                            where enterprise_id = '" + apiData.enterprise_id + @"'
                                                            and company_id = '" + apiData.company_id + @"' and batch_no = '" + safe_batch_no + @"'", DatabaseType.Online, out dbError);

            // Any text in dbError means the query failed, and that text becomes the error message.
            if (!string.IsNullOrWhiteSpace(dbError))
                return new ABServiceRetObject(APIReturnCode.Error, dbError);

            // A missing or empty result means no dispatch row exists yet, so the update goes
            // ahead. When rows exist, only the first one is checked.
            if (!ABGeneral.AbValidateData.IsNotValidDataSet(ds))
            {
                // When several rows match the batch, only the first row decides whether the batch
                // counts as already dispatched.
                var dr = ds.Tables[0].Rows[0];
                // An is_dispatch value of 1 refuses a second dispatch. The message shows the
                // stored dispatch date as day/month/year.
                if (ABGeneral.ABConvert.ToInt32(dr["is_dispatch"]) == 1)
                    return new ABServiceRetObject(APIReturnCode.Error, "Already Dispatched on " + ABConvert.ToDateTime(dr["dispatch_date"]).ToString("dd/MM/yyyy"));
            }

            // Save POSCourierDispatchStatus
            List<SetDataInfo> lstSetDataInfo = new List<SetDataInfo>();
            // The update passes the unescaped batch_no as a typed String parameter, so the quote
            // doubling above does not apply to it. The dispatch time is the server's local
            // DateTime.Now.
            lstSetDataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdatePOSCourierDispatchStatus,
                new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                    new QueryParamML(ParamTypeML.String,batch_no),
                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                }));

            // A non-OK result from SetData is returned as it is, so the caller sees the data
            // layer's own error.
            objRetObject = DataAccess.SetData(apiData, lstSetDataInfo);
            if (objRetObject.ReturnCode != APIReturnCode.OK)
                return objRetObject;

            // On success a fresh OK object is returned, and nothing else SetData put in its result
            // reaches the caller.
            return new ABServiceRetObject(APIReturnCode.OK);
        }

       

        /// <summary>
        /// API to Display POSCustomer
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_POS_Customer(string id)
        {
            // Default Error result that is returned when the extended-data lookup yields null.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
            if (apiData == null)
                return objRetObject;

            // Unlike Display_POS_Counter, this wrapper neither checks id nor catches exceptions.
            // FABDataService builds the whole result, including any JSON.
            return FABDataService.Display_POS_Customer(apiData, id);
        }

        /// <summary>
        /// API to Save POSCustomer
        /// </summary>
        /// <param name="pos_customer">POSCustomer</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject SaveUpdate_POS_Customer(bool is_new_mode, ABGeneral.AbIPOSCustomerMaster pos_customer)
        {
            // Default Error result for the case where apiData cannot be resolved.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The try covers the delegated save as well, so an exception thrown inside
            // FABDataService is also logged and returned as an Error result.
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // is_new_mode and pos_customer are passed on unchanged. All persistence work and
                // the returned result come from FABDataService.SaveUpdate_POS_Customer.
                return FABDataService.SaveUpdate_POS_Customer(apiData, is_new_mode, pos_customer);
            }
            catch (Exception ex)
            {
                // The null first argument and the current MethodBase are what ABLogger receives.
                // The caller gets only the exception message, prefixed with the API name and a
                // newline.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_POS_Customer" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// API to Display POS_Counter
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_POS_Counter(string id)
        {
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // A null id is rejected before any lookup. An empty string is not rejected here.
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : id");

            // This placeholder instance is replaced by the object FABDataService returns.
            ABGeneral.AbIPOSCounterMaster pos_counter = new AbIPOSCounterMaster();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // This method runs no permission check or empty-result check of its own, so
                // whatever Display_POS_Counter returns is serialized as it is.
                pos_counter = FABDataService.Display_POS_Counter(apiData, id);
              
                // The counter object is serialized with ClassToJson into JsonDataTable on the same
                // result object, which ReturnOK then completes.
                objRetObject.JsonDataTable = ABConvert.ClassToJson(pos_counter);
                return AbGeneralFunction.ReturnOK(objRetObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_POS_Counter" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Save POS_Counter
        /// </summary>
        /// <param name="pos_counter">POS_Counter</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject SaveUpdate_POS_Counter(bool is_new_mode, ABGeneral.AbIPOSCounterMaster pos_counter)
        {
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // Delegates to SaveUpdate_POSCounter; the name differs slightly from this API
                // method's name.
                return FABDataService.SaveUpdate_POSCounter(apiData, is_new_mode, pos_counter);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_POS_Counter" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Display TenderType
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_TenderType(string id)
        {
            // Error result used only if apiData cannot be resolved. After the permission check it
            // is replaced by that check's result.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // A null id is refused with InvaidInputParameter before any database access.
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : id");

            // Created before the try so the fields can be filled one by one from the query row.
            AbITenderTypeMaster tender_type = new AbITenderTypeMaster();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // Chck for User Right
                objRetObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.TenderType, AbDocumentRightBasedAction.View);
                // From here on objRetObject is the OK object from the permission check; the JSON
                // is attached to it and it is passed to ReturnOK.
                if (objRetObject.ReturnCode != APIReturnCode.OK)
                    return objRetObject;

                // Filled by GetData. Any non-blank text means the query failed.
                string dbError = string.Empty;
                // Parameters are bound in the order enterprise, company, tender type id, all typed
                // as Guid.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstTenderType,
                                                out dbError,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML (ParamTypeML.Guid, apiData.enterprise_id),
                                                    new QueryParamML (ParamTypeML.Guid, apiData.company_id),
                                                    new QueryParamML (ParamTypeML.Guid, id)
                                                });
                // A database error is returned before the data set is inspected.
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);
                // An empty data set gives RecordNotFound rather than an Error.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");

                // Display TenderType Entry Data
                DataRow dr = ds.Tables[0].Rows[0];
                // Only the first row is read. ABConvert does the conversion from the raw column
                // values.
                tender_type.id = ABConvert.ToString(dr["id"]);
                tender_type.name = ABConvert.ToString(dr["name"]);

                // DisplayCode fills the code configuration in place from the same row, which is
                // why the field is passed by ref.
                FABDataService.DisplayCode(ref tender_type.code_config, dr);

                // The stored integer is cast to ABTenderType. The cast does not check that the
                // number is a defined member.
                tender_type.type = (ABTenderType)ABConvert.ToInt32(dr["type"]);
                // The posting GL is kept as an id and name pair taken from two columns.
                tender_type.posting_gl.SetValue(dr["posting_gl_id"], dr["posting_gl_name"]);
                tender_type.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // Both flags are converted with ABConvert.ToBoolean from the row's raw values.
                tender_type.pine_lab_verification = ABConvert.ToBoolean(dr["pine_lab_verification"]);

                // The filled object is serialized onto the permission result and completed by
                // ReturnOK.
                objRetObject.JsonDataTable = ABConvert.ClassToJson(tender_type);
                return AbGeneralFunction.ReturnOK(objRetObject);
            }
            catch (Exception ex)
            {
                // Any exception thrown while reading columns, for example a missing column name,
                // ends up here as an Error result.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_TenderType" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Save TenderType
        /// </summary>
        /// <param name="tender_type">tender_type</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject SaveUpdate_TenderType(bool is_new_mode, ABGeneral.AbITenderTypeMaster tender_type)
        {
            // Default Error result for when apiData is null.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // The whole save, including handling of is_new_mode, happens in
                // FABDataService.SaveUpdate_TenderType, and its result is returned directly.
                return FABDataService.SaveUpdate_TenderType(apiData, is_new_mode, tender_type);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_TenderType" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Display Promotion
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_Promotion(string id)
        {
            // Error result used only for a null apiData. After the permission check it is replaced
            // by that check's result.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : id");

            // Filled in four stages: header fields, the X and Y item lists, the skipped company
            // and location ids, and the free-item mappings.
            AbIPromotionMaster promotion = new AbIPromotionMaster();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // Chck for User Right
                objRetObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.Promotion, AbDocumentRightBasedAction.View);
                if (objRetObject.ReturnCode != APIReturnCode.OK)
                    return objRetObject;

                string dbError = string.Empty;
                // The main query can return one row per linked item. The header columns repeat on
                // each row, so the header is read from the first row.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstPromotion,
                                                out dbError,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML (ParamTypeML.Guid,apiData.enterprise_id),
                                                    new QueryParamML (ParamTypeML.Guid,apiData.company_id),
                                                    new QueryParamML (ParamTypeML.Guid,id)
                                                });

                // A query error is returned before the empty check.
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);
                // No rows means the promotion does not exist for this enterprise and company.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");

                // Display Code Entry Data
                DataRow dr = ds.Tables[0].Rows[0];
                // Header values come from the first row only.
                promotion.id = ABConvert.ToString(dr["id"]);
                promotion.name = ABConvert.ToString(dr["name"]);
                // The enum fields here and below are plain integer casts with no check for defined
                // values.
                promotion.promo_type = (AbPromotionType)ABConvert.ToInt32(dr["promo_type"]);
                promotion.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // The date and time fields are stored as strings produced by ToDateTimeString, not
                // as DateTime values.
                promotion.from_date = ABConvert.ToDateTimeString(dr["from_date"]);
                promotion.to_date = ABConvert.ToDateTimeString(dr["to_date"]);
                promotion.from_time = ABConvert.ToDateTimeString(dr["from_time"]);
                promotion.to_time = ABConvert.ToDateTimeString(dr["to_time"]);
                promotion.discount_on = (AbPromotionDiscountOn)ABConvert.ToInt32(dr["discount_on"]);
                promotion.discount_rate = ABConvert.ToDouble(dr["discount_rate"]);
                promotion.x_qty = ABConvert.ToDouble(dr["x_qty"]);
                promotion.y_qty = ABConvert.ToDouble(dr["y_qty"]);
                promotion.all_item = ABConvert.ToBoolean(dr["all_item"]);
                // Up to four threshold and discount pairs, each read as a double. The meaning of
                // each pair lives in the consumers of AbIPromotionMaster.
                promotion.upto1 = ABConvert.ToDouble(dr["upto1"]);
                promotion.discount1 = ABConvert.ToDouble(dr["discount1"]);
                promotion.upto2 = ABConvert.ToDouble(dr["upto2"]);
                promotion.discount2 = ABConvert.ToDouble(dr["discount2"]);
                promotion.upto3 = ABConvert.ToDouble(dr["upto3"]);
                promotion.discount3 = ABConvert.ToDouble(dr["discount3"]);
                promotion.upto4 = ABConvert.ToDouble(dr["upto4"]);
                promotion.discount4 = ABConvert.ToDouble(dr["discount4"]);
                promotion.x_item_level = (AbPromotionItemLevel)ABConvert.ToInt32(dr["x_item_level"]);
                promotion.y_item_level = (AbPromotionItemLevel)ABConvert.ToInt32(dr["y_item_level"]);
                promotion.sequence = ABConvert.ToInt32(dr["sequence"]);

                // get Set Item
                foreach (DataRow drRate in ds.Tables[0].Rows)
                {
                    // A row without a valid GUID in item_id adds nothing, so a promotion with no
                    // linked items ends with both lists empty.
                    if (AbValidateData.IsValidGUID(drRate["item_id"]))
                    {
                        // set_seq 0 puts the item in the X list and any other value puts it in the
                        // Y list. For example, rows with set_seq 0, 0 and 1 give two X items and
                        // one Y item.
                        if (ABConvert.ToInt32(drRate["set_seq"]) == 0)
                            promotion.x_item_detail.Add(ABConvert.ToString(drRate["item_id"]));
                        else
                            promotion.y_item_detail.Add(ABConvert.ToString(drRate["item_id"]));
                    }
                }

                // The second query reuses ds and dbError. It returns the companies and locations
                // the promotion skips.
                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstPromotionSkipLocation,
                                                out dbError,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML (ParamTypeML.Guid,apiData.enterprise_id),
                                                    new QueryParamML (ParamTypeML.Guid,apiData.company_id),
                                                    new QueryParamML (ParamTypeML.Guid,id)
                                                });
                // A failure here discards everything built so far and returns only the error.
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);

                // A missing or empty skip list leaves skip_company_ids and skip_location_ids at
                // their defaults.
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    // These locals collect skipped ids as comma-joined text. This company_id is a
                    // list of ids, not the caller's apiData.company_id.
                    string branch_id = string.Empty;
                    string company_id = string.Empty;
                    foreach (DataRow dr1 in ds.Tables[0].Rows)
                    {
                        // Both kinds of row carry their id in the branch_id column. is_company
                        // equal to 1 decides which list the id joins.
                        if (ABConvert.ToInt32(dr1["is_company"]) == 1)
                            company_id = company_id + ABConvert.ToString(dr1["branch_id"]) + ",";
                        else
                            branch_id = branch_id + ABConvert.ToString(dr1["branch_id"]) + ",";
                    }
                    // A list is written only when at least one id was collected.
                    if (!string.IsNullOrWhiteSpace(company_id))
                    {
                        // Removes the trailing comma, so "A,B," becomes "A,B".
                        company_id = company_id.Remove(company_id.Length - 1);
                        promotion.skip_company_ids = company_id;
                    }
                    if (!string.IsNullOrWhiteSpace(branch_id))
                    {
                        // Same trailing comma removal for the location ids.
                        branch_id = branch_id.Remove(branch_id.Length - 1);
                        promotion.skip_location_ids = branch_id;
                    }
                }
                // The third query returns the pairs of bought item and free item together with
                // their quantities.
                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstPromotionFreeItemMapping,
                                                out dbError,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML (ParamTypeML.Guid,apiData.enterprise_id),
                                                    new QueryParamML (ParamTypeML.Guid,apiData.company_id),
                                                    new QueryParamML (ParamTypeML.Guid,id)
                                                });
                // An error here also discards the data gathered so far.
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    // Each row becomes one mapping. An empty result leaves free_item_mapping as it
                    // was when the promotion was created.
                    foreach (DataRow dr1 in ds.Tables[0].Rows)
                    {
                        AbIPromotionFreeItemMapping new_mapping = new AbIPromotionFreeItemMapping();
                        // The X item's id and name are stored together as one value pair, and the
                        // Y item below is stored the same way.
                        new_mapping.XItem.SetValue(ABConvert.ToString(dr1["x_item_id"]), ABConvert.ToString(dr1["x_item_name"]));
                        new_mapping.XQty = ABConvert.ToDouble(dr1["x_qty"]);
                        new_mapping.YItem.SetValue(ABConvert.ToString(dr1["y_item_id"]), ABConvert.ToString(dr1["y_item_name"]));
                        new_mapping.YQty = ABConvert.ToDouble(dr1["y_qty"]);

                        promotion.free_item_mapping.Add(new_mapping);
                    }
                }
               


                // Serialize Data
                objRetObject.JsonDataTable = ABConvert.ClassToJson(promotion);
                // The complete promotion goes out as one JSON object through ReturnOK.
                return AbGeneralFunction.ReturnOK(objRetObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_Promotion" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Save Promotion
        /// </summary>
        /// <param name="promotion">promotion</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject SaveUpdate_Promotion(bool is_new_mode, ABGeneral.AbIPromotionMaster promotion)
        {
            // Default Error result for when apiData is null.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // FABDataService.SaveUpdate_Promotion does the whole save, and its result is
                // returned unchanged.
                return FABDataService.SaveUpdate_Promotion(apiData, is_new_mode, promotion);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Promotion" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Display LoyaltyCard
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_LoyaltyCard(string id)
        {
            // Error result used only for a null apiData. After the permission check it is replaced
            // by that check's result.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : id");

            // Filled field by field from the first row of the query.
            ABILoyaltyCardMaster loyalty_card = new ABILoyaltyCardMaster();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // Chck for User Right
                objRetObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.LoyaltyCard, AbDocumentRightBasedAction.View);
                if (objRetObject.ReturnCode != APIReturnCode.OK)
                    return objRetObject;

                string dbError = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstLoyaltyCard,
                                                out dbError,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML (ParamTypeML.Guid, apiData.enterprise_id),
                                                    new QueryParamML (ParamTypeML.Guid, apiData.company_id),
                                                    new QueryParamML (ParamTypeML.Guid, id)
                                                });

                // A database error text is returned before the data set is inspected.
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);
                // An empty result gives RecordNotFound.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");

                // Display LoyaltyCard Entry Data
                DataRow dr = ds.Tables[0].Rows[0];
                // All numeric settings are read as doubles through ABConvert.
                loyalty_card.id = ABConvert.ToString(dr["id"]);
                loyalty_card.name = ABConvert.ToString(dr["name"]);
                loyalty_card.per_amount = ABConvert.ToDouble(dr["per_amount"]);
                loyalty_card.no_of_point = ABConvert.ToDouble(dr["no_of_point"]);
                loyalty_card.redeem_amount_per_point = ABConvert.ToDouble(dr["redeem_amount_per_point"]);
                loyalty_card.minimum_redeem_points = ABConvert.ToDouble(dr["minimum_redeem_points"]);
                loyalty_card.birthday_discount = ABConvert.ToDouble(dr["birthday_discount"]);
                loyalty_card.anniversary_discount = ABConvert.ToDouble(dr["anniversary_discount"]);
                // The calculation basis is stored as an integer and cast to AbLoyalityCalculateOn
                // without a range check.
                loyalty_card.calculate_on = (AbLoyalityCalculateOn)ABConvert.ToInt32(dr["calculate_on"]);

                // Serialized onto the permission result and completed by ReturnOK.
                objRetObject.JsonDataTable = ABConvert.ClassToJson(loyalty_card);
                return AbGeneralFunction.ReturnOK(objRetObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_LoyaltyCard" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Save LoyaltyCard
        /// </summary>
        /// <param name="loyalty_card">loyalty_card</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject SaveUpdate_LoyaltyCard(bool is_new_mode, ABGeneral.ABILoyaltyCardMaster loyalty_card)
        {
            // Default Error result for when apiData is null.
            ABServiceRetObject objRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(objRetObject);
                if (apiData == null)
                    return objRetObject;

                // The save and its result come entirely from
                // FABDataService.SaveUpdate_LoyaltyCard.
                return FABDataService.SaveUpdate_LoyaltyCard(apiData, is_new_mode, loyalty_card);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_LoyaltyCard" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// This API will Manage POS Order Status
        /// </summary>
        /// <param name="lstOrderStatus">lstOrderStatus</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject ManagePOSOrderStatus(List<AbManagePOSOrderStatus> lstOrderStatus)
        {
            // A null list is rejected before the extended-data lookup. An empty list is passed on
            // to SetData.
            if (lstOrderStatus == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : lstOrderStatus");

            ABServiceRetObject abServRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(abServRetObj);
                if (apiData == null)
                    return abServRetObj;

                // Check for Subscription
                bool SubExpired = FABDataService.IsSubscriptionExpired(apiData);
                if (SubExpired)
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                // Every entry adds two commands to this list, and the list is handed to SetData in
                // a single call. Three status entries, for example, give six commands.
                List<SetDataInfo> lstSetDataInfo = new List<SetDataInfo>();

                foreach (AbManagePOSOrderStatus os in lstOrderStatus)
                {
                    // The first command updates the order itself with its status, delivery team,
                    // courier company and docket number.
                    lstSetDataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ManagePOSOrderStatus,
                        new QueryParamML[]
                        {
                            new QueryParamML(ParamTypeML.Guid,os.id),
                            new QueryParamML(ParamTypeML.Int,os.status),
                            new QueryParamML(ParamTypeML.Guid,os.delivery_team_id),
                            new QueryParamML(ParamTypeML.Guid,os.courier_company_id),
                            new QueryParamML(ParamTypeML.String,os.docket_no)
                        }));
                    // The second command records a history row. It gets a new Guid, the server's
                    // current time, the order id, the status and the remark, and the remark is
                    // passed with an extra argument of 100.
                    lstSetDataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSOrderStatus,
                        new QueryParamML[]
                        {
                            new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid,os.id),
                            new QueryParamML(ParamTypeML.Int,os.status),
                            new QueryParamML(ParamTypeML.String,os.remark,100)
                        }));
                }

                // The result of SetData is returned directly, whether it is OK or not.
                return DataAccess.SetData(apiData, lstSetDataInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: ManagePOSOrderStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This API will Update POS Order Status
        /// </summary>
        /// <param name="order_id">order_id</param>
        /// <param name="status">status</param>
        /// <param name="remark">remark</param>
        /// <param name="received_by">received_by</param>
        /// <param name="receiver_mobile">receiver_mobile</param>
        /// <param name="receiver_id">receiver_id</param>
        /// <param name="receiver_signature">receiver_signature</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject UpdatePOSOrderStatus(string order_id, int status, string remark, string received_by,
            string receiver_mobile, string receiver_id, Byte[] receiver_signature)
        {
            // Pass-through with no extended-data lookup or try block. The int status is cast to
            // POSOrderStatus without a check, and the signature bytes go on as received.
            return FABDataService.UpdatePOSOrderStatus(order_id, (POSOrderStatus)status, remark, received_by, receiver_mobile, receiver_id, receiver_signature);
        }

        /// <summary>
        /// This API will Update POS Order Status  for Mobile
        /// </summary>
        /// <param name="order_id">order_id</param>
        /// <param name="status">status</param>
        /// <param name="remark">remark</param>
        /// <param name="received_by">received_by</param>
        /// <param name="receiver_mobile">receiver_mobile</param>
        /// <param name="receiver_id">receiver_id</param>
        /// <param name="receiver_signature">receiver_signature</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject UpdatePOSOrderStatusMobile(string order_id, int status, string remark, string received_by,
            string receiver_mobile, string receiver_id, string receiver_signature)
        {
            // The try is here mainly to catch failures of the Base64 decoding below.
            try
            {
                // The mobile variant takes the signature as Base64 text. Convert.FromBase64String
                // throws on null or malformed input, and that exception is logged and returned as
                // an Error.
                return FABDataService.UpdatePOSOrderStatus(order_id, (POSOrderStatus)status, remark, received_by, receiver_mobile, receiver_id,
                    Convert.FromBase64String(receiver_signature));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdatePOSOrderStatusMobile" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// This API will IS POS Customer Exist
        /// </summary>
        /// <param name="mobile_no">mobile_no</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject IsPOSCustomerExist(string mobile_no)
        {
            // Null, empty and whitespace-only numbers are all rejected before any lookup.
            if (mobile_no == null || string.IsNullOrWhiteSpace(mobile_no))
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Input : mobile_no");

            // Default Error result that is returned when apiData cannot be resolved.
            ABServiceRetObject abServRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(abServRetObj);
                if (apiData == null)
                    return abServRetObj;

                string dbError = string.Empty;
                // Looks up a customer with this mobile number within the caller's enterprise and
                // company.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.IsPOSCustomerExistForMobile, out dbError,
                    new QueryParamML[]
                    {
                        new QueryParamML (ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML (ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML (ParamTypeML.String, mobile_no),
                    });

                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);
                // The result is inverted on purpose: finding a row is reported as
                // InvaidInputParameter, and only an unused number returns OK.
                if (!ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Mobile No. already exist");

                return new ABServiceRetObject(APIReturnCode.OK);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: IsPOSCustomerExist" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Get POS Orders
        /// </summary>
        /// <param name="from_date">from_date</param>
        /// <param name="to_date">to_date</param>
        /// <param name="status">status</param>
        /// <param name="apply_company_filter">apply_company_filter</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject GetPOSManageOrder(string from_date, string to_date, POSOrderStatus status, bool apply_company_filter)
        {
            // Both dates must be non-null strings. Their format is not checked here and is left to
            // the Date parameters.
            if (from_date == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Data: from_date");

            if (to_date == null)
                return new ABServiceRetObject(APIReturnCode.InvaidInputParameter, "Invalid Data: to_date");

            ABServiceRetObject abServRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(abServRetObj);
                if (apiData == null)
                    return abServRetObj;

                string dbError = string.Empty;
                // Extra SQL conditions are collected here as text. It is either empty or made of
                // clauses that each start with " and ".
                string wh_cls = string.Empty;


                // The data mode picks the SQL dialect of the status filter. Both forms turn a null
                // order_status into a number before comparing, with val(... & '') in one branch
                // and ifnull(..., 0) in the other.
                if (offlineparameters.isMDBDataModeforService())
                {
                    // Filter Order Status
                    if (status != POSOrderStatus.ALL)
                        wh_cls = wh_cls + " and val(o.order_status & '') = " + status.GetHashCode();
                }
                else {
                    // Filter Order Status
                    if (status != POSOrderStatus.ALL)
                        wh_cls = wh_cls + " and ifnull(o.order_status, 0) = " + status.GetHashCode();
                }



                // Filter for Company and Location ( Branch )
                if (apply_company_filter)
                    wh_cls = wh_cls + " and o.company_id = '" + apiData.company_id + "'";

                // Get Order Details
                QueryParamML[] param = new QueryParamML[]
                            {
                            new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Date,from_date),
                            new QueryParamML(ParamTypeML.Date,to_date),
                            new QueryParamML(ParamTypeML.ReplaceInQuery,wh_cls)
                            };

                // Regular orders form the base table, and text orders are appended to it below.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPOSManageOrder, out dbError, param);
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);

                //Get Text Orders
                DataSet ds_text = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetTextOrder, out dbError, param);
                if (!string.IsNullOrWhiteSpace(dbError))
                    return new ABServiceRetObject(APIReturnCode.Error, dbError);

                

                // Text orders are added only when that query returned rows.
                if (!ABConvert.IsEmptyDataSet(ds_text))
                {
                    foreach (DataRow dr in ds_text.Tables[0].Rows)
                    {
                        // The new row takes the schema of the main order table. Only the listed
                        // columns are copied, and any other column keeps its default.
                        DataRow new_Row = ds.Tables[0].NewRow();
                        new_Row["id"] = dr["id"];
                        new_Row["vdate"] = dr["vdate"];
                        new_Row["party"] = dr["party"];
                        new_Row["phone"] = dr["phone"];
                        new_Row["pin"] = dr["pin"];
                        new_Row["address"] = dr["address"];
                        new_Row["item_name"] = dr["item_name"];
                        new_Row["qty"] = dr["qty"];
                        new_Row["order_status"] = dr["order_status"];
                        new_Row["longitude"] = dr["longitude"];
                        new_Row["latitude"] = dr["latitude"];
                        // The appended rows come after the regular orders, so the combined JSON
                        // lists regular orders first.
                        ds.Tables[0].Rows.Add(new_Row);
                    }                
                }

                // With nothing from either query the result is still OK, with the message "No
                // Record Found" and no JsonDataTable, unlike the Display methods that return
                // RecordNotFound.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");

                // Only the first table, now holding both kinds of order, is converted to JSON.
                abServRetObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abServRetObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetPOSManageOrder" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// API to Display Coupon
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject Display_Coupon(string id)
        {
            // Delegates to FABDataService with the Coupon menu, and the lookup, permission checks
            // and result are built there.
            return FABDataService.Display_Coupon(AbMenuMaster.Coupon, id);
        }
    }
}
