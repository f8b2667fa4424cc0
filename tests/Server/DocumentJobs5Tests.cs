using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Documents and finance jobs through the running host, on the company of the "Company" collection:
    /// a discount put on sales bills afterwards.
    /// </summary>
    [Collection("Company")]
    public class DocumentJobs5Tests
    {
        private readonly CompanyFixture company;
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public DocumentJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");

        private string Ledger(string name) => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");

        [Fact]
        public void Discount_put_on_a_sales_bill_afterwards_lowers_its_amount_posting_and_outstanding()
        {
            string setup_query = "?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            foreach (string kind in new[] { "Sales", "Purchase" })
            {
                JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_Company" + kind + "Setup?company_id=" + company.CompanyId));
                setup["billing_setup_document_wise"][0] = new JObject
                {
                    ["caption"] = kind == "Sales" ? "Cash Discount" : "Freight", ["add_deduct"] = (int)(kind == "Sales" ? ABBillSetupAddDeduct.Deduct : ABBillSetupAddDeduct.Add),
                    ["calculate_on"] = (int)ABBillingSetupCalculateOn.Amount, ["posting_gl"] = Ledger(kind == "Sales" ? "Discount Allowed" : "Freight Inward"),
                };
                company.CallOk("ABConfigurationService", "Update_Company" + kind + "Setup" + setup_query, setup);
            }
            JObject sales = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanySalesSetup?company_id=" + company.CompanyId));
            Assert.Equal("Cash Discount True", (string)sales["billing_setup_document_wise"][0]["caption"] + " " + (bool)sales["billing_setup_document_wise"][0]["is_applicable"]);

            string party = Party("Customer"), invoice = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Invoice(invoice, party, 10000));
            string bills = "GetBillForUpdateDiscount?location_id=" + Location + "&from_date=" + today + "&to_date=" + today;
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", bills)), b => (string)b["id"] == invoice);

            company.CallOk("ABDataService", "UpdateDiscountOnBills", new JArray(new JObject { ["id"] = invoice, ["misc_rate1"] = 4.0 }));
            JToken bill = JArray.Parse(company.CallOk("ABDataService", bills)).Single(b => (string)b["id"] == invoice);
            Assert.Equal(new[] { -400.0, 9600.0 }, new[] { (double)bill["misc1_value"], (double)bill["bill_amount"] });
            Assert.Equal("0 400", company.Scalar("select concat(debit_credit, ' ', round(amount)) from et_transaction_master where vid = '" + invoice + "' and gl_id = '" + Ledger("Discount Allowed") + "'"));
            JToken open = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Receipt&party_id=" + party + "&cur_code=&vdate=" + today + "&vid=&location_id=")).Single();
            Assert.Equal(9600.0, (double)open["outstanding_amount_lc"]);

            Assert.Equal("Invalid Input : lstInfo", (string)company.Call("ABDataService", "UpdateDiscountOnBills", new JArray())["Message"]);
        }

        private string Party(string kind)
        {
            string party = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", new JObject
            {
                ["id"] = party, ["name"] = kind + " " + party.Substring(0, 6), ["shipping_address_same"] = true,
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road", ["pin"] = "411002", ["country"] = "IN", ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '27'") },
            });
            return party;
        }

        /// <summary>A sales invoice of one line of a new item (untaxed) to a party.</summary>
        private JObject Invoice(string id, string party, double amount)
        {
            string item = Guid.NewGuid().ToString(), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Item " + item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return new JObject
            {
                ["id"] = id, ["vdate"] = today, ["party"] = new JObject { ["id"] = party }, ["location"] = new JObject { ["id"] = Location },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["logistic"] = new JObject(),
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["qty"] = 1.0, ["rate"] = amount, ["amount"] = amount, ["taxable"] = amount,
                    ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit }, ["posting_gl"] = new JObject { ["id"] = Ledger("Sales") },
                }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
        }
    }
}
