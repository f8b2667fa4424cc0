/*
 * Builds and sends outgoing email, SMS and WhatsApp messages for business documents (vouchers),
 * sign-up and partner requests, and one-time passwords. SendVoucherEmailSMS is the main path. It
 * reads the per-document-type messaging setup and decides which channels fire for the calling
 * event. It then loads the document row, fills placeholder tokens through ParseMessage, optionally
 * renders a PDF print and a view link through GetURL, and hands off to AbAsysncService.SendEmail,
 * SendSMS, SendWhatsAppMessage or SendWABACampaign. SMS and WhatsApp gateways are URL templates
 * whose <AB_MESSAGE>, <AB_NUMBER>, <AB_TemplateID> and <AB_PATH> tokens are filled before a GET
 * request. OTP sending is throttled: LogOTP writes a 30-second log_otp window after each
 * successful OTP SMS, and CanSendOTP reads it before the next one.
 */
using ABGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Mail;
using System.Reflection;
using System.Web;

namespace ABServer
{
    /// <summary>
    /// Static helper class with no instance state. Methods pass the caller's APIExtendedData, which
    /// carries the enterprise, company and user ids used to scope queries and logs. Several methods
    /// accept a null apiData and fall back to service-wide defaults instead of company settings.
    /// </summary>
    public static class ABEmailUtility
    {
        /// <summary>
        /// Resolves the SMTP account for a mail type. It starts from the service-wide host and port
        /// with a fixed no-reply sender, and overrides these with the company's email_config only
        /// for Voucher and PendingDocument mail when apiData is given. Internal join and trial
        /// requests change only the sender address afterwards, so they keep the default host and
        /// password. ssl_required and timeout stay at Sender_Smtp_Detail's own defaults unless the
        /// company override applies.
        /// </summary>
        public static Sender_Smtp_Detail GetSender_Smtp_Detail(APIExtendedData apiData, mailtypes mailtype)
        {
            Sender_Smtp_Detail objSenderSmtpDetail = new Sender_Smtp_Detail();

            objSenderSmtpDetail.smtpHost = ServiceBaseURL.SMTPHost;
            objSenderSmtpDetail.smtpPort = ServiceBaseURL.SMTPPort;
            objSenderSmtpDetail.emailfrom = "donotreply@vendor.example";
            objSenderSmtpDetail.emailPassword = "YOUR_SMTP_PASSWORD";
            objSenderSmtpDetail.displayname = "CalveRia";

            // Only document mail may use the company's own mailbox. Every other mail type goes out
            // through the shared defaults set above, even when the company has configured an
            // account.
            if (mailtype == mailtypes.Voucher || mailtype == mailtypes.PendingDocument)
            {
                if (apiData != null)
                {
                    AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);

                    // All four of sender address, password, SMTP host and a non-zero port must be
                    // present before anything is taken from the company setup. A partial
                    // configuration falls back wholly to the defaults rather than mixing company
                    // and default values. Display name, SSL flag and timeout are copied as they
                    // are, even when blank or zero.
                    if (generalSetup != null && generalSetup.email_config != null &&
                        !string.IsNullOrWhiteSpace(generalSetup.email_config.email_from) &&
                        !string.IsNullOrWhiteSpace(generalSetup.email_config.password) &&
                        !string.IsNullOrWhiteSpace(generalSetup.email_config.smtp) &&
                        generalSetup.email_config.port != 0)
                    {
                        objSenderSmtpDetail.emailfrom = generalSetup.email_config.email_from;
                        objSenderSmtpDetail.emailPassword = generalSetup.email_config.password;
                        objSenderSmtpDetail.smtpHost = generalSetup.email_config.smtp;
                        objSenderSmtpDetail.smtpPort = generalSetup.email_config.port;
                        objSenderSmtpDetail.displayname = generalSetup.email_config.display_name;
                        objSenderSmtpDetail.ssl_required = generalSetup.email_config.ssl_required;
                        objSenderSmtpDetail.timeout = generalSetup.email_config.timeout;
                    }
                }
            }

            // These two types never match the Voucher/PendingDocument branch, so this only swaps
            // the sender address on the default account. Host, port and password remain the
            // service-wide values.
            if ((mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST) || (mailtype == mailtypes.INTERNAL_TRIAL_REQUEST))
            {
                objSenderSmtpDetail.emailfrom = "donotreply1@vendor.example";
            }

            return objSenderSmtpDetail;
        }
        /// <summary>
        /// Sends a fixed internal notification by queueing it through AbAsysncService.SendEmail.
        /// For three mail types the recipients are forced to fixed internal addresses, overwriting
        /// whatever the caller put in emailAddressTo and cc. Other types keep the caller's
        /// recipients. Unlike SendEmail, this writes no communication log and does not run
        /// GetMailBodyAndMessage, so the caller must have filled the subject and body already.
        /// </summary>
        public static void SendGenericMail(APIExtendedData apiData, MailDetail mail_detail)
        {
            string exceptionMessage = string.Empty;

            // A join request goes to the partner-care mailbox with a director in copy. Any cc the
            // caller set is replaced.
            if (mail_detail.mailtype == mailtypes.NEW_PARTNER_JOIN_REQUEST)
            {
                mail_detail.emailAddressTo = "partner.care@vendor.example";
                mail_detail.cc = "director@vendor.example";
            }
            else if (mail_detail.mailtype == mailtypes.TRIAL_REQUEST)
            {
                mail_detail.emailAddressTo = "sales@vendor.example";
            }
            else if (mail_detail.mailtype == mailtypes.NEW_LEAD_ALLOCATED)
            {
                mail_detail.emailAddressTo = "Customercare@vendor.example";
                mail_detail.cc = "manager@partner.example";
            }

            // The sender display name is overwritten for every mail type passing through here,
            // including types that matched none of the branches above.
            mail_detail.emailfromDisplayName = "CalveRia Internal";

            AbAsysncService.SendEmail(apiData, mail_detail);
        }
        /// <summary>
        /// Sends one WhatsApp Business template campaign message to a single number. It returns
        /// without sending when the campaign id is empty, when the company has no WABA url or api
        /// key, or when the campaign row is not found for this enterprise and company. Template
        /// parameters come from the campaign's comma-separated "paramaters" column and are filled
        /// in that order from company data or the voucher row. At most the first attachment path is
        /// sent as media.
        /// </summary>
        internal static void SendWABACampaign(APIExtendedData apiData, string cell_no, string waba_campaign_id, string voucher_id, List<string> attachment_paths = null)
        {
            // A campaign id that converts to Guid.Empty means the document type has no campaign
            // set, so nothing is sent and nothing is logged.
            if (ABConvert.ToGuid(waba_campaign_id) == Guid.Empty)
            {
                return;
            }

            // Both setups are read up front: the general setup supplies the WABA endpoint and key,
            // and the basic setup supplies the company name for the Company_Name parameter.
            AbICompanyGeneralSetup gs = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInformation bi = ServerStatic.GetCompanyBasicSetup(apiData);

            // Both the endpoint url and the api key are required. The user name may be blank.
            if (string.IsNullOrWhiteSpace(gs.waba_info.url) || string.IsNullOrWhiteSpace(gs.waba_info.api_key))
            {
                return;
            }

            string exceptionMessage = "";
            // The lookup is scoped by enterprise and company, so a campaign id belonging to
            // another company yields no row and the method returns quietly.
            DataSet dsWabaCampaign = FABDataService.GetMisc(apiData, "select name, paramaters " +
                " from " + "mst_waba_campaign " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + ABConvert.ToGuid(waba_campaign_id) + "'", DatabaseType.Online, out exceptionMessage, true);

            if (AbValidateData.IsNotValidDataSet(dsWabaCampaign))
            {
                return;
            }

            // Only the first matching row is used; campaign ids are expected to be unique.
            DataRow edrWabaCampaign = dsWabaCampaign.Tables[0].Rows[0];

            Integration.WhatsAppIntegration.MyOperatorInfo myOperatorInfo = new Integration.WhatsAppIntegration.MyOperatorInfo();
            myOperatorInfo.apiKey = gs.waba_info.api_key;
            myOperatorInfo.userName = gs.waba_info.user_name;
            myOperatorInfo.campaignName = ABConvert.ToString(edrWabaCampaign["name"]);
            myOperatorInfo.destination = cell_no;
            // Source, tags and attribute fields are sent blank for every campaign; only name,
            // destination, key, user and parameters vary.
            myOperatorInfo.source = "";
            myOperatorInfo.tags = "";
            myOperatorInfo.attributes = "";
            myOperatorInfo.attribute_name = "";

            // Only attachment_paths[0] is used. Further paths are ignored, and the file name shown
            // to the recipient is the last segment of that path.
            if (attachment_paths != null && attachment_paths.Count > 0)
            {
                myOperatorInfo.media.url = attachment_paths[0];
                myOperatorInfo.media.filename = Path.GetFileName(attachment_paths[0]);
            }

            // The column is read under the spelling "paramaters", which must match the
            // mst_waba_campaign table. A blank value skips the voucher query and sends the
            // template with no parameters.
            string secParams = ABConvert.ToString(edrWabaCampaign["paramaters"]);
            if (!string.IsNullOrWhiteSpace(secParams))
            {
                Guid voucher_guid = ABConvert.ToGuid(voucher_id);

                // Query carries two texts of the same select, the second with every join nested in
                // parentheses. FABDataService chooses which one runs, so a column added to one
                // must be added to the other. The voucher is matched on vid within the caller's
                // enterprise and company.
                DataSet dsVoucher = FABDataService.GetMisc(apiData, new Query(
                            " select t.vno, t.vdate, mst_location.name as location_name, mst_party.name as party_name, t.remark, mst_document_category.name as category_name, mst_ledger.name as ledger_name " +
                            " from log_transaction t " +
                            " left outer join mst_location on mst_location.id = t.branch_id " +
                            " left outer join mst_party on mst_party.id = t.party_id " +
                            " left outer join mst_document_category on mst_document_category.id = t.category_id " +
                            " left outer join mst_ledger on mst_ledger.id = t.gl_id " +
                            " where t.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and t.company_id = '" + apiData.company_id + "' and t.vid = '" + voucher_guid + "'"

                            , " select t.vno, t.vdate, mst_location.name as location_name, mst_party.name as party_name, t.remark, mst_document_category.name as category_name, mst_ledger.name as ledger_name " +
                            " from " +
                            " ((((log_transaction t " +
                            " left outer join mst_location on mst_location.id = t.branch_id) " +
                            " left outer join mst_party on mst_party.id = t.party_id) " +
                            " left outer join mst_document_category on mst_document_category.id = t.category_id) " +
                            " left outer join mst_ledger on mst_ledger.id = t.gl_id) " +
                            " where t.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and t.company_id = '" + apiData.company_id + "' and t.vid = '" + voucher_guid + "'"

                            ), DatabaseType.Online, out exceptionMessage, true);

                // If the voucher is not found, no parameters are added, but the campaign is still
                // sent at the end with an empty parameter list.
                if (!AbValidateData.IsNotValidDataSet(dsVoucher))
                {
                    DataRow dr = dsVoucher.Tables[0].Rows[0];

                    // Each comma-separated entry becomes at most one template parameter. For
                    // example, a column holding three valid non-Nil codes yields three parameters,
                    // in that same order.
                    foreach (string SecParam in secParams.Split(','))
                    {
                        // The entry is converted to an integer and cast to the enum. Nil entries
                        // are skipped entirely and take no position. A number with no matching
                        // case below still adds an empty string, so later parameters keep their
                        // positions.
                        AbWABA_Campaign_Param param = (AbWABA_Campaign_Param)ABConvert.ToInt32(SecParam);

                        if (param == AbWABA_Campaign_Param.Nil)
                        {
                            continue;
                        }

                        string param_value = "";

                        switch (param)
                        {
                            case AbWABA_Campaign_Param.Company_Name:
                            {
                                param_value = bi.company_name;
                                break;
                            }
                            case AbWABA_Campaign_Param.Location_Name:
                            {
                                param_value = ABConvert.ToString(dr["location_name"]);
                                break;
                            }
                            case AbWABA_Campaign_Param.Document_No:
                            {
                                param_value = ABConvert.ToString(dr["vno"]);
                                break;
                            }
                            case AbWABA_Campaign_Param.Document_Date:
                            {
                                // Dates are formatted as two-digit day, two-digit month and
                                // four-digit year separated by dashes. ParseMessage uses slashes
                                // for the same field, so the two channels differ.
                                param_value = ABConvert.ToDateTime(dr["vdate"]).ToString("dd-MM-yyyy");
                                break;
                            }
                            case AbWABA_Campaign_Param.Party_Name:
                            {
                                param_value = ABConvert.ToString(dr["party_name"]);
                                break;
                            }
                            case AbWABA_Campaign_Param.Document_Narration:
                            {
                                param_value = ABConvert.ToString(dr["remark"]);
                                break;
                            }
                            case AbWABA_Campaign_Param.Category_Name:
                            {
                                param_value = ABConvert.ToString(dr["category_name"]);
                                break;
                            }
                            case AbWABA_Campaign_Param.Ledger_Name:
                            {
                                param_value = ABConvert.ToString(dr["ledger_name"]);
                                break;
                            }
                        }
                        
                        // Added even when the value is empty, because the provider matches
                        // template parameters by position.
                        myOperatorInfo.templateParams.Add(param_value);
                    }
                }
            }
            // The call is made whether or not the voucher lookup succeeded. Its result is not
            // checked, and failures are not logged here.
            Integration.WhatsAppIntegration.MyOperator(gs.waba_info.url, myOperatorInfo);
        }
        /// <summary>
        /// Sends one WhatsApp message through either the service-wide default account or the
        /// company's own endpoint. OTPs always use the default account. Ordinary, share, WhatsApp
        /// and loyalty messages are dropped unless the company has its own endpoint. A known
        /// provider host is called through Integration.WhatsAppIntegration with a structured
        /// request. Any other url is treated as a GET template with &lt;AB_MESSAGE&gt;,
        /// &lt;AB_NUMBER&gt; and &lt;AB_PATH&gt; tokens. Failures are written to the fail log and
        /// never reported to the caller.
        /// </summary>
        internal static void SendWhatsAppMessage(APIExtendedData apiData, string cell_no, string sms_message, ABMessageType messageType, List<string> attachment_paths = null)
        {
            // SendVoucherEmailSMS appends the @ABImage marker to its message texts. It has no
            // meaning for WhatsApp and is removed before sending.
            sms_message = sms_message.Replace("@ABImage", "");

            // The default endpoint is fixed from ServiceBaseURL. Comparing url against this value
            // below is how the code detects that no company endpoint was chosen.
            string ALIGK_NONTN_URL = ServiceBaseURL.MessageAutoSender + "/message/new";

            string url = ALIGK_NONTN_URL;
            string user_name = "CalveRia";
            string password = "YOUR_WHATSAPP_PASSWORD";

            // With a null apiData the defaults stay in place, so system messages such as sign-up
            // OTPs can be sent before any company context exists.
            if (apiData != null)
            {
                AbICompanyGeneralSetup gs = ServerStatic.GetCompanyGeneralSetup(apiData);

                // OTPs are excluded so they always go through the default account, even when the
                // company has configured its own WhatsApp endpoint.
                if (!string.IsNullOrWhiteSpace(gs.whatsapp_url) && messageType != ABMessageType.OTP)
                {
                    url = gs.whatsapp_url;
                    user_name = gs.whatsapp_user_name;
                    password = gs.whatsapp_password;
                }
            }

            // The four case labels share one body. These message types must never use the default
            // account: they return when there is no company context or when the defaults were
            // kept. Any other type, such as OTP, continues on the defaults.
            switch (messageType)
            {
                case ABMessageType.Normal_Message:
                case ABMessageType.Share_Document:
                case ABMessageType.Whatsapp_Message:
                case ABMessageType.Loyality_OTP:
                {
                    if (apiData == null)
                    {
                        return;
                    }

                    // The default is recognised by both url and user name. A company that sets its
                    // url to the default value but with its own user name still sends.
                    if (url == ALIGK_NONTN_URL && user_name == "CalveRia")
                    {
                        return;
                    }

                    break;
                }
            }

            // Only message types outside the four guarded above can reach this with the default
            // account, for example OTPs. They get a promotional footer appended before sending.
            if (url == ALIGK_NONTN_URL && user_name == "CalveRia")
            {
                sms_message = sms_message + " **CalveRia - Accounting for Smart Business, Call 1800-000-00-00 for free trial** ";
            }

            // The structured API is used either when the url points at the provider's public host
            // or when it starts with the configured base url. Anything else falls through to the
            // template GET branch below.
            if (url.Contains("app.messageautosender.com") || url.StartsWith(ServiceBaseURL.MessageAutoSender))
            {
                Integration.WhatsAppIntegration.RequestInfo req = new Integration.WhatsAppIntegration.RequestInfo();
                
                req.url = url;
                req.user_name = user_name;
                req.password = password;
                req.phone_no = cell_no;
                req.message = sms_message;
                req.attachment_paths = attachment_paths;

                Integration.IntegrationRetObject ret = Integration.WhatsAppIntegration.SendWhatsAppMessage(req);

                // A non-success return code is logged with the url and the provider's message. The
                // caller continues as if the message was sent.
                if (ret.ReturnCode != Integration.IntegrationReturnCode.SUCCESS)
                {
                    FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.WHATSAPP_SEND, "URL: " + url + ", Error: " + ret.Message);
                }
            }
            else
            {
                string strURLToOpen = "";

                try
                {
                    // The ampersand is turned into the word "and" before escaping, then the whole
                    // message is percent-encoded. For example, "A & B" becomes "A and B" and then
                    // "A%20and%20B". The number is inserted unescaped.
                    strURLToOpen = url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_message.Replace("&", "and"))).Replace("<AB_NUMBER>", cell_no);

