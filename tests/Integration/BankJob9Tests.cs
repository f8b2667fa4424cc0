using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Bank jobs through the running host against the bank's stand-in, from where BankJobTests stops: the ICICI
    /// statement of the account a vendor was paid from, saved for the branch and offered for reconciliation beside
    /// the payment's book entry, and matched to it; a PhonePe payment verified with PhonePe's own reference, which the
    /// server keeps and answers again without asking PhonePe; a customer's receipt into the bank is not offered as a
    /// payment to send.
    /// </summary>
    [Collection("Company")]
    public class BankJob9Tests
    {
        /// <summary>
        /// Shared by every test in the "Company" collection, so data saved here stays in one
        /// company across tests.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Used as the voucher date and as both ends of every date window. xUnit builds a new
        /// instance for each test, so each test takes the date once, when it starts.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public BankJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void ICICI_statement_is_offered_for_reconciliation_in_its_branch_and_matched_to_the_payment()
        {
            // The account is "0002" followed by the low eight digits of the tick count, without
            // padding. For example, ticks ending in 00012345 give "000212345". The length can
            // vary, but each run gets a fresh account.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), account = "0002" + DateTime.Now.Ticks % 100000000;
            string bank = Guid.NewGuid().ToString(), vendor = Guid.NewGuid().ToString(), payment = Guid.NewGuid().ToString();
            // The default location does two jobs: it is the payment's location, and it is the
            // branch the statement is saved for and reconciled in. The book entry and the
            // statement line meet only because both use this id.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The bank ledger carries the account number, which is then read back as the
            // statement's bank_acct_no.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "ICICI Collections " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "IS" + tag }, ["bank_acct_no"] = account,
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=" + bank + "&user_id=&IntType=ICICI_Payment",
                JToken.FromObject(JsonConvert.SerializeObject(new { corp_id = "CORP" + tag, urn = "URN" + tag })));
            // The vendor's bank account and IFSC are what make the payment sendable to the bank.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JObject.FromObject(new AbIPartyMaster
            {
                id = vendor, name = "Dye Works " + tag, shipping_address_same = true, bank_account_no = "32145698701", bank_rtgs_no = "SBIN0004567",
                billing_address = new ABAddressInfo { address = "4 Ring Road", pin = "395003", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '24' limit 1") },
            }));
            // A payment of 7340.5 from the new bank ledger, with no bill lines, is the one payment
            // pending for this bank.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = payment, ["vdate"] = today, ["party"] = new JObject { ["id"] = vendor }, ["cash_bank"] = new JObject { ["id"] = bank }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 7340.5, ["payment_detail"] = new JArray(),
            });

            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The configuration folder is ServiceSupport\Configuration under the parent of the
            // host executable's folder.
            StandIns.IciciKeys.Give(router.Icici, Path.Combine(Directory.GetParent(Path.GetDirectoryName(company.Host.Exe)).FullName, "ServiceSupport", "Configuration"));
            using (StandInServer icici = OutsideServices.Start(company, router, "icici_cib_url"))
            {
                // Single() fails if the new bank has anything other than exactly one payment
                // pending.
                JObject sent = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetPaymentsPendingForInitiation?bank_id=" + bank + "&payment_status=NONE")).Single();
                sent["corp_id"] = "CORP" + tag; sent["urn"] = "URN" + tag; sent["user_id"] = "USER9"; sent["bank_otp"] = "";
                // The UTR comes back on the single result and is looked for later in the statement
                // line's remark.
                string utr = (string)JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_TransactionRequest", new JArray(sent))).Single()["utr_no"];
                JArray lines = JArray.Parse(company.CallOk("ABDataService", "ICICI_Payment_GetStatement", new JObject
                {
                    ["corp_id"] = "CORP" + tag, ["urn"] = "URN" + tag, ["user_id"] = "USER9", ["bank_acct_no"] = account, ["from_date"] = today, ["to_date"] = today,
                }));

                // The bank's lines name no branch: they are kept for the branch the statement is saved for.
                company.CallOk("ABDataService", "SaveBankStatement?bank_id=" + bank + "&branch_id=" + location, lines);
                // The query ends in "pending_type=" so the same text serves twice: with "1" it
                // lists what is still unmatched, and with "0" what has been matched.
                string reco = "GetBankReconciliationWithStatement?bank_gl_id=" + bank + "&branch_id=" + location + "&from_date=" + today + "&to_date=" + today + "&pending_type=";
                // Call is used instead of CallOk because the answer carries two tables: the book
                // entries in the usual data, and the statement lines in JsonDataTableExtn.
                JObject pending = company.Call("ABDataService", reco + "1");
                JToken book = JArray.Parse(CompanyFixture.Ok(pending)).Single(), line = JArray.Parse((string)pending["JsonDataTableExtn"]).Single();
                // One movement, seen from two sides: the payment credits the bank ledger in the
                // books and shows as a debit of the same 7340.5 on the bank's statement.
                Assert.Equal(new object[] { 7340.5, 7340.5 }, new object[] { (double)book["credit"], (double)line["debit"] });
                Assert.Contains(utr, (string)line["remark"]);

                // Pairs the statement line's id with the book entry's id.
                company.CallOk("ABDataService", "SaveBankReconciliationByStatement", new JArray(new JObject { ["bank_statement_id"] = line["id"], ["trans_id"] = book["id"] }));
                // After matching, the pending_type 0 list holds exactly one line, and its
                // trans_master_id is the book entry's id.
                Assert.Equal((string)book["id"], (string)JArray.Parse((string)company.Call("ABDataService", reco + "0")["JsonDataTableExtn"]).Single()["trans_master_id"]);
            }
        }

        [Fact]
        public void Payments_pending_for_the_bank_leave_out_a_customers_receipt_into_it()
        {
            // This bank ledger has no account number; only the voucher kinds matter here.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), bank = Guid.NewGuid().ToString(), payment = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "ICICI Current " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "IC" + tag },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // Builds a payment or receipt voucher for today on the new bank. The party is made
            // through JobDocuments.Party with the given kind, a tagged name, "" and "27". The
            // location is an empty object.
            Func<string, string, string, double, JObject> voucher = (id, kind, name, amount) => new JObject
            {
                ["id"] = id, ["vdate"] = today, ["party"] = new JObject { ["id"] = JobDocuments.Party(company, kind, name + " " + tag, "", "27") }, ["cash_bank"] = new JObject { ["id"] = bank },
                ["location"] = new JObject(), ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = amount, ["payment_detail"] = new JArray(),
            };
            // A customer's receipt of 730 into the same bank comes first, so it exists when the
            // pending payments are read.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", voucher(Guid.NewGuid().ToString(), "Customer", "Buyer", 730));
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", voucher(payment, "Vendor", "Weaver", 1200));

            // Single() proves the receipt of 730 was left out: only one entry comes back for the
            // bank.
            JObject pending = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetPaymentsPendingForInitiation?bank_id=" + bank + "&payment_status=NONE")).Single();
            // Id and amount are checked as one string. A double of 1200 prints as "1200", giving
            // "<payment id> 1200".
            Assert.Equal(payment + " 1200", (string)pending["transaction_id"] + " " + (double)pending["amount"]);
        }

        [Fact]
        public void PhonePe_QR_payment_is_verified_with_PhonePes_reference_and_kept()
        {
            // No bank and no user are given, so the PhonePe setup belongs to the whole company.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=PhonePe", JToken.FromObject(JsonConvert.SerializeObject(new { store_id = "ST9", terminal_id = "T2" })));
            string order = Guid.NewGuid().ToString(), verify = "VerifyPayTMPayment?payment_link=PhonePe&bill_id=" + order + "&verify_for_link_payment=false", reference;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.PhonePe.Keys[global::Integration.PhonePeIntegration.m_merchantId] = global::Integration.PhonePeIntegration.m_merchantKey;
            using (StandInServer phonepe = OutsideServices.Start(company, router, "phonepe_url"))
            {
                // Creates the QR code for the order id with an amount of 1875.5. The order id then
                // serves as bill_id when verifying.
                company.CallOk("ABDataService", "GeneratePhonePeQRCode?vtype=SalesInvoice&customer_id=", new JObject { ["transaction_id"] = order, ["amount"] = 1875.5 });
                reference = router.PhonePe.Pay(order);
                JObject paid = JObject.Parse(company.CallOk("ABDataService", verify));
                // Both the reference and the amount come back in the verify answer.
                Assert.Equal(new object[] { reference, 1875.5 }, new object[] { (string)paid["auth_code"], (double)paid["amount"] });
            }
            // PhonePe is not asked again: the payment's reference was kept with the QR code.
            Assert.Equal(reference, (string)JObject.Parse(company.CallOk("ABDataService", verify))["auth_code"]);
        }
    }
}
