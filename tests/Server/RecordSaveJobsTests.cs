/*
 * Saves master records and documents through ABDataService on the shared company, then reads each
 * one back by its Display call, a direct SQL scalar or a Get call that uses it. Every test makes
 * its own ids from new GUIDs and puts a GUID fragment in names, so rows left by other runs or test
 * classes in the "Company" collection never match its lookups. CallOk's answer text is parsed as
 * JSON. Call's answer is read for ReturnCode or IDValue when the test needs the code or the id the
 * server gave. Within a test, a record must be saved before anything that refers to it.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Records saved field by field and read back through the running host: an empty
    /// optional id is stored as NULL so the record displays again, and the data classes that had no
    /// members carry what is sent into their tables and back out of their displays.
    /// </summary>
    [Collection("Company")]
    public class RecordSaveJobsTests
    {
        /// <summary>
        /// The collection fixture is shared by every test class in the "Company" collection, so its
        /// company holds other tests' rows too. That is why each query here filters by an id the
        /// test made itself.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes in the one fixture instance of the collection rather than building a new
        /// one per test.
        /// </summary>
        public RecordSaveJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Saves a new item under the given name and returns its GUID. The stock unit is the
        /// company's unit whose uqc is NOS, and the group is the first one the query returns. Names
        /// are not made unique here, so displays compare by id first.
        /// </summary>
        private string Item(string name)
        {
            // The id is made on the client so the caller knows it without reading the save's
            // answer; is_new_mode=true asks the service to insert rather than update.
            string id = Guid.NewGuid().ToString();
            // The scalar queries use @c, the fixture's company, so the unit and group found belong
            // to the company being tested.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster
            {
                id = id, name = name, stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"),
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        [Fact]
        public void An_item_group_with_empty_optional_ids_displays_back_and_takes_an_item()
        {
            // The group's GUID also supplies the name suffix (its first six characters), so the
            // name shown back can be predicted.
            string group = Guid.NewGuid().ToString();
            // A raw JObject is used so the three optional ids go over the wire as empty strings,
            // not as absent or null members.
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject
            {
                ["id"] = group, ["name"] = "Furniture " + group.Substring(0, 6), ["parent_id"] = "", ["gst_classification_id"] = "", ["inventory_gl_id"] = "",
            });
            // ifnull turns a NULL parent_id into an empty string, so the assertion compares text;
            // a NULL and a stored empty string both pass it.
            Assert.Equal("", company.Scalar("select ifnull(parent_id, '') from mst_item_group where id = '" + group + "'"));

            // Displaying the group proves the row with empty optional ids can be read back through
            // the service, not just queried in SQL.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_ItemGroup?id=" + group));
            Assert.Equal("Furniture " + group.Substring(0, 6), (string)shown["name"]);
            // The empty GST classification id comes back as an empty string rather than null,
            // since the cast of a null token would give null.
            Assert.Equal("", (string)shown["gst_classification_id"]);

            // An item under the new group finds its group (the group's row reads back).
            string item = Guid.NewGuid().ToString();
            // The item names the new group as its item_group_id, so saving it needs the group's
            // row to be found by the server.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster
            {
                id = item, name = "Stool " + item.Substring(0, 6), item_group_id = group, stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"),
            });
            // The item's item_group_id is stored in mst_item's group_id column, which is what this
            // query reads.
            Assert.Equal(group, company.Scalar("select group_id from mst_item where id = '" + item + "'"));
        }

        [Fact]
        public void A_bill_of_materials_is_saved_displayed_and_taken_by_Get_BillOfMaterial()
        {
            // Three items are saved first because the bill of materials refers to them by id: one
            // finished item and two raw materials.
            string table = Item("Table"), plank = Item("Plank"), screw = Item("Screw");
            // finish_qty 2 means the rm_qty of each detail line is for two finished tables; later
            // requests are scaled against this.
            var bom = new AbIBillOfMaterial { id = Guid.NewGuid().ToString(), name = "Table BOM", finish_qty = 2 };
            // The nested finish_item is filled by id only; the server looks up its name, which the
            // display then returns.
            bom.finish_item.id = table;
            // Only the first material line carries a remark, so the display can show that a remark
            // stays on its own line.
            bom.rm_detail.Add(new AbIBillOfMaterialDetail { rm_qty = 8, remark = "top and legs" });
            bom.rm_detail[0].rm_item.id = plank;
            bom.rm_detail.Add(new AbIBillOfMaterialDetail { rm_qty = 24 });
            bom.rm_detail[1].rm_item.id = screw;
            // The typed object is serialized by the fixture's call; its GUID id is reused below
            // for display and Get.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", bom);

            // The display answer is turned back into the same typed class, so nested items and
            // lines can be compared field by field.
            AbIBillOfMaterial shown = JObject.Parse(company.CallOk("ABDataService", "Display_BillOfMaterial?id=" + bom.id)).ToObject<AbIBillOfMaterial>();
            Assert.Equal("Table BOM", shown.name);
            Assert.Equal(table, shown.finish_item.id);
            Assert.Equal("Table", shown.finish_item.name);
            Assert.Equal(2, shown.finish_qty);
            Assert.Equal(new[] { "Plank", "Screw" }, shown.rm_detail.Select(l => l.rm_item.name));
            Assert.Equal(new[] { 1, 2 }, shown.rm_detail.Select(l => l.sequence));
            Assert.Equal("top and legs", shown.rm_detail[0].remark);

            // Materials for 3 tables: rm_qty in the proportion 3 : 2.
            JArray materials = JArray.Parse(company.CallOk("ABDataService", "Get_BillOfMaterial?master_id=" + bom.id + "&finish_qty=3&location_id=&warehouse_id=&vid=&as_on=&party_id=&vtype=0"));
            // Each required quantity is rm_qty × the finish_qty asked ÷ the BOM's finish_qty.
            // Plank: 8 × 3 ÷ 2 = 12. Screw: 24 × 3 ÷ 2 = 36. The materials come in line order, and
            // the empty location, warehouse, voucher, date and party filters leave the plain BOM
            // figures.
            Assert.Equal(new[] { plank, screw }, materials.Select(m => (string)m["rm_item_id"]));
            Assert.Equal(new[] { 12.0, 36.0 }, materials.Select(m => (double)m["req_qty"]));

            // An edit replaces the materials.
            shown.rm_detail.RemoveAt(1);
            // The displayed object, now with one line, is sent back with is_new_mode=false. The
            // single line left in the Get below shows that an update replaces the stored lines
            // rather than merging with them.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=false", shown);
            Assert.Single(JArray.Parse(company.CallOk("ABDataService", "Get_BillOfMaterial?master_id=" + bom.id + "&finish_qty=1&location_id=&warehouse_id=&vid=&as_on=&party_id=&vtype=0")));
        }

        [Fact]
        public void A_bill_of_materials_not_saved_is_not_found_and_a_bad_id_is_refused()
        {
            // Call is used rather than CallOk because a failure code is expected; a GUID never
            // saved gives NoRecordFound rather than an empty record.
            Assert.Equal((int)APIReturnCode.NoRecordFound, (int)company.Call("ABDataService", "Display_BillOfMaterial?id=" + Guid.NewGuid())["ReturnCode"]);
            // A master_id that is not a GUID ("table") is refused with InvalidInput before any
            // lookup.
            Assert.Equal((int)APIReturnCode.InvalidInput,
                (int)company.Call("ABDataService", "Get_BillOfMaterial?master_id=table&finish_qty=1&location_id=&warehouse_id=&vid=&as_on=&party_id=&vtype=0")["ReturnCode"]);
        }

        [Fact]
        public void A_tax_code_keeps_its_rates_and_ledgers()
        {
            // The Sales ledger of the company is looked up by name so the tax code can point its
            // output IGST ledger at it.
            string id = Guid.NewGuid().ToString(), ledger = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            // The 18 % rate is split into 9 % central and 9 % state GST, and all three are kept as
            // sent.
            var tax = new AbITaxCode { id = id, name = "GST 18 " + id.Substring(0, 6), rate = 18, central_gst_rate = 9, state_gst_rate = 9, gst_applicable = true };
            // Only the output IGST ledger is set; the input IGST ledger is left at its default to
            // check how an unset ledger displays.
            tax.output_igst_ledger.id = ledger;
            company.CallOk("ABDataService", "SaveUpdate_TaxCode?is_new_mode=true", tax);

            AbITaxCode shown = JObject.Parse(company.CallOk("ABDataService", "Display_TaxCode?id=" + id)).ToObject<AbITaxCode>();
            Assert.Equal(tax.name, shown.name);
            // The expected array is double[], so the 9s are widened and compared with the
            // displayed rates as doubles.
            Assert.Equal(new[] { 18.0, 9, 9 }, new[] { shown.rate, shown.central_gst_rate, shown.state_gst_rate });
            Assert.True(shown.gst_applicable);
            Assert.Equal(ledger, shown.output_igst_ledger.id);
            Assert.Equal("Sales", shown.output_igst_ledger.name);
            // The ledger that was never set displays with an empty id, not a null one.
            Assert.Equal("", shown.input_igst_ledger.id);
        }

        [Fact]
        public void A_progress_milestone_plan_keeps_its_payment_stages()
        {
            string stage = Guid.NewGuid().ToString(), plan = Guid.NewGuid().ToString();
            // The payment stage is saved first because the plan's detail line refers to it by id;
            // sequence 2 is kept as given.
            company.CallOk("ABDataService", "SaveUpdate_PaymentStage?is_new_mode=true", new AbIPaymentStage { id = stage, name = "On delivery " + stage.Substring(0, 6), sequence = 2 });
            var milestone = new AbIProgressMilestonePayment { id = plan, name = "Plan " + plan.Substring(0, 6) };
            // The plan has one detail line of 40 % for that stage.
            milestone.detail.Add(new AbIProgressMilestonePaymentDetail { percentage = 40 });
            milestone.detail[0].payment_stage.id = stage;
            company.CallOk("ABDataService", "SaveUpdate_ProgressMilestonePayment?is_new_mode=true", milestone);

            AbIProgressMilestonePayment shown = JObject.Parse(company.CallOk("ABDataService", "Display_ProgressMilestonePayment?id=" + plan)).ToObject<AbIProgressMilestonePayment>();
            Assert.Equal(milestone.name, shown.name);
            // Assert.Single both checks that exactly one line came back and returns it for the
            // field checks below.
            AbIProgressMilestonePaymentDetail line = Assert.Single(shown.detail);
            Assert.Equal(stage, line.payment_stage.id);
            Assert.Equal("On delivery " + stage.Substring(0, 6), line.payment_stage.name);
            Assert.Equal(40, line.percentage);

            // No order names the plan: it is deleted with its stages.
            company.CallOk("ABDataService", "Delete_Document?master_type=ProgressiveMileStone&id=" + plan + "&remark=unused");
            // After Delete_Document (master_type spelled as it stands), displaying the plan gives
            // NoRecordFound.
            Assert.Equal((int)APIReturnCode.NoRecordFound, (int)company.Call("ABDataService", "Display_ProgressMilestonePayment?id=" + plan)["ReturnCode"]);
            // The detail rows are counted by vid, the plan's id; Scalar returns the count as text,
            // so it is compared with "0".
            Assert.Equal("0", company.Scalar("select count(*) from mst_progress_milestone_detail where vid = '" + plan + "'"));
        }

        [Fact]
        public void A_dispatch_address_without_a_city_displays_back()
        {
            // The state is the company's Maharashtra row; the address stores this id in its state
            // field.
            string state = company.Scalar("select id from mst_state where company_id = @c and name = 'Maharashtra'");
            // The "N" format drops hyphens, so the six characters are hex digits. City is an empty
            // string to check that a missing city does not stop the display.
            var address = new AbIDispatchFromInformation { name = "Pune yard " + Guid.NewGuid().ToString("N").Substring(0, 6), address = "Plot 4", state = state, city = "", pin = "411001" };
            // No id is set on the address; the server makes one and returns it in IDValue.
            string id = (string)company.Call("ABDataService", "SaveUpdate_DispatchShippingAddress?is_new_mode=true", address)["IDValue"];

            // The display needs vtype=mst_license_master alongside the id to find the address.
            AbIDispatchFromInformation shown = JObject.Parse(company.CallOk("ABDataService", "Display_DispatchShippingAddress?vtype=mst_license_master&id=" + id)).ToObject<AbIDispatchFromInformation>();
            Assert.Equal(address.name, shown.name);
            Assert.Equal(state, shown.state);
            Assert.Equal("", shown.city);
            Assert.Equal("411001", shown.pin);
        }

        [Fact]
        public void A_tender_settlement_sent_without_common_properties_is_saved_with_its_lines()
        {
            // The settlement is a bare JObject without common_property or voucher_number objects,
            // so the server must cope with their absence.
            var settlement = new JObject
            {
                ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["remark"] = "card batch", ["amount"] = 500, ["tender_detail"] = new JArray(new JObject { ["amount"] = 500, ["remark"] = "visa" }),
            };
            // The server assigns the id and returns it in IDValue.
            string id = (string)company.Call("ABDataService", "SaveUpdate_POSTenderSettlement?is_new_mode=true", settlement)["IDValue"];

            AbIPOSTenderSettlement shown = JObject.Parse(company.CallOk("ABDataService", "Display_POSTenderSettlement?id=" + id)).ToObject<AbIPOSTenderSettlement>();
            Assert.Equal("card batch", shown.remark);
            Assert.Equal(500, shown.amount);
            // The voucher number was never sent, so a non-empty vno shows the server numbered the
            // settlement on save.
            Assert.False(string.IsNullOrEmpty(shown.voucher_number.vno));
            // The one tender line keeps its own remark apart from the header's remark.
            Assert.Equal("visa", Assert.Single(shown.tender_detail).remark);
        }

        [Fact]
        public void A_counter_day_started_is_what_the_day_status_reports()
        {
            // The counter is the company's one with counter_no Default; limit 1 takes a single row
            // if several match.
            string counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
            var start = new AbDayStartCloseInfo { vdate = DateTime.Today.ToString("yyyy-MM-dd"), opening_cash = 1234.5, remark = "start" };
            start.counter.id = counter;
            // Saving the day start has no is_new_mode; the same call stores the day's opening cash
            // for the counter.
            company.CallOk("ABDataService", "SavePOSDayStartClose", start);

            // The status answer is an array; Single requires exactly one entry for this counter.
            JObject status = (JObject)JArray.Parse(company.CallOk("ABDataService", "POSCheckDayStartCloseStatus?counter_id=" + counter)).Single();
            Assert.Equal(1234.5, (double)status["opening_cash"]);
            // is_close 0 means the day was started but not closed.
            Assert.Equal(0, (int)status["is_close"]);
        }

        /// <summary>
        /// Builds one ledger line of a voucher from a ledger name, a debit or credit side and an
        /// amount in local currency only; the ledger id is looked up in the company by name.
        /// </summary>
        private AbLedgerDetail Line(string ledger, AbDebitCredit side, double amount)
        {
            var line = new AbLedgerDetail { debit_credit = side, amount_lc = amount };
            line.ledger.id = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "'");
            return line;
        }

        [Fact]
        public void An_adjustment_entry_keeps_and_posts_its_ledger_lines()
        {
            var entry = new AbIMYMAdjustmentEntry { vdate = DateTime.Today.ToString("yyyy-MM-dd"), remark = "month end", amount = 700 };
            entry.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1");
            entry.ledger_detail.Add(Line("Rent", AbDebitCredit.Debit, 700));
            entry.ledger_detail.Add(Line("Cash", AbDebitCredit.Credit, 700));
            // The entry is sent without an id; IDValue gives the one the server assigned.
            string id = (string)company.Call("ABDataService", "SaveUpdate_MYMAdjustmentEntry?is_new_mode=true", entry)["IDValue"];

            AbIMYMAdjustmentEntry shown = JObject.Parse(company.CallOk("ABDataService", "Display_MYMAdjustmentEntry?id=" + id)).ToObject<AbIMYMAdjustmentEntry>();
            Assert.Equal("month end", shown.remark);
            // The lines display in the order sent, with each ledger's name filled in by the
            // server.
            Assert.Equal(new[] { "Rent", "Cash" }, shown.ledger_detail.Select(l => l.ledger.name));
            // The enum sides are compared as ints so a mismatch shows plain numbers.
            Assert.Equal(new[] { (int)AbDebitCredit.Debit, (int)AbDebitCredit.Credit }, shown.ledger_detail.Select(l => (int)l.debit_credit));
            // Posting puts one transaction per ledger line, each of 700, so the count for the
            // entry's vid is 2.
            Assert.Equal("2", company.Scalar("select count(*) from et_transaction_master where vid = '" + id + "' and amount = 700"));
        }

        [Fact]
        public void A_reconciliation_voucher_is_saved_as_a_journal_voucher()
        {
            // The narration carries a GUID fragment so the journal it creates can be found by
            // narration alone.
            var voucher = new ABBankStatementVoucherInfo { vdate = DateTime.Today.ToString("yyyy-MM-dd"), narration = "bank charges " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            voucher.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1");
            voucher.ledger_detail.Add(Line("Rent", AbDebitCredit.Debit, 50));
            voucher.ledger_detail.Add(Line("Cash", AbDebitCredit.Credit, 50));
            // This call returns no id that the test reads; the voucher is found through its
            // narration below.
            company.CallOk("ABDataService", "SaveRecoAdditionalVoucher", voucher);

            // The reconciliation voucher is stored in tr_journal, so its id there is what
            // Display_JournalVoucher takes.
            string id = company.Scalar("select id from tr_journal where company_id = @c and narration = '" + voucher.narration + "'");
            JObject journal = JObject.Parse(company.CallOk("ABDataService", "Display_JournalVoucher?id=" + id));
            // The journal shows both ledger lines that were sent with the reconciliation voucher.
            Assert.Equal(2, ((JArray)journal["ledger_detail"]).Count);
            // Both lines are posted as transactions of 50 under the journal's id.
            Assert.Equal("2", company.Scalar("select count(*) from et_transaction_master where vid = '" + id + "' and amount = 50"));
        }

        [Fact]
        public void A_new_draft_of_a_document_type_replaces_the_last_one()
        {
            // Both drafts share name and vtype and differ only in template_data, so the second one
            // can be told apart.
            company.CallOk("ABDataService", "SaveDocumentDraft", new AbDocumentTemplate { name = "draft", vtype = AbMenuMaster.JournalVoucher, template_data = "{\"remark\":\"first\"}" });
            company.CallOk("ABDataService", "SaveDocumentDraft", new AbDocumentTemplate { name = "draft", vtype = AbMenuMaster.JournalVoucher, template_data = "{\"remark\":\"second\"}" });

            // The draft is fetched by the vtype's name, not by an id; it is the one kept for that
            // type.
            AbDocumentTemplate draft = JObject.Parse(company.CallOk("ABDataService", "DisplayDocumentDraft?vtype=JournalVoucher")).ToObject<AbDocumentTemplate>();
            Assert.Equal("{\"remark\":\"second\"}", draft.template_data);
            // vtype is stored as the enum's int value; a count of 1 shows the second save replaced
            // the first draft rather than adding to it.
            Assert.Equal("1", company.Scalar("select count(*) from con_document_template where company_id = @c and is_draft = 1 and vtype = " + (int)AbMenuMaster.JournalVoucher));
        }
    }
}
