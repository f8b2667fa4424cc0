/*
 * Handles a shop's install callback. It checks the request's hmac against the full query string
 * and exchanges the code for an access token. It then splits the pipe-separated state into tenant
 * identifiers and saves the shop name and token as an integration config row. Each failure comes
 * back as an ABServiceRetObject with a return code and message instead of an exception.
 */
using Integration;
using System;
using ABGeneral;
using System.Collections.Generic;
using System.Data.SqlClient;
using static Integration.ShopifyIntegration;

namespace ABServer
{
    internal static partial class ABShopifyIntegration
    {
        #region Integration
        internal static ABGeneral.ABServiceRetObject FentemexIntergrationCallback(string code, string hmac, string shop, string state, string timestamp)
        {
            // The code is masked as *** in the log, while hmac, shop, state and timestamp are
            // logged as received.
            ABLogger.LogInfo(null, System.Reflection.MethodBase.GetCurrentMethod(), "ShopifyFentemexIntergrationCallback: code: ***, hmac: " + hmac + ", shop: " + shop + ", state: " + state + ", timestamp: " + timestamp, "Shopify");
            // The hmac is checked against the raw query of the current web request, not only
            // against the bound parameters, so this relies on WebOperationContext.Current being
            // set.
            if (!IsValidCallback(shop, hmac, System.Web.HttpUtility.ParseQueryString(System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.Query)))
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidInput, "API: ShopifyFentemexIntergrationCallback" + Environment.NewLine + "hmac does not match");
            }
            // The token exchange runs before state is parsed, and a null or empty token stops the
            // call here with Failed.
            var accessToken = GetAuthToken(shop, code);
            if (string.IsNullOrEmpty(accessToken))
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Failed, "API: ShopifyFentemexIntergrationCallback" + Environment.NewLine + "No access token for the code of " + shop);
            }
            var ret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Unknown, "Error");
            try
            {
                APIExtendedData extData = new APIExtendedData();
                // State must hold at least four '|' parts in the order enterprise, company, user,
                // database; "e|c|u|db" fills all four, while fewer parts or a null state throw and
                // end in the catch below.
                var BrokenSt= state.Split('|');

                extData.enterprise_id = BrokenSt[0];
                extData.company_id =BrokenSt[1];
                extData.user_id = BrokenSt[2];
                extData.db_name = BrokenSt[3];
                extData.api_key = "API_KEY_PLACEHOLDER";
                extData.master_type = ABGeneral.AbMenuMaster.ShopifyConnection_acm;

                IntegrationSetup setupData = new IntegrationSetup();
                setupData.shop_name = shop;
                setupData.auth_token = accessToken;
                // The shop name and token, serialized to JSON, become the stored connection info.
                string connData = ABGeneral.ABConvert.ClassToJson(setupData);
                List<SetDataInfo> lstData = new List<SetDataInfo>();
                #region Save in Database
                // Parameters are positional: new row id, current time, enterprise, company, empty
                // branch, shop as connection id, the enum's numeric value, the JSON connection
                // data and the shop again.
                lstData.Add(new SetDataInfo(ABGeneral.DatabaseType.Online,
                   DataAccess.SetQuerySubType.SaveUpdate_Integration_Config_Without_bank,
                   new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(),0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now,0),
                            new QueryParamML(ParamTypeML.Guid, extData.enterprise_id,0),
                            new QueryParamML(ParamTypeML.Guid,extData.company_id,0),
                            new QueryParamML(ParamTypeML.Guid,"",0), //Branch Id
                            new QueryParamML(ParamTypeML.String,shop,0), //Connection Id
                            new QueryParamML(ParamTypeML.Int,Integration.AbIntegrationType.Shopify.GetHashCode() ,0),//Set Int Reference Type- As Operation Type 
                            new QueryParamML(ParamTypeML.String,connData,0),//Conn Info
                            new QueryParamML(ParamTypeML.String,shop ,0)
                   }
                   ));
                // The result of SetData is returned unchanged.
                ret = DataAccess.SetData(extData, lstData);
                #endregion

                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is logged and returned as Unknown carrying its message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Unknown, "API: ShopifyFentemexIntergrationCallback" + Environment.NewLine + ex.Message.ToString());
            }
         }
        #endregion
    }
}
