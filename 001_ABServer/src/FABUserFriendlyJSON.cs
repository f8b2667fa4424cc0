/*
 * Converts business documents into JSON with readable values. GetUserFriendlyJSON picks a mapper
 * from the menu type, the mapper copies the source Ab* object into a matching UF_ data-contract
 * class, and ABConvert.ClassToJson serializes that class. Along the way, referenced records are
 * reduced to their name or voucher number, enum codes become text, and five-slot lists become UDF1
 * to UDF5 objects. Shared helpers such as GetItemDetail, GetLedgerDetail, GetLogisticInfo,
 * GetBillingCharges and GetTDSInfo map the parts that many document kinds share, and GetItemDetail
 * in turn calls the batch, barcode, jewellery and other row helpers. Each document-level mapper
 * calls SetDefaultValuesAndCleanData on its source before reading it, and three of them also write
 * back to the source when its conversion rate is zero. Master records, unlisted types and any
 * exception thrown while mapping all fall back to serializing the source object unchanged.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization;


namespace ABServer
{
    /// <summary>
    /// All members are static and the class declares no fields, so one call shares no state with
    /// another through this class; the nested UF_ types and private mappers exist to serve
    /// GetUserFriendlyJSON. The mappers receive the caller's objects rather than copies. Whatever
    /// SetDefaultValuesAndCleanData and the zero conversion-rate default do to those objects
    /// therefore stays visible to the caller after the JSON has been built.
    /// </summary>
    internal static class FABUserFriendlyJSON
    {
        // GetUserFriendlyJSON
        internal static String GetUserFriendlyJSON(APIExtendedData apiData, AbMenuMaster vtype, Object data)
        {
            // Every path returns a JSON string: either the chosen mapper's UF_ object, or data
            // itself when the type is not mapped or mapping throws. The try covers both the mapper
            // and the ClassToJson call in each case. A failure while serializing the UF_ object
            // therefore also lands in the catch, and the raw object is serialized instead.
            try
            {

                // vtype alone picks the mapper, and inside some mappers it also picks between
                // sales and purchase enums; the runtime type of data is not checked first. Each
                // case casts with as. An object of another type therefore becomes null, the mapper
                // returns null at its first check, and ClassToJson receives null in place of the
                // object.
                switch (vtype)
                {
                    // Requisitions get their own shape, built around a requester and item lines
                    // with no party; the object is cast to AbIRequisition before mapping.
                    case AbMenuMaster.Requisition:
                        return ABConvert.ClassToJson(GetRequisition(apiData,vtype, data as AbIRequisition));
                    // Sales and purchase orders share GetOrder and UF_Order. vtype is passed on so
                    // the mapper can decide which GST type enum supplies the name for gst_type.
                    case AbMenuMaster.SalesOrder:
                    case AbMenuMaster.PurchaseOrder:
                        return ABConvert.ClassToJson(GetOrder(apiData, vtype, data as AbOrder));
                    // Quotations and both challan kinds all go through GetDelivery, so they share
                    // one JSON shape that includes warehouse and logistic data.
                    case AbMenuMaster.SaleQuotation:
                    case AbMenuMaster.PurchaseQuotation:
                    case AbMenuMaster.PurchaseChallan:
                    case AbMenuMaster.DebitNoteChallan:
                        return ABConvert.ClassToJson(GetDelivery(apiData, vtype, data as AbIDelivery));
                    // Issue, receipt and transfer between branches share GetInterBranchIR, which
                    // carries both the source and the destination location, party and warehouse.
                    case AbMenuMaster.InterBranchIssue:
                    case AbMenuMaster.InterBranchReceipt:
                    case AbMenuMaster.InterBranchTransfer:
                        return ABConvert.ClassToJson(GetInterBranchIR(apiData, vtype, data as AbIInterBranch));
                    // Eleven invoice-style types share GetInvoice. The sales or purchase decision
                    // taken there from vtype only affects how gst_type is named.
                    case AbMenuMaster.SalesInvoice:
                    case AbMenuMaster.PurchaseInvoice:
                    case AbMenuMaster.DebitNote:
                    case AbMenuMaster.CreditNote:
                    case AbMenuMaster.PVInvoice:
                    case AbMenuMaster.SalesCashInvoice:
                    case AbMenuMaster.PurchaseCashInvoice:
                    case AbMenuMaster.JobInvoice:
                    case AbMenuMaster.SalesReturn:
                    case AbMenuMaster.PurchaseReturn:
                    case AbMenuMaster.ServiceInvoice:
                        return ABConvert.ClassToJson(GetInvoice(apiData, vtype, data as AbIInvoice));
                    // POS invoices and POS returns share GetPOSInvoice, which adds tender lines to
                    // the usual item lines.
                    case AbMenuMaster.POSInvoice:
                    case AbMenuMaster.POSReturn:
                        return ABConvert.ClassToJson(GetPOSInvoice(apiData, vtype, data as AbIPOSInvoice));
                    // POS orders, POS payments and both alteration documents each have their own
                    // mapper and their own output class.
                    case AbMenuMaster.POSOrder:
                        return ABConvert.ClassToJson(GetPOSOrder(apiData, vtype, data as AbIPOSOrder));
                    case AbMenuMaster.POSPayment:
                        return ABConvert.ClassToJson(GetPOSPaymentReceipt(apiData, vtype, data as AbIPOSPayment));
                    case AbMenuMaster.POSAlterationOrder:
                        return ABConvert.ClassToJson(GetPOSAlterationOrder(apiData, vtype, data as AbIPOSAlterationOrder));
                    case AbMenuMaster.POSAlterationDelivery:
                        return ABConvert.ClassToJson(GetPOSAlterationDelivery(apiData, vtype, data as AbIPOSAlterationDelivery));
                    // Adjustment, consumption and receipt of material share UF_MaterialAdjustment.
                    // The site variants just below use GetMaterialSite, whose output has the same
                    // fields under another class name.
                    case AbMenuMaster.MaterialAdjustment:
                    case AbMenuMaster.MaterialConsumption:
                    case AbMenuMaster.MaterialReceipt:
                        return ABConvert.ClassToJson(GetMaterialAdjustment(apiData, vtype, data as AbIMaterialAdjustment));
                    case AbMenuMaster.MaterialReceiptSite:
                    case AbMenuMaster.MaterialConsumptionSite:
                    case AbMenuMaster.MaterialAdjustmentSite:
                        return ABConvert.ClassToJson(GetMaterialSite(apiData, vtype, data as AbIMaterialSite));
                    // Job order and job work challan issue and receipt share GetJobWork. The
                    // jobwork_type value stored in the document, not vtype, is what the output
                    // shows as Jobwork_Type.
                    case AbMenuMaster.JobOrderReceipt:
                    case AbMenuMaster.JobOrderIssue:
                    case AbMenuMaster.JobWorkChallanReceipt:
                    case AbMenuMaster.JobWorkChallanIssue:
                        return ABConvert.ClassToJson(GetJobWork(apiData, vtype, data as AbIJobwork));
                    case AbMenuMaster.Estimate:
                        return ABConvert.ClassToJson(GetEstimate(apiData, vtype, data as AbEstimate));
                    // Marketplace settlements are mapped per order line through
                    // GetMarketPlacePaymentDetail.
                    case AbMenuMaster.MPSettlement:
                        return ABConvert.ClassToJson(GetMarketPlacePayment(apiData, vtype, data as AbIMarketPlacePayment));
                    // Party payments and receipts share UF_PartyPayment, with its bill-by-bill
                    // Payment_Detail list.
                    case AbMenuMaster.PartyPayment:
                    case AbMenuMaster.PartyReceipt:
                        return ABConvert.ClassToJson(GetPartyPayment(apiData, vtype, data as AbIPartyPayment));
                    // The five cash, bank and advance voucher types share GetPaymentVoucher. Its
                    // rows come from GetLedgerDetail, which the journal mappers also use.
                    case AbMenuMaster.CashPayment:
                    case AbMenuMaster.BankPayment:
                    case AbMenuMaster.CashReceipt:
                    case AbMenuMaster.BankReceipt:
                    case AbMenuMaster.AdvancesReceipt:
                        return ABConvert.ClassToJson(GetPaymentVoucher(apiData, vtype, data as AbIPaymentVoucher));
                    // The GST adjustment voucher maps each of its four tax heads through the same
                    // GetGSTAdjustDetail helper.
                    case AbMenuMaster.GSTAdjustmentVoucher:
                        return ABConvert.ClassToJson(GetGSTAdjustmentVoucher(apiData, vtype, data as AbIGSTAdjustmentVoucher));
                    // Both PDC kinds share GetPDC and its cheque rows.
                    case AbMenuMaster.PDC:
                    case AbMenuMaster.PDCReceipt:
                        return ABConvert.ClassToJson(GetPDC(apiData, vtype, data as AbIPDC));
                    // Journal, expense journal and transfer journal vouchers each have a dedicated
                    // mapper; the first two reuse GetLedgerDetail for their rows.
                    case AbMenuMaster.JournalVoucher:
                        return ABConvert.ClassToJson(GetJournalVoucher(apiData, vtype, data as AbIJournalVoucher));
                    case AbMenuMaster.ExpenseJournalVoucher:
                        return ABConvert.ClassToJson(GetExpenseJournalVoucher(apiData, vtype, data as AbIExpenseJournalVoucher));
                    case AbMenuMaster.TransferJournalVoucher:
                        return ABConvert.ClassToJson(GetTransferJournalVoucher(apiData, vtype, data as AbITransferJournalVoucher));
                    // The input tax credit reversal maps to flat tax figures with no detail rows.
                    case AbMenuMaster.GSTITCReverseVoucher:
                        return ABConvert.ClassToJson(GetGSTITCReverseVoucher(apiData, vtype, data as AbIGSTITCReverseVoucher));
                    // Expense claims carry per-head rows built by GetExpenseClaimDetail.
                    case AbMenuMaster.ExpenseClaim:
                        return ABConvert.ClassToJson(GetExpenseClaim(apiData, vtype, data as AbIExpenseClaim));
                    case AbMenuMaster.EmployeeRemark:
                        return ABConvert.ClassToJson(GetEmployeeRemark(apiData, vtype, data as AbEmployeeRemark));
                    case AbMenuMaster.Jobcard:
                        return ABConvert.ClassToJson(GetJobcard(apiData, vtype, data as AbIJobcard));
                    // Inventory-to-asset and asset-to-inventory move stock in opposite directions
                    // and have separate mappers and shapes.
                    case AbMenuMaster.InventoryToAsset:
                        return ABConvert.ClassToJson(GetInventoryToAsset(apiData, vtype, data as AbIInventoryToAsset));
                    case AbMenuMaster.AssetToInventory:
                        return ABConvert.ClassToJson(GetAssetToInventory(apiData, vtype, data as AbIAssetToInventory));
                    // Issue and receipt against a jobcard share one mapper, which exposes the
                    // jobcard by its name.
                    case AbMenuMaster.IssueAgainstJobcard:
                    case AbMenuMaster.ReceiptAgainstJobcard:
                        return ABConvert.ClassToJson(GetIssueReceiptAgainstJobcard(apiData, vtype, data as AbIIssueReceiptAgainstJobcard));
                    // The three production-floor movements share
                    // GetIssueReceiptFromProductionFloor and UF_ProductionFloorMaterial.
                    case AbMenuMaster.IssueToProductionFloor:
                    case AbMenuMaster.ReceiptToProductionFloor:
                    case AbMenuMaster.ReturnToProductionFloor:
                        return ABConvert.ClassToJson(GetIssueReceiptFromProductionFloor(apiData, vtype, data as AbIProductionFloorMaterial));
                    // Both BOM production types go through GetProductionAssembling.
                    case AbMenuMaster.BomProduction:
                    case AbMenuMaster.BomProductionDelivery:
                        return ABConvert.ClassToJson(GetProductionAssembling(apiData, vtype, data as ABIBomProduction));
                    // Master records are not reshaped. They reach ClassToJson unchanged, exactly
                    // as in the default branch, so listing them here does not alter the output.
                    case AbMenuMaster.FixedAssetGroup:
                    case AbMenuMaster.PartyGroup:
                    case AbMenuMaster.FixedAssetMaster:
                    case AbMenuMaster.PartyMaster:
                    case AbMenuMaster.ItemMaster:
                    case AbMenuMaster.SubItemMaster:
                    case AbMenuMaster.TaxMaster:
                    case AbMenuMaster.LedgerMaster:
                    case AbMenuMaster.LedgerGroup:
                    case AbMenuMaster.GodownMaster:
                    case AbMenuMaster.TagMaster:
                    case AbMenuMaster.ItemGroup:
                    case AbMenuMaster.SubItemGroup:
                        return ABConvert.ClassToJson(data);
                    // Any type not listed above is serialized as given, the same as the master
                    // cases.
                    default:
                        return ABConvert.ClassToJson(data);
                }
            }
            catch (Exception)
            {
                // Fallback for any exception from a mapper or from serializing its result. It
                // returns the unconverted object's JSON, so a caller cannot tell from the string
                // alone whether mapping succeeded. If this ClassToJson call throws as well, that
                // exception leaves the method.
                return ABConvert.ClassToJson(data);
            }

        }

        /// <summary>
        /// Maps a BOM production or production delivery into UF_BomProduction. Besides the item
        /// lines, it carries the finished item and the by-product, together with the finished
        /// item's barcode, batch and multi-detail data. Those use the same GetBarcodeDetails,
        /// GetBatchDetail and GetMultiDetail helpers that GetItemDetail applies to each line.
        /// udf_list and ledger_attribute_list are read at indexes 0 to 4, so each needs at least
        /// five entries. With fewer, the indexing throws and GetUserFriendlyJSON falls back to the
        /// raw document.
        /// </summary>
        private static UF_BomProduction GetProductionAssembling(APIExtendedData apiData, AbMenuMaster vtype, ABIBomProduction main)
        {
            // A null source, including one produced by a failed as cast in the caller, yields null
            // rather than an empty object.
            if (main == null)
            {
                return null;
            }
            // Runs before any field is read, so every copy below sees the values this call leaves.
            // It acts on the caller's object, so its effects outlast this method.
            main.SetDefaultValuesAndCleanData();
            UF_BomProduction h = new UF_BomProduction();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            // Document_UDF already holds an empty UF_UDF from the constructor. The five slots take
            // udf_list entries 0 to 4 in order as plain values, whereas Ledger_Attribute below
            // takes the name of each entry.
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            // GetItemDetail returns null for a null item_detail. That null replaces the empty list
            // the constructor created, so the field becomes null rather than an empty array.
            h.Item_Detail = GetItemDetail(main.item_detail);
            h.BOM = main.bom.name;
            h.Category = main.category.name;
            h.Finish_Item = main.finish_item.name;
            h.Finish_QTY = main.finish_qty;
            h.Remark = main.remark;
            h.ByProduct_Item = main.byproduct_item.name;
            h.ByProduct_SubItem = main.byproduct_sub_item.name;
            h.ByProduct_Pack_QTY = main.byproduct_pack_qty;
            h.ByProduct_QTY = main.byproduct_qty;
            h.Finish_Attribute_1 = main.finish_attribute_1.name;
            h.Finish_Attribute_2 = main.finish_attribute_2.name;
            h.Finish_Attribute_3 = main.finish_attribute_3.name;
            h.Finish_Attribute_4 = main.finish_attribute_4.name;
            h.Finish_Attribute_5 = main.finish_attribute_5.name;
            h.Finish_Barcode = main.finish_barcode;
            // Like Item_Detail, these three helper results replace the constructor's empty barcode
            // list, batch object and multi-detail list, and are null whenever the source part is
            // null.
            h.Finish_Barcode_Details = GetBarcodeDetails(main.finish_barcode_details);
            h.Finish_Batch_Detail = GetBatchDetail(main.finish_batch_detail);
            h.Finish_Cost = main.finish_cost;
            h.Finish_Item = main.finish_item.name;
            h.Finish_Multi_Details = GetMultiDetail(main.finish_multi_details);
            h.Finish_Produced_Pack_QTY = main.finish_produced_pack_qty;
            h.Finish_Produced_QTY = main.finish_produced_qty;
            h.Finish_QTY = main.finish_qty;
            h.Finish_Warehouse = main.finish_warehouse.name;
            h.Overhead_Amount = main.overhead_amount;
            h.Overhead_Ledger = main.overhead_gl.name;
            h.Production_Floor = main.production_floor.name;
            h.RM_Warehouse = main.rm_warehouse.name;
            h.Total_RM_Amount = main.total_rm_amount;
            // Ledger_Attribute keeps only the name of each of the first five ledger_attribute_list
            // entries, so each of those entries must be a non-null reference.
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            // The voucher is identified by its date as stored and by the vno of voucher_number;
            // the voucher_number object itself is not serialized.
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps issue, receipt and return movements on the production floor into one shape. The
        /// header adds BOM, finished item, finished quantity, issue id and closed flag to the usual
        /// warehouse, UDF and ledger attribute data. Like the other document mappers, it needs five
        /// entries in both udf_list and ledger_attribute_list.
        /// </summary>
        private static UF_ProductionFloorMaterial GetIssueReceiptFromProductionFloor(APIExtendedData apiData, AbMenuMaster vtype, AbIProductionFloorMaterial main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_ProductionFloorMaterial h = new UF_ProductionFloorMaterial();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Item_Detail = GetItemDetail(main.item_detail);
            h.BOM = main.bom.name;
            h.Category = main.category.name;
            h.Finish_Item = main.finish_item.name;
            h.Finish_QTY = main.finish_qty;
            h.Remark = main.remark;
            h.Warehouse = main.warehouse.name;
            // Issue_No_ID and IS_Closed are copied as stored, without lookup or conversion;
            // IS_Closed is a plain bool, so it always serializes as true or false.
            h.Issue_No_ID = main.issue_no_id;
            h.IS_Closed = main.is_closed;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps an issue or receipt against a jobcard. The jobcard is reduced to its name, and
        /// material lines come from GetItemDetail. Only udf_list is indexed here, so
        /// ledger_attribute_list is not read and needs no particular length.
        /// </summary>
        private static UF_IssueReceiptAgainstJobcard GetIssueReceiptAgainstJobcard(APIExtendedData apiData, AbMenuMaster vtype, AbIIssueReceiptAgainstJobcard main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_IssueReceiptAgainstJobcard h = new UF_IssueReceiptAgainstJobcard();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Item_Detail = GetItemDetail(main.item_detail);
            h.Jobcard = main.jobcard.name;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Remark = main.remark;
            h.Warehouse = main.warehouse.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps an asset returned to stock. No item lines or UDF lists are read, so unlike most
        /// mappers there is no five-entry list to index. Each of the five from_attribute references
        /// contributes only its name.
        /// </summary>
        private static UF_AssetToInventory GetAssetToInventory(APIExtendedData apiData, AbMenuMaster vtype, AbIAssetToInventory main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            UF_AssetToInventory h = new UF_AssetToInventory();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Asset_Item = main.asset_item.name;
            h.Asset_No = main.asset_no;
            h.From_Attribute1 = main.from_attribute1.name;
            h.From_Attribute2 = main.from_attribute2.name;
            h.From_Attribute3 = main.from_attribute3.name;
            h.From_Attribute4 = main.from_attribute4.name;
            h.From_Attribute5 = main.from_attribute5.name;
            h.Inventory_Item = main.inventory_item.name;
            h.Warehouse = main.warehouse.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps stock turned into an asset. The header figures for cost, opening depreciation,
        /// depreciation month and quantity are copied as numbers, and one row per created asset
        /// comes from GetInventoryToAssetDetail.
        /// </summary>
        private static UF_InventoryToAsset GetInventoryToAsset(APIExtendedData apiData, AbMenuMaster vtype, AbIInventoryToAsset main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            UF_InventoryToAsset h = new UF_InventoryToAsset();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Asset_Item = main.asset_item.name;
            h.Cost = main.cost;
            h.Depreciation_Month = main.depreciation_month;
            h.Inventory_Item = main.inventory_item.name;
            h.Opening_Depreciation = main.opening_depreciation;
            h.Quantity = main.quantity;
            h.Remark = main.remark;
            h.Warehouse = main.warehouse.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Detail = GetInventoryToAssetDetail(main.detail);

            return h;
        }

        /// <summary>
        /// Returns null for a null list and an empty list for an empty one; otherwise it returns
        /// one row per source row, in the same order. Each source row is cleaned before its
        /// asset_no, attribute and vendor references are read.
        /// </summary>
        private static List<UF_InventoryToAssetDetail> GetInventoryToAssetDetail(List<AbIInventoryToAssetDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_InventoryToAssetDetail> lst = new List<UF_InventoryToAssetDetail>();
            foreach (AbIInventoryToAssetDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_InventoryToAssetDetail a = new UF_InventoryToAssetDetail();

                // asset_no is a voucher-style reference here, so its vno is copied rather than a
                // name.
                a.Asset_No = m.asset_no.vno;
                a.Attribute1 = m.attribute1.name;
                a.Attribute2 = m.attribute2.name;
                a.Attribute3 = m.attribute3.name;
                a.Attribute4 = m.attribute4.name;
                a.Attribute5 = m.attribute5.name;
                a.Bill_Date = m.bill_date;
                a.Bill_No = m.bill_no;
                a.Vendor = m.vendor.name;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Maps a service jobcard. Besides item lines and UDFs, it copies free-text intake fields
        /// such as issue reported, item condition and accessories received, plus the two estimation
        /// figures and the closed flag. Customer, salesman, account manager and service item are
        /// each reduced to their name.
        /// </summary>
        private static UF_Jobcard GetJobcard(APIExtendedData apiData, AbMenuMaster vtype, AbIJobcard main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            UF_Jobcard h = new UF_Jobcard();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Accessories_Received = main.accessories_received;
            h.Account_Manager = main.account_manager.name;
            h.Category = main.category.name;
            // Closed is a plain bool in the output class, so it serializes as true or false, never
            // as absent.
            h.Closed = main.closed;
            h.Customer = main.customer.name;
            h.Description_of_Item = main.description_of_item;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Estimation_Given = main.estimation_given;
            h.Estimation_Labour = main.estimation_labour;
            h.Expected_Delivery_Datetime = main.expected_delivery_datetime;
            h.Issue_Reported = main.issue_reported;
            h.Item_Detail = GetItemDetail(main.item_detail);
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Remark = main.remark;
            h.Remark_On_Item_Condition = main.remark_on_item_condition;
            h.Salesman = main.salesman.name;
            h.Service_Item = main.service_item.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }
        
        /// <summary>
        /// Maps an employee remark into UF_EmployeeRemark. Positive_Negative and Seriousness are
        /// rendered with ToString, so an enum value appears by its member name. No list is indexed,
        /// so this mapper has no length precondition.
        /// </summary>
        private static UF_EmployeeRemark GetEmployeeRemark(APIExtendedData apiData, AbMenuMaster vtype, AbEmployeeRemark main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_EmployeeRemark h = new UF_EmployeeRemark();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Desription = main.Desription;
            h.Employee = main.employee.name;
            h.Positive_Negative = main.Positive_Negative.ToString();
            h.Seriousness = main.Seriousness.ToString();
            h.Employee = main.employee.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps an expense claim: the cash or bank ledger and the employee are reduced to names,
        /// and each expense head row goes through GetExpenseClaimDetail.
        /// </summary>
        private static UF_ExpenseClaim GetExpenseClaim(APIExtendedData apiData, AbMenuMaster vtype, AbIExpenseClaim main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_ExpenseClaim h = new UF_ExpenseClaim();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Cash_Bank_GL = main.cash_bank_gl.name;
            h.Cheque_No = main.cheque_no;
            h.Detail = GetExpenseClaimDetail(main.detail);
            h.Remark = main.remark;
            h.Employee = main.employee.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// One output row per claim row, in order; the result is null for a null list. Both the
        /// claimed amount and the approved amount are copied, with the approval remark, so the JSON
        /// shows what was asked for and what was allowed.
        /// </summary>
        private static List<UF_ExpenseClaimDetail> GetExpenseClaimDetail(List<AbIExpenseClaimDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_ExpenseClaimDetail> lst = new List<UF_ExpenseClaimDetail>();
            foreach (AbIExpenseClaimDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_ExpenseClaimDetail a = new UF_ExpenseClaimDetail();
                a.Amount = m.amount;
                a.Approval_Remark = m.approval_remark;
                a.Approved_Amount = m.approved_amount;
                a.Attribute1 = m.attribute1.name;
                a.Attribute2 = m.attribute2.name;
                a.Attribute3 = m.attribute3.name;
                a.Attribute4 = m.attribute4.name;
                a.Attribute5 = m.attribute5.name;
                // The key expese_head keeps the exact spelling and lower case of the field,
                // because a data-contract member without a Name takes the field name as its key.
                a.expese_head = m.expese_head.name;
                a.Remark = m.remark;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Maps an input tax credit reversal: four input tax figures, the interest payable and
        /// expense ledgers with their amounts, and the reversal reason as text.
        /// </summary>
        private static UF_GSTITCReverseVoucher GetGSTITCReverseVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbIGSTITCReverseVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_GSTITCReverseVoucher h = new UF_GSTITCReverseVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Debit_Ledger = main.debit_ledger.name;
            h.Input_Cess = main.input_cess;
            h.Input_IGST = main.input_igst;
            h.Input_CGST = main.input_cgst;
            h.Input_SGST = main.input_sgst;
            h.Int_Expense_Debit_Amount = main.int_expense_debit_amount;
            h.Int_Expense_Debit_GL = main.int_expense_debit_gl.name;
            h.Int_Payable_Credit_Amount = main.int_payable_credit_amount;
            h.Int_Payable_Credit_GL = main.int_payable_credit_gl.name;
            h.Remarks = main.Remarks;
            // GetHashCode of an int or an int-based enum returns its numeric value, so this cast
            // turns that number into an ABGSTITCReversalReason member. For example, a stored 2
            // prints the name of member 2, or "2" if the enum has no member with that value.
            h.Reversal_Reason = ((ABGSTITCReversalReason)main.reversal_reason.GetHashCode()).ToString();
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps a transfer between two tenders. Both tenders and the bank reference are reduced to
        /// names, and the amount, tender number and date are copied as stored.
        /// </summary>
        private static UF_TransferJournalVoucher GetTransferJournalVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbITransferJournalVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_TransferJournalVoucher h = new UF_TransferJournalVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Amount = main.amount;
            h.Bank_Ref = main.bank_ref.name;
            h.Narration = main.narration;
            h.Dated = main.dated;
            h.From_Tender = main.from_tender.name;
            h.Tender_No = main.tender_no;
            h.To_Tender = main.to_tender.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps an expense journal, which has both ledger rows and item rows. Amounts come in FC
        /// and LC pairs, and the TDS block is built by GetTDSInfo. Tax totals are copied as stored
        /// and are not recomputed from the item rows.
        /// </summary>
        private static UF_ExpenseJournalVoucher GetExpenseJournalVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbIExpenseJournalVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_ExpenseJournalVoucher h = new UF_ExpenseJournalVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Narration = main.narration;

            h.Ledger_Detail = GetLedgerDetail(main.ledger_detail);
            h.Bill_Amount_FC = main.bill_amount_fc;
            h.Bill_Amount_LC = main.bill_amount_lc;
            h.CGST_Amount = main.cgst_amount;
            h.IGST_Amount = main.igst_amount;
            h.Item_Detail = GetItemDetail(main.item_detail);
            h.Item_Name = main.item.name;
            h.Net_Amount_FC = main.net_amount_fc;
            h.Net_Amount_LC = main.net_amount_lc;
            h.Party = main.party.name;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Round_Off_FC = main.round_off_fc;
            h.Round_Off_LC = main.round_off_lc;
            h.SGST_Amount = main.sgst_amount;
            h.Taxable_FC = main.taxable_fc;
            h.Taxable_LC = main.taxable_lc;
            h.Tax_Amount_FC = main.tax_amount_fc;
            h.Tax_Amount_LC = main.tax_amount_lc;
            h.Tax_Code = main.tax_code.name;
            h.TDS_Info = GetTDSInfo(main.tds_info);
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps a general journal voucher: the header plus the ledger rows from GetLedgerDetail.
        /// The sub-type is rendered as text.
        /// </summary>
        private static UF_JournalVoucher GetJournalVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbIJournalVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_JournalVoucher h = new UF_JournalVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Narration = main.narration;
            h.Ledger_Detail = GetLedgerDetail(main.ledger_detail);
            // The numeric value of sub_type is reinterpreted as a TransactionSubType, so its
            // output name comes from that enum even if sub_type is declared with another type.
            h.Sub_Type = ((TransactionSubType)main.sub_type.GetHashCode()).ToString();
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps a post-dated cheque voucher: a short header plus cheque rows from GetPDCDetail.
        /// </summary>
        private static UF_PDC GetPDC(APIExtendedData apiData, AbMenuMaster vtype, AbIPDC main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_PDC h = new UF_PDC();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;

            h.Detail = GetPDCDetail(main.detail);
            h.Remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// One cheque row per source row, each cleaned before its bank and party references are
        /// read; a null list gives null.
        /// </summary>
        private static List<UF_PDCDetail> GetPDCDetail(List<AbIPDCDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_PDCDetail> lst = new List<UF_PDCDetail>();
            foreach (AbIPDCDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_PDCDetail a = new UF_PDCDetail();

                a.Amount = m.amount;
                a.Bank = m.bank.name;
                a.Cheque_No = m.cheque_no;
                a.Dated = m.dated;
                a.Party = m.party.name;
                a.Remark = m.remark;
                a.Party = m.party.name;


                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Maps a monthly GST adjustment. The four available credit figures are copied, and the
        /// integrated, central, state and cess heads are each mapped by GetGSTAdjustDetail into the
        /// same shape. Month and year are turned into strings.
        /// </summary>
        private static UF_GSTAdjustmentVoucher GetGSTAdjustmentVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbIGSTAdjustmentVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_GSTAdjustmentVoucher h = new UF_GSTAdjustmentVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;

            h.Available_Central_Tax = main.available_central_tax;
            h.Available_Cess = main.available_cess;
            h.Available_Integrated_Tax = main.available_integrated_tax;
            h.Available_State_Tax = main.available_state_tax;
            h.Narration = main.narration;
            // A null head yields null here, replacing the empty UF_GSTAdjustmentDetail the
            // constructor set up.
            h.Central_Tax = GetGSTAdjustDetail(main.central_tax);
            h.Integrated_Tax = GetGSTAdjustDetail(main.integrated_tax);
            h.State_Tax = GetGSTAdjustDetail(main.state_tax);
            h.Cess = GetGSTAdjustDetail(main.cess);
            h.Month = main.month.ToString();
            h.Year = main.year.ToString();
            h.GSTIN_No = main.gstn_no;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            return h;
        }

        /// <summary>
        /// Copies the eleven payable, credit and payment figures of one tax head. It does not call
        /// SetDefaultValuesAndCleanData, and it reads no references, so only a null head needs
        /// handling.
        /// </summary>
        private static UF_GSTAdjustmentDetail GetGSTAdjustDetail(AbIGSTAdjustmentDetail main)
        {
            if (main == null)
            {
                return null;
            }
            UF_GSTAdjustmentDetail h = new UF_GSTAdjustmentDetail();

            h.Interest = main.interest;
            h.ITC_Central_Tax = main.itc_central_tax;
            h.ITC_Cess = main.itc_cess;
            h.ITC_Integrated_Tax = main.itc_integrated_tax;
            h.ITC_State_Tax = main.itc_state_tax;
            h.Late_Fee = main.late_fee;
            h.Paid_In_Cash = main.paid_in_cash;
            h.Tax_Paid = main.tax_paid;
            h.Tax_Payable = main.tax_payable;
            h.Total_Adjusted = main.total_adjusted;
            h.Total_Tax_Payable = main.total_tax_payable;

            return h;
        }

        /// <summary>
        /// Shared by the cash payment, bank payment, cash receipt, bank receipt and advances
        /// receipt vouchers. The header names the tender and currency, and every debit and credit
        /// row comes from GetLedgerDetail.
        /// </summary>
        private static UF_PaymentVoucher GetPaymentVoucher(APIExtendedData apiData, AbMenuMaster vtype, AbIPaymentVoucher main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            UF_PaymentVoucher h = new UF_PaymentVoucher();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            // The output field is named ledger_detail in lower case, so the JSON key differs from
            // Ledger_Detail used by the journal classes.
            h.ledger_detail = GetLedgerDetail(main.ledger_detail);
            h.Narration = main.narration;
            h.Ref_No = main.ref_no;
            h.Tender = main.tender.name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            return h;
        }

        /// <summary>
        /// Builds one UF_LedgerDetail per ledger row, cleaning each row first. Each row needs five
        /// attribute_list entries, and its ledger, party, bank reference and PDC references are
        /// read by name. Nested advance, investment and TDS parts come from their own helpers. A
        /// null input list gives null; an empty one gives an empty list.
        /// </summary>
        private static List<UF_LedgerDetail> GetLedgerDetail(List<AbLedgerDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_LedgerDetail> lst = new List<UF_LedgerDetail>();
            foreach (AbLedgerDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();
                UF_LedgerDetail l = new UF_LedgerDetail();

                l.Amount_FC = m.amount_fc;
                l.Amount_LC = m.amount_lc;

                l.Attribute_List.UDF1 = m.attribute_list[0].name;
                l.Attribute_List.UDF2 = m.attribute_list[1].name;
                l.Attribute_List.UDF3 = m.attribute_list[2].name;
                l.Attribute_List.UDF4 = m.attribute_list[3].name;
                l.Attribute_List.UDF5 = m.attribute_list[4].name;
                l.Bank_Date = m.bank_date;
                l.Bank_Ref = m.bank_ref.name;
                l.Benificiery = m.benificiery;
                // debit_credit goes through its numeric value into AbDebitCredit. For example, a
                // stored value equal to a member's number prints that member's name, while a value
                // without a member prints as digits.
                l.Debit_Credit = ((AbDebitCredit)m.debit_credit.GetHashCode()).ToString();

                // These helpers return null for a null source list, which replaces the empty lists
                // and the empty TDS object the UF_LedgerDetail constructor created.
                l.Advance_Payment_Detail = GetAdvancePaymentDetail(m.advance_payment_detail);
                l.Investment_Detail = GetLedgerInvestmentDetail(m.investment_detail);
                l.Ledger = m.ledger.name;
                l.Party = m.party.name;
                // Rendered through AbPaymentStatus in the same numeric way as debit_credit above.
                l.Payment_Status = ((AbPaymentStatus)m.payment_status.GetHashCode()).ToString();
                l.PDC_Detail = m.pdc_detail.name;
                l.Remark = m.remark;
                l.TDS_Info = GetTDSInfo(m.tds_info);
                l.Tender_No = m.tender_no;

                lst.Add(l);

            }
            return lst;
        }

        /// <summary>
        /// Copies investment rows under a ledger row. Rows are not cleaned first, so each item
        /// reference must already be set before item.name is read.
        /// </summary>
        private static List<UF_LedgerInvestmentDetail> GetLedgerInvestmentDetail(List<AbILedgerInvestmentDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_LedgerInvestmentDetail> lst = new List<UF_LedgerInvestmentDetail>();
            foreach (AbILedgerInvestmentDetail m in main)
            {
                UF_LedgerInvestmentDetail d = new UF_LedgerInvestmentDetail();

                d.Amount = m.amount;
                d.Charges = m.Charges;
                d.Item = m.item.name;
                d.QTY = m.qty;
                d.Rate = m.rate;

                lst.Add(d);

            }
            return lst;
        }

        /// <summary>
        /// Copies the per-item tax split of an advance payment as given, including state cess
        /// separately from cess; no reference is read, so no cleaning is needed.
        /// </summary>
        private static List<UF_AdvancePayment> GetAdvancePaymentDetail(List<AbIAdvancePayment> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_AdvancePayment> lst = new List<UF_AdvancePayment>();
            foreach (AbIAdvancePayment m in main)
            {
                UF_AdvancePayment d = new UF_AdvancePayment();

                d.Amount = m.amount;
                d.CESS = m.cess;
                d.StateCESS = m.state_cess;
                d.CGST = m.cgst;
                d.Group_Name = m.group_name;
                d.IGST = m.igst;
                d.Item_Code = m.item_code;
                d.Item_Name = m.item_name;
                d.SGST = m.sgst;
                d.Taxable = m.taxable;

                lst.Add(d);

            }
            return lst;
        }

        /// <summary>
        /// Maps a party payment or receipt. Every FC and LC pair is copied as stored, covering
        /// totals, discount, TDS, interest, bank charges, net receipt and on-account. Bill
        /// adjustments come from GetPartyPaymentDetail, and the five ledger attribute names need
        /// five list entries.
        /// </summary>
        private static UF_PartyPayment GetPartyPayment(APIExtendedData apiData, AbMenuMaster vtype, AbIPartyPayment main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            UF_PartyPayment h = new UF_PartyPayment();
            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;

            h.Amount = main.amount;
            h.Agent = main.agent.name;
            h.Bank_Charges_FC = main.bank_charges_fc;
            h.Bank_Charges_LC = main.bank_charges_lc;
            h.Bank_Ref = main.bank_ref.name;
            h.Bank_Ref_Date = main.bank_ref_date;
            h.Party = main.party.name;
            h.Cash_Bank = main.cash_bank.name;
            h.Cash_Discount_FC = main.cash_discount_fc;
            h.Cash_Discount_LC = main.cash_discount_lc;
            h.Category = main.category.name;
            h.Cheque_No = main.cheque_no;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Delay_Interest_FC = main.delay_interest_fc;
            h.Delay_Interest_LC = main.delay_interest_lc;
            h.Fluctuation = main.fluctuation;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Net_Bank_Receipt_FC = main.net_bank_receipt_fc;
            h.Net_Bank_Receipt_LC = main.net_bank_receipt_lc;
            h.Net_Receipt_FC = main.net_receipt_fc;
            h.Net_Receipt_LC = main.net_receipt_lc;
            h.ON_Account_FC = main.on_account_fc;
            h.ON_Account_LC = main.on_account_lc;
            h.Party = main.party.name;
            h.Party_Email = main.party_email;
            h.Payment_Detail = GetPartyPaymentDetail(main.payment_detail);
            // The stored status is shown through AbPaymentStatus by numeric value, as in the
            // ledger rows.
            h.Payment_Status = ((AbPaymentStatus)main.payment_status.GetHashCode()).ToString();
            h.Salesman = main.salesman.name;
            h.TDS_FC = main.tds_fc;
            h.TDS_LC = main.tds_lc;
            h.TDS_Info = GetTDSInfo(main.tds_info);
            h.Total_FC = main.total_fc;
            h.Total_LC = main.total_lc;
            h.Total_Receipt_FC = main.total_receipt_fc;
            h.Total_Receipt_LC = main.total_receipt_lc;
            h.Remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Builds one adjustment row per bill, cleaning each first. Bill and outstanding amounts
        /// keep their FC and LC pairs, while Adjust_Now, Cash_Discount and Net_Receipt are single
        /// figures.
        /// </summary>
        private static List<UF_PartyPaymentDetail> GetPartyPaymentDetail(List<AbIPartyPaymentDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_PartyPaymentDetail> lst = new List<UF_PartyPaymentDetail>();
            foreach (AbIPartyPaymentDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_PartyPaymentDetail d = new UF_PartyPaymentDetail();

                d.Adjust_Now = m.adjust_now;
                d.Bill_Amount_FC = m.bill_amount_fc;
                d.Bill_Amount_LC = m.bill_amount_lc;
                d.Bill_Date = m.bill_date;
                d.Bill_Location_ID = m.bill_location_id;
                d.Bill_No = m.bill_no;
                d.Cash_Discount = m.cash_discount;
                d.Conv_Rate = m.conv_rate;
                d.Debit_Credit = ((AbDebitCredit)m.debit_credit.GetHashCode()).ToString();
                d.Due_Date = m.due_date;
                d.Location_Name = m.location_name;
                d.Net_Receipt = m.net_receipt;
                d.Outstanding_Amount_FC = m.outstanding_amount_fc;
                d.Outstanding_Amount_LC = m.outstanding_amount_lc;
                d.Ref_Date = m.ref_date;
                d.Ref_No = m.ref_no;
                d.Sub_Party_Name = m.sub_party_name;

                lst.Add(d);

            }
            return lst;
        }

        /// <summary>
        /// Maps a marketplace settlement. The header keeps party, cash or bank ledger and amount,
        /// and each settled order becomes a row via GetMarketPlacePaymentDetail.
        /// </summary>
        private static UF_MarketPlacePayment GetMarketPlacePayment(APIExtendedData apiData, AbMenuMaster vtype, AbIMarketPlacePayment main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_MarketPlacePayment h = new UF_MarketPlacePayment();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Amount = main.amount;
            h.Cash_Bank_Ledger = main.cash_bank_gl.name;
            h.Party = main.party.name;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetMarketPlacePaymentDetail(main.item_detail);

            return h;
        }

        /// <summary>
        /// One row per settled order, cleaned first, copying the bill and settlement amounts and
        /// every fee and offer figure separately. The figures are not summed here; Total_Charges is
        /// taken as stored.
        /// </summary>
        private static List<UF_MarketPlacePaymentDetail> GetMarketPlacePaymentDetail(List<AbIMarketPlacePaymentDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_MarketPlacePaymentDetail> lst = new List<UF_MarketPlacePaymentDetail>();
            foreach (AbIMarketPlacePaymentDetail m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_MarketPlacePaymentDetail a = new UF_MarketPlacePaymentDetail();

                a.Bill_Amount = m.bill_amount;
                a.Bill_ID = m.bill_id;
                a.Collection_Fee = m.collection_fee;
                a.Commission = m.commission;
                a.Courier_Fee = m.courier_fee;
                a.Fa_Fee = m.fa_fee;
                a.Invoice_Date = m.invoice_date;
                a.Invoice_No = m.invoice_no;
                a.Marketing_Fee = m.marketing_fee;
                a.Misc = m.misc;
                a.MP_Offer_Value = m.mp_offer_value;
                a.Order_ID = m.order_id;
                // payment_type is shown through MarketPlacePaymentType by its numeric value.
                a.Payment_Type = ((MarketPlacePaymentType)m.payment_type.GetHashCode()).ToString();
                a.Reimbursement = m.reimbursement;
                a.Remark = m.remark;
                a.Self_Offer_Value = m.self_offer_value;
                a.Service_Tax = m.service_tax;
                a.Settlement_Amount = m.settlement_amount;
                a.TCS = m.tcs;
                a.TDS_Reimbursement = m.tds_reimbursement;
                a.Total_Charges = m.total_charges;
                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Maps an estimate. It shares most header fields with orders, but gst_type is always named
        /// through AbGSTMasterType, whatever vtype says. The date goes to the key Voucher_Vdate and
        /// the lines to the lower-case key item_detail.
        /// </summary>
        private static UF_Estimate GetEstimate(APIExtendedData apiData, AbMenuMaster vtype, AbEstimate main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_Estimate h = new UF_Estimate();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Billing_Address = main.billing_address;
            h.Agent = main.agent.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
            // gst_type is cast directly, without the sales or purchase split used for orders and
            // invoices.
            h.GST_Type = ((AbGSTMasterType)main.gst_type).ToString();
            h.Party = main.party.name;
            h.Party_Contact_Person = main.party_contact_person;
            // Party_Email is filled from party_email.
            h.Party_Email = main.party_email;
            h.Party_GST_No = main.party_gst_no;
            // payment_link and tax_style are each shown through their enum by numeric value.
            h.Payment_Link = ((AbPaymentLink)main.payment_link.GetHashCode()).ToString();
            h.Payment_Term = main.payment_term.name;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Salesman = main.salesman.name;
            h.Shipping_Address = main.shipping_address;
            h.Tax_Style = ((ABTaxStyle)main.tax_style.GetHashCode()).ToString();
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Remark = main.remark;
            h.Voucher_Vdate = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.item_detail = GetItemDetail(main.item_detail);
            return h;
        }

        /// <summary>
        /// Maps job order and job work challan documents. The process and issue number are reduced
        /// to names, the process rate is copied, and logistic data comes from GetLogisticInfo. Both
        /// udf_list and ledger_attribute_list need five entries.
        /// </summary>
        private static UF_Jobwork GetJobWork(APIExtendedData apiData, AbMenuMaster vtype, AbIJobwork main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_Jobwork h = new UF_Jobwork();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Billing_Address = main.billing_address;
            h.Issue_No = main.issue_no.name;
            // The type is named through AbJobWorkType from its numeric value, independent of the
            // menu type that selected this mapper.
            h.Jobwork_Type = ((AbJobWorkType)main.jobwork_type.GetHashCode()).ToString();
            h.Logistic = GetLogisticInfo(main.logistic);
            h.Party = main.party.name;
            h.Process = main.process.name;
            h.Process_Rate = main.process_rate;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Warehouse = main.warehouse.name;
            h.Remark = main.remark;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);
            return h;
        }

        /// <summary>
        /// Maps material adjustment, consumption and receipt into UF_MaterialAdjustment: warehouse,
        /// category, remark, five UDFs, five ledger attribute names and item lines.
        /// </summary>
        private static UF_MaterialAdjustment GetMaterialAdjustment(APIExtendedData apiData, AbMenuMaster vtype, AbIMaterialAdjustment main)
        {

            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_MaterialAdjustment h = new UF_MaterialAdjustment();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Warehouse = main.warehouse.name;
            h.Remark = main.remark;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);
            return h;
        }
        
        /// <summary>
        /// Same field-for-field mapping as GetMaterialAdjustment, for the site variants of the
        /// three material documents, but output as UF_MaterialSite.
        /// </summary>
        private static UF_MaterialSite GetMaterialSite(APIExtendedData apiData, AbMenuMaster vtype, AbIMaterialSite main)
        {

            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_MaterialSite h = new UF_MaterialSite();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Warehouse = main.warehouse.name;
            h.Remark = main.remark;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);
            return h;
        }

        /// <summary>
        /// Maps a requisition: requester name, category, UDFs, ledger attribute names and item
        /// lines; the lines go to the lower-case key item_detail.
        /// </summary>
        private static UF_Requisition GetRequisition(APIExtendedData apiData, AbMenuMaster vtype, AbIRequisition main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_Requisition h = new UF_Requisition();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Category = main.category.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Requester = main.requester.name;
            
            h.Remark = main.remark;
            h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.item_detail = GetItemDetail(main.item_detail);
            return h;
        }

        /// <summary>
        /// Maps a sales or purchase order. ABConvertBusiness.GetSalesOrPurchase decides whether
        /// gst_type is named from the sales or the purchase enum. Project, payment stage and
        /// milestone names, advance amount and ledger, and delivery date are carried, with billing
        /// charges and item lines from the shared helpers.
        /// </summary>
        private static UF_Order GetOrder(APIExtendedData apiData, AbMenuMaster vtype, AbOrder main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            bool isSales = (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales);

            // A zero rate is replaced by 1 on the source object itself, before it is copied, so
            // both the JSON and the caller's object show 1. For example, 0 becomes 1, while 82.5
            // passes unchanged.
            if (main.conversion_rate == 0) { main.conversion_rate = 1; }
            UF_Order h = new UF_Order();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            // The same stored number is named from a different enum depending on the side. A
            // gst_type of 2 on a sales order prints AbSalesGSTType member 2, and on a purchase
            // order AbPurchaseGSTType member 2, or "2" where no such member exists.
            h.GST_Type = (isSales == true ? ((AbSalesGSTType)main.gst_type).ToString() : ((AbPurchaseGSTType)main.gst_type).ToString());
            h.Party = main.party.name;
            h.Agent = main.agent.name;
            h.Payment_Stage = main.payment_stage.name;
            h.Progress_Milestone = main.progress_milestone.name;
            h.Project = main.project.name;
            h.Advance_Amount = main.advance_amount;
            h.Advance_Ledger = main.advance_gl.name;
            h.Billing_Address = main.billing_address;
            h.Category = main.category.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Party_Contact_Person = main.party_contact_person;
            h.Party_Email = main.party_email;
            h.Party_GST_No = main.party_gst_no;
            h.Payment_Term = main.payment_term.name;
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Remark = main.remark;
            h.Delivery_Date = main.delivery_date;
            h.Salesman = main.salesman.name;
            h.Shipping_Address = main.shipping_address;
            h.Tax_Style = ((ABTaxStyle)main.tax_style).ToString();
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);


            return h;

        }

        /// <summary>
        /// Maps quotations and challans into UF_Delivery. It handles rate and GST in the same way
        /// as GetOrder, then adds warehouse and logistic data. The output keys voucher_number and
        /// Ref_no keep their field spelling.
        /// </summary>
        private static UF_Delivery GetDelivery(APIExtendedData apiData, AbMenuMaster vtype, AbIDelivery main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            bool isSales = (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales);

            // As in GetOrder, a zero conversion rate becomes 1 on the source before copying.
            if (main.conversion_rate == 0) { main.conversion_rate = 1; }
            UF_Delivery h = new UF_Delivery();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.Warehouse = main.warehouse.name;
            h.GST_Type = (isSales == true ? ((AbSalesGSTType)main.gst_type).ToString() : ((AbPurchaseGSTType)main.gst_type).ToString());
            h.Party = main.party.name;
            h.Agent = main.agent.name;
            h.Billing_Address = main.billing_address;
            h.Category = main.category.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Party_Contact_Person = main.party_contact_person;
            h.Party_Email = main.party_email;
            h.Party_GST_No = main.party_gst_no;
            h.Logistic = GetLogisticInfo(main.logistic);
            h.Ref_Date = main.ref_date;
            h.Ref_no = main.ref_no;
            h.Remark = main.remark;
            h.Salesman = main.salesman.name;
            h.Shipping_Address = main.shipping_address;
            h.Tax_Style = ((ABTaxStyle)main.tax_style).ToString();
            h.Voucher_Date = main.vdate;
            h.voucher_number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);


            return h;

        }

        /// <summary>
        /// Maps inter-branch documents. The source and destination location, party and warehouse
        /// are each reduced to names. Logistic data, due date and payment term are copied, and the
        /// ledger attributes go to Document_Ledger_Attribute.
        /// </summary>
        private static UF_InterBranch GetInterBranchIR(APIExtendedData apiData, AbMenuMaster vtype, AbIInterBranch main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_InterBranch h = new UF_InterBranch();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.To_location = main.to_location.name;
            h.Party = main.party.name;
            h.To_Party = main.to_party.name;
            h.Party_Email = main.party_email;
            h.Payment_Term = main.payment_term.name;
            h.Warehouse = main.warehouse.name;
            h.To_warehouse = main.to_warehouse.name;
            h.Category = main.category.name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Due_Date = main.due_date;
            h.Document_Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Document_Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Document_Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Document_Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Document_Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Logistic = GetLogisticInfo(main.logistic);
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Remark = main.remark;
            h.Tax_Style = ((ABTaxStyle)main.tax_style).ToString();
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.item_detail = GetItemDetail(main.item_detail);
            return h;

        }

        /// <summary>
        /// Maps every invoice, note and return type into UF_Invoice. Beyond the order-like header,
        /// it adds GST TDS figures, agent bill number and date, reference voucher, jobcard,
        /// process, cash or bank ledger, TDS and logistic blocks. It needs five entries in each of
        /// the two UDF lists.
        /// </summary>
        private static UF_Invoice GetInvoice(APIExtendedData apiData, AbMenuMaster vtype, AbIInvoice main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            bool isSales = (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales);

            // As for orders, a zero conversion rate is set to 1 on the source first.
            if (main.conversion_rate == 0) { main.conversion_rate = 1; }
            UF_Invoice h = new UF_Invoice();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.GST_Type = (isSales == true ? ((AbSalesGSTType)main.gst_type).ToString() : ((AbPurchaseGSTType)main.gst_type).ToString());
            h.Party = main.party.name;
            h.Agent = main.agent.name;
            h.AG_Bill_Date = main.ag_bill_date;
            h.AG_Bill_No = main.ag_bill_no;
            h.Billing_Address = main.billing_address;
            h.Cash_Bank_Ledger = main.cash_bank_gl.name;
            h.Category = main.category.name;
            h.Conversion_Rate = main.conversion_rate;
            h.Currency_Code = main.currency_code;
            h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
            h.Document_Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
            h.Document_Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
            h.Document_Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
            h.Document_Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
            h.Document_Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Due_Date = main.due_date;
            h.GST_TDS_Taxable = main.gst_tds_taxable;
            h.GST_TDS_Tax_Amount = main.gst_tds_tax_amount;
            h.GST_TDS_Tax_Rate = main.gst_tds_tax_rate;
            // The invoice type, payment link and reason for the issue note are rendered with their
            // own ToString, so enum-typed values print by member name.
            h.InvoiceType = main.type.ToString();
            h.Jobcard = main.jobcard.name;
            // The remark is published under the key Narration.
            h.Narration = main.remark;
            h.Party_Contact_Person = main.party_contact_person;
            h.Party_Email = main.party_email;
            h.Party_GST_No = main.party_gst_no;
            h.Payment_Link = main.payment_link.ToString();
            h.Payment_Term = main.payment_term.name;
            h.Process = main.process.name;
            // Only true gives "Yes"; false, or null if the field is nullable, gives "No".
            h.RCM_Applicable = main.rcm_applicable == true ? "Yes" : "No";
            h.Reason_For_Issue_Note = main.reason_for_issue_note.ToString();
            h.Ref_Date = main.ref_date;
            h.Ref_No = main.ref_no;
            h.Ref_Vno = main.ref_vno;
            h.Salesman = main.salesman.name;
            h.Shipping_Address = main.shipping_address;
            h.Tax_Style = ((ABTaxStyle)main.tax_style).ToString();
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Warehouse = main.warehouse.name;
            h.TDS_Info = GetTDSInfo(main.tds_info);
            h.Logistic_Info = GetLogisticInfo(main.logistic);
            h.Item_Detail = GetItemDetail(main.item_detail);
            return h;

        }

        /// <summary>
        /// Maps a POS order. It copies the customer-facing details: POS party, counter, advance,
        /// cash or bank, coupon, delivery date and option, coordinates and addresses. Payment mode
        /// and tax style are turned into names, and billing charges and item lines come from the
        /// shared helpers.
        /// </summary>
        private static UF_POSOrder GetPOSOrder(APIExtendedData apiData, AbMenuMaster vtype, AbIPOSOrder main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);
            
            UF_POSOrder h = new UF_POSOrder();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Location = main.location.name;
            h.currency_code = main.currency_code;
            h.Party = main.party.name;
            h.Advance = main.advance;
            h.Billing_Address = main.billing_address;
            h.Cash_Bank = main.cash_bank.name;
            h.Billing_Address = main.billing_address;
            h.Cheque_No = main.cheque_no;
            h.Counter = main.counter.name;
            h.Coupon = main.coupon;
            h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
            h.Document_UDF.UDF1 = main.udf_list[0];
            h.Document_UDF.UDF2 = main.udf_list[1];
            h.Document_UDF.UDF3 = main.udf_list[2];
            h.Document_UDF.UDF4 = main.udf_list[3];
            h.Document_UDF.UDF5 = main.udf_list[4];
            h.Delivery_Date = main.delivery_date;
            
            // Held in a typed AbPOSOrderDeliveryOption local so that ToString returns the member
            // name.
            AbPOSOrderDeliveryOption pd = main.delivery_option;
            h.Delivery_Option = pd.ToString();
            
            
            h.Latitude = main.latitude;
            h.Longitude = main.longitude;
            h.Payment_Mode = ((AbPOSOrderPaymentMode)main.payment_mode.GetHashCode()).ToString();
            h.Tax_Style = ((ABTaxStyle)main.tax_style.GetHashCode()).ToString();
            h.POS_Party = main.pos_party.name;
            h.Delivery_Date = main.delivery_date;
            h.Salesman = main.salesman.name;
            h.Shipping_Address = main.shipping_address;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            h.Item_Detail = GetItemDetail(main.item_detail);

            return h;
        }

        /// <summary>
        /// Maps POS invoices and returns. GST naming follows the sales or purchase side of vtype,
        /// and both UDF lists need five entries. The tender lines come from GetTenderDetail
        /// alongside the item lines, and conversion_rate is copied without the zero-to-one
        /// replacement used for invoices.
        /// </summary>
        private static UF_POSInvoice GetPOSInvoice(APIExtendedData apiData, AbMenuMaster vtype, AbIPOSInvoice main)
        {
            if(main==null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            bool isSales = (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales);
            UF_POSInvoice h = new UF_POSInvoice();

             h.Approval_Status = main.common_property.approval_status.ToString();
             h.Document_Status = main.common_property.document_status.ToString();
             h.Location = main.location.name;
             h.GST_Type = (isSales == true ? ((AbSalesGSTType)main.gst_type).ToString() : ((AbPurchaseGSTType)main.gst_type).ToString());
             h.Party = main.party.name;
             h.conversion_rate = main.conversion_rate;
             h.Counter = main.counter.name;
             h.Coupon = main.coupon;
             h.Currency_Code = main.currency_code;
             h.Document_Billing_Charges = GetBillingCharges(main.document_billing_charges);
             h.Document_UDF.UDF1 = main.udf_list[0];
             h.Document_UDF.UDF2 = main.udf_list[1];
             h.Document_UDF.UDF3 = main.udf_list[2];
             h.Document_UDF.UDF4 = main.udf_list[3];
             h.Document_UDF.UDF5 = main.udf_list[4];
             h.Ledger_Attribute.UDF1 = main.ledger_attribute_list[0].name;
             h.Ledger_Attribute.UDF2 = main.ledger_attribute_list[1].name;
             h.Ledger_Attribute.UDF3 = main.ledger_attribute_list[2].name;
             h.Ledger_Attribute.UDF4 = main.ledger_attribute_list[3].name;
             h.Ledger_Attribute.UDF5 = main.ledger_attribute_list[4].name;
             h.Pos_Party = main.pos_party.name;
             h.Remark = main.remark;
             h.Salesman = main.salesman.name;
             // Taken as ABTaxStyle, so the output is the member name.
             ABTaxStyle ts = main.tax_style;
             h.Tax_Style = ts.ToString();
             h.Voucher_Date = main.vdate;
             h.Voucher_Number = main.voucher_number.vno;
             h.Warehouse = main.warehouse.name;
             h.Tender_Detail = GetTenderDetail(main.tender_detail);   
             h.Item_Detail = GetItemDetail(main.item_detail);
            return h;
        }

        /// <summary>
        /// Maps a POS payment or receipt. The direction comes from rec_pay as an
        /// AbPOSReceiptPayment name, and bank, party, contra ledger and POS party are each reduced
        /// to names.
        /// </summary>
        private static UF_POSPayment GetPOSPaymentReceipt(APIExtendedData apiData, AbMenuMaster vtype, AbIPOSPayment main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);

            UF_POSPayment h = new UF_POSPayment();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();

            h.Location = main.location.name;
            h.Amount = main.amount;
            h.Bank = main.bank.name;
            h.Cheque_No = main.cheque_no;
            h.Party = main.party.name;
            h.Contra_Ledger = main.contra_gl.name;
            h.POS_Party = main.pos_party.name;
            AbPOSReceiptPayment ra = main.rec_pay;
            h.Rec_Pay = ra.ToString();
            h.Remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Maps a POS alteration order. Counter and POS party are reduced to names, and the item
        /// description, quantity, charges and trial date are copied.
        /// </summary>
        private static UF_POSAlterationOrder GetPOSAlterationOrder(APIExtendedData apiData, AbMenuMaster vtype, AbIPOSAlterationOrder main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();

            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);
            UF_POSAlterationOrder h = new UF_POSAlterationOrder();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Counter = main.counter.name;
            h.Charges = main.charges;
            h.Item_Description = main.item_description;
            h.POS_Party = main.pos_party.name;
            h.Qty = main.qty;
            h.Trial_Date = main.trial_date;
            h.POS_Party = main.pos_party.name;
            h.Remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;
            return h;
        }

        /// <summary>
        /// Maps a POS alteration delivery with the counter, POS party, charges and both
        /// descriptions. The remark goes to the lower-case field remark.
        /// </summary>
        private static UF_POSAlterationDelivery GetPOSAlterationDelivery(APIExtendedData apiData, AbMenuMaster vtype, AbIPOSAlterationDelivery main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            AbSalesPurchase sp = ABConvertBusiness.GetSalesOrPurchase(vtype);
            UF_POSAlterationDelivery h = new UF_POSAlterationDelivery();

            h.Approval_Status = main.common_property.approval_status.ToString();
            h.Document_Status = main.common_property.document_status.ToString();
            h.Counter = main.counter.name;
            h.Charges = main.charges;
            h.Item_Description = main.item_description;
            h.Alteration_Description = main.alteration_description;
            h.POS_Party = main.pos_party.name;
            h.POS_Party = main.pos_party.name;
            h.remark = main.remark;
            h.Voucher_Date = main.vdate;
            h.Voucher_Number = main.voucher_number.vno;

            return h;
        }

        /// <summary>
        /// Builds one tender row per payment line, in order. Rows are not cleaned first, so
        /// advance_order, bank and tender must already be set before their names are read. Card
        /// type and tender type go through their enums by numeric value.
        /// </summary>
        private static List<UF_TenderDetail> GetTenderDetail(List<AbITenderDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_TenderDetail> lst = new List<UF_TenderDetail>();
            foreach (AbITenderDetail m in main)
            {
                UF_TenderDetail a = new UF_TenderDetail();
                a.Advance_Order = m.advance_order.name;
                a.Amount = m.amount;
                a.Approval_Code = m.approval_code;
                a.Bank_Name = m.bank.name;
                a.Card_Type = ((ABCreditCardType)m.card_type.GetHashCode()).ToString();
                a.Given = m.given;
                a.Loyalty_Point = m.loyalty_point;
                a.Loyalty_Rate = m.loyalty_rate;
                a.Name_On_Card = m.name_on_card;
                a.Tender = m.tender.name;
                a.Tender_Date = m.tender_date;
                a.Tender_No = m.tender_no;
                a.Tender_Type = ((ABTenderType)m.type.GetHashCode()).ToString();
                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Copies shipping, e-way bill, e-invoice and port data, plus freight and duty figures. The
        /// source is not cleaned here, so place_of_supply and shipping_company must be non-null.
        /// Charge type and shipping mode are cast to their enums and printed by member name.
        /// </summary>
        private static UF_Logistic GetLogisticInfo(AbILogistic main)
        {
            if (main == null)
            {
                return null;
            }
            UF_Logistic l = new UF_Logistic();
            l.Bill_Of_Entry_Date = main.bill_of_entry_date;
            l.Bill_Of_Entry_No = main.bill_of_entry_no;
            l.Buyer_GST_IN = main.buyer_gst_in;
            l.Cha = main.cha;
            l.Custom_Duty = main.custom_duty;
            l.Destination = main.destination;
            l.Distance = main.distance;
            l.Document_Through = main.document_through;
            l.EInvoice_Cancel_Date = main.einv_cancel_date;
            l.EInvoice_Cancel_Reason = main.einv_cancel_reason;
            l.EInvoice_IRN = main.einv_irn;
            l.Eway_Bill_Date = main.eway_bill_date;
            l.Eway_Bill_No = main.eway_bill_no;
            l.Eway_Valid_Upto = main.eway_valid_upto;
            l.Freight = main.freight;
            l.No_Of_Packet = main.no_of_packet;
            l.Other_Expense = main.other_expense;
            l.Place_Of_Supply = main.place_of_supply.name;
            l.Port_Of_Discharge = main.port_of_discharge;
            l.Port_Of_Landing = main.port_of_landing;
            l.Shipping_Charges = main.shipping_charges;
            l.Shipping_Charge_Type = ((AbTransportationCharges)main.shipping_charge_type).ToString();
            l.Shipping_Company = main.shipping_company.name;
            l.Shipping_Date = main.shipping_date;
            l.Shipping_Mode = ((AbShippingMode)main.shipping_mode).ToString();
            l.Shipping_Tracking_No = main.shipping_tracking_no;
            l.Vehicle_No = main.vehicle_no;
            l.Weight = main.weight;


            return l;

        }

        /// <summary>
        /// Copies the document totals: bill value and amount, taxable and tax totals, the three
        /// cess totals, item-level misc and promotion totals, document misc rates and values, and
        /// round off. No reference is read, so the source is not cleaned.
        /// </summary>
        private static UF_DocumentBillingCharges GetBillingCharges(AbIDocumentBillingCharges main)
        {
            if (main == null)
            {
                return null;
            }

            UF_DocumentBillingCharges d = new UF_DocumentBillingCharges();
            d.Bill_Amount = main.bill_amount;
            d.Bill_Value = main.bill_value;
            d.Cess_Amount_Total = main.cess_amount_total;
            d.State_Cess_Amount_Total = main.state_cess_amount_total;
            d.Other_Cess_Amount_Total = main.other_cess_amount_total;
            d.Document_Misc1_Rate = main.misc1_rate;
            d.Document_Misc1_Value = main.misc1_value;
            d.Document_Misc2_Rate = main.misc2_rate;
            d.Document_Misc2_Value = main.misc2_value;
            d.Document_Misc3_Rate = main.misc3_rate;
            d.Document_Misc3_Value = main.misc3_value;
            d.Item_Misc1_Total = main.item_misc1_total;
            d.Item_Misc2_Total = main.item_misc2_total;
            d.Item_Misc3_Total = main.item_misc3_total;
            d.Item_PromoDiscount_Total = main.item_PromoDiscount_total;
            d.Round_Off = main.round_off;
            d.Taxable_Total = main.taxable_total;
            d.Tax_Amount_Total = main.tax_amount_total;

            return d;
        }
        /// <summary>
        /// Unlike most small helpers, this one cleans its source before reading the ledger and
        /// section names. The source field rate becomes TDS_Rate.
        /// </summary>
        private static UF_TDSInfo GetTDSInfo(AbITDSInfo main)
        {
            if (main == null)
            {
                return null;
            }
            main.SetDefaultValuesAndCleanData();
            UF_TDSInfo d = new UF_TDSInfo();
            d.Gross_Amount = main.gross_amount;
            d.Ledger = main.ledger.name;
            d.Section = main.section.name;
            d.TDS_amount = main.tds_amount;
            d.TDS_Rate = main.rate;
            return d;
        }

        /// <summary>
        /// Converts item lines and is the most shared helper here. Each line is cleaned, its
        /// references are reduced to names, and five attribute_list entries fill Attribute. The tax
        /// split is copied with its normal and reverse-charge ledgers, and jobber, jewellery,
        /// multi, optical, dimension, barcode, batch and parent parts each go to their own helper.
        /// Any exception in one line aborts the whole call.
        /// </summary>
        private static List<UF_ItemDetail> GetItemDetail(List<AbItemDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_ItemDetail> lst = new List<UF_ItemDetail>();
            foreach (AbItemDetail m in main)
            {
                // Cleaning happens per line, before any nested reference such as item, unit or the
                // GST ledgers is read.
                m.SetDefaultValuesAndCleanData();

                UF_ItemDetail a = new UF_ItemDetail();
                a.Item = m.item.name;
                a.Sub_Item = m.sub_item.name;
                a.Unit = m.unit.name;
                a.Qty = m.qty;
                a.Pack_Qty = m.pack_qty;
                a.Pack_Unit = m.pack_unit.name;
                a.Rate = m.rate;
                a.Amount = m.amount;
                a.Advance_Amount = m.advance_amount;
                a.Attribute.UDF1 = m.attribute_list[0].name;
                a.Attribute.UDF2 = m.attribute_list[1].name;
                a.Attribute.UDF3 = m.attribute_list[2].name;
                a.Attribute.UDF4 = m.attribute_list[3].name;
                a.Attribute.UDF5 = m.attribute_list[4].name;
                a.Barcode = m.barcode;
                a.Bundle_Qty = m.bundle_qty;
                a.Cess_Amount = m.cess_amount;
                a.Cess_Rate = m.cess_rate;
                a.State_Cess_Amount = m.state_cess_amount;
                a.State_Cess_Rate = m.state_cess_rate;
                a.Other_Cess_Amount = m.other_cess_amount;
                a.Other_Cess_Rate = m.other_cess_rate;
                a.CGST_Amount = m.cgst_tax_amount;
                a.CGST_Rate = m.cgst_tax_rate;
                a.CGST_Ledger = m.cgst_ledger.name;
                a.Reverse_CGST_Amount = m.rev_cgst_tax_amount;
                a.Reverse_CGST_Ledger = m.rev_cgst_ledger.name;
                a.SGST_Amount = m.sgst_tax_amount;
                a.SGST_Rate = m.sgst_tax_rate;
                a.SGST_Ledger = m.sgst_ledger.name;
                a.Reverse_SGST_Amount = m.rev_sgst_tax_amount;
                a.Reverse_SGST_Ledger = m.rev_sgst_ledger.name;
                a.IGST_Amount = m.igst_tax_amount;
                a.IGST_Rate = m.igst_tax_rate;
                a.IGST_Ledger = m.igst_ledger.name;
                a.Reverse_IGST_Amount = m.rev_igst_tax_amount;
                a.Reverse_IGST_Ledger = m.rev_igst_ledger.name;
                a.Effective_Rate = m.effective_rate;
                a.Free_Qty = m.free_qty;
                a.Gross = m.gross;

                // The item master UDFs are five separate fields in the source rather than a list,
                // so they need no length check.
                a.Item_Master_UDF.UDF1 = m.item_master_udf1;
                a.Item_Master_UDF.UDF2 = m.item_master_udf2;
                a.Item_Master_UDF.UDF3 = m.item_master_udf3;
                a.Item_Master_UDF.UDF4 = m.item_master_udf4;
                a.Item_Master_UDF.UDF5 = m.item_master_udf5;


                a.Item_Misc1_Rate = m.misc1_rate;
                a.Item_Misc1_Value = m.misc1_value;
                a.Item_Misc2_Rate = m.misc2_rate;
                a.Item_Misc2_Value = m.misc2_value;
                a.Item_Misc3_Rate = m.misc3_rate;
                a.Item_Misc3_Value = m.misc3_value;
                a.Posting_Ledger = m.posting_gl.name;
                // sales_return is held as ABPOSSalesReturn and printed by member name; a value
                // with no named member prints as its number.
                ABPOSSalesReturn lk = m.sales_return;
                a.POS_Sales_Return = lk.ToString();
                a.Print_Description = m.print_description;
                a.Promotion_Discount_Qty = m.promo_discount_qty;
                a.Promotion_Discount_Value = m.promo_discount_value;
                a.Remark = m.remark;
                a.Service_Date = m.service_date;
                a.Service_Location = m.service_location;
                a.Tare = m.tare;
                a.Taxable = m.taxable;
                a.Taxcode = m.tax.name;
                a.Tax_Amount = m.tax_amount;
                a.Tax_Rate = m.tax_rate;

                a.Markup_Percentage = m.markup_percentage;

                // Each nested helper returns null for a null source part. That null replaces the
                // empty object or list the UF_ItemDetail constructor created.
                a.Jobber_Consumption_Details = GetJobberConsumptionDetail(m.jobber_consumption_details);
                a.Jwellery_Details = GetJwelleryDetails(m.jwellery_details);
                a.Multi_Details = GetMultiDetail(m.multi_details);
                a.Optical_Detail = GetOpticalDetail(m.optical_detail);
                a.Dimension_Details = GetDimensionDetails(m.dimension_details);
                a.Barcode_Details = GetBarcodeDetails(m.barcode_details);
                a.Batch_Detail = GetBatchDetail(m.batch_detail);
                a.Parent_Info = GetLinkageParentInfo(m.parent);

                // These lines need m.parent to be non-null. With a null parent,
                // GetLinkageParentInfo has returned null, and reading m.parent.date throws a
                // NullReferenceException; the mapping then ends and GetUserFriendlyJSON serializes
                // the raw document.
                a.Parent_Info.VDate = m.parent.date;
                a.Parent_Info.VNo = m.parent.vno;
                a.Parent_Info.Voucher_Type = ((AbMenuMaster)m.parent.vtype).ToString();


                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Turns a link to a parent voucher into its number, date and type name. The stored vtype
        /// is cast to AbMenuMaster, so the type prints as a menu member name.
        /// </summary>
        private static UF_LinkageRow GetLinkageParentInfo(AbLinkageRow main)
        {
            if (main == null)
            {
                return null;
            }
            UF_LinkageRow l = new UF_LinkageRow();
            l.VDate = main.date;
            l.VNo = main.vno;
            l.Voucher_Type = ((AbMenuMaster)main.vtype).ToString();
            return l;
        }

        /// <summary>
        /// Copies batch number, barcode, quantities, dates, MRP and sale rate; the dates pass
        /// through unchanged.
        /// </summary>
        private static UF_BatchInfo GetBatchDetail(AbBatchInfo main)
        {
            if (main == null)
            {
                return null;
            }
            UF_BatchInfo b = new UF_BatchInfo();

            b.Batch_No = main.batch_no;
            b.Barcode = main.barcode;
            b.Batch_Pack_Qty = main.batch_pack_qty;
            b.Batch_Qty = main.batch_qty;
            b.Expiry_Date = main.expiry_date;
            b.Manufacturing_Date = main.manufacturing_date;
            b.MRP = main.mrp;
            b.Sale_Rate = main.sale_rate;

            return b;

        }

        /// <summary>
        /// One row per barcode, each cleaned before its five attribute names are read. markup_per
        /// is published as Markup_Percentage.
        /// </summary>
        private static List<UF_Barcode> GetBarcodeDetails(List<AbIBarcode> main)
        {
            if (main == null)
            {
                return null;
            }

            List<UF_Barcode> lst = new List<UF_Barcode>();
            foreach (AbIBarcode m in main)
            {
                m.SetDefaultValuesAndCleanData();
                UF_Barcode c = new UF_Barcode();
                c.Attrib.UDF1 = m.attrib1.name;
                c.Attrib.UDF2 = m.attrib2.name;
                c.Attrib.UDF3 = m.attrib3.name;
                c.Attrib.UDF4 = m.attrib4.name;
                c.Attrib.UDF5 = m.attrib5.name;
                c.Barcode = m.barcode;
                c.Markup_Percentage = m.markup_per;
                c.Qty = m.qty;
                c.Sales_Rate = m.sales_rate;
                lst.Add(c);
            }
            return lst;
        }

        /// <summary>
        /// Copies the length, breadth, height, count and quantity of each dimension row unchanged;
        /// no value is derived here.
        /// </summary>
        private static List<UF_DimensionInfo> GetDimensionDetails(List<AbDimensionInfo> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_DimensionInfo> lst = new List<UF_DimensionInfo>();
            foreach (AbDimensionInfo m in main)
            {
                UF_DimensionInfo a = new UF_DimensionInfo();

                a.Breadth = m.breadth;
                a.Description = m.description;
                a.Height = m.height;
                a.Length = m.length;
                a.Nos = m.nos;
                a.Qty = m.qty;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// One consumption row per jobber line, cleaned first because item, sub-item and unit are
        /// read by name.
        /// </summary>
        private static List<UF_JobberConsumptionDetailRow> GetJobberConsumptionDetail(List<AbIJobberConsumptionDetailRow> main)
        {
            if (main == null)
            {
                return null;
            }

            List<UF_JobberConsumptionDetailRow> lst = new List<UF_JobberConsumptionDetailRow>();
            foreach (AbIJobberConsumptionDetailRow m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_JobberConsumptionDetailRow a = new UF_JobberConsumptionDetailRow();

                a.Amount = m.amount;
                a.Item = m.item.name;
                a.Sub_Item = m.sub_item.name;
                a.Qty = m.qty;
                a.Rate = m.rate;
                a.Unit = m.unit.name;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// One row per jewellery tag, cleaned first. Weights, charges and diamond totals are copied
        /// as stored, and the per-stone rows come from GetJwelleryDiamondDetails.
        /// </summary>
        private static List<UF_JwelleryInfo> GetJwelleryDetails(List<AbJwelleryInfo> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_JwelleryInfo> lst = new List<UF_JwelleryInfo>();
            foreach (AbJwelleryInfo m in main)
            {
                m.SetDefaultValuesAndCleanData();

                UF_JwelleryInfo a = new UF_JwelleryInfo();

                a.Cost = m.cost;
                // The stone rows are copied separately from the totals beside them, so the JSON
                // holds both as stored even where they differ.
                a.Diamond_Detail = GetJwelleryDiamondDetails(m.diamond_detail);
                a.Diamond_Total_Carat = m.diamond_total_carat;
                a.Diamond_Total_Nos = m.diamond_total_nos;
                a.Diamond_Total_Purchase_Amount = m.diamond_total_purchase_amount;
                a.Diamond_Total_Sales_Amount = m.diamond_total_sales_amount;
                a.Diamond_Total_Weight = m.diamond_total_weight;
                a.Gross_Weight = m.gross_weight;
                a.Making_Charges = m.making_charges;
                a.Metal_Weight = m.metal_weight;
                a.Hallmark = m.hallmark;
                a.MRP = m.mrp;
                a.Other_Charges = m.other_charges;
                a.Other_Weight = m.other_weight;
                a.Rate = m.rate;
                a.Tag_No = m.tag_no;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// Copies the grading and amounts of each diamond; there are no references, so rows are not
        /// cleaned.
        /// </summary>
        private static List<UF_JwelleryDiamondDetail> GetJwelleryDiamondDetails(List<AbJwelleryDiamondDetail> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_JwelleryDiamondDetail> lst = new List<UF_JwelleryDiamondDetail>();
            foreach (AbJwelleryDiamondDetail m in main)
            {
                UF_JwelleryDiamondDetail a = new UF_JwelleryDiamondDetail();

                a.Carat = m.carat;
                a.Clarity = m.clarity;
                a.Certificate_No = m.certificate_no;
                a.Color = m.color;
                a.Cut = m.cut;
                a.Description = m.description;
                a.Nos = m.nos;
                a.Purchase_Amount = m.purchase_amount;
                a.Purchase_Rate = m.purchase_rate;
                a.Sales_Amount = m.sales_amount;
                a.Sales_Rate = m.sales_rate;
                a.Size = m.size;
                a.Weight = m.weight;

                lst.Add(a);

            }
            return lst;
        }

        /// <summary>
        /// One row per multi-detail entry. The three source values imei1, imei2 and imei3 are
        /// published under the generic keys Multi_Detail_1 to Multi_Detail_3, together with
        /// quantity and pack quantity.
        /// </summary>
        private static List<UF_MultiDetailRow> GetMultiDetail(List<AbIMultiDetailRow> main)
        {
            if (main == null)
            {
                return null;
            }
            List<UF_MultiDetailRow> lst = new List<UF_MultiDetailRow>();
            foreach (AbIMultiDetailRow m in main)
            {
                UF_MultiDetailRow c = new UF_MultiDetailRow();
                c.Multi_Detail_1 = m.imei1;
                c.Multi_Detail_2 = m.imei2;
                c.Multi_Detail_3 = m.imei3;
                c.Pack_Qty = m.pack_qty;
                c.Qty = m.qty;
                lst.Add(c);

            }

            return lst;

        }

        /// <summary>
        /// Copies the left and right eye readings as given, field by field.
        /// </summary>
        private static UF_OpticalInfo GetOpticalDetail(AbOpticalInfo main)
        {
            if (main == null)
            {
                return null;
            }
            UF_OpticalInfo d = new UF_OpticalInfo();
            d.Left_Add = main.left_add;
            d.Left_Axis = main.left_axis;
            d.Left_CVA = main.left_cva;
            d.Left_Prism = main.left_prism;
            d.Left_SPH = main.left_sph;
            d.Left_UCVA = main.left_ucva;
            d.Right_Add = main.right_add;
            d.Right_Axis = main.right_axis;
            d.Right_CVA = main.right_cva;
            d.Right_Prism = main.right_prism;
            d.Right_SPH = main.right_sph;
            d.Right_UCVA = main.right_ucva;

            return d;
        }



        #region UserFriendly Json Classes

        /// <summary>
        /// Output shape for requisitions. With a data-contract serializer, each DataMember's field
        /// name becomes its JSON key, so renaming a field changes the published key, as with the
        /// lower-case item_detail here.
        /// </summary>
        [DataContract]
        public class UF_Requisition
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Requester;
            [DataMember]
            public string Category;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> item_detail;

            /// <summary>
            /// Starts every nested part as an empty object or list. Parts the mapper sets from
            /// helper results can still end up null.
            /// </summary>
            public UF_Requisition()
            {
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.item_detail = new List<UF_ItemDetail>();
            }
        }


        /// <summary>
        /// Output shape for orders. The class is nested without an access modifier, so it is
        /// private to FABUserFriendlyJSON, and only the mappers here create it.
        /// </summary>
        [DataContract]
        class UF_Order
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;
            /// <summary>
            /// IsRequired = false is the attribute's default, so these members serialize exactly
            /// like plain DataMember fields.
            /// </summary>
            [DataMember(IsRequired = false)]
            public double Advance_Amount;
            [DataMember(IsRequired = false)]
            public string Advance_Ledger;

            [DataMember]
            public string Tax_Style;
            [DataMember]
            public string GST_Type;
            [DataMember]
            public string Salesman;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember(IsRequired = false)]
            public string Delivery_Date;
            [DataMember]
            public string Agent;
            [DataMember]
            public string Payment_Stage;
            [DataMember]
            public string Progress_Milestone;
            [DataMember]
            public string Project;
            [DataMember]
            public string Billing_Address;
            [DataMember]
            public string Party_GST_No;
            [DataMember]
            public string Party_Contact_Person;
            [DataMember]
            public string Shipping_Address;
            [DataMember]
            public string Payment_Term;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_DocumentBillingCharges Document_Billing_Charges;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            /// <summary>
            /// Gives empty billing charges, UDFs and lines for the mapper to fill. GetOrder assigns
            /// Document_Billing_Charges and Item_Detail from helpers, so those become null when the
            /// source parts are null.
            /// </summary>
            public UF_Order()
            {
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
                this.Document_UDF = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }

        /// <summary>
        /// Output shape for quotations and challans. Its voucher number key is voucher_number and
        /// its reference key is Ref_no, unlike Voucher_Number and Ref_No in most other classes.
        /// </summary>
        [DataContract]
        class UF_Delivery
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Salesman;
            [DataMember]
            public string voucher_number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Ref_no;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Agent;
            [DataMember]
            public string Billing_Address;
            [DataMember]
            public string Party_GST_No;
            [DataMember]
            public string Party_Contact_Person;
            [DataMember]
            public string Shipping_Address;
            [DataMember(IsRequired = false)]
            public string Tax_Style;
            [DataMember(IsRequired = false)]
            public string GST_Type;
            [DataMember(IsRequired = false)]
            public string Currency_Code;
            [DataMember(IsRequired = false)]
            public double Conversion_Rate;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_Logistic Logistic;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;
            [DataMember(IsRequired = false)]
            public UF_DocumentBillingCharges Document_Billing_Charges;

            /// <summary>
            /// Sets up empty logistic data, UDFs, lines and billing charges. GetDelivery then
            /// replaces the logistic, billing and line parts with helper results.
            /// </summary>
            public UF_Delivery()
            {
                this.Logistic = new UF_Logistic();
                this.Document_UDF = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
            }
        }

        /// <summary>
        /// Output shape for inter-branch documents. It holds both source and destination fields and
        /// lists its lines under the lower-case key item_detail.
        /// </summary>
        [DataContract]
        class UF_InterBranch
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string To_location;
            [DataMember]
            public string Warehouse;
            [DataMember]
            public string To_warehouse;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string To_Party;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Tax_Style;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Payment_Term;
            [DataMember]
            public string Due_Date;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_Logistic Logistic;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Document_Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> item_detail;

            /// <summary>
            /// Creates empty logistic data, UDFs, ledger attributes and lines; the two UDF objects
            /// are filled in place, the rest replaced by helper results.
            /// </summary>
            public UF_InterBranch()
            {
                this.Logistic = new UF_Logistic();
                this.Document_UDF = new UF_UDF();
                this.Document_Ledger_Attribute = new UF_UDF();
                this.item_detail = new List<UF_ItemDetail>();

            }
        }

        /// <summary>
        /// Output shape for all invoice-style documents. The class is private to
        /// FABUserFriendlyJSON and is filled only by GetInvoice.
        /// </summary>
        [DataContract]
        class UF_Invoice
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string GST_Type;
            /// <summary>
            /// Holds "Yes" or "No" rather than a bool, as GetInvoice sets it.
            /// </summary>
            [DataMember]
            public string RCM_Applicable;
            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Reason_For_Issue_Note;
            [DataMember]
            public string Ref_Vno;
            [DataMember]
            public string Category;
            [DataMember]
            public double GST_TDS_Tax_Rate;
            [DataMember]
            public double GST_TDS_Taxable;
            [DataMember]
            public double GST_TDS_Tax_Amount;
            [DataMember]
            public string Cash_Bank_Ledger;
            [DataMember]
            public string InvoiceType;
            [DataMember]
            public string Payment_Link;
            [DataMember]
            public string Party;
            [DataMember]
            public string Process;
            [DataMember]
            public string Jobcard;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;
            [DataMember]
            public string Tax_Style;
            [DataMember]
            public string Salesman;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string AG_Bill_No;
            [DataMember]
            public string AG_Bill_Date;
            [DataMember]
            public string Agent;
            [DataMember]
            public string Billing_Address;
            [DataMember]
            public string Party_GST_No;
            [DataMember]
            public string Party_Contact_Person;
            [DataMember]
            public string Shipping_Address;
            [DataMember]
            public string Payment_Term;
            [DataMember]
            public string Due_Date;
            [DataMember]
            public string Narration;
            [DataMember]
            public UF_DocumentBillingCharges Document_Billing_Charges;
            [DataMember]
            public UF_Logistic Logistic_Info;
            [DataMember]
            public UF_TDSInfo TDS_Info;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Document_Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            /// <summary>
            /// Pre-creates every nested part. GetInvoice fills the two UDF objects in place and
            /// replaces the billing, logistic, TDS and line parts with helper results.
            /// </summary>
            public UF_Invoice()
            {
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
                this.Logistic_Info = new UF_Logistic();
                this.TDS_Info = new UF_TDSInfo();
                this.Document_UDF = new UF_UDF();
                this.Document_Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }
        /// <summary>
        /// One item line, shared by nearly every document shape. It holds the line's quantities,
        /// rates and amounts, the full GST split with ledgers, misc and promotion values, and the
        /// nested batch, barcode, multi, dimension, jewellery, optical, jobber and parent parts.
        /// </summary>
        [DataContract]
        public class UF_ItemDetail
        {

            [DataMember]
            public string Item;
            [DataMember]
            public string Sub_Item;
            [DataMember]
            public string POS_Sales_Return;
            [DataMember]
            public string Print_Description;
            [DataMember]
            public string Unit;
            [DataMember]
            public double Gross;
            [DataMember]
            public double Bundle_Qty;
            [DataMember]
            public double Tare;
            [DataMember]
            public double Qty;
            [DataMember]
            public double Free_Qty;
            [DataMember]
            public string Pack_Unit;
            [DataMember]
            public double Pack_Qty;
            [DataMember]
            public double Rate;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Taxcode;
            [DataMember]
            public double Taxable;
            [DataMember]
            public double Tax_Amount;
            [DataMember]
            public double Tax_Rate;
            [DataMember]
            public double Cess_Rate;
            [DataMember]
            public double Cess_Amount;
            [DataMember]
            public double State_Cess_Amount;
            [DataMember]
            public double State_Cess_Rate;
            [DataMember]
            public double Other_Cess_Amount;
            [DataMember]
            public double Other_Cess_Rate;
            [DataMember]
            public string IGST_Ledger;
            [DataMember]
            public double IGST_Amount;
            [DataMember]
            public double IGST_Rate;
            [DataMember]
            public string CGST_Ledger;
            [DataMember]
            public double CGST_Amount;
            [DataMember]
            public double CGST_Rate;
            [DataMember]
            public string SGST_Ledger;
            [DataMember]
            public double SGST_Amount;
            [DataMember]
            public double SGST_Rate;
            [DataMember]
            public string Reverse_IGST_Ledger;
            [DataMember]
            public double Reverse_IGST_Amount;
            [DataMember]
            public string Reverse_CGST_Ledger;
            [DataMember]
            public double Reverse_CGST_Amount;
            [DataMember]
            public string Reverse_SGST_Ledger;
            [DataMember]
            public double Reverse_SGST_Amount;
            [DataMember]
            public double Promotion_Discount_Qty;
            [DataMember]
            public double Promotion_Discount_Value;
            [DataMember]
            public double Item_Misc1_Rate;
            [DataMember]
            public double Item_Misc1_Value;
            [DataMember]
            public double Item_Misc2_Rate;
            [DataMember]
            public double Item_Misc2_Value;
            [DataMember]
            public double Item_Misc3_Rate;
            [DataMember]
            public double Item_Misc3_Value;
            [DataMember]
            public double Effective_Rate;
            [DataMember]
            public double Advance_Amount;

            [DataMember]
            public UF_UDF Attribute;
            [DataMember]
            public string Service_Date;
            [DataMember]
            public string Service_Location;

            [DataMember]
            public string Posting_Ledger;




            [DataMember]
            public UF_LinkageRow Parent_Info;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Item_Master_UDF;
            [DataMember]
            public string Barcode;

            [DataMember]
            public double Markup_Percentage;
            [DataMember]
            public UF_BatchInfo Batch_Detail;
            [DataMember]
            public List<UF_MultiDetailRow> Multi_Details;
            [DataMember]
            public List<UF_DimensionInfo> Dimension_Details;
            [DataMember]
            public List<UF_JwelleryInfo> Jwellery_Details;
            [DataMember]
            public UF_OpticalInfo Optical_Detail;
            [DataMember]
            public List<UF_JobberConsumptionDetailRow> Jobber_Consumption_Details;
            [DataMember]
            public List<UF_Barcode> Barcode_Details;

            /// <summary>
            /// Every nested part starts empty. GetItemDetail keeps the three UDF-style objects and
            /// replaces the rest with helper results, so a null batch_detail in the source leaves
            /// Batch_Detail null rather than an empty UF_BatchInfo.
            /// </summary>
            public UF_ItemDetail()
            {
                this.Attribute = new UF_UDF();
                this.Parent_Info = new UF_LinkageRow();
                this.Item_Master_UDF = new UF_UDF();
                this.Batch_Detail = new UF_BatchInfo();
                this.Multi_Details = new List<UF_MultiDetailRow>();
                this.Dimension_Details = new List<UF_DimensionInfo>();
                this.Jwellery_Details = new List<UF_JwelleryInfo>();
                this.Optical_Detail = new UF_OpticalInfo();
                this.Jobber_Consumption_Details = new List<UF_JobberConsumptionDetailRow>();
                this.Barcode_Details = new List<UF_Barcode>();
            }
        }

        /// <summary>
        /// One consumption row under an item line, filled by GetJobberConsumptionDetail.
        /// </summary>
        [DataContract]
        public class UF_JobberConsumptionDetailRow
        {
            [DataMember]
            public string Item;
            [DataMember]
            public string Sub_Item;
            [DataMember]
            public string Unit;
            [DataMember]
            public double Qty;
            [DataMember]
            public double Rate;
            [DataMember]
            public double Amount;
        }

        /// <summary>
        /// One barcode row, used in item lines and in the finished-item barcode list of BOM
        /// production.
        /// </summary>
        [DataContract]
        public class UF_Barcode
        {
            [DataMember]
            public string Barcode;
            [DataMember]
            public UF_UDF Attrib;
            [DataMember]
            public double Qty;
            [DataMember]
            public double Markup_Percentage;
            [DataMember]
            public double Sales_Rate;

            /// <summary>
            /// Attrib is created empty, and GetBarcodeDetails fills its five slots in place.
            /// </summary>
            public UF_Barcode()
            {
                this.Attrib = new UF_UDF();
            }

        }

        /// <summary>
        /// Eye readings for optical item lines. Each reading is a string, so it is published as
        /// text exactly as stored.
        /// </summary>
        [DataContract]
        public class UF_OpticalInfo
        {
            [DataMember]
            public string Left_UCVA;
            [DataMember]
            public string Left_SPH;
            [DataMember]
            public string Left_Cyl;
            [DataMember]
            public string Left_Axis;
            [DataMember]
            public string Left_Prism;
            [DataMember]
            public string Left_Add;
            [DataMember]
            public string Left_CVA;
            [DataMember]
            public string Right_UCVA;

            [DataMember]
            public string Right_SPH;
            [DataMember]
            public string Right_Cyl;
            [DataMember]
            public string Right_Axis;
            [DataMember]
            public string Right_Prism;
            [DataMember]
            public string Right_Add;
            [DataMember]
            public string Right_CVA;

        }

        /// <summary>
        /// One jewellery tag row, holding its weights, charges and diamond totals alongside the
        /// per-stone list.
        /// </summary>
        [DataContract]
        public class UF_JwelleryInfo
        {
            [DataMember]
            public string Tag_No;
            [DataMember]
            public double Gross_Weight;
            [DataMember]
            public double Rate;
            [DataMember]
            public double Making_Charges;
            [DataMember]
            public double Other_Charges;
            [DataMember]
            public double Cost;
            [DataMember]
            public double MRP;
            [DataMember]
            public int Diamond_Total_Nos;
            [DataMember]
            public double Diamond_Total_Carat;
            [DataMember]
            public double Diamond_Total_Weight;
            [DataMember]
            public double Diamond_Total_Purchase_Amount;
            [DataMember]
            public double Diamond_Total_Sales_Amount;
            [DataMember]
            public List<UF_JwelleryDiamondDetail> Diamond_Detail;
            [DataMember]
            public double Other_Weight;
            [DataMember]
            public double Metal_Weight;
            /// <summary>
            /// Hallmark is marked IsRequired = false, which is the default, so it serializes like
            /// the other members.
            /// </summary>
            [DataMember(IsRequired = false)]
            public string Hallmark;


            public UF_JwelleryInfo()
            {
                this.Diamond_Detail = new List<UF_JwelleryDiamondDetail>();
            }
        }

        /// <summary>
        /// One diamond within a jewellery row, holding count, carat, weight, both sides of the
        /// price, and grading text.
        /// </summary>
        [DataContract]
        public class UF_JwelleryDiamondDetail
        {
            [DataMember]
            public string Description;
            [DataMember]
            public int Nos;
            [DataMember]
            public double Carat;
            [DataMember]
            public double Weight;
            [DataMember]
            public double Purchase_Rate;
            [DataMember]
            public double Purchase_Amount;
            [DataMember]
            public double Sales_Rate;
            [DataMember]
            public double Sales_Amount;
            [DataMember]
            public string Size;
            [DataMember]
            public string Color;
            [DataMember]
            public string Cut;
            [DataMember]
            public string Clarity;
            [DataMember(IsRequired = false)]
            public string Certificate_No;
        }

        /// <summary>
        /// One dimension row under an item line, filled by GetDimensionDetails.
        /// </summary>
        [DataContract]
        public class UF_DimensionInfo
        {
            [DataMember]
            public double Length;
            [DataMember]
            public double Breadth;
            [DataMember]
            public double Height;
            [DataMember]
            public double Nos;
            [DataMember]
            public double Qty;
            [DataMember]
            public string Description;
        }


        /// <summary>
        /// One multi-detail row; the three values are generic keys for the source's imei1 to imei3.
        /// </summary>
        [DataContract]
        public class UF_MultiDetailRow
        {
            [DataMember]
            public string Multi_Detail_1;
            [DataMember]
            public string Multi_Detail_2;
            [DataMember]
            public string Multi_Detail_3;
            [DataMember]
            public double Pack_Qty;
            [DataMember]
            public double Qty;


        }

        /// <summary>
        /// Batch data for an item line or for a BOM production's finished item.
        /// </summary>
        [DataContract]
        public class UF_BatchInfo
        {
            [DataMember]
            public string Batch_No;
            [DataMember]
            public string Barcode;

            [DataMember]
            public double Batch_Qty;

            [DataMember]
            public double Batch_Pack_Qty;
            [DataMember]
            public string Manufacturing_Date;
            [DataMember]
            public string Expiry_Date;

            [DataMember]
            public double MRP;
            [DataMember]
            public double Sale_Rate;
        }

        /// <summary>
        /// Reference to the voucher a line came from: number, date and menu type name.
        /// </summary>
        [DataContract]
        public class UF_LinkageRow
        {
            [DataMember]
            public string VNo;
            [DataMember]
            public string VDate;
            [DataMember]
            public string Voucher_Type;
        }

        /// <summary>
        /// Document-level totals shared by orders, deliveries, invoices, estimates and POS shapes.
        /// The class is private, so it can only appear in private output classes.
        /// </summary>
        [DataContract]
        class UF_DocumentBillingCharges
        {
            [DataMember]
            public double Bill_Value;
            [DataMember]
            public double Item_PromoDiscount_Total;
            [DataMember]
            public double Item_Misc1_Total;
            [DataMember]
            public double Item_Misc2_Total;
            [DataMember]
            public double Item_Misc3_Total;
            [DataMember]
            public double Taxable_Total;
            [DataMember]
            public double Tax_Amount_Total;
            [DataMember]
            public double Cess_Amount_Total;
            [DataMember]
            public double State_Cess_Amount_Total;
            [DataMember]
            public double Other_Cess_Amount_Total;
            [DataMember]
            public double Document_Misc1_Rate;
            [DataMember]
            public double Document_Misc1_Value;
            [DataMember]
            public double Document_Misc2_Rate;
            [DataMember]
            public double Document_Misc2_Value;
            [DataMember]
            public double Document_Misc3_Rate;
            [DataMember]
            public double Document_Misc3_Value;
            [DataMember]
            public double Round_Off;
            [DataMember]
            public double Bill_Amount;
        }



        /// <summary>
        /// Shipping, e-way bill, e-invoice and port data for deliveries, invoices, inter-branch and
        /// job work documents. Shipping mode and charge type hold enum names.
        /// </summary>
        [DataContract]
        public class UF_Logistic
        {
            [DataMember]
            public string Destination;
            [DataMember]
            public string Buyer_GST_IN;
            [DataMember]
            public string Shipping_Mode;
            [DataMember]
            public string Shipping_Company;
            [DataMember]
            public double Shipping_Charges;
            [DataMember]
            public string Shipping_Tracking_No;
            [DataMember]
            public string Shipping_Date;
            [DataMember]
            public string Place_Of_Supply;
            [DataMember]
            public string Bill_Of_Entry_No;
            [DataMember]
            public string Bill_Of_Entry_Date;
            [DataMember]
            public string Eway_Bill_No;
            [DataMember]
            public string Eway_Bill_Date;
            [DataMember]
            public string Eway_Valid_Upto;
            [DataMember]
            public string EInvoice_IRN;
            [DataMember]
            public string EInvoice_Cancel_Date;
            [DataMember]
            public string EInvoice_Cancel_Reason;
            [DataMember]
            public string Vehicle_No;
            [DataMember]
            public string Shipping_Charge_Type;
            [DataMember]
            public string Document_Through;
            [DataMember]
            public string Port_Of_Landing;
            [DataMember]
            public string Port_Of_Discharge;
            [DataMember]
            public int No_Of_Packet;
            [DataMember]
            public double Weight;
            [DataMember]
            public double Distance;
            [DataMember]
            public double Custom_Duty;
            [DataMember]
            public double Cha;
            [DataMember]
            public double Freight;
            [DataMember]
            public double Other_Expense;
        }

        /// <summary>
        /// TDS block, filled by GetTDSInfo for invoices, party payments, expense journals and
        /// ledger rows.
        /// </summary>
        [DataContract]
        public class UF_TDSInfo
        {
            [DataMember]
            public string Section;
            [DataMember]
            public string Ledger;
            [DataMember]
            public double Gross_Amount;
            [DataMember]
            public double TDS_Rate;
            [DataMember]
            public double TDS_amount;


        }

        /// <summary>
        /// Five-slot holder used for document UDFs, ledger attributes, item attributes and barcode
        /// attributes. Whether a slot holds a raw value or a name depends on the mapper that fills
        /// it.
        /// </summary>
        [DataContract]
        public class UF_UDF
        {
            [DataMember]
            public string UDF1;
            [DataMember]
            public string UDF2;
            [DataMember]
            public string UDF3;
            [DataMember]
            public string UDF4;
            [DataMember]
            public string UDF5;

        }

        /// <summary>
        /// Output shape for POS invoices and returns, with tender lines and ledger attributes in
        /// addition to item lines.
        /// </summary>
        [DataContract]
        class UF_POSInvoice
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string GST_Type;

            [DataMember]
            public string Counter;
            [DataMember]
            public string Voucher_Date;
            [DataMember(IsRequired = false)]
            public string Currency_Code;
            /// <summary>
            /// Named conversion_rate in lower case, so its JSON key differs from Conversion_Rate in
            /// the invoice class.
            /// </summary>
            [DataMember(IsRequired = false)]
            public double conversion_rate;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Pos_Party;
            [DataMember(IsRequired = false)]
            public string Party;
            [DataMember(IsRequired = false)]
            public string Warehouse;
            [DataMember(IsRequired = false)]
            public string Tax_Style;
            [DataMember]
            public string Salesman;
            [DataMember]
            public string Remark;
            [DataMember(IsRequired = false)]
            public string Coupon;
            [DataMember]
            public UF_DocumentBillingCharges Document_Billing_Charges;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;
            [DataMember]
            public List<UF_TenderDetail> Tender_Detail;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            /// <summary>
            /// Sets up empty billing, UDF, ledger attribute, line and tender parts; GetPOSInvoice
            /// replaces billing, lines and tenders with helper results.
            /// </summary>
            public UF_POSInvoice()
            {
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
                this.Tender_Detail = new List<UF_TenderDetail>();
            }
        }

        /// <summary>
        /// Output shape for POS orders, with delivery, payment mode, coupon and location
        /// coordinates. currency_code is kept in lower case as its key.
        /// </summary>
        [DataContract]
        class UF_POSOrder
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember(IsRequired = false)]
            public string currency_code;
            [DataMember]
            public string Counter;
            [DataMember]
            public string Party;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string POS_Party;
            [DataMember]
            public double Advance;
            [DataMember]
            public string Delivery_Date;
            [DataMember]
            public string Cash_Bank;
            [DataMember(IsRequired = false)]
            public string Salesman;
            [DataMember]
            public string Cheque_No;
            [DataMember(IsRequired = false)]
            public string Billing_Address;
            [DataMember(IsRequired = false)]
            public string Shipping_Address;
            [DataMember(IsRequired = false)]
            public string Coupon;
            [DataMember(IsRequired = false)]
            public string Payment_Mode;
            [DataMember(IsRequired = false)]
            public string Tax_Style;
            [DataMember(IsRequired = false)]
            public string Delivery_Option;
            [DataMember(IsRequired = false)]
            public UF_UDF Document_UDF;

            [DataMember]
            public string remark;

            [DataMember]
            public UF_DocumentBillingCharges Document_Billing_Charges;
            [DataMember(IsRequired = false)]
            public string Longitude;
            [DataMember(IsRequired = false)]
            public string Latitude;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            /// <summary>
            /// Pre-creates billing charges, lines and UDFs. The lines and billing parts are
            /// replaced by GetPOSOrder's helper results.
            /// </summary>
            public UF_POSOrder()
            {
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
                this.Item_Detail = new List<UF_ItemDetail>();
                this.Document_UDF = new UF_UDF();
            }
        }

        /// <summary>
        /// Output shape for POS payments and receipts, where Rec_Pay names the direction.
        /// </summary>
        [DataContract]
        class UF_POSPayment
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Party;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string POS_Party;
            [DataMember]
            public string Rec_Pay;
            [DataMember]
            public string Tender;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Contra_Ledger;
            [DataMember]
            public string Cheque_No;
            [DataMember]
            public string Bank;

            [DataMember]
            public string Remark;
        }

        /// <summary>
        /// Output shape for POS alteration orders.
        /// </summary>
        [DataContract]
        class UF_POSAlterationOrder
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;

            [DataMember]
            public string Counter;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string POS_Party;
            [DataMember]
            public string Trial_Date;
            [DataMember]
            public string Delivery_Date;
            [DataMember]
            public string Item_Description;
            [DataMember]
            public double Qty;
            [DataMember]
            public double Charges;
            [DataMember]
            public string Alteration_Description;
            [DataMember]
            public string Remark;

        }

        /// <summary>
        /// Output shape for POS alteration deliveries; the remark key is the lower-case remark.
        /// </summary>
        [DataContract]
        class UF_POSAlterationDelivery
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Counter;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string POS_Party;
            [DataMember]
            public string Item_Description;
            [DataMember]
            public double QTY;
            [DataMember]
            public double Charges;
            [DataMember]
            public string Alteration_Description;
            [DataMember]
            public string remark;


        }
        /// <summary>
        /// One payment line of a POS invoice. Tender_Type and Card_Type hold enum names, and Given
        /// is copied from the line's given value alongside Amount.
        /// </summary>
        [DataContract]
        public class UF_TenderDetail
        {
            [DataMember]
            public string Tender;
            [DataMember]
            public string Tender_Type;
            [DataMember]
            public double Given;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Bank_Name;
            [DataMember]
            public string Tender_Date;
            [DataMember]
            public string Card_Type;
            [DataMember]
            public string Tender_No;
            [DataMember]
            public string Name_On_Card;
            [DataMember]
            public string Approval_Code;
            [DataMember]
            public double Loyalty_Point;
            [DataMember]
            public double Loyalty_Rate;
            [DataMember]
            public string Advance_Order;

        }

        /// <summary>
        /// Output shape for material adjustment, consumption and receipt.
        /// </summary>
        [DataContract]
        public class UF_MaterialAdjustment
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Category;
            [DataMember(IsRequired = false)]
            public string Party;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            /// <summary>
            /// UDFs and ledger attributes are filled in place; the line list is replaced by
            /// GetItemDetail's result.
            /// </summary>
            public UF_MaterialAdjustment()
            {
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }
        /// <summary>
        /// Same members as UF_MaterialAdjustment, as a separate class for the site variants.
        /// </summary>
        [DataContract]
        public class UF_MaterialSite
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Category;
            [DataMember(IsRequired = false)]
            public string Party;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            public UF_MaterialSite()
            {
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }

        /// <summary>
        /// Output shape for job order and job work challan documents, including process, rate, type
        /// and logistic data.
        /// </summary>
        [DataContract]
        public class UF_Jobwork
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Process;
            [DataMember]
            public double Process_Rate;
            [DataMember]
            public string Jobwork_Type;
            [DataMember]
            public string Issue_No;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember(IsRequired = false)]
            public string Ref_No;
            [DataMember(IsRequired = false)]
            public string Ref_Date;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;
            [DataMember(IsRequired = false)]
            public string Billing_Address;
            [DataMember(IsRequired = false)]
            public string Shipping_Address;
            [DataMember(IsRequired = false)]
            public UF_Logistic Logistic;

            /// <summary>
            /// Pre-creates UDFs, attributes, lines and logistic data; GetJobWork replaces the lines
            /// and logistic data with helper results.
            /// </summary>
            public UF_Jobwork()
            {
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
                this.Logistic = new UF_Logistic();
            }
        }
        /// <summary>
        /// Output shape for estimates. The date key is Voucher_Vdate and the line key is
        /// item_detail, both differing from the order shape.
        /// </summary>
        [DataContract]
        class UF_Estimate
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember(IsRequired=false)]
            public string Payment_Link;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;
            [DataMember]
            public string Tax_Style;
            [DataMember]
            public string Salesman;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Vdate;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Agent;
            [DataMember]
            public string Billing_Address;
            [DataMember]
            public string Party_GST_No;
            [DataMember]
            public string Party_Contact_Person;
            [DataMember]
            public string Shipping_Address;
            [DataMember]
            public string Payment_Term;
            [DataMember(IsRequired = false)]
            public string GST_Type;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_DocumentBillingCharges Document_Billing_Charges;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> item_detail;

            /// <summary>
            /// Billing charges and lines are replaced by GetEstimate's helper results, while the
            /// UDFs are filled in place.
            /// </summary>
            public UF_Estimate()
            {
                this.Document_Billing_Charges = new UF_DocumentBillingCharges();
                this.Document_UDF = new UF_UDF();
                this.item_detail = new List<UF_ItemDetail>();
            }
        }
        /// <summary>
        /// Output shape for marketplace settlements, with one detail row per settled order.
        /// </summary>
        [DataContract]
        class UF_MarketPlacePayment
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Party;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Cash_Bank_Ledger;
            [DataMember]
            public string Remark;
            [DataMember(IsRequired = false)]   
            public double Amount;
            [DataMember]
            public List<UF_MarketPlacePaymentDetail> Item_Detail;

            public UF_MarketPlacePayment()
            {
                this.Item_Detail = new List<UF_MarketPlacePaymentDetail>();
            }
        }
        /// <summary>
        /// One settled order: identifiers, bill and settlement amounts, and each marketplace fee,
        /// offer and tax figure as its own member.
        /// </summary>
        [DataContract]
        class UF_MarketPlacePaymentDetail
        {
            [DataMember]
            public string Order_ID;
            [DataMember]
            public string Invoice_No;
            [DataMember]
            public string Invoice_Date;
            [DataMember]
            public string Payment_Type;
            [DataMember]
            public double Bill_Amount;
            [DataMember]
            public double Settlement_Amount;
            [DataMember]
            public double Reimbursement;
            [DataMember]
            public double Total_Charges;
            [DataMember]
            public double Service_Tax;
            [DataMember]
            public double Fa_Fee;
            [DataMember]
            public double Marketing_Fee;
            [DataMember]
            public double Collection_Fee;
            [DataMember]
            public double Courier_Fee;
            [DataMember]
            public double Commission;
            [DataMember]
            public double Misc;
            [DataMember]
            public double Self_Offer_Value;
            [DataMember]
            public double MP_Offer_Value;
            [DataMember]
            public double TCS;
            [DataMember(IsRequired=false)]
            public string Bill_ID;
            [DataMember]
            public string Remark;
            [DataMember]
            public double TDS_Reimbursement;
        }
        /// <summary>
        /// Output shape for party payments and receipts. Every money figure keeps separate FC and
        /// LC members, and bill-level adjustments are held in Payment_Detail.
        /// </summary>
        [DataContract]
        class UF_PartyPayment
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Party_Email;
            [DataMember]
            public string Cash_Bank;
            [DataMember(IsRequired = false)]
            public string Salesman;
            [DataMember(IsRequired = false)]
            public string Agent;
            [DataMember(IsRequired = false)]
            public string Payment_Status;
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Bank_Ref;
            [DataMember]
            public string Bank_Ref_Date;
            [DataMember]
            public string Cheque_No;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public double Total_FC;
            [DataMember]
            public double Total_LC;
            [DataMember]
            public double Total_Receipt_FC;
            [DataMember]
            public double Total_Receipt_LC;
            [DataMember]
            public double Cash_Discount_FC;
            [DataMember]
            public double Cash_Discount_LC;
            [DataMember]
            public double TDS_FC;
            [DataMember]
            public double TDS_LC;
            [DataMember]
            public double Delay_Interest_FC;
            [DataMember]
            public double Delay_Interest_LC;
            [DataMember]
            public double Bank_Charges_FC;
            [DataMember]
            public double Bank_Charges_LC;
            [DataMember]
            public double Net_Receipt_FC;
            [DataMember]
            public double Net_Receipt_LC;
            [DataMember]
            public double Net_Bank_Receipt_FC;
            [DataMember]
            public double Net_Bank_Receipt_LC;
            [DataMember]
            public double Fluctuation;
            [DataMember]
            public UF_TDSInfo TDS_Info;
            [DataMember]
            public double ON_Account_FC;
            [DataMember]
            public double ON_Account_LC;
            [DataMember]
            public List<UF_PartyPaymentDetail> Payment_Detail;

            /// <summary>
            /// Ledger attributes are filled in place. Payment_Detail and TDS_Info are replaced by
            /// helper results, which may be null.
            /// </summary>
            public UF_PartyPayment()
            {
                this.Ledger_Attribute = new UF_UDF();
                this.Payment_Detail = new List<UF_PartyPaymentDetail>();
                this.TDS_Info = new UF_TDSInfo();
            }
        }
        /// <summary>
        /// One bill adjusted by a party payment, with bill and outstanding amounts in FC and LC.
        /// </summary>
        [DataContract]
        class UF_PartyPaymentDetail
        {
            [DataMember]
            public string Bill_No;
            [DataMember]
            public string Location_Name;
            [DataMember]
            public string Sub_Party_Name;
            [DataMember]
            public string Bill_Date;
            [DataMember(IsRequired=false)]
            public string Bill_Location_ID;
            [DataMember]
            public string Debit_Credit;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Due_Date;
            [DataMember]
            public double Bill_Amount_FC;
            [DataMember]
            public double Bill_Amount_LC;
            [DataMember]
            public double Conv_Rate;
            [DataMember]
            public double Outstanding_Amount_FC;
            [DataMember]
            public double Outstanding_Amount_LC;
            [DataMember]
            public double Adjust_Now;
            [DataMember]
            public double Cash_Discount;
            [DataMember]
            public double Net_Receipt;
        }
        /// <summary>
        /// Output shape shared by cash and bank payment and receipt vouchers; rows go under the
        /// lower-case key ledger_detail.
        /// </summary>
        [DataContract]
        class UF_PaymentVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Category;
            [DataMember]
            public string Tender;

            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;
            
            [DataMember(IsRequired = false)]
            public string Ref_No;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Narration;
            [DataMember]
            public List<UF_LedgerDetail> ledger_detail;


            public UF_PaymentVoucher()
            {
                this.ledger_detail = new List<UF_LedgerDetail>();
            }
        }
        /// <summary>
        /// One ledger row shared by payment, journal and expense journal vouchers. It holds the
        /// debit or credit name, FC and LC amounts, bank data, attributes, and optional TDS,
        /// advance and investment parts.
        /// </summary>
        [DataContract]
        class UF_LedgerDetail
        {
            [DataMember]
            public string Ledger;
            [DataMember]
            public string Party;
            [DataMember]
            public string Debit_Credit;
            [DataMember]
            public double Amount_FC;
            [DataMember]
            public double Amount_LC;
            [DataMember]
            public string Remark;
            [DataMember]
            public string Tender_No;
            [DataMember]
            public string Bank_Ref;
            [DataMember(IsRequired = false)]
            public string PDC_Detail;
            [DataMember]
            public string Bank_Date;
            [DataMember]
            public string Benificiery;
            [DataMember]
            public UF_UDF Attribute_List;
            [DataMember(IsRequired = false)]
            public UF_TDSInfo TDS_Info;
            [DataMember(IsRequired = false)]
            public string Payment_Status;
            [DataMember(IsRequired = false)]
            public List<UF_AdvancePayment> Advance_Payment_Detail;
            [DataMember(IsRequired = false)]
            public List<UF_LedgerInvestmentDetail> Investment_Detail;

            /// <summary>
            /// Attribute_List is filled in place. TDS_Info and the two lists are replaced by
            /// GetLedgerDetail's helper results.
            /// </summary>
            public UF_LedgerDetail()
            {
                this.Attribute_List = new UF_UDF();
                this.TDS_Info = new UF_TDSInfo();
                this.Advance_Payment_Detail = new List<UF_AdvancePayment>();
                this.Investment_Detail = new List<UF_LedgerInvestmentDetail>();
            }
        }
        /// <summary>
        /// Per-item tax split of an advance payment within a ledger row.
        /// </summary>
        [DataContract]
        class UF_AdvancePayment
        {
            [DataMember]
            public string Group_Name;
            [DataMember]
            public string Item_Name;
            [DataMember]
            public string Item_Code;
            [DataMember]
            public double Amount;
            [DataMember]
            public double Taxable;
            [DataMember]
            public double IGST;
            [DataMember]
            public double CGST;
            [DataMember]
            public double SGST;
            [DataMember]
            public double CESS;
            [DataMember]
            public double StateCESS;
        }
        /// <summary>
        /// One investment row within a ledger row: item name, quantity, rate, amount and charges.
        /// </summary>
        [DataContract]
        class UF_LedgerInvestmentDetail
        {
            [DataMember]
            public string Item;
            [DataMember]
            public double QTY; 
            [DataMember]
            public double Rate;
            [DataMember]
            public double Amount;
            [DataMember]
            public double Charges;
        }
        /// <summary>
        /// Output shape for the GST adjustment voucher: period, GSTIN, available credits and the
        /// four tax heads.
        /// </summary>
        [DataContract]
        class UF_GSTAdjustmentVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember(IsRequired = false)]
            public string GSTIN_No;
            [DataMember]
            public string Month;
            [DataMember]
            public string Year;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Narration;
            [DataMember]
            public double Available_Integrated_Tax;
            [DataMember]
            public double Available_Central_Tax;
            [DataMember]
            public double Available_State_Tax;
            [DataMember]
            public double Available_Cess;
            [DataMember]
            public UF_GSTAdjustmentDetail Integrated_Tax;
            [DataMember]
            public UF_GSTAdjustmentDetail Central_Tax;
            [DataMember]
            public UF_GSTAdjustmentDetail State_Tax;
            [DataMember]
            public UF_GSTAdjustmentDetail Cess;

            /// <summary>
            /// Each tax head starts empty and is then replaced by GetGSTAdjustDetail's result,
            /// which is null for a null source head.
            /// </summary>
            public UF_GSTAdjustmentVoucher()
            {
                this.Integrated_Tax = new UF_GSTAdjustmentDetail();
                this.Central_Tax = new UF_GSTAdjustmentDetail();
                this.State_Tax = new UF_GSTAdjustmentDetail();
                this.Cess = new UF_GSTAdjustmentDetail();
            }
        }
        /// <summary>
        /// Payable, credit used and paid figures for one GST head.
        /// </summary>
        [DataContract]
        public class UF_GSTAdjustmentDetail
        {
            [DataMember]
            public double Tax_Payable;
            [DataMember]
            public double Interest;
            [DataMember]
            public double Late_Fee;
            [DataMember]
            public double Total_Tax_Payable;
            [DataMember]
            public double ITC_Integrated_Tax;
            [DataMember]
            public double ITC_Central_Tax;
            [DataMember]
            public double ITC_State_Tax;
            [DataMember]
            public double ITC_Cess;
            [DataMember]
            public double Tax_Paid;
            [DataMember]
            public double Paid_In_Cash;
            [DataMember]
            public double Total_Adjusted;
        }
        /// <summary>
        /// Output shape for post-dated cheque vouchers.
        /// </summary>
        [DataContract]
        public class UF_PDC
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Remark;
            [DataMember]
            public List<UF_PDCDetail> Detail;

            public UF_PDC()
            {
                this.Detail = new List<UF_PDCDetail>();
            }
        }
        /// <summary>
        /// One post-dated cheque: party, bank, cheque number, date, amount and remark.
        /// </summary>
        [DataContract]
        public class UF_PDCDetail
        {
            [DataMember]
            public string Party;
            [DataMember]
            public string Bank;
            [DataMember]
            public string Cheque_No;
            [DataMember]
            public string Dated;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Remark;
        }
        /// <summary>
        /// Output shape for general journal vouchers, holding ledger rows and the sub-type name.
        /// </summary>
        [DataContract]
        class UF_JournalVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Category;
            
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Narration;
            [DataMember]
            public List<UF_LedgerDetail> Ledger_Detail;
            [DataMember(IsRequired=false)]
            public string Sub_Type;

            public UF_JournalVoucher()
            {
                this.Ledger_Detail = new List<UF_LedgerDetail>();
            }
        }
        /// <summary>
        /// Output shape for expense journals, with both ledger rows and item rows, FC and LC
        /// totals, and the GST split.
        /// </summary>
        [DataContract]
        class UF_ExpenseJournalVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Category;
            [DataMember]
            public string Party;
            [DataMember]
            public string Item_Name;
            [DataMember]
            public string Ref_No;
            [DataMember]
            public string Ref_Date;
            [DataMember]
            public string Currency_Code;
            [DataMember]
            public double Conversion_Rate;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Narration;
            [DataMember]
            public double Net_Amount_FC;
            [DataMember]
            public double Net_Amount_LC;
            [DataMember]
            public double Taxable_FC;
            [DataMember]
            public double Taxable_LC;
            [DataMember]
            public string Tax_Code;
            [DataMember]
            public double Tax_Amount_FC;
            [DataMember]
            public double Tax_Amount_LC;
            [DataMember]
            public double Round_Off_FC;
            [DataMember]
            public double Round_Off_LC;
            [DataMember]
            public double Bill_Amount_FC;
            [DataMember]
            public double Bill_Amount_LC;
            [DataMember]
            public double CGST_Amount;
            [DataMember]
            public double SGST_Amount;
            [DataMember]
            public double IGST_Amount;

            [DataMember]
            public UF_TDSInfo TDS_Info;
            [DataMember]
            public List<UF_LedgerDetail> Ledger_Detail;
            [DataMember(IsRequired = false)]
            public List<UF_ItemDetail> Item_Detail;

            /// <summary>
            /// TDS, ledger rows and item rows are all replaced by GetExpenseJournalVoucher's helper
            /// results.
            /// </summary>
            public UF_ExpenseJournalVoucher()
            {
                this.TDS_Info = new UF_TDSInfo();
                this.Ledger_Detail = new List<UF_LedgerDetail>();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }
        /// <summary>
        /// Output shape for transfers between two tenders.
        /// </summary>
        [DataContract]
        class UF_TransferJournalVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Category;
            [DataMember]
            public string From_Tender;
            [DataMember]
            public string To_Tender;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Tender_No;
            [DataMember]
            public string Dated;
            [DataMember]
            public string Bank_Ref;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Narration;
        }
        /// <summary>
        /// Output shape for input tax credit reversals; Reversal_Reason holds an enum name.
        /// </summary>
        [DataContract]
        public class UF_GSTITCReverseVoucher
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Reversal_Reason;
            [DataMember]
            public double Input_CGST;
            [DataMember]
            public double Input_SGST;
            [DataMember]
            public double Input_IGST;
            [DataMember]
            public double Input_Cess;
            [DataMember]
            public string Debit_Ledger;
            [DataMember]
            public string Int_Payable_Credit_GL;
            [DataMember]
            public double Int_Payable_Credit_Amount;
            [DataMember]
            public string Int_Expense_Debit_GL;
            [DataMember]
            public double Int_Expense_Debit_Amount;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember(IsRequired = false)]
            public string Remarks;
        }
        /// <summary>
        /// Output shape for expense claims with per-head rows.
        /// </summary>
        [DataContract]
        public class UF_ExpenseClaim
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Employee;
            [DataMember]
            public string Remark;
            [DataMember]
            public string Cash_Bank_GL;
            [DataMember]
            public string Cheque_No;
            [DataMember]
            public List<UF_ExpenseClaimDetail> Detail;

            public UF_ExpenseClaim()
            {
                this.Detail = new List<UF_ExpenseClaimDetail>();
            }
        }
        /// <summary>
        /// One expense head row: claimed and approved amounts with remarks, plus five attribute
        /// names as separate members.
        /// </summary>
        [DataContract]
        public class UF_ExpenseClaimDetail
        {
            [DataMember]
            public string expese_head;
            [DataMember]
            public double Amount;
            [DataMember]
            public string Remark;
            [DataMember]
            public double Approved_Amount;
            [DataMember]
            public string Approval_Remark;
            [DataMember(IsRequired = false)]
            public string Attribute1;
            [DataMember(IsRequired = false)]
            public string Attribute2;
            [DataMember(IsRequired = false)]
            public string Attribute3;
            [DataMember(IsRequired = false)]
            public string Attribute4;
            [DataMember(IsRequired = false)]
            public string Attribute5;
        }

        /// <summary>
        /// Output shape for employee remarks.
        /// </summary>
        [DataContract]
        public class UF_EmployeeRemark
        {
            [DataMember]
            public string Employee;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Positive_Negative;
            [DataMember]
            public string Seriousness;
            [DataMember]
            public string Desription;
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
        }

        /// <summary>
        /// Output shape for service jobcards, including intake notes, estimates and the closed
        /// flag.
        /// </summary>
        [DataContract]
        class UF_Jobcard
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Account_Manager;
            [DataMember]
            public string Customer;
            [DataMember]
            public string Category;
            [DataMember]
            public string Salesman;
            [DataMember(IsRequired = false)]
            public string Service_Item;
            [DataMember]
            public string Description_of_Item;
            [DataMember]
            public string Voucher_Date;
            [DataMember(IsRequired = false)]
            public string Ref_No;
            [DataMember(IsRequired = false)]
            public string Ref_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Issue_Reported;
            [DataMember]
            public string Remark_On_Item_Condition;
            [DataMember]
            public string Accessories_Received;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;
            [DataMember]
            public double Estimation_Given;
            [DataMember]
            public double Estimation_Labour;
            [DataMember]
            public string Expected_Delivery_Datetime;
            [DataMember]
            public bool Closed;

            public UF_Jobcard()
            {
                this.Document_UDF = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }

        /// <summary>
        /// Output shape for asset-to-inventory vouchers; the five source attributes are separate
        /// members.
        /// </summary>
        [DataContract]
        class UF_AssetToInventory
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Asset_Item;
            [DataMember]
            public string Inventory_Item;
            [DataMember]
            public string Asset_No;
            [DataMember]
            public string From_Attribute1;
            [DataMember]
            public string From_Attribute2;
            [DataMember]
            public string From_Attribute3;
            [DataMember]
            public string From_Attribute4;
            [DataMember]
            public string From_Attribute5;
        }

        /// <summary>
        /// Output shape for inventory-to-asset vouchers; Depreciation_Month is an int, while the
        /// money and quantity values are doubles.
        /// </summary>
        [DataContract]
        class UF_InventoryToAsset
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Inventory_Item;
            [DataMember]
            public string Asset_Item;
            [DataMember]
            public double Cost;
            [DataMember]
            public double Opening_Depreciation;
            [DataMember]
            public int Depreciation_Month;
            [DataMember]
            public double Quantity;
            [DataMember]
            public string Remark;
            [DataMember]
            public List<UF_InventoryToAssetDetail> Detail;

            public UF_InventoryToAsset()
            {
                this.Detail = new List<UF_InventoryToAssetDetail>();
            }
        }

        /// <summary>
        /// One created asset: its number, five attribute names and purchase bill data.
        /// </summary>
        [DataContract]
        class UF_InventoryToAssetDetail
        {
            [DataMember]
            public string Asset_No;
            [DataMember]
            public string Attribute1;
            [DataMember]
            public string Attribute2;
            [DataMember]
            public string Attribute3;
            [DataMember]
            public string Attribute4;
            [DataMember]
            public string Attribute5;
            [DataMember]
            public string Bill_No;
            [DataMember]
            public string Bill_Date;
            [DataMember]
            public string Vendor;
        }
        /// <summary>
        /// Output shape shared by issue, receipt and return on the production floor.
        /// </summary>
        [DataContract]
        class UF_ProductionFloorMaterial
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Production_Floor;
            [DataMember]
            public string Category;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;
            [DataMember(IsRequired = false)]
            public string Finish_Item;
            [DataMember(IsRequired = false)]
            public string BOM;
            [DataMember(IsRequired = false)]
            public double Finish_QTY;
            [DataMember(IsRequired = false)]
            public string Issue_No_ID;
            [DataMember(IsRequired = false)]
            public bool IS_Closed;

            public UF_ProductionFloorMaterial()
            {
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }

        /// <summary>
        /// Output shape for issue and receipt against a jobcard.
        /// </summary>
        [DataContract]
        public class UF_IssueReceiptAgainstJobcard
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;

            [DataMember]
            public string Warehouse;
            [DataMember]
            public string Jobcard;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember(IsRequired = false)]
            public string Ref_No;
            [DataMember(IsRequired = false)]
            public string Ref_Date;
            [DataMember]
            public string Remark;
            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            public UF_IssueReceiptAgainstJobcard()
            {
                this.Document_UDF = new UF_UDF();
                this.Item_Detail = new List<UF_ItemDetail>();
            }
        }

        /// <summary>
        /// Output shape for BOM production: raw-material and finished-goods warehouses, finished
        /// item and by-product quantities, overhead, cost and the finished item's barcode,
        /// multi-detail and batch data.
        /// </summary>
        [DataContract]
        public class UF_BomProduction
        {
            [DataMember]
            public string Approval_Status;
            [DataMember]
            public string Document_Status;
            [DataMember]
            public string Location;
            [DataMember]
            public string RM_Warehouse;
            [DataMember]
            public string Finish_Warehouse;
            [DataMember]
            public string Production_Floor;

            [DataMember]
            public string Category;
            [DataMember]
            public string Finish_Item;
            [DataMember]
            public string BOM;

            [DataMember]
            public double Finish_QTY;
            [DataMember]
            public string Voucher_Date;
            [DataMember]
            public string Voucher_Number;
            [DataMember]
            public string Remark;

            [DataMember]
            public UF_UDF Document_UDF;
            [DataMember]
            public UF_UDF Ledger_Attribute;
            [DataMember]
            public List<UF_ItemDetail> Item_Detail;

            [DataMember]
            public double Total_RM_Amount;
            [DataMember]
            public double Overhead_Amount;
            [DataMember]
            public string Overhead_Ledger;

            [DataMember]
            public double Finish_Produced_QTY;
            [DataMember(IsRequired = false)]
            public double Finish_Produced_Pack_QTY;
            [DataMember]
            public double Finish_Cost;
            [DataMember]
            public string ByProduct_Item;
            [DataMember]
            public string ByProduct_SubItem;
            [DataMember]
            public double ByProduct_QTY;
            [DataMember(IsRequired = false)]
            public double ByProduct_Pack_QTY;


            [DataMember(IsRequired = false)]
            public string Finish_Barcode;
            [DataMember(IsRequired = false)]
            public string Finish_Attribute_1;
            [DataMember(IsRequired = false)]
            public string Finish_Attribute_2;
            [DataMember(IsRequired = false)]
            public string Finish_Attribute_3;
            [DataMember(IsRequired = false)]
            public string Finish_Attribute_4;
            [DataMember(IsRequired = false)]
            public string Finish_Attribute_5;
            [DataMember(IsRequired = false)]
            public List<UF_Barcode> Finish_Barcode_Details;

            [DataMember(IsRequired = false)]
            public List<UF_MultiDetailRow> Finish_Multi_Details;
            [DataMember(IsRequired = false)]
            public UF_BatchInfo Finish_Batch_Detail;

            /// <summary>
            /// Pre-creates every nested part. GetProductionAssembling fills the two UDF objects in
            /// place and replaces the lines, barcode list, multi-detail list and batch with helper
            /// results, which can be null.
            /// </summary>
            public UF_BomProduction()
            {
                this.Item_Detail = new List<UF_ItemDetail>();
                this.Document_UDF = new UF_UDF();
                this.Ledger_Attribute = new UF_UDF();
                this.Finish_Barcode_Details = new List<UF_Barcode>();
                this.Finish_Multi_Details = new List<UF_MultiDetailRow>();
                this.Finish_Batch_Detail = new UF_BatchInfo();
            }
        }

        #endregion
    }
}
