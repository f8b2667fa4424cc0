/*
 * Runs the GST provider jobs through the host under the company fixture, checking both the host's
 * replies and what the portal server or router recorded. The first test starts no portal and
 * checks the figures the host builds for the current month. The others save sales invoices and
 * start the outside services on a router before calling the host's data and report services.
 * Within a test the calls depend on their order: an OTP before upload and filing, an IRN or e-way
 * bill before its cancellation.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// More GST provider jobs through the running host against the GST stand-in: an e-invoice's IRN cancelled at the
    /// portal (once), an e-way bill cancelled, and a GSTIN checked for e-invoicing.
    /// </summary>
    [Collection("Company")]
    public class GspJob2Tests
    {
        private readonly CompanyFixture company;

        public GspJob2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void GST_return_data_of_the_month_dashboards_and_return_figures()
        {
            // CompanyGstin gives the company a state-27 GSTIN, and the buyer is in state 29, so
            // the sale is inter-state.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            JobDocuments.SalesInvoice(company, buyer);
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // The financial year starts in April. April or later belongs to this calendar year and
            // January to March to the year before, so February 2025 gives 2024.
            int fy = first.Month >= 4 ? first.Year : first.Year - 1;
            // The period runs from the first of this month to its last day, found as the first of
            // next month less one day.
            string period = "gstin=" + gstin + "&from_date=" + first.ToString("yyyy-MM-dd") + "&to_date=" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            company.CallOk("ABDataService", "GSPRegistration");

            // The GSTR-1 and GSTR-4 data checked before upload: the sale to the buyer, the month's turnover.
            JObject gstr1 = JObject.Parse(company.CallOk("ABDataService", "ValidateGSTR1Data?" + period + "&gt=1000000&cur_gt=250000&use_iff=false"));
            JToken sale = gstr1["b2b"].Single(p => (string)p["ctin"] == buyer)["inv"].Single();
            // The sale is expected at 11200 in value on 10000 taxable, which is 12% tax, and the
            // period is month then year.
            Assert.Equal(new object[] { first.ToString("MMyyyy"), 11200.0, 10000.0 }, new object[] { (string)gstr1["fp"], (double)sale["val"], (double)sale["itms"][0]["itm_det"]["txval"] });
            JObject gstr4 = JObject.Parse(company.CallOk("ABDataService", "ValidateGSTR4Data?" + period));
            Assert.Equal(first.ToString("MMyyyy"), (string)gstr4["fp"]);
            // The check is at least 10000 because other tests in this class save invoices in the
            // same company and month.
            Assert.True((double)gstr4["txos"]["itms"][0]["trnovr"] >= 10000);

            // The year's returns by month and by quarter, none filed yet.
            JArray months = JArray.Parse(company.CallOk("ABDataService", "GetGSTRDashboardMonthly?gstin=" + gstin + "&fy=" + fy));
            // The dashboard should show twelve months starting from April of the financial year,
            // each GSTR-1 still Pending.
            Assert.Equal(new object[] { 12, "Apr-" + fy, "Pending" }, new object[] { months.Count, (string)months[0]["period"], (string)months[0]["gstr1_status"] });
            // The quarterly dashboard should show four quarters for the same year.
            Assert.Equal(4, JArray.Parse(company.CallOk("ABDataService", "GetGSTRDashboardQuaterly?gstin=" + gstin + "&fy=" + fy)).Count);

            // The month's figures for the return, and the figures as filed kept.
            JObject figure = JObject.Parse(company.CallOk("ABDataService", "GetGSTRReturnFileFigure?gstn=" + gstin + "&year=" + first.Year + "&month=" + first.Month));
            // The figure is printed with the failure so a wrong total can be read.
            Assert.True((double)figure["output_taxable_register"] >= 10000 && (double)figure["output_igst"] >= 1200, figure.ToString());
            // The gstn field is added to the figure before it is saved back.
            figure["gstn"] = gstin;
            company.CallOk("ABDataService", "SaveGSTRReturnFileFigure", figure);
        }

        [Fact]
        public void GSTR3B_of_the_month_is_uploaded_and_filed_with_the_OTP_sent()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string period = "gst_no=" + gstin + "&from_date=" + first.ToString("yyyy-MM-dd") + "&to_date=" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The OTP is requested through the report service, then read from the router's
                // record for the GSTIN and user gstuser.
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + gstin);
                string otp = router.Gsp.Otps[gstin + "|gstuser"];
                JObject uploaded = company.Call("ABDataService", "UploadGSTR3B?" + period + "&otp=" + otp);
                CompanyFixture.Ok(uploaded);
                // The last RETSAVE request carries the saved GSTR-3B, whose outward taxable value
                // includes this month's sales.
                JObject saved = JObject.Parse(portal.Requests.Last(r => r.Query.Contains("action=RETSAVE")).Body);
                Assert.Equal(first.ToString("MMyyyy"), (string)saved["ret_period"]);
                Assert.True((double)saved["sup_details"]["osup_det"]["txval"] >= 10000, saved.ToString());
                JObject filed = company.Call("ABDataService", "FileGSTR3B?" + period + "&otp=" + otp);
                // Filing is expected to answer with an ARN in its message.
                Assert.Contains("ARN", (string)filed["Message"]);
            }
        }

        [Fact]
        public void EInvoice_IRN_and_EWay_bill_are_cancelled_at_the_portal()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            // The e-way credentials are registered for the company GSTIN as user|password before
            // any bill is made.
            router.Gsp.EWayUsers[gstin] = "ewbuser|secret";
            string[] invoice = JobDocuments.SalesInvoice(company, buyer);
            // The second invoice carries 840 km of road logistics, so it can get an e-way bill;
            // the first invoice has none.
            string[] shipped = JobDocuments.SalesInvoice(company, buyer, "", "", sale =>
            {
                sale.logistic.distance = 840; sale.logistic.vehicle_no = "MH12AB1234"; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = "Bengaluru";
            });
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                Assert.Equal((int)APIReturnCode.Success, (int)company.Call("ABDataService", "GSTNAllowedForEInvoice?user_gstin=" + gstin)["ReturnCode"]);

                // The buyer's registration as the portal has it; a GSTIN not registered is not found.
                router.TaxpayerSearch.Taxpayers[buyer] = JObject.Parse("{'lgnm':'Ravi Kumar','tradeNam':'Kumar Electricals','sts':'Active','rgdt':'01/07/2017','pradr':{'addr':{'bno':'12','st':'MG Road','loc':'Shivajinagar','city':'Bengaluru','pncd':'560001'}}}");
                // The portal's record is mapped into company fields. Trade name becomes the
                // company name and legal name the contact person, the state comes from the GSTIN,
                // and the address is joined from building, street and locality.
                JObject answer = company.Call("ABDataService", "SearchTaxPayer?gst_no=" + buyer);
                CompanyFixture.Ok(answer);
                JObject found = JObject.Parse((string)answer["JsonDataTableExtn"]);
                Assert.Equal(new[] { "Kumar Electricals", "Ravi Kumar", "29", "12, MG Road, Shivajinagar", "560001", "Active" },
                    new[] { (string)found["company_name"], (string)found["contact_person"], (string)found["state_code"], (string)found["address"], (string)found["pincode"], (string)found["status"] });
                // The returned state_id must point at this company's Karnataka row.
                Assert.Equal("Karnataka", company.Scalar("select name from mst_state where company_id = @c and id = '" + (string)found["state_id"] + "'"));
                // A freshly made GSTIN is not among the router's taxpayers.
                Assert.Contains("No records found", (string)company.Call("ABDataService", "SearchTaxPayer?gst_no=" + OutsideServices.NewGstin("29"))["Message"]);

                // bill_ids takes quoted ids, so the id is wrapped in single quotes and
                // URL-escaped. The reply is an array with one entry, whose Irn is kept.
                string irn = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"))).Single()["Irn"];
                string cancel = "GSPCancelEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'") + "&CancelReason=" + Uri.EscapeDataString("Wrong entry");
                company.CallOk("ABDataService", cancel);
                Assert.Equal("CNL", (string)router.Gsp.Irns[irn]["Status"]);
                // Cancelled already: the portal refuses it again.
                JObject again = company.Call("ABDataService", cancel);
                Assert.Contains("cancelled already", again.ToString());

                // The e-way bill is generated for the shipped invoice and then cancelled by bill
                // id; the portal must have seen a CANEWB call naming that number.
                string ewb = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + shipped[0] + "'")))[0]["eway_bill_no"];
                company.CallOk("ABDataService", "GSPCancelEWayBill?bill_ids=" + Uri.EscapeDataString("'" + shipped[0] + "'"));
                Assert.Contains(portal.Requests, r => r.Query.Contains("action=CANEWB") && r.Body.Contains(ewb));
            }
        }

        [Fact]
        public void EInvoice_of_an_invoice_that_has_its_EWay_bill_asks_for_no_second_one()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // RoadInvoice saves an invoice with 560 km of road transport.
            string invoice = JobDocuments.RoadInvoice(company, router, 560, "MH12CD5678", "Hubballi");
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                string ids = Uri.EscapeDataString("'" + invoice + "'");
                // The e-way bill is made first, so the later IRN finds one already on the invoice.
                string ewb = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEWayBill?bill_ids=" + ids))[0]["eway_bill_no"];
                JToken irn = JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + ids)).Single();
                // The IRN goes without e-way details; the invoice keeps the e-way bill it had.
                Assert.Null(JObject.Parse(portal.Requests.Single(r => r.Path == "/eicore/v1.03/Invoice").Body)["EwbDtls"]);
                Assert.Equal(new[] { "", ewb }, new[] { (string)irn["eway_bill_no"], company.Scalar("select eway_bill_no from tr_invoice where id = '" + invoice + "'") });
            }
        }
    }
}
