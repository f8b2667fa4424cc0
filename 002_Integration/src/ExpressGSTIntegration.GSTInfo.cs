/*
 * Fetches GST details for a PAN and a company GST number from ExpressGST. It logs in for a token,
 * posts both values as JSON with that token, and checks the reply in stages: blank, text starting
 * with "Error", unparseable, then status other than 1. On success it returns the raw response in
 * JsonDataTable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        public static IntegrationRetObject GetGSTInfo(string pan, string company_gst_number)
        {
            string auth_token = "";
            // Every call logs in again, and a failed login result is returned unchanged.
            IntegrationRetObject ret = Login("YOUR_LOGIN_ID", "YOUR_LOGIN_PASSWORD");
            if (ret.ReturnCode != IntegrationReturnCode.Ok)
                return ret;

            // On a successful login, JsonDataTable holds the auth token rather than table data.
            auth_token = ret.JsonDataTable;
            dynamic GstInfo = new JObject();
            GstInfo.pan = pan;
            GstInfo.company_gst_number = company_gst_number;

            // Formatting.None gives a single-line body such as
            // {"pan":"A","company_gst_number":"B"}.
            string sJSON = GstInfo.ToString(Formatting.None);
            string sResponse = postData(url_type.GetGSTInfo, sJSON, auth_token);

            if (string.IsNullOrWhiteSpace(sResponse))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST: ExpressGSTIntegration: GetGSTInfo, sJSON: " + sJSON);
            }
            else if (sResponse.StartsWith("Error"))
            {
                // A reply beginning with "Error" is passed back as the message as is.
                return new IntegrationRetObject(IntegrationReturnCode.Error, sResponse);
            }
            else
            {

                dynamic ExpresGSTRespObj = IntegrationConvert.JsonToDynamicObject(sResponse);

                if (ExpresGSTRespObj == null)
                {
                    ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Express GST GetGSTInfo : " + sResponse, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + sResponse);
                }

                // Only a status of exactly 1 counts as success; otherwise the service's errors
                // field becomes the message.
                if (ExpresGSTRespObj.status != 1)
                {
                    ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Express GST GetGSTInfo Failure : " + sResponse, "ExpressGST");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + ExpresGSTRespObj.errors);
                }

                // The caller gets the unparsed response string and has to parse it again.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = sResponse };

            }
        }
    }
}
