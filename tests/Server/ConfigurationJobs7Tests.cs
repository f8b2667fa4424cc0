using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Child companies and their sales, the sales app's route maps, a user's photo and signature, approval scopes,
    /// the offline copy's structure and opening bills, backups, misc queries and report filters, through the running
    /// host on the company of the fixture (or on a company split off from it).
    /// </summary>
    [Collection("Company")]
    public class ConfigurationJobs7Tests
    {
        /// <summary>
        /// Shared by every test in the collection, so companies, users and settings made here
        /// outlive the single test.
        /// </summary>
        private readonly CompanyFixture company;

        public ConfigurationJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Each result serves as a record id, and its first 4 to 8 characters keep generated names
        /// and logins unique across runs on the same company.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        // The company split off from the fixture's with the documents dated from the day given: the one the sale of that day moved to
        // (registrations of others may collide on its code).
        private string SplitOff(string from_date, string sale)
        {
            // Null until the first attempt, which lets the loop condition tell the first attempt
            // apart from a retry.
            JObject split = null;
            // Retries only while the answer's Message names the unique index on company codes,
            // giving at most 6 attempts; a null Message counts as "". Any other failure stops the
            // loop at once and is reported by Ok below.
            for (int attempt = 0; attempt < 6 && (split == null || ((string)split["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                split = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=" + from_date);
            }
            CompanyFixture.Ok(split);
            // The sale was dated after from_date, so once it has moved its company_id names the
            // new company. The inequality assert proves the split really moved it.
            string other = company.Scalar("select company_id from tr_invoice where id = '" + sale + "'");
            Assert.NotEqual(company.CompanyId, other);
            return other;
        }

        private string SaleOn(string vdate, string party_name)
        {
            // The unit is the company's row whose uqc is 'NOS'. Queries with @c are scoped to the
            // fixture's company, as the queries on company_id and ent_company.id elsewhere show.
            string party = NewId(), item = NewId(), sale = NewId(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // A minimal customer: shipping_address_same lets the billing address serve both
            // purposes.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = party, name = party_name, shipping_address_same = true, billing_address = new ABAddressInfo { address = "9 Canal Road", country = "IN" },
            });
            // The item is a service with the NOS unit and whichever item group the query returns
            // first; its name takes 4 characters of its id.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Child item " + item.Substring(0, 4), stock_unit_id = unit, item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            var invoice = new AbIInvoice { id = sale, vdate = vdate };
            invoice.party.id = party;
            invoice.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Taxable total, bill value and bill amount are all 300, the same as the one line
            // below (2 x 150), so no tax is added on top.
            invoice.document_billing_charges.taxable_total = invoice.document_billing_charges.bill_value = invoice.document_billing_charges.bill_amount = 300;
            var line = new AbItemDetail { id = NewId(), qty = 2, rate = 150, amount = 300, taxable = 300 };
            line.item.id = item; line.unit.id = unit;
            // The line posts to the ledger named 'Sales'.
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            invoice.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", invoice);
            // The caller hands this id to SplitOff, which follows the invoice into the new
            // company.
            return sale;
        }

        [Fact]
        public void A_company_made_a_child_of_this_one_is_listed_as_its_child_and_its_sales_are_pulled_by_the_parent()
        {
            // The sale falls on 2098-06-01, after the split date used next, so it lands in the
            // child company.
            string enterprise = (string)company.LoggedIn["enterprise_id"], sale = SaleOn("2098-06-01", "Child Buyer " + NewId().Substring(0, 4));
            string child = SplitOff("2098-01-01", sale);

            // Both the display and the update name the child company, so its own setup row is the
            // one read and written.
            string setup = "enterprise_id=" + enterprise + "&company_id=" + child;
            // The whole setup is read, one field is changed and all of it is saved back, so the
            // child's other settings stay as they were.
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + setup));
            general["parent_company_id"] = company.CompanyId;
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + setup + "&country=IN", general);

            // Asked in the parent's session; the child must appear among its children once
            // parent_company_id is saved.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_ChildCompany?new_id=")), c => (string)c["id"] == child);
            string customer = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster
            {
                id = customer, name = "Child as buyer " + customer.Substring(0, 4), shipping_address_same = true, billing_address = new ABAddressInfo { address = "9 Canal Road", country = "IN" },
            });
            // The child company is mapped to a customer of the parent; the mapping is read back by
            // id1 = child and must hold exactly one row.
            company.CallOk("ABConfigurationService", "SaveChildCompanyVsCustomerMapping", new JArray(new JObject { ["child_company"] = new JObject { ["id"] = child }, ["customer"] = new JObject { ["id"] = customer } }));
            Assert.Equal(customer, (string)JArray.Parse(company.CallOk("ABDataService", "GetCommonMapping?mapping_type=ChildCompanyVsCustomer&id1=" + child)).Single()["id2"]);
            // The date range of the pull is added per call below; the other parameters stay the
            // same for both calls.
            string pull = "PullSalesFromFentemex?enterprise_id=" + enterprise + "&parent_company_id=" + company.CompanyId;
            // June holds the sale, which must come back carrying the child's company_id and
            // SaleOn's qty 2 and bill amount 300.
            JToken line = JArray.Parse(company.CallOk("ABDataService", pull + "&from_date=2098-06-01&to_date=2098-06-30")).Single(r => (string)r["id"] == sale);
            Assert.Equal(new object[] { child, 2.0, 300.0 }, new object[] { (string)line["company_id"], (double)line["qty"], (double)line["bill_amount"] });
            // The child has no sale in July, so the same pull answers with a message instead of
            // rows.
            Assert.Equal("No retailer to import", (string)company.Call("ABDataService", pull + "&from_date=2098-07-01&to_date=2098-07-31")["Message"]);
        }

        [Fact]
        public void A_company_split_off_is_backed_up_by_its_user_and_restored_from_that_backup()
        {
            // The clerk's only company is the child, and it is also her default, so the backup
            // below covers the child's data.
            string child = SplitOff("2099-01-01", SaleOn("2099-02-01", "Backup Buyer " + NewId().Substring(0, 4))), clerk = NewId(), login = "backup." + clerk.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Uma", ["last_name"] = "Backup", ["password"] = "secret123",
                ["company_id_list"] = new JArray(child), ["default_company_id"] = child,
            });
            // The clerk's session sent in place of the fixture's login: the password goes out
            // encrypted, the company is the child and the client time is the current local time.
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = child, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };

            // Sent with no body. The answer's DocumentFile carries the backup as bytes, and the
            // check below reads them as UTF-8 text.
            JObject backup = company.Send("ABUtilityService", "FentemexDataBackup", null, as_clerk);
            CompanyFixture.Ok(backup);
            // The script clears the child's unit rows before it writes them again; the text is
            // matched exactly, double space included.
            Assert.Contains("Delete from mst_item_unit where 1=1  And company_id = '" + child + "';", System.Text.Encoding.UTF8.GetString(backup["DocumentFile"].ToObject<byte[]>()));

            // The BAG unit is the probe: its name is recorded, changed behind the server's back,
            // and must return after the restore.
            string bag = "select name from mst_item_unit where company_id = '" + child + "' and uqc = 'BAG'";
            string name = company.Scalar(bag);
            company.Scalar("update mst_item_unit set name = 'Changed' where company_id = '" + child + "' and uqc = 'BAG'");
            // The same bytes the backup returned are sent back as DocumentFile, again in the
            // clerk's session.
            CompanyFixture.Ok(company.Send("ABUtilityService", "FentemexDataRestore", new JObject { ["DocumentFile"] = backup["DocumentFile"] }, as_clerk));
            Assert.Equal(name, company.Scalar(bag));
        }

        [Fact]
        public void The_sales_app_shows_the_route_maps_of_the_users_salesman_and_the_customers_on_a_route()
        {
            // The salesman is given the logged-in user's own phone number, and the route lists
            // below are requested in that user's session.
            string route = NewId(), salesman = NewId(), party = NewId(), phone = company.Scalar("select phone_no from enterprise.ent_user where id = '" + company.LoggedIn["user_id"] + "'");
            // The route is saved as a common master under the PartyRateList master type.
            company.CallOk("ABDataService", "SaveUpdate_CommonMaster?is_new_mode=true", new JObject { ["id"] = route, ["name"] = "Route " + route.Substring(0, 4), ["master_type"] = (int)AbMenuMaster.PartyRateList });
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = salesman, ["name"] = "Route Rep " + salesman.Substring(0, 4), ["phone"] = phone });
            // The customer is placed on the route and assigned to the salesman, which ties all
            // three records together.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = "Route Buyer " + party.Substring(0, 4), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "3 Hill Road", ["country"] = "IN" },
                ["root_map_id"] = route, ["sales_executive_id"] = salesman,
            });

            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_RootMapForUser")), r => (string)r["id"] == route && (string)r["name"] == "Route " + route.Substring(0, 4));
            // The customer list must carry the route's name alongside the customer, not only its
            // id.
            JToken customer = JArray.Parse(company.CallOk("ABDataService", "ShortList_CustomerWithRootMap")).Single(c => (string)c["id"] == party);
            Assert.Equal("Route " + route.Substring(0, 4), (string)customer["root_map_name"]);
        }

        [Fact]
        public void A_users_photo_and_signature_are_shown_as_saved_with_the_user()
        {
            // The user is saved as inactive, and her image and signature must still be readable.
            string id = NewId(), login = "signer." + id.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = id, ["user_name"] = login, ["email"] = login, ["first_name"] = "Sita", ["last_name"] = "Sign", ["password"] = "secret123", ["inactive"] = true,
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
                ["image"] = new JArray(137, 80, 78, 71), ["user_signature"] = new JArray(7, 8, 9),
            });
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, CheckedFile(company.Call("ABDataService", "Display_UserImage?user_id=" + id)));
            Assert.Equal(new byte[] { 7, 8, 9 }, CheckedFile(company.Call("ABDataService", "Display_UserSignature?user_id=" + id)));
            // An id that belongs to no user gets this message, not an empty file.
            Assert.Equal("UserInformationNotExist", (string)company.Call("ABDataService", "Display_UserSignature?user_id=" + NewId())["Message"]);
        }

        // A user made by the company's administrator, given the Sales, Inventory and Finance modules and the document actions Display,
        // New, Edit and Print (no master modification), and the role given, and the calls made as her.
        private Func<string, JObject, JObject> Clerk(out string clerk, string role = null)
        {
            // The id comes back through the out parameter so the test can set menu rights for her
            // later.
            clerk = NewId();
            string login = "docs." + clerk.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Neha", ["last_name"] = "Clerk", ["password"] = "secret123",
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            // The permission is read, its modules and actions are replaced, and it is saved back,
            // so its other fields keep their stored values.
            JObject permission = JObject.Parse(company.CallOk("ABConfigurationService", "Display_UserPermission?user_id=" + clerk + "&company_id=" + company.CompanyId));
            permission["allowed_transaction_modules"] = new JArray((int)AbModules.Sales, (int)AbModules.Inventory, (int)AbModules.Finance);
            permission["allowed_document_action"] = new JArray((int)AbDocumentRightBasedAction.Display, (int)AbDocumentRightBasedAction.New, (int)AbDocumentRightBasedAction.Edit, (int)AbDocumentRightBasedAction.Print);
            // With no role given, user_role keeps whatever the displayed permission held.
            if (role != null) permission["user_role"] = new JObject { ["id"] = role };
            // company_id_list is a JSON array of one id, escaped so it can travel in the query
            // string.
            company.CallOk("ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=false&user_id=" + clerk + "&company_id_list=" + Uri.EscapeDataString("[\"" + company.CompanyId + "\"]") + "&edit_company_id=" + company.CompanyId, permission);
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // Every call the delegate makes goes to ABDataService in her session; the body may be
            // null.
            return (op, body) => company.Send("ABDataService", op, body, as_clerk);
        }

        [Fact]
        public void A_user_given_the_sales_module_and_the_display_action_displays_a_sales_invoice_as_her_menu_rights_allow()
        {
            // clerk is declared here and filled by Clerk's out parameter.
            string sale = SaleOn("2026-12-10", "Clerk Buyer " + NewId().Substring(0, 4)), clerk;
            Func<string, JObject, JObject> as_clerk = Clerk(out clerk);
            Func<string, JObject> as_her = op => as_clerk(op, null);

            // Sales is among her modules and Display among her actions, so the invoice is shown.
            Assert.Equal(sale, (string)JObject.Parse(CompanyFixture.Ok(as_her("Display_Invoice?vtype=Sales&id=" + sale)))["id"]);
            // The same id asked as a purchase invoice is refused, because Purchase is not among
            // her three modules.
            Assert.EndsWith("module in transaction Not Exist", (string)as_her("Display_Invoice?vtype=PurchaseInvoice&id=" + sale)["Message"]);
            // Once she has menu rights, they decide access: only the Sales menu is granted here.
            company.CallOk("ABConfigurationService", "SaveUserMenuRights?right_based_on=User&user_id=" + clerk + "&saving_mode=Transaction",
                new JArray(new JObject { ["menu_id"] = (int)AbMenuMaster.Sales, ["MenuAvailable"] = true, ["TransactionModify"] = true }));
            CompanyFixture.Ok(as_her("Display_Invoice?vtype=Sales&id=" + sale));
            // Sales Return was not among the granted menus, so it is now refused with the
            // menu-rights reason.
            Assert.EndsWith("Reason: User Menu Rights Not Available", (string)as_her("Display_Invoice?vtype=SalesReturn&id=" + sale)["Message"]);
        }

        [Fact]
        public void A_user_given_the_sales_and_finance_modules_displays_a_customer_and_a_ledger_as_her_menu_rights_allow_but_may_not_change_them_and_her_modules_rights_once_they_are_deleted()
        {
            // The ledger is the company's 'Sales' ledger, used as a Finance master she can see.
            string customer = NewId(), ledger = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'"), clerk;
            var party = new AbIPartyMaster { id = customer, name = "Clerk's customer " + customer.Substring(0, 4), shipping_address_same = true, billing_address = new ABAddressInfo { address = "9 Canal Road", country = "IN" } };
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", party);
            string role = NewId();
            company.CallOk("ABDataService", "SaveUpdate_UserRole?is_new_mode=true", new JObject { ["id"] = role, ["name"] = "Billing desk " + role.Substring(0, 4) });
            // She is given the role so her role's menu rights can be tested below.
            Func<string, JObject, JObject> as_her = Clerk(out clerk, role);

            Assert.Equal(customer, (string)JObject.Parse(CompanyFixture.Ok(as_her("Display_Party?master_type=Customer&id=" + customer, null)))["id"]);
            Assert.Equal(ledger, (string)JObject.Parse(CompanyFixture.Ok(as_her("Display_Ledger?id=" + ledger, null)))["id"]);
            // The customer's id asked as a vendor is refused on the module check.
            Assert.EndsWith("module in transaction Not Exist", (string)as_her("Display_Party?master_type=Vendor&id=" + customer, null)["Message"]);
            // Her actions leave out master modification, so saving an existing customer is
            // refused.
            Assert.Equal("User Permission for Master Modification does not exist", (string)as_her("SaveUpdate_Party?master_type=Customer&is_new_mode=false", JObject.FromObject(party))["Message"]);
            // Delete is not among her actions either.
            Assert.Equal("User Permission for Delete does not exist", (string)as_her("Delete_Document?master_type=Customer&remark=x&id=" + customer, null)["Message"]);
            // Registration menu rights name only the Customer menu, so the ledger is refused next.
            company.CallOk("ABConfigurationService", "SaveUserMenuRights?right_based_on=User&user_id=" + clerk + "&saving_mode=Registration",
                new JArray(new JObject { ["menu_id"] = (int)AbMenuMaster.Customer, ["MenuAvailable"] = true }));
            CompanyFixture.Ok(as_her("Display_Party?master_type=Customer&id=" + customer, null));
            Assert.EndsWith("Reason: User Menu Rights Not Available", (string)as_her("Display_Ledger?id=" + ledger, null)["Message"]);
            // her menu rights deleted, her modules' rights serve her at once
            company.CallOk("ABConfigurationService", "DeleteUserMenuRights?right_based_on=User&user_id=" + clerk);
            CompanyFixture.Ok(as_her("Display_Ledger?id=" + ledger, null));
            // and her role's, saved and deleted, at once (before, only what was cached under the role's id was reset: she was served as before each)
            company.CallOk("ABConfigurationService", "SaveUserMenuRights?right_based_on=UserRole&user_id=" + role + "&saving_mode=Registration",
                new JArray(new JObject { ["menu_id"] = (int)AbMenuMaster.Customer, ["MenuAvailable"] = true }));
            // The role's rights, also naming only Customer, take effect on her next call and
            // refuse the ledger again.
            Assert.EndsWith("Reason: User Menu Rights Not Available", (string)as_her("Display_Ledger?id=" + ledger, null)["Message"]);
            company.CallOk("ABConfigurationService", "DeleteUserMenuRights?right_based_on=UserRole&user_id=" + role);
            CompanyFixture.Ok(as_her("Display_Ledger?id=" + ledger, null));
        }

        [Fact]
        public void The_sales_apps_position_of_a_user_is_kept_at_the_time_it_was_taken_with_the_address_of_the_maps_service()
        {
            // The query addresses the fixture's own setup row; the position below is that of the
            // logged-in user.
            string user = (string)company.LoggedIn["user_id"], party = NewId(), query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            // The company's maps key is set, so the host calls the maps service for this company.
            setup["google_api_key"] = "company-maps-key";
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
            StandInRouter router = new StandInRouter(Console.Out);
            router.Geocode.Places["422003"] = (19.9912, 73.7712, "Panchavati, Nashik");
            using (OutsideServices.Start(company, router, "google_maps_url"))
            {
                var position = new AbIUserTrackingMobile { user_id = user, party_id = party };
                // The timestamp fixes the day the position is filed under, which is the day the
                // tracking query asks for below.
                position.location.coords.latitude = 19.9912; position.location.coords.longitude = 73.7712; position.location.timestamp = "2095-05-01T04:30:00.000Z";
                company.CallOk("ABDataService", "Save_UserTrackingMobile", position);
            }
            JToken track = JArray.Parse(company.CallOk("ABDataService", "GetUserTracking?user_ids=" + user + "&from_date=2095-05-01&to_date=2095-05-01")).Single();
            // The stored location is built from the place name, the postal code key and the
            // country.
            Assert.Equal("Panchavati, Nashik 422003, India", (string)track["location_detail"].Single()["location"]);
            // The party given with the position is kept in the tracking log for that day.
            Assert.Equal(party, company.Scalar("select party_id from log_user_tracking where user_id = '" + user + "' and date(updated_at) = '2095-05-01'"));
        }

        [Fact]
        public void A_setup_changed_in_the_database_is_used_once_the_server_forgets_what_it_kept_of_the_company_or_the_enterprise()
        {
            string start = company.Scalar("select date_format(book_start_date, '%Y-%m-%d') from con_setup_general where company_id = @c");
            // Each call makes a new customer and an opening bill that has no date, then reads back
            // the bill date the server assigned.
            Func<string> opening_bill_date = () =>
            {
                string party = JobDocuments.Party(company, "Customer", "Kept " + NewId().Substring(0, 6), "", "27");
                company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=LedgerOpening", new JArray(new JObject
                {
                    ["bill_no"] = "K-1", ["debit_credit"] = 0, ["outstanding_lc"] = 100.0, ["currency"] = "INR", ["party"] = new JObject { ["id"] = party },
                }));
                return company.Scalar("select date_format(bill_date, '%Y-%m-%d') from tr_opening_bills_outstanding where party_id = '" + party + "'");
            };
            string before = opening_bill_date();
            // The bill is dated the day before the books start; for a start of 2026-04-01 that is
            // 2026-03-31.
            Assert.Equal(DateTime.Parse(start).AddDays(-1).ToString("yyyy-MM-dd"), before);
            try
            {
                // The start date is moved forward one year directly in the database, without going
                // through the server.
                company.Scalar("update con_setup_general set book_start_date = date_add(book_start_date, interval 1 year) where company_id = @c");
                // The server still uses the setup it holds in memory, so the date stays the same.
                Assert.Equal(before, opening_bill_date());
                company.CallOk("ABUtilityService", "ResetCompanyStatic?company_id=" + company.CompanyId);
                // After the company reset, the moved start is used; 2026-04-01 becomes 2027-04-01,
                // giving 2027-03-31.
                Assert.Equal(DateTime.Parse(start).AddYears(1).AddDays(-1).ToString("yyyy-MM-dd"), opening_bill_date());
            }
            finally
            {
                // The original start is restored and the enterprise reset follows, so later tests
                // see the original setup.
                company.Scalar("update con_setup_general set book_start_date = '" + start + "' where company_id = @c");
                company.CallOk("ABUtilityService", "ResetEnterpriseStatic?enterprise_id=" + company.LoggedIn["enterprise_id"]);
            }
            Assert.Equal(before, opening_bill_date());
            // An enterprise id that is not valid is refused with an input error.
            Assert.Equal("Invalid Input : enterprise_id", (string)company.Call("ABUtilityService", "ResetEnterpriseStatic?enterprise_id=none")["Message"]);
        }

        [Fact]
        public void A_client_program_is_offered_the_latest_version_published_for_its_kind()
        {
            string older = NewId(), newer = NewId();
            try
            {
                // Two rows for the same client type; the one with version 2.0 has the later
                // updated_at.
                company.Scalar("insert into enterprise.ab_version (id, updated_at, client_type, app_id, file_name, version_no, release_note) values " +
                    "('" + older + "', '2099-01-01', " + (int)ABClientType.Other + ", 'ab.other', 'other-1.zip', '1.0', 'First'), " +
                    "('" + newer + "', '2099-02-01', " + (int)ABClientType.Other + ", 'ab.other', 'other-2.zip', '2.0', 'Second')");
                JObject offered = JObject.Parse(company.CallOk("ABDataService", "GetVersionInDB?client_type=Other"));
                // Version, file and note must all come from the later row.
                Assert.Equal(new[] { "2.0", "other-2.zip", "Second" }, new[] { (string)offered["version_no"], (string)offered["file_name"], (string)offered["release_note"] });
            }
            finally
            {
                // Removes both rows even when an assert fails, since the version table is not
                // scoped to the company.
                company.Scalar("delete from enterprise.ab_version where id in ('" + older + "', '" + newer + "')");
            }
        }

        /// <summary>
        /// Fails the test unless the answer succeeded, then returns DocumentFile decoded as bytes.
        /// </summary>
        private static byte[] CheckedFile(JObject answer)
        {
            CompanyFixture.Ok(answer);
            return answer["DocumentFile"].ToObject<byte[]>();
        }

        [Fact]
        public void An_approval_scope_is_shown_as_saved_and_an_unknown_one_is_not_found()
        {
            string scope = NewId();
            // The scope is saved with module 1, and the same value must come back.
            company.CallOk("ABDataService", "SaveUpdate_AuthScope?is_new_mode=true", new JObject { ["id"] = scope, ["name"] = "West " + scope.Substring(0, 4), ["module"] = 1 });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_AuthScope?id=" + scope));
            Assert.Equal(new object[] { "West " + scope.Substring(0, 4), 1 }, new object[] { (string)shown["name"], (int)shown["module"] });
            Assert.Equal("No Record Found", (string)company.Call("ABDataService", "Display_AuthScope?id=" + NewId())["Message"]);
        }

        [Fact]
        public void An_offline_copy_takes_the_structure_changes_of_a_file_in_its_access_form_and_a_missing_file_is_refused()
        {
            // In MDB form, the structure changes come back as Access-style statements.
            JArray mdb = JArray.Parse(company.CallOk("ABUtilityService", "GetUpdateStructureFromServerForFile?db_mode=MDB&file_name=UpdateDataStructure"));
            Assert.Contains("ALTER TABLE ent_user_password ADD COLUMN sync_state INTEGER NOT NULL DEFAULT 0", mdb.Select(s => (string)s));
            // In MySQL form, every statement must mention the enterprise schema.
            Assert.All(JArray.Parse(company.CallOk("ABUtilityService", "GetUpdateStructureFromServerForFile?db_mode=MySQL&file_name=UpdateDataStructure")), s => Assert.Contains("enterprise.", (string)s));
            // The file name gets the .XML extension added and is reported as missing.
            Assert.Equal("NoSuchChanges.XML not exist on server", (string)company.Call("ABUtilityService", "GetUpdateStructureFromServerForFile?db_mode=MDB&file_name=NoSuchChanges")["Message"]);

            // The blank script for the company's offline copy, returned as a list of statements.
            string[] script = JArray.Parse(company.CallOk("ABUtilityService", "GetBlankDataScriptFromServer?company_id=" + company.CompanyId)).Select(s => (string)s).ToArray();
            string copy = company.Scalar("select offline_db_name from enterprise.ent_company where id = @c");
            // Exactly two databases are created: enterprise, and the offline database named on the
            // company row.
            Assert.Equal(new[] { "CREATE DATABASE `enterprise` /*!40100 DEFAULT CHARACTER SET utf8 */;", "CREATE DATABASE `" + copy + "` /*!40100 DEFAULT CHARACTER SET utf8 */;" },
                script.Where(s => s.StartsWith("CREATE DATABASE")));
            // Table statements are qualified with the offline database name.
            Assert.Contains(script, s => s.StartsWith("CREATE TABLE `" + copy + "`.`mst_item` ("));
        }

        [Fact]
        public void The_schema_script_of_the_maintenance_server_creates_the_tables_and_fills_the_constant_ones()
        {
            // The answer is a list of file paths. Backslashes become forward slashes so the files
            // can be read wherever the tests run; the first path holds the schema and the second
            // holds the data.
            string[] files = JArray.Parse(company.CallOk("ABUtilityService", "CreateSQLSchemaWithConstant")).Select(f => ((string)f).Replace('\\', '/')).ToArray();
            Assert.Contains(System.IO.File.ReadAllLines(files[0]), l => l.StartsWith("Create Table IF NOT EXISTS ent_company(`id` char(36) NOT NULL ,"));
            string[] data = System.IO.File.ReadAllLines(files[1]);
            Assert.Contains(data, l => l.StartsWith("Create Table IF NOT EXISTS mst_item("));
            // Constant tables such as the month names are filled with fixed rows.
            Assert.Contains("Insert Into ab_months(id,name,short_name) Values (1,'January','Jan');", data);
        }

        [Fact]
        public void The_customers_and_suppliers_opening_bills_of_the_offline_copy_sent_again_replace_those_sent_before()
        {
            // opening_type=0 is sent with both rounds, and both rounds cover the same two parties.
            string customer = NewId(), supplier = NewId(), ids = "company_id=" + company.CompanyId + "&opening_type=0";
            // Each bill gets new row and bill ids, so a replacement can only match on party and
            // type, never on id.
            Func<string, string, int, JObject> bill = (party, no, vtype) => new JObject
            {
                ["id"] = NewId(), ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["master_id"] = party, ["vtype"] = vtype,
                ["party_id"] = party, ["bill_id"] = NewId(), ["bill_no"] = no, ["bill_date"] = "2026-03-31", ["debit_credit"] = 0, ["outstanding_lc"] = 500.0, ["outstanding_fc"] = 500.0,
            };
            foreach (string round in new[] { "1", "2" })
            {
                // The rows go up as one JSON string holding the array, not as an array body.
                company.CallOk("ABUtilityService", "UpdateOpeningDataToServer?table_name=tr_opening_bills_outstanding&" + ids, new JValue(new JArray(
                    bill(customer, "C-" + round, (int)AbMenuMaster.OpeningBillsOutstandingCustomers), bill(supplier, "S-" + round, (int)AbMenuMaster.OpeningBillsOutstandingSuppliers)).ToString()));
            }
            // Only the second round's bills remain, one per party, in bill_no order.
            Assert.Equal("C-2 S-2", company.Scalar("select group_concat(bill_no order by bill_no separator ' ') from tr_opening_bills_outstanding where party_id in ('" + customer + "', '" + supplier + "')"));
        }

        [Fact]
        public void A_query_of_the_desktop_program_reads_the_company_database_and_a_report_filter_offers_inactive_masters_and_saved_custom_reports()
        {
            string group = NewId();
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Old group " + group.Substring(0, 4), ["inactive"] = true });

            // The body is a raw SQL string; the answer returns the rows as XML text in
            // GetMiscDataResult.
            JObject misc = company.Call("ABDataService", "GetMiscData?db_type=MySql", new JValue("select name from mst_item_group where id = '" + group + "'"));
            Assert.Contains("<name>Old group " + group.Substring(0, 4) + "</name>", (string)misc["GetMiscDataResult"]);

            // The report filter list includes the inactive group and flags it as inactive = 1.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_ForReportFilter?list_type=ItemGroup")), g => (string)g["ID"] == group && (int)g["inactive"] == 1);

            // A custom report slot numbered by offset from the CustomReport menu value.
            int slot = (int)AbMenuMaster.CustomReport + 7;
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = slot, ["name"] = "Groups " + group.Substring(0, 4), ["select_clause"] = "select g.name from mst_item_group g", ["where_clause"] = " and g.company_id = @company_id",
                ["group_by_clause"] = "", ["having_clause"] = "", ["order_by_clause"] = "", ["primary_table_alias"] = "g", ["filter_list"] = new JArray(),
            });
            JArray reports = JArray.Parse(company.CallOk("ABDataService", "ShortList_CustomReport?new_id="));
            // The list always has 20 entries, and the saved report fills its own slot.
            Assert.Equal(20, reports.Count);
            Assert.Equal("Groups " + group.Substring(0, 4), (string)reports.Single(r => (int)r["id"] == slot)["code"]);
        }

        [Fact]
        public void A_Vinculum_invoice_line_of_a_zero_gst_rate_is_invoiced_with_its_amount_as_its_taxable_value()
        {
            string tag = NewId().Substring(0, 8), customer = NewId(), item = NewId();
            // The customer's state is the one with code_no 27, and its pin matches the order's
            // bill pincode.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = customer, name = "Nil Buyer " + tag, id_name = "Nil Buyer " + tag,
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "5 Hill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
            // The mapping code equals the order line's sku, which is how the pulled line finds
            // this item.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Rice " + tag, ["mrp"] = 250, ["sales_rate"] = 250, ["type"] = (int)AbItemType.Service, ["mapping_codes"] = new JArray(new JObject { ["code"] = "N-" + tag }),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // The default warehouse is mapped to "Pune DC", the order's location name.
            company.CallOk("ABDataService", "SaveVinculumWarehouseMapping", new JArray(new JObject { ["ab_warehouse"] = new JObject { ["id"] = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") }, ["vinculum_warehouse"] = "Pune DC" }));
            StandInRouter router = new StandInRouter(System.IO.TextWriter.Null);
            OutsideServices.Vinculum(company, router, tag).Invoices.Add(new JObject
            {
                ["orderId"] = "N" + tag, ["orderNo"] = "SO-N" + tag, ["orderLocation"] = "WH1", ["orderLocationName"] = "Pune DC", ["channelName"] = "Web", ["paymentMethod"] = "Prepaid", ["status"] = "Shipped complete",
                ["orderDate"] = "2099-03-10 12:00:00", ["orderAmount"] = 500, ["orderCurrency"] = "INR", ["conversionRate"] = 1, ["customerName"] = "Nil Buyer " + tag, ["billName"] = "Nil Buyer " + tag,
                ["billCity"] = "Pune", ["billState"] = "Maharashtra", ["billPincode"] = "411001", ["invoice_no"] = "VIN-N" + tag,
                ["items"] = new JArray(new JObject { ["lineno"] = "1", ["sku"] = "N-" + tag, ["status"] = "Shipped complete", ["orderQty"] = 2, ["shippedQty"] = 2, ["unitPrice"] = 250, ["taxAmount"] = 0, ["gstRt"] = 0 }),
            });
            using (OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=2099-03-10&to_date=2099-03-10");
            }
            string header = company.Scalar("select id from vinculum_header where company_id = @c and order_id = 'N" + tag + "'");
            // The stored header id is posted to be turned into an invoice at the default location;
            // udf1 then holds the order id.
            CompanyFixture.Ok(company.Call("ABDataService", "SaveVinculumInvoice?branch_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), new JArray(header)));
            // A nil-rated line is taxable at its whole amount (2 x 250), and so is the invoice.
            Assert.Equal("500.00|500.00", company.Scalar("select concat(round(d.taxable, 2), '|', round(i.taxable_total, 2)) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.udf1 = 'N" + tag + "'"));
        }

        [Fact]
        public void A_document_link_whose_printed_file_is_gone_answers_an_error_not_an_empty_document()
        {
            // The link of a mailed document, kept as the mail keeps it, whose file was since cleared from the temporary folder.
            string url_id = NewId();
            // voucher_token names a PDF file that does not exist, so the link has nothing to read.
            company.Scalar("insert into enterprise.log_url_transaction (id, updated_at, enterprise_id, company_id, mail_type, url_type, voucher_token, vid, vtype, vno) values ('" + url_id + "', now(), '"
                + company.LoggedIn["enterprise_id"] + "', @c, 0, 0, 'gone-" + url_id + ".pdf', '" + NewId() + "', " + (int)AbMenuMaster.SalesInvoice + ", 'INV-GONE')");
            JObject shown = company.Call("ABUtilityService", "GetDocumentURLInfo?url_id=" + url_id);
            // The answer must be an error, not a success carrying an empty file.
            Assert.NotEqual((int)APIReturnCode.Success, (int)shown["ReturnCode"]);
            Assert.Equal("Unable to read document file", (string)shown["Message"]);
        }
    }
}
