/*
 * Sends three kinds of signed requests to a payment gateway over HTTP: a payment request pushed to
 * a mobile number, a QR code request, and a transaction status check. Each public method builds
 * its payload, computes an SHA-256 "x-verify" header from the payload, endpoint path and merchant
 * key, then sends the request. Every response goes through the same steps: empty text, a null
 * parse or success == false gives an Error result, and otherwise the "data" node is returned as
 * JSON. All methods share the static constants and GetURL, and keep no state between calls.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Integration
{
    public static class PhonePeIntegration
    {
        //------------------------------------------- CONSTANTS -------------------------------------------//

        public static readonly string m_merchantId = "YOUR_MERCHANT_ID";
        /// <summary>
        /// The merchant key is appended to the endpoint path before hashing. Changing it changes
        /// every x-verify checksum but none of the URLs.
        /// </summary>
        public static readonly string m_merchantKey = "YOUR_MERCHANT_KEY";
        public static readonly string m_providerId = "CALVERIAPROVIDER";
        public static readonly string m_providerName = "CalveRia";  // Name of the integration
        public static readonly string m_providerDisplayName = "CalveRia";  // Name of the integration
        public static readonly string m_saltKey = "YOUR_SALT_KEY";
        /// <summary>
        /// Appended after "###" to every checksum, so with a value of 1 the header reads as 64 hex
        /// digits followed by "###1".
        /// </summary>
        public static readonly int m_saltIndex = 1;

        //---------------------------------------- TOP LEVEL METHODS --------------------------------------//

        // Generate Payment Link using this API. Response contains link to redirect
        public static IntegrationRetObject GeneratePaymentLink(LinkGenerationInput info, IntegrationSetup setup)
        {
            // The transaction id fills both transactionId and merchantOrderId, so one caller id
            // names both. The amount is sent exactly as the double it arrives as, with no scaling.
            dynamic parameters = new JObject();
            parameters.merchantId = m_merchantId;
            parameters.transactionId = info.transaction_id;
            parameters.merchantOrderId = info.transaction_id;
            parameters.amount = info.amount;
            // This request asks for an expiry of 180, ten times shorter than the 1800 sent by
            // GenerateQRCode.
            parameters.expiresIn = 180;
            parameters.instrumentType = "MOBILE";
            parameters.instrumentReference = info.mobile_no;
            parameters.storeId = setup.store_id;
            parameters.terminalId = setup.terminal_id;

            // Base 64 conversion
            string base64Body = IntegrationConvert.ToBase64String(Convert.ToString(parameters.ToString(Formatting.None)));
            // Generation of checksum
            string jsonSuffixString = "/v3/charge" + m_merchantKey;
            // The hash covers the exact base64Body string that is later sent in the body, followed
            // by the endpoint path and the key. If the path here and the path in m_URL differ, the
            // checksum will not match the request.
            string checksum = GenerateSha256ChecksumFromBase64Json(base64Body, jsonSuffixString);
            checksum = checksum + "###" + m_saltIndex;
            string m_URL = GetURL(url_type.LinkeRequest) + "/v3/charge";
            try
            {
                // The header must be added before GetRequestStream is called, because
                // HttpWebRequest rejects header changes once the request stream has been opened.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(m_URL);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("x-verify", checksum);

                #region Request Object

                // The body is a wrapper object whose only field, "request", holds the base64 text
                // rather than the raw parameters.
                dynamic request = new JObject();
                request.request = base64Body;
                string requestObject = JsonConvert.SerializeObject(request);
                // Disposing the writer closes the request stream, which must happen before
                // GetResponse so the body is complete when it is sent.
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(requestObject);
                }
                #endregion

                #region Making Response
                string result = string.Empty;
                // GetResponse throws WebException for non-success HTTP status codes, so those
                // cases reach the catch block, not the checks below.
                using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();

                    if (result.Length > 0)
                    {
                        dynamic obj = IntegrationConvert.JsonToDynamicObject(result);  // Create Dynamic JSON Object from the response

                        // The checks run in order: a null parse stops first, and only then is
                        // obj.success read. Any value other than false counts as success, and its
                        // data node is serialized back to JSON.
                        if (obj == null)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, "Response is null");
                        else if (obj.success == false)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, obj.message);
                        else
                        {
                            return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ClassToJson(obj.data));
                        }
                    }
                    else
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
                }
                #endregion

            }catch (Exception e){
                // Transport, parsing and dynamic-binding failures all become an Error result
                // carrying only the exception message, so the caller never sees a thrown
                // exception.
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Exception: " + e.Message);
            }
        }
        /// <summary>
        /// Follows the same steps as GeneratePaymentLink, but sends no instrumentType or mobile
        /// number, uses the QR init path for both hashing and the URL, and requests an expiry of
        /// 1800.
        /// </summary>
        public static IntegrationRetObject GenerateQRCode(LinkGenerationInput info, IntegrationSetup setup)
        {
            dynamic parameters = new JObject();
            parameters.merchantId = m_merchantId;
            parameters.transactionId = info.transaction_id;
            parameters.merchantOrderId = info.transaction_id;
            parameters.amount = info.amount;
            parameters.expiresIn = 1800;
            parameters.storeId = setup.store_id;
            parameters.terminalId = setup.terminal_id;

            // Base 64 conversion
            string base64Body = IntegrationConvert.ToBase64String(Convert.ToString(parameters.ToString(Formatting.None)));
            // Generation of checksum
            string jsonSuffixString = "/v3/qr/init" + m_merchantKey;
            string checksum = GenerateSha256ChecksumFromBase64Json(base64Body, jsonSuffixString);
            checksum = checksum + "###" + m_saltIndex;
            string m_URL = GetURL(url_type.QRCode) + "/v3/qr/init";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(m_URL);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("x-verify", checksum);

                #region Request Object

                dynamic request = new JObject();
                request.request = base64Body;
                string requestObject = JsonConvert.SerializeObject(request);
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(requestObject);
                }
                #endregion

                #region Making Response
                string result = string.Empty;
                using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();

                    if (result.Length > 0)
                    {
                        dynamic obj = IntegrationConvert.JsonToDynamicObject(result);  // Create Dynamic JSON Object from the response
                        
                        if (obj == null)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, "Response is null");
                        else if (obj.success == false)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, obj.message);
                        else
                        {
                            return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ClassToJson(obj.data));
                        }
                    }
                    else
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
                }
                #endregion

            }
            catch (Exception e)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of base64JsonString followed by jsonSuffixString and returns
        /// lowercase hex. An empty first argument, as used by VerifyPayment, hashes only the
        /// suffix.
        /// </summary>
        private static string GenerateSha256ChecksumFromBase64Json(string base64JsonString, string jsonSuffixString)
        {
            string checksum = null;
            SHA256 sha256 = SHA256.Create();
            var temp = base64JsonString + jsonSuffixString;
            foreach (byte theByte in sha256.ComputeHash(Encoding.UTF8.GetBytes(temp)))
            {
                // Each of the 32 hash bytes becomes two hex digits, for example 0x0A gives "0a",
                // so the result is always 64 characters. Adding to the initial null works because
                // string concatenation treats null as empty.
                checksum += String.Format("{0:x2}", theByte);
            }
            return checksum;
        }

        #region Verify Payment
        /// <summary>
        /// A GET request with no body: the checksum is built from the status path plus merchant key
        /// only.
        /// </summary>
        public static IntegrationRetObject VerifyPayment(string transaction_id)
        {
            string path = $"/v3/transaction/{m_merchantId}/{transaction_id}/status{m_merchantKey}";
            // path and endUrl must list the same segments in the same order. The key is appended
            // only to the hashed copy and never appears in the URL.
            string checksum = GenerateSha256ChecksumFromBase64Json("", path);
            checksum = checksum + "###" + m_saltIndex;
            string m_URL = GetURL(url_type.GetStatus);
            string endUrl = $"/v3/transaction/{m_merchantId}/{transaction_id}/status";
            m_URL += endUrl;

            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(m_URL);
                // No request stream is opened here. The response is handled by the same empty,
                // null and success checks used in the POST methods.
                httpWebRequest.Method = "GET";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("x-verify", checksum);

                #region Making Response
                string result = string.Empty;
                using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();

                    if (result.Length > 0)
                    {
                        dynamic obj = IntegrationConvert.JsonToDynamicObject(result);  // Create Dynamic JSON Object from the response

                        if (obj == null)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, "Response is null");
                        else if (obj.success == false)
                            return new IntegrationRetObject(IntegrationReturnCode.Error, obj.message);
                        else
                        {
                            return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ClassToJson(obj.data));
                        }
                    }
                    else
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
                }
                #endregion

            }
            catch (Exception e)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Exception: " + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Returns IntegrationBaseURL.PhonePe followed by "/enterprise-sandbox" for every url_type
        /// value, so each endpoint's difference comes only from the path its caller appends.
        /// </summary>
        private static string GetURL(url_type urltype)
        {
            return IntegrationBaseURL.PhonePe + "/enterprise-sandbox";
        }

        //---------------------------------------- DATA CONTRACTS ---------------------------------------//
        [DataContract]
        public class IntegrationSetup
        {
            /// <summary>
            /// store_id and terminal_id are copied into the link and QR payloads as they are.
            /// </summary>
            [DataMember] public string store_id;
            [DataMember] public string terminal_id;
            [DataMember] public bool is_production;
        }

        [DataContract]
        public class LinkGenerationInput
        {
            [DataMember] public string transaction_id;
            /// <summary>
            /// Serialized into the payload unchanged, so any unit or rounding the gateway expects
            /// must already be applied by the caller.
            /// </summary>
            [DataMember] public double amount;
            [DataMember] public string mobile_no;
        }
        /// <summary>
        /// Passed to GetURL by each public method to name which endpoint is being called.
        /// </summary>
        enum url_type
        {
            LinkeRequest,
            QRCode,
            GetStatus
        }
    }
}
