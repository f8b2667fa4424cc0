/*
 * Exercises the host's Razorpay operations against an in-process router listening at the
 * configured Razorpay address, and checks both the host's answer and what the router recorded. Two
 * helpers call ABDataService: one requires success and returns the answer, the other requires a
 * non-success ReturnCode and returns its Message. This lets each test send a refused input before
 * the accepted one. Setup saves a bank ledger and a Razorpay configuration tied to it, and returns
 * the account number that payouts draw on. The webhook test posts straight to the host with no
 * listener; the other tests read the router's collections to see what was sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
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
    /// Razorpay jobs through the running host against the Razorpay stand-in: the company's linked account (business,
    /// stakeholders, products, KYC documents, terms), RazorpayX payouts from the account of the company's Razorpay setup
    /// (a vendor's bill, GST, TDS, a card bill, payout links) and its statement, Razorpay's webhooks, a signed invoice
    /// callback and the link statistics.
    /// </summary>
    [Collection("Company")]
    public class RazorpayJob5Tests
    {
        private readonly CompanyFixture company;

        public RazorpayJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Calls an ABDataService operation and passes the answer through CompanyFixture.Ok before
        /// returning it, so callers can read IDValue, Message or JsonDataTable from it.
        /// </summary>
        private JObject Ok(string operation, JToken body = null)
        {
            JObject answer = company.Call("ABDataService", operation, body);
            CompanyFixture.Ok(answer);
            return answer;
        }

        /// <summary>
        /// Returns the refusal's Message so callers can assert on its wording; body stays null for
        /// operations that take only query arguments.
        /// </summary>
        private string Refused(string operation, JToken body = null)
        {
            JObject answer = company.Call("ABDataService", operation, body);
            Assert.NotEqual((int)APIReturnCode.Success, (int)answer["ReturnCode"]);
            return (string)answer["Message"];
        }

        /// <summary>The company's Razorpay setup (keys, RazorpayX account, and a bank ledger with its account and IFSC); the RazorpayX account number.</summary>
        private string Setup(string bank)
        {
            // Builds the account number from the clock: 7878 followed by Ticks modulo 10^8, with
            // no padding. For example, Ticks ending in 00123456 gives 7878123456, because the
            // leading zeros are dropped.
            string account = "7878" + DateTime.Now.Ticks % 100000000;
            // The ledger's name, code and account number come from the first six characters of the
            // bank id, so each test's setup differs. rtgs_no holds the IFSC that bank payouts are
            // later expected to carry.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "GST Payments " + bank.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "RX" + bank.Substring(0, 6) },
                ["bank_acct_no"] = "0031" + bank.Substring(0, 6).GetHashCode().ToString("X8"), ["rtgs_no"] = "UTIB0000031",
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The setup used is the one saved last (updated_at, to the second): another test's setup may stand in the same second.
            System.Threading.Thread.Sleep(1100);
            // bank_id ties this configuration to the ledger just saved. merchant_id carries the
            // account number, which every payout is later expected to use as account_number.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=RazorPay",
                JToken.FromObject(JsonConvert.SerializeObject(new { merchant_id = account, api_key = "rzp_test_key", secret_api_key = "rzp_secret", bank_id = bank })));
            return account;
        }

        [Fact]
        public void Linked_account_is_made_with_its_stakeholders_product_KYC_documents_and_accepted_terms()
        {
            // The linked-account endpoints use the v2 address setting, while the payout tests
            // below use razorpay_url.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_v2_url"))
            {
                // Before any account exists, the terms cannot be shown; the same call succeeds
                // near the end, once the account is made.
                Assert.Equal("Razorpay account not created", Refused("RazorpayShowTermCondition"));
                JObject business = new JObject
                {
                    ["legal_business_name"] = "Acme Traders", ["email"] = "accounts.acme.example", ["phone"] = "9876543210", ["business_type"] = "proprietorship", ["category"] = "ecommerce",
                    ["subcategory"] = "ecommerce_marketplace", ["street1"] = "12 Mill Road", ["city"] = "Pune", ["state"] = "MAHARASHTRA", ["postal_code"] = "411001", ["country"] = "IN", ["pan"] = "AAACA1234B",
                };
                // The first email has no @ and is refused. The next line corrects it, and the same
                // object is sent again.
                Assert.Contains("email field is invalid", Refused("RazorpayCreateAccount", business));
                business["email"] = "accounts@acme.example";
                string account = (string)Ok("RazorpayCreateAccount", business)["IDValue"];
                // The router keeps each account as JSON. Its registered city and legal PAN show
                // that the host mapped the flat fields into the nested profile and legal_info.
                Assert.Equal("Pune|AAACA1234B", router.Razorpay.Accounts[account].SelectToken("profile.addresses.registered.city") + "|" + router.Razorpay.Accounts[account].SelectToken("legal_info.pan"));

                // Stakeholder ids come back comma-joined in IDValue, in the order they were sent;
                // the PAN-order check and the use of holders[1] below both rely on this.
                string[] holders = ((string)Ok("RazorpayCreateStakeholder", new JArray(
                    new JObject { ["name"] = "Asha Rao", ["email"] = "asha@acme.example", ["phone"] = "9876500001", ["pan"] = "ABCPR1234E" },
                    new JObject { ["name"] = "Vikram Rao", ["email"] = "vikram@acme.example", ["phone"] = "9876500002", ["pan"] = "ABCPR5678F" }))["IDValue"]).Split(',');
                Assert.Equal(new[] { "ABCPR1234E", "ABCPR5678F" }, router.Razorpay.Accounts[account]["stakeholders"].Select(h => (string)h["kyc"]["pan"]));
                string product = (string)Ok("RazorpayAddProduct", new JObject { ["payment_gateway"] = false, ["payment_link"] = true })["IDValue"];

                // Builds one upload entry with the document type in description and a small base64
                // body named after the file.
                Func<string, string, JObject> document = (type, name) => new JObject { ["description"] = type, ["file_name"] = name, ["base64string_attachment"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("%PDF-1.4 " + name)) };
                // An unknown type refuses the batch, and the account's document list checked below
                // has no entry for it.
                Assert.Contains("Unknown document type", Refused("RazorpayUploadDocument", new JArray(document("ration_card", "card.pdf"))));
                Ok("RazorpayUploadDocument", new JArray(document("gst_certificate", "gst.pdf"), document("personal_pan2", "pan.pdf")));
                // gst_certificate is filed against the account. personal_pan2 arrives as
                // personal_pan owned by the second stakeholder, holders[1].
                Assert.Equal(new[] { "gst_certificate|" + account, "personal_pan|" + holders[1] }, router.Razorpay.Accounts[account]["documents"].Select(d => d["type"] + "|" + d["owner"]));

                // The terms come back as a JSON string inside JsonDataTable, which is why they are
                // parsed a second time.
                JObject terms = JObject.Parse((string)Ok("RazorpayShowTermCondition")["JsonDataTable"]);
                Assert.False((bool)terms["accepted"]);
                Assert.EndsWith("/terms", (string)terms["terms"]);
                Ok("RazorpayTermConditionAction?accepted=true");
                // The stored row keeps the stakeholder ids comma-joined, and tnc_accepted reads 1
                // after the accept call.
                JObject kept = (JObject)JArray.Parse((string)Ok("Display_Razorpay")["JsonDataTable"])[0];
                Assert.Equal(account + "|" + string.Join(",", holders) + "|" + product + "|1", kept["account_id"] + "|" + kept["stakeholder_id"] + "|" + kept["product_id"] + "|" + kept["tnc_accepted"]);
                // Once an account is stored, a second create for the company is refused.
                Assert.Contains("already created", Refused("RazorpayCreateAccount", business));
            }
        }

        [Fact]
        public void Vendor_bill_is_paid_out_to_the_vendors_bank_and_shows_in_the_account_statement()
        {
            // bare is a vendor saved with a blank bank account and IFSC, to trigger the refusal
            // below; vendor gets an account number and an IFSC.
            string bank = Guid.NewGuid().ToString(), account = Setup(bank), bill = Guid.NewGuid().ToString(), vendor = Guid.NewGuid().ToString(), bare = Guid.NewGuid().ToString();
            foreach (string id in new[] { vendor, bare })
                company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JObject.FromObject(new AbIPartyMaster
                {
                    id = id, name = "Mill " + id.Substring(0, 6), shipping_address_same = true, bank_account_no = id == vendor ? "50100" + id.Substring(0, 6).GetHashCode().ToString("X8") : "",
                    bank_rtgs_no = id == vendor ? "HDFC0000123" : "",
                    billing_address = new ABAddressInfo { email = "mill@example.com", phone = "9800000001", address = "1 Mill Road", pin = "411001", country = "IN" },
                }));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_url"))
            {
                // The refused call records no payout, since the Single() that follows would fail
                // if the router held two.
                Assert.Equal("Bank account or IFSC of the vendor is blank", Refused("RazorpayVendorPayout?vendor_id=" + bare + "&bill_id=" + bill + "&amount=1500&pay_mode=IMPS"));
                // 1500.25 rupees reach the router as 150025 paise.
                string payout = (string)Ok("RazorpayVendorPayout?vendor_id=" + vendor + "&bill_id=" + bill + "&amount=1500.25&pay_mode=IMPS")["IDValue"];
                JObject sent = router.Razorpay.Payouts.Single();
                Assert.Equal(new object[] { payout, account, 150025L, "IMPS", "vendor bill", bill, "HDFC0000123", "vendor" },
                    new object[] { (string)sent["id"], (string)sent["account_number"], (long)sent["amount"], (string)sent["mode"], (string)sent["purpose"], (string)sent["reference_id"],
                        (string)sent.SelectToken("fund_account.bank_account.ifsc"), (string)sent.SelectToken("contact.type") });
                // The host logs the payout against the vendor; the amount prints with six decimal
                // places, so it reads 1500.250000.
                Assert.Equal(vendor + "|1500.250000", company.Scalar("select concat(party_id, '|', amount) from log_razorpay_contact where company_id = @c and payout_id = '" + payout + "'"));

                JArray statement = JArray.Parse((string)Ok("RazorpayGetAccountStatement?account_no=" + account)["JsonDataTable"]);
                // The statement for the source account has one entry, which debits the same fund
                // account for the same amount in paise.
                Assert.Equal((string)sent["fund_account_id"] + "|150025", statement.Single()["fund_account_id"] + "|" + (long)statement.Single()["debit"]);
            }
        }

        [Fact]
        public void GST_TDS_and_card_bills_are_paid_out_from_the_RazorpayX_account()
        {
            string bank = Guid.NewGuid().ToString(), account = Setup(bank);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_url"))
            {
                // 1000 + 250.5 + 250.5 = 1501 rupees, sent as one payout of 150100 paise, as the
                // list below shows.
                Ok("RazorpayTaxPayout?igst_amount=1000&cgst_amount=250.5&sgst_amount=250.5&pay_mode=NEFT");
                JObject tds = new JObject { ["tax_for"] = 0, ["tax_type"] = 0, ["ass_month"] = 4, ["ass_year"] = 2025, ["tax_amount"] = 5000, ["interest"] = 120, ["total_amount"] = 5000 };
                // total_amount 5000 is not tax_amount 5000 plus interest 120, so the host refuses
                // it; 5120 matches and becomes a payout of 512000 paise.
                Assert.Contains("is not the sum of its heads", Refused("RazorpayTDSPayout", tds));
                tds["total_amount"] = 5120;
                Ok("RazorpayTDSPayout", tds);
                // A four-digit number is refused as invalid input, and 4111111111111112 has the
                // right length but fails the card-number check. The spaced number is accepted and
                // reaches the router with its spaces removed.
                Assert.Equal("Invalid Input: card_no", Refused("RazorpayCreditcardPayout?credit_card_gl_id=" + bank + "&card_no=1234&name_on_card=Asha%20Rao&amount=700&pay_mode=IMPS"));
                Assert.Equal("Error: The card number is invalid.", Refused("RazorpayCreditcardPayout?credit_card_gl_id=" + bank + "&card_no=4111111111111112&name_on_card=Asha%20Rao&amount=700&pay_mode=IMPS"));
                Ok("RazorpayCreditcardPayout?credit_card_gl_id=" + bank + "&card_no=4111%201111%201111%201111&name_on_card=Asha%20Rao&amount=700&pay_mode=IMPS");

                // Payouts are listed in the order they were made. The bank payouts carry the
                // ledger's IFSC and a self contact, while the card payout carries the card number
                // and the purpose utility bill.
                Assert.Equal(new[] { "150100|bank_account|UTIB0000031|self|payout", "512000|bank_account|UTIB0000031|self|payout", "70000|card|4111111111111111|self|utility bill" },
                    router.Razorpay.Payouts.Select(p => p["amount"] + "|" + p["fund_account"]["account_type"] + "|" + (p.SelectToken("fund_account.bank_account.ifsc") ?? p.SelectToken("fund_account.card.number"))
                        + "|" + p["contact"]["type"] + "|" + p["purpose"]));
                // Each payout draws on the account number that Setup returned.
                Assert.All(router.Razorpay.Payouts, p => Assert.Equal(account, (string)p["account_number"]));
            }
        }

        [Fact]
        public void Payout_links_are_sent_to_payees_who_fill_in_their_own_account()
        {
            string bank = Guid.NewGuid().ToString(), account = Setup(bank);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_url"))
            {
                // Builds one payee entry. Contact type 2 and purpose 3 arrive at the router as
                // employee and salary, and 250000 paise is the 2500 rupees checked below.
                Func<string, string, JObject> payee = (name, email) => new JObject
                {
                    ["contact"] = new JObject { ["name"] = name, ["email"] = email, ["phone"] = "", ["type"] = 2 }, ["amount_in_paisa"] = 250000, ["purpose"] = 3, ["description"] = "Salary of " + name,
                };
                // With both phone and email blank the batch is refused, so PayoutLinks below holds
                // only the two links from the accepted batch.
                Assert.Contains("Either contact number or email is required", Refused("RazorpayPaymentLink?debit_gl_id=" + bank, new JArray(payee("Ravi", ""))));
                string[] links = ((string)Ok("RazorpayPaymentLink?debit_gl_id=" + bank, new JArray(payee("Ravi", "ravi@example.com"), payee("Meena", "meena@example.com")))["IDValue"]).Split(',');
                Assert.Equal(links, router.Razorpay.PayoutLinks.Select(l => (string)l["id"]));
                // receipt carries the debit ledger's id, and send_email is true for each link.
                Assert.All(router.Razorpay.PayoutLinks, l => Assert.Equal(account + "|" + bank + "|salary|employee|True|2500", l["account_number"] + "|" + l["receipt"] + "|" + l["purpose"] + "|" + l["contact"]["type"] + "|" + l["send_email"] + "|" + (long)l["amount"] / 100));
            }
        }

        [Fact]
        public void Razorpay_webhooks_of_payouts_and_product_activation_are_answered()
        {
            // No router is started here, because Razorpay's side is played by posting straight to
            // the host's endpoints.
            using (HttpClient razorpay = new HttpClient())
            {
                foreach (string hook in new[] { "RazorPayoutProcessedCallBack", "RazorPayoutRejectedCallBack", "RazorPayProductPayLinkActivatedCallBack", "RazorPayProductPayLinkRejectedCallBack", "RazorPayProductPayLinkNeedClarificationCallBack" })
                {
                    // A minimal payout event, whose id varies with the hook name's length, for
                    // example pout_27.
                    string payload = new JObject { ["entity"] = "event", ["event"] = hook, ["payload"] = new JObject { ["payout"] = new JObject { ["entity"] = new JObject { ["id"] = "pout_" + hook.Length } } } }.ToString(Formatting.None);
                    HttpResponseMessage answer = razorpay.PostAsync(company.Host.BaseUrl + "ABDataService.svc/" + hook, new StringContent(payload, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                    // The hook name is part of the compared text, so a failure shows which hook
                    // did not answer 200 with an empty JSON string.
                    Assert.Equal(hook + " 200 \"\"", hook + " " + (int)answer.StatusCode + " " + answer.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
        }

        [Fact]
        public void Signed_invoice_callback_marks_the_link_paid_and_the_statistics_count_it()
        {
            // Only the saved configuration matters here. Its secret, rzp_secret, is the key the
            // signature below is computed with.
            Setup(Guid.NewGuid().ToString());
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "payer@example.com");
            string party = (string)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice[0]))["party"]["id"];
            Func<JObject> stats = () => JObject.Parse(company.CallOk("ABDataService", "GetRazorPayStastics"));
            JObject before = stats();
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_url"))
            using (HttpClient razorpay = new HttpClient())
            {
                string link = company.CallOk("ABDataService", "GenerateRazorPayPaymentLink", new JObject { ["bill_id"] = invoice[0], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["amount"] = 11200, ["customer_id"] = party });
                // Takes everything after abid= in the callback URL the host gave the link.
                string abid = ((string)router.Razorpay.Links.Values.Single()["callback_url"]).Split(new[] { "abid=" }, StringSplitOptions.None)[1];
                // Sends the callback as the payer's browser would, with the link id as the invoice
                // id and the invoice's receipt. abid is escaped because it can contain |.
                Func<string, string> callback = signature => razorpay.GetStringAsync(company.Host.BaseUrl + "ABDataService.svc/RazorPayInvoicePaidCallBack?razorpay_payment_id=pay_INV1&razorpay_invoice_id=" + link
                    + "&razorpay_invoice_status=paid&razorpay_invoice_receipt=" + invoice[1] + "&razorpay_signature=" + signature + "&abid=" + Uri.EscapeDataString(abid)).GetAwaiter().GetResult();
                // A wrong signature is answered with Invalid signature.
                Assert.Equal("\"Invalid signature\"", callback("0f"));
                string signed;
                // The signature is HMAC-SHA256 over invoice id, receipt, status and payment id
                // joined by |, keyed with the Setup secret and written as lowercase hex.
                using (HMACSHA256 h = new HMACSHA256(Encoding.ASCII.GetBytes("rzp_secret")))
                    signed = string.Concat(h.ComputeHash(Encoding.ASCII.GetBytes(link + "|" + invoice[1] + "|paid|pay_INV1")).Select(b => b.ToString("x2")));
                Assert.Equal("\"Success\"", callback(signed));
                // A successful callback saves a payment for the party, with the payment id as
                // cheque_no and the link's amount.
                Assert.Equal(party + "|11200.000000", company.Scalar("select concat(party_id, '|', total_fc) from tr_payment where company_id = @c and cheque_no = 'pay_INV1'"));

                // Counts are compared as differences from the earlier reading, since the company's
                // totals also include other tests' links.
                JObject after = stats();
                Assert.Equal(new[] { 1, 1, 11200 }, new[] { (int)after["LinkGenerated_Count"] - (int)before["LinkGenerated_Count"], (int)after["LinkPaid_Count_MTD"] - (int)before["LinkPaid_Count_MTD"],
                    (int)((double)after["LinkPaid_Amount"] - (double)before["LinkPaid_Amount"]) });

                // A trial link of the setup, for a fresh reference, to check the keys.
                string tried = (string)Ok("TestRazorPayPaymentLink?payment_link=RazorPay", new JObject { ["amount"] = 10, ["customer_mobile"] = "", ["customer_email"] = "", ["vtype"] = 0 })["Message"];
                // The trial link is the router's one link that is not the invoice's, and its
                // amount of 10 arrives as 1000 paise.
                JObject trial = router.Razorpay.Links.Values.Single(l => (string)l["id"] != link);
                Assert.StartsWith(" Link Generated : " + trial["short_url"], tried);
                Assert.Equal(1000L, (long)trial["amount"]);
            }
        }
    }
}
