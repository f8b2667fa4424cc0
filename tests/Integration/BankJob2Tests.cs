using System;
using System.IO;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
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
    /// More bank and payment jobs through the running host against their stand-ins: HSBC RTGS payments (with the client
    /// certificate the setup names), their status, the statement and a receipt notice; Cashfree payee lookup and
    /// withdrawal; PayTM and PhonePe payment links and QR codes for an invoice, paid by the customer and verified;
    /// consumer-finance delivery orders of Bajaj Finance and DMI Finance; vendor payment dues paid from a bank and the
    /// IFSC lookup.
    /// </summary>
    [Collection("Company")]
    public class BankJob2Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// Today's date in ISO form, as the endpoints' date fields take it; xunit builds a new
        /// instance for each test, so it is read per test.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public BankJob2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string Config(object value)
        {
            return JsonConvert.SerializeObject(JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Stores integration settings of kind type for an optional bank ledger id and user id,
        /// both empty by default. The body is a JSON string token whose text is the serialized
        /// settings, so the host receives JSON inside a string rather than an object.
        /// </summary>
        private void SaveConfig(string type, object value, string bank = "", string user = "")
        {
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=" + bank + "&user_id=" + user + "&IntType=" + type, JToken.FromObject(JsonConvert.SerializeObject(value)));
        }

        /// <summary>A client certificate with its key in a PKCS#12 file, as the bank issues it to the corporate.</summary>
        private static string ClientCertificate(string password)
        {
            // A fresh 2048-bit RSA pair; the certificate made from it is self-signed, with issuer
            // and subject the same name and the signature made with its own private key.
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();
            var certificate = new X509V3CertificateGenerator();
            // The tick count of the current time serves as the serial, so certificates made at
            // different instants differ.
            certificate.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            certificate.SetIssuerDN(new X509Name("CN=HSBC Client"));
            certificate.SetSubjectDN(new X509Name("CN=HSBC Client"));
            // Validity starts a day back, so the certificate already counts as valid even if the
            // reader's clock runs a little behind, and ends a year ahead.
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certificate.SetPublicKey(keys.Public);
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            // The private key is stored under the alias client with a chain of one certificate.
            store.SetKeyEntry("client", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private))) });
            // A new GUID names each file so repeated runs do not overwrite one another; the
            // returned path goes into the setup as cert_file_name, with the password as
            // key_string_password.
            string path = Path.Combine(Path.GetTempPath(), "hsbc-" + Guid.NewGuid().ToString("N") + ".pfx");
            using (FileStream file = File.Create(path))
                store.Save(file, password.ToCharArray(), new SecureRandom());
            return path;
        }

        /// <summary>The stand-ins at the port of the setting, answering whatever Host header the client names.</summary>
        private StandInServer AnyHost(StandInRouter router, string key)
        {
            // Only the port of the configured address is used; the plus sign binds every host name
            // on that port, which is how any Host header is answered.
            string url = "http://+:" + new Uri(OutsideServices.Setting(company, key)).Port;
            // Construction is retried while it throws, with five seconds between tries; after the
            // 60th retry the exception filter no longer matches and the failure reaches the test,
            // so the wait is capped at 300 seconds.
            for (int tries = 0; ; tries++)
            {
                try { return new StandInServer(router.Handle, url); }
                catch (Exception) when (tries < 60) { System.Threading.Thread.Sleep(5000); }
            }
        }

        [Fact]
        public void HSBC_RTGS_payment_status_statement_and_receipt_notice()
        {
            // The tag makes the login, secrets and beneficiary code unique to this run; the
            // account is 0021 followed by the tick count modulo 100000000, so earlier runs'
            // statement lines are not mixed in.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), account = "0021" + DateTime.Now.Ticks % 100000000;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Hsbc.Clients["HS" + tag] = new HsbcStandIn.Client { Secret = "pw" + tag, Key = "key" + tag };
            string setup = "?setup=" + Uri.EscapeDataString(JsonConvert.SerializeObject(new
            {
                login_id = "HS" + tag, password = "pw" + tag, key_string = "key" + tag, cert_file_name = ClientCertificate("cert" + tag), key_string_password = "cert" + tag, is_test_system = true,
            }));
            using (StandInServer hsbc = OutsideServices.Start(company, router, "hsbc_test_url"))
            {
                JObject payment = new JObject
                {
                    ["te_name"] = "Vendor payment", ["transaction_date"] = today, ["debit_account_id"] = account, ["amount"] = 250000.456, ["beneficiary_code"] = "V" + tag,
                    ["beneficiary_name"] = "Steel Traders", ["beneficiary_account_number"] = "", ["beneficiary_ifsc_code"] = "SBIN0001234", ["beneficiary_bank_name"] = "SBI",
                };
                // Without the beneficiary's account the bank takes nothing.
                JObject refused = company.Call("ABDataService", "HSBC_TransactionRequest" + setup, payment);
                // Payments staying empty shows that nothing was booked at the bank for the refused
                // request.
                Assert.Contains("Beneficiary account number and IFSC are required", (string)refused["Message"]);
                Assert.Empty(router.Hsbc.Payments);

                payment["beneficiary_account_number"] = "31000123456";
                // The payment's details sit under data in the host's answer; Single also proves
                // exactly one payment was booked across both calls.
                JObject sent = (JObject)JObject.Parse(company.CallOk("ABDataService", "HSBC_TransactionRequest" + setup, payment))["data"];
                JObject booked = router.Hsbc.Payments.Single();
                // The amount 250000.456 is expected at the bank as 250000.46, rounded to two
                // decimals, and the UTR the host reports must be the one the bank booked.
                Assert.Equal(new object[] { (string)booked["utr"], 250000.46 }, new object[] { (string)sent["utr"], (double)booked["amount"] });

                // Status is looked up by the transaction_reference the payment call returned, and
                // must be PROCESSED with the same UTR.
                JObject status = JObject.Parse(company.CallOk("ABDataService", "HSBC_TransactionStatus" + setup, new JObject { ["te_name"] = "Vendor payment", ["transaction_reference"] = sent["transaction_reference"] }));
                Assert.Equal(new[] { "PROCESSED", (string)sent["utr"] }, new[] { (string)status["status"], (string)status["data"]["utr"] });

                // Today's statement for the fresh account holds exactly one line: the debit of the
                // rounded amount, with the UTR somewhere in its narration.
                JObject statement = JObject.Parse(company.CallOk("ABDataService", "HSBC_GetStatement" + setup, new JObject { ["account_number"] = account, ["from_date"] = today, ["to_date"] = today }));
                JObject line = (JObject)((JArray)statement["data"]["transactions"]).Single();
                Assert.Equal(new object[] { "DR", 250000.46 }, new object[] { (string)line["debit_credit"], (double)line["amount"] });
                Assert.Contains((string)sent["utr"], (string)line["narration"]);

                // A wrong signing key is refused by the bank.
                string wrong = setup.Replace("key" + tag, "other" + tag);
                // Only the key_string value changes in the setup query; login and password stay
                // right, so the refusal comes from the request signature alone.
                Assert.Contains("Signature does not match", (string)company.Call("ABDataService", "HSBC_GetStatement" + wrong, new JObject { ["account_number"] = account })["Message"]);
            }

            // HSBC notifies a credit to the account: the receipt as the company books it.
            string credit = JsonConvert.SerializeObject(new
            {
                transaction = new { amount = "4800.50", utr = "HSBCN" + tag, value_date = today, account_number = account, remitter_name = "Asha Stores", remitter_ifsc = "HDFC0000123" },
            });
            JObject receipt = JObject.Parse(company.CallOk("ABDataService", "HSBC_PaymentReceipt?srcSysId=HSBCNET&subscriptionId=S1&custRelId=PC" + tag + "&eventCat=CREDIT&eventId=E1&eventParam=" + Uri.EscapeDataString(credit)));
            Assert.Equal(new object[] { "HSBCN" + tag, 4800.5, "Asha Stores" }, new object[] { (string)receipt["utr_no"], (double)receipt["amount"], (string)receipt["remitter_name"] });
            // A notice with its credits in a list is not read: the bank is told so, not that it was taken.
            string listed = JsonConvert.SerializeObject(new { transaction = new[] { new { amount = "4800.50", utr = "HSBCL" + tag } } });
            // The same notice with transaction as an array instead of an object, under a new event
            // id, must yield the Error return code.
            Assert.Equal(APIReturnCode.Error, (APIReturnCode)(int)company.Call("ABDataService", "HSBC_PaymentReceipt?srcSysId=HSBCNET&subscriptionId=S1&custRelId=PC" + tag + "&eventCat=CREDIT&eventId=E2&eventParam=" + Uri.EscapeDataString(listed))["ReturnCode"]);
        }

        /// <summary>The bank's certificate and the corporate's key files where the host reads them, the keys given to the stand-in.</summary>
        private void IciciKeys(StandInRouter router)
        {
            // The folder is ServiceSupport/Configuration under the parent of the host executable's
            // directory: for an executable in bin, it sits beside bin.
            StandIns.IciciKeys.Give(router.Icici, Path.Combine(Directory.GetParent(Path.GetDirectoryName(company.Host.Exe)).FullName, "ServiceSupport", "Configuration"));
        }

        [Fact]
        public void ICICI_user_is_registered_pays_with_an_OTP_reads_the_balance_and_is_deregistered()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), account = "0009" + DateTime.Now.Ticks % 100000000, bank = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "ICICI OD " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "IO" + tag }, ["bank_acct_no"] = account,
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            IciciKeys(router);
            string otp = null;
            router.Icici.Notify = text => otp = text.Substring(text.LastIndexOf(' ') + 1);
            // An opening credit of 100000 on the account; after the 1500 payment the balance check
            // expects 98500.
            router.Icici.Entries.Add(new IciciStandIn.Entry { Account = account, Date = DateTime.Today, Amount = 100000, Type = "CR", TransactionId = "S0", Remarks = "Opening" });
            JObject user = new JObject { ["corp_id"] = "CORP" + tag, ["user_id"] = "USER1", ["urn"] = "URN" + tag };
            using (StandInServer icici = OutsideServices.Start(company, router, "icici_cib_url"))
            {
                company.CallOk("ABDataService", "ICICI_Payment_RegistrationRequest", user);
                // Registrations are keyed by corporate id and user id joined with a bar, and hold
                // the URN that was sent.
                Assert.Equal("URN" + tag, router.Icici.Registrations["CORP" + tag + "|USER1"]);
                Assert.Contains("Account Registered", (string)company.Call("ABDataService", "ICICI_Payment_RegistrationStatus", user)["Message"]);

                // A payment with the OTP the bank sent to the user's phone; a wrong OTP is refused.
                JObject payment = new JObject
                {
                    ["corp_id"] = "CORP" + tag, ["user_id"] = "USER1", ["urn"] = "URN" + tag, ["transaction_id"] = Guid.NewGuid().ToString(), ["debit_account"] = account,
                    ["credit_account"] = "50100222333", ["ifsc_code"] = "HDFC0000123", ["payee_name"] = "Steel Traders", ["amount"] = 1500.0, ["txn_type"] = "RTG",
                };
                company.CallOk("ABDataService", "ICICI_Payment_CreateOTPTransactionRequest", payment);
                Assert.Equal(6, otp.Length);
                // The wrong OTP can never equal the real one: 222222 when the bank sent 111111,
                // otherwise 111111.
                payment["bank_otp"] = otp == "111111" ? "222222" : "111111";
                // Transaction requests take an array of payments and answer with an array of
                // results, one of each here.
                JObject refused = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionRequest", new JArray(payment))).Cast<JObject>().Single();
                Assert.Contains("Invalid OTP", (string)refused["error_message"]);
                payment["bank_otp"] = otp;
                JObject paid = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionRequest", new JArray(payment))).Cast<JObject>().Single();
                Assert.Equal(router.Icici.Entries.Last().Utr, (string)paid["utr_no"]);

                // The balance of the bank ledger's account, the payment taken off.
                Assert.Equal("Effective Balance :98500", company.Call("ABDataService", "ICICI_GetAccountBalance", new JObject { ["corp_id"] = "CORP" + tag, ["user_id"] = "USER1", ["urn"] = "URN" + tag, ["bank_acct_no"] = bank })["Message"].ToString());

                // After deregistration the status call reports the user as not registered.
                company.CallOk("ABDataService", "ICICI_Payment_DeRegistration", user);
                Assert.Contains("not registered", (string)company.Call("ABDataService", "ICICI_Payment_RegistrationStatus", user)["Message"]);
            }

            // The bank's calls that are only noted, and a new account request without a phone number refused.
            Assert.Equal((int)APIReturnCode.Success, (int)company.Call("ABUtilityService", "ICICICallback?info=" + Uri.EscapeDataString("{\"status\":\"ok\"}"))["ReturnCode"]);
            Assert.Equal((int)APIReturnCode.Success, (int)company.Call("ABUtilityService", "ICICINewAccountRequest?cellNo=9812345678&zipcode=411001")["ReturnCode"]);
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABUtilityService", "ICICINewAccountRequest?cellNo=&zipcode=411001")["ReturnCode"]);
        }

        [Fact]
        public void Deposits_ICICI_and_Axis_notify_are_booked_once_in_the_LANRERIA_books()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            IciciKeys(router);
            // The books service accepts the user name and password held in the company's settings.
            router.Lanreria.Users[OutsideServices.Setting(company, "lanreria_user_name")] = OutsideServices.Setting(company, "lanreria_password");
            // Each credit n has amount 1000n + 0.5 and ids ending in n: credit(1) is 1000.50 with
            // UTR N followed by the tag and 1.
            Func<int, IciciStandIn.Entry> credit = n => new IciciStandIn.Entry
            {
                Account = "CALV" + tag, Date = DateTime.Today, Amount = 1000 * n + 0.5, Utr = "N" + tag + n, TransactionId = "T" + tag + n, Remarks = "Bill " + n,
            };
            // The expected acknowledgements come from the host's own ICICI helper, so the test
            // compares the exact encrypted replies for an accepted and a duplicate notice.
            string ok = global::Integration.BankIntegration.ICICI.Deposite_ReturnOK().encryptedData, duplicate = global::Integration.BankIntegration.ICICI.Deposite_ReturnDuplicate().encryptedData;
            using (StandInServer lanreria = OutsideServices.Start(company, router, "lanreria_service_url"))
            {
                // Deposit builds the encrypted notice a bank would post, from the entry, payer
                // name, payer account and IFSC.
                JObject first = router.Icici.Deposit(credit(1), "Asha Stores", "50100999", "HDFC0000123");
                Assert.Equal(ok, (string)company.Send("ABDataService", "ICICI_Deposite_Callback", first, null)["encryptedData"]);
                JObject booked = router.Lanreria.Receipts.Single();
                // The booked receipt carries the amount with two decimals and the payment date as
                // dd-MM-yyyy.
                Assert.Equal(new[] { "N" + tag + "1", "1000.50", "Asha Stores", DateTime.Today.ToString("dd-MM-yyyy") },
                    new[] { (string)booked["UTR"], (string)booked["Amount"], (string)booked["PayerName"], (string)booked["PayerPaymentDate"] });

                // The same notice again is a duplicate UTR, booked once.
                Assert.Equal(duplicate, (string)company.Send("ABDataService", "ICICI_Deposite_Callback", first, null)["encryptedData"]);
                Assert.Single(router.Lanreria.Receipts);

                // The second deposit endpoint gets a notice built with the extra argument 2, and
                // the Axis endpoint one from the same builder; both must be acknowledged as
                // accepted.
                Assert.Equal(ok, (string)company.Send("ABDataService", "ICICI_Deposite_Callback2", router.Icici.Deposit(credit(2), "Ravi K", "3100055", "SBIN0001234", 2), null)["encryptedData"]);
                Assert.Equal(ok, (string)company.Send("ABDataService", "Axis_Deposite_Callback", router.Icici.Deposit(credit(3), "Meena Rao", "9100077", "UTIB0000456"), null)["encryptedData"]);
                // Receipts keep their arrival order: index 1 is credit 2, checked by payer name,
                // and index 2 is credit 3, checked by payer account.
                Assert.Equal(new[] { "N" + tag + "2", "Ravi K", "N" + tag + "3", "9100077" },
                    new[] { (string)router.Lanreria.Receipts[1]["UTR"], (string)router.Lanreria.Receipts[1]["PayerName"], (string)router.Lanreria.Receipts[2]["UTR"], (string)router.Lanreria.Receipts[2]["PayerAccNumber"] });
            }
        }

        [Fact]
        public void ICICI_InstaOD_offer_its_link_and_the_application_address()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), bank = Guid.NewGuid().ToString();
            // Settings are saved for the bank ledger id; their status is not yet Success, which
            // the next calls depend on.
            SaveConfig("ICICI_InstaOD", new { corp_id = "CORP" + tag, urn = "URN" + tag }, bank);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            IciciKeys(router);
            router.Icici.Offers["9800012345"] = 500000;
            using (StandInServer icici = OutsideServices.Start(company, router, "icici_instaod_url"))
            {
                // Not until the bank has confirmed the setup.
                Assert.Equal("Bank not Register for Auto Payment", (string)company.Call("ABDataService", "ICICI_InstaOD_FetchOffer", new JObject { ["bank_id"] = "", ["user_id"] = "", ["mobile_no"] = "9800012345" })["Message"]);
                // Setting status Success for the same bank and integration type lets the offer
                // lookup through.
                company.CallOk("ABConfigurationService", "Update_Integration_ConfigStatus?bank_id=" + bank + "&user_id=&IntType=ICICI_InstaOD&status=Success");
                JObject offer = JObject.Parse(company.CallOk("ABDataService", "ICICI_InstaOD_FetchOffer", new JObject { ["bank_id"] = "", ["user_id"] = "", ["mobile_no"] = "9800012345" }));
                Assert.Equal(new object[] { true, "URN" + tag, 500000.0 }, new object[] { (bool)offer["success"], (string)offer["URN"], (double)offer["sanctionLimit"] });
                // An unknown number still returns success from the host, with the bank's
                // errorMessage inside the answer.
                Assert.Equal("No offer for this customer", (string)JObject.Parse(company.CallOk("ABDataService", "ICICI_InstaOD_FetchOffer", new JObject { ["bank_id"] = "", ["user_id"] = "", ["mobile_no"] = "9800099999" }))["errorMessage"]);

                Assert.StartsWith("http://127.0.0.1/instaod/offer/", (string)JObject.Parse(company.CallOk("ABDataService", "ICICI_InstaOD_FetchOfferLink?account_no=000905551234"))["link"]);
                JObject apply = JObject.Parse(company.CallOk("ABDataService", "ICICI_InstaOD_RedirectToPlatform", new JObject
                {
                    ["name"] = "Asha Stores", ["email"] = "asha@example.com", ["mobile_no"] = "9800012345", ["source_flag"] = "Y", ["constitution"] = (int)global::Integration.ABConstitution.Partnership,
                }));
                Assert.EndsWith("&c=E2", (string)apply["redirectURL"]);
                // The bank refusing the request (an error status) is an error, not the bank's answer.
                router.Icici.BankKey = null;
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "ICICI_InstaOD_RedirectToPlatform", new JObject { ["name"] = "Asha Stores", ["mobile_no"] = "9800012345", ["constitution"] = (int)global::Integration.ABConstitution.PrivateLtd })["ReturnCode"]);
            }
        }

        [Fact]
        public void HDFC_gateway_request_is_encrypted_and_an_order_status_read_back()
        {
            // A working key whose encrypted form keeps in the query as it is (Mono's query reading drops a value's '=' and
            // takes '+' as a space).
            string tag = Guid.NewGuid().ToString("N").Substring(0, 20);
            // Each try takes 20 hex characters of a new GUID and encrypts the working key again.
            while (ABConvert.EncryptWebRequest("WK" + tag).IndexOfAny(new[] { '+', '=' }) >= 0)
                tag = Guid.NewGuid().ToString("N").Substring(0, 20);
            // merchant_id is 7 followed by the tag's first four characters; the order id is O
            // followed by the tag.
            string data = "merchant_id=7" + tag.Substring(0, 4) + "&order_id=O" + tag + "&amount=499.00&currency=INR";
            // Key and data both go in encrypted by ABConvert.EncryptWebRequest; IDValue is the
            // data encrypted again under the plain working key, which CCACrypto.Decrypt with that
            // key turns back into the same query string.
            JObject encrypted = company.Call("ABDataService", "GetHDFCPaymentGatewayEncryption?key=" + Uri.EscapeDataString(ABConvert.EncryptWebRequest("WK" + tag)), JToken.FromObject(ABConvert.EncryptWebRequest(data)));
            Assert.Equal(data, new CCA.Util.CCACrypto().Decrypt((string)encrypted["IDValue"], "WK" + tag));

            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Ccavenue.WorkingKeys["ACCESS_CODE_PLACEHOLDER"] = "WORKING_KEY_PLACEHOLDER";
            router.Ccavenue.Orders["O" + tag] = new JObject { ["reference_no"] = "1100" + tag, ["amount"] = 499.0, ["status"] = "Successful" };
            using (StandInServer ccavenue = OutsideServices.Start(company, router, "ccavenue_url"))
            {
                // refno is empty; the status is found by order id alone.
                JObject status = JObject.Parse(company.CallOk("ABDataService", "HDFCPaymentResponse?orderID=O" + tag + "&refno="));
                Assert.Equal(new object[] { "Successful", 499.0, "1100" + tag }, new object[] { (string)status["order_status"], (double)status["order_amt"], (string)status["reference_no"] });
                Assert.Equal("Error", company.CallOk("ABDataService", "HDFCPaymentResponse?orderID=X" + tag + "&refno="));
            }
        }

        [Fact]
        public void Cashfree_payee_is_found_by_account_and_money_withdrawn_to_the_own_bank()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), client = "CF" + tag;
            SaveConfig("CashFree", new { client_id = client, client_secret = "secret" + tag });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // A balance of 5000: withdrawing 1200 leaves 3800, and 9000 then exceeds what is left.
            router.Cashfree.Accounts[client] = new CashfreeStandIn.Account { Secret = "secret" + tag, Balance = 5000 };
            using (StandInServer cashfree = OutsideServices.Start(company, router, "cashfree_production_url"))
            {
                company.CallOk("ABDataService", "CashFree_AddBeneficiery", new JObject { ["beneId"] = "V" + tag, ["name"] = "Vendor " + tag, ["email"] = "v@example.com", ["phone"] = "9812345678", ["bankAccount"] = "50100777", ["ifsc"] = "HDFC0000123", ["address1"] = "1 Mill Road, Pune – 411001" });
                Assert.Equal("1 Mill Road, Pune – 411001", (string)router.Cashfree.Accounts[client].Beneficiaries["V" + tag]["address1"]);
                // Lookup by account and IFSC returns the beneficiary id as the plain message; a
                // different account number finds none.
                Assert.Equal("V" + tag, company.CallOk("ABDataService", "CashFree_GetBeneficieryID?bankAccount=50100777&ifsc=HDFC0000123"));
                Assert.Contains("Beneficiary does not exist", (string)company.Call("ABDataService", "CashFree_GetBeneficieryID?bankAccount=50100778&ifsc=HDFC0000123")["Message"]);

                company.CallOk("ABDataService", "CashFree_SelfWithdrawl?withdrawalId=W" + tag + "&amount=1200&remarks=To%20current%20account");
                // The balance comes back as text with two decimals.
                Assert.Equal("3800.00", company.CallOk("ABDataService", "CashFree_GetBalance"));
                Assert.Contains("Not enough available balance", (string)company.Call("ABDataService", "CashFree_SelfWithdrawl?withdrawalId=X" + tag + "&amount=9000&remarks=All")["Message"]);
            }
        }

        [Fact]
        public void PayTM_link_and_QR_code_of_an_invoice_are_paid_and_verified()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), mid = "MID" + tag, bank = Guid.NewGuid().ToString();
            // A bank ledger stands for the wallet; its id goes into the settings as bank_id, and
            // the settlement receipt later posts to it.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "PayTM Wallet " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "PT" + tag },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            SaveConfig("PayTM", new { merchant_id = mid, merchant_key = "mkey" + tag, bank_id = bank });
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "buyer@example.com", "9812345678");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Paytm.Merchants[mid] = new PaytmStandIn.Merchant { Key = "mkey" + tag };
            using (StandInServer paytm = OutsideServices.Start(company, router, "paytm_production_url"))
            {
                JObject link = (JObject)JObject.Parse(company.CallOk("ABDataService", "GeneratePayTMLink", new JObject
                {
                    ["bill_id"] = invoice[0], ["customer_id"] = "", ["amount"] = 11200.0, ["vtype"] = (int)AbMenuMaster.SalesInvoice,
                }))["body"];
                Assert.Equal(11200.0, (double)router.Paytm.Merchants[mid].Payables[(string)link["linkId"]]["amount"]);

                // Not paid yet: nothing to verify.
                string verify = "VerifyPayTMPayment?payment_link=PayTM&bill_id=" + invoice[0] + "&verify_for_link_payment=true";
                Assert.Contains("No transaction found", (string)company.Call("ABDataService", verify)["Message"]);
                // A declined payment is listed as a failed transaction: still not paid.
                router.Paytm.Decline((string)link["linkId"]);
                Assert.Contains("Not Completed", (string)company.Call("ABDataService", verify)["Message"]);
                // Pay returns the transaction id, which the verify call must report as auth_code.
                string txn = router.Paytm.Pay((string)link["linkId"]);
                JObject paid = JObject.Parse(company.CallOk("ABDataService", verify));
                Assert.Equal(new object[] { txn, 11200.0 }, new object[] { (string)paid["auth_code"], (double)paid["amount"] });

                // PayTM calls back with the payment: the invoice is settled by a receipt into the wallet's bank ledger.
                JObject settled = company.Send("ABDataService", "PayTMLinkGenerationCallback", new JObject
                {
                    ["ORDERID"] = invoice[0], ["MID"] = mid, ["TXNID"] = txn, ["TXNAMOUNT"] = "11200.00", ["STATUS"] = "TXN_SUCCESS",
                    ["LINKNOTES"] = (string)router.Paytm.Merchants[mid].Payables[(string)link["linkId"]]["notes"],
                }, null);
                Assert.True((int)settled["ReturnCode"] == (int)APIReturnCode.Success, settled.ToString());
                // Debit rows (debit_credit 0) count plus and the rest minus, so the 11200 billed
                // less the 11200 received nets to zero.
                Assert.Equal("0.000000", company.Scalar("select sum(case when debit_credit = 0 then amount else -amount end) from et_bill_outstanding where bill_id = '" + invoice[0] + "'"));
                // Debits on this test's own wallet ledger total the single receipt of 11200.
                Assert.Equal("11200.000000", company.Scalar("select sum(amount) from et_transaction_master where gl_id = '" + bank + "' and debit_credit = 0"));

                // A QR code for a counter sale, paid by UPI.
                string order = Guid.NewGuid().ToString();
                // A QR code for an order id that has no invoice, for 640.
                JObject qr = JObject.Parse(company.CallOk("ABDataService", "GeneratePayTMQRCode", new JObject { ["bill_id"] = order, ["amount"] = 640.0, ["customer_id"] = "", ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["displayName"] = "Counter 1" }));
                // The QR payload carries am with two decimals followed by tr with the order id.
                Assert.Contains("am=640.00&tr=" + order, (string)qr["qrData"]);
                string scan = "VerifyPayTMPayment?payment_link=QR_Code&bill_id=" + order + "&verify_for_link_payment=false";
                Assert.Contains("not complete", (string)company.Call("ABDataService", scan)["Message"]);
                string upi = router.Paytm.Pay(order);
                Assert.Equal(upi, (string)JObject.Parse(company.CallOk("ABDataService", scan))["auth_code"]);

                // The statistics expect one paid link of 11200 and one paid QR code of 640.
                JObject stats = JObject.Parse(company.CallOk("ABDataService", "GetPayTMStastics"));
                Assert.Equal(new object[] { 1, 11200.0, 1, 1, 640.0, 1 }, new object[] { (int)stats["LinkGenerated_Count"], (double)stats["LinkGenerated_Amount"], (int)stats["LinkPaid_Count"],
                    (int)stats["QRCodeGenerated_Count"], (double)stats["QRCodePaid_Amount"], (int)stats["QRCodePaid_Count"] });
            }
        }

        [Fact]
        public void PhonePe_collect_request_and_QR_code_are_paid_and_verified()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            SaveConfig("PhonePe", new { store_id = "ST" + tag, terminal_id = "T1" });
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "buyer@example.com", "9876500011");
            // customer is the invoice's party, whose mobile 9876500011 the collect request must
            // use.
            string customer = company.Scalar("select party_id from tr_invoice where id = '" + invoice[0] + "'");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.PhonePe.Keys[global::Integration.PhonePeIntegration.m_merchantId] = global::Integration.PhonePeIntegration.m_merchantKey;
            using (StandInServer phonepe = OutsideServices.Start(company, router, "phonepe_url"))
            {
                // Without a customer there is no mobile number to send the request to.
                Assert.Contains("mobile number is required", (string)company.Call("ABDataService", "GeneratePhonePeLink?vtype=SalesInvoice&customer_id=",
                    new JObject { ["transaction_id"] = Guid.NewGuid().ToString(), ["amount"] = 100.0 })["Message"]);

                company.CallOk("ABDataService", "GeneratePhonePeLink?vtype=SalesInvoice&customer_id=" + customer, new JObject { ["transaction_id"] = invoice[0], ["amount"] = 11200.0 });
                Assert.Equal("9876500011", (string)router.PhonePe.Transactions[invoice[0]]["mobile"]);
                string verify = "VerifyPayTMPayment?payment_link=PhonePe&bill_id=" + invoice[0] + "&verify_for_link_payment=true";
                Assert.Contains("Payment is pending", (string)company.Call("ABDataService", verify)["Message"]);
                router.PhonePe.Pay(invoice[0]);
                JObject paid = JObject.Parse(company.CallOk("ABDataService", verify));
                Assert.Equal(new object[] { (string)router.PhonePe.Transactions[invoice[0]]["providerReferenceId"], 11200.0 }, new object[] { (string)paid["auth_code"], (double)paid["amount"] });

                string order = Guid.NewGuid().ToString();
                JObject qr = JObject.Parse(company.CallOk("ABDataService", "GeneratePhonePeQRCode?vtype=SalesInvoice&customer_id=" + customer, new JObject { ["transaction_id"] = order, ["amount"] = 350.0 }));
                Assert.Equal((string)router.PhonePe.Transactions[order]["qrString"], (string)qr["qrString"]);
            }
        }

        [Fact]
        public void Consumer_finance_delivery_orders_come_from_Bajaj_and_DMI()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // A lender client with its secret and subscription key, which the request body must
            // match.
            router.ConsumerFinance.BajajClients["BF" + tag] = new[] { "sec" + tag, "sub" + tag };
            // Price 60000, down payment 12000, fee 999 and 12 months give the expected order
            // figures.
            router.ConsumerFinance.BajajDeals["D" + tag] = new ConsumerFinanceStandIn.Deal { Customer = "Meena Rao", Mobile = "9800011122", Model = "TV55", Serial = "SN1", Partner = "P" + tag, Price = 60000, DownPayment = 12000, ProcessingFee = 999, Tenure = 12 };
            router.ConsumerFinance.DmiPartners["P" + tag] = "api" + tag;
            // The second lender's order: price 18000, down payment 3000, fee 500, dealer margin
            // 200, 6 months.
            router.ConsumerFinance.DmiOrders["DO" + tag] = new ConsumerFinanceStandIn.Deal { Customer = "Ravi K", Model = "A15", Serial = "IMEI1", Partner = "P" + tag, Price = 18000, DownPayment = 3000, ProcessingFee = 500, DealerMargin = 200, Tenure = 6 };
            // The lender's token service is called with its own name as the Host header: the stand-in answers any host.
            using (StandInServer lenders = AnyHost(router, "bajaj_auth_url"))
            {
                JObject bajaj = new JObject { ["client_id"] = "BF" + tag, ["client_secret"] = "sec" + tag, ["ocp_apim_subs_key"] = "sub" + tag, ["partner_code"] = "P" + tag };
                JObject order = JObject.Parse(company.CallOk("ABDataService", "GetDORequest?deal_id=D" + tag, bajaj));
                // Net loan 48000 = 60000 - 12000; net disbursement 47001 = 48000 - 999; EMI
                // 4000.00 = 48000 over 12 months.
                Assert.Equal(new object[] { "Meena Rao", 48000.0, 47001.0, "4000.00" }, new object[] { (string)order["CustomerName"], (double)order["NetLoanAmount"], (double)order["NetDisbursement"], (string)order["ProductEMI"] });
                // An unknown deal id is refused with the no-DO message.
                Assert.Contains("No DO found", (string)company.Call("ABDataService", "GetDORequest?deal_id=X" + tag, bajaj)["Message"]);

                JObject dmi = new JObject { ["api_key"] = "api" + tag, ["partner_name"] = "P" + tag, ["is_production"] = true };
                JObject loan = JObject.Parse(company.CallOk("ABDataService", "GetDMIFinanceDORequest?do_no=DO" + tag, dmi));
                // Loan 15000 = 18000 - 3000; EMI 2500 = 15000 over 6; net 14300 = 15000 - 500 -
                // 200.
                Assert.Equal(new object[] { 15000.0, 2500.0, 14300.0, "IMEI1" }, new object[] { (double)loan["LoanAmount"], (double)loan["AmountPerEMI"], (double)loan["NetAmountToBeDisbursed"], (string)loan["IMEI"] });
                dmi["api_key"] = "wrong";
                // A wrong api key makes the lookup fail.
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "GetDMIFinanceDORequest?do_no=DO" + tag, dmi)["ReturnCode"]);
            }
        }

        [Fact]
        public void Vendor_dues_are_paid_from_the_bank_and_the_IFSC_is_looked_up()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), vendor = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString(), bill = Guid.NewGuid().ToString();
            // The default location, the 18% tax code and the NOS unit are read from the company's
            // masters.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), bank = Guid.NewGuid().ToString();
            string tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Current " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "CA" + tag }, ["bank_acct_no"] = "0099" + tag,
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The vendor's account and IFSC are what the pending bank payment must carry.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JObject.FromObject(new AbIPartyMaster
            {
                id = vendor, name = "Supplier " + tag, shipping_address_same = true, bank_account_no = "3100" + tag.GetHashCode().ToString("X8"), bank_rtgs_no = "SBIN0001234",
                billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") },
            }));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Freight " + tag, stock_unit_id = unit,
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // A purchase invoice of 1000 taxable plus 180 tax, a bill value of 1180.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", new JObject
            {
                ["id"] = bill, ["vdate"] = today, ["party"] = new JObject { ["id"] = vendor }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = 1.0, ["rate"] = 1000.0, ["amount"] = 1000.0, ["taxable"] = 1000.0, ["item"] = new JObject { ["id"] = item },
                    ["unit"] = new JObject { ["id"] = unit }, ["tax"] = new JObject { ["id"] = tax },
                    ["warehouse"] = new JObject { ["id"] = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") },
                    ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase'") },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1000.0, ["tax_amount_total"] = 180.0, ["bill_value"] = 1180.0, ["bill_amount"] = 1180.0 },
            });

            // Dues of this vendor only, as of today with no branch: the one bill, owing 1180.
            JObject due = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetPaymentDunes?as_on=" + today + "&party_ids=" + vendor + "&branch_id=")).Single();
            Assert.Equal(new object[] { bill, 1180.0 }, new object[] { (string)due["bill_id"], (double)due["outstanding_lc"] });

            // Settled now in part, from the bank: a payment waiting to go to the bank with the vendor's account.
            company.CallOk("ABDataService", "SavePaymentDunes?location_id=" + location + "&bank_id=" + bank, new JArray(new JObject
            {
                ["party"] = new JObject { ["id"] = vendor }, ["bill_id"] = bill, ["bill_no"] = (string)due["bill_no"], ["bill_date"] = today, ["settle_now"] = 700.0, ["cheque_no"] = "",
            }));
            // The payment waits with status NONE: 700 to the vendor's IFSC, debited from the bank
            // ledger's account number.
            JObject pending = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetPaymentsPendingForInitiation?bank_id=" + bank + "&payment_status=NONE")).Single();
            Assert.Equal(new object[] { 700.0, "SBIN0001234", "0099" + tag }, new object[] { (double)pending["amount"], (string)pending["ifsc_code"], (string)pending["debit_account"] });
            due = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetPaymentDunes?as_on=" + today + "&party_ids=" + vendor + "&branch_id=")).Single();
            // 1180 - 700 leaves 480 due.
            Assert.Equal(480.0, (double)due["outstanding_lc"]);

            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Ifsc.Branches["SBIN0001234"] = new JObject { ["BRANCH"] = "Camp Pune", ["CITY"] = "Pune", ["STATE"] = "Maharashtra", ["MICR"] = "411002003" };
            using (StandInServer ifsc = OutsideServices.Start(company, router, "razorpay_ifsc_url"))
            {
                JObject branch = JObject.Parse(company.CallOk("ABDataService", "GetIFSCDetail?ifsc_code=SBIN0001234"));
                Assert.Equal(new[] { "State Bank of India", "Camp Pune", "Pune" }, new[] { (string)branch["BANK"], (string)branch["BRANCH"], (string)branch["CITY"] });
                Assert.Equal("Not Found", (string)company.Call("ABDataService", "GetIFSCDetail?ifsc_code=SBIN0009999")["Message"]);
            }
        }
    }
}
