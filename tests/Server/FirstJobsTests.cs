using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The first jobs through the running host, as a client with only HTTP runs them (issue 11):
    /// registration (a trial enterprise, company and user), login with the headers the code reads,
    /// and a ledger saved, shown, listed and deleted. Registration makes the company's whole setup,
    /// so it takes a while: one registration serves both tests.
    /// </summary>
    public class FirstJobsTests : IClassFixture<HostFixture>
    {
        private const string ApiKey = "WEB-API-KEY-PLACEHOLDER";
        private const string Password = "secret123";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        private static readonly object Lock = new object();
        private static JObject registered, logged_in;
        private static string email;
        private readonly HostFixture host;

        public FirstJobsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void Register_log_in_then_save_display_list_and_delete_a_ledger()
        {
            LogIn();
            Assert.Equal((string)registered["user_id"], (string)logged_in["user_id"]);
            Assert.Equal((string)registered["company_id"], (string)logged_in["company_id"]);

            // The chart of accounts registration made gives the ledger its group.
            JArray groups = JArray.Parse(Ok(Call("ABDataService", "ShortList?master_list_type=LedgerGroup&new_id=&master_type=Ledger")));
            string group_id = (string)groups.Single(g => (string)g["name"] == "Indirect Expenses")["ID"];

            string id = Guid.NewGuid().ToString();
            Ok(Call("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Office Rent", ["under_ledger_group_id"] = group_id,
                ["classification"] = "Rent", ["code_config"] = new JObject { ["code"] = "R0001" },
            }));

            JObject ledger = JObject.Parse(Ok(Call("ABDataService", "Display_Ledger?id=" + id)));
            Assert.Equal("Office Rent", (string)ledger["name"]);
            Assert.Equal("R0001", (string)ledger["code_config"]["code"]);
            Assert.Equal(group_id, (string)ledger["under_ledger_group_id"]);
            Assert.Equal("Rent", (string)ledger["classification"]);

            JArray edit_list = JArray.Parse(Ok(Call("ABDataService", "List_Document", new JObject
            {
                ["master_type"] = (int)AbMenuMaster.Ledger, ["branch_id"] = "", ["master_id"] = "", ["from_date"] = "", ["to_date"] = "", ["document_status"] = 0,
            })));
            JToken listed = edit_list.Single(l => (string)l["id"] == id);
            Assert.Equal("Office Rent", (string)listed["name"]);
            Assert.Equal("Indirect Expenses", (string)listed["under_ledger_group_name"]);
            JArray short_list = JArray.Parse(Ok(Call("ABDataService", "ShortList?master_list_type=Ledger&new_id=&master_type=Ledger")));
            Assert.Contains(short_list, l => (string)l["ID"] == id && (string)l["code"] == "R0001");

            Ok(Call("ABDataService", "Delete_Document?master_type=Ledger&id=" + id + "&remark=" + Uri.EscapeDataString("not needed")));
            Assert.Equal((int)APIReturnCode.DataNotFound, (int)Call("ABDataService", "Display_Ledger?id=" + id)["ReturnCode"]);
        }

        [Fact]
        public void A_ledger_without_a_name_is_refused_and_not_saved()
        {
            LogIn();
            string id = Guid.NewGuid().ToString();
            JObject answer = Call("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "" });
            Assert.Equal((int)APIReturnCode.InvalidInputParameter, (int)answer["ReturnCode"]);
            Assert.Equal("Name cannot be left blank", (string)answer["Message"]);
            Assert.Equal((int)APIReturnCode.DataNotFound, (int)Call("ABDataService", "Display_Ledger?id=" + id)["ReturnCode"]);
        }

        /// <summary>
        /// Registers a new trial enterprise (once) and logs its user in: the login answer, encrypted
        /// for the client, names the user, enterprise and company the later calls send as headers.
        /// </summary>
        private void LogIn()
        {
            lock (Lock)
            {
                if (logged_in != null)
                {
                    return;
                }
                JObject answer = null;
                // A company's code is the next free one when registration starts and is written when
                // it ends: another registration on the same database in between (another run of the
                // suite) takes it first, and this one is refused; it is then sent again.
                for (int attempt = 0; attempt < 3 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
                {
                    email = "first.jobs." + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
                    answer = Send("RegistrationService", "RegisterUser", new JObject
                    {
                        ["email_user_id"] = email, ["password"] = Password, ["title"] = "Ms", ["first_name"] = "Asha", ["last_name"] = "Rao",
                        ["enterprise_name"] = "Asha Traders", ["business_name"] = "Asha Traders", ["business_type"] = 1, ["contact_number"] = "9876543210",
                        ["city"] = "Pune", ["state"] = "Maharashtra", ["country"] = "IN", ["pincode"] = "411001",
                        ["enterprise_creation_mode"] = (int)ABEnterpriseCreationMode.NORMAL,
                    }, null);
                }
                registered = JObject.Parse(Ok(answer));
                string user_info = Ok(Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(email) + "&password=" + Uri.EscapeDataString(Password), null,
                    new JObject { ["apikey"] = ApiKey, ["username"] = email, ["password"] = ABConvert.EncryptPassword(Password) }));
                logged_in = JObject.Parse(ABConvert.DecryptWebRequest(user_info));
            }
        }

        /// <summary>A call of the logged-in user, with the headers APIExtendedData reads.</summary>
        private JObject Call(string service, string operation, JObject body = null)
        {
            return Send(service, operation, body, new JObject
            {
                ["apikey"] = ApiKey, ["username"] = email, ["password"] = ABConvert.EncryptPassword(Password),
                ["enterprise_id"] = logged_in["enterprise_id"], ["company_id"] = logged_in["company_id"], ["user_id"] = logged_in["user_id"],
                ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            });
        }

        private JObject Send(string service, string operation, JObject body, JObject headers)
        {
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, host.BaseUrl + service + ".svc/" + operation);
            foreach (var header in headers ?? new JObject())
            {
                request.Headers.Add(header.Key, (string)header.Value);
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
            }
            HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Assert.True(response.IsSuccessStatusCode, operation + ": HTTP " + (int)response.StatusCode + " " + text);
            return JObject.Parse(text);
        }

        /// <summary>The answer's data, after checking that the operation succeeded.</summary>
        private static string Ok(JObject answer)
        {
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success, answer.ToString());
            return (string)answer["JsonDataTable"];
        }
    }
}
