/*
 * Calls the ExpressGST REST service. GetURL maps each url_type to an endpoint under the base URL.
 * postData sends a JSON body, or a GET for the captcha, and returns the raw response text; on an
 * exception it returns text starting with "Error: ". postData_UploadGSTR1GSTR2 sends a multipart
 * file upload through RestSharp and returns an empty string on an exception. GetOTPForSignup
 * returns an otp_verification_id that a caller later hands to Signup with the OTP. Signup verifies
 * the OTP, then creates the account and stores the returned token in the caller's setup object.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        /// <summary>
        /// Appends the endpoint path to the base URL plus "/api/v1"; Login, for example, gives the
        /// base followed by "/api/v1/auth/login". Any url_type not listed falls through to an empty
        /// string.
        /// </summary>
        static string GetURL(url_type urltype)
        {
            string strURL = IntegrationBaseURL.ExpressGST + "/api/v1";

            switch (urltype)
            {
                case url_type.GetGSTInfo:
                    return strURL + "/gstportal/search/pan";
                case url_type.Login:
                    return strURL + "/auth/login";
                case url_type.SignupOTP:
                    return strURL + "/auth/send-otp-signup";
                case url_type.VerifyOTP:
                    return strURL + "/auth/verify-otp";
                case url_type.Signup:
                    return strURL + "/auth/signup";
                case url_type.Captcha:
                    return strURL + "/gstportal/captcha";
                case url_type.CompanyCreation:
                    return strURL + "/company/";
                case url_type.GSTR1Upload:
                    return strURL + "/books/sale/import-books";
                case url_type.GSTR2Upload:
                    return strURL + "/gst2a/import-books";
                default:
                    break;
            }
            return "";
        }

        /// <summary>
        /// Returns the response body as text; callers tell failure apart by a blank result or an
        /// "Error" prefix. login_token is sent only for the endpoint types checked below.
        /// </summary>
        static string postData(url_type urltype, string dataString, string login_token = "")
        {
            string strURL = GetURL(urltype);
            string sRetValue = string.Empty;
            try
            {
                // The token is logged as "***" when present, but dataString is logged in full.
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "urltype: " + urltype.ToString() + ", dataString: " + dataString + ", login_token: " + (string.IsNullOrEmpty(login_token) ? "" : "***"), "ExpressGSTPost_");

                // These ServicePointManager settings are process-wide, so every later request in
                // the process also uses TLS 1.2.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest request = WebRequest.Create(strURL);
                // The timeout is in milliseconds: 12,000,000 ms is 200 minutes.
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                bool bPost = false;
                // Only the captcha request is a GET; it has no body, so ContentLength stays unset.
                if (urltype == url_type.Captcha)
                {
                    request.Method = "GET"; //GET/POST
                }
                else
                {
                    request.Method = "POST"; //GET/POST
                    bPost = true;
                    // ContentLength counts UTF-8 bytes, not characters, to match what the
                    // StreamWriter writes; a "₹" is one character but three bytes.
                    request.ContentLength = Encoding.UTF8.GetByteCount(dataString);
                }

                // Login, SignupOTP, VerifyOTP and Signup go without an Authorization header.
                if (urltype == url_type.Captcha || urltype == url_type.CompanyCreation || urltype == url_type.GSTR1Upload || urltype == url_type.GSTR2Upload || urltype == url_type.GetGSTInfo)
                    request.Headers.Add("Authorization", "Bearer " + login_token);

                if (bPost)
                {
                    try
                    {
                        // The writer is disposed before GetResponse, so the body is flushed and
                        // the request stream is closed before the response is read.
                        using (var writer = new StreamWriter(request.GetRequestStream()))
                        {
                            writer.Write(dataString);
                        }
                        sRetValue = string.Empty;
                        using (var writer = new StreamReader(request.GetResponse().GetResponseStream()))
                        {
                            sRetValue = writer.ReadToEnd();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An error status from the server also reaches this point, because
                        // GetResponse throws a WebException for it.
                        string sErrorMessage = "Express GST : Exception: " + urltype.ToString() + " " + ex.Message + ", Ex.Data: " + ex.Data.ToString();
                        ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), null, sErrorMessage, "ExpressGST");
                        return "Error: " + sErrorMessage;
                    }
                }
                else
                {
                    WebResponse response = request.GetResponse();
                    if (response != null)
                    {
                        using (var writer = new StreamReader(response.GetResponseStream()))
                        {
                            sRetValue = writer.ReadToEnd();
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // The captcha GET has no catch of its own: its failures (an error status, no
                // connection) come here and go back as "Error: " text as well.
                string sErrorMessage = "Express GST : Exception: " + urltype.ToString() + " " + ex.Message + ", Ex.Data: " + ex.Data.ToString();
                ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), null, sErrorMessage, "ExpressGST");
                return "Error: " + sErrorMessage;
            }
            return sRetValue;
        }

        /// <summary>
        /// Sends company_id, year and month as form fields along with the file, using a 30-second
        /// timeout. Only an exception yields the empty string; otherwise the response content is
        /// returned as it is.
        /// </summary>
        static string postData_UploadGSTR1GSTR2(url_type urltype, string company_id, int year, int month, string file, string LoginToken)
        {
            var client = new RestClient(GetURL(urltype));
            var request = new RestRequest(Method.POST);
            try
            {
                request.AddHeader("Authorization", "Bearer " + LoginToken);
                request.RequestFormat = DataFormat.Json;
                request.Timeout = 30000;
                request.AddParameter("company_id", company_id);
                request.AddParameter("year", year);
                request.AddParameter("month", month);
                // Backslashes in the file path are turned into forward slashes before the file is
                // attached.
                request.AddFile("file", file.Replace("\\", "/"));
                IRestResponse response = client.Execute(request);
                return response.Content; // raw content as string
            }
            catch (System.Exception ex)
            {
                ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), null, "Express GST : Exception: " + ex.Message, "ExpressGST");
                return string.Empty;
            }
        }


        /// <summary>
        /// Runs two steps: verify the OTP, then sign up. organization_name is not checked for null
        /// here.
        /// </summary>
        public static IntegrationRetObject Signup(IntegrationSetup info, string otp, string otp_verification_id, string organization_name)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: info");

            if (otp == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: otp");
            if (otp_verification_id == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: otp_verification_id");

            IntegrationRetObject obj = VerifyOTPForSignup(info, otp, otp_verification_id);
            if (obj.ReturnCode != IntegrationReturnCode.Ok)
            {
                return obj;
            }
            // The JsonDataTable from the verify step replaces the verification id and becomes the
            // second argument of the three-argument Signup overload.
            otp_verification_id = obj.JsonDataTable;//this is now verification token
            obj = Signup(info, otp_verification_id, organization_name);
            if (obj.ReturnCode != IntegrationReturnCode.Ok)
            {
                return obj;
            }
            // The caller's info object is changed in place, and a JSON copy of it is returned in
            // JsonDataTable.
            info.token = obj.JsonDataTable;
            info.already_registered = true;
            obj.ReturnCode = IntegrationReturnCode.Ok;
            obj.Message = "";
            obj.JsonDataTable = IntegrationConvert.ClassToJson(info);
            return obj;
        }

        /// <summary>
        /// Asks for a signup OTP for the given mobile number and email. The country code is fixed
        /// at "+91".
        /// </summary>
        public static IntegrationRetObject GetOTPForSignup(string mobile_no, string email)
        {
            dynamic json = new JObject();
            json.country_code = "+91";
            json.mobile_no = mobile_no;
            json.email = email;

            // Formatting.None produces compact JSON with no whitespace.
            string sJSON = Convert.ToString(json.ToString(Formatting.None));

            string sResponse = postData(url_type.SignupOTP, sJSON);
            // A blank result means the call completed without an exception but returned no body.
            if (string.IsNullOrWhiteSpace(sResponse))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from ExpressGST: ExpressGSTIntegration: GetOTPForSignup, sJSON: " + sJSON);
            }

            // Any text starting with "Error" is treated as failure, whether it came from
            // postData's catch or from the server's own body.
            if (sResponse.StartsWith("Error"))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, sResponse);
            }

            // If the text cannot be parsed into an object, the raw response is logged and returned
            // in the message.
            dynamic status = IntegrationConvert.JsonToDynamicObject(sResponse);
            if (status == null)
            {
                ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), null, "Express GST Signup Generate OTP Failure : " + sResponse, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + sResponse);
            }
            // Only a status field equal to 1 counts as success; otherwise the service's errors
            // field goes back in the message.
            if (status.status != 1)
            {
                ABLogger.LogException(System.Reflection.MethodInfo.GetCurrentMethod(), null, "Express GST Signup Generate OTP Failure : " + sResponse, "ExpressGST");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + status.errors);
            }

            IntegrationRetObject obj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // The caller keeps this otp_verification_id and later passes it to Signup along with
            // the OTP the user receives.
            obj.JsonDataTable = status.data.otp_verification_id;
            return obj;
        }



    }
}
