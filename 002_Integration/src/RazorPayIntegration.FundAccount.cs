/*
 * Builds a Razorpay fund-account request from a FundAccountDetail, posts it as compact JSON
 * through postData, and wraps the reply in an IntegrationRetObject. A reply counts as success only
 * when it parses and has a non-empty id; blank, unparseable or id-less replies become Error
 * results.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Integration
{
    public static partial class RazorPayIntegration
    {
        public static IntegrationRetObject CreateFundAccount(FundAccountDetail info)
        {
           dynamic jsonobj = new JObject();
            jsonobj.contact_id = info.contact_id;

            // Any account_type other than bank_account falls to the card branch, so account_no
            // carries either a bank account number or a card number.
            if (info.account_type == FundAccountType.bank_account)
            {
                jsonobj.account_type = "bank_account";
                jsonobj.bank_account = new JObject();
                jsonobj.bank_account.name = info.name;
                jsonobj.bank_account.ifsc = info.ifsc;
                jsonobj.bank_account.account_number = info.account_no;
            }
            else
            {
                jsonobj.account_type = "card";
                jsonobj.card = new JObject();
                jsonobj.card.name = info.name;
                jsonobj.card.number = info.account_no;
            }

            string requestJson = Convert.ToString(jsonobj.ToString(Newtonsoft.Json.Formatting.None));
            string retVal = postData(url_type.CreateFundAccount, requestJson, "", "", "", "");
            
            // A blank reply is returned as Error before any parsing, and is not logged.
            if (String.IsNullOrWhiteSpace(retVal))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Create Contact");
            }

            dynamic json_rpaycontact = IntegrationConvert.JsonToDynamicObject(retVal);

            // Unparseable and id-less replies are both logged with the raw reply text before
            // returning Error.
            if (json_rpaycontact == null)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Create Contact Failure : " + retVal, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + retVal);
            }
            else if (IntegrationConvert.ToString(json_rpaycontact.id) == "")
            {

                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Create Contact Failure : " + retVal, "");
                // Without an id the reply is read as an error body, and its errors member is
                // appended to the message.
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + json_rpaycontact.errors);
            }
            else
            {
                // The new fund account's id is returned as the message of a Success result.
                return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ToString(json_rpaycontact.id));
            }
        }
    }
}
