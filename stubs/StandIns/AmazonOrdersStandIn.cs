// Stand-in for Amazon MWS Orders (POST <amazon_mws_url>/Orders/2013-09-01, a signed form with Action, SellerId and
// MWSAuthToken): ListOrders answers the seller's orders bought within CreatedAfter..CreatedBefore, ListOrderItems an
// order's items, in MWS's XML (ListOrdersResult/Orders/Order, ListOrderItemsResult/OrderItems/OrderItem, money as
// <Amount>). An unknown seller or a wrong token is refused with MWS's error XML (401 AccessDenied).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class AmazonOrdersStandIn
    {
        public sealed class Seller
        {
            public string AuthToken;
            /// <summary>Orders as MWS names their fields (AmazonOrderId, PurchaseDate, OrderStatus, OrderTotal: {Amount}, ...), each with its "Items".</summary>
            public readonly List<JObject> Orders = new List<JObject>();
            /// <summary>For MWS Reports and FBA Inventory (AmazonMwsStandIn): the seller's GST sales lines (columns as the GST report names them),
            /// its settlements (settlement-id, settlement-start-date, settlement-end-date, deposit-date yyyy-MM-dd, each with its "Lines":
            /// order-id, amount-type, amount-description, amount) and its FBA stock (SellerSKU, ASIN, FNSKU, InStockSupplyQuantity, LastUpdated).</summary>
            public readonly List<JObject> SalesLines = new List<JObject>(), Settlements = new List<JObject>(), Inventory = new List<JObject>();
        }

        /// <summary>Sellers by SellerId.</summary>
        public readonly Dictionary<string, Seller> Sellers = new Dictionary<string, Seller>();

        private static Reply Xml(int status, XElement body)
        {
            return new Reply { Status = status, ContentType = "text/xml", Body = new XDocument(body).ToString() };
        }

        private static XElement Element(string name, JToken value)
        {
            JObject o = value as JObject;
            return o == null ? new XElement(name, (string)value) : new XElement(name, o.Properties().Where(p => p.Name != "Items").Select(p => Element(p.Name, p.Value)));
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> form = (r.Body ?? "").Split('&').Where(p => p.Contains("="))
                .ToDictionary(p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('='))), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1)));
            string action, seller_id, token;
            form.TryGetValue("Action", out action);
            form.TryGetValue("SellerId", out seller_id);
            form.TryGetValue("MWSAuthToken", out token);
            Seller seller;
            if (seller_id == null || !Sellers.TryGetValue(seller_id, out seller) || seller.AuthToken != token)
                return Xml(401, new XElement("ErrorResponse", new XElement("Error", new XElement("Type", "Sender"), new XElement("Code", "AccessDenied"),
                    new XElement("Message", "Access denied for seller " + seller_id))));
            if (action == "ListOrders")
            {
                Func<string, DateTime> at = key => form.ContainsKey(key) ? DateTime.Parse(form[key], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : DateTime.MinValue;
                DateTime after = at("CreatedAfter"), before = form.ContainsKey("CreatedBefore") ? at("CreatedBefore") : DateTime.MaxValue;
                IEnumerable<JObject> bought = seller.Orders.Where(o =>
                {
                    DateTime when = DateTime.Parse((string)o["PurchaseDate"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    return when >= after && when <= before;
                });
                return Xml(200, new XElement("ListOrdersResponse", new XElement("ListOrdersResult", new XElement("Orders", bought.Select(o => Element("Order", o))))));
            }
            if (action == "ListOrderItems")
            {
                string id;
                form.TryGetValue("AmazonOrderId", out id);
                JObject order = seller.Orders.FirstOrDefault(o => (string)o["AmazonOrderId"] == id);
                if (order == null)
                    return Xml(400, new XElement("ErrorResponse", new XElement("Error", new XElement("Code", "InvalidParameterValue"), new XElement("Message", "Invalid AmazonOrderId: " + id))));
                return Xml(200, new XElement("ListOrderItemsResponse", new XElement("ListOrderItemsResult", new XElement("AmazonOrderId", id),
                    new XElement("OrderItems", (order["Items"] as JArray ?? new JArray()).Select(i => Element("OrderItem", i))))));
            }
            return Xml(400, new XElement("ErrorResponse", new XElement("Error", new XElement("Code", "InvalidParameterValue"), new XElement("Message", "Unknown Action " + action))));
        }
    }
}
