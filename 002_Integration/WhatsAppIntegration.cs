/*
 * Sends WhatsApp messages and manages sender accounts over HTTP. Each public method checks its
 * input, builds a RestSharp request and passes it to Execute. Execute logs the reply, decides
 * success from the status and an optional success flag, and puts the raw body in JsonDataTable.
 * SendWhatsAppMessage posts a multipart form to the caller's URL, MyOperator posts JSON to a given
 * or default operator URL, and the account calls post JSON to WebURL through PostWeb.
 * MobileLinkage and CheckStatus then replace JsonDataTable with a single field of that body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// WhatsApp messages: a text with attachments through a message sender account
    /// (SendWhatsAppMessage), a template campaign through a WhatsApp Business API operator
    /// (MyOperator), and the sender accounts the product sells (register, link a mobile, status,
    /// plans) on the sender's web service, whose address is the setting "whatsapp_web_url".
    /// </summary>
    public static class WhatsAppIntegration
    {
        /// <summary>
        /// Read once on first use, with trailing slashes cut; it can be reassigned at run time.
        /// </summary>
        public static string WebURL = IntegrationBaseURL.Setting("whatsapp_web_url", "http://127.0.0.1:8095").TrimEnd('/');
        /// <summary>The operator's campaign address used when the company gives none.</summary>
        public static string OperatorURL = IntegrationBaseURL.Setting("whatsapp_operator_url", "http://127.0.0.1:8095/campaign/t1/api/v2");

        /// <summary>
        /// These are sent as multipart form fields, except url, which is the full endpoint the form
        /// goes to.
        /// </summary>
        public class RequestInfo
        {
            public string url;
            public string user_name;
            public string password;
            public string phone_no;
            public string message;
            /// <summary>
            /// Local file paths; blank or missing ones are skipped without error.
            /// </summary>
            public List<string> attachment_paths;
        }

        public class MediaInfo
        {
            public string url;
            public string filename;
        }

        /// <summary>
        /// A template message of a campaign to one number; templateParams fill the template's
        /// placeholders in order.
        /// </summary>
        public class MyOperatorInfo
        {
            public string apiKey;
            public string campaignName;
            public string destination;
            public string userName;
            public string source;
            public string tags;
            public string attribute_name;
            public string attributes;
            /// <summary>
            /// This starts as an empty MediaInfo, and templateParams as an empty list, so a fresh
            /// instance sends no media and an empty parameter array.
            /// </summary>
            public MediaInfo media = new MediaInfo();
            public List<string> templateParams = new List<string>();
        }

        public class WebRegisterInfo
        {
            public string name;
            public string email;
            public string mobile;
            public string password;
        }

        public class WebMobileLinkageInfo
        {
            public string customerUsername;
            public string channelId;
        }

        public class WebCheckStatusInfo
        {
            public string customerUsername;
        }

        public class WebPurchasePlanInfo
        {
            public string customerUsername;
            public string plan;
            public string note;
        }

        /// <summary>
        /// Every call here goes through this, so the success rule lives in one place. Anything
        /// thrown inside becomes an Error with what in its message.
        /// </summary>
        static IntegrationRetObject Execute(RestClient client, RestRequest request, string what)
        {
            try
            {
                IRestResponse response = client.Execute(request);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + ": " + (int)response.StatusCode + " " + response.Content, "WhatsApp_");
                // Transport failures end here; any HTTP status that came with a response goes on.
                if (response.ResponseStatus != ResponseStatus.Completed)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "WhatsApp " + what + ": " + response.ErrorMessage);
                JObject reply = null;
                // A body that is not a JSON object is kept as plain text: reply stays null and
                // success rests on the status code alone.
                try
                {
                    reply = string.IsNullOrWhiteSpace(response.Content) ? null : JObject.Parse(response.Content);
                }
                catch (JsonException)
                {
                }
                // Status 200 with {"success":false,"message":"no credit"} is refused. Status 200
                // with no success field, or with a body that is not JSON, is accepted. Any status
                // of 400 or above is refused whatever the body says.
                bool refused = (int)response.StatusCode >= 400 || (reply != null && reply["success"] != null && !IntegrationConvert.ToBool(reply["success"].ToString()));
                if (refused)
                {
                    // The reason prefers message, then error, then the whole JSON; without JSON it
                    // is the raw body.
                    string reason = reply == null ? response.Content : IntegrationConvert.ToString(reply["message"] ?? reply["error"] ?? reply);
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "WhatsApp " + what + ": " + reason);
                }
                // The message field, if any, becomes Message, and JsonDataTable keeps the whole
                // body for callers that narrow it.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, reply == null ? "" : IntegrationConvert.ToString(reply["message"])) { JsonDataTable = response.Content };
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, what, "WhatsApp_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "WhatsApp " + what + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Sends a text, with the attachment files that exist, through the sender account.
        /// </summary>
        public static IntegrationRetObject SendWhatsAppMessage(RequestInfo info)
        {
            if (info == null || string.IsNullOrWhiteSpace(info.url))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: url");
            // Only digits are kept: "(012) 345-6789" becomes "0123456789", which has ten digits
            // and so gets 91 in front. Eleven or more digits are sent unchanged.
            string phone = new string((info.phone_no ?? "").Where(char.IsDigit).ToArray());
            if (phone.Length < 10)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid phone no: " + info.phone_no);
            // A ten digit number is an Indian mobile number.
            if (phone.Length == 10)
                phone = "91" + phone;
            RestClient client = new RestClient(info.url);
            RestRequest request = new RestRequest(Method.POST);
            // This forces a multipart form even with no files, so the fields arrive in the same
            // encoding either way.
            request.AlwaysMultipartFormData = true;
            request.AddParameter("username", info.user_name ?? "");
            request.AddParameter("password", info.password ?? "");
            request.AddParameter("receiverMobileNo", phone);
            request.AddParameter("message", info.message ?? "");
            foreach (string path in info.attachment_paths ?? new List<string>())
            {
                // Every file goes under the same field name, file.
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    request.AddFile("file", path);
            }
            return Execute(client, request, "Send Message");
        }

        /// <summary>
        /// Sends a campaign's template message to info.destination through the operator at url
        /// (OperatorURL when url is blank).
        /// </summary>
        public static IntegrationRetObject MyOperator(string url, MyOperatorInfo info)
        {
            if (info == null || string.IsNullOrWhiteSpace(info.destination))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: destination");
            // Null strings are sent as empty strings, so every key listed here is always present.
            JObject body = new JObject
            {
                { "apiKey", info.apiKey ?? "" }, { "campaignName", info.campaignName ?? "" }, { "destination", info.destination },
                { "userName", info.userName ?? "" }, { "source", info.source ?? "" },
                { "templateParams", new JArray((info.templateParams ?? new List<string>()).Select(p => (object)(p ?? ""))) },
                { "tags", new JArray((info.tags ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => (object)t.Trim())) }
            };
            // Attributes are sent as {"attributes": {attribute_name: attributes}}, and only when a
            // name is given.
            if (!string.IsNullOrWhiteSpace(info.attribute_name))
                body["attributes"] = new JObject { { info.attribute_name, info.attributes ?? "" } };
            // Media goes only with a url. A missing filename falls back to the url's last segment,
            // so ".../docs/bill.pdf" gives "bill.pdf".
            if (info.media != null && !string.IsNullOrWhiteSpace(info.media.url))
                body["media"] = new JObject { { "url", info.media.url }, { "filename", info.media.filename ?? Path.GetFileName(info.media.url) } };
            RestClient client = new RestClient(string.IsNullOrWhiteSpace(url) ? OperatorURL : url);
            RestRequest request = new RestRequest(Method.POST);
            request.AddParameter("application/json", body.ToString(Formatting.None), ParameterType.RequestBody);
            return Execute(client, request, "Campaign " + info.campaignName);
        }

        /// <summary>
        /// info is not checked here; JsonConvert writes a null one as the JSON null and it is still
        /// posted.
        /// </summary>
        static IntegrationRetObject PostWeb(string path, object info, string what)
        {
            RestClient client = new RestClient(WebURL);
            RestRequest request = new RestRequest(path, Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(info), ParameterType.RequestBody);
            return Execute(client, request, what);
        }

        /// <summary>
        /// Opens a sender account; JsonDataTable carries the account (id, username, roles with
        /// activeUpto, channelIds).
        /// </summary>
        public static IntegrationRetObject WebRegister(WebRegisterInfo info)
        {
            // Only the password is required before posting.
            if (info == null || string.IsNullOrWhiteSpace(info.password))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: password");
            return PostWeb("/api/customer/register", info, "Register");
        }

        /// <summary>
        /// Starts linking a mobile to the account's channel; JsonDataTable carries the code the
        /// mobile scans, or is empty when a mobile is already linked.
        /// </summary>
        public static IntegrationRetObject MobileLinkage(WebMobileLinkageInfo info)
        {
            IntegrationRetObject ret = PostWeb("/api/customer/channel/link", info, "Mobile Linkage");
            if (ret.ReturnCode == IntegrationReturnCode.Ok)
            {
                // The body is read again because Execute stored it raw. A body whose top level is
                // not an object yields an empty JsonDataTable.
                JObject reply = JsonConvert.DeserializeObject(ret.JsonDataTable) as JObject;
                ret.JsonDataTable = reply == null ? "" : IntegrationConvert.ToString(reply["qr_code"]);
            }
            return ret;
        }

        /// <summary>
        /// JsonDataTable carries the account's state (active, linked, its validity).
        /// </summary>
        public static IntegrationRetObject CheckStatus(WebCheckStatusInfo info)
        {
            IntegrationRetObject ret = PostWeb("/api/customer/status", info, "Status");
            if (ret.ReturnCode == IntegrationReturnCode.Ok)
            {
                JObject reply = JsonConvert.DeserializeObject(ret.JsonDataTable) as JObject;
                // When status is absent, the whole body stays in JsonDataTable, unlike
                // MobileLinkage, which always replaces it.
                if (reply != null && reply["status"] != null)
                    ret.JsonDataTable = IntegrationConvert.ToString(reply["status"]);
            }
            return ret;
        }

        public static IntegrationRetObject PurchasePlan(WebPurchasePlanInfo info)
        {
            // Only the username is required before posting.
            if (info == null || string.IsNullOrWhiteSpace(info.customerUsername))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: customerUsername");
            return PostWeb("/api/customer/plan", info, "Purchase Plan");
        }
    }
}
