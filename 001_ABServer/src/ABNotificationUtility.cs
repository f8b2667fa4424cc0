/*
 * Sends notifications about a saved document (voucher) by email, SMS and WhatsApp, and holds the
 * lower-level helpers that build message bodies, look up recipients and call the SMS and WhatsApp
 * gateways. SendVoucherNotification drives one pass: GetConfiguration loads either the
 * company-wide flags or the matching template rows into an AbNotificationConfiguration, and each
 * later step changes that one object in place, adding print links and attachments, replacing
 * placeholders with document values and filling send_to from database lookups. Only after all of
 * that do SendVoucherEmail, SendVoucherSMS and SendVoucherWhatsApp read the finished channel
 * settings and send. The other internal helpers (GetURL, SendSMS, SendWhatsAppMessage, the OTP and
 * SMS balance methods) can also be called on their own, and several of them accept a null apiData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Net.Http;
using System.Web;
using System.Configuration;
using System.Xml;
using ABGeneral;
using ABServer;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ServiceModel;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using I = Integration;

namespace ABServer
{
    /// <summary>
    /// The class keeps no static fields; every method passes data through its arguments, the shared
    /// configuration object or the database, so nothing has to be reset between calls.
    /// </summary>
    public static class ABNotificationUtility
    {
        #region Send Voucher Notification

        /// <summary>
        /// Returns an error object for a missing type, an empty voucher id, a configuration failure
        /// or the first failing channel, and OK otherwise, including when no channel is enabled.
        /// NotificationType narrows the channels, and in template mode a TemplateID that parses to
        /// a non-empty GUID selects one template row instead of matching on DocumentEvent.
        /// </summary>
        internal static ABServiceRetObject SendVoucherNotification(
            APIExtendedData apiData, AbMenuMaster VType, string vid,
            ABDocumentEvent DocumentEvent, ABNotificationType NotificationType = ABNotificationType.AsApplicable,
            string TemplateID = "")
        {
            #region Validation

            if (VType == AbMenuMaster._None)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "SendVoucherNotification " + Environment.NewLine + "Vtype is None");
            }

            // Any vid whose ToGuid result is Guid.Empty is rejected here, before any configuration
            // or database lookup is made.
            if (vid.ToGuid() == Guid.Empty)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "SendVoucherNotification " + Environment.NewLine + "empty voucher id");
            }

            #endregion Validation

            #region Get Notification Configuration

            string error = "";

            // GetConfiguration reports failure through the out error string, so that string is
            // tested first; when it is empty the returned configuration is used directly.
            AbNotificationConfiguration NotificationConfiguration = GetConfiguration(apiData, VType, DocumentEvent, NotificationType, TemplateID, out error);
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }

            // Having nothing enabled for this document event and channel filter is a normal
            // outcome, so it returns OK without building prints or querying recipients.
            if (!NotificationConfiguration.send_mail && !NotificationConfiguration.send_SMS && !NotificationConfiguration.send_WhatsApp)
            {
                return new ABServiceRetObject(APIReturnCode.OK);
            }
            if (NotificationConfiguration.send_SMS)
            {
                // The SMS text is fetched before the print and placeholder steps so that an
                // <ABDocLink> token inside the template can be swapped for the document URL by
                // UpdateDocumentPrint and its other tokens filled by ParseMessage. The lookup also
                // sets sms_config.dlt_approval_id, which SendSMS later puts into the gateway URL.
                NotificationConfiguration.sms_config.message = GetSMSMessage(apiData, NotificationConfiguration.sms_config, VType);
            }

            #endregion Get Notification Configuration

            #region Update Attachments in Configuration

            // The print step runs before ParseMessage, so an email or WhatsApp message gets the
            // document URL appended and an SMS gets its <ABDocLink> token replaced while the
            // template text is still in place.
            UpdateDocumentPrint(apiData, VType, vid, NotificationConfiguration);
            UpdateDocumentAttachment(apiData, VType, vid, NotificationConfiguration);

            #endregion Update Attachments in Configuration

            #region Replace PlaceHolder

            // Replaces <Name> placeholders in every enabled channel's subject and message with
            // values read for this document; afterwards the configuration holds the final text.
            ParseMessage(apiData, VType, vid, NotificationConfiguration);

            #endregion Replace PlaceHolder

            #region Update Sender information

            // Resolves the configured recipient categories (customer, branch, approver and so on)
            // into actual addresses and numbers and writes them as comma-separated send_to
            // strings; until this runs, send_to holds whatever GetConfiguration left there.
            UpdateSenderInformation(apiData, VType, vid, NotificationConfiguration, DocumentEvent);

            #endregion Update Sender information

            #region Send Notification

            // Starting value only; each enabled channel overwrites it, and the method ends by
            // returning a fresh OK object rather than this one.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Channels run in a fixed order, email, SMS, WhatsApp, and a non-OK result from one
            // skips the rest. The three senders in this file return OK whenever they return, so in
            // practice every enabled channel is attempted.
            if (NotificationConfiguration.send_mail)
            {
                ret = SendVoucherEmail(apiData, VType, vid, NotificationConfiguration.email_config);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }
            }

            if (NotificationConfiguration.send_SMS)
            {
                ret = SendVoucherSMS(apiData, VType, vid, NotificationConfiguration.sms_config);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }
            }

            if (NotificationConfiguration.send_WhatsApp)
            {
                ret = SendVoucherWhatsApp(apiData, VType, vid, NotificationConfiguration.whatsapp_config);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK);

            #endregion Send Notification
        }

        /// <summary>
        /// Obtains the document print once and shares it among the channels: email and WhatsApp
        /// either append the URL to the message or attach the PDF path depending on
        /// printout_attachment_option, while SMS only ever gets the URL.
        /// </summary>
        private static void UpdateDocumentPrint(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration NotificationConfiguration)
        {
            #region Validation

            // The nested checks return only when no channel wants the printout: email is off or
            // has no attachment option, SMS is off or not set to send a link, and WhatsApp is off
            // or has no attachment option. If any one of them wants it, the print is generated and
            // offered to all enabled channels.
            if (!NotificationConfiguration.send_mail || NotificationConfiguration.email_config.printout_attachment_option == AbEmail_AttachmentOption._None)
            {
                if (!NotificationConfiguration.send_SMS || !NotificationConfiguration.sms_config.send_printout_attachment_as_link)
                {
                    if (!NotificationConfiguration.send_WhatsApp || NotificationConfiguration.whatsapp_config.printout_attachment_option == AbEmail_AttachmentOption._None)
                    {
                        return;
                    }
                }
            }

            #endregion Validation

            #region Generate Print URL

            // Generates the print once, with the signing flag and print format taken from the
            // configuration, and yields both a viewing URL and the path of the generated file.
            AbPrintoutResponse print_response = GetDocumentURL(apiData, VType, vid, NotificationConfiguration.send_digitally_signed_document, NotificationConfiguration.print_format_id);

            #endregion Generate Print URL

            #region Update Configuration

            if (NotificationConfiguration.send_mail)
            {
                // AsUrl appends the URL directly to the end of the message text; AsPdfFile adds
                // the generated file path as an attachment with no byte data, which
                // SendVoucherEmail later treats as a path.
                if (NotificationConfiguration.email_config.printout_attachment_option == AbEmail_AttachmentOption.AsUrl)
                {
                    NotificationConfiguration.email_config.message += print_response.DocumentURL;
                }
                else if (NotificationConfiguration.email_config.printout_attachment_option == AbEmail_AttachmentOption.AsPdfFile)
                {
                    NotificationConfiguration.email_config.lstAttachment.Add(new AttachmentInfo(print_response.AttachmentPath, null));
                }
            }

            if (NotificationConfiguration.send_SMS)
            {
                // An explicit <ABDocLink> token in the SMS text takes priority and is replaced in
                // place; only when the token is absent does send_printout_attachment_as_link
                // append the URL at the end. The token is also replaced when the link flag is off,
                // as long as another channel caused the print to be generated.
                if (NotificationConfiguration.sms_config.message.Contains("<ABDocLink>"))
                {
                    NotificationConfiguration.sms_config.message = NotificationConfiguration.sms_config.message.Replace("<ABDocLink>", print_response.DocumentURL);
                }
                else if (NotificationConfiguration.sms_config.send_printout_attachment_as_link)
                {
                    NotificationConfiguration.sms_config.message += print_response.DocumentURL;
                }
            }

            // WhatsApp follows the same two options as email; the PDF path added here becomes an
            // entry that SendVoucherWhatsApp passes on, and both WhatsApp senders use only the
            // first attachment.
            if (NotificationConfiguration.send_WhatsApp)
            {
                if (NotificationConfiguration.whatsapp_config.printout_attachment_option == AbEmail_AttachmentOption.AsUrl)
                {
                    NotificationConfiguration.whatsapp_config.message += print_response.DocumentURL;
                }
                else if (NotificationConfiguration.whatsapp_config.printout_attachment_option == AbEmail_AttachmentOption.AsPdfFile)
                {
                    NotificationConfiguration.whatsapp_config.lstAttachment.Add(new AttachmentInfo(print_response.AttachmentPath, null));
                }
            }

            #endregion Update Configuration
        }

        /// <summary>
        /// Adds the document's own stored attachments, not the print, to email and WhatsApp when
        /// their send_voucher_attachment flag is set; SMS never receives them. The list is fetched
        /// once and copied into each channel that wants it.
        /// </summary>
        private static void UpdateDocumentAttachment(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration NotificationConfiguration)
        {
            #region Validation

            // Returns early unless at least one of email or WhatsApp is both enabled and asking
            // for voucher attachments, so the attachment lookup is skipped entirely otherwise.
            if (!NotificationConfiguration.send_mail || !NotificationConfiguration.email_config.send_voucher_attachment)
            {
                if (!NotificationConfiguration.send_WhatsApp || !NotificationConfiguration.whatsapp_config.send_voucher_attachment)
                {
                    return;
                }
            }

            #endregion Validation

            #region Get Attachment

            List<AbAttachment> lstAtt = FABDataService.Display_DocumentAttachmentListForMail(apiData, vid, true);
            // A null or empty attachment list is not an error; the configuration is simply left
            // unchanged.
            if (lstAtt == null || lstAtt.Count <= 0)
            {
                return;
            }

            #endregion Get Attachment

            #region Update Email Configuration

            if (NotificationConfiguration.send_mail && NotificationConfiguration.email_config.send_voucher_attachment)
            {
                foreach (AbAttachment item in lstAtt)
                {
                    // Each stored attachment becomes one entry: a URL is kept as a name with no
                    // data, otherwise the file name is paired with its bytes. An attachment with
                    // neither a URL nor bytes is dropped.
                    if (!string.IsNullOrWhiteSpace(item.url))
                    {
                        NotificationConfiguration.email_config.lstAttachment.Add(new AttachmentInfo(item.url, null));
                    }
                    else if (item.attachment != null)
                    {
                        NotificationConfiguration.email_config.lstAttachment.Add(new AttachmentInfo(item.file_name, item.attachment));
                    }
                }
            }

            #endregion Update Email Configuration

            #region Update WhatsApp Configuration

            if (NotificationConfiguration.send_WhatsApp && NotificationConfiguration.whatsapp_config.send_voucher_attachment)
            {
                foreach (var item in lstAtt)
                {
                    if (!string.IsNullOrWhiteSpace(item.url))
                    {
                        NotificationConfiguration.whatsapp_config.lstAttachment.Add(new AttachmentInfo(item.url, null));
                    }
                    else if (item.attachment != null)
                    {
                        NotificationConfiguration.whatsapp_config.lstAttachment.Add(new AttachmentInfo(item.file_name, item.attachment));
                    }
                }
            }

            #endregion Update WhatsApp Configuration
        }

        #endregion Send Voucher Notification

        #region Send Email

        /// <summary>
        /// Maps the finished email channel settings onto a MailDetail, renders the HTML body and
        /// hands it to the email service, then writes a communication log row. It always returns
        /// OK; failures while reading a template are logged rather than returned.
        /// </summary>
        internal static ABServiceRetObject SendVoucherEmail(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration_Email email_config)
        {
            // Prepare Notification Configuration
            MailDetail mail_detail = new MailDetail();
            mail_detail.mailtype = mailtypes._Voucher;

            mail_detail.emailAddressTo = email_config.send_to;
            mail_detail.strSubject = email_config.subject;
            mail_detail.strMessage = email_config.message;
            mail_detail.cc = email_config.cc;
            mail_detail.bcc = email_config.bcc;
            // The sender display name is the company name; getHtmlStreamString later substitutes
            // it for the AbEmailFrom token in the template.
            mail_detail.emailfromDisplayName = ServerStatic.GetCompanyBasicSetup(apiData).company_name;

            // Entries carrying bytes are sent as in-memory attachments; entries with only a name,
            // such as a print file path or an attachment URL, go to lstAttachmentPaths. An entry
            // with neither is skipped.
            if (email_config.lstAttachment != null && email_config.lstAttachment.Count > 0)
            {
                foreach (AttachmentInfo item in email_config.lstAttachment)
                {
                    if (item.data != null)
                    {
                        mail_detail.lstAttachmentData.Add(new AttachmentInfo(item.name, item.data));
                    }
                    else if (!string.IsNullOrWhiteSpace(item.name))
                    {
                        mail_detail.lstAttachmentPaths.Add(item.name);
                    }
                }
            }

            mail_detail.linkpath = string.Empty;
            mail_detail.validateEmailID();

            // Send Email
            string body = string.Empty;
            // POS orders get a dedicated order-confirmation body built from the order lines; every
            // other type uses the generic voucher template, with vid passed as the user_id
            // argument, which getHtmlStreamString uses only for the verification mail types.
            if (VType == AbMenuMaster._POS_Order)
            {
                body = getHtmlStreamStringforPOSOrder(apiData, vid);
            }
            else
            {
                body = getHtmlStreamString(apiData, mail_detail, vid);
            }

            // If the template could not be read, the rendered body is an empty string at this
            // point.
            mail_detail.htmlstring = body;

            AbAsysncService.SendEmail(apiData, mail_detail);

            // Status 1 is logged right after the hand-off to SendEmail, without checking any
            // delivery result.
            SaveCommunicationLog(apiData, mail_detail, 1);

            return new ABServiceRetObject(APIReturnCode.OK);
        }

        //Template
        internal static string getHtmlStreamString(APIExtendedData apiData, MailDetail mail_detail, string user_id)
        {
            // Chooses an HTML template by mail type and fills its fixed tokens with values from
            // mail_detail; only the verification types also create a logged link through GetURL,
            // using user_id as its first misc_info entry.
            Stream mailStream = null;
            string url = string.Empty;
            string htmlpath = string.Empty;
            string messageString = string.Empty;
            // CUstomer Verification.
            string folder_path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Templates);
            // Verification and partner-portal mails pick the partner or plain subscribe template
            // depending on partnerType; order-success mails do the same with the success
            // templates, and voucher mails use a single template. For any other type htmlpath
            // stays empty, opening it fails inside the try, the failure is logged and an empty
            // string is returned.
            if ((mail_detail.mailtype == mailtypes._CustomerVerification) || (mail_detail.mailtype == mailtypes._PartnerVerification) || (mail_detail.mailtype == mailtypes._PartnerCustomerPortal))
            {
                if (mail_detail.partnerType != (int)MailPartnerType._None)
                {
                    htmlpath = folder_path + "\\mail_subscribe_Partner.html";
                }
                else
                {
                    htmlpath = folder_path + "\\mail_subscribe.html";
                }

                url = GetURL(apiData, mail_detail.mailtype, apiData.enterprise_id, apiData.company_id, new List<string> { user_id });
            }
            // Success of account Verification
            else if (mail_detail.mailtype == mailtypes._OrderSuccess)
            {
                if (mail_detail.partnerType != (int)MailPartnerType._None)
                {
                    htmlpath = folder_path + "\\mail_success_Partner.html";
                }
                else
                {
                    htmlpath = folder_path + "\\mail_success.html";
                }
            }
            else if (mail_detail.mailtype == mailtypes._Voucher)
            {
                htmlpath = folder_path + "\\Voucher_Mail.html";
            }

            //HTML TEMPLATES
            try
            {
                mailStream = File.OpenRead(htmlpath);
                // Tokens are replaced in sequence over the whole template text; Abprospectname
                // gets a greeting prefix while ABEmailto gets the bare name. Replace is a no-op
                // for any token the template does not contain.
                messageString = new StreamReader(mailStream).ReadToEnd().Replace("Abprospectname", "Dear " + mail_detail.name).Replace("abPartnerCode", mail_detail.partnerCode).Replace("abaccepturl", url).Replace("AbEmailFrom", mail_detail.emailfromDisplayName).Replace("ABEmailto", mail_detail.name).Replace("AbEmailMessage", mail_detail.strMessage);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodInfo.GetCurrentMethod(), ex, "Unable to read mail template " + htmlpath);
            }
            finally
            {
                // The stream is closed in finally so a failed read still releases the file handle.
                if (mailStream != null) mailStream.Dispose();
            }

            return messageString;
        }

        /// <summary>
        /// Builds the confirmation body for a POS order: it reads the order with one row per item,
        /// renders one HTML table row per item from a row template, then fills the confirmation
        /// template. A query error or an empty result returns an empty string before any template
        /// file is opened.
        /// </summary>
        internal static string getHtmlStreamStringforPOSOrder(APIExtendedData apiData,string order_id)
        {
            //Get DOcument no. etc
            string error = string.Empty;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Order, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, order_id));

            if (!string.IsNullOrWhiteSpace(error))
            {
                return string.Empty;
            }

            if (ABConvert.IsEmptyDataSet(ds))
            {
                return string.Empty;
            }

            // Base URL for the item links in each row; it is combined with /itemdescription/ and
            // the per-item path below.
            string PopupVDPageURL = ServerStatic.GetCompanyBasicSetup(apiData).market_place_url;
            
            #region Message

            // Row template for one item; the ABItemImage, ABItemPageUrl, ABItemName, ABQuantity,
            // ABRate and ABAmount markers are replaced per item on a copy, and message1 itself is
            // never modified, so each item starts from the clean template.
            string message1 = @"<tr style=""height:20px; "">
                                <td style=""width: 121.944px; height:20px; border:#e5e5e5 solid 1px; text-align:center; padding:10px;""><img src=""ABItemImage""width =""80""/></td>";
            
            message1 = message1 + @"<td valign=""top"" style=""width:300.056px; height:20px; border:#e5e5e5 solid 1px; padding:5px; padding-top:10px;""><a href=""" + PopupVDPageURL + @"/itemdescription/ABItemPageUrl"" style= ""font-size: 13px;"" > ABItemName </a><br/>";
            message1 += @"<span style=""font-size:10px;""></ span ></td>";
            message1 += @"<td valign = ""top"" style = ""width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;""> ABQuantity</td>";
            message1 += @"<td valign = ""top"" style = ""width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;""> ABRate</td>";
            message1 += @"<td valign = ""top"" style = ""width: 115px; height: 20px;border:#e5e5e5 solid 1px;text-align: right;padding:10px;font-weight: bold; font-size:13px;""> ABAmount </td></tr>";


            // Header values such as party, number, address, bill amount and payment mode are read
            // from the first row only; later rows are used only for their item columns.
            DataRow dr = ds.Tables[0].Rows[0];
            string customer_id = ABConvert.ToString(dr["pos_party_id"]);
            string partner_id = ABConvert.ToString(dr["pos_party_id"]);
            string VNo = ABConvert.ToString(dr["VNo"]);
            string CustomerName = ABConvert.ToString(dr["pos_Party_Name"]);
            string DeliverAddress = ABConvert.ToString(dr["pos_party_shipping_address"]);
            string doc_id = ABConvert.ToString(dr["id"]);
            string attributeString = string.Empty;
            // The bill total is formatted with the order's currency_code and a comma separator
            // through ToCurrencyFormat.
            string amountString = ABConvert.ToCurrencyFormat(ABConvert.ToString(dr["cur_bill_amount"]), ABConvert.ToString(dr["currency_code"]), ",");
            string paymentmode = ABConvert.ToString(dr["payment_mode"]);


            // Item images are looked up under a company code: a company without a parent uses its
            // own code, while a child company uses its parent's code.
            string partner_code = string.Empty;
            if (string.IsNullOrWhiteSpace(ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id))
            {
                partner_code = ServerStatic.GetCompanyBasicSetup(apiData).code;
            }
            else
            {
                partner_code =  FABUtilityService.GetParentCompanyCode(apiData);
            }

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string imagePath = FABDataService.GetEssentialItemImagePath(partner_code, AbImageType.Item, ABConvert.ToString(row["item_code"]), ABConvert.ToString(row["sub_item_code"]), apiData);
                // Backslashes from the file path are turned into forward slashes so the path can
                // sit in the img src attribute.
                imagePath = imagePath.Replace("\\", "/");

                string itemPageUrl = ABConvert.ToString(row["Item_group_name"]) + "\\" + ABConvert.ToString(row["item_name"]);

                // Amount and rate are each formatted with the row's own currency_code column, and
                // quantity is inserted as plain text.
                string message2 = message1.Replace("ABItemImage", imagePath).Replace("ABItemPageUrl", itemPageUrl).Replace("ABItemName", ABConvert.ToString(row["item_name"]))
                    .Replace("ABAmount", ABConvert.ToCurrencyFormat(ABConvert.ToString(row["amount"]), ABConvert.ToString(row["currency_code"]), ","))
                    .Replace("ABQuantity", ABConvert.ToString(row["qty"])).Replace("ABRate", ABConvert.ToCurrencyFormat(ABConvert.ToString(row["rate"]), ABConvert.ToString(row["currency_code"]), ","));

                // Row HTML is accumulated in query order and later inserted in place of the single
                // AB_Item_Detail token.
                attributeString += message2;
            }

            #endregion


            Stream mailStream = null;
            
            string htmlpath = string.Empty;
            string messageString = string.Empty;
            

            //HTML TEMPLATES
            htmlpath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Templates)  + "\\POS_Order_Confirmation.html";

            try
            {
                mailStream = File.OpenRead(htmlpath);
                // Replaces the order tokens in the confirmation template; if the template file
                // cannot be opened, the exception is logged and the still-empty messageString is
                // returned.
                messageString = new StreamReader(mailStream).ReadToEnd()
                    .Replace("AB_YourOrderURL_CustomerID", customer_id)
                    .Replace("AB_YourAccountURL_CustomerID", partner_id)
                    .Replace("AB_Order_No", VNo)
                    .Replace("AB_Customer_Name", CustomerName)
                    .Replace("AB_Shipping_Address", DeliverAddress)
                    .Replace("AB_YourOrderStatusUrl_OrderID", doc_id)
                    .Replace("AB_Item_Detail", attributeString)
                    .Replace("ABOrderAmount", amountString)
                    .Replace("ABPayment", paymentmode);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodInfo.GetCurrentMethod(), ex, "Unable to read mail template " + htmlpath);
            }
            finally
            {
                if (mailStream != null) mailStream.Dispose();
            }

            return messageString;
        }

        /// <summary>
        /// Writes one communication log row per email. A null apiData or mail_detail returns
        /// without logging, and any exception from building or saving the row is caught and logged,
        /// so a failed log never reaches the caller.
        /// </summary>
        internal static void SaveCommunicationLog(APIExtendedData apiData, MailDetail mail_detail, int status)
        {
            if (apiData == null || mail_detail == null)
            {
                return;
            }

            List<SetDataInfo> set_data_list = new List<SetDataInfo>();

            try
            {
                // Verification and partner-portal mails are logged in the Static database and all
                // other mail types in the Online database; the parameter list is otherwise
                // identical and in the same order. mailtype is stored through GetHashCode, which
                // for an int-backed enum yields its numeric value.
                if (mail_detail.mailtype == mailtypes._CustomerVerification || mail_detail.mailtype == mailtypes._PartnerVerification || mail_detail.mailtype == mailtypes._PartnerCustomerPortal)
                {
                    set_data_list.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveCommunicationLog,
                                   new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                   new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                   new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                                   new QueryParamML(ParamTypeML.Int, mail_detail.mailtype.GetHashCode()),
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
                    set_data_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCommunicationLog,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                    new QueryParamML(ParamTypeML.Int, mail_detail.mailtype.GetHashCode()),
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

                DataAccess.SetData(apiData, set_data_list);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodInfo.GetCurrentMethod(), ex, "Unable to send message to : " + mail_detail.emailAddressTo);
            }
        }

        #endregion Send Email

        #region Send SMS

        /// <summary>
        /// Sends the SMS text to every distinct number in send_to through SendSMS and returns OK
        /// regardless of individual outcomes; per-number problems show up only in SendSMS's fail
        /// log or in its stop_reason, which is discarded here.
        /// </summary>
        internal static ABServiceRetObject SendVoucherSMS(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration_SMS sms_config)
        {
            string sms_url = GetSMSURL(apiData);
            bool use_abl = sms_url.Contains("support@sms-sender.example");

            // The message is URL-escaped into the gateway template once here, with '&' first
            // replaced by 'and'; SendSMS then fills the number and template id tokens of this
            // already-filled URL.
            string fin_url = sms_url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_config.message.Replace("&", "and")));

            // Duplicates are dropped by exact string comparison, so for send_to "A,B,A" only A and
            // B are messaged, once each. Entries are not trimmed, so "A" and " A" count as
            // different, and an empty send_to yields one empty entry that SendSMS rejects for its
            // length.
            string[] arr_SendTo = sms_config.send_to.Split(new char[] { ',' });
            List<string> lst_SendTo = new List<string>();
            foreach (string item in arr_SendTo)
            {
                if (!lst_SendTo.Contains(item))
                {
                    lst_SendTo.Add(item);
                    string stop_reason = "";
                    SendSMS(apiData, VType, fin_url, sms_config.message, item, sms_config.dlt_approval_id, ABMessageType.Normal, out stop_reason);
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK);
        }

        #endregion Send SMS

        #region Send WhatsApp

        /// <summary>
        /// Sends the WhatsApp channel either as a WABA campaign or as a plain message to each
        /// distinct number in send_to, passing along the names of any collected attachments, and
        /// always returns OK.
        /// </summary>
        internal static ABServiceRetObject SendVoucherWhatsApp(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration_WhatsApp whatsapp_config)
        {
            string[] arr_SendTo = whatsapp_config.send_to.Split(new char[] { ',' });

            List<string> attachment_paths = null;
            // attachment_paths stays null when there are no attachments; otherwise it holds each
            // attachment's name, which is a file path, a URL or a file name depending on how the
            // entry was added.
            if (whatsapp_config.lstAttachment != null && whatsapp_config.lstAttachment.Count > 0)
            {
                attachment_paths = new List<string>();
                foreach (AttachmentInfo item in whatsapp_config.lstAttachment)
                {
                    if (!string.IsNullOrWhiteSpace(item.name))
                    {
                        attachment_paths.Add(item.name);
                    }
                }
            }

            // Campaign mode sends a pre-defined campaign with document values as its parameters
            // and does not use the message text; the other mode sends whatsapp_config.message as
            // built by ParseMessage.
            if (whatsapp_config.send_type == ABWhatsAppSendType.AsWabaCampaign)
            {
                List<string> lst_SendTo = new List<string>();
                foreach (string item in arr_SendTo)
                {
                    if (!lst_SendTo.Contains(item))
                    {
                        lst_SendTo.Add(item);
                        SendWABACampaign(apiData, item, whatsapp_config.waba_campaign.id, vid, attachment_paths);
                    }
                }
            }
            else
            {
                List<string> lst_SendTo = new List<string>();
                foreach (string item in arr_SendTo)
                {
                    if (!lst_SendTo.Contains(item))
                    {
                        lst_SendTo.Add(item);
                        SendWhatsAppMessage(apiData, item, whatsapp_config.message, ABMessageType.Normal, attachment_paths);
                    }
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK);
        }

        #endregion Send WhatsApp

        #region Utility

        /// <summary>
        /// Collects the non-blank subject and message texts of the enabled channels, reads the
        /// values their placeholders need from the document, and writes the replaced texts back
        /// through ReplacePlaceholder. Placeholders are written as &lt;Name&gt;, where Name is an
        /// ABPlaceHolder member name and also the column alias in the value query.
        /// </summary>
        private static void ParseMessage(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration NotificationConfiguration)
        {
            #region Get Message

            Dictionary<MessageType, string> dicMessage = new Dictionary<MessageType, string>();

            if (NotificationConfiguration.send_mail)
            {
                if (!string.IsNullOrWhiteSpace(NotificationConfiguration.email_config.subject))
                {
                    dicMessage.Add(MessageType.Email_Subject, NotificationConfiguration.email_config.subject);
                }

                if (!string.IsNullOrWhiteSpace(NotificationConfiguration.email_config.message))
                {
                    dicMessage.Add(MessageType.Email_Message, NotificationConfiguration.email_config.message);
                }
            }

            if (NotificationConfiguration.send_SMS)
            {
                if (!string.IsNullOrWhiteSpace(NotificationConfiguration.sms_config.message))
                {
                    dicMessage.Add(MessageType.SMS_Message, NotificationConfiguration.sms_config.message);
                }
            }

            if (NotificationConfiguration.send_WhatsApp)
            {
                if (!string.IsNullOrWhiteSpace(NotificationConfiguration.whatsapp_config.message))
                {
                    dicMessage.Add(MessageType.WhatsApp_Message, NotificationConfiguration.whatsapp_config.message);
                }
            }

            // With no text to process there is nothing to replace, so the document query is
            // skipped.
            if (dicMessage.Count == 0)
            {
                return;
            }

            #endregion Get Message

            #region Get Key Value

            // The two balance values need extra subqueries, so they are added to the SELECT only
            // when some collected text actually contains the matching placeholder.
            bool _PartyBalance = false;
            bool _LoyaltyPointBalance = false;

            foreach (MessageType msg_type in dicMessage.Keys)
            {
                if (dicMessage[msg_type].Contains("<" + ABPlaceHolder.PartyBalance + ">"))
                {
                    _PartyBalance = true;
                }

                if (dicMessage[msg_type].Contains("<" + ABPlaceHolder.LoyaltyPointBalance + ">"))
                {
                    _LoyaltyPointBalance = true;
                }
            }

            AbICompanyBasicInformation basic_info = ServerStatic.GetCompanyBasicSetup(apiData);

            // The document's table name decides which value query applies: POS types join the POS
            // customer master, four trade tables join the party master, and any other table gets
            // no query, so only the company placeholders receive values.
            string tableName = FABUtilityService.GetTableName(VType);

            #region Get Values

            Query qry = null;

            string _LoyaltyPointBalanceScript = "";

            if (_PartyBalance)
            {
                _LoyaltyPointBalanceScript += " ,GetPartyBalance(T.party_id, '', T.vdate) as PartyBalance ";
            }

            if (_LoyaltyPointBalance)
            {
                _LoyaltyPointBalanceScript += " ,(select sum(iif(earn_redeem = 0, points, -points)) from et_loyalty_point where party_id = T.pos_customer_id) as LoyalityPointBalance ";
            }

            if (VType == AbMenuMaster._POS_Order || VType == AbMenuMaster._POS_Sale)
            {
                // Each Query is given two SQL texts: the first uses plain LEFT OUTER joins and the
                // second nests the joins in parentheses, the form this file also uses in its
                // MDB-mode branches. The column aliases must equal ABPlaceHolder names, because
                // only columns whose name is a key in dicValues are copied.
                qry = new Query(@"select mst_location.name as Branch, mst_location.phone as BranchPhone, mst_pos_customer.name as Party, T.vno as DocumentNo, T.vdate as DocumentDate, T.ref_no as RefNo, T.ref_date as RefDate, T.bill_amount as DocumentAmount, 
mst_pos_customer.email as Email, mst_pos_customer.phone as MobileNo, 
mst_city.name as City, mst_state.name as State, T.shipping_tracking_no as ShippingNo, T.shipping_date as ShippingDate, T.remark as DocumentNarration, 
mst_transporter.name as ShippingCompanyName, mst_transporter.website_url as ShippingURL " + _LoyaltyPointBalanceScript + @" from " + tableName + @" T 
LEFT OUTER join mst_location ON mst_location.id = T.branch_id 
LEFT OUTER join mst_pos_customer on mst_pos_customer.id = T.pos_customer_id 
LEFT OUTER join mst_city on mst_city.id = mst_pos_customer.city_id 
LEFT OUTER join mst_state on mst_state.id = mst_pos_customer.state_id 
LEFT OUTER join mst_transporter on mst_transporter.id = T.shipping_company_id 
where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
and T.id = '" + vid + @"'",
                                @" select mst_location.name as Branch, mst_location.phone as BranchPhone, mst_pos_customer.name as Party, mst_pos_customer.code as PartyCode, T.vno as DocumentNo, T.vdate as DocumentDate, T.ref_no as RefNo, T.ref_date as RefDate, T.bill_amount as DocumentAmount, 
mst_pos_customer.email as Email, mst_pos_customer.phone as MobileNo, 
mst_city.name as City, mst_state.name as State, T.shipping_tracking_no as ShippingNo, T.shipping_date as ShippingDate, T.remark as DocumentNarration, 
mst_transporter.name as ShippingCompanyName, mst_transporter.website_url as ShippingURL " + _LoyaltyPointBalanceScript + @" from (((((" + tableName + @" T 
LEFT OUTER join mst_location ON mst_location.id = T.branch_id) 
LEFT OUTER join mst_pos_customer on mst_pos_customer.id = T.pos_customer_id) 
LEFT OUTER join mst_city on mst_city.id = mst_pos_customer.city_id) 
LEFT OUTER join mst_state on mst_state.id = mst_pos_customer.state_id) 
LEFT OUTER join mst_transporter on mst_transporter.id = T.shipping_company_id) 
where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
and T.id = '" + vid + @"'");
            }
            else if (tableName == "tr_delivery" || tableName == "tr_invoice" || tableName == "tr_order" || tableName == "tr_estimate")
            {
                // For party documents, email and mobile fall back from the billing to the shipping
                // fields when the billing value is null or empty, and city and state come from the
                // billing address.
                qry = new Query(@"select mst_location.name as Branch, mst_location.phone as BranchPhone, mst_party.name as Party, mst_party.code as PartyCode, T.vno as DocumentNo, T.vdate as DocumentDate, T.ref_no as RefNo, T.ref_date as RefDate, T.bill_amount as DocumentAmount, 
(case when IFNULL(mst_party.billing_email, '') <> '' then mst_party.billing_email else mst_party.shipping_email end) as Email, 
(case when IFNULL(mst_party.billing_phone, '') <> '' then mst_party.billing_phone else mst_party.shipping_phone end) as MobileNo, 
mst_city.name as City, mst_state.name as State, T.shipping_tracking_no as ShippingNo, T.shipping_date as ShippingDate, T.remark as DocumentNarration, 
mst_transporter.name as ShippingCompanyName, mst_transporter.website_url as ShippingURL " + _LoyaltyPointBalanceScript + @" from " + tableName + @" T 
LEFT OUTER join mst_location ON mst_location.id = T.branch_id 
LEFT OUTER join mst_party on mst_party.id = T.party_id 
LEFT OUTER join mst_city on mst_city.id = mst_party.billing_city_id 
LEFT OUTER join mst_state on mst_state.id = mst_party.billing_state_id 
LEFT OUTER join mst_transporter on mst_transporter.id = T.shipping_company_id 
where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
and T.id = '" + vid + @"'",
@" select mst_location.name as Branch, mst_location.phone as BranchPhone, mst_party.name as Party, mst_party.code as PartyCode, T.vno as DocumentNo, T.vdate as DocumentDate, T.ref_no as RefNo, T.ref_date as RefDate, T.bill_amount as DocumentAmount, 
iif((mst_party.billing_email & '') <> '', mst_party.billing_email, mst_party.shipping_email) as Email, 
iif((mst_party.billing_phone & '') <> '', mst_party.billing_phone, mst_party.shipping_phone) as MobileNo, 
mst_city.name as City, mst_state.name as State, T.shipping_tracking_no as ShippingNo, T.shipping_date as ShippingDate, T.remark as DocumentNarration, 
mst_transporter.name as ShippingCompanyName, mst_transporter.website_url as ShippingURL " + _LoyaltyPointBalanceScript + @" from (((((" + tableName + @" T 
LEFT OUTER join mst_location ON mst_location.id = T.branch_id) 
LEFT OUTER join mst_party on mst_party.id = T.party_id) 
LEFT OUTER join mst_city on mst_city.id = mst_party.billing_city_id) 
LEFT OUTER join mst_state on mst_state.id = mst_party.billing_state_id) 
LEFT OUTER join mst_transporter on mst_transporter.id = T.shipping_company_id) 
where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
and T.id = '" + vid + @"'");
            }

            // Every placeholder name starts with an empty value, so a placeholder that gets no
            // data (no query, a failed query, a NULL column) is replaced with an empty string
            // instead of staying in the text.
            Dictionary<string, string> dicValues = new Dictionary<string, string>();
            foreach (ABPlaceHolder item in Enum.GetValues(typeof(ABPlaceHolder)))
            {
                dicValues.Add(item.ToString(), "");
            }

            // Company name and phone come from the cached company setup and therefore apply even
            // when the document query is skipped or fails.
            dicValues[ABPlaceHolder.Company.ToString()] = basic_info.company_name;
            dicValues[ABPlaceHolder.CompanyPhone.ToString()] = basic_info.address.phone;

            if (qry == null)
            {
                ReplacePlaceholder(dicMessage, dicValues, NotificationConfiguration);
                return;
            }

            string error = "";
            DataSet ds = FABDataService.GetMisc(apiData, qry, DatabaseType.Online, out error);
            // A failed or empty query still runs the replacement, so only the company values
            // appear and every other placeholder becomes empty.
            if (!string.IsNullOrWhiteSpace(error) || ds.IsNotValidDataSet())
            {
                ReplacePlaceholder(dicMessage, dicValues, NotificationConfiguration);
                return;
            }

            // Only the first row is read; columns are matched to placeholders by name, e.g. the
            // DocumentNo alias fills <DocumentNo>.
            DataRow dr = ds.Tables[0].Rows[0];
            foreach (DataColumn col in ds.Tables[0].Columns)
            {
                if (dicValues.ContainsKey(col.ColumnName))
                {
                    string value = "";

                    // DateTime columns are rendered with the dd/MM/yyyy pattern, day first with
                    // two-digit day and month; every other column goes through ABConvert.ToString.
                    if (col.DataType == typeof(DateTime))
                    {
                        value = ABConvert.ToDateTime(dr[col.ColumnName]).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        value = ABConvert.ToString(dr[col.ColumnName]);
                    }

                    dicValues[col.ColumnName] = value;
                }
            }

            #endregion Get Values

            #endregion Get Key Value

            #region Replace PlaceHolder's Value

            ReplacePlaceholder(dicMessage, dicValues, NotificationConfiguration);

            #endregion Replace PlaceHolder's Value
        }

        /// <summary>
        /// Turns the recipient categories chosen per channel into concrete addresses: it gathers
        /// the distinct categories, builds one SELECT per category tagged with send_to_type, runs
        /// them as a single UNION ALL query, then filters that result per channel. When the
        /// document is pending approval, approver rows are further checked against the approval
        /// workflow before being accepted.
        /// </summary>
        private static void UpdateSenderInformation(APIExtendedData apiData, AbMenuMaster VType, string vid, AbNotificationConfiguration Config, ABDocumentEvent DocumentEvent)
        {
            #region Get Send To Option

            List<ABNotificationSendTo> lstNotificationSendTo = new List<ABNotificationSendTo>();

            if (Config.send_mail)
            {
                foreach (ABNotificationSendTo item in Config.email_config.send_to_list)
                {
                    if (!lstNotificationSendTo.Contains(item))
                    {
                        lstNotificationSendTo.Add(item);
                    }
                }
            }

            if (Config.send_SMS)
            {
                foreach (ABNotificationSendTo item in Config.sms_config.send_to_list)
                {
                    if (!lstNotificationSendTo.Contains(item))
                    {
                        lstNotificationSendTo.Add(item);
                    }
                }
            }

            if (Config.send_WhatsApp)
            {
                foreach (ABNotificationSendTo item in Config.whatsapp_config.send_to_list)
                {
                    if (!lstNotificationSendTo.Contains(item))
                    {
                        lstNotificationSendTo.Add(item);
                    }
                }
            }

            // The approver category is always added to the query even if no channel lists it; its
            // rows are ignored later unless a channel's own send_to_list contains it.
            if (!lstNotificationSendTo.Contains(ABNotificationSendTo.assigned_authorized_approver))
            {
                lstNotificationSendTo.Add(ABNotificationSendTo.assigned_authorized_approver);
            }

            #endregion Get Send To Option

            #region Get SendTo Value

            // Every part of the query returns the same six columns in the same order
            // (send_to_type, id, email, phone, auth_level, amount), which UNION ALL needs;
            // auth_level and amount carry real values only for pending approvers and are 0
            // otherwise.
            string qry = "";

            // detTableName is the detail table of the document, used for categories such as
            // warehouse and sales executive whose ids sit on the lines rather than the header.
            string tableName = FABUtilityService.GetTableName(VType);
            string detTableName = FABUtilityService.GetTableName(VType, true);
            foreach (ABNotificationSendTo item in lstNotificationSendTo)
            {
                string temp = "";
                // A category with no SELECT for this table leaves temp empty and contributes
                // nothing to the query.
                switch (item)
                {
                    case ABNotificationSendTo.assigned_authorized_approver:
                        // While pending approval, approvers come from the document's approval user
                        // rows whose approval status is 0, along with their level and amount for
                        // the workflow check. At other events, for the listed trade tables, this
                        // category returns the party row with the document's party_email instead.
                        if (DocumentEvent == ABDocumentEvent.PendingForApproval)
                        {
                            // isMDBDataModeforService selects the SQL dialect throughout this
                            // switch: the MDB form nests joins in parentheses and uses iif with &
                            // concatenation, the other form uses CASE and IFNULL.
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = " select " + item.GetHashCode() + @" as send_to_type, ent_user.id, ent_user.email, ent_user.phone_no as phone, con_approval.auth_level, con_approval.amount 
 from ((con_approval_user 
 left outer join ent_user on ent_user.id = con_approval_user.user_id) 
 left outer join con_approval on con_approval.id = con_approval_user.approval_id) 
 where con_approval_user.enterprise_id = '" + apiData.enterprise_id + @"' and con_approval_user.company_id = '" + apiData.company_id + @"' 
 and con_approval_user.vid = '" + vid + @"' 
 and con_approval.status = 0 ";
                            }
                            else
                            {
                                temp = " select " + item.GetHashCode() + @" as send_to_type, ent_user.id, ent_user.email, ent_user.phone_no as phone, con_approval.auth_level, con_approval.amount 
 from con_approval_user 
 left outer join ent_user on ent_user.id = con_approval_user.user_id 
 left outer join con_approval on con_approval.id = con_approval_user.approval_id 
 where con_approval_user.enterprise_id = '" + apiData.enterprise_id + @"' and con_approval_user.company_id = '" + apiData.company_id + @"' 
 and con_approval_user.vid = '" + vid + @"' 
 and con_approval.status = 0 ";
                            }
                        }
                        else if (tableName == "tr_delivery" || tableName == "tr_estimate" || tableName == "tr_invoice" || tableName == "tr_order" || tableName == "tr_payment")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_party.id, T.party_email as email, iif((mst_party.billing_phone & '') <> '', mst_party.billing_phone, mst_party.shipping_phone) as phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_party on mst_party.id = T.party_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_party.id, T.party_email as email, (case when IFNULL(mst_party.billing_phone, '') <> '' then mst_party.billing_phone else mst_party.shipping_phone end) as phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_party on mst_party.id = T.party_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        break;

                    case ABNotificationSendTo.customer:
                        // Customer addresses come from the party master, billing email or phone
                        // first and shipping as fallback, and only for the listed party-bearing
                        // document tables.
                        if (tableName == "tr_cheque_return" || tableName == "tr_delivery" || tableName == "tr_estimate" || tableName == "tr_expense_journal" 
                            || tableName == "tr_invoice" || tableName == "tr_jobwork" || tableName == "tr_material_adjustment" || tableName == "tr_material_site" 
                            || tableName == "tr_order" || tableName == "tr_payment" || tableName == "tr_pdc_detail")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_party.id, 
 iif((mst_party.billing_email & '') <> '', mst_party.billing_email, mst_party.shipping_email) as email, 
 iif((mst_party.billing_phone & '') <> '', mst_party.billing_phone, mst_party.shipping_phone) as phone, 
 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_party on mst_party.id = T.party_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_party.id, 
 (case when IFNULL(mst_party.billing_email, '') <> '' then mst_party.billing_email else mst_party.shipping_email end) as email, 
 (case when IFNULL(mst_party.billing_phone, '') <> '' then mst_party.billing_phone else mst_party.shipping_phone end) 
 as phone, 
 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_party on mst_party.id = T.party_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        break;

                    case ABNotificationSendTo.branch:
                        // Branch applies to every document table and uses the location linked
                        // through branch_id.
                        temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_location.id, mst_location.email, mst_location.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_location on mst_location.id = T.branch_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                        break;

                    case ABNotificationSendTo.warehouse:
                        // For delivery, invoice and jobwork the warehouse is read from the detail
                        // lines, so a document with several lines yields one row per line; the
                        // listed stock documents keep warehouse_id on the header.
                        if (tableName == "tr_delivery" || tableName == "tr_invoice" || tableName == "tr_jobwork")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_warehouse.id, mst_warehouse.email, mst_warehouse.phone, 0 as auth_level, 0 as amount 
 from ((" + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id) 
 left outer join mst_warehouse on mst_warehouse.id = det.warehouse_id) 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_warehouse.id, mst_warehouse.email, mst_warehouse.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id 
 left outer join mst_warehouse on mst_warehouse.id = det.warehouse_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        else if (tableName == "tr_asset_to_inventory" || tableName == "tr_inventory_to_asset" || tableName == "tr_jobcard_material" || tableName == "tr_material_adjustment" 
                            || tableName == "tr_material_site" || tableName == "tr_production_floor_material")
                        {
                            temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_warehouse.id, mst_warehouse.email, mst_warehouse.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_warehouse on mst_warehouse.id = T.warehouse_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                        }
                        break;

                    case ABNotificationSendTo.employee:
                        if (tableName == "tr_employee_tds" || tableName == "tr_expense_claim" || tableName == "tr_pay_attendence_monthly" || tableName == "tr_pay_attendence_process" 
                            || tableName == "tr_timesheet" || tableName == "tr_pay_attendence_daily")
                        {
                            // Employee contacts use the current email and phone of the employee on
                            // the listed HR tables.
                            temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_employee.id, mst_employee.current_email as email, mst_employee.current_phone as phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_employee on mst_employee.id = T.emp_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                        }
                        break;

                    case ABNotificationSendTo.reporting_to_employee:
                        if (tableName == "tr_employee_tds" || tableName == "tr_expense_claim" || tableName == "tr_pay_attendence_monthly" || tableName == "tr_pay_attendence_process" 
                            || tableName == "tr_timesheet" || tableName == "tr_pay_attendence_daily")
                        {
                            // Only the most recent posting's reporting manager is wanted, so rows
                            // are ordered by effective_from descending and limited to one: TOP 1
                            // in the MDB dialect, LIMIT 1 inside a derived table otherwise, which
                            // keeps the ordering and limit local to this part of the UNION ALL.
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select Top 1 " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.current_email as email, reporting_to.current_phone as phone, 0 as auth_level, 0 as amount 
 from ((" + tableName + @" T 
 left outer join mst_employee_posting on mst_employee_posting.emp_id = T.emp_id) 
 left outer join mst_employee reporting_to on reporting_to.id = mst_employee_posting.reporting_to_id) 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"' order by mst_employee_posting.effective_from desc ";
                            }
                            else
                            {
                                temp = @" select * from (select " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.current_email as email, reporting_to.current_phone as phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_employee_posting on mst_employee_posting.emp_id = T.emp_id 
 left outer join mst_employee reporting_to on reporting_to.id = mst_employee_posting.reporting_to_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"' order by mst_employee_posting.effective_from desc " +
                                " limit 1) rt ";
                            }
                        }
                        break;

                    case ABNotificationSendTo.updated_user:
                        // The updated user is taken from the edit log entries of this document
                        // with action_type 0.
                        temp = @" select " + item.GetHashCode() + @" as send_to_type, ent_user.id, ent_user.email, ent_user.phone_no as phone, 0 as auth_level, 0 as amount 
 from log_edit T 
 left outer join ent_user on ent_user.id = T.user_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.vid = '" + vid + @"' and T.action_type = 0 ";
                        break;

                    case ABNotificationSendTo.sales_executive:
                        // Sales executives come from the line salesman for estimate, invoice and
                        // order, and from the header salesman for delivery, jobcard and payment;
                        // the reporting-to variant below follows the same split and then joins on
                        // the executive's reporting_to_id.
                        if (tableName == "tr_estimate" || tableName == "tr_invoice" || tableName == "tr_order")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_sales_executive.id, mst_sales_executive.email, mst_sales_executive.phone, 0 as auth_level, 0 as amount 
 from ((" + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id) 
 left outer join mst_sales_executive on mst_sales_executive.id = det.salesman_id) 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_sales_executive.id, mst_sales_executive.email, mst_sales_executive.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id 
 left outer join mst_sales_executive on mst_sales_executive.id = det.salesman_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        else if (tableName == "tr_delivery" || tableName == "tr_jobcard" || tableName == "tr_payment")
                        {
                            temp = @" select " + item.GetHashCode() + @" as send_to_type, mst_sales_executive.id, mst_sales_executive.email, mst_sales_executive.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_sales_executive on mst_sales_executive.id = T.salesman_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                        }
                        break;

                    case ABNotificationSendTo.reporting_to_sales_executive:
                        if (tableName == "tr_estimate" || tableName == "tr_invoice" || tableName == "tr_order")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.email, reporting_to.phone, 0 as auth_level, 0 as amount 
 from (((" + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id) 
 left outer join mst_sales_executive on mst_sales_executive.id = det.salesman_id) 
 left outer join mst_sales_executive reporting_to on reporting_to.id = mst_sales_executive.reporting_to_id) 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.email, reporting_to.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join " + detTableName + @" det on det.vid = T.id 
 left outer join mst_sales_executive on mst_sales_executive.id = det.salesman_id 
 left outer join mst_sales_executive reporting_to on reporting_to.id = mst_sales_executive.reporting_to_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        else if (tableName == "tr_delivery" || tableName == "tr_jobcard" || tableName == "tr_payment")
                        {
                            if (offlineparameters.isMDBDataModeforService())
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.email, reporting_to.phone, 0 as auth_level, 0 as amount 
 from ((" + tableName + @" T 
 left outer join mst_sales_executive on mst_sales_executive.id = T.salesman_id) 
 left outer join mst_sales_executive reporting_to on reporting_to.id = mst_sales_executive.reporting_to_id) 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                            else
                            {
                                temp = @" select " + item.GetHashCode() + @" as send_to_type, reporting_to.id, reporting_to.email, reporting_to.phone, 0 as auth_level, 0 as amount 
 from " + tableName + @" T 
 left outer join mst_sales_executive on mst_sales_executive.id = T.salesman_id 
 left outer join mst_sales_executive reporting_to on reporting_to.id = mst_sales_executive.reporting_to_id 
 where T.enterprise_id = '" + apiData.enterprise_id + @"' and T.company_id = '" + apiData.company_id + @"' 
 and T.id = '" + vid + @"'";
                            }
                        }
                        break;
                }

                if (temp != "")
                {
                    // Parts are joined with UNION ALL, so duplicate rows across categories are
                    // kept.
                    if (qry != "")
                    {
                        qry += Environment.NewLine + @" UNION ALL " + Environment.NewLine;
                    }

                    qry += temp;
                }
            }

            // No category produced SQL for this document, so every send_to is left as it was.
            if (string.IsNullOrWhiteSpace(qry))
            {
                return;
            }

            string error = "";
            DataSet ds = FABDataService.GetMisc(apiData, qry, DatabaseType.Online, out error);

            // A query error or an empty result also leaves every send_to unchanged.
            if (!string.IsNullOrWhiteSpace(error))
            {
                return;
            }

            if (ds.IsNotValidDataSet())
            {
                return;
            }

            // dsApp stays null unless the document is pending approval and its approval setting
            // follows a workflow with a non-empty id; a null dsApp makes
            // IsNotificationValidForApprovalUser accept every row.
            DataSet dsApp = null;

            // Get Approval Doer
            if (DocumentEvent == ABDocumentEvent.PendingForApproval)
            {
                ABDocumentApprovalConfiguration AbDocApp = ServerStatic.GetVoucherConfiguration(apiData, VType);

                if (AbDocApp.approval_required_at == ABApprovalRequiredAt.As_Per_Workflow && ABConvert.ToGuid(AbDocApp.work_flow_id) != Guid.Empty)
                {
                    // Loads every level of the workflow with its amount range, its primary and
                    // alternate user, and their per-channel send flags.
                    dsApp = FABDataService.GetMisc(apiData, new Query(@"select user_group.user_id, user_group.alternate_user_id, user_group.send_email, user_group.send_sms, user_group.send_whatsapp, det.from_value, det.to_value, m.level 
 from auth_mst_workflow wf 
 left outer join auth_mst_workflow_detail det on det.master_id = wf.id 
 left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id 
 left outer join auth_mst_user_group_detail user_group on user_group.master_id = m.user_group_id 
 where wf.enterprise_id = '" + apiData.enterprise_id + @"' and wf.company_id = '" + apiData.company_id + @"'
 and wf.id = '" + AbDocApp.work_flow_id + @"' ",
                        @" select user_group.user_id, user_group.alternate_user_id, user_group.send_email, user_group.send_sms, user_group.send_whatsapp, det.from_value, det.to_value, m.level 
 from (((auth_mst_workflow wf 
 left outer join auth_mst_workflow_detail det on det.master_id = wf.id) 
 left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id) 
 left outer join auth_mst_user_group_detail user_group on user_group.master_id = m.user_group_id) 
 where wf.enterprise_id = '" + apiData.enterprise_id + @"' and wf.company_id = '" + apiData.company_id + @"'
 and wf.id = '" + AbDocApp.work_flow_id + @"' "), DatabaseType.Online, out error);
                    // An empty workflow result is turned into null, which switches the workflow
                    // filter off rather than rejecting all approvers.
                    if (dsApp.IsNotValidDataSet())
                    {
                        dsApp = null;
                    }
                }
            }

            #region Email

            if (Config.send_mail)
            {
                string emailstring = "";

                foreach (ABNotificationSendTo item in Config.email_config.send_to_list)
                {
                    // Only the categories in this channel's own send_to_list are read back,
                    // matched on send_to_type, which is the category's integer value written into
                    // the SQL.
                    DataRow[] drs = ds.Tables[0].Select("send_to_type = " + item.GetHashCode());
                    if (drs == null || drs.Length == 0)
                    {
                        continue;
                    }

                    foreach (DataRow dr in drs)
                    {
                        // Rows without an email are skipped; the rest are appended with a trailing
                        // comma that is trimmed afterwards, e.g. "p,q," becomes "p,q".
                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["email"])))
                        {
                            continue;
                        }

                        if (IsNotificationValidForApprovalUser(dsApp, item, ABCommunicationMode.Email, dr))
                        {
                            emailstring += ABConvert.ToString(dr["email"]) + ",";
                        }
                    }
                }

                emailstring = emailstring.TrimEnd(',');

                // The computed list replaces send_to entirely, so if no row qualifies the
                // channel's send_to becomes empty.
                Config.email_config.send_to = emailstring;
            }

            #endregion Email

            #region SMS

            // SMS and WhatsApp read the phone column with the same category filter, blank skip,
            // approver check and comma trimming as email.
            if (Config.send_SMS)
            {
                string sms_string = "";

                foreach (ABNotificationSendTo item in Config.sms_config.send_to_list)
                {
                    DataRow[] drs = ds.Tables[0].Select("send_to_type = " + item.GetHashCode());
                    if (drs == null || drs.Length == 0)
                    {
                        continue;
                    }

                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["phone"])))
                        {
                            continue;
                        }

                        if (IsNotificationValidForApprovalUser(dsApp, item, ABCommunicationMode.SMS, dr))
                        {
                            sms_string += ABConvert.ToString(dr["phone"]) + ",";
                        }
                    }
                }

                sms_string = sms_string.TrimEnd(',');

                Config.sms_config.send_to = sms_string;
            }

            #endregion SMS

            #region WhatsApp

            if (Config.send_WhatsApp)
            {
                string whatsapp_string = "";

                foreach (ABNotificationSendTo item in Config.whatsapp_config.send_to_list)
                {
                    DataRow[] drs = ds.Tables[0].Select("send_to_type = " + item.GetHashCode());
                    if (drs == null || drs.Length == 0)
                    {
                        continue;
                    }

                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["phone"])))
                        {
                            continue;
                        }

                        if (IsNotificationValidForApprovalUser(dsApp, item, ABCommunicationMode.WhatsApp, dr))
                        {
                            whatsapp_string += ABConvert.ToString(dr["phone"]) + ",";
                        }
                    }
                }

                whatsapp_string = whatsapp_string.TrimEnd(',');

                Config.whatsapp_config.send_to = whatsapp_string;
            }

            #endregion WhatsApp

            #endregion Get SendTo Value
        }

        /// <summary>
        /// Decides whether one recipient row may receive a given channel. Rows of other categories,
        /// and every row when no workflow data was loaded, pass. For approver rows it finds the
        /// workflow level matching the row's auth_level whose from_value to to_value range contains
        /// the row's amount, then checks that the row's user is that level's primary or alternate
        /// user with the channel flag set.
        /// </summary>
        private static bool IsNotificationValidForApprovalUser(DataSet dsApp, ABNotificationSendTo send_to, ABCommunicationMode checking_for_mode, DataRow dr)
        {
            if (dsApp == null)
            {
                return true;
            }

            if (send_to != ABNotificationSendTo.assigned_authorized_approver)
            {
                return true;
            }

            // Find Matrix
            DataRow[] drs = dsApp.Tables[0].Select("level = " + ABConvert.ToInt32(dr["auth_level"]) + " And from_value <= " + ABConvert.ToDouble(dr["amount"])
               + " And to_value >= " + ABConvert.ToDouble(dr["amount"]));
            // No matching level means the approver is not notified. Example: auth_level 2 and
            // amount 5000 match a level-2 row with from_value 1000 and to_value 10000; if several
            // rows match, only the first is consulted.
            if (drs == null || drs.Length == 0)
            {
                return false;
            }

            DataRow approver = drs[0];
            // The row's id must equal the level's user_id or alternate_user_id, and send_email,
            // send_sms or send_whatsapp must be exactly 1 for the channel being checked.
            if (ABConvert.ToGuid(approver["user_id"]) == ABConvert.ToGuid(dr["id"]) || ABConvert.ToGuid(approver["alternate_user_id"]) == ABConvert.ToGuid(dr["id"]))
            {
                if (checking_for_mode == ABCommunicationMode.Email)
                {
                    return ABConvert.ToInt32(approver["send_email"]) == 1;
                }
                else if (checking_for_mode == ABCommunicationMode.SMS)
                {
                    return ABConvert.ToInt32(approver["send_sms"]) == 1;
                }
                else if (checking_for_mode == ABCommunicationMode.WhatsApp)
                {
                    return ABConvert.ToInt32(approver["send_whatsapp"]) == 1;
                }
            }

            // Any other mode, or a user who is neither primary nor alternate, is refused.
            return false;
        }

        /// <summary>
        /// Replaces every &lt;key&gt; in each collected text with its value, converts line-break
        /// tokens, then copies each text back to the field it came from. Only keys present in
        /// dicMessage are written back, so fields that were blank stay untouched.
        /// </summary>
        private static void ReplacePlaceholder(Dictionary<MessageType, string> dicMessage, Dictionary<string, string> dicValues, AbNotificationConfiguration NotificationConfiguration)
        {
            #region Replace Place Holder

            // Iterating over a ToList snapshot of the keys lets the loop assign
            // dicMessage[msg_type] without enumerating the live key collection it is changing.
            foreach (MessageType msg_type in dicMessage.Keys.ToList())
            {
                string message = dicMessage[msg_type];

                // Every known placeholder is tried on every text; e.g. with Party mapped to a
                // name, "Dear <Party>" becomes "Dear " followed by that name, and a placeholder
                // whose value is empty is simply removed.
                foreach (string key in dicValues.Keys)
                {
                    message = message.Replace("<" + key + ">", dicValues[key]);
                }

                // Line-break markers become Environment.NewLine: the literal text u000a and
                // <NewLine2> give two breaks, <NewLine1> one and <NewLine3> three. This runs after
                // the values are inserted, so a value containing these markers is converted too.
                message = message.Replace("u000a", Environment.NewLine + Environment.NewLine);
                message = message.Replace("<NewLine1>", Environment.NewLine);
                message = message.Replace("<NewLine2>", Environment.NewLine + Environment.NewLine);
                message = message.Replace("<NewLine3>", Environment.NewLine + Environment.NewLine + Environment.NewLine);

                dicMessage[msg_type] = message;
            }

            #endregion Replace Place Holder

            #region Update Configuration

            if (dicMessage.ContainsKey(MessageType.Email_Subject))
            {
                NotificationConfiguration.email_config.subject = dicMessage[MessageType.Email_Subject];
            }

            if (dicMessage.ContainsKey(MessageType.Email_Message))
            {
                NotificationConfiguration.email_config.message = dicMessage[MessageType.Email_Message];
            }

            if (dicMessage.ContainsKey(MessageType.SMS_Message))
            {
                NotificationConfiguration.sms_config.message = dicMessage[MessageType.SMS_Message];
            }

            if (dicMessage.ContainsKey(MessageType.WhatsApp_Message))
            {
                NotificationConfiguration.whatsapp_config.message = dicMessage[MessageType.WhatsApp_Message];
            }

            #endregion Update Configuration
        }

        /// <summary>
        /// Asks the print service for a PDF of the document and turns the returned id into an
        /// encrypted, URL-encoded viewing link; the file location comes back through
        /// JsonDataTableExtn. If printing fails, the response is returned with neither field set.
        /// </summary>
        private static AbPrintoutResponse GetDocumentURL(APIExtendedData apiData, AbMenuMaster VType, string vid, bool send_digitally_signed_document, string print_format_id)
        {
            AbPrintoutResponse response = new AbPrintoutResponse();

            #region Get  Attachement Url

            ABServiceRetObject ret = FABUtilityService.GetDocumentPrint(apiData, vid, print_format_id, (ABPrintMenuMaster)VType, (int)SendFor.web, AbFileTypes.PDF, false, send_digitally_signed_document);
            if (ret.ReturnCode != APIReturnCode.OK)
            {
                return response;
            }

            #endregion Get  Attachement Url

            #region URL

            // The print id is encrypted and then URL-encoded so the result can be placed in a
            // query-string parameter.
            string strEncryptedTransID = System.Web.HttpUtility.UrlEncode(ABConvert.EncryptWebRequest(ret.IDValue));
            string strCompanyURL = @"https://solution.calveria.com/#/view_document?ID=" + strEncryptedTransID;
            response.DocumentURL = strCompanyURL;
            response.AttachmentPath = ret.JsonDataTableExtn;

            #endregion URL

            return response;
        }

        /// <summary>
        /// Parses a comma-separated list of category integers into ABNotificationSendTo values,
        /// e.g. "1,3" gives the categories with values 1 and 3. A blank string means the assigned
        /// approver only. Values are cast without a range check, so a number with no named member
        /// becomes an unnamed enum value that no case in UpdateSenderInformation handles.
        /// </summary>
        private static List<ABNotificationSendTo> GetSendToList(string send_to)
        {
            if (string.IsNullOrWhiteSpace(send_to))
            {
                return new List<ABNotificationSendTo>() { ABNotificationSendTo.assigned_authorized_approver };
            }

            string[] arr = send_to.Split(new char[] { ',' });

            List<ABNotificationSendTo> lst = new List<ABNotificationSendTo>();
            foreach (string item in arr)
            {
                lst.Add((ABNotificationSendTo)ABConvert.ToInt32(item));
            }

            return lst;
        }

        /// <summary>
        /// Loads the notification setup for this voucher type and returns it with send_mail,
        /// send_SMS and send_WhatsApp set. With notification_system set to Configuration, flags
        /// come from the setup's single send-on event; otherwise rows from
        /// con_setup_email_sms_template fill each channel. Failures return null with error set.
        /// </summary>
        private static AbNotificationConfiguration GetConfiguration(APIExtendedData apiData, AbMenuMaster VType, ABDocumentEvent DocumentEvent, ABNotificationType NotificationType, string template_id, out string error)
        {
            error = "";

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The voucher type is passed to the setup lookup as its integer value.
            ret = FABConfigurationService.Display_EmailSMSSetup(apiData, VType.GetHashCode(), null);
            if (ret == null || ret.ReturnCode != APIReturnCode.OK)
            {
                error = ret.Message;
                return null;
            }

            // The setup arrives as JSON in JsonDataTable; a null deserialization result is
            // reported as an error.
            AbEmail_SMSConfiguration abEmail_SMSConfiguration = ABConvert.JsonToClass(typeof(AbEmail_SMSConfiguration), ret.JsonDataTable) as AbEmail_SMSConfiguration;
            if (abEmail_SMSConfiguration == null)
            {
                error = "API: SendVoucherNotification " + Environment.NewLine + "Unable to cast in email_sms_config";
                return null;
            }

            AbNotificationConfiguration NotificationConfiguration = null;

            // In Configuration mode a channel is enabled when it falls within the requested
            // NotificationType and the setup's email_send_on is Default or equals DocumentEvent.
            if (abEmail_SMSConfiguration.notification_system == ABNotificationSystem.Configuration)
            {
                NotificationConfiguration = new AbNotificationConfiguration(abEmail_SMSConfiguration);

                if (NotificationType == ABNotificationType.AsApplicable || NotificationType == ABNotificationType.Email)
                {
                    NotificationConfiguration.send_mail = abEmail_SMSConfiguration.email_send_on == ABDocumentEvent.Default || abEmail_SMSConfiguration.email_send_on == DocumentEvent;
                }

                if (NotificationType == ABNotificationType.AsApplicable || NotificationType == ABNotificationType.SMS)
                {
                    NotificationConfiguration.send_SMS = abEmail_SMSConfiguration.email_send_on == ABDocumentEvent.Default || abEmail_SMSConfiguration.email_send_on == DocumentEvent;
                }

                if (NotificationType == ABNotificationType.AsApplicable || NotificationType == ABNotificationType.WhatsApp)
                {
                    NotificationConfiguration.send_WhatsApp = abEmail_SMSConfiguration.email_send_on == ABDocumentEvent.Default || abEmail_SMSConfiguration.email_send_on == DocumentEvent;
                }

                return NotificationConfiguration;
            }

            // Template mode: the configuration starts from the same setup object, and each
            // matching template row then switches on its channel and overwrites that channel's
            // settings.
            NotificationConfiguration = new AbNotificationConfiguration(abEmail_SMSConfiguration);

            DataSet dsEmailSMS = null;

            string s_query = "";

            // A template id that parses to a non-empty GUID selects that row directly; otherwise
            // rows are matched on the document event, with a NULL send_on treated as 0.
            if (template_id.ToGuid() != Guid.Empty)
            {
                s_query += " and id = '" + template_id + "'";
            }
            else
            {
                s_query += " and ifnull(send_on, 0) = " + DocumentEvent.GetHashCode();
            }

            // AsApplicable adds no mode filter, so rows of every mode are loaded; a specific
            // NotificationType restricts the query to that mode.
            if (NotificationType == ABNotificationType.Email)
            {
                s_query += " and mode = " + ABCommunicationMode.Email.GetHashCode();
            }
            else if (NotificationType == ABNotificationType.SMS)
            {
                s_query += " and mode = " + ABCommunicationMode.SMS.GetHashCode();
            }
            else if (NotificationType == ABNotificationType.WhatsApp)
            {
                s_query += " and mode = " + ABCommunicationMode.WhatsApp.GetHashCode();
            }

            dsEmailSMS = FABDataService.GetMisc(apiData, @"select * 
 from con_setup_email_sms_template 
 Where enterprise_id = '" + apiData.enterprise_id + @"' and company_id = '" + apiData.company_id + @"' and vtype = " + VType.GetHashCode() + s_query, DatabaseType.Online, out error);

            if (!string.IsNullOrWhiteSpace(error))
            {
                return null;
            }

            // Having no template row is an error here, unlike Configuration mode where having no
            // enabled channel is a normal outcome.
            if (dsEmailSMS.IsNotValidDataSet())
            {
                error = "No Template define for voucher type";
                return null;
            }

            // Rows are applied in query order: a later row of the same mode overwrites an earlier
            // one, send_digitally_signed_document is taken from the last row, and print_format_id
            // keeps the first non-empty GUID found.
            foreach (DataRow dr in dsEmailSMS.Tables[0].Rows)
            {
                NotificationConfiguration.send_digitally_signed_document = ABConvert.ToInt32(dr["send_digitally_signed_document"]) == 1;
                if (ABConvert.ToGuid(NotificationConfiguration.print_format_id) == Guid.Empty)
                {
                    NotificationConfiguration.print_format_id = ABConvert.ToString(dr["print_format_id"]);
                }

                ABCommunicationMode mode = (ABCommunicationMode)ABConvert.ToInt32(dr["mode"]);
                int send_on = ABConvert.ToInt32(dr["send_on"]);

                if (mode == ABCommunicationMode.Email)
                {
                    NotificationConfiguration.send_mail = true;
                    NotificationConfiguration.email_config.bcc = ABConvert.ToString(dr["bcc"]);
                    NotificationConfiguration.email_config.cc = ABConvert.ToString(dr["cc"]);
                    NotificationConfiguration.email_config.message = ABConvert.ToString(dr["message"]);
                    NotificationConfiguration.email_config.printout_attachment_option = (AbEmail_AttachmentOption)ABConvert.ToInt32(dr["attachment_required"]);
                    NotificationConfiguration.email_config.send_to_list = GetSendToList(ABConvert.ToString(dr["send_to"]));
                    NotificationConfiguration.email_config.send_voucher_attachment = ABConvert.ToInt32(dr["send_voucher_attachment"]) == 1;
                    NotificationConfiguration.email_config.subject = ABConvert.ToString(dr["subject"]);
                }
                else if (mode == ABCommunicationMode.SMS)
                {
                    NotificationConfiguration.send_SMS = true;
                    NotificationConfiguration.sms_config.fix_number = ABConvert.ToString(dr["cc"]);
                    // For SMS, attachment_required equal to 2 means send the print as a link; the
                    // cc column supplies fix_number, and sms_template_id is resolved later by
                    // GetSMSMessage.
                    NotificationConfiguration.sms_config.send_printout_attachment_as_link = ABConvert.ToInt32(dr["attachment_required"]) == 2;
                    NotificationConfiguration.sms_config.send_to_list = GetSendToList(ABConvert.ToString(dr["send_to"]));
                    NotificationConfiguration.sms_config.template_id = ABConvert.ToString(dr["sms_template_id"]);
                }
                else if (mode == ABCommunicationMode.WhatsApp)
                {
                    NotificationConfiguration.send_WhatsApp = true;
                    NotificationConfiguration.whatsapp_config.printout_attachment_option = (AbEmail_AttachmentOption)ABConvert.ToInt32(dr["attachment_required"]);
                    NotificationConfiguration.whatsapp_config.send_to_list = GetSendToList(ABConvert.ToString(dr["send_to"]));
                    // whatsapp_send_type chooses between campaign and plain message in
                    // SendVoucherWhatsApp, and waba_campaign_id names the campaign used in
                    // campaign mode.
                    NotificationConfiguration.whatsapp_config.send_type = (ABWhatsAppSendType)ABConvert.ToInt32(dr["whatsapp_send_type"]);
                    NotificationConfiguration.whatsapp_config.send_voucher_attachment = ABConvert.ToInt32(dr["send_voucher_attachment"]) == 1;
                    NotificationConfiguration.whatsapp_config.waba_campaign.id = ABConvert.ToString(dr["waba_campaign_id"]);
                    NotificationConfiguration.whatsapp_config.message = ABConvert.ToString(dr["message"]);
                }
            }

            return NotificationConfiguration;
        }

        /// <summary>
        /// Resolves the SMS text and its dlt_approval_id for a voucher type and writes the id into
        /// sms_config. With a template id it looks first in the built-in default list and then in
        /// the template table; without one it uses the default list or global rows when the company
        /// has no SMS URL of its own, and the company's rows otherwise. Returns an empty string
        /// when nothing is found.
        /// </summary>
        private static string GetSMSMessage(APIExtendedData apiData, AbNotificationConfiguration_SMS sms_config, AbMenuMaster vtype)
        {
            DataSet dsTemplate = null;
            // The configured template id may be mapped to a different id by
            // GetReplacedSMSTemplate; only the mapped id is used below.
            string replaced_id = FABUtilityService.GetReplacedSMSTemplate(sms_config.template_id);
            List<AbIEmailSMSTemplate> lstEmailSMSTemplate = FABUtilityService.GetDefaultSMSTemplate(vtype);
            string error = "";

            if (replaced_id.ToGuid() != Guid.Empty)
            {
                // A built-in default whose id matches is returned without a database query.
                foreach (AbIEmailSMSTemplate item in lstEmailSMSTemplate)
                {
                    if (item.id.ToGuid() == replaced_id.ToGuid())
                    {
                        sms_config.dlt_approval_id = item.dlt_approval_id;
                        return item.message;
                    }
                }

                dsTemplate = FABDataService.GetMisc(apiData, @"select message, dlt_approval_id 
 from con_setup_email_sms_template 
 where id = '" + replaced_id + @"'", DatabaseType.Online, out error);

                if (!dsTemplate.IsNotValidDataSet())
                {
                    sms_config.dlt_approval_id = ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["dlt_approval_id"]);
                    return ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["message"]);
                }
            }
            else
            {
                string and_by = "";
                // Without a company SMS URL the first built-in default wins if any exists; only
                // when that list is empty are the global rows, with enterprise and company NULL,
                // queried.
                if (string.IsNullOrWhiteSpace(ServerStatic.GetCompanyGeneralSetup(apiData).sms_url))
                {
                    if (lstEmailSMSTemplate.Count > 0)
                    {
                        sms_config.dlt_approval_id = lstEmailSMSTemplate[0].dlt_approval_id;
                        return lstEmailSMSTemplate[0].message;
                    }

                    and_by += " and enterprise_id is null and company_id is null ";
                }
                else
                {
                    and_by += " and enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' ";
                }

                // Ordering by is_default descending puts a default-marked row first, and only the
                // first row is used.
                dsTemplate = FABDataService.GetMisc(apiData, @"select message, dlt_approval_id 
 from con_setup_email_sms_template 
 where mode = " + AbMenuMaster._SMS.GetHashCode() + @" and vtype = " + vtype.GetHashCode() + and_by + @" Order by is_default desc ", DatabaseType.Online, out error);

                if (!dsTemplate.IsNotValidDataSet())
                {
                    sms_config.dlt_approval_id = ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["dlt_approval_id"]);
                    return ABConvert.ToString(dsTemplate.Tables[0].Rows[0]["message"]);
                }
            }
            return string.Empty;
        }

        #endregion Utility

        #region Get Mail/SMS/WhatsApp URL

        /// <summary>
        /// Creates a link for a mail and records it in the Static database under a new GUID.
        /// misc_info must match the mail type: verification types read index 0, and the voucher
        /// type reads indices 0 to 3, using index 0 as link text and index 1 as the value encrypted
        /// into the link. Other types return an empty string and write nothing.
        /// </summary>
        internal static string GetURL(APIExtendedData apiData, mailtypes mailtype, string enterprise_id, string company_id, List<string> misc_info = null)
        {
            string guid = Guid.NewGuid().ToString();
            string linkstring = string.Empty;

            List<SetDataInfo> set_data_list = new List<SetDataInfo>();

            switch (mailtype)
            {
                case mailtypes._CustomerVerification:
                case mailtypes._PartnerVerification:
                case mailtypes._PartnerCustomerPortal:
                    string literal;
                    literal = "&";

				var home_page_url = ServerStatic.GetCompanyBasicSetup(apiData).market_place_url;

                // The same new GUID is both the link's id parameter and the key of the log row
                // written below.
                linkstring = "https://Solution.CalveRia.com/#/RegistrationConfirmation?id=" + guid + literal + "Status=1";
                set_data_list.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.log_url,
                                new QueryParamML(ParamTypeML.Guid, guid),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Int, mailtype.GetHashCode()),
                                new QueryParamML(ParamTypeML.Int, 0),
                                new QueryParamML(ParamTypeML.Guid, misc_info[0])));
                break;

                case mailtypes._Voucher:
                    // The voucher link carries the encrypted, URL-encoded misc_info[1] and is
                    // wrapped in an anchor whose text is misc_info[0], preceded by a short line of
                    // text.
                    string pdfURL = HttpUtility.UrlEncode(ABConvert.EncryptWebRequest(misc_info[1]));
                    string strCompanyURL = @"https://solution.calveria.com/#/view_document?ID=" + pdfURL;
                    
                    linkstring = Environment.NewLine + @"Click here to view document " + Environment.NewLine + string.Format(@" <a href =""{0}"">" + misc_info[0] + "</a>", strCompanyURL);

                    set_data_list.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.log_url_transaction,
                                new QueryParamML(ParamTypeML.Guid, guid),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, company_id),
                                new QueryParamML(ParamTypeML.Int, mailtype.GetHashCode()),
                                new QueryParamML(ParamTypeML.Int, 0),
                                new QueryParamML(ParamTypeML.String, misc_info[1], 100),
                                new QueryParamML(ParamTypeML.Guid, misc_info[2]),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(misc_info[3])),
                                new QueryParamML(ParamTypeML.String, misc_info[0], 45)));

                    break;
            }

            // The save result is not inspected; the link is returned either way.
            if (set_data_list.Count > 0)
            {
                ABServiceRetObject ret = DataAccess.SetData(apiData, set_data_list);
            }

            return linkstring;
        }

        /// <summary>
        /// Returns the company's own SMS URL template or, when that is blank or apiData is null,
        /// the built-in gateway template. Templates carry &lt;AB_NUMBER&gt;, &lt;AB_MESSAGE&gt; and
        /// &lt;AB_TemplateID&gt; tokens that SendSMS fills.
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
                sms_url = ServiceBaseURL.SMSGateway + @"/smsaspx?ID=support@sms-sender.example&Pwd=YOUR_SMS_PASSWORD&PhNo=<AB_NUMBER>&Text=<AB_MESSAGE>&TemplateID=<AB_TemplateID>";
            }

            return sms_url;
        }

        #endregion Get Mail/SMS/WhatsApp URL

        #region Send SMS - SMS

        /// <summary>
        /// Sends one SMS by filling the gateway URL template and issuing a GET request. It stops
        /// with a stop_reason for a number shorter than 10 characters after trimming, an OTP
        /// requested too soon, or too little balance on the built-in gateway; request failures are
        /// written to the fail log and not thrown.
        /// </summary>
        internal static void SendSMS(APIExtendedData apiData, AbMenuMaster VType, string sms_url, string sms_message, string mobileNumber, string dlt_approval_id, ABMessageType messageType, out string stop_reason)
        {
            // Recognises the built-in gateway by the fixed account marker in its URL; only
            // messages sent through that gateway are checked against, and deducted from, the
            // company SMS balance.
            bool use_abl = sms_url.Contains("support@sms-sender.example");

            stop_reason = "";
            if (string.IsNullOrWhiteSpace(mobileNumber) || mobileNumber.Trim().Length < 10)
            {
                stop_reason = "Cell No. length not OK";
                return;
            }

            string temp = "";
            try
            {
                // If OTP - see if 30 seconds passed since last sms
                if (messageType == ABMessageType.One_Time_Password)
                {
                    if (!CanSendOTP(apiData, mobileNumber))
                    {
                        stop_reason = "Cannot send OTP again in short period";
                        return;
                    }
                }

                // Check SMS Balance
                if ((messageType == ABMessageType.Normal || messageType == ABMessageType.Test) && use_abl)
                {
                    // Units are counted as ceil(length / 200) of the message after '&' becomes
                    // 'and', e.g. 450 characters need 3 units; the send is refused when the
                    // balance is lower.
                    int messages = ABConvert.ToInt32(Math.Ceiling(sms_message.Replace("&", "and").Length / 200.0));
                    if (GetSMSBalance(apiData) < messages)
                    {
                        stop_reason = "Low SMS Balance";
                        return;
                    }
                }

                // Tokens are filled in this order: escaped message, number, then dlt_approval_id;
                // a URL that lacks a token is left unchanged by that Replace.
                temp = sms_url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_message.Replace("&", "and"))).Replace("<AB_NUMBER>", mobileNumber).Replace("<AB_TemplateID>", dlt_approval_id);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(temp);
                request.UseDefaultCredentials = true;
                // NoCacheNoStore keeps a cached response from standing in for a real gateway call.
                // The response is closed at once without being read; a non-success HTTP status
                // surfaces from GetResponse as a WebException, which the catch below logs.
                request.CachePolicy = new HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                ((HttpWebResponse)request.GetResponse()).Close();

                // Usage is logged and the balance reduced only after the request returned without
                // an exception, and only for normal or test messages through the built-in gateway.
                if ((messageType == ABMessageType.Normal || messageType == ABMessageType.Test) && use_abl)
                {
                    SaveSMSLog(apiData, VType, sms_message.Replace("&", "and"), mobileNumber);
                }

                // Recording the OTP send starts the window that CanSendOTP checks for the next
                // request to this number.
                if (messageType == ABMessageType.One_Time_Password)
                {
                    LogOTP(apiData, mobileNumber);
                }
            }
            catch (Exception ex)
            {
                // Only the part of the URL before '?' is logged, which keeps the query string with
                // the number, message and any account parameters out of the log.
                FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.SMS, "URL: " + temp.Split('?')[0] + ", Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends a WABA campaign message to one number through the integration library. It returns
        /// silently when the campaign id is empty, the company has no WABA URL or API key, or the
        /// campaign row is missing. Parameters listed on the campaign are filled from the voucher's
        /// transaction log row.
        /// </summary>
        internal static void SendWABACampaign(APIExtendedData apiData, string cell_no, string waba_campaign_id, string voucher_id, List<string> attachment_paths = null)
        {
            if (ABConvert.ToGuid(waba_campaign_id) == Guid.Empty)
            {
                return;
            }

            AbICompanyGeneralSetup s_gen = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInformation s_basic = ServerStatic.GetCompanyBasicSetup(apiData);

            if (string.IsNullOrWhiteSpace(s_gen.waba_info.url) || string.IsNullOrWhiteSpace(s_gen.waba_info.api_key))
            {
                return;
            }

            string error = "";
            DataSet ds_camp = FABDataService.GetMisc(apiData, @"select name, paramaters 
 from mst_waba_campaign 
 where enterprise_id = '" + apiData.enterprise_id + @"' and company_id = '" + apiData.company_id + @"' and id = '" + waba_campaign_id + @"'", DatabaseType.Online, out error);

            if (ds_camp.IsNotValidDataSet())
            {
                return;
            }

            DataRow dr_camp = ds_camp.Tables[0].Rows[0];

            I.WhatsAppIntegration.MyOperatorInfo info = new I.WhatsAppIntegration.MyOperatorInfo();
            info.apiKey = s_gen.waba_info.api_key;
            info.userName = s_gen.waba_info.user_name;
            info.campaignName = ABConvert.ToString(dr_camp["name"]);
            info.destination = cell_no;
            info.source = "";
            info.tags = "";
            info.attributes = "";
            info.attribute_name = "";

            // Only the first attachment is sent, as media with its URL and the file name taken
            // from that path.
            if (attachment_paths != null && attachment_paths.Count > 0)
            {
                info.media.url = attachment_paths[0];
                info.media.filename = Path.GetFileName(attachment_paths[0]);
            }

            // paramaters is a comma-separated list of AbWABA_Campaign_Param integers whose order
            // fixes the order of templateParams, e.g. a list naming Party then Document_No sends
            // the party name first and the voucher number second.
            string placeholder_string = ABConvert.ToString(dr_camp["paramaters"]);
            if (!string.IsNullOrWhiteSpace(placeholder_string))
            {
                DataSet ds_voucher = FABDataService.GetMisc(apiData, new Query(@" select t.vno, t.vdate, mst_location.name as location_name, mst_party.name as party_name, t.remark, mst_document_category.name as category_name, mst_ledger.name as ledger_name 
 from log_transaction t 
 left outer join mst_location on mst_location.id = t.branch_id 
 left outer join mst_party on mst_party.id = t.party_id 
 left outer join mst_document_category on mst_document_category.id = t.category_id 
 left outer join mst_ledger on mst_ledger.id = t.gl_id 
 where t.enterprise_id = '" + apiData.enterprise_id + @"' 
 and t.company_id = '" + apiData.company_id + @"' and t.vid = '" + voucher_id + @"'",
@" select t.vno, t.vdate, mst_location.name as location_name, mst_party.name as party_name, t.remark, mst_document_category.name as category_name, mst_ledger.name as ledger_name 
 from ((((log_transaction t 
 left outer join mst_location on mst_location.id = t.branch_id) 
 left outer join mst_party on mst_party.id = t.party_id) 
 left outer join mst_document_category on mst_document_category.id = t.category_id) 
 left outer join mst_ledger on mst_ledger.id = t.gl_id) 
 where t.enterprise_id = '" + apiData.enterprise_id + @"' 
 and t.company_id = '" + apiData.company_id + @"' and t.vid = '" + voucher_id + @"'"), DatabaseType.Online, out error);

                // If the voucher has no transaction log row, nothing is added to templateParams
                // and the campaign is sent without filled parameters.
                if (!ds_voucher.IsNotValidDataSet())
                {
                    DataRow dr_voucher = ds_voucher.Tables[0].Rows[0];

                    foreach (string item in placeholder_string.Split(new char[] { ',' }))
                    {
                        AbWABA_Campaign_Param param = (AbWABA_Campaign_Param)ABConvert.ToInt32(item);
                        // _None adds nothing, which moves every later parameter up one position,
                        // whereas an unrecognised value adds an empty string and keeps its
                        // position.
                        if (param == AbWABA_Campaign_Param._None)
                        {
                            // Do Nothing
                        }
                        else if (param == AbWABA_Campaign_Param.Company)
                        {
                            info.templateParams.Add(s_basic.company_name);
                        }
                        else if (param == AbWABA_Campaign_Param.Branch)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["location_name"]));
                        }
                        else if (param == AbWABA_Campaign_Param.Document_No)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["vno"]));
                        }
                        else if (param == AbWABA_Campaign_Param.Document_Date)
                        {
                            // The document date is sent with the dd-MM-yyyy pattern, unlike the
                            // dd/MM/yyyy pattern used in ParseMessage.
                            info.templateParams.Add(ABConvert.ToDateTime(dr_voucher["vdate"]).ToString("dd-MM-yyyy"));
                        }
                        else if (param == AbWABA_Campaign_Param.Party)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["party_name"]));
                        }
                        else if (param == AbWABA_Campaign_Param.Document_Remark)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["remark"]));
                        }
                        else if (param == AbWABA_Campaign_Param.Category)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["category_name"]));
                        }
                        else if (param == AbWABA_Campaign_Param.Ledger)
                        {
                            info.templateParams.Add(ABConvert.ToString(dr_voucher["ledger_name"]));
                        }
                        else
                        {
                            info.templateParams.Add("");
                        }
                    }
                }
            }

            I.WhatsAppIntegration.MyOperator(s_gen.waba_info.url, info);
        }

        /// <summary>
        /// Sends one WhatsApp message either through the integration library, when the URL points
        /// at the auto-sender service, or by filling and requesting a URL template. A company's own
        /// URL and credentials replace the built-in defaults except for one-time passwords, which
        /// always use the defaults.
        /// </summary>
        internal static void SendWhatsAppMessage(APIExtendedData apiData, string cell_no, string sms_message, ABMessageType messageType, List<string> attachment_paths = null)
        {
            // The @ABImage marker is removed from the text before sending.
            sms_message = sms_message.Replace("@ABImage", "");

            string default_url = ServiceBaseURL.MessageAutoSender + "/message/new";

            string url = default_url;
            string user_name = "CalveRia";
            string password = "YOUR_WHATSAPP_PASSWORD";

            if (apiData != null)
            {
                AbICompanyGeneralSetup s_gen = ServerStatic.GetCompanyGeneralSetup(apiData);
                if (!string.IsNullOrWhiteSpace(s_gen.whatsapp_url) && messageType != ABMessageType.One_Time_Password)
                {
                    url = s_gen.whatsapp_url;
                    user_name = s_gen.whatsapp_user_name;
                    password = s_gen.whatsapp_password;
                }
            }

            // Normal, test, journal and voucher messages go out only through a company's own
            // WhatsApp setup; without apiData, or when the defaults are still in place, they are
            // dropped silently.
            if (messageType == ABMessageType.Normal || messageType == ABMessageType.Test || messageType == ABMessageType.Journal_Entry || messageType == ABMessageType.Voucher)
            #region Normal or Test or Voucher
            {
                if (apiData == null)
                {
                    return;
                }

                if (url == default_url && user_name == "CalveRia")
                {
                    return;
                }
            }
            #endregion



            // Any message still going through the built-in default sender, such as an OTP, gets a
            // fixed promotional footer appended.
            if (url == default_url && user_name == "CalveRia")
            {
                sms_message += " **CalveRia - Accounting for Smart Business, Call 1800-000-00-00 for free trial** ";

            }

            // The integration library handles the auto-sender service, including attachment paths;
            // a non-OK result is written to the fail log.
            if (url.Contains("app.messageautosender.com") || url.StartsWith(ServiceBaseURL.MessageAutoSender))
            {
                I.IntegrationRetObject ret = I.WhatsAppIntegration.SendWhatsAppMessage(new I.WhatsAppIntegration.RequestInfo() { url = url, user_name = user_name, password = password, phone_no = cell_no, message = sms_message, attachment_paths = attachment_paths });
                if (ret.ReturnCode != I.IntegrationReturnCode.OK)
                {
                    FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.WhatsApp, "URL: " + url + ", Error: " + ret.Message);
                }
            }
            else
            {
                string temp = "";

                try
                {
                    // For other providers the URL is treated as a template: <AB_MESSAGE> gets the
                    // escaped text with '&' turned into 'and', and <AB_NUMBER> gets the number.
                    temp = url.Replace("<AB_MESSAGE>", Uri.EscapeDataString(sms_message.Replace("&", "and"))).Replace("<AB_NUMBER>", cell_no);
                    // If the template has <AB_PATH> and an attachment exists, the first file is
                    // read, uploaded under a new GUID name with its original extension, and linked
                    // as a pdf or img1 parameter depending on whether the path contains .pdf or
                    // .jpg/.jpeg.
                    if (attachment_paths != null && attachment_paths.Count > 0 && temp.Contains("<AB_PATH>"))
                    {
                        string file_path = attachment_paths[0];
                        if (!string.IsNullOrWhiteSpace(file_path))
                        {
                            bool hasMoreData = false;
                            byte[] fileData = ABConvert.FileToByteArray(file_path, ABConvert.MaxArrayLength, out hasMoreData);
                            // A fresh GUID name keeps uploads from colliding; e.g. a path ending
                            // in report.pdf is uploaded as a GUID followed by .pdf.
                            string filename = Guid.NewGuid() + Path.GetExtension(file_path);
                            FABUtilityService.SaveAttachmentFileToFTPServer("", filename, fileData, AbFilePath.Document);

                            string temp_url = "https://Docs.CalveRia.in/ABDocLink/" + filename;
                            if (file_path.Contains(".pdf"))
                            {
                                temp = temp.Replace("<AB_PATH>", "&pdf=" + temp_url);
                            }
                            else if (file_path.Contains(".jpg") || file_path.Contains(".jpeg"))
                            {
                                temp = temp.Replace("<AB_PATH>", "&img1=" + temp_url);
                            }
                        }
                    }
                    else
                    {
                        // Without an attachment the <AB_PATH> token is removed so it is not sent
                        // to the provider.
                        temp = temp.Replace("<AB_PATH>", "");
                    }

                    // ServicePointManager.SecurityProtocol is process-wide, so enabling TLS 1.0 to
                    // 1.2 here also applies to other outgoing connections in the same process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(temp);
                    request.CachePolicy = new HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                    ((HttpWebResponse)request.GetResponse()).Close();
                }
                catch (Exception ex)
                {
                    FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.WhatsApp, "URL: " + temp.Split('?')[0] + ", Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns true when an OTP may be sent to phone_no: with a null apiData, when log_otp
        /// yields no usable row, or when the latest valid_upto is already in the past. LogOTP sets
        /// valid_upto 30 seconds after each send, so an OTP sent at time t blocks another until t
        /// plus 30 seconds.
        /// </summary>
        internal static bool CanSendOTP(APIExtendedData apiData, string phone_no)
        {
            if (apiData == null)
            {
                return true;
            }

            // Single quotes in the number are doubled so it stays inside the SQL string literal;
            // max(valid_upto) gives the latest window among all logged OTPs for that number.
            string s_query = @"select max(valid_upto) as valid_upto 
from log_otp 
where phone_no = '" + (phone_no ?? "").Replace("'", "''") + @"'";

            string error = "";
            DataSet ds = FABDataService.GetMisc(apiData, s_query, DatabaseType.Online, out error);
            if (ds.IsNotValidDataSet())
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
        /// Returns the company's remaining SMS units. In offline mode it asks the remote generic
        /// service with a JSON body holding company_id and reads the count from the reply's
        /// JsonDataTable; otherwise it calls FABGenericService directly. An empty, unparsable or
        /// non-OK reply leaves the count at 0, which blocks every balance-checked message of one
        /// unit or more.
        /// </summary>
        internal static int GetSMSBalance(APIExtendedData apiData)
        {
            int message_count = 0;

            if (offlineparameters.offlinemode)
            {
                dynamic param = new Newtonsoft.Json.Linq.JObject();
                param.company_id = apiData.company_id;
                string jsonparastring = param.ToString(Newtonsoft.Json.Formatting.None);
                string encrptedparameters = FABDataService.postData("GetSMSBalance", jsonparastring, "GenericService", false);
                if (!string.IsNullOrWhiteSpace(encrptedparameters))
                {
                    ABServiceRetObject ret = ABConvert.JsonToClass(typeof(ABServiceRetObject), encrptedparameters) as ABServiceRetObject;

                    if (ret != null)
                    {
                        if (ret.ReturnCode == APIReturnCode.OK)
                        {
                            message_count = ABConvert.ToInt32(ret.JsonDataTable);
                        }
                    }
                }
            }
            else
            {
                message_count = FABGenericService.GetSMSBalance(apiData.company_id);
            }

            return message_count;
        }

        /// <summary>
        /// Records a sent SMS and deducts its units from the company balance, remotely in offline
        /// mode and directly otherwise. The deduction happens only when the log row was saved, and
        /// every exception is swallowed so a logging failure cannot interrupt the caller after the
        /// send.
        /// </summary>
        private static void SaveSMSLog(APIExtendedData apiData, AbMenuMaster vtype, string message, string to_number)
        {
            try
            {
                // Units logged here are ceil(length / 160), e.g. 450 characters give 3 units, 161
                // give 2 and 160 give 1.
                int messages = ABConvert.ToInt32(Math.Ceiling(message.Length / 160.0));
                List<SetDataInfo> set_data_list = new List<SetDataInfo>();

                set_data_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveSMSLog,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, message, 250),
                    new QueryParamML(ParamTypeML.String, to_number, 15),
                    new QueryParamML(ParamTypeML.Int, messages),
                    new QueryParamML(ParamTypeML.Int, 0)));

                ABServiceRetObject ret = DataAccess.SetData(apiData, set_data_list);
                if (ret.ReturnCode == APIReturnCode.OK)
                {
                    if (offlineparameters.offlinemode)
                    {
                        dynamic param = new Newtonsoft.Json.Linq.JObject();
                        param.company_id = apiData.company_id;
                        // The balance change is sent as a negative message_count, so the service
                        // subtracts the units.
                        param.message_count = -1 * messages;
                        string jsonparastring = param.ToString(Newtonsoft.Json.Formatting.None);
                        string encrptedparameters = FABDataService.postData("UpdataSMSBalance", jsonparastring, "GenericService", false);
                    }
                    else
                    {
                        FABGenericService.UpdataSMSBalance(apiData.company_id, -1 * messages);
                    }
                }
            }
            catch
            {
                // No action
            }
        }

        /// <summary>
        /// Records an OTP send for phone_no with a window ending 30 seconds later; a null apiData
        /// writes nothing.
        /// </summary>
        internal static void LogOTP(APIExtendedData apiData, string phone_no)
        {
            if (apiData == null)
            {
                return;
            }

            List<SetDataInfo> set_data_list = new List<SetDataInfo>();

            set_data_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.log_otp,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.String, phone_no),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now.AddSeconds(30))));

            DataAccess.SetData(apiData, set_data_list);
        }

        #endregion Send SMS - SMS

        /// <summary>
        /// Keys for the texts ParseMessage collects, so ReplacePlaceholder can write each result
        /// back to the matching subject or message field.
        /// </summary>
        private enum MessageType
        {
            Email_Subject = 0,
            Email_Message = 1,
            SMS_Message = 2,
            WhatsApp_Message = 3,
        }
    }
}
