/*
 * Registers the SQL text for the general masters in the class's read and write query lists, each
 * under its sub type key. Values are left as @n markers for each call, and many of them are whole
 * condition texts that get spliced in. In most read queries @0 is the enterprise and @1 the
 * company, and @2 onward differ from query to query. Three helpers build the repeated pieces:
 * NotSkipped adds the exclusion of masters a user is kept from, SaveMasterText passes a shared
 * head of columns plus a master's own columns to UpsertText, and MergeText turns table.column
 * references into updates that repoint them before the merged master is deleted.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The masters of places and people around documents: branches (locations), warehouses,
    /// dispatch-from addresses, states, cities, currencies, territories, payment terms, sales
    /// executives, transporters, ports, production floors, tax codes and GST classifications,
    /// the common and small masters, the POS masters (tenders, customers, counters, loyalty
    /// cards), names and ids of any master, item statuses, merges and the deletes of a master.
    /// Lists whose caller's condition names bare columns (And id = ...) read only their own
    /// table, with the names of other masters in sub queries.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// Masters of a kind (@n: the right type) the user (@m) is kept from are left out.
        /// </summary>
        static string NotSkipped(string id_column, string user_parameter, params AbDataAccessRight[] rights)
        {
            // Builds " and <column> not in (select k.master_id ...)" with each right cast to its
            // int value and joined by commas, so two rights give "k.type in (x, y)". The company
            // is fixed to @1, so any query using this must bind the company there. The "master_id
            // is not null" filter is needed because a NOT IN whose sub query returns a null
            // matches no row, which would hide every master. Every call shown passes at least one
            // right.
            return " and " + id_column + " not in (select k.master_id from con_user_permission_data_skip k where k.company_id = @1 and k.user_id = " + user_parameter +
                " and k.type in (" + string.Join(", ", System.Array.ConvertAll(rights, r => ((int)r).ToString())) + ") and k.master_id is not null) ";
        }

        /// <summary>The head columns of a small master's save.</summary>
        const string MasterHead = "id, updated_at, enterprise_id, company_id, name, master_type, code, code_no, inactive";

        /// <summary>
        /// The master head written to a table (the update keeps the id, enterprise and company).
        /// </summary>
        static string SaveMasterText(string table, string extra_columns = "")
        {
            // The master's own columns go after the nine head columns, so their markers continue
            // from @9. For the transporter this makes gst_no @9, website_url @10 and predefined
            // @11, matching the column-position numbering that the city's state_id at @6 shows.
            return UpsertText(table, "id = @0", MasterHead + (string.IsNullOrEmpty(extra_columns) ? "" : ", " + extra_columns), "enterprise_id", "company_id");
        }

        /// <summary>
        /// A merge of one master (@2) into another (@3): every reference moves to the one kept,
        /// then the merged one goes. Each reference is "table.column".
        /// </summary>
        static string MergeText(string master_table, params string[] references)
        {
            // The text starts empty, so a master with no references merges by its deletes alone.
            string text = "";
            foreach (string r in references)
            {
                // Each reference must hold a dot. The first part is the table and the second the
                // column, and any parts after a second dot are ignored.
                string[] tc = r.Split('.');
                // For "mst_party.territory_id" this gives "update mst_party set territory_id = @3
                // where enterprise_id = @0 and territory_id = @2; ". Every row across the
                // enterprise pointing at the merged master then points at the one kept.
                text += "update " + tc[0] + " set " + tc[1] + " = @3 where enterprise_id = @0 and " + tc[1] + " = @2; ";
            }
            // The deletes come after all the updates, so no reference is repointed after its
            // master is gone. The master's language descriptions go with it, and the master row
            // itself is removed last, by enterprise, company and id.
            return text + "delete from mst_language_description where company_id = @1 and master_id = @2; " +
                "delete from " + master_table + " where enterprise_id = @0 and company_id = @1 and id = @2";
        }

        static void PopulateGetGeneralMasters()
        {
            #region Branches (locations)
            // One branch by id with its party and state names taken from scalar sub queries, so a
            // branch without a party or state still returns, with those names null. location_image
            // is repeated as image_data.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Location, new Query(
                "select L.*, (select p.name from mst_party p where p.id = L.party_id) as party_name, L.location_image as image_data, (select s.name from mst_state s where s.id = L.state_id) as state_name " +
                " from mst_location L where L.enterprise_id = @0 and L.company_id = @1 and L.id = @2"));
            // Edit list and short list of the branches (@2 the one asked for, @3 the user kept
            // from some).
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Location, new Query(
                "select id, code, name, print_name, gst_no, address, (select s.name from mst_state s where s.id = mst_location.state_id) as state_name, " +
                " (select c.name from mst_city c where c.id = mst_location.city_id) as city_name, pin, phone, email, is_default, inactive, updated_at " +
                " from mst_location where enterprise_id = @0 and company_id = @1 @2 " +
                NotSkipped("id", "@3", AbDataAccessRight.Location, AbDataAccessRight.Branch) + " order by name"));
            // Besides the id asked for (@2) and the user (@3), @4 takes a further condition from
            // the caller, such as the inactive one. Both it and @2 sit before the skip exclusion.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLocation, new Query(
                "select id as ID, name, code, gst_no, state_id, (select s.name from mst_state s where s.id = mst_location.state_id) as state_name, " +
                " (select s.code from mst_state s where s.id = mst_location.state_id) as state_code, is_default, inactive " +
                " from mst_location where enterprise_id = @0 and company_id = @1 @2 @4 " + NotSkipped("id", "@3", AbDataAccessRight.Location, AbDataAccessRight.Branch) +
                " order by name"));
            // The branches of every company of the enterprise (@1 the user, @2 the inactive
            // condition).
            m_ListGetSubQuery.Add(GetQuerySubType.fltLocationForEnterprise, new Query(
                "select id as ID, name, code, company_id, (select c.company_name from enterprise.ent_company c where c.id = mst_location.company_id) as company_name, " +
                " gst_no, inactive from mst_location where enterprise_id = @0 @2 " +
                " and id not in (select k.master_id from con_user_permission_data_skip k where k.user_id = @1 and k.type in (" + (int)AbDataAccessRight.Location + ", " +
                (int)AbDataAccessRight.Branch + ") and k.master_id is not null) order by company_name, name"));
            // A branch set as the company's default, or as the default master of a menu.
            m_ListGetSubQuery.Add(GetQuerySubType.IsLocationSetAsDefault, new Query(
                "select id from mst_location where enterprise_id = @0 and company_id = @1 and id = @2 and ifnull(is_default, 0) = 1 " +
                " union select master_id from mst_default_master where company_id = @1 and master_id = @2"));
            // The union needs no parentheses for the trailing limit: it applies to the whole
            // union, so one row from either the transaction masters or the stock rows is enough to
            // show the branch is in use.
            m_ListGetSubQuery.Add(GetQuerySubType.IsLocationExistInTransaction, new Query(
                "select t.vtype, t.vno, t.vdate from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and t.branch_id = @2 " +
                " union all select s.vtype, s.vno, s.vdate from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.branch_id = @2 limit 1"));
            // The branches registered under a GST number (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.GetGSTNInfoFromLocation, new Query(
                "select id, name, gst_no, state_id, eway_user_name, eway_password, gstn_user_name, gstn_password from mst_location " +
                " where enterprise_id = @0 and company_id = @1 and gst_no = @2"));
            // The GST numbers of the company: of its profile, or of its branches.
            m_ListGetSubQuery.Add(GetQuerySubType.fltGSTIN_Company, new Query(
                "select c.vat_gst_no as ID, c.vat_gst_no as name, c.state as state_id, c.state_name from ent_company c " +
                " where c.enterprise_id = @0 and c.id = @1 and ifnull(c.vat_gst_no, '') <> ''"));
            // Grouping by the GST number gives one row per GSTIN even when several active branches
            // share it. min() picks a single state id and name for the group, and blank or
            // inactive branches are left out before grouping.
            m_ListGetSubQuery.Add(GetQuerySubType.fltGSTIN_Location, new Query(
                "select L.gst_no as ID, L.gst_no as name, min(L.state_id) as state_id, min(S.name) as state_name from mst_location L left outer join mst_state S on S.id = L.state_id " +
                " where L.enterprise_id = @0 and L.company_id = @1 and ifnull(L.gst_no, '') <> '' and ifnull(L.inactive, 0) = 0 group by L.gst_no order by L.gst_no"));
            #endregion

            #region Warehouses and dispatch-from addresses
            // One warehouse by id with its party, state and city names from scalar sub queries,
            // each null when the warehouse has none.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Warehouse, new Query(
                "select W.*, (select p.name from mst_party p where p.id = W.party_id) as party_name, (select s.name from mst_state s where s.id = W.state_id) as state_name, (select c.name from mst_city c where c.id = W.city_id) as city_name from mst_warehouse W where W.enterprise_id = @0 and W.company_id = @1 and W.id = @2"));
            // The branch name comes from mst_location by branch_id, and the caller's condition
            // (@2) comes before the skip of warehouses the user (@3) is kept from.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Warehouse, new Query(
                "select id, code, name, type, (select p.name from mst_party p where p.id = mst_warehouse.party_id) as party_name, " +
                " (select l.name from mst_location l where l.id = mst_warehouse.branch_id) as branch_name, address, phone, is_default, inactive, updated_at " +
                " from mst_warehouse where enterprise_id = @0 and company_id = @1 @2 " + NotSkipped("id", "@3", AbDataAccessRight.warehouse) + " order by name"));
            // Returns the ids of the warehouse's party and branch rather than their names, along
            // with allow_negative_stock. @2 and @4 are caller conditions and @3 the user for the
            // skip.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWarehouse, new Query(
                "select id as ID, name, code, type, party_id, branch_id, is_default, allow_negative_stock, inactive from mst_warehouse " +
                " where enterprise_id = @0 and company_id = @1 @2 @4 " + NotSkipped("id", "@3", AbDataAccessRight.warehouse) + " order by name"));
            // Warehouses of the kinds given (@2: own, a customer's, a supplier's).
            m_ListGetSubQuery.Add(GetQuerySubType.fltWarehouseTypeWise, new Query(
                "select id as ID, name, code, type, party_id, (select p.name from mst_party p where p.id = mst_warehouse.party_id) as party_name, inactive from mst_warehouse " +
                " where enterprise_id = @0 and company_id = @1 and ifnull(type, 0) in (@2) @3 @4 " + NotSkipped("id", "@5", AbDataAccessRight.warehouse) + " order by name"));
            // Only stock rows are checked, so a warehouse named on no et_stock row counts as
            // unused.
            m_ListGetSubQuery.Add(GetQuerySubType.IsWarehouseExistInTransaction, new Query(
                "select s.vtype, s.vno, s.vdate from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.warehouse_id = @2 limit 1"));

            // Addresses goods go from (@3: the caller's condition on d, @4 the inactive one).
            m_ListGetSubQuery.Add(GetQuerySubType.fltDispatchFrom, new Query(
                "select d.id as ID, d.name, d.code, d.under_party_id, d.contact_person, d.address, d.country, d.state as state_id, S.name as state_name, S.code as state_code, " +
                " d.city as city_id, C.name as city_name, d.pin, d.phone, d.email, d.gst_no, d.inactive " +
                " from mst_dispatch_from d left outer join mst_state S on S.id = d.state left outer join mst_city C on C.id = d.city " +
                " where d.enterprise_id = @0 and d.company_id = @1 and (d.master_type = @2 or d.master_type = 0 or @2 = 0) @3 @4 order by d.name"));
            #endregion

            #region States, cities, currencies, territories, payment terms
            // The state is read by id among the companies in @company_ids, with no enterprise
            // filter. code_no and country_code come back with it.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstState, new Query(
                "select id, name, code, code_no, country_code, inactive from mst_state where company_id in (@company_ids) and id = @2"));
            // @2 and @3 are caller conditions, for example an id and the inactive filter, and rows
            // are sorted by name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltState, new Query(
                "select id as ID, name, code, code_no, country_code, inactive from mst_state where company_id in (@company_ids) @2 @3 order by name"));
            // The state merged away must not be one the company was made with.
            m_ListGetSubQuery.Add(GetQuerySubType.IsStateDefault, new Query(
                "select id, code_no, country_code from mst_state where id = @0"));

            // state_id is returned as parent_id, the column the city's parent is read from.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayCity, new Query(
                "select id, name, code, code_no, state_id as parent_id, inactive from mst_city where company_id in (@company_ids) and id = @2"));
            // The state name comes from a scalar sub query, so a city whose state is missing still
            // lists, with a null name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCity, new Query(
                "select id as ID, name, code, state_id, (select s.name from mst_state s where s.id = mst_city.state_id) as state_name, inactive from mst_city " +
                " where company_id in (@company_ids) @2 @3 order by name"));

            // currency_symbol is returned as symbol, along with the number of decimal digits.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstCurrency, new Query(
                "select id, name, code, currency_symbol as symbol, decimal_digit from mst_currency where company_id in (@company_ids) and id = @2"));
            // The currencies the company deals in (@2: one by its code).
            m_ListGetSubQuery.Add(GetQuerySubType.fltApplicableCurrency, new Query(
                "select code as ID, code, name, currency_symbol as symbol, decimal_digit, id as currency_id from mst_currency where company_id = @1 @2 order by code"));

            // A territory by id within the enterprise and the companies in @company_ids.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayTerritory, new Query(
                "select id, name, code, code_no, inactive from mst_territory where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // @2 and @3 are caller conditions, and rows are sorted by name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTerritory, new Query(
                "select id as ID, name, code, inactive from mst_territory where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // Terms are sorted by credit days first, so for example 0-day terms list before 30-day
            // ones, with names breaking ties.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPaymentTerms, new Query(
                "select id as ID, name, code, credit_days, advance_required, advance_per, is_default, inactive from mst_payment_terms " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by credit_days, name"));
            // Payment stages and progress milestone plans (@2 the id asked for, @3 inactive ones
            // left out); the edit lists take @2 alone.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPaymentStage, new Query(
                "select id as ID, name, code, description, sequence, inactive from mst_payment_stage where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by sequence, name"));
            // Unlike the lookup list, the edit list has no inactive condition, so inactive stages
            // show.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PaymentStage, new Query(
                "select id, code, name, description, sequence, inactive, updated_at from mst_payment_stage where enterprise_id = @0 and company_id in (@company_ids) @2 order by sequence, name"));
            // Milestone plans by name, @2 and @3 as in the stage lookup.
            m_ListGetSubQuery.Add(GetQuerySubType.fltProgressMilestonePayment, new Query(
                "select id as ID, name, code, inactive from mst_progress_milestone where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            // Stage count and percentage come from correlated sub queries on the detail rows. A
            // plan with no stages shows 0 stages and a null percentage, because sum over no rows
            // is null. Stages of 40 and 60 show 2 and 100.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ProgressMilestonePayment, new Query(
                "select m.id, m.code, m.name, (select count(*) from mst_progress_milestone_detail d where d.vid = m.id) as stage_count, " +
                " (select sum(d.percentage) from mst_progress_milestone_detail d where d.vid = m.id) as percentage, m.inactive, m.updated_at " +
                " from mst_progress_milestone m where m.enterprise_id = @0 and m.company_id in (@company_ids) @2 order by m.name"));
            #endregion

            #region Sales executives, transporters, ports, production floors
            // The reporting-to name comes from the same table by reporting_to_id, and is null for
            // an executive who reports to no one.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstSalesExecutive, new Query(
                "select S.*, (select r.name from mst_sales_executive r where r.id = S.reporting_to_id) as reporting_to_name " +
                " from mst_sales_executive S where S.enterprise_id = @0 and S.company_id in (@company_ids) and S.id = @2"));
            // The left outer self join keeps executives who have no reporting_to_id. Their
            // reporting_to_name is null.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_SalesExecutive, new Query(
                "select A.id, A.code, A.name, A.phone, A.email, R.name as reporting_to_name, A.commission_rate, A.rate_on, A.amount_type, A.inactive, A.updated_at " +
                " from mst_sales_executive A left outer join mst_sales_executive R on R.id = A.reporting_to_id " +
                " where A.enterprise_id = @0 and A.company_id in (@company_ids) @2 order by A.name"));
            // reporting_to_id is returned as an id, and @2 and @3 are caller conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.fltSalesExecutive, new Query(
                "select s.id as ID, s.name, s.code, s.phone, s.email, s.reporting_to_id, s.inactive from mst_sales_executive s " +
                " where s.enterprise_id = @0 and s.company_id in (@company_ids) @2 @3 order by s.name"));

            // A transporter by id with its GST number, website and predefined flag.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstTransporter, new Query(
                "select id, name, code, code_no, gst_no, website_url, predefined, inactive from mst_transporter where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // The edit list takes only @2, so inactive transporters are listed too.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Transporter, new Query(
                "select T.id, T.code, T.name, T.gst_no, T.website_url, T.predefined, T.inactive, T.updated_at from mst_transporter T " +
                " where T.enterprise_id = @0 and T.company_id in (@company_ids) @2 order by T.name"));
            // @2 and @3 are caller conditions, and the GST number comes with each row.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTransporter, new Query(
                "select id as ID, name, code, gst_no, inactive from mst_transporter where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // Every port column plus the state name from a scalar sub query.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PortMaster, new Query(
                "select *, (select s.name from mst_state s where s.id = mst_port.state_id) as state_name from mst_port where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // The edit list shows the state by name, and takes only the caller's condition @2.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PortMaster, new Query(
                "select id, code, name, address, country, (select s.name from mst_state s where s.id = mst_port.state_id) as state_name, pin, inactive, updated_at " +
                " from mst_port where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // The caller builds combined_address of each row from its parts.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPort, new Query(
                "select p.id as ID, p.name, p.code, p.address, p.country, S.name as state_name, C.name as city_name, p.pin, cast('' as char(1000)) as combined_address, p.inactive " +
                " from mst_port p left outer join mst_state S on S.id = p.state_id left outer join mst_city C on C.id = p.city_id " +
                " where p.enterprise_id = @0 and p.company_id in (@company_ids) @2 @3 order by p.name"));

            // A production floor by id within the enterprise and @company_ids.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayProductionFloor, new Query(
                "select id, name, code, code_no, inactive from mst_production_floor where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // @2 and @3 are caller conditions, and rows are sorted by name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltProductionFloor, new Query(
                "select id as ID, name, code, inactive from mst_production_floor where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            #endregion

            #region Tax codes and GST classifications
            // Codes are sorted by rate, then name, with their central, state and cess rates and
            // the GST flag.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_TaxCode, new Query(
                "select t.id, t.code, t.name, t.tax_type, t.rate, t.central_gst_rate, t.state_gst_rate, t.cess_rate, t.gst_applicable, t.inactive, t.updated_at from mst_tax_code t " +
                " where t.enterprise_id = @0 and t.company_id in (@company_ids) @2 order by t.rate, t.name"));
            // The companies come from @3, not @company_ids, so the caller picks which companies'
            // codes are offered. @2 and @4 are conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTaxCode, new Query(
                "select T.id as ID, T.name, T.code, T.tax_type, T.rate, T.central_gst_rate, T.state_gst_rate, T.cess_rate, T.inactive from mst_tax_code T " +
                " where T.enterprise_id = @0 and T.company_id in (@3) @2 @4 order by T.rate, T.name"));
            // A tax code the company takes by default, or one a document line has.
            m_ListGetSubQuery.Add(GetQuerySubType.IsTaxcode_Default, new Query(
                "select master_id from mst_default_master where company_id = @1 and master_id = @2 " +
                " union select c.id from mst_gst_tax x inner join mst_gst_classification c on c.id = x.master_id where c.company_id = @1 " +
                " and (x.tax_code_id = @2 or x.tax_code_purchase_id = @2 or x.tax_code_below_threshold_id = @2) limit 1"));
            // Only invoice detail lines are checked, and one line (its vtype and id) is enough to
            // count the code as used.
            m_ListGetSubQuery.Add(GetQuerySubType.IsTaxcodeExistInTransaction, new Query(
                "select d.vtype, d.id from tr_invoice_detail d where d.enterprise_id = @0 and d.company_id = @1 and d.tax_id = @2 limit 1"));

            // The classification with one row per tax line (dated), its tax codes by name.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayGSTClassification, new Query(
                "select C.id, C.name, C.code, C.code_no, C.code_prefix, C.type, C.id_name, C.inactive, X.tax_id, T1.name as tax_name, X.purchase_tax_id, T2.name as purchase_tax_name, " +
                " X.cess_rate, X.cess_calculation, X.threshold_price, X.tax_code_id_below_threshold, T3.name as tax_code_name_below_threshold, X.state_cess_rate, " +
                " X.state_cess_calculation, X.state_cess_on, X.effective_from " +
                " from mst_gst_classification C left outer join mst_gst_tax X on X.master_id = C.id left outer join mst_tax_code T1 on T1.id = X.tax_id " +
                " left outer join mst_tax_code T2 on T2.id = X.purchase_tax_id left outer join mst_tax_code T3 on T3.id = X.tax_code_id_below_threshold " +
                " where C.enterprise_id = @0 and C.company_id in (@company_ids) and C.id = @2 order by X.effective_from"));
            // Like the tax code lookup, the companies come from @3, with @2 and @4 as conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.fltGSTClassification, new Query(
                "select id as ID, name, code, type, id_name, inactive from mst_gst_classification where enterprise_id = @0 and company_id in (@3) @2 @4 order by name"));
            // Every classification with the tax in force today.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAllHSNInfo, new Query(
                "select C.id, C.name, C.id_name, C.type, X.tax_id, T.name as tax_name, T.rate as tax_rate, X.purchase_tax_id, X.cess_rate, X.threshold_price, X.effective_from " +
                " from mst_gst_classification C left outer join mst_gst_tax X on X.id = (select x2.id from mst_gst_tax x2 where x2.master_id = C.id and " +
                " (x2.effective_from is null or x2.effective_from <= now()) order by x2.effective_from desc limit 1) left outer join mst_tax_code T on T.id = X.tax_id " +
                " where C.enterprise_id = @0 and C.company_id in (@company_ids) and ifnull(C.inactive, 0) = 0 order by C.name"));
            #endregion

            #region Common and small masters
            // A common master by its id alone: the HR ones SaveUpdate_CommonMaster keeps in their own tables are read there.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayCommonMaster, new Query(string.Join(" union all ", System.Array.ConvertAll(
                new[] { "mst_common", "mst_skill_set", "mst_employee_department", "mst_employee_designation", "mst_employee_category" },
                t => "select id, name, code, code_no, master_type, inactive from " + t + " where enterprise_id = @0 and company_id in (@company_ids) and id = @2"))));
            // @3 picks the kind of common master by master_type, while @2 and @4 are the caller's
            // further conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCommonMaster, new Query(
                "select id as ID, name, code, inactive from mst_common where enterprise_id = @0 and company_id in (@company_ids) and master_type = @3 @2 @4 order by name"));
            // Categories of documents of a kind (@2), @3 the caller's condition, @4 the inactive one.
            m_ListGetSubQuery.Add(GetQuerySubType.fltDocumentCategory, new Query(
                "select id as ID, name, code, prefix, is_default, tax_inclusive, default_print_format_id, default_location_id, default_warehouse_id, specific_to_document, inactive " +
                " from mst_document_category where enterprise_id = @0 and company_id in (@company_ids) and (master_type = @2 or @2 = 0) @3 @4 order by sequence, name"));

            // The name is returned twice, also as description, and parent_id is returned as
            // ledger_id.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayExpenseHead, new Query(
                "select id, name, name as description, code, code_no, parent_id as ledger_id, inactive from mst_expense_head where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // The left outer join keeps heads without a ledger, with a null ledger name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltExpenseHeadMaster, new Query(
                "select E.id as ID, E.name, E.code, E.parent_id as ledger_id, L.name as ledger_name, E.inactive from mst_expense_head E left outer join mst_ledger L on L.id = E.parent_id " +
                " where E.enterprise_id = @0 and E.company_id in (@company_ids) @2 @3 order by E.name"));

            // A bank by id within the enterprise and @company_ids.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayBankRef, new Query(
                "select id, name, code, code_no, inactive from mst_bank where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // @2 and @3 are caller conditions, and rows are sorted by name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltBankRef, new Query(
                "select id as ID, name, code, inactive from mst_bank where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            #endregion

            #region Names and ids of any master
            // The name, code and id of a master (@2: its id, @3: its table).
            m_ListGetSubQuery.Add(GetQuerySubType.GetMasterName, new Query(
                "select id, name, code from @3 where company_id in (@company_ids) and id = '@2'"));
            // The name (@4: the column that holds it) of a master in its table (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.GetNameForID, new Query(
                "select @4 as name from @2 where enterprise_id = @0 and company_id = @1 and id = @3"));
            // The id of a master of a table (@2) by the caller's condition (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.GetIDFromName, new Query(
                "select id from @2 where enterprise_id = @0 and company_id in (@company_ids) @3 limit 1"));
            // One row per default master of the company, its master_type beside its id.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDefaultMasterAll, new Query(
                "select master_type, master_id as id from mst_default_master where enterprise_id = @0 and company_id = @1"));
            // The numbers (codes) the masters of a menu (@2) were last logged under (@3: their ids).
            m_ListGetSubQuery.Add(GetQuerySubType.GetMasterNumberFromIDs, new Query(
                "select vid, vno from log_edit where enterprise_id = @0 and company_id = @1 and vtype = @2 and vid in (@3) order by vid, action_date desc"));
            #endregion

            #region Item statuses and properties
            // Items with their group and brand (@2: the caller's condition on i, g and b) and what
            // the status screen changes.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemStatus, new Query(
                "select i.id, i.name, i.code, g.name as group_name, b.name as brand_name, ifnull(i.out_of_stock, 0) as status, i.sales_rate as rate, i.mrp, i.sales_misc_1 as misc1, " +
                " i.minimum_level as min_level, i.gst_classification_id as hsn_id, H.name as hsn_name, i.markup_percentage, i.specification_template_id, i.free_template_id, " +
                " i.suggested_template_id from mst_item i left outer join mst_item_group g on g.id = i.group_id left outer join mst_brand b on b.id = i.brand_id " +
                " left outer join mst_gst_classification H on H.id = i.gst_classification_id where i.enterprise_id = @0 and i.company_id in (@company_ids) @2 order by i.name"));
            // A group with a null out_of_stock shows status 0, and its HSN name is null when it
            // has no classification.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemGroupStatus, new Query(
                "select g.id, g.name, g.code, g.parent_id, ifnull(g.out_of_stock, 0) as status, g.gst_classification_id as hsn_id, H.name as hsn_name from mst_item_group g " +
                " left outer join mst_gst_classification H on H.id = g.gst_classification_id where g.enterprise_id = @0 and g.company_id in (@company_ids) @2 order by g.name"));
            // As for groups, a brand with a null out_of_stock shows status 0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemBrandStatus, new Query(
                "select b.id, b.name, b.code, ifnull(b.out_of_stock, 0) as status from mst_brand b where b.enterprise_id = @0 and b.company_id in (@company_ids) @2 order by b.name"));

            // POS: an item by its code or barcode, item groups by a text in their name or code.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemInfoByCode, new Query(
                "select i.id, i.name, i.code, i.barcode, i.group_id, G.name as group_name, i.stock_unit_id, U.name as unit_name, i.sales_rate, i.mrp, i.gst_classification_id " +
                " from mst_item i left outer join mst_item_group G on G.id = i.group_id left outer join mst_item_unit U on U.id = i.stock_unit_id " +
                " where i.enterprise_id = @0 and i.company_id in (@company_ids) and (i.code = @2 or i.barcode = @2) and ifnull(i.inactive, 0) = 0 limit 1"));
            // The master_type is fixed in the text to the item group value. @2 sits inside the
            // quotes, so the text is matched anywhere in the name but must equal the code exactly.
            // Inactive groups are left out.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemGroupInfo, new Query(
                "select G.id, G.name, G.code, G.parent_id from mst_item_group G where G.enterprise_id = @0 and G.company_id in (@company_ids) and G.master_type = " + (int)AbMenuMaster.ItemGroup +
                " and (G.name like '%@2%' or G.code = '@2') and ifnull(G.inactive, 0) = 0 order by G.name"));

            // Barcodes of opening stock: the items' own (@2: their ids) and the highest number
            // used.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemBarcode, new Query(
                "select id as item_id, barcode from mst_item where enterprise_id = @0 and company_id in (@company_ids) and id in (@2)"));
            // Only barcodes of 1 to 18 digits are counted, which always fit an unsigned cast. From
            // "1005", "0999" and "A12" the highest is 1005, and "A12" is skipped. greatest takes
            // the larger of the item and barcode tables, and 0 stands for a table with none, so
            // the result is 0 when neither has any.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMaxBarcode, new Query(
                "select greatest(ifnull((select max(cast(barcode as unsigned)) from mst_item where company_id = @1 and barcode regexp '^[0-9]{1,18}$'), 0), " +
                " ifnull((select max(cast(barcode as unsigned)) from et_barcode where company_id = @1 and barcode regexp '^[0-9]{1,18}$'), 0)) as max_barcode"));
            #endregion

            #region POS masters
            // A tender type with the name of its posting ledger from a scalar sub query.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstTenderType, new Query(
                "select T.*, (select l.name from mst_ledger l where l.id = T.posting_gl_id) as posting_gl_name from mst_tender_type T " +
                " where T.enterprise_id = @0 and T.company_id in (@company_ids) and T.id = @2"));
            // The posting ledger shows by name, beside the pine_lab_verification flag.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_TenderType, new Query(
                "select id, code, name, type, (select l.name from mst_ledger l where l.id = mst_tender_type.posting_gl_id) as posting_gl_name, pine_lab_verification, inactive, updated_at " +
                " from mst_tender_type where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // posting_gl_id comes back as an id, and @2 and @3 are caller conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTenderType, new Query(
                "select id as ID, name, code, type, posting_gl_id, inactive from mst_tender_type where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // marital_status is returned as status and password as c_password, beside every
            // customer column, and the loyalty card type's name comes from mst_loyalty_card.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstPOSCustomerMaster, new Query(
                "select c.*, c.marital_status as status, c.password as c_password, (select l.name from mst_loyalty_card l where l.id = c.loyalty_card_type_id) as loyalty_card_type_name " +
                " from mst_pos_customer c where c.enterprise_id = @0 and c.company_id in (@company_ids) and c.id = @2"));
            // The edit list takes only @2, and shows contact, card, GST and date columns.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSCustomer, new Query(
                "select id, code, name, phone, email, card_no, gst_no, address, city_name, dob, anniversary, updated_at from mst_pos_customer " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // This list has one caller condition, @2, and no inactive filter.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSCustomer, new Query(
                "select c.id as ID, c.name, c.code, c.phone, c.email, c.card_no, c.gst_no, c.loyalty_card_type_id from mst_pos_customer c " +
                " where c.enterprise_id = @0 and c.company_id in (@company_ids) @2 order by c.name"));
            // Any transaction master naming the customer as its POS party counts as use, and one
            // row is enough.
            m_ListGetSubQuery.Add(GetQuerySubType.IsPOSCustomerExistInTransaction, new Query(
                "select t.vtype, t.vno, t.vdate from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and t.pos_party_id = @2 limit 1"));
            // Another customer with the phone (@2) or e-mail (@3) given; the one saved (@4) first.
            m_ListGetSubQuery.Add(GetQuerySubType.IsPhoneEmailExistInPOSCustomer, new Query(
                "select id, name from mst_pos_customer where enterprise_id = @0 and company_id = @1 " +
                " and ((ifnull(@2, '') <> '' and phone = @2) or (ifnull(@3, '') <> '' and email = @3)) order by (id = @4) desc limit 1"));

            // Counters (c) with their branch and warehouse; @3 the user kept from some.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSCounter, new Query(
                "select c.id as ID, c.counter_no as name, c.counter_no as code, c.location_id, L.name as location_name, c.warehouse_id, W.name as warehouse_name, c.tender_id, c.party_id " +
                " from mst_pos_counter c left outer join mst_location L on L.id = c.location_id left outer join mst_warehouse W on W.id = c.warehouse_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 @2 " + NotSkipped("c.id", "@3", AbDataAccessRight.pos_counter) +
                NotSkipped("c.location_id", "@3", AbDataAccessRight.Location, AbDataAccessRight.Branch) + " order by c.counter_no"));
            // Unlike fltPOSCounter, no user's skips apply here, so every counter matching @2 is
            // listed.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSCounterAll, new Query(
                "select c.id as ID, c.counter_no as name, c.counter_no as code, c.location_id, L.name as location_name, c.warehouse_id " +
                " from mst_pos_counter c left outer join mst_location L on L.id = c.location_id where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.counter_no"));
            // Only the user's skip of counters applies here, not the skip of their branches that
            // fltPOSCounter also adds.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSCounter, new Query(
                "select c.id, c.counter_no, L.name as location_name, W.name as warehouse_name, P.name as party_name, T.name as tender_name, c.day_start_close_required, c.updated_at " +
                " from mst_pos_counter c left outer join mst_location L on L.id = c.location_id left outer join mst_warehouse W on W.id = c.warehouse_id " +
                " left outer join mst_party P on P.id = c.party_id left outer join mst_tender_type T on T.id = c.tender_id " +
                " where c.enterprise_id = @0 and c.company_id = @1 @2 " + NotSkipped("c.id", "@3", AbDataAccessRight.pos_counter) + " order by c.counter_no"));

            // Every column of one loyalty card by id.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstLoyaltyCard, new Query(
                "select * from mst_loyalty_card where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Shows the earning and redeeming figures of each card, and takes only @2.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_LoyaltyCard, new Query(
                "select id, name, per_amount, no_of_point, redeem_amount_per_point, minimum_redeem_points, calculate_on, updated_at from mst_loyalty_card " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // The short list of cards with per_amount and no_of_point, @2 the condition.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLoyaltyCard, new Query(
                "select id as ID, name, per_amount, no_of_point from mst_loyalty_card where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            #endregion
        }

        static void PopulateSetGeneralMasters()
        {
            #region Saves of small masters (the head, then the master's own columns)
            // Territories have only the head columns, @0 to @8.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTerritory, new Query(SaveMasterText("mst_territory")));
            // Adds the GST number, website and predefined flag after the head, as @9 to @11.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTransporter, new Query(SaveMasterText("mst_transporter", "gst_no, website_url, predefined")));
            // Adds contact, reporting and commission columns after the head, so phone is @9 and
            // amount_type @14.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSalesExecutive, new Query(SaveMasterText("mst_sales_executive",
                "phone, email, reporting_to_id, commission_rate, rate_on, amount_type")));
            // Adds the address columns through latitude after the head, @9 to @17.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePort, new Query(SaveMasterText("mst_port",
                "address, country, state_id, city_id, pin, phone, email, longitude, latitude")));
            // Production floors have only the head columns.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveProductionFloor, new Query(SaveMasterText("mst_production_floor")));
            // A value of a common master: the kind is its master_type.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCommonMaster, new Query(SaveMasterText("mst_common")));
            // Banks, like the next two employee masters, save the head alone.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveBankMaster, new Query(SaveMasterText("mst_bank")));
            // The employee category head alone.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeCategory, new Query(SaveMasterText("mst_employee_category")));
            // The employee department head alone.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeDepartment, new Query(SaveMasterText("mst_employee_department")));
            // A city under its state (@6).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCityMaster, new Query(UpsertText("mst_city", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, state_id, code, code_no, inactive", "enterprise_id", "company_id")));
            // An expense head under its ledger (@5).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveExpenseHeadMaster, new Query(UpsertText("mst_expense_head", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, parent_id, master_type, code, code_no, inactive", "enterprise_id", "company_id")));
            // Twelve columns in their own order, so type is @7, posting_gl_id @8 and
            // pine_lab_verification @11.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTenderTypeMaster, new Query(UpsertText("mst_tender_type", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, type, posting_gl_id, master_type, inactive, pine_lab_verification", "enterprise_id", "company_id")));
            // The card's earning, redeeming and discount columns follow the name, so per_amount is
            // @5 and calculate_on @13.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLoyaltyCardMaster, new Query(UpsertText("mst_loyalty_card", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, per_amount, no_of_point, redeem_amount_per_point, minimum_redeem_points, birthday_discount, " +
                "anniversary_discount, calculate_on", "enterprise_id", "company_id")));
            #endregion

            #region Statuses
            // An item's stock status and the rates, levels, HSN and templates the status screen
            // edits (@0 the item).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateItemStatus, new Query(
                "update mst_item set out_of_stock = @1, sales_rate = @2, mrp = @3, sales_misc_1 = @4, minimum_level = @5, gst_classification_id = ifnull(@6, gst_classification_id), " +
                " markup_percentage = @7, specification_template_id = @8, free_template_id = @9, suggested_template_id = @10, sync_state = 0 where id = @0"));
            // Groups (@0: the group and its sub groups) and their items out of stock or back, and
            // their HSN when one is given (@2).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateItemGroupStatus, new Query(
                "update mst_item_group set out_of_stock = @1, gst_classification_id = ifnull(@2, gst_classification_id), sync_state = 0 where id in (@0); " +
                "update mst_item set out_of_stock = @1, gst_classification_id = ifnull(@2, gst_classification_id), sync_state = 0 where group_id in (@0)"));
            // The brand and every item of the brand get the same status, @1, and both are marked
            // unsynced.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateItemBrandStatus, new Query(
                "update mst_brand set out_of_stock = @1, sync_state = 0 where id = @0; update mst_item set out_of_stock = @1, sync_state = 0 where brand_id = @0"));
            // Parties of the other kind (@1) that documents of a kind (@0) were made for are common
            // parties (both customer and vendor).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateCommonTagForParty, new Query(
                "update mst_party set is_common = 1, sync_state = 0 where master_type = @1 and ifnull(is_common, 0) = 0 " +
                " and id in (select t.party_id from et_transaction_master t where t.vtype = @0 and t.party_id is not null)"));
            #endregion

            #region Deletes
            // Each takes enterprise, company, id and the menu (@3).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCity, new Query(
                "delete from mst_city where company_id = @1 and id = @2"));
            // A sales executive by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_SalesExecutive, new Query(
                "delete from mst_sales_executive where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A tender type by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTenderType, new Query(
                "delete from mst_tender_type where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A POS counter by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePOSCounter, new Query(
                "delete from mst_pos_counter where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A predefined payment term stays: the extra condition matches it to nothing, and a
            // null flag counts as not predefined.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePaymentTerms, new Query(
                "delete from mst_payment_terms where enterprise_id = @0 and company_id = @1 and id = @2 and ifnull(predefined, 0) = 0"));
            // A payment stage by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePaymentStage, new Query(
                "delete from mst_payment_stage where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A tax code by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTaxCode, new Query(
                "delete from mst_tax_code where enterprise_id = @0 and company_id = @1 and id = @2"));
            // The plan's stage rows go first, then the plan itself.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteProgressMilestonePayment, new Query(
                "delete from mst_progress_milestone_detail where enterprise_id = @0 and company_id = @1 and vid = @2; " +
                "delete from mst_progress_milestone where enterprise_id = @0 and company_id = @1 and id = @2"));
            // The budgets of a year and location, or of a project and site (@2 the caller's condition).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteBudgetAllocation, new Query(
                "delete from con_budget_allocation where enterprise_id = @0 and company_id = @1 @2"));
            // An expense head by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteExpenseHeadMaster, new Query(
                "delete from mst_expense_head where enterprise_id = @0 and company_id = @1 and id = @2"));
            // An employee department by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EmployeeDepartment, new Query(
                "delete from mst_employee_department where enterprise_id = @0 and company_id = @1 and id = @2"));
            // An employee designation by enterprise, company and id.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EmployeeDesignation, new Query(
                "delete from mst_employee_designation where enterprise_id = @0 and company_id = @1 and id = @2"));
            // A single-line master of any table: ids are unique across them, so the row goes from
            // whichever table holds it.
            string single = "";
            // Lists the tables a single-line master can live in. One delete is built for each of
            // them.
            foreach (string table in new[] { "mst_common", "mst_party_category", "mst_price_category", "mst_document_category", "mst_territory", "mst_transporter",
                "mst_production_floor", "mst_port", "mst_bank", "mst_state", "mst_item_category", "mst_item_attributes", "mst_item_master_attributes",
                "mst_sub_item_master_attributes", "mst_fixed_asset_attributes", "mst_ledger_attributes", "mst_employee_category", "mst_skill_set",
                "mst_employee_shift", "mst_employee_leave", "mst_gst_classification", "mst_mapping_code_master", "mst_currency", "mst_location",
                "mst_warehouse", "mst_dispatch_from", "mst_loyalty_card", "mst_sub_item", "mst_item_group", "mst_agent_broker", "mst_work_project",
                "mst_item_specification_group", "mst_item_specification_type", "mst_item_specification_value", "mst_work_project_stage", "mst_work_activity",
                "mst_work_site", "mst_project_revenue_category", "mst_metal_rate", "mst_jobcard_service_item", "mst_timesheet_attributes", "mst_investment", "mst_pick_pack",
                "mst_pos_customer" })
            {
                // Each delete ends with "; " so the next statement can follow.
                single += "delete from " + table + " where enterprise_id = @0 and company_id = @1 and id = @2; ";
            }
            // After the table deletes, the rows hanging off the id by master_id go, namely GST
            // taxes, language descriptions, rates, slabs, options, charges, templates and
            // conversion rates. Pick and pack details go by vid instead.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteSingleLineMaster, new Query(
                single + "delete from mst_gst_tax where company_id = @1 and master_id = @2; delete from mst_language_description where company_id = @1 and master_id = @2; " +
                // Rate and charges lists and templates go by their list id.
                "delete from mst_rate where company_id = @1 and master_id = @2; delete from mst_rate_slab where company_id = @1 and master_id = @2; " +
                "delete from mst_rate_option where company_id = @1 and master_id = @2; delete from mst_partywise_charges where company_id = @1 and master_id = @2; " +
                "delete from mst_item_specification_template where company_id = @1 and master_id = @2; delete from mst_free_item_template where company_id = @1 and master_id = @2; " +
                "delete from mst_suggested_item_template where company_id = @1 and master_id = @2; delete from mst_similar_item_template where company_id = @1 and master_id = @2; " +
                "delete from mst_itemset_template where company_id = @1 and master_id = @2; delete from mst_currency_conv_rate where company_id = @1 and master_id = @2; delete from mst_pick_pack_detail where company_id = @1 and vid = @2"));
            #endregion

            #region Merges (@2 merged into @3)
            // One log row per merge, noting the user and the ids and numbers of the master merged
            // away and of the one kept.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMasterLog, new Query(InsertText("log_merge_master",
                "id, updated_at, enterprise_id, company_id, master_type, user_id, from_master_id, from_master_no, to_master_id, to_master_no")));
            // The classification's own GST tax rows are deleted after the merge. MergeText's text
            // ends with no separator, so "; " starts the extra delete.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_GSTClassification, new Query(MergeText("mst_gst_classification",
                "mst_item.gst_classification_id", "mst_item_group.gst_classification_id") + "; delete from mst_gst_tax where company_id = @1 and master_id = @2"));
            // Items take the kept category.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_ItemCategory, new Query(MergeText("mst_item_category", "mst_item.item_category_id")));
            // Parties take the kept category.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_PartyCategory, new Query(MergeText("mst_party_category", "mst_party.party_category_id")));
            // Parties and rates take the kept price category.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_PriceCategory, new Query(MergeText("mst_price_category", "mst_party.price_category_id", "mst_rate.price_category_id")));
            // Parties, invoices and orders take the kept term.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_PaymentTerms, new Query(MergeText("mst_payment_terms",
                "mst_party.payment_term_id", "tr_invoice.payment_term_id", "tr_order.payment_term_id")));
            // Ledgers and child groups take the kept group, so sub groups move under it.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_COAGroups, new Query(MergeText("mst_ledger_group",
                "mst_ledger.under_ledger_group_id", "mst_ledger_group.parent_id")));
            // No reference is given, so this only deletes the currency and its language
            // descriptions. The same holds for the other merges below that list no references.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Currency, new Query(MergeText("mst_currency")));
            // Parties (billing and shipping), cities, branches, warehouses, ports and POS
            // customers take the kept state.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_State, new Query(MergeText("mst_state",
                "mst_party.billing_state_id", "mst_party.shipping_state_id", "mst_city.state_id", "mst_location.state_id", "mst_warehouse.state_id",
                "mst_port.state_id", "mst_pos_customer.state_id")));
            // The same places that hold a city id take the kept city, except for cities
            // themselves.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_City, new Query(MergeText("mst_city",
                "mst_party.billing_city_id", "mst_party.shipping_city_id", "mst_location.city_id", "mst_warehouse.city_id", "mst_port.city_id", "mst_pos_customer.city_id")));
            // Deletes the skill set only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_SkillSet, new Query(MergeText("mst_skill_set")));
            // Deletes the designation only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_EmployeeDesignation, new Query(MergeText("mst_employee_designation")));
            // Deletes the department only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_EmployeeDepartment, new Query(MergeText("mst_employee_department")));
            // Deletes the category only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_EmployeeCategory, new Query(MergeText("mst_employee_category")));
            // All five attribute columns of the transaction masters are repointed, since the
            // merged attribute may sit in any of them.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_LedgerAttributes, new Query(MergeText("mst_ledger_attributes",
                "et_transaction_master.attribute1_id", "et_transaction_master.attribute2_id", "et_transaction_master.attribute3_id",
                "et_transaction_master.attribute4_id", "et_transaction_master.attribute5_id")));
            // Invoices, orders and deliveries take the kept category.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_DocumentCategory, new Query(MergeText("mst_document_category",
                "tr_invoice.category_id", "tr_order.category_id", "tr_delivery.category_id")));
            // Each of the item's stock, pack and gpack units, the group's units and the stock rows
            // are repointed.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_UnitOfMeasurement, new Query(MergeText("mst_item_unit",
                "mst_item.stock_unit_id", "mst_item.pack_unit_id", "mst_item.gpack_unit_id", "mst_item_group.stock_unit_id", "mst_item_group.pack_unit_id", "et_stock.unit_id")));
            // Items, sub brands, rates and party charges take the kept brand.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Brand, new Query(MergeText("mst_brand", "mst_item.brand_id", "mst_brand.parent_id", "mst_rate.brand_id", "mst_partywise_charges.brand_id")));
            // Parties and POS customers take the kept territory.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Territory, new Query(MergeText("mst_territory", "mst_party.territory_id", "mst_pos_customer.territory_id")));
            // Only parties take the kept transporter.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Transporter, new Query(MergeText("mst_transporter", "mst_party.transporter_id")));
            // Parties, items, brands, reporting lines and transaction masters take the kept
            // executive.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_SalesExecutive, new Query(MergeText("mst_sales_executive",
                "mst_party.sales_executive_id", "mst_item.salesman_id", "mst_brand.salesman_id", "mst_sales_executive.reporting_to_id", "et_transaction_master.salesman_id")));
            // Parties and transaction masters take the kept agent.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Agent_Broker, new Query(MergeText("mst_agent_broker", "mst_party.agent_id", "et_transaction_master.agent_id")));
            // Warehouses, counters, transaction masters and stock rows take the kept branch.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Locations, new Query(MergeText("mst_location",
                "mst_warehouse.branch_id", "mst_pos_counter.location_id", "et_transaction_master.branch_id", "et_stock.branch_id")));
            // Deletes the bank only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_BankRef, new Query(MergeText("mst_bank")));
            // Deletes the leave master only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_LeaveMaster, new Query(MergeText("mst_employee_leave")));
            // Items, groups and the three tax code columns of GST taxes take the kept code.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_TaxCodeMaster, new Query(MergeText("mst_tax_code",
                "mst_item.vat_tax_id", "mst_item_group.vat_tax_id", "mst_gst_tax.tax_code_id", "mst_gst_tax.tax_code_purchase_id", "mst_gst_tax.tax_code_below_threshold_id")));
            // Deletes the counter only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_POSCounterMaster, new Query(MergeText("mst_pos_counter")));
            // Deletes the floor only.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_ProductionFloor, new Query(MergeText("mst_production_floor")));
            // Items and child groups take the kept group.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_ItemGroup, new Query(MergeText("mst_item_group", "mst_item.group_id", "mst_item_group.parent_id")));
            // Transaction masters take the kept POS customer.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_POSCustomerMaster, new Query(MergeText("mst_pos_customer", "et_transaction_master.pos_party_id")));
            // Counters take the kept tender type.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_TenderTypeMaster, new Query(MergeText("mst_tender_type", "mst_pos_counter.tender_id")));
            // Stock rows take the kept sub item.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_SubItem, new Query(MergeText("mst_sub_item", "et_stock.sub_item_id")));
            #endregion
        }
    }
}
