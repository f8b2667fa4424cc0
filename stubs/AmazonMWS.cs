// Stand-in for the Amazon Marketplace Web Service (MWS) client libraries, which no registry serves:
// MarketplaceWebServiceOrders (orders), MarketplaceWebService (reports) and FBAInventoryServiceMWS
// (inventory). Only the types and members AmazonIntegration.cs uses. Each call is a real MWS query
// request: a form POST to the configured ServiceURL plus the API's path, signed with signature
// version 2 (HMAC-SHA256 over method, host, path and the sorted parameters, keyed with the secret
// key). The XML reply is read into the result classes by element name; a reply that is not 2xx
// raises an exception carrying the service's error code and message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace AmazonMWS
{
    internal static class MwsQuery
    {
        internal static string UserAgent(string applicationName, string applicationVersion, string language)
        {
            return applicationName + "/" + applicationVersion + " (Language=" + language + ")";
        }

        internal static string Time(DateTime value)
        {
            return value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        internal static void AddList(IDictionary<string, string> parameters, string prefix, IEnumerable<string> values)
        {
            int i = 1;
            foreach (string v in values ?? Enumerable.Empty<string>())
                parameters[prefix + "." + i++] = v;
        }

        internal static string Encode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Signs and posts one query; returns the reply body stream (the caller disposes the response).
        /// </summary>
        internal static HttpWebResponse Post(string serviceUrl, string path, string version, string action, string accessKey, string secretKey, string userAgent, IDictionary<string, string> operationParameters)
        {
            if (string.IsNullOrWhiteSpace(serviceUrl)) throw new InvalidOperationException("ServiceURL is not set");
            Uri uri = new Uri(serviceUrl.TrimEnd('/') + path);

            SortedDictionary<string, string> p = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> kv in operationParameters)
                if (kv.Value != null) p[kv.Key] = kv.Value;
            p["AWSAccessKeyId"] = accessKey;
            p["Action"] = action;
            p["SignatureMethod"] = "HmacSHA256";
            p["SignatureVersion"] = "2";
            p["Timestamp"] = Time(DateTime.UtcNow);
            p["Version"] = version;

            string canonical = string.Join("&", p.Select(kv => Encode(kv.Key) + "=" + Encode(kv.Value)));
            string host = uri.IsDefaultPort ? uri.Host.ToLowerInvariant() : uri.Host.ToLowerInvariant() + ":" + uri.Port;
            string stringToSign = "POST\n" + host + "\n" + (string.IsNullOrEmpty(uri.AbsolutePath) ? "/" : uri.AbsolutePath) + "\n" + canonical;
            string signature;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey ?? "")))
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            byte[] body = Encoding.UTF8.GetBytes(canonical + "&Signature=" + Encode(signature));

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            req.UserAgent = userAgent;
            req.ContentLength = body.Length;
            using (Stream s = req.GetRequestStream())
                s.Write(body, 0, body.Length);
            // A failed request is not retried here. The MWS client libraries retry server errors
            // and throttled replies a configurable number of times, with a growing pause between
            // tries.
            try
            {
                return (HttpWebResponse)req.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string text;
                using (StreamReader r = new StreamReader(ex.Response.GetResponseStream()))
                    text = r.ReadToEnd();
                string code = "", message = text;
                try
                {
                    XElement error = XDocument.Parse(text).Descendants().FirstOrDefault(e => e.Name.LocalName == "Error");
                    if (error != null)
                    {
                        code = Child(error, "Code") == null ? "" : Child(error, "Code").Value;
                        message = Child(error, "Message") == null ? text : Child(error, "Message").Value;
                    }
                }
                catch (System.Xml.XmlException) { }
                // Failure surfaces as a WebException whose text folds in the HTTP status, the MWS
                // error code and the message. The MWS client libraries instead throw their own
                // exception types (such as MarketplaceWebServiceOrdersException), which expose the
                // error code and status code as properties.
                throw new WebException(action + " failed (" + (int)((HttpWebResponse)ex.Response).StatusCode + (code == "" ? "" : " " + code) + "): " + message, ex, ex.Status, ex.Response);
            }
        }

        /// <summary>Posts a query and reads the XML reply into a new T.</summary>
        internal static T Call<T>(string serviceUrl, string path, string version, string action, string accessKey, string secretKey, string userAgent, IDictionary<string, string> parameters) where T : MwsResponse, new()
        {
            XDocument doc;
            using (HttpWebResponse resp = Post(serviceUrl, path, version, action, accessKey, secretKey, userAgent, parameters))
            using (Stream s = resp.GetResponseStream())
                doc = XDocument.Load(s);
            T result = (T)Read(typeof(T), doc.Root);
            result.Xml = doc.ToString();
            return result;
        }

        static XElement Child(XElement e, string name)
        {
            return e.Elements().FirstOrDefault(c => c.Name.LocalName == name);
        }

        /// <summary>
        /// Fills the public fields and properties of a new object of the given type from the child
        /// elements of the same name. A list takes either the children of its element or, where
        /// the items stand directly in the parent, every element of its name.
        /// </summary>
        static object Read(Type type, XElement e)
        {
            object o = Activator.CreateInstance(type);
            foreach (MemberInfo m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : m is PropertyInfo && ((PropertyInfo)m).CanWrite ? ((PropertyInfo)m).PropertyType : null;
                if (mt == null) continue;
                object value;
                if (mt.IsGenericType && mt.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type it = mt.GetGenericArguments()[0];
                    List<XElement> items = e.Elements().Where(c => c.Name.LocalName == m.Name).ToList();
                    if (items.Count == 1 && items[0].HasElements && items[0].Elements().Any(c => c.Name.LocalName == it.Name || c.Name.LocalName == "member"))
                        items = items[0].Elements().ToList();
                    IList list = (IList)Activator.CreateInstance(mt);
                    foreach (XElement item in items)
                        list.Add(it == typeof(string) ? item.Value : Read(it, item));
                    value = list;
                }
                else
                {
                    XElement c = Child(e, m.Name);
                    if (c == null) continue;
                    if (mt == typeof(string)) value = c.Value;
                    else if (mt == typeof(DateTime)) value = DateTime.Parse(c.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    else if (mt == typeof(decimal)) value = decimal.Parse(c.Value, CultureInfo.InvariantCulture);
                    else if (mt == typeof(bool)) value = c.Value.Trim().ToLowerInvariant() == "true";
                    else value = Read(mt, c);
                }
                if (m is FieldInfo) ((FieldInfo)m).SetValue(o, value);
                else ((PropertyInfo)m).SetValue(o, value, null);
            }
            return o;
        }
    }

    /// <summary>Every reply keeps the XML it was read from.</summary>
    public abstract class MwsResponse
    {
        /// <summary>
        /// Replies in this stub keep only the XML they were read from. The library's responses also
        /// carry ResponseHeaderMetadata, such as the request id and timestamp, which has no
        /// counterpart here.
        /// </summary>
        internal string Xml;

        /// <summary>
        /// Returns the reply text exactly as received. The library's ToXML instead writes the
        /// response object's fields back out as XML, so elements that are absent from the model do
        /// not appear there.
        /// </summary>
        public string ToXML()
        {
            return Xml;
        }
    }
}

