/*
 * Builds a customer onboarding upload, sends it to the OneAssist service and turns the JSON reply
 * into an IntegrationRetObject. Callers fill an UploadRequestInfo tree and pass it to
 * UploadRequest with an authorization value. The tree holds customers, each with their own assets,
 * plus addresses, order details and payment details. UploadRequest serializes the tree and posts
 * it through postData, with the authorization value as the Authorization header. It then parses
 * the reply as UploadRequestResponseInfo and reports Ok only when status reads "success". Request,
 * reply and failure details are logged under the "OneAssist_" prefix.
 */
using System;
using System.Linq;
using System.Text;

namespace Integration
{
    public static class OneAssistIntegration
    {
        /// <summary>
        /// Serializable settings record. UploadRequest takes authorization as a separate string
        /// argument, not as this type.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class IntegrationSetup
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int initiatingSystem;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string partnerCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string authorization;
        }

        /// <summary>
        /// Root of the upload payload. customerInfo and addressInfo are both arrays at this level,
        /// so addresses sit beside the customers rather than inside each one. orderInfo and
        /// paymentInfo are single objects. DataMember sets no Name, so a data contract serializer
        /// uses each field name as its key, and renaming a field here changes the JSON that is
        /// sent.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class UploadRequestInfo
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int initiatingSystem;

            /// <summary>
            /// The blank line after the attribute has no effect; the attribute still applies to
            /// customerInfo.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]

