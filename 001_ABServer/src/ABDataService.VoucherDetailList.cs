/*
 * Looks up voucher detail rows for a comma-separated list of voucher ids and returns them as JSON.
 * The input is stripped of quotes and backslashes and turned into a quoted list. That list is
 * written into the text of a query chosen by voucher type, with the enterprise and company ids
 * bound as values. A blank input, a query error, an empty result and an exception each give their
 * own return code.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using ABGeneral;
using RestSharp;
using StackExchange.Redis;
using SendGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region ==================== Barcode ====================

        public ABServiceRetObject GetVoucherDetailList(AbBarcodeVoucherType voucher_type, string voucher_ids)
        {
            // retObj is handed to GetExtendedData and is returned unchanged if no extended data
            // comes back, so that path reports UnknownError.
            var retObj = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            if (voucher_ids == null || string.IsNullOrWhiteSpace(voucher_ids))
            {
                return new ABServiceRetObject(APIReturnCode.APIFunctionParameterError, "Invalid Input : voucher_ids");
            }

            try
            {
                var eData = APIExtendedData.GetExtendedData(retObj);
                if (eData == null)
                {
                    return retObj;
                }

                string errMsg = string.Empty;
                DataAccess.GetQuerySubType subType = DataAccess.GetQuerySubType.None;

                // Remove single quotes and backslashes (Can't change voucher_ids to parameter because place a parameter will increase character causing 
                // the input exceed the limit)
                voucher_ids = voucher_ids.Replace("'", "").Replace("\\", "");

                // Add single quote and coma to each voucher_id, so that the voucher_ids will become like this 'A','B','C','D'
                voucher_ids = "'" + voucher_ids.Replace(",", "','") + "'";

                // Order picks the Order query. Every other voucher type falls through to the Stock
                // query.
                if (voucher_type == AbBarcodeVoucherType.Order)
                {
                    subType = DataAccess.GetQuerySubType.GetVoucherDetailList_Order;
                }
                else
                {
                    subType = DataAccess.GetQuerySubType.GetVoucherDetailList_Stock;
                }

                // The voucher type is bound as its enum integer value. Example: the input A,O'B
                // loses its quote to give A,OB, which is then written into the query as 'A','OB'.
                var ds = DataAccess.GetData(eData, DatabaseType.Online, subType, out errMsg,
                                                new QueryParamML(ParamTypeML.Guid, eData.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, eData.company_id),
                                                new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode()),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_ids)
                                                );

                // The error text is checked before emptiness, so a failed query reports its own
                // message rather than NoDataFound.
                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errMsg);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoDataFound, "Data Not Exist");
                }

                // Only the first table of the DataSet is sent back.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into an UnknownError reply, so it never
                // reaches the caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetVoucherDetailList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion


    }
}
