/*
 * Runs document and finance jobs against the running host through the shared company fixture. Each
 * test creates its own parties, ledgers and vouchers with new Guids, and checks the result through
 * the host's replies or through SQL with Scalar on the tables it posts to. Payment, Order and
 * Party build the common inputs, and Location looks up the default location again on every read.
 * The approval test changes a company-wide setting, and its finally block puts it back to no
 * approval before the other tests in the collection carry on. Several tests also check the host's
 * refusal messages by passing Call's reply straight to the assert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Documents and finance jobs through the running host, on the company of the "Company"
    /// collection: an order invoiced in part and then in bulk; a payment voucher over the auto
    /// approval limit of a single level approval setup approved; a sales invoice and a journal posted
    /// again on their recurring dates; a ledger's budget allocated, shown and deleted; a post-dated cheque
    /// taken by a receipt and returned; an ad-hoc adjustment undone; bank statement lines deleted;
    /// investments, prefixes and templates; a period closed; GST set off and input credit reversed;
    /// an invoice searched by number and deleted in bulk; a reference number used twice; estimates
    /// and requisitions; a bank entry cleared; an expense journal posted against its vendor;
    /// cash deposited into a bank; a customer's opening bill.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs3Tests
    {
        /// <summary>
        /// The collection fixture is shared, so ledgers, parties and settings created here are seen
        /// by every class in the "Company" collection.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// xUnit makes a new instance for each test, so this holds the date of the test run in
        /// yyyy-MM-dd.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs3Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// The lookup runs each time the property is read. It is not cached.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        [Fact]
        public void Bulk_invoicing_of_an_order_takes_only_what_invoices_saved_as_sales_left()
        {
            // This is the default warehouse, where the purchase below books the stock and from
            // which the bulk invoice posts (posting_warehouse_id).
            string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            JObject order = Order(Location, 10);
            // The purchase is a deep copy of the order, with new ids for the document and its line
            // and a new vendor, so the same item goes into the warehouse first.
            JObject purchase = (JObject)order.DeepClone();
            purchase["id"] = Guid.NewGuid().ToString(); purchase["item_detail"][0]["id"] = Guid.NewGuid().ToString();
            purchase["party"]["id"] = Party("Vendor"); purchase["warehouse"] = purchase["item_detail"][0]["warehouse"] = new JObject { ["id"] = warehouse };
            // The purchase line posts to the ledger named 'Purchase'.
            purchase["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase'") };
            // The purchase invoice is saved before the sales order and the invoices that follow,
            // so the item is already in the warehouse when they draw on it.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", purchase);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            JObject invoice = (JObject)order.DeepClone();
            JObject line = (JObject)invoice["item_detail"][0];
            invoice["id"] = Guid.NewGuid().ToString();
            line["parent"] = new JObject { ["vid"] = order["id"], ["vno"] = "", ["date"] = today, ["vtype"] = (int)AbMenuMaster.SalesOrder, ["detail_id"] = line["id"],
                ["ref_no"] = "", ["ref_date"] = "", ["bom_detail_id"] = "" };
            // Invoicing 4 of the order's 10 at a rate of 10 comes to 40, and taxable and amount
            // are both set to that.
            line["id"] = Guid.NewGuid().ToString(); line["qty"] = 4.0; line["amount"] = line["taxable"] = 40.0;
            line["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            // The bill totals are given by hand, matching the line's 40.
            invoice["document_billing_charges"] = new JObject { ["taxable_total"] = 40.0, ["bill_value"] = 40.0, ["bill_amount"] = 40.0 };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);

            // party_ids restricts the pending list to the order's own customer, and because that
            // customer is new its order is the only row.
            string range = "from_date=" + today + "&to_date=" + today + "&location_ids=&party_ids=" + order["party"]["id"];
            JObject pending = JArray.Parse(company.CallOk("ABDataService", "GetDocumentPending?PendingType=SalesOrderPending&" + range)).Cast<JObject>().Single();
            // 10 ordered minus 4 invoiced leaves 6.
            Assert.Equal(6.0, (double)pending["balance_qty"]);

            // The bulk job gets the order id and must invoice only the 6 that are still open.
            company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_order&for_date=" + today + "&posting_warehouse_id=" + warehouse, new JArray((string)order["id"]));
            // The linkage quantities of the 4 invoiced by hand and the 6 from the bulk job add up
            // to the 10 ordered, and would be higher if the bulk job had invoiced all 10 again.
            Assert.Equal("10.000000", company.Scalar("select sum(qty) from tr_linkage where parent_vid = '" + order["id"] + "'"));
            // Once the order is fully invoiced the pending reply is empty or null.
            Assert.True(string.IsNullOrEmpty(company.CallOk("ABDataService", "GetDocumentPending?PendingType=SalesOrderPending&" + range)));
        }

        [Fact]
        public void Payment_voucher_over_the_auto_approval_limit_waits_for_its_approver_and_is_approved()
        {
            // The approver is a new Guid that is used only as the level-1 user.
            string approver = Guid.NewGuid().ToString();
            // If level 1 is left blank, the host refuses the setup with this exact message.
            JObject refused = company.Call("ABConfigurationService", "SaveDocumentApprovalConfiguration", Approval(ABApprovalRequiredAt.SingleLevel, ""));
            Assert.Equal("User 1 cannot be left blank", (string)refused["Message"]);
            // The company-wide setup changes here, and the finally block below puts it back.
            company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", Approval(ABApprovalRequiredAt.SingleLevel, approver));
            try
            {
                // The auto approval limit is 50. The 40 payment is below it and the 90 payment is
                // above it.
                string small = Payment(40), id = Payment(90);
                JObject[] pending = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=1")).Cast<JObject>().ToArray();
                // The 40 payment must not be waiting for the approver.
                Assert.DoesNotContain(pending, r => (string)r["vid"] == small);
                // The 90 payment must be listed for the approver, and its auth_id is needed to
                // approve it.
                JObject waiting = pending.Single(r => (string)r["vid"] == id);
                Assert.Equal(90.0, (double)waiting["amount"]);

                // Approval at level 1 carries the auth_id and a remark, and both are checked in
                // con_approval.
                company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                {
                    ["vtype"] = (int)AbMenuMaster.Payment, ["vid"] = id, ["auth_id"] = waiting["auth_id"], ["current_level"] = 1, ["status"] = (int)AbApprovalStatus.Approved,
                    ["approver_remark"] = "checked", ["vdate"] = today,
                }));
                // concat returns the status number, a space and the remark, for example the
                // Approved value followed by " checked".
                Assert.Equal((int)AbApprovalStatus.Approved + " checked", company.Scalar("select concat(status, ' ', approver_remark) from con_approval where vid = '" + id + "'"));
                // The voucher's own row in tr_cash_bank has to carry the approved status as well.
                Assert.Equal(((int)AbApprovalStatus.Approved).ToString(), company.Scalar("select approval_status from tr_cash_bank where id = '" + id + "'"));

                // Another is rejected: the one who entered it finds it among the rejected.
                string rejected = Payment(120);
                // The 120 payment is above the limit, so it waits for the approver just like the
                // 90 one.
                JObject other = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=1")).Cast<JObject>().Single(r => (string)r["vid"] == rejected);
                company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                {
                    ["vtype"] = (int)AbMenuMaster.Payment, ["vid"] = rejected, ["auth_id"] = other["auth_id"], ["current_level"] = 1, ["status"] = (int)AbApprovalStatus.REJECTED,
                    ["approver_remark"] = "no bill", ["vdate"] = today,
                }));
                // The rejected voucher is listed for the logged-in user of the fixture, the same
                // user who saved it.
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetRejectedVoucher?user_id=" + company.LoggedIn["user_id"])), r => (string)r["vid"] == rejected);
            }
            finally
            {
                // Switching back to NoApproval with a blank approver means payments saved by later
                // tests are not held, even if an assert above failed.
                company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", Approval(ABApprovalRequiredAt.NoApproval, ""));
            }
        }

        [Fact]
        public void Sales_invoice_scheduled_daily_is_posted_again_on_its_next_date()
        {
            // Two units at a rate of 10, so the invoice is worth 20.
            JObject invoice = Order(Location, 2);
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // The schedule goes from today to tomorrow, and the copy is posted for tomorrow.
            string next = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            company.CallOk("ABConfigurationService", "SaveUpdate_ScheduleConfiguration", new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Sales, ["vid"] = invoice["id"], ["interval"] = (int)AbScheduleInterval.Daily, ["start_date"] = today, ["end_date"] = next, ["description"] = "daily",
            });

            // This posts the schedule's entry for tomorrow now, without waiting for that date.
            company.CallOk("ABDataService", "SaveVoucherPostRecurring", new JArray(new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Sales, ["vid"] = invoice["id"], ["schedule_on"] = next, ["post_action"] = (int)AbDocumentPostAction.IsPost,
            }));
            // The copy is the party's only other invoice, since the party is new, and it must be
            // dated tomorrow at 20.
            Assert.Equal(next + " 20.000000", company.Scalar("select concat(date(vdate), ' ', bill_amount) from tr_invoice where party_id = '" + invoice["party"]["id"] + "' and id <> '" + invoice["id"] + "'"));
            // Ordered by schedule_on, today's entry stays at 0 and tomorrow's, now posted, reads
            // 1.
            Assert.Equal("0 1", company.Scalar("select group_concat(status order by schedule_on separator ' ') from con_schedule_document where vid = '" + invoice["id"] + "'"));

            // A schedule of a document that is not there posts nothing.
            JObject missing = company.Call("ABDataService", "SaveVoucherPostRecurring", new JArray(new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Sales, ["vid"] = Guid.NewGuid().ToString(), ["schedule_on"] = next, ["post_action"] = (int)AbDocumentPostAction.IsPost,
            }));
            // The message counts what was posted out of what was sent, here 0 out of 1.
            Assert.Equal("Posted 0 out of 1", (string)missing["Message"]);
        }

        [Fact]
        public void Journal_scheduled_daily_is_posted_again_as_a_journal_and_its_posting_is_shown()
        {
            string id = Guid.NewGuid().ToString(), narration = "rent " + id.Substring(0, 6);
            // The journal is dated 2053-04-10, and the schedule below runs from that date to the
            // next day.
            JObject journal = new JObject
            {
                ["id"] = id, ["vdate"] = "2053-04-10", ["narration"] = narration, ["location"] = new JObject { ["id"] = Location }, ["category"] = new JObject(), ["voucher_number"] = new JObject(),
                ["common_property"] = new JObject(), ["ledger_detail"] = new JArray(new[] { Tuple.Create("Rent", 0), Tuple.Create("Cash", 1) }.Select(l => new JObject { ["id"] = Guid.NewGuid().ToString(),
                    ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + l.Item1 + "'") }, ["party"] = new JObject(), ["debit_credit"] = l.Item2, ["amount_fc"] = 250, ["amount_lc"] = 250 })),
            };
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", journal);

            // A journal is saved under ACC_JOURNAL: its posting is shown and its schedule posts a copy under the same type.
            Assert.Equal(2, JArray.Parse(company.CallOk("ABDataService", "ShowFinancialPosting?VType=ACC_JOURNAL", new JValue(journal.ToString()))).Count);
            company.CallOk("ABConfigurationService", "SaveUpdate_ScheduleConfiguration", new JObject
            {
                ["vtype"] = (int)AbMenuMaster.ACC_JOURNAL, ["vid"] = id, ["interval"] = (int)AbScheduleInterval.Daily, ["start_date"] = "2053-04-10", ["end_date"] = "2053-04-11", ["description"] = "daily",
            });
            // The entry for 2053-04-11 is posted now.
            company.CallOk("ABDataService", "SaveVoucherPostRecurring", new JArray(new JObject
            {
                ["vtype"] = (int)AbMenuMaster.ACC_JOURNAL, ["vid"] = id, ["schedule_on"] = "2053-04-11", ["post_action"] = (int)AbDocumentPostAction.IsPost,
            }));
            // The copy is found by its shared narration and a different id, and it must carry the
            // vtype shown, the next date and 250.
            Assert.Equal("118 2053-04-11 250.000000", company.Scalar("select concat(vtype, ' ', date(vdate), ' ', amount) from tr_journal where narration = '" + narration + "' and id <> '" + id + "'"));
            // As with the invoice, the first day's entry stays 0 and the posted day reads 1.
            Assert.Equal("0 1", company.Scalar("select group_concat(status order by schedule_on separator ' ') from con_schedule_document where vid = '" + id + "'"));
        }

        [Fact]
        public void Budget_of_a_ledger_is_allocated_shown_by_month_and_on_the_ledger_and_deleted()
        {
            // month is yyyy-MM from today, for example "2025-06".
            string ledger = Guid.NewGuid().ToString(), month = today.Substring(0, 7);
            int year = DateTime.Today.Year;
            // check_budget is set on the new ledger, which sits under 'Indirect Expenses'.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = ledger, ["name"] = "Rent paid " + ledger.Substring(0, 6), ["check_budget"] = true, ["code_config"] = new JObject { ["code"] = "RR" + ledger.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            // The allocation covers the current month from its first day to its last. In February
            // 2024, for example, DaysInMonth gives 29 and so a to_date of 2024-02-29.
            company.CallOk("ABDataService", "SaveBudgetAllocation", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["gl"] = new JObject { ["id"] = ledger }, ["branch"] = new JObject { ["id"] = Location }, ["for_year"] = year,
                ["from_date"] = month + "-01", ["to_date"] = DateTime.Today.ToString("yyyy-MM-") + DateTime.DaysInMonth(year, DateTime.Today.Month), ["amount"] = 5000.0,
            });

            // Project and site are left empty, so the list covers the location and the year.
            string range = "location_id=" + Location + "&for_year=" + year + "&project_id=&site_id=";
            // Rows are keyed by ledger id, so the new ledger's row is picked out.
            JObject row = JArray.Parse(company.CallOk("ABDataService", "GetBudgetAllocation?" + range)).Cast<JObject>().Single(r => (string)r["id"] == ledger);
            // The month column name is the month in two digits, so June reads "month06". The whole
            // 5000 sits in that month and in the total.
            Assert.Equal(new[] { 5000.0, 5000.0 }, new[] { (double)row["month" + DateTime.Today.Month.ToString("D2")], (double)row["total"] });
            // The ledger's info for today shows the same 5000 as its budget.
            JObject info = JObject.Parse(company.CallOk("ABDataService", "GetLedgerInfo?ledger_id=" + ledger + "&location_id=" + Location + "&voucher_id=&voucher_date=" + today));
            Assert.Equal(5000.0, (double)info["budget"]);

            // This delete goes by location and year with empty project and site, so it can remove
            // more than this ledger's allocation. The check is only on this ledger.
            company.CallOk("ABDataService", "DeleteBudgetAllocation?" + range);
            Assert.Equal("0", company.Scalar("select count(*) from con_budget_allocation where gl_id = '" + ledger + "'"));
        }

        [Fact]
        public void Post_dated_cheque_is_pending_until_a_receipt_takes_it_and_a_returned_cheque_is_posted_back()
        {
            // The first ledger marked cash_bank_type 1 is used as the bank.
            string party = Party("Customer"), bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            // This detail id is how the cheque is found in the pending list and how its absence is
            // confirmed later.
            string detail = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_PDC?is_new_mode=true&vtype=PDC", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["detail"] = new JArray(new JObject
                {
                    ["id"] = detail, ["amount"] = 700.0, ["bank"] = new JObject { ["id"] = bank }, ["cheque_no"] = "123456", ["dated"] = today, ["party"] = new JObject { ["id"] = party },
                }),
            });
            string pending = "GetPendingPDC?location_id=" + Location + "&vid=&vdate=" + today + "&payment_type=PDC";
            // Pending cheques are matched on the id of their pdc_detail.
            JObject cheque = JArray.Parse(company.CallOk("ABDataService", pending)).Cast<JObject>().Single(r => (string)r["pdc_detail"]["id"] == detail);
            // The pending row carries the amount, the cheque number as tender_no, and the Credit
            // side.
            Assert.Equal(new object[] { 700.0, "123456", (int)AbDebitCredit.Credit }, new object[] { (double)cheque["amount_lc"], (string)cheque["tender_no"], (int)cheque["debit_credit"] });

            // The pending row itself becomes the receipt's second line with a new id, so the
            // receipt takes the cheque through its pdc_detail.
            cheque["id"] = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "cheque", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["debit_credit"] = 0, ["amount_fc"] = 700.0, ["amount_lc"] = 700.0,
                }, cheque),
            });
            // Once the receipt has taken the cheque it is no longer pending. A null reply also
            // counts as none.
            string left = company.CallOk("ABDataService", pending);
            Assert.True(left == null || JArray.Parse(left).All(r => (string)r["pdc_detail"]["id"] != detail));

            // The cheque comes back unpaid: the party owes it again and the bank gives it back.
            string returned = Guid.NewGuid().ToString(), party_gl = (string)cheque["ledger"]["id"];
            // The return puts the party's ledger on side 0 and the bank on side 1, both at 700.
            company.CallOk("ABDataService", "SaveUpdate_ChequeReturn?is_new_mode=true", new JObject
            {
                ["id"] = returned, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = party }, ["amount"] = 700.0, ["remark"] = "bounced",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = party_gl }, ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 0, ["amount_fc"] = 700.0, ["amount_lc"] = 700.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["debit_credit"] = 1, ["amount_fc"] = 700.0, ["amount_lc"] = 700.0 }),
            });
            // Postings are ordered by side, so the party's side 0 comes before the bank's side 1.
            Assert.Equal("0 700.000000|1 700.000000", company.Scalar("select group_concat(concat(debit_credit, ' ', amount) order by debit_credit separator '|') from et_transaction_master where vid = '"
                + returned + "' and gl_id in ('" + party_gl + "', '" + bank + "')"));
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_ChequeReturn?id=" + returned));
            // The lines must come back in the order they were sent, party ledger first.
            Assert.Equal(new[] { party_gl, bank }, ((JArray)shown["ledger_detail"]).Select(l => (string)l["ledger"]["id"]));
        }

        [Fact]
        public void Ad_hoc_adjustment_of_a_receipt_against_a_bill_is_undone()
        {
            string party = Party("Customer"), bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            // Ten units at 10 make a bill of 100 for the new party.
            JObject invoice = Order(Location, 10);
            invoice["party"]["id"] = party;
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "advance", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["debit_credit"] = 0, ["amount_fc"] = 60.0, ["amount_lc"] = 60.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") },
                        ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 1, ["amount_fc"] = 60.0, ["amount_lc"] = 60.0 }),
            });
            // Each open item is rendered as side:outstanding and ordered by side, so a bill of 100
            // and a receipt of 60 read "0:100 1:60".
            Func<string> bills = () => string.Join(" ", JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id="))
                .OrderBy(b => (int)b["debit_credit"]).Select(b => (int)b["debit_credit"] + ":" + (double)b["outstanding_amount_lc"]));
            Assert.Equal("0:100 1:60", bills());

            // The list is read again as raw rows, because the adjustment has to send them back.
            JArray open = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id="));
            // 60 is set to adjust on both rows, which is the whole receipt and part of the bill.
            foreach (JToken b in open) b["adjust_now"] = 60.0;
            company.CallOk("ABDataService", "SaveAdhocAdjustment", new JObject
            {
                ["party_id"] = party, ["currency_code"] = "", ["debit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 0)), ["credit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 1)),
            });
            // 100 minus 60 leaves 40 on the bill, and the receipt is no longer open.
            Assert.Equal("0:40", bills());
            // The undo is by party and date, and it brings back both open items.
            company.CallOk("ABDataService", "UndoAdhoc?party_id=" + party + "&for_date=" + today);
            Assert.Equal("0:100 1:60", bills());
        }

        [Fact]
        public void Bank_statement_lines_are_taken_listed_for_reconciliation_and_deleted()
        {
            string bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            // One NEFT line of 450 on side 0 is saved, with a unique trans_id made from the first
            // eight hex characters of a new Guid.
            company.CallOk("ABDataService", "SaveBankStatement?bank_id=" + bank + "&branch_id=" + Location, new JArray(new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["txn_date"] = today, ["value_date"] = today, ["debit_credit"] = 0, ["amount"] = 450.0, ["cheque_no"] = "998877", ["remark"] = "neft",
                ["trans_id"] = "T" + Guid.NewGuid().ToString("N").Substring(0, 8), ["type"] = "NEFT", ["branch_id"] = Location,
            }));
            string range = "&branch_id=" + Location + "&from_date=" + today + "&to_date=" + today;
            // The line is found among those pending reconciliation by its cheque number and
            // amount.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingBankStatement?bank_gl_id=" + bank + range)), r => (string)r["cheque_no"] == "998877" && (double)r["amount"] == 450.0);
            // The delete goes by bank, branch and today's range, so the same query afterwards must
            // come back empty or null.
            company.CallOk("ABDataService", "DeleteBankStatement?bank_id=" + bank + range);
            Assert.True(string.IsNullOrEmpty(company.CallOk("ABDataService", "GetPendingBankStatement?bank_gl_id=" + bank + range)));
        }

        [Fact]
        public void Investment_prefix_and_document_template_are_kept_and_shown_back()
        {
            string id = Guid.NewGuid().ToString();
            // Name and code each get six characters of the id so they do not collide across runs
            // of the shared company.
            company.CallOk("ABDataService", "SaveUpdate_Investment?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "Bonds " + id.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "BD" + id.Substring(0, 6) } });
            Assert.Equal("Bonds " + id.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_Investment?id=" + id))["name"]);
            // In the short list the key is "ID" in upper case.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_Investment?new_id=")), r => (string)r["ID"] == id);

            // The prefix is a P, four characters of the id and a slash, for example "P1a2b/".
            string prefix = "P" + id.Substring(0, 4) + "/";
            company.CallOk("ABDataService", "SaveUpdate_Prefix?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = prefix, ["master_type"] = (int)AbMenuMaster.Sales });
            // A blank name is refused with this message.
            Assert.Equal("Name cannot be left blank", (string)company.Call("ABDataService", "SaveUpdate_Prefix?is_new_mode=true",
                new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "", ["master_type"] = (int)AbMenuMaster.Sales })["Message"]);
            // The slash in the prefix has to be escaped for the query string.
            company.CallOk("ABDataService", "Delete_Prefix?vtype=Sales&prefix=" + Uri.EscapeDataString(prefix));
            Assert.Equal("0", company.Scalar("select count(*) from mst_prefix where company_id = @c and name = '" + prefix + "'"));

            string template = Guid.NewGuid().ToString();
            // template_data is a JSON string kept as text, and it must come back exactly as sent.
            company.CallOk("ABDataService", "SaveDocumentTemplate", new JObject { ["id"] = template, ["name"] = "monthly", ["vtype"] = (int)AbMenuMaster.Sales, ["template_data"] = "{\"remark\":\"rent\"}" });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetDocumentTemplateList?vtype=Sales")), r => (string)r["id"] == template);
            Assert.Equal("{\"remark\":\"rent\"}", (string)JObject.Parse(company.CallOk("ABDataService", "DisplayDocumentTemplate?id=" + template))["template_data"]);
            company.CallOk("ABDataService", "DeleteDocumentTemplate?id=" + template);
            Assert.Equal("0", company.Scalar("select count(*) from con_document_template where id = '" + template + "'"));
        }

        [Fact]
        public void Closing_a_period_moves_its_income_and_expenses_to_capital()
        {
            // The closing date is in 2001, before the other tests' documents, so the balances up
            // to it only see this journal.
            const string closed = "2001-03-31";
            string rent = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'"), cash = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'");
            // This journal is built from typed classes instead of JObject, and its location and
            // ledger objects are filled in afterwards.
            var journal = new AbIJournalVoucher { id = Guid.NewGuid().ToString(), vdate = closed, narration = "rent" };
            journal.location.id = Location;
            // Rent on the Debit side and Cash on the Credit side, 300 each.
            foreach (var side in new[] { Tuple.Create(rent, AbDebitCredit.Debit), Tuple.Create(cash, AbDebitCredit.Credit) })
            {
                var line = new AbLedgerDetail { id = Guid.NewGuid().ToString(), debit_credit = side.Item2, amount_fc = 300, amount_lc = 300 };
                line.ledger.id = side.Item1;
                journal.ledger_detail.Add(line);
            }
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", journal);
            // The period is closed twice. The assertions below require that the second close moves
            // nothing again.
            company.CallOk("ABDataService", "CloseAccountingPeriod?to_date=" + closed);
            company.CallOk("ABDataService", "CloseAccountingPeriod?to_date=" + closed);
            // The balance is side 0 minus side 1 up to the closing date, rounded to two places.
            Func<string, string> balance = gl => company.Scalar("select round(sum(case when debit_credit = 0 then amount else -amount end), 2) from et_transaction_master where company_id = @c and gl_id = '"
                + gl + "' and date(vdate) <= '" + closed + "'");
            // Rent's 300 debit has been cleared out by the close.
            Assert.Equal("0.00", balance(rent));
            // The 300 has moved to the default Capital ledger taken from con_setup_def_ledger.
            Assert.Equal("300.00", balance(company.Scalar("select gl_id from con_setup_def_ledger where company_id = @c and type = " + (int)ABDefaultLedger.Capital)));
        }

        [Fact]
        public void GST_set_off_and_input_credit_reversal_are_posted_to_the_GST_ledgers()
        {
            // The GST balance is read for the current month and year.
            int month = DateTime.Today.Month, year = DateTime.Today.Year;
            Func<double[]> balance = () =>
            {
                // Only the first row is read, with its central tax available as input and payable.
                JObject b = (JObject)JArray.Parse(company.CallOk("ABDataService", "GetGSTAdjustmentBalance?month=" + month + "&year=" + year + "&vid=&vdate=" + today + "&gstn_no="))[0];
                return new[] { (double)b["available_central_tax"], (double)b["payable_central_tax"] };
            };
            // Balances are taken before the voucher, because other tests in the company also post
            // GST.
            double[] before = balance();
            string id = Guid.NewGuid().ToString();
            // 30 of central and 30 of state input credit are set off against output. Integrated
            // tax and cess are empty.
            company.CallOk("ABDataService", "SaveUpdate_GSTAdjustmentVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["month"] = month, ["year"] = year, ["gstn_no"] = "", ["narration"] = "set off",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["central_tax"] = new JObject { ["itc_central_tax"] = 30.0 },
                ["state_tax"] = new JObject { ["itc_state_tax"] = 30.0 }, ["integrated_tax"] = new JObject(), ["cess"] = new JObject(),
            });
            // Each posting is rendered as ledger name, side and rounded amount, joined by "|" and
            // ordered by name.
            Func<string, string> postings = vid => company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') from et_transaction_master t "
                + " inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + vid + "'");
            // The input ledgers are credited 30 and the output ledgers debited 30, which lowers
            // both what is available and what is payable.
            Assert.Equal("CGST Input 1 30|CGST Output 0 30|SGST Input 1 30|SGST Output 0 30", postings(id));
            double[] after = balance();
            // Both figures drop by 30, compared to two decimal places.
            Assert.Equal(before[0] - 30, after[0], 2);
            Assert.Equal(before[1] - 30, after[1], 2);

            JObject reversal = new JObject
            {
                ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["input_cgst"] = 10.0, ["input_sgst"] = 10.0,
                ["debit_ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'") },
            };
            company.CallOk("ABDataService", "SaveUpdate_GSTITCReverse?is_new_mode=true", reversal);
            // The 10 of CGST and 10 of SGST reversed are credited to the input ledgers, and their
            // 20 is debited to Rent.
            Assert.Equal("CGST Input 1 10|Rent 0 20|SGST Input 1 10", postings(company.Scalar("select id from tr_gst_itc_reverse where company_id = @c order by updated_at desc limit 1")));
            // Setting both taxes to zero is enough to get the refusal.
            reversal["input_cgst"] = reversal["input_sgst"] = 0.0;
            Assert.Equal("Tax to reverse must be more than zero", (string)company.Call("ABDataService", "SaveUpdate_GSTITCReverse?is_new_mode=true", reversal)["Message"]);
        }

        [Fact]
        public void Invoice_is_found_by_its_number_shows_its_history_and_is_deleted_in_bulk()
        {
            // Three units at 10 give an invoice of 30.
            JObject invoice = Order(Location, 3);
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // The vno given by the host is read from the table, so the search can use it.
            string id = (string)invoice["id"], vno = company.Scalar("select vno from tr_invoice where id = '" + id + "'");

            JArray found = JArray.Parse(company.CallOk("ABDataService", "SearchVoucher", new JObject
            {
                ["search_value"] = vno, ["voucher_type"] = (int)AbMenuMaster.Sales, ["date_from"] = today, ["date_to"] = today,
            }));
            // The search by number within today finds this invoice at 30.
            Assert.Contains(found, r => (string)r["vid"] == id && (double)r["amount"] == 30.0);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetDocumentHistory?voucher_id=" + id)), r => (string)r["VNo"] == vno);

            // The bulk delete takes a list of ids, here just one, and a remark.
            company.CallOk("ABDataService", "TransactionBulkDelete?vtype=Sales&voucher_ids=" + id + "&remark=duplicate");
            // The invoice row and its postings must both be gone, so the check reads "0 0".
            Assert.Equal("0 0", company.Scalar("select concat((select count(*) from tr_invoice where id = '" + id + "'), ' ', (select count(*) from et_transaction_master where vid = '" + id + "'))"));
        }

        [Fact]
        public void Reference_number_of_another_invoice_of_the_party_is_reported_and_estimates_and_requisitions_are_shown_back()
        {
            JObject invoice = Order(Location, 2);
            // The reference is unique to the run, so only this invoice uses it.
            string reference = "R-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            invoice["ref_no"] = reference;
            invoice["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // vid is left empty here, so the check treats the reference as belonging to a new
            // document.
            string check = "IsReferenceNoDuplicate?VType=Sales&ref_no=" + reference + "&vdate=" + today + "&branch_id=" + Location + "&party_id=" + invoice["party"]["id"] + "&vid=";
            // The party's saved invoice already uses the reference, so the host reports it.
            Assert.StartsWith("Reference No " + reference + " already used in", (string)company.Call("ABDataService", check)["Message"]);
            // When the invoice's own id is added as vid, the same check passes, because a document
            // does not clash with itself.
            company.CallOk("ABDataService", check + invoice["id"]);

            JObject estimate = Order(Location, 4);
            company.CallOk("ABDataService", "SaveUpdate_Estimate?is_new_mode=true", estimate);
            // The estimate is read back with its 4 units.
            Assert.Equal(4.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Estimate?id=" + estimate["id"]))["item_detail"][0]["qty"]);
            JObject requisition = new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["remark"] = "for site",
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["qty"] = 5.0, ["item"] = estimate["item_detail"][0]["item"], ["unit"] = estimate["item_detail"][0]["unit"] }),
            };
            company.CallOk("ABDataService", "SaveUpdate_PurchaseRequisition?is_new_mode=true", requisition);
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_PurchaseRequisition?id=" + requisition["id"]));
            Assert.Equal(new object[] { "for site", 5.0 }, new object[] { (string)shown["remark"], (double)shown["item_detail"][0]["qty"] });
        }

        [Fact]
        public void Bank_entry_cleared_on_reconciliation_counts_in_the_cleared_balance()
        {
            // The Cash ledger stands in as the bank, and the 210 payment credits it.
            string bank = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), id = Payment(210);
            // The cleared balance comes back in IDValue as a string and is parsed with the
            // invariant culture.
            Func<double> cleared = () => double.Parse((string)company.Call("ABDataService", "GetBankClearedBalance?bank_gl_id=" + bank + "&to_date=" + today + "&vid=")["IDValue"],
                System.Globalization.CultureInfo.InvariantCulture);
            // The balance is read before clearing, because other tests also post to Cash.
            double before = cleared();
            company.CallOk("ABDataService", "SaveBankReconciliation", new JArray(new JObject
            {
                ["vid"] = id, ["gl_id"] = bank, ["amount"] = 210.0, ["debit_credit"] = (int)AbDebitCredit.Credit, ["clearing_date"] = "/Date(" + (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds + ")/",
                ["cheque_no"] = "", ["contra_glid"] = "", ["contra_party_id"] = "",
            }));
            // Clearing the 210 credit lowers the cleared balance by 210.
            Assert.Equal(before - 210, cleared(), 2);
        }

        [Fact]
        public void Expense_journal_posts_its_expense_and_GST_input_against_the_vendor_whose_bill_it_leaves()
        {
            string vendor = Party("Vendor"), id = Guid.NewGuid().ToString();
            // The expense is 1000 of rent with 90 of CGST and 90 of SGST, against the vendor. TDS,
            // tax code and item are empty objects.
            JObject expense = new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = vendor }, ["narration"] = "office rent", ["ref_no"] = "EXP-" + id.Substring(0, 6),
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["tds_info"] = new JObject { ["ledger"] = new JObject(), ["section"] = new JObject() }, ["tax_code"] = new JObject(), ["item"] = new JObject(), ["cgst_amount"] = 90.0, ["sgst_amount"] = 90.0,
                ["ledger_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'") },
                    ["debit_credit"] = 0, ["amount_fc"] = 1000.0, ["amount_lc"] = 1000.0,
                }),
            };
            company.CallOk("ABDataService", "SaveUpdate_ExpenseJournalVoucher?is_new_mode=true", expense);
            // Rent and the two input ledgers are debited, and the vendor's ledger is credited the
            // sum, 1000 + 90 + 90 = 1180.
            Assert.Equal("CGST Input 0 90|Rent 0 1000|SGST Input 0 90|Sundry Creditors 1 1180", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) "
                + " order by l.name separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + id + "'"));
            // Because the vendor is new, the expense is its only open bill.
            JObject bill = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Payment&party_id=" + vendor + "&cur_code=&vdate=" + today + "&vid=&location_id=")).Cast<JObject>().Single();
            Assert.Equal(1180.0, (double)bill["outstanding_amount_lc"]);

            // A new id with no ledger lines is refused with this message.
            expense["id"] = Guid.NewGuid().ToString(); expense["ledger_detail"] = new JArray();
            Assert.Equal("Expense ledger cannot be left blank", (string)company.Call("ABDataService", "SaveUpdate_ExpenseJournalVoucher?is_new_mode=true", expense)["Message"]);
        }

        [Fact]
        public void Cash_deposited_into_the_bank_by_a_transfer_voucher_moves_between_their_ledgers()
        {
            string bank = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
            // A new ledger with cash_bank_type Bank is created under 'Bank Accounts' and receives
            // the deposit.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Deposit Bank " + bank.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "DB" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The cash tender posts to the Cash ledger; the bank is named by its ledger.
            company.CallOk("ABDataService", "SaveUpdate_TransferJournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["amount"] = 250.0, ["narration"] = "deposit", ["dated"] = today,
                ["from_tender"] = new JObject { ["id"] = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'") }, ["to_tender"] = new JObject { ["id"] = bank },
                ["bank_ref"] = new JObject(), ["category"] = new JObject(), ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
            });
            // Cash is credited 250 and the new bank is debited 250, ordered by ledger name.
            Assert.Equal("Cash 1 250|Deposit Bank " + bank.Substring(0, 6) + " 0 250", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) "
                + " order by l.name separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + id + "'"));
        }

        [Fact]
        public void Opening_bill_of_a_customer_is_open_as_a_bill_of_its_amount_and_due_date()
        {
            string party = Party("Customer"), bill = Guid.NewGuid().ToString();
            // The opening bill is saved against the new customer, on side 0, for 500.
            company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=Customer", new JArray(new JObject
            {
                ["bill_id"] = bill, ["bill_no"] = "OB-1", ["bill_date"] = "2026-03-31", ["due_date"] = "2026-04-30", ["debit_credit"] = 0, ["outstanding_fc"] = 500.0, ["outstanding_lc"] = 500.0,
                ["conversion_rate"] = 1, ["currency"] = "INR", ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = party },
            }));
            // The customer is new, so its opening bill is the only open item.
            JObject open = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id=")).Cast<JObject>().Single();
            // The bill keeps its id, number and amount, with is_bill 1, and is fully outstanding
            // with the due date that was sent.
            Assert.Equal(new object[] { bill, "OB-1", 1, 500.0, 500.0, "2026-04-30" }, new object[] { (string)open["bill_id"], (string)open["bill_no"], (int)open["is_bill"],
                (double)open["bill_amount_lc"], (double)open["outstanding_amount_lc"], ((DateTime)open["due_date"]).ToString("yyyy-MM-dd") });
        }

        /// <summary>A cash payment of rent.</summary>
        private string Payment(double amount)
        {
            // The new id is returned, so the caller can find the voucher.
            string id = Guid.NewGuid().ToString();
            string cash = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), rent = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'");
            // Rent is put on side 0 and Cash on side 1, both for amount.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "rent", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = rent }, ["debit_credit"] = 0, ["amount_fc"] = amount, ["amount_lc"] = amount },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = cash }, ["debit_credit"] = 1, ["amount_fc"] = amount, ["amount_lc"] = amount }),
            });
            return id;
        }

        /// <summary>
        /// The limit is 50 for payments, with the approver as the only level-1 user and a blank
        /// level 2.
        /// </summary>
        private static JObject Approval(ABApprovalRequiredAt at, string approver)
        {
            return new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Payment, ["approval_required_at"] = (int)at, ["auto_approval_amount_limit"] = 50, ["users_at_level_1"] = new JArray(approver),
                ["users_at_level_2"] = new JArray(""), ["skip_vouchers"] = "", ["work_flow_id"] = "",
            };
        }

        private string Party(string kind)
        {
            // Every call makes a new party of the given kind, named with six characters of a new
            // Guid.
            return JobDocuments.Party(company, kind, kind + " " + Guid.NewGuid().ToString().Substring(0, 6), "", "27", "411002");
        }

        /// <summary>A sales order of one line of a new item to a new customer.</summary>
        private JObject Order(string location, double qty)
        {
            // Each call makes a new customer, so tests can filter by party and find only their own
            // document.
            return JobDocuments.Document(company, Party("Customer"), location, qty, 10, today);
        }
    }
}
