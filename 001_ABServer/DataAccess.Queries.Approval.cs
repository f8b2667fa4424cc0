/*
 * Registers the SQL text of approval work as Query objects keyed by get and set subtypes: reads go
 * into m_ListGetSubQuery and writes into m_ListSetSubQuery. In every query @0 is the enterprise
 * and @1 the company, and each query gives its own meaning to any higher parameters. Shared pieces
 * keep the texts consistent. UserName supplies the display-name expression, ApprovalRowColumns the
 * columns of a waiting document, and InsertText and UpsertText the write statements. A master made
 * of detail rows is saved by deleting all of its rows and inserting them again, so the delete must
 * run before the inserts of the same save.
 */
namespace ABServer
{
    /// <summary>
    /// Approval of documents and masters. The authorisation masters: user groups (a named list of
    /// approvers, each with an alternate, a scope criteria and how to be told), level matrices (user
    /// groups by level), criteria (which branches, brands, categories, ... a group covers), range
    /// workflows (amount ranges mapped to a level matrix) and overrides (an approver stood in for
    /// over a period). The approval rows of a document (con_approval, one per level, with the users
    /// who may act on it in con_approval_user; status 0 while waiting) and of a master
    /// (con_approval_master, pending = 1), and the lists of what waits for a user.
    /// </summary>
    partial class DataAccess
    {
        // The display name of a user of the company's copy of ent_user.
        static string UserName(string alias)
        {
            // The expression yields name when it is neither null nor empty; otherwise concat_ws
            // joins first_name and last_name with a space and skips a null part. For example, name
            // '', first_name 'X' and last_name null give 'X'. When a left join finds no user, all
            // three columns are null and concat_ws returns an empty string, not null. The alias is
            // pasted in as text, so it must name an ent_user alias in the calling query.
            return "coalesce(nullif(" + alias + ".name, ''), concat_ws(' ', " + alias + ".first_name, " + alias + ".last_name))";
        }

        // A waiting document as the approval screens take it (the fields of AbIVoucherApprovalInfo).
        const string ApprovalRowColumns = "a.id as auth_id, a.vtype, '' as master_type_name, a.vno, a.vid, a.vdate, a.auth_level as current_level, a.amount, " +
            "a.voucher_detail, a.location_id, a.document_category_id, a.project_id, a.salesman_id, a.warehouse_id, a.employee_id, a.brand_id, a.item_category_id, " +
            "a.item_group_id, a.party_category_id, a.party_id, (select p.name from mst_party p where p.id = a.party_id) as party_name, " +
            "(select l.name from mst_location l where l.id = a.location_id) as location_name, a.status, a.approver_remark, a.updated_at";

        static void PopulateGetApproval()
        {
            #region Authorisation masters
            // One row per amount range, the workflow's fields repeated.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_RangeLevelMatrix, new Query(
                "select w.id, w.name, w.module, d.from_value, d.to_value, d.level_matrix_id, " +
                " (select max(m.name) from auth_mst_level_matrix m where m.master_id = d.level_matrix_id) as level_matrix_name " +
                " from auth_mst_workflow w left outer join auth_mst_workflow_detail d on d.master_id = w.id " +
                " where w.enterprise_id = @0 and w.company_id = @1 and w.id = @2 order by d.from_value"));

