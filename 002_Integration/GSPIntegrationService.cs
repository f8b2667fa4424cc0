using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of the GST Suvidha Provider (TaxPro) through which the returns (GSTR1, 2A, 2B, 3B,
    /// 4), e-invoices and e-way bills reach the government portals. The provider's address is the
    /// setting "gsp_url" (BaseUrl); the ASP account it knows this product by is "gsp_asp_id" and
    /// "gsp_asp_password". Every call goes out with them as query values, and the portal user's
    /// session token, when one is needed, as a header.
    /// </summary>
    public static partial class GSPIntegrationService
    {
        /// <summary>
        /// The return a filing log row is for (gstr_filing.filing_type).
        /// </summary>
        public enum GSTRFilingType
        {
            GSTR1 = 1,
            GSTR3B = 3,
            GSTR4 = 4
        }

        /// <summary>
        /// Result of one document sent to the e-invoice or e-way bill portal: which bill it was,
        /// what the portal made of it, and the usage line it costs.
        /// </summary>
        public class EWayResponse
        {
            public string bill_id;
            public string bill_no;
            public string doc_no;
            public string doc_date;
            public bool Success;
            public int status;
            public string message;
            public string response;
            public string request_id;
            public double rate;
            public string AckNo;
            public string AckDt;
            public string Irn;
            public string SignedInvoice;
            public string SignedQRCode;
            public string eway_bill_no;
            public string EwbDt;
            public string EwbValidTill;
            public string eway_mail_message;
            public string eway_mail_pdfPath;
        }

        /// <summary>
        /// A taxpayer found by GSTIN, in the shape a party master is filled from.
        /// </summary>
        public class SearchTaxPayerResponse
        {
            public string gstin;
            public string company_name;
            public string contact_person;
            public string pan;
            public string address;
            public string city;
            public string pincode;
            public string state_code;
            public string state_id;
            public string reg_date;
            public string status;
        }

        /// <summary>
        /// Totals of an uploaded summary return, kept per GSTIN and month.
        /// </summary>
        public class GSTRReturnFileFigure
        {
            public string gstn;
            public string from_date;
            public string to_date;
            public double output_taxable_register;
            public double output_taxable_zero_rate;
            public double output_taxable_nil;
            public double output_igst;
            public double output_cgst;
            public double output_sgst;
            public double output_cess;
            public double input_import_goods_taxable;
            public double input_import_goods_igst;
            public double input_import_service_taxable;
            public double input_import_service_igst;
            public double input_rev_taxable;
            public double input_rev_igst;
            public double input_rev_cgst;
            public double input_rev_sgst;
            public double input_rev_cess;
            public double other_input_taxable;
            public double other_input_igst;
            public double other_input_cgst;
            public double other_input_sgst;
            public double other_input_cess;
        }

        /// <summary>
        /// The unit quantity codes (UQC) the GST portal accepts, with their descriptions. With
        /// with_default the company's own "Default" unit comes first.
        /// </summary>
        public static Dictionary<string, string> GetDefaultItemUnits(bool with_default)
        {
            Dictionary<string, string> units = new Dictionary<string, string>();
            if (with_default)
                units.Add("Default", "Default");
            string[] uqc = {
                "BAG", "BAGS", "BAL", "BALE", "BDL", "BUNDLES", "BKL", "BUCKLES", "BOU", "BILLION OF UNITS",
                "BOX", "BOX", "BTL", "BOTTLES", "BUN", "BUNCHES", "CAN", "CANS", "CBM", "CUBIC METERS",
                "CCM", "CUBIC CENTIMETERS", "CMS", "CENTIMETERS", "CTN", "CARTONS", "DOZ", "DOZENS", "DRM", "DRUMS",
                "GGK", "GREAT GROSS", "GMS", "GRAMMES", "GRS", "GROSS", "GYD", "GROSS YARDS", "KGS", "KILOGRAMS",
                "KLR", "KILOLITRE", "KME", "KILOMETRE", "LTR", "LITRES", "MLT", "MILILITRE", "MTR", "METERS",
                "MTS", "METRIC TON", "NOS", "NUMBERS", "OTH", "OTHERS", "PAC", "PACKS", "PCS", "PIECES",
                "PRS", "PAIRS", "QTL", "QUINTAL", "ROL", "ROLLS", "SET", "SETS", "SQF", "SQUARE FEET",
                "SQM", "SQUARE METERS", "SQY", "SQUARE YARDS", "TBS", "TABLETS", "TGM", "TEN GROSS", "THD", "THOUSANDS",
                "TON", "TONNES", "TUB", "TUBES", "UGS", "US GALLONS", "UNT", "UNITS", "YDS", "YARDS" };
            for (int i = 0; i + 1 < uqc.Length; i += 2)
                units[uqc[i]] = uqc[i + 1];
            return units;
        }

        /// <summary>
        /// The UQC for a unit name as a company names it: the code itself, a code before a '-'
        /// ("KGS-KILOGRAMS"), or a description; anything else is "OTH".
        /// </summary>
        internal static string ToUQC(string unit_name)
        {
            string unit = (unit_name ?? "").Trim().ToUpper();
            if (unit.Contains("-"))
                unit = unit.Substring(0, unit.IndexOf('-')).Trim();
            Dictionary<string, string> units = GetDefaultItemUnits(false);
            if (units.ContainsKey(unit))
                return unit;
            foreach (KeyValuePair<string, string> pair in units)
            {
                if (pair.Value == unit)
                    return pair.Key;
            }
            return "OTH";
        }

        #region Provider calls

        /// <summary>
        /// The provider's address (setting "gsp_url"); a test can point it at a local stand-in.
        /// </summary>
        public static string BaseUrl = IntegrationBaseURL.Setting("gsp_url", "http://127.0.0.1:8091").TrimEnd('/');

        /// <summary>
        /// One call to the provider. Returns the reply text, or null with the reason in error when
        /// the call did not get through (no connection, or an HTTP error without a body).
        /// </summary>
        internal static string Send(Method method, string path, Dictionary<string, string> query, Dictionary<string, string> headers, string body, out string error)
        {
            error = string.Empty;
            try
            {
                RestClient client = new RestClient(BaseUrl);
                RestRequest request = new RestRequest(path, method);
                request.Timeout = 120000;
                request.AddQueryParameter("aspid", IntegrationBaseURL.Setting("gsp_asp_id", ""));
                request.AddQueryParameter("password", IntegrationBaseURL.Setting("gsp_asp_password", ""));
                if (query != null)
                {
                    foreach (KeyValuePair<string, string> q in query)
                        request.AddQueryParameter(q.Key, q.Value ?? "");
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                        request.AddHeader(h.Key, h.Value ?? "");
                }
                if (body != null)
                    request.AddParameter("application/json", body, ParameterType.RequestBody);

                IRestResponse response = client.Execute(request);
                if (response.ResponseStatus != ResponseStatus.Completed)
                {
                    error = "TaxPro: no response from " + path + ": " + response.ErrorMessage;
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), response.ErrorException, error, "TaxPro");
                    return null;
                }
                if (string.IsNullOrWhiteSpace(response.Content) && (int)response.StatusCode >= 400)
                {
                    error = "TaxPro: " + path + " answered " + (int)response.StatusCode + " " + response.StatusDescription;
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), null, error, "TaxPro");
                    return null;
                }
                return response.Content;
            }
            catch (Exception ex)
            {
                error = "TaxPro: " + path + ": " + ex.Message;
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, error, "TaxPro");
                return null;
            }
        }

        /// <summary>
        /// A reply of the return and taxpayer services: {"status_cd":"1", ...} for success,
        /// {"status_cd":"0","error":{"error_cd":..,"message":..}} for a refusal. Returns the parsed
        /// reply, or null with the reason in error.
        /// </summary>
        internal static JObject ParseReturnReply(string reply, string error, string what, out string message)
        {
            message = error;
            if (reply == null)
                return null;
            JObject obj = ParseObject(reply);
            if (obj == null)
            {
                message = "TaxPro " + what + ": unable to read the response: " + reply;
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, message, "TaxPro");
                return null;
            }
            if (IntegrationConvert.ToString(obj["status_cd"]) != "1")
            {
                JToken err = obj["error"];
                string errorText = err == null ? "" : (err.Type == JTokenType.Object ? IntegrationConvert.ToString(err["message"]) + " (" + IntegrationConvert.ToString(err["error_cd"]) + ")" : err.ToString());
                message = "TaxPro " + what + ": " + (string.IsNullOrWhiteSpace(errorText) ? reply : errorText);
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, message, "TaxPro");
                return null;
            }
            message = string.Empty;
            return obj;
        }

        /// <summary>
        /// A document as the request body: its fields by name, the ones not given left out.
        /// </summary>
        internal static string ToRequestJson(object document)
        {
            return JsonConvert.SerializeObject(document, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        internal static JObject ParseObject(string text)
        {
            try
            {
                return JObject.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Return period of a date as the portal writes it: month then year, "032024".
        /// </summary>
        internal static string ReturnPeriod(string date)
        {
            DateTime dt = IntegrationConvert.ToDateTimeFromString(date);
            return dt.Month.ToString("D2") + dt.Year.ToString();
        }

        /// <summary>
        /// Headers of a taxpayer session: the portal user, the session token and the GSTIN.
        /// </summary>
        internal static Dictionary<string, string> SessionHeaders(string gstin, string token, string gstn_user_name)
        {
            return new Dictionary<string, string>
            {
                { "gstin", gstin },
                { "username", gstn_user_name },
                { "auth-token", token },
                { "requestid", Guid.NewGuid().ToString("N") }
            };
        }

        #endregion

        public static partial class TaxPro
        {
            /// <summary>
            /// Looks a GSTIN up in the portal's taxpayer register. JsonDataTableExtn carries the
            /// result as SearchTaxPayerResponse, JsonDataTable the portal's own answer.
            /// </summary>
            public static IntegrationRetObject SearchTaxPayer(string gst_no)
            {
                if (string.IsNullOrWhiteSpace(gst_no) || gst_no.Trim().Length != 15)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid GSTIN: " + gst_no);
                gst_no = gst_no.Trim().ToUpper();

                string error;
                string reply = Send(Method.GET, "/commonapi/v1.1/search", new Dictionary<string, string> { { "action", "TP" }, { "gstin", gst_no } }, null, null, out error);
                string message;
                JObject obj = ParseReturnReply(reply, error, "Search Taxpayer", out message);
                if (obj == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);

                JToken data = obj["data"] ?? obj;
                JToken addr = data.SelectToken("pradr.addr");
                SearchTaxPayerResponse resp = new SearchTaxPayerResponse();
                resp.gstin = IntegrationConvert.ToString(data["gstin"]);
                resp.company_name = IntegrationConvert.ToString(data["tradeNam"]);
                resp.contact_person = IntegrationConvert.ToString(data["lgnm"]);
                if (string.IsNullOrWhiteSpace(resp.company_name))
                    resp.company_name = resp.contact_person;
                // The PAN is characters 3 to 12 of the GSTIN, and the first two are the state code.
                resp.pan = gst_no.Substring(2, 10);
                resp.state_code = gst_no.Substring(0, 2);
                resp.status = IntegrationConvert.ToString(data["sts"]);
                resp.reg_date = IntegrationConvert.ToDateTimeString(IntegrationConvert.ToDateTimeFrom_DDMMYYYY(IntegrationConvert.ToString(data["rgdt"])));
                if (addr != null)
                {
                    List<string> parts = new List<string>();
                    foreach (string key in new[] { "bno", "bnm", "flno", "st", "loc" })
                    {
                        string part = IntegrationConvert.ToString(addr[key]).Trim();
                        if (part != "")
                            parts.Add(part);
                    }
                    resp.address = string.Join(", ", parts);
                    resp.city = IntegrationConvert.ToString(addr["city"]);
                    if (string.IsNullOrWhiteSpace(resp.city))
                        resp.city = IntegrationConvert.ToString(addr["dst"]);
                    resp.pincode = IntegrationConvert.ToString(addr["pncd"]);
                }

                IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                ret.JsonDataTable = data.ToString(Formatting.None);
                ret.JsonDataTableExtn = IntegrationConvert.ClassToJson(resp);
                return ret;
            }

            /// <summary>
            /// Asks the portal to send the taxpayer's user an OTP for a return session.
            /// </summary>
            internal static IntegrationRetObject RequestOTP(string gstin, string gstn_user_name)
            {
                if (string.IsNullOrWhiteSpace(gstn_user_name))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "GST portal user name is blank for " + gstin);

                string error;
                string reply = Send(Method.GET, "/taxpayerapi/v1.0/authenticate",
                    new Dictionary<string, string> { { "action", "OTPREQUEST" }, { "gstin", gstin }, { "username", gstn_user_name } }, null, null, out error);
                string message;
                if (ParseReturnReply(reply, error, "OTP Request", out message) == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, "OTP sent to the mobile registered on the GST portal for " + gstn_user_name);
            }

            /// <summary>
            /// Opens a return session with the OTP the user received. On success Message is the
            /// session token.
            /// </summary>
            public static IntegrationRetObject GetToken(string gstin, string otp, string gstn_user_name)
            {
                if (string.IsNullOrWhiteSpace(otp))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "OTP is required to open a GST portal session");
                if (string.IsNullOrWhiteSpace(gstn_user_name))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "GST portal user name is blank for " + gstin);

                string error;
                string reply = Send(Method.GET, "/taxpayerapi/v1.0/authenticate",
                    new Dictionary<string, string> { { "action", "AUTHTOKEN" }, { "gstin", gstin }, { "username", gstn_user_name }, { "otp", otp } }, null, null, out error);
                string message;
                JObject obj = ParseReturnReply(reply, error, "Auth Token", out message);
                if (obj == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                string token = IntegrationConvert.ToString(obj["auth_token"]);
                if (string.IsNullOrWhiteSpace(token))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "TaxPro Auth Token: no token in the response: " + reply);
                return new IntegrationRetObject(IntegrationReturnCode.Ok, token);
            }

            /// <summary>
            /// Saves a return's JSON on the portal for the period, then asks once how the portal
            /// took it. JsonDataTable carries the reference id of the save.
            /// </summary>
            internal static IntegrationRetObject SaveReturn(string rtn, string gstin, string token, string ret_period, string gstn_user_name, string json)
            {
                if (string.IsNullOrWhiteSpace(json))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "No " + rtn.ToUpper() + " data to upload");

                string path = "/taxpayerapi/v2.0/returns/" + rtn;
                string error;
                string reply = Send(Method.PUT, path, new Dictionary<string, string> { { "action", "RETSAVE" }, { "gstin", gstin }, { "ret_period", ret_period } },
                    SessionHeaders(gstin, token, gstn_user_name), json, out error);
                string message;
                JObject obj = ParseReturnReply(reply, error, rtn.ToUpper() + " Save", out message);
                if (obj == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);

                string reference_id = IntegrationConvert.ToString(obj.SelectToken("data.reference_id"));
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), rtn + " " + gstin + " " + ret_period + " saved, reference_id: " + reference_id, "TaxPro");
                IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, rtn.ToUpper() + " uploaded, reference id " + reference_id);
                ret.JsonDataTable = reference_id;
                if (string.IsNullOrWhiteSpace(reference_id))
                    return ret;

                // The portal processes a save later; its status tells whether it took every
                // record (P), took some and refused others (PE), refused the file (ER) or is still
                // at it (IP).
                reply = Send(Method.GET, "/taxpayerapi/v1.0/returns", new Dictionary<string, string> { { "action", "RETSTATUS" }, { "gstin", gstin }, { "ret_period", ret_period }, { "ref_id", reference_id } },
                    SessionHeaders(gstin, token, gstn_user_name), null, out error);
                obj = ParseReturnReply(reply, error, rtn.ToUpper() + " Status", out message);
                if (obj == null)
                    return ret;
                string status = IntegrationConvert.ToString(obj.SelectToken("data.status_cd"));
                JToken report = obj.SelectToken("data.error_report");
                ret.JsonDataTableExtn = report == null ? "" : report.ToString(Formatting.None);
                if (status == "ER" || status == "PE")
                {
                    ret.ReturnCode = IntegrationReturnCode.Error;
                    ret.Message = rtn.ToUpper() + (status == "ER" ? " refused by the portal" : " processed with errors") + ", reference id " + reference_id
                        + (report == null ? "" : ": " + report.ToString(Formatting.None));
                }
                else if (status == "IP")
                {
                    ret.Message = rtn.ToUpper() + " uploaded and in process at the portal, reference id " + reference_id;
                }
                return ret;
            }

            /// <summary>
            /// Files a saved return with the EVC OTP: reads the portal's summary of what was saved
            /// and files it. Message carries the acknowledgement (ARN).
            /// </summary>
            internal static IntegrationRetObject FileReturn(string rtn, string gstin, string token, string ret_period, string otp, string gstn_user_name)
            {
                string error, message;
                Dictionary<string, string> headers = SessionHeaders(gstin, token, gstn_user_name);
                string reply = Send(Method.GET, "/taxpayerapi/v2.0/returns/" + rtn, new Dictionary<string, string> { { "action", "RETSUM" }, { "gstin", gstin }, { "ret_period", ret_period } },
                    headers, null, out error);
                JObject obj = ParseReturnReply(reply, error, rtn.ToUpper() + " Summary", out message);
                if (obj == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                JToken summary = obj["data"];
                if (summary == null || !summary.HasValues)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Nothing saved on the portal for " + rtn.ToUpper() + " " + ret_period);

                reply = Send(Method.POST, "/taxpayerapi/v2.0/returns/" + rtn, new Dictionary<string, string> { { "action", "RETFILE" }, { "gstin", gstin }, { "ret_period", ret_period }, { "pan", gstin.Substring(2, 10) }, { "otp", otp } },
                    headers, summary.ToString(Formatting.None), out error);
                obj = ParseReturnReply(reply, error, rtn.ToUpper() + " File", out message);
                if (obj == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                string ack = IntegrationConvert.ToString(obj.SelectToken("data.ack_num"));
                IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, rtn.ToUpper() + " filed for " + ret_period + ", ARN " + ack);
                ret.JsonDataTable = ack;
                return ret;
            }
        }
    }
}
