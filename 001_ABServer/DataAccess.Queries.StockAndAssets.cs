using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Documents (continued): physical stock counts, fixed assets (opening, numbers, holders,
    /// depreciation), bills of material, job work and production floor documents still open,
    /// opening changes to sync, TDS for the Express TDS service, barcode and item rates changed by
    /// documents, certificates of tax withheld by customers, the closing of an accounting period,
    /// GST balances to set off, item lookups by barcode, batch, serial and jewellery tag, the
    /// cashew processing documents, POS orders to manage, tenders to settle, dues of parties and
    /// the deletes of marketplace documents.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>An id parameter left empty (NULL, '' or the empty GUID).</summary>
        static string NoGuid(string param)
        {
            return "ifnull(" + param + ", '') in ('', '" + NoId + "')";
        }

        /// <summary>
        /// The name of an attribute of a fixed asset (mst_fixed_asset_attributes) for each of the
        /// five attribute columns of alias.
        /// </summary>
        static string AssetAttributeNames(string alias)
        {
            return string.Join(", ", Enumerable.Range(1, 5).Select(i => alias + ".attribute" + i + "_id, (select x.name from mst_fixed_asset_attributes x where x.id = " +
                alias + ".attribute" + i + "_id) as attribute" + i + "_name"));
        }

        // The latest holder row of the asset number of alias.
        static string LatestHandPosition(string alias)
        {
            return "(select hp.id from et_asset_hand_position hp where hp.company_id = " + alias + ".company_id and hp.asset_no = " + alias + ".asset_no and ifnull(hp.cancel_flag, 0) = 0 " +
                " order by hp.vdate desc, hp.updated_at desc limit 1)";
        }

        const string PhysicalStockColumns = "id, updated_at, enterprise_id, company_id, master_id, description, location_id, warehouse_id, master_type, as_on, item_id, " +
            "sub_item_id, serial_no, qty, pack_qty, gpack_qty";
        const string AssetDetailColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, vno, vdate, asset_no, asset_prefix, asset_num, asset_item_id, cost, " +
            "opening_depreciation, depreciation_month, branch_id, bill_no, bill_date, vendor_id";
        const string AssetHandColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, vno, vdate, asset_no, asset_item_id, attribute1_id, attribute2_id, " +
            "attribute3_id, attribute4_id, attribute5_id";
        const string AssetDepreciationColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, asset_no, asset_item_id, amount, dated";
        const string ExtraCostColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, vdate, detail_id, item_id, gl_id, po_detail_id, amount, debit_credit";
        const string WithholdCertificateColumns = "id, updated_at, enterprise_id, company_id, party_id, receipt_id, receipt_date, bill_id, certificate_no, certificate_date, " +
            "certificate_amount";
        const string BarcodeRateLogColumns = "id, updated_at, enterprise_id, company_id, user_id, barcode, item_id, attrib_id_1, attrib_id_2, attrib_id_3, attrib_id_4, " +
            "attrib_id_5, old_sales_rate, new_sales_rate";

        // The cashew processing documents: table, the columns of the save in the callers' order.
        const string CashewHead = "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, parent_detail_id, ";
        static readonly string[][] CashewDocuments = {
            new[] { "Planning", "pbp_rcn_tr_prod_plan", CashewHead + "planned_qty, project_out_turn_cutting, cutting_section_pcs, peeling_section_pcs, husk_percentage, shortage, " +
                "whites_percentage, project_out_turn_final, approval_status, remark, item_id" },
            new[] { "Boiling", "pbp_rcn_tr_prod_boil", CashewHead + "lot_qty, output_qty, open_rcn_per, approval_status, remark, item_id, boiler_id" },
            new[] { "Cutting", "pbp_rcn_tr_prod_cutting", CashewHead + "issue_qty, opening_uncut, opening_unscoop, whole_qty, split_qty, uncut_qty, unscoop_qty, " +
                "rejection_qty, total_kernal_output, shell_qty, net_lot_qty, kernel_per, lbs, boys, ladies, approval_status, remark, item_id, grn_detail_id, ladies2, boiler_id" },
            new[] { "HumidityBorma", "pbp_rcn_tr_prod_humidity", CashewHead + "item_id, grn_detail_id, whole_qty, split_qty, whole_input, whole_output, whole_shortage, " +
                "whole_shortage_per, split_input, split_output, split_shortage, split_shortage_per, approval_status, remark, lot_id" },
            new[] { "Peeling", "pbp_rcn_tr_prod_peeling", CashewHead + "item_id, grn_detail_id, lot_id, whole_input, whole_whole, whole_whole_per, whole_split, " +
                "whole_split_per, whole_chura, whole_chura_per, whole_husk, whole_husk_per, split_input, split_split, split_split_per, split_chura, split_chura_per, " +
                "split_husk, split_husk_per, approval_status, remark" },
            new[] { "NanoGrading", "pbp_rcn_tr_prod_grading", CashewHead + "item_id, grn_detail_id, lot_id, whole_input, bin1_qty, bin1_per, bin2_qty, bin2_per, bin3_qty, " +
                "bin3_per, bin4_qty, bin4_per, bin5_qty, bin5_per, bin6_qty, bin6_per, bin7_qty, bin7_per, bin8_qty, bin8_per, split_qty, split_per, chura_qty, chura_per, " +
                "husk_qty, husk_per, loss_qty, loss_per, approval_status, remark" } };

        // Document types of job work: material sent to a job worker and material received back.
        static readonly string JobworkIssueTypes = string.Join(", ", new[] { AbMenuMaster.AbJobWorkIssue, AbMenuMaster.JobWorkChallanIssue,
            AbMenuMaster.external_job_order_issue, AbMenuMaster.tr_job_order_outward }.Select(v => ((int)v).ToString()));
        static readonly string JobworkReceiptTypes = string.Join(", ", new[] { AbMenuMaster.JOBWORK_RECEIVE, AbMenuMaster.JobWorkChallanReceipt,
            AbMenuMaster.external_job_order_receipt, AbMenuMaster.tr_job_order_inward }.Select(v => ((int)v).ToString()));

        // A signed quantity of a stock row (receipt +, issue -).
        const string SignedQty = "(case when s.ri_tag = 0 then s.qty else -s.qty end)";

        static void PopulateGetStockAndAssets()
        {
            PopulateGetBankAndJobcards();
            #region Physical stock taking
            // A count as its display reads it (@2 the count, master_id): the header fields with the
            // names of location and warehouse, one row per item counted (det_id the row).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayPhysicalStockTaking, new Query(
                "select p.master_id, p.description, p.location_id, (select x.name from mst_location x where x.id = p.location_id) as location_name, p.warehouse_id, " +
                " (select x.name from mst_warehouse x where x.id = p.warehouse_id) as warehouse_name, p.as_on, p.master_type, p.id as det_id, p.item_id, i.name as item_name, " +
                " i.code as item_code, p.sub_item_id, (select x.name from mst_sub_item x where x.id = p.sub_item_id) as sub_item_name, p.serial_no, p.qty, p.pack_qty, p.gpack_qty " +
                " from tr_physical_stock p left outer join mst_item i on i.id = p.item_id where p.enterprise_id = @0 and p.company_id = @1 and p.master_id = @2 order by i.name, p.serial_no"));
            // The counts (@2 the caller's conditions on p: its master type, a count). The save keeps
            // a count under WarehouseStockSIR, the edit list asks for FormPhysicalStockTaking:
            // both name the same counts.
            const string physical_counts = "(select s.id, s.enterprise_id, s.company_id, s.master_id, s.description, s.location_id, s.warehouse_id, s.as_on, s.item_id, s.qty, " +
                " s.updated_at, (case when s.master_type = {0} then {1} else s.master_type end) as master_type from tr_physical_stock s) p";
            string counts = string.Format(physical_counts, (int)AbMenuMaster.WarehouseStockSIR, (int)AbMenuMaster.FormPhysicalStockTaking);
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PhysicalStockTaking, new Query(
                "select p.master_id as id, p.master_id, max(p.description) as description, max(p.as_on) as as_on, max(p.location_id) as location_id, " +
                " (select x.name from mst_location x where x.id = max(p.location_id)) as location_name, max(p.warehouse_id) as warehouse_id, " +
                " (select x.name from mst_warehouse x where x.id = max(p.warehouse_id)) as warehouse_name, count(*) as item_count, sum(p.qty) as qty, max(p.updated_at) as updated_at " +
                " from " + counts + " where p.enterprise_id = @0 and p.company_id = @1 @2 group by p.master_id order by as_on desc, description"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltPhysicalStockTaking, new Query(
                "select p.master_id as ID, max(p.description) as name, max(p.as_on) as as_on, max(p.location_id) as location_id, max(p.warehouse_id) as warehouse_id " +
                " from tr_physical_stock p where p.enterprise_id = @0 and p.company_id = @1 @2 group by p.master_id order by as_on desc, name"));
            #endregion

            #region Fixed assets
            // The opening assets (@2 the branch on det): number, item, cost, depreciation to start
            // from and months left, purchase, vendor and the holder's attributes.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFixedAssetOpeningStock, new Query(
                "select det.id, det.vid, det.branch_id, det.asset_no as asset_code, det.asset_prefix, det.asset_num, det.item_id as asset_item_id, i.name as asset_item_name, " +
                " i.code as asset_item_code, det.cost, det.opening_depreciation as opening_dep, det.depreciation_month as bal_dep_month, det.bill_no as purchase_no, " +
                " det.bill_date as purchase_date, det.vendor_id, (select x.name from mst_party x where x.id = det.vendor_id) as vendor_name, " + AssetAttributeNames("h") +
                " from et_asset_detail det left outer join mst_item i on i.id = det.item_id left outer join et_asset_hand_position h on h.id = det.id " +
                " where det.enterprise_id = @0 and det.company_id = @1 and det.vtype = " + (int)AbMenuMaster.EntryFixedAssetOpeningStock + " @2 order by det.asset_no"));
            // The prefix of new asset numbers of an asset item (@2: its own barcode prefix, else its
            // code) and the last number given under it.
            m_ListGetSubQuery.Add(GetQuerySubType.GenerateAssetNo, new Query(
                "select x.prefix, ifnull((select max(a.asset_num) from et_asset_detail a where a.company_id = @1 and ifnull(a.asset_prefix, '') = x.prefix), 0) as max_num " +
                " from (select ifnull(nullif(i.barcode_prefix, ''), ifnull(i.code, '')) as prefix from mst_item i where i.id = @2) x"));
            // Who or where holds an asset now (@2 the asset number): its latest holder row.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAssetInfo, new Query(
                "select h.asset_no, h.item_id as asset_item_id, h.vdate, " + AssetAttributeNames("h") + " from et_asset_hand_position h " +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.asset_no = @2 and ifnull(h.cancel_flag, 0) = 0 order by h.vdate desc, h.updated_at desc limit 1"));
            // The assets not yet taken back into inventory, each by its item and number (@2 the
            // caller's condition on item_id, @3 on the id of the asset-to-inventory documents: the
            // one being edited is left out).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingAssetNo, new Query(
                "select x.* from (select a.id as asset_id, a.asset_no, a.asset_no as name, a.item_id, i.name as item_name, i.code as item_code, a.cost, " +
                " a.opening_depreciation, a.depreciation_month, a.branch_id, a.vdate, " + AssetAttributeNames("h") + " from et_asset_detail a " +
                " left outer join mst_item i on i.id = a.item_id left outer join et_asset_hand_position h on h.id = " + LatestHandPosition("a") +
                " where a.enterprise_id = @0 and a.company_id = @1 and ifnull(a.cancel_flag, 0) = 0) x where 1 = 1 @2 " +
                " and not exists (select 1 from tr_asset_to_inventory t where t.company_id = @1 and t.asset_no = x.asset_no and t.asset_item_id = x.item_id " +
                " and ifnull(t.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @3) order by x.asset_no"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltAssetNo, new Query(
                "select x.* from (select a.id as ID, a.asset_no as name, a.asset_no, a.item_id, i.name as item_name from et_asset_detail a " +
                " left outer join mst_item i on i.id = a.item_id where a.enterprise_id = @0 and a.company_id = @1 and ifnull(a.cancel_flag, 0) = 0) x where 1 = 1 @2 order by x.name"));
            // Asset labels (@2 quoted ids of assets, of the documents that made them or of asset
            // items).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_AssetItem, new Query(
                "select a.*, i.name as asset_item_name, i.code as asset_item_code, (select x.name from mst_location x where x.id = a.branch_id) as branch_name, " +
                " (select x.name from mst_party x where x.id = a.vendor_id) as vendor_name, " + AssetAttributeNames("h") + " from et_asset_detail a " +
                " left outer join mst_item i on i.id = a.item_id left outer join et_asset_hand_position h on h.id = " + LatestHandPosition("a") +
                " where a.enterprise_id = @0 and a.company_id = @1 and (a.id in (@2) or a.vid in (@2) or a.item_id in (@2)) order by a.asset_no"));
            #endregion

            #region Bills of material
            // One row per bill (tr_bom rows grouped by master_id); @2 the caller's condition on tr_bom.
            const string bom_bills = "(select tr_bom.master_id, max(tr_bom.name) as bom_name, max(tr_bom.finish_item_id) as finish_item_id, " +
                " max(tr_bom.finish_sub_item_id) as finish_sub_item_id, max(tr_bom.finish_qty) as finish_qty, count(*) as material_count, max(tr_bom.inactive) as inactive, " +
                " max(tr_bom.updated_at) as updated_at from tr_bom where tr_bom.enterprise_id = @0 and tr_bom.company_id = @1 {0} group by tr_bom.master_id) b";
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_BillOfMaterial, new Query(
                "select b.master_id as id, b.master_id, ifnull(nullif(b.bom_name, ''), i.name) as name, b.finish_item_id, i.name as finish_item_name, i.code as finish_item_code, " +
                " b.finish_sub_item_id, b.finish_qty, b.material_count, b.inactive, b.updated_at from " + string.Format(bom_bills, "@2") +
                " left outer join mst_item i on i.id = b.finish_item_id order by finish_item_name, name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltBillOfMaterial, new Query(
                "select b.master_id as ID, ifnull(nullif(b.bom_name, ''), i.name) as name, b.finish_item_id, i.name as finish_item_name, i.code as finish_item_code, b.finish_qty, " +
                " b.inactive from " + string.Format(bom_bills, "@2 @3") + " left outer join mst_item i on i.id = b.finish_item_id order by name"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetNameForID_MstBOM, new Query(
                "select ifnull(nullif(max(b.name), ''), (select x.name from mst_item x where x.id = max(b.finish_item_id))) as name from tr_bom b " +
                " where b.enterprise_id = @0 and b.company_id = @1 and b.master_id = @2"));
            // A bill (@2) for its form: the bill's id as id, each material row as a line (det_id).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_BillOfMaterial, new Query(
                "select b.master_id as id, b.id as det_id, b.name, b.branch_id, (select x.name from mst_location x where x.id = b.branch_id) as branch_name, b.vdate, " +
                " b.finish_item_id, fi.name as finish_item_name, b.finish_sub_item_id, (select x.name from mst_sub_item x where x.id = b.finish_sub_item_id) as finish_sub_item_name, " +
                " b.finish_unit_id, (select x.name from mst_item_unit x where x.id = b.finish_unit_id) as finish_unit_name, b.finish_qty, b.inactive, b.rm_item_id, " +
                " ri.name as rm_item_name, b.rm_sub_item_id, (select x.name from mst_sub_item x where x.id = b.rm_sub_item_id) as rm_sub_item_name, b.rm_unit_id, " +
                " (select x.name from mst_item_unit x where x.id = b.rm_unit_id) as rm_unit_name, b.rm_qty, b.sequence, b.remark, b.updated_at from tr_bom b " +
                " left outer join mst_item fi on fi.id = b.finish_item_id left outer join mst_item ri on ri.id = b.rm_item_id " +
                " where b.enterprise_id = @0 and b.company_id = @1 and b.master_id = @2 order by b.sequence"));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_BillOfMaterial, new Query(
                "select tr_bom.*, tr_bom.master_id as vid, fi.name as finish_item_name, fi.code as finish_item_code, ri.name as rm_item_name, ri.code as rm_item_code, " +
                " (select x.name from mst_sub_item x where x.id = tr_bom.rm_sub_item_id) as rm_sub_item_name, " +
                " (select x.name from mst_item_unit x where x.id = ifnull(tr_bom.rm_unit_id, ri.stock_unit_id)) as rm_unit_name from tr_bom " +
                " left outer join mst_item fi on fi.id = tr_bom.finish_item_id left outer join mst_item ri on ri.id = tr_bom.rm_item_id " +
                " where tr_bom.enterprise_id = @0 and tr_bom.company_id = @1 and tr_bom.master_id in (@2) order by tr_bom.master_id, tr_bom.sequence"));
            // The materials of a bill (@2) with each one's balance at @3 location, @4 warehouse on
            // @5, leaving out @6 the document being entered; with a job worker (@7) the stock
            // lying with that job worker.
            m_ListGetSubQuery.Add(GetQuerySubType.Get_BillOfMaterial, new Query(
                "select b.master_id, b.finish_item_id, b.finish_sub_item_id, b.finish_qty, b.rm_item_id, ri.name as rm_item_name, ri.code as rm_item_code, b.rm_sub_item_id, " +
                " (select x.name from mst_sub_item x where x.id = b.rm_sub_item_id) as rm_sub_item_name, ifnull(b.rm_unit_id, ri.stock_unit_id) as rm_unit_id, " +
                " (select x.name from mst_item_unit x where x.id = ifnull(b.rm_unit_id, ri.stock_unit_id)) as rm_unit_name, b.rm_qty, 0.0 as req_qty, " +
                " ifnull((select sum" + SignedQty + " from et_stock s where s.company_id = @1 and s.item_id = b.rm_item_id " +
                "  and (" + NoGuid("b.rm_sub_item_id") + " or s.sub_item_id = b.rm_sub_item_id) and (" + NoGuid("@3") + " or s.branch_id = @3) " +
                "  and (" + NoGuid("@4") + " or s.warehouse_id = @4) and date(s.vdate) <= date(@5) and ifnull(s.vid, '') <> ifnull(@6, '') " +
                "  and ((" + NoGuid("@7") + " and ifnull(s.with_jobber, 0) = 0) or (not " + NoGuid("@7") + " and s.with_jobber = 1 and s.party_id = @7))), 0) as bal_qty " +
                " from tr_bom b left outer join mst_item ri on ri.id = b.rm_item_id where b.enterprise_id = @0 and b.company_id = @1 and b.master_id = @2 order by b.sequence"));
            #endregion

            #region Job work and production floor documents still open
            // Material sent to a job worker (@2) for a process (@3) not all received back: the
            // receipts name their issue (issue_no_id); @4 the receipt being entered counts as not
            // yet saved.
            string received = "ifnull((select sum(rd.qty) from tr_jobwork r inner join tr_jobwork_detail rd on rd.vid = r.id where r.company_id = j.company_id " +
                " and r.issue_no_id = j.id and r.id <> ifnull(@4, '') and ifnull(r.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + "), 0)";
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingJobworkIssueVNo, new Query(
                "select x.* from (select j.id, j.vno, j.vdate, j.vtype, j.party_id, j.process_id, j.branch_id, j.warehouse_id, j.ref_no, j.ref_date, j.remark, " +
                " ifnull((select sum(d.qty) from tr_jobwork_detail d where d.vid = j.id), 0) as issue_qty, " + received + " as received_qty, " +
                " ifnull((select sum(d.qty) from tr_jobwork_detail d where d.vid = j.id), 0) - " + received + " as balance_qty, " +
                " (case when j.id = (select r.issue_no_id from tr_jobwork r where r.id = @4) then 1 else 0 end) as is_current " +
                " from tr_jobwork j where j.enterprise_id = @0 and j.company_id = @1 and j.party_id = @2 and (" + NoGuid("@3") + " or j.process_id = @3) " +
                " and j.vtype in (" + JobworkIssueTypes + ") and ifnull(j.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ")) x " +
                " where x.balance_qty > 0 or x.is_current = 1 order by x.vdate, x.vno"));
            // Material received back from a job worker (@2) for a process (@3) not yet billed: the
            // bill's lines link to the receipt's lines; @4 the bill being entered.
            string billed = "ifnull((select sum(l.qty) from tr_linkage l where l.company_id = j.company_id and l.parent_vid = j.id and l.vid <> ifnull(@4, '') " +
                " and ifnull(l.cancel_flag, 0) = 0), 0)";
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingJobworkReceivedVNo, new Query(
                "select x.* from (select j.id, j.vno, j.vdate, j.vtype, j.party_id, j.process_id, j.issue_no_id, j.branch_id, j.warehouse_id, j.ref_no, j.ref_date, j.remark, " +
                " ifnull((select sum(d.qty) from tr_jobwork_detail d where d.vid = j.id), 0) as received_qty, " + billed + " as billed_qty, " +
                " ifnull((select sum(d.qty) from tr_jobwork_detail d where d.vid = j.id), 0) - " + billed + " as balance_qty, " +
                " (case when exists (select 1 from tr_linkage l where l.parent_vid = j.id and l.vid = @4) then 1 else 0 end) as is_current " +
                " from tr_jobwork j where j.enterprise_id = @0 and j.company_id = @1 and j.party_id = @2 and (" + NoGuid("@3") + " or j.process_id = @3) " +
                " and j.vtype in (" + JobworkReceiptTypes + ") and ifnull(j.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ")) x " +
                " where x.balance_qty > 0 or x.is_current = 1 order by x.vdate, x.vno"));
            // Material issued to production floors of a branch (@2) up to @3 not all consumed,
            // received or returned by later documents (their lines link to the issue's lines);
            // @4 the document being entered.
            string taken = "ifnull((select sum(l.qty) from tr_linkage l where l.company_id = m.company_id and l.parent_vid = m.id and l.vid <> ifnull(@4, '') " +
                " and ifnull(l.cancel_flag, 0) = 0), 0)";
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingIssueToProdFloorVoucher, new Query(
                "select x.* from (select m.id, m.vno, m.vdate, m.vtype, m.branch_id, m.warehouse_id, m.production_floor_id, " +
                " (select f.name from mst_production_floor f where f.id = m.production_floor_id) as production_floor_name, m.remark, " +
                " ifnull((select sum(d.qty) from tr_production_floor_material_detail d where d.vid = m.id), 0) as issue_qty, " + taken + " as taken_qty, " +
                " ifnull((select sum(d.qty) from tr_production_floor_material_detail d where d.vid = m.id), 0) - " + taken + " as balance_qty, " +
                " (case when exists (select 1 from tr_linkage l where l.parent_vid = m.id and l.vid = @4) then 1 else 0 end) as is_current " +
                " from tr_production_floor_material m where m.enterprise_id = @0 and m.company_id = @1 and (" + NoGuid("@2") + " or m.branch_id = @2) " +
                " and date(m.vdate) <= date(@3) and m.vtype in (" + (int)AbMenuMaster.ProductionFloorIssue + ", " + (int)AbMenuMaster.IssueToProductionFloor + ") " +
                " and ifnull(m.is_closed, 0) = 0 and ifnull(m.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ")) x " +
                " where x.balance_qty > 0 or x.is_current = 1 order by x.vdate, x.vno"));
            #endregion

            #region Openings changed since the last sync
            string opening_bills = (int)AbMenuMaster.Opening_Bills_Outstanding + ", " + (int)AbMenuMaster.YEOpening_Bills_Outstanding + ", " + (int)AbMenuMaster.Opening_Bills_SecondCompany;
            m_ListGetSubQuery.Add(GetQuerySubType.IsOpeningFinancialChange, new Query(
                "select 1 as has_change from dual where exists (select 1 from tr_opening_bills_outstanding where company_id = @1 and ifnull(sync_state, 0) = 0) " +
                " or exists (select 1 from et_bill_outstanding where company_id = @1 and vtype in (" + opening_bills + ") and ifnull(sync_state, 0) = 0) " +
                " or exists (select 1 from et_transaction_master where company_id = @1 and vtype in (" + opening_bills + ") and ifnull(sync_state, 0) = 0) " +
                " or exists (select 1 from tr_invoice where company_id = @1 and vtype in (" + opening_bills + ") and ifnull(sync_state, 0) = 0)"));
            m_ListGetSubQuery.Add(GetQuerySubType.IsOpeningStockChange, new Query(
                "select 1 as has_change from dual where exists (select 1 from et_stock where company_id = @1 and vtype = " + (int)AbMenuMaster.Stock_Opening +
                " and ifnull(sync_state, 0) = 0) or exists (select 1 from et_stock_multi_detail where company_id = @1 and vtype = " + (int)AbMenuMaster.Stock_Opening +
                " and ifnull(sync_state, 0) = 0) or exists (select 1 from et_batch where company_id = @1 and vtype = " + (int)AbMenuMaster.Stock_Opening + " and ifnull(sync_state, 0) = 0)"));
            #endregion

            #region TDS, certificates, closing, GST balance
            // Tax deducted in a period (@2..@3) not yet sent to the Express TDS service, with the
            // deductee (party, PAN, firm type) and its id at the service (map_common).
            m_ListGetSubQuery.Add(GetQuerySubType.ExpressTDS_AddTransaction, new Query(
                "select t.id, t.vid, t.vtype, t.vno, t.vdate, t.vdate as deduction_date, t.section_id, t.rate as tds_rate, t.gross_amount, t.tds_amount, " +
                " t.deductee_party_id as deductee_id, p.name as deductee_name, p.pan as deductee_pan, ifnull(p.firm_type, 0) as deductee_type, m.id2 as exp_tds_deductee_id " +
                " from et_tds t left outer join mst_party p on p.id = t.deductee_party_id left outer join map_common m on m.id = (select x.id from map_common x " +
                " where x.company_id = t.company_id and x.id1 = t.deductee_party_id and x.mapping_type = " + (int)ABMappingType.ab_customer_exp_tds_deductee_id +
                " order by x.updated_at desc limit 1) where t.enterprise_id = @0 and t.company_id = @1 and date(t.vdate) between date(@2) and date(@3) and ifnull(t.posted, 0) = 0 " +
                NotCancelled("t") + " and ifnull(t.tds_amount, 0) <> 0 order by t.vdate, t.vno"));
            // The receipts from a customer (@2) in a period (@3..@4) from which it withheld tax,
            // by bill they settled, with the certificates entered for them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetWithholdTaxCertificate, new Query(
                "select p.id as receipt_id, p.vno as receipt_no, p.vdate as receipt_date, p.vtype, p.party_id, p.tds_lc as tds_amount, b.bill_id, b.bill_no, b.bill_date, " +
                " ifnull(b.amount, 0) as adjusted_amount, c.certificate_no, c.certificate_date, ifnull(c.certificate_amount, 0) as certificate_amount from tr_payment p " +
                " left outer join et_bill_outstanding b on b.company_id = p.company_id and b.vid = p.id and b.bill_id <> p.id and ifnull(b.cancel_flag, 0) = 0 " +
                " left outer join tr_withhold_tax_certificate c on c.company_id = p.company_id and c.receipt_id = p.id and ifnull(c.bill_id, '') = ifnull(b.bill_id, '') " +
                " where p.enterprise_id = @0 and p.company_id = @1 and p.party_id = @2 and date(p.vdate) between date(@3) and date(@4) and ifnull(p.tds_lc, 0) <> 0 " +
                " and ifnull(p.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by p.vdate, p.vno, b.bill_date"));
            // The balance (debit less credit) of the profit and loss ledgers up to @2, by branch and
            // by branch and ledger (approved postings, as the reports count them): what the closing vouchers carry to capital.
            string pl_postings = " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.enterprise_id = @0 and t.company_id = @1 " +
                " and date(t.vdate) <= date(@2)" + NotCancelled("t") + Approved("t") + " and l.main_parent_code in ('30000000', '40000000') ";
            const string balance = "sum(case when t.debit_credit = 0 then t.amount else -t.amount end)";
            m_ListGetSubQuery.Add(GetQuerySubType.GetLedgerBalanceSummary_ForClosing, new Query(
                "select t.branch_id, " + balance + " as balance" + pl_postings + " group by t.branch_id having round(" + balance + ", 2) <> 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLedgerBalanceDetail_ForClosing, new Query(
                "select t.branch_id, t.gl_id, t.sl_id, " + balance + " as balance" + pl_postings + " group by t.branch_id, t.gl_id, t.sl_id having round(" + balance + ", 2) <> 0 " +
                " order by t.branch_id"));
            // GST to set off up to a month end (@2), of approved postings, leaving out the set-off being entered (@3) and
            // with @6 the branches of the GST number: input credit by tax (debit balances of the
            // input ledgers of the tax codes), tax payable (credit balances of the output and
            // reverse charge ledgers) and the GST balance ledger (@5) carried forward.
            System.Func<string, string> gst = ledger => "ifnull((select sum(case when debit_credit = 0 then amount else -amount end) from et_transaction_master " +
                " where enterprise_id = @0 and company_id = @1 and date(vdate) <= date(@2) and ifnull(vid, '') <> ifnull(@3, '')" + NotCancelled("et_transaction_master") +
                Approved("et_transaction_master") + " and gl_id in (" + ledger + ") @6), 0)";
            System.Func<string, string> codes = column => "select x." + column + " from mst_tax_code x where x.company_id = @1 and x." + column + " is not null";
            m_ListGetSubQuery.Add(GetQuerySubType.GetGSTAdjustmentBalance, new Query(
                "select " + gst(codes("input_igst_ledger_id")) + " as available_integrated_tax, " + gst(codes("input_central_gst_ledger_id")) + " as available_central_tax, " +
                gst(codes("input_state_gst_ledger_id")) + " as available_state_tax, " + gst(codes("input_cess_ledger_id")) + " as available_cess, " +
                " -" + gst(codes("output_igst_ledger_id")) + " as payable_integrated_tax, -" + gst(codes("output_central_gst_ledger_id")) + " as payable_central_tax, " +
                " -" + gst(codes("output_state_gst_ledger_id")) + " as payable_state_tax, -" + gst(codes("output_cess_ledger_id")) + " as payable_cess, " +
                " -" + gst(codes("rev_charge_igst_ledger_id")) + " as reverse_charge_integrated_tax, -" + gst(codes("rev_charge_central_gst_ledger_id")) +
                " as reverse_charge_central_tax, -" + gst(codes("rev_charge_state_gst_ledger_id")) + " as reverse_charge_state_tax, " +
                gst("@5") + " as gst_balance, @2 as as_on from dual"));
            // The documents' remarks of one kind of action (@1: ABTransactionActionType) on a
            // document (@0), newest first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDocumentRemark, new Query(
                "select l.id, l.vid, l.vno, l.vtype, l.action_type, l.action_date, l.action_remark as remark, l.user_id from log_edit l " +
                " where l.vid = @0 and l.action_type = @1 order by l.action_date desc"));
            #endregion

            #region Item lookups by barcode, batch, jewellery tag, line barcode and serial
            // A barcode as received (et_barcode, the latest receipt row) with the sub item of its
            // line's stock and its balance (@4 location, @5 warehouse, leaving out @7 the document being entered).
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_Barcode, new Query(
                "select b.item_id, i.name as item_name, i.code as item_code, b.barcode, i.stock_unit_id as unit_id, b.attrib_id_1 as attribute1_id, b.attrib_id_2 as attribute2_id, " +
                " b.attrib_id_3 as attribute3_id, b.attrib_id_4 as attribute4_id, b.attrib_id_5 as attribute5_id, b.sales_rate, b.wholesale_rate, b.dealer_rate, b.mrp, " +
                " b.pur_rate as purchase_rate, b.markup_per, ifnull((select s.sub_item_id from et_stock s where s.detail_id = b.detail_id limit 1), '') as sub_item_id, ifnull((select sum(case when s.ri_tag = 0 then s.qty else -s.qty end) from et_barcode s " +
                " where s.company_id = b.company_id and s.barcode = b.barcode and ifnull(s.vid, '') <> ifnull(@7, '') and (" + NoGuid("@4") + " or s.branch_id = @4) " +
                " and (" + NoGuid("@5") + " or s.warehouse_id = @5)" + NotCancelled("s", "et_stock") + MovedStock("s") + "), 0) as balance from et_barcode b left outer join mst_item i on i.id = b.item_id " +
                " where b.enterprise_id = @0 and b.company_id in (@1) and b.barcode = @2 and b.ri_tag = 0" + NotCancelled("b", "et_stock") + "order by b.vdate desc, b.updated_at desc limit 1"));
            // A batch number: each item and sub item with it, its dates and rates as received and
            // its balance at @3 location, @4 warehouse on @5 (free quantity with it, as the batch list counts).
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_Batch, new Query(
                "select s.item_id, i.name as item_name, i.code as item_code, i.stock_unit_id as unit_id, s.sub_item_id, s.batch_no, max(s.manufacturing_date) as manufacturing_date, " +
                " max(s.expiry_date) as expiry_date, max(s.manufacturer_name) as manufacturer_name, max(case when s.ri_tag = 0 then s.mrp end) as mrp, " +
                " max(case when s.ri_tag = 0 then s.sales_rate end) as sales_rate, max(case when s.ri_tag = 0 then s.wholesale_rate end) as wholesale_rate, " +
                " max(case when s.ri_tag = 0 then s.dealer_rate end) as dealer_rate, max(case when s.ri_tag = 0 then s.pur_price end) as purchase_rate, max(s.barcode) as barcode, " +
                " sum(case when date(s.vdate) <= date(@5) then (case when s.ri_tag = 0 then s.qty + ifnull(s.free_qty, 0) else -(s.qty + ifnull(s.free_qty, 0)) end) else 0 end) as balance from et_batch s left outer join mst_item i on i.id = s.item_id " +
                " where s.enterprise_id = @0 and s.company_id in (@1) and s.batch_no = @2" + NotCancelled("s", "et_batch") + "and (" + NoGuid("@3") + " or s.branch_id = @3) " +
                " and (" + NoGuid("@4") + " or s.warehouse_id = @4) group by s.item_id, i.name, i.code, i.stock_unit_id, s.sub_item_id, s.batch_no order by min(s.expiry_date)"));
            // A jewellery tag received (its receipt line in stock) and not issued by another
            // document: the piece, its weights and rates (@3 date, @4 the document being entered).
            string tag_receipt = "exists (select 1 from et_stock s where s.detail_id = j.detail_id and s.ri_tag = 0" + NotCancelled("s", "et_stock") + ")";
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_JwelleryTag, new Query(
                "select j.item_id, i.name as item_name, i.code as item_code, i.stock_unit_id as unit_id, '' as sub_item_id, j.id as tag_id, j.tag_no, j.gross_weight, j.rate, " +
                " j.making_charges, j.other_charges, j.cost, j.mrp, j.metal_weight, j.other_weight, j.hallmark from tr_jwellery_detail j left outer join mst_item i on i.id = j.item_id " +
                " where j.enterprise_id = @0 and j.company_id in (@1) and j.tag_no = @2 and date(j.vdate) <= date(@3) and ifnull(j.vid, '') <> ifnull(@4, '') and " + tag_receipt +
                " and not exists (select 1 from tr_jwellery_detail o inner join et_stock s on s.detail_id = o.detail_id and s.ri_tag = 1 where o.company_id = j.company_id " +
                " and o.tag_no = j.tag_no and o.vid <> ifnull(@4, '')" + NotCancelled("s", "et_stock") + "and o.vdate >= j.vdate) order by j.vdate desc limit 1"));
            // A barcode made for one received line (et_stock.line_level_barcode): the line's item,
            // attributes and rates and what is left of it (@3 the party, for returns to it).
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_LineLevelBarcode, new Query(
                "select r.item_id, i.name as item_name, i.code as item_code, r.unit_id, r.sub_item_id, r.line_level_barcode, r.attribute1_id, r.attribute2_id, r.attribute3_id, " +
                " r.attribute4_id, r.attribute5_id, r.sales_rate, r.wholesale_rate, r.dealer_rate, r.mrp, r.doc_rate as purchase_rate, r.party_id, r.branch_id, r.warehouse_id, " +
                " ifnull((select sum" + SignedQty + " from et_stock s where s.company_id = r.company_id and s.line_level_barcode = r.line_level_barcode), 0) as balance from et_stock r left outer join mst_item i on i.id = r.item_id " +
                " where r.enterprise_id = @0 and r.company_id in (@1) and r.line_level_barcode = @2 and r.ri_tag = 0" + NotCancelled("r", "et_stock") +
                " order by (case when r.party_id = @3 then 0 else 1 end), r.vdate desc limit 1"));
            // A serial (value_1) of multi-detail stock: the item with it in stock at @4 location,
            // @5 warehouse on @6 for a sale, or gone out for a return (@8 = 1), rows held at a jobber
            // left out; @7 the document being entered.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemIDFromLookup_MultiDetail, new Query(
                "select m.item_id, i.name as item_name, i.code as item_code, i.stock_unit_id as unit_id, m.sub_item_id, m.value_1, max(m.value_2) as value_2, " +
                " max(m.value_3) as value_3, max(m.mrp) as mrp, max(m.sales_price) as sales_rate, sum(case when m.ri_tag = 0 then m.qty else -m.qty end) as balance " +
                " from et_stock_multi_detail m left outer join et_stock s on s.id = m.stock_id left outer join mst_item i on i.id = m.item_id " +
                " where m.enterprise_id = @0 and m.company_id in (@1) and m.value_1 = @2" + NotCancelled("m", "et_stock_multi_detail") + "and ifnull(m.vid, '') <> ifnull(@7, '') " +
                " and (s.id is null or ((" + NoGuid("@4") + " or s.branch_id = @4) and (" + NoGuid("@5") + " or s.warehouse_id = @5) and date(s.vdate) <= date(@6) and ifnull(s.with_jobber, 0) = 0)) " +
                " group by m.item_id, i.name, i.code, i.stock_unit_id, m.sub_item_id, m.value_1 " +
                " having (ifnull(@8, 0) = 1 and sum(case when m.ri_tag = 0 then m.qty else -m.qty end) <= 0) or (ifnull(@8, 0) = 0 and sum(case when m.ri_tag = 0 then m.qty else -m.qty end) > 0)"));
            // A jewellery tag of an item (@2 tag, @3 item) as last received up to @4, leaving out
            // @5 the document being entered, and the stones of a tag row (@0).
            m_ListGetSubQuery.Add(GetQuerySubType.GetJwelleryTagInfo, new Query(
                "select j.id, j.tag_no, j.gross_weight as weight, j.rate, j.making_charges, j.other_charges, j.cost, j.mrp, j.diamond_total_nos as diamond_nos, " +
                " j.diamond_total_carat as diamond_carat, j.diamond_total_weight as diamond_weight, j.diamond_total_purchase_amount as diamond_purchase_amount, " +
                " j.diamond_total_sales_amount as diamond_sales_amount, j.other_weight, j.metal_weight, j.hallmark, i.garment_item_type, i.metal_purity, j.image1_url, j.image2_url, " +
                " j.image3_url from tr_jwellery_detail j left outer join mst_item i on i.id = j.item_id where j.enterprise_id = @0 and j.company_id = @1 and j.tag_no = @2 " +
                " and j.item_id = @3 and date(j.vdate) <= date(@4) and ifnull(j.vid, '') <> ifnull(@5, '') and " + tag_receipt + " order by j.vdate desc, j.updated_at desc limit 1"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetJwelleryTagInfo_DiamondDetail, new Query(
                "select d.id, d.item_id, d.description as d_description, d.nos, d.carat, d.weight, d.purchase_rate, d.purchase_amount, d.sales_rate, d.sales_amount, " +
                " d.size as d_size, d.color, d.cut, d.clarity, d.certificate_no from tr_jwellery_diamond_detail d where d.jwellery_detail_id = @0 order by d.updated_at"));
            // What a purchase line takes from its item (@0) on a date (@1): units, the GST tax of
            // its classification then (the purchase tax where there is one), cess rates.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemInfoInPurchase, new Query(
                "select i.id as item_id, i.stock_unit_id, i.pack_unit_id, i.gpack_unit_id, ifnull(x.tax_code_purchase_id, x.tax_code_id) as tax_id, i.garment_item_type, " +
                " ifnull(x.cess_rate, 0) as cess_rate, ifnull(x.state_cess_rate, 0) as state_cess_rate from mst_item i left outer join mst_gst_tax x on x.id = " +
                " (select g.id from mst_gst_tax g where g.master_id = i.gst_classification_id and date(g.effective_from) <= date(@1) order by g.effective_from desc limit 1) " +
                " where i.id = @0"));
            #endregion

            #region Cashew processing documents
            foreach (string[] doc in CashewDocuments)
            {
                // The document as its display reads it, with the names of branch, item and boiler.
                m_ListGetSubQuery.Add((GetQuerySubType)System.Enum.Parse(typeof(GetQuerySubType), "Display_CashewProduction" + doc[0]), new Query(
                    "select p.*, (select x.name from mst_location x where x.id = p.branch_id) as branch_name, (select x.name from mst_item x where x.id = p.item_id) as item_name" +
                    (doc[2].Contains("boiler_id") ? ", (select x.name from mst_common x where x.id = p.boiler_id) as boiler_name" : "") +
                    " from " + doc[1] + " p where p.enterprise_id = @0 and p.company_id = @1 and p.id = @2"));
                // @2 the type, @3 the branch condition on p, @4..@5 the period, @6 one document.
                m_ListGetSubQuery.Add((GetQuerySubType)System.Enum.Parse(typeof(GetQuerySubType), "EditList_CashewProduction" + doc[0]), new Query(
                    "select p.id, p.vtype, p.vno, p.prefix, p.num, p.vdate, p.branch_id, (select x.name from mst_location x where x.id = p.branch_id) as branch_name, p.item_id, " +
                    " (select x.name from mst_item x where x.id = p.item_id) as item_name, p.approval_status, p.document_status, p.remark, p.updated_at from " + doc[1] + " p " +
                    " where p.enterprise_id = @0 and p.company_id = @1 and p.vtype = @2 @3 and date(p.vdate) between date(@4) and date(@5) @6 order by p.vdate desc, p.num desc"));
            }
            #endregion

            #region POS orders, tenders, dues, discounts, e-way bills of material issues
            // POS orders of a period (@1..@2; @3 the caller's conditions on o: status, company)
            // with the customer's contact and the items ordered.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSManageOrder, new Query(
                "select o.id, o.vno, o.vdate, o.company_id, o.branch_id, ifnull(c.name, p.name) as party, c.phone, c.pin, ifnull(nullif(o.shipping_address, ''), c.address) as address, " +
                " (select group_concat(x.name separator ', ') from tr_order_detail d inner join mst_item x on x.id = d.item_id where d.vid = o.id) as item_name, " +
                " (select sum(d.qty) from tr_order_detail d where d.vid = o.id) as qty, ifnull(o.order_status, 0) as order_status, c.longitude, c.latitude, o.amount " +
                " from tr_order o left outer join mst_pos_customer c on c.id = o.pos_party_id left outer join mst_party p on p.id = o.party_id " +
                " where o.enterprise_id = @0 and o.vtype = " + (int)AbMenuMaster.POSOrder + " and date(o.vdate) between date(@1) and date(@2) " +
                " and ifnull(o.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @3 order by o.vdate desc"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetTextOrder, new Query(
                "select o.id, o.vdate, o.party, o.phone, o.pin, o.address, o.item_name, o.qty, ifnull(o.order_status, 0) as order_status, o.longitude, o.latitude from tr_text_order o " +
                " where o.enterprise_id = @0 and date(o.vdate) between date(@1) and date(@2) @3 order by o.vdate desc"));
            // Tenders of a kind (@2: card, wallet, ...) taken up to @3 and not yet settled by a
            // tender settlement (@4 the caller's conditions on t).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingTenderSettlement, new Query(
                "select t.id as tender_detail_id, t.vid, t.vtype, inv.vno, inv.vdate, inv.branch_id, t.tender_id, tt.name as tender_name, t.tender_date, t.amount, t.card_type, " +
                " t.tender_no, t.name_on_card, t.approval_code, t.bank_id from et_tender t left outer join tr_invoice inv on inv.id = t.vid " +
                " left outer join mst_tender_type tt on tt.id = t.tender_id where t.enterprise_id = @0 and t.company_id = @1 and t.tender_id = @2 " +
                " and date(ifnull(t.tender_date, inv.vdate)) <= date(@3) and ifnull(t.amount, 0) <> 0 and ifnull(inv.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and not exists (select 1 from tr_tender_settlement_detail d inner join tr_tender_settlement s on s.id = d.vid where d.tender_detail_id = t.id " +
                " and ifnull(s.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") @4 order by ifnull(t.tender_date, inv.vdate), inv.vno"));
            // The lowest rate allowed for items (@1 quoted ids) of a price category (@2) on a date
            // (@3): the latest rate list row per item.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemMinRate, new Query(
                "select r.item_id, r.min_rate, r.rate, r.effective_from from mst_rate r where r.enterprise_id = @0 and r.item_id in (@1) and r.price_category_id = @2 " +
                " and r.id = (select x.id from mst_rate x where x.enterprise_id = r.enterprise_id and x.company_id = r.company_id and x.item_id = r.item_id " +
                " and x.price_category_id = r.price_category_id and date(x.effective_from) <= date(@3) order by x.effective_from desc, x.updated_at desc limit 1)"));
            // Bills still open (OS: et_bill_outstanding; @2 the caller's conditions on OS and the
            // party) by party and bill: what is left in base and bill currency (@3 the currency
            // when the bill has none; @4 is not used) and on which side; @6/@7 the sub party columns and grouping.
            const string open_lc = "sum(case when OS.debit_credit = 0 then OS.amount else -OS.amount end)";
            const string open_fc = "sum(case when OS.debit_credit = 0 then OS.cur_amount else -OS.cur_amount end)";
            m_ListGetSubQuery.Add(GetQuerySubType.PaymentDunes, new Query(
                "select OS.party_id, mst_party.name as party_name, @6, OS.bill_id, max(OS.bill_no) as bill_no, max(OS.bill_date) as bill_date, " +
                " ifnull(max(OS.due_date), max(OS.bill_date)) as due_date, ifnull(max(nullif(OS.cur_code, '')), @3) as currency_code, abs(" + open_lc + ") as outstanding_lc, " +
                " abs(" + open_fc + ") as outstanding_fc, (case when " + open_lc + " > 0 then 'Dr' else 'Cr' end) as debit_credit, max(mst_party.billing_email) as email, " +
                " max(mst_party.billing_phone) as phone from et_bill_outstanding OS inner join mst_party on mst_party.id = OS.party_id " +
                " left outer join mst_party mst_subparty on mst_subparty.id = OS.sub_party_id where OS.enterprise_id = @0 and OS.company_id = @1 " +
                " @2 @5 group by OS.party_id, mst_party.name, @7 OS.bill_id having round(" + open_lc + ", 2) <> 0 order by mst_party.name, bill_date"));
            // Sales bills of a period (@2..@3; @4 the branch condition on i) with their document
            // discounts and charges, to change them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBillForUpdateDiscount, new Query(
                "select i.id, i.vtype, i.vno, i.vdate, i.branch_id, i.party_id, (select x.name from mst_party x where x.id = i.party_id) as party_name, i.bill_value, " +
                " i.item_misc1_total, i.item_misc2_total, i.item_misc3_total, i.misc1_rate, i.misc1_value, i.misc2_rate, i.misc2_value, i.misc3_rate, i.misc3_value, " +
                " i.taxable_total, i.tax_amount_total, i.round_off, i.bill_amount from tr_invoice i where i.enterprise_id = @0 and i.company_id = @1 " +
                " and i.vtype in (" + (int)AbMenuMaster.Sales + ", " + (int)AbMenuMaster.SalesInvoice + ", " + (int)AbMenuMaster.POSInvoice + ") and date(i.vdate) between date(@2) and date(@3) " +
                " and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @4 order by i.vdate, i.num"));
            // The materials a job worker consumed for issued material (@2 quoted documents), as
            // extra lines of their e-way bills.
            m_ListGetSubQuery.Add(GetQuerySubType.DownloadEWayBillJsonRMIss, new Query(
                "select c.vid as id, c.detail_id, c.item_id, it.name as item_name, it.name as item_description, it.code as item_code, c.qty, ifnull(u.uqc, u.name) as unit_name, " +
                " g.name as hsn_code, c.amount as taxable, 0 as tax_amount, 0 as cgst_tax_rate, 0 as cgst_tax_amount, 0 as sgst_tax_rate, 0 as sgst_tax_amount, " +
                " 0 as igst_tax_rate, 0 as igst_tax_amount, 0 as cess_amount, (select count(*) from tr_jobber_consumption_detail c2 where c2.vid = c.vid and c2.id <= c.id) + 1000 as sequence " +
                " from tr_jobber_consumption_detail c left outer join mst_item it on it.id = c.item_id left outer join mst_item_unit u on u.id = ifnull(c.unit_id, it.stock_unit_id) " +
                " left outer join mst_gst_classification g on g.id = it.gst_classification_id where c.enterprise_id = @0 and c.company_id = @1 and c.vid in (@2) order by c.vid, c.id"));
            #endregion
        }

        static void PopulateSetStockAndAssets()
        {
            PopulateSetBankAndJobcards();
            #region Physical stock taking
            m_ListSetSubQuery.Add(SetQuerySubType.Save_PhysicalStockTaking, new Query(InsertText("tr_physical_stock", PhysicalStockColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePhysicalStockTaking, new Query(
                "delete from tr_physical_stock where enterprise_id = @0 and company_id = @1 and master_id = @2 and master_type = @3"));
            #endregion

            #region Fixed assets
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtAssetDetail, new Query(InsertText("et_asset_detail", AssetDetailColumns) + "; update et_asset_detail set item_id = asset_item_id where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtAssetHandPosition, new Query(InsertText("et_asset_hand_position", AssetHandColumns) + "; update et_asset_hand_position set item_id = asset_item_id where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtAssetDepreciation, new Query(InsertText("et_asset_depreciation", AssetDepreciationColumns) + "; update et_asset_depreciation set item_id = asset_item_id where id = @0"));
            // The opening assets of a branch (@2 the caller's condition on branch_ID) with their
            // holders and depreciation.
            string opening_assets = "(select d.vid from et_asset_detail d where d.company_id = @1 and d.vtype = " + (int)AbMenuMaster.EntryFixedAssetOpeningStock + " @2)";
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtFixedAssetOpeningStock, new Query(
                "delete from et_asset_depreciation where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.EntryFixedAssetOpeningStock + " and vid in " + opening_assets +
                "; delete from et_asset_hand_position where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.EntryFixedAssetOpeningStock + " and vid in " + opening_assets +
                "; delete from et_asset_detail where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.EntryFixedAssetOpeningStock + " @2"));
            // An inventory-to-asset document being saved again: its asset rows go (@2 the document).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_InventoryToAsset_OnSave, new Query(string.Join("; ",
                new[] { "tr_inventory_to_asset_detail", "et_asset_detail", "et_asset_hand_position", "et_asset_depreciation" }.Select(t => DeleteByText(t)))));
            #endregion

            #region TDS, barcode and item rates, certificates, closing, extra cost
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTDSReturnID, new Query(InsertText("log_tds_return",
                "id, updated_at, enterprise_id, company_id, deductor_id, return_year, quarter, form_type, return_id")));
            // The sales rate of a barcode (@8, or all of the item with the attributes @3..@5 pasted
            // in) set to @10, and of the stock lines it came in on (their labels print it).
            string attributes = string.Join(" ", Enumerable.Range(1, 5).Select(i => " and ifnull(nullif(attrib_id_" + i + ", ''), '" + NoId + "') = '@" + (i + 2) + "'"));
            string barcodes = " where enterprise_id = @0 and company_id = @1 and item_id = @2 " + attributes + " and (ifnull(@8, '') = '' or barcode = @8)";
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateBarcodeRate, new Query("update et_barcode set sales_rate = @10, sync_state = 0" + barcodes +
                "; update et_stock set sales_rate = @10, sync_state = 0 where company_id = @1 and detail_id in (select detail_id from et_barcode" + barcodes + ")"));
            m_ListSetSubQuery.Add(SetQuerySubType.LogBarcodeRate, new Query(InsertText("log_barcode_rate", BarcodeRateLogColumns)));
            // Rates of an item (@0) a sale set when rates follow the markup.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateMarkupBasedSalesRate, new Query(
                "update mst_item set sales_rate = @1, mrp = @2, markup_percentage = @3, sync_state = 0 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateMarkupBasedWholeSalesRate, new Query("update mst_item set wholesale_rate = @1, sync_state = 0 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateMarkupBasedDealerRate, new Query("update mst_item set dealer_rate = @1, sync_state = 0 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateWithholdTaxCertificate, new Query(InsertText("tr_withhold_tax_certificate", WithholdCertificateColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteWithholdTaxCertificate, new Query(
                "delete from tr_withhold_tax_certificate where enterprise_id = @0 and company_id = @1 and party_id = @2 and date(receipt_date) between date(@3) and date(@4)"));
            // The closing vouchers dated @2 with their postings.
            string closing = "(select j.id from tr_journal j where j.company_id = @1 and j.vtype = " + (int)AbMenuMaster.Closing_Voucher + " and date(j.vdate) = date(@2))";
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteClosingJV, new Query(string.Join("; ",
                new[] { "et_transaction_master", "tr_journal_detail", "log_transaction" }.Select(t => "delete from " + t + " where enterprise_id = @0 and company_id = @1 and vid in " + closing)) +
                "; delete from tr_journal where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.Closing_Voucher + " and date(vdate) = date(@2)"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveExtraCost, new Query(InsertText("et_extra_cost", ExtraCostColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteExtraCost, new Query(DeleteByText("et_extra_cost")));
            // The picture of a jewellery tag row (@2): @3 its number (1..3) pasted in, @4 where it
            // is kept, @5 the picture itself when no file is kept.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateJwelleryTagImage, new Query(
                "update tr_jwellery_detail set image@3_url = @4, image@3 = @5 where enterprise_id = @0 and company_id = @1 and id = @2"));
            #endregion

            #region Cashew processing documents, marketplace documents
            foreach (string[] doc in CashewDocuments)
            {
                m_ListSetSubQuery.Add((SetQuerySubType)System.Enum.Parse(typeof(SetQuerySubType), "SaveEtCashewProduction" + doc[0]),
                    new Query(UpsertText(doc[1], "id = @0", doc[2], "enterprise_id", "company_id")));
            }
            // A marketplace invoice (@2) with everything it posted.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AmazonInvoice, new Query(string.Join("; ",
                DocumentPostingTables.Select(t => DeleteByText(t)).Concat(new[] { DeleteByText("tr_invoice_detail"), DeleteByText("tr_document_extin", "id"),
                    DeleteByText("tr_invoice", "id") }))));
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AmazonMarketPlacePaymentVoucher, new Query(string.Join("; ",
                DocumentPostingTables.Select(t => DeleteByText(t)).Concat(new[] { DeleteByText("tr_market_place_payment_detail"), DeleteByText("tr_market_place_payment", "id") }))));
            #endregion
        }
    }
}
