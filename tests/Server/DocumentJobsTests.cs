/*
 * Runs end-to-end jobs against the shared company fixture: each test makes its own item and
 * customer with MakeMasters, builds orders or invoices with Line and Document, saves them through
 * ABDataService, and checks the outcome with the Pending and Bills queries or direct SQL through
 * company.Scalar. Fresh ids for the item and party keep each test's pending lines and bills apart
 * from those of other tests, so Single() finds exactly the one row a test made. Bank creates its
 * ledger once and reuses it across tests.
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
    /// Documents and finance jobs through the running host, on the company of the "Company"
    /// collection (registered without a chart template: the Indian chart with GST ledgers): a sales
    /// order pulled into an invoice, cancelled and restored; a receipt against a bill and the
    /// bills left outstanding; a receipt voucher on the bank and its reconciliation; the edit list
    /// and delete of an invoice by the type it is saved under; the trial balance from a filter with
    /// only its items; a delivery challan without logistic refused for want of stock.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobsTests
    {
        /// <summary>
        /// The collection fixture shared by every test in the "Company" collection; all calls and
        /// SQL go through it.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Today as yyyy-MM-dd, used for every voucher date and every query range, so documents and
        /// their lookups fall on the same day.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>
        /// xUnit supplies the collection's fixture here, so the company's state carries over
        /// between tests.
        /// </summary>
        public DocumentJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Sales_order_pulled_into_an_invoice_leaves_its_pending_quantity_reduced_as_edited_until_the_invoice_is_cancelled()
        {
            // Ten units are bought first so the sales invoice has stock to draw from.
            Masters m = MakeMasters(10);
            // One line of 10 at 100 gives taxable 1000, tax 120 and bill 1120.
            JObject order = Document(m, Line(m, 10, 100));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);

            JObject pending = Pending(m).Single();
            // Before any invoice, the full ordered quantity of 10 is still pending.
            Assert.Equal(new[] { 10.0, 10.0 }, new[] { (double)pending["qty"], (double)pending["balance_qty"] });

            JObject line = Line(m, 4, 100);
            // The link to the order line is copied from the pending row's parent fields; this is
            // how the invoice line takes its quantity from the order.
            line["parent"] = new JObject { ["vid"] = pending["parent_vid"], ["vno"] = pending["parent_vno"], ["date"] = today, ["vtype"] = pending["parent_vtype"],
                ["detail_id"] = pending["parent_detail_id"], ["ref_no"] = "", ["ref_date"] = "", ["bom_detail_id"] = "" };
            // 4 at 100 gives taxable 400, tax 48 and bill 448.
            JObject invoice = Document(m, line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // 10 ordered less 4 invoiced leaves 6.
            Assert.Equal(6.0, (double)Pending(m).Single()["balance_qty"]);

            // Edited to 5, the invoice takes 5 of the order's 10.
            invoice["item_detail"][0]["qty"] = 5.0; invoice["item_detail"][0]["amount"] = invoice["item_detail"][0]["taxable"] = 500.0;
            // Document works out the charges only when it is built, so after the line changes they
            // are set again by hand: 500 taxable, 60 tax at 12%, 560 billed.
            invoice["document_billing_charges"] = new JObject { ["taxable_total"] = 500.0, ["tax_amount_total"] = 60.0, ["bill_value"] = 560.0, ["bill_amount"] = 560.0 };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=false", invoice);
            // The edit replaces the linked quantity rather than adding to it, so the balance is 10
            // less 5 = 5, not 6 less 5.
            Assert.Equal(5.0, (double)Pending(m).Single()["balance_qty"]);

            // The tax of the line went to a GST ledger of the chart registration made.
            Assert.Equal("60.000000", company.Scalar("select sum(t.amount) from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + invoice["id"]
                + "' and l.name like '%GST Output'"));

            // An order an invoice was made from is not cancelled; the invoice is, by the type it is saved under, and gives the quantity back.
            JObject refused = company.Call("ABDataService", "CancelDocument?voucher_type=SalesOrder&voucher_id=" + order["id"] + "&voucher_no=x&remark=no");
            // Any code other than Success counts as refused; the message is then checked for the
            // reason.
            Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
            Assert.Contains("cannot be cancelled", (string)refused["Message"]);
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Sales&voucher_id=" + invoice["id"] + "&voucher_no=x&remark=wrong");
            // Cancelling the invoice returns its 5, so the full 10 is pending again.
            Assert.Equal(10.0, (double)Pending(m).Single()["balance_qty"]);
            // Restoring the invoice links its 5 once more, which brings the balance back to 5.
            company.CallOk("ABDataService", "RestoreDocument?voucher_type=Sales&voucher_id=" + invoice["id"] + "&voucher_no=x&remark=right");
            Assert.Equal(5.0, (double)Pending(m).Single()["balance_qty"]);
        }

        [Fact]
        public void Receipt_against_a_bill_settles_it_and_posts_to_the_bank_and_the_party()
        {
            // Five in stock, invoiced as 5 at 100: 500 taxable plus 60 tax gives a bill of 560.
            Masters m = MakeMasters(5);
            JObject invoice = Document(m, Line(m, 5, 100));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);

            // The new party has only this invoice, so exactly one bill is outstanding.
            JObject bill = Bills(m).Single();
            Assert.Equal((string)invoice["id"], (string)bill["bill_id"]);
            Assert.Equal(560.0, (double)bill["outstanding_amount_lc"]);

            string bank = Bank();
            // The outstanding row itself is sent back as the payment detail, with adjust_now set
            // to the part of it being settled.
            bill["adjust_now"] = 500.0;
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = m.Party }, ["cash_bank"] = new JObject { ["id"] = bank },
                ["location"] = new JObject { ["id"] = m.Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["total_fc"] = 500.0, ["payment_detail"] = new JArray(bill),
            });
            // 560 less the 500 received leaves 60 on the bill.
            Assert.Equal(60.0, (double)Bills(m).Single()["outstanding_amount_lc"]);
            // The party's ledger agrees with its bills: 560 billed, 500 received.
            Assert.Equal("60.000000", company.Scalar("select sum(case when debit_credit = 0 then amount else -amount end) from et_transaction_master where party_id = '" + m.Party + "'"));

            // More than the bill has left is refused.
            bill["adjust_now"] = 100.0;
            // A fresh voucher id makes this a second new receipt against the same bill row, which
            // now has only 60 left against the 100 asked.
            JObject refused = company.Call("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = m.Party }, ["cash_bank"] = new JObject { ["id"] = bank },
                ["location"] = new JObject { ["id"] = m.Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["total_fc"] = 100.0, ["payment_detail"] = new JArray(bill),
            });
            Assert.Contains("has only 60 outstanding", (string)refused["Message"]);
        }

        [Fact]
        public void Receipt_voucher_on_the_bank_is_left_open_on_account_and_listed_for_reconciliation()
        {
            // No stock is needed, because this receipt moves no item.
            Masters m = MakeMasters();
            // The credit side goes to the ledger the party sits under, and the party id is set on
            // that line.
            string bank = Bank(), party_gl = company.Scalar("select under_ledger_id from mst_party where id = '" + m.Party + "'");
            string id = Guid.NewGuid().ToString();
            // The bank line is debit (0) and the party line credit (1), each 250, and no bill is
            // named; the credit is therefore left open on account as a bill of its own.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = m.Location }, ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
                ["category"] = new JObject(), ["tender"] = new JObject(), ["attachments"] = new JArray(), ["narration"] = "advance", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["party"] = new JObject(), ["debit_credit"] = 0, ["amount_fc"] = 250.0, ["amount_lc"] = 250.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = party_gl }, ["party"] = new JObject { ["id"] = m.Party }, ["debit_credit"] = 1, ["amount_fc"] = 250.0, ["amount_lc"] = 250.0 }),
            });

            JObject open = Bills(m).Single();
            // The open entry carries the voucher's own id as its bill id, on the credit side, with
            // the whole 250 outstanding.
            Assert.Equal(new object[] { id, 1, 250.0 }, new object[] { (string)open["bill_id"], (int)open["debit_credit"], (double)open["outstanding_amount_lc"] });

            // Only today's range is queried for the bank ledger; the voucher's 250 must show as a
            // debit to the bank.
            JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetBankReconciliation?bank_gl_id=" + bank + "&from_date=" + today + "&to_date=" + today + "&pending_type=1&date_filter_on=0"));
            Assert.Contains(pending, r => (string)r["vid"] == id && (double)r["debit"] == 250.0);
        }

        [Fact]
        public void Invoice_is_listed_and_deleted_by_the_type_it_is_saved_under()
        {
            // One unit is bought for the single unit sold: 1 at 300 gives 300 plus 36 tax, or 336.
            Masters m = MakeMasters(1);
            JObject invoice = Document(m, Line(m, 1, 300));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);

            // The list is asked for by the Sales menu value, the default location and today, with
            // an empty master id.
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)AbMenuMaster.Sales, ["branch_id"] = m.Location, ["master_id"] = "", ["from_date"] = today, ["to_date"] = today, ["document_status"] = 0,
            }));
            // The listed amount is the bill value, 336, not the taxable 300.
            Assert.Contains(listed, r => (string)r["id"] == (string)invoice["id"] && (double)r["amount"] == 336.0);

            // The delete names the type as Sales, the same type the invoice was saved under.
            company.CallOk("ABDataService", "Delete_Document?master_type=Sales&id=" + invoice["id"] + "&remark=duplicate");
            // The delete removes both the invoice row and its outstanding bill.
            Assert.Equal("0", company.Scalar("select count(*) from tr_invoice where id = '" + invoice["id"] + "'"));
            Assert.Equal("0", company.Scalar("select count(*) from et_bill_outstanding where vid = '" + invoice["id"] + "'"));
        }

        [Fact]
        public void Trial_balance_runs_with_only_the_filter_items_it_uses()
        {
            // 2 at 50 gives 100 taxable, 12 tax and a bill of 112.
            Masters m = MakeMasters(2);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", Document(m, Line(m, 2, 50)));

            // The filter holds only the two period dates; the range runs from 30 days back to
            // today.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_TRIAL_BALANCE, new JObject
            {
                ["period_from"] = new JObject { ["value"] = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") }, ["period_to"] = new JObject { ["value"] = today },
            }));
            JToken assets = rows.Single(r => (string)r["name"] == "Assets");
            // At least the 112 billed today must appear as a debit to Assets during the period; it
            // is at least, because earlier tests in the collection post into the same company.
            Assert.True((double)assets["DuringDebit"] >= 112.0);
            // Across the level-0 rows, the closing debits must equal the closing credits to two
            // decimal places.
            Assert.Equal((double)rows.Where(r => (int)r["Level"] == 0).Sum(r => (double)r["ClosingDebit"]), (double)rows.Where(r => (int)r["Level"] == 0).Sum(r => (double)r["ClosingCredit"]), 2);
        }

        [Fact]
        public void Delivery_challan_without_logistic_is_taken_under_its_vtype_and_refused_for_want_of_stock()
        {
            // No stock is bought, so the item has no balance to deliver.
            Masters m = MakeMasters();
            var challan = new AbIDelivery { id = Guid.NewGuid().ToString(), vdate = today };
            challan.party.id = m.Party;
            challan.location.id = m.Location;
            // A line of 3 at 100, with its item, unit and tax set by id on the objects the type
            // holds.
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 3, rate = 100, amount = 300, taxable = 300 };
            line.item.id = m.Item; line.unit.id = m.Unit; line.tax.id = m.Tax;
            challan.item_detail.Add(line);
            JObject body = JObject.FromObject(challan);
            // The serialized challan's logistic field is dropped, so the request carries none.
            body.Remove("logistic");

            JObject refused = company.Call("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", body);
            Assert.Contains("Insufficient Item Balance", (string)refused["Message"]);
            // When the challan is refused, no delivery row is written.
            Assert.Equal("0", company.Scalar("select count(*) from tr_delivery where id = '" + challan.id + "'"));
        }

        /// <summary>
        /// The ids of the masters that one test uses, filled by MakeMasters.
        /// </summary>
        private sealed class Masters
        {
            /// <summary>
            /// Item and Party are made fresh for each test; Unit, Tax, Location and Sales are the
            /// company's existing rows.
            /// </summary>
            public string Item, Party, Unit, Tax, Location, Sales;
        }

        /// <summary>An item taxed at 12% (the stock given of it bought) and a customer in the company's state (intra-state: central and state tax).</summary>
        private Masters MakeMasters(double stock = 0)
        {
            // Tax, Unit, Location and the Sales ledger are looked up among the company's rows: the
            // 12% tax code, the NOS unit, the default location and the ledger named Sales.
            var m = new Masters
            {
                Item = Guid.NewGuid().ToString(), Party = Guid.NewGuid().ToString(),
                Tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12"),
                Unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"),
                Location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"),
                Sales = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'"),
            };
            // A new GST classification ties the 12% tax code to the item, so the item's lines are
            // taxed at that rate.
            string hsn = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject
            {
                ["id"] = hsn, ["name"] = "847130", ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = m.Tax } }),
            });
            // Part of the id is put into the name so that each test's item has a name of its own.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = m.Item, ["name"] = "Printer " + m.Item.Substring(0, 6), ["stock_unit_id"] = m.Unit, ["gst_classification_id"] = hsn,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // The billing state is looked up by code in the company's own state table.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
            {
                ["id"] = m.Party, ["name"] = "Buyer " + m.Party.Substring(0, 6), ["shipping_address_same"] = true,
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road", ["pin"] = "411002", ["country"] = "IN", ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '27'") },
            });
            // Only a positive stock is bought in: a purchase invoice from a new vendor for that
            // quantity at 80, posted to Purchase.
            if (stock > 0) JobDocuments.Invoice(company, "PurchaseInvoice", today, JobDocuments.Party(company, "Vendor", "Seller " + m.Item.Substring(0, 6), "", "27"), "", AbSalesGSTType.Local, m.Item, stock, 80, "Purchase");
            return m;
        }

        private static JObject Line(Masters m, double qty, double rate)
        {
            // Amount and taxable are both qty × rate, with no discount; the line posts to the
            // Sales ledger.
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate,
                ["item"] = new JObject { ["id"] = m.Item }, ["unit"] = new JObject { ["id"] = m.Unit }, ["tax"] = new JObject { ["id"] = m.Tax }, ["posting_gl"] = new JObject { ["id"] = m.Sales },
            };
        }

        /// <summary>An order or invoice to the party at the default location, its charges worked out from its one line (tax 12%).</summary>
        private JObject Document(Masters m, JObject line)
        {
            // Charges follow the single line: for 500 taxable, tax is 60 and both bill value and
            // bill amount are 560.
            double taxable = (double)line["amount"];
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = m.Party }, ["location"] = new JObject { ["id"] = m.Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject
                {
                    ["taxable_total"] = taxable, ["tax_amount_total"] = taxable * 0.12, ["bill_value"] = taxable * 1.12, ["bill_amount"] = taxable * 1.12,
                },
            };
        }

        /// <summary>The lines of the party's sales orders still open for a sales invoice.</summary>
        private JObject[] Pending(Masters m)
        {
            // The filters other than location, party and date are left empty.
            JObject answer = company.Call("ABDataService", "GetLinkage?current_vtype=Sales&parent_document=SalesOrder&location_id=" + m.Location + "&party_id=" + m.Party
                + "&voucher_date=" + today + "&voucher_id=&warehouse_id=&to_location_id=&to_warehouse_id=&process_id=");
            // A null result is taken as no pending lines and yields an empty array.
            string rows = CompanyFixture.Ok(answer);
            return rows == null ? new JObject[0] : JArray.Parse(rows).Cast<JObject>().ToArray();
        }

        private JObject[] Bills(Masters m)
        {
            // Bills are read for a receipt, with the party and today as the only filters; a null
            // answer gives an empty array.
            string rows = company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + m.Party + "&cur_code=&vdate=" + today + "&vid=&location_id=");
            return rows == null ? new JObject[0] : JArray.Parse(rows).Cast<JObject>().ToArray();
        }

        /// <summary>A bank ledger of the company (made once under Bank Accounts).</summary>
        private string Bank()
        {
            // The ledger is found by name, so the first test to need it creates it and later tests
            // reuse it.
            string bank = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Jobs Bank'");
            if (!string.IsNullOrEmpty(bank)) return bank;
            bank = Guid.NewGuid().ToString();
            // The ledger is made under the Bank Accounts group and typed as bank, so it can serve
            // as a receipt's cash_bank.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Jobs Bank", ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "JB001" },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            return bank;
        }
    }
}
