using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Bank jobs through the running host against the bank's stand-in: the company's ICICI corporate banking set up
    /// (the bank's certificate and the corporate's key where the server reads them, the corporate id and URN saved as
    /// the bank ledger's integration setup), a vendor payment sent to the bank, its status and UTR read back into the
    /// payment, and the bank account's statement fetched with the payment among its lines; a vendor paid out through
    /// Cashfree Payouts with the company's saved client id and secret; payments through HDFC's payout API with the saved
    /// corporate user; a WooCommerce shop's and a Shopify store's orders of a
    /// day pulled with their saved keys and offered for making into orders.
    /// </summary>
    [Collection("Company")]
    public class BankJobTests
    {
        /// <summary>
        /// Shared by every test in the "Company" collection, so each test tags its names and codes
        /// to stay apart.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Voucher date and the one-day window for statements and order pulls.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public BankJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Each call makes a new 4096-bit RSA pair from a fresh SecureRandom, so no key is shared
        /// between the bank and the corporate, or between runs.
        /// </summary>
        private static AsymmetricCipherKeyPair KeyPair()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 4096));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Issuer and subject are the same name and the certificate is signed with the pair's own
        /// private key (SHA-256 with RSA), so it is self-signed. The serial is the tick count.
        /// Validity starts a day back, so the certificate is already valid when written, and runs a
        /// year ahead.
        /// </summary>
        private static Org.BouncyCastle.X509.X509Certificate Certificate(AsymmetricCipherKeyPair keys, string name)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(new X509Name("CN=" + name));
            generator.SetSubjectDN(new X509Name("CN=" + name));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keys.Public);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
        }

        /// <summary>The bank's certificate and the corporate's key file where the host reads them (ServiceSupport\Configuration beside its folder), the keys given to the stand-in.</summary>
        private void IciciKeys(StandInRouter router)
        {
            // Two independent pairs: the bank's public half goes into the certificate file and the
            // corporate's private half into the .pfx.
            AsymmetricCipherKeyPair bank = KeyPair(), corporate = KeyPair();
            // Built with backslashes, so it is a Windows path: the parent of the executable's
            // folder, then ServiceSupport\Configuration.
            string folder = Directory.GetParent(Path.GetDirectoryName(company.Host.Exe)).FullName + "\\ServiceSupport\\Configuration";
            // Does nothing when the folder already exists, so repeated runs reuse it and overwrite
            // the files.
            Directory.CreateDirectory(folder);
            // The file gets the DER bytes of the bank's self-signed certificate, which holds only
            // its public key.
            File.WriteAllBytes(folder + "\\ICICIEncryptProd.txt", Certificate(bank, "ICICI Bank").GetEncoded());
            // The PKCS#12 store keeps the corporate private key under the alias "corporate",
            // together with its one-certificate chain.
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("corporate", new AsymmetricKeyEntry(corporate.Private), new[] { new X509CertificateEntry(Certificate(corporate, "Corporate")) });
            using (FileStream file = File.Create(folder + "\\ICICIDeCrypt.pfx"))
                store.Save(file, "<CERTIFICATE_PASSWORD_2>".ToCharArray(), new SecureRandom());
            router.Icici.BankKey = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)bank.Private);
            router.Icici.CorporateKey = DotNetUtilities.ToRSA((RsaKeyParameters)corporate.Public);
        }

        [Fact]
        public void Vendor_payment_goes_to_ICICI_and_its_UTR_and_statement_come_back()
        {
            // The account is "0001" followed by the low eight digits of the tick count, so it
            // differs from the "0002" accounts in BankJob9Tests.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), account = "0001" + DateTime.Now.Ticks % 100000000;
            string bank = Guid.NewGuid().ToString(), vendor = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "ICICI Current " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "IC" + tag }, ["bank_acct_no"] = account,
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=" + bank + "&user_id=&IntType=ICICI_Payment",
                JToken.FromObject(JsonConvert.SerializeObject(new { corp_id = "CORP" + tag, urn = "URN" + tag })));
            // The vendor's account is "50100" plus the tag-prefix hash formatted to at least ten
            // digits. A negative hash's "-" becomes "9", so "-0123456789" turns into "90123456789"
            // and the account stays all digits.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JObject.FromObject(new AbIPartyMaster
            {
                id = vendor, name = "Vendor " + tag, shipping_address_same = true, bank_account_no = "50100" + tag.Substring(0, 6).GetHashCode().ToString("D10").Replace("-", "9"), bank_rtgs_no = "HDFC0000123",
                billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") },
            }));
            string payment = Guid.NewGuid().ToString();
            // The 1500.0 here is the amount later checked on the pending entry, the transfer and
            // the statement line.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = payment, ["vdate"] = today, ["party"] = new JObject { ["id"] = vendor }, ["cash_bank"] = new JObject { ["id"] = bank },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 1500.0, ["payment_detail"] = new JArray(),
            });

            StandInRouter router = new StandInRouter(TextWriter.Null);
            IciciKeys(router);
            using (StandInServer icici = OutsideServices.Start(company, router, "icici_cib_url"))
            {
                // The client sends the payments waiting for the bank with the bank ledger's corporate id and URN.
                JObject setup = JObject.Parse((string)JObject.Parse(company.CallOk("ABConfigurationService", "Display_Integration_Config?bank_id=" + bank + "&user_id=&IntType=ICICI_Payment"))["config_value"]);
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetPaymentsPendingForInitiation?bank_id=" + bank + "&payment_status=NONE"));
                // The payment is picked by id, not by position.
                JObject sent = (JObject)pending.Single(p => (string)p["transaction_id"] == payment);
                // debit_account comes from the bank ledger's bank_acct_no, and ifsc_code from the
                // vendor's bank_rtgs_no.
                Assert.Equal(new object[] { account, 1500.0, "HDFC0000123" }, new object[] { (string)sent["debit_account"], (double)sent["amount"], (string)sent["ifsc_code"] });
                sent["corp_id"] = setup["corp_id"];
                sent["urn"] = setup["urn"];
                sent["user_id"] = "USER1";
                sent["bank_otp"] = "";

                // Without the beneficiary's account the bank takes nothing.
                JObject blank = (JObject)sent.DeepClone();
                blank["credit_account"] = "";
                // A fresh transaction id keeps the refused attempt from sharing the real payment's
                // id.
                blank["transaction_id"] = Guid.NewGuid().ToString();
                // The call itself succeeds. The refusal is carried on the single result's own
                // ReturnCode and error_message.
                JObject refused = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionRequest", new JArray(blank))).Cast<JObject>().Single();
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("Beneficiary account", (string)refused["error_message"]);

                JObject done = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionRequest", new JArray(sent))).Cast<JObject>().Single();
                Assert.True((int)done["ReturnCode"] == (int)APIReturnCode.Success, done.ToString());
                string utr = router.Icici.Entries.Single().Utr;
                Assert.Equal(utr, (string)done["utr_no"]);

                JObject status = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionStatus", new JArray(sent))).Cast<JObject>().Single();
                Assert.Equal(utr, (string)status["utr_no"]);
                // Marks the payment as disbursed and stores the UTR as its cheque number. This is
                // what takes it off the pending list.
                company.CallOk("ABDataService", "Update_PaymentStatus", new JArray(new JObject { ["transaction_id"] = payment, ["payment_status"] = (int)AbPaymentStatus.PAYMENT_DISBURSE, ["ChequeNo"] = (string)status["utr_no"] }));
                // The UTR is read straight from tr_payment.cheque_no.
                Assert.Equal(utr, company.Scalar("select cheque_no from tr_payment where id = '" + payment + "'"));
                // With no payment left pending for the bank, CallOk returns null.
                Assert.Null(company.CallOk("ABDataService", "GetPaymentsPendingForInitiation?bank_id=" + bank + "&payment_status=NONE"));

                // The account's statement holds the transfer, a debit with its UTR, to be reconciled.
                JArray lines = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_GetStatement", new JObject
                {
                    ["corp_id"] = setup["corp_id"], ["urn"] = setup["urn"], ["user_id"] = "USER1", ["bank_acct_no"] = account, ["from_date"] = today, ["to_date"] = today,
                }));
                JObject line = (JObject)lines.Single();
                // A debit_credit of 0 with an amount of 1500.0 is the transfer's debit line.
                Assert.Equal(new object[] { 0, 1500.0 }, new object[] { (int)line["debit_credit"], (double)line["amount"] });
                Assert.Contains(utr, (string)line["remark"]);
            }
        }

        [Fact]
        public void Vendor_is_paid_out_through_Cashfree_from_the_payout_balance()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), client = "CF" + tag;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=CashFree",
                JToken.FromObject(JsonConvert.SerializeObject(new { client_id = client, client_secret = "secret" + tag })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Cashfree.Accounts[client] = new CashfreeStandIn.Account { Secret = "secret" + tag, Balance = 10000 };
            using (StandInServer cashfree = OutsideServices.Start(company, router, "cashfree_production_url"))
            {
                // The balance comes back as text with two decimals.
                Assert.Equal("10000.00", company.CallOk("ABDataService", "CashFree_GetBalance"));

                // A payee without a bank account (or VPA) is not registered.
                JObject refused = company.Call("ABDataService", "CashFree_AddBeneficiery", new JObject { ["beneId"] = "V" + tag, ["name"] = "Vendor " + tag, ["bankAccount"] = "", ["ifsc"] = "HDFC0000123" });
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("valid Bank Account", (string)refused["Message"]);

                // A full beneficiary must be registered before the transfer below names it by
                // beneId.
                company.CallOk("ABDataService", "CashFree_AddBeneficiery", new JObject { ["beneId"] = "V" + tag, ["name"] = "Vendor " + tag, ["email"] = "v@example.com", ["phone"] = "9812345678", ["bankAccount"] = "50100123456", ["ifsc"] = "HDFC0000123", ["address1"] = "1 Mill Road" });
                JObject paid = JObject.Parse(company.CallOk("ABDataService", "CashFree_Transfer", new JObject
                {
                    ["beneId"] = "V" + tag, ["amount"] = 2500.0, ["transferId"] = "T" + tag, ["transferMode"] = 0, ["remarks"] = "Bill 17", ["bankAccount"] = "50100123456", ["ifsc"] = "HDFC0000123",
                }));
                Assert.Equal((string)router.Cashfree.Accounts[client].Transfers.Single()["utr"], (string)paid["utr"]);
                // 10000 minus the 2500 transfer leaves "7500.00".
                Assert.Equal("7500.00", company.CallOk("ABDataService", "CashFree_GetBalance"));
            }
        }

        /// <summary>
        /// Builds one WooCommerce order with a single line. Its total is qty × price − 10, so the
        /// line carries a discount of 10. For example, 3 × 250 gives a subtotal of "750.00" and a
        /// total of "740.00".
        /// </summary>
        private static JObject WooOrder(int id, DateTime at, string sku, double qty, double price)
        {
            return new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = at.ToString("yyyy-MM-ddTHH:mm:ss"), ["discount_total"] = "0.00",
                ["shipping_total"] = "40.00", ["prices_include_tax"] = true, ["customer_id"] = 17, ["payment_method_title"] = "Cash on delivery",
                ["billing"] = new JObject { ["first_name"] = "Ravi", ["last_name"] = "Kumar", ["city"] = "Pune", ["state"] = "MH", ["postcode"] = "411001", ["country"] = "IN", ["email"] = "ravi@example.com", ["phone"] = "9812345678" },
                ["shipping"] = new JObject { ["city"] = "Pune", ["state"] = "MH", ["postcode"] = "411001" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 93, ["variation_id"] = 0, ["sku"] = sku, ["price"] = price, ["quantity"] = qty, ["subtotal"] = (qty * price).ToString("0.00"), ["total"] = (qty * price - 10).ToString("0.00") }),
            };
        }

        [Fact]
        public void Shop_orders_of_the_day_are_pulled_from_WooCommerce()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "shop-" + tag, key = "ck_" + tag;
            // The shop name is saved as the setup's user_id and used to pick the setup when
            // pulling. The shop URL is read from the host's gsp_url setting.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = key, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.WooCommerce.Shops[key] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            // The first order id is taken from the tag's hash, kept under 100000000. The second
            // order uses the next id.
            int first = Math.Abs(tag.GetHashCode()) % 100000000;
            // One order at 11:00 today, inside the pull window, and one from nine days back,
            // outside it.
            router.WooCommerce.Shops[key].Orders.Add(WooOrder(first, DateTime.Today.AddHours(11), "SKU-" + tag, 3, 250));
            router.WooCommerce.Shops[key].Orders.Add(WooOrder(first + 1, DateTime.Today.AddDays(-9), "SKU-OLD", 1, 99));
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // created_at_min and created_at_max are both today, so only the 11:00 order falls
                // inside.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetWooCommercePendingOrderForProcess?pending_for=eMenu_MOB_Order"));
                // Single() on this shop's lines also shows the nine-day-old order was not pulled.
                JObject line = (JObject)pending.Single(o => (string)o["shop_name"] == shop);
                // Quantity 3, price 250 and a discount of 10 trace back to WooOrder: 750 − 740 =
                // 10.
                Assert.Equal(new object[] { first.ToString(), "SKU-" + tag, 3.0, 250.0, 10.0, "Ravi" },
                    new object[] { (string)line["WooCommerce_id"], (string)line["det_sku"], (double)line["det_fulfillable_quantity"], (double)line["det_price"], (double)line["det_total_discount"], (string)line["customer_first_name"] });

                // A shop whose secret is not the shop's gets nothing.
                router.WooCommerce.Shops[key].Secret = "changed";
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today)["ReturnCode"]);
            }
        }

        [Fact]
        public void Payments_go_to_HDFC_with_the_saved_corporate_user_and_come_back_with_their_UTR()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=HDFC_Payout",
                JToken.FromObject(JsonConvert.SerializeObject(new { cust_id = "C" + tag, user_name = "U" + tag, password = "P" + tag, scope = "PAYOUT", is_production = false })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Hdfc.Users["U" + tag] = "P" + tag;
            using (StandInServer hdfc = OutsideServices.Start(company, router, "hdfc_uat_url"))
            {
                // Of two payments, the one without the beneficiary's account is refused and the other made.
                JObject answer = JArray.Parse(company.CallOk("ABDataService", "HDFC_Payment_TransactionRequest", new JArray(
                    new JObject { ["transaction_id"] = "A" + tag, ["debit_account"] = "50200011112222", ["credit_account"] = "", ["payee_name"] = "Vendor A", ["ifsc_code"] = "SBIN0001234", ["amount"] = 900.0 },
                    new JObject { ["transaction_id"] = "B" + tag, ["debit_account"] = "50200011112222", ["credit_account"] = "3100044455", ["payee_name"] = "Vendor B", ["ifsc_code"] = "SBIN0001234", ["amount"] = 1200.0 }))).Cast<JObject>().Single();
                JObject made = router.Hdfc.Payments.Single();
                Assert.Equal(new object[] { "B" + tag, 1200.0 }, new object[] { (string)made["transaction_id"], (double)made["line"]["amount"] });
                Assert.Equal((string)made["utr_no"], (string)answer["utr_no"]);
                // The refusal names payment A's transaction id in the shared error_message.
                Assert.Contains("A" + tag + ": Beneficiary account number and IFSC are required", (string)answer["error_message"]);
            }
        }

        [Fact]
        public void Shop_orders_of_the_day_are_pulled_from_Shopify()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 0 })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // Ids start at 5,000,000,000, beyond the int range, so the host has to carry Shopify
            // ids as long values.
            long first = 5000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            // order_number is the id's last four digits. Each order has one line of 2 × 180.00
            // with a discount of 15.00.
            Func<long, DateTime, string, JObject> order = (id, at, sku) => new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = at.ToString("yyyy-MM-ddTHH:mm:ss"), ["email"] = "asha@example.com", ["phone"] = "9812345678", ["gateway"] = "manual",
                ["line_items"] = new JArray(new JObject { ["sku"] = sku, ["name"] = "Tea 500 g", ["quantity"] = 2, ["price"] = "180.00", ["total_discount"] = "15.00" }),
            };
            // One order at 09:00 today and one from four days back, which the one-day window must
            // leave out.
            store.Orders.Add(order(first, DateTime.Today.AddHours(9), "SKU-" + tag));
            store.Orders.Add(order(first + 1, DateTime.Today.AddDays(-4), "SKU-OLD"));
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                // Lists pending Shopify lines for orders with hosting_type=1. Today's order is
                // then found by its id.
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetShopifyPendingOrderForProcess?pending_for=Order&hosting_type=1"));
                JObject line = (JObject)pending.Single(o => (string)o["shopify_id"] == first.ToString());
                Assert.Equal(new object[] { shop, "SKU-" + tag, 2.0, 180.0, 15.0 },
                    new object[] { (string)line["shop_name"], (string)line["det_sku"], (double)line["det_fulfillable_quantity"], (double)line["det_price"], (double)line["det_total_discount"] });
                // The four-day-old order must not appear among the pending lines.
                Assert.DoesNotContain(pending, o => (string)o["shopify_id"] == (first + 1).ToString());

                // A store whose access token was withdrawn gives nothing.
                store.AccessToken = "withdrawn";
                // The refusal is read from Message instead of through CallOk, because the pull is
                // expected to fail.
                JObject refused = company.Call("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                Assert.Contains("Invalid API key or access token", (string)refused["Message"]);
            }
        }
    }
}
