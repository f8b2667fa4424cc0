/*
 * Creates PayTM payment links and UPI QR codes, and checks whether a link or an order has been
 * paid, returning each outcome as an IntegrationRetObject. Each public method builds a body
 * dictionary and signs its JSON with the merchant key through GetCheckSum. It then wraps the body
 * with a head under "body" and "head", serializes the wrapper and sends it through postData to the
 * endpoint that GetURL picks from the operation and the production flag. The reply's body is read
 * dynamically or mapped onto one of the nested DataContract classes. postData turns any failure
 * into an empty string, and every public method reports a blank reply as an error. The only shared
 * state is the process-wide TLS setting made before each request; credentials and environment come
 * in through IntegrationSetup on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Integration
{
    /// <summary>
    /// Static and without fields, so calls share nothing but the TLS setting and can run for
    /// different merchants side by side.
    /// </summary>
    public static class PayTMIntegration
    {
        [DataContract]
        public class PaymentVerification
        {
            [DataMember]
            public string auth_code;
            [DataMember]
            public double amount;
            public PaymentVerification() { }
        }

        /// <summary>
        /// Per-call merchant settings: merchant_id goes into the "mid" of each request body,
        /// merchant_key is used to sign that body, and is_production chooses between the staging
        /// and production base URLs.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string merchant_id;
            [DataMember]
            public string merchant_key;
            [DataMember]
            public string bank_id;
            [DataMember]
            public bool is_production;
            [DataMember]
            public string terminal_id;

            public IntegrationSetup() { }
        }

        /// <summary>
        /// Input for GenerateLink. bill_id is sent as both merchantRequestId and invoiceId. An
        /// email or mobile that is blank or whitespace turns off sendEmail or sendSms.
        /// </summary>
        [DataContract]
        public class LinkGenerationInput
        {
            [DataMember]
            public string bill_id;
            [DataMember]
            public string customer_id;
            [DataMember(IsRequired = false)]
            public string customer_email;
            [DataMember(IsRequired = false)]
            public string customer_mobile;
            [DataMember(IsRequired = false)]
            public string customer_name;
            [DataMember]
            public double amount;
            [DataMember(IsRequired = false)]
            public string linkName;
            [DataMember(IsRequired = false)]
            public string linkNotes;
            [DataMember]
            public int vtype;
            [DataMember(IsRequired = false)]
            public string vno;

            public LinkGenerationInput() { }
        }

        /// <summary>
        /// Filled from the "body" object of the link-creation reply. GenerateLink treats a
        /// resultInfo.resultCode of "200" as success and re-serializes the whole object for the
        /// caller.
        /// </summary>
        [DataContract]
        public class create_link_response
        {
            [DataMember]
            public create_link_response_result resultInfo;
            [DataMember]
            public string linkId;
            [DataMember]
            public string merchantRequestId;
            [DataMember]
            public string longUrl;
            [DataMember]
            public string shortUrl;
            [DataMember]
            public string linkType;
            [DataMember]
            public double amount;
            [DataMember]
            public bool IsActive;
            [DataMember]
            public string expiryDate;
            [DataMember]
            public string merchantHtml;
            [DataMember]
            public string createdDate;
            [DataMember]
            public string status;
            [DataMember]
            public List<create_link_response_notification> notificationDetails;
            public create_link_response() { }
        }

        /// <summary>
        /// One entry of notificationDetails, giving a contact the link was sent to and the state of
        /// that notice.
        /// </summary>
        [DataContract]
        public class create_link_response_notification
        {
            [DataMember]
            public string customerName;
            [DataMember]
            public string contact;
            [DataMember]
            public string notifyStatus;
            [DataMember]
            public string timestamp;

            public create_link_response_notification() { }
        }

        /// <summary>
        /// Result block shared by the link, QR and order-status replies. Success is read
        /// differently per call: link creation and link status need resultCode "200", QR creation
        /// needs resultMsg "SUCCESS", and order status needs resultCode "01". Both message fields
        /// are kept because the replies carry one or the other.
        /// </summary>
        [DataContract]
        public class create_link_response_result
        {
            [DataMember]
            public string resultCode;
            [DataMember]
            public string resultStatus;
            [DataMember]
            public string resultMessage;
            [DataMember(IsRequired = false)]
            public string resultMsg;

            public create_link_response_result() { }
        }

        /// <summary>
        /// Payload returned as JSON by VerifyPayment when a payment is confirmed.
        /// </summary>
        [DataContract]
        public class VerifyPayment_response
        {
            [DataMember]
            public string message;
            [DataMember]
            public string txn_id;
            [DataMember]
            public double amount;

            public VerifyPayment_response() { }
        }

        /// <summary>
        /// Each field starts as an empty string, so a key absent from the incoming data leaves ""
        /// rather than null.
        /// </summary>
        [DataContract]
        public class create_link_callback_response
        {
            [DataMember(IsRequired = false)]
            public string ORDERID = "";
            [DataMember(IsRequired = false)]
            public string MID = "";
            [DataMember(IsRequired = false)]
            public string TXNID = "";
            [DataMember(IsRequired = false)]
            public string TXNAMOUNT = "";
            [DataMember(IsRequired = false)]
            public string CURRENCY = "";
            [DataMember(IsRequired = false)]
            public string PAYMENTMODE = "";
            [DataMember(IsRequired = false)]
            public string TXNDATE = "";
            [DataMember(IsRequired = false)]
            public string STATUS = "";
            [DataMember(IsRequired = false)]
            public string RESPCODE = "";
            [DataMember(IsRequired = false)]
            public string RESPMSG = "";
            [DataMember(IsRequired = false)]
            public string GATEWAYNAME = "";
            [DataMember(IsRequired = false)]
            public string BANKTXNID = "";
            [DataMember(IsRequired = false)]
            public string BANKNAME = "";
            [DataMember(IsRequired = false)]
            public string CHECKSUMHASH = "";
            [DataMember(IsRequired = false)]
            public string LINKDESCRIPTION = "";
            [DataMember(IsRequired = false)]
            public string PAYMENTEMAILID = "";
            [DataMember(IsRequired = false)]
            public string PAYMENTFORM = "";
            [DataMember(IsRequired = false)]
            public string PAYMENTMOBILENUMBER = "";
            [DataMember(IsRequired = false)]
            public string CUSTID = "";
            [DataMember(IsRequired = false)]
            public string MERC_UNQ_REF = "";
            [DataMember(IsRequired = false)]
            public string TXNDATETIME = "";
            [DataMember(IsRequired = false)]
            public string LINKNOTES = "";

            public create_link_callback_response() { }
        }

        /// <summary>
        /// Input for GenerateQRCode. If bill_id is blank or equals Guid.Empty, the method writes a
        /// new Guid into this object, so the caller can read the generated order id back from it.
        /// </summary>
        [DataContract]
        public class QRCodeGenerationInput
        {
            [DataMember]
            public string bill_id;
            [DataMember]
            public double amount;
            [DataMember]
            public string customer_id;
            [DataMember]
            public int vtype;
            [DataMember]
            public string displayName;

            public QRCodeGenerationInput() { }
        }

        /// <summary>
        /// Mapped from the "body" of the QR-creation reply. qrData and image carry the code that is
        /// handed back on success.
        /// </summary>
        [DataContract]
        public class create_qrcode_response
        {
            [DataMember]
            public create_link_response_result resultInfo;
            [DataMember]
            public string qrCodeId;
            [DataMember]
            public string qrData;
            [DataMember]
            public string image;

            public create_qrcode_response() { }
        }

        /// <summary>
        /// Holder for the two user-defined fields of a QR request.
        /// </summary>
        [DataContract]
        public class create_qrcode_request_additional_info
        {
            [DataMember]
            public string udf2;
            [DataMember]
            public string udf3;
            public create_qrcode_request_additional_info() { }
        }

        /// <summary>
        /// Shape of an order-status reply body. Amounts such as txnAmount and refundAmount are kept
        /// as strings, as they arrive.
        /// </summary>
        [DataContract]
        public class payment_status_response
        {
            [DataMember]
            public create_link_response_result resultInfo;
            [DataMember]
            public string txnId;
            [DataMember]
            public string bankTxnId;
            [DataMember]
            public string orderId;
            [DataMember]
            public string txnAmount;
            [DataMember]
            public string txnType;
            [DataMember]
            public string gatewayName;
            [DataMember]
            public string bankName;
            [DataMember]
            public string mid;
            [DataMember]
            public string paymentMode;
            [DataMember]
            public string refundAmount;
            [DataMember]
            public string txnDate;
            [DataMember]
            public string subsId;
            [DataMember]
            public string payableAmount;
            [DataMember]
            public string paymentPromoCheckoutData;
            [DataMember]
            public van_info vanInfo;
            [DataMember]
            public source_acc sourceAccountDetails;
            [DataMember]
            public string transferMode;
            [DataMember]
            public string utr;
            [DataMember]
            public string bankTransactionDate;

            public payment_status_response() { }

            [DataContract]
            public class van_info
            {
                [DataMember]
                public string van;
                [DataMember]
                public string beneficiaryName;
                [DataMember]
                public string ifscCode;
                [DataMember]
                public string bankName;
                [DataMember]
                public string purpose;
                [DataMember]
                public udf userDefinedFields;
                [DataMember]
                public custDet customerDetails;
                public van_info() { }
                [DataContract]
                public class udf
                {
                    [DataMember]
                    public string udf1;
                    [DataMember]
                    public string udf2;
                    [DataMember]
                    public string udf3;
                    [DataMember]
                    public string udf4;
                    [DataMember]
                    public string udf5;
                    public udf() { }
                }
                [DataContract]
                public class custDet
                {
                    [DataMember]
                    public string name;
                    [DataMember]
                    public string email;
                    [DataMember]
                    public string phone;
                    public custDet() { }
                }
            }

            [DataContract]
            public class source_acc
            {
                [DataMember]
                public string maskedAccountNumber;
                [DataMember]
                public string accountHolderName;
                [DataMember]
                public string ifscCode;
                public source_acc() { }
            }
        }

        [DataContract]
        public class payment_status_request
        {
            [DataMember]
            public string mid;
            [DataMember]
            public string orderId;
            [DataMember]
            public string txnType;

            public payment_status_request() { }
        }

        /// <summary>
        /// Typed form of a QR-creation request, with amount held as a string.
        /// </summary>
        [DataContract]
        public class create_qrcode_request
        {
            [DataMember]
            public string mid;
            [DataMember]
            public string orderId;
            [DataMember]
            public string amount;
            [DataMember]
            public string businessType;
            [DataMember]
            public string posId;
            [DataMember]
            public string orderDetails;
            [DataMember]
            public string invoiceDetails;
            [DataMember]
            public string contactPhoneNo;
            [DataMember]
            public string expiryDate;
            [DataMember]
            public bool imageRequired;
            [DataMember]
            public string displayName;
            [DataMember]
            public create_qrcode_request_additional_info additionalInfo;
            [DataMember]
            public string comment;
            [DataMember]
            public string subwalletAmount;

            /// <summary>
            /// additionalInfo is created here, so a new request never carries a null
            /// additional-info object.
            /// </summary>
            public create_qrcode_request()
            {
                additionalInfo = new create_qrcode_request_additional_info();
            }
        }

        /// <summary>
        /// Counts and totals of generated and paid QR codes and links, with counts as int and
        /// amounts as double.
        /// </summary>
        [DataContract]
        public class StatsticsInfo
        {
            [DataMember]
            public int QRCodeGenerated_Count;
            [DataMember]
            public double QRCodeGenerated_Amount;
            [DataMember]
            public int QRCodePaid_Count;
            [DataMember]
            public double QRCodePaid_Amount;
            [DataMember]
            public int LinkGenerated_Count;
            [DataMember]
            public double LinkGenerated_Amount;
            [DataMember]
            public int LinkPaid_Count;
            [DataMember]
            public double LinkPaid_Amount;
            public StatsticsInfo() { }
        }

        /// <summary>
        /// The four remote operations. GetURL maps each one to its path on the staging or
        /// production host.
        /// </summary>
        enum url_type { GenerateLink, GetPaymentStatusLink, GenerateQRCode, GetPaymentStatusQRCode }

        /// <summary>
        /// Appends the operation's path to IntegrationBaseURL.PayTMStaging or PayTMProduction. For
        /// example, GenerateQRCode with production false gives the staging base plus
        /// "/paymentservices/qr/create". A value outside the four cases yields "".
        /// </summary>
        private static String GetURL(url_type urltype, bool production)
        {
            switch (urltype)
            {
                case url_type.GenerateLink:
                    if (!production) { return IntegrationBaseURL.PayTMStaging + "/link/create"; }
                    else { return IntegrationBaseURL.PayTMProduction + "/link/create"; }
                case url_type.GenerateQRCode:
                    if (!production) { return IntegrationBaseURL.PayTMStaging + "/paymentservices/qr/create"; }
                    else { return IntegrationBaseURL.PayTMProduction + "/paymentservices/qr/create"; }
                case url_type.GetPaymentStatusQRCode:
                    if (!production) { return IntegrationBaseURL.PayTMStaging + "/v3/order/status"; }
                    else { return IntegrationBaseURL.PayTMProduction + "/v3/order/status"; }
                case url_type.GetPaymentStatusLink:
                    if (!production) { return IntegrationBaseURL.PayTMStaging + "/link/fetchTransaction"; }
                    else { return IntegrationBaseURL.PayTMProduction + "/v3/link/fetchTransaction"; }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Posts dataString as a JSON body and returns the full response text. Any exception,
        /// including the WebException that GetResponse raises for an error HTTP status, ends in the
        /// catch, so the caller gets String.Empty and no reply body.
        /// </summary>
        private static String postData(url_type urltype, String dataString, bool is_production)
        {
            String URL = GetURL(urltype, is_production);

            string result = String.Empty;
            try
            {
                // Forces TLS 1.2 before every request. The setting applies to every later
                // connection in the process, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest webRequest = WebRequest.Create(URL);
                webRequest.Timeout = 12000000;
                webRequest.ContentType = "application/json";
                webRequest.Method = "POST";

                // ContentLength must be the UTF-8 byte count, not the character count, to match
                // what the StreamWriter writes. For example, a body containing "é" is one byte
                // longer than its length in characters.
                webRequest.ContentLength = Encoding.UTF8.GetByteCount(dataString);
                // Disposing the writer closes the request stream, and that has to happen before
                // GetResponse is called or the request is not complete.
                using (StreamWriter dataStream = new StreamWriter(webRequest.GetRequestStream()))
                {
                    dataStream.Write(dataString);
                }
                result = String.Empty;
                using (StreamReader sr = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                {
                    result = sr.ReadToEnd();
                }
                return result;
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Creates a fixed-amount payment link. It fills the body, signs its JSON, wraps body and
        /// head, and posts them. Only a reply whose resultCode is "200" gives Ok, with the parsed
        /// reply as the message and the raw text in JsonDataTable.
        /// </summary>
        public static IntegrationRetObject GenerateLink(IntegrationSetup setup, LinkGenerationInput info)
        {
            Dictionary<string, object> linkInfo = new Dictionary<string, object>();
            Dictionary<string, object> headers = new Dictionary<string, object>();
            Dictionary<string, 
          Dictionary<string, object>> values = new Dictionary<string, Dictionary<string, object>>();

            // The body dictionary is serialized once for the signature and again inside the
            // wrapper, so nothing may be added or changed after the checksum is taken.
            linkInfo.Add("mid", setup.merchant_id);
            linkInfo.Add("linkType", "FIXED");
            linkInfo.Add("linkDescription", "Order Payment");
            linkInfo.Add("linkName", info.linkName);
            // double.ToString() with no format uses the current culture. For example, 250 becomes
            // "250" and 99.5 becomes "99.5" under a culture that uses a dot.
            linkInfo.Add("amount", info.amount.ToString());
            linkInfo.Add("linkNotes", info.linkNotes);
            // Customer contact is built as a JObject so that it serializes as a nested JSON object
            // under "customerContact" instead of a quoted string.
            dynamic custObj = new JObject();
            custObj.customerEmail = info.customer_email;
            custObj.customerMobile = info.customer_mobile;
            custObj.customerName = info.customer_name;
            String custString = custObj.ToString(Newtonsoft.Json.Formatting.None);
            linkInfo.Add("customerContact", custObj);

            // These flags are the strings "true" and "false", not JSON booleans. For example, a
            // customer_email of "  " gives sendEmail "false".
            linkInfo.Add("sendEmail", ((string.IsNullOrWhiteSpace(IntegrationConvert.ToString(info.customer_email))) ? "false" : "true"));
            linkInfo.Add("sendSms", ((string.IsNullOrWhiteSpace(IntegrationConvert.ToString(info.customer_mobile))) ? "false" : "true"));
            // Using bill_id as both the request id and the invoice id ties the link back to the
            // bill it was made for.
            linkInfo.Add("merchantRequestId", info.bill_id);
            linkInfo.Add("partialPayment", "false");
            // The status callback address is fixed and is the same whether the call targets
            // staging or production.
            linkInfo.Add("statusCallbackUrl", "https://service.billing-host.example/DataService.svc/PayTMLinkGenerationCallback");
            linkInfo.Add("invoiceId", info.bill_id);

            // The head carries the token type and the signature, which covers only the body.
            headers.Add("tokenType", "AES");
            String checkSum = GetCheckSum(JsonConvert.SerializeObject(linkInfo), setup.merchant_key);
            headers.Add("signature", checkSum);

            // The final request has the shape {"body": {...}, "head": {...}}.
            values.Add("body", linkInfo);
            values.Add("head", headers);
            String data = JsonConvert.SerializeObject(values);

            String responseData = postData(url_type.GenerateLink, data, setup.is_production);
            // A blank reply means postData failed or the server sent nothing.
            if (string.IsNullOrWhiteSpace(responseData)) { return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM"); }

            // Only the reply's "body" object is mapped onto create_link_response. Anything outside
            // it stays in responseData alone.
            dynamic dynamicObject = IntegrationConvert.JsonToDynamicObject(responseData);
            create_link_response responseObj =
              IntegrationConvert.JsonToClass(typeof(create_link_response),
              IntegrationConvert.ToString(dynamicObject.body)) as create_link_response;

            // A null result means the body could not be mapped. The raw reply is logged and
            // returned in the error text.
            if (responseObj == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "PayTM Generate Link Failure : " + responseData, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + responseData);
            }
            else if (responseObj.resultInfo.resultCode != "200")
            {
                // Any resultCode other than "200" is logged with the raw reply, and the caller
                // gets resultMessage.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "PayTM Generate Link Failure : " + responseData, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responseObj.resultInfo.resultMessage);
            }
            else
            {
                // Message holds the class re-serialized, with unknown fields dropped, while
                // JsonDataTable keeps the untouched reply.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(responseObj)) { JsonDataTable = responseData };
            }
        }

        /// <summary>
        /// Confirms payment in one of two ways, chosen by verify_for_link_payment. The link branch
        /// looks up transactions by link_id and reports the caller's amount. The order branch looks
        /// up bill_id as an orderId and reports the amount from the reply. Each branch ignores the
        /// other's identifier.
        /// </summary>
        public static IntegrationRetObject VerifyPayment(IntegrationSetup setup, string bill_id, string link_id, bool verify_for_link_payment, double amount)
        {
            IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");

            Dictionary<string, object> linkInfo = new Dictionary<string, object>();
            Dictionary<string, object> headers = new Dictionary<string, object>();
            Dictionary<string, 
            Dictionary<string, object>> values = new Dictionary<string, Dictionary<string, object>>();

            if (verify_for_link_payment)
            {
                linkInfo.Add("mid", setup.merchant_id);
                linkInfo.Add("linkId", link_id);

                // The link-status request uses the same AES token type and body-only signature as
                // link creation.
                headers.Add("tokenType", "AES");
                String checkSum = GetCheckSum(JsonConvert.SerializeObject(linkInfo), setup.merchant_key);
                headers.Add("signature", checkSum);

                values.Add("body", linkInfo);
                values.Add("head", headers);
                String data = JsonConvert.SerializeObject(values);

                String responseData = postData(url_type.GetPaymentStatusLink, data, setup.is_production);
                // Only the fact of the call is logged, not the reply.
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "PayTM Verify Payment for Link", "");
                if (string.IsNullOrWhiteSpace(responseData)) { return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM"); }

                dynamic dynamicObject = IntegrationConvert.JsonToDynamicObject(responseData);

                // These null checks run before any nested field is read, since member access
                // through a null dynamic value would throw.
                if (dynamicObject == null || dynamicObject.body == null || dynamicObject.body.resultInfo == null) { return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response"); }

                // The link branch needs "200", the transactions fetched.
                if (dynamicObject.body.resultInfo.resultCode != "200")
                {
                    // The error text comes from resultMessage of the status reply.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + dynamicObject.body.resultInfo.resultMessage);
                }

                // "200" only says the link's transactions were fetched: an unpaid link has none and a failed attempt
                // is listed too, so only a successful order counts as paid.
                JToken paid = ((JToken)dynamicObject.body.orders)?.FirstOrDefault(o => (string)o["orderStatus"] == "SUCCESS");
                // paid is null both when "orders" is missing, through the null-conditional, and
                // when no order has status "SUCCESS". For example, orders [FAILURE, SUCCESS] pick
                // the second one, while [FAILURE] alone returns this error.
                if (paid == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Not Completed : No successful transaction on the link");
                }

                // The message is the reply's resultMessage.
                VerifyPayment_response vp_Response = new VerifyPayment_response();
                vp_Response.message = IntegrationConvert.ToString(dynamicObject.body.resultInfo.resultMessage);
                // The transaction id is taken from the successful order.
                vp_Response.txn_id = (string)paid["txnId"];
                // The amount echoed back is the argument the caller passed, not a value read from
                // the reply.
                vp_Response.amount = amount;
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(vp_Response));
            }
            else
            {
                // Order branch: orderId is the bill_id, which must match the orderId sent when the
                // QR code was created, including a Guid that GenerateQRCode generated.
                linkInfo.Add("mid", setup.merchant_id);
                linkInfo.Add("orderId", bill_id);

                // This head carries only the signature, with no tokenType.
                String checkSum = GetCheckSum(JsonConvert.SerializeObject(linkInfo), setup.merchant_key);
                headers.Add("signature", checkSum);

                values.Add("body", linkInfo);
                values.Add("head", headers);
                String data = JsonConvert.SerializeObject(values);

                String responseData = postData(url_type.GetPaymentStatusQRCode, data, setup.is_production);
                // As in the link branch, only the call is logged.
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "PayTM Verify Payment for QRCode", "");
                if (string.IsNullOrWhiteSpace(responseData)) { return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM"); }

                dynamic dynamicObject = IntegrationConvert.JsonToDynamicObject(responseData);

                if (dynamicObject == null || dynamicObject.body == null || dynamicObject.body.resultInfo == null) { return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response"); }

                // resultCode "01" counts as paid only if txnId is also present. For example, "01"
                // with a txnId returns Ok, "01" without one falls through to Not Completed, and
                // any other code goes straight there.
                if (IntegrationConvert.ToString(dynamicObject.body.resultInfo.resultCode) == "01")
                {
                    if (dynamicObject.body.txnId != null)
                    {
                        VerifyPayment_response vp_Response = new VerifyPayment_response();
                        // The message joins the reply's txnAmount text with its resultMsg.
                        vp_Response.message = "Success : Amount " + dynamicObject.body.txnAmount + " PayTM Message : " + dynamicObject.body.resultInfo.resultMsg;
                        vp_Response.txn_id = dynamicObject.body.txnId;
                        // txnAmount arrives as a string and is converted here, so "150.00" becomes
                        // 150.
                        vp_Response.amount = IntegrationConvert.ToDouble(dynamicObject.body.txnAmount);
                        return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(vp_Response));
                    }
                }
                // Reached for every code other than "01" and for "01" without a txnId, passing on
                // PayTM's resultMsg.
                return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString("Not Completed : Message from PayTM : " + dynamicObject.body.resultInfo.resultMsg));
            }
        }
        /// <summary>
        /// Creates a UPI QR code for an order. It ensures an order id exists, builds an all-string
        /// body that expires after one hour, signs it, and posts it. Ok is returned only when
        /// resultMsg is "SUCCESS".
        /// </summary>
        public static IntegrationRetObject GenerateQRCode(IntegrationSetup setup, QRCodeGenerationInput info)
        {
            Dictionary<string, string> requestData = new Dictionary<string, string>();
            Dictionary<string, string> headerInfo = new Dictionary<string, string>();
            Dictionary<string,
            Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();

            // A blank id or the text of Guid.Empty is treated as no id. The replacement is written
            // back into info.
            if (IntegrationConvert.ToString(info.bill_id) == "" || IntegrationConvert.ToString(info.bill_id) == Guid.Empty.ToString())
            {
                info.bill_id = Guid.NewGuid().ToString();
            }

            requestData.Add("mid", setup.merchant_id);
            requestData.Add("orderId", info.bill_id);
            requestData.Add("amount", info.amount.ToString());
            // Business type and POS id are fixed for every QR request.
            requestData.Add("businessType", "UPI_QR_CODE");
            requestData.Add("posId", "POS1");
            requestData.Add("displayName", info.displayName);
            // Expiry is one hour after the server's local time. For example, a call at 23:30:00
            // gives the next day at 00:30:00, in "yyyy-MM-dd HH:mm:ss" format.
            requestData.Add("expiryDate", DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));


            // The signature is taken over the body alone, before it is placed in the wrapper.
            String checkSum = GetCheckSum(JsonConvert.SerializeObject(requestData), setup.merchant_key);

            // The QR head uses clientId and version fields instead of the tokenType used by link
            // calls.
            headerInfo.Add("clientId", "C11");
            headerInfo.Add("version", "V1");
            headerInfo.Add("signature", checkSum);

            data.Add("body", requestData);
            data.Add("head", headerInfo);

            String dataString = JsonConvert.SerializeObject(data);

            String responseData = postData(url_type.GenerateQRCode, dataString, setup.is_production);
            // The blank-reply error includes the request that was sent, to help trace the failed
            // call.
            if (string.IsNullOrWhiteSpace(responseData)) { return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM " + dataString); }

            dynamic dynamicObject = IntegrationConvert.JsonToDynamicObject(responseData);
            create_qrcode_response responseObj =
              IntegrationConvert.JsonToClass(typeof(create_qrcode_response),
              IntegrationConvert.ToString(dynamicObject.body)) as create_qrcode_response;

            // Both an unmappable body and a missing resultInfo are treated as a failure to read
            // the reply.
            if (responseObj == null || responseObj.resultInfo == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "PayTM Generate QR Failure : " + responseData, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + responseData);
            }
            else if (responseObj.resultInfo.resultMsg != "SUCCESS")
            {
                // Success needs resultMsg to be exactly "SUCCESS". The error text passed back is
                // taken from resultMessage.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "PayTM Generate QR Failure : " + responseData, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responseObj.resultInfo.resultMessage);
            }
            else
            {
                // On success the caller gets the mapped reply, including qrCodeId, qrData and
                // image, as JSON.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(responseObj));
            }
        }
        /// <summary>
        /// Signs exactly the string it is given with the merchant key. Callers therefore pass the
        /// serialization of the same dictionary they then place under "body".
        /// </summary>
        internal static string GetCheckSum(string body, string merchantKey)
        {
            return Paytm.Checksum.generateSignature(body, merchantKey);
        }
    }
}
