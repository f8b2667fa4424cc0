/*
 * Wraps the Amazon Marketplace Web Service clients to pull orders, request and download reports,
 * and turn settlement report files into per-order totals. Every public call that takes an
 * IntegrationSetup first copies its seller id and auth token into shared static fields.
 * GetRequestStatus and GetReport take no setup, so they reuse whatever values the most recent such
 * call stored. The report flow is built as ReportRequest, then GetRequestStatus until it returns a
 * generated report id, then GetReport with that id. GenerateSettlementReport instead lists
 * finished settlement reports, downloads the ones not already in the caller's DataSet, parses each
 * tab-separated file with GetDataTableFromCSV and groups it with GetSettlementInfo. Failures are
 * mostly turned into error return objects, empty strings or null rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Data;
using System.IO.Compression;
using MarketplaceWebServiceOrders;
using System.Runtime.Serialization;
using System.Globalization;

namespace Integration
{
    public static partial class AmazonIntegration
    {
        /// <summary>
        /// Read once from the "amazon_mws_url" setting when the class is first used, with the shown
        /// URL as the fallback. Every client config below copies this value into ServiceURL.
        /// </summary>
        public static string m_ServiceURL = IntegrationBaseURL.Setting("amazon_mws_url", "https://mws.amazonservices.in");
        /// <summary>
        /// The one marketplace id sent with order-list and inventory requests. Report requests in
        /// this file never set a marketplace.
        /// </summary>
        public static string m_MarketPlaceID = "A21TJRUUN4KGV";
        /// <summary>
        /// The developer key pair passed to every MWS client constructor to sign requests. Nothing
        /// in this file reassigns these two fields.
        /// </summary>
        public static string m_DeveleoperAccessKey = "YOUR_ACCESS_KEY";
        public static string m_DeveleoperSecretKey = "YOUR_SECRET_KEY";
        public static string m_ApplicationName = "FenteMexIntegration";
        /// <summary>
        /// Seller id and auth token are shared mutable state for the whole process. Methods that
        /// take an IntegrationSetup overwrite both. GetRequestStatus and GetReport send whatever
        /// values the most recent such call left here.
        /// </summary>
        public static string m_SellerID = "YOUR_SELLER_ID";
        public static string m_AuthTokenForABSellerToABDeveloper = "YOUR_MWS_AUTH_TOKEN";

        [DataContract]
        public class AmazonStatstics
        {
            [DataMember]
            public int TotalInvMTD_Count;
            [DataMember]
            public double TotalInvMTD_Amount;
            [DataMember]
            public int BookedInvMTD_Count;
            [DataMember]
            public double BookedInvMTD_Amount;
            [DataMember]
            public int TotalReturnMTD_Count;
            [DataMember]
            public double TotalReturnMTD_Amount;
            [DataMember]
            public int BookedReturnMTD_Count;
            [DataMember]
            public double BookedReturnMTD_Amount;
            [DataMember]
            public double PendingCollectionMTD;
            [DataMember]
            public double CollectionMTD;
            [DataMember]
            public double ChargesMTD;
            [DataMember]
            public double TCSMTD;
        }

        /// <summary>
        /// The result of ReportRequest, serialized to JSON into the return object's message. Its
        /// ReportRequestId is the value GetRequestStatus takes to poll the request.
        /// </summary>
        [DataContract]
        public class AmazonReportRequestInfo
        {
            [DataMember]
            public string ReportRequestId;
            [DataMember]
            public string ReportType;
            [DataMember]
            public DateTime StartDate;
            [DataMember]
            public DateTime EndDate;
        }

        [SmartAssembly.Attributes.Integration.DoNotObfuscate]
        [SmartAssembly.Attributes.Integration.DoNotObfuscateType]
        public enum AmazonReportRequestMode
        {
            B2B_SalesReport = 0,
            B2C_SalesReport = 1,
            Payment_SettlementReport = 2,
            /// <summary>
            /// GetReportType maps only the first three modes to a report type string. OrderReport
            /// and FeeReport produce an empty type.
            /// </summary>
            OrderReport = 3,
            FeeReport = 4,
            // Other names of the same modes, as the ABServer files spell them.
            B2B = B2B_SalesReport, B2C = B2C_SalesReport, Settlement = Payment_SettlementReport,
        }

        /// <summary>
        /// Each alias has the same numeric value as its first name, so a stored value compares
        /// equal under either name.
        /// </summary>
        public enum RequestStatus
        {
            Request_Generated = 0,
            Request_Done = 1,
            Report_Generated = 2,
            Report_Fetched = 3,
            Report_Cancelled = 4,
            // The states of a stored report request, as ABServer names them: requested,
            // processed by Amazon (report id known), report saved, cancelled.
            Pending = Request_Generated, Processing = Request_Done, Done = Report_Fetched, Cancel = Report_Cancelled,
        }

        /// <summary>
        /// The calls that take a setup copy seller_id into m_SellerID and auth_token into
        /// m_AuthTokenForABSellerToABDeveloper. Those two fields are the only ones read in this
        /// file.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string seller_id;
            [DataMember]
            public string auth_token;
            [DataMember]
            public string party_id;
            [DataMember]
            public string auth_token_spapi;
        }

        /// <summary>
        /// One settlement report as parsed by GetSettlementInfo. start_date and end_date are
        /// strings produced by IntegrationConvert.ToDateTimeString. GenerateSettlementReport
        /// returns a list of these as JSON.
        /// </summary>
        [DataContract]
        public class amazon_generate_settlement_response
        {
            [DataMember]
            public string report_type;
            [DataMember]
            public string start_date;
            [DataMember]
            public string end_date;
            [DataMember]
            public string generated_report_id;
            [DataMember]
            public List<amazon_generate_settlement_response_detail> detail;
        }

        /// <summary>
        /// One line per distinct order id in a settlement file. settlement_id, the three dates and
        /// total_amount repeat the file's header row on every line. A blank order id appears as
        /// "OthAmount", with narration listing its rows.
        /// </summary>
        [DataContract]
        public class amazon_generate_settlement_response_detail
        {
            [DataMember]
            public string settlement_id;
            [DataMember]
            public string settlement_start_date;
            [DataMember]
            public string settlement_end_date;
            [DataMember]
            public string settlement_deposite_date;
            [DataMember]
            public double total_amount;
            [DataMember]
            public string order_id;
            [DataMember]
            public double amount;
            [DataMember]
            public double tcs;
            [DataMember]
            public double charges;
            [DataMember]
            public double promo;
            [DataMember]
            public double net_pay;
            [DataMember]
            public string narration;
        }

        /// <summary>
        /// Pairs one order header with its converted item lines, as assembled in GetOrderList.
        /// </summary>
        [DataContract]
        public class AmazonOrder
        {
            [DataMember]
            public AmazonOrderHeader ord;
            [DataMember]
            public List<AmazonOrderDetail> lstOrderItem;
        }

        /// <summary>
        /// On failure Success is false and Message holds the reason. In every failure path
        /// lstOrders is left null.
        /// </summary>
        [DataContract]
        public class AmazonOrderResp
        {
            [DataMember]
            public List<AmazonOrder> lstOrders;
            [DataMember]
            public string Message;
            [DataMember]
            public bool Success;
        }

        /// <summary>
        /// Flat copy of an MWS order. RefVNo and PurchaseOrderNumber both hold the Amazon order id.
        /// </summary>
        [DataContract]
        public class AmazonOrderHeader
        {
            [DataMember]
            public string BuyerName;
            [DataMember]
            public string BuyerEmail;
            [DataMember]
            public string MarketplaceId;
            [DataMember]
            public string PaymentMethod;
            [DataMember]
            public double NumberOfItemsShipped;
            [DataMember]
            public double OrderTotal;
            [DataMember]
            public string ShippingAddress;
            [DataMember]
            public string OrderStatus;
            [DataMember]
            public string PurchaseDate;
            [DataMember]
            public string PurchaseOrderNumber;
            [DataMember]
            public string OrderType;
            [DataMember]
            public string RefVNo;
        }

        /// <summary>
        /// Item line copied from an MWS OrderItem. The three money fields stay 0 when the matching
        /// money object is absent.
        /// </summary>
        [DataContract]
        public class AmazonOrderDetail
        {
            [DataMember]
            public string ASIN;
            [DataMember]
            public string SellerSKU;
            [DataMember]
            public string Title;
            [DataMember]
            public double QuantityShipped;
            [DataMember]
            public double QuantityOrdered;
            [DataMember]
            public double ItemPrice;
            [DataMember]
            public double PromotionDiscount;
            [DataMember]
            public double ItemTax;
            [DataMember]
            public string OrderItemId;
            [DataMember]
            public string DestinationType;
        }

        /// <summary>
        /// Fetches orders created between the two times for the single marketplace and follows next
        /// tokens until a page has no token or comes back empty. It then drops orders with status
        /// "Canceled" and makes one item call per remaining order. Any exception, including one
        /// during paging, returns Success false with the exception text and discards the pages
        /// already read.
        /// </summary>
        public static AmazonOrderResp GetOrderList(IntegrationSetup setup, DateTime CreatedAfter, DateTime CreatedBefore)
        {
            AmazonOrderResp retResponse = new AmazonOrderResp();

            try
            {
                // A null setup keeps the seller id and token stored by an earlier call.
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }

                MarketplaceWebServiceOrdersConfig config = new MarketplaceWebServiceOrdersConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                MarketplaceWebServiceOrders.Model.ListOrdersRequest req = new MarketplaceWebServiceOrders.Model.ListOrdersRequest(m_SellerID, new List<string> { m_MarketPlaceID });
                req.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                req.CreatedAfter = CreatedAfter;
                req.CreatedBefore = CreatedBefore;

                MarketplaceWebServiceOrdersClient client = new MarketplaceWebServiceOrdersClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebServiceOrders.Model.ListOrdersResponse orderList = client.ListOrders(req);

                // An empty first page is reported as a failure ("Order not found"), not as success
                // with an empty list.
                if (orderList == null || orderList.ListOrdersResult == null || orderList.ListOrdersResult.Orders == null || orderList.ListOrdersResult.Orders.Count == 0)
                {
                    retResponse.Success = false;
                    retResponse.Message = "Order not found";
                    return retResponse;
                }

                List<MarketplaceWebServiceOrders.Model.Order> lstAllOrders = new List<MarketplaceWebServiceOrders.Model.Order>();
                // lstAllOrders refers to the response's own order list, so later pages are
                // appended into that list.
                lstAllOrders = orderList.ListOrdersResult.Orders;

                string nexttoken = "";
                if (!string.IsNullOrWhiteSpace(orderList.ListOrdersResult.NextToken))
                {
                    nexttoken = orderList.ListOrdersResult.NextToken;
                    // nexttoken becomes "" once a page has a blank next token, which ends the
                    // loop; an empty or null page ends it through the break.
                    while (nexttoken != "")
                    {
                        MarketplaceWebServiceOrders.Model.ListOrdersByNextTokenRequest nextreq = new MarketplaceWebServiceOrders.Model.ListOrdersByNextTokenRequest(m_SellerID, nexttoken);
                        nextreq.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                        MarketplaceWebServiceOrders.Model.ListOrdersByNextTokenResponse nextResponse = client.ListOrdersByNextToken(nextreq);
                        if (nextResponse == null || nextResponse.ListOrdersByNextTokenResult == null || nextResponse.ListOrdersByNextTokenResult.Orders == null || nextResponse.ListOrdersByNextTokenResult.Orders.Count == 0)
                        {
                            break;
                        }

                        lstAllOrders.AddRange(nextResponse.ListOrdersByNextTokenResult.Orders);
                        if (!string.IsNullOrWhiteSpace(nextResponse.ListOrdersByNextTokenResult.NextToken))
                        {
                            nexttoken = nextResponse.ListOrdersByNextTokenResult.NextToken;
                        }
                        else
                        {
                            nexttoken = "";
                        }
                    }
                }

                retResponse.lstOrders = new List<AmazonOrder>();
                foreach (var o in lstAllOrders)
                {
                    // Exact, case-sensitive match on the status text; orders in every other status
                    // are kept.
                    if (o.OrderStatus == "Canceled")
                    {
                        continue;
                    }

                    AmazonOrder tmpOrder = new AmazonOrder();
                    tmpOrder.ord = GetOrderHeader(o);
                    // The inner call fetches raw items with one retry and the outer overload
                    // converts them. An order whose item fetch fails twice gets an empty item list
                    // instead of failing the whole call.
                    tmpOrder.lstOrderItem = GetOrderDetail(GetOrderDetail(o.AmazonOrderId, true));
                    retResponse.lstOrders.Add(tmpOrder);
                }

                retResponse.Success = true;
                // The count is taken before filtering, so it includes skipped cancelled orders.
                // For example, 10 orders fetched with 2 cancelled gives "10 Order found" with 8
                // entries in lstOrders.
                retResponse.Message = lstAllOrders.Count + " Order found";

                return retResponse;
            }
            catch (Exception ex)
            {
                retResponse.Success = false;
                retResponse.Message = ex.Message;
                return retResponse;
            }
        }

        /// <summary>
        /// Copies the MWS order fields into a flat header. If anything throws part way through, the
        /// exception is caught and the partly filled header is still returned, so callers never see
        /// an exception from here.
        /// </summary>
        private static AmazonOrderHeader GetOrderHeader(MarketplaceWebServiceOrders.Model.Order o)
        {
            AmazonOrderHeader retValue = new AmazonOrderHeader();
            try
            {
                retValue.BuyerName = IntegrationConvert.ToString(o.BuyerName);
                retValue.BuyerEmail = IntegrationConvert.ToString(o.BuyerEmail);
                retValue.MarketplaceId = IntegrationConvert.ToString(o.MarketplaceId);
                retValue.PaymentMethod = IntegrationConvert.ToString(o.PaymentMethod);
                retValue.NumberOfItemsShipped = IntegrationConvert.ToDouble(o.NumberOfItemsShipped);
                retValue.RefVNo = IntegrationConvert.ToString(o.AmazonOrderId);
                // A missing OrderTotal becomes 0 rather than leaving the field unset.
                if (o.OrderTotal != null)
                {
                    retValue.OrderTotal = IntegrationConvert.ToDouble(o.OrderTotal.Amount);
                }
                else
                {
                    retValue.OrderTotal = 0;
                }

                // Without a shipping address, ShippingAddress stays null.
                if (o.ShippingAddress != null)
                {
                    retValue.ShippingAddress = IntegrationConvert.ToString(o.ShippingAddress.AddressLine1) + " " + IntegrationConvert.ToString(o.ShippingAddress.AddressLine2) + " " + IntegrationConvert.ToString(o.ShippingAddress.AddressLine3) + Environment.NewLine + IntegrationConvert.ToString(o.ShippingAddress.City) + " " + IntegrationConvert.ToString(o.ShippingAddress.StateOrRegion) + " " + IntegrationConvert.ToString(o.ShippingAddress.PostalCode) + Environment.NewLine + IntegrationConvert.ToString(o.ShippingAddress.County) + Environment.NewLine + "Ph: " + IntegrationConvert.ToString(o.ShippingAddress.Phone);
                }

                retValue.OrderStatus = IntegrationConvert.ToString(o.OrderStatus);
                retValue.PurchaseDate = IntegrationConvert.ToDateTimeString(o.PurchaseDate);
                retValue.PurchaseOrderNumber = IntegrationConvert.ToString(o.AmazonOrderId);
                retValue.OrderType = IntegrationConvert.ToString(o.OrderType);
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }

            return retValue;
        }

        /// <summary>
        /// Converts the raw items one for one and in order. lst_odet must not be null; the fetching
        /// overload below returns a list on every path.
        /// </summary>
        private static List<AmazonOrderDetail> GetOrderDetail(List<MarketplaceWebServiceOrders.Model.OrderItem> lst_odet)
        {
            List<AmazonOrderDetail> retValue = new List<AmazonOrderDetail>();

            foreach (var odet in lst_odet)
            {
                AmazonOrderDetail tmp = new AmazonOrderDetail();
                tmp.ASIN = odet.ASIN;
                tmp.SellerSKU = odet.SellerSKU;
                tmp.Title = odet.Title;
                tmp.QuantityShipped = IntegrationConvert.ToDouble(odet.QuantityShipped);
                tmp.QuantityOrdered = IntegrationConvert.ToDouble(odet.QuantityOrdered);
                if (odet.ItemPrice != null)
                {
                    tmp.ItemPrice = IntegrationConvert.ToDouble(odet.ItemPrice.Amount);
                }

                if (odet.PromotionDiscount != null)
                {
                    tmp.PromotionDiscount = IntegrationConvert.ToDouble(odet.PromotionDiscount.Amount);
                }

                if (odet.ItemTax != null)
                {
                    tmp.ItemTax = IntegrationConvert.ToDouble(odet.ItemTax.Amount);
                }

                tmp.OrderItemId = odet.OrderItemId;
                tmp.DestinationType = odet.DestinationType;
                retValue.Add(tmp);
            }

            return retValue;
        }

        /// <summary>
        /// Calls ListOrderItems for one order and returns its items, or an empty list when there
        /// are none. On an exception with Retry true, it waits 5 seconds and calls itself once with
        /// Retry false, so there are at most two attempts. A second failure yields an empty list.
        /// </summary>
        private static List<MarketplaceWebServiceOrders.Model.OrderItem> GetOrderDetail(string order_id, bool Retry)
        {
            try
            {
                MarketplaceWebServiceOrdersConfig config = new MarketplaceWebServiceOrdersConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");
                MarketplaceWebServiceOrders.Model.ListOrderItemsRequest odItemreq = new MarketplaceWebServiceOrders.Model.ListOrderItemsRequest(m_SellerID, order_id);
                odItemreq.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                MarketplaceWebServiceOrdersClient client = new MarketplaceWebServiceOrdersClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebServiceOrders.Model.ListOrderItemsResponse odItemResult = client.ListOrderItems(odItemreq);

                if (odItemResult == null || odItemResult.ListOrderItemsResult == null || odItemResult.ListOrderItemsResult.OrderItems == null || odItemResult.ListOrderItemsResult.OrderItems.Count == 0)
                {
                    return new List<MarketplaceWebServiceOrders.Model.OrderItem>();
                }

                return odItemResult.ListOrderItemsResult.OrderItems;
            }
            catch (Exception ex)
            {
                if (Retry)
                {
                    System.Threading.Thread.Sleep(5000);
                    return GetOrderDetail(order_id, false);
                }

                return new List<MarketplaceWebServiceOrders.Model.OrderItem>();
            }
        }

        /// <summary>
        /// Builds a map from column key to display label for the GST sales report. There are 83
        /// entries for every mode, plus 7 bill-to, GST id and buyer entries only for
        /// B2B_SalesReport. Adding a key that already exists would make Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> GetReportColumn(AmazonReportRequestMode mode)
        {
            Dictionary<string, string> dicColumns = new Dictionary<string, string>();
            dicColumns.Add("Seller_Gstin", "Seller Gstin");
            dicColumns.Add("Invoice_Number", "Invoice Number");
            dicColumns.Add("Invoice_Date", "Invoice Date");
            dicColumns.Add("Transaction_Type", "Transaction Type");
            dicColumns.Add("Order_Id", "Order Id");
            dicColumns.Add("Shipment_Id", "Shipment Id");
            dicColumns.Add("Shipment_Date", "Shipment Date");
            dicColumns.Add("Order_Date", "Order Date");
            dicColumns.Add("Shipment_Item_Id", "Shipment Item Id");
            dicColumns.Add("Quantity", "Quantity");
            dicColumns.Add("Item_Description", "Item Description");
            dicColumns.Add("Asin", "Asin");
            // Keys do not always mirror their labels: "hsn" maps to "Hsn/sac" and "sku" maps to
            // "sku".
            dicColumns.Add("hsn", "Hsn/sac");
            dicColumns.Add("sku", "sku");
            dicColumns.Add("Item_Serial_No", "Item Serial No.");
            dicColumns.Add("Product_Tax_Code", "Product Tax Code");
            dicColumns.Add("Bill_From_City", "Bill From City");
            dicColumns.Add("Bill_From_State", "Bill From State");
            dicColumns.Add("Bill_From_Country", "Bill From Country");
            dicColumns.Add("Bill_From_Postal_Code", "Bill From Postal Code");
            dicColumns.Add("Ship_From_City", "Ship From City");
            dicColumns.Add("Ship_From_State", "Ship From State");
            dicColumns.Add("Ship_From_Country", "Ship From Country");
            dicColumns.Add("Ship_From_Postal_Code", "Ship From Postal Code");
            dicColumns.Add("Ship_To_City", "Ship To City");
            dicColumns.Add("Ship_To_State", "Ship To State");
            dicColumns.Add("Ship_To_Country", "Ship To Country");
            dicColumns.Add("Ship_To_Postal_Code", "Ship To Postal Code");
            dicColumns.Add("Invoice_Amount", "Invoice Amount");
            dicColumns.Add("Tax_Exclusive_Gross", "Tax Exclusive Gross");
            dicColumns.Add("Total_Tax_Amount", "Total Tax Amount");
            dicColumns.Add("Cgst_Rate", "Cgst Rate");
            dicColumns.Add("Sgst_Rate", "Sgst Rate");
            dicColumns.Add("Utgst_Rate", "Utgst Rate");
            dicColumns.Add("Igst_Rate", "Igst Rate");
            dicColumns.Add("Compensatory_Cess_Rate", "Compensatory Cess Rate");
            dicColumns.Add("Principal_Amount", "Principal Amount");
            dicColumns.Add("Principal_Amount_Basis", "Principal Amount Basis");
            dicColumns.Add("Cgst_Tax", "Cgst Tax");
            dicColumns.Add("Sgst_Tax", "Sgst Tax");
            dicColumns.Add("Igst_Tax", "Igst Tax");
            dicColumns.Add("Utgst_Tax", "Utgst Tax");
            dicColumns.Add("Compensatory_Cess_Tax", "Compensatory Cess Tax");
            dicColumns.Add("Shipping_Amount", "Shipping Amount");
            dicColumns.Add("Shipping_Amount_Basis", "Shipping Amount Basis");
            dicColumns.Add("Shipping_Cgst_Tax", "Shipping Cgst Tax");
            dicColumns.Add("Shipping_Sgst_Tax", "Shipping Sgst Tax");
            dicColumns.Add("Shipping_Utgst_Tax", "Shipping Utgst Tax");
            dicColumns.Add("Shipping_Igst_Tax", "Shipping Igst Tax");
            dicColumns.Add("Shipping_Cess_Tax_Amount", "Shipping Cess Tax Amount");
            dicColumns.Add("Gift_Wrap_Amount", "Gift Wrap Amount");
            dicColumns.Add("Gift_Wrap_Amount_Basis", "Gift Wrap Amount Basis");
            dicColumns.Add("Gift_Wrap_Cgst_Tax", "Gift Wrap Cgst Tax");
            dicColumns.Add("Gift_Wrap_Sgst_Tax", "Gift Wrap Sgst Tax");
            dicColumns.Add("Gift_Wrap_Utgst_Tax", "Gift Wrap Utgst Tax");
            dicColumns.Add("Gift_Wrap_Igst_Tax", "Gift Wrap Igst Tax");
            dicColumns.Add("Gift_Wrap_Compensatory_Cess_Tax", "Gift Wrap Compensatory Cess Tax");
            dicColumns.Add("Item_Promo_Discount", "Item Promo Discount");
            dicColumns.Add("Item_Promo_Discount_Basis", "Item Promo Discount Basis");
            dicColumns.Add("Item_Promo_Tax", "Item Promo Tax");
            dicColumns.Add("Shipping_Promo_Discount", "Shipping Promo Discount");
            dicColumns.Add("Shipping_Promo_Discount_Basis", "Shipping Promo Discount Basis");
            dicColumns.Add("Shipping_Promo_Tax", "Shipping Promo Tax");
            dicColumns.Add("Gift_Wrap_Promo_Discount", "Gift Wrap Promo Discount");
            dicColumns.Add("Gift_Wrap_Promo_Discount_Basis", "Gift Wrap Promo Discount Basis");
            dicColumns.Add("Gift_Wrap_Promo_Tax", "Gift Wrap Promo Tax");
            dicColumns.Add("Tcs_Cgst_Rate", "Tcs Cgst Rate");
            dicColumns.Add("Tcs_Cgst_Amount", "Tcs Cgst Amount");
            dicColumns.Add("Tcs_Sgst_Rate", "Tcs Sgst Rate");
            dicColumns.Add("Tcs_Sgst_Amount", "Tcs Sgst Amount");
            dicColumns.Add("Tcs_Utgst_Rate", "Tcs Utgst Rate");
            dicColumns.Add("Tcs_Utgst_Amount", "Tcs Utgst Amount");
            dicColumns.Add("Tcs_Igst_Rate", "Tcs Igst Rate");
            dicColumns.Add("Tcs_Igst_Amount", "Tcs Igst Amount");
            dicColumns.Add("Warehouse_Id", "Warehouse Id");
            dicColumns.Add("Fulfillment_Channel", "Fulfillment Channel");
            dicColumns.Add("Payment_Method_Code", "Payment Method Code");
            dicColumns.Add("Credit_Note_No", "Credit Note No");
            dicColumns.Add("Credit_Note_Date", "Credit Note Date");
            dicColumns.Add("Irn_Number", "Irn Number");
            dicColumns.Add("Irn_Filing_Status", "Irn Filing Status");
            dicColumns.Add("Irn_Date", "Irn Date");
            dicColumns.Add("Irn_Error_Code", "Irn Error Code");

            // Every other mode, B2C included, gets only the common set.
            if (mode == AmazonReportRequestMode.B2B_SalesReport)
            {
                dicColumns.Add("Bill_To_City", "Bill To City");
                dicColumns.Add("Bill_To_State", "Bill To State");
                dicColumns.Add("Bill_To_Country", "Bill To Country");
                dicColumns.Add("Bill_To_Postalcode", "Bill To Postalcode");
                dicColumns.Add("Customer_Bill_To_Gstid", "Customer Bill To Gstid");
                dicColumns.Add("Customer_Ship_To_Gstid", "Customer Ship To Gstid");
                dicColumns.Add("Buyer_Name", "Buyer Name");
            }

            return dicColumns;
        }

        /// <summary>
        /// Returns the report request list as XML, starting from a fixed date that does not depend
        /// on the inputs. Any exception returns "".
        /// </summary>
        public static string GetReportList(IntegrationSetup setup)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }

                MarketplaceWebService.MarketplaceWebServiceConfig config = new MarketplaceWebService.MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                MarketplaceWebService.Model.GetReportRequestListRequest reqList = new MarketplaceWebService.Model.GetReportRequestListRequest();
                reqList.Merchant = m_SellerID;
                reqList.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                reqList.RequestedFromDate = new DateTime(2020, 1, 24);

                MarketplaceWebService.MarketplaceWebServiceClient client = new MarketplaceWebService.MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebService.Model.GetReportRequestListResponse response = client.GetReportRequestList(reqList);

                return response.ToXML();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Lists FBA inventory supply for the single marketplace from a fixed start date and
        /// returns it as XML, or "" on any exception. This client takes the application name and
        /// version in its constructor instead of through SetUserAgentHeader.
        /// </summary>
        public static string GetFullInventory(IntegrationSetup setup)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }

                FBAInventoryServiceMWS.FBAInventoryServiceMWSConfig config = new FBAInventoryServiceMWS.FBAInventoryServiceMWSConfig();
                config.ServiceURL = m_ServiceURL;

                FBAInventoryServiceMWS.FBAInventoryServiceMWSClient client = new FBAInventoryServiceMWS.FBAInventoryServiceMWSClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, m_ApplicationName, "1.0", config);
                FBAInventoryServiceMWS.Model.ListInventorySupplyRequest req = new FBAInventoryServiceMWS.Model.ListInventorySupplyRequest();
                req.SellerId = m_SellerID;
                req.MarketplaceId = m_MarketPlaceID;
                req.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                req.QueryStartDateTime = new DateTime(2020, 1, 24);


                FBAInventoryServiceMWS.Model.ListInventorySupplyResponse response = client.ListInventorySupply(req);
                return response.ToXML();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Submits a report request of the mode's type for the given date range. Unlike the other
        /// setup-taking calls, a null setup is an error here. It succeeds only when Amazon reports
        /// "_SUBMITTED_", and returns the request details as JSON so GetRequestStatus can poll the
        /// ReportRequestId later.
        /// </summary>
        public static IntegrationRetObject ReportRequest(IntegrationSetup setup, AmazonReportRequestMode mode, string from_date, string to_date)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Amazon Integration not configured, please configure in company setup-Integration option");
                }

                MarketplaceWebService.MarketplaceWebServiceConfig config = new MarketplaceWebService.MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                MarketplaceWebService.Model.RequestReportRequest req = new MarketplaceWebService.Model.RequestReportRequest();
                req.Merchant = m_SellerID;
                req.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                // Parsed with IntegrationConvert.ToDateTimeFromString, not with the local method
                // of the same name further down this class.
                req.StartDate = IntegrationConvert.ToDateTimeFromString(from_date);
                req.EndDate = IntegrationConvert.ToDateTimeFromString(to_date);
                // OrderReport and FeeReport send an empty report type.
                req.ReportType = GetReportType(mode);

                MarketplaceWebService.MarketplaceWebServiceClient client = new MarketplaceWebService.MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebService.Model.RequestReportResponse response = client.RequestReport(req);

                // Only a null response is checked here. A missing result object inside the
                // response throws, and the catch reports it as "Erro in Request".
                if (response == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Request Response is null");
                }

                if (response.RequestReportResult.ReportRequestInfo.ReportProcessingStatus != "_SUBMITTED_")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Request Response status is " + response.RequestReportResult.ReportRequestInfo.ReportProcessingStatus);
                }
                else
                {
                    AmazonReportRequestInfo dataobj = new AmazonReportRequestInfo();
                    dataobj.ReportRequestId = response.RequestReportResult.ReportRequestInfo.ReportRequestId;
                    dataobj.ReportType = response.RequestReportResult.ReportRequestInfo.ReportType;
                    dataobj.StartDate = response.RequestReportResult.ReportRequestInfo.StartDate;
                    dataobj.EndDate = response.RequestReportResult.ReportRequestInfo.EndDate;
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(dataobj));
                }

            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Erro in Request " + ex.Message);
            }
        }

        /// <summary>
        /// Plain mode-to-string mapping with "" for every unmapped mode. The alias names B2B, B2C
        /// and Settlement hit the same branches because they share values.
        /// </summary>
        public static string GetReportType(AmazonReportRequestMode mode)
        {
            if (mode == AmazonReportRequestMode.B2B_SalesReport)
            {
                return "GET_GST_MTR_B2B_CUSTOM";
            }
            else if (mode == AmazonReportRequestMode.B2C_SalesReport)
            {
                return "GET_GST_MTR_B2C_CUSTOM";
            }
            else if (mode == AmazonReportRequestMode.Payment_SettlementReport)
            {
                return "GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Lists settlement report requests made in the whole-day range and follows next tokens. It
        /// then skips reports whose id is already in dsReport, downloads each remaining one as a
        /// .csv file and parses it as tab-separated. Each file with a header row becomes one
        /// amazon_generate_settlement_response, and the list is returned as JSON. A failed download
        /// or unparsable file drops that report without failing the call.
        /// </summary>
        public static IntegrationRetObject GenerateSettlementReport(IntegrationSetup setup, string from_date, string to_date, DataSet dsReport)
        {
            try
            {
                MarketplaceWebService.MarketplaceWebServiceConfig config = new MarketplaceWebService.MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                // Setup is applied here. The config built above holds only the URL and user agent,
                // not seller values.
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }

                MarketplaceWebService.Model.GetReportRequestListRequest request = new MarketplaceWebService.Model.GetReportRequestListRequest();
                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                // The range is widened to whole days, from the start of from_date's day to the end
                // of to_date's day, so time parts in the inputs do not cut off requests.
                request.RequestedFromDate = IntegrationConvert.ToDateTime_DayStart(IntegrationConvert.ToDateTimeFromString(from_date));
                request.RequestedToDate = IntegrationConvert.ToDateTime_DayEnd(IntegrationConvert.ToDateTimeFromString(to_date));
                request.ReportTypeList = new MarketplaceWebService.Model.TypeList();
                request.ReportTypeList.Type = new List<string>();
                // Only settlement reports are listed.
                request.ReportTypeList.Type.Add(GetReportType(AmazonReportRequestMode.Payment_SettlementReport));

                MarketplaceWebService.MarketplaceWebServiceClient client = new MarketplaceWebService.MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebService.Model.GetReportRequestListResponse response = client.GetReportRequestList(request);

                if (response == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Settlement response is null");
                }

                // No requests in the range is an error, not an empty success.
                if (response.GetReportRequestListResult.ReportRequestInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Settlement response is blank");
                }

                // This refers to the response's own list, which the paging loop appends to.
                List<MarketplaceWebService.Model.ReportRequestInfo> lstAllReportInfo = response.GetReportRequestListResult.ReportRequestInfo;

                string nexttoken = response.GetReportRequestListResult.NextToken;
                // Paging stops on a blank token or a null page. A page that is empty but has a
                // token keeps the loop going.
                while (!string.IsNullOrWhiteSpace(nexttoken))
                {
                    MarketplaceWebService.Model.GetReportRequestListByNextTokenRequest nextreq = new MarketplaceWebService.Model.GetReportRequestListByNextTokenRequest();
                    nextreq.NextToken = nexttoken;
                    nextreq.Merchant = m_SellerID;
                    nextreq.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;

                    MarketplaceWebService.Model.GetReportRequestListByNextTokenResponse nextResponse = client.GetReportRequestListByNextToken(nextreq);
                    if (nextResponse == null || nextResponse.GetReportRequestListByNextTokenResult == null || nextResponse.GetReportRequestListByNextTokenResult.ReportRequestInfo == null)
                    {
                        break;
                    }

                    lstAllReportInfo.AddRange(nextResponse.GetReportRequestListByNextTokenResult.ReportRequestInfo);
                    nexttoken = nextResponse.GetReportRequestListByNextTokenResult.NextToken;
                }

                List<amazon_generate_settlement_response> lstResponse = new List<amazon_generate_settlement_response>();

                foreach (MarketplaceWebService.Model.ReportRequestInfo item in lstAllReportInfo)
                {
                    // If dsReport is given and has rows, its first table must have a report_id
                    // column. Any report whose generated id matches a row there is skipped. Single
                    // quotes are doubled so the id stays one literal in the Select expression.
                    if (dsReport != null && dsReport.Tables[0].Rows.Count > 0)
                    {
                        DataRow[] drs = dsReport.Tables[0].Select("report_id = '" + IntegrationConvert.ToString(item.GeneratedReportId).Replace("'", "''") + "'");
                        if (drs != null && drs.Length > 0)
                        {
                            continue;
                        }
                    }

                    // The "csv" extension makes GetReport save to <id>.csv. A non-Ok result skips
                    // this report.
                    IntegrationRetObject getReport = GetReport(item.GeneratedReportId, "csv");
                    if (getReport.ReturnCode == IntegrationReturnCode.Ok)
                    {
                        // On success, JsonDataTable holds the saved file path. The settlement flat
                        // file is split on tabs, not commas.
                        DataTable dt = GetDataTableFromCSV(getReport.JsonDataTable, '\t');
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // Settlement dates in the file are read day-first through ToDateTime
                            // with "ddMMyyyy".
                            amazon_generate_settlement_response respResponse = GetSettlementInfo(dt, IntegrationConvert.ToDateTimeString(item.StartDate), IntegrationConvert.ToDateTimeString(item.EndDate), item.GeneratedReportId, "ddMMyyyy");
                            // Null means the file had no header row, and that report is left out.
                            if (respResponse != null)
                            {
                                lstResponse.Add(respResponse);
                            }
                        }
                    }
                }

                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(lstResponse));
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in Get Settlement " + ex.Message);
            }
        }

        /// <summary>
        /// Makes two passes over the table. The first finds the header row carrying the settlement
        /// id, period dates and total. The second groups every other row by order-id and sums
        /// amount into four buckets by amount-type. The table must have the columns amount-type,
        /// order-id, amount, amount-description, settlement-id, settlement-start-date,
        /// settlement-end-date, deposit-date and total-amount, or indexing throws.
        /// </summary>
        public static amazon_generate_settlement_response GetSettlementInfo(DataTable dt, string from_date, string to_date, string generated_report_id, string date_format)
        {
            amazon_generate_settlement_response retValue = new amazon_generate_settlement_response();
            retValue.report_type = GetReportType(AmazonReportRequestMode.Payment_SettlementReport);
            retValue.start_date = from_date;
            retValue.end_date = to_date;
            retValue.generated_report_id = generated_report_id;
            retValue.detail = new List<amazon_generate_settlement_response_detail>();

            DataRow dr_head = null;
            int skip_row = -1;
            // The header row is the first row with a blank amount-type, a blank order-id and a
            // zero amount. Later passes skip only this one index.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow drCH = dt.Rows[i];
                if (IntegrationConvert.ToString(drCH["amount-type"]) == "" && IntegrationConvert.ToString(drCH["order-id"]) == "" && IntegrationConvert.ToDouble(drCH["amount"]) == 0)
                {
                    dr_head = drCH;
                    skip_row = i;
                    break;
                }
            }

            // With no header row there is nothing to copy into the detail lines, so the method
            // returns null instead of a partial result.
            if (dr_head == null)
            {
                return null;
            }

            // Order ids already grouped. Each id is summed once on its first row and skipped on
            // later rows; a blank id is one group.
            List<string> lstNosToSkip = new List<string>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i == skip_row)
                {
                    continue;
                }

                string order_id = IntegrationConvert.ToString(dt.Rows[i]["order-id"]);
                if (lstNosToSkip.Contains(order_id))
                {
                    continue;
                }

                lstNosToSkip.Add(order_id);

                // The column name is bracketed because it contains hyphens, and quotes are
                // doubled. For the blank id, this Select also matches the header row, which adds
                // zero to amount.
                DataRow[] drs = dt.Select("[order-id] = '" + order_id.Replace("'", "''") + "'");

                double amount = 0;
                double tcs = 0;
                double charges = 0;
                double promo = 0;
                string narration = "";

                // Each matching row's amount is added to one bucket by its amount-type. The sign
                // stays as the file gives it.
                foreach (DataRow dr_det in drs)
                {
                    if (IntegrationConvert.ToString(dr_det["amount-type"]) == "ItemPrice")
                    {
                        amount = amount + IntegrationConvert.ToDouble(dr_det["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr_det["amount-type"]) == "ItemTCS")
                    {
                        tcs = tcs + IntegrationConvert.ToDouble(dr_det["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr_det["amount-type"]) == "ItemFees")
                    {
                        charges = charges + IntegrationConvert.ToDouble(dr_det["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr_det["amount-type"]) == "Promotion")
                    {
                        promo = promo + IntegrationConvert.ToDouble(dr_det["amount"]);
                    }
                    else
                    {
                        // Any other amount type, for example a shipping charge, is added into
                        // amount alongside ItemPrice.
                        amount = amount + IntegrationConvert.ToDouble(dr_det["amount"]);
                    }

                    // Only the blank-id group gets a narration: each row appends "type description
                    // amount, ".
                    if (string.IsNullOrWhiteSpace(order_id))
                    {
                        narration = narration + IntegrationConvert.ToString(dr_det["amount-type"]) + " " + IntegrationConvert.ToString(dr_det["amount-description"]) + " " + IntegrationConvert.ToDouble(dr_det["amount"]) + ", ";
                    }
                }

                // Groups whose four sums are all zero produce no detail line.
                if (amount == 0 && tcs == 0 && charges == 0 && promo == 0)
                {
                    continue;
                }

                amazon_generate_settlement_response_detail det = new amazon_generate_settlement_response_detail();
                det.settlement_id = IntegrationConvert.ToString(dr_head["settlement-id"]);
                det.settlement_start_date = IntegrationConvert.ToDateTimeString(ToDateTime(dr_head["settlement-start-date"], date_format));
                det.settlement_end_date = IntegrationConvert.ToDateTimeString(ToDateTime(dr_head["settlement-end-date"], date_format));
                det.settlement_deposite_date = IntegrationConvert.ToDateTimeString(ToDateTime(dr_head["deposit-date"], date_format));
                det.total_amount = IntegrationConvert.ToDouble(dr_head["total-amount"]);
                // A blank order id is reported as "OthAmount".
                det.order_id = order_id == "" ? "OthAmount" : order_id;
                det.amount = amount;
                det.tcs = tcs;
                det.charges = charges;
                det.promo = promo;
                // Worked example: ItemPrice 500, ItemTCS -5, ItemFees -30 and Promotion -20 give
                // net_pay 500 - 5 - 30 - 20 = 445. Nothing is negated here, so the signs in the
                // file decide the result.
                det.net_pay = amount + tcs + charges + promo;
                det.narration = narration;
                retValue.detail.Add(det);
            }

            return retValue;
        }

        /// <summary>
        /// Polls one report request using the stored seller id and token. It returns Ok with the
        /// generated report id as the message only when the status is exactly "_DONE_" and the id
        /// is not blank. For any other status it returns Error with the raw status, for example
        /// "_SUBMITTED_", also placed in JsonDataTable.
        /// </summary>
        public static IntegrationRetObject GetRequestStatus(string request_id)
        {
            try
            {
                MarketplaceWebService.MarketplaceWebServiceConfig config = new MarketplaceWebService.MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                MarketplaceWebService.Model.GetReportRequestListRequest request = new MarketplaceWebService.Model.GetReportRequestListRequest();
                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                request.ReportRequestIdList = new MarketplaceWebService.Model.IdList();
                request.ReportRequestIdList.Id = new List<string>();
                request.ReportRequestIdList.Id.Add(request_id);

                MarketplaceWebService.MarketplaceWebServiceClient client = new MarketplaceWebService.MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebService.Model.GetReportRequestListResponse response = client.GetReportRequestList(request);

                if (response == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status response is null");
                }

                // Only a null response is checked above. A missing result object throws into the
                // catch.
                if (response.GetReportRequestListResult.ReportRequestInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status response is blank for request id " + request_id);
                }

                // Only the first entry is read, because exactly one request id was asked for.
                MarketplaceWebService.Model.ReportRequestInfo rrinfo = response.GetReportRequestListResult.ReportRequestInfo[0];
                IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");

                if (rrinfo.ReportProcessingStatus != "_DONE_")
                {
                    retObj.ReturnCode = IntegrationReturnCode.Error;
                    retObj.Message = "Get Request Status: Status is " + rrinfo.ReportProcessingStatus;
                    retObj.JsonDataTable = rrinfo.ReportProcessingStatus;
                    return retObj;
                }

                if (IntegrationConvert.ToString(rrinfo.GeneratedReportId) == "")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status: Report ID is blank");
                }

                return new IntegrationRetObject(IntegrationReturnCode.Ok, rrinfo.GeneratedReportId);
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in Get Request Status " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads a report into &lt;service execution
        /// directory&gt;\&lt;report_id&gt;.&lt;ext&gt; and returns that path. The MWS client writes
        /// the report body into the stream set on ReportRequest.Report. The same id and extension
        /// always map to the same file.
        /// </summary>
        public static IntegrationRetObject GetReport(string report_id, string ext = "zip")
        {
            try
            {
                MarketplaceWebService.MarketplaceWebServiceConfig config = new MarketplaceWebService.MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                MarketplaceWebService.Model.GetReportRequest ReportRequest = new MarketplaceWebService.Model.GetReportRequest();
                ReportRequest.Merchant = m_SellerID;
                ReportRequest.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                ReportRequest.ReportId = report_id;

                string filepath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.AmazonReport, false) + @"\" + report_id + "." + ext;
                // The file is opened read/write and created if absent. The stream must stay open
                // until GetReport returns, because the client writes into it.
                ReportRequest.Report = File.Open(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                MarketplaceWebService.MarketplaceWebServiceClient client = new MarketplaceWebService.MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                MarketplaceWebService.Model.GetReportResponse response;
                // On a failed download the stream is closed before rethrowing, so the file handle
                // is released. The outer catch then turns the exception into an Error result.
                try
                {
                    response = client.GetReport(ReportRequest);
                }
                catch (Exception)
                {
                    ReportRequest.Report.Close();
                    throw;
                }
                System.Threading.Thread.Sleep(3000);

                // The stream is closed before returning, so callers such as
                // GenerateSettlementReport can read the file straight away.
                ReportRequest.Report.Close();

                // OpenOrCreate already created the file, so this holds whenever the open
                // succeeded. The Ok result carries the path both as its message and in
                // JsonDataTable.
                if (File.Exists(filepath))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, filepath) { JsonDataTable = filepath };
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in file generating");
                }
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in generating report: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses a date by field position rather than by pattern. It turns "-" into "/", drops
        /// everything after the first space and splits on "/", then orders the three parts
        /// according to date_format. Null or DBNull gives DBMinimumDate. An unknown format, or any
        /// failure, falls back to IntegrationConvert.ToDateTimeFromString; if that throws too, the
        /// result is DBMinimumDate.
        /// </summary>
        public static DateTime ToDateTime(object objDate, string date_format)
        {
            if (objDate == null || objDate == DBNull.Value)
            {
                return IntegrationConvert.DBMinimumDate;
            }

            DateTime retDate = IntegrationConvert.DBMinimumDate;

            try
            {
                // For a value shaped "dd-MM-yyyy hh:mm:ss", this gives "dd/MM/yyyy", and the split
                // below gives the parts [dd, MM, yyyy].
                string[] arrDate = IntegrationConvert.ToString(objDate).Replace("-", "/").Split(' ');
                arrDate = arrDate[0].Split('/');

                if (date_format == "ddMMyyyy")
                {
                    retDate = new DateTime(IntegrationConvert.ToInt32(arrDate[2]), IntegrationConvert.ToInt32(arrDate[1]), IntegrationConvert.ToInt32(arrDate[0]));
                }
                else if (date_format == "ddMMyy")
                {
                    // Two-digit years get 2000 added: a year part of "21" becomes 2021. The same
                    // applies to "MMddyy" and "yyMMdd".
                    retDate = new DateTime(2000 + IntegrationConvert.ToInt32(arrDate[2]), IntegrationConvert.ToInt32(arrDate[1]), IntegrationConvert.ToInt32(arrDate[0]));
                }
                else if (date_format == "MMddyyyy")
                {
                    retDate = new DateTime(IntegrationConvert.ToInt32(arrDate[2]), IntegrationConvert.ToInt32(arrDate[0]), IntegrationConvert.ToInt32(arrDate[1]));
                }
                else if (date_format == "MMddyy")
                {
                    retDate = new DateTime(2000 + IntegrationConvert.ToInt32(arrDate[2]), IntegrationConvert.ToInt32(arrDate[0]), IntegrationConvert.ToInt32(arrDate[1]));
                }
                else if (date_format == "yyyyMMdd")
                {
                    retDate = new DateTime(IntegrationConvert.ToInt32(arrDate[0]), IntegrationConvert.ToInt32(arrDate[1]), IntegrationConvert.ToInt32(arrDate[2]));
                }
                else if (date_format == "yyMMdd")
                {
                    retDate = new DateTime(2000 + IntegrationConvert.ToInt32(arrDate[0]), IntegrationConvert.ToInt32(arrDate[1]), IntegrationConvert.ToInt32(arrDate[2]));
                }

                // An unrecognized date_format leaves retDate at DBMinimumDate and falls back to
                // the generic parser. A parse that lands exactly on DBMinimumDate takes the same
                // path.
                if (retDate == IntegrationConvert.DBMinimumDate)
                {
                    retDate = IntegrationConvert.ToDateTimeFromString(IntegrationConvert.ToString(objDate));
                }

                return retDate;
            }
            catch (Exception ex)
            {
                // This catch handles too few parts, which raises an index error, and an
                // out-of-range day or month, which the DateTime constructor rejects.
                try
                {
                    retDate = IntegrationConvert.ToDateTimeFromString(IntegrationConvert.ToString(objDate));
                }
                catch (Exception)
                {
                    return IntegrationConvert.DBMinimumDate;
                }

                return retDate;
            }
        }

        /// <summary>
        /// Reads only the first 8 characters and parses them exactly as "dd/MM/yy" with en-US. A
        /// value shaped "dd/MM/yy hh:mm" keeps just the date. Blank input returns DBMinimumDate.
        /// When parsing fails, TryParseExact sets retDate to DateTime.MinValue, so unparsable text
        /// returns DateTime.MinValue rather than DBMinimumDate.
        /// </summary>
        public static DateTime ToDateTimeFromString(string strDate)
        {
            DateTime retDate = IntegrationConvert.DBMinimumDate;
            if (string.IsNullOrWhiteSpace(strDate))
            {
                return retDate;
            }

            CultureInfo cInfo = new CultureInfo("en-US");
            DateTime.TryParseExact(IntegrationConvert.LeftString(strDate, 8), "dd/MM/yy", cInfo, DateTimeStyles.None, out retDate);
            return retDate;
        }

        /// <summary>
        /// Same scheme with the first 10 characters and the exact pattern "dd.MM.yyyy". Blank input
        /// returns DBMinimumDate, and a failed parse returns DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTimeFromStringTenDigit(string strDate)
        {
            DateTime retDate = IntegrationConvert.DBMinimumDate;
            if (string.IsNullOrWhiteSpace(strDate))
            {
                return retDate;
            }

            CultureInfo cInfo = new CultureInfo("en-US");
            DateTime.TryParseExact(IntegrationConvert.LeftString(strDate, 10), "dd.MM.yyyy", cInfo, DateTimeStyles.None, out retDate);
            return retDate;
        }

        /// <summary>
        /// Appends one row holding the response text. The description column is created only when
        /// the table has no columns at all. A table that already has other columns must already
        /// contain description, or the indexer throws.
        /// </summary>
        public static void AddErrorResponse(DataTable dtResult, string response)
        {
            if (dtResult.Columns.Count == 0)
            {
                dtResult.Columns.Add("description");
            }

            DataRow dr = dtResult.NewRow();
            dr["description"] = response;
            dtResult.Rows.Add(dr);
        }

        /// <summary>
        /// Extracts the report zip next to itself, builds the expected CSV name from the mode,
        /// seller id and both dates, and reads that file split on commas. Error is set when the
        /// file is missing, but the read is still attempted, and for a missing file it returns
        /// null.
        /// </summary>
        public static DataTable GetExcelData(string ReportZipFilePath, AmazonReportRequestMode mode, string SellerID, DateTime FromDate, DateTime ToDate, out string Error)
        {
            Error = "";
            try
            {
                // Any extraction failure is caught, including files already present from an
                // earlier extraction. The method then goes on to look for the CSV.
                ZipFile.ExtractToDirectory(ReportZipFilePath, Path.GetDirectoryName(ReportZipFilePath));
            }
            catch (Exception ex)
            {

            }
            // The name is "<dir>/" plus the mode prefix, then "<SellerID>-<FromDate
            // yyyy_MM_dd>-<ToDate yyyy_MM_dd>.csv". Time parts of the dates are ignored. Modes
            // other than B2B and B2C get no prefix.
            string filePath = Path.GetDirectoryName(ReportZipFilePath) + "/";
            if (mode == AmazonReportRequestMode.B2B_SalesReport)
            {
                filePath = filePath + ("GST_MTR_B2B_CUSTOM-");
            }
            else if (mode == AmazonReportRequestMode.B2C_SalesReport)
            {
                filePath = filePath + ("GST_MTR_B2C_CUSTOM-");
            }

            filePath = filePath + SellerID + "-";
            filePath = filePath + FromDate.ToString("yyyy_MM_dd") + "-" + ToDate.ToString("yyyy_MM_dd");
            filePath += ".csv";

            if (!File.Exists(filePath))
            {
                Error = "Unable to extract zip file " + ReportZipFilePath + " into " + filePath;
            }

            return GetDataTableFromCSV(filePath, char.Parse(","));
        }

        /// <summary>
        /// Reads the whole file and makes every column a string column named from the first line.
        /// Each later line becomes one row. An empty file returns null, and so does any exception,
        /// such as a missing file, duplicate cleaned header names or a line with fewer fields than
        /// headers.
        /// </summary>
        public static DataTable GetDataTableFromCSV(string CSVFilePath, char seperator)
        {
            try
            {
                DataTable dt = new DataTable();
                var lines = File.ReadAllLines(CSVFilePath);
                if (lines == null || lines.Length == 0)
                {
                    return null;
                }

                // Header names have quotes removed and "/" replaced by "_", so "\"Hsn/sac\""
                // becomes Hsn_sac. The same cleanup is repeated when filling rows, so the names
                // line up.
                string[] headlines = lines[0].Split(seperator);
                foreach (string dtRow in headlines)
                {
                    dt.Columns.Add(dtRow.Replace("\"", "").Replace("/", "_"));
                }

                for (int i = 1; i < lines.Length; i++)
                {
                    DataRow dr = dt.NewRow();
                    // Splitting is by character only; quote marks are removed afterwards, not used
                    // to group fields. Extra fields beyond the header count are ignored. Missing
                    // ones throw, which discards the whole table.
                    string[] dataLine = lines[i].Split(seperator);
                    int columnIndex = 0;
                    foreach (string dtRow in headlines)
                    {
                        // Values are stored as text with quotes removed; no type conversion
                        // happens here.
                        dr[dtRow.Replace("\"", "").Replace("/", "_")] = IntegrationConvert.ToString(dataLine[columnIndex]).Replace("\"", "");
                        columnIndex++;
                    }

                    dt.Rows.Add(dr);
                }

                return dt;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
