/*
 * Fetches an exchange rate between two currency codes from a currency-converter web endpoint and
 * reads it out of a compact JSON reply by plain string splitting. GetCurrencyConversion checks its
 * inputs, calls postData for the raw reply, and falls back to 1 when the codes are blank or equal,
 * or when the reply lacks the pair key or a colon. postData sends a GET and returns the body. On a
 * WebException it returns and logs the error message from the error body instead.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.IO;

namespace Integration
{
    public static partial class ExpressGSTIntegration
    {
        enum url_type
        {
            SignupOTP,
            VerifyOTP,
            Signup,
            Login,
            Captcha,
            CompanyCreation,
            GSTR1Upload,
            GSTR2Upload,
            GetGSTInfo
        }
    }

    public static class CurrencyConv
    {
        public static double GetCurrencyConversion(string from_cur_code, string to_cur_code)
        {
            if (String.IsNullOrWhiteSpace(from_cur_code) || String.IsNullOrWhiteSpace(to_cur_code))
                return 1; // Default One

            if (from_cur_code == to_cur_code)
                return 1; // Same to same

            string Result = postData(from_cur_code, to_cur_code);
            // An error message returned by postData will not contain the pair key, so failed calls
            // also yield 1 here.
            if (String.IsNullOrWhiteSpace(Result) || !Result.Contains(from_cur_code + "_" + to_cur_code) || !Result.Contains(":"))
                return 1; // Default One.
            // Example: {"USD_INR":83.1} loses its braces and splits into "\"USD_INR\"" and "83.1",
            // so strVal[1] is the rate text.
            string[] strVal = Result.Replace("{", "").Replace("}", "").Split(':');
            if (strVal == null || strVal.Length < 2)
                return 1; // Default One.
            return IntegrationConvert.ToDouble(strVal[1]);
        }

        static string postData(string from_cur_code, string to_cur_code)
        {
            string ExpressGSTService_url = IntegrationBaseURL.CurrencyConverter + "/api/v7/convert?q=" + from_cur_code + "_" + to_cur_code + "&compact=ultra&apiKey=YOUR_API_KEY";
            string returnValue = string.Empty;
            System.IO.Stream s = null;
            System.Net.WebResponse GSTResponse = null;
            try
            {
                // This sets TLS 1.2 for the whole process, not just this request.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.WebRequest request = System.Net.WebRequest.Create(ExpressGSTService_url);
                // The timeout is in milliseconds, so 12000000 allows up to 200 minutes.
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                request.Method = "GET";
                GSTResponse = request.GetResponse();
                if (GSTResponse != null)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(GSTResponse.GetResponseStream()))
                    {
                        returnValue = reader.ReadToEnd();
                    }
                }


            }
            catch (System.Net.WebException Ex)
            {
                try
                {
                    dynamic returnsered;
                    // If reading or parsing the error body fails, the inner catch logs it together
                    // with the URL and returnValue stays empty.
                    using (System.Net.WebResponse errResponse = Ex.Response)
                    using (System.IO.StreamReader errReader = new System.IO.StreamReader(errResponse.GetResponseStream()))
                    {
                        returnsered = JsonConvert.DeserializeObject(errReader.ReadToEnd());
                    }

                    // This expects the error reply to carry its text at error.message.
                    returnValue = IntegrationConvert.ToString(returnsered.error.message);
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), Ex, IntegrationConvert.ToString(returnsered.error.message), "");
                }
                catch (Exception ex)
                {
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message + " postData: url "+ ExpressGSTService_url, "");
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
                if (GSTResponse != null)
                {
                    GSTResponse.Close();
                }
            }
            return returnValue;
        }
    }
}
