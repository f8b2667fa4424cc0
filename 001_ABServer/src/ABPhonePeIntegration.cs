/*
 * Connects bills to the PhonePe gateway: it creates payment links and QR codes, verifies payments,
 * and records each in the log_payment_link table. Every entry point first loads the gateway setup
 * through GetSetup and stops with Missing_IntegrationSetup if that fails. A gateway result other
 * than Success is passed back through FABDataService.ReturnFromIntegration. Link and QR results
 * are logged with the PhonePe link type and the bill or transaction id. VerifyPayment reads that
 * log row back and stores the gateway reference in payment_received_id, so a repeat check is
 * answered from the database without calling PhonePe.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;

using ABGeneral;
using Integration;

namespace ABServer
{
    /// <summary>
    /// Stateless helpers. Nothing is kept between calls, and each method reloads the integration
    /// configuration on every call.
    /// </summary>
    internal static class ABPhonePeIntegration
    {

        /// <summary>
        /// Takes the PayTM-shaped input, copies amount, customer mobile and bill id into a PhonePe
        /// request, and calls the gateway. It logs the outcome and returns the gateway's
        /// JsonDataTable.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject GenerateLink(APIExtendedData apiData, Integration.PayTMIntegration.LinkGenerationInput info)
        {
            Integration.PhonePeIntegration.LinkGenerationInput LinkInfo = new Integration.PhonePeIntegration.LinkGenerationInput();
            LinkInfo.amount = info.amount;
            LinkInfo.mobile_no = info.customer_mobile;
            // The bill id doubles as the gateway transaction id. VerifyPayment later passes the
            // same bill id to PhonePe and matches the log row on vid.
            LinkInfo.transaction_id = info.bill_id;
            string strError = "";
            Integration.PhonePeIntegration.IntegrationSetup integSetup = GetSetup(apiData, out strError);
            // GetSetup reports failure only through a non-empty strError, so the message is tested
            // here rather than the returned object.
            if (!string.IsNullOrWhiteSpace(strError))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Missing_IntegrationSetup, strError);
            Integration.IntegrationRetObject integRet = Integration.PhonePeIntegration.GeneratePaymentLink(LinkInfo, integSetup);
            if (integRet == null || integRet.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(integRet);

            // Save in database
            dynamic jobj = ABConvert.JsonToDynamicObject(integRet.Message);

            // One log row: a fresh Guid key, the local time, enterprise and company, the caller's
            // vtype, and the PhonePe link type as its enum integer. It also holds the bill id, the
            // amount as a double, the customer, and the gateway's transactionId taken from the
            // response message.
            List<SetDataInfo> setInfoList = new List<SetDataInfo>();
            setInfoList.Add(
                  new SetDataInfo(
                     ABGeneral.DatabaseType.Online,
                     DataAccess.SetQuerySubType.SaveLogPaymentLink,
                     new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, info.vtype),
                        new QueryParamML(ParamTypeML.Int, ABGeneral.AbPaymentLink.PhonePe.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, info.bill_id),
                        new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.Decimal, ABGeneral.ABConvert.ToDouble(info.amount)),
                        new QueryParamML(ParamTypeML.Guid, info.customer_id),
                        new QueryParamML(ParamTypeML.String, jobj.transactionId),
                        new QueryParamML(ParamTypeML.String,info.bill_id),
                        new QueryParamML(ParamTypeML.String, "", 250)
                     }
                  )
           );

            // A failed log write is returned in place of the gateway data.
            ABGeneral.ABServiceRetObject retSave = DataAccess.SetData(apiData, setInfoList);
            // A null save result is turned into ExecuteFailed so the caller never receives null.
            if ((retSave == null) || (retSave.ReturnCode != APIReturnCode.OK)) return retSave ?? new ABGeneral.ABServiceRetObject(APIReturnCode.ExecuteFailed, "Error");


            // Only the gateway's JsonDataTable goes back to the caller. The Message parsed above
            // is used just for the log row.
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Success, "");
            retObj.JsonDataTable = integRet.JsonDataTable;

            return retObj;
        }

        /// <summary>
        /// Runs a chain of checks that each set strError and return null: the configuration must
        /// load with Success, deserialize, and contain a config_value that parses as PhonePe setup
        /// with a non-blank store_id and terminal_id.
        /// </summary>
        private static PhonePeIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {
            strError = "";

            ABGeneral.ABServiceRetObject retConf = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.PhonePe);
            if (retConf == null || retConf.ReturnCode != ABGeneral.APIReturnCode.Success)
            {
                strError = "Integration_Config not found";
                return null;
            }

            ABGeneral.AbIIntegrationConfigResponse configObj = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIIntegrationConfigResponse), retConf.JsonDataTable) as ABGeneral.AbIIntegrationConfigResponse;
            if (configObj == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            Integration.PhonePeIntegration.IntegrationSetup integSetup = ABGeneral.ABConvert.JsonToClass(typeof(Integration.PhonePeIntegration.IntegrationSetup), configObj.config_value) as Integration.PhonePeIntegration.IntegrationSetup;
            if (integSetup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            if (string.IsNullOrWhiteSpace(integSetup.store_id))
            {
                strError = "Store ID not define in setup";
                return null;
            }

            if (string.IsNullOrWhiteSpace(integSetup.terminal_id))
            {
                strError = "Terminal ID not define in setup";
                return null;
            }

            // Production mode is set here whatever the stored configuration says.
            integSetup.is_production = true;
            return integSetup;
        }

        /// <summary>
        /// Finds the PhonePe log row for the bill in this company. If a payment id is already
        /// stored, it returns that id; otherwise it asks the gateway, saves the reference, and
        /// returns it with the amount. The setup is loaded only to confirm it exists, because the
        /// gateway call takes just the bill id.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject VerifyPayment(APIExtendedData apiData, string bill_id, bool verify_for_link_payment)
        {
            string strError = "";
            string strCondition = "";
            GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Missing_IntegrationSetup, strError);

            // First Check if payment already verified
            int linkpaymenttype = AbPaymentLink.PhonePe.GetHashCode();
            // A null bill_id becomes an empty string and is escaped before being placed in the
            // query text. The same escaped value is reused in the later update.
            string safeBillId = MySql.Data.MySqlClient.MySqlHelper.EscapeString(bill_id ?? "");
            string strQuery = "select resp_ref_no as link_id, amount, payment_received_id " +
                              " from log_payment_link " +
                              " where company_id = '" + apiData.company_id + "' and vid = '" + safeBillId + "' and payment_link_type = " + linkpaymenttype;
            DataSet ds = FABDataService.GetMisc(apiData, strQuery, ABGeneral.DatabaseType.Online, out strCondition, true);
            // No matching log row, meaning no link was generated for this bill, is reported as
            // "Invalid bill_id".
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Missing_IntegrationSetup, "Invalid bill_id");

            ABGeneral.ABServiceRetObject retObject = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Success, "");

            // Only the first matching row is read, even if several logs exist for the bill.
            DataRow dr = ds.Tables[0].Rows[0];
            PayTMIntegration.PaymentVerification verificationInfo = null;
            // A non-blank payment_received_id marks the bill as already verified. The stored id
            // and amount are returned without contacting PhonePe.
            if (!string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(dr["payment_received_id"])))
            {
                // Already verified, build the Verification object from the stored data
                verificationInfo = new PayTMIntegration.PaymentVerification();
                verificationInfo.auth_code = ABGeneral.ABConvert.ToString(dr["payment_received_id"]);
                verificationInfo.amount = ABGeneral.ABConvert.ToDouble(dr["amount"]);
                retObject.JsonDataTable = ABGeneral.ABConvert.ClassToJson(verificationInfo);
                return retObject;
            }

            // A non-success result here leaves the log row unchanged, so a later call will query
            // the gateway again.
            Integration.IntegrationRetObject integRet = Integration.PhonePeIntegration.VerifyPayment(bill_id);
            if (integRet == null || integRet.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(integRet);

            // Save in database
            dynamic jobj = ABConvert.JsonToDynamicObject(integRet.Message);

            // PhonePe's reference of the payment (providerReferenceId) is escaped the same way before
            // it goes into the update text. A missing value is stored as an empty string.
            string txnId = MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABGeneral.ABConvert.ToString((object)jobj.providerReferenceId) ?? "");
            // The update's result is not read. The response below is built from the gateway data
            // alone.
            FABDataService.ExecuteMisc(apiData,
                "update log_payment_link set payment_received_id = '" + txnId + "' " +
                " where company_id = '" + apiData.company_id + "'" +
                " and vid = '" + safeBillId + "' " +
                " and payment_link_type = " + linkpaymenttype, ABGeneral.DatabaseType.Online);

            retObject = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Success, "");

            verificationInfo = new PayTMIntegration.PaymentVerification();
            // The caller receives the unescaped reference, while the database received the escaped
            // form.
            verificationInfo.auth_code = ABGeneral.ABConvert.ToString((object)jobj.providerReferenceId);
            verificationInfo.amount = ABConvert.ToDouble(jobj.amount);
            retObject.JsonDataTable = ABGeneral.ABConvert.ClassToJson(verificationInfo);

            return retObject;
        }

        /// <summary>
        /// Unlike GenerateLink, this takes the PhonePe input directly and gets the menu type and
        /// customer as separate arguments for the log row.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject GenerateQRCode(APIExtendedData apiData, Integration.PhonePeIntegration.LinkGenerationInput info, AbMenuMaster vtype, string customer_id)
        {
            string strError = "";
            Integration.PhonePeIntegration.IntegrationSetup integSetup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Missing_IntegrationSetup, strError);
            Integration.IntegrationRetObject integRet = Integration.PhonePeIntegration.GenerateQRCode(info, integSetup);
            if (integRet == null || integRet.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(integRet);

            // Save in database
            List<SetDataInfo> setInfoList = new List<SetDataInfo>();
            // Queued first, this removes earlier rows for the same transaction id that carry the
            // Paytm link type. The PhonePe row is then inserted in the same SetData call, in list
            // order.
            setInfoList.Add(
                  new SetDataInfo(
                     ABGeneral.DatabaseType.Online,
                     DataAccess.SetQuerySubType.ExecuteMisc,
                     new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete from log_payment_link where enterprise_id='"
                     + apiData.enterprise_id + "' and company_id='" + apiData.company_id
                     + "' and vid='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(info.transaction_id ?? "") + "' and payment_link_type = " + AbPaymentLink.Paytm.GetHashCode())
                  )
            );

            // The QR response supplies qrString for the log, and the whole parsed object is
            // serialized into the last parameter, sized 250.
            dynamic jobj = ABConvert.JsonToDynamicObject(integRet.Message);
            setInfoList.Add(
                  new SetDataInfo(
                     ABGeneral.DatabaseType.Online,
                     DataAccess.SetQuerySubType.SaveLogPaymentLink,
                     new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, ABGeneral.AbPaymentLink.PhonePe.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, info.transaction_id),
                        new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.Decimal, ABGeneral.ABConvert.ToDouble(info.amount)),
                        new QueryParamML(ParamTypeML.Guid, customer_id),
                        new QueryParamML(ParamTypeML.String, jobj.qrString),
                        new QueryParamML(ParamTypeML.String,info.transaction_id),
                        new QueryParamML(ParamTypeML.String, ABGeneral.ABConvert.ClassToJson(jobj), 250)
                     }
                  )
           );

            ABGeneral.ABServiceRetObject retOjb = new ABGeneral.ABServiceRetObject(APIReturnCode.Success, "");
            // The save result replaces the success object built just above, so the caller sees the
            // database return code.
            retOjb = DataAccess.SetData(apiData, setInfoList);
            // The serialized gateway response is attached to the save result, which is what the
            // caller uses to render the QR code.
            retOjb.JsonDataTable = ABGeneral.ABConvert.ClassToJson(jobj);
            return retOjb;
        }
    }
}
