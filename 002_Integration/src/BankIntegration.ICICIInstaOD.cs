/*
 * Sends an applicant's details to the bank's InstaOD gateway, and defines the data contracts for
 * deposit callbacks, payments and statements. RedirectToICICIPlatform builds a JSON body. postData
 * has EncryptUsingCertificate encrypt that body with the RSA public key from a certificate file,
 * then posts the Base64 text to BaseURL plus an API name. postData returns either the response
 * text or a "POSTERROR:" message, and the caller wraps that text in an IntegrationRetObject. The
 * static fields hold what these calls share: the base address, the certificate file names and the
 * password that opens them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            #region INSTA OD APIs
            public static partial class InstaOD
            {
                /// <summary>
                /// Read from the integration settings, with a built-in fallback. postData appends
                /// the API name directly, so the value must end with "/": a base ending in "v1/"
                /// plus "InstaOD/SES" gives ".../v1/InstaOD/SES". The field is public and writable,
                /// so a change affects every later call.
                /// </summary>
                public static string BaseURL = IntegrationBaseURL.Setting("icici_instaod_url", "https://apigwuat.icicibank.com:8443/api/v1/");
                /// <summary>
                /// These file names start with a backslash because EncryptUsingCertificate appends
                /// them straight to the configuration directory path.
                /// </summary>
                private static string EncryptionFileForInstaOD = "\\ICICIEncryptProd.txt";
                private static string EncryptionFileForDeposite = "\\ICICIEncryptDeposite.txt";
                private static string DecryptionFile = "\\ICICIDeCrypt.pfx";
                /// <summary>
                /// Opens the certificate file in EncryptUsingCertificate for both encryption modes.
                /// </summary>
                private static string CertificatePassword = "<certificate-password>";

                [DataContract]
                public class FetchOfferInput
                {
                    [DataMember]
                    public string bank_id;
                    [DataMember]
                    public string user_id;
                    [DataMember]
                    public string mobile_no;
                    [DataMember]
                    public string urn;
                }
                /// <summary>
                /// Input for RedirectToICICIPlatform. Some field names differ from the JSON keys
                /// sent: mobile_no becomes "mobile" and source_flag becomes "sourceFlag".
                /// </summary>
                [DataContract]
                public class RedirectToPlatform
                {
                    [DataMember]
                    public string name;
                    [DataMember]
                    public string email;
                    [DataMember]
                    public string mobile_no;
                    [DataMember]
                    public string source_flag;
                    [DataMember]
                    public ABConstitution constitution;
                }
                /// <summary>
                /// Maps the input to the gateway's JSON keys, posts it to "InstaOD/SES" and wraps
                /// the outcome. Network and encryption failures do not throw here, because postData
                /// turns them into "POSTERROR:" text.
                /// </summary>
                public static IntegrationRetObject RedirectToICICIPlatform(RedirectToPlatform input)
                {
                    // A dynamic JObject lets each assignment below add a JSON key, in the order
                    // assigned.
                    dynamic Json = new JObject();

                    Json.name = input.name;
                    Json.email = input.email;
                    Json.mobile = input.mobile_no;
                    Json.sourceFlag = input.source_flag;

                    // E1) ‘E1’ → “Individual”
                    // E2) ‘E2’ → “Partnership”
                    // E3) ‘E3’ → “Private Limited Company”
                    // E4) ‘E4’ → “Public Limited Company”
                    // E5) ‘E5’ → “Proprietorship”

                    switch (input.constitution)
                    {
                        // There is no default branch, so a constitution outside these five leaves
                        // the "constitution" key out of the JSON rather than sending an empty
                        // value.
                        case ABConstitution.Individual:
                            Json.constitution = "E1";
                            break;
                        case ABConstitution.Partnership:
                            Json.constitution = "E2";
                            break;
                        case ABConstitution.PrivateLtd:
                            Json.constitution = "E3";
                            break;
                        case ABConstitution.PublicLtd:
                            Json.constitution = "E4";
                            break;
                        case ABConstitution.Proprietorship:
                            Json.constitution = "E5";
                            break;
                    }

                    // Formatting.None sends compact JSON without whitespace, which keeps the text
                    // short before RSA encryption, where length is limited.
                    string RetString = postData(Json.ToString(Formatting.None), "InstaOD/SES");
                    // A failed request (no answer, a timeout or an error status) comes back as
                    // "POSTERROR:" text: that is an Error with the text as its message.
                    if (RetString.StartsWith("POSTERROR:"))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, RetString);
                    // The response is stored as returned, neither decrypted nor parsed, so readers
                    // of JsonDataTable get the gateway's raw body.
                    return new IntegrationRetObject(IntegrationReturnCode.Ok) {
                        JsonDataTable = RetString
                    };
                }
                /// <summary>
                /// Returns the response body on success, or "POSTERROR:" plus the exception message
                /// on any failure. The mode passed to EncryptUsingCertificate is always InstaOD, so
                /// every API name posted through here uses the InstaOD certificate.
                /// </summary>
                private static string postData(string dataString, string ApiName)
                {
                    string uri = BaseURL + ApiName;
                    string RetString = string.Empty;
                    WebResponse response = null;
                    Stream stream = null;
                    try
                    {
                        // The whole body is encrypted as one RSA block, so it must fit the key.
                        // With PKCS#1 v1.5 padding, a 2048-bit key takes at most 256 − 11 = 245
                        // bytes. A longer body makes EncryptUsingCertificate return an empty
                        // string, which the next check catches.
                        dataString = EncryptUsingCertificate(dataString, EncryptionMode.InstaOD);
                        // Throwing here jumps to the catch, so no request is sent and the caller
                        // gets "POSTERROR:Encryption of the request body failed."
                        if (string.IsNullOrEmpty(dataString))
                        {
                            throw new InvalidOperationException("Encryption of the request body failed.");
                        }
                        byte[] byteArray = Encoding.UTF8.GetBytes(dataString);

                        // ServicePointManager is process-wide, so this also forces TLS 1.2 for
                        // every later HttpWebRequest in the process.
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(uri);
                        // The timeout is in milliseconds: 100000 is 100 seconds, after which the
                        // request throws and the catch returns "POSTERROR:" text.
                        webreq.Timeout = 100000;
                        webreq.ContentType = "text/plain";
                        webreq.Method = "POST";
                        webreq.ContentLength = byteArray.Length;
                        // Only the "IMSL" API name gets the APIKEY header; the "InstaOD/SES" call
                        // above is sent without it.
                        if (ApiName == "IMSL")
                        {
                            webreq.Headers.Add("APIKEY", "<api-key>");
                        }
                        // HttpWebRequest requires exactly ContentLength bytes to be written to
                        // this stream, so the length set above must match byteArray.
                        stream = webreq.GetRequestStream();
                        stream.Write(byteArray, 0, byteArray.Length);
                        stream.Close();
                        // GetResponse throws a WebException for HTTP error statuses, so a 4xx or
                        // 5xx reply ends in the catch, not in the read below.
                        response = webreq.GetResponse();
                        if (response != null)
                        {
                            using (var clientstreamReader = new StreamReader(response.GetResponseStream()))
                            {
                                RetString = clientstreamReader.ReadToEnd();
                                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "*****4.ICICI-Int : " + uri + " : Response : " + RetString, "ICIC");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is kept; the body of an error reply is not
                        // read.
                        RetString = "POSTERROR:" + ex.Message;
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex, "*****ICICI-INSTA OD Post Data Exception : " + ex.Message, "ICIC");
                    }
                    finally
                    {
                        // Calling Close a second time is harmless. This covers a throw after the
                        // stream was opened but before the Close in the try.
                        if (stream != null)
                        {
                            stream.Close();
                        }
                        if (response != null)
                        {
                            response.Close();
                        }
                    }
                    return RetString;
                }

                public enum EncryptionMode { InstaOD, Deposite };
                /// <summary>
                /// Loads the certificate file chosen by mode from the configuration directory and
                /// takes the RSA public key of its first certificate. Returns the UTF-8 bytes of
                /// data encrypted with PKCS#1 v1.5 padding, as Base64.
                /// </summary>
                public static string EncryptUsingCertificate(string data, EncryptionMode mode)
                {
                    string operationStatus = string.Empty;
                    try
                    {
                        byte[] dataToEncrypt = Encoding.UTF8.GetBytes(data);
                        string Fileneme = "";
                        if (mode == EncryptionMode.InstaOD)
                        {
                            Fileneme = EncryptionFileForInstaOD;
                        }
                        else if (mode == EncryptionMode.Deposite)
                        {
                            Fileneme = EncryptionFileForDeposite;
                        }
                        string filePath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Configuration) + Fileneme;


                        ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "*****ICICI-Int : Encryption FilePath : " + filePath, "ICIC");
                        X509Certificate2Collection pubCollection = new X509Certificate2Collection();
                        // A missing file or a wrong password throws here. So does an empty
                        // collection, on the next line. Each case ends in the catch and an empty
                        // result.
                        pubCollection.Import(filePath, CertificatePassword, X509KeyStorageFlags.DefaultKeySet);
                        // The cast needs an RSACryptoServiceProvider key; any other key type
                        // throws InvalidCastException into the catch. Passing false selects PKCS#1
                        // v1.5 padding rather than OAEP. That padding is random, so the same input
                        // gives a different Base64 string on each call.
                        operationStatus = Convert.ToBase64String(((System.Security.Cryptography.RSACryptoServiceProvider)pubCollection[0].PublicKey.Key).Encrypt(dataToEncrypt, false));
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex, "*****ICICI-Int : Exception in Encryption : " + ex.Message, "ICIC");
                    }
                    // On any failure this returns an empty string instead of throwing. postData
                    // then returns a "POSTERROR:" result instead of sending that empty value.
                    return operationStatus;
                }
            }
            #endregion

            /// <summary>
            /// Result of a payment transaction request. Its ReturnCode is a plain int, while
            /// PaymentTransactionStatusResponse uses the IntegrationReturnCode enum.
            /// </summary>
            [DataContract]
            public class PaymentTransactionRequestResponse
            { 
                [DataMember]
                public string transaction_id;
                [DataMember]
                public string error_message;
                [DataMember]
                public int ReturnCode;
                [DataMember]
                public string utr_no;
            
            }
            #region CMS
            [DataContract]
            public class Deposite_response_to_icici
            {
                [DataMember(IsRequired = false)]
                public string Response = "";
                [DataMember(IsRequired = false)]
                public string Code = "";
                public Deposite_response_to_icici()
                {
                    
                }
                /// <summary>
                /// true gives Response "Duplicate UTR" with Code "06"; false gives "Success" with
                /// Code "11". The parameterless constructor leaves both as empty strings.
                /// </summary>
                public Deposite_response_to_icici(Boolean DuplicateUTR)
                {
                    if(DuplicateUTR)
                    {
                        Response = "Duplicate UTR";
                        Code = "06";
                    }
                    else
                    {
                        Response = "Success";
                        Code = "11";
                    }
                }
            }
            /// <summary>
            /// Every field is a string that starts empty when built with new. Amount and
            /// PayerPaymentDate arrive as text and must be parsed by the consumer.
            /// </summary>
            [DataContract]
            public class Deposite_Callback_input
            {
                [DataMember(IsRequired = false)]
                public string ClientCode = "";
                [DataMember(IsRequired = false)]
                public string VirtualAccountNumber = "";
                [DataMember(IsRequired = false)]
                public string Mode = "";
                [DataMember(IsRequired = false)]
                public string UTR = "";
                [DataMember(IsRequired = false)]
                public string Amount = "";
                [DataMember(IsRequired = false)]
                public string PayerName = "";
                [DataMember(IsRequired = false)]
                public string PayerAccNumber = "";
                [DataMember(IsRequired = false)]
                public string PayerPaymentDate = "";
                [DataMember(IsRequired = false)]
                public string SenderRemark = "";
                [DataMember(IsRequired = false)]
                public string ClientAccountNo = "";
                [DataMember(IsRequired = false)]
                public string PayerBankIFSC = "";
                [DataMember(IsRequired = false)]
                public string BankInternalTransactionNumber = "";
            }

            /// <summary>
            /// Holds an encrypted envelope as plain strings: encrypted key, IV, encrypted data and
            /// OAEP hashing choice. Nothing in this class encrypts or decrypts them.
            /// </summary>
            [DataContract]
            public class Deposite_Callback_output_main
            {
                [DataMember(IsRequired = false)]
                public string requestId = "";
                [DataMember(IsRequired = false)]
                public string encryptedKey = "";
                [DataMember(IsRequired = false)]
                public string iv = "";
                [DataMember(IsRequired = false)]
                public string encryptedData = "";
                [DataMember(IsRequired = false)]
                public string oaepHashingAlgorithm = "";
                [DataMember(IsRequired = false)]
                public string service = "";
                [DataMember(IsRequired = false)]
                public string clientInfo = "";
                [DataMember(IsRequired = false)]
                public string optionalParam = "";
            }
            #endregion

            #region PG
            /// <summary>
            /// Statement query for one account over a date range. The dates are strings, and this
            /// class checks no format.
            /// </summary>
            [DataContract]
            public class PaymentGetStatement
            {
                [DataMember]
                public string corp_id;
                [DataMember]
                public string urn;
                [DataMember]
                public string user_id;
                [DataMember]
                public string bank_acct_no;
                [DataMember]
                public string from_date;
                [DataMember]
                public string to_date;
                [DataMember(IsRequired = false)]
                public string Agregator;
            }
            /// <summary>
            /// One statement line. The direction is held separately, in the int debit_credit, from
            /// the double amount.
            /// </summary>
            [DataContract]
            public class BankStatement
            {
                [DataMember]
                public string id;
                [DataMember]
                public string txn_date;
                [DataMember]
                public int debit_credit;
                [DataMember]
                public double amount;
                [DataMember]
                public string cheque_no;
                [DataMember]
                public string value_date;
                [DataMember]
                public string remark;
                [DataMember]
                public string trans_id;
                [DataMember]
                public string type;
                [DataMember(IsRequired = false)]
                public string branch_id;
            }
            /// <summary>
            /// alias_id and Agregator are the only members explicitly marked as not required.
            /// </summary>
            [DataContract]
            public class PaymentRegistrationRequest
            {
                [DataMember]
                public string corp_id;
                [DataMember]
                public string urn;
                [DataMember(IsRequired = false)]
                public string alias_id;
                [DataMember]
                public string user_id;
                [DataMember(IsRequired = false)]
                public string Agregator;
            }
            /// <summary>
            /// Status result holding the transaction id, the UTR and an IntegrationReturnCode enum
            /// value.
            /// </summary>
            [DataContract]
            public class PaymentTransactionStatusResponse
            {
                [DataMember]
                public string transaction_id;
                [DataMember]
                public string error_message;
                [DataMember]
                public string utr_no;
                [DataMember]
                public IntegrationReturnCode ReturnCode;
            }
            #endregion
        }
    }
}
