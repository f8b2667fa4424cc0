/*
 * Two service calls for asset transfers, both handing off to FABDataService under the
 * AssetTransfer menu. Display passes the id straight through. Save first resolves the caller's
 * extended data, and any exception is logged and turned into an InError result.
 */
using ABGeneral;
using System;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        public ABServiceRetObject Display_AssetTransfer(string id)
        {            
            return FABDataService.Display_AssetTransfer(id, AbMenuMaster.AssetTransfer);
        }
        public ABServiceRetObject SaveUpdate_AssetTransfer(bool is_new_mode, AbIAssetTransfer asset_transfer)
        { 
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            try
            {
                // When no extended data can be resolved, the prepared InError result is returned
                // and nothing is saved.
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;

                return FABDataService.SaveUpdate_AssetTransfer(ExtData, AbMenuMaster.AssetTransfer, is_new_mode, asset_transfer);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: SaveUpdate_AssetTransfer" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
