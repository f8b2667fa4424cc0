/*
 * Fetches one transaction's status from the Shopse merchant API and turns it into a JSON payload
 * for the caller. GetOrderRequest drives the flow: GetURL builds the enquiry address for staging
 * or production, and GetData does an authenticated GET. The reply's encryptedResponse field is
 * AES-GCM decrypted by DecryptWithNet with a per-environment key and IV, then mapped onto the
 * RequestResponse class tree. Every failure along the way comes back as an Error return code
 * carrying a message instead of an exception; only a fully parsed response yields Ok with the
 * re-serialized JSON.
 */
using System;
using System.Data;
using System.Text;
using System.Net;
using System.IO;

using System.Web;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

namespace Integration
{
    public static class ShopseIntegration
    {



        /// <summary>
        /// Caller-supplied credentials and environment switch, shaped as a data contract so it can
        /// be loaded from serialized settings.
        /// </summary>
        [DataContractAttribute]
        public class IntegrationSetup
        {
            [DataMemberAttribute]
            public string client_secret_key;

            [DataMemberAttribute]
            public string x_api_key;

            /// <summary>
            /// Selects both the base URL in GetURL and the key/IV pair in GetOrderRequest, so one
            /// flag switches the endpoint and the decryption secrets together.
            /// </summary>
            [DataMemberAttribute]
            public bool is_production = false;
        }



        private enum url_type
        {
            Enquiry = 0
        }
        /// <summary>
        /// Returns an empty string for any url_type other than Enquiry. For example, production
        /// false and orderId "A1" give the staging base followed by
        /// "/merchant/secure/api/v1/transactions/A1".
        /// </summary>
        private static string GetURL(url_type urltype, bool production, string orderId)
        {
            string baseUrl = "";
            if (production == true)
            {
                baseUrl = IntegrationBaseURL.ShopseProduction;
            }
            else
            {
                baseUrl = IntegrationBaseURL.ShopseStaging;
            }
            if (urltype == url_type.Enquiry)
            {
                return baseUrl + "/merchant/secure/api/v1/transactions/" + orderId;
            }
            return "";
        }
        

        /// <summary>
        /// Returns either the raw response body or a string starting with "Error: " that holds the
        /// exception message, URL and order id; GetOrderRequest tells the two apart by that prefix.
        /// </summary>
        private static string GetData(url_type urltype,string order_id, IntegrationSetup setup)
        {
            string url = GetURL(urltype, setup.is_production, order_id);

            string resp = "";

            try
            {
                // This sets the protocol process-wide on ServicePointManager, so it also applies
                // to any other outgoing request made after this call.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                WebRequest req = WebRequest.Create(url);
                // WebRequest.Timeout is in milliseconds, so 12000000 allows up to 200 minutes
                // before the request is abandoned.
                req.Timeout = 12000000;
                req.ContentType = "application/json";
                req.Method = "GET";
                // The client secret is sent as the Basic credential exactly as stored, with no
                // encoding here, so it must already be in the form the server expects.
                req.Headers.Add("Authorization", "Basic " + setup.client_secret_key);
                req.Headers.Add("x-api-key", setup.x_api_key);
                // A non-success HTTP status makes GetResponse throw a WebException, which lands in
                // the catch below rather than returning a body.
                using (var reader = new System.IO.StreamReader(req.GetResponse().GetResponseStream()))
                {
                    resp = reader.ReadToEnd();
                }

                return resp;
            }
            catch (Exception ex)
            {
                // Folding the failure into the return value means no exception ever escapes this
                // method.
                return "Error: " + ex.Message + ", url: " + url + ", order_id: " + order_id;
            }
        }
        /// <summary>
        /// Appends only when the file already exists; it never creates it, so logging stays off
        /// until the file is placed there.
        /// </summary>
        private static void log(string message)
        {
            string filename = "D:\\ABC.txt";
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.AppendAllText(filename, System.Environment.NewLine + System.Environment.NewLine + message);
            }
        }
        /// <summary>
        /// Each failure stage returns its own message, so a caller can tell transport, JSON,
        /// decryption and mapping failures apart.
        /// </summary>
        public static IntegrationRetObject GetOrderRequest(IntegrationSetup setup, string order_id)
        {
            string resp = GetData(url_type.Enquiry, order_id, setup);

            // An empty body comes from a successful call whose response had no content, or from an
            // unknown url_type giving an empty URL that then fails inside GetData.
            if (resp == "")
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            }

