using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Linkage: the lines of earlier documents (orders, challans, estimates, invoices, requisitions, inter-branch issues)
    /// still open for a later document made from them, line by line (GetLinkage); the quantity a
    /// later document took is in tr_linkage (a cancellation writes the taken quantity back negative).
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// The open lines of parents of a type (GetLinkage*): @0 enterprise_id, @1 company_id, @2 the
        /// parent's vtype, @3 the caller's conditions on parent (header) and parent_detail (line),
        /// @4 the current vtype, @5 the document being entered (its own links don't count).
        /// </summary>
        static string LinkageLinesText(string header, string detail, bool reference = true)
        {
            return "select parent.id as parent_vid, parent.vno as parent_vno, parent.vdate as parent_vdate, parent.vtype as parent_vtype, " +
                (reference ? "parent.ref_no as parent_refno, parent.ref_date as parent_refdate, " : "'' as parent_refno, null as parent_refdate, ") +
                " parent.branch_id, parent.party_id, (select x.name from mst_party x where x.id = parent.party_id) as party_name, " +
                " parent_detail.id as parent_detail_id, parent_detail.id as detail_id, parent_detail.sr_no, parent_detail.item_id, mst_item.name as item_name, mst_item.code as item_code, " +
                " parent_detail.sub_item_id, parent_detail.unit_id, (select u.name from mst_item_unit u where u.id = parent_detail.unit_id) as unit_name, " +
                " parent_detail.qty, parent_detail.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = parent_detail.company_id " +
                " and " + LinkVtype("@4") + " and l.parent_detail_id = parent_detail.id and l.vid <> @5), 0) as balance_qty, " +
                " parent_detail.rate, parent_detail.amount, parent_detail.tax_id, parent_detail.tax_rate, parent_detail.taxable, parent_detail.remark " +
                " from " + header + " parent inner join " + detail + " parent_detail on parent_detail.vid = parent.id " +
                " left outer join mst_item on mst_item.id = parent_detail.item_id " +
                " where parent.enterprise_id = @0 and parent.company_id = @1 and parent.vtype = @2 " +
                " and ifnull(parent.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ") @3 " +
                " order by parent.vdate, parent.vno, parent_detail.sr_no";
        }

        static void PopulateGetLinkage()
        {
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageOrder, new Query(LinkageLinesText("tr_order", "tr_order_detail")));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageDispatch, new Query(LinkageLinesText("tr_delivery", "tr_delivery_detail")));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageEstimate, new Query(LinkageLinesText("tr_estimate", "tr_estimate_detail")));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageInvoice, new Query(LinkageLinesText("tr_invoice", "tr_invoice_detail")));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageRequisition, new Query(LinkageLinesText("tr_requisition", "tr_requisition_detail", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLinkageInterBranchIssue, new Query(LinkageLinesText("tr_interbranch", "tr_interbranch_detail")));
        }
    }
}
