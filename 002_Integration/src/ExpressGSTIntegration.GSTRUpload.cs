/*
 * Uploads a GSTR1 or GSTR2 file through a shared posting helper and turns the reply text into an
 * IntegrationRetObject. Both upload methods run the same three checks in order: blank reply, reply
 * that will not parse, and parsed reply whose status is not 1. Each failure returns Error, and the
 * last two are also logged with the raw reply. Only a reply that passes all three returns Ok.
 * IntegrationSetup is a serializable record of account details and a token, and the upload methods
 * here do not use it.
 */
using System;
using System.Reflection;
using System.Net.Http;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        #region SetupPhase
        /// <summary>
        /// Only fields marked DataMember take part in DataContract serialization, so a new field
        /// without the attribute is silently dropped.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public String mobile_no;
            [DataMember]
            public String email;
            [DataMember]
            public String full_name;
            [DataMember]
            public String password;
            [DataMember]
            public String token;
            [DataMember]
            public bool already_registered;
        }
        #endregion
        #region GSTR1

        public static IntegrationRetObject UploadGSTR1(string company_id, int year, int month, string file, string LoginToken)
        {
            // The url_type value is the only argument that differs between the GSTR1 and GSTR2
            // paths.
            string Result = postData_UploadGSTR1GSTR2(url_type.GSTR1Upload, company_id, year, month, file, LoginToken);
            // Whitespace-only text counts as blank, so it never reaches the JSON parser.
            if (String.IsNullOrWhiteSpace(Result))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Upload GSTR1");
            }
            else
            {
                // A null result here means the text could not be turned into an object, and the
                // raw reply is then echoed back to the caller.
                dynamic ResponseObj = IntegrationConvert.JsonToDynamicObject(Result);
                if (ResponseObj == null)
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Upload GSTR1 Failure : " + Result, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + Result);
                }
                else
                {
                    // Because the object is dynamic, this comparison is bound at run time, and any
                    // status other than 1 (for example 0) counts as failure.
                    if (ResponseObj.status != 1)
                    {
                        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Upload GSTR1 Failure : " + Result, "ExpressGST");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + ResponseObj.errors);
                    }
                }
            }
            // Reached only when the reply parsed and its status equals 1, and the message is then
            // empty.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
        }

        #endregion
        #region GSTR2
        /// <summary>
        /// Mirrors UploadGSTR1 step for step, so a change to one usually belongs in both.
        /// </summary>
        public static IntegrationRetObject UploadGSTR2(string company_id, int year, int month, string file, string LoginToken)
        {
            string Result = postData_UploadGSTR1GSTR2(url_type.GSTR2Upload, company_id, year, month, file, LoginToken);
            if (String.IsNullOrWhiteSpace(Result))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Upload GSTR2");
            }
            else
            {
                dynamic ResponseObj = IntegrationConvert.JsonToDynamicObject(Result);
                if (ResponseObj == null)
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Upload GSTR2 Failure : " + Result, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + Result);
                }
                else
                {
                    // Same rule as for GSTR1, and the errors field is concatenated as-is into the
                    // message.
                    if (ResponseObj.status != 1)
                    {
                        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Upload GSTR2 Failure : " + Result, "ExpressGST");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + ResponseObj.errors);
                    }
                }
            }
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
        }
        #endregion
    }
}
