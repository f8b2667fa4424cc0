/*
 * Runs four document jobs against the running host through the shared company fixture, checking
 * each one through the host's replies or through direct SQL with Scalar. In two of the tests a
 * document is saved and its open balance is read from GetDocumentPendingForClose. That row's
 * detail_id and vno are then sent back to UpdateForceCloseQty for the whole balance, after which
 * the document must be gone from the pending list. The other two tests save a hand-built voucher
 * and read it back. Order makes a new customer on every call, so parties never clash between
 * tests.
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
    /// More documents jobs through the running host, on the company of the "Company" collection:
    /// a sales order's open quantity force-closed for delivery challans; a payment voucher sent
    /// without its optional parts; an inter-branch fund transfer saved and shown back; a purchase
    /// requisition's quantity left after its purchase order force-closed.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs2Tests
    {
        /// <summary>
        /// The collection fixture is shared by every test class in the "Company" collection, so
        /// anything saved here stays visible to those classes too.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test reads today's date in the
        /// yyyy-MM-dd form the host's date parameters use.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Sales_order_force_closed_for_challans_no_longer_offers_its_quantity()
        {
            // Every document in this test goes to the company's default location.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Eight units of a new item, sold to a new customer, at the 10 passed to the document
            // builder.
            JObject order = Order(location, 8);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // location_ids is left empty, and the range is just today, the date the order was
            // saved on.
            string range = "&from_date=" + today + "&to_date=" + today + "&location_ids=";

            // Single picks this order's row, so other pending documents of the shared company do
            // not disturb the check.
            JObject open = JArray.Parse(company.CallOk("ABDataService", "GetDocumentPendingForClose?linkage_option=AbOrder_AbDispatch" + range))
                .Cast<JObject>().Single(r => (string)r["id"] == (string)order["id"]);
            // Nothing has been dispatched against the order yet, so its whole quantity of 8 is
            // still open.
            Assert.Equal(8.0, (double)open["balance_qty"]);
            // Before the close, the order's line is offered to a delivery challan with a balance
            // above zero.
            Assert.Single(ChallanPending(location, (string)order["party"]["id"]));

            // The request reuses the pending row's detail_id and vno and closes the full 8, so no
            // balance is left.
            company.CallOk("ABDataService", "UpdateForceCloseQty?linkage_option=AbOrder_AbDispatch", new JArray(new JObject
            {
                ["detail_id"] = open["detail_id"], ["qty"] = 8.0, ["vid"] = order["id"], ["vno"] = open["vno"], ["vdate"] = today,
            }));
            string left = company.CallOk("ABDataService", "GetDocumentPendingForClose?linkage_option=AbOrder_AbDispatch" + range);
            // A null reply means nothing is pending at all. Otherwise the order just must not be
            // among the rows.
            Assert.True(left == null || JArray.Parse(left).All(r => (string)r["id"] != (string)order["id"]));
            // Once force-closed, the order no longer feeds a delivery challan.
            Assert.Empty(ChallanPending(location, (string)order["party"]["id"]));
        }

        [Fact]
        public void Payment_voucher_sent_without_category_or_tender_is_saved_and_posted()
        {
            // This id is what the posting check below filters on.
            string id = Guid.NewGuid().ToString();
            // These look up the ledgers named 'Cash' and 'Rent' in the company, and both must
            // already exist.
            string cash = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), rent = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'");
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["narration"] = "rent", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = rent }, ["debit_credit"] = 0, ["amount_fc"] = 75.0, ["amount_lc"] = 75.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = cash }, ["debit_credit"] = 1, ["amount_fc"] = 75.0, ["amount_lc"] = 75.0 }),
            });
            // The sum comes back from SQL as a string with six decimals, so 75 appears as
            // "75.000000". Side 0 of the rent line shows the voucher was posted and not only
            // saved.
            Assert.Equal("75.000000", company.Scalar("select sum(amount) from et_transaction_master where vid = '" + id + "' and gl_id = '" + rent + "' and debit_credit = 0"));
        }

        [Fact]
        public void Inter_branch_fund_transfer_keeps_what_was_sent_and_shows_it_back()
        {
            // The transfer goes from the default location to that same location, and the test only
            // needs one.
            string id = Guid.NewGuid().ToString(), location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            company.CallOk("ABDataService", "SaveUpdate_InterBranchFundTransfer?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = new JObject { ["id"] = location }, ["to_location"] = new JObject { ["id"] = location },
                ["amount"] = 1500.0, ["tender_no"] = "CHQ-77", ["dated"] = today, ["bank_ref"] = "UTR9", ["remark"] = "float", ["voucher_number"] = new JObject(),
            });
            // The voucher is read back by its own id, so the values below come from what the host
            // stored.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_InterBranchFundTransfer?id=" + id));
            // Comparing one array lets a single assert report every mismatched field together.
            Assert.Equal(new object[] { 1500.0, "CHQ-77", "UTR9", "float", location }, new object[] { (double)shown["amount"], (string)shown["tender_no"], (string)shown["bank_ref"],
                (string)shown["remark"], (string)shown["to_location"]["id"] });
            // The number was sent empty, so a vno that is not empty must have been given by the
            // host.
            Assert.False(string.IsNullOrEmpty((string)shown["voucher_number"]["vno"]));
        }

        /// <summary>A sales order of one line of a new item to a new customer.</summary>
        [Fact]
        public void Purchase_requisition_part_ordered_is_force_closed_for_what_is_left()
        {
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The requisition asks for 40 units. The purchase order begins as a deep copy, so
            // changing it or its line leaves the requisition as it was.
            JObject requisition = Order(location, 40), order = (JObject)requisition.DeepClone(), line = (JObject)order["item_detail"][0];
            // The requisition has to be saved first, because the order's line points back to its
            // line.
            company.CallOk("ABDataService", "SaveUpdate_PurchaseRequisition?is_new_mode=true", requisition);
            order["id"] = Guid.NewGuid().ToString();
            // A new vendor is made for the purchase order, and the first six characters of a new
            // Guid keep its name unique.
            order["party"] = new JObject { ["id"] = JobDocuments.Party(company, "Vendor", "Mill " + Guid.NewGuid().ToString().Substring(0, 6), "", "27") };
            line["id"] = Guid.NewGuid().ToString();
            // Ordering 30 of the 40 requested leaves 10. The amount and taxable of 300 follow the
            // same rate of 10.
            line["qty"] = 30.0; line["amount"] = 300.0; line["taxable"] = 300.0;
            // parent ties the order line to the requisition's first line through its detail_id and
            // vtype, and that link is what lowers the requisition's open quantity.
            line["parent"] = new JObject { ["vid"] = requisition["id"], ["vno"] = "", ["date"] = today, ["vtype"] = (int)AbMenuMaster.PurchaseRequisition, ["detail_id"] = requisition["item_detail"][0]["id"] };
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=PurchaseOrder&is_new_mode=true", order);
            string pending = "GetDocumentPendingForClose?linkage_option=AbRequisition_PurchaseOrder&from_date=" + today + "&to_date=" + today + "&location_ids=";

            // Only the requisition's row is taken from the pending list of requisitions not yet
            // ordered.
            JObject open = JArray.Parse(company.CallOk("ABDataService", pending)).Cast<JObject>().Single(r => (string)r["id"] == (string)requisition["id"]);
            // 40 requested minus 30 ordered leaves 10.
            Assert.Equal(10.0, (double)open["balance_qty"]);
            // All 10 left are force-closed, using the detail_id and vno from the pending row.
            company.CallOk("ABDataService", "UpdateForceCloseQty?linkage_option=AbRequisition_PurchaseOrder", new JArray(new JObject
            {
                ["detail_id"] = open["detail_id"], ["qty"] = 10.0, ["vid"] = requisition["id"], ["vno"] = open["vno"], ["vdate"] = today,
            }));
            string left = company.CallOk("ABDataService", pending);
            Assert.True(left == null || JArray.Parse(left).All(r => (string)r["id"] != (string)requisition["id"]));
        }

        /// <summary>
        /// Every call makes a new customer with a six-character Guid suffix and returns a one-line
        /// document for qty at a rate of 10, dated today.
        /// </summary>
        private JObject Order(string location, double qty)
        {
            return JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27", "411002"), location, qty, 10, today);
        }

        /// <summary>The party's sales order lines still open for a delivery challan.</summary>
        private JObject[] ChallanPending(string location, string party)
        {
            // The party's open sales order lines are asked for as seen from a new delivery
            // challan. Warehouse, process and voucher id are left empty.
            string rows = company.CallOk("ABDataService", "GetLinkage?current_vtype=DeliveryChallan&parent_document=SalesOrder&location_id=" + location + "&party_id=" + party
                + "&voucher_date=" + today + "&voucher_id=&warehouse_id=&to_location_id=&to_warehouse_id=&process_id=");
            // A null reply becomes an empty array. Lines with no balance left are dropped, so a
            // line that has been closed does not count.
            return rows == null ? new JObject[0] : JArray.Parse(rows).Cast<JObject>().Where(r => (double)r["balance_qty"] > 0).ToArray();
        }
    }
}
