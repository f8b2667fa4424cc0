/*
 * Wraps a remote lending service's REST API in static calls that each obtain a fresh bearer token
 * before posting JSON. GetDORequest gets a token, posts a deal id and returns the service's record
 * re-serialized through RequestResponse. UploadInvoiceImage gets a token and uploads the file
 * content. It then passes the stored file URL from that reply, with the same token, to
 * UploadInvoicePush, whose acknowledgement id becomes the result. Every path reports through
 * IntegrationRetObject, either Ok with its payload in JsonDataTable or Error with a message, and
 * exceptions are caught and turned into Error results.
 */
using System;
using System.Linq;
using System.Web;
using RestSharp;
using System.Runtime.Serialization;
using System.Net;

namespace Integration
{
    /// <summary>
    /// Keeps no state between calls: each method builds its own RestClient and request, so the only
    /// shared effect is the process-wide ServicePointManager settings applied before each send.
    /// </summary>
    public static class HDBFinanceIntegration
    {
        #region " URL Related "
        /// <summary>
        /// Selects which endpoint GetURL returns; each member has its own test path and production
        /// path.
        /// </summary>
        public enum url_type
        {
            GetAuthToken,
            DORequest,
            UploadInvoiceImage,
            UploadInvoicePush
        }

        /// <summary>
        /// Returns the test or production endpoint for each call. An unknown type gives an empty
        /// string. Every caller in this class passes the setup's is_production flag, so that flag
        /// chooses the hosts used.
        /// </summary>
        private static string GetURL(url_type urltype, bool IsProduction,string dealID = "",string partner = "")
        {
            // Test and production differ in path as well as host for the first three cases, so
            // changing a path means editing both branches; invoice push uses the same path on both
            // hosts.
            switch (urltype)
            {
                case url_type.GetAuthToken:
                    if (IsProduction == false)
                        return IntegrationBaseURL.HDBFinanceUAT + "/uam-api/authenticate-client";
                    else
                        return IntegrationBaseURL.HDBFinanceProduction + "/uam-hdb/authenticate-client";
                case url_type.DORequest:
                    if (IsProduction == false)
                        return IntegrationBaseURL.HDBFinanceUAT + "/gonogo-api/do-validation/pos/get-do-info";
                    else
                        return IntegrationBaseURL.HDBFinanceProduction + "/gonogo/do-validation/pos/get-do-info";
                case url_type.UploadInvoiceImage:
                    if (IsProduction == false)
                        return IntegrationBaseURL.HDBFinanceUAT + "/smart-interface/100/file-service";
                    else
                        return IntegrationBaseURL.HDBFinanceProduction + "/smart-interface/image-service/file-service";
                case url_type.UploadInvoicePush:
                    if (IsProduction == false)
                        return IntegrationBaseURL.HDBFinanceUAT + "/hubx/invoice-push";
                    else
                        return IntegrationBaseURL.HDBFinanceProduction + "/hubx/invoice-push";
                // Only reachable with a value outside the enum; RestClient would then be built
                // with an empty base URL.
                default:
                    return "";
            }

        }
        #endregion
        #region " Integration Setup Class "
        /// <summary>
        /// Credentials and switches passed to every public call; GetAuthToken reads the first three
        /// members into its request body.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string client_identifier;
            [DataMember]
            public string client_secret;
            [DataMember]
            public string institutaion_name;
            [DataMember]
            public bool is_production;
        }
        #endregion
        #region " Get Auth Token "
        /// <summary>
        /// Exchanges the setup's credentials for an access token and returns it in JsonDataTable
        /// with ReturnCode Ok; every other outcome returns Error. A null setup throws on
        /// setup.is_production inside the try, so the caller gets an Error result instead of an
        /// exception.
        /// </summary>
        private static IntegrationRetObject GetAuthToken(IntegrationSetup setup)
        {
            IntegrationRetObject _ret_val;
            try
            {
                var client = new RestClient(GetURL(url_type.GetAuthToken, setup.is_production));
                // In RestSharp a timeout of -1 means the call waits for the server without a
                // client-side limit.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                // These ServicePointManager settings are static and affect every later HTTP
                // connection in the process, not only this request.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                request.AddHeader("Content-Type", "application/json");
                // The JSON body is built by concatenation, so each setup value is inserted exactly
                // as given between the quotes.
                string reqbody = "{\"sClientIdentifier\":\"" + setup.client_identifier + "\",\"sClientSecret\":\"" + setup.client_secret + "\",\"sInstitutionName\":\"" + setup.institutaion_name + "\"}";
                request.AddParameter("application/json", reqbody, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string responsestr = response.Content;
                if (string.IsNullOrWhiteSpace(responsestr))
                {
                    // responsestr is blank here, so the message carries only the fixed prefix.
                    _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error,"Blank Response from HDB Finance : GetAuthToken: " + responsestr);
                }
                else
                {
                    // A null result means the text did not parse as JSON; the raw text is logged
                    // and returned in the message.
                    var data = IntegrationConvert.JsonToDynamicObject(responsestr);
                    if (data == null)
                    {
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(),null,"HDB Fin Signup Generate OTP Failure : "+responsestr,"HDBFin");
                        _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error,"unable to cast in response, Response is "+responsestr);
                    }
                    else
                    {
                        string htmldataresult = "";
                        string htmlstr;
                        // Success requires both an oStatus object and an iStatus of 200; any other
                        // shape or status returns the raw response as the error message.
                        if (data.oStatus != null && data.oStatus.iStatus == 200)
                        {
                            // Walks oBody.payLoad.oauthToken.access_token; if any level is absent
                            // the access throws and the catch below turns it into an Error result.
                            htmlstr = IntegrationConvert.ToString(data.oBody.payLoad.oauthToken.access_token);
                            if (string.IsNullOrWhiteSpace(htmlstr))
                            {
                                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin access_token Failure : " + responsestr, "HDBFin");
                                _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responsestr);
                            }
                            else
                            {
                                htmldataresult = htmlstr;
                                // The token travels back to callers in JsonDataTable, which
                                // GetDORequest and UploadInvoiceImage read as the bearer value.
                                _ret_val = new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                                {
                                    JsonDataTable = htmldataresult
                                };
                            }
                        }
                        else
                        {
                             _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, responsestr);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin access_token Failure : " + ex.Message, "HDBFin");
                _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + ex.Message);
            }
            return _ret_val;
        }
        #endregion
        #region " Request Response Class "
        /// <summary>
        /// Typed shape of the hdbResponse object returned by the DO lookup; GetDORequest parses
        /// into it and serializes it back, so callers receive JSON built from these members.
        /// </summary>
        [DataContract]
        public class RequestResponse
        {
            [DataMember]
            public string sRefID;
            [DataMember]
            public string sMopID;
            [DataMember]
            public string sDoNumber;
            [DataMember]
            public string sCustomerName;
            [DataMember]
            public string sResiAddress1;
            [DataMember]
            public string sResiAddress2;
            [DataMember]
            public string sResiAddress3;
            [DataMember]
            public string sBrand;
            [DataMember]
            public string sAssetCategory;
            [DataMember]
            public string sAssetQuantity;
            [DataMember]
            public string sProductType;
            /// <summary>
            /// Several members with the s prefix are typed double or int, so the service's values
            /// for them must be numeric JSON for JsonToClass to fill this class.
            /// </summary>
            [DataMember]
            public double sCostOfProduct;
            [DataMember]
            public double sNetLoanAmount;
            [DataMember]
            public double sProcessingFee;
            [DataMember]
            public string sDOStatus;
            [DataMember]
            public string sCreatedDate;
            [DataMember]
            public string sDealID;
            [DataMember]
            public string sSchemeName;
            [DataMember]
            public string sProduct;
            [DataMember]
            public string sTenure;
            [DataMember]
            public string sEmailId;
            [DataMember]
            public string sMobileNo;
            [DataMember]
            public string sDealerCode;
            [DataMember]
            public double sCustomerDownPayment;
            [DataMember]
            public double sSubvention;
            [DataMember]
            public double sMFRSubvention;
            [DataMember]
            public double sOtherCharges;
            [DataMember]
            public double sNetDisbursement;
            [DataMember]
            public double sMarginMoney;
            [DataMember]
            public double sGrossLoanAmount;
            [DataMember]
            public double sAdvanceEMI;
            [DataMember]
            public double sDbdPercentage;
            [DataMember]
            public int sNumAdvTenure;
            [DataMember]
            public string sLandmark;
            [DataMember]
            public string sCity;
            [DataMember]
            public string sState;
            [DataMember]
            public string sPincode;
            [DataMember]
            public string sHouseNo;
            [DataMember]
            public string sFloorNo;
            [DataMember]
            public string sWingNo;
            [DataMember]
            public string sBuildingname;
            [DataMember]
            public string sSocietyName;
            [DataMember]
            public string sPlotNo;
            [DataMember]
            public string sStreet;
            [DataMember]
            public string sSector;
            [DataMember]
            public string sArea;
            [DataMember]
            public string sGuid;
            [DataMember]
            public string sImeiNumber;
            [DataMember]
            public string sFiller1;
            [DataMember]
            public string sFiller2;
            [DataMember]
            public string sFiller3;
            [DataMember]
            public string sFiller4;
            [DataMember]
            public string sFiller5;
            [DataMember]
            public string sFiller6;
            [DataMember]
            public string sFiller7;

        }
        #endregion

        #region " GetDORequest "
        /// <summary>
        /// Looks up a deal by deal_id and returns its details as JSON in JsonDataTable. Token
        /// failures are returned unchanged, and any exception becomes an Error result whose message
        /// is the exception text.
        /// </summary>
        public static IntegrationRetObject GetDORequest(IntegrationSetup setup, string deal_id)
        {
            try
            {
                // The token result object is reused as this method's result, which is why its
                // JsonDataTable, Message and ReturnCode are overwritten on success further down.
                IntegrationRetObject _ret_val = GetAuthToken(setup);
                if (_ret_val.ReturnCode != IntegrationReturnCode.Ok)
                    return _ret_val;
                string access_token = _ret_val.JsonDataTable;
                var client = new RestClient(GetURL(url_type.DORequest, setup.is_production, deal_id, setup.client_identifier));
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // The same token goes both in the standard Authorization header and in the custom
                // sToken header.
                request.AddHeader("Authorization", "Bearer " + access_token);
                request.AddHeader("sToken",access_token);
                request.AddHeader("sApplication", "GONOGO");
                request.AddHeader("sInstitutionName", "HDBFS");
                request.AddHeader("sSourceSystem", "POS");
                request.AddHeader("sProduct", "DPL");
                request.AddHeader("sVersion", "V2");
                // deal_id is sent as headerId with a fixed secureKey of "0"; it is inserted into
                // the JSON text as given.
                string reqbody = "{\"headerId\":\"" + deal_id + "\",\"secureKey\":\"0\"}";
                request.AddParameter("application/json",reqbody, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string responsestr = (response.Content);
                if (string.IsNullOrWhiteSpace(responsestr))
                {
                    // The message includes the access token and the deal number.
                    return _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from HDBFin : GetDORequest Token: " + access_token+", DONNo: "+deal_id);
                }
                else
                {
                    var requestdata = IntegrationConvert.JsonToDynamicObject(responsestr);
                    if (requestdata == null)
                    {
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin Get DO Request : " + responsestr, "HDBFin");
                        return _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + responsestr);
                    }
                    else
                    {
                        // This endpoint reports status in a top-level statusCode field, unlike the
                        // oStatus.iStatus check used for the token reply.
                        if (requestdata.statusCode != 200)
                        {
                            return _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, responsestr);
                        }

                        // hdbResponse is turned back into JSON text and parsed into
                        // RequestResponse; a null result is treated as a response that could not
                        // be mapped.
                        var hdbdata = IntegrationConvert.JsonToClass(typeof(RequestResponse), IntegrationConvert.ToString(requestdata.hdbResponse)) as RequestResponse;
                        if (hdbdata == null)
                        {
                            ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin GetDORequest Unable to cast response : " + responsestr, "HDBFin");
                            return _ret_val = new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + responsestr);
                        }
                        // Replaces the token that JsonDataTable held until now with the DO record
                        // JSON, so the token is not returned to callers on success.
                        _ret_val.JsonDataTable = IntegrationConvert.ClassToJson(hdbdata);
                        _ret_val.Message = "";
                        _ret_val.ReturnCode = IntegrationReturnCode.Ok;
                    }
                }
                
                return _ret_val;
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
            }

        }
        #endregion
        #region " Upload Invoice Image "

        /// <summary>
        /// Input for an invoice upload: do_no, product, file_name and file_data feed the file
        /// upload, and do_no, product, dealer, invoice and barcode fields feed the push that
        /// follows.
        /// </summary>
        [DataContract]
        public class UploadInvoiceImageInfo
        {

            [DataMember] public string do_no;
            [DataMember] public string product;
            [DataMember] public string file_name;
            [DataMember] public string file_data;
            [DataMember] public string dealer_name;
            [DataMember] public string invoice_no;
            [DataMember] public string invoice_date;
            [DataMember] public string dealer_id;
            [DataMember] public string serial_imei_no;
            [DataMember] public string barcode_no;
        }
        
        /// <summary>
        /// Second stage of the invoice upload, called only by UploadInvoiceImage after the file is
        /// stored. It posts the invoice details with path as the only image URL and, when the
        /// service answers with iStatusCode 200, returns sAcknowledgementId in JsonDataTable.
        /// </summary>
        private static IntegrationRetObject UploadInvoicePush(IntegrationSetup setup,UploadInvoiceImageInfo info,string path,string token)
        {
            // Log step numbers continue from UploadInvoiceImage (steps 1 to 3), so one upload logs
            // steps 1 to 7 across both methods.
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 4 : UploadInvoicePush path " + path, "HDBFin");
            try
            {
                var client = new RestClient(GetURL(url_type.UploadInvoicePush,setup.is_production));
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                request.AddHeader("Content-Type", "application/json");
                // This call sends empty login headers and relies on the bearer token, while the
                // file upload sends filled ones.
                request.AddHeader("sLoginId", "");
                request.AddHeader("sPassword", "");
                request.AddHeader("sInstituteName", setup.institutaion_name);
                // do_no is sent both as sApplicationId and as sApplication here; the file upload
                // sends a fixed sApplication instead.
                request.AddHeader("sApplicationId", info.do_no);
                request.AddHeader("sProduct", info.product);
                request.AddHeader("sApplication", info.do_no);
                request.AddHeader("Authorization", "Bearer " + token);
                // A date ending in " 00:00:00" loses that midnight time part before sending, so a
                // value with a date plus " 00:00:00" is sent as the date alone, and any other time
                // is kept unchanged. A null invoice_date throws here and ends in the catch below.
                string requestbody = "{\"oData\":{\"sInvoiceType\":\"PRINTED\",\"sDealerName\":\""+info.dealer_name+"\",\"sInvoiceDate\":\"" + info.invoice_date.Replace(" 00:00:00","")+"\",\"sRefId\":\""+info.do_no
                +"\",\"sShippingAddress\":\"RESIDENCE\",\"sInvoiceNumber\":\"" + info.invoice_no + "\",\"sDealerId\":\"" + info.dealer_id + "\",\"oAdditionalData\":{\"aInvoiceImages\":[\"" + path + "\"]},\"sSerialImeiNumber\":\"" + info.serial_imei_no
                + "\",\"sBarcodeNumber\":\"" + info.barcode_no + "\",\"sInvoiceCategory\":\"NORMAL\"}}";
                // The full request body is written to the info log, including every invoice field.
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 5 : UploadInvoicePush body " + requestbody, "HDBFin");
                request.AddParameter("application/json", requestbody, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string responsestr = (response.Content);
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 6 : UploadInvoicePush response "+responsestr, "HDBFin");
                if (string.IsNullOrWhiteSpace(responsestr))
                {
                    // The message includes the bearer token and the full request body.
                    return new IntegrationRetObject(IntegrationReturnCode.Error,"Blank Response from HDB Finance : UploadInvoicePush Token: " + token+", Body: "+requestbody);
                }
                else
                {
                    var uploadpushdata = IntegrationConvert.JsonToDynamicObject(responsestr);
                    if (uploadpushdata == null)
                    {
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin Upload Invoice Push : " + responsestr, "HDBFin");
                        return  new IntegrationRetObject(IntegrationReturnCode.Error,"unable to cast in response, Response is "+responsestr);
                    }
                    else
                    {
                        // The push reply is judged by iStatusCode, a third field name among the
                        // replies this class reads.
                        if(uploadpushdata.iStatusCode != 200)
                        {
                            return new IntegrationRetObject(IntegrationReturnCode.Error,responsestr);
                        }
                        else
                        {
                            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 7 : UploadInvoicePush sAcknowledgementId " + uploadpushdata.sAcknowledgementId, "HDBFin");
                            var _ret_val = new IntegrationRetObject(IntegrationReturnCode.Ok,"");
                            // sAcknowledgementId is read from the dynamic reply and stored as the
                            // result payload.
                            _ret_val.JsonDataTable = uploadpushdata.sAcknowledgementId;
                            return _ret_val;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error,"Exception in UploadInvoicePush: "+ex.Message);
            }
        }

        /// <summary>
        /// Public entry for sending an invoice: it gets a token, uploads the file to the file
        /// service, then hands the returned URL to UploadInvoicePush. The same token is used for
        /// both requests, and the push result is returned as is.
        /// </summary>
        public static IntegrationRetObject UploadInvoiceImage(IntegrationSetup setup, UploadInvoiceImageInfo info)
        {
            try
            {
                
                // Logs the setup identity and the serialized info length rather than the info
                // itself, which would include the file content.
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 1 : setup " + (setup != null ? setup.client_identifier + "/" + setup.institutaion_name : "") + ", info length: "+ IntegrationConvert.ClassToJson(info).Length, "HDBFin");
                var getauthtoken = GetAuthToken(setup);
                if (getauthtoken.ReturnCode != IntegrationReturnCode.Ok)
                    return getauthtoken;
                string token = getauthtoken.JsonDataTable;
                // Checked again here even though GetAuthToken already returns Error for a blank
                // token.
                if (string.IsNullOrWhiteSpace(token))
                    return new IntegrationRetObject(IntegrationReturnCode.Error,"Blank Token: ");
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 2 Token : received", "HDBFin");
                var client = new RestClient(GetURL(url_type.UploadInvoiceImage,setup.is_production));
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("sInstituteName", setup.institutaion_name);
                // The file service receives login headers alongside the bearer token.
                request.AddHeader("sLoginId", "HDBFS_SSL_USER");
                request.AddHeader("sPassword", "YOUR_SERVICE_PASSWORD");
                request.AddHeader("sApplicationId", info.do_no);
                request.AddHeader("sProduct", info.product);
                request.AddHeader("Authorization", "Bearer " + token);
                // sApplication is fixed here, while UploadInvoicePush sends do_no in the same
                // header.
                request.AddHeader("sApplication", "HOTSPOT");
                // The upload always declares a pdf extension and a fixed type, whatever file_name
                // says; do_no becomes the referenceId.
                string reqbody = "{\"extension\":\"pdf\",\"type\":\"perfios\",\"referenceId\":\"" + info.do_no + "\",\"filename\":\"" + info.file_name + "\",\"fileData\":\"" + info.file_data + "\"}";
                request.AddParameter("application/json", reqbody, ParameterType.RequestBody);

                IRestResponse response = client.Execute(request);
                string resdata = response.Content;
                // The complete response text goes to the info log before any checks.
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 3 : response " + resdata, "HDBFin");
                if (string.IsNullOrWhiteSpace(resdata))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error,"Blank Response from HDB Finance : UploadInvoiceImage Token: "+token);
                }

                var retdata = IntegrationConvert.JsonToDynamicObject(resdata);
                if(retdata == null)
                {
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "HDB Fin Upload Invoice Image : " + resdata, "HDBFin");
                    return  new IntegrationRetObject(IntegrationReturnCode.Error,"unable to cast in response, Response is "+resdata);
                }
                // A statusCode other than 200, or a reply without that field, returns the raw
                // response as the error message.
                if(retdata.statusCode !=200)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error,resdata);
                }
                else
                {
                    // The stored file's URL is read from payload.url; a missing payload throws and
                    // the catch below turns it into an Error result.
                    string do_image = retdata.payload.url;
                    // Chaining here means a successful result from this method carries the
                    // acknowledgement id, not the file URL.
                    return UploadInvoicePush(setup,info,do_image,token);
                }
            }
            catch(Exception ex)
            {
                // The message is the exception text alone.
                return new IntegrationRetObject(IntegrationReturnCode.Error,ex.Message);
            }
        }
        #endregion


    }
}
