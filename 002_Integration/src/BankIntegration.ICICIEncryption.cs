/*
 * Queries balances through the bank's corporate banking API and holds the RSA and AES helpers that
 * requests and answers pass through. Each call first runs setAggregator, which sets this thread's
 * aggregator ID, key, certificate files and password. GetAccountBalance then builds JSON, sends it
 * through postData and decrypts the Base64 answer with the private key from a .pfx file.
 * EncryptUsingCertificate and DecryptUsingCertificate load their certificate file from the
 * configuration directory on every call, choosing the deposit file or the per-aggregator file by
 * mode. AESEncrypt emits Base64 of a random IV followed by ciphertext, a layout that AESDecrypt's
 * dropped first block matches.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.IO.Ports;
using Encoding = System.Text.Encoding;
using RestSharp;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto;
using System.Data;
using System.Runtime.Serialization;
namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            public static string BaseURL = IntegrationBaseURL.Setting("icici_cib_url", "https://apibankingone.icicibank.com/api/Corporate/CIB/v1/");
            // The aggregator's values are the calling thread's own (setAggregator sets them at the start of each call), so
            // calls for different aggregators at the same time each keep theirs to the end of the call.
            [ThreadStatic] static string AggrID = "YOUR_AGGREGATOR_ID";
            /// <summary>
            /// A [ThreadStatic] field's initializer runs once, on the thread that runs the static
            /// initialization. On every other thread the field starts null until setAggregator
            /// assigns it.
            /// </summary>
            [ThreadStatic] static string AggrName = "FENTEMEX";
            [ThreadStatic] static string XForwardedFor = "203.0.113.10";
            [ThreadStatic] static string APIKey = "YOUR_API_KEY";
            [ThreadStatic] static string EncryptionFile = @"\ICICIEncryptProd.txt";
            /// <summary>
            /// Unlike EncryptionFile, this field is not thread-static, so every thread and
            /// aggregator shares the deposit certificate file names.
            /// </summary>
            static string EncryptionFileForDeposite = @"\ICICIEncryptDeposite.txt";
            [ThreadStatic] static string DecryptionFile = @"\ICICIDeCrypt.pfx";
            static string DecryptionFileForDeposite = @"\ICICIDeCryptDeposite.pfx";
            // The default aggregator's (setAggregator's); a deposit notice is decrypted with them (DecryptUsingCertificate).
            [ThreadStatic] static string CertificatePassword = IntegrationBaseURL.Setting("icici_certificate_password", "");
            /// <summary>
            /// These request classes follow DataContract rules; alias_id, marked IsRequired =
            /// false, may be absent from the input.
            /// </summary>
            [DataContract]
            public class PaymentSetup
            {
                [DataMember]
                public string corp_id;
                [DataMember]
                public string urn;
                [DataMember(IsRequired = false)]
                public string alias_id;
            }

            [DataContract]
            public class EasyPaySetup
            {
                [DataMember]
                public string corp_id;
                [DataMember]
                public string merchant_name;
                [DataMember]
                public string pan_no;
            }


            /// <summary>
            /// setAggregator must come first, because AggrID below and the certificate used to
            /// decrypt the answer are read from the thread-static fields it sets.
            /// </summary>
            public static IntegrationRetObject GetAccountBalance(PaymentGetStatement info)
            {
                setAggregator(info.Agregator);
                dynamic jobj = new JObject();
                jobj.AGGRID = AggrID;
                jobj.CORPID = info.corp_id;
                jobj.USERID = info.user_id;
                jobj.ACCOUNTNO = info.bank_acct_no;
                jobj.URN = info.urn;
                string strData = jobj.ToString(Newtonsoft.Json.Formatting.None);
                string retVal = postData(strData, "BalanceInquiry");
                // postData reports failure as text containing "POSTERROR:" rather than by
                // throwing.
                if (retVal.Contains("POSTERROR:"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, retVal);

                try
                {
                    // A failed decryption returns null, which makes DeserializeObject throw. The
                    // catch then returns the exception message as an Error.
                    retVal = DecryptUsingCertificate(retVal, EncryptionMode.Other);
                    dynamic jResObj = JsonConvert.DeserializeObject<dynamic>(retVal);

                    // The comparison is case-sensitive against "SUCCESS", so only that exact
                    // upper-case value is taken as success.
                    if (jResObj.RESPONSE == "Success".ToUpper())
                        return new IntegrationRetObject(IntegrationReturnCode.Ok, "Effective Balance :" + jResObj.EFFECTIVEBAL);
                }
                catch (Exception e)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, e.Message);
                }

                // A decrypted answer that is not SUCCESS comes back whole as the Error message.
                return new IntegrationRetObject(IntegrationReturnCode.Error, retVal);
            }


            /// <summary>
            /// Returns Base64 of the RSA ciphertext. If the file, the password or the key fails, it
            /// logs the error and returns an empty string.
            /// </summary>
            private static string EncryptUsingCertificate(string data, EncryptionMode mode = EncryptionMode.Other)
            {
                string str = string.Empty;
                try
                {
                    byte[] rawData = Encoding.UTF8.GetBytes(data);
                    string encFile = "";

                    if (mode == EncryptionMode.Deposite)
                    {
                        encFile = EncryptionFileForDeposite;
                    }
                    else
                    {
                        encFile = EncryptionFile;
                    }
                    // The file names begin with a backslash, so plain concatenation to the
                    // configuration directory forms the path.
                    string encFilePath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Configuration, false) + encFile;
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Encryption FilePath : " + encFilePath, "ICIC");

                    X509Certificate2Collection encCert = new X509Certificate2Collection();
                    // CertificatePassword is this thread's value, set by setAggregator.
                    encCert.Import(encFilePath, CertificatePassword, X509KeyStorageFlags.DefaultKeySet);

                    // The first certificate's public key encrypts with PKCS#1 v1.5 padding
                    // (false). A 2048-bit key therefore takes at most 256 - 11 = 245 bytes of
                    // data.
                    str = Convert.ToBase64String((encCert[0].PublicKey.Key as RSACryptoServiceProvider).Encrypt(rawData, false));
                }
                catch (Exception e)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Exception in Encryption : " + e.Message, "ICIC");
                }
                return str;
            }

            /// <summary>
            /// Null data gives an empty string. Any failure gives null: data that is not Base64, an
            /// unreadable file, or a certificate without a private key.
            /// </summary>
            public static string DecryptUsingCertificate(string data, EncryptionMode mode = EncryptionMode.Other)
            {
                if (data == null)
                {
                    return "";
                }
                X509Certificate2Collection collection = new X509Certificate2Collection();
                try
                {
                    byte[] encDataByte = Convert.FromBase64String(data);
                    // A deposit notice (not an answer to a call, which chose its aggregator) takes the default aggregator's key.
                    if (mode != EncryptionMode.Other) setAggregator(null);
                    string decfile = "";
                    if (mode == EncryptionMode.Deposite)
                    {
                        decfile = DecryptionFileForDeposite;
                    }
                    else
                    {
                        decfile = DecryptionFile;
                    }
                    string decFilePath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Configuration, false) + decfile;
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Decrypt FilePath : " + decFilePath, "ICIC");

                    collection.Import(decFilePath, CertificatePassword, X509KeyStorageFlags.DefaultKeySet);

                    X509Certificate2 privateKey = collection[0];
                    if (privateKey.HasPrivateKey)
                    {
                        RSACryptoServiceProvider key = privateKey.PrivateKey as RSACryptoServiceProvider;
                        string decrypted = Encoding.UTF8.GetString(key.Decrypt(encDataByte, false));
                        ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Decrypted with Private Key", "ICIC");
                        return decrypted;
                    }
                    else
                    {
                        ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Private Key not found", "ICIC");
                    }
                }
                catch (Exception e)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Exception in Decryption : " + e.Message + e.ToString(), "ICIC");
                }
                finally
                {
                    // Reset releases each imported certificate's resources on every path, whether
                    // decryption succeeded or failed.
                    foreach (X509Certificate2 cert in collection)
                        cert.Reset();
                }
                return null;
            }




            /// <summary>
            /// The Base64 decode runs before the try, so text that is not Base64 throws
            /// FormatException to the caller instead of returning an Error.
            /// </summary>
            public static IntegrationRetObject AESDecrypt(string data, string pKey, string piv = "")
            {
                string decrypted = string.Empty;
                byte[] encData_byte = Convert.FromBase64String(data);
                byte[] KeyArray = Encoding.UTF8.GetBytes(pKey);
                // A blank piv makes the key bytes serve as the IV, so the key must then also be 16
                // bytes.
                byte[] ivArray = string.IsNullOrWhiteSpace(piv) ? null : Encoding.UTF8.GetBytes(piv);
                try
                {
                    // Padding is None, so the ciphertext length must be a multiple of 16, and no
                    // padding is checked or removed.
                    var cTransform = GetCryptoAlgorithm().CreateDecryptor(KeyArray, ivArray == null ? KeyArray : ivArray);

                    byte[] results = cTransform.TransformFinalBlock(encData_byte, 0, encData_byte.Length);

                    // Suppose data is an IV followed by CBC ciphertext, as AESEncrypt produces.
                    // The first decrypted block is then that IV run through the cipher, and every
                    // later block is plain text whatever IV was passed, so dropping 16 bytes
                    // leaves the message. Output shorter than 16 bytes throws and lands in the
                    // catch.
                    decrypted = System.Text.Encoding.UTF8.GetString(results, 16, results.Length - 16);
                    // With padding None any pad bytes stay in the output. These three control
                    // characters are removed wherever they occur in the text.
                    decrypted = decrypted.Replace("\u000e", string.Empty)
                                                        .Replace("\u0002", string.Empty)
                                                        .Replace("\u0006", string.Empty);
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****Statement length : " + decrypted.Length, "ICIC");
                    // This check runs before the cut after the last '}' below.
                    if (string.IsNullOrWhiteSpace(decrypted))
                    {
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No Data");
                    }
                    IntegrationRetObject jar = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    // Keeps the text up to and including the last '}', dropping trailing bytes.
                    // With no '}', LastIndexOf gives -1 and the result is an empty string with an
                    // Ok code.
                    decrypted = decrypted.Substring(0, decrypted.LastIndexOf("}") + 1);



                    jar.JsonDataTable = decrypted;
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****Statement length : " + decrypted.Length, "ICIC");
                    return jar;

                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : AES Decrypt : " + ex.Message + ex.ToString(), "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message + ex.ToString());
                }
            }

            /// <summary>
            /// Returns Base64 of the 16-byte IV followed by CBC ciphertext with PKCS7 padding. A
            /// key whose UTF-8 length is not 16, 24 or 32 bytes makes the Key setter throw, which
            /// yields an empty string.
            /// </summary>
            public static string AESEncrypt(string raw, string key)
            {
                string encrypted = "";
                try
                {
                    using (var aesAlg = new AesManaged())
                    {
                        byte[] buffer;
                        aesAlg.Key = Encoding.UTF8.GetBytes(key);
                        // AesManaged made a random IV when it was created, so the same input gives
                        // a different result on each call.
                        var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                        using (var msEncrypt = new MemoryStream())
                        {
                            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                            {
                                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                                { swEncrypt.Write(raw); }

                                // Disposing the StreamWriter has already closed the CryptoStream,
                                // which wrote the final padded block. Only now does the
                                // MemoryStream hold the full ciphertext, and ToArray still works
                                // on it after it is closed.
                                buffer = aesAlg.IV.Concat(msEncrypt.ToArray()).ToArray();
                            }
                        }
                        encrypted = Convert.ToBase64String(buffer);
                    }
                }
                catch (Exception)
                {
                    return "";
                }

                return encrypted;
            }


            /// <summary>
            /// KeySize 128 is only a default here: CreateDecryptor with an explicit key uses that
            /// key's own length.
            /// </summary>
            private static RijndaelManaged GetCryptoAlgorithm()
            {
                RijndaelManaged managed = new RijndaelManaged();
                managed.Padding = PaddingMode.None;
                managed.Mode = CipherMode.CBC;
                managed.KeySize = 128;
                managed.BlockSize = 128;
                return managed;
            }

        }


    }
}
