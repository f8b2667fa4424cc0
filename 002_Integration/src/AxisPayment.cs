/*
 * Sends transfer-payment, transaction-status and account-balance requests to a remote payment
 * gateway and returns the outcome in an IntegrationRetObject. Each public operation fills its
 * request body and sets its checksum to the lowercase MD5 hex of selected fields joined in a fixed
 * order. It then serializes the body to JSON, encrypts it with CryptoClass (AES-CBC, random IV
 * prepended, Base64) and wraps it in a hand-built JSON envelope whose SubHeader carries trans_id
 * as requestUUID. CertificateWebClient posts the envelope with a client certificate from a P12
 * file plus client id and secret headers, and reports failures as strings starting with "Error"
 * rather than throwing. The caller's Setup supplies the key, certificate, credentials and the
 * is_production switch, and the same EncryptionKey encrypts the request and decrypts the reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Static entry point; every call builds its own CryptoClass, AdlerChecksum and
    /// CertificateWebClient, so nothing carries over between requests except the process-wide
    /// ServicePointManager settings made in CallWebRequest.
    /// </summary>
    public static class AxisPayment
    {
        /// <summary>
        /// Per-call configuration: ChannelID and corp_code are copied into request bodies by
        /// Transaction and Status, P12FilePath is relative to the configuration directory, and
        /// is_production selects the base URL in GetURL.
        /// </summary>
        [DataContract]
        public class Setup
        {
            [DataMember] public string corp_code;
            [DataMember] public string client_id;
            [DataMember] public string client_secret;
            [DataMember] public string ChannelID;
            [DataMember] public string P12FilePath;
            [DataMember] public string P12FilePassword;
            /// <summary>
            /// Hex digits, two per key byte: 32 digits give a 16-byte key and 64 give a 32-byte
            /// key; Rijndael accepts only 16, 24 or 32 bytes when the key is set.
            /// </summary>
            [DataMember] public string EncryptionKey;
            [DataMember] public bool is_production;
        }

        /// <summary>
        /// Input for Status; trans_id goes into the envelope SubHeader as requestUUID, and the
        /// constructor creates the body so callers can set its fields without a null check.
        /// </summary>
        [DataContract]
        public class PaymentTransactionStatusInput
        {
            [DataMember] public String trans_id;
            [DataMember] public PaymentTransactionStatus_Body TransferPaymentRequestBody;

            public PaymentTransactionStatusInput()
            {
                TransferPaymentRequestBody = new PaymentTransactionStatus_Body();
            }
        }
        [DataContract]
        public class PaymentTransactionStatus_Body
        {
            [DataMember] public String channelId;
            [DataMember] public String corpCode;
            /// <summary>
            /// Only crn[0] enters the checksum in Status, and an empty list makes that indexer
            /// throw ArgumentOutOfRangeException before any request is sent.
            /// </summary>
            [DataMember] public List<string> crn;
            [DataMember] public String checksum;

            public PaymentTransactionStatus_Body()
            {
                crn = new List<string>();
            }
        }

        
        /// <summary>
        /// Input for GetBalance, shaped like the status input, with the body created by the
        /// constructor.
        /// </summary>
        [DataContract]
        public class PaymentTransactionGetBalanceInput
        {
            [DataMember] public String trans_id;
            [DataMember] public PaymentTransactionGetBalance_Body TransferPaymentRequestBody;

            public PaymentTransactionGetBalanceInput()
            {
                TransferPaymentRequestBody = new PaymentTransactionGetBalance_Body();
            }
        }

        [DataContract]
        public class PaymentTransactionGetBalance_Body
        {
            /// <summary>
            /// GetBalance hashes channelId, corpCode and corpAccNum exactly as the caller sets
            /// them; nothing in this body is filled from Setup.
            /// </summary>
            [DataMember] public String channelId;
            [DataMember] public String corpCode;
            [DataMember] public String corpAccNum;
            [DataMember] public String checksum;
        }

        /// <summary>
        /// Selects the endpoint path that GetURL appends to the base URL.
        /// </summary>
        public enum url_type
        {
            Transaction,
            Status,
            GetBalance
        }

        /// <summary>
        /// Joins the production or UAT base URL with the path for urltype; for Status with
        /// is_production false the result is the UAT base followed by
        /// /gateway/api/txb/v1/acct-recon/get-status. A value outside the three cases falls through
        /// to an empty string.
        /// </summary>
        private static string GetURL(url_type urltype, bool is_production)
        {
            string AxisBaseURL = is_production ? IntegrationBaseURL.AxisProduction : IntegrationBaseURL.AxisUAT;
            switch (urltype)
            {
                case url_type.Transaction: return AxisBaseURL + "/gateway/api/txb/v1/payments/transfer-payment";
                case url_type.Status: return AxisBaseURL + "/gateway/api/txb/v1/acct-recon/get-status";
                case url_type.GetBalance: return AxisBaseURL + "/gateway/api/txb/v1/acct-recon/get-balance";
            }
            return "";
        }

        /// <summary>
        /// Validates the payment, signs only the first detail, encrypts and posts the request, and
        /// returns the decrypted response JSON unparsed in JsonDataTable. Validation stops at the
        /// first blank field, so each error names one field.
        /// </summary>
        public static IntegrationRetObject Transaction(PaymentTransactionRequestInput input, Setup setup)
        {
            IntegrationConvert.ClassToJson(input);
            IntegrationConvert.ClassToJson(setup);

            // Caller-supplied channelId and corpCode are overwritten from Setup, so the blank
            // checks below test Setup's values.
            input.TransferPaymentRequestBody.channelId = setup.ChannelID;
            input.TransferPaymentRequestBody.corpCode = setup.corp_code;
            // Forced empty before the checksum is built, so beneLEI always contributes nothing to
            // the digest. An empty paymentDetails list is returned as an error first.
            if (input.TransferPaymentRequestBody.paymentDetails.Count == 0)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "paymentDetails cannot be left blank");
            input.TransferPaymentRequestBody.paymentDetails[0].beneLEI = "";

            if (string.IsNullOrWhiteSpace(input.TransferPaymentRequestBody.channelId))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "channelId cannot be left blank");
            if (string.IsNullOrWhiteSpace(input.TransferPaymentRequestBody.corpCode))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "corpCode cannot be left blank");
            // Every detail must have these seven fields non-blank; txnPaymode and the remaining
            // fields are not checked and may be null.
            foreach (var detail in input.TransferPaymentRequestBody.paymentDetails)
            {
                if (string.IsNullOrWhiteSpace(detail.custUniqRef))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail custUniqRef cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.corpAccNum))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail corpAccNum cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.valueDate))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail valueDate cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.txnAmount))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail txnAmount cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.beneName))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail beneName cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.beneCode))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail beneCode cannot be left blank");
                if (string.IsNullOrWhiteSpace(detail.beneAccNum))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Detail beneAccNum cannot be left blank");
            }

            // Logged only after validation has passed, so rejected inputs never reach this log
            // line.
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 1: input " + IntegrationConvert.ClassToJson(input), "Axis_");

            var check = new AdlerChecksum();
            // Only the first detail feeds the checksum; any further details are serialized and
            // encrypted but not hashed.
            var detailStep = input.TransferPaymentRequestBody.paymentDetails[0];
            // Order is channelId, corpCode, then the detail fields in the same sequence as their
            // DataMember Order values 1 to 33; moving any term changes the digest. C#
            // concatenation turns null fields into nothing, so unset optional fields add no
            // characters.
            var CheckSumParam = input.TransferPaymentRequestBody.channelId + input.TransferPaymentRequestBody.corpCode;
            CheckSumParam += detailStep.txnPaymode + detailStep.custUniqRef + detailStep.corpAccNum + detailStep.valueDate + detailStep.txnAmount + detailStep.beneLEI + detailStep.beneName + detailStep.beneCode + detailStep.beneAccNum + detailStep.beneAcType + detailStep.beneAddr1 + detailStep.beneAddr2 + detailStep.beneAddr3;
            CheckSumParam += detailStep.beneCity + detailStep.beneState + detailStep.benePincode + detailStep.beneIfscCode + detailStep.beneBankName + detailStep.baseCode + detailStep.chequeNumber + detailStep.chequeDate + detailStep.payableLocation + detailStep.printLocation;
            CheckSumParam += detailStep.beneEmailAddr1 + detailStep.beneMobileNo + detailStep.productCode + detailStep.txnType + detailStep.enrichment1 + detailStep.enrichment2 + detailStep.enrichment3 + detailStep.enrichment4 + detailStep.enrichment5 + detailStep.senderToReceiverInfo;
            // Yields 32 lowercase hex characters; see AdlerChecksum.
            var TotalcheckKey = check.getHashMD5(CheckSumParam);

            // Stored before serialization, so the checksum travels inside the encrypted body
            // rather than in the envelope.
            input.TransferPaymentRequestBody.checksum = TotalcheckKey;
            var InputString = IntegrationConvert.ClassToJson(input.TransferPaymentRequestBody);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 2: InputString " + InputString, "Axis_");

            var crypto = new CryptoClass();
            // A new random IV is drawn on each call, so the same body gives different ciphertext
            // each time.
            var RequestBody = crypto.EncryptText(InputString, setup.EncryptionKey);
            // Built by string concatenation: trans_id, ChannelID and the Base64 ciphertext are
            // placed between quotes as they are, while serviceRequestId and serviceRequestVersion
            // are fixed.
            var BodyStr = "{\"TransferPaymentRequest\": {\"SubHeader\": {\"requestUUID\": \"" + input.trans_id + "\",\"serviceRequestId\": \"OpenAPI\",\"serviceRequestVersion\": \"1.0\",\"channelId\": \"" + setup.ChannelID + "\"},\"TransferPaymentRequestBodyEncrypted\": \"" + RequestBody + "\"}}";
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 3: BodyStr " + BodyStr, "Axis_");


            var certWebClient = new CertificateWebClient();
            // Returns the raw response body, or a string starting with "Error" for a missing
            // certificate or any exception; the checks below turn that into an error result, and a
            // body that itself begins with "Error" is handled the same way.
            var var_TrasactionResponse = certWebClient.CallWebRequest(url_type.Transaction, BodyStr, setup);
            ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 6: Transaction Request Response " + var_TrasactionResponse, "Axis_");
            if (string.IsNullOrWhiteSpace(var_TrasactionResponse))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            else if (var_TrasactionResponse.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, var_TrasactionResponse);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 7: Transaction Request Response " + var_TrasactionResponse, "Axis_");
            // Expects TransferPaymentResponse.TransferPaymentResponseBodyEncrypted to hold Base64
            // of IV followed by ciphertext, the layout EncryptText produces.
            var JsonObj = IntegrationConvert.JsonToDynamicObject(var_TrasactionResponse);
            if (JsonObj.TransferPaymentResponse == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "result.TransferPaymentResponse is null");
            String TransactionResponseBodyEncrypted = IntegrationConvert.ToString(JsonObj.TransferPaymentResponse.TransferPaymentResponseBodyEncrypted);
            String TransactionResult = crypto.DecryptText(TransactionResponseBodyEncrypted, setup.EncryptionKey);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 7: Transaction Request FinalResult " + TransactionResult, "Axis_");
            // The decrypted JSON is passed back without inspection; whatever outcome it reports is
            // left to the caller reading JsonDataTable.
            var retObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            retObj.JsonDataTable = TransactionResult;
            return retObj;
        }
        
        
        /// <summary>
        /// Asks for the state of the entry named by crn[0] and reduces the decrypted reply to
        /// either the utrNo value on success or an error message.
        /// </summary>
        public static IntegrationRetObject Status(PaymentTransactionStatusInput input, Setup setup)
        {
            IntegrationConvert.ClassToJson(input);
            IntegrationConvert.ClassToJson(setup);

            // Overwritten from Setup as in Transaction, but no blank check follows here.
            input.TransferPaymentRequestBody.channelId = setup.ChannelID;
            input.TransferPaymentRequestBody.corpCode = setup.corp_code;
            
            var check = new AdlerChecksum();
            // Checksum input is channelId + corpCode + crn[0]; for example "C1", "K2" and "R3"
            // hash the string "C1K2R3".
            var CheckSumParam = input.TransferPaymentRequestBody.channelId + input.TransferPaymentRequestBody.corpCode + input.TransferPaymentRequestBody.crn[0];
            var isValidChecksum = check.getHashMD5(CheckSumParam);
            input.TransferPaymentRequestBody.checksum = isValidChecksum;
            
            var statusJson = IntegrationConvert.ClassToJson(input.TransferPaymentRequestBody);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 1: InputString " + statusJson, "Axis_");
            
            var crypto = new CryptoClass();
            var RequestBody = crypto.EncryptText(statusJson, setup.EncryptionKey);
            var BodyStr = "{\"GetStatusRequest\": {\"SubHeader\": {\"requestUUID\": \"" + input.trans_id + "\",\"serviceRequestId\": \"OpenAPI\",\"serviceRequestVersion\": \"1.0\",\"channelId\": \"" + setup.ChannelID + "\"},\"GetStatusRequestBodyEncrypted\": \"" + RequestBody + "\"}}";
           
           
           var certWebClient = new CertificateWebClient();
           var var_TrasactionResponse = certWebClient.CallWebRequest(url_type.Status, BodyStr, setup);
           // Blank is tested before logging, so an empty reply leaves no Step 2 log line.
           if (string.IsNullOrWhiteSpace(var_TrasactionResponse))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 2: Response " + var_TrasactionResponse, "Axis_");
            if (var_TrasactionResponse.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, var_TrasactionResponse);

            var JsonObj = IntegrationConvert.JsonToDynamicObject(var_TrasactionResponse);
            // Outer envelope must hold GetStatusResponse.GetStatusResponseBodyEncrypted.
            if (JsonObj.GetStatusResponse == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "result.GetStatusResponse is null");
            String TransactionResponseBodyEncrypted = IntegrationConvert.ToString(JsonObj.GetStatusResponse.GetStatusResponseBodyEncrypted);
            String TransactionResult = crypto.DecryptText(TransactionResponseBodyEncrypted, setup.EncryptionKey);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Step 3: FinalResult " + TransactionResult, "Axis_");
            var fin_result = IntegrationConvert.JsonToDynamicObject(TransactionResult);

            // Checks run in order: missing data, then a non-empty errorMessage, then missing
            // CUR_TXN_ENQ, then the status of its first entry; later entries are never read.
            if (fin_result.data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "fin_result.data is null");

            if (IntegrationConvert.ToString(fin_result.data.errorMessage) != "")
                return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(fin_result.data.errorMessage));

            if (fin_result.data.CUR_TXN_ENQ == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "fin_result.data.CUR_TXN_ENQ is null");
            // Any status other than exactly "PROCESSED" becomes an error joining status and
            // description with a space, e.g. status "PENDING" and description "Queued" give
            // "PENDING Queued".
            if (IntegrationConvert.ToString(fin_result.data.CUR_TXN_ENQ[0].transactionStatus) != "PROCESSED")
            {
                string resultStatus = fin_result.data.CUR_TXN_ENQ[0].transactionStatus + " " + fin_result.data.CUR_TXN_ENQ[0].statusDescription;
                return new IntegrationRetObject(IntegrationReturnCode.Error, resultStatus);
            }
            else
            {
                // On success JsonDataTable carries only the utrNo string, not the whole decrypted
                // JSON that Transaction and GetBalance return.
                string utrNo = IntegrationConvert.ToString(fin_result.data.CUR_TXN_ENQ[0].utrNo);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "") {JsonDataTable = utrNo};
            }
        }


        /// <summary>
        /// Neither fills channelId and corpCode from Setup nor writes log lines, and reads the
        /// encrypted body from the top level of the reply rather than from a nested response
        /// object.
        /// </summary>
        public static IntegrationRetObject GetBalance(PaymentTransactionGetBalanceInput input, Setup setup)
        {
            var check = new AdlerChecksum();
            var CheckSumParam = input.TransferPaymentRequestBody.channelId + input.TransferPaymentRequestBody.corpCode + input.TransferPaymentRequestBody.corpAccNum;
            var isValidChecksum = check.getHashMD5(CheckSumParam);
            input.TransferPaymentRequestBody.checksum = isValidChecksum;
            
            var statusJson = IntegrationConvert.ClassToJson(input.TransferPaymentRequestBody);
            
            var crypto = new CryptoClass();
            var RequestBody = crypto.EncryptText(statusJson, setup.EncryptionKey);
            var BodyStr = "{\"GetAccountBalanceRequest\": {\"SubHeader\": {\"requestUUID\": \"" + input.trans_id + "\",\"serviceRequestId\": \"OpenAPI\",\"serviceRequestVersion\": \"1.0\",\"channelId\": \"" + setup.ChannelID + "\"},\"GetAccountBalanceRequestBodyEncrypted\": \"" + RequestBody + "\"}}";
          
            
            var certWebClient = new CertificateWebClient();
            var var_TrasactionResponse = certWebClient.CallWebRequest(url_type.GetBalance, BodyStr, setup);
            if (string.IsNullOrWhiteSpace(var_TrasactionResponse))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            else if (var_TrasactionResponse.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, var_TrasactionResponse);

            var JsonObj = IntegrationConvert.JsonToDynamicObject(var_TrasactionResponse);
            // Read directly off the root object, with no enclosing response object checked for
            // null first.
            String TransactionResponseBodyEncrypted = IntegrationConvert.ToString(JsonObj.GetAccountBalanceResponseBodyEncrypted);
            String TransactionResult = crypto.DecryptText(TransactionResponseBodyEncrypted, setup.EncryptionKey);
            // Returns the decrypted JSON unparsed, as Transaction does.
            var result = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            result.JsonDataTable = TransactionResult;
            return result;
        }

        /// <summary>
        /// AES through RijndaelManaged with its default 128-bit block, CBC and PKCS7; the wire form
        /// shared by EncryptText and DecryptText is Base64 of the 16-byte IV followed by the
        /// ciphertext.
        /// </summary>
        public class CryptoClass
        {
            /// <summary>
            /// Shared instance created once when the type loads; the operations above construct
            /// their own instances instead.
            /// </summary>
            public static CryptoClass Instance { get { return _instance; } }
            protected static readonly CryptoClass _instance = new CryptoClass();

            /// <summary>
            /// Replaced by each EncryptText or DecryptText call and disposed when that call's using
            /// block ends.
            /// </summary>
            protected RijndaelManaged myRijndael;

            public CryptoClass() { }

            /// <summary>
            /// Splits the decoded bytes into IV and ciphertext; e.g. 48 decoded bytes give a
            /// 16-byte IV and 32 bytes, two blocks, of ciphertext. Input shorter than 16 bytes
            /// makes the array size negative and throws, and invalid Base64 throws FormatException.
            /// </summary>
            public string DecryptText(string encryptedString, string encryptionKey)
            {
                using (myRijndael = new RijndaelManaged())
                {
                    myRijndael.Key = HexStringToByte(encryptionKey);
                    myRijndael.Mode = CipherMode.CBC;
                    myRijndael.Padding = PaddingMode.PKCS7;
                    byte[] eiv = Convert.FromBase64String(encryptedString);
                    // BlockSize is in bits, so 128 / 8 gives 16 IV bytes.
                    byte[] iv = new byte[myRijndael.BlockSize / 8];
                    byte[] bytes = new byte[eiv.Length - iv.Length];
                    Array.Copy(eiv, iv, iv.Length);
                    Array.Copy(eiv, iv.Length, bytes, 0, bytes.Length);
                    myRijndael.IV = iv;
                    encryptedString = Convert.ToBase64String(bytes);
                    byte[] to_decrypt = Convert.FromBase64String(encryptedString);
                    // The helper builds its own RijndaelManaged, whose defaults are also CBC and
                    // PKCS7, so only Key and IV carry over.
                    return DecryptStringFromBytes(to_decrypt, myRijndael.Key, myRijndael.IV);
                }
            }

            /// <summary>
            /// Output size: a 20-byte UTF-8 body pads to 32 bytes, plus the 16-byte IV makes 48
            /// bytes, or 64 Base64 characters.
            /// </summary>
            public string EncryptText(string plainText, string encryptionKey)
            {
                using (myRijndael = new RijndaelManaged())
                {
                    myRijndael.Key = HexStringToByte(encryptionKey);
                    // The fresh IV is written in front of the ciphertext so DecryptText can
                    // recover it.
                    myRijndael.GenerateIV();
                    var iv = myRijndael.IV;
                    myRijndael.Mode = CipherMode.CBC;
                    myRijndael.Padding = PaddingMode.PKCS7;
                    byte[] encrypted = EncryptStringToBytes(plainText, myRijndael.Key, myRijndael.IV);
                    byte[] bytes = new byte[iv.Length + encrypted.Length];
                    Array.Copy(iv, 0, bytes, 0, iv.Length);
                    Array.Copy(encrypted, 0, bytes, iv.Length, encrypted.Length);
                    return Convert.ToBase64String(bytes);
                }
            }

            /// <summary>
            /// Encodes the text through a StreamWriter, which writes UTF-8 without a byte order
            /// mark. Null or empty text throws ArgumentNullException, so an empty body cannot be
            /// encrypted.
            /// </summary>
            protected byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
            {
                // plainText
                if (plainText == null || plainText.Length <= 0)
                    throw new ArgumentNullException("plainText");
                // key
                if (Key == null || Key.Length == 0)
                    throw new ArgumentNullException("Key");
                //IV
                if (IV == null || IV.Length == 0)
                    throw new ArgumentNullException("Key");
                byte[] encrypted;
                using (RijndaelManaged rijAlg = new RijndaelManaged())
                {
                    rijAlg.Key = Key;
                    rijAlg.IV = IV;
                    ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                            // Read only after the writer's using block has closed, because
                            // disposing the writer flushes the CryptoStream's final padded block;
                            // reading earlier would lose that block.
                            encrypted = msEncrypt.ToArray();
                        }
                    }
                }
                return encrypted;
            }

            //Decryption
            protected string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
            {
                // cipherText
                if (cipherText == null || cipherText.Length == 0)
                    throw new ArgumentNullException("cipherText");
                // key
                if (Key == null || Key.Length == 0)
                    throw new ArgumentNullException("Key");
                //IV
                if (IV == null || IV.Length == 0)
                    throw new ArgumentNullException("Key");

                // Streams the ciphertext through a CryptoStream and reads it all as text;
                // StreamReader decodes UTF-8 by default, matching the encryption side.
                string plaintext = null;

                using (RijndaelManaged rijAlg = new RijndaelManaged())
                {
                    rijAlg.Key = Key;
                    rijAlg.IV = IV;
                    ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                    // Padding is checked when the last block is read, so a wrong key or damaged
                    // data usually surfaces here as a CryptographicException.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                return plaintext;
            }

            /// <summary>
            /// Creates a random key, 256 bits by default for RijndaelManaged, and an IV, and
            /// formats both as lowercase hex, the form HexStringToByte parses for EncryptionKey.
            /// </summary>
            public static void GenerateKeyAndIV()
            {
                var key = new RijndaelManaged();
                key.Mode = CipherMode.CBC;
                key.Padding = PaddingMode.PKCS7;
                key.GenerateIV();
                key.GenerateKey();
                var AESKey = ByteArrayToHexString(key.Key);
                var IV = ByteArrayToHexString(key.IV);
            }

            /// <summary>
            /// Reads two hex digits per byte, e.g. "0aff" gives {0x0A, 0xFF}; with an odd length
            /// the last digit is dropped by the integer division, and a non-hex pair throws
            /// FormatException, which is rethrown unchanged.
            /// </summary>
            protected static byte[] HexStringToByte(string hexString)
            {
                try
                {
                    int bytesCount = (hexString.Length) / 2;
                    byte[] bytes = new byte[bytesCount];
                    for (int x = 0; x < bytesCount; ++x)
                    {
                        bytes[x] = Convert.ToByte(hexString.Substring(x * 2, 2), 16);
                    }
                    return bytes;
                }
                catch
                {
                    throw;
                }
            }

            /// <summary>
            /// Inverse of HexStringToByte: each byte becomes two lowercase digits, so {0x0A, 0xFF}
            /// gives "0aff".
            /// </summary>
            public static string ByteArrayToHexString(byte[] ba)
            {
                StringBuilder hex = new StringBuilder(ba.Length * 2);
                foreach (byte b in ba)
                {
                    hex.AppendFormat("{0:x2}", b);
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// Produces the request checksum used by all three operations.
        /// </summary>
        public class AdlerChecksum
        {
            /// <summary>
            /// Hashes the ASCII bytes of text, so every non-ASCII character becomes '?' before
            /// hashing and distinct non-ASCII values can give the same digest. The 16 hash bytes
            /// become 32 hex digits, lowercased at the end.
            /// </summary>
            public String getHashMD5(String text)
            {
                using (var md5 = MD5.Create())
                {
                    byte[] inputBytes = Encoding.ASCII.GetBytes(text);
                    byte[] hash = md5.ComputeHash(inputBytes);
                    var sb = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sb.Append(hash[i].ToString("X2"));
                    }
                    return sb.ToString().ToLower();
                }
            }

        }

        public class CertificateWebClient
        {
            /// <summary>
            /// Does not let exceptions escape: a missing certificate file and any caught exception
            /// are returned as strings starting with "Error". Otherwise the response body is
            /// returned whatever the HTTP status, so a non-success reply reaches the caller's JSON
            /// parsing.
            /// </summary>
            public string CallWebRequest(url_type urltype, string BodyStr, Setup setup)
            {
                try
                {
                    string strURL = AxisPayment.GetURL(urltype, setup.is_production);

                    // These ServicePointManager settings are static, so they apply to every later
                    // HttpWebRequest in the process, not just this call.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // The path is the configuration directory, a backslash and P12FilePath; e.g.
                    // directory D:\svc\config and file client.p12 give D:\svc\config\client.p12.
                    var certificatePath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Configuration, false) + @"\" + setup.P12FilePath;
                    string certificatePassword = setup.P12FilePassword;
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 4: certificatePath " + certificatePath, "Axis_");
                    if (!System.IO.File.Exists(certificatePath))
                        return "Error: File not exist " + certificatePath;
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 4.1: certificatePath Found ", "Axis_");
                    // MachineKeySet keeps the private key in the machine key store rather than in
                    // a user profile.
                    var cert = new X509Certificate2(certificatePath, certificatePassword, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                    try
                    {
                    RestClient client = new RestClient(strURL) { Timeout = -1};
                    client.ClientCertificates = new X509CertificateCollection()
                                                {
                            cert
                                                };
                    var request = new RestRequest(Method.POST);
                    // Client id and secret travel as headers on every call, while the body carries
                    // only the encrypted payload.
                    request.AddHeader("X-IBM-Client-Id", setup.client_id);
                    request.AddHeader("X-IBM-Client-Secret", setup.client_secret);
                    // Sent as the raw request body with content type application/json.
                    request.AddParameter("application/json", BodyStr,  ParameterType.RequestBody);
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 4.2: Before Execute ", "Axis_");
                    IRestResponse response = client.Execute(request);
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Step 4.3: After Execute response " + response.StatusCode + " " + response.Content, "Axis_");
                    return response.Content;
                    }
                    finally
                    {
                        // Releases the certificate's resources whether Execute returned or threw;
                        // a thrown exception is then caught by the outer handler.
                        cert.Reset();
                    }
                }
                catch (Exception ex)
                {
                    return "Error: " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Input for Transaction; the constructor creates a body with an empty paymentDetails list,
        /// which must receive at least one entry before the call.
        /// </summary>
        [DataContract]
        public class PaymentTransactionRequestInput
        {
            [DataMember] public String trans_id;
            [DataMember] public PaymentTransactionRequest_Body TransferPaymentRequestBody;

            public PaymentTransactionRequestInput()
            {
                TransferPaymentRequestBody = new PaymentTransactionRequest_Body();
            }
        }

        /// <summary>
        /// DataMember Order fixes member order for DataContract-based serializers, placing checksum
        /// after paymentDetails.
        /// </summary>
        [DataContract]
        public class PaymentTransactionRequest_Body
        {
            [DataMember(Order = 1)] public String channelId;
            [DataMember(Order = 2)] public String corpCode;
            [DataMember(Order = 3)] public List<PaymentTransactionRequest_BodyPayentDetail> paymentDetails;
            [DataMember(Order = 4)] public String checksum;

            public PaymentTransactionRequest_Body()
            {
                paymentDetails = new List<PaymentTransactionRequest_BodyPayentDetail>();
            }
        }

        /// <summary>
        /// Order values 1 to 33 follow the same sequence as the checksum concatenation in
        /// Transaction.
        /// </summary>
        [DataContract]
        public class PaymentTransactionRequest_BodyPayentDetail
        {
            [DataMember(Order = 1)] public String txnPaymode;
            [DataMember(Order = 2)] public String custUniqRef;
            [DataMember(Order = 3)] public String corpAccNum;
            [DataMember(Order = 4)] public String valueDate;
            [DataMember(Order = 5)] public String txnAmount;
            [DataMember(Order = 6)] public String beneLEI;
            [DataMember(Order = 7)] public String beneName;
            [DataMember(Order = 8)] public String beneCode;
            [DataMember(Order = 9)] public String beneAccNum;
            [DataMember(Order = 10)] public String beneAcType;
            [DataMember(Order = 11)] public String beneAddr1;
            [DataMember(Order = 12)] public String beneAddr2;
            [DataMember(Order = 13)] public String beneAddr3;
            [DataMember(Order = 14)] public String beneCity;
            [DataMember(Order = 15)] public String beneState;
            [DataMember(Order = 16)] public String benePincode;
            [DataMember(Order = 17)] public String beneIfscCode;
            [DataMember(Order = 18)] public String beneBankName;
            [DataMember(Order = 19)] public String baseCode;
            [DataMember(Order = 20)] public String chequeNumber;
            [DataMember(Order = 21)] public String chequeDate;
            [DataMember(Order = 22)] public String payableLocation;
            [DataMember(Order = 23)] public String printLocation;
            [DataMember(Order = 24)] public String beneEmailAddr1;
            [DataMember(Order = 25)] public String beneMobileNo;
            [DataMember(Order = 26)] public String productCode;
            [DataMember(Order = 27)] public String txnType;
            [DataMember(Order = 28)] public String enrichment1;
            [DataMember(Order = 29)] public String enrichment2;
            [DataMember(Order = 30)] public String enrichment3;
            [DataMember(Order = 31)] public String enrichment4;
            [DataMember(Order = 32)] public String enrichment5;
            [DataMember(Order = 33)] public String senderToReceiverInfo;
        }

        /// <summary>
        /// Amounts here are doubles, unlike the string txnAmount of a payment detail, and no Order
        /// values are given.
        /// </summary>
        [DataContract]
        public class PaymentTransactionRequest_BodyInvoiceDetail
        {
            [DataMember] public double invoiceAmount;
            [DataMember] public String invoiceNumber;
            [DataMember] public String invoiceDate;
            [DataMember] public double cashDiscount;
            [DataMember] public double tax;
            [DataMember] public double netAmount;
            [DataMember] public String invoiceInfo1;
            [DataMember] public String invoiceInfo2;
            [DataMember] public String invoiceInfo3;
            [DataMember] public String invoiceInfo4;
            [DataMember] public String invoiceInfo5;
        }

        /// <summary>
        /// Same four fields that each operation writes by hand into its envelope's SubHeader.
        /// </summary>
        [DataContract]
        public class PaymentTransactionRequest_SubHeader
        {
            [DataMember] public String requestUUID;
            [DataMember] public String serviceRequestId;
            [DataMember] public String serviceRequestVersion;
            [DataMember] public String channelId;
        }

    }
}
