using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Imports through the running host, with the rows as a client sends them: JSON text in the body.</summary>
    [Collection("Company")]
    public class ImportJobsTests
    {
        private readonly CompanyFixture company;

        public ImportJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Customers_imported_from_json_of_any_length_are_in_the_customer_list()
        {
            // 300 rows: well over the ~16 KB a request line may carry on Mono, so json_data must come in the body.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var rows = Enumerable.Range(1, 300).Select(i => new JObject
            {
                ["name"] = "Import " + tag + " customer " + i, ["billing_address"] = i + " Market Road, Nashik", ["billing_pin"] = "422001",
                ["billing_phone"] = "98220" + (10000 + i), ["billing_email"] = "customer" + i + "@example.com",
                ["billing_country"] = "IN", ["billing_state"] = "Karnataka",
            });
            string json_data = new JArray(rows).ToString(Formatting.None);
            Assert.True(json_data.Length > 20000);

            JObject answer = company.Call("ABImportService", "Import_Master?master_type=Customer&format=", new JValue(json_data));
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success, answer.ToString());
            Assert.Equal("300", (string)answer["IDValue"]);

            JArray customers = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=SalesParty&new_id=&master_type=Customer"));
            Assert.Equal(300, customers.Count(c => ((string)c["name"] ?? "").StartsWith("Import " + tag + " ")));
            // The state named in the row is the company's state master of that name.
            string id = (string)customers.First(c => (string)c["name"] == "Import " + tag + " customer 7")["ID"];
            JObject party = JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + id));
            Assert.Equal(company.Scalar("select id from mst_state where company_id = @c and name = 'Karnataka'"), (string)party["billing_address"]["state"]);
        }
    }
}
