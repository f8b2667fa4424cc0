/*
 * Fetches an ExpressGST captcha by posting an empty JSON body with the login token through
 * postData, then maps the reply to an IntegrationRetObject. Blank, "Error"-prefixed, unparseable
 * or non-success replies become Error results, and a success carries the captcha id and image.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using Integration;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {

        #region Captcha image

        //Captcha img data
        public static IntegrationRetObject Captcha(String login_token)
        {
            dynamic blankJson = new Newtonsoft.Json.Linq.JObject();
            // An empty JObject without formatting serialises to "{}", so the request body holds no
            // fields and only the token identifies the session.
            string postString = blankJson.ToString(Newtonsoft.Json.Formatting.None);
            String resp = postData(url_type.Captcha, postString, login_token);

            if (String.IsNullOrWhiteSpace(resp))
            {
                // A blank or whitespace-only reply is reported with the login token so the failing
                // session can be traced.
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Captcha, login_token: " + login_token);
            }
            else if ((resp.StartsWith("Error")))
            {
                // A reply starting with "Error" is passed through unchanged as the error message.
                return new IntegrationRetObject(IntegrationReturnCode.Error, resp);
            }
            else
            {
                dynamic R = IntegrationConvert.JsonToDynamicObject(resp);
                if (R == null)
                {
                    // A reply that is not parseable JSON is logged with its raw text before
                    // returning.
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Express GST Captcha Failure : " + resp, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + resp);
                }
                else if (R.status != 1)
                {
                    // Any status other than 1, such as 0, counts as failure, and the errors field
                    // is appended to "Error: ".
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Express GST Captcha Failure : " + resp, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: "+R.errors);
                }
                else
                {
                    IntegrationRetObject op = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    // Callers read gpc_id from JsonDataTable and the captcha image from
                    // JsonDataTableExtn.
                    op.JsonDataTable = R.data.gpc_id;
                    op.JsonDataTableExtn = R.data.captcha_image;
                    return op;
                }
            }

        }

        #endregion

    }
}
