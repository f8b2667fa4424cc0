/*
 * Fetches inquiry leads from a remote lead service for a date range and classifies the raw reply.
 * SaveLead calls postData, which gets its URL from GetURL; GetURL reformats both dates with
 * ConvertDateFromLANRERIA and builds the query string from the setup values. Steps are appended to
 * a local log file, and failures come back as error text rather than exceptions. GetDate
 * separately turns a lead's date text into a DateTime.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;

namespace Integration
{
    public static class TradeIndiaIntegration
    {
        /// <summary>
        /// Credentials that GetURL places directly into the query string, without URL encoding.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string user_id;
            [DataMember]
            public string profile_id;
            [DataMember]
            public string key;
        }

        private enum url_type { GetLead}

        private static void Log(string message)
        {
            // Appends only if this file already exists, so logging stays off until someone creates
            // it.
            string f = @"E:\TI.txt";
            if (!File.Exists(f))
            {
                return;
            }
            File.AppendAllText(f, message + Environment.NewLine);
        }

        private static string ConvertDateFromLANRERIA(string date)
        {
            // Keeps only the text before the first space and reorders its slash-separated parts,
            // so "DD/MM/YYYY hh:mm" becomes "YYYY-MM-DD". Input with fewer than three parts
            // throws, which GetURL catches.
            string[] arr = date.Split(' ')[0].Split('/');
            return arr[2] + "-" + arr[1] + "-" + arr[0];
        }

        private static string GetURL(url_type urltype, IntegrationSetup setup, string from_date, string to_date)
        {
            // Holds whichever input is being converted, so the error message names the date that
            // failed.
            string date = from_date;
            try
            {
                from_date = ConvertDateFromLANRERIA(from_date);
                date = to_date;
                to_date = ConvertDateFromLANRERIA(to_date);
            }
            catch
            {
                // The word "Exception" in this text is what postData checks for to skip the
                // request.
                return "Exception: Trade India GetURL Converting Date " + date + " to format (yyyy-MM-dd)";
            }
            switch (urltype)
            {
                case url_type.GetLead:
                    return IntegrationBaseURL.TradeIndia + "/utils/my_inquiry.html?userid=" + setup.user_id + "&profile_id=" + setup.profile_id + "&key=" + setup.key + "&from_date=" + from_date + "&to_date=" + to_date;
            }
            return "";
        }

        private static string postData(url_type urltype,IntegrationSetup setup, string from_date, string to_date)
        {
            string url = GetURL(urltype, setup, from_date, to_date);
            // The key is masked before logging; the IsNullOrEmpty check matters because Replace
            // throws on an empty or null old value.
            Log("postData: url " + (string.IsNullOrEmpty(setup.key) ? url : url.Replace(setup.key, "***")));
            if (url.Contains("Exception"))
            {
                return url;
            }
            string responseString = string.Empty;
            WebResponse response = null;
            Stream dataStream = null;
            try
            {
                // Sets the protocol process-wide, so it affects every later request made through
                // ServicePointManager.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest wRequest = WebRequest.Create(url);
                wRequest.Timeout = 12000000;
                wRequest.ContentType = "application/json";
                wRequest.Method = "GET";
                responseString = string.Empty;
                using (StreamReader Reader = new StreamReader(wRequest.GetResponse().GetResponseStream()))
                {
                    responseString = Reader.ReadToEnd();
                }
                return responseString;
            }
            catch (Exception ex)
            {
                // After this the method returns the empty string, which SaveLead reports as a
                // blank response.
                Log("postData: ex " + ex.Message);
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
            return responseString;
        }

        public static IntegrationRetObject SaveLead(IntegrationSetup setup, string from_date, string to_date)
        {
            dynamic response_obj = new JObject();
            try
            {
                // The null checks only protect this line. With a null setup, GetURL throws when it
                // reads the fields, and the catch below returns that message as an Error.
                Log("Step 1: setup: user_id " + (setup != null ? setup.user_id : "") + ", profile_id " + (setup != null ? setup.profile_id : "") + ", from_date: " + from_date + ", to_date: " + to_date);
                string responseString = postData(url_type.GetLead,setup, from_date, to_date);
                Log("Step 2: response: " + responseString);
                if (string.IsNullOrWhiteSpace(responseString))
                { return new IntegrationRetObject(IntegrationReturnCode.Error,  "Blank Response from Trade India"); }
                // Marks the reply as an error if it has "Error_Message", is an empty array, or is
                // non-array text with "Error Message" or "Exception". Whatever is not an array is
                // rejected just below.
                if (responseString.Contains("Error_Message") || responseString == "[]" || (!responseString.Trim().StartsWith("[") && (responseString.Contains("Error Message") || responseString.Contains("Exception"))))
                {  return new IntegrationRetObject(IntegrationReturnCode.Error,  responseString); }
                if (!responseString.Trim().StartsWith("["))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, responseString);
                }
                dynamic rd = IntegrationConvert.JsonToDynamicObject(responseString);

                if (rd == null)
                {
                    ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Trade India SaveLead Failure : " + responseString, "");
                    return new IntegrationRetObject(IntegrationReturnCode.Error,  "unable to cast in response, Response is " + responseString);
                }
                // Returns the raw JSON text, not the parsed object; the parse only checks that the
                // text converts.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, responseString);
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
            }
        }

        public static DateTime GetDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // A blank value maps to the database minimum date instead of throwing.
                return IntegrationConvert.DBMinimumDate;
            }
            string[] arr = value.Split(' ');
            // Values with fewer than three space-separated tokens, or whose second token is a
            // time, first try general DateTime parsing.
            if (arr.Length < 3 || arr[1].Contains(":"))
            {
                try
                {
                    DateTime dt = new DateTime();
                    if (DateTime.TryParse(value,out dt))
                    {
                        return dt;
                    }
                }
                catch (Exception) { }
            }
            // Expects "day MonthName year"; "12 March" followed by a year gives day 12, month 3.
            // If general parsing failed on a value with fewer than three tokens, the indexing here
            // throws.
            Int32 dd = IntegrationConvert.ToInt32(arr[0]);
            string ms = arr[1];
            Int32 yy = IntegrationConvert.ToInt32(arr[2]);
            Int32 mm = 0;
            // Month names match exactly and are case-sensitive. An unmatched name leaves mm at 0,
            // so the DateTime constructor throws ArgumentOutOfRangeException.
            switch (ms)
            {
                case "January": mm = 1; break;
                case "February": mm = 2; break;
                case "March": mm = 3; break;
                case "April": mm = 4; break;
                case "May": mm = 5; break;
                case "June": mm = 6; break;
                case "July": mm = 7; break;
                case "August": mm = 8; break;
                case "September": mm = 9; break;
                case "October": mm = 10; break;
                case "November": mm = 11; break;
                case "December": mm = 12; break;
            }
            return new DateTime(yy, mm, dd);
        }
    }
}
