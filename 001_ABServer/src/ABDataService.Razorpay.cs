/*
 * Exposes service endpoints that hand work to integration classes: accounting receipt export, GST
 * return downloads, payment gateway callbacks, payment link generation, account onboarding,
 * payouts and order pulls from online stores. Most methods follow one pattern. They preset a
 * LibraryError result, resolve the caller's context with APIExtendedData.GetExtendedData(abRet),
 * return the preset result if no context comes back, and otherwise return whatever the integration
 * call returns. Exceptions are logged and turned into a LibraryError whose message names the
 * endpoint. Gateway callbacks take no caller context, and TestRazorPayPaymentLink does its
 * configuration lookup and deserialization inline instead of delegating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Reflection;
using System.Web;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using ABGeneral;
using Integration;


namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region 000_OTHER COMPANY INTEGRATION

        #region Zoho

        /// <summary>
        /// Both dates arrive as strings and are converted by ABConvert.ToDateTimeFromString before
        /// the export runs. A new Zoho object is built for every call, so no state is kept between
        /// requests.
        /// </summary>
        public ABServiceRetObject PostZohoReceipt(string from_date, string to_date, string organization_id, string auth_token)
        {
            // This object goes to GetExtendedData and is also what the method returns when no
            // context is resolved, so whatever it holds at that point is the caller's answer.
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                // Without caller context the integration is never reached.
                if (apiExtData == null) { return abRet; }

                ABOtherCompanyInteration.Zoho zoho = new ABOtherCompanyInteration.Zoho();

                // The date conversions run inside the try block, so an exception thrown while
                // parsing from_date or to_date is caught and reported like any other failure.
                return zoho.PostReceipt(apiExtData, ABConvert.ToDateTimeFromString(from_date),
                                        ABConvert.ToDateTimeFromString(to_date), organization_id, auth_token);
            }
            catch (Exception ex)
            {
                // The first argument is null because no context is at hand here. The exception is
                // logged before the client gets a reply.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                // The endpoint name and the exception text are joined with a newline, so the
                // client can see which API failed and why.
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: PostZohoReceipt " + Environment.NewLine + ex.Message);
            }

        }

        #endregion



        #endregion

        #region 001_TAX PRO

        /// <summary>
        /// Month, year and OTP go to UpdateGSTR2A unchecked, so any range checking happens there.
        /// The result is returned unchanged.
        /// </summary>
        public ABServiceRetObject GetGSTR2A(string gst_no, Int32 month, Int32 year, string otp)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {

                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABGSPIntegrationService.TaxPro.GSTR2A.UpdateGSTR2A(apiExtData, gst_no, month, year, otp);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: GetGSTR2A " + Environment.NewLine + ex.Message);
            }

        }


        /// <summary>
        /// Same shape as GetGSTR2A. The only difference is the target, UpdateGSTR2B.
        /// </summary>
        public ABServiceRetObject GetGSTR2B(string gst_no, Int32 month, Int32 year, string otp)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {

                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABGSPIntegrationService.TaxPro.GSTR2B.UpdateGSTR2B(apiExtData, gst_no, month, year, otp);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: GetGSTR2B " + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region 002_RAZOR PAY


        /// <summary>
        /// Runs without caller context and without a try/catch, so an exception from the
        /// integration reaches the service host. The gateway's values are logged first and then
        /// forwarded with the signature and abid untouched.
        /// </summary>
        public string RazorPayInvoicePaidCallBack(string razorpay_payment_id, string razorpay_invoice_id, string razorpay_invoice_status, string razorpay_invoice_receipt, string razorpay_signature, string abid)
        {
            // The signature and abid are not written to this log line. The log keeps only
            // identifiers and status.
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****RazorPay-Invoice-CallBack**** PayID:" + razorpay_payment_id + " INV:" + razorpay_invoice_id + " INV:" + razorpay_payment_id + " INV Stat:" + razorpay_invoice_status + " InvRec:" + razorpay_invoice_receipt, "");
            return ABRazorPayIntegration.RazorPayInvoicePaidCallBack(razorpay_payment_id, razorpay_invoice_id, razorpay_invoice_status, razorpay_invoice_receipt, razorpay_signature, abid);

        }
        /// <summary>
        /// abid must split on '|' into at least four parts. For example, "C1|U1|DB1|5" gives four
        /// parts and is forwarded, while "C1|U1" gives two and stops here. A null abid throws
        /// before anything is logged.
        /// </summary>
        public string RazorPayPaymentLinkPaidCallBack(string abid, string razorpay_payment_id, string razorpay_payment_link_id, string razorpay_payment_link_reference_id, string razorpay_payment_link_status)
        {
            if (abid.Split('|').Length < 4)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "All Parameter not returned in abid : " + abid, "");
                // An incomplete abid is logged and answered with "Success" without reaching the
                // integration, so nothing is recorded for that payment.
                return "Success";
            }

            // abid moves from first to last position in the argument list, so the order differs
            // from this endpoint's own parameters.
            return ABRazorPayIntegration.RazorPayPaymentLinkPaidCallBack(razorpay_payment_id, razorpay_payment_link_id, razorpay_payment_link_reference_id, razorpay_payment_link_status, abid);

        }
        /// <summary>
        /// This endpoint and RazorPayoutProcessedCallBack only log the raw input and return an
        /// empty string. Nothing is parsed and no state changes.
        /// </summary>
        public string RazorPayoutRejectedCallBack(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "");
            return "";
        }

        public string RazorPayoutProcessedCallBack(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "");
            return "";
        }
        /// <summary>
        /// The three product pay-link status callbacks below work the same way: log the raw input,
        /// return an empty string.
        /// </summary>
        public string RazorPayProductPayLinkRejectedCallBack(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "");
            return "";
        }

        public string RazorPayProductPayLinkActivatedCallBack(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "");
            return "";
        }
        public string RazorPayProductPayLinkNeedClarificationCallBack(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "");
            return "";
        }

        /// <summary>
        /// Takes no caller context and has no catch. The integration's result and any exception
        /// pass straight through.
        /// </summary>
        public ABServiceRetObject GetRazorPayStastics()
        {
            return ABRazorPayIntegration.GetRazorPayStastics();
        }

        #endregion

        #region 003_PAYTM

        /// <summary>
        /// The input type comes from the PayTM integration, but the link is always requested
        /// through AbPaymentLink.RazorPay. info.vtype is cast to AbMenuMaster, and an empty string
        /// is passed in the fifth position.
        /// </summary>
        public ABServiceRetObject GenerateRazorPayPaymentLink(Integration.PayTMIntegration.LinkGenerationInput info)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return FABDataService.InitiatePaymentLink(apiExtData, (AbMenuMaster)info.vtype, AbPaymentLink.RazorPay, info.bill_id, "", info.amount, info.customer_id);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: GeneratePayTMLink" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Has no try/catch, so config or gateway exceptions propagate. It also overwrites bill_id,
        /// linkName and linkNotes on the caller's info object before branching on payment_link.
        /// </summary>
        public ABServiceRetObject TestRazorPayPaymentLink(AbPaymentLink payment_link, Integration.PayTMIntegration.LinkGenerationInput info)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
            if (apiExtData == null) { return abRet; }
            // A fresh GUID on every call, so repeated test runs never reuse a bill id.
            info.bill_id = Guid.NewGuid().ToString();
            // Spaces, underscores, hyphens, apostrophes and ampersands are removed in that order.
            // For example, "A & B's Co-op_Ltd" becomes "A&B'sCo-op_Ltd", then "A&B'sCo-opLtd",
            // "A&B'sCoopLtd", "A&BsCoopLtd" and finally "ABsCoopLtd".
            info.linkName = ServerStatic.GetCompanyBasicSetup(apiExtData).company_name.Replace(" ", "").Replace("_", "").Replace("-", "").Replace("'", "").Replace("&", "");
            // Four '|'-separated parts, the same shape RazorPayPaymentLinkPaidCallBack requires of
            // abid. The fourth part here is fixed to CashPaySheet.
            info.linkNotes = apiExtData.company_id + "|" + apiExtData.user_id + "|" + apiExtData.db_name + "|" + AbMenuMaster.CashPaySheet;
            if (payment_link == AbPaymentLink.RazorPay)
            {
                // The stored setup is looked up by integration type alone, with empty strings for
                // the other two filters.
                abRet = FABConfigurationService.Display_Integration_Config(apiExtData, "", "", AbIntegrationType.RazorPay);
                if (abRet == null || abRet.ReturnCode != APIReturnCode.OK)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not found");
                }
                // Deserialization runs in two stages: first the row JSON becomes the config
                // response, then its config_value string becomes the gateway setup. Because `as`
                // is used, a wrong type yields null and is caught by the checks below.
                AbIIntegrationConfigResponse obj_config_response = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), abRet.JsonDataTable) as AbIIntegrationConfigResponse;

                if (obj_config_response == null)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not Proper in data");
                }

                RazorPayIntegration.IntegrationSetup obj_setup = ABConvert.JsonToClass(typeof(RazorPayIntegration.IntegrationSetup), obj_config_response.config_value) as RazorPayIntegration.IntegrationSetup;

                if (obj_setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not proper - not converted in class ");
                }
                // The reference string repeats the linkNotes layout but uses info.vtype as its
                // fourth part. Only the two keys are taken from the setup.
                Integration.IntegrationRetObject abRetObj = RazorPayIntegration.GeneratePaymentLink(apiExtData.company_id + "|" + apiExtData.user_id + "|" + apiExtData.db_name + "|" + info.vtype, obj_setup.api_key, obj_setup.secret_api_key, info);

                // Both branches return APIReturnCode.OK. Success and failure differ only in the
                // message prefix, " Link Generated : " or " Error : ".
                if (abRetObj.ReturnCode == IntegrationReturnCode.OK)
                {
                    // The message holds the gateway message, a newline, JsonDataTable between ####
                    // markers, a newline, and JsonDataTableExtn, so the full gateway reply is
                    // visible in one string.
                    abRet = new ABServiceRetObject(APIReturnCode.OK, " Link Generated : " + abRetObj.Message + Environment.NewLine + " #### " + abRetObj.JsonDataTable + " #### " + Environment.NewLine + abRetObj.JsonDataTableExtn);
                }
                else
                {
                    abRet = new ABServiceRetObject(APIReturnCode.OK, " Error : " + abRetObj.Message + Environment.NewLine + " #### " + abRetObj.JsonDataTable + " #### " + Environment.NewLine + abRetObj.JsonDataTableExtn);
                }
                return abRet;
            }
            else if (payment_link == AbPaymentLink.PayTM)
            {
                // Same lookup as the Razorpay branch, with the PayTMPaymentLink integration type.
                abRet = FABConfigurationService.Display_Integration_Config(apiExtData, "", "", AbIntegrationType.PayTMPaymentLink);
                if (abRet == null || abRet.ReturnCode != APIReturnCode.OK)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not found");
                }
                AbIIntegrationConfigResponse obj_config_response = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), abRet.JsonDataTable) as AbIIntegrationConfigResponse;

                if (obj_config_response == null)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not Proper in data");
                }

                PayTMIntegration.IntegrationSetup obj_setup = ABConvert.JsonToClass(typeof(PayTMIntegration.IntegrationSetup), obj_config_response.config_value) as PayTMIntegration.IntegrationSetup;
                if (obj_setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Integration Setup not proper - not converted in class ");
                }
                // This replaces whatever the stored setup held before the link is generated.
                obj_setup.is_production = true;
                // The merchant ID is checked before the key, so when both are blank only the
                // merchant ID is reported.
                if (string.IsNullOrWhiteSpace(obj_setup.merchant_id))
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Merchant ID is Blank");
                }
                if (string.IsNullOrWhiteSpace(obj_setup.merchant_key))
                {
                    return new ABServiceRetObject(APIReturnCode.LibraryError, "Merchant Key is Blank");
                }
                // Unlike the Razorpay branch, the whole setup object is passed and no reference
                // string is built here.
                Integration.IntegrationRetObject abRetObj = PayTMIntegration.GenerateLink(obj_setup, info);

                if (abRetObj.ReturnCode == IntegrationReturnCode.OK)
                {
                    abRet = new ABServiceRetObject(APIReturnCode.OK, " Link Generated : " + abRetObj.Message + Environment.NewLine + " #### " + abRetObj.JsonDataTable + " #### " + Environment.NewLine + abRetObj.JsonDataTableExtn);
                }
                else
                {
                    abRet = new ABServiceRetObject(APIReturnCode.OK, " Error : " + abRetObj.Message + Environment.NewLine + " #### " + abRetObj.JsonDataTable + " #### " + Environment.NewLine + abRetObj.JsonDataTableExtn);
                }
                return abRet;
            }

            // Reached for any AbPaymentLink value other than RazorPay or PayTM.
            return new ABServiceRetObject(APIReturnCode.LibraryError, "Not Valid Input Parameter");

        }

        #endregion
        #region 004_RAZOR PAY PRODUCTS

        /// <summary>
        /// The onboarding endpoints from here through Display_Razorpay add a subscription check
        /// after resolving context. An expired subscription returns SubscriptionExpired before the
        /// integration is called.
        /// </summary>
        public ABServiceRetObject RazorpayCreateAccount(RazorPayIntegration.AccountsDetail info)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.CreateAccount(apiExtData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayCreateAccount" + Environment.NewLine + ex.Message);
            }

        }

        /// <summary>
        /// The list is passed as is. Null or empty lists are not checked here.
        /// </summary>
        public ABServiceRetObject RazorpayCreateStakeholder(List<RazorPayIntegration.StakeholderDetail> lst_info)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.CreateStakeholder(apiExtData, lst_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayCreateStakeholder" + Environment.NewLine + ex.Message);
            }

        }

        /// <summary>
        /// Same guard sequence as RazorpayCreateAccount. The product detail is forwarded unchecked.
        /// </summary>
        public ABServiceRetObject RazorpayAddProduct(RazorPayIntegration.ProductDetail info)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.AddProduct(apiExtData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayAddProduct" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Takes no input. The terms are fetched for the resolved context.
        /// </summary>
        public ABServiceRetObject RazorpayShowTermCondition()
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.FetchTermCondition(apiExtData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayShowTermCondition" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Both true and false are forwarded, so acceptance and refusal go through the same call.
        /// </summary>
        public ABServiceRetObject RazorpayTermConditionAction(bool accepted)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.RazorpayTermConditionAction(apiExtData, accepted);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayTermConditionAction" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The attachment list is not checked for null or empty here.
        /// </summary>
        public ABServiceRetObject RazorpayUploadDocument(List<AbAttachment> attachments)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                return ABRazorPayIntegration.UploadDocument(apiExtData, attachments);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayUploadDocument" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Reads the company's stored setup rows directly instead of delegating. No rows gives OK
        /// with no data, and rows give OK with the first table as JSON.
        /// </summary>
        public ABServiceRetObject Display_Razorpay()
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            string error_string = "";
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                if (FABDataService.IsSubscriptionExpired(apiExtData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                // Rows are filtered by enterprise_id and company_id, both converted with
                // Convert.ToString. Each single quote is doubled so that a quote inside an id
                // stays within the SQL literal.
                DataSet retDs = FABDataService.GetMisc(apiExtData, "Select * from con_setup_razorpay  where enterprise_id = '" + Convert.ToString(apiExtData.enterprise_id).Replace("'", "''") + "' and company_id = '" + Convert.ToString(apiExtData.company_id).Replace("'", "''") + "'", DatabaseType.Online, out error_string, true);
                if (AbValidateData.IsNotValidDataSet(retDs))
                {
                    // A missing setup counts as success with an empty message and no table.
                    // Callers must treat an absent JsonDataTable as "not configured".
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                // Clears the preset "Error" text before the object is reused as the success
                // result.
                abRet.Message = "";
                // Only the first table of the dataset is returned.
                abRet.JsonDataTable = ABConvert.DataTableToJSon(retDs.Tables[0]);
                return AbGeneralFunction.ReturnOK(abRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: Display_Razorpay" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Inputs are checked before context is resolved, and the payout endpoints do not check
        /// subscription expiry. Null ids are rejected, but empty strings pass.
        /// </summary>
        public ABServiceRetObject RazorpayVendorPayout(string vendor_id, string bill_id, double amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            if (vendor_id == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: vendor_id"); }
            if (bill_id == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: bill_id"); }
            // An exact comparison: 0.0 and -0.0 are rejected, while 0.001 and negative amounts
            // pass through.
            if (amount == 0) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: amount"); }
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABRazorPayIntegration.RazorpayVendorPayout(apiExtData, vendor_id, bill_id, amount, pay_mode);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayVendorPayout" + Environment.NewLine + ex.Message);
            }

        }


        /// <summary>
        /// No input checks. Any of the three amounts may be zero when forwarded.
        /// </summary>
        public ABServiceRetObject RazorpayTaxPayout(Double igst_amount, Double cgst_amount, Double sgst_amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABRazorPayIntegration.RazorpayTaxPayout(apiExtData, igst_amount, cgst_amount, sgst_amount, pay_mode);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayTaxPayout" + Environment.NewLine + ex.Message);
            }

        }

        /// <summary>
        /// The three strings are null-checked in order, so only the first null one is reported. The
        /// amount is not checked, unlike in RazorpayVendorPayout.
        /// </summary>
        public ABServiceRetObject RazorpayCreditcardPayout(string credit_card_gl_id, string card_no, string name_on_card, Double amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            if (credit_card_gl_id == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: credit_card_gl_id"); }
            if (card_no == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: card_no"); }
            if (name_on_card == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: name_on_card"); }
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABRazorPayIntegration.RazorpayCreditcardPayout(apiExtData, credit_card_gl_id, card_no, name_on_card, amount, pay_mode);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayCreditcardPayout" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// A null list is rejected, but an empty list is forwarded.
        /// </summary>
        public ABServiceRetObject RazorpayPaymentLink(string debit_gl_id, List<RazorPayIntegration.PayoutLinkDetail> details)
        {
            if (debit_gl_id == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: debit_gl_id"); }
            if (details == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: details"); }

            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABRazorPayIntegration.RazorpayPaymentLink(apiExtData, debit_gl_id, details);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayPaymentLink" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Only a null info object is rejected. Its fields are forwarded unchecked.
        /// </summary>
        public ABServiceRetObject RazorpayTDSPayout(RazorPayIntegration.PayoutTDSDetail info)
        {
            if (info == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: info"); }

            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                return ABRazorPayIntegration.RazorpayTDSPayout(apiExtData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayTDSPayout" + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Only a null account number is rejected. An empty string passes.
        /// </summary>
        public ABServiceRetObject RazorpayGetAccountStatement(string account_no)
        {
            if (account_no == null) { return new ABServiceRetObject(APIReturnCode.LibraryError, "Invalid Input: account_no"); }

            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            try
            {
                APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
                if (apiExtData == null) { return abRet; }
                // The statement is fetched with the keys of the company's Razorpay setup.
                return ABRazorPayIntegration.GetAccountStatement(apiExtData, account_no);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.LibraryError, "API: RazorpayGetAccountStatement" + Environment.NewLine + ex.Message);
            }
        }


        #endregion


        #region 005_SHOPIFY



        /// <summary>
        /// Takes no caller context and has no catch. The five query values go straight to the
        /// integration.
        /// </summary>
        public ABServiceRetObject ShopifyAlignbookIntergrationCallback(string code, string hmac, string shop, string state, string timestamp)
        {
            return ABShopifyIntegration.AlignbookIntergrationCallback(code, hmac, shop, state, timestamp);
        }

        /// <summary>
        /// Calls the same method with the same arguments as ShopifyAlignbookIntergrationCallback,
        /// so the two endpoints behave identically.
        /// </summary>
        public ABServiceRetObject ShopifyAlignbookIntUICallback(string code, string hmac, string shop, string state, string timestamp)
        {
                  return ABShopifyIntegration.AlignbookIntergrationCallback(code, hmac, shop, state, timestamp);
        }

        /// <summary>
        /// The date bounds stay strings and are not converted here. There is no try/catch, so
        /// exceptions from the download propagate.
        /// </summary>
        public ABServiceRetObject PullOrderFromShopify(string shop_name, string created_at_min, string created_at_max)
        {

            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
            if (apiExtData == null) { return abRet; }
            return ABShopifyIntegration.DownloadOrder(apiExtData, shop_name, created_at_min, created_at_max);

        }

        #endregion


        #region VINCULUM

        /// <summary>
        /// The dates are passed as strings, and vtype selects what is pulled. There is no try/catch
        /// around the integration call.
        /// </summary>
        public ABServiceRetObject PullFromVinculum(AbMenuMaster vtype, string from_date, string to_date)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
            if (apiExtData == null) { return abRet; }

            return ABVinculumIntegration.PullFromVinculum(apiExtData, vtype, from_date, to_date);

        }

        #endregion


        #region  Shopify Pending Order

        /// <summary>
        /// Both selectors are forwarded unchecked, and any exception from GetPendingOrder
        /// propagates.
        /// </summary>
        public ABServiceRetObject GetShopifyPendingOrderForProcess(AbMenuMaster pending_for, EnumeShopHosting hosting_type)
        {
            ABServiceRetObject abRet = new ABServiceRetObject(APIReturnCode.LibraryError, "Error");
            APIExtendedData apiExtData = APIExtendedData.GetExtendedData(abRet);
            if (apiExtData == null) { return abRet; }

            return ABShopifyIntegration.GetPendingOrder(apiExtData, pending_for, hosting_type);

        }


        #endregion
    }
}
