/*
 * Loads a shop's WooCommerce integration setup from the configuration service and checks that its
 * API credentials are filled in.
 */
using ABGeneral;
using Integration;
using static Integration.WooCommerceIntegration;
using System.Web;

namespace ABServer
{
    partial class ABWooCommerceIntegration
    {
        /// <summary>
        /// On any failure, returns null and puts a message in strError. On success, strError is
        /// empty, so callers must test for null.
        /// </summary>
        private static IntegrationSetup GetSetup(APIExtendedData apiData,string shop_name, out string strError)
        {
            strError = "";
            ABServiceRetObject ret = FABConfigurationService.Display_Integration_Config(apiData, "", shop_name, AbIntegrationType.WooCommerce);
            if (ret == null || ret.ReturnCode != APIReturnCode.Success)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // The config record is JSON, and its config_value holds the setup as a second, nested
            // JSON string, so it is parsed twice.
            AbIIntegrationConfigResponse r = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), ret.JsonDataTable) as AbIIntegrationConfigResponse;
            if (r == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            IntegrationSetup setup = ABConvert.JsonToClass(typeof(IntegrationSetup), r.config_value) as IntegrationSetup;
            if (setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // Whitespace-only values count as missing. The key is checked first, so only the first
            // absent credential is reported.
            if (string.IsNullOrWhiteSpace(setup.Consumer_Key))
            {
                strError = "Consumer Key not define in setup";
                return null;
            }

            if (string.IsNullOrWhiteSpace(setup.Consumer_secret))
            {
                strError = "Consumer Secret not define in setup";
                return null;
            }

            return setup;
        }
    }
}
