/*
 * Talks to Amazon's auth and Selling Partner reports endpoints over HTTP. It exchanges an
 * authorization code for a refresh token, creates a report, polls its status and downloads the
 * finished document to a local zip file. Each public method builds its input and sends it through
 * postData, which resolves the URL from url_type, fills in the id placeholder and picks GET or
 * POST. Each then parses the JSON reply and returns an IntegrationRetObject, with the useful value
 * in JsonDataTable. The reportId from ReportRequest is what GetRequestStatus substitutes into its
 * URL, and that call's reportDocumentId is the kind of value GetReport inserts after "DOC-".
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Reflection;
using System.Xml;
using System.Threading;

namespace Integration
{
    public static class AmazonIntegrationNew
    {
        #region Util API Methods
        /// <summary>
        /// Maps each url_type to an endpoint. The status and document URLs keep {reportId} and
        /// {documentId} placeholders that postData replaces, and any unlisted value yields an empty
        /// string.
        /// </summary>
        private static string GetURL(url_type urltype)
        {
            switch (urltype)
            {
                case url_type.GetRefreshToken:
                    return IntegrationBaseURL.AmazonAuth + "/auth/o2/token";
                case url_type.MakeReportRequest:
                    return IntegrationBaseURL.AmazonSellingPartner + "/reports/2021-06-30/reports";
                case url_type.GetReportRequestStatus:
                    return IntegrationBaseURL.AmazonSellingPartner + "/reports/2021-06-30/reports/{reportId}";
                case url_type.GetReport:
                    return IntegrationBaseURL.AmazonSellingPartner + "/reports/2021-06-30/documents/DOC-{documentId}";
                default:
                    return "";
            }
        }

        /// <summary>
        /// POSTs the authorization-code grant as JSON and returns the refresh_token string in
        /// JsonDataTable. A blank reply, which is also what postData returns after a logged
        /// WebException, gives an Error result, as does a reply that converts to null.
        /// </summary>
        public static IntegrationRetObject GetRefreshToken(string auth_token, string client_id, string client_secret)
        {
            dynamic json = new JObject();
            json.grant_type = "authorization_code";
            json.code = auth_token;
            json.redirect_uri = "";
            json.client_id = client_id;
            json.client_secret = client_secret;

            // Formatting.None serializes the body as one compact line, and postData sends exactly
            // this string.
            string dataString = json.ToString(Newtonsoft.Json.Formatting.None);

            string raw_refresh_ret = postData(url_type.GetRefreshToken, dataString);

            if (string.IsNullOrWhiteSpace(raw_refresh_ret))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Amazon GetRefreshToken");
            }
            // A null result from the conversion counts as failure, and the raw body is both logged
            // and placed in the error message.
            dynamic refreshdata = IntegrationConvert.JsonToDynamicObject(raw_refresh_ret);
            if (refreshdata == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Amazon GetRefreshToken Failure : " + raw_refresh_ret, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + raw_refresh_ret);
            }
            IntegrationRetObject d = new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = (string)IntegrationConvert.ToString(refreshdata.refresh_token)
            };
            return d;
        }

        /// <summary>
        /// Requests a report of the mode's report type for the single marketplace in
        /// AmazonIntegration.m_MarketPlaceID. On success the new reportId is returned in
        /// JsonDataTable.
        /// </summary>
        public static IntegrationRetObject ReportRequest(AmazonIntegration.AmazonReportRequestMode ReportRequestMode, string dataStartTime, string dataEndTime)
        {
            dynamic json = new JObject();
            json.reportType = AmazonIntegration.GetReportType(ReportRequestMode);
            // Blank or null start and end times are left out of the body entirely rather than sent
            // as empty fields.
            if (!string.IsNullOrWhiteSpace(dataStartTime))
                json.dataStartTime = dataStartTime;
            if (!string.IsNullOrWhiteSpace(dataEndTime))
                json.dataEndTime = dataEndTime;
            json.marketplaceIds = new JArray(AmazonIntegration.m_MarketPlaceID);

            string dataString = json.ToString(Newtonsoft.Json.Formatting.None);

            string raw_refresh_ret = postData(url_type.MakeReportRequest, dataString);

            if (string.IsNullOrWhiteSpace(raw_refresh_ret))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Amazon ReportRequest");
            }
            dynamic refreshdata = IntegrationConvert.JsonToDynamicObject(raw_refresh_ret);

            if (refreshdata == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Amazon ReportRequest Failure : " + raw_refresh_ret, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + raw_refresh_ret);
            }

            IntegrationRetObject d = new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = (string)IntegrationConvert.ToString(refreshdata.reportId)
            };
            return d;
        }

        /// <summary>
        /// Polls one report with a GET on /reports/{reportId}, the id taking the placeholder's
        /// place in the path.
        /// </summary>
        public static IntegrationRetObject GetRequestStatus(string request_id)
        {
            string raw_refresh_ret = postData(url_type.GetReportRequestStatus, request_id);
            if (string.IsNullOrWhiteSpace(raw_refresh_ret))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Amazon GetRequestStatus for request_id " + request_id);
            }
            dynamic refreshdata = IntegrationConvert.JsonToDynamicObject(raw_refresh_ret);
            if (refreshdata == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Amazon ReportRequest Failure : " + raw_refresh_ret, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + raw_refresh_ret);
            }
            // Only a processingStatus of exactly "DONE" yields Ok with reportDocumentId. Any other
            // status comes back as Pending with the status text as the message, so a caller keeps
            // polling until it gets Ok or Error.
            if ((string)IntegrationConvert.ToString(refreshdata.processingStatus) == "DONE")
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                {
                    JsonDataTable = (string)IntegrationConvert.ToString(refreshdata.reportDocumentId)
                };
            else
                return new IntegrationRetObject(IntegrationReturnCode.Pending, IntegrationConvert.ToString(refreshdata.processingStatus));

        }

        /// <summary>
        /// Fetches the document's metadata with a GET, then downloads the file at its url field.
        /// For example, report_id "123" requests .../documents/DOC-123 and saves the file to the
        /// AmazonReport directory as 123.zip.
        /// </summary>
        public static IntegrationRetObject GetReport(string report_id)
        {
            string raw_refresh_ret = postData(url_type.GetReport, report_id);
            if (string.IsNullOrWhiteSpace(raw_refresh_ret))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Amazon GetReport for request_id " + report_id);
            }
            dynamic refreshdata = IntegrationConvert.JsonToDynamicObject(raw_refresh_ret);
            if (refreshdata == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Amazon GetReport Failure : " + raw_refresh_ret, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + raw_refresh_ret);
            }
            string url_to_download = (string)IntegrationConvert.ToString(refreshdata.url);
            string file_path = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.AmazonReport, false) + "\\" + report_id + ".zip";
            // The download runs outside postData's try/catch, so a failing DownloadFile throws to
            // the caller instead of returning an Error result.
            using (var myWebClient = new System.Net.WebClient())
            {
                myWebClient.DownloadFile(url_to_download, file_path);
            }

            if (!System.IO.File.Exists(file_path))
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to download file from url : " + url_to_download);
            }
            IntegrationRetObject d = new IntegrationRetObject(IntegrationReturnCode.Ok, "")
            {
                JsonDataTable = file_path
            };
            return d;

        }
        #endregion

        /// <summary>
        /// Sends one request and returns the raw response body. When a WebException occurs it logs
        /// it and returns an empty string instead of rethrowing. For POST types dataString is the
        /// JSON body, and for the two GET types it is the id placed into the URL.
        /// </summary>
        private static string postData(url_type urltype, string dataString)
        {
            string url = GetURL(urltype);

            if (urltype == url_type.GetReportRequestStatus)
            {
                url = url.Replace("{reportId}", dataString);
            }
            else if (urltype == url_type.GetReport)
            {
                url = url.Replace("{documentId}", dataString);
            }
            string result = string.Empty;
            try
            {
                // These ServicePointManager settings are process-wide, so TLS 1.2 applies to every
                // later connection the process opens, not only this request.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                var request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                // Timeout is in milliseconds, so 12000000 allows 200 minutes.
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                bool isPost = false;
                if (urltype == url_type.GetReportRequestStatus || urltype == url_type.GetReport)
                {
                    request.Method = "GET";
                    isPost = false;
                }
                else
                {
                    request.Method = "POST";
                    isPost = true;
                }

                if (isPost)
                    request.ContentLength = dataString.Length;
                if (isPost)
                {
                    // The request stream is written and disposed before GetResponse is called,
                    // which completes the body before the reply is read.
                    using (var rqstream = new System.IO.StreamWriter(request.GetRequestStream()))
                        rqstream.Write(dataString);
                    result = string.Empty;
                    using (var rdrstream = new System.IO.StreamReader(request.GetResponse().GetResponseStream()))
                        result = rdrstream.ReadToEnd();

                }
                else
                {
                    // GetResponse throws a WebException for HTTP error statuses, which lands in
                    // the catch below and leaves result empty.
                    var rrrr = request.GetResponse();
                    if (rrrr != null)
                    {
                        using (var rdrstream = new System.IO.StreamReader(rrrr.GetResponseStream()))
                            result = rdrstream.ReadToEnd();
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Amazon Integration : Exception: " + urltype.ToString() + " " + ex.Message +
                    ", Ex.Data: " + ex.Data.ToString(), "Amazon");
            }
            return result;
        }

        /// <summary>
        /// Selects both the endpoint in GetURL and the HTTP method in postData: the first two
        /// values are sent as POST, the last two as GET.
        /// </summary>
        private enum url_type
        {
            GetRefreshToken,
            MakeReportRequest,
            GetReportRequestStatus,
            GetReport
        }
    }
}
