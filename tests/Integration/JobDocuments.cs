using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Server;

namespace Tests.Integration
{
    /// <summary>Documents the jobs against outside services start from, made through the server's own operations.</summary>
    public static class JobDocuments
    {
        /// <summary>
        /// A sales invoice of two laptop services (HSN 847130, 12%; a service item, so that no stock is needed) to a buyer
        /// in Karnataka with the e-mail and phone given (kept on the invoice as the client does); its id and number.
        /// </summary>
        public static string[] SalesInvoice(CompanyFixture company, string buyer, string email = "", string phone = "", Action<AbIInvoice> edit = null)
        {
            string hsn = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString(), party = Guid.NewGuid().ToString(), invoice = Guid.NewGuid().ToString();
            string tax = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12"), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            string existing = company.Scalar("select id from mst_gst_classification where company_id = @c and name = '847130'");
            if (string.IsNullOrEmpty(existing))
            {
                var classification = new AbIGSTClassification { id = hsn, name = "847130" };
                classification.tax_detail.Add(new AbIGSTClassificationDetail { effective_from = "2024-04-01", tax_code = new AbIIDValue { id = tax } });
                company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", classification);
                existing = hsn;
            }
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, type = (int)AbItemType.Service, name = "Laptop " + item.Substring(0, 6), stock_unit_id = unit,
                gst_classification_id = existing, item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = party, name = "Buyer " + party.Substring(0, 6), gst = buyer,
                shipping_address_same = true, billing_address = new ABAddressInfo { email = email, phone = phone, address = "2 Lake Road", pin = "560001", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '29'") } });
            var sale = new AbIInvoice { id = invoice, vdate = DateTime.Today.ToString("yyyy-MM-dd"), party_gst_no = buyer, party_email = email, gst_type = (int)AbSalesGSTType.B2B };
            sale.party.id = party;
            sale.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            sale.document_billing_charges.taxable_total = 10000; sale.document_billing_charges.tax_amount_total = 1200;
            sale.document_billing_charges.bill_value = sale.document_billing_charges.bill_amount = 11200;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 2, rate = 5000, amount = 10000, taxable = 10000 };
            detail.item.id = item; detail.unit.id = unit; detail.tax.id = tax;
            detail.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales'");
            sale.item_detail.Add(detail);
            if (edit != null) edit(sale);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", JObject.FromObject(sale,
                new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat }));
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice));
            return new[] { invoice, (string)shown["voucher_number"]["vno"] };
        }

        /// <summary>The company's GSTIN (the one given, else its own or a new one in Maharashtra), portal user and e-way bill login, saved in its basic setup.</summary>
        public static string CompanyGstin(CompanyFixture company, string gstin = null)
        {
            if (gstin == null)
            {
                gstin = company.Scalar("select vat_gst_no from ent_company where id = @c");
                if (gstin.Length == 15) return gstin;
                gstin = OutsideServices.NewGstin("27");
            }
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["vat_gst_no"] = gstin; basic["gstn_user_name"] = "gstuser"; basic["eway_user_name"] = "ewbuser"; basic["eway_password"] = "secret";
            basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            return gstin;
        }

        /// <summary>A sales invoice sent by road (distance, vehicle, destination) from a company of a new GSTIN whose e-way bill login the GSP stand-in knows.</summary>
        public static string RoadInvoice(CompanyFixture company, StandIns.StandInRouter router, int distance, string vehicle_no, string destination)
        {
            router.Gsp.EWayUsers[CompanyGstin(company, OutsideServices.NewGstin("27"))] = "ewbuser|secret";
            return SalesInvoice(company, OutsideServices.NewGstin("29"), "", "", sale =>
            {
                sale.logistic.distance = distance; sale.logistic.vehicle_no = vehicle_no; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = destination;
            })[0];
        }

        /// <summary>A data class as the client sends it (dates in the service's own form).</summary>
        public static JObject Body(object data)
        {
            return JObject.FromObject(data, new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat });
        }

        /// <summary>A customer or vendor with the GSTIN given, billed in the state of that code; its id.</summary>
        public static string Party(CompanyFixture company, string master_type, string name, string gstin, string state, string pin = "411001")
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + master_type + "&is_new_mode=true", Body(new AbIPartyMaster { id = id, name = name, gst = gstin, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "2 Lake Road", pin = pin, country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '" + state + "' limit 1") } }));
            return id;
        }

        /// <summary>An invoice of one line taxed at 12 % from the default location (or the one given) and warehouse, booked to the ledger named, as edit leaves it; its id.</summary>
        public static string Invoice(CompanyFixture company, string vtype, string vdate, string party, string gstin, AbSalesGSTType gst_type, string item, double qty, double rate, string ledger,
            string location = null, Action<AbIInvoice> edit = null)
        {
            double taxable = qty * rate;
            var doc = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = vdate, party_gst_no = gstin, gst_type = (int)gst_type };
            doc.party.id = party;
            doc.location.id = location ?? company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            doc.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            doc.document_billing_charges.taxable_total = taxable; doc.document_billing_charges.tax_amount_total = taxable * 0.12;
            doc.document_billing_charges.bill_value = doc.document_billing_charges.bill_amount = taxable * 1.12;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = qty, rate = rate, amount = taxable, taxable = taxable };
            detail.item.id = item; detail.warehouse.id = doc.warehouse.id;
            detail.unit.id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            detail.tax.id = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1");
            detail.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "' limit 1");
            doc.item_detail.Add(detail);
            if (edit != null) edit(doc);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", Body(doc));
            return doc.id;
        }

        /// <summary>A goods item taxed at 12 % under the HSN given, qty of it bought from the supplier of that GSTIN; its id.</summary>
        public static string TaxedItem(CompanyFixture company, string hsn_code, string name, string vdate, string supplier, double qty, double rate)
        {
            string hsn = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString();
            var classification = new AbIGSTClassification { id = hsn, name = hsn_code };
            classification.tax_detail.Add(new AbIGSTClassificationDetail { effective_from = "2024-04-01", tax_code = new AbIIDValue { id = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1") } });
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", Body(classification));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", Body(new AbIItemMaster { id = item, name = name, gst_classification_id = hsn,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") }));
            Invoice(company, "PurchaseInvoice", vdate, Party(company, "Vendor", "Supplier " + name, supplier, supplier.Substring(0, 2)), supplier, AbSalesGSTType.B2B, item, qty, rate, "Purchase");
            return item;
        }

        /// <summary>A document of one line of a new untaxed service item (no stock needed; qty at the rate given) to the party, from the location, as the client sends it.</summary>
        public static JObject Document(CompanyFixture company, string party, string location, double qty, double rate, string vdate)
        {
            string item = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Item " + item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = vdate, ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate,
                    ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = qty * rate, ["bill_value"] = qty * rate, ["bill_amount"] = qty * rate },
            };
        }

        /// <summary>A cash/bank voucher (Payment, Receipt) of today from the default location, the amount debited to one ledger and credited to the other (by name); its id.</summary>
        public static string CashBankVoucher(CompanyFixture company, string vtype, string debit, string credit, double amount)
        {
            string id = Guid.NewGuid().ToString();
            Func<string, int, JObject> line = (ledger, side) => new JObject { ["id"] = Guid.NewGuid().ToString(),
                ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "'") }, ["debit_credit"] = side, ["amount_fc"] = amount, ["amount_lc"] = amount };
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=" + vtype + "&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["conversion_rate"] = 1, ["currency_code"] = "INR", ["ledger_detail"] = new JArray(line(debit, 0), line(credit, 1)),
            });
            return id;
        }

        /// <summary>A new bank ledger (cash/bank type bank) under the chart's Bank Accounts; its name.</summary>
        public static string BankLedger(CompanyFixture company, string name)
        {
            string id = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["cash_bank_type"] = (int)AbCashBankType.Bank,
                ["code_config"] = new JObject { ["code"] = "BL" + id.Substring(0, 6) }, ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'") });
            return name + " " + id.Substring(0, 6);
        }

        /// <summary>A document printed as a PDF in its default format through GetDocumentPrint; the PDF's text.</summary>
        public static string Printed(CompanyFixture company, string vtype, string voucher_id)
        {
            JObject answer = company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + voucher_id + "&format_id=&vtype=" + vtype + "&copies=1&fileType=PDF&digital_signature_selected=false");
            CompanyFixture.Ok(answer);
            return new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
        }

        /// <summary>The document's own table in the print (up to the next table).</summary>
        public static string MainData(string pdf)
        {
            int at = pdf.IndexOf("(MainData)");
            return pdf.Substring(at, pdf.IndexOf("Data)", at + 10) - at);
        }
    }
}
