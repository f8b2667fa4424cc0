using System;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Sign-in, the portal by phone, the licence of an offline installation, the maps lookup and the
    /// administrator's database jobs (scripts, queries, the schema export, deleting a company split off),
    /// through the running host on the company of the fixture.
    /// </summary>
    [Collection("Company")]
    public class ConfigurationJobs5Tests
    {
        /// <summary>
        /// The fixture shared by the tests of the collection. It holds the signed-in session
        /// (LoggedIn), the company id and the helpers that call the host and query its database.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit hands in the one fixture instance of the "Company" collection, so the tests here
        /// work on the same company and session.
        /// </summary>
        public ConfigurationJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Sends a call with no body and only the API key as header, with no user name or password.
        /// The endpoints meant for callers who are not signed in are reached this way.
        /// </summary>
        private JObject Anonymous(string service, string operation)
        {
            return company.Send(service, operation, null, new JObject { ["apikey"] = CompanyFixture.ApiKey });
        }

        [Fact]
        public void A_user_signs_in_with_the_encrypted_form_and_a_forgotten_password_gives_an_otp_for_that_user()
        {
            // The policy check refuses a three-letter password with a message about its length. A
            // longer one mixing letters, digits and a symbol passes; the %40 in it is a
            // URL-escaped "@".
            JObject weak = company.Call("ABUtilityService", "ValidatePasswordPolicy?password=abc");
            Assert.Equal("Password lenght is not correct", (string)weak["Message"]);
            company.CallOk("ABUtilityService", "ValidatePasswordPolicy?password=Secret%401234");

            // The sign-in form is a JSON object of login id and password, encrypted and then
            // URL-escaped into the info query value. The headers carry the same user name, with
            // the password encrypted on its own.
            string form = ABConvert.EncryptWebRequest(new JObject { ["login_id"] = company.Email, ["password"] = CompanyFixture.Password }.ToString());
            // The payload of a successful sign-in is itself encrypted, so it is decrypted before
            // being parsed. The user it names must be the one the fixture signed in as.
            JObject user = JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(company.Send("ABDataService", "LoginUserNew?info=" + Uri.EscapeDataString(form), null,
                new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = company.Email, ["password"] = ABConvert.EncryptPassword(CompanyFixture.Password) }))));
            Assert.Equal((string)company.LoggedIn["user_id"], (string)user["user_id"]);

            // Asked anonymously with only the login id, the forgotten-password call answers with
            // an encrypted object. That object names the user and holds a six-digit OTP and an
            // empty old_password.
            JObject forgot = JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(Anonymous("ABUtilityService", "SendForgotPasswordOTP?login_id=" + Uri.EscapeDataString(company.Email)))));
            Assert.Equal((string)company.LoggedIn["user_id"], (string)forgot["user_id"]);
            Assert.Matches("^[0-9]{6}$", (string)forgot["otp"]);
            Assert.Equal("", (string)forgot["old_password"]);
            // A login id no user has gets an error message instead of an OTP.
            Assert.Equal("Invalid Login ID", (string)Anonymous("ABUtilityService", "SendForgotPasswordOTP?login_id=nobody.here%40example.com")["Message"]);

            // The mobile OTP comes back encrypted in IDValue and decrypts to six digits as well.
            Assert.Matches("^[0-9]{6}$", ABConvert.DecryptWebRequest((string)company.Call("ABDataService", "GenerateOTPForMobile?mobile_no=9822012345&otp_for=0&message=&website=")["IDValue"]));
        }

        [Fact]
        public void A_customer_with_portal_access_is_known_by_phone_and_signs_in_to_the_portal_with_it()
        {
            // The phone is "98" plus eight digits from the hash of the new party id, zero-padded
            // by D8. A hash of 123456789 gives 23456789, so the phone is 9823456789.
            string party = Guid.NewGuid().ToString(), phone = "98" + (Math.Abs(party.GetHashCode()) % 100000000).ToString("D8");
            // The customer is saved with mobile access allowed and the phone on its billing
            // address. The portal calls below find it by that phone and the company code.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = "Phone Buyer " + party.Substring(0, 4), shipping_address_same = true, allow_mobile_access = true,
                billing_address = new ABAddressInfo { address = "2 Mill Road", phone = phone, country = "IN" },
            });
            // The portal calls name the company by its code rather than its id, so the code is
            // read from the enterprise database.
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");

            // A known phone is answered with the message B2B instead of an error.
            Assert.Equal("B2B", (string)Anonymous("ABDataService", "CheckCVSSMobile?mobile_no=" + phone + "&company_code=" + code)["Message"]);
            // Signing in with that phone gives a session whose user is the party itself, in this
            // company.
            JObject login = JObject.Parse(CompanyFixture.Ok(Anonymous("ABDataService", "LoginCVSS_B2C?mobile_no=" + phone + "&company_code=" + code)));
            Assert.Equal(new[] { party, company.CompanyId }, new[] { (string)login["user_id"], (string)login["company_id"] });
            // master_type in the answer deserialises to the AbMenuMaster value CVSS_Retailer.
            Assert.Equal(AbMenuMaster.CVSS_Retailer, login["master_type"].ToObject<AbMenuMaster>());
            // A phone that no customer has is refused.
            Assert.Equal("Invalid Credential", (string)Anonymous("ABDataService", "CheckCVSSMobile?mobile_no=9000000001&company_code=" + code)["Message"]);
        }

        [Fact]
        public void An_offline_installation_gets_the_licence_of_its_subscription_and_another_machine_is_refused_it()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"];
            // A random machine name ties the licence to a machine that no other test run has used.
            string machine = "box-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The licence text is encrypted. Decrypted, it is JSON with the enterprise, the
            // machine and company_detail entries, in which the fixture's company must appear
            // exactly once.
            JObject licence = JObject.Parse(ABConvert.Decrypt(company.CallOk("ABUtilityService", "GenerateLicense?enterprise_id=" + enterprise + "&machine_info=" + machine)));
            JToken line = licence["company_detail"].Single(c => (string)c["company_id"] == company.CompanyId);
            Assert.Equal(new[] { enterprise, machine, company.CompanyId }, new[] { (string)licence["enterprise_id"], (string)licence["machine_info"], (string)line["company_id"] });
            // Both sides are reduced to a date: the subscription's end in the database and the
            // entry's to_period, whatever time of day it carries.
            Assert.Equal(DateTime.Parse(company.Scalar("select date_format(to_period, '%Y-%m-%d') from enterprise.ent_subscription where company_id = @c")), DateTime.Parse((string)line["to_period"]).Date);

            // Once the enterprise holds a licence for one machine, asking with another machine is
            // refused, while asking again from the first machine still succeeds.
            Assert.Equal("Invalid Input : Machine info changed..", (string)company.Call("ABUtilityService", "GenerateLicense?enterprise_id=" + enterprise + "&machine_info=other-" + machine)["Message"]);
            company.CallOk("ABUtilityService", "GenerateLicense?enterprise_id=" + enterprise + "&machine_info=" + machine);
        }

        [Fact]
        public void The_coordinates_of_a_pin_code_come_from_the_maps_service()
        {
            StandInRouter router = new StandInRouter(Console.Out);
            router.Geocode.Places["422001"] = (19.9975, 73.7898, "Nashik, Maharashtra");
            using (OutsideServices.Start(company, router, "google_maps_url"))
            {
                JObject found = company.Call("ABDataService", "GetCoodinates?pin_code=422001");
                // Latitude comes back in JsonDataTable and longitude in JsonDataTableExtn, as text
                // equal to the registered numbers.
                Assert.Equal(new[] { "19.9975", "73.7898" }, new[] { (string)found["JsonDataTable"], (string)found["JsonDataTableExtn"] });
                // A pin code with no place gives the maps status in the message, followed by a
                // trailing space.
                Assert.Equal("Google geocode: ZERO_RESULTS ", (string)company.Call("ABDataService", "GetCoodinates?pin_code=999999")["Message"]);
            }
        }

        [Fact]
        public void The_administrator_runs_a_script_and_queries_on_the_company_database_and_exports_its_schema()
        {
            // The random suffix keeps this party's name apart from others saved in the shared
            // company.
            string party = Guid.NewGuid().ToString(), name = "Script Buyer " + party.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = name, shipping_address_same = true, billing_address = new ABAddressInfo { address = "3 Mill Road", country = "IN" },
            });
            // Two update statements for the new party, each ending in a semicolon and a newline.
            // One sets id_name to "ID-" plus the first six characters of the id; the other sets a
            // contact person.
            string script = "update mst_party set id_name = 'ID-" + party.Substring(0, 6) + "' where id = '" + party + "';\nupdate mst_party set contact_person = 'Meera' where id = '" + party + "';\n";
            // The script travels as a JSON string holding its UTF-8 bytes in Base64.
            company.CallOk("ABUtilityService", "RunScriptOnServer?for_enterprise=false", new JValue(Convert.ToBase64String(Encoding.UTF8.GetBytes(script))));
            // The query is sent as a JSON string, with the party id between doubled single quotes.
            // The answer is a JSON array that must hold exactly one row, which shows that both
            // statements of the script took effect.
            JObject row = (JObject)JArray.Parse(company.CallOk("ABUtilityService", "QueryExecute?EnterpriseDB=false", new JValue("select id_name, contact_person from mst_party where id = ''" + party + "''"))).Single();
            Assert.Equal(new[] { "ID-" + party.Substring(0, 6), "Meera" }, new[] { (string)row["id_name"], (string)row["contact_person"] });
            // A query naming a column that does not exist gets a message starting with "Error in
            // Query" instead of rows.
            Assert.StartsWith("Error in Query", (string)company.Call("ABUtilityService", "QueryExecute?EnterpriseDB=false", new JValue("select nothing_here from mst_party"))["Message"]);

            // The export asks for the online database type in the MySQL form. The answer holds a
            // JSON schema payload and a file.
            JObject export = company.Call("ABUtilityService", "GetScriptForInitializeDB", new JObject { ["db_type"] = (int)DatabaseType.Online, ["for_mysql"] = true });
            // The schema lists tables with their columns; mst_party must be there with its id_name
            // column.
            Assert.Contains(JObject.Parse(CompanyFixture.Ok(export))["schema"], t => (string)t["table_name"] == "mst_party" && t["columns"].Any(c => (string)c["name"] == "id_name"));
            // DocumentFile arrives as a JSON array of byte values. Its first two bytes spell "PK",
            // the start of a ZIP archive.
            Assert.Equal("PK", Encoding.ASCII.GetString(export["DocumentFile"].Take(2).Select(b => (byte)b).ToArray()));
        }

        [Fact]
        public void A_sales_invoice_of_a_company_split_off_is_copied_back_to_the_party_of_the_same_id_name_and_the_company_is_then_cleared_and_deleted()
        {
            // A party known to both companies by its id name, and its invoice of the year the split gives the new company.
            string party = Guid.NewGuid().ToString(), sale = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), item = Guid.NewGuid().ToString();
            // The id_name is built from the new id, so it is unique to this run.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = "Group Buyer " + party.Substring(0, 4), id_name = "GB-" + party.Substring(0, 8), shipping_address_same = true, billing_address = new ABAddressInfo { address = "4 Mill Road", country = "IN" },
            });
            // The item is of the service type and uses the company's NOS unit and the first item
            // group found.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Group item " + item.Substring(0, 4), stock_unit_id = unit, item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The line's colour (an item attribute) and the invoice's zone (a ledger attribute), known to both companies by name.
            string colour = Guid.NewGuid().ToString(), zone = Guid.NewGuid().ToString();
            // Each attribute gets a random suffix in its name and sequence 1.
            company.CallOk("ABDataService", "SaveUpdate_ItemAttribute?is_new_mode=true", new JObject { ["id"] = colour, ["name"] = "Teal " + colour.Substring(0, 6), ["sequence"] = 1 });
            company.CallOk("ABDataService", "SaveUpdate_LedgerAttribute?is_new_mode=true", new JObject { ["id"] = zone, ["name"] = "Zone " + zone.Substring(0, 6), ["sequence"] = 1 });
            // The voucher date lies after the split point used below, so the split moves this
            // invoice to the new company.
            var invoice = new AbIInvoice { id = sale, vdate = "2097-06-01" };
            invoice.party.id = party;
            // The zone is attached by its id, with an empty value text.
            invoice.ledger_attribute_list.Add(new AbIIDValue(zone, ""));
            invoice.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The header totals equal the one line's amount: 2 at 150 gives 300.
            invoice.document_billing_charges.taxable_total = invoice.document_billing_charges.bill_value = invoice.document_billing_charges.bill_amount = 300;
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 2, rate = 150, amount = 300, taxable = 300 };
            line.item.id = item; line.unit.id = unit;
            // The line posts to the company's ledger named Sales.
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            line.attribute_list.Add(new AbIIDValue(colour, ""));
            invoice.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);

            JObject split = null;
            // The split is tried up to four times. The first pass always calls, since split starts
            // as null, and a further pass runs only while the answer's message names
            // ux_ent_company_code. A missing message counts as empty, so any other answer ends the
            // loop; Ok then requires the last answer to be a success.
            for (int attempt = 0; attempt < 4 && (split == null || ((string)split["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                split = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=2097-01-01");
            }
            CompanyFixture.Ok(split);
            // The invoice row now carries the id of the company the split created, which must
            // differ from the fixture's.
            string other = company.Scalar("select company_id from tr_invoice where id = '" + sale + "'");
            Assert.NotEqual(company.CompanyId, other);
            // The transfer pulls sales documents of the other company into the fixture's company.
            // Its period is one day, equal to the invoice's date.
            JObject transfer = new JObject { ["from_company"] = new JObject { ["id"] = other }, ["from_period"] = "2097-06-01", ["to_period"] = "2097-06-01", ["from_vtype"] = (int)AbMenuMaster.Sales, ["to_vtype"] = (int)AbMenuMaster.Sales };
            // Exactly one document is copied and none fail.
            Assert.Equal("Success: 1, Failed: 0", (string)company.Call("ABDataService", "InterCompanyDocumentTransfer", transfer)["Message"]);
            // The copy is found by its date in the fixture's company, and its party is the
            // original one.
            Assert.Equal(party, company.Scalar("select party_id from tr_invoice where company_id = @c and vdate = '2097-06-01'"));
            // Before, both came over empty: the colour was looked up among the ledger attributes, and neither lookup named a table. The blank second ones stay blank.
            Assert.Equal(colour + "||" + zone + "|", company.Scalar("select concat_ws('|', ifnull(d.attribute1_id, ''), ifnull(d.attribute2_id, ''), ifnull(i.ledger_attribute1_id, ''), ifnull(i.ledger_attribute2_id, '')) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.vdate = '2097-06-01'"));
            // Clearing the split company from the administrator's own session is refused on
            // company_id.
            Assert.Equal("Invalid Input : company_id", (string)company.Call("ABUtilityService", "ClearCompanyTransactionOnly?company_id=" + other)["Message"]);

            // A user of the split company clears its documents, then its masters.
            string clerk = Guid.NewGuid().ToString(), login = "clerk." + clerk.Substring(0, 8) + "@example.com";
            // A new user whose only company is the split one, so that a session can name that
            // company.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Ravi", ["last_name"] = "Clerk", ["password"] = "secret123",
                ["company_id_list"] = new JArray(other), ["default_company_id"] = other,
            });
            // The headers build that user's session by hand: API key, login with encrypted
            // password, enterprise, the split company, the user id and the client time in
            // yyyy-MM-dd HH:mm:ss.
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = other, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // Sent as that user, clearing transactions succeeds. The company has no invoices left
            // but still has its units.
            CompanyFixture.Ok(company.Send("ABUtilityService", "ClearCompanyTransactionOnly?company_id=" + other, null, as_clerk));
            Assert.Equal("0", company.Scalar("select count(*) from tr_invoice where company_id = '" + other + "'"));
            Assert.NotEqual("0", company.Scalar("select count(*) from mst_item_unit where company_id = '" + other + "'"));
            // The second clear removes the masters as well, so the units are gone too.
            CompanyFixture.Ok(company.Send("ABUtilityService", "ClearCompanyMasterTransactionBoth?company_id=" + other, null, as_clerk));
            Assert.Equal("0", company.Scalar("select count(*) from mst_item_unit where company_id = '" + other + "'"));

            // The delete names the administrator as the user who deletes.
            company.CallOk("ABUtilityService", "DeleteCompany?company_id=" + other + "&user_id=" + company.LoggedIn["user_id"]);
            // Both counts come back in one text: the company row in the enterprise database and
            // the company's ledgers. "0 0" means neither is left.
            Assert.Equal("0 0", company.Scalar("select concat((select count(*) from enterprise.ent_company where id = '" + other + "'), ' ', (select count(*) from mst_ledger where company_id = '" + other + "'))"));
            // The deletion log keeps the id of the user who deleted the company.
            Assert.Equal(company.LoggedIn["user_id"] + "", company.Scalar("select user_id from enterprise.log_delete_company where delete_company_id = '" + other + "'"));
        }

        [Fact]
        public void Refreshing_the_offline_copy_state_is_refused_while_the_offline_mode_is_off()
        {
            // The host's offline data mode is off, so the refresh is refused.
            JObject answer = company.Call("ABUtilityService", "RefreshSyncStateToOffline?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId);
            // The message is two lines joined by the environment's newline: first the API name,
            // then the reason.
            Assert.Equal("API: RefreshSyncStateToOffline" + Environment.NewLine + "Offline (Access) data mode is off", (string)answer["Message"]);
        }
        [Fact]
        public void A_users_positions_are_kept_with_the_address_the_maps_service_gives_and_shown_as_the_users_track()
        {
            // Query text naming the enterprise and the company, shared by the setup read and the
            // setup write.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The general setup is read, given a maps API key and written back whole, so only that
            // field changes.
            JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            setup["google_api_key"] = "company-maps-key";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
            string user = (string)company.LoggedIn["user_id"];
            StandInRouter router = new StandInRouter(Console.Out);
            // The same pin registration as in the coordinates test.
            router.Geocode.Places["422001"] = (19.9975, 73.7898, "Nashik, Maharashtra");
            using (OutsideServices.Start(company, router, "google_maps_url"))
            {
                company.CallOk("ABDataService", "Save_UserTracking", new AbIUserTracking { user_id = user, latitude = "19.9975", longitude = "73.7898", timestamp = "2096-03-01 10:00:00" });
                // The second position brings its own location text, which is kept as it is.
                company.CallOk("ABDataService", "Save_UserTracking", new AbIUserTracking { user_id = user, latitude = "20.5", longitude = "74.1", location = "Field visit", timestamp = "2096-03-01 11:00:00" });
            }
            // Tracking for one user and one day comes back as one entry that lists the positions
            // in the order they were taken.
            JToken track = JArray.Parse(company.CallOk("ABDataService", "GetUserTracking?user_ids=" + user + "&from_date=2096-03-01&to_date=2096-03-01")).Single();
            Assert.Equal(new[] { "Nashik, Maharashtra 422001, India", "Field visit" }, track["location_detail"].Select(p => (string)p["location"]));
            // Without user_ids the call is refused.
            Assert.Equal("Invalid Input : user_ids", (string)company.Call("ABDataService", "GetUserTracking?from_date=2096-03-01&to_date=2096-03-01")["Message"]);
        }

        [Fact]
        public void A_salesman_is_mapped_to_a_users_phone_and_the_users_default_location_is_kept()
        {
            // The mapping uses the user's own phone, read from the enterprise database.
            string salesman = Guid.NewGuid().ToString(), user = (string)company.LoggedIn["user_id"], phone = company.Scalar("select phone_no from enterprise.ent_user where id = '" + company.LoggedIn["user_id"] + "'");
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = salesman, ["name"] = "Field Rep " + salesman.Substring(0, 4) });
            // The mapping is saved as an array of entries, each naming a user, phone, salesman and
            // employee. An empty employee id leaves no employee mapped.
            company.CallOk("ABDataService", "SaveUserEmployeeSalesmanMapping", new JArray(new JObject { ["user"] = new JObject { ["id"] = user }, ["phone"] = phone, ["salesman"] = new JObject { ["id"] = salesman }, ["employee"] = new JObject { ["id"] = "" } }));
            // Read back, this user's entry carries the salesman's id.
            JToken mapping = JArray.Parse(company.CallOk("ABDataService", "GetUserEmployeeSalesmanMapping")).Single(m => (string)m["user"]["id"] == user);
            Assert.Equal(salesman, (string)mapping["salesman"]["id"]);
            // Cleared, the salesman is no longer the user's.
            company.CallOk("ABDataService", "SaveUserEmployeeSalesmanMapping", new JArray(new JObject { ["user"] = new JObject { ["id"] = user }, ["phone"] = phone, ["salesman"] = new JObject { ["id"] = "" }, ["employee"] = new JObject { ["id"] = "" } }));
            // After an empty salesman id is saved, the user's entry holds an empty or null id. The
            // ?? turns null into empty text before the compare.
            Assert.Equal("", (string)JArray.Parse(company.CallOk("ABDataService", "GetUserEmployeeSalesmanMapping")).Single(m => (string)m["user"]["id"] == user)["salesman"]["id"] ?? "");
            // The enterprise's user list shows the user with the same phone.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetAllUserForEnterprise")), u => (string)u["id"] == user && (string)u["phone_no"] == phone);

            // The company's default location becomes the user's default location.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            company.CallOk("ABDataService", "Save_UserPermissionDataSkip", new ABUserPermissionDataSkip { user_id = user, default_location_id = location });
            // Displaying the user's data-skip permissions gives that location back.
            Assert.Equal(location, (string)JObject.Parse(company.CallOk("ABDataService", "Display_UserPermissionDataSkip?user_id=" + user))["default_location_id"]);
        }

        [Fact]
        public void An_offline_installation_takes_the_blank_database_the_constants_and_the_indexes_and_logs_its_use()
        {
            // The blank script for the company database is JSON with lists of create statements
            // for tables and for functions.
            JObject blank = JObject.Parse(company.CallOk("ABUtilityService", "GetBlankDataScript?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&for_enterprise_db=false"));
            Assert.Contains(blank["create_tables"], t => ((string)t).Contains("`mst_party`"));
            Assert.Contains(blank["create_functions"], f => ((string)f).Contains("GetItemBalance"));
            // Constant data is keyed by schema-qualified table name, and demo.ab_months starts
            // with January.
            Assert.Equal("January", (string)JObject.Parse(company.CallOk("ABUtilityService", "GetConstantDataFromServer"))["demo.ab_months"][0]["name"]);
            // The index list holds the company_id index of tr_invoice.
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetIndexingFromServer")), i => (string)i["table_name"] == "tr_invoice" && (string)i["column_name"] == "company_id");

            // A random version string marks this test's log row, so the check below finds only
            // that row.
            string version = "9." + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The counts 12 and 40 and the other details go in the query, with the company name
            // URL-escaped.
            company.CallOk("ABDataService", "CreateOfflineLoginLog?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_name=Asha%20Traders&version=" + version + "&inv_count=12&tra_count=40&email=" + Uri.EscapeDataString(company.Email) + "&phone=9876543210");
            Assert.Equal("12 40", company.Scalar("select concat(inv_count, ' ', tra_count) from enterprise.log_offline where version = '" + version + "'"));
            // A backup request is refused on this host with a message that it is only for the
            // hosted mode.
            Assert.Equal("Request can raise only for Fentemexs Hosted Mode", (string)company.Call("ABUtilityService", "ProcessBackupRequest")["Message"]);
        }
        [Fact]
        public void An_item_is_found_by_its_barcode_while_a_sales_document_is_entered()
        {
            // The barcode is "89" plus eight digits from the hash of the item id, zero-padded. A
            // hash of 5 gives 8900000005.
            string item = Guid.NewGuid().ToString(), barcode = "89" + (Math.Abs(item.GetHashCode()) % 100000000).ToString("D8");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Lookup soap " + item.Substring(0, 4), barcode = barcode,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The lookup query for a sales document, with most filters blank and the value to look
            // up appended last.
            string lookup = "GetLookupInfo?vtype=" + (int)AbMenuMaster.Sales + "&location_id=&warehouse_id=&vdate=2026-12-13&vid=&party_id=&is_return=false&parent_document_id=&payment_stage=None&lookup_value=";
            // The barcode matches exactly one item, returned with its id and barcode.
            JToken found = JArray.Parse(company.CallOk("ABDataService", lookup + barcode)).Single();
            Assert.Equal(new[] { item, barcode }, new[] { (string)found["item_id"], (string)found["barcode"] });
            // A barcode that no item has gives "Item Not found".
            Assert.Equal("Item Not found", (string)company.Call("ABDataService", lookup + "0000011111")["Message"]);
            // A query that leaves location_id out altogether is refused on that field.
            Assert.Equal("Invalid Input : location_id", (string)company.Call("ABDataService", "GetLookupInfo?vtype=5&warehouse_id=&vdate=2026-12-13&vid=&lookup_value=" + barcode)["Message"]);
        }
        [Fact]
        public void A_document_deleted_on_the_server_is_offered_to_the_offline_copy_as_a_deletion()
        {
            // The same build-up as the split test, with a single line of 1 at 100 and the voucher
            // dated today.
            string party = Guid.NewGuid().ToString(), sale = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = party, name = "Once Buyer " + party.Substring(0, 4), shipping_address_same = true, billing_address = new ABAddressInfo { address = "6 Mill Road", country = "IN" } });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Once item " + item.Substring(0, 4), stock_unit_id = unit, item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            var invoice = new AbIInvoice { id = sale, vdate = DateTime.Today.ToString("yyyy-MM-dd") };
            invoice.party.id = party;
            invoice.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            invoice.document_billing_charges.taxable_total = invoice.document_billing_charges.bill_value = invoice.document_billing_charges.bill_amount = 100;
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 1, rate = 100, amount = 100, taxable = 100 };
            line.item.id = item; line.unit.id = unit;
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            invoice.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // The deletion keeps its remark; the %20 is an escaped space.
            company.CallOk("ABDataService", "Delete_Document?master_type=Sales&id=" + sale + "&remark=entered%20twice");

            // The sync query asks for deletions at company level, with an empty branch.
            string sync = "GetDeleteVouchersFromServer?sync_for=Company&enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId + "&branch_id=";
            // The answer holds the deletion list as its payload. JsonDataTableExtn holds a value
            // that the state update below sends back.
            JObject offered = company.Call("ABUtilityService", sync);
            // The deleted sale is offered once, with its voucher type number and its remark.
            JToken deleted = JArray.Parse(CompanyFixture.Ok(offered)).Single(d => (string)d["vid"] == sale);
            Assert.Equal(new[] { ((int)AbMenuMaster.Sales).ToString(), "entered twice" }, new[] { (string)deleted["vtype"], (string)deleted["action_remark"] });

            // A sale deleted after the list was taken is not marked taken with it.
            invoice.id = line.id = Guid.NewGuid().ToString();
            // The invoice is saved again under a new id shared by it and its line, then deleted
            // after the list was taken.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            company.CallOk("ABDataService", "Delete_Document?master_type=Sales&id=" + invoice.id + "&remark=entered%20twice");
            // Marking the earlier list as taken sends its JsonDataTableExtn value back in a
            // one-element array.
            company.CallOk("ABUtilityService", "UpdateSyncStateToServer", new JArray((string)offered["JsonDataTableExtn"]));
            // A null payload counts as an empty list.
            JArray left = JArray.Parse(company.CallOk("ABUtilityService", sync) ?? "[]");
            // Of the two sales, only the second is still offered. The first was marked taken, and
            // the second was not part of that list.
            Assert.Equal(new[] { invoice.id }, left.Select(d => (string)d["vid"]).Where(v => v == sale || v == invoice.id));
        }
        [Fact]
        public void The_portal_lists_the_enterprises_companies_and_vendors_and_keeps_a_notice_for_its_users()
        {
            // A supplier is saved so that the vendor list has a row from this run.
            string enterprise = (string)company.LoggedIn["enterprise_id"], vendor = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", new AbIPartyMaster
            {
                id = vendor, name = "Portal Mill " + vendor.Substring(0, 4), shipping_address_same = true, billing_address = new ABAddressInfo { address = "7 Mill Road", country = "IN" },
            });
            // The enterprise's vendor list names the supplier together with its company.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetVendorForEnterprise?enterprise_id=" + enterprise)), v => (string)v["id"] == vendor && (string)v["company_id"] == company.CompanyId);
            // The company list shows the fixture's company with its code as stored in the
            // enterprise database.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetCompanyForEnterprise?enterprise_id=" + enterprise)),
                c => (string)c["company_id"] == company.CompanyId && (string)c["company_code"] == company.Scalar("select code from enterprise.ent_company where id = @c"));

            // The random suffix keeps the notice unique, so the count below can be exactly one.
            string notice = "Maintenance " + vendor.Substring(0, 8);
            // The notice is saved for trial users, with enterprise and product type 0.
            company.CallOk("ABDataService", "Save_NotificationFromFentemex?enterprise_type=0&product_type=0&is_trial=1&message=" + Uri.EscapeDataString(notice));
            // Exactly one notification row holds the message, flagged as trial.
            Assert.Equal("1", company.Scalar("select count(*) from demo.ntr_notification where message = '" + notice + "' and is_trial = 1"));
        }
        [Fact]
        public void A_desktop_screens_crash_is_reported_and_kept()
        {
            // A random function name marks this crash's row.
            string function = "Save" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The crash report carries the screen, the function, the exception, the time and the
            // watched values.
            company.CallOk("ABUtilityService", "ReportUICrash", new ABUICrashInfo { model = "desktop", exception = "Object reference not set", ui_name = "frmSalesInvoice", function_name = function, date_time = "2026-12-13 10:00:00", value_on_watch = "qty=2" });
            // The stored row gives back the screen name and the exception.
            Assert.Equal("frmSalesInvoice Object reference not set", company.Scalar("select concat(ui_name, ' ', exception) from enterprise.log_ui_crash where function_name = '" + function + "'"));
        }
    }
}
