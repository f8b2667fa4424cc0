/*
 * Builds a Razorpay payment-link request from bill and customer details, posts it with the
 * merchant's key and secret, and maps the JSON reply to an IntegrationRetObject. On success the
 * message holds the short link and the extra fields hold the link id and the echoed reference id.
 * Blank, unparsable or id-less replies return errors.
 */
using System;
using System.Reflection;
using static Integration.PayTMIntegration;
using RestSharp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Integration
{
    public static partial class RazorPayIntegration
    {
        public static IntegrationRetObject GeneratePaymentLink(string abid,string apiKey,string secretKey,LinkGenerationInput info)
        {
            dynamic req = new JObject();
            // Scales the amount to hundredths as a whole number, e.g. 250.75 becomes 25075.
            req.amount = Math.Round(info.amount * 100, 0);
            req.description = info.linkName;
            // Carries abid in the query string of the GET callback.
            req.callback_url = m_RazorPayCallback + "ABDataService.SVC/RazorPayPaymentLinkPaidCallBack?abid=" + abid;
            req.callback_method = "get";
            req.reference_id = info.bill_id;
            req.customer = new JObject();
            req.customer.name = info.customer_name;
            req.customer.contact = info.customer_mobile;
            req.customer.email = info.customer_email;
            req.notify = new JObject();
            // SMS is requested only for mobiles of at least 10 characters and email only for a
            // non-empty address, so customer_mobile must not be null.
            req.notify.sms = (info.customer_mobile.Length >= 10);
            req.notify.email = (info.customer_email != "");

            string jsonReq = req.ToString(Formatting.None);
            string jsonStr = postData(url_type.GeneratePaymentLink, jsonReq, "", "", apiKey, secretKey);
            if (string.IsNullOrWhiteSpace(jsonStr))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Create Account" + jsonStr);
            }
            dynamic jsonObj = IntegrationConvert.JsonToDynamicObject(jsonStr);
            if (jsonObj == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Create Payment Link Failure : " + jsonStr, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + jsonStr);
            }
            else
            {
                // Only a reply carrying an id counts as a created link.
                if (jsonObj.id != null)
                {
                    IntegrationRetObject integrationRetObject = new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ToString(jsonObj.short_url));
                    integrationRetObject.JsonDataTable = IntegrationConvert.ToString(jsonObj.id);
                    // reference_id echoes info.bill_id, letting callers match the link to its
                    // bill.
                    integrationRetObject.JsonDataTableExtn = IntegrationConvert.ToString(jsonObj.reference_id);
                    return integrationRetObject;
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Generate Link" + jsonStr);
                }
            }
        }
    }
}
