/*
 * Builds JSON request bodies for three bank calls, sends each through postData with an endpoint
 * name, and wraps the reply in an IntegrationRetObject. Every method follows the same path: fill a
 * dynamic JObject, serialize it without indentation, post it, then turn a reply starting with
 * "POSTERROR:" into an Error and any other reply into Ok with the raw text in JsonDataTable.
 */
using System;

using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI { 
        
        
             public static partial class InstaOD
             {
                /// <summary>
                /// Returns Ok whenever the bank answers, with the bank's reply copied into
                /// JsonDataTable; callers must read that JSON to learn the actual outcome. A failed
                /// request (postData's "POSTERROR:" text) is an Error.
                /// </summary>
                public static IntegrationRetObject OfferFetch(FetchOfferInput input)
                {                    

                    dynamic data = new JObject();
                    data.URN = input.urn;
                    data.mobileNo = input.mobile_no;
                    // OTP is not requested, yet transactionIdentifier and OTP are still set to
                    // empty strings so that both keys appear in the posted body.
                    data.isOTPRequired = "N";
                    data.productCD = "BLG-OLP";
                    data.transactionIdentifier = "";
                    data.OTP = "";

                    // Formatting.None gives compact single-line JSON; the second argument selects
                    // the endpoint.
                    String jsonResult = postData(data.ToString(Formatting.None),"AcctDiscover/OfferFetch");
                    if (jsonResult.StartsWith("POSTERROR:"))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, jsonResult);
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                    {
                        JsonDataTable = jsonResult
                    };
                }
                /// <summary>
                /// Posts to the same "IMSL" endpoint as GuestLogin, so only the body's keys tell
                /// the two requests apart. As in OfferFetch, Ok means only that a reply arrived.
                /// </summary>
                public static IntegrationRetObject FetchOfferLink(String account_no)
                {
                    dynamic data = new JObject();
                    data.account = account_no;
                    data.sourceFlag = "Y";
                    

                    String jsonResult = postData(data.ToString(Formatting.None), "IMSL");
                    if (jsonResult.StartsWith("POSTERROR:"))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, jsonResult);
                    // The message stays empty; callers must parse JsonDataTable to learn the
                    // result.
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                    {
                        JsonDataTable = jsonResult
                    };
                }

                /// <summary>
                /// The four arguments go into the body exactly as given, with no checks for empty
                /// values.
                /// </summary>
                public static IntegrationRetObject GuestLogin(String user_id,String password,String customer_id,String customer_code)
                {
                    dynamic data = new JObject();                   

                    data.UserId = user_id;
                    data.Password = password;
                    data.CustomerId = customer_id;
                    data.CustomerCode = customer_code;

                    String jsonResult = postData(data.ToString(Formatting.None), "IMSL");
                    if (jsonResult.StartsWith("POSTERROR:"))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, jsonResult);
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                    {
                        JsonDataTable = jsonResult
                    };
                }
            }
       }

    }
}
