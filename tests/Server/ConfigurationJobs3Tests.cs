/*
 * Drives enterprise, sync and document services of the running host inside the company of the
 * Company collection, each test making its own masters with fresh ids and checking results through
 * the services or straight from the database with Scalar. Several tests split the company by date
 * with Split and then work across the two companies: restoring a backup, logging in to the new
 * one, transferring and pulling invoices. Others follow rows and vouchers through the offline and
 * branch sync, orders through the document setup's pull, and user settings, passwords and approval
 * matrices. Order supplies a saved service item, a customer and an order of 500 for tests that
 * need them.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Backup restored onto another company, documents pending for a pull by the document setup, the offline copy's sync, through the running host.</summary>
    [Collection("Company")]
    public class ConfigurationJobs3Tests
    {
        /// <summary>
        /// The company every class of the Company collection shares, so whole-company data also
        /// holds what earlier tests made; tests pick out their own rows by fresh ids and names.
        /// </summary>
        private readonly CompanyFixture company;

        public ConfigurationJobs3Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID in its hyphenated form; tests build unique names from its first characters.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        [Fact]
        public void The_company_script_restored_onto_a_company_split_off_from_it_brings_its_masters_under_new_ids_and_no_subscription()
        {
            // Eight characters of the new id make the group name unique, and the same characters
            // serve as the backup key.
            string group = NewId(), name = "Backup " + group.Substring(0, 8);
            // Saved in the calling company before the split; this group is the master the restore
            // must bring across.
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = name });

            // A split at a date no document reaches makes an empty company of the enterprise.
            string before = company.Scalar("select group_concat(id) from enterprise.ent_company where enterprise_id = (select enterprise_id from enterprise.ent_company where id = @c)");
            // before holds the enterprise's company ids as one comma string, taken before Split
            // adds a company.
            Split("2099-01-01");
            // find_in_set(id, before) = 0 keeps only the company absent from that list, the one
            // the split made.
            string other = company.Scalar("select id from enterprise.ent_company where enterprise_id = (select enterprise_id from enterprise.ent_company where id = @c) and find_in_set(id, '" + before + "') = 0");
            // The split leaves this item group out of the new company, so finding it there later
            // is the restore's doing.
            Assert.Equal("0", company.Scalar("select count(*) from mst_item_group where company_id = '" + other + "' and name = '" + name + "'"));
            // The enterprise's company list must already include the split-off company.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetCompanyListForEnterprise?enterprise_id=" + company.LoggedIn["enterprise_id"])), c => (string)c["company_id"] == other);

            // The answer is a JSON array of paths to the written script files.
            JArray files = JArray.Parse(company.CallOk("ABUtilityService", "GetCompanyBackupScript?company_id=" + company.CompanyId + "&for_sql=true&key=" + group.Substring(0, 8)));
            // lines reads the one script file whose path ends with the given name, after turning
            // backslashes into slashes; Single throws if none or several match. Each file line
            // becomes one JArray entry.
            Func<string, JArray> lines = file => new JArray(System.IO.File.ReadAllLines(files.Select(f => ((string)f).Replace('\\', '/')).Single(f => f.EndsWith(file))));
            // The data script's lines go onto the other company with the Online database type.
            company.CallOk("ABUtilityService", "RestoreCompanyScript?company_id=" + other + "&db_type=Online&binary_data=false", lines("Enterprise_Data.txt"));
            // The group reaches the other company by name but under an id different from the
            // source's.
            Assert.NotEqual(group, company.Scalar("select id from mst_item_group where company_id = '" + other + "' and name = '" + name + "'"));
            // Ledger counts of source and target must match after the restore.
            Assert.Equal(company.Scalar("select count(*) from mst_ledger where company_id = @c"), company.Scalar("select count(*) from mst_ledger where company_id = '" + other + "'"));

            // The enterprise part (the company row, its subscription) is not restored onto another company: it keeps the subscription the split gave it.
            string subscription = "select group_concat(id) from enterprise.ent_subscription where company_id = '" + other + "'", split_off = company.Scalar(subscription);
            // split_off was read just before this restore; the same query is compared with it
            // afterwards.
            company.CallOk("ABUtilityService", "RestoreCompanyScript?company_id=" + other + "&db_type=Enterprise&binary_data=false", lines("Enterprise_Enterprise.txt"));
            Assert.Equal(split_off, company.Scalar(subscription));
        }

        [Fact]
        public void The_user_who_splits_a_company_opens_the_company_split_off_with_its_books_from_the_split_day()
        {
            string before = company.Scalar("select group_concat(id) from enterprise.ent_company where enterprise_id = (select enterprise_id from enterprise.ent_company where id = @c)");
            Split("2099-12-29");
            string other = company.Scalar("select id from enterprise.ent_company where enterprise_id = (select enterprise_id from enterprise.ent_company where id = @c) and find_in_set(id, '" + before + "') = 0");
            // Headers as Call sends them, but with the split-off company as company_id, so this
            // request acts as the registered user inside the new company.
            JObject as_splitter = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = company.Email, ["password"] = ABConvert.EncryptPassword(CompanyFixture.Password),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = other, ["user_id"] = company.LoggedIn["user_id"], ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // Before, 'User not Valid': the new company had no mapping of the user who split it.
            JObject period = JObject.Parse(CompanyFixture.Ok(company.Send("ABConfigurationService", "GetCompanyAccountingPeriod?company_id=" + other, null, as_splitter)));
            // The book period's id begins with its start date in yyyy-MM-dd form; its first ten
            // characters must equal the split date.
            Assert.Equal("2099-12-29", ((string)period["book_period"]["id"]).Substring(0, 10));
        }

        [Fact]
        public void An_order_is_pending_for_an_invoice_once_the_invoice_setup_names_it_its_parent_and_its_header_is_pulled()
        {
            // The company's default location; Order below saves into it.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The pending list for invoices at that location, with no voucher or warehouse filter.
            string pending = "GetPendingListForPullData?current_vtype=Invoice&location_id=" + location + "&voucher_id=&warehouse_id=&payment_stage=None";
            // With the parent document set to 0, the pending query is refused as invalid input.
            company.CallOk("ABConfigurationService", "SaveUpdate_DocumentGeneralSetup?voucher_type=" + (int)AbMenuMaster.Invoice, new JObject { ["parent_document"] = 0 });
            Assert.Equal("Invalid Input : parent_document", (string)company.Call("ABDataService", pending)["Message"]);
            // Naming Order as the invoice's parent, pulled as header with reference, makes orders
            // pending for invoices; this setup stays on the shared company after the test.
            company.CallOk("ABConfigurationService", "SaveUpdate_DocumentGeneralSetup?voucher_type=" + (int)AbMenuMaster.Invoice,
                new JObject { ["parent_document"] = (int)AbMenuMaster.Order, ["pull_document_option"] = (int)AbPullDocumentOption.HEADER_WITH_REFERENCE });

            string party, order = Order(location, out party);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", pending)), o => (string)o["id"] == order);

            // Pulling the order gives invoice data whose party is the order's customer.
            JObject invoice = JObject.Parse(company.CallOk("ABDataService", "GetPullDocumentData?current_vtype=Invoice&parent_id=" + order + "&payment_stage=None"));
            Assert.Equal(party, (string)invoice["party"]["id"]);
            // The order's header amount is 500, the helper's 5 units at 100.
            Assert.Equal(500.0, (double)JObject.Parse(company.CallOk("ABDataService", "GetHeaderInfo?top1_parent_id=" + order + "&parent_vtype=Order"))["bill_amount"]);
        }

        [Fact]
        public void The_offline_copy_takes_the_rows_not_yet_taken_marks_them_taken_and_sends_its_own_rows_back()
        {
            string group = NewId(), name = "Synced " + group.Substring(0, 8);
            // The new group gives the sync a row this test can follow by id.
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = name });
            // GetTableNameForSync lists each synced table with a seq; the item group table's seq
            // sets the query's index window.
            int seq = (int)JArray.Parse(company.CallOk("ABUtilityService", "GetTableNameForSync")).Single(t => (string)t["table_name"] == "mst_item_group")["seq"];
            // The query names the enterprise, the company and an index window from the table's seq
            // to the next.
            string query = "GetUnSyncDataFromServer?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId + "&from_index=" + seq + "&to_index=" + (seq + 1);
            // The data is gzip-compressed JSON keyed by schema, table and kind; the cast yields
            // null if the item group key is absent.
            Func<JArray> rows = () => (JArray)JObject.Parse(ABConvert.GZipDecompress(company.CallOk("ABUtilityService", query)))["demo.mst_item_group.MST."];

            // The new group is among the rows not yet taken, with its saved name.
            JObject row = (JObject)rows().Single(r => (string)r["id"] == group);
            Assert.Equal(name, (string)row["name"]);
            // Marks the row taken: the body is a JSON string holding an array of schema, table and
            // id entries.
            company.CallOk("ABUtilityService", "UpdateUnSyncIDToServer", new JValue(new JArray(new JObject { ["table_schema"] = "demo", ["table_name"] = "mst_item_group", ["id_value"] = group }).ToString()));
            // rows() may be null when the table has no row left to take, so an empty array is used
            // instead.
            Assert.DoesNotContain(rows() ?? new JArray(), r => (string)r["id"] == group);
            // Refreshed for the company, every row of it is to be taken again.
            company.CallOk("ABUtilityService", "RefreshSyncStateToServer?option=CompanySync&enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId);
            // After the company refresh the group taken before is offered again.
            Assert.Contains(rows(), r => (string)r["id"] == group);
            // The enterprise-level rows for an SQL client include the logged-in user's password
            // row.
            JObject enterprise = JObject.Parse(company.CallOk("ABUtilityService", "GetUnSyncDataFromServerForSQLClient?enterprise_id=" + company.LoggedIn["enterprise_id"]));
            Assert.Contains(enterprise["enterprise.ent_user_password"], r => (string)r["user_id"] == (string)company.LoggedIn["user_id"]);
            // The MySQL structure script carries the statement that adds sync_state to the
            // password table.
            Assert.Contains("ent_user_password ADD COLUMN IF NOT EXISTS sync_state", company.CallOk("ABUtilityService", "GetUpdateStructureFromServer?db_mode=MySQL"));

            // A group made in the offline copy is written on the server.
            row["id"] = NewId(); row["name"] = "Offline " + group.Substring(0, 8);
            // The pulled row goes back under the same key with a new id and name, so its other
            // columns are the server's own values.
            string sent = new JObject { ["demo.mst_item_group.MST."] = new JArray(row) }.ToString();
            // The payload is encrypted with ABConvert.Encrypt and sent as a JSON string; the
            // answer lists each written row by id_value, here just one.
            JArray written = JArray.Parse(company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(sent))));
            Assert.Equal((string)row["id"], (string)written.Single()["id_value"]);
            Assert.Equal("Offline " + group.Substring(0, 8), company.Scalar("select name from mst_item_group where id = '" + row["id"] + "'"));
            // A body that is not encrypted is refused with the input decoding return code.
            Assert.Equal(APIReturnCode.InputDecodingError, (APIReturnCode)(int)company.Call("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue("not encrypted"))["ReturnCode"]);
        }

        [Fact]
        public void A_branch_takes_the_documents_saved_on_the_server_marks_them_taken_and_deletes_one_it_deleted()
        {
            // An order at the default location, which the branch sync must list.
            string party, order = Order(company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), out party);
            // Vouchers only, for a MySQL branch, synced at company level with no branch id.
            string query = "GetCreateOrEditVoucherFromServer?sync_for=Company&enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId
                + "&branch_id=&for_mysql=true&for_transaction_only=true";
            // Call keeps the whole answer: its JsonDataTableExtn is what marks this list taken
            // later.
            JObject edits = company.Call("ABUtilityService", query);
            Assert.Contains(JArray.Parse(CompanyFixture.Ok(edits)), v => (string)v["vid"] == order);
            // An order saved after the list was taken is not marked taken with it.
            string later = Order(company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), out party);
            // Marks taken exactly the vouchers the earlier answer listed, given by its
            // JsonDataTableExtn wrapped as a one-string array; the order saved since stays
            // pending.
            company.CallOk("ABUtilityService", "UpdateSyncStateToServer", new JArray((string)edits["JsonDataTableExtn"]));
            // The data is null once nothing is left to take, so an empty array text is parsed
            // instead.
            JArray left = JArray.Parse(company.CallOk("ABUtilityService", query) ?? "[]");
            Assert.DoesNotContain(left, v => (string)v["vid"] == order);
            Assert.Contains(left, v => (string)v["vid"] == later);

            // The body is a JSON string holding the vid and vtype of each voucher to delete on the
            // server.
            company.CallOk("ABUtilityService", "DeleteVoucherOnServer?enterprise_id=" + company.LoggedIn["enterprise_id"],
                new JValue(new JArray(new JObject { ["vid"] = order, ["vtype"] = (int)AbMenuMaster.Order }).ToString()));
            // Both the order header and its detail rows are gone.
            Assert.Equal("0", company.Scalar("select count(*) from tr_order where id = '" + order + "'"));
            Assert.Equal("0", company.Scalar("select count(*) from tr_order_detail where vid = '" + order + "'"));
            // With an empty enterprise_id the delete is refused with a message naming that
            // parameter.
            Assert.Contains("enterprise_id", (string)company.Call("ABUtilityService", "DeleteVoucherOnServer?enterprise_id=", new JValue("[]"))["Message"]);
        }

        [Fact]
        public void The_distributor_dashboard_gives_the_retailers_sales_and_their_outstanding_and_the_retailers_are_pulled()
        {
            // A new retailer and item, with the company's NOS unit.
            string party = NewId(), item = NewId(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // The retailer is a customer with a billing address and the same shipping address.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = "Retailer " + party.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "4 Fort Road", ["country"] = "IN" },
            });
            // Saved as a service item in the company's first item group.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Crate " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // One sale of 9000000 to the new retailer, posted to the Sales ledger and dated today.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = party },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["qty"] = 1.0, ["rate"] = 9000000.0, ["amount"] = 9000000.0, ["taxable"] = 9000000.0, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 9000000.0, ["bill_value"] = 9000000.0, ["bill_amount"] = 9000000.0 },
            });

            // Call keeps IDValue, which Ok would drop, beside the list of retailers.
            JObject dashboard = company.Call("ABDataService", "CVSS_Dashboard");
            // The dashboard lists the retailer by name with this sale's amount.
            Assert.Contains(JArray.Parse(CompanyFixture.Ok(dashboard)), r => (string)r["name"] == "Retailer " + party.Substring(0, 6) && (double)r["amount"] == 9000000.0);
            // IDValue comes as a string and is parsed; other sales of the shared company can add
            // to it, so it must be at least this sale.
            Assert.True(double.Parse((string)dashboard["IDValue"]) >= 9000000.0);
            // An empty from_date still brings the new retailer in the retailer pull.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "PullRetailerFromFentemex?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&from_date=")), r => (string)r["id"] == party);
        }

        [Fact]
        public void A_users_new_password_that_meets_the_policy_replaces_the_old_one_at_login()
        {
            string id = NewId(), login = "cashier." + id.Substring(0, 8) + "@example.com";
            // A second user of this company, saved with the password that must stop working.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = id, ["user_name"] = login, ["email"] = login, ["first_name"] = "Asha", ["last_name"] = "Rao", ["password"] = "secret123",
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            System.Threading.Thread.Sleep(1100);   // the password in force is the one of the latest time
            // The new password goes last in the query, so each try appends its own.
            string change = "ChangePassword?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&user_id=" + id + "&new_password=";
            // A new password of five characters is refused with this message, spelled as the
            // service gives it.
            Assert.Equal("Password lenght is not correct", (string)company.Call("ABUtilityService", change + "short")["Message"]);
            // The accepted password is escaped for its @ sign.
            company.CallOk("ABUtilityService", change + Uri.EscapeDataString("Newpass@1"));
            // log_in sends a login as registration did, with only the API key, the login and the
            // encrypted password as headers.
            Func<string, JObject> log_in = password => company.Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(login) + "&password=" + Uri.EscapeDataString(password), null,
                new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword(password) });
            // The new password opens a session for this user; the login data is decrypted before
            // user_id is read.
            Assert.Equal(id, (string)JObject.Parse(ABConvert.DecryptWebRequest(CompanyFixture.Ok(log_in("Newpass@1"))))["user_id"]);
            // The old password now gets the invalid login message.
            Assert.Equal("Invalid User Name Or Password", (string)log_in("secret123")["Message"]);
        }

        [Fact]
        public void A_users_favourite_menu_shortcut_key_and_grid_layout_are_kept_and_removed()
        {
            string user = (string)company.LoggedIn["user_id"];
            // A favourite is stored per user and menu object; after removal the list no longer
            // holds it, and its data may be null when empty.
            company.CallOk("ABUtilityService", "SaveFavouriteMenu?user_id=" + user + "&object_id=" + (int)AbMenuMaster.Sales);
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetFavouriteMenu?user_id=" + user)), m => (int)m["ID"] == (int)AbMenuMaster.Sales);
            company.CallOk("ABUtilityService", "DeleteFavouriteMenu?user_id=" + user + "&object_id=" + (int)AbMenuMaster.Sales);
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABUtilityService", "GetFavouriteMenu?user_id=" + user) ?? "[]"), m => (int)m["ID"] == (int)AbMenuMaster.Sales);

            // The shortcut pairs a key code and modifier value with the Sales menu; reading back
            // finds the same key for that menu.
            company.CallOk("ABUtilityService", "SaveShortcutKeys", new JArray(new JObject { ["keys"] = 112, ["modifier"] = 131072, ["object_id"] = (int)AbMenuMaster.Sales }));
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetShortcutKeys")), k => (int)k["object_id"] == (int)AbMenuMaster.Sales && (int)k["keys"] == 112);

            // The layout JSON is escaped into the query; Display returns it as stored.
            company.CallOk("ABDataService", "Save_GridConfig?vtype=Sales&config_value=" + Uri.EscapeDataString("{\"columns\":3}"));
            Assert.Equal(3, (int)JObject.Parse(company.CallOk("ABDataService", "Display_GridConfig?vtype=Sales"))["columns"]);
            company.CallOk("ABDataService", "Delete_GridConfig?vtype=Sales");
            // Once deleted, the layout display returns null data.
            Assert.Null(company.CallOk("ABDataService", "Display_GridConfig?vtype=Sales"));
        }

        [Fact]
        public void An_approval_range_names_its_level_the_level_its_user_group_and_the_group_its_users_and_scope()
        {
            string user = (string)company.LoggedIn["user_id"], scope = NewId(), group = NewId(), level = NewId(), range = NewId();
            // Each step names the one before by id: the scope, a user group holding the user and
            // the scope, a level holding the group, and a range band up to 50000 pointing at the
            // level.
            company.CallOk("ABDataService", "SaveUpdate_AuthScope?is_new_mode=true", new JObject { ["id"] = scope, ["name"] = "Scope " + scope.Substring(0, 4), ["module"] = 1 });
            company.CallOk("ABDataService", "SaveUpdate_AuthUserScopeMatrix?is_new_mode=true", new JObject
            {
                ["id"] = group, ["name"] = "Group " + group.Substring(0, 4),
                ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["criteria"] = new JObject { ["id"] = scope }, ["user"] = new JObject { ["id"] = user }, ["alternate_user"] = new JObject() }),
            });
            company.CallOk("ABDataService", "SaveUpdate_AuthLevelUserGroupMatrix?is_new_mode=true", new JObject
            {
                ["id"] = level, ["name"] = "Level " + level.Substring(0, 4), ["user_group_list"] = new JArray(new JObject { ["id"] = group }),
            });
            company.CallOk("ABDataService", "SaveUpdate_RangeLevelMatrix?is_new_mode=true", new JObject
            {
                ["id"] = range, ["name"] = "Range " + range.Substring(0, 4), ["module"] = 1,
                ["detail"] = new JArray(new JObject { ["from_value"] = 0, ["to_value"] = 50000, ["level_matrix"] = new JObject { ["id"] = level } }),
            });
            // The override reuses the range's id and makes the user both approver and assignee
            // over the dates given.
            company.CallOk("ABDataService", "SaveUpdate_AuthOverride?is_new_mode=true", new JObject
            {
                ["id"] = range, ["approver"] = new JObject { ["id"] = user }, ["assigned_to"] = new JObject { ["id"] = user }, ["from_date"] = "2026-01-01", ["to_date"] = "2026-01-31",
            });

            // Reading each matrix back resolves the linked record's name, checked link by link
            // from range to scope.
            Assert.Equal("Level " + level.Substring(0, 4), (string)JObject.Parse(company.CallOk("ABDataService", "Display_RangeLevelMatrix?id=" + range))["detail"].Single()["level_matrix"]["name"]);
            Assert.Equal("Group " + group.Substring(0, 4), (string)JObject.Parse(company.CallOk("ABDataService", "Display_AuthLevelUserGroupMatrix?id=" + level))["user_group_list"].Single()["name"]);
            JToken member = JObject.Parse(company.CallOk("ABDataService", "Display_AuthUserScopeMatrix?id=" + group))["detail"].Single();
            // The group's member is the user, with the scope's name resolved from its id.
            Assert.Equal(new[] { user, "Scope " + scope.Substring(0, 4) }, new[] { (string)member["user"]["id"], (string)member["criteria"]["name"] });
            // The assignee's name ends with the registered user's first and last name.
            Assert.EndsWith("Asha Rao", (string)JObject.Parse(company.CallOk("ABDataService", "Display_AuthOverride?id=" + range))["assigned_to"]["name"]);
        }

        [Fact]
        public void A_sales_invoice_of_another_company_of_the_enterprise_is_copied_once_posted_to_the_ledger_of_the_same_name()
        {
            // The caller's Sales ledger id, later expected on the copied invoice's detail.
            string party, sale = NewId(), sales = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // The order is made only for its customer, whose id name the enterprise's companies
            // share, and its item.
            Order(company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), out party);
            // The item is read back from the single order of that customer.
            string item = company.Scalar("select item_id from tr_order_detail where vid = (select id from tr_order where party_id = '" + party + "')");
            // A sale of 2 at 150, dated in the year at which the split below starts, so the split
            // moves it.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", new JObject
            {
                ["id"] = sale, ["vdate"] = "2098-06-01", ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["qty"] = 2.0, ["rate"] = 150.0, ["amount"] = 300.0, ["taxable"] = 300.0, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["posting_gl"] = new JObject { ["id"] = sales },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 300.0, ["bill_value"] = 300.0, ["bill_amount"] = 300.0 },
            });
            // Split at the year of the invoice, the invoice is the new company's.
            Split("2098-01-01");
            // The invoice's company_id now names the split-off company.
            string other = company.Scalar("select company_id from tr_invoice where id = '" + sale + "'");
            Assert.NotEqual(company.CompanyId, other);

            // Transfers Sales vouchers of that one day from the split-off company into the caller
            // as Sales.
            JObject transfer = new JObject { ["from_company"] = new JObject { ["id"] = other }, ["from_period"] = "2098-06-01", ["to_period"] = "2098-06-01", ["from_vtype"] = (int)AbMenuMaster.Sales, ["to_vtype"] = (int)AbMenuMaster.Sales };
            Assert.Equal("Success: 1, Failed: 0", (string)company.Call("ABDataService", "InterCompanyDocumentTransfer", transfer)["Message"]);
            // The copy in the caller posts to the caller's own ledger named Sales, with bill
            // amount 300 from 2 at 150, which the query prints with six decimals.
            Assert.Equal(sales + " 300.000000", company.Scalar("select concat(d.posting_gl_id, ' ', i.bill_amount) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.vdate = '2098-06-01'"));
            // A second transfer of the same day finds nothing left; the message is compared as the
            // service spells it.
            Assert.Equal("No pending invoce to transfer", (string)company.Call("ABDataService", "InterCompanyDocumentTransfer", transfer)["Message"]);
        }

        [Fact]
        public void A_sales_invoice_of_another_company_becomes_a_purchase_bill_of_the_caller_with_its_mapped_item()
        {
            // The company's default location and its NOS unit, then its default warehouse and
            // fresh ids.
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1"), item = NewId(), customer = NewId(), vendor = NewId(), sale = NewId();
            // ledger finds a ledger of the company by its name.
            Func<string, string> ledger = name => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Bulk " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["purchase_gl_id"] = ledger("Purchase"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // Each pair is an id and the master type it is saved as, making one customer and one
            // supplier.
            foreach (var party in new[] { new[] { customer, "Customer" }, new[] { vendor, "Supplier" } })
            {
                company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + party[1] + "&is_new_mode=true", new JObject
                {
                    ["id"] = party[0], ["name"] = party[1] + " " + party[0].Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "5 Dock Road", ["country"] = "IN" },
                });
            }
            // invoice builds a bill of 3 at 100, amount 300, for the given party, from the default
            // warehouse, posting to the named ledger.
            Func<string, string, string, JObject> invoice = (id, party, gl) => new JObject
            {
                ["id"] = id, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["qty"] = 3.0, ["rate"] = 100.0, ["amount"] = 300.0, ["taxable"] = 300.0, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["warehouse"] = new JObject { ["id"] = warehouse }, ["posting_gl"] = new JObject { ["id"] = ledger(gl) },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 300.0, ["bill_value"] = 300.0, ["bill_amount"] = 300.0 },
            };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", invoice(NewId(), vendor, "Purchase"));
            // The sale's id is kept: it is the voucher the pull will choose.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice(sale, customer, "Sales"));
            // Maps the item onto itself for pulls from this company.
            company.CallOk("ABConfigurationService", "SaveUnmappedItemAccrossCompany?from_company_id=" + company.CompanyId, new JArray(new JObject { ["from_item_id"] = item, ["mapped_item_id"] = item }));

            // The pull reads from the caller's own company and makes a bulk purchase bill for the
            // supplier, starting with no voucher chosen.
            JObject pull = new JObject
            {
                ["from_company_id"] = company.CompanyId, ["pull_type"] = (int)AbMenuMaster.BulkPurchaseBill, ["voucher_ids"] = new JArray(), ["party"] = new JObject { ["id"] = vendor },
                ["location"] = new JObject { ["id"] = location }, ["category"] = new JObject(), ["warehouse"] = new JObject { ["id"] = warehouse }, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"),
            };
            // Without vouchers the pull is refused; with the sale chosen, IDValue carries the new
            // bill's id.
            Assert.Equal("No voucher is selected", (string)company.Call("ABDataService", "GenerateBulkVoucher_PullFromOtherCompany", pull)["Message"]);
            pull["voucher_ids"] = new JArray(sale);
            string bill = (string)company.Call("ABDataService", "GenerateBulkVoucher_PullFromOtherCompany", pull)["IDValue"];
            // The bill is the supplier's, holds the mapped item and totals the sale's 300.
            Assert.Equal(vendor + " " + item + " 300.000000", company.Scalar("select concat(i.party_id, ' ', d.item_id, ' ', i.bill_amount) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.id = '" + bill + "'"));
        }

        [Fact]
        public void The_users_default_company_is_offered_first_with_its_financial_periods()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"], user = (string)company.LoggedIn["user_id"];
            // The registered company is made the user's default before the selection list is read.
            company.CallOk("ABUtilityService", "UpdateDefaultCompany?enterprise_id=" + enterprise + "&user_id=" + user + "&company_id=" + company.CompanyId);
            // Single requires the company to appear exactly once in the user's selection list.
            JToken mine = JArray.Parse(company.CallOk("ABUtilityService", "GetCompanySelectionList?enterprise_id=" + enterprise + "&user_id=" + user)).Single(c => (string)c["company_id"] == company.CompanyId);
            Assert.Equal(1, (int)mine["is_default"]);
            // The company short list also holds the registered company.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_Company?new_id=")), c => (string)c["id"] == company.CompanyId);
            // Without a company the periods are the caller's company's.
            JArray periods = JArray.Parse(company.CallOk("ABUtilityService", "GetFinancialPeriodList?enterprise_id=" + enterprise + "&company_id="));
            // Some period of the list must span today.
            Assert.Contains(periods, p => DateTime.Parse((string)p["FromDate"]) <= DateTime.Today && DateTime.Today <= DateTime.Parse((string)p["ToDate"]));
        }

        [Fact]
        public void A_purchase_order_is_pending_for_a_goods_receipt_by_the_setup_registration_made()
        {
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // Registration set the goods receipt's parent document to the purchase order; nothing
            // here changes it.
            Assert.Equal((int)AbMenuMaster.PurchaseOrder, (int)JObject.Parse(company.CallOk("ABConfigurationService", "Display_DocumentGeneralSetup?voucher_type=" + (int)AbMenuMaster.GRN))["parent_document"]);
            // The helper's order is made only to get a saved item for the purchase order.
            string party, item = company.Scalar("select item_id from tr_order_detail where vid = '" + Order(location, out party) + "'"), vendor = NewId(), order = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Supplier " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "6 Mill Road", ["country"] = "IN" },
            });
            // A purchase order of 4 at 50, 200 in all, from a new supplier.
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=PurchaseOrder&is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = vendor }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 4.0, ["rate"] = 50.0, ["amount"] = 200.0, ["taxable"] = 200.0, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit } }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 200.0, ["bill_value"] = 200.0, ["bill_amount"] = 200.0 },
            });
            // With that setup, the purchase order is pending for a goods receipt at the location.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingListForPullData?current_vtype=GRN&location_id=" + location + "&voucher_id=&warehouse_id=&payment_stage=None")),
                o => (string)o["id"] == order);
        }

        /// <summary>The company split at a date: a new company of the enterprise takes the documents from that date (tried again when a registration elsewhere took its code).</summary>
        private void Split(string date)
        {
            JObject answer = null;
            // At most three tries; a retry is made only when the last answer's message names the
            // company code index, the refusal given when another registration took the code.
            for (int attempt = 0; attempt < 3 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                // Splits the caller's company; documents from the date on go to the new company.
                answer = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=" + date);
            }
            // After the last try the split must have returned code 0.
            Assert.Equal(0, (int)answer["ReturnCode"]);
        }

        /// <summary>An order (saved as Order) of 5 pens at 100 to a new customer (with an id name, by which the enterprise's other companies know it), at the location.</summary>
        private string Order(string location, out string party)
        {
            // A new item and order id, and the company's NOS unit.
            string order = NewId(), item = NewId(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // The item is a service item in the company's first item group.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Pen " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            party = NewId();
            // Unlike its display name, the customer's id name carries its full id.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = "Orderer " + party.Substring(0, 6), ["id_name"] = "Orderer " + party, ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "3 Hill Road", ["country"] = "IN" },
            });
            // The order: 5 at 100, amount 500, saved as vtype Order and dated today.
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=Order&is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 5.0, ["rate"] = 100.0, ["amount"] = 500.0, ["taxable"] = 500.0, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit } }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 500.0, ["bill_value"] = 500.0, ["bill_amount"] = 500.0 },
            });
            // The customer's id leaves through party; the order's id is returned.
            return order;
        }
    }
}
