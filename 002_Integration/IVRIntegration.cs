using System;
using System.Reflection;
using RestSharp;
using RestSharp.Authenticators;

namespace Integration
{
    /// <summary>
    /// Click-to-call through a cloud telephony account: the provider rings the agent first and,
    /// once answered, the customer. Its address is the setting "ivr_url"; the product's own
    /// account (for calls without a company setup) is "ivr_sid", "ivr_api_key",
    /// "ivr_api_token" and "ivr_caller_id".
    /// </summary>
    public static class IVRIntegration
    {
        public static string BaseURL = IntegrationBaseURL.Setting("ivr_url", "http://127.0.0.1:8096").TrimEnd('/');

        /// <summary>
        /// A telephony account: its id, API key and token, and the number calls show.
        /// </summary>
        public class Setup
        {
            public string sid;
            public string api_key;
            public string api_token;
            public string caller_id;
        }

        /// <summary>
        /// A call on the product's own account.
        /// </summary>
        public static IntegrationRetObject ClickToCall(string from_phone_no, string to_phone_no, string callback_url)
        {
            Setup setup = new Setup
            {
                sid = IntegrationBaseURL.Setting("ivr_sid", ""),
                api_key = IntegrationBaseURL.Setting("ivr_api_key", ""),
                api_token = IntegrationBaseURL.Setting("ivr_api_token", ""),
                caller_id = IntegrationBaseURL.Setting("ivr_caller_id", "")
            };
            return ABCRM_ClickToCall(setup, from_phone_no, to_phone_no, callback_url);
        }

        /// <summary>
        /// Connects from_phone_no (the agent) to to_phone_no. Message carries the provider's XML
        /// answer, whose Call element describes the call (Sid, Status, StartTime, ...).
        /// </summary>
        public static IntegrationRetObject ABCRM_ClickToCall(Setup setup, string from_phone_no, string to_phone_no, string callback_url)
        {
            if (setup == null || string.IsNullOrWhiteSpace(setup.sid))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "IVR setup has no account");
            if (string.IsNullOrWhiteSpace(from_phone_no) || string.IsNullOrWhiteSpace(to_phone_no))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Phone No Missing");
            try
            {
                RestClient client = new RestClient(BaseURL);
                client.Authenticator = new HttpBasicAuthenticator(setup.api_key ?? "", setup.api_token ?? "");
                RestRequest request = new RestRequest("/v1/Accounts/" + Uri.EscapeDataString(setup.sid) + "/Calls/connect", Method.POST);
                request.AddParameter("From", from_phone_no);
                request.AddParameter("To", to_phone_no);
                request.AddParameter("CallerId", setup.caller_id ?? "");
                request.AddParameter("CallType", "trans");
                if (!string.IsNullOrWhiteSpace(callback_url))
                    request.AddParameter("StatusCallback", callback_url);
                IRestResponse response = client.Execute(request);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "from " + from_phone_no + " to " + to_phone_no + ": " + (int)response.StatusCode + " " + response.Content, "IVR_");
                if (response.ResponseStatus != ResponseStatus.Completed)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "IVR: " + response.ErrorMessage);
                if ((int)response.StatusCode >= 400 || string.IsNullOrWhiteSpace(response.Content) || !response.Content.Contains("<Call>"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "IVR: call not placed: " + response.Content);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, response.Content);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "IVR_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "IVR: " + ex.Message);
            }
        }
    }
}
