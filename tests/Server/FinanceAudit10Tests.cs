/*
 * Integration tests for the finance side of the accounting service, run against the live host
 * through the shared CompanyFixture. Each test builds the JSON bodies a client would send. It
 * posts them with CallOk where the call is meant to succeed, or with Call where the test reads
 * ReturnCode and Message itself. It then checks the outcome through the service's own read calls
 * and reports, or by querying the posting tables directly with Scalar. Tests name their own
 * parties, ledgers, items and locations with a slice of a fresh Guid, so the rows they assert on
 * are theirs even though the company is shared; tests that change company-wide settings (approval
 * rules, the finance setup, the print name, openings, report views) undo them in a finally block.
 * Line and Voucher build ledger lines and vouchers, VendorOwedABill must run before PayBill so
 * there is a bill to pay, and DecidedJournal, WithPrintName and Depot wrap setups of several
 * calls.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Finance jobs as a new user runs them, through the running host on the company of the "Company" collection:
    /// a party payment shown back and saved again; journal and expense journal vouchers in the trial balance; a payment
    /// voucher's TDS; a rejected payment in the profit and loss, an invoice without a party, a receipt's bank
    /// charges and interest, a marketplace settlement settling its orders' bills; a cheque number on the
    /// reconciliation's book row, a customer's balance for a new document; the profit and loss by month,
    /// location and project, the balance sheet's print, the group trial balance; a cancelled invoice and payment
    /// in the balances a user reads, a cancelled party payment giving its bill back, journal, payment and receipt vouchers
    /// in their forms' edit lists, cash not paid beyond its balance where the company does not allow it; the
    /// balance sheet and profit and loss of two sides and the trading statement; a loss month and a profit
    /// month in the profit and loss by month; an advance receipt shown and saved again in GSTR-1's advances; a vendor's debit and credit notes posted as their bills, a customer's debit note's tax output and it a GSTR-1 debit note, a sales return of an item of no GST input crediting what its sale charged; a journal line of a sub-ledger under its ledger in the trial balance, a sub-ledger's opening under its ledger and its lines in its own ledger statement; a journal whose lines balance posting no round-off, a sales invoice not exported as a sales challan; a payment reminder with its salesman, territory and category filters left out, the FTA audit file and the VAT return of a print name with an ampersand, a report printed without a view in the enterprise's own default view.
    /// </summary>
    [Collection("Company")]
    public class FinanceAudit10Tests
    {
        /// <summary>
        /// The fixture shared by the "Company" collection; it carries the logged-in company and
        /// enterprise, so anything a test saves stays in that company for the tests that run after
        /// it.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Set when the class is constructed. xUnit builds a new instance for each test, so each
        /// test reads the date it started on; the yyyy-MM-dd form is the one every vdate and report
        /// period in this class uses.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public FinanceAudit10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// The id of the company's default location, queried afresh on every use; if the query
        /// matched several rows, limit 1 would keep only the first the database returns.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        /// <summary>
        /// The id of the first ledger of the company with exactly this name. The tests pass names
        /// the company already has, such as Cash, Sales, Rent, Purchase or TDS Payable.
        /// </summary>
        private string Ledger(string name) => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "' limit 1");

        /// <summary>
        /// Re-saving a displayed party payment with a larger adjustment must replace its postings
        /// and its bill adjustment, not add to them. Trace: opening bill 2000, first payment 1000,
        /// edited to 1200, so Cash is credited 1200, Sundry Creditors debited 1200, and 2000 − 1200
        /// = 800 stays open.
        /// </summary>
        [Fact]
        public void Part_payment_of_an_opening_bill_shown_and_saved_again_stays_a_payment()
        {
            // The declaration order matters: the vendor and its opening bill must exist before
            // PayBill reads that bill's outstanding.
            string vendor = VendorOwedABill(), payment = PayBill(vendor, 1000.0);

            // Display returns the saved payment in the shape the edit form gets, so changing it
            // and saving with is_new_mode=false is the round trip a user makes.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_PartyBillPaymentReceipt?vtype=Payment&id=" + payment));
            // Single() fails unless the payment was set against exactly one bill.
            JToken line = shown["payment_detail"].Single();
            // The expected "1 2000 1000" is the bill's credit side (1, owed to the vendor), its
            // 2000 opening amount and the 1000 that PayBill adjusted.
            Assert.Equal("1 2000 1000", (int)line["debit_credit"] + " " + (double)line["bill_amount_lc"] + " " + (double)line["adjust_now"]);
            // The line's adjustment and the voucher's total_fc below are set to the same 1200, so
            // the bill lines and the voucher total agree.
            line["adjust_now"] = 1200.0;
            shown["total_fc"] = 1200.0;
            // Every other total is zeroed. The assertions expect postings of 1200, so the save has
            // to take its figures from total_fc and adjust_now, not from these fields still
            // holding the old 1000.
            foreach (string figure in new[] { "total_lc", "net_receipt_fc", "net_receipt_lc", "net_bank_receipt_fc", "net_bank_receipt_lc", "total_receipt_fc", "total_receipt_lc" }) shown[figure] = 0.0;
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=false", shown);

            // One row per ledger of this voucher, ordered by name and joined by '|'. As the
            // balanced vouchers in this class use them, 0 is the debit side and 1 the credit side;
            // just two rows means the edit left nothing of the first 1000 behind.
            Assert.Equal("Cash 1 1200|Sundry Creditors 0 1200", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + payment + "'"));
            // Single() also checks that the opening bill is the only one the vendor has open after
            // the edit.
            Assert.Equal(800.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?party_id=" + vendor + "&location_id=" + Location)).Single()["outstanding_amount_lc"]);
        }

        /// <summary>
        /// A journal and an expense journal both reach the trial balance: with a period of today
        /// alone, yesterday's journal counts as opening and today's two vouchers as movement in the
        /// period.
        /// </summary>
        [Fact]
        public void Journal_and_expense_journal_vouchers_count_in_the_trial_balance()
        {
            // repairs is both the new ledger's id and the source of its unique name and code. The
            // vendor is only used as the expense journal's party.
            string repairs = Guid.NewGuid().ToString(), vendor = JobDocuments.Party(company, "Vendor", "Vendor " + repairs.Substring(0, 6), "", "27");
            // A plain ledger under Indirect Expenses, so it gets a trial balance row of its own.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = repairs, ["name"] = "Repairs " + repairs.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "RP" + repairs.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            // Yesterday's 400 falls before the one-day report period and so lands in the opening;
            // today's 150 falls inside it.
            foreach (var entry in new[] { Tuple.Create(DateTime.Today.AddDays(-1), 400.0), Tuple.Create(DateTime.Today, 150.0) })
            {
                // Each journal debits the repairs ledger and credits Cash by the same amount, so
                // it balances.
                company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["vdate"] = entry.Item1.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = Location }, ["narration"] = "repairs",
                    ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                    ["ledger_detail"] = new JArray(Line(repairs, 0, entry.Item2), Line(Ledger("Cash"), 1, entry.Item2)),
                });
            }
            // The expense journal lists only the repairs debit of 1000, with the vendor as its
            // party, and is dated today so it counts in the period.
            company.CallOk("ABDataService", "SaveUpdate_ExpenseJournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = vendor }, ["narration"] = "roof",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["tds_info"] = new JObject { ["ledger"] = new JObject(), ["section"] = new JObject() },
                ["tax_code"] = new JObject(), ["item"] = new JObject(), ["ledger_detail"] = new JArray(Line(repairs, 0, 1000)),
            });

            // The report takes its period as period_from and period_to objects, each holding a
            // value; both are today here.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)ABGeneral.AbMenuMaster.RPT_TRIAL_BALANCE, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            }));
            // Names are trimmed before matching because the report may pad them; Single() fails if
            // the ledger shows up more than once.
            JToken row = rows.Single(r => ((string)r["name"]).Trim() == "Repairs " + repairs.Substring(0, 6));
            // OpeningDebit is yesterday's 400; DuringDebit is 150 + 1000 = 1150 from today's
            // journal and expense journal.
            Assert.Equal("400 1150", (double)row["OpeningDebit"] + " " + (double)row["DuringDebit"]);
        }

        /// <summary>
        /// A sub-ledger's journal line rolls up into its parent's row: 410 on Telephone and 190 on
        /// its sub-ledger Mobile make 600 in Telephone's DuringDebit.
        /// </summary>
        [Fact]
        public void Journal_line_of_a_sub_ledger_counts_under_its_ledger_in_the_trial_balance()
        {
            // Both ids are fresh, and each also gives its ledger's unique name and code.
            string phone = Guid.NewGuid().ToString(), mobile = Guid.NewGuid().ToString();
            // The third item is the parent's id: empty makes a plain ledger, and the phone id
            // makes Mobile a sub-ledger of Telephone. The parent comes first in the array, so it
            // is saved before its sub-ledger.
            foreach (var ledger in new[] { Tuple.Create(phone, "Telephone ", ""), Tuple.Create(mobile, "Mobile ", phone) })
            {
                // is_subledger is derived from whether a parent id was given, so the two fields
                // never disagree.
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
                {
                    ["id"] = ledger.Item1, ["name"] = ledger.Item2 + ledger.Item1.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "TM" + ledger.Item1.Substring(0, 6) },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
                    ["is_subledger"] = ledger.Item3 != "", ["under_ledger_id"] = ledger.Item3,
                });
            }
            // The fixed date is used by no other test in this class, so the one-day report period
            // holds only this journal. The 410 and 190 debits balance the Cash credit of 600.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = "2053-02-17", ["location"] = new JObject { ["id"] = Location }, ["narration"] = "phone bills",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                ["ledger_detail"] = new JArray(Line(phone, 0, 410), Line(mobile, 0, 190), Line(Ledger("Cash"), 1, 600)),
            });

            // The trial balance for that single date.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)ABGeneral.AbMenuMaster.RPT_TRIAL_BALANCE, new JObject
            {
                ["period_from"] = new JObject { ["value"] = "2053-02-17" }, ["period_to"] = new JObject { ["value"] = "2053-02-17" },
            }));
            // Only the parent's row is read: its DuringDebit must carry its own 410 plus the
            // sub-ledger's 190.
            Assert.Equal(600.0, (double)rows.Single(r => ((string)r["name"]).Trim() == "Telephone " + phone.Substring(0, 6))["DuringDebit"]);
        }

        /// <summary>
        /// A sub-ledger's opening reports under its parent, while the sub-ledger's own ledger
        /// statement still lists its journal line; the expected "350 120 | 120" packs both checks.
        /// </summary>
        [Fact]
        public void Opening_of_a_sub_ledger_counts_under_its_ledger_and_its_own_ledger_statement_keeps_its_lines()
        {
            // The journal id is fixed up front so the ledger statement rows can be picked out by
            // voucher_id.
            string tolls = Guid.NewGuid().ToString(), fastag = Guid.NewGuid().ToString(), journal = Guid.NewGuid().ToString();
            // As in the test above: an empty third item makes Tolls a plain ledger, and Fastag,
            // saved after it, becomes its sub-ledger.
            foreach (var ledger in new[] { Tuple.Create(tolls, "Tolls ", ""), Tuple.Create(fastag, "Fastag ", tolls) })
            {
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
                {
                    ["id"] = ledger.Item1, ["name"] = ledger.Item2 + ledger.Item1.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "TF" + ledger.Item1.Substring(0, 6) },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
                    ["is_subledger"] = ledger.Item3 != "", ["under_ledger_id"] = ledger.Item3,
                });
            }
            // A debit opening of 350 on the sub-ledger at the default location.
            // SaveOpeningFinancial takes an array, so several rows could go in one call.
            company.CallOk("ABDataService", "SaveOpeningFinancial", new JArray(new JObject { ["ledger_id"] = fastag, ["location_id"] = Location, ["amount"] = 350.0, ["debit_credit"] = 0 }));
            // The opening stays in the company after the test, so everything after it runs in a
            // try whose finally asks for the openings to be deleted.
            try
            {
                // Fastag debited 120 and Cash credited 120, dated on a day no other test in this
                // class uses.
                company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
                {
                    ["id"] = journal, ["vdate"] = "2054-03-09", ["location"] = new JObject { ["id"] = Location }, ["narration"] = "toll plaza",
                    ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                    ["ledger_detail"] = new JArray(Line(fastag, 0, 120), Line(Ledger("Cash"), 1, 120)),
                });
                // One report call shape for both reports: only the ledger statement (LEDGER) gets
                // the sub-ledger's id as its ledger filter; the trial balance gets an empty one.
                Func<ABGeneral.AbMenuMaster, JArray> report = menu => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)menu, new JObject
                {
                    ["period_from"] = new JObject { ["value"] = "2054-03-09" }, ["period_to"] = new JObject { ["value"] = "2054-03-09" }, ["ledger"] = new JObject { ["value"] = menu == ABGeneral.AbMenuMaster.LEDGER ? fastag : "" },
                }));
                // SingleOrDefault rather than Single, so a missing parent row shows up in the
                // failure message as "none" instead of throwing.
                JToken row = report(ABGeneral.AbMenuMaster.RPT_TRIAL_BALANCE).SingleOrDefault(r => ((string)r["name"]).Trim() == "Tolls " + tolls.Substring(0, 6));
                // The left half reads the parent's opening of 350 and period debit of 120. The
                // right half joins the Debit of each ledger statement row belonging to this
                // journal, so one line of 120 gives "120".
                Assert.Equal("350 120 | 120", (row == null ? "none" : (double)row["OpeningDebit"] + " " + (double)row["DuringDebit"]) + " | "
                    + string.Join(" ", report(ABGeneral.AbMenuMaster.LEDGER).Where(r => (string)r["voucher_id"] == journal).Select(r => (double)r["Debit"])));
            }
            finally
            {
                // Runs even when an assertion fails, asking the service to delete the openings of
                // the default location so the 350 does not stay in later balances.
                company.CallOk("ABDataService", "DeleteOpeningFinancial?location_id=" + Location);
            }
        }

        /// <summary>
        /// With TDS deducted, the vendor's posting and the bill the payment leaves both stay at the
        /// gross 1000, not the 900 paid in cash.
        /// </summary>
        [Fact]
        public void Payment_voucher_with_TDS_leaves_the_vendor_the_bill_it_posts()
        {
            string vendor = JobDocuments.Party(company, "Vendor", "Vendor " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), id = Guid.NewGuid().ToString();
            // The party line posts to the ledger the vendor sits under, read from mst_party, as a
            // debit of 1000.
            JObject paid = Line(company.Scalar("select under_ledger_id from mst_party where id = '" + vendor + "'"), 0, 1000);
            // Line gave the party an empty object; here it is replaced with the vendor.
            paid["party"] = new JObject { ["id"] = vendor };
            // 10 % of the gross 1000 gives a tds_amount of 100. The section id is sent as it
            // stands, and the TDS ledger is found by name.
            paid["tds_info"] = new JObject { ["section"] = new JObject { ["id"] = "7d1f194a-0000-4000-8000-00000000194a" }, ["ledger"] = new JObject { ["id"] = Ledger("TDS Payable") },
                ["rate"] = 10.0, ["gross_amount"] = 1000.0, ["tds_amount"] = 100.0 };
            // The lines balance: party debit 1000 against Cash credit 900 plus TDS Payable credit
            // 100.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                // dated the day before (in the year): the deductions of today go to ExpressTDS in ExportJobTests
                ["id"] = id, ["vdate"] = DateTime.Today.Month == 4 && DateTime.Today.Day == 1 ? today : DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = Location }, ["narration"] = "work", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                ["ledger_detail"] = new JArray(paid, Line(Ledger("Cash"), 1, 900), Line(Ledger("TDS Payable"), 1, 100)),
            });
            // Each subquery must give exactly one value. The amounts are stored with six decimal
            // places, hence "1000.000000" for both the posting and the bill.
            Assert.Equal("1000.000000 1000.000000", company.Scalar("select concat((select amount from et_transaction_master where vid = '" + id + "' and party_id = '" + vendor + "'), ' ', "
                + " (select amount from et_bill_outstanding where vid = '" + id + "' and party_id = '" + vendor + "'))"));
        }

        /// <summary>
        /// Only an approved payment reaches the profit and loss: under a one-level approval, an
        /// 8000 payment approved and a 9000 payment rejected leave the upkeep ledger at 8000.
        /// </summary>
        [Fact]
        public void Payment_rejected_by_its_approver_is_left_out_of_the_profit_and_loss()
        {
            // The approver is a fresh Guid used as a user id; the approval rule and the pending
            // list below refer to it only.
            string approver = Guid.NewGuid().ToString(), repairs = Guid.NewGuid().ToString();
            // Builds the approval rule for Payment vouchers at the given level, with the one user
            // at level one and none at level two. The auto-approval limit of 5000 lies below both
            // amounts the test pays, so each payment waits for the approver.
            Func<ABGeneral.ABApprovalRequiredAt, string, JObject> setup = (at, user) => new JObject
            {
                ["vtype"] = (int)ABGeneral.AbMenuMaster.Payment, ["approval_required_at"] = (int)at, ["auto_approval_amount_limit"] = 5000, ["users_at_level_1"] = new JArray(user),
                ["users_at_level_2"] = new JArray(""), ["skip_vouchers"] = "", ["work_flow_id"] = "",
            };
            // A plain expense ledger under Indirect Expenses, named from its own id, so its profit
            // and loss row holds only these payments.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = repairs, ["name"] = "Upkeep " + repairs.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "UK" + repairs.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            // The rule is switched on before either payment is saved, so both fall under it.
            company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABGeneral.ABApprovalRequiredAt.SingleLevel, approver));
            // The rule would hold up every later Payment voucher, so the payments run in a try
            // whose finally switches it off.
            try
            {
                // Each tuple pairs a payment amount with the decision the approver gives it.
                foreach (var decision in new[] { Tuple.Create(8000.0, ABGeneral.AbApprovalStatus.Approved), Tuple.Create(9000.0, ABGeneral.AbApprovalStatus.REJECTED) })
                {
                    // A fresh id for each payment, so its pending entry can be found.
                    string id = Guid.NewGuid().ToString();
                    // A plain expense payment: upkeep debited and Cash credited by the same
                    // amount.
                    company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
                    {
                        ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "upkeep", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                        ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                        ["ledger_detail"] = new JArray(Line(repairs, 0, decision.Item1), Line(Ledger("Cash"), 1, decision.Item1)),
                    });
                    // The approver's pending list (pending_type=1) must hold this voucher once;
                    // its auth_id is what SaveVoucherApproval needs to address the decision.
                    JToken waiting = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=1")).Single(r => (string)r["vid"] == id);
                    // Level one is the only level, so this decision is final for the voucher.
                    company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                    {
                        ["vtype"] = (int)ABGeneral.AbMenuMaster.Payment, ["vid"] = id, ["auth_id"] = waiting["auth_id"], ["current_level"] = 1, ["status"] = (int)decision.Item2, ["vdate"] = today,
                    }));
                }
            }
            finally
            {
                // Saves the rule back as NoApproval, so Payment vouchers in other tests are not
                // held waiting.
                company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABGeneral.ABApprovalRequiredAt.NoApproval, ""));
            }
            // The profit and loss for today, read after both decisions.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)ABGeneral.AbMenuMaster.PROFIT_LOSS, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            }));
            // 8000 alone: had the rejected payment counted, the closing would be 8000 + 9000 =
            // 17000.
            Assert.Equal(8000.0, (double)rows.Single(r => ((string)r["Name"]).Trim() == "Upkeep " + repairs.Substring(0, 6))["Closing"]);
        }

        /// <summary>
        /// A sales invoice whose party is an empty object is refused before anything posts. Its
        /// item lines carry 400 + 300 = 700 taxable and 18 % tax of 126, billing 826.
        /// </summary>
        [Fact]
        public void Invoice_without_a_party_posts_no_line_without_a_ledger()
        {
            // The first unit of the company whose UQC is NOS.
            string id = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // party is present but empty, not missing; that is the case under test.
            JObject invoice = new JObject
            {
                ["id"] = id, ["vdate"] = today, ["party"] = new JObject(), ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["logistic"] = new JObject(), ["gst_type"] = (int)ABGeneral.AbSalesGSTType.InterState, ["item_detail"] = new JArray(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 700.0, ["tax_amount_total"] = 126.0, ["bill_value"] = 700.0, ["bill_amount"] = 826.0 },
            };
            // One new service item and one invoice line for each amount.
            foreach (double amount in new[] { 400.0, 300.0 })
            {
                string item = Guid.NewGuid().ToString();
                // A service item with the NOS unit and the company's first item group.
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["type"] = (int)ABGeneral.AbItemType.Service, ["name"] = "Service " + item.Substring(0, 6), ["stock_unit_id"] = unit,
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
                ((JArray)invoice["item_detail"]).Add(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = 1, ["rate"] = amount, ["amount"] = amount, ["taxable"] = amount, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["posting_gl"] = new JObject { ["id"] = Ledger("Sales") }, ["tax"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1") },
                    ["tax_rate"] = 18.0, ["tax_amount"] = amount * 0.18,
                });
            }
            // Call rather than CallOk, because the save is expected to fail and its code and
            // message are read.
            JObject answer = company.Call("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // Code 1015 and the message together identify the refusal for a missing party ledger.
            Assert.Equal("1015 Ledger missing for the party", (int)answer["ReturnCode"] + " " + (string)answer["Message"]);
            // No row in the posting table for this voucher id shows that the refusal left nothing
            // half-posted.
            Assert.Equal("0", company.Scalar("select count(*) from et_transaction_master where vid = '" + id + "'"));
        }

        /// <summary>
        /// A receipt's bank charges and delay interest post to the company's Bank Charges and
        /// Interest Received ledgers and change what reaches Cash.
        /// </summary>
        [Fact]
        public void Receipt_with_bank_charges_and_interest_posts_them_to_the_company_s_ledgers()
        {
            string customer = JobDocuments.Party(company, "Customer", "Customer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), receipt = Guid.NewGuid().ToString();
            // payment_detail is empty, so the 1000 is not set against any bill.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = receipt, ["vdate"] = today, ["party"] = new JObject { ["id"] = customer }, ["cash_bank"] = new JObject { ["id"] = Ledger("Cash") }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 1000.0, ["bank_charges_fc"] = 15.0, ["delay_interest_fc"] = 20.0, ["payment_detail"] = new JArray(),
            });
            // Party rows print as 'party', so the order does not depend on the customer's ledger
            // name. Trace: party credited 1000, Bank Charges debited 15, Interest Received
            // credited 20, and Cash debited 1000 − 15 + 20 = 1005; debits 1020 equal credits 1020.
            Assert.Equal("Bank Charges 0 15|Cash 0 1005|Interest Received 1 20|party 1 1000", company.Scalar("select group_concat(concat(if(t.party_id is null, l.name, 'party'), ' ', t.debit_credit, ' ', "
                + " round(t.amount)) order by if(t.party_id is null, l.name, 'party') separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + receipt + "'"));
        }

        /// <summary>
        /// A marketplace settlement is applied to each invoice whose ref_no matches a line's
        /// order_id. The bills of 1000 and 900 keep 50 and 80 open, and the 30 received beyond the
        /// settled amounts stays on account.
        /// </summary>
        [Fact]
        public void Marketplace_settlement_settles_its_orders_bills_and_keeps_the_rest_on_account()
        {
            string marketplace = JobDocuments.Party(company, "Customer", "Marketplace " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // One settlement line per order, filled in as the invoices are made.
            JArray lines = new JArray();
            // Item1 is the invoice amount of the order, Item2 what the marketplace settled for it.
            foreach (var order in new[] { Tuple.Create(1000.0, 950.0), Tuple.Create(900.0, 820.0) })
            {
                // A sales invoice for the marketplace built by JobDocuments from the order's
                // amount and dated today.
                JObject invoice = JobDocuments.Document(company, marketplace, Location, 1, order.Item1, today);
                // ref_no is the order number the settlement line points at; a Guid slice keeps it
                // unique.
                invoice["ref_no"] = "408-" + Guid.NewGuid().ToString().Substring(0, 7);
                // The invoice's item posts to the Sales ledger.
                invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = Ledger("Sales") };
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
                // total_charges is the settled amount less the invoice amount, so it is negative:
                // −50 for the first order and −80 for the second.
                lines.Add(new JObject { ["id"] = Guid.NewGuid().ToString(), ["order_id"] = invoice["ref_no"], ["fa_type"] = 0, ["settlement_amount"] = order.Item2, ["total_charges"] = order.Item2 - order.Item1 });
            }
            // 1800 arrives in Cash against settlements of 950 + 820 = 1770.
            company.CallOk("ABDataService", "SaveUpdate_MarketPlacePayment?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = marketplace }, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(),
                ["common_property"] = new JObject(), ["cash_bank_gl"] = new JObject { ["id"] = Ledger("Cash") }, ["amount"] = 1800.0, ["ref_no"] = "SETTLE-1", ["item_detail"] = lines,
            });
            // The marketplace's open bills and on-account amounts at the default location.
            JArray bills = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?party_id=" + marketplace + "&location_id=" + Location));
            // The entries are compared as sorted "side amount" strings: two debits (0) of 1000 −
            // 950 = 50 and 900 − 820 = 80, and a credit (1) of 1800 − 1770 = 30 on account.
            Assert.Equal("0 50|0 80|1 30", string.Join("|", bills.Select(b => (int)b["debit_credit"] + " " + (double)b["outstanding_amount_lc"]).OrderBy(b => b)));
        }

        /// <summary>
        /// The approver's decision is written onto the journal's postings as their approval_status.
        /// </summary>
        [Fact]
        public void Journal_approved_or_rejected_by_its_approver_marks_its_postings()
        {
            // Both amounts are above the 5000 auto-approval limit that DecidedJournal sets, so
            // each journal waits for its decision.
            string approved = DecidedJournal(Ledger("Bank Charges"), 5450, ABGeneral.AbApprovalStatus.Approved), rejected = DecidedJournal(Ledger("Bank Charges"), 5200, ABGeneral.AbApprovalStatus.REJECTED);
            // distinct makes a single value only when every line of the voucher shares one status.
            Func<string, string> status = vid => company.Scalar("select group_concat(distinct approval_status) from et_transaction_master where vid = '" + vid + "'");
            // The approved journal's lines carry status 1 and the rejected journal's lines status
            // 3.
            Assert.Equal("1 3", status(approved) + " " + status(rejected));
        }

        /// <summary>
        /// A vendor payment's bank charges and interest are added to what leaves Cash, and a
        /// receipt's preview takes its bank charges off Cash as a saved receipt would.
        /// </summary>
        [Fact]
        public void Vendor_payment_pays_its_bank_charges_and_a_receipt_s_preview_nets_them_as_its_save()
        {
            string vendor = JobDocuments.Party(company, "Vendor", "Vendor " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), payment = Guid.NewGuid().ToString();
            // A party payment or receipt in cash, dated today, with no bill lines and a fresh id.
            Func<string, double, JObject> body = (party, total) => new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = party }, ["cash_bank"] = new JObject { ["id"] = Ledger("Cash") }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = total, ["payment_detail"] = new JArray(),
            };
            JObject paid = body(vendor, 2500.0);
            // The id is replaced so the payment's postings can be queried afterwards.
            paid["id"] = payment; paid["bank_charges_fc"] = 25.0; paid["delay_interest_fc"] = 40.0;
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", paid);
            // Trace: party debited 2500, Bank Charges debited 25, Interest Received debited 40,
            // and Cash credited 2500 + 25 + 40 = 2565.
            Assert.Equal("Bank Charges 0 25|Cash 1 2565|Interest Received 0 40|party 0 2500", company.Scalar("select group_concat(concat(if(t.party_id is null, l.name, 'party'), ' ', t.debit_credit, ' ', "
                + " round(t.amount)) order by if(t.party_id is null, l.name, 'party') separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + payment + "'"));

            // The receipt's customer is made inline, named from a slice of the payment's id.
            JObject received = body(JobDocuments.Party(company, "Customer", "Customer " + payment.Substring(0, 6), "", "27"), 500.0);
            received["bank_charges_fc"] = 10.0;
            // ShowFinancialPosting returns the postings for the body as a list of lines, each
            // naming its gl and amount.
            JArray shown = JArray.Parse(company.CallOk("ABDataService", "ShowFinancialPosting?VType=Receipt", received));
            // 500 received less 10 of bank charges leaves 490 on the Cash line.
            Assert.Equal(490.0, (double)shown.Single(p => (string)p["gl"]["id"] == Ledger("Cash"))["amount"]);
        }

        /// <summary>
        /// A saved GST set-off voucher is listed by its form so it can be opened for editing.
        /// </summary>
        [Fact]
        public void GST_set_off_is_listed_for_editing()
        {
            string id = Guid.NewGuid().ToString();
            // A set-off for this month of 5 of central tax input; the other tax heads are empty
            // objects.
            company.CallOk("ABDataService", "SaveUpdate_GSTAdjustmentVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["month"] = DateTime.Today.Month, ["year"] = DateTime.Today.Year, ["gstn_no"] = "", ["narration"] = "set off",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["central_tax"] = new JObject { ["itc_central_tax"] = 5.0 }, ["state_tax"] = new JObject(),
                ["integrated_tax"] = new JObject(), ["cess"] = new JObject(),
            });
            // The documents of the set-off form at the default location dated today.
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)ABGeneral.AbMenuMaster.FormGSTADJv, ["branch_id"] = Location, ["from_date"] = today, ["to_date"] = today, ["master_id"] = "", ["document_status"] = 0,
            }));
            // The voucher must appear once and be typed as the internal GST adjustment voucher.
            Assert.Equal((int)ABGeneral.AbMenuMaster.INT_GST_ADJUSTMENT_VOUCHER, (int)listed.Single(r => (string)r["id"] == id)["vtype"]);
        }

        /// <summary>
        /// A rejected journal to CGST Input must not add to the central tax credit available for
        /// set-off.
        /// </summary>
        [Fact]
        public void Rejected_journal_is_left_out_of_the_input_credit_to_set_off()
        {
            // The central tax credit available for this month's set-off, read afresh on each call
            // from the first row returned.
            Func<double> available = () => (double)JArray.Parse(company.CallOk("ABDataService", "GetGSTAdjustmentBalance?month=" + DateTime.Today.Month + "&year=" + DateTime.Today.Year
                + "&vid=&vdate=" + today + "&gstn_no="))[0]["available_central_tax"];
            // Taken before the journal, so the check compares like with like.
            double before = available();
            // 5200 is above the 5000 auto-approval limit, so the journal waits and is then
            // rejected.
            DecidedJournal(Ledger("CGST Input"), 5200, ABGeneral.AbApprovalStatus.REJECTED);
            // Compared to two decimal places: the rejected 5200 must leave the available credit as
            // it was.
            Assert.Equal(before, available(), 2);
        }

        /// <summary>
        /// A payment voucher searched for by its number comes back with the amount of its lines.
        /// </summary>
        [Fact]
        public void Payment_voucher_is_found_at_its_amount()
        {
            string id = Guid.NewGuid().ToString();
            // Bank Charges debited and Cash credited 2000.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "upkeep", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                ["ledger_detail"] = new JArray(Line(Ledger("Bank Charges"), 0, 2000), Line(Ledger("Cash"), 1, 2000)),
            });
            // The search value is the number the service gave this payment, read from
            // tr_cash_bank; the search is limited to payments dated today.
            JArray found = JArray.Parse(company.CallOk("ABDataService", "SearchVoucher", new JObject
            {
                ["search_value"] = company.Scalar("select vno from tr_cash_bank where id = '" + id + "'"), ["voucher_type"] = (int)ABGeneral.AbMenuMaster.Payment, ["date_from"] = today, ["date_to"] = today,
            }));
            // The row for this voucher must report 2000.
            Assert.Equal(2000.0, (double)found.Single(r => (string)r["vid"] == id)["amount"]);
        }

        /// <summary>
        /// An advance receipt edited and saved again replaces its GSTR-1 advance figures rather
        /// than adding to them.
        /// </summary>
        [Fact]
        public void Advance_receipt_shown_and_saved_again_keeps_its_tax_lines_in_the_GSTR1_advances()
        {
            string item = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
            // The customer's place of supply is state 29, which the report filter below selects
            // on, and it gets a new GSTIN from OutsideServices.
            string customer = JobDocuments.Party(company, "Customer", "Advance buyer " + item.Substring(0, 6), OutsideServices.NewGstin("29"), "29");
            // A service item that the advance detail names.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["type"] = (int)ABGeneral.AbItemType.Service, ["name"] = "Service " + item.Substring(0, 6),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The advance is the credit line of 11200 on the ledger the customer sits under.
            JObject advance = Line(company.Scalar("select under_ledger_id from mst_party where id = '" + customer + "'"), 1, 11200);
            // Line gave the party an empty object, so its id is filled in place.
            advance["party"]["id"] = customer;
            // 11200 = 10000 taxable + 1200 IGST, which is 12 % of 10000.
            advance["advance_payment_detail"] = new JArray(new JObject { ["item_id"] = item, ["amount"] = 11200.0, ["taxable"] = 10000.0, ["igst"] = 1200.0 });
            // The Cash debit of 11200 balances the advance line.
            JObject receipt = Voucher(id, Line(Ledger("Cash"), 0, 11200), advance);
            // Marks the receipt as an advance receipt.
            receipt["payment_voucher_type"] = (int)ABGeneral.AbPaymentVoucherType.AdvanceReceipt;
            // GSTR-1's advances received (3071) of Karnataka at 12 %, taxable and IGST, less what they were before the receipt.
            Func<string, double> received = column => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)ABGeneral.AbMenuMaster.ABGST_GSTR1_TaxLiability, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            })).Where(r => ((string)r["place_of_supply"]).StartsWith("29") && (double)r["tax_rate"] == 12).Sum(r => (double)r[column]);
            // Baselines taken before the save, so the checks below measure only what this receipt
            // adds.
            double taxable = received("taxable"), igst = received("igst");
            // The first save, as new.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", receipt);
            // Each call displays the stored receipt, rewrites its amounts, saves it as an edit and
            // returns the change in taxable and IGST against the baseline.
            Func<double, string> resaved = amount =>
            {
                // The receipt as the edit form receives it.
                JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_PaymentReceiptVoucher?vtype=Receipt&id=" + id));
                // The narration changes so the edit is not a pure resave.
                shown["narration"] = "edited";
                foreach (JToken line in shown["ledger_detail"])
                {
                    // Every line gets the same amount in both currencies, so the voucher stays
                    // balanced.
                    line["amount_fc"] = line["amount_lc"] = amount;
                    // Splits the gross amount back at 12 %: taxable = amount / 1.12 and IGST =
                    // amount × 0.12 / 1.12; for 11200 that is 10000 and 1200.
                    foreach (JToken part in line["advance_payment_detail"]) { part["amount"] = amount; part["taxable"] = amount / 1.12; part["igst"] = amount * 0.12 / 1.12; }
                }
                // Saved with is_new_mode=false, as an edit of the same id.
                company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=false", shown);
                // Rounded to two places so the float error of the division does not spoil the
                // comparison.
                return Math.Round(received("taxable") - taxable, 2) + " " + Math.Round(received("igst") - igst, 2);
            };
            // The edit keeps 11200, so the report must still show 10000 and 1200 once, not twice.
            Assert.Equal("10000 1200", resaved(11200));
            // Halving to 5600 gives 5000 and 600 over the baseline, replacing the earlier 10000
            // and 1200 rather than adding to them.
            Assert.Equal("5000 600", resaved(5600));
        }

        /// <summary>
        /// The cheque number on a payment's bank line appears on that payment's book row in the
        /// bank reconciliation.
        /// </summary>
        [Fact]
        public void Cheque_number_of_a_payment_s_bank_line_is_on_its_book_row_in_the_reconciliation()
        {
            string bank = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
            // A new ledger of cash_bank_type Bank under Bank Accounts, named from its own id.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Cheque Bank " + bank.Substring(0, 6), ["cash_bank_type"] = (int)ABGeneral.AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "CB" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The bank line is a credit of 700 and carries the cheque number as tender_no.
            JObject cheque = Line(bank, 1, 700);
            cheque["tender_no"] = "110022";
            // Bank Charges debited 700 against the new bank.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "rent", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                ["ledger_detail"] = new JArray(Line(Ledger("Bank Charges"), 0, 700), cheque),
            });
            // Pending rows of the new bank for today; Single() holds because this payment is the
            // only posting to it.
            JToken book = JArray.Parse(company.CallOk("ABDataService", "GetBankReconciliation?bank_gl_id=" + bank + "&from_date=" + today + "&to_date=" + today + "&pending_type=1&date_filter_on=0")).Single();
            // The row must name this payment and carry the cheque number from the bank line.
            Assert.Equal(id + " 110022", (string)book["vid"] + " " + (string)book["cheque_no"]);
        }

        /// <summary>
        /// The balance GetPartyInfo gives for a new sales invoice is what the customer owes.
        /// </summary>
        [Fact]
        public void Party_balance_of_a_new_document_is_what_the_customer_owes()
        {
            string customer = JobDocuments.Party(company, "Customer", "Buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // A debit of 11350 on the ledger the customer sits under, with the customer set as the
            // line's party.
            JObject owed = Line(company.Scalar("select under_ledger_id from mst_party where id = '" + customer + "'"), 0, 11350);
            owed["party"] = new JObject { ["id"] = customer };
            // The journal credits Cash with the same 11350.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "owed", ["voucher_number"] = new JObject(),
                ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(owed, Line(Ledger("Cash"), 1, 11350)),
            });
            // The customer is new, so the balance is exactly the 11350 the journal debited.
            Assert.Equal(11350.0, Balance(customer));
        }

        /// <summary>
        /// Cancelling an invoice and a payment takes them out of every balance a user reads.
        /// </summary>
        [Fact]
        public void Cancelled_invoice_and_payment_are_no_longer_counted_in_the_balances_a_user_reads()
        {
            string customer = JobDocuments.Party(company, "Customer", "Buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), cash = Ledger("Cash"), payment = Guid.NewGuid().ToString();
            // The customer's balance for a new invoice and in its short list, the sales ledger's as it is picked, what the bank has passed of cash.
            Func<string> balances = () => Balance(customer) + " " + (double)JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=ACTypeCustomer&new_id=" + customer +
                "&master_type=Customer")).Single()["balance"] + " " + (double)JObject.Parse(company.CallOk("ABDataService", "GetLedgerInfo?ledger_id=" + Ledger("Sales") +
                "&location_id=&voucher_id=&voucher_date=" + today))["balance"] + " " + (string)company.Call("ABDataService", "GetBankClearedBalance?bank_gl_id=" + cash + "&to_date=" + today + "&vid=")["IDValue"];
            // Captured before anything is posted, so the final comparison expects the
            // cancellations to undo every one of the four figures.
            string before = balances();
            // The assertion after the save expects 4 × 800 = 3200 owed.
            JObject invoice = JobDocuments.Document(company, customer, Location, 4, 800, today);
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = Ledger("Sales") };
            // The invoice's item was set to post to Sales just before this save.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // Checks that the invoice really moved the balance, so the final equality is not true
            // only because nothing happened.
            Assert.Equal(3200.0, Balance(customer));
            // Rent debited and Cash credited 300, dated today.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", Voucher(payment, Line(Ledger("Rent"), 0, 300), Line(cash, 1, 300)));
            // Marks the payment's Cash credit of 300 as cleared, so the cleared balance moves and
            // has to move back on cancel. The clearing date goes in the "/Date(ms)/" JSON form,
            // milliseconds since the Unix epoch.
            company.CallOk("ABDataService", "SaveBankReconciliation", new JArray(new JObject
            {
                ["vid"] = payment, ["gl_id"] = cash, ["amount"] = 300.0, ["debit_credit"] = 1, ["clearing_date"] = "/Date(" + (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds + ")/",
                ["cheque_no"] = "", ["contra_glid"] = "", ["contra_party_id"] = "",
            }));
            // Cancels by voucher type and id, with an empty voucher number and a remark.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Sales&voucher_id=" + invoice["id"] + "&voucher_no=&remark=wrong");
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Payment&voucher_id=" + payment + "&voucher_no=&remark=wrong");
            // Party balance, short-list balance, Sales ledger balance and cleared cash must all
            // read as before.
            Assert.Equal(before, balances());
        }

        /// <summary>
        /// Cancelling a party payment gives its bill back in full, so a later payment can settle
        /// the whole amount.
        /// </summary>
        [Fact]
        public void Cancelled_party_payment_gives_its_bill_back_to_be_paid_in_full()
        {
            // A vendor owing the opening bill of 2000.
            string vendor = VendorOwedABill();
            // Pays 1000 of the bill and cancels that payment at once.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Payment&voucher_id=" + PayBill(vendor, 1000.0) + "&voucher_no=&remark=wrong");
            // PayBill reads the open bills again, so 2000 is set against the bill as the cancel
            // left it.
            PayBill(vendor, 2000.0);
            // After the full 2000 no bill stays open, and CallOk is expected to bring no body
            // back.
            Assert.Null(company.CallOk("ABDataService", "GetBillOutstanding?party_id=" + vendor + "&location_id=" + Location)); // no bill left open
        }

        /// <summary>
        /// Each voucher form's list gives its own voucher the vtype of that kind.
        /// </summary>
        [Fact]
        public void Journal_payment_and_receipt_vouchers_are_listed_by_their_forms()
        {
            // Fresh ids so each voucher can be found in its list.
            string journal = Guid.NewGuid().ToString(), payment = Guid.NewGuid().ToString(), receipt = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", Voucher(journal, Line(Ledger("Rent"), 0, 500), Line(Ledger("Cash"), 1, 500)));
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", Voucher(payment, Line(Ledger("Rent"), 0, 300), Line(Ledger("Cash"), 1, 300)));
            // The receipt reverses the sides: Cash debited and Rent credited 200.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", Voucher(receipt, Line(Ledger("Cash"), 0, 200), Line(Ledger("Rent"), 1, 200)));
            // Lists today's documents of a form at the default location and returns the vtype of
            // the row with the given id; Single() fails if it is missing or listed twice.
            Func<ABGeneral.AbMenuMaster, string, int> listed = (form, id) => (int)JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)form, ["branch_id"] = Location, ["from_date"] = today, ["to_date"] = today, ["master_id"] = "", ["document_status"] = 0,
            })).Single(r => (string)r["id"] == id)["vtype"];
            // Journal, payment and receipt forms give ACC_JOURNAL, Payment and Receipt
            // respectively.
            Assert.Equal(new[] { (int)ABGeneral.AbMenuMaster.ACC_JOURNAL, (int)ABGeneral.AbMenuMaster.Payment, (int)ABGeneral.AbMenuMaster.Receipt }, new[] {
                listed(ABGeneral.AbMenuMaster.FormJVJournalVoucher, journal), listed(ABGeneral.AbMenuMaster.FormPaymentVoucher, payment), listed(ABGeneral.AbMenuMaster.FormReceiptsVoucher, receipt) });
        }

        /// <summary>
        /// With negative cash not allowed, a payment that would drive Cash below zero is refused.
        /// </summary>
        [Fact]
        public void Cash_paid_beyond_its_balance_is_refused_where_negative_cash_is_not_allowed()
        {
            // The update URL needs both the enterprise and the company id.
            string setup = "Update_CompanyFinanceSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The whole setup is read, so only allow_negative_cash changes when it is saved back.
            JObject finance = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyFinanceSetup?company_id=" + company.CompanyId));
            finance["allow_negative_cash"] = false;
            // Saved before the payment so the refusal applies to it; the try below ensures the
            // flag is set back.
            company.CallOk("ABConfigurationService", setup, finance);
            try
            {
                // A payment of 1e9 out of Cash with Rent as the other side, sent with Call because
                // its refusal is read.
                JObject answer = company.Call("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true",
                    Voucher(Guid.NewGuid().ToString(), Line(Ledger("Rent"), 0, 1e9), Line(Ledger("Cash"), 1, 1e9)));
                // Only the end of the message is checked; what comes before it is left open.
                Assert.EndsWith("for ledger: Cash, now going negative", (string)answer["Message"]);
            }
            finally
            {
                // Sets the flag to true and saves, even when the assertion failed.
                finance["allow_negative_cash"] = true;
                company.CallOk("ABConfigurationService", setup, finance);
            }
        }

        /// <summary>A new vendor owed the opening bill OB-9 of 2000; its id.</summary>
        private string VendorOwedABill()
        {
            // A new vendor in state 27 with no GSTIN.
            string vendor = JobDocuments.Party(company, "Vendor", "Vendor " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // One opening bill, OB-9, on the credit side (1) for 2000 in INR at a rate of 1 at the
            // default location; the call takes an array, so several bills could be saved at once.
            company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + vendor + "&voucher_type=Vendor", new JArray(new JObject
            {
                ["bill_id"] = Guid.NewGuid().ToString(), ["bill_no"] = "OB-9", ["bill_date"] = "2026-03-20", ["debit_credit"] = 1, ["outstanding_fc"] = 2000.0, ["outstanding_lc"] = 2000.0,
                ["conversion_rate"] = 1, ["currency"] = "INR", ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = vendor },
            }));
            return vendor;
        }

        /// <summary>A payment of today in cash to the vendor of the amount given against its first open bill; its id.</summary>
        private string PayBill(string vendor, double amount)
        {
            // The payment's id is fixed here so it can be returned.
            string payment = Guid.NewGuid().ToString();
            // The vendor's open bills at the default location, in the order the service returns
            // them.
            JArray bills = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?party_id=" + vendor + "&location_id=" + Location));
            // Only the first bill's adjust_now is set; any other bills go back as the service sent
            // them.
            bills[0]["adjust_now"] = amount;
            // The whole bill list goes as payment_detail, in cash, with total_fc equal to the
            // amount adjusted.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = payment, ["vdate"] = today, ["party"] = new JObject { ["id"] = vendor }, ["cash_bank"] = new JObject { ["id"] = Ledger("Cash") },
                ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = amount, ["payment_detail"] = bills,
            });
            return payment;
        }

        /// <summary>What the customer owes today, as GetPartyInfo gives it for a new sales invoice.</summary>
        private double Balance(string customer)
        {
            // An empty location and voucher id with today's date and vtype SalesInvoice ask as a
            // new sales invoice would, and the answer's balance is returned.
            return (double)JObject.Parse(company.CallOk("ABDataService", "GetPartyInfo?party_id=" + customer + "&location_id=&voucher_id=&voucher_date=" + today + "&vtype=SalesInvoice"))["balance"];
        }

        /// <summary>A voucher of today from the default location with the ledger lines given, as the client sends it.</summary>
        private JObject Voucher(string id, params JObject[] lines)
        {
            // Dated today at the default location, in INR at a rate of 1, with the caller's lines
            // in the order given; balancing them is left to the caller.
            return new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "listed", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(lines),
            };
        }

        /// <summary>
        /// The profit and loss by month, by location and by project each put a payment in its own
        /// column: 1000 at the default location and 2000 at a new depot for a new project.
        /// </summary>
        [Fact]
        public void Profit_and_loss_by_month_location_and_project_gives_each_its_own_postings()
        {
            // The depot and project are new, so only this test's payments belong to them.
            string upkeep = Guid.NewGuid().ToString(), depot = Depot(), project = Guid.NewGuid().ToString();
            // The first of the current month; every date and period below is derived from it.
            DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // A new upkeep ledger, so its row holds only these payments.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = upkeep, ["name"] = "Upkeep " + upkeep.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "UK" + upkeep.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            // A new work project that the second payment names.
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject { ["id"] = project, ["name"] = "Bridge " + project.Substring(0, 6) });
            // Nothing three months back, 1,000 at the default location two months back, 2,000 at the depot for the project last month.
            foreach (var paid in new[] { Tuple.Create(-2, Location, 1000.0, ""), Tuple.Create(-1, depot, 2000.0, project) })
            {
                JObject expense = Line(upkeep, 0, paid.Item3);
                expense["project"] = new JObject { ["id"] = paid.Item4 };
                company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["vdate"] = month.AddMonths(paid.Item1).ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = paid.Item2 }, ["narration"] = "upkeep",
                    ["conversion_rate"] = 1, ["currency_code"] = "INR", ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                    ["ledger_detail"] = new JArray(expense, Line(Ledger("Cash"), 1, paid.Item3)),
                });
            }
            // The report period runs from three months back to the last day of the previous month;
            // the filter differs per report. Call returns the whole answer so the location and
            // project reports' column names can be read too.
            Func<ABGeneral.AbMenuMaster, string, string, JObject> report = (type, filter, value) => company.Call("ABReportService", "GetReportData?report_type=" + (int)type, new JObject
            {
                ["period_from"] = new JObject { ["value"] = month.AddMonths(-3).ToString("yyyy-MM-dd") }, ["period_to"] = new JObject { ["value"] = month.AddDays(-1).ToString("yyyy-MM-dd") },
                [filter] = new JObject { ["value"] = value },
            });
            // The ledger's closing in the column of each month, location or project the report names.
            Func<JObject, Func<int, string>, string> closing = (answer, column) => string.Join(" ", Enumerable.Range(1, 3).Select(i => (double)JArray.Parse(CompanyFixture.Ok(answer))
                .Single(r => (string)r["voucher_id"] == upkeep)["Closing_" + column(i)]));
            // Month columns are named by month number: i = 1, 2, 3 gives months −3, −2, −1,
            // reading 0, 1000 and 2000.
            Assert.Equal("0 1000 2000", closing(report(ABGeneral.AbMenuMaster.ProfitLossStatement_MonthWise, "skip_zero", "0"), i => month.AddMonths(i - 4).Month.ToString()));
            // The two location ids, comma-joined, as the location filter.
            JObject locations = report(ABGeneral.AbMenuMaster.ProfitLossStatement_LocationWise, "location", Location + "," + depot);
            // Column names come joined by '|' with a trailing '|', in the filter's order.
            Assert.Equal(company.Scalar("select name from mst_location where id = '" + Location + "'") + "|Depot " + depot.Substring(0, 6) + "|", (string)locations["JsonDataTableExtn2"]);
            // Column 1 is the default location's 1000, column 2 the depot's 2000, and column 3,
            // past the two locations, reads 0.
            Assert.Equal("1000 2000 0", closing(locations, i => i.ToString()));
            JObject projects = report(ABGeneral.AbMenuMaster.ProfitLossStatement_ProjectWise, "project", project);
            // One project, so one name in the column list.
            Assert.Equal("Bridge " + project.Substring(0, 6) + "|", (string)projects["JsonDataTableExtn2"]);
            // Only the 2000 payment named the project, so it alone fills column 1.
            Assert.Equal("2000 0 0", closing(projects, i => i.ToString()));
        }

        /// <summary>A new location like the default one; its id.</summary>
        private string Depot()
        {
            // The new location's id, also the source of its name.
            string depot = Guid.NewGuid().ToString();
            // The default location's own record, so the new one gets every field the save needs.
            JObject branch = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + Location));
            // New id and name, an empty code, and predefined set to false so it is saved as an
            // ordinary location.
            branch["id"] = depot; branch["name"] = "Depot " + depot.Substring(0, 6); branch["code_config"] = new JObject { ["code"] = "" }; branch["predefined"] = false;
            // Saved as new; the id is returned for the caller.
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", branch);
            return depot;
        }

        /// <summary>
        /// In the monthly profit and loss a loss month and a profit month net to the same total as
        /// the whole-period statement.
        /// </summary>
        [Fact]
        public void Profit_and_loss_by_month_nets_a_loss_month_and_a_profit_month_as_the_period_does()
        {
            // A location of its own, so the location filter sees only these two journals.
            string depot = Depot();
            // The first of the current month; the journals fall two months and one month before
            // it.
            DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // Rent of 18,490 two months back, interest of 1,790 received last month, at a location of its own.
            foreach (var voucher in new[] { Tuple.Create(-2, Line(Ledger("Rent"), 0, 18490), Line(Ledger("Cash"), 1, 18490)),
                Tuple.Create(-1, Line(Ledger("Cash"), 0, 1790), Line(Ledger("Interest Received"), 1, 1790)) })
            {
                // Voucher dates it today at the default location; both are replaced on the next
                // line.
                JObject journal = Voucher(Guid.NewGuid().ToString(), voucher.Item2, voucher.Item3);
                journal["vdate"] = month.AddMonths(voucher.Item1).ToString("yyyy-MM-dd"); journal["location"] = new JObject { ["id"] = depot };
                // Rent debited 18490 against Cash, then Cash debited 1790 against Interest
                // Received.
                company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", journal);
            }
            // The Net Profit row for the two months at the depot.
            Func<ABGeneral.AbMenuMaster, JToken> net = type => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)type, new JObject
            {
                ["period_from"] = new JObject { ["value"] = month.AddMonths(-2).ToString("yyyy-MM-dd") }, ["period_to"] = new JObject { ["value"] = month.AddDays(-1).ToString("yyyy-MM-dd") },
                ["location"] = new JObject { ["value"] = depot },
            })).Single(r => (string)r["Name"] == "Net Profit");
            JToken by_month = net(ABGeneral.AbMenuMaster.ProfitLossStatement_MonthWise);
            // Trace: −18490 in the loss month, 1790 in the profit month, total −18490 + 1790 =
            // −16700.
            Assert.Equal("-18490 1790 -16700", (double)by_month["Closing_" + month.AddMonths(-2).Month] + " " + (double)by_month["Closing_" + month.AddMonths(-1).Month] + " " + (double)by_month["Closing_Total"]);
            // The ordinary profit and loss over the same period must agree with the monthly total.
            Assert.Equal(-16700.0, (double)net(ABGeneral.AbMenuMaster.RPT_PROFIT_AND_LOSS)["Closing"]);
        }

        /// <summary>
        /// The printed balance sheet shows one closing column and none of the numbered closing
        /// columns.
        /// </summary>
        [Fact]
        public void Balance_sheet_prints_its_closing_without_the_account_wise_statement_s_columns()
        {
            // The enum is concatenated without an (int) cast, so the URL carries its name rather
            // than its number; view_id is empty.
            JObject printed = company.Call("ABReportService", "GetReportPrintPDF?report_type=" + ABGeneral.AbMenuMaster.BALANCE_SHEET + "&view_id=", new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            });
            // Ok is run on the answer before the file is read.
            CompanyFixture.Ok(printed);
            // DocumentFile is a JSON array of byte values; ISO-8859-1 maps each byte to one
            // character, so the PDF's plain text can be searched as a string.
            string pdf = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(printed["DocumentFile"].Select(b => (byte)b).ToArray());
            Assert.Contains("Closing", pdf);
            // "Closing" present but "Closing 1" absent.
            Assert.DoesNotContain("Closing 1", pdf);
        }

        /// <summary>
        /// The group trial balance lists a ledger that has never been posted to.
        /// </summary>
        [Fact]
        public void Group_trial_balance_lists_the_ledgers_never_posted_to()
        {
            // The first by code of the company's ledgers with no row at all in the posting table;
            // the test needs one to exist.
            string idle = company.Scalar("select name from mst_ledger l where company_id = @c and not exists (select 1 from et_transaction_master t where t.gl_id = l.id) order by code limit 1");
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)ABGeneral.AbMenuMaster.Rpt_GroupTrialBalance, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            }));
            // Names are trimmed before the comparison.
            Assert.Contains(rows, r => ((string)r["name"]).Trim() == idle);
        }

        /// <summary>
        /// The two-sided balance sheet and profit and loss put each side under its head with equal
        /// totals, and the trading statement shows the fees beside the purchases.
        /// </summary>
        [Fact]
        public void Balance_sheet_and_profit_and_loss_of_two_sides_and_the_trading_statement_lay_out_each_side()
        {
            string fees = Guid.NewGuid().ToString(), name = "Fees " + fees.Substring(0, 6);
            // Saved without a code_config.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                // numbered in its group (31...), as the trading statement picks its ledgers
                ["id"] = fees, ["name"] = name, ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Direct Income'"),
            });
            // Cash debited 400 and Purchase debited 300 against Fees credited 700.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", Voucher(Guid.NewGuid().ToString(), Line(Ledger("Cash"), 0, 400), Line(Ledger("Purchase"), 0, 300), Line(fees, 1, 700)));
            // The three reports for today, each asked with skip_zero set to "1".
            Func<ABGeneral.AbMenuMaster, JArray> report = type => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)type, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today }, ["skip_zero"] = new JObject { ["value"] = "1" },
            }));
            // Balance sheet, profit and loss, and full trading and profit and loss statement.
            JArray sheet = report(ABGeneral.AbMenuMaster.BalanceSheetStatementV), profit = report(ABGeneral.AbMenuMaster.ProfitLossStatementV), full = report(ABGeneral.AbMenuMaster.ProfitLossFullStatement);
            // Each side under its head, the two totals equal.
            Assert.Equal("Liabilities|Assets Expenses|Income", sheet[0]["Name"] + "|" + sheet[0]["Name_Right"] + " " + profit[0]["Name"] + "|" + profit[0]["Name_Right"]);
            // The last row of each report carries its totals; the left and right closings must be
            // equal.
            Assert.All(new[] { sheet, profit }, rows => Assert.Equal((double)rows.Last["Closing"], (double)rows.Last["Closing_Right"]));
            // The trading account: the fees beside the purchases, totalled by the larger side.
            JToken trading = full.First(r => ((string)r["Name_Right"]).Trim() == "Direct Income");
            // The fees row must sit on the right side with its 700.
            Assert.Equal(700.0, (double)full.Single(r => ((string)r["Name_Right"]).Trim() == name)["Closing_Right"]);
            // The first Direct Income row is the head of the trading block; the first Total row
            // must carry the larger of its two sides.
            Assert.Equal(Math.Max((double)trading["Closing"], (double)trading["Closing_Right"]), (double)full.First(r => (string)r["Name"] == "Total")["Closing"]);
        }

        /// <summary>
        /// A vendor debit note debits the vendor and a credit note credits it, and each leaves a
        /// bill on the same side as its posting.
        /// </summary>
        [Fact]
        public void A_debit_note_to_a_vendor_debits_it_and_a_credit_note_credits_it_as_their_bills()
        {
            // The vendor both notes are raised to.
            string vendor = JobDocuments.Party(company, "Vendor", "Vendor " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // Saves a vendor document of the given vtype and returns its postings as "ledger
            // side", ordered by name and joined by ', ', then ' / bill ' and the side of each bill
            // it leaves.
            Func<string, string> note = vtype =>
            {
                // A document for the vendor dated on a day no other test in this class posts on.
                JObject doc = JobDocuments.Document(company, vendor, Location, 3, 100, "2099-06-10");
                // Its item posts to Purchase.
                doc["item_detail"][0]["posting_gl"] = new JObject { ["id"] = Ledger("Purchase") };
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", doc);
                // The debit note must read "Purchase 1, Sundry Creditors 0 / bill 0", and the
                // credit note the reverse on every part.
                return company.Scalar("select concat(group_concat(concat(l.name, ' ', t.debit_credit) order by l.name separator ', '), ' / bill ', "
                    + " (select group_concat(debit_credit) from et_bill_outstanding where vid = '" + doc["id"] + "')) from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + doc["id"] + "'");
            };
            // Before: both posted as a purchase (the vendor credited) and both bills debit.
            Assert.Equal("Purchase 1, Sundry Creditors 0 / bill 0|Purchase 0, Sundry Creditors 1 / bill 1", note("PurchaseDebitNote") + "|" + note("PurchaseCreditNote"));
        }

        /// <summary>
        /// A debit note to a customer credits its tax to the CGST and SGST output ledgers.
        /// </summary>
        [Fact]
        public void A_debit_note_to_a_customer_books_its_tax_to_the_output_ledgers()
        {
            // A unique tag for names and a fixed day no other test in this class posts on.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = "2099-06-11", buyer = JobDocuments.Party(company, "Customer", "Buyer " + tag, "", "27");
            // A taxed item made by JobDocuments for the note.
            string item = JobDocuments.TaxedItem(company, "730890", "Rail " + tag, vdate, OutsideServices.NewGstin("27"), 5, 100);
            // After the note is saved, only ledgers whose name contains GST are read: each output
            // ledger must be credited 12, and no input ledger may appear.
            string note = JobDocuments.Invoice(company, "DebitNote", vdate, buyer, "", ABGeneral.AbSalesGSTType.B2B, item, 2, 100, "Sales");
            // Before: CGST Input and SGST Input credited.
            Assert.Equal("CGST Output 1 12|SGST Output 1 12", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + note + "' and l.name like '%GST%'"));
        }

        /// <summary>
        /// A debit note to a registered customer appears in GSTR-1's credit and debit notes as a
        /// debit note and not in GSTR-2.
        /// </summary>
        [Fact]
        public void A_debit_note_to_a_customer_is_a_GSTR1_debit_note_and_no_GSTR2_note()
        {
            // The customer gets its own new GSTIN, also passed to the note.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = "2099-06-12", gstin = OutsideServices.NewGstin("27");
            // JobDocuments.CompanyGstin runs before the note is made.
            JobDocuments.CompanyGstin(company);
            string item = JobDocuments.TaxedItem(company, "730890", "Bar " + tag, vdate, OutsideServices.NewGstin("27"), 5, 100);
            string note = JobDocuments.Invoice(company, "DebitNote", vdate, JobDocuments.Party(company, "Customer", "Noted " + tag, gstin, "27"), gstin, ABGeneral.AbSalesGSTType.B2B, item, 2, 100, "Sales");
            // For a report, the document_type of each row of this note, or its type where
            // document_type is absent, comma-joined; an empty string means the note is not in that
            // report.
            Func<ABGeneral.AbMenuMaster, string> listed = report => string.Join(",", JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, new JObject
            {
                ["period_from"] = new JObject { ["value"] = vdate }, ["period_to"] = new JObject { ["value"] = vdate },
            })).Where(r => (string)r["voucher_id"] == note).Select(r => (string)(r["document_type"] ?? r["type"])));
            // Before: a note of GSTR-2 ('|Credit/Debit Note'), none of GSTR-1's.
            Assert.Equal("D|", listed(ABGeneral.AbMenuMaster.RPT_GSTR1_CDNR) + "|" + listed(ABGeneral.AbMenuMaster.GSTR2));
        }

        /// <summary>
        /// A sales return of an item marked gst_input_not_applicable credits the customer 224, the
        /// 200 of goods plus the 24 of tax its sale charged, and debits Sales only 200.
        /// </summary>
        [Fact]
        public void A_sales_return_of_an_item_of_no_GST_input_credits_the_customer_what_its_sale_charged()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = "2099-06-13", buyer = JobDocuments.Party(company, "Customer", "Returner " + tag, "", "27");
            string item = JobDocuments.TaxedItem(company, "730890", "Rod " + tag, vdate, OutsideServices.NewGstin("27"), 5, 100);
            // The edit hook sets the first item line's gst_input_not_applicable before the save.
            // The query below drops every ledger whose name contains GST, and ordering by party_id
            // is null puts the party row first.
            string back = JobDocuments.Invoice(company, "SalesReturn", vdate, buyer, "", ABGeneral.AbSalesGSTType.B2B, item, 2, 100, "Sales",
                edit: r => r.item_detail[0].misc_item_properties.gst_input_not_applicable = true);
            // Before: 'party 1 248|Sales 0 224' (the tax in Sales as well as in Output).
            Assert.Equal("party 1 224|Sales 0 200", company.Scalar("select group_concat(concat(if(t.party_id is null, l.name, 'party'), ' ', t.debit_credit, ' ', round(t.amount)) order by t.party_id is null separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + back + "' and l.name not like '%GST%'"));
        }

        /// <summary>
        /// A journal whose lines balance exactly posts no round-off line.
        /// </summary>
        [Fact]
        public void Journal_whose_lines_balance_posts_no_round_off()
        {
            // Two new expense ledgers and a fixed voucher id so the postings can be read.
            string postage = Guid.NewGuid().ToString(), courier = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
            // Each ledger is named from its own id under Indirect Expenses.
            foreach (var ledger in new[] { Tuple.Create(postage, "Postage "), Tuple.Create(courier, "Courier ") })
            {
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
                {
                    ["id"] = ledger.Item1, ["name"] = ledger.Item2 + ledger.Item1.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "PC" + ledger.Item1.Substring(0, 6) },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
                });
            }
            // 0.1 + 0.2 against 0.3: before, the sum's binary error left a difference that posted a Round Off line of 0.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2061-03-14", ["location"] = new JObject { ["id"] = Location }, ["narration"] = "stamps",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(),
                ["ledger_detail"] = new JArray(Line(postage, 0, 0.1), Line(courier, 0, 0.2), Line(Ledger("Cash"), 1, 0.3)),
            });
            // Three rows only: substring_index keeps the first word of each name, dropping the id
            // suffix, and round(t.amount, 2) gives 0.30, 0.20 and 0.10.
            Assert.Equal("Cash 1 0.30|Courier 0 0.20|Postage 0 0.10", company.Scalar("select group_concat(concat(substring_index(l.name, ' ', 1), ' ', t.debit_credit, ' ', round(t.amount, 2)) order by l.name separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + id + "'"));
        }

        /// <summary>
        /// A sales challan export must not pick up an invoice saved with vtype=Invoice.
        /// </summary>
        [Fact]
        public void Sales_invoice_is_not_exported_as_a_sales_challan()
        {
            // A fixed day no other test in this class posts on, and a new customer.
            string day = "2061-05-22", customer = JobDocuments.Party(company, "Customer", "Customer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            JObject invoice = JobDocuments.Document(company, customer, Location, 2, 150, day);
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = Ledger("Sales") };
            // Saved as an invoice on that day, posting to Sales.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Invoice&is_new_mode=true", invoice);
            // Before, the challan export read every invoice of the period (with the vtype filter alone, every one saved as Invoice).
            JObject answer = company.Call("ABImportService", "ExportVoucherToExcel?master_type=ChallanSales&from_date=" + day + "&to_date=" + day);
            // An OK code together with "No Data for given period" means the period held no
            // challan, so the invoice was not counted as one.
            Assert.Equal((int)ABGeneral.APIReturnCode.OK + " No Data for given period", (int)answer["ReturnCode"] + " " + (string)answer["Message"]);
        }

        /// <summary>
        /// A payment reminder sent without salesman, territory or category filters must still
        /// succeed; CallOk is the whole check.
        /// </summary>
        [Fact]
        public void Payment_reminder_with_its_salesman_territory_and_category_filters_left_out_is_answered()
        {
            // Before, a filter left out (null) threw and the reminder failed with a general error.
            company.CallOk("ABReportService", "GeneratePaymentReminder?period_from=2099-07-01&period_to=2099-07-31&party_ids=&view_id=&print_type=0&action=" + ABGeneral.PrintOption.NoEmail);
        }

        /// <summary>
        /// The FTA audit file built while the print name holds an ampersand must parse as XML, and
        /// the name must read back unchanged.
        /// </summary>
        [Fact]
        public void FTA_audit_file_of_a_print_name_with_an_ampersand_is_well_formed()
        {
            // Before, the name went in unescaped and the file did not parse.
            WithPrintName("Asha & Sons", () => Assert.Equal("Asha & Sons", (string)System.Xml.Linq.XDocument.Parse(company.CallOk("ABReportService",
                "DownloadFTAVATAuditFile?from_date=2099-08-01&to_date=2099-08-01")).Root.Element("CompInfo").Element("TaxablePersonNameAr")));
        }

        /// <summary>
        /// The VAT return built while the print name holds an ampersand must carry it escaped as
        /// &amp;amp; inside nameArabic.
        /// </summary>
        [Fact]
        public void VAT_return_of_a_print_name_with_an_ampersand_escapes_it()
        {
            // Before: '<nameArabic>Asha & Sons</nameArabic>'.
            WithPrintName("Asha & Sons", () => Assert.Contains("<nameArabic>Asha &amp; Sons</nameArabic>", company.CallOk("ABReportService", "GetVATReturn_MiddleEastJson",
                new JObject { ["period_from"] = new JObject { ["value"] = "2099-08-01" }, ["period_to"] = new JObject { ["value"] = "2099-08-31" } })));
        }

        /// <summary>
        /// A report printed with no view_id must take the enterprise's own default view ahead of a
        /// default view shared across enterprises.
        /// </summary>
        [Fact]
        public void Report_printed_without_a_view_takes_the_enterprise_s_own_default_view_before_a_shared_one()
        {
            // Two fresh view ids, and the group trial balance's report type as a number string for
            // the insert.
            string own = Guid.NewGuid().ToString(), shared = Guid.NewGuid().ToString(), type = ((int)ABGeneral.AbMenuMaster.Rpt_GroupTrialBalance).ToString();
            // Both views are defaults for the same report: the own one carries the enterprise id,
            // the shared one null, and each has a title the print can be checked for.
            company.Scalar("insert into con_report_view (id, enterprise_id, name, title, print_company_name, report_type, is_default) values ('" + own + "', '" + company.LoggedIn["enterprise_id"]
                + "', 'Own', 'Own group trial', 1, " + type + ", 1), ('" + shared + "', null, 'Shared', 'Shared group trial', 1, " + type + ", 1)");
            // The views would stay in the table, so the print runs in a try whose finally deletes
            // both.
            try
            {
                // Before, the shared default came first and the print was refused ('Invalid view_id').
                JObject printed = company.Call("ABReportService", "GetReportPrintPDF?report_type=" + ABGeneral.AbMenuMaster.Rpt_GroupTrialBalance + "&view_id=", new JObject
                {
                    ["period_from"] = new JObject { ["value"] = "2099-09-01" }, ["period_to"] = new JObject { ["value"] = "2099-09-01" },
                });
                // Ok is run on the answer before the file is read.
                CompanyFixture.Ok(printed);
                // The print must carry the own view's title.
                Assert.Contains("Own group trial", System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(printed["DocumentFile"].Select(b => (byte)b).ToArray()));
            }
            finally
            {
                // Removes both views even when an assertion failed.
                company.Scalar("delete from con_report_view where id in ('" + own + "', '" + shared + "')");
            }
        }

        /// <summary>A journal of amount to the ledger from Cash, over the limit of a one-level approval, decided by its approver; its id.</summary>
        private string DecidedJournal(string ledger, double amount, ABGeneral.AbApprovalStatus decision)
        {
            // A fresh Guid as the approver's user id and a fixed journal id to find the pending
            // entry.
            string approver = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
            // The approval rule for journals: the given level, one approver at level one, no level
            // two, and an auto-approval limit of 5000 that both callers' amounts exceed.
            Func<ABGeneral.ABApprovalRequiredAt, string, JObject> setup = (at, user) => new JObject
            {
                ["vtype"] = (int)ABGeneral.AbMenuMaster.ACC_JOURNAL, ["approval_required_at"] = (int)at, ["auto_approval_amount_limit"] = 5000, ["users_at_level_1"] = new JArray(user),
                ["users_at_level_2"] = new JArray(""), ["skip_vouchers"] = "", ["work_flow_id"] = "",
            };
            // Switched on before the journal is saved, so the journal falls under it.
            company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABGeneral.ABApprovalRequiredAt.SingleLevel, approver));
            try
            {
                // The given ledger debited and Cash credited by the amount, dated today at the
                // default location.
                company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
                {
                    ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "upkeep", ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                    ["category"] = new JObject(), ["ledger_detail"] = new JArray(Line(ledger, 0, amount), Line(Ledger("Cash"), 1, amount)),
                });
                // The approver's pending entry for this journal; its auth_id addresses the
                // decision.
                JToken waiting = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=1")).Single(r => (string)r["vid"] == id);
                // A level-one decision, final under a single-level rule.
                company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                {
                    ["vtype"] = (int)ABGeneral.AbMenuMaster.ACC_JOURNAL, ["vid"] = id, ["auth_id"] = waiting["auth_id"], ["current_level"] = 1, ["status"] = (int)decision, ["vdate"] = today,
                }));
            }
            finally
            {
                // Saves the rule back as NoApproval, so later journals are not held waiting.
                company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABGeneral.ABApprovalRequiredAt.NoApproval, ""));
            }
            return id;
        }

        /// <summary>Runs the job with the company's print name set to name, then sets it back.</summary>
        private void WithPrintName(string name, Action job)
        {
            // The company's basic setup as the form shows it, so only print_name changes when it
            // is saved back.
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            // The update URL needs both the enterprise and the company id.
            string update = "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The old value is kept as a token, so it is restored exactly, null included.
            JToken print_name = basic["print_name"];
            basic["print_name"] = name;
            company.CallOk("ABConfigurationService", update, basic);
            try
            {
                // The job runs while the new print name is saved; its assertions run inside the
                // try.
                job();
            }
            finally
            {
                // Restores the old print name and saves it, even when the job threw.
                basic["print_name"] = print_name;
                company.CallOk("ABConfigurationService", update, basic);
            }
        }

        private static JObject Line(string ledger, int debit_credit, double amount)
        {
            // A ledger line with a fresh id and an empty party object; 0 is the debit side and 1
            // the credit side, and the amount goes into both amount_fc and amount_lc, matching the
            // rate of 1 the vouchers send.
            return new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = ledger }, ["party"] = new JObject(), ["debit_credit"] = debit_credit, ["amount_fc"] = amount, ["amount_lc"] = amount };
        }
    }
}
