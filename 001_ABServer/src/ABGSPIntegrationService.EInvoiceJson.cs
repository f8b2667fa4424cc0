/*
 * Builds e-invoice upload payloads for a list of vouchers and returns them as a downloadable JSON
 * result. DownloadEInvoiceJson resolves the caller's context and calls GetEInvoice. It then turns
 * that call's error text, the rows reported in dtResult, or the returned list into an
 * ABServiceRetObject. GetEInvoice runs one query that yields one row per voucher detail line and
 * groups the rows by voucher id. For each voucher it maps header fields once from the first row
 * and turns every row into a detail entry with tax and charge amounts. The collected
 * EInvoiceDataInput records are then passed to
 * Integration.GSPIntegrationService.TaxPro.EInvoice.GetEInvoice, which produces the UploadMain
 * list and fills dtResult.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            #region EInvoice

            internal partial class EInvoice
            {
                /// <summary>
                /// Returns null with error_message set when the id list is rejected, the query
                /// reports an error, or an exception is thrown. Returns null with error_message
                /// still empty when the query finds no data. Otherwise the result comes from the
                /// integration layer, which may also write error_message and add rows to dtResult.
                /// user_gstin comes from the first query row when the company has multiple
                /// locations, else from company setup; vtype ends up holding the type of the last
                /// voucher mapped.
                /// </summary>
                internal static List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain> GetEInvoice(
                    APIExtendedData apiData, string voucher_ids, DataTable dtResult, out string error_message, out string user_gstin, out AbMenuMaster vtype)
                {
                    // The out parameters get defaults up front so every early return leaves them
                    // assigned.
                    user_gstin = "";
                    error_message = string.Empty;
                    vtype = AbMenuMaster.NONE;

                    try
                    {
                        string error = string.Empty;
                        // The id list goes to the query as a ReplaceInQuery value rather than a
                        // typed parameter, so it must pass IsSafeIdList first; a failing list
                        // stops before any database call.
                        if (!IsSafeIdList(voucher_ids))
                        {
                            error_message = "Invalid voucher ids.";
                            return null;
                        }

                        // One query returns the data for all requested vouchers together, and a
                        // voucher with several detail lines appears as several rows sharing the
                        // same id. The last parameter is the company's service/goods type from
                        // basic setup.
                        DataSet dtJsonData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DownloadEInvoiceJson, out error,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_ids),
                            new QueryParamML(ParamTypeML.Int, (int)ServerStatic.GetCompanyBasicSetup(apiData).service_goods_type));

                        // A query error is passed through as the message and no mapping is
                        // attempted.
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            error_message = error;
                            return null;
                        }

                        // An empty result is not treated as an error here: null is returned with
                        // error_message empty, so callers must check both.
                        if (ABConvert.IsEmptyDataSet(dtJsonData))
                        {
                            return null;
                        }

                        // Holds the ids already mapped, so each voucher yields one record even
                        // though it spans several rows.
                        List<string> list_voucher_id = new List<string>();

                        // The company setups are read once before the loop. salesSetup supplies
                        // the item-wise and document-wise charge definitions that decide how each
                        // det_misc and doc_misc column is classified.
                        AbICompanyGeneralSetup companyInventorySetup
                            = ServerStatic.GetCompanyGeneralSetup(apiData);

                        AbICompanyBasicInformation companyBasicInformation
                            = ServerStatic.GetCompanyBasicSetup(apiData);

                        AbISalesSetup salesSetup
                            = ServerStatic.GetCompanySalesSetup(apiData);

                        AbIInventorySetup inventorySetup
                            = ServerStatic.GetCompanyInventorySetup(apiData);

                        List<Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataInput> dataProviderRecords
                            = new List<Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataInput>();

                        // With multiple locations the GSTIN is taken from the first query row
                        // only, so a call covering vouchers from several locations reports that
                        // first row's number.
                        user_gstin = companyInventorySetup.is_multi_location
                                ? ABConvert.ToString(dtJsonData.Tables[0].Rows[0]["location_gst_no"])
                                : companyBasicInformation.vat_gst_no;

                        foreach (DataRow drd in dtJsonData.Tables[0].Rows)
                        {
                            string v_id = ABConvert.ToString(drd["id"]);
                            // Later rows of an already mapped voucher are skipped here because the
                            // Select below has already consumed them.
                            if (list_voucher_id.Contains(v_id)) continue;
                            list_voucher_id.Add(v_id);

                            // Collects all rows of this voucher: the first one supplies the header
                            // fields, and every one becomes a detail line in the inner loop.
                            DataRow[] drJsons = dtJsonData.Tables[0].Select("id = '" + v_id + "'");
                            DataRow drJson = drJsons[0];

                            Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataInput dataProviderRecord
                                = new Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataInput();

                            dataProviderRecord.vid = v_id;
                            // Assigned per voucher, so after the loop the out parameter reflects
                            // only the last voucher mapped.
                            vtype = (AbMenuMaster)ABConvert.ToInt32(drJson["vtype"]);

                            // gst_type and party_gst_category are read once from the first row and
                            // drive the supply type, the e-commerce flag and export_case below.
                            AbSalesGSTType gst_type = (AbSalesGSTType)ABConvert.ToInt32(drJson["gst_type"]);

                            string vno = "";
                            // The reference number is preferred; the voucher's own number is used
                            // only when ref_vno is blank or whitespace.
                            vno = ABConvert.ToString(drJson["ref_vno"]);
                            if (string.IsNullOrWhiteSpace(vno))
                            {
                                vno = ABConvert.ToString(drJson["vno"]);
                            }
                            dataProviderRecord.vno = vno;

                            // With the approved-only setting on, a voucher is flagged approved
                            // only when approval_status equals the Approved value; with it off,
                            // every voucher is flagged approved. The flag is passed on and not
                            // enforced here.
                            if (ServerStatic.GetCompanyBasicSetup(apiData).generate_einv_for_approved_voucher_only)
                            {
                                dataProviderRecord.approved = ABConvert.ToInt32(drJson["approval_status"])
                                    == AbApprovalStatus.Approved.GetHashCode();
                            }
                            else
                            {
                                dataProviderRecord.approved = true;
                            }

                            // The existing IRN and cancel date are copied from the header row as
                            // stored.
                            dataProviderRecord.irn = ABConvert.ToString(drJson["Irn"]);
                            dataProviderRecord.cancel_dt = ABConvert.ToDateTime(drJson["cancel_dt"]);

                            AbPartyGSTCategory party_gst_category = (AbPartyGSTCategory)ABConvert.ToInt32(drJson["gst_category"]);
                            dataProviderRecord.tax_charge_from_party = ABConvert.ToInt32(drJson["tax_from_party"]) == 1;

                            #region Supply Type

                            // Supply type depends on gst_type and party category. SEZ with an
                            // Export party gives Export, and deemed export with an Export party
                            // gives SEZWOPAY. SEZ with any other party gives SEZWPAY, deemed
                            // export with any other party gives DEXP, and every other gst_type
                            // gives Outward.
                            if (gst_type == AbSalesGSTType.SEZ || gst_type == AbSalesGSTType.DeemedExport)
                            {
                                if (party_gst_category == AbPartyGSTCategory.Export)
                                {
                                    if (gst_type == AbSalesGSTType.SEZ)
                                    {
                                        dataProviderRecord.supply_type = Integration.GSPIntegrationService.TaxPro.EInvoice.SupplyType.Export;
                                    }
                                    else
                                    {
                                        dataProviderRecord.supply_type = Integration.GSPIntegrationService.TaxPro.EInvoice.SupplyType.SEZWOPAY;
                                    }
                                }
                                else
                                {
                                    if (gst_type == AbSalesGSTType.SEZ)
                                    {
                                        dataProviderRecord.supply_type = Integration.GSPIntegrationService.TaxPro.EInvoice.SupplyType.SEZWPAY;
                                    }
                                    else
                                    {
                                        dataProviderRecord.supply_type = Integration.GSPIntegrationService.TaxPro.EInvoice.SupplyType.DEXP;
                                    }
                                }
                            }
                            else
                            {
                                dataProviderRecord.supply_type = Integration.GSPIntegrationService.TaxPro.EInvoice.SupplyType.Outward;
                            }

                            #endregion Supply Type

                            dataProviderRecord.rcm_applicable = ABConvert.ToInt32(drJson["rcm_applicable"]) == 1;
                            // Only the B2C_S gst type marks the voucher as an e-commerce supply.
                            dataProviderRecord.e_commerce_supply = gst_type == AbSalesGSTType.B2C_S;

                            // Invoice type follows the voucher type. The three sales-invoice types
                            // map to IMPORT, the credit-note types to CREDIT_NOTE and the
                            // debit-note types to DEBIT_NOTE. Inventory adjustments are decided by
                            // quantity, and any unlisted type becomes CHALLAN.
                            if (vtype == AbMenuMaster.S_INV || vtype == AbMenuMaster.S_INV_D || vtype == AbMenuMaster.S_INV_DE)
                            {
                                dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.IMPORT;
                            }
                            else if (vtype == AbMenuMaster.INV_ADJ)
                            {
                                // For inventory adjustments the sign of qty on the voucher's first
                                // row decides: qty -2 gives DEBIT_NOTE, while qty 2 or 0 gives
                                // IMPORT.
                                if (ABConvert.ToDouble(drJson["qty"]) < 0)
                                {
                                    dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.DEBIT_NOTE;
                                }
                                else
                                {
                                    dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.IMPORT;
                                }
                            }
                            else if (vtype == AbMenuMaster.CreditNote || vtype == AbMenuMaster.CDN_S || vtype == AbMenuMaster.CDN_D)
                            {
                                dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.CREDIT_NOTE;
                            }
                            else if (vtype == AbMenuMaster.DebitNote || vtype == AbMenuMaster.DBN_S || vtype == AbMenuMaster.DBN_D)
                            {
                                dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.DEBIT_NOTE;
                            }
                            else
                            {
                                dataProviderRecord.invoice_type = Integration.GSPIntegrationService.TaxPro.EInvoice.InvType.CHALLAN;
                            }

                            dataProviderRecord.vdate = ABConvert.ToDateTime(drJson["vdate"]);

                            // location_name is always the company name, even in the multi-location
                            // branch; the other supplier fields come from the row or from company
                            // basic setup.
                            dataProviderRecord.location_name = companyBasicInformation.company_name;
                            if (companyInventorySetup.is_multi_location)
                            {
                                dataProviderRecord.location_gst_no = ABConvert.ToString(drJson["location_gst_no"]);
                                dataProviderRecord.location_address_1 = ABConvert.ToString(drJson["location_address"]);
                                dataProviderRecord.location_state_name = ABConvert.ToString(drJson["location_state_name"]);
                                dataProviderRecord.location_state_code = ABConvert.ToInt32(drJson["location_state_code"]);
                                dataProviderRecord.location_pin = ABConvert.ToInt32(drJson["location_pin"]);
                                dataProviderRecord.location_phone = ABConvert.ToString(drJson["location_phone"]);
                                dataProviderRecord.location_email = ABConvert.ToString(drJson["location_email"]);
                            }
                            else
                            {
                                dataProviderRecord.location_gst_no = companyBasicInformation.vat_gst_no;
                                dataProviderRecord.location_address_1 = companyBasicInformation.address.address;
                                dataProviderRecord.location_state_name = companyBasicInformation.address.state_name;
                                dataProviderRecord.location_pin = ABConvert.ToInt32(companyBasicInformation.address.pin);
                                // Even without multiple locations, the state code is read from the
                                // query row's company_state_code rather than from the company
                                // address.
                                dataProviderRecord.location_state_code = ABConvert.ToInt32(drJson["company_state_code"]);
                                dataProviderRecord.location_phone = companyBasicInformation.address.phone;
                                dataProviderRecord.location_email = companyBasicInformation.address.email;
                            }

                            // Dispatch-from details are filled only when both the address and the
                            // state name are non-blank; otherwise those fields stay at their
                            // defaults.
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drJson["dispfrom_address"]))
                                && !string.IsNullOrWhiteSpace(ABConvert.ToString(drJson["dispfrom_state_name"])))
                            {
                                dataProviderRecord.dispatch_from_name = ABConvert.ToString(drJson["dispfrom_name"]);
                                dataProviderRecord.dispatch_from_gst_no = ABConvert.ToString(drJson["dispfrom_gst_no"]);
                                dataProviderRecord.dispatch_from_address_1 = ABConvert.ToString(drJson["dispfrom_address"]);
                                dataProviderRecord.dispatch_from_state_name = ABConvert.ToString(drJson["dispfrom_state_name"]);
                                dataProviderRecord.dispatch_from_state_code = ABConvert.ToInt32(drJson["dispfrom_state_code"]);
                                dataProviderRecord.dispatch_from_city_name = ABConvert.ToString(drJson["dispfrom_city_name"]);
                                dataProviderRecord.dispatch_from_pin = ABConvert.ToInt32(drJson["dispfrom_pin"]);
                            }

                            // Buyer details always come from the party's billing columns.
                            dataProviderRecord.party_name = ABConvert.ToString(drJson["party_name"]);
                            dataProviderRecord.party_gst_no = ABConvert.ToString(drJson["party_gst_no"]);
                            dataProviderRecord.party_address_1 = ABConvert.ToString(drJson["party_billing_address"]);
                            dataProviderRecord.party_state_name = ABConvert.ToString(drJson["party_billing_state_name"]);
                            dataProviderRecord.party_state_code = ABConvert.ToInt32(drJson["party_billing_state_code"]);
                            dataProviderRecord.party_pin = ABConvert.ToInt32(drJson["party_billing_pin"]);
                            dataProviderRecord.party_phone = ABConvert.ToString(drJson["party_billing_phone"]);
                            dataProviderRecord.party_email = ABConvert.ToString(drJson["party_billing_email"]);

                            dataProviderRecord.party_country = ABConvert.ToString(drJson["party_country"]);

                            // export_case is true for SEZ or deemed-export vouchers whose party
                            // category is not Export, which matches the SEZWPAY and DEXP supply
                            // types chosen above.
                            dataProviderRecord.export_case = (gst_type == AbSalesGSTType.SEZ || gst_type == AbSalesGSTType.DeemedExport) && party_gst_category != AbPartyGSTCategory.Export;
                            // An enum's GetHashCode returns its underlying integer, so this
                            // compares the stored tax_style with the Inclusive value.
                            dataProviderRecord.inclusive_case = ABConvert.ToInt32(drJson["tax_style"]) == ABTaxStyle.Inclusive.GetHashCode();
                            // In export_case the ship-to block is built from the billing name and
                            // address plus the port columns, with the fixed "URP" in place of a
                            // GST number.
                            if (dataProviderRecord.export_case)
                            {
                                dataProviderRecord.party_shipping_gst_no = "URP";
                                dataProviderRecord.party_shipping_name = ABConvert.ToString(drJson["party_name"]);
                                dataProviderRecord.party_shipping_address_1 = ABConvert.ToString(drJson["party_billing_address"]);
                                dataProviderRecord.party_shipping_state_name = ABConvert.ToString(drJson["port_state_name"]);
                                dataProviderRecord.party_shipping_city_name = ABConvert.ToString(drJson["port_state_name"]);
                                dataProviderRecord.party_shipping_pin = ABConvert.ToInt32(drJson["port_pin"]);
                                dataProviderRecord.party_shipping_state_code = ABConvert.ToInt32(drJson["port_state_code"]);
                            }
                            else
                            {
                                // Otherwise the ship-to fields are filled only when the voucher
                                // carries its own shipping state name; when it is blank they stay
                                // at their defaults.
                                if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drJson["voucher_shipping_state_name"])))
                                {
                                    dataProviderRecord.party_shipping_address_1 = ABConvert.ToString(drJson["voucher_shipping_address"]);
                                    dataProviderRecord.party_shipping_state_name = ABConvert.ToString(drJson["voucher_shipping_state_name"]);
                                    dataProviderRecord.party_shipping_state_code = ABConvert.ToInt32(drJson["voucher_shipping_state_code"]);
                                    dataProviderRecord.party_shipping_city_name = ABConvert.ToString(drJson["voucher_shipping_city_name"]);
                                    dataProviderRecord.party_shipping_pin = ABConvert.ToInt32(drJson["voucher_shipping_pin"]);

                                    dataProviderRecord.party_shipping_gst_no = ABConvert.ToString(drJson["voucher_shipping_gstn"]);
                                    dataProviderRecord.party_shipping_name = ABConvert.ToString(drJson["voucher_shipping_legal_name"]);
                                }
                            }

                            dataProviderRecord.place_of_supply_state_code = ABConvert.ToInt32(drJson["place_of_supply_state_code"]);
                            dataProviderRecord.e_comm_party_gst = ABConvert.ToString(drJson["e_comm_party_gst"]);

                            // The same tracking number and shipping date feed both the domestic
                            // and the export transport document fields.
                            dataProviderRecord.transporter_doc_no = ABConvert.ToString(drJson["shipping_tracking_no"]);
                            dataProviderRecord.transporter_doc_date = ABConvert.ToDateTime(drJson["shipping_date"]);

                            dataProviderRecord.export_transporter_doc_no = ABConvert.ToString(drJson["shipping_tracking_no"]);
                            dataProviderRecord.export_transporter_doc_date = ABConvert.ToDateTime(drJson["shipping_date"]);

                            dataProviderRecord.port_of_discharge = ABConvert.ToString(drJson["port_of_discharge"]);
                            dataProviderRecord.currency_code = ABConvert.ToString(drJson["currency_code"]);

                            dataProviderRecord.transporter_gstn = ABConvert.ToString(drJson["transporter_id"]);
                            dataProviderRecord.transporter_name = ABConvert.ToString(drJson["transporter_name"]);

                            AbShippingMode shipping_mode = (AbShippingMode)ABConvert.ToInt32(drJson["shipping_mode"]);
                            // Only road, rail, air and sea are mapped; any other shipping mode
                            // leaves trans_mode at its default.
                            if (shipping_mode == AbShippingMode.ByRoad)
                            {
                                dataProviderRecord.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.ROAD;
                            }
                            else if (shipping_mode == AbShippingMode.ByRail)
                            {
                                dataProviderRecord.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.RAIL;
                            }
                            else if (shipping_mode == AbShippingMode.ByAir)
                            {
                                dataProviderRecord.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.AIR;
                            }
                            else if (shipping_mode == AbShippingMode.BySea)
                            {
                                dataProviderRecord.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.SHIP;
                            }

                            // Vehicle number and distance are copied whatever the shipping mode.
                            dataProviderRecord.vehicle_no = ABConvert.ToString(drJson["vehicle_no"]);
                            dataProviderRecord.distance = ABConvert.ToInt32(drJson["distance"]);

                            // Totals are rounded to 2 decimals and made positive, so a bill_amount
                            // of -1180.456 becomes 1180.46. round_off is kept as stored, sign
                            // included.
                            dataProviderRecord.bill_amount = Math.Abs(Math.Round(ABConvert.ToDouble(drJson["bill_amount"]), 2));
                            dataProviderRecord.round_off = ABConvert.ToDouble(drJson["round_off"]);
                            dataProviderRecord.cur_bill_amount = Math.Abs(Math.Round(ABConvert.ToDouble(drJson["cur_bill_amount"]), 2));

                            // Every row of the voucher, including the first one used for the
                            // header, becomes one detail line.
                            foreach (DataRow drDet in drJsons)
                            {
                                Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataDetailInput dataProviderRecordDetail
                                    = new Integration.GSPIntegrationService.TaxPro.EInvoice.EInvoiceDataDetailInput();

                                dataProviderRecordDetail.item_description = ABConvert.ToString(drDet["item_description"]);
                                // A line counts as a service when any one of these holds: item
                                // mode is JobWork, item type is SERVICE, or HSN type is Service.
                                dataProviderRecordDetail.is_service_item = (ABConvert.ToInt32(drDet["item_mode"]) == AbItemMode.JobWork.GetHashCode())
                                    || (ABConvert.ToInt32(drDet["item_type"]) == AbItemType.SERVICE.GetHashCode())
                                    || (ABConvert.ToInt32(drDet["hsn_type"]) == AbGSTMasterType.Service.GetHashCode());

                                dataProviderRecordDetail.hsn_code = ABConvert.ToString(drDet["hsn_code"]);
                                dataProviderRecordDetail.barcode = ABConvert.ToString(drDet["barcode"]);
                                // When the barcode is blank, the item code fills it.
                                if (string.IsNullOrWhiteSpace(dataProviderRecordDetail.barcode))
                                {
                                    dataProviderRecordDetail.barcode = ABConvert.ToString(drDet["item_code"]);
                                }
                                // qty keeps its sign, while mrp, free_qty and amount are made
                                // positive; amount is also rounded to 2 decimals.
                                dataProviderRecordDetail.qty = ABConvert.ToDouble(drDet["qty"]);
                                dataProviderRecordDetail.mrp = Math.Abs(ABConvert.ToDouble(drDet["mrp"]));
                                dataProviderRecordDetail.free_qty = Math.Abs(ABConvert.ToDouble(drDet["free_qty"]));
                                dataProviderRecordDetail.unit_name = ABConvert.ToString(drDet["unit_name"]);
                                dataProviderRecordDetail.amount = Math.Round(Math.Abs(ABConvert.ToDouble(drDet["amount"])), 2);
                                // The four charge totals start at zero for each line and are
                                // accumulated by the billing setup loops below.
                                dataProviderRecordDetail.discount_before_tax = 0;
                                dataProviderRecordDetail.othchrg_before_tax = 0;
                                dataProviderRecordDetail.discount_after_tax = 0;
                                dataProviderRecordDetail.othchrg_after_tax = 0;

                                // j is the 1-based position of the setup entry and picks the
                                // matching column. The first item-wise entry reads
                                // det_misc1_value, the second reads det_misc2_value, and so on, so
                                // the setup order must match the query's column numbering.
                                Int32 j = 1;

                                int tax_style = ABConvert.ToInt32(drDet["tax_style"]);
                                int inclusive_style = ABTaxStyle.Inclusive.GetHashCode();

                                foreach (ABBillingSetup bs in salesSetup.billing_setup_item_wise)
                                {
                                    // Entries with INCLUDED_OTHER_CHARGES behaviour count before
                                    // tax; all others count after tax. Deduct entries add the
                                    // absolute value to the discount and Add entries add the
                                    // absolute value to other charges. Entries of any other kind
                                    // add the signed value to other charges, so -5.00 lowers that
                                    // total by 5.00.
                                    if (bs.tax_behaviour == ABTaxBehaviourType.INCLUDED_OTHER_CHARGES)
                                    {
                                        if (bs.add_deduct == ABBillSetupAddDeduct.Deduct)
                                        {
                                            dataProviderRecordDetail.discount_before_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["det_misc" + j + "_value"])), 2);
                                        }
                                        else if (bs.add_deduct == ABBillSetupAddDeduct.Add)
                                        {
                                            dataProviderRecordDetail.othchrg_before_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["det_misc" + j + "_value"])), 2);
                                        }
                                        else
                                        {
                                            dataProviderRecordDetail.othchrg_before_tax += Math.Round(ABConvert.ToDouble(drDet["det_misc" + j + "_value"]), 2);
                                        }
                                    }
                                    else
                                    {
                                        if (bs.add_deduct == ABBillSetupAddDeduct.Deduct)
                                        {
                                            dataProviderRecordDetail.discount_after_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["det_misc" + j + "_value"])), 2);
                                        }
                                        else if (bs.add_deduct == ABBillSetupAddDeduct.Add)
                                        {
                                            dataProviderRecordDetail.othchrg_after_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["det_misc" + j + "_value"])), 2);
                                        }
                                        else
                                        {
                                            dataProviderRecordDetail.othchrg_after_tax += Math.Round(ABConvert.ToDouble(drDet["det_misc" + j + "_value"]), 2);
                                        }
                                    }
                                    j++;
                                }

                                // j restarts at 1 because the document-wise columns are numbered
                                // separately, as doc_misc1_value_in_detail onward, each holding
                                // this line's share of a document charge.
                                j = 1;
                                foreach (ABBillingSetup bs in salesSetup.billing_setup_document_wise)
                                {
                                    // Uses the same classification as the item-wise loop, and the
                                    // before-tax amounts accumulate on this detail line.
                                    if (bs.tax_behaviour == ABTaxBehaviourType.INCLUDED_OTHER_CHARGES)
                                    {
                                        if (bs.add_deduct == ABBillSetupAddDeduct.Deduct)
                                        {
                                            dataProviderRecordDetail.discount_before_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"])), 2);
                                        }
                                        else if (bs.add_deduct == ABBillSetupAddDeduct.Add)
                                        {
                                            dataProviderRecordDetail.othchrg_before_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"])), 2);
                                        }
                                        else
                                        {
                                            dataProviderRecordDetail.othchrg_before_tax += Math.Round(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"]), 2);
                                        }
                                    }
                                    else
                                    {
                                        if (bs.add_deduct == ABBillSetupAddDeduct.Deduct)
                                        {
                                            dataProviderRecord.discount_after_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"])), 2);
                                        }
                                        else if (bs.add_deduct == ABBillSetupAddDeduct.Add)
                                        {
                                            dataProviderRecord.othchrg_after_tax += Math.Round(Math.Abs(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"])), 2);
                                        }
                                        else
                                        {
                                            dataProviderRecord.othchrg_after_tax += Math.Round(ABConvert.ToDouble(drDet["doc_misc" + j + "_value_in_detail"]), 2);
                                        }
                                    }
                                    j++;
                                }
                                // Rate is derived from the rounded positive amount and the signed
                                // qty. An amount of 250.00 over qty 4 gives 62.5, and qty -4 gives
                                // -62.5. qty 0 skips the division and leaves rate at its default.
                                if (dataProviderRecordDetail.qty != 0)
                                {
                                    dataProviderRecordDetail.rate = dataProviderRecordDetail.amount / dataProviderRecordDetail.qty;
                                }
                                // Taxable and tax amounts are rounded to 2 decimals and made
                                // positive, while tax_rate and cess_rate are copied as stored.
                                dataProviderRecordDetail.taxable = Math.Abs(Math.Round(ABConvert.ToDouble(drDet["taxable"]), 2));
                                dataProviderRecordDetail.tax_amount = Math.Abs(Math.Round(ABConvert.ToDouble(drDet["tax_amount"]), 2));
                                dataProviderRecordDetail.tax_rate = ABConvert.ToDouble(drDet["tax_rate"]);
                                dataProviderRecordDetail.cgst_tax_amount = Math.Round(Math.Abs(ABConvert.ToDouble(drDet["cgst_tax_amount"])), 2);
                                dataProviderRecordDetail.sgst_tax_amount = Math.Round(Math.Abs(ABConvert.ToDouble(drDet["sgst_tax_amount"])), 2);
                                dataProviderRecordDetail.igst_tax_amount = Math.Round(Math.Abs(ABConvert.ToDouble(drDet["igst_tax_amount"])), 2);

                                dataProviderRecordDetail.cess_amount = Math.Round(Math.Abs(ABConvert.ToDouble(drDet["cess_amount"])), 2);
                                dataProviderRecordDetail.cess_rate = ABConvert.ToDouble(drDet["cess_rate"]);
                                // order_no carries the parent voucher number of the line.
                                dataProviderRecordDetail.order_no = ABConvert.ToString(drDet["parent_vno"]);
                                dataProviderRecordDetail.batch_no = ABConvert.ToString(drDet["batch_no"]);
                                dataProviderRecordDetail.batch_expiry_date = ABConvert.ToDateTime(drDet["batch_expiry_date"]);
                                // Lines are added in the order in which Select returned the rows.
                                dataProviderRecord.detail.Add(dataProviderRecordDetail);
                            }
                            dataProviderRecords.Add(dataProviderRecord);
                        }

                        // Conversion to the upload format is done by the integration layer in
                        // Cloud mode. That call receives error_message by reference and may set
                        // it, and it fills dtResult.
                        return Integration.GSPIntegrationService.TaxPro.EInvoice.GetEInvoice(dataProviderRecords, dtResult, Integration.ProjectMode.Cloud, ref error_message);
                    }
                    catch (Exception ex)
                    {
                        // Any exception during mapping returns null with only the exception
                        // message; nothing is logged here.
                        error_message = ex.Message;
                        return null;
                    }
                }

                #region APIs

                /// <summary>
                /// Web API entry point. It returns EXCEPTION with a message on failure, or
                /// EXCEPTION with the result table when the integration layer reported rows.
                /// Otherwise it returns OKWithMsg with the e-invoice list serialized into
                /// JsonDataTable and a file name in IDValue.
                /// </summary>
                internal static ABServiceRetObject DownloadEInvoiceJson(string voucher_ids)
                {
                    // ret starts as a generic exception result and is also passed to
                    // GetExtendedData, which can fill it before returning null.
                    ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

                    string Error = string.Empty;

                    List<SetDataInfo> setDataInfos = new List<SetDataInfo>();

                    try
                    {
                        APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                        // A null context ends the call with whatever ret holds at that point.
                        if (apiData == null)
                        {
                            return ret;
                        }

                        string error_message = string.Empty;
                        DataTable dtResult = new DataTable();
                        string user_gstin = "";
                        AbMenuMaster vtype = AbMenuMaster.NONE;
                        List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain> eInvoices
                            = ABGSPIntegrationService.TaxPro.EInvoice.GetEInvoice(apiData, voucher_ids, dtResult, out error_message, out user_gstin, out vtype);
                        // Any text in error_message takes priority over both dtResult and the
                        // returned list.
                        if (!string.IsNullOrWhiteSpace(error_message))
                        {
                            return new ABServiceRetObject(APIReturnCode.EXCEPTION, error_message);
                        }

                        // Any row in dtResult makes the call a failure: the whole table goes back
                        // as JSON, and the message joins the first row's bill_no and response with
                        // two spaces.
                        if (dtResult != null && dtResult.Rows.Count > 0)
                        {
                            ret.JsonDataTable = ABConvert.DataTableToJSon(dtResult);
                            ret.ReturnCode = APIReturnCode.EXCEPTION;
                            ret.Message = ABConvert.ToString(dtResult.Rows[0]["bill_no"]) + "  " + ABConvert.ToString(dtResult.Rows[0]["response"]);
                            return ret;
                        }

                        // Reached only when there is no error text and no result rows. This
                        // includes the case where GetEInvoice returned null because the query
                        // found no data.
                        ret.JsonDataTable = ABConvert.ClassToJson(eInvoices);
                        ret.ReturnCode = APIReturnCode.OKWithMsg;
                        ret.Message = "";
                        // The file name uses local time: EInvoice_ plus the year, the zero-padded
                        // month and day, an underscore, the zero-padded hour, minute and second,
                        // then .json. Month 3 is written as 03.
                        string FileName = "EInvoice_";
                        DateTime dtNow = DateTime.Now;
                        FileName += dtNow.Year.ToString() + dtNow.Month.ToString("D2") + dtNow.Day.ToString("D2") + "_" + dtNow.Hour.ToString("D2") + dtNow.Minute.ToString("D2") + dtNow.Second.ToString("D2");
                        FileName += ".json";
                        ret.IDValue = FileName;
                        return ret;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions here are logged and returned with the method name and
                        // message. Exceptions inside GetEInvoice are caught there and arrive here
                        // as error_message instead.
                        ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                        return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: " + System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }

                #endregion APIs
            }

            #endregion EInvoice
        }
    }
}
