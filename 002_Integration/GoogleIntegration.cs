/*
 * Calls the Google geocoding endpoint in two directions: from a PIN code to coordinates, and from
 * coordinates to an address. Both public methods check their input, pass one query parameter and a
 * key to Geocode, and read what they need from the first result it returns. Geocode turns
 * unreadable replies, a status other than OK, an empty result list and exceptions into null with a
 * message, and the callers return that message as an Error.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Google's geocoding: the coordinates of a PIN code and the address at coordinates. The
    /// address is the setting "google_maps_url"; the product's own key, used where no company
    /// key is given, "google_api_key".
    /// </summary>
    public static class GoogleIntegration
    {
        /// <summary>
        /// Read once, when the class is first used; the trailing slash is trimmed because the
        /// request path begins with one.
        /// </summary>
        public static string BaseURL = IntegrationBaseURL.Setting("google_maps_url", "http://127.0.0.1:8098").TrimEnd('/');

        /// <summary>
        /// Returns the first result, or null with message set; message stays empty on success.
        /// </summary>
        static JToken Geocode(string query_name, string query_value, string api_key, out string message)
        {
            message = string.Empty;
            try
            {
                RestClient client = new RestClient(BaseURL);
                RestRequest request = new RestRequest("/maps/api/geocode/json", Method.GET);
                request.AddQueryParameter(query_name, query_value);
                // A null key is sent as an empty value.
                request.AddQueryParameter("key", api_key ?? "");
                IRestResponse response = client.Execute(request);
                JObject reply = null;
                // Invalid JSON is swallowed here, so it is reported as no readable answer instead
                // of reaching the outer catch.
                try
                {
                    reply = string.IsNullOrWhiteSpace(response.Content) ? null : JObject.Parse(response.Content);
                }
                catch (JsonException)
                {
                }
                if (reply == null)
                {
                    message = "Google geocode: no readable answer: " + (string.IsNullOrWhiteSpace(response.Content) ? response.ErrorMessage : response.Content);
                    return null;
                }
                JArray results = reply["results"] as JArray;
                // Needs a status of exactly OK and at least one result; a ZERO_RESULTS reply gives
                // "Google geocode: ZERO_RESULTS " followed by any error_message.
                if (IntegrationConvert.ToString(reply["status"]) != "OK" || results == null || results.Count == 0)
                {
                    message = "Google geocode: " + IntegrationConvert.ToString(reply["status"]) + " " + IntegrationConvert.ToString(reply["error_message"]);
                    return null;
                }
                // Any further results are ignored.
                return results[0];
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "Google_");
                message = "Google geocode: " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// JsonDataTable carries the latitude of the PIN code, JsonDataTableExtn its longitude.
        /// </summary>
        public static IntegrationRetObject GetCoodinates(string pin_code)
        {
            if (string.IsNullOrWhiteSpace(pin_code))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : pin_code");
            string message;
            // The query is the trimmed PIN with ", India" appended, e.g. " 560001 " becomes
            // "560001, India"; the product key is read from settings on each call.
            JToken result = Geocode("address", pin_code.Trim() + ", India", IntegrationBaseURL.Setting("google_api_key", ""), out message);
            if (result == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            // A result without geometry.location is still returned as Ok.
            JToken location = result.SelectToken("geometry.location");
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = IntegrationConvert.ToString(location == null ? null : location["lat"]),
                JsonDataTableExtn = IntegrationConvert.ToString(location == null ? null : location["lng"])
            };
        }

        /// <summary>
        /// JsonDataTable carries the address at the coordinates.
        /// </summary>
        public static IntegrationRetObject GetLocation(string api_key, string longitude, string latitude)
        {
            if (string.IsNullOrWhiteSpace(longitude) || string.IsNullOrWhiteSpace(latitude))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : coordinates");
            string message;
            // The service wants latitude first, although the method takes longitude first:
            // longitude "77.59" with latitude "12.97" is sent as "12.97,77.59".
            JToken result = Geocode("latlng", latitude.Trim() + "," + longitude.Trim(), api_key, out message);
            if (result == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ToString(result["formatted_address"]) };
        }
    }
}