namespace MarketplaceWebServiceOrders
{
    using MarketplaceWebServiceOrders.Model;
    using AmazonMWS;

    /// <summary>
    /// Holds only the service URL and the user agent. The library's config also carries settings
    /// such as proxy, timeouts and the retry count, none of which exist in this stub.
    /// </summary>
    public class MarketplaceWebServiceOrdersConfig
    {
        public string ServiceURL { get; set; }
        internal string UserAgent = MwsQuery.UserAgent("MarketplaceWebServiceOrders", "1", "C#");

        public void SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage)
        {
            UserAgent = MwsQuery.UserAgent(applicationName, applicationVersion, programmingLanguage);
        }
    }

    public class MarketplaceWebServiceOrdersClient
    {
        const string Path = "/Orders/2013-09-01", Version = "2013-09-01";
        readonly string accessKey, secretKey;
        readonly MarketplaceWebServiceOrdersConfig config;

        public MarketplaceWebServiceOrdersClient(string accessKey, string secretKey, MarketplaceWebServiceOrdersConfig config)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.config = config;
        }

        T Call<T>(string action, Dictionary<string, string> p) where T : MwsResponse, new()
        {
            return MwsQuery.Call<T>(config.ServiceURL, Path, Version, action, accessKey, secretKey, config.UserAgent, p);
        }

        public ListOrdersResponse ListOrders(ListOrdersRequest request)
        {
            Dictionary<string, string> p = new Dictionary<string, string> { { "SellerId", request.SellerId }, { "MWSAuthToken", request.MWSAuthToken } };
            MwsQuery.AddList(p, "MarketplaceId.Id", request.MarketplaceId);
            if (request.CreatedAfter.HasValue) p["CreatedAfter"] = MwsQuery.Time(request.CreatedAfter.Value);
            if (request.CreatedBefore.HasValue) p["CreatedBefore"] = MwsQuery.Time(request.CreatedBefore.Value);
            return Call<ListOrdersResponse>("ListOrders", p);
        }

        public ListOrdersByNextTokenResponse ListOrdersByNextToken(ListOrdersByNextTokenRequest request)
        {
            return Call<ListOrdersByNextTokenResponse>("ListOrdersByNextToken", new Dictionary<string, string> { { "SellerId", request.SellerId }, { "MWSAuthToken", request.MWSAuthToken }, { "NextToken", request.NextToken } });
        }

        public ListOrderItemsResponse ListOrderItems(ListOrderItemsRequest request)
        {
            return Call<ListOrderItemsResponse>("ListOrderItems", new Dictionary<string, string> { { "SellerId", request.SellerId }, { "MWSAuthToken", request.MWSAuthToken }, { "AmazonOrderId", request.AmazonOrderId } });
        }
    }
}

