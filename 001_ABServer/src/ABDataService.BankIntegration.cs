/*
 * Provides the service's bank and tax-filing operations as thin wrappers. Most of them check their
 * input or the caller's extended context, hand the work to the bank integration, database or
 * filing helpers, and return the outcome as an ABServiceRetObject. Exceptions are mostly caught,
 * logged and returned as an Error result naming the method, rather than thrown to the caller. The
 * receipt push can forward the parsed receipt to a second service for certain customer relations.
 * The gateway status check posts an encrypted form request, splits the reply into name/value pairs
 * and decrypts the payload only when status is "0". Methods that call GetExtendedData stop there
 * when it returns null and return their preset error object.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Reflection;
using ABGeneral;
using System.Data;
using System.IO;
using System.Web;

namespace ABServer
{
    public partial class ABDataService : IABDataService 
    {
        #region HSBC
        /// <summary>
        /// Rejects a null info or setup with InvalidInput before logging. That check comes first,
        /// so the JSON serialisation in the log line never receives a null info. Otherwise it logs
        /// the input and returns the integration's result as converted by ReturnFromIntegration.
        /// </summary>
        public ABServiceRetObject HSBC_TransactionStatus(
            Integration.HSBC.RTGSStatusInput info,
            Integration.HSBC.Setup setup)
        {
            ABServiceRetObject retErr = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            if (setup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : setup");
            }

            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Calveria -> HSBC_TransactionStatus -> info: " + ABConvert.ClassToJson(info), "HSBC_");

            return FABDataService.ReturnFromIntegration(Integration.HSBC.TransactionStatus(setup, info));
        }

        /// <summary>
        /// Uses the same checks, logging and order as the status call above, applied to a statement
        /// request.
        /// </summary>
        public ABServiceRetObject HSBC_GetStatement(
            Integration.HSBC.GetBankStatementInput info,
            Integration.HSBC.Setup setup)
        {
            ABServiceRetObject retErr = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            if (setup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : setup");
            }

            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Calveria -> HSBC_GetStatement -> info: " + ABConvert.ClassToJson(info), "HSBC_");

            return FABDataService.ReturnFromIntegration(Integration.HSBC.GetBankStatement(setup, info));
        }

        /// <summary>
        /// Takes a pushed event whose eventParam holds the receipt payload. The other parameters
        /// are only logged, apart from custRelId, which decides whether the receipt is forwarded.
        /// Parsing is delegated, and the parsed result is returned unless forwarding is attempted
        /// and fails. In that case the call becomes Error with the forwarding service's message.
        /// Any exception is logged and returned as Error carrying its message.
        /// </summary>
        public ABServiceRetObject HSBC_PaymentReceipt(
            string srcSysId,
            string subscriptionId,
            string custRelId,
            string eventCat,
            string eventId,
            string eventParam)
        {
            try
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "srcSysId " + srcSysId + "  subscriptionId " + subscriptionId + "  custRelId " + custRelId + "  eventCat " + eventCat + "  eventId " + eventId + "  eventParam " + eventParam + "  ", "HSBCPay_");

                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "After header Validation", "HSBCPay_");

                ret = FABDataService.ReturnFromIntegration(Integration.HSBC.PaymentReceipt(eventParam));

                // Only the Error code stops here; any other code, OK or not, goes on to the
                // forwarding step.
                if (ret.ReturnCode == APIReturnCode.Error)
                {
                    return ret;
                }
                
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "After Parsing " + ret.JsonDataTable + Environment.NewLine + ret.JsonDataTableExtn, "HSBCPay_");

                string lanreria_service_url = "";
                dynamic jobj = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
                string statement_detail = "";

                // Only these two custRelId values get a forwarding URL. Any other value leaves the
                // URL empty, which skips the block below and returns the parsed result unchanged.
                if (custRelId == "PC000024527" || custRelId == "PC000043951")
                {
                    lanreria_service_url = Integration.IntegrationBaseURL.HSBCReceipts + "/FWDataService.svc/SaveBankReceiptFromHSBC";
                }

                if (!string.IsNullOrWhiteSpace(lanreria_service_url))
                { 
                    jobj.custRelId = custRelId;
                    // The receipt goes in as its own JSON, as it is, so a quote or backslash in a remitter name
                    // or narration stays escaped.
                    jobj.input = new Newtonsoft.Json.Linq.JRaw(ret.JsonDataTable);

                    // Serialises without indentation to a single object holding custRelId and,
                    // under input, the parsed receipt JSON embedded as is.
                    statement_detail = jobj.ToString(Newtonsoft.Json.Formatting.None);
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "lanreria_service_url " + lanreria_service_url, "HSBCPay_");
                    LANRERIAServiceRetObject lanreria_service_ret = FABDataService.postDataForLANRERIA(lanreria_service_url, statement_detail);
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "lanreria_service " + lanreria_service_ret.ReturnCode + " " + lanreria_service_ret.Message, "HSBCPay_");

                    // A failed forward replaces the parsed result, so the caller sees Error even
                    // though parsing succeeded.
                    if (lanreria_service_ret.ReturnCode != LANRERIAServiceError.Success)
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, lanreria_service_ret.Message );
                    }

                }
                return ret;
            }
            catch (Exception ex)
            {

                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Exception " + ex.Message, "HSBCPay_");
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        #endregion HSBC

        #region HDFC
        /// <summary>
        /// Sends the whole list to the integration in one call and builds a single response entry
        /// from the result. The entry's error_message is the result's Message, utr_no is its
        /// JsonDataTable and TransactionId is empty. The result goes out through ReturnOK whatever
        /// code the integration returned, so a failure appears only inside that entry.
        /// </summary>
        public ABServiceRetObject HDFC_Payment_TransactionRequest(List<Integration.HDFC.PaymentTransactionRequest> lstInfo)
        {
            if (lstInfo == null || lstInfo.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: lstInfo");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string bank_id = "";

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret, false);
                if (extn == null) { return ret; }

                List<Integration.HDFC.PaymentTransactionRequestResponse> lstResp = new List<Integration.HDFC.PaymentTransactionRequestResponse>();
                // GetSetup fills bank_id through its out parameter. When no setup comes back, that
                // text is returned as the error message.
                Integration.HDFC.Setup setup = ABBankIntegration.HDFC.GetSetup(extn, out bank_id);
                if (setup == null) { return new ABServiceRetObject(APIReturnCode.Error, bank_id); }

                ABServiceRetObject rett = FABDataService.ReturnFromIntegration
                        (Integration.HDFC.Transaction(lstInfo, setup));

                Integration.HDFC.PaymentTransactionRequestResponse r = new Integration.HDFC.PaymentTransactionRequestResponse();
                r.error_message = rett.Message;
                r.utr_no = rett.JsonDataTable;
                r.TransactionId = "";
                lstResp.Add(r);

                ret.JsonDataTable = ABConvert.ClassToJson(lstResp);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                    "API: HDFC_Payment_TransactionRequest" + Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// Decrypts both the key and the input with DecryptWebRequest, then encrypts the plain
        /// input with the plain key using CCACrypto and returns the cipher text in IDValue. There
        /// is no try block, so a failure in either step propagates as an exception.
        /// </summary>
        public ABServiceRetObject GetHDFCPaymentGatewayEncryption(string input, string key)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");

            CCA.Util.CCACrypto crypto = new CCA.Util.CCACrypto();
            string strWorkingKey = ABConvert.DecryptWebRequest(key);

            string strMyData = ABConvert.DecryptWebRequest(input);
            ret.IDValue = crypto.Encrypt(strMyData, strWorkingKey);


            return ret;
        }

        /// <summary>
        /// Queries the payment gateway for the status of orderID, sending JSON with reference_no
        /// empty and order_no set. The JSON is encrypted with the configured working key and posted
        /// as a form together with the access code. The return code stays OK on every path, and the
        /// outcome travels only in JsonDataTable. On status "0" it holds the decrypted JSON, on
        /// status "1" it holds "Error", and when the HTTP call throws it holds an "Error : ..."
        /// text. Otherwise it is left as the constructor set it.
        /// </summary>
        public ABServiceRetObject HDFCPaymentResponse(string orderID, string refno)
        {
            refno = "";
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");

            string workingKey = System.Configuration.ConfigurationManager.AppSettings["hdfc_working_key"];		//The 32-Bit Alphanumeric key, from the host's App.config.
            string accessCode = System.Configuration.ConfigurationManager.AppSettings["hdfc_access_code"];		//The Access Code, from the host's App.config.


            string strJSON = ABConvert.ClassToJson(new HDFCCCAvenuePayStatusInput
            {
                reference_no = refno,
                order_no = orderID
            });

            string encrypted_data = "";

            System.Collections.Specialized.NameValueCollection Params = new System.Collections.Specialized.NameValueCollection();
            string strResponse = "";

            string uri = Integration.IntegrationBaseURL.CCAvenue + "/apis/servlet/DoWebTrans";

            CCA.Util.CCACrypto ccaCrypto = new CCA.Util.CCACrypto();

            encrypted_data = ccaCrypto.Encrypt(strJSON, workingKey);

            // The command, version and request and response types are fixed. The reply is read
            // below as form text carrying status and enc_response.
            string strPost = "enc_request=" + encrypted_data + "&access_code=" + accessCode + "&command=orderStatusTracker&version=1.2&request_type=JSON&response_type=JSON";

            try
            {
                // ServicePointManager.SecurityProtocol is process wide, so this assignment also
                // applies to later connections made elsewhere in the same process.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter requestWriter =
                    new StreamWriter(webRequest.GetRequestStream()))
                {
                    requestWriter.Write(strPost);
                    requestWriter.Close();
                }
                using (StreamReader responseReader =
                            new System.IO.StreamReader(((System.Net.HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
                {
                    strResponse = responseReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // A network or HTTP failure returns with code OK, so callers have to inspect the
                // text rather than the return code.
                ret.JsonDataTable = "Error : " + ex.Message + " " + "Payment from Bank could not be confirmed !!! Please connect Support System";
                return ret;
            }

            Params = HDFCGetResponseMap(strResponse);
            string status = "";
            string response = "";
            string Jsonstr = "";

            // The reply is used only when it yields exactly two keys. For example,
            // "status=0&enc_response=XYZ" is decrypted, while a reply with a third field, or with
            // only one, leaves JsonDataTable unset.
            if (Params != null && Params.Count == 2)
            {
                for (int i = 0; i < Params.Count; i++)
                {
                    if ("status".Equals(Params.Keys[i]))
                    {
                        status = Params[i];
                    }
                    if ("enc_response".Equals(Params.Keys[i]))
                    {
                        response = Params[i];
                    }
                }

                // A status other than "0" or "1" also leaves JsonDataTable unset.
                if (!"".Equals(status) && status.Equals("0"))
                {
                    Jsonstr = ccaCrypto.Decrypt(response, workingKey);
                    ret.JsonDataTable = Jsonstr;
                }
                else if ("1".Equals(status))
                {
                    ret.JsonDataTable = "Error";
                }
            }



            return ret;
        }

        /// <summary>
        /// Splits the message on '&amp;' and each segment on '=', storing the first two pieces
        /// trimmed. A segment without '=' is dropped, and a value containing '=' keeps only the
        /// text up to the next '=', so "a=b=c" stores a as b. Null or empty input gives an empty
        /// collection. A repeated key is appended by NameValueCollection.Add, and the indexer then
        /// returns the values joined with commas.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection HDFCGetResponseMap(string message)
        {
            System.Collections.Specialized.NameValueCollection Params = new System.Collections.Specialized.NameValueCollection();
            if (message != null && !"".Equals(message))
            {
                string[] segments = message.Split('&');
                foreach (string seg in segments)
                {
                    string[] parts = seg.Split('=');
                    if (parts.Length > 1)
                    {
                        string Key = parts[0].Trim();
                        string Value = parts[1].Trim();
                        Params.Add(Key, Value);
                    }
                }
            }
            return Params;
        }
        #endregion HDFC

        #region Axis
        /// <summary>
        /// Passes the callback straight to the integration layer and returns its result type
        /// unchanged.
        /// </summary>
        public Integration.BankIntegration.ICICI.Deposite_Callback_output_main Axis_Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info)
        {
            return ABBankIntegration.Axis.Deposite_Callback(info);
        }
        #endregion Axis

        #region ICICI

        /// <summary>
        /// This method and the next three registration and OTP methods pass the request straight to
        /// the integration helper with no null check or try block of their own.
        /// </summary>
        public ABServiceRetObject ICICI_Payment_RegistrationRequest(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info)
        {
            return ABBankIntegration.ICICI.RegistrationRequest(info);
        }

        public ABServiceRetObject ICICI_Payment_DeRegistration(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info)
        {
            return ABBankIntegration.ICICI.DeRegistration(info);
        }

        public ABServiceRetObject ICICI_Payment_RegistrationStatus(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info)
        {
            return ABBankIntegration.ICICI.RegistrationStatus(info);
        }

        public ABServiceRetObject ICICI_Payment_CreateOTPTransactionRequest(Integration.BankIntegration.ICICI.PaymentTransactionRequest info)
        {
            return ABBankIntegration.ICICI.CreateOTPForTransaction(info);
        }

        /// <summary>
        /// Sends each request separately, in list order, and collects one response per request
        /// carrying its transaction_id, numeric return code, message and utr_no. A request whose
        /// result is an error does not stop the rest. The outer result goes out through ReturnOK
        /// with an empty message, so per-item outcomes must be read from the list.
        /// </summary>
        public ABServiceRetObject ICICI_Payment_TransactionRequest(List<Integration.BankIntegration.ICICI.PaymentTransactionRequest> lstInfo)
        {
            #region Initial Basic Validation
            if (lstInfo == null || lstInfo.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: lstInfo");
            }

            #endregion Initial Basic Validation

            ABServiceRetObject retErr = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<Integration.BankIntegration.ICICI.PaymentTransactionRequestResponse> lstResp = new List<Integration.BankIntegration.ICICI.PaymentTransactionRequestResponse>();
            foreach (Integration.BankIntegration.ICICI.PaymentTransactionRequest info in lstInfo)
            {
                ABServiceRetObject rett = ABBankIntegration.ICICI.Transaction(info);
                Integration.BankIntegration.ICICI.PaymentTransactionRequestResponse r = new Integration.BankIntegration.ICICI.PaymentTransactionRequestResponse();
                // For an int-based enum, GetHashCode returns the underlying value, so ReturnCode
                // holds the numeric code.
                r.ReturnCode = rett.ReturnCode.GetHashCode();
                r.error_message = rett.Message;
                r.utr_no = rett.JsonDataTable;
                r.transaction_id = info.transaction_id;
                lstResp.Add(r);
            }

            retErr.JsonDataTable = ABConvert.ClassToJson(lstResp);
            retErr.Message = "";
            return AbGeneralFunction.ReturnOK(retErr);
        }

        public ABServiceRetObject ICICI_Payment_TransactionStatus(List<Integration.BankIntegration.ICICI.PaymentTransactionRequest> lstInfo)
        {
            return ABBankIntegration.ICICI.Payment_TransactionStatus(lstInfo);
        }

        /// <summary>
        /// bank_acct_no may hold either an account number or a ledger id. A valid GUID is treated
        /// as a ledger id and is looked up in mst_ledger within the caller's company. That ledger's
        /// bank_acct_no replaces the input on info itself before the bank is called. An unknown
        /// ledger id returns Error naming the input, and a non-GUID value passes through unchanged.
        /// </summary>
        public ABServiceRetObject ICICI_GetAccountBalance(Integration.BankIntegration.ICICI.PaymentGetStatement info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string bank_id = "";

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                if (AbValidateData.IsValidGUID(info.bank_acct_no))
                {
                    DataSet ds = FABDataService.GetMisc(extn, "select bank_acct_no from mst_ledger where company_id = '" +
                        SqlLiteral(extn.company_id) + "' and id = '" + SqlLiteral(info.bank_acct_no) + "'", DatabaseType.Online, out bank_id, true);
                    if (AbValidateData.IsNotValidDataSet(ds))
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: bank_acct_no " + info.bank_acct_no);
                    }
                    info.bank_acct_no = ABConvert.ToString(ds.Tables[0].Rows[0]["bank_acct_no"]);
                }

                return
                    FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.GetAccountBalance(info));
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: ICICI_GetAccountBalance" + Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a single-quoted SQL
        /// literal; for example, a\b'c becomes a\\b''c. A null value becomes an empty string
        /// through Convert.ToString.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "''");
        }

        public ABServiceRetObject ICICI_Payment_GetStatement(Integration.BankIntegration.ICICI.PaymentGetStatement info)
        {
            return ABBankIntegration.ICICI.Payment_GetStatement(info);
        }

        /// <summary>
        /// This method and the next two require the extended context before delegating. Only
        /// OfferFetch receives that context; the link and redirect calls get just their own
        /// argument.
        /// </summary>
        public ABServiceRetObject ICICI_InstaOD_FetchOffer(Integration.BankIntegration.ICICI.InstaOD.FetchOfferInput info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                return ABBankIntegration.ICICI.ABICICI_InstaOD.OfferFetch(extn, info);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: ICICI_InstaOD_FetchOffer" +
                    Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABServiceRetObject ICICI_InstaOD_FetchOfferLink(string account_no)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                return ABBankIntegration.ICICI.ABICICI_InstaOD.FetchOfferLink(account_no);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: ICICI_InstaOD_FetchOfferLink" +
                    Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABServiceRetObject ICICI_InstaOD_RedirectToPlatform(Integration.BankIntegration.ICICI.InstaOD.RedirectToPlatform info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                return ABBankIntegration.ICICI.ABICICI_InstaOD.RedirectToICICIPlatform(info);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: ICICI_InstaOD_RedirectToPlatform" +
                    Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// Both deposit callbacks share one handler and differ only in the second argument, 1 here
        /// and 2 in the next method.
        /// </summary>
        public Integration.BankIntegration.ICICI.Deposite_Callback_output_main ICICI_Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info)
        {
            return ABBankIntegration.ICICI.Deposite_Callback(info, 1);
        }

        public Integration.BankIntegration.ICICI.Deposite_Callback_output_main ICICI_Deposite_Callback2(Integration.BankIntegration.Deposite_Callback_input_main info)
        {
            return ABBankIntegration.ICICI.Deposite_Callback(info, 2);
        }
        #endregion ICICI

        #region SaveBankStatement
        /// <summary>
        /// A null list is rejected with InvalidInput, while an empty list is passed on to
        /// Save_BankStatement along with the caller's context.
        /// </summary>
        public ABServiceRetObject SaveBankStatement(string bank_id, List<Integration.BankIntegration.ICICI.BankStatement> lstStatement, string branch_id)
        {
            #region Block Of Validation
            if (lstStatement == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstStatement");
            }
            #endregion Block Of Validation

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                ret = FABDataService.Save_BankStatement(extn, bank_id, lstStatement, branch_id);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveBankStatement" + Environment.NewLine + ee.Message.ToString());
            }

            return ret;
        }
        #endregion SaveBankStatement

        #region GSP
        /// <summary>
        /// FileGSTR3B and UploadGSTR3B each fetch the context inside a try block and pass empty
        /// strings for the helpers' trailing arguments.
        /// </summary>
        public ABServiceRetObject FileGSTR3B(

            string gst_no,
            string from_date,
            string to_date,
            string otp)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                return ABGSPIntegrationService.TaxPro.GSTR3B.FileGSTR3B(
                    extn,
                    gst_no,
                    from_date,
                    to_date,
                    otp,
                    "");
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: FileGSTR3B " + Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABServiceRetObject GetGSTInterationSaleInvoiceList(
            GSPGSTR1InvoiceType invoice_type,
            string from_date,
            string to_date,
            string gst_no)
        {
            // GetHashCode on the enum yields its numeric value, which the shared list query
            // receives as the invoice type. The sale and purchase versions differ only in the menu
            // type and in the enum taken.
            return FABDataService.GetGSTInterationInvoiceList(AbMenuMaster.SaleInvoice, invoice_type.GetHashCode(), from_date, to_date, gst_no);
        }

        public ABServiceRetObject GetGSTInterationPurchaseInvoiceList(
            GSPGSTR2InvoiceType invoice_type,
            string from_date,
            string to_date,
            string gst_no)
        {
            return FABDataService.GetGSTInterationInvoiceList(AbMenuMaster.PurchaseInvoice, invoice_type.GetHashCode(), from_date, to_date, gst_no);
        }

        public ABServiceRetObject UploadGSTR3B(
            string gst_no,
            string from_date,
            string to_date,
            string otp)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
                if (extn == null) { return ret; }

                return ABGSPIntegrationService.TaxPro.GSTR3B.UploadGSTR3B(extn, gst_no, from_date, to_date, otp, "", "", "");
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: UploadGSTR3B " + Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// This method and the next have no try block, so an exception from the context lookup or
        /// the filing helper reaches the caller instead of being returned as an Error result.
        /// </summary>
        public ABServiceRetObject SubmitAndFileGSTR4(
            string gstin,
            string from_date,
            string to_date,
            string otp)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
            if (extn == null) { return ret; }

            return ABGSPIntegrationService.TaxPro.GSTR4.SubmitAndFileGSTR4(extn, gstin, from_date, to_date, otp, "");
        }

        public ABServiceRetObject SubmitAndFileGSTR1(
            string gstin,
            string from_date,
            string to_date,
            double gt,
            double cur_gt,
            string otp)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData extn = APIExtendedData.GetExtendedData(ret);
            if (extn == null) { return ret; }

            return ABGSPIntegrationService.TaxPro.GSTR1.SubmitAndFileGSTR1(extn, gstin, from_date, to_date, gt, cur_gt, otp, "");
        }
        #endregion GSP
    }

}
