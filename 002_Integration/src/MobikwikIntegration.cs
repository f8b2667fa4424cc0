/*
 * Calls a remote wallet API over HTTPS to create a dynamic QR code for an order and to query that
 * order's transaction status, returning each outcome as an IntegrationRetObject. GenerateQRCode
 * and VerifyQRCode build a JSON body from IntegrationSetup and the order data, optionally encrypt
 * it, and pass it to postData, which picks the endpoint through GetURL and returns either the
 * response body or a string beginning with "Error". An encrypted call makes a fresh 32-character
 * AES key, sends RSA_ECB_PKCS1_Encryption of that key in the key header, encrypts the body with
 * EncryptStringAES and decrypts the reply with DecryptStringAES using the same key. The parsed
 * reply is serialized back to JSON as the Ok payload.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Integration
{
    public static partial class MobikwikIntegration
    {
        /// <summary>
        /// merchant_id is sent as "mid", smid fills both "smid" and "posId", and client_id goes
        /// into the clientId header. is_production selects the base URL and, for QR generation
        /// only, whether the body is encrypted.
        /// </summary>
        [DataContract]
        public class IntegrationSetup 
        {
            [DataMember] public string merchant_id;
            [DataMember] public string client_id;
            [DataMember] public string smid;
            [DataMember] public bool is_production;
        }

        [DataContract]
        public class QRCodeGenerationInput 
        {
            [DataMember] public string orderId;
            [DataMember] public double amount;
        }

        [DataContract]
        public class QRCodeVerificationResponse 
        {
            /// <summary>
            /// statusCode and statusMessage come from the service's reply; the callers return Ok
            /// whenever the reply parses, whatever status it reports.
            /// </summary>
            [DataMember] public int statusCode;
            [DataMember] public string statusMessage;
            [DataMember] public string orderId;
            [DataMember] public string bankRRN;
        }

        [DataContract]
        public class QRCodeGenerationResponse
        {
            [DataMember] public int statusCode;
            [DataMember] public string statusMessage;
            [DataMember] public string orderId;
            [DataMember] public string qrData;
            [DataMember] public string image;
        }

        public static partial class EncryptDecrypt256
        {
            /// <summary>
            /// Builds a string of uppercase letters and digits from the shared cryptographic
            /// generator, one random byte per character.
            /// </summary>
            public static string RandomString(int length)
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                char[] result = new char[length];
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // The alphabet has 36 symbols and 252 = 7 × 36, so bytes 252 to 255 are
                    // redrawn and every symbol is equally likely; for example byte 40 gives 40 %
                    // 36 = 4, the letter E.
                    do random.GetBytes(buffer); while (buffer[0] >= 252);
                    result[i] = chars[buffer[0] % chars.Length];
                }
                return new string(result);
            }
            /// <summary>
            /// Shared by every RandomString call, including the AES keys and prefixes made per
            /// request.
            /// </summary>
            private static RandomNumberGenerator random = new RNGCryptoServiceProvider();

            private static string m_mbk_private_key = null;
            /// <summary>
            /// Loads MKB.der from the configuration directory on first use and caches the text in
            /// m_mbk_private_key.
            /// </summary>
            internal static string mbk_private_key
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(m_mbk_private_key))
                    {
                        string path = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Configuration, false) + @"\MKB.der";
                        // Returning "" without caching means a later read tries the file again.
                        if (!File.Exists(path))
                            return "";

                        try
                        {
                            X509Certificate2 x509 = new X509Certificate2(path);
                            m_mbk_private_key = x509.PrivateKey.ToString();
                        }
                        catch (Exception) 
                        {
                            return "";
                        }
                    }
                    return m_mbk_private_key;
                }
            }

            internal static string mbk_public_key = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAz86Sdz+UDiz7V/1dAm+RY5oXt+B52o1dOVe88oARIIX2ohcalm85pKYx3uJx9JKfXINE6q/HFn6eIsCGyvpY0kCcjjZsTAPOUVwZGQ9/voucHKXOz7CaOD3vQiUXxwLE12HkKUFAaS1BTr+clonXPDZ71y59MG9rBUUIDxsHLh7+fqMKZCZsW4MdF/z6DqGNEwONeDl/zl14sW1FrwCW33oLc2h9uZegbf//oD2yZlL4fIsYge/AwxGhchKCzORaKg5PAsquCEXOfZAwVbu4F7SLNvfv2GmLDh0JveXbkOKfLnDJOJ9cO46nKS9Ui4KvTXI2VLZTkVPsS1tDikJvLuAitKivF1muNZ/Kew8qK86DioY3MnfDkROP179YAnzni2ODmSzvcC9/iP/AIR1Yd7uW88hxtDHis7sAjszmfoeFevqS62Imoxk4B/URKZRkwOvcoUEZx8EQLDFWH96WwY6vHeVI9gdPrm9uxSccLx51auKfOp9/4nuKJZ0Srzp2mMWxtCXt+oZfbfOovGj/rqiLZOgt3wWkbqK7PuiTBRVmETGtuX65TQWOm3rl5LJPYZFkrU9YMlatLWDipe53R2L5HTuzhEexnseDFPnus/MVmJsikFX+24pirKjAvaPSyxWD1jFyRbkfQu2Npy+7LPgkYKb1UcFAIJ/YrxCZ/gMCAwEAAQ==";
            /// <summary>
            /// Decrypts Base64 input with PKCS#1 v1.5 padding (fOAEP false) and reads the bytes as
            /// UTF-8. Any failure, including a key that is not an RSACryptoServiceProvider, yields
            /// an empty string, so callers cannot tell failure from empty plaintext.
            /// </summary>
            public static string RSA_ECB_PKCS1_Decryption(string inputString, RSA privateKey)
            {
                string decryptedString = string.Empty;
                try
                {
                    // The Base64 round trip returns the same bytes that Decrypt produced.
                    byte[] decryptedString1 = Convert.FromBase64String(Convert.ToBase64String(((RSACryptoServiceProvider)privateKey).Decrypt(Convert.FromBase64String(inputString), false)));
                    decryptedString = Encoding.UTF8.GetString(decryptedString1);
                }
                catch (Exception)
                { }
                return decryptedString;
            }

            /// <summary>
            /// The 16-character random IV is written ahead of the plaintext inside the ciphertext
            /// instead of being sent separately. The key's UTF-8 bytes must be 16, 24 or 32 long;
            /// the 32-character keys from the callers give AES-256.
            /// </summary>
            public static string EncryptStringAES(string plainText, string Key)
            {
                string IV = EncryptDecrypt256.RandomString(16);

                byte[] d1 = Encoding.UTF8.GetBytes(Key);
                byte[] d2 = Encoding.UTF8.GetBytes(IV);

                // A null Key already throws inside GetBytes above, so the Key check below only
                // catches an empty Key.
                if (plainText == null || plainText.Length <= 0) throw new ArgumentNullException("plainText");
                if (Key == null || Key.Length <= 0) throw new ArgumentNullException("Key");
                if (d2 == null || d2.Length == 0) throw new ArgumentNullException("IV");

                byte[] encrypted;

                // RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding, which
                // DecryptStringAES relies on as well.
                using (RijndaelManaged aesAlg = new RijndaelManaged())
                {
                    aesAlg.Key = d1;
                    aesAlg.IV = d2;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption.
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        // Disposing the writer and crypto stream flushes the final padded block,
                        // so ToArray must come after this statement.
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) swEncrypt.Write(IV + plainText);
                        encrypted = msEncrypt.ToArray();
                    }
                }
                return Convert.ToBase64String(encrypted);
            }

            /// <summary>
            /// Decrypts with an all-zero IV. In CBC mode a wrong IV corrupts only the first 16-byte
            /// block, and that block is the random prefix added by EncryptStringAES, so the rest of
            /// the text comes out intact.
            /// </summary>
            public static string DecryptStringAES(string Input, string EnKey)
            {
                byte[] cipherText = Convert.FromBase64String(Input);
                byte[] Key = Encoding.UTF8.GetBytes(EnKey);
                byte[] IV = new byte[16];

                if (cipherText == null || cipherText.Length == 0)
                    throw new ArgumentNullException("cipherText");
                if (Key == null || Key.Length == 0)
                    throw new ArgumentNullException("Key");
                if (IV == null || IV.Length == 0)
                    throw new ArgumentNullException("Key");

                // Declare the string used to hold
                // the decrypted text.
                string plaintext = null;

                // Create an RijndaelManaged object
                // with the specified key and IV.
                using (RijndaelManaged aesAlg = new RijndaelManaged())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create a decrytor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                        using (CryptoStream csDecrypt = new CryptoStream( msDecrypt, decryptor, CryptoStreamMode.Read))    
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))    
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                }
            
                // Drops the 16-character prefix; a decrypted text of 16 + 40 characters keeps its
                // last 40.
                return IntegrationConvert.RightString(plaintext, plaintext.Length - 16);
            }
        }



        #region // ---- usage ------------

        //Get the URL based on production or testing environment
        #region // --- enum url_type ---------------------

        private enum url_type
        {
            GenerateQRCode,
            VerifyQRCode
        }

        #endregion
        #region // --- GetURL ---------------------

        /// <summary>
        /// Test QR generation uses the testdqr path, while status checks use the same dqr path on
        /// both hosts.
        /// </summary>
        private static string GetURL(url_type urltype, bool production)
        {
            switch (urltype)
            {
                case url_type.GenerateQRCode:
                    return production ? IntegrationBaseURL.MobikwikProduction + "/walletapis/merchant/dqr/generate" : IntegrationBaseURL.MobikwikTest + "/walletapis/merchant/testdqr/generate";
                case url_type.VerifyQRCode:
                    return production ? IntegrationBaseURL.MobikwikProduction + "/walletapis/merchant/dqr/txnstatus" : IntegrationBaseURL.MobikwikTest + "/walletapis/merchant/dqr/txnstatus";
            }
            // Any other enum value gives "", which makes WebRequest.Create throw, and postData
            // reports that as an Error string.
            return "";
        }

        #endregion
        #region // --- postData ---------------------

        /// <summary>
        /// Posts dataString as JSON and returns the body text. Every exception, including
        /// non-success HTTP statuses thrown by GetResponse, becomes a string starting with "Error:
        /// ", which the callers detect by prefix.
        /// </summary>
        private static string postData(url_type urltype, string dataString, bool is_production, string client_id, string key)
        {
            string urlstring = GetURL(urltype, is_production);

            string datatosend = string.Empty;
            WebResponse response = null;
            Stream responseStream = null;
            try
            {
                // This sets the protocol for the whole process, not only this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                WebRequest w = WebRequest.Create(urlstring);
                // The value is in milliseconds: 12,000,000 ms is 200 minutes.
                w.Timeout = 12000000;
                w.ContentType = "application/json";
                w.Method = "POST";
                w.ContentLength = dataString.Length;
                w.Headers.Add("clientId", client_id);
                    
                // Test QR generation passes "" and so sends no key header.
                if (key != "")
                    w.Headers.Add("key", key);

                using (var streamWriter = new StreamWriter(w.GetRequestStream()))
                {
                    streamWriter.Write(dataString);
                }

                datatosend = string.Empty;
                using (StreamReader sr = new StreamReader(w.GetResponse().GetResponseStream()))
                {
                    datatosend = sr.ReadToEnd();
                }

                return datatosend;
            }
            catch (Exception ex)
            {
                // The message includes the URL and the payload, which is ciphertext on encrypted
                // calls.
                string error = "Error: " + ex.Message + ", url: " + urlstring + ", payload: " + dataString ;
                return error;
            }
            finally
            {
                if (responseStream != null)
                    responseStream.Close();
                if (response != null)
                    response.Close();
            }
        }
        #endregion

        /// <summary>
        /// Builds the JSON by concatenation, so orderId, merchant_id and smid must not contain
        /// quotes or backslashes.
        /// </summary>
        public static IntegrationRetObject GenerateQRCode(IntegrationSetup setup, QRCodeGenerationInput info)
        {
            string dataString = "{";
            dataString += "\"orderId\":\"" + info.orderId + "\",";
            dataString += "\"mid\":\"" + setup.merchant_id + "\",";
            dataString += "\"smid\":\"" + setup.smid + "\",";
            // amount is sent as a quoted string from the double's default formatting, so 150.5
            // becomes "150.5".
            dataString += "\"amount\":\"" + info.amount + "\",";
            dataString += "\"posId\":\"" + setup.smid + "\",";
            dataString += "\"imageRequired\":true";
            dataString += "}";

            // Production encrypts the body and header key and decrypts the reply; the test branch
            // below sends and parses plain JSON.
            if (setup.is_production)
            {
                string aes_key = EncryptDecrypt256.RandomString(32);
                string real_key = EncryptDecrypt256.RSA_ECB_PKCS1_Encryption(aes_key);
                dataString = EncryptDecrypt256.EncryptStringAES(dataString, aes_key);
                var responsestring = postData(url_type.GenerateQRCode, dataString, setup.is_production, setup.client_id, real_key);
                if (responsestring == "")
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");

                if (responsestring.StartsWith("Error"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, responsestring);

                // A body that is not Base64 or does not decrypt with aes_key throws here instead
                // of returning an Error object.
                responsestring = EncryptDecrypt256.DecryptStringAES(responsestring, aes_key);

                if (responsestring.StartsWith("Error:"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, responsestring);

                // A reply that cannot be parsed into QRCodeGenerationResponse returns an Error
                // object; otherwise the Ok payload is the reserialized object, not the raw reply.
                var z = IntegrationConvert.JsonToClass(typeof(QRCodeGenerationResponse), responsestring) as QRCodeGenerationResponse;
                if (z == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast the response");

                var output1 = IntegrationConvert.ClassToJson(z);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, output1);
            }
            else
            {
                // No key header is sent, and the reply is parsed directly without decryption.
                var responsestring = postData(url_type.GenerateQRCode, dataString, setup.is_production, setup.client_id, "");

                if (responsestring == "")
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");

                if (responsestring.StartsWith("Error"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, responsestring);


                var z = IntegrationConvert.JsonToClass(typeof(QRCodeGenerationResponse), responsestring) as QRCodeGenerationResponse;
                if (z == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast the response");

                var output1 = IntegrationConvert.ClassToJson(z);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, output1);
            }
        }

        /// <summary>
        /// Unlike GenerateQRCode, this always encrypts, whatever is_production says; that flag only
        /// picks the host. The same per-request AES key encrypts the body and decrypts the reply.
        /// </summary>
        public static IntegrationRetObject VerifyQRCode(IntegrationSetup setup, string orderId)
        {
            string dataString = "{";
            dataString += "\"orderId\":\"" + orderId + "\",";
            dataString += "\"mid\":\"" + setup.merchant_id + "\",";
            dataString += "\"smid\":\"" + setup.smid + "\"";
            dataString += "}";

            //RSA key and Encryption [Start]
            string aes_key = EncryptDecrypt256.RandomString(32);
            string real_key = EncryptDecrypt256.RSA_ECB_PKCS1_Encryption(aes_key);
            dataString = EncryptDecrypt256.EncryptStringAES(dataString, aes_key);
            //RSA key and Encryption [End]

            var responsestring = postData(url_type.VerifyQRCode, dataString, setup.is_production, setup.client_id, real_key);

            if (responsestring == "")
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");

            if (responsestring.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, responsestring);

            responsestring = EncryptDecrypt256.DecryptStringAES(responsestring, aes_key);

            if (responsestring.StartsWith("Error:"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, responsestring);

            // A reply that parses is returned as Ok even if its statusCode reports a failed or
            // pending transaction, so callers must inspect statusCode themselves.
            var z = IntegrationConvert.JsonToClass(typeof(QRCodeVerificationResponse), responsestring) as QRCodeVerificationResponse;
            if (z == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast the response");

            var output1 = IntegrationConvert.ClassToJson(z);
            return new IntegrationRetObject(IntegrationReturnCode.Ok, output1);
        }
        #endregion
    }
}
