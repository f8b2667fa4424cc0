/*
 * Moves stored Shopify order rows into POS orders or invoices: it lists rows that have no matching
 * document yet, deletes rows by id, and converts chosen rows into saved documents. GetPendingOrder
 * and SaveOrderOrInvoice apply the same "not yet posted" filter, which compares shopify_id with
 * udf1 of tr_order or tr_invoice for the matching vtype. SaveOrderOrInvoice reads the posting
 * option from the shop setup, fetches the rows for the requested ids and passes each order's rows
 * to GetAB_POSOrders or GetABInvoices. Every per-order problem is added to a failure table that
 * goes back as JSON, while the call itself still reports success. SaveShopifyOrderOld takes
 * ready-built orders and matches existing ones by remark.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using MySqlX.XDevAPI.Relational;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;

namespace ABServer
{
    static partial class ABShopifyIntegration
    {
        /// <summary>
        /// Returns every shopify_order row of the enterprise and company that has no order or
        /// invoice yet (as pending_for selects) and that falls on the EasyEcom or non-EasyEcom side
        /// of hosting_type. Rows come ordered by created_at, then shopify_id.
        /// </summary>
        internal static ABServiceRetObject GetPendingOrder(APIExtendedData apiData, AbMenuMaster pending_for, EnumeShopHosting hosting_type)
        {
            string sysMessage = "";
            string addFilter = "";
            if (pending_for == AbMenuMaster.Order)
            {
                // The subquery takes the enum's integer value as vtype and skips null udf1, so
                // only orders or invoices that carry a Shopify id can mark a row as already
                // posted.
                addFilter += " and shopify_id Not in (select udf1 from " + "tr_order" + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.Order.GetHashCode() + " and udf1 is not null) ";
            }
            else
            {
                // Any pending_for other than Order is checked against invoices, not only Invoice
                // itself.
                addFilter += " and shopify_id Not in (select udf1 from " + "tr_invoice" + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.Invoice.GetHashCode() + " and udf1 is not null) ";
            }

            // EasyEcom hosting keeps only rows whose shop_name is exactly 'EasyEcom'. Every other
            // hosting type keeps all remaining rows, including those with a null shop_name.
            if (hosting_type == EnumeShopHosting.Easyecom)
            {
                if (offlineparameters.isMDBDataModeforService())
                {
                    // In MDB mode the query uses Access syntax, where concatenating with '' turns
                    // a null shop_name into an empty string before the comparison.
                    addFilter += " and (shop_name & '') = 'EasyEcom'";
                }
                else
                {
                    // The MySQL form does the same null-to-empty step with ifnull, so rows with a
                    // null shop_name never match 'EasyEcom'.
                    addFilter += " and ifnull(shop_name, '') = 'EasyEcom'";
                }
            }
            else
            {
                if (offlineparameters.isMDBDataModeforService())
                {
                    addFilter += " and (shop_name & '') <> 'EasyEcom'";
                }
                else
                {
                    // Without the null-to-empty step, a null shop_name would make the <>
                    // comparison unknown and drop the row, so rows that have no shop name would
                    // disappear from the non-EasyEcom list.
                    addFilter += " and ifnull(shop_name, '') <> 'EasyEcom'";
                }
            }

            DataSet dsList = FABDataService.GetMisc(apiData, " select *  "
                                                           + " from shopify_order "
                                                           + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" + addFilter
                                                           + " order by created_at, shopify_id "
                                                           , DatabaseType.Online, out sysMessage);

            // An empty or missing result still counts as success; only JsonDataTable is left
            // unset, so callers must treat that as "nothing pending" and not as an error.
            if (AbValidateData.IsNotValidDataSet(dsList))
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            else
            {
                // Only the first table of the DataSet is converted to JSON.
                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "")
                {
                    JsonDataTable = ABConvert.DataTableToJSon(dsList.Tables[0])
                };

                return ret; ;
            }
        }

        /// <summary>
        /// Deletes the given Shopify order ids for the caller's enterprise and company through the
        /// DeleteShopifyOrderByIDs query subtype, which takes the ids as text substituted into the
        /// query.
        /// </summary>
        internal static ABServiceRetObject ClearShopifyOrder(APIExtendedData apiData, List<string> lstOrder)
        {
            // A null or empty list is rejected here; this also guarantees the trailing comma
            // removed below exists.
            if (lstOrder == null || lstOrder.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid Input: lstOrders");
            }

            StringBuilder sb = new StringBuilder();
            foreach (string s in lstOrder)
            {
                // Each id is wrapped in single quotes with inner quotes doubled, and a null id
                // becomes ''. For example, ["A", "B'C"] builds 'A','B''C',.
                sb.Append("'" + (s ?? "").Replace("'", "''") + "',");
            }

            string order_ids = sb.ToString();
            // Drops the final comma. The list is non-empty, so the string has at least three
            // characters ("'',").
            order_ids = order_ids.Remove(order_ids.Length - 1);

            List<SetDataInfo> lstQueryData = new List<SetDataInfo>();
            // Enterprise and company go in as Guid parameters. The id list is passed as
            // ReplaceInQuery, so it must already be quoted and escaped, as done above.
            lstQueryData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteShopifyOrderByIDs, new QueryParamML[]
               {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, order_ids),
               }));

            return DataAccess.SetData(apiData, lstQueryData);
        }

        /// <summary>
        /// Turns the chosen pending Shopify orders into POS orders or invoices, one document per
        /// distinct shopify_id. The result is Success unless none of the ids is pending. Failed or
        /// skipped ids come back as rows of the JSON failure table.
        /// </summary>
        internal static ABServiceRetObject SaveOrderOrInvoice(APIExtendedData apiData, string counter_id, string shop_name, List<string> lstOrders, AbMenuMaster save_for)
        {
            if (lstOrders == null || lstOrders.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid Input: lstOrders");
            }

            StringBuilder sb = new StringBuilder();
            foreach (string v in lstOrders)
            {
                // Builds the same quoted, escaped, comma-separated id list as ClearShopifyOrder,
                // for use in the IN clause below.
                sb.Append("'" + (v ?? "").Replace("'", "''") + "',");
            }

            string order_ids = sb.ToString();
            order_ids = order_ids.Remove(order_ids.Length - 1);

            string sysMessage = "";
            #region Get Save For
            // The shop setup decides the target. A posting option of Invoice saves invoices; any
            // other option saves orders.
            var apiSetup = GetSetup(apiData, shop_name, out sysMessage);
            // The save_for argument is replaced here, so the value passed by the caller has no
            // effect on which document type is created.
            save_for = apiSetup.posting_option == Integration.ShopifyIntegration.PostingOption.Invoice ? AbMenuMaster.Invoice : AbMenuMaster.Order;
            string addFilter = "";
            // orderOrInvoice names the target table, and the same name is used both in this filter
            // and in the per-id recheck inside the loop.
            string orderOrInvoice = save_for == AbMenuMaster.Order ? "tr_order" : "tr_invoice";
            addFilter += " and shopify_id Not in (select udf1 from " + orderOrInvoice + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + save_for.GetHashCode() + " and udf1 is not null) ";
            #endregion Get Save for

            // Fetches only the requested ids that are still pending. One shopify_id can return
            // several rows, and each row becomes one item line in the converter.
            DataSet dsList = FABDataService.GetMisc(apiData, " select *  "
                                                           + " from shopify_order "
                                                           + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" + addFilter
                                                           + " and shopify_id in (" + order_ids + ") "
                                                           + " order by created_at, shopify_id "
                                                           , DatabaseType.Online, out sysMessage);

            // When none of the requested ids is pending, the whole call fails and no failure table
            // is built.
            if (AbValidateData.IsNotValidDataSet(dsList))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "No order is pending for process");
            }

            ABServiceRetObject retVal = new ABServiceRetObject(APIReturnCode.Success, "");
            // dtFailed starts with no columns; AbGeneralFunction.AddInFail fills it.
            DataTable dtFailed = new DataTable();
            List<string> lstProcesed = new List<string>();

            // Loops over the caller's ids, not over the fetched rows, so an id that was filtered
            // out above still gets its own failure row.
            foreach (string shopify_id in lstOrders)
            {
                // Duplicate ids in lstOrders are handled once. For example, ["101","101","102"]
                // runs two conversions.
                if (!lstProcesed.Contains(shopify_id))
                {
                    lstProcesed.Add(shopify_id);

                    // Doubles single quotes so an id containing one still works inside the
                    // DataTable.Select filter below.
                    string safe_shopify_id = (shopify_id ?? "").Replace("'", "''");

                    // Collects every fetched row for this order. The converters read the header
                    // fields from the first row and build one item per row.
                    DataRow[] drShopifyOrderArray = dsList.Tables[0].Select("shopify_id = '" + safe_shopify_id + "'");
                    if (drShopifyOrderArray == null || drShopifyOrderArray.Length == 0)
                    {
                        // An id that was requested but not returned by the pending query (unknown,
                        // or already posted) is reported here and not converted.
                        AbGeneralFunction.AddInFail(dtFailed, 0, shopify_id, "Invalid Order or Already Processed");
                        continue;
                    }

                    // Rechecks the target table for this single id just before saving. An id that
                    // already has a document with that udf1 is reported as already processed
                    // instead of being saved a second time.
                    if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData, " select id  "
                                                                                   + " from " + orderOrInvoice + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + save_for.GetHashCode() + " and udf1 is not null and udf1 = '" + safe_shopify_id + "' "
                                                                                   , DatabaseType.Online, out sysMessage)))
                    {
                        AbGeneralFunction.AddInFail(dtFailed, 0, shopify_id, "Already Processed");
                        continue;
                    }

                    #region Save as Order
                    if (save_for == AbMenuMaster.Order)
                    {
                        AbIPOSOrder v;
                        // A null result means the converter has already written its failure row
                        // (for example, when the POS customer could not be created), so nothing
                        // more is added here.
                        v = GetAB_POSOrders(apiData, counter_id, drShopifyOrderArray, dtFailed);

                        if (v != null)
                        {
                            // Item lines are dropped one by one for invalid SKUs or missing item
                            // info. If every line was dropped, the order is reported and not
                            // saved.
                            if (v.item_detail.Count <= 0)
                            {
                                AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + shopify_id, "No Item to Save");
                            }
                            else
                            {
                                // Saves as a new order (insert flag true). A failed save is
                                // recorded with the service message, and the loop moves on to the
                                // next id.
                                ABServiceRetObject saveRet = FABDataService.SaveUpdate_POSOrder(apiData, AbMenuMaster.Order, true, v);
                                if (saveRet.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + shopify_id, saveRet.Message);
                                }
                            }
                        }
                    }
                    #endregion Save as Order
                    else
                    {
                        AbIPOSInvoice v;
                        // Invoice path; it mirrors the order path, using GetABInvoices and
                        // SaveUpdate_POSInvoice.
                        v = GetABInvoices(apiData, counter_id, drShopifyOrderArray, dtFailed);

                        // A null invoice is skipped here without adding a failure row of its own.
                        if (v != null)
                        {
                            if (v.item_detail.Count <= 0)
                            {
                                AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + shopify_id, "No Item to Save");
                            }
                            else
                            {
                                ABServiceRetObject saveRet = FABDataService.SaveUpdate_POSInvoice(apiData, AbMenuMaster.Invoice, true, v);
                                if (saveRet.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + shopify_id, saveRet.Message);
                                }
                            }
                        }
                    }
                }
            }

            // Failures are attached only when at least one exists; retVal keeps ReturnCode Success
            // in either case.
            if (dtFailed.Rows.Count > 0)
            {
                retVal.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
            }
            return retVal;
        }

        /// <summary>
        /// Saves each supplied order, updating the order whose remark matches and inserting a new
        /// one otherwise. Every failed save is collected into one multi-line error message.
        /// </summary>
        internal static ABServiceRetObject SaveShopifyOrderOld(List<AbIPOSOrder> lstDetail)
        {
            if (lstDetail == null || lstDetail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: lstDetail" + lstDetail);
            }

            ABServiceRetObject retVal = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            string message = "";
            string sysMessage = "";
            try
            {
                // The request context comes from GetExtendedData instead of a parameter. When it
                // yields null, retVal is returned as it stands after that call.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retVal, false, "");
                if (apiData == null)
                {
                    return retVal;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                foreach (AbIPOSOrder v in lstDetail)
                {
                    // The lookup key is the remark text, with quotes doubled. If several orders
                    // share a remark, only the first row returned is used.
                    DataSet dsOrderInfo = FABDataService.GetMisc(apiData, " select id, prefix, num, suffix, vno "
                                                                           + " from tr_order "
                                                                           + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and remark = '" + (v.remark ?? "").Replace("'", "''") + "'"
                                                                           , DatabaseType.Online, out sysMessage);

                    bool isInsert = false;
                    if (!AbValidateData.IsNotValidDataSet(dsOrderInfo))
                    {
                        isInsert = false;
                        // Copies the existing id and voucher numbering onto v, so the save updates
                        // that order and keeps its number instead of creating a new one.
                        DataRow dr = dsOrderInfo.Tables[0].Rows[0];

                        v.id = ABConvert.ToString(dr["id"]);
                        v.voucher_number.prefix = ABConvert.ToString(dr["prefix"]);
                        v.voucher_number.num = ABConvert.ToInt32(dr["num"]);
                        v.voucher_number.suffix = ABConvert.ToString(dr["suffix"]);
                        v.voucher_number.vno = ABConvert.ToString(dr["vno"]);
                    }
                    else
                    {
                        // New orders get fresh numbering, and the save is told to insert.
                        v.voucher_number = new AbIVoucherNumbering();
                        isInsert = true;
                    }

                    // retVal is overwritten on each pass, so only the accumulated message shows
                    // whether any earlier order failed.
                    retVal = FABDataService.SaveUpdate_POSOrder(apiData, AbMenuMaster.Order, isInsert, v);
                    if (retVal.ReturnCode != APIReturnCode.Success)
                    {
                        // The error line uses the voucher number as it stands when the save
                        // returns; for a new order that may still be empty.
                        message += "PO No: " + v.voucher_number.vno + " Error: " + retVal.Message + Environment.NewLine;
                    }
                }

                // One failed order makes the whole call return GeneralError with every collected
                // line, even though the other orders were saved.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, message);
                }
                else
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged without request context and then returned as a general
                // error, so no exception escapes to the caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveShopifyOrder" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #region Private Methods

        /// <summary>
        /// Builds one unsaved POS order from the rows of a single Shopify order. The first row
        /// supplies the header and customer fields, and every row supplies one item line. It
        /// returns null only when creating a missing POS customer fails; lines with invalid items
        /// are reported in dtFailed and skipped. The returned order may have no items, which the
        /// caller checks.
        /// </summary>
        private static AbIPOSOrder GetAB_POSOrders(APIExtendedData apiData, string counter_id, DataRow[] drShopifyOrderArray, DataTable dtFailed)
        {
            // The caller always passes at least one row, since the empty case is reported before
            // this method is called.
            DataRow drShopifyOrder = drShopifyOrderArray[0];

            AbIPOSOrder v = new AbIPOSOrder();

            string order_id = ABConvert.ToString(drShopifyOrder["shopify_id"]);

            string sysMessage = "";

            // The id is generated here, before the save; GetItemInfo below receives it as the
            // document id.
            v.id = Guid.NewGuid().ToString();

            /////Get POS Counter document Category
            v.counter.id = counter_id;
            // The counter's document category becomes the order category. When the counter is not
            // found, the category is left unchanged.
            DataSet dsCat = FABDataService.GetMisc(apiData, "select document_category_id " 
                                                        + " from mst_pos_counter "
                                                        + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'"
                                                        + "  and id = '" + (counter_id ?? "").Replace("'", "''") + "'"
                                                        , DatabaseType.Online, out sysMessage);

            if (!AbValidateData.IsNotValidDataSet(dsCat))
            {
                v.category.id = ABConvert.ToString(dsCat.Tables[0].Rows[0]["document_category_id"]);
            } 

            /////Get or Create Customer
            string customerCode = "SP_" + ABConvert.ToString(drShopifyOrder["customer_id"]);
            
            // The POS customer is matched on referal_code "SP_" plus the Shopify customer id. For
            // example, customer 555 gives SP_555. Every order from that customer reuses the same
            // POS customer.
            DataSet dsPosCust = FABDataService.GetMisc(apiData, " select id, name "
                                                                + " from mst_pos_customer "
                                                                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and referal_code = '" + customerCode.Replace("'", "''") + "'", DatabaseType.Online, out sysMessage);

            if (!AbValidateData.IsNotValidDataSet(dsPosCust))            ////Get Data
            {
                v.pos_party.id = ABConvert.ToString(dsPosCust.Tables[0].Rows[0]["id"]);
            }
            else                        //////Create Data
            {
                // For a new customer, the code and referal_code are both set to the SP_ key, so
                // the next order from this customer finds this record.
                AbIPOSCustomerMaster pm = new AbIPOSCustomerMaster();
                pm.id = Guid.NewGuid().ToString();
                pm.code = customerCode;
                pm.referal_code = customerCode;
                pm.name = ABConvert.ToString(drShopifyOrder["customer_first_name"]) + " " + ABConvert.ToString(drShopifyOrder["customer_last_name"]);
                pm.address.email = ABConvert.ToString(drShopifyOrder["email"]);
                pm.address.phone = ABConvert.ToString(drShopifyOrder["phone"]);
                // The full billing address is not cut to length here, unlike shipping_address and
                // the order's own addresses, which are cut to 200 characters.
                pm.address.address = ABConvert.ToString(drShopifyOrder["billing_address1"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["billing_address2"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["city"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["province"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["zip"]);
                pm.address.pin = ABConvert.ToString(drShopifyOrder["zip"]);
                pm.address.longitude = ABConvert.ToString(drShopifyOrder["longitude"]);
                pm.address.latitude = ABConvert.ToString(drShopifyOrder["latitude"]);
                pm.address.country = ABConvert.ToString(drShopifyOrder["country"]);
                // An empty country falls back to the company's country, so the state and city
                // lookups below have a parent to resolve against.
                if (string.IsNullOrWhiteSpace(pm.address.country))
                {
                    pm.address.country = ServerStatic.GetCompanyBasicSetup(apiData).address.country;
                }
                // State is resolved by province name within the country, and city by name within
                // that state, so the city lookup depends on the state found first.
                pm.address.state = FABImportService.GetID(apiData, AbMasterListType.CountryState, ABConvert.ToString(drShopifyOrder["province"]), pm.address.country);
                pm.address.city = FABImportService.GetID(apiData, AbMasterListType.CITY, ABConvert.ToString(drShopifyOrder["city"]), pm.address.state);
                pm.shipping_address = ABConvert.LeftString(ABConvert.ToString(drShopifyOrder["shipping_address1"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["shipping_address2"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_city"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_province"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_zip"]), 200);

                // A failed customer save stops this order: the failure row is added and null is
                // returned before any item is built.
                ABServiceRetObject serviceRet = FABDataService.SaveUpdate_POS_Customer(apiData, true, pm);
                if (serviceRet.ReturnCode != APIReturnCode.Success)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Unable to create POS Customer: " + serviceRet.Message);
                    return null;
                }
                v.pos_party.id = pm.id;
            }

            v.ref_no = ABConvert.ToString(drShopifyOrder["order_number"]);
            v.ref_date = ABConvert.ToString(drShopifyOrder["created_at"]);
            v.billing_address = ABConvert.LeftString(ABConvert.ToString(drShopifyOrder["billing_address1"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["billing_address2"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["city"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["province"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["zip"]), 200);

            v.shipping_address = ABConvert.LeftString(ABConvert.ToString(drShopifyOrder["shipping_address1"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["shipping_address2"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_city"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_province"]) + " "
                                     + ABConvert.ToString(drShopifyOrder["ship_zip"]), 200);

            v.vdate = ABConvert.ToString(drShopifyOrder["created_at"]);

            // This first place-of-supply and destination pair is overwritten by the ship-first
            // choice just below.
            v.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMasterListType.CountryState, ABConvert.ToString(drShopifyOrder["province"]), ABConvert.ToString(drShopifyOrder["country"]));
            v.logistic.destination = ABConvert.ToString(drShopifyOrder["city"]);

            // Place of supply prefers the shipping province and falls back to the billing
            // province; both are looked up in the order's country.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(drShopifyOrder["ship_province"])))
            {
                v.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMasterListType.CountryState, ABConvert.ToString(drShopifyOrder["province"]), ABConvert.ToString(drShopifyOrder["country"]));
            }
            else
            {
                v.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMasterListType.CountryState, ABConvert.ToString(drShopifyOrder["ship_province"]), ABConvert.ToString(drShopifyOrder["country"]));
            }

            // Destination likewise prefers ship_city and falls back to the billing city.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(drShopifyOrder["ship_city"])))
            {
                v.logistic.destination = ABConvert.ToString(drShopifyOrder["city"]);
            }
            else
            {
                v.logistic.destination = ABConvert.ToString(drShopifyOrder["ship_city"]);
            }

            v.document_billing_charges = new AbIDocumentBillingCharges();
            v.salesman.id = "";
            v.payment_mode = AbPOSOrderPaymentMode.Cash;
            // The remark ends with " #" plus the Shopify id. For example, a note "Gift" on order
            // 1001 gives "Gift #1001".
            v.remark = ABConvert.ToString(drShopifyOrder["ord_note"]) + " #" + order_id;
            v.voucher_number = new AbIVoucherNumbering();
            v.advance = 0;
            v.cheque_no = "";
            v.delivery_option = AbPOSOrderDeliveryOption.Take_Away;
            v.item_detail = new List<AbItemDetail>();
            // order_id goes first in udf_list. The pending filters in this class compare
            // shopify_id with udf1. The rest of the list holds cancel reason, gateway, first name,
            // phone, then the ship name and ship phone.
            v.udf_list.Add(order_id);
            v.udf_list.Add(ABConvert.ToString(drShopifyOrder["cancel_reason"]));
            v.udf_list.Add(ABConvert.ToString(drShopifyOrder["gateway"]));

            v.udf_list.Add(ABConvert.ToString(drShopifyOrder["customer_first_name"]));
            v.udf_list.Add(ABConvert.ToString(drShopifyOrder["phone"]));

            // When no ship name is given, the recipient falls back to the customer's full name;
            // the phone below falls back the same way.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(drShopifyOrder["ship_name"])))
            {
                v.udf_list.Add(ABConvert.ToString(drShopifyOrder["customer_first_name"]) + " " + ABConvert.ToString(drShopifyOrder["customer_last_name"]));
            }
            else
            {
                v.udf_list.Add(ABConvert.ToString(drShopifyOrder["ship_name"]));
            }

            if (string.IsNullOrWhiteSpace(ABConvert.ToString(drShopifyOrder["ship_phone"])))
            {
                v.udf_list.Add(ABConvert.ToString(drShopifyOrder["phone"]));
            }
            else
            {
                v.udf_list.Add(ABConvert.ToString(drShopifyOrder["ship_phone"]));
            }

            // taxes_included equal to 1 marks prices as tax-inclusive. Any other value, null
            // included, gives exclusive tax, which also adds the tax to bill_amount at the end.
            bool IsComputebleTax = (ABConvert.ToInt32(drShopifyOrder["taxes_included"]) == 1);
            v.tax_style = IsComputebleTax ? ABTaxStyle.Inclusive : ABTaxStyle.Exclusive;

            string curreny_code = ABConvert.ToString(drShopifyOrder["currency_name"]);
            // An empty currency name falls back to the company's base currency code.
            if (curreny_code == "")
            {
                curreny_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
            }
            v.currency_code = curreny_code;

            // total_calc_amount is the order value at shop prices across every row, including rows
            // that are skipped later for invalid SKUs. For example, 2 × 300 plus 1 × 400 gives
            // 1000.
            double total_calc_amount = 0;
            foreach (DataRow x in drShopifyOrderArray)
            {
                total_calc_amount += ABConvert.ToDouble(x["det_fulfillable_quantity"]) * ABConvert.ToDouble(x["det_price"]);
            }

            foreach (DataRow x in drShopifyOrderArray)
            {
                AbItemDetail d = new AbItemDetail();
                // The item is resolved from SKU and item name. An empty Guid means no match, so
                // this line is reported and skipped while the other lines still proceed.
                d.item.id = FABDataService.GetItemID(apiData, ABConvert.ToString(x["det_sku"]), ABConvert.ToString(x["item_name"]));
                if (ABConvert.ToGuid(d.item.id) == Guid.Empty)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid SKU " + ABConvert.ToString(x["det_sku"]));
                    continue;
                }

                // Item info is fetched for this document's id and date with the Order menu type.
                // Missing or unparsable info skips the line.
                ABServiceRetObject serviceRetItemInfo = FABDataService.GetItemInfo(apiData, d.item.id, 0, "", "", "", v.id, v.vdate, AbMenuMaster.Order, "", "", 0, "", "", AbGetItemInfoCallingFrom.PosDispatchSave);
                AbIItemInfo itmInfo = ABConvert.JsonToClass(typeof(AbIItemInfo), serviceRetItemInfo.JsonDataTable) as AbIItemInfo;
                if (itmInfo == null)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid SKU " + ABConvert.ToString(x["det_sku"]) + ", Item Info not found");
                    continue;
                }

                d.qty = ABConvert.ToDouble(x["det_fulfillable_quantity"]);

                // Items without an MRP keep the shop price as rate and use the line's total
                // discount as the item discount. Items with an MRP use MRP as rate, and the
                // discount is the gap between MRP and the shop price.
                if (itmInfo.mrp == 0)
                {
                    d.rate = ABConvert.ToDouble(x["det_price"]);
                    d.misc1_value = -1 * ABConvert.ToDouble(x["det_total_discount"]);
                    if (itmInfo.rate != 0)
                    {
                        // The rate is taken against the item's master rate, not the shop price.
                        // For example, a discount of 10 on a master rate of 200 gives 5.
                        d.misc1_rate = Math.Abs(d.misc1_value / itmInfo.rate * 100);   ////Positive Rate means Discount
                    }
                }
                else
                {
                    d.rate = itmInfo.mrp;
                    // For example, MRP 500 and shop price 450 give a per-unit value of -50 and a
                    // rate of 10. With qty 2, the value is then scaled to -100.
                    d.misc1_value = -1 * Math.Abs((itmInfo.mrp - ABConvert.ToDouble(x["det_price"])));
                    if (itmInfo.mrp != 0)
                    {
                        d.misc1_rate = Math.Abs(d.misc1_value / itmInfo.mrp * 100);             ////Positive Rate means Discount
                        d.misc1_value *= d.qty;
                    }
                }
                d.mrp = itmInfo.mrp;
                // The amount is qty times the chosen rate, so for MRP items it is counted at MRP.
                // The discount value above brings the total back down.
                d.amount = d.qty * d.rate;
                d.tax.id = itmInfo.tax_code_id;
                d.tax_rate = itmInfo.tax_rate;
                d.unit.id = itmInfo.stock_unit_id;

                AbISalesSetup setup_sales = ServerStatic.GetCompanySalesSetup(apiData);
                double taxable_amount = d.amount;
                // The line's share of the order discount and shipping goes by its value at the shop's price, as total_calc_amount does.
                double line_value = d.qty * ABConvert.ToDouble(x["det_price"]);
                // The item discount lowers the taxable amount only when the first item-wise
                // billing setup is ExclusiveforTax.
                if (d.misc1_value != 0)
                {
                    if (setup_sales.billing_setup_item_wise != null)
                    {
                        if (setup_sales.billing_setup_item_wise.Count > 0)
                        {
                            if (setup_sales.billing_setup_item_wise[0].tax_behaviour == ABTaxBehaviourType.ExclusiveforTax)
                            {
                                taxable_amount += d.misc1_value;
                            }
                        }
                    }
                }

                // The document-wise discount uses setup entry 0. This line's share is
                // total_discount × line_value / total_calc_amount; for example, a discount of 40
                // on a line worth 250 out of 1000 gives 10. Its sign follows the setup's add or
                // deduct choice, and the share is recorded as document_misc1_value.
                if (ABConvert.ToDouble(drShopifyOrder["total_discount"]) != 0)
                {
                    if (setup_sales.billing_setup_document_wise != null)
                    {
                        if (setup_sales.billing_setup_document_wise.Count > 0)
                        {
                            if (total_calc_amount != 0)
                            {
                                if (setup_sales.billing_setup_document_wise[0].tax_behaviour == ABTaxBehaviourType.ExclusiveforTax)
                                {
                                    if (setup_sales.billing_setup_document_wise[0].add_deduct == ABBillSetupAddDeduct.Addition)
                                    {
                                        taxable_amount += (ABConvert.ToDouble(x["total_discount"]) * line_value / total_calc_amount);
                                        d.document_misc1_value = ABConvert.ToDouble(x["total_discount"]) * line_value / total_calc_amount;
                                    }
                                    else
                                    {
                                        taxable_amount -= (ABConvert.ToDouble(x["total_discount"]) * line_value / total_calc_amount);
                                        d.document_misc1_value = -1 * ABConvert.ToDouble(x["total_discount"]) * line_value / total_calc_amount;
                                    }
                                }
                            }
                        }
                    }
                }

                // Shipping uses document-wise setup entry 1 and is split across lines the same
                // way. For example, shipping of 50 on a 250-of-1000 line gives 12.5, stored in
                // document_misc2_value.
                if (ABConvert.ToDouble(x["total_shipping"]) != 0)
                {
                    if (setup_sales.billing_setup_document_wise != null)
                    {
                        if (setup_sales.billing_setup_document_wise.Count > 1)
                        {
                            if (setup_sales.billing_setup_document_wise[1].tax_behaviour == ABTaxBehaviourType.ExclusiveforTax)
                            {
                                if (setup_sales.billing_setup_document_wise[1].add_deduct == ABBillSetupAddDeduct.Addition)
                                {
                                    taxable_amount += (ABConvert.ToDouble(x["total_shipping"]) * line_value / total_calc_amount);
                                    d.document_misc2_value = ABConvert.ToDouble(x["total_shipping"]) * line_value / total_calc_amount;
                                }
                                else
                                {
                                    taxable_amount -= (ABConvert.ToDouble(x["total_shipping"]) * line_value / total_calc_amount);
                                    d.document_misc2_value = -1 * ABConvert.ToDouble(x["total_shipping"]) * line_value / total_calc_amount;
                                }
                            }
                        }
                    }
                }

                // For inclusive prices, tax is taken out of the amount. For example, 118 at 18
                // percent gives a taxable amount of 100.00 and tax of 18.00. Exclusive prices, and
                // zero tax rates, use the amount as taxable.
                if (d.tax_rate != 0)
                {
                    if (v.tax_style == ABTaxStyle.Inclusive)
                    {
                        d.taxable = Math.Round(taxable_amount / (1 + d.tax_rate / 100), 2);
                    }
                    else
                    {
                        d.taxable = taxable_amount;
                    }
                }
                else
                {
                    d.taxable = taxable_amount;
                }

                d.tax_amount = Math.Round(d.taxable * d.tax_rate / 100, 2);

                // Only lines that survived the checks add to the order totals, so lines skipped
                // above change neither bill_value nor tax totals.
                v.document_billing_charges.item_misc1_total += d.misc1_value;
                v.document_billing_charges.item_misc2_total += d.misc2_value;
                v.document_billing_charges.item_misc3_total += d.misc3_value;
                v.document_billing_charges.bill_value += d.amount;
                v.document_billing_charges.taxable_total += d.taxable;
                v.document_billing_charges.tax_amount_total += d.tax_amount;

                v.item_detail.Add(d);
            }

            // The order-level discount is stored as a negative value and shipping as a positive
            // one, taken from the first row.
            v.document_billing_charges.misc1_value = -1 * ABConvert.ToDouble(drShopifyOrder["total_discount"]);
            v.document_billing_charges.misc2_value = ABConvert.ToDouble(drShopifyOrder["total_shipping"]);

            // Example: a bill value of 1000, discount -40, shipping 50 and item discounts of -100
            // give 910. When prices are tax-exclusive, tax of 90 is then added, for 1000.
            v.document_billing_charges.bill_amount = v.document_billing_charges.bill_value + v.document_billing_charges.misc1_value + v.document_billing_charges.misc2_value + v.document_billing_charges.misc3_value + v.document_billing_charges.item_misc1_total + v.document_billing_charges.item_misc2_total + v.document_billing_charges.item_misc3_total;
            if (!IsComputebleTax)
            {
                v.document_billing_charges.bill_amount += v.document_billing_charges.tax_amount_total;
            }
            return v;
        }

        #endregion          Private Methods
    }
}
