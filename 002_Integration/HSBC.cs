/*
 * Sends payment, status and statement requests to HSBC through one shared Call method, and reads
 * HSBC's receipt notifications without making any request. Call picks the test or production
 * address and attaches the certificate when one is named. It adds the login headers and an
 * HMAC-SHA256 signature of the exact body it then sends, logs the request and the reply, and turns
 * the JSON reply into an Ok or Error result with the raw reply in JsonDataTable. The public
 * request methods only check their input and shape the body. PaymentReceipt decodes an event,
 * plain or in Base64, and maps its credit into a receipt record.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of HSBC India's corporate API: RTGS payments, their status, account statements,
    /// and the receipt notifications HSBC sends. Each request carries the client's login as
    /// headers, an HMAC-SHA256 of its body made with the setup's key, and, when the setup names
    /// one, the client certificate. The addresses are the settings "hsbc_url" and
    /// "hsbc_test_url".
    /// </summary>
    public static class HSBC
    {
        /// <summary>
        /// Both settings default to the same address; Setup.is_test_system chooses between them.
        /// </summary>
        public static string ProductionURL = IntegrationBaseURL.Setting("hsbc_url", "http://127.0.0.1:8094").TrimEnd('/');
        public static string TestURL = IntegrationBaseURL.Setting("hsbc_test_url", "http://127.0.0.1:8094").TrimEnd('/');

        /// <summary>
        /// login_id and password go out as headers, key_string is the HMAC key, and
        /// key_string_password opens the certificate file named by cert_file_name.
        /// </summary>
        public class Setup
        {
            public string login_id;
            public string password;
            public string cert_file_name;
            public string key_string;
            public string key_string_password;
            public bool is_test_system;
        }

        /// <summary>
        /// Serialised by field name with JObject.FromObject, so renaming a field renames the JSON
        /// key the bank receives.
        /// </summary>
        public class RTGSPaymentInput
        {
            public string te_name;
            public string transaction_date;
            public string debit_account_id;
            public double amount;
            public string beneficiary_code;
            public string beneficiary_name;
            public string beneficiary_account_number;
            public string beneficiary_ifsc_code;
            public string beneficiary_bank_name;
            public string beneficiary_bank_address;
            public string beneficiary_email;
            public string beneficiary_mobile_number;
        }

        public class RTGSStatusInput
        {
            public string te_name;
            public string transaction_reference;
        }

        public class GetBankStatementInput
        {
            public string account_number;
            public string from_date;
            public string to_date;
        }

        /// <summary>
        /// Shared by all three requests; setup is checked here, so the callers only check their own
        /// input.
        /// </summary>
        static IntegrationRetObject Call(Setup setup, Method method, string path, JObject body, string what)
        {
            if (setup == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : setup");
            try
            {
                // The payload string is built once and used both for the signature and as the
                // body, so the two match; with no body, the signature is of an empty string.
                string payload = body == null ? "" : body.ToString(Formatting.None);
                RestClient client = new RestClient(setup.is_test_system ? TestURL : ProductionURL);
                if (!string.IsNullOrWhiteSpace(setup.cert_file_name))
                    client.ClientCertificates = new X509CertificateCollection { new X509Certificate2(setup.cert_file_name, setup.key_string_password ?? "") };
                RestRequest request = new RestRequest(path, method);
                request.AddHeader("x-hsbc-client-id", setup.login_id ?? "");
                request.AddHeader("x-hsbc-client-secret", setup.password ?? "");
                // Key and body are UTF-8 encoded, and the digest is sent in Base64.
                using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(setup.key_string ?? "")))
                    request.AddHeader("x-hsbc-signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))));
                if (body != null)
                    request.AddParameter("application/json", payload, ParameterType.RequestBody);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + ": " + method + " " + path + " " + payload, "HSBC_");
                IRestResponse response = client.Execute(request);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + " reply: " + (int)response.StatusCode + " " + response.Content, "HSBC_");
                JObject reply = null;
                try
                {
                    // Invalid JSON is swallowed, so it is reported as unreadable rather than
                    // caught below.
                    reply = string.IsNullOrWhiteSpace(response.Content) ? null : JObject.Parse(response.Content);
                }
                catch (JsonException)
                {
                }
                if (reply == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "HSBC " + what + ": unable to read the response: " + (string.IsNullOrWhiteSpace(response.Content) ? response.ErrorMessage : response.Content));
                string status = IntegrationConvert.ToString(reply["status"]).ToUpper();
                // HTTP 400 or above, or a status of FAILED, REJECTED or ERROR in any letter case,
                // is an error; a 200 reply with status "Rejected" fails, while one with no status
                // field passes.
                if ((int)response.StatusCode >= 400 || status == "FAILED" || status == "REJECTED" || status == "ERROR")
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "HSBC " + what + ": " + IntegrationConvert.ToString(reply["message"] ?? reply));
                // JsonDataTable holds the raw reply text, not a reshaped copy.
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ToString(reply["message"])) { JsonDataTable = response.Content };
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, what, "HSBC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "HSBC " + what + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Sends one RTGS payment; JsonDataTable carries the bank's reply with its reference.
        /// </summary>
        public static IntegrationRetObject Transaction(RTGSPaymentInput info, Setup setup)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : info");
            // Zero and negative amounts are refused before any request is made.
            if (info.amount <= 0)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid amount: " + info.amount);
            // The serialised amount is replaced by its two-place rounding, e.g. 100000.456 becomes
            // 100000.46, and payment_type is added to the fields.
            JObject body = JObject.FromObject(info);
            body["amount"] = Math.Round(info.amount, 2);
            body["payment_type"] = "RTGS";
            return Call(setup, Method.POST, "/payments/v1/rtgs", body, "RTGS Payment");
        }

        public static IntegrationRetObject TransactionStatus(Setup setup, RTGSStatusInput info)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : info");
            return Call(setup, Method.POST, "/payments/v1/status", JObject.FromObject(info), "RTGS Status");
        }

        public static IntegrationRetObject GetBankStatement(Setup setup, GetBankStatementInput info)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input : info");
            return Call(setup, Method.POST, "/accounts/v1/statement", JObject.FromObject(info), "Statement");
        }

        /// <summary>
        /// Reads a receipt notification (its eventParam: the credit as JSON, or that JSON in
        /// Base64). JsonDataTable carries the receipt as the company books it, JsonDataTableExtn
        /// the notification itself.
        /// </summary>
        public static IntegrationRetObject PaymentReceipt(string eventParam)
        {
            if (string.IsNullOrWhiteSpace(eventParam))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank event");
            // Surrounding whitespace is trimmed before the format is judged.
            string eventJson = eventParam.Trim();
            // Anything that does not start with a brace is taken as Base64 of the JSON.
            if (!eventJson.StartsWith("{"))
            {
                try
                {
                    eventJson = Encoding.UTF8.GetString(Convert.FromBase64String(eventJson));
                }
                catch (FormatException)
                {
                    // Raised for text that is not valid Base64; decoded bytes that are not JSON
                    // fail at the parse below instead.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unreadable event: " + eventParam);
                }
            }
            JObject evt;
            try
            {
                evt = JObject.Parse(eventJson);
            }
            catch (JsonException)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unreadable event: " + eventJson);
            }
            // The credit is the transaction property when the event has one, otherwise the event
            // itself.
            JToken credit = evt["transaction"] ?? evt;
            double amount = IntegrationConvert.ToDouble(IntegrationConvert.ToString(credit["amount"]));
            // utr is read first, falling back to reference when utr is absent.
            string utr = IntegrationConvert.ToString(credit["utr"] ?? credit["reference"]);
            // Both an amount above zero and a UTR are required.
            if (amount <= 0 || string.IsNullOrWhiteSpace(utr))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Event has no credit amount or UTR: " + eventJson);
            // The receipt renames the bank's fields; transaction_date takes value_date and falls
            // back to transaction_date when value_date is absent.
            JObject receipt = new JObject
            {
                { "utr_no", utr }, { "amount", Math.Round(amount, 2) },
                { "transaction_date", IntegrationConvert.ToString(credit["value_date"] ?? credit["transaction_date"]) },
                { "credit_account", IntegrationConvert.ToString(credit["account_number"]) },
                { "remitter_name", IntegrationConvert.ToString(credit["remitter_name"]) },
                { "remitter_account", IntegrationConvert.ToString(credit["remitter_account"]) },
                { "remitter_ifsc", IntegrationConvert.ToString(credit["remitter_ifsc"]) },
                { "narration", IntegrationConvert.ToString(credit["narration"]) }
            };
            // JsonDataTableExtn holds the decoded JSON text, not the Base64 form that may have
            // arrived.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = receipt.ToString(Formatting.None), JsonDataTableExtn = eventJson };
        }
    }
}