namespace MarketplaceWebServiceOrders.Model
{
    using AmazonMWS;

    public class ListOrdersRequest
    {
        public string SellerId;
        public List<string> MarketplaceId;
        public string MWSAuthToken { get; set; }
        public DateTime? CreatedAfter { get; set; }
        public DateTime? CreatedBefore { get; set; }

        public ListOrdersRequest(string sellerId, List<string> marketplaceId)
        {
            SellerId = sellerId;
            MarketplaceId = marketplaceId;
        }
    }

    public class ListOrdersByNextTokenRequest
    {
        public string SellerId, NextToken;
        public string MWSAuthToken { get; set; }

        public ListOrdersByNextTokenRequest(string sellerId, string nextToken)
        {
            SellerId = sellerId;
            NextToken = nextToken;
        }
    }

    public class ListOrderItemsRequest
    {
        public string SellerId, AmazonOrderId;
        public string MWSAuthToken { get; set; }

        public ListOrderItemsRequest(string sellerId, string amazonOrderId)
        {
            SellerId = sellerId;
            AmazonOrderId = amazonOrderId;
        }
    }

    public class OrderPage
    {
        public List<Order> Orders;
        public string NextToken;
    }

    public class ListOrdersResponse : MwsResponse
    {
        public OrderPage ListOrdersResult;
    }

    public class ListOrdersByNextTokenResponse : MwsResponse
    {
        public OrderPage ListOrdersByNextTokenResult;
    }

    public class Money
    {
        public string Amount;
    }

    public class Address
    {
        public string AddressLine1, AddressLine2, AddressLine3, City, County, StateOrRegion, PostalCode, Phone;
    }

    public class Order
    {
        public string AmazonOrderId, OrderStatus, OrderType, BuyerName, BuyerEmail, MarketplaceId, PaymentMethod;
        public DateTime PurchaseDate;
        public decimal NumberOfItemsShipped;
        public Money OrderTotal;
        public Address ShippingAddress;
    }

