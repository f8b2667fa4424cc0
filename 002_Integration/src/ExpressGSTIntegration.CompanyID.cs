/*
 * Sends GST portal credentials, captcha text and a company id as compact JSON to the ExpressGST
 * company-creation endpoint, then turns the reply into an IntegrationRetObject, putting the
 * returned company id in JsonDataTable on success. A second helper appends timestamped messages to
 * a fixed text file, but only when that file already exists.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
     /// <summary>
     /// Get CompanyID from GST Portal via API
     /// </summary>
     /// <param name="GSTUserName">Client GST UserName</param>
     /// <param name="GSTUserPassword">Client GST Password</param>
     /// <param name="gpc_id">Client GST CompanyID</param>
     /// <param name="captcha_text">Captcha text entered for the GST Portal</param>
     /// <param name="login_token">Login token for the ExpressGST API</param>
        public static IntegrationRetObject GetCompanyID(string GSTUserName, string GSTUserPassword, string gpc_id,string captcha_text,string login_token)
        {
            // A dynamic JObject turns each property set below into a JSON key with exactly that
            // name.
            dynamic requestData = new JObject();
            requestData.gstportal_username = GSTUserName;
            requestData.gstportal_password = GSTUserPassword;
            requestData.captcha_text = captcha_text;
            requestData.gpc_id = gpc_id;

            // Formatting.None gives single-line JSON, such as {"gstportal_username":"...",...}.
            string JsonData = Convert.ToString(requestData.ToString(Newtonsoft.Json.Formatting.None));

            var Response = postData(url_type.CompanyCreation,JsonData, login_token);

            //failure response OR if there is error:

            if (string.IsNullOrWhiteSpace(Response))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Company Creation");
            }
            // A reply starting with "Error" is returned unchanged as the message, before any JSON
            // parsing is tried.
            if (Response.StartsWith("Error"))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, Response);
            }

            //cast in to JSON object.
            dynamic responseInJson = IntegrationConvert.JsonToDynamicObject(Response);

            // Null means the reply text could not be read as JSON, so the raw text is logged and
            // returned.
            if (responseInJson == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Company Creation Failure : " + Response, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + Response);
            }

            // Only a status of 1 counts as success; any other value, such as 0, returns the errors
            // field instead.
            if(responseInJson.status != 1)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Company Creation Failure : " + Response, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responseInJson.errors);
            }

            IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // The company id is read from the nested data object and cast to string.
            ret.JsonDataTable = (string)responseInJson.data.company_id;
            return ret;
        }
        internal static void Log(string message)
        {
            string filepath = @"D:\Temp.txt";
            // If the file is missing, nothing is logged; this method never creates the file.
            if (!File.Exists(filepath))
            {
                return;
            }
            // Each entry is the timestamp, three spaces, the message, two newlines and a dashed
            // separator.
            File.AppendAllText(filepath, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "   " + message + Environment.NewLine + Environment.NewLine + "--------------------------------------------------------------------------------------");
        }
    }
}
