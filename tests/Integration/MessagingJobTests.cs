/*
 * Sends a sales invoice's mail, SMS and WhatsApp message through the running host and checks what
 * the outside services received. The mail test saves the invoice mail setup and creates two
 * invoices, one whose buyer has an e-mail and one without, then sends both while SmtpStandIn is
 * up. The SMS test points the company's general setup at the router's SMS and WhatsApp endpoints,
 * then saves a template with a DLT approval id and a WhatsApp text. In both tests, the invoice
 * with no usable contact must produce nothing, which the Single() calls prove.
 */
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
    /// Mail of a document through the running host: the company's mail setup for sales invoices saved through the
    /// server, then the invoice's mail sent; the server hands it to the background mail service stand-in, which
    /// sends it over SMTP to the SMTP stand-in, with the document's fields filled into the subject and text; and its SMS
    /// and WhatsApp message through the company's own gateways (general setup) with the saved texts filled in.
    /// </summary>
    [Collection("Company")]
    public class MessagingJobTests
    {
        /// <summary>
        /// The company shared by the Company collection; every call goes through it.
        /// </summary>
        private readonly CompanyFixture company;

        public MessagingJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Invoice_mail_reaches_the_mail_server_with_the_documents_fields_filled_in()
        {
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration
            {
                vtype = (int)AbMenuMaster.SalesInvoice, email_attachment_option = AbEmail_AttachmentOption.NONE,
                email_subject = "Invoice <Document_No> from <Company_Name>", email_message = "Dear <Party_Name>,<NewLine1>our invoice <Document_No> of <Document_Date> is attached.",
            });
            // The third argument is the buyer's e-mail, which the second invoice leaves out.
            string[] mailed = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "buyer@example.com");
            string[] silent = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                company.CallOk("ABUtilityService", "SendVoucherEmail?vtype=SalesInvoice&vid=" + mailed[0]);
                // An invoice whose buyer has no e-mail is not mailed.
                company.CallOk("ABUtilityService", "SendVoucherEmail?vtype=SalesInvoice&vid=" + silent[0]);

                // Single proves the invoice without an e-mail produced no mail.
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("buyer@example.com", mail.To.Single());
                // Company_Name is filled with the fixture company's name.
                Assert.Equal("Invoice " + mailed[1] + " from Asha Traders", mail.Header("Subject"));
                // Only the start of the buyer's name is fixed, so StartsWith is used.
                Assert.StartsWith("Dear Buyer ", mail.Body);
                // NewLine1 breaks the text, so the line with the date is found with Contains; the
                // date is filled in as dd/MM/yyyy.
                Assert.Contains("our invoice " + mailed[1] + " of " + System.DateTime.Today.ToString("dd/MM/yyyy") + " is attached.", mail.Body);
            }
        }

        [Fact]
        public void Invoice_SMS_and_WhatsApp_go_through_the_companys_gateways_with_the_documents_fields_filled_in()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"];
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId));
            // The host fills AB_NUMBER, AB_MESSAGE and AB_TemplateID into this URL for each
            // message; its base is the router's SMS endpoint.
            general["sms_url"] = OutsideServices.Setting(company, "sms_gateway_url") + "/sms?to=<AB_NUMBER>&text=<AB_MESSAGE>&template=<AB_TemplateID>";
            general["whatsapp_url"] = OutsideServices.Setting(company, "messageautosender_url") + "/message/new";
            // The router receives the WhatsApp user name, and the check below compares it.
            general["whatsapp_user_name"] = "asha"; general["whatsapp_password"] = "wa-secret";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId + "&country=IN", general);
            string template = System.Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = template, name = "Invoice SMS", vtype = AbMenuMaster.SalesInvoice,
                message = "Dear <Party_Name>, invoice <Document_No> of <Document_Date> is due.", dlt_approval_id = "1007000000000000001" });
            // Ties the template to sales invoices and sets the WhatsApp text with its own
            // placeholders.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration { vtype = (int)AbMenuMaster.SalesInvoice, sms_template_id = template,
                whatsapp_message = "Hello <Party_Name>, your invoice <Document_No> is ready." });
            // An empty e-mail, then a phone with ten digits here and nine in the next invoice.
            string[] texted = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "", "9812345678");
            string[] short_number = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "", "981234567");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer gateway = OutsideServices.Start(company, router, "sms_gateway_url"))
            {
                // A single SendVoucherSMS call produces both the SMS and the WhatsApp message
                // checked below.
                company.CallOk("ABUtilityService", "SendVoucherSMS?vtype=SalesInvoice&vid=" + texted[0]);
                // A mobile number under ten digits gets neither.
                company.CallOk("ABUtilityService", "SendVoucherSMS?vtype=SalesInvoice&vid=" + short_number[0]);

                // Single proves the nine-digit number got no SMS.
                SmsMessage sms = router.Sms.Messages.Single();
                Assert.Equal(new[] { "9812345678", "1007000000000000001" }, new[] { sms.Number, sms.TemplateId });
                Assert.StartsWith("Dear Buyer ", sms.Text);
                Assert.EndsWith(", invoice " + texted[1] + " of " + System.DateTime.Today.ToString("dd/MM/yyyy") + " is due.", sms.Text);
                WhatsAppMessage whatsapp = router.WhatsApp.Messages.Single();
                // The WhatsApp number is the ten digits with 91 in front.
                Assert.Equal(new[] { "asha", "919812345678" }, new[] { whatsapp.User, whatsapp.Number });
                // \w+ accepts whatever word follows "Buyer" in the party name.
                Assert.Matches("^Hello Buyer \\w+, your invoice " + texted[1] + " is ready.", whatsapp.Text);
            }
        }
    }
}
