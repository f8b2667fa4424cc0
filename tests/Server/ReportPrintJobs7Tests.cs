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
    /// Reports laid out as files (the trial balance as a PDF, the GSTR-1 dashboard as a workbook) and a report mailed
    /// as a PDF by SendReport, through the host. The layout runs in a Windows Forms grid: the host needs an X display.
    /// </summary>
    [Collection("Company")]
    public class ReportPrintJobs7Tests
    {
        private readonly CompanyFixture company;

        public ReportPrintJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static JObject ThisMonth()
        {
            // Serialising AbIReportFilter gives every criterion of the filter. Only the period is
            // switched on and filled here: from the first of the current month (yyyy-MM-01)
            // through today, both as yyyy-MM-dd.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["applicable"] = filter["period_to"]["applicable"] = true;
            filter["period_from"]["value"] = DateTime.Today.ToString("yyyy-MM-01"); filter["period_to"]["value"] = DateTime.Today.ToString("yyyy-MM-dd");
            return filter;
        }

        [Fact]
        public void Trial_balance_prints_as_a_PDF_and_the_GSTR1_dashboard_exports_to_a_workbook()
        {
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            JObject filter = ThisMonth();
            // head posts the filter to the report operation with an empty view_id appended. It
            // takes the first four entries of the DocumentFile array as bytes and decodes them as
            // ASCII, which is enough to tell a PDF ("%PDF") from a zip-based workbook ("PK").
            Func<string, string> head = op => System.Text.Encoding.ASCII.GetString(company.Call("ABReportService", op + "&view_id=", filter)["DocumentFile"].Take(4).Select(b => (byte)b).ToArray());
            Assert.Equal("%PDF", head("GetReportPrintPDF?report_type=" + AbMenuMaster.RPT_TRIAL_BALANCE));
            Assert.StartsWith("PK", head("GetReportPrintExportDetailToExcel?report_type=" + AbMenuMaster.RPT_GSTR1_Dashboard));
        }

        [Fact]
        public void Trial_balance_is_mailed_as_a_PDF_through_the_mail_server()
        {
            JObject filter = ThisMonth();
            string template = Uri.EscapeDataString(new JObject { ["mode"] = (int)ABCommunicationMode.Email, ["subject"] = "Trial balance of the month", ["message"] = "Attached." }.ToString(Newtonsoft.Json.Formatting.None));
            string send = "SendReport?report_type=" + AbMenuMaster.RPT_TRIAL_BALANCE + "&view_id=&report_send_to=" + ABNotificationSendTo.customer + "&template=" + template + "&fix_email_phone=";
            // send ends with an empty fix_email_phone, so this first call has no address and must
            // be answered InvalidData; the second call appends an address to the same text.
            Assert.Equal((int)APIReturnCode.InvalidData, (int)company.Call("ABUtilityService", send, filter)["ReturnCode"]);

            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                company.CallOk("ABUtilityService", send + "accounts@example.com", filter);
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("accounts@example.com", mail.To.Single());
                Assert.Equal("Trial balance of the month", mail.Header("Subject"));
                Assert.Contains("filename=", mail.Data);
                // The blank line ends the attachment part's headers, so the part's encoded body
                // must begin right after it with this fixed text.
                Assert.Contains("\r\n\r\nJVBERi0", mail.Data);
            }
        }
    }
}
