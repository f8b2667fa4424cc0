/*
 * Wraps calls to the Razorpay gateway: an IFSC lookup, creation of invoice links, and an HMAC
 * check of payment redirects. GetIFSCDetail goes through postData. postData builds the URL with
 * GetURL and picks GET or POST and the Basic credentials from the url_type. On an HTTP error it
 * returns the body's "error" text. GenerateInvoice instead uses RestSharp against
 * m_RazorPayGateway with the caller's key pair. Both VerifySignature overloads join four invoice
 * fields with "|" and pass them to verifySignature, which compares a lowercase hex HMAC-SHA256 of
 * that text with the supplied signature.
 */
namespace Integration
{
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System.Data;
using System.Dynamic;
using Newtonsoft.Json.Linq;

    public static partial class RazorPayIntegration
    {
        public static IntegrationRetObject GetIFSCDetail(string ifsc_code)
        {
            // The IFSC code is the dataString that GetURL puts into the URL. The account and key
            // arguments are empty because this call sends no Authorization header.
            string resultjson = postData(url_type.GetIFSCDetail, ifsc_code, "", "", "", "");
            if (string.IsNullOrWhiteSpace(resultjson))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from GetIFSCDetail");
            // postData returns the "error" member of an error body, so the exact text "Not Found"
            // is matched here. Other error texts fall through to the cast check.
            if (resultjson == "Not Found")
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Not Found");
            // The parse only proves that the JSON maps onto IFSCDetail. The caller gets the raw
            // string in JsonDataTable, not the object.
            if ((IntegrationConvert.JsonToClass(typeof(IFSCDetail), resultjson) as IFSCDetail) == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response");
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = resultjson };
        }

        public static LinkResponse GenerateInvoice(string abid, string apiKey, string secretKey, string vid, string vno, double amount, string description )
        {
            LinkResponse linkResponse = new LinkResponse();
            try
            {

                RestClient client = new RestClient(m_RazorPayGateway);
                // Basic auth uses the caller's key pair, not the test keys that postData falls
                // back on.
                client.Authenticator = new HttpBasicAuthenticator(apiKey, secretKey);
                var request = new RestRequest("/invoices/", Method.POST);
                request.AddParameter("type", "link");
                // The amount goes in the smallest currency unit, so 250.5 becomes 25050.0 and
                // rounds to 25050. Math.Round rounds exact halves of the scaled value to even.
                request.AddParameter("amount", Math.Round (amount * 100, 0)  );
                request.AddParameter("description", description );
                // The gateway calls back with a GET to this path under m_RazorPayCallback, so that
                // prefix must end with "/". abid is appended as given, without URL encoding.
                request.AddParameter("callback_url", m_RazorPayCallback + @"ABDataService.SVC/RazorPayInvoicePaidCallBack?abid=" + abid );
                request.AddParameter("callback_method", "get");

                var response = client.Execute<RootObject>(request);

                // Only status 200 counts as success. Every other status, including other 2xx
                // codes, is returned as a failure.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The body is read again as dynamic JSON. Only id, order_id and short_url are
                    // copied, each through IntegrationConvert.ToString.
                    dynamic invoice = JsonConvert.DeserializeObject(response.Content);
                    linkResponse.Success = true;
                    linkResponse.id = IntegrationConvert.ToString(invoice.id);
                    linkResponse.order_id = IntegrationConvert.ToString(invoice.order_id);
                    linkResponse.short_url = IntegrationConvert.ToString(invoice.short_url);
                }
                else
                {
                    linkResponse.Success = false;
                    // The message comes from RestSharp's ErrorMessage, not from the body of the
                    // error reply.
                    linkResponse.ErrorMessage = response.ErrorMessage;
                }

                return linkResponse;

            }
            catch (Exception e)
            {
                // Any exception, such as a JSON parse error, becomes a failed LinkResponse, so
                // callers must check Success instead of catching.
                linkResponse.Success = false;
                linkResponse.ErrorMessage = e.Message;
                return linkResponse;
            }

        }

        public static bool VerifySignature(string razorpay_invoice_id, string razorpay_invoice_receipt, string razorpay_invoice_status, string razorpay_payment_id, string expected_signature, string secretKey)
        {
           
            // Field order matters: id, receipt, status, payment id, as in "inv_1|r1|paid|pay_9".
            // Any other order gives a different hash.
            return verifySignature(razorpay_invoice_id + "|" + razorpay_invoice_receipt + "|" + razorpay_invoice_status + "|" + razorpay_payment_id, expected_signature, secretKey);

        }
        public static string VerifySignature(string redirectURL, string secretKey)
        {

            int postionOfBoubtfulmChar = redirectURL.IndexOf('?');
            if (postionOfBoubtfulmChar >= 0)
            {
                redirectURL = redirectURL.Remove(0, redirectURL.IndexOf('?') + 1);
            }
            System.Collections.Specialized.NameValueCollection qscoll = System.Web.HttpUtility.ParseQueryString(redirectURL);
            // Missing keys come back null, and the concatenation below treats null as empty text.
            string razorpay_invoice_id = qscoll["razorpay_invoice_id"];
            string razorpay_invoice_receipt = qscoll["razorpay_invoice_receipt"];
            string razorpay_invoice_status = qscoll["razorpay_invoice_status"];
            string razorpay_payment_id = qscoll["razorpay_payment_id"];
            string expected_signature = qscoll["razorpay_signature"];

            // If razorpay_signature is missing, Equals(null) is false and the result is "Spam
            // call".
            if (verifySignature(razorpay_invoice_id + "|" + razorpay_invoice_receipt + "|" + razorpay_invoice_status + "|" + razorpay_payment_id, expected_signature, secretKey))
            {
                return "Call from RazorPay";
            }
            else
            {
                return "Spam call";
            }

        }