    public class OrderItemPage
    {
        public List<OrderItem> OrderItems;
    }

    public class ListOrderItemsResponse : MwsResponse
    {
        public OrderItemPage ListOrderItemsResult;
    }

    public class OrderItem
    {
        public string ASIN, SellerSKU, OrderItemId, Title, DestinationType;
        public decimal QuantityOrdered, QuantityShipped;
        public Money ItemPrice, ItemTax, PromotionDiscount;
    }
}

namespace MarketplaceWebService
{
    using MarketplaceWebService.Model;
    using AmazonMWS;

    public class MarketplaceWebServiceConfig
    {
        public string ServiceURL { get; set; }
        internal string UserAgent = MwsQuery.UserAgent("MarketplaceWebService", "1", "C#");

        public void SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage)
        {
            UserAgent = MwsQuery.UserAgent(applicationName, applicationVersion, programmingLanguage);
        }
    }

    public class MarketplaceWebServiceClient
    {
        const string Path = "/", Version = "2009-01-01";
        readonly string accessKey, secretKey;
        readonly MarketplaceWebServiceConfig config;

        public MarketplaceWebServiceClient(string accessKey, string secretKey, MarketplaceWebServiceConfig config)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.config = config;
        }

        Dictionary<string, string> Common(string merchant, string token)
        {
            return new Dictionary<string, string> { { "Merchant", merchant }, { "MWSAuthToken", token } };
        }

        public GetReportRequestListResponse GetReportRequestList(GetReportRequestListRequest request)
        {
            Dictionary<string, string> p = Common(request.Merchant, request.MWSAuthToken);
            if (request.ReportRequestIdList != null) MwsQuery.AddList(p, "ReportRequestIdList.Id", request.ReportRequestIdList.Id);
            if (request.ReportTypeList != null) MwsQuery.AddList(p, "ReportTypeList.Type", request.ReportTypeList.Type);
            if (request.RequestedFromDate.HasValue) p["RequestedFromDate"] = MwsQuery.Time(request.RequestedFromDate.Value);
            if (request.RequestedToDate.HasValue) p["RequestedToDate"] = MwsQuery.Time(request.RequestedToDate.Value);
            return MwsQuery.Call<GetReportRequestListResponse>(config.ServiceURL, Path, Version, "GetReportRequestList", accessKey, secretKey, config.UserAgent, p);
        }

        public GetReportRequestListByNextTokenResponse GetReportRequestListByNextToken(GetReportRequestListByNextTokenRequest request)
        {
            Dictionary<string, string> p = Common(request.Merchant, request.MWSAuthToken);
            p["NextToken"] = request.NextToken;
            return MwsQuery.Call<GetReportRequestListByNextTokenResponse>(config.ServiceURL, Path, Version, "GetReportRequestListByNextToken", accessKey, secretKey, config.UserAgent, p);
        }

        public RequestReportResponse RequestReport(RequestReportRequest request)
        {
            Dictionary<string, string> p = Common(request.Merchant, request.MWSAuthToken);
            p["ReportType"] = request.ReportType;
            if (request.StartDate.HasValue) p["StartDate"] = MwsQuery.Time(request.StartDate.Value);
            if (request.EndDate.HasValue) p["EndDate"] = MwsQuery.Time(request.EndDate.Value);
            return MwsQuery.Call<RequestReportResponse>(config.ServiceURL, Path, Version, "RequestReport", accessKey, secretKey, config.UserAgent, p);
        }

        /// <summary>The report's content is written to request.Report as it arrives.</summary>
        public GetReportResponse GetReport(GetReportRequest request)
        {
            if (request.Report == null) throw new ArgumentException("GetReportRequest.Report must be a writable stream");
            Dictionary<string, string> p = Common(request.Merchant, request.MWSAuthToken);
            p["ReportId"] = request.ReportId;
            using (HttpWebResponse resp = MwsQuery.Post(config.ServiceURL, Path, Version, "GetReport", accessKey, secretKey, config.UserAgent, p))
            using (Stream s = resp.GetResponseStream())
            {
                s.CopyTo(request.Report);
                request.Report.Flush();
                // The response is empty. In the library, GetReportResponse carries a
                // GetReportResult with the reply's Content-MD5, and the client checks the received
                // body against that value; this stub does no such check.
                return new GetReportResponse();
            }
        }
    }
}

