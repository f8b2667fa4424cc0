// The start of the stand-ins of the outside services (GST provider and portals, and the others added
// beside it): one process listening at every address the host's App.config names for an outside
// service (the *_url keys on 127.0.0.1 other than the server's own), each request sent to the
// stand-in of its path; also the background mail service at the address the code names for it
// (localhost:9702) and the SMTP server at smtp_host:smtp_port. The outside parties' own data (accounts with their
// keys, orders, enquiries, ...) comes from the data file (StandIns.json beside the sources, or a .json file given on
// the command line; see StandInData.cs). Runs until stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace StandIns
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // A .json argument is the stand-ins' data file; the others are as the usage says.
            string data = args.FirstOrDefault(a => a.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) ?? StandInData.DefaultPath();
            args = args.Where(a => !a.EndsWith(".json", StringComparison.OrdinalIgnoreCase)).ToArray();
            string config = args.Length > 0 ? args[0] : Path.Combine("001_ABServer", "Host", "App.config");
            if (!File.Exists(config))
            {
                Console.Error.WriteLine("usage: StandIns.exe <the host's App.config> [<the host's ServiceSupport/Configuration folder>] [<data file>.json] (not found: " + config + ")");
                return 2;
            }
            Dictionary<string, string> settings = XDocument.Load(config).Descendants("appSettings").Elements("add")
                .GroupBy(a => (string)a.Attribute("key")).ToDictionary(g => g.Key, g => (string)g.Last().Attribute("value"));
            StandInRouter router = new StandInRouter(Console.Out);
            // ICICI's keys, written where the host reads them: ServiceSupport/Configuration in the parent of its working
            // folder, whether it is started in its build folder (that of the ABServer.Host.exe.config given, or
            // bin/Debug/net48 beside the App.config given) or in this program's own working folder (the checkout, as the
            // README starts both).
            string host = Path.GetDirectoryName(Path.GetFullPath(config));
            string[] keys = args.Length > 1 ? new[] { args[1] } : new[] { config.EndsWith(".exe.config") ? host : Path.Combine(host, "bin", "Debug", "net48"), Directory.GetCurrentDirectory() }
                .Select(d => Path.Combine(Directory.GetParent(d).FullName, "ServiceSupport", "Configuration")).Distinct().ToArray();
            IciciKeys.Give(router.Icici, keys);
            Console.WriteLine("ICICI's keys written to " + string.Join(" and ", keys));
            if (data == null || !File.Exists(data))
            {
                Console.Error.WriteLine("the stand-ins' data file is not found: " + (data ?? "StandIns.json beside StandIns.exe or in stubs/StandIns"));
                return 2;
            }
            StandInData.Load(router, data);
            Console.WriteLine("stand-ins' data read from " + data);
            // The LANRERIA user the server signs in as, as its settings name it.
            router.Lanreria.Users[settings["lanreria_user_name"]] = settings["lanreria_password"];
            List<StandInServer> servers = new List<StandInServer>();
            int any_host = new Uri(settings["bajaj_auth_url"]).Port;
            // The server's own addresses (the online service, the host's port its callbacks name) are not the stand-ins'.
            string own = "http://127.0.0.1:" + (settings.ContainsKey("host_port") ? settings["host_port"] : "8090");
            foreach (string url in settings.Where(s => s.Key.EndsWith("_url") && s.Key != "service_url")
                .Select(s => s.Value.TrimEnd('/')).Where(v => v.StartsWith("http://127.0.0.1:") && v != own && !v.StartsWith(own + "/")).Distinct())
            {
                // Bajaj's token service is called with its own name as the Host header: its port answers any host name
                // (every address on that port alike, as one port can't also be listened to on 127.0.0.1 alone).
                Uri at = new Uri(url);
                servers.Add(new StandInServer(router.Handle, at.Port == any_host ? "http://+:" + at.Port + at.AbsolutePath : url));
                Console.WriteLine("stand-ins listening at " + url + "/");
            }
            // The background mail service the server hands its mails to is on this machine, at the address the code names for it.
            servers.Add(new StandInServer(router.Handle, "http://localhost:9702"));
            Console.WriteLine("stand-ins listening at http://localhost:9702/ (the background mail service)");
            SmtpStandIn smtp = new SmtpStandIn(settings["smtp_host"], int.Parse(settings["smtp_port"]));
            smtp.Received = m => router.Write("mail from " + m.From + " to " + string.Join(", ", m.To) + ": " + m.Header("Subject") + "\n  " + m.Body.Replace("\n", "\n  "));
            Console.WriteLine("SMTP stand-in listening at " + settings["smtp_host"] + ":" + settings["smtp_port"]);
            Console.WriteLine("stand-ins started. Ctrl+C stops them.");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            foreach (StandInServer server in servers)
                server.Dispose();
            smtp.Dispose();
            return 0;
        }
    }
}
