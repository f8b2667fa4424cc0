/*
 * Calls static clients of the Integration library directly, each against a StandInServer that a
 * StandInRouter answers in this process at the base address IntegrationBaseURL.PineLabUAT. Each
 * server-backed test first seeds the router's in-memory records (merchants, stores, sellers,
 * clients). It then opens the server through Start inside a using block, so the address is
 * released afterwards. Finally it calls the library and checks both the returned
 * IntegrationRetObject and what the router recorded. The last two tests exercise the AES helpers
 * alone and start no server.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Integration;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Public calls of the Integration library that no server operation makes, called as a caller of the library
    /// would (the static clients, with the settings of tests/App.config) against their services' stand-ins, started
    /// in this process at the address the settings name (as OutsideServices does): Pine Labs' terminals, RazorpayX
    /// and Razorpay's invoices, a Shopify store's app install, ShopSe's order enquiry, TradeIndia's inquiries and
    /// MWS's reports and FBA inventory.
    /// </summary>
    public class Library2Job10Tests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own
        /// eight-character tag. Putting the tag in keys and ids keeps them apart from those of
        /// other runs.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The router's log goes to TextWriter.Null and is discarded. Records seeded on the router
        /// are what the server answers from.
        /// </summary>
        private readonly StandInRouter router = new StandInRouter(TextWriter.Null);

        /// <summary>The stand-ins at the services' address (waiting while another run holds it).</summary>
        private StandInServer Start()
        {
            // A failed bind is retried every 5 seconds while tries is below 60. At tries = 60 the
            // filter is false, so the 61st failure propagates and ends the test.
            for (int tries = 0; ; tries++)
            {
                try { return new StandInServer(router.Handle, IntegrationBaseURL.PineLabUAT); }
                catch (Exception) when (tries < 60) { Thread.Sleep(5000); }
            }
        }

        [Fact]
        public void A_bill_sent_to_a_PineLabs_terminal_is_paid_there_and_then_cannot_be_cancelled_while_a_waiting_one_can()
        {
            // Math.Abs of the hash modulo 1000 lies in 0..999, so the merchant id falls in
            // 7000..7999; a hash remainder of -345 gives 7345.
            int merchant = 7000 + Math.Abs(tag.GetHashCode() % 1000);
            router.PineLab.Merchants[merchant] = new PineLabStandIn.Merchant { SecurityToken = "tok-" + tag };
            // The terminal POS1 gets the IMEI "860000000" plus the merchant id, the same value
            // every request below sends.
            router.PineLab.Merchants[merchant].Terminals["POS1"] = "860000000" + merchant;
            // Amount is in paise, so 125050 stands for 1250.50. The upload, status and cancel
            // factories share one merchant, token, IMEI and store code, so all of them address the
            // same terminal.
            Func<string, int, PineLabIntegration.UploadBilledTransactionRequest> bill = (no, paise) => new PineLabIntegration.UploadBilledTransactionRequest
            {
                TransactionNumber = no, SequenceNumber = 1, AllowedPaymentMode = "1", MerchantStorePosCode = "POS1", Amount = paise, UserID = "cashier",
                MerchantID = merchant, SecurityToken = "tok-" + tag, IMEI = "860000000" + merchant, AutoCancelDurationInMinutes = 5,
            };
            Func<int, PineLabIntegration.StatusInfoRequest> status = id => new PineLabIntegration.StatusInfoRequest { MerchantID = merchant, SecurityToken = "tok-" + tag,
                IMEI = "860000000" + merchant, MerchantStorePosCode = "POS1", PlutusTransactionReferenceID = id };
            Func<int, int, PineLabIntegration.CancelTransactionRequest> cancel = (id, paise) => new PineLabIntegration.CancelTransactionRequest { MerchantID = merchant,
                SecurityToken = "tok-" + tag, IMEI = "860000000" + merchant, MerchantStorePosCode = "POS1", PlutusTransactionReferenceID = id, Amount = paise };
            using (Start())
            {
                IntegrationRetObject sent = PineLabIntegration.UploadBilledTransaction(PineLabIntegration.RequestMode.Normal, bill("INV-" + tag, 125050), false);
                Assert.Equal(IntegrationReturnCode.Ok, sent.ReturnCode);
                int id = (int)JObject.Parse(sent.JsonDataTable)["PlutusTransactionReferenceID"];
                // Before payment, GetStatus reports the upload as an error message rather than Ok.
                Assert.Equal("Error TXN UPLOADED", PineLabIntegration.GetStatus(status(id), false).Message);

                // The router marks the transaction paid by card, and the next status call then
                // answers Ok with the payment details.
                router.PineLab.Pay(id, "CARD");
                IntegrationRetObject paid = PineLabIntegration.GetStatus(status(id), false);
                Assert.Equal(IntegrationReturnCode.Ok, paid.ReturnCode);
                JObject got = JObject.Parse(paid.JsonDataTable);
                // Mode and amount are compared as one string, so a failure shows both values; the
                // double 125050 prints without decimals.
                Assert.Equal("CARD|125050", (string)got["PaymentMode"] + "|" + (double)got["Amount"]);
                Assert.Equal("Error TXN ALREADY APPROVED, CANNOT BE CANCELLED", PineLabIntegration.CancelTransaction(cancel(id, 125050), false).Message);

                // A second bill of 9900 is left unpaid. Unlike the paid one, it can be cancelled,
                // and its status then reads as cancelled.
                int waiting = (int)JObject.Parse(PineLabIntegration.UploadBilledTransaction(PineLabIntegration.RequestMode.Normal, bill("INV2-" + tag, 9900), false).JsonDataTable)["PlutusTransactionReferenceID"];
                Assert.Equal(IntegrationReturnCode.Ok, PineLabIntegration.CancelTransaction(cancel(waiting, 9900), false).ReturnCode);
                Assert.Equal("Error TXN CANCELLED", PineLabIntegration.GetStatus(status(waiting), false).Message);
            }
        }

        [Fact]
        public void A_Razorpay_invoice_link_is_made_while_RazorpayX_calls_sent_without_keys_are_refused()
        {
            using (Start())
            {
                // The library is given 250.5, and the router stores the invoice amount as 25050.
                // The assertion checks the router's invoice type, order id and short URL against
                // what the library returned.
                RazorPayIntegration.LinkResponse link = RazorPayIntegration.GenerateInvoice("ab-" + tag, "rzp_test_" + tag, "secret-" + tag, "v1", "INV-" + tag, 250.5, "Bill INV-" + tag);
                Assert.True(link.Success, link.ErrorMessage);
                JObject invoice = router.Razorpay.Invoices[link.id];
                Assert.Equal("25050|link|" + invoice["order_id"] + "|" + invoice["short_url"], invoice["amount"] + "|" + invoice["type"] + "|" + link.order_id + "|" + link.short_url);

                // The contact, fund account and payout calls pass the service no key (postData's are left empty): each is refused.
                Assert.Equal(IntegrationReturnCode.Error, RazorPayIntegration.CreateContact(new RazorPayIntegration.ContactDetail { name = "A Supplier", type = RazorPayIntegration.ContactType.vendor }).ReturnCode);
                Assert.Equal(IntegrationReturnCode.Error, RazorPayIntegration.CreateFundAccount(new RazorPayIntegration.FundAccountDetail { contact_id = "cont_" + tag, name = "A Supplier" }).ReturnCode);
                IntegrationRetObject payout = RazorPayIntegration.Payout(new RazorPayIntegration.PayoutDetail { account_number = "2323230041626905", fund_account_id = "fa_" + tag, amount_in_paisa = 10000, currency = "INR" });
                Assert.Equal(IntegrationReturnCode.Error, payout.ReturnCode);
                Assert.Contains("The api key provided is invalid", payout.Message);
                // None of the three refused calls left a contact, fund account or payout in the
                // router.
                Assert.Empty(router.Razorpay.Contacts.Keys.Concat(router.Razorpay.FundAccounts.Keys).Concat(router.Razorpay.Payouts.Select(p => (string)p["id"])));
            }
        }

        [Fact]
        public void A_Shopify_store_is_asked_to_install_the_app_and_its_approval_leads_back_with_the_state()
        {
            // The store is keyed by the host and port of the base address, the same address Start
            // binds.
            string shop = new Uri(IntegrationBaseURL.PineLabUAT).Authority;
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            router.Shopify.Apps["DEFAULT_API_KEY"] = "DEFAULT_API_SECRET";
            using (Start())
                ShopifyIntegration.AuthorizeShop("state-" + tag, shop);
            // The assertions run after the server is closed and check only the router's records.
            // The redirect must carry the issued install code and a host parameter. The '&' on
            // both sides of the state means it arrived as a whole parameter, not a prefix of one.
            Assert.NotNull(store.InstallCode);
            Assert.StartsWith("https://solution.ledgerhost.example/DataService/ShopifyIntegrationCallback?code=" + store.InstallCode + "&host=", router.Shopify.Approvals[shop]);
            Assert.Contains("&state=state-" + tag + "&", router.Shopify.Approvals[shop]);
        }

        [Fact]
        public void A_ShopSe_order_is_answered_encrypted_which_the_given_placeholder_key_cannot_read_and_a_wrong_api_key_is_refused()
        {
            // The AES key is the base64 form of a 32-character ASCII text, so it decodes to 32
            // bytes. The IV is 12 characters.
            router.Shopse.Merchants["xk-" + tag] = new ShopseStandIn.Merchant { ClientSecret = "cs-" + tag, AesKey = Convert.ToBase64String(Encoding.UTF8.GetBytes("0123456789abcdef0123456789abcdef")), AesIv = "0123456789ab" };
            router.Shopse.Merchants["xk-" + tag].Orders["ORD-" + tag] = JObject.FromObject(new { shopSeTxnId = "SS-" + tag, status = "SUCCESS", statusCode = "200", charge = new { amount = "24999" } });
            using (Start())
            {
                IntegrationRetObject ret = ShopseIntegration.GetOrderRequest(new ShopseIntegration.IntegrationSetup { client_secret_key = "cs-" + tag, x_api_key = "xk-" + tag }, "ORD-" + tag);
                // ShopseIntegration decrypts with its own "<STAGING_AES_KEY_BASE64>", which is no key.
                Assert.Equal("Error in decryption", ret.Message);
                // With a wrong x_api_key the server answers 401. The library passes the
                // WebException text on after an "Error: " prefix.
                IntegrationRetObject refused = ShopseIntegration.GetOrderRequest(new ShopseIntegration.IntegrationSetup { client_secret_key = "cs-" + tag, x_api_key = "wrong" }, "ORD-" + tag);
                Assert.StartsWith("Error: The remote server returned an error: (401) Unauthorized", refused.Message);
            }
        }

        [Fact]
        public void TradeIndia_gives_the_inquiries_of_the_days_asked_and_refuses_a_wrong_key()
        {
            // The seller gets four inquiries, one a day from 30 November to 3 December.
            TradeIndiaStandIn.Seller seller = router.TradeIndia.Sellers["u" + tag] = new TradeIndiaStandIn.Seller { ProfileId = "p" + tag, Key = "k" + tag };
            foreach (string day in new[] { "2026-11-30", "2026-12-01", "2026-12-02", "2026-12-03" })
                seller.Inquiries.Add(JObject.FromObject(new { rfi_id = "RFI-" + day, sender_name = "Buyer " + day, product_name = "Laptop Stand", generated_date = day, generated_time = "10:00:00" }));
            using (Start())
            {
                // Dates go in as dd/MM/yyyy. Asking for 01/12/2026 to 02/12/2026 returns only the
                // two inquiries of those days, in order, so both bounds are inclusive.
                IntegrationRetObject leads = TradeIndiaIntegration.SaveLead(new TradeIndiaIntegration.IntegrationSetup { user_id = "u" + tag, profile_id = "p" + tag, key = "k" + tag }, "01/12/2026", "02/12/2026");
                Assert.Equal(IntegrationReturnCode.Ok, leads.ReturnCode);
                Assert.Equal(new[] { "RFI-2026-12-01", "RFI-2026-12-02" }, JArray.Parse(leads.Message).Select(l => (string)l["rfi_id"]));
                IntegrationRetObject refused = TradeIndiaIntegration.SaveLead(new TradeIndiaIntegration.IntegrationSetup { user_id = "u" + tag, profile_id = "p" + tag, key = "wrong" }, "01/12/2026", "02/12/2026");
                Assert.Equal(IntegrationReturnCode.Error, refused.ReturnCode);
                Assert.Contains("Error_Message", refused.Message);
            }
        }

        /// <summary>
        /// Registers a seller whose id is "A" plus the upper-cased tag and returns the matching
        /// setup. The out parameter lets the caller add sales, settlements or inventory to that
        /// seller.
        /// </summary>
        private AmazonIntegration.IntegrationSetup Seller(out AmazonOrdersStandIn.Seller seller)
        {
            seller = router.AmazonOrders.Sellers["A" + tag.ToUpperInvariant()] = new AmazonOrdersStandIn.Seller { AuthToken = "amzn.mws." + tag };
            return new AmazonIntegration.IntegrationSetup { seller_id = "A" + tag.ToUpperInvariant(), auth_token = "amzn.mws." + tag };
        }

        [Fact]
        public void An_MWS_sales_report_of_the_period_is_requested_made_listed_and_fetched_and_a_wrong_token_is_refused()
        {
            AmazonOrdersStandIn.Seller seller;
            AmazonIntegration.IntegrationSetup setup = Seller(out seller);
            // Of the three sales lines, only 01-12-2026 falls within the requested period of
            // 2026-12-01 to 2026-12-02.
            foreach (string day in new[] { "30-11-2026", "01-12-2026", "03-12-2026" })
                seller.SalesLines.Add(new JObject { ["Invoice Number"] = "IN-" + day, ["Invoice Date"] = day, ["Invoice Amount"] = "1180", ["Buyer Name"] = "" });
            using (Start())
            {
                IntegrationRetObject asked = AmazonIntegration.ReportRequest(setup, AmazonIntegration.AmazonReportRequestMode.B2C_SalesReport, "2026-12-01", "2026-12-02");
                Assert.Equal(IntegrationReturnCode.Ok, asked.ReturnCode);
                string request = (string)JObject.Parse(asked.Message)["ReportRequestId"];
                // The status call's Message is handed to GetReport unchanged. GetReport answers
                // with a path to a zip file in JsonDataTable.
                IntegrationRetObject status = AmazonIntegration.GetRequestStatus(request);
                Assert.Equal(IntegrationReturnCode.Ok, status.ReturnCode);
                IntegrationRetObject report = AmazonIntegration.GetReport(status.Message);
                Assert.Equal(IntegrationReturnCode.Ok, report.ReturnCode);
                // The entry name holds the seller id and both period dates. For each non-blank
                // line after the header, the first column is taken with its quotes trimmed.
                using (ZipArchive zip = ZipFile.OpenRead(report.JsonDataTable))
                using (StreamReader csv = new StreamReader(zip.Entries.Single(e => e.Name == "GST_MTR_B2C_CUSTOM-A" + tag.ToUpperInvariant() + "-2026_12_01-2026_12_02.csv").Open()))
                    Assert.Equal(new[] { "IN-01-12-2026" }, csv.ReadToEnd().Split('\n').Skip(1).Where(l => l != "").Select(l => l.Split(',')[0].Trim('"')));
                Assert.Contains("<ReportRequestId>" + request + "</ReportRequestId>", AmazonIntegration.GetReportList(setup));

                setup.auth_token = "wrong";
                // With a wrong auth token, the message names the refused RequestReport call and
                // the seller id.
                Assert.Equal("Erro in Request RequestReport failed (401 AccessDenied): Access denied for seller A" + tag.ToUpperInvariant(),
                    AmazonIntegration.ReportRequest(setup, AmazonIntegration.AmazonReportRequestMode.B2C_SalesReport, "2026-12-01", "2026-12-02").Message);
            }
        }

        [Fact]
        public void MWS_settlements_ended_in_the_period_are_summed_by_order_and_the_FBA_stock_is_listed()
        {
            AmazonOrdersStandIn.Seller seller;
            AmazonIntegration.IntegrationSetup setup = Seller(out seller);
            // The settlement ends six days ago and starts twenty days ago. The query from seven
            // days ago to today contains its end date but not its start date.
            DateTime end = DateTime.Today.AddDays(-6);
            Func<string, string, double, JObject> line = (order, type, amount) => new JObject { ["order-id"] = order, ["amount-type"] = type, ["amount-description"] = type, ["amount"] = amount };
            seller.Settlements.Add(new JObject
            {
                ["settlement-id"] = "S" + tag, ["settlement-start-date"] = end.AddDays(-14).ToString("yyyy-MM-dd"), ["settlement-end-date"] = end.ToString("yyyy-MM-dd"),
                ["deposit-date"] = end.AddDays(1).ToString("yyyy-MM-dd"), ["Lines"] = new JArray(line("405-" + tag, "ItemPrice", 1000), line("405-" + tag, "ItemTCS", -10),
                    line("405-" + tag, "ItemFees", -150), line("405-" + tag, "Promotion", -50), line("", "Storage Fee", -20)),
            });
            seller.Inventory.Add(JObject.FromObject(new { SellerSKU = "SKU-" + tag, ASIN = "B0" + tag, FNSKU = "X0" + tag, InStockSupplyQuantity = "14" }));
            using (Start())
            {
                IntegrationRetObject settled = AmazonIntegration.GenerateSettlementReport(setup, DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd"), null);
                Assert.Equal(IntegrationReturnCode.Ok, settled.ReturnCode);
                JArray detail = (JArray)JArray.Parse(settled.Message).Single()["detail"];
                // The order's lines sum to 1000 − 10 − 150 − 50 = 790. The storage fee has an
                // empty order id and is reported under OthAmount as −20. Both rows carry the
                // settlement id.
                Assert.Equal(new[] { "405-" + tag + ":790:S" + tag, "OthAmount:-20:S" + tag }, detail.Select(d => d["order_id"] + ":" + d["net_pay"] + ":" + d["settlement_id"]));
                Assert.Contains("<InStockSupplyQuantity>14</InStockSupplyQuantity>", AmazonIntegration.GetFullInventory(setup));
            }
        }

        [Fact]
        public void An_HDB_setup_for_testing_is_sent_to_the_lenders_UAT_paths()
        {
            router.HdbFinance.Clients["HU" + tag] = new HdbFinanceStandIn.Client { Secret = "sec", Institution = "DEALER2" };
            router.HdbFinance.Deals["8" + tag] = new HdbFinanceStandIn.Deal { Client = "HU" + tag, Customer = "Asha R", Brand = "Acme", Model = "A16", Serial = "IMEI16", Price = 20000, DownPayment = 5000, ProcessingFee = 400, Tenure = 6 };
            using (StandInServer hdb = Start())
            {
                // With is_production false, the test checks that the library requested exactly two
                // paths on the server: client authentication first, then the DO info.
                IntegrationRetObject order = HDBFinanceIntegration.GetDORequest(new HDBFinanceIntegration.IntegrationSetup { client_identifier = "HU" + tag, client_secret = "sec", institutaion_name = "DEALER2", is_production = false }, "8" + tag);
                Assert.Equal(IntegrationReturnCode.Ok, order.ReturnCode);
                Assert.Equal(new[] { "/uam-api/authenticate-client", "/gonogo-api/do-validation/pos/get-do-info" }, hdb.Requests.Select(r => r.Path));
            }
        }

        [Fact]
        public void A_statement_encrypted_with_ICICIs_AES_helper_and_a_key_is_read_back_with_that_key()
        {
            // The key is "K", the eight-character tag and "1234567", sixteen characters in all.
            // The decrypted text comes back in JsonDataTable.
            string key = "K" + tag + "1234567", statement = "{\"ACCOUNTNO\":\"9170200001\",\"Record\":[{\"TYPE\":\"CR\",\"AMOUNT\":\"7340.50\",\"REMARKS\":\"NEFT/" + tag + "\"}]}";
            Assert.Equal(statement, BankIntegration.ICICI.AESDecrypt(BankIntegration.ICICI.AESEncrypt(statement, key), key).JsonDataTable);
        }

        [Fact]
        public void Text_encrypted_with_the_banks_AES_256_helper_is_decrypted_by_it()
        {
            string text = "{\"reqRefNumber\":\"R" + tag + "\",\"creditAmount\":\"100.50\"}";
            // doEncryptAES and doDecryptAES take no key, so the round trip uses the helper's own.
            Assert.Equal(text, BankIntegration.EncryptDecrypt256.doDecryptAES(BankIntegration.EncryptDecrypt256.doEncryptAES(text)));
        }
    }
}
