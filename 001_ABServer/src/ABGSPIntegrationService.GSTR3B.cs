/*
 * Builds a GSTR3B return from report data, uploads and files it through the integration layer, and
 * stores its figures; it also obtains e-invoice access tokens. GetData runs the TaxProGSTR3B
 * report for one GSTIN and period. It copies one summary row and two detail tables into a
 * GSTR3BData object, sends that to the integration layer and returns the save and offset parts as
 * JSON. UploadGSTR3B reuses that JSON, gets a token, uploads, logs the filing and stores the
 * figures. FileGSTR3B needs only a token before it asks for the period to be filed. A null apiData
 * marks a call that is not an API call, which changes where data and user names come from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;

using ABGeneral;
using Integration;
using static Integration.GSPIntegrationService;
using static Integration.GSPIntegrationService.TaxPro.GSTR3B;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            [DataContract]
            internal class GSTR3B
            {
                /// <summary>
                /// Returns SUCCESS with the save JSON in JsonDataTable and the offset JSON in
                /// JsonDataTableExtn. Otherwise it returns the report's failure, DATA_DOESNT_EXIST,
                /// or the integration layer's mapped error.
                /// </summary>
                internal static ABServiceRetObject GetData(APIExtendedData apiData, string gst_no, string from_date, string to_date)
                {
                    // The report is limited to the given period and GSTIN. The dates are passed on
                    // as the caller's strings, so their format must be one the report service
                    // accepts.
                    AbIReportFilter abRepFilter = new AbIReportFilter();
                    abRepFilter.period_from.applicable = true;
                    abRepFilter.period_from.value = from_date.ToString();
                    abRepFilter.period_to.applicable = true;
                    abRepFilter.period_to.value = to_date.ToString();
                    abRepFilter.gstin.applicable = true;
                    abRepFilter.gstin.value = gst_no;

                    APIExtendedData fy = apiData;
                    ABServiceRetObject retObj = FABReportService.GetReportData(fy, AbMenuMaster.TaxProGSTR3B.GetHashCode(), abRepFilter, false);
                    if (retObj.ReturnCode != APIReturnCode.SUCCESS)
                        return retObj;

                    // In offline mode the report hands back a DataTable object directly. Otherwise
                    // the main table arrives as JSON and is converted here.
                    DataTable dt = ABGeneral.offlineparameters.offlinemode ? retObj.objDataTable : ABConvert.JsonToDataTable(retObj.JsonDataTable);
                    // A null or empty main table stops the method before any column is read, since
                    // every later field comes from row 0.
                    if (dt == null || dt.Rows.Count <= 0)
                        return new ABServiceRetObject(APIReturnCode.DATA_DOESNT_EXIST, "Data does not exist with given criteria");

                    // The two extension tables feed the 3.2 and 6.1 lists. Either may be null, and
                    // each loop below is skipped in that case.
                    DataTable dtTxPrReIn = ABConvert.JsonToDataTable(retObj.JsonDataTableExtn);
                    DataTable dtTxPrReOf = ABConvert.JsonToDataTable(retObj.JsonDataTableExtn2);

                    // Only the first row is read. Any further rows in the main table are ignored.
                    DataRow dr = dt.Rows[0];

                    ABConvert.ToDateTimeFromString(to_date);

                    // fill gstr 3b data
                    GSTR3BData gstr3bData = new GSTR3BData();
                    gstr3bData.to_date = to_date;
                    gstr3bData.gst_no = gst_no;


                    // Each 3.1 line (A to E) takes five columns named with its prefix, such as
                    // _31A_Taxable and _31A_IGST. A missing column makes the DataRow indexer
                    // throw, and nothing here catches that.
                    gstr3bData._31A.taxable = ABConvert.ToDouble(dr["_31A_Taxable"]);
                    gstr3bData._31A.igst = ABConvert.ToDouble(dr["_31A_IGST"]);
                    gstr3bData._31A.cgst = ABConvert.ToDouble(dr["_31A_CGST"]);
                    gstr3bData._31A.sgst = ABConvert.ToDouble(dr["_31A_SGST"]);
                    gstr3bData._31A.cess = ABConvert.ToDouble(dr["_31A_Cess"]);

                    gstr3bData._31B.taxable = ABConvert.ToDouble(dr["_31B_Taxable"]);
                    gstr3bData._31B.igst = ABConvert.ToDouble(dr["_31B_IGST"]);
                    gstr3bData._31B.cgst = ABConvert.ToDouble(dr["_31B_CGST"]);
                    gstr3bData._31B.sgst = ABConvert.ToDouble(dr["_31B_SGST"]);
                    gstr3bData._31B.cess = ABConvert.ToDouble(dr["_31B_Cess"]);

                    gstr3bData._31C.taxable = ABConvert.ToDouble(dr["_31C_Taxable"]);
                    gstr3bData._31C.igst = ABConvert.ToDouble(dr["_31C_IGST"]);
                    gstr3bData._31C.cgst = ABConvert.ToDouble(dr["_31C_CGST"]);
                    gstr3bData._31C.sgst = ABConvert.ToDouble(dr["_31C_SGST"]);
                    gstr3bData._31C.cess = ABConvert.ToDouble(dr["_31C_Cess"]);

                    gstr3bData._31D.taxable = ABConvert.ToDouble(dr["_31D_Taxable"]);
                    gstr3bData._31D.igst = ABConvert.ToDouble(dr["_31D_IGST"]);
                    gstr3bData._31D.cgst = ABConvert.ToDouble(dr["_31D_CGST"]);
                    gstr3bData._31D.sgst = ABConvert.ToDouble(dr["_31D_SGST"]);
                    gstr3bData._31D.cess = ABConvert.ToDouble(dr["_31D_Cess"]);

                    gstr3bData._31E.taxable = ABConvert.ToDouble(dr["_31E_Taxable"]);
                    gstr3bData._31E.igst = ABConvert.ToDouble(dr["_31E_IGST"]);
                    gstr3bData._31E.cgst = ABConvert.ToDouble(dr["_31E_CGST"]);
                    gstr3bData._31E.sgst = ABConvert.ToDouble(dr["_31E_SGST"]);
                    gstr3bData._31E.cess = ABConvert.ToDouble(dr["_31E_Cess"]);

                    #region 3.2
                    if (dtTxPrReIn != null)
                    {
                        foreach (DataRow drNew in dtTxPrReIn.Rows)
                        {
                            GSTR3BInterSupplyDet gstr3BInterSupplyDet = new GSTR3BInterSupplyDet();
                            // Amounts are rounded to two decimals with Math.Round. For example, a
                            // taxable value of 1234.567 becomes 1234.57.
                            gstr3BInterSupplyDet.taxable = Math.Round(ABConvert.ToDouble(drNew["taxable"]), 2);
                            gstr3BInterSupplyDet.tax = Math.Round(ABConvert.ToDouble(drNew["tax_amount"]), 2);
                            // The state code is derived from the state name text by
                            // ABConvert.ToStateCode, not read from a code column.
                            gstr3BInterSupplyDet.state_code = ABConvert.ToStateCode(ABConvert.ToString(drNew["state_name"]));
                            // The nature text must match one of three exact strings to set
                            // supplies_mode_to. A row with any other text is still added, with
                            // supplies_mode_to left unassigned.
                            if (ABConvert.ToString(drNew["nature"]) == "Supplies made to Unregistered Person") {
                                gstr3BInterSupplyDet.supplies_mode_to = GSTR3BInterSupplyMadeTo.URP;
                            }else if (ABConvert.ToString(drNew["nature"]) == "Supplies made to Composition Taxable Person")
                            {
                                gstr3BInterSupplyDet.supplies_mode_to = GSTR3BInterSupplyMadeTo.CT;
                            }else if (ABConvert.ToString(drNew["nature"]) == "Supplies made to UIN Holders")
                            {
                                gstr3BInterSupplyDet.supplies_mode_to = GSTR3BInterSupplyMadeTo.UIN;
                            }
                            gstr3bData.InterSupplyDet.Add(gstr3BInterSupplyDet);
                        }
                    }
                    #endregion

                    gstr3bData._4A1.igst = ABConvert.ToDouble(dr["_4A1_IGST"]);
                    gstr3bData._4A1.cgst = ABConvert.ToDouble(dr["_4A1_CGST"]);
                    gstr3bData._4A1.sgst = ABConvert.ToDouble(dr["_4A1_SGST"]);
                    gstr3bData._4A1.cess = ABConvert.ToDouble(dr["_4A1_Cess"]);

                    gstr3bData._4A2.igst = ABConvert.ToDouble(dr["_4A2_IGST"]);
                    gstr3bData._4A2.cgst = ABConvert.ToDouble(dr["_4A2_CGST"]);
                    gstr3bData._4A2.sgst = ABConvert.ToDouble(dr["_4A2_SGST"]);
                    gstr3bData._4A2.cess = ABConvert.ToDouble(dr["_4A2_Cess"]);

                    gstr3bData._4A3.igst = ABConvert.ToDouble(dr["_4A3_IGST"]);
                    gstr3bData._4A3.cgst = ABConvert.ToDouble(dr["_4A3_CGST"]);
                    gstr3bData._4A3.sgst = ABConvert.ToDouble(dr["_4A3_SGST"]);
                    gstr3bData._4A3.cess = ABConvert.ToDouble(dr["_4A3_Cess"]);

                    gstr3bData._4A4.igst = ABConvert.ToDouble(dr["_4A4_IGST"]);
                    gstr3bData._4A4.cgst = ABConvert.ToDouble(dr["_4A4_CGST"]);
                    gstr3bData._4A4.sgst = ABConvert.ToDouble(dr["_4A4_SGST"]);
                    gstr3bData._4A4.cess = ABConvert.ToDouble(dr["_4A4_Cess"]);

                    gstr3bData._4A5.igst = ABConvert.ToDouble(dr["_4A5_IGST"]);
                    gstr3bData._4A5.cgst = ABConvert.ToDouble(dr["_4A5_CGST"]);
                    gstr3bData._4A5.sgst = ABConvert.ToDouble(dr["_4A5_SGST"]);
                    gstr3bData._4A5.cess = ABConvert.ToDouble(dr["_4A5_Cess"]);


                    // 4B1 and 4B2 follow the same four-column pattern, read from columns prefixed
                    // _4B1 and _4B2.
                    gstr3bData._4B1.igst = ABConvert.ToDouble(dr["_4B1_IGST"]);
                    gstr3bData._4B1.cgst = ABConvert.ToDouble(dr["_4B1_CGST"]);
                    gstr3bData._4B1.sgst = ABConvert.ToDouble(dr["_4B1_SGST"]);
                    gstr3bData._4B1.cess = ABConvert.ToDouble(dr["_4B1_Cess"]);

                    gstr3bData._4B2.igst = ABConvert.ToDouble(dr["_4B2_IGST"]);
                    gstr3bData._4B2.cgst = ABConvert.ToDouble(dr["_4B2_CGST"]);
                    gstr3bData._4B2.sgst = ABConvert.ToDouble(dr["_4B2_SGST"]);
                    gstr3bData._4B2.cess = ABConvert.ToDouble(dr["_4B2_Cess"]);


                    // 4C, 4D1 and 4D2 complete section 4. Their values are copied as stored,
                    // without the rounding used for 3.2.
                    gstr3bData._4C.igst = ABConvert.ToDouble(dr["_4C_IGST"]);
                    gstr3bData._4C.cgst = ABConvert.ToDouble(dr["_4C_CGST"]);
                    gstr3bData._4C.sgst = ABConvert.ToDouble(dr["_4C_SGST"]);
                    gstr3bData._4C.cess = ABConvert.ToDouble(dr["_4C_Cess"]);

                    gstr3bData._4D1.igst = ABConvert.ToDouble(dr["_4D1_IGST"]);
                    gstr3bData._4D1.cgst = ABConvert.ToDouble(dr["_4D1_CGST"]);
                    gstr3bData._4D1.sgst = ABConvert.ToDouble(dr["_4D1_SGST"]);
                    gstr3bData._4D1.cess = ABConvert.ToDouble(dr["_4D1_Cess"]);

                    gstr3bData._4D2.igst = ABConvert.ToDouble(dr["_4D2_IGST"]);
                    gstr3bData._4D2.cgst = ABConvert.ToDouble(dr["_4D2_CGST"]);
                    gstr3bData._4D2.sgst = ABConvert.ToDouble(dr["_4D2_SGST"]);
                    gstr3bData._4D2.cess = ABConvert.ToDouble(dr["_4D2_Cess"]);

                    // Section 5 holds four single values, split into inter-state and intra-state,
                    // rather than objects with tax heads.
                    gstr3bData._5A_InterState = ABConvert.ToDouble(dr["_5A_InterState"]);
                    gstr3bData._5A_IntraState = ABConvert.ToDouble(dr["_5A_IntraState"]);
                    gstr3bData._5B_InterState = ABConvert.ToDouble(dr["_5B_InterState"]);
                    gstr3bData._5B_IntraState = ABConvert.ToDouble(dr["_5B_IntraState"]);

                    #region 6.1
                    if (dtTxPrReOf != null)
                    {
                        foreach (DataRow drNew in dtTxPrReOf.Rows)
                        {
                            // One offset entry is added per row of the second extension table, in
                            // table order. The transaction type text comes from its Description
                            // column.
                            GSTR3BOffSetDet gstr3BOffSetDet = new GSTR3BOffSetDet();
                            gstr3BOffSetDet.trans_typ = ABConvert.ToString(drNew["Description"]);
                            gstr3BOffSetDet.paid_in_cash = ABConvert.ToDouble(drNew["paid_in_cash"]);
                            gstr3BOffSetDet.interest = ABConvert.ToDouble(drNew["interest"]);
                            gstr3BOffSetDet.itc_integrated_tax = ABConvert.ToDouble(drNew["itc_integrated_tax"]);
                            gstr3BOffSetDet.itc_central_tax = ABConvert.ToDouble(drNew["itc_central_tax"]);
                            gstr3BOffSetDet.itc_state_tax = ABConvert.ToDouble(drNew["itc_state_tax"]);
                            gstr3BOffSetDet.late_fee = ABConvert.ToDouble(drNew["late_fee"]);
                            gstr3BOffSetDet.itc_cess = ABConvert.ToDouble(drNew["itc_cess"]);
                            gstr3bData.offset_detail.Add(gstr3BOffSetDet);
                        }
                    }

                    #endregion

                    // The filled GSTR3BData is sent to the integration layer. A null result or any
                    // code other than SUCCESS is mapped into a service return object and ends the
                    // method.
                    IntegrationRetObject retObjGSTIntegration = GSPIntegrationService.TaxPro.GSTR3B.GetData(gstr3bData);
                    if (retObjGSTIntegration == null || retObjGSTIntegration.ReturnCode != IntegrationReturnCode.SUCCESS)
                        return FABDataService.ReturnFromIntegration(retObjGSTIntegration);

                    // The integration Message is expected to hold JSON for GSTR3BOutput. Its
                    // data_save and data_off parts are re-serialized separately so callers can use
                    // each on its own.
                    GSTR3BOutput output = ABConvert.JsonToClass(typeof(GSTR3BOutput), retObjGSTIntegration.Message) as GSTR3BOutput;
                    retObj = new ABServiceRetObject(APIReturnCode.SUCCESS, "");
                    retObj.JsonDataTable = ABConvert.ClassToJson(output.data_save);
                    retObj.JsonDataTableExtn = ABConvert.ClassToJson(output.data_off);

                    return retObj;
                }
                /// <summary>
                /// For API calls (apiData not null), the save JSON comes from GetData. Otherwise
                /// the caller supplies json_data_save and json_data_off, and json_data_off is
                /// carried along but not uploaded.
                /// </summary>
                internal static ABServiceRetObject UploadGSTR3B(APIExtendedData apiData, string gst_no, string from_date, string to_date, string otp, string gstn_user_name = "", string json_data_save ="", string json_data_off = "")
                {                  
                    ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.SUCCESS, "");

                    if (apiData != null)
                    {
                        retObj = GetData(apiData, gst_no, from_date, to_date);
                    }
                    else
                    {
                        retObj.JsonDataTable = json_data_save;
                        retObj.JsonDataTableExtn = json_data_off;                       
                    }                    
                   
                    // After this point retObj.JsonDataTable is the save JSON used for the upload,
                    // the filing log and the figures.
                    if (retObj == null)
                        return new ABServiceRetObject(APIReturnCode.TAXPRO_B2C_UPLOAD_ERR, "Unable to get data to save GSTR3B ");
                    if (retObj.ReturnCode != APIReturnCode.SUCCESS)
                        return retObj;

                    if (apiData != null) // if API call
                    {
                        // A blank GSTN user name is filled from the stored user info, but only for
                        // API calls. Non-API callers must pass it themselves.
                        if (string.IsNullOrWhiteSpace(gstn_user_name))
                            gstn_user_name = GetABUserInfo(apiData, gst_no).GSTNUserName;
                    }
                    
                    // The token arrives in serverRetObj.Message and is passed to the upload. A
                    // failed token request returns before anything is uploaded.
                    ABServiceRetObject serverRetObj = GetToken(apiData, gst_no, otp, gstn_user_name);
                    if (serverRetObj.ReturnCode != APIReturnCode.SUCCESS)
                        return serverRetObj;
                    
                    // Only the save JSON is uploaded, together with the token, the to_date, the
                    // OTP and the user name.
                    IntegrationRetObject retObjGSTIntegration = GSPIntegrationService.TaxPro.GSTR3B.UploadGSTR3B(gst_no, serverRetObj.Message,retObj.JsonDataTable , to_date, otp, gstn_user_name);
                    
                    if (retObjGSTIntegration == null || retObjGSTIntegration.ReturnCode != IntegrationReturnCode.SUCCESS)
                        return FABDataService.ReturnFromIntegration(retObjGSTIntegration);

                    // The filing log is written after every successful upload, API call or not,
                    // and records both period dates as DateTime values.
                    SaveGSTRFilingLog(apiData, GSTRFilingType.GSTR3B, gst_no, ABConvert.ToDateTimeFromString(from_date), ABConvert.ToDateTimeFromString(to_date),retObj.JsonDataTable);

                    if (apiData != null)
                    {
                        // Only the GSTIN and dates are set here. UpdateReturnFileClass is then
                        // handed the uploaded JSON and this object before the figures are stored.
                        GSTRReturnFileFigure figure = new GSTRReturnFileFigure();
                        figure.gstn = gst_no;
                        figure.from_date = from_date;
                        figure.to_date = to_date;
                        GSPIntegrationService.TaxPro.GSTR3B.UpdateReturnFileClass(retObj.JsonDataTable, figure);                        
                        ABServiceRetObject figureRetObj = SaveGSTRReturnFileFigure(apiData, figure);
                        // If saving the figures fails, the method returns that failure, or a
                        // generic GSP error when the result is null, even though the upload itself
                        // already succeeded.
                        if (figureRetObj == null || figureRetObj.ReturnCode != APIReturnCode.SUCCESS)
                            return figureRetObj ?? new ABServiceRetObject(APIReturnCode.SAVING_DOCUMENT_GST_GSP_ERR, "Unable to save GSTR3B return figures");
                    }

                    return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
                }

                /// <summary>
                /// Replaces the stored figures for one enterprise, company, GSTIN and month. It
                /// queues a delete and an insert and runs both through a single DataAccess.SetData
                /// call.
                /// </summary>
                internal static ABServiceRetObject SaveGSTRReturnFileFigure(APIExtendedData apiData, GSTRReturnFileFigure info)
                {
                    if (info == null) return new ABServiceRetObject(APIReturnCode.INVALID_ARGUMENTS, "Invalid Input : info");
                    ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.SAVING_DOCUMENT_GST_GSP_ERR, "Error");

                    try
                    {
                        List<SetDataInfo> queries = new List<SetDataInfo>();

                        // The month and year of the row come from to_date alone. For example, a
                        // to_date in the third month of a year gives Month 3 and that year.
                        DateTime dt = ABConvert.ToDateTimeFromString(info.to_date);

                        // The delete takes year before month, while the insert below takes month
                        // before year. Each order must match its own query.
                        queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteGSTReturnFileFigure,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.String, info.gstn),
                            new QueryParamML(ParamTypeML.Int, dt.Year),
                            new QueryParamML(ParamTypeML.Int, dt.Month)));

                        // Taxable totals add the three output kinds. For example, registered 1000,
                        // zero-rated 200 and nil 50 give 1250.
                        double taxable_totals = info.output_taxable_register + info.output_taxable_zero_rate + info.output_taxable_nil;
                        // The output tax total includes cess, and cess_totals repeats output_cess
                        // on its own.
                        double tax_amount_totals = info.output_igst + info.output_cgst + info.output_sgst + info.output_cess;
                        double cess_totals = info.output_cess;

                        // Input taxable totals add the taxable amounts of imported goods, imported
                        // services, reverse-charge inputs and other inputs.
                        double input_taxable_totals = info.input_import_goods_taxable + info.input_import_service_taxable + info.input_rev_taxable + info.other_input_taxable;
                        double input_tax_amount_totals = info.input_import_goods_igst + info.input_import_service_igst + info.input_rev_igst + info.input_rev_cgst + info.input_rev_sgst + 
                            info.input_rev_cess + info.other_input_igst + info.other_input_cgst + info.other_input_sgst + info.other_input_cess;

                        // This cess figure adds output, other-input and reverse-charge cess. For
                        // example, 10, 4 and 1 give 15.
                        double gst_edit_cess_total = info.output_cess + info.other_input_cess + info.input_rev_cess;

                        // Each insert gets a new Guid and the current local time. The GSTIN
                        // parameter carries a size of 45.
                        queries.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveGSTReturnFileFigure,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, System.DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.String, info.gstn, 45),
                            new QueryParamML(ParamTypeML.Int, dt.Month),
                            new QueryParamML(ParamTypeML.Int, dt.Year),

                            new QueryParamML(ParamTypeML.Decimal, info.output_taxable_register),
                            new QueryParamML(ParamTypeML.Decimal, info.output_taxable_zero_rate),
                            new QueryParamML(ParamTypeML.Decimal, info.output_taxable_nil),
                            new QueryParamML(ParamTypeML.Decimal, info.output_igst),
                            new QueryParamML(ParamTypeML.Decimal, info.output_cgst),
                            new QueryParamML(ParamTypeML.Decimal, info.output_sgst),
                            new QueryParamML(ParamTypeML.Decimal, info.output_cess),

                            new QueryParamML(ParamTypeML.Decimal, info.input_import_goods_taxable),
                            new QueryParamML(ParamTypeML.Decimal, info.input_import_goods_igst),
                            new QueryParamML(ParamTypeML.Decimal, info.input_import_service_taxable),
                            new QueryParamML(ParamTypeML.Decimal, info.input_import_service_igst),
                            new QueryParamML(ParamTypeML.Decimal, info.input_rev_taxable),
                            new QueryParamML(ParamTypeML.Decimal, info.input_rev_igst),
                            new QueryParamML(ParamTypeML.Decimal, info.input_rev_cgst),
                            new QueryParamML(ParamTypeML.Decimal, info.input_rev_sgst),
                            new QueryParamML(ParamTypeML.Decimal, info.input_rev_cess),

                            new QueryParamML(ParamTypeML.Decimal, info.other_input_taxable),
                            new QueryParamML(ParamTypeML.Decimal, info.other_input_igst),
                            new QueryParamML(ParamTypeML.Decimal, info.other_input_cgst),
                            new QueryParamML(ParamTypeML.Decimal, info.other_input_sgst),
                            new QueryParamML(ParamTypeML.Decimal, info.other_input_cess),

                            new QueryParamML(ParamTypeML.Decimal, taxable_totals),
                            new QueryParamML(ParamTypeML.Decimal, tax_amount_totals),
                            new QueryParamML(ParamTypeML.Decimal, input_taxable_totals),
                            new QueryParamML(ParamTypeML.Decimal, input_tax_amount_totals),
                            new QueryParamML(ParamTypeML.Decimal, cess_totals),

                            new QueryParamML(ParamTypeML.Decimal, gst_edit_cess_total)));
                        // SetData's result is returned as is, so a database failure reported there
                        // reaches the caller unchanged.
                        return DataAccess.SetData(apiData, queries);

                      
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one thrown while building the queries, is
                        // logged and turned into SAVING_DOCUMENT_GST_GSP_ERR with the exception
                        // message appended.
                        ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                        return new ABServiceRetObject(APIReturnCode.SAVING_DOCUMENT_GST_GSP_ERR, "API: SaveGSTRReturnFileFigure" + Environment.NewLine + ex.Message.ToString());
                    }
                }

                /// <summary>
                /// Files an already uploaded GSTR3B for the period. No report data is read, and
                /// nothing is logged or saved here.
                /// </summary>
                internal static ABServiceRetObject FileGSTR3B(APIExtendedData apiData, string gst_no, string from_date, string to_date, string otp, string gstn_user_name = "")
                {
                    if (apiData != null)
                    {
                        // As in UploadGSTR3B, a blank user name is looked up only for API calls.
                        if (string.IsNullOrWhiteSpace(gstn_user_name))
                            gstn_user_name = GetABUserInfo(apiData, gst_no).GSTNUserName;
                    }

                    // The token from GetToken is carried in Message and passed to the filing call.
                    // A failure returns before the integration layer is called.
                    ABServiceRetObject serverRetObj = GetToken(apiData, gst_no, otp, gstn_user_name);
                    if (serverRetObj.ReturnCode != APIReturnCode.SUCCESS)
                        return serverRetObj;



                    IntegrationRetObject retObjGSTIntegration = GSPIntegrationService.TaxPro.GSTR3B.FileGSTR3B(gst_no, serverRetObj.Message, from_date, to_date, otp, gstn_user_name);

                    // Every integration result, success or failure, is mapped by
                    // ReturnFromIntegration, which also receives any null result.
                    return FABDataService.ReturnFromIntegration(retObjGSTIntegration);
                }
            }
            [DataContract]
            internal partial class EInvoice
            {
                /// <summary>
                /// Returns the e-invoice access token in Message, taking it from the per-GSTIN
                /// cache under the "einv" key when one is stored. Otherwise it requests a new token
                /// and caches it.
                /// </summary>
                private static ABServiceRetObject GetToken(APIExtendedData apiData, string user_gstin, string einv_user_name, string einv_password)
                {
                    // A blank or missing cached token forces a new request. A non-blank token is
                    // returned without any check of its age.
                    string tokenAccess = ServerLocalStaticData.GetTaxProAccessToken(user_gstin, "einv");
                    if (string.IsNullOrWhiteSpace(tokenAccess))
                    {
                        if (apiData != null) // if API call
                        {
                            // When an API call gives no user name, both the user name and password
                            // are replaced from the stored user info, so any password passed in is
                            // ignored.
                            if (string.IsNullOrWhiteSpace(einv_user_name))
                            {
                                UserInfo userInfo = GetABUserInfo(apiData, user_gstin);
                                einv_user_name = userInfo.UserName;
                                einv_password = userInfo.UserPassword;
                            }
                        }


                        // Non-API callers must supply both credentials, since nothing is looked up
                        // for them.
                        IntegrationRetObject retObjGSTIntegration = GSPIntegrationService.TaxPro.EInvoice.GetToken(user_gstin, einv_user_name, einv_password);

                        if (retObjGSTIntegration == null || retObjGSTIntegration.ReturnCode != IntegrationReturnCode.SUCCESS)
                            return FABDataService.ReturnFromIntegration(retObjGSTIntegration);

                        // The token is cached only after a successful request. A failed request
                        // leaves the cache empty, so the next call tries again.
                        tokenAccess = retObjGSTIntegration.Message;
                        ServerLocalStaticData.SetTaxProAccessToken(user_gstin, "einv", tokenAccess);
                    }

                    // The cached and the newly fetched paths both end here, returning SUCCESS with
                    // the token as the message.
                    return new ABServiceRetObject(APIReturnCode.SUCCESS, tokenAccess);
                }
            }
        }
    }
}
