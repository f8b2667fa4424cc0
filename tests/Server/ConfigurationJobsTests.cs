/*
 * Tests for registration in the accountant and partner modes, the user and role lists, role menu
 * rights, role codes, the general setup round trip and a refused short list. Each test drives the
 * running host through the shared CompanyFixture, with Send for raw requests, Call for answers
 * that may fail and CallOk for answers that must succeed. The fixture is shared within the
 * "Company" collection, so these tests see the data that earlier tests leave behind, and xUnit
 * runs them one at a time.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Registration in its other modes, users, roles and their menu rights, through the running host.</summary>
    [Collection("Company")]
    public class ConfigurationJobsTests
    {
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes in the one CompanyFixture of the "Company" collection, so each test here
        /// reuses the same logged-in company.
        /// </summary>
        public ConfigurationJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Theory]
        [InlineData(ABEnterpriseCreationMode.CHARTERD_ACCOUNTANT)]
        [InlineData(ABEnterpriseCreationMode.PARTNER)]
        public void A_registration_as_accountant_or_partner_logs_in(ABEnterpriseCreationMode mode)
        {
            JObject answer = null;
            string email = null;
            // Registration is tried up to three times, each time with a fresh email. It is tried
            // again while there is no answer yet or the message names ux_ent_company_code. A null
            // message counts as empty, so Contains cannot throw. After the third try, the last
            // answer goes on to Ok whatever it holds.
            for (int attempt = 0; attempt < 3 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                email = "partner." + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
                answer = company.Send("RegistrationService", "RegisterUser", new JObject
                {
                    ["email_user_id"] = email, ["password"] = CompanyFixture.Password, ["title"] = "Mr", ["first_name"] = "Kiran", ["last_name"] = "Shah",
                    ["enterprise_name"] = "Shah & Co", ["business_name"] = "Shah & Co", ["business_type"] = 1, ["contact_number"] = "9822098220",
                    ["city"] = "Nashik", ["state"] = "Maharashtra", ["country"] = "IN", ["pincode"] = "422001", ["enterprise_creation_mode"] = (int)mode,
                }, null);
            }
            // Ok yields the answer's payload text, which is parsed here as the registered record
            // so that its user_id can be compared after login.
            JObject registered = JObject.Parse(CompanyFixture.Ok(answer));
            // The password goes twice: plainly in the query string, and encrypted with the API key
            // and username in the body. The login payload comes back encrypted and is opened with
            // DecryptWebRequest before its user_id is read.
            string user_info = CompanyFixture.Ok(company.Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(email) + "&password=" + CompanyFixture.Password, null,
                new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = email, ["password"] = ABConvert.EncryptPassword(CompanyFixture.Password) }));
            Assert.Equal((string)registered["user_id"], (string)JObject.Parse(ABConvert.DecryptWebRequest(user_info))["user_id"]);
        }

        [Fact]
        public void The_user_and_role_lists_name_the_registered_user_and_a_roles_menu_rights_display_as_saved()
        {
            string user_id = (string)company.LoggedIn["user_id"];
            // The short lists key their rows by "id" and List_User keys them by "user_id". An
            // empty new_id is still sent, because leaving the parameter out is refused (see the
            // last test).
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_User?new_id=")), u => (string)u["id"] == user_id);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_UserEnterpriseLevel?new_id=")), u => (string)u["id"] == user_id);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "List_User?master_id=")), u => (string)u["user_id"] == user_id);
            JArray roles = JArray.Parse(company.CallOk("ABDataService", "ShortList_UserRole?new_id="));
            // Any role will do, so the first one in the short list is taken.
            string role_id = (string)roles.First()["id"];

            // Only MenuAvailable, MasterNew and MasterModify are sent, so MasterDelete is left to
            // whatever default the save applies.
            company.CallOk("ABConfigurationService", "SaveUserMenuRights?right_based_on=UserRole&user_id=" + role_id + "&saving_mode=Master",
                new JArray(new JObject { ["menu_id"] = (int)AbMenuMaster.Ledger, ["MenuAvailable"] = true, ["MasterNew"] = true, ["MasterModify"] = true }));
            // Single also checks that the Ledger menu appears exactly once among the displayed
            // rights.
            JToken ledger = JArray.Parse(company.CallOk("ABConfigurationService", "DisplayUserMenuRights?right_based_on=UserRole&user_id=" + role_id))
                .Single(m => (int)m["menu_id"] == (int)AbMenuMaster.Ledger);
            Assert.True((bool)ledger["MenuAvailable"] && (bool)ledger["MasterNew"] && (bool)ledger["MasterModify"]);
            Assert.False((bool)ledger["MasterDelete"]);
        }

        [Fact]
        public void New_roles_of_the_enterprise_take_the_next_codes_and_display_their_names()
        {
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            // The two roles are saved back to back. Because the collection runs its tests one at a
            // time, no other role takes a code between them.
            company.CallOk("ABDataService", "SaveUpdate_UserRole?is_new_mode=true", new JObject { ["id"] = first, ["name"] = "Cashier " + first.Substring(0, 4) });
            company.CallOk("ABDataService", "SaveUpdate_UserRole?is_new_mode=true", new JObject { ["id"] = second, ["name"] = "Packer " + second.Substring(0, 4) });
            JObject one = JObject.Parse(company.CallOk("ABDataService", "Display_UserRole?id=" + first)), two = JObject.Parse(company.CallOk("ABDataService", "Display_UserRole?id=" + second));
            Assert.Equal("Packer " + second.Substring(0, 4), (string)two["name"]);
            // The second role's code_no must be exactly one more than the first's, for example 7
            // and then 8.
            Assert.Equal((int)one["code_config"]["code_no"] + 1, (int)two["code_config"]["code_no"]);
        }

        [Fact]
        public void The_general_setup_as_displayed_is_saved_back_with_a_change()
        {
            // The same enterprise and company query is used to display, update and display again.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            Assert.NotNull(setup["currency_format_info_list"].First()["CurrencyFormatInfo"]);
            setup["location_label"] = "Outlet";
            // The whole displayed setup is sent back with only location_label changed, plus the
            // country=IN parameter that the update takes.
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
            Assert.Equal("Outlet", (string)JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query))["location_label"]);
        }

        [Fact]
        public void A_short_list_asked_without_its_id_is_refused()
        {
            // The new_id parameter is left out entirely. The answer carries the InvalidInput code
            // and a message naming the missing parameter.
            JObject answer = company.Call("ABDataService", "ShortList_User");
            Assert.Equal((int)APIReturnCode.InvalidInput, (int)answer["ReturnCode"]);
            Assert.Equal("Invalid Input : new_id", (string)answer["Message"]);
        }
    }
}
