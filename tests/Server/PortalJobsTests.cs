/*
 * Runs the customers' portal end to end against the shared company. Each test makes its own
 * customer with a fresh id and mail, connects it to the portal, and logs in with the company code,
 * that mail and a fixed password. It then builds a request header from the login answer and asks
 * for portal reports with it, so the login must come before any report call. The last test logs in
 * with a mail that matches no customer and checks only the refusal message.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The customers' portal (CVSS) through the running host: a customer given portal access logs in with the
    /// company's code, its billing mail and the password its invitation names, and reads its own ledger, open bills,
    /// invoices and pending orders as the company saved them.
    /// </summary>
    [Collection("Company")]
    public class PortalJobsTests
    {
        /// <summary>
        /// The fixture is shared by every test in the "Company" collection, so each test creates
        /// its own parties and items with random ids instead of expecting an empty company.
        /// </summary>
        private readonly CompanyFixture company;

        public PortalJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_connected_customer_logs_in_to_the_portal_and_reads_its_ledger_bills_invoices_and_pending_orders()
        {
            // The mail takes the party id's first 8 characters so that it is unique per run; the
            // portal login finds the customer by this billing mail.
            string party = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString(), mail = "buyer." + party.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = "Portal Buyer " + party.Substring(0, 4), shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "1 Mill Road", email = mail, country = "IN" },
            });
            // Unit and item group come from the company's seeded masters; the queries expect a
            // 'NOS' unit and at least one item group to exist.
            string unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Portal item " + party.Substring(0, 4), stock_unit_id = unit,
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The sale and the order are both dated today, so the report window of yesterday to
            // today covers them.
            string today = DateTime.Today.ToString("yyyy-MM-dd");

            var sale = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = today };
            sale.party.id = party;
            sale.location.id = location;
            // The chained assignment sets taxable total, bill value and bill amount to 1000, which
            // matches the one untaxed line of 4 at 250, so the customer owes 1000.
            sale.document_billing_charges.taxable_total = sale.document_billing_charges.bill_value = sale.document_billing_charges.bill_amount = 1000;
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 4, rate = 250, amount = 1000, taxable = 1000 };
            line.item.id = item; line.unit.id = unit;
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            sale.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", sale);

            var order = new AbOrder { id = Guid.NewGuid().ToString(), vdate = today };
            order.party.id = party;
            order.location.id = location;
            // Five are ordered at 250 and nothing is delivered against the order, so the
            // pending-order report should still show all 5.
            var ordered = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 5, rate = 250, amount = 1250 };
            ordered.item.id = item; ordered.unit.id = unit;
            order.item_detail.Add(ordered);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);

            // Connecting gives the party portal access and must come before the login below.
            company.CallOk("ABDataService", "ConnectCustomerToCVSS", new JArray(party));
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");
            // The mail is URL-escaped for its '@'. The answer passes CompanyFixture.Ok and is
            // decrypted before parsing. It carries the user id (the party), the master type, and
            // the enterprise and company ids used in the header.
            JObject login = JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(company.Send("ABDataService",
                "LoginCVSS?email=" + Uri.EscapeDataString(mail) + "&password=123456&copmany_code=" + code, null, new JObject { ["apikey"] = CompanyFixture.ApiKey }))));
            Assert.Equal(party, (string)login["user_id"]);
            Assert.Equal((int)AbMenuMaster.CVSS_Retailer, (int)login["master_type"]);

            // The header sends the password encrypted, although the login query sent it plain. The
            // enterprise and company ids are copied from the login answer.
            var portal = new JObject
            {
                ["apikey"] = CompanyFixture.ApiKey, ["username"] = mail, ["password"] = ABConvert.EncryptPassword("123456"), ["enterprise_id"] = login["enterprise_id"],
                ["company_id"] = login["company_id"], ["user_id"] = party, ["master_type"] = (int)AbMenuMaster.CVSS_Retailer, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };
            // Fetches one report type for yesterday to today. A null body is read as an empty
            // array, so an empty report fails the asserts below instead of failing to parse.
            Func<string, JArray> report = type => JArray.Parse(CompanyFixture.Ok(company.Send("ABDataService",
                "CVSS_Report?report_type=" + type + "&from_date=" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "&to_date=" + today, null, portal)) ?? "[]");

            JArray ledger = report("Ledger");
            // The sale is the customer's only debit, 1000. The last row's Balance is the running
            // total, still 1000 because nothing was received.
            Assert.Equal(1000m, ledger.Sum(r => (decimal)r["debit"]));
            Assert.Equal(1000m, (decimal)ledger.Last()["Balance"]);
            // Single also checks that this fresh customer has exactly one open bill, one invoice
            // (matched by the sale's id) and one pending order line.
            Assert.Equal(1000m, (decimal)report("BillOutstanding").Single()["outstanding_amount"]);
            Assert.Equal(sale.id, (string)report("InvoiceList").Single()["vid"]);
            Assert.Equal(5m, (decimal)report("PendingOrder").Single()["pending_qty"]);

            // The enterprise the portal names is its company's: another is refused.
            portal["enterprise_id"] = Guid.NewGuid().ToString();
            // This uses Send, not CallOk, because the call is expected to fail; its Message is
            // read directly.
            Assert.Equal("EnterpriseMismatch", (string)company.Send("ABDataService", "CVSS_Report?report_type=Ledger&from_date=" + today + "&to_date=" + today, null, portal)["Message"]);
        }

        [Fact]
        public void A_portal_customer_lists_its_opening_bills_among_its_open_bills()
        {
            // This customer has no sales, only an opening bill.
            string party = Guid.NewGuid().ToString(), mail = "opening." + party.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = "Portal Opening " + party.Substring(0, 4), shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "4 Market Road", email = mail, country = "IN" },
            });
            // Saves one opening bill with 12500 outstanding and debit_credit 0, which the
            // assertion below expects to appear as an open bill.
            company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=OpeningBillsOutstandingCustomers", new JArray(new JObject
            {
                ["bill_no"] = "SO-17", ["bill_date"] = "2026-02-10", ["debit_credit"] = 0, ["outstanding_lc"] = 12500, ["party"] = new JObject { ["id"] = party },
            }));
            company.CallOk("ABDataService", "ConnectCustomerToCVSS", new JArray(party));
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");
            JObject login = JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(company.Send("ABDataService",
                "LoginCVSS?email=" + Uri.EscapeDataString(mail) + "&password=123456&copmany_code=" + code, null, new JObject { ["apikey"] = CompanyFixture.ApiKey }))));
            var portal = new JObject
            {
                ["apikey"] = CompanyFixture.ApiKey, ["username"] = mail, ["password"] = ABConvert.EncryptPassword("123456"), ["enterprise_id"] = login["enterprise_id"],
                ["company_id"] = login["company_id"], ["user_id"] = party, ["master_type"] = login["master_type"], ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };
            // The window starts before the opening bill's date and ends today.
            JArray bills = JArray.Parse(CompanyFixture.Ok(company.Send("ABDataService", "CVSS_Report?report_type=BillOutstanding&from_date=2026-01-01&to_date="
                + DateTime.Today.ToString("yyyy-MM-dd"), null, portal)) ?? "[]");
            // Expects exactly one bill whose bill and outstanding amounts are both 12500, since
            // nothing was received. Rows are joined with '|', so any extra row would show in the
            // failure.
            Assert.Equal("SO-17 12500 12500", string.Join("|", bills.Select(b => (string)b["bill_no"] + " " + (decimal)b["bill_amount"] + " " + (decimal)b["outstanding_amount"])));
        }

        [Fact]
        public void A_portal_login_with_a_wrong_password_is_refused()
        {
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");
            // No customer is created for this test; the mail matches no portal user, so only the
            // refusal message is checked.
            JObject answer = company.Send("ABDataService", "LoginCVSS?email=nobody%40example.com&password=wrong&copmany_code=" + code, null, new JObject { ["apikey"] = CompanyFixture.ApiKey });
            Assert.Equal("Invalid Email or password", (string)answer["Message"]);
        }
    }
}
