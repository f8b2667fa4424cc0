using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Shop jobs through the running host against their stand-ins: a Shopify store connected by the app's install
    /// callback (signed by the store; the code it gives exchanged for its access token, with which its orders are pulled); an Amazon
    /// GST sales report asked for a period, fetched and kept line by line.
    /// </summary>
    [Collection("Company")]
    public class ShopJob2Tests
    {
        private readonly CompanyFixture company;
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public ShopJob2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Shopify_install_callback_keeps_the_stores_token_and_its_orders_are_pulled_with_it()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            router.Shopify.Apps["DEFAULT_API_KEY"] = "DEFAULT_API_SECRET";
            long id = 7000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            store.Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = DateTime.Today.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss"), ["email"] = "asha@example.com", ["gateway"] = "manual",
                ["line_items"] = new JArray(new JObject { ["sku"] = "S-" + tag, ["name"] = "Tea 500 g", ["quantity"] = 1, ["price"] = "180.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                string state = Uri.EscapeDataString(company.LoggedIn["enterprise_id"] + "|" + company.CompanyId + "|" + company.LoggedIn["user_id"] + "|ab038");
                // The owner approves the app's install on the store, which sends the callback signed with the app's secret.
                router.Shopify.Authorize(new Received { Query = "client_id=DEFAULT_API_KEY&scope=read_products&redirect_uri=http%3A%2F%2F127.0.0.1%2Fcallback&state=" + state, Headers = new NameValueCollection { ["Host"] = shop } });
                string signed = "ShopifyAlignbookIntergrationCallback?" + router.Shopify.Approvals[shop].Split(new[] { '?' }, 2)[1];
                company.CallOk("ABDataService", signed);
                Assert.Null(store.InstallCode);
                // The same callback again (its code used) is refused and keeps the store's token.
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", signed)["ReturnCode"]);
                // A callback the store did not sign is refused before its code is exchanged.
                store.InstallCode = "code" + tag;
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "ShopifyAlignbookIntergrationCallback?code=code" + tag + "&hmac=h" + tag + "&shop=" + shop + "&state=" + state + "&timestamp=1700000000")["ReturnCode"]);
                Assert.Equal("code" + tag, store.InstallCode);

                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetShopifyPendingOrderForProcess?pending_for=Order&hosting_type=1") ?? "[]"), o => (string)o["shopify_id"] == id.ToString());
            }
        }

        [Fact]
        public void Amazon_B2B_sales_report_is_fetched_and_kept_line_by_line()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), seller = "A" + tag.ToUpperInvariant();
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=Amazon",
                JToken.FromObject(JsonConvert.SerializeObject(new { seller_id = seller, auth_token = "amzn.mws." + tag })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.AmazonReports.SellerId = seller;
            Func<string, string, JObject> line = (invoice, buyer) => new JObject
            {
                ["Seller Gstin"] = "27AAAAA0000A1Z5", ["Invoice Number"] = invoice, ["Invoice Date"] = DateTime.Today.ToString("dd-MM-yyyy"), ["Transaction Type"] = "Shipment",
                ["Order Id"] = "O-" + invoice, ["Quantity"] = "2", ["Sku"] = "SKU-" + tag, ["Invoice Amount"] = "472.00", ["Buyer Name"] = buyer,
            };
            router.AmazonReports.SalesLines.Add(line("B" + tag, "Mehta Stores"));
            router.AmazonReports.SalesLines.Add(line("C" + tag, ""));
            using (StandInServer amazon = OutsideServices.Start(company, router, "amazon_selling_partner_url"))
            {
                company.CallOk("ABDataService", "AmazonReportRequestManual?report_type=B2B&from_date=" + today + "&to_date=" + today);
                string request = (string)router.AmazonReports.Reports.Values.Single()["reportId"];
                company.CallOk("ABDataService", "AmazonGetReportManual?request_id=" + request);

                // The business sale is kept with its buyer; the sale to a consumer is not in the B2B report.
                Assert.Equal("O-B" + tag + "|Mehta Stores|472.000000", company.Scalar("select group_concat(concat(Order_Id, '|', Buyer_Name, '|', Invoice_Amount)) from amazon_report_data where company_id = @c and Invoice_Number in ('B" + tag + "', 'C" + tag + "')"));
                Assert.Equal("Done", company.Scalar("select status from amazon_report_request where company_id = @c and request_id = '" + request + "'"));
            }
        }
    }
}
