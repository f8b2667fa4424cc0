using System.IO;
using System.Linq;
using ABGeneral;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Mail of a document through the running host: the company's mail setup for sales invoices saved through the
    /// server, then the invoice's mail sent; the server hands it to the background mail service stand-in, which
    /// sends it over SMTP to the SMTP stand-in, with the document's fields filled into the subject and text.
    /// </summary>
    [Collection("Company")]
    public class MessagingJobTests
    {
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

                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("buyer@example.com", mail.To.Single());
                Assert.Equal("Invoice " + mailed[1] + " from Asha Traders", mail.Header("Subject"));
                Assert.StartsWith("Dear Buyer ", mail.Body);
                Assert.Contains("our invoice " + mailed[1] + " of " + System.DateTime.Today.ToString("dd/MM/yyyy") + " is attached.", mail.Body);
            }
        }
    }
}
