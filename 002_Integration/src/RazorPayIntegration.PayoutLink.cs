/*
 * Builds a Razorpay payout link request from a PayoutLinkDetail, posts it as compact JSON through
 * postData, and turns the reply into an IntegrationRetObject. A blank or unparsable reply, a reply
 * without an id, a non-blank failure_reason, or a rejected or cancelled status becomes Error;
 * otherwise Done carries the returned id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Reflection;

namespace Integration
{
	public static partial class RazorPayIntegration
	{
public static IntegrationRetObject PayoutLink(PayoutLinkDetail info, string apiKey = "", string secretKey = "")
		{
			
			dynamic request = new JObject();
			{
				request.account_number = info.account_number;


				dynamic contact = new JObject();
				request.contact = contact;
				{
					contact.name = info.contact.name;
					contact.email = info.contact.email;
					contact.contact = info.contact.phone;
					contact.type = ((ContactType)info.contact.type.GetHashCode()).ToString();
				}

				request.amount = info.amount_in_paisa;
				request.currency = info.currency;
				// The enum member name is sent with underscores turned into spaces, so a member
				// named a_b goes out as "a b".
				request.purpose = ((PayoutPurpose)info.purpose.GetHashCode()).ToString().Replace("_", " ");
				request.description = info.description;
				request.receipt = info.receipt_no;

				// SMS and email notices are requested only when the matching contact field is
				// non-blank; whitespace-only counts as blank.
				if(!string.IsNullOrWhiteSpace(info.contact.phone))
					request.send_sms = true;
				else
					request.send_sms = false;

				if (!string.IsNullOrWhiteSpace(info.contact.email))
					request.send_email = true;
				else
					request.send_email = false;
			}


			// Formatting.None gives single-line JSON with no indentation for the POST body.
			string strParam = request.ToString(Formatting.None);

			// The keys are passed through unchanged and are empty when the caller omits them.
			var response = postData(url_type.PayoutLink, strParam, "", "", apiKey, secretKey);

			if (string.IsNullOrWhiteSpace(response))
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Payout");

			var responseObj = IntegrationConvert.JsonToDynamicObject(response);

			// A null result means the reply text could not be turned into an object, so the raw
			// reply is logged and echoed back.
			if (responseObj == null)
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + response);
				return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response);
			}

			// A refusal comes back as Razorpay's error (code, description) with no id, as for a stakeholder.
			if (responseObj.id == null)
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + IntegrationConvert.ToString(responseObj.description));
			// failure_reason is checked before status, so a non-blank reason is an Error whatever
			// the status says.
			if (!string.IsNullOrWhiteSpace(IntegrationConvert.ToString(responseObj.failure_reason)))
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure : " + responseObj.failure_reason);
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + responseObj.failure_reason);
			}

			var status = IntegrationConvert.ToString(responseObj.status);

			// Only these two status strings count as failures; any other status falls through to
			// Done.
			if (status == "rejected" || status == "cancelled")
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Payout Failure Status: " + responseObj.status);
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: Status: " + responseObj.status);
			}

			return new IntegrationRetObject(IntegrationReturnCode.Done, responseObj.id);
		}
	}
}
