/*
 * Builds the CRM's SQL texts and files them by query kind: PopulateGetCRM adds the reads to
 * m_ListGetSubQuery, and PopulateSetCRM adds the writes to m_ListSetSubQuery. Throughout, @0 is
 * the enterprise and @1 the company, and higher numbers are values or whole condition fragments
 * the caller puts in. Small helpers (ContactName, ContactOrLead, CommonName) return correlated
 * subqueries that many reads splice in to turn ids into names. Shared column texts carry a {0}
 * alias that string.Format or Replace fills before each text is stored. A document's lines and
 * collaborators are saved by a delete of the old rows followed by inserts of the new.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The company's CRM: contacts, prospects, leads with their items, tasks, appointments,
    /// customer care tickets, communications and the actions on tasks and tickets, the contacts
    /// working on a document (collaborators); customer complaints with their categories and
    /// masters. A document's owner and the customer of a ticket are CRM contacts
    /// (abcrm_mst_contact; an employee, party or prospect is a contact under its own id); stages,
    /// ticket statuses and categories are mst_common rows. The internal CRM of the support
    /// database is in DataAccess.Queries.CRMSupport.cs.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>The name of a contact the column (of alias) points at.</summary>
        static string ContactName(string column)
        {
            // Returns a scalar subquery text, not a value: spliced into a select it gives the
            // contact's name, or null when no abcrm_mst_contact row has that id. The column text
            // goes in as it is, so it must be an expression of the outer query, such as
            // "h.owner_id".
            return " (select k.name from abcrm_mst_contact k where k.id = " + column + ") ";
        }

        /// <summary>The name of a contact or, for a lead, its number.</summary>
        static string ContactOrLead(string column)
        {
            // Tries the three tables in order, and coalesce keeps the first non-null: a contact's
            // name, else a prospect's name, else the lead's vno. An id found in both contacts and
            // prospects shows the contact's name, and an id found in none gives null.
            return " coalesce((select k.name from abcrm_mst_contact k where k.id = " + column + "), (select p.name from abcrm_mst_prospect p where p.id = " + column + "), " +
                " (select l.vno from abcrm_tr_lead l where l.id = " + column + ")) ";
        }

        /// <summary>The name of a common master (stage, status, category, reason).</summary>
        static string CommonName(string column)
        {
            // The same pattern as ContactName, against mst_common, so one helper names stages,
            // statuses, sources, types and reasons alike; the kind of master is not checked here.
            return " (select m.name from mst_common m where m.id = " + column + ") ";
        }

        /// <summary>Documents of a user who is not an admin: those they work on (@n the condition).</summary>
        const string CrmDocumentColumns = " {0}.id, {0}.id as voucher_id, {0}.vtype, {0}.vtype as ZoomType, {0}.prefix, {0}.num, {0}.suffix, {0}.vno, {0}.vdate, {0}.branch_id, " +
            " (select x.name from mst_location x where x.id = {0}.branch_id) as branch_name, {0}.approval_status, {0}.document_status, {0}.updated_at ";

        /// <summary>
        /// Registers the read queries, each as a finished SQL text under its GetQuerySubType key,
        /// so the texts are built once when this runs.
        /// </summary>
        static void PopulateGetCRM()
        {
            #region Targets
            // The full template row; besides enterprise and company, @2 is its id.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_TargetTemplate, new Query(
                "select * from mst_target_template where enterprise_id = @0 and company_id = @1 and id = @2"));
            // The templates of a menu (@2), @3 the one asked for; the short list builds each name from the settings.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTargetTemplate, new Query(
                "select t.id as ID, t.name, t.code, t.master_type, t.target_for, t.common_target_for_all, t.target_on, t.target_of, t.periodicity, t.fix_slab, " +
                " t.incentive_calculation, t.inactive from mst_target_template t where t.enterprise_id = @0 and t.company_id = @1 and t.master_type = @2 @3 order by t.name"));
            #endregion

            #region Contacts and prospects
            // Besides the rows of company @1, a contact whose master_type is OutsideParty is found
            // from any company of enterprise @0, so such contacts are shared across the
            // enterprise's companies.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_Contact, new Query(
                "select c.* from abcrm_mst_contact c where c.enterprise_id = @0 and c.id = @2 and (c.company_id = @1 or c.master_type = " + (int)AbMenuMaster.OutsideParty + ")"));
            // The prospect's image comes back twice, once under its own column name and once as
            // image_data, along with the names of its state and city.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_ProspectCustomer, new Query(
                "select P.*, P.image as image_data, (select x.name from mst_state x where x.id = P.state_id) as state_name, " +
                " (select x.name from mst_city x where x.id = P.city_id) as city_name from abcrm_mst_prospect P where P.enterprise_id = @0 and P.company_id = @1 and P.id = @2"));
            // The contacts with what was last said to them (@2 the parties the user is kept from,
            // on P).
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageContact, new Query(
                "select c.id, c.code, c.title, c.name, c.contact_type, " + GetEnumCaseQuery(typeof(ABCRM_ContactType), "ifnull(c.contact_type, 0)") + " as contact_type_name, " +
                " c.master_type as vtype, cast('' as char(100)) as master_type_name, c.res_phone, c.res_email, c.off_phone, c.off_email, c.whatsapp_no, c.dob, c.anniversary, c.inactive, " +
                " (select m.remark from abcrm_tr_communication m where m.contact_lead_id = c.id order by m.updated_at desc limit 1) as last_communication_remark, " +
                " (select m.updated_at from abcrm_tr_communication m where m.contact_lead_id = c.id order by m.updated_at desc limit 1) as last_communication_date " +
                " from abcrm_mst_contact c left outer join mst_party P on P.id = c.id where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.name"));
            // Edit list of contacts; @2 is a condition fragment the caller appends after the
            // company test, and updated_at comes back with each row.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ABCRM_Contact, new Query(
                "select c.id, c.code, c.title, c.name, c.contact_type, c.master_type, c.off_phone, c.off_email, c.res_phone, c.whatsapp_no, c.inactive, c.updated_at " +
                " from abcrm_mst_contact c where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.name"));
            // Prospects for editing, with city, state and category names; the category comes from
            // mst_party_category, the same table that fltProspectCategory lists.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ABCRM_ProspectCustomer, new Query(
                "select p.id, p.code, p.name, p.contact_person, p.phone, p.email, p.gst, p.address, (select x.name from mst_city x where x.id = p.city_id) as city_name, " +
                " (select x.name from mst_state x where x.id = p.state_id) as state_name, p.category_id, (select x.name from mst_party_category x where x.id = p.category_id) as category_name, " +
                " p.inactive, p.updated_at from abcrm_mst_prospect p where p.enterprise_id = @0 and p.company_id = @1 @2 order by p.name"));
            // Short lists: contacts (@2 the one asked for, @3 the kinds and inactive), with the
            // menu name of the master each stands for (filled by the caller from vtype).
            m_ListGetSubQuery.Add(GetQuerySubType.fltABCRM_Contact, new Query(
                "select abcrm_mst_contact.id as ID, abcrm_mst_contact.name, abcrm_mst_contact.code, abcrm_mst_contact.off_phone as phone, abcrm_mst_contact.off_email as email, " +
                " abcrm_mst_contact.contact_type, abcrm_mst_contact.master_type as vtype, cast('' as char(100)) as Master_type from abcrm_mst_contact " +
                " where abcrm_mst_contact.enterprise_id = @0 and abcrm_mst_contact.company_id = @1 @2 @3 order by abcrm_mst_contact.name"));
            // Only active prospects are listed, and a null inactive counts as active; state_id and
            // city_id come back as ids, without names.
            m_ListGetSubQuery.Add(GetQuerySubType.fltABCRM_ProspectCustomer, new Query(
                "select c.id as ID, c.name, c.code, c.contact_person, c.phone, c.email, c.gst, c.address, c.state_id, c.city_id from abcrm_mst_prospect c " +
                " where c.enterprise_id = @0 and c.company_id = @1 and ifnull(c.inactive, 0) = 0 @2 order by c.name"));
            // Unlike the other queries, the company test uses the named token @company_ids in an
            // in (...) list, so categories of several companies can be listed, not only those of
            // company @1.
            m_ListGetSubQuery.Add(GetQuerySubType.fltProspectCategory, new Query(
                "select P.id as ID, P.name, P.code, P.inactive from mst_party_category P where P.enterprise_id = @0 and P.company_id in (@company_ids) and ifnull(P.inactive, 0) = 0 @2 order by P.name"));
            // Stages (@4 the kind: lead or prospect stage) by their number.
            m_ListGetSubQuery.Add(GetQuerySubType.fltABCRM_LeadStage, new Query(
                "select id as ID, name, code, code_no, inactive from mst_common where enterprise_id = @0 and company_id = @1 and master_type = @4 @2 @3 order by code_no, name"));
            // A ticket status or category (@2 its kind, @3 its id).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayCommonMasterCustomerCareTicketStatus, new Query(
                "select id, name, code, code_no, master_type, inactive from mst_common where enterprise_id = @0 and company_id = @1 and master_type = @2 and id = @3"));
            #endregion

            #region Leads
            // Header and lines come in one result: the left outer joins repeat the lead's columns
            // on each line row, ordered by sr_no, and a lead with no lines still gives one row
            // whose det_ and item columns are null. lead_stage_code is the stage's code_no,
            // returned beside its name.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_Lead, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name, (select m.code_no from mst_common m where m.id = h.lead_stage_id) as lead_stage_code, " +
                CommonName("h.lead_stage_id") + " as lead_stage_name, det.id as det_id, det.sr_no, det.item_id, i.name as item_name, i.code as item_code, i.group_id, " +
                " i.stock_unit_id, i.sub_item_applicable, i.serial_tracking, i.batch_wise_inventory, det.sub_item_id, (select x.name from mst_sub_item x where x.id = det.sub_item_id) as sub_item_name, " +
                " det.unit_id, (select x.name from mst_item_unit x where x.id = det.unit_id) as unit_name, det.qty, det.rate, det.amount, " +
                " det.attribute1_id, (select x.name from mst_item_attributes x where x.id = det.attribute1_id) as attribute1_name, " +
                " det.attribute2_id, (select x.name from mst_item_attributes x where x.id = det.attribute2_id) as attribute2_name, " +
                " det.attribute3_id, (select x.name from mst_item_attributes x where x.id = det.attribute3_id) as attribute3_name, " +
                " det.attribute4_id, (select x.name from mst_item_attributes x where x.id = det.attribute4_id) as attribute4_name, " +
                " det.attribute5_id, (select x.name from mst_item_attributes x where x.id = det.attribute5_id) as attribute5_name, det.remark as det_remark, " +
                " det.item_master_udf1, det.item_master_udf2, det.item_master_udf3, det.item_master_udf4, det.item_master_udf5 " +
                " from abcrm_tr_lead h left outer join abcrm_tr_lead_detail det on det.vid = h.id left outer join mst_item i on i.id = det.item_id " +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2 order by det.sr_no"));
            // The leads of a period (@2..@3; @4 those the user works on, on l).
            string lead_list = "select" + string.Format(CrmDocumentColumns, "{0}") + ", {0}.contact_id, " +
                " (case when p.id is not null then (case when ifnull(p.contact_person, '') <> '' then p.contact_person else p.name end) else c.name end) as contact_name, " +
                " (case when p.id is not null then p.phone else c.off_phone end) as contact_phone, (case when p.id is not null then p.email else c.off_email end) as contact_email, " +
                " {0}.description, {0}.expected_deal_value, {0}.expected_closure_date, {0}.lead_stage_id, " + CommonName("{0}.lead_stage_id") + " as lead_stage_name, " +
                " {0}.closure_reason_id, " + CommonName("{0}.closure_reason_id") + " as closure_reason_name, {0}.closure_reason_remark, {0}.source_id, " + CommonName("{0}.source_id") + " as source_name, " +
                " {0}.partner_id, " + ContactName("{0}.partner_id") + " as partner_name, {0}.owner_id, " + ContactName("{0}.owner_id") + " as owner_name, {0}.ref_no, {0}.from_source_id, " +
                " {0}.from_source_name, {0}.utm_source, {0}.utm_medium, {0}.utm_campaign, {0}.utm_creative, " +
                " (select sum(ld.amount) from abcrm_tr_lead_detail ld where ld.vid = {0}.id) as amount, " +
                " (select m.remark from abcrm_tr_communication m where m.contact_lead_id = {0}.id order by m.updated_at desc limit 1) as last_communication_remark, " +
                " (select m.updated_at from abcrm_tr_communication m where m.contact_lead_id = {0}.id order by m.updated_at desc limit 1) as last_communication_date " +
                " from abcrm_tr_lead {0} left outer join abcrm_mst_prospect p on p.id = {0}.contact_id left outer join abcrm_mst_contact c on c.id = {0}.contact_id ";
            // lead_list is built with string.Format(CrmDocumentColumns, "{0}"), which writes "{0}"
            // back in so the alias stays open, and each query then swaps it with Replace.
            // contact_name prefers the prospect: its contact_person when not empty, else its name,
            // and the contact's name is used only when no prospect has the id. For example, a
            // prospect whose contact_person is '' shows its own name. amount sums the lead's lines
            // and is null when it has none. Here a null document_status counts as 0, so a lead is
            // kept unless it is Cancelled.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageLead, new Query(lead_list.Replace("{0}", "l") +
                " where l.enterprise_id = @0 and l.company_id = @1 and l.vdate between @2 and @3 and ifnull(l.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " @4 order by l.vdate desc, l.num desc"));
            // Edit list: vtype @2, @3 the branch condition, period @4..@5, @6 the lead (on d).
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ABCRM_Lead, new Query(lead_list.Replace("{0}", "d") +
                " where d.enterprise_id = @0 and d.company_id = @1 and d.vtype = @2 @3 and d.vdate between @4 and @5 @6 order by d.vdate desc, d.num desc"));
            // Short list of non-cancelled leads, newest first and cut to max_records rows; name is
            // the lead's vno, and contact_name goes through ContactOrLead.
            m_ListGetSubQuery.Add(GetQuerySubType.fltABCRM_Lead, new Query(
                "select l.id as ID, l.vno as name, l.vdate, l.contact_id, " + ContactOrLead("l.contact_id") + " as contact_name, l.description, l.owner_id, " +
                ContactName("l.owner_id") + " as owner_name, l.branch_id from abcrm_tr_lead l where l.enterprise_id = @0 and l.company_id = @1 " +
                " and ifnull(l.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @2 order by l.vdate desc, l.num desc limit " + max_records));
            // The item lines of leads (parent; the lead's contact as its party) with what later
            // documents took of them: @2 the lead type, @3 the caller's conditions on parent and
            // parent_detail, @4 the document being made (its type) and @5 the document itself.
            string lead_lines = "select parent.*, " + ContactOrLead("parent.party_id") + " as party_name, (select x.name from mst_location x where x.id = parent.branch_id) as branch_name, " +
                " parent_detail.id as detail_id, parent_detail.sr_no, parent_detail.item_id, i.name as item_name, i.code as item_code, parent_detail.sub_item_id, " +
                " (select x.name from mst_sub_item x where x.id = parent_detail.sub_item_id) as sub_item_name, parent_detail.unit_id, (select x.name from mst_item_unit x where x.id = parent_detail.unit_id) as unit_name, " +
                " parent_detail.rate, parent_detail.attribute1_id, parent_detail.attribute2_id, parent_detail.attribute3_id, parent_detail.attribute4_id, parent_detail.attribute5_id, " +
                " parent_detail.item_master_udf1, parent_detail.item_master_udf2, parent_detail.item_master_udf3, parent_detail.item_master_udf4, parent_detail.item_master_udf5, " +
                " parent_detail.remark as det_remark, parent_detail.qty as det_qty, {0} as linked_qty, parent_detail.qty - {0} as qty, parent_detail.qty - {0} as balance_qty " +
                " from (select l.*, l.contact_id as party_id from abcrm_tr_lead l where l.company_id = @1) parent inner join abcrm_tr_lead_detail parent_detail on parent_detail.vid = parent.id " +
                " left outer join mst_item i on i.id = parent_detail.item_id where parent.enterprise_id = @0 and parent.vtype = @2 and ifnull(parent.document_status, 0) not in (" +
                (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ") @3 order by parent.vdate, parent.vno, parent_detail.sr_no";
            // lead_lines goes through string.Format with {0} as the linked quantity, so any
            // literal brace added to it must be doubled. Only leads of type @2 that are neither
            // Cancelled nor Close and have at least one line (inner join) are listed, with the
            // lead's contact_id standing as party_id. linked_qty counts only tr_linkage rows of
            // document type @4 and leaves out document @5 itself, so a document being edited does
            // not count its own earlier links: a line of qty 10 with 4 linked elsewhere gives qty
            // and balance_qty 6.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageLead, new Query(string.Format(lead_lines,
                "ifnull((select sum(x.qty) from tr_linkage x where x.company_id = parent_detail.company_id and x.parent_detail_id = parent_detail.id and x.vtype = @4 and x.vid <> @5), 0)")));
            // Counts every link of the line, whatever document or type made it: a line of 10 with
            // links of 3 and 7 gives a balance of 0, and links that add up to more than qty give a
            // negative balance.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageLead_FullDocument, new Query(string.Format(lead_lines,
                "ifnull((select sum(x.qty) from tr_linkage x where x.company_id = parent_detail.company_id and x.parent_detail_id = parent_detail.id), 0)")));
            // The print of leads (@2 the quoted ids).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_CRMLead, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as location_name, " + ContactOrLead("h.contact_id") + " as contact_name, " +
                " p.contact_person, p.address, p.phone, p.email, p.gst, " + CommonName("h.lead_stage_id") + " as lead_stage_name, " + CommonName("h.source_id") + " as source_name, " +
                ContactName("h.owner_id") + " as owner_name, det.id as detail_id, det.sr_no, det.item_id, i.name as item_name, i.code as item_code, " +
                " (select x.name from mst_item_unit x where x.id = det.unit_id) as unit_name, det.qty, det.rate, det.amount, det.remark as det_remark " +
                " from abcrm_tr_lead h left outer join abcrm_mst_prospect p on p.id = h.contact_id left outer join abcrm_tr_lead_detail det on det.vid = h.id " +
                " left outer join mst_item i on i.id = det.item_id where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vno, det.sr_no"));
            // Prints the contacts listed in @2, the id list text placed inside in (...); a null
            // contact_type is read as 0 before it is named.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_abCRM_ManageContact, new Query(
                "select c.*, " + GetEnumCaseQuery(typeof(ABCRM_ContactType), "ifnull(c.contact_type, 0)") + " as contact_type_name from abcrm_mst_contact c " +
                " where c.enterprise_id = @0 and c.company_id = @1 and c.id in (@2) order by c.name"));
            #endregion

            #region Tasks and appointments
            // task_columns and task_extra go through string.Format with the alias, unlike the lead
            // and ticket texts, which use Replace, so a literal brace added to them would have to
            // be doubled. related_to_name uses ContactOrLead, so a task can hang on a contact, a
            // prospect or a lead, and a null status is named as 0.
            string task_columns = ", {0}.title, {0}.description, {0}.task_type_id, " + CommonName("{0}.task_type_id") + " as task_type_name, {0}.start_datetime, {0}.due_datetime, " +
                " {0}.priority, {0}.owner_id, " + ContactName("{0}.owner_id") + " as owner_name, {0}.related_to_id, " + ContactOrLead("{0}.related_to_id") + " as related_to_name, " +
                " {0}.related_to_type, {0}.status, " + GetEnumCaseQuery(typeof(ABTaskStatus), "ifnull({0}.status, 0)") + " as status_name ";
            // Project, site, stage and activity columns belong to tasks only: task queries add
            // this text and appointment queries do not, just as SaveEtABCRMTask writes these four
            // columns and SaveEtABCRMAppointment leaves them out. stage_id comes back without a
            // name.
            string task_extra = ", {0}.project_id, (select x.name from mst_work_project x where x.id = {0}.project_id) as project_name, {0}.site_id, " +
                " (select x.name from mst_work_site x where x.id = {0}.site_id) as site_name, {0}.stage_id, {0}.activity_id, " +
                " (select x.name from mst_work_activity x where x.id = {0}.activity_id) as activity_name ";
            // The whole task row with its branch name; @2 is the id.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_Task, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name from abcrm_tr_task h where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2"));
            // The same as the task display, against abcrm_tr_appointment.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_Appointment, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name from abcrm_tr_appointment h where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2"));
            // Tasks and appointments of a period (@2..@3) that start in it or are still open
            // (@4 those the user works on).
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageTask, new Query(
                "select" + string.Format(CrmDocumentColumns, "t") + string.Format(task_columns, "t") + string.Format(task_extra, "t") + " from abcrm_tr_task t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and ifnull(t.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (t.vdate between @2 and @3 or t.start_datetime between @2 and @3) @4 order by t.start_datetime desc, t.vdate desc"));
            // Matches ABCRM_ManageTask without task_extra: an appointment dated before the period
            // still shows when it starts within @2..@3, and cancelled ones are left out.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageAppointment, new Query(
                "select" + string.Format(CrmDocumentColumns, "ap") + string.Format(task_columns, "ap") + " from abcrm_tr_appointment ap " +
                " where ap.enterprise_id = @0 and ap.company_id = @1 and ifnull(ap.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (ap.vdate between @2 and @3 or ap.start_datetime between @2 and @3) @4 order by ap.start_datetime desc, ap.vdate desc"));
            // Edit lists: vtype @2, @3 the branch condition, period @4..@5, @6 the document (on t).
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ABCRM_Task, new Query(
                "select" + string.Format(CrmDocumentColumns, "t") + string.Format(task_columns, "t") + string.Format(task_extra, "t") + " from abcrm_tr_task t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 @3 and t.vdate between @4 and @5 @6 order by t.vdate desc, t.num desc"));
            // The same shape as the task edit list, again without task_extra; neither edit list
            // leaves out cancelled documents.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ABCRM_Appointment, new Query(
                "select" + string.Format(CrmDocumentColumns, "t") + string.Format(task_columns, "t") + " from abcrm_tr_appointment t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 @3 and t.vdate between @4 and @5 @6 order by t.vdate desc, t.num desc"));
            #endregion

            #region Customer care tickets
            // ticket_names names the customer through ContactOrLead, but off_phone and off_email
            // come only from abcrm_mst_contact, so they are null when the customer is a prospect
            // or a lead. status_code is the status's code_no, returned beside its name.
            string ticket_names = ", " + ContactOrLead("{0}.customer_id") + " as customer_name, (select k.off_phone from abcrm_mst_contact k where k.id = {0}.customer_id) as off_phone, " +
                " (select k.off_email from abcrm_mst_contact k where k.id = {0}.customer_id) as off_email, " + CommonName("{0}.category_id") + " as category_name, " +
                CommonName("{0}.sub_category_id") + " as sub_category_name, (select x.name from mst_item_group x where x.id = {0}.product_group_id) as product_group_name, " +
                ContactName("{0}.owner_id") + " as owner_name, (select m.code_no from mst_common m where m.id = {0}.status_id) as status_code, " +
                CommonName("{0}.status_id") + " as status_name, (select x.name from mst_work_project x where x.id = {0}.project_id) as project_name, " +
                " (select x.vno from tr_order x where x.id = {0}.work_order_id) as work_order_name, (select x.name from mst_work_site x where x.id = {0}.site_id) as site_name ";
            // ticket_columns takes in ticket_names, so one Replace on it fills the alias in both
            // texts.
            string ticket_columns = ", {0}.customer_id, {0}.subject, {0}.description, {0}.urgency, {0}.category_id, {0}.sub_category_id, {0}.product_group_id, {0}.owner_id, " +
                " {0}.status_id, {0}.project_id, {0}.work_order_id, {0}.site_id" + ticket_names;
            // The display takes h.* and adds only ticket_names, since the ids are already in the
            // row.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_Display_CustomerCareTicket, new Query(
                "select h.*" + ticket_names.Replace("{0}", "h") + ", (select x.name from mst_location x where x.id = h.branch_id) as branch_name " +
                " from abcrm_tr_customer_care_ticket h where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2"));
            // The tickets of a period (@2..@3) of the user (@4 the user's phone, empty for an admin): those they work
            // on, or all when the user is no CRM contact.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageCustomerCareTicket, new Query(
                "select" + string.Format(CrmDocumentColumns, "t") + ticket_columns.Replace("{0}", "t") + " from abcrm_tr_customer_care_ticket t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.vdate between @2 and @3 and ifnull(t.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (ifnull(@4, '') = '' or not exists (select 1 from abcrm_mst_contact k where k.company_id = t.company_id and k.off_phone = @4) " +
                " or exists (select 1 from abcrm_collaborators cb inner join abcrm_mst_contact k on k.id = cb.contact_id where cb.vid = t.id and k.off_phone = @4)) " +
                " order by t.vdate desc, t.num desc"));
            // A customer's tickets (@2 the customer id) over all dates, newest first; only
            // Cancelled ones are left out, and no user condition applies.
            m_ListGetSubQuery.Add(GetQuerySubType.ABCRM_ManageCustomerCareTicketForCustomer, new Query(
                "select" + string.Format(CrmDocumentColumns, "t") + ticket_columns.Replace("{0}", "t") + " from abcrm_tr_customer_care_ticket t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.customer_id = @2 and ifnull(t.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " order by t.vdate desc, t.num desc"));
            #endregion

            #region Customer complaints
            // A complaint master hangs under a category: parent_id points at
            // mst_complaint_category, whose name comes back as parent_name.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayComplaintMaster, new Query(
                "select c.id, c.name, c.parent_id, (select x.name from mst_complaint_category x where x.id = c.parent_id) as parent_name, c.inactive " +
                " from mst_complaint_master c where c.enterprise_id = @0 and c.company_id = @1 and c.id = @2"));
            // @2 is the category id.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayComplaintCategory, new Query(
                "select c.id, c.name, c.inactive from mst_complaint_category c where c.enterprise_id = @0 and c.company_id = @1 and c.id = @2"));
            // Edit list with parent names; @2 is a condition fragment appended after the company
            // test.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ComplaintMaster, new Query(
                "select c.id, c.name, c.parent_id, (select x.name from mst_complaint_category x where x.id = c.parent_id) as parent_name, c.inactive, c.updated_at " +
                " from mst_complaint_master c where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.name"));
            // Edit list of categories, in the same form.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ComplaintCategory, new Query(
                "select c.id, c.name, c.inactive, c.updated_at from mst_complaint_category c where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.name"));
            // Active masters only, with a null inactive counted as active, each with its category
            // name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltComplaintMaster, new Query(
                "select C.id as ID, C.name, C.parent_id, (select x.name from mst_complaint_category x where x.id = C.parent_id) as parent_name from mst_complaint_master C " +
                " where C.enterprise_id = @0 and C.company_id = @1 and ifnull(C.inactive, 0) = 0 @2 order by C.name"));
            // Active categories only, ordered by name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltComplaintCategory, new Query(
                "select C.id as ID, C.name from mst_complaint_category C where C.enterprise_id = @0 and C.company_id = @1 and ifnull(C.inactive, 0) = 0 @2 order by C.name"));
            // Complaint ends on the company test, so each use appends either "and ..." or a
            // fragment @2 that is empty or starts with and. The customer is named from mst_party,
            // not from the CRM contacts, and the sub-category from mst_complaint_master.
            const string Complaint = "select c.*, (select x.name from mst_party x where x.id = c.customer_id) as customer_name, " +
                " (select x.name from mst_complaint_category x where x.id = c.category_id) as category_name, (select x.name from mst_complaint_master x where x.id = c.sub_category_id) as sub_category_name " +
                " from tr_customer_complaint c where c.enterprise_id = @0 and c.company_id = @1 ";
            // One complaint, with @2 its id.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayCustomerComplaint, new Query(Complaint + " and c.id = @2"));
            // @2 is the caller's whole filter, and rows come newest first.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_CustomerComplaint, new Query(Complaint + " @2 order by c.vdate desc, c.num desc"));
            // The register of the period @2..@3 in date and number order, oldest first; @4 adds
            // further conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.CustomerComplaint_Register, new Query(Complaint + " and c.vdate between @2 and @3 @4 order by c.vdate, c.num"));
            // Takes the highest num over all complaints of the company, whatever their date or
            // type, and gives 0 when there are none: nums 1 to 7 give 7, and an empty table gives
            // 0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCustomerComplaintNumber, new Query(
                "select ifnull(max(num), 0) as max_num from tr_customer_complaint where enterprise_id = @0 and company_id = @1"));
            #endregion
        }

        /// <summary>
        /// Registers the write queries under their SetQuerySubType keys, built once when this runs.
        /// </summary>
        static void PopulateSetCRM()
        {
            #region Targets: templates (master_type the sales target or scheme menu) and the targets allocated under them
            // Template writes go through UpsertText with id = @0 as the row test; the column list
            // takes in is_branch_specific and branch_id, which fltTargetTemplate does not return.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_TargetTemplate, new Query(UpsertText("mst_target_template", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, target_for, common_target_for_all, target_on, target_of, " +
                "periodicity, fix_slab, incentive_calculation, is_branch_specific, branch_id", "enterprise_id", "company_id")));
            // Allocations of a template (@2 the menu, @3 the template, @4 the caller's filter) go before they are written again.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTargetAllocation, new Query(
                "delete from tr_target_allocation where enterprise_id = @0 and company_id = @1 and vtype = @2 and template_id = @3 @4"));
            // An insert only: each allocation is a row per target, period and slab (for_year,
            // period_index, slab_index), so the existing rows must be removed with
            // DeleteTargetAllocation first, or the same period would be held twice.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTargetAllocation, new Query(InsertText("tr_target_allocation",
                "id, updated_at, enterprise_id, company_id, vtype, template_id, target_for_id, target_on_id, for_year, period_index, from_date, to_date, target, incentive, slab_index")));
            #endregion

            #region Prospects, communications and actions
            // The prospect's full row, with bank, social and udf columns; code is stored together
            // with its parts code_prefix and code_no.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveABCRM_ProspectCustomer, new Query(UpsertText("abcrm_mst_prospect", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, contact_person, address, country, state_id, city_id, pin, phone, email, " +
                "longitude, latitude, gst, cin, pan, bank_name, bank_branch, bank_account_no, bank_rtgs_no, image, master_type, website, facebook, skype, twitter, linkedin, " +
                "turn_over, no_of_employee, category_id, udf1, udf2, udf3, udf4, udf5, inactive", "enterprise_id", "company_id")));
            // The row written here is what the contact and lead lists read back as their last
            // communication, since they take the newest row by updated_at for the same
            // contact_lead_id. stage_id and closure_reason_id are kept with the communication.
            m_ListSetSubQuery.Add(SetQuerySubType.ABCRM_Add_Communication, new Query(InsertText("abcrm_tr_communication",
                "id, updated_at, enterprise_id, company_id, contact_lead_id, source_type, mode, status, not_connected_raeson, remark, stage_id, closure_reason_id")));
            // An action on a task or appointment; task_appointment_id is the key that
            // Delete_ABCRM_Task and Delete_ABCRM_Appointment clear before the document itself.
            m_ListSetSubQuery.Add(SetQuerySubType.ABCRM_Add_TaskAction, new Query(InsertText("abcrm_tr_action",
                "id, updated_at, enterprise_id, company_id, task_appointment_id, source_type, remark, status, stage_id, closure_reason_id")));
            // A ticket action keeps its status_id, and Delete_ABCRM_CustomerCareTicket clears
            // these rows by ticket_id.
            m_ListSetSubQuery.Add(SetQuerySubType.ABCRM_AddCustomerCareTicket_Action, new Query(InsertText("abcrm_tr_customer_care_ticket_action",
                "id, updated_at, enterprise_id, company_id, ticket_id, remark, status_id")));
            #endregion

            #region Documents
            // Only company @1 and lead @2 bound the delete; it clears all lines before
            // SaveEtABCRMLeadDetail inserts the lead's lines anew, so running the inserts without
            // it would leave the old lines beside the new.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteABCRMLeadDetail, new Query("delete from abcrm_tr_lead_detail where company_id = @1 and vid = @2"));
            // The lead header; vno is stored with its parts prefix, num and suffix, and the stage,
            // reason, source, partner and owner are stored as ids that the reads name.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtABCRMLead, new Query(UpsertText("abcrm_tr_lead", "id = @0",
                "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, contact_id, description, expected_deal_value, " +
                "expected_closure_date, lead_stage_id, closure_reason_id, closure_reason_remark, source_id, partner_id, owner_id, utm_source, utm_medium, utm_campaign, " +
                "utm_creative, approval_status, from_source_id, from_source_name, ref_no", "enterprise_id", "company_id")));
            // Each line carries vid, the lead's id, which the display, the linkage reads and the
            // deletes all join on; amount is stored as given, and the lead list's amount is the
            // sum of these.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtABCRMLeadDetail, new Query(InsertText("abcrm_tr_lead_detail",
                "id, updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, item_id, unit_id, qty, rate, amount, sub_item_id, attribute1_id, attribute2_id, " +
                "attribute3_id, attribute4_id, attribute5_id, remark, item_master_udf1, item_master_udf2, item_master_udf3, item_master_udf4, item_master_udf5")));
            // The ticket header: status_id and the category ids are mst_common rows, and owner_id
            // is a contact.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtABCRMCustomerCareTicket, new Query(UpsertText("abcrm_tr_customer_care_ticket", "id = @0",
                "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, customer_id, subject, description, urgency, category_id, " +
                "sub_category_id, product_group_id, owner_id, status_id, approval_status, project_id, work_order_id, site_id", "enterprise_id", "company_id")));
            // Shared by tasks and appointments; only tasks add the project columns.
            const string TaskColumns = "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, title, description, task_type_id, " +
                "start_datetime, due_datetime, priority, owner_id, related_to_id, related_to_type, approval_status, status";
            // Tasks add project_id, site_id, stage_id and activity_id to TaskColumns.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtABCRMTask, new Query(UpsertText("abcrm_tr_task", "id = @0",
                TaskColumns + ", project_id, site_id, stage_id, activity_id", "enterprise_id", "company_id")));
            // The installation tasks a sales document made (related_to_id: the document), replaced when it is edited.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTaskFromInstallation, new Query("delete from abcrm_tr_task where enterprise_id = @0 and company_id = @1 and related_to_id = @2"));
            // Appointments are written with TaskColumns alone.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtABCRMAppointment, new Query(UpsertText("abcrm_tr_appointment", "id = @0", TaskColumns, "enterprise_id", "company_id")));
            // The contacts on a document (@2) are written again on each save.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCollaborators, new Query("delete from abcrm_collaborators where company_id = @1 and vid = @2"));
            // One row per contact on document vid, with its type and vtype; because this only
            // inserts, DeleteCollaborators must run first on each save.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCollaborators, new Query(InsertText("abcrm_collaborators",
                "id, updated_at, enterprise_id, company_id, vtype, vid, contact_id, type")));
            #endregion

            #region Deletes (@2 the id): a document with its lines, actions and collaborators
            // Three statements in one text run in this order: actions, then collaborators, then
            // the task. Only the last one tests enterprise @0; the first two match on company and
            // id.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ABCRM_Task, new Query("delete from abcrm_tr_action where company_id = @1 and task_appointment_id = @2; " +
                "delete from abcrm_collaborators where company_id = @1 and vid = @2; delete from abcrm_tr_task where enterprise_id = @0 and company_id = @1 and id = @2"));
            // The same three steps for an appointment.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ABCRM_Appointment, new Query("delete from abcrm_tr_action where company_id = @1 and task_appointment_id = @2; " +
                "delete from abcrm_collaborators where company_id = @1 and vid = @2; delete from abcrm_tr_appointment where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Lines, then collaborators, then the lead header.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ABCRM_Lead, new Query("delete from abcrm_tr_lead_detail where company_id = @1 and vid = @2; " +
                "delete from abcrm_collaborators where company_id = @1 and vid = @2; delete from abcrm_tr_lead where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Two steps: the ticket's actions first, then the ticket.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ABCRM_CustomerCareTicket, new Query("delete from abcrm_tr_customer_care_ticket_action where company_id = @1 and ticket_id = @2; " +
                "delete from abcrm_tr_customer_care_ticket where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Removes only the contact row.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteABCRM_Contact, new Query("delete from abcrm_mst_contact where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Removes only the prospect row.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteABCRM_ProspectCustomer, new Query("delete from abcrm_mst_prospect where enterprise_id = @0 and company_id = @1 and id = @2"));
            #endregion

            #region Customer complaints
            // A master keeps parent_id, the category it belongs to.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveComplaintMaster, new Query(UpsertText("mst_complaint_master", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type, parent_id", "enterprise_id", "company_id")));
            // Categories have no parent column.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveComplaintCategory, new Query(UpsertText("mst_complaint_category", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, master_type", "enterprise_id", "company_id")));
            // Complaints are stored with num and vno, num being the column
            // GetCustomerComplaintNumber takes the max of, and with both order_id and order_no.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_CustomerComplaint, new Query(UpsertText("tr_customer_complaint", "id = @0",
                "id, updated_at, enterprise_id, company_id, vno, num, vdate, vtype, customer_id, order_id, order_no, category_id, sub_category_id, remark, status",
                "enterprise_id", "company_id")));
            #endregion
        }
    }
}
