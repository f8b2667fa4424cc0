/*
 * Saves a delivery-style voucher: it checks the input, runs a chain of validations, then queues
 * every write the save needs as SetDataInfo entries in one list, lstSetData. Each validation or
 * save helper returns an ABServiceRetObject, and the first result that is not OK is handed back
 * unchanged. After validation, the header row is queued, then one detail row per line, plus
 * linkage, batch, barcode, stock, finance and transaction-list entries, in that order. The
 * dispatch object is changed along the way: its warehouse default, empty sub-objects and its item
 * list. UpdateRateInItem is called once per line and adds item-master rate updates for sales types
 * only.
 */
#pragma warning disable CS0168
using System;
using System.Collections.Generic;
using ABGeneral;
using static ABServer.DataAccess;
using MySql.Data.MySqlClient;
using System.Transactions;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns the first non-OK result from any step, or AbGeneralFunction.ReturnOK on the last
        /// result. is_new_mode is passed by ref to DataValidationTransaction, so every later step
        /// uses whatever value that call leaves behind. Entries queued before an early return stay
        /// in lstSetData, which is local to this method.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Delivery(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode,
           AbIDelivery dispatch)
        {
            // Only the voucher object itself is null-checked here. Its nested members (warehouse,
            // location, party, category, salesman, udf and attribute lists) are read without
            // checks. Only billing charges and logistic get empty defaults below.
            if (dispatch == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : dispatch");

            // Only these voucher types are accepted: four going out, whose serial checks the switch
            // further down runs, and the goods receipts the code reads from tr_delivery
            // (GetTableName, GetPendingListForPullData, the GOODS_RECEIPT_NOTE posting), with the
            // material receipt note a new company's purchase bills and returns are made from.
            if (VType != AbMenuMaster.SalesInvoice &&
                VType != AbMenuMaster.InventoryDelivery &&
                VType != AbMenuMaster.ChallanOut && VType != AbMenuMaster.InventoryDeliveryReturn
                && VType != AbMenuMaster.PurchaseChallan && VType != AbMenuMaster.GRN
                && VType != AbMenuMaster.MaterialReceiptNote)
            {
                // The enum's integer value goes into the message. The same GetHashCode value is
                // what the header, detail and linkage rows store as the voucher type.
                return new ABServiceRetObject(APIReturnCode.InvalidVType, "Invalid vtype : " + VType.GetHashCode());
            }

            // Of the three setups fetched here, only the general setup is read in this method, for
            // the default warehouse.
            AbICompanyGeneralSetup abComGenValues = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanySalesSetup dbSalesValues = ServerStatic.GetCompanySalesSetup(apiData);
            AbICompanyInventorySetup dbInventoryValues = ServerStatic.GetCompanyInventorySetup(apiData);

            // A header warehouse whose id converts to Guid.Empty takes the company default. That
            // id then reaches the header row, UpdateWarehouseInDetail and SaveBatchDetail's
            // fallback for lines without their own warehouse.
            if (ABConvert.ToGuid(dispatch.warehouse.id) == Guid.Empty)
            {
                dispatch.warehouse.id = abComGenValues.company_default_warehouse_id;
            }

            // Shared write queue: every helper below that receives lstSetData appends to it,
            // including DataValidationTransaction.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // Starts as Open. DataValidationTransaction can change it by ref, and the final value
            // is stored in the header and passed to batch, stock, finance and transaction-list
            // saves.
            AbApprovalStatus approval_status = AbApprovalStatus.Open;

            // An empty billing-charges object is needed because bill_amount is read in the very
            // next call, and the misc values and totals are read later.
            if (dispatch.document_billing_charges == null)
                dispatch.document_billing_charges = new AbIDocumentBillingCharges();
            // So is a missing logistic object (its shipping company, place of supply and port are read below).
            if (dispatch.logistic == null)
                dispatch.logistic = new AbILogistic();

            // Location id, currency code, approval status and voucher number go in by ref. The
            // header insert later uses whatever this call leaves in them, such as a generated
            // voucher number.
            ABServiceRetObject retObj = DataValidationTransaction(apiData, VType, ref is_new_mode,
                dispatch, dispatch.vdate, dispatch.id, dispatch.document_billing_charges.bill_amount,
                ref dispatch.location.id,
                "",
                dispatch.category.id, dispatch.party.id,
                "", "", ref dispatch.currency_code,
                dispatch.remark, dispatch.common_property,
                ref approval_status, ref dispatch.voucher_number,
                dispatch.attachments, lstSetData, false
                , dispatch.salesman.id, "");
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }


            // Item properties are set before the bundle change, so that step works on prepared
            // lines.
            SetItemPropertyOnSave(apiData, VType, dispatch.item_detail, dispatch.vdate, null);

            // The item list is replaced by the returned one. Every later step, including charge
            // distribution, tax, checks and detail rows, sees only the new list.
            dispatch.item_detail = ChangeItemDetailForBundleCase(apiData, dispatch.id, VType, dispatch.item_detail, lstSetData);

            // Receives the three document-level misc values and the logistic overhead total along
            // with the final line list.
            DistributeBillWiseCharges(apiData, VType, dispatch.document_billing_charges.misc1_value, dispatch.document_billing_charges.misc2_value, dispatch.document_billing_charges.misc3_value, dispatch.logistic.GetTotalOverhead(), dispatch.item_detail);

            // Tax is worked out on the line list as it stands after the bundle change and charge
            // distribution.
            retObj = UpdateTaxInfo(apiData, VType, dispatch.location.id,
                dispatch.party.id, "", dispatch.gst_type, dispatch.vdate,
                dispatch.item_detail, false, "", AbPOSDeliveryType.DineIn);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // The voucher's own id is passed along with reference number, date, location and
            // party.
            retObj = IsReferenceNoDuplicate(apiData, VType, dispatch.ref_no, dispatch.vdate, dispatch.location.id, dispatch.party.id, dispatch.id);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // A line whose stock its parent bill posted (AvoidPosting) moves and checks no batch, serial or barcode (it keeps its barcodes, counted in no balance).
            Predicate<AbItemDetail> moves_stock = row => !FABStockPosting.AvoidPosting(apiData, VType, row, ServerStatic.GetCompanySalesSetup(apiData), ServerStatic.GetCompanyPurchaseSetup(apiData), ServerStatic.GetDocumentSetup(apiData, VType), ABPaymentStageOption.Pay);
            // Serial checks apply only to the four outgoing types. Purchase challans, GRNs and
            // material receipt notes skip both checks.
            switch (VType)
            {
                case AbMenuMaster.SalesInvoice:
                case AbMenuMaster.InventoryDelivery:
                case AbMenuMaster.ChallanOut:
                case AbMenuMaster.InventoryDeliveryReturn:

                    // The duplicate-serial check covers every line, while the balance check below
                    // gets only the lines that move stock.
                    retObj = CheckDuplicateSerialNoInCurrentVoucher(apiData, dispatch.item_detail);
                    if (retObj.ReturnCode != APIReturnCode.OK)
                    {
                        return retObj;
                    }

                    retObj = CheckSerialBasedBalance(apiData, VType, dispatch.id,
                        dispatch.location.id, dispatch.warehouse.id,
                        dispatch.party.id, dispatch.vdate, dispatch.item_detail.FindAll(moves_stock));
                    if (retObj.ReturnCode != APIReturnCode.OK)
                    {
                        return retObj;
                    }

                    break;
            }

            // Serials are generated after the serial checks, so those checks see only the serials
            // the lines arrived with.
            AutoGenerateSerialNumber(apiData, VType, dispatch.item_detail);

            // Batch balance is checked only for InventoryDelivery, and over all lines rather than
            // only the stock-moving ones.
            if (VType == AbMenuMaster.InventoryDelivery)
            {
                retObj = CheckBatchBalance(apiData, VType, dispatch.id, dispatch.location.id, dispatch.warehouse.id, dispatch.vdate, dispatch.item_detail);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
            }

            // Runs with the Pay stage option, like the warehouse validation and batch detail saves
            // below.
            retObj = ValidateParentAdditional(apiData, VType, dispatch.id, dispatch.item_detail, ABPaymentStageOption.Pay);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            retObj = ValidateProcessQty(apiData, VType, dispatch.id, dispatch.item_detail, is_new_mode);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // Read for vat_gst_status, which each line's effective-rate calculation uses.
            AbICompanyBasicInformation dbCompanySetup = ServerStatic.GetCompanyBasicSetup(apiData);

            // On edit, the voucher's existing detail rows are queued for deletion ahead of the
            // header and new rows. Every line is then inserted afresh with serial numbers starting
            // at 1.
            if (!is_new_mode)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.DeleteEtDeliveryDetail, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid,dispatch.id)
                }));
            }

            // Header row. Bill value, item misc totals, misc values, round-off and one bill_amount
            // are converted with ToBaseCurrency. Rates, taxable and tax totals, cess totals and a
            // second, unconverted bill_amount are stored as given. udf_list and
            // ledger_attribute_list are indexed 0 to 4, so each needs at least five entries or
            // this throws.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtDelivery, new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid,dispatch.id),
                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                new QueryParamML(ParamTypeML.Guid,dispatch.location.id),
                new QueryParamML(ParamTypeML.Guid,dispatch.warehouse.id),
                new QueryParamML(ParamTypeML.Int,VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid,dispatch.category.id),
                new QueryParamML(ParamTypeML.Guid,dispatch.party.id),
                new QueryParamML(ParamTypeML.String,dispatch.party_email,200),
                new QueryParamML(ParamTypeML.Guid,dispatch.salesman.id),
                new QueryParamML(ParamTypeML.String,dispatch.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int,dispatch.voucher_number.num),
                new QueryParamML(ParamTypeML.String,dispatch.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String,dispatch.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date,dispatch.vdate),
                new QueryParamML(ParamTypeML.String,dispatch.ref_no,50),
                new QueryParamML(ParamTypeML.Date,dispatch.ref_date),
                new QueryParamML(ParamTypeML.Guid,dispatch.agent.id),
                new QueryParamML(ParamTypeML.String,dispatch.billing_address,200),
                new QueryParamML(ParamTypeML.String,dispatch.party_gst_no,50),
                new QueryParamML(ParamTypeML.String,dispatch.party_contact_person,50),
                new QueryParamML(ParamTypeML.String,dispatch.shipping_address,200),
                new QueryParamML(ParamTypeML.String,dispatch.remark,250),
                new QueryParamML(ParamTypeML.String,dispatch.logistic.destination),
                new QueryParamML(ParamTypeML.Int,dispatch.logistic.shipping_mode),
                new QueryParamML(ParamTypeML.Guid,dispatch.logistic.shipping_company.id),
                new QueryParamML(ParamTypeML.String,dispatch.logistic.shipping_tracking_no,20),
                new QueryParamML(ParamTypeML.Date,dispatch.logistic.shipping_date),
                new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.shipping_charges),
                new QueryParamML(ParamTypeML.String,dispatch.logistic.vehicle_no,50),
                 new QueryParamML(ParamTypeML.Int,dispatch.logistic.shipping_charge_type),
               new QueryParamML(ParamTypeML.String,dispatch.logistic.document_through,50),
                new QueryParamML(ParamTypeML.String,dispatch.logistic.port_of_landing,30),
                        new QueryParamML(ParamTypeML.String,dispatch.logistic.port_of_discharge,30),
                                new QueryParamML(ParamTypeML.Int,dispatch.logistic.no_of_packet),
                                        new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.weight),

                                                new QueryParamML(ParamTypeML.String,dispatch.udf_list[0],50),
                                              new QueryParamML(ParamTypeML.String,dispatch.udf_list[1],50),
                                            new QueryParamML(ParamTypeML.String,dispatch.udf_list[2],50),
                                            new QueryParamML(ParamTypeML.String,dispatch.udf_list[3],50),
                                            new QueryParamML(ParamTypeML.String,dispatch.udf_list[4],50),

                 new QueryParamML(ParamTypeML.Int,(int)approval_status),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.custom_duty),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.cha),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.freight),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.other_expense),
                 new QueryParamML(ParamTypeML.Guid,dispatch.logistic.place_of_supply.id),
                 new QueryParamML(ParamTypeML.Int,dispatch.gst_type),
                 new QueryParamML(ParamTypeML.Int,dispatch.tax_style),

                 new QueryParamML(ParamTypeML.String,dispatch.currency_code),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.conversion_rate),

                 new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.bill_value,dispatch.conversion_rate)),
                  new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.item_misc1_total,dispatch.conversion_rate)),
                   new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.item_misc2_total,dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.item_misc3_total,dispatch.conversion_rate)),
                 new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.taxable_total),
                    new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.tax_amount_total),
                  new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.misc1_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.misc1_value,dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.misc2_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.misc2_value,dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.misc3_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.misc3_value,dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.round_off,dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(dispatch.document_billing_charges.bill_amount,dispatch.conversion_rate)),


                    new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.bill_amount),
                     new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.cess_amount_total),
                    new QueryParamML(ParamTypeML.Decimal,dispatch.logistic.distance),
                      new QueryParamML(ParamTypeML.String,dispatch.logistic.eway_bill_no,20),
                        new QueryParamML(ParamTypeML.Date,dispatch.logistic.eway_bill_date),
                        new QueryParamML(ParamTypeML.Date,dispatch.logistic.eway_valid_upto),
                        new QueryParamML(ParamTypeML.Decimal,dispatch.document_billing_charges.state_cess_amount_total),

                         new QueryParamML(ParamTypeML.String,dispatch.logistic.port_address,150),
                  new QueryParamML(ParamTypeML.Guid,dispatch.logistic.port.id),
                  new QueryParamML(ParamTypeML.Guid,dispatch.shipping_address_master.id),
                    new QueryParamML(ParamTypeML.Date,dispatch.logistic.eway_cancel_date),


                    new QueryParamML(ParamTypeML.Guid, dispatch.ledger_attribute_list[0].id),
                    new QueryParamML(ParamTypeML.Guid, dispatch.ledger_attribute_list[1].id),
                    new QueryParamML(ParamTypeML.Guid, dispatch.ledger_attribute_list[2].id),
                    new QueryParamML(ParamTypeML.Guid, dispatch.ledger_attribute_list[3].id),
                    new QueryParamML(ParamTypeML.Guid, dispatch.ledger_attribute_list[4].id)


            }));

            // Queues the document's extra header data, including logistic, billing charges and
            // ledger attributes, after the header row.
            SaveUpdate_DocumentExtin(apiData, VType, dispatch.id,
                dispatch.voucher_number.vno, dispatch.vdate, dispatch.document_extin,
                dispatch.logistic,
                 dispatch.document_billing_charges
                , dispatch.common_property, dispatch.ledger_attribute_list, lstSetData);

            // Line serial number, 1-based, in the order of the item list.
            int slno = 1;

            // Lines get the header warehouse before ValidateForWarehouse runs. The batch detail
            // call below still falls back to the header warehouse for a line whose warehouse id is
            // empty.
            UpdateWarehouseInDetail(apiData, dispatch.warehouse.id, dispatch.item_detail);

            retObj = ValidateForWarehouse(apiData, VType, dispatch.item_detail, ABPaymentStageOption.Pay);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // Each line goes through the same steps: batch check, clean-up, effective rate, detail
            // insert, item rate update, optional parent linkage, and batch detail. A failure
            // inside the loop returns at once.
            foreach (AbItemDetail row in dispatch.item_detail)
            {
                // The batch rule applies only to batch-wise items, on voucher types that update
                // stock, for lines that move stock.
                if (row.item_info.batch_wise_inventory && IsStockUpdate(apiData, VType) && moves_stock(row))
                {
                    // With a batch number present, the batch quantity must be non-zero.
                    if (row.batch_detail != null && !String.IsNullOrWhiteSpace(row.batch_detail.batch_no))
                    {
                        if (row.batch_detail.batch_qty == 0)
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidVType, "Batch Qty cannot be zero" + " for item " + row.item.name);
                        }
                    }
                    else if (ServerStatic.GetCompanyInventorySetup(apiData).batch_wise_inventory)
                    {
                        // Without a batch number, a line is rejected only when the company
                        // inventory setup is batch-wise. Otherwise it passes with no batch.
                        return new ABServiceRetObject(APIReturnCode.InvalidVType, "Batch detail cannot be left blank" + " for item " + row.item.name);
                    }
                }



                // Defaults are applied before the effective rate is set and before the row's
                // values are read into the insert.
                row.SetDefaultValuesAndCleanData();

                // Two billing setups (the true and false variants) are passed together with the
                // document's tax style, conversion rate, company VAT/GST status and the item's
                // GST-input flag.
                row.SetEffectiveRate(GetBillingSetup(apiData, VType, true), GetBillingSetup(apiData, VType, false),
                    (ABTaxStyle)dispatch.tax_style, dispatch.conversion_rate,
                    dbCompanySetup.vat_gst_status, Get_GstInputNotApplicable(apiData, row.item.id));

                // Detail row. Rate, amount, misc values, effective rate and document misc values
                // are converted to base currency. The tax, cess and sales/MRP/wholesale/dealer
                // rates are stored unconverted. The description limit is 300 characters in MDB
                // mode and 600 otherwise. A non-blank line_level_barcode wins over barcode; for
                // example, a blank or all-space line barcode stores barcode instead.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtDeliveryDetail, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid,row.id),
                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid,dispatch.id),
                    new QueryParamML(ParamTypeML.Guid,dispatch.location.id),
                    new QueryParamML(ParamTypeML.Int,VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int,slno),
                    new QueryParamML(ParamTypeML.Guid,row.item.id),
                    new QueryParamML(ParamTypeML.Guid,row.sub_item.id),
                    new QueryParamML(ParamTypeML.String,row.print_description,
                        offlineparameters.isMDBDataModeforService()?300:600),
                    new QueryParamML(ParamTypeML.Guid,row.unit.id),
                    new QueryParamML(ParamTypeML.Decimal,row.qty),
                    new QueryParamML(ParamTypeML.Guid,row.pack_unit.id),
                    new QueryParamML(ParamTypeML.Decimal,row.pack_qty),
                    new QueryParamML(ParamTypeML.Guid,row.attribute_list[0].id),
                    new QueryParamML(ParamTypeML.Guid,row.attribute_list[1].id),
                    new QueryParamML(ParamTypeML.Guid,row.attribute_list[2].id),
                    new QueryParamML(ParamTypeML.Guid,row.attribute_list[3].id),
                    new QueryParamML(ParamTypeML.Guid,row.attribute_list[4].id),
                    new QueryParamML(ParamTypeML.Date,row.service_date),
                    new QueryParamML(ParamTypeML.String,row.service_location,45),
                    new QueryParamML(ParamTypeML.String,row.remark,250),
                    new QueryParamML(ParamTypeML.Decimal,row.gross),
                    new QueryParamML(ParamTypeML.Decimal,row.tare),
                    new QueryParamML(ParamTypeML.String,row.item_master_udf1,50),
                    new QueryParamML(ParamTypeML.String,row.item_master_udf2,50),
                    new QueryParamML(ParamTypeML.String,row.item_master_udf3,50),
                    new QueryParamML(ParamTypeML.String,row.item_master_udf4,50),
                    new QueryParamML(ParamTypeML.String,row.item_master_udf5,50),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.rate, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.amount, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Guid,row.tax.id),
                    new QueryParamML(ParamTypeML.Decimal,row.taxable),
                    new QueryParamML(ParamTypeML.Decimal,row.tax_amount),
                    new QueryParamML(ParamTypeML.Decimal,row.tax_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.misc1_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.misc1_value, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,row.misc2_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.misc2_value, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,row.misc3_rate),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.misc3_value, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.effective_rate, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.document_misc1_value, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.document_misc2_value, dispatch.conversion_rate)),
                    new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(row.document_misc3_value, dispatch.conversion_rate)),

                    new QueryParamML(ParamTypeML.Decimal,row.cgst_tax_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.cgst_tax_amount),
                    new QueryParamML(ParamTypeML.Decimal,row.sgst_tax_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.sgst_tax_amount),
                    new QueryParamML(ParamTypeML.Decimal,row.igst_tax_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.igst_tax_amount),
                    new QueryParamML(ParamTypeML.Decimal,row.cess_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.cess_amount),
                    new QueryParamML(ParamTypeML.Decimal,row.free_qty),
                    new QueryParamML(ParamTypeML.Decimal,row.state_cess_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.state_cess_amount),
                    new QueryParamML(ParamTypeML.String,!String.IsNullOrWhiteSpace(row.line_level_barcode)?
                                                row.line_level_barcode:row.barcode,50),
                    new QueryParamML(ParamTypeML.Decimal,row.sales_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.mrp),
                    new QueryParamML(ParamTypeML.Decimal,row.wholesale_rate),
                    new QueryParamML(ParamTypeML.Guid,row.grand_pack_unit.id),
                    new QueryParamML(ParamTypeML.Decimal,row.grand_pack_qty),
                    new QueryParamML(ParamTypeML.String,row.einvoice_description,100),
                    new QueryParamML(ParamTypeML.Guid,row.warehouse.id),
                    new QueryParamML(ParamTypeML.Decimal,row.dealer_rate),
                    new QueryParamML(ParamTypeML.Decimal,row.markup_percentage),
                    new QueryParamML(ParamTypeML.Guid,row.bundle_parent_id)
                }));

                // Adds item-master rate updates for this line. From this method, only SalesInvoice
                // gets past its type check.
                UpdateRateInItem(apiData, VType, row, dispatch.conversion_rate, lstSetData);

                // A linkage row is written only for a line with a parent id and a non-zero parent
                // type that differs from this voucher's type. A line whose parent has the same
                // type gets no linkage. Each row gets a new id and link type Full, and it records
                // the parent's id, number, date, detail and reference.
                if (row.parent != null && ABConvert.ToGuid(row.parent.vid) != Guid.Empty && row.parent.vtype != 0 && row.parent.vtype != VType.GetHashCode())
                {
                    //009300 : TO create Parent Linkage for transaction which is added in new window using + sign , TAKE CARE
                    if ((ABConvert.ToDateTimeFromString(row.parent.date)) == ABConvert.DBMinimumDate)
                        row.parent.date = dispatch.vdate;

                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtLinkage, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid,System.Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid,dispatch.id),
                        new QueryParamML(ParamTypeML.String,dispatch.voucher_number.vno),
                        new QueryParamML(ParamTypeML.Date,dispatch.vdate),
                        new QueryParamML(ParamTypeML.Int,VType.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid,row.id),
                        new QueryParamML(ParamTypeML.Decimal,row.qty),

                        new QueryParamML(ParamTypeML.Guid,row.parent.vid),
                        new QueryParamML(ParamTypeML.String,row.parent.vno),
                        new QueryParamML(ParamTypeML.Date,row.parent.date),
                        new QueryParamML(ParamTypeML.Int,row.parent.vtype),
                        new QueryParamML(ParamTypeML.Guid,row.parent.detail_id),
                        new QueryParamML(ParamTypeML.String,row.parent.ref_no),
                        new QueryParamML(ParamTypeML.Date,row.parent.ref_date),
                        new QueryParamML(ParamTypeML.Int,(int)LinkType.Full),
                        new QueryParamML(ParamTypeML.MD5ID,row.parent.bom_detail_id),
                        new QueryParamML(ParamTypeML.Int,0),
                    }));
                }

                // Batch detail is queued only for lines that move stock. It uses the line's
                // warehouse when set, otherwise the header's, and the receipt/issue mode derived
                // from the voucher type.
                if (moves_stock(row))
                SaveBatchDetail(apiData, VType, dispatch.id, row.id, row.item.id, row.sub_item.id,
                    dispatch.voucher_number.vno, dispatch.vdate, dispatch.location.id, ABConvert.ToGuid(row.warehouse.id) != Guid.Empty ? row.warehouse.id : dispatch.warehouse.id,
                    row.batch_detail,
                    AbGeneralFunction.GetReceiptIssueMode(VType), row.free_qty, row.parent, approval_status, row.rate, row.effective_rate, ABPaymentStageOption.Pay, lstSetData);

                // Incremented for every line, whether or not it moved stock or got a linkage.
                slno++;
            }

            // The document-level detail saves run after the loop, so they see lines already
            // cleaned and rated.
            SaveUpdate_DocumentDetailExtin(apiData, VType, dispatch.id, dispatch.voucher_number.vno, dispatch.vdate, dispatch.item_detail, lstSetData);
            // The voucher date is passed twice, and is_new_mode lets it handle existing entries on
            // edit.
            SaveInstallationRequiredAsTask(apiData, VType, dispatch.id, dispatch.voucher_number.vno, dispatch.vdate, dispatch.vdate, dispatch.location.id, dispatch.item_detail, is_new_mode, lstSetData);

            // Batch and multi-detail saves get every line. The range save below gets only
            // stock-moving lines and is the one among them whose result is checked.
            SaveDocumentBatchDetail(apiData, VType, dispatch.id, dispatch.vdate, is_new_mode, dispatch.item_detail, lstSetData);
            SaveDocumentMultiDetail(apiData, VType, dispatch.id, is_new_mode, dispatch.item_detail, lstSetData);
            retObj = SaveDocumentMultiDetailRange(apiData, VType, dispatch.id, dispatch.vdate, dispatch.location.id, dispatch.warehouse.id, is_new_mode, dispatch.item_detail.FindAll(moves_stock), lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }


            // Dimension, optical and cashew detail saves get every line, and their results are not
            // checked.
            SaveDocumentDimensionDetail(apiData, VType, dispatch.id, is_new_mode, dispatch.item_detail, lstSetData);
            SaveDocumentOpticalDetail(apiData, VType, dispatch.id, is_new_mode, dispatch.item_detail, lstSetData);
            SaveDocumentCashewDetail(apiData, VType, dispatch.id, is_new_mode, dispatch.item_detail, lstSetData);


            // Barcodes are queued before their balance is checked (every line's; the check gets
            // the lines that move stock).
            SaveBarcode(apiData, VType, dispatch.id, dispatch.vdate, dispatch.location.id,
                ABPaymentStageOption.Pay, dispatch.item_detail, is_new_mode, lstSetData);
            // Checked after SaveBarcode has queued its entries, and over stock-moving lines only.
            retObj = CheckBarcodeBalance(apiData, VType, dispatch.id, dispatch.vdate, dispatch.item_detail.FindAll(moves_stock));
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // The jewellery detail save can fail the whole save, so it is checked before any stock
            // posting is queued.
            retObj = SaveDocumentJwelleryDetail(apiData, VType, dispatch.id, dispatch.voucher_number.vno,
                dispatch.vdate, is_new_mode, dispatch.item_detail, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // Stock posting, then financial posting, then the transaction list are queued in that
            // order. Each receives the final approval status and is_new_mode.
            retObj = SaveStockPosting(apiData, VType, dispatch.id, is_new_mode,dispatch,
                approval_status, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            retObj = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode,
               dispatch.id,dispatch, approval_status, 
                  lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }
            retObj = SaveTransactionList(apiData, VType, is_new_mode, dispatch.id, approval_status, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }


            // A tally import is logged only when the voucher carries a non-blank tally id.
            if (!String.IsNullOrWhiteSpace(ABConvert.ToString(dispatch.tally_id)))
            {
                LogImportTally(apiData, dispatch.id, VType, dispatch.tally_id);
            }

            // Success is built from the last step's result object.
            return AbGeneralFunction.ReturnOK(retObj);
        }

        /// <summary>
        /// Queues item-master rate updates from one line's entered rates, for sales-side vouchers
        /// only. Sales invoice, sales return and POS invoice pass; every other type returns with
        /// nothing queued. Each of the three rates is queued only when it is non-zero. For example,
        /// sales rate 120, wholesale 0 and dealer 90 give two entries, and the master's wholesale
        /// rate is left as it was. Rates are converted to base currency with the document's
        /// conversion rate.
        /// </summary>
        internal static void UpdateRateInItem(APIExtendedData apiData, AbMenuMaster VType,
           AbItemDetail detail,
           double conversion_rate, List<SetDataInfo> lstSetData)
        {
            if (VType != AbMenuMaster.SalesInvoice && VType != AbMenuMaster.SalesReturn && VType != AbMenuMaster.POSInvoice)
                return;
            // Nothing is queued unless the company's sales setup turns on markup-based sales
            // rates.
            if (ServerStatic.GetCompanySalesSetup(apiData).markup_based_sales_rate == false)
            {
                return;
            }
            // Batch-wise items and fabric items never have their master rates updated from a
            // voucher line.
            if (detail.item_info.batch_wise_inventory || detail.item_info.garment_item_type == ABBusinessItemType.Fabric)
                return;

            // A sales invoice also skips the update when purchase stock posting is set to GRN
            // only. A sales return or POS invoice is not affected by this setting.
            if (VType == AbMenuMaster.SalesInvoice && ServerStatic.GetCompanyPurchaseSetup(apiData).stock_posting == ABPurchaseStockPostingOn.GRNOnly)
                return;
            if (detail.sales_rate != 0)
            {
                // The sales-rate update also carries the converted MRP and the unconverted markup
                // percentage.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateMarkupBasedSalesRate, new QueryParamML[] {
                          new QueryParamML(ParamTypeML.Guid,detail.item.id),
                         new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(detail.sales_rate,conversion_rate)),
                         new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(detail.mrp,conversion_rate)),
                         new QueryParamML(ParamTypeML.Decimal,detail.markup_percentage),
                    }));
            }
            // The wholesale rate is updated only when it is non-zero, independent of the sales
            // rate.
            if (detail.wholesale_rate != 0)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateMarkupBasedWholeSalesRate, new QueryParamML[] {
                          new QueryParamML(ParamTypeML.Guid,detail.item.id),
                          new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(detail.wholesale_rate,conversion_rate))
                    }));
            }
            // The dealer rate is also independent; a zero dealer rate leaves the master value
            // unchanged.
            if (detail.dealer_rate != 0)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateMarkupBasedDealerRate, new QueryParamML[] {
                          new QueryParamML(ParamTypeML.Guid,detail.item.id),
                          new QueryParamML(ParamTypeML.Decimal,ABConvert.ToBaseCurrency(detail.dealer_rate,conversion_rate))
                    }));
            }
        }

    }
}
