/*
 * Checks that a pay slip is mailed to an employee. The test imports an employee with a unique code
 * and email, reads the employee's id back from the database, and saves one month's payroll row for
 * that id. It then starts the SMTP listener and the mail-service listener on one router and asks
 * the host to generate the slip with the send-email action. The one captured message is checked
 * for its recipient, subject, greeting and attachment.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>The pay slip of a processed month mailed to the employee through the running host to the SMTP stand-in, printed as a PDF.</summary>
    [Collection("Company")]
    public class PaySlipMailJob10Tests
    {
        private readonly CompanyFixture company;

        public PaySlipMailJob10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Pay_slip_of_a_processed_month_is_mailed_to_the_employee_with_its_PDF()
        {
            // The code is built from the time down to hundredths of a second, so the employee code
            // and email differ between runs that share the company's database, and the lookup by
            // code finds one row.
            string code = "M" + DateTime.Now.ToString("HHmmssff"), email = "slip." + code.ToLowerInvariant() + "@example.com";
            company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(new JArray(new JObject
            {
                ["name"] = "Employee " + code, ["code"] = code, ["joining_date"] = "01/11/2026", ["current_email"] = email, ["sal_ctc"] = "30000", ["sal_in_hand"] = "27000",
            }).ToString(Formatting.None)));
            string emp = company.Scalar("select id from mst_employee where company_id = @c and code = '" + code + "'");
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=11&for_year=2026", new JArray(new JObject
            {
                ["emp_id"] = emp, ["paid_days"] = 30, ["ctc"] = 30000, ["in_hand"] = 27000, ["misc1"] = 27000, ["net_payable"] = 27000,
            }));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            StandInServer mail_service;
            // StartMail sets mail_service through its out parameter, so the second using can only
            // come after this call; both listeners are disposed when the block ends, which frees
            // their addresses for the next run.
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, router, out mail_service))
            using (mail_service)
            {
                company.CallOk("ABReportService", "GeneratePaySlip?view_id=&action=" + PrintOption.SendEmail, new JObject { ["month"] = 11, ["year"] = 2026, ["employees_ids"] = emp });
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal(email, mail.To.Single());
                Assert.Equal("Pay Slip for the month of " + ABConvert.GetMonthName(11, true) + "-2026", mail.Header("Subject"));
                Assert.Contains("Dear Employee " + code, mail.Body);
                Assert.Contains("filename=", mail.Data);
                // The blank line before the expected text ends a MIME part's headers, so this
                // matches an attachment body that begins with this base64 prefix, not the text
                // appearing anywhere else.
                Assert.Contains("\r\n\r\nJVBERi0", mail.Data);
            }
        }
    }
}
