/*
 * Builds new sales invoices, sales returns, sales challans or return challans in bulk from the
 * pending lines of the source documents chosen by id, and saves each one. A single query brings
 * back the pending detail rows for the chosen parents. Each source document is built once, from
 * the first row that carries its id: the header comes from that row, and each detail row becomes a
 * priced line. A line is priced from the item master and item info, its item-wise charges and its
 * tax, and the line totals then give the bill amount. Invoices and sales returns are saved through
 * SaveUpdate_Invoice and the challan types through SaveUpdate_Delivery. Failures for single lines
 * or documents are collected in one table, and the call still returns Success when the loop
 * finishes.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Linq;
using System.Reflection;
using StackExchange.Redis;
using System.IO.Compression;
using Integration;
using Newtonsoft.Json;
using System.ServiceModel.Web;
using RestSharp;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Builds one target document for each selected source document. The return code reflects
        /// the whole batch, and failures for individual documents are returned as a table.
        /// </summary>
        public ABServiceRetObject GenerateBulkDocument(AbMenuMaster PendingType,string for_date, string posting_warehouse_id, List<string> lstVID)
        {
            // ordinary is not a bulk mode.
            if (PendingType == AbMenuMaster.ordinary)
            {
                // This check comes before any lookup or query, so a plain document type sent as
                // the mode costs no database work.
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : PendingType");
            }
            // An empty list is rejected here as well as a null one. The trailing-comma Remove
            // further down depends on this, because an empty list would leave params_list as an
            // empty string and Remove(-1) would throw.
            if (lstVID == null || lstVID.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstVID");
            }
            // retObj is passed to GetExtendedData. If no extended data comes back, this object is
            // returned to the caller as it stands. Later it is reused to hold the result of each
            // document's save.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.APIFailed, "Error");

            // data supplies the enterprise and company ids for the query parameters. It is also
            // passed to every FABDataService and ServerStatic call below, so all lookups and saves
            // in one call share the same context.
            APIExtendedData data = APIExtendedData.GetExtendedData(retObj, false);
            if (data == null)
                return retObj;

            // Err is filled through GetData's out parameter. Any text left in it after the query
            // ends the call before a single document is built.
            string Err = "";
            // voucher_type and SourceType stay ordinary when the switch below has no case for the
            // mode. They are both passed to the query as integers, and voucher_type also picks the
            // document branch and the setups.
            AbMenuMaster voucher_type = AbMenuMaster.ordinary;
            AbMenuMaster SourceType = AbMenuMaster.ordinary;
            // additional_condition is text that is put straight into the query, not bound as a
            // value, so the quoting in the loop below is what keeps each id inside its literal.
            string additional_condition = "";
            string params_list = "";
            // Example: the ids x and o'k give 'x','o''k', here, and the trailing comma is dropped
            // below.
            foreach (var item in lstVID)
            {
                // Each id is quoted with backslashes doubled and single quotes doubled, so that it
                // stays a single MySQL string literal inside the IN list. A null id becomes an
                // empty literal.
                params_list += "'" + (item ?? "").Replace("\\", "\\\\").Replace("'", "''") + "',";
            }
            // Drops the trailing comma. lstVID is known to be non-empty at this point, so the list
            // is never empty.
            params_list = params_list.Remove(params_list.Length - 1);

            // For the ids x and y the fragment reads " and parent.id in ('x','y')". Because it
            // starts with "and", it has to follow a condition that is already in the query text.
            additional_condition += " and parent.id in (" + params_list + ")";

            // Every query, lookup and save below runs inside this try. An exception at any point
            // ends the whole batch with APIFailed, and the documents that did not fail are not
            // listed.
            try
            {
                // None is what gets passed to GetData when the mode has no case below.
                DataAccess.GetQuerySubType gsub_type = DataAccess.GetQuerySubType.None;
                // Maps the bulk mode to the query shape, the target document type and the source
                // document type. An unlisted mode leaves all three as None/ordinary.
                switch (PendingType)
                {
                    // The source type decides which query is used. Sales orders and return plans
                    // go through the pending-order query, and challans and return challans go
                    // through the pending-dispatch query. The query choice is checked again later
                    // to decide whether payment_term_id is read from the row.
                    case AbMenuMaster.bulk_invoice_from_sales_order:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail;
                        voucher_type = AbMenuMaster.sales_invoice;
                        SourceType = AbMenuMaster.sales_order;
                        break;
                    case AbMenuMaster.bulk_invoice_from_sales_challan:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingDispatchDetail;
                        voucher_type = AbMenuMaster.sales_invoice;
                        SourceType = AbMenuMaster.sales_challan;
                        break;
                    case AbMenuMaster.bulk_challan_from_sales_order:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail;
                        voucher_type = AbMenuMaster.sales_challan;
                        SourceType = AbMenuMaster.sales_order;
                        break;
                    case AbMenuMaster.bulk_sales_return_from_return_plan:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail;
                        voucher_type = AbMenuMaster.sales_return;
                        SourceType = AbMenuMaster.return_plan;
                        break;
                    case AbMenuMaster.bulk_sales_return_from_return_challan:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingDispatchDetail;
                        voucher_type = AbMenuMaster.sales_return;
                        SourceType = AbMenuMaster.sales_return_challan;
                        break;
                    case AbMenuMaster.bulk_return_challan_from_return_plan:
                        gsub_type = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail;
                        voucher_type = AbMenuMaster.sales_return_challan;
                        SourceType = AbMenuMaster.return_plan;
                        break;
                    default:
                        break;
                }

                // Only rate_preference is read from this setup, and it is read once per priced
                // line. It decides whether a line's rate comes from item info or from the source
                // row.
                ABGeneral.AbIDocumentGeneralConfiguration doc_config = ServerStatic.GetDocumentSetup(data, voucher_type);
                // additional_condition is placed directly into the query text to limit results to
                // the selected parent documents.
                DataSet ds = DataAccess.GetData(data, DatabaseType.Online, gsub_type, out Err, new QueryParamML(ParamTypeML.Guid, data.enterprise_id), new QueryParamML(ParamTypeML.Guid, data.company_id), new QueryParamML(ParamTypeML.Int, (int)voucher_type), new QueryParamML(ParamTypeML.Int, (int)SourceType),new QueryParamML(ParamTypeML.ReplaceInQuery, additional_condition));

                // A query error is returned as it is, and nothing is built.
                if (!string.IsNullOrWhiteSpace(Err))
                {
                    return new ABServiceRetObject(APIReturnCode.APIFailed, Err);
                }
                // This covers ids that match no pending lines, and also ids whose lines are no
                // longer pending.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // No pending rows for the given ids is reported as invalid input rather than
                    // as an empty success.
                    return new ABServiceRetObject(APIReturnCode.APIFailed, "Invalid Input: lstVID");
                }
                // This list holds the parent ids already built, in the order they first appear in
                // the result. Each id is added before its document is built, so a document whose
                // lines fail is not attempted again from its other rows.
                List<string> Voucher_id_list = new List<string>();

                // This cache is shared by both document branches for the length of one call. Only
                // lookups that succeed are stored, so an item whose master fetch failed is fetched
                // again the next time it appears.
                Dictionary<string, AbIItemMaster> Item_MasterList = new Dictionary<string, AbIItemMaster>();
                // The posting ledger and charge setups come from the sales or purchase setup,
                // depending on the module of the target voucher type.
                string posting_ledger_id = ABConvertBusiness.ToModuleType(voucher_type) == AbModules.Sales ? ServerStatic.GetCompanyFinanceSetup(data).GetDefaultLedger(ABDefaultLedger.SalesLedger).id : ServerStatic.GetCompanyFinanceSetup(data).GetDefaultLedger(ABDefaultLedger.PurchaseLedger).id;


                // The item-wise charges are read by position. The first three entries line up with
                // the misc1, misc2 and misc3 rates and values on each line.
                List<ABBillingSetup> item_wise_Charge = ABConvertBusiness.ToModuleType(voucher_type) == AbModules.Sales ? ServerStatic.GetCompanySalesSetup(data).billing_setup_item_wise : ServerStatic.GetCompanyPurchaseSetup(data).billing_setup_item_wise;
                // The document-wise charges are not priced per line here. They are only passed on
                // to GetTaxable and CalculateBillAmount.
                List<ABBillingSetup> document_wise_Charge = ABConvertBusiness.ToModuleType(voucher_type) == AbModules.Sales ? ServerStatic.GetCompanySalesSetup(data).billing_setup_document_wise : ServerStatic.GetCompanyPurchaseSetup(data).billing_setup_document_wise;


                // Collects one row per failure: the source voucher number and its message. It is
                // returned as JSON even when the overall call succeeds.
                DataTable dtFailDocument = new DataTable();
                // Every detail row is visited, but only the first row for each parent id starts a
                // document. The rows after it are skipped because their id is already in
                // Voucher_id_list.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The id column holds the parent document's id. It also becomes
                    // ItemModel.parent.vid for every line built from that parent.
                    string Voucher_id = ABConvert.ToString(row["id"]);
                    // The query returns one row per detail line. Grouping by parent id builds each
                    // document only once, and item_row holds all of its lines.
                    if (!Voucher_id_list.Contains(Voucher_id))
                    {
                        // The id is recorded before the document is built, so the check above
                        // skips all the remaining rows of this parent.
                        Voucher_id_list.Add(Voucher_id);
                        // The voucher id comes from the query result and is placed inside the
                        // filter expression.
                        var item_row = ds.Tables[0].Select(("id = '" + Voucher_id + "'"));
                        // Invoices and sales returns are built as AbIInvoice; challans and return
                        // challans are built as AbIDelivery.
                        if (voucher_type == AbMenuMaster.sales_invoice || voucher_type == AbMenuMaster.sales_return)
                        {

                            // Every header field is read from the first row of the group,
                            // item_row[0], so the query is expected to repeat the header columns
                            // on each detail row. The date comes from for_date and the warehouse
                            // from posting_warehouse_id, the same for every document in the batch.
                            // A new id is made for each document.
                            AbIInvoice MainModel = new AbIInvoice()
                            {
                                id = Guid.NewGuid().ToString(),
                                voucher_number = new AbIVoucherNumbering(),
                                vdate = for_date,
                                location = { id = ABConvert.ToString(item_row[0]["branch_id"]) },
                                warehouse = { id = posting_warehouse_id },
                                type = AbInvoiceType.ordinary,
                                reason_for_issue_note = ABReasonForIssueNote.Ordinary,
                                category = { id = ABConvert.ToString(item_row[0]["category_id"]) },
                                party = { id = ABConvert.ToString(item_row[0]["party_id"]) },
                                gst_type = ABConvert.ToInt32(item_row[0]["gst_type"]),
                                logistic = { place_of_supply = { id = ABConvert.ToString(item_row[0]["place_of_supply_id"]) } },
                                cash_bank_gl = { id = "" },
                                party_email = ABConvert.ToString(item_row[0]["party_email"]),
                                billing_address = ABConvert.ToString(item_row[0]["billing_address"]),
                                party_gst_no = ABConvert.ToString(item_row[0]["party_gst_no"]),
                                party_contact_person = ABConvert.ToString(item_row[0]["party_contact_person"]),
                                shipping_address = ABConvert.ToString(item_row[0]["shipping_address"]),
                                currency_code = ABConvert.ToString(item_row[0]["currency_code"]),
                                conversion_rate = ABConvert.ToDouble(item_row[0]["conv_rate"]),
                                salesman = { id = ABConvert.ToString(item_row[0]["salesman_id"]) },
                                ref_no = ABConvert.ToString(item_row[0]["ref_no"]),
                                ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(item_row[0]["ref_date"])),
                                agent = { id = ABConvert.ToString(item_row[0]["agent_id"]) },
                                tax_style = ABConvert.ToInt32(item_row[0]["tax_style"]),
                                udf_list = new List<string> { ABConvert.ToString(item_row[0]["udf1"]), ABConvert.ToString(item_row[0]["udf2"]), ABConvert.ToString(item_row[0]["udf3"]), ABConvert.ToString(item_row[0]["udf4"]), ABConvert.ToString(item_row[0]["udf5"]) },
                                ledger_attribute_list = new List<AbIIDValue> { new AbIIDValue(ABConvert.ToString(""), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(""), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(""), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(""), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(""), ABConvert.ToString("")) },
                                remark = "Auto Generate from Bulk Process",
                                item_detail = new List<AbItemDetail>()
                            };
                            // A zero conversion rate becomes 1, so that amounts passed on with it
                            // are not scaled to zero.
                            if (MainModel.conversion_rate == 0)
                                MainModel.conversion_rate = 1;
                            // Payment term is only read for order-based sources; the
                            // dispatch-detail query is not relied on to return that column.
                            if (gsub_type == DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail)
                                MainModel.payment_term.id = ABConvert.ToString(item_row[0]["payment_term_id"]);
                            // Document-level charges are copied only when the query returns them;
                            // otherwise they keep their defaults.
                            if (item_row[0].Table.Columns.Contains("misc1_rate"))
                            {
                                // These document-level misc values are copied as they stand and
                                // not worked out again. They reach CalculateBillAmount together
                                // with the item-level totals.
                                MainModel.document_billing_charges.misc1_rate = ABConvert.ToDouble(item_row[0]["misc1_rate"]);
                                MainModel.document_billing_charges.misc1_value = ABConvert.ToDouble(item_row[0]["misc1_value"]);
                                MainModel.document_billing_charges.misc2_rate = ABConvert.ToDouble(item_row[0]["misc2_rate"]);
                                MainModel.document_billing_charges.misc2_value = ABConvert.ToDouble(item_row[0]["misc2_value"]);
                                MainModel.document_billing_charges.misc3_rate = ABConvert.ToDouble(item_row[0]["misc3_rate"]);
                                MainModel.document_billing_charges.misc3_value = ABConvert.ToDouble(item_row[0]["misc3_value"]);
                            }
                            // Each row in item_row is one pending detail line of this source
                            // document. The lines are added in the order the query returns them.
                            foreach (DataRow row1 in item_row)
                            {
                                // Each line gets a new id. The quantity is taken as it stands from
                                // the source row, and every line posts to the same ledger,
                                // posting_ledger_id.
                                AbItemDetail ItemModel = new AbItemDetail()
                                {
                                    id = Guid.NewGuid().ToString(),
                                    item = { id = ABConvert.ToString(row1["item_id"]) },
                                    sub_item = { id = ABConvert.ToString(row1["sub_item_id"]) },
                                    print_description = ABConvert.ToString(row1["print_description"]),
                                    attribute_list = new List<AbIIDValue> { new AbIIDValue(ABConvert.ToString(row1["attribute1_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute2_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute3_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute4_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute5_id"]), ABConvert.ToString("")) },
                                    item_master_udf1 = ABConvert.ToString(row1["item_master_udf1"]),
                                    item_master_udf2 = ABConvert.ToString(row1["item_master_udf2"]),
                                    item_master_udf3 = ABConvert.ToString(row1["item_master_udf3"]),
                                    item_master_udf4 = ABConvert.ToString(row1["item_master_udf4"]),
                                    item_master_udf5 = ABConvert.ToString(row1["item_master_udf5"]),
                                    mrp = ABConvert.ToDouble(row1["mrp"]),
                                    qty = ABConvert.ToDouble(row1["qty"]),
                                    unit = { id = ABConvert.ToString(row1["unit_id"]) },
                                    pack_unit = { id = ABConvert.ToString(row1["pack_unit_id"]) },
                                    grand_pack_unit = { id = ABConvert.ToString(row1["gpack_unit_id"]) },
                                    salesman = { id = ABConvert.ToString(row1["det_salesman_id"]) },
                                    posting_gl = { id = posting_ledger_id },
                                };

                                // ItemMaster stays null until it is found either in the cache or
                                // through Display_Item.
                                AbIItemMaster ItemMaster = null;
                                // Item masters are cached per item id for the whole call, so
                                // repeated items across documents fetch the master only once.
                                if (Item_MasterList.ContainsKey(ItemModel.item.id))
                                {
                                    // This is a cache hit, so no service call is made for this
                                    // item.
                                    ItemMaster = Item_MasterList[ItemModel.item.id];
                                }
                                else
                                {
                                    // The master is returned as JSON in JsonDataTable and is
                                    // turned into an AbIItemMaster just below.
                                    ABServiceRetObject _item_master = FABDataService.Display_Item(data, ItemModel.item.id, true);
                                    if (_item_master.ReturnCode != APIReturnCode.Success)
                                    {
                                        // row and row1 belong to the same parent, because item_row
                                        // is filtered by that parent's id, so the source voucher
                                        // number is correct. One source document can add several
                                        // rows to the table, one for each line that fails.
                                        AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), _item_master.Message);
                                        // A failed master lookup records the source voucher number
                                        // and skips only this line; the document is still built
                                        // and saved from its other lines.
                                        continue;
                                    }
                                    if (_item_master != null)
                                    {
                                        // Only a master that was fetched successfully is added to
                                        // the cache, under its item id.
                                        ItemMaster = ABConvert.JsonToClass(typeof(AbIItemMaster), _item_master.JsonDataTable) as AbIItemMaster;
                                        Item_MasterList.Add(ItemModel.item.id, ItemMaster);
                                    }
                                }
                                // Each line gets its own display copy of the master. The item info
                                // returned by GetItemInfo below is kept separate and is used for
                                // pricing.
                                ItemModel.item_info = new AbIItemInfoInDisplay();
                                ItemModel.item_info.CopyFrom(ItemMaster);


                                // This is called once for every line and is not cached, because
                                // its arguments include the new document's id, date, party,
                                // branch, warehouse and GST type. BulkProcess tells the service
                                // which kind of caller it is.
                                ABServiceRetObject item_info = FABDataService.GetItemInfo(data, ItemModel.item.id, MainModel.gst_type, MainModel.location.id, MainModel.party.id, ABConvert.ToString(MainModel.warehouse.id), MainModel.id, MainModel.vdate, voucher_type, "", "", 0, "", "", AbGetItemInfoCallingFrom.BulkProcess);
                                // No continue is needed on this failure path, because the pricing,
                                // the totals and the Add all sit in the else branch.
                                if (item_info.ReturnCode != APIReturnCode.Success)
                                {
                                    // A failed item-info lookup logs the voucher and leaves the
                                    // line out of the document.
                                    AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), item_info.Message);
                                }
                                else
                                {
                                    // This parsed item info supplies rate_per, stock_vs_pack, the
                                    // tax code, the tax rate and, depending on the preference, the
                                    // rate and misc rates.
                                    AbIItemInfo ItemInfoModel = ABConvert.JsonToClass(typeof(AbIItemInfo), item_info.JsonDataTable) as AbIItemInfo;
                                    // With item-master preference, the rate and the line misc
                                    // rates come from GetItemInfo. Otherwise they come from the
                                    // source document, preferring detail-level misc columns over
                                    // header-level ones when the query returns them.
                                    if (doc_config.rate_preference == AbRatePreference.item_master)
                                    {
                                        // With item-master preference, the rate and all three line
                                        // misc rates come from item info, and the source row's
                                        // rate is ignored.
                                        ItemModel.rate = ItemInfoModel.rate;
                                        ItemModel.misc1_rate = ItemInfoModel.misc1;
                                        ItemModel.misc2_rate = ItemInfoModel.misc2;
                                        ItemModel.misc3_rate = ItemInfoModel.misc3;
                                    }
                                    else
                                    {
                                        // Otherwise the source document's rate is kept.
                                        ItemModel.rate = ABConvert.ToDouble(row1["rate"]);
                                        // When the query returns neither the det_ columns nor the
                                        // header misc columns, the misc rates keep their defaults.
                                        if (row1.Table.Columns.Contains("det_misc1_rate"))
                                        {
                                            ItemModel.misc1_rate = ABConvert.ToDouble(row1["det_misc1_rate"]);
                                            ItemModel.misc2_rate = ABConvert.ToDouble(row1["det_misc2_rate"]);
                                            ItemModel.misc3_rate = ABConvert.ToDouble(row1["det_misc3_rate"]);
                                        } else if (row1.Table.Columns.Contains("misc1_rate"))
                                        {
                                            ItemModel.misc1_rate = ABConvert.ToDouble(row1["misc1_rate"]);
                                            ItemModel.misc2_rate = ABConvert.ToDouble(row1["misc2_rate"]);
                                            ItemModel.misc3_rate = ABConvert.ToDouble(row1["misc3_rate"]);
                                        }
                                    }
                                    // The amount is priced per rate_per units. Example: qty 50,
                                    // rate 200, rate_per 100 gives 100.
                                    ItemModel.amount = ItemModel.qty * ItemModel.rate / ItemInfoModel.rate_per;
                                    // Pack quantity derives from stock units. Example: qty 24 with
                                    // stock_vs_pack 12 gives 2 packs.
                                    ItemModel.pack_qty = ItemModel.qty / ItemInfoModel.stock_vs_pack;
                                    // A garment item on a sales return gets one barcode entry that
                                    // carries the line's quantities and attributes. The entry's
                                    // sales_rate is set to the line's MRP, not to the line's rate.
                                    if (ItemModel.item_info.garment_item_type == ABBusinessItemType.GarmentsItem && voucher_type == AbMenuMaster.sales_return)
                                    {
                                        AbIBarcode ibarcode = new AbIBarcode();
                                        ibarcode.qty = ABConvert.ToDouble(ItemModel.qty);
                                        ibarcode.pack_qty = ABConvert.ToDouble(ItemModel.pack_qty);
                                        ibarcode.gpack_qty = ABConvert.ToDouble(ItemModel.grand_pack_qty);
                                        // attribute_list always has five entries here, because the
                                        // initializer above builds five. That makes indexes 0 to 4
                                        // valid.
                                        ibarcode.attrib1.SetValue(ItemModel.attribute_list[0]);
                                        ibarcode.attrib2.SetValue(ItemModel.attribute_list[1]);
                                        ibarcode.attrib3.SetValue(ItemModel.attribute_list[2]);
                                        ibarcode.attrib4.SetValue(ItemModel.attribute_list[3]);
                                        ibarcode.attrib5.SetValue(ItemModel.attribute_list[4]);
                                        ibarcode.sales_rate = ABConvert.ToDouble(ItemModel.mrp);
                                        ItemModel.barcode_details = new List<AbIBarcode> { ibarcode };
                                    }
                                    // These parent fields link the new line back to the source
                                    // detail row and its header: the voucher, its number, date,
                                    // type and reference.
                                    ItemModel.line_level_barcode = ABConvert.ToString(row1["barcode"]);
                                    ItemModel.parent.detail_id = ABConvert.ToString(row1["detail_id"]);
                                    ItemModel.parent.vid = ABConvert.ToString(row1["id"]);
                                    ItemModel.parent.vno = ABConvert.ToString(row1["vno"]);
                                    ItemModel.parent.date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row1["vdate"]));
                                    ItemModel.parent.ref_no = ABConvert.ToString(row1["ref_no"]);
                                    ItemModel.parent.ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row1["ref_date"]));
                                    ItemModel.parent.vtype = ABConvert.ToInt32(row1["vtype"]);
                                    // The tax code from item info is used first, and the source
                                    // row's tax_id is used only when that code is not a valid
                                    // GUID.
                                    ItemModel.tax.id = ItemInfoModel.tax_code_id;
                                    // When item info gives no valid tax code, the source line's
                                    // tax is used instead (as for a challan below).
                                    if (!AbValidateData.IsValidGUID(ItemModel.tax.id))
                                        ItemModel.tax.id = ABConvert.ToString(row1["tax_id"]);

                                    // Charge slots map by position: item_wise_Charge[0..2] pair
                                    // with misc1..misc3. misc_value has exactly three entries, so
                                    // the loop below assumes at most three item-wise charges.
                                    List<double> misc_rate = new List<double> { ItemModel.misc1_rate, ItemModel.misc2_rate, ItemModel.misc3_rate };
                                    // misc_value starts at zero, so a slot that no charge sets
                                    // keeps 0.
                                    List<double> misc_value = new List<double> { 0, 0, 0 };
                                    // misc_count is the slot index. Each branch below advances it
                                    // exactly once for each charge, so it always equals the
                                    // charge's position in item_wise_Charge.
                                    int misc_count = 0;
                                    // With no item-wise setup at all, the three line misc values
                                    // stay 0.
                                    if (item_wise_Charge != null && item_wise_Charge.Count > 0)
                                    {
                                        foreach (var item in item_wise_Charge)
                                        {
                                            if (!item.is_applicable)
                                                {
                                                // An inapplicable charge still uses up its slot, so
                                                // later charges stay paired with the right misc
                                                // rate, and its value stays 0.
                                                misc_count++;
                                            }
                                            else if (item.calculation_type == ABBillingSetupCalculationType.Total)
                                            {
                                                // Total-type charges are not worked out per line, so
                                                // the line value stays 0.
                                                misc_value[misc_count] = 0;
                                                // The slot is used up even though no value is worked
                                                // out for it.
                                                misc_count++;
                                            }
                                            else
                                            {
                                                // Each percentage and per-unit result passes through
                                                // GetAmountAsPerSetup together with its own charge
                                                // setup before it is stored.
                                                if (item.calculate_on == ABBillingSetupCalculateOn.Amount)
                                                {
                                                    // Percentage charge on the line amount. Example:
                                                    // amount 1000 at a rate of 2 gives 20 before
                                                    // GetAmountAsPerSetup adjusts it.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (ItemModel.amount * misc_rate[misc_count]) / 100);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Taxable)
                                                {
                                                    // ItemModel.taxable is worked out only further down,
                                                    // so the base is the line's taxable as it stands here:
                                                    // its amount with the charges worked out so far and its
                                                    // tax rate, in the document's currency (GetTaxable
                                                    // below works it out again with all the charges).
                                                    ItemModel.misc1_value = misc_value[0];
                                                    // These partial values are written onto the line
                                                    // before GetTaxable is called. They are overwritten
                                                    // with the final values once the loop ends.
                                                    ItemModel.misc2_value = misc_value[1];
                                                    ItemModel.misc3_value = misc_value[2];
                                                    // This uses the same fallback as the final tax rate
                                                    // below, so GetTaxable sees the rate the line will
                                                    // carry in the end.
                                                    ItemModel.tax_rate = ItemInfoModel.tax_rate == 0 ? ABConvert.ToDouble(row1["tax_rate"]) : ItemInfoModel.tax_rate;
                                                    // The conversion rate passed here is 1. Example: a
                                                    // taxable of 1000 at a misc rate of 2 gives 20,
                                                    // before GetAmountAsPerSetup adjusts it.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (FABDataService.GetTaxable(data, voucher_type, item_wise_Charge, document_wise_Charge, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, ItemModel, 1) * misc_rate[misc_count]) / 100);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Quantity)
                                                {
                                                    // Per-unit charge: the rate is multiplied by the
                                                    // quantity, not taken as a percentage.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.qty * misc_rate[misc_count]);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Pack_Quantity)
                                                {
                                                    // Example: 2 packs at a rate of 15 give 30, before
                                                    // GetAmountAsPerSetup adjusts it.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.pack_qty * misc_rate[misc_count]);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.GPack_Quantity)
                                                {
                                                    // This works like the pack case, but the base is
                                                    // grand_pack_qty.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.grand_pack_qty * misc_rate[misc_count]);

                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.AccumulatedAmount)
                                                {
                                                    // Accumulated-amount charge: the base starts at the
                                                    // line amount and adds each earlier applicable
                                                    // item-wise charge value, stopping at the current
                                                    // slot. Example: amount 1000, slot 0 gives 20 and
                                                    // slot 1 is accumulated at 5%, so the base is 1020
                                                    // and the value is 51.
                                                    double accumulator = ItemModel.amount;
                                                    // The helper index walks item_wise_Charge from the
                                                    // first entry, separately from misc_count.
                                                    int misc_count_helper_one = 0;
                                                    // Inapplicable charges still advance the helper
                                                    // index so it stays aligned with the slot positions
                                                    // in item_wise_Charge and misc_value.
                                                    foreach (var _item in item_wise_Charge)
                                                    {
                                                        if (!_item.is_applicable)
                                                        {
                                                            misc_count_helper_one++;
                                                            continue;
                                                        }
                                                        // Only slots before the current one are added, so a
                                                        // charge never counts itself or any later charge in
                                                        // its own base.
                                                        if (misc_count_helper_one >= misc_count)
                                                        {
                                                            break;
                                                        }
                                                        // An earlier slot's stored value passes through
                                                        // GetAmountAsPerSetup again, with that slot's own
                                                        // setup, before it is added to the base.
                                                        accumulator = accumulator + FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count_helper_one], misc_value[misc_count_helper_one]);
                                                        misc_count_helper_one++;
                                                    }
                                                    // The rate is applied as a percentage of the
                                                    // accumulated base.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (accumulator * misc_rate[misc_count]) / 100);
                                                }
                                                // This one increment covers all six calculate_on
                                                // cases, including a value that matches none of them
                                                // and so leaves the slot at 0.
                                                misc_count++;
                                            }
                                        }
                                    }
                                    // These final values replace any partial ones written during
                                    // the Taxable case.
                                    ItemModel.misc1_value = misc_value[0];
                                    ItemModel.misc2_value = misc_value[1];
                                    ItemModel.misc3_value = misc_value[2];

                                    // State and other cess are always zeroed for bulk-generated
                                    // lines.
                                    ItemModel.state_cess_amount = 0;
                                    ItemModel.state_cess_rate = 0;
                                    ItemModel.other_cess_amount = 0;
                                    ItemModel.other_cess_rate = 0;

                                    // The line's final tax rate is set only here, after the
                                    // charges are worked out.
                                    ItemModel.tax_rate = ItemInfoModel.tax_rate;
                                    // A zero tax rate from item info falls back to the source
                                    // line's rate.
                                    if (ItemInfoModel.tax_rate == 0)
                                        ItemModel.tax_rate = ABConvert.ToDouble(row1["tax_rate"]);
                                    // Taxable is computed after the misc values are set on the
                                    // line, because GetTaxable receives the whole line along with
                                    // the charge setups.
                                    ItemModel.taxable = FABDataService.GetTaxable(data, voucher_type, item_wise_Charge, document_wise_Charge, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, ItemModel, MainModel.conversion_rate);
                                    // Example: taxable 1020 at a rate of 18 gives 183.6.
                                    ItemModel.tax_amount = (ItemModel.taxable * ItemModel.tax_rate) / 100;


                                    // Document totals add up only the lines that priced
                                    // successfully; lines that failed are left out of the totals
                                    // and out of item_detail.
                                    MainModel.document_billing_charges.item_misc1_total += ItemModel.misc1_value;
                                    MainModel.document_billing_charges.item_misc2_total += ItemModel.misc2_value;
                                    MainModel.document_billing_charges.item_misc3_total += ItemModel.misc3_value;
                                    // bill_value adds up line amounts before charges and tax.
                                    // taxable_total and tax_amount_total add up the values
                                    // GetTaxable produced at the document's conversion rate.
                                    MainModel.document_billing_charges.taxable_total += ItemModel.taxable;
                                    MainModel.document_billing_charges.tax_amount_total += ItemModel.tax_amount;
                                    MainModel.document_billing_charges.bill_value += ItemModel.amount;
                                    MainModel.document_billing_charges.cess_amount_total += ItemModel.cess_amount;
                                    MainModel.document_billing_charges.state_cess_amount_total += ItemModel.state_cess_amount;
                                    MainModel.document_billing_charges.other_cess_amount_total += ItemModel.other_cess_amount;
                                    // A line reaches the document only here. Lines that fail are
                                    // left out, and a document whose lines all fail is still
                                    // saved, with no lines and zero totals.
                                    MainModel.item_detail.Add(ItemModel);
                                }
                            }
                            // CalculateBillAmount returns the rounded bill and passes the rounding
                            // difference back through round_off.
                            double round_off = 0;
                            // The bill is worked out from the added-up line totals and the
                            // document-level misc values copied from the source header, with the
                            // document-wise setup and the tax style.
                            MainModel.document_billing_charges.bill_amount = FABDataService.CalculateBillAmount(data, voucher_type, document_wise_Charge, MainModel.document_billing_charges.bill_value,
                                MainModel.document_billing_charges.item_misc1_total, MainModel.document_billing_charges.item_misc2_total, MainModel.document_billing_charges.item_misc3_total, MainModel.document_billing_charges.misc1_value,
                                MainModel.document_billing_charges.misc2_value, MainModel.document_billing_charges.misc3_value, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, MainModel.document_billing_charges.tax_amount_total,
                                MainModel.document_billing_charges.cess_amount_total, MainModel.document_billing_charges.state_cess_amount_total,
                                MainModel.document_billing_charges.other_cess_amount_total, MainModel.conversion_rate, out round_off);
                            // The rounding difference is stored next to the rounded bill amount.
                            MainModel.document_billing_charges.round_off = round_off;

                            // Each document is saved on its own. A failed save is recorded and the
                            // loop moves on, so earlier saves are not undone.
                            retObj = FABDataService.SaveUpdate_Invoice(data, voucher_type, true, MainModel, "");
                            // retObj holds only the latest save's result. The value returned at
                            // the end is a separate object, so a failed save shows up only as a
                            // row in the failure table.
                            if (retObj.ReturnCode != APIReturnCode.Success)
                            {
                                // This records the save's own message under the source voucher
                                // number.
                                AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), retObj.Message);
                            }
                        }
                        else
                        {
                            // A delivery header is filled like an invoice header, except that it
                            // has no invoice type, issue-note reason, cash or bank ledger, ledger
                            // attributes or payment term. Each field is again read from the first
                            // row of the group.
                            AbIDelivery MainModel = new AbIDelivery()
                            {
                                id = Guid.NewGuid().ToString(),
                                voucher_number = new AbIVoucherNumbering(),
                                vdate = for_date,
                                location = { id = ABConvert.ToString(item_row[0]["branch_id"]) },
                                warehouse = { id = posting_warehouse_id },
                                category = { id = ABConvert.ToString(item_row[0]["category_id"]) },
                                party = { id = ABConvert.ToString(item_row[0]["party_id"]) },
                                gst_type = ABConvert.ToInt32(item_row[0]["gst_type"]),
                                logistic = { place_of_supply = { id = ABConvert.ToString(item_row[0]["place_of_supply_id"]) } },
                                party_email = ABConvert.ToString(item_row[0]["party_email"]),
                                billing_address = ABConvert.ToString(item_row[0]["billing_address"]),
                                party_gst_no = ABConvert.ToString(item_row[0]["party_gst_no"]),
                                party_contact_person = ABConvert.ToString(item_row[0]["party_contact_person"]),
                                shipping_address = ABConvert.ToString(item_row[0]["shipping_address"]),
                                currency_code = ABConvert.ToString(item_row[0]["currency_code"]),
                                conversion_rate = ABConvert.ToDouble(item_row[0]["conv_rate"]),
                                salesman = { id = ABConvert.ToString(item_row[0]["salesman_id"]) },
                                ref_no = ABConvert.ToString(item_row[0]["ref_no"]),
                                ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(item_row[0]["ref_date"])),
                                agent = { id = ABConvert.ToString(item_row[0]["agent_id"]) },
                                tax_style = ABConvert.ToInt32(item_row[0]["tax_style"]),
                                udf_list = new List<string> { ABConvert.ToString(item_row[0]["udf1"]), ABConvert.ToString(item_row[0]["udf2"]), ABConvert.ToString(item_row[0]["udf3"]), ABConvert.ToString(item_row[0]["udf4"]), ABConvert.ToString(item_row[0]["udf5"]) },
                                remark = "Auto Generate from Bulk Process",
                                item_detail = new List<AbItemDetail>()
                            };
                            // A zero conversion rate becomes 1, so that amounts passed on with it
                            // are not scaled to zero.
                            if (MainModel.conversion_rate == 0)
                                MainModel.conversion_rate = 1;
                            // Document-level charges are copied only when the query returns them;
                            // otherwise they keep their defaults.
                            if (item_row[0].Table.Columns.Contains("misc1_rate"))
                            {
                                // These are copied from the header columns just as in the invoice
                                // branch, and they feed CalculateBillAmount below.
                                MainModel.document_billing_charges.misc1_rate = ABConvert.ToDouble(item_row[0]["misc1_rate"]);
                                MainModel.document_billing_charges.misc1_value = ABConvert.ToDouble(item_row[0]["misc1_value"]);
                                MainModel.document_billing_charges.misc2_rate = ABConvert.ToDouble(item_row[0]["misc2_rate"]);
                                MainModel.document_billing_charges.misc2_value = ABConvert.ToDouble(item_row[0]["misc2_value"]);
                                MainModel.document_billing_charges.misc3_rate = ABConvert.ToDouble(item_row[0]["misc3_rate"]);
                                MainModel.document_billing_charges.misc3_value = ABConvert.ToDouble(item_row[0]["misc3_value"]);
                            }
                            // The lines are built the same way as invoice lines. The one
                            // difference is where the misc rates come from.
                            foreach (DataRow row1 in item_row)
                            {
                                // These initializer fields are the same as in the invoice branch,
                                // including the single posting ledger shared by every line.
                                AbItemDetail ItemModel = new AbItemDetail()
                                {
                                    id = Guid.NewGuid().ToString(),
                                    item = { id = ABConvert.ToString(row1["item_id"]) },
                                    sub_item = { id = ABConvert.ToString(row1["sub_item_id"]) },
                                    print_description = ABConvert.ToString(row1["print_description"]),
                                    attribute_list = new List<AbIIDValue> { new AbIIDValue(ABConvert.ToString(row1["attribute1_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute2_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute3_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute4_id"]), ABConvert.ToString("")), new AbIIDValue(ABConvert.ToString(row1["attribute5_id"]), ABConvert.ToString("")) },
                                    item_master_udf1 = ABConvert.ToString(row1["item_master_udf1"]),
                                    item_master_udf2 = ABConvert.ToString(row1["item_master_udf2"]),
                                    item_master_udf3 = ABConvert.ToString(row1["item_master_udf3"]),
                                    item_master_udf4 = ABConvert.ToString(row1["item_master_udf4"]),
                                    item_master_udf5 = ABConvert.ToString(row1["item_master_udf5"]),
                                    mrp = ABConvert.ToDouble(row1["mrp"]),
                                    qty = ABConvert.ToDouble(row1["qty"]),
                                    unit = { id = ABConvert.ToString(row1["unit_id"]) },
                                    pack_unit = { id = ABConvert.ToString(row1["pack_unit_id"]) },
                                    grand_pack_unit = { id = ABConvert.ToString(row1["gpack_unit_id"]) },
                                    salesman = { id = ABConvert.ToString(row1["det_salesman_id"]) },
                                    posting_gl = { id = posting_ledger_id }
                                };



                                if (ItemModel.item_info.garment_item_type == ABBusinessItemType.GarmentsItem && voucher_type == AbMenuMaster.sales_return)
                                {
                                    AbIBarcode ibarcode = new AbIBarcode();
                                    ibarcode.qty = ABConvert.ToDouble(ItemModel.qty);
                                    ibarcode.pack_qty = ABConvert.ToDouble(ItemModel.pack_qty);
                                    ibarcode.gpack_qty = ABConvert.ToDouble(ItemModel.grand_pack_qty);
                                    ibarcode.attrib1.SetValue(ItemModel.attribute_list[0]);
                                    ibarcode.attrib2.SetValue(ItemModel.attribute_list[1]);
                                    ibarcode.attrib3.SetValue(ItemModel.attribute_list[2]);
                                    ibarcode.attrib4.SetValue(ItemModel.attribute_list[3]);
                                    ibarcode.attrib5.SetValue(ItemModel.attribute_list[4]);
                                    ibarcode.sales_rate = ABConvert.ToDouble(ItemModel.mrp);
                                    ItemModel.barcode_details = new List<AbIBarcode> { ibarcode };
                                }
                                // This cache lookup is shared with the invoice branch, so an item
                                // already loaded for an invoice is reused here.
                                AbIItemMaster ItemMaster = null;
                                // Item masters are cached per item id for the whole call, so
                                // repeated items across documents fetch the master only once.
                                if (Item_MasterList.ContainsKey(ItemModel.item.id))
                                {
                                    // This is a cache hit, so no service call is made for this
                                    // item.
                                    ItemMaster = Item_MasterList[ItemModel.item.id];
                                }
                                else
                                {
                                    // This service call runs only for items not yet in the cache.
                                    ABServiceRetObject _item_master = FABDataService.Display_Item(data, ItemModel.item.id, true);
                                    if (_item_master.ReturnCode != APIReturnCode.Success)
                                    {
                                        // The source voucher number is logged, and the line is
                                        // skipped.
                                        AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), _item_master.Message);
                                        // A failed master lookup records the source voucher number
                                        // and skips only this line; the document is still built
                                        // and saved from its other lines.
                                        continue;
                                    }
                                    if (_item_master != null)
                                    {
                                        // Only a successful fetch is cached.
                                        ItemMaster = ABConvert.JsonToClass(typeof(AbIItemMaster), _item_master.JsonDataTable) as AbIItemMaster;
                                        Item_MasterList.Add(ItemModel.item.id, ItemMaster);
                                    }
                                }
                                // Each line gets its own display copy of the item master.
                                ItemModel.item_info = new AbIItemInfoInDisplay();
                                ItemModel.item_info.CopyFrom(ItemMaster);

                                // This call takes the same arguments as in the invoice branch and
                                // is again made once for every line.
                                ABServiceRetObject item_info = FABDataService.GetItemInfo(data, ItemModel.item.id, MainModel.gst_type, MainModel.location.id, MainModel.party.id, ABConvert.ToString(MainModel.warehouse.id), MainModel.id, MainModel.vdate, voucher_type, "", "", 0, "", "", AbGetItemInfoCallingFrom.BulkProcess);
                                // A failed lookup leaves the line out, and the document is still
                                // saved from its remaining lines.
                                if (item_info.ReturnCode != APIReturnCode.Success)
                                {
                                    // A failed item-info lookup logs the voucher and leaves the
                                    // line out of the document.
                                    AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), item_info.Message);
                                }
                                else
                                {
                                    // Pricing for the line starts from this parsed item info.
                                    AbIItemInfo ItemInfoModel = ABConvert.JsonToClass(typeof(AbIItemInfo), item_info.JsonDataTable) as AbIItemInfo;
                                    // With item-master preference, only the rate comes from
                                    // GetItemInfo. Line misc rates are always taken from item info
                                    // further down.
                                    if (doc_config.rate_preference == AbRatePreference.item_master)
                                    {
                                        // Here only the rate depends on rate_preference. The misc
                                        // rates are set from item info further down, whatever the
                                        // preference is.
                                        ItemModel.rate = ItemInfoModel.rate;
                                    }
                                    else
                                    {
                                        // The source row's rate is kept. Unlike in the invoice
                                        // branch, no misc columns are read from the row.
                                        ItemModel.rate = ABConvert.ToDouble(row1["rate"]);
                                    }
                                    
                                    // The amount is priced per rate_per units. Example: qty 50,
                                    // rate 200, rate_per 100 gives 100.
                                    ItemModel.amount = ItemModel.qty * ItemModel.rate / ItemInfoModel.rate_per;
                                    // Pack quantity derives from stock units. Example: qty 24 with
                                    // stock_vs_pack 12 gives 2 packs.
                                    ItemModel.pack_qty = ItemModel.qty / ItemInfoModel.stock_vs_pack;
                                    // These fields link the line back to its source detail row and
                                    // header.
                                    ItemModel.line_level_barcode = ABConvert.ToString(row1["barcode"]);
                                    ItemModel.parent.detail_id = ABConvert.ToString(row1["detail_id"]);
                                    ItemModel.parent.vid = ABConvert.ToString(row1["id"]);
                                    ItemModel.parent.vno = ABConvert.ToString(row1["vno"]);
                                    ItemModel.parent.date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row1["vdate"]));
                                    ItemModel.parent.ref_no = ABConvert.ToString(row1["ref_no"]);
                                    ItemModel.parent.ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row1["ref_date"]));
                                    ItemModel.parent.vtype = ABConvert.ToInt32(row1["vtype"]);
                                    // As for invoices, the source row's tax_id is used only when
                                    // item info gives no valid GUID.
                                    ItemModel.tax.id = ItemInfoModel.tax_code_id;
                                    // When item info gives no valid tax code, the source line's
                                    // tax is used instead.
                                    if (!AbValidateData.IsValidGUID(ItemModel.tax.id))
                                    {
                                        ItemModel.tax.id = ABConvert.ToString(row1["tax_id"]);
                                    }
                                    // All three line misc rates come from item info, and they are
                                    // set before misc_rate copies them into the slot list.
                                    ItemModel.misc1_rate = ItemInfoModel.misc1;
                                    ItemModel.misc2_rate = ItemInfoModel.misc2;
                                    ItemModel.misc3_rate = ItemInfoModel.misc3;

                                    // Charge slots map by position: item_wise_Charge[0..2] pair
                                    // with misc1..misc3. misc_value has exactly three entries, so
                                    // the loop below assumes at most three item-wise charges.
                                    List<double> misc_rate = new List<double> { ItemModel.misc1_rate, ItemModel.misc2_rate, ItemModel.misc3_rate };
                                    List<double> misc_value = new List<double> { 0, 0, 0 };
                                    int misc_count = 0;
                                    if (item_wise_Charge != null && item_wise_Charge.Count > 0)
                                    {
                                        foreach (var item in item_wise_Charge)
                                        {
                                            if (!item.is_applicable)
                                            {
                                                // An inapplicable charge uses up its slot and leaves
                                                // its value at 0.
                                                misc_count++;
                                            }
                                            else if (item.calculation_type == ABBillingSetupCalculationType.Total)
                                            {
                                                misc_value[misc_count] = 0;
                                                // A Total-type charge uses up its slot with a line
                                                // value of 0.
                                                misc_count++;
                                            }
                                            else
                                            {
                                                if (item.calculate_on == ABBillingSetupCalculateOn.Amount)
                                                {
                                                    // Example: an amount of 1000 at a misc rate of 2
                                                    // gives 20, before GetAmountAsPerSetup adjusts it.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (ItemModel.amount * misc_rate[misc_count]) / 100);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Taxable)
                                                {
                                                    // ItemModel.taxable is worked out only further down,
                                                    // so the base is the line's taxable as it stands here:
                                                    // its amount with the charges worked out so far and its
                                                    // tax rate, in the document's currency (GetTaxable
                                                    // below works it out again with all the charges).
                                                    ItemModel.misc1_value = misc_value[0];
                                                    // The partial values are set on the line before
                                                    // GetTaxable, and the loop's end replaces them.
                                                    ItemModel.misc2_value = misc_value[1];
                                                    ItemModel.misc3_value = misc_value[2];
                                                    // This is the same tax-rate fallback that is applied
                                                    // as final further down.
                                                    ItemModel.tax_rate = ItemInfoModel.tax_rate == 0 ? ABConvert.ToDouble(row1["tax_rate"]) : ItemInfoModel.tax_rate;
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (FABDataService.GetTaxable(data, voucher_type, item_wise_Charge, document_wise_Charge, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, ItemModel, 1) * misc_rate[misc_count]) / 100);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Quantity)
                                                {
                                                    // Per-unit charge: quantity times rate, with no
                                                    // division by 100.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.qty * misc_rate[misc_count]);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.Pack_Quantity)
                                                {
                                                    // Pack charge: pack quantity times rate.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.pack_qty * misc_rate[misc_count]);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.GPack_Quantity)
                                                {
                                                    // Grand-pack charge: grand-pack quantity times rate.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], ItemModel.grand_pack_qty * misc_rate[misc_count]);
                                                }
                                                else if (item.calculate_on == ABBillingSetupCalculateOn.AccumulatedAmount)
                                                {
                                                    // Accumulated-amount charge: the base starts at the
                                                    // line amount and adds each earlier applicable
                                                    // item-wise charge value, stopping at the current
                                                    // slot. Example: amount 1000, slot 0 gives 20 and
                                                    // slot 1 is accumulated at 5%, so the base is 1020
                                                    // and the value is 51.
                                                    double accumulator = ItemModel.amount;
                                                    // The helper index tracks slot positions
                                                    // independently of misc_count.
                                                    int misc_count_helper_one = 0;
                                                    foreach (var _item in item_wise_Charge)
                                                    {
                                                        if (!_item.is_applicable)
                                                        {
                                                            // Inapplicable slots are stepped over without adding
                                                            // to the base.
                                                            misc_count_helper_one++;
                                                            continue;
                                                        }
                                                        if (misc_count_helper_one >= misc_count)
                                                        {
                                                            // Adding stops at the current slot.
                                                            break;
                                                        }
                                                        // Each earlier value passes through
                                                        // GetAmountAsPerSetup again before it is added.
                                                        accumulator = accumulator + FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count_helper_one], misc_value[misc_count_helper_one]);
                                                        misc_count_helper_one++;
                                                    }
                                                    // The rate is a percentage of the accumulated base.
                                                    misc_value[misc_count] = FABDataService.GetAmountAsPerSetup(item_wise_Charge[misc_count], (accumulator * misc_rate[misc_count]) / 100);
                                                }
                                                // The slot index advances once per applicable
                                                // charge.
                                                misc_count++;
                                            }
                                        }
                                    }
                                    // The final slot values are copied onto the line.
                                    ItemModel.misc1_value = misc_value[0];
                                    ItemModel.misc2_value = misc_value[1];
                                    ItemModel.misc3_value = misc_value[2];

                                    // State and other cess are always zeroed for bulk-generated
                                    // lines.
                                    ItemModel.state_cess_amount = 0;
                                    // State and other cess rates are zeroed together with their
                                    // amounts.
                                    ItemModel.state_cess_rate = 0;
                                    ItemModel.other_cess_amount = 0;
                                    ItemModel.other_cess_rate = 0;

                                    // The final tax rate is set here, after the charges are worked
                                    // out.
                                    ItemModel.tax_rate = ItemInfoModel.tax_rate;
                                    // A zero tax rate from item info falls back to the source
                                    // line's rate.
                                    if (ItemInfoModel.tax_rate == 0)
                                        ItemModel.tax_rate = ABConvert.ToDouble(row1["tax_rate"]);
                                    // Taxable is computed after the misc values are set on the
                                    // line, because GetTaxable receives the whole line along with
                                    // the charge setups.
                                    ItemModel.taxable = FABDataService.GetTaxable(data, voucher_type, item_wise_Charge, document_wise_Charge, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, ItemModel, MainModel.conversion_rate);
                                    // Example: a taxable of 500 at a rate of 12 gives 60.
                                    ItemModel.tax_amount = (ItemModel.taxable * ItemModel.tax_rate) / 100;


                                    // Document totals add up only the lines that priced
                                    // successfully; lines that failed are left out of the totals
                                    // and out of item_detail.
                                    MainModel.document_billing_charges.item_misc1_total += ItemModel.misc1_value;
                                    MainModel.document_billing_charges.item_misc2_total += ItemModel.misc2_value;
                                    MainModel.document_billing_charges.item_misc3_total += ItemModel.misc3_value;
                                    MainModel.document_billing_charges.taxable_total += ItemModel.taxable;
                                    MainModel.document_billing_charges.tax_amount_total += ItemModel.tax_amount;
                                    MainModel.document_billing_charges.bill_value += ItemModel.amount;
                                    MainModel.document_billing_charges.cess_amount_total += ItemModel.cess_amount;
                                    MainModel.document_billing_charges.state_cess_amount_total += ItemModel.state_cess_amount;
                                    MainModel.document_billing_charges.other_cess_amount_total += ItemModel.other_cess_amount;
                                    // Only lines priced successfully are added, so a challan can
                                    // be saved with fewer lines than its source.
                                    MainModel.item_detail.Add(ItemModel);
                                }
                            }
                            // CalculateBillAmount returns the rounded bill and passes the rounding
                            // difference back through round_off.
                            double round_off = 0;
                            // The same bill calculation as for invoices, built from this
                            // delivery's totals.
                            MainModel.document_billing_charges.bill_amount = FABDataService.CalculateBillAmount(data, voucher_type, document_wise_Charge, MainModel.document_billing_charges.bill_value,
                                MainModel.document_billing_charges.item_misc1_total, MainModel.document_billing_charges.item_misc2_total, MainModel.document_billing_charges.item_misc3_total, MainModel.document_billing_charges.misc1_value,
                                MainModel.document_billing_charges.misc2_value, MainModel.document_billing_charges.misc3_value, (ABTaxStyle)MainModel.tax_style, MainModel.gst_type, MainModel.document_billing_charges.tax_amount_total,
                                MainModel.document_billing_charges.cess_amount_total, MainModel.document_billing_charges.state_cess_amount_total,
                                MainModel.document_billing_charges.other_cess_amount_total, MainModel.conversion_rate, out round_off);
                            // The rounding difference is stored with the bill.
                            MainModel.document_billing_charges.round_off = round_off;

                            // Each document is saved on its own. A failed save is recorded and the
                            // loop moves on, so earlier saves are not undone.
                            retObj = FABDataService.SaveUpdate_Delivery(data, voucher_type, true, MainModel);
                            // A failed delivery save is recorded, and the next source document is
                            // still processed.
                            if (retObj.ReturnCode != APIReturnCode.Success)
                            {
                                // The row is logged under the source voucher number.
                                AbGeneralFunction.AddInFail(dtFailDocument, 1, ABConvert.ToString(row["vno"]), retObj.Message);
                            }

                        }
                    }
                }

                // Success means the batch ran to the end; failures for individual documents are
                // only listed in JsonDataTable.
                ABServiceRetObject returnObj = new ABServiceRetObject(APIReturnCode.Success, "");
                // When nothing failed, the table serialized here is the one created before the
                // loop, with no rows added by AddInFail.
                returnObj.JsonDataTable = ABConvert.DataTableToJSon(dtFailDocument);
                return returnObj;
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method before the failure result is
                // built.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // Any exception returns APIFailed with its message. The failure table collected so
                // far is dropped, and the documents saved before the exception stay saved.
                return new ABServiceRetObject(APIReturnCode.APIFailed, "API: GetDocumentPendingForClose" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
