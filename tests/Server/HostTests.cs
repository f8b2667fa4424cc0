/*
 * Starts the built server host as a child process on a free loopback port, blocks until its output
 * shows the start line, and hands the base URL and the host's ABServer.dll to one test class that
 * shares it as a class fixture. The tests call each of seven service operations over HTTP twice:
 * once without the apikey header, and once with apikey but a company_id that is no GUID. Each call
 * must come back as HTTP 200 with the invalid-header return code, and the message must name the
 * bad header. The expected code is read by reflection from the assembly beside the host exe. The
 * output the host writes to both streams goes into failure messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Starts ABServer.Host (the built exe, under Mono where the tests run on Mono) on a free port of 127.0.0.1,
    /// and stops it after the tests. ABSERVER_HOST_EXE names the exe; otherwise it is looked up under
    /// 001_ABServer/Host/bin, the build beside this test build first.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        /// <summary>
        /// The host's child process; Dispose kills it if it is still running.
        /// </summary>
        private readonly Process process;
        /// <summary>
        /// Collects the host's stdout and stderr lines. The async read callbacks run on other
        /// threads, so every read and write locks on this builder.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// Set only after the start line has been seen. It ends with a slash, so a service path is
        /// appended to it directly.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>The host's exe: its config names the addresses of the outside services.</summary>
        public string Exe { get; }

        /// <summary>The ABServer.dll beside the host exe: the test reads the code's own enum values from it.</summary>
        public Assembly Server { get; }

        /// <summary>
        /// Blocks until the host prints its start line. It throws if the host exits first or two
        /// minutes pass.
        /// </summary>
        public HostFixture()
        {
            string exe = Exe = FindHostExe();
            int port = FreePort();
            // Under Mono the exe is not run directly: mono is started with the quoted exe path as
            // its first argument. In both cases the port is the last argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo
            {
                FileName = mono ? "mono" : exe,
                Arguments = (mono ? "\"" + exe + "\" " : "") + port,
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Set by the output callback when the start line arrives; the loop below polls it.
            var started = new ManualResetEventSlim(false);
            process = new Process { StartInfo = info };
            // One handler serves both streams. A null Data marks the end of a stream and is
            // skipped.
            DataReceivedEventHandler collect = (sender, e) =>
            {
                if (e.Data == null)
                {
                    return;
                }
                lock (output)
                {
                    output.AppendLine(e.Data);
                }
                // Only the prefix is matched, so anything the host prints after it on that line
                // does not matter.
                if (e.Data.StartsWith("ABServer.Host started"))
                {
                    started.Set();
                }
            };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            // The process must be started before the async line reads can begin. Both redirected
            // streams are drained, so the host does not stall on a full pipe.
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Waits in 200 ms slices, so an early exit of the host is noticed without waiting out
            // the full 120 seconds.
            var deadline = DateTime.UtcNow.AddSeconds(120);
            while (!started.Wait(200))
            {
                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    // Dispose kills a host that is still running after the deadline. The collected
                    // output goes into the exception, so a failed start shows what the host
                    // printed.
                    Dispose();
                    throw new InvalidOperationException("ABServer.Host did not start:" + Environment.NewLine + Output);
                }
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            // Loaded only after a successful start, so that the tests reflect on the enums of the
            // same build the host runs.
            Server = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(exe), "ABServer.dll"));
        }

        public string Output
        {
            get
            {
                lock (output)
                {
                    return output.ToString();
                }
            }
        }

        /// <summary>
        /// Kills the host and waits up to ten seconds for it. Process throws
        /// InvalidOperationException when there is no process to act on, and that exception is
        /// ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Binding to port 0 makes the operating system pick an unused port. The listener is
        /// stopped again, so the host can bind the number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Order of the search: the ABSERVER_HOST_EXE variable first. Then, for each ancestor of
        /// the test's base directory that holds 001_ABServer/Host/bin, the build that mirrors the
        /// test's own sub-path, otherwise the exe written most recently anywhere under that bin.
        /// Example: tests running from R/tests/bin/x/Debug/net48/ pick
        /// R/001_ABServer/Host/bin/x/Debug/net48/ABServer.Host.exe if it exists.
        /// </summary>
        private static string FindHostExe()
        {
            string given = Environment.GetEnvironmentVariable("ABSERVER_HOST_EXE");
            if (!string.IsNullOrEmpty(given))
            {
                return Path.GetFullPath(given);
            }
            string here = AppDomain.CurrentDomain.BaseDirectory;
            for (var dir = new DirectoryInfo(here); dir != null; dir = dir.Parent)
            {
                string host_bin = Path.Combine(dir.FullName, "001_ABServer", "Host", "bin");
                if (!Directory.Exists(host_bin))
                {
                    continue;
                }
                // tests/bin/<tag>/Debug/net48/ goes with 001_ABServer/Host/bin/<tag>/Debug/net48/
                string tests_bin = Path.Combine(dir.FullName, "tests", "bin") + Path.DirectorySeparatorChar;
                // Only a base directory inside tests/bin can be mirrored. Its remainder after that
                // prefix is reused as the sub-path under the host's bin.
                if (here.StartsWith(tests_bin))
                {
                    string beside = Path.Combine(host_bin, here.Substring(tests_bin.Length), "ABServer.Host.exe");
                    if (File.Exists(beside))
                    {
                        return beside;
                    }
                }
                // Fallback when the mirrored build is missing: the newest ABServer.Host.exe by
                // last write time, searched recursively.
                string newest = Directory.GetFiles(host_bin, "ABServer.Host.exe", SearchOption.AllDirectories)
                    .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
                if (newest != null)
                {
                    return newest;
                }
            }
            // Reached only when no ancestor directory gives an exe.
            throw new FileNotFoundException("ABServer.Host.exe not found: build 001_ABServer/Host/Host.csproj, or set ABSERVER_HOST_EXE");
        }
    }

    /// <summary>
    /// One operation of each of the seven services, called over HTTP as a client calls it. Its code reads the
    /// request headers (APIExtendedData.GetExtendedData): without apikey, or with a company_id that is no GUID,
    /// it gives its own P004_InValidHeader answer, so the answer shows that the call reached the operation's code.
    /// </summary>
    public class HostTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// One static client serves every request of these tests, and each request has a 60-second
        /// timeout.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly HostFixture host;

        public HostTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Each row is a service, an operation path with its query string, and a body. A null body
        /// makes the call a GET; any other body is POSTed as JSON text. The GUIDs are drawn once,
        /// when the class is initialised.
        /// </summary>
        public static readonly object[][] Operations =
        {
            new object[] { "ABDataService", "Display_POS_Customer?id=" + Guid.NewGuid(), null },
            new object[] { "ABUtilityService", "GetHolidaysForPeriod?from_date=2024-04-01&to_date=2024-04-30", null },
            // two complex parameters: user_permission is the body, company_id_list JSON text in the query string
            new object[] { "ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=true&user_id=" + Guid.NewGuid() + "&company_id_list=" + Uri.EscapeDataString("[\"" + Guid.NewGuid() + "\"]") + "&edit_company_id=", "{}" },
            new object[] { "ABReportService", "DisplayCustomReport?report_type=1", null },
            new object[] { "GenericService", "WhatsAppWeb_MobileLinkage", null },
            new object[] { "RegistrationService", "GetCashewProductionInfo?vtype=1&location_id=&vid=&boiler_id=&vdate=2024-04-01&id=", null },
            new object[] { "ABImportService", "Import_Master?master_type=1&format=", "\"[]\"" },
        };

        /// <summary>
        /// With no apikey the header check refuses the call, and the message has to name apikey
        /// even though company_id is bad as well.
        /// </summary>
        [Theory]
        [MemberData(nameof(Operations))]
        public void Operation_without_apikey_gets_the_codes_own_invalid_header_answer(string service, string operation, string body)
        {
            JObject answer = Call(service, operation, body, withApiKey: false);
            AssertInvalidHeader(answer, "apikey");
        }

        /// <summary>
        /// With apikey present, the bad company_id has to be what the answer names.
        /// </summary>
        [Theory]
        [MemberData(nameof(Operations))]
        public void Operation_with_a_company_id_that_is_no_guid_gets_the_codes_own_invalid_header_answer(string service, string operation, string body)
        {
            JObject answer = Call(service, operation, body, withApiKey: true);
            AssertInvalidHeader(answer, "company_id");
        }

        /// <summary>
        /// Sends one request to BaseUrl + service + ".svc/" + operation and blocks until it
        /// completes. Any status other than 200 fails the test with the body and the host's output,
        /// and the body is parsed as a JSON object.
        /// </summary>
        private JObject Call(string service, string operation, string body, bool withApiKey)
        {
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, host.BaseUrl + service + ".svc/" + operation);
            if (withApiKey)
            {
                request.Headers.Add("apikey", "DESKTOP-API-KEY-PLACEHOLDER");
            }
            request.Headers.Add("username", "host.test@example.com");
            request.Headers.Add("password", "not-a-password");
            request.Headers.Add("enterprise_id", Guid.NewGuid().ToString());
            // Every request carries this company_id, so the company_id complaint is always
            // possible. Only the apikey header differs between the two tests.
            request.Headers.Add("company_id", "not-a-guid");
            request.Headers.Add("user_id", Guid.NewGuid().ToString());
            request.Headers.Add("client_date_time", "2024-04-01 10:00:00");
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Assert.True(response.StatusCode == HttpStatusCode.OK, service + "/" + operation + ": HTTP " + (int)response.StatusCode + " " + text + Environment.NewLine + host.Output);
            return JObject.Parse(text);
        }

        private void AssertInvalidHeader(JObject answer, string header)
        {
            JToken code = answer["ReturnCode"];
            Assert.True(code != null, "no ReturnCode in " + answer);
            // The enum is looked up in the host's assembly with throwOnError set, so a missing
            // type fails loudly rather than returning null.
            object p004 = Enum.Parse(host.Server.GetType("ABGeneral.APIReturnCode", true), "P004_InValidHeader");
            // ReturnCode may come back as a number or as the member's name, and the comparison
            // accepts either form.
            bool is_p004 = code.Type == JTokenType.Integer ? (int)code == Convert.ToInt32(p004) : (string)code == p004.ToString();
            Assert.True(is_p004, "expected P004_InValidHeader in " + answer);
            Assert.Contains(header, (string)answer["Message"]);
        }
    }
}
