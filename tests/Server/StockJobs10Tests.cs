using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// POS bills, production and barcodes as a new user runs them (issue 34), through the running host:
    /// what a bill shows, posts and earns, an order billed from its advance, packing, production and
    /// process issues, barcodes taken back and repriced, and the names the displays give.
    /// </summary>
    [Collection("Company")]
    public class StockJobs10Tests
    {
        private readonly CompanyFixture company;
        private readonly string location, warehouse, unit, counter, today = DateTime.Today.ToString("yyyy-MM-dd");

        public StockJobs10Tests(CompanyFixture company)
        {
            this.company = company;
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        [Fact]
        public void A_POS_bill_shows_the_tenders_it_was_paid_by_and_earns_the_loyalty_card_its_points()
        {
            string card = NewId(), shirt = Item("Shirt");
            company.CallOk("ABDataService", "SaveUpdate_LoyaltyCard?is_new_mode=true", new JObject { ["id"] = card, ["name"] = "Gold " + card.Substring(0, 6), ["per_amount"] = 100, ["no_of_point"] = 1 });
            string customer = PosCustomer(new JObject { ["loyalty_card_type"] = Id(card), ["opening_loyality_points"] = 20 });
            Purchase(shirt, 5);
            JObject bill = PosBill(customer, Line(shirt, 2, 670));
            bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 1000 }, new JObject { ["tender"] = Id(Tender("PayTM")), ["amount"] = 340 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            JToken tenders = JObject.Parse(company.CallOk("ABDataService", "Display_POSInvoice?id=" + bill["id"]))["tender_detail"];
            Assert.Equal("Cash:1000|PayTM:340", string.Join("|", tenders.Select(t => (string)t["tender"]["name"] + ":" + (double)t["amount"]).OrderBy(t => t)));
            // 1 point per 100 of the 1,340 billed, on the 20 the customer opened with.
            Assert.Equal(33.4, (double)JObject.Parse(company.CallOk("ABDataService", "GetPOSCustomerLookupInfo?lookup_value=" + customer + "&vid="))["balance_points"]);
        }

        [Fact]
        public void A_promotion_discount_lowers_the_sale_of_a_POS_bill_and_is_not_owed_by_the_customer()
        {
            string buttons = Item("Button");
            Purchase(buttons, 10);
            JObject line = Line(buttons, 5, 10);
            line["promo_discount_value"] = 7.5;
            JObject bill = PosBill(null, line);
            bill["document_billing_charges"] = new JObject { ["taxable_total"] = 50, ["bill_value"] = 50, ["item_PromoDiscount_total"] = 7.5, ["bill_amount"] = 42.5 };
            bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 42.5 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            Assert.Equal("Cash:0:42.5|Sales:1:42.5", Postings((string)bill["id"]));
        }

        [Fact]
        public void A_POS_order_with_part_of_it_paid_in_advance_is_billed_and_the_customer_owes_the_rest()
        {
            string kurta = Item("Kurta"), customer = PosCustomer(), order = NewId();
            Purchase(kurta, 5);
            JObject booked = PosBill(customer, Line(kurta, 2, 710));
            booked["id"] = order;
            booked["advance"] = 500;
            booked["advance_tender"] = Id(Tender("Cash"));
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", booked);
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            string bill = company.Scalar("select vid from et_tender where advance_order_id = '" + order + "' and amount = 500");
            Assert.Equal("Cash Customer:0:1420|Sales:1:1420", Postings(bill));
            Assert.Equal(920.0, (double)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=")).Single(c => (string)c["ID"] == customer)["balance"]);
        }

        /// <summary>The document's postings, "ledger:side:amount" in ledger order (side 0 debit, 1 credit).</summary>
        private string Postings(string vid)
        {
            return company.Scalar("select group_concat(concat(l.name, ':', t.debit_credit, ':', trim(trailing '.' from trim(trailing '0' from t.amount))) order by l.name separator '|') " +
                " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vid = '" + vid + "'");
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        private static JObject Id(string id)
        {
            return new JObject { ["id"] = id };
        }

        private string Tender(string name)
        {
            return company.Scalar("select id from mst_tender_type where company_id = @c and name = '" + name + "'");
        }

        private string Item(string name)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        private string PosCustomer(JObject parts = null)
        {
            string id = NewId();
            var customer = new JObject { ["id"] = id, ["name"] = "Meera " + id.Substring(0, 6), ["address"] = new JObject { ["phone"] = "95" + new Random().Next(10000000, 99999999) } };
            if (parts != null) customer.Merge(parts);
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", customer);
            return id;
        }

        private JObject Line(string item, double qty, double rate)
        {
            return new JObject
            {
                ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
            };
        }

        /// <summary>A bill (or order) of one line from the default counter, for the POS customer given.</summary>
        private JObject PosBill(string customer, JObject line)
        {
            double amount = (double)line["amount"];
            var bill = new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["counter"] = Id(counter), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            if (customer != null) bill["pos_party"] = Id(customer);
            return bill;
        }

        /// <summary>qty of the item bought at 50 from a new supplier (or the line given).</summary>
        private void Purchase(string item, double qty, JObject line = null)
        {
            string vendor = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "2 Loom Lane", ["country"] = "IN" },
            });
            line = line ?? Line(item, qty, 50);
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            double amount = (double)line["amount"];
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["party"] = Id(vendor), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            });
        }
    }
}
