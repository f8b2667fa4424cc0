/*
 * Turns a group of data rows that share one order header into a POS invoice, and loads the
 * integration settings for a shop. GetABInvoices reads header fields from the first row and line
 * fields from every row. It looks up or creates the customer, fills addresses and user-defined
 * values, and computes line tax from item info and the company billing setup. It then totals the
 * bill and attaches one tender. Problems are written to dtFailed. EscapeSqlValue makes values safe
 * to place inside the quoted SQL literals used here, and GetSetup unpacks a nested JSON config and
 * requires an auth token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Data;
using ABGeneral;
using RestSharp;
using Newtonsoft.Json;
using Integration;

namespace ABServer
{
    internal static partial class ABShopifyIntegration
    {
        /// <summary>
        /// drArray must hold at least one row, because drArray[0] is read without a check. The
        /// method returns null only when a new customer cannot be saved. A row whose SKU or item
        /// info cannot be resolved is logged to dtFailed and skipped, so the returned invoice may
        /// have fewer lines than drArray, or none.
        /// </summary>
        private static ABGeneral.AbIPOSInvoice GetABInvoices(APIExtendedData apiData, string counter_id, System.Data.DataRow[] drArray,DataTable dtFailed)
        {
            // Header values such as customer, addresses, discount, shipping and gateway are read
            // from this first row only, so every row is expected to repeat them.
            System.Data.DataRow dr = drArray[0];
            string shopify_order_name = ABConvert.ToString(dr["shopify_id"]);

            string error_value = "";
            ABGeneral.AbIPOSInvoice invoice = new ABGeneral.AbIPOSInvoice();

            // The new id is also passed to GetItemInfo for each line, so it must be set before the
            // line loop.
            invoice.id = Guid.NewGuid().ToString();
            invoice.counter.id = counter_id;
            invoice.delivery_type = AbPOSDeliveryType.HOME_DELIVERY;

            // Later steps read only entry 0 of the item-wise list and entries 0 and 1 of the
            // document-wise list. Each entry decides whether its charge is counted in the taxable
            // base.
            AbISalesSetup setup = ServerStatic.GetCompanySalesSetup(apiData);
            List<ABBillingSetup> billing_setup_item_wise;
            List<ABBillingSetup> billing_setup_document_wise;
            billing_setup_item_wise = setup.billing_setup_item_wise;
            billing_setup_document_wise = setup.billing_setup_document_wise;

            // If the counter row is not found, category.id keeps whatever default the invoice
            // object has.
            DataSet ds = FABDataService.GetMisc(apiData, "select document_category_id" +
                                                           "  from mst_pos_counter" +
                                                              " where enterprise_id = '" + apiData.enterprise_id + "'" +
                                                                " and company_id = '" + apiData.company_id + "'" +
                                                                " and id = '" + EscapeSqlValue(counter_id) + "'", DatabaseType.Online, out error_value);
            if (AbValidateData.IsNotValidDataSet(ds) == false)
            {
                invoice.category.id = ABConvert.ToString(ds.Tables[0].Rows[0]["document_category_id"]);
            }

            // The same key is used to look up referal_code and as the code and referal code of a
            // newly created customer. A later import of the same customer id therefore finds that
            // record instead of creating another one. For example, customer_id 123 gives "SP_123".
            string customer_code = "SP_" + ABConvert.ToString(dr["customer_id"]);

            ds = FABDataService.GetMisc(apiData, " select id, name" +
                                                 "  from mst_pos_customer" +
                                                 " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" +
                                                   " and referal_code = '" + EscapeSqlValue(customer_code) + "'", DatabaseType.Online, out error_value);
            if (AbValidateData.IsNotValidDataSet(ds) == false)
            {
                invoice.pos_party.id = ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
            }
            else
            {
                AbIPOSCustomerMaster obj_pos_customer = new AbIPOSCustomerMaster();
                obj_pos_customer.id = Guid.NewGuid().ToString();
                obj_pos_customer.code = customer_code;
                obj_pos_customer.referal_code = customer_code;
                obj_pos_customer.name = ABConvert.ToString(dr["customer_first_name"]) + " " + ABConvert.ToString(dr["customer_last_name"]);
                obj_pos_customer.address.email = ABConvert.ToString(dr["email"]);
                obj_pos_customer.address.phone = ABConvert.ToString(dr["phone"]);
                // Billing parts are joined with single spaces, so blank parts leave extra spaces.
                // LeftString with 200 bounds the length of the result.
                obj_pos_customer.address.address = ABConvert.LeftString(ABConvert.ToString(dr["billing_address1"]) + " " + ABConvert.ToString(dr["billing_address2"]) + " " + ABConvert.ToString(dr["city"]) + " " + ABConvert.ToString(dr["province"]) + " " + ABConvert.ToString(dr["zip"]), 200);
                obj_pos_customer.address.pin = ABConvert.ToString(dr["zip"]);
                obj_pos_customer.address.longitude = ABConvert.ToString(dr["longitude"]);
                obj_pos_customer.address.latitude = ABConvert.ToString(dr["latitude"]);
                obj_pos_customer.address.country = ABConvert.ToString(dr["country"]);
                // A blank country falls back to the company's own country before the state and
                // city lookups run.
                if (string.IsNullOrWhiteSpace(obj_pos_customer.address.country))
                {
                    obj_pos_customer.address.country = ServerStatic.GetCompanyBasicSetup(apiData).address.country;
                }

                // The state is resolved within the country, and the city is then resolved within
                // that state id, so this order of lookups is required.
                obj_pos_customer.address.state = FABImportService.GetID(apiData, AbMasterListType.STATE, ABConvert.ToString(dr["province"]), obj_pos_customer.address.country);
                obj_pos_customer.address.city = FABImportService.GetID(apiData, AbMasterListType.CITY, ABConvert.ToString(dr["city"]), obj_pos_customer.address.state);
                obj_pos_customer.shipping_address = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address1"]) + " " + ABConvert.ToString(dr["shipping_address2"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_province"]) + " " + ABConvert.ToString(dr["ship_zip"]), 200);

                ABServiceRetObject data_2 = FABDataService.SaveUpdate_POS_Customer(apiData, true, obj_pos_customer);

                // When saving the customer fails, the whole order is logged against its shopify_id
                // and no invoice is built.
                if (data_2.ReturnCode != APIReturnCode.SUCCESS)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, shopify_order_name, "Unable to create POS Customer: " + data_2.Message);
                    return null;
                }

                invoice.pos_party.id = obj_pos_customer.id;
            }

            // ref_date and vdate below both come from created_at. vdate is also the date sent to
            // GetItemInfo.
            invoice.ref_no = ABConvert.ToString(dr["order_number"]);
            invoice.ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["created_at"]));

            string currency_code = ABConvert.ToString(dr["currency_name"]);
            // An empty currency_name falls back to the company's base currency code.
            if (currency_code == "") { currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code; }
            invoice.currency_code = currency_code;

            invoice.billing_address = ABConvert.LeftString(ABConvert.ToString(dr["billing_address1"]) + " " + ABConvert.ToString(dr["billing_address2"]) + " " + ABConvert.ToString(dr["city"]) + " " + ABConvert.ToString(dr["province"]) + " " + ABConvert.ToString(dr["zip"]), 200);
            invoice.shipping_address = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address1"]) + " " + ABConvert.ToString(dr["shipping_address2"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_province"]) + " " + ABConvert.ToString(dr["ship_zip"]), 200);

            invoice.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["created_at"]));

            invoice.document_billing_charges = new ABGeneral.AbIDocumentBillingCharges();
            invoice.salesman.id = "";
            invoice.agent.id = "";

            // The place of supply uses the shipping province when one is present and the billing
            // province otherwise. In both cases the country comes from the billing "country"
            // column.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ship_province"])))
            {
                invoice.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMasterListType.STATE, ABConvert.ToString(dr["province"]), ABConvert.ToString(dr["country"]));
            }
            else
            {
                invoice.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMasterListType.STATE, ABConvert.ToString(dr["ship_province"]), ABConvert.ToString(dr["country"]));
            }

            // The destination likewise prefers ship_city and falls back to the billing city.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ship_city"])))
            {
                invoice.logistic.destination = ABConvert.ToString(dr["city"]);
            }
            else
            {
                invoice.logistic.destination = ABConvert.ToString(dr["ship_city"]);
            }

            // The result is the order note followed by " #" and shopify_id. With an empty note it
            // is just " #" plus the id.
            invoice.remark = ABConvert.ToString(dr["ord_note"]) + " #" + shopify_order_name;

            invoice.voucher_number = new ABGeneral.AbIVoucherNumbering();

            invoice.item_detail = new List<AbItemDetail>();
            // The user-defined values are positional: shopify_id, cancel reason, gateway,
            // recipient name, then recipient phone. Reordering these calls shifts every later
            // slot.
            invoice.udf_list.Add(shopify_order_name);
            invoice.udf_list.Add(ABConvert.ToString(dr["cancel_reason"]));
            invoice.udf_list.Add(ABConvert.ToString(dr["gateway"]));
            if(string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ship_name"])))
            {
                invoice.udf_list.Add(ABConvert.ToString(dr["customer_first_name"]) + " " + ABConvert.ToString(dr["customer_last_name"]));
            }
            else
            {
                invoice.udf_list.Add(ABConvert.ToString(dr["ship_name"]));
            }

            if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ship_phone"])))
            {
                invoice.udf_list.Add(ABConvert.ToString(dr["phone"]));
            }
            else
            {
                invoice.udf_list.Add(ABConvert.ToString(dr["ship_phone"]));
            }

            // Only the value 1 means prices already include tax. Any other value, including an
            // empty one converted by ToInt32, gives exclusive tax.
            bool taxes_included = (ABConvert.ToInt32(dr["taxes_included"]) == 1) ? true : false;
            invoice.tax_style = (taxes_included) ? ABTaxStyle.INCLUSIVE : ABTaxStyle.EXCLUSIVE;

            // This first pass must finish before the line loop, because the proration below
            // divides each line amount by the complete bill_value. It covers all rows, including
            // rows later skipped for a bad SKU. Line discounts are subtracted here, so
            // item_misc1_total holds a negative sum.
            foreach (DataRow drLine in drArray)
            {
                invoice.document_billing_charges.bill_value += ABConvert.ToDouble(drLine["det_fulfillable_quantity"]) * ABConvert.ToDouble(drLine["det_price"]);
                invoice.document_billing_charges.item_misc1_total -= ABConvert.ToDouble(drLine["det_total_discount"]);
            }

            // The order discount is stored as a negative value and shipping as a positive one.
            // These feed bill_amount and the charge distribution below.
            invoice.document_billing_charges.misc1_value = -1 * ABConvert.ToDouble(dr["total_discount"]);
            invoice.document_billing_charges.misc2_value = ABConvert.ToDouble(dr["total_shipping"]);


            foreach (DataRow drLine in drArray)
            {
                AbItemDetail det = new AbItemDetail();
                // An empty Guid means no item matched the SKU and name, so the line is logged and
                // skipped.
                det.item.id = FABDataService.GetItemID(apiData, ABConvert.ToString(drLine["det_sku"]), ABConvert.ToString(drLine["item_name"]));

                if(ABConvert.ToGuid(det.item.id) == Guid.Empty)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, shopify_order_name, "Invalid SKU " + ABConvert.ToString(drLine["det_sku"]));
                    continue;
                }

                ABServiceRetObject item_info = FABDataService.GetItemInfo(apiData, det.item.id, 0, "", "", "", invoice.id
                                          , invoice.vdate, AbMenuMaster.INVOICE, "", "", 0, "", "", AbGetItemInfoCallingFrom.ORDER_PLACEMENT);

                // A null result means the item info JSON could not be turned into AbIItemInfo, and
                // the line is skipped.
                AbIItemInfo item_info_data = ABConvert.JsonToClass(typeof(AbIItemInfo), item_info.JsonDataTable) as AbIItemInfo;

                if(item_info_data == null)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, shopify_order_name, "Invalid SKU " + ABConvert.ToString(drLine["det_sku"]) + ", Item Info not found");
                    continue;
                }

                // Quantity and rate come from the order row, while MRP, tax code, tax rate and
                // unit come from the item master info.
                det.qty = ABConvert.ToDouble(drLine["det_fulfillable_quantity"]);
                det.rate = ABConvert.ToDouble(drLine["det_price"]);
                det.mrp = item_info_data.mrp;
                det.amount = det.qty * det.rate;
                det.tax.id = item_info_data.tax_code_id;
                det.tax_rate = item_info_data.tax_rate;
                det.unit.id = item_info_data.stock_unit_id;
                // The line discount is held as a negative number, so adding it to a base reduces
                // that base.
                det.misc1_value = -1 * ABConvert.ToDouble(drLine["det_total_discount"]);

                // The base starts at the gross line amount. The line discount is included only
                // when entry 0 of the item-wise setup says INCLUDE.
                double taxable_base = det.amount;

                if (billing_setup_item_wise != null && billing_setup_item_wise.Count > 0)
                {
                    if (billing_setup_item_wise[0].tax_behaviour == ABTaxBehaviourType.INCLUDE)
                    {
                        taxable_base += det.misc1_value;
                    }
                }

                if (billing_setup_document_wise != null && billing_setup_document_wise.Count > 0)
                {
                    // Document entry 0 governs the order discount and is prorated by the line's
                    // share of bill_value. For example, with total_discount 50, bill_value 1000
                    // and a line amount of 400, the base changes by -50 × 400/1000 = -20. The
                    // bill_value check avoids dividing by zero.
                    if (billing_setup_document_wise[0].tax_behaviour == ABTaxBehaviourType.INCLUDE && invoice.document_billing_charges.bill_value != 0)
                    {
                        taxable_base += ((-1 * ABConvert.ToDouble(dr["total_discount"]) * (det.amount / invoice.document_billing_charges.bill_value)));
                    }
                }
                // Document entry 1 governs shipping in the same way. For example, shipping of 30
                // on the same line adds 30 × 400/1000 = 12.
                if (billing_setup_document_wise != null && billing_setup_document_wise.Count > 1)
                {
                    if (billing_setup_document_wise[1].tax_behaviour == ABTaxBehaviourType.INCLUDE && invoice.document_billing_charges.bill_value != 0)
                    {
                        taxable_base += (ABConvert.ToDouble(dr["total_shipping"]) * (det.amount / invoice.document_billing_charges.bill_value));
                    }
                }

                // With a zero tax rate, taxable is not assigned here, so it keeps its default.
                if (det.tax_rate != 0)
                {
                    if (invoice.tax_style == ABTaxStyle.INCLUSIVE)
                    {
                        // Inclusive prices have tax removed from the base. For example, a base of
                        // 1180 at 18% gives 1180 / 1.18 = 1000.00.
                        det.taxable = Math.Round(taxable_base / (1 + (det.tax_rate / 100)), 2);
                    }
                    else
                    {
                        det.taxable = taxable_base;
                    }
                }

                // For example, 1000 × 18 / 100 gives a tax amount of 180.00. Taxable and tax
                // totals accumulate only for lines that survive the checks above.
                det.tax_amount = Math.Round(det.taxable * det.tax_rate / 100, 2);

                invoice.document_billing_charges.taxable_total += det.taxable;
                invoice.document_billing_charges.tax_amount_total += det.tax_amount;

                invoice.item_detail.Add(det);
            }

            // The lines carry their shares of the order discount and shipping, which the posting takes into the sales as it does a POS bill's.
            FABDataService.DistributeBillWiseCharges(apiData, AbMenuMaster.Invoice, invoice.document_billing_charges.misc1_value, invoice.document_billing_charges.misc2_value, 0, 0, invoice.item_detail);

            // The bill total is the gross line value plus item discounts, plus the order discount
            // (both stored negative, in item_misc1_total and misc1_value), plus shipping. Tender amounts below are set to
            // this figure, so it must be final before tenders are built.
            invoice.document_billing_charges.bill_amount = invoice.document_billing_charges.bill_value + invoice.document_billing_charges.item_misc1_total + invoice.document_billing_charges.misc1_value + invoice.document_billing_charges.misc2_value;
            // With exclusive tax the line tax is added on top of the bill. For example, bill_value
            // 1000, item discounts -50, order discount -20 and shipping 30 give 960, and 18% tax
            // of 172.80 then makes 1132.80.
            if (taxes_included == false) { invoice.document_billing_charges.bill_amount = invoice.document_billing_charges.bill_amount + invoice.document_billing_charges.tax_amount_total; }

            DataSet dsMisc = null;

            // The gateway text is trimmed and matched against active tender names. If several rows
            // match, the first one is used and it receives the whole bill amount.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["gateway"])) == false)
            {
                dsMisc = FABDataService.GetMisc(apiData, " select *" +
                                                         "  from mst_tender_type" +
                                                         " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" +
                                                           " and inactive = 0" +
                                                           " and trim(name) = '" + EscapeSqlValue(ABConvert.ToString(dr["gateway"]).Trim()) + "'", DatabaseType.Online, out error_value);

                if (AbValidateData.IsNotValidDataSet(dsMisc) == false)
                {
                    DataRow drMisc = dsMisc.Tables[0].Rows[0];

                    AbITenderDetail tender_detail = new AbITenderDetail();
                    tender_detail.tender.id = ABConvert.ToString(drMisc["id"]);
                    tender_detail.tender.name = ABConvert.ToString(drMisc["name"]);
                    tender_detail.type = (ABTenderType)ABConvert.ToInt(drMisc["type"]);
                    tender_detail.amount = invoice.document_billing_charges.bill_amount;

                    invoice.tender_detail.Add(tender_detail);
                }
            }


            // When no gateway is given or none matches, the counter's default tender is used, with
            // its type read from the tender master.
            if (invoice.tender_detail == null || invoice.tender_detail.Count <= 0)
            {
                AbIPOSCounterMaster counter_data = FABDataService.Display_POS_Counter(apiData, counter_id);
                if (counter_data != null && AbValidateData.IsValidGUID(counter_data.tender.id))
                {

                    dsMisc = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstTenderType, out error_value,
                                                new QueryParamML[]
                                                {
                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                                                    new QueryParamML(ParamTypeML.Guid, counter_data.tender.id, 0)
                                                });

                    AbITenderDetail tender_detail = new AbITenderDetail();
                    tender_detail.tender.id = counter_data.tender.id;
                    tender_detail.tender.name = counter_data.tender.name;
                    tender_detail.type = (ABTenderType)ABConvert.ToInt(dsMisc.Tables[0].Rows[0]["type"]);
                    tender_detail.amount = invoice.document_billing_charges.bill_amount;

                    invoice.tender_detail.Add(tender_detail);
                }
            }

            // The invoice is returned even when every line was skipped. Callers can check
            // item_detail and dtFailed.
            return invoice;
        }

        /// <summary>
        /// Null becomes an empty string. Backslashes are doubled and single quotes are doubled, so
        /// O'Brien becomes O''Brien and a\b becomes a\\b.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// On success strError is empty and the parsed setup is returned. Every failure returns
        /// null with a message, and three different stages share the "Integration_Config not found"
        /// text.
        /// </summary>
        private static Integration.ShopifyIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, string shop_name, out string strError)
        {
            strError = "";

            ABServiceRetObject ret_setting = FABConfigurationService.Display_Integration_Config(apiData, "", shop_name, Integration.AbIntegrationType.SHOPIFY);

            if(ret_setting == null || ret_setting.ReturnCode != APIReturnCode.SUCCESS)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // The service reply is parsed first, and then its config_value string is parsed again
            // as the Shopify setup JSON.
            AbIIntegrationConfigResponse  data = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), ret_setting.JsonDataTable) as AbIIntegrationConfigResponse;
            if(data == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            Integration.ShopifyIntegration.IntegrationSetup setup = ABConvert.JsonToClass(typeof(Integration.ShopifyIntegration.IntegrationSetup), data.config_value) as Integration.ShopifyIntegration.IntegrationSetup;

            if(setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // A setup that parses but has no auth token is rejected, so callers can rely on a
            // non-blank auth_token whenever the result is not null.
            if (string.IsNullOrWhiteSpace(setup.auth_token))
            {
                strError = "Auth Token not define in setup";
                return null;
            }

            return setup;
        }

    }
}
