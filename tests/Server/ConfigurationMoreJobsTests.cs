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

        [Fact]
        public void The_import_formats_are_handed_out_with_the_columns_the_import_reads()
        {
            byte[] customer = JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Customer&format=")).ToObject<byte[]>();
            using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(customer)))
            using (var sheet = new System.IO.StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                Assert.Contains("<t>billing_state</t>", sheet.ReadToEnd());
            JArray formats = JArray.Parse(company.CallOk("ABUtilityService", "GetImportExcelFormats"));
            Assert.Contains(formats, f => (string)f["file_name"] == "EmployeeMaster.xlsx");
            Assert.Contains("No import format available", (string)company.Call("ABImportService", "DownloadExcelImportFormat?master_type=None&format=")["Message"]);
        }

        [Fact]
        public void Items_downloaded_from_the_catalogue_are_those_of_the_ids_chosen()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string id = company.Scalar("insert into enterprise.mst_item (business, name, group_name, category) values ('Grocery', 'Rice " + tag + "', 'Grains', 'Staples'); select last_insert_id()");
            company.Scalar("insert into enterprise.mst_item (business, name, group_name, category) values ('Grocery', 'Wheat " + tag + "', 'Grains', 'Staples'); select 1");
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "GetDownloadItemList?business=Grocery&brand=Staples"));
            Assert.Contains(listed, i => (string)i["name"] == "Wheat " + tag);
            JArray chosen = JArray.Parse(company.CallOk("ABDataService", "GetDownloadItemForSelectedIDs", new JArray(int.Parse(id))));
            Assert.Equal("Rice " + tag, (string)chosen.Single()["name"]);
        }

        [Fact]
        public void All_records_of_a_company_table_are_those_of_the_company()
        {
            JArray rows = JArray.Parse(company.CallOk("ABDataService", "GetAllRecordsForTable?table_name=mst_ledger&db_type=Online"));
            Assert.NotEmpty(rows);
            Assert.All(rows, r => Assert.Equal(company.CompanyId, (string)r["company_id"]));
            Assert.Contains("table_name", (string)company.Call("ABDataService", "GetAllRecordsForTable?table_name=mst_ledger;drop&db_type=Online")["Message"]);
        }
    }
}
