using ABGeneral;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {

            /// <summary>
            /// Table to catch the error while exporting and importing from zoho
            /// </summary>
            DataTable dtError;

            /// <summary>
            /// Flag which indicates PartyList is completed or not
            /// </summary>
            bool PartyListCompleted;
            /// <summary>
            /// Flag which indicates ItemList is completed or not
            /// </summary>
            bool ItemListCompleted;

            /// <summary>
            /// Function to add the entries to the dtError
            /// </summary>
            /// <param name="error_type">Type of Error E.g. Create</param>
            /// <param name="key_field">Field to identify the row in which error occured e.g. _id</param>
            /// <param name="error_message">Error Message</param>
            private void AddInError(string error_type, string key_field, string error_message)
            {
                // The table and its three columns are built on first use, so dtError stays null
                // until some error has been added.
                if(dtError == null)
                {
                    dtError = new DataTable();

                    dtError.Columns.Add("error_type");
                    dtError.Columns.Add("key_field");
                    dtError.Columns.Add("error_message");
                }
                DataRow dr = dtError.NewRow();
                dr["error_type"] = error_type;
                dr["key_field"] = key_field;
                dr["error_message"] = error_message;
                dtError.Rows.Add(dr);
            }


            /// <summary>
            /// Gets the organization_Id of the zoho.
            /// In case the organizationId is not set/fetched yet, we set/fetch the organization_Id by calling the GetOrganization function and use it for preceding calls.
            /// </summary>
            string organization_id
            {
                get
                {
                    // A blank or whitespace value triggers a fresh fetch, so if GetOrganization
                    // keeps returning blank, every read calls it again.
                    if (string.IsNullOrWhiteSpace(m_organization_id))
                    {
                        m_organization_id = GetOrganization();
                    }
                    return m_organization_id;
                }
            }

            /// <summary>
            /// Method to do call the web request to zoho according to the params provided
            /// </summary>
            /// <param name="url">URL request</param>
            /// <param name="dataString">Data to be sent as the request body</param>
            /// <param name="rtype">Type of web request</param>
            /// <returns></returns>
            private string postData(string url , string dataString , requestType rtype)
            {
                string strResponse = string.Empty;
                WebResponse myResp = null;
                Stream sw = null;
                try
                {
                    //if an error occurs then it will raise the exception through catch
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // Bytes are UTF-8 encoded to match the charset declared in the header.
                    byte[] PostData = Encoding.UTF8.GetBytes(dataString);
                    WebRequest wreq = WebRequest.Create(url);
                    // 1,200,000 ms gives a twenty-minute limit for the whole request.
                    wreq.Timeout = 1200000;
                    wreq.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                    wreq.Headers.Add("Authorization", m_AuthToken);


                    // Any requestType other than these four leaves the method at the WebRequest
                    // default.
                    if (rtype == requestType.Delete)
                        wreq.Method = "DELETE";
                    else if (rtype == requestType.Post)
                        wreq.Method = "POST";
                    else if (rtype == requestType.Put)
                        wreq.Method = "PUT";
                    else if (rtype == requestType.Get)
                        wreq.Method = "GET";

                    // Nothing is written for an empty body, so GET and DELETE requests with no
                    // data never open the request stream.
                    if (dataString.Length > 0)
                    {
                        // ContentLength is the byte count of the encoded body.
                        wreq.ContentLength = PostData.Length;
                        sw = wreq.GetRequestStream();
                        sw.Write(PostData, 0, PostData.Length);
                        sw.Close();
                        //Creates a response of the request
                    }
                    myResp = wreq.GetResponse();

                    if (myResp != null)
                    {
                        using (StreamReader sr = new StreamReader(myResp.GetResponseStream()))
                        {
                            strResponse = sr.ReadToEnd();
                        }
                    }
                }
                catch (WebException exception)
                {
                    try
                    {
                        // The error reply is expected to be JSON with error.message; any other
                        // shape, or a WebException with no Response, throws here and falls to the
                        // inner catch.
                        dynamic result;
                        using (WebResponse errResp = exception.Response)
                        using (StreamReader errReader = new StreamReader(errResp.GetResponseStream()))
                        {
                            result = JsonConvert.DeserializeObject(errReader.ReadToEnd());
                        }
                        var dError = result.error.message;
                        // On an API error the message text is returned in place of the reply body,
                        // so callers get a string either way and cannot tell the two apart by
                        // type.
                        strResponse = ABGeneral.ABConvert.ToString(dError);
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exception, ABConvert.ToString(result.error.message));
                    }
                    catch (Exception exc)
                    {
                        // If the error body cannot be read or parsed, only a log entry is made and
                        // strResponse stays empty.
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc, exc.Message, "");
                    }
                }
                finally
                {
                    // Closing again here covers a failure between GetRequestStream and the Close
                    // inside the try; a second Close on a stream has no further effect.
                    if (sw != null)
                    {
                        sw.Close();
                    }
                    if (myResp != null)
                    {
                        myResp.Close();
                    }
                }

                return strResponse;
            }

            /// <summary>
            /// Function to generate the URL for various urltypes.
            /// Use of parameters may differ in various urlTypes
            /// </summary>
            /// <param name="urltype">Type ofIntegration</param>
            /// <returns></returns>
            private string getUrl(urlType urltype)
            {
                // The bracketed tokens such as [invoice_id] and [date_start] are placeholders left
                // in the string for the caller to replace before sending.
                string uri = ServiceBaseURL.ZohoBooks + "/api/v3/";               

                switch (urltype)
                {
                    // This case must not read organization_id, since that property calls
                    // GetOrganization and would loop back here.
                    case urlType.GetOrganization :
                        return uri + "organizations";                       

                    case urlType.GetInvoiceList:
                        // Reading organization_id here may itself send a web request the first
                        // time it is used.
                        return uri + "invoices?organization_id=" + organization_id + "&date_start=[date_start]&date_end=[date_end]";                        

                    case urlType.GetInvoiceDetail:
                         return uri + "invoices/[invoice_id]?organization_id=" + organization_id;                       

                    case urlType.GetCustomerVendorList:
                          return uri + "contacts?organization_id=" + organization_id;                       

                    case urlType.GetCustomerVendorData:
                         return uri + "contacts/[contact_id]?organization_id=" + organization_id;                       

                    case urlType.GetItemList:
                        return uri + "items?organization_id=" + organization_id;                       

                    case urlType.GetItemData:
                         return uri + "items/[item_id]?organization_id=" + organization_id;                       

                    case urlType.GetPaymentList:
                        return uri + "customerpayments?organization_id=" + organization_id + "&date_start=[date_start]&date_end=[date_end]";                       

                    case urlType.GetPaymentDetail:
                         return uri + "customerpayments/[payment_id]?organization_id=" + organization_id;
                    
                    // Unlisted url types give an empty string, which WebRequest.Create would
                    // reject when passed to postData.
                    default:
                        return string.Empty;
                }
            }

           

        }

    }
}