            // Any body that starts with "Error", even a genuine server reply, is treated as a
            // transport failure and returned unchanged as the message.
            if (resp.StartsWith("Error"))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, resp);
            }

            dynamic dynamic_obj = IntegrationConvert.JsonToDynamicObject(resp);

            if (dynamic_obj == null)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast in dynamic object");
            }

            // Only this field of the outer JSON is used; if it is not valid Base64 or fails the
            // GCM tag check, DecryptWithNet returns empty and the method reports "Error in
            // decryption".
            string encrypted_response = IntegrationConvert.ToString(dynamic_obj.encryptedResponse);

            // DecryptWithNet Base64-decodes the key but takes the IV as UTF-8 text, so each value
            // must be stored in that form.
            string key = "<STAGING_AES_KEY_BASE64>";
            string iv_key = "<STAGING_AES_IV>";

            if (setup.is_production == true)
            {
                key = "<PRODUCTION_AES_KEY_BASE64>";
                iv_key = "<PRODUCTION_AES_IV>";
            }

            string decrypted_response = DecryptWithNet(encrypted_response, key, iv_key);



            // DecryptWithNet returns string.Empty on any exception, including a tag mismatch from
            // a wrong key or IV, so this single check covers every decryption failure.
            if (String.IsNullOrWhiteSpace(decrypted_response))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in decryption");
            }


            // The "as" cast turns a result of the wrong type into null, which the next check
            // reports.
            RequestResponse reqResp = IntegrationConvert.JsonToClass(typeof(RequestResponse), decrypted_response) as RequestResponse;
            if (reqResp == null)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast the response");
            }


            // These substitutions guarantee that the serialized output always contains charge,
            // payment, consumer, consumer.address and product objects, even when the decrypted
            // JSON omitted them or sent null.
            if (reqResp.charge == null)
            {
                reqResp.charge = new RequestResponse_charge();
            }
            if (reqResp.payment == null)
            {
                reqResp.payment = new RequestResponse_payment();
            }
            

            if (reqResp.consumer == null)
            {
                reqResp.consumer = new RequestResponse_consumer();
            }

            if (reqResp.consumer.address == null)
            {
                reqResp.consumer.address = new RequestResponse_consumer_address();
            }
            if (reqResp.product == null)
            {
                reqResp.product = new RequestResponse_product();
            }

            return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = IntegrationConvert.ClassToJson(reqResp)
            };
        }
        

        /// <summary>
        /// Encrypts with AES-GCM and returns Base64 of ciphertext followed by the 16-byte tag. For
        /// example, a 20-byte plaintext gives a 36-byte buffer and a 48-character Base64 string.
        /// </summary>
        private static string EncryptWithNet(byte[] plaintext, byte[] key, byte[] iv_bytes)
        {
            try
            {
                // Instantiate a new GCM block cipher using AES encryption engine 
                var cipher = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());

                //create parameters 
                var parameters = new Org.BouncyCastle.Crypto.Parameters.AeadParameters(
                    new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), //key
                    128,  //bit length of the authentication tag (8 * 16 == 128)
                    iv_bytes, // byte array containing IV bytes 
                    null); //optional Additional Authenticated Data, only authenticated, not encrypted

                //Prepare cipher and load parameters 
                cipher.Init(true, parameters);

                //Create an byte array large enough to invold the cipher text + auth Tag 
                byte[] encryptedBytes = new byte[cipher.GetOutputSize(plaintext.Length)];

                //Encrypt the plainText 
                var retLen = cipher.ProcessBytes
                    (plaintext, //byte array containing input data 
                    0, //offset into input array where data starts 
                    plaintext.Length,//number of bytes to be processed 
                    encryptedBytes, //output buffer for the resuls ..here
                    0);//offset within the output buffer

                //Finish encryption operation
                cipher.DoFinal(encryptedBytes, retLen);

                //Convert the result to Base64 string and return, could easily change to return byte[] depending on your needs 
                var encryptedRequestString = Convert.ToBase64String(encryptedBytes, Base64FormattingOptions.None);
                Console.WriteLine("encryptedReq: " + encryptedRequestString);
                return encryptedRequestString;
            }
            catch (Exception)
            {
                // Any failure, such as a key length that is not 16, 24 or 32 bytes, yields an
                // empty string instead of an exception.
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Mirror of EncryptWithNet: the input must be Base64 of ciphertext plus a trailing 16-byte
        /// tag. For example, 48 Base64 characters decode to 36 bytes, and GetOutputSize leaves 20
        /// bytes of plaintext.
        /// </summary>
        private static string DecryptWithNet(string EncryptedText, string key, string iv_key)
        {
            try
            {
                // The IV is the raw UTF-8 bytes of the string, not Base64, unlike the key on the
                // next line.
                byte[] iv_bytes = UTF8Encoding.UTF8.GetBytes(iv_key);
                byte[] key_bytes = Convert.FromBase64String(key);
                var encryptedBytes = Convert.FromBase64String(EncryptedText);
                var cipher = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());

                var parameters = new Org.BouncyCastle.Crypto.Parameters.AeadParameters(
                    new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key_bytes), //key
                    128,  //bit length of the authentication tag (8 * 16 == 128)
                    iv_bytes);

                //Prepare cipher and load parameters 
                cipher.Init(false, parameters);

                //Create an byte array large enough to invold the cipher text + auth Tag 
                var decryptedBytes = new byte[cipher.GetOutputSize(encryptedBytes.Length)];

                //Decrypt
                var retLen = cipher.ProcessBytes(encryptedBytes, 0, encryptedBytes.Length, decryptedBytes, 0);

                //finalize message decryption 
                cipher.DoFinal(decryptedBytes, retLen);

                //convert the response to UTF8 string and return 
                var decryptedString = System.Text.Encoding.UTF8.GetString(decryptedBytes).TrimEnd("\r\n\0".ToCharArray());
                Console.WriteLine("decryptedReq: " + decryptedString);
                return decryptedString;
            }
            catch (Exception)
            {
                // Bad Base64, wrong key size and tag mismatch all end here; GetOrderRequest reads
                // the empty result as a decryption error.
                return string.Empty;
            }
        }

        /// <summary>
        /// Target shape for the decrypted transaction JSON. With IsRequired = false, any member
        /// missing from the input is simply left at its default.
        /// </summary>
        [DataContractAttribute]
        public class RequestResponse
        {
            [DataMemberAttribute(IsRequired = false)]
            public string orderId;

            [DataMemberAttribute(IsRequired = false)]
            public string shopSeTxnId;

            [DataMemberAttribute(IsRequired = false)]
            public string status;

            [DataMemberAttribute(IsRequired = false)]
            public string statusCode;

            [DataMemberAttribute(IsRequired = false)]
            public string settlementStatus;

            [DataMemberAttribute(IsRequired = false)]
            public string statusMessage;

            [DataMemberAttribute(IsRequired = false)]
            public string timestamp;

            [DataMemberAttribute(IsRequired = false)]
            public string merchantDisplayId;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_consumer consumer;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_charge charge;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_product product;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_payment payment;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_providerInfo providerInfo;

            /// <summary>
            /// Pre-creates the nested objects for instances built in code; GetOrderRequest still
            /// null-checks after deserialization and fills in any that are missing.
            /// </summary>
            public RequestResponse()
            {
                this.consumer = new RequestResponse_consumer();
                this.charge = new RequestResponse_charge();
                this.product = new RequestResponse_product();
                this.payment = new RequestResponse_payment();
                this.providerInfo = new RequestResponse_providerInfo();
            }
        }
        [DataContractAttribute]
        public class RequestResponse_payment
        {
            [DataMemberAttribute(IsRequired = false)]
            public string bankName;

            [DataMemberAttribute(IsRequired = false)]
            public string cardType;

            [DataMemberAttribute(IsRequired = false)]
            public string emi;

            /// <summary>
            /// Declared as int, so an absent tenure reads as 0 rather than null.
            /// </summary>
            [DataMemberAttribute(IsRequired = false)]
            public int tenure;

            [DataMemberAttribute(IsRequired = false)]
            public int advanceEmiTenure;


        }
        [DataContractAttribute]
        public class RequestResponse_product
        {
            [DataMemberAttribute(IsRequired = false)]
            public string name;

            [DataMemberAttribute(IsRequired = false)]
            public string serialNumber;
        }
        [DataContractAttribute]
        public class RequestResponse_consumer
        {

            [DataMemberAttribute(IsRequired = false)]
            public string mobile;

            [DataMemberAttribute(IsRequired = false)]
            public string email;

            [DataMemberAttribute(IsRequired = false)]
            public string consumerName;

            [DataMemberAttribute(IsRequired = false)]
            public RequestResponse_consumer_address address;

            /// <summary>
            /// Gives a consumer built in code a non-null address, matching the null substitution
            /// done in GetOrderRequest.
            /// </summary>
            public RequestResponse_consumer()
            {
                this.address = new RequestResponse_consumer_address();
            }
        }
        [DataContractAttribute]
        public class RequestResponse_consumer_address
        {
            /// <summary>
            /// These members omit IsRequired, but DataMember defaults it to false, so missing
            /// address fields are tolerated just like elsewhere.
            /// </summary>
            [DataMemberAttribute]
            public string pincode;

            [DataMemberAttribute]
            public string city;

            [DataMemberAttribute]
            public string line1;

            [DataMemberAttribute]
            public string line2;

            [DataMemberAttribute]
            public string state;


            [DataMemberAttribute]
            public string country;

            [DataMemberAttribute]
            public string coordinates;

            [DataMemberAttribute]
            public string source;

            [DataMemberAttribute]
            public string isGstAddress;

            [DataMemberAttribute]
            public string googleInfo;

            [DataMemberAttribute]
            public string userCoordinates;

            [DataMemberAttribute]
            public string reverseUserCoordinates;

            [DataMemberAttribute]
            public string reverseCoordinates;

            [DataMemberAttribute]
            public string displayString;
        }
        [DataContractAttribute]
        public class RequestResponse_customerparam
        {
            [DataMemberAttribute(IsRequired = false)]
            public string salesPersonEmail;

            [DataMemberAttribute(IsRequired = false)]
            public string salesPersonMobile;


        }
        [DataContractAttribute]
        public class RequestResponse_providerInfo
        {
            [DataMemberAttribute(IsRequired = false)]
            public string bankReferenceNo;


        }
        /// <summary>
        /// Every money-related value is held as a string, so the serialized output passes through
        /// whatever format the decrypted JSON uses and does no numeric parsing.
        /// </summary>
        [DataContractAttribute]
        public class RequestResponse_charge
        {
            [DataMemberAttribute(IsRequired = false)]
            public string amount;

            [DataMemberAttribute(IsRequired = false)]
            public string discount;

            [DataMemberAttribute(IsRequired = false)]
            public string settlement;

            [DataMemberAttribute(IsRequired = false)]
            public string gst;

            [DataMemberAttribute(IsRequired = false)]
            public string netSettlement;

            [DataMemberAttribute(IsRequired = false)]
            public string invoice;

            [DataMemberAttribute(IsRequired = false)]
            public string mdrCharges;

            [DataMemberAttribute(IsRequired = false)]
            public string dbd;

            [DataMemberAttribute(IsRequired = false)]
            public string dbdAmount;

            [DataMemberAttribute(IsRequired = false)]
            public string mbd;

            [DataMemberAttribute(IsRequired = false)]
            public string mbdAmount;

            [DataMemberAttribute(IsRequired = false)]
            public string additionalCashbackAmount;

            [DataMemberAttribute(IsRequired = false)]
            public string totalCashback;
        }


    }
}