        private static bool verifySignature(string payload, string expectedSignature, string secret)
        {

            // The compare is ordinal and case-sensitive, so the expected signature must be the
            // 64-character lowercase hex form.
            bool isValid = getActualSignature(payload, secret).Equals(expectedSignature);
            return isValid;

        }

        /// <summary>
        /// Key and payload are encoded as ASCII, so each non-ASCII character becomes '?' before
        /// hashing. The 32-byte hash turns into "AB-12-…" (95 characters) from BitConverter, then
        /// into 64 lowercase hex characters once the dashes are removed.
        /// </summary>
        private static string getActualSignature(string payload, string secret)
        {
            // Initialise the encoding types.
            ASCIIEncoding encoding = new ASCIIEncoding();
            // Initialise keyed hash object.
            HMACSHA256 SHA256_hmac = new HMACSHA256(encoding.GetBytes(secret));
            // Convert string to byte array.
            byte[] bytes = encoding.GetBytes(payload);
            // Compute the hash value from passed string.
            return BitConverter.ToString(SHA256_hmac.ComputeHash(bytes)).Replace("-", "").ToLower();
        }
        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        private static string postData(url_type urltype, string dataString, string account_id = "", string stakeholder_id = "", string apiKey = "", string secretKey = "")
        {
            // Builds the endpoint from url_type and dataString. The TLS setting that follows is
            // process-wide, so it also applies to every connection the process opens later.
            string url = GetURL(urltype, dataString, account_id, stakeholder_id);

            // Old versions the default value (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls1)
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            string jsonResponse = string.Empty;

            WebResponse objResponse = null;
            Stream stream = null;
            try
            {


                WebRequest objReq = WebRequest.Create(url);
                // Timeout is in milliseconds, so 12000000 is 200 minutes.
                objReq.Timeout = 12000000;
                // IFSC lookups go out with no content type, and below they also get no
                // Authorization header or length.
                if (urltype != url_type.GetIFSCDetail)
                    objReq.ContentType = "application/json";

                switch (urltype)
                {
                    case url_type.FetchTermCondition:
                    case url_type.GetAccountStatement:
                    case url_type.GetIFSCDetail:
                        objReq.Method = "GET";
                        break;
                    default:
                        objReq.Method = "POST";
                        break;
                }
                // The test keys are the default. The seven url_types tested next switch to the
                // apiKey and secretKey passed in, so callers of those types must supply them.
                string authInfo = string.Format("{0}:{1}", mTestAPIKey, mTestSecretKey);

                if (urltype == url_type.GetAccountStatement || urltype == url_type.CreateContact || urltype == url_type.CreateFundAccount || urltype == url_type.PayoutAPI || urltype == url_type.PayoutCompositeAPI || urltype == url_type.PayoutLink || urltype == url_type.GeneratePaymentLink  )
                    authInfo = string.Format("{0}:{1}", apiKey, secretKey);

                if (urltype != url_type.GetIFSCDetail)
                {
                    objReq.Headers.Add(HttpRequestHeader.Authorization, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo)));
                    // The length is counted in UTF-8 without a BOM to match what the default
                    // StreamWriter writes, so "é" counts as 2 bytes.
                    objReq.ContentLength = new UTF8Encoding(false).GetByteCount(dataString);
                }
                // Only a POST carries a body (a GET with one is refused before it is sent).
                if (objReq.Method == "POST")
                {
                    using (var streamWriter = new StreamWriter(objReq.GetRequestStream()))
                    {
                        streamWriter.Write(dataString);
                    }
                }
                jsonResponse = string.Empty;

                // GetResponse throws WebException on an HTTP error status, which lands in the
                // catch below.
                using (var streamReader = new StreamReader(objReq.GetResponse().GetResponseStream()))
                {
                    jsonResponse = streamReader.ReadToEnd();
                }

                return jsonResponse;

            }
            catch (System.Net.WebException e)
            {
                if (e.Response != null)
                {
                    // The error body is parsed as JSON and its "error" member becomes the return
                    // value, so callers get error text where they would otherwise get JSON. A
                    // failure with no response returns an empty string.
                    dynamic x = JsonConvert.DeserializeObject(new StreamReader(e.Response.GetResponseStream()).ReadToEnd());
                    if (x != null)
                        jsonResponse = IntegrationConvert.ToString(x.error);
                }
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                if (objResponse != null)
                    objResponse.Close();
            }
            return jsonResponse;
        }

    }   // public class RazorPayIntegration
}
