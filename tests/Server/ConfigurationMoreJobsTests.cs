/*
 * Tests covering user save rules, authorisation scopes, import format downloads, the shared item
 * catalogue, company table dumps, backup and restore scripts, the sample company and pulling
 * invoices from another company. Each test goes through the shared CompanyFixture, either over the
 * host's services or with direct SQL through Scalar, where @c stands for the fixture's company.
 * Guid-based tags keep the names and ids of each run apart, because the catalogue and the company
 * keep rows from earlier runs. The invoice pull test builds every master and voucher it needs
 * before authorising the company to pull from itself.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Users and authorisation scopes as a client sends them, import formats, inter-company pulls, backup and the sample company, through the running host.</summary>
    [Collection("Company")]
    public class ConfigurationMoreJobsTests
    {
        private readonly CompanyFixture company;

        public ConfigurationMoreJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_new_user_without_reporting_to_is_saved_with_his_pin_and_one_without_a_company_is_refused()
        {
            // The id and the login both come from one Guid, so each run makes a distinct user.
            string id = Guid.NewGuid().ToString(), login = "clerk." + id.Substring(0, 8) + "@example.com";
            JObject user = new JObject
            {
                ["id"] = id, ["user_name"] = login, ["email"] = login, ["first_name"] = "Meena", ["last_name"] = "Rao", ["password"] = "secret123",
                ["pin"] = "422001", ["inactive"] = true,
            };
            // The first save has no company_id_list, and the host refuses it with a message about
            // mapping a company.
            JObject refused = company.Call("ABDataService", "SaveUpdate_User?is_new_mode=true", user);
            Assert.Contains("Atleast one company should mapped", (string)refused["Message"]);

            // The same object is saved again after adding one company and setting it as the
            // default.
            user["company_id_list"] = new JArray(company.CompanyId);
            user["default_company_id"] = company.CompanyId;
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", user);
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_User?user_id=" + id));
            Assert.Equal("422001", (string)shown["pin"]);
            // Single also checks that exactly one company is mapped to the displayed user.
            Assert.Equal(company.CompanyId, (string)shown["company_id_list"].Single());
        }

        [Fact]
        public void An_authorisation_scope_without_its_dimensions_is_saved()
        {
            string id = Guid.NewGuid().ToString();
            // Only id, name and module are sent. The name is then read straight from
            // auth_mst_criteria rather than through a display service.
            company.CallOk("ABDataService", "SaveUpdate_AuthScope?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "North " + id.Substring(0, 4), ["module"] = 1 });
            Assert.Equal("North " + id.Substring(0, 4), company.Scalar("select name from auth_mst_criteria where id = '" + id + "'"));
        }

        [Fact]
        public void The_import_formats_are_handed_out_with_the_columns_the_import_reads()
        {
            // The answer is a JSON token that Newtonsoft turns into the bytes of an xlsx workbook.
            // Because an xlsx is a zip archive, the first sheet's XML is opened to look for the
            // billing_state header text.
            byte[] customer = JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Customer&format=")).ToObject<byte[]>();
            using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(customer)))
            using (var sheet = new System.IO.StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                Assert.Contains("<t>billing_state</t>", sheet.ReadToEnd());
            JArray formats = JArray.Parse(company.CallOk("ABUtilityService", "GetImportExcelFormats"));
            Assert.Contains(formats, f => (string)f["file_name"] == "EmployeeMaster.xlsx");
            // The master type None has no format, and the host answers with a message rather than
            // a file.
            Assert.Contains("No import format available", (string)company.Call("ABImportService", "DownloadExcelImportFormat?master_type=None&format=")["Message"]);
        }

        [Fact]
        public void Items_downloaded_from_the_catalogue_are_those_of_the_ids_chosen()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The rows go into the shared enterprise.mst_item catalogue. The tag keeps this run's
            // names unique, and last_insert_id returns the Rice row's id.
            string id = company.Scalar("insert into enterprise.mst_item (business, name, group_name, category) values ('Grocery', 'Rice " + tag + "', 'Grains', 'Staples'); select last_insert_id()");
            // The trailing select only gives the batch a result. The value that comes back is
            // ignored.
            company.Scalar("insert into enterprise.mst_item (business, name, group_name, category) values ('Grocery', 'Wheat " + tag + "', 'Grains', 'Staples'); select 1");
            // The brand filter is matched against the category column, so "Staples" lists both
            // rows. Wheat is looked for here, and Rice by its id below.
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "GetDownloadItemList?business=Grocery&brand=Staples"));
            Assert.Contains(listed, i => (string)i["name"] == "Wheat " + tag);
            // Only the Rice id is sent, so the answer must hold that single item.
            JArray chosen = JArray.Parse(company.CallOk("ABDataService", "GetDownloadItemForSelectedIDs", new JArray(int.Parse(id))));
            Assert.Equal("Rice " + tag, (string)chosen.Single()["name"]);
        }

        [Fact]
        public void The_catalogue_offers_its_businesses_and_brands_to_choose_the_items_from()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            company.Scalar("insert into enterprise.mst_item (business, name, group_name, category) values ('Pharmacy " + tag + "', 'Paracetamol', 'Tablets', 'Cipla " + tag + "'); select 1");
            // The business column feeds the type short list and the category column feeds the
            // brand list. In both lists the value comes back under "ID".
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=ItemMasterTypeMaster&new_id=&master_type=None")), b => (string)b["ID"] == "Pharmacy " + tag);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=ItemMasterBrandMaster&new_id=&master_type=None")), b => (string)b["ID"] == "Cipla " + tag);
        }

        [Fact]
        public void All_records_of_a_company_table_are_those_of_the_company()
        {
            JArray rows = JArray.Parse(company.CallOk("ABDataService", "GetAllRecordsForTable?table_name=mst_ledger&db_type=Online"));
            Assert.NotEmpty(rows);
            // Every row returned must carry the fixture's company_id.
            Assert.All(rows, r => Assert.Equal(company.CompanyId, (string)r["company_id"]));
            // A table name with a semicolon and more text after it is refused, with a message
            // naming the table_name parameter.
            Assert.Contains("table_name", (string)company.Call("ABDataService", "GetAllRecordsForTable?table_name=mst_ledger;drop&db_type=Online")["Message"]);
        }

        [Fact]
        public void A_backup_of_the_company_is_handed_back_and_a_hosted_backup_request_is_refused_here()
        {
            JObject backup = company.Call("ABUtilityService", "BackupRequestForClientHosted");
            // The payload text contains mst_ledger.csv because a zip stores its entry names as
            // plain text.
            string zip_text = CompanyFixture.Ok(backup);
            Assert.EndsWith(".zip", (string)backup["JsonDataTableExtn"]);
            Assert.Contains("mst_ledger.csv", zip_text);
            // The hosted variant of the request is refused here with a message about hosted mode.
            Assert.Contains("Hosted Mode", (string)company.Call("ABUtilityService", "BackupRequestForFentemexHosted")["Message"]);
            // The answer lists the paths of the written script files. Backslashes are turned into
            // slashes before the Enterprise_Data.txt file is picked out.
            JArray files = JArray.Parse(company.CallOk("ABUtilityService", "GetCompanyBackupScript?company_id=" + company.CompanyId + "&for_sql=true&key=" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            string script = files.Select(f => ((string)f).Replace('\\', '/')).Single(f => f.EndsWith("Enterprise_Data.txt"));

            // The item groups of the script, restored on the company after one was renamed, are back as they were.
            string[] lines = System.IO.File.ReadAllLines(script).SkipWhile(l => !l.StartsWith("Delete From mst_item_group ")).TakeWhile((l, i) => i == 0 || !l.StartsWith("Delete From ")).ToArray();
            // The slice above runs from the first "Delete From mst_item_group " line up to the
            // next "Delete From" line, and i == 0 keeps that first line itself. The group with the
            // first name is renamed after the script was written, so a restore of the slice must
            // bring the old name back.
            string group = company.Scalar("select id from mst_item_group where company_id = @c order by name limit 1"), name = company.Scalar("select name from mst_item_group where id = '" + group + "'");
            company.Scalar("update mst_item_group set name = 'Renamed' where id = '" + group + "'; select 1");
            // Restore is expected to answer with an empty array.
            Assert.Equal("[]", company.CallOk("ABUtilityService", "RestoreCompanyScript?company_id=" + company.CompanyId + "&db_type=Online&binary_data=false", new JArray(lines)));
            Assert.Equal(name, company.Scalar("select name from mst_item_group where id = '" + group + "'"));
        }

        [Fact]
        public void The_enterprise_script_holds_its_users_and_a_report_view_the_user_saved()
        {
            // The key is used both in the view's name and in the names of the script files.
            string enterprise = (string)company.LoggedIn["enterprise_id"], key = Guid.NewGuid().ToString("N").Substring(0, 8), view = "Bills " + key;
            company.CallOk("ABReportService", "SaveUserReportColumn?report_type=" + (int)ABGeneral.AbMenuMaster.CRMRpt_LeadAnalysis, new JObject
            {
                ["name"] = view, ["title"] = "Bills", ["column_detail"] = new JArray(new JObject { ["name"] = "vno", ["caption"] = "Bill No", ["visible"] = 1 }),
            });
            company.CallOk("ABUtilityService", "GetEnterpriseBackupScript?enterprise_id=" + enterprise + "&for_sql=true&key=" + key);

            // Written beside the host, named after the enterprise and the key.
            Func<string, string[]> script = part => System.IO.File.ReadAllLines(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(company.Host.Exe), "Backup", "Enterprise_" + part + "_" + enterprise + "_" + key + ".txt"));
            string[] data = script("Data");
            Assert.Contains("Delete From con_report_view Where enterprise_id = '" + enterprise + "';", data);
            Assert.Contains(data, l => l.StartsWith("Insert Into con_report_view(") && l.Contains("'" + view + "'"));
            // The column row must hold, in order, the view name, the column name "vno", a NULL and
            // the caption "Bill No".
            Assert.Contains(data, l => l.StartsWith("Insert Into con_report_view_column(") && l.Contains("'" + view + "','vno',NULL,'Bill No'"));
            // The users are in the Enterprise part of the script rather than in the Data part.
            Assert.Contains(script("Enterprise"), l => l.StartsWith("Insert Into ent_user(") && l.Contains("'" + company.Email + "'"));
        }

        [Fact]
        public void The_sample_company_keeps_its_data_and_its_dates_are_brought_forward()
        {
            // Saving data in the sample company is refused with a message saying its data cannot
            // be modified.
            Assert.Contains("Sample Company - Can not modify data", (string)company.Call("ABUtilityService", "SampleCompanySaveData")["Message"]);
            // Bringing the sample company's dates forward must answer with ReturnCode 0.
            Assert.Equal(0, (int)company.Call("ABDataService", "UpdateSampleCompanyDate")["ReturnCode"]);
        }

        [Fact]
        public void A_sales_invoice_of_a_company_that_authorises_the_caller_is_pulled_once_its_item_is_mapped()
        {
            // Today's date in yyyy-MM-dd form serves both as the voucher date and as both ends of
            // the pull range.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), item = Guid.NewGuid().ToString(), party = Guid.NewGuid().ToString(), hsn = Guid.NewGuid().ToString();
            // The tax code at rate 12 and the NOS unit are taken from the company's own masters.
            string tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject
            {
                ["id"] = hsn, ["name"] = "847130", ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = tax } }),
            });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Scanner " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["gst_classification_id"] = hsn,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // The customer's billing state is the company's state with code_no 27, and its
            // shipping address is the same as billing.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = "Branch " + party.Substring(0, 6), ["shipping_address_same"] = true,
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road", ["pin"] = "411002", ["country"] = "IN", ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '27'") },
            });
            // Bought first (the company allows no negative stock), then sold to the customer.
            string vendor = Guid.NewGuid().ToString(), location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Maker " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "1 Mill Road", ["country"] = "IN" },
            });
            // Each call builds a fresh voucher and line id for the given party and picks the
            // posting ledger by name. The amounts follow from the 12 percent code: 300 × 12% = 36
            // tax, and 300 + 36 = 336 for the bill.
            Func<string, string, JObject> invoice = (to, gl) => new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["party"] = new JObject { ["id"] = to }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = 1.0, ["rate"] = 300.0, ["amount"] = 300.0, ["taxable"] = 300.0, ["item"] = new JObject { ["id"] = item },
                    ["unit"] = new JObject { ["id"] = unit }, ["tax"] = new JObject { ["id"] = tax },
                    ["warehouse"] = new JObject { ["id"] = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") },
                    ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + gl + "'") },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 300.0, ["tax_amount_total"] = 36.0, ["bill_value"] = 336.0, ["bill_amount"] = 336.0 },
            };
            // The purchase is saved first so that the sale's stock is on hand.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", invoice(vendor, "Purchase"));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice(party, "Sales"));

            // The company authorises itself, with the customer its sales to it are made to.
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");
            // The company names itself by code as the other company, with the new customer and an
            // empty vendor.
            company.CallOk("ABConfigurationService", "SaveAuthoriseCompanyToPullData", new JArray(new JObject { ["other_company_code"] = code, ["customer"] = new JObject { ["id"] = party }, ["vendor"] = new JObject() }));
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetCompaniesWhoAuthorizeMeToPullData")), c => (string)c["id"] == company.CompanyId);

            string pull = "PullDataFromOtherCompany?pull_type=Invoice&from_company_id=" + company.CompanyId + "&from_date=" + today + "&to_date=" + today;
            // The first pull stops because the item is not yet mapped across the companies.
            // JsonDataTable holds a JSON string listing the unmapped rows.
            JObject unmapped = company.Call("ABDataService", pull);
            Assert.Equal("Unmapped Item Found", (string)unmapped["Message"]);
            Assert.Equal(item, (string)JArray.Parse((string)unmapped["JsonDataTable"]).Single()["from_item_id"]);
            // The item is mapped to itself, since the company is pulling from itself.
            company.CallOk("ABConfigurationService", "SaveUnmappedItemAccrossCompany?from_company_id=" + company.CompanyId,
                new JArray(new JObject { ["from_item_id"] = item, ["mapped_item_id"] = item }));
            // After mapping, the pull returns a single line whose source item and current item are
            // both the new item.
            JObject line = (JObject)JArray.Parse(company.CallOk("ABDataService", pull)).Single();
            Assert.Equal(new[] { item, item }, new[] { (string)line["item_id"], (string)line["cur_item_id"] });
        }
    }
}
