/*
 * Exercises the GST and VAT reports and the pay slip of the shared test company through its report
 * service, one report per test. SaveB2BSale saves an item with its purchase, then a B2B sale of
 * two units at 5,000 to a new buyer of state code 29, and most tests read that sale back from a
 * report by its voucher id. Names carry a fresh GUID fragment and the VAT return test compares
 * totals before and after a sale, so documents other tests leave in the same company do not change
 * the expected values.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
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
        /// <summary>
        /// The company shared by every class of the "Company" collection; xUnit hands the same
        /// fixture to each test, so documents saved here stay visible to the other tests.
        /// </summary>
        private readonly CompanyFixture company;

        public ReportJobs2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Fixed when the class is first used, in the yyyy-MM-dd form the report filters and query
        /// strings below take.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>
        /// A taxed item bought and sold today to a registered buyer in Karnataka,
        /// the sale saved as the client saves a sale within the country (B2B); its id.
        /// </summary>
        private string SaveB2BSale(out string gstin, out string buyer)
        {
            // Eight upper-case hex characters of a fresh GUID, which keep the item and party names
            // of each call apart.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            gstin = JobDocuments.CompanyGstin(company);
            // A new GSTIN of state code 29, used both for the buyer party and as the GSTIN the
            // sale is billed to.
            buyer = OutsideServices.NewGstin("29");
            // The HSN is 8471 plus four digits made from the tag, each character's code modulo 10,
            // so 'A' (65) gives 5 and '3' (51) gives 1. The supplier's new GSTIN shares the
            // company's first two characters, its state code, and the purchase of five at 3,000 is
            // the 15,000 the audit-file test looks for.
            string item = JobDocuments.TaxedItem(company, "8471" + string.Concat(tag.Take(4).Select(c => (char)('0' + c % 10))), "Printer " + tag, Today, OutsideServices.NewGstin(gstin.Substring(0, 2)), 5, 3000);
            // Two at 5,000 make the 10,000 taxable value the tests assert; the 1,200 tax they
            // expect is 12 % of it.
            return JobDocuments.Invoice(company, "SalesInvoice", Today, JobDocuments.Party(company, "Customer", "Buyer " + tag, buyer, "29"), buyer, AbSalesGSTType.B2B, item, 2, 5000, "Sales");
        }

        [Fact]
        public void A_B2B_sale_is_a_local_B2B_invoice_on_the_GSTR1_dashboard_and_a_B2B_e_invoice()
        {
            // Only sale is initialised in this declaration; gstin and buyer are assigned through
            // the out parameters.
            string gstin, buyer, sale = SaveB2BSale(out gstin, out buyer);

            // A default AbIReportFilter serialised field by field; only the fields switched on in
            // the loop get a value.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // Each entry is a field name and its value joined by '|' and split apart in the loop:
            // today's period and the company's own GSTIN.
            foreach (var f in new[] { "period_from|" + Today, "period_to|" + Today, "gstin|" + gstin })
            {
                filter[f.Split('|')[0]]["applicable"] = true; filter[f.Split('|')[0]]["value"] = f.Split('|')[1];
            }
            // The report type is sent as the enum's integer value. Rows typed "Total" are skipped,
            // so Single must find exactly one row of the sale and fails on none or several.
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_GSTR1_Dashboard, filter))
                .Single(x => (string)x["voucher_id"] == sale && (string)x["Type"] != "Total");
            Assert.Equal(new object[] { "B2B Invoice", buyer, 10000.0, 1200.0 }, new object[] { (string)row["Type"], (string)row["gst_no"], (double)row["taxable"], (double)row["tax_amount"] });

            // The voucher id is sent in single quotes and URL-escaped; the answer must hold
            // exactly one e-invoice, whose supply type, buyer GSTIN and document type are checked.
            JToken einvoice = JArray.Parse(company.CallOk("ABReportService", "DownloadEInvoiceJson?voucher_ids=" + Uri.EscapeDataString("'" + sale + "'"))).Single();
            Assert.Equal(new[] { "B2B", buyer, "INV" }, new[] { (string)einvoice["TranDtls"]["SupTyp"], (string)einvoice["BuyerDtls"]["Gstin"], (string)einvoice["DocDtls"]["Typ"] });
        }

        [Fact]
        public void GSTR1_annexure_zoom_of_section_3B_lists_a_B2B_sale_with_its_buyer_and_tax()
        {
            string gstin, buyer, sale = SaveB2BSale(out gstin, out buyer);
            JObject filter = JObject.FromObject(new AbIReportFilter());
            foreach (var f in new[] { "period_from|" + Today, "period_to|" + Today, "gstin|" + gstin })
            {
                filter[f.Split('|')[0]]["applicable"] = true; filter[f.Split('|')[0]]["value"] = f.Split('|')[1];
            }
            // The annexure report, filtered as the dashboard is; the sale must give exactly one
            // row, with no Total row to skip.
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Report_GST_R1_Annex1_3B, filter))
                .Single(x => (string)x["voucher_id"] == sale);
            // The whole 1,200 is expected as integrated tax, since the buyer's state, code 29, is
            // not the company's.
            Assert.Equal(new object[] { buyer, "Invoice", 10000.0, 1200.0 }, new object[] { (string)row["party_gst"], (string)row["document_type"], (double)row["taxable"], (double)row["igst_tax_amount"] });
        }

        [Fact]
        public void Pay_slip_of_a_processed_month_holds_the_employee_and_the_payroll()
        {
            // Employee code from the clock, "P" and eight digits; the phone is "97" and those
            // digits, so 14:05:09.37 gives code P14050937 and phone 9714050937.
            string code = "P" + DateTime.Now.ToString("HHmmssff");
            string rows = new JArray(new JObject
            {
                ["name"] = "Employee " + code, ["code"] = code, ["joining_date"] = "01/11/2026", ["current_phone"] = "97" + code.Substring(1).PadLeft(8, '0'),
                ["sal_ctc"] = "30000", ["sal_in_hand"] = "27000", ["sal_misc1"] = "20000", ["sal_misc2"] = "10000",
            }).ToString(Formatting.None);
            // The master rows go as one JSON string inside a JValue; the test requires IDValue "1"
            // for this one-row import.
            Assert.Equal("1", (string)company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows))["IDValue"]);
            // The new employee's id is looked up by its code in the short list; Single fails if
            // the code matches no row or several.
            string emp = (string)JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Employee&new_id=&master_type=Employee")).Single(e => (string)e["code"] == code)["ID"];
            // Payroll of December 2026: net payable 26,500 is the in-hand 27,000 less the 500 TDS,
            // and the slip must report these same figures.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=12&for_year=2026", new JArray(new JObject
            {
                ["emp_id"] = emp, ["paid_days"] = 30, ["ctc"] = 30000, ["in_hand"] = 27000, ["misc1"] = 18000, ["misc2"] = 9000, ["tds"] = 500, ["net_payable"] = 26500,
            }));

            // The slip is asked for without email; the body names the month, year and employee,
            // and exactly one slip must come back.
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
            // Reads one amount of today's return: the answer is searched as text for the first
            // <node>value</node>, parsed with the invariant culture, and a node that is absent
            // counts as 0.
            Func<string, double> standard = node =>
            {
                JObject filter = JObject.FromObject(new AbIReportFilter());
                filter["period_from"]["value"] = Today; filter["period_to"]["value"] = Today;
                string xml = company.CallOk("ABReportService", "GetVATReturn_MiddleEastJson", filter);
                var found = System.Text.RegularExpressions.Regex.Match(xml, "<" + node + ">([^<]*)</" + node + ">");
                return found.Success ? double.Parse(found.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            };
            // Return nodes are named after the state with spaces removed, so code 29, Karnataka,
            // gives KarnatakaAmount and KarnatakaVATA.
            string state = company.Scalar("select replace(name, ' ', '') from mst_state where company_id = @c and code_no = '29' limit 1");
            SaveB2BSale(out gstin, out buyer);
            // Totals are taken after one sale and read again after a second, so only the second
            // sale's 10,000 and 1,200 are counted, whatever else was saved for that state today.
            double amount = standard(state + "Amount"), vat = standard(state + "VATA");
            SaveB2BSale(out gstin, out buyer);
            Assert.Equal(new[] { amount + 10000, vat + 1200 }, new[] { standard(state + "Amount"), standard(state + "VATA") });
        }

        [Fact]
        public void FTA_audit_file_lists_the_supply_and_purchase_lines_and_balanced_postings()
        {
            string gstin, buyer, sale = SaveB2BSale(out gstin, out buyer);
            // Today's audit file parsed as XML; a supply line is matched by TransactionID, which
            // holds the sale's id.
            var xml = System.Xml.Linq.XDocument.Parse(company.CallOk("ABReportService", "DownloadFTAVATAuditFile?from_date=" + Today + "&to_date=" + Today));
            var supply = xml.Root.Element("SuppData").Elements("Detail").Single(x => (string)x.Element("TransactionID") == sale);
            Assert.Equal(new object[] { buyer, 10000.0, 1200.0 }, new object[] { (string)supply.Element("CustomerTRN"), (double)supply.Element("SupplyValueAED"), (double)supply.Element("VATValueAED") });
            // The item's purchase, five at 3,000, is 15,000 with 1,800 VAT; Contains accepts any
            // purchase line with those values, since each SaveB2BSale call adds one alike.
            Assert.Contains(xml.Root.Element("PurcData").Elements("Detail"), x => (double)x.Element("PurchaseValueAED") == 15000 && (double)x.Element("VATValueAED") == 1800);
            // Total debit and total credit must agree to two decimal places.
            Assert.Equal((double)xml.Root.Element("TotalDebit"), (double)xml.Root.Element("TotalCredit"), 2);
        }
    }
}
