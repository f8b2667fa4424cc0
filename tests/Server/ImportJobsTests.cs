/*
 * Sends rows to the import service of the fixture's running host as one JSON string wrapped in a
 * JValue body, then checks the result through the data service and direct SQL. The first test
 * imports 300 tagged customers, counts them in the short list and checks that the state on one of
 * them resolves to a state master id. The second test sets up two attributes and a GST
 * classification by name, then imports an item and a barcode opening that name them, and checks
 * the links stored in the database.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Imports through the running host, with the rows as a client sends them: JSON text in the body.</summary>
    [Collection("Company")]
    public class ImportJobsTests
    {
        /// <summary>
        /// Shared across the "Company" collection, so each test tags its names with part of a GUID
        /// to pick out its own rows.
        /// </summary>
        private readonly CompanyFixture company;

        public ImportJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Customers_imported_from_json_of_any_length_are_in_the_customer_list()
        {
            // 300 rows: well over the ~16 KB a request line may carry on Mono, so json_data must come in the body.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Each of the 300 rows carries the run's tag, and phone numbers run from 9822010001
            // for i = 1 to 9822010300.
            var rows = Enumerable.Range(1, 300).Select(i => new JObject
            {
                ["name"] = "Import " + tag + " customer " + i, ["billing_address"] = i + " Market Road, Nashik", ["billing_pin"] = "422001",
                ["billing_phone"] = "98220" + (10000 + i), ["billing_email"] = "customer" + i + "@example.com",
                ["billing_country"] = "IN", ["billing_state"] = "Karnataka",
            });
            // Formatting.None keeps the text compact, and the 300 rows still pass the
            // 20000-character check.
            string json_data = new JArray(rows).ToString(Formatting.None);
            Assert.True(json_data.Length > 20000);

            JObject answer = company.Call("ABImportService", "Import_Master?master_type=Customer&format=", new JValue(json_data));
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success, answer.ToString());
            // IDValue carries the imported count as a string, so "300" means every row was taken.
            Assert.Equal("300", (string)answer["IDValue"]);

            JArray customers = JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=SalesParty&new_id=&master_type=Customer"));
            // The ?? "" guard stops StartsWith from throwing on a customer that has no name.
            Assert.Equal(300, customers.Count(c => ((string)c["name"] ?? "").StartsWith("Import " + tag + " ")));
            // The state named in the row is the company's state master of that name.
            string id = (string)customers.First(c => (string)c["name"] == "Import " + tag + " customer 7")["ID"];
            JObject party = JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + id));
            // The party stores its billing state as an id, so it is compared with the id of the
            // state master named in the row.
            Assert.Equal(company.Scalar("select id from mst_state where company_id = @c and name = 'Karnataka'"), (string)party["billing_address"]["state"]);
        }

        [Fact]
        public void An_imported_item_and_barcode_opening_find_their_attributes_and_GST_classification_by_name()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = "Kurta " + tag;
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId));
            // Each tuple gives the setup field, its caption, the master saved through SaveUpdate_
            // and the prefix of the value's name.
            foreach (var field in new[] { Tuple.Create("item_document_attribute", "Colour", "ItemAttribute", "Red "), Tuple.Create("item_master_attribute", "Material", "ItemMasterAttribute", "Linen ") })
            {
                // Only the first slot of each attribute list is switched on, and blanks are
                // allowed in it.
                inventory[field.Item1][0]["caption"] = field.Item2; inventory[field.Item1][0]["is_applicable"] = true; inventory[field.Item1][0]["allow_blank"] = true;
                company.CallOk("ABDataService", "SaveUpdate_" + field.Item3 + "?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = field.Item4 + tag, ["sequence"] = 1 });
            }
            // The edited setup is saved once, after both attribute values exist.
            company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, inventory);
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "6205" + tag });

            // attribute_1 and gst_classification name their masters by name, not by id.
            company.CallOk("ABImportService", "Import_Master?master_type=Item&format=", new JValue(new JArray(new JObject { ["name"] = item, ["stock_unit"] = "NOS", ["attribute_1"] = "Linen " + tag,
                ["gst_classification"] = "6205" + tag }).ToString()));
            company.CallOk("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_BARCODE&format=&from_date=&to_date=", new JValue(new JArray(new JObject { ["Item"] = item,
                ["Attribute1"] = "Red " + tag, ["Qty"] = "2", ["Rate"] = "400" }).ToString()));
            // concat_ws skips the nulls from a left join that matches nothing, so any link that
            // fails to resolve shortens the string.
            Assert.Equal("Linen " + tag + " 6205" + tag + " Red " + tag, company.Scalar("select concat_ws(' ', a.name, g.name, (select x.name from et_barcode b join mst_item_attributes x " +
                " on x.id = b.attrib_id_1 where b.item_id = i.id)) from mst_item i left join mst_item_master_attributes a on a.id = i.attribute1_id " +
                " left join mst_gst_classification g on g.id = i.gst_classification_id where i.company_id = @c and i.name = '" + item + "'"));
        }
    }
}
