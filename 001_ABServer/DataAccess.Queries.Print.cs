/*
 * Registers the SQL text for printing masters and a few other records, each stored in the shared
 * m_ListGetSubQuery under a GetQuerySubType print key. The party and item prints filter companies
 * through the @company_ids list, not @1, while the POS day print fixes one company at @1. All
 * price list rows of one list share a vid (its master_id). POS day rows repeat the day's bill
 * count and sales total on every tender row, so those two figures must be read once per day, not
 * summed. Cancelled invoices stay out of the POS figures; an invoice with a null status counts as
 * not cancelled.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Prints of masters and of the few documents the document prints (DataAccess.Queries.Documents.cs)
    /// leave out, as FABUtilityService.GetDocumentPrintData runs them: @0 enterprise, @1 company,
    /// @2 the quoted ids printed (the subscription licence: @0 the ids, on the enterprise
    /// database).
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// Only builds strings, and the statements run later under these keys. GetPartyFields and
        /// GetItemFields are called here, so their column text is fixed when this runs.
        /// AbDocumentStatus.Cancelled is cast to int and pasted into the SQL rather than bound as a
        /// parameter, so a change to that enum value changes the stored text.
        /// </summary>
        static void PopulateGetPrint()
        {
            #region Masters
            // Returns one row per party id in @2, sorted by name, with vid and id both the party
            // id and vtype its master type. Every lookup is a left outer join, so a party with no
            // billing city, ledger, category, salesman, agent, payment term or territory still
            // prints, with those names null; an inner join would drop it. Countries come straight
            // off the party row and are only renamed to *_name. Cities use two aliases of mst_city
            // (BC for billing, SC for shipping) because the same table is joined twice.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_CustomerMaster, new Query(
                "select mst_party.id as vid, mst_party.id, mst_party.master_type as vtype, mst_party.code, mst_party.name, " + GetPartyFields("mst_party", "party_") + ", " +
                " mst_party.shipping_address as party_shipping_address, mst_party.shipping_pin as party_shipping_pin, mst_party.billing_country as billing_country_name, " +
                " mst_party.shipping_country as shipping_country_name, BC.name as party_billing_city, SC.name as party_shipping_city, mst_party.party_gst_no, mst_party.tan, " +
                " mst_party.msme_no, mst_party.fssai_no, mst_party.drug_license_no, mst_party.tds_section_id, mst_party.opening_balance, mst_party.max_credit_days, " +
                " L.name as ledger_name, PC.name as party_category_name, SE.name as salesman_name, AG.name as agent_name, PT.name as payment_term_name, T.name as territory_name " +
                " from mst_party left outer join mst_state mst_billing_state on mst_billing_state.id = mst_party.billing_state_id " +
                " left outer join mst_state mst_shipping_state on mst_shipping_state.id = mst_party.shipping_state_id " +
                " left outer join mst_city BC on BC.id = mst_party.billing_city_id left outer join mst_city SC on SC.id = mst_party.shipping_city_id " +
                " left outer join mst_ledger L on L.id = mst_party.under_ledger_id left outer join mst_party_category PC on PC.id = mst_party.party_category_id " +
                " left outer join mst_sales_executive SE on SE.id = mst_party.sales_executive_id left outer join mst_agent_broker AG on AG.id = mst_party.agent_id " +
                " left outer join mst_payment_terms PT on PT.id = mst_party.payment_term_id left outer join mst_territory T on T.id = mst_party.territory_id " +
                " where mst_party.enterprise_id = @0 and mst_party.company_id in (@company_ids) and mst_party.id in (@2) order by mst_party.name"));
            // Reads mst_item_view, not mst_item, one row per item id in @2 sorted by name, with
            // the id returned as both vid and item_id and master_type as vtype, like the party
            // print. No join is made, so every unit, brand and rate column named here must already
            // exist on the view. image_url is a constant column, so the print finds that field
            // even though no image is read.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ItemMaster, new Query(
                "select mst_item_view.id as vid, mst_item_view.id as item_id, mst_item_view.master_type as vtype, " + GetItemFields("mst_item_view", "item") + ", " +
                " mst_item_view.hsn_code, mst_item_view.brand_name, mst_item_view.stock_unit_name, mst_item_view.pack_unit_name, mst_item_view.barcode, mst_item_view.sales_rate, " +
                " mst_item_view.purchase_rate, mst_item_view.mrp, mst_item_view.wholesale_rate, mst_item_view.dealer_rate, mst_item_view.minimum_level, mst_item_view.maximum_level, " +
                " mst_item_view.sales_description, mst_item_view.purchase_description, mst_item_view.print_name, '' as image_url " +
                " from mst_item_view where mst_item_view.enterprise_id = @0 and mst_item_view.company_id in (@company_ids) and mst_item_view.id in (@2) order by mst_item_view.name"));
            #endregion

            #region Price lists, the POS day and the subscription
            // A price list's rates, one row an item (or sub item) of the list.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_PriceList, new Query(
                "select r.master_id as vid, r.master_id as id, r.master_type as vtype, r.description, r.effective_from, r.price_category_id, PC.name as price_category_name, " +
                " r.location_id, L.name as location_name, r.item_id, I.name as item_name, I.code as item_code, U.name as unit_name, G.name as hsn_code, r.subitem_id, " +
                " SI.name as sub_item_name, r.brand_id, B.name as brand_name, r.rate, r.mrp, r.min_rate, r.wholesale_rate, r.dealer_rate, r.misc1, r.misc2, r.misc3 " +
                " from mst_rate r left outer join mst_item I on I.id = r.item_id left outer join mst_item_unit U on U.id = I.stock_unit_id " +
                " left outer join mst_gst_classification G on G.id = I.gst_classification_id left outer join mst_sub_item SI on SI.id = r.subitem_id " +
                " left outer join mst_brand B on B.id = r.brand_id left outer join mst_price_category PC on PC.id = r.price_category_id " +
                " left outer join mst_location L on L.id = r.location_id " +
                " where r.enterprise_id = @0 and r.company_id in (@company_ids) and r.master_id in (@2) order by r.master_id, I.name, SI.name"));

            // A counter's day: the cash it opened and closed with and what it sold that day, by tender.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSDayStartClose, new Query(
                "select d.id as vid, d.id, d.vdate, d.is_close, d.opening_cash, d.closing_cash, d.cash_expense, d.remark, d.counter_id, C.counter_no as counter_name, C.location_id as branch_id, d.user_id, " +
                " trim(concat(ifnull(U.first_name, ''), ' ', ifnull(U.last_name, ''))) as user_name, T.tender_id, TT.name as tender_name, ifnull(T.amount, 0) as tender_amount, " +
                " (select count(*) from tr_invoice i where i.company_id = d.company_id and i.counter_id = d.counter_id and date(i.vdate) = date(d.vdate) " +
                " and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") as bills, " +
                " (select ifnull(sum(i.bill_amount), 0) from tr_invoice i where i.company_id = d.company_id and i.counter_id = d.counter_id and date(i.vdate) = date(d.vdate) " +
                " and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") as sales_amount " +
                " from tr_pos_day_start_close d left outer join mst_pos_counter C on C.id = d.counter_id left outer join enterprise.ent_user U on U.id = d.user_id " +
                " left outer join (select i.counter_id, date(i.vdate) as day, t.tender_id, sum(t.amount) as amount from et_tender t inner join tr_invoice i on i.id = t.vid " +
                " where i.company_id = @1 and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " group by i.counter_id, date(i.vdate), t.tender_id) T " +
                " on T.counter_id = d.counter_id and T.day = date(d.vdate) left outer join mst_tender_type TT on TT.id = T.tender_id " +
                " where d.enterprise_id = @0 and d.company_id = @1 and d.id in (@2) order by d.vdate, TT.name"));

            // The licence of a subscription: the enterprise, its company and what it may use.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_SubscriptionLicense, new Query(
                "select s.id as vid, s.*, E.enterprise_name, E.business_name, E.title, E.first_name, E.last_name, E.email_user_id, E.phone_no, E.city, E.state, E.country, " +
                " E.pincode, C.company_name, C.code as company_code " +
                " from enterprise.ent_subscription s left outer join enterprise.ent_enterprise E on E.id = s.enterprise_id " +
                " left outer join enterprise.ent_company C on C.id = s.company_id where s.id in (@0) order by s.from_period"));
            #endregion
        }
    }
}
