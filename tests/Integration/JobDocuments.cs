using System;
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
    }
}
