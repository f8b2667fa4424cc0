/*
 * Saves documents whose stored type differs from the endpoint they came through, reads the stored
 * type or id back, and prints them by the type names the host keys them under. Mail checks capture
 * messages through an SMTP object started inside the test and disposed at its end; the reminder
 * test also routes texts through the same router. JobDocuments helpers build parties, items and
 * simple vouchers and pull a PDF's main data, while Location re-reads the default location on each
 * access.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Prints of documents kept under their own types, through the host: a sales invoice saved as Sales printed and
    /// mailed with its PDF, a journal made while reconciling the bank (JournalVoucher) and a party's receipt against
    /// bills (Receipt, kept in tr_payment) printed in their built-in formats; a party's payment (and its cheque) and a receipt
    /// voucher printed under the types they are saved as; a customer's payment reminder of each print type mailed with its
    /// PDF, and texted with the balance.
    /// </summary>
    [Collection("Company")]
    public class PrintJobs7Tests
    {
        private readonly CompanyFixture company;

        public PrintJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Re-read from mst_location on every get, taking one default location of the company.
        /// </summary>
        private string Location
        {
            get { return company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"); }
        }

        /// <summary>
        /// Checks the save through the sales invoice endpoint, the type it is stored under, a print
        /// by that type and the voucher mail in one run.
        /// </summary>
        [Fact]
        public void A_sales_invoice_saved_as_Sales_prints_and_is_mailed_with_its_PDF()
        {
            // tag is five chars of a fresh GSTIN, reused in party name, item name and mail address
            // so each run's rows and mail can be told apart.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), gstin = OutsideServices.NewGstin("29"), tag = gstin.Substring(2, 5);
            string buyer = JobDocuments.Party(company, "Customer", "Buyer " + tag, gstin, "29");
            string item = JobDocuments.TaxedItem(company, "847130", "Printer " + tag, today, OutsideServices.NewGstin("29"), 1, 100);
            // Built by hand as a B2B sale with the buyer's GSTIN and the mail address the voucher
            // mail is later sent to.
            var sale = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = today, party_gst_no = gstin, party_email = "buyer." + tag + "@example.com", gst_type = (int)AbSalesGSTType.B2B };
            sale.party.id = buyer;
            sale.location.id = Location;
            sale.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // 500 taxable at the 12% tax code gives 60 tax, so bill value and bill amount are both
            // 500 + 60 = 560.
            sale.document_billing_charges.taxable_total = 500; sale.document_billing_charges.tax_amount_total = 60;
            sale.document_billing_charges.bill_value = sale.document_billing_charges.bill_amount = 560;
            // One line of 1 × 500, whose unit, tax code and posting ledger are looked up by NOS,
            // rate 12 and the name Sales.
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 1, rate = 500, amount = 500, taxable = 500 };
            line.item.id = item; line.warehouse.id = sale.warehouse.id;
            line.unit.id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            line.tax.id = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1");
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1");
            sale.item_detail.Add(line);
            // Saved through SaveUpdate_SalesInvoice, yet the tr_invoice row gets the Sales type,
            // which is why the print below asks for SALES.
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", JobDocuments.Body(sale));
            Assert.Equal(((int)AbMenuMaster.Sales).ToString(), company.Scalar("select vtype from tr_invoice where id = '" + sale.id + "'"));

            string pdf = JobDocuments.Printed(company, "SALES", sale.id);
            Assert.StartsWith("%PDF", pdf);
            // The PDF is expected to carry that built-in format's id.
            Assert.Contains("00000000-0000-4000-8000-000000000005", pdf);
            Assert.Contains(sale.id, JobDocuments.MainData(pdf));

            // Mail settings for the Sales type: the PDF goes as an attachment, and subject and
            // message hold placeholders.
            company.CallOk("ABConfigurationService", "SaveEmail_SMSConfiguration", new AbEmail_SMSConfiguration
            {
                vtype = (int)AbMenuMaster.Sales, email_attachment_option = AbEmail_AttachmentOption.ATTACHMENT,
                email_subject = "Invoice <Document_No>", email_message = "Dear <Party_Name>, our invoice is attached.",
            });
            // The router logs to TextWriter.Null; StartMail returns the SMTP capture and hands
            // back the mail service, and both usings dispose them when the block ends.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                company.CallOk("ABUtilityService", "SendVoucherEmail?vtype=Sales&vid=" + sale.id);
                // Exactly one mail is expected, addressed to party_email, with a named attachment
                // whose base64 body follows the blank line after its part headers.
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("buyer." + tag + "@example.com", mail.To.Single());
                Assert.Contains("filename=", mail.Data);
                Assert.Contains("\r\n\r\nJVBERi0", mail.Data);
            }
        }

        /// <summary>
        /// A journal made by SaveRecoAdditionalVoucher and a party receipt saved through the bill
        /// payment endpoint both print in their built-in formats.
        /// </summary>
        [Fact]
        public void A_reconciliation_journal_and_a_party_receipt_print_in_their_built_in_formats()
        {
            // The random narration is how the journal row is found afterwards, since the save
            // gives the test no id.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), narration = "bank charges " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var voucher = new ABBankStatementVoucherInfo { vdate = today, narration = narration };
            voucher.location.id = Location;
            // Rent debited and Cash credited 40 each.
            foreach (var side in new[] { Tuple.Create("Rent", AbDebitCredit.Debit), Tuple.Create("Cash", AbDebitCredit.Credit) })
            {
                var line = new AbLedgerDetail { id = Guid.NewGuid().ToString(), debit_credit = side.Item2, amount_fc = 40, amount_lc = 40 };
                line.ledger.id = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + side.Item1 + "'");
                voucher.ledger_detail.Add(line);
            }
            company.CallOk("ABDataService", "SaveRecoAdditionalVoucher", voucher);
            // The reconciliation voucher lands in tr_journal with the JournalVoucher type and is
            // printed as JOURNAL.
            string journal = company.Scalar("select id from tr_journal where company_id = @c and narration = '" + narration + "' and vtype = " + (int)AbMenuMaster.JournalVoucher);
            string pdf = JobDocuments.Printed(company, "JOURNAL", journal);
            Assert.Contains("00000000-0000-4000-8000-000000000059", pdf);
            Assert.Contains(journal, JobDocuments.MainData(pdf));

            string gstin = OutsideServices.NewGstin("29"), receipt = Guid.NewGuid().ToString();
            string party = JobDocuments.Party(company, "Customer", "Payer " + gstin.Substring(2, 5), gstin, "29");
            // Sent as raw JSON with empty voucher_number, common_property and payment_detail, so
            // it settles no bills; 250 is its total.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = receipt, ["vdate"] = today, ["party"] = new JObject { ["id"] = party },
                ["cash_bank"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'") }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 250.0, ["payment_detail"] = new JArray(),
            });
            // Printed as RECEIPT_VOUCHER, the PDF is expected to carry the built-in format id and
            // the payer's name.
            pdf = JobDocuments.Printed(company, "RECEIPT_VOUCHER", receipt);
            Assert.Contains("00000000-0000-4000-8000-000000000069", pdf);
            Assert.Contains(receipt, JobDocuments.MainData(pdf));
            Assert.Contains("Payer " + gstin.Substring(2, 5), pdf);
        }

        [Fact]
        public void A_party_payment_its_cheque_and_a_receipt_voucher_print_under_the_types_they_are_saved_as()
        {
            // receipt is a cash/bank Receipt voucher of 450 made by JobDocuments.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), payment = Guid.NewGuid().ToString(), receipt = JobDocuments.CashBankVoucher(company, "Receipt", "Cash", "Rent", 450);
            // Payment and Receipt are the types of the cash/bank vouchers (tr_cash_bank) and of a party's payments (tr_payment) alike.
            company.CallOk("ABDataService", "SaveUpdate_PartyBillPaymentReceipt?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = payment, ["vdate"] = today, ["party"] = new JObject { ["id"] = JobDocuments.Party(company, "Vendor", "Payee " + payment.Substring(0, 6), "", "27") },
                ["cash_bank"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'") }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["total_fc"] = 700.0, ["payment_detail"] = new JArray(),
            });
            // The party payment, for a vendor with no GSTIN in state 27 and a total of 700, prints
            // as PAYMENT with its id in the main data.
            Assert.Contains(payment, JobDocuments.MainData(JobDocuments.Printed(company, "PAYMENT", payment)));
            // Its cheque (print_type 0).
            Assert.Contains(payment, company.CallOk("ABUtilityService", "GetDocumentPrintData?vtype=PAYMENT&voucher_id=" + payment + "&print_type=0&with_schema=false"));
            // The cash/bank receipt prints under RECEIPT_VOUCHER.
            Assert.Contains(receipt, JobDocuments.MainData(JobDocuments.Printed(company, "RECEIPT_VOUCHER", receipt)));
        }

        [Fact]
        public void A_payment_reminder_of_each_print_type_is_mailed_with_its_PDF_and_the_account_confirmation_texted_with_the_balance()
        {
            string email = "remind." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com", today = DateTime.Today.ToString("yyyy-MM-dd");
            // This SalesInvoice overload also sets the buyer's mail and phone; its first element
            // is the invoice id, from which the party is read.
            string party = company.Scalar("select party_id from tr_invoice where id = '" + JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), email, "9822233344")[0] + "'");
            // The reminder covers today only, for the one party, with every filter left empty;
            // print_type and action are appended per call.
            string reminder = "GeneratePaymentReminder?period_from=" + today + "&period_to=" + today + "&party_ids=" + party + "&view_id=&payment_link=None&cc_email=&salesman_ids=&territory_ids=&party_category_ids=";
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            // Mail and SMS share one router, and all three services are disposed together at the
            // block's end.
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            using (OutsideServices.Start(company, router, "sms_gateway_url"))
            {
                // 0 the outstanding bills, 1 the ledger statement, 2 the account confirmation.
                foreach (int print_type in new[] { 0, 1, 2 })
                {
                    company.CallOk("ABReportService", reminder + "&print_type=" + print_type + "&action=SendEmail");
                }
                // One mail per print type: three reach the address, each with an attachment part.
                Assert.Equal(3, smtp.Messages.Count(m => m.To.Single() == email && m.Data.Contains("\r\n\r\nJVBERi0")));
                company.CallOk("ABReportService", reminder + "&print_type=2&action=SendSMS");
                // Exactly one text goes to the party's number, and it must state the balance in
                // this exact form.
                Assert.Contains("a sum of Rs.₹ 11,200.00", router.Sms.Messages.Single(m => m.Number == "9822233344").Text);
            }
            // Each is-not-null test counts 1 when true, so 2 means both last_email_date and
            // last_sms_date were stamped on the party.
            Assert.Equal("2", company.Scalar("select (last_email_date is not null) + (last_sms_date is not null) from mst_party where id = '" + party + "'"));
        }
    }
}
