/*
 * Posts ready-made JSON text to an SBI endpoint picked by urltype, and defines data contracts for
 * a payment request and its response. postData parses the reply into a dynamic object. It reports
 * Ok only when that object carries access_token, which it returns in JsonDataTable. Nothing here
 * serializes PaymentTransactionRequest, so callers pass postData the text themselves.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using RestSharp;



namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class SBI
        {
            public enum urltype { Payment, OTP }
            /// <summary>
            /// Set once when the class is first used, from the sbi_url setting with a built-in
            /// default; as a plain static field it can be reassigned at run time.
            /// </summary>
            public static string BaseURL = IntegrationBaseURL.Setting("sbi_url", "https://apihub.yonobussiness.sbi/apisandbox/apis/");
            /// <summary>
            /// Failures come back as Error results rather than exceptions, except one thrown by
            /// GetURL, which runs before the try.
            /// </summary>
            static IntegrationRetObject postData(string dataString, urltype ApiName)
            {
                string url = GetURL(ApiName);
                try
                {
                    var client = new RestClient(url);
                    // RestSharp reads -1 as no time limit, so the call waits as long as the server
                    // takes.
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Accept", "application/json");
                    request.AddHeader("content-type", "application/json");
                    // The text goes out unchanged as the body, so it must already be valid JSON.
                    request.AddParameter("application/json", dataString, ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                    var PrimaryKey = IntegrationConvert.JsonToDynamicObject(response.Content);
                    // A null parse result is reported with the raw reply in the message, so the
                    // unreadable content stays visible.
                    if (PrimaryKey == null)
                    {
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + response.Content);
                    }
                    // Success rests only on access_token in the parsed body, not on the HTTP
                    // status; without it, the errors member becomes the message text.
                    if (PrimaryKey.access_token == null)
                    {
                        //check for Errors
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + PrimaryKey.errors);
                    }
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "")
                    {
                        JsonDataTable = PrimaryKey.access_token,
                    };
                }
                catch (Exception e)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, e.Message);
                }
            }
            /// <summary>
            /// Newtonsoft honours these attributes and uses each field name exactly as written, so
            /// renaming a field such as aPI_Req_RefNo changes its JSON key.
            /// </summary>
            [DataContract]
            public class PaymentTransactionRequest
            {
                [DataMember]
                public String aggregator_id;
                [DataMember]
                public String payment_Type;
                [DataMember]
                public String debit_Account_Number;
                [DataMember]
                public String credit_Amount;
                [DataMember]
                public String remarks;
                [DataMember]
                public String req_Refno;
                [DataMember]
                public String aPI_Req_RefNo;
                [DataMember]
                public String OTP_Refno;
                [DataMember]
                public String corp_otp_refno;
                [DataMember]
                public String otp;
                [DataMember]
                public String corp_otp_mobile;
                [DataMember]
                public String creditMap;
                /// <summary>
                /// This is the only non-text member and serializes as JSON true or false; amounts
                /// such as credit_Amount travel as strings.
                /// </summary>
                [DataMember]
                public bool otp_enabled;
                [DataMember]
                public String payment_Date;
                [DataMember]
                public String schedule_status;
                [DataMember]
                public String instruction_priority;
                [DataMember]
                public String gstin;
                [DataMember]
                public String credit_Account_Number;
                [DataMember]
                public String IFSC;
                [DataMember]
                public String purpose_Code;
                [DataMember]
                public String other_Purpose_Code;
                [DataMember]
                public String mmid;
                [DataMember]
                public String beneficiary_Mobile;
                [DataMember]
                public String beneficiary_Name;
            }
            [DataContract]
            public class PaymentTransactionRequestResponse
            {
                [DataMember]
                public String req_resno;
                [DataMember]
                public String message;
                [DataMember]
                public double status_Code;
                [DataMember]
                public String status;
                [DataMember]
                public String data;
                [DataMember]
                public String api_res_refno;
                [DataMember]
                public String api_req_refno;
            }
        }
    }
}
