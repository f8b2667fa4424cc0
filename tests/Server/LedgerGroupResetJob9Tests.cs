using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>The company's own ledger groups deleted all at once, in a company of its own (the shared company's
    /// groups belong to other classes); the starting chart's groups stay.</summary>
    public class LedgerGroupResetJob9Tests : IClassFixture<CompanyFixture>
    {
        private readonly CompanyFixture company;

        public LedgerGroupResetJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void The_companys_own_ledger_groups_are_deleted_and_the_starting_chart_stays()
        {
            string group = Guid.NewGuid().ToString(), predefined = company.Scalar("select count(*) from mst_ledger_group where company_id = @c and predefined = 1");
            company.CallOk("ABDataService", "SaveUpdate_LedgerGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Travel",
                ["parent_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'") });
            Assert.Equal("1", company.Scalar("select count(*) from mst_ledger_group where id = '" + group + "'"));

            company.CallOk("ABDataService", "DeleteAll_LedgerGroup");
            Assert.Equal("0", company.Scalar("select count(*) from mst_ledger_group where id = '" + group + "'"));
            Assert.Equal(predefined, company.Scalar("select count(*) from mst_ledger_group where company_id = @c and predefined = 1"));
        }
    }
}