                    // <AB_PATH> is filled only when there is an attachment and the template asks
                    // for one. Otherwise the token is removed in the else branch.
                    if (attachment_paths != null && attachment_paths.Count > 0 && strURLToOpen.Contains("<AB_PATH>"))
                    {
                        string attach_path = attachment_paths[0];

                        if (!string.IsNullOrWhiteSpace(attach_path))
                        {
                            bool ret_error_flag = false;
                            // The local file is read into memory, up to ABConvert.MaxArrayLength,
                            // and uploaded under a fresh GUID name with the original extension.
                            // Each send therefore gets its own public link and never overwrites an
                            // earlier upload.
                            byte[] bytes = ABConvert.FileToByteArray(attach_path, ABConvert.MaxArrayLength, out ret_error_flag);
                            string file_name = Guid.NewGuid() + Path.GetExtension(attach_path);
                            FABUtilityService.SaveAttachmentFileToFTPServer("", file_name, bytes, AbFilePath.PDFDOCDOWNLOAD);
                            string url_final = "https://docs.vendor.example/ABDocLink/" + file_name;
                            // The file type is chosen by a substring test on the path. A .pdf path
                            // becomes a pdf parameter and a .jpg or .jpeg path an image parameter.
                            // For any other extension <AB_PATH> remains in the url as literal
                            // text.
                            if (attach_path.Contains(".pdf"))
                            {
                                strURLToOpen = strURLToOpen.Replace("<AB_PATH>", "&pdf=" + url_final);
                            }
                            else if (attach_path.Contains(".jpg") || attach_path.Contains(".jpeg"))
                            {
                                strURLToOpen = strURLToOpen.Replace("<AB_PATH>", "&img1=" + url_final);
                            }
                        }
                    }
                    else
                    {
                        strURLToOpen = strURLToOpen.Replace("<AB_PATH>", "");
                    }
                    // This sets the process-wide ServicePointManager protocol list, so it also
                    // affects every later HTTP request made by the process, not only this one.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURLToOpen);
                    request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                    // Only success or failure of the request matters; the response body is
                    // discarded. An HTTP error status makes GetResponse throw a WebException,
                    // which the catch below logs.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    response.Close();
                }
                catch (Exception ex)
                {
                    // Only the part before the query string is logged. The message text and any
                    // credentials the template carries in its query are kept out of the fail log.
                    FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.WHATSAPP_SEND, "URL: " + strURLToOpen.Split('?')[0] + ", Error: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Sends a plain text message by WhatsApp and, when a DLT template id is supplied, also by
        /// SMS through the company's or the shared gateway. It returns silently for a blank number,
        /// a number shorter than 10 characters, or a blank message. The WhatsApp send obeys
        /// SendWhatsAppMessage's routing rules, so ordinary messages without a company endpoint are
        /// dropped there.
        /// </summary>
        public static void SendGenericSMS(APIExtendedData apiData, string cell_no, string sms_message, ABMessageType messageType, string dlt_approval_id, bool send_whats_also = true)
        {
            // The length test counts every character, so a number with a plus sign or spaces
            // passes with fewer digits. Unlike SendSMS, nothing is trimmed here.
            if (string.IsNullOrWhiteSpace(cell_no) || cell_no.Length < 10 || string.IsNullOrWhiteSpace(sms_message))
            {
                return;
            }

            // WhatsApp is attempted before the DLT check, so a message without a DLT id can still
            // go out on WhatsApp.
            if (send_whats_also)
            {
                SendWhatsAppMessage(apiData, cell_no, sms_message, messageType);
            }

            // Only the exact empty string stops here. A null id continues to SendSMS.
            if (dlt_approval_id == "")
            {
                return;
            }

            // Uses the company's sms_url when set, otherwise the shared gateway. The
            // AbMenuMaster.NONE value recorded in any SMS log means the message is not tied to a
            // document type.
            string sms_url = GetSMSURL(apiData);
            string stop_reason = "";
            SendSMS(apiData, AbMenuMaster.NONE, sms_url, sms_message, cell_no, dlt_approval_id, messageType, out stop_reason);
        }
        /// <summary>
        /// Prepares and queues one email and logs it. It returns true when there is no recipient,
        /// so "nothing to send" counts as success. For the trial, partner-join, post-registration
        /// and welcome types it renders an HTML template and, except for the trial request,
        /// attaches two PDF guides. A partner-join request is queued only in online hosted mode;
        /// otherwise it is skipped but still returns true. An exception while preparing or queueing
        /// is logged and returns false.
        /// </summary>
        internal static bool SendEmail(APIExtendedData apiData, MailDetail mail_detail, string user_id)
        {
            bool return_flag = false;
            
            // Runs before the recipient check so that check sees the cleaned recipient list.
            mail_detail.validateEmailID();

            if (string.IsNullOrWhiteSpace(mail_detail.emailAddressTo))
            {
                return true;
            }

            // A blank sender name is replaced with the product's default display name before it is
            // logged or used in templates.
            if (string.IsNullOrWhiteSpace(mail_detail.emailfromDisplayName))
            {
                mail_detail.emailfromDisplayName = "CalveRia";
            }

            // Sets strSubject, and for OTP and subscription mail also strMessage, before the HTML
            // rendering and communication log below read them.
            GetMailBodyAndMessage(mail_detail);

            string exceptionMessage = string.Empty;

            try
            {
                if (mail_detail.mailtype == mailtypes.INTERNAL_TRIAL_REQUEST || mail_detail.mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST ||
                    mail_detail.mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW || mail_detail.mailtype == mailtypes.WELCOMEAB)
                {
                    // Template and attachment files are looked up in the web service folder,
                    // joined with backslashes as Windows paths.
                    string str = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.WEBSERVICEFOLDER);

                    // INTERNAL_TRIAL_REQUEST is missing from this list, so trial requests get the
                    // HTML body but no attachments.
                    if (mail_detail.mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST || mail_detail.mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW ||
                        mail_detail.mailtype == mailtypes.WELCOMEAB)
                    {
                        // Existing attachments from the caller are kept; the two guides are
                        // appended after them.
                        if (mail_detail.lstAttachmentPaths == null) mail_detail.lstAttachmentPaths = new List<string>();

                        mail_detail.lstAttachmentPaths.Add(str + "\\CalveRia_QuickStartGuide.pdf");
                        mail_detail.lstAttachmentPaths.Add(str + "\\CalveRia_SLA.pdf");
                    }

                    // user_id is passed on to GetURL, which stores it as the GUID in the log_url
                    // row behind the confirmation link.
                    mail_detail.htmlstring = getHtmlStreamString(apiData, mail_detail, user_id);
                }

                // Every type except the partner-join request is queued. The join request is queued
                // only when the service is online and hosted.
                if (mail_detail.mailtype != mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST || (!offlineparameters.offlinemode && FABDataService.IsCalveriaHostedMode()))
                {
                    AbAsysncService.SendEmail(apiData, mail_detail);
                    return_flag = true;
                    // The status is always 1 at this point. A queueing failure throws into the
                    // catch before the log is written, so failures leave no communication log
                    // entry.
                    SaveCommunicationLog(apiData, mail_detail, return_flag ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, "Unable to send message to " + mail_detail.emailAddressTo, "");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Loads an HTML mail template by mail type and fills its text tokens. Registration types
        /// choose a partner or customer subscribe template by partnerType and get a confirmation
        /// link from GetURL; WELCOMEAB chooses a success template; Voucher uses Voucher_Mail.html.
        /// Any other type leaves path empty, so the read fails, is logged, and an empty string is
        /// returned. A read error also returns an empty body instead of throwing.
        /// </summary>
        internal static string getHtmlStreamString(APIExtendedData apiData, MailDetail mail_detail, string user_id)
        {
            Stream stream = null;

            string url = string.Empty;
            string path = string.Empty;
            string mailbody = string.Empty;

            string directorypath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.WEBSERVICEFOLDER);

            if (mail_detail.mailtype == mailtypes.INTERNAL_TRIAL_REQUEST || mail_detail.mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST ||
                    mail_detail.mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW)
            {
                // A non-zero partnerType selects the partner variant of the template.
                if (mail_detail.partnerType != 0)
                {
                    path = directorypath + "\\mail_subscribe_Partner.html";
                }
                else
                {
                    path = directorypath + "\\mail_subscribe.html";
                }

                // GetURL also writes a log_url row. apiData must not be null here because its ids
                // are read directly.
                url = GetURL(apiData, mail_detail.mailtype, apiData.enterprise_id, apiData.company_id, new List<string> { user_id });
            }
            else if (mail_detail.mailtype == mailtypes.WELCOMEAB)
            {
                if (mail_detail.partnerType != 0)
                {
                    path = directorypath + "\\mail_success_Partner.html";
                }
                else
                {
                    path = directorypath + "\\mail_success.html";
                }
            }
            else if (mail_detail.mailtype == mailtypes.Voucher)
            {
                // For voucher mail url stays empty, so the abaccepturl token is replaced with
                // nothing.
                path = directorypath + "\\Voucher_Mail.html";
            }

            try
            {
                stream = File.OpenRead(path);
                // Each Replace works on the result of the previous one. Names and codes are
                // HTML-encoded. The url and strMessage are inserted raw so they can carry markup,
                // such as the document link anchor that SendVoucherEmailSMS appends to the
                // message. The Abprospectname token gets a "Dear " greeting prefix.
                mailbody = new StreamReader(stream).ReadToEnd().Replace("Abprospectname", "Dear " + HttpUtility.HtmlEncode(mail_detail.name)).Replace("abPartnerCode", HttpUtility.HtmlEncode(mail_detail.partnerCode)).Replace("abaccepturl", url).Replace("AbEmailFrom", HttpUtility.HtmlEncode(mail_detail.emailfromDisplayName)).Replace("ABEmailto", HttpUtility.HtmlEncode(mail_detail.name)).Replace("AbEmailMessage", mail_detail.strMessage);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, "Unable to read mail template " + path, "");
            }
            finally
            {
                // Disposing the stream releases the file handle. The reader wrapping it is not
                // kept after ReadToEnd.
                if (stream != null) stream.Dispose();
            }

            return mailbody;
        }
        /// <summary>
        /// Builds the HTML confirmation mail for a point-of-sale order. It runs the Display_Order
        /// query, takes order-level fields from the first row, and turns every row into one
        /// line-item table row. The result is poured into POS_Order_Confirmation.html. It returns
        /// an empty string when the query reports an error or returns no rows, and an empty body
        /// when the template cannot be read.
        /// </summary>
        internal static string getHtmlStreamStringforPOSOrder(APIExtendedData apiData, string order_id)
        {
            string error = string.Empty;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Order, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
              new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, order_id));

            if (!string.IsNullOrWhiteSpace(error))
            {
                return string.Empty;
            }

            if (ABConvert.IsEmptyDataSet(ds))
            {
                return string.Empty;
            }

            // The company's marketplace address is the base of every item link in the table.
            string url = ServerStatic.GetCompanyBasicSetup(apiData).market_place_url;

            // One table-row template with the tokens ABItemImage, ABItemPageUrl, ABItemName,
            // ABQuantity, ABRate and ABAmount. str itself is never modified, so each line item
            // starts again from the clean template.
            string str = "<tr style=\"height:20px; \"> <td style=\"width: 121.944px; height:20px; border:#e5e5e5 solid 1px; text-align:center; padding:10px;\"><img src=\"ABItemImage\"width =\"80\"/></td>";
            str = str + "<td valign=\"top\" style=\"width:300.056px; height:20px; border:#e5e5e5 solid 1px; padding:5px; padding-top:10px;\"><a href=\"" + url + "/itemdescription/ABItemPageUrl\" style= \"font-size: 13px;\" > ABItemName </a><br/>";
            str = str + "<span style=\"font-size:10px;\"></ span ></td>";
            str = str + "<td valign = \"top\" style = \"width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;\"> ABQuantity</td>";
            str = str + "<td valign = \"top\" style = \"width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;\"> ABRate</td>";
            str = str + "<td valign = \"top\" style = \"width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;\"> ABAmount </td></tr>";

            DataRow edr = ds.Tables[0].Rows[0];
            // Both the order link and the account link tokens are filled with the same
            // pos_party_id value.
            string orderurl = ABConvert.ToString(edr["pos_party_id"]);
            string accurl = ABConvert.ToString(edr["pos_party_id"]);
            string orderno = HttpUtility.HtmlEncode(ABConvert.ToString(edr["VNo"]));
            string customerName = HttpUtility.HtmlEncode(ABConvert.ToString(edr["pos_Party_Name"]));
            string shippingAddress = HttpUtility.HtmlEncode(ABConvert.ToString(edr["pos_party_shipping_address"]));
            string id = ABConvert.ToString(edr["id"]);
            string itemdetails = string.Empty;
            // The bill amount is formatted with the row's currency code and a comma group
            // separator; item amounts and rates below use the same formatting.
            string amount = ABConvert.ToCurrencyFormat(ABConvert.ToString(edr["cur_bill_amount"]), ABConvert.ToString(edr["currency_code"]), ",");
            string paymentmode = HttpUtility.HtmlEncode(ABConvert.ToString(edr["payment_mode"]));
            string hexItemimageId = string.Empty;

            // Item images are stored under a company code. A company with a parent company uses
            // the parent's code, so child companies show the parent's item images.
            if (string.IsNullOrWhiteSpace(ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id))
            {
                hexItemimageId = ServerStatic.GetCompanyBasicSetup(apiData).code;
            }
            else
            {
                hexItemimageId = FABUtilityService.GetParentCompanyCode(apiData);
            }

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string itemimage = FABDataService.GetEssentialItemImagePath(hexItemimageId, AbImageType.Thumb, ABConvert.ToString(row["item_code"]), ABConvert.ToString(row["sub_item_code"]), apiData);
                // Backslashes from the stored path are turned into forward slashes so the value
                // works as an image url.
                itemimage = itemimage.Replace("\\", "/");

                // The page path is group name, a backslash, then item name. It is HTML-encoded but
                // its backslash is not converted.
                string itemPageUrl = ABConvert.ToString(row["Item_group_name"]) + "\\" + ABConvert.ToString(row["item_name"]);

                // Every value is HTML-encoded before insertion into the row. Amount and rate use
                // the row's currency code, so mixed-currency lines are formatted individually.
                string finalstring = str.Replace("ABItemImage", HttpUtility.HtmlEncode(itemimage)).Replace("ABItemPageUrl", HttpUtility.HtmlEncode(itemPageUrl)).Replace("ABItemName", HttpUtility.HtmlEncode(ABConvert.ToString(row["item_name"]))).Replace("ABAmount", HttpUtility.HtmlEncode(ABConvert.ToCurrencyFormat(ABConvert.ToString(row["amount"]), ABConvert.ToString(row["currency_code"]), ","))).Replace("ABQuantity", HttpUtility.HtmlEncode(ABConvert.ToString(row["qty"]))).Replace("ABRate", HttpUtility.HtmlEncode(ABConvert.ToCurrencyFormat(ABConvert.ToString(row["rate"]), ABConvert.ToString(row["currency_code"]), ",")));
                itemdetails = itemdetails + finalstring;
            }

            Stream stream = null;

            string path = string.Empty;
            string mailbody = string.Empty;

            path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.WEBSERVICEFOLDER) + "\\POS_Order_Confirmation.html";
            try
            {
                stream = File.OpenRead(path);
                // The line-item HTML is inserted raw, and the id fields are inserted unencoded.
                // Customer name, shipping address, order number and payment mode were encoded when
                // read above.
                mailbody = new StreamReader(stream).ReadToEnd().Replace("AB_YourOrderURL_CustomerID", orderurl).Replace("AB_YourAccountURL_CustomerID", accurl).Replace("AB_Order_No", orderno).Replace("AB_Customer_Name", customerName).Replace("AB_Shipping_Address", shippingAddress).Replace("AB_YourOrderStatusUrl_OrderID", id).Replace("AB_Item_Detail", itemdetails).Replace("ABOrderAmount", amount).Replace("ABPayment", paymentmode);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, "Unable to read mail template " + path, "");
            }
            finally
            {
                if (stream != null) stream.Dispose();
            }

            return mailbody;
        }
        /// <summary>
        /// Writes one row to the communication log. It does nothing when apiData or mail_detail is
        /// null. The three internal registration types are logged in the Static database; every
        /// other type goes to the Online database with the same fifteen parameters in the same
        /// order. The trailing numbers on string parameters are the sizes given to QueryParamML. A
        /// failed write is logged and never rethrown, so it cannot fail the send that called it.
        /// </summary>
        internal static void SaveCommunicationLog(APIExtendedData apiData, MailDetail mail_detail, int status)
        {
            if (apiData == null)
            {
                return;
            }

            if (mail_detail == null)
            {
                return;
            }

            List<SetDataInfo> lst = new List<SetDataInfo>();

            try
            {
                // These types concern sign-up and partner flows, so their log rows go to the
                // Static database rather than to the company's Online data.
                if (mail_detail.mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW || mail_detail.mailtype == mailtypes.INTERNAL_TRIAL_REQUEST || mail_detail.mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST)
                {
                    lst.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveCommunicationLog,
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                                            new QueryParamML(ParamTypeML.Int, (int)mail_detail.mailtype),
                                            new QueryParamML(ParamTypeML.String, mail_detail.strSubject, 200),
                                            new QueryParamML(ParamTypeML.String, mail_detail.strMessage),
                                            new QueryParamML(ParamTypeML.String, mail_detail.emailAddressTo, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.emailfromDisplayName, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.linkpath, 200),
                                            new QueryParamML(ParamTypeML.String, mail_detail.cc, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.bcc, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.name, 100),
                                            new QueryParamML(ParamTypeML.Int, status)));

                }
                else
                {
                    lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCommunicationLog,
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                                            new QueryParamML(ParamTypeML.Int, (int)mail_detail.mailtype),
                                            new QueryParamML(ParamTypeML.String, mail_detail.strSubject, 200),
                                            new QueryParamML(ParamTypeML.String, mail_detail.strMessage),
                                            new QueryParamML(ParamTypeML.String, mail_detail.emailAddressTo, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.emailfromDisplayName, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.linkpath, 200),
                                            new QueryParamML(ParamTypeML.String, mail_detail.cc, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.bcc, 100),
                                            new QueryParamML(ParamTypeML.String, mail_detail.name, 100),
                                            new QueryParamML(ParamTypeML.Int, status)));
                }

                // Only one entry is ever in the list; SetData receives it as a batch of one.
                DataAccess.SetData(apiData, lst);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, "Unable to send message to : " + mail_detail.emailAddressTo, "");
            }
        }
        /// <summary>
        /// Returns the fixed SMS text for an ABSMSType and sets dlt_approval_id to the DLT template
        /// id registered for that text. Placeholders are read by position, so the caller must pass
        /// at least as many values as the chosen text uses, or an IndexOutOfRangeException reaches
        /// the caller. Types with an empty id cannot go out as SMS through SendGenericSMS, and
        /// SendOTP swaps such texts for the sign-up OTP text. Unlisted types return an empty string
        /// and an empty id.
        /// </summary>
        internal static string GetSMSString(ABSMSType sms_type, out string dlt_approval_id, params object[] place_holders)
        {
            dlt_approval_id = "";

            switch (sms_type)
            {
                // Uses three placeholders: the partner name, then phone, then email.
                case ABSMSType.NEW_PARTNER_JOIN_REQUEST:
                {
                    dlt_approval_id = "";
                    return "Calveria new lead allocated to Partner " + ABConvert.ToString(place_holders[0]) + ", Phone: " + ABConvert.ToString(place_holders[1]) + ", Email: " + ABConvert.ToString(place_holders[2]);
                }
                case ABSMSType.NEW_LEAD_ALLOCATED:
                {
                    dlt_approval_id = "";
                    return "Calveria new lead allocated, Name: " + ABConvert.ToString(place_holders[0]) + ", Phone: " + ABConvert.ToString(place_holders[1]) + ", Email: " + ABConvert.ToString(place_holders[2]);
                }
                // Uses one placeholder, the OTP. The DLT id stays empty.
                case ABSMSType.LOYALTY_PWD_CHANGE_OTP:
                {
                    dlt_approval_id = "";
                    return "Dear Sir/Madam, Reference your attempt to redeem loyality poinst into CalveRia.  Your OTP is " + place_holders[0] + ".  Please never share your password / OTP with anyone else.  https://vendor.example";
                }
                // Uses three placeholders: the customer name, the account manager's name and the
                // manager's contact detail.
                case ABSMSType.ASSIGN_ACCOUNT_MANAGER:
                {
                    dlt_approval_id = "";
                    return "Dear " + place_holders[0] + ", we are pleased to assign you account manager " + place_holders[1] + " - " + place_holders[2] + ". Please  feel free to contact for any support required";
                }
                // Uses four placeholders: name, partner type, user name and password. The text is
                // split over several lines with Environment.NewLine.
                case ABSMSType.NEW_PARTNER_CREDENTIALS:
                {
                    dlt_approval_id = "";
                    return "Dear " + place_holders[0] + " , Congratullations !!! You are now part of Calveria team as " + place_holders[1] + " partner. You can Login into Partner dashboard. Credentials are as hereunder. We request to please change your password immediately." + System.Environment.NewLine +
                    System.Environment.NewLine +
                    "URL \t\t: https://solution.vendor.example/#/loginCRM" + System.Environment.NewLine +
                    "User Name \t: " + place_holders[2] + System.Environment.NewLine +
                    "Password   : " + place_holders[3];
                }

                // Uses two placeholders: the applicant's name and the partner type.
                case ABSMSType.NEW_PARTNER_JOIN_REQUEST_CONFIRMATION:
                {
                    dlt_approval_id = "";
                    return "Dear " + place_holders[0] + ", Thanks, we have received your Calveria " + place_holders[1] + " Partner Application. Our team will connect with you for further process.";
                }
                // From here on most texts carry a DLT id, so SendGenericSMS delivers them over SMS
                // as well as WhatsApp.
                case ABSMSType.SUPPORT_DEVELOPMENT:
                {
                    dlt_approval_id = "1007478685981849601";
                    return "Dear " + place_holders[0] + " Thanks for connecting Team CalveRia, issue is related to developement, will be resolved shortly. Please call at 1800-000-00-00 for any further query";
                }
                // Uses two placeholders, the name and the ticket number, and inserts the
                // support_no field into the text.
                case ABSMSType.SUPPORT_CLOSE_INCOMPLETE:
                {
                    dlt_approval_id = "1007546187427301402";
                    return "Dear " + place_holders[0] + " Thanks for contacting Team CalveRia.  We regret to have not been able to provide you the desired solution, as the functionality is currently not available. Current Ticket No. " + place_holders[1] + " stands closed. We have taken due note of the requirement & hope to provide the same in future release / upgrades etc. Please call at " + support_no + " for any further query. We will be delighted to serve you again. https://vendor.example";
                }
                case ABSMSType.SUPPORT_CLOSE_FUTURE:
                {
                    dlt_approval_id = "1007422015992151037";
                    return "Dear " + place_holders[0] + " Thanks for contacting Team CalveRia.  We regret to have not been able to provide you the desired solution, as the functionality is currently not available. Current Ticket No. " + place_holders[1] + " stands closed. We have taken due note of the requirement for release in future upgrades etc. Please call at " + support_no + " for any further query. We will be delighted to serve you again. https://vendor.example";
                }
                // Uses two placeholders, the name and the ticket number, and inserts the
                // support_no field into the text.
                case ABSMSType.CLOSE_ATTEMPTED:
                {
                    dlt_approval_id = "1007829833285301629";
                    return "Dear " + place_holders[0] + " Thanks for contacting Team CalveRia.  Ref. your support tkt , we have been trying to reach you, but without success. Current support ticket No. " + place_holders[1] + "  stands closed. Please call us against at " + support_no + " for any further query. We will be delighted to serve you again. https://vendor.example";
                }
                // The literal "(null null)" is removed from the name, so a name built from two
                // missing parts collapses to nothing. placeholders[2] is read with ToString(), so
                // a null there throws, unlike the other positions.
                case ABSMSType.TICKET_CLOSE_CONFIRMATION:
                {
                    dlt_approval_id = "1007927852522425779";
                    return "Dear " + ABConvert.ToString(place_holders[0]).Replace("(null null)", "") + " Thanks for contacting Team CalveRia, Hope your query was resolved by our executive to your complete satisfaction. Current Ticket No. " + place_holders[1] + " stands closed. Please feel free to call at " + support_no + " for any further issue, we will be delighted to serve you again.  Please click on below link to rate support, will assist us : https://vendor.example/support-rating?id=" + place_holders[2].ToString();
                }
                // COMPANY_CREATE_SUCCESS, HOT_ENQUIRY and INTERESTED_CUST_NOT_CONNECTED return the
                // same text with the same DLT id.
                case ABSMSType.COMPANY_CREATE_SUCCESS:
                {
                    dlt_approval_id = "1107160999955002603";
                    return "Dear " + place_holders[0] + " Thanks for showing interest in Best Business Accounting Solution vendor.example. Team CalveRia will contact you soon, please call at 1800-000-00-00 for any issue";
                }
                case ABSMSType.TRAINING_COMPLETION_CONFIRMATION:
                {
                    dlt_approval_id = "1007267977842154026";
                    return "Dear " + place_holders[0] + " Thanks for your time for CalveRia Training. Hope our executive could explain you the topics for the day. Next Schedule fixed by you : " + place_holders[1] + " Please feel free to call at " + support_no + " for any further query. Please click on below link to rate training, will assist us : https://vendor.example/training-rating?id=" + place_holders[2];
                }
                // placeholders[1] and [2] go into the feedback link's query string as enterprise
                // and user ids, unescaped.
                case ABSMSType.TRAINING_FINAL_COMPLETION_CONFIRMATION:
                {
                    dlt_approval_id = "1007713014470458774";
                    return "Dear " + place_holders[0] + " Thanks for your time for CalveRia Training. Hope our executive could explain you the complete solution and resolved all your queries, Your training is being reported as completed and account transfered to support. Please feel free to call at " + support_no + " for any further query. Please click on below link to rate training, will assist us : https://solution.vendor.example/#/TrainingFeedback?enterprise_id=" + place_holders[1] + "&user_id=" + place_holders[2];
                }
                case ABSMSType.RATING_GOOD:
                {
                    dlt_approval_id = "1107160999915886447";
                    return "Dear " + place_holders[0] + " Thanks for rating Calveria, with this , we become more responsible to provide you better service";
                }
                case ABSMSType.RATING_MODARATE:
                {
                    dlt_approval_id = "1107160999921868684";
                    return "Dear " + place_holders[0] + " Thanks for rating Calveria, We will make our best effort to enable you for better rating next time";
                }
                case ABSMSType.RATING_POOR:
                {
                    dlt_approval_id = "1107160999919611975";
                    return "Dear " + place_holders[0] + " Thanks for rating Calveria, We deeply regret for the inconvinience, our team will get in touch with you to resolve all your pending queries";
                }
                case ABSMSType.REGISTRATION_SUCCESS:
                {
                    dlt_approval_id = "1107160999927219779";
                    return "Dear " + place_holders[0] + " Thanks for registering with CalveRia, Indias No. 1 Cloud Accounting solution. A confirmation mail has been sent to you on id " + place_holders[1] + " please confirm the same to Login. Feel free to contact us at  1800-000-00-00 for any further assistance. We remain committed towards a cherishing experience! https://vendor.example";
                }
                case ABSMSType.HOT_ENQUIRY:
                {
                    dlt_approval_id = "1107160999955002603";
                    return "Dear " + place_holders[0] + " Thanks for showing interest in Best Business Accounting Solution vendor.example. Team CalveRia will contact you soon, please call at 1800-000-00-00 for any issue";
                }
                case ABSMSType.INTERESTED_CUST_NOT_CONNECTED:
                {
                    dlt_approval_id = "1107160999955002603";
                    return "Dear " + place_holders[0] + " Thanks for showing interest in Best Business Accounting Solution vendor.example. Team CalveRia will contact you soon, please call at 1800-000-00-00 for any issue";
                }
                case ABSMSType.POST_REGISTRATION_FOLLOWUP:
                {
                    dlt_approval_id = "1107160999967903366";
                    return "Dear " + place_holders[0] + "  Thanks for subscribing to CalveRia, India's No. 1 Cloud Accounting solution. You will soon be contacted by our support team to walk you through the process of detailed demo / migration etc.  Meanwhile, pl feel free to reach us at " + support_no + " for any further assistance. https://vendor.example";
                }
                // Uses three placeholders: the lead name, phone and email.
                case ABSMSType.DIRECT_LEAD_ALLOCATION_A:
                {
                    dlt_approval_id = "1007485641983135961";
                    return " CalveRia New Lead Assigned : " + place_holders[0] + " Phone : " + place_holders[1] + " Email : " + place_holders[2];
                }
                // Uses five placeholders: the lead's name, phone and email, then the partner's
                // name and a value shown in brackets after it.
                case ABSMSType.PARTNER_LEAD_ALLOCATION_A:
                {
                    dlt_approval_id = "1007161549761177068";
                    return " CalveRia New Lead Assigned : " + place_holders[0] + " Phone : " + place_holders[1] + " Email : " + place_holders[2] + " to Partner : " + place_holders[3] + " (" + place_holders[4] + ")";
                }
                // This case never assigns dlt_approval_id, so it keeps the empty value set at the
                // top.
                case ABSMSType.CALL_COMING_SOON:
                {
                    return "Thanks for registering with CalveRia, India’s No. 1 Cloud Accounting solution. Basis your interest, we have been trying to reach you for a demo.  Please advise convenient time to connect again or please call now " + support_no + " https://vendor.example";
                }
                // Uses two placeholders: a sender prefix, then the amount due.
                case ABSMSType.PAYMENT_REMINDER_A:
                {

                    dlt_approval_id = "1007444305977734942";
                    return place_holders[0] + " : Dear Sir/Madam, Ref your purchase from us, this is to kindly remind that a sum of Rs." + place_holders[1] + " is due for payment. kindly arrange to remit, asap.  Powered by Calveria (https://vendor.example) ";
                }
                // Same as reminder A, plus placeholders[2], the payment link.
                case ABSMSType.PAYMENT_REMINDER_B:
                {
                    dlt_approval_id = "1007864958933684669";
                    return place_holders[0] + " : Dear Sir/Madam, Ref your purchase from us, this is to kindly remind that a sum of Rs." + place_holders[1] + " is due for payment. kindly arrange to remit, asap.  Powered by Calveria (https://vendor.example)  Please click on this link " + place_holders[2] + " to make payment";
                }
                case ABSMSType.OTP_PASSWORD_RESET:
                {
                    dlt_approval_id = "1107160999898423757";
                    return "Dear Sir/Madam, Reference your request for change of password.  Your OTP is " + place_holders[0] + " Please never share your password / OTP with anyone else.  https://vendor.example";
                }
                case ABSMSType.OTP_User_Login:
                {
                    dlt_approval_id = "1107160999910708135";
                    return "Dear Sir/Madam, Reference your attempt to login into CalveRia.  Your OTP is " + place_holders[0] + ".  Please never share your password / OTP with anyone else.  https://vendor.example";
                }
                case ABSMSType.OTP_CRM_Login:
                {
                    dlt_approval_id = "110716099990622679";
                    return "Dear Sir/Madam, Reference your attempt to login into CalveRia CRM.  Your OTP is " + place_holders[0] + ".  Please never share your password / OTP with anyone else.  https://vendor.example";
                }
                case ABSMSType.CHANGE_PASSWORD:
                {
                    dlt_approval_id = "";
                    return "Dear Sir/Madam, Reference your attempt to change password into CalveRia CRM.  Your OTP is " + place_holders[0] + ".  Please never share your password / OTP with anyone else.  https://vendor.example";
                }
                // Uses two placeholders: the website or brand label, then the OTP. SendOTP passes
                // them in that order.
                case ABSMSType.OTP_SIGN_IN:
                {
                    dlt_approval_id = "1007831628893487222";
                    return place_holders[0] + " Please use OTP : " + place_holders[1] + " to complete signup in Calveria ";
                }
                case ABSMSType.OTP_PROFILE_UPDATE:
                {
                    dlt_approval_id = "1007649004537562329";
                    return place_holders[0] + " Please use OTP : " + place_holders[1] + " to complete profile updating";
                }
                // The caller's whole text, with the OTP already inserted by SendOTP, is sent under
                // a fixed DLT id.
                case ABSMSType.OTP_CUSTOM:
                {
                    dlt_approval_id = "1007320290677944621";
                    return ABConvert.ToString(place_holders[0]);
                }
                // Uses one placeholder, the OTP. The DLT id stays empty.
                case ABSMSType.ZENBERO_PATRON_CONTEST_CONGRATS_MESSAGE:
                {
                    dlt_approval_id = "";
                    return " Dear Patron, thank you for signing up for the ZenbeRo Free Screen Guard offer." +
                        "Please use the OTP[ " + place_holders[0] +" ] to complete your registration on www.shop.example ";
                }
                // Returns an empty message with an empty id.
                case ABSMSType.CALVERIA_NEW_LEAD:
                {
                    dlt_approval_id = "";
                    return "";
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns the SMS gateway url template. A company with its own sms_url uses it, as long as
        /// apiData is given. Otherwise the shared gateway template is used, with &lt;AB_NUMBER&gt;,
        /// &lt;AB_MESSAGE&gt; and &lt;AB_TemplateID&gt; tokens. The shared template carries a fixed
        /// account marker that SendSMS and SendVoucherEmailSMS search for to recognise metered
        /// shared-gateway sends.
        /// </summary>
        internal static string GetSMSURL(APIExtendedData apiData)
        {
            string sms_url = "";

            if (apiData != null)
            {
                sms_url = ServerStatic.GetCompanyGeneralSetup(apiData).sms_url;
            }

            if (string.IsNullOrWhiteSpace(sms_url))
            {
                sms_url = ServiceBaseURL.SMSGateway + "/smsaspx?ID=support@vendor.example&Pwd=YOUR_SMS_PASSWORD&PhNo=<AB_NUMBER>&Text=<AB_MESSAGE>&TemplateID=<AB_TemplateID>";
            }

            return sms_url;
        }
        /// <summary>
        /// Sends one SMS by filling the gateway template and issuing a GET request. Whenever it
        /// declines to send, it sets stop_reason and returns normally: for a short number, for an
        /// OTP still inside its 30-second window, and for too little balance on the shared gateway.
        /// After a successful request it charges the company's balance for metered sends and
        /// records OTPs. Request errors are written to the fail log and do not throw.
        /// </summary>
        internal static void SendSMS(APIExtendedData apiData, AbMenuMaster VType, string sms_url, string sms_message, string mobileNumber, string dlt_approval_id, ABMessageType messageType, out string stop_reason)
        {
            // A url containing the shared gateway's account marker means the company has no
            // gateway of its own, so ordinary and share messages are metered against its SMS
            // balance.
            bool custom_sms = sms_url.Contains("support@vendor.example");
            stop_reason = "";

            // The number is trimmed before its length is checked, so surrounding spaces do not
            // count towards the 10 characters.
            if (string.IsNullOrWhiteSpace(mobileNumber) || mobileNumber.Trim().Length < 10)
            {
                stop_reason = "Cell No. length not OK";
                return;
            }

            string urlToOpen = "";

            try
            {
                // CanSendOTP returns false while an earlier OTP to this number is within its
                // 30-second window, so repeated requests are refused.
                if (messageType == ABMessageType.OTP && !CanSendOTP(apiData, mobileNumber))
                {
                    stop_reason = "Cannot send OTP again in short period";
                    return;
                }

                if ((messageType == ABMessageType.Normal_Message || messageType == ABMessageType.Share_Document) && custom_sms)
                {
                    // Balance is estimated at 200 characters per message after the ampersand is
                    // replaced. For example, a 450-character text gives 2.25, rounded up to 3.
                    int message_count = ABConvert.ToInt32(Math.Ceiling((double)sms_message.Replace("&", "and").Length / 200));

                    if (GetSMSBalance(apiData) < message_count)
                    {
                        stop_reason = "Low SMS Balance";
                        return;
                    }
                }

                // When called from SendVoucherEmailSMS the <AB_MESSAGE> token was already filled
                // there, so only the number and template id are replaced at this point.
                urlToOpen = sms_url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_message.Replace("&", "and"))).Replace("<AB_NUMBER>", mobileNumber).Replace("<AB_TemplateID>", dlt_approval_id);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlToOpen);

                // With UseDefaultCredentials the request sends the process's own credentials if
                // the gateway asks for authentication.
                request.UseDefaultCredentials = true;
                request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                response.Close();

                // Logging and balance deduction happen only after GetResponse returned, so a
                // failed request is neither logged nor charged.
                if ((messageType == ABMessageType.Normal_Message || messageType == ABMessageType.Share_Document) && custom_sms)
                {
                    SaveSMSLog(apiData, VType, sms_message.Replace("&", "and"), mobileNumber);
                }

                // The OTP window starts only after a successful send, so a failed send does not
                // block an immediate retry.
                if (messageType == ABMessageType.OTP)
                {
                    LogOTP(apiData, mobileNumber);
                }
            }
            catch (Exception ex)
            {
                // Only the url before the query string is logged, which keeps the message text and
                // gateway account details out of the fail log.
                FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.SMS_SEND, "URL: " + urlToOpen.Split('?')[0] + ", Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the company's remaining SMS balance. In offline mode it posts a JSON object with
        /// company_id to the remote GenericService and reads the integer from JsonDataTable. Online
        /// it calls FABGenericService directly. Any empty or failed offline reply yields 0, which
        /// makes SendSMS stop every metered message with "Low SMS Balance".
        /// </summary>
        internal static int GetSMSBalance(APIExtendedData apiData)
        {
            int balance = 0;

            if (offlineparameters.offlinemode)
            {
                // Assigning a property on the dynamic JObject creates a JSON property of that
                // name, so the body is {"company_id": ...}.
                dynamic jo = new JObject();
                jo.company_id = apiData.company_id;
                string xml = jo.ToString(Newtonsoft.Json.Formatting.None);

                string res = FABDataService.postData("GetSMSBalance", xml, "GenericService", false);

                if (!string.IsNullOrWhiteSpace(res))
                {
                    ABServiceRetObject ret = ABConvert.JsonToClass(typeof(ABServiceRetObject), res) as ABServiceRetObject;

                    if (ret != null && ret.ReturnCode == APIReturnCode.SUCCESS)
                    {
                        balance = ABConvert.ToInt32(ret.JsonDataTable);
                    }
                }
            }
            else
            {
                balance = FABGenericService.GetSMSBalance(apiData.company_id);
            }

            return balance;
        }
        /// <summary>
        /// Logs a metered SMS and deducts its cost from the company balance. Cost is counted at 160
        /// characters per message; for example, a 161-character text is charged 2. The deduction
        /// runs only when the log insert succeeded and is sent as a negative count. Offline it goes
        /// through the remote UpdataSMSBalance call, online directly. Every exception is swallowed
        /// so logging can never fail the send.
        /// </summary>
        private static void SaveSMSLog(APIExtendedData apiData, AbMenuMaster vtype, string message, string to_number)
        {
            try
            {
                int message_count = ABConvert.ToInt32(Math.Ceiling((double)message.Length / 160));

                List<SetDataInfo> lst = new List<SetDataInfo>();

                // The document type is stored as the enum's GetHashCode, which for an int-backed
                // enum is its numeric value. The message is sized at 250 characters and the number
                // at 15, and the status column is always 0.
                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveSMSLog,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, message, 250),
                                new QueryParamML(ParamTypeML.String, to_number, 15),
                                new QueryParamML(ParamTypeML.Int, message_count),
                                new QueryParamML(ParamTypeML.Int, 0)));

                ABServiceRetObject ret = DataAccess.SetData(apiData, lst);

                if (ret.ReturnCode == APIReturnCode.SUCCESS)
                {
                    if (offlineparameters.offlinemode)
                    {
                        dynamic jo = new JObject();
                        jo.company_id = apiData.company_id;
                        jo.message_count = (-1) * message_count;
                        string xml = jo.ToString(Newtonsoft.Json.Formatting.None);

                        FABDataService.postData("UpdataSMSBalance", xml, "GenericService", false);
                    }
                    else
                    {
                        FABGenericService.UpdataSMSBalance(apiData.company_id, (-1) * message_count);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resolves the SMS template text and its DLT id for a document type. A template id that
        /// converts to a GUID is looked for first among the built-in defaults for vtype, then in
        /// con_setup_email_sms_template by id alone. Without an id, a company on the shared gateway
        /// takes the first built-in default, or else the global rows with no enterprise or company.
        /// A company with its own gateway uses its own rows. It returns an empty string, leaving
        /// the id empty, when nothing is found.
        /// </summary>
        private static string GetSMSMessage(APIExtendedData apiData, string sms_template_id, AbMenuMaster vtype, out string dlt_approval_id)
        {
            DataSet dsTemplate = null;
            dlt_approval_id = "";
            
            // GetReplacedSMSTemplate may map the stored id to another one before any lookup, so
            // all comparisons below use the mapped id.
            sms_template_id = FABUtilityService.GetReplacedSMSTemplate(sms_template_id);

            List<AbIEmailSMSTemplate> lstDefaultSMSTemplates = FABUtilityService.GetDefaultSMSTemplate(vtype);

            string exceptionMessage = "";

            // The id lookup is not scoped to the enterprise or company, so any template row
            // matching the GUID is used.
            if (ABConvert.ToGuid(sms_template_id) != Guid.Empty)
            {
                foreach (AbIEmailSMSTemplate ieds in lstDefaultSMSTemplates)
                {
                    if (ABConvert.ToGuid(ieds.id) == ABConvert.ToGuid(sms_template_id))
                    {
                        dlt_approval_id = ieds.dlt_approval_id;
                        return ieds.message;
                    }
                }

                dsTemplate = FABDataService.GetMisc(apiData, "select message, dlt_approval_id " +
                    " from " + "con_setup_email_sms_template " +
                    " where id = '" + ABConvert.ToGuid(sms_template_id) + "'", DatabaseType.Online, out exceptionMessage, true);

                if (!AbValidateData.IsNotValidDataSet(dsTemplate))
                {
                    dlt_approval_id = ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["dlt_approval_id"]);
                    return ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["message"]);
                }
            }
            else
            {
                string add_entry = "";

                // Companies on the shared gateway must use registered default texts, so the
                // built-in list wins before any database lookup.
                if (string.IsNullOrWhiteSpace(ServerStatic.GetCompanyGeneralSetup(apiData).sms_url))
                {
                    if (lstDefaultSMSTemplates.Count > 0)
                    {
                        dlt_approval_id = lstDefaultSMSTemplates[0].dlt_approval_id;
                        return lstDefaultSMSTemplates[0].message;
                    }

                    add_entry = add_entry + " and enterprise_id is null and company_id is null ";
                }
                else
                {
                    add_entry = add_entry + " and enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' ";
                }

                // The mode is fixed to the EVOUCHER numeric value and the type to vtype's. Rows
                // are ordered by is_default descending, so a row flagged as default wins and
                // otherwise the database's order decides.
                dsTemplate = FABDataService.GetMisc(apiData, "select message, dlt_approval_id " +
                    " from " + "con_setup_email_sms_template " +
                    " where mode = " + AbMenuMaster.EVOUCHER.GetHashCode() + " and vtype = " + vtype.GetHashCode() + add_entry +
                    " Order by is_default desc "
                    , DatabaseType.Online, out exceptionMessage, true);

                if (!AbValidateData.IsNotValidDataSet(dsTemplate))
                {
                    dlt_approval_id = ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["dlt_approval_id"]);
                    return ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["message"]);
                }
            }
            
            return string.Empty;
        }
        /// <summary>
        /// Generates an OTP and sends it by SMS and WhatsApp, then returns it so the caller can
        /// verify it later. A blank number or one shorter than 10 characters returns an empty
        /// string and generates no OTP. The text depends on otp_for, but any path whose text has no
        /// DLT id is replaced by the sign-up OTP text before sending. The OTP is returned even when
        /// SendSMS declined or failed.
        /// </summary>
        internal static string SendOTP(APIExtendedData apiData, string cell_no, AbOTPFor otp_for, string message = "", string website = "")
        {
            if (string.IsNullOrWhiteSpace(cell_no) || cell_no.Trim().Length < 10)
            {
                return string.Empty;
            }

            string dlt_approval_id = "";
            // apiData is deliberately passed as null, so OTP SMS always use the shared gateway,
            // ignoring any company sms_url.
            string url = GetSMSURL(null);
            string OTP = FABUtilityService.GenerateOTP();
            // The website label appears in the sign-up, profile-update and fallback texts; it
            // defaults to the product name.
            if (string.IsNullOrWhiteSpace(website))
            {
                website = "CalveRia";
            }

            string message_to_send = "";

            if (otp_for == AbOTPFor.PasswordReset)
            {
                message_to_send = GetSMSString(ABSMSType.OTP_PASSWORD_RESET, out dlt_approval_id, OTP);
            }
            else if (otp_for == AbOTPFor.Loyality)
            {
                message_to_send = GetSMSString(ABSMSType.LOYALTY_PWD_CHANGE_OTP, out dlt_approval_id, OTP);
            }
            else if (otp_for == AbOTPFor.UserLogin)
            {
                // A UserLogin OTP uses the CRM-login text.
                message_to_send = GetSMSString(ABSMSType.OTP_CRM_Login, out dlt_approval_id, OTP);
            }
            else if (otp_for == AbOTPFor.LoginChangePassword)
            {
                // The CHANGE_PASSWORD text has no DLT id, so this text is always replaced by the
                // sign-up text further down.
                message_to_send = GetSMSString(ABSMSType.CHANGE_PASSWORD, out dlt_approval_id, OTP);
            }
            else if (otp_for == AbOTPFor.SignUp)
            {
                message_to_send = GetSMSString(ABSMSType.OTP_SIGN_IN, out dlt_approval_id, website, OTP);
            }
            else if (otp_for == AbOTPFor.PROFILE_UPDATE)
            {
                message_to_send = GetSMSString(ABSMSType.OTP_PROFILE_UPDATE, out dlt_approval_id, website, OTP);
            }
            else if (otp_for == AbOTPFor.CUSTOM)
            {
                // The CUSTOM branch replaces the <<OTP>> token with the code. The fallback branch
                // below uses a different token, <ABOTP>.
                message_to_send = GetSMSString(ABSMSType.OTP_CUSTOM, out dlt_approval_id, message.Replace("<<OTP>>", OTP));
            }
            else if (otp_for == AbOTPFor.CALVERIA_LOGIN)
            {
                // This branch sets no DLT id, so the composed text is always replaced by the
                // sign-up text further down.
                message_to_send =message+" "+OTP;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(message))
                {
                    message_to_send = message.Replace("<ABOTP>", OTP);
                }
                else
                {
                    // Without a caller message the fallback sends "website OTP: code", but it too
                    // has no DLT id and is replaced below.
                    message_to_send = website + " OTP: " + OTP;
                }
            }

            // The rupee sign is removed and & becomes "and". The same replacement on the
            // replacement text below is not repeated.
            message_to_send = message_to_send.Replace("₹", "").Replace("&", "and");

            // An empty DLT id means the text is not registered for SMS, so the whole message
            // becomes the sign-up OTP text. This covers the loyalty, change-password,
            // CALVERIA_LOGIN and fallback paths.
            if (string.IsNullOrWhiteSpace(dlt_approval_id))
            {
                message_to_send = GetSMSString(ABSMSType.OTP_SIGN_IN, out dlt_approval_id, website, OTP);
            }

            string stop_reason = "";
            // The 30-second throttle is applied inside SendSMS, and its stop_reason is ignored
            // here.
            SendSMS(apiData, AbMenuMaster.NONE, url, message_to_send, cell_no, dlt_approval_id, ABMessageType.OTP, out stop_reason);

            // WhatsApp is sent even when the SMS was throttled or failed. As an OTP it always uses
            // the default WhatsApp account.
            SendWhatsAppMessage(apiData, cell_no, message_to_send, ABMessageType.OTP);

            return OTP;
        }
        /// <summary>
        /// Returns whether a new OTP may be sent to this number. With a null apiData there is
        /// nothing to query, so it always allows. It reads the latest valid_upto for the number
        /// from log_otp across all companies. For example, an OTP logged at time t blocks until t
        /// plus 30 seconds: a request at t+10s gets false, one at t+31s gets true. When no row
        /// comes back, sending is allowed.
        /// </summary>
        internal static bool CanSendOTP(APIExtendedData apiData, string phone_no)
        {
            if (apiData == null)
            {
                return true;
            }

            string exceptionMessage = "";

            DataSet ds = FABDataService.GetMisc(apiData, "select max(valid_upto) as valid_upto " +
                " from " + "log_otp " +
                " where phone_no = '" + phone_no.Replace("\\", "").Replace("'", "''") + "'", DatabaseType.Online, out exceptionMessage, true);

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return true;
            }

            if (ABConvert.ToDateTime(ds.Tables[0].Rows[0]["valid_upto"]) < DateTime.Now)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Records a sent OTP with a validity 30 seconds from now, which CanSendOTP reads to block
        /// repeats. With a null apiData nothing is written, matching CanSendOTP allowing every send
        /// in that case.
        /// </summary>
        internal static void LogOTP(APIExtendedData apiData, string phone_no)
        {
            if (apiData == null)
            {
                return;
            }

            List<SetDataInfo> lst = new List<SetDataInfo>();

            lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.log_otp,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.String, phone_no),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now.AddSeconds(30))));

            DataAccess.SetData(apiData, lst);
        }
        /// <summary>
        /// Replaces &lt;Name&gt; tokens, where Name is an ABPlaceHolder enum name, with values from
        /// the document row. A null row returns the text unchanged, tokens included. A token whose
        /// column is missing or whose value is blank is removed. Dates are formatted with slashes
        /// and the company name is cut to 60 characters. When the text uses the loyalty balance
        /// token and the row has a party, the balance is computed and written into the row first.
        /// </summary>
        private static string ParseMessage(APIExtendedData apiData, string data, DataRow dr)
        {
            if (dr == null)
            {
                return data;
            }

            string return_data = data;

            // Maps each placeholder to the row column that supplies its value. Several
            // placeholders may share one column.
            Dictionary<ABPlaceHolder, string> matchvals = new Dictionary<ABPlaceHolder, string>();
            matchvals.Add(ABPlaceHolder.Location_Name, "location_name");
            matchvals.Add(ABPlaceHolder.Party_Name, "party_name");
            matchvals.Add(ABPlaceHolder.Company_Name, "company_name");
            matchvals.Add(ABPlaceHolder.Company_Mobile, "company_mobile");
            matchvals.Add(ABPlaceHolder.Location_Phone, "location_phone");
            matchvals.Add(ABPlaceHolder.Document_No, "document_no");
            matchvals.Add(ABPlaceHolder.Document_Narration, "document_narration");
            matchvals.Add(ABPlaceHolder.Document_Date, "document_date");
            matchvals.Add(ABPlaceHolder.Ref_No, "ref_no");
            matchvals.Add(ABPlaceHolder.Ref_Date, "ref_date");
            matchvals.Add(ABPlaceHolder.Document_Amount, "document_amount");
            matchvals.Add(ABPlaceHolder.Party_Code, "party_code");
            matchvals.Add(ABPlaceHolder.Sms_Send_To, "sms_send_to");
            matchvals.Add(ABPlaceHolder.Email_Send_TO, "email_send_to");
            matchvals.Add(ABPlaceHolder.Party_City_Name, "party_city_name");
            matchvals.Add(ABPlaceHolder.Party_State_Name, "party_state_name");
            matchvals.Add(ABPlaceHolder.Party_Balance, "party_balance");
            matchvals.Add(ABPlaceHolder.Loyality_Points_Balance, "loyality_point_balance");
            matchvals.Add(ABPlaceHolder.shipping_tracking_no, "shipping_tracking_no");
            matchvals.Add(ABPlaceHolder.shipping_date, "shipping_date");
            matchvals.Add(ABPlaceHolder.shipping_url, "shipping_url");
            matchvals.Add(ABPlaceHolder.shipping_company_name, "shipping_company_name");
            // The default SMS templates (GetDefaultSMSTemplate) name the company, the document's number and amount so.
            matchvals.Add(ABPlaceHolder.customer_name, "company_name");
            matchvals.Add(ABPlaceHolder.ref_no, "document_no");
            matchvals.Add(ABPlaceHolder.ref_amount, "document_amount");

            string exceptionMessage = "";

            // The balance query runs only when the text actually asks for it and the row carries a
            // non-empty pos_party_id.
            if (return_data.Contains("<" + ABPlaceHolder.Loyality_Points_Balance.ToString() + ">") && ABConvert.ToGuid(dr["pos_party_id"]) != Guid.Empty)
            {
                DataSet ds = null;

                double bal = 0;

                // Both queries sum earned points minus redeemed points: earn_redeem 0 adds, any
                // other value subtracts. For example, 100 earned and 30 redeemed gives 70. The MDB
                // variant needs iif because that engine lacks CASE.
                if (offlineparameters.isMDBDataModeforService())
                {
                    ds = FABDataService.GetMisc(apiData, "select sum(iif(earn_redeem = 0, points, -points)) as balance " +
                        " from " + "et_loyalty_point " +
                        " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                        " and party_id = '" + dr["pos_party_id"] + "'"
                        , DatabaseType.Online, out exceptionMessage, true);
                }
                else
                {
                    ds = FABDataService.GetMisc(apiData, "select sum(case when earn_redeem = 0 then points else -points end) as balance " +
                        " from " + "et_loyalty_point " +
                        " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                        " and party_id = '" + dr["pos_party_id"] + "'"
                        , DatabaseType.Online, out exceptionMessage, true);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    bal = ABConvert.ToDouble(ds.Tables[0].Rows[0]["balance"]);
                }

                // The balance is written into the row itself so the generic loop below replaces
                // the token from it. The row must therefore contain a loyality_point_balance
                // column, and the caller's row is changed.
                dr["loyality_point_balance"] = bal;
            }

            foreach (ABPlaceHolder ph in matchvals.Keys)
            {
                // Tokens are the enum name in angle brackets and are case-sensitive. For example,
                // Party_Name matches only "<Party_Name>".
                string key = "<" + ph.ToString() + ">";

                if (return_data.Contains(key))
                {
                    // A token with no matching column is removed instead of being left in the
                    // text.
                    if (!dr.Table.Columns.Contains(matchvals[ph]))
                    {
                        return_data = return_data.Replace(key, "");
                        continue;
                    }

                    // A blank value removes the token. The switch below then finds nothing left to
                    // replace.
                    if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr[matchvals[ph]])))
                    {
                        return_data = return_data.Replace(key, "");
                    }

                    switch (ph)
                    {
                        case ABPlaceHolder.Document_Date:
                        case ABPlaceHolder.Ref_Date:
                        case ABPlaceHolder.shipping_date:
                        {
                            // Date placeholders are reformatted as day/month/four-digit year with
                            // slashes, whatever the stored format.
                            return_data = return_data.Replace(key, ABConvert.ToDateTime(dr[matchvals[ph]]).ToString("dd/MM/yyyy"));
                            break;
                        }
                        case ABPlaceHolder.Company_Name:
                        {
                            // Company names longer than 60 characters are truncated so the text
                            // stays within SMS length.
                            return_data = return_data.Replace(key, ABConvert.LeftString(ABConvert.ToString(dr[matchvals[ph]]), 60));
                            break;
                        }
                        default:
                        {
                            return_data = return_data.Replace(key, ABConvert.ToString(dr[matchvals[ph]]));
                            break;
                        }
                    }
                }
            }

            return return_data;
        }
        /// <summary>
        /// Creates a tracked link and records it. A new GUID identifies every link. Registration
        /// types get a confirmation url carrying that GUID and Status=1, logged in log_url with
        /// misc_info[0] as a GUID. Voucher gets an HTML anchor to the document viewer, logged in
        /// log_url_transaction. Any other type returns an empty string and writes nothing.
        /// misc_info must hold the entries each branch reads.
        /// </summary>
        internal static string GetURL(APIExtendedData apiData, mailtypes mailtype, string enterprise_id, string company_id, List<string> misc_info = null)
        {
            Guid id = Guid.NewGuid();

            string exceptionMessage = string.Empty;

            List<SetDataInfo> lst = new List<SetDataInfo>();
            string url = string.Empty;

            if (mailtype == mailtypes.INTERNAL_TRIAL_REQUEST || mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST || mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW)
            {
                string and = "&";

                string buy_now_url = ServerStatic.GetCompanyBasicSetup(apiData).market_place_url;
                
                // The confirmation link carries only the new id; the enterprise, company and user
                // are recovered through the log_url row written below.
                url = "https://solution.vendor.example/#/RegistrationConfirmation?id=" + id + and + "Status=1";

                lst.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.log_url,
                                        new QueryParamML(ParamTypeML.Guid, id),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                        new QueryParamML(ParamTypeML.Int, mailtype.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Int, 0),
                                        new QueryParamML(ParamTypeML.Guid, misc_info[0])));
            }
            else if (mailtype == mailtypes.Voucher)
            {
                // misc_info holds the document number at 0, the print document id at 1, the
                // voucher id at 2 and the numeric document type at 3. The print id is encrypted
                // and then url-encoded so it survives as a query value.
                string token = System.Web.HttpUtility.UrlEncode(ABConvert.EncryptWebRequest(misc_info[1]));
                string link = "https://solution.vendor.example/#/view_document?ID=" + token;
                // The result is text for an HTML mail body: a line break, a caption, then an
                // anchor showing the document number. SendVoucherEmailSMS appends it to the
                // message when the link option is used.
                url = Environment.NewLine + "Click here to view document " + Environment.NewLine + string.Format(" <a href =\"{0}\">" + misc_info[0] + "</a>", link);

                lst.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.log_url_transaction,
                                        new QueryParamML(ParamTypeML.Guid, id),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                        new QueryParamML(ParamTypeML.Int, mailtype.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Int, 0),
                                        new QueryParamML(ParamTypeML.String, misc_info[1], 100),
                                        new QueryParamML(ParamTypeML.Guid, misc_info[2]),
                                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(misc_info[3])),
                                        new QueryParamML(ParamTypeML.String, misc_info[0], 45)));
            }

            // Nothing is written when no branch matched; otherwise the log row is saved before the
            // url is returned.
            if (lst.Count > 0) DataAccess.SetData(apiData, lst);

            return url;
        }
        /// <summary>
        /// Fills in the subject, and for some types the body, of system mail. Registration and
        /// welcome types get a subject only, and their HTML body is rendered separately. ResendOTP
        /// and every unlisted type are left untouched. OTPSend expects the bare OTP in strMessage
        /// and rewrites strMessage around it, so calling this twice would embed the first body as
        /// the OTP.
        /// </summary>
        private static void GetMailBodyAndMessage(MailDetail maildetail)
        {
            if (maildetail.mailtype == mailtypes.INTERNAL_TRIAL_REQUEST || maildetail.mailtype == mailtypes.INTERNAL_NEW_PARTNER_JOIN_REQUEST || 
                maildetail.mailtype == mailtypes.INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW)
            {
                maildetail.strSubject = " CalveRia Subscription Verification";
                return;
            }

            if (maildetail.mailtype == mailtypes.WELCOMEAB)
            {
                maildetail.strSubject = " Congratulations !!! CalveRia Subscription Successful ";
                return;
            }

            if (maildetail.mailtype == mailtypes.ResendOTP)
            {
                return;
            }

            if (maildetail.mailtype == mailtypes.OTPSend)
            {
                // The OTP is taken from strMessage before strMessage is overwritten with the full
                // text.
                string OTP = maildetail.strMessage;
                maildetail.strSubject = " CalveRia Password Reset ";
                maildetail.strMessage = " Dear " + maildetail.name + ", " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += "Greetings from CalveRia Online!" + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += " Your OTP for the password reset is " + Environment.NewLine;
                maildetail.strMessage += Environment.NewLine + "OTP: " + OTP + Environment.NewLine + GetCompanySignature(maildetail.mailtype);

                return;
            }

            if (maildetail.mailtype == mailtypes.SubscribeSuccess)
            {
                maildetail.strSubject = " CalveRia Subscription Rceipt ";
                maildetail.strMessage = " Dear " + maildetail.name + ", " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += "Greetings from CalveRia Online!" + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += " Thanks for purchasing CalveRia Subscription.  " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += " Enclosed is receipt for the same.  " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += " The Invoice/Tax Invoice will be shared with you by accounts department shortly  " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += " Please contact us for any assistance at 1800-000-00-00 or write to us at customercare@vendor.example   " + Environment.NewLine + Environment.NewLine;
                maildetail.strMessage += Environment.NewLine + GetCompanySignature(maildetail.mailtype);

                return;
            }
        }
        /// <summary>
        /// The mail type argument is ignored; every mail type gets the same signature block.
        /// </summary>
        private static string GetCompanySignature(mailtypes mailtype)
        {
            string message = string.Empty;

            message = "for Example Solutions Pvt Ltd " + Environment.NewLine + Environment.NewLine + Environment.NewLine + "Authorised Signatory" + Environment.NewLine;

            return message;
        }
        /// <summary>
        /// Sends a plain-text mail directly over SMTP using the account from GetSender_Smtp_Detail.
        /// Only To, subject and body are set. Cc, bcc, attachments and HTML are not carried over.
        /// Send errors are caught and dropped, and the client and message are disposed in every
        /// case.
        /// </summary>
        private static void SendMailLocal(APIExtendedData apiData, MailDetail mail_detail)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            SmtpClient objSmtpClient = new SmtpClient();
            MailMessage mailMessage = new MailMessage();
            Sender_Smtp_Detail objSender_Smtp_Detail = GetSender_Smtp_Detail(apiData, mail_detail.mailtype);

            objSmtpClient.UseDefaultCredentials = false;
            objSmtpClient.Credentials = new System.Net.NetworkCredential(objSender_Smtp_Detail.emailfrom, objSender_Smtp_Detail.emailPassword);
            objSmtpClient.Host = objSender_Smtp_Detail.smtpHost;
            objSmtpClient.Port = objSender_Smtp_Detail.smtpPort;
            objSmtpClient.EnableSsl = objSender_Smtp_Detail.ssl_required;
            mailMessage = new MailMessage();
            mailMessage.From = new MailAddress(objSender_Smtp_Detail.emailfrom, objSender_Smtp_Detail.displayname);

            if (!string.IsNullOrWhiteSpace(mail_detail.emailAddressTo))
            {
                // Semicolons become commas so both separators work. For example, two addresses
                // separated by a semicolon become two recipients.
                mail_detail.emailAddressTo = mail_detail.emailAddressTo.Replace(";", ",");
                foreach (string to_email in mail_detail.emailAddressTo.Split(','))
                {
                    mailMessage.To.Add(new MailAddress(to_email));
                }
            }

            mailMessage.Subject = mail_detail.strSubject;
            mailMessage.Body = mail_detail.strMessage;

            try
            {
                // The timeout is in milliseconds, so the send gets 50 seconds.
                objSmtpClient.Timeout = 50000;
                objSmtpClient.Send(mailMessage);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
            }
            finally
            {
                if (mailMessage != null)
                {
                    // The credentials are reset to the default network credentials before the
                    // client is disposed.
                    objSmtpClient.UseDefaultCredentials = true;
                    objSmtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    mailMessage.Attachments.Dispose();
                    mailMessage.AlternateViews.Dispose();
                    mailMessage.Dispose();
                    mailMessage = null;
                }

                objSmtpClient.Dispose();
            }
        }
        
        internal static bool UseNewMailSystem = false;

        // Phone numbers
        private static string support_no = "+91 9000000000";

        /// <summary>
        /// Sends a document's configured email, SMS and WhatsApp messages for an event or an
        /// explicit user action. The messaging setup is read for FormatVType, while the document
        /// table and print use VType. It returns SUCCESS without sending when no channel applies or
        /// the document row is not found. In offline mode with a document link it also returns the
        /// link and PDF file. Exceptions are logged and returned as EXCEPTION_OCCURRED.
        /// </summary>
        internal static ABServiceRetObject SendVoucherEmailSMS(APIExtendedData apiData, AbMenuMaster VType, string vid, ABCalledFrom called_from, AbMenuMaster FormatVType = AbMenuMaster.NONE)
        {
            // FormatVType lets one document type borrow another's messaging setup and SMS
            // templates. By default it equals VType.
            if (FormatVType == AbMenuMaster.NONE)
            {
                FormatVType = VType;
            }

            try
            {
                string pdf_path = string.Empty;
                string vid_print_doc = string.Empty;

                if (VType == AbMenuMaster.NONE)
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "API: SendVoucherEmailSMS " + Environment.NewLine + "Vtype is None");
                }

                if (ABConvert.ToGuid(vid) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "API: SendVoucherEmailSMS " + Environment.NewLine + "empty voucher id");
                }

                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "Error");

                // The setup comes back as JSON in JsonDataTable; a failed or null result is passed
                // back to the caller unchanged.
                ret = FABConfigurationService.Display_EmailSMSSetup(apiData, FormatVType.GetHashCode(), null);

                if (ret == null || ret.ReturnCode != APIReturnCode.SUCCESS)
                {
                    return ret;
                }

                AbEmail_SMSConfiguration email_sms_config = ABConvert.JsonToClass(typeof(AbEmail_SMSConfiguration), ret.JsonDataTable) as AbEmail_SMSConfiguration;

                // A setup that cannot be deserialised is reported as SUCCESS with a message, so
                // callers do not treat it as an error.
                if (email_sms_config == null)
                {
                    return new ABServiceRetObject(APIReturnCode.SUCCESS, "API: SendVoucherEmailSMS " + Environment.NewLine + "Unable to cast in email_sms_config");
                }

                bool send_email = false;
                bool send_sms = false;
                bool send_whatsapp = false;

                // For document events, each channel fires when its send_on is AUTOMATIC or matches
                // the event. Creation matches ON_CREATION, editing ON_EDITING, and manual or
                // automatic approval ON_FINAL_APPROVAL. An AUTOMATIC channel is skipped on
                // auto-approval, so it fires on create, edit and manual approval only. For
                // example, email_send_on set to ON_FINAL_APPROVAL with VoucherAutoApproved sends
                // the email.
                switch (called_from)
                {
                    case ABCalledFrom.VoucherCreate:
                    case ABCalledFrom.VoucherEdit:
                    case ABCalledFrom.VoucherApproved:
                    case ABCalledFrom.VoucherAutoApproved:
                    {
                        if (!(called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.email_send_on == ABDocumentEvent.AUTOMATIC))
                        {
                            if (email_sms_config.email_send_on == ABDocumentEvent.AUTOMATIC ||
                                (called_from == ABCalledFrom.VoucherCreate && email_sms_config.email_send_on == ABDocumentEvent.ON_CREATION) ||
                                (called_from == ABCalledFrom.VoucherEdit && email_sms_config.email_send_on == ABDocumentEvent.ON_EDITING) ||
                                (called_from == ABCalledFrom.VoucherApproved && email_sms_config.email_send_on == ABDocumentEvent.ON_FINAL_APPROVAL) ||
                                (called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.email_send_on == ABDocumentEvent.ON_FINAL_APPROVAL)
                                )
                            {
                                send_email = true;
                            }
                        }

                        if (!(called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.sms_send_on == ABDocumentEvent.AUTOMATIC))
                        {
                            if (email_sms_config.sms_send_on == ABDocumentEvent.AUTOMATIC ||
                                (called_from == ABCalledFrom.VoucherCreate && email_sms_config.sms_send_on == ABDocumentEvent.ON_CREATION) ||
                                (called_from == ABCalledFrom.VoucherEdit && email_sms_config.sms_send_on == ABDocumentEvent.ON_EDITING) ||
                                (called_from == ABCalledFrom.VoucherApproved && email_sms_config.sms_send_on == ABDocumentEvent.ON_FINAL_APPROVAL) ||
                                (called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.sms_send_on == ABDocumentEvent.ON_FINAL_APPROVAL)
                                )
                            {
                                send_sms = true;
                            }
                        }

                        // The same rule as email and SMS, written as one condition.
                        if (!(called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.whatsapp_send_on == ABDocumentEvent.AUTOMATIC) &&
                            (email_sms_config.whatsapp_send_on == ABDocumentEvent.AUTOMATIC ||
                                (called_from == ABCalledFrom.VoucherCreate && email_sms_config.whatsapp_send_on == ABDocumentEvent.ON_CREATION) ||
                                (called_from == ABCalledFrom.VoucherEdit && email_sms_config.whatsapp_send_on == ABDocumentEvent.ON_EDITING) ||
                                (called_from == ABCalledFrom.VoucherApproved && email_sms_config.whatsapp_send_on == ABDocumentEvent.ON_FINAL_APPROVAL) ||
                                (called_from == ABCalledFrom.VoucherAutoApproved && email_sms_config.whatsapp_send_on == ABDocumentEvent.ON_FINAL_APPROVAL)
                                ))
                        {
                            send_whatsapp = true;
                        }

                        break;
                    }

                    // Explicit user actions. Any of these three sends email, and SendEmailSMS adds
                    // SMS and WhatsApp.
                    case ABCalledFrom.SendEmail:
                    case ABCalledFrom.SendEmailSMS:
                    case ABCalledFrom.SendEmailLink:
                    {
                        send_email = true;
                        if (called_from == ABCalledFrom.SendEmailSMS)
                        {
                            send_sms = true;
                            send_whatsapp = true;
                        }
                        break;
                    }

                    default:
                    {
                        // SendEmailSMS is already handled by the case above, so in practice only
                        // SendSMS and SendWhatsApp set channels here. Any other value sends
                        // nothing.
                        if (called_from == ABCalledFrom.SendSMS || called_from == ABCalledFrom.SendEmailSMS)
                        {
                            send_sms = true;
                            send_whatsapp = true;
                        }
                        else if (called_from == ABCalledFrom.SendWhatsApp)
                        {
                            send_whatsapp = true;
                        }

                        break;
                    }
                }

                // With no channel selected it returns before touching the document, so the setup
                // lookup is the only work done.
                if (!send_email && !send_sms && !send_whatsapp)
                {
                    return new ABServiceRetObject(APIReturnCode.SUCCESS);
                }

                // An empty table name means the document type has no table. The document is then
                // not loaded, edr stays null and the placeholders are left unfilled.
                string table_name = FABUtilityService.GetTableName(VType, false);

                string email_mobile_order = "";
                string other_fields = "";

                // These fragments are spliced verbatim into the Get_Voucher_Email_SMS query. The
                // MDB one is an iif argument list and the other a CASE branch, each in the dialect
                // of its database mode.
                if (table_name == "tr_delivery" || table_name == "tr_estimate" || table_name == "tr_invoice" || table_name == "tr_order" || table_name == "tr_payment")
                {
                    if (offlineparameters.isMDBDataModeforService())
                    {
                        email_mobile_order = " doc.id is not null, doc.party_email, ";
                    }
                    else
                    {
                        email_mobile_order = " when doc.id is not null then doc.party_email  ";
                    }
                }

                // Tables without reference fields select empty literals under the same names. The
                // row then always has ref_no and ref_date columns, and ParseMessage removes those
                // tokens as blank.
                if (table_name == "tr_invoice" || table_name == "tr_delivery" || table_name == "tr_estimate" ||
                    table_name == "tr_expense_journal" || table_name == "tr_market_place_payment" || table_name == "tr_order")
                {
                    other_fields = ", doc.ref_no, doc.ref_date ";
                }
                else
                {
                    other_fields = ", '' as ref_no, null as ref_date ";
                }

                // The shipping tracking number and date follow the same rule: real columns for the
                // four tables that have them, empty literals otherwise.
                if (table_name == "tr_invoice" || table_name == "tr_delivery" || table_name == "tr_estimate" || table_name == "tr_order")
                {
                    other_fields = other_fields + ", doc.shipping_tracking_no, doc.shipping_date ";
                }
                else
                {
                    other_fields = other_fields + ", '' as shipping_tracking_no, null as shipping_date ";
                }

                if (table_name == "tr_invoice" || table_name == "tr_delivery" || table_name == "tr_estimate" || table_name == "tr_order")
                {
                    // The transporter lookup is added only when the email or WhatsApp text uses
                    // the token; the SMS template is not checked. Otherwise an empty literal keeps
                    // the column present.
                    if (email_sms_config.email_message.Contains("<" + ABPlaceHolder.shipping_url + ">") ||
                        email_sms_config.whatsapp_message.Contains("<" + ABPlaceHolder.shipping_url + ">"))
                    {
                        other_fields = other_fields + ", (select website_url from " + "mst_transporter where id = doc.shipping_company_id limit 1) as shipping_url ";
                    }
                    else
                    {
                        other_fields = other_fields + ", '' as shipping_url ";
                    }
                }
                else
                {
                    other_fields = other_fields + ", '' as shipping_url ";
                }

                if (table_name == "tr_invoice" || table_name == "tr_delivery" || table_name == "tr_estimate" || table_name == "tr_order")
                {
                    if (email_sms_config.email_message.Contains("<" + ABPlaceHolder.shipping_company_name + ">") ||
                        email_sms_config.whatsapp_message.Contains("<" + ABPlaceHolder.shipping_company_name + ">"))
                    {
                        other_fields = other_fields + ", (select name from " + "mst_transporter where id = doc.shipping_company_id limit 1) as shipping_company_name ";
                    }
                    else
                    {
                        other_fields = other_fields + ", '' as shipping_company_name ";
                    }
                }
                else
                {
                    other_fields = other_fields + ", '' as shipping_company_name ";
                }


                string exceptionMessage = "";
                DataSet dsDoc = null;
                DataRow edr = null;
                string email_address = "";
                string mobile_number = "";
                string razorpay_url = "";

                if (table_name != "")
                {
                    dsDoc = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Get_Voucher_Email_SMS, out exceptionMessage,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, email_mobile_order),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, other_fields));
                    
                    // A query error is returned to the caller with its message. Only an empty
                    // result is treated as "nothing to send".
                    if (!string.IsNullOrWhiteSpace(exceptionMessage))
                    {
                        return new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "API: SendVoucherEmailSMS " + Environment.NewLine + exceptionMessage);
                    }

                    if (ABConvert.IsEmptyDataSet(dsDoc))
                    {
                        return new ABServiceRetObject(APIReturnCode.SUCCESS);
                    }

                    edr = dsDoc.Tables[0].Rows[0];

                    // The row supplies its own recipients and an optional payment link. Several
                    // numbers can be given, separated by commas.
                    email_address = ABConvert.ToString(edr["email_send_to"]);
                    mobile_number = ABConvert.ToString(edr["sms_send_to"]);
                    razorpay_url = ABConvert.ToString(edr["razor_pay_link"]);

                    // A fixed number from the setup is always added. For example, a row number A
                    // with a fixed number B gives "A,B", and a blank row number gives just "B".
                    if (!string.IsNullOrWhiteSpace(email_sms_config.sms_fix_number))
                    {
                        if (string.IsNullOrWhiteSpace(mobile_number))
                        {
                            mobile_number = mobile_number + email_sms_config.sms_fix_number;
                        }
                        else
                        {
                            mobile_number = mobile_number + "," + email_sms_config.sms_fix_number;
                        }
                    }
                }

                string dlt_approval_id = "";

                string sms_message = "";

                // The SMS text is resolved only when SMS is selected. Email and WhatsApp texts are
                // always parsed, because the link checks below read them.
                if (send_sms)
                {
                    sms_message = GetSMSMessage(apiData, email_sms_config.sms_template_id, FormatVType, out dlt_approval_id);
                    sms_message = ParseMessage(apiData, sms_message, edr);
                }

                string email_subject = ParseMessage(apiData, email_sms_config.email_subject, edr);

                string email_message = ParseMessage(apiData, email_sms_config.email_message, edr);
                // The literal text "u000a" marks a paragraph break, and <NewLine1>, <NewLine2> and
                // <NewLine3> insert one, two or three line breaks.
                email_message = email_message.Replace("u000a", Environment.NewLine + Environment.NewLine);
                email_message = email_message.Replace("<NewLine1>", Environment.NewLine);
                email_message = email_message.Replace("<NewLine2>", Environment.NewLine + Environment.NewLine);
                email_message = email_message.Replace("<NewLine3>", Environment.NewLine + Environment.NewLine + Environment.NewLine);

                // The @ABImage marker is appended to email and WhatsApp texts alike;
                // SendWhatsAppMessage strips it before sending.
                email_message = email_message + Environment.NewLine + Environment.NewLine + "@ABImage";

                string whatsapp_message = ParseMessage(apiData, email_sms_config.whatsapp_message, edr);
                whatsapp_message = whatsapp_message.Replace("u000a", Environment.NewLine + Environment.NewLine);
                whatsapp_message = whatsapp_message.Replace("<NewLine1>", Environment.NewLine);
                whatsapp_message = whatsapp_message.Replace("<NewLine2>", Environment.NewLine + Environment.NewLine);
                whatsapp_message = whatsapp_message.Replace("<NewLine3>", Environment.NewLine + Environment.NewLine + Environment.NewLine);

                whatsapp_message = whatsapp_message + Environment.NewLine + Environment.NewLine + "@ABImage";

                MailDetail mail_detail = new MailDetail();

                ABServiceRetObject ret_obj_pdf_print = new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED);

                // A PDF print is produced only when something will use it. That means a link send,
                // a link token in the WhatsApp or SMS text, an <AB_PATH> WhatsApp url, a WhatsApp
                // attachment, or any email attachment option, even when email is not selected.
                if (called_from == ABCalledFrom.SendEmailLink || (send_whatsapp && whatsapp_message.Contains("<ABDocLink>")) ||
                    (send_whatsapp && ServerStatic.GetCompanyGeneralSetup(apiData).whatsapp_url.Contains("<AB_PATH>")) ||
                    (send_whatsapp && email_sms_config.whatsapp_send_print_doc_attachment) ||
                    email_sms_config.email_attachment_option != AbEmail_AttachmentOption.NONE ||
                    (send_sms && sms_message.Contains("<ABDocLink>"))
                    )
                {
                    // VType is cast to ABPrintMenuMaster, so the two enums must share numeric
                    // values. One PDF copy is requested, digitally signed when the setup asks for
                    // it.
                    ret_obj_pdf_print = FABUtilityService.GetDocumentPrint(apiData, vid, "", (ABPrintMenuMaster)VType, 1, AbFileTypes.Pdf, false, email_sms_config.send_digitally_signed_document);

                    if (ret_obj_pdf_print != null)
                    {
                        if (ret_obj_pdf_print.ReturnCode == APIReturnCode.SUCCESS)
                        {
                            if (!string.IsNullOrWhiteSpace(ret_obj_pdf_print.IDValue))
                            {
                                // IDValue identifies the stored print and is what the view links
                                // encrypt. JsonDataTableExtn is the file path used for
                                // attachments.
                                vid_print_doc = ret_obj_pdf_print.IDValue;

                                // A tracked link is created for link sends and for any text
                                // containing <ABDocLink>. GetURL returns it as an HTML anchor.
                                if (called_from == ABCalledFrom.SendEmailLink || email_sms_config.email_attachment_option == AbEmail_AttachmentOption.EMAIL_LINK ||
                                    (send_sms && sms_message.Contains("<ABDocLink>")) || (send_whatsapp && whatsapp_message.Contains("<ABDocLink>"))
                                    )
                                {
                                    string ir1 = apiData.enterprise_id;
                                    string ir2 = apiData.company_id;

                                    List<string> misc_value = new List<string>();
                                    // The link's visible text is the document number, so edr must
                                    // have been loaded.
                                    misc_value.Add(ABConvert.ToString(edr["document_no"]));
                                    misc_value.Add(vid_print_doc);
                                    misc_value.Add(vid);
                                    misc_value.Add(VType.GetHashCode().ToString());

                                    pdf_path = GetURL(apiData, mailtypes.Voucher, ir1, ir2, misc_value);
                                }

                                // In effect this is true only when the option is ATTACHMENT and
                                // the call is not SendEmailLink.
                                if (called_from != ABCalledFrom.SendEmailLink && email_sms_config.email_attachment_option != AbEmail_AttachmentOption.NONE &&
                                    email_sms_config.email_attachment_option == AbEmail_AttachmentOption.ATTACHMENT
                                    )
                                {
                                    // The PDF becomes the first attachment. The document's own
                                    // attachments are appended after it further down.
                                    mail_detail.lstAttachmentPaths = new List<string>() { ret_obj_pdf_print.JsonDataTableExtn };
                                }
                            }
                        }
                    }
                }

                ABServiceRetObject message_complete_ret_obj = new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "");

                if (send_email)
                {
                    mail_detail.mailtype = mailtypes.Voucher;
                    mail_detail.emailAddressTo = email_address;
                    mail_detail.strSubject = email_subject;
                    mail_detail.strMessage = email_message;

                    // For link mode the HTML anchor from GetURL is appended to the body, which
                    // getHtmlStreamString then inserts raw into the voucher template.
                    if (called_from == ABCalledFrom.SendEmailLink || email_sms_config.email_attachment_option == AbEmail_AttachmentOption.EMAIL_LINK)
                    {
                        mail_detail.strMessage = mail_detail.strMessage + pdf_path;
                    }

                    mail_detail.cc = email_sms_config.email_cc;
                    mail_detail.bcc = email_sms_config.email_bcc;
                    // The sender display name is the document's company name rather than a fixed
                    // label.
                    mail_detail.emailfromDisplayName = ABConvert.ToString(edr["company_name"]);
                    mail_detail.linkpath = string.Empty;
                    mail_detail.validateEmailID();

                    // The document's own attachments are added only when the setup asks and vid is
                    // a valid GUID. Items with a url are sent as paths and items with stored bytes
                    // as in-memory data.
                    if (email_sms_config.email_send_voucher_attachment && AbValidateData.IsValidGUID(vid))
                    {
                        List<AbAttachment> lst = FABDataService.Display_DocumentAttachmentListForMail(apiData, vid, true);

                        if (lst != null && lst.Count > 0)
                        {
                            if (mail_detail.lstAttachmentPaths == null) mail_detail.lstAttachmentPaths = new List<string>();
                            if (mail_detail.lstAttachmentData == null) mail_detail.lstAttachmentData = new List<AttachmentInfo>();

                            foreach (var item in lst)
                            {
                                if (!string.IsNullOrWhiteSpace(item.url))
                                {
                                    mail_detail.lstAttachmentPaths.Add(item.url);
                                }
                                else
                                {
                                    if (item.attachment != null)
                                    {
                                        mail_detail.lstAttachmentData.Add(new AttachmentInfo(item.file_name, item.attachment));
                                    }
                                }

                                ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Voucher Attachment Path : " + item.url, "");
                            }
                        }
                    }

                    // validateEmailID may have cleared the recipient, in which case no mail is
                    // rendered or logged.
                    if (!string.IsNullOrWhiteSpace(mail_detail.emailAddressTo))
                    {
                        string strmail = string.Empty;

                        // Point-of-sale orders use the order confirmation template. Every other
                        // type uses Voucher_Mail.html with the message inserted.
                        if (VType == AbMenuMaster.POS_SALES_ORDER)
                        {
                            strmail = getHtmlStreamStringforPOSOrder(apiData, vid);
                        }
                        else
                        {
                            strmail = getHtmlStreamString(apiData, mail_detail, vid);
                        }

                        mail_detail.htmlstring = strmail;
                        AbAsysncService.SendEmail(apiData, mail_detail);
                        // Logged with status 1 straight after queueing; delivery itself is not
                        // confirmed here.
                        SaveCommunicationLog(apiData, mail_detail, 1);
                    }
                }

                if (send_sms && !string.IsNullOrWhiteSpace(mobile_number) && !string.IsNullOrWhiteSpace(sms_message))
                {
                    string sms_url = GetSMSURL(apiData);
                    bool custom_sms = sms_url.Contains("support@vendor.example");

                    // For SMS the link is rebuilt as a bare url from the print id, because the
                    // HTML anchor from GetURL would not work in a text. pdf_path is overwritten,
                    // so the WhatsApp block and the offline return also see the bare url.
                    if (!string.IsNullOrWhiteSpace(pdf_path))
                    {
                        string token = System.Web.HttpUtility.UrlEncode(ABConvert.EncryptWebRequest(vid_print_doc));
                        pdf_path = "https://solution.vendor.example/#/view_document?ID=" + token;
                        sms_message = sms_message.Replace("<ABDocLink>", pdf_path);
                    }
                    
                    if (!string.IsNullOrWhiteSpace(razorpay_url))
                    {
                        sms_message = sms_message + " Click below link to pay now : " + Environment.NewLine + razorpay_url;
                    }

                    // The message is inserted into the url template once here. SendSMS then fills
                    // the number and template id for each recipient, and still uses sms_message to
                    // count and log the text.
                    string urlToOpen = sms_url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_message.Replace("&", "and")));

                    // Numbers are split on commas and repeats skipped, so a number present in both
                    // the row and the fixed setup is texted once. Entries are not trimmed, so " A"
                    // and "A" count as different.
                    string[] numbers = mobile_number.Split(',');

                    List<string> all = new List<string>();

                    foreach (string n in numbers)
                    {
                        if (!all.Contains(n))
                        {
                            all.Add(n);

                            string stop_reason = "";
                            SendSMS(apiData, VType, urlToOpen, sms_message, n, dlt_approval_id, ABMessageType.Normal_Message, out stop_reason);
                        }
                    }
                }

                if (send_whatsapp && !string.IsNullOrWhiteSpace(mobile_number) && !string.IsNullOrWhiteSpace(whatsapp_message))
                {
                    // In WABA mode each distinct number gets the configured campaign. The composed
                    // WhatsApp text is not sent; only the campaign template and its parameters
                    // are.
                    if (email_sms_config.whatsapp_send_type == ABWhatsAppSendType.FB_WABA)
                    {
                        string[] numbers = mobile_number.Split(',');

                        List<string> all = new List<string>();

                        foreach (string n in numbers)
                        {
                            if (!all.Contains(n))
                            {
                                all.Add(n);

                                SendWABACampaign(apiData, n, email_sms_config.waba_campaign.id, vid, email_sms_config.whatsapp_send_print_doc_attachment ? new List<string>() { ret_obj_pdf_print.JsonDataTableExtn } : null);
                            }
                        }
                    }
                    else
                    {
                        // In ordinary WhatsApp mode the link token becomes "Download: " plus the
                        // bare viewer url, and a payment link is appended when present.
                        if (!string.IsNullOrWhiteSpace(pdf_path))
                        {
                            string token = System.Web.HttpUtility.UrlEncode(ABConvert.EncryptWebRequest(vid_print_doc));
                            pdf_path = "https://solution.vendor.example/#/view_document?ID=" + token;
                            whatsapp_message = whatsapp_message.Replace("<ABDocLink>", " Download: " + pdf_path);
                        }

                        if (!string.IsNullOrWhiteSpace(razorpay_url))
                        {
                            whatsapp_message = whatsapp_message + " Click below link to pay now : " + Environment.NewLine + razorpay_url;
                        }

                        string[] numbers = mobile_number.Split(',');

                        List<string> all = new List<string>();

                        foreach (string n in numbers)
                        {
                            if (!all.Contains(n))
                            {
                                all.Add(n);

                                // Sent as Normal_Message, so SendWhatsAppMessage delivers it only
                                // when the company has its own WhatsApp endpoint.
                                SendWhatsAppMessage(apiData, n, whatsapp_message, ABMessageType.Normal_Message, email_sms_config.whatsapp_send_print_doc_attachment ? new List<string>() { ret_obj_pdf_print.JsonDataTableExtn } : null);
                            }
                        }
                    }
                }

                // Offline clients receive the document link and the PDF file so they can show or
                // share them locally. Online callers get a plain SUCCESS.
                if (offlineparameters.offlinemode && !string.IsNullOrWhiteSpace(pdf_path))
                {
                    message_complete_ret_obj = new ABServiceRetObject(APIReturnCode.SUCCESS);
                    message_complete_ret_obj.JsonDataTable = pdf_path;
                    message_complete_ret_obj.DocumentFile = ret_obj_pdf_print.DocumentFile;

                    return message_complete_ret_obj;
                }

                return new ABServiceRetObject(APIReturnCode.SUCCESS);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message + " VType: " + FormatVType.ToString(), "");
                return new ABServiceRetObject(APIReturnCode.EXCEPTION_OCCURRED, "API: SendVoucherEmailSMS " + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