            // The user groups of a level matrix in level order; id is the matrix's.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AuthLevelUserGroupMatrix, new Query(
                "select m.master_id as id, m.name, m.level, m.user_group_id, " +
                " (select max(g.name) from auth_mst_user_group_detail g where g.master_id = m.user_group_id) as user_group_name " +
                " from auth_mst_level_matrix m where m.enterprise_id = @0 and m.company_id = @1 and m.master_id = @2 order by m.level"));

            // The users of a user group; id is the group's (the rows of a group share it).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AuthUserScopeMatrix, new Query(
                "select g.master_id as id, g.id as detail_id, g.name, g.user_id, " + UserName("u") + " as user_name, g.alternate_user_id, " + UserName("au") + " as alternate_user_name, " +
                " g.criteria_id, c.name as criteria_name, g.send_email, g.send_sms, g.send_whatsapp " +
                " from auth_mst_user_group_detail g left outer join ent_user u on u.id = g.user_id left outer join ent_user au on au.id = g.alternate_user_id " +
                " left outer join auth_mst_criteria c on c.id = g.criteria_id " +
                " where g.enterprise_id = @0 and g.company_id = @1 and g.master_id = @2 order by g.row_no"));

            // A criteria with one row per mapped id of each dimension (mapping_type: the master).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AuthScope, new Query(
                "select c.id, c.name, c.module, c.all_branch, c.all_brand, c.all_document_category, c.all_item_category, c.all_item_group, c.all_party_category, " +
                " c.all_project, c.all_salesman, c.all_warehouse, m.mapping_type, m.mapping_id " +
                " from auth_mst_criteria c left outer join auth_mst_criteria_mapping m on m.master_id = c.id " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.id = @2"));

            // Left joins keep an override whose approver or assignee has no ent_user row. For such
            // an override, UserName gives an empty name.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AuthOverride, new Query(
                "select o.id, o.from_date, o.to_date, o.approver_id, " + UserName("u") + " as approver_name, o.assigned_to_id, " + UserName("t") + " as assigned_to_name " +
                " from auth_mst_override o left outer join ent_user u on u.id = o.approver_id left outer join ent_user t on t.id = o.assigned_to_id " +
                " where o.enterprise_id = @0 and o.company_id = @1 and o.id = @2"));

            // A user group has no header table, so its rows are grouped by master_id. Name and
            // updated_at are taken with max because each detail row carries them, and users counts
            // the rows.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AuthorizationUserGroup, new Query(
                "select g.master_id as id, max(g.name) as name, count(*) as users, max(g.updated_at) as updated_at from auth_mst_user_group_detail g " +
                " where g.enterprise_id = @0 and g.company_id = @1 group by g.master_id order by name"));
            // The levels column is the highest level number among the matrix's rows. It is not a
            // count of rows.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AuthorizationLevelMatrix, new Query(
                "select m.master_id as id, max(m.name) as name, max(m.level) as levels, max(m.updated_at) as updated_at from auth_mst_level_matrix m " +
                " where m.enterprise_id = @0 and m.company_id = @1 group by m.master_id order by name"));
            // Overrides are listed newest period first, with approver and assignee names resolved
            // the same way as in Display_AuthOverride.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AuthorizationOverride, new Query(
                "select o.id, o.from_date, o.to_date, " + UserName("u") + " as approver_name, " + UserName("t") + " as assigned_to_name, o.updated_at " +
                " from auth_mst_override o left outer join ent_user u on u.id = o.approver_id left outer join ent_user t on t.id = o.assigned_to_id " +
                " where o.enterprise_id = @0 and o.company_id = @1 order by o.from_date desc"));
            // A criteria has its own header row, so its edit list needs no grouping.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AuthorizationCriteria, new Query(
                "select c.id, c.name, c.module, c.updated_at from auth_mst_criteria c where c.enterprise_id = @0 and c.company_id = @1 order by c.name"));

            // Pick lists: @2 narrows to one id.
            m_ListGetSubQuery.Add(GetQuerySubType.fltAuthorizationWorkflow, new Query(
                "select w.id as ID, w.name, w.module from auth_mst_workflow w where w.enterprise_id = @0 and w.company_id = @1 @2 order by w.name"));
            // @2 sits where only a text fragment fits, between the fixed conditions and group by.
            // The caller must supply either nothing or a complete "and ..." condition, and
            // grouping then folds the matrix's level rows into one pick row.
            m_ListGetSubQuery.Add(GetQuerySubType.fltAuthorizationLevelMatrix, new Query(
                "select master_id as ID, max(name) as name, max(level) as levels from auth_mst_level_matrix where enterprise_id = @0 and company_id = @1 @2 " +
                " group by master_id order by name"));
            // Each criteria is one header row, so its pick list is read without grouping.
            m_ListGetSubQuery.Add(GetQuerySubType.fltAuthorizationCriteria, new Query(
                "select c.id as ID, c.name, c.module from auth_mst_criteria c where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.name"));
            // The group name is stored on every detail row, so max picks it out of the grouped
            // rows.
            m_ListGetSubQuery.Add(GetQuerySubType.fltAuthorizationUserGroup, new Query(
                "select master_id as ID, max(name) as name from auth_mst_user_group_detail where enterprise_id = @0 and company_id = @1 @2 " +
                " group by master_id order by name"));
            #endregion

            #region What waits for approval
            // The highest level at which the document has been approved.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMaxAuthLevelOfApproved, new Query(
                "select ifnull(max(a.auth_level), 0) as max_auth_level from con_approval a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.vid = @2 and a.status = " + (int)ABGeneral.AbApprovalStatus.Approved));

            // Documents whose current level waits for the user (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingVoucherForApproval, new Query(
                "select " + ApprovalRowColumns + " from con_approval a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.status = 0 " +
                " and exists (select 1 from con_approval_user au where au.approval_id = a.id and au.user_id = @2) order by a.vdate, a.vno"));

            // Masters waiting for the user (@2) as approver or alternate of their master type.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingMasterForApproval, new Query(
                "select a.id as auth_id, a.master_type as vtype, '' as master_type_name, a.master_no as vno, a.code, a.master_id as vid, a.updated_at as vdate, " +
                " 1 as current_level, 0 as amount, a.status, a.updated_at from con_approval_master a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.status = " + (int)ABGeneral.AbApprovalStatus.Pending +
                " and exists (select 1 from con_master_approval c where c.company_id = a.company_id and c.master_type = a.master_type " +
                "  and (c.user_id = @2 or c.alternate_user_id = @2)) order by a.updated_at"));

            // Documents rejected that the user (@2) entered or was to approve.
            m_ListGetSubQuery.Add(GetQuerySubType.GetRejectedVoucher, new Query(
                "select '' as vtype_name, " + ApprovalRowColumns + ", a.approved_by_id, " +
                " (select " + UserName("u") + " from ent_user u where u.id = a.approved_by_id) as rejected_by from con_approval a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.status = " + (int)ABGeneral.AbApprovalStatus.REJECTED +
                " and (exists (select 1 from log_edit e where e.vid = a.vid and e.user_id = @2) " +
                "  or exists (select 1 from con_approval_user au where au.approval_id = a.id and au.user_id = @2)) order by a.vdate desc"));

            // Documents not yet through their approval (a level still waits), so not yet in the books.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingVoucherForPost, new Query(
                "select '' as voucher, " + ApprovalRowColumns + " from con_approval a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.status = 0 order by a.vdate, a.vno"));
            #endregion
        }

        static void PopulateSetApproval()
        {
            #region Authorisation masters
            // Each save deletes the details and writes them again.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_RangeLevelMatrixDetail, new Query(
                "delete from auth_mst_workflow_detail where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // Only the header row is upserted here. Delete_RangeLevelMatrixDetail and the detail
            // inserts replace the amount ranges.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_RangeLevelMatrix, new Query(UpsertText("auth_mst_workflow", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, module", "enterprise_id", "company_id")));
            // One row per amount range, mapping from_value..to_value to a level matrix.
            // Display_RangeLevelMatrix reads the ranges back ordered by from_value.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthRangeLevelMatrixDetail, new Query(InsertText("auth_mst_workflow_detail",
                "id, updated_at, enterprise_id, company_id, master_id, from_value, to_value, level_matrix_id")));

            // This delete removes every level row of the matrix. Without it, the inserts of a save
            // would add a second copy of each level.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AuthLevelMatrixDetail, new Query(
                "delete from auth_mst_level_matrix where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // Each level row repeats the matrix name, and master_id is the matrix's id.
            // Display_AuthLevelUserGroupMatrix returns the rows in level order.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthLevelUserGroupMatrix, new Query(InsertText("auth_mst_level_matrix",
                "id, updated_at, enterprise_id, company_id, master_id, name, level, user_group_id")));

            // This delete removes all users of a group before its rows are inserted again.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AuthUserScopeMatrixDetail, new Query(
                "delete from auth_mst_user_group_detail where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // One row per approver, with the group name, the alternate, the criteria and the
            // notification flags repeated on each row.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthUserScopeMatrixDetail, new Query(InsertText("auth_mst_user_group_detail",
                "id, updated_at, enterprise_id, company_id, master_id, name, user_id, alternate_user_id, criteria_id, send_email, send_sms, send_whatsapp")));

            // Only the mappings are deleted. The criteria row itself is kept and updated by
            // SaveUpdate_AuthScope.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AuthCriteriaMapping, new Query(
                "delete from auth_mst_criteria_mapping where enterprise_id = @0 and company_id = @1 and master_id = @2"));
            // The all_ flags say that a dimension covers everything. Mapping rows are only needed
            // for dimensions limited to listed ids.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthScope, new Query(UpsertText("auth_mst_criteria", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, module, all_branch, all_brand, all_document_category, all_item_category, all_item_group, " +
                "all_party_category, all_project, all_salesman, all_warehouse", "enterprise_id", "company_id")));
            // One row per id of each limited dimension, with mapping_type naming the master the id
            // belongs to.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthRuleMappingDetail, new Query(InsertText("auth_mst_criteria_mapping",
                "id, updated_at, enterprise_id, company_id, master_id, mapping_type, mapping_id")));

            // An override is a single row with no details, so it is only upserted.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AuthOverride, new Query(UpsertText("auth_mst_override", "id = @0",
                "id, updated_at, enterprise_id, company_id, from_date, to_date, approver_id, assigned_to_id", "enterprise_id", "company_id")));
            #endregion

            #region Approval of documents and masters
            // One row per level of a document. Copying the document's dimensions and amount here
            // lets the waiting lists read them without joining the document.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveApproval, new Query(InsertText("con_approval",
                "id, updated_at, enterprise_id, company_id, vtype, vno, vid, vdate, auth_level, approved_by_id, status, voucher_detail, location_id, " +
                "document_category_id, project_id, salesman_id, warehouse_id, employee_id, brand_id, item_category_id, item_group_id, party_category_id, amount, party_id")));
            // Links a level row (approval_id) to a user who may act on it. vid is repeated so
            // DeleteApproval can remove these rows by document, before it removes the level rows.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveApprovalUser, new Query(InsertText("con_approval_user",
                "id, updated_at, enterprise_id, company_id, approval_id, user_id, vid")));
            // A level acted on: who, how and why.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateApprovalStatus, new Query(
                "update con_approval set approved_by_id = @3, status = @4, approver_remark = @5, approved_at = now(), updated_at = now() " +
                " where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Every approval row of a document (its levels and their users).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteApproval, new Query(
                "delete from con_approval_user where enterprise_id = @0 and company_id = @1 and vid = @2; " +
                "delete from con_approval where enterprise_id = @0 and company_id = @1 and vid = @2"));

            // One approval row per master awaiting approval, keyed for the waiting list by
            // master_type and master_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMasterApproval, new Query(InsertText("con_approval_master",
                "id, updated_at, enterprise_id, company_id, master_type, master_no, code, master_id, approved_by_id, status, approver_remark")));
            // Takes the same parameter order as UpdateApprovalStatus: @2 is the row, @3 the
            // approver, @4 the status and @5 the remark. This lets a caller fill either update
            // with the same argument list.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateApprovalStatusMaster, new Query(
                "update con_approval_master set approved_by_id = @3, status = @4, approver_remark = @5, approved_at = now(), updated_at = now() " +
                " where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Matches by master_type and master_id rather than by row id, so every approval row of
            // that master is removed.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMasterApproval, new Query(
                "delete from con_approval_master where enterprise_id = @0 and company_id = @1 and master_type = @2 and master_id = @3"));
            // The master's own row (@5: its table) takes the status.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateApprovalStatusInMainTableMaster, new Query(
                "update @5 set approval_status = @4 where enterprise_id = @0 and id = @3"));
            #endregion
        }
    }
}
