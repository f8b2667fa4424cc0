/*
 * Talks to a remote finance service over REST for two operations: fetching the DO details for a
 * deal, and submitting invoice documents. Each public call first runs GetAuthToken, which posts
 * the client credentials from IntegrationSetup and returns the bearer token inside an
 * IntegrationRetObject. The call then builds its endpoint with GetURL, sends the token and the
 * subscription key as headers, and parses the reply into the FinanceApprovalMain envelope. A
 * ResponseCode of "00" yields Ok, with DoDetails re-serialized to JSON in JsonDataTable; any other
 * code yields Error with the service's ResponseMessage. Nothing is cached between calls, so every
 * operation makes two HTTP requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
namespace Integration
{
    public static class BajajFinanceIntegration
    {
        /// <summary>
        /// Holds the credentials and keys for one caller. client_id and client_secret go only to
        /// the token request, ocp_apim_subs_key goes into a header on both service calls, and
        /// partner_code is used only in the DO request query string.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string client_id;
            [DataMember]
            public string client_secret;
            [DataMember]
            public string ocp_apim_subs_key;
            [DataMember]
            public string partner_code;
          
        }

        #region Data
        /// <summary>
        /// Reply envelope that both GetDORequest and UploadInvoice parse. Only ResponseCode "00"
        /// counts as success, and only DoDetails is passed on to the caller.
        /// </summary>
        [DataContract]
        public class FinanceApprovalMain
        {
            [DataMember(IsRequired = false)]
            public string ResponseCode;
            [DataMember(IsRequired = false)]
            public string ResponseMessage;
            [DataMember(IsRequired = false)]
            public FinanceApproval DoDetails;
        }
        /// <summary>
        /// Detailed record returned inside the envelope. Only the listed amounts are doubles and
        /// DUEDAY is an int; other values, including InvoiceAmount and Tenure, stay strings and
        /// callers must parse them. A numeric member missing from the reply keeps its default of 0,
        /// which looks the same as a real zero.
        /// </summary>
        [DataContract]
        public class FinanceApproval
        {
            [DataMember(IsRequired = false)]
            public double NetLoanAmount;
            [DataMember(IsRequired = false)]
            public double OtherCharges;
            [DataMember(IsRequired = false)]
            public double SFDCLTV;
            [DataMember(IsRequired = false)]
            public double CoBrandCardCharges;
            [DataMember(IsRequired = false)]
            public double CustomerDownPayment;
            [DataMember(IsRequired = false)]
            public double Subvention;
            [DataMember(IsRequired = false)]
            public double MarginMoney;
            [DataMember(IsRequired = false)]
            public double NetDisbursement;
            [DataMember(IsRequired = false)]
            public double MFRSubvention;
            [DataMember(IsRequired = false)]
            public double BFLShare;
            [DataMember(IsRequired = false)]
            public double ProcessingFees;
            [DataMember(IsRequired = false)]
            public double SpecialCharges;
            [DataMember(IsRequired = false)]
            public double EMICardFee;
            [DataMember(IsRequired = false)]
            public double GrossLoanAmount;
            [DataMember(IsRequired = false)]
            public double EMICardLimit;
            [DataMember(IsRequired = false)]
            public string DONumber;
            [DataMember(IsRequired = false)]
            public string AdvanceEMI;
            [DataMember(IsRequired = false)]
            public string CreatedOn;
            [DataMember(IsRequired = false)]
            public string SchemeId;
            [DataMember(IsRequired = false)]
            public string Status;
            /// <summary>
            /// Held as an int, unlike the string fields around it, so a non-numeric value here
            /// affects deserialization of the reply as a whole.
            /// </summary>
            [DataMember(IsRequired = false)]
            public int DUEDAY;
            [DataMember(IsRequired = false)]
            public string CustomerName;
            [DataMember(IsRequired = false)]
            public string DealID;
            [DataMember(IsRequired = false)]
            public string CobrandCardLimit;
            [DataMember(IsRequired = false)]
            public string Tenure;
            [DataMember(IsRequired = false)]
            public string MAKE;
            [DataMember(IsRequired = false)]
            public string DealerCode;
            [DataMember(IsRequired = false)]
            public string CustomerPhoneNo;
            [DataMember(IsRequired = false)]
            public string DMEID;
            [DataMember(IsRequired = false)]
            public string SerialNo;
            [DataMember(IsRequired = false)]
            public string InvoiceAmount;
            [DataMember(IsRequired = false)]
            public string ParentID;
            /// <summary>
            /// Field1 to Field15 are passed through unchanged as strings. This code neither reads
            /// nor fills them.
            /// </summary>
            [DataMember(IsRequired = false)]
            public string Field1;
            [DataMember(IsRequired = false)]
            public string Field2;
            [DataMember(IsRequired = false)]
            public string Field3;
            [DataMember(IsRequired = false)]
            public string Field4;
            [DataMember(IsRequired = false)]
            public string Field5;
            [DataMember(IsRequired = false)]
            public string Field6;
            [DataMember(IsRequired = false)]
            public string Field7;
            [DataMember(IsRequired = false)]
            public string Field8;
            [DataMember(IsRequired = false)]
            public string Field9;
            [DataMember(IsRequired = false)]
            public string Field10;
            [DataMember(IsRequired = false)]
            public string Field11;
            [DataMember(IsRequired = false)]
            public string Field12;
            [DataMember(IsRequired = false)]
            public string Field13;
            [DataMember(IsRequired = false)]
            public string Field14;
            [DataMember(IsRequired = false)]
            public string Field15;
            [DataMember(IsRequired = false)]
            public string VAN;
            [DataMember(IsRequired = false)]
            public string CustomerPAN;
            [DataMember(IsRequired = false)]
            public string PinCode;
            [DataMember(IsRequired = false)]
            public string CITY;
            [DataMember(IsRequired = false)]
            public string STATE;
            [DataMember(IsRequired = false)]
            public string customerGSTIN;
            [DataMember(IsRequired = false)]
            public string InvoiceExpiryDate;
            [DataMember(IsRequired = false)]
            public string assetCategory;
            [DataMember(IsRequired = false)]
            public string ManufacturerName;
            [DataMember(IsRequired = false)]
            public string DealerName;
            [DataMember(IsRequired = false)]
            public string CustomerFirstName;
            [DataMember(IsRequired = false)]
            public string CustomerMiddleName;
            [DataMember(IsRequired = false)]
            public string CustomerLastName;
            [DataMember(IsRequired = false)]
            public string CustomerEmailID;
            [DataMember(IsRequired = false)]
            public string AddressLine1;
            [DataMember(IsRequired = false)]
            public string AddressLine2;
            [DataMember(IsRequired = false)]
            public string AddressLine3;
            [DataMember(IsRequired = false)]
            public string Area;
            [DataMember(IsRequired = false)]
            public string Landmark;
            [DataMember(IsRequired = false)]
            public string CdLine;
            [DataMember(IsRequired = false)]
            public string AppliancesLine;
            [DataMember(IsRequired = false)]
            public string DigitalLine;
            [DataMember(IsRequired = false)]
            public string AddOnCardRequested;
            [DataMember(IsRequired = false)]
            public string AddOnCardCharges;
            [DataMember(IsRequired = false)]
            public string InstaCardActivationFees;
            [DataMember(IsRequired = false)]
            public string ModelNo;
            [DataMember(IsRequired = false)]
            public string ImpsCharges;
            [DataMember(IsRequired = false)]
            public string NetTenure;
            [DataMember(IsRequired = false)]
            public string SubventionPercentage;
            [DataMember(IsRequired = false)]
            public string TotalGSTOnDBD;
            [DataMember(IsRequired = false)]
            public string RiskPoolAmount;
            [DataMember(IsRequired = false)]
            public string TotalDeductions;
            [DataMember(IsRequired = false)]
            public string ProductEMI;
            [DataMember(IsRequired = false)]
            public string TotalEMI;
            [DataMember(IsRequired = false)]
            public string PromoPayableByBFLPrcent;
            [DataMember(IsRequired = false)]
            public string PromoPayableByRetailerPrcent;
            [DataMember(IsRequired = false)]
            public string PromoPayableByManufacturerPrcent;
            [DataMember(IsRequired = false)]
            public string PromoPayableByBFLValue;
            [DataMember(IsRequired = false)]
            public string PromoPayableByRetailerValue;
            [DataMember(IsRequired = false)]
            public string PromoPayableByManufacturerValue;
            [DataMember(IsRequired = false)]
            public string TotalPromoValue;
            [DataMember(IsRequired = false)]
            public string UpfrontInterest;
            [DataMember(IsRequired = false)]
            public string ServiceCharge;
            [DataMember(IsRequired = false)]
            public string TotalPromoPrcent;
            [DataMember(IsRequired = false)]
            public string TenderTypeID;

        }

        /// <summary>
        /// Request body for UploadInvoice, serialized whole by ClassToJson. No DataMember sets a
        /// Name, so each field name, with its exact casing (for example product_Invoice_Amount),
        /// becomes the JSON key. Renaming a field therefore changes the payload.
        /// </summary>
        [DataContract]
        public class FCAPOSBajajDocUploadInfo
        {
            [DataMember]
            public string id;
            /// <summary>
            /// One entry per attached document. The constructor fills it with an empty list.
            /// </summary>
            [DataMember]
            public List<FCAPOSBajajDocUploadFileInfo> files;
            [DataMember]
            public string opportunityName;
            [DataMember]
            public string invoiceNumber;
            [DataMember]
            public string invoiceDate;
            [DataMember]
            public string txt1;
            [DataMember]
            public string txt2;
            [DataMember]
            public string txt3;
            /// <summary>
            /// The only numeric member of the upload body. All other values are sent as strings.
            /// </summary>
            [DataMember]
            public double product_Invoice_Amount;
            [DataMember]
            public string customer_Address;
            [DataMember]
            public string imei_Serial_No;
            [DataMember]
            public string customer_Name;
            [DataMember]
            public string dealer_Name;
            [DataMember]
            public string model_Details;

            /// <summary>
            /// An object created with new starts with an empty files list, so callers can Add files
            /// without a null check.
            /// </summary>
            public FCAPOSBajajDocUploadInfo()
            {
                this.files = new List<FCAPOSBajajDocUploadFileInfo>();
            }

        }
        /// <summary>
        /// One uploaded document. body carries the file content as a string in whatever form the
        /// caller supplies, and ClassToJson sends it unchanged.
        /// </summary>
        [DataContract]
        public class FCAPOSBajajDocUploadFileInfo
        {
            [DataMember]
            public string name;
            [DataMember]
            public string fileType;
            [DataMember]
            public string body;
            [DataMember]
            public string docType;
        
        }

        #endregion



        /// <summary>
        /// Chooses which endpoint GetURL builds.
        /// </summary>
        public enum url_type
        {
            GetAuthToken,
            DORequest,
            UploadInvoice
        }



        /// <summary>
        /// Builds the endpoint from the bases in IntegrationBaseURL. dealID and partner are used
        /// only for DORequest and are appended to the query string as given. For example, dealID
        /// "D1" and partner "P9" produce "...DODetails?dealId=D1&amp;partner=P9". IsProduction has
        /// no effect on the token URL.
        /// </summary>
        private static string GetURL(url_type urltype, bool IsProduction, string dealID = "", string partner = "")
        {
            string Url = "";


            switch (urltype)
            {
                // The token URL comes from its own base, not from the production or UAT base.
                case url_type.GetAuthToken:
                    Url = IntegrationBaseURL.BajajAuth + "/bajajfinance.in/oauth2/token";
                    break;
                // The production and UAT paths differ in a path segment as well as the base
                // (DOVSWS against DOWS), so edit both branches when either one changes.
                case url_type.DORequest:
                    if (IsProduction)
                    {
                        Url = IntegrationBaseURL.BajajProduction + "/POSReinventDOVSWS/DODetails?dealId=" + dealID + "&partner=" + partner;
                    }
                    else
                    {
                        Url = IntegrationBaseURL.BajajUAT + "/POSReinventDOWS/DODetails?dealId=" + dealID + "&partner=" + partner;
                    }
                    break;
                // Both upload branches use the same path and differ only in the base.
                case url_type.UploadInvoice:
                    if (IsProduction)
                    {
                        Url = IntegrationBaseURL.BajajProduction + "/POSISDDocsUploadWS/SubmitDocument";
                    }
                    else
                    {
                        Url = IntegrationBaseURL.BajajUAT + "/POSISDDocsUploadWS/SubmitDocument";
                    }
                    break;
                // An unlisted value leaves Url as the empty string, which callers then pass to
                // RestClient.
                default:
                    break;
            }
            return Url;
        }

        #region GetAuthToken
        /// <summary>
        /// Posts a client-credentials grant and returns Ok with the access token in JsonDataTable.
        /// It returns Error for a blank reply, an unparseable reply or a missing access_token. Both
        /// public operations depend on it, and it is always called first.
        /// </summary>
        private static IntegrationRetObject GetAuthToken(IntegrationSetup setup)
        {
            string Url = GetURL(url_type.GetAuthToken, true);
            // Sets the protocol on ServicePointManager, which is process-wide, so every later
            // connection in the process is affected, not just this request.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            var client = new RestSharp.RestClient(Url);
            client.Timeout = -1;
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            // The boundary value comes from the current clock, so it changes on almost every call.
            request.AddHeader("Content-Type", "multipart/form-data; boundary=" + CreateFormDataBoundary());
            request.AddHeader("Content-Length", "614");
            request.AddHeader("Host", "login.microsoftonline.com");
            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("client_id", setup.client_id);
            request.AddParameter("client_secret", setup.client_secret);
            request.AddParameter("resource", "https://management.azure.com");
            string response = client.Execute(request).Content;

            // A blank body is returned as Error before any parsing, without being logged.
            if (string.IsNullOrWhiteSpace(response))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from BajajFin : GetOTPForSignup: " + response);
            }
            // Parsed dynamically, so access_token below is looked up by name at run time.
            dynamic tempres = IntegrationConvert.JsonToDynamicObject(response);
            if (tempres == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Bajaj Fin Signup Generate OTP Failure : " + response, "BajajFin");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response);
            }

            // Without an access_token member the token comes out blank, and the call ends in the
            // branch below.
            string token = IntegrationConvert.ToString(tempres.access_token);
            if (string.IsNullOrWhiteSpace(token))
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Bajaj Fin access_token Failure : " + response, "BajajFin");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + response);
            }
            else
            {
                // The token travels in JsonDataTable. The public operations read it from there,
                // and later overwrite the same field with their own result.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = token };
            }

        }
        /// <summary>
        /// Returns a run of dashes followed by DateTime.Now.Ticks in lowercase hex. For ticks equal
        /// to 255 the suffix would be "ff". Two calls within the same tick return the same string.
        /// </summary>
        private static string CreateFormDataBoundary()
        {
            return "---------------------------" + DateTime.Now.Ticks.ToString("x");
        }

        #endregion

        #region GetDORequest
        /// <summary>
        /// Fetches the DO details for deal_id. On success JsonDataTable holds DoDetails as JSON.
        /// Any failure from the token step is returned unchanged.
        /// </summary>
        public static IntegrationRetObject GetDORequest(IntegrationSetup setup, string deal_id)
        {
            // A new token is requested on every call, since nothing is cached.
            IntegrationRetObject TokenResult = GetAuthToken(setup);
            if (TokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return TokenResult;

            string Token = TokenResult.JsonDataTable;
            // IsProduction is passed as true, so this path always takes the production base.
            string Url = GetURL(url_type.DORequest, true, deal_id, setup.partner_code);
            var client = new RestSharp.RestClient(Url);
            client.Timeout = -1;
            var request = new RestSharp.RestRequest(RestSharp.Method.GET);
            request.AddHeader("Authorization", "Bearer " + Token);
            request.AddHeader("Ocp-Apim-Subscription-Key", setup.ocp_apim_subs_key);
            string response = client.Execute(request).Content;
            if (string.IsNullOrWhiteSpace(response))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from BajajFin : GetDORequest Token: " + Token);
            }
            // The `as` cast gives null when the conversion returns nothing or returns a different
            // type. The null check below handles both cases.
            FinanceApprovalMain tempres = IntegrationConvert.JsonToClass((typeof(FinanceApprovalMain)), response) as FinanceApprovalMain;
            if (tempres == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Bajaj Fin GetDORequest Unable to cast response : " + response, "BajajFin");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response);
            }

            // Only the exact string "00" counts as success. Any other code, including a missing
            // one, goes to the Error branch.
            if (IntegrationConvert.ToString(tempres.ResponseCode) == "00")
            {
                // The token result object is reused: JsonDataTable is overwritten with the DO
                // JSON, and Message and ReturnCode are reset. The caller therefore receives the
                // details, not the token.
                TokenResult.JsonDataTable = IntegrationConvert.ClassToJson(tempres.DoDetails);
                TokenResult.Message = "";
                TokenResult.ReturnCode = IntegrationReturnCode.Ok;
                return TokenResult;
            }
            else
            {
                // The service's own message is passed on as the error text.
                return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(tempres.ResponseMessage));
            }


        }

        #endregion

        #region UploadInvoice
        /// <summary>
        /// Sends info as a JSON body to the upload endpoint. The reply is judged by the same "00"
        /// rule as GetDORequest. On success JsonDataTable holds the serialized DoDetails from the
        /// reply.
        /// </summary>
        public static IntegrationRetObject UploadInvoice(IntegrationSetup setup, FCAPOSBajajDocUploadInfo info)
        {
            IntegrationRetObject TokenResult = GetAuthToken(setup);
            if (TokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return TokenResult;

            string Token = TokenResult.JsonDataTable;
            if (string.IsNullOrWhiteSpace(Token))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Token: ");
            }
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Token received", "BajajFin");
            // As with the DO request, the production base is always chosen here.
            string Url = GetURL(url_type.UploadInvoice, true);
            var client = new RestSharp.RestClient(Url);
            client.Timeout = -1;
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            request.AddHeader("Authorization", "Bearer " + Token);
            request.AddHeader("Ocp-Apim-Subscription-Key", setup.ocp_apim_subs_key);
            request.AddHeader("Content-Type", "application/json");
            // The whole info object is serialized, including an empty files list.
            string strbody = IntegrationConvert.ClassToJson(info);
            // Only the length of the body goes to the info log, not its contents.
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Body length : " + strbody.Length, "BajajFin");
            // With ParameterType.RequestBody, strbody is sent as the raw request body rather than
            // as a form field. The name argument supplies the content type.
            request.AddParameter("application/json", strbody, RestSharp.ParameterType.RequestBody);
            string response = client.Execute(request).Content;
            if (string.IsNullOrWhiteSpace(response))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from BajajFin : UploadInvoice Token: " + Token);
            }
            // The upload reply is parsed with the same envelope type as the DO reply, so only
            // ResponseCode, ResponseMessage and DoDetails are read from it.
            FinanceApprovalMain tempres = IntegrationConvert.JsonToClass((typeof(FinanceApprovalMain)), response) as FinanceApprovalMain;
            if (tempres == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Bajaj Fin UploadInvoice Unable to cast response : " + response, "BajajFin");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response);
            }

            // Success again requires ResponseCode "00". An Ok result therefore means the service
            // accepted the upload, not merely that the HTTP call completed.
            if (IntegrationConvert.ToString(tempres.ResponseCode) == "00")
            {
                // The same reuse as in GetDORequest: the token in JsonDataTable is replaced by the
                // reply's DoDetails before returning.
                TokenResult.JsonDataTable = IntegrationConvert.ClassToJson(tempres.DoDetails);
                TokenResult.Message = "";
                TokenResult.ReturnCode = IntegrationReturnCode.Ok;
                return TokenResult;
            }
            else
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(tempres.ResponseMessage));
            }
        } 

        #endregion


    }
}
