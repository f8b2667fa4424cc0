/*
 * Logs in to ExpressGST with a mobile number and password, sending a compact JSON body with a
 * fixed "+91" country code through postData. The reply becomes an IntegrationRetObject: a blank
 * reply, a reply starting with "Error", unparsable JSON or a status other than 1 all give an Error
 * result, and success carries the token in JsonDataTable.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using System.Reflection;
using Newtonsoft.Json.Linq;


namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
		public static IntegrationRetObject Login(string mobile_no, string password)
        {
            dynamic postDataJson = new JObject();
            postDataJson.country_code = "+91";
            postDataJson.mobile_no = mobile_no;
            postDataJson.password = password;
            // Formatting.None serialises the body as single-line JSON with no indentation.
            string postDataString = postDataJson.ToString(Formatting.None);
            //https://dev.expressgst.in/app/#/api-listing

            string response_string = postData(url_type.Login, postDataString, "");
            if (string.IsNullOrWhiteSpace(response_string))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST Login");
            }
            // Text beginning with "Error" is passed back unchanged as the message.
            if (response_string.StartsWith("Error"))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, response_string);
            }
            dynamic responseDataObject = IntegrationConvert.JsonToDynamicObject(response_string);
            if (responseDataObject == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Login Failure : " + response_string, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response_string);
            }
            // Only status 1 counts as success, and the errors field is appended to the message.
            if (responseDataObject.status != 1)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express GST Login Failure : " + response_string, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responseDataObject.errors);
            }
            IntegrationRetObject irobj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // JsonDataTable holds the bare token string here, not table data.
            irobj.JsonDataTable = (string)responseDataObject.data.token;
            return irobj;
        }

    }
}
