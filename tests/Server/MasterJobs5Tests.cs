/*
 * These tests cover more masters operations of the data, utility and configuration services
 * through the shared CompanyFixture, checking replies and, where a service only changes data, the
 * database through Scalar. Each test creates its own items and parties through the Item and Party
 * helpers under fresh GUIDs, with id slices in the names so saves never meet a taken name. List
 * and Shown parse CallOk's text reply as a JSON array or object. Call is used instead of CallOk
 * wherever a refusal or its message is the expected result.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Masters jobs no other class names, through the running host on the company of the "Company" collection:
    /// suggested items, the company's GSTIN, a customer's shipping addresses, party and item masters and their
    /// look-ups, prices, tax, currency and place masters, data maintenance.
    /// </summary>
    [Collection("Company")]
    public class MasterJobs5Tests
    {
        /// <summary>
        /// xUnit passes the fixture in through the constructor, and every call below works on its
        /// company.
        /// </summary>
        private readonly CompanyFixture company;

        public MasterJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string NewId() => Guid.NewGuid().ToString();
        /// <summary>
        /// Re-runs the query on each read, returning the default location's id.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        /// <summary>
        /// Creates an item of the given type, Trading unless told otherwise, with sub items
        /// allowed, and returns its id. The group is any item-group row whose master_type is the
        /// ItemGroup menu number.
        /// </summary>
        private string Item(string name, AbItemType type = AbItemType.Trading)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["type"] = (int)type, ["sub_item_applicable"] = true,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1"),
            });
            return id;
        }

        /// <summary>
        /// The GSTIN defaults to empty, which saves the party without one. No addresses are sent.
        /// </summary>
        private string Party(string type, string name, string gstin = "")
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + type + "&is_new_mode=true", new JObject { ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["gst"] = gstin });
            return id;
        }

        /// <summary>
        /// If CallOk returns null, "[]" is parsed instead, so List always returns an array. Shown
        /// parses the reply as a single object.
        /// </summary>
        private JArray List(string operation) => JArray.Parse(company.CallOk("ABDataService", operation) ?? "[]");
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));

        [Fact]
        public void Items_suggested_for_an_item_synced_from_the_desktop_are_listed_with_it()
        {
            string soap = Item("Soap"), towel = Item("Towel");
            // Builds a mapping row in the shape a desktop client syncs. id1 is the item and id2
            // the item suggested with it, under the enterprise and company of the logged-in
            // session.
            var row = new JObject { ["id"] = NewId(), ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId,
                ["id1"] = soap, ["id2"] = towel, ["mapping_type"] = (int)ABMappingType.SuggestedItem, ["mapping_name"] = "SuggestedItem" };
            // The row goes in an array under its table key. The object's text is encrypted with
            // ABConvert.Encrypt and sent as a single JSON string value, while the query leaves
            // enterprise and company empty.
            company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=",
                new JValue(ABConvert.Encrypt(new JObject { ["demo.map_common.MST."] = new JArray(row) }.ToString())));
            // The soap's list holds exactly the towel.
            Assert.Equal(towel, (string)List("GetSuggestedItemList?item_id=" + soap).Single()["id"]);
            // The mapping runs one way only, so asking for the towel's suggestions returns NoRows.
            Assert.Equal((int)APIReturnCode.NoRows, (int)company.Call("ABDataService", "GetSuggestedItemList?item_id=" + towel)["ReturnCode"]);
        }

        [Fact]
        public void The_company_GSTIN_saved_in_its_profile_is_offered_and_a_customer_sees_only_its_own_shipping_addresses()
        {
            // The company's profile is changed only if it has no GSTIN yet, and an existing one is
            // used as it is.
            string gstin = company.Scalar("select vat_gst_no from ent_company where id = @c");
            if (string.IsNullOrEmpty(gstin))
            {
                // The current setup is read first, so the update sends back every other field
                // unchanged. Only the GSTIN, the address line and a blank email are set.
                JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
                basic["vat_gst_no"] = gstin = "27AAPFU0939F1ZV"; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
                company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            }
            // The company's GSTIN, however obtained, must be offered in ShortList_GSTIN.
            Assert.Contains(List("ShortList_GSTIN"), g => (string)g["ID"] == gstin);

            string mine = Party("Customer", "Deccan Mart"), other = Party("Customer", "Konkan Mart"), dock = NewId();
            // The address belongs to "mine" through under_party.
            company.CallOk("ABDataService", "SaveUpdate_DispatchShippingAddress?is_new_mode=true", new JObject
                { ["id"] = dock, ["name"] = "Bhiwandi godown", ["address"] = "Plot 5, Bhiwandi", ["under_party"] = new JObject { ["id"] = mine } });
            // Single() requires that "mine" sees exactly the one address saved under it.
            Assert.Equal(dock, (string)List("ShortList_ShippingAddress?new_id=&under_party_id=" + mine + "&vtype=SalesInvoice").Single()["ID"]);
            // The other customer, with nothing saved under it, gets an empty list.
            Assert.Empty(List("ShortList_ShippingAddress?new_id=&under_party_id=" + other + "&vtype=SalesInvoice"));
        }

        [Fact]
        public void Party_masters_are_shown_listed_by_kind_and_a_vendor_sold_to_becomes_common()
        {
            // Each kind is saved and shown back under its suffixed name.
            foreach (string kind in new[] { "Agent", "SalesExecutive", "Transporter" })
            {
                string id = NewId();
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject { ["id"] = id, ["name"] = kind + " " + id.Substring(0, 6) });
                Assert.Equal(kind + " " + id.Substring(0, 6), (string)Shown("Display_" + kind + "?id=" + id)["name"]);
            }
            string vendor = Party("Vendor", "Sahyadri Paper"), customer = Party("Customer", "Sahyadri Print");
            // With a master_id, List_Vendor narrows to that one vendor.
            Assert.Single(List("List_Vendor?master_id=" + vendor));
            Assert.Contains(List("List_Customer?master_id="), p => (string)p["id"] == customer);
            Assert.Contains(List("ShortList_Vendor?new_id="), p => (string)p["ID"] == vendor);
            Assert.Contains(List("ShortList_VendorWithoutSubParty?new_id="), p => (string)p["ID"] == vendor);
            // A vendor does not appear in the customer short list.
            Assert.DoesNotContain(List("ShortList_Customer?new_id="), p => (string)p["ID"] == vendor);
            // print_name in GetPartyInfo matches the stored name, suffix included.
            Assert.Equal(company.Scalar("select name from mst_party where id = '" + vendor + "'"),
                (string)Shown("GetPartyInfo?party_id=" + vendor + "&location_id=" + Location + "&voucher_id=&voucher_date=2026-12-01&vtype=PurchaseInvoice")["print_name"]);

            // A vendor a sales invoice went to is marked a party of both kinds.
            string service = Item("Repair", AbItemType.Service), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // A sales invoice sent as a plain JObject, with its party set to the vendor.
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = vendor }, ["location"] = new JObject { ["id"] = Location },
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 500, ["bill_value"] = 500, ["bill_amount"] = 500 },
                ["item_detail"] = new JArray { new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = service }, ["unit"] = new JObject { ["id"] = unit },
                    ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'") }, ["qty"] = 1, ["rate"] = 500, ["amount"] = 500, ["taxable"] = 500 } },
            });
            // UpdateCommonTagForParty with vtype=Sales marks parties that sales documents went to.
            // Afterwards the vendor's is_common reads "1".
            company.CallOk("ABDataService", "UpdateCommonTagForParty?vtype=Sales");
            Assert.Equal("1", company.Scalar("select is_common from mst_party where id = '" + vendor + "'"));
        }

        [Fact]
        public void Attributes_categories_brands_and_units_are_shown_and_an_attribute_needs_its_number()
        {
            // Attribute kinds get sequence 1 and the rest 0. A name is the first four letters of
            // the kind plus six id characters, such as "Item" followed by six characters.
            foreach (string kind in new[] { "LedgerAttribute", "ItemAttribute", "ItemMasterAttribute", "SubItemMasterAttribute", "ItemCategory", "ItemUnit", "Brand" })
            {
                string id = NewId(), name = kind.Substring(0, 4) + id.Substring(0, 6);
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject { ["id"] = id, ["name"] = name, ["sequence"] = kind.Contains("Attribute") ? 1 : 0 });
                Assert.Equal(name, (string)Shown("Display_" + kind + "?id=" + id)["name"]);
            }
            // Saved with no sequence, a ledger attribute is refused with this message.
            Assert.Equal("Attribute number must be 1 to 5",
                (string)company.Call("ABDataService", "SaveUpdate_LedgerAttribute?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Zone" })["Message"]);
            // For this company, ConfigureCommonCOA fails with a message that mentions "Parent
            // company".
            Assert.Contains("Parent company", (string)company.Call("ABDataService", "ConfigureCommonCOA")["Message"]);
        }

        [Fact]
        public void An_item_is_found_by_code_and_in_the_item_lists_with_its_information_for_a_document()
        {
            string item = Item("Kettle"), product = Item("Boiler", AbItemType.PRODUCT), sub = NewId();
            // The item's code is read from the database, where it was assigned on save.
            string code = company.Scalar("select code from mst_item where id = '" + item + "'"), party = Party("Customer", "Kettle Buyer");
            // GetItemInfoByCode returns exactly this item.
            Assert.Equal(item, (string)List("GetItemInfoByCode?code=" + code).Single()["id"]);
            // For a sales invoice, the item's posting ledger comes back as "Sales". Every other
            // filter is left empty or 0.
            Assert.Equal("Sales", (string)Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=" + Location + "&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=2026-12-01"
                + "&vtype=SalesInvoice&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0")["posting_gl_name"]);
            Assert.Equal(item, (string)List("GetItemInfoJobber?item_id=" + item + "&location_id=" + Location + "&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=2026-12-01&vtype=SalesInvoice").Single()["item_id"]);
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Steel", ["item_id"] = item });
            // Only success is checked for the sub item's information.
            company.CallOk("ABDataService", "GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub + "&gst_type=0&party_id=" + party + "&voucher_id=&voucher_date=2026-12-01&vtype=SalesInvoice&pos_party_id=&is_return=0&rate_category_id=");

            Assert.Contains(List("List_Item_Normal?master_id="), i => (string)i["id"] == item);
            Assert.Contains(List("GetItemPropertyList"), i => (string)i["id"] == item);
            Assert.Contains(List("ShortList_ItemWithImage?new_id="), i => (string)i["ID"] == item);
            // The trading item is listed as non-finished, but the PRODUCT-type item is not.
            Assert.Contains(List("ShortList_NonFinishItem?new_id="), i => (string)i["ID"] == item);
            Assert.DoesNotContain(List("ShortList_NonFinishItem?new_id="), i => (string)i["ID"] == product);
            // These lists need only be non-empty. The item group looked up must have "Default" in
            // the search.
            Assert.NotEmpty(List("ShortList_ItemGroupWithImage?new_id="));
            Assert.NotEmpty(List("GetItemGroupInfo?search_value=Default"));
            Assert.NotEmpty(List("ShortList_Manufacturer?new_id="));
            Assert.NotEmpty(List("ShortList_MappingCode?new_id="));
        }

        [Fact]
        public void Item_prices_are_changed_in_the_latest_list_and_the_party_charges_and_metal_rate_shown()
        {
            string category = NewId(), list = NewId(), item = Item("Rice"), party = Party("Customer", "Rice Buyer");
            // The category name carries a suffix so it stays unique across runs.
            company.CallOk("ABDataService", "SaveUpdate_PriceCategory?master_type=PRICE_CATEGORY&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Retail " + category.Substring(0, 6) });
            Assert.Equal("Retail " + category.Substring(0, 6), (string)Shown("Display_PriceCategory?master_type=PRICE_CATEGORY&id=" + category)["name"]);
            // Here effective_from is sent as a plain yyyy-MM-dd string, not in the Microsoft date
            // form.
            company.CallOk("ABDataService", "SaveUpdate_Price?master_type=ITEM_PRICE_SALES&is_new_mode=true", new JObject
                { ["master_id"] = list, ["description"] = "December", ["effective_from"] = "2026-12-01", ["price_category_id"] = category, ["rate_detail"] = new JArray { new JObject { ["item_id"] = item, ["rate"] = 120 } } });
            // GetLatestPriceList includes the list just saved.
            Assert.Contains(List("GetLatestPriceList"), l => (string)l["rate_list_id"] == list);
            // UpdateItemPrice changes the item's rate inside the list with that id and date, from
            // 120 to 99.
            company.CallOk("ABDataService", "UpdateItemPrice", new JObject { ["item_id"] = item, ["sales_rate_list"] = new JArray { new JObject { ["rate_list_id"] = list, ["effective_from"] = "2026-12-01", ["rate"] = 99 } } });
            // For this category, GetLatestRate returns a single row whose rate is the updated 99.
            Assert.Equal(99.0, (double)Shown("GetLatestRate?master_type=ITEM_PRICE_SALES&effective_from=2026-12-31&price_category_id=" + category + "&brand_id=&location_id=")["rate_detail"].Single()["rate"]);

            // The brand is any brand row of the company.
            string metal = NewId(), charges = NewId(), brand_charges = NewId(), brand = company.Scalar("select id from mst_brand where company_id = @c limit 1");
            // A metal rate is saved with only a gold rate.
            company.CallOk("ABDataService", "SaveUpdate_MetalRate?is_new_mode=true", new JObject { ["id"] = metal, ["effective_from"] = "2026-12-01", ["gold_rate"] = 6100 });
            Assert.Equal(6100.0, (double)Shown("DisplayMetalRate?id=" + metal)["gold_rate"]);
            company.CallOk("ABDataService", "SaveUpdate_PartywiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
                { ["master_id"] = charges, ["description"] = "Freight", ["effective_from"] = "2026-12-01", ["detail"] = new JArray { new JObject { ["party_id"] = party, ["misc1_item"] = 5 } } });
            // The party-wise charges come back with one detail row holding the 5 saved.
            Assert.Equal(5.0, (double)Shown("Display_PartywiseCharges?master_type=FormPartywiseChargesFlat&master_id=" + charges)["detail"].Single()["misc1_item"]);
            company.CallOk("ABDataService", "SaveUpdate_PartyBrandwiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
                { ["master_id"] = brand_charges, ["description"] = "Brand freight", ["effective_from"] = "2026-12-01", ["detail"] = new JArray { new JObject { ["party_id"] = party, ["brand_id"] = brand, ["misc1_item"] = 7 } } });
            // In the brand-wise display the details come as a JSON string under detail_json, which
            // is parsed again before Single() takes the one row.
            JToken line = JArray.Parse((string)Shown("Display_PartyBrandwiseCharges?master_type=FormPartywiseChargesFlat&master_id=" + brand_charges)["detail_json"]).Single();
            // Brand and amount are checked together. A double of 7 converts to the string "7", so
            // the expected value is the brand id followed by "|7".
            Assert.Equal(brand + "|7", (string)line["brand_id"] + "|" + (double)line["misc1_item"]);
        }

        [Fact]
        public void A_GSTIN_taken_by_a_party_is_refused_again_and_its_status_turned()
        {
            // Four random digits from 1000 to 9998 give a GSTIN that earlier runs are unlikely to
            // have saved. The party then takes it.
            string gstin = "29AAACB" + new Random().Next(1000, 9999) + "C1Z5", party = Party("Customer", "Mysore Silk", gstin);
            // Asked about a number a party already holds, the check answers with "already exist".
            Assert.Contains("already exist", (string)company.Call("ABDataService", "IsGSTNumberExist?gst_no=" + gstin)["Message"]);
            // Another number that no party in this test holds passes the check.
            company.CallOk("ABDataService", "IsGSTNumberExist?gst_no=29AAACZ0000C1Z5");
            // After one call, inactive_gstn reads "1" for the party.
            company.CallOk("ABDataService", "ActiveInactiveGSTN?party_id=" + party);
            Assert.Equal("1", company.Scalar("select inactive_gstn from mst_party where id = '" + party + "'"));
            string hsn = company.Scalar("select id from mst_gst_classification where company_id = @c limit 1");
            // This check runs only if the company has any HSN classification.
            if (!string.IsNullOrEmpty(hsn)) Assert.Equal(hsn, (string)Shown("Display_GSTClassification?id=" + hsn)["id"]);
            // Only that the reply parses as an object is checked.
            Assert.NotNull(Shown("GetItemTaxInfo?item_id=" + Item("Saree") + "&location_id=" + Location + "&party_id=" + party + "&voucher_date=2026-12-01"));
            // Only success is checked for reading certificates over this period.
            company.CallOk("ABDataService", "GetWithholdTaxCertificate?party_id=" + party + "&from_date=2026-04-01&to_date=2027-03-31");
        }

        [Fact]
        public void Currencies_countries_places_and_locations_are_listed_shown_and_a_new_location_deleted()
        {
            // The INR currency row is looked up in the database and shown by its id.
            Assert.Equal("INR", (string)Shown("Display_Currency?id=" + company.Scalar("select id from mst_currency where company_id = @c and code = 'INR' limit 1"))["code"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetCompleteCurrencyList")), c => (string)c["code"] == "EUR");
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetCompleteCountryList")), c => (string)c["code"] == "IN");
            // GBP is created from the query alone, then given a rate of 105.25.
            company.CallOk("ABDataService", "SaveUpdate_Currency?is_new_mode=true&code=GBP&decimal_digit=2");
            company.CallOk("ABDataService", "SaveUpdate_CurrencyConversionRate?is_new_mode=true", new JObject
                { ["master_id"] = NewId(), ["description"] = "Pound", ["effective_from"] = "2026-12-01", ["rate_detail"] = new JArray { new JObject { ["currency_code"] = "GBP", ["rate"] = 105.25 } } });
            // GetLatestCurrencyConversionRate lists many currencies, and Single() needs exactly
            // one GBP row in it.
            Assert.Equal(105.25, (double)List("GetLatestCurrencyConversionRate?effective_from=2026-12-31").Single(r => (string)r["currency_code"] == "GBP")["rate"]);

            string territory = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Territory?is_new_mode=true", new JObject { ["id"] = territory, ["name"] = "West " + territory.Substring(0, 6) });
            Assert.Equal("West " + territory.Substring(0, 6), (string)Shown("Display_Territory?id=" + territory)["name"]);
            Assert.Contains(List("ShortList_Country?new_id="), c => (string)c["code"] == "IN");
            Assert.Contains(List("ShortList_State?new_id="), s => (string)s["name"] == "Maharashtra");
            // The default location's address reports country "IN".
            Assert.Equal("IN", (string)Shown("GetLocationInfo?location_id=" + Location)["address"]["country"]);

            // The default location is copied under a new id and name, with a blank code and
            // is_default false, then saved as new.
            JObject depot = Shown("Display_Location?location_id=" + Location);
            string id = NewId();
            depot["id"] = id; depot["name"] = "Depot " + id.Substring(0, 6); depot["code_config"] = new JObject { ["code"] = "" }; depot["is_default"] = false;
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", depot);
            // Deleting the new location removes its row.
            company.CallOk("ABDataService", "Delete_Location?id=" + id + "&remark=closed");
            Assert.Equal("0", company.Scalar("select count(*) from mst_location where id = '" + id + "'"));
            // Deleting the default location is refused with this message.
            Assert.Equal("Default Master cannot be deleted", (string)company.Call("ABDataService", "Delete_Location?id=" + Location + "&remark=closed")["Message"]);
        }

        [Fact]
        public void Item_specification_templates_are_listed_and_data_maintenance_runs()
        {
            string group = NewId(), type = NewId(), template = NewId();
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Fit " + group.Substring(0, 6) });
            Assert.Equal("Fit " + group.Substring(0, 6), (string)Shown("Display_ItemSpecificationGroup?id=" + group)["name"]);
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationType?is_new_mode=true", new JObject { ["id"] = type, ["name"] = "Size", ["parent"] = new JObject { ["id"] = group } });
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationTemplate?is_new_mode=true", new JObject
                { ["id"] = template, ["name"] = "Trousers", ["detail"] = new JArray { new JObject { ["id"] = NewId(), ["specification"] = new JObject { ["id"] = type } } } });
            // A template with one specification line is listed with an item_count of 1.
            Assert.Equal(1, (int)List("List_ItemSpecificationTemplate?master_id=" + template).Single()["item_count"]);

            // Both data maintenance types are run one after the other, and only success is
            // checked.
            foreach (AbDataMaintenanceType kind in new[] { AbDataMaintenanceType.UpdateCostPriceInSales, AbDataMaintenanceType.UpdateStockBalance })
                company.CallOk("ABDataService", "DataMaintenance", new JObject { ["type"] = (int)kind });
        }
    }
}
