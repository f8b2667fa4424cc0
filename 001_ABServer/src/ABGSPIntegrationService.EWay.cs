/*
 * Builds, downloads and cancels e-way bills through the TaxPro GSP integration layer, and reads
 * the stored integration setups for NepalCBMS and EasyEcom. CancelEWayBill takes its rows either
 * from the online database, for server calls that carry apiData, or from pipe-delimited strings
 * sent by a desktop caller. It then resolves a GSTIN, credentials and a token, sends one
 * cancellation request and, for server calls, writes the acknowledgement dates back. GetEWayBills
 * groups database rows by voucher id into header-plus-line inputs and hands them to the
 * integration layer, and DownloadEWayBillJson wraps that result as JSON with a timestamped file
 * name. IsIdList checks id lists before either method substitutes them into query text, and the
 * two GetSetup methods unwrap stored configuration JSON in three stages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using ABGeneral;
using Integration;
using Microsoft.CSharp.RuntimeBinder;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        #region "TaxPro"

        internal partial class TaxPro
        {
            #region "EWay"

            internal partial class EWay
            {
                #region "CancelEWayBill"

                /// <summary>
                /// Cancels a batch of e-way bills. A non-null apiData means a server call: bills
                /// are read by bill_ids, and lstEWayBillForLANRERIA is ignored. A null apiData
                /// means a desktop call: bill_ids is ignored and the list supplies the rows. Every
                /// failure returns an ERROR object carrying a message rather than throwing. On
                /// success, JsonDataTable holds dtStatus serialized after the integration call has
                /// used it.
                /// </summary>
                internal static ABServiceRetObject CancelEWayBill(APIExtendedData apiData, string bill_ids, List<string> lstEWayBillForLANRERIA, string eway_user_name, string eway_password)
                {
                    // Default result; on success only its JsonDataTable is filled before it goes
                    // through ReturnOK, and error paths return fresh objects instead.
                    var objABServiceRetObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
                    // Collects one update per successfully cancelled bill so that all of them are
                    // written in a single SetData call after every response has been read.
                    List<SetDataInfo> lstSetInfo = new List<SetDataInfo>();
                    // Starts empty and is handed to the integration call; whatever it holds
                    // afterwards becomes the returned JSON, even when some bills failed.
                    DataTable dtStatus = new DataTable();
                    DataSet dsSource = null;
                    try
                    {
                        #region "Get Data from back-end"

                        // Server path: the bills come from the online database, scoped by the
                        // caller's enterprise and company.
                        if (apiData != null)
                        {
                            // bill_ids is substituted into the query text, so each comma-separated
                            // piece must parse as a Guid after quotes are trimmed; a null list
                            // passes this check.
                            if (!IsIdList(bill_ids))
                            {
                                return new ABServiceRetObject(APIReturnCode.ERROR, "Invalid bill ids");
                            }

                            string strQueryId;
                            // strQueryId is an out value that carries an error text; a non-empty
                            // value means the read failed and dsSource is not used.
                            dsSource = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.CancelEWayBill, out strQueryId, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, bill_ids));

                            if (!String.IsNullOrWhiteSpace(strQueryId))
                            {
                                return new ABServiceRetObject(APIReturnCode.ERROR, strQueryId);
                            }
                        }
                        else
                        {
                            #region "Needed when desktop calls"

                            // Builds a table with the same column names the server query yields,
                            // so both paths feed the identical code below; eway_cancel_date is
                            // typed DateTime so that ABConvert.ToDateTime reads it later.
                            dsSource = new DataSet();
                            DataTable dt = new DataTable();
                            dt.Columns.Add("bill_id");
                            dt.Columns.Add("vno");
                            dt.Columns.Add("location_gst_no");
                            dt.Columns.Add("eway_bill_no");
                            dt.Columns.Add("eway_cancel_date", typeof(DateTime));

                            // lstEWayBillForLANRERIA is only read on this path and must not be null
                            // here. An empty list gives an empty table, which the empty check
                            // below rejects.
                            foreach (string strEWayBillJson in lstEWayBillForLANRERIA)
                            {
                                // Each entry is expected as
                                // bill_id|vno|location_gst_no|eway_bill_no|cancel date. An entry
                                // with fewer than five fields makes the indexing below throw, and
                                // the catch block turns that into an ERROR result for the whole
                                // batch.
                                string[] arrLANRERIA = strEWayBillJson.Split('|');

                                DataRow dr = dt.NewRow();
                                dr["bill_id"] = arrLANRERIA[0];
                                dr["vno"] = arrLANRERIA[1];
                                dr["location_gst_no"] = arrLANRERIA[2];
                                dr["eway_bill_no"] = arrLANRERIA[3];
                                dr["eway_cancel_date"] = ABConvert.ToDateTimeFromString(arrLANRERIA[4]);

                                dt.Rows.Add(dr);
                            }

                            // Added as Tables[0], which is the only table the rest of the method
                            // reads.
                            dsSource.Tables.Add(dt);

                            #endregion
                        }
												
                        // Applies to both paths, so a query that returns no rows and an empty
                        // desktop list end the same way, before any token is requested.
                        if (ABConvert.IsEmptyDataSet(dsSource))
                        {
                            return new ABServiceRetObject(APIReturnCode.ERROR, "No Eway bills to cancel");
                        }

                        #endregion

                        #region "Get UserGstin and GSP Token"
						
                        // The GSTIN comes from the first row only, so every bill in one call is
                        // sent under that single GSTIN. If a desktop caller supplies a user name,
                        // or the company is multi-location, the first row's location_gst_no is
                        // used; otherwise the company's vat_gst_no is used.
                        string userGstin = string.Empty;

                        if (apiData == null && !String.IsNullOrWhiteSpace(eway_user_name))
                        {
                            userGstin = ABConvert.ToString(dsSource.Tables[0].Rows[0]["location_gst_no"]);
                        }
                        else if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
                        {
                            userGstin = ABConvert.ToString(dsSource.Tables[0].Rows[0]["location_gst_no"]);
                        }
                        else
                        {
                            userGstin = ServerStatic.GetCompanyBasicSetup(apiData).vat_gst_no;
                        }
						
                        // Server calls that arrive without a user name look up the stored e-way
                        // credentials for the chosen GSTIN; explicit credentials passed by the
                        // caller are kept as given.
                        if (apiData != null && String.IsNullOrWhiteSpace(eway_user_name))
                        {
                            UserInfo objUserInfo = GetABUserInfo(apiData, userGstin);
                            eway_user_name = objUserInfo.UserName;
                            eway_password = objUserInfo.UserPassword;
                        }

                        // On success the token text travels in objToken.Message, which is copied
                        // into the input below; any non-success result is returned to the caller
                        // unchanged.
                        ABServiceRetObject objToken = GetToken(apiData, userGstin, eway_user_name, eway_password);
                        if (objToken.ReturnCode != APIReturnCode.SUCCESS)
                        {
                            return objToken;
                        }

                        #endregion

                        #region "Prepare input"

                        // One request carries the shared GSTIN, token and credentials, plus one
                        // detail entry per source row.
                        Integration.GSPIntegrationService.TaxPro.EWay.CancelEWayInput objCancelEWayInput = new Integration.GSPIntegrationService.TaxPro.EWay.CancelEWayInput();
                        objCancelEWayInput.userGstin = userGstin;
                        objCancelEWayInput.token = objToken.Message;
                        objCancelEWayInput.eway_user_name = eway_user_name;
                        objCancelEWayInput.eway_password = eway_password;

                        // The rows are copied only when the data set passes AbValidateData;
                        // otherwise the request goes out with no details.
                        if (!AbValidateData.IsNotValidDataSet(dsSource))
                        {
                            foreach (DataRow dr in dsSource.Tables[0].Rows)
                            {
                                Integration.GSPIntegrationService.TaxPro.EWay.CancelEWayInput.DetailInfo objDetailInfo = new Integration.GSPIntegrationService.TaxPro.EWay.CancelEWayInput.DetailInfo();
                                objDetailInfo.eway_bill_no = ABConvert.ToString(dr["eway_bill_no"]);
                                objDetailInfo.eway_cancel_date = ABConvert.ToDateTime(dr["eway_cancel_date"]);
                                objDetailInfo.vno = ABConvert.ToString(dr["vno"]);
                                // A query that returns an id column supplies vid from it. The
                                // desktop table has no such column, so there bill_id is used.
                                objDetailInfo.vid = ABConvert.ToString(dr.Table.Columns.Contains("id") ? dr["id"] : dr["bill_id"]);
                                objCancelEWayInput.detail.Add(objDetailInfo);
                            }
                        }

                        #endregion

                        #region "Call GSP"

                        // Single call for the whole batch; per-bill outcomes come back in
                        // JsonDataTable, and dtStatus is passed along with it.
                        IntegrationRetObject objIntegrationRetObject = Integration.GSPIntegrationService.TaxPro.EWay.CancelEWayBill(objCancelEWayInput, dtStatus);

                        // A null or failed integration result is converted into the service return
                        // shape, and no database update is made on that path.
                        if (objIntegrationRetObject == null || objIntegrationRetObject.ReturnCode != IntegrationReturnCode.SUCCESS)
                        {
                            return FABDataService.ReturnFromIntegration(objIntegrationRetObject);
                        }

                        #endregion

                        #region "Read JsonDataTable, if apiData available then update; then return json"

                        // Each response is matched back by its own bill_id, not by its position in
                        // the request. Only successful responses on the server path queue an
                        // update; desktop calls get the status JSON but nothing is written here.
                        foreach (Integration.GSPIntegrationService.EWayResponse objEWAYResponse in ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.EWayResponse>), objIntegrationRetObject.JsonDataTable) as List<Integration.GSPIntegrationService.EWayResponse>)
                        {
                            if (objEWAYResponse.Success && apiData != null)
                            {
                                // The acknowledgement date is converted from the response string.
                                // When the result equals DBMinimumDate, the current server time is
                                // stored instead, so a cancelled bill still gets a cancel date.
                                DateTime AckDt = ABConvert.ToDateTimeFrom_DDMMYYYY(objEWAYResponse.AckDt);

                                if (AckDt == ABConvert.DBMinimumDate)
                                {
                                    AckDt = DateTime.Now;
                                }

                                lstSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEWayCancelBillInfo,
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                    new QueryParamML(ParamTypeML.Guid, objEWAYResponse.bill_id),
                                                                    new QueryParamML(ParamTypeML.Date, AckDt)
                                                                    ));
                            }
                        }

                        // Skips the database call when no bill succeeded or on the desktop path.
                        // Entries exist only when apiData was non-null, so SetData never receives
                        // a null apiData from here.
                        if (lstSetInfo.Count > 0)
                        {
                            DataAccess.SetData(apiData, lstSetInfo);
                        }

                        // Serialized even when only some bills succeeded; the caller reads the
                        // per-bill status from this table.
                        objABServiceRetObject.JsonDataTable = ABConvert.DataTableToJSon(dtStatus);

                        return AbGeneralFunction.ReturnOK(objABServiceRetObject);

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Logged without apiData; the caller receives the method name and the
                        // exception message.
                        ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);

                        return new ABServiceRetObject(APIReturnCode.ERROR, "API: " + System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString()); ;
                    }
                }

                #endregion

                /// <summary>
                /// Returns false at the first piece that is non-empty after trimming and does not
                /// parse as a Guid. A null or empty string returns true, and empty pieces such as
                /// those in "a,,b" are skipped. Each piece is trimmed of whitespace, then of single
                /// or double quotes, then of whitespace again, so both '&lt;guid&gt;' and "
                /// &lt;guid&gt; " are accepted. By contrast, "1,2" returns false.
                /// </summary>
                private static bool IsIdList(string ids)
                {
                    if (ids == null)
                    {
                        return true;
                    }

                    foreach (string part in ids.Split(','))
                    {
                        string value = part.Trim().Trim('\'', '"').Trim();
                        Guid parsed;

                        if (value.Length > 0 && !Guid.TryParse(value, out parsed))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                /// <summary>
                /// Turns the selected vouchers into integration inputs and returns what the
                /// integration layer builds from them. It returns null in three cases: invalid ids
                /// or a query error, each with error_message set; no rows found, with error_message
                /// left empty; or an exception, with its message. vtype is read from the first row
                /// and reported back to the caller.
                /// </summary>
                internal static Integration.GSPIntegrationService.TaxPro.EWay.BillUploadMain GetEWayBills(APIExtendedData apiData, string voucher_ids, DataTable dtResult, out string error_message, out AbMenuMaster vtype)
                {
                    // Both out values are assigned first, so every return path, including the
                    // catch block, leaves them defined.
                    error_message = String.Empty;
                    vtype = default(AbMenuMaster);

                    try
                    {
                        #region "Prepare"

                        if (!IsIdList(voucher_ids))
                        {
                            error_message = "Invalid voucher ids";
                            return null;
                        }

                        string strQueryId;
                        // The query yields one row per item line, with the voucher's header
                        // columns repeated on each row. That is why the code below takes the
                        // header from one row and the details from all rows sharing the id.
                        DataSet dsSource = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DownloadEWayBillJson, out strQueryId, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                                                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                                                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_ids));

                        if (!String.IsNullOrWhiteSpace(strQueryId))
                        {
                            error_message = strQueryId;
                            return null;
                        }

                        // No rows is not reported as an error: the caller gets null with an empty
                        // error_message.
                        if (ABConvert.IsEmptyDataSet(dsSource))
                        {
                            return null;
                        }

                        List<Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInput> lstEWayDataInput = new List<Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInput>();
                        // The voucher type is taken from the first row and used for every voucher
                        // in the call, so mixed voucher types are classified by the first
                        // voucher's type. The branch-transfer address check further down is the
                        // exception, since it reads each header row's own vtype.
                        vtype = (AbMenuMaster)ABConvert.ToInt32(dsSource.Tables[0].Rows[0]["vtype"]);
                        DataSet dsReplaceItem = null;

                        // Material issues get a second query for replacement items. A result that
                        // fails validation is treated as no replacements, so later code only needs
                        // to test dsReplaceItem for null.
                        if (vtype == AbMenuMaster.materials_issues)
                        {
                            dsReplaceItem = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DownloadEWayBillJsonRMIss, out strQueryId, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                                                                                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                                                                                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_ids));

                            if (AbValidateData.IsNotValidDataSet(dsReplaceItem))
                            {
                                dsReplaceItem = null;
                            }
                        }
                        #endregion

                        #region "Collect Headers"

                        // Remembers the ids already built, so each voucher produces one input even
                        // though it spans several rows.
                        List<string> lstVoucher_IDValues = new List<string>();

                        // The three company setups are read once, before the loop, and shared by
                        // every voucher in the call.
                        AbICompanyGeneralSetup objAbICompanyGeneralSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                        AbICompanyBasicInformation objAbICompanyBasicInformation = ServerStatic.GetCompanyBasicSetup(apiData);
                        AbIInventorySetup objAbIInventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);

                        foreach (DataRow dr in dsSource.Tables[0].Rows)
                        {
                            string id = ABConvert.ToString(dr["id"]);

                            if (!lstVoucher_IDValues.Contains(id))
                            {
                                lstVoucher_IDValues.Add(id);

                                // Gathers all rows of this voucher; the first of them acts as the
                                // header row.
                                DataRow[] drItems = dsSource.Tables[0].Select("id = '" + id + "'");
                                DataRow[] drReplaceItems = null;

                                if (dsReplaceItem != null)
                                {
                                    // Replacement rows are matched to the voucher by the same id.
                                    drReplaceItems = dsReplaceItem.Tables[0].Select("id = '" + id + "'");
                                }

                                #region "Header"

                                DataRow drHead = drItems[0];

                                Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInput objEWayDataInput = new Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInput();
                                // Replacement item values are added to the header's bill_amount.
                                // For example, a bill_amount of 1000 with replacement rows of
                                // taxable 200 and 50 gives 1250.
                                double bill_amount = ABConvert.ToDouble(drHead["bill_amount"]);

                                if (drReplaceItems != null)
                                {
                                    foreach (var drReplaceItem in drReplaceItems)
                                    {
                                        bill_amount += ABConvert.ToDouble(drReplaceItem["taxable"]);
                                    }
                                }
                                objEWayDataInput.bill_amount = bill_amount;

                                // The cancel date and e-way bill number come from the loop row,
                                // which is the first row seen for this id, rather than from
                                // drHead.
                                objEWayDataInput.eway_cancel_date = ABConvert.ToDateTime(dr["eway_cancel_date"]);
                                objEWayDataInput.eway_bill_no = ABConvert.ToString(dr["eway_bill_no"]);

                                objEWayDataInput.vid = id;
                                objEWayDataInput.vno = ABConvert.ToString(dr["vno"]);
                                // location_name is set to the company name for every voucher,
                                // including multi-location companies.
                                objEWayDataInput.location_name = objAbICompanyBasicInformation.company_name;

                                // Multi-location companies take the origin GSTIN, address and
                                // state from the voucher's location columns. Other companies take
                                // them from the company setup, while the state code still comes
                                // from the row's company_state_code.
                                if (objAbICompanyGeneralSetup.is_multi_location)
                                {
                                    objEWayDataInput.location_gst_no = ABConvert.ToString(drHead["location_gst_no"]);
                                    objEWayDataInput.location_address = ABConvert.ToString(drHead["location_address"]);
                                    objEWayDataInput.location_city_name = ABConvert.ToString(drHead["location_city_name"]);
                                    objEWayDataInput.location_pin = ABConvert.ToInt32(drHead["location_pin"]);
                                    objEWayDataInput.location_state_code = ABConvert.ToInt32(drHead["location_state_code"]);
                                    objEWayDataInput.actual_from_state_code = ABConvert.ToInt32(drHead["location_state_code"]);
                                }
                                else
                                {
                                    objEWayDataInput.location_gst_no = objAbICompanyBasicInformation.vat_gst_no;
                                    objEWayDataInput.location_address = objAbICompanyBasicInformation.address.address;
                                    objEWayDataInput.location_city_name = objAbICompanyBasicInformation.address.city_name;
                                    objEWayDataInput.location_pin = ABConvert.ToInt32(objAbICompanyBasicInformation.address.pin);

                                    //Note: Default of company_state_code
                                    objEWayDataInput.location_state_code = ABConvert.ToInt32(drHead["company_state_code"]);
                                    objEWayDataInput.actual_from_state_code = ABConvert.ToInt32(drHead["company_state_code"]);
                                }

                                //Note: Dispatch From has priority
                                if (!String.IsNullOrWhiteSpace(ABConvert.ToString(drHead["dispfrom_address"])) && !String.IsNullOrWhiteSpace(ABConvert.ToString(drHead["dispfrom_state_name"])))
                                {
                                    objEWayDataInput.location_address = ABConvert.ToString(drHead["dispfrom_address"]);
                                    objEWayDataInput.location_city_name = ABConvert.ToString(drHead["dispfrom_city_name"]);
                                    objEWayDataInput.location_pin = ABConvert.ToInt32(drHead["dispfrom_pin"]);
                                    objEWayDataInput.actual_from_state_code = ABConvert.ToInt32(drHead["dispfrom_state_code"]);
                                }
                                
                                // Used below to choose both the sub-supply type and the document
                                // type.
                                AbSalesGSTType gsttype = (AbSalesGSTType)ABConvert.ToInt32(drHead["gst_type"]);

                                // The first matching branch wins, and the voucher type is tested
                                // before the GST type. A credit note marked as export therefore
                                // gets Sales_Return, and a sales bill gets Job_Work whenever the
                                // inventory flag treats dispatch as a challan.
                                if (vtype == AbMenuMaster.accounts_service_challan || vtype == AbMenuMaster.accounts_material_ind ||
                                    vtype == AbMenuMaster.materials_receipts_order)
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.others;
                                }
                                else if (vtype == AbMenuMaster.accounts_sales_bill || vtype == AbMenuMaster.retail_sales_bill)
                                {									
                                    if(objAbIInventorySetup.treat_dispatch_as_challan_for_eway)
                                    {
										objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Job_Work;
                                    }
                                    else
                                    {
                                        objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Supply;
                                    }
                                }
                                else if (vtype == AbMenuMaster.accounts_branch_transfer)
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.For_Own_Use;
                                }
                                else if (vtype == AbMenuMaster.accounts_creditnote)
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Sales_Return;
                                }
                                else if (gsttype == AbSalesGSTType.DeemedExport)
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Supply;
                                }
                                else if (gsttype == AbSalesGSTType.ExportWithOutPayment || gsttype == AbSalesGSTType.SEZUnit)
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Export;
                                }
                                else
                                {
                                    objEWayDataInput.subSupplyType = Integration.GSPIntegrationService.TaxPro.EWay.SubSupplyType.Supply;
                                }

                                // Assigns the document type by voucher type. A GST type of Export
                                // changes it to Bill_Of_Export only in the invoice branches; for
                                // example, an exporting purchase bill still gets Invoice. Voucher
                                // types not listed get Others.
                                switch (vtype)
                                {
                                    case AbMenuMaster.accounts_service_po:
                                    case AbMenuMaster.accounts_sales_return:
                                    case AbMenuMaster.materials_issues:
                                        objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Invoice;

                                        if (gsttype == AbSalesGSTType.Export)
                                        {
                                            objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Bill_Of_Export;
                                        }
                                        break;

                                    case AbMenuMaster.accounts_sales_bill:
                                    case AbMenuMaster.retail_sales_bill:
                                        {										
											// With the challan flag set, sales bills become
											// Delivery_Challan whatever their GST type, which
											// matches the Job_Work sub-supply type chosen above.
											if(objAbIInventorySetup.treat_dispatch_as_challan_for_eway)
											{
												objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Delivery_Challan;
											}
											else
											{
                                                objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Invoice;

                                                if (gsttype == AbSalesGSTType.Export)
                                                {
                                                    objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Bill_Of_Export;
                                                }
                                            }
                                     
                                    }
                                    break;

                                    case AbMenuMaster.accounts_branch_transfer:
                                    case AbMenuMaster.accounts_material_ind:
                                    case AbMenuMaster.materials_receipts_order:
                                        objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Delivery_Challan;
                                        break;

                                    case AbMenuMaster.accounts_purchase_bill:
                                        objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Invoice;
                                        break;

                                    case AbMenuMaster.accounts_debitnote:
                                    case AbMenuMaster.accounts_creditnote:
                                    case AbMenuMaster.accounts_purchase_return:
                                        objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Credit_Note;
                                        break;

                                    default:
                                        objEWayDataInput.docType = Integration.GSPIntegrationService.TaxPro.EWay.DocType.Others;
                                        break;
                                }

                                // The party GSTIN and name set here are the defaults that the
                                // shipping and branch-transfer blocks below may overwrite.
                                objEWayDataInput.vdate = ABConvert.ToDateTime(drHead["vdate"]);
                                objEWayDataInput.party_gst_no = ABConvert.ToString(drHead["party_gst_no"]);
                                objEWayDataInput.party_name = ABConvert.ToString(drHead["party_name"]);

                                // The destination address is chosen in order: voucher shipping
                                // address, then party shipping address, then billing address. Only
                                // the voucher shipping case also replaces the party GSTIN and
                                // name.
                                if (!String.IsNullOrWhiteSpace(ABConvert.ToString(drHead["voucher_shipping_state_name"])))
                                {
                                    objEWayDataInput.party_address1 = ABConvert.ToString(drHead["voucher_shipping_address"]);
                                    objEWayDataInput.party_pin = ABConvert.ToInt32(drHead["voucher_shipping_pin"]);
                                    objEWayDataInput.party_state_code = ABConvert.ToInt32(drHead["voucher_shipping_state_code"]);
                                    objEWayDataInput.actual_to_state_code = ABConvert.ToInt32(drHead["voucher_shipping_state_code"]);

                                    //Note: Overwrite Gstn and LegalName of Voucher ShippingAddress
                                    objEWayDataInput.party_gst_no = ABConvert.ToString(drHead["voucher_shipping_gstn"]);
                                    objEWayDataInput.party_name = ABConvert.ToString(drHead["voucher_shipping_legal_name"]);
                                }
                                else if (!String.IsNullOrWhiteSpace(ABConvert.ToString(drHead["party_shipping_state_name"])))
                                {
                                    objEWayDataInput.party_address1 = ABConvert.ToString(drHead["party_shipping_address"]);
                                    objEWayDataInput.party_pin = ABConvert.ToInt32(drHead["party_shipping_pin"]);
                                    objEWayDataInput.party_state_code = ABConvert.ToInt32(drHead["party_shipping_state_code"]);
                                    objEWayDataInput.actual_to_state_code = ABConvert.ToInt32(drHead["party_shipping_state_code"]);
                                }
                                else
                                {
                                    objEWayDataInput.party_address1 = ABConvert.ToString(drHead["billing_address"]);
                                    objEWayDataInput.party_pin = ABConvert.ToInt32(drHead["billing_pin"]);
                                    objEWayDataInput.party_state_code = ABConvert.ToInt32(drHead["party_billing_state_code"]);
                                    objEWayDataInput.actual_to_state_code = ABConvert.ToInt32(drHead["party_billing_state_code"]);
                                }

                                // Branch transfers replace the whole destination, including GSTIN
                                // and name, with the receiving branch, whichever address was
                                // chosen above. The check reads each row's own vtype, not the
                                // shared vtype.
                                if (ABConvert.ToInt32(drHead["vtype"]) == (int)AbMenuMaster.accounts_branch_transfer)
                                {
                                    objEWayDataInput.party_address1 = ABConvert.ToString(drHead["to_branch_address"]);
                                    objEWayDataInput.party_pin = ABConvert.ToInt32(drHead["to_branch_pin"]);
                                    objEWayDataInput.party_state_code = ABConvert.ToInt32(drHead["to_branch_state_code"]);
                                    objEWayDataInput.actual_to_state_code = ABConvert.ToInt32(drHead["to_branch_state_code"]);
                                    objEWayDataInput.party_gst_no = ABConvert.ToString(drHead["to_branch_gst_no"]);
                                    objEWayDataInput.party_name = ABConvert.ToString(drHead["to_branch_name"]);
                                }

                                // The country is chosen separately from the address: shipping
                                // country if present, otherwise billing country.
                                if (!String.IsNullOrWhiteSpace(ABConvert.ToString(drHead["party_shipping_country"])))
                                {
                                    objEWayDataInput.party_country = ABConvert.ToString(drHead["party_shipping_country"]);
                                }
                                else
                                {
                                    objEWayDataInput.party_country = ABConvert.ToString(drHead["billing_country"]);
                                }

                                objEWayDataInput.port_pin = ABConvert.ToInt32(drHead["port_pin"]);
                                objEWayDataInput.port_state_code = ABConvert.ToInt32(drHead["port_state_code"]);
                                objEWayDataInput.destination = ABConvert.ToString(drHead["destination"]);

                                // Maps the shipping mode to the transport mode; any other mode
                                // leaves trans_mode at the input object's default.
                                AbShippingMode shipmode = (AbShippingMode)ABConvert.ToInt32(drHead["shipping_mode"]);

                                if (shipmode == AbShippingMode.ByRoad)
                                {
                                    objEWayDataInput.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.Road;
                                }
                                else if (shipmode == AbShippingMode.ByRail)
                                {
                                    objEWayDataInput.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.Rail;
                                }
                                else if (shipmode == AbShippingMode.ByAir)
                                {
                                    objEWayDataInput.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.Air;
                                }
                                else if (shipmode == AbShippingMode.BySea)
                                {
                                    objEWayDataInput.trans_mode = Integration.GSPIntegrationService.TaxPro.EWay.TransMode.Ship;
                                }

                                // Transaction type follows which overrides are present: a voucher
                                // shipping state code and a dispatch-from state name give
                                // Combination, only the first gives Bill_To_Ship_To, only the
                                // second gives Bill_From_Dispatch_From, and neither gives Regular.
                                // These tests compare with "" instead of checking for blank
                                // values, and they read the shipping state code rather than the
                                // state name used at the address choice above.
                                if (ABConvert.ToString(drHead["voucher_shipping_state_code"]) != "" && ABConvert.ToString(drHead["dispfrom_state_name"]) != "")
                                {
                                    objEWayDataInput.trans_type = Integration.GSPIntegrationService.TaxPro.EWay.TransType.Combination;
                                }
                                else if (ABConvert.ToString(drHead["voucher_shipping_state_code"]) != "")
                                {
                                    objEWayDataInput.trans_type = Integration.GSPIntegrationService.TaxPro.EWay.TransType.Bill_To_Ship_To;
                                }
                                else if (ABConvert.ToString(drHead["dispfrom_state_name"]) != "")
                                {
                                    objEWayDataInput.trans_type = Integration.GSPIntegrationService.TaxPro.EWay.TransType.Bill_From_Dispatch_From;
                                }
                                else
                                {
                                    objEWayDataInput.trans_type = Integration.GSPIntegrationService.TaxPro.EWay.TransType.Regular;
                                }

                                // The transporter GSTIN is read from the transporter_id column,
                                // and the transport document number and date come from the
                                // shipping tracking fields.
                                objEWayDataInput.distance = ABConvert.ToInt32(drHead["distance"]);
                                objEWayDataInput.transporter_name = ABConvert.ToString(drHead["transporter_name"]);
                                objEWayDataInput.transporter_gstn = ABConvert.ToString(drHead["transporter_id"]);
                                objEWayDataInput.transporter_doc_no = ABConvert.ToString(drHead["shipping_tracking_no"]);
                                objEWayDataInput.transporter_doc_date = ABConvert.ToDateTime(drHead["shipping_date"]);
                                objEWayDataInput.vehicle_no = ABConvert.ToString(drHead["vehicle_no"]);

                                // One detail per row of the voucher, including the row used as the
                                // header.
                                foreach (DataRow dr1 in drItems)
                                {
                                    Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInputDetail objEWayDataInputDetail = new Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInputDetail();
                                    objEWayDataInputDetail.taxable = ABConvert.ToDouble(dr1["taxable"]);
                                    objEWayDataInputDetail.sequence = ABConvert.ToInt32(dr1["sequence"]);
                                    objEWayDataInputDetail.item_name = ABConvert.ToString(dr1["item_name"]);
                                    objEWayDataInputDetail.item_description = ABConvert.ToString(dr1["item_description"]);
                                    objEWayDataInputDetail.hsn_code = ABConvert.ToString(dr1["hsn_code"]);
                                    objEWayDataInputDetail.qty = ABConvert.ToDouble(dr1["qty"]);
                                    objEWayDataInputDetail.unit_name = ABConvert.ToString(dr1["unit_name"]);
                                    objEWayDataInputDetail.cgst_tax_amount = ABConvert.ToDouble(dr1["cgst_tax_amount"]);
                                    objEWayDataInputDetail.cgst_tax_rate = ABConvert.ToDouble(dr1["cgst_tax_rate"]);
                                    objEWayDataInputDetail.sgst_tax_amount = ABConvert.ToDouble(dr1["sgst_tax_amount"]);
                                    objEWayDataInputDetail.sgst_tax_rate = ABConvert.ToDouble(dr1["sgst_tax_rate"]);
                                    objEWayDataInputDetail.igst_tax_amount = ABConvert.ToDouble(dr1["igst_tax_amount"]);
                                    objEWayDataInputDetail.igst_tax_rate = ABConvert.ToDouble(dr1["igst_tax_rate"]);
                                    objEWayDataInputDetail.cess_amount = ABConvert.ToDouble(dr1["cess_amount"]);
                                    objEWayDataInputDetail.tax_amount = ABConvert.ToDouble(dr1["tax_amount"]);

                                    objEWayDataInput.detail.Add(objEWayDataInputDetail);
                                }

                                // Replacement items are appended after the voucher's own lines,
                                // matching the amounts already added to bill_amount.
                                if (drReplaceItems != null)
                                {
                                    foreach (var drReplaceItem in drReplaceItems)
                                    {
                                        Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInputDetail objEWayDataInputDetail = new Integration.GSPIntegrationService.TaxPro.EWay.EWayDataInputDetail();
                                        objEWayDataInputDetail.taxable = ABConvert.ToDouble(drReplaceItem["taxable"]);
                                        objEWayDataInputDetail.sequence = ABConvert.ToInt32(drReplaceItem["sequence"]);
                                        objEWayDataInputDetail.item_name = ABConvert.ToString(drReplaceItem["item_name"]);
                                        objEWayDataInputDetail.item_description = ABConvert.ToString(drReplaceItem["item_description"]);
                                        objEWayDataInputDetail.hsn_code = ABConvert.ToString(drReplaceItem["hsn_code"]);
                                        objEWayDataInputDetail.qty = ABConvert.ToDouble(drReplaceItem["qty"]);
                                        objEWayDataInputDetail.unit_name = ABConvert.ToString(drReplaceItem["unit_name"]);
                                        objEWayDataInputDetail.cgst_tax_amount = ABConvert.ToDouble(drReplaceItem["cgst_tax_amount"]);
                                        objEWayDataInputDetail.cgst_tax_rate = ABConvert.ToDouble(drReplaceItem["cgst_tax_rate"]);
                                        objEWayDataInputDetail.sgst_tax_amount = ABConvert.ToDouble(drReplaceItem["sgst_tax_amount"]);
                                        objEWayDataInputDetail.sgst_tax_rate = ABConvert.ToDouble(drReplaceItem["sgst_tax_rate"]);
                                        objEWayDataInputDetail.igst_tax_amount = ABConvert.ToDouble(drReplaceItem["igst_tax_amount"]);
                                        objEWayDataInputDetail.igst_tax_rate = ABConvert.ToDouble(drReplaceItem["igst_tax_rate"]);
                                        objEWayDataInputDetail.cess_amount = ABConvert.ToDouble(drReplaceItem["cess_amount"]);
                                        objEWayDataInputDetail.tax_amount = ABConvert.ToDouble(drReplaceItem["tax_amount"]);

                                        objEWayDataInput.detail.Add(objEWayDataInputDetail);
                                    }
                                }

                                #endregion

                                lstEWayDataInput.Add(objEWayDataInput);
                            }
                        }

                        #endregion
												
                        // All vouchers are sent in one call in Prod mode; the integration layer
                        // may set error_message through the ref parameter while still returning a
                        // result.
                        return Integration.GSPIntegrationService.TaxPro.EWay.GetEWayBills(lstEWayDataInput, dtResult, ProjectMode.Prod, ref error_message);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are not logged here; the caller receives null and the
                        // message.
                        error_message = ex.Message;
                        return null;
                    }
                }

                /// <summary>
                /// Builds the e-way bill upload JSON for the given vouchers and a timestamped file
                /// name to save it under. The result goes through ReturnOK even when GetEWayBills
                /// returns null, with any error text carried in Message.
                /// </summary>
                internal static ABServiceRetObject DownloadEWayBillJson(string voucher_ids)
                {
                    var objABServiceRetObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");

                    try
                    {
                        // The request context is resolved with the result object passed in. When
                        // no context comes back, that initial ERROR object is returned with
                        // whatever the call left in it.
                        APIExtendedData apiData = APIExtendedData.GetExtendedData(objABServiceRetObject);

                        if (apiData == null)
                        {
                            return objABServiceRetObject;
                        }

                        string strError = string.Empty;
                        // Filled only as GetEWayBills' dtResult argument; this method does not
                        // read it afterwards.
                        DataTable dt = new DataTable();
                        AbMenuMaster vtype = default(AbMenuMaster);

                        Integration.GSPIntegrationService.TaxPro.EWay.BillUploadMain objBillUploadMain =
                        ABGSPIntegrationService.TaxPro.EWay.GetEWayBills(apiData, voucher_ids, dt, out strError, out vtype);

                        #region "Prepare JSON"

                        // The key renames are plain text replacements over the whole JSON string,
                        // so they also change any matching text inside values.
                        objABServiceRetObject.JsonDataTable = ABConvert.ClassToJson(objBillUploadMain);
                        objABServiceRetObject.JsonDataTable = objABServiceRetObject.JsonDataTable.Replace("actFromStateCode", "actualFromStateCode");
                        objABServiceRetObject.JsonDataTable = objABServiceRetObject.JsonDataTable.Replace("actToStateCode", "actualToStateCode");

                        objABServiceRetObject.Message = strError;

                        string fileName = "EWayBill_";

                        DateTime dtNow = DateTime.Now;
                        // Produces EWayBill_ followed by the year, then month and day padded to
                        // two digits, an underscore, and hour, minute and second padded to two
                        // digits; for example, a time of 9:07:03 becomes 090703. The time is the
                        // server's local time.
                        fileName += dtNow.Year.ToString() + dtNow.Month.ToString("D2") + dtNow.Day.ToString("D2") + "_" + dtNow.Hour.ToString("D2") + dtNow.Minute.ToString("D2") + dtNow.Second.ToString("D2");
                        fileName += ".json";

                        // The suggested file name travels in IDValue, next to the JSON in
                        // JsonDataTable.
                        objABServiceRetObject.IDValue = fileName;

                        return AbGeneralFunction.ReturnOK(objABServiceRetObject);

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);

                        // Unlike CancelEWayBill, the method name is written as literal text in the
                        // message.
                        return new ABServiceRetObject(APIReturnCode.ERROR, "API: DownloadEWayBillJson" + Environment.NewLine + ex.Message.ToString());
                    }
                }
            }

            #endregion
        }

        #endregion
        #region "NEPALCBMS"

        internal class NepalCBMS
        {
            /// <summary>
            /// Unwraps the stored NepalCBMS configuration in three stages: fetch the config record,
            /// deserialize the response, then deserialize its config_value JSON into a Setup. Any
            /// stage that fails returns null with the same "Integration_Config not found" text, so
            /// callers cannot tell which stage failed.
            /// </summary>
            internal static NepalCBMSIntegration.Setup GetSetup(APIExtendedData apiData, out string strError)
            {
                strError = "";

                ABServiceRetObject objABServiceRetObject = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.NepalCBMS);

                if (objABServiceRetObject == null || objABServiceRetObject.ReturnCode != APIReturnCode.SUCCESS)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                AbIIntegrationConfigResponse objconfiginfo = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), objABServiceRetObject.JsonDataTable) as AbIIntegrationConfigResponse;

                if (objconfiginfo == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                NepalCBMSIntegration.Setup objSetupInfo = ABConvert.JsonToClass(typeof(NepalCBMSIntegration.Setup), objconfiginfo.config_value) as NepalCBMSIntegration.Setup;

                if (objSetupInfo == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                return objSetupInfo;

            }
        }
        #endregion
        #region "EasyEcom"

        internal class EasyEcom
        {
            /// <summary>
            /// Follows the same three-stage unwrap as the NepalCBMS setup, differing only in the
            /// integration type requested and the Setup type that config_value is deserialized
            /// into.
            /// </summary>
            internal static EasyEcomIntegration.Setup GetSetup(APIExtendedData apiData, out string strError)
            {
                strError = "";

                ABServiceRetObject objABServiceRetObject = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.EasyEcom);

                if (objABServiceRetObject == null || objABServiceRetObject.ReturnCode != APIReturnCode.SUCCESS)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                AbIIntegrationConfigResponse objconfiginfo = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), objABServiceRetObject.JsonDataTable) as AbIIntegrationConfigResponse;

                if (objconfiginfo == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                EasyEcomIntegration.Setup objSetupInfo = ABConvert.JsonToClass(typeof(EasyEcomIntegration.Setup), objconfiginfo.config_value) as EasyEcomIntegration.Setup;

                if (objSetupInfo == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                return objSetupInfo;

            }
        }
        #endregion
    }
}
