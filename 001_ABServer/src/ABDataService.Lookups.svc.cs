/*
 * Serves lookup lists and one batch update for the service, each scoped to the caller's enterprise
 * and company. Every method starts with an AuthorizationError result, resolves the caller's
 * APIExtendedData from it, then runs a query through DataAccess or FABDataService. Lookups check
 * the query error message before emptiness, so a failed query reports its message rather than
 * DataNotFound. Lookups send back the first table as JSON through ReturnOK. Any exception is
 * logged and becomes CustomApplicationError carrying the method name and message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;
using System.ServiceModel;
using ABGeneral;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns shipping addresses from a delivery, invoice, order or jobwork voucher table for
        /// the caller's company, picking the table from voucher_type.
        /// </summary>
        public ABServiceRetObject GetShippingAddressList(AbMenuMaster voucher_type)
        {
            // The result starts as AuthorizationError so that, when no extended data can be
            // resolved, it is returned as it stands without further setup.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.AuthorizationError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(ret);
                if (extendedData == null) return ret;

                string err_msg = string.Empty;

                // GetTableName maps the voucher type to its table. A blank name means the type has
                // no table, and it is rejected before any query runs.
                string table_name = FABUtilityService.GetTableName(voucher_type, false);
                if (string.IsNullOrWhiteSpace(table_name))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "Invalid Voucher Type");
                }
                // Only these four table names reach the query, because the name goes in as
                // ReplaceInQuery text rather than as a typed value. Any other voucher type that
                // does map to a table still gets Invalid Voucher Type.
                if ((table_name != "tr_delivery")
                    && (table_name != "tr_invoice")
                    && (table_name != "tr_order")
                    && (table_name != "tr_jobwork"))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "Invalid Voucher Type");
                }

                // Parameter order must match the GetShippingAddressList query: table name,
                // enterprise, company, then voucher_type's GetHashCode value as an Int.
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetShippingAddressList, out err_msg
                    , new QueryParamML(ParamTypeML.ReplaceInQuery, table_name)
                    , new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, extendedData.company_id)
                    , new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode())
                    );

                if (!string.IsNullOrWhiteSpace(err_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, err_msg);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "Data Not Exist");
                }
                // Only the first table of the DataSet is returned; any further tables are dropped.
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception err)
            {
                // The logger receives a null first argument and the current method. The caller
                // gets the exception message text but not the stack trace.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), err, err.Message);
                return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "API: GetShippingAddressList" + Environment.NewLine + err.Message.ToString());
            }
        }

        /// <summary>
        /// Lists every item of the caller's company with its unit, packing, sub-item and
        /// serial-tracking settings, renaming Separate_pack_unit to unit_option for the client.
        /// </summary>
        public ABServiceRetObject GetItemPropertyList()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.AuthorizationError, "Error");
            string err_msg = "";
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(ret);
                if (extendedData == null) return ret;

                // The enterprise and company ids pass through ABConvert.ToGuid before being joined
                // into the SQL text. The query therefore sees them in GUID form inside quotes.
                DataSet ds = FABDataService.GetMisc(extendedData, @"select i.id, i.code, i.group_id, i.Separate_pack_unit as unit_option, i.stock_unit_id, i.stock_vs_pack, 
 i.sub_item_applicable, i.pack_vs_gpack, i.serial_tracking
 from mst_item i 
where i.enterprise_id = '" + ABConvert.ToGuid(extendedData.enterprise_id) + @"' and i.company_id = '" + ABConvert.ToGuid(extendedData.company_id) + @"' ", DatabaseType.Online, out err_msg, true);

                if (!string.IsNullOrWhiteSpace(err_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, err_msg);
                }
                // Unlike the other lookups, this one tests with IsNotValidDataSet and answers
                // DataNotFound with an empty message.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "");
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception err)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), err, err.Message);
                return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "API: GetItemPropertyList " + Environment.NewLine + err.Message.ToString());
            }
        }

        /// <summary>
        /// Returns voucher numbers of pending jobwork issues for a party and process, narrowed by
        /// vid.
        /// </summary>
        public ABServiceRetObject GetPendingJobworkIssueVNo(string party_id, string process_id, string vid)
        {
            // party_id and vid are checked before authorization, so bad input gets InvalidData
            // even for an unresolved caller. process_id is not checked and goes to the query as
            // given.
            if (party_id == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_id");
            if (vid == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vid");

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.AuthorizationError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(ret);
                if (extendedData == null) return ret;

                string err_msg = string.Empty;

                // The last parameter is vid with every occurrence of the Guid.Empty text removed,
                // so a vid made only of that text reaches the query as an empty string. Without
                // the earlier null check, the Replace call would throw and end in the catch block
                // instead of returning InvalidData.
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingJobworkIssueVNo, out err_msg
                            , new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, extendedData.company_id)
                            , new QueryParamML(ParamTypeML.Guid, party_id)
                            , new QueryParamML(ParamTypeML.Guid, process_id)
                            , new QueryParamML(ParamTypeML.String, vid.Replace(Guid.Empty.ToString(), ""))
                            );

                if (!string.IsNullOrWhiteSpace(err_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, err_msg);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // The message here is the method name rather than a description.
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "GetPendingJobworkIssueVNo");
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception err)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), err, err.Message);
                return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "API: GetPendingJobworkIssueVNo " + Environment.NewLine + err.Message.ToString());
            }
        }

        /// <summary>
        /// Same checks, parameters and flow as GetPendingJobworkIssueVNo, but runs the
        /// GetPendingJobworkReceivedVNo query instead.
        /// </summary>
        public ABServiceRetObject GetPendingJobworkReceivedVNo(string party_id, string process_id, string vid)
        {
            if (party_id == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_id");
            if (vid == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vid");


            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.AuthorizationError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(ret);
                if (extendedData == null) return ret;

                string err_msg = string.Empty;

                // The vid parameter gets the same Guid.Empty stripping as in the issue lookup, so
                // both methods treat an empty-key vid alike.
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingJobworkReceivedVNo, out err_msg
                            , new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, extendedData.company_id)
                            , new QueryParamML(ParamTypeML.Guid, party_id)
                            , new QueryParamML(ParamTypeML.Guid, process_id)
                            , new QueryParamML(ParamTypeML.String, vid.Replace(Guid.Empty.ToString(), ""))
                            );

                if (!string.IsNullOrWhiteSpace(err_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.CustomApplicationError, err_msg);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "GetPendingJobworkReceivedVNo");
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception err)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), err, err.Message);
                return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "API: GetPendingJobworkReceivedVNo " + Environment.NewLine + err.Message.ToString());
            }
        }


        /// <summary>
        /// Sends one item's from_batch and to_batch details to the MergeMaster_Batch query in a
        /// single SetData call. All input validation happens before the caller is resolved.
        /// </summary>
        public ABServiceRetObject Merge_Batch(string item_id, AbBatchInfo from_batch, AbBatchInfo to_batch)
        {
            // item_id must convert to a non-empty Guid, and both batches must be present with a
            // non-blank batch_no. Otherwise InvalidData names the failing input.
            if (item_id.ToGuid() == Guid.Empty) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : item_id");
            if (from_batch == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : from_batch");
            if (to_batch == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : to_batch");
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(from_batch.batch_no))) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : from_batch_no");
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(to_batch.batch_no))) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : to_batch_no");

            try
            {
                // Here the default result is created inside the try, since the validation returns
                // above need no result object.
                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.AuthorizationError, "Error");
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(ret);
                if (extendedData == null) return ret;

                List<SetDataInfo> set_info = new List<SetDataInfo>();
                // The MergeMaster_Batch query depends on a fixed parameter order. It is
                // enterprise, company and item, then batch_no, manufacturing date, expiry date,
                // mrp, sale rate and manufacturer for from_batch, then the same six for to_batch.
                // Swapping any pair would send a field to the wrong slot.
                set_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.MergeMaster_Batch
                , new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, extendedData.company_id)
                , new QueryParamML(ParamTypeML.Guid, item_id)
                , new QueryParamML(ParamTypeML.String, from_batch.batch_no)
                , new QueryParamML(ParamTypeML.Date, from_batch.manufacturing_date)
                , new QueryParamML(ParamTypeML.Date, from_batch.expiry_date)
                , new QueryParamML(ParamTypeML.Decimal, from_batch.mrp)
                , new QueryParamML(ParamTypeML.Decimal, from_batch.sale_rate)
                , new QueryParamML(ParamTypeML.String, from_batch.manufacturer_name)
                , new QueryParamML(ParamTypeML.String, to_batch.batch_no)
                , new QueryParamML(ParamTypeML.Date, to_batch.manufacturing_date)
                , new QueryParamML(ParamTypeML.Date, to_batch.expiry_date)
                , new QueryParamML(ParamTypeML.Decimal, to_batch.mrp)
                , new QueryParamML(ParamTypeML.Decimal, to_batch.sale_rate)
                , new QueryParamML(ParamTypeML.String, to_batch.manufacturer_name)
                ));
                
                // The SetData result is returned unchanged, so its code and message decide
                // success, and no JSON table is added.
                return DataAccess.SetData(extendedData, set_info);                
            }
            catch (Exception err)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), err, err.Message);
                // MethodInfo.GetCurrentMethod() is joined into the text here, so the message
                // carries the method's signature text rather than a fixed name.
                return new ABServiceRetObject(APIReturnCode.CustomApplicationError, "API: " + MethodInfo.GetCurrentMethod() + Environment.NewLine + err.Message.ToString());
            }
        }
    }
}
