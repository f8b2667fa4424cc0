/*
 * Exposes service endpoints that resolve the caller's context, hand the work to integration
 * helpers or the data layer, and wrap each outcome in an ABServiceRetObject. Most endpoints follow
 * one pattern: a preset Error result is passed to APIExtendedData.GetExtendedData, a null context
 * ends the call with that same object, and any exception is logged and turned into an Error whose
 * message names the endpoint. Mapping and voucher-type endpoints write to the database, either one
 * statement at a time through ExecuteMisc or as a batch through SetData or a query list. Text
 * values spliced into SQL go through EscapeSqlValue. The link callback has no caller context, so
 * it builds one from the link notes, and a few endpoints skip both context and exception handling
 * and pass straight through to a helper.
 */
using System;
using System.Collections.Generic;
using Integration;
using System.Data;
using ABGeneral;
using System.IO.Compression;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace ABServer
{
    /// <summary>
    /// IABDataService
    /// </summary>
    public partial class ABDataService : IABDataService
    {
        #region INTEGRATION

        /// <summary>
        /// Applies each mapping to two tables: companies whose vat_gst_no equals the item's gstn
        /// and locations whose gstn_user_name equals it get express_gst_company set to the item's
        /// express_company. For example, an item with gstn G1 and company E1 sets E1 on every
        /// company and location row keyed by G1. An empty list runs no statements and still returns
        /// OK.
        /// </summary>
        public ABServiceRetObject SaveExpressGSTCompanyMapping(List<ABExpressGSTCompanyMapping> lstInfo)
        {
            // Only a null list is rejected here, and it is rejected before any context is
            // resolved.
            if (lstInfo == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + nameof(lstInfo));
            }
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // The preset Error result is handed to GetExtendedData, and a null context ends
                // the call with that same object.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }
                foreach (ABExpressGSTCompanyMapping item in lstInfo)
                {
                    // Both updates run as separate statements for each item; a key that matches no
                    // row changes nothing, and only the two values are escaped while table and
                    // column names are fixed text.
                    FABDataService.ExecuteMisc(apiData, "Update ent_company Set express_gst_company = '" + EscapeSqlValue(item.express_company) + "' Where vat_gst_no = '" + EscapeSqlValue(item.gstn) + "'");
                    FABDataService.ExecuteMisc(apiData, "Update mst_location Set express_gst_company = '" + EscapeSqlValue(item.express_company) + "' Where gstn_user_name = '" + EscapeSqlValue(item.gstn) + "'");
                }
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                // Exceptions, including a null item in the list, are logged and reported as an
                // Error naming this endpoint, with the exception message on a second line.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(SaveExpressGSTCompanyMapping) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Collects one SetDataInfo per mapping and saves them all in a single DataAccess.SetData
        /// call rather than writing item by item. Each row links the item's ab_warehouse id to its
        /// vinculum_warehouse text under the current enterprise and company, with a fresh Guid and
        /// the local time.
        /// </summary>
        public ABServiceRetObject SaveVinculumWarehouseMapping(List<ABVinculumWarehouseMapping> lstInfo)
        {
            if (lstInfo == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + nameof(lstInfo));
            }
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }
                // Because the whole list is built before any write, a failure while reading an
                // item, such as a null ab_warehouse, stops the method before SetData is reached.
                List<SetDataInfo> lstSetData = new List<SetDataInfo>();
                foreach (ABVinculumWarehouseMapping item in lstInfo)
                {
                    // The mapping type is stored twice, as the enum's GetHashCode value and as its
                    // name, with the name's parameter also carrying the number 50.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMapCommon,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, item.ab_warehouse.id),
                        new QueryParamML(ParamTypeML.String, item.vinculum_warehouse),
                        new QueryParamML(ParamTypeML.Int, ABMappingType.Vinculum_Warehouse.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, ABMappingType.Vinculum_Warehouse.ToString(), 50)));
                }
                // SetData's own result is returned unchanged, so its code and message reach the
                // caller.
                return DataAccess.SetData(apiData, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(SaveVinculumWarehouseMapping) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fetches leads for a location and date range; the dates are forwarded as strings without
        /// being parsed here.
        /// </summary>
        public ABServiceRetObject Indiamart_SaveLead(string location_id, string from_date, string to_date)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }
                // The subscription check needs the resolved context, so it runs after
                // GetExtendedData; an expired subscription returns SubscriptionExpired and the
                // integration is never called.
                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, APIReturnCode.SubscriptionExpired.ToString());
                }
                return ABIndiamartIntegration.SaveLead(apiData, location_id, from_date, to_date);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(Indiamart_SaveLead) + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region PAYMENT

        /// <summary>
        /// Verifies a bill's payment with the gateway chosen by payment_link: RAZOR_PAY and
        /// PHONE_PE go to their own helpers, and every other value, PAY_TM included, falls to
        /// ABPayTMIntegration. verify_for_link_payment is forwarded unchanged to whichever helper
        /// runs.
        /// </summary>
        public ABServiceRetObject VerifyPayTMPayment(AbPaymentLink payment_link, string bill_id, bool verify_for_link_payment)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                if (payment_link == AbPaymentLink.RAZOR_PAY)
                {                    
                        return ABRazorPayIntegration.VerifyPayment(apiData, bill_id, verify_for_link_payment);                  
                }
                else if (payment_link == AbPaymentLink.PHONE_PE)
                {
                    return ABPhonePeIntegration.VerifyPayment(apiData, bill_id, verify_for_link_payment);
                }
                else
                {
                    return ABPayTMIntegration.VerifyPayment(apiData, bill_id, verify_for_link_payment);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(VerifyPayTMPayment) + Environment.NewLine + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Passes the QR input straight to ABPayTMIntegration once a context exists; no fields of
        /// info are read here, so a null info is left to the helper.
        /// </summary>
        public ABServiceRetObject GeneratePayTMQRCode(PayTMIntegration.QRCodeGenerationInput info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                return ABPayTMIntegration.GeneratePayTMQRCode(apiData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GeneratePayTMQRCode) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Unlike the PayTM QR call, the voucher type and customer id arrive as separate arguments
        /// and are forwarded alongside info.
        /// </summary>
        public ABServiceRetObject GeneratePhonePeQRCode(PhonePeIntegration.LinkGenerationInput info, AbMenuMaster vtype, string customer_id)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                return ABPhonePeIntegration.GenerateQRCode(apiData, info, vtype, customer_id);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GeneratePhonePeQRCode) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Link creation goes through the shared InitiatePaymentLink with PAY_TM, casting
        /// info.vtype to AbMenuMaster and taking bill id, amount and customer id from info, with an
        /// empty string as the fifth argument. A null info throws when its fields are read and is
        /// caught below.
        /// </summary>
        public ABServiceRetObject GeneratePayTMLink(PayTMIntegration.LinkGenerationInput info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                return FABDataService.InitiatePaymentLink(apiData, (AbMenuMaster)info.vtype, AbPaymentLink.PAY_TM, info.bill_id, "", info.amount, info.customer_id);

                
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GeneratePayTMLink) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the same InitiatePaymentLink path as GeneratePayTMLink but with PHONE_PE, placing
        /// info.transaction_id where the PayTM link passes its bill id.
        /// </summary>
        public ABServiceRetObject GeneratePhonePeLink(PhonePeIntegration.LinkGenerationInput info, AbMenuMaster vtype, string customer_id)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                return FABDataService.InitiatePaymentLink(apiData, vtype, AbPaymentLink.PHONE_PE, info.transaction_id, "", info.amount, customer_id);


            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GeneratePhonePeLink) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Handles the gateway's link callback, which arrives without a caller session, so the
        /// context is built here from the link notes instead of GetExtendedData. The response is
        /// logged before and after the null check.
        /// </summary>
        public ABServiceRetObject PayTMLinkGenerationCallback(PayTMIntegration.create_link_callback_response response)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), ABConvert.ToString(response));
            if (response == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Unable to cast Response");
            }
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), response.ToString());
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = new APIExtendedData();
                // LINKNOTES is read as pipe-separated company id, user id and database name; for
                // example "c|u|d" gives company_id c, user_id u and db_name d. Fewer than three
                // parts throws an index exception, and a null LINKNOTES throws as well; the catch
                // turns either into an Error result.
                string[] companyinfo = response.LINKNOTES.Split('|');
                // Enterprise id stays empty because the notes carry no enterprise part.
                apiData.enterprise_id = "";
                apiData.company_id = companyinfo[0];
                apiData.user_id = companyinfo[1];
                apiData.db_name = companyinfo[2];
                apiData.api_key = "00000000-0000-0000-0000-000000000000";
                apiData.master_type = AbMenuMaster.VW_PAYTM_REQUEST;
                // The payment is posted as the user who made the link, with that user's role (as a Razorpay link's callback).
                APIExtendedData maker = ABRazorPayIntegration.CallbackContext(response.LINKNOTES);
                // When no maker context is found, the role, default location and super-admin flag
                // keep the defaults of a new APIExtendedData.
                if (maker != null)
                {
                    apiData.user_role_id = maker.user_role_id;
                    apiData.default_location_id = maker.default_location_id;
                    apiData.is_super_admin = maker.is_super_admin;
                }
                return ABPayTMIntegration.PayTMLinkGenerationCallback(apiData, response);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(PayTMLinkGenerationCallback) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Pass-through with no context lookup and no exception handling, so whatever the helper
        /// returns or throws reaches the caller.
        /// </summary>
        public ABServiceRetObject GetPayTMStastics()
        {
            return ABPayTMIntegration.GetPayTMStastics();
        }
        #endregion

        #region BAJAJ FINANCE

        /// <summary>
        /// Calls the integration directly with the supplied setup, without resolving a caller
        /// context, and converts its result through ReturnFromIntegration; exceptions are not
        /// caught here.
        /// </summary>
        public ABServiceRetObject GetDORequest(Integration.BajajFinanceIntegration.IntegrationSetup setup, string deal_id)
        {
            return FABDataService.ReturnFromIntegration(Integration.BajajFinanceIntegration.GetDORequest(setup, deal_id));
        }

        #endregion

        #region DMI FINANCE

        /// <summary>
        /// Same shape as GetDORequest, using the DMI setup and a do_no.
        /// </summary>
        public ABServiceRetObject GetDMIFinanceDORequest(Integration.DMIFinanceIntegration.IntegrationSetup setup, string do_no)
        {
            return FABDataService.ReturnFromIntegration(Integration.DMIFinanceIntegration.GetOrderRequest(setup, do_no));
        }

        #endregion

        #region GSP

        public ABServiceRetObject GSPRegistration()
        {
            return new ABServiceRetObject(APIReturnCode.OK);
        }
        public ABServiceRetObject GSPIntegration(GSPAction action, int invoice_type, string json, string otp)
        {
            return new ABServiceRetObject(APIReturnCode.OK);
        }
        #endregion

        #region TALLY

        /// <summary>
        /// Reads the day book for the current enterprise and company between the two dates through
        /// the GetDayBookForTally query and returns its first table as JSON. The date strings are
        /// passed as Date parameters, so converting them is left to the data layer.
        /// </summary>
        public ABServiceRetObject GetDayBookForTally(string from_date, string to_date)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }
                string resp_msg;
                DataSet dsMaster = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetDayBookForTally, out resp_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Date, from_date), new QueryParamML(ParamTypeML.Date, to_date));
                // An invalid or empty dataset is reported as an Error with the text "Mapping not
                // available", the same wording the voucher-type lookup uses.
                if (AbValidateData.IsNotValidDataSet(dsMaster))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Mapping not available");
                }
                result.JsonDataTable = dsMaster.Tables[0].DataTableToJSon();
                // The preset result is reused: the JSON is attached first, then ReturnOK switches
                // it to success.
                return result.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GetDayBookForTally) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists mapped voucher types with their parent names for the current company. A blank or
        /// whitespace tally_default_vtype returns every mapping; otherwise only rows whose
        /// tally_parent_name matches are returned, so "Sales" adds the filter tally_parent_name =
        /// 'Sales'.
        /// </summary>
        public ABServiceRetObject GetTallyVoucherType(string tally_default_vtype)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string error;
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }
                

                string str_where = "";
                if (!string.IsNullOrWhiteSpace(tally_default_vtype))
                {
                    str_where += " and tally_parent_name = '" + EscapeSqlValue(tally_default_vtype) + "'";
                }
                DataSet dsMisc = FABDataService.GetMisc(apiData, "Select tally_vtype_name, tally_parent_name " +
                    " from map_tally_vouchertype " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" + str_where, DatabaseType.Online, out error, true);
                if (AbValidateData.IsNotValidDataSet(dsMisc))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Mapping not available");
                }
                result.JsonDataTable = dsMisc.Tables[0].DataTableToJSon();
                return result.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(GetTallyVoucherType) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the company's voucher-type mappings with the rows in jsondata, each row needing
        /// NAME and PARENT columns, and creates a document category for any NAME not already
        /// present. Input is validated before the context is resolved, so blank text or a table
        /// with no rows returns InvalidData without touching the database.
        /// </summary>
        public ABServiceRetObject SaveTallyVoucherType(string jsondata)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string error = "";
            if (jsondata == null || string.IsNullOrWhiteSpace(jsondata))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : " + nameof(jsondata));
            }
            DataTable dtData = jsondata.JsonToDataTable();
            if (dtData == null || dtData.Rows.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Datatable is blank");
            }

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                // The delete is queued first, so when the list runs the old mappings are gone
                // before the new inserts land.
                List<string> lstQuery = new List<string>();
                lstQuery.Add("Delete From map_tally_vouchertype " +
    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'");

                // The company's existing category names are loaded to decide which voucher-type
                // names still need a category.
                DataSet dsDoccat = FABDataService.GetMisc(apiData, "Select id, name " +
                    " from mst_document_category " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out error, true);

                Dictionary<string, string> dctDocCat = new Dictionary<string, string>();

                // If the lookup yields no valid data, the dictionary stays empty and every
                // incoming NAME is treated as new.
                if (!AbValidateData.IsNotValidDataSet(dsDoccat))
                {
                    foreach (DataRow dr in dsDoccat.Tables[0].Rows)
                    {
                        string name = ABConvert.ToString(dr["name"]);
                        // When the category table holds a name more than once, the first id read
                        // is kept.
                        if (!dctDocCat.ContainsKey(name))
                        {
                            dctDocCat.Add(name, ABConvert.ToString(dr["id"]));
                        }
                    }
                }

                // Each row queues one insert with a new Guid and the database's Now(), with NAME
                // and PARENT escaped.
                foreach (DataRow dr in dtData.Rows)
                {
                    string name = ABConvert.ToString(dr["NAME"]);
                    lstQuery.Add("INSERT INTO map_tally_vouchertype(id,updated_at,enterprise_id,company_id,tally_vtype_name,tally_parent_name) " +
                                                        "VALUES('" + Guid.NewGuid() + "', Now(), '" + apiData.enterprise_id + "', '" + apiData.company_id + "', '"
                          + EscapeSqlValue(name) + "', '" + EscapeSqlValue(ABConvert.ToString(dr["PARENT"])) + "')");

                    // Category creation runs here, row by row, before the queued mapping
                    // statements are executed.
                    if (!dctDocCat.ContainsKey(name))
                    {
                        ABDocumentCategory info = new ABDocumentCategory();
                        info.id = Guid.NewGuid().ToString();
                        info.name = name;

                        // PARENT selects the menu type for the new category. For example,
                        // "Delivery Note" gives Stock_Out, "Purchase Order" gives Purchase and
                        // "Credit Note" gives Sales_Invoice, while the receipt and journal group
                        // and any unlisted parent give Sales_Order, the same value set before the
                        // switch.
                        AbMenuMaster menuMaster = AbMenuMaster.Sales_Order;
                        switch (ABConvert.ToString(dr["PARENT"]))
                        {
                            case "Material Out":
                            case "Rejections Out":
                            case "Delivery Note":
                            case "Stock Journal":
                            case "Material In":
                            case "Physical Stock":
                            case "Rejections In":
                                menuMaster = AbMenuMaster.Stock_Out;
                                break;
                            case "Purchase Order":
                            case "Purchase":
                                menuMaster = AbMenuMaster.Purchase;
                                break;
                            case "Sales":
                            case "Debit Note":
                            case "Sales Order":
                            case "Credit Note":
                                menuMaster = AbMenuMaster.Sales_Invoice;
                                break;
                            case "Receipt Note":
                            case "Payment":
                            case "Receipt":
                            case "Contra":
                            case "Journal":
                            case "Reversing Journal":
                                menuMaster = AbMenuMaster.Sales_Order;
                                break;
                            default:
                                menuMaster = AbMenuMaster.Sales_Order;
                                break;                            
                        }

                        FABDataService.SaveUpdate_DocumentCategory(apiData, menuMaster, true, info);
                    }
                }
                // The old mappings are replaced by the new ones in one transaction: all or none.
                ABServiceRetObject mapResult = FABDataService.ExecuteMisc(apiData, lstQuery);
                // A non-OK batch result is returned as is, so its message reaches the caller.
                if (mapResult.ReturnCode != APIReturnCode.OK)
                {
                    return mapResult;
                }
                return result.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(SaveTallyVoucherType) + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the import log for the current company filtered by the vtypes text, which is
        /// written into the query itself through ReplaceInQuery rather than bound as a typed
        /// parameter. There is no try block, so exceptions reach the caller instead of becoming an
        /// Error result.
        /// </summary>
        public ABServiceRetObject GetTallyImportLog(string vtypes)
        {
            if (string.IsNullOrWhiteSpace(vtypes))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : " + nameof(vtypes));
            }

            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string resp_msg = string.Empty;

            APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
            if (apiData == null)
            {
                // This path returns a new Error with the message "apiData" rather than the object
                // passed to GetExtendedData.
                return new ABServiceRetObject(APIReturnCode.Error, "apiData");
            }

            DataSet dsLog = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetTallyImportLog, out resp_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, vtypes));
            // Any message from the data layer counts as failure and is checked before the dataset
            // is used.
            if (!string.IsNullOrWhiteSpace(resp_msg))
            {
                return new ABServiceRetObject(APIReturnCode.Error, resp_msg);
            }
            // An empty log counts as success: OK is returned with no JSON attached.
            if (dsLog.IsEmptyDataSet())
            {
                return new ABServiceRetObject(APIReturnCode.OK);
            }
            result.JsonDataTable = dsLog.Tables[0].DataTableToJSon();
            return result.ReturnOK();
        }

        #endregion

        #region EASYCOM
        /// <summary>
        /// Applies each received status to its order by casting the integer status to
        /// POSOrderStatus and calling UpdatePOSOrderStatus with a fixed remark. The context serves
        /// only as a gate, since the update call takes no apiData, and a null list throws on
        /// enumeration and is caught below.
        /// </summary>
        public ABServiceRetObject UpdateOrderStatusFromLANRERIA(List<AbOrderStatus> status_list)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    // The suffix is appended to the preset message so the caller can tell a
                    // context failure from other errors.
                    result.Message += " Returned from API Data";
                    return result;
                }

                foreach (AbOrderStatus info in status_list)
                {
                    FABDataService.UpdatePOSOrderStatus(info.order_id, (POSOrderStatus)info.status, "Update Order From LANRERIA", "", "", "", null);
                }

                return new ABServiceRetObject(APIReturnCode.OK);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + nameof(UpdateOrderStatusFromLANRERIA) + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Pass-through to FABDataService with no context lookup and no exception handling.
        /// </summary>
        public ABServiceRetObject GetItemFromEasyCom()
        {

            return FABDataService.GetItemFromEasyCom();
        }
        #endregion

        #region Amazon
        /// <summary>
        /// Routes an uploaded marketplace report. EPL_CLOUD vendors go to GetOrderFromEasyCom
        /// before any JSON parsing or context lookup, while other vendors have json_data converted,
        /// parsed into a table and saved as a settlement, order or fee report. Nothing in this
        /// method is inside a try block.
        /// </summary>
        public ABServiceRetObject UploadAmazonExcel(ABUploadAmazonExcelInfo info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + nameof(info));
            }

            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if(info.vendor_type == AbECommerceVendorType.EPL_CLOUD)
            {
               return FABDataService.GetOrderFromEasyCom(info);
            }
            else
            {
                // The StringToUnicode output overwrites json_data on info before parsing, so the
                // caller's object holds the converted text afterwards.
                info.json_data = ABConvert.StringToUnicode(info.json_data);
                DataTable dt = info.json_data.JsonToDataTable();
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info.json_data ");
                }
                var apiData = APIExtendedData.GetExtendedData(result, false);
                if (apiData == null)
                {
                    return result;
                }

                // Settlement reports are accepted only for the Amazon vendor type; any other
                // vendor gets an Error saying no settlement import is available.
                if (info.upload_type == AbUploadAmazonExcelType.SettlementReport)
                {
                    if (info.vendor_type == AbECommerceVendorType.Amazon)
                    {
                        var lst = Integration.AmazonIntegration.GetSettlementInfo(dt, info.from_date, info.to_date, info.date_format.ToString());
                        if (lst != null && lst.Count > 0)
                        {
                            return ABAmazonIntegration.GenerateSettlementReport(apiData, info.from_date, info.to_date, info.vendor_type, lst);
                        }
                        // A null or empty list from GetSettlementInfo ends here, and
                        // GenerateSettlementReport is not called.
                        return new ABServiceRetObject(APIReturnCode.Error, "GetSettlementInfo is null");

                    }
                    else
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Settlement Excel not available");
                    }
                }
                else
                {
                    // OrderReport maps to the order mode and every other non-settlement upload
                    // type maps to FeeReport; the initial value holds only until one of the
                    // branches assigns.
                    var report_type = Integration.AmazonIntegration.AmazonReportRequestMode.OrderReport;
                    if (info.upload_type == AbUploadAmazonExcelType.OrderReport)
                    {
                        report_type = Integration.AmazonIntegration.AmazonReportRequestMode.OrderReport;
                    }
                    else
                    {
                        report_type = Integration.AmazonIntegration.AmazonReportRequestMode.FeeReport;
                    }
                    // Here the dates are converted with ToDateTimeFromString, while the settlement
                    // path passes the raw strings; in both paths the date format is passed as
                    // text.
                    return ABAmazonIntegration.SaveReportExcelInDB(apiData, "", info.vendor_type, report_type, info.from_date.ToDateTimeFromString(), info.to_date.ToDateTimeFromString(), "", dt, info.date_format.ToString());
                }
            }
            
        }


        #endregion

        /// <summary>
        /// Escapes a value for use inside a single-quoted MySQL literal by passing it to
        /// MySqlHelper.EscapeString, which puts a backslash before quote characters, so it's
        /// becomes it\'s. Null stays null, and concatenating null into a query string yields
        /// nothing, so the literal reads ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }
    }
}
