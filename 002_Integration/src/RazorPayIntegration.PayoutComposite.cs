/*
 * Sends one Razorpay composite payout that creates the contact, the fund account and the payout
 * together, then turns the reply into an IntegrationRetObject. The contact and fund account are
 * nested objects inside the payout JSON, and the fund account takes a bank or card shape depending
 * on the account type. The reply is checked in a fixed order: blank, unparseable, error body,
 * failure reason, then status. Only a reply that passes every check counts as success, and it
 * carries the payout id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web;


namespace Integration
{
    public static partial class RazorPayIntegration
    {
        #region --Payout
        public static IntegrationRetObject PayoutComposite(RazorPayIntegration.ContactDetail contact_info, RazorPayIntegration.FundAccountDetail fund_info, RazorPayIntegration.PayoutDetail pay_info, string apiKey = "", string secretKey = "")
        {
            dynamic tReq = new JObject();
            tReq.account_number = pay_info.account_number;
            // The amount is sent as given and is not multiplied here, so callers must pass paisa
            // already, e.g. 150.00 rupees as 15000.
            tReq.amount = pay_info.amount_in_paisa;//  Paisa Format.   *100
            tReq.currency = pay_info.currency;
            // The enum's name, not its number, goes into the JSON.
            tReq.mode = ((RazorPayIntegration.PayoutMode)pay_info.mode.GetHashCode()).ToString();
            // Underscores in the enum name become spaces in the purpose text Razorpay receives.
            tReq.purpose = ((RazorPayIntegration.PayoutPurpose)pay_info.purpose.GetHashCode()).ToString().Replace("_", " ");
            // Asks Razorpay to queue the payout when the balance is short rather than fail it
            // outright.
            tReq.queue_if_low_balance = true;
            tReq.reference_id = pay_info.reference_id;
            tReq.narration = pay_info.narration;
            tReq.contact = new JObject();
            tReq.contact.name = contact_info.name;
            tReq.contact.email = contact_info.email;
            tReq.contact.contact = contact_info.phone;
            tReq.contact.type = ((RazorPayIntegration.ContactType)contact_info.type.GetHashCode()).ToString();
            tReq.contact.reference_id = contact_info.reference_id;
            tReq.fund_account = new JObject();
            // Zero selects a bank account; any other account type is sent as a card, with
            // account_no as the card number.
            if ((int)fund_info.account_type == 0)
            {//Bank Account
                tReq.fund_account.account_type = "bank_account";
                tReq.fund_account.bank_account = new JObject();
                tReq.fund_account.bank_account.name = fund_info.name;
                tReq.fund_account.bank_account.ifsc = fund_info.ifsc;
                tReq.fund_account.bank_account.account_number = fund_info.account_no;
            }
            else
            {// Card
                tReq.fund_account.account_type = "card";
                tReq.fund_account.card = new JObject();
                tReq.fund_account.card.name = fund_info.name;
                tReq.fund_account.card.number = fund_info.account_no;
            }

            string req = tReq.ToString(Formatting.None);
            // The two empty arguments are left blank for this call; the keys are passed through to
            // postData unchanged.
            string payout_response_str = RazorPayIntegration.postData(url_type.PayoutCompositeAPI, req, "", "", apiKey, secretKey);

            if (string.IsNullOrWhiteSpace(payout_response_str))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Payout");

            dynamic apiStripeResponseObj = IntegrationConvert.JsonToDynamicObject(payout_response_str);

            #region --Not a valid response
            if (apiStripeResponseObj == null)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + payout_response_str, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + payout_response_str);
            }
            #endregion

            // A refusal comes back as Razorpay's error (code, description) with no id, as for a stakeholder.
            if (apiStripeResponseObj.id == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + IntegrationConvert.ToString(apiStripeResponseObj.description));
            // A reply can carry an id and still report a failure reason, so this check comes after
            // the id check.
            if (string.IsNullOrWhiteSpace(IntegrationConvert.ToString(apiStripeResponseObj.failure_reason)) == false)//  It has failed
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + apiStripeResponseObj.failure_reason, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + apiStripeResponseObj.failure_reason);
            }

            string status = IntegrationConvert.ToString(apiStripeResponseObj.status);
            // Only these two statuses fail here; any other status, such as queued or processing,
            // falls through to success.
            if (status == "rejected" || status == "cancelled")
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure Status: " + apiStripeResponseObj.status, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: Status: " + apiStripeResponseObj.status);
            }
            // The payout id is returned as the result's message text.
            return new IntegrationRetObject(IntegrationReturnCode.Success, apiStripeResponseObj.id);
        }
        #endregion
    }
}
