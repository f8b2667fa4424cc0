/*
 * Drives outstanding and settlement jobs on the shared company through CompanyFixture, using
 * CallOk for calls expected to succeed, Call where the error Message is checked, and Scalar to
 * read tables directly. Each test makes its own party under a GUID-based name, so only that
 * party's bills are ever read back. InvoiceAndReceipt posts a sale and a part receipt, Bills reads
 * the party's open bills, and Adjustment sorts those same bill objects into the payload the
 * adjustment jobs take. Open turns the open bills into a short string such as "0:100 1:60", and
 * most assertions compare against it.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Outstanding and settlement jobs through the running host, on the company of the "Company"
    /// collection: a party's adjustments undone all at once; bills settled short by a journal to the
    /// short/excess ledger; a marketplace settlement kept with its
    /// orders and shown back; a document's schedule shown back.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs4Tests
    {
        /// <summary>
        /// Shared through the "Company" collection, so every test here writes into the same company
        /// and must not depend on rows left by another.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Used as vdate and as the outstanding cut-off date, so the documents saved and the bills
        /// read in one test fall on the same day.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs4Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// The query runs again on every use; it picks the company's default location, which each
        /// document and outstanding call is tied to.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        [Fact]
        public void Unadjusting_all_of_a_party_opens_its_bills_and_payments_again()
        {
            // Invoice 100 and receipt 60 give two open bills: the invoice with debit_credit 0 and
            // 100 open, and the receipt with debit_credit 1 and 60 open.
            string party = InvoiceAndReceipt(100, 60);
            JArray open = Bills(party);
            // Setting 60 on both sides knocks the whole receipt off against the invoice, leaving
            // only the invoice open with 100 - 60 = 40.
            foreach (JToken b in open) b["adjust_now"] = 60.0;
            company.CallOk("ABDataService", "SaveAdhocAdjustment", Adjustment(party, open));
            Assert.Equal("0:40", Open(party));

            // With unadjust_for_specific_period=false and an empty from_date, every adjustment of
            // the party is undone, so both bills are back at their full amounts.
            company.CallOk("ABDataService", "UnadjustAllOutstanding?party_id=" + party + "&unadjust_for_specific_period=false&from_date=");
            Assert.Equal("0:100 1:60", Open(party));
            // Call rather than CallOk is used because the reply is expected to fail; "x" is not a
            // valid party id.
            Assert.Equal("Invalid Input : party_id", (string)company.Call("ABDataService", "UnadjustAllOutstanding?party_id=x&unadjust_for_specific_period=false&from_date=")["Message"]);
        }

        [Fact]
        public void Schedule_of_an_invoice_is_shown_back_with_the_invoice_it_belongs_to()
        {
            // The invoice object keeps its id after saving, so invoice["id"] is the saved
            // document's vid for the schedule and for the look-ups below.
            JObject invoice = Invoice(Party("Customer"), 50);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // A monthly schedule from 2026-01-01 to 2026-06-30 on day 5 covers January to June,
            // which gives the six rows counted below.
            company.CallOk("ABConfigurationService", "SaveUpdate_ScheduleConfiguration", new JObject
            {
                ["vid"] = invoice["id"], ["vtype"] = (int)AbMenuMaster.Sales, ["description"] = "monthly rent", ["interval"] = (int)AbScheduleInterval.Monthly,
                ["start_date"] = "2026-01-01", ["end_date"] = "2026-06-30", ["day_of_month"] = 5,
            });
            Assert.Equal("6", company.Scalar("select count(*) from con_schedule_document where vid = '" + invoice["id"] + "'"));
            JObject shown = JObject.Parse(company.CallOk("ABConfigurationService", "Display_ScheduleConfiguration?voucher_type=Sales&vid=" + invoice["id"]));
            // Both sides are object arrays, so the string and int elements are compared one by one
            // with Equals.
            Assert.Equal(new object[] { (string)invoice["id"], (int)AbMenuMaster.Sales, "monthly rent", 5 },
                new object[] { (string)shown["vid"], (int)shown["vtype"], (string)shown["description"], (int)shown["day_of_month"] });
        }

        [Fact]
        public void Marketplace_settlement_is_kept_with_its_orders_and_shown_back()
        {
            // The order id is "402-" plus the first 7 characters of a fresh GUID, so it is unique
            // per run.
            string id = Guid.NewGuid().ToString(), order = "402-" + id.Substring(0, 7);
            // The 880 paid is 1000 settled less the 110 charges and the 10 TCS (1000 - 110 - 10 =
            // 880); the test only checks that these amounts come back as saved.
            JObject settlement = new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = Party("Customer") }, ["amount"] = 880.0,
                ["ref_no"] = "S-" + id.Substring(0, 6), ["ref_date"] = today, ["remark"] = "weekly settlement", ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["cash_bank_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1") },
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["order_id"] = order, ["settlement_amount"] = 1000.0, ["total_charges"] = 110.0, ["tcs"] = 10.0, ["commission"] = 110.0,
                    ["payment_type"] = (int)MarketPlacePaymentType.MarketPlaceCollection,
                }),
            };
            // The cash/bank ledger is the company's first ledger with cash_bank_type 1.
            company.CallOk("ABDataService", "SaveUpdate_MarketPlacePayment?is_new_mode=true", settlement);
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_MarketPlacePayment?id=" + id));
            Assert.Equal(new object[] { 880.0, "weekly settlement", order, 1000.0, 10.0 }, new object[] { (double)shown["amount"], (string)shown["remark"],
                (string)shown["item_detail"][0]["order_id"], (double)shown["item_detail"][0]["settlement_amount"], (double)shown["item_detail"][0]["tcs"] });

            // A new id makes the second save a new settlement rather than a clash with the first,
            // and the empty cash_bank_gl object is what triggers the validation message.
            settlement["id"] = Guid.NewGuid().ToString(); settlement["cash_bank_gl"] = new JObject();
            Assert.Equal("Cash/Bank ledger cannot be left blank", (string)company.Call("ABDataService", "SaveUpdate_MarketPlacePayment?is_new_mode=true", settlement)["Message"]);
        }

        [Fact]
        public void Bill_settled_short_is_closed_by_a_journal_to_the_short_excess_ledger()
        {
            // Invoice 100 against receipt 97 leaves 3 that no receipt covers.
            string party = InvoiceAndReceipt(100, 97);
            JArray open = Bills(party);
            // Each bill is adjusted by its full outstanding, 100 on the invoice and 97 on the
            // receipt, so the 3 difference has to be booked elsewhere.
            foreach (JToken b in open) b["adjust_now"] = b["outstanding_amount_lc"];
            // Until a short/excess default ledger is set, the conversion is refused with this
            // message.
            Assert.Equal("Default Discount GL is not Set", (string)company.Call("ABDataService", "AdhocConvertToShortExcess", Adjustment(party, open))["Message"]);
            // Points the ShortExcess default at the "Discount Allowed" ledger so the conversion
            // has somewhere to post the 3.
            company.CallOk("ABConfigurationService", "Update_DefaultGL", new JArray(new JObject
            {
                ["type"] = (int)ABDefaultLedger.ShortExcess, ["gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Discount Allowed'") },
            }));
            company.CallOk("ABDataService", "AdhocConvertToShortExcess", Adjustment(party, open));
            // After the journal both bills are closed; Bills returns an empty array and Open joins
            // nothing into "".
            Assert.Equal("", Open(party));
            // Sums debits (debit_credit 0) minus credits over every posting naming the party; 100
            // invoiced against 97 received and the 3 journaled nets to 0.00.
            Assert.Equal("0.00", company.Scalar("select round(sum(case when debit_credit = 0 then amount else -amount end), 2) from et_transaction_master where party_id = '" + party + "'"));
            // Finds the party's journal voucher, then its line on the ShortExcess default ledger,
            // and expects a debit of 3.
            Assert.Equal("0 3", company.Scalar("select concat(t.debit_credit, ' ', round(t.amount)) from et_transaction_master t inner join con_setup_def_ledger d on d.gl_id = t.gl_id "
                + " and d.company_id = t.company_id and d.type = " + (int)ABDefaultLedger.ShortExcess + " where t.company_id = @c and t.vid = (select vid from et_transaction_master where party_id = '"
                + party + "' and vtype = " + (int)AbMenuMaster.JournalVoucher + " limit 1)"));
        }

        /// <summary>The bills to knock off: debit_bills are debited by the adjustment (the party's payments), credit_bills credited (its bills).</summary>
        private JObject Adjustment(string party, JArray open)
        {
            // Bills flagged 1 go to debit_bills and those flagged 0 to credit_bills; a bill with
            // any other flag would be left out of both. The adjust_now values set by the caller
            // travel with the bill objects.
            return new JObject
            {
                ["party_id"] = party, ["currency_code"] = "", ["debit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 1)), ["credit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 0)),
            };
        }

        private JArray Bills(string party)
        {
            // An empty reply is treated as no open bills, which is what lets Open return "" once
            // everything is settled.
            string answer = company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id=");
            return string.IsNullOrEmpty(answer) ? new JArray() : JArray.Parse(answer);
        }

        private string Open(string party)
        {
            // Sorting by debit_credit puts invoices before payments, so the string does not depend
            // on the order the server returns; 100.0 prints as "100".
            return string.Join(" ", Bills(party).OrderBy(b => (int)b["debit_credit"]).Select(b => (int)b["debit_credit"] + ":" + (double)b["outstanding_amount_lc"]));
        }

        /// <summary>A new customer invoiced one line of a new item and paying part of it into the bank.</summary>
        private string InvoiceAndReceipt(double billed, double paid)
        {
            // The receipt goes into the company's first ledger with cash_bank_type 1.
            string party = Party("Customer"), bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", Invoice(party, billed));
            // Bank is debited (0) and the party's control ledger credited (1) with the party
            // attached, so the receipt becomes an open payment bill of the party.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "part", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["debit_credit"] = 0, ["amount_fc"] = paid, ["amount_lc"] = paid },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") },
                        ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 1, ["amount_fc"] = paid, ["amount_lc"] = paid }),
            });
            return party;
        }

        private string Party(string kind)
        {
            // The name is the kind plus six GUID characters, so each call makes a fresh party with
            // no bills of its own.
            return JobDocuments.Party(company, kind, kind + " " + Guid.NewGuid().ToString().Substring(0, 6), "", "27", "411002");
        }

        /// <summary>A sales invoice of one line of a new item (untaxed) to a party.</summary>
        private JObject Invoice(string party, double amount)
        {
            // The invoice is built with quantity 1 and the given amount on today's date; its first
            // line is then posted to the "Sales" ledger.
            JObject invoice = JobDocuments.Document(company, party, Location, 1, amount, today);
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            return invoice;
        }
    }
}
