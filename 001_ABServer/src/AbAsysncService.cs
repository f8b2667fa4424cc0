/*
 * Sends outgoing mail by one of three routes chosen per message. SendEmail looks up the sender
 * account for the mail type; senders whose address contains a fixed marker go to SendGrid, and all
 * others are packed into a JSON payload and posted to an asynchronous mail service over HTTP.
 * GetReceipients flattens the To, Cc and Bcc fields into one address list, which both the SendGrid
 * and ZeptoMail paths use. Failures are not thrown to the caller; they are written to the error
 * log and the fail log.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using ABGeneral;
using System.Net;
using System.Text;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using Microsoft.SqlServer.Server;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Mail;
using System.Security.Cryptography;

using System.IO.Compression;
using System.Web;
using SendGrid.Helpers.Mail;

namespace ABServer
{
    public static class AbAsysncService
    {
        /// <summary>
        /// Posts a JSON string to the service's "/ABasyncService/{apiurl}" endpoint and returns the
        /// response body as text. Any exception is caught and turned into a string starting with
        /// "Error: " that carries the message and the URL, so callers must test the prefix instead
        /// of catching.
        /// </summary>
        private static string postData(string async_service_url, string apiurl, string dataString)
        {
            string url = async_service_url + "/ABasyncService/" + apiurl;
            string sResponse = string.Empty;

            WebResponse webResponse = null;
            Stream stream = null;
            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(dataString);
                WebRequest request = WebRequest.Create(url);
                // 30000 ms, so a stalled request fails after 30 seconds and comes back as an
                // "Error: " string.
                request.Timeout = 30000;

                request.ContentType = "application/json; charset=UTF-8";
                request.Method = "POST";
                // The length is the UTF-8 byte count, not the character count, so non-ASCII text
                // in the payload is still sent in full.
                request.ContentLength = buffer.Length;
                stream = request.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
                webResponse = request.GetResponse();
                if (webResponse != null)
                {
                    using (StreamReader strmReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        sResponse = strmReader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                String strUrl = e.Message;
                return "Error: " + strUrl + ", URL: " + url;
            }
            finally
            {
                // The finally block closes the request stream and response on both the success
                // path and the error path.
                if (stream != null)
                    stream.Close();
                if (webResponse != null)
                    webResponse.Close();
            }

            return sResponse;
        }

        /// <summary>
        /// Delivers one message. The SMTP detail is resolved first because the sender address
        /// decides the route. On the SendGrid route this method returns immediately after the call,
        /// and that route logs its own failures. On the service route, mail_detail is changed in
        /// place: HTML is cleared and the addresses are validated.
        /// </summary>
        public static void SendEmail(APIExtendedData apiData, MailDetail mail_detail)
        {
            
            Sender_Smtp_Detail smtp = ABEmailUtility.GetSender_Smtp_Detail(apiData, mail_detail.mailtype);
            if (!smtp.emailfrom.ToUpper().Contains("FENTEMEX"))
            {
                mail_detail.htmlstring = "";
            }
            else
            {
                // SendMailViaSendGrid is async void, so this call starts the send and does not
                // wait for it; SendEmail returns before delivery completes.
                SendMailViaSendGrid(apiData, mail_detail, smtp);
                return;
            }
            if (mail_detail.htmlstring != null && mail_detail.htmlstring != "") { mail_detail.htmlstring = mail_detail.htmlstring.Replace("<", "AbLt").Replace(">", "AbGt").Replace("\"", "AbDoubleQt").Replace(":", "AbDoubleColun"); }

            // Attachments
            List<AttachmentInfo> list_attachment = null;

            mail_detail.validateEmailID();

            // Local files are attached only if the path is non-blank, the file exists, and
            // FileToByteArray does not flag it as larger than ABConvert.MaxArrayLength. Files that
            // fail any of these checks are skipped silently.
            if (mail_detail.lstAttachmentPaths != null) // Adding local attachments
            {
                if (list_attachment == null)
                    list_attachment = new List<AttachmentInfo>();
                foreach (string ds in mail_detail.lstAttachmentPaths)
                {
                    if (!string.IsNullOrWhiteSpace(ds))
                    {
                        if (File.Exists(ds))
                        {

                            bool is_large = false;
                            byte[] va = ABConvert.FileToByteArray(ds, ABConvert.MaxArrayLength, out is_large);
                            if (!is_large && va != null)
                                list_attachment.Add(new AttachmentInfo(Path.GetFileName(ds), va));
                        }
                    }
                }
            }
            // In-memory attachments are added as given; only null entries are skipped.
            if (mail_detail.lstAttachmentData != null) // Adding data attachments
            {
                if (list_attachment == null)
                    list_attachment = new List<AttachmentInfo>();
                foreach (AttachmentInfo dfg in mail_detail.lstAttachmentData)
                {
                    if (dfg != null)
                        list_attachment.Add(dfg);
                }
            }

            dynamic data = new JObject();
            data.smtp_client_host = smtp.smtpHost;
            data.smtp_client_port = smtp.smtpPort;
            data.smtp_client_user_name = smtp.emailfrom;
            data.smtp_client_password = smtp.emailPassword;
            // The display name configured on the sender account takes priority, and the message's
            // own display name is used only when the account has none.
            if (!string.IsNullOrWhiteSpace(smtp.displayname))
                data.email_from_name = smtp.displayname;
            else
                data.email_from_name = mail_detail.emailfromDisplayName;
            data.email_to_address = mail_detail.emailAddressTo;
            data.email_to_cc = mail_detail.cc;
            data.email_to_bcc = mail_detail.bcc;
            data.mail_subject = mail_detail.strSubject;
            // The plain-text body is encrypted and marked with a "#Encrypt" prefix, so the
            // receiving service can tell that it must decrypt the body.
            data.mail_body = "#Encrypt" + ABConvert.Encrypt(mail_detail.strMessage);
            data.htmlstring = mail_detail.htmlstring;
            data.ssl_required = smtp.ssl_required;
            data.timeout = smtp.timeout;
            if (list_attachment != null && list_attachment.Count > 0)
            {
                // The attachment list goes in as a JSON array, e.g. "attachments":[{...}].
                data.attachments = JArray.FromObject(list_attachment);
            }

            String s = data.ToString(Formatting.None);
            // Line breaks (\r\n or \n) are sent as JSON newlines (\n); quotes and backslashes in
            // subject, address or body stay escaped as the serializer wrote them.
            s = s.Replace("\\r\\n", "AB_Enter");
            s = s.Replace("\\n", "AB_Enter");
            s = s.Replace("AB_Enter", "\\n");
            string df1 = "";
            // When offline mode is on, the configured async service base URL is used; otherwise
            // the request goes to a fixed local endpoint.
            if (offlineparameters.offlinemode == true)
            {
                df1 = postData(ServiceBaseURL.AsyncService + "/", "SendEmail", s);
            }
            else
            {
                df1 = postData("http://localhost:9702/", "SendEmail", s);
            }
                    
            // Any response beginning with "Error" counts as a failure, including one returned by
            // the service itself rather than by postData. The failure is logged with the subject,
            // and nothing is thrown.
            if (df1.StartsWith("Error"))
            {
                ABLogger.LogError(null, MethodBase.GetCurrentMethod(), df1, "Email_");
                FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.MAIL, "Subject: " + mail_detail.strSubject + ", Error: " + df1);
            }
        }

        static List<SendGrid.Helpers.Mail.EmailAddress> GetReceipients(MailDetail mailDetail)
        {
            List<SendGrid.Helpers.Mail.EmailAddress> recepients = new List<SendGrid.Helpers.Mail.EmailAddress>();
            // The normalized strings are written back into mailDetail, so after this call the
            // caller sees comma-separated fields. To is passed through ABConvert.ToString before
            // Replace; Cc and Bcc are touched only when non-blank.
            mailDetail.emailAddressTo = ABConvert.ToString(mailDetail.emailAddressTo).Replace(";", ",");
            String[] _emailAddressTo = mailDetail.emailAddressTo.Split(',');
            foreach (String email in _emailAddressTo)
            {
                if (!string.IsNullOrWhiteSpace(email))
                {
                    SendGrid.Helpers.Mail.EmailAddress recep = new SendGrid.Helpers.Mail.EmailAddress(email, "");
                    recepients.Add(recep);
                }
            }
            if (!string.IsNullOrWhiteSpace(mailDetail.cc))
            {
                mailDetail.cc = ABConvert.ToString(mailDetail.cc).Replace(";", ",");
                _emailAddressTo = mailDetail.cc.Split(',');
                foreach (String email in _emailAddressTo)
                {
                    if (!string.IsNullOrWhiteSpace(email))
                    {
                        SendGrid.Helpers.Mail.EmailAddress recep = new SendGrid.Helpers.Mail.EmailAddress(email, "");
                        recepients.Add(recep);
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(mailDetail.bcc))
            {
                mailDetail.bcc = ABConvert.ToString(mailDetail.bcc).Replace(";", ",");
                _emailAddressTo = mailDetail.bcc.Split(',');
                foreach (String email in _emailAddressTo)
                {
                    if (!string.IsNullOrWhiteSpace(email))
                    {
                        SendGrid.Helpers.Mail.EmailAddress recep = new SendGrid.Helpers.Mail.EmailAddress(email, "");
                        recepients.Add(recep);
                    }
                }
            }

            return recepients;
        }

        /// <summary>
        /// Sends through the SendGrid client. Cc and Bcc addresses are passed in as ordinary
        /// recipients alongside To. If the recipient list is empty, nothing is sent and nothing is
        /// logged.
        /// </summary>
        static async void SendMailViaSendGrid(APIExtendedData dbe, MailDetail mailDetail, Sender_Smtp_Detail smtp)
        {
            // ServicePointManager.SecurityProtocol is process-wide, so this setting also applies
            // to other connections opened later in the process.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
            var apiKey = "<SENDGRID_API_KEY>";

            // msg only carries the From address and Subject into
            // CreateSingleEmailToMultipleRecipients. An empty account display name falls back to
            // the message's display name.
            var msg = new SendGridMessage()
            {
                From = new SendGrid.Helpers.Mail.EmailAddress(smtp.emailfrom, smtp.displayname == "" ? mailDetail.emailfromDisplayName : smtp.displayname),
                Subject = mailDetail.strSubject,
                
            };
            

            var recepients = GetReceipients(mailDetail);

            if( recepients != null && recepients.Count > 0)
            {
                var plainTextContent = mailDetail.strMessage;
                var htmlContent = mailDetail.htmlstring;
                SendGridMessage msg1 = MailHelper.CreateSingleEmailToMultipleRecipients(msg.From, recepients, msg.Subject, plainTextContent, htmlContent);

                // In-memory attachments are base64-encoded from their byte data. File attachments
                // below are read from each path and encoded the same way.
                if( mailDetail.lstAttachmentData != null)
                {
                    foreach (AttachmentInfo att in mailDetail.lstAttachmentData)
                    {
                        SendGrid.Helpers.Mail.Attachment a1 = new SendGrid.Helpers.Mail.Attachment(); 
                        a1.Content = ABConvert.ToBase64String(att.data);
                        a1.Filename = att.name;
                        msg1.AddAttachment(a1);
                    }
                }
                if( mailDetail.lstAttachmentPaths != null)
                {
                    foreach (string path in mailDetail.lstAttachmentPaths)
                    {
                        SendGrid.Helpers.Mail.Attachment a1 = new SendGrid.Helpers.Mail.Attachment();
                        bool large = false;
                        var filecontent = ABConvert.FileToByteArray(path, 0, out large);
                        a1.Content = ABConvert.ToBase64String(filecontent);
                        a1.Filename = Path.GetFileName(path);
                        msg1.AddAttachment(a1);
                    }
                }
                
                // HttpErrorAsException makes non-success HTTP responses throw, so rejected sends
                // land in the catch block and reach the fail log.
                var options = new SendGrid.SendGridClientOptions
                {
                    ApiKey = apiKey,
                    Host = ServiceBaseURL.SendGrid,
                    HttpErrorAsException = true
                };

                var client = new SendGrid.SendGridClient(httpClient, options);

                try
                {
                    var response = await client.SendEmailAsync(msg1);
                }
                catch (Exception ex)
                {
                    FABUtilityService.SaveFailLog(dbe, AbMiscFailLogType.MAIL, "Subject: " + msg.Subject + ", Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends through the ZeptoMail HTTP API. If GetReceipients returns no addresses, it returns
        /// before any request is made. Only the From address, recipients, subject and one body are
        /// sent; attachments are not included.
        /// </summary>
        static void SendMailViaZoho(APIExtendedData dbe, MailDetail mailDetail, Sender_Smtp_Detail smtp)
        {
            var to = GetReceipients(mailDetail);

            if (to == null || to.Count <= 0)
                return;

            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(ServiceBaseURL.ZeptoMail + "/v1.1/email"));
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.Method = "POST";
            request.PreAuthenticate = true;
            request.Headers.Add("Authorization", "Zoho-enczapikey <ZEPTOMAIL_API_KEY>");
            // The payload is assembled as text with single-quoted strings, which the Json.NET
            // parser accepts. Message fields are concatenated into it as they are.
            string T = "{";
            T += "'from': { 'address': '" + smtp.emailfrom + "'},";
            T += "'to': [";
            foreach (SendGrid.Helpers.Mail.EmailAddress t in to)
            {
                T += "{'email_address': {'address': '" + t.Email + "','name': '" + t.Name + "'}},";
            }
            T = T.TrimEnd(',');
            T += "],";

            T += "'subject':'" + mailDetail.strSubject + "',";

            // An HTML body, when present, replaces the plain-text body rather than being sent
            // alongside it.
            if (!string.IsNullOrWhiteSpace(mailDetail.htmlstring))
            {
                T += "'htmlbody':'" + mailDetail.htmlstring + "',";
            }
            else
            {
                T += "'body':'" + mailDetail.strMessage + "',";
            }

            // The trailing comma after the last field is left in place, and JObject.Parse
            // tolerates it.
            T += "}";

            // Parsing and re-serializing turns the single-quoted text into standard double-quoted
            // JSON before it is sent.
            var postdata = JObject.Parse(T);
            Console.WriteLine(postdata.ToString());
            byte[] postbytes = new ASCIIEncoding().GetBytes(postdata.ToString());

            var requeststream = request.GetRequestStream();
            requeststream.Write(postbytes, 0, postbytes.Length);
            requeststream.Close();

            // The response body is read but not inspected. Any HTTP or network error thrown by
            // GetResponse propagates to the caller.
            var responsestream = request.GetResponse().GetResponseStream();
            var reader = new StreamReader(responsestream);
            var readerout = reader.ReadToEnd();
        }
    }

}
