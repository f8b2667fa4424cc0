/*
 * Builds a Razorpay payout request from a PayoutDetail, posts it through postData, and turns the
 * JSON reply into an IntegrationRetObject carrying either the payout id or an error text. The
 * reply is checked in order: blank, no id, a failure_reason, then a rejected or cancelled status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Integration
{
    public static partial class RazorPayIntegration
    {
        public static IntegrationRetObject Payout(PayoutDetail info)
        {
            dynamic obj = new JObject();
            obj.account_number = info.account_number;
            obj.fund_account_id = info.fund_account_id;
            obj.amount = info.amount_in_paisa;
            obj.currency = info.currency;
            // The mode is sent as the name of the PayoutMode member whose value equals the hash
            // code of info.mode.
            obj.mode = ((PayoutMode)info.mode.GetHashCode()).ToString();
            // Underscores in the purpose member's name become spaces, so a name like a_b is sent
            // as "a b".
            obj.purpose = ((PayoutPurpose)info.purpose.GetHashCode()).ToString().Replace("_"," ");
            obj.queue_if_low_balance = true;
            obj.reference_id = info.reference_id;
            obj.narration = info.narration;

            // Formatting.None serialises the request as compact single-line JSON.
            string body = ((string)obj.ToString(Formatting.None));



            string rr = postData(url_type.PayoutAPI, body, "", "", "", "");
            if (String.IsNullOrWhiteSpace(rr))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Payout");
            }
            dynamic jo = (IntegrationConvert.JsonToDynamicObject(rr));
            // A refusal (postData gives the error's own text) is no payout: it has no id.
            if (jo == null || IntegrationConvert.ToString(jo.id) == "")
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + rr, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + rr);
            }
            // A reply that has an id still fails if it names a failure_reason.
            if (!String.IsNullOrWhiteSpace((IntegrationConvert.ToString(jo.failure_reason))))
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + jo.failure_reason, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jo.failure_reason);
            }
            // Any status other than these two, such as queued, counts as success.
            if (IntegrationConvert.ToString(jo.status) == "rejected" || IntegrationConvert.ToString(jo.status) == "cancelled")
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure Status: " + jo.status, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: Status: " + jo.status);
            }

            // On success, the message slot carries the payout id.
            return new IntegrationRetObject(IntegrationReturnCode.Success, jo.id);

        }
    }

}
