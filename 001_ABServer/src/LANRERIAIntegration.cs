/*
 * Logs in to a remote service over HTTP and then posts an ICICI bank deposit callback to it as a
 * bank receipt. SaveBankReceipt_FromICICI first calls LoginUser, which sends the configured
 * credentials through postData. It parses the login result's JsonDataTable into a dynamic object
 * and hands it back to postData for the receipt post. postData builds the address from the service
 * enum and the configured base URL, sends JSON by POST and returns the raw response text, which is
 * empty after an exception. The login must come first, because only a login result makes postData
 * add the user, company, division, session and financial-year headers.
 */
using ABGeneral;
using static Integration.BankIntegration.ICICI;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ABServer
{
    internal static class LANRERIAIntegration
    {
        /// <summary>
        /// Chooses the service name segment that GetPostDataURL puts between the base URL and the
        /// method name.
        /// </summary>
        public enum LANRERIAServiceName
        {
            Data = 0,
            Configuration = 1,
            Import = 2,
            Reports = 3,
            BusinessVerticle = 4,
            Payroll = 5
        }

        /// <summary>
        /// Returns the raw response body, not a parsed object, so each caller parses it again;
        /// LoginResponse switches the session and financial-year headers on.
        /// </summary>
        private static string postData(string apiurl, string dataString, LANRERIAServiceName serviceName,DateTime vdate, bool showMessage = true, dynamic LoginResponse = null)
        {
            string url = GetPostDataURL(serviceName) + apiurl;

            // Only this one accented letter is folded to plain ASCII; any other non-ASCII text is
            // sent as UTF-8.
            dataString = dataString.Replace("é", "e");

            // The LoginUser body holds the password, so it is replaced in the log.
            ABLogger.LogInfo(null,System.Reflection.MethodInfo.GetCurrentMethod(), "Post Data - url: " + url + " dataString: " + (apiurl == "LoginUser" ? "[hidden]" : dataString), "ICICI_");

            string responseString = "";
            WebResponse response = null;
            Stream requestStream = null;
            try
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(dataString);

                // Set the Method property of the request to POST.
                WebRequest request = WebRequest.Create(url);
                // Timeout is in milliseconds, so 12000000 allows 200 minutes for the call.
                request.Timeout = 12000000;
                request.ContentType = "application/json; charset=UTF-8";
                request.Method = "POST";

                // The length is the UTF-8 byte count, not the character count, so a multibyte
                // character adds more than one.
                request.ContentLength = byteArray.Length;

                //add Headers that we need for authentication
                request.Headers.Add("apikey", "YOUR_API_KEY".ToLower());

                // LoginUser passes no login result, so the login call goes out without these
                // headers.
                if (LoginResponse != (dynamic)null)
                {
                    request.Headers.Add("user_id", ABConvert.ToString(LoginResponse.ID));
                    request.Headers.Add("company_id", ABConvert.ToString(LoginResponse.DefCompany.id));
                    request.Headers.Add("division_id", ABConvert.ToString(LoginResponse.Division.id));
                    request.Headers.Add("session_id", ABConvert.ToString(LoginResponse.DataServiceSessionID));

                    // DBMinimumDate stands for "no date given" and is replaced by today.
                    if (vdate == ABConvert.DBMinimumDate)
                    {
                        vdate = DateTime.Now;
                    }
                    DateTime startdate = DateTime.Now;
                    DateTime edate = DateTime.Now;
                    // Financial years run April to March: a vdate of 15 Feb 2024 gives 1 Apr 2023
                    // to 31 Mar 2024, and 10 Jun 2024 gives 1 Apr 2024 to 31 Mar 2025.
                    if (vdate.Month <= 3)
                    {
                        startdate = new DateTime(vdate.Year - 1, 04, 1, 0, 0, 0);
                        edate = new DateTime(vdate.Year, 03, 31, 23, 59, 59);
                    }
                    else
                    {
                        startdate = new DateTime(vdate.Year, 04, 1, 0, 0, 0);
                        edate = new DateTime(vdate.Year + 1, 03, 31, 23, 59, 59);
                    }
                    request.Headers.Add("fin_start_date", ABConvert.ToDateTimeString(startdate));
                    request.Headers.Add("fin_end_date", ABConvert.ToDateTimeString(edate));
                }
            
                // Get the request stream.
                requestStream = request.GetRequestStream();

                // Write the data to the request stream.
                requestStream.Write(byteArray, 0, byteArray.Length);

                // close stream.
                requestStream.Close();

                // send post action and get response.
                response = request.GetResponse();
                // Get the stream containing content returned by the server.
                if (response != null)
                {
                    // Open the stream using a StreamReader for easy access.
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        // Read the content.
                        responseString = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. Because GetResponse throws on an HTTP error
                // status, a server error body is never read and the method returns an empty
                // string.
                ABLogger.LogInfo(null, System.Reflection.MethodInfo.GetCurrentMethod(), "Post Data - Exception: " + e.Message, "ICICI_");

            }
            finally
            {
                // Closes whatever was opened if an exception cut the try block short.
                if (requestStream != null)
                {
                    requestStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }

            // The response is parsed here only to show a failure dialog. Both callers pass
            // showMessage false, so no dialog appears for them.
            LANRERIAServiceRetObject oRetObject = ABConvert.JsonToClass( typeof(LANRERIAServiceRetObject),responseString) as LANRERIAServiceRetObject;
            if (oRetObject != null)
            {
                if (oRetObject.Failed())
                {
                    if(showMessage)
                    {MessageBox.Show(url + Environment.NewLine + oRetObject.Message);}
                }
            }

            return responseString;

        }

        /// <summary>
        /// An enum value with no case leaves the service name empty, so only the suffix is appended
        /// to the base URL.
        /// </summary>
        private static string GetPostDataURL(LANRERIAServiceName serviceNameEnum)
        {
            string serviceName = string.Empty;
            switch (serviceNameEnum)
            {
                case LANRERIAServiceName.Data:
                    serviceName = "FWDataService";
                    break;
                case LANRERIAServiceName.Configuration:
                    serviceName = "FWConfigurationService";
                    break;
                case LANRERIAServiceName.Import:
                    serviceName = "FWImportService";
                    break;
                case LANRERIAServiceName.Reports:
                    serviceName = "FWReportService";
                    break;
                case LANRERIAServiceName.BusinessVerticle:
                    serviceName = "FWBusinessVerticleService";
                    break;
                case LANRERIAServiceName.Payroll:
                    serviceName = "FWPayrollService";
                    break;
            }

            // The setting is joined to the service name without a separator, so it must already
            // end with one.
            string LANRERIAServiceListenerUrl = ABConvert.ToString(System.Configuration.ConfigurationManager.AppSettings["lanreria_service_url"]);

            // A local listener gets a plain trailing slash; any other host gets the ".SVC/"
            // suffix.
            if (LANRERIAServiceListenerUrl.Contains("localhost"))
            {
                return LANRERIAServiceListenerUrl + serviceName + "/";
            }
            else
            {
                return LANRERIAServiceListenerUrl + serviceName + ".SVC/";
            }
        }

        internal static LANRERIAServiceRetObject SaveBankReceipt_FromICICI(Deposite_Callback_input input)
        {
            LANRERIAServiceRetObject oRetObjet = LoginUser(System.Configuration.ConfigurationManager.AppSettings["lanreria_user_name"], System.Configuration.ConfigurationManager.AppSettings["lanreria_password"]);
            // A failed or missing login is handed back unchanged, so the caller sees the login
            // error instead of a receipt result.
            if (oRetObjet == null || oRetObjet.ReturnCode != LANRERIAServiceError.Success) { return oRetObjet; }

            // postData reads ID, DefCompany.id, Division.id and DataServiceSessionID from this
            // object to build the session headers.
            dynamic d = ABConvert.JsonToDynamicObject(oRetObjet.JsonDataTable);

            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            // The serialized input is wrapped as the value of an "input" property.
            string sJSON = "{\"input\":" + ABConvert.ClassToJson(input) + "}";

            ABLogger.LogInfo(null, System.Reflection.MethodInfo.GetCurrentMethod(), "SaveBankReceipt_FromICICI: sJSON = " + sJSON, "ICICI_");

            // PayerPaymentDate must be day-month-year with hyphens: "05-07-2024" becomes 5 July
            // 2024. Fewer than three parts throws, and nothing here catches it.
            String[] fromDtArr = input.PayerPaymentDate.Split('-');
            DateTime vdate = new DateTime(ABConvert.ToInt32(fromDtArr[2]), ABConvert.ToInt32(fromDtArr[1]), ABConvert.ToInt32(fromDtArr[0]));

            // The payment date picks the financial year that is sent in the headers.
            string retVal = postData("SaveBankReceipt_FromICICI", sJSON, LANRERIAServiceName.Data,vdate, false, d);
            ABLogger.LogInfo(null, System.Reflection.MethodInfo.GetCurrentMethod(), "SaveBankReceipt_FromICICI: Response From LANRERIA = " + retVal, "ICICI_");


            oRetObjet = ABConvert.JsonToClass(typeof(LANRERIAServiceRetObject), retVal) as LANRERIAServiceRetObject;

            // An unparsable or empty response becomes null rather than an error object.
            if (oRetObjet == null) { return null; }

            ABLogger.LogInfo(null, System.Reflection.MethodInfo.GetCurrentMethod(), "SaveBankReceipt_FromICICI: Response is Casted ", "");

            return oRetObjet;
        }

        /// <summary>
        /// Returns null when the response is empty or cannot be parsed; otherwise returns the
        /// service's own result, whose JsonDataTable holds the session details.
        /// </summary>
        private static LANRERIAServiceRetObject LoginUser(string userName, string userPassword)
        {
            LANRERIAServiceRetObject oRetObject = new LANRERIAServiceRetObject(LANRERIAServiceError.Error, "Error");


            dynamic jsonObject = new JObject();

            jsonObject.userName = userName;
            jsonObject.userPassword = userPassword;
            jsonObject.machineIndentificationName = "";
            jsonObject.applicationInstanceID = "";
            jsonObject.clientType = 0;



            // The body is sent as compact JSON on one line.
            string postString = jsonObject.ToString(Newtonsoft.Json.Formatting.None);


            // Passing DBMinimumDate and no login result means no session or financial-year headers
            // are added.
            string responseString = postData("LoginUser", postString, LANRERIAServiceName.Data,ABConvert.DBMinimumDate, false);

            
            // An empty response, which is also what postData returns after an exception, is
            // reported as null.
            if (string.IsNullOrWhiteSpace(responseString)) { return null; }


            oRetObject = ABConvert.JsonToClass(typeof(LANRERIAServiceRetObject), responseString) as LANRERIAServiceRetObject;

            if (oRetObject == null) { return null; }

            return oRetObject;
        }
    }
}
