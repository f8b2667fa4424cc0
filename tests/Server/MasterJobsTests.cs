/*
 * Exercises master-data saves, displays, lists, bulk updates and bulk deletes on the shared
 * company fixture. Each test calls ABDataService endpoints, then checks the returned JSON or the
 * stored rows it reads back with company.Scalar. CallOk is used where a call has to succeed and
 * its body is parsed; Call is used where the reply's Message or ReturnCode is under test. Most
 * tests make their own rows under fresh GUID ids from NewId, and names the server refuses to
 * repeat get a slice of that GUID.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The masters jobs through the running host, on the company of the "Company" collection:
    /// ledgers and groups, parties with their addresses and their bulk update, items under a new
    /// group and its status, currency/country/location, price charges and ports, bulk delete and
    /// the mistakes a master save refuses.
    /// </summary>
    [Collection("Company")]
    public class MasterJobsTests
    {
        /// <summary>
        /// xUnit hands every class in the "Company" collection the same fixture instance, so rows
        /// saved here stay in the company that the other classes' tests read from.
        /// </summary>
        private readonly CompanyFixture company;

        public MasterJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID string serves as a row id and, cut to its first characters, as a suffix
        /// that keeps names distinct across runs on one company.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        [Fact]
        public void Ledger_groups_and_a_ledger_edited_without_its_code_keep_their_data()
        {
            JArray all = JArray.Parse(company.CallOk("ABDataService", "GetAllLedgerGroup"));
            JArray reserved = JArray.Parse(company.CallOk("ABDataService", "GetReservedLedgerGroup"));
            // Assets has to be among the reserved groups, and the full group list is expected to
            // be at least as long as the reserved one.
            Assert.Contains(reserved, g => (string)g["name"] == "Assets");
            Assert.True(all.Count >= reserved.Count);

            string assets = (string)reserved.First(g => (string)g["name"] == "Assets")["id"];
            JObject info = JObject.Parse(company.CallOk("ABDataService", "GetLedgerGroupInfo?id=" + assets));
            // The reserved list returns the group's nature as nature_type and the info call
            // returns it as nature; the two have to agree.
            Assert.Equal((int)reserved.First(g => (string)g["id"] == assets)["nature_type"], (int)info["nature"]);

            string group_id = (string)all.First(g => (string)g["name"] == "Indirect Expenses")["id"];
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "Courier", ["under_ledger_group_id"] = group_id });
            // Neither save sends a code, so the code stored by the first save is read from
            // mst_ledger. The comparison after the edit shows that a save without a code leaves
            // the stored code as it was.
            string code = company.Scalar("select code from mst_ledger where id = '" + id + "'");
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=false", new JObject { ["id"] = id, ["name"] = "Courier Charges", ["under_ledger_group_id"] = group_id });
            Assert.Equal(code, company.Scalar("select code from mst_ledger where id = '" + id + "'"));

            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // The ledger info call needs a location and a date and gets an empty voucher_id. A
            // ledger that no document has touched must report a zero balance alongside its stored
            // code.
            JObject ledger = JObject.Parse(company.CallOk("ABDataService", "GetLedgerInfo?ledger_id=" + id + "&location_id=" + location + "&voucher_id=&voucher_date=" + DateTime.Today.ToString("yyyy-MM-dd")));
            Assert.Equal(code, (string)ledger["code"]);
            Assert.Equal(0.0, (double)ledger["balance"]);
        }

        [Fact]
        public void Party_shows_its_state_and_city_and_is_bulk_updated_as_a_customer()
        {
            string state = company.Scalar("select id from mst_state where company_id = @c and name = 'Maharashtra' limit 1");
            string city = NewId(), city_name = "Pune " + city.Substring(0, 4); // a city's name is refused twice under one state, and the company may have a Pune
            company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = city, ["name"] = city_name, ["parent"] = state });
            string party = NewId();
            // Billing and shipping carry the same address content as separate objects, so the
            // display below can be checked for the state name on one side and the city name on the
            // other.
            var address = new JObject { ["address"] = "1 MG Road", ["state"] = state, ["city"] = city, ["country"] = "IN", ["pin"] = "411001" };
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true",
                new JObject { ["id"] = party, ["name"] = "Deccan Traders", ["billing_address"] = address, ["shipping_address"] = address.DeepClone() });

            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + party));
            Assert.Equal("Maharashtra", (string)shown["billing_address"]["state_name"]);
            Assert.Equal(city_name, (string)shown["shipping_address"]["city_name"]);
            // The customer short list, called with an empty new_id, names its key ID in capitals,
            // unlike the other replies.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_CustomerWithoutSubParty?new_id=")), p => (string)p["ID"] == party);

            // The pin as the field list names it.
            JArray fields = JArray.Parse(company.CallOk("ABDataService", "GetBulkUpdateFieldList?master_type=Customer"));
            // Single throws unless exactly one field is labelled Billing PIN; the update refers to
            // the field by this id, not by its label.
            string pin = (string)fields.Single(f => (string)f["name"] == "Billing PIN")["id"];
            Assert.Single(JArray.Parse(company.CallOk("ABDataService", "GetBulkUpdateData?master_type=Customer&ids=" + party)));
            // Each bulk-update record names a party id and a list of changed fields. In each
            // change, id is the field id and name holds the new value, here pin 411045 replacing
            // 411001.
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=Customer",
                new JArray { new JObject { ["id"] = party, ["updated_values"] = new JArray { new JObject { ["id"] = pin, ["name"] = "411045" } } } });
            shown = JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + party));
            Assert.Equal("411045", (string)shown["billing_address"]["pin"]);
            Assert.Equal((int)AbMenuMaster.Customer, (int)shown["master_type"]);

            foreach (string vtype in new[] { "SalesInvoice", "SalesOrder", "DISPATCH" })
            {
                // Call is used because these lists may answer with a failure for other reasons;
                // the test only requires that none of the three voucher types is refused as
                // invalid.
                Assert.NotEqual("Invalid Voucher Type", (string)company.Call("ABDataService", "GetShippingAddressList?voucher_type=" + vtype)["Message"]);
            }
        }

        [Fact]
        public void Item_under_a_new_group_and_the_group_marked_out_of_stock()
        {
            string group = NewId(), item = NewId();
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Spices" });
            string unit = company.Scalar("select id from mst_item_unit where company_id = @c limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Cardamom", ["stock_unit_id"] = unit, ["item_group_id"] = group });
            Assert.Equal(group, (string)JObject.Parse(company.CallOk("ABDataService", "Display_Item?item_id=" + item))["item_group_id"]);

            // The status update takes an array of id and status pairs. Setting the new group to 1
            // must list it under status 1 and mark its item out of stock in mst_item.
            company.CallOk("ABDataService", "UpdateItemGroupStatus", new JArray { new JObject { ["id"] = group, ["status"] = 1 } });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetItemGroupStatus?status=1")), g => (string)g["id"] == group);
            Assert.Equal("1", company.Scalar("select out_of_stock from mst_item where id = '" + item + "'"));

            // The shared catalogue searched by salt answers (empty here).
            company.CallOk("ABDataService", "GetItemForSalt?search_value=para&search_option=Salt");
        }

        [Fact]
        public void Currency_country_and_location_saves_and_short_lists()
        {
            // Currency saves carry their fields in the query string with no body. The edit-mode
            // save changes the same code's decimal digits from 2 to 3, leaving one USD row that
            // holds 3.
            company.CallOk("ABDataService", "SaveUpdate_Currency?is_new_mode=true&code=USD&decimal_digit=2");
            company.CallOk("ABDataService", "SaveUpdate_Currency?is_new_mode=false&code=USD&decimal_digit=3");
            Assert.Equal("1", company.Scalar("select count(*) from mst_currency where company_id = @c and code = 'USD'"));
            Assert.Equal("3", company.Scalar("select decimal_digit from mst_currency where company_id = @c and code = 'USD'"));

            company.CallOk("ABDataService", "SaveUpdate_Country?is_new_mode=true", new JObject { ["id"] = NewId(), ["code"] = "AE" });
            // Both saves are new-mode with different ids and the same country code. Both must
            // succeed, yet only one applicable-country row for AE may exist afterwards.
            company.CallOk("ABDataService", "SaveUpdate_Country?is_new_mode=true", new JObject { ["id"] = NewId(), ["code"] = "AE" });
            Assert.Equal("1", company.Scalar("select count(*) from mst_applicable_country where company_id = @c and country_code = 'AE'"));

            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            string karnataka = company.Scalar("select id from mst_state where company_id = @c and name = 'Karnataka' limit 1");
            // A branch in another state, made from the default one (which the other classes use as it is).
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + location));
            string branch = NewId();
            // Reusing the displayed default location as the payload carries over all its other
            // fields; only id, name, code, predefined flag, state and tax number are replaced.
            shown["id"] = branch;
            shown["name"] = "Bengaluru";
            // The code is blanked so the branch does not take the default location's code.
            shown["code_config"] = new JObject { ["code"] = "" };
            shown["predefined"] = false;
            // The nested address object is edited in place, so the payload carries the new state
            // id under the same key.
            shown["address"]["state"] = karnataka;
            shown["gst_no"] = "29AAACR5055K1Z5";
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", shown);
            shown = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + branch));
            Assert.Equal(karnataka, (string)shown["address"]["state"]);
            Assert.Equal("29AAACR5055K1Z5", (string)shown["gst_no"]);

            Assert.NotEmpty(JArray.Parse(company.CallOk("ABDataService", "ShortList_WarehouseAll?new_id=")));
        }

        [Fact]
        public void Brand_charges_keep_their_date_and_a_port_its_active_flag()
        {
            string brand = NewId(), list = NewId(), port = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Brand?is_new_mode=true", new JObject { ["id"] = brand, ["name"] = "Sunrise" });
            // The charge list is keyed by master_id and saved under the FormPartywiseChargesFlat
            // master type, with one brand line carrying 2.5 in misc1_item.
            company.CallOk("ABDataService", "SaveUpdate_BrandwiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
            {
                ["master_id"] = list, ["description"] = "Freight", ["effective_from"] = "/Date(1796083200000)/",
                ["detail"] = new JArray { new JObject { ["brand_id"] = brand, ["misc1_item"] = 2.5 } },
            });
            JObject charges = JObject.Parse(company.CallOk("ABDataService", "Display_BrandwiseCharges?master_type=FormPartywiseChargesFlat&master_id=" + list));
            // effective_from is sent in the "/Date(milliseconds)/" JSON form and read back as a
            // DateTime; comparing only its Date part ignores any time of day in the stored value.
            Assert.Equal(new DateTime(2026, 12, 1), ((DateTime)charges["effective_from"]).Date);
            Assert.Equal(2.5, (double)charges["detail"][0]["misc1_item"]);

            company.CallOk("ABDataService", "SaveUpdate_Port?is_new_mode=true", new JObject { ["id"] = port, ["name"] = "Nhava Sheva", ["inactive"] = false, ["address"] = new JObject { ["country"] = "IN" } });
            Assert.False((bool)JObject.Parse(company.CallOk("ABDataService", "Display_Port?id=" + port))["inactive"]);
        }

        [Fact]
        public void Territories_are_deleted_in_bulk()
        {
            string first = NewId(), second = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Territory?is_new_mode=true", new JObject { ["id"] = first, ["name"] = "North" });
            company.CallOk("ABDataService", "SaveUpdate_Territory?is_new_mode=true", new JObject { ["id"] = second, ["name"] = "South" });
            // The ids go comma-separated in master_ids, with the parameter spelled mastertype. A
            // successful bulk delete answers with an empty body, which CallOk returns as null, and
            // neither territory row may remain.
            Assert.Null(company.CallOk("ABDataService", "MasterBulkDelete?mastertype=Territory&master_ids=" + first + "," + second + "&remark=closed"));
            Assert.Equal("0", company.Scalar("select count(*) from mst_territory where id in ('" + first + "', '" + second + "')"));
        }

        [Fact]
        public void A_master_without_a_name_or_with_a_name_taken_is_refused()
        {
            // Call is used rather than CallOk because the save is expected to fail; the refusal is
            // checked by its exact message.
            JObject blank = company.Call("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "" });
            Assert.Equal("Name cannot be left blank", (string)blank["Message"]);

            string unit = company.Scalar("select id from mst_item_unit where company_id = @c limit 1");
            string group = company.Scalar("select id from mst_item_group where company_id = @c limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Clove", ["stock_unit_id"] = unit, ["item_group_id"] = group });
            string again = NewId();
            // A second new item under another id but the same name must get a non-success
            // ReturnCode and leave no row under that id.
            JObject taken = company.Call("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = again, ["name"] = "Clove", ["stock_unit_id"] = unit, ["item_group_id"] = group });
            Assert.NotEqual((int)APIReturnCode.Success, (int)taken["ReturnCode"]);
            Assert.Equal("0", company.Scalar("select count(*) from mst_item where id = '" + again + "'"));
        }
    }
}
