using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Taxes, prints and returns of the registered company (in Maharashtra) left open by
    /// ReportJobsTests and ReportJobs2Tests: sales within and across the state, document prints
    /// of a new company, and the remaining returns and reports its menus reach.
    /// </summary>
    [Collection("Company")]
    public class ReportJobs3Tests
    {
        private readonly CompanyFixture company;

        public ReportJobs3Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        private string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        private static string Digits(string tag)
        {
            return string.Concat(tag.Select(c => (char)('0' + c % 10)));
        }

        /// <summary>A taxed (12 %) item of an HSN of its own, ten of them bought from a supplier of the state; its id.</summary>
        private string Item(string tag)
        {
            string hsn = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString();
            var classification = new AbIGSTClassification { id = hsn, name = "8471" + Digits(tag).Substring(0, 4) };
            classification.tax_detail.Add(new AbIGSTClassificationDetail { effective_from = "2024-04-01", tax_code = new AbIIDValue { id = Tax } });
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", Body(classification));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", Body(new AbIItemMaster { id = item, name = "Scanner " + tag, stock_unit_id = Unit, gst_classification_id = hsn,
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") }));
            string supplier = Gstin("27", "AAAS" + (char)('A' + tag[1] % 26) + Digits(tag).Substring(4, 4) + "S");
            Invoice("PurchaseInvoice", Party("Vendor", "Supplier " + tag, supplier, "27"), supplier, item, 10, 600, "Purchase");
            return item;
        }

        private string Tax { get { return company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1"); } }

        private string Unit { get { return company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"); } }

        private string Party(string master_type, string name, string gstin, string state)
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + master_type + "&is_new_mode=true", Body(new AbIPartyMaster { id = id, name = name, gst = gstin, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "2 Lake Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '" + state + "' limit 1") } }));
            return id;
        }

        private string Invoice(string vtype, string party, string gstin, string item, double qty, double rate, string ledger)
        {
            double taxable = qty * rate;
            var doc = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = Today, party_gst_no = gstin, gst_type = (int)(gstin == "" ? AbSalesGSTType.B2C : AbSalesGSTType.B2B) };
            doc.party.id = party;
            doc.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            doc.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c limit 1");
            doc.document_billing_charges.taxable_total = taxable; doc.document_billing_charges.tax_amount_total = taxable * 0.12;
            doc.document_billing_charges.bill_value = doc.document_billing_charges.bill_amount = taxable * 1.12;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = qty, rate = rate, amount = taxable, taxable = taxable };
            detail.item.id = item; detail.unit.id = Unit; detail.tax.id = Tax; detail.warehouse.id = doc.warehouse.id;
            detail.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "' limit 1");
            doc.item_detail.Add(detail);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", Body(doc));
            return doc.id;
        }

        private static JObject Body(object data)
        {
            return JObject.FromObject(data, new JsonSerializer { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
        }

        private static string Gstin(string state, string pan)
        {
            return state + pan + "1Z" + GspStandIn.CheckChar(state + pan + "1Z");
        }

        /// <summary>The central, state and integrated tax of a saved invoice's line, as Display_Invoice gives it.</summary>
        private double[] LineTaxes(string vtype, string id)
        {
            JObject doc = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=" + vtype + "&id=" + id));
            JToken line = doc["item_detail"][0];
            return new[] { (double)line["cgst_tax_amount"], (double)line["sgst_tax_amount"], (double)line["igst_tax_amount"] };
        }

        [Fact]
        public void A_sale_within_the_company_state_takes_central_and_state_tax_and_one_to_another_state_integrated_tax()
        {
            string tag = Tag(), digits = Digits(tag), item = Item(tag);
            string local = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + digits.Substring(4, 4) + "C"), away = Gstin("29", "AAAC" + (char)('A' + tag[1] % 26) + digits.Substring(4, 4) + "C");
            string within = Invoice("SalesInvoice", Party("Customer", "Pune buyer " + tag, local, "27"), local, item, 1, 1000, "Sales");
            string across = Invoice("SalesInvoice", Party("Customer", "Bengaluru buyer " + tag, away, "29"), away, item, 1, 1000, "Sales");
            Assert.Equal(new[] { 60.0, 60.0, 0 }, LineTaxes("SalesInvoice", within));
            Assert.Equal(new[] { 0, 0, 120.0 }, LineTaxes("SalesInvoice", across));
        }

        [Fact]
        public void A_new_company_prints_a_sales_invoice_in_the_default_format_of_its_document_type()
        {
            string tag = Tag(), buyer = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + Digits(tag).Substring(4, 4) + "C");
            string sale = Invoice("SalesInvoice", Party("Customer", "Nashik buyer " + tag, buyer, "27"), buyer, Item(tag), 2, 1500, "Sales");
            JObject answer = company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + sale + "&format_id=&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false");
            CompanyFixture.Ok(answer);
            string pdf = new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Nashik buyer " + tag, pdf);
            Assert.Equal(DataNotFound, (int)company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + sale + "&format_id=" + Guid.NewGuid() + "&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false")["ReturnCode"]);
        }

        private static readonly int DataNotFound = (int)APIReturnCode.DataNotFound;
    }
}
