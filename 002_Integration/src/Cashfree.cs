/*
 * Wraps a payout REST service. Each public method first calls GetToken for a fresh bearer token,
 * builds a JSON body with a dynamic JObject, and sends it through postData. postData picks the
 * URL, HTTP method and headers from url_type. The reply is then parsed and mapped to an
 * IntegrationRetObject in three steps: a blank reply is an Error, an unparsable reply is logged
 * and is an Error, and a status other than SUCCESS is logged and returns the service's message. No
 * state is kept between calls, so every operation costs two HTTP round trips.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using System.Runtime.Serialization;
using SmartAssembly.Attributes.Integration;
using System.Reflection;

namespace Integration
{
    public static class CashFree
    {
        #region Enum
        [DoNotObfuscate]
        [DoNotObfuscateType]
        public enum TransferMode
        {
            banktransfer,
            upi,
            paytm,
            amazonpay,
            card
        }
        /// <summary>
        /// Selects both the endpoint in GetURL and the method and headers in postData. A new member
        /// needs a case in both places: without one, GetURL returns "" and postData sets no header
        /// for it.
        /// </summary>
        enum url_type
        {
            GetToken,
            GetBalance,
            Withdrawl,
            AddBeneficiery,
            GetBeneficieryID,
            Transfer
        }
        /// <summary>
        /// Joins the chosen base URL with a fixed path. Any value without a case falls through to
        /// "".
        /// </summary>
        private static string GetURL(url_type urltype, bool production)
        {
            string baseurl = production ? IntegrationBaseURL.CashfreeProduction : IntegrationBaseURL.CashfreeTest;

            switch (urltype)
            {
                case url_type.GetToken:
                    return baseurl + "/payout/v1/authorize";
                case url_type.GetBalance:
                    return baseurl + "/payout/v1/getBalance";
                case url_type.Withdrawl:
                    return baseurl + "/payout/v1/selfWithdrawal";
                case url_type.AddBeneficiery:
                    return baseurl + "/payout/v1/addBeneficiary";
                case url_type.GetBeneficieryID:
                    return baseurl + "/payout/v1/getBeneId";
                case url_type.Transfer:
                    return baseurl + "/payout/v1/requestTransfer";
            }
            return "";
        }
        #endregion
        #region Member Classes
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string client_secret;
            [DataMember]
            public string client_id;
        }
        [DataContract]
        public class TransferInfo
        {
            [DataMember]
            public string bankAccount;
            [DataMember]
            public string ifsc;
            [DataMember]
            public string beneId;
            [DataMember]
            public double amount;
            [DataMember]
            public string transferId;
            [DataMember]
            public TransferMode transferMode;
            [DataMember]
            public string remarks;
        }
        [DataContract]
        public class AddBeneficieryInfo
        {
            [DataMember]
            public string beneId;
            [DataMember]
            public string name;
            [DataMember]
            public string email;
            [DataMember]
            public string phone;
            [DataMember]
            public string bankAccount;
            [DataMember]
            public string ifsc;
            [DataMember]
            public string vpa;
            [DataMember]
            public string cardNo;
            [DataMember]
            public string address1;
            [DataMember]
            public string address2;
            [DataMember]
            public string city;
            [DataMember]
            public string state;
            [DataMember]
            public string pincode;
        }
        #endregion
        #region private Methods
        /// <summary>
        /// Returns the raw response text, or an empty string if anything in the request or response
        /// throws. setup is read only for GetToken; the other calls pass null and rely on token.
        /// </summary>
        private static string postData(url_type urltype, string dataString, string token, IntegrationSetup setup = null)
        {
            // Passes true, so every request goes to the production base URL.
            string uri = GetURL(urltype, true);
            // The payee lookup is a GET: its bank account and IFSC go in the query.
            if (urltype == url_type.GetBeneficieryID)
                uri += "?" + string.Join("&", JObject.Parse(dataString).Properties().Select(p => p.Name + "=" + Uri.EscapeDataString((string)p.Value ?? "")));
            // Stays empty until the response has been read in full. Every exception path therefore
            // returns "", which callers report as a blank response.
            String results = string.Empty;
            WebResponse myWebResponse = null;
            Stream dataStream = null;
            try
            {
                // This sets a process-wide ServicePointManager value, so it applies to every later
                // request in the process, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var webRequest = WebRequest.Create(uri);
                // Timeout is in milliseconds: 12000000 ms is 12000 seconds, which is 200 minutes.
                webRequest.Timeout = 12000000;
                webRequest.ContentType = "application/json";
                //add token
                if (urltype == url_type.GetToken)
                {
                    webRequest.Method = "POST";
                    webRequest.Headers.Add("X-Cf-Signature", "");
                    // A null setup throws here. The catch below turns that into an empty result,
                    // and GetToken then reports a blank response.
                    webRequest.Headers.Add("X-Client-Secret", setup.client_secret);
                    webRequest.Headers.Add("X-Client-Id", setup.client_id);
                }
                else if (urltype == url_type.GetBalance || urltype == url_type.GetBeneficieryID)
                {
                    webRequest.Method = "GET";
                    webRequest.Headers.Add("Authorization", token);
                }
                else if (urltype == url_type.Withdrawl || urltype == url_type.AddBeneficiery || urltype == url_type.Transfer)
                {
                    webRequest.Method = "POST";
                    webRequest.Headers.Add("Authorization", token);
                }
                // GET calls write no body (the payee lookup's data went in the query above).
                if (webRequest.Method != "GET")
                {
                    // The length in UTF-8 bytes, as the StreamWriter writes the text.
                    webRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(dataString);
                    // Disposing the writer closes the request stream, which has to happen before
                    // GetResponse is called.
                    using (var requestWriter = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        requestWriter.Write(dataString);
                    }
                }
                results = string.Empty;
                // A non-success HTTP status makes GetResponse throw a WebException. The catch then
                // leaves results empty, so the service's error body never reaches the caller.
                using (var responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                {
                    results = responseReader.ReadToEnd();
                }
                return results;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (dataStream != null)
                    dataStream.Close();
                if (myWebResponse != null)
                    myWebResponse.Close();
            }
            return results;
        }
        #endregion
        #region INTG
        /// <summary>
        /// Calls the authorize endpoint with an empty JSON body. It returns Ok with the bearer token
        /// (the Authorization header of the calls after it) as its data when status is SUCCESS.
        /// </summary>
        static IntegrationRetObject GetToken(IntegrationSetup setup)
        {
            // An empty JObject serializes to "{}", the body the authorize call sends.
            dynamic data = new JObject();
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.GetToken, str, "", setup);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Token Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            // The comparison is case-sensitive. A reply with no status field gives null, which
            // also takes this error branch.
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Token Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            IntegrationRetObject token = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // JsonDataTable here holds the header value, not table data. For example, a token
            // "abc" becomes "Bearer abc", which postData sends unchanged as Authorization.
            token.JsonDataTable = "Bearer " + (string)jsonResult.data.token;
            return token;
        }
        /// <summary>
        /// GetBalance is a GET, so the "{}" built from data is never written. postData sends no
        /// body for this call.
        /// </summary>
        public static IntegrationRetObject GetBalance(IntegrationSetup setup)
        {
            dynamic data = new JObject();
            IntegrationRetObject getTokenResult = GetToken(setup);
            if (getTokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return getTokenResult;
            string token = getTokenResult.JsonDataTable;
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.GetBalance, str, token, null);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Balance Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Balance Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            getTokenResult = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // The reply's data.balance is passed through as the result. On failure the method
            // returns before reaching this line.
            getTokenResult.JsonDataTable = jsonResult.data.balance;
            return getTokenResult;
        }
        /// <summary>
        /// Returns Ok with no data on success; the caller's withdrawalId is the only handle on the
        /// request.
        /// </summary>
        public static IntegrationRetObject SelfWithdrawl(string withdrawalId, double amount, string remarks, IntegrationSetup setup)
        {
            IntegrationRetObject getTokenResult = GetToken(setup);
            if (getTokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return getTokenResult;
            string token = getTokenResult.JsonDataTable;
            dynamic data = new JObject();
            data.withdrawalId = withdrawalId;
            // A double is written as a JSON number, so 100 goes out as 100.0 and 150.5 as 150.5.
            data.amount = amount;
            // remarks goes through LeftString with a limit of 70 here. Transfer sends its remarks
            // unchanged.
            data.remarks = IntegrationConvert.LeftString(remarks, 70);
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.Withdrawl, str, token, null);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Withdrawl Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Withdrawl Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            getTokenResult = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            return getTokenResult;
        }
        /// <summary>
        /// Returns Ok with no data on success. GetBeneficieryID can then look up the beneId by bank
        /// account and IFSC.
        /// </summary>
        public static IntegrationRetObject AddBeneficiery(AddBeneficieryInfo info, IntegrationSetup setup)
        {
            IntegrationRetObject getTokenResult = GetToken(setup);
            if (getTokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return getTokenResult;
            string token = getTokenResult.JsonDataTable;
            dynamic data = new JObject();
            data.beneId = info.beneId;
            data.name = info.name;
            data.email = info.email;
            data.phone = info.phone;
            data.bankAccount = info.bankAccount;
            data.ifsc = info.ifsc;
            data.vpa = info.vpa;
            data.cardNo = info.cardNo;
            data.address1 = info.address1;
            data.address2 = info.address2;
            data.city = info.city;
            data.state = info.state;
            data.pincode = info.pincode;
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.AddBeneficiery, str, token, null);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Add Beneficiery");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Add Beneficiery Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Add Beneficiery Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            getTokenResult = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            return getTokenResult;
        }
        /// <summary>
        /// data is built as a JSON object only so postData can turn its properties into the query
        /// string. For example, bankAccount "123" with a null ifsc becomes
        /// "?bankAccount=123&amp;ifsc=", because a null value is written as empty.
        /// </summary>
        public static IntegrationRetObject GetBeneficieryID(string bankAccount, string ifsc, IntegrationSetup setup)
        {
            IntegrationRetObject getTokenResult = GetToken(setup);
            if (getTokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return getTokenResult;
            string token = getTokenResult.JsonDataTable;
            dynamic data = new JObject();
            data.bankAccount = bankAccount;
            data.ifsc = ifsc;
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.GetBeneficieryID, str, token, null);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Beneficiery ID Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Beneficiery ID Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            getTokenResult = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // The beneId from the reply's data becomes the result, ready to pass into
            // TransferInfo.beneId.
            getTokenResult.JsonDataTable = jsonResult.data.beneId;
            return getTokenResult;
        }
        /// <summary>
        /// Sends bankAccount, ifsc and beneId together as given. It does no check of which are set
        /// before the request.
        /// </summary>
        public static IntegrationRetObject Transfer(TransferInfo info, IntegrationSetup setup)
        {
            IntegrationRetObject getTokenResult = GetToken(setup);
            if (getTokenResult.ReturnCode != IntegrationReturnCode.Ok)
                return getTokenResult;
            string token = getTokenResult.JsonDataTable;
            dynamic data = new JObject();
            data.bankAccount = info.bankAccount;
            data.ifsc = info.ifsc;
            data.beneId = info.beneId;
            data.amount = info.amount;
            data.transferId = info.transferId;
            // The enum is sent by member name, not number: TransferMode.card goes out as "card",
            // not 4.
            data.transferMode = info.transferMode.ToString();
            data.remarks = info.remarks;
            string str = data.ToString(Formatting.None);
            var result = postData(url_type.Transfer, str, token, null);
            if (string.IsNullOrWhiteSpace(result))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");
            dynamic jsonResult = IntegrationConvert.JsonToDynamicObject(result);
            if (jsonResult == null)
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Transfer Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + result);
            }
            if (jsonResult.status != "SUCCESS")
            {
                ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Transfer Failure : " + result, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + jsonResult.message);
            }
            getTokenResult = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // data is turned back into a JSON string (it is a parsed JSON object, which the data
            // contract serializer of ClassToJson does not write), so callers can read any field the
            // service returns without new code here.
            getTokenResult.JsonDataTable = JsonConvert.SerializeObject(jsonResult.data);
            // On success the caller gets the whole data object as JSON text in JsonDataTable.
            return getTokenResult;
        }
        #endregion
    }
}
