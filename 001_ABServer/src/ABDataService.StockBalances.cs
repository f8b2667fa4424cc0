/*
 * Stock balance, barcode, withholding tax certificate, offer-of-the-day and job card service item
 * endpoints of the partial data service. Every method first resolves request context through
 * APIExtendedData.GetExtendedData and returns its preset error object when that yields null. Most
 * then run named queries through DataAccess.GetData with positional QueryParamML values and
 * serialize the first result table to JSON. Optional filters are built as SQL text fragments in
 * q_add and spliced into the query through a ReplaceInQuery parameter, gated by company setup
 * flags. Exceptions are logged and returned as GeneralError results that name the API.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime;
using System.ServiceModel;
using System.ServiceModel.Web;
using ABGeneral;
using StackExchange.Redis;
using System.Dynamic;
using Microsoft.Win32;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns batch-wise balances for one item and variant, then enriches each balance row
        /// with dates, rates, markups, scheme and price columns taken from secondary queries
        /// matched on batch_no and mrp.
        /// </summary>
        public ABServiceRetObject GetBatchDetailBalance(string item_id, string sub_item_id, string vid, string location_id, string warehouse_id)
        {
            // item_id, sub_item_id and vid are required (null is rejected), while location_id and
            // warehouse_id are optional and null is replaced by an empty string instead of failing
            // the call.
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }

            if (sub_item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : sub_item_id");
            }

            if (vid == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vid");
            }

            if (location_id == null)
            {
                location_id = "";
            }

            if (warehouse_id == null)
            {
                warehouse_id = "";
            }

            // retObj is handed to GetExtendedData; when that returns null, retObj is returned as
            // it stands, so the caller sees GeneralError unless that call changed it.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");            

            string errMsg = string.Empty;
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                // inv_setup is read once here and reused for the sub item check, though the
                // warehouse check below fetches the inventory setup again.
                AbIInventorySetup inv_setup = ServerStatic.GetCompanyInventorySetup(ed);

                // q_add collects extra " And b.…" conditions; with multi-location on and both ids
                // valid it becomes " And b.branch_id = '<location>' And b.warehouse_id =
                // '<warehouse>'". A filter is added only when the company setting enables the
                // feature and the id passes IsValidGUID; otherwise no restriction on that column
                // is added.
                string q_add = "";
                if (ServerStatic.GetCompanyGeneralSetup(ed).is_multi_location && AbValidateData.IsValidGUID(location_id))
                {
                    q_add = q_add + " And b.branch_id = '" + location_id + "'";
                }

                if (ServerStatic.GetCompanyInventorySetup(ed).manage_warehouse_option != ABWarehouseOption.NoWarehouse
                    && AbValidateData.IsValidGUID(warehouse_id))
                {
                    q_add = q_add + " And b.warehouse_id = '" + warehouse_id + "'";
                }

                // sub_item_id only narrows the result through this fragment; when sub items are
                // disabled or the id is not a valid GUID it has no effect.
                if (inv_setup.sub_item != AbSubItemSetup.Disable && AbValidateData.IsValidGUID(sub_item_id))
                {
                    q_add = q_add + " And b.sub_item_id = '" + sub_item_id + "'";
                }

                // Parameter order is positional: enterprise, company, item, vid converted with
                // ABConvert.ToGuid, then q_add spliced into the query text, so the fragments must
                // use the alias b that this query defines.
                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online, 
                    DataAccess.GetQuerySubType.GetBatchDetailBalance, out errMsg,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add));

                // A non-blank errMsg means the query failed, and its text becomes the error
                // message.
                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, errMsg);
                }

                // No balance rows is a success, not an error: the call returns Successful with a
                // message and no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObj.ReturnCode = APIReturnCode.Successful;
                    retObj.Message = "Balance does not exist";
                    return retObj;
                }

                // Sixteen result columns are appended before merging; columns added without a type
                // hold strings. Rows that find no match below keep DBNull in all of them, and a
                // name already returned by the balance query would make Add throw into the catch
                // block.
                ds.Tables[0].Columns.Add("manufacturing_date", typeof(DateTime));
                ds.Tables[0].Columns.Add("expiry_date", typeof(DateTime));
                ds.Tables[0].Columns.Add("sales_rate", typeof(double));
                ds.Tables[0].Columns.Add("barcode");
                ds.Tables[0].Columns.Add("manufacturer_name");
                ds.Tables[0].Columns.Add("retailer_markup", typeof(double));
                ds.Tables[0].Columns.Add("wholesale_markup", typeof(double));
                ds.Tables[0].Columns.Add("wholesale_rate", typeof(double));
                ds.Tables[0].Columns.Add("dealer_markup", typeof(double));
                ds.Tables[0].Columns.Add("dealer_rate", typeof(double));
                ds.Tables[0].Columns.Add("remark");
                ds.Tables[0].Columns.Add("scheme_on", typeof(double));
                ds.Tables[0].Columns.Add("scheme_free_qty", typeof(double));
                ds.Tables[0].Columns.Add("free_qty", typeof(double));
                ds.Tables[0].Columns.Add("cost_price", typeof(double));
                ds.Tables[0].Columns.Add("pur_price", typeof(double));

                // isVariantInBranch becomes true only when the first additional query, run with
                // flag 0, returns valid data; only then is the per-row fallback query below used.
                bool isVariantInBranch = false;

                // The additional query takes the same parameters as the balance query plus a
                // trailing int; if the flag 0 run gives no valid data it is repeated with 1.
                // errMsg is overwritten by these calls, and only the validity of ds2 decides what
                // happens next.
                DataSet ds2 = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetBatchDetailBalanceAdditional, out errMsg,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add),
                    new QueryParamML(ParamTypeML.Int, 0));

                if(AbValidateData.IsNotValidDataSet(ds2))
                {
                    ds2 = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetBatchDetailBalanceAdditional, out errMsg,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add),
                    new QueryParamML(ParamTypeML.Int, 1)); 
                }
                else
                {
                    isVariantInBranch = true; 
                }
                // Merging happens only when one of the two attempts produced data; otherwise the
                // balance rows are returned with the added columns empty.
                if (!AbValidateData.IsNotValidDataSet(ds2))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Matches on the balance row's batch_no and mrp, doubling single quotes so
                        // the batch text stays inside the Select string literal. Among several
                        // matches the one with the latest expiry_date comes first, ties go to the
                        // latest manufacturing_date and then the highest sales_rate, and only
                        // drow[0] is used.
                        DataRow[] drow = ds2.Tables[0].Select("batch_no = '" + ABConvert.ToString(dr["batch_no"]).Replace("'", "''")
                            + "' and mrp = " + ABConvert.ToDouble(dr["mrp"]), "expiry_date desc, manufacturing_date desc, sales_rate desc");

                        if(drow != null && drow.Length > 0)
                        {
                            dr["manufacturing_date"] = drow[0]["manufacturing_date"];
                            dr["expiry_date"] = drow[0]["expiry_date"];
                            dr["sales_rate"] = ABConvert.ToDouble(drow[0]["sales_rate"]);
                            dr["barcode"] = ABConvert.ToString(drow[0]["barcode"]);
                            dr["manufacturer_name"] = ABConvert.ToString(drow[0]["manufacturer_name"]);
                            dr["retailer_markup"] = ABConvert.ToDouble(drow[0]["retailer_markup"]);
                            dr["wholesale_markup"] = ABConvert.ToDouble(drow[0]["wholesale_markup"]);
                            dr["wholesale_rate"] = ABConvert.ToDouble(drow[0]["wholesale_rate"]);
                            dr["dealer_markup"] = ABConvert.ToDouble(drow[0]["dealer_markup"]);
                            dr["dealer_rate"] = ABConvert.ToDouble(drow[0]["dealer_rate"]);
                            dr["remark"] = ABConvert.ToString(drow[0]["remark"]);
                            dr["scheme_on"] = ABConvert.ToDouble(drow[0]["scheme_on"]);
                            dr["scheme_free_qty"] = ABConvert.ToDouble(drow[0]["scheme_free_qty"]);
                            dr["free_qty"] = ABConvert.ToDouble(drow[0]["free_qty"]);
                            dr["cost_price"] = ABConvert.ToDouble(drow[0]["cost_price"]);
                            dr["pur_price"] = ABConvert.ToDouble(drow[0]["pur_price"]);
                        }
                        else if(isVariantInBranch)
                        {
                            // Fallback for a balance row with no match in ds2, used only when the
                            // flag 0 query succeeded: it runs one extra query per such row,
                            // narrowed by q_add plus batch_no and mrp. Backslashes and single
                            // quotes in batch_no are both doubled here because the text goes
                            // straight into the SQL.
                            DataSet ds3 = DataAccess.GetData(ed, DatabaseType.Online,
                            DataAccess.GetQuerySubType.GetBatchDetailBalanceAdditional2, out errMsg,
                            new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, ed.company_id),
                            new QueryParamML(ParamTypeML.Guid, item_id),
                            new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, q_add + " and b.batch_no = '" + ABConvert.ToString(dr["batch_no"]).Replace("\\", "\\\\").Replace("'", "''")
                            + "' and b.mrp = " + ABConvert.ToDouble(dr["mrp"])));

                            // Only the first returned row is used; no client-side ordering is
                            // applied, so the choice depends on the query's own ordering.
                            if(!AbValidateData.IsNotValidDataSet(ds3))
                            {
                                DataRow dr2 = ds3.Tables[0].Rows[0];
                                dr["manufacturing_date"] = dr2["manufacturing_date"];
                                dr["expiry_date"] = dr2["expiry_date"];
                                dr["sales_rate"] = ABConvert.ToDouble(dr2["sales_rate"]);
                                dr["barcode"] = ABConvert.ToString(dr2["barcode"]);
                                dr["manufacturer_name"] = ABConvert.ToString(dr2["manufacturer_name"]);
                                dr["retailer_markup"] = ABConvert.ToDouble(dr2["retailer_markup"]);
                                dr["wholesale_markup"] = ABConvert.ToDouble(dr2["wholesale_markup"]);
                                dr["wholesale_rate"] = ABConvert.ToDouble(dr2["wholesale_rate"]);
                                dr["dealer_markup"] = ABConvert.ToDouble(dr2["dealer_markup"]);
                                dr["dealer_rate"] = ABConvert.ToDouble(dr2["dealer_rate"]);
                                dr["remark"] = ABConvert.ToString(dr2["remark"]);
                                dr["scheme_on"] = ABConvert.ToDouble(dr2["scheme_on"]);
                                dr["scheme_free_qty"] = ABConvert.ToDouble(dr2["scheme_free_qty"]);
                                dr["free_qty"] = ABConvert.ToDouble(dr2["free_qty"]);
                                dr["cost_price"] = ABConvert.ToDouble(dr2["cost_price"]);
                                dr["pur_price"] = ABConvert.ToDouble(dr2["pur_price"]);
                            }
                        }
                    }
                }

                
                // The enriched balance table, not ds2 or ds3, is what the caller receives.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // The returned message carries the API name and the exception text, so failures
                // from the merge step surface here too.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetBatchDetailBalance" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns detail balances for one item and variant, with sub item passed as a query
        /// parameter and optional branch and warehouse filters on the st alias.
        /// </summary>
        public ABServiceRetObject GetMultiDetailBalance(string item_id, string sub_item_id, string vid, string location_id, string warehouse_id)
        {
            // Same input rules as the batch balance call: the three ids are required, and location
            // and warehouse may be null.
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }

            if (sub_item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : sub_item_id");
            }

            if (vid == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vid");
            }

            if (location_id == null)
            {
                location_id = "";
            }

            if (warehouse_id == null)
            {
                warehouse_id = "";
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            string errMsg = string.Empty;
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                AbIInventorySetup inv_setup = ServerStatic.GetCompanyInventorySetup(ed);

                // Any Guid.Empty text is removed from sub_item_id, and when sub items are disabled
                // the value is cleared entirely. In those cases the String parameter below
                // receives an empty string.
                sub_item_id = sub_item_id.Replace(Guid.Empty.ToString(), "");

                if (inv_setup.sub_item == AbSubItemSetup.Disable)
                {
                    sub_item_id = "";
                }

                // Filters here use the alias st, so these fragments only fit the
                // GetMultiDetailBalance query. Each is added only when the company setting is on
                // and the id passes IsValidGUID.
                string q_add = "";
                if (ServerStatic.GetCompanyGeneralSetup(ed).is_multi_location && AbValidateData.IsValidGUID(location_id))
                {
                    q_add = q_add + " And st.branch_id = '" + location_id + "'";
                }

                if (ServerStatic.GetCompanyInventorySetup(ed).manage_warehouse_option != ABWarehouseOption.NoWarehouse
                    && AbValidateData.IsValidGUID(warehouse_id))
                {
                    q_add = q_add + " And st.warehouse_id = '" + warehouse_id + "'";
                }

                // Positional parameters: enterprise, company, item, sub_item_id as a plain string
                // (not a Guid), vid converted with ToGuid, then q_add.
                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetMultiDetailBalance, out errMsg,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.String, sub_item_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add));

                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, errMsg);
                }

                // As in the batch balance call, an empty result returns Successful with a message
                // and no JSON.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObj.ReturnCode = APIReturnCode.Successful;
                    retObj.Message = "Balance does not exist";
                    return retObj;
                }


                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetMultiDetailBalance" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns withholding tax certificate rows for one party between two dates; all three
        /// arguments must be non-null.
        /// </summary>
        public ABServiceRetObject GetWithholdTaxCertificate(string party_id, string from_date, string to_date)
        {
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: party_id");
            }

            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: from_date");
            }

            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: to_date");
            }


            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                string error = string.Empty;
                // Dates arrive as strings and are passed with ParamTypeML.Date, leaving their
                // conversion to DataAccess.
                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetWithholdTaxCertificate, out error,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, party_id),
                    new QueryParamML(ParamTypeML.Date, from_date),
                    new QueryParamML(ParamTypeML.Date, to_date));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, error);
                }

                // An empty result returns a fresh Successful object with no message and no data,
                // unlike the balance calls above.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Successful);
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetWithholdTaxCertificate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns barcode rates for a comma-separated list of item ids; null is rejected, but an
        /// empty or blank string adds no item filter.
        /// </summary>
        public ABServiceRetObject GetBarcodeRate(string item_ids)
        {
            if (item_ids == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: item_ids");
            }


            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                string error = string.Empty;

                string q_add = "";

                if (!string.IsNullOrWhiteSpace(item_ids))
                {
                    // Quotes and backslashes are stripped, then each comma-separated piece is
                    // quoted: "a,b" becomes "'a','b'" and the fragment " and b.item_id in
                    // ('a','b') ". Spaces are kept, so "a, b" yields "'a',' b'".
                    item_ids = item_ids.Replace("'", "").Replace("\\", "");
                    item_ids = "'" + item_ids.Replace(",", "','") + "'";
                    q_add = q_add + " and b.item_id in (" + item_ids + ") ";
                }


                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetBarcodeRate, out error,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, error);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Successful);
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetBarcodeRate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns barcode balances for a list of item ids, optionally excluding a variant and
        /// narrowing by branch and warehouse. Blank item_ids is rejected here, so the item filter
        /// below is always added.
        /// </summary>
        public ABServiceRetObject GetBarcodeBalance(string item_ids, string vid, string location_id, string warehouse_id)
        {
            if (string.IsNullOrWhiteSpace(item_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: item_ids");
            }


            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                string error = string.Empty;

                string q_add = "";

                if (!string.IsNullOrWhiteSpace(item_ids))
                {
                    // Same list expansion as in GetBarcodeRate: quotes and backslashes removed,
                    // each comma-separated id quoted and joined into an in (...) condition.
                    item_ids = item_ids.Replace("'", "").Replace("\\", "");
                    item_ids = "'" + item_ids.Replace(",", "','") + "'";
                    q_add = q_add + " and b.item_id in (" + item_ids + ") ";
                }

                // vid excludes rather than selects: a value passing IsValidGUID becomes " and
                // b.vid not in ('<vid>') ".
                if (AbValidateData.IsValidGUID(vid))
                {
                    vid = vid.Replace("'", "");
                    vid = "'" + vid.Replace(",", "','") + "'";
                    q_add = q_add + " and b.vid not in (" + vid + ") ";
                }

                // The GUID check comes first, so company setup is only read when the id is valid;
                // this method tests the manage_warehouse flag rather than manage_warehouse_option
                // as the balance calls do.
                if (AbValidateData.IsValidGUID(location_id) && ServerStatic.GetCompanyGeneralSetup(ed).is_multi_location)
                {
                    q_add = q_add + " and b.branch_id = '" + location_id + "'";
                }

                if (AbValidateData.IsValidGUID(warehouse_id) && ServerStatic.GetCompanyInventorySetup(ed).manage_warehouse)
                {
                    q_add = q_add + " and b.warehouse_id = '" + warehouse_id + "'";
                }

                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetBarcodeBalance, out error,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, q_add));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, error);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Successful);
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetBarcodeBalance" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the stored offer-of-the-day list for the company with item_list, keeping the
        /// list's order; a null or empty list is rejected before anything is deleted.
        /// </summary>
        public ABServiceRetObject SaveMPOfferForTheDay(List<string> item_list)
        {
            if (item_list == null || item_list.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_list");
            }


            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                List<SetDataInfo> SetDataInfoList = new List<SetDataInfo>();

                // The delete for the enterprise and company is queued first so that it runs ahead
                // of the inserts queued after it in the same SetData call.
                SetDataInfoList.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.DeleteMPOfferForTheDay,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id)));

                // sorting numbers items from 1 in list order: for ["x","y","z"] the rows get 1, 2
                // and 3. Duplicate ids are inserted once per occurrence, each with its own new
                // Guid.
                int sorting = 1;
                foreach (string item_id in item_list)
                {
                    // Each row gets a new id, the current local time (read separately per item),
                    // the enterprise, company, item id, the hash code of AbMenuMaster.mp_offer as
                    // an int, and its position.
                    SetDataInfoList.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveMPOfferForTheDay,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.Int, AbMenuMaster.mp_offer.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, sorting)));

                    sorting++; 
                }

                // The delete and all inserts are handed to SetData together, and its result is
                // returned to the caller as is.
                return DataAccess.SetData(ed, SetDataInfoList);
                 
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveMPOfferForTheDay" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the stored offer-of-the-day rows for the company; it takes no input, and an empty
        /// result returns a bare Successful object.
        /// </summary>
        public ABServiceRetObject GetMPOfferForTheDay()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null)
                {
                    return retObj;
                }

                string error = string.Empty;
                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                    DataAccess.GetQuerySubType.GetMPOfferForTheDay, out error,
                    new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ed.company_id));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, error);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Successful);
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetMPOfferForTheDay" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one job card service item by id after a permission check and returns it as a
        /// JSON-serialized AbIJobcardServiceItem rather than a table.
        /// </summary>
        public ABServiceRetObject Display_JobcardServiceItem(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            AbIJobcardServiceItem info = new AbIJobcardServiceItem();
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null) { return retObj; }

                // retObj is replaced by the permission result; anything other than Successful is
                // returned unchanged, so the query only runs for permitted users.
                retObj = FABConfigurationService.CheckForUserPermission(ed, AbMenuMaster.jobcard_service, 0);
                if (retObj.ReturnCode != APIReturnCode.Successful)
                {
                    return retObj;
                }

                string error = string.Empty;
                DataSet ds = DataAccess.GetData(ed, DatabaseType.Online,
                DataAccess.GetQuerySubType.Display_JobcardServiceItem, out error,
                new QueryParamML(ParamTypeML.Guid, ed.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, ed.company_id),
                new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, error);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // Unlike the list endpoints, a missing record here yields NoRecordFound
                    // instead of Successful.
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                // Only the first row is read; the query is expected to return at most one row per
                // id.
                DataRow dr = ds.Tables[0].Rows[0];

                info.id = ABConvert.ToString(dr["id"]);
                info.name = ABConvert.ToString(dr["name"]);

                // DisplayCode fills info.code_config from the same row through a ref argument.
                FABDataService.DisplayCode(ref info.code_config, dr);

                // The customer is set from the party_id and party_name columns as an id and name
                // pair.
                info.customer.SetValue(ABConvert.ToString(dr["party_id"]), ABConvert.ToString(dr["party_name"]));
                info.description1 = ABConvert.ToString(dr["description1"]);
                info.description2 = ABConvert.ToString(dr["description2"]);
                info.description3 = ABConvert.ToString(dr["description3"]);
                info.description4 = ABConvert.ToString(dr["description4"]);
                info.description5 = ABConvert.ToString(dr["description5"]);

                retObj.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: Display_JobcardServiceItem" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves request context and delegates the save or update to FABDataService; is_new_mode
        /// and info are passed on without checks here, and its result is returned unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_JobcardServiceItem(bool is_new_mode, AbIJobcardServiceItem info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false, "");
                if (ed == null) { return retObj; }

                return FABDataService.SaveUpdate_JobcardServiceItem(ed, is_new_mode, info); 
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveUpdate_JobcardServiceItem" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
