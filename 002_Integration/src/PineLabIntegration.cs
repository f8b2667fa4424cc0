/*
 * Sends payment transaction calls to the PineLab service: uploading a billed transaction, querying
 * its status and cancelling it. Each public method rejects a null request, serializes it to JSON
 * and logs it with the security token masked. It then posts it through postData to the UAT or
 * production URL chosen by is_production and parses the reply into the matching response class. A
 * ResponseCode of 0 yields an Ok IntegrationRetObject whose JsonDataTable holds the parsed reply;
 * any other code becomes an Error. MerchantID and SecurityToken travel inside each request body,
 * and GetStatus also flattens tag/value pairs from the reply into named fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Integration
{
    public static class PineLabIntegration
    {
        /// <summary>
        /// Values are set explicitly, so each name keeps its number even if members are reordered
        /// or new ones are inserted.
        /// </summary>
        public enum RequestMode
        {
            Normal=0,
            BrandIMEI=1,
            PaperPOS=2,
            BankEMI=3,
            AmazonPay =4,
            UPISalesWithGST=5,
            SaleWithWithoutInstanstDiscount=6,
        }
        /// <summary>
        /// For example, production with UploadBilledTransaction gives PineLabProduction +
        /// "/API/CloudBasedIntegration/V1//UploadBilledTransaction". The two slashes appear because
        /// the base has no trailing slash and each case string begins with "//". An unknown value
        /// returns an empty string. WebRequest.Create then throws inside postData's try, the
        /// failure is logged, and the caller reports a blank response.
        /// </summary>
        static string GetURL(url_type urltype, bool production)
        {
            string baseURL = (production) ? IntegrationBaseURL.PineLabProduction + "/API/CloudBasedIntegration/V1" : IntegrationBaseURL.PineLabUAT + "/API/CloudBasedIntegration/V1";
            switch (urltype)
            {
                case url_type.UploadBilledTransaction:
                    return baseURL + "//UploadBilledTransaction";
                case url_type.GetStatus:
                    return baseURL + "//GetCloudBasedTxnStatus";
                case url_type.CancelTransaction:
                    return baseURL + "//CancelTransaction";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// One member per public operation. GetURL maps each member to its path.
        /// </summary>
        enum url_type
        {
            UploadBilledTransaction,
            GetStatus,
            CancelTransaction
        }

        /// <summary>
        /// Replaces every occurrence of token in data with "***" for the log; the string actually
        /// posted keeps the token. A null or empty data or token returns data unchanged, because
        /// string.Replace throws on a null or empty search value and on a null target. Example:
        /// {"SecurityToken":"abc1"} with token "abc1" logs as {"SecurityToken":"***"}. If the same
        /// characters appear in another field, they are masked there too.
        /// </summary>
        static string MaskToken(string data, string token)
        {
            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(token))
            {
                return data;
            }
            return data.Replace(token, "***");
        }

        /// <summary>
        /// Chooses the base URL from is_production and sends no Authorization header, since the
        /// token travels inside dataString. Returns the reply body on success. Every exception is
        /// caught and logged, and the method falls through to the return below.
        /// </summary>
        static string postData(url_type urltype, string dataString, bool is_production)
        {
            string url = GetURL(urltype, is_production);
            string result = string.Empty;
            System.Net.WebResponse response = null;
            System.IO.Stream stream = null;
            try
            {
                // Sets TLS 1.2 process-wide, so every later WebRequest in the process uses it too.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                // 12,000,000 ms is 200 minutes before the request times out.
                request.Timeout = 12000000; //in millisecodes
                request.ContentType = "application/json";
                request.Method = "POST";
                // Must match the bytes written. The StreamWriter below writes UTF-8 without a byte
                // order mark, so a multi-byte character such as "é" adds 2 to this count.
                request.ContentLength = Encoding.UTF8.GetByteCount(dataString);

                // The writer must be disposed, closing the request stream, before GetResponse is
                // called.
                using (var stream2 = new System.IO.StreamWriter(request.GetRequestStream()))
                {
                    stream2.Write(dataString);
                }

                result = string.Empty;
                // GetResponse throws for HTTP error statuses, so only success replies are read
                // here.
                using (var stream2 = new System.IO.StreamReader(request.GetResponse().GetResponseStream()))
                {
                    result = stream2.ReadToEnd();
                }

                return result;

            }
            catch (Exception ex)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Request failed " + ex.ToString(), "PineLab_");
                // One catch handles all exceptions. The as-cast picks out WebException, and only a
                // WebException that carries a Response, meaning an HTTP error status rather than a
                // timeout or connection failure, has a body to read.
                var webEx = ex as System.Net.WebException;
                if (webEx != null && webEx.Response != null)
                {
                    try
                    {
                        response = webEx.Response;
                        stream = response.GetResponseStream();
                        // Disposing the reader also closes stream; the finally block then closes
                        // it again, which Stream permits.
                        using (var reader = new System.IO.StreamReader(stream))
                        {
                            result = ex.Message + " " + reader.ReadToEnd();
                        }
                    }
                    catch (Exception readEx)
                    {
                        // If the body can't be read, the failure is logged and result stays empty,
                        // so the caller reports a blank response.
                        ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to read error response " + readEx.Message, "PineLab_");
                    }
                }
            }
            finally
            {
                // stream and response are set only on the WebException path, so this cleanup acts
                // only there.
                if (stream != null)
                {
                    stream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }

            // Reached only after an exception. With an error reply, result holds the error and its body,
            // which callers can't read as a reply and pass on; otherwise it is empty (a blank response).
            return result;
        }

        /// <summary>
        /// Serializable settings record. The public methods take is_production as a bool argument,
        /// and request objects carry their own MerchantID and SecurityToken, rather than reading
        /// them from this type.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class IntegrationSetup
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int merchant_id;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string security_token;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool is_production;
        }

        /// <summary>
        /// IsRequired = false is already the DataMember default, so marked and unmarked fields
        /// serialize alike. Under a data contract serializer IsRequired only governs reading, so
        /// the int fields are still written, as 0 when unset.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class UploadBilledTransactionRequest
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string TransactionNumber;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int SequenceNumber;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string AllowedPaymentMode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string MerchantStorePosCode;

            /// <summary>
            /// An int here, so the value sent has no fractional part. StatusInfoResponse.Amount is
            /// a double.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int Amount;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string UserID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int MerchantID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string SecurityToken;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string IMEI;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string CustomerMobileNumber;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int AutoCancelDurationInMinutes;

            /// <summary>
            /// UploadBilledTransaction resets this field and ProductCode to 0 before serializing,
            /// so any value a caller sets here is not sent.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public int oemid;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public int ProductCode;
        }

        /// <summary>
        /// Carries PlutusTransactionReferenceID. StatusInfoRequest and CancelTransactionRequest
        /// each have a field with the same name.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class UploadBilledTransactionResponse
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ResponseCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string ResponseMessage;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int PlutusTransactionReferenceID;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string[] AdditionalInfo;
        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class StatusInfoRequest
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int MerchantID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string SecurityToken;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string IMEI;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string UserID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string MerchantStorePosCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int PlutusTransactionReferenceID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string TransactionNumber;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string[] AdditionalInfo;
        }

        /// <summary>
        /// BankTID, PaymentMode and Amount may come from the reply's own members. GetStatus then
        /// overwrites them from TransactionData whenever a matching tag is present.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class StatusInfoResponse
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ResponseCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string ResponseMessage;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int PlutusTransactionReferenceID;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public List<StatusInfoResponseTransactionData> TransactionData;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string CardNumber;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public double InstantDiscount;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public double Amount;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string BankTID;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string PaymentMode;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string AcquirerName;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string CardType;
        }

        /// <summary>
        /// One tag/value pair from a status reply. GetStatus acts on the tags "TID", "PaymentMode"
        /// and "Amount" and ignores all others.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class StatusInfoResponseTransactionData
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Tag;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Value;
        }

        /// <summary>
        /// Unlike StatusInfoRequest, this has no TransactionNumber or UserID. It names the
        /// transaction by PlutusTransactionReferenceID and sends an Amount.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class CancelTransactionRequest
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int MerchantID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string SecurityToken;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string IMEI;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string MerchantStorePosCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int PlutusTransactionReferenceID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int Amount;

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
            public string[] AdditionalInfo;
        }

        /// <summary>
        /// A successful cancel's JsonDataTable carries only these two members.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class CancelTransactionResponse
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ResponseCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string ResponseMessage;
        }


        /// <summary>
        /// Returns Error for a null info, a blank reply, a reply that doesn't become
        /// UploadBilledTransactionResponse, or a nonzero ResponseCode. Otherwise returns Ok with
        /// the parsed reply. info is changed in place, so the caller sees oemid and ProductCode set
        /// to 0 after the call.
        /// </summary>
        public static IntegrationRetObject UploadBilledTransaction(RequestMode request_mode, UploadBilledTransactionRequest info, bool is_production)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");
            }

            //Intialise optional values
            info.oemid = 0;
            info.ProductCode = 0;
            
            // Serialization follows the two resets, so the JSON sent always carries 0 for oemid
            // and ProductCode.
            string data = IntegrationConvert.ClassToJson(info);
            // Only the logged copy is masked; data itself is posted with the real token.
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "info " + MaskToken(data, info.SecurityToken), "PineLab_");

            string retval = postData(url_type.UploadBilledTransaction, data, is_production);
            // The reply is logged exactly as received, without masking.
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "response " + retval, "PineLab_");

            // Blank covers a success reply with an empty body and any failure in postData that
            // left no readable error body.
            if (string.IsNullOrWhiteSpace(retval))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PineLab");
            }

            UploadBilledTransactionResponse retInfo = IntegrationConvert.JsonToClass(typeof(UploadBilledTransactionResponse), retval) as UploadBilledTransactionResponse;
            if (retInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to cast response " + retval, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + retval);
            }

            // Zero is the only success code. For example, ResponseCode 1 with ResponseMessage
            // "Invalid" returns "Error Invalid".
            if (retInfo.ResponseCode != 0)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Error " + retInfo.ResponseMessage, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + retInfo.ResponseMessage);
            }            

            // JsonDataTable holds retInfo serialized again, not the raw reply in retval.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(retInfo) };
        }

        /// <summary>
        /// Runs the same checks as UploadBilledTransaction, then copies tagged values into named
        /// fields before serializing. As a result, the caller's JSON shows the flattened BankTID,
        /// PaymentMode and Amount.
        /// </summary>
        public static IntegrationRetObject GetStatus(StatusInfoRequest info, bool is_production)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");
            }

            string data = IntegrationConvert.ClassToJson(info);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "info " + MaskToken(data, info.SecurityToken), "PineLab_");

            string retval = postData(url_type.GetStatus, data, is_production);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "response " + retval, "PineLab_");

            if (string.IsNullOrWhiteSpace(retval))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PineLab");
            }

            StatusInfoResponse retInfo = IntegrationConvert.JsonToClass(typeof(StatusInfoResponse), retval) as StatusInfoResponse;
            if (retInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to cast response " + retval, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + retval);
            }

            if (retInfo.ResponseCode != 0)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Error " + retInfo.ResponseMessage, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + retInfo.ResponseMessage);
            }

            if(retInfo.TransactionData != null)
            {
                foreach (PineLabIntegration.StatusInfoResponseTransactionData item in retInfo.TransactionData)
                {
                    if(item.Tag == "TID")
                    {
                        retInfo.BankTID = item.Value;
                    }
                    else if (item.Tag == "PaymentMode")
                    {
                        retInfo.PaymentMode = item.Value;
                    }
                    else if (item.Tag == "Amount")
                    {
                        retInfo.Amount = IntegrationConvert.ToDouble(item.Value);
                    }
                }
            }

            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(retInfo) };
        }

        /// <summary>
        /// Same flow as the other two methods, with no post-processing. The Ok result carries only
        /// ResponseCode and ResponseMessage.
        /// </summary>
        public static IntegrationRetObject CancelTransaction(CancelTransactionRequest info, bool is_production)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");
            }

            string data = IntegrationConvert.ClassToJson(info);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "info " + MaskToken(data, info.SecurityToken), "PineLab_");

            // The request goes to the CancelTransaction path under the base URL chosen by
            // is_production.
            string retval = postData(url_type.CancelTransaction, data, is_production);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "response " + retval, "PineLab_");

            if (string.IsNullOrWhiteSpace(retval))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PineLab");
            }

            CancelTransactionResponse retInfo = IntegrationConvert.JsonToClass(typeof(CancelTransactionResponse), retval) as CancelTransactionResponse;
            if (retInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to cast response " + retval, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + retval);
            }

            // A nonzero code returns the service's message after "Error ", as in the other two
            // methods.
            if (retInfo.ResponseCode != 0)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Error " + retInfo.ResponseMessage, "PineLab_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + retInfo.ResponseMessage);
            }

            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(retInfo) };
        }
    }
}
