/*
 * Runs document and finance jobs end to end on the shared company: documents are built as JSON,
 * saved through ABDataService or ABConfigurationService, and read back through display calls,
 * outstanding calls or SQL through company.Scalar. Party and Invoice create fresh masters for each
 * call, so a test only sees its own party's bills and items. Line and Voucher assemble ledger
 * vouchers, Bills reads open bills, and Shown parses a display reply. Tests that change
 * company-wide settings (numbering, approval) put them back in a finally block so later tests on
 * the same company are not affected.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Documents and finance jobs through the running host, on the company of the "Company" collection:
    /// a discount put on sales bills afterwards; opening bills deleted; an ad-hoc adjustment shown and undone; an order
    /// pulled into an invoice through the sales interface; an edit's changes; vouchers shown back; ledger openings; a bank statement matched.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs5Tests
    {
        /// <summary>
        /// Shared across the "Company" collection, so rows and settings written here are visible to
        /// every other test on that company.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Used as vdate throughout and as the date window for bill lists, so saved documents and
        /// queries agree on the day.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// The query runs again on every use and returns the company's default location.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        /// <summary>
        /// Looks a ledger up by exact name; the names passed here are fixed strings.
        /// </summary>
        private string Ledger(string name) => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");

        [Fact]
        public void Discount_put_on_a_sales_bill_afterwards_lowers_its_amount_posting_and_outstanding()
        {
            // The update calls need the enterprise and company ids as query arguments, while the
            // display calls need only the company id.
            string setup_query = "?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            foreach (string kind in new[] { "Sales", "Purchase" })
            {
                JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_Company" + kind + "Setup?company_id=" + company.CompanyId));
                // Only the first document-wise charge slot is replaced: Sales gets a "Cash
                // Discount" deducted, Purchase a "Freight" added, both worked out on the amount
                // and posted to the named ledger. The rest of the displayed setup is sent back
                // unchanged.
                setup["billing_setup_document_wise"][0] = new JObject
                {
                    ["caption"] = kind == "Sales" ? "Cash Discount" : "Freight", ["add_deduct"] = (int)(kind == "Sales" ? ABBillSetupAddDeduct.Deduct : ABBillSetupAddDeduct.Add),
                    ["calculate_on"] = (int)ABBillingSetupCalculateOn.Amount, ["posting_gl"] = Ledger(kind == "Sales" ? "Discount Allowed" : "Freight Inward"),
                };
                company.CallOk("ABConfigurationService", "Update_Company" + kind + "Setup" + setup_query, setup);
            }
            JObject sales = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanySalesSetup?company_id=" + company.CompanyId));
            // is_applicable was not sent, yet it must read back as true for the discount to be
            // usable on bills.
            Assert.Equal("Cash Discount True", (string)sales["billing_setup_document_wise"][0]["caption"] + " " + (bool)sales["billing_setup_document_wise"][0]["is_applicable"]);

            string party = Party("Customer"), invoice = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Invoice(invoice, party, 10000));
            string bills = "GetBillForUpdateDiscount?location_id=" + Location + "&from_date=" + today + "&to_date=" + today;
            // The new invoice must be one of today's bills open for a discount update.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", bills)), b => (string)b["id"] == invoice);

            // A rate of 4 on 10000 gives 400; as a deduction it shows as misc1_value -400,
            // lowering the bill to 9600.
            company.CallOk("ABDataService", "UpdateDiscountOnBills", new JArray(new JObject { ["id"] = invoice, ["misc_rate1"] = 4.0 }));
            JToken bill = JArray.Parse(company.CallOk("ABDataService", bills)).Single(b => (string)b["id"] == invoice);
            Assert.Equal(new[] { -400.0, 9600.0 }, new[] { (double)bill["misc1_value"], (double)bill["bill_amount"] });
            // The 400 is posted as a debit (0) to "Discount Allowed" under the invoice's vid.
            Assert.Equal("0 400", company.Scalar("select concat(debit_credit, ' ', round(amount)) from et_transaction_master where vid = '" + invoice + "' and gl_id = '" + Ledger("Discount Allowed") + "'"));
            JToken open = Bills(party).Single();
            // The party's only open bill now carries 9600, not the original 10000.
            Assert.Equal(9600.0, (double)open["outstanding_amount_lc"]);

            // An empty list is rejected with a message naming lstInfo.
            Assert.Equal("Invalid Input : lstInfo", (string)company.Call("ABDataService", "UpdateDiscountOnBills", new JArray())["Message"]);
        }

        [Fact]
        public void Opening_bills_of_a_customer_and_a_supplier_are_listed_shown_and_deleted()
        {
            // A customer's opening bill is a debit (0) and a vendor's a credit (1), each of 700 at
            // rate 1.
            foreach (string kind in new[] { "Customer", "Vendor" })
            {
                string party = Party(kind), bill = Guid.NewGuid().ToString();
                company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=" + kind, new JArray(new JObject
                {
                    ["bill_id"] = bill, ["bill_no"] = "OB-7", ["bill_date"] = "2026-03-31", ["due_date"] = "2026-04-30", ["debit_credit"] = kind == "Customer" ? 0 : 1, ["outstanding_fc"] = 700.0,
                    ["outstanding_lc"] = 700.0, ["conversion_rate"] = 1, ["currency"] = "INR", ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = party },
                }));
                // The list is keyed by party, so the saved party's id must appear in it.
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "List_OpeningBillsOutstanding?voucher_type=" + kind + "&master_id=" + party)), p => (string)p["id"] == party);
                JToken shown = JArray.Parse(company.CallOk("ABDataService", "Display_OpeningBillsOutstanding?voucher_type=" + kind + "&id=" + party)).Single();
                Assert.Equal(bill + " OB-7 700", (string)shown["bill_id"] + " " + (string)shown["bill_no"] + " " + (double)shown["outstanding_lc"]);

                // The delete call is named "...Customer" or "...Supplier" and takes the party id
                // plus a remark.
                company.CallOk("ABDataService", "Delete_OpeningBillsOutstanding" + (kind == "Customer" ? "Customer" : "Supplier") + "?id=" + party + "&remark=entered twice");
                // Deleting must clear the opening bill rows and the outstanding they produced,
                // giving "0 0".
                Assert.Equal("0 0", company.Scalar("select concat((select count(*) from tr_opening_bills_outstanding where party_id = '" + party + "'), ' ', "
                    + "(select count(*) from et_bill_outstanding where party_id = '" + party + "'))"));
            }
        }

        [Fact]
        public void Ad_hoc_adjustment_is_shown_and_undone_for_the_selected_receipt_and_a_due_date_follows_the_payment_term()
        {
            string party = Party("Customer"), invoice = Guid.NewGuid().ToString();
            // Invoice 100 and a cash receipt of 60 from the party give the same two open bills as
            // a part-paid sale.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", Invoice(invoice, party, 100));
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "part", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = Ledger("Cash") }, ["debit_credit"] = 0, ["amount_fc"] = 60, ["amount_lc"] = 60 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") },
                        ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 1, ["amount_fc"] = 60, ["amount_lc"] = 60 }),
            });
            JArray open = Bills(party);
            // 60 on both sides settles the receipt fully against the invoice.
            foreach (JToken b in open) b["adjust_now"] = 60.0;
            company.CallOk("ABDataService", "SaveAdhocAdjustment", new JObject
            {
                ["party_id"] = party, ["currency_code"] = "", ["debit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 1)), ["credit_bills"] = new JArray(open.Where(b => (int)b["debit_credit"] == 0)),
            });
            // The party has a single ad-hoc adjustment, shown as 60 on the debit side and 60 on
            // the credit side.
            JToken shown = JArray.Parse(company.CallOk("ABDataService", "DisplayAdhoc?party_id=" + party)).Single();
            Assert.Equal(new[] { 60.0, 60.0 }, new[] { (double)shown["DrAmount"], (double)shown["CrAmount"] });

            // Lists the party's payment-side documents that can be unadjusted; the first one's vid
            // is chosen to undo.
            JArray payments = JArray.Parse(company.CallOk("ABDataService", "GetListForUnadjust?party_id=" + party + "&bill_payment=Payment"));
            // Undoing only the selected payment reopens both bills, giving "0:100 1:60" again.
            company.CallOk("ABDataService", "SaveAdhocAdjustmentSelectedBill", new JObject
            {
                ["party_id"] = party, ["bill_payment"] = (int)AbUnadjustBillPayment.Payment, ["selected_ids"] = new JArray(payments.First()["vid"]),
            });
            Assert.Equal("0:100 1:60", string.Join(" ", Bills(party).OrderBy(b => (int)b["debit_credit"]).Select(b => (int)b["debit_credit"] + ":" + (double)b["outstanding_amount_lc"])));
            // "x" is not a valid party, so the selected-bill undo is refused with the
            // info.party_id message.
            Assert.Equal("Invalid Input : info.party_id", (string)company.Call("ABDataService", "SaveAdhocAdjustmentSelectedBill", new JObject { ["party_id"] = "x", ["selected_ids"] = new JArray("y") })["Message"]);

            string term = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_PaymentTerms?is_new_mode=true", new JObject { ["id"] = term, ["name"] = "Net 30 " + term.Substring(0, 4), ["credit_days"] = 30 });
            // 30 credit days from 2026-12-13 is 2027-01-12 (13 + 30 = 43, less December's 31
            // days); Substring keeps only the date part of the returned value.
            Assert.Equal("2027-01-12", ((string)company.Call("ABDataService", "GetDueDate?payment_term_id=" + term + "&vdate=2026-12-13")["IDValue"]).Substring(0, 10));
        }

        [Fact]
        public void Sales_order_taken_through_the_sales_interface_is_pulled_into_an_invoice_and_its_challan_shown_back()
        {
            string party = Party("Customer");
            // Qty 5 for 500 gives rate 100 per unit.
            JObject order = Invoice(Guid.NewGuid().ToString(), party, 500, 5);
            company.CallOk("ABDataService", "SaveUpdate_SalesOrder?is_new_mode=true", order);
            Assert.Equal(5.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Order?vtype=SalesOrder&id=" + order["id"]))["item_detail"][0]["qty"]);
            // Asks for sales-order lines still pending for a Sales document of this party,
            // location and date.
            JObject linkage = new JObject { ["current_vtype"] = (int)AbMenuMaster.Sales, ["parent_document"] = (int)AbMenuMaster.SalesOrder, ["location_id"] = Location, ["party_id"] = party, ["voucher_date"] = today };
            // The party is new, so only this order is pending.
            JToken pending = JArray.Parse(company.CallOk("ABDataService", "GetLinkageNew", linkage)).Single();

            JObject invoice = Invoice(Guid.NewGuid().ToString(), party, 200, 2);
            // Invoice makes a new item on each call, so the order's item is copied in to make the
            // invoice line draw on the same item.
            invoice["item_detail"][0]["item"] = order["item_detail"][0]["item"];
            // The parent block ties the invoice line to the pending order line through its vid,
            // number, type and detail id.
            invoice["item_detail"][0]["parent"] = new JObject { ["vid"] = pending["parent_vid"], ["vno"] = pending["parent_vno"], ["date"] = today, ["vtype"] = pending["parent_vtype"], ["detail_id"] = pending["parent_detail_id"] };
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", invoice);
            // 2 invoiced out of 5 ordered leaves a balance of 5 - 2 = 3.
            Assert.Equal(3.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetLinkageNew", linkage)).Single()["balance_qty"]);
            // The party's last sale on this date is the invoice just saved, at 200.
            JToken last = JArray.Parse(company.CallOk("ABDataService", "GetLastBillInfo?party_id=" + party + "&vdate=" + today + "&vtype=Sales")).Single();
            Assert.Equal((string)invoice["id"] + " 200", (string)last["id"] + " " + (double)last["bill_amount"]);

            JObject challan = Invoice(Guid.NewGuid().ToString(), party, 300, 3);
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            Assert.Equal(3.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Challan?vtype=DeliveryChallan&id=" + challan["id"]))["item_detail"][0]["qty"]);
            // Ledger creation lists chart of accounts among its parent menus.
            Assert.Contains((int)AbMenuMaster.ChartOfAccounts, JArray.Parse(company.CallOk("ABUtilityService", "GetLinkageParent?vtype=" + (int)AbMenuMaster.LedgerCreation)).Select(v => (int)v));
        }

        [Fact]
        public void Edited_invoice_shows_what_changed_and_why_and_a_new_one_its_posting_and_number_beforehand()
        {
            JObject invoice = Invoice(Guid.NewGuid().ToString(), Party("Customer"), 100);
            // Saving first creates the Add entry in log_edit that the comparison below uses as its
            // starting point.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // Qty goes from 1 to 2 and amount and taxable from 100 to 200; the totals are updated
            // to match.
            invoice["item_detail"][0]["qty"] = 2.0; invoice["item_detail"][0]["amount"] = invoice["item_detail"][0]["taxable"] = 200.0;
            invoice["document_billing_charges"] = new JObject { ["taxable_total"] = 200.0, ["bill_value"] = 200.0, ["bill_amount"] = 200.0 };
            // The edit remark is what GetDocumentRemark returns as a Modify remark.
            invoice["common_property"] = new JObject { ["edit_remark"] = "qty corrected" };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=false", invoice);

            // The remark's id also serves as the log id of the edit, so it can be compared with
            // the log of the first save.
            JToken remark = JArray.Parse(company.CallOk("ABDataService", "GetDocumentRemark?vid=" + invoice["id"] + "&remark_type=Modify")).Single();
            Assert.Equal("qty corrected", (string)remark["remark"]);
            string first = company.Scalar("select id from log_edit where vid = '" + invoice["id"] + "' and action_type = " + (int)ABTransactionActionType.Add);
            // Compares the logged JSON of the first save with that of the edit; qty must show as
            // Modified from "1" to "2".
            JArray changes = JArray.Parse(company.CallOk("ABDataService", "GetDocumentJSONCompare?log_id1=" + first + "&log_id2=" + remark["id"]));
            Assert.Contains(changes, c => (string)c["full_name"] == "/item_detail/item_detail[0]/qty" && (string)c["status"] == "Modified" && (string)c["old_value"] == "1" && (string)c["new_value"] == "2");

            JObject next = Invoice(Guid.NewGuid().ToString(), Party("Customer"), 300);
            // The unsaved invoice is sent as a JSON string, and the reply is the posting it would
            // make: a debit and a credit of 300.
            JArray posting = JArray.Parse(company.CallOk("ABDataService", "ShowFinancialPosting?VType=SalesInvoice", new JValue(next.ToString())));
            Assert.Equal("0 300|1 300", string.Join("|", posting.Select(p => (int)p["debit_credit"] + " " + (double)p["amount"]).OrderBy(p => p)));
            // Showing the posting writes nothing under the new invoice's vid.
            Assert.Equal("0", company.Scalar("select count(*) from et_transaction_master where vid = '" + next["id"] + "'"));
            JObject number = JObject.Parse(company.CallOk("ABUtilityService", "GetVoucherNumber?voucher_type=Sales&location_id=" + Location + "&counter_id=&document_category_id=&vid=&vdate=" + today
                + "&prefix=&book_start_month=4", new JObject()));
            // The next number is one more than the highest Sales number already in tr_invoice for
            // the company.
            Assert.Equal(int.Parse(company.Scalar("select max(num) from tr_invoice where company_id = @c and vtype = " + (int)AbMenuMaster.Sales)) + 1, (int)number["num"]);
            // With NoReset the series gets no suffix.
            Assert.Equal("", (string)company.Call("ABUtilityService", "GetVoucherSuffix?vdate=" + today + "&re_initialize_series=NoReset&book_start_month=4")["IDValue"]);
        }

        [Fact]
        public void Sale_numbered_by_date_prefix_takes_the_year_and_month_of_its_own_date()
        {
            // The raw setup is kept as a string so the finally block can restore it exactly.
            string setup = company.CallOk("ABConfigurationService", "Display_DocumentNumberingSetup?voucher_type=" + (int)AbMenuMaster.Sales);
            JObject by_date = JObject.Parse(setup);
            // Numbering switches to a date-based prefix with automatic 4-digit numbers.
            by_date["prefix"] = (int)AbVoucherPrefix.DateTime; by_date["numeric_series"] = (int)AbVoucherNumericSeries.Auto; by_date["digits"] = 4;
            company.CallOk("ABConfigurationService", "SaveUpdate_DocumentNumberingSetup?voucher_type=" + (int)AbMenuMaster.Sales, by_date);
            try
            {
                // Returns the voucher number that a Sales document dated on the given date would
                // get.
                Func<string, string> next = date => (string)JObject.Parse(company.CallOk("ABUtilityService", "GetVoucherNumber?voucher_type=Sales&location_id=" + Location
                    + "&counter_id=&document_category_id=&vid=&vdate=" + date + "&prefix=&book_start_month=4", JValue.CreateNull()))["vno"];
                // 2027-02-10 gives prefix "2702" and first number 0001.
                Assert.Equal("27020001", next("2027-02-10"));
                JObject invoice = Invoice(Guid.NewGuid().ToString(), Party("Customer"), 100);
                invoice["vdate"] = "2027-02-10";
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
                // The saved invoice is stored with prefix 2702 and number 1.
                Assert.Equal("2702 1", company.Scalar("select concat(prefix, ' ', num) from tr_invoice where id = '" + invoice["id"] + "'"));
                // Another February date now gives 0002, while March gets its own prefix 2703
                // starting again at 0001.
                Assert.Equal(new[] { "27020002", "27030001" }, new[] { next("2027-02-20"), next("2027-03-05") });
            }
            finally
            {
                // Runs even if an assertion fails, so the other tests on this company keep the
                // original numbering.
                company.CallOk("ABConfigurationService", "SaveUpdate_DocumentNumberingSetup?voucher_type=" + (int)AbMenuMaster.Sales, JObject.Parse(setup));
            }
        }

        [Fact]
        public void Payment_waiting_for_its_approver_is_listed_as_not_yet_posted()
        {
            // A non-empty approver sets single-level approval with that user at level 1; an empty
            // one turns approval off. Payments up to 50 are approved automatically.
            Func<string, JObject> setup = approver => new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Payment, ["approval_required_at"] = (int)(approver == "" ? ABApprovalRequiredAt.NoApproval : ABApprovalRequiredAt.SingleLevel),
                ["auto_approval_amount_limit"] = 50, ["users_at_level_1"] = new JArray(approver), ["users_at_level_2"] = new JArray(""), ["skip_vouchers"] = "", ["work_flow_id"] = "",
            };
            // A fresh GUID is set as the level-1 user.
            company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(Guid.NewGuid().ToString()));
            try
            {
                string id = Guid.NewGuid().ToString();
                // 90 is above the 50 auto-approval limit, so this payment of rent in cash has to
                // wait for the approver.
                company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", Voucher(id, Line(Ledger("Rent"), 0, 90), Line(Ledger("Cash"), 1, 90)));
                // The waiting payment is found by its own vid among every voucher pending posting.
                JToken waiting = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForPost")).Single(r => (string)r["vid"] == id);
                Assert.Equal("Payment 90", (string)waiting["voucher"] + " " + (double)waiting["amount"]);
            }
            finally
            {
                // Turns approval off again so later payments on this company post straight away.
                company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(""));
            }
        }

        [Fact]
        public void Vouchers_of_every_kind_are_shown_back_as_saved()
        {
            string party = Party("Customer"), bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1"), id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", Voucher(id, Line(Ledger("Rent"), 0, 75), Line(Ledger("Cash"), 1, 75)));
            // Both lines of the rent payment come back with 75.
            Assert.Equal(new[] { 75.0, 75.0 }, Shown("Display_PaymentReceiptVoucher?vtype=Payment&id=" + id)["ledger_detail"].Select(l => (double)l["amount_lc"]));

            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", Invoice(Guid.NewGuid().ToString(), party, 300));
            // The party's only open bill is the 300 invoice; 200 of it is paid here.
            JToken bill = Bills(party).Single();
            bill["adjust_now"] = 200.0;
            // The assignment inside the initializer gives id a new GUID, and the display call
            // below uses that same value.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = id = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = party }, ["cash_bank"] = new JObject { ["id"] = bank }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 200.0, ["payment_detail"] = new JArray(bill),
            });
            Assert.Equal(200.0, (double)Shown("Display_PartyBillPaymentReceipt?vtype=Receipt&id=" + id)["payment_detail"].Single()["adjust_now"]);

            // A post-dated cheque of 700 from the party, drawn on the bank ledger.
            company.CallOk("ABDataService", "SaveUpdate_PDC?is_new_mode=true&vtype=PDC", new JObject
            {
                ["id"] = id = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["amount"] = 700.0, ["bank"] = new JObject { ["id"] = bank }, ["cheque_no"] = "123456", ["dated"] = today, ["party"] = new JObject { ["id"] = party } }),
            });
            Assert.Equal("123456", (string)Shown("Display_PDC?vtype=PDC&id=" + id)["detail"].Single()["cheque_no"]);

            // Moves 250 from the "Cash" tender to the bank ledger.
            company.CallOk("ABDataService", "SaveUpdate_TransferJournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["amount"] = 250.0, ["narration"] = "deposit", ["dated"] = today,
                ["from_tender"] = new JObject { ["id"] = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'") }, ["to_tender"] = new JObject { ["id"] = bank },
                ["bank_ref"] = new JObject(), ["category"] = new JObject(), ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
            });
            Assert.Equal(bank + " 250", (string)Shown("Display_TransferJournalVoucher?id=" + id)["to_tender"]["id"] + " " + (double)Shown("Display_TransferJournalVoucher?id=" + id)["amount"]);

            // Rent of 1000 is debited, with 90 CGST and 90 SGST on top.
            company.CallOk("ABDataService", "SaveUpdate_ExpenseJournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["party"] = new JObject { ["id"] = Party("Vendor") }, ["narration"] = "office rent",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["tds_info"] = new JObject { ["ledger"] = new JObject(), ["section"] = new JObject() }, ["tax_code"] = new JObject(), ["item"] = new JObject(), ["cgst_amount"] = 90.0, ["sgst_amount"] = 90.0,
                ["ledger_detail"] = new JArray(Line(Ledger("Rent"), 0, 1000)),
            });
            JObject expense = Shown("Display_ExpenseJournalVoucher?id=" + id);
            Assert.Equal(Ledger("Rent") + " 1000 90", (string)expense["ledger_detail"].Single()["ledger"]["id"] + " " + (double)expense["ledger_detail"].Single()["amount_lc"] + " " + (double)expense["cgst_amount"]);

            // Sets off 30 of central and 30 of state input tax for today's month and year.
            company.CallOk("ABDataService", "SaveUpdate_GSTAdjustmentVoucher?is_new_mode=true", new JObject
            {
                ["id"] = id = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["month"] = DateTime.Today.Month, ["year"] = DateTime.Today.Year, ["gstn_no"] = "",
                ["narration"] = "set off", ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["central_tax"] = new JObject { ["itc_central_tax"] = 30.0 },
                ["state_tax"] = new JObject { ["itc_state_tax"] = 30.0 }, ["integrated_tax"] = new JObject(), ["cess"] = new JObject(),
            });
            Assert.Equal(30.0, (double)Shown("Display_GSTAdjustmentVoucher?id=" + id)["central_tax"]["itc_central_tax"]);
            // No id is sent, so the saved row is found afterwards as the company's most recently
            // updated ITC reversal.
            company.CallOk("ABDataService", "SaveUpdate_GSTITCReverse?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["input_cgst"] = 10.0, ["input_sgst"] = 10.0, ["debit_ledger"] = new JObject { ["id"] = Ledger("Rent") },
            });
            id = company.Scalar("select id from tr_gst_itc_reverse where company_id = @c order by updated_at desc limit 1");
            Assert.Equal("10 Rent", (double)Shown("Display_GSTITCReverse?id=" + id)["input_cgst"] + " " + (string)Shown("Display_GSTITCReverse?id=" + id)["debit_ledger"]["name"]);

            // Debits the party's control ledger and credits Sales with 500, with the party
            // attached to the journal.
            JObject journal = Voucher(id = Guid.NewGuid().ToString(), Line(company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'"), 0, 500), Line(Ledger("Sales"), 1, 500));
            journal["party"] = new JObject { ["id"] = party };
            company.CallOk("ABDataService", "SaveUpdate_SPJournal?vtype=JournalVoucher&is_new_mode=true", journal);
            // The journal comes back with its debit line first and its credit line second.
            Assert.Equal(new[] { 0, 1 }, Shown("Display_SPJournal?vtype=JournalVoucher&id=" + id)["ledger_detail"].Select(l => (int)l["debit_credit"]));
        }

        [Fact]
        public void Opening_balances_of_ledgers_are_kept_with_the_difference_and_deleted()
        {
            // Opens Cash with a 700 debit; the rows counted below come from every ledger opening
            // of the company.
            company.CallOk("ABDataService", "SaveOpeningFinancial", new JArray(
                new JObject { ["ledger_id"] = Ledger("Cash"), ["location_id"] = Location, ["amount"] = 700.0, ["debit_credit"] = 0 }));
            // The unbalanced 700 is matched by a 700 credit on "Difference in Opening Balance";
            // rows are ordered by ledger name.
            Assert.Equal("Cash 0 700|Difference in Opening Balance 1 700", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vtype = " + (int)AbMenuMaster.LedgerOpening));
            // Deleting by location removes every ledger-opening posting, leaving none.
            company.CallOk("ABDataService", "DeleteOpeningFinancial?location_id=" + Location);
            Assert.Equal("0", company.Scalar("select count(*) from et_transaction_master where company_id = @c and vtype = " + (int)AbMenuMaster.LedgerOpening));
            // A line without a ledger is rejected with this message.
            Assert.Equal("Ledger cannot be left blank", (string)company.Call("ABDataService", "SaveOpeningFinancial", new JArray(new JObject { ["ledger_id"] = "", ["amount"] = 5.0 }))["Message"]);
        }

        [Fact]
        public void Bank_statement_line_is_matched_to_its_receipt_a_charge_booked_and_a_line_deleted()
        {
            string bank = Guid.NewGuid().ToString(), party = Party("Customer");
            // A new bank ledger under "Bank Accounts" keeps this statement and its matches apart
            // from other tests.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Reco Bank " + bank.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "RB" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // Receipt of 450 into the new bank, credited to the party's control ledger with the
            // party attached.
            JObject receipt = Voucher(Guid.NewGuid().ToString(), Line(bank, 0, 450), Line(company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'"), 1, 450));
            receipt["ledger_detail"][1]["party"] = new JObject { ["id"] = party };
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", receipt);
            // The statement has a 450 NEFT line (debit_credit 0) and a 25 charges line (1), each
            // with a trans_id unique to this bank.
            company.CallOk("ABDataService", "SaveBankStatement?bank_id=" + bank + "&branch_id=" + Location, new JArray(
                new JObject { ["txn_date"] = today, ["value_date"] = today, ["debit_credit"] = 0, ["amount"] = 450.0, ["remark"] = "neft in", ["trans_id"] = "N" + bank.Substring(0, 6), ["type"] = "NEFT", ["branch_id"] = Location },
                new JObject { ["txn_date"] = today, ["value_date"] = today, ["debit_credit"] = 1, ["amount"] = 25.0, ["remark"] = "charges", ["trans_id"] = "C" + bank.Substring(0, 6), ["type"] = "CHG", ["branch_id"] = Location }));
            // pending_type is appended later: "1" lists what is not yet matched, "0" what is.
            string reco = "GetBankReconciliationWithStatement?bank_gl_id=" + bank + "&branch_id=" + Location + "&from_date=" + today + "&to_date=" + today + "&pending_type=";
            // Call keeps the whole reply: the main result holds the book entries, and
            // JsonDataTableExtn holds the statement lines.
            JObject pending = company.Call("ABDataService", reco + "1");
            // The only book entry for the new bank is the 450 receipt.
            JToken book = JArray.Parse(CompanyFixture.Ok(pending)).Single();
            JArray lines = JArray.Parse((string)pending["JsonDataTableExtn"]);
            JToken received = lines.Single(l => (double)l["amount"] == 450.0), charge = lines.Single(l => (double)l["amount"] == 25.0);

            // Pairs the 450 statement line with the receipt's book entry.
            company.CallOk("ABDataService", "SaveBankReconciliationByStatement", new JArray(new JObject { ["bank_statement_id"] = received["id"], ["trans_id"] = book["id"] }));
            // Once matched, the single line shows the book entry it was paired with and ABSNo 1.
            JToken matched = JArray.Parse((string)company.Call("ABDataService", reco + "0")["JsonDataTableExtn"]).Single();
            Assert.Equal((string)book["id"] + " 1", (string)matched["trans_master_id"] + " " + (int)matched["ABSNo"]);

            string charges = Guid.NewGuid().ToString();
            // Books the 25 charge as a debit to "Bank Charges" and a credit to the new bank.
            JObject entry = Voucher(charges, Line(Ledger("Bank Charges"), 0, 25), Line(bank, 1, 25));
            company.CallOk("ABDataService", "SaveRecoAdditionalVoucherMulti", new JArray(entry));
            Assert.Equal("Bank Charges 0 25|Reco Bank " + bank.Substring(0, 6) + " 1 25", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + charges + "'"));
            // Removing the charges line leaves one statement line logged for the bank.
            company.CallOk("ABDataService", "DeleteBankStatementDetail?id=" + charge["id"]);
            Assert.Equal("1", company.Scalar("select count(*) from log_bank_statement where bank_id = '" + bank + "'"));
            // An empty list is refused with this message.
            Assert.Equal("Invalid Data: lstInfo", (string)company.Call("ABDataService", "SaveRecoAdditionalVoucherMulti", new JArray())["Message"]);
        }

        private JObject Shown(string display)
        {
            // Parses the display reply as a single JSON object.
            return JObject.Parse(company.CallOk("ABDataService", display));
        }

        private static JObject Line(string ledger, int debit_credit, double amount)
        {
            // The same amount is set in foreign and local currency, which matches the rate of 1
            // set by Voucher.
            return new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = ledger }, ["debit_credit"] = debit_credit, ["amount_fc"] = amount, ["amount_lc"] = amount };
        }

        private JObject Voucher(string id, params JObject[] lines)
        {
            // Empty objects are sent for voucher number, common property and category so the
            // voucher carries no number override, remark or category.
            return new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "entry", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(lines),
            };
        }

        private JArray Bills(string party)
        {
            // Reads the party's open bills on today's date for any location, as a JSON array.
            return JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id="));
        }

        private string Party(string kind)
        {
            // The GUID is both the party's id and, by its first six characters, part of its name.
            string party = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = kind + " " + party.Substring(0, 6), ["shipping_address_same"] = true,
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road", ["pin"] = "411002", ["country"] = "IN", ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '27'") },
            });
            return party;
        }

        /// <summary>A sales invoice of one line of a new item (untaxed) to a party.</summary>
        private JObject Invoice(string id, string party, double amount, double qty = 1)
        {
            // A new service item is created on each call, using the 'NOS' unit and the company's
            // first item group.
            string item = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Item " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return new JObject
            {
                ["id"] = id, ["vdate"] = today, ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(), ["warehouse"] = new JObject(), ["category"] = new JObject(),
                ["agent"] = new JObject(), ["salesman"] = new JObject(), ["shipping_address_master"] = new JObject(), ["document_extin"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = qty, ["rate"] = amount / qty, ["amount"] = amount, ["taxable"] = amount,
                    ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit }, ["posting_gl"] = new JObject { ["id"] = Ledger("Sales") },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
        }
    }
}
