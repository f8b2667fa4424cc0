/*
 * Deregisters a corporate user with a bank's API and declares an encrypted callback payload type.
 * DeRegistration picks a credential set through setAggregator, builds a compact JSON body and
 * hands it to postData. postData encrypts the body with a certificate, posts it as text/plain with
 * an apikey header and returns the raw response text. DeRegistration then decrypts and parses that
 * text. setAggregator has to run first, because postData and the request body read the static
 * fields it sets. Transport failures come back as a string that starts with "POSTERROR:", not as
 * exceptions.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using RestSharp.Extensions;
using RestSharp.Authenticators;

namespace Integration
{
    public static partial class BankIntegration
    {
        /// <summary>
        /// Fields start as empty strings when the object is built normally, and IsRequired = false
        /// lets a payload leave out any of them.
        /// </summary>
        [DataContract]
        public class Deposite_Callback_input_main
        {
            [DataMember(IsRequired = false)]
            public string requestId = "";
            [DataMember(IsRequired = false)]
            public string service = "";
            [DataMember(IsRequired = false)]
            public string encryptedKey = "";
            [DataMember(IsRequired = false)]
            public string encryptedData = "";
            [DataMember(IsRequired = false)]
            public string iv = "";
        }

        #region ICICI

        [DataContract]
        public static partial class ICICI
        {
            /// <summary>
            /// Sets the calling thread's credentials that postData and the request builders read, so
            /// it must run before either. Any name other than "Garmero", including null, selects
            /// the second set.
            /// </summary>
            private static void setAggregator(string Aggregator)
            {
                if (Aggregator == "Garmero")
                {
                    AggrID = "<AGGREGATOR_ID_1>";
                    AggrName = "GARMERO";

                    APIKey = IntegrationBaseURL.Setting("icici_garmero_api_key", "");
                    XForwardedFor = "";
                    EncryptionFile = "\\EncryptNew.txt";
                    DecryptionFile = "\\Decrypt.pfx";
                    CertificatePassword = IntegrationBaseURL.Setting("icici_garmero_certificate_password", "");
                }
                else
                {
                    AggrID = "<AGGREGATOR_ID_2>";
                    AggrName = "FENTEMEX";

                    XForwardedFor = "203.0.113.10";
                    APIKey = IntegrationBaseURL.Setting("icici_api_key", "");
                    EncryptionFile = "\\ICICIEncryptProd.txt";
                    DecryptionFile = "\\ICICIDeCrypt.pfx";
                    CertificatePassword = IntegrationBaseURL.Setting("icici_certificate_password", "");
                }
            }

            /// <summary>
            /// "tokentransaction" goes to a fixed path under IntegrationBaseURL.ICICI. Any other
            /// name is added to the end of BaseURL, so "Deregistration" becomes BaseURL +
            /// "Deregistration". Failures end up in the returned string, not in a thrown exception.
            /// </summary>
            private static string postData(string dataString, string ApiName)
            {
                string apiURL = "";

                if (ApiName == "tokentransaction")
                {
                    apiURL = IntegrationBaseURL.ICICI + "/api/v1/CIB/tokentransaction";
                }
                else
                {
                    apiURL = BaseURL + ApiName;
                }

                string output = string.Empty;
                WebResponse response = null;
                Stream writeStream = null;
                try
                {
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "*****1.ICICI-Int : " + apiURL + " : DataString Length : " + dataString.Length, "ICIC");
                        // An empty result means encryption failed. The throw is caught below and
                        // becomes a POSTERROR string, so nothing unencrypted is sent.
                        dataString = EncryptUsingCertificate(dataString, EncryptionMode.Other);
                    if (dataString == "") throw new InvalidOperationException("Encryption of the request body failed.");
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "*****2.ICICI-Int : " + apiURL + " : DataString Encrypted : " + dataString, "ICIC");

                    byte[] req_datas = Encoding.UTF8.GetBytes(dataString);

                    // This setting is process-wide and applies to every request made after it, not
                    // just this one.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    WebRequest myWebRequest = WebRequest.Create(apiURL);
                    // The timeout is in milliseconds, so 100000 is 100 seconds.
                    myWebRequest.Timeout = 100000;
                    myWebRequest.ContentType = "text/plain";
                    myWebRequest.Method = "POST";
                    // This must be the UTF-8 byte count written at the Write call below, not the
                    // string length, because multi-byte characters would make them differ.
                    myWebRequest.ContentLength = req_datas.Length;
                    // The header is added only when the value is non-empty, and one credential set
                    // uses "".
                    if (XForwardedFor != "")
                    {
                        //User's Public IP Address if request is served from user's device or Partner’s / Channel Partner’s Public IP Address if transaction is initiated by Bank in X-Forwarded-For Header. 
                        myWebRequest.Headers.Add("x-forwarded-for", XForwardedFor);
                    }
                    myWebRequest.Headers.Add("apikey", APIKey);
                    // Masking works by plain text replacement, so the key is hidden only if the
                    // header text matches "apikey: " followed by the key exactly.
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "*****3.ICICI-Int : " + apiURL + " : Headers : " + myWebRequest.Headers.ToString().Replace("apikey: " + APIKey, "apikey: ****"), "ICIC");

                    writeStream = myWebRequest.GetRequestStream();
                    writeStream.Write(req_datas, 0, req_datas.Length);
                    writeStream.Close();

                    response = myWebRequest.GetResponse();
                    if (response != null)
                     {
                        using (var readStream = new StreamReader(response.GetResponseStream()))
                        {
                            output = readStream.ReadToEnd();
                            ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "*****4.ICICI-Int : " + apiURL + " : Response : " + output, "ICIC");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Callers find failures by checking whether the result contains this prefix,
                    // so a failure message is never parsed as a response.
                    output = "POSTERROR:" + ex.Message;
                    ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), ex, "*****ICICI-Int Post Data Exception : " + ex.Message, "ICIC");
                }
                finally
                {
                    // This second Close covers the case where Write throws before the Close inside
                    // the try block runs.
                    if (writeStream != null) writeStream.Close();
                    if (response != null) response.Close();
                }

                return output;
            }

            /// <summary>
            /// The result is Ok when the decrypted response reports success or says the user is not
            /// registered. Otherwise it is Error and carries the bank's message or the exception
            /// text.
            /// </summary>
            public static IntegrationRetObject DeRegistration(PaymentRegistrationRequest info)
            {
                setAggregator(info.Agregator);

                string returncode = string.Empty;
                string returnStr = string.Empty;

                // Validation happens before any network call, so a missing ID costs no request.
                if (string.IsNullOrWhiteSpace(info.corp_id) || string.IsNullOrWhiteSpace(info.user_id))
                {
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid Corporate / User ID", "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Corporate / User ID");
                }

                dynamic request = new JObject();

                request.AGGRID = AggrID;
                request.AGGRNAME = AggrName;
                request.CORPID = info.corp_id;
                request.USERID = info.user_id;
                request.URN = info.urn;

                // Formatting.None produces compact JSON with no whitespace. This exact string is
                // what gets encrypted.
                var datastring = Convert.ToString(request.ToString(Newtonsoft.Json.Formatting.None)); ;

                // The extra braces only form a scope block. A POSTERROR result returns early and
                // is never passed to decryption.
                string response = postData(datastring, "Deregistration"); {
                    if (response.Contains("POSTERROR:"))
                    {
                        return new IntegrationRetObject(IntegrationReturnCode.Error, response);
                    }
                }

                try
                {
                    // If decryption or JSON parsing fails, the exception below catches it and
                    // returns its message as an Error.
                    dynamic result = JsonConvert.DeserializeObject<dynamic>(DecryptUsingCertificate(response, EncryptionMode.Other));
                    returncode = Convert.ToString(result.Response);
                    returnStr = Convert.ToString(result.Message);
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "********ICICI Exception Deserialization " + ex.Message, "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }
                // The comparison ignores case, so a Response of "success" counts as success. A
                // Response of "Failure" whose Message contains "not registered" also returns Ok,
                // which makes deregistering an already-removed user succeed.
                if ((returncode ?? string.Empty).ToUpper() == "Success".ToUpper() || (returnStr ?? string.Empty).ToUpper().Contains("NOT REGISTERED"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "ICICI DeRegistration Done !!!");
                }
                // Any other outcome passes the bank's Message back. It may be empty if the
                // response had no Message field.
                return new IntegrationRetObject(IntegrationReturnCode.Error, returnStr);
            }
        }
    }

        #endregion
}
