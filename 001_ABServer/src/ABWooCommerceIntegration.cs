/*
 * Records a shop connection from a WooCommerce callback. The pipe-separated state value supplies
 * the enterprise, company, user and database for the data call. The shop value becomes both the
 * stored shop name and the consumer key inside a JSON setup blob. The save result goes back to the
 * caller, and any exception becomes a general API error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Reflection;
using static Integration.WooCommerceIntegration;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Integration;

namespace ABServer
{
    internal partial class ABWooCommerceIntegration
    {
        /// <summary>
        /// Callback function from WooCommerce after connection
        /// </summary>
        internal static ABServiceRetObject FentemexIntergrationCallback(string code, string hmac, string shop, string state, string timestamp)
        {
            // Code and hmac are logged only as empty or "***", so their values never reach the
            // log.
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "WooCommerceFentemexIntergrationCallback: code: " + (string.IsNullOrEmpty(code) ? "" : "***") + ", hmac: " + (string.IsNullOrEmpty(hmac) ? "" : "***") + ", shop: " + shop + ", state: " + state + ", timestamp: " + timestamp, "");

            try
            {
                var extendedData = new APIExtendedData();
                // For example, "E|C|U|D" yields enterprise E, company C, user U, database D. Fewer
                // than four parts throws here, and a null state throws too; the catch block
                // handles both.
                var stateArr = state.Split('|');
                extendedData.enterprise_id = stateArr[0];
                extendedData.company_id = stateArr[1];
                extendedData.user_id = stateArr[2];
                extendedData.db_name = stateArr[3];
                extendedData.api_key = "<API_KEY>";
                extendedData.master_type = AbMenuMaster.PRODUCT;

                var integrationSetup = new IntegrationSetup();
                integrationSetup.Consumer_Key = shop;

                var setDataInfo = new List<SetDataInfo>();
                // The parameters are positional for the SaveUpdate query: a fresh Guid, the
                // current time, the enterprise and company ids, an empty Guid, the shop, the
                // integration type, the setup JSON, then the shop again.
                setDataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_Integration_Config_Without_bank,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id, 0),
                    new QueryParamML(ParamTypeML.Guid, "", 0),
                    new QueryParamML(ParamTypeML.String, shop, 0),
                    new QueryParamML(ParamTypeML.Int, AbIntegrationType.WooCommerce.GetHashCode(), 0),
                    new QueryParamML(ParamTypeML.String, ABConvert.ClassToJson(integrationSetup), 0),
                    new QueryParamML(ParamTypeML.String, shop, 0)));

                // The SetData result is returned unchanged, so the caller sees the data layer's
                // own status.
                var retFromSetData = DataAccess.SetData(extendedData, setDataInfo);
                return retFromSetData;
            }
            catch (Exception ex)
            {
                // The exception message is logged and also embedded in the returned error text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralApiError, "API: WooCommerceFentemexIntergrationCallback" + Environment.NewLine + ex.Message.ToString());
            }
        }

    }
}
