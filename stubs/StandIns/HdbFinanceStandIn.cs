// Stand-in for HDB Financial Services' consumer-loan APIs for dealers (at hdbfinance_production_url, or the UAT paths
// at hdbfinance_uat_url): POST /uam-hdb/authenticate-client signs a client in (sClientIdentifier, sClientSecret,
// sInstitutionName) and gives a bearer token (oStatus.iStatus 200, oBody.payLoad.oauthToken.access_token); with it,
// /gonogo/do-validation/pos/get-do-info gives the delivery order of a deal (headerId) the lender approved for that
// client (statusCode 200 and hdbResponse, the loan figures computed from the deal: loan = price - down payment,
// disbursement = loan - processing fee); /smart-interface/image-service/file-service takes a DO's invoice file (base64,
// from the file service's user sLoginId/sPassword) and gives its URL; /hubx/invoice-push takes the DO's invoice with
// that image and gives an acknowledgement id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class HdbFinanceStandIn
    {
        public sealed class Client
        {
            public string Secret, Institution;
        }

        public sealed class Deal
        {
            public string Client, Customer, Mobile, Brand, Model, Serial, Scheme, City, State, Pincode;
            public double Price, DownPayment, ProcessingFee;
            public int Tenure;
            /// <summary>The invoice images uploaded for the DO and the invoice pushed (its acknowledgement id).</summary>
            public readonly List<string> Images = new List<string>();
            public JObject Invoice;
        }

        /// <summary>API clients by client identifier.</summary>
        public readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();
        /// <summary>The file service's users (login id: password).</summary>
        public readonly Dictionary<string, string> FileServiceUsers = new Dictionary<string, string>();
        /// <summary>Deals approved, by deal id (the DO is "DO" + the deal id).</summary>
        public readonly Dictionary<string, Deal> Deals = new Dictionary<string, Deal>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static bool Asks(string path)
        {
            return path.EndsWith("/authenticate-client") || path.EndsWith("/do-validation/pos/get-do-info") || path.StartsWith("/smart-interface/") || path == "/hubx/invoice-push";
        }

        private static Reply Json(object o)
        {
            return new Reply { Body = JsonConvert.SerializeObject(o) };
        }

        private Deal DealOfDo(string reference, string client)
        {
            Deal deal;
            return reference != null && reference.StartsWith("DO") && Deals.TryGetValue(reference.Substring(2), out deal) && deal.Client == client ? deal : null;
        }

        public Reply Handle(Received r)
        {
            JObject q;
            try { q = JObject.Parse(r.Body); }
            catch (Exception) { return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { statusCode = 400, message = "The request is not JSON" }) }; }
            if (r.Path.EndsWith("/authenticate-client"))
            {
                Client client;
                string id = (string)q["sClientIdentifier"] ?? "";
                if (!Clients.TryGetValue(id, out client) || client.Secret != (string)q["sClientSecret"] || client.Institution != (string)q["sInstitutionName"])
                    return Json(new { oStatus = new { iStatus = 401, sStatus = "FAILED", sMessage = "Invalid client identifier, secret or institution" } });
                string token = Guid.NewGuid().ToString("N");
                // Each token stays valid for as long as this object lives and is never expired
                // here, although the answer gives expires_in 3600, which under OAuth 2.0 means the
                // token lapses an hour after it is issued.
                tokens[token] = id;
                return Json(new { oStatus = new { iStatus = 200, sStatus = "SUCCESS" }, oBody = new { payLoad = new { oauthToken = new { access_token = token, token_type = "bearer", expires_in = 3600 } } } });
            }
            string auth = r.Headers["Authorization"] ?? "", who;
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out who))
                return Json(new { statusCode = 401, iStatusCode = 401, message = "Invalid or expired token" });
            if (r.Path.EndsWith("/get-do-info"))
            {
                Deal deal;
                string id = (string)q["headerId"] ?? "";
                if (!Deals.TryGetValue(id, out deal) || deal.Client != who)
                    return Json(new { statusCode = 404, message = "No DO found for deal " + id });
                double loan = deal.Price - deal.DownPayment;
                return Json(new
                {
                    statusCode = 200,
                    hdbResponse = new
                    {
                        sRefID = id, sDealID = id, sDoNumber = "DO" + id, sDOStatus = "APPROVED", sCustomerName = deal.Customer, sMobileNo = deal.Mobile, sBrand = deal.Brand, sProduct = deal.Model,
                        sAssetQuantity = "1", sImeiNumber = deal.Serial, sSchemeName = deal.Scheme, sTenure = deal.Tenure.ToString(), sCostOfProduct = deal.Price, sCustomerDownPayment = deal.DownPayment,
                        sGrossLoanAmount = loan, sNetLoanAmount = loan, sProcessingFee = deal.ProcessingFee, sNetDisbursement = loan - deal.ProcessingFee, sAdvanceEMI = Math.Round(loan / deal.Tenure, 2),
                        sDealerCode = who, sCity = deal.City, sState = deal.State, sPincode = deal.Pincode, sCreatedDate = DateTime.Today.ToString("yyyy-MM-dd"),
                    },
                });
            }
            if (r.Path.StartsWith("/smart-interface/"))
            {
                string password;
                if (!FileServiceUsers.TryGetValue(r.Headers["sLoginId"] ?? "", out password) || password != r.Headers["sPassword"])
                    return Json(new { statusCode = 401, message = "Invalid file service login" });
                Deal deal = DealOfDo((string)q["referenceId"], who);
                if (deal == null)
                    return Json(new { statusCode = 404, message = "No DO " + (string)q["referenceId"] + " for this client" });
                byte[] file;
                try { file = Convert.FromBase64String((string)q["fileData"] ?? ""); }
                catch (FormatException) { file = new byte[0]; }
                if (file.Length == 0)
                    return Json(new { statusCode = 400, message = "fileData must be the file in base64" });
                string url = "http://127.0.0.1/smart-interface/files/" + (string)q["referenceId"] + "/" + (deal.Images.Count + 1) + "." + (string)q["extension"];
                deal.Images.Add(url);
                return Json(new { statusCode = 200, message = "File uploaded", payload = new { url = url, size = file.Length, filename = (string)q["filename"] } });
            }
            // the invoice push
            JObject data = q["oData"] as JObject;
            Deal pushed = DealOfDo(data == null ? null : (string)data["sRefId"], who);
            if (pushed == null || r.Headers["sApplicationId"] != (string)data["sRefId"])
                return Json(new { iStatusCode = 404, sMessage = "No DO for this invoice" });
            JArray images = data["oAdditionalData"]?["aInvoiceImages"] as JArray;
            if (images == null || images.Count == 0 || images.Any(i => !pushed.Images.Contains((string)i)))
                return Json(new { iStatusCode = 400, sMessage = "aInvoiceImages must be images uploaded for the DO" });
            if ((string)data["sSerialImeiNumber"] != pushed.Serial)
                return Json(new { iStatusCode = 400, sMessage = "Serial/IMEI " + (string)data["sSerialImeiNumber"] + " is not the DO's" });
            DateTime date;
            if (string.IsNullOrWhiteSpace((string)data["sInvoiceNumber"]) || !DateTime.TryParse((string)data["sInvoiceDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return Json(new { iStatusCode = 400, sMessage = "sInvoiceNumber and sInvoiceDate are required" });
            if (pushed.Invoice != null)
                return Json(new { iStatusCode = 409, sMessage = "An invoice was already pushed for " + (string)data["sRefId"], sAcknowledgementId = (string)pushed.Invoice["ack"] });
            pushed.Invoice = data;
            data["ack"] = "ACK" + (string)data["sRefId"] + date.ToString("yyyyMMdd");
            return Json(new { iStatusCode = 200, sMessage = "Invoice received", sAcknowledgementId = (string)data["ack"] });
        }
    }
}
