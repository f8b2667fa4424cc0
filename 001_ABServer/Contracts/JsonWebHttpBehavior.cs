// The web behaviour the host adds to every endpoint (see the head of each contract):
// - an operation with two or more complex parameters takes the ones besides its body in the query string as JSON
//   text (JsonQueryStringConverter);
// - a POST operation whose query variable the request leaves out gets that parameter's default, as a GET
//   operation does (QueryCompletingFormatter): Mono 6.8 otherwise reads the parameter from the body a second time;
//   where the request names none of them in its query and its body is one JSON object holding every parameter by
//   name (the wrapped form the server's own relay posts, e.g. ExpressGST_FromFentemexServer), each is taken from it;
// - an operation whose one body parameter is a string takes a JSON object or array posted to it as its text
//   (TextBodyFormatter): a webhook (a payment's, a shop's order) posts its event as an object, which the JSON
//   formatter otherwise refuses before the operation runs;
// - an exception that leaves an operation is answered with HTTP 500 and its message as a JSON string
//   (JsonErrorHandler): Mono 6.8's WebServiceHost otherwise writes a SOAP fault, fails on it and ends the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ABServer
{
    public class JsonQueryStringConverter : QueryStringConverter
    {
        /// <summary>Value QueryCompletingFormatter puts in for a query variable the request left out.</summary>
        internal const string Missing = "\u0000";

        public override bool CanConvert(Type type)
        {
            return true;
        }

        public override object ConvertStringToValue(string parameter, Type parameterType)
        {
            if (parameter == Missing)
            {
                return parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
            }
            if (base.CanConvert(parameterType))
            {
                return base.ConvertStringToValue(parameter, parameterType);
            }
            if (string.IsNullOrEmpty(parameter))
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(parameterType);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(parameter)))
            {
                return serializer.ReadObject(stream);
            }
        }

        public override string ConvertValueToString(object parameter, Type parameterType)
        {
            if (base.CanConvert(parameterType))
            {
                return base.ConvertValueToString(parameter, parameterType);
            }
            if (parameter == null)
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(parameterType);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, parameter);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class QueryCompletingFormatter : IDispatchMessageFormatter
    {
        private readonly IDispatchMessageFormatter inner;
        private readonly UriTemplate template;
        private readonly Uri base_address;
        // the query variables as the template writes them (Mono's UriTemplate gives their names in upper case,
        // and matches a query key only in the template's case)
        private readonly string[] query_names;
        private readonly ParameterInfo[] method_parameters;

        public QueryCompletingFormatter(IDispatchMessageFormatter inner, string template, Uri base_address, MethodInfo method = null)
        {
            this.inner = inner;
            method_parameters = method == null ? new ParameterInfo[0] : method.GetParameters();
            this.template = new UriTemplate(template);
            this.base_address = base_address;
            int start = template.IndexOf('?');
            query_names = start < 0 ? new string[0] : template.Substring(start + 1).Split('&')
                .Where(pair => pair.Contains("={")).Select(pair => pair.Substring(0, pair.IndexOf('='))).ToArray();
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            Uri to = message.Headers.To;
            UriTemplateMatch match = to == null ? null : template.Match(base_address, to);
            XElement wrapped = null;
            if (match != null)
            {
                List<string> missing = query_names.Where(name => match.BoundVariables[name] == null).ToList();
                ParameterInfo body = method_parameters.FirstOrDefault(p => !query_names.Contains(p.Name, StringComparer.OrdinalIgnoreCase));
                if (missing.Count > 0 && missing.Count == query_names.Length && body != null && !message.IsEmpty)
                {
                    MessageBuffer buffer = message.CreateBufferedCopy(int.MaxValue);
                    using (XmlDictionaryReader reader = buffer.CreateMessage().GetReaderAtBodyContents())
                    {
                        wrapped = XElement.Load(reader);
                    }
                    message = buffer.CreateMessage();
                    if (wrapped.Element(body.Name) != null && missing.All(name => wrapped.Element(name) != null))
                    {
                        XElement part = new XElement(wrapped.Element(body.Name)) { Name = "root" };
                        Message unwrapped = Message.CreateMessage(message.Version, message.Headers.Action, part.CreateReader());
                        unwrapped.Headers.CopyHeadersFrom(message);
                        unwrapped.Properties.CopyProperties(message.Properties);
                        message = unwrapped;
                    }
                    else
                    {
                        wrapped = null;
                    }
                }
                if (missing.Count > 0)
                {
                    var uri = new UriBuilder(to);
                    string query = uri.Query.TrimStart('?');
                    string added = string.Join("&", missing.Select(name => name + "=" + Uri.EscapeDataString(JsonQueryStringConverter.Missing)));
                    uri.Query = query.Length == 0 ? added : query + "&" + added;
                    message.Headers.To = uri.Uri;
                }
            }
            inner.DeserializeRequest(message, parameters);
            for (int i = 0; wrapped != null && i < method_parameters.Length; i++)
            {
                if (query_names.Contains(method_parameters[i].Name))
                {
                    parameters[i] = new JsonQueryStringConverter().ConvertStringToValue(wrapped.Element(method_parameters[i].Name).Value, method_parameters[i].ParameterType);
                }
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return inner.SerializeReply(messageVersion, parameters, result);
        }
    }

    public class TextBodyFormatter : IDispatchMessageFormatter
    {
        private readonly IDispatchMessageFormatter inner;

        public TextBodyFormatter(IDispatchMessageFormatter inner)
        {
            this.inner = inner;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            if (!message.IsEmpty)
            {
                MessageBuffer buffer = message.CreateBufferedCopy(int.MaxValue);
                XElement body;
                using (XmlDictionaryReader reader = buffer.CreateMessage().GetReaderAtBodyContents())
                {
                    body = XElement.Load(reader);
                }
                message = buffer.CreateMessage();
                string type = (string)body.Attribute("type");
                if (type == "object" || type == "array")
                {
                    var stream = new MemoryStream();
                    using (XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, false))
                    {
                        body.WriteTo(writer);
                    }
                    var text = new XElement("root", new XAttribute("type", "string"), Encoding.UTF8.GetString(stream.ToArray()));
                    Message replaced = Message.CreateMessage(message.Version, message.Headers.Action, text.CreateReader());
                    replaced.Headers.CopyHeadersFrom(message);
                    replaced.Properties.CopyProperties(message.Properties);
                    message = replaced;
                }
            }
            inner.DeserializeRequest(message, parameters);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return inner.SerializeReply(messageVersion, parameters, result);
        }
    }

    public class JsonErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            Exception inner = error is TargetInvocationException && error.InnerException != null ? error.InnerException : error;
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " operation failed: " + inner);
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            Exception inner = error is TargetInvocationException && error.InnerException != null ? error.InnerException : error;
            fault = Message.CreateMessage(version, null, inner.Message, new DataContractJsonSerializer(typeof(string)));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            var response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.InternalServerError };
            response.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            fault.Properties.Add(HttpResponseMessageProperty.Name, response);
        }
    }

    public class JsonWebHttpBehavior : WebHttpBehavior
    {
        public JsonWebHttpBehavior()
        {
            DefaultOutgoingResponseFormat = WebMessageFormat.Json;
            DefaultOutgoingRequestFormat = WebMessageFormat.Json;
        }

        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            return new JsonQueryStringConverter();
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            IDispatchMessageFormatter formatter = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            WebInvokeAttribute invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (invoke == null || invoke.UriTemplate == null)
            {
                return formatter;
            }
            string template = invoke.UriTemplate.ToLowerInvariant();
            ParameterInfo[] body = operationDescription.SyncMethod.GetParameters().Where(p => !template.Contains("{" + p.Name.ToLowerInvariant() + "}")).ToArray();
            if (body.Length == 1 && body[0].ParameterType == typeof(string))
            {
                formatter = new TextBodyFormatter(formatter);
            }
            return new QueryCompletingFormatter(formatter, invoke.UriTemplate, endpoint.Address.Uri, operationDescription.SyncMethod);
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new JsonErrorHandler());
        }
    }
}
