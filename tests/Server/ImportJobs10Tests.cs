using System;
using System.IO;
using System.IO.Compression;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Import formats, imported parties' cities and the other import-side jobs (a company's queries traced), through the running host.</summary>
    [Collection("Company")]
    public class ImportJobs10Tests
    {
        private readonly CompanyFixture company;

        public ImportJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string FirstRow(string base64)
        {
            using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(base64))))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                return sheet.ReadToEnd();
        }

        [Fact]
        public void The_supplier_item_and_ledger_import_formats_are_handed_out()
        {
            Assert.Contains("<t>billing_city</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Vendor&format=")).ToString()));
            Assert.Contains("<t>stock_unit</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Item&format=")).ToString()));
            Assert.Contains("<t>LedgerName</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Ledger&format=")).ToString()));
        }

        [Fact]
        public void Customers_imported_with_billing_cities_are_stored_with_the_city_masters_of_those_names()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var rows = new JArray();
            foreach (string city in new[] { "Nashik", "Pune", "Nashik" })
                rows.Add(new JObject { ["name"] = "City " + tag + " " + rows.Count, ["billing_city"] = city, ["billing_state"] = "Maharashtra", ["billing_country"] = "IN" });

            JObject answer = company.Call("ABImportService", "Import_Master?master_type=Customer&format=", new JValue(rows.ToString()));
            Assert.Equal("Customer Import Result: Success 3", (string)answer["Message"]);
            foreach (int i in new[] { 0, 1, 2 })
                Assert.Equal((string)rows[i]["billing_city"], company.Scalar("select c.name from mst_party p join mst_city c on c.id = p.billing_city_id " +
                    " join mst_state s on s.id = c.state_id and s.name = 'Maharashtra' where p.company_id = @c and p.name = 'City " + tag + " " + i + "'"));
        }

        [Fact]
        public void Queries_of_a_traced_company_are_shown()
        {
            string code = company.Scalar("select code from ent_company where id = @c"), name = "Traced prospect " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.Equal((int)APIReturnCode.Success, (int)company.Call("GenericService", "StartQueryTracing?company_code=" + code)["ReturnCode"]);
            try
            {
                company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = name });
                JObject shown = company.Call("GenericService", "ShowQueryTracing?company_code=" + code);
                Assert.Equal((int)APIReturnCode.Success, (int)shown["ReturnCode"]);
                Assert.Contains(name, (string)shown["Message"]);
            }
            finally
            {
                company.Call("GenericService", "StopQueryTracing?company_code=" + code);
            }
        }
    }

    /// <summary>A company split at a date, in a company of its own (the split moves the company's documents away).</summary>
    public class ImportJobs10SplitTests : IClassFixture<CompanyFixture>
    {
        private readonly CompanyFixture company;

        public ImportJobs10SplitTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_split_moves_an_edited_invoice_of_the_period_with_its_lines()
        {
            string[] invoice = Tests.Integration.JobDocuments.SalesInvoice(company, "");
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice[0]));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=false", shown);

            JObject answer = null;
            for (int attempt = 0; attempt < 4 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
                answer = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=" + DateTime.Today.ToString("yyyy-MM-dd"));
            CompanyFixture.Ok(answer);
            string split = company.Scalar("select company_id from tr_invoice where id = '" + invoice[0] + "'");
            Assert.NotEqual(company.CompanyId, split);
            Assert.Equal(split, company.Scalar("select group_concat(distinct company_id) from tr_invoice_detail where vid = '" + invoice[0] + "'"));
        }
    }
}
