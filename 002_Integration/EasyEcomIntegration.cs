/*
 * Pulls a company's orders and its product master from an online-shop order service over REST.
 * Both public methods first post the account's email, password and location key, with the API key
 * header, to get a JWT. They then walk the service's pages, sending the API key and the bearer
 * token on each request and following the next address that each page gives. Every request goes
 * through Execute, which logs the reply and turns a blank, unreadable or non-200 body into a
 * message. Each page is kept as compact JSON text, and the list of those texts is serialized once
 * more into JsonDataTable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of the EasyEcom order management service, from which a company pulls the orders of
    /// its online shops. Its address is the setting "easyecom_url".
    /// </summary>
    public static class EasyEcomIntegration
    {
        /// <summary>
        /// Read once, when the class is first used, with any trailing slash cut off; the request
        /// paths below all start with a slash.
        /// </summary>
        public static string BaseURL = IntegrationBaseURL.Setting("easyecom_url", "http://127.0.0.1:8099").TrimEnd('/');

        /// <summary>
        /// The company's EasyEcom account: its API key, login and the location orders are taken
        /// from.
        /// </summary>
        public class Setup
        {
            /// <summary>
            /// Sent as the x-api-key header on the login and on every page request; a null key is
            /// sent as an empty value.
            /// </summary>
            public string api_key;
            /// <summary>
            /// The email, password and location_key go only into the login body; the page requests
            /// carry the token that the login returns instead.
            /// </summary>
            public string email;
            public string password;
            public string location_key;
        }

        /// <summary>
        /// Returns the parsed body only when its code member reads 200. That code comes from the
        /// JSON body, not from the HTTP status. Otherwise it returns null with the reason in
        /// message: the transport error when the body is blank, the raw body when it is not a JSON
        /// object, or else the service's own message member.
        /// </summary>
        static JObject Execute(RestClient client, RestRequest request, string what, out string message)
        {
            message = string.Empty;
            IRestResponse response = client.Execute(request);
            ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + ": " + (int)response.StatusCode + " " + response.Content, "EasyEcom_");
            JObject reply = null;
            try
            {
                // A body that is not a JSON object fails to parse and leaves reply null, so it
                // falls into the no-readable-answer branch below instead of throwing.
                reply = string.IsNullOrWhiteSpace(response.Content) ? null : JObject.Parse(response.Content);
            }
            catch (JsonException)
            {
            }
            if (reply == null)
            {
                message = "EasyEcom " + what + ": no readable answer: " + (string.IsNullOrWhiteSpace(response.Content) ? response.ErrorMessage : response.Content);
                return null;
            }
            if (IntegrationConvert.ToInt32(IntegrationConvert.ToString(reply["code"])) != 200)
            {
                message = "EasyEcom " + what + ": " + IntegrationConvert.ToString(reply["message"]);
                return null;
            }
            return reply;
        }

        /// <summary>
        /// The orders created between the two dates (yyyy-MM-dd HH:mm:ss). JsonDataTable carries
        /// the answers as a JSON list of their texts, one per page, each with data.orders; with
        /// first_page_only only the first page is read.
        /// </summary>
        public static IntegrationRetObject GetOrder(Setup setup, string created_at_min, string created_at_max, bool first_page_only)
        {
            if (setup == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: setup");
            try
            {
                RestClient client = new RestClient(BaseURL);
                string message;
                RestRequest login = new RestRequest("/access/token", Method.POST);
                login.AddHeader("x-api-key", setup.api_key ?? "");
                login.AddParameter("application/json", new JObject { { "email", setup.email }, { "password", setup.password }, { "location_key", setup.location_key } }.ToString(Formatting.None), ParameterType.RequestBody);
                // The login must succeed first. A missing reply, or a reply without
                // data.token.jwt_token, ends the call with Error, using Execute's message when
                // there is one and a fixed text otherwise.
                JObject token = Execute(client, login, "Login", out message);
                string jwt = token == null ? "" : IntegrationConvert.ToString(token.SelectToken("data.token.jwt_token"));
                if (string.IsNullOrWhiteSpace(jwt))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, string.IsNullOrWhiteSpace(message) ? "EasyEcom Login: no token" : message);

                List<string> pages = new List<string>();
                // Both bounds are percent-encoded, so a space in the date text goes as %20 and a
                // colon as %3A; a null bound is sent as empty.
                string next = "/orders/V2/getAllOrders?created_after=" + Uri.EscapeDataString(created_at_min ?? "") + "&created_before=" + Uri.EscapeDataString(created_at_max ?? "");
                // Each page names the next one; a page without a next address is the last.
                while (!string.IsNullOrWhiteSpace(next) && pages.Count < 1000)
                {
                    RestRequest request = new RestRequest(next, Method.GET);
                    request.AddHeader("x-api-key", setup.api_key ?? "");
                    request.AddHeader("Authorization", "Bearer " + jwt);
                    JObject page = Execute(client, request, "Orders", out message);
                    // One failed page discards the pages already read and returns only that page's
                    // error.
                    if (page == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    pages.Add(page.ToString(Formatting.None));
                    // With first_page_only, next becomes null, so the loop runs exactly once.
                    next = first_page_only ? null : IntegrationConvert.ToString(page.SelectToken("data.nextUrl"));
                }
                // JsonDataTable is a JSON array of strings, each string being one page's JSON, so
                // a reader parses twice: two pages give ["{...}","{...}"].
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = JsonConvert.SerializeObject(pages) };
            }
            catch (Exception ex)
            {
                // Any exception thrown while building the requests or calling the service is
                // logged and returned as Error with its message.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "EasyEcom_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "EasyEcom: " + ex.Message);
            }
        }

        /// <summary>
        /// The product master of the account (sku, name, prices, barcode, HSN): JsonDataTable
        /// carries the answers as a JSON list of their texts, one per page, each with data as the
        /// list of products.
        /// </summary>
        public static IntegrationRetObject GetProducts(Setup setup)
        {
            if (setup == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: setup");
            try
            {
                RestClient client = new RestClient(BaseURL);
                string message;
                RestRequest login = new RestRequest("/access/token", Method.POST);
                login.AddHeader("x-api-key", setup.api_key ?? "");
                login.AddParameter("application/json", new JObject { { "email", setup.email }, { "password", setup.password }, { "location_key", setup.location_key } }.ToString(Formatting.None), ParameterType.RequestBody);
                JObject token = Execute(client, login, "Login", out message);
                string jwt = token == null ? "" : IntegrationConvert.ToString(token.SelectToken("data.token.jwt_token"));
                if (string.IsNullOrWhiteSpace(jwt))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, string.IsNullOrWhiteSpace(message) ? "EasyEcom Login: no token" : message);

                List<string> pages = new List<string>();
                // Starts at the product master path with no filter; the login steps above are the
                // same as in GetOrder.
                string next = "/Products/GetProductMaster";
                while (!string.IsNullOrWhiteSpace(next) && pages.Count < 1000)
                {
                    RestRequest request = new RestRequest(next, Method.GET);
                    request.AddHeader("x-api-key", setup.api_key ?? "");
                    request.AddHeader("Authorization", "Bearer " + jwt);
                    JObject page = Execute(client, request, "Products", out message);
                    if (page == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    pages.Add(page.ToString(Formatting.None));
                    // Unlike the order pages, the next address is read from nextUrl at the top
                    // level of the reply, not under data; a reply without it ends the loop.
                    next = IntegrationConvert.ToString(page.SelectToken("nextUrl"));
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = JsonConvert.SerializeObject(pages) };
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "EasyEcom_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "EasyEcom: " + ex.Message);
            }
        }
    }
}
