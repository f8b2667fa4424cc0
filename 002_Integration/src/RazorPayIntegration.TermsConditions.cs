/*
 * Wraps two Razorpay terms-and-conditions calls for one account: reading the current terms and
 * posting an accept or decline decision. Both methods send through postData with a url_type
 * selector and the account id, parse the reply with IntegrationConvert.JsonToDynamicObject, and
 * map the outcome to an IntegrationRetObject. Each treats a blank reply, an unparseable reply or a
 * status other than "active" as an error, logging the last two through ABLogger. The fetch returns
 * the terms fields as JSON, while the action only confirms that the echoed accepted flag matches
 * the one sent.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Net.Http;

namespace Integration
{
    /// <summary>
    /// RazorPay Integration
    /// </summary>
    public static partial class RazorPayIntegration
    {
        #region Fetch Term & Condition
        public static IntegrationRetObject FetchTermCondition(string account_id)
        {
            // The fetch sends an empty body; only the url type and account id select what is
            // returned.
            var response1 = postData(url_type.FetchTermCondition, "", account_id);


            // Whitespace-only replies count as blank and return an error without logging.
            if (string.IsNullOrWhiteSpace(response1))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Fetch Term & Condition");
            }
            else
            { // response is not blank
                dynamic data = IntegrationConvert.JsonToDynamicObject(response1);

                // A null result means the reply could not be parsed; the raw reply goes into both
                // the log entry and the returned message.
                if (data == null)
                {
                    ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Fetch Term & Condition Failure : " + response1, "");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response1);
                }
                else
                {
                    /***
                     * Check account is active or not
                     */
                    if (data.status != "active")
                    {
                        // Any status other than exactly "active" rejects the reply before the
                        // content fields are read.
                        ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Term & Condition Action, Account not active", "");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Razorpay Term & Condition Action, Account not active");
                    }
                    var termsDetail = new FetchTermConditionDetail();
                    var ret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    
                    // The three text fields come from the nested content object and are cast to
                    // string, while accepted is assigned from the dynamic value without a cast.
                    termsDetail.terms = (string)data.content.terms;
                    termsDetail.privacy = (string)data.content.privacy;
                    termsDetail.agreement = (string)data.content.agreement;
                    termsDetail.accepted = data.content.accepted;
                    // The caller receives the terms as serialized JSON in JsonDataTable, with an
                    // empty message.
                    ret.JsonDataTable = IntegrationConvert.ClassToJson(termsDetail);
                    return ret;
                }
            }
        }
        #endregion

        #region RazorpayTermConditionAction

        public static IntegrationRetObject RazorpayTermConditionAction(string account_id, bool accepted)
        {
            // With compact formatting, the body serializes as {"accepted":true} or
            // {"accepted":false}.
            var requestBody = new Newtonsoft.Json.Linq.JObject();
            requestBody["accepted"] = accepted;
            var response1 = postData(url_type.AcceptTermCondition, requestBody.ToString(Newtonsoft.Json.Formatting.None), account_id);


            if (string.IsNullOrWhiteSpace(response1))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Term & Condition Action");
            }
            else
            { // response is not blank
                dynamic data = IntegrationConvert.JsonToDynamicObject(response1);

                if (data == null)
                {
                    ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Term & Condition Action Failure : " + response1, "");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response1);
                }
                else
                {
                    /***
                     * Check account is active or not
                     */
                    if (data.status != "active")
                    {
                        ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Term & Condition Action, Account not active", "");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Razorpay Term & Condition Action, Account not active");
                    }
                    /***
                     * Check Response is Same as accepted
                     */
                    if (data.accepted != accepted)
                    {
                        // If the echoed flag differs from the sent one, for example true sent and
                        // false returned, the call is treated as a failure.
                        ABLogger.LogException(MethodInfo.GetCurrentMethod(), null,  "Razorpay Term & Condition Action Failure : " + response1, "");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response1);
                    }
                }
            }
            // This is reached only when every check passes, and no data is attached.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
        }
        #endregion
    }

}
