/*
 * Runs jobs that change company-wide state in a company of its own, since IClassFixture gives this
 * class a CompanyFixture apart from the Company collection. The tests bulk-delete ledger groups
 * and compare the predefined count, set a weigh-scale label layout and read a label back as an
 * item and a quantity, and plant a licence order in the database to see a feedback scheduled.
 * Scalar both finds the ids registration made and checks results straight from the database.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Jobs that change what the whole company sees, in a company of its own: the company's own ledger groups
    /// deleted all at once (the shared company's groups belong to other classes), and a weigh-scale label format set
    /// in the inventory setup (it changes how every scanned code is read), and the feedback call of an enterprise not
    /// using the product (one of 500 postings or fewer: the shared company holds more by the time a full run reaches it).</summary>
    public class CompanyWideJob9Tests : IClassFixture<CompanyFixture>
    {
        private readonly CompanyFixture company;

        public CompanyWideJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void The_companys_own_ledger_groups_are_deleted_and_the_starting_chart_stays()
        {
            // The predefined groups are counted first so the same count can be required after the
            // bulk delete.
            string group = Guid.NewGuid().ToString(), predefined = company.Scalar("select count(*) from mst_ledger_group where company_id = @c and predefined = 1");
            company.CallOk("ABDataService", "SaveUpdate_LedgerGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Travel",
                ["parent_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'") });
            Assert.Equal("1", company.Scalar("select count(*) from mst_ledger_group where id = '" + group + "'"));

            // Removes the user-made group; the predefined groups must still be there by count.
            company.CallOk("ABDataService", "DeleteAll_LedgerGroup");
            Assert.Equal("0", company.Scalar("select count(*) from mst_ledger_group where id = '" + group + "'"));
            Assert.Equal(predefined, company.Scalar("select count(*) from mst_ledger_group where company_id = @c and predefined = 1"));
        }

        [Fact]
        public void A_weighed_item_gets_its_scale_code_and_its_label_is_read_as_the_item_and_the_weight()
        {
            string item = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString();
            // Before any format is set, the code request fails with this message, even for an item
            // id not saved.
            Assert.Equal("Weigh scale barcode format is not set in the inventory setup", (string)company.Call("ABDataService", "GetItemWeighmentCode?item_id=" + item)["Message"]);
            // Labels of 10 digits: the item's scale code (4), the kilograms (3) and the grams (3).
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId));
            // Starts are positions in the label counting from 1: the code takes characters 1 to 4,
            // the kilograms 5 to 7, the grams 8 to 10. The label 0001002250 below splits into
            // 0001, 002 and 250, read as 2.250, the 2.25 qty expected.
            inventory["weigh_scale"] = JObject.FromObject(new AbIInventorySetup.WeighScale { code_start_from = 1, code_start_length = 4, integer_start_from = 5,
                integer_start_length = 3, decimal_start_from = 8, decimal_start_length = 3 });
            company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, inventory);

            // An unsaved item id is offered 0001; once an item is saved with that code the same id
            // keeps it, and another id is offered 0002.
            Assert.Equal("0001", company.CallOk("ABDataService", "GetItemWeighmentCode?item_id=" + item));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Loose rice", weigh_scale_barcode = "0001",
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            Assert.Equal("0001", company.CallOk("ABDataService", "GetItemWeighmentCode?item_id=" + item));
            Assert.Equal("0002", company.CallOk("ABDataService", "GetItemWeighmentCode?item_id=" + other));

            string lookup = "GetLookupInfo?vtype=" + (int)AbMenuMaster.Sales + "&location_id=&warehouse_id=&vdate=" + DateTime.Today.ToString("yyyy-MM-dd") +
                "&vid=&party_id=&is_return=false&parent_document_id=&payment_stage=None&lookup_value=0001002250";
            JToken found = JArray.Parse(company.CallOk("ABDataService", lookup)).Single();
            Assert.Equal(item, (string)found["item_id"]);
            Assert.Equal(2.25, (double)found["qty"]);
        }

        [Fact]
        public void An_enterprise_not_using_the_product_90_days_after_its_order_gets_a_feedback_call()
        {
            string enterprise = (string)company.LoggedIn["enterprise_id"], order = Guid.NewGuid().ToString();
            // Scalar also runs plain statements; its result is ignored here. The order is dated
            // now with status 1, and its detail's from_date lies 90 days back for the Basic
            // product.
            company.Scalar("insert into enterprise.lic_order (id, vdate, enterprise_id, status) values ('" + order + "', now(), '" + enterprise + "', 1)");
            company.Scalar("insert into enterprise.lic_order_detail (id, order_id, enterprise_id, product_type, from_date) values (uuid(), '" + order + "', '" + enterprise +
                "', " + (int)ABSubscriptionProductType.Basic + ", date(date_add(now(), interval -90 day)))");
            company.CallOk("ABDataService", "InsertFeedback_ForNotUsing30_90");
            // Scalar reads the first column of the first row, so this checks a schedule row for
            // the enterprise with the 90-day feedback type.
            Assert.Equal(((int)AbCustomerFeedback_Type.Not_Using_After_90_Days).ToString(), company.Scalar("select feedback_type from support.ab_customer_feedback_schedule where enterprise_id = '" + enterprise + "'"));
        }
    }
}
