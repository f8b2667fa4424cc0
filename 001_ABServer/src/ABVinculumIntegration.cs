/*
 * Pulls invoices from Vinculum for a date range into local staging tables, one vinculum_header row
 * per invoice and vinculum_detail rows linked to it. It can then list staged orders not yet turned
 * into invoices, convert chosen staged headers into invoices, or delete staged headers by id.
 * PullFromVinculum gets its credentials from GetSetup, then sends one batch to DataAccess.SetData
 * that deletes the range and re-inserts it. GetPendingInvoice and SaveInvoice use the same filter,
 * which drops headers whose order_id already appears in tr_invoice.udf1. GetAB_Invoice stores the
 * order_id in the new invoice's udf_list, so a saved order drops out of later pending queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Integration;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Stateless helpers. Every query is scoped to apiData.enterprise_id and apiData.company_id.
    /// Results and errors come back as ABServiceRetObject rather than as thrown exceptions.
    /// </summary>
    internal static class ABVinculumIntegration
    {
        /// <summary>
        /// Builds the Vinculum settings in three steps: read the integration config record, turn
        /// its JSON into AbIIntegrationConfigResponse, then turn that record's config_value JSON
        /// into IntegrationSetup. Any failed step sets the same message and returns null. Callers
        /// test strError rather than the return value, and strError stays "" on success.
        /// </summary>
        private static VinculumIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {
            strError = "";

            // Asks the configuration service for the record of integration type Vinculum. A null
            // result and a non-OK code are handled the same way.
            ABServiceRetObject objRet = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.Integration_Vinculum);
            if (objRet == null || objRet.ReturnCode != APIReturnCode.OK)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // This is the outer JSON layer. config_value inside it is itself a JSON string, which
            // is parsed again below.
            AbIIntegrationConfigResponse objSetting = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), objRet.JsonDataTable) as AbIIntegrationConfigResponse;
            if (objSetting == null)
            {
                strError = "Integration_Config not found";
                return null;
            }
            VinculumIntegration.IntegrationSetup setup = ABConvert.JsonToClass(typeof(VinculumIntegration.IntegrationSetup), objSetting.config_value) as VinculumIntegration.IntegrationSetup;
            if (setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            return setup;
        }

        /// <summary>
        /// Prepares text for use inside a single-quoted SQL literal. Null becomes an empty string,
        /// each backslash is doubled, and each single quote is doubled. For example, the input
        /// a'b\c becomes a''b\\c. GetAB_Invoice uses it for the location name and customer name
        /// that it places into its queries.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Re-imports a date range. The range is widened to whole days and the invoices are
        /// fetched. One command list is built: a delete for the range, then one header insert per
        /// invoice and one detail insert per item. DataAccess.SetData runs the whole list. If
        /// fetching or building fails, nothing is sent to the database.
        /// </summary>
        internal static ABServiceRetObject PullFromVinculum(APIExtendedData apiData, AbMenuMaster vtype, string from_date, string to_date)
        {
            string strError = "";
            VinculumIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);
            // Success is detected by an empty error string, because GetSetup leaves strError as ""
            // only when the setup was fully read.
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, "Error in Getting Shopify Setup: " + strError);
            }

            // The dates are stretched to the start of the first day and the end of the last day.
            // The same widened values go to FetchInvoice and to the delete command, so both cover
            // the same span.
            from_date = IntegrationConvert.ToDateTime_DayStart(from_date);
            to_date = IntegrationConvert.ToDateTime_DayEnd(to_date);

            // FetchInvoice returns the invoices as JSON in JsonDataTable. A null result and a
            // non-OK code are checked separately so that each gets its own message.
            IntegrationRetObject ret = VinculumIntegration.FetchInvoice(setup, from_date, to_date);
            if (ret == null)
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, "Null from FetchInvoice");
            }
            if (ret.ReturnCode != IntegrationReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, ret.Message);
            }

            // The delete is queued first, so when SetData runs the list, the old staged rows for
            // the range are removed before the fresh ones are inserted. Re-pulling a range
            // therefore replaces rows instead of adding duplicates.
            List<SetDataInfo> info = new List<SetDataInfo>();

            info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteVinculumInvoice,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Date, from_date),
                new QueryParamML(ParamTypeML.Date, to_date)
                ));

            // The try covers deserialization and the building of every parameter. An exception
            // here returns before SetData, so neither the delete nor any insert is run.
            try
            {
                // If the JSON yields no list, the loop is skipped and only the delete command is
                // sent. A re-pull with no data therefore empties the range.
                List<VinculumIntegration.ResponseInvoice> lstInvoices = ABConvert.JsonToClass(typeof(List<VinculumIntegration.ResponseInvoice>), ret.JsonDataTable) as List<VinculumIntegration.ResponseInvoice>;
                if (lstInvoices != null)
                {
                    foreach (VinculumIntegration.ResponseInvoice inv in lstInvoices)
                    {
                        // Generated once per invoice and passed both as the header's key and as
                        // the parent value of each of its detail rows. This is what links
                        // vinculum_detail to vinculum_header.
                        string vheader_id = Guid.NewGuid().ToString();

                        // The parameters carry no names, so their sequence is what matches each
                        // value to the SaveVinculumHeader statement. Adding, removing or moving
                        // one means changing that statement to match. taxDtls, shippingTaxDtls and
                        // codChargeTaxDtls are dereferenced directly, so a null group throws and
                        // the catch below ends the whole pull.
                        info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveVinculumHeader,
                            new QueryParamML(ParamTypeML.Guid, vheader_id),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            //Header
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderLocation)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderLocationName)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.channelName)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderId)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderNo)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.paymentMethod)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.status)),
                            new QueryParamML(ParamTypeML.DateTime, inv.orderDate),
                            new QueryParamML(ParamTypeML.Decimal, inv.orderAmount),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderCurrency)),
                            new QueryParamML(ParamTypeML.Decimal, inv.conversionRate),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customerName)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customerCode)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipAddress1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipAddress2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipAddress3)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipCity)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipState)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipCountry)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipPincode)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipPhone1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipPhone2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipEmail1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.shipEmail2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billName)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billAddress1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billAddress2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billAddress3)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billCity)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billState)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billCountry)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billPincode)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billPhone1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billPhone2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billEmail1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.billEmail2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.orderRemarks)),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingCharges),
                            new QueryParamML(ParamTypeML.Decimal, inv.cODCharge),
                            new QueryParamML(ParamTypeML.Decimal, inv.handlingCharge2),
                            new QueryParamML(ParamTypeML.Decimal, inv.storeCredit),
                            new QueryParamML(ParamTypeML.Int, inv.isVerifiedOrder),
                            new QueryParamML(ParamTypeML.Int, inv.isOnHold),
                            new QueryParamML(ParamTypeML.Decimal, inv.giftvoucher),
                            new QueryParamML(ParamTypeML.Decimal, inv.otherDiscount),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.discountCode)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.cancelRemark)),
                            new QueryParamML(ParamTypeML.Int, inv.isGiftwrap),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.giftwrapMsg)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.deliverySlot)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customDataFeld1)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customDataFeld2)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customDataFeld3)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customDataFeld4)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customDataFeld5)),
                            new QueryParamML(ParamTypeML.Decimal, inv.discountAmount),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.taxAmount)),
                            new QueryParamML(ParamTypeML.DateTime, inv.updatedDate),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.delivery_no)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.invoice_no)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.extInvoice_no)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.geoType)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.geoAddress)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.geoLatitude)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.geoLongitude)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.fulFillmentLocation)),
                            new QueryParamML(ParamTypeML.DateTime, inv.invoiceDate),
                            new QueryParamML(ParamTypeML.Decimal, inv.invoiceAmount),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.irn)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.qrCode)),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.ewbNo)),
                            new QueryParamML(ParamTypeML.DateTime, inv.ewbValidUpto),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(inv.customerGSTIN)),

                            //taxDtls
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.cgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.sgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.igstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.cesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.stCesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.taxDtls.ugstVal),

                            //shippingtaxDtls
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.cgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.sgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.igstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.cesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.stCesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.shippingTaxDtls.ugstVal),

                            //codChargeTaxDtls
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.cgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.sgstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.igstVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.cesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.stCesVal),
                            new QueryParamML(ParamTypeML.Decimal, inv.codChargeTaxDtls.ugstVal)
                            ));


                        // Each item becomes one detail row. A null items list throws here and is
                        // caught below, like the tax groups above.
                        foreach (VinculumIntegration.ResponseInvoiceItemDetail items in inv.items)
                        {
                            // Each detail row gets its own new Guid and a local DateTime.Now
                            // stamp. The header's vheader_id follows the enterprise and company
                            // ids. As with the header, the value order must match the
                            // SaveVinculumDetail statement.
                            info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveVinculumDetail,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, vheader_id),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(items.lineno)),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(items.sku)),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(items.status)),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(items.brand)),
                                new QueryParamML(ParamTypeML.Decimal, items.orderQty),
                                new QueryParamML(ParamTypeML.Decimal, items.cancelledQty),
                                new QueryParamML(ParamTypeML.Decimal, items.shippedQty),
                                new QueryParamML(ParamTypeML.Decimal, items.returnQty),
                                new QueryParamML(ParamTypeML.Decimal, items.unitPrice),
                                new QueryParamML(ParamTypeML.Decimal, items.discountAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.taxAmount),
                                new QueryParamML(ParamTypeML.Decimal, items.gstRt),
                                new QueryParamML(ParamTypeML.Decimal, items.igstAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.cgstAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.sgstAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.cesRt),
                                new QueryParamML(ParamTypeML.Decimal, items.cesAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.cesNonAdvlAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.stateCesRt),
                                new QueryParamML(ParamTypeML.Decimal, items.stateCesAmt),
                                new QueryParamML(ParamTypeML.Decimal, items.stateCesNonAdvlAmt),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(items.hsnCode)),
                                new QueryParamML(ParamTypeML.Decimal, items.igstRt),
                                new QueryParamML(ParamTypeML.Decimal, items.cgstRt),
                                new QueryParamML(ParamTypeML.Decimal, items.sgstRt),
                                new QueryParamML(ParamTypeML.Decimal, items.ugstRt),
                                new QueryParamML(ParamTypeML.Decimal, items.ugstAmt)
                                ));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is returned, and the queued commands are dropped
                // without being run.
                return new ABServiceRetObject(APIReturnCode.ExceptionError, ex.Message);
            }

            // The whole batch, with the delete first and then the inserts in invoice order, is
            // handed to SetData, and its result is returned as is.
            return DataAccess.SetData(apiData, info);
        }

        /// <summary>
        /// Lists staged headers for the current enterprise and company that have not been invoiced
        /// yet, oldest order_date first. Each row gets an order_qty column summed from its detail
        /// rows. A query error returns ExceptionError with the message. An empty result returns OK
        /// with no JsonDataTable, so callers tell "nothing pending" apart by the missing data.
        /// </summary>
        internal static ABServiceRetObject GetPendingInvoice(APIExtendedData apiData)
        {
            string strError = "";
            // Excludes orders already invoiced by matching h.order_id against udf1 of Invoice-type
            // rows in tr_invoice. The "udf1 is not null" condition matters because in SQL a NOT IN
            // over a list that contains NULL matches no rows, which would hide every pending
            // order.
            string sqlWhere = " and h.order_id Not in (select udf1 from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + (int)AbMenuMaster.Invoice + " and udf1 is not null) ";

            // The correlated subquery sums order_qty per header. In SQL, SUM over no rows is NULL,
            // so a header without detail rows shows a null order_qty.
            DataSet ds = FABDataService.GetMisc(apiData, " select h.*, (select sum(order_qty) from vinculum_detail where vid = h.id) as order_qty " +
                " from vinculum_header h " +
                " where h.enterprise_id = '" + apiData.enterprise_id + "' and h.company_id = '" + apiData.company_id + "'" + sqlWhere +
                " order by h.order_date ", DatabaseType.Online, out strError);

            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, strError);
            }

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            return new ABServiceRetObject(APIReturnCode.OK, "")
            {
                JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0])
            };
        }

        /// <summary>
        /// Turns the selected staged headers into invoices one at a time. The entries of lstInvoice
        /// are matched against the header id column. Orders that cannot be found, mapped or saved
        /// are collected as failure rows instead of stopping the run. The return code is OK
        /// whenever at least one requested header was pending, even if every order then fails. The
        /// failures come back as JSON in JsonDataTable.
        /// </summary>
        internal static ABServiceRetObject SaveInvoice(APIExtendedData apiData, string branch_id, List<string> lstInvoice)
        {
            // An empty list is rejected up front. This also guarantees that the id string built
            // below has at least one trailing comma to remove.
            if (lstInvoice == null || lstInvoice.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, "Invalid Input: lstInvoice");
            }

            StringBuilder sbTemp = new StringBuilder();
            // Every entry is parsed as a Guid, and text that does not parse becomes Guid.Empty.
            // Only formatted Guid text therefore reaches the IN list. For example, two entries
            // give 'g1','g2', once the trailing comma is cut.
            foreach (string s in lstInvoice)
            {
                Guid id;
                if (!Guid.TryParse(s, out id))
                {
                    id = Guid.Empty;
                }
                sbTemp.Append("'" + id.ToString() + "',");
            }
            string strIn = sbTemp.ToString();
            // Drops the final comma left by the loop. The earlier count check makes sure the
            // string is not empty here.
            strIn = strIn.Remove(strIn.Length - 1);


            string strError = "";
            VinculumIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);

            string sqlWhere = " and h.order_id Not in (select udf1 from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = " + (int)AbMenuMaster.Invoice + " and udf1 is not null) ";

            // The left join yields one row per detail line, with the header columns repeated on
            // each. A header without detail rows still gives one row, with null detail columns.
            // det.status comes back as det_statue. The same not-yet-invoiced filter as
            // GetPendingInvoice is applied, together with the requested ids.
            DataSet dsPending = FABDataService.GetMisc(apiData, " select h.*, det.lineno, det.sku, det.status as det_statue, det.brand, det.order_qty, det.unit_price, det.discount_amt, det.tax_amount" +
                ", det.gst_rt, det.igst_amt, det.cgst_amt, det.sgst_amt, det.ces_rt, det.ces_amt, det.ces_non_advl_amt, det.state_ces_rt, det.state_ces_amt," +
                "  det.state_ces_non_advl_amt, det.igst_rt, det.cgst_rt, det.sgst_rt, det.ugst_rt, det.ugst_amt " +
                " from vinculum_header h " +
                " left outer join vinculum_detail det on det.vid = h.id " +
                " where h.enterprise_id = '" + apiData.enterprise_id + "' and h.company_id = '" + apiData.company_id + "'" + sqlWhere +
                " and h.id in (" + strIn + ") " +
                " order by h.order_date ", DatabaseType.Online, out strError);

            // The call fails as a whole only when none of the requested headers is still pending.
            // Ids that are partly missing are reported one by one in the loop.
            if (AbValidateData.IsNotValidDataSet(dsPending))
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, "No Invoice is pending for process");
            }

            ABServiceRetObject objServiceRet = new ABServiceRetObject(APIReturnCode.OK, "");

            // Collects one row per problem through AddInFail, from this method and from
            // GetAB_Invoice. It is returned only when it has rows.
            DataTable dtFailed = new DataTable();

            // Remembers each id already handled, so a repeated id in the input cannot create two
            // invoices from the same staged header in one call.
            List<string> lstAlreadyChecked = new List<string>();
            foreach (string order_id in lstInvoice)
            {
                if (!lstAlreadyChecked.Contains(order_id))
                {
                    lstAlreadyChecked.Add(order_id);
                    // Picks all rows for this header, one per detail line, from the joined result.
                    // Single quotes in the id are doubled for the DataTable filter syntax.
                    DataRow[] drArray = dsPending.Tables[0].Select("id = '" + (order_id ?? "").Replace("'", "''") + "'");
                    if (drArray == null || drArray.Length == 0)
                    {
                        // No rows means the id was not returned by the pending query. Either it is
                        // not a staged header of this company, or its order_id is already in an
                        // invoice.
                        AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid Invoice or Already Processed");
                        continue;
                    }
                    AbIInvoice inv = new AbIInvoice();
                    // GetAB_Invoice records its own failure reason before returning null, so a
                    // null is skipped here without adding another row.
                    inv = GetAB_Invoice(apiData, branch_id, drArray, dtFailed);

                    if (inv != null)
                    {
                        // Every item line can be dropped for an unknown SKU or failed item info.
                        // In that case the invoice has no lines and is not saved.
                        if (inv.item_detail.Count <= 0)
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + order_id, "No Item to Save");
                            continue;
                        }
                        // Each invoice is saved on its own. A failure is recorded and the loop
                        // continues, and invoices saved earlier in the loop stay saved.
                        ABServiceRetObject objInvRet = FABDataService.SaveUpdate_Invoice(apiData, AbMenuMaster.Invoice, true, inv, "", 0);
                        if (objInvRet.ReturnCode != APIReturnCode.OK)
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, "Error in Saving: " + order_id, objInvRet.Message);
                        }
                    }
                }
            }

            if (dtFailed.Rows.Count > 0)
            {
                objServiceRet.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
            }

            return objServiceRet;
        }

        /// <summary>
        /// Builds an invoice from the joined rows of one staged header. Header fields come from the
        /// first row, and each row becomes an item line. It returns null, after logging to
        /// dtFailed, when the warehouse or the customer cannot be resolved. Lines with an unknown
        /// SKU or failed item info are logged and skipped, and the invoice is still returned with
        /// the remaining lines.
        /// </summary>
        private static AbIInvoice GetAB_Invoice(APIExtendedData apiData, string branch_id, DataRow[] drArray, DataTable dtFailed)
        {
            DataRow dr = drArray[0];
            string strError = "";

            AbIInvoice objInv = new AbIInvoice();
            string order_id = ABConvert.ToString(dr["order_id"]);

            // A fresh id is made on every call, so each successful save is a new invoice record.
            objInv.id = Guid.NewGuid().ToString();
            objInv.location.id = branch_id;

            // Resolves the warehouse through map_common, of type LocationNGoddown, whose id2
            // equals the Vinculum order location name. If several mappings match, the first row is
            // used.
            DataSet dsWarehouse = FABDataService.GetMisc(apiData, " select id1 as warehouse_id " +
                " from map_common " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" +
                " and mapping_type = " + (int)ABGeneral.ABMappingType.LocationNGoddown +
                " and id2 = '" + EscapeSqlValue(ABConvert.ToString(dr["order_location_name"])) + "'", DatabaseType.Online, out strError);

            if (AbValidateData.IsNotValidDataSet(dsWarehouse))
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid warehouse: " + ABConvert.ToString(dr["order_location_name"]));
                return null;
            }

            objInv.warehouse.id = ABConvert.ToString(dsWarehouse.Tables[0].Rows[0]["warehouse_id"]);



            // The customer is looked up by matching customer_name against id_name among Client
            // parties. The first match supplies the party id.
            DataSet dsParty = FABDataService.GetMisc(apiData, " select id, billing_state_id " +
                " from mst_party " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" +
                " and master_type = " + (int)ABGeneral.AbMenuMaster.Client +
                " and id_name = '" + EscapeSqlValue(ABConvert.ToString(dr["customer_name"])) + "'", DatabaseType.Online, out strError);

            if (AbValidateData.IsNotValidDataSet(dsParty))
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid Customer: " + ABConvert.ToString(dr["customer_name"]));
                return null;
            }

            DataRow drParty = dsParty.Tables[0].Rows[0];

            objInv.party.id = ABConvert.ToString(drParty["id"]);


            // The following fields are fixed for every imported invoice: a tax invoice, no payment
            // link, and GST type Unregistered. gst_type stays Unregistered even though
            // party_gst_no is filled from customer_gstin.
            objInv.type = AbInvoiceType.TaxInvoice;
            objInv.payment_link = AbPaymentLink.None;
            objInv.reason_for_issue_note = ABReasonForIssueNote.SupplementaryInvoice;
            objInv.party_gst_no = ABConvert.ToString(dr["customer_gstin"]);
            objInv.gst_type = (int)AbSalesGSTType.Unregistered;
            objInv.rcm_applicable = false;
            // The transaction category is looked up by the name "Default" on every call.
            objInv.category.id = FABImportService.GetID(apiData, ABGeneral.AbMenuMaster.TransactionCategory, "Default");
            objInv.gst_tds_tax_rate = 0;
            objInv.gst_tds_taxable = 0;
            objInv.gst_tds_tax_amount = 0;
            objInv.currency_code = ABConvert.ToString(dr["order_currency"]);
            objInv.conversion_rate = ABConvert.ToDouble(dr["conversion_rate"]);
            objInv.salesman.id = "";
            objInv.payment_term.id = "";
            objInv.voucher_number = new AbIVoucherNumbering();
            // Voucher date, reference date and due date all come from order_date. order_no fills
            // both ref_no and ref_vno.
            objInv.vdate = ABConvert.ToDateTimeString(dr["order_date"]);
            objInv.ref_no = ABConvert.ToString(dr["order_no"]);
            objInv.ref_date = ABConvert.ToDateTimeString(dr["order_date"]);
            objInv.ref_vno = ABConvert.ToString(dr["order_no"]);
            objInv.due_date = objInv.vdate;


            // The address parts are joined with single spaces and no trimming, so empty parts
            // leave runs of spaces. Country is not included.
            objInv.billing_address = ABConvert.ToString(dr["bill_address1"]) + " " + ABConvert.ToString(dr["bill_address2"]) + " " +
                ABConvert.ToString(dr["bill_address3"]) + " " + ABConvert.ToString(dr["bill_city"]) + " " + ABConvert.ToString(dr["bill_state"]) + " " +
                ABConvert.ToString(dr["bill_pincode"]);

            objInv.shipping_address = ABConvert.ToString(dr["ship_address1"]) + " " + ABConvert.ToString(dr["ship_address2"]) + " " +
                ABConvert.ToString(dr["ship_address3"]) + " " + ABConvert.ToString(dr["ship_city"]) + " " + ABConvert.ToString(dr["ship_state"]) + " " +
                ABConvert.ToString(dr["ship_pincode"]);

            objInv.tax_style = (int)ABTaxStyle.Fixed;
            objInv.document_billing_charges = new AbIDocumentBillingCharges();
            objInv.remark = "Auto Invoice through Vinculum ";
            objInv.logistic = new AbILogistic();

            // The place of supply is looked up by the shipping state name, as a RegionalLocation.
            objInv.logistic.place_of_supply.id = FABImportService.GetID(apiData, ABGeneral.AbMenuMaster.RegionalLocation, ABConvert.ToString(dr["ship_state"]));
            objInv.logistic.eway_bill_no = ABConvert.ToString(dr["ewb_no"]);
            objInv.logistic.eway_valid_upto = ABConvert.ToDateTimeString(dr["ewb_valid_upto"]);
            objInv.logistic.einv_irn = ABConvert.ToString(dr["irn"]);
            objInv.logistic.einv_qrcode = ABConvert.ToString(dr["qr_code"]);


            objInv.udf_list = new List<string>();
            // The pending queries exclude headers whose order_id appears in tr_invoice.udf1. This
            // value is what those filters look for once the invoice is saved.
            objInv.udf_list.Add(order_id);


            objInv.ledger_attribute_list = new List<AbIIDValue>();
            objInv.tds_info = new AbITDSInfo();
            objInv.item_detail = new List<AbItemDetail>();

            // Each joined row is one line. Header-level charges from the staging table, such as
            // shipping or COD, are not added as lines here.
            foreach (DataRow invdetail_dr in drArray)
            {
                AbItemDetail obj_item_detail = new AbItemDetail();
                obj_item_detail.item.id = FABDataService.GetItemID(apiData, ABConvert.ToString(invdetail_dr["sku"]), "");

                // Guid.Empty from the lookup is treated as "SKU not found". The line is logged and
                // skipped.
                if (ABConvert.ToGuid(obj_item_detail.item.id) == Guid.Empty)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid Item: " + ABConvert.ToString(invdetail_dr["sku"]));
                    continue;
                }

                // The item's defaults, such as MRP, tax code and posting GL, are requested for
                // this location, party, warehouse and voucher date.
                ABServiceRetObject objRet = FABDataService.GetItemInfo(apiData, obj_item_detail.item.id, 0, objInv.location.id, objInv.party.id,
                    objInv.warehouse.id, "", objInv.vdate, AbMenuMaster.Invoice, "", "", 0, "", "", AbGetItemInfoCallingFrom.FromInvoice);

                if (objRet.ReturnCode != ABGeneral.APIReturnCode.OK)
                {
                    AbGeneralFunction.AddInFail(dtFailed, 0, order_id, "Invalid Item Info: " + ABConvert.ToString(invdetail_dr["sku"]));
                    continue;
                }

                AbIItemInfo objItemInfo = ABConvert.JsonToClass(typeof(AbIItemInfo), objRet.JsonDataTable) as AbIItemInfo;

                obj_item_detail.qty = ABConvert.ToDouble(invdetail_dr["order_qty"]);
                obj_item_detail.rate = ABConvert.ToDouble(invdetail_dr["unit_price"]);
                obj_item_detail.mrp = objItemInfo.mrp;
                // Both qty and rate come from the staging row. The amount is made non-negative, so
                // qty 2 at rate 59 and qty -2 at rate 59 both give 118.
                obj_item_detail.amount = Math.Abs(obj_item_detail.qty * obj_item_detail.rate);

                //tax_code_id
                obj_item_detail.tax.id = objItemInfo.tax_code_id;
                obj_item_detail.posting_gl.id = objItemInfo.posting_gl_id;
                // The line's GST rate comes from the staging row, not from the item master tax
                // code.
                obj_item_detail.tax_rate = ABConvert.ToDouble(invdetail_dr["gst_rt"]);

                if (obj_item_detail.tax_rate != 0)
                {
                    // The amount is treated as tax-inclusive. For example, 118 at 18% gives 118 /
                    // 1.18 = 100.00, rounded to 2 decimals.
                    obj_item_detail.taxable = Math.Round(obj_item_detail.amount / (1 + (obj_item_detail.tax_rate / 100)), 2);
                }
                else
                {
                    // With a zero rate the taxable value is the full amount, which is also added
                    // to taxable_total.
                    obj_item_detail.taxable = obj_item_detail.amount;
                }

                // The tax amount is Vinculum's own figure rounded to 2 decimals, not amount minus
                // taxable. The two can therefore differ by rounding.
                obj_item_detail.tax_amount = Math.Round(ABConvert.ToDouble(invdetail_dr["tax_amount"]), 2);

                // The line discount goes into misc1_value only and is not subtracted from amount
                // or taxable.
                obj_item_detail.misc1_value = ABConvert.ToDouble(invdetail_dr["discount_amt"]);

                // The IGST, CGST, SGST and cess figures are copied as sent, with no check that
                // they add up to tax_amount.
                obj_item_detail.igst_tax_amount = ABConvert.ToDouble(invdetail_dr["igst_amt"]);
                obj_item_detail.igst_tax_rate = ABConvert.ToDouble(invdetail_dr["igst_rt"]);
                obj_item_detail.cgst_tax_amount = ABConvert.ToDouble(invdetail_dr["cgst_amt"]);
                obj_item_detail.cgst_tax_rate = ABConvert.ToDouble(invdetail_dr["cgst_rt"]);
                obj_item_detail.sgst_tax_amount = ABConvert.ToDouble(invdetail_dr["sgst_amt"]);
                obj_item_detail.sgst_tax_rate = ABConvert.ToDouble(invdetail_dr["sgst_rt"]);

                obj_item_detail.cess_rate = ABConvert.ToDouble(invdetail_dr["ces_rt"]);
                obj_item_detail.cess_amount = ABConvert.ToDouble(invdetail_dr["ces_amt"]);


                // Totals include only the lines that were kept. bill_amount and bill_value are
                // both sums of line amounts. For example, lines of 118 and 59 at 18% give bill
                // 177, taxable 150 and tax 27 if Vinculum sent 18 and 9.
                objInv.document_billing_charges.bill_amount += obj_item_detail.amount;
                objInv.document_billing_charges.bill_value += obj_item_detail.amount;
                objInv.document_billing_charges.taxable_total += obj_item_detail.taxable;
                objInv.document_billing_charges.tax_amount_total += obj_item_detail.tax_amount;

                objInv.item_detail.Add(obj_item_detail);
            }
            return objInv;
        }

        /// <summary>
        /// Deletes staged invoices by header id in one command. The id list is built the same way
        /// as in SaveInvoice, and the result of SetData is returned.
        /// </summary>
        internal static ABServiceRetObject ClearVinculumInvoice(APIExtendedData apiData, List<string> lstInvoice)
        {
            if (lstInvoice == null || lstInvoice.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.ExceptionError, "Invalid Input: lstInvoice");
            }

            StringBuilder sbTemp = new StringBuilder();
            // Unparsable entries become Guid.Empty, so only Guid-formatted text is placed in the
            // id list.
            foreach (string s in lstInvoice)
            {
                Guid id;
                if (!Guid.TryParse(s, out id))
                {
                    id = Guid.Empty;
                }
                sbTemp.Append("'" + id.ToString() + "',");
            }
            string strIn = sbTemp.ToString();
            strIn = strIn.Remove(strIn.Length - 1);

            List<SetDataInfo> info = new List<SetDataInfo>();
            // The id list is not bound as a value. It is passed as ReplaceInQuery, which places
            // the text into the DeleteVinculumInvoiceByIDs statement, so it has to stay a
            // comma-separated list of quoted ids.
            info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteVinculumInvoiceByIDs,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, strIn)
                ));

            return DataAccess.SetData(apiData, info);
        }


    }
}
