/*
 * Runs company calls through the host that reach outside services or keep their own records: Tally
 * voucher types and the import log, invoice attachments from the web and the mobile app, and the
 * ExpressTDS integration from signup to posting rent deductions. The ExpressTDS test chains its
 * steps in order. It sets the company's TAN, signs up with the OTP the local server recorded,
 * checks login and picks the deductor matching the TAN. It then builds two rent payments through
 * Landlord and RentWithTds and sends the day's deductions, and its assertions on the router's
 * accounts show what the server received.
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
    /// <summary>Returns and exports to outside services through the running host, each against its stand-in.</summary>
    [Collection("Company")]
    public class ExportJobTests
    {
        private readonly CompanyFixture company;

        public ExportJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Tally_voucher_types_are_kept_with_a_document_category_each()
        {
            // Six hex characters from a new Guid keep this run's voucher type names apart from
            // earlier ones.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            JArray types = new JArray(new JObject { ["NAME"] = "GST Sales " + tag, ["PARENT"] = "Sales" }, new JObject { ["NAME"] = "Bank Payment " + tag, ["PARENT"] = "Payment" });
            // The list goes as a JSON string value holding the compact array text, not as an array
            // body.
            company.CallOk("ABDataService", "SaveTallyVoucherType", new JValue(types.ToString(Newtonsoft.Json.Formatting.None)));

            JArray sales = JArray.Parse(company.CallOk("ABDataService", "GetTallyVoucherType?tally_default_vtype=Sales"));
            Assert.Equal("GST Sales " + tag, (string)Assert.Single(sales)["tally_vtype_name"]);
            // Saving a type whose parent is Sales also creates a document category of the same
            // name, with Sales_Invoice's number as master_type.
            Assert.Equal(((int)AbMenuMaster.Sales_Invoice).ToString(), company.Scalar("select master_type from mst_document_category where company_id = @c and name = 'GST Sales " + tag + "'"));

            // A list without voucher types changes nothing.
            JObject refused = company.Call("ABDataService", "SaveTallyVoucherType", new JValue("[]"));
            Assert.Equal((int)APIReturnCode.InvalidData, (int)refused["ReturnCode"]);
            // With an empty filter exactly two types are listed, so the refused empty save left
            // the two saved above in place.
            Assert.Equal(2, JArray.Parse(company.CallOk("ABDataService", "GetTallyVoucherType?tally_default_vtype=")).Count);

            // Nothing was imported from Tally yet: the import log of sales invoices is empty; a log asked for no voucher type is refused.
            Assert.Equal((int)APIReturnCode.OK, (int)company.Call("ABDataService", "GetTallyImportLog?vtypes=" + (int)AbMenuMaster.SalesInvoice)["ReturnCode"]);
            Assert.Equal((int)APIReturnCode.InvalidData, (int)company.Call("ABDataService", "GetTallyImportLog?vtypes=")["ReturnCode"]);
        }

        [Fact]
        public void Attachment_of_an_invoice_is_listed_and_deleted()
        {
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // The attachment is sent as a data URI, with the text/plain prefix ahead of the base64
            // content.
            company.CallOk("ABDataService", "Save_Attachment?vid=" + invoice[0] + "&vtype=" + (int)AbMenuMaster.SalesInvoice + "&vno=" + invoice[1], new JObject
            {
                ["file_name"] = "po.txt", ["description"] = "Buyer's order", ["base64string_attachment"] = "data:text/plain;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("PO 4471")),
            });
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "List_Attachment?vtype=" + (int)AbMenuMaster.SalesInvoice));
            JToken mine = Assert.Single(listed, a => (string)a["vid"] == invoice[0]);
            Assert.Equal("po.txt", (string)mine["file_name"]);

            company.CallOk("ABDataService", "Delete_Attachment?id=" + mine["id"] + "&remark=wrong file");
            string left = company.CallOk("ABDataService", "List_Attachment?vtype=" + (int)AbMenuMaster.SalesInvoice);
            // An empty list may come back as null. left is passed as the failure message, so the
            // remaining list shows if the check fails.
            Assert.True(left == null || JArray.Parse(left).All(a => (string)a["vid"] != invoice[0]), left);


            // The mobile app's photo of the same invoice, saved and removed by the invoice's id.
            string photo = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("Signed photo"));
            // The base64 photo travels in the query string, so it is escaped; its '+', '/' and '='
            // would otherwise be read as query syntax.
            company.CallOk("ABDataService", "Save_AttachmentMobile?vid=" + invoice[0] + "&vtype=" + (int)AbMenuMaster.SalesInvoice + "&vno=" + invoice[1]
                + "&file_name=signed.jpg&attachment=" + Uri.EscapeDataString(photo));
            // Display_Attachment is given the invoice's id here, not an attachment id.
            JObject shown = company.Call("ABDataService", "Display_Attachment?id=" + invoice[0]);
            Assert.Equal("signed.jpg", (string)JObject.Parse(CompanyFixture.Ok(shown))["file_name"]);
            company.CallOk("ABDataService", "Delete_AttachmentMobile?vid=" + invoice[0]);
            // Counting every row for the invoice checks both removals at once: the web attachment
            // deleted above and the mobile photo.
            Assert.Equal("0", company.Scalar("select count(*) from et_document_attachment where vid = '" + invoice[0] + "'"));
        }

        private string today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>
        /// Saves a supplier with the given PAN, which may be empty, and returns its id. The first
        /// six characters of the id are added to the name so names stay unique across runs.
        /// </summary>
        private string Landlord(string name, string pan)
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", new AbIPartyMaster { id = id, name = name + " " + id.Substring(0, 6), pan = pan,
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "9 Fort Road", country = "IN" } });
            return id;
        }

        /// <summary>A payment of the month's rent of 10000 to a landlord, 1000 of it deducted as TDS under 194I; the voucher's id.</summary>
        private string RentWithTds(string landlord)
        {
            string id = Guid.NewGuid().ToString();
            // Returns the id of the logged-in company's ledger with the given name.
            Func<string, string> ledger = name => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");
            Func<string, int, double, JObject> line = (name, dc, amount) => new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = ledger(name) }, ["debit_credit"] = dc, ["amount_fc"] = amount, ["amount_lc"] = amount,
            };
            JObject rent = line("Rent", 0, 10000);
            // The rent line's ledger is replaced by the landlord's under_ledger_id, and its party
            // and tds_info tie the deduction to that landlord.
            rent["ledger"]["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + landlord + "'");
            rent["party"] = new JObject { ["id"] = landlord };
            rent["tds_info"] = new JObject { ["section"] = new JObject { ["id"] = "7d1f194e-0000-4000-8000-00000000194e" }, ["ledger"] = new JObject { ["id"] = ledger("TDS Payable") },
                ["rate"] = 10.0, ["gross_amount"] = 10000.0, ["tds_amount"] = 1000.0 };
            // The lines balance, 10000 on the rent line against 9000 cash plus 1000 TDS Payable,
            // and tds_info records 10% of 10000 as 1000.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["narration"] = "rent", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(rent, line("Cash", 1, 9000), line("TDS Payable", 1, 1000)),
            });
            return id;
        }

        [Fact]
        public void ExpressTDS_account_signed_up_with_its_OTP_opens_the_returns_of_the_companys_TAN_and_takes_the_days_deductions()
        {
            string tag = Guid.NewGuid().ToString("N");
            // The mobile, TAN and later PAN all come from one hash of the tag. "9" plus nine
            // digits makes a 10-digit mobile, and "BLRA" plus a number in 10000–99999 plus "E"
            // makes a 10-character TAN.
            string mobile = "9" + (Math.Abs(tag.GetHashCode()) % 1000000000).ToString("D9");
            string tan = "BLRA" + (Math.Abs(tag.GetHashCode()) % 90000 + 10000) + "E";
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["tan"] = tan;
            // The deductor added further down carries this same TAN, and it is the one the returns
            // page resolves to.
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer tds = OutsideServices.Start(company, router, "express_tds_url"))
            {
                // The verification id returned here goes back with the OTP on signup. The OTP
                // itself is read from what the local server recorded as sent to this mobile.
                string verification = company.CallOk("ABDataService", "ExpressTDS_GetOTPForSignup?mobile_no=" + mobile + "&email=tds." + tag + "@example.com");
                JObject setup = new JObject { ["mobile_no"] = mobile, ["email"] = "tds." + tag + "@example.com", ["full_name"] = "Asha Rao", ["password"] = "Tds#" + tag.Substring(0, 8) };

                // A mistyped OTP signs nothing up.
                string otp = router.ExpressTds.SentOtp[mobile];
                // Whichever of 111111 and 222222 differs from the real OTP is sent, so the code is
                // always wrong.
                JObject refused = company.Call("ABDataService", "ExpressTDS_Signup?otp=" + (otp == "111111" ? "222222" : "111111") + "&otp_verification_id=" + verification, setup);
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("Invalid OTP", (string)refused["Message"]);
                Assert.Empty(router.ExpressTds.Accounts);

                company.CallOk("ABDataService", "ExpressTDS_Signup?otp=" + otp + "&otp_verification_id=" + verification, setup);
                // The account's organization is the company name read from the basic setup.
                Assert.Equal((string)basic["company_name"], router.ExpressTds.Accounts[mobile].Organization);
                Assert.False(string.IsNullOrEmpty(company.CallOk("ABDataService", "ExpressTDS_Login")));
                // An account saved with a mistyped password does not log in; saved again as it is, it does.
                JObject kept = JObject.Parse((string)JObject.Parse(company.CallOk("ABConfigurationService", "Display_Integration_Config?bank_id=&user_id=&IntType=ExpressTDS"))["config_value"]);
                // new JObject(kept) copies the saved config, so only the copy gets the wrong
                // password and kept can be saved back unchanged.
                company.CallOk("ABDataService", "SaveExpressTDSConfig", new JObject(kept) { ["password"] = "wrong" });
                Assert.Contains("Invalid login credential", (string)company.Call("ABDataService", "ExpressTDS_Login")["Message"]);
                company.CallOk("ABDataService", "SaveExpressTDSConfig", kept);

                // The account's deductor of the company's TAN gives the page of its returns, and is kept for the next calls.
                router.ExpressTds.Accounts[mobile].Deductors.Add(new JObject { ["id"] = "ded" + tag.Substring(0, 6), ["tan"] = tan, ["name"] = "Asha Rao" });
                string page = company.CallOk("ABDataService", "ExpressTDS_GetTDSReturnDetail");
                Assert.EndsWith("/app/deductors/ded" + tag.Substring(0, 6) + "/returns", page);
                Assert.EndsWith("/app/deductors/ded" + tag.Substring(0, 6) + "/challans", company.CallOk("ABDataService", "ExpressTDS_GetTDSPaymentDetail"));
                // The chosen deductor id is stored in con_setup_general, which keeps it for the
                // later calls.
                Assert.Equal("ded" + tag.Substring(0, 6), company.Scalar("select deductor_id from con_setup_general where company_id = @c"));

                // The day's deductions go into the 26Q return of their quarter: the rent paid to a landlord with a PAN is
                // posted, the one paid to a landlord without a PAN is refused and stays pending.
                string pan = "AAAPL" + (Math.Abs(tag.GetHashCode()) % 9000 + 1000) + "K";
                // The PAN is "AAAPL", four digits in 1000–9999 and "K", ten characters in all; the
                // second landlord gets an empty PAN.
                string posted = RentWithTds(Landlord("Lata Menon", pan)), pending = RentWithTds(Landlord("No Pan Estates", ""));
                JObject sent = company.Call("ABDataService", "ExpressTDS_AddTransaction?from_date=" + today + "&to_date=" + today);
                // Only the no-PAN voucher fails, and its reason comes back in JsonDataTable.
                Assert.Equal("1 Records Failed", (string)sent["Message"]);
                Assert.Contains("PAN Number Blank", (string)sent["JsonDataTable"]);
                ExpressTdsStandIn.Account account = router.ExpressTds.Accounts[mobile];
                JObject deduction = Assert.Single(account.Transactions);
                // Amounts and rate reach the server in hundredths: 10000 paid is 1000000, 1000 TDS
                // is 100000, and the 10.0 rate is 1000.
                Assert.Equal(new object[] { 1000000L, 100000L, 1000L, "194I(b)", today }, new object[] { (long)deduction["paid_amtp"], (long)deduction["tds_amtp"],
                    (long)deduction["tds_rate_b100"], (string)deduction["nature_of_payment_id"], (string)deduction["payment_date"] });
                Assert.Equal(pan, (string)Assert.Single(account.Deductees, d => (string)d["id"] == (string)deduction["deductee_id"])["pan"]);
                JObject filed = Assert.Single(account.Returns);
                // The fiscal year starts in April, so a month before April belongs to the previous
                // year's span, shown as that year and the next year's last two digits.
                int fy = DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1;
                // (month + 8) % 12 / 3 + 1 numbers quarters from April: April gives 0/3+1 = Q1,
                // July 3/3+1 = Q2, January 9/3+1 = Q4 and March 11/3+1 = Q4.
                Assert.Equal(new[] { fy + "-" + ((fy + 1) % 100).ToString("D2"), "Q" + ((DateTime.Today.Month + 8) % 12 / 3 + 1), "26Q" },
                    new[] { (string)filed["financial_year"], (string)filed["quarter"], (string)filed["form_type"] });
                // posted turns to 1 only for the voucher the server accepted.
                Assert.Equal("1", company.Scalar("select posted from et_tds where vid = '" + posted + "'"));
                Assert.Equal("0", company.Scalar("select posted from et_tds where vid = '" + pending + "'"));
            }
        }
    }
}
