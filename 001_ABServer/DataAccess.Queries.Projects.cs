/*
 * Registers the read and write SQL for rate masters, fixed asset items and project masters in
 * m_ListGetSubQuery and m_ListSetSubQuery. Most masters have three reads: a Display statement for
 * one id at @2, an EditList statement whose @2 is a condition pasted straight after the company
 * test, and an flt picker with pasted conditions at @2 and @3. Pasted conditions are raw SQL, so
 * each must be empty or begin with "and". A currency rate list is many rows sharing a master_id,
 * replaced by deleting the list and inserting its rows again.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Rates kept as masters (currency conversion rates by date, gold and silver rates), fixed
    /// asset items, and the masters of projects: projects, their stages, activities, sites and
    /// revenue categories.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// Names of linked records come from scalar subqueries, which give null when the link is
        /// null or not found, so the row still appears. Enum values such as AbItemType.Asset and
        /// the two fixed asset menu masters are cast to int and written into the text here.
        /// </summary>
        static void PopulateGetProjects()
        {
            #region Currency conversion and metal rates
            // The company's currencies but its own (@3) with their rates in a rate list (@2); the
            // list's description and date on its rows.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstCurrencyConversionRate, new Query(
                "select c.code as currency_code, c.name as currency_name, c.currency_symbol, ifnull(r.rate, 0) as rate, r.description, r.effective_from " +
                " from mst_currency c left outer join mst_currency_conv_rate r on r.master_id = @2 and r.currency_code = c.code and r.company_id = c.company_id " +
                " where c.company_id = @1 and c.code <> ifnull(@3, '') order by c.code"));
            // Gives one line per rate list by grouping on master_id. Description and
            // effective_from are saved on every row of a list, so max() just returns that shared
            // value, and count(*) gives the number of currencies. For example, a list saved with
            // USD and EUR rows gives one line with currency_count 2. Sorting uses the
            // effective_from alias (the group's max), newest first. @2 comes before group by.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_CurrencyConversionRate, new Query(
                "select r.master_id as id, r.master_id, max(r.description) as description, max(r.effective_from) as effective_from, count(*) as currency_count, max(r.updated_at) as updated_at " +
                " from mst_currency_conv_rate r where r.enterprise_id = @0 and r.company_id = @1 @2 group by r.master_id order by effective_from desc"));
            // The rate of a currency (@3) on a date (@2) in the lists of a company (@1).
            m_ListGetSubQuery.Add(GetQuerySubType.GetCurrencyConversionRate, new Query(
                "select rate, effective_from from mst_currency_conv_rate where enterprise_id = @0 and company_id = @1 and currency_code = @3 and effective_from <= @2 " +
                " order by effective_from desc, updated_at desc limit 1"));

            // Metal rates are one row per date carrying both gold and silver, so this reads a
            // single row by id within the enterprise and company.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstMetalRate, new Query(
                "select id, effective_from, gold_rate, silver_rate from mst_metal_rate where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Lists every metal rate row of the company, newest effective date first.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MetalRate, new Query(
                "select r.id, r.effective_from, r.gold_rate, r.silver_rate, r.updated_at from mst_metal_rate r where r.enterprise_id = @0 and r.company_id = @1 @2 order by r.effective_from desc"));
            #endregion

            #region Fixed asset items
            // Items that are fixed assets (@2 the one asked for, @3 the inactive condition).
            m_ListGetSubQuery.Add(GetQuerySubType.fltAssetItem, new Query(
                "select i.id as ID, i.name, i.code, i.group_id, G.name as group_name, i.inventory_gl_id, i.depreciation_gl_id, i.inactive from mst_item i " +
                " left outer join mst_item_group G on G.id = i.group_id where i.enterprise_id = @0 and i.company_id in (@company_ids) " +
                " and (i.type = " + (int)AbItemType.Asset + " or i.master_type in (" + (int)AbMenuMaster.FixedAsset + ", " + (int)AbMenuMaster.Fixed_Asset_Item + ")) @2 @3 order by i.name"));
            // @3 the menu, @4 the user whose data rights apply.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AssetItem, new Query(
                "select i.id, i.code, i.name, G.name as group_name, U.name as unit_name, L.name as inventory_gl_name, D.name as depreciation_gl_name, i.inactive, i.updated_at " +
                " from mst_item i left outer join mst_item_group G on G.id = i.group_id left outer join mst_item_unit U on U.id = i.stock_unit_id " +
                " left outer join mst_ledger L on L.id = i.inventory_gl_id left outer join mst_ledger D on D.id = i.depreciation_gl_id " +
                " where i.enterprise_id = @0 and i.company_id in (@company_ids) and (i.type = " + (int)AbItemType.Asset + " or i.master_type in (@3, " + (int)AbMenuMaster.FixedAsset +
                ", " + (int)AbMenuMaster.Fixed_Asset_Item + ")) @2 " + ItemRights("@4") + " order by i.name"));
            #endregion

            #region Projects
            // Returns all project columns plus the customer's name from mst_party and the
            // manager's from mst_employee. Both lookups match on id alone, not on company.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayWorkProject, new Query(
                "select p.*, (select x.name from mst_party x where x.id = p.customer_id) as party_name, " +
                " (select e.name from mst_employee e where e.id = p.project_manager_id) as project_manager_name from mst_work_project p " +
                " where p.enterprise_id = @0 and p.company_id = @1 and p.id = @2"));
            // Projects for the edit list sorted by name, with the customer found through
            // customer_id.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_WorkProject, new Query(
                "select p.id, p.code, p.name, (select x.name from mst_party x where x.id = p.customer_id) as party_name, p.tender_no, p.contract_value, p.start_date, p.end_date, " +
                " p.stage, p.approval_status, p.inactive, p.updated_at from mst_work_project p where p.enterprise_id = @0 and p.company_id = @1 @2 order by p.name"));
            // @2 the caller's condition (p.party_id: the customer), @3 the inactive one.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWorkProject, new Query(
                "select p.id as ID, p.name, p.code, p.party_id, p.stage, p.inactive from (select w.* from mst_work_project w " +
                " where w.enterprise_id = @0 and w.company_id = @1) p where 1 = 1 @2 @3 order by p.name"));

            // The category name is read from mst_work_project_stage itself, so a stage's
            // category_id points at another stage row.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayWorkProjectStage, new Query(
                "select s.id, s.name, s.code, s.inactive, s.project_id, (select p.name from mst_work_project p where p.id = s.project_id) as project_name, s.category_id, " +
                " (select c.name from mst_work_project_stage c where c.id = s.category_id) as category_name, s.sequence from mst_work_project_stage s " +
                " where s.enterprise_id = @0 and s.company_id = @1 and s.id = @2"));
            // Sorts by the project_name subquery alias and then by sequence, so each project's
            // stages stay together in their set order.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_WorkProjectStage, new Query(
                "select p.id, p.code, p.name, (select w.name from mst_work_project w where w.id = p.project_id) as project_name, p.sequence, p.inactive, p.updated_at " +
                " from mst_work_project_stage p where p.enterprise_id = @0 and p.company_id = @1 @2 order by project_name, p.sequence"));
            // Sorts by sequence before name across all projects; project_id is returned so a
            // caller can narrow the list to one project through @2.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWorkProjectStage, new Query(
                "select s.id as ID, s.name, s.code, s.project_id, s.sequence, s.inactive from mst_work_project_stage s where s.enterprise_id = @0 and s.company_id = @1 @2 @3 " +
                " order by s.sequence, s.name"));

            m_ListGetSubQuery.Add(GetQuerySubType.DisplayWorkActivity, new Query(
                "select a.id, a.name, a.code, a.inactive, a.item_id, (select i.name from mst_item i where i.id = a.item_id) as item_name, a.project_id, " +
                " (select p.name from mst_work_project p where p.id = a.project_id) as project_name, a.stage_id, (select s.name from mst_work_project_stage s where s.id = a.stage_id) as stage_name " +
                " from mst_work_activity a where a.enterprise_id = @0 and a.company_id = @1 and a.id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_WorkActivity, new Query(
                "select a.id, a.code, a.name, (select p.name from mst_work_project p where p.id = a.project_id) as project_name, " +
                " (select s.name from mst_work_project_stage s where s.id = a.stage_id) as stage_name, a.inactive, a.updated_at from mst_work_activity a " +
                " where a.enterprise_id = @0 and a.company_id = @1 @2 order by a.name"));
            // Returns item_id, project_id and stage_id for the caller's filters.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWorkActivity, new Query(
                "select id as ID, name, code, item_id, project_id, stage_id, inactive from mst_work_activity where enterprise_id = @0 and company_id = @1 @2 @3 order by name"));

            m_ListGetSubQuery.Add(GetQuerySubType.EditList_WorkSite, new Query(
                "select s.id, s.code, s.name, (select p.name from mst_work_project p where p.id = s.parent_id) as project_name, s.misc1, s.inactive, s.updated_at " +
                " from mst_work_site s where s.enterprise_id = @0 and s.company_id = @1 @2 order by s.name"));
            // parent_id is only renamed to project_id in the output, and the where clause reads
            // the table directly, so a condition in @2 or @3 must name parent_id; project_id would
            // not resolve there.
            m_ListGetSubQuery.Add(GetQuerySubType.fltWorkSite, new Query(
                "select id as ID, name, code, parent_id as project_id, misc1, inactive from mst_work_site where enterprise_id = @0 and company_id = @1 @2 @3 order by name"));

            // Each of the four ledger names is looked up separately, so any one may be null
            // without hiding the others.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ProjectRevenueCategory, new Query(
                "select c.id, c.name, c.code, c.inactive, c.sales_gl_id, (select l.name from mst_ledger l where l.id = c.sales_gl_id) as sales_gl_name, c.unbilled_sales_gl_id, " +
                " (select l.name from mst_ledger l where l.id = c.unbilled_sales_gl_id) as unbilled_sales_gl_name, c.sales_return_gl_id, " +
                " (select l.name from mst_ledger l where l.id = c.sales_return_gl_id) as sales_return_gl_name, c.sales_inter_company_gl_id, " +
                " (select l.name from mst_ledger l where l.id = c.sales_inter_company_gl_id) as sales_inter_company_gl_name from mst_project_revenue_category c " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.id = @2"));
            // Of the four ledgers, only the sales ledger's name is shown.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ProjectRevenueCategory, new Query(
                "select a.id, a.code, a.name, (select l.name from mst_ledger l where l.id = a.sales_gl_id) as sales_gl_name, a.inactive, a.updated_at " +
                " from mst_project_revenue_category a where a.enterprise_id = @0 and a.company_id = @1 @2 order by a.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltProjectRevenueCategory, new Query(
                "select id as ID, name, code, inactive from mst_project_revenue_category where enterprise_id = @0 and company_id = @1 @2 @3 order by name"));
            #endregion
        }

        /// <summary>
        /// A currency rate list is saved by running DeleteCurrencyConversionRate for its master_id
        /// and then Save_CurrencyConversionRate once per currency row. Skipping the delete would
        /// leave the earlier rows beside the new ones, and the edit list would count them too.
        /// </summary>
        static void PopulateSetProjects()
        {
            #region Rates
            // A rate list is written again whole: its rows (@2) go first.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCurrencyConversionRate, new Query(
                "delete from mst_currency_conv_rate where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // One row per currency. master_id ties the rows of a list together, and description
            // and effective_from are repeated on every row.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_CurrencyConversionRate, new Query(InsertText("mst_currency_conv_rate",
                "id, updated_at, enterprise_id, company_id, master_id, description, effective_from, currency_code, rate")));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMetalRate, new Query(
                "delete from mst_metal_rate where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Metal rates have no master_id, so each row stands alone and is found again by id.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_MetalRate, new Query(InsertText("mst_metal_rate",
                "id, updated_at, enterprise_id, company_id, effective_from, gold_rate, silver_rate")));
            #endregion

            #region Projects (the master head, then the master's own columns)
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWorkProject, new Query(SaveMasterText("mst_work_project",
                "customer_id, currency_code, tender_no, contract_value, start_date, end_date, project_manager_id, stage, approval_status")));
            // The category is another stage row, and sequence sets the order of the stage lists.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWorkProjectStage, new Query(SaveMasterText("mst_work_project_stage", "project_id, category_id, sequence")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWorkActivity, new Query(SaveMasterText("mst_work_activity", "item_id, project_id, stage_id")));
            // parent_id holds the site's project.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveWorkSite, new Query(SaveMasterText("mst_work_site", "parent_id, misc1")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_ProjectRevenueCategory, new Query(SaveMasterText("mst_project_revenue_category",
                "sales_gl_id, unbilled_sales_gl_id, sales_return_gl_id, sales_inter_company_gl_id")));
            #endregion
        }
    }
}
