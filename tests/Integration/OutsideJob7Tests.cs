/*
 * Exercises host operations that lean on outside services or company setup. These are a
 * marketplace settlement, the SMS allowance, company logos, guest-user notifications, notification
 * templates, a Zoho Books import, a bank deposit callback and a document prefix. Tests that change
 * company setup read it first and save it back in a finally block, so other tests of the Company
 * collection see it as before. The other tests tag names with fresh GUID digits and check only
 * their own rows. Outside replies come from a StandInRouter, started through OutsideServices or,
 * for Zoho, wrapped in a StandInServer that fails one chosen invoice.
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
    /// Jobs around the outside services through the running host: a marketplace's settlement posted to the ledgers, a
    /// new company's free SMS, the company logos written out to their folder, and notifications (a guest user's to the
    /// company's users, the pending count, the templates of a document type), a Zoho import's tax-exempt item and its
    /// contact's country codes, and a document type's default prefix.
    /// </summary>
    [Collection("Company")]
    public class OutsideJob7Tests
    {
        /// <summary>
        /// The company shared by the Company collection; every call goes through it.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Taken once per test instance in yyyy-MM-dd, the form the settlement's dates are sent in.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public OutsideJob7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Marketplace_settlement_posts_its_deposit_from_the_marketplace_party_to_the_bank()
        {
            // The first six characters of the fresh id keep the party's name and the order and
            // reference numbers unique.
            string id = Guid.NewGuid().ToString(), party = JobDocuments.Party(company, "Customer", "Flipkart " + id.Substring(0, 6), "", "27");
            // The first of this company's ledgers with cash_bank_type 1, used as the settlement's
            // cash_bank_gl.
            string bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            // amount is what reached the bank: the settlement of 1000 less 110 in charges and 10
            // in TCS gives 880.
            company.CallOk("ABDataService", "SaveUpdate_MarketPlacePayment?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["party"] = new JObject { ["id"] = party }, ["amount"] = 880.0, ["ref_no"] = "S-" + id.Substring(0, 6), ["ref_date"] = today, ["remark"] = "weekly settlement",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["cash_bank_gl"] = new JObject { ["id"] = bank },
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["order_id"] = "OD-" + id.Substring(0, 6), ["settlement_amount"] = 1000.0,
                    ["total_charges"] = 110.0, ["tcs"] = 10.0, ["payment_type"] = (int)MarketPlacePaymentType.MarketPlaceCollection }),
            });
            // The bank is debited with what reached it and the marketplace's party credited; the fees and TCS name no ledger.
            string party_gl = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'");
            // Rows are ordered by debit_credit, so 0 (the bank) comes before 1 (the party). Each
            // row reads gl|side|amount|party, and ifnull turns the bank's missing party into an
            // empty string. Rows are joined with ';'.
            Assert.Equal(bank + "|0|880.00|;" + party_gl + "|1|880.00|" + party, company.Scalar("select group_concat(concat(gl_id, '|', debit_credit, '|', round(amount, 2), '|', " +
                "ifnull(party_id, '')) order by debit_credit separator ';') from et_transaction_master where vid = '" + id + "'"));
        }

        [Fact]
        public void A_new_company_starts_with_its_hundred_free_SMS()
        {
            // Other classes on this company may have sent SMS (taken off) or credited some; what was sent is added back.
            int balance = int.Parse(company.CallOk("GenericService", "GetSMSBalance?company_id=" + company.CompanyId));
            // ifnull gives 0 when nothing has been sent, instead of null.
            int sent = int.Parse(company.Scalar("select ifnull(sum(message_count), 0) from log_sms where company_id = @c"));
            // >= because credits only raise the total. Example: 90 left plus 10 sent meets 100.
            Assert.True(balance + sent >= 100, "balance " + balance + ", sent " + sent);
        }

        [Fact]
        public void Company_logos_are_written_to_the_folder_the_setting_names()
        {
            // Kept as text, so the finally block can restore a fresh parse of the setup as read.
            string basic = company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId);
            string setup = "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The bytes saved as the logo and compared with the written file afterwards.
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYAAAAAIAAeIhvDMAAAAASUVORK5CYII=");
            // The file sits beside the host's exe under DocumentAttachment/CompLogo, named by
            // company id with .jpg.
            string file = Path.Combine(Path.GetDirectoryName(company.Host.Exe), "DocumentAttachment", "CompLogo", company.CompanyId + ".jpg");
            // Deleted first, so the later read proves this run wrote the file.
            if (File.Exists(file)) File.Delete(file);
            JObject with_logo = JObject.Parse(basic);
            // company_logo travels as a JSON array of byte values.
            with_logo["company_logo"] = new JArray(png.Select(b => (int)b));
            company.CallOk("ABConfigurationService", setup, with_logo);
            try
            {
                // db_name is empty; the operation answers Work is done after writing the logos.
                Assert.Equal("Work is done", (string)company.Call("ABDataService", "SaveAttachmentToPath?db_name=")["Message"]);
                // The file must match the saved bytes exactly.
                Assert.Equal(png, File.ReadAllBytes(file));
            }
            finally
            {
                // Restored from a new parse, so the edited with_logo is not reused.
                company.CallOk("ABConfigurationService", setup, JObject.Parse(basic));
            }
        }

        [Fact]
        public void A_guest_users_notification_reaches_the_company_users_and_counts_as_pending()
        {
            // The owner's id, plus a fresh guest id and login that this run alone uses.
            string owner = (string)company.LoggedIn["user_id"], guest = Guid.NewGuid().ToString(), login = "guest." + guest.Substring(0, 8) + "@example.com";
            // The count query is kept for its three calls: before, after the notice, and after
            // marking it read.
            string count = "Get_PendingNotificationCount?user_id=" + owner + "&enterprise_type=0&product_type=0&is_trial=1";
            // IDValue carries the count as text.
            int before = int.Parse((string)company.Call("ABDataService", count)["IDValue"]);
            // The company's own user is no guest: there is no one to notify on his behalf.
            Assert.Equal("No user exist for getting notification", (string)company.Call("ABDataService", "Save_NotificationFromGuestUser?notification=hello")["Message"]);

            // A private user (the company's accountant) mapped to the company is its guest; saved again once his login is verified.
            JObject user = new JObject { ["id"] = guest, ["user_name"] = login, ["email"] = login, ["first_name"] = "Gita", ["last_name"] = "Shah", ["password"] = CompanyFixture.Password,
                ["user_type"] = (int)AbUserType.Private, ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId };
            // The guest is saved as new with the fixture's password and mapped to this company as
            // default.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", user);
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=false", user);
            // Logs in with the guest's own credentials; the reply is decrypted with
            // ABConvert.DecryptWebRequest, and its enterprise_id is reused when sending the
            // notification.
            JObject guest_login = JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(company.Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(login) +
                "&password=" + CompanyFixture.Password, null, new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword(CompanyFixture.Password) }))));
            // Six GUID characters make the text unique, so it can be picked out among pending
            // notices.
            string message = "Books of Nov checked " + guest.Substring(0, 6);
            // Sent with the guest's credentials and ids rather than the owner's, so it counts as
            // the guest's notice.
            CompanyFixture.Ok(company.Send("ABDataService", "Save_NotificationFromGuestUser?notification=" + Uri.EscapeDataString(message), null, new JObject
            {
                ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword(CompanyFixture.Password), ["enterprise_id"] = guest_login["enterprise_id"],
                ["company_id"] = company.CompanyId, ["user_id"] = guest, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            }));
            // The owner gains exactly one pending notification.
            Assert.Equal(before + 1, int.Parse((string)company.Call("ABDataService", count)["IDValue"]));
            // Single on the message text picks the guest's notice among any others.
            JToken notice = JArray.Parse(company.CallOk("ABDataService", "Get_PendingNotification?user_id=" + owner + "&enterprise_type=0&product_type=0&is_trial=1"))
                .Single(n => (string)n["message"] == message);
            company.CallOk("ABDataService", "MarkRead_Notification?notification_id=" + (string)notice["id"] + "&user_id=" + owner);
            // Marking the notice read brings the count back to its starting value.
            Assert.Equal(before, int.Parse((string)company.Call("ABDataService", count)["IDValue"]));
        }

        [Fact]
        public void Notification_templates_of_a_document_type_are_listed_and_one_is_read_by_id()
        {
            // Fresh ids, so the list can be searched for exactly these two templates.
            string whatsapp = Guid.NewGuid().ToString(), mail = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = whatsapp, name = "Receipt WhatsApp " + whatsapp.Substring(0, 4), vtype = AbMenuMaster.PaymentReceipt,
                mode = ABCommunicationMode.WhatsApp, message = "Received <Amount>" });
            company.CallOk("ABDataService", "Save_EmailSMSTemplate", new AbIEmailSMSTemplate { id = mail, name = "Receipt mail " + mail.Substring(0, 4), vtype = AbMenuMaster.PaymentReceipt,
                mode = ABCommunicationMode.Email, subject = "Receipt", message = "Dear <Party_Name>" });
            // An empty id lists every template of the PaymentReceipt type, whatever its mode.
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "GetNotificationTemplate?vtype=PaymentReceipt&id="));
            // mode_name reports the mode as text.
            Assert.Contains(listed, t => (string)t["id"] == whatsapp && (string)t["mode_name"] == "WhatsApp");
            Assert.Contains(listed, t => (string)t["id"] == mail);
            // With an id, the list holds that template alone.
            Assert.Equal(new[] { mail }, JArray.Parse(company.CallOk("ABDataService", "GetNotificationTemplate?vtype=PaymentReceipt&id=" + mail)).Select(t => (string)t["id"]));
            // The document type None is refused with Invalid Input : vtype.
            Assert.Equal("Invalid Input : vtype", (string)company.Call("ABDataService", "GetNotificationTemplate?vtype=None&id=")["Message"]);
        }

        [Fact]
        public void Zoho_import_takes_a_tax_exempt_item_that_has_no_tax_preference_and_a_contact_shipped_in_India_with_its_country_code()
        {
            // org is 8 followed by digits from the tag's hash and token carries the tag, so each
            // run has its own organization; the import range is a single day.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), org = "8" + Math.Abs(tag.GetHashCode()) % 100000000, token = "1000." + tag, day = "2099-10-12";
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The organization is registered under org with the token the import must send.
            ZohoBooksStandIn.Organization books = router.ZohoBooks.Organizations[org] = new ZohoBooksStandIn.Organization { Token = token };
            // Both billing and shipping give the country as India, which the import must store as
            // a code.
            books.Contacts.Add(new JObject { ["contact_id"] = "C" + tag, ["contact_name"] = "Rao Stores " + tag, ["company_name"] = "Rao Stores " + tag, ["contact_type_formatted"] = "Customer", ["status"] = "active",
                ["billing_address"] = new JObject { ["address"] = "4 Mill Road", ["city"] = "Pune", ["state"] = "Maharashtra", ["zip"] = "411001", ["country"] = "India" },
                ["shipping_address"] = new JObject { ["address"] = "4 Mill Road", ["city"] = "Pune", ["state"] = "Maharashtra", ["zip"] = "411001", ["country"] = "India" } });
            // A rate of 60, a tax of 0 and an empty item_tax_preferences array.
            books.Items.Add(new JObject { ["item_id"] = "I" + tag, ["name"] = "Fresh milk " + tag, ["status"] = "active", ["rate"] = 60, ["unit"] = "LTR", ["tax_percentage"] = 0,
                ["item_tax_preferences"] = new JArray() });
            // Listed first, an invoice whose own reply is an error text: it fails alone, and the rest are imported (before, the import ended at it).
            books.Invoices.Add(new JObject { ["invoice_id"] = "X" + tag, ["date"] = day });
            // The invoice that must import: 10 × 60 = 600, with no tax.
            books.Invoices.Add(new JObject
            {
                ["invoice_id"] = "V" + tag, ["type"] = "invoice", ["invoice_number"] = "ZM-" + tag, ["date"] = day, ["due_date"] = day, ["customer_id"] = "C" + tag, ["currency_code"] = "INR",
                ["exchange_rate"] = 1, ["is_inclusive_tax"] = false, ["sub_total"] = 600, ["tax_total"] = 0, ["total"] = 600,
                ["billing_address"] = new JObject { ["address"] = "4 Mill Road" }, ["shipping_address"] = new JObject { ["address"] = "4 Mill Road" },
                ["line_items"] = new JArray(new JObject { ["item_id"] = "I" + tag, ["name"] = "Fresh milk", ["rate"] = 60, ["quantity"] = 10, ["unit"] = "LTR", ["tax_percentage"] = 0, ["item_total"] = 600 }),
            });
            // Requests whose path ends in /X plus the tag get a 404 with an error body; every
            // other request goes to the router. The server answers at zoho_books_url.
            using (StandInServer zoho = new StandInServer(r => r.Path.EndsWith("/X" + tag) ? new Reply { Status = 404, Body = "{\"error\":{\"message\":\"Invoice not found\"}}" } : router.Handle(r),
                OutsideServices.Setting(company, "zoho_books_url")))
            {
                // Call rather than CallOk, because the failing invoice may fail the reply; only
                // the rows written are checked afterwards.
                company.Call("ABDataService", "PostZohoBills?from_date=" + day + "&to_date=" + day + "&organization_id=" + org + "&auth_token=" + Uri.EscapeDataString("Zoho-oauthtoken " + token));
            }
            // An item with a zero rate and no tax preference (tax-exempt) is imported like any other.
            Assert.Equal("1", company.Scalar("select count(*) from mst_item where company_id = @c and name = 'Fresh milk " + tag + "'"));
            // The shipping country is the code as the billing one (before, the shipping side kept "India").
            Assert.Equal("IN|IN", company.Scalar("select concat(billing_country, '|', shipping_country) from mst_party where company_id = @c and name = 'Rao Stores " + tag + "'"));
        }

        [Fact]
        public void A_deposit_whose_LANRERIA_login_is_refused_is_answered_at_once()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The keys are taken from ServiceSupport/Configuration, in the parent of the host's
            // folder.
            IciciKeys.Give(router.Icici, Path.Combine(Directory.GetParent(Path.GetDirectoryName(company.Host.Exe)).FullName, "ServiceSupport", "Configuration"));
            // No LANRERIA user is known, so the server's login is refused.
            using (StandInServer lanreria = OutsideServices.Start(company, router, "lanreria_service_url"))
            {
                // Deposit returns the callback body built from the entry and the remitter's name,
                // account and IFSC.
                JObject deposit = router.Icici.Deposit(new IciciStandIn.Entry { Account = "CALV" + tag, Date = new DateTime(2099, 11, 16), Amount = 700.5, Utr = "N" + tag, TransactionId = "T" + tag,
                    Remarks = "Bill 7" }, "Kale Traders", "50100777", "HDFC0000123");
                // The bank is told to send it again (before, the server put up a message box and the callback hung).
                Assert.Equal(global::Integration.BankIntegration.ICICI.Deposite_ReturnDuplicate().encryptedData,
                    (string)company.Send("ABDataService", "ICICI_Deposite_Callback", deposit, null)["encryptedData"]);
                // The refused login means no receipt reached LANRERIA.
                Assert.Empty(router.Lanreria.Receipts);
            }
        }

        [Fact]
        public void A_default_prefix_with_a_space_saved_twice_is_kept_once()
        {
            // The document type's number as text, used both in the query and in the SQL.
            string vtype = ((int)AbMenuMaster.Proforma_Invoice).ToString(), tag = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            // Kept as text, so the finally block restores a fresh parse of the setup as read.
            string setup = company.CallOk("ABConfigurationService", "Display_DocumentNumberingSetup?voucher_type=" + vtype);
            JObject with_prefix = JObject.Parse(setup);
            with_prefix["default_prefix"] = "PI " + tag;
            try
            {
                // The same setup is saved twice.
                for (int save = 0; save < 2; save++)
                    company.CallOk("ABConfigurationService", "SaveUpdate_DocumentNumberingSetup?voucher_type=" + vtype, with_prefix);
                // The prefix is stored without its space, and the second save finds it.
                Assert.Equal("1", company.Scalar("select count(*) from mst_prefix where company_id = @c and master_type = " + vtype + " and name = 'PI" + tag + "'"));
            }
            finally
            {
                // Restored from a new parse, so the prefix set above does not stay.
                company.CallOk("ABConfigurationService", "SaveUpdate_DocumentNumberingSetup?voucher_type=" + vtype, JObject.Parse(setup));
            }
        }
    }
}
