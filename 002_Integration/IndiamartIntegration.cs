/*
 * Fetches a seller's IndiaMART enquiries for a period and returns them as one flat JSON list.
 * GetLeads checks the key and sends one GET with the key and both date bounds as query values. It
 * logs the raw reply, then treats an unreadable body or any CODE other than 200 as an error.
 * Otherwise each RESPONSE entry is renamed into the lower-case shape the summary lists. Failures,
 * whether thrown or returned by the provider, end as an Error result rather than an exception.
 */
using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of IndiaMART's lead manager: the buyer enquiries a seller received in a period,
    /// pulled with the seller's CRM key. The address is the setting "indiamart_url".
    /// </summary>
    public static class IndiamartIntegration
    {
        /// <summary>
        /// Read once, when the class is first used, with trailing slashes cut so the base never
        /// ends in '/'. It is public, so it can be reassigned at run time.
        /// </summary>
        public static string BaseURL = IntegrationBaseURL.Setting("indiamart_url", "http://127.0.0.1:8101").TrimEnd('/');

        public class IntegrationSetup
        {
            public string crm_key;
        }

        /// <summary>
        /// The enquiries received between the two dates. JsonDataTable carries them as a JSON list
        /// of objects with query_id, query_time (yyyy-MM-dd HH:mm:ss), query_type, name, mobile,
        /// email, company, address, city, state, pincode, product and message.
        /// </summary>
        public static IntegrationRetObject GetLeads(IntegrationSetup setup, DateTime from_date, DateTime to_date)
        {
            // A null setup or a blank key fails at once, before any request or log entry.
            if (setup == null || string.IsNullOrWhiteSpace(setup.crm_key))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "IndiaMART CRM key is blank");
            try
            {
                RestClient client = new RestClient(BaseURL);
                RestRequest request = new RestRequest("/wservce/crm/crmListing/v2/", Method.GET);
                request.AddQueryParameter("glusr_crm_key", setup.crm_key);
                // The invariant culture keeps the three-letter month name in English whatever the
                // server's locale. The year and the hour run together with no separator between
                // them.
                request.AddQueryParameter("start_time", from_date.ToString("dd-MMM-yyyyHH:mm:ss", CultureInfo.InvariantCulture));
                request.AddQueryParameter("end_time", to_date.ToString("dd-MMM-yyyyHH:mm:ss", CultureInfo.InvariantCulture));
                IRestResponse response = client.Execute(request);
                // This is logged before any check, so failed and empty replies are recorded with
                // their status too.
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), from_date + " - " + to_date + ": " + (int)response.StatusCode + " " + response.Content, "Indiamart_");
                // A blank body, or JSON whose top level is not an object (such as an array),
                // leaves reply null. Text that is not JSON throws and ends in the catch below.
                JObject reply = string.IsNullOrWhiteSpace(response.Content) ? null : JsonConvert.DeserializeObject(response.Content) as JObject;
                if (reply == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "IndiaMART: no readable answer: " + (string.IsNullOrWhiteSpace(response.Content) ? response.ErrorMessage : response.Content));
                if (IntegrationConvert.ToInt32(IntegrationConvert.ToString(reply["CODE"])) != 200)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "IndiaMART: " + IntegrationConvert.ToString(reply["MESSAGE"]));

                JArray leads = new JArray();
                // A reply without RESPONSE yields an empty list, so the call still succeeds with
                // "0 leads".
                foreach (JToken q in reply["RESPONSE"] ?? new JArray())
                {
                    DateTime time;
                    // A QUERY_TIME that will not parse leaves time at DateTime.MinValue, which is
                    // written out as that value instead of failing the lead.
                    DateTime.TryParse(IntegrationConvert.ToString(q["QUERY_TIME"]), CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                    leads.Add(new JObject
                    {
                        { "query_id", IntegrationConvert.ToString(q["UNIQUE_QUERY_ID"]) }, { "query_type", IntegrationConvert.ToString(q["QUERY_TYPE"]) },
                        { "query_time", time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                        { "name", IntegrationConvert.ToString(q["SENDER_NAME"]) }, { "mobile", IntegrationConvert.ToString(q["SENDER_MOBILE"]) },
                        { "email", IntegrationConvert.ToString(q["SENDER_EMAIL"]) }, { "company", IntegrationConvert.ToString(q["SENDER_COMPANY"]) },
                        { "address", IntegrationConvert.ToString(q["SENDER_ADDRESS"]) }, { "city", IntegrationConvert.ToString(q["SENDER_CITY"]) },
                        { "state", IntegrationConvert.ToString(q["SENDER_STATE"]) }, { "pincode", IntegrationConvert.ToString(q["SENDER_PINCODE"]) },
                        { "product", IntegrationConvert.ToString(q["QUERY_PRODUCT_NAME"]) }, { "message", IntegrationConvert.ToString(q["QUERY_MESSAGE"]) }
                    });
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, leads.Count + " leads") { JsonDataTable = leads.ToString(Formatting.None) };
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "Indiamart_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "IndiaMART: " + ex.Message);
            }
        }
    }
}
