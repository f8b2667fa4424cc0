/*
 * Drives a running host's master-data and pricing services end to end in the one company the
 * shared fixture holds. Tests create the records they check under fresh GUID ids and read the
 * results back through the same services or through direct SQL. Small helpers build the JSON
 * bodies that recur: a minimal item, a customer, a bulk-update row and a parsed data-service
 * answer. Each test saves masters or documents, then compares what display, look-up, export or
 * import operations return. Because every test shares the one company, a test that changes a
 * company-wide setting, such as master approval, puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Master-data and pricing jobs as a new user runs them, through the running host on the company of the
    /// "Company" collection: an item and a sub item bulk updated through the fields the list offers, a sub item's
    /// own rates, barcode, size and price list, a price category merged into another keeping its price list, the split of a supply its GST type makes inter-state, a
    /// party's own charges beside its charges for a brand, a purchase typed through the item look-up, a price list of no price category among an item's prices,
    /// an item's purchase rate per, pack unit, barcode prefix and raw material bulk updated, the item groups with images, a ledger merged
    /// into another with an invoice line on it, a new item waiting for its master approver.
    /// </summary>
    [Collection("Company")]
    public class MasterAudit10Tests
    {
        /// <summary>
        /// Handed in by xUnit for the "Company" collection, so every class in that collection works
        /// against the same fixture instance and the same company.
        /// </summary>
        private readonly CompanyFixture company;

        public MasterAudit10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID string that serves as a record id; its first four, six or eight characters
        /// also go into names, which keeps the names of records from different tests and runs
        /// apart.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString();
        /// <summary>
        /// Calls a data-service operation through CallOk and parses its text answer as one JSON
        /// object; operations that answer with an array are parsed with JArray.Parse where they are
        /// called.
        /// </summary>
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));

        /// <summary>
        /// Saves a new item with a sales rate of 250, the first unit whose uqc is NOS and the first
        /// item group the query returns, then returns its id. The name is "Cream " plus the first
        /// six characters of the id, and the export and import tests rebuild that name to find the
        /// item's rows.
        /// </summary>
        private string Item(JObject more = null)
        {
            string id = NewId();
            JObject item = new JObject
            {
                ["id"] = id, ["name"] = "Cream " + id.Substring(0, 6), ["sales_rate"] = 250,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            };
            // With default settings, JObject.Merge replaces a default of the same name and adds
            // new properties, so callers can set a type, a GST classification or another item
            // group; a null argument keeps the defaults.
            if (more != null) item.Merge(more);
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", item);
            return id;
        }

        /// <summary>
        /// Saves a customer of the given name with an Indian billing address and the shipping
        /// address marked as the same, then returns its id; tests that need a state or a price
        /// category on the party build the body themselves.
        /// </summary>
        private string Customer(string name)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
                { ["id"] = id, ["name"] = name, ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN" } });
            return id;
        }

        /// <summary>
        /// The SpreadsheetML main namespace; row, cell and text elements of the xlsx sheets below
        /// are only found when qualified with it.
        /// </summary>
        private static readonly XNamespace Sheet = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// Builds one row of a MasterBulkUpdate request from field ids and values given
        /// alternately: Change(sub, "MRP", "320", "sales_rate", "275") gives updated_values [{id:
        /// MRP, name: 320}, {id: sales_rate, name: 275}]. The count must be even, because an odd
        /// count reads past the end at fields[i + 1] and throws.
        /// </summary>
        private static JObject Change(string id, params string[] fields)
        {
            JArray values = new JArray();
            for (int i = 0; i < fields.Length; i += 2) values.Add(new JObject { ["id"] = fields[i], ["name"] = fields[i + 1] });
            return new JObject { ["id"] = id, ["updated_values"] = values };
        }

        /// <summary>
        /// Looks the sub item up as a sales invoice with every other filter empty, so the rate and
        /// MRP come from the sub item itself rather than from a party, voucher or rate category.
        /// </summary>
        private JObject SubItemInfo(string item, string sub) => Shown("GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub
            + "&gst_type=0&party_id=&voucher_id=&voucher_date=&vtype=SalesInvoice&pos_party_id=&is_return=0&rate_category_id=");

        /// <summary>
        /// Checks first that each field id sent is among those GetBulkUpdateFieldList offers for
        /// items, then that the values come back under Display_Item's own property names and
        /// through the item look-up.
        /// </summary>
        [Fact]
        public void An_item_and_a_sub_item_are_bulk_updated_through_the_fields_the_list_offers()
        {
            // The brand and the attribute are created first, so the bulk update can point at their
            // ids.
            string brand = NewId(), item = Item(), sub = NewId(), shade = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Brand?is_new_mode=true", new JObject { ["id"] = brand, ["name"] = "Brand " + brand.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_ItemMasterAttribute?is_new_mode=true", new JObject { ["id"] = shade, ["name"] = "Ivory " + shade.Substring(0, 6) });
            JArray offered = JArray.Parse(company.CallOk("ABDataService", "GetBulkUpdateFieldList?master_type=ItemMaster"));
            string[] fields = { "brand", brand, "sales_misc_charges_per_unit_1", "4", "udf_1", "Red", "MRP", "300", "wholesale_rate", "220", "Serial_Tracking", "true", "attribute_1", shade };
            // Only the even positions of fields hold field ids; the odd positions hold their
            // values, such as the brand id or "300".
            Assert.All(fields.Where((f, i) => i % 2 == 0), f => Assert.Contains(offered, o => (string)o["id"] == f));
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=ItemMaster", new JArray(Change(item, fields)));

            JObject shown = Shown("Display_Item?item_id=" + item);
            // Values go out as strings ("4", "true") and are read back typed. Bulk field names map
            // to display names: sales_misc_charges_per_unit_1 to sales_misc_1, udf_1 to the first
            // entry of udf_list, and attribute_1 to attribute1_id.
            Assert.Equal(new object[] { brand, 4.0, "Red", 300.0, 220.0, true, shade },
                new object[] { (string)shown["brand_id"], (double)shown["sales_misc_1"], (string)shown["udf_list"][0], (double)shown["mrp"], (double)shown["wholesale_rate"], (bool)shown["serial_tracking"], (string)shown["attribute1_id"] });
            JObject info = Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0");
            // The look-up rate stays at the item's sales rate of 250, while misc1 and
            // wholesale_rate pick up the bulk values 4 and 220.
            Assert.Equal(new[] { 250.0, 4.0, 220.0 }, new[] { (double)info["rate"], (double)info["misc1"], (double)info["wholesale_rate"] });

            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Cream XL", ["item_id"] = item });
            // The sub item is saved with no rates of its own, so 275 and 320 can only come from
            // this bulk update.
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=SubItemMaster", new JArray(Change(sub, "MRP", "320", "sales_rate", "275")));
            // Each SubItemInfo call is a separate request to the host.
            Assert.Equal(new[] { 275.0, 320.0 }, new[] { (double)SubItemInfo(item, sub)["rate"], (double)SubItemInfo(item, sub)["mrp"] });
        }

        /// <summary>
        /// Saves a sub item with rates, a barcode and a size attribute, then checks both its
        /// display and the sub item look-up. The second half gives a price category a price list
        /// that carries one row for the sub item and one for the plain item.
        /// </summary>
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

            // A price list of a category with a row of the sub item gives it to a party of the category.
            string category = NewId(), party = NewId();
            company.CallOk("ABDataService", "SaveUpdate_PriceCategory?master_type=PRICE_CATEGORY&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Bulk " + category.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
                { ["id"] = party, ["name"] = "Bulk " + party.Substring(0, 6), ["price_category_id"] = category, ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN" } });
            // One list holds two rows: 260 for the sub item and 240 for the item with no sub item.
            // The look-ups below must pick 260 for the sub item and 240 for the item, which shows
            // that rows are matched by sub item.
            company.CallOk("ABDataService", "SaveUpdate_Price?master_type=ITEM_PRICE_SALES&is_new_mode=true", new JObject
            {
                ["master_id"] = NewId(), ["description"] = "Bulk", ["effective_from"] = "2024-04-01", ["price_category_id"] = category,
                ["rate_detail"] = new JArray { new JObject { ["item_id"] = item, ["subitem_id"] = sub, ["rate"] = 260 }, new JObject { ["item_id"] = item, ["rate"] = 240 } },
            });
            // With the category's party given, the sub item look-up yields 260 in place of the sub
            // item's own 275 checked above.
            Assert.Equal(260.0, (double)Shown("GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub + "&gst_type=0&party_id=" + party
                + "&voucher_id=&voucher_date=&vtype=SalesInvoice&pos_party_id=&is_return=0&rate_category_id=")["rate"]);
            Assert.Equal(240.0, (double)Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0")["rate"]);
        }

        /// <summary>
        /// The party belongs to from, and only from has a price list. The rate of 170 must still
        /// reach the party after from is merged into to, so the same look-up runs before and after
        /// the merge.
        /// </summary>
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
            // Built once, so the look-ups before and after the merge are exactly the same request.
            string look_up = "GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0";
            Assert.Equal(170.0, (double)Shown(look_up)["rate"]);
            company.CallOk("ABDataService", "Merge_Master?master_type=PRICE_CATEGORY_MASTER&from_master_id=" + from + "&to_master_id=" + to);
            Assert.Equal(170.0, (double)Shown(look_up)["rate"]);
        }

        /// <summary>
        /// An invoice line is posted to a new ledger in the same group as the Sales ledger. After
        /// that ledger is merged into Sales, the displayed line must show Sales by both id and
        /// name.
        /// </summary>
        [Fact]
        public void A_ledger_merged_into_another_leaves_no_invoice_line_on_it()
        {
            // The sales id is read by name, so the company needs a ledger named Sales; the query
            // takes the first match.
            string garments = NewId(), sales = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"), invoice = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = garments, ["name"] = "Garment Sales " + garments.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "GS" + garments.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select under_ledger_group_id from mst_ledger where id = '" + sales + "'"),
            });
            string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // Quantity 2 at 910 makes the line amount, and the bill's taxable total, value and
            // amount, all 1820.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=Sales&is_new_mode=true", new JObject
            {
                ["id"] = invoice, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = Customer("Kiran " + invoice.Substring(0, 6)) }, ["warehouse"] = new JObject { ["id"] = warehouse },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1820, ["bill_value"] = 1820, ["bill_amount"] = 1820 },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 2, ["rate"] = 910, ["amount"] = 1820, ["taxable"] = 1820, ["item"] = new JObject { ["id"] = Item(new JObject { ["type"] = (int)AbItemType.Service }) },
                    ["warehouse"] = new JObject { ["id"] = warehouse }, ["posting_gl"] = new JObject { ["id"] = garments } }),
            });
            // from_master_id is the ledger merged away and to_master_id is the ledger kept.
            company.CallOk("ABDataService", "Merge_Master?master_type=LEDGER_MASTER&from_master_id=" + garments + "&to_master_id=" + sales);
            JToken posting_gl = Shown("Display_Invoice?vtype=Sales&id=" + invoice)["item_detail"][0]["posting_gl"];
            Assert.Equal(new[] { sales, "Sales" }, new[] { (string)posting_gl["id"], (string)posting_gl["name"] });
        }

        /// <summary>
        /// Sets up an 18 per cent classification and a party in Maharashtra. It then looks the item
        /// and a sub item up under four GST types: the default, SEZ, export with tax, and import on
        /// a purchase bill.
        /// </summary>
        [Fact]
        public void A_sale_to_a_SEZ_or_exported_with_tax_and_an_import_take_integrated_tax_from_the_look_ups_in_the_company_state()
        {
            string hsn = NewId(), party = NewId(), sub = NewId(), state = company.Scalar("select id from mst_state where company_id = @c and name = 'Maharashtra' limit 1");
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = hsn, ["name"] = "3304", ["tax_detail"] = new JArray(new JObject
                { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1") } }) });
            string item = Item(new JObject { ["gst_classification_id"] = hsn, ["type"] = (int)AbItemType.Service });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
                { ["id"] = party, ["name"] = "Unit " + party.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN", ["state"] = state } });
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Lotion 1 l", ["item_id"] = item });
            // Each tuple holds a GST type, a voucher type and the expected central and state rate.
            // For 0 the central and state rates are 9 each and integrated is 18 - 2 × 9 = 0; for
            // the other three, central and state are 0 and integrated is 18 - 0 = 18.
            foreach (var kind in new[] { Tuple.Create(0, "SalesInvoice", 9.0), Tuple.Create((int)AbSalesGSTType.SEZ, "SalesInvoice", 0.0),
                Tuple.Create((int)AbSalesGSTType.ExportWithTax, "SalesInvoice", 0.0), Tuple.Create((int)AbPurchaseGSTType.Import, "PurchaseBill", 0.0) })
            {
                JObject info = Shown("GetItemInfo?item_id=" + item + "&gst_type=" + kind.Item1 + "&location_id=&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=&vtype=" + kind.Item2
                    + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0");
                Assert.Equal(new[] { kind.Item3, kind.Item3, 18 - 2 * kind.Item3 }, new[] { (double)info["cgst_tax_rate"], (double)info["sgst_tax_rate"], (double)info["igst_tax_rate"] });
                // Under each type, the sub item look-up must give the same integrated rate as its
                // item.
                info = Shown("GetSubItemInfo?item_id=" + item + "&subitem_id=" + sub + "&gst_type=" + kind.Item1 + "&party_id=" + party + "&voucher_id=&voucher_date=&vtype=" + kind.Item2
                    + "&pos_party_id=&is_return=0&rate_category_id=");
                Assert.Equal(18 - 2 * kind.Item3, (double)info["igst_tax_rate"]);
            }

            // A SEZ invoice to the customer is saved with integrated tax as well.
            string sale = NewId(), ledger = (string)Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0")["posting_gl_id"];
            // Two at 250 give a taxable 500, and 18 per cent of 500 is 90, for a bill of 590. On
            // an SEZ invoice all 90 must land in integrated tax, with central and state at 0.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", new JObject
            {
                ["id"] = sale, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["gst_type"] = (int)AbSalesGSTType.SEZ, ["party"] = new JObject { ["id"] = party },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 500, ["tax_amount_total"] = 90, ["bill_value"] = 590, ["bill_amount"] = 590 },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 2, ["rate"] = 250, ["amount"] = 500, ["taxable"] = 500, ["item"] = new JObject { ["id"] = item },
                    ["posting_gl"] = new JObject { ["id"] = ledger }, ["tax"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1") } }),
            });
            // Single also checks that the saved invoice has exactly one line.
            JToken line = Shown("Display_Invoice?vtype=SalesInvoice&id=" + sale)["item_detail"].Single();
            Assert.Equal(new[] { 0, 0, 90.0 }, new[] { (double)line["cgst_tax_amount"], (double)line["sgst_tax_amount"], (double)line["igst_tax_amount"] });
        }

        /// <summary>
        /// The party has a flat charge of 3 per item and 50 per document, and a later brand charge
        /// of 9 per item. The item carries no brand, so the item look-up must still give 3, and the
        /// party look-up's rate_info must give 3 and 50.
        /// </summary>
        [Fact]
        public void A_party_keeps_its_own_charges_when_it_has_charges_for_a_brand()
        {
            string brand = NewId(), party = NewId(), item = Item();
            company.CallOk("ABDataService", "SaveUpdate_Brand?is_new_mode=true", new JObject { ["id"] = brand, ["name"] = "Brand " + brand.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject
                { ["id"] = party, ["name"] = "Shop " + party.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN" } });
            company.CallOk("ABDataService", "SaveUpdate_PartywiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
                { ["master_id"] = NewId(), ["description"] = "Freight", ["effective_from"] = "2024-04-01", ["detail"] = new JArray { new JObject { ["party_id"] = party, ["misc1_item"] = 3, ["misc1_doc"] = 50 } } });
            company.CallOk("ABDataService", "SaveUpdate_PartyBrandwiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
                { ["master_id"] = NewId(), ["description"] = "Brand freight", ["effective_from"] = "2024-05-01", ["detail"] = new JArray { new JObject { ["party_id"] = party, ["brand_id"] = brand, ["misc1_item"] = 9 } } });
            Assert.Equal(3.0, (double)Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=" + party + "&warehouse_id=&voucher_id=&voucher_date=&vtype=SalesInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0")["misc1"]);
            JToken rates = Shown("GetPartyInfo?party_id=" + party + "&location_id=&voucher_id=&voucher_date=&vtype=SalesInvoice")["rate_info"];
            Assert.Equal(new[] { 3.0, 50.0 }, new[] { (double)rates["misc1_item"], (double)rates["misc1_doc"] });
        }

        /// <summary>
        /// The item look-up for a purchase invoice must name the company's Purchase ledger, read
        /// here by name from mst_ledger. The invoice then posts its line to the ledger id that the
        /// look-up returned.
        /// </summary>
        [Fact]
        public void A_purchase_typed_through_the_item_look_up_posts_to_the_purchase_ledger()
        {
            string item = Item(), vendor = NewId(), warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            JObject info = Shown("GetItemInfo?item_id=" + item + "&gst_type=0&location_id=&party_id=&warehouse_id=&voucher_id=&voucher_date=&vtype=PurchaseInvoice"
                + "&process_id=&pos_party_id=&is_return=0&to_location_id=&rate_category_id=&calling_from=0");
            Assert.Equal(new[] { company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"), "Purchase" },
                new[] { (string)info["posting_gl_id"], (string)info["posting_gl_name"] });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
                { ["id"] = vendor, ["name"] = "Looms " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["country"] = "IN" } });
            // No assertion follows the save; its outcome is left to CallOk.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = vendor }, ["warehouse"] = new JObject { ["id"] = warehouse },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1200, ["bill_value"] = 1200, ["bill_amount"] = 1200 },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 2, ["rate"] = 600, ["amount"] = 1200, ["taxable"] = 1200, ["item"] = new JObject { ["id"] = item },
                    ["warehouse"] = new JObject { ["id"] = warehouse }, ["posting_gl"] = new JObject { ["id"] = info["posting_gl_id"] } }),
            });
        }

        /// <summary>
        /// A sales price list saved without price_category_id must appear among the trouser's sales
        /// rates with an empty category name, carrying the list's id, its description and the
        /// trouser's 1450. It must also appear among the latest price lists.
        /// </summary>
        [Fact]
        public void A_price_list_of_no_price_category_is_shown_among_an_items_prices()
        {
            string shirt = Item(), trouser = Item(), list = NewId(), name = "Retail " + list.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Price?master_type=ITEM_PRICE_SALES&is_new_mode=true", new JObject
            {
                ["master_id"] = list, ["description"] = name, ["effective_from"] = DateTime.Today.ToString("yyyy-MM-dd"),
                ["rate_detail"] = new JArray { new JObject { ["item_id"] = shirt, ["rate"] = 820 }, new JObject { ["item_id"] = trouser, ["rate"] = 1450 } },
            });
            // Single throws if no row, or more than one row, of the new trouser has an empty
            // category name.
            JToken shown = Shown("DisplayItemPrice?item_id=" + trouser + "&sub_item_id=")["sales_rate_list"].Single(r => (string)r["price_category_name"] == "");
            Assert.Equal(new object[] { list, name, 1450.0 }, new object[] { (string)shown["rate_list_id"], (string)shown["rate_list_name"], (double)shown["rate"] });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetLatestPriceList")), r => (string)r["rate_list_id"] == list && (string)r["rate_list_name"] == name);
        }

        /// <summary>
        /// Sends four bulk fields: a purchase rate per of 12, the unit option Both sent as its
        /// integer text, the barcode prefix CR, and is_rm_item given another item's id.
        /// Display_Item returns them as rate_per_purchase, unit_option, barcode_prefix and
        /// rm_item_id.
        /// </summary>
        [Fact]
        public void An_item_is_bulk_updated_in_its_purchase_rate_per_pack_unit_barcode_prefix_and_raw_material()
        {
            string item = Item(), material = Item();
            company.CallOk("ABDataService", "MasterBulkUpdate?master_type=ItemMaster", new JArray(Change(item, "ratePerPur", "12", "separate_pack_unit", ((int)ABUnitOption.Both).ToString(),
                "barcode_prefix", "CR", "is_rm_item", material)));
            JObject shown = Shown("Display_Item?item_id=" + item);
            Assert.Equal(new object[] { 12.0, (int)ABUnitOption.Both, "CR", material },
                new object[] { (double)shown["rate_per_purchase"], (int)shown["unit_option"], (string)shown["barcode_prefix"], (string)shown["rm_item_id"] });
            // The property list must hold the item exactly once, with the same unit_option as the
            // display.
            Assert.Equal((int)ABUnitOption.Both, (int)JArray.Parse(company.CallOk("ABDataService", "GetItemPropertyList")).Single(r => (string)r["id"] == item)["unit_option"]);
        }

        /// <summary>
        /// The asset group is an item group row whose master_type is ASSET_GROUP. The short list
        /// with images must hold the new plain group but not that asset group.
        /// </summary>
        [Fact]
        public void The_item_groups_with_images_are_the_item_groups_only()
        {
            string group = NewId(), assets = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ASSET_GROUP + " limit 1");
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Shirts " + group.Substring(0, 6) });
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemGroupWithImage?new_id="));
            Assert.Contains(listed, g => (string)g["ID"] == group);
            Assert.DoesNotContain(listed, g => (string)g["ID"] == assets);
        }

        /// <summary>
        /// Both export tests go through ExportedLineAmounts, which saves a two-line document and
        /// reads its lines back from the sheet.
        /// </summary>
        [Fact]
        public void A_sales_invoice_is_exported_with_each_lines_amount()
        {
            // The amounts are sorted, so "380.000000" comes before "620.000000" whatever order the
            // sheet rows are in.
            Assert.Equal(new[] { "380.000000", "620.000000" }, ExportedLineAmounts("SaveUpdate_Invoice?vtype=SalesInvoice", "Invoice"));
        }

        [Fact]
        public void A_sales_order_is_exported_with_each_lines_amount()
        {
            // Before, both lines gave the order's 1000.000000 (tr_order's own amount column).
            Assert.Equal(new[] { "380.000000", "620.000000" }, ExportedLineAmounts("SaveUpdate_Order?vtype=SalesOrder", "SalesOrder"));
        }

        // A document of lines of 620 and 380 saved by the operation given, and the detail_amount of its lines in today's export of the kind given.
        private IEnumerable<string> ExportedLineAmounts(string save, string master_type)
        {
            // A service item, whose name of "Cream " plus six characters is what finds its rows in
            // the sheet below.
            string item = Item(new JObject { ["type"] = (int)AbItemType.Service }), today = DateTime.Today.ToString("yyyy-MM-dd"),
                ledger = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1");
            // Each line has quantity 1, so rate, amount and taxable all equal the amount given;
            // 620 + 380 gives the bill totals of 1000.
            Func<int, JObject> line = amount => new JObject { ["id"] = NewId(), ["qty"] = 1, ["rate"] = amount, ["amount"] = amount, ["taxable"] = amount,
                ["item"] = new JObject { ["id"] = item }, ["posting_gl"] = new JObject { ["id"] = ledger } };
            company.CallOk("ABDataService", save + "&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["party"] = new JObject { ["id"] = Customer("Linen " + item.Substring(0, 6)) },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1000, ["bill_value"] = 1000, ["bill_amount"] = 1000 },
                ["item_detail"] = new JArray(line(620), line(380)),
            });
            // Exports only documents dated today, which is the date the document was saved with.
            JObject answer = company.Call("ABImportService", "ExportVoucherToExcel?master_type=" + master_type + "&from_date=" + today + "&to_date=" + today);
            CompanyFixture.Ok(answer);
            // DocumentFile arrives as a JSON array of numbers; each is cast to a byte, and the
            // bytes are opened as the xlsx zip.
            using (var zip = new ZipArchive(new MemoryStream(answer["DocumentFile"].Select(b => (byte)b).ToArray())))
            {
                // A row's cells by their column letters (an empty cell is left out).
                var rows = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).Descendants(Sheet + "row")
                    .Select(r => r.Elements(Sheet + "c").ToDictionary(c => ((string)c.Attribute("r")).TrimEnd("0123456789".ToCharArray()), c => c.Value)).ToList();
                // Row keys are cell references stripped of their digits, so "C7" becomes "C". The
                // header row gives the letters of detail_item and detail_amount, and Single throws
                // if either header is missing or repeated.
                string name = rows[0].Single(c => c.Value == "detail_item").Key, amount = rows[0].Single(c => c.Value == "detail_amount").Key;
                // TryGetValue skips rows with no item cell, but a matching row without an amount
                // cell would throw at r[amount]. ToList builds the list before the zip is
                // disposed.
                return rows.Where(r => r.TryGetValue(name, out string v) && v == "Cream " + item.Substring(0, 6)).Select(r => r[amount]).OrderBy(a => a).ToList();
            }
        }

        /// <summary>
        /// Saves an item column mapping that reads name from column B and defaults sales_rate to
        /// 50. The display must return each setting under its ab_col_name.
        /// </summary>
        [Fact]
        public void An_item_import_mapping_saved_is_shown()
        {
            string format = NewId();
            company.CallOk("ABImportService", "Save_ExcelColumnMapping?vtype=Item&format_id=" + format + "&format_name=Shop&enterprise_specific=false",
                new JArray(new JObject { ["ab_col_name"] = "name", ["excel_col_name"] = "B" }, new JObject { ["ab_col_name"] = "sales_rate", ["default_value"] = "50" }));
            JArray shown = JArray.Parse(company.CallOk("ABImportService", "Display_ExcelColumnMapping?vtype=Item&format_id=" + format));
            Assert.Equal(new[] { "B", "50" }, new[] { (string)shown.Single(c => (string)c["ab_col_name"] == "name")["excel_col_name"],
                (string)shown.Single(c => (string)c["ab_col_name"] == "sales_rate")["default_value"] });
        }

        [Fact]
        public void A_sales_invoice_filled_in_on_its_import_format_is_imported()
        {
            // The group is pinned to one of master type ItemGroup, in place of the first group of
            // any type that Item would choose.
            string item = Item(new JObject { ["type"] = (int)AbItemType.Service,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            // The id is not kept, because the import names the party by its name.
            Customer("Weaver " + item.Substring(0, 6));
            JObject row = new JObject();
            // row is replaced on each pass, so its keys come from the SalesInvoice format
            // downloaded last; the other two formats only have to download and open. Each text
            // element of the sheet becomes a property with an empty value, and a repeated text
            // would make the JObject constructor throw.
            foreach (string document in new[] { "PurchaseInvoice", "CreditNote", "SalesInvoice" })
                using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=" + document + "&format="))))))
                    row = new JObject(XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).Descendants(Sheet + "t").Select(t => new JProperty(t.Value, "")));
            // Fills today's date as dd/MM/yyyy and two at 310 for 620, posted to Sales, with the
            // party and item given by name; every other header stays empty.
            row.Merge(new JObject { ["vno"] = "W" + item.Substring(0, 6), ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Weaver " + item.Substring(0, 6),
                ["detail_item"] = "Cream " + item.Substring(0, 6), ["detail_qty"] = "2", ["detail_rate"] = "310", ["detail_amount"] = "620", ["detail_posting_gl"] = "Sales" });
            // The single row is sent as a JSON array serialised into one string value.
            JObject answer = company.Call("ABImportService", "Import_Transaction?vtype=SalesInvoice&format=&from_date=&to_date=", new JValue(new JArray(row).ToString()));
            Assert.Equal("Sales Invoice Import Result: Success 1", (string)answer["Message"]);
            // The item is new, so the query finds only this import's line; its amount comes back
            // as text with six decimals.
            Assert.Equal("620.000000", company.Scalar("select amount from tr_invoice_detail where company_id = @c and item_id = '" + item + "'"));
        }

        [Fact]
        public void A_new_item_waits_for_its_master_approver_until_approved()
        {
            string approver = NewId(), item = "";
            // Builds the item approval setup for the given approver with an empty alternate;
            // setup("") clears the approver again.
            Func<string, JObject> setup = user => new JObject { ["master_type"] = (int)AbMenuMaster.Item, ["user"] = new JObject { ["id"] = user }, ["alternate_user"] = new JObject { ["id"] = "" } };
            company.CallOk("ABConfigurationService", "Save_MasterApprovalConfiguration", setup(approver));
            // The finally clears the approver whether or not an assertion fails, so the other
            // tests in the shared company do not run under it.
            try
            {
                item = Item();
                // Single finds the new item among the approver's pending masters, and its auth_id
                // is sent back with the approval.
                JToken waiting = JArray.Parse(company.CallOk("ABDataService", "GetPendingVoucherForApproval?user_id=" + approver + "&pending_type=Master")).Single(r => (string)r["vid"] == item);
                Assert.Equal("2", company.Scalar("select approval_status from mst_item where id = '" + item + "'"));
                company.CallOk("ABDataService", "SaveVoucherApproval", new JArray(new JObject
                    { ["vtype"] = (int)AbMenuMaster.Item, ["vid"] = item, ["auth_id"] = waiting["auth_id"], ["status"] = (int)AbApprovalStatus.Approved }));
            }
            finally
            {
                company.CallOk("ABConfigurationService", "Save_MasterApprovalConfiguration", setup(""));
            }
            // Read after the reset: the item approved above must now have status 1, where it had 2
            // while waiting.
            Assert.Equal("1", company.Scalar("select approval_status from mst_item where id = '" + item + "'"));
        }

        /// <summary>
        /// Saves a city under the Maharashtra state and a warehouse whose address points at it; the
        /// warehouse display must show the city's name.
        /// </summary>
        [Fact]
        public void A_warehouse_is_shown_with_its_city_name()
        {
            string state = company.Scalar("select id from mst_state where company_id = @c and name = 'Maharashtra' limit 1"), city = NewId(), warehouse = NewId();
            company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = city, ["name"] = "Aurangabad " + city.Substring(0, 4), ["parent"] = state });
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject
                { ["id"] = warehouse, ["name"] = "Waluj " + warehouse.Substring(0, 4), ["address"] = new JObject { ["country"] = "IN", ["state"] = state, ["city"] = city } });
            Assert.Equal("Aurangabad " + city.Substring(0, 4), (string)Shown("Display_Warehouse?warehouse_id=" + warehouse)["address"]["city_name"]);
        }
    }
}
