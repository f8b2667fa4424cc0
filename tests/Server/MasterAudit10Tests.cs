using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Master-data and pricing jobs as a new user runs them, through the running host on the company of the
    /// "Company" collection: an item and a sub item bulk updated through the fields the list offers, a sub item's
    /// own rates, barcode and size, a price category merged into another keeping its price list.
    /// </summary>
    [Collection("Company")]
    public class MasterAudit10Tests
    {
        private readonly CompanyFixture company;

        public MasterAudit10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private static string NewId() => Guid.NewGuid().ToString();
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));

        private string Item(JObject more = null)
        {
            string id = NewId();
            JObject item = new JObject
            {
                ["id"] = id, ["name"] = "Cream " + id.Substring(0, 6), ["sales_rate"] = 250,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            };
            if (more != null) item.Merge(more);
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", item);
            return id;
        }

        private static JObject Change(string id, params string[] fields)
        {
            JArray values = new JArray();
            for (int i = 0; i < fields.Length; i += 2) values.Add(new JObject { ["id"] = fields[i], ["name"] = fields[i + 1] });
            return new JObject { ["id"] = id, ["updated_values"] = values };
        }

        private JObject SubItemInfo(string item, string sub) => Shown("GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub
            + "&gst_type=0&party_id=&voucher_id=&voucher_date=&vtype=SalesInvoice&pos_party_id=&is_return=0&rate_category_id=");

        [Fact]
        public void An_item_and_a_sub_item_are_bulk_updated_through_the_fields_the_list_offers()
        {
            string brand = NewId(), item = Item(), sub = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Brand?is_new_mode=true", new JObject { ["id"] = brand, ["name"] = "Brand " + brand.Substring(0, 6) });
            JArray offered = JArray.Parse(company.CallOk("ABDataService", "GetBulkUpdateFieldList?master_type=ItemMaster"));
            string[] fields = { "brand", brand, "sales_misc_charges_per_unit_1", "4", "udf_1", "Red", "MRP", "300", "wholesale_rate", "220", "Serial_Tracking", "true" };
            Assert.All(fields.Where((f, i) => i % 2 == 0), f => Assert.Contains(offered, o => (string)o["id"] == f));
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=ItemMaster", new JArray(Change(item, fields)));

            JObject shown = Shown("Display_Item?item_id=" + item);
            Assert.Equal(new object[] { brand, 4.0, "Red", 300.0, 220.0, true },
                new object[] { (string)shown["brand_id"], (double)shown["sales_misc_1"], (string)shown["udf_list"][0], (double)shown["mrp"], (double)shown["wholesale_rate"], (bool)shown["serial_tracking"] });
            JObject info = Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0");
            Assert.Equal(new[] { 250.0, 4.0, 220.0 }, new[] { (double)info["rate"], (double)info["misc1"], (double)info["wholesale_rate"] });

            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Cream XL", ["item_id"] = item });
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=SubItemMaster", new JArray(Change(sub, "MRP", "320", "sales_rate", "275")));
            Assert.Equal(new[] { 275.0, 320.0 }, new[] { (double)SubItemInfo(item, sub)["rate"], (double)SubItemInfo(item, sub)["mrp"] });
        }

        [Fact]
        public void A_sub_item_keeps_its_own_rates_barcode_and_size()
        {
            string item = Item(), size = NewId(), sub = NewId();
            company.CallOk("ABDataService", "SaveUpdate_SubItemMasterAttribute?is_new_mode=true", new JObject { ["id"] = size, ["name"] = "XL " + size.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject
            {
                ["id"] = sub, ["name"] = "Cream XL", ["item_id"] = item, ["sales_rate"] = 275, ["purchase_rate"] = 190, ["mrp"] = 320,
                ["barcode"] = "XL" + sub.Substring(0, 8), ["attribute1_id"] = size,
            });
            JObject shown = Shown("Display_SubItem?id=" + sub);
            Assert.Equal(new object[] { 275.0, 190.0, 320.0, "XL" + sub.Substring(0, 8), size },
                new object[] { (double)shown["sales_rate"], (double)shown["purchase_rate"], (double)shown["mrp"], (string)shown["barcode"], (string)shown["attribute1_id"] });
            Assert.Equal(new[] { 275.0, 320.0 }, new[] { (double)SubItemInfo(item, sub)["rate"], (double)SubItemInfo(item, sub)["mrp"] });
        }

        [Fact]
        public void A_price_category_merged_into_another_keeps_its_price_list_for_its_parties()
        {
            string from = NewId(), to = NewId(), party = NewId(), item = Item();
            foreach (string category in new[] { from, to })
                company.CallOk("ABDataService", "SaveUpdate_PriceCategory?master_type=PRICE_CATEGORY&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Dealer " + category.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
                { ["id"] = party, ["name"] = "Dealer " + party.Substring(0, 6), ["price_category_id"] = from, ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN" } });
            company.CallOk("ABDataService", "SaveUpdate_Price?master_type=ITEM_PRICE_SALES&is_new_mode=true", new JObject
            {
                ["master_id"] = NewId(), ["description"] = "Dealers", ["effective_from"] = "2024-04-01", ["price_category_id"] = from,
                ["rate_detail"] = new JArray { new JObject { ["item_id"] = item, ["rate"] = 170 } },
            });
            string look_up = "GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0";
            Assert.Equal(170.0, (double)Shown(look_up)["rate"]);
            company.CallOk("ABDataService", "Merge_Master?master_type=PRICE_CATEGORY_MASTER&from_master_id=" + from + "&to_master_id=" + to);
            Assert.Equal(170.0, (double)Shown(look_up)["rate"]);
        }
    }
}
