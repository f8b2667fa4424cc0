/*
 * Builds GST return workbooks from sales and purchase data and exchanges them with an external GST
 * filing service. It also handles account signup and captcha retrieval for that service. Signup,
 * GetCaptcha, UploadGSTR1 and UploadGSTR2 each branch on the hosted-mode check. When hosted, they
 * call Integration.ExpressGSTIntegration directly and log in for a token where an operation needs
 * one. Otherwise they post a compact JSON request to a relay endpoint through postData: an
 * api_type name, the setup as a nested object, and a pipe-joined info string. They then
 * deserialize the reply as an IntegrationRetObject. Apart from Signup, which saves the setup,
 * these methods read the stored setup through GetSetup, and the uploads also resolve the mapped
 * service company through GetCompanyID. In hosted mode the uploads build the file first with
 * GenerateGSTR1ExcelFile or GenerateGSTR2ExcelFile, which copy a template and write one table per
 * populated section into it.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.NetworkInformation;

using System.ServiceModel.Web;
using System.IO;
using System.Reflection;
using System.Web;



using System.Data;
using System.Linq;
using System.Net.Cache;
using System.Xml;
using System.Net.Mail;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using ABGeneral;
using Integration;
using SendGrid;

namespace ABServer
{
    /// <summary>
    /// Builds the GST return workbooks and talks to the Express GST service. Every public entry
    /// point runs in one of two modes. In hosted mode (IsCalveriaHostedMode) it calls
    /// Integration.ExpressGSTIntegration directly. Otherwise it forwards a JSON request through
    /// postData to the relay server and reads back an IntegrationRetObject.
    /// </summary>
    internal static class ABExpressGSTIntegration
    {
        /// <summary>
        /// Registers the company with the filing service using an OTP and its verification id, then
        /// stores the setup the service returns as this company's express_gst integration config.
        /// The legal name sent to the service is the company name from the basic setup, not a value
        /// from the caller. The steps run in order: resolve the request context, check the
        /// subscription, sign up through the hosted or relay path, then persist. A failure at any
        /// step returns at once with its own code and message, and nothing is saved.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Signup(Integration.ExpressGSTIntegration.IntegrationSetup info, string otp, string otp_verification_id)
        {
            // Default failure result, returned unchanged if the request context cannot be
            // resolved.
            ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.APIError, "Error");

            // The request context identifies the enterprise and company, so every later lookup and
            // save depends on it. A null here ends the call before any external request is made.
            APIExtendedData apiData = APIExtendedData.GetExtendedData(rt, false, "");
            if (apiData == null)
            {
                return rt;
            }

            // An expired subscription is rejected before the filing service is contacted, so no
            // signup attempt is made for it.
            if (FABDataService.IsSubscriptionExpired(apiData) == true)
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }

            IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.APIError, "Error");

            // The company name read here becomes the legal name passed to the service in both
            // modes.
            ABGeneral.ABCompanyBasicSetup companyData = ServerStatic.GetCompanyBasicSetup(apiData);
            string legalName = companyData.company_name;

            // Hosted mode calls the integration library in-process. The else branch forwards the
            // same inputs through the relay endpoint and must rebuild an IntegrationRetObject from
            // the JSON reply.
            if (FABDataService.IsCalveriaHostedMode() == true)
            {
                retObj = Integration.ExpressGSTIntegration.Signup(info, otp, otp_verification_id, legalName);
            }
            else
            {
				dynamic request = new JObject();

				request.api_type = "ExpressGST_Signup";
				// The setup JSON is parsed and added as a nested JSON object instead of a string.
				request.setup = JToken.Parse(ABConvert.ClassToJson(info));
                // The three values are joined with "|" into one field, in the order otp,
                // verification id, legal name. For example, otp 123456, id abc and name Acme give
                // "123456|abc|Acme".
                request.info = otp + "|" + otp_verification_id + "|" + legalName;

				// Setup is already a nested object, so the serialized text is sent with its
				// escaping intact.
				string jsonData = ((string)request.ToString(Newtonsoft.Json.Formatting.None));
				// The reply is expected to be the JSON form of an IntegrationRetObject. A blank
				// reply and one that cannot be deserialized are reported separately, and the
				// second includes the raw reply text for diagnosis.
				string jsonReturn = FABDataService.postData("ExpressGST_FromFentemexServer", jsonData, "ABDataService", true);

				if (string.IsNullOrWhiteSpace(jsonReturn) == true)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Blank response from ExpressGST_FromFentemexServer");
				}

				retObj = ABConvert.JsonToClass(typeof(IntegrationRetObject), jsonReturn) as IntegrationRetObject;

				if (retObj == null)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Unable to cast response in IntegrationRetObject " + jsonReturn);
				}
			}

            // Only the hosted branch can reach this point with a null result, because the relay
            // branch already returns on a null cast.
            if (retObj == null)
            {
                return new ABServiceRetObject(APIReturnCode.APIError, "Null Response");
            }

            // The service's own message is passed back to the caller, but the code is folded into
            // APIError.
            if (retObj.ReturnCode != IntegrationReturnCode.NoError)
            {
                return new ABServiceRetObject(APIReturnCode.APIError, retObj.Message);
            }

			// The same list object is handed first to the config save and then to
			// DataAccess.SetData. A non-success result from the save stops the second step.
			List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();

			// retObj.JsonDataTable holds the setup returned by the service. It is stored as the
			// express_gst config, which GetSetup later reads back and deserializes as an
			// IntegrationSetup.
			rt = FABConfigurationService.SaveUpdate_Integration_Config(apiData, "", "", AbIntegrationType.express_gst, retObj.JsonDataTable, setDataInfoList);
			if (rt.ReturnCode != APIReturnCode.NoError)
			{
				return rt;
			}

			rt = DataAccess.SetData(apiData, setDataInfoList);

			return rt;
		}


		/// <summary>
		/// Fetches a captcha from the filing service using the stored setup. It returns the captcha
		/// data in JsonDataTable and JsonDataTableExtn and the login token in JsonDataTableExtn2,
		/// so the caller can pair the captcha with the session that produced it.
		/// </summary>
		internal static ABGeneral.ABServiceRetObject GetCaptcha()
		{
			ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.APIError, "Error");

			APIExtendedData apiData = APIExtendedData.GetExtendedData(rt, false, "");
			if (apiData == null)
			{
				return rt;
			}

			string error_inner = "";
			// GetSetup signals failure only through the error text, so that text is checked, not
			// the returned object.
			Integration.ExpressGSTIntegration.IntegrationSetup setup = GetSetup(apiData, out error_inner);

			if (string.IsNullOrWhiteSpace(error_inner) == false)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, error_inner);
			}

			IntegrationRetObject retObjResponse = new IntegrationRetObject(IntegrationReturnCode.APIError, "Error");
			string login_token = "";

			// In hosted mode the token comes from a separate login call and is then used to
			// request the captcha. In relay mode one request does both, and the token arrives in
			// JsonDataTableExtn2 of the relay reply.
			if (FABDataService.IsCalveriaHostedMode() == true)
			{
				// A login failure returns here with a credential-specific message, before any
				// captcha request.
				retObjResponse = Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);

				if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Invalid login credential to Express GST: " + retObjResponse.Message);
				}
				// A successful login carries the session token in JsonDataTable.
				login_token = retObjResponse.JsonDataTable;

				retObjResponse = Integration.ExpressGSTIntegration.Captcha(login_token);
			}
			else
			{
				dynamic request = new JObject();

				request.api_type = "ExpressGST_GetCaptcha";
				request.setup = JToken.Parse(ABConvert.ClassToJson(setup));
				request.info = "";

				string jsonData = ((string)request.ToString(Newtonsoft.Json.Formatting.None));
				string jsonReturn = FABDataService.postData("ExpressGST_FromFentemexServer", jsonData, "ABDataService", true);

				if (string.IsNullOrWhiteSpace(jsonReturn) == true)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Blank response from ExpressGST_FromFentemexServer");
				}

				retObjResponse = ABConvert.JsonToClass(typeof(IntegrationRetObject), jsonReturn) as IntegrationRetObject;

				if (retObjResponse == null)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Unable to cast response in IntegrationRetObject " + jsonReturn);
				}

				// The token is taken from the reply before its return code is checked, but it is
				// used only if the check below passes.
				login_token = retObjResponse.JsonDataTableExtn2;
			}

			// This check covers the captcha result in both modes. In hosted mode it runs after the
			// login check has already passed.
			if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Invalid Captcha Response: " + retObjResponse.Message);
			}

			// JsonDataTableExtn2 carries the token obtained in whichever mode ran, so callers read
			// it from the same place in both cases.
			ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.NoError, "")
			{
				JsonDataTable = retObjResponse.JsonDataTable,
				JsonDataTableExtn = retObjResponse.JsonDataTableExtn,
				JsonDataTableExtn2 = login_token
			};
			return retObj;
		}

        /// <summary>
        /// Loads the express_gst integration config for the current company and deserializes its
        /// config_value into an IntegrationSetup. Each of the three failure points (no config
        /// record, an unreadable config response, an unreadable setup) returns null with the same
        /// "Integration_Config not found" text. Success returns a non-null setup with strError left
        /// empty, so callers can test either one.
        /// </summary>
        internal static Integration.ExpressGSTIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {
            Integration.ExpressGSTIntegration.IntegrationSetup setup = null;

            strError = "";

            // Empty strings are passed for the two middle arguments of the display call; the
            // integration type is what selects the record.
            ABServiceRetObject configData = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.express_gst);

            if (configData == null || configData.ReturnCode != APIReturnCode.NoError)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // The config arrives as JSON in JsonDataTable, and the setup itself is a second JSON
            // string nested in config_value, so it is parsed twice.
            ABGeneral.AbIIntegrationConfigResponse integResopnse = ABConvert.JsonToClass(typeof(ABGeneral.AbIIntegrationConfigResponse), configData.JsonDataTable) as ABGeneral.AbIIntegrationConfigResponse;

            if (integResopnse == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            setup = ABConvert.JsonToClass(typeof(Integration.ExpressGSTIntegration.IntegrationSetup), integResopnse.config_value) as Integration.ExpressGSTIntegration.IntegrationSetup;

            if (setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            return setup;
        }

        /// <summary>
        /// Builds the GSTR1 data for one month and uploads it to the filing service under the
        /// company mapped to the GSTN. In order, it resolves the company id, loads the setup,
        /// computes the date range, and builds the GSTR1 JSON. Hosted mode then generates the
        /// workbook, logs in and uploads the file path. Relay mode sends the encrypted data itself.
        /// Every step can end the call early with its own error.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject UploadGSTR1(APIExtendedData apiData, string GSTN, int year, int month, bool use_iff)
        {
            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Step 1: GSTN: " + GSTN + ", year: " + year + ", month: " + month, "ExpressGST");

            // On success the mapped company id is carried in the Message field, not in a data
            // field.
            ABGeneral.ABServiceRetObject rt = GetCompanyID(apiData, GSTN);

            if (rt.ReturnCode != APIReturnCode.NoError)
			{
                return rt;
			}
			string company_id = rt.Message;

            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Step 2: company_id: " + company_id, "ExpressGST");

			string strError = "";
            Integration.ExpressGSTIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (string.IsNullOrWhiteSpace(strError) == false)
            {
                return new ABServiceRetObject(APIReturnCode.APIError, strError);
			}

			// The range covers the whole requested month. For example, month 6 runs from day 1 to
			// the last day returned by ToMonthEndDate for that month.
			DateTime start_date = new DateTime(year, month, 1);
			DateTime end_date = ABConvert.ToMonthEndDate(year, month);

            string start_date_str = ABConvert.ToDateTimeString(start_date);
            string end_date_str = ABConvert.ToDateTimeString(end_date);

            // With use_iff the start moves back two months while the end stays put, so month 6
            // spans day 1 of month 4 to the end of month 6. The same flag is also passed on to
            // GetGSTR1Json.
            if (use_iff == true)
			{
                start_date_str = ABConvert.ToDateTimeString(start_date.AddMonths(-2));
			}

            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Step 3: setup: " + setup.mobile_no, "ExpressGST");

			// The generated GSTR1 data comes back serialized in JsonDataTableExtn4, which is
			// deserialized just below into the input the workbook is built from.
			rt = ABGSPIntegrationService.TaxPro.GSTR1.GetGSTR1Json(apiData, GSTN, start_date_str, end_date_str, 0, 0, use_iff);
            if (rt.ReturnCode != APIReturnCode.NoError)
            {
                return rt;
			}
            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", JSON Generated", "ExpressGST");

			Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input input = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input), rt.JsonDataTableExtn4) as Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input;

			IntegrationRetObject retObjResponse = new IntegrationRetObject(IntegrationReturnCode.APIError, "Error");

			if (FABDataService.IsCalveriaHostedMode() == true)
			{
                // The workbook is built before the login, so a credential failure still leaves the
                // generated file in the temp folder.
                ABGeneral.ABServiceRetObject fileGenerateResponse = GenerateGSTR1ExcelFile(GSTN, month, year, input);
                if (fileGenerateResponse.ReturnCode != APIReturnCode.NoError)
                {
                    return fileGenerateResponse;
                }

				retObjResponse = Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
                if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
                {
                    return new ABServiceRetObject(APIReturnCode.APIError, "Invalid login credential to Express GST: " + retObjResponse.Message);
                }

                string loginToken = retObjResponse.JsonDataTable;
                ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", LoginToken received", "ExpressGST");

                // The upload is given the workbook's path, which GenerateGSTR1ExcelFile returns in
                // JsonDataTable. Its bytes in DocumentFile are not used here.
                retObjResponse = Integration.ExpressGSTIntegration.UploadGSTR1(company_id, year, month, fileGenerateResponse.JsonDataTable, loginToken);
			}
			else
			{
				dynamic request = new JObject();

				request.api_type = "ExpressGST_UploadGSTR1";
				request.setup = JToken.Parse(ABConvert.ClassToJson(setup));
                // The info string is company id, year, month and GSTN joined by "|", followed by
                // the encrypted JSON of the GSTR1 input. The relay therefore receives the data,
                // not a generated file.
                request.info = company_id + "|" + year + "|" + month + "|" + GSTN + "|" + ABGeneral.ABConvert.Encrypt(ABGeneral.ABConvert.ClassToJson(input));

                string jsonData = ((string)request.ToString(Newtonsoft.Json.Formatting.None));
				string jsonReturn = FABDataService.postData("ExpressGST_FromFentemexServer", jsonData, "ABDataService", true);

				if (string.IsNullOrWhiteSpace(jsonReturn) == true)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Blank response from ExpressGST_FromFentemexServer");
				}

				retObjResponse = ABConvert.JsonToClass(typeof(IntegrationRetObject), jsonReturn) as IntegrationRetObject;

				if (retObjResponse == null)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Unable to cast response in IntegrationRetObject " + jsonReturn);
				}
			}

			rt = new ABServiceRetObject(APIReturnCode.APIError, "Error");

			if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Error in uploading GSTR1 to Express GST: " + retObjResponse.Message);
			}

			// Success carries no payload; only the code and an empty message are returned.
			return new ABServiceRetObject(APIReturnCode.NoError, "");
		}

        /// <summary>
        /// Looks up the filing-service company id stored for this GSTN. It checks the locations of
        /// the current company and the company record itself, both scoped to the current enterprise
        /// and company. On success the id is returned in Message. A GSTN with no match, or a match
        /// whose stored id is blank, yields an error instead.
        /// </summary>
        private static ABGeneral.ABServiceRetObject GetCompanyID(APIExtendedData apiData, string GSTN)
		{
			string msg = "";
			// A null GSTN is treated as empty. The first form doubles backslashes and then single
			// quotes, so a\b'c becomes a\\b''c. The second form doubles only the quotes, giving
			// a\b''c.
			string gstnMySql = (GSTN ?? "").Replace("\\", "\\\\").Replace("'", "''");
			string gstnAccess = (GSTN ?? "").Replace("'", "''");
			// Query is given two texts of the same lookup. The first uses ifnull(..., '') to
			// compare a null GST number as empty, and the second uses (column & '') to the same
			// end, each paired with its own escaped GSTN. The UNION ALL joins location matches and
			// company matches into one result.
			DataSet ds = FABDataService.GetMisc(apiData,
                new Query(
                    "select express_gst_company " +
                    " from mst_location " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                    " and ifnull(gst_no, '') = '" + gstnMySql + "'" +
                    " UNION ALL " +
                    " select express_gst_company " +
                    " from ent_company " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and id = '" + apiData.company_id + "' " +
                    " and ifnull(vat_gst_no, '') = '" + gstnMySql + "'",

                    " select express_gst_company " +
                    " from mst_location " +
    				" where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
    				" and (gst_no & '') = '" + gstnAccess + "'" +
    				" UNION ALL " +
    				" select express_gst_company " +
    				" from ent_company " +
    				" where enterprise_id = '" + apiData.enterprise_id + "' and id = '" + apiData.company_id + "' " +
    				" and (vat_gst_no & '') = '" + gstnAccess + "'"
                ), DatabaseType.Online, out msg, true);

			// An empty or missing result becomes "Invalid GSTN" with any message from the data
			// layer appended.
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Invalid GSTN ** " + msg);
			}
			// Only the first returned row is read. If both a location and the company carry the
			// same GSTN, the other match is ignored.
			string company_id = ABConvert.ToString(ds.Tables[0].Rows[0]["express_gst_company"]);

			if (string.IsNullOrWhiteSpace(company_id) == true)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Company ID not mapped for GSTN");
			}

			return new ABServiceRetObject(APIReturnCode.NoError, company_id);
        }

		/// <summary>
		/// Uploads GSTR2 purchase data for one month, following the same order as UploadGSTR1:
		/// company id, then setup, then either a hosted workbook upload or a relay request. The
		/// purchase data comes in ready-made as dsData, not generated here.
		/// </summary>
		internal static ABGeneral.ABServiceRetObject UploadGSTR2(APIExtendedData apiData, string GSTN, int year, int month, DataSet dsData)
		{
            ABGeneral.ABServiceRetObject rt2 = GetCompanyID(apiData, GSTN);
			if (rt2.ReturnCode != APIReturnCode.NoError)
			{
                return rt2;
            }
			string company_id = rt2.Message;

			string strError = "";
			Integration.ExpressGSTIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);
			if (string.IsNullOrWhiteSpace(strError) == false)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, strError);
			}

			IntegrationRetObject retObjResponse = new IntegrationRetObject(IntegrationReturnCode.APIError, "Error");

			if (FABDataService.IsCalveriaHostedMode() == true)
			{
				// lanreria_case is always false on this path, so the import sections are filtered by
				// the menu-master voucher types.
				ABGeneral.ABServiceRetObject fileGenerateResponse = GenerateGSTR2ExcelFile(GSTN, month, year, dsData, false);
				if (fileGenerateResponse.ReturnCode != APIReturnCode.NoError)
				{
					return fileGenerateResponse;
				}
				// JsonDataTable of the generation result holds the workbook path, which is what
				// the upload call takes.
				string fileStr = fileGenerateResponse.JsonDataTable;

				retObjResponse = Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
				if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Invalid login credential to Express GST: " + retObjResponse.Message);
				}

				string loginToken = retObjResponse.JsonDataTable;
				ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", LoginToken received", "ExpressGST");

				retObjResponse = Integration.ExpressGSTIntegration.UploadGSTR2(company_id, year, month, fileStr, loginToken);
			}
			else
			{
				dynamic request = new JObject();

				request.api_type = "ExpressGST_UploadGSTR2";
				request.setup = JToken.Parse(ABConvert.ClassToJson(setup));
				// In relay mode the whole DataSet is serialized to a string, encrypted and
				// appended as the fifth "|"-separated field after company id, year, month and
				// GSTN.
				request.info = company_id + "|" + year + "|" + month + "|" + GSTN + "|" + ABGeneral.ABConvert.Encrypt(ABGeneral.ABConvert.DataSetToString(dsData, false));

				string jsonData = ((string)request.ToString(Newtonsoft.Json.Formatting.None));
				string jsonReturn = FABDataService.postData("ExpressGST_FromFentemexServer", jsonData, "ABDataService", true);

				if (string.IsNullOrWhiteSpace(jsonReturn) == true)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Blank response from ExpressGST_FromFentemexServer");
				}

				retObjResponse = ABConvert.JsonToClass(typeof(IntegrationRetObject), jsonReturn) as IntegrationRetObject;

				if (retObjResponse == null)
				{
					return new ABServiceRetObject(APIReturnCode.APIError, "Unable to cast response in IntegrationRetObject " + jsonReturn);
				}
			}

			ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.APIError, "Error");

			if (retObjResponse.ReturnCode != IntegrationReturnCode.NoError)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Error in uploading GSTR2 to Express GST: " + retObjResponse.Message);
			}

			return new ABServiceRetObject(APIReturnCode.NoError, "");
		}

		/// <summary>
		/// Builds the GSTR1 workbook by copying the template into the temp folder and writing one
		/// DataTable per non-empty section of the input into that copy. The name of each table
		/// identifies the section, for example b2b, cdnr, hsn or docs. It returns the file bytes in
		/// DocumentFile and the path in JsonDataTable. If every section is empty, the returned file
		/// is an unchanged copy of the template.
		/// </summary>
		internal static ABGeneral.ABServiceRetObject GenerateGSTR1ExcelFile(string GSTN, int month, int year, Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input input)
		{
			// Single quotes are stripped from the GSTN and the month is zero-padded. For example,
			// GSTN X'Y with month 4 gives "GSTR1_XY_04_" followed by the year.
			string fileName = "GSTR1_" + GSTN.Replace("'", "") + "_" + month.ToString("D2") + "_" + year;
			string fileNameWithPath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.temp_location) + "\\" + fileName.ToString() + ".xlsx";

			string templateFilePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.document_template_location) + "\\GSTR1_Excel_Workbook_Template.xlsx";

            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", Temp File: " + fileNameWithPath + ", Template File: " + templateFilePath, "ExpressGST");

			// A missing template ends the call before anything is written to the temp folder.
			if (File.Exists(templateFilePath) == false)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Template Not Exist on path: " + templateFilePath);
			}

			// The copy overwrites any earlier file with the same name, so regenerating a GSTN,
			// month and year pair starts from a fresh template.
			File.Copy(templateFilePath, fileNameWithPath, true);
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", File Copied", "ExpressGST");

			// Stays a success result unless a step below replaces it; the section blocks
			// themselves never change its code.
			ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.NoError, "");

			DataTable dt = null;

            // Each section is written only when its list is non-null and non-empty. A missing
            // section leaves that part of the template as copied.
            if (input.b2b != null && input.b2b.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", b2b: " + input.b2b.Count, "ExpressGST");

                dt = new DataTable("b2b");
                dt.Columns.Add("GSTIN/UIN of Recipient");
                dt.Columns.Add("Receiver Name");
                dt.Columns.Add("Invoice Number");
                dt.Columns.Add("Invoice date");
                // Only this column is typed as decimal. Columns added without a type hold strings,
                // so the other numeric values are stored as their text.
                dt.Columns.Add("Invoice Value", typeof(decimal));
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Reverse Charge");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Invoice Type");
                dt.Columns.Add("E-Commerce GSTIN");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2BInvoiceDetail row in input.b2b)
                {
                    DataRow dr = dt.NewRow();
                    dr["GSTIN/UIN of Recipient"] = row.gst;
                    dr["Invoice Number"] = row.InvNo;
                    // Dates are written as dd/MM/yyyy text, so day 5 of month 4 becomes "05/04/"
                    // followed by the four-digit year.
                    dr["Invoice date"] = row.InvDate.ToString("dd/MM/yyyy");
                    dr["Invoice Value"] = row.invoice_value;
                    dr["Place Of Supply"] = row.place_of_supply;
                    dr["Reverse Charge"] = row.reverse_charge;
                    dr["Applicable % of Tax Rate"] = 0;
                    dr["Invoice Type"] = row.invoice_type;
                    dr["E-Commerce GSTIN"] = row.e_commerce_gstin;
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.taxable;
                    dr["Cess Amount"] = row.cess;
                    dt.Rows.Add(dr);
                }

                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // For b2cl, the single tax_rate value fills both "Applicable % of Tax Rate" and
            // "Rate".
            if (input.b2cl != null && input.b2cl.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", b2cl: " + input.b2cl.Count, "ExpressGST");

                dt = new DataTable("b2cl");
                dt.Columns.Add("Invoice Number");
                dt.Columns.Add("Invoice date");
                dt.Columns.Add("Invoice Value");
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");
                dt.Columns.Add("E-Commerce GSTIN");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CLarge row in input.b2cl)
                {
                    DataRow dr = dt.NewRow();
                    dr["Invoice Number"] = row.InvNo;
                    dr["Invoice date"] = row.InvDate.ToString("dd/MM/yyyy");
                    dr["Invoice Value"] = row.invoice_value;
                    dr["Place Of Supply"] = row.place_of_supply;
                    dr["Applicable % of Tax Rate"] = row.tax_rate;
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.taxable;
                    dr["Cess Amount"] = row.cess;
                    dr["E-Commerce GSTIN"] = row.e_commerce_gstin;
                    dt.Rows.Add(dr);
                }
                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // b2cs rows carry no invoice number or date; they are grouped by type and place of
            // supply in the input.
            if (input.b2cs != null && input.b2cs.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", b2cs: " + input.b2cs.Count, "ExpressGST");

                dt = new DataTable("b2cs");
                dt.Columns.Add("Type");
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");
                dt.Columns.Add("E-Commerce GSTIN");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CSmall row in input.b2cs)
                {
                    DataRow dr = dt.NewRow();
                    dr["Type"] = row.type;
                    dr["Place Of Supply"] = row.place_of_supply;
                    dr["Applicable % of Tax Rate"] = row.tax_rate;
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.taxable;
                    dr["Cess Amount"] = row.cess;
                    dr["E-Commerce GSTIN"] = row.e_commerce_gstin;
                    dt.Rows.Add(dr);
                }
                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // For cdnr, Receiver Name is left unset, and Reverse Charge is written as "No" for
            // every note.
            if (input.cdnr != null && input.cdnr.Count > 0)
			{
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", cdnr: " + input.cdnr.Count, "ExpressGST");
                dt = new DataTable("cdnr");
				dt.Columns.Add("GSTIN/UIN of Recipient");
                dt.Columns.Add("Receiver Name");
                dt.Columns.Add("Note Number");
                dt.Columns.Add("Note Date");
                dt.Columns.Add("Note Type");
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Reverse Charge");
                dt.Columns.Add("Note Supply Type");
                dt.Columns.Add("Note Value");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNote row in input.cdnr)
                {
                    DataRow dr = dt.NewRow();
                    dr["GSTIN/UIN of Recipient"] = row.gst_no;
                    dr["Note Number"] = row.InvNo;
                    dr["Note Date"] = row.InvDate.ToString("dd/MM/yyyy");
                    // The comparison ignores case, so a document_type of c, C, r or R gives
                    // "Credit Note"; any other value, including blank, gives "Debit Note". The raw
                    // document_type is still written to Note Supply Type.
                    if (ABConvert.ToString(row.document_type).ToUpper() == "C" || ABConvert.ToString(row.document_type).ToUpper() == "R")
					{
                        dr["Note Type"] = "Credit Note";
                    }
					else
					{
                        dr["Note Type"] = "Debit Note";
                    }
                    dr["Place Of Supply"] = row.place_of_supply;
                    dr["Reverse Charge"] = "No";
                    dr["Note Supply Type"] = row.document_type;
                    dr["Note Value"] = row.note_voucher_value;
                    dr["Applicable % of Tax Rate"] = row.tax_rate;
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.taxable;
                    dr["Cess Amount"] = row.cess;
                    dt.Rows.Add(dr);
                }

				ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
			}

            // For cdnur, the note type is copied from invoice_type instead of being derived from
            // document_type as in cdnr.
            if (input.cdnur != null && input.cdnur.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", cdnur: " + input.cdnur.Count, "ExpressGST");

                dt = new DataTable("cdnur");
                dt.Columns.Add("UR Type");
                dt.Columns.Add("Note Number");
                dt.Columns.Add("Note Date");
                dt.Columns.Add("Note Type");
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Note Value");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNoteUnReg row in input.cdnur)
                {
                    DataRow dr = dt.NewRow();
                    dr["UR Type"] = row.ur_type;
                    dr["Note Number"] = row.InvNo;
                    dr["Note Date"] = row.InvDate.ToString("dd/MM/yyyy");
                    dr["Note Type"] = row.invoice_type;
                    dr["Place Of Supply"] = row.place_of_supply;
                    dr["Note Value"] = row.note_voucher_value;
                    dr["Applicable % of Tax Rate"] = row.tax_rate;
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.taxable;
                    dr["Cess Amount"] = row.cess;
                    dt.Rows.Add(dr);
                }
                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // Both the invoice date and the shipping bill date use the same dd/MM/yyyy text
            // format.
            if (input.exp != null && input.exp.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", exp: " + input.exp.Count, "ExpressGST");

                dt = new DataTable("exp");
                dt.Columns.Add("Export Type");
                dt.Columns.Add("Invoice Number");
                dt.Columns.Add("Invoice date");
                dt.Columns.Add("Invoice Value");
                dt.Columns.Add("Port Code");
                dt.Columns.Add("Shipping Bill Number");
                dt.Columns.Add("Shipping Bill Date");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("Cess Amount");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.ExportsSummary row in input.exp)
                {
                    DataRow dr = dt.NewRow();
                    dr["Export Type"] = row.export_type;
                    dr["Invoice Number"] = row.InvNo;
                    dr["Invoice date"] = row.InvDate.ToString("dd/MM/yyyy");
                    dr["Invoice Value"] = row.invoice_value;
                    dr["Port Code"] = row.port_code;
                    dr["Shipping Bill Number"] = row.shipping_tracking_no;
                    dr["Shipping Bill Date"] = row.shipping_date.ToString("dd/MM/yyyy");
                    dr["Rate"] = row.tax_rate;
                    dr["Taxable Value"] = row.TotalTaxableValue;
                    dr["Cess Amount"] = row.cess_amount;
                    dt.Rows.Add(dr);
                }

                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // taxliab rows go to the sheet named "at". Their taxable amount fills "Gross Advance
            // Received".
            if (input.taxliab != null && input.taxliab.Count > 0)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", taxliab: " + input.taxliab.Count, "ExpressGST");

                dt = new DataTable("at");
                dt.Columns.Add("Place Of Supply");
                dt.Columns.Add("Applicable % of Tax Rate");
                dt.Columns.Add("Rate");
                dt.Columns.Add("Gross Advance Received");
                dt.Columns.Add("Cess Amount");

                foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.TaxLiabilty row in input.taxliab)
				{
					DataRow dr = dt.NewRow();
					dr["Place Of Supply"] = row.place_of_supply;
					dr["Applicable % of Tax Rate"] = row.tax_rate;
					dr["Rate"] = row.tax_rate;
					dr["Gross Advance Received"] = row.taxable;
					dr["Cess Amount"] = row.cess;
                    dt.Rows.Add(dr);
                }
                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            // adv_adj rows go to "atadj". Their taxable amount fills "Gross Advance Adjusted".
            if (input.adv_adj != null && input.adv_adj.Count > 0)
			{
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", adv_adj: " + input.adv_adj.Count, "ExpressGST");

                dt = new DataTable("atadj");
				dt.Columns.Add("Place Of Supply");
				dt.Columns.Add("Applicable % of Tax Rate");
				dt.Columns.Add("Rate");
				dt.Columns.Add("Gross Advance Adjusted");
				dt.Columns.Add("Cess Amount");

				foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.AdvanceAdjusted row in input.adv_adj)
				{
					DataRow dr = dt.NewRow();
					dr["Place Of Supply"] = row.place_of_supply;
					dr["Applicable % of Tax Rate"] = row.tax_rate;
					dr["Rate"] = row.tax_rate;
					dr["Gross Advance Adjusted"] = row.taxable;
					dr["Cess Amount"] = row.cess;
                    dt.Rows.Add(dr);
                }
                ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
            }

            if (input.adv_adj != null && input.adv_adj.Count > 0)
			{
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", exemp: " + input.adv_adj.Count, "ExpressGST");

                dt = new DataTable("exemp");
				dt.Columns.Add("Description");
				dt.Columns.Add("Nil Rated Supplies");
				dt.Columns.Add("Exempted(other than nil rated/non GST supply)");
				dt.Columns.Add("Non-GST Supplies");

				foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.AdvanceAdjusted row in input.adv_adj)
				{
				}

				ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
			}

			// For hsn, TaxableValue fills both "Total Value" and "Taxable Value", and the tax
			// split is copied from the IGST, CGST and SGST totals.
			if (input.hsn != null && input.hsn.Count > 0)
			{
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", hsn: " + input.hsn.Count, "ExpressGST");

                dt = new DataTable("hsn");
				dt.Columns.Add("HSN");
				dt.Columns.Add("Description");
				dt.Columns.Add("UQC");
				dt.Columns.Add("Total Quantity");
				dt.Columns.Add("Total Value");
				dt.Columns.Add("Taxable Value");
				dt.Columns.Add("Rate");
				dt.Columns.Add("Integrated Tax Amount");
				dt.Columns.Add("Central Tax Amount");
				dt.Columns.Add("State/UT Tax Amount");
				dt.Columns.Add("Cess Amount");
				foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.HSNSummary row in input.hsn)
				{
					DataRow dr = dt.NewRow();
					dr["HSN"] = row.HSNCode;
					dr["Description"] = row.HSNDescription;
					dr["UQC"] = row.Unit;
					dr["Total Quantity"] = row.Qty;
					dr["Total Value"] = row.TaxableValue;
					dr["Taxable Value"] = row.TaxableValue;
					dr["Rate"] = row.Tax_Rate;
					dr["Integrated Tax Amount"] = row.TotalIGST;
					dr["Central Tax Amount"] = row.TotalCGST;
					dr["State/UT Tax Amount"] = row.TotalSGST;
					dr["Cess Amount"] = row.cess;
					dt.Rows.Add(dr);
				}

				ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
			}

			// Each document-summary row gives its serial range, its total count and its cancelled
			// count.
			if (input.doc_summ != null && input.doc_summ.Count > 0)
			{
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", doc_summ: " + input.doc_summ.Count, "ExpressGST");

                dt = new DataTable("docs");
				dt.Columns.Add("Nature of Document");
				dt.Columns.Add("Sr. No. From");
				dt.Columns.Add("Sr. No. To");
				dt.Columns.Add("Total Number");
				dt.Columns.Add("Cancelled");
				foreach (Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.DocumentSummary row in input.doc_summ)
				{
					DataRow dr = dt.NewRow();
					dr["Nature of Document"] = row.type;
					dr["Sr. No. From"] = row.min_num;
					dr["Sr. No. To"] = row.max_num;
					dr["Total Number"] = row.total;
					dr["Cancelled"] = row.cancelled;
					dt.Rows.Add(dr);
				}

				ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
			}

            bool error = false;

            // The file is read back after all sections are written, so the bytes include every
            // table added above.
            rt.DocumentFile = ABGeneral.ABConvert.FileToByteArray(fileNameWithPath, 0, out error);
            // The path is what the upload methods pass to the filing service.
            rt.JsonDataTable = fileNameWithPath;

            return rt;
		}

		/// <summary>
		/// Builds the GSTR2 workbook from a DataSet whose tables are named by section: B2BInvoice,
		/// Import, CreditDebitNotes, ReverseChargeInput, NilRated, NotAvailable and HSN. The method
		/// copies the template and splits some tables into two sheets by a row filter. Each
		/// resulting table is written into the copy. Any exception while building returns an error
		/// that names the section being processed, and the copied file is left in place.
		/// </summary>
		internal static ABGeneral.ABServiceRetObject GenerateGSTR2ExcelFile(string GSTN, int month, int year, DataSet dsData, bool lanreria_case)
		{
            ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.NoError, "");

			// An invalid or empty DataSet is rejected before the template is copied.
			if (AbValidateData.IsNotValidDataSet(dsData))
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Data does not exist");
			}

			// The name follows the GSTR1 pattern with a GSTR2 prefix. For example, GSTN X'Y with
			// month 4 gives "GSTR2_XY_04_" followed by the year.
			string fileName = "GSTR2_" + GSTN.Replace("'", "") + "_" + month.ToString("D2") + "_" + year;
			string fileNameWithPath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.temp_location) + "\\" + fileName.ToString() + ".xlsx";

			string templateFilePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.document_template_location) + "\\GSTR2_Excel_Workbook_Template.xlsx";

			ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", Temp File: " + fileNameWithPath + ", Template File: " + templateFilePath, "ExpressGST");

			if (File.Exists(templateFilePath) == false)
			{
				return new ABServiceRetObject(APIReturnCode.APIError, "Template Not Exist on path: " + templateFilePath);
			}

			File.Copy(templateFilePath, fileNameWithPath, true);
			ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", File Copied", "ExpressGST");

			DataTable dt = null;
			DataRow[] drs = null;

			// Set before each block, so the catch below can report which section failed.
			string section = "";

			try
			{
				section = "B2BInvoice";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					// B2BInvoice is split in two: rows with a non-empty gst go to the B2B sheet
					// here, and rows with gst = '' go to B2BUR below.
					drs = dsData.Tables[section].Select("gst <> ''");
					if (drs != null && drs.Length > 0)
					{
						ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", B2B " + drs.Length, "ExpressGST");

						dt = new DataTable("B2B");
						dt.Columns.Add("GSTIN of Supplier");
						dt.Columns.Add("Invoice Number");
						// Invoice Date and Invoice Value are typed columns, so the source values
						// must convert to DateTime and decimal. A value that cannot convert
						// throws, which is reported as a B2BInvoice section error.
						dt.Columns.Add("Invoice Date", typeof(DateTime));
						dt.Columns.Add("Invoice Value", typeof(decimal));
						dt.Columns.Add("Place of Supply");
						dt.Columns.Add("Reverse Charge");
						dt.Columns.Add("Invoice Type");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Central Tax Paid");
						dt.Columns.Add("State/UT Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Central Tax");
						dt.Columns.Add("Availed ITC State/UT Tax");
						dt.Columns.Add("Availed ITC Cess");

						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["GSTIN of Supplier"] = drow["gst"];
							dr["Invoice Number"] = drow["InvNo"];
							dr["Invoice Date"] = drow["InvDate"];
							dr["Invoice Value"] = drow["TotalInvoiceValue"];
							// Place of supply is built as code, hyphen, name. For example, code 27
							// with name X gives "27-X".
							dr["Place of Supply"] = ABConvert.ToString(drow["PlaceOfSupplyCode"]) + "-" + ABConvert.ToString(drow["PlaceOfSupply"]);
							// Only an rcm_applicable value that converts to 1 gives "Y"; every
							// other value gives "N". The eligibility and availed-ITC columns in
							// this and the other sheets are left unset.
							dr["Reverse Charge"] = ABConvert.ToInt32(drow["rcm_applicable"]) == 1 ? "Y" : "N";
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["TotalTaxableValue"];
							dr["Integrated Tax Paid"] = drow["TotalIGST"];
							dr["Central Tax Paid"] = drow["TotalCGST"];
							dr["State/UT Tax Paid"] = drow["TotalSGST"];
							dr["Cess Paid"] = drow["TotalCess"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				section = "B2BInvoice";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					// The unregistered half of B2BInvoice writes the party name in place of a
					// GSTIN and uses the place-of-supply name without its code.
					drs = dsData.Tables[section].Select("gst = ''");
					if (drs != null && drs.Length > 0)
					{
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", B2BUR " + drs.Length, "ExpressGST");

                        dt = new DataTable("B2BUR");
						dt.Columns.Add("Supplier Name");
						dt.Columns.Add("Invoice Number");
						dt.Columns.Add("Invoice Date", typeof(DateTime));
						dt.Columns.Add("Invoice Value", typeof(decimal));
						dt.Columns.Add("Place of Supply");
						dt.Columns.Add("Supply Type");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Central Tax Paid");
						dt.Columns.Add("State/UT Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Central Tax");
						dt.Columns.Add("Availed ITC State/UT Tax");
						dt.Columns.Add("Availed ITC Cess");

						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["Supplier Name"] = drow["PartyName"];
							dr["Invoice Number"] = drow["InvNo"];
							dr["Invoice Date"] = drow["InvDate"];
							dr["Invoice Value"] = drow["TotalInvoiceValue"];
							dr["Place of Supply"] = drow["PlaceOfSupply"];
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["TotalTaxableValue"];
							dr["Integrated Tax Paid"] = drow["TotalIGST"];
							dr["Central Tax Paid"] = drow["TotalCGST"];
							dr["State/UT Tax Paid"] = drow["TotalSGST"];
							dr["Cess Paid"] = drow["TotalCess"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				// The Import table is split by vtype: one voucher type goes to IMPS here, and
				// another to IMPG in the next block.
				section = "Import";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					// lanreria_case chooses fixed voucher type numbers in place of the menu-master
					// values.
					if (lanreria_case)
					{
						drs = dsData.Tables[section].Select("vtype = 80 ");
					}
					else
					{
						// GetHashCode on the enum member yields its underlying number here,
						// producing a filter such as "vtype = " followed by that number.
						drs = dsData.Tables[section].Select("vtype = " + AbMenuMaster.import_service_voucher.GetHashCode());
					}

					if (drs != null && drs.Length > 0)
					{
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", IMPS " + drs.Length, "ExpressGST");

                        dt = new DataTable("IMPS");
						dt.Columns.Add("Invoice No. of Reg Recipient");
						dt.Columns.Add("Invoice Date", typeof(DateTime));
						dt.Columns.Add("Invoice Value", typeof(decimal));
						dt.Columns.Add("Place of Supply");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Cess");
						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["Invoice No. of Reg Recipient"] = drow["InvNo"];
							dr["Invoice Date"] = drow["InvDate"];
							// The invoice value is taxable value plus IGST. For example, 1000 +
							// 180 gives 1180; cess is not added.
							dr["Invoice Value"] = ABConvert.ToDouble(drow["TotalTaxableValue"]) + ABConvert.ToDouble(drow["TotalIGST"]);
							dr["Place of Supply"] = drow["PlaceOfSupply"];
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["TotalTaxableValue"];
							dr["Integrated Tax Paid"] = drow["TotalIGST"];
							dr["Cess Paid"] = drow["TotalCess"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				// The IMPG sheet leaves Port Code, Document type and the SEZ supplier GSTIN unset.
				section = "Import";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					if (lanreria_case)
					{
						drs = dsData.Tables[section].Select("vtype = 52 ");
					}
					else
					{
						drs = dsData.Tables[section].Select("vtype = " + AbMenuMaster.import_goods_creditdebit_note.GetHashCode());
					}
					if (drs != null && drs.Length > 0)
					{
						ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", IMPG " + drs.Length, "ExpressGST");

						dt = new DataTable("IMPG");
						dt.Columns.Add("Port Code");
						dt.Columns.Add("Bill of Entry Number");
						dt.Columns.Add("Bill of Entry Date", typeof(DateTime));
						dt.Columns.Add("Bill of Entry Value", typeof(decimal));
						dt.Columns.Add("Document type");
						dt.Columns.Add("GSTIN of SEZ Supplier");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Cess");
						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["Bill of Entry Number"] = drow["InvNo"];
							dr["Bill of Entry Date"] = drow["InvDate"];
							// The bill of entry value uses the same sum as IMPS: taxable value
							// plus IGST.
							dr["Bill of Entry Value"] = ABConvert.ToDouble(drow["TotalTaxableValue"]) + ABConvert.ToDouble(drow["TotalIGST"]);
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["TotalTaxableValue"];
							dr["Integrated Tax Paid"] = drow["TotalIGST"];
							dr["Cess Paid"] = drow["TotalCess"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				// CreditDebitNotes is split like B2BInvoice: a non-empty gst goes to CDNR here,
				// and an empty gst goes to CDNUR below.
				section = "CreditDebitNotes";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					drs = dsData.Tables[section].Select("gst <> ''");
					if (drs != null && drs.Length > 0)
					{
						ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", CDNR " + drs.Length, "ExpressGST");

						dt = new DataTable("CDNR");
						dt.Columns.Add("GSTIN of Supplier");
						dt.Columns.Add("Note/Refund Voucher Number");
						dt.Columns.Add("Note/Refund Voucher date", typeof(DateTime));
						dt.Columns.Add("Invoice / Adv. Payment Voucher Number");
						dt.Columns.Add("Invoice / Adv. Payment Voucher date", typeof(DateTime));
						dt.Columns.Add("Pre GST");
						dt.Columns.Add("Document Type");
						dt.Columns.Add("Reason For Issuing document");
						dt.Columns.Add("Supply Type");
						dt.Columns.Add("Note/Refund Voucher Value");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Central Tax Paid");
						dt.Columns.Add("State/UT Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Central Tax");
						dt.Columns.Add("Availed ITC State/UT Tax");
						dt.Columns.Add("Availed ITC Cess");
						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["GSTIN of Supplier"] = drow["gst"];
							dr["Note/Refund Voucher Number"] = drow["InvNo"];
							dr["Note/Refund Voucher date"] = drow["InvDate"];
							dr["Invoice / Adv. Payment Voucher Number"] = drow["AgainstInvNo"];
							dr["Invoice / Adv. Payment Voucher date"] = drow["AgainstInvDate"];
							// The match is exact and case-sensitive: only "Credit" gives "C", and
							// any other NoteType gives "D".
							if (ABConvert.ToString(drow["NoteType"]) == "Credit")
							{
								dr["Document Type"] = "C";
							}
							else
							{
								dr["Document Type"] = "D";
							}
							// Every note is given the same fixed reason text.
							dr["Reason For Issuing document"] = "01-Sales Return";
							// The note value adds the taxable amount and the three tax amounts.
							// For example, 100 + 18 + 0 + 0 gives 118; CessAmount is written
							// separately and not included.
							dr["Note/Refund Voucher Value"] = ABConvert.ToDouble(drow["Taxable"]) + ABConvert.ToDouble(drow["IGSTAmount"]) + ABConvert.ToDouble(drow["CGSTAmount"]) + ABConvert.ToDouble(drow["SGSTAmount"]);
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["Taxable"];
							dr["Integrated Tax Paid"] = drow["IGSTAmount"];
							dr["Central Tax Paid"] = drow["CGSTAmount"];
							dr["State/UT Tax Paid"] = drow["SGSTAmount"];
							dr["Cess Paid"] = drow["CessAmount"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				section = "CreditDebitNotes";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					// The CDNUR rows get the same document type, reason and value rules as CDNR,
					// but carry no supplier GSTIN.
					drs = dsData.Tables[section].Select("gst = ''");
					if (drs != null && drs.Length > 0)
					{
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", CDNUR " + drs.Length, "ExpressGST");

                        dt = new DataTable("CDNUR");
						dt.Columns.Add("Note/Voucher Number");
						dt.Columns.Add("Note/Voucher date", typeof(DateTime));
						dt.Columns.Add("Invoice / Adv. Payment Voucher No.");
						dt.Columns.Add("Invoice / Adv. Payment Voucher date", typeof(DateTime));
						dt.Columns.Add("Pre GST");
						dt.Columns.Add("Document Type");
						dt.Columns.Add("Reason For Issuing document");
						dt.Columns.Add("Supply Type");
						dt.Columns.Add("Invoice Type");
						dt.Columns.Add("Note/Voucher Value");
						dt.Columns.Add("Rate");
						dt.Columns.Add("Taxable Value");
						dt.Columns.Add("Integrated Tax Paid");
						dt.Columns.Add("Central Tax Paid");
						dt.Columns.Add("State/UT Tax Paid");
						dt.Columns.Add("Cess Paid");
						dt.Columns.Add("Eligibility For ITC");
						dt.Columns.Add("Availed ITC Integrated Tax");
						dt.Columns.Add("Availed ITC Central Tax");
						dt.Columns.Add("Availed ITC State/UT Tax");
						dt.Columns.Add("Availed ITC Cess");

						foreach (DataRow drow in drs)
						{
							DataRow dr = dt.NewRow();
							dr["Note/Voucher Number"] = drow["InvNo"];
							dr["Note/Voucher date"] = drow["InvDate"];
							dr["Invoice / Adv. Payment Voucher No."] = drow["AgainstInvNo"];
							dr["Invoice / Adv. Payment Voucher date"] = drow["AgainstInvDate"];
							if (ABConvert.ToString(drow["NoteType"]) == "Credit")
							{
								dr["Document Type"] = "C";
							}
							else
							{
								dr["Document Type"] = "D";
							}
							dr["Reason For Issuing document"] = "01-Sales Return";
							dr["Note/Voucher Value"] = ABConvert.ToDouble(drow["Taxable"]) + ABConvert.ToDouble(drow["IGSTAmount"]) + ABConvert.ToDouble(drow["CGSTAmount"]) + ABConvert.ToDouble(drow["SGSTAmount"]);
							dr["Rate"] = drow["tax_rate"];
							dr["Taxable Value"] = drow["Taxable"];
							dr["Integrated Tax Paid"] = drow["IGSTAmount"];
							dr["Central Tax Paid"] = drow["CGSTAmount"];
							dr["State/UT Tax Paid"] = drow["SGSTAmount"];
							dr["Cess Paid"] = drow["CessAmount"];
							dt.Rows.Add(dr);
						}

						ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
					}
				}

				// Every ReverseChargeInput row goes to the AT sheet without filtering. Supply Type
				// is left unset, and the taxable amount fills "Gross Advance Paid".
				section = "ReverseChargeInput";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					dt = new DataTable("AT");
					dt.Columns.Add("Place of Supply");
					dt.Columns.Add("Supply Type");
					dt.Columns.Add("Gross Advance Paid");
					dt.Columns.Add("Cess Amount");
					foreach (DataRow drow in dsData.Tables[section].Rows)
					{
						DataRow dr = dt.NewRow();
						dr["Place of Supply"] = drow["place_of_supply"];
						dr["Gross Advance Paid"] = drow["Taxable"];
						dr["Cess Amount"] = drow["CessAmount"];
						dt.Rows.Add(dr);
					}

					ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
				}

				// NilRated rows are copied column for column into the EXEMP sheet.
				section = "NilRated";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", NilRated " + dsData.Tables[section].Rows.Count, "ExpressGST");

                    dt = new DataTable("EXEMP");
					dt.Columns.Add("Description");
					dt.Columns.Add("Composition Taxable Person");
					dt.Columns.Add("Nil Rated Supplies");
					dt.Columns.Add("Exempted (Other than Nil Rated/ Non GST Supply )");
					dt.Columns.Add("Non-GST supplies");
					foreach (DataRow drow in dsData.Tables[section].Rows)
					{
						DataRow dr = dt.NewRow();
						dr["Description"] = drow["Description"];
						dr["Composition Taxable Person"] = drow["CoumpoundingDealer"];
						dr["Nil Rated Supplies"] = drow["NillRatedSupply"];
						dr["Exempted (Other than Nil Rated/ Non GST Supply )"] = drow["ExemptedSupply"];
						dr["Non-GST supplies"] = drow["NonGSTSupply"];
						dt.Rows.Add(dr);
					}

					ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
				}

				section = "NotAvailable";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
					dt = new DataTable("ITCR");
					dt.Columns.Add("Description for reversal of ITC");
					dt.Columns.Add("To be added or reduced from output liability");
					dt.Columns.Add("ITC Integrated Tax Amount");
					dt.Columns.Add("ITC Central Tax Amount");
					dt.Columns.Add("ITC State/UT Tax Amount");
					dt.Columns.Add("ITC Cess Amount");

					foreach (DataRow drow in dsData.Tables[section].Rows)
					{
						DataRow dr = dt.NewRow();
						dr["Description for reversal of ITC"] = drow[""];
						dr["To be added or reduced from output liability"] = drow[""];
						dr["ITC Integrated Tax Amount"] = drow[""];
						dr["ITC Central Tax Amount"] = drow[""];
						dr["ITC State/UT Tax Amount"] = drow[""];
						dr["ITC Cess Amount"] = drow[""];
						dt.Rows.Add(dr);
					}

					ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
				}

				// HSN rows go to HSNSUM. Unlike the GSTR1 hsn sheet, there is no Rate column.
				section = "HSN";
				if ((dsData.Tables.Contains(section) && dsData.Tables[section].Rows.Count > 0))
				{
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + GSTN + ", HSN " + dsData.Tables[section].Rows.Count, "ExpressGST");

                    dt = new DataTable("HSNSUM");

					dt.Columns.Add("HSN");
					dt.Columns.Add("Description");
					dt.Columns.Add("UQC");
					dt.Columns.Add("Total Quantity");
					dt.Columns.Add("Total Value");
					dt.Columns.Add("Taxable Value");
					dt.Columns.Add("Integrated Tax Amount");
					dt.Columns.Add("Central Tax Amount");
					dt.Columns.Add("State/UT Tax Amount");
					dt.Columns.Add("Cess Amount");

					foreach (DataRow drow in dsData.Tables[section].Rows)
					{
						DataRow dr = dt.NewRow();
						dr["HSN"] = drow["HSNCode"];
						dr["Description"] = drow["HSNDescription"];
						dr["UQC"] = drow["Unit"];
						dr["Total Quantity"] = drow["Qty"];
						// Total value adds the taxable value and the three tax totals. For
						// example, 500 + 0 + 45 + 45 gives 590; cess is not included.
						dr["Total Value"] = ABConvert.ToDouble(drow["TaxableValue"]) + ABConvert.ToDouble(drow["TotalIGST"]) + ABConvert.ToDouble(drow["TotalCGST"]) + ABConvert.ToDouble(drow["TotalSGST"]);
						dr["Taxable Value"] = drow["TaxableValue"];
						dr["Integrated Tax Amount"] = drow["TotalIGST"];
						dr["Central Tax Amount"] = drow["TotalCGST"];
						dr["State/UT Tax Amount"] = drow["TotalSGST"];
						dr["Cess Amount"] = drow["CessAmount"];
                        dt.Rows.Add(dr);
                    }

					ABGeneral.ABExcelReader.CreateXlsFromDataTable(dt, fileNameWithPath);
				}
				
			}
			catch (Exception ex)
			{
				// The message starts with the section that was being built, for example "Import
				// Section " followed by the exception text. The partly written file stays in the
				// temp folder.
				return new ABServiceRetObject(APIReturnCode.APIError, section + " Section " + ex.Message);
			}

			bool error = false;

			// Reached only when every section was written without an exception. The bytes and path
			// are returned as in the GSTR1 builder.
			rt.DocumentFile = ABGeneral.ABConvert.FileToByteArray(fileNameWithPath, 0, out error);
			rt.JsonDataTable = fileNameWithPath;

			return rt;
		}

	}
}
