/*
 * Pulls a period's orders from a Shopify or WooCommerce shop and stores them in local order
 * tables, replacing rows pulled before. The Shopify path reads the shop's saved integration config
 * for its token and calls the Shopify download. It then builds a list headed by a delete keyed by
 * shop and period, hands that list to SaveShopifyOrder and runs it through DataAccess.SetData. The
 * WooCommerce path gets keys and URL from GetSetup and parses the reply as a JSON array. For each
 * order it queues a delete of that order's rows and then one insert per line item, all sent in one
 * SetData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// Shopify: the connection callback (the same handler under the product's other name) and the
    /// pull of the shop's orders of a period into shopify_order, from which the pending orders are
    /// turned into documents.
    /// </summary>
    internal static partial class ABShopifyIntegration
    {
        internal static ABServiceRetObject AlignbookIntergrationCallback(string code, string hmac, string shop, string state, string timestamp)
        {
            return FentemexIntergrationCallback(code, hmac, shop, state, timestamp);
        }

        /// <summary>
        /// Pulls the shop's orders created in the period (the token saved at connection) and keeps
        /// them in shopify_order in place of those pulled before for the same shop and period.
        /// </summary>
        internal static ABServiceRetObject DownloadOrder(APIExtendedData apiData, string shop_name, string created_at_min, string created_at_max)
        {
            // The config is looked up by shop name with an empty second argument. A failed lookup,
            // a non-success code or a conversion giving null each leave setup null through the
            // chained conditionals below.
            ABServiceRetObject config = FABConfigurationService.Display_Integration_Config(apiData, "", shop_name, Integration.AbIntegrationType.Shopify);
            AbIIntegrationConfigResponse r = config == null || config.ReturnCode != APIReturnCode.Success ? null
                : ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), config.JsonDataTable) as AbIIntegrationConfigResponse;
            Integration.ShopifyIntegration.IntegrationSetup setup = r == null ? null
                : ABConvert.JsonToClass(typeof(Integration.ShopifyIntegration.IntegrationSetup), r.config_value) as Integration.ShopifyIntegration.IntegrationSetup;
            // A missing setup or a blank token stops here, before Shopify is called and before any
            // row is touched, with the shop name in the message.
            if (setup == null || string.IsNullOrWhiteSpace(setup.auth_token))
            {
                return new ABServiceRetObject(APIReturnCode.Failed, "Shopify connection not found for " + shop_name);
            }
            // On Ok, ret.Message holds the response text parsed below. Otherwise it holds the
            // error text, which is passed back unchanged.
            Integration.IntegrationRetObject ret = Integration.ShopifyIntegration.DownloadOrder(created_at_min, created_at_max, shop_name, setup.auth_token);
            if (ret.ReturnCode != Integration.IntegrationReturnCode.Ok)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, ret.Message);
            }
            // A null parse result or a null orders member counts as failure, so the earlier rows
            // for the period are not deleted.
            dynamic resp = Integration.IntegrationConvert.JsonToDynamicObject(ret.Message);
            if (resp == null || resp.orders == null)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, "result.orders is null");
            }
            List<SetDataInfo> lstQuery = new List<SetDataInfo>();
            // The delete is placed first in the list, ahead of anything SaveShopifyOrder adds to
            // it. It is keyed by enterprise, company, shop and the created_at bounds, so it clears
            // the earlier pull of the same period. Nothing is written until SetData runs the list.
            lstQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteShopifyOrder,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, shop_name),
                new QueryParamML(ParamTypeML.Date, created_at_min),
                new QueryParamML(ParamTypeML.Date, created_at_max)));
            FABDataService.SaveShopifyOrder(apiData, resp.orders, lstQuery, shop_name);
            // SetData's result is returned as it stands, so its code and message become the
            // caller's outcome.
            return DataAccess.SetData(apiData, lstQuery);
        }
    }

    /// <summary>
    /// WooCommerce: the pull of the shop's orders of a period into WooCommerce_order, one row a
    /// line, under the column names the order and invoice making reads (a line's variation as its
    /// sub item; WooCommerce's variation 0 is a product without variations).
    /// </summary>
    internal partial class ABWooCommerceIntegration
    {
        /// <summary>
        /// Gives "" when the token is null, the dotted path finds nothing or the value is JSON
        /// null, and otherwise the token's ToString. For example, Text(order, "billing.email") on
        /// an order with no billing object returns "", so every string column below gets a value
        /// rather than null.
        /// </summary>
        private static string Text(JToken t, string path)
        {
            JToken v = t == null ? null : t.SelectToken(path);
            return v == null || v.Type == JTokenType.Null ? "" : v.ToString();
        }

        internal static ABServiceRetObject DownloadOrder(APIExtendedData apiData, string shop_name, string created_at_min, string created_at_max)
        {
            string error;
            // GetSetup fills error whenever it returns null, and that message is returned as the
            // failure.
            Integration.WooCommerceIntegration.IntegrationSetup setup = GetSetup(apiData, shop_name, out error);
            if (setup == null)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, error);
            }
            Integration.IntegrationRetObject ret = Integration.WooCommerceIntegration.DownloadOrder(setup.Consumer_Key, setup.Consumer_secret, setup.URL, created_at_min, created_at_max);
            if (ret.ReturnCode != Integration.IntegrationReturnCode.Ok)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, ret.Message);
            }
            JArray orders;
            try
            {
                // A reply that is not a JSON array, such as an error object, fails here with the
                // parser's message, and no row is deleted or inserted.
                orders = JArray.Parse(ret.Message);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, "Invalid orders: " + ex.Message);
            }
            List<SetDataInfo> lst = new List<SetDataInfo>();
            foreach (JToken order in orders)
            {
                string order_id = Text(order, "id");
                // An order without an id gets neither a delete nor an insert.
                if (order_id == "") continue;
                // The delete is keyed by company, WooCommerce order id and shop, not by period.
                // Pulling an order again therefore replaces exactly its own rows. An order with no
                // line items ends with its old rows deleted and none inserted.
                lst.Add(FABDataService.MiscSet(DatabaseType.Online, "delete from WooCommerce_order where company_id = @1 and WooCommerce_id = @2 and shop_name = @3",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, order_id), new QueryParamML(ParamTypeML.String, shop_name)));
                // A missing line_items member is read as an empty array, which adds no insert.
                foreach (JToken line in order["line_items"] ?? new JArray())
                {
                    // subtotal is the line amount before discount and total the amount after it.
                    // Their difference becomes det_total_discount, floored at 0. For example,
                    // subtotal 20 and total 15 give 5, while subtotal 20 and total 22 give 0.
                    double subtotal = ABConvert.ToDouble(Text(line, "subtotal")), total = ABConvert.ToDouble(Text(line, "total"));
                    // The 38 parameters follow the column list in order, with a new Guid and the
                    // server's DateTime.Now per row. cancel_reason is "cancelled" only when status
                    // is cancelled, otherwise "". A customer_id of "0" is replaced by the billing
                    // phone. latitude and longitude are always "". A variation_id of "0" is stored
                    // as "", and quantity goes into det_fulfillable_quantity.
                    lst.Add(FABDataService.MiscSet(DatabaseType.Online,
                        "insert into WooCommerce_order (id, updated_at, enterprise_id, company_id, shop_name, WooCommerce_id, order_number, created_at, currency_name, total_discount, total_shipping, " +
                        " taxes_included, gateway, cancel_reason, email, phone, customer_id, customer_first_name, customer_last_name, city, province, zip, country, ship_city, ship_province, ship_zip, " +
                        " latitude, longitude, item_id, det_sub_item_id, det_sku, det_price, det_fulfillable_quantity, det_total_discount, billing_address1, billing_address2, shipping_address1, shipping_address2) values " +
                        " (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13, @14, @15, @16, @17, @18, @19, @20, @21, @22, @23, @24, @25, @26, @27, @28, @29, @30, @31, @32, @33, @34, @35, @36, @37, @38)",
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.String, shop_name), new QueryParamML(ParamTypeML.String, order_id),
                        new QueryParamML(ParamTypeML.String, Text(order, "number")), new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(Text(order, "date_created"))),
                        new QueryParamML(ParamTypeML.String, Text(order, "currency")), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(Text(order, "discount_total"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(Text(order, "shipping_total"))), new QueryParamML(ParamTypeML.Bool, ABConvert.ToBoolean(Text(order, "prices_include_tax"))),
                        new QueryParamML(ParamTypeML.String, Text(order, "payment_method_title")), new QueryParamML(ParamTypeML.String, Text(order, "status") == "cancelled" ? "cancelled" : ""),
                        new QueryParamML(ParamTypeML.String, Text(order, "billing.email")), new QueryParamML(ParamTypeML.String, Text(order, "billing.phone")),
                        new QueryParamML(ParamTypeML.String, Text(order, "customer_id") == "0" ? Text(order, "billing.phone") : Text(order, "customer_id")), new QueryParamML(ParamTypeML.String, Text(order, "billing.first_name")),
                        new QueryParamML(ParamTypeML.String, Text(order, "billing.last_name")), new QueryParamML(ParamTypeML.String, Text(order, "billing.city")),
                        new QueryParamML(ParamTypeML.String, Text(order, "billing.state")), new QueryParamML(ParamTypeML.String, Text(order, "billing.postcode")),
                        new QueryParamML(ParamTypeML.String, Text(order, "billing.country")), new QueryParamML(ParamTypeML.String, Text(order, "shipping.city")),
                        new QueryParamML(ParamTypeML.String, Text(order, "shipping.state")), new QueryParamML(ParamTypeML.String, Text(order, "shipping.postcode")),
                        new QueryParamML(ParamTypeML.String, ""), new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.String, Text(line, "product_id")), new QueryParamML(ParamTypeML.String, Text(line, "variation_id") == "0" ? "" : Text(line, "variation_id")),
                        new QueryParamML(ParamTypeML.String, Text(line, "sku")), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(Text(line, "price"))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(Text(line, "quantity"))), new QueryParamML(ParamTypeML.Decimal, Math.Max(0, subtotal - total)),
                        new QueryParamML(ParamTypeML.String, Text(order, "billing.address_1")), new QueryParamML(ParamTypeML.String, Text(order, "billing.address_2")),
                        new QueryParamML(ParamTypeML.String, Text(order, "shipping.address_1")), new QueryParamML(ParamTypeML.String, Text(order, "shipping.address_2"))));
                }
            }
            // The list is empty only when the array was empty or no order had an id. That case
            // returns Success without calling SetData.
            if (lst.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "No order in the period");
            }
            // Every queued delete and insert is passed to SetData in a single call, and its result
            // is returned.
            return DataAccess.SetData(apiData, lst);
        }
    }
}
