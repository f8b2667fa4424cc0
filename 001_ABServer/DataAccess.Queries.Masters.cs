/*
 * Builds and registers the SQL text for the party, item, item group, unit, category, brand and
 * attribute masters, keyed by GetQuerySubType in m_ListGetSubQuery for reads and by
 * SetQuerySubType in m_ListSetSubQuery for writes. PopulateGetMasters and PopulateSetMasters first
 * call the populators of the other partial parts and then add their own entries, so one call of
 * each fills both lists for every master screen. The static helpers and constants hold fragments
 * that several statements share: a party's signed ledger balance, the address columns with the
 * joins that supply their names, the item list columns with their joins, and the data-rights
 * filter that leaves items out for a user. Numbered placeholders are bound by the caller, but
 * their meaning shifts from entry to entry, and several of them (@2, @3, @4, @5 in many lists)
 * take condition text that is spliced in rather than a value.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The masters: parties (customers, vendors, their contacts and sub parties), items (bundles,
    /// codes with other parties, sub items, lookups of a typed or scanned code), item groups,
    /// units, categories, brands and attributes. Their displays, short lists (flt*), edit lists,
    /// saves, deletes and the checks before a delete or merge. Warehouses, places, taxes and the
    /// other small masters are in DataAccess.Queries.GeneralMasters.cs, employees in
    /// DataAccess.Queries.Employees.cs.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// A party's balance on its ledger postings: debits less credits (customers owe it,
        /// vendors are owed it), without cancelled postings. The text takes the party column of
        /// the outer query.
        /// </summary>
        static string PartyBalance(string party_column)
        {
            // The correlated subquery adds a posting's amount when debit_credit is Debit and
            // subtracts it otherwise. For example, debits of 1000 and 250 against a credit of 400
            // give 850, and ifnull turns a party with no postings into 0. A posting counts whether
            // the party is its party_id or its sub_party_id. The company is taken from the outer
            // alias P, so a caller that names the party table differently must rewrite that text,
            // as fltSellingPriceChartWithBalance does with Replace.
            return " ifnull((select sum(case when tm.debit_credit = " + (int)AbDebitCredit.Debit + " then tm.amount else -tm.amount end) from et_transaction_master tm " +
                " where tm.company_id = P.company_id and (tm.party_id = " + party_column + " or tm.sub_party_id = " + party_column + ")" + NotCancelled("tm") + "), 0) ";
        }

        /// <summary>The address columns of a party (P) with its state (BS, SS) and city (BC, SC) names.</summary>
        const string PartyAddressColumns = " P.contact_person, P.billing_address, P.billing_country, P.billing_state_id, BS.name as billing_state_name, BS.code as billing_state_code, " +
            " P.billing_city_id, BC.name as billing_city_name, P.billing_pin, P.billing_phone, P.billing_email, P.shipping_address, P.shipping_country, P.shipping_state_id, " +
            " SS.name as shipping_state_name, SS.code as shipping_state_code, P.shipping_city_id, SC.name as shipping_city_name, P.shipping_pin, P.shipping_phone, P.shipping_email, " +
            " P.party_gst_no as gst, P.pan, P.gst_category, P.tax_style ";

        /// <summary>
        /// Both joins are left outer, so a party with no state or city set still comes back, just
        /// with null names. The same two tables are joined twice under separate aliases so that
        /// billing and shipping each get their own names. These aliases and the party alias P must
        /// match the ones PartyAddressColumns reads.
        /// </summary>
        const string PartyAddressJoins = " left outer join mst_state BS on BS.id = P.billing_state_id left outer join mst_city BC on BC.id = P.billing_city_id " +
            " left outer join mst_state SS on SS.id = P.shipping_state_id left outer join mst_city SC on SC.id = P.shipping_city_id ";

        /// <summary>The kinds of party a customer or vendor list takes (@n: the menu): its own and the common ones.</summary>
        static string PartyOfKind(string parameter)
        {
            // The argument is pasted in as text, so a caller may pass a placeholder such as "@3"
            // or a literal menu number. For example, Customer's number gives "P.master_type =
            // <that number> or is_common = 1". ifnull treats a null is_common as not common. The
            // fragment starts with "and", so it has to follow an existing where condition.
            return " and (P.master_type = " + parameter + " or ifnull(P.is_common, 0) = 1) ";
        }

        /// <summary>
        /// These columns read the item alias i together with G and U from ItemListJoins, so every
        /// query that uses them must join under those names. The decimal_digit column comes from
        /// the stock unit, not the pack unit.
        /// </summary>
        const string ItemListColumns = " i.id as ID, i.name, i.code, i.barcode, i.group_id, G.name as group_name, i.type, i.item_mode, i.stock_unit_id, U.name as unit_name, " +
            " U.decimal_digit, i.pack_unit_id, i.stock_vs_pack, i.sales_rate, i.purchase_rate, i.mrp, i.brand_id, i.item_category_id, i.gst_classification_id, i.serial_tracking, " +
            " i.batch_wise_inventory, i.sub_item_applicable, i.inactive ";

        /// <summary>
        /// Both joins are left outer, so an item with no group or no stock unit is still listed,
        /// with a null group_name or unit_name.
        /// </summary>
        const string ItemListJoins = " left outer join mst_item_group G on G.id = i.group_id left outer join mst_item_unit U on U.id = i.stock_unit_id ";

        /// <summary>
        /// Items a user is kept from (the data rights of @n: the user) are left out, by their
        /// group, brand or the item itself.
        /// </summary>
        static string ItemRights(string user_parameter)
        {
            // An item is dropped when the user has any skip row in company @1 that matches it. A
            // row of type BRAND matches on the item's brand, while a row of any type matches when
            // its master_id equals the item's group or the item itself. Because the company is
            // always @1, every statement that embeds this must bind @1 to the company id, even
            // when its company list is held in another placeholder such as @4.
            return " and not exists (select 1 from con_user_permission_data_skip k where k.company_id = @1 and k.user_id = " + user_parameter +
                " and ((k.type = " + (int)AbDataAccessRight.BRAND + " and k.master_id = i.brand_id) or k.master_id = i.group_id or k.master_id = i.id)) ";
        }

        /// <summary>
        /// Each call below adds its own area's entries to the same list first, and the party, item,
        /// group, unit, brand and attribute entries of this method follow them.
        /// </summary>
        static void PopulateGetMasters()
        {
            PopulateGetGeneralMasters();
            PopulateGetEmployees();
            PopulateGetPriceLists();
            PopulateGetItemSpecifications();
            PopulateGetProjects();
            PopulateGetModuleMasters();
            // Adds the ledger group, ledger-with-balance, sub item, job work, WhatsApp campaign,
            // prefix and custom report reads.
            PopulateGetMasterDeletes();

            #region Party
            // The party as its form shows it: the row under the names the form reads.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayParty, new Query(
                "select P.*, P.drug_license_no as dl_no, P.billing_type as goods_service, P.rate_type as barcode_rate, P.shipping_same_as_billing as shipping_address_same, " +
                " P.mobile_password as mobile_access_password, BS.name as billing_state_name, BC.name as billing_city_name, SS.name as shipping_state_name, SC.name as shipping_city_name " +
                " from mst_party P " + PartyAddressJoins + " where P.enterprise_id = @0 and P.company_id in (@company_ids) and P.id = @2"));

            // Rows come back in the order of the sequence column that SavePartyContactDetail
            // writes for each contact.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayPartyContactDetail, new Query(
                "select id, name, phone, email, designation from mst_party_contact_detail where enterprise_id = @0 and company_id in (@company_ids) and party_id = @2 order by sequence"));

            // A party for a document: its addresses, tax, terms, executive, agent and transporter,
            // and the city of the document's branch (@3); @4 and @5 (the document and its date)
            // are for the balance, read by GetPartyBalance.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartyInfo, new Query(
                "select P.id, P.name, P.code, P.print_name, P.master_type, P.is_subparty, P.under_party_id, P.is_common, P.under_ledger_id, " + PartyAddressColumns + ", " +
                " P.billing_type as goods_service, P.payment_term_id, PT.name as payment_term_name, PT.credit_days, P.sales_executive_id, SE.name as sales_executive_name, " +
                " P.agent_id, AG.name as agent_name, P.price_category_id, PC.name as price_category_name, P.transporter_id, TR.name as transporter_name, " +
                " LC.name as location_city_name, P.tds_applicable, P.tax_from_party, P.gst_based_tds, P.tds_section_id, P.distance, P.credit_limit, P.max_credit_days, " +
                " P.territory_id, P.party_category_id, P.rate_type as barcode_rate " +
                " from mst_party P " + PartyAddressJoins +
                " left outer join mst_payment_terms PT on PT.id = P.payment_term_id left outer join mst_sales_executive SE on SE.id = P.sales_executive_id " +
                " left outer join mst_agent_broker AG on AG.id = P.agent_id left outer join mst_price_category PC on PC.id = P.price_category_id " +
                " left outer join mst_transporter TR on TR.id = P.transporter_id left outer join mst_location L on L.id = @3 left outer join mst_city LC on LC.id = L.city_id " +
                " where P.enterprise_id = @0 and P.company_id in (@company_ids) and P.id = @2"));

            // The balance of a party (@2: its condition on tm) up to a document's date, leaving
            // that document (@4) and cancelled ones (their reversal at cancel_flag 1) out: for a
            // customer (@5 = 0) what it owes, for a vendor what it is owed.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartyBalance, new Query(
                "select ifnull(sum(case when tm.debit_credit = " + (int)AbDebitCredit.Debit + " then tm.amount else -tm.amount end), 0) * (case when @5 = 0 then 1 else -1 end) as balance " +
                " from et_transaction_master tm where tm.enterprise_id = @0 and tm.company_id = @1 @2 and tm.vdate <= @3 and (tm.vid is null or tm.vid <> ifnull(@4, '')) " +
                NotCancelled("tm")));

            // Edit list of customers or vendors (@2: the menu, @3: the caller's condition on mst_party).
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_CustomerVendor, new Query(
                "select mst_party.id, mst_party.code, mst_party.name, mst_party.print_name, mst_party.master_type, mst_party.is_common, mst_party.is_subparty, UP.name as under_party_name, " +
                " L.name as under_ledger_name, mst_party.billing_phone, mst_party.billing_email, mst_party.party_gst_no as gst, mst_party.pan, S.name as billing_state_name, " +
                " C.name as billing_city_name, T.name as territory_name, SE.name as sales_executive_name, mst_party.credit_limit, mst_party.inactive, mst_party.approval_status, mst_party.updated_at " +
                " from mst_party left outer join mst_party UP on UP.id = mst_party.under_party_id left outer join mst_ledger L on L.id = mst_party.under_ledger_id " +
                " left outer join mst_state S on S.id = mst_party.billing_state_id left outer join mst_city C on C.id = mst_party.billing_city_id " +
                " left outer join mst_territory T on T.id = mst_party.territory_id left outer join mst_sales_executive SE on SE.id = mst_party.sales_executive_id " +
                " where mst_party.enterprise_id = @0 and mst_party.company_id in (@company_ids) and (mst_party.master_type = @2 or ifnull(mst_party.is_common, 0) = 1) @3 " +
                " order by mst_party.name"));

            // Short lists of parties: @2 is the one asked for (And P.id = ...), the condition on P
            // follows.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCustomerVendor, new Query(
                "select P.id as ID, P.name, P.code, P.print_name, P.master_type, P.is_subparty, P.under_party_id, " + PartyAddressColumns +
                " from mst_party P " + PartyAddressJoins + " where P.enterprise_id = @0 and P.company_id in (@company_ids) @2 @3 order by P.name"));
            // Unlike fltCustomerVendor, here @3 is the menu number handed to PartyOfKind, and the
            // caller's free condition moves to @4.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPartyWithAddress, new Query(
                "select P.id as ID, P.name, P.code, P.print_name, P.master_type, P.is_subparty, P.under_party_id, " + PartyAddressColumns +
                " from mst_party P " + PartyAddressJoins + " where P.enterprise_id = @0 and P.company_id in (@company_ids) @2 " + PartyOfKind("@3") + " @4 order by P.name"));
            // Same filter and placeholders as fltPartyWithAddress, plus the sales executive and
            // territory ids for a document that defaults them from the party.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCustomerVendorWithAddress, new Query(
                "select P.id as ID, P.name, P.code, P.print_name, P.master_type, P.is_subparty, P.under_party_id, P.sales_executive_id, P.territory_id, " + PartyAddressColumns +
                " from mst_party P " + PartyAddressJoins + " where P.enterprise_id = @0 and P.company_id in (@company_ids) @2 " + PartyOfKind("@3") + " @4 order by P.name"));
            // The kind is fixed to Customer's menu number, written into the text, so only
            // customers and common parties are listed. The balance is PartyBalance unsigned, which
            // means it is positive when debits exceed credits, i.e. when the customer owes. @2 and
            // @3 are condition text placed after the kind filter.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCustomerWithBalance, new Query(
                "select P.id as ID, P.name, P.code, P.print_name, P.billing_phone, P.party_gst_no as gst, P.credit_limit, " + PartyBalance("P.id") + " as balance " +
                " from mst_party P where P.enterprise_id = @0 and P.company_id in (@company_ids) " + PartyOfKind(((int)AbMenuMaster.Customer).ToString()) + " @2 @3 order by P.name"));
            // Here @1 is spliced condition text rather than a company id, and @2 is the menu
            // number. A vendor's balance is negated: credits of 5000 and debits of 2000 give -3000
            // from PartyBalance, and -1 turns that into 3000 owed to the vendor. A common party
            // whose master_type is not Vendor keeps the sign +1.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCustomerVendorWithBalance, new Query(
                "select P.id as ID, P.name, P.code, P.print_name, P.master_type, P.is_subparty, P.under_party_id, P.billing_phone, P.party_gst_no as gst, P.credit_limit, " +
                " (case when P.master_type = " + (int)AbMenuMaster.Vendor + " then -1 else 1 end) * " + PartyBalance("P.id") + " as balance " +
                " from mst_party P where P.enterprise_id = @0 and P.company_id in (@company_ids) @1 " + PartyOfKind("@2") + " @3 order by P.name"));
            // Parties of a price chart (SP), with their balance.
            m_ListGetSubQuery.Add(GetQuerySubType.fltSellingPriceChartWithBalance, new Query(
                "select SP.id as ID, SP.name, SP.code, SP.price_category_id, PC.name as price_category_name, " +
                " (case when SP.master_type = " + (int)AbMenuMaster.Vendor + " then -1 else 1 end) * " + PartyBalance("SP.id").Replace("P.company_id", "SP.company_id") + " as balance " +
                " from mst_party SP left outer join mst_price_category PC on PC.id = SP.price_category_id " +
                " where SP.enterprise_id = @0 and SP.company_id in (@company_ids) @2 and (SP.master_type = @3 or ifnull(SP.is_common, 0) = 1) @4 order by SP.name"));

            // The shipping addresses documents of a kind (@3) in their table (@0: tr_invoice,
            // tr_order, tr_delivery or tr_jobwork) were sent to, each party's latest first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetShippingAddressList, new Query(
                "select d.party_id, (select p.name from mst_party p where p.id = d.party_id) as party_name, d.shipping_address, max(d.vdate) as last_used " +
                " from @0 d where d.enterprise_id = @1 and d.company_id = @2 and d.vtype = @3 and ifnull(d.shipping_address, '') <> '' " +
                " group by d.party_id, d.shipping_address order by party_name, last_used desc"));

            // Delete and merge checks.
            m_ListGetSubQuery.Add(GetQuerySubType.IsParentParty, new Query(
                "select count(*) as child_count from mst_party where enterprise_id = @0 and company_id = @1 and under_party_id = @2"));
            // Party usage is checked in both postings and stock rows. Postings match any of four
            // party columns, while stock rows match party_id only. The limit 1 applies to the
            // whole union, so at most one row returns, and any row at all means the party is in
            // use.
            m_ListGetSubQuery.Add(GetQuerySubType.IsPartyExistInTransaction, new Query(
                "select t.vtype, t.vno, t.vdate from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 " +
                " and (t.party_id = @2 or t.sub_party_id = @2 or t.contra_party_id = @2 or t.contra_sub_party_id = @2) " +
                " union all select s.vtype, s.vno, s.vdate from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.party_id = @2 limit 1"));
            // The parents of two parties: two rows when they sit under different parties.
            m_ListGetSubQuery.Add(GetQuerySubType.IsSubPartyOfSameParty, new Query(
                "select distinct ifnull(under_party_id, '') as under_party_id from mst_party where enterprise_id = @0 and id in (@1, @2)"));
            #endregion

            #region Categories and agents of parties
            // The category kind is written in as Customer Category's menu number, and @2 and @3
            // are the caller's condition text.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPartyCategory_Sales, new Query(
                "select id as ID, name, code, inactive from mst_party_category where enterprise_id = @0 and company_id in (@company_ids) " +
                " and master_type = " + (int)AbMenuMaster.CustomerCategory + " @2 @3 order by name"));
            // Same as the sales list, but with Supplier Category's menu number.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPartyCategory_Purchase, new Query(
                "select id as ID, name, code, inactive from mst_party_category where enterprise_id = @0 and company_id in (@company_ids) " +
                " and master_type = " + (int)AbMenuMaster.SupplierCategory + " @2 @3 order by name"));
            // The companies come from @3 instead of @company_ids. A price category of either of
            // the two customer-side menu numbers is listed, and @2 and @4 are condition text.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPriceCategory_Sales, new Query(
                "select id as ID, name, code, inactive from mst_price_category where enterprise_id = @0 and company_id in (@3) " +
                " and master_type in (" + (int)AbMenuMaster.PRICE_CATEGORY + ", " + (int)AbMenuMaster.PriceCategoryCustomer + ") @2 @4 order by name"));
            // Mirrors the sales list with the two purchase-side menu numbers, and the companies
            // are again in @3.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPriceCategory_Purchase, new Query(
                "select id as ID, name, code, inactive from mst_price_category where enterprise_id = @0 and company_id in (@3) " +
                " and master_type in (" + (int)AbMenuMaster.PURCHASE_PRICE_CATEGORY + ", " + (int)AbMenuMaster.PriceCategorySupplier + ") @2 @4 order by name"));

            // The whole agent or broker row, looked up by id within the companies the company
            // reads.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstAgent_Broker, new Query(
                "select * from mst_agent_broker where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // predefined is returned so the list can show which agents DeleteAgent will leave in
            // place.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Agent_Broker, new Query(
                "select id, code, name, commission_rate, rate_on, amount_type, predefined, inactive, updated_at from mst_agent_broker " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // The commission rate, what it is on and its amount type come back with each agent, so
            // a document that picks an agent has the terms without a second read.
            m_ListGetSubQuery.Add(GetQuerySubType.fltAgent, new Query(
                "select id as ID, name, code, commission_rate, rate_on, amount_type, inactive from mst_agent_broker where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            #endregion

            #region Item
            // The item as its form reads it (its columns under the names of the item's fields).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Item, new Query(
                "select i.*, i.gpack_unit_id as grand_pack_unit_id, i.group_id as item_group_id from mst_item i where i.enterprise_id = @0 and i.id = @1"));
            // The left join keeps a mapping code whose code master row is missing; it comes back
            // with a null map_master_name.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ItemMappingCode, new Query(
                "select m.id, m.map_master_id, MM.name as map_master_name, m.mapping_code from mst_item_mapping_code m " +
                " left outer join mst_mapping_code_master MM on MM.id = m.map_master_id where m.enterprise_id = @0 and m.company_id in (@company_ids) and m.item_id = @2"));

            // Edit list of items (@3: the menu; fixed assets have their own), @4 the user whose data
            // rights apply.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Item, new Query(
                "select i.id, i.code, i.name, i.barcode, G.name as group_name, C.name as category_name, B.name as brand_name, U.name as unit_name, H.name as hsn_code, " +
                " i.type, i.item_mode, i.sales_rate, i.purchase_rate, i.mrp, i.inactive, i.approval_status, i.updated_at " +
                " from mst_item i " + ItemListJoins + " left outer join mst_item_category C on C.id = i.item_category_id left outer join mst_brand B on B.id = i.brand_id " +
                " left outer join mst_gst_classification H on H.id = i.gst_classification_id " +
                " where i.enterprise_id = @0 and i.company_id in (@company_ids) and (i.master_type = @3 or (i.type <> " + (int)AbItemType.Asset + " and i.master_type not in (" +
                (int)AbMenuMaster.FixedAsset + ", " + (int)AbMenuMaster.Fixed_Asset_Item + "))) @2 " + ItemRights("@4") + " order by i.name"));
            // An item's short row by id (@2, a text: an id or nothing for all).
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Item_Normal, new Query(
                "select i.id, i.code, i.name, i.barcode, i.group_id, G.name as group_name, i.stock_unit_id, U.name as unit_name, i.sales_rate, i.purchase_rate, i.mrp, i.inactive " +
                " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@company_ids) and (@2 = '' or i.id = @2) order by i.name"));

            // Short lists of items: @2 the item asked for, @3 the user, @4 the companies, then the
            // caller's condition on i.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemAll, new Query(
                "select " + ItemListColumns + " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@4) @2 @5 " + ItemRights("@3") + " order by i.name"));
            // Same filter and placeholders as fltItemAll. url is returned as empty text, and
            // company_code is read from ent_company in the enterprise schema by the item's own
            // company.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemAllWithImage, new Query(
                "select " + ItemListColumns + ", '' as url, (select c.code from enterprise.ent_company c where c.id = i.company_id) as company_code " +
                " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@4) @2 @5 " + ItemRights("@3") + " order by i.name"));
            // The text is the same as fltItemAll, and nothing in it filters by type. Any item-type
            // condition therefore has to arrive in @2 or @5.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItem_ItemTypeBased, new Query(
                "select " + ItemListColumns + " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@4) @2 @5 " + ItemRights("@3") + " order by i.name"));
            // Items whose type is PRODUCT are left out. An item with a null type is left out as
            // well, because the <> comparison against null is not true.
            m_ListGetSubQuery.Add(GetQuerySubType.fltNonFinishItem, new Query(
                "select " + ItemListColumns + " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@4) @2 @5 " +
                " and i.type <> " + (int)AbItemType.PRODUCT + " " + ItemRights("@3") + " order by i.name"));
            // Items and their sub items (@2 the item asked for, @3 the companies, @4 the inactive
            // condition, @5 the user).
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemWithSubItem, new Query(
                "select " + ItemListColumns + ", S.id as sub_item_id, S.name as sub_item_name, S.barcode as sub_item_barcode " +
                " from mst_item i " + ItemListJoins + " left outer join mst_sub_item S on S.item_id = i.id and ifnull(S.inactive, 0) = 0 " +
                " where i.enterprise_id = @0 and i.company_id in (@3) @2 @4 " + ItemRights("@5") + " order by i.name, S.name"));
            // Items with their stock on a date (@2), @3 the companies, @4 the inactive condition,
            // @5 the caller's conditions on the stock rows st (location, warehouse, item), @6 the user;
            // rows held at a jobber left out, as the stock summary leaves them.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemWithBalance, new Query(
                "select " + ItemListColumns + ", ifnull((select sum(case when st.ri_tag = 0 then st.qty else -st.qty end) from et_stock st where st.company_id = @1 and ifnull(st.with_jobber, 0) = 0 " +
                " and st.item_id = i.id and st.vdate <= @2 @5), 0) as balance " +
                " from mst_item i " + ItemListJoins + " where i.enterprise_id = @0 and i.company_id in (@3) @4 " + ItemRights("@6") + " order by i.name"));

            // The companies are in @5 and the conditions are in @2 and @4. The left join keeps a
            // sub item whose item row is missing, with a null item_name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltSubItem, new Query(
                "select mst_sub_item.id as ID, mst_sub_item.name, mst_sub_item.code, mst_sub_item.barcode, mst_sub_item.item_id, i.name as item_name, mst_sub_item.inactive " +
                " from mst_sub_item left outer join mst_item i on i.id = mst_sub_item.item_id " +
                " where mst_sub_item.enterprise_id = @0 and mst_sub_item.company_id in (@5) @2 @4 order by i.name, mst_sub_item.name"));
            // ItemRights reads the joined item i, so a sub item is hidden when its parent item,
            // the item's group or its brand is skipped for user @4. A sub item whose item row is
            // missing has null i columns, so no skip row matches it and it stays in the list.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_SubItem, new Query(
                "select mst_sub_item.id, mst_sub_item.code, mst_sub_item.name, mst_sub_item.barcode, mst_sub_item.item_id, i.name as item_name, mst_sub_item.sales_rate, " +
                " mst_sub_item.mrp, mst_sub_item.inactive, mst_sub_item.updated_at " +
                " from mst_sub_item left outer join mst_item i on i.id = mst_sub_item.item_id " +
                " where mst_sub_item.enterprise_id = @0 and mst_sub_item.company_id in (@company_ids) @2 " + ItemRights("@4") + " order by i.name, mst_sub_item.name"));

            // The code masters, such as another party's coding scheme, that mst_item_mapping_code
            // rows point at through map_master_id.
            m_ListGetSubQuery.Add(GetQuerySubType.fltMappingCode, new Query(
                "select id as ID, name, inactive from mst_mapping_code_master where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));

            // Delete and merge checks.
            m_ListGetSubQuery.Add(GetQuerySubType.IsItemExistInTransaction, new Query(
                "select s.vtype, s.vno, s.vdate from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.item_id = @2 limit 1"));
            // Only stock rows are searched. The first one found means the sub item is in use and
            // gives its document type, number and date.
            m_ListGetSubQuery.Add(GetQuerySubType.IsSubItemExistInTransaction, new Query(
                "select s.vtype, s.vno, s.vdate from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.sub_item_id = @2 limit 1"));
            // The item first merged from (@1), then the one merged into (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.ItemMaster_MergeValidation, new Query(
                "select id, name, item_mode, sub_item_applicable from mst_item where enterprise_id = @0 and id in (@1, @2) order by case when id = @1 then 0 else 1 end"));
            // When both sub items exist under the same item this returns one row, and under
            // different items it returns two. Unlike the party and ledger versions, item_id is not
            // wrapped in ifnull.
            m_ListGetSubQuery.Add(GetQuerySubType.IsSubItemOfSameItem, new Query(
                "select distinct item_id from mst_sub_item where enterprise_id = @0 and id in (@1, @2)"));
            #endregion

            #region Lookup of a typed or scanned item code
            // Each takes @0 enterprise, @1 the companies, @2 the value: an item's code or barcode
            // (@3 the columns it is looked up in, the one the company looks up first leading; a
            // pack's barcode last), a mapping code, a sub item's barcode.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_ItemCode, new Query(
                "select mst_item.id as item_id, mst_item.name as item_name, mst_item.code as item_code, mst_item.barcode, mst_item.stock_unit_id as unit_id, " +
                " mst_item.sales_rate, mst_item.purchase_rate, mst_item.mrp, '' as sub_item_id " +
                " from mst_item where mst_item.enterprise_id = @0 and mst_item.company_id in (@1) and ifnull(mst_item.inactive, 0) = 0 " +
                " and (@2 in (@3) or mst_item.packet_barcode = @2) order by field(@2, @3) = 0, field(@2, @3) limit 1"));
            // The inner join means a code whose item row is missing finds nothing, and inactive
            // items are skipped. There is no order by, so when a code maps to several items, which
            // one limit 1 returns is not fixed.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_ItemMappingCode, new Query(
                "select i.id as item_id, i.name as item_name, i.code as item_code, i.barcode, i.stock_unit_id as unit_id, i.sales_rate, i.purchase_rate, i.mrp, " +
                " m.map_master_id, '' as sub_item_id from mst_item_mapping_code m inner join mst_item i on i.id = m.item_id " +
                " where m.enterprise_id = @0 and m.company_id in (@1) and m.mapping_code = @2 and ifnull(i.inactive, 0) = 0 limit 1"));
            // A sub item's rate is used when it is nonzero, otherwise the item's rate. For
            // example, S.sales_rate 0 with an item rate of 120 gives 120, while S.sales_rate 95
            // gives 95. A null sub item rate also falls through to the item, because null <> 0 is
            // not true.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_SubItemBarcode, new Query(
                "select i.id as item_id, i.name as item_name, i.code as item_code, S.barcode, i.stock_unit_id as unit_id, " +
                " (case when S.sales_rate <> 0 then S.sales_rate else i.sales_rate end) as sales_rate, (case when S.purchase_rate <> 0 then S.purchase_rate else i.purchase_rate end) as purchase_rate, " +
                " (case when S.mrp <> 0 then S.mrp else i.mrp end) as mrp, S.id as sub_item_id, S.name as sub_item_name " +
                " from mst_sub_item S inner join mst_item i on i.id = S.item_id " +
                " where S.enterprise_id = @0 and S.company_id in (@1) and S.barcode = @2 and ifnull(S.inactive, 0) = 0 limit 1"));
            #endregion

            #region Item group
            // The group (@2), with its number of sub groups and items; @3 the companies whose
            // groups the company uses.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ItemGroup, new Query(
                "select G.*, P.name as parent_name, (select count(*) from mst_item_group c where c.parent_id = G.id) + (select count(*) from mst_item i where i.group_id = G.id) as child_count " +
                " from mst_item_group G left outer join mst_item_group P on P.id = G.parent_id where G.enterprise_id = @0 and G.company_id in (@3) and G.id = @2"));
            // Short lists: @2 the group asked for, @3 the menu, @4 the inactive condition, @5 the companies.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemGroup, new Query(
                "select G.id as ID, G.name, G.code, G.parent_id, P.name as parent_name, G.type, G.item_mode, G.stock_unit_id, G.gst_classification_id, G.inactive " +
                " from mst_item_group G left outer join mst_item_group P on P.id = G.parent_id where G.enterprise_id = @0 and G.company_id in (@5) and G.master_type = @3 @2 @4 order by G.name"));
            // Same placeholders as fltItemGroup, but without the parent join. url is empty text,
            // and company_code comes from ent_company by the group's company.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemGroupWithImage, new Query(
                "select G.id as ID, G.name, G.code, G.parent_id, G.inactive, '' as url, (select c.code from enterprise.ent_company c where c.id = G.company_id) as company_code " +
                " from mst_item_group G where G.enterprise_id = @0 and G.company_id in (@5) and G.master_type = @3 @2 @4 order by G.name"));
            // Groups that have items (@2 the group asked for, @4 the inactive condition).
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemGroupWithItem, new Query(
                "select G.id as ID, G.name, G.code, G.parent_id, G.inactive, (select count(*) from mst_item i where i.group_id = G.id and ifnull(i.inactive, 0) = 0) as item_count " +
                " from mst_item_group G where G.enterprise_id = @0 and G.company_id in (@company_ids) @2 @4 " +
                " and exists (select 1 from mst_item i where i.group_id = G.id) order by G.name"));
            #endregion

            #region Units, categories, brands
            // The print_name column is returned under the name full_name.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemUnit, new Query(
                "select id, name, code, code_no, print_name as full_name, uqc, uqc_description, decimal_digit, is_default, inactive from mst_item_unit " +
                " where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // The companies come from @3, and @2 and @4 are condition text.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemUnit, new Query(
                "select id as ID, name, code, print_name as full_name, uqc, decimal_digit, inactive from mst_item_unit where enterprise_id = @0 and company_id in (@3) @2 @4 order by name"));

            // The image column is returned under the name image_data.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemCategory, new Query(
                "select id, name, code, code_no, description, inactive, image as image_data from mst_item_category where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // The companies come from @4, and @2 and @3 are condition text.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemCategory, new Query(
                "select id as ID, name, code, inactive from mst_item_category where enterprise_id = @0 and company_id in (@4) @2 @3 order by name"));
            // Same placeholders as fltItemCategory. url is empty text, and company_code is read
            // from ent_company.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemCategoryWithImage, new Query(
                "select id as ID, name, code, inactive, '' as url, (select c.code from enterprise.ent_company c where c.id = mst_item_category.company_id) as company_code " +
                " from mst_item_category where enterprise_id = @0 and company_id in (@4) @2 @3 order by name"));

            // image_data takes the image column and falls back to brand_image only when image is
            // null. A non-null empty image still wins over brand_image.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Brand, new Query(
                "select B.*, ifnull(B.image, B.brand_image) as image_data from mst_brand B where B.enterprise_id = @0 and B.company_id in (@company_ids) and B.id = @2"));
            // Brands (b) of the company the user may see; @2 the caller's condition on b.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Brand, new Query(
                "select b.id, b.code, b.name, b.parent_id, P.name as parent_name, S.name as salesman_name, b.inactive, b.updated_at " +
                " from mst_brand b left outer join mst_brand P on P.id = b.parent_id left outer join mst_sales_executive S on S.id = b.salesman_id " +
                " where b.enterprise_id = @0 and b.company_id in (@company_ids) @2 order by b.name"));
            // parent_id and salesman_id come back so a picker can show a brand's parent and
            // default its salesman.
            m_ListGetSubQuery.Add(GetQuerySubType.fltBrand, new Query(
                "select b.id as ID, b.name, b.code, b.parent_id, b.salesman_id, b.inactive from mst_brand b where b.enterprise_id = @0 and b.company_id in (@company_ids) @2 order by b.name"));
            // url is empty text, and company_code is looked up from ent_company by the brand's
            // company.
            m_ListGetSubQuery.Add(GetQuerySubType.fltBrandWithImage, new Query(
                "select b.id as ID, b.name, b.code, b.parent_id, b.inactive, '' as url, (select c.code from enterprise.ent_company c where c.id = b.company_id) as company_code " +
                " from mst_brand b where b.enterprise_id = @0 and b.company_id in (@company_ids) @2 order by b.name"));
            // The businesses and the brands (category) of the shared item catalogue, the choices of GetDownloadItemList.
            m_ListGetSubQuery.Add(GetQuerySubType.fltABSupport_ItemMasterBusiness, new Query(
                "select distinct i.business as ID, i.business as name from enterprise.mst_item i where ifnull(i.business, '') <> '' order by i.business"));
            // The category column of the shared catalogue is listed under both ID and name.
            // distinct folds repeats together, and null or blank values are dropped.
            m_ListGetSubQuery.Add(GetQuerySubType.fltABSupport_ItemMasterBrand, new Query(
                "select distinct i.category as ID, i.category as name from enterprise.mst_item i where ifnull(i.category, '') <> '' order by i.category"));
            #endregion

            #region Attributes
            // The values of one attribute (@2: its number 1..5), @3 the value asked for, @4 the
            // inactive condition, @5 the companies.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemAttribute, new Query(
                "select id, name, code, code_no, sequence, item_id, inactive from mst_item_attributes where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Unlike mst_item_attributes, these rows carry no item_id.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemMasterAttribute, new Query(
                "select id, name, code, code_no, sequence, inactive from mst_item_master_attributes where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Same columns as the item master attributes, read from the sub item table.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplaySubItemMasterAttribute, new Query(
                "select id, name, code, code_no, sequence, inactive from mst_sub_item_master_attributes where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Same columns, read from the fixed asset attribute table.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayFixedAssetAttribute, new Query(
                "select id, name, code, code_no, sequence, inactive from mst_fixed_asset_attributes where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Same columns, read from the ledger attribute table that Delete_LedgerAttribute
            // clears.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayLedgerAttribute, new Query(
                "select id, name, code, code_no, sequence, inactive from mst_ledger_attributes where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));

            // @2 is compared with the sequence column, so it picks which of the attributes is
            // listed. The companies are in @5, and @3 and @4 are condition text. item_id is
            // returned only by this list.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemAttributes, new Query(
                "select id as ID, name, code, item_id, inactive from mst_item_attributes where enterprise_id = @0 and company_id in (@5) and sequence = @2 @3 @4 order by name"));
            // Same placeholders as fltItemAttributes, without item_id.
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemMasterAttributes, new Query(
                "select id as ID, name, code, inactive from mst_item_master_attributes where enterprise_id = @0 and company_id in (@5) and sequence = @2 @3 @4 order by name"));
            // Same placeholders, read from the sub item attribute table.
            m_ListGetSubQuery.Add(GetQuerySubType.fltSubItemMasterAttributes, new Query(
                "select id as ID, name, code, inactive from mst_sub_item_master_attributes where enterprise_id = @0 and company_id in (@5) and sequence = @2 @3 @4 order by name"));
            // Same placeholders, read from the fixed asset attribute table.
            m_ListGetSubQuery.Add(GetQuerySubType.fltFixedAssetAttributes, new Query(
                "select id as ID, name, code, inactive from mst_fixed_asset_attributes where enterprise_id = @0 and company_id in (@5) and sequence = @2 @3 @4 order by name"));
            // Unlike the other attribute lists, the companies come from @company_ids rather than
            // @5.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLedgerAttributes, new Query(
                "select id as ID, name, code, inactive from mst_ledger_attributes where enterprise_id = @0 and company_id in (@company_ids) and sequence = @2 @3 @4 order by name"));
            #endregion
        }

        /// <summary>
        /// Mirrors PopulateGetMasters: the other parts' write statements go in first, then this
        /// part's party, item, attribute, unit and brand writes.
        /// </summary>
        static void PopulateSetMasters()
        {
            PopulateSetGeneralMasters();
            PopulateSetEmployees();
            PopulateSetPriceLists();
            PopulateSetItemSpecifications();
            PopulateSetProjects();
            PopulateSetModuleMasters();
            // PopulateSetMasterDeletes reads the DeleteSingleLineMaster entry back out of
            // m_ListSetSubQuery, so that entry has to be present before this call. Keeping the
            // call last among the seven lets the entries added by the earlier populators be in
            // place.
            PopulateSetMasterDeletes();

            #region Party
            // Clears all contacts of the party, which lets the save rewrite them as a whole with
            // SavePartyContactDetail. If the insert ran without this delete first, the old rows
            // would remain next to the new ones and DisplayPartyContactDetail would return both.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePartyContactPerson, new Query(
                "delete from mst_party_contact_detail where enterprise_id = @0 and company_id = @1 and party_id = @2"));
            // One row per contact, where sequence is the position DisplayPartyContactDetail sorts
            // by.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePartyContactDetail, new Query(InsertText("mst_party_contact_detail",
                "id, updated_at, enterprise_id, company_id, party_id, name, phone, email, designation, sequence")));
            // A party with its contacts, names in other languages and ledger-less postings stays
            // until its last reference goes (the checks run before).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteParty, new Query(
                "delete from mst_party_contact_detail where enterprise_id = @0 and company_id = @1 and party_id = @2; " +
                "delete from mst_language_description where company_id = @1 and master_id = @2; " +
                "delete from mst_party where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A predefined agent is never removed; the statement affects no row. A null predefined
            // counts as 0, so such an agent can be deleted.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAgent, new Query(
                "delete from mst_agent_broker where enterprise_id = @0 and company_id = @1 and id = @2 and ifnull(predefined, 0) = 0"));
            #endregion

            #region Item
            // The item is keyed by id = @0. gpack_unit_id and group_id are the stored column
            // names, which Display_Item returns to the form as grand_pack_unit_id and
            // item_group_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstItem, new Query(UpsertText("mst_item", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, master_type, group_id, type, item_mode, stock_unit_id, pack_unit_id, " +
                "stock_vs_pack, gpack_unit_id, pack_vs_gpack, unit_option, gst_classification_id, vat_tax_id, sales_gl_id, purchase_gl_id, inventory_gl_id, depreciation_gl_id, " +
                "sales_rate, purchase_rate, mrp, min_rate, markup_percentage, rate_per, minimum_level, maximum_level, barcode, packet_barcode, weigh_scale_barcode, brand_id, item_category_id, " +
                "salesman_id, sales_description, purchase_description, einvoice_description, rack_box, salt, serial_tracking, batch_wise_inventory, batch_wise_rate, " +
                "sub_item_applicable, input_dimension, ask_udf_in_document, skip_multi_mrp, print_barcode, gst_input_not_applicable, exclude_in_cvss, garment_item_type, " +
                "procurement, rm_item_id, metal_purity, free_template_id, suggested_template_id, specification_template_id, sales_misc_1, sales_misc_2, sales_misc_3, " +
                "purchase_misc_1, purchase_misc_2, purchase_misc_3, udf1, udf2, udf3, udf4, udf5, item_image, inactive, predefined, approval_status, wholesale_rate, dealer_rate, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, rate_per_purchase, barcode_prefix, lanreria_mdb_id", "enterprise_id", "company_id")));
            // Clears every bundle line of the master item, so the bundle is rewritten as a whole
            // by SaveMstItemBundle. Without this, old lines would remain next to the new ones.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMstItemBundle, new Query(
                "delete from mst_item_bundle where enterprise_id = @0 and company_id = @1 and master_item_id = @2"));
            // master_item_id is the bundle item and item_id is the component. qty and
            // cost_percentage belong to each line, and sequence keeps the lines' order.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstItemBundle, new Query(InsertText("mst_item_bundle",
                "id, updated_at, enterprise_id, company_id, master_item_id, item_id, qty, cost_percentage, sequence")));
            // Clears all mapping codes of the item before SaveMstItemMappingCode writes the
            // current set, the same rewrite pattern the bundle lines use.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteItemMappingCode, new Query(
                "delete from mst_item_mapping_code where enterprise_id = @0 and company_id = @1 and item_id = @2"));
            // Each row ties the item to one code master (map_master_id) and its code in that
            // scheme. GetItemIDFromLookup_ItemMappingCode finds the item back through
            // mapping_code.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstItemMappingCode, new Query(InsertText("mst_item_mapping_code",
                "id, updated_at, enterprise_id, company_id, item_id, map_master_id, mapping_code")));
            // An item (not a predefined one) with its bundle lines, codes, sub items and names.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteItem, new Query(
                "delete from mst_item_bundle where enterprise_id = @0 and company_id = @1 and master_item_id = @2; " +
                "delete from mst_item_mapping_code where enterprise_id = @0 and company_id = @1 and item_id = @2; " +
                "delete from mst_sub_item where enterprise_id = @0 and company_id = @1 and item_id = @2; " +
                "delete from mst_language_description where company_id = @1 and master_id = @2; " +
                "delete from mst_item where enterprise_id = @0 and company_id = @1 and id = @2 and ifnull(predefined, 0) = 0"));
            #endregion

            #region Attributes, units, brands
            // The master head (id, updated_at, enterprise_id, company_id, name, master_type, code,
            // code_no, inactive), then the master's own columns.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemAttribute, new Query(UpsertText("mst_item_attributes", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence, item_id", "enterprise_id", "company_id")));
            // Same head columns as SaveItemAttribute, but without item_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemMasterAttribute, new Query(UpsertText("mst_item_master_attributes", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence", "enterprise_id", "company_id")));
            // Same columns, written to the sub item attribute table.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSubItemMasterAttribute, new Query(UpsertText("mst_sub_item_master_attributes", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence", "enterprise_id", "company_id")));
            // Same columns, written to the fixed asset attribute table.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveFixedAssetAttribute, new Query(UpsertText("mst_fixed_asset_attributes", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence", "enterprise_id", "company_id")));
            // Same columns, written to the ledger attribute table.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLedgerAttribute, new Query(UpsertText("mst_ledger_attributes", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive, sequence", "enterprise_id", "company_id")));

            // A delete of a value of an attribute (@2) of its kind (@3 is the menu).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ItemAttribute, new Query(
                "delete from mst_item_attributes where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Rows are matched by id within the enterprise and company.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ItemMasterAttribute, new Query(
                "delete from mst_item_master_attributes where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Same delete, on the sub item attribute table.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_SubItemMasterAttribute, new Query(
                "delete from mst_sub_item_master_attributes where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Same delete, on the fixed asset attribute table.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_FixedAssetAttribute, new Query(
                "delete from mst_fixed_asset_attributes where enterprise_id = @0 and company_id = @1 and id = @2"));

            // The company's default unit is kept, and the statement then affects no row. A unit
            // with a null is_default counts as not default and can be deleted.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ItemUnit, new Query(
                "delete from mst_item_unit where enterprise_id = @0 and company_id = @1 and id = @2 and ifnull(is_default, 0) = 0"));
            // The brand's names in other languages are deleted first, matched by master_id, and
            // then the brand row itself.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteBrand, new Query(
                "delete from mst_language_description where company_id = @1 and master_id = @2; delete from mst_brand where enterprise_id = @0 and company_id = @1 and id = @2"));
            #endregion
        }
    }
}
