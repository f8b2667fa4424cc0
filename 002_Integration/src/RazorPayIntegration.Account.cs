/*
 * Builds a Razorpay account-creation request from an AccountsDetail, posts it, and returns an
 * IntegrationRetObject holding either the new account id or an error message. The request JSON is
 * built through dynamic JObject properties, serialized without indentation and sent through
 * postData. The reply is then parsed and must report status "created" before its id is returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Integration
{
    public static partial class RazorPayIntegration
    {
        /// <summary>
        /// On success the account id is the result's message text; every failure path returns
        /// IntegrationReturnCode.Error with explanatory text.
        /// </summary>
        public static IntegrationRetObject CreateAccount(AccountsDetail info)
        {

            dynamic root = new JObject();
            root.email = info.email;
            root.phone = info.phone;
            root.legal_business_name = info.legal_business_name;
            // The customer-facing name is filled from the legal business name, so both fields
            // always carry the same value.
            root.customer_facing_business_name = info.legal_business_name;
            root.business_type = info.business_type;
            // reference_id is always sent as an empty string.
            root.reference_id = "";

            root.profile = new JObject();
            root.profile.category = info.category;
            root.profile.subcategory = info.subcategory;
            root.profile.addresses = new JObject();
            root.profile.addresses.registered = new JObject();
            root.profile.addresses.registered.street1 = info.street1;
            root.profile.addresses.registered.street2 = info.street2;
            root.profile.addresses.registered.city = info.city;
            root.profile.addresses.registered.state = info.state;
            root.profile.addresses.registered.postal_code = info.postal_code;
            root.profile.addresses.registered.country = info.country;

            // The operation address copies the same input fields as the registered address, so the
            // two addresses are identical.
            root.profile.addresses.operation = new JObject();
            root.profile.addresses.operation.street1 = info.street1;
            root.profile.addresses.operation.street2 = info.street2;
            root.profile.addresses.operation.city = info.city;
            root.profile.addresses.operation.state = info.state;
            root.profile.addresses.operation.postal_code = info.postal_code;
            root.profile.addresses.operation.country = info.country;
            root.profile.description = info.description;

            // The legal_info block is added whenever pan is not exactly "", so a null pan also
            // adds it.
            if (info.pan != "")
            {
                root.legal_info = new JObject();
                root.legal_info.pan = info.pan;
                root.legal_info.gst = info.gst;
                root.legal_info.cin = info.cin;
            }

            string jsonData = root.ToString(Formatting.None);
            string retResult = postData(url_type.CreateAccount,jsonData, "", "", "", "");
            if (string.IsNullOrWhiteSpace(retResult))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Create Account");
            }




            // A null result counts as an unreadable reply, which is logged and echoed back in the
            // error text.
            dynamic retObject = IntegrationConvert.JsonToDynamicObject(retResult);
            if (retObject == null)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Create Account Failure : " + retResult, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + retResult);
            }

            // Any status other than "created" is a failure, reported from errors first, then
            // description, then the raw reply.
            if (retObject.status != "created")
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Create Account Failure : " + retResult, "");

                if (retObject.errors != null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + retObject.errors);
                else if (retObject.description != null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + retObject.description);
                else
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + retResult);
            }

            return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ToString(retObject.id));



        }
    }
}
