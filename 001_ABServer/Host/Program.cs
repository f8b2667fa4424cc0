using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;

namespace ABServer.Host
{
    /// <summary>
    /// The start of the server: opens a WebServiceHost for each of the seven services at
    /// http://host_address:port/Service.svc/ (port from the command line, else host_port of App.config),
    /// writes where each one listens, and runs until Ctrl+C or SIGTERM.
    /// </summary>
    internal static class Program
    {
        private static readonly Type[][] Services =
        {
            new[] { typeof(ABDataService), typeof(IABDataService) },
            new[] { typeof(ABUtilityService), typeof(IABUtilityService) },
            new[] { typeof(ABConfigurationService), typeof(IABConfigurationService) },
            new[] { typeof(ABReportService), typeof(IABReportService) },
            new[] { typeof(GenericService), typeof(IGenericService) },
            new[] { typeof(RegistrationService), typeof(IRegistrationService) },
            new[] { typeof(ABImportService), typeof(IABImportService) },
        };

        private static int Main(string[] args)
        {
            string address = ConfigurationManager.AppSettings["host_address"];
            string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["host_port"];
            if (string.IsNullOrEmpty(address) || !int.TryParse(port, out int port_no))
            {
                Console.Error.WriteLine("host_address and host_port must be set in ABServer.Host.exe.config (or the port given as the first argument)");
                return 2;
            }

            KeepFormsContextOff();
            var hosts = new List<WebServiceHost>();
            try
            {
                foreach (Type[] service in Services)
                {
                    var url = new Uri("http://" + address + ":" + port_no + "/" + service[0].Name + ".svc/");
                    var host = new WebServiceHost(service[0], url);
                    ServiceEndpoint endpoint = host.AddServiceEndpoint(service[1], JsonWebHttpBinding.Create(), "");
                    endpoint.Behaviors.Add(new JsonWebHttpBehavior());
                    endpoint.Behaviors.Add(new QueryValueBehavior());
                    // Callbacks (Razorpay's) name the service as <Service>.SVC: the same contract answers there too.
                    ServiceEndpoint upper = host.AddServiceEndpoint(service[1], JsonWebHttpBinding.Create(), new Uri(url.AbsoluteUri.Replace(".svc/", ".SVC/")));
                    upper.Behaviors.Add(new JsonWebHttpBehavior());
                    upper.Behaviors.Add(new QueryValueBehavior());
                    host.Open();
                    hosts.Add(host);
                    Console.WriteLine(service[0].Name + " listening at " + url);
                }
            }
            catch (Exception exp)
            {
                Console.Error.WriteLine("could not open the services: " + exp);
                CloseAll(hosts);
                return 1;
            }
            Console.WriteLine("ABServer.Host started: " + hosts.Count + " services. Ctrl+C or SIGTERM stops it.");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            WatchSigterm(stop);
            stop.WaitOne();

            Console.WriteLine("ABServer.Host stopping");
            CloseAll(hosts);
            return 0;
        }

        /// <summary>
        /// On Mono, SIGTERM is caught through Mono.Posix's UnixSignal (loaded by name, so the build needs no
        /// Mono assembly); elsewhere the process just ends on it.
        /// </summary>
        private static void WatchSigterm(ManualResetEvent stop)
        {
            const string posix = ", Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
            Type signal_type = Type.GetType("Mono.Unix.UnixSignal" + posix, false);
            Type signum_type = Type.GetType("Mono.Unix.Native.Signum" + posix, false);
            if (signal_type == null || signum_type == null)
            {
                return;
            }
            object signal = Activator.CreateInstance(signal_type, Enum.Parse(signum_type, "SIGTERM"));
            var wait = signal_type.GetMethod("WaitOne", Type.EmptyTypes);
            new Thread(() =>
            {
                wait.Invoke(signal, null);
                stop.Set();
            }) { IsBackground = true, Name = "sigterm" }.Start();
        }

        /// <summary>
        /// Report layout makes Windows Forms controls on the service's pool threads, and each first control installed
        /// Windows Forms' synchronization context on its thread, which stays there for later calls. Mono's web requests
        /// post their continuations to that context, where no message loop runs: an outside-service call on such a
        /// thread left its connection taken for good, and the host stopped answering. So no control installs it. On Mono
        /// the setting opens the X display; without one it fails as every report layout would.
        /// </summary>
        private static void KeepFormsContextOff()
        {
            try
            {
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            }
            catch (TypeInitializationException exp)
            {
                Console.Error.WriteLine("no X display (reports are not laid out): " + exp.GetBaseException().Message);
            }
        }

        private static void CloseAll(List<WebServiceHost> hosts)
        {
            foreach (WebServiceHost host in hosts)
            {
                try
                {
                    host.Close(TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                    host.Abort();
                }
            }
        }
    }

    /// <summary>
    /// Mono 6.8's UriTemplate unescapes the whole query before it splits it at '&' and '=', so a value holding an
    /// escaped '=' or '&' (a base64 text, an encrypted key) reached the operation cut short. This reads each query
    /// value of the request again, split first and unescaped after, and hands it on as the parameter.
    /// </summary>
    internal class QueryValueBehavior : IEndpointBehavior
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                OperationDescription description = endpoint.Contract.Operations.Find(operation.Name);
                string template = description?.Behaviors.Find<WebGetAttribute>()?.UriTemplate ?? description?.Behaviors.Find<WebInvokeAttribute>()?.UriTemplate;
                if (template != null && template.Contains("?") && operation.Formatter != null)
                {
                    operation.Formatter = new QueryValueFormatter(operation.Formatter, template, description.Messages[0].Body.Parts.ToList());
                }
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    internal class QueryValueFormatter : IDispatchMessageFormatter
    {
        private readonly IDispatchMessageFormatter inner;
        private readonly Dictionary<string, int> index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly List<MessagePartDescription> parts;
        private readonly QueryStringConverter converter = new JsonQueryStringConverter();

        public QueryValueFormatter(IDispatchMessageFormatter inner, string template, List<MessagePartDescription> parts)
        {
            this.inner = inner;
            this.parts = parts;
            foreach (string pair in template.Substring(template.IndexOf('?') + 1).Split('&').Where(pair => pair.Contains("={")))
            {
                string variable = pair.Substring(pair.IndexOf('=') + 2).TrimEnd('}');
                int at = parts.FindIndex(part => string.Equals(part.Name, variable, StringComparison.OrdinalIgnoreCase));
                if (at >= 0)
                {
                    index[pair.Substring(0, pair.IndexOf('='))] = at;
                }
            }
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            inner.DeserializeRequest(message, parameters);
            foreach (string pair in (message.Headers.To?.Query ?? "").TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && index.TryGetValue(Uri.UnescapeDataString(pair.Substring(0, eq)), out int at))
                {
                    parameters[at] = converter.ConvertStringToValue(Uri.UnescapeDataString(pair.Substring(eq + 1)), parts[at].Type);
                }
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return inner.SerializeReply(messageVersion, parameters, result);
        }
    }
}
