using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The first jobs through the running host, as a client with only HTTP runs them:
    /// registration (a trial enterprise, company and user), login with the headers the code reads,
    /// and a ledger saved, shown, listed and deleted. Registration makes the company's whole setup,
    /// so it takes a while: the company of the "Company" collection serves these tests.
    /// </summary>
    [Collection("Company")]
    public class FirstJobsTests
    {
        private readonly CompanyFixture company;

        public FirstJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Register_log_in_then_save_display_list_and_delete_a_ledger()
        {
            Assert.Equal((string)company.Registered["user_id"], (string)company.LoggedIn["user_id"]);
            Assert.Equal((string)company.Registered["company_id"], (string)company.LoggedIn["company_id"]);

            // The chart of accounts registration made gives the ledger its group.
            JArray groups = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=LedgerGroup&new_id=&master_type=Ledger"));
            string group_id = (string)groups.Single(g => (string)g["name"] == "Indirect Expenses")["ID"];

            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Office Rent", ["under_ledger_group_id"] = group_id,
                ["classification"] = "Rent", ["code_config"] = new JObject { ["code"] = "R0001" },
            });

            JObject ledger = JObject.Parse(company.CallOk("ABDataService", "Display_Ledger?id=" + id));
            Assert.Equal("Office Rent", (string)ledger["name"]);
            Assert.Equal("R0001", (string)ledger["code_config"]["code"]);
            Assert.Equal(group_id, (string)ledger["under_ledger_group_id"]);
            Assert.Equal("Rent", (string)ledger["classification"]);

            JArray edit_list = JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)AbMenuMaster.Ledger, ["branch_id"] = "", ["master_id"] = "", ["from_date"] = "", ["to_date"] = "", ["document_status"] = 0,
            }));
            JToken listed = edit_list.Single(l => (string)l["id"] == id);
            Assert.Equal("Office Rent", (string)listed["name"]);
            Assert.Equal("Indirect Expenses", (string)listed["under_ledger_group_name"]);
            JArray short_list = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Ledger&new_id=&master_type=Ledger"));
            Assert.Contains(short_list, l => (string)l["ID"] == id && (string)l["code"] == "R0001");

            company.CallOk("ABDataService", "Delete_Document?master_type=Ledger&id=" + id + "&remark=" + Uri.EscapeDataString("not needed"));
            Assert.Equal((int)APIReturnCode.DataNotFound, (int)company.Call("ABDataService", "Display_Ledger?id=" + id)["ReturnCode"]);
        }

        [Fact]
        public void Registration_seeds_each_default_master_once()
        {
            // AbMenuMaster has several names for one menu; each menu's default rows are made once.
            Assert.Equal("1", company.Scalar("select count(*) from mst_state where company_id = @c and name = 'Maharashtra'"));
            Assert.Equal(company.Scalar("select count(distinct name) from mst_state where company_id = @c"), company.Scalar("select count(*) from mst_state where company_id = @c"));
            Assert.Equal("1", company.Scalar("select count(*) from mst_location where company_id = @c and is_default = 1"));
            Assert.Equal("1", company.Scalar("select count(*) from mst_pos_counter where company_id = @c and counter_no = 'Default'"));
            // The IGST and SGST input ledgers are the defaults of their own types (before, of each other's).
            Assert.Equal("IGST Input,SGST Input", company.Scalar("select group_concat(l.name order by d.type) from con_setup_def_ledger d join mst_ledger l on l.id = d.gl_id where d.company_id = @c and d.type in ("
                + (int)ABDefaultLedger.IGSTInputTaxLedger + ", " + (int)ABDefaultLedger.SGSTInputTaxLedger + ")"));
        }

        [Fact]
        public void A_ledger_without_a_name_is_refused_and_not_saved()
        {
            string id = Guid.NewGuid().ToString();
            JObject answer = company.Call("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "" });
            Assert.Equal((int)APIReturnCode.InvalidInputParameter, (int)answer["ReturnCode"]);
            Assert.Equal("Name cannot be left blank", (string)answer["Message"]);
            Assert.Equal((int)APIReturnCode.DataNotFound, (int)company.Call("ABDataService", "Display_Ledger?id=" + id)["ReturnCode"]);
        }
    }
}
