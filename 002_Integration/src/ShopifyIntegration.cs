/*
 * Connects a shop to Shopify through the OAuth flow and then pulls its orders over the Admin REST
 * API. Each method that needs credentials first calls getClientID with the shop name. That call
 * fills two thread-static fields with the key and secret for that shop, and the method then reads
 * them, so getClientID must run on the same thread before the fields are used. AuthorizeShop
 * requests the authorize page, IsValidCallback checks the signature on the redirect that comes
 * back, GetAuthToken exchanges the returned code for an access token, and DownloadOrder uses that
 * token with the key to fetch orders in a date range. GetDate turns a store date string into the
 * program's own date text.
 */
using System;
using System.Web;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using System.IO.Compression;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace Integration
{
    /// <summary>
    /// A static class whose credential fields are marked ThreadStatic, so each thread sees only the
    /// pair that its own most recent getClientID call stored.
    /// </summary>
    public static class ShopifyIntegration
    {
        //---------------------------------------------------------
        #region ***Store client id and api secreat

        [ThreadStatic]
        private static string m_client_id_apikey = "";
        /// <summary>
        /// Holds the secret paired with the key above. IsValidCallback uses it as the HMAC key, and
        /// GetAuthToken sends it as client_secret.
        /// </summary>
        [ThreadStatic]
        private static string m_client_id_apiSecrete = "";

        /// <summary>
        /// Picks the credential pair by exact, ordinal, case-sensitive comparison with the shop
        /// name. The chain is tested top to bottom and the first matching branch wins. A name that
        /// matches no branch keeps the default pair, so the fields never carry over the pair of a
        /// shop handled earlier on the same thread.
        /// </summary>
        private static void getClientID(string shop_name)
        {
            // The defaults are assigned before any comparison, so an unknown shop name, an empty
            // string or null still leaves a value in both fields.
            m_client_id_apikey = "DEFAULT_API_KEY";
            m_client_id_apiSecrete = "DEFAULT_API_SECRET";
            if (shop_name == "shop01.example")
            {
                m_client_id_apikey = "SHOP01_API_KEY";
                m_client_id_apiSecrete = "SHOP01_API_SECRET";
            }
            else if (shop_name == "shop02.example")
            {
                m_client_id_apikey = "SHOP02_API_KEY";
                m_client_id_apiSecrete = "SHOP02_API_SECRET";
            }
            else if (shop_name == "shop03.example")
            {
                m_client_id_apikey = "SHOP03_API_KEY";
                m_client_id_apiSecrete = "SHOP03_API_SECRET";
            }
            else if (shop_name == "Shop04.example" || shop_name == "shop04.example")
            {
                // Both the capitalised and the lower-case spelling lead here, because the
                // comparisons do not ignore case and any other spelling would fall back to the
                // defaults.
                m_client_id_apikey = "SHOP04_API_KEY";
                m_client_id_apiSecrete = "SHOP04_API_SECRET";
            }
            else if (shop_name == "shop05.example")
            {
                m_client_id_apikey = "SHOP05_API_KEY";
                m_client_id_apiSecrete = "SHOP05_API_SECRET";
            }
            else if (shop_name == "shop06.example")
            {
                m_client_id_apikey = "SHOP06_API_KEY";
                m_client_id_apiSecrete = "SHOP06_API_SECRET";
            }
            else if (shop_name == "shop07.example")
            {
                m_client_id_apikey = "SHOP07_API_KEY";
                m_client_id_apiSecrete = "SHOP07_API_SECRET";
            }
            else if (shop_name == "shop08.example")
            {
                m_client_id_apikey = "SHOP08_API_KEY";
                m_client_id_apiSecrete = "SHOP08_API_SECRET";
            }
            else if (shop_name == "shop09.example")
            {
                m_client_id_apikey = "SHOP09_API_KEY";
                m_client_id_apiSecrete = "SHOP09_API_SECRET";
            }
            else if (shop_name == "shop10.example")
            {
                m_client_id_apikey = "SHOP10_API_KEY";
                m_client_id_apiSecrete = "SHOP10_API_SECRET";
            }
            else if (shop_name == "shop11.example")
            {
                m_client_id_apikey = "SHOP11_API_KEY";
                m_client_id_apiSecrete = "SHOP11_API_SECRET";
            }
            else if (shop_name == "shop12.example")
            {
                m_client_id_apikey = "SHOP12_API_KEY";
                m_client_id_apiSecrete = "SHOP12_API_SECRET";
            }
            else if (shop_name == "shop13.example")
            {
                m_client_id_apikey = "SHOP13_API_KEY";
                m_client_id_apiSecrete = "SHOP13_API_SECRET";
            }
            else if (shop_name == "shop14.example")
            {
                m_client_id_apikey = "SHOP14_API_KEY";
                m_client_id_apiSecrete = "SHOP14_API_SECRET";
            }
            else if (shop_name == "shop15.example")
            {
                m_client_id_apikey = "SHOP15_API_KEY";
                m_client_id_apiSecrete = "SHOP15_API_SECRET";
            }
            else if (shop_name == "shop16.example")
            {
                m_client_id_apikey = "SHOP16_API_KEY";
                m_client_id_apiSecrete = "SHOP16_API_SECRET";
            }
            else if (shop_name == "shop17.example")
            {
                m_client_id_apikey = "SHOP17_API_KEY";
                m_client_id_apiSecrete = "SHOP17_API_SECRET";
            }
            else if (shop_name == "shop18.example")
            {
                m_client_id_apikey = "SHOP18_API_KEY";
                m_client_id_apiSecrete = "SHOP18_API_SECRET";
            }
            else if (shop_name == "shop19.example")
            {
                m_client_id_apikey = "SHOP19_API_KEY";
                m_client_id_apiSecrete = "SHOP19_API_SECRET";
            }
            else if (shop_name == "shop20.example")
            {
                m_client_id_apikey = "SHOP20_API_KEY";
                m_client_id_apiSecrete = "SHOP20_API_SECRET";
            }
            else if (shop_name == "shop21.example")
            {
                m_client_id_apikey = "SHOP21_API_KEY";
                m_client_id_apiSecrete = "SHOP21_API_SECRET";
            }
            else if (shop_name == "shop22.example")
            {
                m_client_id_apikey = "SHOP22_API_KEY";
                m_client_id_apiSecrete = "SHOP22_API_SECRET";
            }
            else if (shop_name == "shop23.example")
            {
                m_client_id_apikey = "SHOP23_API_KEY";
                m_client_id_apiSecrete = "SHOP23_API_SECRET";
            }
            else if (shop_name == "shop24.example")
            {
                m_client_id_apikey = "SHOP24_API_KEY";
                m_client_id_apiSecrete = "SHOP24_API_SECRET";
            }
            else if (shop_name == "shop25.example")
            {
                m_client_id_apikey = "SHOP25_API_KEY";
                m_client_id_apiSecrete = "SHOP25_API_SECRET";
            }
            else if (shop_name == "shop26.example")
            {
                m_client_id_apikey = "SHOP26_API_KEY";
                m_client_id_apiSecrete = "SHOP26_API_SECRET";
            }
            else if (shop_name == "shop27.example")
            {
                m_client_id_apikey = "SHOP27_API_KEY";
                m_client_id_apiSecrete = "SHOP27_API_SECRET";
            }
            else if (shop_name == "shop28.example")
            {
                m_client_id_apikey = "SHOP28_API_KEY";
                m_client_id_apiSecrete = "SHOP28_API_SECRET";
            }
            else if (shop_name == "shop29.example")
            {
                m_client_id_apikey = "SHOP29_API_KEY";
                m_client_id_apiSecrete = "SHOP29_API_SECRET";
            }
            else if (shop_name == "shop30.example")
            {
                m_client_id_apikey = "SHOP30_API_KEY";
                m_client_id_apiSecrete = "SHOP30_API_SECRET";
            }
            else if (shop_name == "shop31.example")
            {
                m_client_id_apikey = "SHOP31_API_KEY";
                m_client_id_apiSecrete = "SHOP31_API_SECRET";
            }
            else if (shop_name == "shop32.example")
            {
                m_client_id_apikey = "SHOP32_API_KEY";
                m_client_id_apiSecrete = "SHOP32_API_SECRET";
            }
            else if (shop_name == "shop33.example")
            {
                m_client_id_apikey = "SHOP33_API_KEY";
                m_client_id_apiSecrete = "SHOP33_API_SECRET";
            }
            else if (shop_name == "shop34.example")
            {
                m_client_id_apikey = "SHOP34_API_KEY";
                m_client_id_apiSecrete = "SHOP34_API_SECRET";
            }
            else if (shop_name == "shop35.example")
            {
                m_client_id_apikey = "SHOP35_API_KEY";
                m_client_id_apiSecrete = "SHOP35_API_SECRET";
            }
            else if (shop_name == "shop36.example")
            {
                m_client_id_apikey = "SHOP36_API_KEY";
                m_client_id_apiSecrete = "SHOP36_API_SECRET";
            }
            else if (shop_name == "shop37.example")
            {
                m_client_id_apikey = "SHOP37_API_KEY";
                m_client_id_apiSecrete = "SHOP37_API_SECRET";
            }
            else if (shop_name == "shop38.example")
            {
                m_client_id_apikey = "SHOP38_API_KEY";
                m_client_id_apiSecrete = "SHOP38_API_SECRET";
            }
            else if (shop_name == "shop39.example")
            {
                m_client_id_apikey = "SHOP39_API_KEY";
                m_client_id_apiSecrete = "SHOP39_API_SECRET";
            }
            else if (shop_name == "shop39.example")
            {
                m_client_id_apikey = "SHOP39_API_KEY";
                m_client_id_apiSecrete = "SHOP39_API_SECRET";
            }
            else if (shop_name == "shop40.example")
            {
                m_client_id_apikey = "SHOP40_API_KEY";
                m_client_id_apiSecrete = "SHOP40_API_SECRET";
            }
            else if (shop_name == "shop41.example")
            {
                m_client_id_apikey = "SHOP41_API_KEY";
                m_client_id_apiSecrete = "SHOP41_API_SECRET";
            }
            else if (shop_name == "shop42.example")
            {
                m_client_id_apikey = "SHOP42_API_KEY";
                m_client_id_apiSecrete = "SHOP42_API_SECRET";
            }
            else if (shop_name == "shop43.example")
            {
                m_client_id_apikey = "SHOP43_API_KEY";
                m_client_id_apiSecrete = "SHOP43_API_SECRET";
            }
            else if (shop_name == "shop44.example")
            {
                m_client_id_apikey = "SHOP44_API_KEY";
                m_client_id_apiSecrete = "SHOP44_API_SECRET";
            }
            else if (shop_name == "shop45.example")
            {
                m_client_id_apikey = "SHOP45_API_KEY";
                m_client_id_apiSecrete = "SHOP45_API_SECRET";
            }
            else if (shop_name == "shop46.example")
            {
                m_client_id_apikey = "SHOP46_API_KEY";
                m_client_id_apiSecrete = "SHOP46_API_SECRET";
            }
            else if (shop_name == "shop47.example")
            {
                m_client_id_apikey = "SHOP47_API_KEY";
                m_client_id_apiSecrete = "SHOP47_API_SECRET";
            }
            else if (shop_name == "shop48.example")
            {
                m_client_id_apikey = "SHOP48_API_KEY";
                m_client_id_apiSecrete = "SHOP48_API_SECRET";
            }
            else if (shop_name == "shop37.example")
            {
                m_client_id_apikey = "SHOP37_ALT_API_KEY";
                m_client_id_apiSecrete = "SHOP37_ALT_API_SECRET";
            }
            else if (shop_name == "shop49.example")
            {
                m_client_id_apikey = "SHOP49_API_KEY";
                m_client_id_apiSecrete = "SHOP49_API_SECRET";
            }
            else if (shop_name == "shop50.example")
            {
                m_client_id_apikey = "SHOP50_API_KEY";
                m_client_id_apiSecrete = "SHOP50_API_SECRET";
            }
            else if (shop_name == "shop51.example")
            {
                m_client_id_apikey = "SHOP51_API_KEY";
                m_client_id_apiSecrete = "SHOP51_API_SECRET";
            }
            else if (shop_name == "shop52.example")
            {
                m_client_id_apikey = "SHOP52_API_KEY";
                m_client_id_apiSecrete = "SHOP52_API_SECRET";
            }
            else if (shop_name == "shop53.example" || (shop_name == "shop54.example"))
            {
                // Two shop names share this one pair.
                m_client_id_apikey = "SHOP53_API_KEY";
                m_client_id_apiSecrete = "SHOP53_API_SECRET";
            }
            else if (shop_name == "shop55.example")
            {
                m_client_id_apikey = "SHOP55_API_KEY";
                m_client_id_apiSecrete = "SHOP55_API_SECRET";
            }
            else if (shop_name == "shop56.example")
            {
                m_client_id_apikey = "SHOP56_API_KEY";
                m_client_id_apiSecrete = "SHOP56_API_SECRET";
            }
            else if (shop_name == "shop57.example")
            {
                m_client_id_apikey = "SHOP57_API_KEY";
                m_client_id_apiSecrete = "SHOP57_API_SECRET";
            }
            else if (shop_name == "shop58.example")
            {
                m_client_id_apikey = "SHOP58_API_KEY";
                m_client_id_apiSecrete = "SHOP58_API_SECRET";
            }
            else if (shop_name == "shop59.example")
            {
                m_client_id_apikey = "SHOP59_API_KEY";
                m_client_id_apiSecrete = "SHOP59_API_SECRET";
            }
            else if (shop_name == "shop60.example")
            {
                m_client_id_apikey = "SHOP60_API_KEY";
                m_client_id_apiSecrete = "SHOP60_API_SECRET";
            }
        }

        #endregion

        //---------------------------------------------------------
        #region *Shopify Integration Setup

        //---------------------------------------------------------
        [DataContract]
        public class IntegrationSetup
        {            
            [DataMember]
            public string shop_name;       // Shopify store name 
            [DataMember]
            public string auth_token;    // Access token will be assigned after authorization
            [DataMember]
            public PostingOption posting_option;  // 0:pos order, 1:pos invoice 
        }

        //---------------------------------------------------------
        [SmartAssembly.Attributes.Integration.DoNotObfuscate]
        [SmartAssembly.Attributes.Integration.DoNotObfuscateType]
        public enum PostingOption
        {
            POSOrder = 0,
            POSInvoice = 1,
            /// <summary>
            /// This alias has the same value, 1, as POSInvoice. When the number 1 is turned back
            /// into text, either name may come out, so compare by value rather than by name.
            /// </summary>
            Invoice = POSInvoice,
        }

        #endregion 

        //---------------------------------------------------------
        #region *Shopify Integration Methods

        public static void AuthorizeShop(string state, string shop_name)
        {
            // Builds the OAuth authorize URL for the shop and sends a GET to it. The response is
            // closed without its body being read. The state argument is appended exactly as given
            // so that the callback can carry it back.
            try
            {
                // This must run before the URL is built, because the URL reads the key that this
                // call sets.
                getClientID(shop_name);

                // Requests write and read access to products and read access to customers. The
                // redirect_uri is fixed, so every shop is sent back to the same callback address.
                string url = IntegrationBaseURL.ShopifyScheme + shop_name +
                    "/admin/oauth/authorize?client_id=" +
                    m_client_id_apikey +
                    "&scope=write_products,read_products,read_customers" +
                    "&redirect_uri=https://solution.ledgerhost.example/DataService/ShopifyIntegrationCallback" +
                    "&state=" + state;

                // Sets TLS 1.2 on ServicePointManager. This setting applies to every later
                // connection in the process, not just to this request.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Create a new request to the above mentioned URL. 
                WebRequest myReq = WebRequest.Create(url);
                // Attaches the process's default credentials to the request.
                myReq.UseDefaultCredentials = true;
                // Turns off caching so that each call reaches the server instead of being answered
                // from a local cache.
                myReq.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);                
                ((HttpWebResponse)myReq.GetResponse()).Close();
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Whether Shopify signed the redirect to the app: the hmac it sends is the HMAC-SHA256 (hex) of the redirect's
        /// other query parameters (code, host, shop, state, timestamp, ...), sorted by name and escaped, keyed by the
        /// app's API secret.
        /// </summary>
        public static bool IsValidCallback(string shop, string hmac, System.Collections.Specialized.NameValueCollection query)
        {
            // Loads the secret for this shop. If the name matches no branch, the default secret is
            // used, and the comparison below will then fail for a signature made with another
            // shop's secret.
            getClientID(shop);
            // Drops hmac, sorts the remaining keys by character code (so upper-case keys come
            // before lower-case ones), escapes each value and joins the pairs with '&'. For
            // example, code=c, shop=s and timestamp=1 become "code=c&shop=s&timestamp=1". A
            // missing value becomes an empty string, and spaces are escaped as %20.
            string message = string.Join("&", query.AllKeys.Where(k => k != "hmac").OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => k + "=" + Uri.EscapeDataString(query[k] ?? "")));
            // The secret's UTF-8 bytes form the HMAC key. The using block disposes of the hash
            // object after the comparison.
            using (var sha = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(m_client_id_apiSecrete)))
            {
                // BitConverter.ToString produces text like "A1-0F-…". Removing the dashes leaves
                // 64 hex digits, which are compared with the received hmac ignoring case, so
                // lower-case hex still matches. A null hmac simply gives false.
                return string.Equals(BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(message))).Replace("-", ""), hmac, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static string GetAuthToken(string shop_name, string code)
        {
            // Stays empty unless a 200 response with a non-blank body yields access_token. The
            // empty catch below means any exception thrown in the exchange also ends in an empty
            // string, not an error, so callers must check for empty.
            string auth_token = "";

            try
            {
                // Sets both the key and the secret, because the token request sends both.
                getClientID(shop_name);

                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // The base address is the scheme followed by the shop host. The code and both
                // credentials are sent in the query string of a POST with no body.
                var client = new RestClient(IntegrationBaseURL.ShopifyScheme + shop_name);
                var request = new RestRequest("/admin/oauth/access_token/" + "?client_id=" + m_client_id_apikey + "&client_secret=" + m_client_id_apiSecrete + "&code=" + code, Method.POST);
                var response = client.Execute(request);
                // A status other than 200 skips this block, and the method returns the empty
                // initial value.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    if (!string.IsNullOrWhiteSpace(response.Content))
                    {
                        var aDynamicObject = IntegrationConvert.JsonToDynamicObject(response.Content);
                        // Reads access_token from the parsed JSON through dynamic binding.
                        auth_token = aDynamicObject.access_token;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return auth_token;
        }

        public static string GetDate(string shopify_date)
        {
            DateTime adate;
            // First tries DateTime.Parse, which uses the current culture. If the text carries a
            // UTC offset, Parse converts the result to the machine's local time.
            try
            {
                // If Parse throws, control goes to the fallback below.
                adate = DateTime.Parse(shopify_date);
            }
            catch (Exception ex)
            {
                //2015-09-18T17:11:08 -> yyyy-MM-dd HH:mm:ss
                var date = shopify_date.Split(new char[] { 'T' });
                                
                // The fallback expects a 'T' between the date and the time. Text without one makes
                // date[1] throw IndexOutOfRangeException, and that exception is not caught here.
                var tmp1 = date[0].Split(new char[] { '-' });     //2015,09,18
                var tmp2 = date[1].Split(new char[] { ':' });    //17,11,08
                // Builds the DateTime from the six numeric parts as written. Any offset after the
                // seconds is not treated separately, so it ends up in the last part passed to
                // IntegrationConvert.ToInt32.
                adate = new DateTime(IntegrationConvert.ToInt32(tmp1[0]), IntegrationConvert.ToInt32(tmp1[1]), IntegrationConvert.ToInt32(tmp1[2]), IntegrationConvert.ToInt32(tmp2[0]), IntegrationConvert.ToInt32(tmp2[1]), IntegrationConvert.ToInt32(tmp2[2]));
            }

            // The output format comes from IntegrationConvert.ToDateTimeString, whichever path
            // produced the date.
            return IntegrationConvert.ToDateTimeString(adate);
        }

        public static IntegrationRetObject DownloadOrder(string created_at_min, string created_at_max, string shop_name, string auth_token)
        {
                // Both bounds are rewritten by IntegrationConvert before use and inserted into the
                // query string unescaped, exactly as returned.
                created_at_min = IntegrationConvert.ToDateTime_DayStart(created_at_min);
                created_at_max = IntegrationConvert.ToDateTime_DayEnd(created_at_max);
                // Only the key is needed here, as the user name for basic authentication. The
                // secret is not sent.
                getClientID(shop_name);
                
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var client = new RestClient(IntegrationBaseURL.ShopifyScheme + shop_name);
                // Uses basic authentication with the app key as the user name and the shop's
                // access token as the password.
                client.Authenticator = new HttpBasicAuthenticator(m_client_id_apikey, auth_token);
                // Calls a fixed API version in the path and asks for at most 250 orders. Only this
                // one request is made, so the result holds a single page of orders.
                var resource = "/admin/api/2023-01/orders.json?created_at_min=" + created_at_min + "&created_at_max=" + created_at_max + "&limit=250";

                var request = new RestRequest(resource, Method.GET);
                var response = client.Execute(request);

                // Any status other than 200 becomes an error result. If the body parses and has a
                // non-null errors member, its value is appended to the message after the
                // separator.
                if (response.StatusCode != HttpStatusCode.OK)
                {                    
                    string sLogMessage = "";
                    if (!string.IsNullOrWhiteSpace(response.Content))
                    {
                        dynamic aDynamicObject = IntegrationConvert.JsonToDynamicObject(response.Content);
                        if (aDynamicObject != null && aDynamicObject.errors != null)
                            sLogMessage = aDynamicObject.errors;
                    }                    
                    // The message always starts with the same fixed text, and the detail after
                    // "::" is empty when there was no parsable errors member.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Response StatusCode is not OK :: " + sLogMessage);
                }

                // A 200 response with an empty or whitespace-only body is also reported as an
                // error, so the caller never receives blank success content.
                if (string.IsNullOrWhiteSpace(response.Content))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Response content is blank");

                // On success, the raw JSON text is returned unparsed inside the result object, and
                // the caller reads the orders from it.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, response.Content);
        }

        #endregion

    }
}
