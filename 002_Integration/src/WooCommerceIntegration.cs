/*
 * Fetches orders from a WooCommerce store's REST orders endpoint using basic authentication with a
 * consumer key and secret, and rewrites store date strings into the shared date format.
 * DownloadOrder widens the given dates to whole days, sends one RestSharp GET with after/before
 * filters, and wraps either the raw JSON body or an error text in an IntegrationRetObject. GetData
 * fetches the unfiltered order list through WebRequest and returns either the body or an error
 * text. IntegrationSetup and PostingOption hold the key, secret, URL and posting choice for a
 * store.
 */
using System;
using System.Text;

using System.Net;
using System.IO;
using System.Runtime.Serialization;
using RestSharp;
using RestSharp.Authenticators;

using SmartAssembly.Attributes.Integration;

namespace Integration
{
    public static class WooCommerceIntegration
    {

        public static string GetDate(string WooCommerce_date)
        {
            DateTime temp_date = new DateTime();
            try
            {
                temp_date = DateTime.Parse(WooCommerce_date);
            }
            catch (Exception)
            {
                // Occur for format like 2022-07-20T09:20:21
                string[] parts = WooCommerce_date.Split('T');
                // When DateTime.Parse fails, the string is split by hand: 2022-07-20T09:20:21
                // splits on 'T', then on '-' and ':', giving 2022, 7, 20 and 09, 20, 21; input
                // without a 'T' has no parts[1] and throws.
                string[] arr = parts[0].Split('-');
                string[] arr1 = parts[1].Split(':');
                temp_date = new DateTime(IntegrationConvert.ToInt32(arr[0]), IntegrationConvert.ToInt32(arr[1]), IntegrationConvert.ToInt32(arr[2]), IntegrationConvert.ToInt32(arr1[0]), IntegrationConvert.ToInt32(arr1[1]), IntegrationConvert.ToInt32(arr1[2]));
            }
            return IntegrationConvert.ToDateTimeString(temp_date);
        }
        static string GetData(string Consumer_Key, string Consumer_Secret, string URL)
        {
            string responseString = string.Empty;
            try
            {
                WebResponse response = null;

                WebRequest wRequest;
                wRequest = WebRequest.Create(URL.TrimEnd('/') + "/wp-json/wc/v3/orders");
                // Timeout is in milliseconds, so 12000000 ms is 12000 seconds, or 200 minutes.
                wRequest.Timeout = 12000000;
                wRequest.ContentType = "application/json; charset=UTF-8";
                wRequest.Method = "GET";
                string key = Consumer_Key + ":" + Consumer_Secret;
                // The string "key:secret" is UTF-8 encoded and then Base64 encoded by hand, the
                // same Basic scheme that HttpBasicAuthenticator applies in DownloadOrder.
                wRequest.Headers.Add("Authorization", "Basic " + IntegrationConvert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(key)));

                response = wRequest.GetResponse();

                if (response != null)
                {
                    using (var responseReader = new StreamReader(response.GetResponseStream()))
                    {
                        responseString = responseReader.ReadToEnd();
                    }
                }
                return responseString;
            }
            catch (WebException e)
            {
                // Only a WebException becomes an "Error: " text; any other exception propagates to
                // the caller.
                return "Error: " + e.Message + " Resp: " + responseString;
            }
        }
        public static IntegrationRetObject DownloadOrder(string Consumer_Key, string Consumer_Secret, string URL, string created_at_min, string created_at_max)
        {
            // Both dates are widened to whole days, so the start day counts from its beginning and
            // the end day runs through its end.
            created_at_min = IntegrationConvert.ToDateTime_DayStart(created_at_min);
            created_at_max = IntegrationConvert.ToDateTime_DayEnd(created_at_max);
            // ServicePointManager is process-wide, so this setting forces TLS 1.2 for later
            // connections in the whole process, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var client = new RestClient();
            client.Authenticator = new HttpBasicAuthenticator(Consumer_Key, Consumer_Secret);

            var request_order = new RestRequest(URL.TrimEnd('/').Trim('/') + "/wp-json/wc/v3/orders?after=" + created_at_min + "&before=" + created_at_max);
            IRestResponse response = client.Execute(request_order);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                string error = "";
                if(!String.IsNullOrWhiteSpace(response.Content))
                {
                    // If the JSON body has an errors member, it is added to the message; a blank
                    // body leaves the message without detail.
                    dynamic res = IntegrationConvert.JsonToDynamicObject(response.Content);
                    if (res != null && res.errors != null)
                    {
                        error = res.errors;
                    }
                }
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Response StatusCode is not OK :: " + error);
            }
            else
            {
                // A 200 response with a blank or whitespace body still counts as an error;
                // otherwise the raw JSON is returned unparsed.
                if (String.IsNullOrWhiteSpace(response.Content))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Response content is blank");
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, response.Content);
            }
        }

        #region DataContract

        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string Consumer_Key;
            [DataMember]
            public string Consumer_secret;
            [DataMember]
            public string URL;
            [DataMember]
            public PostingOption posting_option;
        }


        [DoNotObfuscateType]
        [DoNotObfuscate]
        public enum PostingOption
        {
            POSOrder,
            POSInvoice,
            /// <summary>
            /// Invoice is an alias with the same underlying value as POSInvoice, so both names
            /// parse to the same option.
            /// </summary>
            Invoice = POSInvoice
        }
        #endregion
    }
}
