/*
 * Runs CRM, HR and sales-order jobs end to end against the host shared by the "Company" xUnit
 * collection. Each test calls service methods by name through the fixture, then checks the replies
 * and, where needed, database rows read back with Scalar. Ids come from fresh GUIDs, and codes and
 * phone numbers come from the clock, so repeated runs against the same company do not clash. Small
 * helpers build shared inputs: a CRM contact, an imported salaried employee, a sales order whose
 * sale was cancelled, and a pending-order report filter. Within a test, what one call saves is
 * then shown, listed, changed or deleted by the calls that follow, so the order of steps matters.
 */
using System;
using System.IO;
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
    /// CRM and HR jobs a new user does through the running host, on the company of the "Company" collection:
    /// complaints, customer care tickets, tasks, appointments, communications, a click-to-call, contacts, leads, scheme
    /// templates; attendance, shifts, holidays, salary reviews, tours, timesheets and expense claims.
    /// </summary>
    [Collection("Company")]
    public class HrCrmJobs7Tests
    {
        /// <summary>
        /// Fixture shared across the collection; every call and every Scalar query in this class
        /// goes through it, so all tests work on the same company's data.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Empty object sent wherever a body expects an optional lookup (location, owner, project
        /// and the like) that these tests leave unset. The same instance is reused across bodies.
        /// </summary>
        private static readonly JObject None = new JObject();

        /// <summary>
        /// xUnit injects the collection's fixture here, so this class gets no setup of its own
        /// beyond keeping the reference.
        /// </summary>
        public HrCrmJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Fresh GUID text. Tests use it for record ids and take its first six characters as a
        /// suffix that keeps names unique between runs.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Id of the signed-in user, taken from the fixture's login reply. Tests wrap it in single
        /// quotes when sending it as a collaborators list and expect it back unquoted on display.
        /// </summary>
        private string User => (string)company.LoggedIn["user_id"];

        /// <summary>The documents of December 2026 a manage screen asks for.</summary>
        private static JObject December()
        {
            // Both bounds use the "/Date(milliseconds)/" JSON form that the manage screens accept.
            // The voucher dates these tests save fall inside this range, so the saved records
            // appear in the manage lists.
            return new JObject { ["from_date"] = "/Date(1796083200000)/", ["to_date"] = "/Date(1798675200000)/" };
        }

        /// <summary>A CRM contact (a prospect) with a phone; its id.</summary>
        private string Contact(string name)
        {
            // The caller gets back the id chosen here. The contact is created in new mode under
            // that id, so later display, list and delete calls can use it directly.
            string id = NewId();
            // The phone is "97" plus the clock's HHmmssff, which gives ten digits; for example
            // 14:30:51.23 gives "9714305123". Contacts created in the same run therefore get
            // different numbers.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Contact?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name, ["title"] = "Ms", ["contact_type"] = (int)ABCRM_ContactType.Prospect, ["off_phone"] = "97" + DateTime.Now.ToString("HHmmssff"),
                ["off_email"] = "crm@example.com", ["code_config"] = new JObject { ["code"] = "" },
            });
            // Returns the id only; the server's reply is not read beyond CallOk's check.
            return id;
        }

        [Fact]
        public void Customer_complaint_under_its_category_is_numbered_shown_closed_and_listed_in_the_register()
        {
            // Three GUIDs: the complaint category, its sub-category (called kind here), and the
            // complaint itself.
            string category = NewId(), kind = NewId(), complaint = NewId();
            company.CallOk("ABDataService", "SaveUpdate_ComplaintCategory?is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Printer faults " + category.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "" } });
            // A complaint master is saved as a child of the category through "parent"; the display
            // check below confirms the link was stored.
            company.CallOk("ABDataService", "SaveUpdate_ComplaintMaster?is_new_mode=true", new JObject
            {
                ["id"] = kind, ["name"] = "Paper jam " + kind.Substring(0, 6), ["parent"] = new JObject { ["id"] = category }, ["code_config"] = new JObject { ["code"] = "" },
            });
            Assert.StartsWith("Printer faults", (string)JObject.Parse(company.CallOk("ABDataService", "Display_ComplaintCategory?id=" + category))["name"]);
            Assert.Equal(category, (string)JObject.Parse(company.CallOk("ABDataService", "Display_ComplaintMaster?id=" + kind))["parent"]["id"]);

            // The customer is created through the shared JobDocuments helper. The name carries the
            // complaint id's prefix so the register query below finds only this test's customer.
            string customer = JobDocuments.Party(company, "Customer", "Complaining buyer " + complaint.Substring(0, 6), "", "27");
            // The server issues the next complaint number. IDValue holds the numeric part and
            // JsonDataTable the formatted voucher number; both are copied into the saved body.
            JObject number = company.Call("ABDataService", "GetCustomerComplaintNumber");
            int num = int.Parse((string)number["IDValue"]);
            // One body builder serves both the create and the update. Because vid, vno and num
            // stay the same, the second save changes this complaint rather than adding another.
            Func<int, string, JObject> body = (status, remark) => new JObject
            {
                ["vid"] = complaint, ["vno"] = (string)number["JsonDataTable"], ["num"] = num, ["vdate"] = "2026-12-10", ["customer"] = new JObject { ["id"] = customer },
                ["category"] = new JObject { ["id"] = category }, ["sub_category"] = new JObject { ["id"] = kind }, ["remark"] = remark, ["status"] = status,
            };
            company.CallOk("ABDataService", "SaveUpdate_CustomerComplaint?is_new_mode=true", body((int)ABCustomerComplaintStatus.Open, "Jams on every print"));
            // After a complaint is saved with that number, the next number offered must be higher,
            // which shows the save used it up.
            Assert.True(int.Parse((string)company.Call("ABDataService", "GetCustomerComplaintNumber")["IDValue"]) > num);
            // Second save in update mode: closes the complaint and replaces its remark, which the
            // display below must show.
            company.CallOk("ABDataService", "SaveUpdate_CustomerComplaint?is_new_mode=false", body((int)ABCustomerComplaintStatus.Closed, "Roller replaced"));

            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_CustomerComplaint?id=" + complaint));
            Assert.Equal("Roller replaced", (string)shown["remark"]);
            Assert.StartsWith("Paper jam", (string)shown["sub_category"]["name"]);
            // Register filter with quoted ids for customer and category plus the closed status.
            // With the unique customer, exactly one row is expected.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "CustomerComplaint_Register?customer_id='" + customer + "'&order_id=&status=" + (int)ABCustomerComplaintStatus.Closed
                + "&from_date=&to_date=&category_id='" + category + "'")).Single();
            Assert.Equal(complaint, (string)listed["id"]);
            // A list that is no list of ids is refused.
            Assert.Equal((int)APIReturnCode.ErrorInvalidParameter, (int)company.Call("ABDataService", "CustomerComplaint_Register?customer_id=1;2&order_id=&status=&from_date=&to_date=&category_id=")["ReturnCode"]);
        }

        [Fact]
        public void Customer_care_ticket_closed_by_an_action_shows_its_status_and_is_listed_for_its_collaborator_and_customer()
        {
            // The ticket's customer is a fresh CRM contact, so the per-customer list below can
            // expect exactly one ticket.
            string customer = Contact("Ticket customer"), ticket = NewId();
            // Every optional lookup is sent as the empty None object; the ticket starts at status
            // id "1" with the user as its only collaborator.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_CustomerCareTicket?is_new_mode=true", new JObject
            {
                ["id"] = ticket, ["vdate"] = "2026-12-10", ["customer"] = new JObject { ["id"] = customer }, ["subject"] = "Toner smudges", ["urgency"] = (int)ABCustomerCareUrgency.High,
                ["status"] = new JObject { ["id"] = "1" }, ["collaborators"] = "'" + User + "'",
                ["category"] = None, ["sub_category"] = None, ["location"] = None, ["owner"] = None, ["product_group"] = None, ["project"] = None, ["site"] = None,
                ["work_order"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            // The saved starting status displays as "Open", which is the baseline for the status
            // change made by the action.
            Assert.Equal("Open", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_CustomerCareTicket?id=" + ticket))["status"]["name"]);

            // Adding an action carrying status id "2" changes the ticket itself, not just the
            // action row; the display after it must read "Closed".
            company.CallOk("ABDataService", "ABCRM_AddCustomerCareTicket_Action", new JObject { ["id"] = NewId(), ["ticket_id"] = ticket, ["remark"] = "Drum replaced", ["status"] = new JObject { ["id"] = "2" } });
            // The ticket has exactly one action, and it carries its own resolved status name.
            JToken action = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetCustomerCareTicketActionForID?id=" + ticket)).Single();
            Assert.Equal("Drum replaced", (string)action["remark"]);
            Assert.Equal("Closed", (string)action["status_name"]);
            Assert.Equal("Closed", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_CustomerCareTicket?id=" + ticket))["status"]["name"]);

            // The company-wide manage list for the date range must include the ticket. Other
            // tickets may be there too, so only membership is checked.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageCustomerCareTicket", December())), t => (string)t["id"] == ticket);
            // Filtering by this test's own customer leaves exactly one ticket.
            JToken mine = JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageCustomerCareTicketForCustomer?customer_id=" + customer)).Single();
            Assert.Equal("Toner smudges", (string)mine["subject"]);
        }

        [Fact]
        public void Crm_task_completed_by_an_action_is_managed_as_completed_with_its_action()
        {
            string task = NewId();
            // The task is saved in status Saved with the user as collaborator and every optional
            // lookup empty.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Task?is_new_mode=true", new JObject
            {
                ["id"] = task, ["vdate"] = "2026-12-10", ["title"] = "Demo the printer", ["start_datetime"] = "2026-12-11 10:00:00", ["due_datetime"] = "2026-12-11 11:00:00",
                ["priority"] = (int)ABTaskPriority.High, ["status"] = (int)ABTaskStatus.Saved, ["collaborators"] = "'" + User + "'",
                ["location"] = None, ["owner"] = None, ["task_type"] = None, ["project"] = None, ["site"] = None, ["stage"] = None, ["activity"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            // Collaborators go in quoted and come back as the bare user id.
            Assert.Equal(User, (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Task?id=" + task))["collaborators"]);
            // An action on the task, linked by task_appointment_id, carries the Completed status
            // onto the task itself.
            company.CallOk("ABDataService", "ABCRM_AddTask_Action", new JObject
            {
                ["id"] = NewId(), ["task_appointment_id"] = task, ["remark"] = "Demo done", ["status"] = (int)ABTaskStatus.Completed, ["stage"] = None, ["closure_reason"] = None,
            });
            JToken action = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetTaskActionForID?id=" + task)).Single();
            Assert.Equal("Demo done", (string)action["remark"]);
            // The manage list for the range holds other tasks too, so this one is picked out by id
            // before its status is checked.
            JToken managed = JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageTask", December())).Single(t => (string)t["id"] == task);
            Assert.Equal((int)ABTaskStatus.Completed, (int)managed["status"]);
        }

        [Fact]
        public void Appointment_is_saved_shown_managed_and_deleted_and_a_call_to_a_contact_is_logged()
        {
            string appointment = NewId();
            // Appointments take the same body shape as tasks: title, start and due times,
            // priority, status and the same optional lookups.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Appointment?is_new_mode=true", new JObject
            {
                ["id"] = appointment, ["vdate"] = "2026-12-10", ["title"] = "Site visit", ["start_datetime"] = "2026-12-12 15:00:00", ["due_datetime"] = "2026-12-12 16:00:00",
                ["priority"] = (int)ABTaskPriority.High, ["status"] = (int)ABTaskStatus.Saved, ["collaborators"] = "'" + User + "'",
                ["location"] = None, ["owner"] = None, ["task_type"] = None, ["project"] = None, ["site"] = None, ["stage"] = None, ["activity"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            Assert.Equal("Site visit", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Appointment?id=" + appointment))["title"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageAppointment", December())), a => (string)a["id"] == appointment);
            // Delete takes a remark. Afterwards a display of the same id must fail with any
            // non-success code, which is how the test sees the record is gone.
            company.CallOk("ABDataService", "ABCRM_Delete_Appointment?id=" + appointment + "&remark=moved");
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "ABCRM_Display_Appointment?id=" + appointment)["ReturnCode"]);

            string contact = Contact("Called contact");
            // A communication logged against a contact through contact_lead_id, with a mode and a
            // connected status.
            company.CallOk("ABDataService", "ABCRM_Add_Communication", new JObject
            {
                ["id"] = NewId(), ["contact_lead_id"] = contact, ["mode"] = (int)ABCommunicationMode.WhatsApp, ["status"] = (int)ABCRMCommunicationStatus.Connected,
                ["remark"] = "Sent the price list", ["stage"] = None, ["closure_reason"] = None,
            });
            // Communications for the fresh contact: exactly one, with the mode returned as its
            // name rather than its number.
            JToken logged = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetCommunicationForID?id=" + contact)).Single();
            Assert.Equal("Sent the price list", (string)logged["remark"]);
            Assert.Equal("WhatsApp", (string)logged["mode"]);
        }

        [Fact]
        public void Click_to_call_rings_the_users_phone_through_the_companys_IVR_account_and_is_logged()
        {
            // A random eight-hex-character account sid; the number to dial is "98" plus the
            // clock's HHmmssff, giving ten digits.
            string sid = "ivr" + Guid.NewGuid().ToString("N").Substring(0, 8), to = "98" + DateTime.Now.ToString("HHmmssff");
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=IVR",
                JToken.FromObject(JsonConvert.SerializeObject(new { sid, api_key = "key-" + sid, api_token = "token-" + sid, caller_id = "08040001111" })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Ivr.Accounts[sid] = new IvrStandIn.Account { ApiKey = "key-" + sid, ApiToken = "token-" + sid, CallerId = "08040001111" };
            using (StandInServer ivr = OutsideServices.Start(company, router, "ivr_url"))
                Assert.Equal("Connected", (string)company.Call("ABDataService", "ABCRM_IVR_ClickToCall?from_phone_no=&to_phone_no=" + to + "&callback_url=")["Message"]);

            IvrCall call = router.Ivr.Calls.Single();
            // With no from number given, the call rings the user's own phone from ent_user and
            // dials the requested number.
            Assert.Equal(new[] { company.Scalar("select phone_no from ent_user where id = '" + User + "'"), to }, new[] { call.From, call.To });
            Assert.Equal(User + "|" + to + "|in-progress", company.Scalar("select concat(user_id, '|', to_phone, '|', status) from ivr_call_log where sid = '" + call.Sid + "'"));
        }

        [Fact]
        public void Contact_is_shown_listed_offered_outside_the_internal_team_managed_and_deleted()
        {
            string contact = Contact("Neha Kulkarni");
            // Display by id, list by master_id and the manage list must all return the same
            // contact; the manage list also names its type as Prospect.
            Assert.Equal("Neha Kulkarni", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Contact?id=" + contact))["name"]);
            Assert.Equal("Neha Kulkarni", (string)JArray.Parse(company.CallOk("ABDataService", "ABCRM_List_Contact?master_id=" + contact)).Single()["name"]);
            Assert.Equal("Prospect", (string)JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageContact", December())).Single(c => (string)c["id"] == contact)["contact_type_name"]);

            // An employee is a contact of the internal team: not offered.
            string code = "T" + DateTime.Now.ToString("HHmmss");
            // Employees are imported as a JSON string of rows. The code is "T" plus HHmmss, so the
            // phone is "96" plus those six digits padded to eight; for example "T143051" gives
            // "9600143051".
            company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(new JArray(new JObject
            {
                ["name"] = "Team member " + code, ["code"] = code, ["joining_date"] = "01/11/2026", ["current_phone"] = "96" + code.Substring(1).PadLeft(8, '0'),
            }).ToString(Newtonsoft.Json.Formatting.None)));
            // The shortlist of contacts outside the internal team must include the prospect and
            // leave out the employee just imported.
            JArray offered = JArray.Parse(company.CallOk("ABDataService", "ABCRM_ShortList_Contact_NotInInternalTeam?new_id="));
            Assert.Contains(offered, c => (string)c["ID"] == contact);
            Assert.DoesNotContain(offered, c => (string)c["name"] == "Team member " + code);

            // Delete with a remark; the display must then fail with a non-success code.
            company.CallOk("ABDataService", "ABCRM_Delete_Contact?id=" + contact + "&remark=duplicate");
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "ABCRM_Display_Contact?id=" + contact)["ReturnCode"]);

            // A customer with a phone becomes a customer contact when the contacts are refreshed from the masters.
            string buyer = NewId();
            // A customer with a billing phone and a state looked up by state code '27', built with
            // the shared party body helper.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", JobDocuments.Body(new AbIPartyMaster { id = buyer, name = "Refreshed buyer " + code, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "2 Lake Road", pin = "411001", country = "IN", phone = "93" + code.Substring(1).PadLeft(8, '0'),
                    state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // Refresh rebuilds contacts from the masters; the customer then appears under its own
            // id with type Customer.
            company.CallOk("ABDataService", "ABCRM_Refresh_Contact");
            Assert.Equal("Customer", (string)JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageContact", December())).Single(c => (string)c["id"] == buyer)["contact_type_name"]);
        }

        [Fact]
        public void Lead_closed_as_won_is_counted_offered_for_recall_and_recalled_open_with_its_owner_and_collaborators()
        {
            // helper is a CRM contact, used below as the lead's collaborator.
            string lead = NewId(), prospect = NewId(), helper = Contact("Lead helper");
            // A prospect customer the lead points to through prospectID.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = prospect, ["name"] = "Sunrise Traders", ["contact_person"] = "Mr Shah" });
            Assert.Equal("Sunrise Traders", (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_ProspectCustomer?id=" + prospect))["name"]);
            JToken before = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetLeadCount")).Single();
            // The lead is saved already at the closed-win stage, which is what the count,
            // shortlist, manage and recall checks below rely on.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Lead?is_new_mode=true", new JObject
            {
                ["id"] = lead, ["vdate"] = "2026-12-10", ["description"] = "Wants 10 printers", ["expected_deal_value"] = 50000, ["prospectID"] = new JObject { ["id"] = prospect },
                ["lead_stage"] = new JObject { ["id"] = ((int)AbLeadStage.CLOSED_WIN).ToString() }, ["collaborators"] = "'" + User + "'",
                ["closure_reason"] = None, ["location"] = None, ["owner"] = None, ["partner"] = None, ["source"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            Assert.Equal(((int)AbLeadStage.CLOSED_WIN).ToString(), (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + lead))["lead_stage"]["id"]);
            JToken after = JArray.Parse(company.CallOk("ABDataService", "ABCRM_GetLeadCount")).Single();
            // Exactly one more won lead than before, so other leads in the company do not disturb
            // the check.
            Assert.Equal(((double?)before["closed_positive"] ?? 0) + 1, (double)after["closed_positive"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ABCRM_ShortList_Lead?new_id=")), l => (string)l["ID"] == lead);
            Assert.Equal("Closed - Win", (string)JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageLead", December())).Single(l => (string)l["id"] == lead)["lead_stage_name"]);

            // Owner and collaborators are changed through separate calls after the save.
            // SaveCollaborators takes the document type and a plain array of contact ids.
            company.CallOk("ABDataService", "UpdateLeadOwner?vid=" + lead + "&owner_id=" + User);
            company.CallOk("ABDataService", "SaveCollaborators?vtype=m_abcrm_lead&vid=" + lead, new JArray(helper));
            Assert.Equal(helper, (string)JArray.Parse(company.CallOk("ABDataService", "GetCollaborators?vid=" + lead)).Single()["contact_id"]);
            Assert.Equal(User, (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + lead))["owner"]["id"]);

            // A won lead is offered for recall. Recalling it returns it to the Open stage and
            // takes it off the recall list.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetLeadToRecall")), l => (string)l["id"] == lead);
            company.CallOk("ABDataService", "RecallLead?id=" + lead);
            Assert.Equal(((int)AbLeadStage.OPEN).ToString(), (string)JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + lead))["lead_stage"]["id"]);
            Assert.DoesNotContain(lead, company.Call("ABDataService", "GetLeadToRecall")["JsonDataTable"].ToString());
        }

        [Fact]
        public void Lead_won_by_a_communication_of_no_closure_reason_has_none_and_the_leads_still_list()
        {
            string lead = NewId(), prospect = NewId();
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = prospect, ["name"] = "Won Traders", ["contact_person"] = "Mr Rao" });
            // This lead starts Open, with no closure reason.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Lead?is_new_mode=true", new JObject
            {
                ["id"] = lead, ["vdate"] = "2026-12-11", ["description"] = "Wants a scanner", ["prospectID"] = new JObject { ["id"] = prospect },
                ["lead_stage"] = new JObject { ["id"] = ((int)AbLeadStage.OPEN).ToString() }, ["closure_reason"] = None, ["location"] = None, ["owner"] = None,
                ["partner"] = None, ["source"] = None, ["voucher_number"] = None, ["common_property"] = None,
            });
            // A connected communication on the lead, with source type Lead and a stage, moves the
            // lead to that stage. Its closure_reason is empty.
            company.CallOk("ABDataService", "ABCRM_Add_Communication", new JObject
            {
                ["id"] = NewId(), ["contact_lead_id"] = lead, ["source_type"] = (int)ABCRMCommunicationSourceType.Lead, ["status"] = (int)ABCRMCommunicationStatus.Connected,
                ["remark"] = "Order placed", ["stage"] = new JObject { ["id"] = ((int)AbLeadStage.CLOSED_WIN).ToString() }, ["closure_reason"] = None,
            });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + lead));
            // The lead then shows stage "2", an empty closure reason id, and the communication's
            // remark as its closure remark.
            Assert.Equal(new[] { "2", "", "Order placed" }, new[] { (string)shown["lead_stage"]["id"], (string)shown["closure_reason"]["id"], (string)shown["closure_reason_remark"] });
            Assert.Equal("Closed - Win", (string)JArray.Parse(company.CallOk("ABDataService", "ABCRM_ManageLead", December())).Single(l => (string)l["id"] == lead)["lead_stage_name"]);
        }

        [Fact]
        public void Scheme_template_is_shown_and_a_salesman_target_by_item_gets_its_filter()
        {
            string scheme = NewId(), target = NewId();
            // The scheme template is for purchase from vendors, over overall value, yearly, in two
            // slabs; its code comes from the clock.
            company.CallOk("ABDataService", "SaveUpdate_SchemeTemplate?is_new_mode=true", new JObject
            {
                ["id"] = scheme, ["name"] = "Dealer scheme", ["code_config"] = new JObject { ["code"] = "SC" + DateTime.Now.ToString("HHmmss") }, ["target_for"] = (int)AbTargetForPurchase.Vendor,
                ["common_target_for_all"] = false, ["target_on"] = (int)AbTargetOn.Overall, ["periodicity"] = (int)AbTargetPeriodicity.Yearly, ["no_of_slab"] = 2,
            });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_SchemeTemplate?id=" + scheme));
            Assert.Equal("Dealer scheme", (string)shown["name"]);
            Assert.Equal(2, (int)shown["no_of_slab"]);
            // The filter call is told the template kind through vtype. The purchase form captions
            // target_for as "Vendor".
            JObject filter = JObject.Parse(company.CallOk("ABDataService", "GetTargetTemplateFilter?id=" + scheme + "&vtype=UTargetSchemeTemplateEntry_Purchase"));
            Assert.Equal("Vendor", (string)filter["target_for_caption"]);

            // A sales target template for salesmen by item, period-wise.
            company.CallOk("ABDataService", "SaveUpdate_TargetTemplate?is_new_mode=true", new JObject
            {
                ["id"] = target, ["name"] = "Salesmen by item", ["code_config"] = new JObject { ["code"] = "TI" + DateTime.Now.ToString("HHmmss") }, ["target_for"] = (int)AbTargetForSales.Salesman,
                ["common_target_for_all"] = false, ["target_on"] = (int)AbTargetOn.Item, ["periodicity"] = (int)AbTargetPeriodicity.PeriodWise, ["no_of_slab"] = 1,
            });
            Assert.Equal("Salesmen by item", (string)JObject.Parse(company.CallOk("ABDataService", "Display_TargetTemplate?id=" + target))["name"]);
            // The sales form's filter names target_for and target_on by caption. Because the
            // periodicity is period-wise, show_period is true.
            filter = JObject.Parse(company.CallOk("ABDataService", "GetTargetTemplateFilter?id=" + target + "&vtype=UTargetSchemeTemplateEntry_Sales"));
            Assert.Equal("Salesman", (string)filter["target_for_caption"]);
            Assert.Equal("Item", (string)filter["target_on_caption"]);
            Assert.True((bool)filter["show_period"]);
        }

        /// <summary>An employee imported with a salary of 30000 from 1 Nov 2026; its id.</summary>
        private string Employee(string code)
        {
            // One imported row: ctc 30000, in-hand 27000, and two misc parts of 20000 and 10000.
            // Its phone is "95" plus the code without its first letter, padded to eight digits.
            string rows = new JArray(new JObject
            {
                ["name"] = "Employee " + code, ["code"] = code, ["joining_date"] = "01/01/2026", ["current_phone"] = "95" + code.Substring(1).PadLeft(8, '0'),
                ["sal_ctc"] = "30000", ["sal_in_hand"] = "27000", ["sal_misc1"] = "20000", ["sal_misc2"] = "10000",
            }).ToString(Newtonsoft.Json.Formatting.None);
            // An IDValue of "1" from this one-row import stands for one row taken. The id is then
            // read back by code, because the import reply does not return it.
            Assert.Equal("1", (string)company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows))["IDValue"]);
            // The company's own id fills @c in the query; codes from Code are unique per run, so
            // one row matches.
            return company.Scalar("select id from mst_employee where company_id = @c and code = '" + code + "'");
        }

        private static string Code(string prefix)
        {
            // Prefix plus the clock's HHmmssff without its first digit, seven digits in all; for
            // example "A" at 14:30:51.23 gives "A4305123".
            return prefix + DateTime.Now.ToString("HHmmssff").Substring(1);
        }

        [Fact]
        public void Daily_attendance_is_kept_corrected_deleted_and_read_into_the_month_with_sundays_off_and_holidays()
        {
            // Two employees: emp is followed through the whole month, and other is present only on
            // day 3 so that the absent register has a day with attendance.
            string shift = NewId(), emp = Employee(Code("A")), other = Employee(Code("B"));
            // Shift times go in as hours and minutes and come back with seconds added, which is
            // why the check uses EndsWith.
            company.CallOk("ABDataService", "SaveUpdate_EmployeeShift?is_new_mode=true", new JObject { ["id"] = shift, ["name"] = "General " + shift.Substring(0, 6), ["in_time"] = "09:30", ["out_time"] = "18:00", ["code_config"] = new JObject { ["code"] = "" } });
            Assert.EndsWith("09:30:00", (string)JObject.Parse(company.CallOk("ABDataService", "Display_EmployeeShift?id=" + shift))["in_time"]);

            // Last month (the monthly sheet reads a month of the past twelve): day 1 marked in and out, day 2 only punched in
            // (then out by the admin), day 4 through the attendance process, day 5 from the device by the employee's code.
            DateTime first = DateTime.Today.AddMonths(-1).AddDays(1 - DateTime.Today.Day);
            // Formats day d of that month as yyyy-MM-dd; day(1) is the date set just above.
            Func<int, string> day = d => first.AddDays(d - 1).ToString("yyyy-MM-dd");
            // Saved as an array of rows, so one call records two employees on different days.
            company.CallOk("ABDataService", "SaveUpdate_DailyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["for_date"] = day(1), ["in_time"] = "09:40", ["out_time"] = "18:05", ["present"] = true },
                new JObject { ["employee_id"] = other, ["for_date"] = day(3), ["in_time"] = "09:20", ["out_time"] = "18:00", ["present"] = true }));
            // in_out=0 records only a punch-in for day 2. Until an out time is given, the day
            // waits in the pending approval list.
            company.CallOk("ABDataService", "UpdateAttendenceTime?emp_id=" + emp + "&for_date=" + day(2) + "&time=09:35&longitude=73.8&latitude=18.5&location=Pune&in_out=0&system_id=M1");
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingAttendenceForApproval?for_date=" + day(2))), p => (string)p["employee_id"] == emp);
            // An admin update of type 1 supplies the out time for day 2, and the day then drops
            // out of the pending list.
            company.CallOk("ABDataService", "UpdateAttendanceInfo", new JObject { ["emp_id"] = emp, ["for_date"] = day(2), ["update_time"] = day(2) + " 18:10:00", ["update_type"] = 1, ["system_id"] = "M1" });
            Assert.DoesNotContain(company.Call("ABDataService", "GetPendingAttendenceForApproval?for_date=" + day(2))["JsonDataTable"].ToString(), emp);
            // Day 4 goes in through the attendance process, keyed by emp_id rather than
            // employee_id.
            company.CallOk("ABDataService", "SaveAttendenceProcess", new JArray(new JObject { ["emp_id"] = emp, ["for_date"] = day(4), ["in_time"] = "09:31", ["out_time"] = "18:01" }));
            string code = company.Scalar("select code from mst_employee where id = '" + emp + "'");
            // Device rows name the employee by code rather than id, so the code is read from the
            // database first.
            company.CallOk("ABDataService", "SaveUpdate_DailyAttendenceIntegration", new JArray(new JObject { ["employee_code"] = code, ["for_date"] = day(5), ["in_time"] = "09:29", ["out_time"] = "17:55" }));
            JToken shown = JArray.Parse(company.CallOk("ABDataService", "Display_DailyAttedence", new JObject { ["for_date"] = day(5), ["employees_ids"] = emp })).Single();
            // Day 5 is first plus four days, so the in_time from the device row must read back as
            // that date at 09:29.
            Assert.Equal(first.AddDays(4).AddHours(9).AddMinutes(29), (DateTime)shown["in_time"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetEmployeeForDate?for_date=" + day(5))), e => (string)e["id"] == emp);

            // The other was there on day 3: this one, who was not, is on the absent register for that day.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetAbsentRegisterForPeriod", new JObject { ["from_date"] = day(1), ["to_date"] = day(5), ["employees_ids"] = emp })),
                a => (DateTime)a["for_date"] == first.AddDays(2));

            // After the delete, the display still returns a row for the employee and day, but its
            // in_time is null.
            company.CallOk("ABDataService", "Delete_DailyAttedence", new JArray(new JObject { ["employee_id"] = emp, ["for_date"] = day(5) }));
            Assert.Null((string)JArray.Parse(company.CallOk("ABDataService", "Display_DailyAttedence", new JObject { ["for_date"] = day(5), ["employees_ids"] = emp })).Single()["in_time"]);

            // A Sunday of the month is the company's weekly off, the Tuesday after it a holiday, the Thursday the employee's roster day off.
            int sunday = 8 - (int)first.DayOfWeek;
            // Holidays are saved for a year as date ranges. This one covers only the Tuesday two
            // days after that Sunday.
            company.CallOk("ABDataService", "SaveUpdate_Holiday?for_year=" + first.Year, new JArray(new JObject { ["description"] = "Founders day", ["from_date"] = day(sunday + 2), ["to_date"] = day(sunday + 2) }));
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetHolidaysForPeriod?from_date=" + day(1) + "&to_date=" + day(28))), h => (string)h["description"] == "Founders day");
            // A roster day off for this employee only, on the Thursday four days after that
            // Sunday.
            company.CallOk("ABDataService", "SaveUpdate_RosterHoliday?for_year=" + first.Year + "&for_month=" + first.Month + "&weekday=0",
                new JArray(new JObject { ["employee"] = new JObject { ["id"] = emp }, ["date_list"] = new JArray(day(sunday + 4)) }));
            // The monthly sheet has one row per day number d, each with a day_type name.
            JArray sheet = JArray.Parse(company.CallOk("ABDataService", "GetEmployeeMonthlyAttendenceSheet?emp_id=" + emp + "&month=" + first.Month));
            Func<int, string> type = d => (string)sheet.Single(r => (int)r["d"] == d)["day_type"];
            // Day 2 holds the admin-completed attendance and is expected to read Normal. When day
            // 2 is a Sunday, day 1 is checked instead.
            Assert.Equal("Normal", type(first.AddDays(1).DayOfWeek == DayOfWeek.Sunday ? 1 : 2));
            Assert.Equal("Weekly Off", type(sunday));
            // The Monday after the Sunday has no attendance saved, so it reads Absent.
            Assert.Equal("Absent", type(sunday + 1));
            Assert.Equal("Holiday", type(sunday + 2));
            Assert.Equal("Weekly Off", type(sunday + 4));
        }

        [Fact]
        public void Early_out_rule_is_shown_and_deleted_a_late_in_rule_shown_and_leave_types_and_opening_leave_listed()
        {
            string early = NewId(), late = NewId(), emp = Employee(Code("R"));
            // Early-out and late-in rules take the same body: a name, monthly allowed points and
            // the first points value.
            company.CallOk("ABDataService", "SaveUpdate_EmployeeEarlyOutRule?is_new_mode=true", new JObject { ["id"] = early, ["name"] = "Early " + early.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "" }, ["monthly_allowed_points"] = 2, ["points_1"] = 1 });
            company.CallOk("ABDataService", "SaveUpdate_EmployeeLateInRule?is_new_mode=true", new JObject { ["id"] = late, ["name"] = "Late " + late.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "" }, ["monthly_allowed_points"] = 3, ["points_1"] = 1 });
            Assert.Equal(2, (int)JObject.Parse(company.CallOk("ABDataService", "Display_EmployeeEarlyOutRule?id=" + early))["monthly_allowed_points"]);
            Assert.Equal(3, (int)JObject.Parse(company.CallOk("ABDataService", "Display_EmployeeLateInRule?id=" + late))["monthly_allowed_points"]);
            // Deleting a rule works like deleting other masters: the display then fails with a
            // non-success code.
            company.CallOk("ABDataService", "Delete_EmployeeEarlyOutRule?id=" + early + "&remark=unused");
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "Display_EmployeeEarlyOutRule?id=" + early)["ReturnCode"]);

            // The list holds the leave types of every company of the enterprise (a company split off by another class has its own).
            string casual = company.Scalar("select id from mst_employee_leave where company_id = @c and name = 'Casual Leave'");
            Assert.Contains(casual, JArray.Parse(company.CallOk("ABDataService", "ShortList_LeaveMaster?new_id=&emp_id=")).Select(l => (string)l["ID"]));
            // Opening leave of 4 days of that type for the employee.
            company.CallOk("ABDataService", "SaveUpdate_OpeningLeave", new JArray(new JObject { ["emp_id"] = emp, ["leave_code_id"] = casual, ["nos"] = 4 }));
            // The display returns one row per employee, with a column for each leave type named by
            // that type's id.
            JToken opening = JArray.Parse(company.CallOk("ABDataService", "Display_OpeningLeave", new JObject { ["employees_ids"] = emp })).Single(r => (string)r["employee_id"] == emp);
            Assert.Equal(4.0, (double)opening[casual]);
        }

        [Fact]
        public void Salary_review_raises_the_ctc_until_deleted_and_a_deleted_payroll_and_month_leave_the_employee_unprocessed()
        {
            string emp = Employee(Code("S"));
            // Reads the CTC in force on a date after the review's effective date; before any
            // review it is the imported 30000.
            Func<double> ctc = () => (double)JArray.Parse(company.CallOk("ABDataService", "Display_TDSProcess", new JObject { ["for_date"] = "2027-01-31", ["employees_ids"] = emp })).Single()["ctc"];
            // A review effective from the start of the month raises the CTC seen at its end to
            // 36000. Deleting the review on the same date brings back 30000.
            company.CallOk("ABDataService", "SaveUpdate_SalaryReview", new JArray(new JObject { ["employee_id"] = emp, ["effective_from"] = "2027-01-01", ["ctc"] = 36000, ["in_hand"] = 32000, ["misc1"] = 24000, ["misc2"] = 12000 }));
            Assert.Equal(36000.0, ctc());
            company.CallOk("ABDataService", "Delete_SalaryReview", new JObject { ["for_date"] = "2027-01-01", ["employees_ids"] = emp });
            Assert.Equal(30000.0, ctc());

            var filter = new JObject { ["month"] = 1, ["year"] = 2027, ["employees_ids"] = emp };
            // Processing status for the employee and month, read again after each step below.
            Func<string> status = () => (string)JArray.Parse(company.CallOk("ABDataService", "Display_MonthlyAttendanceProcess", filter)).Single()["status"];
            // Saving monthly attendance alone would give "Attendance Processed"; payroll saved on
            // top of it gives "Salary Processed".
            company.CallOk("ABDataService", "SaveUpdate_MonthlyAttendence?is_new_mode=true", new JArray(new JObject { ["employee_id"] = emp, ["month"] = 1, ["year"] = 2027, ["holidays"] = 4 }));
            company.CallOk("ABDataService", "SaveUpdate_PayrollProcess?for_month=1&for_year=2027", new JArray(new JObject { ["emp_id"] = emp, ["paid_days"] = 31, ["ctc"] = 30000, ["in_hand"] = 27000, ["net_payable"] = 27000 }));
            Assert.Equal("Salary Processed", status());
            // Undoing runs in reverse: removing the payroll leaves the attendance, and removing
            // the attendance leaves the month Pending.
            company.CallOk("ABDataService", "Delete_PayrollProcess?for_month=1&for_year=2027", new JArray(new JObject { ["emp_id"] = emp }));
            Assert.Equal("Attendance Processed", status());
            company.CallOk("ABDataService", "Delete_MonthlyAttendence", new JArray(new JObject { ["employee_id"] = emp, ["month"] = 1, ["year"] = 2027 }));
            Assert.Equal("Pending", status());
        }

        [Fact]
        public void Tour_and_timesheet_are_shown_the_hours_billed_and_an_expense_claim_processed_with_its_approved_amount()
        {
            string emp = Employee(Code("X")), tour = NewId(), sheet = NewId(), claim = NewId();
            // The tour carries its detail rows in the same body. Each row has its own ID and the
            // field spelled VistingPlace, which the display returns under the same name.
            company.CallOk("ABDataService", "SaveUpdate_EmployeeTour?is_new_mode=true", new JObject
            {
                ["id"] = tour, ["vdate"] = "2027-01-05", ["employee"] = new JObject { ["id"] = emp }, ["location"] = None, ["voucher_number"] = None, ["common_property"] = None,
                ["detail"] = new JArray(new JObject { ["ID"] = NewId(), ["VDate"] = "2027-01-05", ["VistingPlace"] = "Nashik", ["Charges"] = 1200, ["remark"] = "Bus" }),
            });
            JObject shownTour = JObject.Parse(company.CallOk("ABDataService", "Display_EmployeeTour?id=" + tour));
            Assert.Equal("Nashik", (string)shownTour["detail"].Single()["VistingPlace"]);

            // The timesheet header and its detail row both name the employee and date. The 6.5
            // hours on the row must come back both from the display and from the list for the
            // month.
            company.CallOk("ABDataService", "SaveUpdate_Timesheet?is_new_mode=true", new JObject
            {
                ["id"] = sheet, ["vdate"] = "2027-01-07", ["timesheet_date"] = "2027-01-07", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "Installation",
                ["detail"] = new JArray(new JObject { ["employee"] = new JObject { ["id"] = emp }, ["timesheet_date"] = "2027-01-07", ["hours"] = 6.5, ["remark"] = "Printer install" }),
            });
            Assert.Equal(6.5, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Timesheet?id=" + sheet))["detail"].Single()["hours"]);
            // The list filters by date range with empty branch and master filters, so the sheet is
            // picked out by id.
            Assert.Equal(6.5, (double)JArray.Parse(company.CallOk("ABDataService", "List_Timesheet?branch_id=&from_date=2027-01-01&to_date=2027-01-31&master_id=")).Single(t => (string)t["id"] == sheet)["hours"]);

            // The month's hours billed to a customer at the service item's rate: an invoice on the item's sales ledger.
            string customer = JobDocuments.Party(company, "Customer", "Timesheet client " + sheet.Substring(0, 6), "", "27"), item = NewId();
            // A service item whose sales ledger is Sales; the invoice below must post its line to
            // that ledger.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Consulting " + item.Substring(0, 6),
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                sales_gl_id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") });
            // Bills a month of hours. ledger_attribute_list is five empty objects, sent as escaped
            // URL text, and each body row names the customer, employee, item, hours, rate and tax.
            company.CallOk("ABDataService", "SaveTimesheetBasedBilling?month=1&year=2027&location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1")
                + "&ledger_attribute_list=" + Uri.EscapeDataString("[{},{},{},{},{}]"), new JArray(new JObject
            {
                ["Customer"] = new JObject { ["id"] = customer }, ["Employee"] = new JObject { ["id"] = emp }, ["Activity"] = None, ["Item"] = new JObject { ["id"] = item },
                ["Hours"] = 6.5, ["Rate"] = 1000, ["Taxcode"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1") }, ["TaxRate"] = 18,
            }));
            // The customer is new, so exactly one invoice matches its party id.
            JObject bill = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=Invoice&id=" + company.Scalar("select id from tr_invoice where company_id = @c and party_id = '" + customer + "'")));
            // 6.5 hours at 1000 is 6500, and 18% tax on that is 1170, giving a bill amount of
            // 7670.
            Assert.Equal(7670.0, (double)bill["document_billing_charges"]["bill_amount"]);
            Assert.Equal("Sales", (string)bill["item_detail"].Single()["posting_gl"]["name"]);

            // An expense claim with one 750 line whose head is the Freight Inward ledger. The
            // field name expese_head is used as the service expects it.
            company.CallOk("ABDataService", "SaveUpdate_ExpenseClaim?is_new_mode=true", new JObject
            {
                ["id"] = claim, ["vdate"] = "2027-01-06", ["employee"] = new JObject { ["id"] = emp }, ["remark"] = "Client visit",
                ["detail"] = new JArray(new JObject { ["amount"] = 750, ["remark"] = "Taxi", ["expese_head"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Freight Inward'") } }),
            });
            JToken line = JObject.Parse(company.CallOk("ABDataService", "Display_ExpenseClaim?id=" + claim))["detail"].Single();
            Assert.Equal(750.0, (double)line["amount"]);
            // Before processing, the claim is in the list for pending_clear=0.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetExpenseClaim?pending_clear=0")), c => (string)c["id"] == claim);
            // Processing pays from the Cash ledger and approves 700 of the line's 750. The line is
            // named by the id the display returned, and the five attribute slots are empty.
            company.CallOk("ABDataService", "UpdateExpenseClaimProcess", new JObject
            {
                ["claim_no"] = new JObject { ["id"] = claim }, ["cash_bank_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'") },
                ["cheque_no"] = "", ["vdate"] = "/Date(1799539200000)/", ["ledger_attribute_list"] = new JArray(None, None, None, None, None),
                ["detail"] = new JArray(new JObject { ["id"] = line["id"], ["approved_amount"] = 700, ["approval_remark"] = "Receipt for 700" }),
            });
            // After processing, the claim is in the pending_clear=1 list with its approved amount,
            // and no longer in the pending_clear=0 list.
            JToken processed = JArray.Parse(company.CallOk("ABDataService", "GetExpenseClaim?pending_clear=1")).Single(c => (string)c["id"] == claim);
            Assert.Equal(700.0, (double)processed["approved_amount"]);
            Assert.DoesNotContain(claim, company.Call("ABDataService", "GetExpenseClaim?pending_clear=0")["JsonDataTable"].ToString());
            // A process without lines is refused.
            Assert.Equal((int)APIReturnCode.InvalidInput, (int)company.Call("ABDataService", "UpdateExpenseClaimProcess", new JObject { ["claim_no"] = new JObject { ["id"] = claim }, ["detail"] = new JArray() })["ReturnCode"]);
        }

        /// <summary>An order of 5 at 100 to a new customer, taken in full by a sale that is then cancelled; the order as sent.</summary>
        private JObject OrderOfACancelledSale()
        {
            // The company's default location, where both the order and the sale are booked.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The shared document builder makes an order for a fresh customer: 5 at 100, dated
            // today so the report period below includes it.
            JObject order = JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Order buyer " + NewId().Substring(0, 6), "", "27"), location, 5, 100, DateTime.Today.ToString("yyyy-MM-dd"));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // The sale starts as a deep copy of the order, so changing its id and line fields does
            // not touch the order that is returned.
            JObject sale = (JObject)order.DeepClone();
            JObject line = (JObject)sale["item_detail"][0];
            sale["id"] = NewId();
            // The sale line points to the order line through parent. That link is what lets the
            // sale take up the order's quantity, and it is read before the line gets its own new
            // id.
            line["parent"] = new JObject { ["vid"] = order["id"], ["vtype"] = (int)AbMenuMaster.SalesOrder, ["detail_id"] = line["id"] };
            line["id"] = NewId();
            line["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", sale);
            // Cancelling the sale by type and id, with a remark, frees the order's quantity again.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Sales&voucher_id=" + sale["id"] + "&voucher_no=&remark=wrong buyer");
            // The order body as it was sent, with its own ids, for the caller to update, cancel or
            // report on.
            return order;
        }

        [Fact]
        public void Sales_order_whose_sale_is_cancelled_is_pending_again_in_the_pending_order_list()
        {
            JObject order = OrderOfACancelledSale();
            // With the sale cancelled, the pending list shows the order's full 5 as pending again.
            Assert.Equal(5.0, (double)PendingOrders(AbMenuMaster.RPT_SALES_ORDER_PENDING_LIST, order).Single()["pending_qty"]);
        }

        /// <summary>The rows of a pending order report for this month and the order's party.</summary>
        private JArray PendingOrders(AbMenuMaster report, JObject order)
        {
            // Starts from a default report filter and turns on only the period and party parts,
            // covering the first of this month to today for the order's customer.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["applicable"] = filter["period_to"]["applicable"] = filter["party"]["applicable"] = true;
            filter["period_from"]["value"] = DateTime.Today.ToString("yyyy-MM-01"); filter["period_to"]["value"] = DateTime.Today.ToString("yyyy-MM-dd");
            filter["party"]["value"] = order["party"]["id"];
            // The report is chosen by its menu number and gets the filter as the body.
            return JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter));
        }

        [Fact]
        public void Sales_order_pending_summary_gives_an_item_of_two_orders_its_pending_qty()
        {
            // other copies the order as a second order for the same customer and item.
            JObject order = OrderOfACancelledSale(), other = (JObject)order.DeepClone();
            // The chained assignment gives the copy and its single line the same new GUID, so
            // neither clashes with the first order.
            other["id"] = other["item_detail"][0]["id"] = NewId();
            other["item_detail"][0]["qty"] = 2.0;
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", other);
            JToken row = PendingOrders(AbMenuMaster.RPT_SALES_ORDER_PENDING_SUMMARY, order).Single();
            // The summary has a single row for the item, with voucher_id set to "|" plus the item
            // id. Its pending quantity is the first order's freed 5 plus the second order's 2,
            // which is 7.
            Assert.Equal("|" + order["item_detail"][0]["item"]["id"] + " 7", (string)row["voucher_id"] + " " + (double)row["pending_qty"]);
        }

        [Fact]
        public void Sales_order_whose_sale_is_cancelled_can_be_cut_down()
        {
            JObject order = OrderOfACancelledSale();
            // After the sale is cancelled, the order can be saved in update mode with a smaller
            // quantity, and the display shows 3.
            order["item_detail"][0]["qty"] = 3.0;
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=false", order);
            Assert.Equal(3.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Order?vtype=SalesOrder&id=" + order["id"]))["item_detail"].Single()["qty"]);
        }

        [Fact]
        public void Sales_order_whose_sale_is_cancelled_can_be_cancelled()
        {
            JObject order = OrderOfACancelledSale();
            // The order itself can now be cancelled; its document_status column holds the
            // Cancelled value as text.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesOrder&voucher_id=" + order["id"] + "&voucher_no=&remark=lost");
            Assert.Equal(((int)AbDocumentStatus.Cancelled).ToString(), company.Scalar("select document_status from tr_order where id = '" + order["id"] + "'"));
        }

        /// <summary>
        /// Same order and sale as the helper builds, but the sale is left standing, so the order is
        /// fully billed.
        /// </summary>
        [Fact]
        public void Sales_order_billed_in_full_by_a_sale_is_not_offered_to_the_sales_interface()
        {
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            JObject order = JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Billed buyer " + NewId().Substring(0, 6), "", "27"), location, 5, 100, DateTime.Today.ToString("yyyy-MM-dd"));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            JObject sale = (JObject)order.DeepClone();
            sale["id"] = NewId();
            sale["item_detail"][0]["parent"] = new JObject { ["vid"] = order["id"], ["vtype"] = (int)AbMenuMaster.SalesOrder, ["detail_id"] = order["item_detail"][0]["id"] };
            sale["item_detail"][0]["id"] = NewId();
            sale["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", sale);
            // Asks which sales orders of this party and location can be linked into a new sales
            // invoice dated like the sale.
            JObject linkage = new JObject { ["current_vtype"] = (int)AbMenuMaster.SalesInvoice, ["parent_document"] = (int)AbMenuMaster.SalesOrder, ["location_id"] = location, ["party_id"] = order["party"]["id"], ["voucher_date"] = sale["vdate"] };
            // With nothing left to bill, the reply's Message is "LinkageDataNotExist" instead of a
            // list of orders.
            Assert.Equal("LinkageDataNotExist", (string)company.Call("ABDataService", "GetLinkageNew", linkage)["Message"]);
        }
    }
}
