/*
 * Sends an ICICI registration request for a corporate user and turns the bank's reply into an
 * IntegrationRetObject. The request body is built as a JObject from the aggregator values and the
 * request's IDs, posted as compact JSON through postData, and the reply is checked for error
 * markers before it is decrypted and parsed. A reply counts as success when its Response equals
 * "Success" in any letter case or its Message contains "ALREADY REGISTERED"; every other path
 * returns an error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
namespace Integration
{
    public static partial class BankIntegration
    {

        public static partial class ICICI
        {
            public static IntegrationRetObject RegistrationRequest(PaymentRegistrationRequest info)
            {
                setAggregator(info.Agregator);

                string success = string.Empty;
                string message = string.Empty;

                // Both IDs are required; if either is blank, an error is returned before anything
                // is posted to the bank.
                if (string.IsNullOrWhiteSpace(info.corp_id) || string.IsNullOrWhiteSpace(info.user_id))
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Invalid Corporate / User ID", "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Corporate / User ID");
                }

                dynamic body = new JObject();
                body.AGGRID = AggrID;
                body.AGGRNAME = AggrName;
                body.CORPID = info.corp_id;
                body.USERID = info.user_id;
                body.URN = info.urn;
                // ALIASID is added only when it has a value, so a blank alias is left out of the
                // body rather than sent empty.
                if (!String.IsNullOrWhiteSpace(info.alias_id))
                    body.ALIASID = info.alias_id;

                string retJSON = postData((string)body.ToString(Newtonsoft.Json.Formatting.None), "Registration");
                dynamic retObj = IntegrationConvert.JsonToDynamicObject(retJSON);
                // A reply that parses with success false and an errormessage returns that message
                // directly.
                if (retObj != null && retObj.success != null && retObj.success == false && retObj.errormessage != null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(retObj.errormessage));
                }

                // Catches failures the check above misses, such as a POSTERROR: marker or a plain
                // success false, and returns the whole reply text.
                if (retJSON.Contains("POSTERROR:") || retJSON.Contains("\"success\":false"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, retJSON);
                }

                try
                {
                    // Only a reply that passes both checks is decrypted; a decrypt or parse
                    // failure is logged and returned as an error.
                    dynamic retObject = JsonConvert.DeserializeObject<dynamic>(DecryptUsingCertificate(retJSON, EncryptionMode.Other));
                    success = retObject.Response;
                    message = retObject.Message;
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI Exception Deserialization " + ex.Message, "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }
                // A null Response or Message becomes an empty string, so it fails this test
                // instead of throwing.
                if (((success ?? string.Empty).ToUpper() == "Success".ToUpper() || (message ?? string.Empty).Contains("ALREADY REGISTERED")))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "ICICI Registration Request Initiated with Bank !!!");
                }
                else
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            }
        }
    }
}
