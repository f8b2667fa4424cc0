/*
 * Drives the running host through CompanyFixture calls on the company shared by the "Company"
 * collection, then checks the results in the returned JSON or by reading tables directly with
 * company.Scalar. The private builders at the end (Party, Item, Line, Document, Voucher,
 * VoucherLine) create uniquely named masters and JSON documents shaped as the client sends them.
 * Tests save these with SaveUpdate_ calls and read them back with Display_ calls, List_Document
 * through Listed, or SQL. The tests that change the sales setup or the approval configuration
 * restore it in finally blocks, since every test in the collection uses the same company.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Documents and finance jobs through the running host, on the company of the "Company" collection:
    /// an order's remainder invoiced in bulk; an invoice's posting shown before it is saved; a rejected payment
    /// and the trial balance; the party bills of a cheque return and of a sales journal; transfer and inter-branch
    /// fund vouchers shown back; an input credit reversal shown, edited and deleted by its id. Purchases: a
    /// purchase invoice taking part of an order; an order whose bill was cancelled billed again; a bill's TDS posted.
    /// A customer's credit note to a SEZ in the state taxed as integrated, as its sales return is. A sales invoice
    /// in the sales form's edit list; returns, notes, purchase and return challans and a transfer in in the edit lists of their forms.
    /// A budget month of two allocations; a job card pending for a sales invoice beside invoices without one.
    /// Labels of no copies with a format; a partner's certificate; backslashes in a backup script and in the company script
    /// restored; a backup with an empty date; the optimize's full-text setting; accented text read out.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs10Tests
    {
        /// <summary>
        /// The collection fixture: it holds the logged-in session, the company id and the helpers
        /// for calling the services and querying the database.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Today's date in the yyyy-MM-dd form that service queries and SQL comparisons use; it is
        /// fixed when the test class is constructed, so one test keeps one date throughout.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Id of the company's default location, queried again on each read; documents and vouchers
        /// are placed here, and Listed filters by it.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        /// <summary>
        /// Looks up a seeded ledger by its exact name, such as Sales, Cash, Rent or TDS Payable,
        /// and returns the first match.
        /// </summary>
        private string Ledger(string name) => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "' limit 1");

        [Fact]
        public void The_Default_project_is_a_value_of_a_ledger_attribute_linked_to_the_projects()
        {
            // The link is made first so that the ledger attribute's values come from the work
            // project list; the Default project is then displayed through Display_LedgerAttribute
            // using its project id.
            HrCrmJobsTests.LinkLedgerAttribute(company, "Project", ABAttributeMasterType.WorkProject);
            // Registration's Default project is of the project list the attribute's values are taken from (before: seeded under another menu number, left out).
            Assert.Equal("Default", (string)JObject.Parse(company.CallOk("ABDataService", "Display_LedgerAttribute?id="
                + company.Scalar("select id from mst_work_project where company_id = @c and name = 'Default'")))["name"]);
        }

        [Fact]
        public void A_project_saved_after_a_ledger_attribute_is_linked_to_the_projects_is_one_of_its_values()
        {
            HrCrmJobsTests.LinkLedgerAttribute(company, "Project", ABAttributeMasterType.WorkProject);
            string project = Guid.NewGuid().ToString(), name = "Canal " + project.Substring(0, 6);
            // The project is saved only after the link exists, and its own id is then looked up as
            // a ledger attribute value.
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject { ["id"] = project, ["name"] = name });
            Assert.Equal(name, (string)JObject.Parse(company.CallOk("ABDataService", "Display_LedgerAttribute?id=" + project))["name"]);
        }

        [Fact]
        public void Bulk_invoice_of_an_order_part_invoiced_takes_the_rest_at_the_orders_rates_and_posts_it()
        {
            string party = Party("Customer"), shirt = Item("Shirt", 100), printer = Item("Printer", 5000);
            // Order: 6 shirts at 100 and 1 printer at 5000; the partial invoice below takes 4 of
            // the shirts.
            JObject order = Document(party, Line(shirt, 6, 100), Line(printer, 1, 5000));
            company.CallOk("ABDataService", "SaveUpdate_SalesOrder?is_new_mode=true", order);
            JObject part = Document(party, Line(shirt, 4, 100));
            // parent.detail_id ties the partial invoice's line to the order's first line, which is
            // how the order becomes partly invoiced.
            part["item_detail"][0]["parent"] = new JObject { ["vid"] = order["id"], ["vno"] = "", ["date"] = today, ["vtype"] = (int)AbMenuMaster.SalesOrder, ["detail_id"] = order["item_detail"][0]["id"] };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", part);

            company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_order&for_date=" + today + "&posting_warehouse_id=", new JArray((string)order["id"]));
            // The bulk invoice is the order's linked invoice that is not the partial one.
            string bulk = company.Scalar("select vid from tr_linkage where parent_vid = '" + order["id"] + "' and vid <> '" + part["id"] + "' limit 1");
            // The rest of the order is 2 shirts × 100 plus 1 printer × 5000, which is 5200 on two
            // detail lines; the debit posting (debit_credit 0) carries the same 5200, and the
            // linked quantities add up to 4 + 2 + 1 = 7.
            Assert.Equal("5200.000000 2", company.Scalar("select concat(bill_amount, ' ', (select count(*) from tr_invoice_detail d where d.vid = i.id)) from tr_invoice i where id = '" + bulk + "'"));
            Assert.Equal("5200.000000", company.Scalar("select amount from et_transaction_master where vid = '" + bulk + "' and debit_credit = 0"));
            Assert.Equal("7.000000", company.Scalar("select sum(qty) from tr_linkage where parent_vid = '" + order["id"] + "'"));
        }

        [Fact]
        public void Bulk_invoice_works_out_an_item_charge_on_the_taxable_value()
        {
            string setup_query = "Update_CompanySalesSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // kept is a deep copy of the sales setup as it was read; the finally block writes it
            // back so the Handling charge does not stay on for other tests.
            JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanySalesSetup?company_id=" + company.CompanyId)), kept = (JObject)setup.DeepClone();
            // The first item-wise billing charge is calculated on the taxable value, added to the
            // bill (tax_behaviour plus) and posted to the Sales ledger.
            setup["billing_setup_item_wise"][0] = new JObject { ["caption"] = "Handling", ["calculate_on"] = (int)ABBillingSetupCalculateOn.Taxable, ["calculation_type"] = (int)ABBillingSetupCalculationType.amount,
                ["tax_behaviour"] = (int)ABTaxBehaviourType.plus, ["posting_gl"] = Ledger("Sales") };
            company.CallOk("ABConfigurationService", setup_query, setup);
            try
            {
                JObject line = Line(Item("Crate", 1000), 1, 1000), order = Document(Party("Customer"), line);
                // misc1_rate feeds the first item-wise charge set above; it appears on the invoice
                // line as misc1_value and raises the bill to 1000 + 20.
                line["misc1_rate"] = 2.0;
                company.CallOk("ABDataService", "SaveUpdate_SalesOrder?is_new_mode=true", order);
                company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_order&for_date=" + today + "&posting_warehouse_id=", new JArray((string)order["id"]));
                // 2 % of the line's taxable 1000 (before: 0, the taxable not yet worked out).
                Assert.Equal("20.000000 1020.000000", company.Scalar("select concat(d.misc1_value, ' ', i.bill_amount) from tr_linkage l inner join tr_invoice i on i.id = l.vid "
                    + " inner join tr_invoice_detail d on d.vid = i.id where l.parent_vid = '" + order["id"] + "' limit 1"));
            }
            finally
            {
                // Restoring in finally keeps the company's sales setup unchanged even when an
                // assertion fails.
                company.CallOk("ABConfigurationService", setup_query, kept);
            }
        }

        [Fact]
        public void Posting_of_an_invoice_shown_before_it_is_saved_is_the_one_the_save_makes()
        {
            string tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1");
            JObject invoice = Document(Party("Customer"), Line(Item("Service", 0), 10, 150), Line(Item("Service", 0), 2, 500));
            invoice["gst_type"] = (int)AbSalesGSTType.Local;
            // Each line gets the 18 % tax code and its own tax amount: 270 and 180.
            foreach (JToken line in invoice["item_detail"]) { line["tax"] = new JObject { ["id"] = tax }; line["tax_rate"] = 18.0; line["tax_amount"] = (double)line["amount"] * 0.18; }
            invoice["document_billing_charges"] = new JObject { ["taxable_total"] = 2500.0, ["tax_amount_total"] = 450.0, ["bill_value"] = 2500.0, ["bill_amount"] = 2950.0 };

            // ShowFinancialPosting takes the invoice as a JSON string value rather than an object,
            // and returns posting rows without saving anything.
            JArray shown = JArray.Parse(company.CallOk("ABDataService", "ShowFinancialPosting?VType=Sales", new JValue(invoice.ToString())));
            // Rows sorted as text: one debit of 2950 and credits of 225, 225 and 2500, so the 450
            // local tax is posted as two equal halves.
            Assert.Equal("0 2950|1 225|1 225|1 2500", string.Join("|", shown.Select(p => (int)p["debit_credit"] + " " + (double)p["amount"]).OrderBy(p => p)));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // The saved posting is read from et_transaction_master, rounded and ordered the same
            // way, so the two strings match only if the preview and the save post the same rows.
            Assert.Equal("0 2950|1 225|1 225|1 2500", company.Scalar("select group_concat(concat(debit_credit, ' ', round(amount)) order by debit_credit, amount separator '|') "
                + " from et_transaction_master where vid = '" + invoice["id"] + "'"));
        }

        [Fact]
        public void Payment_rejected_by_its_approver_is_left_out_of_the_trial_balance()
        {
            string approver = Guid.NewGuid().ToString(), repairs = Guid.NewGuid().ToString();
            // Builds the payment approval configuration: single level with one approver and
            // automatic approval up to 5000, or NoApproval with no user to switch approval off
            // again.
            Func<ABApprovalRequiredAt, string, JObject> setup = (at, user) => new JObject
            {
                ["vtype"] = (int)AbMenuMaster.Payment, ["approval_required_at"] = (int)at, ["auto_approval_amount_limit"] = 5000, ["users_at_level_1"] = new JArray(user),
                ["users_at_level_2"] = new JArray(""), ["skip_vouchers"] = "", ["work_flow_id"] = "",
            };
            // A new ledger under Indirect Expenses, so that its trial balance row holds only this
            // test's payments.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = repairs, ["name"] = "Repairs " + repairs.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "RP" + repairs.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABApprovalRequiredAt.SingleLevel, approver));
            try
            {
                // Both payments are above the 5000 automatic limit, so each waits for the
                // approver; the one for 8000 is approved and the one for 9000 rejected.
                foreach (var decision in new[] { Tuple.Create(8000.0, AbApprovalStatus.Approved), Tuple.Create(9000.0, AbApprovalStatus.REJECTED) })
                {
                    JObject payment = Voucher(VoucherLine(repairs, 0, decision.Item1), VoucherLine(Ledger("Cash"), 1, decision.Item1));
                    company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", payment);
                    // Single throws unless exactly one pending row belongs to this payment; its
                    // auth_id identifies the approval being decided.
                    JToken waiting = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=1")).Single(r => (string)r["vid"] == (string)payment["id"]);
                    company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                    {
                        ["vtype"] = (int)AbMenuMaster.Payment, ["vid"] = payment["id"], ["auth_id"] = waiting["auth_id"], ["current_level"] = 1, ["status"] = (int)decision.Item2, ["vdate"] = today,
                    }));
                }
            }
            finally
            {
                // Approval is switched off in finally so that later payments in the collection are
                // not held for approval.
                company.CallOk("ABConfigurationService", "SaveDocumentApprovalConfiguration", setup(ABApprovalRequiredAt.NoApproval, ""));
            }
            // Trial balance for today only, the date of both payments.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_TRIAL_BALANCE, new JObject
            {
                ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today },
            }));
            // DuringDebit is 8000 because only the approved payment counts; with the rejected one
            // included it would be 8000 + 9000 = 17000.
            Assert.Equal(8000.0, (double)rows.Single(r => ((string)r["name"]).Trim() == "Repairs " + repairs.Substring(0, 6))["DuringDebit"]);
        }

        [Fact]
        public void Cheque_return_and_sales_journal_open_the_party_bill_they_post()
        {
            // party_gl is the ledger the party sits under; both vouchers debit it with the party
            // attached.
            string party = Party("Customer"), party_gl = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'");
            JObject returned = Voucher(VoucherLine(party_gl, 0, 300), VoucherLine(Ledger("Cash"), 1, 300));
            // The cheque return names the party on its first line and on the header; the journal
            // names it on the header only.
            returned["ledger_detail"][0]["party"] = returned["party"] = new JObject { ["id"] = party };
            company.CallOk("ABDataService", "SaveUpdate_ChequeReturn?is_new_mode=true", returned);
            JObject journal = Voucher(VoucherLine(party_gl, 0, 500), VoucherLine(Ledger("Sales"), 1, 500));
            journal["party"] = new JObject { ["id"] = party };
            company.CallOk("ABDataService", "SaveUpdate_SPJournal?vtype=JournalVoucher&is_new_mode=true", journal);

            // Party debits are 300 + 500 = 800, and each voucher opens a bill of its own, listed
            // in amount order as "300 500".
            Assert.Equal("800.000000", company.Scalar("select sum(amount) from et_transaction_master where party_id = '" + party + "' and debit_credit = 0"));
            Assert.Equal("300.000000 500.000000", company.Scalar("select group_concat(amount order by amount separator ' ') from et_bill_outstanding where party_id = '" + party + "' and debit_credit = 0"));
        }

        [Fact]
        public void Transfer_and_inter_branch_fund_vouchers_are_shown_with_the_bank_and_the_lines_they_posted()
        {
            string bank = Guid.NewGuid().ToString(), transfer = Guid.NewGuid().ToString();
            // cash_bank_type Bank makes the new ledger usable as the transfer's to_tender.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Bank " + bank.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "BK" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // Moves 250 from the Cash tender to the new bank; the empty objects are parts the
            // client sends with no data.
            company.CallOk("ABDataService", "SaveUpdate_TransferJournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = transfer, ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["amount"] = 250.0, ["narration"] = "deposit", ["dated"] = today,
                ["from_tender"] = new JObject { ["id"] = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'") }, ["to_tender"] = new JObject { ["id"] = bank },
                ["bank_ref"] = new JObject(), ["category"] = new JObject(), ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
            });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_TransferJournalVoucher?id=" + transfer));
            // The display must name both tenders, giving "Cash" followed by the new bank's name.
            Assert.Equal("Cash Bank " + bank.Substring(0, 6), (string)shown["from_tender"]["name"] + " " + (string)shown["to_tender"]["name"]);

            JObject fund = Voucher(VoucherLine(bank, 0, 700), VoucherLine(Ledger("Cash"), 1, 700));
            fund["to_location"] = new JObject { ["id"] = Location }; fund["amount"] = 700.0;
            company.CallOk("ABDataService", "SaveUpdate_InterBranchFundTransfer?is_new_mode=true", fund);
            shown = JObject.Parse(company.CallOk("ABDataService", "Display_InterBranchFundTransfer?id=" + fund["id"]));
            // Each line is reduced to id, ledger, side and amount and then sorted, so the display
            // must return the same two lines at 700 in any order.
            Assert.Equal(fund["ledger_detail"].Select(l => (string)l["id"] + " " + (string)l["ledger"]["id"] + " " + (int)l["debit_credit"] + " 700").OrderBy(l => l),
                shown["ledger_detail"].Select(l => (string)l["id"] + " " + (string)l["ledger"]["id"] + " " + (int)l["debit_credit"] + " " + (double)l["amount_lc"]).OrderBy(l => l));
            // The destination location comes back with its name, read here from mst_location.
            Assert.Equal(company.Scalar("select name from mst_location where id = '" + Location + "'"), (string)shown["to_location"]["name"]);
        }

        [Fact]
        public void ITC_reversal_shown_is_edited_and_deleted_by_its_id()
        {
            // The save sends no id, so a unique remark is the way to find the saved row.
            string tag = "ITC " + Guid.NewGuid().ToString().Substring(0, 8);
            company.CallOk("ABDataService", "SaveUpdate_GSTITCReverse?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["input_cgst"] = 15.0,
                ["debit_ledger"] = new JObject { ["id"] = Ledger("Rent") }, ["Remarks"] = tag,
            });
            // The id the server assigned, found through the remark.
            string id = company.Scalar("select id from tr_gst_itc_reverse where company_id = @c and remarks = '" + tag + "'");
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_GSTITCReverse?id=" + id));
            shown["input_cgst"] = 20.0;
            // The displayed object is sent back with is_new_mode=false and CGST raised to 20, so
            // it must update the same row.
            company.CallOk("ABDataService", "SaveUpdate_GSTITCReverse?is_new_mode=false", shown);
            // After the edit there is still one row with the same id, posting a CGST Input credit
            // of 20 and a Rent debit of 20.
            Assert.Equal("1 " + id + " CGST Input 1 20|Rent 0 20", company.Scalar("select count(*) from tr_gst_itc_reverse where company_id = @c and remarks = '" + tag + "'") + " " + (string)shown["id"] + " "
                + company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', round(t.amount)) order by l.name separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + id + "'"));
            // The edit list shows the updated amount of 20 for this id.
            Assert.Equal(20.0, (double)Listed(AbMenuMaster.FormGSTITCReverse).Single(r => (string)r["id"] == id)["amount"]);

            // Deleted through the ITC reversal master type; the next check needs both the row and
            // its postings gone, so the two counts add up to 0.
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.VOU_ITC_REVERSAL + "&id=" + id + "&remark=");
            Assert.Equal("0", company.Scalar("select (select count(*) from tr_gst_itc_reverse where id = '" + id + "') + (select count(*) from et_transaction_master where vid = '" + id + "')"));
        }

        [Fact]
        public void Purchase_invoice_against_an_order_leaves_the_rest_pending_for_a_purchase()
        {
            // Ordered 10 and billed 4, so 6 must remain pending.
            JObject order = PurchaseOrder(10);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Bill(order, 4));
            JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetDocumentPending?PendingType=PurchasePendingOrder&location_ids=&party_ids=" + order["party"]["id"] + "&from_date=" + today + "&to_date=" + today));
            Assert.Equal(6.0, (double)pending.Single(r => (string)r["id"] == (string)order["id"])["balance_qty"]);
        }

        [Fact]
        public void Order_whose_bill_was_cancelled_is_billed_again_in_full()
        {
            // Order 8, bill all 8, cancel that bill, then bill 8 again.
            JObject order = PurchaseOrder(8), bill = Bill(order, 8);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Purchase&is_new_mode=true", bill);
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Purchase&voucher_id=" + bill["id"] + "&voucher_no=&remark=wrong");
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Purchase&is_new_mode=true", Bill(order, 8));
            // The linked quantity is 8, so the cancelled bill's link no longer counts; if it did,
            // the sum would be 16.
            Assert.Equal("8.000000", company.Scalar("select sum(qty) from tr_linkage where parent_vid = '" + order["id"] + "'"));
        }

        [Fact]
        public void Purchase_bill_with_TDS_deducted_owes_the_vendor_the_rest_and_posts_the_TDS()
        {
            // A bill of 1000 with TDS at 1 %, which is 10.
            JObject bill = Document(Party("Vendor"), Line(Item("Audit", 0), 1, 1000));
            bill["tds_info"] = new JObject { ["section"] = new JObject { ["id"] = "7d1f194a-0000-4000-8000-00000000194a" }, ["ledger"] = new JObject { ["id"] = Ledger("TDS Payable") },
                ["rate"] = 1.0, ["gross_amount"] = 1000.0, ["tds_amount"] = 10.0 };
            // dated the day before (in the year): the deductions of today go to ExpressTDS in ExportJobTests
            bill["vdate"] = DateTime.Today.Month == 4 && DateTime.Today.Day == 1 ? today : DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", bill);
            // Credits: the vendor is owed 1000 − 10 = 990, and TDS Payable gets 10.
            Assert.Equal("990 10", company.Scalar("select concat(round(sum(case when t.party_id is not null then t.amount else 0 end)), ' ', round(sum(case when l.name = 'TDS Payable' then t.amount else 0 end))) "
                + " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + bill["id"] + "' and t.debit_credit = 1"));
        }

        [Fact]
        public void Customer_s_credit_note_to_a_SEZ_in_the_state_takes_integrated_tax_as_a_sales_return_does()
        {
            // A 12 % tax code and an item selling at 450 that carries it.
            string party = Party("Customer"), tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1"), item = Item("Stitching", 450, tax);
            // Item info for a SEZ document at the default location, which gives the rates the
            // assertion compares.
            JObject info = JObject.Parse(company.CallOk("ABDataService", "GetItemInfo?item_id=" + item + "&gst_type=" + (int)AbSalesGSTType.SEZ + "&location_id=" + Location + "&party_id=" + party
                + "&warehouse_id=&voucher_id=&voucher_date=" + today + "&vtype=CreditNote&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0"));
            JObject note = Document(party, Line(item, 2, 450));
            note["gst_type"] = (int)AbSalesGSTType.SEZ;
            note["item_detail"][0]["tax"] = new JObject { ["id"] = tax };
            note["item_detail"][0]["tax_amount"] = 108.0;
            // 2 × 450 = 900 taxable, 12 % of it is 108, and the bill is 1008.
            note["document_billing_charges"] = new JObject { ["taxable_total"] = 900.0, ["tax_amount_total"] = 108.0, ["bill_value"] = 900.0, ["bill_amount"] = 1008.0 };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=CreditNote&is_new_mode=true", note);
            // The item info gives an integrated rate of 12 with zero central and state rates, and
            // the saved line carries all 108 as integrated tax.
            Assert.Equal("12 0 0|108 0 0", (double)info["igst_tax_rate"] + " " + (double)info["cgst_tax_rate"] + " " + (double)info["sgst_tax_rate"] + "|"
                + company.Scalar("select concat(round(igst_tax_amount), ' ', round(cgst_tax_amount), ' ', round(sgst_tax_amount)) from tr_invoice_detail where vid = '" + note["id"] + "'"));
        }

        [Fact]
        public void Invoice_saved_as_a_sales_invoice_is_listed_by_the_sales_form()
        {
            JObject invoice = Document(Party("Customer"), Line(Item("Tailoring", 0), 1, 650));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice);
            // Single requires the invoice to appear once in the sales form's list, and its vtype
            // must be SalesInvoice.
            Assert.Equal((int)AbMenuMaster.SalesInvoice, (int)Listed(AbMenuMaster.FormInvoiceSales).Single(r => (string)r["id"] == (string)invoice["id"])["vtype"]);
        }

        [Fact]
        public void Returns_notes_challans_and_a_transfer_in_are_listed_by_the_forms_they_stand_for()
        {
            // Listed filters by this date, and each document is counted by its own id.
            string customer = Party("Customer"), vendor = Party("Vendor"), item = Item("Lamp", 0), day = "2099-12-14";
            // form|operation|type saved under|party; before, each form answered EditListDataNotExist (and a GRN by its own type; the purchase debit note's form read DEBIT_NOTE_PURCHASE)
            string[] kinds = { "FormInvoiceSalesReturn|Invoice|SalesReturn|C", "FormInvoicePurchaseReturn|Invoice|PurchaseReturn|V", "FormCreditNoteSales|Invoice|CreditNote|C",
                "FormDebitNoteSalesReturn|Invoice|DebitNote|C", "FormCreditNotePurchaseReturn|Invoice|PurchaseCreditNote|V", "FormDeliveryPurchase|Challan|PurchaseChallan|V",
                "GRN|Challan|GRN|V", "FormDeliverySalesReturn|Challan|InventoryDeliveryReturn|C", "FormInvoiceTransferIn|Invoice|StockTransferIn|C",
                "FormDebitNotePurchase|Invoice|PurchaseDebitNote|V" };
            string listed = string.Join(" ", kinds.Select(kind =>
            {
                string[] k = kind.Split('|');
                JObject doc = Document(k[3] == "C" ? customer : vendor, Line(item, 1, 100));
                // The same document shape serves every kind; these parts are sent empty.
                doc["vdate"] = day; doc["warehouse"] = doc["category"] = doc["agent"] = doc["salesman"] = doc["shipping_address_master"] = doc["document_extin"] = new JObject();
                company.CallOk("ABDataService", "SaveUpdate_" + k[1] + "?vtype=" + k[2] + "&is_new_mode=true", doc);
                // Each kind yields "type:count"; Enum.Parse throws if a form name is not an
                // AbMenuMaster member.
                return k[2] + ":" + Listed((AbMenuMaster)Enum.Parse(typeof(AbMenuMaster), k[0]), day).Count(r => (string)r["id"] == (string)doc["id"]);
            }));
            // Expected "SalesReturn:1 PurchaseReturn:1 …", so each document must be listed exactly
            // once by its form.
            Assert.Equal(string.Join(" ", kinds.Select(k => k.Split('|')[2] + ":1")), listed);
        }

        [Fact]
        public void A_salesmans_user_lists_by_the_debit_note_type_only_the_salesmans_debit_notes()
        {
            string rep = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString(), clerk = Guid.NewGuid().ToString(), login = "rep." + clerk.Substring(0, 8) + "@example.com";
            // Ten digits: "9" followed by the first nine digits of the clerk's Guid, padded with
            // 7s; digits "4021" give "9402177777".
            string phone = "9" + string.Concat(clerk.Where(char.IsDigit)).PadRight(9, '7').Substring(0, 9), customer = Party("Customer"), item = Item("Mixer", 0), day = "2099-11-23";
            // Only the first rep carries that phone number, and the user below has it as
            // mobile_number; that shared number is the only tie set up between the user and the
            // rep.
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = rep, ["name"] = "Rep " + rep.Substring(0, 6), ["phone"] = phone });
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = other, ["name"] = "Rep " + other.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject { ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Ramesh", ["last_name"] = "Rep",
                ["password"] = "secret123", ["mobile_number"] = phone, ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId });
            // One debit note per rep on the same day, for the same customer and item.
            string[] notes = new[] { rep, other }.Select(salesman =>
            {
                JObject note = Document(customer, Line(item, 1, 500));
                note["vdate"] = day; note["salesman"] = new JObject { ["id"] = salesman };
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=DebitNote&is_new_mode=true", note);
                return (string)note["id"];
            }).ToArray();
            // Credentials of the new user, sent with company.Send in place of the fixture's login.
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"), ["enterprise_id"] = company.LoggedIn["enterprise_id"],
                ["company_id"] = company.CompanyId, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // The form and the type list the rep's note alone, as the sales form does (before, by the type 17 the other rep's too: "1 2").
            Assert.Equal("1 1", string.Join(" ", new[] { AbMenuMaster.FormDebitNoteSalesReturn, AbMenuMaster.DebitNote }.Select(form => JArray.Parse(CompanyFixture.Ok(company.Send("ABDataService", "List_Document",
                new JObject { ["master_type"] = (int)form, ["branch_id"] = Location, ["from_date"] = day, ["to_date"] = day, ["master_id"] = "", ["document_status"] = 0 }, as_clerk)))
                .Count(r => notes.Contains((string)r["id"])))));
            // The new user is made inactive at the end of the test.
            company.MakeInactive(clerk, login);
        }

        [Fact]
        public void Budget_grid_shows_in_a_month_the_sum_of_the_ledgers_allocations_starting_in_it()
        {
            string ledger = Guid.NewGuid().ToString();
            // check_budget is set on a new ledger so that its budget row is this test's alone.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = ledger, ["name"] = "Travel " + ledger.Substring(0, 6), ["check_budget"] = true, ["code_config"] = new JObject { ["code"] = "TB" + ledger.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'"),
            });
            // Two allocations in April 2093: 100 for the 1st to the 15th, and 50 for the 16th to
            // the 30th.
            foreach (var part in new[] { Tuple.Create("2093-04-01", "2093-04-15", 100.0), Tuple.Create("2093-04-16", "2093-04-30", 50.0) })
                company.CallOk("ABDataService", "SaveBudgetAllocation", new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["gl"] = new JObject { ["id"] = ledger }, ["branch"] = new JObject { ["id"] = Location }, ["for_year"] = 2093,
                    ["from_date"] = part.Item1, ["to_date"] = part.Item2, ["amount"] = part.Item3,
                });
            // The grid row whose id is the ledger's id.
            JObject row = JArray.Parse(company.CallOk("ABDataService", "GetBudgetAllocation?location_id=" + Location + "&for_year=2093&project_id=&site_id=")).Cast<JObject>().Single(r => (string)r["id"] == ledger);
            // Before, the month kept the later allocation alone: "50 150".
            Assert.Equal("150 150", (double)row["month04"] + " " + (double)row["total"]);
        }

        [Fact]
        public void Job_card_is_pending_for_a_sales_invoice_while_invoices_without_a_job_card_exist()
        {
            string card = Guid.NewGuid().ToString(), customer = Party("Customer"), day = "2097-05-12";
            JObject invoice = Document(customer, Line(Item("Filter", 0), 1, 250));
            invoice["vdate"] = day;
            // The invoice is saved with no job card, so the pending query meets an invoice without
            // one.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice);
            // The job card row is sent as encrypted JSON through UpdateServerFromClient under the
            // table key shown, not through a save operation.
            company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(new JObject
            {
                ["demo.tr_jobcard.PRI."] = new JArray(new JObject { ["id"] = card, ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId,
                    ["vtype"] = (int)AbMenuMaster.JobCard, ["vno"] = "JC-" + card.Substring(0, 6), ["vdate"] = day, ["branch_id"] = Location, ["customer_id"] = customer, ["issue_reported"] = "Leaks" }),
            }.ToString())));
            // Before, the invoice's empty job card (NOT IN a list holding NULL) left every card out of the list.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "FillPendingJobcard?vtype=SalesInvoice&location_id=" + Location + "&voucher_id=")), r => (string)r["id"] == card);
        }

        [Fact]
        public void Label_print_with_a_format_and_no_copies_gives_no_labels_and_no_error()
        {
            string sub = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Cap " + sub.Substring(0, 6), ["item_id"] = Item("Cap", 0), ["sales_rate"] = 90 });
            // Call rather than CallOk, so the response is kept whole for CompanyFixture.Ok and
            // MainData to be read from it.
            JObject printed = company.Call("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.MenuSubItem_NEW, ["barcode_type"] = (int)AbBarcodeTypeNew.SubItem, ["format_id"] = Guid.NewGuid().ToString(),
                ["detail"] = new JArray(new JObject { ["id"] = sub, ["nos"] = 0 }),
            });
            // Before, the format was looked up by the first of no labels: "Index was out of range".
            Assert.Empty(JObject.Parse(CompanyFixture.Ok(printed))["MainData"]);
        }

        [Fact]
        public void Partner_certificate_is_printed_with_the_partner_of_its_id()
        {
            // The partner row is inserted directly into support.partner_onboarding, with a unique
            // code and name.
            string partner = Guid.NewGuid().ToString(), name = "Partner " + partner.Substring(0, 6);
            company.Scalar("insert into support.partner_onboarding (id, partner_code, company_name) values ('" + partner + "', 'P" + partner.Substring(0, 8) + "', '" + name + "'); select 1");
            // Before, the id was bound with the quotes of the id list around it and matched no partner.
            JToken printed = JArray.Parse(company.CallOk("ABUtilityService", "GetDocumentPrintData?vtype=CRM_DOWNLOAD_PARTNER_CERTIFICATE&voucher_id=" + partner + "&print_type=0&with_schema=false")).Single();
            Assert.Equal(name, (string)printed["company_name"]);
        }

        [Fact]
        public void Backup_script_of_the_company_keeps_the_backslashes_of_a_party_name()
        {
            // In C# "\\" is one backslash, so the name holds one backslash inside and one at its
            // end.
            string name = "Depot\\Yard " + Guid.NewGuid().ToString().Substring(0, 6) + "\\";
            JobDocuments.Party(company, "Customer", name, "", "27", "411002");
            // The whole company backup; DocumentFile holds the script's bytes, read below as
            // UTF-8.
            JObject backup = company.Call("ABUtilityService", "FentemexDataBackup");
            CompanyFixture.Ok(backup);
            // Before, written 'Depot\Yard ...\': replayed on MySQL the last backslash took the closing quote.
            Assert.Contains("'" + name.Replace("\\", "\\\\") + "'", System.Text.Encoding.UTF8.GetString(backup["DocumentFile"].ToObject<byte[]>()));
        }

        [Fact]
        public void Backup_of_the_company_is_made_with_an_invoice_whose_reference_date_is_empty()
        {
            JObject invoice = Document(Party("Customer"), Line(Item("Hinge", 0), 1, 80));
            invoice["vdate"] = "2097-07-01";
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice);
            // An empty date as the server's own saves write it (DataAccess, ParamTypeML.Date).
            company.Scalar("update tr_invoice set ref_date = '0000-00-00 00:00:00' where id = '" + invoice["id"] + "'; select 1");
            // Once a table's read error was no longer dropped, the zero date failed the backup: "Unable to convert MySQL date/time value".
            CompanyFixture.Ok(company.Call("ABUtilityService", "BackupRequestForClientHosted"));
        }

        [Fact]
        public void Company_script_restores_a_party_name_ending_with_a_backslash()
        {
            string name = "Yard\\Depot " + Guid.NewGuid().ToString().Substring(0, 6) + "\\";
            string party = JobDocuments.Party(company, "Customer", name, "", "27", "411002");
            // Returns paths of the script files; the key narrows the script to this party.
            JArray files = JArray.Parse(company.CallOk("ABUtilityService", "GetCompanyBackupScript?company_id=" + company.CompanyId + "&for_sql=true&key=" + party.Substring(0, 8)));
            // Takes the lines from "Delete From mst_party " up to the next "Delete From " line;
            // index 0 is allowed so the first line, which starts that way itself, is kept.
            string[] lines = File.ReadAllLines(files.Select(f => ((string)f).Replace('\\', '/')).Single(f => f.EndsWith("Enterprise_Data.txt")))
                .SkipWhile(l => !l.StartsWith("Delete From mst_party ")).TakeWhile((l, i) => i == 0 || !l.StartsWith("Delete From ")).ToArray();
            // The name is changed so that only the restore can bring it back.
            company.Scalar("update mst_party set name = 'Renamed' where id = '" + party + "'; select 1");
            company.CallOk("ABUtilityService", "RestoreCompanyScript?company_id=" + company.CompanyId + "&db_type=Online&binary_data=false", new JArray(lines));
            // Before, the name's last backslash took the closing quote: the party was deleted and not inserted again.
            Assert.Equal(name, company.Scalar("select name from mst_party where id = '" + party + "'"));
        }

        [Fact]
        public void Company_binary_script_restores_a_party_image_as_it_was()
        {
            string party = Party("Customer");
            // The image bytes are written directly as a hex literal.
            company.Scalar("update mst_party set image = 0xFFD8FFE00A41 where id = '" + party + "'; select 1");
            JArray files = JArray.Parse(company.CallOk("ABUtilityService", "GetCompanyBackupScript?company_id=" + company.CompanyId + "&for_sql=true&key=" + party.Substring(0, 8)));
            // From the binary file, the first line naming the party and the line after it.
            string[] lines = File.ReadAllLines(files.Select(f => ((string)f).Replace('\\', '/')).Single(f => f.EndsWith("Enterprise_Data.bnr"))).SkipWhile(l => !l.Contains(party)).Take(2).ToArray();
            // The image is cleared so that only the restore can bring the bytes back.
            company.Scalar("update mst_party set image = null where id = '" + party + "'; select 1");
            company.CallOk("ABUtilityService", "RestoreCompanyScript?company_id=" + company.CompanyId + "&db_type=Online&binary_data=true", new JArray(lines));
            // Before, the bytes were written as UTF-8 text: those no character takes came back as EF BF BD, the line break split the data.
            Assert.Equal("FFD8FFE00A41", company.Scalar("select hex(image) from mst_party where id = '" + party + "'"));
        }

        [Fact]
        public void Optimizing_the_database_leaves_the_servers_full_text_only_setting_as_it_was()
        {
            // The server-wide value is read before the optimize, so the test holds whatever
            // setting the server had.
            string before = company.Scalar("select @@GLOBAL.innodb_optimize_fulltext_only");
            company.CallOk("ABUtilityService", "CompactAndRepairDatabase?db_name=");
            // Before, it was left on: every later OPTIMIZE TABLE on the server rebuilt only full-text indexes.
            Assert.Equal(before, company.Scalar("select @@GLOBAL.innodb_optimize_fulltext_only"));
        }

        [Fact]
        public void Text_with_accented_letters_reaches_the_speech_service_whole()
        {
            // The router writes no log; while the using block lasts, the TextToSpeech call's
            // outside request reaches it and is recorded in router.TextToSpeech.Texts.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "google_texttospeech_url"))
            {
                company.CallOk("ABUtilityService", "TextToSpeech", new JValue("Café Señor Müller"));
                // Before, sent as ASCII: "Caf? Se?or M?ller".
                Assert.Equal("Café Señor Müller", router.TextToSpeech.Texts.Single());
            }
        }

        /// <summary>The documents of today (or the day given) at the default location in a form's edit list (List_Document).</summary>
        private JArray Listed(AbMenuMaster form, string day = null)
        {
            // Sends an empty master_id and document_status 0.
            return JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)form, ["branch_id"] = Location, ["from_date"] = day ?? today, ["to_date"] = day ?? today, ["master_id"] = "", ["document_status"] = 0,
            }));
        }

        /// <summary>A purchase order of qty of a new item at 40 from a new vendor, saved.</summary>
        private JObject PurchaseOrder(double qty)
        {
            // The rate of 40 matches the one Bill uses, so only the quantities decide what stays
            // pending.
            JObject order = Document(Party("Vendor"), Line(Item("Bolt", 0), qty, 40));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=PurchaseOrder&is_new_mode=true", order);
            return order;
        }

        /// <summary>A purchase bill of qty of the order's line, taken from it (not saved).</summary>
        private JObject Bill(JObject order, double qty)
        {
            // The line's parent points at the order's first line through detail_id, as the client
            // links a bill to an order.
            JObject line = Line((string)order["item_detail"][0]["item"]["id"], qty, 40);
            line["parent"] = new JObject { ["vid"] = order["id"], ["vno"] = "", ["date"] = today, ["vtype"] = (int)AbMenuMaster.PurchaseOrder, ["detail_id"] = order["item_detail"][0]["id"] };
            JObject bill = Document((string)order["party"]["id"], line);
            // The reference is built from the bill's own new id, so each bill made by this helper
            // has a different one.
            bill["ref_no"] = "B-" + ((string)bill["id"]).Substring(0, 8);
            return bill;
        }

        private string Party(string kind)
        {
            // Each call creates a new party of the kind given, with a unique name.
            return JobDocuments.Party(company, kind, kind + " " + Guid.NewGuid().ToString().Substring(0, 6), "", "27", "411002");
        }

        /// <summary>A service item (no stock needed) with the sales rate (and tax code) given; its id.</summary>
        private string Item(string name, double sales_rate, string tax = null)
        {
            // A new Guid as id; its first six characters make the name unique.
            string item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = name + " " + item.Substring(0, 6), ["sales_rate"] = sales_rate, ["vat_tax_id"] = tax,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return item;
        }

        private JObject Line(string item, double qty, double rate)
        {
            // amount and taxable are both qty × rate, for example 6 × 100 = 600, and the line
            // posts to Sales.
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["item"] = new JObject { ["id"] = item },
                ["unit"] = new JObject { ["id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'") }, ["posting_gl"] = new JObject { ["id"] = Ledger("Sales") },
            };
        }

        /// <summary>A sales document of the lines given (untaxed) to the party, as the client sends it.</summary>
        private JObject Document(string party, params JObject[] lines)
        {
            // With no tax, taxable_total, bill_value and bill_amount are all the sum of the line
            // amounts.
            double total = lines.Sum(l => (double)l["amount"]);
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(), ["item_detail"] = new JArray(lines),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = total, ["bill_value"] = total, ["bill_amount"] = total },
            };
        }

        private static JObject VoucherLine(string ledger, int debit_credit, double amount)
        {
            // amount_fc equals amount_lc, which matches the conversion_rate of 1 that Voucher
            // sets.
            return new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = ledger }, ["debit_credit"] = debit_credit, ["amount_fc"] = amount, ["amount_lc"] = amount };
        }

        private JObject Voucher(params JObject[] lines)
        {
            // An INR voucher for today at the default location, with conversion rate 1.
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = Location }, ["narration"] = "entry", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(lines),
            };
        }
    }
}
