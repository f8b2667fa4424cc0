/*
 * Sends sales and purchase order messages through the running host and checks what reaches the
 * SmtpStandIn or the router's SMS gateway. Each test first saves a fresh party whose name carries
 * a tag, along with an e-mail or a phone number. It then saves an order for that party built by
 * JobDocuments.Document and calls the send operation while the outside service runs in a using
 * block. Order numbers are read back from tr_order after saving, since the host assigns them. The
 * SMS tests empty the company's sms_url first, so the product's gateway is used.
 */
using System;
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
    /// Mail of a sales order (a document that posts to no ledger) through the running host to the SMTP stand-in, with
    /// the order's fields filled in; a purchase order mailed with the mail setup registration made names its number and
    /// vendor and carries its print as a PDF; a sales order's SMS through the product's gateway fills in its default template,
    /// and one of two parts takes two off the company's SMS balance.
    /// </summary>
    [Collection("Company")]
    public class MessagingJob9Tests
    {
        /// <summary>
        /// The company shared by the Company collection; every call goes through it.
        /// </summary>
        private readonly CompanyFixture company;

        public MessagingJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Sales_order_mail_reaches_the_customer_with_the_orders_fields_filled_in()
        {
            // Six hex digits tag the party name and its e-mail, so this test's mail is told apart
            // from others.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), email = "orders." + tag + "@example.com";
            // The subject and text use Document_No, Party_Name, Document_Date and Document_Amount,
            // and each one is checked in the mail below.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration
            {
                vtype = (int)AbMenuMaster.SalesOrder, email_attachment_option = AbEmail_AttachmentOption.NONE,
                email_subject = "Order <Document_No> confirmed", email_message = "Dear <Party_Name>, we confirm your order <Document_No> of <Document_Date> for <Document_Amount>.",
            });
            string party = Guid.NewGuid().ToString();
            // The party's billing e-mail is where the mail goes; its state is this company's
            // mst_state row with code_no 27.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = party, name = "Kiran Textiles " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { email = email, address = "9 Mill Lane", pin = "411001", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // The two numbers multiply to the order amount: 3 × 450 = 1350.00, which the mail must
            // show.
            JObject order = JobDocuments.Document(company, party, company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 3, 450, DateTime.Today.ToString("yyyy-MM-dd"));
            order["party_email"] = email;
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // The host numbers the order on save, so its vno is read back for the subject and
            // text.
            string vno = company.Scalar("select vno from tr_order where id = '" + order["id"] + "'");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                // Sent inside the block, while the mail service and the SMTP receiver are up.
                company.CallOk("ABUtilityService", "SendVoucherEmail?vtype=SalesOrder&vid=" + order["id"]);
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal(email, mail.To.Single());
                Assert.Equal("Order " + vno + " confirmed", mail.Header("Subject"));
                // Document_Date is filled in as dd/MM/yyyy although the order was saved as
                // yyyy-MM-dd, and Document_Amount is filled in with two decimals.
                Assert.Contains("Dear Kiran Textiles " + tag + ", we confirm your order " + vno + " of " + DateTime.Today.ToString("dd/MM/yyyy") + " for 1350.00.", mail.Body);
            }
        }

        [Fact]
        public void Purchase_order_mailed_with_the_new_companys_own_mail_setup_carries_its_printed_PDF()
        {
            // No mail setup is saved: registration made one for each document type, asking for the print as a PDF.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), email = "po." + tag + "@example.com", vendor = Guid.NewGuid().ToString();
            // A Vendor party this time; its e-mail is where the purchase order goes.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = vendor, name = "Mill Supplies " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { email = email, address = "9 Mill Lane", pin = "411001", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // 4 × 120 make an order worth 480.
            JObject order = JobDocuments.Document(company, vendor, company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 4, 120, DateTime.Today.ToString("yyyy-MM-dd"));
            order["party_email"] = email;
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=PurchaseOrder&is_new_mode=true", order);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                // No purchase order mail setup is saved here, so the send uses whatever setup the
                // company already holds.
                company.CallOk("ABUtilityService", "SendVoucherEmail?vtype=PurchaseOrder&vid=" + order["id"]);
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal(email, mail.To.Single());
                // Only the end of the subject is fixed, " No. " followed by the order number; the
                // start comes from that setup.
                Assert.EndsWith(" No. " + company.Scalar("select vno from tr_order where id = '" + order["id"] + "'"), mail.Header("Subject"));
                Assert.Contains("Dear Mill Supplies " + tag, mail.Body);
                // mail.Data is the whole raw message, headers and parts included, where an
                // attachment shows its filename parameter.
                Assert.Contains("filename=", mail.Data);
                // A blank line ends a MIME part's headers, so the Base64 body right after it must
                // begin with the text the check expects for the printed file.
                Assert.Contains("\r\n\r\nJVBERi0", mail.Data);
            }
        }

        [Fact]
        public void Sales_order_SMS_through_the_products_gateway_fills_in_its_default_template()
        {
            // Without a gateway of its own the company texts through the product's, with the DLT template of the document type.
            string enterprise = (string)company.LoggedIn["enterprise_id"], tag = Guid.NewGuid().ToString("N").Substring(0, 6), party = Guid.NewGuid().ToString();
            // The general setup is read whole, so only sms_url changes when it is saved back.
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId));
            // Emptied so the send falls to the gateway started below under sms_gateway_url.
            general["sms_url"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId + "&country=IN", general);
            // The party has a phone and no e-mail; the SMS goes to that number.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = party, name = "Devi Stores " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { phone = "9822211144", address = "9 Mill Lane", pin = "411001", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // 2 × 75 give the Rs. 150.00 that the text must show.
            JObject order = JobDocuments.Document(company, party, company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 2, 75, DateTime.Today.ToString("yyyy-MM-dd"));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer gateway = OutsideServices.Start(company, router, "sms_gateway_url"))
            {
                company.CallOk("ABUtilityService", "SendVoucherSMS?vtype=SalesOrder&vid=" + order["id"]);
                SmsMessage sms = router.Sms.Messages.Single();
                Assert.Equal("9822211144", sms.Number);
                // StartsWith, since the template's text may go on after the amount; the company
                // name and vno are read from the database as the host fills them in.
                Assert.StartsWith(company.Scalar("select company_name from ent_company where id = @c") + " has confirmed Sales Order No. "
                    + company.Scalar("select vno from tr_order where id = '" + order["id"] + "'") + " for Rs. 150.00 for you.", sms.Text);
            }
        }

        [Fact]
        public void A_sales_order_SMS_of_two_parts_through_the_products_gateway_takes_two_off_the_companys_SMS_balance()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"], tag = Guid.NewGuid().ToString("N").Substring(0, 6), party = Guid.NewGuid().ToString();
            // A random ten-digit number starting with 98, so the log_sms row checked below belongs
            // to this test alone; Next excludes its upper bound, so the last eight digits run from
            // 10000000 to 99999998.
            string phone = "98" + new Random().Next(10000000, 99999999);
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId));
            // Emptied as in the test above, so the product's gateway carries the SMS.
            general["sms_url"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?enterprise_id=" + enterprise + "&company_id=" + company.CompanyId + "&country=IN", general);
            // The product's default sales order template with the document's link (AB_SalesOrder_Link) makes an SMS of two parts.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration { vtype = (int)AbMenuMaster.SalesOrder, sms_template_id = "22754ea0-80d0-11eb-ba4e-00505698b97d" });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = party, name = "Godavari Sarees " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { phone = phone, address = "7 College Road", pin = "422005", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // 3 × 2400 = 7200, the amount the text will carry.
            JObject order = JobDocuments.Document(company, party, company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 3, 2400, DateTime.Today.ToString("yyyy-MM-dd"));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // Read after the order is saved and before the send, so only the send's cost falls
            // between the two reads.
            int before = int.Parse(company.CallOk("GenericService", "GetSMSBalance?company_id=" + company.CompanyId));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer gateway = OutsideServices.Start(company, router, "sms_gateway_url"))
            {
                company.CallOk("ABUtilityService", "SendVoucherSMS?vtype=SalesOrder&vid=" + order["id"]);
                // Single with a number filter picks this test's SMS among any others the router
                // holds.
                Assert.Contains("Please download detail from https://", router.Sms.Messages.Single(m => m.Number == phone).Text);
            }
            // The sales order setup is saved again with no template, so the chosen template does
            // not stay on for other tests.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration { vtype = (int)AbMenuMaster.SalesOrder });
            // Balance and log_sms.message_count are joined into one string so both show on
            // failure. Example: a balance of 100 before must read "98|2".
            Assert.Equal((before - 2) + "|2", company.CallOk("GenericService", "GetSMSBalance?company_id=" + company.CompanyId) + "|"
                + company.Scalar("select message_count from log_sms where company_id = @c and to_number = '" + phone + "'"));
        }
    }
}
