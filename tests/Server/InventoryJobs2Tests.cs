/*
 * Drives the inventory, production, POS, project, job-work, asset, batch and bulk-document jobs of
 * the running host through the shared company fixture, one fact per job. The constructor reads the
 * company's default location, default warehouse, NOS unit and Default POS counter. Helpers build
 * the JSON each call sends: Item and Party create fresh masters with GUID ids, Line and Document
 * wrap one item into a one-line voucher, Purchase buys stock at 50 from a new vendor, and Balance
 * reads stock back. Tests that change the inventory setup keep a deep copy and restore it in a
 * finally block.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The jobs of the inventory, production, asset, job card, project and POS groups through the
    /// running host, one test per job on the company of the "Company" collection; what
    /// InventoryJobsTests covers is not repeated.
    /// </summary>
    [Collection("Company")]
    public class InventoryJobs2Tests
    {
        /// <summary>
        /// This company is shared with the rest of the "Company" collection, and every master made
        /// here stays on it. That is why each name carries part of a GUID.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// today is formatted as yyyy-MM-dd, the form every vdate, as_on and from_date in these
        /// calls takes.
        /// </summary>
        private readonly string location, warehouse, unit, counter, today = DateTime.Today.ToString("yyyy-MM-dd");

        public InventoryJobs2Tests(CompanyFixture company)
        {
            this.company = company;
            // xUnit builds a new instance for each fact, so these four ids are read again for
            // every test. limit 1 picks one row where several are flagged default.
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // Every Line and every item created here uses this NOS unit as its stock unit.
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // The counter named Default supplies the counter for the POS tests and, through its
            // pos_party_id, their customer.
            counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        [Fact]
        public void A_bill_of_materials_drives_a_production_that_issues_its_materials_and_receives_the_product()
        {
            // The BOM turns 2 boards into 1 shelf. Buying 10 boards first gives the production
            // stock to issue.
            string material = Item("Board"), product = Item("Shelf"), bom = NewId();
            Purchase(material, 10);
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = bom, ["name"] = "Shelf " + bom.Substring(0, 6), ["finish_item"] = Id(product), ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = Id(material), ["rm_qty"] = 2 }),
            });
            // Reading the BOM back shows its single material line keeps rm_qty 2 as a number.
            Assert.Equal(2.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_BillOfMaterial?id=" + bom))["rm_detail"].Single()["rm_qty"]);
            // ShortList_BillOfMaterial is asked by finish item. Single requires this BOM to be the
            // only one for the new shelf.
            Assert.Equal(bom, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_BillOfMaterial?finish_item_id=" + product + "&new_id=")).Single()["ID"]);

            // The BOM is asked for finish_qty 3, so the one material row's req_qty is the boards
            // to issue: 2 × 3 = 6.
            JToken need = JArray.Parse(company.CallOk("ABDataService", "Get_BillOfMaterial?master_id=" + bom + "&finish_qty=3&location_id=" + location + "&warehouse_id=" + warehouse +
                "&vid=&as_on=" + today + "&party_id=&vtype=BomProduction")).Single();
            // The production issues req_qty boards from rm_warehouse and receives 3 shelves into
            // finish_warehouse. Both are the default warehouse, so Balance sees both moves.
            company.CallOk("ABDataService", "SaveUpdate_BOMBasedProduction?vtype=BomProduction&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["bom"] = Id(bom), ["finish_item"] = Id(product), ["finish_produced_qty"] = 3,
                ["finish_warehouse"] = Id(warehouse), ["rm_warehouse"] = Id(warehouse),
                ["item_detail"] = new JArray(Line(material, (double)need["req_qty"], 50)),
            });
            // 10 boards bought less 6 issued leaves 4. The 3 shelves produced are the new shelf
            // item's only stock.
            Assert.Equal(new[] { 4.0, 3.0 }, new[] { Balance(material), Balance(product) });
        }

        [Fact]
        public void The_production_floor_gets_its_material_and_wanted_items_and_orders_wait_for_production()
        {
            string material = Item("Yarn"), floor = NewId(), issue = NewId();
            // 10 yarn bought. The floor issue of 4 below leaves 6.
            Purchase(material, 10);
            company.CallOk("ABDataService", "SaveUpdate_ProductionFloor?is_new_mode=true", new JObject { ["id"] = floor, ["name"] = "Floor " + floor.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_ProductionFloorMaterial?vtype=ProductionFloorIssue&is_new_mode=true", new JObject
            {
                ["id"] = issue, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["production_floor"] = Id(floor),
                ["item_detail"] = new JArray(Line(material, 4, 50)),
            });
            Assert.Equal(6, Balance(material));
            // The issue stays pending for the location and day and is matched by the id the test
            // gave it.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingIssueToProdFloorVoucher?Branch_id=" + location + "&VDate=" + today + "&vid=")),
                r => (string)r["id"] == issue);

            // An item asked for is pending until it is processed.
            company.CallOk("ABDataService", "SaveWanting", new JArray(new JObject { ["id"] = material, ["name"] = "5 more" }));
            // SaveWanting takes the item id under id and a free note under name. The pending row
            // gets its own id, which is found here by item_id.
            string wanted = (string)JArray.Parse(company.CallOk("ABDataService", "GetWantingPendingForProcess")).Single(r => (string)r["item_id"] == material)["id"];
            // ProcessWanting takes the ids of pending rows, not item ids.
            company.CallOk("ABDataService", "ProcessWanting", new JArray(wanted));
            // ?? "[]" lets an empty pending list that comes back as null still parse.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetWantingPendingForProcess") ?? "[]"), r => (string)r["item_id"] == material);

            // An order's line waits for its production.
            string product = Item("Rug"), order = NewId();
            // An Order of 7 rugs at 100 for a new customer, with no rugs in stock.
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=Order&is_new_mode=true", Document(order, Party("Customer"), Line(product, 7, 100)));
            JToken pending = JArray.Parse(company.CallOk("ABDataService", "GetPendingOrderForProduction?branch_id=" + location + "&from_date=" + today + "&voucher_id="))
                .Single(r => (string)r["item_id"] == product);
            // Nothing is produced yet, so the full 7 is pending for production.
            Assert.Equal(7.0, (double)pending["pending_qty"]);
        }

        [Fact]
        public void A_POS_order_is_invoiced_packed_and_handed_to_the_courier()
        {
            string item = Item("Saree"), order = NewId();
            // 5 sarees bought. The order for 2 leaves 3 once it is invoiced.
            Purchase(item, 5);
            // The POS order's party is the counter's own pos_party, read straight from
            // mst_pos_counter. Its line and billing totals are 2 × 125 = 250.
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = today, ["location"] = Id(location), ["counter"] = Id(counter),
                ["pos_party"] = Id(company.Scalar("select pos_party_id from mst_pos_counter where id = '" + counter + "'")),
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = Id(item), ["qty"] = 2, ["rate"] = 125, ["amount"] = 250, ["taxable"] = 250 }),
                ["document_billing_charges"] = new JObject { ["bill_amount"] = 250, ["bill_value"] = 250, ["taxable_total"] = 250 },
            });
            // The query string is kept because the same pending list is read before and after the
            // conversion.
            string pending = "GetPOSOrderPendingForInvoice?fromDate=" + today + "&toDate=" + today + "&counter_id=" + counter + "&filter_delivery=false";
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", pending)), o => (string)o["id"] == order);
            // The status is set to 2 with a remark and docket number, and the next line reads it
            // back from tr_order.
            company.CallOk("ABDataService", "ManagePOSOrderStatus", new JArray(new JObject { ["id"] = order, ["status"] = 2, ["remark"] = "confirmed", ["docket_no"] = "D1" }));
            Assert.Equal("2", company.Scalar("select order_status from tr_order where id = '" + order + "'"));

            // Assert.Null requires the bulk conversion to answer with no payload.
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            // Stock falls only at conversion: 5 bought less the order's 2 leaves 3.
            Assert.Equal(3, Balance(item));
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", pending) ?? "[]"), o => (string)o["id"] == order);

            // The invoice made from the order is found through tr_linkage, where parent_vid is the
            // order and vid is the invoice.
            string invoice = company.Scalar("select i.id from tr_invoice i inner join tr_linkage l on l.vid = i.id where l.parent_vid = '" + order + "' limit 1");
            // The packing row names the invoice line from tr_invoice_detail, uses a fresh GUID as
            // transporter and gives a batch prefix and dispatch date. This places the invoice in
            // the courier list.
            company.CallOk("ABDataService", "UpdatePOSInvoicePackingDetail", new JArray(new JObject
            {
                ["detail_id"] = company.Scalar("select id from tr_invoice_detail where vid = '" + invoice + "'"), ["vid"] = invoice, ["item"] = Id(item), ["qty"] = 2,
                ["lr_no"] = "LR-" + order.Substring(0, 6), ["transporter"] = Id(NewId()), ["batch_prefix"] = "P", ["dispatch_date"] = today, ["shipping_name"] = "Asha",
            }));
            // Single requires exactly one packing batch for the invoice. Its batch_no drives the
            // dispatch call below.
            JToken batch = JArray.Parse(company.CallOk("ABDataService", "GetPOSInvPendingForCourier")).Single(b => (string)b["vid"] == invoice);
            Assert.Equal(2.0, (double)batch["qty"]);
            // Dispatching by batch_no clears the invoice from the courier list.
            company.CallOk("ABDataService", "UpdatePOSCourierDispatchStatus?batch_no=" + batch["batch_no"]);
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetPOSInvPendingForCourier") ?? "[]"), b => (string)b["vid"] == invoice);
        }

        [Fact]
        public void POS_masters_loyalty_card_promotion_and_a_customer_whose_phone_is_in_use()
        {
            // Next(10000000, 99999999) gives eight digits, so the phone has ten digits starting
            // with 97 and differs between runs.
            string card = NewId(), customer = NewId(), promotion = NewId(), phone = "97" + new Random().Next(10000000, 99999999);
            company.CallOk("ABDataService", "SaveUpdate_LoyaltyCard?is_new_mode=true", new JObject
            {
                ["id"] = card, ["name"] = "Gold " + card.Substring(0, 6), ["no_of_point"] = 1, ["per_amount"] = 100, ["redeem_amount_per_point"] = 0.5, ["minimum_redeem_points"] = 10,
            });
            // The redeem amount of 0.5 per point is read back as a double, not rounded.
            Assert.Equal(0.5, (double)JObject.Parse(company.CallOk("ABDataService", "Display_LoyaltyCard?id=" + card))["redeem_amount_per_point"]);
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Meera", ["address"] = new JObject { ["phone"] = phone } });
            Assert.Equal("Meera", (string)JObject.Parse(company.CallOk("ABDataService", "Display_POS_Customer?id=" + customer))["name"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_POS_Customer?new_id=")), c => (string)c["ID"] == customer);
            // The number just saved is asked about again. The answer is a message and return code,
            // which are checked together as one string.
            JObject taken = company.Call("ABDataService", "IsPOSCustomerExist?mobile_no=" + phone);
            Assert.Equal("Mobile No. already exist|99", (string)taken["Message"] + "|" + (int)taken["ReturnCode"]);

            // A discount of 5 on every item, valid from a fixed start to a year after today and
            // all day, so it is live at today's counter.
            var festive = new JObject
            {
                ["id"] = promotion, ["name"] = "Festive " + promotion.Substring(0, 6), ["promo_type"] = (int)AbPromotionType.Discount, ["all_item"] = true, ["discount_rate"] = 5,
                ["from_date"] = "2026-01-01", ["to_date"] = DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"), ["from_time"] = "00:00", ["to_time"] = "23:59",
            };
            company.CallOk("ABDataService", "SaveUpdate_Promotion?is_new_mode=true", festive);
            Assert.Equal(5.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Promotion?id=" + promotion))["discount_rate"]);
            // GetPromotionDetail returns raw text, so the name is searched for without parsing.
            Assert.Contains("Festive " + promotion.Substring(0, 6), company.CallOk("ABDataService", "GetPromotionDetail?counter_id=" + counter));
            // Withdrawn again: the company's other bills take no part of it.
            festive["inactive"] = true;
            // The same object is saved again with is_new_mode=false, which updates the promotion
            // in place with inactive set.
            company.CallOk("ABDataService", "SaveUpdate_Promotion?is_new_mode=false", festive);
            // ?? "" keeps DoesNotContain from receiving null when no promotion is live.
            Assert.DoesNotContain("Festive " + promotion.Substring(0, 6), company.CallOk("ABDataService", "GetPromotionDetail?counter_id=" + counter) ?? "");
            // Cash and the Default counter are expected among the company's masters.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_TenderType?new_id=")), t => (string)t["name"] == "Cash");
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_POS_Counter?new_id=")), c => (string)c["ID"] == counter);
        }

        [Fact]
        public void A_card_paid_POS_sale_waits_for_its_settlement_and_the_offer_of_the_day_is_kept()
        {
            // Credit Card is the tender whose amounts wait for settlement, and Cash pays the rest.
            string item = Item("Cap"), card = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Credit Card'");
            Purchase(item, 5);
            // A POS sale with no party, so Document leaves the party field out.
            JObject sale = Document(NewId(), null, Line(item, 2, 100));
            sale["counter"] = Id(counter);
            // The tenders are 150 + 50, which makes the 200 of 2 caps at 100.
            sale["tender_detail"] = new JArray(new JObject { ["tender"] = Id(card), ["amount"] = 150 },
                new JObject { ["tender"] = Id(company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'")), ["amount"] = 50 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", sale);
            // 5 bought less 2 sold leaves 3.
            Assert.Equal(3, Balance(item));

            // Pending settlement is asked by tender and day, so only the card's 150 is listed for
            // this sale.
            string pending = "GetPendingTenderSettlement?tender_id=" + card + "&vdate=" + today;
            JToken paid = JArray.Parse(company.CallOk("ABDataService", pending)).Single(t => (string)t["vid"] == (string)sale["id"]);
            Assert.Equal(150.0, (double)paid["amount"]);
            string settlement = NewId();
            // The settlement line points at the pending row's tender_detail_id, not at the sale,
            // and settles the whole 150.
            company.CallOk("ABDataService", "SaveUpdate_POSTenderSettlement?is_new_mode=true", new JObject
            {
                ["id"] = settlement, ["vdate"] = today, ["location"] = Id(location), ["amount"] = 150,
                ["tender_detail"] = new JArray(new JObject { ["id"] = NewId(), ["tender_detail_id"] = paid["tender_detail_id"], ["amount"] = 150 }),
            });
            Assert.Equal(150.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_POSTenderSettlement?id=" + settlement))["amount"]);
            // Once settled, the sale leaves the card's pending list.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", pending) ?? "[]"), t => (string)t["vid"] == (string)sale["id"]);

            // SaveMPOfferForTheDay takes a list of item ids. Single requires the offer list to
            // hold this item alone afterwards.
            company.CallOk("ABDataService", "SaveMPOfferForTheDay", new JArray(item));
            Assert.Equal(item, (string)JArray.Parse(company.CallOk("ABDataService", "GetMPOfferForTheDay")).Single()["item_id"]);
        }

        [Fact]
        public void Counter_documents_alteration_payment_day_start_and_customer_opening()
        {
            // The counter's pos_party is used as the customer for every document in this test.
            string customer = company.Scalar("select pos_party_id from mst_pos_counter where id = '" + counter + "'");
            // No id is sent, so the server makes one and the test reads it from IDValue in the
            // answer.
            string order = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationOrder?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["item_description"] = "Hem", ["qty"] = 1, ["charges"] = 50, ["trial_date"] = today,
            })["IDValue"];
            Assert.Equal("Hem", (string)JObject.Parse(company.CallOk("ABDataService", "Display_POSAlterationOrder?id=" + order))["item_description"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_POSAlterationOrder?new_id=&party_id=" + customer)), o => (string)o["ID"] == order);
            // The delivery is also sent without an id and is read back by the id returned.
            string delivery = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationDelivery?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["item_description"] = "Hem", ["alteration_description"] = "done", ["charges"] = 50,
            })["IDValue"];
            Assert.Equal("done", (string)JObject.Parse(company.CallOk("ABDataService", "Display_POSAlterationDelivery?id=" + delivery))["alteration_description"]);

            // The receipt of 100 is posted against the company's Cash ledger as contra_gl.
            string receipt = (string)company.Call("ABDataService", "SaveUpdate_POSPaymentReceipt?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["location"] = Id(location), ["pos_party"] = Id(customer), ["amount"] = 100,
                ["contra_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash' limit 1")),
            })["IDValue"];
            Assert.Equal(100.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_POSPaymentReceipt?id=" + receipt))["amount"]);

            // An advance paid on an order waits to be taken by the customer's bill.
            string cash = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'"), advanced = NewId();
            // The order carries an advance of 100 in cash against a bill of 900. That advance is
            // what GetPOSOrderAdvance lists.
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = advanced, ["vdate"] = today, ["location"] = Id(location), ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["advance"] = 100, ["advance_tender"] = Id(cash),
                ["cash_bank"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash' limit 1")),
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = Id(Item("Lehenga")), ["qty"] = 1, ["rate"] = 900, ["amount"] = 900, ["taxable"] = 900 }),
                ["document_billing_charges"] = new JObject { ["bill_amount"] = 900, ["bill_value"] = 900, ["taxable_total"] = 900 },
            });
            // The advance is asked for by party, tender and day. Nothing has used it yet, so its
            // balance is the full 100.
            JToken advance = JArray.Parse(company.CallOk("ABDataService", "GetPOSOrderAdvance?pos_party_id=" + customer + "&tender_id=" + cash + "&as_on=" + today + "&vid="))
                .Single(o => (string)o["id"] == advanced);
            Assert.Equal(100.0, (double)advance["balance"]);

            string day = NewId();
            // The day start records 500 of opening cash, and the status list then holds this
            // record by its id.
            company.CallOk("ABDataService", "SavePOSDayStartClose", new JObject { ["id"] = day, ["counter"] = Id(counter), ["vdate"] = today, ["opening_cash"] = 500 });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "POSCheckDayStartCloseStatus?counter_id=" + counter)), d => (string)d["id"] == day);

            company.CallOk("ABDataService", "SavePOSCustomerOpening", new JObject { ["id"] = NewId(), ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["amount"] = 70, ["vdate"] = today });
            // Single requires the counter to hold only this opening. The delete below clears
            // openings by counter.
            Assert.Equal(70.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetPOSCustomerOpening?counter_id=" + counter)).Single()["amount"]);
            company.CallOk("ABDataService", "DeletePOSCustomerOpening?counter_id=" + counter);
            // After the delete the read answers with no payload at all.
            Assert.Null(company.CallOk("ABDataService", "GetPOSCustomerOpening?counter_id=" + counter));
        }

        [Fact]
        public void A_project_site_and_work_order_are_listed_for_the_project_and_a_site_needs_its_project()
        {
            // Excavation is made with type 1, unlike the stock items made with the default 0.
            string project = NewId(), site = NewId(), service = Item("Excavation", 1), order = NewId();
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject { ["id"] = project, ["name"] = "Dam " + project.Substring(0, 6), ["contract_value"] = 9000 });
            Assert.Equal(9000.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_WorkProject?id=" + project))["contract_value"]);
            // The site's parent is the project id as a plain string, not an {id} object.
            company.CallOk("ABDataService", "SaveUpdate_WorkSite?is_new_mode=true", new JObject { ["id"] = site, ["name"] = "North " + site.Substring(0, 6), ["parent"] = project });
            Assert.Equal(site, (string)JArray.Parse(company.CallOk("ABDataService", "GetWorkSiteList?project_id=" + project + "&work_order_id=")).Single()["id"]);
            // A site with no parent is refused with a message instead of an exception.
            JObject refused = company.Call("ABDataService", "SaveUpdate_WorkSite?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Nowhere" });
            Assert.Equal("Project is compulsory", (string)refused["Message"]);

            // The project and site go on the line as well as on the document.
            JObject line = Line(service, 10, 100);
            line["project"] = Id(project);
            line["site"] = Id(site);
            JObject work = Document(order, Party("Customer"), line);
            work["project"] = Id(project);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=WorkOrder&is_new_mode=true", work);
            // The work order is listed under its project.
            Assert.Equal(order, (string)JArray.Parse(company.CallOk("ABDataService", "GetWorkOrderList?project_id=" + project)).Single()["id"]);
            JToken detail = JArray.Parse(company.CallOk("ABDataService", "GetWorkOrderDetail?work_order_id=" + order + "&vid=")).Single();
            // The order's only line carries the site and a qty of 10.
            Assert.Equal(site + "|10", (string)detail["site_id"] + "|" + (double)detail["qty"]);
            // Asked by work order instead of project, the site list finds the site through the
            // order's line.
            Assert.Equal(site, (string)JArray.Parse(company.CallOk("ABDataService", "GetWorkSiteList?project_id=&work_order_id=" + order)).Single()["id"]);
        }

        [Fact]
        public void Job_work_rates_are_imported_and_a_service_item_of_a_job_card_is_kept()
        {
            // Stitching is made with type 1 and Blouse as a default item. The import names both by
            // their full names.
            string process = Item("Stitching", 1), finished = Item("Blouse");
            // The second row names an unknown process. IDValue counts the one accepted row, and
            // JsonDataTable lists the rejected row by its 1-based row number 2.
            JObject imported = company.Call("ABImportService", "Import_Transaction?vtype=SERVICE_JOBWORK_RECEIPT_SERVICE&format=&from_date=&to_date=", new JValue(new JArray(
                new JObject { ["Process"] = Name(process), ["FinishItem"] = Name(finished), ["Rate"] = "12.5" },
                new JObject { ["Process"] = "No such process", ["FinishItem"] = Name(finished), ["Rate"] = "1" }).ToString()));
            Assert.Equal("1", (string)imported["IDValue"]);
            Assert.Equal(2, (int)JArray.Parse((string)imported["JsonDataTable"]).Single()["row_no"]);
            // Single requires one rate for this vtype on the company.
            JToken rate = JArray.Parse(company.CallOk("ABDataService", "GetJobworkRate?vtype=SERVICE_JOBWORK_RECEIPT_SERVICE")).Single();
            // The import takes names and stores ids: the rate row holds the ids of the items named
            // in the import, with the rate 12.5.
            Assert.Equal(process + "|" + finished + "|12.5", (string)rate["process_id"] + "|" + rate["finish_item_id"] + "|" + (double)rate["rate"]);

            string machine = NewId();
            company.CallOk("ABDataService", "SaveUpdate_JobcardServiceItem?is_new_mode=true", new JObject
            {
                ["id"] = machine, ["name"] = "Pump " + machine.Substring(0, 6), ["customer"] = Id(Party("Customer")), ["description1"] = "5 HP",
            });
            Assert.Equal("5 HP", (string)JObject.Parse(company.CallOk("ABDataService", "Display_JobcardServiceItem?id=" + machine))["description1"]);
            // After the delete with a remark, Display answers with the No Record Found message
            // instead of the record.
            company.CallOk("ABDataService", "Delete_JobcardServiceItem?id=" + machine + "&remark=sold");
            Assert.Equal("No Record Found", (string)company.Call("ABDataService", "Display_JobcardServiceItem?id=" + machine)["Message"]);
        }

        [Fact]
        public void Fixed_asset_openings_give_asset_numbers_that_are_transferred_and_taken_into_stock()
        {
            string group = NewId(), asset_item = NewId(), item = Item("Printer");
            // A new asset group, whose name is read back.
            company.CallOk("ABDataService", "SaveUpdate_AssetItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Office " + group.Substring(0, 6) });
            Assert.StartsWith("Office ", (string)JObject.Parse(company.CallOk("ABDataService", "Display_AssetItemGroup?id=" + group))["name"]);
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Printer asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = group,
            });
            // The opening is keyed only by location_id, and the save, read and delete calls all
            // name nothing else.
            JObject opening = new JObject
            {
                ["location_id"] = location,
                ["item_detail"] = new JArray(new JObject
                {
                    ["asset_item_id"] = asset_item, ["asset_code"] = "0001", ["asset_num"] = 1, ["cost"] = 1200, ["opening_dep"] = 200, ["bal_dep_month"] = 20,
                    ["purchase_date"] = "/Date(1767225600000)/", ["purchase_no"] = "P1",
                }),
            };
            company.CallOk("ABDataService", "SaveFixedAssetOpeningStock", opening);
            // Other openings may share the location, so the row is picked by asset item.
            Assert.Equal(1200.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetFixedAssetOpeningStock?location_id=" + location)).Single(a => (string)a["asset_item_id"] == asset_item)["cost"]);

            // a user given the inventory module but not the asset one may not read, replace or delete the openings
            string clerk = NewId(), login = "stores." + clerk.Substring(0, 8) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = clerk, ["user_name"] = login, ["email"] = login, ["first_name"] = "Ravi", ["last_name"] = "Stores", ["password"] = "secret123",
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            // The clerk's permission record is fetched whole and only its module and action lists
            // are changed.
            JObject permission = JObject.Parse(company.CallOk("ABConfigurationService", "Display_UserPermission?user_id=" + clerk + "&company_id=" + company.CompanyId));
            // Inventory is the only transaction module, while Display, New, Edit and Delete are
            // all allowed. A refusal below therefore comes from the module, not the action.
            permission["allowed_transaction_modules"] = new JArray((int)AbModules.Inventory);
            permission["allowed_document_action"] = new JArray((int)AbDocumentRightBasedAction.Display, (int)AbDocumentRightBasedAction.New, (int)AbDocumentRightBasedAction.Edit, (int)AbDocumentRightBasedAction.Delete);
            // company_id_list travels in the query string as a JSON array, so it is URI-escaped.
            company.CallOk("ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=false&user_id=" + clerk + "&company_id_list=" + Uri.EscapeDataString("[\"" + company.CompanyId + "\"]") + "&edit_company_id=" + company.CompanyId, permission);
            // The header carries the clerk's own user name, user id and password, with the
            // password run through ABConvert.EncryptPassword, plus the current client time.
            JObject as_clerk = new JObject { ["apikey"] = CompanyFixture.ApiKey, ["username"] = login, ["password"] = ABConvert.EncryptPassword("secret123"),
                ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["user_id"] = clerk, ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // Send with this header makes the call as the clerk. The read, the save and the delete
            // must each end with the same module message.
            Assert.EndsWith("module in transaction Not Exist", (string)company.Send("ABDataService", "GetFixedAssetOpeningStock?location_id=" + location, null, as_clerk)["Message"]);
            Assert.EndsWith("module in transaction Not Exist", (string)company.Send("ABDataService", "SaveFixedAssetOpeningStock", opening, as_clerk)["Message"]);
            Assert.EndsWith("module in transaction Not Exist", (string)company.Send("ABDataService", "DeleteOpeningStockFixedAsset?location_id=" + location, null, as_clerk)["Message"]);
            // The clerk is made inactive once the three refusals are checked.
            company.MakeInactive(clerk, login);
            // The refused save left the opening as it was, with a cost of 1200.
            Assert.Equal(1200.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetFixedAssetOpeningStock?location_id=" + location)).Single(a => (string)a["asset_item_id"] == asset_item)["cost"]);
            // The asset code 0001 from the opening is now listed as an asset number pending use.
            Assert.Equal("0001", (string)JArray.Parse(company.CallOk("ABDataService", "GetPendingAssetNo?asset_item_id=" + asset_item + "&vid=")).Single()["asset_no"]);
            // The fixed-asset ledger list must hold a ledger of the Fixed Assets group.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_LedgerFixAsset?new_id=")), l => (string)l["group_name"] == "Fixed Assets");

            string transfer = NewId(), to_stock = NewId();
            // The asset item goes to a new vendor for 900.
            company.CallOk("ABDataService", "SaveUpdate_AssetTransfer?is_new_mode=true", new JObject
            {
                ["id"] = transfer, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(asset_item), ["party"] = Id(Party("Vendor")), ["amount"] = 900,
            });
            Assert.Equal(900.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_AssetTransfer?id=" + transfer))["amount"]);
            // Asset number 0001 is taken into stock as the Printer item.
            company.CallOk("ABDataService", "SaveUpdate_AssetToInventory?is_new_mode=true", new JObject
            {
                ["id"] = to_stock, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(asset_item), ["asset_no"] = "0001", ["inventory_item"] = Id(item),
            });
            Assert.Equal("0001", (string)JObject.Parse(company.CallOk("ABDataService", "Display_AssetToInventory?id=" + to_stock))["asset_no"]);
            // That transfer into stock is the printer's only stock, so its balance is 1.
            Assert.Equal(1, Balance(item));

            // Deleting the location's openings leaves the read answering Data Not Exist.
            company.CallOk("ABDataService", "DeleteOpeningStockFixedAsset?location_id=" + location);
            Assert.Equal("Data Not Exist", (string)company.Call("ABDataService", "GetFixedAssetOpeningStock?location_id=" + location)["Message"]);
        }

        [Fact]
        public void Batches_give_their_purchase_rate_are_merged_serial_ranges_checked_and_labels_listed_and_printed_by_one_kind()
        {
            string syrup = Item("Syrup");
            // Purchase merges in batch B1 of 10 at MRP 80, bought at the helper's rate of 50.
            string bought = Purchase(syrup, 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "B1", ["batch_qty"] = 10, ["mrp"] = 80, ["item_id"] = syrup } });
            // party_id is appended per call: the batch's own vendor gets the rate 50, and a
            // different vendor gets nothing.
            string rate = "GetBatchPurchaseRate?batch_no=B1&item_id=" + syrup + "&party_id=";
            // Purchase makes a new vendor each time, so the purchase's vendor is read from
            // tr_invoice.
            Assert.Equal(50.0, (double)JObject.Parse(company.CallOk("ABDataService", rate + company.Scalar("select party_id from tr_invoice where id = '" + bought + "'")))["rate"]);
            Assert.True(string.IsNullOrEmpty(company.CallOk("ABDataService", rate + Party("Vendor"))));
            // B2 holds 5 at the same MRP of 80.
            Purchase(syrup, 5, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "B2", ["batch_qty"] = 5, ["mrp"] = 80, ["item_id"] = syrup } });
            // to_batch travels as escaped JSON in the query, and the batch merged away is the
            // body.
            company.CallOk("ABDataService", "Merge_Batch?item_id=" + syrup + "&to_batch=" + Uri.EscapeDataString(new JObject { ["batch_no"] = "B1", ["mrp"] = 80, ["item_id"] = syrup }.ToString()),
                new JObject { ["batch_no"] = "B2", ["mrp"] = 80, ["item_id"] = syrup });
            JToken batch = JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + syrup + "&sub_item_id=&vid=&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            // One batch remains after the merge: B1 with 10 + 5 = 15.
            Assert.Equal("B1|15", (string)batch["batch_no"] + "|" + (double)batch["balance"]);

            // Serials SN100 and SN101 bought: both can be sold, SN102 is not in stock nor can SN101 be bought again.
            string phone = Item("Phone");
            // Each serial carries its prefix and number, and the range checks below work on the
            // numbers.
            Purchase(phone, 2, new JObject { ["multi_details"] = new JArray(new JObject { ["imei1"] = "SN100", ["qty"] = 1, ["num"] = 100, ["prefix"] = "SN" },
                new JObject { ["imei1"] = "SN101", ["qty"] = 1, ["num"] = 101, ["prefix"] = "SN" }) });
            string range = "IsSerialRangeValid?vid=&item_id=" + phone + "&location_id=" + location + "&warehouse_id=" + warehouse;
            // Issuing 100 to 101 passes, since both serials were bought.
            company.CallOk("ABDataService", range + "&vtype=SalesInvoice&receipt_issue=Issue&from_range=100&to_range=101");
            // Extending the issue to 102 reports the first serial with no balance.
            Assert.Equal("Serial No. 102 has no balance", (string)company.Call("ABDataService", range + "&vtype=SalesInvoice&receipt_issue=Issue&from_range=100&to_range=102")["Message"]);
            // A receipt of 101 to 103 reports 101, the first serial already in stock.
            Assert.Equal("Serial No. 101 already received", (string)company.Call("ABDataService", range + "&vtype=PurchaseInvoice&receipt_issue=Receipt&from_range=101&to_range=103")["Message"]);

            // Lines listed for labels of the voucher kind are printed with that kind.
            string label = Item("Label", 0, true);
            string purchase = Purchase(label, 2);
            // voucher_ids takes the purchase id, and the one line listed gives the detail id to
            // print.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "GetVoucherDetailListNew?barcode_type=Voucher&voucher_type=InvoiceSupplier&voucher_ids=" + purchase +
                "&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            // nos 1 asks for one label for that line, sent with an empty format_id.
            JObject printed = company.Call("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.PurchaseInvoice, ["barcode_type"] = (int)AbBarcodeTypeNew.Voucher, ["format_id"] = "",
                ["detail"] = new JArray(new JObject { ["id"] = listed["id"], ["nos"] = 1 }),
            });
            Assert.Equal("", (string)printed["Message"]);
            // The answer's payload is parsed, and its MainData rows hold the labels, one here for
            // the label item.
            Assert.Equal(label, (string)JObject.Parse(CompanyFixture.Ok(printed))["MainData"].Single()["item_id"]);
            // A line that is none: no labels, and no error either.
            printed = company.Call("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.PurchaseInvoice, ["barcode_type"] = (int)AbBarcodeTypeNew.Voucher, ["format_id"] = "",
                ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["nos"] = 1 }),
            });
            Assert.Equal("", (string)printed["Message"]);
            // A fresh GUID as detail id matches no line, so MainData is empty while Message stays
            // empty.
            Assert.Empty(JObject.Parse(CompanyFixture.Ok(printed))["MainData"]);
        }

        [Fact]
        public void A_sub_item_label_is_printed_with_the_sub_item_and_its_rate()
        {
            string sub = NewId();
            // The sub item belongs to a new Shirt item and carries its own sales rate of 450.
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Shirt XL", ["item_id"] = Item("Shirt"), ["sales_rate"] = 450 });
            JObject printed = company.Call("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.MenuSubItem_NEW, ["barcode_type"] = (int)AbBarcodeTypeNew.SubItem, ["format_id"] = "",
                ["detail"] = new JArray(new JObject { ["id"] = sub, ["nos"] = 2 }),
            });
            // nos 2 gives two identical label rows, each with the sub item's name and rate.
            Assert.Equal(new[] { "Shirt XL|450", "Shirt XL|450" }, JObject.Parse(CompanyFixture.Ok(printed))["MainData"].Select(l => (string)l["item_name"] + "|" + (double)l["item_sales_rate"]));
        }

        [Fact]
        public void Barcode_opening_stock_is_imported_and_a_barcode_sold_is_found_for_its_return_by_its_buyer_only()
        {
            // The barcode is JB plus the first eight characters of the item id, so it differs
            // between runs.
            string jeans = Item("Jeans"), barcode = "JB" + jeans.Substring(0, 8);
            // The second row names no known item, so only one row is imported.
            JObject imported = company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_BARCODE&format=&from_date=&to_date=", new JValue(new JArray(
                new JObject { ["Item"] = Name(jeans), ["Qty"] = "4", ["Rate"] = "300", ["MRP"] = "999", ["SalesRate"] = "799", ["Barcode"] = barcode },
                new JObject { ["Item"] = "No such item", ["Qty"] = "1" }).ToString()));
            Assert.Equal("1", (string)imported["IDValue"]);
            JToken opening = JArray.Parse(company.CallOk("ABDataService", "GetBarcodeOpeningStock?location_id=" + location + "&warehouse_id=" + warehouse))
                .Single(b => (string)b["item_id"] == jeans);
            // The opening row keeps the imported barcode and the qty of 4.
            Assert.Equal(barcode + "|4", (string)opening["barcode"] + "|" + (double)opening["qty"]);
            Assert.Equal(4, Balance(jeans));

            string buyer = Party("Customer");
            JObject line = Line(jeans, 1, 999);
            // The same barcode goes into both the line-level and the line barcode fields.
            line["line_level_barcode"] = line["barcode"] = barcode;
            // Line sets no posting_gl, so sales lines here are posted to the company's Sales
            // ledger.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(NewId(), buyer, line));
            // 4 opened less the 1 sold leaves 3.
            Assert.Equal(3, Balance(jeans));
            var returned = new JObject { ["barcode"] = barcode, ["item_id"] = jeans, ["party_id"] = buyer, ["vtype"] = (int)AbMenuMaster.SalesReturn };
            // A sales-return lookup by barcode, item and party finds the 1 sold to the buyer.
            Assert.Equal(1.0, (double)JObject.Parse(company.CallOk("ABDataService", "GetReturnBarcodeInfo", returned))["qty"]);
            // Any other customer, here a fresh one, gets the not-sold message instead.
            returned["party_id"] = Party("Customer");
            Assert.Equal("This barcode not sold to This Party", (string)company.Call("ABDataService", "GetReturnBarcodeInfo", returned)["Message"]);
        }

        [Fact]
        public void A_batch_sold_without_its_MRP_is_listed_less_the_sale_and_its_two_MRPs_apart()
        {
            string ghee = Item("Ghee");
            // Batch G7 is bought twice, at MRP 90 and 120, each with qty mrp / 10, so the batch
            // holds 9 and 12.
            foreach (double mrp in new[] { 90.0, 120.0 })
                Purchase(ghee, mrp / 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "G7", ["batch_qty"] = mrp / 10, ["mrp"] = mrp, ["item_id"] = ghee } });
            // sell sells qty from G7 at 150 without an MRP, then lists the balances in MRP order
            // as mrp|balance. For 3, the 3 come off the 120 row (12 − 3 = 9). For 12 more, the
            // 120's 9 are emptied and 3 come from the 90's, leaving 6. A row at zero is not
            // listed.
            Func<double, string> sell = qty =>
            {
                JObject line = Line(ghee, qty, 150);
                line["batch_detail"] = new JObject { ["batch_no"] = "G7", ["batch_qty"] = qty, ["item_id"] = ghee };
                line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(NewId(), Party("Customer"), line));
                return string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + ghee + "&sub_item_id=&vid=&location_id=" + location +
                    "&warehouse_id=" + warehouse)).OrderBy(b => (double)b["mrp"]).Select(b => (double)b["mrp"] + "|" + (double)b["balance"]));
            };
            // Before, the sale (stored without an MRP) was left out: 90|9,120|12.
            Assert.Equal("90|9,120|9", sell(3));
            // Twelve more, three beyond the 120's nine: those from the 90's, six left as the check allows (before, 90|9: the 120's short of three was dropped).
            Assert.Equal("90|6", sell(12));
        }

        [Fact]
        public void A_batch_merged_into_another_takes_its_sale_sent_without_an_MRP_with_it()
        {
            string tee = Item("Tee");
            // Two batches, TS-101 and TS101, each of 10 at MRP 90.
            foreach (string batch in new[] { "TS-101", "TS101" })
                Purchase(tee, 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 10, ["mrp"] = 90, ["item_id"] = tee } });
            JObject line = Line(tee, 1, 150);
            // A sale of 1 from TS101 that names no MRP.
            line["batch_detail"] = new JObject { ["batch_no"] = "TS101", ["batch_qty"] = 1, ["item_id"] = tee };
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(NewId(), Party("Customer"), line));
            // TS101 is merged into TS-101, so one batch of 10 + 10 − 1 = 19 is listed.
            company.CallOk("ABDataService", "Merge_Batch?item_id=" + tee + "&to_batch=" + Uri.EscapeDataString(new JObject { ["batch_no"] = "TS-101", ["mrp"] = 90, ["item_id"] = tee }.ToString()),
                new JObject { ["batch_no"] = "TS101", ["mrp"] = 90, ["item_id"] = tee });
            // Before, 'TS-101|90|20': the sale, stored at MRP 0, stayed behind under TS101.
            Assert.Equal("TS-101|90|19", string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + tee + "&sub_item_id=&vid=&location_id=" + location +
                "&warehouse_id=" + warehouse)).Select(b => b["batch_no"] + "|" + (double)b["mrp"] + "|" + (double)b["balance"])));
        }

        [Fact]
        public void A_batch_merged_takes_the_bill_of_its_challan_sent_without_an_MRP_with_the_challan()
        {
            string balm = Item("Balm"), buyer = Party("Customer");
            // Batch LT4 holds 8 at MRP 55.
            Purchase(balm, 8, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "LT4", ["batch_qty"] = 8, ["mrp"] = 55, ["item_id"] = balm } });
            JObject delivered = Line(balm, 3, 40);
            // The challan delivers 3 from LT4 without an MRP.
            delivered["batch_detail"] = new JObject { ["batch_no"] = "LT4", ["batch_qty"] = 3, ["item_id"] = balm };
            // The bill line is a deep copy of the challan line, so changing it leaves the
            // challan's line untouched.
            JObject challan = Document(NewId(), buyer, delivered), billed = (JObject)delivered.DeepClone();
            // category and salesman are sent as empty objects on every challan here.
            challan["category"] = challan["salesman"] = new JObject();
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            billed["id"] = NewId();
            // parent ties the bill line to the challan line by voucher id, voucher type and the
            // delivered line's id.
            billed["parent"] = new JObject { ["vid"] = challan["id"], ["vtype"] = (int)AbMenuMaster.DeliveryChallan, ["detail_id"] = delivered["id"] };
            billed["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            JObject bill = Document(NewId(), buyer, billed);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", bill);
            // LT4 is merged into a new number, LT-4. Both documents' lines are then read back.
            company.CallOk("ABDataService", "Merge_Batch?item_id=" + balm + "&to_batch=" + Uri.EscapeDataString(new JObject { ["batch_no"] = "LT-4", ["mrp"] = 55, ["item_id"] = balm }.ToString()),
                new JObject { ["batch_no"] = "LT4", ["mrp"] = 55, ["item_id"] = balm });
            // Before, 'LT-4 LT4': the challan's line moved, its bill's (which moves no batch) kept the old number.
            Assert.Equal("LT-4 LT-4", string.Join(" ", new[] { "Challan?vtype=DeliveryChallan&id=" + challan["id"], "Invoice?vtype=SalesInvoice&id=" + bill["id"] }
                .Select(d => (string)JObject.Parse(company.CallOk("ABDataService", "Display_" + d))["item_detail"].Single()["batch_detail"]["batch_no"])));
        }

        [Fact]
        public void A_batch_merged_with_a_cancelled_sale_sent_without_an_MRP_in_it_can_be_sold_whole_where_batch_balances_are_checked()
        {
            // The Sales ledger id is read once and shared by every sale built by sell.
            string gel = Item("Gel"), sale = NewId(), sales = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1");
            // HG-1 and HG1 each hold 10 at MRP 90, which makes 20 once merged.
            foreach (string batch in new[] { "HG-1", "HG1" })
                Purchase(gel, 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 10, ["mrp"] = 90, ["item_id"] = gel } });
            // sell only builds the line: batch and qty without an MRP, posted to Sales.
            Func<string, double, JObject> sell = (batch, qty) =>
            {
                JObject line = Line(gel, qty, 150);
                line["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = qty, ["item_id"] = gel };
                line["posting_gl"] = Id(sales);
                return line;
            };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(sale, Party("Customer"), sell("HG1", 2)));
            // The sale of 2 from HG1 is cancelled, so after the merge all 20 should be available.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + sale + "&voucher_no=&remark=wrong");
            company.CallOk("ABDataService", "Merge_Batch?item_id=" + gel + "&to_batch=" + Uri.EscapeDataString(new JObject { ["batch_no"] = "HG-1", ["mrp"] = 90, ["item_id"] = gel }.ToString()),
                new JObject { ["batch_no"] = "HG1", ["mrp"] = 90, ["item_id"] = gel });
            // The setup is read and deep-copied before the balance check is switched on. finally
            // puts the copy back even if the sale is refused.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            string setup = "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            try
            {
                inventory["check_batch_balance"] = true;
                // With batch balances checked, the sale of all 20 from HG-1 must pass.
                company.CallOk("ABConfigurationService", setup, inventory);
                // Before, 'Insufficient Batch Balance ... Balance: 18': the sale's issue was merged, its cancellation left under HG1.
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(NewId(), Party("Customer"), sell("HG-1", 20)));
            }
            finally
            {
                // Restores the setup as it was read at the start of the test.
                company.CallOk("ABConfigurationService", setup, before);
            }
        }

        [Fact]
        public void A_batch_looked_up_by_its_number_counts_its_free_quantity_as_the_batch_list_does()
        {
            // The batch number is CP- plus six GUID characters, so it differs between runs.
            string cap = Item("Cap"), batch = "CP-" + NewId().Substring(0, 6);
            // free_qty 2 goes on both the line and its batch: 10 bought plus 2 free.
            Purchase(cap, 10, new JObject { ["free_qty"] = 2, ["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 10, ["free_qty"] = 2, ["mrp"] = 90, ["item_id"] = cap } });
            // The batch is found by its number through the general lookup, with vtype 0, no party
            // and not as a return.
            JToken found = JArray.Parse(company.CallOk("ABDataService", "GetLookupInfo?lookup_value=" + batch + "&vtype=0&location_id=" + location + "&warehouse_id=" + warehouse +
                "&vdate=" + today + "&vid=&party_id=&is_return=false&parent_document_id=&payment_stage=None")).Single();
            // The batch list for the same item. Both must give 10 + 2 = 12.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + cap + "&sub_item_id=&vid=&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            // Before, '10|12': the lookup left the 2 free out.
            Assert.Equal("12|12", (double)found["balance"] + "|" + (double)listed["balance"]);
        }

        [Fact]
        public void A_company_split_off_opens_a_batch_with_its_free_quantity_as_its_stock()
        {
            string syrup = Item("Syrup");
            // 10 bought with 2 free in batch SY-1.
            Purchase(syrup, 10, new JObject { ["free_qty"] = 2, ["batch_detail"] = new JObject { ["batch_no"] = "SY-1", ["batch_qty"] = 10, ["free_qty"] = 2, ["mrp"] = 90, ["item_id"] = syrup } });
            JObject split = null;
            // The split is tried at most four times. It repeats only while the answer is missing
            // or mentions ux_ent_company_code, and it stops at the first other answer.
            for (int attempt = 0; attempt < 4 && (split == null || ((string)split["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
                split = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=2099-11-30");
            // The last answer is passed to CompanyFixture.Ok, and its result is not used.
            CompanyFixture.Ok(split);
            // Before, '10 12': the new company's batch opened without the 2 free its stock has.
            Assert.Equal("12 12", company.Scalar("select concat((select round(sum(if(ri_tag = 0, qty + ifnull(free_qty, 0), -(qty + ifnull(free_qty, 0))))) from et_batch where item_id = '" + syrup +
                "' and company_id <> @c), ' ', (select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + syrup + "' and company_id <> @c))"));
        }

        [Fact]
        public void An_item_s_analysis_counts_a_batch_issued_without_its_MRP_as_the_batch_list_does()
        {
            // batch: true makes Paint a batch-wise item, and day is the fixed vdate the analysis
            // is asked for.
            string paint = Item("Paint", batch: true), day = "2045-06-12";
            // BatchWise turns batch-wise stock on for the company only while the body runs.
            BatchWise(() =>
            {
                // 20 bought into PNT-B at MRP 350.
                Purchase(paint, 20, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "PNT-B", ["batch_qty"] = 20, ["mrp"] = 350, ["item_id"] = paint } });
                // A sale of 2 and a material issue of 1 from the batch, sent without its MRP.
                foreach (var vtype in new[] { "SalesInvoice", "MaterialIssue" })
                {
                    // A sale of 2 to a new customer and a material issue of 1 with no party, both
                    // at 400.
                    JObject line = Line(paint, vtype == "SalesInvoice" ? 2 : 1, 400), document = Document(NewId(), vtype == "SalesInvoice" ? Party("Customer") : null, line);
                    // batch_qty copies the line's qty, 2 or 1, and no MRP is given.
                    line["batch_detail"] = new JObject { ["batch_no"] = "PNT-B", ["batch_qty"] = line["qty"], ["item_id"] = paint };
                    // Only the sale gets a posting ledger.
                    if (vtype == "SalesInvoice") line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
                    // Both documents are dated on the day that the analysis reads. 20 − 2 − 1 = 17
                    // is expected in both listings.
                    document["vdate"] = day;
                    company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", document);
                }
                // Before, the analysis split the batch: 'PNT-B|20,PNT-B|-3'.
                Assert.Equal("PNT-B|17 PNT-B|17", AnalysedAndListed(paint, day));
            });
        }

        [Fact]
        public void An_item_s_analysis_nets_a_batch_of_two_MRPs_with_free_quantity_as_the_batch_list_does()
        {
            string primer = Item("Primer", batch: true), day = "2046-02-18";
            BatchWise(() =>
            {
                // PR-1 bought 10 at MRP 40, then 4 and 1 free at MRP 55; a sale of 8 from it sent without an MRP.
                Purchase(primer, 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "PR-1", ["batch_qty"] = 10, ["mrp"] = 40, ["item_id"] = primer } });
                // The second purchase adds 4 plus 1 free at MRP 55, so PR-1 holds 10 + 5 = 15
                // before the sale.
                Purchase(primer, 4, new JObject { ["free_qty"] = 1, ["batch_detail"] = new JObject { ["batch_no"] = "PR-1", ["batch_qty"] = 4, ["free_qty"] = 1, ["mrp"] = 55, ["item_id"] = primer } });
                // 8 are sold from PR-1 without an MRP, so 15 − 8 = 7 is expected in both the
                // analysis and the list.
                JObject line = Line(primer, 8, 60), sale = Document(NewId(), Party("Customer"), line);
                line["batch_detail"] = new JObject { ["batch_no"] = "PR-1", ["batch_qty"] = 8, ["item_id"] = primer };
                line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
                // The sale is dated on the analysis day.
                sale["vdate"] = day;
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", sale);
                // Before, 'PR-1|-4,PR-1|10': the sale stood against MRP 55 alone, whose free one was left out.
                Assert.Equal("PR-1|7 PR-1|7", AnalysedAndListed(primer, day));
            });
        }

        [Fact]
        public void A_batch_is_listed_less_the_free_quantity_it_gave_without_a_cancelled_sale_and_once_for_a_challan_billed()
        {
            string jam = Item("Gulkand");
            // GJ-7 is bought at MRP 100 and 120, with 10 and 12 of each.
            foreach (double mrp in new[] { 100.0, 120.0 })
                Purchase(jam, mrp / 10, new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "GJ-7", ["batch_qty"] = mrp / 10, ["mrp"] = mrp, ["item_id"] = jam } });
            // sell takes a partial batch_detail, fills in the batch number and item, and uses its
            // batch_qty as the line qty. It returns the new invoice id so the caller can cancel
            // it.
            Func<JObject, string> sell = batch =>
            {
                JObject line = Line(jam, (double)batch["batch_qty"], 150);
                batch["batch_no"] = "GJ-7"; batch["item_id"] = jam; line["batch_detail"] = batch;
                line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
                string id = NewId();
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(id, Party("Customer"), line));
                return id;
            };
            // 3 at MRP 120 with 1 free, then 7 without an MRP, cancelled: 4 and nothing taken from the 120's 12.
            sell(new JObject { ["batch_qty"] = 3, ["free_qty"] = 1, ["mrp"] = 120 });
            // The 7 sold without an MRP is cancelled at once, so only the earlier 3 + 1 free at
            // MRP 120 come off: 12 − 4 = 8.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + sell(new JObject { ["batch_qty"] = 7 }) + "&voucher_no=&remark=wrong");
            // listed gives the batch balances in MRP order as mrp|balance.
            Func<string> listed = () => string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + jam + "&sub_item_id=&vid=&location_id=" + location +
                "&warehouse_id=" + warehouse)).OrderBy(b => (double)b["mrp"]).Select(b => (double)b["mrp"] + "|" + (double)b["balance"]));
            // Before, '0|7,100|10,120|2': the free 1 not counted, the sale kept under 120 and its reversal listed under MRP 0.
            Assert.Equal("100|10,120|8", listed());
            // The 120's 8 delivered by a challan and billed from it: the challan moves the batch, the bill none (before, '100|2': moved twice).
            string buyer = Party("Customer");
            // The 120 row's 8 are delivered by a challan from the same batch and MRP.
            JObject delivered = Line(jam, 8, 150);
            delivered["batch_detail"] = new JObject { ["batch_no"] = "GJ-7", ["batch_qty"] = 8, ["mrp"] = 120, ["item_id"] = jam };
            JObject challan = Document(NewId(), buyer, delivered);
            challan["category"] = challan["salesman"] = new JObject();
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            // The bill line copies the challan line and links to it through parent. It gets a new
            // id and the Sales ledger.
            JObject billed = (JObject)delivered.DeepClone();
            billed["id"] = NewId();
            billed["parent"] = new JObject { ["vid"] = challan["id"], ["vtype"] = (int)AbMenuMaster.DeliveryChallan, ["detail_id"] = delivered["id"] };
            billed["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Document(NewId(), buyer, billed));
            // 8 − 8 empties the 120 row, which is no longer listed, and 100|10 remains.
            Assert.Equal("100|10", listed());
        }

        [Fact]
        public void Batch_challans_are_billed_in_bulk_a_challan_of_a_bill_needs_no_batch_and_their_batches_move_once()
        {
            // Both items are batch-wise and share the batch number TC-B.
            string tc3 = Item("TC-3", batch: true), tc4 = Item("TC-4", batch: true), buyer = Party("Customer");
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            // setup writes a whole inventory setup object, and before is restored with it in
            // finally.
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            // batched gives the batch_detail fragment for an item and qty, without an MRP.
            Func<string, double, JObject> batched = (item, qty) => new JObject { ["batch_detail"] = new JObject { ["batch_no"] = "TC-B", ["batch_qty"] = qty, ["item_id"] = item } };
            try
            {
                // Batch-wise stock and the batch-balance check are both on for the rest of the
                // test.
                inventory["batch_wise_inventory"] = inventory["check_batch_balance"] = true;
                setup(inventory);
                // 8 of each item bought into TC-B.
                foreach (string item in new[] { tc3, tc4 })
                    Purchase(item, 8, batched(item, 8));
                // A challan of TC-3 x5 and TC-4 x2, each from its batch.
                JObject challan = Document(NewId(), buyer, Line(tc3, 5, 90));
                ((JArray)challan["item_detail"]).Add(Line(tc4, 2, 90));
                // Each challan line gets its batch through Merge, using the line's own item id and
                // qty.
                foreach (JObject line in challan["item_detail"])
                    line.Merge(batched((string)line["item"]["id"], (double)line["qty"]));
                challan["category"] = challan["salesman"] = new JObject();
                // The challan takes 5 TC-3 and 2 TC-4 from TC-B.
                company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
                // Before, no bill: 'Batch detail cannot be left blank for item TC-4 ...' in the fail table.
                Assert.Equal("[]", company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_challan&for_date=" + today + "&posting_warehouse_id=" + warehouse,
                    new JArray(challan["id"])));
                // The bill's two lines taken from the challan, the batches and the items as after the challan.
                Func<string, string> held = item => string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + item + "&sub_item_id=&vid=&location_id=" + location +
                    "&warehouse_id=" + warehouse)).Select(b => b["batch_no"] + " " + (double)b["balance"])) + " " + Balance(item);
                // Two linkage rows, one per bill line. held gives the batch balances, then the
                // item balance, as after the challan alone: 8 − 5 = 3 and 8 − 2 = 6.
                Assert.Equal("2|TC-B 3 3|TC-B 6 6", company.Scalar("select count(*) from tr_linkage where parent_vid = '" + challan["id"] + "'") + "|" + held(tc3) + "|" + held(tc4));
                // A bill of TC-3 x2 from its batch, and a challan made from the bill with no batch (before, refused 'Batch detail cannot be left blank'): taken once.
                JObject sold = Line(tc3, 2, 90), bill = Document(NewId(), buyer, sold), delivered = Line(tc3, 2, 90);
                sold.Merge(batched(tc3, 2));
                sold["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", bill);
                // The challan line points at the bill line through parent, with vtype
                // SalesInvoice.
                delivered["parent"] = new JObject { ["vid"] = bill["id"], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["detail_id"] = sold["id"] };
                JObject again = Document(NewId(), buyer, delivered);
                again["category"] = again["salesman"] = new JObject();
                company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", again);
                // 3 − 2 = 1 in the batch and in the item, so the bill and its challan take the 2
                // only once.
                Assert.Equal("TC-B 1 1", held(tc3));
            }
            finally
            {
                // Restores the setup copied at the start, even when an assertion fails.
                setup(before);
            }
        }

        [Fact]
        public void A_challan_made_from_a_bill_is_neither_pending_nor_billed_again_one_of_its_own_is()
        {
            string hinge = Item("Hinge"), buyer = Party("Customer"), day = "2046-02-17";
            // 6 hinges bought. Every document here is dated on the test's day, the day the pending
            // query asks for.
            Purchase(hinge, 6);
            // A bill of 2 with a challan made from it, and a separate challan of 1 that has no
            // parent.
            JObject sold = Line(hinge, 2, 100), bill = Document(NewId(), buyer, sold), delivered = Line(hinge, 2, 100);
            sold["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            bill["vdate"] = day;
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", bill);
            delivered["parent"] = new JObject { ["vid"] = bill["id"], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["detail_id"] = sold["id"] };
            JObject made = Document(NewId(), buyer, delivered), own = Document(NewId(), buyer, Line(hinge, 1, 90));
            // Both challans are saved on the same day, with empty category and salesman.
            foreach (JObject challan in new[] { made, own })
            {
                challan["vdate"] = day;
                challan["category"] = challan["salesman"] = new JObject();
                company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            }
            // bulk asks for a bill from a single challan and returns the whole answer, not just
            // the payload.
            Func<JObject, JObject> bulk = challan => company.Call("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_challan&for_date=" + day +
                "&posting_warehouse_id=" + warehouse, new JArray(challan["id"]));
            // Before, the bill's challan was listed with its 2 and billed again.
            Assert.Equal(own["id"] + " 1", string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetDocumentPending?PendingType=SalesDispatchPending&location_ids=&party_ids=" + buyer +
                "&from_date=" + day + "&to_date=" + day)).Select(r => r["id"] + " " + (double)r["balance_qty"])));
            // The challan made from the bill is refused as invalid lstVID input. The own challan
            // is billed with an empty fail table.
            Assert.Equal("Invalid Input: lstVID|[]", bulk(made)["Message"] + "|" + bulk(own)["JsonDataTable"]);
        }

        [Fact]
        public void An_order_made_in_bulk_into_a_challan_and_the_challan_into_a_bill_keep_the_orders_rate()
        {
            string rivet = Item("Rivet"), buyer = Party("Customer");
            // 6 rivets bought. The order takes 4 at 70.
            Purchase(rivet, 6);
            JObject order = Document(NewId(), buyer, Line(rivet, 4, 70));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // bulk runs one bulk conversion of the given type on one parent id and returns its
            // fail table.
            Func<string, string, string> bulk = (type, parent) => company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=" + type + "&for_date=" + today +
                "&posting_warehouse_id=" + warehouse, new JArray(parent));
            // Before, the untaxed line failed the challan ('Column 'tax_rate' does not belong to table'), and a bill took the item's rate (none: 0).
            Assert.Equal("[]", bulk("bulk_challan_from_sales_order", (string)order["id"]));
            // The challan made from the order is found through tr_linkage.
            string challan = company.Scalar("select vid from tr_linkage where parent_vid = '" + order["id"] + "'");
            Assert.Equal("[]", bulk("bulk_invoice_from_sales_challan", challan));
            // The challan's and the bill's bill_amount must both be 4 × 70 = 280, with 6 − 4 = 2
            // rivets left.
            Assert.Equal("280.000000 280.000000 2", company.Scalar("select concat(bill_amount, ' ', (select i.bill_amount from tr_invoice i where i.id = (select l.vid from tr_linkage l " +
                "where l.parent_vid = d.id))) from tr_delivery d where id = '" + challan + "'") + " " + Balance(rivet));
        }

        [Fact]
        public void A_return_plan_made_in_bulk_into_a_return_challan_and_the_challan_into_a_sales_return()
        {
            string kettle = Item("Kettle"), buyer = Party("Customer"), day = "2047-06-11";
            // 10 kettles bought. A bill of 4 and a return plan of 2 at 1100 are both dated on the
            // test's day.
            Purchase(kettle, 10);
            JObject sold = Line(kettle, 4, 1100), bill = Document(NewId(), buyer, sold), plan = Document(NewId(), buyer, Line(kettle, 2, 1100));
            sold["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            bill["vdate"] = plan["vdate"] = day;
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", bill);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=return_plan&is_new_mode=true", plan);
            Func<string, string, string> bulk = (type, parent) => company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=" + type + "&for_date=" + day +
                "&posting_warehouse_id=" + warehouse, new JArray(parent));
            // Before, the return challan was refused: '[{"row_no":1,"key":"00001","message":"Invalid vtype : 197"}]'.
            Assert.Equal("[]", bulk("bulk_return_challan_from_return_plan", (string)plan["id"]));
            // The return challan made from the plan is found through tr_linkage.
            string challan = company.Scalar("select vid from tr_linkage where parent_vid = '" + plan["id"] + "'");
            // The return challan is worth 2 × 1100 = 2200 and brings 2 back: 10 − 4 + 2 = 8.
            Assert.Equal("2200.000000 8", company.Scalar("select bill_amount from tr_delivery where id = '" + challan + "'") + " " + Balance(kettle));
            // The sales return is made in bulk from that challan. The check that follows expects
            // the stock to stay at 8.
            Assert.Equal("[]", bulk("bulk_sales_return_from_return_challan", challan));
            // The challan took the kettles in; before, the return took them in again (10).
            Assert.Equal("2200.000000 8", company.Scalar("select i.bill_amount from tr_invoice i where i.id = (select l.vid from tr_linkage l where l.parent_vid = '" + challan + "')") + " " + Balance(kettle));

            // A garment item's return made in bulk from a plan builds its barcode detail, so with lines split by attribute its grand packs go in (before, none: 0).
            string shirt = NewId();
            // The shirt uses all three units: 12 stock units to a pack and 10 packs to a grand
            // pack.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = shirt, ["name"] = "Shirt " + shirt.Substring(0, 6), ["stock_unit_id"] = unit, ["pack_unit_id"] = unit, ["grand_pack_unit_id"] = unit,
                ["unit_option"] = (int)ABUnitOption.AllThreeUnits, ["stock_vs_pack"] = 12, ["pack_vs_gpack"] = 10, ["garment_item_type"] = (int)ABBusinessItemType.GarmentsItem,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // A plan to take back 120 shirts, which is 120 / 12 = 10 packs and 10 / 10 = 1 grand
            // pack.
            JObject shirts = Document(NewId(), buyer, Line(shirt, 120, 90));
            shirts["vdate"] = day;
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=return_plan&is_new_mode=true", shirts);
            // The setup is read and deep-copied so the attribute input mode can be restored in
            // finally.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Document attributes are entered by line-level distribution only while the return
                // is made.
                inventory["item_document_attribute_input_as"] = (int)ABItemDocumentAttributeInputAs.LineLevelAttributeDistribution;
                setup(inventory);
                Assert.Equal("[]", bulk("bulk_sales_return_from_return_plan", (string)shirts["id"]));
            }
            finally
            {
                setup(before);
            }
            // The return's stock row must hold 120, 10 and 1 in stock, pack and grand-pack units.
            Assert.Equal("120.000000 10.000000 1.000000", company.Scalar("select concat_ws(' ', qty, pack_qty, gpack_qty) from et_stock where vid = (select l.vid from tr_linkage l where l.parent_vid = '" + shirts["id"] + "' limit 1)"));
        }

        [Fact]
        public void A_challan_line_taxed_where_its_item_has_none_is_billed_in_bulk_with_its_tax()
        {
            string washer = Item("Washer"), buyer = Party("Customer"), day = "2046-03-09";
            // 5 washers bought. The item has no tax of its own.
            Purchase(washer, 5);
            // A challan line of 3 at 40 = 120, taxed at TAX@18% on the line: 120 × 0.18 = 21.6,
            // and the bill is 141.6.
            JObject line = Line(washer, 3, 40), challan = Document(NewId(), buyer, line);
            line["tax"] = Id(company.Scalar("select id from mst_tax_code where company_id = @c and name = 'TAX@18%' limit 1"));
            line["tax_rate"] = 18;
            // The line's tax amount and the document's tax total are set together to 21.6.
            line["tax_amount"] = challan["document_billing_charges"]["tax_amount_total"] = 21.6;
            challan["document_billing_charges"]["bill_amount"] = 141.6;
            challan["vdate"] = day;
            challan["category"] = challan["salesman"] = new JObject();
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            // An empty fail table means the bill was made.
            Assert.Equal("[]", company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_challan&for_date=" + day + "&posting_warehouse_id=" + warehouse,
                new JArray(challan["id"])));
            // Before, the bill dropped the challan's 18%: '0.000000 0.000000 120.000000'.
            Assert.Equal("18.000000 21.600000 141.600000", company.Scalar("select concat(d.tax_rate, ' ', i.tax_amount_total, ' ', i.bill_amount) from tr_invoice i " +
                "join tr_invoice_detail d on d.vid = i.id where i.id = (select l.vid from tr_linkage l where l.parent_vid = '" + challan["id"] + "')"));
        }

        [Fact]
        public void A_job_card_synced_up_from_the_desktop_is_pending_and_read_with_its_lines()
        {
            string item = Item("Screen"), card = NewId(), customer = Party("Customer");
            // Row adds the enterprise and company ids to a row. Each table object, keyed by its
            // table name, is sent as its JSON text run through ABConvert.Encrypt.
            JObject Row(JObject parts) { parts["enterprise_id"] = company.LoggedIn["enterprise_id"]; parts["company_id"] = company.CompanyId; return parts; }
            // One table a call, the card and then its line.
            foreach (var table in new[] {
                new JObject { ["demo.tr_jobcard.PRI."] = new JArray(Row(new JObject { ["id"] = card, ["vtype"] = (int)AbMenuMaster.JobCard, ["vno"] = "JC1", ["vdate"] = today,
                    ["branch_id"] = location, ["customer_id"] = customer, ["issue_reported"] = "No display" })) },
                new JObject { ["demo.tr_jobcard_detail.PRI."] = new JArray(Row(new JObject { ["id"] = NewId(), ["vid"] = card, ["sr_no"] = 1, ["item_id"] = item, ["qty"] = 1, ["rate"] = 900, ["amount"] = 900 })) } })
                company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(table.ToString())));
            // The card saved through the sync reads back with its issue and the item of its one
            // line.
            JObject info = JObject.Parse(company.CallOk("ABDataService", "GetJobCardInfo?id=" + card));
            Assert.Equal("No display|" + item, (string)info["issue_reported"] + "|" + (string)info["detail"].Single()["item"]["id"]);
            // The card is pending for an issue against job card at the location.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "FillPendingJobcard?vtype=IssueAgainstJobcard&location_id=" + location + "&voucher_id=")), r => (string)r["id"] == card);
        }

        [Fact]
        public void Two_items_merged_leave_the_documents_and_stock_of_the_one_under_the_other()
        {
            // Two items named Sugar, told apart by their GUID parts. 4 are bought of the first and
            // 6 of the second.
            string from = Item("Sugar"), to = Item("Sugar"), bought = Purchase(from, 4);
            Purchase(to, 6);
            // from is merged into to.
            company.CallOk("ABDataService", "Merge_Master?master_type=ITEM&from_master_id=" + from + "&to_master_id=" + to);
            // The purchase of from now names to.
            Assert.Equal(to, company.Scalar("select item_id from tr_invoice_detail where vid = '" + bought + "'"));
            // from no longer exists as an item.
            Assert.Equal("0", company.Scalar("select count(*) from mst_item where id = '" + from + "'"));
            // 4 + 6 = 10 now stand under to.
            Assert.Equal(10, Balance(to));
            // Merging an item into itself is refused with a message.
            Assert.Equal("Invalid Input : From Master and To Master cannot be same",
                (string)company.Call("ABDataService", "Merge_Master?master_type=ITEM&from_master_id=" + to + "&to_master_id=" + to)["Message"]);
        }

        [Fact]
        public void An_item_weighment_synced_up_from_the_desktop_is_printed_with_its_item()
        {
            string item = Item("Cashew"), weighment = NewId();
            // One tr_item_weighment row keyed by its table name, sent encrypted like the job card
            // tables.
            string sent = new JObject
            {
                ["demo.tr_item_weighment.PRI."] = new JArray(new JObject
                {
                    ["id"] = weighment, ["enterprise_id"] = company.LoggedIn["enterprise_id"], ["company_id"] = company.CompanyId, ["item_id"] = item, ["net_weight"] = 12.5,
                }),
            }.ToString();
            company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(sent)));
            // Print type 0 without schema. The single print row carries the weighment id and the
            // item's name.
            JToken printed = JArray.Parse(company.CallOk("ABUtilityService", "GetDocumentPrintData?vtype=ITEM_WEIGHMENT&voucher_id=" + weighment + "&print_type=0&with_schema=false")).Single();
            Assert.Equal(weighment + "|" + Name(item), (string)printed["id"] + "|" + printed["item_name"]);
        }

        [Fact]
        public void A_pending_sales_order_plans_the_materials_of_its_bill_of_materials_and_the_summary_what_is_left_to_requisition()
        {
            // 4 boards in stock and no screws. The BOM needs 2 boards and 8 screws per shelf.
            string board = Item("Board"), screw = Item("Screw"), shelf = Item("Shelf"), bom = NewId();
            Purchase(board, 4);
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = bom, ["name"] = "Shelf " + bom.Substring(0, 6), ["finish_item"] = Id(shelf), ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = Id(board), ["rm_qty"] = 2 }, new JObject { ["rm_item"] = Id(screw), ["rm_qty"] = 8 }),
            });
            // A sales order of 3 shelves for a new customer.
            JObject order = Document(NewId(), Party("Customer"), Line(shelf, 3, 1000));
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // Both reports are filtered to today alone.
            var filter = new JObject { ["period_from"] = new JObject { ["value"] = today }, ["period_to"] = new JObject { ["value"] = today } };
            // report runs a report by its menu number with that filter.
            Func<AbMenuMaster, JArray> report = menu => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)menu, filter));

            // Three shelves take 6 boards and 24 screws; less the 4 boards in stock, 2 boards and the 24 screws are left to requisition.
            Assert.Equal(Name(board) + ":6|" + Name(screw) + ":24", string.Join("|", report(AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning)
                .Where(r => (string)r["voucher_id"] == (string)order["id"]).Select(r => r["rm_item_name"] + ":" + (double)r["req_qty"]).OrderBy(r => r)));
            // The summary nets off stock: 6 − 4 = 2 boards, and all 24 screws since none are held.
            JArray summary = report(AbMenuMaster.Rpt_SalesOrder_PendingProductionRequirementPlanning_Summary);
            Assert.Equal("2|24", string.Join("|", new[] { board, screw }.Select(i => (double)summary.Single(r => (string)r["rm_item_id"] == i)["pending_req_qty"])));
        }

        /// <summary>
        /// A fresh GUID string with hyphens. Names and numbers take its first six or eight
        /// characters.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Wraps an id as {id}, the form that document fields use for references.
        /// </summary>
        private static JObject Id(string id)
        {
            return new JObject { ["id"] = id };
        }

        /// <summary>
        /// The item's full name, GUID suffix included, used where imports and printouts name items.
        /// </summary>
        private string Name(string item)
        {
            return company.Scalar("select name from mst_item where id = '" + item + "'");
        }

        /// <summary>Runs the job with batch-wise stock on, the company's inventory setup put back after.</summary>
        private void BatchWise(Action job)
        {
            // The current setup is read and a deep copy kept, so the original is put back even if
            // the job throws.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                inventory["batch_wise_inventory"] = true;
                setup(inventory);
                job();
            }
            finally
            {
                setup(before);
            }
        }

        /// <summary>The item's batch rows in its analysis on the day, then in the batch list: 'batch|balance,...'.</summary>
        private string AnalysedAndListed(string item, string day)
        {
            // Keeps the analysis rows of group "5.Batch wise balance" and takes the first word of
            // each description as the batch number. It then appends the batch list, both as
            // batch|balance joined by a space.
            return string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + item + "&vdate=" + day))
                .Where(r => (string)r["group_name"] == "5.Batch wise balance").Select(r => ((string)r["description"]).Split(' ')[0] + "|" + (double)r["value"])) + " " +
                string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + item + "&sub_item_id=&vid=&location_id=" + location +
                "&warehouse_id=" + warehouse)).Select(b => b["batch_no"] + "|" + (double)b["balance"]));
        }

        /// <summary>
        /// Creates an item named name plus six GUID characters in the NOS unit and the company's
        /// first item group, passing type, print_barcode and batch_wise_inventory as given. Returns
        /// its id.
        /// </summary>
        private string Item(string name, int type = 0, bool print_barcode = false, bool batch = false)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = unit, ["type"] = type, ["print_barcode"] = print_barcode, ["batch_wise_inventory"] = batch,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        /// <summary>
        /// Creates a customer or vendor by kind, with a billing address and shipping the same as
        /// billing. Returns its id.
        /// </summary>
        private string Party(string kind)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = kind + " " + id.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "1 Mill Road", ["country"] = "IN" },
            });
            return id;
        }

        /// <summary>
        /// A line of qty at rate in the NOS unit and default warehouse, with amount and taxable
        /// both qty × rate, for example 3 × 40 = 120.
        /// </summary>
        private JObject Line(string item, double qty, double rate)
        {
            return new JObject
            {
                ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
            };
        }

        /// <summary>
        /// Wraps one line into a voucher dated today in the default location and warehouse. Its
        /// taxable total, bill value and bill amount all equal the line amount.
        /// </summary>
        private JObject Document(string id, string party, JObject line)
        {
            double amount = (double)line["amount"];
            var document = new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            // Callers pass null for a POS sale or material issue, and the party field is then left
            // out.
            if (party != null) document["party"] = Id(party);
            return document;
        }

        /// <summary>A purchase invoice of qty at 50 from a new supplier, the line taking the given parts; its id.</summary>
        private string Purchase(string item, double qty, JObject parts = null)
        {
            JObject line = Line(item, qty, 50);
            // The purchase line is posted to the company's Purchase ledger.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            // Keys in parts, such as batch_detail, free_qty or multi_details, override or add to
            // the line's keys.
            if (parts != null) line.Merge(parts);
            string id = NewId();
            // Each purchase comes from a fresh vendor.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Document(id, Party("Vendor"), line));
            return id;
        }

        /// <summary>The item's stock in the location and warehouse (GetItemBalanceForList); 0 where it has none.</summary>
        private double Balance(string item)
        {
            // Lists the balance of every item in the default location and warehouse.
            JArray rows = JArray.Parse(company.CallOk("ABDataService", "GetItemBalanceForList?branch_id=" + location + "&warehouse_id=" + warehouse));
            // SingleOrDefault gives 0 when the item has no row and throws when it has more than
            // one.
            return rows.Where(r => (string)r["item_id"] == item).Select(r => (double)r["balance"]).SingleOrDefault();
        }
    }
}
