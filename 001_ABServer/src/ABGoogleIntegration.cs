/*
 * Looks up a location for a longitude and latitude through the Google integration, using the API
 * key from the caller's company general setup. Checks before the call return GENERAL_ERROR with a
 * message, a non-OK integration result is fail-logged and converted, and success wraps the
 * integration's JsonDataTable in an OK result.
 */
using ABGeneral;
using Integration;
          
namespace ABServer
{
    internal static class ABGoogleIntegration
    {
        internal static ABServiceRetObject GetLocation(APIExtendedData apiData, string longitude, string latitude)
        {
            if (apiData == null)
            {
                return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "apiData is null");
            }

            AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            if (generalSetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "Unable to get GeneralSetup ");
            }
            if (string.IsNullOrWhiteSpace(generalSetup.google_api_key))
            {
                return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "google_api_key missing");
            }

            // Longitude and latitude are passed on unchanged in that order, with no format checks
            // here.
            IntegrationRetObject googleRet = GoogleIntegration.GetLocation(generalSetup.google_api_key, longitude, latitude);
            if (googleRet == null)
            {
                return FABDataService.ReturnFromIntegration(googleRet);
            }
            if (googleRet.ReturnCode != IntegrationReturnCode.OK)
            {
                // Only a non-OK integration result reaches the fail log; the setup checks above
                // return without logging.
                FABUtilityService.SaveFailLog(apiData, AbMiscFailLogType.MISC_FAIL_OTHER, googleRet.Message);
                return FABDataService.ReturnFromIntegration(googleRet);
            }

            return new ABServiceRetObject(APIReturnCode.OK, string.Empty)
            {
                JsonDataTable = googleRet.JsonDataTable
            };
        }
    }
}
