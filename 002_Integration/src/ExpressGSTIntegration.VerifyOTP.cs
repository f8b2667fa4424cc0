/*
 * Verifies a signup OTP with the ExpressGST verify endpoint. It builds a compact JSON body from
 * the fixed "+91" country code, the setup's mobile number, the OTP and the verification id, posts
 * it, and maps the reply to an IntegrationRetObject. A blank reply, a reply starting with "Error",
 * an unparseable reply or a status other than 1 gives Error; otherwise the result is Ok.
 */
using System;
using System.Linq;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        private static IntegrationRetObject VerifyOTPForSignup(IntegrationSetup info, string otp, string otp_verification_id)
        {
            dynamic objJSON = new JObject();
            objJSON.country_code = "+91";
            objJSON.mobile_no = info.mobile_no;
            objJSON.otp_verification_id = otp_verification_id;
            objJSON.otp = otp;

            // Formatting.None keeps the body on one line with no indentation.
            string JSON = objJSON.ToString(Formatting.None);

            string resp = postData(url_type.VerifyOTP, JSON, "");

            if (String.IsNullOrWhiteSpace(resp))
                return new IntegrationRetObject(
                    IntegrationReturnCode.Error,
                    "Blank Response from ExpressGST Verify OTP");

            // A reply beginning with "Error" becomes the message as it is, without being parsed.
            if (resp.StartsWith("Error"))
                return new IntegrationRetObject(
                    IntegrationReturnCode.Error, resp);

            dynamic objResp = IntegrationConvert.JsonToDynamicObject(resp);

            if (objResp == null)
            {

                ABLogger.LogException(
                    System.Reflection.MethodInfo.GetCurrentMethod(), null,
                    "Express GST Signup Verify OTP Failure : " + resp,
                    "ExpressGST");

                return new IntegrationRetObject(
                    IntegrationReturnCode.Error,
                    "unable to cast in response, Response is " + resp);
            }

            // Only status 1 counts as success; the raw reply is logged, and the errors field
            // becomes the message.
            if (objResp.status != 1)
            {
                ABLogger.LogException(
                    System.Reflection.MethodInfo.GetCurrentMethod(), null,
                    "Express GST Signup Verify OTP Failure : " + resp,
                    "ExpressGST");

                return new IntegrationRetObject(
                    IntegrationReturnCode.Error,
                    "Error: " + objResp.errors);
            }

            IntegrationRetObject retObj =
                new IntegrationRetObject(
                    IntegrationReturnCode.Ok, "");

            // The reply's otp_verification_id is returned in JsonDataTable.
            retObj.JsonDataTable =
                objResp.data.otp_verification_id;

            return retObj;
        }
    }
}
