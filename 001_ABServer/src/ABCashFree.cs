/*
 * Wraps CashFree integration calls for the service layer. Each method first loads the company's
 * CashFree setup through GetSetup, which reads the stored integration configuration and decodes it
 * in two stages. If any stage fails, the method returns a CustomError with that message and makes
 * no CashFree call. Otherwise it passes its arguments and the setup to the matching
 * Integration.CashFree method and converts the result with FABDataService.ReturnFromIntegration.
 * No state is kept between calls, so the configuration is read again on every request.
 */
using ABGeneral;

namespace ABServer
{
    internal static class ABCashFree
    {
        /// <summary>
        /// The config row's JSON is decoded into AbIIntegrationConfigResponse, and its config_value
        /// string is then decoded again into the CashFree setup. A null at any step returns null
        /// with the same message, so callers can test either the message or the result.
        /// </summary>
        private static Integration.CashFree.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {            
            strError = "";

            // Empty strings go in the two middle arguments. A missing row or a non-Pass code ends
            // the lookup here.
            ABServiceRetObject retObject = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.CashFree);
            if (retObject == null || retObject.ReturnCode != APIReturnCode.Pass)
            {
                strError = "Integration_Config not found";
                return null;
            }

            AbIIntegrationConfigResponse response = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), retObject.JsonDataTable) as AbIIntegrationConfigResponse;
            if(response == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            Integration.CashFree.IntegrationSetup result = ABConvert.JsonToClass(typeof(Integration.CashFree.IntegrationSetup), response.config_value) as Integration.CashFree.IntegrationSetup;
            if(result == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            return result;
        }

        internal static ABServiceRetObject GetBalance(APIExtendedData apiData)
        {
            string strError = "";
            Integration.CashFree.IntegrationSetup setup = GetSetup(apiData, out strError);
            // GetSetup sets strError whenever it returns null, so this test also keeps a null
            // setup from reaching the integration call.
            if(!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strError);
            }

            return FABDataService.ReturnFromIntegration(Integration.CashFree.GetBalance(setup));
        }

        internal static ABServiceRetObject SelfWithdrawl(APIExtendedData apiData, string withdrawalId, double amount, string remarks)
        {
            string strError = "";
            Integration.CashFree.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strError);
            }

            return FABDataService.ReturnFromIntegration(Integration.CashFree.SelfWithdrawl(withdrawalId, amount, remarks, setup));
        }

        internal static ABServiceRetObject AddBeneficiery(APIExtendedData apiData, Integration.CashFree.AddBeneficieryInfo info)
        {
            string strError = "";
            Integration.CashFree.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strError);
            }

            return FABDataService.ReturnFromIntegration(Integration.CashFree.AddBeneficiery(info, setup));
        }

        internal static ABServiceRetObject GetBeneficieryID(APIExtendedData apiData, string bankAccount, string ifsc)
        {
            string strError = "";
            Integration.CashFree.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strError);
            }

            return FABDataService.ReturnFromIntegration(Integration.CashFree.GetBeneficieryID(bankAccount, ifsc, setup));
        }

        internal static ABServiceRetObject Transfer(APIExtendedData apiData, Integration.CashFree.TransferInfo info)
        {
            string strError = "";
            Integration.CashFree.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strError);
            }

            return FABDataService.ReturnFromIntegration(Integration.CashFree.Transfer(info, setup));
        }
    }
}
