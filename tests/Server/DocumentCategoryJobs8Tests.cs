using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Document categories as a new user keeps them, through the running host on the company of the "Company" collection:
    /// the sales category registration seeds is listed, a new one is saved, offered in the sales report filter's list,
    /// used on a sales invoice and kept from deletion while used; an unused one is deleted.
    /// </summary>
    [Collection("Company")]
    public class DocumentCategoryJobs8Tests
    {
        private readonly CompanyFixture company;

        public DocumentCategoryJobs8Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private JArray List(string list_type) => JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=" + list_type + "&new_id=&master_type=SalesInvoice") ?? "[]");
        private JObject Delete(string id) => company.Call("ABDataService", "Delete_Document?master_type=SaleCategory&id=" + id + "&remark=test");

        [Fact]
        public void A_sales_category_is_listed_saved_used_on_an_invoice_and_deleted_only_when_unused()
        {
            string seeded = company.Scalar("select id from mst_document_category where company_id = @c and name = 'Default' and master_type = " + (int)AbMenuMaster.DOCUMENT_CATEGORY_SALES);
            Assert.Contains(List("DocumentCategory"), c => (string)c["ID"] == seeded);
            Assert.DoesNotContain(List("PURCHASE_DOCUMENT_CATEGORY"), c => (string)c["ID"] == seeded);

            string tag = Guid.NewGuid().ToString().Substring(0, 6), export = Guid.NewGuid().ToString(), scrap = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_DocumentCategory?master_type=SaleCategory&is_new_mode=true", new JObject { ["id"] = export, ["name"] = "Export " + tag });
            company.CallOk("ABDataService", "SaveUpdate_DocumentCategory?master_type=SaleCategory&is_new_mode=true", new JObject { ["id"] = scrap, ["name"] = "Scrap " + tag });
            // The sales reports' category filter offers this list (FABReportService.FilterControls.cs).
            Assert.Contains(List("SALES_DOCUMENT_CATEGORY"), c => (string)c["ID"] == export && (string)c["name"] == "Export " + tag);

            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), edit: s => s.category.id = export);
            Assert.Equal(export, (string)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + sale[0]))["category"]["id"]);
            Assert.Equal("Reference exist cannot be deleted", (string)Delete(export)["Message"]);

            Assert.Equal((int)APIReturnCode.SUCCESS, (int)Delete(scrap)["ReturnCode"]);
            Assert.DoesNotContain(List("SALES_DOCUMENT_CATEGORY"), c => (string)c["ID"] == scrap);
            Assert.Contains(List("SALES_DOCUMENT_CATEGORY"), c => (string)c["ID"] == export);
        }
    }
}