namespace MarketplaceWebService.Model
{
    using AmazonMWS;

    public class IdList
    {
        public List<string> Id;
    }

    public class TypeList
    {
        public List<string> Type;
    }

    public class GetReportRequestListRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public IdList ReportRequestIdList { get; set; }
        public TypeList ReportTypeList { get; set; }
        public DateTime? RequestedFromDate { get; set; }
        public DateTime? RequestedToDate { get; set; }
    }

    public class GetReportRequestListByNextTokenRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string NextToken { get; set; }
    }

    public class RequestReportRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string ReportType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class GetReportRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string ReportId { get; set; }
        public Stream Report { get; set; }
    }

    public class ReportRequestInfo
    {
        public string ReportRequestId, ReportType, ReportProcessingStatus, GeneratedReportId;
        public DateTime StartDate, EndDate;
    }

    public class ReportRequestPage
    {
        public List<ReportRequestInfo> ReportRequestInfo;
        public string NextToken;
    }

    public class GetReportRequestListResponse : MwsResponse
    {
        public ReportRequestPage GetReportRequestListResult;
    }

    public class GetReportRequestListByNextTokenResponse : MwsResponse
    {
        public ReportRequestPage GetReportRequestListByNextTokenResult;
    }

    public class RequestReportResult
    {
        public ReportRequestInfo ReportRequestInfo;
    }

    public class RequestReportResponse : MwsResponse
    {
        public RequestReportResult RequestReportResult;
    }

    /// <summary>The report itself goes to GetReportRequest.Report.</summary>
    public class GetReportResponse
    {
    }
}

namespace FBAInventoryServiceMWS
{
    using FBAInventoryServiceMWS.Model;
    using AmazonMWS;

    public class FBAInventoryServiceMWSConfig
    {
        public string ServiceURL { get; set; }
    }

    public class FBAInventoryServiceMWSClient
    {
        const string Path = "/FulfillmentInventory/2010-10-01", Version = "2010-10-01";
        readonly string accessKey, secretKey, userAgent;
        readonly FBAInventoryServiceMWSConfig config;

        public FBAInventoryServiceMWSClient(string accessKey, string secretKey, string applicationName, string applicationVersion, FBAInventoryServiceMWSConfig config)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.config = config;
            userAgent = MwsQuery.UserAgent(applicationName, applicationVersion, "C#");
        }

        public ListInventorySupplyResponse ListInventorySupply(ListInventorySupplyRequest request)
        {
            Dictionary<string, string> p = new Dictionary<string, string> { { "SellerId", request.SellerId }, { "MarketplaceId", request.MarketplaceId }, { "MWSAuthToken", request.MWSAuthToken } };
            if (request.QueryStartDateTime.HasValue) p["QueryStartDateTime"] = MwsQuery.Time(request.QueryStartDateTime.Value);
            // The response class has no result members, so the inventory reaches callers only
            // through ToXML. The library's response exposes a typed ListInventorySupplyResult.
            return MwsQuery.Call<ListInventorySupplyResponse>(config.ServiceURL, Path, Version, "ListInventorySupply", accessKey, secretKey, userAgent, p);
        }
    }
}

namespace FBAInventoryServiceMWS.Model
{
    using AmazonMWS;

    public class ListInventorySupplyRequest
    {
        public string SellerId { get; set; }
        public string MarketplaceId { get; set; }
        public string MWSAuthToken { get; set; }
        public DateTime? QueryStartDateTime { get; set; }
    }

    /// <summary>Read only through ToXML, the reply as received.</summary>
    public class ListInventorySupplyResponse : MwsResponse
    {
    }
}
