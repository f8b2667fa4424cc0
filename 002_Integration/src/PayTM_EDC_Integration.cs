/*
 * Sends PayTM EDC card sale requests and status queries over HTTPS and turns the JSON replies into
 * IntegrationRetObject results. SendSalesInfo and GetStatus are the public entry points. Each puts
 * its body fields into a dictionary, signs it with the merchant key through Paytm.Checksum, wraps
 * it in a head/body JSON envelope and posts it to a URL that GetURL picks from
 * setup.is_production. The private posting methods return the raw reply text, or an empty string
 * after a WebException, and the callers turn that into an error. A reply counts as success only
 * when resultInfo.resultCode is "S" or "A". The nested DataContract classes give the JSON shapes
 * of requests and replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace Integration
{
    public static class PayTM_EDC_Integration
    {
        /// <summary>
        /// Chooses which of the two endpoint paths GetURL builds.
        /// </summary>
        enum url_type { SalesRequest, Status };
        /// <summary>
        /// The production flag changes only the base URL, so staging and production share each
        /// path. The default branch returns an empty string, which is reached only when a url_type
        /// value lies outside the two named members.
        /// </summary>
        private static string GetURL ( url_type urltype, bool production )
        {
            switch ( urltype )
            {
                case url_type.SalesRequest:
                    if ( !production )
                    {
                        return IntegrationBaseURL.PayTMStaging + "/ecr/payment/request";
                    }
                    else
                    {
                        return IntegrationBaseURL.PayTMEDCProduction + "/ecr/payment/request";
                    }
                case url_type.Status:
                    if ( !production )
                    {
                        return IntegrationBaseURL.PayTMStaging + "/ecr/V2/payment/status";
                    }
                    else
                    {
                        return IntegrationBaseURL.PayTMEDCProduction + "/ecr/V2/payment/status";
                    }
                default:
                    return "";
            }
        }
        /// <summary>
        /// Builds and posts the signed sale request and returns the reply body as text. The
        /// checksum is computed over the same dictionary that is serialized as the body, so the
        /// signed fields and the sent fields match. Only WebException is caught here; any other
        /// exception goes to the caller.
        /// </summary>
        private static string postDataForRequest ( SalesRequestInfo info, PayTMIntegration.IntegrationSetup setup )
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Local time formatted as year-month-day and 24-hour hours:minutes:seconds; here it is
            // used only as the head's requestTimeStamp, while the body carries the caller's
            // transactionDateTime.
            string date_data = DateTime.Now.ToString ( "yyyy-MM-dd HH:mm:ss" );
            d.Add ( "paytmMid", setup.merchant_id );
            d.Add ( "paytmTid", setup.terminal_id );
            d.Add ( "transactionDateTime", info.transactionDateTime );
            d.Add ( "merchantTransactionId", info.merchantTransactionId );
            // A blank reference number is left out entirely, so it is neither sent nor part of the
            // signature.
            if ( !string.IsNullOrWhiteSpace ( info.merchantReferenceNo ) )
            {
                d.Add ( "merchantReferenceNo", info.merchantReferenceNo );
            }
            // By this point SendSalesInfo has already replaced the amount with its value in the
            // smallest currency unit.
            d.Add ( "transactionAmount", info.transactionAmount );
            string checksum = "";
            // The signature covers the dictionary as it stands here, so any field added to d after
            // this call would be sent unsigned.
            checksum = Paytm.Checksum.generateSignature ( d, setup.merchant_key );
            var jsonserializer = new JavaScriptSerializer ();
            var js_string = jsonserializer.Serialize ( d );
            // Strips every backslash from the serialized text and turns a quoted nested object
            // such as :"{...}", into a bare :{...}, so the body is inserted as plain JSON.
            js_string = js_string.Replace ( "\\", "" ).Replace ( ":\"{", ":{" ).Replace ( "}\",", "}," );
            // The envelope is built by string concatenation, so the timestamp and checksum go into
            // the JSON exactly as they are, with no escaping.
            string data = "{\"head\":{\"version\":\"3.1\",\"requestTimeStamp\":\"" + date_data + "\",\"channelId\":\"EDC\",\"checksum\":\"" + checksum + "\"},\"body\":" + js_string + "}";
            // ServicePointManager is process-wide, so this sets TLS 1.2 for every later request in
            // the process, not only this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create ( GetURL ( url_type.SalesRequest, setup.is_production ) );
                request.ContentType = "application/json";
                request.MediaType = "application/json";
                request.Accept = "application/json";
                request.Method = "POST";
                // Disposing the writer flushes and closes the request stream, and that has to
                // happen before GetResponse sends the request.
                using ( var streamWriter = new StreamWriter ( request.GetRequestStream () ) )
                {
                    streamWriter.Write ( data );
                }
                var result = string.Empty;
                // GetResponse throws WebException on a failed connection or a non-success HTTP
                // status, so such replies end in the catch below rather than being read.
                using ( var sr = new StreamReader ( request.GetResponse ().GetResponseStream () ) )
                {
                    result = sr.ReadToEnd ();
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Requested Json= " + data + ", Response Json=: " + result, "PayTMEDC_" );
                }
                return result;
            }
            catch ( WebException e )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Requested Json= " + data + ", Exception=: " + e.Message, "PayTMEDC_" );
                // An empty string is the failure signal; callers test it with IsNullOrWhiteSpace.
                return "";
            }
        }
        /// <summary>
        /// Works like postDataForRequest but posts to the status endpoint, and the body holds only
        /// the IDs from setup, a fresh timestamp and info.merchantTransactionId. info's
        /// transactionDateTime and merchantReferenceNo are not sent.
        /// </summary>
        private static string postDataForStatus ( StatusInfo info, PayTMIntegration.IntegrationSetup setup )
        {
            string date_data = DateTime.Now.ToString ( "yyyy-MM-dd HH:mm:ss" );

            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add ( "paytmMid", setup.merchant_id );
            d.Add ( "paytmTid", setup.terminal_id );
            // The same current-time string is used both as the body's transactionDateTime and as
            // the head's requestTimeStamp.
            d.Add ( "transactionDateTime", date_data );
            d.Add ( "merchantTransactionId", info.merchantTransactionId );
            string checksum = "";
            checksum = Paytm.Checksum.generateSignature ( d, setup.merchant_key );
            var jsonserializer = new JavaScriptSerializer ();
            var js_string = jsonserializer.Serialize ( d );
            js_string = js_string.Replace ( "\\", "" ).Replace ( ":\"{", ":{" ).Replace ( "}\",", "}," );
            string data = "{\"head\":{\"version\":\"3.1\",\"requestTimeStamp\":\"" + date_data + "\",\"channelId\":\"EDC\",\"checksum\":\"" + checksum + "\"},\"body\":" + js_string + "}";
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create ( GetURL ( url_type.Status, setup.is_production ) );
                request.ContentType = "application/json";
                request.MediaType = "application/json";
                request.Accept = "application/json";
                request.Method = "POST";
                using ( var streamWriter = new StreamWriter ( request.GetRequestStream () ) )
                {
                    streamWriter.Write ( data );
                }
                var result = string.Empty;
                using ( var sr = new StreamReader ( request.GetResponse ().GetResponseStream () ) )
                {
                    result = sr.ReadToEnd ();
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Requested Json= " + data + ", Response Json=: " + result, "PayTMEDC_" );
                }
                return result;
            }
            catch ( WebException e )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Requested Json= " + data + ", Exception=: " + e.Message, "PayTMEDC_" );
                return "";
            }
        }
        /// <summary>
        /// Checks the input, converts the amount, posts the sale and maps the reply's body into
        /// SalesResponseInfo. On success JsonDataTable holds that object serialized again, so only
        /// its four fields reach the caller. Unlike GetStatus it has no catch of its own, so
        /// exceptions from conversion, parsing or a non-WebException failure while posting go to
        /// the caller.
        /// </summary>
        public static IntegrationRetObject SendSalesInfo ( SalesRequestInfo info, PayTMIntegration.IntegrationSetup setup )
        {
            if ( info == null )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Invalid input: info", "PayTMEDC_" );
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "Invalid input: info" );
            }
            // Amount is sent in the smallest currency unit: "12.50" becomes 1250. The caller's info
            // gets its own amount back once the request is sent, so a retry with the same object
            // sends the same amount.
            string amount = info.transactionAmount;
            info.transactionAmount = IntegrationConvert.ToString ( IntegrationConvert.ToDouble ( info.transactionAmount ) * 100 );
            string ss = IntegrationConvert.ClassToJson ( info );
            ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "info " + ss, "PayTMEDC_" );
            string res = postDataForRequest ( info, setup );
            // Runs right after the post returns and before the reply is parsed, so the original
            // amount is restored whether the reply succeeds, fails or is blank.
            info.transactionAmount = amount;
            ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "response " + res, "PayTMEDC_" );
            if ( string.IsNullOrWhiteSpace ( res ) )
            {
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "Blank Response from PayTM-EDC" );
            }
            // The body is taken from the dynamic object, turned back into JSON text and mapped to
            // SalesResponseInfo; any body field that class lacks is dropped.
            dynamic jsonObj = IntegrationConvert.JsonToDynamicObject ( res );
            SalesResponseInfo result = IntegrationConvert.JsonToClass ( typeof ( SalesResponseInfo ), IntegrationConvert.ToString ( jsonObj.body ) ) as SalesResponseInfo;
            if ( result == null )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Unable to cast response " + res, "PayTMEDC_" );
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "Unable to cast response " + res );
            }
            if ( result.resultInfo == null )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "result.resultInfo is null", "PayTMEDC_" );
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "result.resultInfo is null" );
            }
            // Any other code, including a missing one, is treated as an error, and resultMsg is
            // passed on in the message.
            if ( result.resultInfo.resultCode != "S" && result.resultInfo.resultCode != "A" )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Error " + result.resultInfo.resultMsg, "PayTMEDC_" );
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "Error " + result.resultInfo.resultMsg );
            }
            IntegrationRetObject ret = new IntegrationRetObject ( IntegrationReturnCode.Ok, "" );
            ret.JsonDataTable = IntegrationConvert.ClassToJson ( result );
            return ret;
        }
        /// <summary>
        /// Posts a status query and checks the reply level by level (whole object, body,
        /// resultInfo) before reading resultCode. The whole method runs inside one try, so any
        /// exception, whether from posting or from dynamic member access, becomes an Error result
        /// that carries the exception message.
        /// </summary>
        public static IntegrationRetObject GetStatus ( StatusInfo info, PayTMIntegration.IntegrationSetup setup )
        {
            try
            {
                if ( info == null )
                {
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Invalid input: info", "PayTMEDC_" );
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Invalid input: info" );
                }
                // Sets the IDs on the caller's own object; postDataForStatus reads them from
                // setup, not from info, so these assignments only change what the caller sees
                // afterwards.
                info.paytmMid = setup.merchant_id;
                info.paytmTid = setup.terminal_id;
                string res = postDataForStatus ( info, setup );
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "response " + res, "PayTMEDC_" );
                if ( string.IsNullOrWhiteSpace ( res ) )
                {
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Blank Response from PayTM-EDC" );
                }
                dynamic jsonObj = IntegrationConvert.JsonToDynamicObject ( res );
                if ( jsonObj == null )
                {
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Unable to cast response " + res, "PayTMEDC_" );
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Unable to cast response " + res );
                }
                if ( jsonObj.body == null )
                {
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Unable to cast response.body " + res, "PayTMEDC_" );
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Unable to cast response.body " + res );
                }
                if ( jsonObj.body.resultInfo == null )
                {
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Unable to cast response.body.resultInfo " + res, "PayTMEDC_" );
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Unable to cast response.body.resultInfo " + res );
                }
                // resultCode is dynamic, so a missing or null code compares unequal to both "S"
                // and "A" and leads to the error branch.
                dynamic resultCode = jsonObj.body.resultInfo.resultCode;
                if ( resultCode != "S" && resultCode != ( "A" ) )
                {
                    ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Error " + jsonObj.body.resultInfo.resultMsg, "PayTMEDC_" );
                    return new IntegrationRetObject ( IntegrationReturnCode.Error, "Error " + jsonObj.body.resultInfo.resultMsg );
                }
                IntegrationRetObject ret = new IntegrationRetObject ( IntegrationReturnCode.Ok, "" );
                // The whole reply body is returned as text, so every field the service sent is
                // kept, unlike the sale path, which keeps only the mapped fields.
                ret.JsonDataTable = IntegrationConvert.ToString ( jsonObj.body );
                return ret;
            }
            catch ( Exception e )
            {
                ABLogger.LogInfo ( MethodBase.GetCurrentMethod (), "Exception " + e.Message, "PayTMEDC_" );
                return new IntegrationRetObject ( IntegrationReturnCode.Error, "Exception " + e.Message );
            }
        }

        /// <summary>
        /// Caller-supplied sale fields. transactionAmount is a decimal string in the main currency
        /// unit; SendSalesInfo converts it only for the duration of the post.
        /// </summary>
        [DataContract]
        public class SalesRequestInfo
        {
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;
            [DataMember]
            public string transactionAmount;

            public SalesRequestInfo ()
            {
            }
        }

        /// <summary>
        /// The part of the sale reply body that SendSalesInfo keeps; resultInfo must be present for
        /// the call to succeed.
        /// </summary>
        [DataContract]
        public class SalesResponseInfo
        {
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public clsResultInfo resultInfo;
        }

        /// <summary>
        /// Product fields that can appear inside a status reply.
        /// </summary>
        [DataContract]
        public class clsProductDetail
        {
            [DataMember]
            public string productCode;
            [DataMember]
            public string manufacturer;
            [DataMember]
            public string category;
            [DataMember]
            public string productSerialNoType;
            [DataMember]
            public string productSerialNoValue;
            [DataMember]
            public string modelName;
        }

        /// <summary>
        /// EMI figures within a status reply; unlike most fields here, the amounts are numeric, not
        /// strings.
        /// </summary>
        [DataContract]
        public class clsEMIDetails
        {
            [DataMember]
            public string txnType;
            [DataMember]
            public double baseAmount;
            [DataMember]
            public int tenure;
            [DataMember]
            public double emiInterestRate;
            [DataMember]
            public double emiMonthlyAmount;
            [DataMember]
            public double emiTotalAmount;
        }

        /// <summary>
        /// Bank offer and subvention flags and amounts within a status reply.
        /// </summary>
        [DataContract]
        public class clsCashBackDetails
        {
            [DataMember]
            public bool bankOfferApplied;
            [DataMember]
            public bool subventionCreated;
            [DataMember]
            public string bankOfferType;
            [DataMember]
            public double bankOfferAmount;
            [DataMember]
            public string subventionType;
            [DataMember]
            public double subventionOfferAmount;
        }

        /// <summary>
        /// Outcome block of every reply; resultCode is the field that both public methods check
        /// against "S" and "A".
        /// </summary>
        [DataContract]
        public class clsResultInfo
        {
            [DataMember]
            public string resultCode;
            [DataMember]
            public string resultCodeId;
            [DataMember]
            public string resultStatus;
            [DataMember]
            public string resultMsg;
        }

        /// <summary>
        /// Status query input; of these fields only merchantTransactionId is sent, and GetStatus
        /// overwrites paytmMid and paytmTid from setup.
        /// </summary>
        [DataContract]
        public class StatusInfo
        {
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;
        }

        /// <summary>
        /// Full shape of a status reply body. The constructor creates the nested objects so that an
        /// instance built with new never has them null; DataContractSerializer does not run
        /// constructors when it deserializes.
        /// </summary>
        [DataContract]
        public class StatusResponseInfo
        {
            public StatusResponseInfo ()
            {
                productDetails = new clsProductDetail ();
                resultInfo = new clsResultInfo ();
                cashbackDetails = new clsCashBackDetails ();
                emiDetails = new clsEMIDetails ();
            }
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;
            /// <summary>
            /// A number here, whereas SalesRequestInfo carries the amount as a string.
            /// </summary>
            [DataMember]
            public double transactionAmount;
            [DataMember]
            public string acquirementId;
            [DataMember]
            public string retrievalReferenceNo;
            [DataMember]
            public string authCode;
            [DataMember]
            public string issuerMaskCardNo;
            [DataMember]
            public string issuingBankName;
            [DataMember]
            public string bankResponseCode;
            [DataMember]
            public string bankResponseMessage;
            [DataMember]
            public string bankMid;
            [DataMember]
            public string bankTid;
            [DataMember]
            public string acquiringBank;
            [DataMember]
            public string aid;
            [DataMember]
            public string payMethod;
            [DataMember]
            public string cardType;
            [DataMember]
            public string cardScheme;
            [DataMember]
            public double originalAmount;
            /// <summary>
            /// IsRequired = false lets a DataContract deserializer accept replies that leave out
            /// this field and the nested blocks below.
            /// </summary>
            [DataMember(IsRequired = false)]
            public string merchantExtendedInfo;
            [DataMember(IsRequired = false)]
            public string extendInfo;
            [DataMember(IsRequired = false)]
            public clsResultInfo resultInfo;
            [DataMember(IsRequired = false)]
            public clsProductDetail productDetails;
            [DataMember(IsRequired = false)]
            public clsCashBackDetails cashbackDetails;
            [DataMember(IsRequired = false)]
            public clsEMIDetails emiDetails;
        }
    }
}
