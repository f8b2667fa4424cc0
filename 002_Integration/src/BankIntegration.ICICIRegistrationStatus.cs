/*
 * Checks a bank's registration status for a corporate user and requests a transaction OTP from the
 * same bank. Both methods follow one path: call setAggregator with the request's aggregator, build
 * an anonymous object that includes AggrID and AggrName, serialize it to compact JSON, and send it
 * through postData with an operation name. Any reply containing "POSTERROR:" is returned as an
 * Error at once. Otherwise the reply goes through DecryptUsingCertificate, and fields are read
 * from the dynamic JSON. Each result is wrapped in an IntegrationRetObject with an Ok or Error
 * code.
 */
using System;
using System.Reflection;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq.Expressions;
using System.Web.UI.WebControls.WebParts;
using System.Security.Authentication;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            /// <summary>
            /// Builds its result from the decrypted Status field. Only "Registered" gives Ok.
            /// "Pending for Self Approval" gives Error with that text, and any other value gives
            /// Error with a generic message, including a null from a missing field.
            /// </summary>
            public static IntegrationRetObject RegistrationStatus(PaymentRegistrationRequest info)
            {
                // Runs before the payload is built, because AggrID and AggrName are read into it.
                setAggregator(info.Agregator);

                string REGSTATUS = string.Empty, reasonCode = string.Empty;
                string status = string.Empty;

                dynamic data = new
                    {
                        AGGRID = AggrID,
                        CORPID = info.corp_id,
                        USERID = info.user_id,
                        URN = info.urn,
                        AGGRNAME = AggrName,                    
                    };

                var sendData = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);
                string retTranData = postData((string)sendData, "RegistrationStatus");

                // This is a substring test, so the marker anywhere in the reply counts. The raw
                // reply is then returned as the message without being decrypted.
                if (retTranData.Contains("POSTERROR:"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, retTranData);
                }

                // A failure to decrypt or parse is logged, and its exception message becomes the
                // Error text instead of being thrown to the caller.
                try
                {
                    //Create JObject out of RetTranData
                    retTranData = DecryptUsingCertificate(retTranData, EncryptionMode.Other);
                    dynamic RetData = JsonConvert.DeserializeObject(retTranData);

                    string resp = RetData.RESPONSE;
                    REGSTATUS = RetData.Status;
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI " + ex.Message,"ICIC");

                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }

                if (REGSTATUS == "Registered")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "Account Registered with ICICI Bank, You can now start Transaction with Bank ");
                }
                else if(REGSTATUS == "Pending for Self Approval")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Pending for Self Approval");
                }
                else 
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Account not registered with bank, please contact your bank for reson");
                }
            }
            /// <summary>
            /// Asks the bank to issue an OTP for a transaction. On success the Ok result carries an
            /// empty message. On failure the Error result carries the bank's MESSAGE, or the
            /// exception text.
            /// </summary>
            public static  IntegrationRetObject CreateOTPForTransaction(PaymentTransactionRequest info)
            {

                setAggregator(info.Agregator);

                // UNIQUEID is the transaction id with its hyphens removed, so "ab-12-cd" is sent
                // as "ab12cd". A null transaction_id throws here, before the try block.
                dynamic data = new
                {

                    URN = info.urn,
                    CORPID = info.corp_id,
                    USERID = info.user_id,
                    AGGRID = AggrID,
                    AGGRNAME = AggrName,
                    UNIQUEID = info.transaction_id.Replace("-","")
                };

                string response = string.Empty;
                string message= string.Empty;

                var sendData = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI OTP Data " + sendData, "ICIC");


                string retData =postData((string)sendData, "Create");
                if (retData.Contains("POSTERROR:"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, retData);
                }

                try
                {

                    retData = DecryptUsingCertificate(retData, EncryptionMode.Other);
                    dynamic RetData = JsonConvert.DeserializeObject(retData);
                    // DeserializeObject can return null, for example on empty text, so this check
                    // comes before any member access.
                    if (RetData == null)
                    {
                        ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI OTP Response " + retData, "ICIC");

                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Response is null");
                    }

                    response = RetData.RESPONSE;
                    message = RetData.MESSAGE;                   

                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI " + ex.Message, "ICIC");

                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }

                // Both sides are upper-cased, so "SUCCESS" and "success" both match. A missing
                // RESPONSE leaves a null here and falls through to Error.
                if (response != null && response.ToUpper() == "Success".ToUpper())
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Transaction OTP : Response Decrypted : " + retData, "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                }


            }
        }
    }
}
