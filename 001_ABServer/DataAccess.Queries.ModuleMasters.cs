/*
 * Registers the SQL text for a few small module masters under their query kinds, reads in the get
 * list and writes in the set list. Reads are held to an enterprise (@0) and a set of companies
 * (@company_ids). Several of them take @2 or @3 as condition text spliced into the where clause
 * rather than as a value.
 */
namespace ABServer
{
    /// <summary>
    /// Small masters of single modules: job card service items (of a customer), timesheet
    /// attributes, investments (shares and the like) and the check of a POS customer's mobile.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetModuleMasters()
        {
            // One service item by id (@2) with all its columns, customer_id repeated as party_id
            // and the party's name looked up; a missing customer leaves party_name null.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_JobcardServiceItem, new Query(
                "select J.*, J.customer_id as party_id, (select p.name from mst_party p where p.id = J.customer_id) as party_name from mst_jobcard_service_item J " +
                " where J.enterprise_id = @0 and J.company_id in (@company_ids) and J.id = @2"));
            // @2 follows the company filter with no "and" of its own, so the caller passes a whole
            // condition that begins with "and", or nothing to list every item of the companies.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_JobcardServiceItem, new Query(
                "select J.id, J.code, J.name, (select p.name from mst_party p where p.id = J.customer_id) as party_name, J.description1, J.updated_at from mst_jobcard_service_item J " +
                " where J.enterprise_id = @0 and J.company_id in (@company_ids) @2 order by J.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltJobcardServiceItem, new Query(
                "select id as ID, name, code, customer_id as party_id, description1 from mst_jobcard_service_item where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));

            // The values of a timesheet attribute (@2: its number), @3 the one asked for, @4 the
            // inactive condition, @5 the companies.
            m_ListGetSubQuery.Add(GetQuerySubType.fltTimesheetAttributes, new Query(
                "select id as ID, name, code, inactive from mst_timesheet_attributes where enterprise_id = @0 and company_id in (@5) and sequence = @2 @3 @4 order by name"));

            m_ListGetSubQuery.Add(GetQuerySubType.DisplayInvestment, new Query(
                "select id, name, code, code_no, type, inactive from mst_investment where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Two caller conditions, @2 and @3, are spliced in the same way, and the id comes back
            // as ID.
            m_ListGetSubQuery.Add(GetQuerySubType.fltInvestment, new Query(
                "select id as ID, name, code, type, inactive from mst_investment where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // A POS customer with the mobile number given (@2).
            m_ListGetSubQuery.Add(GetQuerySubType.IsPOSCustomerExistForMobile, new Query(
                "select id, name from mst_pos_customer where enterprise_id = @0 and company_id = @1 and ifnull(@2, '') <> '' and right(phone, 10) = right(@2, 10) limit 1"));
        }

        static void PopulateSetModuleMasters()
        {
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_JobcardServiceItem, new Query(UpsertText("mst_jobcard_service_item", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, customer_id, description1, description2, description3, description4, description5",
                "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_JobcardServiceItem, new Query(MergeText("mst_jobcard_service_item")));
            // Unlike the reads, this delete is held to a single company (@1), so a value stored
            // under another company of the list is left in place.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_TimesheetAttribute, new Query(
                "delete from mst_timesheet_attributes where enterprise_id = @0 and company_id = @1 and id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveInvestmentMaster, new Query(UpsertText("mst_investment", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, type, code, code_no, inactive, master_type", "enterprise_id", "company_id")));
        }
    }
}
