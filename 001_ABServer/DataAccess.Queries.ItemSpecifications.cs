/*
 * Registers the SQL for item specification masters and item templates into the shared
 * m_ListGetSubQuery and m_ListSetSubQuery collections, keyed by query subtypes. Two helpers build
 * the list and display queries for every template table kept as one row per item, so the template
 * kinds differ only in table name and extra columns. Read queries filter by enterprise @0 and the
 * company list @company_ids, while the in-use checks, saves and deletes name the single company
 * @1. A template has no row of its own: it exists only as its item rows sharing a master_id, so
 * lists group those rows and deletes remove them all together.
 */
namespace ABServer
{
    /// <summary>
    /// Masters around items: specification groups, types (an item's properties, under a group)
    /// and their values, specification templates, the specifications an item has, and the item
    /// templates (free items, suggested items, similar items, item sets) kept as a row per item
    /// of a template (master_id).
    /// </summary>
    partial class DataAccess
    {
        /// <summary>The templates of a kind kept a row per item (T: the table), one row a template.</summary>
        static string TemplateList(string table)
        {
            // Grouping by master_id collapses a template's item rows into one list row, so a
            // template saved with three items gives item_count 3. max(T.name) picks one name from
            // those rows, and max(T.updated_at) gives the latest change. @2 sits where an extra
            // condition goes, before the group by, so it filters item rows before they are
            // counted. Both ID and id carry master_id; the edit lists strip the first one by text
            // replacement.
            return "select T.master_id as ID, T.master_id as id, max(T.name) as name, count(*) as item_count, max(T.updated_at) as updated_at from " + table +
                " T where T.enterprise_id = @0 and T.company_id in (@company_ids) @2 group by T.master_id order by name";
        }

        /// <summary>A template's rows with their items' names (@2: the template).</summary>
        static string TemplateDisplay(string table, string extra_columns)
        {
            // extra_columns is appended right after item_code, so it must start with a comma, or
            // be "" to add nothing. The left join keeps a row whose item is missing, with null
            // item_name and item_code. Ordering by sequence returns the items in the order they
            // were saved.
            return "select T.master_id, T.name, T.id, T.item_id, i.name as item_name, i.code as item_code" + extra_columns + " from " + table +
                " T left outer join mst_item i on i.id = T.item_id where T.enterprise_id = @0 and T.company_id in (@company_ids) and T.master_id = @2 order by T.sequence";
        }

        static void PopulateGetItemSpecifications()
        {
            #region Specifications
            // Groups, types and values each get a display query for one id, an edit list with
            // updated_at and an flt list whose key column is ID.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemSpecificationGroup, new Query(
                "select id, name from mst_item_specification_group where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ItemSpecificationGroup, new Query(
                "select g.id, g.name, g.updated_at from mst_item_specification_group g where g.enterprise_id = @0 and g.company_id in (@company_ids) @2 order by g.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemSpecificationGroup, new Query(
                "select G.id as ID, G.name from mst_item_specification_group G where G.enterprise_id = @0 and G.company_id in (@company_ids) @2 order by G.name"));

