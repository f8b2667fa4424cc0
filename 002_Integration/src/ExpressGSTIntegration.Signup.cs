/*
 * Builds a JSON signup request from the setup info, posts it to the ExpressGST signup endpoint and
 * turns the reply into an IntegrationRetObject. A blank reply, a reply starting with "Error", a
 * reply that JsonToDynamicObject turns into null, or a status other than 1 each give an Error
 * result. The last two cases are also logged. On success, the token under data is returned in
 * JsonDataTable.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        private static IntegrationRetObject Signup(IntegrationSetup info, string otp_verification_id, string organization_name)
        {
            dynamic ExpressGSTSignupObject = new JObject();

            ExpressGSTSignupObject.otp_verification_id = otp_verification_id;
            ExpressGSTSignupObject.country_code = "+91";
            ExpressGSTSignupObject.mobile_no = info.mobile_no;
            ExpressGSTSignupObject.email = info.email;
            ExpressGSTSignupObject.full_name = info.full_name;
            ExpressGSTSignupObject.password = info.password;
            // The confirmation field reuses the same password, so it always matches.
            ExpressGSTSignupObject.password_confirmation = info.password;
            ExpressGSTSignupObject.utm_source = "calveria";
            ExpressGSTSignupObject.organization_name = IntegrationConvert.LeftString(organization_name, 75);
            ExpressGSTSignupObject.organization_type = "CORPORATE";

            // Formatting.None serializes the object as compact single-line JSON for the request
            // body.
            string exo = ExpressGSTSignupObject.ToString(Newtonsoft.Json.Formatting.None);

            string retstr = postData(ExpressGSTIntegration.url_type.Signup, exo, "");

            if (String.IsNullOrWhiteSpace(retstr))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Signup");

            // A reply starting with "Error" is returned as the message without being parsed.
            if (retstr.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, retstr);

            dynamic resObj = IntegrationConvert.JsonToDynamicObject(retstr);

            if (resObj == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Signup Failure : " + retstr, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, $"unable to cast in response, Response is {retstr}");
            }
            else if (resObj.status != 1)
            {
                // Any status other than 1 counts as a failure, and the errors field from the reply
                // becomes the message.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Signup Failure : " + retstr, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + resObj.errors);
            }

            return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = (string)resObj.data.token
            };
        }
    }
}
