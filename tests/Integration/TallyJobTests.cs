/*
 * Reads the day book for today through the running host and checks one sales invoice in it: its
 * lines carry its voucher number, debits and credits each total 11200, and one line posts 10000 to
 * Sales. A day with no vouchers must answer with the error return code.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>The day book a Tally export takes, through the running host: a sales invoice's postings with their ledgers.</summary>
    [Collection("Company")]
    public class TallyJobTests
    {
        private readonly CompanyFixture company;

        public TallyJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Day_book_for_Tally_carries_the_days_invoice_postings_balanced()
        {
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // Today's day book holds every voucher the shared company has for the day, so only the
            // lines whose vid is this invoice's id are kept.
            JArray lines = new JArray(JArray.Parse(company.CallOk("ABDataService", "GetDayBookForTally?from_date=" + today + "&to_date=" + today)).Where(l => (string)l["vid"] == invoice[0]));

            Assert.Equal(invoice[1], (string)lines[0]["vno"]);
            Func<int, double> side = dc => lines.Where(l => (int)l["debit_credit"] == dc).Sum(l => (double)l["amount"]);
            Assert.Equal(11200.0, side((int)AbDebitCredit.Debit));
            Assert.Equal(11200.0, side((int)AbDebitCredit.Credit));
            Assert.Contains(lines, l => (string)l["ledger_name"] == "Sales" && (double)l["amount"] == 10000);

            // A day without vouchers has nothing to export.
            JObject none = company.Call("ABDataService", "GetDayBookForTally?from_date=2001-01-01&to_date=2001-01-01");
            Assert.Equal((int)APIReturnCode.Error, (int)none["ReturnCode"]);
        }
    }
}
