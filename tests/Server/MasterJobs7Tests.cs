using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Masters jobs as a new user does them, through the running host on the company of the "Company" collection:
    /// attributes switched on in the setups and used on documents, item masters used by an item, party and
    /// other masters saved, changed, listed and deleted.
    /// </summary>
    [Collection("Company")]
    public class MasterJobs7Tests
    {
        private readonly CompanyFixture company;

        public MasterJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string NewId() => Guid.NewGuid().ToString();
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));
        private JArray List(string operation) => JArray.Parse(company.CallOk("ABDataService", operation) ?? "[]");
        private string Setup(string kind) => "Update_Company" + kind + "Setup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;

        [Fact]
        public void Item_and_ledger_attributes_switched_on_in_the_setups_are_listed_and_an_attribute_used_on_a_purchase_stays()
        {
            // The first item document, item master and sub item attribute and the first ledger attribute are named in the setups.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId));
            foreach (var field in new[] { Tuple.Create("item_document_attribute", "Colour"), Tuple.Create("item_master_attribute", "Material"), Tuple.Create("sub_item_master_attribute", "Size") })
            {
                inventory[field.Item1][0]["caption"] = field.Item2; inventory[field.Item1][0]["is_applicable"] = true; inventory[field.Item1][0]["allow_blank"] = true;
            }
            inventory["item_document_attribute"][1]["caption"] = "Fabric"; inventory["item_document_attribute"][1]["is_applicable"] = true; inventory["item_document_attribute"][1]["allow_blank"] = true;
            company.CallOk("ABConfigurationService", Setup("Inventory"), inventory);
            JObject finance = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyFinanceSetup?company_id=" + company.CompanyId));
            finance["ledger_document_attribute"][0]["caption"] = "Zone"; finance["ledger_document_attribute"][0]["is_applicable"] = true; finance["ledger_document_attribute"][0]["allow_blank"] = true;
            company.CallOk("ABConfigurationService", Setup("Finance"), finance);
            Assert.Equal("Colour", (string)JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId))["item_document_attribute"][0]["caption"]);

            string colour = NewId();
            foreach (var kind in new[] { Tuple.Create("ItemAttribute", "ItemAttribute1_MasterItem", colour), Tuple.Create("ItemMasterAttribute", "ItemMasterAttribute1_MasterItem", NewId()),
                Tuple.Create("SubItemMasterAttribute", "SubItemMasterAttribute1_MasterItem", NewId()), Tuple.Create("LedgerAttribute", "LedgerAttribute1_Masteritem", NewId()) })
            {
                string name = kind.Item1.Substring(0, 4) + " " + kind.Item3.Substring(0, 6);
                company.CallOk("ABDataService", "SaveUpdate_" + kind.Item1 + "?is_new_mode=true", new JObject { ["id"] = kind.Item3, ["name"] = name, ["sequence"] = 1 });
                Assert.Contains(List("ShortList?master_list_type=" + kind.Item2 + "&new_id=&master_type=" + kind.Item1), a => (string)a["ID"] == kind.Item3 && (string)a["name"] == name);
            }
            // The second attribute's list is its own.
            string silk = NewId();
            company.CallOk("ABDataService", "SaveUpdate_ItemAttribute?is_new_mode=true", new JObject { ["id"] = silk, ["name"] = "Silk " + silk.Substring(0, 6), ["sequence"] = 2 });
            JArray fabrics = List("ShortList?master_list_type=ItemAttribute2_MasterItem&new_id=&master_type=ItemAttribute");
            Assert.Contains(fabrics, a => (string)a["ID"] == silk);
            Assert.DoesNotContain(fabrics, a => (string)a["ID"] == colour);

            // A purchase line takes the colour; the stock keeps it and the colour can no longer be deleted.
            string item = NewId(), vendor = NewId(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Saree " + item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject { ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6) });
            string purchase = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", new JObject
            {
                ["id"] = purchase, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = vendor },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") }, ["warehouse"] = new JObject { ["id"] = warehouse },
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 3000, ["bill_value"] = 3000, ["bill_amount"] = 3000 },
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["qty"] = 2, ["rate"] = 1500, ["amount"] = 3000, ["taxable"] = 3000, ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["warehouse"] = new JObject { ["id"] = warehouse }, ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1") },
                    ["attribute_list"] = new JArray(new JObject { ["id"] = colour }, new JObject(), new JObject(), new JObject(), new JObject()),
                }),
            });
            Assert.Equal(colour, (string)Shown("Display_Invoice?vtype=PurchaseInvoice&id=" + purchase)["item_detail"][0]["attribute_list"][0]["id"]);
            Assert.Equal("Reference exist cannot be deleted", (string)company.Call("ABDataService", "Delete_Document?master_type=ItemAttribute&id=" + colour + "&remark=wrong")["Message"]);
        }
    }
}
