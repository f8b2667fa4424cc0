/*
 * Turns WooCommerce orders held in the WooCommerce_order staging table, one row per order line,
 * into POS sales orders or POS invoices. GetPendingOrder lists staged rows whose WooCommerce id is
 * not yet in udf1 of a saved order or invoice. ClearWooCommerceOrder deletes staged rows by id.
 * SaveOrderOrInvoice reads the shop setup to choose the document type, loads the requested pending
 * rows in one query, groups them by WooCommerce id and passes each group to GetABOrders or
 * GetABInvoices. Those builders find or create the POS customer, resolve each line through GetItem
 * and total the lines before the caller saves the document. Problems with single orders or lines
 * go into one shared failure table, which is returned as JSON, so one bad order does not stop the
 * batch.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Data;
using System.Linq;
using ABGeneral;


namespace ABServer
{
    #region Main Service

    internal partial class ABWooCommerceIntegration
    {
        #region ABWooCommerceIntegration

        /// <summary>
        /// Prepares a caller-supplied value for use inside a single-quoted MySQL literal. A null is
        /// turned into an empty string before EscapeString is reached, so the query then compares
        /// against ''.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Lists the staged rows that do not yet have a document of the kind given by pending_for.
        /// eMenu_MOB_Order checks tr_order, and every other value checks tr_invoice. An empty
        /// result still returns Success, just without JsonDataTable, so a caller detects "nothing
        /// pending" from the missing table, not from the return code.
        /// </summary>
        internal static ABServiceRetObject GetPendingOrder(APIExtendedData apiData, AbMenuMaster pending_for)
        {
            string sqlErr = ""; string pending_filter = "";
            if (pending_for == AbMenuMaster.eMenu_MOB_Order)
            {
                // A staged row counts as pending while its WooCommerce_id is absent from udf1 of
                // this company's documents with the matching vtype. GetHashCode on an int-backed
                // enum returns its numeric value, so vtype is compared with the menu number. The
                // "udf1 is not null" test matters: in SQL, NOT IN against a subquery that yields a
                // NULL matches no rows, which would hide every pending order.
                pending_filter += " and WooCommerce_id Not in (select udf1 from tr_order where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.eMenu_MOB_Order.GetHashCode() + " and udf1 is not null) ";
            }
            else
            {
                pending_filter += " and WooCommerce_id Not in (select udf1 from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.eMenu_MOb_Invoice.GetHashCode() + " and udf1 is not null) ";
            }

            // Ordering by created_at and then WooCommerce_id returns the oldest orders first. It
            // also keeps the rows of one order next to each other, as long as those rows share
            // created_at.
            DataSet dsRet =
                FABDataService.GetMisc(apiData
                                        , " select *  from WooCommerce_order  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'"
                                            + pending_filter + " order by created_at, WooCommerce_id "
                                        , DatabaseType.Online
                                        , out sqlErr);

            if (AbValidateData.IsNotValidDataSet(dsRet))
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            else
            {
                ABServiceRetObject retData = new ABServiceRetObject(APIReturnCode.Success, "");
                // The whole first table, with every column of the staging rows, is serialised to
                // JSON for the caller.
                retData.JsonDataTable = ABConvert.DataTableToJSon(dsRet.Tables[0]);
                return retData;
            }
        }

        /// <summary>
        /// Deletes the staged rows for the given WooCommerce ids, within the caller's enterprise
        /// and company only. No pending check is made here, so staged rows are removed whether or
        /// not a document was saved for them.
        /// </summary>
        internal static ABServiceRetObject ClearWooCommerceOrder(APIExtendedData apiData, List<string> lstOrder)
        {
            // This guard also protects the list building below. With no ids the builder would hold
            // an empty string, and Remove(-1) would throw instead of returning this error.
            if (lstOrder == null || lstOrder.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.DeveloperError, "Invalid Input: lstOrders");
            }
            System.Text.StringBuilder sbWooCommerceID = new System.Text.StringBuilder();
            foreach (string id in lstOrder)
            {
                // Each id is escaped, quoted and followed by a comma. Example: ids 101 and 102
                // give '101','102', and the Remove below drops the last comma to leave
                // '101','102'.
                sbWooCommerceID.Append("'" + SqlEscape(id) + "',");
            }
            string strWooCommerceID = sbWooCommerceID.ToString();
            strWooCommerceID = strWooCommerceID.Remove(strWooCommerceID.Length - 1);

            List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();
            // The enterprise and company go in as Guid parameters. The id list is a ReplaceInQuery
            // parameter, meaning text placed into the stored delete query, which is why each id
            // was escaped and quoted above.
            setDataInfoList.Add(
                new SetDataInfo(
                    DatabaseType.Online, DataAccess.SetQuerySubType.DeleteWooCommerceOrderByIDs,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, strWooCommerceID, 0)
                )
            );
            // The SetData result is returned as it is, so its code and message reach the caller
            // unchanged.
            return DataAccess.SetData(apiData, setDataInfoList);
        }

        /// <summary>
        /// Builds and saves one document for each distinct requested id that is still pending for
        /// shop_name, and sets counter_id on every document built. Returns DeveloperError when none
        /// of the ids is pending. Otherwise returns Success, with JsonDataTable set only when at
        /// least one order or line failed.
        /// </summary>
        internal static ABServiceRetObject SaveOrderOrInvoice(APIExtendedData apiData, string counter_id, string shop_name, List<string> lstOrders, AbMenuMaster save_for)
        {
            // Orders are created per id in lstOrders order; a failure on one order is recorded in
            // the failed table and processing continues with the next, so the call still returns
            // Success with the failures in JsonDataTable.
            if (lstOrders == null || lstOrders.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.DeveloperError, "Invalid Input: lstOrders");
            }
            // This builds the same quoted, comma-separated id list as ClearWooCommerceOrder. The
            // guard above keeps Remove from running on an empty string.
            System.Text.StringBuilder sbWooCommerceID = new System.Text.StringBuilder();
            foreach (string id in lstOrders)
            {
                sbWooCommerceID.Append("'" + SqlEscape(id) + "',");
            }
            string strWooCommerceID = sbWooCommerceID.ToString();
            strWooCommerceID = strWooCommerceID.Remove(strWooCommerceID.Length - 1);
            string sqlErr = "";

            // The setup is looked up by shop name, and its posting_option is the only field used
            // here.
            Integration.WooCommerceIntegration.IntegrationSetup objSetup = GetSetup(apiData, shop_name, out sqlErr);
            // The shop setup decides the document type, so the save_for argument passed in is
            // always overwritten here and only the setup's posting option matters.
            if (objSetup.posting_option == Integration.WooCommerceIntegration.PostingOption.Invoice)
            {
                save_for = AbMenuMaster.eMenu_MOb_Invoice;
            }
            else
            {
                save_for = AbMenuMaster.eMenu_MOB_Order;
            }

            // The pending filter repeats the one in GetPendingOrder so that an order already saved
            // (its id stored in udf1 of tr_order or tr_invoice) drops out of the selection and is
            // reported as already processed instead of being saved twice.
            string pending_filter = "";
            if (save_for == AbMenuMaster.eMenu_MOB_Order)
            {
                pending_filter += " and WooCommerce_id Not in (select udf1 from tr_order where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.eMenu_MOB_Order.GetHashCode() + " and udf1 is not null) ";
            }
            else
            {
                pending_filter += " and WooCommerce_id Not in (select udf1 from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + AbMenuMaster.eMenu_MOb_Invoice.GetHashCode() + " and udf1 is not null) ";
            }

            // One query fetches the rows of every requested id at once, limited to this shop and
            // to ids not yet saved. The loop below then splits them per order in memory instead of
            // querying once per id.
            DataSet dsAllOrders =
                FABDataService.GetMisc(apiData
                                        , " select *  from WooCommerce_order  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'"
                                            + " and WooCommerce_id in (" + strWooCommerceID + ") and shop_name = '" + SqlEscape(shop_name) + "'"
                                            + pending_filter
                                            + " order by created_at, WooCommerce_id "
                                        , DatabaseType.Online
                                        , out sqlErr);

            if (AbValidateData.IsNotValidDataSet(dsAllOrders))
            {
                // When none of the requested ids is pending, the whole call fails and nothing is
                // built or saved. This differs from the per-order failures below, which are still
                // reported under Success.
                return new ABServiceRetObject(APIReturnCode.DeveloperError, "No order is pending for process");
            }
            else
            {
                ABServiceRetObject retData = new ABServiceRetObject(APIReturnCode.Success, "");
                // The failure table is shared: GetItem and both builders append to it through
                // AddInFail, so line-level and order-level problems end up in one list.
                DataTable dtFailed = new DataTable();
                List<string> lstProcessedOrder = new List<string>();
                // Duplicate ids in lstOrders are handled once; the processed list keeps a repeated
                // id from creating a second document in the same call.
                foreach (string id in lstOrders)
                {
                    if (!lstProcessedOrder.Contains(id))
                    {
                        lstProcessedOrder.Add(id);
                        // WooCommerce_order holds one row per order line, so all rows with this id
                        // together make one document. The quote doubling follows the
                        // DataTable.Select expression syntax, not SQL escaping.
                        DataRow[] drArray = dsAllOrders.Tables[0].Select("WooCommerce_id = '" + (id ?? "").Replace("'", "''") + "'");
                        // An empty match means the id was not in the query result: it belongs to
                        // another shop, is not staged, or already has a saved document. Select
                        // returns an empty array rather than null, so the Length test is the check
                        // that applies.
                        if (drArray == null || drArray.Length == 0)
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, id, "Invalid Order or Already Processed");
                        }
                        else
                        {
                            if (save_for == AbMenuMaster.eMenu_MOB_Order)
                            {
                                AbIPOSOrder newOrder = new AbIPOSOrder();
                                // This replaces the instance created on the line above. A null
                                // result means the customer could not be created; the builder has
                                // already recorded that failure, so nothing more is added here.
                                newOrder = GetABOrders(apiData, counter_id, drArray, dtFailed);
                                if (newOrder != null)
                                {
                                    // An order whose lines all failed item lookup still comes back
                                    // non-null with an empty item list; it is reported here and
                                    // not saved.
                                    if (newOrder.item_detail.Count <= 0)
                                    {
                                        // An order with no usable lines is reported under "Error
                                        // in Saving: " plus its id. The failures of its individual
                                        // lines were already recorded under the bare id.
                                        AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + id, "No Item to Save");
                                    }
                                    else
                                    {
                                        // Each order is saved by its own call. A failed save is
                                        // recorded with the service message, and the loop moves on
                                        // to the next id.
                                        ABServiceRetObject retObject = FABDataService.SaveUpdate_POSOrder(apiData, AbMenuMaster.eMenu_MOB_Order, true, newOrder);
                                        if (retObject.ReturnCode != APIReturnCode.Success)
                                        {
                                            AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + id, retObject.Message);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                AbIPOSInvoice newinvoice = new AbIPOSInvoice();
                                // The invoice branch follows the same flow as the order branch: a
                                // null invoice means the customer step failed and was already
                                // reported.
                                newinvoice = GetABInvoices(apiData, counter_id, drArray, dtFailed);
                                if (newinvoice != null)
                                {
                                    if (newinvoice.item_detail.Count <= 0)
                                    {
                                        AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + id, "No Item to Save");
                                    }
                                    else
                                    {
                                        ABServiceRetObject retObject = FABDataService.SaveUpdate_POSInvoice(apiData, AbMenuMaster.eMenu_MOb_Invoice, true, newinvoice);
                                        if (retObject.ReturnCode != APIReturnCode.Success)
                                        {
                                            AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + id, retObject.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Success is returned even when every order failed, so the caller learns of
                // failures only through a non-empty JsonDataTable.
                if (dtFailed.Rows.Count > 0)
                {
                    retData.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
                }
                return retData;
            }
        }

        /// <summary>
        /// Resolves a shop line to an item id, and to a sub item id when one is given, writing both
        /// into item_det. It returns false and records a failure when nothing matches. A sub item
        /// code is first tried as a mapping_code in mst_sub_item; if that misses, it falls back to
        /// an item whose udf1 and udf2 match the SKU and sub item code. Without a sub item code,
        /// the plain SKU lookup is used and an empty Guid means not found.
        /// </summary>
        private static bool GetItem(APIExtendedData apiData, AbItemDetail item_det, string WooCommerce_id, string item_code, string sub_item_code, DataTable dtFailed)
        {
            string sqlErr = "";
            if (!string.IsNullOrWhiteSpace(sub_item_code))
            {
                // When several sub items share a mapping_code, the first returned row is used, and
                // both the sub item id and its parent item id come from that row.
                DataSet dsSubItem = FABDataService.GetMisc(apiData, " select id, item_id  from mst_sub_item  where company_id = '" + apiData.company_id + "' and mapping_code = '" + SqlEscape(sub_item_code) + "'", DatabaseType.Online, out sqlErr);
                if (AbValidateData.IsNotValidDataSet(dsSubItem) == false)
                {
                    DataRow dr = dsSubItem.Tables[0].Rows[0];
                    item_det.sub_item.id = ABConvert.ToString(dr["id"]);
                    item_det.item.id = ABConvert.ToString(dr["item_id"]);
                }
                else
                {
                    // ifnull turns a NULL udf1 or udf2 into '' before comparing. In this fallback
                    // the sub item id is left as it was, and only the item id is set.
                    DataSet dsItem = FABDataService.GetMisc(apiData, "select id  from mst_item  where company_id = '" + apiData.company_id + "'  and ifnull(udf1, '') = '" + SqlEscape(item_code) + "'  and ifnull(udf2, '') = '" + SqlEscape(sub_item_code) + "'", DatabaseType.Online, out sqlErr);
                    if (AbValidateData.IsNotValidDataSet(dsItem) == false)
                    {
                        DataRow dr = dsItem.Tables[0].Rows[0];
                        item_det.item.id = ABConvert.ToString(dr["id"]);
                    }
                    else
                    {
                        // The failure names both codes so the unmatched pair can be traced.
                        // Returning false tells the builder to skip this line.
                        AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Invalid SKU " + item_code + ", SubItem: " + sub_item_code);
                        return false;
                    }
                }
            }
            else
            {
                // Without a sub item code, the SKU is resolved through GetItemID, and its result
                // is tested as a Guid below.
                item_det.item.id = FABDataService.GetItemID(apiData, item_code, "");
                if (ABConvert.ToGuid(item_det.item.id) == Guid.Empty)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Invalid SKU " + item_code);
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Builds a sales order from all rows of one shop order. Returns null only when the
        /// customer cannot be created; item failures are recorded in dtFailed and the line is
        /// skipped, so the order may be partial.
        /// </summary>
        private static AbIPOSOrder GetABOrders(APIExtendedData apiData, string counter_id, DataRow[] drArray, DataTable dtFailed)
        {
            DataRow dr = drArray[0]; //since all datarow will have same values for identification fields assign it to someone
            AbIPOSOrder newSale = new AbIPOSOrder();
            string WooCommerce_id = ABConvert.ToString(dr["WooCommerce_id"]);
            string sqlErr = "";

            // The document id is created up front because the line loop passes it, together with
            // vdate, to GetItemInfo for every line.
            newSale.id = Guid.NewGuid().ToString();
            newSale.counter.id = counter_id;

            //pos_party
            string PartyCode = "SP_" + ABConvert.ToString(dr["customer_id"]);
            // Customers are keyed by referal_code, built from "SP_" plus the shop customer id, so
            // a returning buyer reuses one POS customer. Example: customer_id 57 gives SP_57. Rows
            // with an empty customer_id all map to SP_ and so share one customer.
            DataSet dsParty = FABDataService.GetMisc(apiData, " select id, name  from mst_pos_customer  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and referal_code = '" + SqlEscape(PartyCode) + "'", DatabaseType.Online, out sqlErr);
            if (AbValidateData.IsNotValidDataSet(dsParty) == false)
            {
                newSale.pos_party.id = ABConvert.ToString(dsParty.Tables[0].Rows[0]["id"]);
            }
            else
            {
                // A new customer takes its name, contact details and address from the first row.
                // The first and last names are joined with a space even when one of them is empty.
                AbIPOSCustomerMaster party = new AbIPOSCustomerMaster();
                party.id = Guid.NewGuid().ToString();
                party.code = PartyCode;
                party.referal_code = PartyCode;
                party.name = ABConvert.ToString(dr["customer_first_name"]) + " " + ABConvert.ToString(dr["customer_last_name"]);
                party.address.email = ABConvert.ToString(dr["email"]);
                party.address.phone = ABConvert.ToString(dr["phone"]);
                party.address.address = ABConvert.ToString(dr["billing_address1"]) + " " + ABConvert.ToString(dr["billing_address2"]);
                party.address.pin = ABConvert.ToString(dr["zip"]);
                party.address.longitude = ABConvert.ToString(dr["longitude"]);
                party.address.latitude = ABConvert.ToString(dr["latitude"]);
                party.address.country = ABConvert.ToString(dr["country"]);
                // City and state are stored as ids looked up from the text in the row, not as the
                // text itself.
                party.address.city = FABImportService.GetID(apiData, AbMenuMaster.City, ABConvert.ToString(dr["city"]));
                party.address.state = FABImportService.GetID(apiData, AbMenuMaster.eMenu_State_Master, ABConvert.ToString(dr["province"]));
                party.shipping_address = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address1"]) + " " + ABConvert.ToString(dr["shipping_address2"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_province"]) + " " + ABConvert.ToString(dr["ship_zip"]), 200);

                // If the customer cannot be saved, the whole order is abandoned with null before
                // any line is built, and the caller adds no further failure for it.
                ABServiceRetObject retObjParty = FABDataService.SaveUpdate_POS_Customer(apiData, true, party);
                if (retObjParty.ReturnCode != APIReturnCode.Success)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Unable to create POS Customer: " + retObjParty.Message);
                    return null;
                }
                newSale.pos_party.id = party.id;
            }

            // ref_date and vdate take created_at in its plain string form. The invoice builder
            // instead parses it and reformats it with ToDateTimeString.
            newSale.ref_no = ABConvert.ToString(dr["order_number"]);
            newSale.ref_date = ABConvert.ToString(dr["created_at"]);
            newSale.billing_address = ABConvert.LeftString(ABConvert.ToString(dr["billing_address1"]) + " " + ABConvert.ToString(dr["billing_address2"]) + " " + ABConvert.ToString(dr["city"]) + " " + ABConvert.ToString(dr["province"]) + " " + ABConvert.ToString(dr["zip"]), 200);
            newSale.shipping_address = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address1"]) + " " + ABConvert.ToString(dr["shipping_address2"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_province"]) + " " + ABConvert.ToString(dr["ship_zip"]), 200);
            newSale.vdate = ABConvert.ToString(dr["created_at"]);
            newSale.document_billing_charges = new AbIDocumentBillingCharges();
            newSale.salesman.id = "";
            // Payment mode, delivery option and advance are fixed values; nothing in the staged
            // row changes them.
            newSale.payment_mode = AbPOSOrderPaymentMode.Cash;
            newSale.remark = WooCommerce_id;
            newSale.voucher_number = new AbIVoucherNumbering();
            newSale.advance = 0;
            newSale.cheque_no = "";
            newSale.delivery_option = AbPOSOrderDeliveryOption.Take_Away;
            newSale.item_detail = new List<AbItemDetail>();
            // The entries are positional: WooCommerce id, cancel reason, gateway, then order
            // number. The WooCommerce id goes first, and udf1 of saved documents is what the
            // pending filters compare with staged ids.
            newSale.udf_list.Add(WooCommerce_id);
            newSale.udf_list.Add(ABConvert.ToString(dr["cancel_reason"]));
            newSale.udf_list.Add(ABConvert.ToString(dr["gateway"]));
            newSale.udf_list.Add(ABConvert.ToString(dr["order_number"]));

            // Only the value 1 counts as tax-inclusive. Any other value gives Extra, which means
            // tax is later added on top of the bill.
            bool taxes_included = (ABConvert.ToInt32(dr["taxes_included"]) == 1);
            if (taxes_included)
            {
                newSale.tax_style = ABTaxStyle.InPrice;
            }
            else
            {
                newSale.tax_style = ABTaxStyle.Extra;
            }

            string currency_name = ABConvert.ToString(dr["currency_name"]);
            // A blank currency falls back to the company's base currency code.
            if (currency_name == "")
            {
                currency_name = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
            }

            newSale.currency_code = currency_name;

            // The line total at shop prices (fulfillable qty times det_price) is the base for
            // sharing the document discount and shipping across lines. Example: lines of 30 and 70
            // with a discount of 10 give each line 3 and 7.
            double total_order_amount = 0;
            foreach (DataRow drOrder in drArray)
            {
                total_order_amount += ABConvert.ToDouble(drOrder["det_fulfillable_quantity"]) * ABConvert.ToDouble(drOrder["det_price"]);
            }

            // Lines are taken in drArray order, and a line whose item or item info cannot be found
            // is skipped and reported. Because total_order_amount still includes a skipped line,
            // its share of discount and shipping is not passed to the remaining lines.
            foreach (DataRow drOrder in drArray)
            {
                AbItemDetail item_det = new AbItemDetail();
                if (GetItem(apiData, item_det, WooCommerce_id, ABConvert.ToString(drOrder["det_sku"]), ABConvert.ToString(drOrder["det_sub_item_id"]), dtFailed))
                {
                    // Item info is requested for this document id, this date and the sales order
                    // menu. Only mrp, tax code, tax rate and stock unit are read from the reply.
                    ABServiceRetObject retObjItemInfo =
                        FABDataService.GetItemInfo(
                                                    apiData, item_det.item.id
                                                    , 0, "", "", ""
                                                    , newSale.id, newSale.vdate
                                                    , AbMenuMaster.eMenu_MOB_Order, "", ""
                                                    , 0, "", ""
                                                    , AbGetItemInfoCallingFrom.API
                                                    );
                    AbIItemInfo itemInfo = ABConvert.JsonToClass(typeof(AbIItemInfo), retObjItemInfo.JsonDataTable) as AbIItemInfo;

                    if (itemInfo == null)
                    {
                        AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Invalid SKU " + ABConvert.ToString(drOrder["det_sku"]) + ", Item Info not found");
                        continue;
                    }

                    // The fulfillable quantity is used here, so the same figure drives both the
                    // line amount and the share calculation.
                    item_det.qty = ABConvert.ToDouble(drOrder["det_fulfillable_quantity"]);
                    // The order carries the item at its MRP and shows the gap to the shop price as
                    // a negative item discount in misc1. Example: MRP 120, shop price 100, 2 units give
                    // misc1_value -40 and misc1_rate 16.67. Math.Abs makes it a discount even when
                    // the shop price is above MRP. An item without an MRP is carried at the shop price.
                    item_det.rate = itemInfo.mrp != 0 ? itemInfo.mrp : ABConvert.ToDouble(drOrder["det_price"]);
                    item_det.misc1_value = -1 * Math.Abs(item_det.rate - ABConvert.ToDouble(drOrder["det_price"]));

                    // With a zero MRP the rate is left unset to avoid a division by zero.
                    if (itemInfo.mrp != 0)
                    {
                        item_det.misc1_rate = Math.Abs(item_det.misc1_value / itemInfo.mrp * 100);
                        item_det.misc1_value *= item_det.qty;
                    }
                    item_det.mrp = itemInfo.mrp;
                    // amount is quantity times the MRP-based rate. Continuing the example: 2 units
                    // at 120 give 240, before the -40 item discount.
                    item_det.amount = item_det.qty * item_det.rate;
                    item_det.tax.id = itemInfo.tax_code_id;
                    item_det.tax_rate = itemInfo.tax_rate;
                    item_det.unit.id = itemInfo.stock_unit_id;

                    AbISalesSetup SalesSetup = ServerStatic.GetCompanySalesSetup(apiData);
                    // dbl_amount is the line amount after the charges that affect tax. Only
                    // charges whose setup tax behaviour is Normal are added here, so only these
                    // are taxed.
                    double dbl_amount = item_det.amount;
                    // The line's share of the document discount and shipping goes by its value at the shop's price, as total_order_amount does.
                    double line_value = item_det.qty * ABConvert.ToDouble(drOrder["det_price"]);

                    // The item discount reaches the taxable base only when the first item-wise
                    // billing setup entry has Normal tax behaviour. Example: 240 with misc1_value
                    // -40 gives dbl_amount 200. Otherwise dbl_amount stays 240, though misc1 still
                    // counts in the document totals below.
                    if (item_det.misc1_value != 0)
                    {
                        if (SalesSetup.billing_setup_item_wise != null && SalesSetup.billing_setup_item_wise.Count > 0)
                        {
                            if (SalesSetup.billing_setup_item_wise[0].tax_behaviour == ABTaxBehaviourType.Normal)
                            {
                                dbl_amount += item_det.misc1_value;
                            }
                        }
                    }

                    // Example of the share: a discount of 10, on a line worth 30 of a 100 order,
                    // with a Deduct setup lowers dbl_amount by 3 and sets document_misc1_value to
                    // -3. An Add setup gives +3 to both. Without a Normal first entry, the line
                    // gets no document_misc1_value at all.
                    if (ABConvert.ToDouble(dr["total_discount"]) != 0)
                    {
                        // The total_order_amount check keeps the share calculation from dividing
                        // by zero when every line has zero quantity or price.
                        if (SalesSetup.billing_setup_document_wise != null && SalesSetup.billing_setup_document_wise.Count > 0 && total_order_amount != 0)
                        {
                            if (SalesSetup.billing_setup_document_wise[0].tax_behaviour == ABTaxBehaviourType.Normal)
                            {
                                if (SalesSetup.billing_setup_document_wise[0].add_deduct == ABBillSetupAddDeduct.Add)
                                {
                                    dbl_amount += ABConvert.ToDouble(drOrder["total_discount"]) * line_value / total_order_amount;
                                    item_det.document_misc1_value = ABConvert.ToDouble(drOrder["total_discount"]) * line_value / total_order_amount;
                                }
                                else
                                {
                                    dbl_amount -= ABConvert.ToDouble(drOrder["total_discount"]) * line_value / total_order_amount;
                                    item_det.document_misc1_value = -1 * ABConvert.ToDouble(drOrder["total_discount"]) * line_value / total_order_amount;

                                }
                            }
                        }
                    }

                    // Shipping uses the second document-wise setup entry, so Count must exceed 1.
                    // The share is still divided by total_order_amount without a zero check.
                    if (ABConvert.ToDouble(drOrder["total_shipping"]) != 0)
                    {

                        // Example: shipping of 20 on a line worth 70 of a 100 order gives a share
                        // of 14. It is added for an Add entry and subtracted for any other
                        // add_deduct value.
                        if (SalesSetup.billing_setup_document_wise != null && SalesSetup.billing_setup_document_wise.Count > 1 && SalesSetup.billing_setup_document_wise[1].tax_behaviour == ABTaxBehaviourType.Normal)
                        {
                            if (SalesSetup.billing_setup_document_wise[1].add_deduct == ABBillSetupAddDeduct.Add)
                            {
                                dbl_amount += ABConvert.ToDouble(drOrder["total_shipping"]) * line_value / total_order_amount;
                                item_det.document_misc2_value = ABConvert.ToDouble(drOrder["total_shipping"]) * line_value / total_order_amount;
                            }
                            else
                            {
                                dbl_amount -= ABConvert.ToDouble(drOrder["total_shipping"]) * line_value / total_order_amount;
                                item_det.document_misc2_value = -1 * ABConvert.ToDouble(drOrder["total_shipping"]) * line_value / total_order_amount;

                            }
                        }
                    }

                    // With a zero tax rate, or when tax is charged on top, the taxable value is
                    // the whole adjusted amount.
                    if (item_det.tax_rate != 0)
                    {
                        // For tax-inclusive prices the taxable value is backed out of the amount.
                        // Example: 118 at 18% gives taxable 100.00 and tax 18.00.
                        if (newSale.tax_style == ABTaxStyle.InPrice)
                        {
                            item_det.taxable = Math.Round(dbl_amount / (1 + item_det.tax_rate / 100), 2);
                        }
                        else
                        {
                            item_det.taxable = dbl_amount;
                        }
                    }
                    else
                    {
                        item_det.taxable = dbl_amount;
                    }

                    // Tax is worked out from taxable and rounded to two decimals. For inclusive
                    // prices it is the part backed out above; for Extra it is added on top.
                    // Example: Extra with taxable 200 at 5% gives 10.00.
                    item_det.tax_amount = Math.Round(item_det.taxable * item_det.tax_rate / 100, 2);
                    // The document totals are summed only from lines that reached item_detail.
                    // bill_value collects the MRP-based amounts, not the shop prices.
                    newSale.document_billing_charges.item_misc1_total += item_det.misc1_value;
                    newSale.document_billing_charges.item_misc2_total += item_det.misc2_value;
                    newSale.document_billing_charges.item_misc3_total += item_det.misc3_value;
                    newSale.document_billing_charges.bill_value += item_det.amount;
                    newSale.document_billing_charges.taxable_total += item_det.taxable;
                    newSale.document_billing_charges.tax_amount_total += item_det.tax_amount;
                    newSale.item_detail.Add(item_det);
                }
            }
            // The document discount is stored as a negative and shipping as a positive, so both
            // can be added straight into bill_amount.
            newSale.document_billing_charges.misc1_value = -1 * ABConvert.ToDouble(dr["total_discount"]);
            newSale.document_billing_charges.misc2_value = ABConvert.ToDouble(dr["total_shipping"]);
            // bill_amount is the MRP value plus the document and item charges; tax is added on top
            // only when prices exclude tax, since inclusive tax is already inside the amounts.
            newSale.document_billing_charges.bill_amount = newSale.document_billing_charges.bill_value + newSale.document_billing_charges.misc1_value + newSale.document_billing_charges.misc2_value + newSale.document_billing_charges.misc3_value + newSale.document_billing_charges.item_misc1_total + newSale.document_billing_charges.item_misc2_total + newSale.document_billing_charges.item_misc3_total;
            // Example with prices excluding tax, taking the other charges as zero: bill_value 240,
            // item discount -40, document discount -10, shipping 20 and tax 10.50 give 220.50.
            // With inclusive prices the tax is not added again.
            if (!taxes_included)
            {
                newSale.document_billing_charges.bill_amount += newSale.document_billing_charges.tax_amount_total;
            }

            // The order can come back with an empty item_detail when every line failed;
            // SaveOrderOrInvoice checks for that before saving.
            return newSale;
        }

        /// <summary>
        /// Builds a POS invoice from all rows of one shop order. Unlike the order, lines are priced
        /// at the shop price with no item discount. Returns null only when the customer cannot be
        /// created.
        /// </summary>
        private static AbIPOSInvoice GetABInvoices(APIExtendedData apiData, string counter_id, DataRow[] drArray, DataTable dtFailed)
        {
            DataRow dr = drArray[0]; //since all datarow will have same values for identification fields assign it to someone
            AbIPOSInvoice newInvoice = new AbIPOSInvoice();
            string WooCommerce_id = ABConvert.ToString(dr["WooCommerce_id"]);
            string sqlErr = "";

            // The id is created before the line loop so that GetItemInfo can receive it. The
            // DIRECT delivery type is fixed for every invoice built here.
            newInvoice.id = Guid.NewGuid().ToString();
            newInvoice.counter.id = counter_id;
            newInvoice.delivery_type = AbPOSDeliveryType.DIRECT;

            //pos_party
            string PartyCode = "SP_" + ABConvert.ToString(dr["customer_id"]);
            // The customer lookup and creation follow the same rules as in GetABOrders, keyed by
            // SP_ plus customer_id.
            DataSet dsParty = FABDataService.GetMisc(apiData, " select id, name  from mst_pos_customer  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and referal_code = '" + SqlEscape(PartyCode) + "'", DatabaseType.Online, out sqlErr);
            if (AbValidateData.IsNotValidDataSet(dsParty) == false)
            {
                newInvoice.pos_party.id = ABConvert.ToString(dsParty.Tables[0].Rows[0]["id"]);
            }
            else
            {
                AbIPOSCustomerMaster party = new AbIPOSCustomerMaster();
                party.id = Guid.NewGuid().ToString();
                party.code = PartyCode;
                party.referal_code = PartyCode;
                party.name = ABConvert.ToString(dr["customer_first_name"]) + " " + ABConvert.ToString(dr["customer_last_name"]);
                party.address.email = ABConvert.ToString(dr["email"]);
                party.address.phone = ABConvert.ToString(dr["phone"]);
                // Here the customer's address line is passed through LeftString with 200, which
                // the order path does not do for this field.
                party.address.address = ABConvert.LeftString(ABConvert.ToString(dr["billing_address1"]) + " " + ABConvert.ToString(dr["billing_address2"]), 200);
                party.address.pin = ABConvert.ToString(dr["zip"]);
                party.address.longitude = ABConvert.ToString(dr["longitude"]);
                party.address.latitude = ABConvert.ToString(dr["latitude"]);
                party.address.country = ABConvert.ToString(dr["country"]);
                party.address.city = FABImportService.GetID(apiData, AbMenuMaster.City, ABConvert.ToString(dr["city"]));
                party.address.state = FABImportService.GetID(apiData, AbMenuMaster.eMenu_State_Master, ABConvert.ToString(dr["province"]));
                party.shipping_address = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address1"]) + " " + ABConvert.ToString(dr["shipping_address2"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_province"]) + " " + ABConvert.ToString(dr["ship_zip"]), 200);

                ABServiceRetObject retObjParty = FABDataService.SaveUpdate_POS_Customer(apiData, true, party);
                if (retObjParty.ReturnCode != APIReturnCode.Success)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Unable to create POS Customer: " + retObjParty.Message);
                    return null;
                }

                newInvoice.pos_party.id = party.id;
            }

            newInvoice.ref_no = ABConvert.ToString(dr["order_number"]);
            // created_at is parsed to a DateTime and formatted back, so ref_date and vdate follow
            // the ToDateTimeString format rather than the raw staged text.
            newInvoice.ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["created_at"]));

            string currency_name = ABConvert.ToString(dr["currency_name"]);
            if (currency_name == "")
            {
                currency_name = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
            }

            newInvoice.currency_code = currency_name;
            newInvoice.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["created_at"]));
            newInvoice.document_billing_charges = new AbIDocumentBillingCharges();
            newInvoice.salesman.id = "";
            newInvoice.agent.id = "";
            newInvoice.remark = WooCommerce_id;
            newInvoice.voucher_number = new AbIVoucherNumbering();
            newInvoice.item_detail = new List<AbItemDetail>();
            newInvoice.udf_list.Add(WooCommerce_id);
            newInvoice.udf_list.Add(ABConvert.ToString(dr["cancel_reason"]));
            newInvoice.udf_list.Add(ABConvert.ToString(dr["gateway"]));
            newInvoice.udf_list.Add(ABConvert.ToString(dr["order_number"]));
            // As in the order path, only the value 1 in taxes_included means tax is inside the
            // prices.
            bool taxes_included = (ABConvert.ToInt32(dr["taxes_included"]) == 1);
            if (taxes_included)
            {
                newInvoice.tax_style = ABTaxStyle.InPrice;
            }
            else
            {
                newInvoice.tax_style = ABTaxStyle.Extra;
            }
            // Each line is priced at the shop price. No discount or shipping share is worked out
            // in this loop; that is left to DistributeBillWiseCharges after it.
            foreach (DataRow drOrder in drArray)
            {
                AbItemDetail item_det = new AbItemDetail();
                if (GetItem(apiData, item_det, WooCommerce_id, ABConvert.ToString(drOrder["det_sku"]), ABConvert.ToString(drOrder["det_sub_item_id"]), dtFailed))
                {
                    ABServiceRetObject retObjItemInfo =
                        FABDataService.GetItemInfo(
                                                    apiData, item_det.item.id
                                                    , 0, "", "", ""
                                                    , newInvoice.id, newInvoice.vdate
                                                    , AbMenuMaster.eMenu_MOb_Invoice, "", ""
                                                    , 0, "", ""
                                                    , AbGetItemInfoCallingFrom.API
                                                    );
                    AbIItemInfo itemInfo = ABConvert.JsonToClass(typeof(AbIItemInfo), retObjItemInfo.JsonDataTable) as AbIItemInfo;

                    if (itemInfo == null)
                    {
                        AbGeneralFunction.AddInFail(dtFailed, 0, WooCommerce_id, "Invalid SKU " + ABConvert.ToString(drOrder["det_sku"]) + ", Item Info not found");
                        continue;
                    }

                    item_det.qty = ABConvert.ToDouble(drOrder["det_fulfillable_quantity"]);
                    // The shop price is used as the rate, and the MRP is only copied, so amount is
                    // what was charged for the line before order-level charges.
                    item_det.rate = ABConvert.ToDouble(drOrder["det_price"]);
                    item_det.mrp = itemInfo.mrp;

                    item_det.amount = item_det.qty * item_det.rate;
                    item_det.tax.id = itemInfo.tax_code_id;
                    item_det.tax_rate = itemInfo.tax_rate;
                    item_det.unit.id = itemInfo.stock_unit_id;

                    // When the tax rate is zero, taxable keeps the AbItemDetail default rather
                    // than being set to the amount as it is in the order path.
                    if (item_det.tax_rate != 0)
                    {
                        if (newInvoice.tax_style == ABTaxStyle.InPrice)
                        {
                            // Example: an amount of 236 at 18% gives taxable 200.00 and tax 36.00.
                            item_det.taxable = Math.Round(item_det.amount / (1 + item_det.tax_rate / 100), 2);
                        }
                        else
                        {
                            item_det.taxable = item_det.amount;
                        }
                    }

                    // A zero rate gives a zero tax amount, whatever taxable holds.
                    item_det.tax_amount = Math.Round(item_det.taxable * item_det.tax_rate / 100, 2);
                    newInvoice.document_billing_charges.misc1_value += ABConvert.ToDouble(drOrder["det_total_discount"]);
                    // bill_value here sums shop-price amounts, unlike the order path, where it
                    // sums MRP-based amounts.
                    newInvoice.document_billing_charges.bill_value += item_det.amount;
                    newInvoice.document_billing_charges.taxable_total += item_det.taxable;
                    newInvoice.document_billing_charges.tax_amount_total += item_det.tax_amount;
                    newInvoice.item_detail.Add(item_det);
                }
            }
            // This overwrites the per-line det_total_discount sum built in the loop above, so only
            // the order-level total_discount reaches the invoice.
            newInvoice.document_billing_charges.misc1_value = -1 * ABConvert.ToDouble(dr["total_discount"]);
            newInvoice.document_billing_charges.misc2_value = ABConvert.ToDouble(dr["total_shipping"]);
            // The lines carry their shares of the order discount and shipping, which the posting takes into the sales as it does a POS bill's.
            FABDataService.DistributeBillWiseCharges(apiData, AbMenuMaster.eMenu_MOb_Invoice, newInvoice.document_billing_charges.misc1_value, newInvoice.document_billing_charges.misc2_value, 0, 0, newInvoice.item_detail);
            // Example: bill_value 500, discount -50 and shipping 20 give 470 with inclusive
            // prices. With prices excluding tax, tax of 90 is added, giving 560.
            if (taxes_included)
            {
                newInvoice.document_billing_charges.bill_amount = newInvoice.document_billing_charges.bill_value + newInvoice.document_billing_charges.misc1_value + newInvoice.document_billing_charges.misc2_value;
            }
            else
            {
                newInvoice.document_billing_charges.bill_amount = newInvoice.document_billing_charges.bill_value + newInvoice.document_billing_charges.tax_amount_total + newInvoice.document_billing_charges.misc1_value + newInvoice.document_billing_charges.misc2_value;
            }

            //set tender
            DataSet dsDataTender = null;
            // The gateway name is trimmed and matched against the trimmed names of active tender
            // types. The first match becomes a single tender line carrying the whole bill_amount.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["gateway"])))
            {
                dsDataTender = FABDataService.GetMisc(apiData, " select *  from mst_tender_type  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and inactive = 0 and trim(name) = '" + SqlEscape(ABConvert.ToString(dr["gateway"]).Trim()) + "'", DatabaseType.Online, out sqlErr);
                if (AbValidateData.IsNotValidDataSet(dsDataTender) == false)
                {
                    DataRow tendRow = dsDataTender.Tables[0].Rows[0];
                    AbITenderDetail tenderDetail = new AbITenderDetail();
                    tenderDetail.tender.id = ABConvert.ToString(tendRow["id"]);
                    tenderDetail.tender.name = ABConvert.ToString(tendRow["name"]);
                    // The stored tender type number is cast straight to ABTenderType.
                    tenderDetail.type = (ABTenderType)ABConvert.ToInt(tendRow["type"]);
                    tenderDetail.amount = newInvoice.document_billing_charges.bill_amount;
                    newInvoice.tender_detail.Add(tenderDetail);
                }
            }

            // The counter fallback runs only when the gateway gives no tender. If the counter has
            // no valid tender, the invoice is returned with no tender line.
            if (newInvoice.tender_detail == null || newInvoice.tender_detail.Count <= 0)
            {
                // The counter's default tender is used only when its id is a valid Guid.
                AbIPOSCounterMaster counter = FABDataService.Display_POS_Counter(apiData, counter_id);
                if (counter != null && AbValidateData.IsValidGUID(counter.tender.id))
                {
                    // The tender row is read only for its type, from row 0 of the result. The id
                    // and name come from the counter record.
                    dsDataTender = DataAccess.GetData(
                                                    apiData, DatabaseType.Online
                                                    , DataAccess.GetQuerySubType.DisplayMstTenderType
                                                    , out sqlErr
                                                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                                    , new QueryParamML(ParamTypeML.Guid, counter.tender.id)
                                                    );
                    AbITenderDetail tenderDetail = new AbITenderDetail();
                    tenderDetail.tender.id = counter.tender.id;
                    tenderDetail.tender.name = counter.tender.name;
                    tenderDetail.type = (ABTenderType)ABConvert.ToInt(dsDataTender.Tables[0].Rows[0]["type"]);
                    tenderDetail.amount = newInvoice.document_billing_charges.bill_amount;
                    newInvoice.tender_detail.Add(tenderDetail);
                }
            }

            // The invoice may hold no lines and no tender line. The caller rejects it only for
            // having no lines.
            return newInvoice;
        }
        #endregion //ABWooCommerceIntegration
    }

    #endregion //Main Service
}
