/*
 * Tests the UpdateStockBalanceFromLANRERIA operation end to end. Items are made through the
 * LANRERIA item save, balance rows are sent as one JSON string, and ShortList_ItemWithBalance is
 * read back to check the result. The single test runs its steps in a fixed order: a first send
 * sets balances and ignores a row of an unknown branch, a second send replaces the first, a user
 * limited to the sales module is refused, and blank input is rejected. A random tag in every item
 * name and user login keeps repeated runs apart within the fixture's company.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// The LANRERIA partner's stock balances through the running host: its BranchID is the company's own code, and the
    /// balances it sends replace the company's opening stock (all of it: so in a company of its own, not the shared one).
    /// </summary>
    public class LanreriaJob9Tests : IClassFixture<CompanyFixture>
    {
        /// <summary>
        /// The class fixture gives every test of this class the same company, so stock written here
        /// stays in it.
        /// </summary>
        private readonly CompanyFixture company;

        public LanreriaJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private string Item(string name)
        {
            string item = Guid.NewGuid().ToString();
            // Group and unit are given as "Default" and "NOS" rather than ids. The code is the
            // name's first two characters plus its last eight, so "Kurta " followed by the tag
            // becomes "Ku" followed by the tag. A name shorter than eight characters would make
            // Substring throw.
            company.CallOk("ABDataService", "SaveUpdate_ItemFromLANRERIA?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = name, ["item_group_id"] = "Default", ["stock_unit_id"] = "NOS", ["code_config"] = new JObject { ["code"] = name.Substring(0, 2) + name.Substring(name.Length - 8) },
            });
            return item;
        }

        private double Balance(string item)
        {
            // Balances are listed as of today with empty location and warehouse filters. Single
            // throws if the item is missing or listed twice, so either case fails the test.
            JArray items = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + DateTime.Today.ToString("yyyy-MM-dd") + "&location_id=&warehouse_id="));
            return (double)items.Single(i => (string)i["ID"] == item)["balance"];
        }

        private void Send(params JObject[] rows)
        {
            // The body is one string token holding the serialized array, not a JSON array.
            company.CallOk("ABDataService", "UpdateStockBalanceFromLANRERIA", new JValue(new JArray(rows).ToString()));
        }

        [Fact]
        public void Stock_balances_of_the_companys_branch_replace_its_opening_stock_and_an_unknown_branch_is_dropped()
        {
            // BranchID is matched against the company's own code, so rows carrying this code
            // belong to this company.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), branch = company.Scalar("select code from ent_company where id = @c");
            string kurta = Item("Kurta " + tag), saree = Item("Saree " + tag);
            // The third row's branch, "X" plus the tag, is no company's code. The saree staying at
            // 4, not 99, shows that row was dropped.
            Send(new JObject { ["BranchID"] = branch, ["ABItemID"] = kurta, ["ABSubItemID"] = "", ["Balance"] = 17.5 },
                new JObject { ["BranchID"] = branch, ["ABItemID"] = saree, ["ABSubItemID"] = "", ["Balance"] = 4 },
                new JObject { ["BranchID"] = "X" + tag, ["ABItemID"] = saree, ["ABSubItemID"] = "", ["Balance"] = 99 });
            Assert.Equal(17.5, Balance(kurta));
            Assert.Equal(4.0, Balance(saree));

            // The next balances replace the opening stock: the saree sent no more has none.
            Send(new JObject { ["BranchID"] = branch, ["ABItemID"] = kurta, ["ABSubItemID"] = "", ["Balance"] = 9 });
            Assert.Equal(9.0, Balance(kurta));
            Assert.Equal(0.0, Balance(saree));
            // After the second send the kurta still has exactly one stock row, so the new balance
            // replaced the old row instead of adding another.
            Assert.Equal("1", company.Scalar("select count(*) from et_stock where company_id = @c and item_id = '" + kurta + "'"));

            // A user given the sales module only may not replace the opening stock.
            string clerk = Guid.NewGuid().ToString(), login = "sales." + clerk.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Neha", ["last_name"] = "Sales", ["password"] = "secret123",
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            JObject permission = JObject.Parse(company.CallOk("ABConfigurationService", "Display_UserPermission?user_id=" + clerk + "&company_id=" + company.CompanyId));
            permission["allowed_transaction_modules"] = new JArray((int)AbModules.Sales);
            permission["allowed_document_action"] = new JArray((int)AbDocumentRightBasedAction.Display, (int)AbDocumentRightBasedAction.New, (int)AbDocumentRightBasedAction.Edit);
            // company_id_list goes in the query string as a URL-escaped JSON array holding the
            // single company id.
            company.CallOk("ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=false&user_id=" + clerk + "&company_id_list=" + Uri.EscapeDataString("[\"" + company.CompanyId + "\"]") + "&edit_company_id=" + company.CompanyId, permission);
            // The clerk logs in with this body instead of the fixture's own login; the password
            // goes through ABConvert.EncryptPassword first.
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            JToken rows = new JValue(new JArray(new JObject { ["BranchID"] = branch, ["ABItemID"] = kurta, ["ABSubItemID"] = "", ["Balance"] = 2 }).ToString());
            // The refusal comes back in Message. The kurta balance still being 9 afterwards shows
            // nothing from the refused call was applied.
            Assert.EndsWith("module in transaction Not Exist", (string)company.Send("ABDataService", "UpdateStockBalanceFromLANRERIA", rows, as_clerk)["Message"]);
            Assert.Equal(9.0, Balance(kurta));
            // The clerk is made inactive once the permission check is done.
            company.MakeInactive(clerk, login);

            // A blank string is rejected as invalid dt_json. Call is used here rather than CallOk
            // because an error answer is expected.
            Assert.Contains("Invalid Input : dt_json", (string)company.Call("ABDataService", "UpdateStockBalanceFromLANRERIA", new JValue(" "))["Message"]);
        }
    }
}
