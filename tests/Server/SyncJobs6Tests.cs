/*
 * Exercises the offline copy's sync against the server through the running host of the shared
 * company fixture. Opening bills, balances and stock are saved, then read back through
 * GetUnSyncOpeningDataFromServer. Rows the offline copy sends through UpdateOpeningDataToServer
 * replace the server's rows, and UpdateOpeningUnSyncIDToServer marks them taken so they are no
 * longer offered. A further test reads an enterprise-wide grid layout from the general sync slice.
 * Each test filters the offered rows by a fresh party or item id, so rows left by other tests in
 * the same company do not count.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>The offline copy's opening data, taken from and sent to the server through the running host.</summary>
    [Collection("Company")]
    public class SyncJobs6Tests
    {
        /// <summary>
        /// The "Company" collection shares one fixture, and so one company, across these tests,
        /// which is why every check filters by an id made in the test itself.
        /// </summary>
        private readonly CompanyFixture company;

        public SyncJobs6Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Opening_bills_and_balances_saved_on_the_server_are_offered_replaced_by_the_ones_the_offline_copy_sends_and_marked_taken()
        {
            // The random six-character suffix gives each run its own customer, so the party id
            // isolates this test's rows.
            string party = JobDocuments.Party(company, "Customer", "Opening " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=LedgerOpening", new JArray(new JObject
            {
                ["bill_no"] = "OB-1", ["bill_date"] = "2026-03-31", ["debit_credit"] = 0, ["outstanding_lc"] = 800.0, ["currency"] = "INR", ["party"] = new JObject { ["id"] = party },
            }));
            // opening_type=0 selects bills and balances; the stock test below uses 1.
            string ids = "company_id=" + company.CompanyId + "&opening_type=0";
            Func<string, JToken[]> offered = table =>
            {
                // Reads the whole unsynced opening payload on every call, so each assertion sees
                // the server's state at that moment.
                string data = company.CallOk("ABUtilityService", "GetUnSyncOpeningDataFromServer?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&" + ids);
                // An empty reply counts as no tables, and a table missing from the reply gives an
                // empty array instead of a null.
                return (string.IsNullOrEmpty(data) ? new JObject() : JObject.Parse(data))[table]?.Where(r => (string)r["party_id"] == party).ToArray() ?? new JToken[0];
            };
            // The balance is booked against the ledger the party sits under, read from mst_party.
            company.CallOk("ABDataService", "SaveOpeningFinancial", new JArray(new JObject { ["ledger_id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'"), ["amount"] = 800.0, ["party_id"] = party }));
            Assert.Single(offered("et_bill_outstanding"));
            Assert.Equal(800.0, (double)offered("et_transaction_master").Single()["amount"]);
            JObject row = (JObject)offered("tr_opening_bills_outstanding").Single();
            Assert.Equal("OB-1 800", (string)row["bill_no"] + " " + (double)row["outstanding_lc"]);

            // The offline copy's openings replace the server's, and once marked are not offered again.
            row["id"] = Guid.NewGuid().ToString(); row["bill_no"] = "OFF-1";
            // The rows travel as one JSON string (the array's text wrapped in a JValue), not as a
            // JSON array.
            company.CallOk("ABUtilityService", "UpdateOpeningDataToServer?table_name=tr_opening_bills_outstanding&" + ids, new JValue(new JArray(row).ToString()));
            // group_concat returning only OFF-1 shows that the server's OB-1 was removed, not kept
            // beside the sent row.
            Assert.Equal("OFF-1", company.Scalar("select group_concat(bill_no) from tr_opening_bills_outstanding where party_id = '" + party + "'"));
            Assert.Single(offered("tr_opening_bills_outstanding"));
            // Marking with opening_type=0 is expected to clear all three tables at once, which the
            // next line checks.
            company.CallOk("ABUtilityService", "UpdateOpeningUnSyncIDToServer?" + ids);
            Assert.Empty(offered("tr_opening_bills_outstanding").Concat(offered("et_bill_outstanding")).Concat(offered("et_transaction_master")));

            // Appending ';' to the table name must be answered with APIReturnCode.Error.
            Assert.Equal(APIReturnCode.Error, (APIReturnCode)(int)company.Call("ABUtilityService", "UpdateOpeningDataToServer?table_name=tr_opening_bills_outstanding;&" + ids, new JValue(new JArray(row).ToString()))["ReturnCode"]);
        }

        [Fact]
        public void A_grid_layout_of_the_enterprise_is_offered_to_the_offline_copy()
        {
            company.CallOk("ABDataService", "Save_GridConfig?vtype=PurchaseOrder&config_value=" + Uri.EscapeDataString("{\"columns\":4}"));
            try
            {
                // The slice of the table list that holds con_grid, a table kept by enterprise (no company_id).
                int seq = (int)JArray.Parse(company.CallOk("ABUtilityService", "GetTableNameForSync")).Single(t => (string)t["table_name"] == "con_grid")["seq"];
                string data = company.CallOk("ABUtilityService", "GetUnSyncDataFromServer?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId
                    + "&from_index=" + seq + "&to_index=" + (seq + 1));
                // This reply is gzip-compressed, unlike the opening data above, and the slice is
                // keyed by the name the server gives it.
                Assert.Contains(JObject.Parse(ABConvert.GZipDecompress(data))["demo.con_grid.MST."] ?? new JArray(),
                    r => (int)r["vtype"] == (int)AbMenuMaster.PurchaseOrder && (string)r["config_value"] == "{\"columns\":4}");
            }
            finally
            {
                // Removing the layout afterwards lets later runs start without a saved
                // PurchaseOrder grid.
                company.Call("ABDataService", "Delete_GridConfig?vtype=PurchaseOrder");
            }
        }

        [Fact]
        public void Opening_stock_the_offline_copy_sends_replaces_the_servers_and_is_offered_until_marked_taken()
        {
            // The item id is a fresh GUID used only to pick this test's stock rows out of the
            // reply.
            string item = Guid.NewGuid().ToString(), ids = "company_id=" + company.CompanyId + "&opening_type=1";
            Func<JToken[]> offered = () =>
            {
                string data = company.CallOk("ABUtilityService", "GetUnSyncOpeningDataFromServer?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&" + ids);
                return (string.IsNullOrEmpty(data) ? new JObject() : JObject.Parse(data))["et_stock"]?.Where(r => (string)r["item_id"] == item).ToArray() ?? new JToken[0];
            };
            foreach (double qty in new[] { 5.0, 7.0 })
            {
                company.CallOk("ABUtilityService", "UpdateOpeningDataToServer?table_name=et_stock&" + ids, new JValue(new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["vtype"] = (int)AbMenuMaster.OpeningStock,
                    ["item_id"] = item, ["qty"] = qty,
                }).ToString()));
            }
            // Two sends for the same item leave a single row with the later quantity, 7, so each
            // send replaces the previous one.
            Assert.Equal(7.0, (double)offered().Single()["qty"]);
            // Marking the opening bills taken leaves the opening stock offered (before, it was marked with them).
            company.CallOk("ABUtilityService", "UpdateOpeningUnSyncIDToServer?" + ids.Replace("opening_type=1", "opening_type=0"));
            Assert.Single(offered());
            // Marking with opening_type=1 clears the stock.
            company.CallOk("ABUtilityService", "UpdateOpeningUnSyncIDToServer?" + ids);
            Assert.Empty(offered());
        }
    }
}
