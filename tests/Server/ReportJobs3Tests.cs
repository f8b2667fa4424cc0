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

        [Fact]
        public void Gulf_VAT_return_of_a_period_without_documents_is_a_return_of_zeros()
        {
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = "2019-01-01"; filter["period_to"]["value"] = "2019-01-31";
            string xml = company.CallOk("ABReportService", "GetVATReturn_MiddleEastJson", filter);
            Assert.Contains("<vatReturnPeriod>Jan 2019</vatReturnPeriod>", xml);
            Assert.Contains("<standardRateRecoverableVAT>0</standardRateRecoverableVAT>", xml);
            Assert.DoesNotMatch("Amount>-?[1-9]", xml);
        }

        [Fact]
        public void Bank_stock_statement_values_the_stock_and_lists_what_customers_and_vendors_are_owed()
        {
            string tag = Tag(), buyer = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + Digits(tag).Substring(4, 4) + "C"), item = Item(tag);
            Invoice("SalesInvoice", Party("Customer", "Bank buyer " + tag, buyer, "27"), buyer, item, 4, 1000, "Sales");
            JObject answer = company.Call("ABReportService", "GetStockStatementForBank?from_date=" + Today + "&to_date=" + Today + "&view_id=&action=SendEmail");
            CompanyFixture.Ok(answer);
            JToken stock = JArray.Parse((string)answer["JsonDataTable"]).Single(r => (string)r["item_name"] == "Scanner " + tag);
            Assert.Equal(6, (double)stock["closing_qty"]);
            Assert.Equal(4480, (double)JArray.Parse((string)answer["JsonDataTableExtn"]).Single(r => (string)r["Party"] == "Bank buyer " + tag)["outstanding_lc"]);
            Assert.Equal(6720, (double)JArray.Parse((string)answer["JsonDataTableExtn2"]).Single(r => (string)r["Party"] == "Supplier " + tag)["outstanding_lc"]);
            string pdf = new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
            Assert.Contains("Bank buyer " + tag, pdf);
        }

        [Fact]
        public void GSTR9_of_the_year_counts_a_sale_within_the_state_under_4B_and_its_purchase_credit_under_6B()
        {
            int fy = DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1;
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = fy + "-04-01"; filter["period_to"]["value"] = (fy + 1) + "-03-31";
            Func<double[]> figures = () =>
            {
                JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.gstr9_report, filter));
                JToken b2b = rows.Single(r => (string)r["seq"] == "4B"), inputs = rows.Single(r => (string)r["seq"] == "6B" && (string)r["data2"] == "Inputs");
                return new[] { (double)b2b["data2"], (double)b2b["data3"], (double)b2b["data4"], (double)inputs["data3"], (double)inputs["data4"] };
            };
            double[] before = figures();
            string tag = Tag(), buyer = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + Digits(tag).Substring(4, 4) + "C");
            Invoice("SalesInvoice", Party("Customer", "Annual buyer " + tag, buyer, "27"), buyer, Item(tag), 2, 1500, "Sales");
            double[] after = figures();
            Assert.Equal(new[] { 3000, 180, 180, 360, 360.0 }, after.Zip(before, (a, b) => Math.Round(a - b, 2)).ToArray());
        }

        [Fact]
        public void GST_portal_invoice_lists_give_a_registered_sale_and_its_purchase_under_B2B_only()
        {
            string tag = Tag(), buyer = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + Digits(tag).Substring(4, 4) + "C");
            string sale = Invoice("SalesInvoice", Party("Customer", "Portal buyer " + tag, buyer, "27"), buyer, Item(tag), 1, 2000, "Sales");
            Func<string, string, JArray> list = (op, section) => JArray.Parse(company.CallOk("ABDataService", op + "?invoice_type=" + section + "&from_date=" + Today + "&to_date=" + Today + "&gst_no=") ?? "[]");
            JToken row = list("GetGSTInterationSaleInvoiceList", "B2B").Single(r => (string)r["voucher_id"] == sale);
            Assert.Equal(new object[] { buyer, 2000.0, 240.0 }, new object[] { (string)row["gst_no"], (double)row["taxable"], (double)row["cgst"] + (double)row["sgst"] });
            Assert.DoesNotContain(list("GetGSTInterationSaleInvoiceList", "B2CS"), r => (string)r["voucher_id"] == sale);
            Assert.Contains(list("GetGSTInterationPurchaseInvoiceList", "B2B"), r => (string)r["party_name"] == "Supplier " + tag && (double)r["taxable"] == 6000);
        }

        [Fact]
        public void GSTR4_json_carries_a_purchase_from_a_registered_supplier_under_b2b()
        {
            string gstin = company.Scalar("select vat_gst_no from ent_company where id = @c"), tag = Tag();
            if (gstin.Length != 15)
            {
                gstin = Gstin("27", "AAPFU" + Digits(tag).Substring(0, 4) + "F");
                JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
                basic["vat_gst_no"] = gstin; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
                company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            }
            Item(tag);
            string supplier = Gstin("27", "AAAS" + (char)('A' + tag[1] % 26) + Digits(tag).Substring(4, 4) + "S");
            JObject json = JObject.Parse(company.CallOk("ABReportService", "GetGSTR4Json?gstin=" + gstin + "&from_date=" + Today + "&to_date=" + Today));
            JToken inv = json["b2b"].Single(b => (string)b["ctin"] == supplier)["inv"].Single();
            JToken item = inv["itms"].Single()["itm_det"];
            Assert.Equal(new object[] { 6720.0, "N", 6000.0, 360.0, 360.0, 0.0 },
                new object[] { (double)inv["val"], (string)inv["rchrg"], (double)item["txval"], (double)item["camt"], (double)item["samt"], (double)item["iamt"] });
        }

        [Fact]
        public void Voucher_lists_of_the_item_wise_registers_offer_the_sales_and_purchase_invoices()
        {
            string tag = Tag(), buyer = Gstin("27", "AAAC" + (char)('A' + tag[0] % 26) + Digits(tag).Substring(4, 4) + "C");
            string sale = Invoice("SalesInvoice", Party("Customer", "Register buyer " + tag, buyer, "27"), buyer, Item(tag), 1, 1000, "Sales");
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = Today; filter["period_to"]["value"] = Today;
            Assert.Contains(JArray.Parse(company.CallOk("ABReportService", "GetVoucerListForFilter?report_type=Sales_Item", filter)), r => (string)r["voucher_id"] == sale);
            Assert.Contains(JArray.Parse(company.CallOk("ABReportService", "GetVoucerListForFilter?report_type=Purchase_Item", filter)), r => (string)r["party_name"] == "Supplier " + tag);
        }

        private static readonly int DataNotFound = (int)APIReturnCode.DataNotFound;
    }
}