            // A type's group comes through parent_id; the left join leaves parent_name null when
            // the type has no group or the group is gone.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemSpecificationType, new Query(
                "select S.id, S.name, S.input_type, S.parent_id, G.name as parent_name from mst_item_specification_type S " +
                " left outer join mst_item_specification_group G on G.id = S.parent_id where S.enterprise_id = @0 and S.company_id in (@company_ids) and S.id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ItemSpecificationType, new Query(
                "select t.id, t.name, t.input_type, G.name as parent_name, t.updated_at from mst_item_specification_type t " +
                " left outer join mst_item_specification_group G on G.id = t.parent_id where t.enterprise_id = @0 and t.company_id in (@company_ids) @2 order by t.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemSpecificationType, new Query(
                "select S.id as ID, S.name, S.input_type, S.parent_id, G.name as parent_name from mst_item_specification_type S " +
                " left outer join mst_item_specification_group G on G.id = S.parent_id where S.enterprise_id = @0 and S.company_id in (@company_ids) @2 order by S.name"));

            // A value belongs to a type through specification_id, so its lists sort first by the
            // type's name and then by the value's own name.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemSpecificationValue, new Query(
                "select V.id, V.name, V.specification_id, S.name as specification_name from mst_item_specification_value V " +
                " left outer join mst_item_specification_type S on S.id = V.specification_id where V.enterprise_id = @0 and V.company_id in (@company_ids) and V.id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ItemSpecificationValues, new Query(
                "select v.id, v.name, S.name as specification_name, v.updated_at from mst_item_specification_value v " +
                " left outer join mst_item_specification_type S on S.id = v.specification_id where v.enterprise_id = @0 and v.company_id in (@company_ids) @2 order by S.name, v.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemSpecificationValues, new Query(
                "select V.id as ID, V.name, V.specification_id, S.name as specification_name from mst_item_specification_value V " +
                " left outer join mst_item_specification_type S on S.id = V.specification_id where V.enterprise_id = @0 and V.company_id in (@company_ids) @2 order by S.name, V.name"));

            // The group name takes two joins, template row to type and then type to its parent
            // group, and stays null if either link is missing.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemSpecificationTemplate, new Query(
                "select T.master_id, T.name, T.id, T.specification_id, S.name as specification_name, G.name as specification_group from mst_item_specification_template T " +
                " left outer join mst_item_specification_type S on S.id = T.specification_id left outer join mst_item_specification_group G on G.id = S.parent_id " +
                " where T.enterprise_id = @0 and T.company_id in (@company_ids) and T.master_id = @2 order by T.sequence"));
            // The Replace only works while its text matches TemplateList exactly; if that spacing
            // changes, the edit list quietly keeps both ID and id.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ItemSpecificationTemplate, new Query(TemplateList("mst_item_specification_template").Replace(" as ID, T.master_id as id,", " as id,")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltItemSpecificationTemplate, new Query(TemplateList("mst_item_specification_template")));

            // The specifications of an item (@0), and the items with specifications.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ItemSpecification, new Query(
                "select m.*, S.name as specification_name, G.name as specification_group, V.name as value_name from mst_item_specification_mapping m " +
                " left outer join mst_item_specification_type S on S.id = m.specification_id left outer join mst_item_specification_group G on G.id = S.parent_id " +
                " left outer join mst_item_specification_value V on V.id = m.value_id where m.item_id = @0 order by m.sequence, S.name"));
            // One row per item that has mappings, with how many specifications it carries; the
            // item's id is returned as both id and item_id.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ItemSpecification, new Query(
                "select m.item_id as id, m.item_id, i.name as item_name, i.code as item_code, count(*) as specification_count, max(m.updated_at) as updated_at " +
                " from mst_item_specification_mapping m left outer join mst_item i on i.id = m.item_id where m.enterprise_id = @0 and m.company_id in (@company_ids) @2 " +
                " group by m.item_id, i.name, i.code order by i.name"));

            // What keeps a specification master from being deleted.
            m_ListGetSubQuery.Add(GetQuerySubType.IsItemSpecificationTemplateTagInItem, new Query(
                "select id, name from mst_item where enterprise_id = @0 and company_id = @1 and specification_template_id = @2 limit 1"));
            // These in-use checks return at most one row because only whether a row exists
            // matters: a type used by a template, a value used by an item.
            m_ListGetSubQuery.Add(GetQuerySubType.IsItemSpecificationTagInTemplate, new Query(
                "select master_id, name from mst_item_specification_template where enterprise_id = @0 and company_id = @1 and specification_id = @2 limit 1"));
            m_ListGetSubQuery.Add(GetQuerySubType.IsSpecificationValueTagInMapping, new Query(
                "select item_id from mst_item_specification_mapping where enterprise_id = @0 and company_id = @1 and value_id = @2 limit 1"));
            #endregion

            #region Item templates
            // The extra columns match what each kind stores: free items keep a qty, suggested
            // items a qty and a rate.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayFreeItemTemplate, new Query(TemplateDisplay("mst_free_item_template", ", T.qty")));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplaySuggestedItemTemplate, new Query(TemplateDisplay("mst_suggested_item_template", ", T.qty, T.rate")));
            // Similar items and item sets store only the item, so no extra columns are added.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplaySimilarItemTemplate, new Query(TemplateDisplay("mst_similar_item_template", "")));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayItemSetTemplate, new Query(TemplateDisplay("mst_itemset_template", "")));
            // Each entry pairs a template table with its flt and edit subtypes; a new template
            // kind needs an entry here as well as its display, save and delete queries.
            foreach (var t in new[] {
                new { list = GetQuerySubType.fltFreeItemTemplate, edit = GetQuerySubType.EditList_FreeItemTemplate, table = "mst_free_item_template" },
                new { list = GetQuerySubType.fltSuggestedItemTemplate, edit = GetQuerySubType.EditList_SuggestedItemTemplate, table = "mst_suggested_item_template" },
                new { list = GetQuerySubType.fltSimilarItemTemplate, edit = GetQuerySubType.EditList_SimilarItemTemplate, table = "mst_similar_item_template" },
                new { list = GetQuerySubType.fltItemSetTemplate, edit = GetQuerySubType.EditList_ItemSetTemplate, table = "mst_itemset_template" } })
            {
                // The flt list keeps the ID column, which these lists use as their key.
                m_ListGetSubQuery.Add(t.list, new Query(TemplateList(t.table)));
                // The edit list is the same query with the duplicate ID column removed, leaving a
                // single id.
                m_ListGetSubQuery.Add(t.edit, new Query(TemplateList(t.table).Replace(" as ID, T.master_id as id,", " as id,")));
            }
            #endregion
        }

        /// <summary>
        /// Adds the write queries: upserts for single-row masters, inserts for template and mapping
        /// rows, and deletes by master or item.
        /// </summary>
        static void PopulateSetItemSpecifications()
        {
            #region Specifications
            // Groups, types and values are one row each, found by id = @0 and written by an
            // upsert, unlike templates, which are deleted and inserted again.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemSpecificationGroup, new Query(UpsertText("mst_item_specification_group", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemSpecificationType, new Query(UpsertText("mst_item_specification_type", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, parent_id, input_type", "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemSpecificationValues, new Query(UpsertText("mst_item_specification_value", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, specification_id", "enterprise_id", "company_id")));
            // A template is written again whole: its rows (@2) go first.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteItemSpecificationTemplate, new Query(
                "delete from mst_item_specification_template where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // Each specification of a template is a separate row carrying the template's master_id
            // and name; sequence fixes the order the display query returns.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemSpecificationTemplate, new Query(InsertText("mst_item_specification_template",
                "id, updated_at, enterprise_id, company_id, master_id, name, master_type, sequence, specification_id")));
            // The specifications of an item (@2: the item, or one row of it).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ItemSpecification, new Query(
                "delete from mst_item_specification_mapping where enterprise_id = @0 and company_id = @1 and (item_id = @2 or id = @2)"));
            #endregion

            #region Item templates: a row per item of a template; a delete takes the template (@2)
            // Each kind's column list mirrors the extra columns its display query reads back: qty
            // for free items, qty and rate for suggested items.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveFreeItemTemplate, new Query(InsertText("mst_free_item_template",
                "id, updated_at, enterprise_id, company_id, master_id, name, master_type, sequence, item_id, qty")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSuggestedItemTemplate, new Query(InsertText("mst_suggested_item_template",
                "id, updated_at, enterprise_id, company_id, master_id, name, master_type, sequence, item_id, qty, rate")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSimilarItemTemplate, new Query(InsertText("mst_similar_item_template",
                "id, updated_at, enterprise_id, company_id, master_id, name, master_type, sequence, item_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveItemSetTemplate, new Query(InsertText("mst_itemset_template",
                "id, updated_at, enterprise_id, company_id, master_id, name, master_type, sequence, item_id")));
            // Removes every row of template @2 at once, which removes the template itself, since
            // it has no row apart from its items.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteFreeItemTemplate, new Query(
                "delete from mst_free_item_template where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteSuggestedItemTemplate, new Query(
                "delete from mst_suggested_item_template where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteSimilarItemTemplate, new Query(
                "delete from mst_similar_item_template where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteItemSetTemplate, new Query(
                "delete from mst_itemset_template where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            #endregion
        }
    }
}
