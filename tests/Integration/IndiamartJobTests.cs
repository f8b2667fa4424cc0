using System;
using System.Collections.Generic;
using System.IO;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// IndiaMART leads through the running host: the company's IndiaMART CRM key saved through the server, the
    /// enquiries of a day pulled from the IndiaMART stand-in and saved as CRM leads (those of other days left).
    /// </summary>
    [Collection("Company")]
    public class IndiamartJobTests
    {
        private readonly CompanyFixture company;

        public IndiamartJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        private static JObject Enquiry(string id, DateTime at, string name, string company_name)
        {
            return new JObject
            {
                ["UNIQUE_QUERY_ID"] = id, ["QUERY_TYPE"] = "W", ["QUERY_TIME"] = at.ToString("yyyy-MM-dd HH:mm:ss"), ["SENDER_NAME"] = name, ["SENDER_MOBILE"] = "+91-9812345678",
                ["SENDER_EMAIL"] = "buyer@example.com", ["SENDER_COMPANY"] = company_name, ["SENDER_ADDRESS"] = "4 Hill Road", ["SENDER_CITY"] = "Pune", ["SENDER_STATE"] = "Maharashtra",
                ["SENDER_PINCODE"] = "411001", ["QUERY_PRODUCT_NAME"] = "Laptop Stand", ["QUERY_MESSAGE"] = "Need 40 pieces",
            };
        }

        [Fact]
        public void Enquiries_of_the_day_are_pulled_from_IndiaMART_as_leads()
        {
            // A new key each run keeps this run's inbox entry and configuration apart from those
            // of earlier runs.
            string key = "mRyx" + Guid.NewGuid().ToString("N");
            // The configuration is serialized to a JSON string and then wrapped as a string token,
            // so the body carries JSON text inside a JSON string.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=Indiamart", JToken.FromObject(JsonConvert.SerializeObject(new { crm_key = key })));
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The first enquiry falls at 10:00 today and the second at 09:00 three days earlier,
            // so only the first lies inside today's range.
            router.Indiamart.Inbox[key] = new List<JObject>
            {
                Enquiry("2781001", DateTime.Today.AddHours(10), "Meera Iyer", "Iyer Exports"),
                Enquiry("2780555", DateTime.Today.AddDays(-3).AddHours(9), "Old Buyer", "Earlier Co"),
            };
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            using (StandInServer indiamart = OutsideServices.Start(company, router, "indiamart_url"))
            {
                // IndiaMART gives no more than seven days at a time.
                JObject refused = company.Call("ABDataService", "Indiamart_SaveLead?location_id=" + location + "&from_date=" + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd") + "&to_date=" + today);
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("within 7 days", (string)refused["Message"]);

                JObject pulled = company.Call("ABDataService", "Indiamart_SaveLead?location_id=" + location + "&from_date=" + today + "&to_date=" + today);
                // On failure the whole reply is printed, so its message shows why.
                Assert.True((int)pulled["ReturnCode"] == (int)APIReturnCode.Success, pulled.ToString());
                // The count is 1 because the three-day-old enquiry falls outside the one-day range
                // and is left.
                Assert.Equal("1 leads saved", (string)pulled["Message"]);
                // The lead's from_source_id holds the IndiaMART enquiry id.
                string lead = company.Scalar("select id from abcrm_tr_lead where company_id = @c and from_source_id = '2781001'");
                JObject shown = JObject.Parse(company.CallOk("ABDataService", "ABCRM_Display_Lead?id=" + lead));
                Assert.Equal("2781001", (string)shown["ref_no"]);
                // The description is the product name and the enquiry message joined by a newline.
                Assert.Equal("Laptop Stand" + Environment.NewLine + "Need 40 pieces", (string)shown["description"]);
            }
        }
    }
}
