/*
 * Drives payroll, HR, CRM and support-side jobs of a running host through the shared
 * CompanyFixture. Each test calls service operations with Call, CallOk or Send, and reads or
 * writes the database directly with Scalar. Every test in the collection shares the fixture and
 * its company, so each test makes its rows unique with a time-of-day stamp or a fresh GUID, then
 * finds them again by that value rather than by count or position. ImportEmployee is the usual
 * first step of the payroll tests. The support-side tests insert rows straight into the support
 * schema and read them back through GetCRMReport, using CrmReport and CrmManager.
 * LinkLedgerAttribute rewrites the company's finance setup, so later tests see the attributes it
 * leaves behind.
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
    /// HR payroll and CRM jobs through the running host, on the company of the "Company" collection:
    /// an employee made by the employee master import, a month's attendance feeding the payroll, a month's payroll worked out and posted,
    /// a skill set saved, short listed, shown and deleted, an expense claim listed and one without lines refused, a sales target allocated by month, a CRM task saved, shown and deleted, an account in the conversion analysis,
    /// a trial registered through a partner with its scheduled call, a dead account discontinued, employees as a ledger attribute's values, a department numbered,
    /// the partner dashboard, technical queries, customer meetings and the account manager change log.
    /// </summary>
    [Collection("Company")]
    public class HrCrmJobsTests
    {
        /// <summary>
        /// The one fixture instance of the "Company" collection. Everything a test saves stays in
        /// its company for the tests that run after it, which is why the tests never expect a list
        /// to hold only their own rows.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes in the collection fixture. Every test class in the "Company" collection
        /// receives this same instance, so no state is reset between tests.
        /// </summary>
        public HrCrmJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID string. It is sent as the id of records saved with is_new_mode=true, and
        /// its first few characters are used as a unique suffix in names, codes and e-mail logins.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>An employee imported with a salary structure from 1 Nov 2026 (posted at a branch when one is named); its id from the employee short list.</summary>
        private string ImportEmployee(string code, string branch = "")
        {
            // A one-row employee import: a JSON array serialised without indentation. The phone is
            // "98" plus the code left-padded with zeros to eight characters, so a seven-character
            // code such as "H101530" gives "980H101530". Salary figures are fixed: CTC 30000, in
            // hand 27000, and the two misc parts 20000 and 10000, which later tests read back as
            // the basic. An empty branch string means no branch is named.
            string rows = new JArray(new JObject
            {
                ["name"] = "Employee " + code, ["code"] = code, ["joining_date"] = "01/11/2026", ["current_phone"] = "98" + code.PadLeft(8, '0'),
                ["sal_ctc"] = "30000", ["sal_in_hand"] = "27000", ["sal_misc1"] = "20000", ["sal_misc2"] = "10000", ["branch"] = branch,
            }).ToString(Newtonsoft.Json.Formatting.None);
            // The rows go as a single JSON string value (a JValue wrapping the serialised text),
            // not as a JSON array. Call is used instead of CallOk so the answer's fields can be
            // checked here with the whole answer as the failure message.
            JObject answer = company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows));
            // IDValue counts the rows imported, so "1" means the single row went in. Failing
            // either condition prints the full answer to help diagnosis.
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success && (string)answer["IDValue"] == "1", answer.ToString());
            // The id is taken from the employee short list, matched by code. The code is not read
            // from the import answer. Each caller builds its code from its own prefix plus the
            // time of day, so the code picks out just this employee.
            JArray employees = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Employee&new_id=&master_type=Employee"));
            // Single throws if no row, or more than one row, carries the code. That makes a
            // repeated code within the same second fail here rather than later.
            return (string)employees.Single(e => (string)e["code"] == code)["ID"];
        }

        [Fact]
        public void Imported_employee_month_attendance_feeds_the_payroll_whose_figures_come_back()
        {
            // A code of "H" plus HHmmss. Other tests use other prefixes, so employees imported in
            // the same second still get distinct codes.
            string emp = ImportEmployee("H" + DateTime.Now.ToString("HHmmss"));

            // One month's attendance for the new employee: four holidays, one day of leave with
            // pay, two days without pay and three overtime hours. is_new_mode=true creates the row
            // rather than editing one.
            company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(new JObject
            {
                ["employee_id"] = emp, ["month"] = 11, ["year"] = 2026, ["holidays"] = 4, ["leave_with_pay"] = 1, ["leave_without_pay"] = 2, ["ot_hours"] = 3,
            }));
            // The same filter is read before and after the payroll is saved. employees_ids takes
            // one id here; a later test shows it also takes a comma-separated list.
            var filter = new JObject { ["month"] = 11, ["year"] = 2026, ["employees_ids"] = emp };
            // Display_MonthlyAttendanceProcess returns one row per employee. Single both picks
            // this employee's row and checks that exactly one row matched.
            JToken attendance = JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", filter)).Single();
            Assert.Equal(2.0, (double)attendance["leave_without_pay"]);
            Assert.Equal("Attendance Processed", (string)attendance["status"]);
            // Paid days are worked out by the host from the attendance, not by the test. The test
            // only requires a value strictly between 0 and 30 because days without pay are taken
            // off, then passes that figure back unchanged in the payroll row.
            double paid_days = (double)attendance["paid_days"];
            Assert.True(paid_days > 0 && paid_days < 30);

            // Payroll rows carry the figures the test chooses. Month and year go in the query
            // string. The misc values (18000 and 9000) differ from the imported structure's 20000
            // and 10000, so the TDS check shows which figures were kept.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=11&for_year=2026", new JArray(new JObject
            {
                ["emp_id"] = emp, ["paid_days"] = paid_days, ["ctc"] = 30000, ["in_hand"] = 27000, ["misc1"] = 18000, ["misc2"] = 9000, ["tds"] = 500, ["net_payable"] = 26500,
            }));
            // Re-reading with the same filter shows the row's status moving from "Attendance
            // Processed" to "Salary Processed" once a payroll row exists for that month.
            attendance = JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", filter)).Single();
            Assert.Equal("Salary Processed", (string)attendance["status"]);
            // The TDS report is read for the last day of the month. Its salary_paid is the in_hand
            // sent (27000), not net_payable (26500); tds_deducted and ctc echo 500 and 30000.
            JToken tds = JArray.Parse(company.CallOk("ABDataService", "Display_TDSProcess", new JObject { ["for_date"] = "2026-11-30", ["employees_ids"] = emp })).Single();
            Assert.Equal(27000.0, (double)tds["salary_paid"]);
            Assert.Equal(500.0, (double)tds["tds_deducted"]);
            Assert.Equal(30000.0, (double)tds["ctc"]);
        }

        [Fact]
        public void Month_of_two_employees_is_worked_out_from_attendance_and_salary_and_kept_as_processed()
        {
            // One stamp serves both employees, and the PA and PB prefixes keep their codes apart.
            string stamp = DateTime.Now.ToString("HHmmss"), full = ImportEmployee("PA" + stamp), absent = ImportEmployee("PB" + stamp);
            // January 2027: the second employee was away three days without pay.
            company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(
                new JObject { ["employee_id"] = full, ["month"] = 1, ["year"] = 2027, ["holidays"] = 5 },
                new JObject { ["employee_id"] = absent, ["month"] = 1, ["year"] = 2027, ["holidays"] = 5, ["leave_without_pay"] = 3 }));
            var filter = new JObject { ["month"] = 1, ["year"] = 2027, ["is_process"] = true, ["employees_ids"] = full + "," + absent };
            // Nothing has been saved for this month yet, so these rows are computed figures.
            JArray worked = JArray.Parse(company.CallOk("ABDataService", "Display_PayrollProcess", filter));
            // Picks one employee's row out of a result set. Single throws if the employee is
            // missing or repeated, which doubles as a check on the response.
            Func<JArray, string, JToken> of = (rows, emp) => rows.Single(r => (string)r["employee_id"] == emp);
            // The basic (20,000) is paid for the paid share of the month.
            Assert.Equal(20000.0, (double)of(worked, full)["misc1"]);
            // Three days without pay must leave the second employee paid for less than the whole
            // month.
            Assert.True((double)of(worked, absent)["paid_factor"] < 1);
            // The expected basic is 20000 times the host's paid_factor, rounded to two decimals. A
            // factor of 0.9, for example, would give 18000.
            Assert.Equal(Math.Round(20000 * (double)of(worked, absent)["paid_factor"], 2), (double)of(worked, absent)["misc1"]);

            // Only four fields of each worked row are sent back: employee, paid days, basic and
            // net payable. The host is asked to keep exactly what it computed.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=1&for_year=2027", new JArray(worked.Select(r => new JObject
            {
                ["emp_id"] = r["employee_id"], ["paid_days"] = r["paid_days"], ["misc1"] = r["misc1"], ["net_payable"] = r["net_payable"],
            })));
            // The filter object is changed in place, so the same employees and month are now read
            // as stored rows rather than recomputed.
            filter["is_process"] = false;
            JArray kept = JArray.Parse(company.CallOk("ABDataService", "Display_PayrollProcess", filter));
            // Status and basic are joined per employee, in the order full then absent. A double of
            // 20000 formats as "20000", which is why the first expected text has no decimals.
            Assert.Equal(new[] { "Processed 20000", "Processed " + (double)of(worked, absent)["misc1"] },
                new[] { full, absent }.Select(e => (string)of(kept, e)["status"] + " " + (double)of(kept, e)["misc1"]));
        }

        [Fact]
        public void Net_pay_of_a_month_with_days_without_pay_is_taken_from_the_prorated_salary()
        {
            // Own prefix "NP" so this employee's code cannot clash with the other payroll tests'
            // employees.
            string emp = ImportEmployee("NP" + DateTime.Now.ToString("HHmmss"));
            // Five holidays and four days without pay in the month, with no other attendance
            // entries.
            company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["month"] = 3, ["year"] = 2027, ["holidays"] = 5, ["leave_without_pay"] = 4 }));
            // Worked out without saving (is_process=true). Single ensures one row for the
            // employee.
            JToken worked = JArray.Parse(company.CallOk("ABDataService", "Display_PayrollProcess", new JObject { ["month"] = 3, ["year"] = 2027, ["is_process"] = true, ["employees_ids"] = emp })).Single();
            // The basic (20,000) is paid for the paid share of the month; with no deduction applying, the net pay is that prorated basic.
            Assert.Equal(Math.Round(20000 * (double)worked["paid_factor"], 2), (double)worked["misc1"]);
            // With no deduction, net pay must equal the prorated basic exactly, not the full
            // 20000.
            Assert.Equal((double)worked["misc1"], (double)worked["net_payable"]);
        }

        [Fact]
        public void Processed_month_is_posted_from_the_salary_ledger_to_salary_payable()
        {
            // Two employees for one posting; their lines are expected to merge into one salary
            // total.
            string stamp = DateTime.Now.ToString("HHmmss"), one = ImportEmployee("SA" + stamp), two = ImportEmployee("SB" + stamp);
            // Payroll saved directly, without attendance. The two net amounts, 20000 and 17500,
            // add up to the 37500 expected on each side of the posting.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=2&for_year=2027", new JArray(
                new JObject { ["emp_id"] = one, ["paid_days"] = 24, ["misc1"] = 20000, ["net_payable"] = 20000 },
                new JObject { ["emp_id"] = two, ["paid_days"] = 21, ["misc1"] = 17500, ["net_payable"] = 17500 }));
            // Salary posting for the month at the company's default location, found by is_default
            // = 1. vdate is the month's last day.
            company.CallOk("ABDataService", "SalaryPost", new JObject
            {
                ["month"] = 2, ["year"] = 2027, ["vdate"] = "2027-02-28", ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
            });
            // Sums the posted lines per ledger, ordered by ledger name. Expected: Salary debited
            // 37500.00 and Salary Payable credited 37500.00, with the debit/credit flags as the
            // enum's integer values. The journal is found by its vtype and by the prefix
            // "AutoSalary" plus the posted year and month.
            Assert.Equal("Salary 37500.00 " + (int)AbDebitCredit.Debit + ", Salary Payable 37500.00 " + (int)AbDebitCredit.Credit, company.Scalar(
                "select group_concat(l.name, ' ', round(t.amount, 2), ' ', t.debit_credit order by l.name separator ', ') from tr_journal j " +
                " inner join et_transaction_master t on t.vid = j.id inner join mst_ledger l on l.id = t.gl_id where j.company_id = @c and j.vtype = " + (int)AbMenuMaster.SalaryPost +
                " and j.prefix = 'AutoSalary2027-02'"));
            // Without is_process the rows are the stored ones, now carrying the posting status.
            JArray shown = JArray.Parse(company.CallOk("ABDataService", "Display_PayrollProcess", new JObject { ["month"] = 2, ["year"] = 2027, ["employees_ids"] = one + "," + two }));
            // Every returned row, one per employee, must read "Posted".
            Assert.All(shown, r => Assert.Equal("Posted", (string)r["status"]));
        }

        [Fact]
        public void PF_return_of_a_month_gives_its_two_members_wages_and_shares_in_its_ECR_file()
        {
            // The EA and EB prefixes keep these codes apart from the other payroll tests'.
            string stamp = DateTime.Now.ToString("HHmmss"), one = ImportEmployee("EA" + stamp), two = ImportEmployee("EB" + stamp);
            // Only the second employee has attendance, with three days without pay. The first has
            // no row, and the ECR's days-without-pay column reads 0 for that employee.
            company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = two, ["month"] = 8, ["year"] = 2027, ["leave_without_pay"] = 3 }));
            // As the month worked out: PF on wages up to 15,000 (12 %), the pension's 8.33 % of it kept apart.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=8&for_year=2027", new JArray(
                new JObject { ["emp_id"] = one, ["paid_days"] = 31, ["misc1"] = 20000, ["pf_on"] = 15000, ["pf"] = 1800, ["pf_employer"] = 1950, ["pf_ac10"] = 1249.5, ["net_payable"] = 18200 },
                new JObject { ["emp_id"] = two, ["paid_days"] = 28, ["misc1"] = 10615.38, ["pf_on"] = 10615.38, ["pf"] = 1274, ["pf_employer"] = 1380, ["pf_ac10"] = 884.26, ["net_payable"] = 9341.38 }));

            // The period is sent as two nested objects holding the first and last day of the month
            // in "value". Each exported line is fields joined by "#~#", beginning with an empty
            // UAN. For the first member: EPF 1800, EPS 1249.5 shown as 1250, difference 550. For
            // the second: gross 10615.38 shown as 10615, EPS 884.26 shown as 884, and 1274 - 884 =
            // 390. Only lines holding the stamp are compared, which drops other employees' lines.
            var filter = new JObject { ["period_from"] = new JObject { ["value"] = "2027-08-01" }, ["period_to"] = new JObject { ["value"] = "2027-08-31" } };
            // UAN, name, gross, EPF, EPS and EDLI wages, EPF and EPS remitted, their difference, days without pay, advances refunded.
            Assert.Equal(new[] { "#~#Employee EA" + stamp + "#~#20000#~#15000#~#15000#~#15000#~#1800#~#1250#~#550#~#0#~#0",
                "#~#Employee EB" + stamp + "#~#10615#~#10615#~#10615#~#10615#~#1274#~#884#~#390#~#3#~#0" },
                JArray.Parse(company.CallOk("ABReportService", "GetReportPrintExportDetailToNotepad?report_type=" + (int)AbMenuMaster.RPT_ECR_EPF_R2 + "&view_id=", filter))
                    .Select(l => (string)l).Where(l => l.Contains(stamp)));
        }

        [Fact]
        public void Leave_application_imported_within_the_opening_balance_is_listed_and_one_beyond_it_refused()
        {
            // The code is kept apart from the id because the leave import names the employee by
            // code.
            string code = "L" + DateTime.Now.ToString("HHmmss");
            string emp = ImportEmployee(code);
            // The leave type is looked up by name in this company. Both the opening balance and
            // the application refer to it.
            string casual = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'");
            // Opening balance of three days of this leave for the employee.
            company.CallOk("ABDataService", "SaveUpdate_OpeningLeave", new JArray(new JObject { ["emp_id"] = emp, ["leave_code_id"] = casual, ["nos"] = 3 }));

            // Imports one leave application row, naming the employee by code and the leave type by
            // name. The answer is returned unchecked, so each caller decides whether it should
            // pass or fail.
            Func<string, string, JObject> apply = (from, to) => company.Call("ABImportService", "Import_Master?master_type=LeaveApplication&format=", new JValue(new JArray(new JObject
            {
                ["vdate"] = "24/11/2026", ["employee"] = code, ["leave_code"] = "Casual Leave", ["leave_in"] = "FullDay", ["from_date"] = from, ["to_date"] = to, ["reason"] = "Family function",
            }).ToString(Newtonsoft.Json.Formatting.None)));
            // A two-day full-day span, accepted as one imported row, which leaves one day of the
            // balance of three.
            Assert.Equal("1", (string)apply("25/11/2026", "26/11/2026")["IDValue"]);
            // The month's leave list is filtered here to this employee. Single checks that exactly
            // one application was listed for them.
            JToken leave = JArray.Parse(company.CallOk("ABDataService", "List_LeaveApplication?branch_id=&from_date=2026-11-01&to_date=2026-11-30&master_id="))
                .Single(l => (string)l["employee_id"] == emp);
            // Days are counted from the span, with both ends included.
            Assert.Equal(2.0, (double)leave["days"]);
            Assert.Equal("Casual Leave", (string)leave["leave_name"]);

            // One day is left: two more days are refused.
            JObject refused = apply("27/11/2026", "28/11/2026");
            Assert.Contains("Failed 1", (string)refused["Message"]);
            Assert.Contains("Balance for leave type is 1 only", (string)refused["JsonDataTable"]);
        }

        [Fact]
        public void Skill_set_saved_as_a_common_master_is_offered_in_its_short_list_shown_and_deleted()
        {
            // The name's suffix comes from the id, so the name can be matched against this save
            // alone.
            string id = NewId(), name = "Welding " + id.Substring(0, 6);
            // An empty code in code_config is sent with the save. master_type is the enum's
            // integer value here, while Display and ShortList below name the type as text.
            company.CallOk("ABDataService", "SaveUpdate_CommonMaster?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name, ["master_type"] = (int)AbMenuMaster.SkillSet, ["code_config"] = new JObject { ["code"] = "" }, ["description"] = "Arc and gas",
            });
            // Display by id returns the saved master with its name.
            Assert.Equal(name, (string)JObject.Parse(company.CallOk("ABDataService", "Display_CommonMaster?master_type=SkillSet&id=" + id))["name"]);
            // A function, not a value, so the short list is fetched again after the delete.
            Func<JArray> offered = () => JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=SkillSet&new_id=&master_type=SkillSet"));
            Assert.Equal(name, (string)offered().Single(s => (string)s["ID"] == id)["name"]);
            // The enum is added to the string, which writes its name (SkillSet), not its number.
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.SkillSet + "&id=" + id + "&remark=");
            // The deleted id must be gone from a freshly fetched short list.
            Assert.DoesNotContain(offered(), s => (string)s["ID"] == id);
        }

        [Fact]
        public void Late_in_rule_is_deleted_from_its_table()
        {
            // The rule is saved under a fresh id and found in its table by that id.
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_EmployeeLateInRule?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Late rule " + id.Substring(0, 8), ["code_config"] = new JObject { ["code"] = "" }, ["monthly_allowed_points"] = 3, ["points_1"] = 1,
            });
            // Scalar returns text, so the count is compared as the string "1".
            Assert.Equal("1", company.Scalar("select count(*) from mst_employee_late_early_rule where id = '" + id + "'"));
            // The delete takes a remark in the query string as well as the id.
            company.CallOk("ABDataService", "Delete_EmployeeLateInRule?id=" + id + "&remark=unused");
            Assert.Equal("0", company.Scalar("select count(*) from mst_employee_late_early_rule where id = '" + id + "'"));
        }

        [Fact]
        public void Expense_claim_of_an_employee_is_saved_and_listed_and_one_sent_without_lines_refused()
        {
            // The claim's employee comes from the import, with its own "X" prefix.
            string emp = ImportEmployee("X" + DateTime.Now.ToString("HHmmss"));
            string id = NewId();
            // A claim with one line of 750. The list below reports that line total as the claim's
            // amount.
            company.CallOk("ABDataService", "SaveUpdate_ExpenseClaim?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-11-20", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "Client visit",
                ["detail"] = new JArray(new JObject { ["amount"] = 750, ["remark"] = "Taxi" }),
            });
            // The month's claims across all branches, picked out by the id sent.
            JArray list = JArray.Parse(company.CallOk("ABDataService", "List_ExpenseClaim?branch_id=&from_date=2026-11-01&to_date=2026-11-30&master_id="));
            JToken claim = list.Single(c => (string)c["id"] == id);
            Assert.Equal(emp, (string)claim["emp_id"]);
            // 750 is the sum of the one detail line.
            Assert.Equal(750.0, (double)claim["amount"]);
            // The same save without a detail array fails validation, and its Message names the
            // missing field. Call is used because CallOk would stop on the failure.
            Assert.Equal("Invalid Input : expense_claim.detail", (string)company.Call("ABDataService", "SaveUpdate_ExpenseClaim?is_new_mode=true",
                new JObject { ["id"] = NewId(), ["vdate"] = "2026-11-21", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "No lines" })["Message"]);
        }

        [Fact]
        public void Sales_target_template_is_allocated_by_month_and_shown()
        {
            // The template's id is kept for the allocation, the period list and the evaluation,
            // which all take it.
            string template = NewId();
            // A template for agents with one target common to all, on overall sales, monthly, with
            // a single slab. The code suffix comes from the time of day.
            company.CallOk("ABDataService", "SaveUpdate_TargetTemplate?is_new_mode=true", new JObject
            {
                ["id"] = template, ["name"] = "Agents monthly", ["code_config"] = new JObject { ["code"] = "TG" + DateTime.Now.ToString("HHmmss") },
                ["target_for"] = (int)AbTargetForSales.Agent, ["common_target_for_all"] = true, ["target_on"] = (int)AbTargetOn.Overall,
                ["periodicity"] = (int)AbTargetPeriodicity.Monthly, ["no_of_slab"] = 1,
            });
            // new_id limits the short list to this template, so Single expects one entry.
            JArray templates = JArray.Parse(company.CallOk("ABDataService", "ShortList_TargetTemplate?new_id=" + template));
            // The listed name appends the target-for and target-on choices to the template's name,
            // hence StartsWith.
            Assert.StartsWith("Agents monthly - Common for All Agent | Overall", (string)templates.Single()["name"]);

            // Monthly targets for the first two periods of 2026 in slab 1: 1000 and then 1500,
            // each with an incentive of 2.
            company.CallOk("ABDataService", "SaveTargetAllocation", new JObject
            {
                ["filter"] = new JObject { ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Sales, ["for_year"] = 2026 },
                ["detail"] = new JArray(new JObject { ["period_index"] = 1, ["slab_index"] = 1, ["target"] = 1000, ["incentive"] = 2 },
                                        new JObject { ["period_index"] = 2, ["slab_index"] = 1, ["target"] = 1500, ["incentive"] = 2 }),
            });
            // The template's fixed periods come back as "dd/MM/yyyy - dd/MM/yyyy" ids. Period
            // index 1 is the April month of the year the allocation counts, and index 2 is May.
            JArray periods = JArray.Parse(company.CallOk("ABDataService", "GetTargetAllocationFixPeriod?target_template_id=" + template));
            Assert.Equal(new[] { "01/04/2026 - 30/04/2026", "01/05/2026 - 31/05/2026" }, periods.Select(p => (string)p["id"]));
            // Displaying April's range returns the one allocation row for that period.
            JToken april = JArray.Parse(company.CallOk("ABDataService", "DisplayTargetAllocation", new JObject
            {
                ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Sales, ["for_year"] = 2026, ["from_date"] = "2026-04-01", ["to_date"] = "2026-04-30",
            })).Single();
            // target_1 is slab 1's target, the 1000 given for period 1.
            Assert.Equal(1000.0, (double)april["target_1"]);

            // Evaluated for each agent (the agent master saved as the evaluation reads it): April's target, nothing sold.
            string agent = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Agent?is_new_mode=true", new JObject { ["id"] = agent, ["name"] = "Agent Kamal", ["code_config"] = new JObject { ["code"] = "" } });
            // Evaluation rows come one per agent. Single picks the new agent's row by
            // target_for_id.
            JToken evaluated = JArray.Parse(company.CallOk("ABDataService", "DisplayTargetEvaluation", new JObject
            {
                ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Evaluation_Sales, ["from_date"] = "2026-04-01", ["to_date"] = "2026-04-30",
            })).Single(e => (string)e["target_for_id"] == agent);
            // April's target is 1000. Nothing was sold, so only the target is checked.
            Assert.Equal(1000.0, (double)evaluated["target"]);
        }

        [Fact]
        public void Crm_task_is_saved_shown_and_deleted()
        {
            // The task is saved, displayed and deleted under this id.
            string id = NewId();
            // Reference fields the task does not use are sent as empty objects rather than left
            // out. Start and due times fall on the same day, ninety minutes apart.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Task?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-11-20", ["title"] = "Call back the buyer", ["start_datetime"] = "2026-11-21 10:00:00",
                ["due_datetime"] = "2026-11-21 11:30:00", ["priority"] = (int)ABTaskPriority.High, ["status"] = (int)ABTaskStatus.Saved,
                ["location"] = new JObject(), ["owner"] = new JObject(), ["task_type"] = new JObject(), ["project"] = new JObject(), ["site"] = new JObject(),
                ["stage"] = new JObject(), ["activity"] = new JObject(), ["voucher_number"] = new JObject(), ["common_property"] = new JObject(),
            });
            // Display returns the task object itself, not an array.
            JObject task = JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Task?id=" + id));
            Assert.Equal("Call back the buyer", (string)task["title"]);
            // Priority comes back as the enum's integer value.
            Assert.Equal((int)ABTaskPriority.High, (int)task["priority"]);

            // The delete takes a remark with the id.
            company.CallOk("ABDataService", "ABCRM_Delete_Task?id=" + id + "&remark=done");
            // After the delete, a display of the same id must not report success. Call is used
            // since CallOk would fail on it.
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "ABCRM_Display_Task?id=" + id)["ReturnCode"]);
        }

        [Fact]
        public void Crm_lead_with_a_new_prospect_is_saved_shown_turned_into_an_estimate_and_deleted()
        {
            // The phone is "91" plus hours, minutes, seconds and hundredths. It is reused as a
            // suffix on the group, item and prospect names so each run's rows are distinct.
            string id = NewId(), phone = "91" + DateTime.Now.ToString("HHmmssff"), group = NewId(), item = NewId();
            // One shared empty object fills every reference field the lead leaves unset.
            var none = new JObject();
            // A fresh item group, needed by the item below.
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Printers " + phone });
            // The item takes any one unit of the company as its stock unit, picked with limit 1.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Laser printer " + phone, ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c limit 1"), ["item_group_id"] = group,
            });
            // The lead carries a new prospect inline with an empty prospectID, so the host makes
            // the prospect while saving. One item line of 2 at 15000 makes 30000. The prospect
            // needs its five user-defined fields, sent as empty strings.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Lead?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-11-20", ["description"] = "Wants 10 printers", ["expected_deal_value"] = 50000, ["expected_closure_date"] = "2026-12-15",
                ["prospect"] = new JObject
                {
                    ["name"] = "Sunrise Traders " + phone, ["contact_person"] = "Mr Shah", ["address"] = new JObject { ["phone"] = phone, ["country"] = "IN" },
                    ["code_config"] = new JObject { ["code"] = "", ["code_prefix"] = "" }, ["category_master"] = none, ["udf_list"] = new JArray("", "", "", "", ""),
                },
                ["prospectID"] = none, ["closure_reason"] = none, ["lead_stage"] = none, ["location"] = none, ["owner"] = none, ["partner"] = none, ["source"] = none,
                ["voucher_number"] = none, ["common_property"] = none,
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = item }, ["qty"] = 2, ["rate"] = 15000, ["amount"] = 30000 }),
            });
            // Display returns the lead with the prospect the save created, linked through
            // prospectID.
            JObject lead = JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + id));
            Assert.Equal("Wants 10 printers", (string)lead["description"]);
            Assert.Equal(50000.0, (double)lead["expected_deal_value"]);
            // The created prospect is read from its table by the id the lead now carries.
            Assert.Equal("Sunrise Traders " + phone, company.Scalar("select name from abcrm_mst_prospect where id = '" + (string)lead["prospectID"]["id"] + "'"));

            // The lead becomes an estimate for the prospect, with the lead's item line.
            JObject estimate = JObject.Parse(company.CallOk("ABDataService", "LeadToEstimate?lead_id=" + id));
            // The estimate's bill amount is the lead's single item line, 2 × 15000 = 30000.
            Assert.Equal(30000.0, (double)estimate["document_billing_charges"]["bill_amount"]);
            // The estimate keeps exactly one item line, for the item the lead named.
            Assert.Equal(item, (string)estimate["item_detail"].Single()["item"]["id"]);

            // The delete takes a remark with the id.
            company.CallOk("ABDataService", "ABCRM_Delete_Lead?id=" + id + "&remark=lost");
            // Once deleted, the lead's display answers NoDataFound specifically, not just a
            // failure.
            Assert.Equal((int)APIReturnCode.NoDataFound, (int)company.Call("ABDataService", "ABCRM_Display_Lead?id=" + id)["ReturnCode"]);
        }

        [Fact]
        public void Lead_turned_into_an_estimate_by_a_crm_user_who_may_not_make_the_party_keeps_its_prospect()
        {
            // The rep's login is built from the first eight characters of its id, so each run
            // makes a new user. The prospect name carries a time stamp down to hundredths.
            string id = NewId(), name = "Dawn Traders " + DateTime.Now.ToString("HHmmssff"), rep = NewId(), login = "crm." + rep.Substring(0, 8) + "@example.com";
            var none = new JObject();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Dusk " + name });   // a party without a phone
            // The lead has a new prospect with no phone and no item lines. The prospect is found
            // later by name.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Lead?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-11-20", ["description"] = "Wants a quote", ["item_detail"] = new JArray(), ["prospect"] = new JObject { ["name"] = name,
                    ["address"] = new JObject { ["country"] = "IN" }, ["code_config"] = new JObject { ["code"] = "" }, ["category_master"] = none, ["udf_list"] = new JArray("", "", "", "", "") },
                ["prospectID"] = none, ["closure_reason"] = none, ["lead_stage"] = none, ["location"] = none, ["owner"] = none, ["partner"] = none, ["source"] = none, ["voucher_number"] = none, ["common_property"] = none,
            });
            // A new user of this company only, with this company as its default.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject { ["id"] = rep, ["user_name"] = login, ["email"] = login, ["first_name"] = "Lata", ["last_name"] = "Crm",
                ["password"] = "secret123", ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId });
            // The user's current permissions are read for this company, edited, and then saved
            // back whole.
            JObject permission = JObject.Parse(company.CallOk("ABConfigurationService", "Display_UserPermission?user_id=" + rep + "&company_id=" + company.CompanyId));
            // Only the CRM transaction module is allowed, so the sales side is closed to this
            // user.
            permission["allowed_transaction_modules"] = new JArray((int)AbModules.CRM);
            // Display, new and edit document actions are granted.
            permission["allowed_document_action"] = new JArray((int)AbDocumentRightBasedAction.Display, (int)AbDocumentRightBasedAction.New, (int)AbDocumentRightBasedAction.Edit);
            // company_id_list goes as a URL-escaped JSON array holding this company's id.
            // is_new_mode=false updates the permissions just read.
            company.CallOk("ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=false&user_id=" + rep + "&company_id_list=" + Uri.EscapeDataString("[\"" + company.CompanyId + "\"]") + "&edit_company_id=" + company.CompanyId, permission);
            // Login fields for the new user, with the password passed through
            // ABConvert.EncryptPassword. Send uses them to act as that user instead of the
            // fixture's login.
            JObject as_rep = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["user_id"] = rep, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // The party is refused to a user without the sales module, and the prospect stays active (before, it was made inactive).
            Assert.EndsWith("module in transaction Not Exist", (string)company.Send("ABDataService", "LeadToEstimate?lead_id=" + id, null, as_rep)["Message"]);
            // The same query is run before and after the admin's conversion, since the prospect's
            // inactive flag is what changes.
            string prospect_inactive = "select inactive from abcrm_mst_prospect where name = '" + name + "'";
            Assert.Equal("0", company.Scalar(prospect_inactive));
            // The rep is made inactive once it is no longer needed.
            company.MakeInactive(rep, login);

            // Turned by the admin, the estimate is for a new party of the prospect's name, which takes its place (before, for a party without a phone, such as Dusk ...).
            JObject estimate = JObject.Parse(company.CallOk("ABDataService", "LeadToEstimate?lead_id=" + id));
            // The estimate's party is looked up by id, and its name must be the prospect's name,
            // not that of another party without a phone.
            Assert.Equal(name, company.Scalar("select name from mst_party where id = '" + (string)estimate["party"]["id"] + "'"));
            // After the conversion the prospect is marked inactive.
            Assert.Equal("1", company.Scalar(prospect_inactive));
        }

        [Fact]
        public void Prospect_sent_with_only_its_name_is_listed_and_deleted()
        {
            string id = NewId();
            // Only a name and a contact person are sent, with no address, code or references.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "Moonlight Stores", ["contact_person"] = "Ms Iyer" });
            // master_id limits the list to this prospect.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "ABCRM_List_ProspectCustomer?master_id=" + id)).Single();
            Assert.Equal("Moonlight Stores", (string)listed["name"]);
            Assert.Equal("Ms Iyer", (string)listed["contact_person"]);

            // The delete takes a remark with the id.
            company.CallOk("ABDataService", "ABCRM_Delete_ProspectCustomer?id=" + id + "&remark=duplicate");
            // The row is gone from its table, not just hidden.
            Assert.Equal("0", company.Scalar("select count(*) from abcrm_mst_prospect where id = '" + id + "'"));
        }

        [Fact]
        public void Customer_care_ticket_is_listed_for_its_customer_with_its_urgency_and_deleted()
        {
            string customer = ImportEmployee("C" + DateTime.Now.ToString("HHmmss"));   // an employee is a CRM contact too
            string id = NewId();
            var none = new JObject();
            // The ticket's reference fields other than the customer are empty objects. Urgency
            // goes as the enum's integer value.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_CustomerCareTicket?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-11-20", ["customer"] = new JObject { ["id"] = customer }, ["subject"] = "Printer jams", ["urgency"] = (int)ABCustomerCareUrgency.High,
                ["category"] = none, ["sub_category"] = none, ["location"] = none, ["owner"] = none, ["product_group"] = none, ["project"] = none, ["site"] = none,
                ["status"] = none, ["work_order"] = none, ["voucher_number"] = none, ["common_property"] = none,
            });
            // Tickets are listed for the one customer. Single expects only this ticket, since the
            // customer was just made.
            JToken ticket = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetCustomerCareTicketForCustomer?customer_id=" + customer)).Single();
            Assert.Equal("Printer jams", (string)ticket["subject"]);
            // The list returns urgency as the enum's name, not its number.
            Assert.Equal("High", (string)ticket["urgency"]);

            // The delete takes a remark with the id.
            company.CallOk("ABDataService", "ABCRM_Delete_CustomerCareTicket?id=" + id + "&remark=solved");
            Assert.Equal("0", company.Scalar("select count(*) from abcrm_tr_customer_care_ticket where id = '" + id + "'"));
        }

        [Fact]
        public void Notification_sent_to_a_user_is_pending_for_that_user_until_read()
        {
            // The fixture's own user is both sender and receiver.
            string user = (string)company.LoggedIn["user_id"];
            // A fresh id is appended so the message text picks out this notification.
            string message = "Payroll of Nov ready " + NewId();
            company.CallOk("ABDataService", "Save_NotificationUserToUser", new JObject { ["from_user_id"] = user, ["to_user_id"] = user, ["message"] = message });
            // The pending query is kept as a string and asked again after the notification is
            // read.
            string pending = "Get_PendingNotification?user_id=" + user + "&enterprise_type=0&product_type=0&is_trial=1";
            // Other pending notifications may exist, so the one sent is found by its text and its
            // id taken.
            JToken notice = JArray.Parse(company.CallOk("ABDataService", pending)).Single(n => (string)n["message"] == message);
            // Marking it read takes both the notification id and the user.
            company.CallOk("ABDataService", "MarkRead_Notification?notification_id=" + (string)notice["id"] + "&user_id=" + user);
            // Call is used because the list may come back empty. JsonDataTable may then be null,
            // and the "" keeps DoesNotContain working.
            Assert.DoesNotContain(message, (string)company.Call("ABDataService", pending)["JsonDataTable"] ?? "");
        }

        [Fact]
        public void Audit_query_raised_to_a_user_is_pending_until_an_action_closes_it()
        {
            // The subject is a "Q" plus the time down to milliseconds, which picks out this query
            // among the user's others.
            string user = (string)company.LoggedIn["user_id"];
            string subject = "Q" + DateTime.Now.ToString("HHmmssfff");
            // A query remark for the fixture's user, saved as pending. Status and type go as enum
            // integers.
            company.CallOk("ABDataService", "Save_AuditRemark", new JObject
            {
                ["user_id"] = user, ["subject"] = subject, ["remark"] = "Petty cash of 12 Nov", ["status"] = (int)ABAccountsTaskStatus.Pending, ["type"] = (int)ABAuditRemarkType.Query,
            });
            // pending_only=true asks for queries still open; the same string is asked again after
            // the action.
            string pending = "GetPendingAuditRemark?user_id=" + user + "&type=Query&pending_only=true";
            // The remark's id is taken from the pending list by subject, and the action below is
            // saved against it.
            string id = (string)JArray.Parse(company.CallOk("ABDataService", pending)).Single(r => (string)r["subject"] == subject)["id"];

            // The action closes the query and records its own remark.
            company.CallOk("ABDataService", "Save_AuditRemarkAction", new JObject { ["audit_id"] = id, ["remark"] = "Counted, matches", ["status"] = (int)ABAccountsTaskStatus.Closed });
            // As with notifications, a null JsonDataTable is treated as empty.
            Assert.DoesNotContain(subject, (string)company.Call("ABDataService", pending)["JsonDataTable"] ?? "");
            // The report lists the query by id with its latest action's remark.
            JToken closed = JArray.Parse(company.CallOk("ABDataService", "GetAuditRemarkReport")).Single(r => (string)r["id"] == id);
            Assert.Equal("Counted, matches", (string)closed["last_action"]);
        }

        // The product's own support side (the support database): no operation keeps its team, partners, training topics or
        // sessions, so a test writes them as its screens keep them.

        [Fact]
        public void Partner_directory_report_lists_a_finance_approved_partner_with_its_picture()
        {
            // The partner code uses the time to milliseconds, which picks out this partner in the
            // directory report.
            string partner = NewId(), code = "P" + DateTime.Now.ToString("HHmmssfff");
            // Two inserts in one call: the partner, finance approved and in the Alliance category,
            // and an extension row keyed on the same id with the image column holding the text
            // "PNG".
            company.Scalar("insert into support.partner_onboarding (id, updated_at, partner_code, company_name, first_name, last_name, category, finance_approved) values ('" + partner + "', now(), '"
                + code + "', 'Kale Accounting', 'Sunil', 'Kale', " + (int)AbPartnerCategoryMode.Alliance + ", 1); insert into support.partner_onboarding_extin (id, partner_image) values ('" + partner + "', 'PNG')");
            // The report is asked for through GenericService with an ABCRMFilter, and the partner
            // is found by its code.
            JToken listed = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_PartnerDirectoryService })).Single(p => (string)p["partner_code"] == code);
            // The contact is first and last name joined by a space. The category comes back by
            // name and the approval flag as "Yes".
            Assert.Equal(new[] { "Sunil Kale", "Alliance", "Yes" }, new[] { (string)listed["contact"], (string)listed["category"], (string)listed["finance_approved"] });
            // The image comes back base64-encoded. Decoding it must give the stored bytes, the
            // ASCII text "PNG".
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)listed["partner_image"])));
        }

        [Fact]
        public void Conversion_analysis_lists_an_account_of_the_period_with_its_demo_and_closure()
        {
            // The account's phone, "98" plus time down to hundredths, picks it out in the report.
            // Today's date bounds the report's period.
            string manager = NewId(), phone = "98" + DateTime.Now.ToString("HHmmssff"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // Status 3 and closure reason 4 are what the report reads as Dead and PriceHigh.
            company.Scalar("insert into support.crm_user (id, updated_at, name, user_type) values ('" + manager + "', now(), 'Rao', " + (int)ABCRMUserType.Sales + "); insert into support.ab_accounts "
                + "(updated_at, first_name, last_name, phone_no, status, closure_reason, accounts_manager_id) values (now(), 'Kiran', 'Joshi', '" + phone + "', 3, 4, '" + manager + "'); insert into "
                + "support.ab_accounts_communication (id, updated_at, accounts_id, remark, demo_done, dated) select uuid(), now(), code, 'Demo given', 1, now() from support.ab_accounts where phone_no = '" + phone + "'");
            // The conversion analysis for today, which the account created above falls in.
            JToken listed = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_ConversionAnalysis, from_date = today, to_date = today }))
                .Single(a => (string)a["phone_no"] == phone);
            // The Enterprise column shows the account's first and last name. The manager is shown
            // by name, demo_done as "Yes", and status and closure reason by name.
            Assert.Equal(new[] { "Kiran Joshi", "Rao", "Yes", "Dead", "PriceHigh" }, new[] { (string)listed["Enterprise"], (string)listed["manager"], (string)listed["demo_done"], (string)listed["AStaus"], (string)listed["CloseReason"] });
        }

        [Fact]
        public void Trial_registered_through_a_partner_with_a_WhatsApp_call_scheduled_is_in_progress_in_the_conversion_analysis_with_the_call()
        {
            // Fresh ids give a new manager and a partner code of "P" plus five characters. The
            // phone prefix "93" sets this account apart from the other tests' accounts.
            string manager = NewId(), partner = "P" + NewId().Substring(0, 5), phone = "93" + DateTime.Now.ToString("HHmmssff"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // A sales manager and a partner whose manager_id points at it. The trial below names
            // the partner by code.
            company.Scalar("insert into support.crm_user (id, updated_at, name, user_type) values ('" + manager + "', now(), 'Rao', " + (int)ABCRMUserType.Sales + "); insert into support.partner_onboarding "
                + "(id, updated_at, partner_code, manager_id) values (uuid(), now(), '" + partner + "', '" + manager + "')");
            JObject answer = null;
            // Registration is tried up to three times, each time with a fresh e-mail, for as long
            // as the answer's message names ux_ent_company_code. The loop stops at the first
            // answer without that text.
            for (int attempt = 0; attempt < 3 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
                answer = company.Send("RegistrationService", "RegisterUser", new JObject
                {
                    ["email_user_id"] = "trial." + NewId().Substring(0, 12) + "@example.com", ["password"] = CompanyFixture.Password, ["first_name"] = "Sunil", ["last_name"] = "Patil",
                    ["enterprise_name"] = "Patil Traders", ["business_name"] = "Patil Traders", ["business_type"] = 1, ["contact_number"] = phone, ["city"] = "Nashik", ["state"] = "Maharashtra",
                    ["country"] = "IN", ["pincode"] = "422001", ["enterprise_creation_mode"] = (int)ABEnterpriseCreationMode.NORMAL, ["partner_code"] = partner, ["schedule_datetime"] = "2027-01-05 | 11 AM - 12 PM",
                }, null);
            // The last answer must be a success, whichever attempt gave it.
            CompanyFixture.Ok(answer);
            // The new account is found in today's conversion analysis by the contact number it
            // registered with.
            JToken listed = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_ConversionAnalysis, from_date = today, to_date = today }))
                .Single(a => (string)a["phone_no"] == phone);
            // The account takes the partner's manager. Its status reads "inProg" and one attempt
            // is counted, the call that was scheduled.
            Assert.Equal(new[] { "Rao", "inProg", "1" }, new[] { (string)listed["manager"], (string)listed["AStaus"], (string)listed["Attempt"] });
            // The scheduled communication's time is the schedule's date at the start of its hour
            // range, 11:00.
            Assert.Equal("2027-01-05 11:00", company.Scalar("select date_format(c.schedule_date, '%Y-%m-%d %H:%i') from support.ab_accounts_communication c join support.ab_accounts a on a.code = c.accounts_id where a.phone_no = '" + phone + "'"));
        }

        [Fact]
        public void Account_closed_as_dead_is_listed_by_the_discontinued_leads_report()
        {
            // The "94" phone prefix sets this account apart from the other support tests'
            // accounts.
            string phone = "94" + DateTime.Now.ToString("HHmmssff"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // Status 3 is what the conversion analysis reads as Dead.
            company.Scalar("insert into support.ab_accounts (updated_at, first_name, phone_no, status, closure_reason) values (now(), 'Mohan', '" + phone + "', 3, 4)");
            // Other discontinued accounts may be listed too, so only this phone's presence is
            // checked.
            Assert.Contains(JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_DiscontinuedLead, from_date = today, to_date = today })),
                a => (string)a["phone_no"] == phone);
        }

        [Fact]
        public void Account_closed_for_a_high_price_is_counted_under_price_by_the_lead_analysis_and_given_to_the_closed_accounts_SMS()
        {
            // The new id serves both as the partner's row id and as the account's manager id. The
            // lead analysis grouped by manager therefore shows the partner's company name.
            string manager = NewId(), phone = "95" + DateTime.Now.ToString("HHmmssff"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // Closure reason 4 is what the conversion analysis reads as PriceHigh.
            company.Scalar("insert into support.partner_onboarding (id, updated_at, company_name) values ('" + manager + "', now(), 'Desai " + manager + "'); insert into support.ab_accounts "
                + "(updated_at, first_name, phone_no, status, closure_reason, closure_date, accounts_manager_id) values (now(), 'Mohan', '" + phone + "', 3, 4, now(), '" + manager + "')");
            // misc_num_1 carries the grouping, by manager here. The row is found by the partner
            // company name built from the id.
            JToken counted = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_LeadAnalysis, from_date = today, to_date = today,
                misc_num_1 = (int)AbLeadAnalysisGroupOn.Manager })).Single(r => (string)r["name"] == "Desai " + manager);
            // Dead and Price are 1 each and Test is 0: one dead account closed for price.
            Assert.Equal(new[] { 1.0, 1.0, 0.0 }, new[] { (double)counted["dead"], (double)counted["Price"], (double)counted["Test"] });
            // Closed accounts for the auto SMS with days=0 include one closed today.
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetDataForAutoSMS?status=Closed&days=0")), a => (string)a["phone_no"] == phone);
        }

        /// <summary>
        /// Fetches GetCRMReport for any filter and parses the answer as an array.
        /// </summary>
        private JArray CrmReport(ABCRMFilter filter) => JArray.Parse(company.CallOk("GenericService", "GetCRMReport", filter));

        /// <summary>A sales manager of the team (crm_user) named after a fresh id; its id.</summary>
        private string CrmManager(string name)
        {
            // The id is both the manager's row id and what the caller uses to link rows and filter
            // reports.
            string manager = NewId();
            // Written straight into the support schema as a sales-type CRM user.
            company.Scalar("insert into support.crm_user (id, updated_at, name, user_type) values ('" + manager + "', now(), '" + name + "', " + (int)ABCRMUserType.Sales + ")");
            return manager;
        }

        [Fact]
        public void Partner_dashboard_lists_a_managers_partner_with_the_last_word_with_it()
        {
            // A time-stamped partner code picks out this partner in the dashboard.
            string manager = CrmManager("Joshi"), code = "Q" + DateTime.Now.ToString("HHmmssff");
            // A partner managed by this manager in the Alliance category, with one communication
            // row by the same manager.
            company.Scalar("insert into support.partner_onboarding (id, updated_at, partner_code, company_name, manager_id, category) values (uuid(), now(), '" + code + "', 'Gokhale Tax', '" + manager + "', "
                + (int)AbPartnerCategoryMode.Alliance + "); insert into support.partner_communication (id, updated_at, partner_code, user_id, description) values (uuid(), now(), '" + code + "', '" + manager + "', 'Partner met')");
            // The dashboard for the manager as a sales user, found by the partner's code.
            JToken listed = CrmReport(new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_SalesPartnerworkflow, user_type = ABCRMUserType.Sales, user_id = manager }).Single(p => (string)p["partner_code"] == code);
            // The last communication's text and author, here the manager, are listed with the
            // partner.
            Assert.Equal(new[] { "Gokhale Tax", "Joshi", "Partner met", "Joshi" }, new[] { (string)listed["company_name"], (string)listed["manager_name"], (string)listed["last_communication_description"], (string)listed["last_communication_user"] });
        }

        [Fact]
        public void Technical_query_not_yet_assigned_is_listed_with_who_raised_it()
        {
            // A fresh suffix on the description picks out this query.
            string manager = CrmManager("Pawar"), query = "GSTR-1 upload " + NewId().Substring(0, 8);
            // No assignee is set, only the user who raised it, under the partner code "Q1".
            company.Scalar("insert into support.partner_techquery_task (id, updated_at, partner_code, description, by_user_id) values (uuid(), now(), 'Q1', '" + query + "', '" + manager + "')");
            // The report is asked for without dates, and the raiser is shown by the manager's
            // name.
            Assert.Equal("Pawar", (string)CrmReport(new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_TechnicalQueryPerformance }).Single(q => (string)q["description"] == query)["by_user_name"]);
        }

        [Fact]
        public void Meeting_with_a_customer_is_listed_with_who_met_it_what_was_said_and_the_rating()
        {
            // A fresh suffix on the feedback text picks out this meeting.
            string manager = CrmManager("Kulkarni"), said = "Happy with billing " + NewId().Substring(0, 8);
            // Feedback for the fixture's own enterprise, rated VeryGood, with the manager as the
            // CRM user.
            company.Scalar("insert into support.feedback (id, updated_at, enterprise_id, feedback, rating, crm_user_id) values (uuid(), now(), '" + company.LoggedIn["enterprise_id"] + "', '" + said + "', "
                + (int)ABRating.VeryGood + ", '" + manager + "')");
            // Filtered to the fixture's enterprise. The meeting's feedback comes back as "remark".
            JToken listed = CrmReport(new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_CustomerMeetingAnalysis, enterprise_id = (string)company.LoggedIn["enterprise_id"] }).Single(m => (string)m["remark"] == said);
            // The rating comes back by its enum name under "status".
            Assert.Equal(new[] { "Kulkarni", "VeryGood" }, new[] { (string)listed["crm_user_name"], (string)listed["status"] });
        }

        [Fact]
        public void Account_manager_changed_today_is_in_the_change_log_of_a_period_ending_today()
        {
            // Today's date bounds the report's period on both ends.
            string manager = CrmManager("Shinde"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // The manager is both the one who made the change and the new manager.
            company.Scalar("insert into support.log_support_misc (id, updated_at, crm_user_id, to_manager_id, remark) values (uuid(), now(), '" + manager + "', '" + manager + "', 'Taken over')");
            // Other changes may be listed, so only an entry naming this manager as the new one is
            // required.
            Assert.Contains(CrmReport(new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_ChangeAccountManagerLog, from_date = today, to_date = today }), l => (string)l["to_manager_name"] == "Shinde");
        }

        [Fact]
        public void Employees_are_the_values_of_a_ledger_attribute_linked_to_them_under_the_name_payroll_posting_reads()
        {
            // The employee is imported before the link, so its name must show up as an attribute
            // value.
            string code = "LA" + DateTime.Now.ToString("HHmmss"), emp = ImportEmployee(code);
            // Slot two of the company's ledger attributes becomes "Staff", linked to the employee
            // master.
            LinkLedgerAttribute(company, "Staff", ABAttributeMasterType.MASTER_EMPLOYEE);
            // An employee's id serves as the attribute value's id, and displaying it returns the
            // employee's name.
            Assert.Equal("Employee " + code, (string)JObject.Parse(company.CallOk("ABDataService", "Display_LedgerAttribute?id=" + emp))["name"]);
        }

        /// <summary>The second ledger attribute named and linked to a master in the finance setup, after the first as MasterJobs7Tests names it.</summary>
        internal static void LinkLedgerAttribute(CompanyFixture company, string caption, ABAttributeMasterType master)
        {
            // The whole finance setup is read, and is saved back after two attribute slots are
            // edited.
            JObject finance = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyFinanceSetup?company_id=" + company.CompanyId));
            // Slot 0 is set to "Zone" with no linked master, and slot 1 to the caller's caption
            // and master.
            foreach (var field in new[] { Tuple.Create(0, "Zone", ABAttributeMasterType.None), Tuple.Create(1, caption, master) })
            {
                JToken f = finance["ledger_document_attribute"][field.Item1];
                // Each slot is made applicable and allowed to be blank, with the linked master as
                // its integer type.
                f["caption"] = field.Item2; f["is_applicable"] = true; f["allow_blank"] = true; f["field_master_type"] = (int)field.Item3;
            }
            // The edited setup is saved for the fixture's enterprise and company. It stays in
            // force for every later test.
            company.CallOk("ABConfigurationService", "Update_CompanyFinanceSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, finance);
        }

        [Fact]
        public void Salary_posting_puts_the_employee_s_branch_on_its_lines_under_a_ledger_attribute_linked_to_the_locations()
        {
            // The default location's id goes into the posting, and its name is given as the
            // employee's branch in the import.
            string branch = company.Scalar("select id from mst_location where company_id = @c and is_default = 1"), location = company.Scalar("select name from mst_location where id = '" + branch + "'"),
                emp = ImportEmployee("BR" + DateTime.Now.ToString("HHmmss"), location);
            // Slot two of the ledger attributes now lists locations as its values.
            LinkLedgerAttribute(company, "Branch", ABAttributeMasterType.Location);
            // The two ledgers of the posting track the attribute while this month is posted (the other postings of the class merge their lines).
            Action<bool> tracked = on =>
            {
                foreach (string name in new[] { "Salary", "Salary Payable" })
                {
                    // Each ledger is found by name within the company, then loaded whole.
                    JObject ledger = JObject.Parse(company.CallOk("ABDataService", "Display_Ledger?id=" + company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'")));
                    // Index 1 of attribute_applicable matches slot two in the finance setup.
                    ledger["attribute_applicable"][1] = on;
                    company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=false", ledger);
                }
            };
            // Tracking is on before the payroll save and the posting.
            tracked(true);
            // One employee, a full month at 20000.
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=6&for_year=2027", new JArray(new JObject { ["emp_id"] = emp, ["paid_days"] = 30, ["misc1"] = 20000, ["net_payable"] = 20000 }));
            company.CallOk("ABDataService", "SalaryPost", new JObject
            {
                ["month"] = 6, ["year"] = 2027, ["vdate"] = "2027-06-30", ["location"] = new JObject { ["id"] = branch },
            });
            // Each posted line's ledger name and the name of its second attribute, ordered by
            // ledger. The left join keeps lines with no attribute.
            string posted = company.Scalar("select group_concat(l.name, ' ', a.name order by l.name separator ', ') from tr_journal j inner join et_transaction_master t on t.vid = j.id " +
                " inner join mst_ledger l on l.id = t.gl_id left outer join mst_ledger_attributes a on a.id = t.attribute2_id where j.company_id = @c and j.prefix = 'AutoSalary2027-06'");
            // Tracking is turned off again before the assertion, so the ledgers are restored
            // whatever it finds.
            tracked(false);
            // Both the Salary and the Salary Payable lines carry the employee's branch name.
            Assert.Equal("Salary " + location + ", Salary Payable " + location, posted);
        }

        [Fact]
        public void Department_saved_as_a_common_master_takes_the_code_offered_for_departments_and_the_next_one_is_offered_after_it()
        {
            // Asks for the next department code. A function, so it can be asked again after the
            // save.
            Func<int> offered = () => (int)JObject.Parse(company.CallOk("ABUtilityService", "GetMasterCode?master_type=" + (int)AbMenuMaster.DEPARTMENT + "&parent_id=&is_subledger=false"))["code_no"];
            // The code offered before the save is what the new department should take.
            int code = offered();
            string id = NewId();
            // Saved with an empty code, so it takes the offered number.
            company.CallOk("ABDataService", "SaveUpdate_CommonMaster?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Accounts " + id.Substring(0, 6), ["master_type"] = (int)AbMenuMaster.DEPARTMENT, ["code_config"] = new JObject { ["code"] = "" },
            });
            // The saved department's code number equals the one offered. The next offer is one
            // higher, so a code of 7, for example, gives 8.
            Assert.Equal(new[] { code, code + 1 }, new[] { (int)JObject.Parse(company.CallOk("ABDataService", "Display_CommonMaster?master_type=Department&id=" + id))["code_config"]["code_no"], offered() });
        }

        [Fact]
        public void Training_feedback_is_kept_with_the_topics_covered_of_the_topics_offered()
        {
            // The phone, "97" plus time down to hundredths, picks out this feedback in the check
            // below.
            string enterprise = (string)company.LoggedIn["enterprise_id"], trainer = NewId(), topic = NewId(), phone = "97" + DateTime.Now.ToString("HHmmssff");
            // Three inserts in one call: a trainer, a topic at level 1, and a 30-minute training
            // on that topic for the fixture's enterprise by that trainer.
            company.Scalar("insert into support.crm_user (id, updated_at, name, phone) values ('" + trainer + "', now(), 'Meena', '9700000001'); insert into support.crmtrn_training_topic (id, updated_at, name, level, sequence) values ('"
                + topic + "', now(), 'Sales invoice', 1, 1); insert into support.crmtrn_training_detail (id, updated_at, enterprise_id, level, topic_id, manager_id, duration_in_minute) values (uuid(), now(), '"
                + enterprise + "', 1, '" + topic + "', '" + trainer + "', 30)");
            // The topic is marked trained (1) for the enterprise because a training detail row
            // exists for it.
            Assert.Equal(1, (int)JArray.Parse(company.CallOk("GenericService", "CRMTrn_GetTopicForTrainingFeedback?enterprise_id=" + enterprise)).Single(t => (string)t["id"] == topic)["trained"]);

            // Feedback names the enterprise and trainer by id, gives three ratings as enum
            // integers, and marks the one topic as covered.
            company.CallOk("GenericService", "CRMTrn_SaveTrainingFeedback", new JObject
            {
                ["enterprise"] = new JObject { ["id"] = enterprise }, ["trainer"] = new JObject { ["id"] = trainer }, ["contact_person"] = "Asha Rao", ["phone_no"] = phone,
                ["remark_suggestion"] = "Clear steps", ["overall_satisfaction_level"] = (int)ABRating.VeryGood, ["trainer_behaviour"] = (int)ABRating.Excellent, ["trainer_knowledge"] = (int)ABRating.Good,
                ["topic_list"] = new JArray(new JObject { ["topic"] = new JObject { ["id"] = topic }, ["covered"] = 1 }),
            });
            // The trainer's id, then the three ratings as stored integers, then the topic's
            // covered flag, all joined with spaces.
            Assert.Equal(trainer + " 4 5 3 1", company.Scalar("select concat_ws(' ', f.trainer_id, f.overall_satisfaction_level, f.trainer_behaviour, f.trainer_knowledge, t.covered) from support.crmtrn_feedback f"
                + " join support.crmtrn_feedback_topic t on t.feedback_id = f.id where f.phone_no = '" + phone + "' and t.topic_id = '" + topic + "'"));
        }

        [Fact]
        public void Enquiry_without_a_phone_number_takes_no_campaign_of_another_account_without_one()
        {
            // The e-mail suffix picks out the new enquiry's account. The other account's e-mail is
            // the same with "old." in front.
            string email = "enq." + NewId().Substring(0, 8) + "@example.com";
            // Another account with an empty phone and a campaign source and medium set.
            company.Scalar("insert into support.ab_accounts (phone_no, email_id, first_name, utm_source, utm_medium) values ('', 'old." + email + "', 'Old', 'Stray', 'banner')");
            // The enquiry also has an empty phone number.
            company.CallOk("GenericService", "SaveEnquiry", new JObject { ["name"] = "Neha", ["email"] = email, ["phone_no"] = "", ["description"] = "Needs a demo", ["company"] = "Neha Co" });
            // The new account keeps no campaign (before, the other account's "Stray").
            Assert.Equal("", company.Scalar("select ifnull(utm_source, '') from support.ab_accounts where email_id = '" + email + "'"));
        }

        [Fact]
        public void Chatbot_sales_chat_becomes_a_lead_and_a_support_chat_a_ticket_of_the_callers_enterprise()
        {
            // The mobile is "96" plus time down to hundredths. It is also the suffix of the issue
            // text that finds the ticket.
            string mobile = "96" + DateTime.Now.ToString("HHmmssff"), issue = "Invoice print blank " + mobile;
            // A sales chat carrying interests, team size and software needs.
            company.CallOk("GenericService", "ChatbotInfoUpdate", new ABChatbotInputNew
            {
                Business_type = "Sales", Name = "Kiran Shah", Mobile = mobile, Email = "kiran." + mobile + "@example.com", Other_interests = "GST returns", Team_Size = "5", Software_needs = "Billing",
            });
            // The account is named from the chat, marked "ChatBoat" as its source, and given a
            // remark of the three answers joined by " # ".
            Assert.Equal("Kiran Shah ChatBoat# GST returns # 5 # Billing", company.Scalar("select concat_ws(' ', a.first_name, a.utm_source, r.remark) from support.ab_accounts a"
                + " join support.ab_accounts_remark r on r.accounts_code = a.code where a.phone_no = '" + mobile + "'"));

            // The ticket takes the enterprise of the phone's first user: each registration of a test run gives its user the
            // same phone, so the user has a phone of its own meanwhile.
            string user = " where id = '" + company.LoggedIn["user_id"] + "'", own = "97" + mobile.Substring(2), phone = company.Scalar("select phone_no from enterprise.ent_user" + user);
            try
            {
                // The phone is changed only for the support chat.
                company.Scalar("update enterprise.ent_user set phone_no = '" + own + "'" + user);
                // A support chat naming the user by the temporary phone.
                company.CallOk("GenericService", "ChatbotInfoUpdate", new ABChatbotInputNew { Business_type = "Customer support", Name = "Asha", Existing_Mobile = own, Issue_Description = issue });
            }
            finally
            {
                // The original phone is put back even if the chat call fails.
                company.Scalar("update enterprise.ent_user set phone_no = '" + phone + "'" + user);
            }
            // The ticket takes the fixture's enterprise and the phone the chat gave. It is found
            // by the issue text.
            Assert.Equal(company.LoggedIn["enterprise_id"] + " " + own, company.Scalar("select concat_ws(' ', enterprise_id, phone_no) from support.support_ticket where description like '%" + issue + "%'"));
        }

        [Fact]
        public void Support_agent_with_an_IVR_agent_id_calls_from_the_agents_phone_on_the_products_account_and_the_call_is_logged()
        {
            // The agent's phone and the called number are made from the current time in two
            // different orders.
            string agent = NewId(), phone = "95" + DateTime.Now.ToString("HHmmssff"), to = "98" + DateTime.Now.ToString("ffHHmmss");
            // A support user with its own phone and an IVR agent id.
            company.Scalar("insert into support.crm_user (id, updated_at, name, phone, ivr_agent_id) values ('" + agent + "', now(), 'Vikas', '" + phone + "', 'AG-501')");
            // The check answers with the agent's IVR id in Message.
            Assert.Equal("AG-501", (string)company.Call("GenericService", "VerifyUserAgentID?user_id=" + agent)["Message"]);

            // Reads a setting of the company for the outside services, such as the IVR keys.
            Func<string, string> setting = key => OutsideServices.Setting(company, key);
            // The router takes the IVR traffic during the test, and its log output goes nowhere.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router knows one IVR account, keyed by the company's ivr_sid and holding its
            // key, token and caller id.
            router.Ivr.Accounts[setting("ivr_sid")] = new IvrStandIn.Account { ApiKey = setting("ivr_api_key"), ApiToken = setting("ivr_api_token"), CallerId = setting("ivr_caller_id") };
            // The IVR URL points at the router only inside this using block.
            using (OutsideServices.Start(company, router, "ivr_url"))
                Assert.Equal("Connected", (string)company.Call("GenericService", "IVR_ClickToCall?user_id=" + agent + "&from_phone_no=&to_phone_no=" + to + "&callback_url=")["Message"]);
            // Exactly one call must have reached the IVR.
            IvrCall call = router.Ivr.Calls.Single();
            // The from number is the agent's phone even though from_phone_no was sent empty.
            Assert.Equal(new[] { phone, to }, new[] { call.From, call.To });
            // The call is logged under the IVR's sid with both numbers and the status
            // "in-progress".
            Assert.Equal(phone + "|" + to + "|in-progress", company.Scalar("select concat(from_phone, '|', to_phone, '|', status) from support.ivr_call_log where sid = '" + call.Sid + "'"));
        }

        [Fact]
        public void Employee_import_row_without_a_name_is_refused()
        {
            // A name of one space, with a fixed code.
            string rows = new JArray(new JObject { ["name"] = " ", ["code"] = "NONAME" }).ToString(Newtonsoft.Json.Formatting.None);
            // Call is used because the import is expected to fail for this row.
            JObject answer = company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows));
            Assert.Contains("Failed 1", (string)answer["Message"]);
            // The row's reason is in JsonDataTable.
            Assert.Contains("Name cannot be left blank", (string)answer["JsonDataTable"]);
            // No employee with the code was created in the company.
            Assert.Equal("0", company.Scalar("select count(*) from mst_employee where company_id = @c and code = 'NONAME'"));
        }
    }
}
