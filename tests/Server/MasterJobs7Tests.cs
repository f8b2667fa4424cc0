/*
 * Drives the host end to end through the shared CompanyFixture: each fact saves masters with
 * SaveUpdate_ operations, reads them back through Display_ and ShortList, names them on invoices,
 * then checks what Delete_Document answers. Configuration setups are read whole, a few slots are
 * changed and the whole object is sent back, so the remaining fields stay as shown. Every record
 * gets a fresh GUID, and names carry a six-character tag cut from one, so names from separate runs
 * differ. Setups changed here stay on the company and are seen by later facts in the same
 * collection.
 */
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
    /// other masters saved, changed, listed and deleted, expense heads numbered, the purchase setup's text and number fields kept.
    /// </summary>
    [Collection("Company")]
    public class MasterJobs7Tests
    {
        /// <summary>
        /// The fixture shared by every class in the "Company" collection. xUnit hands each class
        /// the same instance, and facts in one collection do not run in parallel, so master and
        /// setup changes made here carry over between facts.
        /// </summary>
        private readonly CompanyFixture company;

        public MasterJobs7Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Full GUID text, such as "3f2a9c1e-...". Tests use the whole string as a record id and
        /// its first six characters as a name tag.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString();
        /// <summary>
        /// Parses the text returned by company.CallOk on the data service as one JSON object; used
        /// for Display_ reads.
        /// </summary>
        private JObject Shown(string operation) => JObject.Parse(company.CallOk("ABDataService", operation));
        /// <summary>
        /// The same for list reads. A null result becomes "[]", so an absent list is read as an
        /// empty array.
        /// </summary>
        private JArray List(string operation) => JArray.Parse(company.CallOk("ABDataService", operation) ?? "[]");
        /// <summary>
        /// Builds the update operation for a setup kind from the logged-in enterprise and the
        /// fixture's company. Setup("Finance") gives
        /// "Update_CompanyFinanceSetup?enterprise_id=&lt;enterprise&gt;&amp;company_id=&lt;company&gt;".
        /// </summary>
        private string Setup(string kind) => "Update_Company" + kind + "Setup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;

        /// <summary>
        /// Reads the finance setup, turns slot 0 of its ledger document attributes into an
        /// applicable, blank-allowed "Zone", and sends the whole object back. Both the attribute
        /// fact and the zone fact call it, so each stands on its own; xUnit does not fix the order
        /// of facts within a class.
        /// </summary>
        private void SwitchOnTheFirstLedgerAttribute()
        {
            JObject finance = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyFinanceSetup?company_id=" + company.CompanyId));
            finance["ledger_document_attribute"][0]["caption"] = "Zone"; finance["ledger_document_attribute"][0]["is_applicable"] = true; finance["ledger_document_attribute"][0]["allow_blank"] = true;
            company.CallOk("ABConfigurationService", Setup("Finance"), finance);
        }

        [Fact]
        public void Item_and_ledger_attributes_switched_on_in_the_setups_are_listed_and_an_attribute_used_on_a_purchase_stays()
        {
            // The first item document, item master and sub item attribute and the first ledger attribute are named in the setups.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId));
            // Each pair names a setup field and the caption for its slot 0. All three slots are
            // also made applicable and allowed blank, so documents may leave them empty.
            foreach (var field in new[] { Tuple.Create("item_document_attribute", "Colour"), Tuple.Create("item_master_attribute", "Material"), Tuple.Create("sub_item_master_attribute", "Size") })
            {
                inventory[field.Item1][0]["caption"] = field.Item2; inventory[field.Item1][0]["is_applicable"] = true; inventory[field.Item1][0]["allow_blank"] = true;
            }
            // The second item document slot is switched on too, as "Fabric"; the ItemAttribute2
            // list below reads this slot.
            inventory["item_document_attribute"][1]["caption"] = "Fabric"; inventory["item_document_attribute"][1]["is_applicable"] = true; inventory["item_document_attribute"][1]["allow_blank"] = true;
            company.CallOk("ABConfigurationService", Setup("Inventory"), inventory);
            SwitchOnTheFirstLedgerAttribute();
            // Reading the setup again shows the update was stored, not just accepted.
            Assert.Equal("Colour", (string)JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId))["item_document_attribute"][0]["caption"]);

            string colour = NewId();
            // Each triple is a save kind, the ShortList list type for its first slot, and the new
            // record's id. The colour id is kept aside because the purchase below uses it.
            foreach (var kind in new[] { Tuple.Create("ItemAttribute", "ItemAttribute1_MasterItem", colour), Tuple.Create("ItemMasterAttribute", "ItemMasterAttribute1_MasterItem", NewId()),
                Tuple.Create("SubItemMasterAttribute", "SubItemMasterAttribute1_MasterItem", NewId()), Tuple.Create("LedgerAttribute", "LedgerAttribute1_Masteritem", NewId()) })
            {
                // Four letters of the kind and six of the id: "ItemAttribute" with an id starting
                // "3f2a9c1e" gives "Item 3f2a9c".
                string name = kind.Item1.Substring(0, 4) + " " + kind.Item3.Substring(0, 6);
                // sequence 1 places the master in the first attribute slot, which is why it must
                // appear in the list for slot 1.
                company.CallOk("ABDataService", "SaveUpdate_" + kind.Item1 + "?is_new_mode=true", new JObject { ["id"] = kind.Item3, ["name"] = name, ["sequence"] = 1 });
                // ShortList rows carry the id under "ID", not "id" as in saved bodies; both the id
                // and the name must match.
                Assert.Contains(List("ShortList?master_list_type=" + kind.Item2 + "&new_id=&master_type=" + kind.Item1), a => (string)a["ID"] == kind.Item3 && (string)a["name"] == name);
            }
            // The second attribute's list is its own.
            string silk = NewId();
            // Same kind but sequence 2, so it belongs to the "Fabric" slot.
            company.CallOk("ABDataService", "SaveUpdate_ItemAttribute?is_new_mode=true", new JObject { ["id"] = silk, ["name"] = "Silk " + silk.Substring(0, 6), ["sequence"] = 2 });
            // Only the second slot's rows come back, so the silk is there and the colour, saved
            // with sequence 1, is not.
            JArray fabrics = List("ShortList?master_list_type=ItemAttribute2_MasterItem&new_id=&master_type=ItemAttribute");
            Assert.Contains(fabrics, a => (string)a["ID"] == silk);
            Assert.DoesNotContain(fabrics, a => (string)a["ID"] == colour);

            // A purchase line takes the colour; the stock keeps it and the colour can no longer be deleted.
            string item = NewId(), vendor = NewId(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // A stock item in the first item group of menu type ItemGroup, with the NOS unit as
            // its stock unit.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Saree " + item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject { ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6) });
            string purchase = NewId();
            // Quantity 2 at rate 1500 gives 3000. That figure is repeated as the line amount and
            // taxable value and as the bill's taxable total, value and amount. attribute_list has
            // five entries with only position 0 filled, and position 0 lines up with the "Colour"
            // slot.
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
            // The shown invoice returns the colour at position 0 of its line's attribute list.
            Assert.Equal(colour, (string)Shown("Display_Invoice?vtype=PurchaseInvoice&id=" + purchase)["item_detail"][0]["attribute_list"][0]["id"]);
            // Uses Call rather than CallOk because a refusal is the expected answer here; the
            // message is compared word for word.
            Assert.Equal("Reference exist cannot be deleted", (string)company.Call("ABDataService", "Delete_Document?master_type=ItemAttribute&id=" + colour + "&remark=wrong")["Message"]);
        }
        /// <summary>
        /// Writes a fresh id into the body in place and saves it as new. The caller's JObject keeps
        /// that id, so the same object can later be sent again as an update.
        /// </summary>
        private string Saved(string kind, JObject body)
        {
            string id = NewId();
            body["id"] = id;
            company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", body);
            return id;
        }

        /// <summary>
        /// Attempts a delete with a fixed remark and returns only the message text, to compare with
        /// the server's refusal wording.
        /// </summary>
        private string Refused(string master_type, string id) => (string)company.Call("ABDataService", "Delete_Document?master_type=" + master_type + "&id=" + id + "&remark=wrong")["Message"];

        [Fact]
        public void An_items_category_brand_unit_and_templates_are_saved_changed_shown_on_it_and_kept_while_it_uses_them()
        {
            // The first item group of the ItemGroup menu type and the NOS unit, both found in the
            // database. tag is the six-character suffix on every name below.
            string group = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1");
            string nos = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), tag = NewId().Substring(0, 6);
            string gasket = Saved("Item", new JObject { ["name"] = "Gasket " + tag, ["stock_unit_id"] = nos, ["item_group_id"] = group });
            string category = Saved("ItemCategory", new JObject { ["name"] = "Cookware " + tag });
            string brand = Saved("Brand", new JObject { ["name"] = "Hawkins " + tag });
            // A second unit with sequence 2; its description and misc1 are read back below.
            string carton = Saved("ItemUnit", new JObject { ["name"] = "C" + tag, ["description"] = "Carton", ["misc1"] = "CTN", ["sequence"] = 2 });
            // Both templates list the gasket as their only detail row, and each row has its own
            // id.
            string free = Saved("FreeItemTemplate", new JObject { ["name"] = "Free gasket " + tag, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = gasket }, ["qty"] = 1 }) });
            JObject spares = new JObject { ["name"] = "Spares " + tag, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = gasket }, ["qty"] = 2, ["rate"] = 50 }) };
            // Saved has written the template's id into spares; the update near the end relies on
            // that.
            string suggested = Saved("SuggestedItemTemplate", spares);
            // A change of name is kept.
            company.CallOk("ABDataService", "SaveUpdate_ItemCategory?is_new_mode=false", new JObject { ["id"] = category, ["name"] = "Kitchen " + tag });
            Assert.Equal("Kitchen " + tag, (string)Shown("Display_ItemCategory?id=" + category)["name"]);
            Assert.Equal("Hawkins " + tag, (string)Shown("Display_Brand?id=" + brand)["name"]);
            JObject unit = Shown("Display_ItemUnit?id=" + carton);
            // The sequence is compared as text, so the integer 2 shown by the server reads as "2".
            Assert.Equal(new[] { "Carton", "CTN", "2" }, new[] { (string)unit["description"], (string)unit["misc1"], (string)unit["sequence"] });
            Assert.Equal(50, (double)Shown("Display_SuggestedItemTemplate?id=" + suggested)["detail"][0]["rate"]);

            // Cooker uses carton as its stock unit and links the category, the brand and both
            // templates, so all five are now in use.
            string cooker = Saved("Item", new JObject { ["name"] = "Cooker " + tag, ["stock_unit_id"] = carton, ["item_group_id"] = group, ["item_category_id"] = category,
                ["brand_id"] = brand, ["free_template_id"] = free, ["suggested_template_id"] = suggested });
            JObject shown = Shown("Display_Item?item_id=" + cooker);
            Assert.Equal(new[] { category, brand, carton, free, suggested },
                new[] { (string)shown["item_category_id"], (string)shown["brand_id"], (string)shown["stock_unit_id"], (string)shown["free_template_id"], (string)shown["suggested_template_id"] });
            // The delete master types are not always the save kinds: the unit saved as "ItemUnit"
            // is deleted as "Item_Unit".
            foreach (var used in new[] { Tuple.Create("ItemCategory", category), Tuple.Create("Brand", brand), Tuple.Create("Item_Unit", carton),
                Tuple.Create("FreeItemTemplate", free), Tuple.Create("SuggestedItemTemplate", suggested) })
            {
                Assert.Equal("Reference exist cannot be deleted", Refused(used.Item1, used.Item2));
            }
            // The template the item uses is changed all the same.
            spares["detail"][0]["rate"] = 60;
            company.CallOk("ABDataService", "SaveUpdate_SuggestedItemTemplate?is_new_mode=false", spares);
            // Single() requires exactly one detail row, so the update replaced the row rather than
            // adding a second one.
            Assert.Equal(60, (double)Shown("Display_SuggestedItemTemplate?id=" + suggested)["detail"].Single()["rate"]);
            // Unused, the same masters go.
            string spare_category = Saved("ItemCategory", new JObject { ["name"] = "Spare " + tag }), spare_set = Saved("ItemSetTemplate", new JObject { ["name"] = "Set " + tag,
                ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = gasket } }) });
            company.CallOk("ABDataService", "Delete_Document?master_type=ItemCategory&id=" + spare_category + "&remark=spare");
            company.CallOk("ABDataService", "Delete_Document?master_type=ItemSetTemplate&id=" + spare_set + "&remark=spare");
            // A read of the deleted category returns the NoRecordFound code.
            Assert.Equal((int)APIReturnCode.NoRecordFound, (int)company.Call("ABDataService", "Display_ItemCategory?id=" + spare_category)["ReturnCode"]);
            // The set template is checked in its table directly. The count comes back as text, so
            // an absent row reads "0".
            Assert.Equal("0", company.Scalar("select count(*) from mst_itemset_template where id = '" + spare_set + "'"));
        }

        [Fact]
        public void A_transporter_agent_sales_executive_and_payment_terms_are_saved_changed_and_kept_while_a_sales_invoice_names_them()
        {
            string tag = NewId().Substring(0, 6);
            // A GST number of only nine characters is refused, and only the start of the message
            // is compared.
            Assert.StartsWith("Invalid GST No.", (string)company.Call("ABDataService", "SaveUpdate_Transporter?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Gati " + tag, ["gst_no"] = "27AAACB12" })["Message"]);
            // The GST number is given in lower case; the display below returns it upper-cased.
            string transporter = Saved("Transporter", new JObject { ["name"] = "Gati " + tag, ["gst_no"] = "27aaacg1234c1z5", ["website_url"] = "https://track.example" });
            // commission_rate is 2.5 here; the update below sets it to 3.
            string agent = Saved("Agent", new JObject { ["name"] = "Ramesh " + tag, ["commission_rate"] = 2.5, ["rate_on"] = 1, ["amount_type"] = 1 });
            string executive = Saved("SalesExecutive", new JObject { ["name"] = "Sunil " + tag, ["phone"] = "9822000000", ["email"] = "sunil@example.com", ["commission_rate"] = 1.5 });
            string terms = Saved("PaymentTerms", new JObject { ["name"] = "Net 30 " + tag, ["credit_days"] = 30, ["advance_required"] = true, ["advance_per"] = 10 });
            // The update body carries only id, name and rate. The display checks the rate, and the
            // invoice later shows the new name.
            company.CallOk("ABDataService", "SaveUpdate_Agent?is_new_mode=false", new JObject { ["id"] = agent, ["name"] = "Ramesh Shah " + tag, ["commission_rate"] = 3 });
            Assert.Equal("27AAACG1234C1Z5", (string)Shown("Display_Transporter?id=" + transporter)["gst_no"]);
            Assert.Equal(3, (double)Shown("Display_Agent?id=" + agent)["commission_rate"]);
            Assert.Equal("sunil@example.com", (string)Shown("Display_SalesExecutive?id=" + executive)["email"]);
            Assert.Equal(30, (int)Shown("Display_PaymentTerms?id=" + terms)["credit_days"]);
            // Transporters are listed under master type FormTransporter, the same type their
            // delete uses below.
            Assert.Contains(List("ShortList?master_list_type=Transporter&new_id=&master_type=FormTransporter"), t => (string)t["ID"] == transporter);

            string unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // A service item. The invoice names no warehouse on its header or its line, unlike the
            // purchase in the attribute fact.
            string service = Saved("Item", new JObject { ["name"] = "Delivery " + tag, ["type"] = (int)AbItemType.Service, ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            string customer = NewId(), sale = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Hotel " + tag });
            // One unit at 500 gives the 500 repeated as amount, taxable value and bill figures.
            // The agent, salesman, payment term and the transporter under
            // logistic.shipping_company are given by id only.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", new JObject
            {
                ["id"] = sale, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = customer },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["agent"] = new JObject { ["id"] = agent }, ["salesman"] = new JObject { ["id"] = executive }, ["payment_term"] = new JObject { ["id"] = terms },
                ["logistic"] = new JObject { ["shipping_company"] = new JObject { ["id"] = transporter }, ["vehicle_no"] = "MH15AB1234" },
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 500, ["bill_value"] = 500, ["bill_amount"] = 500 },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 1, ["rate"] = 500, ["amount"] = 500, ["taxable"] = 500, ["item"] = new JObject { ["id"] = service },
                    ["unit"] = new JObject { ["id"] = unit }, ["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1") } }),
            });
            // The display fills in each linked master's name.
            JObject invoice = Shown("Display_Invoice?vtype=SalesInvoice&id=" + sale);
            // The expected agent name is the one set by the update, not the one from the first
            // save.
            Assert.Equal(new[] { "Ramesh Shah " + tag, "Sunil " + tag, "Net 30 " + tag, "Gati " + tag },
                new[] { (string)invoice["agent"]["name"], (string)invoice["salesman"]["name"], (string)invoice["payment_term"]["name"], (string)invoice["logistic"]["shipping_company"]["name"] });
            Assert.Equal("Reference exist cannot be deleted", Refused("FormTransporter", transporter));
            Assert.Equal("Reference exist cannot be deleted", Refused("Agent", agent));
            // The sales executive's refusal has its own wording and uses the master type
            // SalesExecutiveMaster.
            Assert.Equal("Salesman Exist in Invoice, cannot delete", Refused("SalesExecutiveMaster", executive));
            Assert.Equal("Reference exist cannot be deleted", Refused("PaymentTerm", terms));
        }

        [Fact]
        public void Bank_references_expense_heads_and_payment_stages_are_saved_changed_listed_and_deleted()
        {
            // Each triple is the kind used in SaveUpdate_ and Display_, the ShortList list type,
            // and the master type used both by ShortList and by Delete_Document.
            foreach (var kind in new[] { Tuple.Create("BankRef", "BankReference", "BankRef"), Tuple.Create("ExpenseHeadMaster", "ExpenseHead", "ExpenseHeadMaster"),
                Tuple.Create("PaymentStage", "PaymentStage", "PaymentStage") })
            {
                // description "first" is sent only with the first save; the update body leaves it
                // out.
                string tag = NewId().Substring(0, 6), id = Saved(kind.Item1, new JObject { ["name"] = kind.Item1 + " " + tag, ["description"] = "first", ["sequence"] = 1 });
                company.CallOk("ABDataService", "SaveUpdate_" + kind.Item1 + "?is_new_mode=false", new JObject { ["id"] = id, ["name"] = kind.Item1 + " 2 " + tag, ["sequence"] = 1 });
                Assert.Equal(kind.Item1 + " 2 " + tag, (string)Shown("Display_" + kind.Item1 + "?id=" + id)["name"]);
                // The renamed record still appears in its short list before it is deleted.
                Assert.Contains(List("ShortList?master_list_type=" + kind.Item2 + "&new_id=&master_type=" + kind.Item3), m => (string)m["ID"] == id);
                // Nothing refers to the record, so the delete succeeds and the next read returns
                // NoRecordFound.
                company.CallOk("ABDataService", "Delete_Document?master_type=" + kind.Item3 + "&id=" + id + "&remark=closed");
                Assert.Equal((int)APIReturnCode.NoRecordFound, (int)company.Call("ABDataService", "Display_" + kind.Item1 + "?id=" + id)["ReturnCode"]);
            }
        }
        [Fact]
        public void Expense_heads_saved_without_a_code_are_numbered_one_after_the_other()
        {
            // Each name is saved with no code, and then its display's code_config.code_no is read.
            // ToArray runs the Select in order, so codes[0] belongs to Courier. If Courier gets 7,
            // Postage must get 8.
            int[] codes = new[] { "Courier", "Postage" }.Select(name => (int)Shown("Display_ExpenseHeadMaster?id=" + Saved("ExpenseHeadMaster", new JObject { ["name"] = name + " " + NewId().Substring(0, 6) }))["code_config"]["code_no"]).ToArray();
            // Consecutive numbers hold only if no other expense head is numbered between the two
            // saves; facts in the collection run one at a time.
            Assert.Equal(codes[0] + 1, codes[1]);
        }

        [Fact]
        public void Text_and_number_fields_of_the_purchase_setup_sent_as_shown_keep_their_types()
        {
            // An unused slot is shown linked to no master (field_master_type None); the fields are sent so.
            JObject purchase = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyPurchaseSetup?company_id=" + company.CompanyId));
            // Slot 0 becomes a Text field and slot 1 a Number field; every other slot is sent back
            // as shown.
            purchase["purchase_document_udf"][0]["caption"] = "Vehicle no"; purchase["purchase_document_udf"][0]["field_type"] = (int)ABCustomFieldValueType.Text;
            purchase["purchase_document_udf"][1]["caption"] = "Weight"; purchase["purchase_document_udf"][1]["field_type"] = (int)ABCustomFieldValueType.Number;
            company.CallOk("ABConfigurationService", Setup("Purchase"), purchase);
            JArray shown = (JArray)JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyPurchaseSetup?company_id=" + company.CompanyId))["purchase_document_udf"];
            // Slots are found by caption, not by position, so the order in which the server
            // returns them does not matter. Single fails if a caption is in no slot or in more
            // than one.
            Assert.Equal(new[] { (int)ABCustomFieldValueType.Text, (int)ABCustomFieldValueType.Number }, new[] { "Vehicle no", "Weight" }.Select(c => (int)shown.Single(f => (string)f["caption"] == c)["field_type"]));
        }

        [Fact]
        public void A_specification_and_its_value_are_kept_while_a_template_and_an_item_use_them_and_go_when_unused()
        {
            // A chain of masters: the group, a Size type under it through parent, and a Large
            // value under that type through specification.
            string tag = NewId().Substring(0, 6), group = Saved("ItemSpecificationGroup", new JObject { ["name"] = "Fit " + tag });
            string size = Saved("ItemSpecificationType", new JObject { ["name"] = "Size " + tag, ["parent"] = new JObject { ["id"] = group } });
            string large = Saved("ItemSpecificationValue", new JObject { ["name"] = "Large " + tag, ["specification"] = new JObject { ["id"] = size } });
            // The template's only row names the Size type, which keeps the type in use.
            Saved("ItemSpecificationTemplate", new JObject { ["name"] = "Shirt " + tag, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["specification"] = new JObject { ["id"] = size } }) });
            string shirt = Saved("Item", new JObject { ["name"] = "Shirt " + tag, ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            // Maps the shirt item to Size with Large as the value; this mapping keeps the value in
            // use.
            company.CallOk("ABDataService", "Save_ItemSpecification", new JObject { ["id"] = NewId(), ["item_id"] = shirt, ["specification_id"] = size, ["value_id"] = large, ["value"] = "Large", ["sequence"] = 1 });
            // The two refusals name the two holders: the template for the type and the item
            // mapping for the value.
            Assert.Equal("Specification Tag in Template, cannot be deleted", Refused("ItemSpecificationType", size));
            Assert.Equal("Specification Value Tag in Mapping, cannot be deleted", Refused("ItemSpecificationValue", large));
            // Medium, under the same type, is never used, so it can be deleted.
            string medium = Saved("ItemSpecificationValue", new JObject { ["name"] = "Medium " + tag, ["specification"] = new JObject { ["id"] = size } });
            company.CallOk("ABDataService", "Delete_Document?master_type=ItemSpecificationValue&id=" + medium + "&remark=unused");
            Assert.Equal((int)APIReturnCode.NoRecordFound, (int)company.Call("ABDataService", "Display_ItemSpecificationValue?id=" + medium)["ReturnCode"]);
        }
        [Fact]
        public void A_zone_given_on_a_sales_invoice_stays_on_the_posting_of_a_ledger_that_takes_it_and_the_zone_is_kept()
        {
            // Switches the zone slot on here, so this fact does not depend on which other facts
            // ran before it.
            SwitchOnTheFirstLedgerAttribute();
            // sequence 1 puts the zone in the first ledger attribute slot.
            string tag = NewId().Substring(0, 6), zone = Saved("LedgerAttribute", new JObject { ["name"] = "West " + tag, ["sequence"] = 1 });
            // Five flags, one for each attribute slot, with only the first on. The ledger sits
            // under the same group as the Sales ledger.
            string ledger = Saved("Ledger", new JObject { ["name"] = "Hotel Sales " + tag, ["attribute_applicable"] = new JArray(true, false, false, false, false),
                ["under_ledger_group_id"] = company.Scalar("select under_ledger_group_id from mst_ledger where company_id = @c and name = 'Sales' limit 1") });
            // The shown ledger keeps its first flag on.
            Assert.True((bool)Shown("Display_Ledger?id=" + ledger)["attribute_applicable"][0]);
            string unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), customer = NewId(), sale = NewId();
            string service = Saved("Item", new JObject { ["name"] = "Room " + tag, ["type"] = (int)AbItemType.Service, ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Guest " + tag });
            // The zone goes in the header's ledger_attribute_list at position 0, and the only line
            // posts to the new ledger; one unit at 800 gives 800 throughout.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", new JObject
            {
                ["id"] = sale, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["party"] = new JObject { ["id"] = customer },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["ledger_attribute_list"] = new JArray(new JObject { ["id"] = zone }, new JObject(), new JObject(), new JObject(), new JObject()),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 800, ["bill_value"] = 800, ["bill_amount"] = 800 },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["qty"] = 1, ["rate"] = 800, ["amount"] = 800, ["taxable"] = 800, ["item"] = new JObject { ["id"] = service },
                    ["unit"] = new JObject { ["id"] = unit }, ["posting_gl"] = new JObject { ["id"] = ledger } }),
            });
            // The posting row for this voucher and this ledger carries the zone as attribute1_id.
            Assert.Equal(zone, company.Scalar("select attribute1_id from et_transaction_master where vid = '" + sale + "' and gl_id = '" + ledger + "'"));
            // The display also gives the zone's name at position 0.
            Assert.Equal("West " + tag, (string)Shown("Display_Invoice?vtype=SalesInvoice&id=" + sale)["ledger_attribute_list"][0]["name"]);
            // Once a posting carries the zone, the zone cannot be deleted.
            Assert.Equal("Reference exist cannot be deleted", Refused("LedgerAttribute", zone));
        }
    }
}
