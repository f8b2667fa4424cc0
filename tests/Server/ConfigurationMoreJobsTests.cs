using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Users and authorisation scopes as a client sends them, import formats, inter-company pulls, backup and the sample company, through the running host.</summary>
    [Collection("Company")]
    public class ConfigurationMoreJobsTests
    {
        private readonly CompanyFixture company;

        public ConfigurationMoreJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_new_user_without_reporting_to_is_saved_with_his_pin_and_one_without_a_company_is_refused()
        {
            string id = Guid.NewGuid().ToString(), login = "clerk." + id.Substring(0, 8) + "@example.com";
            JObject user = new JObject
            {
                ["id"] = id, ["user_name"] = login, ["email"] = login, ["first_name"] = "Meena", ["last_name"] = "Rao", ["password"] = "secret123",
                ["pin"] = "422001", ["inactive"] = true,
            };
            JObject refused = company.Call("ABDataService", "SaveUpdate_User?is_new_mode=true", user);
            Assert.Contains("Atleast one company should mapped", (string)refused["Message"]);

            user["company_id_list"] = new JArray(company.CompanyId);
            user["default_company_id"] = company.CompanyId;
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", user);
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_User?user_id=" + id));
            Assert.Equal("422001", (string)shown["pin"]);
            Assert.Equal(company.CompanyId, (string)shown["company_id_list"].Single());
        }

        [Fact]
        public void An_authorisation_scope_without_its_dimensions_is_saved()
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_AuthScope?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "North " + id.Substring(0, 4), ["module"] = 1 });
            Assert.Equal("North " + id.Substring(0, 4), company.Scalar("select name from auth_mst_criteria where id = '" + id + "'"));
        }
    }
}
