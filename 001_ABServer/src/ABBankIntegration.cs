/*
 * Wraps bank-integration calls for the server layer. Most methods forward a request unchanged and
 * convert the integration result into an ABServiceRetObject through
 * FABDataService.ReturnFromIntegration. The two Deposite_Callback methods handle inbound deposit
 * notifications: they decrypt the payload, normalise it into a Deposite_Callback_input, reorder
 * its payment date and pass it to the ERP receipt-saving call. They then turn that outcome into a
 * reply, answering with Deposite_ReturnDuplicate on every failure path. The two GetSetup helpers
 * read an integration configuration record and deserialize its config_value JSON into a
 * bank-specific setup object, reporting problems through an out error string instead of
 * exceptions.
 */
using ABGeneral;
using Integration;
using static Integration.BankIntegration.ICICI;
using static Integration.BankIntegration.ICICI.InstaOD;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel.Web;

namespace ABServer
{
    /// <summary>
    /// Groups per-bank helpers as nested static classes. No fields are declared anywhere here, so
    /// nothing is shared between calls and no call order is required.
    /// </summary>
    static class ABBankIntegration
    {
        internal static class ICICI
        {
            /// <summary>
            /// Pass-through wrappers like this one never inspect the integration result; they only
            /// convert it, so every outward method returns the same ABServiceRetObject shape.
            /// </summary>
            internal static ABServiceRetObject DeRegistration(PaymentRegistrationRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.DeRegistration(info));
            }

            internal static ABServiceRetObject RegistrationRequest(PaymentRegistrationRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.RegistrationRequest(info));
            }

