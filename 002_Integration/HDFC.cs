/*
 * Pays a list of beneficiaries through HDFC with two calls on one RestClient. The first is a
 * client-credentials token request under basic authentication; the second is a single transfer
 * request that carries every payment and the bearer token. Payments without an id get one before
 * sending, and the per-payment statuses in the reply are split into accepted UTRs and refusal
 * messages. Once the reply is read, the result is an Error only when no payment was accepted; a
 * partial success is Ok with the refusals in Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;

namespace Integration
{
    /// <summary>
    /// Client of HDFC Bank's payout API: an OAuth token for the corporate user, then a transfer
    /// request with the payments. The addresses are the settings "hdfc_url" (production) and
    /// "hdfc_uat_url".
    /// </summary>
    public static class HDFC
    {
        /// <summary>
        /// Both settings share one default; Setup.is_production picks which one is used.
        /// </summary>
        public static string ProductionURL = IntegrationBaseURL.Setting("hdfc_url", "http://127.0.0.1:8093").TrimEnd('/');
        public static string UATURL = IntegrationBaseURL.Setting("hdfc_uat_url", "http://127.0.0.1:8093").TrimEnd('/');

        /// <summary>
        /// user_name and password authenticate only the token request; cust_id goes into the
        /// transfer body.
        /// </summary>
        public class Setup
        {
            public string cust_id;
            public string user_name;
            public string password;
            public string scope;
            public bool is_production;
        }

        /// <summary>
        /// One payment from the company's account to a beneficiary.
        /// </summary>
        public class PaymentTransactionRequest
        {
            /// <summary>
            /// When blank, Transaction fills it in on the caller's own object, so the caller can
            /// read the id that was sent.
            /// </summary>
            public string transaction_id;
            public string debit_account;
            public string credit_account;
            public string payee_name;
            public string ifsc_code;
            public double amount;
            /// <summary>
            /// Sent as the enum member's name.
            /// </summary>
            public AbPaymentMode payment_mode;
            public string remarks;
        }

        public class PaymentTransactionRequestResponse
        {
            public string TransactionId;
            public string utr_no;
            public string error_message;
        }

        /// <summary>
        /// Sends the payments in one transfer request. JsonDataTable carries the UTR numbers of
        /// the payments made (comma separated), Message what the bank said of any refused.
        /// </summary>
        public static IntegrationRetObject Transaction(List<PaymentTransactionRequest> lstInfo, Setup setup)
        {
            if (setup == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: setup");
            if (lstInfo == null || lstInfo.Count == 0)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: lstInfo");
            string baseUrl = setup.is_production ? ProductionURL : UATURL;
            try
            {
                RestClient client = new RestClient(baseUrl);
                client.Authenticator = new HttpBasicAuthenticator(setup.user_name ?? "", setup.password ?? "");
                RestRequest tokenRequest = new RestRequest("/oauth/token", Method.POST);
                // On a POST these go as form fields; scope is sent empty when the setup has none.
                tokenRequest.AddParameter("grant_type", "client_credentials");
                tokenRequest.AddParameter("scope", setup.scope ?? "");
                IRestResponse tokenResponse = client.Execute(tokenRequest);
                // Parse gives null for a blank or malformed body, so both cases fall into the
                // no-token branch.
                JObject token = Parse(tokenResponse.Content);
                string access_token = token == null ? "" : IntegrationConvert.ToString(token["access_token"]);
                if (string.IsNullOrWhiteSpace(access_token))
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), tokenResponse.ErrorException, "HDFC token: " + tokenResponse.Content, "HDFC_");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "HDFC: no access token: " + (string.IsNullOrWhiteSpace(tokenResponse.Content) ? tokenResponse.ErrorMessage : tokenResponse.Content));
                }

                JArray transactions = new JArray();
                foreach (PaymentTransactionRequest p in lstInfo)
                {
                    // The 32 hex digits of a new GUID, cut to the first 20.
                    if (string.IsNullOrWhiteSpace(p.transaction_id))
                        p.transaction_id = Guid.NewGuid().ToString("N").Substring(0, 20);
                    // Amounts are rounded to two places, e.g. 999.999 is sent as 1000.
                    transactions.Add(new JObject
                    {
                        { "transaction_id", p.transaction_id }, { "debit_account", p.debit_account }, { "credit_account", p.credit_account },
                        { "beneficiary_name", p.payee_name }, { "ifsc", p.ifsc_code }, { "amount", Math.Round(p.amount, 2) },
                        { "payment_mode", p.payment_mode.ToString() }, { "remarks", p.remarks ?? "" }
                    });
                }
                JObject body = new JObject { { "customer_id", setup.cust_id ?? "" }, { "transactions", transactions } };
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "HDFC transfer: " + body.ToString(Formatting.None), "HDFC_");

                RestRequest request = new RestRequest("/api/payments/v1/transfer", Method.POST);
                // The basic authenticator set for the token request would otherwise still apply;
                // clearing it leaves only the bearer header on the transfer.
                client.Authenticator = null;
                request.AddHeader("Authorization", "Bearer " + access_token);
                request.AddParameter("application/json", body.ToString(Formatting.None), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                JObject reply = Parse(response.Content);
                if (reply == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "HDFC: unable to read the response: " + (string.IsNullOrWhiteSpace(response.Content) ? response.ErrorMessage : response.Content));
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "HDFC reply: " + response.Content, "HDFC_");

                List<string> utrs = new List<string>();
                List<string> refused = new List<string>();
                // A reply without a transactions array is read as empty, which leads to the error
                // built from the reply's message.
                foreach (JToken t in reply["transactions"] ?? new JArray())
                {
                    string status = IntegrationConvert.ToString(t["status"]).ToUpper();
                    // Pending payments count as accepted, and their UTR is collected like a
                    // successful one's.
                    if (status == "SUCCESS" || status == "PENDING")
                        utrs.Add(IntegrationConvert.ToString(t["utr_no"]));
                    else
                        refused.Add(IntegrationConvert.ToString(t["transaction_id"]) + ": " + IntegrationConvert.ToString(t["message"]));
                }
                // With nothing accepted, the refusals become the error; if the bank listed none,
                // its top-level message is used.
                if (utrs.Count == 0)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, refused.Count > 0 ? string.Join("; ", refused) : "HDFC: " + IntegrationConvert.ToString(reply["message"]));
                // Partial success: with three payments, two SUCCESS and one FAILED, JsonDataTable
                // holds the two UTRs joined by a comma and Message holds the failed id with its
                // reason.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, string.Join("; ", refused)) { JsonDataTable = string.Join(",", utrs) };
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "HDFC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "HDFC: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for blank text, malformed JSON or JSON whose top level
        /// is not an object.
        /// </summary>
        static JObject Parse(string text)
        {
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
