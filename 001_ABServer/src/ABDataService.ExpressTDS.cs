/*
 * Service entry points for Express TDS: OTP request and signup, saving the integration setup,
 * login, and the return, payment and transaction calls. Most methods pass straight through to
 * ABExpressTDSIntegration. SaveExpressTDSConfig and ExpressTDS_Login first resolve the caller's
 * APIExtendedData and stop with its result when none is found.
 */
using System.Collections.Generic;


using ABGeneral;

using Integration;

namespace ABServer
{
    partial class ABDataService
    {

        /// <summary>
        /// Only null inputs are rejected before the OTP request is passed on.
        /// </summary>
        public ABServiceRetObject ExpressTDS_GetOTPForSignup(string mobile_no, string email)
        {
            if (mobile_no == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: mobile_no");
            }
            if (email == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: email");
            }

            return ABExpressTDSIntegration.GetOTPForSignup(mobile_no, email);
        }

        public ABServiceRetObject SaveExpressTDSConfig(Integration.ExpressTDSIntegration.IntegrationSetup info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: info");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "");

            APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
            if (exData == null)
            {
                return retObject;
            }
            // Saving the setup is refused on an expired subscription; ExpressTDS_Login makes no
            // such check.
            if (FABDataService.IsSubscriptionExpired(exData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            // Saving runs in two steps: SaveUpdate_Integration_Config takes info as JSON and adds
            // entries to col, then DataAccess.SetData applies col. If the first step fails,
            // SetData is not called.
            List<SetDataInfo> col = new List<SetDataInfo>();
            retObject = FABConfigurationService.SaveUpdate_Integration_Config(exData, "", "", AbIntegrationType.ExpressTDS, ABConvert.ClassToJson(info), col);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            retObject = DataAccess.SetData(exData, col);
            return retObject;
        }

        public ABServiceRetObject ExpressTDS_Signup(Integration.ExpressTDSIntegration.IntegrationSetup info, string otp, string otp_verification_id)
        {
            return ABExpressTDSIntegration.ExpressTDS_Signup(info, otp, otp_verification_id);
        }

        public ABServiceRetObject ExpressTDS_GetTDSReturnDetail()
        {
            return ABExpressTDSIntegration.ExpressTDS_GetTDSReturnDetail();
        }

        public ABServiceRetObject ExpressTDS_GetTDSPaymentDetail()
        {
            return ABExpressTDSIntegration.ExpressTDS_GetTDSPaymentDetail();
        }

        public ABServiceRetObject ExpressTDS_AddTransaction(string from_date, string to_date)
        {
            return ABExpressTDSIntegration.ExpressTDS_AddTransaction(from_date, to_date);
        }

        /// <summary>
        /// Reads the stored setup through ABExpressTDSIntegration.GetSetup and logs in directly,
        /// with no hosted-mode relay; on success the login result's JsonDataTable is returned.
        /// </summary>
        public ABServiceRetObject ExpressTDS_Login()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "");

            APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
            if (exData == null)
            {
                return retObject;
            }
            string btransLog = "";
            var setup = ABExpressTDSIntegration.GetSetup(exData, out btransLog);
            if (!string.IsNullOrWhiteSpace(btransLog))
            {
                return new ABServiceRetObject(APIReturnCode.Error, btransLog);
            }

            IntegrationRetObject integrationRetObject = Integration.ExpressTDSIntegration.Login(setup.mobile_no, setup.password);
            if (integrationRetObject.ReturnCode != Integration.IntegrationReturnCode.OK)
            {
                // The integration message is appended right after the fixed text with no
                // separator.
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid login credential to Express TDS" + integrationRetObject.Message);
            }
            retObject.JsonDataTable = integrationRetObject.JsonDataTable;

            return AbGeneralFunction.ReturnOK(retObject);
        }

    }
}