            public OneAssistIntegration.CustomerInfo[] customerInfo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public AddressInfo[] addressInfo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public OrderInfo orderInfo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public PaymentInfo paymentInfo;
        }

        /// <summary>
        /// One customer entry. Each entry carries its own assetInfo array, so devices are nested
        /// under their owner rather than kept in one flat list for the whole request.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class CustomerInfo
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string firstName;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string emailId;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mobileNumber;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string gender;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string relationship;

            /// <summary>
            /// Kept as a plain string; nothing in this file applies or checks a date format, so the
            /// caller supplies the text exactly as it should be sent.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string customerdob;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public OneAssistIntegration.AssetInfo[] assetInfo;

        } 

        /// <summary>
        /// One insured item. invoiceValue is a double, while invoiceDate, like every date in these
        /// contracts, stays a string.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class AssetInfo
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string productCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string assetMake;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string assetModel;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string serialNo1;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string serialNo2;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string invoiceDate;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public double invoiceValue;
        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class AddressInfo
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string addrType;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string addrLine1;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string addrLine2;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string pinCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string cityCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string stateCode;
        }

        /// <summary>
        /// This partnerCode is separate from IntegrationSetup.partnerCode; nothing in this file
        /// copies one into the other.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class OrderInfo
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string planCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string partnerCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string partnerBUCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string applicationNo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string applicationDate;

        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class PaymentInfo
        {

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string paymentMode;

        }

        /// <summary>
        /// Shape of the reply. UploadRequest reads only status, and message only for logging. The
        /// nested order, membership and product parts reach the caller only as JSON through
        /// JsonDataTable.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute()]
        public class UploadRequestResponseInfo
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public CustomerOrderInfo customerOrderInfo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public MembershipInfo membershipInfo;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public ProductInfo productInfo;

            /// <summary>
            /// Compared with "success" by ordinal, case-sensitive equality, so "Success" or "
            /// success" counts as a failure.
            /// </summary>
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string status;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string message;
        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class CustomerOrderInfo
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string orderID;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string planName;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public double price;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public double discount;
        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class MembershipInfo
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string membershipNumber;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string startDate;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string endDate;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public int primaryCustomerId;
        }

        [System.Runtime.Serialization.DataContractAttribute()]
        public class ProductInfo
        {
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string productCode;

            [System.Runtime.Serialization.DataMemberAttribute()]
            public string productName;
        }

        /// <summary>
        /// Has a single member. Any other value cast into this type falls to the default branch of
        /// GetURL.
        /// </summary>
        enum url_type
        {
            UploadRequest
        }

        /// <summary>
        /// Picks the UAT or production base URL from IntegrationBaseURL and appends the onboarding
        /// path. Any value other than UploadRequest, such as (url_type)5, returns an empty string.
        /// WebRequest.Create then throws UriFormatException, postData's general catch logs it, and
        /// UploadRequest reports a blank response.
        /// </summary>
        static string GetURL(OneAssistIntegration.url_type urltype, bool production)
        {
            switch (urltype)
            {
                case OneAssistIntegration.url_type.UploadRequest:
                    if (!production)
                    {
                        return IntegrationBaseURL.OneAssistUAT + "/apigateway/OASYS/webservice/rest/customer/onboardCustomer";
                    }

                    return IntegrationBaseURL.OneAssistProduction + "/apigateway/OASYS/webservice/rest/customer/onboardCustomer";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// POSTs dataString as JSON to the URL for urltype and returns the reply body. GetURL
        /// receives true here, so the request goes to the production base URL whatever the caller
        /// intends. Exceptions from the request are caught and logged. A WebException yields the
        /// error reply body when there is one; other exceptions leave result empty.
        /// </summary>
        static string postData(OneAssistIntegration.url_type urltype, string dataString, string authorization)
        {
            string url = GetURL(urltype, true);
            string result = string.Empty;
            System.Net.WebResponse response = null;
            System.IO.Stream stream = null;
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this assignment makes
                // TLS 1.2 the only protocol for every later WebRequest in the process, not just
                // this one.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                // 12,000,000 ms is 12,000 seconds, or 200 minutes, before the request times out.
                request.Timeout = 12000000; //in millisecodes
                request.ContentType = "application/json";
                request.Method = "POST";
                // ContentLength must equal the number of bytes written. A StreamWriter over a
                // stream writes UTF-8 without a byte order mark, so the UTF-8 byte count matches.
                // For example, "é" counts as 2 bytes, not 1 char.
                request.ContentLength = Encoding.UTF8.GetByteCount(dataString);
                request.Headers.Add("Authorization", authorization);

                // Disposing the writer closes the request stream, which must happen before
                // GetResponse is called.
                using (var stream2 = new System.IO.StreamWriter(request.GetRequestStream()))
                {
                    stream2.Write(dataString);
                }

                result = string.Empty;
                // GetResponse throws WebException for HTTP error statuses such as 400 or 500, so
                // this block only reads replies with a success status.
                using (var stream2 = new System.IO.StreamReader(request.GetResponse().GetResponseStream()))
                {
                    result = stream2.ReadToEnd();
                }

                return result;

            }
            catch (System.Net.WebException ex)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Request failed " + ex, "OneAssist_");
                // ex.Response is null when no reply arrived, as with a timeout or a connection
                // failure. It is set for HTTP error statuses, and only then is a body read.
                response = ex.Response;
                if (response != null)
                {
                    try
                    {
                        stream = response.GetResponseStream();
                        // The error body becomes the return value, so UploadRequest tries to parse
                        // it as a normal reply. A body without status "success" ends as an Error
                        // that carries the whole body.
                        result = new System.IO.StreamReader(stream).ReadToEnd();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Request failed " + ex, "OneAssist_");
            }
            finally
            {
                // stream and response are assigned only in the WebException branch, so this
                // cleanup acts only on that path.
                if (stream != null)
                {
                    stream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }

            // Reached only after an exception, which is logged. result then holds any error reply
            // body, or is empty when the server sent none.
            return result;
        }

        /// <summary>
        /// Returns Error for a null info, a blank reply, a reply that doesn't become
        /// UploadRequestResponseInfo, or a status other than "success". Otherwise returns Ok with
        /// the parsed reply. For example, a reply with status "failure" and message "Invalid plan"
        /// logs "Error Invalid plan" but returns "Error " followed by the whole reply text.
        /// </summary>
        public static IntegrationRetObject UploadRequest(string authorization, OneAssistIntegration.UploadRequestInfo info)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "OneAssist_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");
            }

            string data = IntegrationConvert.ClassToJson(info);
            // The full payload is logged unmasked, including names, email addresses and mobile
            // numbers.
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "info " + data, "OneAssist_");

            string retval = postData(OneAssistIntegration.url_type.UploadRequest, data, authorization);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "response " + retval, "OneAssist_");

            // Blank here covers a success reply with no body and every failure inside postData
            // that produced no error body.
            if (string.IsNullOrWhiteSpace(retval))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from OneAssist");
            }

            // The as-cast gives null when JsonToClass returns null or an object of another type.
            OneAssistIntegration.UploadRequestResponseInfo retInfo = IntegrationConvert.JsonToClass(typeof(OneAssistIntegration.UploadRequestResponseInfo), retval) as OneAssistIntegration.UploadRequestResponseInfo;
            if (retInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to cast response " + retval, "OneAssist_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + retval);
            }

            if (retInfo.status != "success")
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Error " + retInfo.message, "OneAssist_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + retval);
            }

            // JsonDataTable holds retInfo serialized again, not the raw reply text in retval.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(retInfo) };
        }
    }
}
