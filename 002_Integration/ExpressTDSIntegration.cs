/*
 * Drives a TDS return filing service through its REST API: signing a company up by OTP, logging
 * in, and finding or creating the deductor, deductees, quarterly returns and deduction entries
 * there. Every API request goes through Call, which builds the address from the live or sandbox
 * base plus /api/v1 and adds the bearer token when one is given. Call hands back the reply's data,
 * or null with a reason. The public methods wrap that in an IntegrationRetObject, with the id or
 * token they obtained in Message or JsonDataTable. AddTransaction needs the ids that
 * GetDeductorID, GetReturnID and SaveDeductee return, and all of these need the token from Signup
 * or Login.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Client of ExpressTDS, the TDS return filing service of the ExpressGST family: sign-up and
    /// login, the deductor of the company's TAN, its deductees, the quarterly returns and the
    /// deduction entries posted into them. Replies are {"status":1,"data":...} on success and
    /// {"status":0,"errors":...} otherwise. The live address is the setting "express_tds_url",
    /// the sandbox one "express_tds_sandbox_url".
    /// </summary>
    public static class ExpressTDSIntegration
    {
        /// <summary>
        /// Chooses the base address in Call. Only GetReturnID lets the caller pick; every other
        /// request in this class goes to Live.
        /// </summary>
        public enum url_type
        {
            Live,
            Sandbox
        }

        /// <summary>
        /// GetReturnID sends the name with the Form_ prefix removed, so Form_26Q goes as 26Q.
        /// </summary>
        public enum TDSFormType
        {
            Form_24Q,
            Form_26Q
        }

        /// <summary>
        /// Both bases are read once, with any trailing slash cut off. Call appends /api/v1 to them,
        /// and PageOf appends /app to LiveURL.
        /// </summary>
        public static string LiveURL = IntegrationBaseURL.Setting("express_tds_url", "http://127.0.0.1:8092").TrimEnd('/');
        public static string SandboxURL = IntegrationBaseURL.Setting("express_tds_sandbox_url", "http://127.0.0.1:8092").TrimEnd('/');

        /// <summary>
        /// The ExpressTDS account of a company, kept as its integration setup.
        /// </summary>
        public class IntegrationSetup
        {
            public string mobile_no;
            public string email;
            public string full_name;
            public string password;
            /// <summary>
            /// Filled by Signup with the token from the signup reply.
            /// </summary>
            public string token;
            /// <summary>
            /// Signup sets this to true once the service has accepted the registration.
            /// </summary>
            public bool already_registered;
        }

        /// <summary>
        /// One deduction to post into a return. Amounts are in rupees and the rate in percent;
        /// the service takes amounts in paise and the rate in hundredths of a percent.
        /// </summary>
        public class TransactionInfo
        {
            public string deductor_id;
            public string deductee_id;
            public string return_id;
            /// <summary>
            /// Optional: the challan_id member is sent only when this is not blank.
            /// </summary>
            public string challan_id;
            public string nature_of_payment_id;
            /// <summary>
            /// A percent, for example 7.5; AddTransaction multiplies it by 100 and rounds, sending
            /// 750.
            /// </summary>
            public double tds_rate_b100;
            /// <summary>
            /// This and the other amtp amounts are held in rupees and go through Paise before they
            /// are sent.
            /// </summary>
            public double paid_amtp;
            public string payment_date;
            public string deduction_date;
            public double tds_amtp;
            public double surcharge_paid_amtp;
            public double education_cess_amtp;
            public string deduction_reason;
            public string lower_deduction_certificate_no;
        }

        /// <summary>
        /// Converts rupees to whole paise, rounding half away from zero: 1500.5 gives 150050, 0.125
        /// gives 13, and -0.125 gives -13.
        /// </summary>
        static long Paise(double rupees)
        {
            return (long)Math.Round(rupees * 100, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// One call; returns data of a successful reply, or null with the reason in message.
        /// </summary>
        static JToken Call(url_type where, Method method, string path, JObject body, string login_token, string what, out string message)
        {
            message = string.Empty;
            // The path may carry a query string and is appended as it stands, so callers escape
            // their own values.
            string url = (where == url_type.Sandbox ? SandboxURL : LiveURL) + "/api/v1" + path;
            try
            {
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), what + ": " + method + " " + url + (body == null ? "" : ", body: " + body.ToString(Formatting.None)), "ExpressTDS_");
                // A new client is made for the full address on every call, and the request itself
                // names no resource.
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(method);
                // 60 000 ms. A request that times out does not complete, so it is reported as a
                // blank response below.
                request.Timeout = 60000;
                if (!string.IsNullOrWhiteSpace(login_token))
                    request.AddHeader("Authorization", "Bearer " + login_token);
                if (body != null)
                    request.AddParameter("application/json", body.ToString(Formatting.None), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                // A transport failure and an empty body are both reported as a blank response,
                // with the library's error text when it has one.
                if (response.ResponseStatus != ResponseStatus.Completed || string.IsNullOrWhiteSpace(response.Content))
                {
                    message = "Blank Response from ExpressTDS " + what + (string.IsNullOrWhiteSpace(response.ErrorMessage) ? "" : ": " + response.ErrorMessage);
                    return null;
                }
                JObject reply;
                try
                {
                    reply = JObject.Parse(response.Content);
                }
                catch (JsonException)
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express TDS " + what + " Failure : " + response.Content, "ExpressTDS");
                    message = "unable to cast in response, Response is " + response.Content;
                    return null;
                }
                // The status is compared as text, so only a value that reads "1" counts as
                // success.
                if (IntegrationConvert.ToString(reply["status"]) != "1")
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Express TDS " + what + " Failure : " + response.Content, "ExpressTDS");
                    JToken errors = reply["errors"];
                    // The errors member is passed on as compact JSON; without it, the whole reply
                    // text becomes the message.
                    message = "Error: " + (errors == null ? response.Content : errors.ToString(Formatting.None));
                    return null;
                }
                // A success without data gives an empty object, so on success the result is never
                // null; null from Call always means failure.
                return reply["data"] ?? new JObject();
            }
            catch (Exception ex)
            {
                // Any exception thrown while logging, building or sending becomes null with its
                // message, so callers see failures only through message.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, "Express TDS " + what, "ExpressTDS");
                message = "Express TDS : Exception: " + what + " " + ex.Message;
                return null;
            }
        }

        public static IntegrationRetObject GetOTPForSignup(string mobile_no, string email)
        {
            string message;
            // The country code is fixed to +91 here and in the other sign-up and login requests.
            JToken data = Call(url_type.Live, Method.POST, "/auth/send-otp-signup", new JObject { { "country_code", "+91" }, { "mobile_no", mobile_no }, { "email", email } }, "", "Signup OTP", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            // This id is what Signup later expects as otp_verification_id.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ToString(data["otp_verification_id"]) };
        }

        /// <summary>
        /// Verifies the OTP, then registers the company. JsonDataTable carries the setup, with
        /// the login token, as JSON for the company's integration config.
        /// </summary>
        public static IntegrationRetObject Signup(IntegrationSetup info, string otp, string otp_verification_id, string organization_name)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: info");
            if (otp == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: otp");
            if (otp_verification_id == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: otp_verification_id");

            string message;
            // The OTP is checked against the id from GetOTPForSignup. The id that this check
            // returns, not the one passed in, is what the signup below sends.
            JToken data = Call(url_type.Live, Method.POST, "/auth/verify-otp",
                new JObject { { "country_code", "+91" }, { "mobile_no", info.mobile_no }, { "otp_verification_id", otp_verification_id }, { "otp", otp } }, "", "Verify OTP", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            string verification_token = IntegrationConvert.ToString(data["otp_verification_id"]);

            // The organization name is cut to 75 characters, the password is sent a second time as
            // its own confirmation, and the organization type is fixed to CORPORATE.
            JObject signup = new JObject
            {
                { "otp_verification_id", verification_token }, { "country_code", "+91" }, { "mobile_no", info.mobile_no }, { "email", info.email },
                { "full_name", info.full_name }, { "password", info.password }, { "password_confirmation", info.password },
                { "organization_name", IntegrationConvert.LeftString(organization_name ?? "", 75) }, { "organization_type", "CORPORATE" }
            };
            // If the signup is refused after the OTP check has passed, its reason is returned and
            // info is left unchanged.
            data = Call(url_type.Live, Method.POST, "/auth/signup", signup, "", "Signup", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);

            // info is changed in place, so the caller's own object also carries the token and the
            // registered flag, besides the JSON copy in JsonDataTable.
            info.token = IntegrationConvert.ToString(data["token"]);
            info.already_registered = true;
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ClassToJson(info) };
        }

        /// <summary>
        /// JsonDataTable carries the session token.
        /// </summary>
        public static IntegrationRetObject Login(string mobile_no, string password)
        {
            string message;
            JToken data = Call(url_type.Live, Method.POST, "/auth/login", new JObject { { "country_code", "+91" }, { "mobile_no", mobile_no }, { "password", password } }, "", "Login", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            // A success reply without a token is still treated as an error.
            string token = IntegrationConvert.ToString(data["token"]);
            if (string.IsNullOrWhiteSpace(token))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank token from ExpressTDS Login");
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = token };
        }

        /// <summary>
        /// The deductor the account holds for a TAN; Message carries its id.
        /// </summary>
        public static IntegrationRetObject GetDeductorID(string tan, string login_token)
        {
            if (string.IsNullOrWhiteSpace(tan))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "TAN of the company is blank");
            string message;
            // The query sends the TAN trimmed and upper-cased. The match below compares against
            // the trimmed TAN ignoring case, so the case of the input makes no difference.
            JToken data = Call(url_type.Live, Method.GET, "/deductors?tan=" + Uri.EscapeDataString(tan.Trim().ToUpper()), null, login_token, "Get Deductor", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            // data may be a list or a single object; a single object is wrapped so that both are
            // searched the same way, and the first match wins.
            foreach (JToken d in data.Type == JTokenType.Array ? data : new JArray(data))
            {
                if (string.Equals(IntegrationConvert.ToString(d["tan"]), tan.Trim(), StringComparison.OrdinalIgnoreCase))
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ToString(d["id"]));
            }
            // An empty list, or a list with no deductor of this TAN, is an error.
            return new IntegrationRetObject(IntegrationReturnCode.Error, "No deductor with TAN " + tan + " on ExpressTDS");
        }

        /// <summary>
        /// The page of the deductor's returns on ExpressTDS, for the user to open; Message and
        /// JsonDataTable carry its address.
        /// </summary>
        public static IntegrationRetObject GetReturnDetail(string deductor_id)
        {
            return PageOf(deductor_id, "returns");
        }

        /// <summary>
        /// The page of the deductor's challans (tax payments) on ExpressTDS.
        /// </summary>
        public static IntegrationRetObject GetPaymentDetail(string deductor_id)
        {
            return PageOf(deductor_id, "challans");
        }

        /// <summary>
        /// Builds the web page address under /app/deductors/{id}/ without making any request, so it
        /// does not check that the deductor exists.
        /// </summary>
        static IntegrationRetObject PageOf(string deductor_id, string page)
        {
            if (string.IsNullOrWhiteSpace(deductor_id))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Deductor id is blank");
            string url = LiveURL + "/app/deductors/" + Uri.EscapeDataString(deductor_id) + "/" + page;
            return new IntegrationRetObject(IntegrationReturnCode.Ok, url) { JsonDataTable = url };
        }

        /// <summary>
        /// The return of a deductor for a financial year (the year it starts in), quarter and
        /// form, made when the deductor has none yet; JsonDataTable carries its id.
        /// </summary>
        public static IntegrationRetObject GetReturnID(string deductor_id, int year, QuarterEnum quarter, TDSFormType form_type, string login_token, url_type where)
        {
            string form = form_type.ToString().Replace("Form_", "");
            // The financial year label is the start year, a hyphen and the next year's last two
            // digits: a year ending in 24 gets the suffix 25, and a year ending in 99 gets 00.
            string fy = year + "-" + ((year + 1) % 100).ToString("D2");
            // The quarter goes as Q followed by the enum's numeric value.
            string q = "Q" + (int)quarter;
            string message;
            string path = "/deductors/" + Uri.EscapeDataString(deductor_id ?? "") + "/returns";
            // The listing is filtered by the same values, and each entry is then checked again
            // field by field with an exact, case-sensitive comparison.
            JToken data = Call(where, Method.GET, path + "?financial_year=" + fy + "&quarter=" + q + "&form_type=" + form, null, login_token, "Get Return", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            foreach (JToken r in data.Type == JTokenType.Array ? data : new JArray(data))
            {
                if (IntegrationConvert.ToString(r["financial_year"]) == fy && IntegrationConvert.ToString(r["quarter"]) == q && IntegrationConvert.ToString(r["form_type"]) == form)
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ToString(r["id"]) };
            }
            // A return is created only when no listed return matches. Repeated calls for the same
            // year, quarter and form therefore reuse the first return, as long as the listing
            // shows it.
            data = Call(where, Method.POST, path, new JObject { { "financial_year", fy }, { "quarter", q }, { "form_type", form } }, login_token, "Create Return", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ToString(data["id"]) };
        }

        /// <summary>
        /// Adds the deductee, or updates the one already mapped (exp_tds_deductee_id); Message
        /// carries its id on ExpressTDS.
        /// </summary>
        public static IntegrationRetObject SaveDeductee(string ab_deductee_id, string exp_tds_deductee_id, string deductor_id, string deductee_name, string pan, string login_token, AbFirmType deductee_type)
        {
            // The PAN must have 10 characters after trimming, which also keeps the
            // fourth-character test within range. Either the firm type Company or a C in that
            // position makes the deductee COMPANY.
            if (string.IsNullOrWhiteSpace(pan) || pan.Trim().Length != 10)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid PAN of " + deductee_name + ": " + pan);
            // The fourth character of a PAN tells the holder's status; a company deductee is a
            // "company", every other status "other than company".
            JObject body = new JObject
            {
                { "name", deductee_name }, { "pan", pan.Trim().ToUpper() }, { "reference_id", ab_deductee_id },
                { "deductee_type", deductee_type == AbFirmType.Company || char.ToUpper(pan.Trim()[3]) == 'C' ? "COMPANY" : "NON_COMPANY" }
            };
            string path = "/deductors/" + Uri.EscapeDataString(deductor_id ?? "") + "/deductees";
            // A known service id turns the save into a PUT on that deductee. Without one, a new
            // deductee is posted, with reference_id set to the company's own id.
            bool update = !string.IsNullOrWhiteSpace(exp_tds_deductee_id);
            string message;
            JToken data = Call(url_type.Live, update ? Method.PUT : Method.POST, update ? path + "/" + Uri.EscapeDataString(exp_tds_deductee_id) : path, body, login_token, "Save Deductee", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            string id = IntegrationConvert.ToString(data["id"]);
            // When the reply has no id, the id already mapped is returned, so an update still
            // yields the id to store.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, string.IsNullOrWhiteSpace(id) ? exp_tds_deductee_id : id);
        }

        /// <summary>
        /// Posts one deduction into its return.
        /// </summary>
        public static IntegrationRetObject AddTransaction(TransactionInfo info, string login_token)
        {
            if (info == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: info");
            // Only the return and deductee ids are checked; a null deductor_id goes into the path
            // as an empty segment.
            if (string.IsNullOrWhiteSpace(info.return_id) || string.IsNullOrWhiteSpace(info.deductee_id))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Return and deductee are required");
            JObject body = new JObject
            {
                { "deductee_id", info.deductee_id }, { "nature_of_payment_id", info.nature_of_payment_id },
                { "payment_date", info.payment_date }, { "deduction_date", info.deduction_date },
                { "paid_amtp", Paise(info.paid_amtp) }, { "tds_amtp", Paise(info.tds_amtp) },
                { "surcharge_paid_amtp", Paise(info.surcharge_paid_amtp) }, { "education_cess_amtp", Paise(info.education_cess_amtp) },
                { "tds_rate_b100", (long)Math.Round(info.tds_rate_b100 * 100, MidpointRounding.AwayFromZero) },
                { "deduction_reason", info.deduction_reason ?? "" }, { "lower_deduction_certificate_no", info.lower_deduction_certificate_no ?? "" }
            };
            if (!string.IsNullOrWhiteSpace(info.challan_id))
                body["challan_id"] = info.challan_id;
            string message;
            // Posted under the deductor's return, as
            // /deductors/{deductor}/returns/{return}/transactions.
            JToken data = Call(url_type.Live, Method.POST, "/deductors/" + Uri.EscapeDataString(info.deductor_id ?? "") + "/returns/" + Uri.EscapeDataString(info.return_id) + "/transactions",
                body, login_token, "Add Transaction", out message);
            if (data == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, message);
            // JsonDataTable holds the id that the service gave the new entry.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = IntegrationConvert.ToString(data["id"]) };
        }
    }
}
