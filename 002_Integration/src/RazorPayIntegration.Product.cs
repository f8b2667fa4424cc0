/*
 * Registers a product under a given account through the shared postData helper and returns either
 * the product id or an error. It builds a one-field JSON body, posts it and parses the reply. A
 * blank, unparseable or id-less reply becomes an Error result, and the last two are logged.
 */
using System.Linq;
using System.Reflection;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Web.Security;
using System.Xml.Serialization;
using RestSharp;


namespace Integration
{
    public static partial class RazorPayIntegration
    {
        /// <summary>
        /// On success it returns Done with the product id as the message. Every failure returns
        /// Error.
        /// </summary>
        public static IntegrationRetObject AddProduct(string product_name, string account_id)
        {
            dynamic data = new Newtonsoft.Json.Linq.JObject();
            data.product_name = product_name;

            string inputJSON = data.ToString(Formatting.None);

            string result = postData(url_type.AddProduct, inputJSON, account_id, "", "", "");  //AddProduct

            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Add Product");

            // In case of errors
            dynamic resultJSON = IntegrationConvert.JsonToDynamicObject(result);

            // Null here means the reply text could not be parsed as JSON.
            if (resultJSON == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Add Product Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }

            // A reply without an id counts as a failure. Its description is returned if present,
            // otherwise the raw reply.
            if (resultJSON.id == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Add Product Failure : " + result, "");

                if (resultJSON.description != null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(resultJSON.description));
                else
                    return new IntegrationRetObject(IntegrationReturnCode.Error, result);
            }

            return new IntegrationRetObject(IntegrationReturnCode.Done, IntegrationConvert.ToString(resultJSON.id));
        }
    }
}
