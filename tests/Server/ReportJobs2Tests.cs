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
    /// Reports and documents of the registered company left open by ReportJobsTests: the GST type
    /// of a sales invoice as the GSTR-1 dashboard and the e-invoice read it.
    /// </summary>
    [Collection("Company")]
    public class ReportJobs2Tests
    {
        private readonly CompanyFixture company;

        public ReportJobs2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>The company's GSTIN (set in its basic setup when it has none).</summary>
        private string CompanyGstin(string digits)
        {
            string gstin = company.Scalar("select vat_gst_no from ent_company where id = @c");
            if (gstin.Length == 15) return gstin;
            gstin = Gstin("27", "AAPFU" + digits.Substring(0, 4) + "F");
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["vat_gst_no"] = gstin; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            return gstin;
        }

        /// <summary>
        /// A taxed item bought and sold today to a registered buyer in Karnataka,
        /// the sale saved as the client saves a sale within the country (B2B); its id.
        /// </summary>
        private string SaveB2BSale(out string gstin, out string buyer)
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string digits = string.Concat(tag.Select(c => (char)('0' + c % 10)));
            gstin = CompanyGstin(digits);
            string state = gstin.Substring(0, 2);
            buyer = Gstin("29", "AAAC" + (char)('A' + tag[0] % 26) + digits.Substring(4, 4) + "C");
            string tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            string hsn = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString();
            var classification = new AbIGSTClassification { id = hsn, name = "8471" + digits.Substring(0, 4) };
            classification.tax_detail.Add(new AbIGSTClassificationDetail { effective_from = "2024-04-01", tax_code = new AbIIDValue { id = tax } });
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", Body(classification));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", Body(new AbIItemMaster { id = item, name = "Printer " + tag, stock_unit_id = unit, gst_classification_id = hsn,
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") }));
            string supplier = Gstin(state, "AAAS" + (char)('A' + tag[1] % 26) + digits.Substring(4, 4) + "S");
            Invoice("PurchaseInvoice", Party("Vendor", "Supplier " + tag, supplier, state), supplier, item, unit, tax, 5, 3000, "Purchase");
            return Invoice("SalesInvoice", Party("Customer", "Buyer " + tag, buyer, "29"), buyer, item, unit, tax, 2, 5000, "Sales");
        }

        private string Party(string master_type, string name, string gstin, string state)
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + master_type + "&is_new_mode=true", Body(new AbIPartyMaster { id = id, name = name, gst = gstin, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "2 Lake Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '" + state + "' limit 1") } }));
            return id;
        }

        private string Invoice(string vtype, string party, string gstin, string item, string unit, string tax, double qty, double rate, string ledger)
        {
            double taxable = qty * rate;
            var doc = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = Today, party_gst_no = gstin, gst_type = (int)AbSalesGSTType.B2B };
            doc.party.id = party;
            doc.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            doc.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c limit 1");
            doc.document_billing_charges.taxable_total = taxable; doc.document_billing_charges.tax_amount_total = taxable * 0.12;
            doc.document_billing_charges.bill_value = doc.document_billing_charges.bill_amount = taxable * 1.12;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = qty, rate = rate, amount = taxable, taxable = taxable };
            detail.item.id = item; detail.unit.id = unit; detail.tax.id = tax; detail.warehouse.id = doc.warehouse.id;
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

        [Fact]
        public void A_B2B_sale_is_a_local_B2B_invoice_on_the_GSTR1_dashboard_and_a_B2B_e_invoice()
        {
            string gstin, buyer, sale = SaveB2BSale(out gstin, out buyer);

            JObject filter = JObject.FromObject(new AbIReportFilter());
            foreach (var f in new[] { "period_from|" + Today, "period_to|" + Today, "gstin|" + gstin })
            {
                filter[f.Split('|')[0]]["applicable"] = true; filter[f.Split('|')[0]]["value"] = f.Split('|')[1];
            }
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_GSTR1_Dashboard, filter))
                .Single(x => (string)x["voucher_id"] == sale && (string)x["Type"] != "Total");
            Assert.Equal(new object[] { "B2B Invoice", buyer, 10000.0, 1200.0 }, new object[] { (string)row["Type"], (string)row["gst_no"], (double)row["taxable"], (double)row["tax_amount"] });

            JToken einvoice = JArray.Parse(company.CallOk("ABReportService", "DownloadEInvoiceJson?voucher_ids=" + Uri.EscapeDataString("'" + sale + "'"))).Single();
            Assert.Equal(new[] { "B2B", buyer, "INV" }, new[] { (string)einvoice["TranDtls"]["SupTyp"], (string)einvoice["BuyerDtls"]["Gstin"], (string)einvoice["DocDtls"]["Typ"] });
        }

        [Fact]
        public void Pay_slip_of_a_processed_month_holds_the_employee_and_the_payroll()
        {
            string code = "P" + DateTime.Now.ToString("HHmmssff");
            string rows = new JArray(new JObject
            {
                ["name"] = "Employee " + code, ["code"] = code, ["joining_date"] = "01/11/2026", ["current_phone"] = "97" + code.Substring(1).PadLeft(8, '0'),
                ["sal_ctc"] = "30000", ["sal_in_hand"] = "27000", ["sal_misc1"] = "20000", ["sal_misc2"] = "10000",
            }).ToString(Formatting.None);
            Assert.Equal("1", (string)company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows))["IDValue"]);
            string emp = (string)JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Employee&new_id=&master_type=Employee")).Single(e => (string)e["code"] == code)["ID"];
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=12&for_year=2026", new JArray(new JObject
            {
                ["emp_id"] = emp, ["paid_days"] = 30, ["ctc"] = 30000, ["in_hand"] = 27000, ["misc1"] = 18000, ["misc2"] = 9000, ["tds"] = 500, ["net_payable"] = 26500,
            }));

            JToken slip = JArray.Parse(company.CallOk("ABReportService", "GeneratePaySlip?view_id=&action=" + PrintOption.NoEmail,
                new JObject { ["month"] = 12, ["year"] = 2026, ["employees_ids"] = emp })).Single();
            Assert.Equal(new object[] { "Employee " + code, code, 12, 2026, 30000.0, 500.0, 26500.0 }, new object[] { (string)slip["name"], (string)slip["employee_code"],
                (int)slip["tr_month"], (int)slip["tr_year"], (double)slip["ctc"], (double)slip["tds_deduction"], (double)slip["net_payable"] });

            // Without the filter the slip is refused.
            Assert.Equal((int)APIReturnCode.InvalidInputData, (int)company.Call("ABReportService", "GeneratePaySlip?view_id=&action=" + PrintOption.NoEmail)["ReturnCode"]);
        }

        [Fact]
        public void Gulf_VAT_return_counts_a_standard_rated_sale_under_its_state_of_supply()
        {
            string gstin, buyer;
            Func<string, double> standard = node =>
            {
                JObject filter = JObject.FromObject(new AbIReportFilter());
                filter["period_from"]["value"] = Today; filter["period_to"]["value"] = Today;
                string xml = company.CallOk("ABReportService", "GetVATReturn_MiddleEastJson", filter);
                var found = System.Text.RegularExpressions.Regex.Match(xml, "<" + node + ">([^<]*)</" + node + ">");
                return found.Success ? double.Parse(found.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            };
            string state = company.Scalar("select replace(name, ' ', '') from mst_state where company_id = @c and code_no = '29' limit 1");
            SaveB2BSale(out gstin, out buyer);
            double amount = standard(state + "Amount"), vat = standard(state + "VATA");
            SaveB2BSale(out gstin, out buyer);
            Assert.Equal(new[] { amount + 10000, vat + 1200 }, new[] { standard(state + "Amount"), standard(state + "VATA") });
        }

        [Fact]
        public void FTA_audit_file_lists_the_supply_and_purchase_lines_and_balanced_postings()
        {
            string gstin, buyer, sale = SaveB2BSale(out gstin, out buyer);
            var xml = System.Xml.Linq.XDocument.Parse(company.CallOk("ABReportService", "DownloadFTAVATAuditFile?from_date=" + Today + "&to_date=" + Today));
            var supply = xml.Root.Element("SuppData").Elements("Detail").Single(x => (string)x.Element("TransactionID") == sale);
            Assert.Equal(new object[] { buyer, 10000.0, 1200.0 }, new object[] { (string)supply.Element("CustomerTRN"), (double)supply.Element("SupplyValueAED"), (double)supply.Element("VATValueAED") });
            Assert.Contains(xml.Root.Element("PurcData").Elements("Detail"), x => (double)x.Element("PurchaseValueAED") == 15000 && (double)x.Element("VATValueAED") == 1800);
            Assert.Equal((double)xml.Root.Element("TotalDebit"), (double)xml.Root.Element("TotalCredit"), 2);
        }
    }
}
