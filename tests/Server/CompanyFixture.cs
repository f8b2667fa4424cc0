using System;
using System.Net.Http;
using System.Text;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>The test classes that work in one registered company; they run one after another.</summary>
    [CollectionDefinition("Company")]
    public class CompanyCollection : ICollectionFixture<CompanyFixture>
    {
    }

    /// <summary>
    /// The running host and one company registered through it (a trial enterprise, India, Maharashtra), its user
    /// logged in with the headers the code reads. Registration makes the company's whole setup and is slow, so
    /// the classes of the "Company" collection share it; each test makes its own masters and documents.
    /// </summary>
    public sealed class CompanyFixture : IDisposable
    {
        public const string ApiKey = "WEB-API-KEY-PLACEHOLDER", Password = "secret123";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        public HostFixture Host { get; } = new HostFixture();

        /// <summary>RegisterUser's answer (enterprise_id, company_id, user_id) and the decrypted login answer.</summary>
        public JObject Registered { get; private set; }
        public JObject LoggedIn { get; private set; }
        public string Email { get; private set; }

        public string CompanyId => (string)LoggedIn["company_id"];

        public CompanyFixture()
        {
            try
            {
                Register();
            }
            catch
            {
                Host.Dispose(); // a host left running keeps its open transactions, and other registrations wait on them
                throw;
            }
        }

        private void Register()
        {
            JObject answer = null;
            // A company's code is the next free one when registration starts and is written when it ends: another
            // registration on the same database in between takes it first, and this one is refused; it is sent again.
            for (int attempt = 0; attempt < 6 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                Email = "jobs." + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
                answer = Send("RegistrationService", "RegisterUser", new JObject
                {
                    ["email_user_id"] = Email, ["password"] = Password, ["title"] = "Ms", ["first_name"] = "Asha", ["last_name"] = "Rao",
                    ["enterprise_name"] = "Asha Traders", ["business_name"] = "Asha Traders", ["business_type"] = 1, ["contact_number"] = "9876543210",
                    ["city"] = "Pune", ["state"] = "Maharashtra", ["country"] = "IN", ["pincode"] = "411001",
                    ["enterprise_creation_mode"] = (int)ABEnterpriseCreationMode.NORMAL,
                }, null);
            }
            Registered = JObject.Parse(Ok(answer));
            string user_info = Ok(Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(Email) + "&password=" + Uri.EscapeDataString(Password), null,
                new JObject { ["apikey"] = ApiKey, ["username"] = Email, ["password"] = ABConvert.EncryptPassword(Password) }));
            LoggedIn = JObject.Parse(ABConvert.DecryptWebRequest(user_info));
        }

        /// <summary>A call of the logged-in user, with the headers APIExtendedData reads; the body is JSON (a JObject or any data class).</summary>
        public JObject Call(string service, string operation, object body = null)
        {
            return Send(service, operation, body == null ? null : body as JToken ?? JObject.Parse(JsonConvert.SerializeObject(body)), new JObject
            {
                ["apikey"] = ApiKey, ["username"] = Email, ["password"] = ABConvert.EncryptPassword(Password),
                ["enterprise_id"] = LoggedIn["enterprise_id"], ["company_id"] = LoggedIn["company_id"], ["user_id"] = LoggedIn["user_id"],
                ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            });
        }

        /// <summary>The data of a call that must succeed.</summary>
        public string CallOk(string service, string operation, object body = null)
        {
            return Ok(Call(service, operation, body));
        }

        /// <summary>Makes a user a test made for this company inactive, so that its seats (five users) leave room for the next test's.</summary>
        public void MakeInactive(string user_id, string login)
        {
            CallOk("ABDataService", "SaveUpdate_User?is_new_mode=false", new JObject
            {
                ["id"] = user_id, ["user_name"] = login, ["email"] = login, ["first_name"] = "Former", ["last_name"] = "User", ["password"] = "secret123", ["inactive"] = true,
                ["company_id_list"] = new JArray(CompanyId), ["default_company_id"] = CompanyId,
            });
        }

        public JObject Send(string service, string operation, JToken body, JObject headers)
        {
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Host.BaseUrl + service + ".svc/" + operation);
            foreach (var header in headers ?? new JObject())
            {
                request.Headers.Add(header.Key, (string)header.Value);
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }
            HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Assert.True(response.IsSuccessStatusCode, operation + ": HTTP " + (int)response.StatusCode + " " + text);
            return JObject.Parse(text);
        }

        /// <summary>The answer's data, after checking that the operation succeeded.</summary>
        public static string Ok(JObject answer)
        {
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success, answer.ToString());
            return (string)answer["JsonDataTable"];
        }

        /// <summary>A value from the company's database (ids of what registration made), the query taking the company as @c.</summary>
        public string Scalar(string sql)
        {
            using (var connection = new MySqlConnection("server=127.0.0.1;port=3306;user id=abserver;password=abserver;database=ab038"))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@c", CompanyId);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
