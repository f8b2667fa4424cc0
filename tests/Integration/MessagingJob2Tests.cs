using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// More messaging jobs through the running host: the company's templates listed and shown, a WABA campaign saved and
    /// shown, a WhatsApp message and a plain mail sent from the server (against the WhatsApp, mail service and SMTP stand-ins),
    /// mobile app banners and a document's file at its mailed link saved.
    /// </summary>
    [Collection("Company")]
    public class MessagingJob2Tests
    {
        /// <summary>
        /// Shared by every test class in the "Company" collection, which xUnit runs one after
        /// another.
        /// </summary>
        private readonly CompanyFixture company;

        public MessagingJob2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Saved_templates_are_listed_by_kind_and_shown()
        {
            // Two distinct ids, one for an email template and one for a WhatsApp template, both
            // for sales invoices.
            string mail = System.Guid.NewGuid().ToString(), sms = System.Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = mail, name = "Reminder mail", vtype = AbMenuMaster.SalesInvoice,
                mode = ABCommunicationMode.Email, subject = "Invoice <Document_No>", message = "Dear <Party_Name>, please pay." });
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = sms, name = "Reminder WhatsApp", vtype = AbMenuMaster.SalesInvoice,
                mode = ABCommunicationMode.WhatsApp, message = "Please pay <Document_No>." });

            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_EmailSMSTemplate?id=" + mail));
            Assert.Equal(new[] { "Reminder mail", "Invoice <Document_No>" }, new[] { (string)shown["name"], (string)shown["subject"] });
            // The email short list must contain the email template and leave out the WhatsApp one,
            // so listing is filtered by mode.
            string mails = company.CallOk("ABDataService", "ShortList_EmailTemplate?new_id=");
            Assert.Contains(mail, mails);
            Assert.DoesNotContain(sms, mails);
        }

        [Fact]
        public void Saved_SMS_templates_are_short_listed_for_their_document_type()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"];
            // The whole general setup is read first, so that writing it back changes only sms_url
            // and keeps the other settings.
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId));
            general["sms_url"] = OutsideServices.Setting(company, "sms_gateway_url") + "/sms?to=<AB_NUMBER>&text=<AB_MESSAGE>&template=<AB_TemplateID>";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId + "&country=IN", general);
            string sms = System.Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = sms, name = "Receipt SMS", vtype = AbMenuMaster.SalesInvoice,
                mode = ABCommunicationMode.SMS, message = "Please pay <Document_No>.", dlt_approval_id = "1007000000000000002" });
            Assert.Contains(sms, company.CallOk("ABDataService", "ShortList_SMSTemplate?new_id=&vtype=SalesInvoice"));
            // A PurchaseInvoice short list finds no SMS template here, because the template above
            // is for sales invoices only.
            Assert.Equal("Data Not Exist", (string)company.Call("ABDataService", "ShortList_SMSTemplate?new_id=&vtype=PurchaseInvoice")["Message"]);
        }

        [Fact]
        public void Waba_campaign_is_saved_and_shown_with_its_parameters()
        {
            string id = System.Guid.NewGuid().ToString();
            // Parameters are sent as a JSON array and must come back in the same order.
            company.CallOk("ABDataService", "SaveUpdate_WabaCampaign?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "Festive offer", ["campaign_id"] = "cmp-42",
                ["parameters"] = new JArray(1, 2) });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_WabaCampaign?id=" + id));
            Assert.Equal(new[] { "Festive offer", "cmp-42" }, new[] { (string)shown["name"], (string)shown["campaign_id"] });
            Assert.Equal(new[] { 1, 2 }, shown["parameters"].Select(p => (int)p).ToArray());
            // A random id that was never saved gives "No Record Found".
            Assert.Equal("No Record Found", (string)company.Call("ABDataService", "Display_WabaCampaign?id=" + System.Guid.NewGuid())["Message"]);
        }

        [Fact]
        public void WhatsApp_message_and_plain_mail_are_sent_from_the_server()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (StandInServer gateway = OutsideServices.Start(company, router, "messageautosender_url"))
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                // Two numbers are sent as one comma-separated parameter.
                company.CallOk("ABUtilityService", "SendWhatsAppMessage?phone_nos=9812345678,9812345679&message=Stock arrived", new JArray());
                // Only the last ten digits are compared, so any prefix the server adds to the
                // number is ignored.
                Assert.Equal(new[] { "9812345678", "9812345679" }, router.WhatsApp.Messages.Select(m => m.Number.Substring(m.Number.Length - 10)).ToArray());
                Assert.All(router.WhatsApp.Messages, m => Assert.StartsWith("Stock arrived", m.Text));

                // ReturnCode 0 is success; the subject holds quotes and a backslash to test their
                // escaping.
                Assert.Equal(0, (int)company.Call("ABUtilityService", "SendGenericEmail", new JArray(new JObject { ["email_address_to"] = "buyer@example.com",
                    ["subject"] = "Price list \"2027\" A\\B", ["message"] = "Our new price list." }))["ReturnCode"]);
                SmtpMessage mail = smtp.Messages.Single();
                // Quotes and backslashes in the subject reach the mail as they were typed.
                Assert.Equal(new[] { "buyer@example.com", "Price list \"2027\" A\\B" }, new[] { mail.To.Single(), mail.Header("Subject") });
                Assert.Contains("Our new price list.", mail.Body);
                // An empty list is refused.
                Assert.NotEqual(0, (int)company.Call("ABUtilityService", "SendGenericEmail", new JArray())["ReturnCode"]);
            }
        }

        [Fact]
        public void Mobile_app_banners_and_a_documents_file_at_its_link_are_saved()
        {
            string name = "banner-" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".png";
            // The attachment is posted as a data URI with a PNG media type; vdate is empty.
            company.CallOk("ABDataService", "Save_MobileAppBanner", new JArray(new JObject { ["file_name"] = name, ["vdate"] = "",
                ["base64string_attachment"] = "data:image/png;base64," + System.Convert.ToBase64String(new byte[] { 137, 80, 78, 71 }) }));
            // Banners are listed under the banner menu type's integer value, and the test's own
            // file is found by its unique name.
            JToken banner = JArray.Parse(company.CallOk("ABDataService", "List_Attachment?vtype=" + (int)AbMenuMaster.kMobileAppBannerMenuTypeConstant)).Single(a => (string)a["file_name"] == name);
            Assert.Equal("Banner", (string)banner["vno"]);

            // The link path is the company id and the file name, which is where the saved file is
            // expected below the host's Attachment folder.
            string link = "/" + company.CompanyId + "/" + name;
            company.CallOk("ABDataService", "SaveVoucherAttachmentToURL?DocumentURL=https://solution.example/ABDocLink" + link, new JArray(104, 105));
            // The file lands in the Attachment folder beside the host executable, under the same
            // path as the link.
            Assert.Equal("hi", File.ReadAllText(Path.Combine(Path.GetDirectoryName(company.Host.Exe), "Attachment" + link)));
            // A link that leads out of the attachment folder is refused.
            Assert.Equal("Invalid Input : DocumentURL", (string)company.Call("ABDataService", "SaveVoucherAttachmentToURL?DocumentURL=/x/../../" + name, new JArray(104, 105))["Message"]);
        }

        [Fact]
        public void Contacts_a_batch_of_invoices_and_a_packed_lot_are_mailed()
        {
            string contact = System.Guid.NewGuid().ToString();
            // A random five-digit phone suffix keeps the contact's phone from clashing with those
            // of earlier runs.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Contact?is_new_mode=true", new JObject { ["id"] = contact, ["title"] = "Ms", ["name"] = "Meera Shah",
                ["off_email"] = "meera@example.com", ["off_phone"] = "98123" + new System.Random().Next(10000, 99999), ["mailing_address_preference"] = 0,
                ["code_config"] = new JObject { ["code"] = "" } });
            // The sales invoice email settings give the subject and message templates the bulk
            // mail below uses, with no attachment.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration
            {
                vtype = (int)AbMenuMaster.SalesInvoice, email_attachment_option = AbEmail_AttachmentOption.NONE,
                email_subject = "Invoice <Document_No>", email_message = "Dear <Party_Name>, our invoice <Document_No> is attached.",
            });
            // Each call returns the voucher id first and the document number second, used below as
            // the id to mail and in the expected subject.
            string[] first = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "first@example.com");
            string[] second = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "second@example.com");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                // The subject's placeholders are filled from the contact's title and name.
                company.CallOk("ABUtilityService", "ContactManagementSendEmailSMS?lstContacts=[\"" + contact + "\"]", new JObject { ["mode"] = (int)ABCommunicationMode.Email,
                    ["subject"] = "Hello <title> <name>", ["message"] = "Our new catalogue for <name>." });
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal(new[] { "meera@example.com", "Hello Ms Meera Shah" }, new[] { mail.To.Single(), mail.Header("Subject") });
                Assert.Contains("Our new catalogue for Meera Shah.", mail.Body);

                // Both invoices are mailed in one request, each to the address on its own invoice.
                company.CallOk("ABDataService", "TransactionBulkEmail?vtype=SalesInvoice&voucher_ids=" + first[0] + "," + second[0] + "&called_from=SendEmail");
                // The contact's mail is skipped and the two invoice mails are sorted, so their
                // sending order does not matter.
                Assert.Equal(new[] { "first@example.com|Invoice " + first[1], "second@example.com|Invoice " + second[1] },
                    smtp.Messages.Skip(1).Select(m => m.To.Single() + "|" + m.Header("Subject")).OrderBy(t => t).ToArray());
                string pick = System.Guid.NewGuid().ToString();
                company.CallOk("ABDataService", "SaveUpdate_PickPack?is_new_mode=true", new JObject { ["id"] = pick, ["name"] = "Lot " + pick.Substring(0, 6),
                    ["email"] = "packer@example.com", ["lst_detail"] = new JArray() });
                company.CallOk("ABUtilityService", "PickPackSendEmailSMS?lstIDs=[\"" + pick + "\"]", new JObject { ["mode"] = (int)ABCommunicationMode.Email,
                    ["subject"] = "Your lot is packed", ["message"] = "Ready for dispatch." });
                // After the contact mail and two invoice mails, the pick-pack mail must be the
                // only one left.
                Assert.Equal("packer@example.com|Your lot is packed", smtp.Messages.Skip(3).Select(m => m.To.Single() + "|" + m.Header("Subject")).Single());
                // No voucher ids: refused.
                Assert.Equal("Invalid Input : voucher_ids", (string)company.Call("ABDataService", "TransactionBulkEmail?vtype=SalesInvoice&voucher_ids=&called_from=SendEmail")["Message"]);
            }
        }
    }
}
