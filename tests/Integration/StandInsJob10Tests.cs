/*
 * Integration tests that launch the StandIns program under mono from the repository root with the
 * host's config file, then call server operations through the shared company fixture and check
 * that the answers match the program's data file. Each launched process sits in a using block, so
 * it is killed when the test ends. Started blocks until the process prints a given start line,
 * retrying while its addresses are still held by another run. The first test also changes the
 * general setup for a moment and restores it in a finally block. The third starts a second host on
 * the port of service_url to take the relayed login calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// StandIns.exe as the README starts it (from the checkout, with the host's settings), holding the accounts of its
    /// shipped data file (stubs/StandIns/StandIns.json), and jobs of the host run against it with the company's setup
    /// saved through the server's own operations: a payout balance, a bank branch, a delivery order from the lender's
    /// token service (called under another host name), a WhatsApp sender account's status; ICICI with the keys it
    /// wrote where the host reads them; Express GST relayed to the online service at service_url.
    /// </summary>
    [Collection("Company")]
    public class StandInsJob10Tests
    {
        private readonly CompanyFixture company;
        /// <summary>The checkout this test build is in: StandIns.exe is started from it, as the README starts it.</summary>
        private static string Checkout
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test build's base directory through each parent until one
                // holds stubs/StandIns, and returns that folder.
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "StandIns")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public StandInsJob10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>A program started until it prints its start line (again while another run holds its addresses); killed when disposed.</summary>
        private sealed class Started : IDisposable
        {
            private readonly Process process;
            public readonly StringBuilder Output = new StringBuilder();

            public Started(string exe, string args, string folder, string until)
            {
                // Allows up to 61 attempts (tries 0 to 60), five seconds apart, but retries only
                // while the output says an address is in use.
                for (int tries = 0; ; tries++)
                {
                    ManualResetEventSlim started = new ManualResetEventSlim(false);
                    // The process field is reassigned on each attempt, so Dispose kills only the
                    // last one started; the program path is quoted and run through mono.
                    process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
                    DataReceivedEventHandler collect = (s, e) =>
                    {
                        // Locked because standard output and standard error events can fire on
                        // different threads; a null Data at stream end adds an empty line.
                        lock (Output) Output.AppendLine(e.Data);
                        if (e.Data != null && e.Data.StartsWith(until)) started.Set();
                    };
                    process.OutputDataReceived += collect;
                    process.ErrorDataReceived += collect;
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // Polls every 200 ms until the start line appears or the process exits; there
                    // is no overall time limit while the process keeps running.
                    while (!started.Wait(200) && !process.HasExited) { }
                    if (started.IsSet)
                        return;
                    // Gives up on the last attempt, or at once when the failure was not an address
                    // in use, and puts the whole captured output in the message.
                    if (tries == 60 || !Output.ToString().Contains("in use"))
                        throw new InvalidOperationException(exe + " did not start:\n" + Output);
                    Thread.Sleep(5000);
                }
            }

            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        private Started StandInsExe()
        {
            // The host's exe.config path is the only argument, so the program reads the host's
            // settings while running from the checkout folder.
            return new Started(typeof(StandIns.StandInRouter).Assembly.Location, "\"" + company.Host.Exe + ".config\"", Checkout, "stand-ins started");
        }

        [Fact]
        public void StandIns_exe_starts_and_answers_the_jobs_with_the_accounts_of_its_data_file()
        {
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // Captures the current general setup before anything changes, so it can be written
            // back in the finally block.
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            using (StandInsExe())
            {
                // The settings object is serialized to a JSON string and sent as a string token,
                // so the body carries JSON text inside JSON.
                company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=CashFree",
                    JToken.FromObject(JsonConvert.SerializeObject(new { client_id = "CF_DEMO_CLIENT", client_secret = "cf-demo-secret" })));
                Assert.Equal("500000.00", company.CallOk("ABDataService", "CashFree_GetBalance"));
                Assert.Equal("Camp Pune", (string)JObject.Parse(company.CallOk("ABDataService", "GetIFSCDetail?ifsc_code=SBIN0001234"))["BRANCH"]);
                JObject bajaj = new JObject { ["client_id"] = "BF_DEMO", ["client_secret"] = "bf-demo-secret", ["ocp_apim_subs_key"] = "bf-demo-subscription", ["partner_code"] = "P_DEMO" };
                Assert.Equal("Meena Rao", (string)JObject.Parse(company.CallOk("ABDataService", "GetDORequest?deal_id=D1001", bajaj))["CustomerName"]);

                // The sender account the general setup names is active and linked until the day the data file gives.
                JObject setup = (JObject)general.DeepClone();
                // Works on a deep clone so that general keeps the original values for the restore.
                setup["whatsapp_user_name"] = "whatsapp@example.com";
                company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
                try
                {
                    // IDValue carries JSON as text, so it is parsed a second time to read the
                    // status fields.
                    JObject status = JObject.Parse((string)company.Call("GenericService", "WhatsAppWeb_StatusChecking")["IDValue"]);
                    // All three fields are compared as one array, so a failure shows every value
                    // together.
                    Assert.Equal(new object[] { true, true, "2027-03-31" }, new object[] { (bool)status["active"], (bool)status["linked"], (string)status["activeUpto"] });
                }
                finally { company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", general); }
            }
        }

        [Fact]
        public void ICICI_takes_the_hosts_requests_and_its_deposit_notice_is_read_with_the_keys_StandIns_exe_wrote()
        {
            using (StandInsExe())
            {
                JObject user = new JObject { ["corp_id"] = "CORP_DEMO", ["user_id"] = "USER1", ["urn"] = "URN_DEMO" };
                Assert.Contains("Initiated", (string)company.Call("ABDataService", "ICICI_Payment_RegistrationRequest", user)["Message"]);
                Assert.Contains("Account Registered", (string)company.Call("ABDataService", "ICICI_Payment_RegistrationStatus", user)["Message"]);

                // "N" plus the first 10 hex digits of a new GUID gives each run its own deposit
                // reference.
                string utr = "N" + Guid.NewGuid().ToString("N").Substring(0, 10);
                using (HttpClient client = new HttpClient())
                {
                    // The deposit notice comes from the program's Deposit endpoint at the
                    // icici_cib_url setting; .Result blocks until it arrives.
                    string notice = client.GetStringAsync(OutsideServices.Setting(company, "icici_cib_url") + "Deposit?account=CALV0001&amount=1500.50&utr=" + utr + "&payer=Asha%20Stores&payer_account=50100999&payer_ifsc=HDFC0000123").Result;
                    // The expected encrypted reply is built locally, so the server's reply matches
                    // only if it handled the notice with the keys the program wrote.
                    Assert.Equal(global::Integration.BankIntegration.ICICI.Deposite_ReturnOK().encryptedData,
                        (string)company.Send("ABDataService", "ICICI_Deposite_Callback", JObject.Parse(notice), null)["encryptedData"]);
                }
            }
        }

        [Fact]
        public void Express_GST_login_is_relayed_to_the_online_service_at_service_url()
        {
            string online = OutsideServices.Setting(company, "service_url");
            // Makes sure service_url points to a port other than the host's own, so relayed calls
            // reach the second host and not this one.
            Assert.NotEqual(new Uri(online).Port.ToString(), OutsideServices.Setting(company, "host_port"));
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=ExpressGST",
                JToken.FromObject(JsonConvert.SerializeObject(new { mobile_no = "9800000002", password = "gst-demo-pass" })));
            using (StandInsExe())
            using (new Started(company.Host.Exe, new Uri(online).Port.ToString(), Path.GetDirectoryName(company.Host.Exe), "ABServer.Host started"))
            {
                // Only checks that the login and captcha calls return non-empty answers.
                Assert.False(string.IsNullOrEmpty(company.CallOk("ABDataService", "ExpressGST_Login")));
                Assert.False(string.IsNullOrEmpty(company.CallOk("ABDataService", "ExpressGST_GetCaptcha")));
            }
        }
    }
}
