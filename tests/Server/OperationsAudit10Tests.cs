/*
 * Runs operational documents end to end on the shared company fixture and checks what they leave
 * in stock balances, ledger postings and read-back displays. The constructor looks up the default
 * location, default warehouse and NOS unit, and every helper builds on those ids. Item creates a
 * uniquely named item, Purchase stocks it through a purchase invoice from a fresh vendor, and Line
 * builds detail rows. Balance and Postings read et_stock_balance and et_transaction_master as
 * compact strings, so one Assert.Equal can compare several values. Tests call Item and Purchase
 * first, then save the document under test, then read its effects.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Operational jobs as a new user runs them (production, POS, assets, document lifecycle), through the running
    /// host: what each leaves in stock and postings and what its displays read back.
    /// </summary>
    [Collection("Company")]
    public class OperationsAudit10Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// today is fixed once per instance in yyyy-MM-dd form; it serves both as each document's
        /// vdate and as the date in list queries.
        /// </summary>
        private readonly string location, warehouse, unit, today = DateTime.Today.ToString("yyyy-MM-dd");

        public OperationsAudit10Tests(CompanyFixture company)
        {
            this.company = company;
            // xUnit builds a new instance for each test, so these lookups run before every test.
            // The unit is the one whose uqc is NOS, and these ids are sent on every document and
            // stock query.
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
        }

        [Fact]
        public void A_production_of_part_of_its_bill_receives_its_by_product_and_shows_the_bills_name()
        {
            string cloth = Item("Cloth"), panel = Item("Panel"), scrap = Item("Scrap"), bom = NewId(), production = NewId();
            Purchase(cloth, 10);
            // The bill makes 1 panel from 2 cloth; its name carries a GUID slice so the display
            // check below can recognise it.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = bom, ["name"] = "Panel " + bom.Substring(0, 6), ["finish_item"] = Id(panel), ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = Id(cloth), ["rm_qty"] = 2 }),
            });
            // 3 of the 4 panels planned are made, with a by-product of 1 scrap.
            company.CallOk("ABDataService", "SaveUpdate_BOMBasedProduction?vtype=BomProduction&is_new_mode=true", new JObject
            {
                ["id"] = production, ["vdate"] = today, ["location"] = Id(location), ["bom"] = Id(bom), ["finish_item"] = Id(panel), ["finish_qty"] = 4, ["finish_produced_qty"] = 3,
                ["finish_warehouse"] = Id(warehouse), ["rm_warehouse"] = Id(warehouse), ["item_detail"] = new JArray(Line(cloth, 6, 50)),
                ["byproduct_item"] = Id(scrap), ["byproduct_qty"] = 1,
            });
            // Worked numbers: 10 cloth bought minus the 6 on the item detail (2 per panel for the
            // 3 made) leaves 4. Panels come in at the produced 3, not the planned 4, and the
            // by-product adds 1 scrap.
            Assert.Equal("4|3|1", Balance(cloth) + "|" + Balance(panel) + "|" + Balance(scrap));
            // The display returns the bill as an object, and its name must be the one saved above.
            Assert.Equal("Panel " + bom.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_BOMBasedProduction?vtype=BomProduction&id=" + production))["bom"]["name"]);
        }

        [Fact]
        public void Documents_of_types_without_a_delete_of_their_own_are_deleted_with_what_they_made()
        {
            // An asset made from a laptop in stock: deleted, the laptop is in stock again and the asset is no more.
            string laptop = Item("Laptop"), asset_item = NewId(), to_asset = NewId();
            // Two laptops are bought so one stays in stock after the conversion.
            Purchase(laptop, 2);
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Laptop asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // One laptop becomes one asset numbered LT-1 at a cost of 500; the detail row carries
            // the asset number as vno text plus its num.
            company.CallOk("ABDataService", "SaveUpdate_InventoryToAsset?is_new_mode=true", new JObject
            {
                ["id"] = to_asset, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["inventory_item"] = Id(laptop), ["asset_item"] = Id(asset_item),
                ["quantity"] = 1, ["cost"] = 500, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["asset_no"] = new JObject { ["vno"] = "LT-1", ["num"] = 1 } }),
            });
            Assert.Equal("1", Balance(laptop));
            // Delete_Document serves all three document types below, each chosen by master_type.
            // After the delete, the laptop stock is back from 1 to 2 and the asset-number list
            // answers with an empty body.
            company.CallOk("ABDataService", "Delete_Document?master_type=InventoryToAsset&id=" + to_asset + "&remark=wrong");
            Assert.Equal("2", Balance(laptop));
            Assert.Null(company.CallOk("ABDataService", "GetPendingAssetNo?asset_item_id=" + asset_item + "&vid="));

            // An alteration taken in at the counter.
            string order = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationOrder?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1")), ["item_description"] = "Hem", ["qty"] = 1,
            })["IDValue"];
            // The alteration is saved without an id, so the id used here is the IDValue from the
            // save's reply; deleting must remove its row.
            company.CallOk("ABDataService", "Delete_Document?master_type=POSAlterationOrder&id=" + order + "&remark=wrong");
            Assert.Equal("0", company.Scalar("select count(*) from tr_pos_alteration_order where id = '" + order + "'"));

            // A POS customer.
            string customer = NewId();
            // The phone is a fixed two-digit prefix plus eight random digits, so runs do not reuse
            // a number; other tests use other prefixes.
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject
            {
                ["id"] = customer, ["name"] = "Meera " + customer.Substring(0, 6), ["address"] = new JObject { ["phone"] = "94" + new Random().Next(10000000, 99999999) },
            });
            company.CallOk("ABDataService", "Delete_Document?master_type=POSCustomer&id=" + customer + "&remark=wrong");
            Assert.Equal("0", company.Scalar("select count(*) from mst_pos_customer where id = '" + customer + "'"));
        }

        [Fact]
        public void An_asset_made_from_stock_is_unlisted_with_its_cancelled_document_and_listed_again_once_restored()
        {
            string laptop = Item("Laptop"), asset_item = NewId(), to_asset = NewId();
            Purchase(laptop, 2);
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Laptop asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            company.CallOk("ABDataService", "SaveUpdate_InventoryToAsset?is_new_mode=true", new JObject
            {
                ["id"] = to_asset, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["inventory_item"] = Id(laptop), ["asset_item"] = Id(asset_item),
                ["quantity"] = 1, ["cost"] = 500, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["asset_no"] = new JObject { ["vno"] = "LC-1", ["num"] = 1 } }),
            });
            string pending = "GetPendingAssetNo?asset_item_id=" + asset_item + "&vid=";
            // Cancelling rather than deleting keeps the document: the laptop comes back into stock
            // (2) and LC-1 leaves the pending list. Restoring then takes the laptop out again (1)
            // and lists LC-1 as the only pending number.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=InventoryToAsset&voucher_id=" + to_asset + "&voucher_no=&remark=wrong");
            Assert.Equal("2", Balance(laptop));
            Assert.Null(company.CallOk("ABDataService", pending));
            company.CallOk("ABDataService", "RestoreDocument?voucher_type=InventoryToAsset&voucher_id=" + to_asset + "&voucher_no=&remark=again");
            Assert.Equal("1|LC-1", Balance(laptop) + "|" + (string)JArray.Parse(company.CallOk("ABDataService", pending)).Single()["asset_no"]);
            // History rows with an empty remark are dropped and the rest sorted, so the cancel and
            // restore remarks, each prefixed by its action, must be exactly these two.
            Assert.Equal("Cancelled: wrong|Restored: again", string.Join("|", JArray.Parse(company.CallOk("ABDataService", "GetDocumentHistory?voucher_id=" + to_asset))
                .Select(h => (string)h["action_remark"]).Where(r => r != "").OrderBy(r => r)));
        }

        [Fact]
        public void The_advance_of_a_POS_order_whose_bill_is_cancelled_is_there_to_be_taken_again()
        {
            string kurta = Item("Kurta"), customer = NewId(), order = NewId(), cash = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'");
            Purchase(kurta, 5);
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject
            {
                ["id"] = customer, ["name"] = "Meera " + customer.Substring(0, 6), ["address"] = new JObject { ["phone"] = "93" + new Random().Next(10000000, 99999999) },
            });
            // The order takes 500 in cash as advance against two kurtas at 710, 1420 in all; the
            // billing totals are filled in by the test to match the line.
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["pos_party"] = Id(customer), ["advance"] = 500, ["advance_tender"] = Id(cash),
                ["counter"] = Id(company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1")), ["item_detail"] = new JArray(Line(kurta, 2, 710)),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1420, ["bill_value"] = 1420, ["bill_amount"] = 1420 },
            });
            // Billing the order answers with an empty body, and the advance list for this customer
            // and the cash tender then answers with an empty body too.
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            string advance = "GetPOSOrderAdvance?pos_party_id=" + customer + "&tender_id=" + cash + "&as_on=" + today + "&vid=";
            Assert.Null(company.CallOk("ABDataService", advance));
            // The test does not know the bill's id, so its vid is found through the et_tender row
            // that carries this order's advance. Cancelling that bill must put the full 500 back
            // as the customer's one open advance.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=POSInvoice&voucher_id=" + company.Scalar("select vid from et_tender where advance_order_id = '" + order + "'") + "&voucher_no=&remark=wrong");
            Assert.Equal(500.0, (double)JArray.Parse(company.CallOk("ABDataService", advance)).Single()["balance"]);
        }

        [Fact]
        public void Only_POS_bills_wait_for_dispatch()
        {
            string saree = Item("Saree"), bill = NewId();
            string bought = Purchase(saree, 3);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", new JObject
            {
                ["id"] = bill, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["item_detail"] = new JArray(Line(saree, 1, 300)),
                ["counter"] = Id(company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1")),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 300, ["bill_value"] = 300, ["bill_amount"] = 300 },
            });
            foreach (string summary in new[] { "false", "true" })
            {
                // Both detail and summary modes, filtered to today and to no particular counter,
                // must list the POS bill and leave out the purchase invoice.
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetPOSInvPendingForDispatch?fromDate=" + today + "&toDate=" + today + "&counter_id=&is_summary=" + summary +
                    "&pending_option=0&search_option=0&search_value="));
                // bool.ToString gives True or False, so the pair reads True|False when only the
                // POS bill appears.
                Assert.Equal("True|False", pending.Any(r => (string)r["vid"] == bill) + "|" + pending.Any(r => (string)r["vid"] == bought));
            }
        }

        [Fact]
        public void Material_returned_from_the_production_floor_is_in_the_warehouse_again()
        {
            string yarn = Item("Yarn"), floor = NewId();
            Purchase(yarn, 10);
            company.CallOk("ABDataService", "SaveUpdate_ProductionFloor?is_new_mode=true", new JObject { ["id"] = floor, ["name"] = "Floor " + floor.Substring(0, 6) });
            // Each pair is a voucher type and a quantity: 5 yarn issued to the floor and 2
            // returned, so the 10 bought leave 10 - 5 + 2 = 7 in the warehouse.
            foreach (var moved in new[] { Tuple.Create("ProductionFloorIssue", 5), Tuple.Create("ProductionFloorReturn", 2) })
            {
                company.CallOk("ABDataService", "SaveUpdate_ProductionFloorMaterial?vtype=" + moved.Item1 + "&is_new_mode=true", new JObject
                {
                    ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["production_floor"] = Id(floor), ["item_detail"] = new JArray(Line(yarn, moved.Item2, 50)),
                });
            }
            Assert.Equal("7", Balance(yarn));
        }

        [Fact]
        public void A_POS_order_already_billed_is_not_billed_again()
        {
            string kurta = Item("Kurta"), order = NewId();
            Purchase(kurta, 5);
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["counter"] = Id(Counter()), ["item_detail"] = new JArray(Line(kurta, 2, 1070)),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 2140, ["bill_value"] = 2140, ["bill_amount"] = 2140 },
            });
            // The first conversion bills the order and answers with an empty body. A second
            // conversion reports the order with a Reason saying nothing is pending. The checks
            // show one linked document and 5 - 2 = 3 kurtas in stock.
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            Assert.Contains("Pending: 0", (string)JArray.Parse(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order))).Single()["Reason"]);
            Assert.Equal("1|3", company.Scalar("select count(distinct vid) from tr_linkage where parent_vid = '" + order + "'") + "|" + Balance(kurta));
        }

        [Fact]
        public void A_POS_order_delivered_is_mailed_to_its_customer()
        {
            // The mail address carries a GUID slice, so any logged mail to it can only come from
            // this test.
            string customer = NewId(), order = NewId(), mail = "meera." + customer.Substring(0, 6) + "@example.com";
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject
            {
                ["id"] = customer, ["name"] = "Meera " + customer.Substring(0, 6), ["address"] = new JObject { ["phone"] = "96" + new Random().Next(10000000, 99999999), ["email"] = mail },
            });
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["pos_party"] = Id(customer), ["counter"] = Id(Counter()),
                ["item_detail"] = new JArray(Line(Item("Sherwani"), 1, 900)), ["document_billing_charges"] = new JObject { ["taxable_total"] = 900, ["bill_value"] = 900, ["bill_amount"] = 900 },
            });
            // Delivered is sent as its enum number, with the receiver details in the query and a
            // JSON null body. The order's item is never bought, and the only check is one row in
            // the enterprise communication log addressed to the customer.
            company.CallOk("ABDataService", "UpdatePOSOrderStatus?order_id=" + order + "&status=" + (int)POSOrderStatus.Delivered + "&remark=handed&received_by=Meera&receiver_mobile=&receiver_id=",
                JValue.CreateNull());
            Assert.Equal("1", company.Scalar("select count(*) from enterprise.log_communication where email_to = '" + mail + "'"));
        }

        [Fact]
        public void A_card_settlement_an_alteration_delivered_and_an_asset_handed_to_a_vendor_are_posted()
        {
            // A card bill left owed by the counter's party until settled into the card's bank.
            string shirt = Item("Shirt"), card = NewId(), bank = NewId(), bill = NewId(), settlement = NewId();
            Purchase(shirt, 2);
            // The tender type is created as a credit card with no posting ledger; the bill for two
            // shirts at 500 is paid 1000 by it.
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=true", new JObject { ["id"] = card, ["name"] = "Card " + card.Substring(0, 6), ["type"] = (int)ABTenderType.CREDIT_CARD });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", new JObject
            {
                ["id"] = bill, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["counter"] = Id(Counter()), ["item_detail"] = new JArray(Line(shirt, 2, 500)),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 1000, ["bill_value"] = 1000, ["bill_amount"] = 1000 },
                ["tender_detail"] = new JArray(new JObject { ["tender"] = Id(card), ["amount"] = 1000 }),
            });
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Card bank " + bank.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "CB" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The bank ledger is attached to the tender type only after the bill is saved, so the
            // bank in the settlement's postings comes from the tender as it stands when settling.
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=false", new JObject { ["id"] = card, ["name"] = "Card " + card.Substring(0, 6), ["type"] = (int)ABTenderType.CREDIT_CARD, ["posting_gl"] = Id(bank) });
            company.CallOk("ABDataService", "SaveUpdate_POSTenderSettlement?is_new_mode=true", new JObject
            {
                ["id"] = settlement, ["vdate"] = today, ["location"] = Id(location), ["amount"] = 1000,
                ["tender_detail"] = new JArray(new JObject { ["id"] = NewId(), ["tender_detail_id"] = company.Scalar("select id from et_tender where vid = '" + bill + "'"), ["amount"] = 1000 }),
            });
            // Ordered by ledger name, the card bank is debited (0) 1000 and Cash Customer is
            // credited (1) 1000, with the settlement pointing at the bill's et_tender row.
            Assert.Equal("Card bank " + bank.Substring(0, 6) + ":0:1000|Cash Customer:1:1000", Postings(settlement));

            // Alteration charges owed by the counter's party and sold; an asset handed to a vendor for 4,800.
            string delivery = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationDelivery?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(Counter()), ["item_description"] = "Hem", ["alteration_description"] = "done", ["charges"] = 120,
            })["IDValue"];
            // The delivery is saved without an id, so its IDValue is the vid; the 120 charges
            // debit Cash Customer and credit Sales.
            Assert.Equal("Cash Customer:0:120|Sales:1:120", Postings(delivery));
            string asset_item = NewId(), vendor = NewId(), transfer = NewId();
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Printer asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Dealer " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "1 Mill Road", ["country"] = "IN" },
            });
            company.CallOk("ABDataService", "SaveUpdate_AssetTransfer?is_new_mode=true", new JObject
            {
                ["id"] = transfer, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(asset_item), ["party"] = Id(vendor), ["amount"] = 4800,
            });
            // The transfer to the vendor credits Sales and debits Sundry Creditors by 4800.
            Assert.Equal("Sales:1:4800|Sundry Creditors:0:4800", Postings(transfer));
        }

        [Fact]
        public void An_asset_number_of_one_item_stays_pending_when_another_items_asset_of_that_number_is_taken_back_into_stock()
        {
            string stock = Item("Office stock"), chair = NewId(), printer = NewId();
            Purchase(stock, 4);
            foreach (string asset_item in new[] { chair, printer })
            {
                company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
                {
                    ["id"] = asset_item, ["name"] = "Office asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit,
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                });
                // Each asset item takes 2 of the 4 stock units and gets numbers 0001 and 0002,
                // built from num 1 and 2.
                company.CallOk("ABDataService", "SaveUpdate_InventoryToAsset?is_new_mode=true", new JObject
                {
                    ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["inventory_item"] = Id(stock), ["asset_item"] = Id(asset_item), ["quantity"] = 2, ["cost"] = 500,
                    ["detail"] = new JArray(new[] { 1, 2 }.Select(n => new JObject { ["id"] = NewId(), ["asset_no"] = new JObject { ["vno"] = "000" + n, ["num"] = n } })),
                });
            }
            // Only the printer's 0002 goes back into stock.
            company.CallOk("ABDataService", "SaveUpdate_AssetToInventory?is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(printer), ["asset_no"] = "0002", ["inventory_item"] = Id(stock),
            });
            Func<string, string> pending = asset_item => string.Join("|", JArray.Parse(company.CallOk("ABDataService", "GetPendingAssetNo?asset_item_id=" + asset_item + "&vid=")).Select(a => (string)a["asset_no"]));
            // Pending numbers are joined with | and the two items with a space. The chair still
            // has both numbers and the printer only 0001, so numbers are kept apart per asset
            // item.
            Assert.Equal("0001|0002 0001", pending(chair) + " " + pending(printer));
        }

        [Fact]
        public void A_POS_customers_opening_balance_is_owed()
        {
            string customer = NewId();
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject
            {
                ["id"] = customer, ["name"] = "Meera " + customer.Substring(0, 6), ["address"] = new JObject { ["phone"] = "97" + new Random().Next(10000000, 99999999) },
            });
            // An opening debit of 350 at the default counter must show as a 350 balance in the
            // pending-for-payment list; Single fails unless the customer appears there exactly
            // once.
            company.CallOk("ABDataService", "SavePOSCustomerOpening", new JObject
            {
                ["counter"] = Id(Counter()), ["pos_party"] = Id(customer), ["vdate"] = today, ["amount"] = 350, ["debit_credit"] = (int)AbDebitCredit.Debit,
            });
            Assert.Equal(350.0, (double)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=")).Single(c => (string)c["ID"] == customer)["balance"]);
        }

        private string Counter()
        {
            // The POS counter whose counter_no is Default; its id is sent on every counter
            // document.
            return company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        /// <summary>The document's postings, "ledger:side:amount" in ledger order (side 0 debit, 1 credit).</summary>
        private string Postings(string vid)
        {
            // group_concat joins one ledger:side:amount entry per posting row, ordered by ledger
            // name. The two trims turn a decimal such as 1000.00 into 1000 and 2.50 into 2.5, so
            // expected strings are written without trailing zeros.
            return company.Scalar("select group_concat(concat(l.name, ':', t.debit_credit, ':', trim(trailing '.' from trim(trailing '0' from t.amount))) order by l.name separator '|') " +
                " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vid = '" + vid + "'");
        }

        /// <summary>The item's stock in the default warehouse.</summary>
        private string Balance(string item)
        {
            // Sums every stock row for the item in the default warehouse, so stock held in other
            // warehouses is ignored; trimming trailing zeros and then the dot turns 4.000 into 4.
            return company.Scalar("select trim(trailing '.' from trim(trailing '0' from ifnull(sum(qty), 0))) from et_stock_balance where item_id = '" + item + "' and warehouse_id = '" + warehouse + "'");
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Documents refer to masters as an object holding only the id; this wraps a string id that
        /// way.
        /// </summary>
        private static JObject Id(string id)
        {
            return new JObject { ["id"] = id };
        }

        /// <summary>
        /// Each call makes a new item in the company's first item group with the NOS unit, names it
        /// with a GUID slice, and returns the id.
        /// </summary>
        private string Item(string name)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        private JObject Line(string item, double qty, double rate)
        {
            // amount and taxable are both qty times rate, e.g. 6 at 50 gives 300; unit and
            // warehouse are the defaults looked up in the constructor.
            return new JObject
            {
                ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
            };
        }

        /// <summary>qty of the item bought at 50 from a new supplier; the purchase's id.</summary>
        private string Purchase(string item, double qty)
        {
            // A new vendor for each purchase, with shipping the same as billing.
            string vendor = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
            {
                ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "2 Loom Lane", ["country"] = "IN" },
            });
            JObject line = Line(item, qty, 50);
            // The purchase line is posted to the ledger named Purchase.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            string id = NewId();
            // The totals are qty at 50, e.g. 10 yarn give 500, matching the single line. The
            // returned id is the purchase invoice's vid, which the dispatch test checks is absent
            // from the POS list.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["party"] = Id(vendor), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = qty * 50, ["bill_value"] = qty * 50, ["bill_amount"] = qty * 50 },
            });
            return id;
        }
    }
}
