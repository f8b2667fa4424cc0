/*
 * Registers the integration queries in the shared lookups m_ListGetSubQuery and m_ListSetSubQuery,
 * each under its query-type key, with positional parameters @0, @1 and so on that callers fill in.
 * The reads list connected shops, resolve Zoho links, and pull customers, sales invoices and the
 * day's marketplace offer. The writes log payment links, payouts and documents passed on, and
 * store what shops, Vinculum and Amazon send. Pulled data is replaced rather than merged: a caller
 * runs the matching delete for the period or ids before the save, or a re-pull would add a second
 * copy of each row.
 */
namespace ABServer
{
    /// <summary>
    /// Integrations: payment links made for bills (PayTM, PhonePe, Razorpay) and their payment,
    /// payouts through Razorpay, and the orders, invoices and reports pulled from shops and
    /// marketplaces (Shopify, WooCommerce, Vinculum, Amazon) before they become documents.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// Integration types, menu masters and invoice vtypes are cast to int and joined into the
        /// SQL text when the queries are registered, so they reach the database as literal numbers;
        /// only enterprise, company, dates and caller text stay as parameters.
        /// </summary>
        static void PopulateGetIntegration()
        {
            // The shops connected (the shop's name is kept as the setup's user).
            m_ListGetSubQuery.Add(GetQuerySubType.fltShopifyShopName, new Query(
                "select distinct i.user_id as ID, i.user_id as name from con_setup_integration i where i.enterprise_id = @0 and i.company_id = @1 " +
                " and i.int_type = " + (int)Integration.AbIntegrationType.Shopify + " and ifnull(i.user_id, '') <> '' order by i.user_id"));
            // Works like the Shopify list, with the WooCommerce integration type instead. The
            // distinct returns one row for a shop name that several setups share. The ifnull test
            // drops setups whose user_id is null or empty.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWooCommerceShopName, new Query(
                "select distinct i.user_id as ID, i.user_id as name from con_setup_integration i where i.enterprise_id = @0 and i.company_id = @1 " +
                " and i.int_type = " + (int)Integration.AbIntegrationType.WooCommerce + " and ifnull(i.user_id, '') <> '' order by i.user_id"));

            // The local record a Zoho record (@3, of the kind @2) is linked to.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFentemexIDForZohoID, new Query(
                "select m.ab_id from con_zoho_mapping m where m.enterprise_id = @0 and m.company_id = @1 and m.vtype = @2 and m.zoho_id = @3 order by m.updated_at desc"));

            // The customers (retailers) of every company of the enterprise, changed since the
            // date (@1: the caller's condition on it, @2).
            m_ListGetSubQuery.Add(GetQuerySubType.PullRetailerFromFentemex, new Query(
                "select p.id, p.company_id, p.name, p.code, p.print_name, p.party_gst_no as gst_no, p.pan, p.billing_address, p.billing_country, " +
                " (select s.name from mst_state s where s.id = p.billing_state_id) as billing_state, (select c.name from mst_city c where c.id = p.billing_city_id) as billing_city, " +
                " p.billing_pin, p.billing_phone, p.billing_email, p.inactive, p.updated_at from mst_party p " +
                " where p.enterprise_id = @0 and p.master_type = " + (int)ABGeneral.AbMenuMaster.Customer + " @1 order by p.updated_at"));

            // The sales invoices of a period (@2..@3) made by the companies whose parent is @1,
            // one row a line.
            m_ListGetSubQuery.Add(GetQuerySubType.PullSalesFromFentemex, new Query(
                "select i.id, i.company_id, i.vtype, i.vno, i.vdate, i.party_id, p.name as party_name, p.party_gst_no as party_gst_no, i.bill_amount, " +
                " d.id as detail_id, d.sr_no, d.item_id, it.name as item_name, it.code as item_code, d.qty, d.rate, d.amount, d.taxable, d.tax_amount, d.tax_rate " +
                " from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id left outer join mst_party p on p.id = i.party_id left outer join mst_item it on it.id = d.item_id " +
                " where i.enterprise_id = @0 and i.company_id in (select g.company_id from con_setup_general g where g.parent_company_id = @1) " +
                " and i.vtype in (" + (int)ABGeneral.AbMenuMaster.Sales + ", " + (int)ABGeneral.AbMenuMaster.SalesInvoice + ") and ifnull(i.cancel_flag, 0) = 0 and date(i.vdate) between date(@2) and date(@3) " +
                " order by i.vdate, i.vno, d.sr_no"));

            // The items offered on the marketplace today, in their order.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMPOfferForTheDay, new Query(
                "select o.item_id, i.name as item_name, i.code as item_code, i.sales_rate, i.mrp, o.sorting from mst_mp_offer o left outer join mst_item i on i.id = o.item_id " +
                " where o.enterprise_id = @0 and o.company_id = @1 order by o.sorting"));
        }

        static void PopulateSetIntegration()
        {
            #region Payment links and payouts
            // The columns saved here leave out payment_received and its id and time; within these
            // queries, only UpdatePaymentLinkStatus sets them. It finds the link by the bill's vid
            // and the gateway's payment_link_type, takes the time from the database's now(), and
            // resets sync_state to 0.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLogPaymentLink, new Query(InsertText("log_payment_link",
                "id, updated_at, enterprise_id, company_id, vtype, payment_link_type, vid, vno, amount, customer_id, resp_ref_no, req_ref_no, payment_link")));
            // A bill's link of a gateway (@3) paid (@4: the payment's id).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePaymentLinkStatus, new Query(
                "update log_payment_link set payment_received = 1, payment_received_id = @4, payment_received_at = now(), sync_state = 0 " +
                " where enterprise_id = @0 and company_id = @1 and vid = @2 and payment_link_type = @3"));
            // Keeps a payout's id together with the party, the bill and the amount it settled, so
            // the payout can be traced back to the bill.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveRazorpayContact, new Query(InsertText("log_razorpay_contact",
                "id, updated_at, enterprise_id, company_id, party_id, bill_id, amount, payout_id")));
            #endregion

            #region Orders and invoices pulled from shops and marketplaces
            // A shop's orders (one row a line) pulled again for a period replace those kept.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveShopifyOrder, new Query(InsertText("shopify_order",
                "id, updated_at, enterprise_id, company_id, shop_name, shopify_id, order_number, created_at, customer_id, customer_first_name, customer_last_name, " +
                "email, phone, billing_address1, billing_address2, city, province, zip, country, shipping_address1, shipping_address2, ship_city, ship_province, ship_zip, " +
                "latitude, longitude, cancel_reason, gateway, ord_note, det_sku, item_name, det_fulfillable_quantity, det_price, det_total_discount, " +
                "total_discount, total_shipping, taxes_included")));
            // Clears a shop's orders whose created_at falls between @3 and @4, both days included.
            // date() drops the time of day, so with @3 and @4 on the same day, every order created
            // that day goes, whatever its hour. The re-pulled rows are then saved through
            // SaveShopifyOrder.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteShopifyOrder, new Query(
                "delete from shopify_order where enterprise_id = @0 and company_id = @1 and shop_name = @2 and date(created_at) between date(@3) and date(@4)"));
            // Orders cleared by their shop ids (@2: quoted).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteShopifyOrderByIDs, new Query(
                "delete from shopify_order where enterprise_id = @0 and company_id = @1 and shopify_id in (@2)"));
            // Same pattern as the Shopify delete by ids: the quoted list in @2 is matched against
            // WooCommerce_id, limited to the enterprise and company.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteWooCommerceOrderByIDs, new Query(
                "delete from WooCommerce_order where enterprise_id = @0 and company_id = @1 and WooCommerce_id in (@2)"));

            // Vinculum invoices: a header and its lines; a pull of a period replaces the period's.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveVinculumHeader, new Query(InsertText("vinculum_header",
                "id, updated_at, enterprise_id, company_id, order_location, order_location_name, channel_name, order_id, order_no, payment_method, status, order_date, order_amount, order_currency, conversion_rate, customer_name, customer_code, ship_address1, ship_address2, ship_address3, ship_city, ship_state, ship_country, ship_pincode, ship_phone1, ship_phone2, ship_email1, ship_email2, bill_name, bill_address1, bill_address2, bill_address3, bill_city, bill_state, bill_country, bill_pincode, bill_phone1, bill_phone2, bill_email1, bill_email2, order_remarks, shipping_charges, cod_charge, handling_charge2, store_credit, is_verified_order, is_on_hold, gift_voucher, other_discount, discount_code, cancel_remark, is_giftwrap, giftwrap_msg, delivery_slot, custom_data_field1, custom_data_field2, custom_data_field3, custom_data_field4, custom_data_field5, discount_amount, order_tax_amount, updated_date, delivery_no, invoice_no, ext_invoice_no, geo_type, geo_address, geo_latitude, geo_longitude, fulfillment_location, invoice_date, invoice_amount, irn, qr_code, ewb_no, ewb_valid_upto, customer_gstin, cgst_val, sgst_val, igst_val, ces_val, st_ces_val, ugst_val, shipping_cgst_val, shipping_sgst_val, shipping_igst_val, shipping_ces_val, shipping_st_ces_val, shipping_ugst_val, cod_cgst_val, cod_sgst_val, cod_igst_val, cod_ces_val, cod_st_ces_val, cod_ugst_val")));
            // A line's vid holds the id of its vinculum_header row. Both Vinculum deletes rely on
            // that link to find a header's lines.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveVinculumDetail, new Query(InsertText("vinculum_detail",
                "id, updated_at, enterprise_id, company_id, vid, lineno, sku, status, brand, order_qty, cancelled_qty, shipped_qty, return_qty, unit_price, discount_amt, tax_amount, gst_rt, igst_amt, cgst_amt, sgst_amt, ces_rt, ces_amt, ces_non_advl_amt, state_ces_rt, state_ces_amt, state_ces_non_advl_amt, hsn_code, igst_rt, cgst_rt, sgst_rt, ugst_rt, ugst_amt")));
            // The lines are deleted first because they are found through a join to their header.
            // Once the headers are gone, that join matches nothing and the lines would stay. The
            // period is tested on invoice_date, or on order_date when invoice_date is null. For
            // example, a header with no invoice date and an order date inside @2..@3 is removed
            // along with its lines.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteVinculumInvoice, new Query(
                "delete d from vinculum_detail d inner join vinculum_header h on h.id = d.vid where h.enterprise_id = @0 and h.company_id = @1 " +
                " and date(coalesce(h.invoice_date, h.order_date)) between date(@2) and date(@3); " +
                "delete from vinculum_header where enterprise_id = @0 and company_id = @1 and date(coalesce(invoice_date, order_date)) between date(@2) and date(@3)"));
            // Invoices cleared by their ids (@2: quoted).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteVinculumInvoiceByIDs, new Query(
                "delete from vinculum_detail where enterprise_id = @0 and company_id = @1 and vid in (@2); " +
                "delete from vinculum_header where enterprise_id = @0 and company_id = @1 and id in (@2)"));

            // A report asked of Amazon, and the settlements it brought.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAmazonReportRequest, new Query(InsertText("amazon_report_request",
                "id, updated_at, enterprise_id, company_id, request_id, report_type, start_date, end_date, status, report_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAmazonReportSettlement, new Query(InsertText("amazon_report_settlement",
                "id, updated_at, enterprise_id, company_id, settlement_id, start_date, end_date, deposite_date, total_amount, order_id, amount, tcs, charges, promo, " +
                "net_pay, narration, vendor_type")));
            #endregion

            #region Logs of documents passed on and the day's offers
            // A document posted to SAP, logged like a Tally import (tally_id 'SAP POST') so later
            // runs leave it out.
            const string PostLog = "id, updated_at, enterprise_id, company_id, vid, vtype, tally_id";
            // Each of these three keys holds the same insert into log_tally_import with the
            // PostLog columns. Whichever key a caller passes, one log row is written with the
            // document's vid, vtype and the marker in tally_id.
            m_ListSetSubQuery.Add(SetQuerySubType.InsertInto, new Query(InsertText("log_tally_import", PostLog)));
            m_ListSetSubQuery.Add(SetQuerySubType.UPDATE, new Query(InsertText("log_tally_import", PostLog)));
            m_ListSetSubQuery.Add(SetQuerySubType.PlainQuery, new Query(InsertText("log_tally_import", PostLog)));

            // The marketplace's offer of the day: the list replaced in its order.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMPOfferForTheDay, new Query("delete from mst_mp_offer where enterprise_id = @0 and company_id = @1"));
            // The sorting value saved here is the order GetMPOfferForTheDay returns the items in.
            // DeleteMPOfferForTheDay clears every offer of the enterprise and company, so it must
            // run before the new list is saved. Otherwise old and new offers would both be
            // returned.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMPOfferForTheDay, new Query(InsertText("mst_mp_offer",
                "id, updated_at, enterprise_id, company_id, item_id, master_type, sorting")));
            #endregion
        }
    }
}
