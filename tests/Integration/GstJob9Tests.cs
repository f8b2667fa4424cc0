/*
 * Checks the host's GST, e-invoice, e-way bill, Gulf VAT and TDS jobs on documents each test makes
 * for itself in the shared company. A test sets a new company GSTIN and makes parties, items and
 * vouchers through JobDocuments or the helpers here. It then reads the GSTR-1, GSTR-2, GSTR-3B,
 * GSTR-9 or VAT reports, or starts a portal or TDS server on a router and checks what the host
 * sent it. Most documents are dated by Day within First's month, so periods built from First cover
 * them. Where other documents fall in that month, tests compare figures before and after their own
 * document.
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
    /// GST portal jobs on a new user's own documents, through the running host against the GST stand-in: a sale
    /// within the state (central and state tax) and a credit note to the same buyer, in the month before this one.
    /// </summary>
    [Collection("Company")]
    public class GstJob9Tests
    {
        /// <summary>
        /// The fixture comes from the "Company" test collection, so the company is shared with that
        /// collection's other classes. That is why the tests here use new GSTINs, tagged names and
        /// before/after differences.
        /// </summary>
        private readonly CompanyFixture company;

        public GstJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>The first day of the month the documents are dated in: the one before this (this one in April, the year's first).</summary>
        private static readonly DateTime First = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(DateTime.Today.Month == 4 ? 0 : -1);

        /// <summary>The n-th day after First, or today if that is later than today.</summary>
        private static DateTime Day(int n)
        {
            // The clamp keeps documents from being dated after today. In April on the 5th, First
            // is the 1st and Day(9) adds min(9, 4) days, giving the 5th rather than the 10th. In
            // other months at least 28 days lie between First and today, so for the n used here
            // Day(n) is First plus n.
            return First.AddDays(Math.Min(n, (DateTime.Today - First).Days));
        }

        /// <summary>Three shirts (an HSN of their own, 12 %) sold at 2500 to a buyer in Maharashtra, as the company is, and one of them credited; the ids.</summary>
        private string[] SaleAndCreditNote(string buyer, string hsn = "620520")
        {
            // The buyer is in state 27, like the company GSTINs the callers set, so the sale is
            // within the state and splits into central and state tax. Characters 2 to 6 of the
            // buyer's GSTIN tag the party and item names.
            string party = JobDocuments.Party(company, "Customer", "Meera Textiles " + buyer.Substring(2, 5), buyer, "27");
            string item = JobDocuments.TaxedItem(company, hsn, "Shirt " + buyer.Substring(2, 5), First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("24"), 10, 1500);
            // The sale of 3 at 2500 is 7500 taxable, with 450 central and 450 state tax. The note
            // is 1 at 2500, three days later and still in First's month. The array holds the
            // sale's id first and the note's second.
            return new[] { JobDocuments.Invoice(company, "SalesInvoice", Day(9).ToString("yyyy-MM-dd"), party, buyer, AbSalesGSTType.B2B, item, 3, 2500, "Sales"),
                JobDocuments.Invoice(company, "CreditNote", Day(12).ToString("yyyy-MM-dd"), party, buyer, AbSalesGSTType.B2B, item, 1, 2500, "Sales") };
        }

        [Fact]
        public void GSTR1_with_a_credit_note_of_an_earlier_month_is_checked_without_errors_saved_and_filed()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("27");
            // A six-digit HSN: 62 followed by the buyer's hash modulo 10000 padded by D4, so 7
            // becomes 0007. The HSN row this test reads can then be found by a code of its own
            // rather than the shared 620520.
            string hsn_code = "62" + (Math.Abs(buyer.GetHashCode()) % 10000).ToString("D4");
            SaleAndCreditNote(buyer, hsn_code);
            // One query prefix serves the check, the upload and the filing, so all three see the
            // same GSTIN, month and turnover figures.
            string period = "gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") + "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000";
            // Checked before upload: no error rows (the HSN summary's rows are the HSN table's, with no total row among them).
            JObject check = company.Call("ABDataService", "ValidateGSTR1Data?" + period + "&use_iff=false");
            CompanyFixture.Ok(check);
            // JsonDataTableExtn holds the check's error rows. A JSON null means there are none;
            // otherwise its text becomes the failure message.
            Assert.True(check["JsonDataTableExtn"].Type == JTokenType.Null, (string)check["JsonDataTableExtn"]);
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + gstin);
                string otp = router.Gsp.Otps[gstin + "|gstuser"];
                company.CallOk("ABReportService", "UploadGSTR1?" + period + "&otp=" + otp + "&use_iff=false");
                // Single: the upload must send exactly one save request to the server.
                JObject saved = JObject.Parse(portal.Requests.Single(r => r.Query.Contains("action=RETSAVE")).Body);
                // The buyer's b2b group must hold one invoice with one item, whose item details
                // are read.
                JToken sale = saved["b2b"].Single(p => (string)p["ctin"] == buyer)["inv"].Single()["itms"].Single()["itm_det"];
                // The cdnr group for the same buyer must hold exactly one note.
                JToken note = saved["cdnr"].Single(p => (string)p["ctin"] == buyer)["nt"].Single();
                JToken hsn = saved["hsn"]["data"].Single(h => (string)h["hsn_sc"] == hsn_code);
                // The save must show the month as MMyyyy, the sale at 7500 with 450 and 450 tax,
                // and the note as type C. The note's value is 2800, that is 2500 plus 150 and 150,
                // with central tax 150. The HSN row holds qty 2 and taxable 5000: the three shirts
                // less the one credited, 7500 − 2500.
                Assert.Equal(new object[] { First.ToString("MMyyyy"), 7500.0, 450.0, 450.0, "C", 2800.0, 150.0, 2.0, 5000.0 },
                    new object[] { (string)saved["fp"], (double)sale["txval"], (double)sale["camt"], (double)sale["samt"], (string)note["ntty"], (double)note["val"],
                        (double)note["itms"].Single()["itm_det"]["camt"], (double)hsn["qty"], (double)hsn["txval"] });

                JObject filed = company.Call("ABDataService", "SubmitAndFileGSTR1?" + period + "&otp=" + otp);
                // The filing message must name the period and an ARN made of AA27 and the same
                // MMyyyy, where 27 is the GSTIN's state.
                Assert.StartsWith("GSTR1 filed for " + First.ToString("MMyyyy") + ", ARN AA27" + First.ToString("MMyyyy"), (string)filed["Message"]);
            }
        }

        [Fact]
        public void GSTR1_B2CS_of_a_state_is_the_sales_to_unregistered_buyers_less_their_credit_notes()
        {
            // A six-character tag from a new GUID keeps party and item names apart from other
            // runs.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Four sweaters to a walk-in buyer in Bihar (inter-state, below the B2C large limit), one credited.
            string party = JobDocuments.Party(company, "Customer", "Walk-in Patna " + tag, "", "10", "800001");
            string item = JobDocuments.TaxedItem(company, "611020", "Sweater " + tag, First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 10, 1500);
            // Four sweaters at 2500 make 10000 taxable; the credit note of one at 2500 on Day(12)
            // takes 2500 back off.
            JobDocuments.Invoice(company, "SalesInvoice", Day(9).ToString("yyyy-MM-dd"), party, "", AbSalesGSTType.B2C, item, 4, 2500, "Sales");
            JobDocuments.Invoice(company, "CreditNote", Day(12).ToString("yyyy-MM-dd"), party, "", AbSalesGSTType.B2C, item, 1, 2500, "Sales");
            JObject json = JObject.Parse(company.CallOk("ABReportService", "GetGSTR1Json?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") +
                "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000&use_iff=false"));
            // Single: the month's B2CS must have exactly one row for place of supply 10 at rate
            // 12.
            JToken bihar = json["b2cs"].Single(r => (string)r["pos"] == "10" && (double)r["rt"] == 12);
            // Expects 10000 − 2500 = 7500 taxable as an inter-state supply, with integrated tax
            // 900, which is 12 % of 7500. The three fields are joined so one Equal checks them
            // together.
            Assert.Equal("INTER|7500|900", bihar["sply_ty"] + "|" + bihar["txval"] + "|" + bihar["iamt"]);
        }

        [Fact]
        public void GSTR1_B2CL_invoice_above_the_limit_of_its_date_is_taken_without_a_warning()
        {
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // A generator of 1,25,000 (1,40,000 with tax) to a walk-in buyer in Assam: above the 1,00,000 of invoices since August 2024.
            string party = JobDocuments.Party(company, "Customer", "Walk-in Guwahati " + tag, "", "18", "781001");
            // The item is made with quantity 2 at 90000 passed to TaxedItem, and HSN 850211.
            string item = JobDocuments.TaxedItem(company, "850211", "Generator " + tag, First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 2, 90000);
            string sale = JobDocuments.Invoice(company, "SalesInvoice", Day(9).ToString("yyyy-MM-dd"), party, "", AbSalesGSTType.B2C, item, 1, 125000, "Sales");
            // The voucher number is read from tr_invoice, because the b2cl invoice is matched by
            // inum, not by id.
            string vno = company.Scalar("select vno from tr_invoice where id = '" + sale + "'");
            JObject answer = company.Call("ABReportService", "GetGSTR1Json?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") +
                "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000&use_iff=false");
            // Ok's text is the GSTR-1 JSON. The invoice is found under place of supply 18 by its
            // voucher number, and its value must be 140000, which is 125000 plus 15000 tax, that
            // is 12 %.
            Assert.Equal(140000.0, (double)JObject.Parse(CompanyFixture.Ok(answer))["b2cl"].Single(p => (string)p["pos"] == "18")["inv"].Single(i => (string)i["inum"] == vno)["val"]);
            // JsonDataTableExtn2 holds the warning text, and a null is read as no text. The
            // closing quote after the number keeps a longer voucher number beginning with the same
            // digits from matching.
            Assert.DoesNotContain("B2C Large Invoice " + vno + "\"", (string)answer["JsonDataTableExtn2"] ?? "");
        }

        [Fact]
        public void GSTR1_summary_takes_a_sales_bill_as_a_sale_under_B2C_small_or_B2B_by_its_buyer()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), buyer = OutsideServices.NewGstin("29");
            // Mixers billed through the sales interface (Sales) to a walk-in buyer in the state and to a shop registered in Karnataka.
            string item = JobDocuments.TaxedItem(company, "850940", "Mixer " + tag, First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 10, 1500);
            // The walk-in party has no GSTIN and sits in state 27, the company's own, with B2C
            // type.
            string walk_in = JobDocuments.Invoice(company, "Sales", Day(9).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Customer", "Walk-in Nashik " + tag, "", "27", "422001"), "",
                AbSalesGSTType.B2C, item, 1, 3000, "Sales");
            // The registered buyer's GSTIN is in state 29 and the bill is typed B2B.
            string registered = JobDocuments.Invoice(company, "Sales", Day(9).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Customer", "Kumar Traders " + tag, buyer, "29", "560001"), buyer,
                AbSalesGSTType.B2B, item, 1, 2300, "Sales");
            // The summary is fetched once, after both bills exist, so both ids are looked up in
            // the same rows.
            Func<string, string> filed = Summary(Day(9));
            // Each id's rows are joined with ", ": the walk-in bill gives a B2C Small row of 3000
            // and its Total, the registered one a B2B Invoice row of 2300 and its Total.
            Assert.Equal(new[] { "B2C Small 3000, Total 3000", "B2B Invoice 2300, Total 2300" }, new[] { filed(walk_in), filed(registered) });
        }

        [Fact]
        public void GSTR1_summary_takes_a_sales_return_off_its_total()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), buyer = OutsideServices.NewGstin("27");
            // An oven of 7000 a shop registered in the state sent back.
            string item = JobDocuments.TaxedItem(company, "851660", "Oven " + tag, First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 2, 5000);
            // A SalesReturn voucher to a buyer registered in state 27, one oven at 7000, dated
            // Day(9) so it falls in the day read below.
            string returned = JobDocuments.Invoice(company, "SalesReturn", Day(9).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Customer", "Oven Mart " + tag, buyer, "27"), buyer,
                AbSalesGSTType.B2B, item, 1, 7000, "Sales");
            // The return shows as a Credit/Debit Note row of 7000, and its Total row carries the
            // 7000 negated.
            Assert.Equal("Credit/Debit Note 7000, Total -7000", Summary(Day(9))(returned));
        }

        [Fact]
        public void GSTR1_GSTR3B_and_GSTR9_leave_out_stock_documents()
        {
            // On a day of its own seven years ahead: rods bought, 12 sent to a jobber on a challan and 20 issued with no party (an advance of 100 on its line).
            DateTime day = DateTime.Today.AddYears(7).AddDays(19);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = day.ToString("yyyy-MM-dd");
            // The rods are made with HSN 730890 on the same day, 40 at 100 passed to TaxedItem, so
            // stock exists to send and issue.
            string item = JobDocuments.TaxedItem(company, "730890", "Rod " + tag, vdate, OutsideServices.NewGstin("27"), 40, 100);
            // Both documents use the Undefined GST type and the Purchase posting. The challan goes
            // to a vendor with no GSTIN, and the issue has a null party; its edit sets
            // advance_amount 100 on the first line.
            string[] stock = { JobDocuments.Invoice(company, "JobWorkChallanIssue", vdate, JobDocuments.Party(company, "Vendor", "Jobber " + tag, "", "27"), "", AbSalesGSTType.Undefined, item, 12, 115, "Purchase"),
                JobDocuments.Invoice(company, "MaterialIssue", vdate, null, "", AbSalesGSTType.Undefined, item, 20, 111, "Purchase", edit: d => d.item_detail[0].advance_amount = 100) };
            // The filter starts from a default AbIReportFilter, and both ends of the period are
            // set to the same day.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = vdate;
            // Neither is a supply (before: 'Undefined' rows of -1380 and -2220 with their totals, 3.1 (a) to (c) 3600,
            // the issue's 'Advance Adjusted 89.29, Total 0' and GSTR-9's total turnover (5N) 3600).
            double outward = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_GSTR3B_Grid, filter)).Take(3).Sum(r => (double)r["Taxable"]);
            // GSTR-9 must have exactly one row with seq 5N; its data2 is the total turnover.
            double turnover = (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.gstr9_report, filter)).Single(r => (string)r["seq"] == "5N")["data2"];
            // Neither document may have a summary row, so each gives an empty string. The two
            // empties join to "|", so the whole text reads "||0|0" with outward supplies and
            // turnover both 0.
            Assert.Equal("||0|0", string.Join("|", stock.Select(Summary(day))) + "|" + outward + "|" + turnover);
        }

        [Fact]
        public void GSTR1_takes_each_supply_and_note_into_its_section_and_files_notes_of_one_number_apart_and_the_FTA_audit_leaves_out_stock_documents()
        {
            // On a day nine years ahead (each series starting at 00001): a buyer registered in the state returned 2 bars and was credited 1,
            // both notes 00001; a job-work invoice of 3 to it, a sale of 6 to a SEZ unit without tax and an issue of 4 with no party.
            DateTime day = DateTime.Today.AddYears(9).AddDays(3), first = new DateTime(day.Year, day.Month, 1);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = day.ToString("yyyy-MM-dd"), buyer = OutsideServices.NewGstin("27");
            // The buyer is registered in state 27, the company GSTIN's state, so all these
            // documents are within the state.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), party = JobDocuments.Party(company, "Customer", "Bar Mart " + tag, buyer, "27");
            string item = JobDocuments.TaxedItem(company, "730890", "Bar " + tag, vdate, OutsideServices.NewGstin("27"), 20, 60);
            // Each entry is "vtype|qty" at rate 100. StartsWith("SalesI") picks SalesInvoice
            // alone, since SalesReturn also begins with "Sales"; that sale becomes SEZUnit and
            // every other document is B2B.
            string[] docs = new[] { "SalesReturn|2", "CreditNote|1", "JobWorkOutwardInvoice|3", "SalesInvoice|6" }.Select(d => JobDocuments.Invoice(company, d.Split('|')[0], vdate, party, buyer,
                d.StartsWith("SalesI") ? AbSalesGSTType.SEZUnit : AbSalesGSTType.B2B, item, int.Parse(d.Split('|')[1]), 100, "Sales")).ToArray();
            // The issue has a null party and a B2B type, yet it must still be kept out of the
            // audit file.
            string issue = JobDocuments.Invoice(company, "MaterialIssue", vdate, null, "", AbSalesGSTType.B2B, item, 4, 100, "Purchase");
            JObject json = JObject.Parse(company.CallOk("ABReportService", "GetGSTR1Json?gstin=" + gstin + "&from_date=" + first.ToString("yyyy-MM-dd") +
                "&to_date=" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000&use_iff=false"));
            // The audit file is asked for the single day and used below as plain text, searched
            // for document ids.
            string audit = company.CallOk("ABReportService", "DownloadFTAVATAuditFile?from_date=" + vdate + "&to_date=" + vdate);
            // Before: the note, the job-work invoice and the SEZ sale 'Undefined' (100, -300, -600), the two notes filed as one 00001 of 224, the issue a supply.
            Assert.Equal("Credit/Debit Note 100, Total -100|B2B Invoice 300, Total 300|B2B Invoice 600, Total 600|C 112 C 224|True|False", string.Join("|", docs.Skip(1).Take(3).Select(Summary(day))) + "|" +
                string.Join(" ", json["cdnr"].Single(p => (string)p["ctin"] == buyer)["nt"].Select(n => n["ntty"] + " " + n["val"]).OrderBy(n => n)) + "|" + audit.Contains(docs[2]) + "|" + audit.Contains(issue));
        }

        [Fact]
        public void Gulf_VAT_return_takes_sales_notes_and_job_work_invoices_as_outputs_and_GSTR1_a_debit_named_note_as_a_debit_note()
        {
            // Fourteen years ahead: 20 pipes bought at 60, then a job-work invoice of 3 at 100, a credit note of 1 and a sales-return debit note of 2 to a buyer in the state.
            DateTime day = DateTime.Today.AddYears(14).AddDays(5);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vdate = day.ToString("yyyy-MM-dd"), buyer = OutsideServices.NewGstin("27");
            // The pipes are made with HSN 730690 and 20 at 60 passed to TaxedItem, on the same day
            // as the documents below.
            string party = JobDocuments.Party(company, "Customer", "Pipe Mart " + tag, buyer, "27"), item = JobDocuments.TaxedItem(company, "730690", "Pipe " + tag, vdate, OutsideServices.NewGstin("27"), 20, 60);
            // Three documents to a buyer in state 27, all B2B at rate 100: the job-work invoice of
            // 3, the credit note of 1 and the debit-named sales return of 2.
            string[] docs = new[] { "JobWorkOutwardInvoice|3", "CreditNote|1", "FormDebitNoteSalesReturn|2" }.Select(d => JobDocuments.Invoice(company, d.Split('|')[0], vdate, party, buyer,
                AbSalesGSTType.B2B, item, int.Parse(d.Split('|')[1]), 100, "Sales")).ToArray();
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // The VAT return's period is the single day, which holds no other test's documents.
            filter["period_from"]["value"] = filter["period_to"]["value"] = vdate;
            // Rows are found by row_index, not by position, when read below.
            JArray vat = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.MENU_VATRETURN, filter));
            // Before: no output VAT, standard rated expenses 1,800 (the three with the purchase) with VAT 216, the note 'Credit/Debit Note 200, Total -200'.
            Assert.Equal("48|1200 144|Credit/Debit Note -200, Total 200", (double?)vat.Single(r => (int)r["row_index"] == 8)["tax_amount"] + "|" +
                (double)vat.Single(r => (int)r["row_index"] == 9)["taxable"] + " " + (double)vat.Single(r => (int)r["row_index"] == 9)["tax_amount"] + "|" + Summary(day)(docs[2]));
        }

        /// <summary>The GSTR-1 summary of a day: a document's rows in it ("Type taxable", by its id).</summary>
        private Func<string, string> Summary(DateTime day)
        {
            // The filter covers the single day given, and the dashboard report is read once, when
            // Summary is called.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = day.ToString("yyyy-MM-dd");
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_GSTR1_Dashboard, filter));
            // The closure filters the rows it already holds by voucher_id, so one report call
            // serves many ids. An id with no rows gives an empty string, and several rows are
            // joined with ", " as "Type taxable".
            return id => string.Join(", ", rows.Where(r => (string)r["voucher_id"] == id).Select(r => r["Type"] + " " + (double)r["taxable"]));
        }

        /// <summary>A sale (or purchase) on the 10th to (from) a new party of the GSTIN given in Maharashtra, a service line (its own item, SAC 999700) of each tax code and amount ("Ex|1000").</summary>
        private void UntaxedDocument(string vtype, string gstin, params string[] lines)
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The party is a Customer for SalesInvoice and a Vendor otherwise, in state 27 and
            // tagged by a new GUID. The body is built at the company's default location and dated
            // Day(10).
            JObject sale = JobDocuments.Document(company, JobDocuments.Party(company, vtype == "SalesInvoice" ? "Customer" : "Vendor", "Kirana " + tag, gstin, "27"),
                company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 1, 0, Day(10).ToString("yyyy-MM-dd"));
            // The party's GSTIN and the B2B type are set on the body itself, next to the party.
            sale["party_gst_no"] = gstin; sale["gst_type"] = (int)AbSalesGSTType.B2B;
            // The unit is read from the body's first line before item_detail is replaced, and it
            // is reused for every new line and item.
            string unit = (string)sale["item_detail"][0]["unit"]["id"];
            sale["item_detail"] = new JArray(lines.Select(line =>
            {
                // Each line is "code|amount"; for "Ex|1000" the tax code is Ex and the amount
                // 1000. The item and classification get new ids.
                string code = line.Split('|')[0], item = Guid.NewGuid().ToString(), sac = Guid.NewGuid().ToString();
                double amount = double.Parse(line.Split('|')[1]);
                // The tax code's id is looked up by its code within the company, taking the first
                // match.
                JObject tax = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and code = '" + code + "' limit 1") };
                // Each line gets a new GST classification named 999700, bound to that line's tax
                // code. That way each item carries its own tax code even though all share the same
                // SAC name.
                company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = sac, ["name"] = "999700",
                    ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = tax }) });
                // The service item takes the line's classification, the shared unit and the
                // company's first item group, and its name carries the code and tag.
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = code + " supply " + tag,
                    ["stock_unit_id"] = unit, ["gst_classification_id"] = sac, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
                // Each line is qty 1 with rate, amount and taxable all equal to the amount, and it
                // posts to the Sales ledger for a sale or Purchase otherwise.
                return new JObject { ["id"] = Guid.NewGuid().ToString(), ["qty"] = 1, ["rate"] = amount, ["amount"] = amount, ["taxable"] = amount, ["item"] = new JObject { ["id"] = item },
                    ["unit"] = new JObject { ["id"] = unit }, ["tax"] = tax,
                    ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + (vtype == "SalesInvoice" ? "Sales" : "Purchase") + "' limit 1") } };
            }));
            // The untaxed total is the sum of the amounts, for example 1000 + 2000 + 3000 = 6000.
            // With no tax, taxable_total, bill_value and bill_amount are all that sum.
            double total = lines.Sum(l => double.Parse(l.Split('|')[1]));
            sale["document_billing_charges"] = new JObject { ["taxable_total"] = total, ["bill_value"] = total, ["bill_amount"] = total };
            // The voucher is saved as new under the vtype given, which is also why the caller's
            // vtype picks party kind and ledger.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", sale);
        }

        [Fact]
        public void GSTR1_nil_table_gives_a_registered_buyer_in_the_state_its_exempt_nil_rated_and_non_GST_sales_by_tax_code()
        {
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("27");
            // period holds the whole method and query, so the lambda below only prefixes the
            // service name.
            string period = "GetGSTR1Json?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") + "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000&use_iff=false";
            JObject json = null;
            Func<double[]> intra_b2b = () =>
            {
                // The lambda assigns json as it reads, so the check on json["b2b"] below sees the
                // answer of the later call. A missing nil table becomes an empty array, and a
                // missing INTRAB2B row is handled below.
                JToken row = ((json = JObject.Parse(company.CallOk("ABReportService", period)))["nil"]?["inv"] ?? new JArray()).SingleOrDefault(r => (string)r["sply_ty"] == "INTRAB2B");
                // With no row the figures are three zeros, so a first document in the month still
                // gives a correct difference.
                return row == null ? new double[3] : new[] { (double)row["expt_amt"], (double)row["nil_amt"], (double)row["ngsup_amt"] };
            };
            // The figures before the document, since the month may already hold other tests'
            // untaxed sales.
            double[] before = intra_b2b();
            // Vegetables (Exempted), a non-GST supply and milk (NIL Rated), one line each, to a shop registered in Maharashtra.
            UntaxedDocument("SalesInvoice", buyer, "Ex|1000", "NonGST|2000", "NA|3000");
            // Expected differences in the order expt, nil, ngsup: Ex adds 1000 exempt, NA adds
            // 3000 nil-rated and NonGST adds 2000 non-GST.
            double[] after = intra_b2b();
            Assert.Equal(new[] { 1000.0, 3000.0, 2000.0 }, after.Select((v, i) => v - before[i]));
            // Only there: not also in B2B at rate 0.
            Assert.DoesNotContain(json["b2b"] ?? new JArray(), p => (string)p["ctin"] == buyer);
        }

        [Fact]
        public void GSTR1_json_gives_a_sale_to_a_SEZ_in_the_state_and_its_credit_note_integrated_tax()
        {
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("27"), tag = buyer.Substring(2, 5);
            // Nine pumps at 1,200 (12 %) to a unit in a SEZ of Maharashtra, with tax (stored as IGST), and one credited.
            string party = JobDocuments.Party(company, "Customer", "SEZ Pumps " + tag, buyer, "27");
            string item = JobDocuments.TaxedItem(company, "841370", "Pump " + tag, First.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 10, 900);
            // Both documents use GST_SEZ_WithIGST to a buyer of state 27, the company GSTIN's own
            // state.
            JobDocuments.Invoice(company, "SalesInvoice", Day(9).ToString("yyyy-MM-dd"), party, buyer, AbSalesGSTType.GST_SEZ_WithIGST, item, 9, 1200, "Sales");
            JobDocuments.Invoice(company, "CreditNote", Day(12).ToString("yyyy-MM-dd"), party, buyer, AbSalesGSTType.GST_SEZ_WithIGST, item, 1, 1200, "Sales");
            // The GSTR-1 JSON covers First's month, in which Day(9) and Day(12) fall.
            JObject json = JObject.Parse(company.CallOk("ABReportService", "GetGSTR1Json?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") +
                "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000&use_iff=false"));
            // The buyer's b2b group must hold one invoice with one item.
            JToken sale = json["b2b"].Single(p => (string)p["ctin"] == buyer)["inv"].Single()["itms"].Single()["itm_det"];
            // The buyer's cdnr group must hold one note with one item.
            JToken note = json["cdnr"].Single(p => (string)p["ctin"] == buyer)["nt"].Single()["itms"].Single()["itm_det"];
            // Nine at 1200 is 10800, and 12 % of it is 1296 integrated tax; the note of 1200
            // carries 144. Central tax must be missing on both, and a missing key reads as a null
            // double?.
            Assert.Equal(new double?[] { 1296, null, 144, null }, new[] { (double?)sale["iamt"], (double?)sale["camt"], (double?)note["iamt"], (double?)note["camt"] });
        }

        [Fact]
        public void GSTR3B_takes_a_sale_of_the_non_GST_tax_code_as_non_GST_not_as_nil_rated()
        {
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            // The GSTR-3B JSON is asked for First's month for the new GSTIN.
            string period = "GetGSTR3BJson?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") + "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            Func<double[]> outward = () =>
            {
                JToken sup = JObject.Parse(company.CallOk("ABReportService", period))["sup_details"];
                // Nil/exempt and non-GST taxable values are read in that order from sup_details.
                return new[] { (double)sup["osup_nil_exmp"]["txval"], (double)sup["osup_nongst"]["txval"] };
            };
            // A before value, since the shared month may hold other untaxed sales.
            double[] before = outward();
            UntaxedDocument("SalesInvoice", OutsideServices.NewGstin("27"), "NonGST|2500");
            // The 2500 of the NonGST code must raise the non-GST figure alone, leaving nil/exempt
            // unchanged.
            Assert.Equal(new[] { 0.0, 2500.0 }, outward().Select((v, i) => v - before[i]));
        }

        /// <summary>A report filter of the month the documents are dated in, for a new GSTIN of the company (in Maharashtra).</summary>
        private JObject MonthOfNewGstin()
        {
            // The filter starts from a default AbIReportFilter and sets three of its entries.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // Each entry is "name|value". The gstin value comes from a new CompanyGstin in state
            // 27 on each call, and the documents a test makes after this call are the ones read
            // under it.
            foreach (var f in new[] { "period_from|" + First.ToString("yyyy-MM-dd"), "period_to|" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"), "gstin|" + JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")) })
            {
                // Setting applicable to true makes each of the three filters count, next to its
                // value.
                filter[f.Split('|')[0]]["applicable"] = true; filter[f.Split('|')[0]]["value"] = f.Split('|')[1];
            }
            return filter;
        }

        /// <summary>
        /// A purchase of the item from a supplier in China as an import of goods (12 %; or of the GST type given, at the location given, under reverse charge if rcm), posting its tax against
        /// the import ledger the finance setup names (set up here the first time, as a user does); its id.
        /// </summary>
        private string ImportBill(string item, double qty, double rate, string location = null, AbPurchaseGSTType gst_type = AbPurchaseGSTType.Import_Goods, bool rcm = false)
        {
            // A count of "0" means the company has no default ledger of the GST-paid-on-import
            // type. Only then is one made and named in the finance setup, so later calls on the
            // shared company reuse it.
            if (company.Scalar("select count(*) from con_setup_def_ledger where company_id = @c and type = " + (int)ABDefaultLedger.GST_PAID_ON_IMPORT) == "0")
            {
                string ledger = Guid.NewGuid().ToString();
                // The new ledger has code IMPGST and sits under the 'Duties and Taxes (Output)'
                // group.
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = ledger, ["name"] = "Provisional GST Paid on Import", ["code_config"] = new JObject { ["code"] = "IMPGST" },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Duties and Taxes (Output)'") });
                // The finance setup is read and written back whole, with default_ledger set to a
                // one-entry array pointing at the new ledger.
                JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyFinanceSetup?company_id=" + company.CompanyId));
                setup["default_ledger"] = new JArray(new JObject { ["type"] = (int)ABDefaultLedger.GST_PAID_ON_IMPORT, ["gl"] = new JObject { ["id"] = ledger } });
                company.CallOk("ABConfigurationService", "Update_CompanyFinanceSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, setup);
            }
            // The vendor is new on each call, with a Chinese address and no GSTIN, which the empty
            // party GSTIN below matches.
            string vendor = Guid.NewGuid().ToString();
            // shipping_address_same keeps the shipping address the same as the billing address
            // given.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = vendor, name = "Shenzhen Works " + vendor.Substring(0, 6),
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "8 Harbour Road", country = "CN" } }));
            // Dated Day(5). The purchase GST type is passed through int as an AbSalesGSTType,
            // because Invoice takes that enum. A null location leaves the default, and the edit
            // sets rcm_applicable.
            return JobDocuments.Invoice(company, "PurchaseInvoice", Day(5).ToString("yyyy-MM-dd"), vendor, "", (AbSalesGSTType)(int)gst_type, item, qty, rate, "Purchase", location, d => d.rcm_applicable = rcm);
        }

        [Fact]
        public void Import_bill_owes_its_supplier_the_goods_and_credits_their_tax_to_the_import_ledger()
        {
            // The fan is made with HSN 841451 and 1 at 1000 passed to TaxedItem.
            string fan = JobDocuments.TaxedItem(company, "841451", "Fan " + Guid.NewGuid().ToString("N").Substring(0, 6), Day(3).ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 1, 1000);
            // An import of 10 at 1000 is 10000, and 12 % of it is 1200.
            string bill = ImportBill(fan, 10, 1000);
            // debit_credit is 0 on one side and 1 on the other. The 1200 IGST Input and 10000
            // Purchase sit on side 0, the 1200 import ledger and 10000 Sundry Creditors on side 1,
            // so both sides hold 11200. Rows are ordered by ledger name before joining.
            Assert.Equal("IGST Input 0 1200|Provisional GST Paid on Import 1 1200|Purchase 0 10000|Sundry Creditors 1 10000", company.Scalar("select group_concat(concat(l.name, ' ', t.debit_credit, ' ', "
                + " round(t.amount)) order by l.name separator '|') from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.vid = '" + bill + "'"));
        }

        [Fact]
        public void GSTR3B_credit_rows_hold_the_purchase_lines_their_zoom_lists()
        {
            // The filter's GSTIN is new, so its month holds only this test's documents under it.
            JObject filter = MonthOfNewGstin();
            // Ten fans (goods) on a purchase invoice, three on a Purchase bill and the stitching of two shirts (a job-work item) bought from suppliers in the state, two fans imported.
            string supplier = OutsideServices.NewGstin("27"), tag = supplier.Substring(2, 5), stitching = Guid.NewGuid().ToString();
            // The fan is made with the supplier's GSTIN and 10 at 1000 passed to TaxedItem. It
            // appears below as the 10000 line of (5).
            string fan = JobDocuments.TaxedItem(company, "841451", "Fan " + tag, Day(3).ToString("yyyy-MM-dd"), supplier, 10, 1000);
            // The stitching item copies the fan's classification, stock unit and group but has the
            // JobWork type, which is what keeps it out of (5).
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", JobDocuments.Body(new AbIItemMaster { id = stitching, name = "Stitching " + tag, type = (int)AbItemType.JobWork,
                gst_classification_id = company.Scalar("select gst_classification_id from mst_item where id = '" + fan + "'"), stock_unit_id = company.Scalar("select stock_unit_id from mst_item where id = '" + fan + "'"),
                item_group_id = company.Scalar("select group_id from mst_item where id = '" + fan + "'") }));
            // Two stitchings at 500 from a jobber in state 27, B2B, dated Day(4).
            JobDocuments.Invoice(company, "PurchaseInvoice", Day(4).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Jobber " + tag, supplier, "27"), supplier, AbSalesGSTType.B2B, stitching, 2, 500, "Purchase");
            // Two fans imported at 1000 give the 2000 line of (1).
            ImportBill(fan, 2, 1000);
            string house = OutsideServices.NewGstin("27");
            // A bill of vtype Purchase for 3 fans at 1000 from another supplier in state 27 gives
            // the 3000 line of (5).
            JobDocuments.Invoice(company, "Purchase", Day(6).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Fan house " + tag, house, "27"), house, AbSalesGSTType.B2B, fan, 3, 1000, "Purchase");
            // The grid is read for the new GSTIN's month, and each credit row carries its zoom key
            // in voucher_id.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_GSTR3B_Grid, filter));
            // Each row's tax is that of the lines its zoom lists (less returns): imports of goods in (1), the fans bought in the state (both bills) without the stitching in (5).
            foreach (var kind in new[] { Tuple.Create("(1) Import of Goods", "Fan " + tag + " 2000"), Tuple.Create("(5) All Other ITC", "Fan " + tag + " 10000|Fan " + tag + " 3000") })
            {
                // Descriptions are trimmed before matching, and exactly one row must have each
                // description.
                JToken row = rows.Single(r => ((string)r["Description"]).Trim() == kind.Item1);
                // Both credit rows must zoom to GstReport3BITC.
                Assert.Equal(AbMenuMaster.GstReport3BITC, (AbMenuMaster)(int)row["ZoomType"]);
                // The zoom key goes into the gstin filter, which the zoom report reads.
                filter["gstin"]["value"] = row["voucher_id"];
                JArray lines = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)row["ZoomType"], filter));
                // Only lines of this test's items, found by the tag at the end of their names, are
                // compared.
                Assert.Equal(kind.Item2, string.Join("|", lines.Where(l => ((string)l["item_name"]).EndsWith(tag)).Select(l => (string)l["item_name"] + " " + (double)l["taxable"])));
                // The row's four taxes must equal the sum of the zoom lines' four taxes, with
                // purchase-return lines counted negative, both rounded to two places.
                Assert.Equal(Math.Round(new[] { "IGST", "CGST", "SGST", "CESS" }.Sum(t => (double)row[t]), 2), Math.Round(lines.Sum(l => ((int)l["vtype"] == (int)AbMenuMaster.PurchaseReturn ? -1 : 1)
                    * new[] { "igst", "cgst", "sgst", "cess" }.Sum(t => (double)l[t])), 2));
            }
            // The zoom of (5) narrowed to the stitching: none of its lines.
            filter["item"]["value"] = stitching;
            // The gstin filter still holds the last row's zoom key, the one of (5), so this reads
            // (5)'s lines narrowed to the stitching item.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.GstReport3BITC, filter)), l => ((string)l["item_name"]).EndsWith(tag));
        }

        /// <summary>The GSTR-3B JSON of the month for the GSTIN given (its save payload, the set-off of 6.1 as JsonDataTableExtn).</summary>
        private JObject Gstr3BJson(string gstin)
        {
            // Call rather than CallOk: the JsonDataTableExtn of the same answer is also needed.
            JObject answer = company.Call("ABReportService", "GetGSTR3BJson?gstin=" + gstin + "&from_date=" + First.ToString("yyyy-MM-dd") + "&to_date=" + First.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"));
            // Ok's text is the save payload.
            JObject json = JObject.Parse(CompanyFixture.Ok(answer));
            // The set-off of 6.1 comes as a JSON string and is stored under "off", so callers read
            // it like the rest.
            json["off"] = JObject.Parse((string)answer["JsonDataTableExtn"]);
            return json;
        }

        [Fact]
        public void GSTR3B_of_a_month_takes_a_purchase_of_a_reverse_charge_GST_type_into_3_1_d_and_its_credit_and_pays_its_tax_in_cash()
        {
            // A branch in the state with a GSTIN of its own: 10 fans bought there, 2 imported, a freight bill of 5000 under reverse charge (its GST type, not the flag), 3 fans sold.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), gstin = OutsideServices.NewGstin("27"), branch = Guid.NewGuid().ToString(), supplier = OutsideServices.NewGstin("27");
            // The new location starts as a copy of the default one, shown through the service.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1")));
            // The copy gets the new id, a name, an empty code, its own GSTIN and is not the
            // default, so documents at it are reported under that GSTIN.
            shown["id"] = branch; shown["name"] = "Pune " + tag; shown["code_config"] = new JObject { ["code"] = "" }; shown["gst_no"] = gstin; shown["is_default"] = false;
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", shown);
            // Fan and freight items are made with the supplier's GSTIN, HSN 841451 and 996511,
            // quantity 1 at 1000 and 10.
            string fan = JobDocuments.TaxedItem(company, "841451", "Fan " + tag, Day(3).ToString("yyyy-MM-dd"), supplier, 1, 1000), freight = JobDocuments.TaxedItem(company, "996511", "Freight " + tag, Day(3).ToString("yyyy-MM-dd"), supplier, 1, 10);
            // Ten fans at 1000 bought at the branch give 10000, with 600 central and 600 state
            // credit at 12 %.
            JobDocuments.Invoice(company, "PurchaseInvoice", Day(3).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Fan Mart " + tag, supplier, "27"), supplier, AbSalesGSTType.B2B, fan, 10, 1000, "Purchase", branch);
            // Two fans imported at the branch give 2000, with 240 integrated tax.
            ImportBill(fan, 2, 1000, branch);
            string carrier = OutsideServices.NewGstin("27");
            // The freight of 5000 has the reverse-charge purchase type cast through int, giving
            // 300 central and 300 state tax.
            JobDocuments.Invoice(company, "PurchaseInvoice", Day(7).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Carrier " + tag, carrier, "27"), carrier,
                (AbSalesGSTType)(int)AbPurchaseGSTType.Reverse_charge_registered, freight, 1, 5000, "Purchase", branch);
            string buyer = OutsideServices.NewGstin("27");
            // Three fans sold at 2500 at the branch give 7500, with 450 central and 450 state tax.
            JobDocuments.Invoice(company, "SalesInvoice", Day(9).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Customer", "Meera " + tag, buyer, "27"), buyer, AbSalesGSTType.B2B, fan, 3, 2500, "Sales", branch);
            // The JSON is read for the branch's GSTIN, under which the four documents above fall.
            JObject json = Gstr3BJson(gstin);
            // The expected rows, traced: 3.1 (a) is 7500 with 450 and 450, and (d) is 5000 with
            // 300 and 300. 4 (A) lists 240 IGST, then 0, then 300/300, then 0, then 600/600,
            // netting to 240, 900 and 900. In 6.1, central tax of 450 is paid 240 from IGST and
            // 210 from CGST plus 300 in cash; state tax of 450 is paid from SGST plus 300 in cash.
            Func<JToken, string> taxes = a => a["txval"] + " " + a["iamt"] + " " + a["camt"] + " " + a["samt"];
            // 3.1 (a) the sale, (d) the freight; 4 (A) the import, the freight's credit and the fans'; 4 (C) all three; 6.1 the credit set off and the reverse charge in cash.
            Assert.Equal(new[] { "7500 0 450 450", "5000 0 300 300", "0 240 0 0|0 0 0 0|0 0 300 300|0 0 0 0|0 0 600 600", "0 240 900 900",
                "Integrated Tax 0 0 0 0|Central Tax 300 240 210 0|State/UT Tax 300 0 0 450|Cess 0 0 0 0" },
                new[] { taxes(json["sup_details"]["osup_det"]), taxes(json["sup_details"]["isup_rev"]), string.Join("|", json["itc_elg"]["itc_avl"].Select(taxes)), taxes(json["itc_elg"]["itc_net"]),
                    string.Join("|", json["off"]["pdcash"].Select(p => p["trans_typ"] + " " + p["cash"] + " " + p["i_pdi"] + " " + p["c_pdc"] + " " + p["s_pds"])) });
        }

        [Fact]
        public void GSTR3B_takes_an_import_of_services_under_reverse_charge_into_4_A_2_and_3_1_d_and_the_rest_of_the_reverse_charge_into_4_A_3_as_their_zoom_lists()
        {
            JObject filter = MonthOfNewGstin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), carrier = OutsideServices.NewGstin("27");
            // Nine figures: txval, integrated and central tax of 3.1 (d), of 4 (A) (2) and of 4
            // (A) (3).
            Func<double[]> figures = () =>
            {
                JObject json = Gstr3BJson((string)filter["gstin"]["value"]);
                return new[] { json["sup_details"]["isup_rev"], json["itc_elg"]["itc_avl"][1], json["itc_elg"]["itc_avl"][2] }.SelectMany(a => new[] { (double)a["txval"], (double)a["iamt"], (double)a["camt"] }).ToArray();
            };
            // Expected differences: 3.1 (d) grows by 30000, that is 25000 + 5000, with IGST 3000
            // (12 % of 25000) and CGST 300 (6 % of 5000). (2) takes the 3000 IGST and (3) the 300
            // CGST alone.
            double[] before = figures();
            // Design work bought from abroad (import of services, reverse charge) and freight from a carrier in the state under a reverse charge GST type.
            ImportBill(JobDocuments.TaxedItem(company, "998391", "Design " + tag, Day(3).ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 1, 10), 1, 25000, null, AbPurchaseGSTType.Import_Service, true);
            // The freight is bought from a carrier in state 27 under the reverse-charge type, at
            // the default location.
            JobDocuments.Invoice(company, "PurchaseInvoice", Day(7).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Carrier " + tag, carrier, "27"), carrier, (AbSalesGSTType)(int)AbPurchaseGSTType.Reverse_charge_registered,
                JobDocuments.TaxedItem(company, "996511", "Freight " + tag, Day(3).ToString("yyyy-MM-dd"), carrier, 1, 10), 1, 5000, "Purchase");
            // 3.1 (d) both (txval, IGST, CGST), 4 (A) (2) the import, (3) the freight alone.
            Assert.Equal(new[] { 30000.0, 3000, 300, 0, 3000, 0, 0, 0, 300 }, figures().Select((v, i) => Math.Round(v - before[i], 2)));
            // The grid is read for the same filter, after both purchases exist.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_GSTR3B_Grid, filter));
            foreach (var kind in new[] { Tuple.Create("(2) Import of services", "Design " + tag), Tuple.Create("(3) Inward Supplies liable to reverse charge (other than 1 & 2 above)", "Freight " + tag) })
            {
                JToken row = rows.Single(r => ((string)r["Description"]).Trim() == kind.Item1);
                // The zoom key, which holds a "|", is set as the gstin filter for the zoom report.
                filter["gstin"]["value"] = row["voucher_id"];
                JArray lines = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)row["ZoomType"], filter));
                // The gstin filter is set back to the part of the key before "|".
                filter["gstin"]["value"] = ((string)row["voucher_id"]).Split('|')[0];
                // Only this test's item names, found by the tag at their end, are compared, joined
                // by "|".
                Assert.Equal(kind.Item2, string.Join("|", lines.Select(l => (string)l["item_name"]).Where(n => n.EndsWith(tag))));
                // The row's taxes must equal the zoom lines' taxes, with purchase returns counted
                // negative, to two places.
                Assert.Equal(Math.Round(new[] { "IGST", "CGST", "SGST", "CESS" }.Sum(t => (double)row[t]), 2), Math.Round(lines.Sum(l => ((int)l["vtype"] == (int)AbMenuMaster.PurchaseReturn ? -1 : 1)
                    * new[] { "igst", "cgst", "sgst", "cess" }.Sum(t => (double)l[t])), 2));
            }
        }

        [Fact]
        public void GSTR3B_zoom_of_each_credit_row_lists_the_lines_it_counts_a_reverse_charge_purchase_in_4_A_3_and_4_C_alone()
        {
            // The new GSTIN's month holds only this test's freight bill under it.
            JObject filter = MonthOfNewGstin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), carrier = OutsideServices.NewGstin("27");
            // Freight of 5000 from a carrier in the state under a reverse charge GST type: 4 (A) (3) and (C) count it, the rows of 0 nothing.
            JobDocuments.Invoice(company, "PurchaseInvoice", Day(7).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Carrier " + tag, carrier, "27"), carrier, (AbSalesGSTType)(int)AbPurchaseGSTType.Reverse_charge_registered,
                JobDocuments.TaxedItem(company, "996511", "Freight " + tag, Day(3).ToString("yyyy-MM-dd"), carrier, 1, 10), 1, 5000, "Purchase");
            // The grid is read once, and its zoomable rows are tried one by one below.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_GSTR3B_Grid, filter));
            // Rows whose voucher_id holds a "|" are the ones zoomed. A null voucher_id becomes ""
            // and is skipped. Only rows whose zoom lists the freight at 5000 are kept, and they
            // must be exactly (3) and (C), in that order.
            Assert.Equal(new[] { "(3) Inward Supplies liable to reverse charge (other than 1 & 2 above)", "(C) Net ITC  Available (A)-(B)" }, rows.Where(r => ((string)r["voucher_id"] ?? "").Contains("|")).Where(r =>
            {
                // Each row's key is written into the shared filter before its zoom call.
                filter["gstin"]["value"] = r["voucher_id"];
                // The freight line is matched by its exact name and a taxable value of 5000.
                return JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)r["ZoomType"], filter)).Any(l => (string)l["item_name"] == "Freight " + tag && (double)l["taxable"] == 5000);
            }).Select(r => ((string)r["Description"]).Trim()));
        }

        [Fact]
        public void GSTR3B_3_2_takes_a_POS_bill_to_a_POS_customer_of_another_state_under_that_state()
        {
            // The customer's GUID also gives the six-character tag for names.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), customer = Guid.NewGuid().ToString(), tag = customer.Substring(0, 6);
            // Reads the 3.2 unregistered row for place of supply 24 as taxable and IGST.
            // DefaultIfEmpty gives zeros when no row exists yet, and Single fails if there are
            // two.
            Func<double[]> gujarat = () => Gstr3BJson(gstin)["inter_sup"]["unreg_details"].Where(d => (string)d["pos"] == "24").Select(d => new[] { (double)d["txval"], (double)d["iamt"] }).DefaultIfEmpty(new double[2]).Single();
            // A before value, since other tests may have left sales to state 24 in the month.
            double[] before = gujarat();
            // A kurta of 1000 (12 %) billed at the counter to a POS customer from Gujarat: IGST 120.
            string item = JobDocuments.TaxedItem(company, "620520", "Kurta " + tag, Day(3).ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 2, 600);
            // The customer's state is the company's state with code 24. The phone is 97 followed
            // by 10000000 plus the hash modulo 90000000, an eight-digit number, so ten digits in
            // all.
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Hetal " + tag, ["address"] = new JObject
                { ["phone"] = "97" + (10000000 + Math.Abs(customer.GetHashCode()) % 90000000), ["country"] = "IN", ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '24' limit 1") } });
            // The bill is typed Local and made at the default location and counter, with a rate-12
            // tax code. Its bill value is 1120, that is 1000 plus 120 tax, paid by a Cash tender
            // of 1120.
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = Day(9).ToString("yyyy-MM-dd"), ["gst_type"] = (int)AbSalesGSTType.Local, ["pos_party"] = new JObject { ["id"] = customer },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["counter"] = new JObject { ["id"] = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1") },
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["qty"] = 1, ["rate"] = 1000, ["amount"] = 1000, ["taxable"] = 1000,
                    ["unit"] = new JObject { ["id"] = company.Scalar("select stock_unit_id from mst_item where id = '" + item + "'") }, ["tax"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1") } }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1000, ["bill_value"] = 1120, ["bill_amount"] = 1120 },
                ["tender_detail"] = new JArray(new JObject { ["tender"] = new JObject { ["id"] = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'") }, ["amount"] = 1120 }),
            });
            // The difference must be 1000 taxable and 120 IGST, which is 12 %, under state 24.
            Assert.Equal(new[] { 1000.0, 120 }, gujarat().Select((v, i) => Math.Round(v - before[i], 2)));
        }

        [Fact]
        public void GSTR3B_takes_an_import_of_own_goods_as_no_non_GST_inward_supply()
        {
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            // Inter and intra figures of every isup_details row are flattened in order, so any
            // change anywhere fails the Equal below.
            Func<double[]> inward = () => Gstr3BJson(gstin)["inward_sup"]["isup_details"].SelectMany(d => new[] { (double)d["inter"], (double)d["intra"] }).ToArray();
            double[] before = inward();
            // A fan sent abroad comes back: a purchase of GST type 8, an import of own goods (taxed at 12 %).
            ImportBill(JobDocuments.TaxedItem(company, "841451", "Fan " + Guid.NewGuid().ToString("N").Substring(0, 6), Day(3).ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 1, 1000),
                1, 1000, null, AbPurchaseGSTType.IMPORTOWNGOODS);
            // The import of own goods must leave every inward figure as it was.
            Assert.Equal(before, inward());
        }

        [Fact]
        public void GSTR2_nil_rated_report_gives_a_local_suppliers_exempt_and_non_GST_purchases_by_tax_code()
        {
            // The new GSTIN's filter keeps other tests' purchases out.
            JObject filter = MonthOfNewGstin();
            Func<double[]> intra = () =>
            {
                // Exactly one or no row may be described "Intra-State supplies".
                JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.GSTR2_ExcelDownload_NilRated, filter))
                    .SingleOrDefault(r => (string)r["Description"] == "Intra-State supplies");
                // With no row the figures are zeros; otherwise they are read in the order
                // nil-rated, exempted, non-GST.
                return row == null ? new double[3] : new[] { (double)row["NillRatedSupply"], (double)row["ExemptedSupply"], (double)row["NonGSTSupply"] };
            };
            // The figures before the purchase, to take differences.
            double[] before = intra();
            // Vegetables (Exempted) and diesel (Non-GST) bought from a registered supplier in the state.
            UntaxedDocument("PurchaseInvoice", OutsideServices.NewGstin("27"), "Ex|1000", "NonGST|2000");
            // Ex adds 1000 exempted and NonGST adds 2000 non-GST, while nil-rated stays unchanged.
            Assert.Equal(new[] { 0.0, 1000.0, 2000.0 }, intra().Select((v, i) => v - before[i]));
        }

        [Fact]
        public void GSTR2_takes_a_purchase_of_a_reverse_charge_GST_type_as_reverse_charge_and_imports_by_their_purchase_GST_type()
        {
            JObject filter = MonthOfNewGstin();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), supplier = OutsideServices.NewGstin("27"), carrier = OutsideServices.NewGstin("27");
            // Both items are made with the supplier's GSTIN, HSN 841451 and 996511, with 1 at 1000
            // and 10.
            string fan = JobDocuments.TaxedItem(company, "841451", "Fan " + tag, Day(3).ToString("yyyy-MM-dd"), supplier, 1, 1000), freight = JobDocuments.TaxedItem(company, "996511", "Freight " + tag, Day(3).ToString("yyyy-MM-dd"), supplier, 1, 10);
            // Every report here is read with the same filter of the new GSTIN's month.
            Func<AbMenuMaster, JArray> rows = report => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter));
            // The non-GST total before the purchases, so the import of own goods can be shown to
            // add nothing.
            double non_gst = rows(AbMenuMaster.GSTR2_ExcelDownload_NilRated).Sum(r => (double)r["NonGSTSupply"]);
            // 10 fans bought in the state, a freight bill of 5000 under reverse charge (its GST type, not the flag), 2 fans imported, and a fan of ours back from abroad (GST type 8).
            string[] bills = { JobDocuments.Invoice(company, "PurchaseInvoice", Day(3).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Fan Mart " + tag, supplier, "27"), supplier,
                    AbSalesGSTType.B2B, fan, 10, 1000, "Purchase"),
                JobDocuments.Invoice(company, "PurchaseInvoice", Day(7).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Carrier " + tag, carrier, "27"), carrier,
                    (AbSalesGSTType)(int)AbPurchaseGSTType.Reverse_charge_registered, freight, 1, 5000, "Purchase"),
                ImportBill(fan, 2, 1000), ImportBill(fan, 1, 1000, null, AbPurchaseGSTType.IMPORTOWNGOODS) };
            // Each report is read once after all four bills exist: the B2B, import and
            // reverse-charge downloads and the GSTR-2 screen.
            JArray b2b = rows(AbMenuMaster.GSTR2_ExcelDownload_B2BInvoice), imports = rows(AbMenuMaster.GSTR2_ExcelDownload_ImportInvoice), rcm = rows(AbMenuMaster.GSTR2_ExcelDownload_ReverseChargeInput),
                screen = rows(AbMenuMaster.GSTR2);
            // For a bill id, lists its B2B rows with rcm_applicable, then import rows, then
            // reverse-charge rows, then screen types, joined by "|".
            Func<string, string> listed = id => string.Join("|", b2b.Where(r => (string)r["voucher_id"] == id).Select(r => "B2B " + r["rcm_applicable"])
                .Concat(imports.Where(r => (string)r["voucher_id"] == id).Select(r => "Import")).Concat(rcm.Where(r => (string)r["voucher_id"] == id).Select(r => "RCM"))
                .Concat(screen.Where(r => (string)r["voucher_id"] == id).Select(r => (string)r["type"])));
            // The fan bill must show as B2B without reverse charge. The freight must show as B2B
            // with reverse charge, a reverse-charge row and Reverse Charge Liability. Both imports
            // must show only as imports. The non-GST difference must be 0, which a double prints
            // as "0".
            Assert.Equal(new[] { "B2B 0|B2B Invoice", "B2B 1|RCM|Reverse Charge Liability", "Import|Import", "Import|Import", "0" },
                bills.Select(listed).Concat(new[] { (rows(AbMenuMaster.GSTR2_ExcelDownload_NilRated).Sum(r => (double)r["NonGSTSupply"]) - non_gst).ToString() }));
        }

        [Fact]
        public void GSTR2_screen_lists_the_imports_apart_from_the_suppliers_and_the_HSN_summary()
        {
            JObject filter = MonthOfNewGstin();
            // The HSN is random, from 10000000 to 99999998 because Next's upper bound is
            // exclusive, so its summary row holds this test's lines alone.
            string supplier = OutsideServices.NewGstin("27"), hsn = new Random().Next(10000000, 99999999).ToString();
            // 10 fans bought from a supplier in the state; 2 imported, a service imported, and a fan from the same supplier as a unit in an SEZ.
            string fan = JobDocuments.TaxedItem(company, hsn, "Fan " + hsn, Day(3).ToString("yyyy-MM-dd"), supplier, 10, 1000);
            // Three bills: two fans imported at 1000, one at 3000 as an imported service, and one
            // fan of 1000 from the same supplier under the SEZ import type.
            string[] bills = { ImportBill(fan, 2, 1000), ImportBill(fan, 1, 3000, null, AbPurchaseGSTType.Import_Service), JobDocuments.Invoice(company, "PurchaseInvoice", Day(8).ToString("yyyy-MM-dd"),
                JobDocuments.Party(company, "Vendor", "SEZ Unit " + hsn, supplier, "27"), supplier, (AbSalesGSTType)(int)AbPurchaseGSTType.Import_SEZ, fan, 1, 1000, "Purchase") };
            // The screen is read once for the new GSTIN's month.
            JArray screen = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.GSTR2, filter));
            // Joins the "type taxable" of every row the predicate picks.
            Func<Func<JToken, bool>, string> shown = where => string.Join("|", screen.Where(where).Select(r => r["type"] + " " + (double)r["taxable"]));
            // Each bill must show as Import, including the one from the registered supplier. The
            // supplier's B2B rows must hold the 10000 alone, and the HSN summary 16000, that is
            // 10000 + 2000 + 3000 + 1000.
            Assert.Equal(new[] { "Import 2000", "Import 3000", "Import 1000", "B2B Invoice 10000", "HSN/SAC Summary 16000" }, bills.Select(id => shown(r => (string)r["voucher_id"] == id))
                .Concat(new[] { shown(r => (string)r["gst_no"] == supplier && (string)r["type"] == "B2B Invoice"), shown(r => (string)r["hsn_code"] == hsn) }));
        }

        [Fact]
        public void EInvoice_IRN_of_a_credit_note_is_taken_as_a_credit_note_once()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("27");
            // The second id from SaleAndCreditNote is the credit note, dated Day(12), of 1 at
            // 2500.
            string note = SaleAndCreditNote(buyer)[1];
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The answer array must have one entry, and its Irn is kept to look the status up
                // at the router.
                string irn = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + note + "'"))).Single()["Irn"];
                // Exactly one e-invoice generation request must have been recorded by this point.
                JObject sent = JObject.Parse(portal.Requests.Single(r => r.Path == "/eicore/v1.03/Invoice").Body);
                // The request must carry document type CRN, the note's date as dd/MM/yyyy, both
                // GSTINs, an assessable value of 2500 with 150 central and 150 state tax, and 2800
                // in all.
                Assert.Equal(new object[] { "CRN", Day(12).ToString("dd/MM/yyyy"), gstin, buyer, 2500.0, 150.0, 150.0, 2800.0 },
                    new object[] { (string)sent["DocDtls"]["Typ"], (string)sent["DocDtls"]["Dt"], (string)sent["SellerDtls"]["Gstin"], (string)sent["BuyerDtls"]["Gstin"],
                        (double)sent["ValDtls"]["AssVal"], (double)sent["ValDtls"]["CgstVal"], (double)sent["ValDtls"]["SgstVal"], (double)sent["ValDtls"]["TotInvVal"] });
                // The router must keep the new IRN with status ACT.
                Assert.Equal("ACT", (string)router.Gsp.Irns[irn]["Status"]);
                // Kept with the note: asking again is refused without asking the portal.
                Assert.Contains("IRN already generated: " + irn, (string)company.Call("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + note + "'"))["Message"]);
                // Still one generation request: the refused second call did not reach the server.
                Assert.Single(portal.Requests.Where(r => r.Path == "/eicore/v1.03/Invoice"));
            }
        }

        [Fact]
        public void EWay_bill_json_of_a_credit_note_is_a_sales_return()
        {
            JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            // The note's buyer is a new GSTIN in state 27, like the company's.
            string note = SaleAndCreditNote(OutsideServices.NewGstin("27"))[1];
            // The voucher id is quoted and escaped as a one-id list, and the JSON must hold
            // exactly one bill.
            JToken bill = JObject.Parse(company.CallOk("ABReportService", "DownloadEWayBillJson?voucher_ids=" + Uri.EscapeDataString("'" + note + "'")))["billLists"].Single();
            // Sub-supply type 7, Sales Return (before, 5: For Own Use, a branch transfer's).
            Assert.Equal(new object[] { "CNT", 7 }, new object[] { (string)bill["docType"], (int)bill["subSupplyType"] });
        }

        [Fact]
        public void EInvoice_of_an_invoice_sent_by_road_takes_its_EWay_bill_with_the_IRN_and_cancels_it_with_the_IRN()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The road invoice has a distance of 390 and a vehicle number with spaces, sent to
            // Belagavi.
            string invoice = JobDocuments.RoadInvoice(company, router, 390, "MH 14 CD 4321", "Belagavi");
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The e-way bill number comes back in the same answer as the IRN.
                string ewb = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"))).Single()["eway_bill_no"];
                JToken sent = JObject.Parse(portal.Requests.Single(r => r.Path == "/eicore/v1.03/Invoice").Body)["EwbDtls"];
                // The vehicle number is sent without spaces, with mode 1 and vehicle type R.
                Assert.Equal("390|1|R|MH14CD4321", sent["Distance"] + "|" + sent["TransMode"] + "|" + sent["VehType"] + "|" + sent["VehNo"]);
                // Kept on the invoice (390 km: two days): the e-way bill is not asked for again.
                JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice));
                // The validity date is parsed with the invariant culture and compared by date
                // alone, against today plus one day.
                Assert.Equal(new object[] { ewb, DateTime.Today.AddDays(1) }, new object[] { (string)shown["logistic"]["eway_bill_no"],
                    DateTime.Parse((string)shown["logistic"]["eway_valid_upto"], System.Globalization.CultureInfo.InvariantCulture).Date });
                Assert.Contains("E-Way Bill " + ewb + " already generated", (string)company.Call("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"))["Message"]);
                // No GENEWAYBILL request may have been sent, since the e-way bill came with the
                // IRN.
                Assert.DoesNotContain(portal.Requests, r => r.Query.Contains("action=GENEWAYBILL"));
                // The IRN cancelled: its e-way bill is cancelled first, and the invoice shows it cancelled.
                company.CallOk("ABDataService", "GSPCancelEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'") + "&CancelReason=" + Uri.EscapeDataString("Order cancelled"));
                // The e-way bill cancel request must carry the e-way bill number in its body.
                Assert.Contains(portal.Requests, r => r.Query.Contains("action=CANEWB") && r.Body.Contains(ewb));
                // The invoice's eway_cancel_date must be today, formatted in SQL for a string
                // match.
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), company.Scalar("select date_format(eway_cancel_date, '%Y-%m-%d') from tr_invoice where id = '" + invoice + "'"));
            }
        }

        [Fact]
        public void EInvoice_with_its_EWay_bill_mails_it_under_the_companys_name()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string invoice = JobDocuments.RoadInvoice(company, router, 150, "MH 12 KL 5566", "Belagavi");
            // The basic setup is read whole, so it can be written back with only the email
            // changed.
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            string update = "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The company email is set before the e-invoice is made and cleared in the finally
            // block, so other tests on the shared company meet it empty even if an assert fails.
            basic["address"]["email"] = "accounts@example.com";
            company.CallOk("ABConfigurationService", update, basic);
            // Declared here because StartMail hands the mail server back through out; the third
            // using disposes it after the SMTP server.
            StandInServer mail_service;
            try
            {
                using (StandInServer portal = OutsideServices.Start(company, router))
                using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
                using (mail_service)
                {
                    // Generating the e-invoice with its e-way bill is what sends the mail checked
                    // below.
                    string ewb = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"))).Single()["eway_bill_no"];
                    // Single: exactly one message must have been sent.
                    Assert.Contains("E-Way Bill No " + ewb + " dated ", smtp.Messages.Single().Body);
                    // The body must name the company as the generator, read from ent_company.
                    Assert.Contains(" is generated by " + company.Scalar("select company_name from ent_company where id = @c") + " with e-invoice ", smtp.Messages.Single().Body);
                }
            }
            finally
            {
                // The email is cleared, not restored to an earlier value.
                basic["address"]["email"] = "";
                company.CallOk("ABConfigurationService", update, basic);
            }
        }

        [Fact]
        public void EInvoice_whose_EWay_bill_was_cancelled_before_is_cancelled_alone()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            // The router gets e-way bill credentials for this GSTIN.
            router.Gsp.EWayUsers[gstin] = "ewbuser|secret";
            // The edit sets the road details on the sale; the first element of the answer is the
            // invoice id.
            string invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "", "", sale =>
            {
                sale.logistic.distance = 120; sale.logistic.vehicle_no = "MH 09 EF 2468"; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = "Kolhapur";
            })[0];
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                string irn = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"))).Single()["Irn"];
                // The e-way bill is cancelled on its own before the IRN.
                company.CallOk("ABDataService", "GSPCancelEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                company.CallOk("ABDataService", "GSPCancelEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'") + "&CancelReason=" + Uri.EscapeDataString("Order cancelled"));
                // The router must hold the IRN as CNL.
                Assert.Equal("CNL", (string)router.Gsp.Irns[irn]["Status"]);
                // Single: the e-way bill cancel was sent once, by the first call, and the IRN
                // cancel did not send it again.
                Assert.Single(portal.Requests, r => r.Query.Contains("action=CANEWB"));
            }
        }

        [Fact]
        public void EWay_bill_and_IRN_made_again_after_a_cancel_start_uncancelled_and_a_cancelled_IRN_fetched_again_stays_cancelled()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string invoice = JobDocuments.RoadInvoice(company, router, 210, "MH 15 GH 3344", "Belagavi");
            // op must end in "?" or "&", because "bill_ids=" is appended to it directly.
            Func<string, string> call = op => company.CallOk("ABDataService", op + "bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The IRN (with its e-way bill) made again after a cancel shows no cancel; cancelled again, its new e-way bill is
                // cancelled at the portal first (not taken as cancelled already), and the IRN fetched again keeps its cancel.
                call("GSPGenerateEInvoice?"); call("GSPCancelEInvoice?CancelReason=Wrong%20rate&");
                // The invoice was generated and cancelled once with reason "Wrong rate", and is
                // now generated again, giving a new e-way bill number.
                string ewb = (string)JArray.Parse(call("GSPGenerateEInvoice?")).Single()["eway_bill_no"];
                // Both cancel fields null read as "", so any leftover date or reason fails.
                Assert.Equal("", company.Scalar("select concat(ifnull(einv_cancel_date, ''), ifnull(einv_cancel_reason, '')) from tr_invoice where id = '" + invoice + "'"));
                // The second cancel gives the reason Duplicate; the info fetch that follows must
                // not undo it.
                call("GSPCancelEInvoice?CancelReason=Duplicate&"); call("GSPUpdateEInvoiceInfo?");
                Assert.Contains(portal.Requests, r => r.Query.Contains("action=CANEWB") && r.Body.Contains(ewb));
                // The reason of the second cancel must be the one kept.
                Assert.Equal("Duplicate", company.Scalar("select einv_cancel_reason from tr_invoice where id = '" + invoice + "'"));
                // A number typed in after it is cancelled at the portal too.
                company.CallOk("ABDataService", "UpdateLogistic?VType=SalesInvoice", new JArray(new JObject { ["id"] = invoice, ["eway_bill_no"] = "331099990001", ["shipping_charges"] = -1 }));
                // Call rather than CallOk, so the test goes on whatever the answer; only the
                // request sent is checked.
                company.Call("ABDataService", "GSPCancelEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                // The cancel request must carry the number typed in.
                Assert.Contains(portal.Requests, r => r.Query.Contains("action=CANEWB") && r.Body.Contains("331099990001"));
            }
        }

        /// <summary>A payment of 10000 to the party with the TDS of the section at its rate deducted, dated as given; the voucher's id.</summary>
        private string PaymentWithTds(string party, string vdate, string section, double rate)
        {
            // The voucher id is made here and returned, because SaveUpdate_PaymentReceiptVoucher
            // is called with CallOk and its answer is not read.
            string id = Guid.NewGuid().ToString();
            // Builds a ledger line with debit_credit dc and amount in both currency fields. The
            // ledger is the party's under_ledger_id when a party id is given, otherwise the
            // company ledger of that name.
            Func<string, string, int, double, JObject> line = (ledger, of_party, dc, amount) => new JObject { ["id"] = Guid.NewGuid().ToString(), ["debit_credit"] = dc, ["amount_fc"] = amount, ["amount_lc"] = amount,
                ["ledger"] = new JObject { ["id"] = of_party != null ? company.Scalar("select under_ledger_id from mst_party where id = '" + of_party + "'") : company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "'") } };
            // The party's line is on side 0 with the full 10000, as the gross paid.
            JObject paid = line(null, party, 0, 10000);
            paid["party"] = new JObject { ["id"] = party };
            // The TDS is 100 × rate, so rate 2 gives 200, which is 2 % of the 10000 gross. The
            // section id is passed as given.
            paid["tds_info"] = new JObject { ["section"] = new JObject { ["id"] = section }, ["ledger"] = line("TDS Payable", null, 1, 0)["ledger"], ["rate"] = rate, ["gross_amount"] = 10000.0, ["tds_amount"] = 100 * rate };
            // The lines balance: side 0 holds the party's 10000, and side 1 holds cash of 10000 −
            // 100 × rate plus the TDS, so 9800 + 200 for rate 2.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject { ["id"] = id, ["vdate"] = vdate, ["narration"] = "work done",
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") }, ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(paid, line("Cash", null, 1, 10000 - 100 * rate), line("TDS Payable", null, 1, 100 * rate)) });
            return id;
        }

        [Fact]
        public void ExpressTDS_deductions_of_one_party_in_two_quarters_go_to_each_quarters_return_under_one_deductee()
        {
            // The tag is a GUID without dashes. The mobile is 8 followed by nine digits from its
            // hash, padded by D9.
            string tag = Guid.NewGuid().ToString("N"), mobile = "8" + (Math.Abs(tag.GetHashCode()) % 1000000000).ToString("D9");
            // A TAN of four letters, five digits from 10000 to 99999 and a letter, and a PAN of
            // five letters, four digits from 1000 to 9999 and a letter.
            string tan = "PNEA" + (Math.Abs(tag.GetHashCode()) % 90000 + 10000) + "F", pan = "AABFR" + (Math.Abs(tag.GetHashCode()) % 9000 + 1000) + "Q";
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["tan"] = tan;
            // The company's TAN is set before the sign-up, so the deductor added below matches it.
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            string contractor = Guid.NewGuid().ToString();
            // A supplier with the new PAN, which identifies the deductee read back at the end.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", new AbIPartyMaster { id = contractor, name = "Ravi Builders " + tag.Substring(0, 6), pan = pan,
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "4 Canal Road", country = "IN" } });
            // Quarters before this one (this quarter's return may be another class's on the shared company).
            DateTime earlier = DateTime.Today.AddMonths(-6), later = DateTime.Today.AddMonths(-3);
            // Six months back, 2 %: 200 TDS.
            PaymentWithTds(contractor, earlier.ToString("yyyy-MM-dd"), "7d1f194c-0000-4000-8000-00000000194c", 2);
            // Three months back, 10 %: 1000 TDS, under a second section id.
            PaymentWithTds(contractor, later.ToString("yyyy-MM-dd"), "7d1f194f-0000-4000-8000-00000000194f", 10);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The TDS server is started on the express_tds_url setting.
            using (StandInServer tds = OutsideServices.Start(company, router, "express_tds_url"))
            {
                // The OTP call's answer is the verification id, passed back with the OTP the
                // router recorded for the mobile.
                string verification = company.CallOk("ABDataService", "ExpressTDS_GetOTPForSignup?mobile_no=" + mobile + "&email=tds." + tag + "@example.com");
                company.CallOk("ABDataService", "ExpressTDS_Signup?otp=" + router.ExpressTds.SentOtp[mobile] + "&otp_verification_id=" + verification,
                    new JObject { ["mobile_no"] = mobile, ["email"] = "tds." + tag + "@example.com", ["full_name"] = "Vikram Joshi", ["password"] = "Tds#" + tag.Substring(0, 8) });
                // The account the router keeps for the mobile holds the deductors, deductees,
                // transactions and returns read below.
                ExpressTdsStandIn.Account account = router.ExpressTds.Accounts[mobile];
                // The TAN's deductor at the service (the one the company keeps from an earlier sign-up, if any).
                string kept = company.Scalar("select ifnull(deductor_id, '') from con_setup_general where company_id = @c");
                account.Deductors.Add(new JObject { ["id"] = kept != "" ? kept : "ded" + tag.Substring(0, 6), ["tan"] = tan, ["name"] = "Vikram Joshi" });
                // Transactions from the earlier to the later date are sent; the finally block puts
                // the deductor id back even if the call fails.
                try { company.Call("ABDataService", "ExpressTDS_AddTransaction?from_date=" + earlier.ToString("yyyy-MM-dd") + "&to_date=" + later.ToString("yyyy-MM-dd")); }
                // The company keeps the deductor it found as it was for the other classes (ExportJobTests reads its own).
                finally { company.Scalar("update con_setup_general set deductor_id = " + (kept != "" ? "'" + kept + "'" : "null") + " where company_id = @c"); }

                // The contractor is one deductee; the 194C deduction and the 194J one three months later each in their quarter's 26Q return.
                JObject deductee = account.Deductees.Single(d => (string)d["pan"] == pan);
                // Financial-year quarter from April: for April (4 + 8) % 12 / 3 + 1 gives Q1, for
                // July Q2, for January (9 / 3 + 1) Q4, and for March (11 / 3 + 1) Q4.
                Func<DateTime, string> quarter = d => "Q" + ((d.Month + 8) % 12 / 3 + 1);
                // The deductee's transactions are sorted by payment date. Rates 2 and 10 appear as
                // 200 and 1000, and each transaction's return must be the quarter of its own
                // payment date.
                Assert.Equal(new[] { "194C|200|" + quarter(earlier), "194J(b)|1000|" + quarter(later) },
                    account.Transactions.Where(t => (string)t["deductee_id"] == (string)deductee["id"]).OrderBy(t => (string)t["payment_date"])
                        .Select(t => t["nature_of_payment_id"] + "|" + t["tds_rate_b100"] + "|" + account.Returns.Single(r => (string)r["id"] == (string)t["return_id"])["quarter"]));
            }
        }
    }
}
