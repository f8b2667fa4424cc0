using System;
using System.Linq;
using System.Text.RegularExpressions;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The widgets and key figures of a new user's default dashboard, through the host.
    /// </summary>
    [Collection("Company")]
    public class DashboardJobs6Tests
    {
        private readonly CompanyFixture company;

        public DashboardJobs6Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void The_bills_widget_counts_a_new_sales_invoice_in_its_month()
        {
            Func<JToken> month = () => JArray.Parse((string)JObject.Parse(company.CallOk("ABDataService", "GetDashboardWidgetDataNew?widget_type=" + AbDashboardWidgetType.ReportBills,
                new JObject { ["Refresh"] = true }))["Data"]).SingleOrDefault(r => (string)r["month"] == DateTime.Today.ToString("yyyy-MM")) ?? new JObject { ["bills"] = 0, ["amount"] = 0 };
            JToken before = month();
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            JToken after = month();
            Assert.Equal(new[] { 1.0, 11200.0 }, new[] { (double)after["bills"] - (double)before["bills"], Math.Round((double)after["amount"] - (double)before["amount"], 2) });
        }

        [Fact]
        public void The_HR_cost_figures_add_an_employee_s_CTC_to_the_salaried_or_the_wage_earners()
        {
            AbDashboardKeyFigures[] figures = { AbDashboardKeyFigures.CurrentManPowerCost, AbDashboardKeyFigures.CurrentManPowerSalary, AbDashboardKeyFigures.CurrentManPowerWages };
            string list = Uri.EscapeDataString("[" + string.Join(",", figures.Select(f => (int)f)) + "]");
            Func<double[]> read = () => JArray.Parse(company.CallOk("ABDataService", "GetDashboardKeyFiguresDataList?type_list=" + list, new JObject { ["Refresh"] = true })).Select(f =>
            {
                Match m = Regex.Match((string)f["Value"], @"^(-?[\d.]+)\s*(K|L|Cr|M|B)?$");
                return double.Parse(m.Groups[1].Value) * new[] { 1.0, 1e3, 1e5, 1e7, 1e6, 1e9 }[Array.IndexOf(new[] { "", "K", "L", "Cr", "M", "B" }, m.Groups[2].Value)];
            }).ToArray();
            double[] before = read();
            string code = "D" + DateTime.Now.ToString("HHmmssff");
            string rows = new JArray(
                new JObject { ["name"] = "Salaried " + code, ["code"] = code + "S", ["joining_date"] = "01/11/2026", ["salary_wages"] = "0", ["sal_ctc"] = "700000" },
                new JObject { ["name"] = "Wage earner " + code, ["code"] = code + "W", ["joining_date"] = "01/11/2026", ["salary_wages"] = "1", ["sal_ctc"] = "300000" }).ToString(Newtonsoft.Json.Formatting.None);
            JObject answer = company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows));
            Assert.True((string)answer["IDValue"] == "2", answer.ToString());
            double[] after = read();
            Assert.All(new[] { 1000000.0, 700000.0, 300000.0 }.Select((d, i) => after[i] - before[i] - d), diff => Assert.InRange(diff, -1000, 1000));
        }
    }
}