            internal static ABServiceRetObject RegistrationStatus(PaymentRegistrationRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.RegistrationStatus(info));
            }

            internal static ABServiceRetObject CreateOTPForTransaction(PaymentTransactionRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.CreateOTPForTransaction(info));
            }

            internal static ABServiceRetObject Transaction(PaymentTransactionRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.Transaction(info));
            }

            /// <summary>
            /// Declared without internal, so it is private and reachable only from inside this
            /// nested class.
            /// </summary>
            static ABServiceRetObject TransactionEnquiry(PaymentTransactionRequest info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.TransactionEnquiry(info));
            }

            /// <summary>
            /// The whole list goes to the integration call in one request, as given, with no
            /// filtering or splitting here.
            /// </summary>
            internal static ABServiceRetObject Payment_TransactionStatus(List<PaymentTransactionRequest> lstInfo)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.Payment_TransactionStatus(lstInfo));
            }

            internal static ABServiceRetObject Payment_GetStatement(PaymentGetStatement info)
            {
                return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.Payment_GetStatement(info));
            }

            /// <summary>
            /// version selects the payload shape. Version 1 expects JSON already shaped as
            /// Deposite_Callback_input. Version 2 expects the snake_case form that is mapped field
            /// by field below. Any other value reaches the unsupported-version check.
            /// </summary>
            internal static Integration.BankIntegration.ICICI.Deposite_Callback_output_main Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info, int version)
            {
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info received: " + ABConvert.ClassToJson(info), "ICICI_");
                if (info == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info is null", "");
                    return Deposite_ReturnDuplicate();
                }
                // The symmetric key arrives encrypted. It is first recovered with the certificate
                // in ECB mode, then used with the supplied iv to AES-decrypt encryptedData, whose
                // JsonDataTable holds the plain JSON payload.
                string sKey = Integration.BankIntegration.ICICI.DecryptUsingCertificate(info.encryptedKey, Integration.BankIntegration.ICICI.EncryptionMode.ECB);
                string infoJsonDT = AESDecrypt(info.encryptedData, sKey, info.iv).JsonDataTable;
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info after decrypt: " + ABConvert.ToString(infoJsonDT), "ICICI_");
                Deposite_Callback_input infoDataObj = null;
                if (version == 1)
                {
                    // A null result, whether from JsonToClass or from the as cast on a different
                    // type, is turned into a duplicate reply by the check below.
                    infoDataObj = ABConvert.JsonToClass(typeof(Deposite_Callback_input), infoJsonDT) as Deposite_Callback_input;
                    if (infoDataObj == null)
                    {
                        ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Unable to cast in class", "ICICI_");
                        return Deposite_ReturnDuplicate();
                    }
                }
                else if (version == 2)
                {
                    Deposite_Callback_input2 _infoDataObj2 = ABConvert.JsonToClass(typeof(Deposite_Callback_input2), infoJsonDT) as Deposite_Callback_input2;
                    if (_infoDataObj2 == null)
                    {
                        ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Unable to cast in class", "ICICI_");
                        return Deposite_ReturnDuplicate();
                    }
                    // Version 2 fields are copied into the version 1 shape so that everything
                    // after this branch handles a single type. unique_reference_number fills both
                    // BankInternalTransactionNumber and UTR.
                    infoDataObj = new Deposite_Callback_input();
                    infoDataObj.Amount = _infoDataObj2.transaction_amount;
                    infoDataObj.BankInternalTransactionNumber = _infoDataObj2.unique_reference_number;
                    infoDataObj.ClientAccountNo = _infoDataObj2.client_account_number;
                    infoDataObj.ClientCode = _infoDataObj2.client_code;
                    infoDataObj.Mode = _infoDataObj2.payment_mode;
                    infoDataObj.PayerAccNumber = _infoDataObj2.sender_account_number;
                    infoDataObj.PayerBankIFSC = _infoDataObj2.sender_ifsc_code;
                    infoDataObj.PayerName = _infoDataObj2.sender_name;
                    infoDataObj.PayerPaymentDate = _infoDataObj2.transaction_datetime;
                    infoDataObj.SenderRemark = _infoDataObj2.informational_message;
                    infoDataObj.UTR = _infoDataObj2.unique_reference_number;
                    infoDataObj.VirtualAccountNumber = _infoDataObj2.virtual_account_number;
                }
                // infoDataObj can still be null here only when version was neither 1 nor 2,
                // because both branches either assign it or return.
                if (infoDataObj == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Unsupported version: " + version, "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                // The date must be present before it is split and reordered; an empty or null
                // value would otherwise give too few parts.
                if (string.IsNullOrEmpty(infoDataObj.PayerPaymentDate))
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Payer payment date missing", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                // Slashes become hyphens, so dates written with either separator split the same
                // way.
                infoDataObj.PayerPaymentDate = ABConvert.ToString(infoDataObj.PayerPaymentDate.Replace("/", "-"));
                string[] payerPaymentDateSplitted = infoDataObj.PayerPaymentDate.Split('-');
                if (payerPaymentDateSplitted.Length < 3)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Payer payment date format not recognised", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                // Swaps the first two parts. For example, aa/bb/cccc becomes aa-bb-cccc and then
                // bb-aa-cccc. Anything after a third hyphen is dropped, while extra text inside
                // the third part, such as a time after a space, is kept.
                infoDataObj.PayerPaymentDate = payerPaymentDateSplitted[1] + "-" + payerPaymentDateSplitted[0] + "-" + payerPaymentDateSplitted[2];
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Class conversion: " + ABConvert.ClassToJson(infoDataObj), "ICICI_");
                // The normalised receipt is saved in the ERP. A null reply, a non-success
                // ReturnCode or a JsonDataTable that does not deserialize each ends in a duplicate
                // reply, with the reason only logged.
                LANRERIAServiceRetObject retObject = LANRERIAIntegration.SaveBankReceipt_FromICICI(infoDataObj);
                if (retObject == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Response is null from LANRERIA Integral ERP Application", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                if (retObject.ReturnCode != LANRERIAServiceError.Success)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), retObject.Message, "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "retObject.JsonDataTable: " + retObject.JsonDataTable, "ICICI_");
                Deposite_response_to_icici diData = ABConvert.JsonToClass(typeof(Deposite_response_to_icici), retObject.JsonDataTable) as Deposite_response_to_icici;
                if (diData == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Response from lanreria, not able to cast in icici response", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "retObject.JsonDataTable casted: " + retObject.JsonDataTable, "ICICI_");
                // Only a Code of exactly "11" in the ERP reply yields Deposite_ReturnOK. Any other
                // value, including null, gives the duplicate reply.
                if (diData.Code != "11")
                    return Deposite_ReturnDuplicate();
                return Deposite_ReturnOK();
            }

            /// <summary>
            /// OfferFetch is the only method in this class that reads stored configuration; the
            /// other two forward their input unchanged.
            /// </summary>
            internal static class ABICICI_InstaOD
            {
                internal static ABServiceRetObject OfferFetch(APIExtendedData apiData, FetchOfferInput input)
                {
                    string strError = "";
                    // Every null return from GetSetup sets a non-empty message. Passing this check
                    // therefore means setup is non-null and its urn can be read on the next line.
                    PaymentSetup setup = GetSetup(apiData, input.bank_id, input.user_id, out strError);
                    if (!string.IsNullOrWhiteSpace(strError))
                        return new ABServiceRetObject(APIReturnCode.DevExpressObjectDisposed, strError);
                    // Whatever urn the caller sent is overwritten with the configured value, so
                    // the forwarded request carries the stored one.
                    input.urn = setup.urn;
                    return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.InstaOD.OfferFetch(input));
                }

                internal static ABServiceRetObject FetchOfferLink(string account_no)
                {
                    return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.InstaOD.FetchOfferLink(account_no));
                }

                internal static ABServiceRetObject RedirectToICICIPlatform(RedirectToPlatform input)
                {
                    return FABDataService.ReturnFromIntegration(Integration.BankIntegration.ICICI.InstaOD.RedirectToICICIPlatform(input));
                }

                /// <summary>
                /// Runs a staged lookup: fetch the config record for this bank and user,
                /// deserialize its envelope, then deserialize config_value into PaymentSetup. Each
                /// failing stage returns null with a message. A record whose status is not Enabled
                /// is rejected even when it parses.
                /// </summary>
                static PaymentSetup GetSetup(APIExtendedData apiData, string bank_id, string user_id, out string strError)
                {
                    strError = "";

                    ABServiceRetObject ABServiceRetObjObj = FABConfigurationService.Display_Integration_Config(apiData, bank_id, user_id, Integration.AbIntegrationType.ICICI_InstaOD);

                    if (ABServiceRetObjObj == null || ABServiceRetObjObj.ReturnCode != APIReturnCode.Success)
                    {
                        strError = "Integration_Config not found";
                        return null;
                    }

                    AbIIntegrationConfigResponse setupInfo = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), ABServiceRetObjObj.JsonDataTable) as AbIIntegrationConfigResponse;

                    if (setupInfo == null)
                    {
                        strError = "Integration_Config not found";
                        return null;
                    }

                    // A disabled record gets its own message, so callers can tell it apart from a
                    // missing or unreadable one.
                    if (setupInfo.status != AbIntegrationConfigStatus.Enabled)
                    {
                        strError = "Bank not Register for Auto Payment";
                        return null;
                    }

                    // config_value is itself a JSON string inside the envelope, so a second
                    // deserialization is needed to reach the bank-specific fields.
                    PaymentSetup retValue = ABConvert.JsonToClass(typeof(PaymentSetup), setupInfo.config_value) as PaymentSetup;

                    if (retValue == null)
                    {
                        strError = "Integration_Config not found";
                        return null;
                    }

                    return retValue;
                }
            }
        }

        internal static class Axis
        {
            /// <summary>
            /// Follows the same steps as the version-1 path of the other Deposite_Callback:
            /// certificate-decrypted key, AES-decrypted payload, date reordering, ERP save and a
            /// check for the "11" code. It takes no version parameter and uses the same decryption
            /// and reply helpers from the statically imported class.
            /// </summary>
            internal static Integration.BankIntegration.ICICI.Deposite_Callback_output_main Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info)
            {
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info received: " + ABConvert.ClassToJson(info), "ICICI_");
                if (info == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info is null", "");
                    return Deposite_ReturnDuplicate();
                }
                string sKey = Integration.BankIntegration.ICICI.DecryptUsingCertificate(info.encryptedKey, Integration.BankIntegration.ICICI.EncryptionMode.ECB);
                string infoJsonDT = AESDecrypt(info.encryptedData, sKey, info.iv).JsonDataTable;
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "info after decrypt: " + ABConvert.ToString(infoJsonDT), "ICICI_");
                // Only the Deposite_Callback_input shape is accepted here. A payload in the
                // snake_case form, or one that does not deserialize, returns the duplicate reply.
                Deposite_Callback_input infoDataObj = ABConvert.JsonToClass(typeof(Deposite_Callback_input), infoJsonDT) as Deposite_Callback_input;
                if (infoDataObj == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Unable to cast in class", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                if (string.IsNullOrEmpty(infoDataObj.PayerPaymentDate))
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Payer payment date missing", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                infoDataObj.PayerPaymentDate = ABConvert.ToString(infoDataObj.PayerPaymentDate.Replace("/", "-"));
                string[] payerPaymentDateSplitted = infoDataObj.PayerPaymentDate.Split('-');
                if (payerPaymentDateSplitted.Length < 3)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Payer payment date format not recognised", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                // Same reordering as the other callback: the first two date parts swap, so
                // aa-bb-cccc becomes bb-aa-cccc, and parts after the third are discarded.
                infoDataObj.PayerPaymentDate = payerPaymentDateSplitted[1] + "-" + payerPaymentDateSplitted[0] + "-" + payerPaymentDateSplitted[2];
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Class conversion: " + ABConvert.ClassToJson(infoDataObj), "ICICI_");
                LANRERIAServiceRetObject retObject = LANRERIAIntegration.SaveBankReceipt_FromICICI(infoDataObj);
                if (retObject == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Response is null from LANRERIA Integral ERP Application", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                if (retObject.ReturnCode != LANRERIAServiceError.Success)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), retObject.Message, "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "retObject.JsonDataTable: " + retObject.JsonDataTable, "ICICI_");
                Deposite_response_to_icici diData = ABConvert.JsonToClass(typeof(Deposite_response_to_icici), retObject.JsonDataTable) as Deposite_response_to_icici;
                if (diData == null)
                {
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "Response from lanreria, not able to cast in icici response", "ICICI_");
                    return Deposite_ReturnDuplicate();
                }
                ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "retObject.JsonDataTable casted: " + retObject.JsonDataTable, "ICICI_");
                // The reply depends only on the Code field; a successful save with any code other
                // than "11" still answers with the duplicate reply.
                if (diData.Code != "11")
                    return Deposite_ReturnDuplicate();
                return Deposite_ReturnOK();
            }
        }

        internal static class HDFC
        {
            /// <summary>
            /// Fetches the payout configuration, passing empty strings for the bank and user ids.
            /// Unlike the InstaOD lookup, it does not check the Enabled status before deserializing
            /// config_value.
            /// </summary>
            internal static Integration.HDFC.Setup GetSetup(APIExtendedData apiData, out string strError)
            {
                strError = "";

                ABServiceRetObject retVal = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.HDFC_Payout);

                // A null reply and a non-success code share one message. strError is set before
                // every null return, so callers can test either the message or the returned
                // object.
                if (retVal == null || retVal.ReturnCode != APIReturnCode.Success)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                AbIIntegrationConfigResponse setupInfo = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), retVal.JsonDataTable) as AbIIntegrationConfigResponse;

                if (setupInfo == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                // As in the InstaOD lookup, config_value holds nested JSON that must be
                // deserialized separately into the setup type.
                Integration.HDFC.Setup retValue = ABConvert.JsonToClass(typeof(Integration.HDFC.Setup), setupInfo.config_value) as Integration.HDFC.Setup;

                if (retValue == null)
                {
                    strError = "Integration_Config not found";
                    return null;
                }

                return retValue;
            }
        }
    }
}
