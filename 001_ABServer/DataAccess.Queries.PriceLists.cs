namespace ABServer
{
    /// <summary>
    /// Price lists and charges: rate lists (mst_rate, a row per item or sub item of a list
    /// master_id, effective from a date, for a price category, brand and branch, with their rate
    /// slabs and options) and the party-, brand- and party-and-brand-wise charges
    /// (mst_partywise_charges, a row per party or brand of a list master_id).
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// The latest rate rows on a date (@3) of the lists of a master type (@2) for a price
        /// category (@4), brand (@5) and branch (@6) (none given: any), of items or of sub items.
        /// </summary>
        static string LatestRates(bool sub_items)
        {
            string match = " and x.master_type = @2 and x.effective_from <= @3 and (@4 is null or x.price_category_id = @4) and (@5 is null or x.brand_id = @5) " +
                " and (@6 is null or x.location_id = @6) and ifnull(x.subitem_id, '') " + (sub_items ? "<> ''" : "= ''");
            return "select r.item_id, " + (sub_items ? "r.subitem_id, " : "") + "r.rate, r.mrp, r.misc1, r.misc2, r.misc3, r.min_rate, r.wholesale_rate, r.dealer_rate, r.effective_from " +
                " from mst_rate r where r.company_id = @1 and r.id = (select x.id from mst_rate x where x.company_id = @1 and x.item_id = r.item_id " +
                (sub_items ? " and x.subitem_id = r.subitem_id " : "") + match + " order by x.effective_from desc, x.updated_at desc limit 1) order by r.item_id";
        }

        static void PopulateGetPriceLists()
        {
            #region Rate lists
            // The rows of a rate list (@2) of a kind (@3), of a brand (@4) when one is given.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstRate, new Query(
                "select r.*, i.name as item_name, i.code as item_code, s.name as subitem_name from mst_rate r left outer join mst_item i on i.id = r.item_id " +
                " left outer join mst_sub_item s on s.id = r.subitem_id where r.enterprise_id = @0 and r.company_id = @1 and r.master_id = @2 and r.master_type = @3 " +
                " and (@4 is null or ifnull(r.brand_id, '') = @4) order by i.name, s.name"));
            // Rate lists of a kind (the caller's condition on r), one row a list.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PriceSales, new Query(
                "select r.master_id as id, r.master_id, max(r.description) as description, max(r.effective_from) as effective_from, max(r.price_category_id) as price_category_id, " +
                " (select p.name from mst_price_category p where p.id = max(r.price_category_id)) as price_category_name, max(r.brand_id) as brand_id, " +
                " (select b.name from mst_brand b where b.id = max(r.brand_id)) as brand_name, max(r.location_id) as location_id, " +
                " (select l.name from mst_location l where l.id = max(r.location_id)) as location_name, count(*) as item_count, max(r.updated_at) as updated_at " +
                " from mst_rate r where r.enterprise_id = @0 and r.company_id = @1 @2 group by r.master_id order by effective_from desc, description"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLatestRateItemList, new Query(LatestRates(false)));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLatestRateSubItemList, new Query(LatestRates(true)));
            #endregion

            #region Charges by party and brand
            // The rows of a charges list (@2) of a kind (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PartywiseCharges, new Query(
                "select c.master_id, c.description, c.effective_from, c.party_id, p.name as party_name, c.misc1_item, c.misc2_item, c.misc3_item, c.misc1_doc, c.misc2_doc, c.misc3_doc " +
                " from mst_partywise_charges c left outer join mst_party p on p.id = c.party_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.master_id = @2 and c.master_type = @3 order by p.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.Display_BrandwiseCharges, new Query(
                "select c.master_id, c.description, c.effective_from, c.brand_id, b.name as brand_name, c.misc1_item, c.misc2_item, c.misc3_item, c.misc1_item_wholesales, " +
                " c.misc2_item_wholesales, c.misc3_item_wholesales, c.misc1_item_dealer, c.misc2_item_dealer, c.misc3_item_dealer " +
                " from mst_partywise_charges c left outer join mst_brand b on b.id = c.brand_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.master_id = @2 and c.master_type = @3 order by b.name"));
            // The rows of a party-and-brand charges list (@2); its head on each row.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PartyBrandwiseCharges, new Query(
                "select c.description, c.effective_from, c.party_id, p.name as party_name, c.brand_id, b.name as brand_name, c.misc1_item, c.misc2_item, c.misc3_item " +
                " from mst_partywise_charges c left outer join mst_party p on p.id = c.party_id left outer join mst_brand b on b.id = c.brand_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.master_id = @2 order by p.name, b.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PartywiseChargesSales, new Query(
                "select r.master_id as id, r.master_id, max(r.description) as description, max(r.effective_from) as effective_from, count(*) as line_count, max(r.updated_at) as updated_at " +
                " from mst_partywise_charges r where r.enterprise_id = @0 and r.company_id = @1 @2 group by r.master_id order by effective_from desc, description"));
            // The charges in force on a date (@3) of a kind (@2): the latest row per party and brand.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLatestPartywiseCharges, new Query(
                "select c.party_id, p.name as party_name, c.brand_id, b.name as brand_name, c.misc1_item, c.misc2_item, c.misc3_item, c.misc1_doc, c.misc2_doc, c.misc3_doc, " +
                " c.misc1_item_wholesales, c.misc2_item_wholesales, c.misc3_item_wholesales, c.misc1_item_dealer, c.misc2_item_dealer, c.misc3_item_dealer, c.effective_from " +
                " from mst_partywise_charges c left outer join mst_party p on p.id = c.party_id left outer join mst_brand b on b.id = c.brand_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.id = (select x.id from mst_partywise_charges x where x.company_id = @1 and x.master_type = @2 " +
                " and x.effective_from <= @3 and ifnull(x.party_id, '') = ifnull(c.party_id, '') and ifnull(x.brand_id, '') = ifnull(c.brand_id, '') " +
                " order by x.effective_from desc, x.updated_at desc limit 1) order by p.name, b.name"));
            #endregion
        }

        static void PopulateSetPriceLists()
        {
            #region Rate lists
            // A rate list is written again whole: its rows (@2, of the kind @3) go first.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteRateMaster, new Query(
                "delete from mst_rate where enterprise_id = @0 and company_id = @1 and master_id = @2 and master_type = @3; " +
                "delete from mst_rate_slab where enterprise_id = @0 and company_id = @1 and master_id = @2 and master_type = @3; " +
                "delete from mst_rate_option where enterprise_id = @0 and company_id = @1 and master_id = @2 and master_type = @3"));
            // A list of no price category (@6 null) keeps '', which the item's price lists match it by.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_Rate_Master, new Query(InsertText("mst_rate",
                "id, updated_at, enterprise_id, company_id, master_id, description, price_category_id, master_type, effective_from, item_id, rate, mrp, misc1, misc2, misc3, " +
                "min_rate, brand_id, subitem_id, wholesale_rate, dealer_rate, location_id").Replace("@6,", "ifnull(@6, ''),")));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_RateSlab_Master, new Query(InsertText("mst_rate_slab",
                "id, updated_at, enterprise_id, company_id, master_id, master_type, item_id, upto, value, misc, subitem_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_RateOption_Master, new Query(InsertText("mst_rate_option",
                "id, updated_at, enterprise_id, company_id, master_id, master_type, item_id, value, misc, subitem_id")));
            #endregion

            #region Charges
            // A charges list is written again whole: its rows (@2, of the kind @3) go first.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePartywiseCharges, new Query(
                "delete from mst_partywise_charges where enterprise_id = @0 and company_id = @1 and master_id = @2 and master_type = @3"));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_PartywiseCharges, new Query(InsertText("mst_partywise_charges",
                "id, updated_at, enterprise_id, company_id, master_id, description, master_type, effective_from, party_id, misc1_item, misc2_item, misc3_item, " +
                "misc1_doc, misc2_doc, misc3_doc")));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_BrandwiseCharges, new Query(InsertText("mst_partywise_charges",
                "id, updated_at, enterprise_id, company_id, master_id, description, master_type, effective_from, brand_id, misc1_item, misc2_item, misc3_item, " +
                "misc1_item_wholesales, misc2_item_wholesales, misc3_item_wholesales, misc1_item_dealer, misc2_item_dealer, misc3_item_dealer")));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_PartyBrandwiseCharges, new Query(InsertText("mst_partywise_charges",
                "id, updated_at, enterprise_id, company_id, master_id, description, master_type, effective_from, party_id, brand_id, misc1_item, misc2_item, misc3_item")));
            #endregion
        }
    }
}
