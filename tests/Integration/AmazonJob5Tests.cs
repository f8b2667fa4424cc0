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
    /// Amazon seller jobs through the running host: the sales report uploaded from its sheet made into sales invoices
    /// of the marketplace's party; the settlement uploaded and made into a marketplace payment voucher; the daily
    /// reports asked for and fetched by the scheduled jobs (against the Selling Partner reports stand-in).
    /// </summary>
    [Collection("Company")]
    public class AmazonJob5Tests
    {
        /// <summary>
        /// The company is shared with other tests, so rows from those tests stay in it. For that
        /// reason the queries here pick out rows by tag or id, never by a bare count.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Read once per instance, so the upload dates and the queried period agree within a test
        /// even if the clock passes midnight.
        /// </summary>
        private readonly DateTime today = DateTime.Today;

        public AmazonJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>The seller's Amazon setup, whose party takes the sales no buyer is named for.</summary>
        private string Setup(string tag)
        {
            string party = Guid.NewGuid().ToString();
            // The billing state is whichever state has code_no 27 in the company's state master.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = party, name = "Amazon " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN",
                    state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=Amazon",
                JToken.FromObject(JsonConvert.SerializeObject(new { seller_id = "A" + tag.ToUpperInvariant(), auth_token = "amzn." + tag, party_id = party })));
            return party;
        }

        /// <summary>An item sold on Amazon, its ASIN (B0 and the tag) kept as its mapping code.</summary>
        private string Item(string tag)
        {
            string item = Guid.NewGuid().ToString();
            // The mapping code B0 plus the tag is what lets an uploaded Asin or pulled ASIN
            // resolve to this item. The rate of 1180 is what the quantities below multiply.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Kettle " + tag, ["mrp"] = 1180, ["sales_rate"] = 1180, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["mapping_codes"] = new JArray(new JObject { ["code"] = "B0" + tag }),
            });
            return item;
        }

        private JObject Upload(AbUploadAmazonExcelType type, JArray rows, AbECommerceVendorType vendor = AbECommerceVendorType.Amazon)
        {
            // The period is today only, and date_format dd-MM-yyyy matches the day strings the
            // tests put in the rows. vendor_type defaults to Amazon unless a Flipkart sheet is
            // passed.
            return company.Call("ABDataService", "UploadAmazonExcel", new JObject { ["date_format"] = "dd-MM-yyyy", ["from_date"] = today.ToString("yyyy-MM-dd"),
                ["to_date"] = today.ToString("yyyy-MM-dd"), ["json_data"] = rows.ToString(Formatting.None), ["upload_type"] = (int)type, ["vendor_type"] = (int)vendor });
        }

        private JArray Lines(string operation)
        {
            // CallOk can give null, which is read as an empty array so that Single, Contains and
            // DoesNotContain still work.
            return JArray.Parse(company.CallOk("ABDataService", operation) ?? "[]");
        }

        [Fact]
        public void Uploaded_sales_become_invoices_of_the_marketplace_party_and_go_again_when_deleted()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), party = Setup(tag), item = Item(tag);
            // An upload with no rows is refused, and its message names json_data.
            Assert.Contains("json_data", (string)Upload(AbUploadAmazonExcelType.OrderReport, new JArray())["Message"]);
            string day = today.ToString("dd-MM-yyyy");
            // 2360 is two kettles at 1180. CGST and SGST are given as fractions (0.09 each) with
            // no IGST.
            Assert.Equal("Success", (string)Upload(AbUploadAmazonExcelType.OrderReport, new JArray(new JObject
            {
                ["Invoice Number"] = "IN-" + tag, ["Invoice Date"] = day, ["Transaction Type"] = "Shipment", ["Order Id"] = "405-" + tag, ["Order Date"] = day, ["Quantity"] = "2",
                ["Asin"] = "B0" + tag, ["Ship To City"] = "Pune", ["Ship To State"] = "MAHARASHTRA", ["Ship To Postal Code"] = "411001", ["Invoice Amount"] = "2360",
                ["Cgst Rate"] = "0.09", ["Sgst Rate"] = "0.09", ["Igst Rate"] = "0", ["Warehouse Id"] = "BOM7",
            }))["Message"]);
            // The period ends with an open pending_clear value, so each call appends Pending or
            // Clear.
            string period = "from_date=" + today.ToString("yyyy-MM-dd") + "&to_date=" + today.ToString("yyyy-MM-dd") + "&Transaction_Type=Sales_Invoice&vendor_type=Amazon&pending_clear=";
            // Single requires exactly one pending line for this invoice number and throws on none
            // or several.
            JObject pending = (JObject)Lines("AmazonProcessInvoiceData?" + period + "Pending").Single(l => (string)l["Invoice_Number"] == "IN-" + tag);
            // Joined into one string so that a single Equal reports both values. The item_id shows
            // the line's Asin was matched to the item made above.
            Assert.Equal("BOM7|" + item, (string)pending["Warehouse_Id"] + "|" + (string)pending["item_id"]);

            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Lines are picked by their id. The warehouse, category and party are left empty, yet
            // the invoice still goes to the setup's party.
            JObject made = company.Call("ABDataService", "AmazonGenerateInvoice?location_id=" + location + "&warehouse_id=&category_id=&party_id=", new JArray(new JObject { ["id"] = pending["id"] }));
            // The message is the whole answer, so a failure shows what the host returned.
            Assert.True((int)made["ReturnCode"] == (int)APIReturnCode.Success && made["JsonDataTable"].Type == JTokenType.Null, made.ToString());
            // The sale is invoiced to the setup's party at the amount Amazon billed, its line posted to the item's sales ledger.
            string bill = company.Scalar("select id from tr_invoice where company_id = @c and ref_vno = 'IN-" + tag + "'");
            // Amounts come back from concat as six-decimal text, so 2360 is compared as
            // 2360.000000.
            Assert.Equal(party + "|405-" + tag + "|2360.000000|" + item, company.Scalar("select concat(i.party_id, '|', i.ref_no, '|', i.bill_amount, '|', d.item_id) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.id = '" + bill + "'"));
            // Once invoiced, the line leaves the pending list and appears among the cleared lines
            // and in the invoice detail.
            Assert.DoesNotContain(Lines("AmazonProcessInvoiceData?" + period + "Pending"), l => (string)l["Invoice_Number"] == "IN-" + tag);
            Assert.Contains(Lines("AmazonProcessInvoiceData?" + period + "Clear"), l => (string)l["Invoice_Number"] == "IN-" + tag);
            Assert.Contains(Lines("AmazonInvoiceDetail?VType=Sales_Invoice&vendor_type=Amazon"), l => (string)l["Invoice_Number"] == "IN-" + tag);
            JObject figures = JObject.Parse(company.CallOk("ABDataService", "AmazonGetStastics?vendor_type=Amazon"));
            // Compared with >= because the month-to-date totals also count other tests' invoices
            // in the shared company.
            Assert.True((double)figures["BookedInvMTD_Amount"] >= 2360 && (double)figures["TotalInvMTD_Amount"] >= 2360, figures.ToString());

            // A second run does not invoice it twice; deleted, the sale is pending again.
            company.CallOk("ABDataService", "AmazonGenerateInvoice?location_id=" + location + "&warehouse_id=&category_id=&party_id=", new JArray(new JObject { ["id"] = pending["id"] }));
            // Sending the same line id again leaves one invoice for the number.
            Assert.Equal("1", company.Scalar("select count(*) from tr_invoice where company_id = @c and ref_vno = 'IN-" + tag + "'"));
            company.CallOk("ABDataService", "AmazonDeleteInvoice", new JArray(bill));
            Assert.Equal("0", company.Scalar("select count(*) from tr_invoice where id = '" + bill + "'"));
            // Deleting the invoice puts its uploaded line back into the pending list.
            Assert.Contains(Lines("AmazonProcessInvoiceData?" + period + "Pending"), l => (string)l["Invoice_Number"] == "IN-" + tag);
        }

        [Fact]
        public void Uploaded_settlement_becomes_a_marketplace_payment_voucher_until_deleted()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), party = Setup(tag), settlement = "S" + tag, day = today.ToString("dd-MM-yyyy");
            // Every row carries all the settlement columns; detail rows leave the head's dates and
            // total empty.
            Func<string, string, string, JObject> line = (type, order, amount) => new JObject
            {
                ["settlement-id"] = settlement, ["settlement-start-date"] = "", ["settlement-end-date"] = "", ["deposit-date"] = "", ["total-amount"] = "",
                ["order-id"] = order, ["amount-type"] = type, ["amount-description"] = type, ["amount"] = amount,
            };
            // The head row has no order, type or amount, only the settlement's dates and its
            // total.
            JObject head = line("", "", "");
            head["settlement-start-date"] = head["settlement-end-date"] = head["deposit-date"] = day;
            head["total-amount"] = "2100";
            // A sheet without its settlement's head line is refused.
            Assert.Equal("GetSettlementInfo is null", (string)Upload(AbUploadAmazonExcelType.SettlementReport, new JArray(line("ItemPrice", "405-" + tag, "2360")))["Message"]);
            // The details net to the head's total: 2360 − 236 − 24 = 2100.
            JObject uploaded = Upload(AbUploadAmazonExcelType.SettlementReport, new JArray(head, line("ItemPrice", "405-" + tag, "2360"), line("ItemFees", "405-" + tag, "-236"), line("ItemTCS", "405-" + tag, "-24")));
            Assert.True((int)uploaded["ReturnCode"] == (int)APIReturnCode.Success, uploaded.ToString());
            // The pending settlement carries the head row's total_amount.
            Assert.Contains(Lines("AmazonGetPendingSettlement?vendor_type=Amazon"), s => (string)s["settlement_id"] == settlement && (double)s["total_amount"] == 2100);

            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Any cash-type ledger of the company serves as the cash_bank_gl_id.
            string bank = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = " + (int)AbCashBankType.Cash + " limit 1");
            company.CallOk("ABDataService", "AmazonGenerateMarketPlacePaymentVoucher?location_id=" + location + "&cash_bank_gl_id=" + bank, new JArray(settlement));
            // The deposit is received from the marketplace's party into the cash ledger, the order's collection net of its fees and TCS.
            string voucher = company.Scalar("select id from tr_market_place_payment where company_id = @c and ref_no = '" + settlement + "'");
            Assert.Equal(party + "|2100.000000|" + bank, company.Scalar("select concat(party_id, '|', amount, '|', cash_bank_gl_id) from tr_market_place_payment where id = '" + voucher + "'"));
            // The order's settlement amount is the net 2100, while its fees and TCS keep their
            // negative signs.
            Assert.Equal("405-" + tag + "|2100.000000|-236.000000|-24.000000", company.Scalar("select concat(order_id, '|', settlement_amount, '|', total_charges, '|', tcs) from tr_market_place_payment_detail where vid = '" + voucher + "'"));
            Assert.DoesNotContain(Lines("AmazonGetPendingSettlement?vendor_type=Amazon"), s => (string)s["settlement_id"] == settlement);

            company.CallOk("ABDataService", "AmazonDeleteMarketPlacePaymentVoucher", new JArray(voucher));
            Assert.Equal("0", company.Scalar("select count(*) from tr_market_place_payment where id = '" + voucher + "'"));
            // Deleting the voucher makes the settlement pending again.
            Assert.Contains(Lines("AmazonGetPendingSettlement?vendor_type=Amazon"), s => (string)s["settlement_id"] == settlement);
        }

        [Fact]
        public void Scheduled_jobs_ask_for_yesterdays_reports_and_keep_their_sales()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            Setup(tag);
            // TextWriter.Null discards whatever the router writes.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // Set to the seller_id that Setup saved in the config.
            router.AmazonReports.SellerId = "A" + tag.ToUpperInvariant();
            // The sale is dated yesterday and names a Sku rather than an Asin, so no item is made
            // for it.
            router.AmazonReports.SalesLines.Add(new JObject
            {
                ["Seller Gstin"] = "27AAAAA0000A1Z5", ["Invoice Number"] = "Y" + tag, ["Invoice Date"] = today.AddDays(-1).ToString("dd-MM-yyyy"), ["Transaction Type"] = "Shipment",
                ["Order Id"] = "O-Y" + tag, ["Quantity"] = "1", ["Sku"] = "SKU-" + tag, ["Invoice Amount"] = "118.00",
            });
            using (StandInServer amazon = OutsideServices.Start(company, router, "amazon_selling_partner_url"))
            {
                company.CallOk("ABDataService", "AmazonScheduleReportRequest");
                JArray asked = Lines("AmazonGetPendingReportRequest");
                // Only requests whose request_id is a reportId of this router count, since the
                // pending list can hold other tests' requests. The types are sorted so the order
                // they were asked in does not matter.
                string[] mine = router.AmazonReports.Reports.Values.Where(r => asked.Any(a => (string)a["request_id"] == (string)r["reportId"])).Select(r => (string)r["reportType"]).OrderBy(t => t).ToArray();
                Assert.Equal(new[] { "GET_GST_MTR_B2B_CUSTOM", "GET_GST_MTR_B2C_CUSTOM" }, mine);

                company.CallOk("ABDataService", "AmazonScheduleGetReport");
                // Both are fetched (the business report has no sale); the consumer sale is kept.
                Assert.DoesNotContain(Lines("AmazonGetPendingReportRequest"), a => router.AmazonReports.Reports.ContainsKey((string)a["request_id"]));
                // The fetched sale is stored in amazon_report_data with its amount as six-decimal
                // text.
                Assert.Equal("O-Y" + tag + "|118.000000", company.Scalar("select concat(Order_Id, '|', Invoice_Amount) from amazon_report_data where company_id = @c and Invoice_Number = 'Y" + tag + "'"));
            }
        }

        [Fact]
        public void Pulled_orders_are_saved_as_sales_orders_and_invoices_of_the_customer_chosen()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), party = Setup(tag), item = Item(tag);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // This seller is keyed by the config's seller_id but given a token other than the
            // config's auth_token, so the first pull must fail.
            AmazonOrdersStandIn.Seller seller = router.AmazonOrders.Sellers["A" + tag.ToUpperInvariant()] = new AmazonOrdersStandIn.Seller { AuthToken = "amzn.x" };
            // A single line of two at 590 each, which makes the order total of 1180.
            seller.Orders.Add(new JObject
            {
                ["AmazonOrderId"] = "402-" + tag, ["PurchaseDate"] = today.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss"), ["OrderStatus"] = "Shipped", ["OrderTotal"] = new JObject { ["Amount"] = "1180.00" },
                ["ShippingAddress"] = new JObject { ["AddressLine1"] = "4 Hill Road", ["City"] = "Pune", ["PostalCode"] = "411001" },
                ["Items"] = new JArray(new JObject { ["ASIN"] = "B0" + tag, ["Title"] = "Kettle", ["QuantityOrdered"] = "2", ["QuantityShipped"] = "2", ["ItemPrice"] = new JObject { ["Amount"] = "590.00" } }),
            });
            // The end of the period contains a space and colons, so it is escaped for the query
            // string.
            string pull = "PullOrderFromAmazon?CreatedAfter=" + today.ToString("yyyy-MM-dd") + "&CreatedBefore=" + Uri.EscapeDataString(today.ToString("yyyy-MM-dd") + " 23:59:59");
            using (StandInServer amazon = OutsideServices.Start(company, router, "amazon_mws_url"))
            {
                // A token the seller did not give is refused by Amazon.
                Assert.Contains("AccessDenied", (string)JObject.Parse(company.CallOk("ABDataService", pull))["Message"]);
                // Now the token equals the config's auth_token, so the same pull is accepted.
                seller.AuthToken = "amzn." + tag;
                JObject pulled = JObject.Parse(company.CallOk("ABDataService", pull));
                JArray orders = (JArray)pulled["lstOrders"];
                // The pulled order carries the Amazon order id as PurchaseOrderNumber, and its
                // total is read as a number.
                Assert.Equal("402-" + tag + "|1180", (string)orders.Single()["ord"]["PurchaseOrderNumber"] + "|" + (double)orders.Single()["ord"]["OrderTotal"]);

                // The default location and warehouse are used, with the setup's party as the
                // customer.
                string where = "location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") + "&warehouse_id=" +
                    company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") + "&customer_id=" + party;
                // A vtype other than a sales order or invoice is refused, and the message names
                // vtype.
                Assert.Contains("vtype", (string)company.Call("ABDataService", "SaveAmazonOrder?vtype=PurchaseInvoice&" + where, orders)["Message"]);
                company.CallOk("ABDataService", "SaveAmazonOrder?vtype=Sales_Order&" + where, orders);
                company.CallOk("ABDataService", "SaveAmazonOrder?vtype=Sales_Invoice&" + where, orders);
                // The order line has the item found through its ASIN mapping and the quantity
                // ordered, 2.
                Assert.Equal(party + "|1180.000000|" + item + "|2.000000", company.Scalar("select concat(o.party_id, '|', o.bill_amount, '|', d.item_id, '|', d.qty) from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.ref_no = '402-" + tag + "'"));
                // The invoice keeps the Amazon order id in both ref_no and ref_vno.
                Assert.Equal(party + "|1180.000000|402-" + tag, company.Scalar("select concat(party_id, '|', bill_amount, '|', ref_vno) from tr_invoice where company_id = @c and ref_no = '402-" + tag + "'"));
            }
        }

        [Fact]
        public void Marketplace_refunds_become_credit_notes_and_a_Flipkart_sheet_is_read_by_its_own_columns()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), party = Setup(tag), day = today.ToString("dd-MM-yyyy");
            // Only the ASIN mapping is needed here, so the item's id is not kept.
            Item(tag);
            // A refund row has a negative amount and names its credit note.
            Upload(AbUploadAmazonExcelType.OrderReport, new JArray(new JObject
            {
                ["Invoice Number"] = "RF-" + tag, ["Invoice Date"] = day, ["Transaction Type"] = "Refund", ["Order Id"] = "406-" + tag, ["Quantity"] = "1", ["Asin"] = "B0" + tag,
                ["Invoice Amount"] = "-1180", ["Cgst Rate"] = "0.09", ["Sgst Rate"] = "0.09", ["Credit Note No"] = "CN-" + tag, ["Credit Note Date"] = day,
            }));
            string period = "from_date=" + today.ToString("yyyy-MM-dd") + "&to_date=" + today.ToString("yyyy-MM-dd") + "&pending_clear=Pending&Transaction_Type=";
            // The refund is listed under Credit_Note_Customer and not under Sales_Invoice.
            JToken refund = Lines("AmazonProcessInvoiceData?" + period + "Credit_Note_Customer&vendor_type=Amazon").Single(l => (string)l["Invoice_Number"] == "RF-" + tag);
            Assert.DoesNotContain(Lines("AmazonProcessInvoiceData?" + period + "Sales_Invoice&vendor_type=Amazon"), l => (string)l["Invoice_Number"] == "RF-" + tag);
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Credit notes are made by the same call that makes sales invoices.
            company.CallOk("ABDataService", "AmazonGenerateInvoice?location_id=" + location + "&warehouse_id=&category_id=&party_id=", new JArray(new JObject { ["id"] = refund["id"] }));
            // A customer's credit note: the party is credited.
            Assert.Equal((int)AbMenuMaster.CreditNote + "|" + party + "|1180.000000|1", company.Scalar("select concat(i.vtype, '|', i.party_id, '|', i.bill_amount, '|', t.debit_credit) from tr_invoice i " +
                " inner join et_transaction_master t on t.vid = i.id and t.party_id = i.party_id where i.company_id = @c and i.ref_vno = 'RF-" + tag + "'"));

            // Flipkart's sheet names its own columns and events; its sale is billed at the price before the discount, without shipping.
            Upload(AbUploadAmazonExcelType.OrderReport, new JArray(new JObject
            {
                ["Buyer Invoice ID"] = "FK-" + tag, ["Buyer Invoice Date"] = day, ["Event Type"] = "Sale", ["Event Sub Type"] = "Sale", ["Order ID"] = "OD" + tag, ["FSN"] = "B0" + tag,
                ["Item Quantity"] = "1", ["Buyer Invoice Amount "] = "", ["Final Invoice Amount (Price after discount+Shipping Charges)"] = "590", ["Shipping Charges"] = "40", ["Total Discount"] = "50",
            }), AbECommerceVendorType.Flipkart);
            // The Flipkart sale is listed under Sales_Invoice only when vendor_type is Flipkart.
            JToken sale = Lines("AmazonProcessInvoiceData?" + period + "Sales_Invoice&vendor_type=Flipkart").Single(l => (string)l["Invoice_Number"] == "FK-" + tag);
            // The Sale event is read as a Shipment. The amount is the final 590, less 40 shipping,
            // plus the 50 discount: 590 − 40 + 50 = 600.
            Assert.Equal("Shipment|600", (string)sale["Transaction_Type"] + "|" + (double)sale["Invoice_Amount"]);
        }
    }
}
