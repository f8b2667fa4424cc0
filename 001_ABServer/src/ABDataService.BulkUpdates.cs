/*
 * Bulk-update service calls that change stored data in batches. Each call checks its input, loads
 * the caller's extended data (enterprise, company, user) and stops early if the subscription has
 * expired. It then queues SetDataInfo commands and passes them in one call to DataAccess.SetData.
 * Withholding-tax certificates are replaced over a party and date range. Barcode rates get an
 * update plus a log row, and process issue requests are replaced and then turned into a production
 * floor issue voucher. Logistic and e-invoice fields are changed through UPDATE text built column
 * by column and followed by notifications. Exceptions are logged and returned as UnDefinedError
 * with the call name and the exception message.
 */
using ABGeneral;
using Integration;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http.Headers;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Other

        /// <summary>
        /// Replaces a party's certificates for from_date..to_date. It queues one delete for the
        /// whole range, then one insert per detail that has a nonzero amount and a non-blank
        /// certificate number. A detail that fails this test is removed by the delete and not
        /// written back. For example, amount 0 or number "  " means that receipt has no certificate
        /// row afterwards.
        /// </summary>
        public ABServiceRetObject UpdateWithholdTaxCertificate(string party_id, string from_date, string to_date, List<AbWithholdTaxCertificateUpdate> lstDetail)
        {
            // Only null is rejected here; empty or badly formatted strings pass on to the query
            // parameters.
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: party_id");
            }
            else if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: from_date");
            }
            else if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: to_date");
            }
            else if (lstDetail == null || lstDetail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: lstDetail");
            }

            // retObject is handed to GetExtendedData and is returned as it stands if no extended
            // data comes back, so the caller still gets an error result.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject);
                if (extendedData == null) return retObject;
                if (FABDataService.IsSubscriptionExpired(extendedData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> lstSetInfo = new List<SetDataInfo>();
                // The delete is queued before any insert and is keyed on enterprise, company,
                // party and the date range, not on the individual receipts.
                lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteWithholdTaxCertificate,
                        new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                        new QueryParamML(ParamTypeML.Guid, party_id),
                        new QueryParamML(ParamTypeML.Date, from_date),
                        new QueryParamML(ParamTypeML.Date, to_date)
                        ));
                foreach (var item in lstDetail)
                {
                    // Each kept detail gets a fresh id and the current server time, and it carries
                    // the receipt, the bill and the certificate fields.
                    if (item.certificate_amount != 0 && !string.IsNullOrWhiteSpace(item.certificate_no))
                    {
                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateWithholdTaxCertificate,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                            new QueryParamML(ParamTypeML.Guid, party_id),
                            new QueryParamML(ParamTypeML.Guid, item.receipt_id),
                            new QueryParamML(ParamTypeML.Date, item.receipt_date),
                            new QueryParamML(ParamTypeML.Guid, item.bill_id),
                            new QueryParamML(ParamTypeML.String, item.certificate_no),
                            new QueryParamML(ParamTypeML.Date, item.certificate_date),
                            new QueryParamML(ParamTypeML.Decimal, item.certificate_amount)
                            ));
                    }
                }

                if (lstSetInfo.Count > 0)
                {
                    retObject = DataAccess.SetData(extendedData, lstSetInfo);
                }
                else
                {
                    retObject = new ABServiceRetObject(APIReturnCode.NoError, "");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method, and its message is also
                // returned to the caller after a line break.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "API: UpdateWithholdTaxCertificate" + Environment.NewLine + ex.Message.ToString());
            }
            return retObject;
        }

        /// <summary>
        /// For each detail whose new_sales_rate is nonzero and differs from sales_rate, two
        /// commands are queued: the rate update and a log row. For example, sales_rate 100 with
        /// new_sales_rate 120 queues both commands. A new rate of 0 or 100 queues nothing for that
        /// detail.
        /// </summary>
        public ABServiceRetObject UpdateBarcodeRate(List<AbUpdateBarcodeRate> lstDetail)
        {
            if (lstDetail == null || lstDetail.Count <= 0)
            {
                // Concatenating lstDetail gives "Invalid Input: " with nothing after it for null,
                // and the list's type name for an empty list.
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: " + lstDetail);
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject);
                if (extendedData == null) return retObject;
                if (FABDataService.IsSubscriptionExpired(extendedData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> lstSetInfo = new List<SetDataInfo>();
                foreach (AbUpdateBarcodeRate itm in lstDetail)
                {
                    if (itm.new_sales_rate != 0 && itm.new_sales_rate != itm.sales_rate)
                    {
                        // The five attribute ids go through ABConvert.ToGuid and are passed as
                        // ReplaceInQuery text, while the log row below passes the raw values as
                        // Guid parameters.
                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateBarcodeRate,
                                new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                new QueryParamML(ParamTypeML.Guid, itm.item_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, ABConvert.ToGuid(itm.attrib_id_1)),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, ABConvert.ToGuid(itm.attrib_id_2)),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, ABConvert.ToGuid(itm.attrib_id_3)),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, ABConvert.ToGuid(itm.attrib_id_4)),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, ABConvert.ToGuid(itm.attrib_id_5)),
                                new QueryParamML(ParamTypeML.String, itm.barcode),
                                new QueryParamML(ParamTypeML.Decimal, itm.sales_rate),
                                new QueryParamML(ParamTypeML.Decimal, itm.new_sales_rate)
                        ));

                        // The log row records who changed the rate (user_id) and when, with both
                        // the old and the new rate, under a new id.
                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.LogBarcodeRate,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                new QueryParamML(ParamTypeML.Guid, extendedData.user_id),
                                new QueryParamML(ParamTypeML.String, itm.barcode, 45),
                                new QueryParamML(ParamTypeML.Guid, itm.item_id),
                                new QueryParamML(ParamTypeML.Guid, itm.attrib_id_1),
                                new QueryParamML(ParamTypeML.Guid, itm.attrib_id_2),
                                new QueryParamML(ParamTypeML.Guid, itm.attrib_id_3),
                                new QueryParamML(ParamTypeML.Guid, itm.attrib_id_4),
                                new QueryParamML(ParamTypeML.Guid, itm.attrib_id_5),
                                new QueryParamML(ParamTypeML.Decimal, itm.sales_rate),
                                new QueryParamML(ParamTypeML.Decimal, itm.new_sales_rate)
                        ));
                    }
                }

                // When no detail changed its rate, NoError is returned without calling SetData.
                if (lstSetInfo.Count > 0)
                {
                    retObject = DataAccess.SetData(extendedData, lstSetInfo);
                }
                else
                {
                    retObject = new ABServiceRetObject(APIReturnCode.NoError, "");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "API: UpdateBarcodeRate" + Environment.NewLine + ex.Message.ToString());
            }
            return retObject;
        }

        /// <summary>
        /// Replaces the request rows for for_date and category_id, then creates or updates the
        /// production floor issue voucher for that day, marked with ref_no
        /// "AutoProcessIssueRequest". The voucher's lines come from each requested item's bill of
        /// materials. An item without a bill of materials is issued as itself.
        /// </summary>
        public ABServiceRetObject SaveProcessIssueRequest(string for_date, string category_id, List<AbProcessIssueRequestChildItemInfo> lstDetail)
        {
            if (lstDetail == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: " + lstDetail);
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "Error");
            try
            {
                // strMsg only receives the out message of the GetMisc calls and is not inspected
                // afterwards.
                string strMsg = "";
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject);
                if (extendedData == null) return retObject;
                if (FABDataService.IsSubscriptionExpired(extendedData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> lstSetInfo = new List<SetDataInfo>();
                // The same strWhere filter is used by the delete below and by the voucher lookup,
                // so both act on the same category.
                string strWhere = "";
                // When category_id converts to Guid.Empty, rows with a null category are matched
                // instead of a specific one.
                if (ABConvert.ToGuid(category_id) != Guid.Empty)
                {
                    strWhere += " and category_id = '" + category_id + "'";
                }
                else
                {
                    strWhere += " and category_id is null ";
                }

                // Clears the existing request rows for this date and category before the new rows
                // are queued.
                lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteProcessIssueRequest,
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.DateTime, for_date),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, strWhere)
                    ));

                foreach (AbProcessIssueRequestChildItemInfo itm in lstDetail)
                {
                    // Rows with produced_now equal to 0 are neither saved nor turned into voucher
                    // lines.
                    if (itm.produced_now != 0)
                    {
                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveProcessIssueRequest,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                            new QueryParamML(ParamTypeML.DateTime, for_date),
                            new QueryParamML(ParamTypeML.Guid, category_id),
                            new QueryParamML(ParamTypeML.Guid, itm.child_item.id),
                            new QueryParamML(ParamTypeML.Decimal, itm.qty),
                            new QueryParamML(ParamTypeML.Decimal, itm.produced_now)
                            ));
                    }
                }

                // A count of 1 means only the delete is queued. In that case the call returns
                // NoError without running SetData, so the old rows for that date stay in place and
                // no voucher is touched.
                if (lstSetInfo.Count <= 1)
                {
                    return new ABServiceRetObject(APIReturnCode.NoError, "");
                }

                // The voucher is built only after the request rows are saved, and any failure from
                // that save is returned as is.
                retObject = DataAccess.SetData(extendedData, lstSetInfo);
                if (retObject.ReturnCode != APIReturnCode.NoError)
                {
                    return retObject;
                }

                // The lookup compares the year, month and day of vdate separately, so any time
                // part of the stored date is ignored.
                DateTime dtAfterBgnBackDate = ABConvert.ToDateTimeFromString(for_date);

                // Finds an earlier automatic issue voucher for the same day and category, so that
                // calling again updates it instead of adding a second voucher.
                DataSet dsMiscUPF = FABDataService.GetMisc(extendedData, "select id "
                                                                          + " from tr_production_floor_material p "
                                                                          + " where p.enterprise_id = '" + extendedData.enterprise_id
                                                                          + "' and p.company_id = '" + extendedData.company_id
                                                                          + "' and vtype = " + (int)AbMenuMaster.ProductionFloorIssue
                                                                          + " and year(vdate) = " + dtAfterBgnBackDate.Year
                                                                          + " and month(vdate) = " + dtAfterBgnBackDate.Month
                                                                          + " and day(vdate) = " + dtAfterBgnBackDate.Day + " " + strWhere
                                                                          + " and ifnull(ref_no, '') = 'AutoProcessIssueRequest'"
                                                                         , DatabaseType.Online, out strMsg);

                AbIProductionFloorMaterial abUPFM = new AbIProductionFloorMaterial();
                bool isNew = true;
                // If no row is found, the voucher is new and gets a fresh id. Otherwise the first
                // row's id is reused and isNew is false, so the save becomes an update.
                if (AbValidateData.IsNotValidDataSet(dsMiscUPF))
                {
                    isNew = true;
                    abUPFM.id = Guid.NewGuid().ToString();
                }
                else
                {
                    isNew = false;
                    abUPFM.id = ABConvert.ToString(dsMiscUPF.Tables[0].Rows[0]["id"]);
                }
                abUPFM.vdate = for_date;
                abUPFM.ref_no = "AutoProcessIssueRequest";
                abUPFM.ref_date = for_date;
                abUPFM.category.id = category_id;
                // The issue location is the calling user's default_location_id.
                abUPFM.location.id = ServerStatic.GetUserDataAccess(extendedData, extendedData.user_id).default_location_id;

                // The company's first production floor row supplies production_floor.id. If there
                // is none, that id is left at the object's default.
                DataSet dsMiscTranser = FABDataService.GetMisc(extendedData, "select id from mst_production_floor where enterprise_id = '" + extendedData.enterprise_id + "' and company_id = '" + extendedData.company_id + "'", DatabaseType.Online, out strMsg);
                if (!AbValidateData.IsNotValidDataSet(dsMiscTranser))
                {
                    abUPFM.production_floor.id = ABConvert.ToString(dsMiscTranser.Tables[0].Rows[0]["id"]);
                }

                // A second pass over the same details with the same produced_now filter, this time
                // building the voucher lines from item and bill-of-materials data.
                foreach (AbProcessIssueRequestChildItemInfo itm in lstDetail)
                {
                    if (itm.produced_now != 0)
                    {
                        // The left outer join returns the item row even when it has no bill of
                        // materials; finish_item_id is then null, and the Select below finds
                        // nothing.
                        DataSet dsMiscItemDetail = FABDataService.GetMisc(extendedData, "select b.*, i.stock_unit_id "
                                                                + " from mst_item i "
                                                                + " left outer join tr_bom b on b.finish_item_id = i.id "
                                                                + " where i.enterprise_id = '" + extendedData.enterprise_id + "' "
                                                                + " and i.id = '" + EscapeQuotedSqlValue(itm.child_item.id) + "'"
                                                                , DatabaseType.Online, out strMsg);

                        // An item id that matches no mst_item row adds no voucher line at all.
                        if (!AbValidateData.IsNotValidDataSet(dsMiscItemDetail))
                        {
                            // Keeps only the bill-of-materials rows whose finished item is this
                            // child item. Each one becomes one raw-material line.
                            DataRow[] drFound = dsMiscItemDetail.Tables[0].Select("finish_item_id = '" + EscapeQuotedSqlValue(itm.child_item.id) + "'");
                            if (drFound != null && drFound.Length > 0)
                            {
                                foreach (DataRow dr in drFound)
                                {
                                    AbItemDetail abID = new AbItemDetail();
                                    // Five attribute slots are created up front so that indexes 0
                                    // to 4 below exist.
                                    abID.attribute_list = new List<AbIIDValue>() { new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue() };
                                    abID.item.id = ABConvert.ToString(dr["rm_item_id"]);
                                    abID.sub_item.id = ABConvert.ToString(dr["rm_sub_item_id"]);
                                    abID.unit.id = ABConvert.ToString(dr["rm_unit_id"]);
                                    // Scales the raw-material quantity per finished unit by the
                                    // amount produced. For example, rm_qty 2, finish_qty 4 and
                                    // produced_now 10 give 2 / 4 * 10 = 5. With a rate of 3, the
                                    // amount is then 15.
                                    abID.qty = (ABConvert.ToDouble(dr["rm_qty"]) / ABConvert.ToDouble(dr["finish_qty"])) * itm.produced_now;
                                    abID.rate = ABConvert.ToDouble(dr["rate"]);
                                    abID.amount = abID.qty * abID.rate;
                                    abID.print_description = ABConvert.ToString(dr["print_description"]);
                                    abID.attribute_list[0].id = ABConvert.ToString(dr["attribute1_id"]);
                                    abID.attribute_list[1].id = ABConvert.ToString(dr["attribute2_id"]);
                                    abID.attribute_list[2].id = ABConvert.ToString(dr["attribute3_id"]);
                                    abID.attribute_list[3].id = ABConvert.ToString(dr["attribute4_id"]);
                                    abID.attribute_list[4].id = ABConvert.ToString(dr["attribute5_id"]);
                                    abUPFM.item_detail.Add(abID);
                                }
                            }
                            else
                            {
                                // With no bill-of-materials rows, the child item is issued as
                                // itself, in its stock unit and with quantity produced_now. Rate
                                // and amount are not set.
                                AbItemDetail abID = new AbItemDetail();
                                DataRow dr = dsMiscItemDetail.Tables[0].Rows[0];
                                abID.item.id = itm.child_item.id;
                                abID.unit.id = ABConvert.ToString(dr["stock_unit_id"]);
                                abID.qty = itm.produced_now;
                                abUPFM.item_detail.Add(abID);
                            }
                        }
                    }
                }

                // The voucher is saved as a ProductionFloorIssue, and isNew chooses between insert
                // and update. The save's result is the call's result.
                retObject = FABDataService.SaveUpdate_ProductionFloorMaterial(extendedData, AbMenuMaster.ProductionFloorIssue, isNew, abUPFM);

                return retObject;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "API: SaveProcessIssueRequest" + Environment.NewLine + ex.Message.ToString());
            }
            return retObject;
        }
        
        /// <summary>
        /// For each voucher id of type VType, builds one UPDATE on the table that GetTableName
        /// returns. Only fields that were supplied are set: non-blank strings, a valid
        /// shipping_company_id, and shipping_charges other than -1. A second UPDATE writes the
        /// e-invoice response fields to tr_invoice_gsp_response. After a successful save, a
        /// notification is sent for each voucher whose main table was updated.
        /// </summary>
        public ABServiceRetObject UpdateLogistic(AbMenuMaster VType, List<AbIUpdateLogistic> lstDetail)
        {
            if (lstDetail == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input: " + lstDetail);
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "Error");
            string strMsg = "";
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject);
                if (extendedData == null) return retObject;
                if (FABDataService.IsSubscriptionExpired(extendedData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> lstSetInfo = new List<SetDataInfo>();
                string strTableName = FABUtilityService.GetTableName(VType);
                // lstBillId collects the vouchers that get a main-table update, for the
                // notifications after the save.
                List<string> lstBillId = new List<string>();
                // Each detail can queue up to three commands: the e-way cancel-date reset, the
                // voucher update and the e-invoice response update.
                foreach (AbIUpdateLogistic itm in lstDetail)
                {
                    string strUpdate = "";
                    bool isAdded = false;

                    // Each column clause ends with a comma; the last comma is cut off before the
                    // WHERE clause is added.
                    strUpdate = "Update " + strTableName + " set";
                    if (!string.IsNullOrWhiteSpace(itm.udf1)) { strUpdate += " udf1 = '" + EscapeQuotedSqlValue(itm.udf1) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.udf2)) { strUpdate += " udf2 = '" + EscapeQuotedSqlValue(itm.udf2) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.udf3)) { strUpdate += " udf3 = '" + EscapeQuotedSqlValue(itm.udf3) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.udf4)) { strUpdate += " udf4 = '" + EscapeQuotedSqlValue(itm.udf4) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.udf5)) { strUpdate += " udf5 = '" + EscapeQuotedSqlValue(itm.udf5) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.gstn_no)) { strUpdate += " party_gst_no = '" + EscapeQuotedSqlValue(itm.gstn_no) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.vehicle_no)) { strUpdate += " vehicle_no = '" + EscapeQuotedSqlValue(itm.vehicle_no) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.shipping_tracking_no)) { strUpdate += " shipping_tracking_no = '" + EscapeQuotedSqlValue(itm.shipping_tracking_no) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.shipping_date))
                    {
                        // MDB data mode writes dates as #MM/dd/yyyy# literals with the invariant
                        // culture. Otherwise dates are written as quoted 'yyyy-MM-dd' strings.
                        if (offlineparameters.isMDBDataModeforService())
                            strUpdate += " shipping_date = #" + ABConvert.ToDateTimeFromString(itm.shipping_date).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,";
                        else
                            strUpdate += " shipping_date = '" + ABConvert.ToDateTimeFromString(itm.shipping_date).ToString("yyyy-MM-dd") + "',";
                        isAdded = true;
                    }
                    // shipping_company_id is written unquoted-escaped, but only after IsValidGUID
                    // accepts it.
                    if (AbValidateData.IsValidGUID(itm.shipping_company_id)) { strUpdate += " shipping_company_id = '" + itm.shipping_company_id + "',"; isAdded = true; }
                    // -1 means leave the charge unchanged, so 0 is written as a real value. The
                    // number is placed straight into the SQL text without quotes.
                    if (itm.shipping_charges != -1) { strUpdate += " shipping_charges = " + itm.shipping_charges + ","; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.document_through)) { strUpdate += " document_through = '" + EscapeQuotedSqlValue(itm.document_through) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.eway_bill_no)) { strUpdate += " eway_bill_no = '" + EscapeQuotedSqlValue(itm.eway_bill_no) + "',"; isAdded = true; }
                    // A new e-way bill number typed in starts uncancelled (the cancel date kept was the earlier bill's), so it can be cancelled at the portal.
                    if (!string.IsNullOrWhiteSpace(itm.eway_bill_no)) lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery,
                        "update " + strTableName + " set eway_cancel_date = null where company_id = @1 and id = @2 and eway_bill_no <> @3"), new QueryParamML(ParamTypeML.Guid, extendedData.company_id), new QueryParamML(ParamTypeML.String, itm.id), new QueryParamML(ParamTypeML.String, itm.eway_bill_no)));
                    // eway_bill_date and eway_valid_upto follow the same two date formats as
                    // shipping_date.
                    if (!string.IsNullOrWhiteSpace(itm.eway_bill_date))
                    {
                        if (offlineparameters.isMDBDataModeforService())
                            strUpdate += " eway_bill_date = #" + ABConvert.ToDateTimeFromString(itm.eway_bill_date).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,";
                        else
                            strUpdate += " eway_bill_date = '" + ABConvert.ToDateTimeFromString(itm.eway_bill_date).ToString("yyyy-MM-dd") + "',";
                        isAdded = true;
                    }
                    if (!string.IsNullOrWhiteSpace(itm.eway_valid_upto))
                    {
                        if (offlineparameters.isMDBDataModeforService())
                            strUpdate += " eway_valid_upto = #" + ABConvert.ToDateTimeFromString(itm.eway_valid_upto).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,";
                        else
                            strUpdate += " eway_valid_upto = '" + ABConvert.ToDateTimeFromString(itm.eway_valid_upto).ToString("yyyy-MM-dd") + "',";
                        isAdded = true;
                    }
                    // If no column was supplied, no voucher update is queued and the id is not
                    // added to lstBillId, so no notification is sent for it.
                    if (isAdded)
                    {
                        // Drops the trailing comma. For example, "Update t set udf1 = 'a',"
                        // becomes "Update t set udf1 = 'a'", and then the WHERE clause is
                        // appended.
                        strUpdate = strUpdate.Remove(strUpdate.Length - 1);
                        strUpdate += " Where id = '" + EscapeQuotedSqlValue(itm.id) + "'"
                                   + " and enterprise_id = '" + extendedData.enterprise_id + "'"
                                   + " and company_id = '" + extendedData.company_id + "'";
                        lstBillId.Add(itm.id);

                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, strUpdate)
                            ));
                    }

                    // strUpdate and isAdded are reused for the e-invoice response statement, which
                    // is keyed on bill_id instead of id.
                    strUpdate = "Update tr_invoice_gsp_response set ";
                    isAdded = false;

                    if (!string.IsNullOrWhiteSpace(itm.irn)) { strUpdate += " Irn = '" + EscapeQuotedSqlValue(itm.irn) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.ack_no)) { strUpdate += " AckNo = '" + EscapeQuotedSqlValue(itm.ack_no) + "',"; isAdded = true; }
                    if (!string.IsNullOrWhiteSpace(itm.ack_date))
                    {
                        if (offlineparameters.isMDBDataModeforService())
                            strUpdate += " AckDt = #" + ABConvert.ToDateTimeFromString(itm.ack_date).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#,";
                        else
                            strUpdate += " AckDt = '" + ABConvert.ToDateTimeFromString(itm.ack_date).ToString("yyyy-MM-dd") + "',";
                        isAdded = true;
                    }
                    if (!string.IsNullOrWhiteSpace(itm.sign_qr_code)) { strUpdate += " SignedQRCode = '" + EscapeQuotedSqlValue(itm.sign_qr_code) + "',"; isAdded = true; }
                    if (isAdded)
                    {
                        // If no response row exists for this bill yet, one is inserted right away
                        // through ExecuteMisc, outside the queued list. This gives the queued
                        // UPDATE a row to change.
                        if (AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(extendedData, "select id from tr_invoice_gsp_response where bill_id = '" + EscapeQuotedSqlValue(itm.id) + "'"
                                                                                                  + " and enterprise_id = '" + extendedData.enterprise_id + "'"
                                                                                                  + " and company_id = '" + extendedData.company_id + "'", DatabaseType.Online, out strMsg)))
                        {
                            FABDataService.ExecuteMisc(extendedData, "insert into tr_invoice_gsp_response (id, updated_at, enterprise_id, company_id, bill_id) "
                                                                    + " values ('" + Guid.NewGuid() + "', now(), '" + extendedData.enterprise_id + "', '" + extendedData.company_id + "', '" + EscapeQuotedSqlValue(itm.id) + "') ");
                        }

                        // Same trailing-comma trim as the voucher update, before the WHERE clause
                        // on bill_id is added.
                        strUpdate = strUpdate.Remove(strUpdate.Length - 1);
                        strUpdate += " Where bill_id = '" + EscapeQuotedSqlValue(itm.id) + "'"
                                   + " and enterprise_id = '" + extendedData.enterprise_id + "'"
                                   + " and company_id = '" + extendedData.company_id + "'";
                        lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                new QueryParamML(ParamTypeML.ReplaceInQuery, strUpdate)
                            ));
                    }
                }

                // The list may hold only e-invoice or e-way reset commands; SetData still runs,
                // but lstBillId can be empty.
                if (lstSetInfo.Count > 0)
                {
                    retObject = DataAccess.SetData(extendedData, lstSetInfo);
                    if (retObject.ReturnCode != APIReturnCode.NoError)
                    {
                        return retObject;
                    }

                    // Notifications are sent only after SetData succeeds, once per entry in
                    // lstBillId. A voucher id that appears twice in lstDetail is notified twice.
                    foreach (string id in lstBillId)
                    {
                        // UseNewMailSystem decides between a voucher Update notification and the
                        // older voucher email/SMS path, which is called as a voucher edit.
                        if (ABEmailUtility.UseNewMailSystem)
                        {
                            ABNotificationUtility.SendVoucherNotification(extendedData, VType, id, ABDocumentEvent.Update);
                        }
                        else
                        {
                            ABEmailUtility.SendVoucherEmailSMS(extendedData, VType, id, ABCalledFrom.VoucherEdit, AbMenuMaster.EInvoice);
                        }
                    }

                }
                else
                {
                    retObject = new ABServiceRetObject(APIReturnCode.NoError, "");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                retObject = new ABServiceRetObject(APIReturnCode.UnDefinedError, "API: UpdateLogistic" + Environment.NewLine + ex.Message.ToString());
            }
            return retObject;
        }

        /// <summary>
        /// Prepares text to go inside a single-quoted SQL literal. Each ' is doubled. Outside MDB
        /// data mode each backslash is also doubled, because MySQL string literals treat backslash
        /// as an escape character. For example, O'Neil\A becomes O''Neil\\A. Null returns null,
        /// which the concatenating callers then place as an empty literal ''.
        /// </summary>
        private static string EscapeQuotedSqlValue(string value)
        {
            if (value == null) return null;
            string escaped = value.Replace("'", "''");
            return offlineparameters.isMDBDataModeforService() ? escaped : escaped.Replace("\\", "\\\\");
        }

        #endregion
    }
}
