using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>The sample grocery store copied into a company of its own: the copy keeps the sample's codes, which
    /// the masters other classes make in the shared company would already hold.</summary>
    public class SampleStoreTests : IClassFixture<CompanyFixture>
    {
        private readonly CompanyFixture company;

        public SampleStoreTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void The_sample_grocery_store_is_copied_into_the_company()
        {
            company.CallOk("ABDataService", "CreateGroceryStore");
            JArray items = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Item&new_id=&master_type=Item"));
            Assert.Contains(items, i => (string)i["name"] == "Toor Dal");
            Assert.Equal("Pulses", company.Scalar("select g.name from mst_item i inner join mst_item_group g on g.id = i.group_id where i.company_id = @c and i.name = 'Toor Dal'"));
            // A second copy's saves meet the first copy's names: the failure is answered (before: OK, nothing saved).
            Assert.NotEqual(0, (int)company.Call("ABDataService", "CreateGroceryStore")["ReturnCode"]);
        }
    }
}
