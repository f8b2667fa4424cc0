/*
 * Prints a purchase invoice, a cash payment voucher and a hand-built journal voucher through the
 * JobDocuments helpers and checks that each PDF carries the document's id in its main data, with
 * the purchase invoice also carrying its built-in format id and the vendor's name.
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
    /// Prints of accounting documents in their built-in formats (a purchase invoice, a payment voucher, a journal
    /// voucher) and a report mailed through the mail stand-ins, through the host.
    /// </summary>
    [Collection("Company")]
    public class PrintJobs6Tests
    {
        private readonly CompanyFixture company;

        public PrintJobs6Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Purchase_invoice_payment_and_journal_vouchers_print_in_their_built_in_formats()
        {
            // Party and item names share five chars of a fresh GSTIN, so each run finds its own
            // names in the PDF.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), gstin = OutsideServices.NewGstin("29");
            string vendor = JobDocuments.Party(company, "Vendor", "Vendor " + gstin.Substring(2, 5), gstin, "29");
            string item = JobDocuments.TaxedItem(company, "847130", "Router " + gstin.Substring(2, 5), today, OutsideServices.NewGstin("29"), 1, 100);
            string purchase = JobDocuments.Invoice(company, "PurchaseInvoice", today, vendor, gstin, AbSalesGSTType.B2B, item, 2, 400, "Purchase");
            string pdf = JobDocuments.Printed(company, "PURCHASE_INVOICE", purchase);
            Assert.StartsWith("%PDF", pdf);
            // The PDF is expected to name the purchase invoice's built-in format id.
            Assert.Contains("00000000-0000-4000-8000-000000000010", pdf);
            Assert.Contains(purchase, JobDocuments.MainData(pdf));
            Assert.Contains("Vendor " + gstin.Substring(2, 5), pdf);

            // Cash and Rent are looked up by name among the company's ledgers; the payment voucher
            // of 75 posts between the same two.
            string cash = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), rent = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Rent'");
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), payment = JobDocuments.CashBankVoucher(company, "Payment", "Rent", "Cash", 75);
            Assert.Contains(payment, JobDocuments.MainData(JobDocuments.Printed(company, "PAYMENT", payment)));

            // A balanced journal: Rent debited and Cash credited 300 each, in both foreign and
            // local amounts, at the company's default location.
            var journal = new AbIJournalVoucher { id = Guid.NewGuid().ToString(), vdate = today, };
            journal.location.id = location;
            foreach (var side in new[] { Tuple.Create(rent, AbDebitCredit.Debit), Tuple.Create(cash, AbDebitCredit.Credit) })
            {
                var line = new AbLedgerDetail { id = Guid.NewGuid().ToString(), debit_credit = side.Item2, amount_fc = 300, amount_lc = 300 };
                line.ledger.id = side.Item1;
                journal.ledger_detail.Add(line);
            }
            // is_new_mode=true saves it as a new voucher under the id set above, which is then
            // printed as JOURNAL_VOUCHER.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", journal);
            Assert.Contains(journal.id, JobDocuments.MainData(JobDocuments.Printed(company, "JOURNAL_VOUCHER", journal.id)));
        }
    }
}
