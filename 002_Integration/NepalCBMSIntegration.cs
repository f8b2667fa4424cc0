/*
 * Reports a sales bill or a sales return to CBMS as a JSON POST and turns the bare code it answers
 * into a result. PostBill and PostReturn only choose the path and a label. The shared Post
 * serializes the input, sends it, logs the reply and maps the code. Credentials travel inside each
 * input object, not in headers.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of Nepal's central billing monitoring system (CBMS), to which every sales bill and
    /// sales return is reported in real time. It answers with a bare code: 200 saved, 100 wrong
    /// credentials, 101 already reported, 102 not saved, 103 unknown failure, 104 invalid data,
    /// 105 no such bill (for a return). The address is the setting "nepal_cbms_url".
    /// </summary>
    public static class NepalCBMSIntegration
    {
        /// <summary>
        /// Read once on first use of the class, with trailing slashes cut. It can be reassigned at
        /// run time.
        /// </summary>
        public static string BaseURL = IntegrationBaseURL.Setting("nepal_cbms_url", "http://127.0.0.1:8097").TrimEnd('/');

        public class Setup
        {
            public string username;
            public string password;
        }

        /// <summary>
        /// JsonConvert serializes this with its field names unchanged, so each name here is the
        /// name CBMS receives, and renaming a field changes the request.
        /// </summary>
        public class BillInput
        {
            public string username;
            public string password;
            public string seller_pan;
            public string buyer_pan;
            public string buyer_name;
            public string fiscal_year;
            public string invoice_number;
            public string invoice_date;
            public double total_sales;
            public double taxable_sales_vat;
            public double vat;
            public double excisable_amount;
            public double excise;
            public double taxable_sales_hst;
            public double hst;
            public double amount_for_esf;
            public double esf;
            public double export_sales;
            public double tax_exempted_sales;
            public bool isrealtime;
            public string datetimeClient;
        }

        /// <summary>
        /// The same wire rule as BillInput applies. ref_invoice_number must name a bill already
        /// reported, or CBMS answers 105. buyer_pan is an int here, so it is sent as a JSON number.
        /// </summary>
        public class ReturnInput
        {
            public string username;
            public string password;
            public string seller_pan;
            public int buyer_pan;
            public string buyer_name;
            public string fiscal_year;
            public string ref_invoice_number;
            public string credit_note_number;
            public string credit_note_date;
            public string reason_for_return;
            public double total_sales;
            public double taxable_sales_vat;
            public double vat;
            public double excisable_amount;
            public double excise;
            public double taxable_sales_hst;
            public double hst;
            public double amount_for_esf;
            public double esf;
            public double export_sales;
            public double tax_exempted_sales;
            public bool isrealtime;
            public string datetimeClient;
        }

        static IntegrationRetObject Post(string path, object input, string what)
        {
            // A null input fails before any request; PostBill and PostReturn pass null straight
            // through to here.
            if (input == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input");
            try
            {
                RestClient client = new RestClient(BaseURL);
                RestRequest request = new RestRequest(path, Method.POST);
                request.AddParameter("application/json", JsonConvert.SerializeObject(input), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + ": " + (int)response.StatusCode + " " + response.Content, "NepalCBMS_");
                // Only transport failures such as no connection or a timeout stop here. An HTTP
                // error status that still has a body goes on to the code mapping.
                if (response.ResponseStatus != ResponseStatus.Completed)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS " + what + ": " + response.ErrorMessage);
                // Whitespace is trimmed before the quotes, so 200, "200" and a quoted code
                // followed by a newline all give 200.
                string code = (response.Content ?? "").Trim().Trim('"');
                // 103 has no case of its own, so like any other text it falls to default, which
                // quotes the raw body.
                switch (code)
                {
                    // Success carries an empty message and no data.
                    case "200": return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    case "100": return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS: API credentials do not match");
                    case "101": return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS: already reported");
                    case "102": return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS: not saved");
                    case "104": return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS: invalid data");
                    case "105": return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS: the bill of this return is not reported");
                    default: return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS " + what + ": " + response.Content);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "NepalCBMS_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "CBMS " + what + ": " + ex.Message);
            }
        }

        /// <summary>
        /// The label, "Bill " plus the invoice number, names the call in the log and in error
        /// messages.
        /// </summary>
        public static IntegrationRetObject PostBill(BillInput bill)
        {
            return Post("/api/bill", bill, "Bill " + (bill == null ? "" : bill.invoice_number));
        }

        public static IntegrationRetObject PostReturn(ReturnInput ret)
        {
            return Post("/api/billreturn", ret, "Return " + (ret == null ? "" : ret.credit_note_number));
        }
    }
}
