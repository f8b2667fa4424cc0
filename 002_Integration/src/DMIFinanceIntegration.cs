/*
 * Fetches one order record, keyed by do_no, from a remote financing service with an HTTPS GET and
 * returns it to the caller as JSON inside an IntegrationRetObject. GetOrderRequest is the entry
 * point: it calls GetData, which picks the URL through GetURL from the setup's production flag and
 * sends the API key, do_no and partner name as request headers. GetData turns a caught exception
 * into a string starting with "Error", and GetOrderRequest uses that prefix to tell failures from
 * data. Two BouncyCastle AES-GCM helpers encrypt to and decrypt from Base64, and each returns an
 * empty string on failure.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Data.OleDb;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.EC;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Encoders;
using Jose;

namespace Integration
{
    public static class DMIFinanceIntegration
    {
        /// <summary>
        /// Caller-supplied settings: is_production picks the test or production URL, and api_key
        /// and partner_name are sent as headers on every fetch.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember] public string api_key;
            [DataMember] public string partner_name;
            [DataMember] public bool is_production;
        }

        enum url_type
        {
            FetchDO
        }

        /// <summary>
        /// Test and production differ in path as well as base URL. An enum value with no case gets
        /// an empty string, which WebRequest.Create rejects, so GetData then returns an Error
        /// string.
        /// </summary>
        private static string GetURL(url_type urltype, bool production)
        {
            switch (urltype)
            {
                case url_type.FetchDO:
                    if (!production)
                    {
                        return IntegrationBaseURL.DMIFinanceTest + "/test2/Hotspot/0/fetchDO";
                    }
                    else
                    {
                        return IntegrationBaseURL.DMIFinanceProduction + "/prod/fetchDO";
                    }
                default: 
                    return "";
            }
        }
        /// <summary>
        /// Only failures inside the try become strings; a null setup throws at the first line,
        /// before the try. A successful body is returned whole, read as text.
        /// </summary>
        private static string GetData(url_type urltype, string do_no, IntegrationSetup setup)
        {
            string URL = GetURL(urltype, setup.is_production);
            string responsestr = "";

            try
            {
                // This property is process-wide, so it sets TLS 1.2 for every later request in the
                // application domain, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                WebRequest request = WebRequest.Create(URL);
                // Timeout is in milliseconds: 100000 ms is 100 seconds, the framework's default,
                // before GetResponse gives up.
                request.Timeout = 100000;
                request.ContentType = "application/json";
                request.Method = "GET";
                request.Headers.Add("ApiKey", setup.api_key);
                request.Headers.Add("oppName", do_no);
                request.Headers.Add("partnerName", setup.partner_name);
                // GetResponse throws WebException for non-success HTTP statuses, so those also end
                // in the catch below.
                using (StreamReader rdr = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    responsestr = rdr.ReadToEnd();
                }

                return responsestr;
            }
            catch (Exception e)
            {
                // The "Error" prefix is what GetOrderRequest tests with StartsWith, so any reply
                // body beginning with that word is also treated as a failure.
                return "Error: " + e.Message + ", url: " + URL + ", do_no: " + do_no;
            }
        }
        public static IntegrationRetObject GetOrderRequest(IntegrationSetup setup, string do_no)
        {
            string response = GetData(url_type.FetchDO, do_no, setup);

            // Empty and error strings from GetData are reported with Error codes before any
            // parsing is attempted.
            if (response == "") return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            if (response.StartsWith("Error")) return new IntegrationRetObject(IntegrationReturnCode.Error, response);

            // The reply goes to a dynamic object, back to a string, then into RequestResponse, so
            // malformed JSON stops at one of the two null checks.
            dynamic parsed_response = IntegrationConvert.JsonToDynamicObject(response);
            if (parsed_response == null) return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast in dynamic object");

            RequestResponse res = IntegrationConvert.JsonToClass(typeof(RequestResponse), IntegrationConvert.ToString(parsed_response)) as RequestResponse;
            if (res == null) return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast the response");

            // On success the message is empty and the data travels in JsonDataTable, serialized
            // from the typed RequestResponse.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(res) };
        }

        /// <summary>
        /// With IsRequired set to false, DataContract deserialization leaves a missing member at
        /// its default: 0 for the numbers and null for the strings.
        /// </summary>
        [DataContract]
        public class RequestResponse
        {
            [DataMember(IsRequired = false)] public double AddOnDownPayment;
            [DataMember(IsRequired = false)] public double SamsungCareDownPayment;
            [DataMember(IsRequired = false)] public double TotalLoanAmount;
            [DataMember(IsRequired = false)] public double AmountPerEMI;
            [DataMember(IsRequired = false)] public string LoanNumber;
            [DataMember(IsRequired = false)] public double LoanAmount;
            [DataMember(IsRequired = false)] public double CreditShieldDownPayment;
            [DataMember(IsRequired = false)] public string CustomerName;
            [DataMember(IsRequired = false)] public double DevicePurchasePrice;
            [DataMember(IsRequired = false)] public double AmountToBeCollectedByDealer;
            [DataMember(IsRequired = false)] public string CustomerMobile;
            [DataMember(IsRequired = false)] public string ProductType;
            [DataMember(IsRequired = false)] public double DeviceDownPayment;
            [DataMember(IsRequired = false)] public double DealerMargin;
            [DataMember(IsRequired = false)] public double AddOnPurchasePrice;
            [DataMember(IsRequired = false)] public double ProcessingFees;
            [DataMember(IsRequired = false)] public string Brand;
            [DataMember(IsRequired = false)] public double DeviceLoanAmount;
            [DataMember(IsRequired = false)] public double CareExcessCost;
            [DataMember(IsRequired = false)] public double TotalPurchasePrice;
            [DataMember(IsRequired = false)] public string Model;
            [DataMember(IsRequired = false)] public string SchemeName;
            [DataMember(IsRequired = false)] public int TotalNoOfEMIs;
            [DataMember(IsRequired = false)] public double AddOnLoanAmount;
            [DataMember(IsRequired = false)] public double NetAmountToBeDisbursed;
            [DataMember(IsRequired = false)] public string CustomerAddress;
            [DataMember(IsRequired = false)] public string IMEI;
        }

        /// <summary>
        /// GCM with a 128-bit tag and no associated data; DoFinal appends the 16-byte tag after the
        /// ciphertext, so 32 plaintext bytes give 48 output bytes, or 64 Base64 characters. A key
        /// that is not 16, 24 or 32 bytes makes Init throw, and an empty string is returned
        /// instead.
        /// </summary>
        private static string EncryptWithNet(byte[] plaintext, byte[] key, byte[] iv_bytes)
        {
            // Encrypt the bytes with AES in GCM mode.  
            try
            {
                GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
                AeadParameters parameters = new AeadParameters(
                    new KeyParameter(key), 128, iv_bytes, null);

                cipher.Init(true, parameters);
                var cipherText = new byte[cipher.GetOutputSize(plaintext.Length)];
                var len = cipher.ProcessBytes(plaintext, 0, plaintext.Length, cipherText, 0);
                cipher.DoFinal(cipherText, len);

                string base64 = Convert.ToBase64String(cipherText, Base64FormattingOptions.None);
                Console.WriteLine("encryptedReq: " + base64);
                return base64;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Reverses EncryptWithNet, but the inputs come as strings: the key and the text are
        /// Base64, and the IV is the UTF-8 bytes of iv_key. It must match the encrypting side byte
        /// for byte.
        /// </summary>
        private static string DecryptWithNet(string EncryptedText, string key, string iv_key)
        {
            try
            {
                byte[] iv_bytes = System.Text.Encoding.UTF8.GetBytes(iv_key);
                byte[] bytes_key = Convert.FromBase64String(key);
                byte[] decoded = Convert.FromBase64String(EncryptedText);

                var cipher2 = new GcmBlockCipher(new AesEngine());
                AeadParameters parameters2 = new AeadParameters(
                new KeyParameter(bytes_key), 128, iv_bytes);

                cipher2.Init(false, parameters2);
                // For decryption GetOutputSize subtracts the 16 tag bytes, so 48 decoded bytes
                // give a 32-byte buffer.
                var plainBytes = new byte[cipher2.GetOutputSize(decoded.Length)];
                var retLen = cipher2.ProcessBytes(decoded, 0, decoded.Length, plainBytes, 0);
                // DoFinal checks the tag and throws InvalidCipherTextException if the key, IV or
                // data do not match, which the catch turns into an empty string.
                cipher2.DoFinal(plainBytes, retLen);

                // Trailing carriage returns, line feeds and NUL characters are cut from the end of
                // the text; the same characters elsewhere are kept.
                string decryptedFromJavascript = System.Text.Encoding.UTF8.GetString(plainBytes).TrimEnd("\r\n\0".ToCharArray());
                Console.WriteLine("decryptedReq: " + decryptedFromJavascript);

                return decryptedFromJavascript;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
