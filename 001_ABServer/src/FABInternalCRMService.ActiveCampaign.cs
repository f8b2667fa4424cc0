/*
 * Sends a lead to ActiveCampaign's v3 REST API in two POSTs. The first creates a contact from
 * first name, last name, email and phone. When the parsed reply holds a contact, the second
 * subscribes that contact's id to a list. PostDataActiveCamp picks the endpoint from its integer
 * argument and returns the raw response text, or an empty string once an exception has been
 * logged. Neither method rethrows, so callers get no sign of failure.
 */
using ABGeneral;
using Integration;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;

namespace ABServer
{
    static partial class FABInternalCRMService
    {
        private static void PostActiveCamp(string name,string lastname, string email, string phone, string utm_source, string utm_medium, string utm_campaign, string utm_creative)
        {
            try
            {
                // A dynamic JObject lets fields be assigned by name, and ToString then renders the
                // whole object as JSON text.
                dynamic jObject = new Newtonsoft.Json.Linq.JObject();
                jObject.firstName = name;
                jObject.email = email;
                jObject.phone = phone;
                jObject.lastName = lastname;

                // An empty array serializes as "fieldValues": [], so no custom field values are
                // sent.
                string[] values = new string[] { };
                jObject.fieldValues = values;

                string data = jObject.ToString();

                ABLogger.LogInfo(null,MethodInfo.GetCurrentMethod(),"Lead Transfer Request "+ data,"");

                // The null checks skip the list step when the reply did not parse or holds no
                // contact.
                dynamic rsult = ABConvert.JsonToDynamicObject(PostDataActiveCamp(1, data));
                if (rsult != null && rsult.contact != null)
                {
                    // The id returned for the new contact links the second request to it.
                    int contactid = ABConvert.ToInt(rsult.contact.id);

                    // The list request carries only the list, contact and status.
                    dynamic lstObject = new Newtonsoft.Json.Linq.JObject();
                    lstObject.list = 4;
                    lstObject.contact = contactid;
                    lstObject.status = 1;
                    string lstndata = lstObject.ToString();
                    // Its reply is not read.
                    PostDataActiveCamp(2, lstndata);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogError(null, MethodInfo.GetCurrentMethod(), "Lead Transfer Response "+ ex.Message, "");
            }
        }

        private static string PostDataActiveCamp(int urltype, string dataString)
        {
            string url = string.Empty;
            // Any urltype other than 1 falls through to the contactLists endpoint.
            if (urltype == 1)
                url = ServiceBaseURL.ActiveCampaign + "/api/3/contacts";
            else
                url = ServiceBaseURL.ActiveCampaign + "/api/3/contactLists";

            string responseString = string.Empty;
            WebResponse response = null;
            Stream newstream = null;
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                request.Method = "POST";
                // This counts UTF-8 bytes without a BOM, which matches StreamWriter's default
                // encoding, so the declared length equals what is written. For example, "é" counts
                // as 2 bytes.
                request.ContentLength = new UTF8Encoding(false).GetByteCount(dataString);
                request.Headers.Add("Api-Token", Convert.ToString("YOUR_ACTIVECAMPAIGN_API_TOKEN"));
                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(dataString);
                }
                responseString = string.Empty;
                // GetResponse throws WebException on an error status, which goes to the catch, so
                // error bodies are never returned.
                using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    responseString = streamReader.ReadToEnd();
                }
                return responseString;
            }
            catch (Exception ex)
            {
                ABLogger.LogError(null, MethodInfo.GetCurrentMethod(), "Lead Transfer Request failed " + ex.Message, "");
            }
            finally
            {
                if (newstream != null)
                    newstream.Close();
                if (response != null)
                    response.Close();
            }
            // This is reached only after an exception, and it returns an empty string.
            return responseString;
        }
    }
}
