/*
 * Runs HR, CRM and support-report jobs against the running host, on the company the shared
 * "Company" fixture registered and logged in. Tests create their own records with fresh GUIDs and
 * codes built from the time of day, so runs on the same company do not collide. Employees come
 * from ABImportService, and ids are then looked up by SQL on the company's tables. Tests that
 * change company-wide HR setup read the whole setup first and write it back in a finally block,
 * because other tests of the collection share it. Results are checked through the service answers
 * and by SQL on the tables the operations write.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// HR and CRM jobs of a new user through the running host, on the company of the "Company" collection: an expense
    /// claim processed posts to the ledgers, the admin manages every ticket of the month, a common target of two slabs is
    /// evaluated alike for each salesman, an imported employee gets the company's leaves, a ticket names its prospect, a claim and
    /// a tour are deleted by their types, the CRM's contacts refreshed take in the company's users, a holiday on a weekly off
    /// counts once in the month, a deleted leave application gives its days back, leave deducted on the full month is so shown and kept, a leave
    /// application saved takes its days from the balance, a leave encashment is held to the balance, an adjustment, a remark and an end of service are listed and deleted,
    /// a day worked on a weekly off is earned leave to take, a salesman's sale counts towards his target, a joining inside a month
    /// cut off on the 20th leaves out only the days before it, device punches of an unknown employee code are answered with that row,
    /// an overtime setup keeps a minimum of one and a half hours.
    /// </summary>
    [Collection("Company")]
    public class HrCrmJobs10Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// One shared empty object, passed where a request needs a reference field that a test
        /// leaves unset.
        /// </summary>
        private static readonly JObject None = new JObject();

        public HrCrmJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        private string Ledger(string name)
        {
            return company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");
        }

        [Fact]
        public void Expense_claim_processed_posts_what_was_approved_from_cash_to_its_expense_ledgers()
        {
            // The time of day down to hundredths of a second makes the employee code distinct
            // across runs.
            string code = "X" + DateTime.Now.ToString("HHmmssff"), claim = NewId();
            // Import_Master takes a JSON string whose text is an array. JValue wraps the
            // serialised array, so it goes out as a string literal. The answer is not checked; the
            // employee is found by its code below.
            company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(new JArray(new JObject { ["name"] = "Claimant " + code, ["code"] = code, ["joining_date"] = "01/11/2026" })
                .ToString(Newtonsoft.Json.Formatting.None)));
            string emp = company.Scalar("select id from mst_employee where company_id = @c and code = '" + code + "'");
            company.CallOk("ABDataService", "SaveUpdate_ExpenseClaim?is_new_mode=true", new JObject
            {
                ["id"] = claim, ["vdate"] = "2026-11-20", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "Site visit",
                ["detail"] = new JArray(new JObject { ["amount"] = 1450, ["remark"] = "Hotel", ["expese_head"] = new JObject { ["id"] = Ledger("Rent") } },
                                        new JObject { ["amount"] = 620, ["remark"] = "Taxi", ["expese_head"] = new JObject { ["id"] = Ledger("Freight Inward") } }),
            });
            // The claim is displayed to get the id of each detail line, because approval is given
            // per line id.
            JArray lines = (JArray)JObject.Parse(company.CallOk("ABDataService", "Display_ExpenseClaim?id=" + claim))["detail"];
            // Approves the whole 1450 hotel line but only 500 of the 620 taxi line.
            company.CallOk("ABDataService", "UpdateExpenseClaimProcess", new JObject
            {
                ["claim_no"] = new JObject { ["id"] = claim }, ["cash_bank_gl"] = new JObject { ["id"] = Ledger("Cash") }, ["cheque_no"] = "", ["vdate"] = "/Date(1795651200000)/",
                ["ledger_attribute_list"] = new JArray(None, None, None, None, None),
                ["detail"] = new JArray(lines.Select(l => new JObject { ["id"] = l["id"], ["approved_amount"] = (double)l["amount"] == 1450 ? 1450 : 500 })),
            });
            // Returns, for one ledger, the sum of this claim's postings and the smallest
            // debit_credit value among them, formatted as "amount code".
            Func<string, string> posted = ledger => company.Scalar("select concat(round(sum(amount), 2), ' ', min(debit_credit)) from et_transaction_master where company_id = @c and vid = '" + claim + "' and gl_id = '" + Ledger(ledger) + "'");
            // The expense ledgers are debited with the approved amounts, not the claimed ones, and
            // cash is credited with their total, 1450 + 500 = 1950.
            Assert.Equal(new[] { "1450.00 " + (int)AbDebitCredit.Debit, "500.00 " + (int)AbDebitCredit.Debit, "1950.00 " + (int)AbDebitCredit.Credit },
                new[] { posted("Rent"), posted("Freight Inward"), posted("Cash") });
        }

        [Fact]
        public void Admin_manages_the_months_tickets_of_others_and_a_ticket_names_its_prospect_customer()
        {
            string prospect = NewId(), ticket = NewId();
            // A prospect, not a customer master, is saved first; the ticket then names it as its
            // customer.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = prospect, ["name"] = "Dawn Stationers", ["contact_person"] = "Ms Iyer" });
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_CustomerCareTicket?is_new_mode=true", new JObject
            {
                ["id"] = ticket, ["vdate"] = "2026-12-13", ["customer"] = new JObject { ["id"] = prospect }, ["subject"] = "Paper feed", ["urgency"] = (int)ABCustomerCareUrgency.High,
                ["status"] = new JObject { ["id"] = "1" }, ["collaborators"] = "", ["category"] = None, ["sub_category"] = None, ["location"] = None, ["owner"] = None,
                ["product_group"] = None, ["project"] = None, ["site"] = None, ["work_order"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            // Displaying the ticket resolves the customer's name from the prospect.
            Assert.Equal("Dawn Stationers", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_CustomerCareTicket?id=" + ticket))["customer"]["name"]);
            // The admin is a CRM contact (of the user's phone), though on no ticket of another's.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageCustomerCareTicket", new JObject { ["from_date"] = "/Date(1796083200000)/", ["to_date"] = "/Date(1798675200000)/" }))
                .Single(t => (string)t["id"] == ticket);
            // The manage list over the given range holds the ticket, and its customer_name comes
            // from the prospect as well.
            Assert.Equal("Dawn Stationers", (string)listed["customer_name"]);
        }

        [Fact]
        public void Common_quarterly_target_of_two_slabs_gives_each_salesman_without_sales_the_first_slab()
        {
            string template = NewId();
            // Common target for all salesmen, quarterly, with two slabs. No salesman id is given
            // on the allocation rows.
            company.CallOk("ABDataService", "SaveUpdate_TargetTemplate?is_new_mode=true", new JObject
            {
                ["id"] = template, ["name"] = "Salesmen quarterly", ["code_config"] = new JObject { ["code"] = "TQ" + DateTime.Now.ToString("HHmmss") },
                ["target_for"] = (int)AbTargetForSales.Salesman, ["common_target_for_all"] = true, ["target_on"] = (int)AbTargetOn.Overall,
                ["periodicity"] = (int)AbTargetPeriodicity.Quaterly, ["no_of_slab"] = 2,
            });
            // The slabs are sent in reverse order, so the first slab has to be picked by
            // slab_index: slab 1 is 350000 at rate 1.
            company.CallOk("ABDataService", "SaveTargetAllocation", new JObject
            {
                ["filter"] = new JObject { ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Sales, ["for_year"] = 2026 },
                ["detail"] = new JArray(new JObject { ["period_index"] = 1, ["slab_index"] = 2, ["target"] = 500000, ["incentive"] = 1.5 },
                                        new JObject { ["period_index"] = 1, ["slab_index"] = 1, ["target"] = 350000, ["incentive"] = 1 }),
            });
            // Two new salesmen who have no sales and no targets of their own.
            string[] salesmen = { NewId(), NewId() };
            foreach (string s in salesmen)
                company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = s, ["name"] = "Quarter Rep " + s.Substring(0, 4) });
            JArray evaluated = JArray.Parse(company.CallOk("ABDataService", "DisplayTargetEvaluation", new JObject
            {
                ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Evaluation_Sales, ["from_date"] = "2026-04-01", ["to_date"] = "2026-06-30",
            }));
            // Each salesman gets a row from the common allocation alone, with slab 1's target and
            // incentive rate.
            foreach (string s in salesmen)
            {
                JToken row = evaluated.Single(e => (string)e["target_for_id"] == s);
                Assert.Equal(new[] { 350000.0, 1.0 }, new[] { (double)row["target"], (double)row["incentive_rate"] });
            }
        }

        [Fact]
        public void Salesmans_sale_of_the_month_is_counted_in_his_target_evaluation()
        {
            string template = NewId(), salesman = NewId();
            // Target of taxable amount, monthly, two slabs. The allocation rows below name the
            // salesman.
            company.CallOk("ABDataService", "SaveUpdate_TargetTemplate?is_new_mode=true", new JObject
            {
                ["id"] = template, ["name"] = "Salesman monthly", ["code_config"] = new JObject { ["code"] = "TM" + DateTime.Now.ToString("HHmmss") },
                ["target_for"] = (int)AbTargetForSales.Salesman, ["target_on"] = (int)AbTargetOn.Overall, ["target_of"] = (int)AbTargetOf.Taxable_Amount,
                ["periodicity"] = (int)AbTargetPeriodicity.Monthly, ["no_of_slab"] = 2,
            });
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = salesman, ["name"] = "Month Rep " + salesman.Substring(0, 4) });
            // November 2026 (the year's eighth month): 10,000 at 1 %, 20,000 at 2 %.
            company.CallOk("ABDataService", "SaveTargetAllocation", new JObject
            {
                ["filter"] = new JObject { ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Sales, ["for_year"] = 2026 },
                ["detail"] = new JArray(new JObject { ["period_index"] = 8, ["slab_index"] = 1, ["target"] = 10000, ["incentive"] = 1, ["target_for_id"] = salesman },
                                        new JObject { ["period_index"] = 8, ["slab_index"] = 2, ["target"] = 20000, ["incentive"] = 2, ["target_for_id"] = salesman }),
            });
            // A sales invoice of 10,000 taxable on the 16th whose line is his.
            Tests.Integration.JobDocuments.SalesInvoice(company, Tests.Integration.OutsideServices.NewGstin("29"), "", "", sale =>
            {
                // Sets the invoice's date inside the allocated month and makes the first item line
                // the salesman's.
                sale.vdate = "2026-11-16"; sale.item_detail[0].salesman.id = salesman;
            });
            JToken evaluated = JArray.Parse(company.CallOk("ABDataService", "DisplayTargetEvaluation", new JObject
            {
                ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Evaluation_Sales, ["from_date"] = "2026-11-01", ["to_date"] = "2026-11-30",
            })).Single(e => (string)e["target_for_id"] == salesman);
            // actual is the invoice's taxable 10,000, which reaches the first slab exactly.
            Assert.Equal(10000.0, (double)evaluated["actual"]);
        }

        [Fact]
        public void Expense_claim_and_tour_deleted_by_the_types_they_are_listed_under_are_gone()
        {
            // Each of the claim and the tour is saved and then deleted under its own menu type.
            string code = "D" + DateTime.Now.ToString("HHmmssff"), claim = NewId(), tour = NewId();
            company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(new JArray(new JObject { ["name"] = "Deleted " + code, ["code"] = code, ["joining_date"] = "01/11/2026" })
                .ToString(Newtonsoft.Json.Formatting.None)));
            string emp = company.Scalar("select id from mst_employee where company_id = @c and code = '" + code + "'");
            company.CallOk("ABDataService", "SaveUpdate_ExpenseClaim?is_new_mode=true", new JObject
            {
                ["id"] = claim, ["vdate"] = "2026-11-21", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "Entered twice",
                ["detail"] = new JArray(new JObject { ["amount"] = 300, ["remark"] = "Taxi", ["expese_head"] = new JObject { ["id"] = Ledger("Freight Inward") } }),
            });
            company.CallOk("ABDataService", "SaveUpdate_EmployeeTour?is_new_mode=true", new JObject
            {
                ["id"] = tour, ["vdate"] = "2026-11-21", ["employee"] = new JObject { ["id"] = emp }, ["location"] = None, ["voucher_number"] = None, ["common_property"] = None,
                ["detail"] = new JArray(new JObject { ["ID"] = NewId(), ["VDate"] = "2026-11-21", ["VistingPlace"] = "Satara", ["Charges"] = 800, ["remark"] = "Bus" }),
            });
            // The enum is concatenated into the query, so master_type goes out as the member's
            // name, not its number.
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.Tran_Alpha_ExpenseClaim + "&id=" + claim + "&remark=");
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.EmployeeTour + "&id=" + tour + "&remark=");
            // Both row counts come in one scalar, "claim tour", and "0 0" means both rows are
            // gone.
            Assert.Equal("0 0", company.Scalar("select concat((select count(*) from tr_expense_claim where id = '" + claim + "'), ' ', (select count(*) from tr_employee_tour where id = '" + tour + "'))"));
        }

        [Fact]
        public void CRM_contacts_refreshed_take_in_the_users_of_the_company()
        {
            // The phone number has the time of day in it, so the contact row is unique to this
            // run.
            string user = NewId(), login = "crm." + user.Substring(0, 8) + "@example.com", phone = "98" + DateTime.Now.ToString("HHmmssff");
            // The user is saved inactive, and the refresh is still expected to take it in.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = user, ["user_name"] = login, ["email"] = login, ["first_name"] = "Kiran", ["last_name"] = "Contact", ["mobile_number"] = phone, ["password"] = "secret123",
                ["inactive"] = true, ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            company.CallOk("ABDataService", "ABCRM_Refresh_Contact");
            // The contact keeps the user's id. Its name is first and last name joined, off_phone
            // is the mobile number, and master_type marks it as a user.
            Assert.Equal("Kiran Contact " + phone + " " + (int)AbMenuMaster.m_user, company.Scalar("select concat(name, ' ', off_phone, ' ', master_type) from abcrm_mst_contact where id = '" + user + "'"));
        }

        /// <summary>An employee imported with the name and code given, joining on the date (dd/MM/yyyy); its id.</summary>
        private string ImportedEmployee(string name, string code, string joining_date)
        {
            // The import answer is ignored; the id is read back by code, so the code has to be
            // unique.
            company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(new JArray(new JObject { ["name"] = name + code, ["code"] = code, ["joining_date"] = joining_date })
                .ToString(Newtonsoft.Json.Formatting.None)));
            return company.Scalar("select id from mst_employee where company_id = @c and code = '" + code + "'");
        }

        [Fact]
        public void Imported_employee_may_take_each_leave_of_the_company()
        {
            string code = "L" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Leave taker ", code, "01/11/2026");
            // An empty emp_id gives the company's full leave list. For the new employee the same
            // ids have to come back in the same order.
            JArray all = JArray.Parse(company.CallOk("ABDataService", "ShortList_LeaveMaster?new_id=&emp_id="));
            Assert.Equal(all.Select(l => (string)l["ID"]), JArray.Parse(company.CallOk("ABDataService", "ShortList_LeaveMaster?new_id=&emp_id=" + emp)).Select(l => (string)l["ID"]));
        }

        [Fact]
        public void Holiday_falling_on_a_weekly_off_is_not_counted_again_in_the_months_holidays()
        {
            // Joining before the tested month means every day of that month counts.
            string code = "W" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Holiday worker ", code, "01/01/2029");
            // April 2029 has five Sundays (weekly offs); the holiday is Sunday the 8th and Monday the 9th.
            company.CallOk("ABDataService", "SaveUpdate_Holiday?for_year=2029", new JArray(new JObject { ["description"] = "Spring break", ["from_date"] = "2029-04-08", ["to_date"] = "2029-04-09" }));
            // One row comes back per employee requested, and Single checks there is exactly one.
            JToken month = JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", new JObject { ["month"] = 4, ["year"] = 2029, ["employees_ids"] = emp })).Single();
            // 30 days with five Sunday offs; the holiday adds only its Monday, since its Sunday is
            // already off. That gives 6 holidays and 30 - 6 = 24 working days.
            Assert.Equal(new[] { 6.0, 24.0 }, new[] { (double)month["holidays"], (double)month["working_days"] });
        }

        [Fact]
        public void Day_worked_on_a_weekly_off_is_earned_leave_to_take()
        {
            string code = "O" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Sunday worker ", code, "01/11/2026");
            // Sunday 22 November 2026, a full day.
            company.CallOk("ABDataService", "SaveUpdate_DailyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["for_date"] = "2026-11-22", ["in_time"] = "09:00", ["out_time"] = "17:00", ["present"] = true }));
            // The day off worked is the only earned leave this employee has. The import is
            // expected to answer IDValue "1" for the one-day application.
            JObject applied = company.Call("ABImportService", "Import_Master?master_type=LeaveApplication&format=", new JValue(new JArray(new JObject
                { ["vdate"] = "23/11/2026", ["employee"] = code, ["leave_code"] = "Earned Leave", ["from_date"] = "24/11/2026", ["to_date"] = "24/11/2026" }).ToString(Newtonsoft.Json.Formatting.None)));
            Assert.Equal("1", (string)applied["IDValue"]);
        }

        [Fact]
        public void Leave_application_deleted_gives_its_days_back_and_frees_its_dates()
        {
            string code = "A" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Leave changer ", code, "01/11/2026");
            // The id of the Casual Leave master of the company, read by name.
            string casual = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'");
            // The opening balance of 2 days equals the two days applied for. The second
            // application can pass only if the delete returns both days and frees both dates.
            company.CallOk("ABDataService", "SaveUpdate_OpeningLeave", new JArray(new JObject { ["emp_id"] = emp, ["leave_code_id"] = casual, ["nos"] = 2 }));
            Func<JObject> apply = () => company.Call("ABImportService", "Import_Master?master_type=LeaveApplication&format=", new JValue(new JArray(new JObject
                { ["vdate"] = "02/12/2026", ["employee"] = code, ["leave_code"] = "Casual Leave", ["from_date"] = "03/12/2026", ["to_date"] = "04/12/2026" }).ToString(Newtonsoft.Json.Formatting.None)));
            Assert.Equal("1", (string)apply()["IDValue"]);
            // The import answer gives no id, so the application is found by employee; only one
            // exists at this point.
            string leave = company.Scalar("select id from tr_pay_leave_application where company_id = @c and employee_id = '" + emp + "'");
            // Deleted under its menu type, sent as the enum member's name.
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.LEAVE_APPLICATION + "&id=" + leave + "&remark=");
            // Both days are back in the balance and the days are free: the same leave is taken again.
            Assert.Equal("1", (string)apply()["IDValue"]);
        }

        [Fact]
        public void Leave_application_saved_takes_its_days_from_the_balance_and_its_delete_gives_them_back()
        {
            string code = "V" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Leave applicant ", code, "01/11/2026"), leave = NewId();
            string casual = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'");
            // Opening balance of 3 casual days.
            company.CallOk("ABDataService", "SaveUpdate_OpeningLeave", new JArray(new JObject { ["emp_id"] = emp, ["leave_code_id"] = casual, ["nos"] = 3 }));
            // Builds a new application with one detail object, not an array, for two full days.
            // The id is a parameter so that the first application can be deleted later.
            Func<string, string, string, JObject> apply = (id, from, to) => company.Call("ABDataService", "SaveUpdate_LeaveApplication?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-12-07", ["employee"] = new JObject { ["id"] = emp }, ["narration"] = "Family visit",
                ["detail"] = new JObject { ["id"] = NewId(), ["leave_code"] = new JObject { ["id"] = casual }, ["from_date"] = from, ["to_date"] = to, ["days"] = 2, ["leave_in"] = (int)LeaveIn.FullDay },
            });
            // The first application takes 2 days and leaves 1.
            Assert.Equal((int)APIReturnCode.Success, (int)apply(leave, "2026-12-08", "2026-12-09")["ReturnCode"]);
            // The list, filtered by master_id to this application, shows its 2 days.
            Assert.Equal(2.0, (double)JArray.Parse(company.CallOk("ABDataService", "List_LeaveApplication?branch_id=&from_date=2026-12-01&to_date=2026-12-31&master_id=" + leave)).Single()["days"]);
            // One day is left; deleted, the application gives its two days back.
            Assert.Equal("Balance for leave type is 1 only", (string)apply(NewId(), "2026-12-14", "2026-12-15")["Message"]);
            // The delete returns the 2 days, making the balance 3 again, so the same two-day
            // request now succeeds.
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.LEAVE_APPLICATION + "&id=" + leave + "&remark=");
            Assert.Equal((int)APIReturnCode.Success, (int)apply(NewId(), "2026-12-14", "2026-12-15")["ReturnCode"]);
        }

        /// <summary>The HR documents of a type dated in December 2026, as List_Document lists them.</summary>
        private JArray Listed(AbMenuMaster type)
        {
            // Lists documents of the type dated within the range, with status unknown. If CallOk
            // returns null, "[]" makes an empty array.
            return JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)type, ["branch_id"] = "", ["from_date"] = "2026-12-01", ["to_date"] = "2026-12-31", ["master_id"] = "", ["document_status"] = (int)AbDocumentStatus.unknown,
            }) ?? "[]");
        }

        [Fact]
        public void Leave_encashment_past_the_balance_is_refused_and_within_it_is_paid_and_deleted()
        {
            string code = "E" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Leave cashier ", code, "01/11/2026"), cashed = NewId();
            string casual = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'");
            // Opening balance of 3 casual days; the rate is 900 a day.
            company.CallOk("ABDataService", "SaveUpdate_OpeningLeave", new JArray(new JObject { ["emp_id"] = emp, ["leave_code_id"] = casual, ["nos"] = 3 }));
            Func<string, double, JObject> encash = (id, days) => company.Call("ABDataService", "SaveUpdate_LeaveEncashment?is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = "2026-12-10", ["employee"] = new JObject { ["id"] = emp }, ["leave_code"] = new JObject { ["id"] = casual }, ["days"] = days, ["rate"] = 900, ["amount"] = days * 900,
            });
            // 4 days exceed the balance of 3, and the refusal names the balance.
            Assert.Equal("Days cannot be greater than balance leave 3", (string)encash(NewId(), 4)["Message"]);
            Assert.Equal((int)APIReturnCode.Success, (int)encash(cashed, 2)["ReturnCode"]);
            // The listed amount is 2 × 900 = 1800.
            Assert.Equal(1800.0, (double)Listed(AbMenuMaster.FormEmployeeLeaveEncashment).Single(r => (string)r["id"] == cashed)["amount"]);
            // The encashment writes a leave transaction of 2 days with the credit code, stored
            // with six decimals.
            Assert.Equal("2.000000 " + (int)AbDebitCredit.Credit, company.Scalar("select concat(nos, ' ', debit_credit) from et_leave_transaction where vid = '" + cashed + "'"));
            company.CallOk("ABDataService", "Delete_Document?master_type=" + AbMenuMaster.FormEmployeeLeaveEncashment + "&id=" + cashed + "&remark=");
            // The two counts are added, so "0" means the delete removed both the document and its
            // leave transaction.
            Assert.Equal("0", company.Scalar("select (select count(*) from tr_pay_leave_encashment where id = '" + cashed + "') + (select count(*) from et_leave_transaction where vid = '" + cashed + "')"));
        }

        [Fact]
        public void Leave_adjustment_remark_and_end_of_service_are_saved_listed_and_deleted()
        {
            string code = "R" + DateTime.Now.ToString("HHmmssff"), emp = ImportedEmployee("Leaver ", code, "01/11/2026"), adjustment = NewId(), remark = NewId(), end = NewId();
            // The adjustment accrues one casual day and writes a leave transaction, which is
            // checked after the delete.
            company.CallOk("ABDataService", "SaveUpdate_LeaveAdjustment?is_new_mode=true", new JObject
            {
                ["id"] = adjustment, ["vdate"] = "2026-12-11", ["employee"] = new JObject { ["id"] = emp }, ["days"] = 1, ["accrued_deduct"] = (int)ABLeaveAccruedDeduct.Accrued, ["remark"] = "Worked a holiday",
                ["leave_code"] = new JObject { ["id"] = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'") },
            });
            company.CallOk("ABDataService", "SaveUpdate_EmployeeRemark?is_new_mode=true", new JObject
            {
                ["id"] = remark, ["vdate"] = "2026-12-12", ["employee"] = new JObject { ["id"] = emp }, ["Positive_Negative"] = 1, ["Seriousness"] = 2, ["Desription"] = "Handed over well",
                ["voucher_number"] = None, ["common_property"] = None,
            });
            company.CallOk("ABDataService", "SaveUpdate_EndOfService?is_new_mode=true", new JObject
            {
                ["id"] = end, ["vdate"] = "2026-12-13", ["employee"] = new JObject { ["id"] = emp }, ["resignation_date"] = "/Date(1796083200000)/", ["releaving_date"] = "/Date(1798675200000)/",
                ["reason"] = "Moving city", ["voucher_number"] = None, ["common_property"] = None,
            });
            // Each document's menu type paired with its id, used for both the list check and the
            // deletes.
            var saved = new[] { Tuple.Create(AbMenuMaster.FormEmployeeLeaveAdjustment, adjustment), Tuple.Create(AbMenuMaster.FormEmployeeRemark, remark), Tuple.Create(AbMenuMaster.FormEmployeeEndOfService, end) };
            // Each document is listed under its own type and names the employee.
            Assert.All(saved, d => Assert.Equal(emp, (string)Listed(d.Item1).Single(r => (string)r["id"] == d.Item2)["employee_id"]));
            // The employee's left_date as yyyy-mm-dd, or "in service" when it is null.
            Func<string> left = () => company.Scalar("select ifnull(date_format(left_date, '%Y-%m-%d'), 'in service') from mst_employee where id = '" + emp + "'");
            // Saving the end of service sets left_date on the employee master.
            Assert.Equal("2026-12-31", left());

            // Every delete goes under the menu type the document was listed by.
            foreach (var d in saved) company.CallOk("ABDataService", "Delete_Document?master_type=" + d.Item1 + "&id=" + d.Item2 + "&remark=");
            // The counts have to add to 0, and left_date has to be null again, so deleting the end
            // of service puts the employee back in service.
            Assert.Equal("0 in service", company.Scalar("select (select count(*) from tr_pay_leave_adjustment where id = '" + adjustment + "') + (select count(*) from et_leave_transaction where vid = '" + adjustment +
                "') + (select count(*) from tr_pay_employee_remark where id = '" + remark + "') + (select count(*) from tr_pay_end_of_service where id = '" + end + "')") + " " + left());
        }

        [Fact]
        public void Leave_deducted_on_the_full_month_shows_and_pays_the_months_days()
        {
            // The query string carries the enterprise and company ids the configuration save
            // needs.
            string code = "M" + DateTime.Now.ToString("HHmmssff"), setup = "?enterprise_id=" + (string)company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, emp = ImportedEmployee("Month worker ", code, "01/01/2029");
            // The whole setup is read so that only one field changes and the rest is saved back as
            // it was read.
            JObject others = JObject.Parse(company.CallOk("ABConfigurationService", "Display_HROtherSetup?company_id=" + company.CompanyId));
            JToken kept = others["leave_deduction_based_on"];
            others["leave_deduction_based_on"] = (int)ABLeaveDeductionBasedOn.FullMonth;
            company.CallOk("ABConfigurationService", "SaveUpdate_HROtherSetup" + setup, others);
            // The finally block puts the previous value back even when an assertion fails.
            try
            {
                // December 2029: 31 days, five Sundays off, three days without pay.
                company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["month"] = 12, ["year"] = 2029, ["holidays"] = 5, ["leave_without_pay"] = 3 }));
                // On the full-month basis the month counts all 31 days. Only the 3 unpaid days are
                // deducted, so paid days are 31 - 3 = 28 and the five offs stay paid.
                JToken month = JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", new JObject { ["month"] = 12, ["year"] = 2029, ["employees_ids"] = emp })).Single();
                Assert.Equal(new[] { 31.0, 28.0 }, new[] { (double)month["setup_days"], (double)month["paid_days"] });
            }
            finally
            {
                others["leave_deduction_based_on"] = kept;
                company.CallOk("ABConfigurationService", "SaveUpdate_HROtherSetup" + setup, others);
            }
        }

        [Fact]
        public void Joining_inside_a_payroll_month_cut_off_on_the_20th_leaves_out_only_the_days_before_joining()
        {
            // The employee joins on the 25th of the month before the payroll month.
            string code = "J" + DateTime.Now.ToString("HHmmssff"), setup = "?enterprise_id=" + (string)company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, emp = ImportedEmployee("Period joiner ", code, "25/11/2029");
            JObject others = JObject.Parse(company.CallOk("ABConfigurationService", "Display_HROtherSetup?company_id=" + company.CompanyId));
            JToken kept = others["payroll_cutoff_date"];
            // A cutoff of 20 makes each payroll month run from the 21st of the month before to the
            // 20th.
            others["payroll_cutoff_date"] = 20;
            company.CallOk("ABConfigurationService", "SaveUpdate_HROtherSetup" + setup, others);
            try
            {
                // December 2029 runs from 21 November to 20 December: joined on the 25th, four days of it are not his.
                JToken month = JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", new JObject { ["month"] = 12, ["year"] = 2029, ["employees_ids"] = emp, ["is_process"] = true })).Single();
                // is_process asks for the processed figures. Setup days minus unpaid leave minus
                // paid days leaves the 21st to the 24th, four days, before joining; no other day
                // is left out.
                Assert.Equal(4.0, (double)month["setup_days"] - (double)month["leave_without_pay"] - (double)month["paid_days"]);
            }
            finally
            {
                others["payroll_cutoff_date"] = kept;
                company.CallOk("ABConfigurationService", "SaveUpdate_HROtherSetup" + setup, others);
            }
        }

        [Fact]
        public void Overtime_setup_keeps_a_fractional_minimum_of_overtime_hours()
        {
            string setup = "?enterprise_id=" + (string)company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, display = "Display_HROvertimeSetup?company_id=" + company.CompanyId;
            // The full original setup is kept so that the finally block can write it back.
            JObject kept = JObject.Parse(company.CallOk("ABConfigurationService", display));
            try
            {
                // Saves a minimum of 1.5 hours, which has to come back as 1.5 with its fraction.
                company.CallOk("ABConfigurationService", "SaveUpdate_HROvertimeSetup" + setup, new JObject { ["ot_applicable"] = true, ["minimum_ot_hours"] = 1.5, ["hours_per_month"] = 208 });
                // Before, stored as a whole number: 2.
                Assert.Equal(1.5, (double)JObject.Parse(company.CallOk("ABConfigurationService", display))["minimum_ot_hours"]);
            }
            finally
            {
                // Writes back the whole setup as it was read.
                company.CallOk("ABConfigurationService", "SaveUpdate_HROvertimeSetup" + setup, kept);
            }
        }

        [Fact]
        public void Device_punches_naming_an_unknown_employee_code_are_answered_with_the_row_not_taken()
        {
            string code = "P" + DateTime.Now.ToString("HHmmssff");
            string emp = ImportedEmployee("Device puncher ", code, "01/11/2026");
            // The first punch uses the imported employee's code. The second uses the same code
            // with a prefix, which no employee has.
            JObject answer = company.Call("ABDataService", "SaveUpdate_DailyAttendenceIntegration", new JArray(
                new JObject { ["employee_code"] = code, ["for_date"] = "2029-03-05", ["in_time"] = "09:29", ["out_time"] = "17:55" },
                new JObject { ["employee_code"] = "Z" + code, ["for_date"] = "2029-03-05", ["in_time"] = "09:31", ["out_time"] = "18:02" }));
            // One bad row makes the whole answer InvalidInput.
            Assert.Equal((int)APIReturnCode.InvalidInput, (int)answer["ReturnCode"]);
            // JsonDataTable is a JSON string of the rows not taken. row_no counts from 1, so row 2
            // is the punch with the unknown code.
            Assert.Equal("2 Invalid Code", string.Join(" ", JArray.Parse((string)answer["JsonDataTable"]).Select(r => (int)r["row_no"] + " " + (string)r["message"])));
            // The known employee's punch is still saved: exactly one attendance row for that day.
            Assert.Equal("1", company.Scalar("select count(*) from tr_pay_attendence_daily where emp_id = '" + emp + "' and for_date = '2029-03-05'"));
        }

        [Fact]
        public void Account_closed_for_the_reason_Closed_is_counted_under_Closed_by_the_lead_analysis()
        {
            string manager = NewId(), phone = "96" + DateTime.Now.ToString("HHmmssff");
            // Seeds the support schema directly with one multi-statement SQL call: a partner
            // onboarding row that acts as the accounts manager, and a dead account under it closed
            // for the reason Closed. The far-off day keeps the report's one-day range free of
            // other rows.
            company.Scalar("insert into support.partner_onboarding (id, updated_at, company_name) values ('" + manager + "', now(), 'Naik " + manager + "'); insert into support.ab_accounts "
                + "(updated_at, first_name, phone_no, status, closure_reason, accounts_manager_id) values ('2099-03-12 10:00', 'Vinod', '" + phone + "', " + (int)ABAccountsStatus.Dead + ", "
                + (int)ABAccountsClosureReason.Closed + ", '" + manager + "')");
            // Lead analysis for that one day, grouped on the manager; the row is found by the
            // manager's company_name. A missing Closed column reads as null and becomes -1, so the
            // check fails on a value rather than throwing.
            JToken counted = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_LeadAnalysis, from_date = "2099-03-12", to_date = "2099-03-12",
                misc_num_1 = (int)AbLeadAnalysisGroupOn.Manager })).Single(r => (string)r["name"] == "Naik " + manager);
            // Before: the Closed count went out under the alias NCL_Demo a second time, and no Closed column was given.
            Assert.Equal(new[] { 1.0, 1.0, 0.0 }, new[] { (double)counted["dead"], (double?)counted["Closed"] ?? -1, (double)counted["NCL_Demo"] });
        }

        [Fact]
        public void Support_performance_counts_the_enterprises_a_user_acted_for_on_a_day_once_each()
        {
            // The other ticket's enterprise comes from uuid() in SQL, so it differs from the first
            // two tickets' shared enterprise.
            string user = NewId(), first = NewId(), second = NewId(), other = NewId(), enterprise = NewId();
            // Three actions on two tickets of one enterprise and one on another enterprise's ticket, by one user on one day.
            company.Scalar("insert into support.crm_user (id, updated_at, name, user_type) values ('" + user + "', now(), 'More', " + (int)ABCRMUserType.Support + "); insert into support.support_ticket "
                + "(id, updated_at, enterprise_id) values ('" + first + "', now(), '" + enterprise + "'), ('" + second + "', now(), '" + enterprise + "'), ('" + other + "', now(), uuid()); "
                + "insert into support.support_ticket_action (id, updated_at, ticket_id, user_id) values (uuid(), '2099-03-13 10:00', '" + first + "', '" + user + "'), (uuid(), '2099-03-13 11:00', '"
                + first + "', '" + user + "'), (uuid(), '2099-03-13 12:00', '" + second + "', '" + user + "'), (uuid(), '2099-03-13 13:00', '" + other + "', '" + user + "')");
            // The row is the user's. cnt counts its 4 actions; dist_ent_count counts 2
            // enterprises, since the first two tickets share one.
            JToken row = JArray.Parse(company.CallOk("GenericService", "GetCRMReport", new ABCRMFilter { report_type = AbMenuMaster.CRMRpt_TrainingSupportPerformance, from_date = "2099-03-13", to_date = "2099-03-13" }))
                .Single(r => (string)r["user_id"] == user);
            // Before: the actions were added up (4), not the enterprises (2).
            Assert.Equal(new[] { 4, 2 }, new[] { (int)row["cnt"], (int)row["dist_ent_count"] });
        }

        [Fact]
        public void A_night_shift_attendance_keeps_its_out_punch_and_its_shift_end_on_the_next_day()
        {
            // Employee for a single night-shift day.
            string emp = ImportedEmployee("Night guard ", "N" + DateTime.Now.ToString("HHmmssff"), "01/11/2026");
            // The out punch and the shift end are both earlier in the day than the in time, so
            // each belongs to the next day.
            company.CallOk("ABDataService", "SaveUpdate_DailyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["for_date"] = "2029-03-06",
                ["in_time"] = "21:55", ["out_time"] = "06:05", ["present"] = true, ["shift_in_time"] = "2029-03-06 22:00", ["shift_out_time"] = "2029-03-06 06:00" }));
            // Read back by SQL: the stored out_time and shift_out_time have both moved one day
            // past for_date, with their times unchanged.
            Assert.Equal("2029-03-07 06:05 2029-03-07 06:00", company.Scalar("select concat(date_format(out_time, '%Y-%m-%d %H:%i'), ' ', date_format(shift_out_time, '%Y-%m-%d %H:%i')) from tr_pay_attendence_daily where emp_id = '" + emp + "'"));
        }
    }
}
