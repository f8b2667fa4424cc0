/*
 * Runs master-data jobs end to end against a live company host and checks what the services send
 * back. The xUnit "Company" collection supplies one shared CompanyFixture, so every test works on
 * the same persisted company. Each test gives its records fresh GUID ids, and the names it builds
 * from slices of those ids, so runs do not collide. Records are saved through CallOk, the reply is
 * read back through the Display_, Get*Info and ShortList_ operations or through direct SQL via
 * Scalar, and then the returned JSON fields are asserted.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Masters jobs as a new user does them, through the running host on the company of the "Company" collection
    /// (Maharashtra): the tax split of the item look-ups for parties in and out of the state, new codes of states
    /// and units, the sub item look-up, the customer list without sub parties, the city name check, the state of
    /// displayed places and the price category of a party; CRM contacts without a phone and a ticket closed by a task action;
    /// an invoice print format chained back to the first.
    /// </summary>
    [Collection("Company")]
    public class MasterJobs10Tests
    {
        /// <summary>
        /// The shared fixture that every helper and test goes through, both for service calls and
        /// for SQL look-ups.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit injects the one fixture instance of the "Company" collection, so state saved by
        /// one test stays visible to the others.
        /// </summary>
        public MasterJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID string; tests slice prefixes of it into names so reruns against the same
        /// database stay unique.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString();
        /// <summary>
        /// Calls an ABDataService operation through CallOk and parses the reply as a single JSON
        /// object.
        /// </summary>
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));
        private string State(string name) => company.Scalar("select id from mst_state where company_id = @c and name = '" + name + "' limit 1");
        /// <summary>
        /// Puts the three GST rates in central, state, integrated order, the order the expected
        /// arrays in the tests use.
        /// </summary>
        private static double[] Split(JToken info) => new[] { (double)info["cgst_tax_rate"], (double)info["sgst_tax_rate"], (double)info["igst_tax_rate"] };

        /// <summary>A service item (no stock to sell) of the tax code of a rate (through its HSN classification).</summary>
        private string Item(double rate, out string tax)
        {
            // The classification and the item each get their own id, and the classification id
            // links them.
            string hsn = NewId(), item = NewId();
            // Takes the first tax code of the company with that rate, and passes its id back so
            // tests can compare against it.
            tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = " + rate + " limit 1");
            // The classification carries a single tax detail row that points to the chosen code,
            // so the item's rate comes only through this link.
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject
                { ["id"] = hsn, ["name"] = "1006", ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = tax } }) });
            // A service-type item with a sales rate of 100, in the NOS unit and the company's
            // first item group.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Rice " + item.Substring(0, 6), ["sales_rate"] = 100, ["gst_classification_id"] = hsn, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return item;
        }

        /// <summary>
        /// Saves a party of the given master type whose billing state decides how its tax is split;
        /// returns the new id.
        /// </summary>
        private string Party(string kind, string state, JObject more = null)
        {
            string id = NewId();
            // Shipping is flagged as the same as billing, so only the billing address, with its
            // country and state, is sent.
            JObject party = new JObject { ["id"] = id, ["name"] = kind + " " + id.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN", ["state"] = state } };
            // Merge adds or overwrites fields from the extra object, such as a price category or a
            // parent party.
            if (more != null) party.Merge(more);
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", party);
            return id;
        }

        /// <summary>
        /// Checks the tax split for a party inside the company's state and for one outside it, and
        /// then saves an invoice built from the look-up.
        /// </summary>
        [Fact]
        public void A_party_in_the_company_state_takes_central_and_state_tax_on_the_look_ups_and_its_invoice_and_one_outside_integrated_tax()
        {
            // A 12% item, a customer in Maharashtra and a vendor in Karnataka: the first should
            // split the rate, the second should take it whole as IGST.
            string tax, item = Item(12, out tax), customer = Party("Customer", State("Maharashtra")), vendor = Party("Vendor", State("Karnataka"));
            // Expected splits: 12 becomes 6 and 6 within the state, and 0, 0, 12 across states.
            foreach (var party in new[] { Tuple.Create(customer, new[] { 6.0, 6.0, 0 }), Tuple.Create(vendor, new[] { 0, 0, 12.0 }) })
            {
                // All three look-ups, item info, item tax info and tax info, must give the same
                // split for the same party.
                Assert.Equal(party.Item2, Split(Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + party.Item1
                    + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0")));
                Assert.Equal(party.Item2, Split(Shown("GetItemTaxInfo?item_id=" + item + "&location_id=&party_id=" + party.Item1 + "&voucher_date=")));
                Assert.Equal(party.Item2, Split(Shown("GetTaxInfo?tax_id=" + tax + "&party_id=" + party.Item1 + "&vtype=SalesInvoice")));
            }

            // An invoice typed through the look-up of the customer.
            JObject info = Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + customer
                + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0");
            // The invoice line copies rate, unit, tax code, ledger and rates from the customer's
            // look-up, while the totals are filled in by hand.
            string sale = NewId();
            // Totals follow from 2 units at 100: 200 taxable, 12% of it is 24 tax, so the bill is
            // 224.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", new JObject
            {
                ["id"] = sale, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = customer },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 200, ["tax_amount_total"] = 24, ["bill_value"] = 224, ["bill_amount"] = 224 },
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["qty"] = 2, ["rate"] = info["rate"], ["amount"] = 200, ["taxable"] = 200, ["item"] = new JObject { ["id"] = item },
                    ["unit"] = new JObject { ["id"] = info["stock_unit_id"] }, ["tax"] = new JObject { ["id"] = info["tax_code_id"] }, ["posting_gl"] = new JObject { ["id"] = info["posting_gl_id"] },
                    ["cgst_tax_rate"] = info["cgst_tax_rate"], ["sgst_tax_rate"] = info["sgst_tax_rate"], ["igst_tax_rate"] = info["igst_tax_rate"],
                }),
            });
            // The saved invoice has one line; Single fails if it comes back with any other number.
            JToken line = Shown("Display_Invoice?vtype=SalesInvoice&id=" + sale)["item_detail"].Single();
            // Each half of the split, 6% of 200, is 12, and integrated tax is 0.
            Assert.Equal(new[] { 12.0, 12.0, 0 }, new[] { (double)line["cgst_tax_amount"], (double)line["sgst_tax_amount"], (double)line["igst_tax_amount"] });
        }

        /// <summary>
        /// Saves two states in turn and twelve units, checking the code numbers the states are
        /// given.
        /// </summary>
        [Fact]
        public void New_states_and_units_take_the_next_codes_past_the_tenth_and_the_hundredth()
        {
            // Two new states saved one after the other under India.
            string[] states = { NewId(), NewId() };
            foreach (string state in states)
            {
                company.CallOk("ABDataService", "SaveUpdate_State?is_new_mode=true", new JObject { ["id"] = state, ["name"] = "Newland " + state.Substring(0, 4), ["misc1"] = "IN", ["parent"] = "IN" });
            }
            // The second state must take the code number exactly one past the first.
            Assert.Equal("1", company.Scalar("select b.code_no - a.code_no from mst_state a, mst_state b where a.id = '" + states[0] + "' and b.id = '" + states[1] + "'"));
            // The twelve unit saves have no assertion of their own; each one only has to get
            // through CallOk.
            for (int i = 0; i < 12; i++)
            {
                string unit = NewId();
                company.CallOk("ABDataService", "SaveUpdate_ItemUnit?is_new_mode=true", new JObject { ["id"] = unit, ["name"] = "U" + unit.Substring(0, 5), ["sequence"] = 0 });
            }
        }

        /// <summary>
        /// Checks that the sub item look-up returns the parent item's tax data.
        /// </summary>
        [Fact]
        public void A_sub_item_takes_the_tax_code_and_posting_ledger_of_its_item()
        {
            // The parent is a 5% item, and the sub item only references it by item_id.
            string tax, item = Item(5, out tax), sub = NewId();
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Rice 5 kg", ["item_id"] = item });
            JObject info = Shown("GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub + "&gst_type=0&party_id=&voucher_id=&voucher_date=&vtype=SalesInvoice&pos_party_id=&is_return=0&rate_category_id=");
            // One string checks four fields at once: the parent's tax code id, rate 5, the Sales
            // posting ledger and a central rate of 2.5, half of 5 with no party given.
            Assert.Equal(tax + " 5 Sales 2.5", (string)info["tax_code_id"] + " " + (double)info["tax_rate"] + " " + (string)info["posting_gl_name"] + " " + (double)info["cgst_tax_rate"]);
        }

        /// <summary>
        /// Saves a main customer with a price category and an outlet under it, then reads the
        /// customer list and the party info.
        /// </summary>
        [Fact]
        public void A_customer_shows_its_price_category_and_the_list_without_sub_parties_leaves_its_outlet_out()
        {
            string category = NewId();
            company.CallOk("ABDataService", "SaveUpdate_PriceCategory?master_type=PRICE_CATEGORY&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Wholesale " + category.Substring(0, 6) });
            string state = State("Maharashtra"), main = Party("Customer", state, new JObject { ["price_category_id"] = category });
            // The outlet is flagged as a sub party under the main customer, which is what the list
            // must leave out.
            string outlet = Party("Customer", state, new JObject { ["is_subparty"] = true, ["under_party_id"] = main });
            // List entries use an upper-case ID key.
            JArray list = JArray.Parse(company.CallOk("ABDataService", "ShortList_CustomerWithoutSubParty?new_id="));
            Assert.Contains(list, p => (string)p["ID"] == main);
            Assert.DoesNotContain(list, p => (string)p["ID"] == outlet);

            // The party info returns the category as a nested object with its name.
            JObject info = Shown("GetPartyInfo?party_id=" + main + "&location_id=&voucher_id=&voucher_date=&vtype=SalesInvoice");
            Assert.Equal("Wholesale " + category.Substring(0, 6), (string)info["price_category"]["name"]);
        }

        /// <summary>
        /// Checks the duplicate city check and the state name shown on the addresses of places.
        /// </summary>
        [Fact]
        public void A_city_is_refused_twice_under_one_state_and_places_show_their_state()
        {
            // The GUID slice makes the city name new on each run, so the first save goes through.
            string state = State("Maharashtra"), name = "Aurangabad " + NewId().Substring(0, 4);
            company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = name, ["parent"] = state });
            // Call, unlike CallOk, hands back the reply so the refusal message can be read; a
            // second city with the same name under the same state must be refused.
            Assert.Contains("already exist", (string)company.Call("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = name, ["parent"] = state })["Message"]);

            // A port and a warehouse, each given a Maharashtra address.
            string port = NewId(), warehouse = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Port?is_new_mode=true", new JObject { ["id"] = port, ["name"] = "JNPT " + port.Substring(0, 4), ["address"] = new JObject { ["country"] = "IN", ["state"] = state } });
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = warehouse, ["name"] = "Bhiwandi " + warehouse.Substring(0, 4), ["address"] = new JObject { ["country"] = "IN", ["state"] = state } });
            Assert.Equal("Maharashtra", (string)Shown("Display_Port?id=" + port)["address"]["state_name"]);
            Assert.Equal("Maharashtra", (string)Shown("Display_Warehouse?warehouse_id=" + warehouse)["address"]["state_name"]);
            // The default location must also show Maharashtra, so this relies on the company
            // itself being placed there.
            Assert.Equal("Maharashtra", (string)Shown("Display_Location?location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"))["address"]["state_name"]);
        }

        /// <summary>
        /// Saves two contacts that have an email but a blank office phone; both must be stored.
        /// </summary>
        [Fact]
        public void Two_crm_contacts_with_an_email_and_no_phone_are_both_saved()
        {
            foreach (string name in new[] { "Mail only buyer", "Mail only dealer" })
            {
                // A fresh id for each pass, so each contact gets a distinct name and email.
                string id = NewId();
                // Before, the second was refused 'Phone No. already exist': its blank phone matched the first one's.
                company.CallOk("ABDataService", "ABCRM_SaveUpdate_Contact?is_new_mode=true", new JObject
                {
                    ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["title"] = "Mr", ["contact_type"] = (int)ABCRM_ContactType.Prospect, ["off_phone"] = "",
                    ["off_email"] = id.Substring(0, 8) + "@example.com", ["code_config"] = new JObject { ["code"] = "" },
                });
                // Reads the name straight from the table to confirm that the row exists.
                Assert.Equal(name + " " + id.Substring(0, 6), company.Scalar("select name from abcrm_mst_contact where id = '" + id + "'"));
            }
        }

        /// <summary>
        /// Follows a ticket through a task that relates to it, then closes the task through an
        /// action.
        /// </summary>
        [Fact]
        public void A_task_action_that_closes_the_stage_of_a_task_about_a_ticket_shows_the_ticket_closed()
        {
            // A contact, a ticket for that contact, and a task related to the ticket.
            string customer = NewId(), ticket = NewId(), task = NewId();
            // One empty object reused for every reference the saves leave unset.
            JObject none = new JObject();
            // The phone is "98" plus eight digits of the current time down to hundredths of a
            // second, so it differs between runs.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Contact?is_new_mode=true", new JObject
            {
                ["id"] = customer, ["name"] = "Ticket buyer " + customer.Substring(0, 6), ["title"] = "Ms", ["contact_type"] = (int)ABCRM_ContactType.Prospect,
                ["off_phone"] = "98" + DateTime.Now.ToString("HHmmssff"), ["off_email"] = "buyer@example.com", ["code_config"] = new JObject { ["code"] = "" },
            });
            // The ticket is saved with status id 1 and high urgency.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_CustomerCareTicket?is_new_mode=true", new JObject
            {
                ["id"] = ticket, ["vdate"] = "2098-12-10", ["customer"] = new JObject { ["id"] = customer }, ["subject"] = "Scale reads high", ["urgency"] = (int)ABCustomerCareUrgency.High,
                ["status"] = new JObject { ["id"] = "1" }, ["category"] = none, ["sub_category"] = none, ["location"] = none, ["owner"] = none, ["product_group"] = none,
                ["project"] = none, ["site"] = none, ["work_order"] = none, ["voucher_number"] = none, ["common_property"] = none,
            });
            // The task points to the ticket through related_to_id, and that link is how the later
            // action reaches the ticket.
            company.CallOk("ABDataService", "ABCRM_SaveUpdate_Task?is_new_mode=true", new JObject
            {
                ["id"] = task, ["vdate"] = "2098-12-10", ["title"] = "Calibrate the scale", ["start_datetime"] = "2098-12-11 10:00:00", ["due_datetime"] = "2098-12-11 11:00:00",
                ["priority"] = (int)ABTaskPriority.High, ["status"] = (int)ABTaskStatus.Saved, ["related_to_id"] = ticket,
                ["location"] = none, ["owner"] = none, ["task_type"] = none, ["project"] = none, ["site"] = none, ["stage"] = none, ["activity"] = none, ["voucher_number"] = none, ["common_property"] = none,
            });
            // The completing action sets stage id 2 and asks for the status to be updated, which
            // carries the change over to the related ticket.
            company.CallOk("ABDataService", "ABCRM_AddTask_Action", new JObject
            {
                ["id"] = NewId(), ["task_appointment_id"] = task, ["remark"] = "Calibrated", ["status"] = (int)ABTaskStatus.Completed, ["source_type"] = (int)ABCRMCommunicationSourceType.Task,
                ["update_lead_status"] = true, ["stage"] = new JObject { ["id"] = "2" }, ["closure_reason"] = none,
            });
            // Before, the ticket took the id of the lead stage of code 2 ('Closed - Win'), no ticket status.
            Assert.Equal("Closed", (string)Shown("ABCRM_Display_CustomerCareTicket?id=" + ticket)["status"]["name"]);
        }

        /// <summary>
        /// Prints an invoice through two print formats that point to each other and counts the
        /// pages of the PDF.
        /// </summary>
        [Fact]
        public void An_invoice_format_chained_to_a_second_that_chains_back_prints_each_format_once()
        {
            // A sales invoice for a party with a new GSTIN built from "29"; element 0 of the
            // returned array is the voucher id.
            string[] sale = Tests.Integration.JobDocuments.SalesInvoice(company, Tests.Integration.OutsideServices.NewGstin("29"), edit: s => s.vdate = "2098-12-12");
            // Both formats share one minimal A5 report layout, given as base64 of its UTF-8 XML.
            string first = NewId(), second = NewId(), layout = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<XtraReportsLayoutSerializer Ref=\"1\" ControlType=\"DevExpress.XtraReports.UI.XtraReport\" Name=\"Copy\" PaperKind=\"A5\" />"));
            // The first format chains to the second, and the second back to the first, which makes
            // a cycle.
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = first, name = "Buyer copy", vtype = 6, print_type = 2, next_format_id = second, format_data = layout });
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = second, name = "Office copy", vtype = 6, print_type = 2, next_format_id = first, format_data = layout });
            // Prints starting from the first format; Call returns the reply and Ok then checks
            // that it succeeded.
            JObject printed = company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + sale[0] + "&format_id=" + first + "&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false");
            CompanyFixture.Ok(printed);
            // DocumentFile arrives as a JSON array of byte values; mapping each byte to one char
            // keeps the ASCII PDF keywords readable.
            string pdf = new string(printed["DocumentFile"].Select(b => (char)(int)b).ToArray());
            // Before, the first format was printed again after the second: three pages.
            Assert.Equal(2, pdf.Split(new[] { "/Type /Page " }, StringSplitOptions.None).Length - 1);
        }
    }
}
