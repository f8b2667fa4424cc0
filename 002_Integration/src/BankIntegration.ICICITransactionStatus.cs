/*
 * Asks the bank for the status of payment transactions, one transaction at a time.
 * TransactionEnquiry builds a JSON request from the aggregator ID and the transaction's
 * identifiers and posts it to the TransactionInquiry operation. It then decrypts the reply and
 * reduces it to an IntegrationRetObject that carries the UTR number when the transaction
 * succeeded. Payment_TransactionStatus calls TransactionEnquiry for each request in list order and
 * collects the per-transaction outcomes into a JSON table. setAggregator runs at the start of each
 * enquiry, so each request's own aggregator applies to that request.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            public static IntegrationRetObject TransactionEnquiry(PaymentTransactionRequest info)
            {
                #region === Aggregator Details === 
                // This runs before the request body is built, because AggrID is written into that
                // body below.
                setAggregator(info.Agregator);
                #endregion

                #region === Local Variables ===
                string respCode = string.Empty;
                string respMsg = string.Empty;
                string utrno = string.Empty;
                #endregion

                #region === Request Message Data ===
                JObject objRequestData = new JObject();
                objRequestData["AGGRID"] = AggrID;
                objRequestData["CORPID"] = info.corp_id;
                objRequestData["USERID"] = info.user_id;
                objRequestData["URN"] = info.urn;
                // Hyphens are stripped, so a transaction_id of "ab-12-cd" is sent as "ab12cd".
                objRequestData["UNIQUEID"] = info.transaction_id.Replace("-", "");
                #endregion


                // The JSON is serialised without indentation, as one compact line.
                string js = objRequestData.ToString(Newtonsoft.Json.Formatting.None);
                #region === Post Data ===
                string retResponse = postData(js, "TransactionInquiry");
                #endregion

                // A failed post is reported through the response text, not an exception, and that
                // whole text, marker included, becomes the error message.
                if (retResponse.Contains("POSTERROR:")) return new IntegrationRetObject(IntegrationReturnCode.Error, retResponse);

                #region === Decrypt the Message ===
                try
                {
                    // Decryption and parsing share one try block, so a failure in either step
                    // returns Error with the exception message.
                    retResponse = DecryptUsingCertificate(retResponse, EncryptionMode.Other);

                    //Read Response Code & Message
                    var resp_code_objet = JsonConvert.DeserializeObject<dynamic>(retResponse);
                    respCode = resp_code_objet.RESPONSE;
                    respMsg = resp_code_objet.STATUS;
                    utrno = resp_code_objet.UTRNUMBER;
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "********ICICI " + ex.Message, "ICIC");
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                    
                }
                #endregion

                #region === Return Response ===
                // RESPONSE and STATUS must both equal "success", ignoring case. A missing field
                // counts as empty and fails, and the STATUS text becomes the error message.
                if ((respCode ?? string.Empty).ToUpper() == "Success".ToUpper() && (respMsg ?? string.Empty).ToUpper() == "Success".ToUpper())
                {
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "*****ICICI-Int : Transaction : Response Decrypted : " + retResponse, "ICIC");
                    // The UTR number is passed back in the Message field, not in a field of its
                    // own.
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, utrno);
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, respMsg);
                }
                #endregion
            }

            public static IntegrationRetObject Payment_TransactionStatus(List<PaymentTransactionRequest> lstInfo)
            {
                // Null or empty input returns Error without any request being posted.
                if (lstInfo == null || lstInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: lstInfo");
                }

                IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");
                List<PaymentTransactionStatusResponse> lstOut = new List<PaymentTransactionStatusResponse>();

                foreach (PaymentTransactionRequest info in lstInfo)
                {
                    IntegrationRetObject ret_temp = TransactionEnquiry(info);

                    PaymentTransactionStatusResponse temp = new PaymentTransactionStatusResponse();
                    temp.ReturnCode = ret_temp.ReturnCode;
                    temp.transaction_id = info.transaction_id;

                    if (ret_temp.ReturnCode == IntegrationReturnCode.Ok)
                    {
                        temp.error_message = "Success";
                        // On success, TransactionEnquiry puts the UTR number in Message, so it is
                        // copied from there.
                        temp.utr_no = ret_temp.Message;
                    }
                    else
                    {
                        temp.error_message = ret_temp.Message;
                    }


                    lstOut.Add(temp);
                }

                // The batch reports Ok once the loop finishes, even when individual enquiries
                // failed. Per-transaction results appear only in JsonDataTable.
                ret.JsonDataTable = IntegrationConvert.ClassToJson(lstOut);
                ret.Message = "";
                ret.ReturnCode = IntegrationReturnCode.Ok;

                return ret;
            }
        }

    }


}
