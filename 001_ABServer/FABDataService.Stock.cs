/*
 * Queues a document's stock postings and runs the quantity checks made before a save.
 * SaveStockPosting reads the document's header by reflection (GetStockPostingHeader,
 * DocumentField, DocumentText). It builds a list of AbIStockPosting from the document lines, from
 * opening stock, or as one asset-related posting, and hands that list to FABStockPosting for item
 * properties, the balance check and the save. The save's statements are only appended to
 * lstSetData, so the caller decides when they run. The checks query tr_linkage, et_stock or the
 * project BOQ tables and return Success or a refusal naming the offending items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// The stock side of a document save: its postings (FABStockPosting builds and values them)
    /// and the checks of quantities against parents, later documents, MRP-wise stock and the
    /// project's bill of quantities.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Stock posting

        /// <summary>
        /// The header of a document as the stock posting needs it, read from the document's own
        /// fields (every stock document names them alike: location, warehouse, voucher_number,
        /// vdate, party, ...).
        /// </summary>
        private class StockPostingHeader
        {
            /// <summary>
            /// Text fields default to empty strings because DocumentText returns "" for a missing
            /// field, so they can be passed on as they are.
            /// </summary>
            internal string location_id = "";
            internal string warehouse_id = "";
            internal string to_warehouse_id = "";
            internal string vno = "";
            internal string vdate = "";
            internal string party_id = "";
            /// <summary>
            /// Starts at 1; GetStockPostingHeader also turns a zero conversion rate into 1.
            /// </summary>
            internal double conv_rate = 1;
            internal string ref_no = "";
            internal string ref_date = "";
            internal string narration = "";
            internal string to_project_id = "";
            internal string to_work_order_id = "";
            internal string to_site_id = "";
            internal string to_project_activity_id = "";
            /// <summary>
            /// Stays Pay unless the document has a payment_stage field holding a stage other than
            /// None.
            /// </summary>
            internal ABPaymentStageOption payment_stage = ABPaymentStageOption.Pay;
            /// <summary>
            /// Null when the document has no item_detail field or that field is not a
            /// List&lt;AbItemDetail&gt;; SaveStockPosting treats this like an empty list.
            /// </summary>
            internal List<AbItemDetail> item_detail;
        }

        /// <summary>
        /// Looks up a public instance field by name through reflection and returns its value. Null
        /// data or a name with no such field gives null. Properties are not found, because GetField
        /// only sees fields.
        /// </summary>
        private static object DocumentField(object data, string name)
        {
            FieldInfo f = data == null ? null : data.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            return f == null ? null : f.GetValue(data);
        }

        /// <summary>
        /// Flattens a header field to text: an id-value object gives its id, a voucher-numbering
        /// object gives its vno, anything else goes through ABConvert.ToString, and a missing or
        /// null field gives "".
        /// </summary>
        private static string DocumentText(object data, string name)
        {
            object value = DocumentField(data, name);
            AbIIDValue idv = value as AbIIDValue;
            // A null id inside the object also becomes "".
            if (idv != null) return idv.id ?? "";
            AbIVoucherNumbering number = value as AbIVoucherNumbering;
            if (number != null) return number.vno ?? "";
            return value == null ? "" : ABConvert.ToString(value);
        }

        /// <summary>
        /// Fills the header from fields that stock documents share by name. A document lacking one
        /// of them just leaves that value at its default.
        /// </summary>
        private static StockPostingHeader GetStockPostingHeader(object data)
        {
            StockPostingHeader h = new StockPostingHeader();
            h.location_id = DocumentText(data, "location");
            h.warehouse_id = DocumentText(data, "warehouse");
            h.to_warehouse_id = DocumentText(data, "to_warehouse");
            h.vno = DocumentText(data, "voucher_number");
            h.vdate = DocumentText(data, "vdate");
            h.party_id = DocumentText(data, "party");
            // A zero conversion rate is replaced by 1, the class default.
            double conv = ABConvert.ToDouble(DocumentField(data, "conversion_rate"));
            h.conv_rate = conv == 0 ? 1 : conv;
            h.ref_no = DocumentText(data, "ref_no");
            h.ref_date = DocumentText(data, "ref_date");
            // The narration comes from the document's "remark" field.
            h.narration = DocumentText(data, "remark");
            h.to_project_id = DocumentText(data, "to_project");
            h.to_work_order_id = DocumentText(data, "to_work_order");
            h.to_site_id = DocumentText(data, "to_site");
            h.to_project_activity_id = DocumentText(data, "to_project_activity");
            object stage = DocumentField(data, "payment_stage");
            // The stage is only taken when the field really holds an ABPaymentStageOption other
            // than None. Otherwise the Pay default stays.
            if (stage is ABPaymentStageOption && (ABPaymentStageOption)stage != ABPaymentStageOption.None) h.payment_stage = (ABPaymentStageOption)stage;
            h.item_detail = DocumentField(data, "item_detail") as List<AbItemDetail>;
            return h;
        }

        /// <summary>
        /// A posting of one quantity of an item with no document line behind it (the inventory
        /// side of an asset capitalisation or its return).
        /// </summary>
        private static AbIStockPosting SinglePosting(string detail_id, string item_id, string warehouse_id, AbReceiptIssue ri_tag, double qty, double amount, string remark)
        {
            AbIStockPosting p = new AbIStockPosting();
            p.detail_id = detail_id;
            p.item_id = item_id;
            p.warehouse_id = warehouse_id;
            p.ri_tag = ri_tag;
            p.qty = qty;
            // No pack conversion here: the pack quantity equals the quantity.
            p.pack_qty = qty;
            p.amount = amount;
            // Unit rate is amount over quantity, e.g. amount 200 for qty 4 gives rate 50. A zero
            // quantity takes the whole amount as the rate instead of dividing by zero.
            p.rate = qty == 0 ? amount : amount / qty;
            p.effective_rate = p.rate;
            p.remark = remark;
            return p;
        }

        /// <summary>
        /// Queues the stock postings of a document (et_stock, the balance table, serials, ranges
        /// and batches, as FABStockPosting.Save writes them). An edited document's earlier
        /// postings are taken back first. The document's lines become postings by
        /// FABStockPosting.AddItemDetailInPosting (two passes for the documents that move stock
        /// between two places: jobber, site and production transfers; goods issued to another
        /// branch's warehouse are received there by that branch's receipt),
        /// opening stocks by its opening readers, and an asset capitalisation issues (its return
        /// receives) the inventory item. Issues must be covered by stock unless the company allows
        /// negative stock.
        /// </summary>
        internal static ABServiceRetObject SaveStockPosting(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, object data, AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            // Null data is refused before anything is queued, so an edit with no data leaves the
            // old postings in place.
            if (data == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : stock posting data");
            }
            // On an edit, the earlier postings are taken back before the type check, so they are
            // removed even when the type no longer updates stock. The multi-detail delete finds
            // its rows through et_stock, so it must be queued before the et_stock rows are
            // deleted.
            if (!is_new_mode)
            {
                FABStockPosting.ReverseStockBalance(apiData, vid, true, lstSetData);
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_stock_multi_detail where company_id = @1 and stock_id in (select id from et_stock where company_id = @1 and vid = @2)",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
                QueueDetailDelete(apiData, SetQuerySubType.DeleteEtStock, vid, lstSetData);
            }
            // Types that do not update stock end here with Success, after any reversal above.
            if (!IsStockUpdate(apiData, VType))
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }

            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inventory = ServerStatic.GetCompanyInventorySetup(apiData);
            List<AbIStockPosting> lstStockPosting = new List<AbIStockPosting>();
            StockPostingHeader h;
            ABServiceRetObject ret;

            AbIOpeningStock opening = data as AbIOpeningStock;
            AbIBarcodeOpeningStock barcode_opening = data as AbIBarcodeOpeningStock;
            AbIInventoryToAsset to_asset = data as AbIInventoryToAsset;
            AbIAssetToInventory to_inventory = data as AbIAssetToInventory;
            // Opening stock has no header fields of its own: location and warehouse come from the
            // opening object, and the number and narration are fixed.
            if (opening != null || barcode_opening != null)
            {
                // Opening stock stands on the day before the books start.
                h = new StockPostingHeader();
                h.location_id = opening != null ? opening.location_id : barcode_opening.location_id;
                h.warehouse_id = opening != null ? opening.warehouse_id : barcode_opening.warehouse_id;
                // Book start date minus one day, e.g. a book start on the first of a month posts
                // the opening on the last day of the month before.
                h.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(general.book_start_date).AddDays(-1));
                h.vno = "Opening";
                h.narration = "Opening Stock";
                // The opening readers add to lstStockPosting themselves; any non-Success result
                // stops the save.
                ret = opening != null ? FABStockPosting.OpeningStock(apiData, opening, vid, lstStockPosting)
                    : FABStockPosting.OpeningStockBarcode(apiData, barcode_opening, h.warehouse_id, lstStockPosting);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
            }
            else if (to_asset != null)
            {
                h = GetStockPostingHeader(data);
                // A zero quantity is treated as one unit. For example, cost 500 with quantity 3
                // issues 3 units for 1500 (rate 500), and quantity 0 issues 1 unit for 500.
                double amount = to_asset.cost * (to_asset.quantity == 0 ? 1 : to_asset.quantity);
                lstStockPosting.Add(SinglePosting(to_asset.id, to_asset.inventory_item.id, to_asset.warehouse.id, AbReceiptIssue.Issue, to_asset.quantity == 0 ? 1 : to_asset.quantity, amount, "Inventory to Asset"));
            }
            else if (to_inventory != null)
            {
                h = GetStockPostingHeader(data);
                // A returned asset receives exactly one unit of the inventory item at zero amount,
                // remarked with the asset number. Its attributes are copied from the
                // from_attribute fields.
                AbIStockPosting p = SinglePosting(to_inventory.id, to_inventory.inventory_item.id, to_inventory.warehouse.id, AbReceiptIssue.Receipt, 1, 0, "Asset to Inventory " + to_inventory.asset_no);
                p.attribute1_id = to_inventory.from_attribute1.id;
                p.attribute2_id = to_inventory.from_attribute2.id;
                p.attribute3_id = to_inventory.from_attribute3.id;
                p.attribute4_id = to_inventory.from_attribute4.id;
                p.attribute5_id = to_inventory.from_attribute5.id;
                lstStockPosting.Add(p);
            }
            else
            {
                h = GetStockPostingHeader(data);
                // A document with no lines posts nothing and succeeds. On an edit, the reversal
                // queued above still stands.
                if (h.item_detail == null || h.item_detail.Count == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
                // Two passes for jobber challans, job order issues, site reconciliation and
                // production without consumption (and its adjustment). Also two passes when the
                // inventory setup's issue_to_floor_treat_as needs the jobber consumption panel for
                // this type; one pass otherwise.
                int posting_count = VType == AbMenuMaster.JOBBER_CHALLAN || VType == AbMenuMaster.JOB_ORDER_ISSUE || VType == AbMenuMaster.Site_Reconciliation
                    || VType == AbMenuMaster.Production_Without_consumption || VType == AbMenuMaster.Production_Without_consumption_Adjustment
                    || AbGeneralFunction.IsJobberConsumptionPanelRequired(VType, inventory.issue_to_floor_treat_as) ? 2 : 1;
                FABStockPosting.AddItemDetailInPosting(apiData, VType, h.item_detail, posting_count, h.warehouse_id, h.to_warehouse_id, h.party_id, h.narration,
                    h.to_project_id, h.to_work_order_id, h.to_site_id, h.to_project_activity_id, lstStockPosting, h.payment_stage);
            }
            // Nothing to post means nothing more to queue.
            if (lstStockPosting.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // Postings whose party is not a valid GUID take the header's party.
            foreach (AbIStockPosting p in lstStockPosting)
            {
                if (!AbValidateData.IsValidGUID(p.party_id)) p.party_id = h.party_id;
            }

            string error;
            // GetItemProperties returns null on failure; its error text is reported, or "Invalid
            // items" when it gives none.
            DataSet dsItem = FABStockPosting.GetItemProperties(apiData, lstStockPosting, h.vdate, out error);
            if (dsItem == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, string.IsNullOrWhiteSpace(error) ? "Invalid items" : error);
            }
            // The balance check refuses issues that stock does not cover. On success it returns
            // the balances as JSON for Save to use.
            ret = FABStockPosting.CheckItemBalanceNew(apiData, VType, h.location_id, vid, h.vdate, h.party_id, dsItem, lstStockPosting);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // Empty JSON gives a null table rather than an empty one.
            DataTable dtBalance = string.IsNullOrWhiteSpace(ret.JsonDataTable) ? null : ABConvert.JsonToDataTable(ret.JsonDataTable);
            DataTable dtBalanceJobber = string.IsNullOrWhiteSpace(ret.JsonDataTableExtn) ? null : ABConvert.JsonToDataTable(ret.JsonDataTableExtn);
            return FABStockPosting.Save(apiData, VType, h.location_id, h.warehouse_id, vid, h.vno, h.vdate, h.party_id, h.conv_rate, approval_status, dsItem, lstStockPosting,
                lstSetData, h.ref_no, h.ref_date, dtBalance, dtBalanceJobber, h.payment_stage);
        }

        #endregion

        #region Quantity checks

        /// <summary>
        /// Lines made from a parent document (an order, a challan, a requisition, ...) may not take
        /// more than the parent line still has pending: its quantity less what other documents of
        /// this type or its twin (Purchase/PurchaseInvoice, Sales/SalesInvoice) and payment stage have already taken from it. Dispatches, material and POS
        /// documents save their links with no stage (0) whatever stage they check with (Pay,
        /// NoPayment, None): those three are one stage.
        /// </summary>
        internal static ABServiceRetObject ValidateParentAdditional(APIExtendedData apiData, AbMenuMaster VType, string vid, List<AbItemDetail> item_detail, ABPaymentStageOption payment_stage)
        {
            // A null line list has nothing to check.
            if (item_detail == null) return new ABServiceRetObject(APIReturnCode.Success, "");
            string message = "";
            string error;
            // Only lines with a valid parent detail id and a parent type that is neither 0 nor
            // this document's own type are checked. They are grouped by parent line and type, so
            // several lines drawn from one parent line are summed against it together.
            foreach (var group in item_detail.Where(d => d != null && d.parent != null && AbValidateData.IsValidGUID(d.parent.detail_id) && d.parent.vtype != 0 && d.parent.vtype != VType.GetHashCode())
                .GroupBy(d => new { detail_id = ABConvert.ToGuid(d.parent.detail_id), d.parent.vtype }))
            {
                // Parent types without a detail table, or whose table has no qty column, are
                // skipped.
                string parent_table = FABUtilityService.GetTableName((AbMenuMaster)group.Key.vtype, true);
                if (string.IsNullOrWhiteSpace(parent_table) || !HasColumn(apiData, parent_table, "qty")) continue;
                // Fetches the parent line's qty and what other documents (vid <> @4) of the linked
                // type and stage have taken from it. Links stored at NoPayment or Pay are compared
                // as 0, and a document stage of NoPayment or Pay is also sent as 0, so those
                // stages count as one.
                DataSet ds = GetMiscParam(apiData, "select p.qty, (select ifnull(sum(l.qty), 0) from tr_linkage l where l.company_id = @1 and l.parent_detail_id = p.id and " + DataAccess.LinkVtype("@3") + " and l.vid <> @4 and if(ifnull(l.payment_stage, 0) in (" + (int)ABPaymentStageOption.NoPayment + ", " + (int)ABPaymentStageOption.Pay + "), 0, ifnull(l.payment_stage, 0)) = @5) as used from "
                    + parent_table + " p where p.company_id = @1 and p.id = @2", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, group.Key.detail_id), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Int, payment_stage == ABPaymentStageOption.NoPayment || payment_stage == ABPaymentStageOption.Pay ? 0 : payment_stage.GetHashCode()));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                // A parent line that no longer exists is reported, and checking goes on with the
                // other groups.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    message += "Item : " + group.First().item.name + "  Parent document line not found (" + group.First().parent.vno + ")" + Environment.NewLine;
                    continue;
                }
                // Pending is the parent's absolute qty less what is used. For example, parent 10
                // with 6 used leaves 4, and two lines of 3 and 2 (total 5) are reported. Both
                // sides are rounded to 3 decimals so tiny float differences do not refuse.
                double pending = Math.Abs(ABConvert.ToDouble(ds.Tables[0].Rows[0]["qty"])) - ABConvert.ToDouble(ds.Tables[0].Rows[0]["used"]);
                double qty = group.Sum(d => Math.Abs(d.qty));
                if (Math.Round(qty, 3) > Math.Round(pending, 3))
                {
                    message += "Item : " + group.First().item.name + "  Against " + group.First().parent.vno + "  Qty: " + Math.Round(qty, 3) + "  Pending: " + Math.Round(pending, 3) + Environment.NewLine;
                }
            }
            // All groups are checked first, so one refusal lists every item that exceeds its
            // parent.
            return string.IsNullOrWhiteSpace(message) ? new ABServiceRetObject(APIReturnCode.Success, "")
                : new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Quantity exceeds pending quantity of parent document" + Environment.NewLine + Environment.NewLine + message);
        }

        /// <summary>
        /// The lines of a parent document pulled for a document of type VType (an inter-branch issue for its receipt): each
        /// with what is still pending, its quantity and amount less what documents of this type took (tr_linkage), as
        /// ValidateParentAdditional allows them, its batch less what they took of that batch; lines with nothing left are left out.
        /// </summary>
        internal static void KeepPendingLines(APIExtendedData apiData, AbMenuMaster VType, string parent_id, List<AbItemDetail> item_detail)
        {
            string error;
            // Per parent line of parent_id, sums the linked qty of documents of this link type. It
            // also sums the batch qty of linked lines whose batch number matches the parent line's
            // batch.
            DataSet ds = GetMiscParam(apiData, "select l.parent_detail_id, sum(l.qty) as used, sum(b.qty) as batch_used from tr_linkage l left outer join tr_batch p on p.id = l.parent_detail_id " +
                " left outer join tr_batch b on b.id = l.detail_id and b.batch_no = p.batch_no where l.company_id = @1 and l.parent_vid = @2 and " + DataAccess.LinkVtype("@3") + " group by l.parent_detail_id",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, parent_id), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()));
            // With no line list or no links yet, the lines are left whole.
            if (item_detail == null || ABConvert.IsEmptyDataSet(ds)) return;
            // Loops over a copy because lines are removed from item_detail during the loop.
            foreach (AbItemDetail line in item_detail.ToList())
            {
                DataRow used = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["parent_detail_id"]) == ABConvert.ToGuid(line.id));
                // Lines nothing has been taken from, and zero-qty lines (which would divide by
                // zero), stay as they are.
                if (used == null || line.qty == 0) continue;
                // Share is the fraction still pending. For example, qty 10 with 4 used gives 0.6,
                // leaving qty 6 with amount and taxable scaled by the same 0.6. With 10 used, the
                // pending qty rounds to 0 and the line is removed from the list.
                double share = (Math.Abs(line.qty) - ABConvert.ToDouble(used["used"])) / Math.Abs(line.qty);
                if (Math.Round(share * Math.Abs(line.qty), 3) <= 0) item_detail.Remove(line);
                line.qty *= share;
                line.amount *= share;
                line.taxable *= share;
                // The batch quantity is reduced by what linked documents took of that same batch.
                if (line.batch_detail != null) line.batch_detail.batch_qty -= ABConvert.ToDouble(used["batch_used"]);
            }
        }

        /// <summary>
        /// Every line needs an item and a quantity (a negative one only where the line carries its
        /// own direction, as in stock adjustments); and when a saved document is edited, a line
        /// that later documents have already taken from cannot go below what they took, nor be
        /// removed.
        /// </summary>
        internal static ABServiceRetObject ValidateProcessQty(APIExtendedData apiData, AbMenuMaster VType, string vid, List<AbItemDetail> item_detail, bool is_new_mode)
        {
            // Both an empty and a null line list are refused.
            if (item_detail == null || item_detail.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item detail cannot be left blank");
            }
            foreach (AbItemDetail row in item_detail)
            {
                if (row == null || row.item == null || !AbValidateData.IsValidGUID(row.item.id))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item cannot be left blank");
                }
                // A line needs a quantity or a free quantity; a free-only line passes.
                if (row.qty == 0 && row.free_qty == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Qty cannot be zero for item " + row.item.name);
                }
            }
            // A new document has no later documents yet, so the linkage check is only for edits.
            if (is_new_mode) return new ABServiceRetObject(APIReturnCode.Success, "");

            string error;
            // Per line of this document, sums what other documents took from it, leaving out any
            // document with a cancelled linkage row. max(vno) names one of those documents in the
            // message.
            DataSet ds = GetMiscParam(apiData, "select parent_detail_id, sum(qty) as used, max(vno) as vno from tr_linkage where company_id = @1 and parent_vid = @2 and vid <> @2 and vid not in (select c.vid from tr_linkage c where c.company_id = @1 and c.cancel_flag = 1) group by parent_detail_id",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                Guid detail_id = ABConvert.ToGuid(dr["parent_detail_id"]);
                double used = ABConvert.ToDouble(dr["used"]);
                // Links with zero quantity do not hold a line.
                if (used == 0) continue;
                List<AbItemDetail> lines = item_detail.Where(d => ABConvert.ToGuid(d.id) == detail_id).ToList();
                // A line that later documents took from must still be in the edited document.
                if (lines.Count == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A line already used in " + ABConvert.ToString(dr["vno"]) + " cannot be removed");
                }
                // Lines sharing the id are summed by absolute qty. For example, 7 already used
                // refuses an edit down to 5. The first failure is returned, not a list.
                double qty = lines.Sum(d => Math.Abs(d.qty));
                if (Math.Round(qty, 3) < Math.Round(used, 3))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Qty of item " + lines[0].item.name + " cannot be less than " + Math.Round(used, 3) + " already used in " + ABConvert.ToString(dr["vno"]));
                }
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// With several MRPs of an item in stock (sales setup: multiple MRP), an issue at an MRP
        /// may not take more than the stock received at that MRP at the location, unless the item
        /// skips multiple MRPs or negative stock is allowed.
        /// </summary>
        internal static ABServiceRetObject CheckMRPStock(APIExtendedData apiData, AbMenuMaster VType, string location_id, string vid, List<AbItemDetail> item_detail)
        {
            // Runs only when the sales setup uses multiple MRPs and negative stock is not allowed.
            if (item_detail == null || !ServerStatic.GetCompanySalesSetup(apiData).use_multiple_mrp || ServerStatic.GetCompanyInventorySetup(apiData).allow_negative_stock)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // Checks issue lines with a positive MRP whose item does not skip multiple MRPs,
            // grouped by item and MRP so split lines are summed.
            var lines = item_detail.Where(d => d != null && d.item != null && d.mrp > 0 && IsIssue(VType, d) && (d.item_info == null || !d.item_info.skip_multi_mrp))
                .GroupBy(d => new { item = ABConvert.ToGuid(d.item.id), d.mrp }).ToList();
            if (lines.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            // Balance per item and MRP at the location (branch_id): rows with ri_tag 0 add, others
            // subtract. This document's own rows are excluded, so an edit is not held to its
            // earlier postings.
            DataSet ds = GetMiscParam(apiData, "select item_id, mrp, sum(case when ri_tag = 0 then qty else -qty end) as balance from et_stock where company_id = @1 and branch_id = @2 and vid <> @3 and item_id in ("
                + GuidInList(lines.Select(l => l.Key.item.ToString())) + ") group by item_id, mrp", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, location_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            string message = "";
            foreach (var l in lines)
            {
                // MRPs are matched after rounding to 2 decimals; an MRP with no rows has a balance
                // of 0.
                double balance = ABConvert.IsEmptyDataSet(ds) ? 0 : ds.Tables[0].Rows.Cast<DataRow>()
                    .Where(r => ABConvert.ToGuid(r["item_id"]) == l.Key.item && Math.Round(ABConvert.ToDouble(r["mrp"]), 2) == Math.Round(l.Key.mrp, 2)).Sum(r => ABConvert.ToDouble(r["balance"]));
                // Free quantity also leaves stock. For example, a balance of 10 at an MRP refuses
                // lines of 8 plus 3 free.
                double qty = l.Sum(d => Math.Abs(d.qty) + Math.Abs(d.free_qty));
                if (Math.Round(qty, 3) > Math.Round(balance, 3))
                {
                    message += "Item : " + l.First().item.name + "  MRP: " + l.Key.mrp + "  Voucher Qty: " + Math.Round(qty, 3) + "  Balance: " + Math.Round(balance, 3) + Environment.NewLine;
                }
            }
            return string.IsNullOrWhiteSpace(message) ? new ABServiceRetObject(APIReturnCode.Success, "")
                : new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, "Insufficient MRP-wise Balance" + Environment.NewLine + Environment.NewLine + message);
        }

        /// <summary>
        /// Material ordered or issued for a project may not go beyond the project's bill of
        /// quantities (tr_project_boq / tr_project_boq_detail) for the item, counting what other
        /// documents of this type have already taken for the project; an item outside the bill is
        /// not limited. The finance setup's budget control decides whether to check and whether
        /// an excess refuses the save or is only reported.
        /// </summary>
        internal static ABServiceRetObject CheckProjectBudgetAtPurOrderAndMaterialIssue(APIExtendedData apiData, AbMenuMaster VType, string vid, List<AbItemDetail> item_detail)
        {
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            // No finance setup, or budget control set to DontCheckForBudget, skips the check.
            if (item_detail == null || finance == null || finance.budget_exceed_control == ABBudgetExceedControl.DontCheckForBudget)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // Lines without a valid project are not limited. The rest are grouped by project and
            // item so several lines of one item count together.
            var groups = item_detail.Where(d => d != null && d.item != null && d.project != null && AbValidateData.IsValidGUID(d.project.id))
                .GroupBy(d => new { project = ABConvert.ToGuid(d.project.id), item = ABConvert.ToGuid(d.item.id) }).ToList();
            // Used quantities are read from this type's own detail table; a type without one is
            // not checked.
            string detail_table = FABUtilityService.GetTableName(VType, true);
            if (groups.Count == 0 || string.IsNullOrWhiteSpace(detail_table)) return new ABServiceRetObject(APIReturnCode.Success, "");
            string message = "";
            string error;
            foreach (var g in groups)
            {
                // boq_qty sums the item across the project's BOQ detail rows. used_qty sums this
                // type's detail rows whose extension row names the project, leaving out this
                // document so an edit is not counted twice.
                DataSet ds = GetMiscParam(apiData, "select (select sum(bd.qty) from tr_project_boq_detail bd inner join tr_project_boq b on b.id = bd.vid where b.company_id = @1 and b.project_id = @2 and bd.item_id = @3) as boq_qty, "
                    + " (select sum(det.qty) from " + detail_table + " det inner join tr_document_extin_detail ext on ext.id = det.id where det.company_id = @1 and det.vtype = @4 and ext.project_id = @2 and det.item_id = @3 and det.vid <> @5) as used_qty",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, g.Key.project), new QueryParamML(ParamTypeML.Guid, g.Key.item),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()), new QueryParamML(ParamTypeML.Guid, vid));
                // A null BOQ sum means the item is not in the project's bill, so it is not
                // limited.
                if (ABConvert.IsEmptyDataSet(ds) || ds.Tables[0].Rows[0]["boq_qty"] == DBNull.Value) continue;
                double boq = ABConvert.ToDouble(ds.Tables[0].Rows[0]["boq_qty"]);
                double used = ABConvert.ToDouble(ds.Tables[0].Rows[0]["used_qty"]);
                double qty = g.Sum(d => Math.Abs(d.qty));
                // Used plus this document against the bill. For example, BOQ 100 with 70 used
                // refuses 40 more (110).
                if (Math.Round(used + qty, 3) > Math.Round(boq, 3))
                {
                    message += "Item : " + g.First().item.name + "  Project: " + g.First().project.name + "  BOQ Qty: " + Math.Round(boq, 3) + "  Used: " + Math.Round(used, 3) + "  This: " + Math.Round(qty, 3) + Environment.NewLine;
                }
            }
            if (string.IsNullOrWhiteSpace(message)) return new ABServiceRetObject(APIReturnCode.Success, "");
            // Prohibit refuses the save; any other action returns Success with the same report as
            // its message.
            if (finance.budget_action == ABBudgetActionType.Prohibit)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Project budget exceeded" + Environment.NewLine + Environment.NewLine + message);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "Project budget exceeded" + Environment.NewLine + message);
        }

        #endregion
    }
}
