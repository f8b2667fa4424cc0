// Stand-ins for the consumer-finance lenders whose delivery orders (DO) a shop reads before billing a financed sale:
// Bajaj Finance (POST bajaj_auth_url/bajajfinance.in/oauth2/token with client_id and client_secret gives a bearer
// token; GET bajaj_production_url/POSReinventDOVSWS/DODetails?dealId=&partner= (or bajaj_uat_url/POSReinventDOWS/...)
// with it and the Ocp-Apim-Subscription-Key gives the deal's DO: ResponseCode "00" and DoDetails; POST
// .../POSISDDocsUploadWS/SubmitDocument takes the dealer's invoice and documents of the deal (opportunityName), which must
// be of the DO's amount and serial number, once) and DMI Finance
// (GET dmifinance_production_url/prod/fetchDO or dmifinance_test_url/test2/Hotspot/0/fetchDO with the headers ApiKey,
// oppName (the DO number) and partnerName). The loan figures are computed from the deal the lender approved:
// loan = price - down payment, EMI = loan / tenure, disbursement = loan - processing fee (- dealer margin).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class ConsumerFinanceStandIn
    {
        public sealed class Deal
        {
            public string Customer, Mobile, Model, Serial, Partner;
            public double Price, DownPayment, ProcessingFee, DealerMargin;
            public int Tenure;
            /// <summary>The invoice submitted for the deal with its documents (by SubmitDocument).</summary>
            public string InvoiceNumber;
            public int Documents;
        }

        /// <summary>Bajaj Finance's API clients (client id: secret and subscription key).</summary>
        public readonly Dictionary<string, string[]> BajajClients = new Dictionary<string, string[]>();
        /// <summary>Deals Bajaj Finance approved, by deal id.</summary>
        public readonly Dictionary<string, Deal> BajajDeals = new Dictionary<string, Deal>();
        /// <summary>DMI Finance's API keys of each partner name.</summary>
        public readonly Dictionary<string, string> DmiPartners = new Dictionary<string, string>();
        /// <summary>DOs DMI Finance issued, by DO number.</summary>
        public readonly Dictionary<string, Deal> DmiOrders = new Dictionary<string, Deal>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static bool Asks(string path)
        {
            return path == "/bajajfinance.in/oauth2/token" || path.EndsWith("/DODetails") || path == "/prod/fetchDO" || path == "/test2/Hotspot/0/fetchDO"
                || path == "/POSISDDocsUploadWS/SubmitDocument";
        }

        private static string Field(string body, string name)
        {
            // The token request comes as a form, urlencoded or multipart.
            Match m = Regex.Match(body ?? "", "name=\"" + name + "\"\\s*\\r?\\n\\r?\\n([^\\r\\n]*)");
            if (m.Success) return m.Groups[1].Value;
            m = Regex.Match(body ?? "", "(?:^|&)" + name + "=([^&]*)");
            return m.Success ? Uri.UnescapeDataString(m.Groups[1].Value.Replace('+', ' ')) : null;
        }

        public Reply Handle(Received r)
        {
            if (r.Path == "/bajajfinance.in/oauth2/token")
            {
                string id = Field(r.Body, "client_id") ?? "";
                string[] client;
                if (!BajajClients.TryGetValue(id, out client) || client[0] != Field(r.Body, "client_secret"))
                    return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { error = "invalid_client", error_description = "Client id or secret not recognised" }) };
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = id;
                return new Reply { Body = JsonConvert.SerializeObject(new { token_type = "Bearer", expires_in = "3599", access_token = token }) };
            }
            if (r.Path.EndsWith("/DODetails"))
            {
                string auth = r.Headers["Authorization"] ?? "", id;
                if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out id) || BajajClients[id][1] != r.Headers["Ocp-Apim-Subscription-Key"])
                    return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { statusCode = 401, message = "Access denied due to invalid subscription key or token" }) };
                Dictionary<string, string> query = (r.Query ?? "").TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                    .Where(p => p.Length == 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1]));
                Deal deal;
                if (!BajajDeals.TryGetValue(query.ContainsKey("dealId") ? query["dealId"] : "", out deal) || !query.ContainsKey("partner") || deal.Partner != query["partner"])
                    return new Reply { Body = JsonConvert.SerializeObject(new { ResponseCode = "01", ResponseMessage = "No DO found for this deal and partner" }) };
                double loan = deal.Price - deal.DownPayment;
                return new Reply
                {
                    Body = JsonConvert.SerializeObject(new
                    {
                        ResponseCode = "00", ResponseMessage = "Success",
                        DoDetails = new
                        {
                            DealID = query["dealId"], DONumber = "DO" + query["dealId"], Status = "APPROVED", CustomerName = deal.Customer, CustomerPhoneNo = deal.Mobile, ModelNo = deal.Model, SerialNo = deal.Serial,
                            InvoiceAmount = deal.Price.ToString("0.00"), CustomerDownPayment = deal.DownPayment, GrossLoanAmount = loan, NetLoanAmount = loan, ProcessingFees = deal.ProcessingFee,
                            NetDisbursement = loan - deal.ProcessingFee, Tenure = deal.Tenure.ToString(), ProductEMI = Math.Round(loan / deal.Tenure, 2).ToString("0.00"), DealerCode = deal.Partner,
                            CreatedOn = DateTime.Today.ToString("yyyy-MM-dd"),
                        },
                    }),
                };
            }
            if (r.Path == "/POSISDDocsUploadWS/SubmitDocument")
                return SubmitDocument(r);
            // DMI Finance
            string partner = r.Headers["partnerName"] ?? "", key;
            if (!DmiPartners.TryGetValue(partner, out key) || key != r.Headers["ApiKey"])
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { message = "Invalid API key" }) };
            Deal order;
            if (!DmiOrders.TryGetValue(r.Headers["oppName"] ?? "", out order) || order.Partner != partner)
                return new Reply { Status = 404, Body = JsonConvert.SerializeObject(new { message = "No DO " + r.Headers["oppName"] + " for " + partner }) };
            double amount = order.Price - order.DownPayment;
            return new Reply
            {
                Body = JsonConvert.SerializeObject(new
                {
                    LoanNumber = "DMI" + r.Headers["oppName"], CustomerName = order.Customer, CustomerMobile = order.Mobile, Model = order.Model, IMEI = order.Serial, ProductType = "Mobile",
                    DevicePurchasePrice = order.Price, TotalPurchasePrice = order.Price, DeviceDownPayment = order.DownPayment, LoanAmount = amount, DeviceLoanAmount = amount, TotalLoanAmount = amount,
                    TotalNoOfEMIs = order.Tenure, AmountPerEMI = Math.Round(amount / order.Tenure, 2), ProcessingFees = order.ProcessingFee, DealerMargin = order.DealerMargin,
                    AmountToBeCollectedByDealer = order.DownPayment, NetAmountToBeDisbursed = amount - order.ProcessingFee - order.DealerMargin,
                }),
            };
        }

        /// <summary>Bajaj Finance takes the invoice of a deal it approved, with its documents (each a file in base64 with its type).</summary>
        private Reply SubmitDocument(Received r)
        {
            string auth = r.Headers["Authorization"] ?? "", id;
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out id) || BajajClients[id][1] != r.Headers["Ocp-Apim-Subscription-Key"])
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { statusCode = 401, message = "Access denied due to invalid subscription key or token" }) };
            Func<string, Reply> refuse = message => new Reply { Body = JsonConvert.SerializeObject(new { ResponseCode = "01", ResponseMessage = message }) };
            JObject q = JObject.Parse(r.Body);
            Deal deal;
            string deal_id = (string)q["opportunityName"] ?? "";
            if (!BajajDeals.TryGetValue(deal_id, out deal))
                return refuse("No deal " + deal_id);
            if (deal.InvoiceNumber != null)
                return refuse("Invoice " + deal.InvoiceNumber + " was already submitted for deal " + deal_id);
            if (string.IsNullOrWhiteSpace((string)q["invoiceNumber"]) || string.IsNullOrWhiteSpace((string)q["invoiceDate"]))
                return refuse("invoiceNumber and invoiceDate are required");
            if (Math.Abs((double)q["product_Invoice_Amount"] - deal.Price) > 0.005)
                return refuse("product_Invoice_Amount " + (double)q["product_Invoice_Amount"] + " is not the DO's invoice amount " + deal.Price.ToString("0.00"));
            if ((string)q["imei_Serial_No"] != deal.Serial)
                return refuse("imei_Serial_No " + (string)q["imei_Serial_No"] + " is not the DO's serial number");
            JArray files = q["files"] as JArray;
            if (files == null || files.Count == 0)
                return refuse("At least one document is required");
            foreach (JToken file in files)
            {
                byte[] content;
                try { content = Convert.FromBase64String((string)file["body"] ?? ""); }
                catch (FormatException) { content = new byte[0]; }
                if (content.Length == 0 || string.IsNullOrWhiteSpace((string)file["name"]) || string.IsNullOrWhiteSpace((string)file["docType"]))
                    return refuse("Each document needs a name, a docType and its file in base64");
            }
            deal.InvoiceNumber = (string)q["invoiceNumber"];
            deal.Documents = files.Count;
            return new Reply { Body = JsonConvert.SerializeObject(new { ResponseCode = "00", ResponseMessage = files.Count + " document(s) of invoice " + deal.InvoiceNumber + " submitted for deal " + deal_id }) };
        }
    }
}
