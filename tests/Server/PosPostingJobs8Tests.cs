/*
 * Checks what POS bills, orders and receipts post to the ledgers, and how POS reports read those
 * postings, through the shared company's running host. Each test builds its own stocked item,
 * customer and tenders with fresh ids using the private helpers. It then saves documents as JSON
 * and compares either their transactions or a report's rows. Bill is the common builder: it makes
 * one line of qty at rate from the default location, warehouse and counter, optionally for a
 * customer and paid in full by one tender, and tests edit its JSON before saving. Postings turns a
 * document's saved transactions into one string sorted by ledger name, so postings compare as
 * plain text.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// What a POS sale posts to the ledgers, through the running host: the items' sales ledger, the
    /// tenders' ledgers, and the counter's party (with the POS customer) for what the tenders leave.
    /// </summary>
    [Collection("Company")]
    public class PosPostingJobs8Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// xUnit creates a new instance for each test, so the constructor reads these company
        /// defaults again every time. today uses the date format the host expects.
        /// </summary>
        private readonly string location, warehouse, unit, counter, today = DateTime.Today.ToString("yyyy-MM-dd");

        public PosPostingJobs8Tests(CompanyFixture company)
        {
            this.company = company;
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // Bill uses the counter named 'Default'. Its party_id is the counter's party, which
            // Receipt pays from and which credit bills post to.
            counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        [Fact]
        public void A_POS_sale_paid_in_cash_reaches_the_sales_and_cash_ledgers_and_one_sold_on_credit_is_owed_by_the_customer_until_received()
        {
            string item = StockedItem(), customer = Customer(), credit = CreditTender();

            // Paid in cash: the items' sales ledger (the company's, the item naming none) and the cash tender's ledger; the customer owes nothing.
            JObject cash = Bill(item, 2, 150, customer, company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'"));
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", cash);
            // Two at 150 make 300, debited to Cash (side 0) and credited to Sales (side 1).
            Assert.Equal("Cash:0:300|Sales:1:300", Postings(cash));
            // An empty voucher_id lists every POS customer with something owing. A null answer
            // becomes "", so DoesNotContain still holds.
            Assert.DoesNotContain(customer, company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=") ?? "");

            // On credit: the counter's party takes the bill for the customer, who then owes it (but not when that bill is the one being edited).
            JObject tab = Bill(item, 1, 200, customer, credit);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", tab);
            // The credit tender is saved with no posting ledger, so the 200 is debited to the
            // counter's party, whose ledger is named 'Cash Customer'.
            Assert.Equal("Cash Customer:0:200|Sales:1:200", Postings(tab));
            Assert.Equal(200.0, (double)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id="))
                .Single(c => (string)c["ID"] == customer)["balance"]);
            // Passing the credit bill's own id leaves that bill out, so a customer whose only debt
            // is that bill does not appear.
            Assert.DoesNotContain(customer, company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=" + tab["id"]) ?? "");

            // The customer pays it at the counter: into the cash ledger from the counter's party, and owes nothing more; a receipt into no ledger is refused.
            JObject receipt = Receipt(customer, 200);
            // This uses Call, not CallOk, so the refusal code can be read; at this point the
            // receipt has no contra_gl.
            Assert.Equal((int)APIReturnCode.POSTING_LEDGER_MISSING, (int)company.Call("ABDataService", "SaveUpdate_POSPaymentReceipt?is_new_mode=true", receipt)["ReturnCode"]);
            receipt["contra_gl"] = Id(CashLedger());
            // The save returns the new receipt's id in IDValue, and it is stored so that Postings
            // can find the receipt's transactions.
            receipt["id"] = (string)company.Call("ABDataService", "SaveUpdate_POSPaymentReceipt?is_new_mode=true", receipt)["IDValue"];
            // This reverses the credit bill: Cash is debited 200 and the counter's party credited
            // 200, which clears the customer's balance.
            Assert.Equal("Cash:0:200|Cash Customer:1:200", Postings(receipt));
            Assert.DoesNotContain(customer, company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=") ?? "");

            // An advance paid on an order reaches the cash ledger from the counter's party; the bill that spends it takes it back from there.
            JObject order = Bill(item, 1, 100, customer, null);
            order["advance"] = 100;
            order["advance_tender"] = Id(company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'"));
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", order);
            Assert.Equal("Cash:0:100|Cash Customer:1:100", Postings(order));
            // The spending bill uses the same Cash tender, but its tender line is linked to the
            // order through advance_order. So the counter's party is debited instead of Cash,
            // which moves the advance into Sales.
            JObject spent = Bill(item, 1, 100, customer, (string)order["advance_tender"]["id"]);
            spent["tender_detail"][0]["advance_order"] = Id((string)order["id"]);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", spent);
            Assert.Equal("Cash Customer:0:100|Sales:1:100", Postings(spent));
            Assert.DoesNotContain(customer, company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=") ?? "");
        }

        [Fact]
        public void The_POS_party_ledger_lists_a_POS_customers_credit_bill_and_payment_with_the_balance_left()
        {
            string item = StockedItem(), customer = Customer();
            // The cash bill is 300. The credit bill is 2 at 100, which is 200. The receipt of 150
            // goes into Cash.
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", Bill(item, 1, 300, customer, company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'")));
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", Bill(item, 2, 100, customer, CreditTender()));
            JObject receipt = Receipt(customer, 150);
            receipt["contra_gl"] = Id(CashLedger());
            company.CallOk("ABDataService", "SaveUpdate_POSPaymentReceipt?is_new_mode=true", receipt);

            // The cash bill leaves nothing owed; the credit bill is owed (200), the payment takes 150 off it.
            var filter = new JObject { ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today } };
            // Keeps only this customer's rows that carry a voucher number.
            var rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_POSPartyLedgerWithItemDetail, filter))
                .Where(r => (string)r["PartyID"] == customer && (string)r["Voucher_no"] != "").ToList();
            // Each row is Debit:Credit:Balance in report order, and Balance runs on: 200 after the
            // bill, then 200 - 150 = 50. Joining every row means exactly two rows are expected.
            Assert.Equal("200:0:200|0:150:50", string.Join("|", rows.Select(r => (double)r["Debit"] + ":" + (double)r["Credit"] + ":" + (double)r["Balance"])));
            // The credit bill's row names the item that StockedItem created.
            Assert.Contains("Saree " + item.Substring(0, 6), (string)rows[0]["item_description"]);
        }

        [Fact]
        public void A_POS_order_booked_for_a_day_is_on_the_rental_booking_calendar_of_its_month_under_its_item_group_and_day()
        {
            string item = StockedItem(), customer = Customer();
            // The order is a tenderless bill, and its delivery date falls in the month and year
            // passed to the report below.
            JObject order = Bill(item, 1, 100, customer, null);
            order["delivery_date"] = "2031-05-14";
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", order);

            JArray groups = JArray.Parse(company.CallOk("ABReportService", "GetMobileReportData?report_type=" + (int)AbMenuMaster.Rental_Item_Booking_Detail_Report +
                "&from_date=&to_date=&location_id=" + location + "&party_id=&item_id=&ledger_id=&month=5&year=2031"));
            // Walks groups, then delivery days, then events, keeping only this order's events. It
            // expects exactly one: the item's group name from the database, the delivery day at
            // midnight, and the item and customer names.
            Assert.Equal(company.Scalar("select g.name from mst_item i inner join mst_item_group g on g.id = i.group_id where i.id = '" + item + "'") + "|2031-05-14 00:00:00|Saree " + item.Substring(0, 6) + "|Asha " + customer.Substring(0, 6),
                string.Join(",", from g in groups from d in g["delivery_date_list"] from e in d["event_list"] where (string)e["voucher_id"] == (string)order["id"]
                                 select g["group_name"] + "|" + d["delivery_date"] + "|" + e["item_name"] + "|" + e["party_name"]));
        }

        [Fact]
        public void The_day_wise_tender_summary_totals_each_tender_over_the_days_POS_bills()
        {
            // Both new tenders post to the cash ledger.
            string item = StockedItem(), card = Tender("Card", ABTenderType.CREDIT_CARD), wallet = Tender("Wallet", ABTenderType.PAYTM);
            JObject split = Bill(item, 1, 150, null, card);
            // The split bill's single 150 tender is replaced by 50 on the card and 100 on the
            // wallet.
            split["tender_detail"] = new JArray(new JObject { ["tender"] = Id(card), ["amount"] = 50 }, new JObject { ["tender"] = Id(wallet), ["amount"] = 100 });
            // None of these bills names a customer. The first is 2 at 100, all on the card; the
            // last is 1 at 80, all on the wallet.
            foreach (JObject bill in new[] { Bill(item, 2, 100, null, card), split, Bill(item, 1, 80, null, wallet) })
                company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);

            // Today's row: the card took 200 and 50, the wallet 100 and 80.
            var filter = new JObject { ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today } };
            // Single expects only today's row besides the "Total" row.
            JToken day = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_POSDayWiseTenderSummary, filter))
                .Single(r => (string)r["vno"] != "Total");
            // Columns are keyed by tender name, so Name reads each tender's saved name. The card
            // gets 200 + 50 = 250 and the wallet 100 + 80 = 180.
            Assert.Equal("250|180", day[Name(card)] + "|" + day[Name(wallet)]);
        }

        /// <summary>A new tender of the type (its ledger the cash ledger); its id.</summary>
        private string Tender(string name, ABTenderType type)
        {
            // The name ends with the id's first 6 characters, so tenders made by other runs do not
            // share a name.
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=true", new JObject { ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["type"] = (int)type, ["posting_gl_id"] = CashLedger() });
            return id;
        }

        private string Name(string tender)
        {
            // Looks the tender up by id alone, without the company filter.
            return company.Scalar("select name from mst_tender_type where id = '" + tender + "'");
        }

        [Fact]
        public void A_POS_bill_is_taxed_within_the_state_for_a_local_customer_and_across_states_for_one_from_another_state()
        {
            // Needs a tax code of rate 18 and the Cash tender.
            string item = StockedItem(), tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1"), cash = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'");
            // At the Maharashtra location: a customer of name and phone only (of the location's state), then one from Gujarat; 2 at 500 with 18 %.
            foreach (var c in new[] { Tuple.Create(Customer(), "Cash:0:1180|CGST Output:1:90|Sales:1:1000|SGST Output:1:90"),
                Tuple.Create(Customer(company.Scalar("select id from mst_state where company_id = @c and name = 'Gujarat'")), "Cash:0:1180|IGST Output:1:180|Sales:1:1000") })
            {
                // Two at 500 give a taxable amount of 1000.
                JObject bill = Bill(item, 2, 500, c.Item1, cash);
                // gst_type is set to 2. The tender and the bill amount are both raised to 1180,
                // which is 1000 plus 18% of 1000.
                bill["gst_type"] = 2; bill["tender_detail"][0]["amount"] = bill["document_billing_charges"]["bill_amount"] = 1180;
                // The 180 of tax sits on the line. The local customer's tax splits into 90 CGST
                // and 90 SGST, the Gujarat customer's into 180 IGST, so the credits total 1180
                // either way.
                bill["item_detail"][0]["tax"] = Id(tax); bill["item_detail"][0]["tax_amount"] = 180;
                company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
                Assert.Equal(c.Item2, Postings(bill));
            }
        }

        /// <summary>A new item with 5 in stock, bought from a new vendor at 50.</summary>
        private string StockedItem()
        {
            string item = NewId(), vendor = NewId();
            // The item is saved with only a name, a unit and a group.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Saree " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // Bill is reused as a purchase body: 5 at 50 with no customer or tender, and it still
            // carries the counter and warehouse fields.
            JObject stock = Bill(item, 5, 50, null, null);
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "2 Loom Lane", ["country"] = "IN" },
            });
            stock["party"] = Id(vendor);
            stock["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1") };
            // Saving it as a purchase invoice puts 5 in stock before any POS bill sells the item.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", stock);
            return item;
        }

        private string Customer(string state = null)
        {
            string customer = NewId();
            // The phone is '97' followed by 8 random digits, giving 10 digits.
            var address = new JObject { ["phone"] = "97" + new Random().Next(10000000, 99999999) };
            // Country and state are set only when a state is given; the tax test treats a customer
            // without one as belonging to the location's state.
            if (state != null) { address["country"] = "IN"; address["state"] = state; }
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Asha " + customer.Substring(0, 6), ["address"] = address });
            return customer;
        }

        private string CreditTender()
        {
            string credit = NewId();
            // Unlike Tender, this sets no posting_gl_id, which is why credit bills post to the
            // counter's party.
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=true", new JObject { ["id"] = credit, ["name"] = "Tab " + credit.Substring(0, 6), ["type"] = (int)ABTenderType.Credit });
            return credit;
        }

        /// <summary>A payment of the POS customer at the counter, received from the counter's party (no ledger named).</summary>
        private JObject Receipt(string customer, double amount)
        {
            // The receipt has no id and no contra_gl; callers add contra_gl before a save that
            // should succeed.
            return new JObject
            {
                ["vdate"] = today, ["location"] = Id(location), ["pos_party"] = Id(customer), ["amount"] = amount,
                ["party"] = Id(company.Scalar("select party_id from mst_pos_counter where id = '" + counter + "'")),
            };
        }

        private string CashLedger()
        {
            return company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash' limit 1");
        }

        /// <summary>The document's postings, "ledger:side:amount" in ledger order (side 0 debit, 1 credit).</summary>
        private string Postings(JObject document)
        {
            // Amounts are rounded, so a posting of 300.00 reads as 300. If the document has no
            // transactions, the query gives null.
            return company.Scalar("select group_concat(concat(l.name, ':', t.debit_credit, ':', round(t.amount)) order by l.name separator '|') from et_transaction_master t " +
                " inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vid = '" + document["id"] + "'");
        }

        /// <summary>A bill of qty of the item at rate from the default counter, for the POS customer, paid in full by the tender.</summary>
        private JObject Bill(string item, double qty, double rate, string customer, string tender)
        {
            // The amount, for example 2 at 150 = 300, fills the line, the totals and the tender,
            // so the bill is untaxed and paid in full.
            double amount = qty * rate;
            var bill = new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["counter"] = Id(counter),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = amount, ["taxable"] = amount, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            if (customer != null) bill["pos_party"] = Id(customer);
            // Without a tender the bill has no tender_detail, which is how the tests build POS
            // orders.
            if (tender != null) bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(tender), ["amount"] = amount });
            return bill;
        }

        private static JObject Id(string id)
        {
            // The { "id": ... } reference shape the host reads for linked masters.
            return new JObject { ["id"] = id };
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
