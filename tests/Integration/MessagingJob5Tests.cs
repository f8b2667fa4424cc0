/*
 * Drives the running host's messaging operations through the shared CompanyFixture and checks
 * three things: the replies, the database rows left behind, and what the StandInRouter's services
 * record. Each test that needs an outside service starts it inside a using block, so that service
 * answers only during that test. The test that changes the company's general setup saves the setup
 * it read back in a finally block. The fixture's company is shared across the Company collection,
 * so records are keyed by fresh GUIDs or tags and earlier rows don't match the assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Messaging jobs through the running host: a query value holding '=', '+' and '&amp;' reaches its operation whole,
    /// WhatsApp templates short listed, a text read out by the text-to-speech stand-in, an invoice's link mailed and the
    /// document behind it read back and remarked on by the customer, a WhatsApp sender plan bought unpaid.
    /// </summary>
    [Collection("Company")]
    public class MessagingJob5Tests
    {
        /// <summary>
        /// The company shared by every test of the Company collection; all calls go through it, and
        /// its LoggedIn reply supplies the enterprise and user ids.
        /// </summary>
        private readonly CompanyFixture company;

        public MessagingJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_query_value_with_equals_plus_and_ampersand_reaches_the_operation_whole()
        {
            // A fresh UTR per run, so the receipt cannot match one kept from an earlier run; "N"
            // gives 32 hex digits, of which the first 8 are kept.
            string utr = "HSBCQ" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Base64 of the credit, padded with '=' (a remitter name of 4 characters more or less keeps the padding).
            string credit = JsonConvert.SerializeObject(new { transaction = new { amount = "120.25", utr, remitter_name = "Rao & Sons?>" } });
            // Base64 pads only when the byte count is not a multiple of three, and each added
            // space grows the JSON by one byte, so at most two spaces are added. Example: 120
            // bytes give no '=', 121 give "==".
            while (Convert.ToBase64String(Encoding.UTF8.GetBytes(credit)).IndexOf('=') < 0)
                credit += " ";
            // Escaped so the Base64's '=', '+' and '/' travel as %3D, %2B and %2F; the operation
            // must undo this to rebuild the exact credit JSON, whose remitter name also holds '&',
            // '?' and '>'.
            string event_param = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(credit)));
            JObject receipt = JObject.Parse(company.CallOk("ABDataService", "HSBC_PaymentReceipt?srcSysId=HSBCNET&subscriptionId=S1&custRelId=PC1&eventCat=CREDIT&eventId=E1&eventParam=" + event_param));
            // All three fields are compared as one array so a failure shows them side by side; the
            // amount comes back as a JSON number, hence the double cast.
            Assert.Equal(new object[] { utr, 120.25, "Rao & Sons?>" }, new object[] { (string)receipt["utr_no"], (double)receipt["amount"], (string)receipt["remitter_name"] });
        }

        [Fact]
        public void WhatsApp_templates_are_short_listed_apart_from_mail_templates()
        {
            // Fresh ids, so the assertions can only match these two templates.
            string mail = Guid.NewGuid().ToString(), whatsapp = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = mail, name = "Offer mail", vtype = AbMenuMaster.SalesInvoice,
                mode = ABCommunicationMode.Email, subject = "Offer", message = "Dear <Party_Name>" });
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = whatsapp, name = "Offer WhatsApp", vtype = AbMenuMaster.SalesInvoice,
                mode = ABCommunicationMode.WhatsApp, message = "Offer on <Document_No>" });
            // new_id is empty, and the reply is searched as raw text, so only the presence or
            // absence of each id matters, not the reply's shape.
            string listed = company.CallOk("ABDataService", "ShortList_WhatsAppTemplate?new_id=");
            Assert.Contains(whatsapp, listed);
            Assert.DoesNotContain(mail, listed);
        }

        [Fact]
        public void Text_is_read_out_as_speech_and_a_blank_text_is_refused()
        {
            // The router writes to TextWriter.Null, so its output is dropped.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "google_texttospeech_url"))
            {
                // The text goes as a bare JSON string (a JValue), not wrapped in an object.
                JObject speech = JObject.Parse(company.CallOk("ABUtilityService", "TextToSpeech", new JValue("Your order 42 is ready")));
                // audioContent is Base64; decoding it shows the reply carries bytes rather than a
                // message text.
                byte[] audio = Convert.FromBase64String((string)speech["audioContent"]);
                Assert.Equal(new byte[] { 0xFF, 0xFB }, audio.Take(2).ToArray());
                // Single() also proves the speech service was called exactly once, with the text
                // unchanged.
                Assert.Equal("Your order 42 is ready", router.TextToSpeech.Texts.Single());
                // Before, the service's refusal came back as OK with its message for the audio.
                JObject refused = company.Call("ABUtilityService", "TextToSpeech", new JValue(" "));
                // ReturnCode arrives as an integer and is cast to the enum to compare.
                Assert.Equal(APIReturnCode.Failed, (APIReturnCode)(int)refused["ReturnCode"]);
                Assert.Contains("input.text", (string)refused["Message"]);
            }
        }

        [Fact]
        public void Invoice_link_is_mailed_its_document_read_back_and_remarked_on()
        {
            // Sales invoice mail setup with no attachment, so the mail carries only the link and
            // the filled-in text.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration
            {
                vtype = (int)AbMenuMaster.SalesInvoice, email_attachment_option = AbEmail_AttachmentOption.NONE,
                email_subject = "Invoice <Document_No>", email_message = "Dear <Party_Name>,",
            });
            // The helper returns the invoice's id at [0] and its number at [1]; both are used
            // below, as vid and as the expected link text.
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "link@example.com");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            // StartMail returns the SMTP receiver and, through out, the mail service server; the
            // two using statements dispose both at the end of the block.
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                // The mail must hold the link whose anchor text is the invoice number.
                company.CallOk("ABUtilityService", "SendVoucherMailLink?vtype=SalesInvoice&vid=" + invoice[0]);
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("link@example.com", mail.To.Single());
                Assert.Contains("Click here to view document", mail.Body);
                Assert.Contains(invoice[1] + "</a>", mail.Body);

                // The last document mail sent again to the same address.
                company.CallOk("ABUtilityService", "ResendCommunication?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId
                    + "&user_id=" + company.LoggedIn["user_id"] + "&mail_type=Voucher");
                // The resent mail goes to the same recipient with the same subject, and the count
                // of two proves it is a new message.
                Assert.Equal(new[] { "link@example.com", mail.Header("Subject") }, new[] { smtp.Messages.Last().To.Single(), smtp.Messages.Last().Header("Subject") });
                Assert.Equal(2, smtp.Messages.Count);
            }

            // The invoice id finds its row in log_url_transaction, whose id is what
            // GetDocumentURLInfo reads the document by.
            string url_id = company.Scalar("select id from enterprise.log_url_transaction where vid = '" + invoice[0] + "'");
            JObject shown = company.Call("ABUtilityService", "GetDocumentURLInfo?url_id=" + url_id);
            // Ok unwraps the reply's payload for vid and vno, while DocumentFile is read from the
            // envelope itself.
            JObject info = JObject.Parse(CompanyFixture.Ok(shown));
            Assert.Equal(new[] { invoice[0], invoice[1] }, new[] { (string)info["vid"], (string)info["vno"] });
            // DocumentFile is a JSON array of byte values; its first four must read %PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(shown["DocumentFile"].Take(4).Select(b => (byte)b).ToArray()));
            // An unknown url_id is answered with Data Not Exist instead of a document.
            Assert.Equal("Data Not Exist", (string)company.Call("ABUtilityService", "GetDocumentURLInfo?url_id=" + Guid.NewGuid())["Message"]);

            // The remark is tied to the document through the file_name the info reply gave, and is
            // stored against the invoice's vid.
            company.CallOk("ABUtilityService", "UpdateCustomerRemark?file_name=" + Uri.EscapeDataString((string)info["file_name"]) + "&remark=Please deliver by Friday");
            Assert.Equal("Please deliver by Friday", company.Scalar("select remark from log_customer_remark where vid = '" + invoice[0] + "'"));
            // A file_name that matches no document is refused with Invalid file_name.
            Assert.Contains("Invalid file_name", (string)company.Call("ABUtilityService", "UpdateCustomerRemark?file_name=none.pdf&remark=x")["Message"]);
        }

        [Fact]
        public void A_mailed_verification_link_answers_the_enterprise_company_and_user_it_was_sent_for()
        {
            // A fresh url_id, plus the logged-in enterprise and user that the link must answer
            // with.
            string url_id = Guid.NewGuid().ToString(), enterprise = (string)company.LoggedIn["enterprise_id"], user = (string)company.LoggedIn["user_id"];
            // The link of a subscription verification mail, kept as the mail keeps it (no operation here sends one).
            company.Scalar("insert into enterprise.log_url (id, updated_at, enterprise_id, company_id, mail_type, url_type, user_id) values ('" + url_id + "', now(), '"
                + enterprise + "', @c, " + (int)mailtypes.INTERNAL_TRIAL_REQUEST + ", 0, '" + user + "')");
            // ValidateURL answers with the enterprise, company and user stored on that row.
            JObject link = JObject.Parse(company.CallOk("ABUtilityService", "ValidateURL?url_id=" + url_id));
            Assert.Equal(new[] { enterprise, company.CompanyId, user }, new[] { (string)link["enterprise_id"], (string)link["company_id"], (string)link["user_id"] });
            // A url_id with no row is answered with Invalid URL.
            Assert.Equal("Invalid URL", (string)company.Call("ABUtilityService", "ValidateURL?url_id=" + Guid.NewGuid())["Message"]);
        }

        [Fact]
        public void SMS_are_credited_to_the_company_and_a_credit_of_none_is_refused()
        {
            // The balance is read first, so the check holds whatever other tests have credited or
            // spent.
            int before = int.Parse(company.CallOk("GenericService", "GetSMSBalance?company_id=" + company.CompanyId));
            company.CallOk("ABUtilityService", "CreditSMS?company_id=" + company.CompanyId + "&count=25");
            // Example: a balance of 100 before must read 125 after.
            Assert.Equal(before + 25, int.Parse(company.CallOk("GenericService", "GetSMSBalance?company_id=" + company.CompanyId)));
            // A count of zero is refused with Invalid Input count.
            Assert.Equal("Invalid Input count", (string)company.Call("ABUtilityService", "CreditSMS?company_id=" + company.CompanyId + "&count=0")["Message"]);
        }

        [Fact]
        public void WhatsApp_plan_bought_for_the_companys_sender_account_is_refused_as_unpaid()
        {
            // The tag makes both the plan id and the WhatsApp user unique per run.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, tag = Guid.NewGuid().ToString("N").Substring(0, 8), user = "wa" + tag + "@example.com";
            // setup is a deep copy, so editing it leaves general as read, ready to be restored in
            // the finally block.
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query)), setup = (JObject)general.DeepClone();
            setup["whatsapp_user_name"] = user;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router knows an account under this user name, active up to today.
            router.WhatsAppWeb.Accounts[user] = new WhatsAppWebStandIn.Account { Id = "wa1", ChannelId = "ch1", ActiveUpto = DateTime.Today.ToString("yyyy-MM-dd") };
            // The company's WhatsApp user name is changed before the gateway starts and restored
            // in the finally block.
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
            try
            {
                // The refusal's message names both the plan id and the sender user set above.
                using (StandInServer gateway = OutsideServices.Start(company, router, "whatsapp_web_url"))
                    Assert.Equal("WhatsApp Purchase Plan: Plan M" + tag + " of " + user + " is unpaid", (string)company.Call("GenericService", "WhatsAppWeb_PurchasePlan?company_id=" + company.CompanyId + "&plan_id=M" + tag)["Message"]);
            }
            finally { company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", general); }
            // The refused purchase is logged with status 1 (0 is a purchase made).
            Assert.Equal("1", company.Scalar("select status from enterprise.log_whatsapp_purchase where company_id = @c and plan_id = 'M" + tag + "'"));
        }

        [Fact]
        public void Support_desk_lists_for_automatic_SMS_and_mails_are_read()
        {
            // Only the return code is checked, since the list depends on data this company may not
            // have.
            Assert.Equal((int)APIReturnCode.OK, (int)company.Call("ABUtilityService", "GetDataForAutoSMS?status=Closed&days=3")["ReturnCode"]);
            // Every AutoMailerType is tried, and either an empty message or Data Not Exist counts
            // as a proper answer.
            foreach (AutoMailerType kind in Enum.GetValues(typeof(AutoMailerType)))
                Assert.Contains((string)company.Call("ABUtilityService", "GetDataForAutoMailer?mailer_type=" + kind)["Message"], new[] { "", "Data Not Exist" });
        }
    }
}
