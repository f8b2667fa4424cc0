/*
 * Serves sales and stock reports for one enterprise as JSON tables. Each method checks the API key
 * and that the enterprise ID is a GUID, then resolves the enterprise's database name and runs a
 * named query through DataAccess.GetData. The result is the query's error text, an OK result
 * saying no data exists, or the first table serialised to JSON. The sales method also expands each
 * row holding up to three serial values into one row per serial with quantity 1, splitting its
 * amounts evenly. The stock method first looks up a parent company ID and passes it to its query;
 * in both methods any exception is logged and returned as a retrieval error naming the method.
 */
using System;
using System.Data;
using System.Reflection;
using ABGeneral;
using System.Collections.Generic;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// The key and enterprise checks run before the try block, and each failing check returns
        /// ABInvalidData with a message naming the bad input.
        /// </summary>
        public ABServiceRetObject GetSalesMIFormat(string FromDate, string ToDate, string EnterpriseID, string APIKey)
        {
            // retObj starts as an error result and is only returned after the JSON is filled in
            // and it is passed through ReturnOK at the end.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            //Check APIKey
            Guid APIKeyGuid = ABConvert.ToGuid(APIKey);
            if (APIKeyGuid.ToString().Trim().ToUpper() != "API-KEY-PLACEHOLDER")
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : APIKey");
            }

            if (!AbValidateData.IsValidGUID(EnterpriseID))
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : EnterpriseID");
            }

            //Get Its DB
            try
            {
                
                APIExtendedData extended_data = new APIExtendedData();
                extended_data.enterprise_id = EnterpriseID;                
                // The database name is resolved from the enterprise ID and stored on extended_data
                // before that object is handed to the query.
                extended_data.db_name = FABDataService.GetDBName(extended_data, EnterpriseID);                

                string sError = string.Empty;
                // FromDate and ToDate are each passed twice, first as DateTime and then as Date
                // parameters, in this order.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetSalesMIFormat, out sError,                    
                       new QueryParamML(ParamTypeML.Guid, EnterpriseID),
                        new QueryParamML(ParamTypeML.DateTime, FromDate),
                        new QueryParamML(ParamTypeML.DateTime, ToDate),
                        new QueryParamML(ParamTypeML.Date, FromDate),
                        new QueryParamML(ParamTypeML.Date, ToDate)
                    );

                // A non-blank error text from the query is returned as it is, even if rows came
                // back.
                if (!string.IsNullOrWhiteSpace(sError))
                {
                    return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, sError);
                }
                // An empty result still counts as ABOK, with the message "Data Not Exist" and no
                // JSON.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.ABOK, "Data Not Exist");
                }

                List<DataRow> ro_rows = new List<DataRow>();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                                        
                    // Each of the three value columns may hold one serial; blank or whitespace
                    // ones are skipped, so values holds zero to three entries in column order.
                    string v1 = ABConvert.ToString(dr["value_1"]);
                    string v2 = ABConvert.ToString(dr["value_2"]);
                    string v3 = ABConvert.ToString(dr["value_3"]);
                    List<string> values = new List<string>();
                    if (!String.IsNullOrWhiteSpace(v1)) { values.Add(v1); }
                    if (!String.IsNullOrWhiteSpace(v2)) { values.Add(v2); }
                    if (!String.IsNullOrWhiteSpace(v3)) { values.Add(v3); }                    

                    // With no serials the row keeps its qty and amounts as the query returned
                    // them, and only the flag is set to "N".
                    if (values.Count == 0)
                    {
                        dr["Mult_detail_Flag"] = "N";
                    }
                    else
                    {
                        // The source row becomes the first serial's row with qty 1 and value_1 set
                        // to the first non-blank value; for example, v1 blank, v2 "A" and v3 "B"
                        // puts "A" here.
                        dr["Mult_detail_Flag"] = "Y";
                        dr["qty"] = 1;

                        dr["value_1"] = values[0];

                        // Amounts are split evenly across the serial rows. For example, three
                        // serials with taxable 300 gives taxable 100 on each of the three rows.
                        dr["cgst_tax_amount"] = ABConvert.ToDouble(dr["cgst_tax_amount"]) / values.Count;
                        dr["sgst_tax_amount"] = ABConvert.ToDouble(dr["sgst_tax_amount"]) / values.Count;
                        dr["igst_tax_amount"] = ABConvert.ToDouble(dr["igst_tax_amount"]) / values.Count;
                        dr["taxable"] = ABConvert.ToDouble(dr["taxable"]) / values.Count;
                        dr["discount"] = ABConvert.ToDouble(dr["discount"]) / values.Count;

                        if (values.Count > 1)
                        {
                            // Each further serial gets a copy of the source row, made after its
                            // amounts were divided, so every copy carries the same share; in the
                            // example above, "B" gets its own row.
                            for (int i = 1; i < values.Count; i++)
                            {                                
                                DataRow drNew = ds.Tables[0].NewRow();
                                drNew.ItemArray = dr.ItemArray;

                                drNew["Mult_detail_Flag"] = "Y";
                                drNew["qty"]              = 1;

                                drNew["value_1"] = values[i];

                                drNew["cgst_tax_amount"] = ABConvert.ToDouble(dr["cgst_tax_amount"]);
                                drNew["sgst_tax_amount"] = ABConvert.ToDouble(dr["sgst_tax_amount"]);
                                drNew["igst_tax_amount"] = ABConvert.ToDouble(dr["igst_tax_amount"]);
                                drNew["taxable"] = ABConvert.ToDouble(dr["taxable"]);
                                drNew["discount"] = ABConvert.ToDouble(dr["discount"]);

                                // New rows are collected and added after the loop, because adding
                                // to Rows while the foreach enumerates it would throw for a
                                // modified collection.
                                ro_rows.Add(drNew);
                            }
                        }
                    }

                }

                if (ro_rows.Count > 0)
                {
                    foreach (DataRow drNew in ro_rows )
                    {
                        ds.Tables[0].Rows.Add(drNew);
                    }
                }

                // Sorting by Sale_Date, RetailerInvNo, id and sequence puts the appended copies,
                // which share these values with their source row, back beside it in the output.
                DataTable dtReturn = ABConvert.ToDataTable(ds.Tables[0].Select("", "Sale_Date, RetailerInvNo, id, sequence"));                

                retObj.JsonDataTable = ABConvert.DataTableToJSon(dtReturn);

                

                retObj.Message = "";
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // The exception is logged and its message is returned with the method name, so
                // callers get ABErrorWhileRetrievingData rather than a thrown error.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: GetSalesMIFormat" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Uses the same checks and error paths as the sales method, but its dates are FromDate and
        /// AsOn, and rows are returned exactly as the query produced them.
        /// </summary>
        public ABServiceRetObject GetStockMIFormat(string FromDate, string AsOn, string EnterpriseID, string APIKey)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            //Check APIKey
            Guid APIKeyGuid = ABConvert.ToGuid(APIKey);
            if (APIKeyGuid.ToString().Trim().ToUpper() != "API-KEY-PLACEHOLDER")
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : APIKey");
            }

            if (!AbValidateData.IsValidGUID(EnterpriseID))
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : EnterpriseID");
            }

            //Get Its DB
            try
            {
               
                APIExtendedData extended_data = new APIExtendedData();
                extended_data.enterprise_id = EnterpriseID;                
                extended_data.db_name = FABDataService.GetDBName(extended_data, EnterpriseID);

                // Get Parent Company ID
                string error = "";
                string parent_company_id = "";                

                // The parent company ID is the first non-null one found in con_setup_general for
                // this enterprise.
                DataSet dsConSetup = FABDataService.GetMisc(extended_data, "select parent_company_id from con_setup_general where enterprise_id = '" + EnterpriseID
                                               + "' and parent_company_id is not null limit 1", DatabaseType.Online, out error, true);

                // The ID is taken from the first row of the first returned table and becomes the
                // stock query's fourth parameter.
                parent_company_id = ABConvert.ToString(dsConSetup.Tables[0].Rows[0]["parent_company_id"]);

                string sError = string.Empty;
                // The parameters go in this order: enterprise GUID, FromDate and AsOn as dates,
                // then the parent company GUID.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetStockMIFormat, out sError,                    
                        new QueryParamML(ParamTypeML.Guid, EnterpriseID),
                        new QueryParamML(ParamTypeML.Date, FromDate),
                        new QueryParamML(ParamTypeML.Date, AsOn),
                        new QueryParamML(ParamTypeML.Guid, parent_company_id)
                    );

                if (!string.IsNullOrWhiteSpace(sError))
                {
                    return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, sError);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.ABOK, "Data Not Exist");
                }

                // The first table is serialised straight to JSON, with no row expansion or
                // sorting.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                retObj.Message = "";
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: GetStockMIFormat" + Environment.NewLine + ex.Message.ToString());
            }

        }
    }
}
