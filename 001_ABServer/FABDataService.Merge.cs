using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// The columns that refer to a master of the type, for merging one master into another or
        /// into the parent company's: every (table, column) is pointed at the master kept. Ledger
        /// groups are referred to by their child groups and their ledgers; ledgers by the postings,
        /// their sub ledgers, the parties under them, the default ledgers of the finance setup and
        /// the posting ledgers of items and documents.
        /// </summary>
        internal static List<MergeTableInfo> GetMergeTable(AbMenuMaster master_type)
        {
            List<MergeTableInfo> lst = new List<MergeTableInfo>();
            System.Action<string, string> add = (table, field) => lst.Add(new MergeTableInfo { table_name = table, field_name = field });
            if (master_type == AbMenuMaster.LedgerGroup_New || master_type == AbMenuMaster.LedgerGroup)
            {
                add("mst_ledger_group", "parent_id");
                add("mst_ledger", "under_ledger_group_id");
            }
            else if (master_type == AbMenuMaster.Ledger_New || master_type == AbMenuMaster.Ledger || master_type == AbMenuMaster.LEDGER_MASTER)
            {
                add("et_transaction_master", "gl_id");
                add("mst_ledger", "under_ledger_id");
                add("mst_party", "under_ledger_id");
                add("con_setup_def_ledger", "gl_id");
                add("mst_item", "purchase_gl_id");
                add("mst_item", "sales_gl_id");
                add("tr_payment", "tds_gl_id");
                add("tr_order", "cash_bank_gl_id");
                add("mst_project_revenue_category", "unbilled_sales_gl_id");
                // The ledgers of document lines: an item line's posting and GST ledgers, a voucher line's ledger and TDS ledger.
                foreach (string table in new[] { "tr_invoice_detail", "tr_order_detail", "tr_estimate_detail", "tr_requisition_detail", "tr_jobwork_detail", "tr_interbranch_detail",
                    "tr_production_floor_material_detail", "tr_bom_production_detail", "tr_jobcard_detail", "tr_jobcard_material_detail" })
                    foreach (string field in new[] { "posting_gl_id", "cgst_ledger_id", "sgst_ledger_id", "igst_ledger_id", "rev_cgst_ledger_id", "rev_sgst_ledger_id", "rev_igst_ledger_id" }) add(table, field);
                add("tr_material_adjustment_detail", "posting_gl_id");
                add("tr_material_site_detail", "posting_gl_id");
                foreach (string table in new[] { "tr_journal_detail", "tr_cash_bank_detail", "tr_expense_journal_detail" }) { add(table, "gl_id"); add(table, "tds_gl_id"); }
                foreach (string table in new[] { "tr_cheque_return_detail", "tr_mym_adjustment_detail", "tr_sp_journal_detail" }) add(table, "ledger_id");
            }
            return lst;
        }

        /// <summary>
        /// The address of an item's picture (or its thumbnail) on the file server, under the code of
        /// the company that owns the item master: partner code / item code [_ sub item code].jpg.
        /// </summary>
        internal static string GetEssentialItemImagePath(string partner_code, AbImageType image_type, string item_code, string sub_item_code, APIExtendedData apiData)
        {
            string name = item_code + (string.IsNullOrWhiteSpace(sub_item_code) ? "" : "_" + sub_item_code) + (image_type == AbImageType.Thumb ? "_thumb" : "") + ".jpg";
            string basePath = GetFTPBasePath(apiData, AbFilePath.DOCUMENT_FILE, AbMenuMaster.ItemWithImage.GetHashCode());
            string own = ServerStatic.GetCompanyBasicSetup(apiData).code;
            if (!string.IsNullOrWhiteSpace(partner_code) && !string.IsNullOrWhiteSpace(own)) basePath = basePath.Replace("//" + own + "//", "//" + partner_code + "//");
            return basePath + System.Uri.EscapeDataString(name);
        }
    }
}
