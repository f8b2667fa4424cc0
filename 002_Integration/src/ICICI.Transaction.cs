/*
 * Sends one payment instruction through ICICI and maps the outcome to an IntegrationRetObject.
 * Transaction fills a JSON object from the request and picks the method name and transaction type.
 * It hands the object to postData, decrypts the reply with DecryptUsingCertificate and reads
 * RESPONSE, MESSAGE and UTRNUMBER. setAggregator is called before AggrID and AggrName are read.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Web;
using System.Xml.Serialization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

using System.Net.Http.Headers;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            #region Payment Transaction
            public static IntegrationRetObject Transaction(PaymentTransactionRequest info)
            {
                setAggregator(info.Agregator);
                var resID = string.Empty;
                var desrc = string.Empty;
                // Later branches overwrite this, so when both OTP and token are present the method
                // ends up as "tokentransaction".
                var TranMethod = "Transaction";

                dynamic Trandata = new Newtonsoft.Json.Linq.JObject();
                Trandata.CORPID = info.corp_id;
                Trandata.URN = info.urn;
                Trandata.AGGRID = AggrID;
                Trandata.AGGRNAME = AggrName;
                Trandata.USERID = info.user_id;
                Trandata.DEBITACC = info.debit_account;

                if (!string.IsNullOrWhiteSpace(info.bank_otp))
                {
                    Trandata.OTP = info.bank_otp;
                    TranMethod = "TransactionOTP";
                    Trandata.CUSTOMERINDUCED = "Y";
                }
                Trandata.CREDITACC = info.credit_account;
                Trandata.PAYEENAME = info.payee_name;
                Trandata.IFSC = info.ifsc_code;
                // Hyphens are stripped, so "ab-12-cd" becomes "ab12cd". A null transaction_id
                // throws here, outside the try block.
                Trandata.UNIQUEID = info.transaction_id.Replace("-", "");
                // The literal text "null" counts as no token.
                if (!string.IsNullOrWhiteSpace(info.token) && info.token != "null")
                {
                    Trandata.BENE_EMAILID = "";
                    Trandata.ADDITIONALDETAILS = "";
                    Trandata.TOKEN = info.token;
                    Trandata.REMARKS = "CalveRia";
                    TranMethod = "tokentransaction";

                }
                Trandata.AMOUNT = info.amount.ToString();
                Trandata.CURRENCY = "INR";
                // IFSC codes starting with ICIC in any case are overwritten with a fixed code. The
                // change is made on info itself, so the caller sees it too. A null ifsc_code
                // throws here.
                if (info.ifsc_code.ToUpper().StartsWith("ICIC"))
                {
                    Trandata.TXNTYPE = "TPA";
                    info.ifsc_code = "ICIC0000011";
                    Trandata.IFSC = info.ifsc_code;
                }
                else if (!string.IsNullOrWhiteSpace(info.transfer_through))
                {
                    Trandata.TXNTYPE = info.transfer_through;
                }
                else
                {
                    // Exactly 200000 gives RGS, while 200000.01 gives RTG.
                    if (info.amount <= 200000)
                        Trandata.TXNTYPE = "RGS";
                    else
                        Trandata.TXNTYPE = "RTG";
                }
                string TransactionResponse = string.Empty;
                TransactionResponse = postData(Trandata.ToString(Newtonsoft.Json.Formatting.None), TranMethod);
                string jsonDataTable = "";

                // postData reports a failed post by putting "POSTERROR:" in the string it returns
                // rather than by throwing. That text is returned as the error without attempting
                // decryption.
                if (TransactionResponse.Contains("POSTERROR:"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, TransactionResponse);
                }

                try
                {
                    // Decryption or parsing failures are logged and their message returned as an
                    // Error result.
                    TransactionResponse = DecryptUsingCertificate(TransactionResponse, EncryptionMode.Other);

                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(TransactionResponse);
                    resID = json.RESPONSE;
                    desrc = json.MESSAGE;
                    jsonDataTable = json.UTRNUMBER;
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "********ICICI " + ex.Message, "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }

                // The null-safe, case-insensitive compare means "SUCCESS" or "success" both count.
                // The UTR number is attached only on this path.
                if ((resID ?? string.Empty).ToUpper() == ("Success").ToUpper())
                {
                    IntegrationRetObject ir = new IntegrationRetObject(IntegrationReturnCode.Ok, "Success");
                    ir.JsonDataTable = jsonDataTable;
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "*****ICICI-Int : Transaction : Response Decrypted : " + TransactionResponse, "ICIC");
                    return ir;
                }
                else
                {
                    // This returns the bank's MESSAGE text, which is null when the reply has no
                    // MESSAGE.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, desrc);
                }
            }
            #endregion
        }

    }
}
