/*
 * Connects the service to Express GST and lists related company and warehouse mappings.
 * ExpressGST_FromFentemexServer is a dispatcher keyed on api_type that performs login, signup,
 * captcha and GSTR1/GSTR2 uploads from a setup object plus a pipe-separated info string.
 * ExpressGST_Login either calls Express GST directly in hosted mode or posts a request of that
 * same shape (api_type, setup, info) to the ExpressGST_FromFentemexServer endpoint and reads back
 * an IntegrationRetObject. Upload paths build their data first, then log in, then upload with the
 * fresh token. The two mapping queries build MySQL text with values escaped by EscapeSqlValue and
 * return the first table as JSON.
 */
using System;
using System.Data;
using System.Linq;

using System.Reflection;

using ABGeneral;

using Integration;
using static Integration.GSPIntegrationService.TaxPro.GSTR1;

namespace ABServer
{
    partial class ABDataService
    {

        /// <summary>
        /// Branches are chosen by exact, case-sensitive comparison of api_type; any value that
        /// matches none falls through to the final Invalid api_type error.
        /// </summary>
        public IntegrationRetObject ExpressGST_FromFentemexServer(string api_type, Integration.ExpressGSTIntegration.IntegrationSetup setup, string info)
        {
            if(setup == null)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "ExpressGST_FromFentemexServer Invalid Input " + setup);
            }

            IntegrationRetObject retObject = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");

            // A null info is treated as empty, which splits to one empty element. With info null,
            // Signup (needs 3 fields) and the uploads (need 5) therefore return Invalid Input
            // instead of indexing past the array.
            string[] infoArr = (info ?? "").Split('|');
            if (api_type == "ExpressGST_Login")
            {
                return Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
            }
            if (api_type == "ExpressGST_Signup")
            {
                if (infoArr.Length < 3)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "ExpressGST_FromFentemexServer Invalid Input: info");
                }
                // Fields are used by position: info "a|b|c" gives Signup(setup, "a", "b", "c");
                // fields past the third are ignored.
                return Integration.ExpressGSTIntegration.Signup(setup, infoArr[0], infoArr[1], infoArr[2]);
            }

            if (api_type == "ExpressGST_GetCaptcha")
            {
                // A captcha needs a logged-in session, so this logs in with the setup credentials
                // first and stops with the login message if that fails.
                retObject = Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
                if (retObject.ReturnCode != Integration.IntegrationReturnCode.OK)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid login credential to Express GST: " + retObject.Message);
                }
                string login_token = retObject.JsonDataTable;

                retObject = Integration.ExpressGSTIntegration.Captcha(login_token);
                // The login token is carried back in JsonDataTableExtn2 next to the captcha
                // result, so the caller has it for later calls that take a login_token, such as
                // ExpressGST_GetCompanyID.
                retObject.JsonDataTableExtn2 = login_token;
                
                return retObject;
            }

            if (api_type == "ExpressGST_UploadGSTR1")
            {
                if (infoArr.Length < 5)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "ExpressGST_FromFentemexServer Invalid Input: info");
                }
                // Expected info layout is GSTN|year|month|username|encrypted data; the fifth field
                // is decrypted and parsed as GSTR1_JSON_Input.
                string GSTN = infoArr[0];
                int year = ABConvert.ToInt32(infoArr[1]);
                int month = ABConvert.ToInt32(infoArr[2]);
                string username = infoArr[3];
                string FilterEncrStr = infoArr[4];

                GSTR1_JSON_Input datagstr1 = ABConvert.JsonToClass(typeof(GSTR1_JSON_Input), ABConvert.Decrypt(FilterEncrStr)) as GSTR1_JSON_Input;

                // Null here means decryption plus JSON mapping did not yield a GSTR1_JSON_Input;
                // the encrypted input is echoed in the error.
                if (datagstr1 == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast in input: " + FilterEncrStr);
                }

                // The GSTR1 data is built before logging in, so a failure here returns without
                // contacting Express GST; on success its JsonDataTable is what gets uploaded.
                ABServiceRetObject ret = ABExpressGSTIntegration.GenerateGSTR1ExcelFile(username, month, year, datagstr1);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ret.Message);
                }

                
                // A new login is made for each upload and its token used at once; the error text
                // includes the mobile number but not the password.
                retObject = ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
                if (retObject.ReturnCode != Integration.IntegrationReturnCode.OK)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid login credential to Express GST: mobile_no: " + setup.mobile_no + " " + retObject.Message);
                }
                string login_token = retObject.JsonDataTable;

                // The token is written as **** so its value does not reach the log.
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + username + ", LoginToken: ****", "ExpressGST");
                
                retObject = ExpressGSTIntegration.UploadGSTR1(GSTN, year, month, ret.JsonDataTable, login_token);

                return retObject;
            }

            if (api_type == "ExpressGST_UploadGSTR2")
            {
                if (infoArr.Length < 5)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "ExpressGST_FromFentemexServer Invalid Input: info");
                }
                string GSTN = infoArr[0];
                int year = ABConvert.ToInt32(infoArr[1]);
                int month = ABConvert.ToInt32(infoArr[2]);
                string username = infoArr[3];
                string FilterEncrStr = infoArr[4];

                // GSTR2 input is an encrypted DataSet string rather than a class, in the same
                // five-field layout as GSTR1.
                DataSet dsData = ABConvert.StringToDataSet(ABConvert.Decrypt(FilterEncrStr), false);
                if (dsData == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast in dsData: " + FilterEncrStr);
                }

                ABServiceRetObject excelInfo = ABExpressGSTIntegration.GenerateGSTR2ExcelFile(username, month, year, dsData, true);
                if (excelInfo.ReturnCode != APIReturnCode.OK)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, excelInfo.Message);
                }
                // The generator's JsonDataTable is passed to UploadGSTR2 as its file argument.
                string excelFilePath = excelInfo.JsonDataTable;

                retObject = ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
                if (retObject.ReturnCode != Integration.IntegrationReturnCode.OK)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid login credential to Express GST: mobile_no: " + setup.mobile_no + " " + retObject.Message);
                }
                string login_token = retObject.JsonDataTable;

                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "GSTN: " + username + ", LoginToken: ****", "ExpressGST");
                retObject = ExpressGSTIntegration.UploadGSTR2(GSTN, year, month, excelFilePath, login_token);

                return retObject;
            }

            return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid api_type: " + api_type);
        }

        /// <summary>
        /// Only null inputs are rejected; the Express GST result is mapped to an ABServiceRetObject
        /// by FABDataService.ReturnFromIntegration.
        /// </summary>
        public ABServiceRetObject ExpressGST_GetOTPForSignup(string mobile_no, string email)
        {
            if (mobile_no == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: mobile_no");
            }
            if (email == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: email");
            }

            return FABDataService.ReturnFromIntegration(Integration.ExpressGSTIntegration.GetOTPForSignup(mobile_no, email));
        }

        /// <summary>
        /// Reads the stored Express GST setup for the caller's context, logs in with it and returns
        /// the login result's JsonDataTable.
        /// </summary>
        public ABServiceRetObject ExpressGST_Login()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
            if (exData == null)
            {
                return retObject;
            }
            string btransLog = "";
            var setup = ABExpressGSTIntegration.GetSetup(exData, out btransLog);
            // GetSetup reports problems through btransLog; any non-blank text there is returned as
            // the error and setup is not used.
            if (!string.IsNullOrWhiteSpace(btransLog))
            {
                return new ABServiceRetObject(APIReturnCode.Error, btransLog);
            }

            IntegrationRetObject integrationRetObject = new Integration.IntegrationRetObject(Integration.IntegrationReturnCode.Error, "Error");
            // In hosted mode Express GST is called directly; otherwise the login is relayed to the
            // ExpressGST_FromFentemexServer endpoint so the remote side performs it.
            if (FABDataService.IsCalveriaHostedMode())
            {
                integrationRetObject = Integration.ExpressGSTIntegration.Login(setup.mobile_no, setup.password);
            }
            else
            {
                // The request carries the three fields the dispatcher reads: api_type, setup and
                // info, which login leaves empty.
                dynamic dataReq = new Newtonsoft.Json.Linq.JObject();
                dataReq.api_type = "ExpressGST_Login";
                dataReq.setup = "AB_CLASS_START" + ABConvert.ClassToJson(setup) + "AB_CLASS_END";//safeguard from escape character.
                dataReq.info = "";
                string requestData = dataReq.ToString(Newtonsoft.Json.Formatting.None);
                // ClassToJson(setup) is a string, so serializing it as a property quotes it and
                // escapes its quotes. Stripping backslashes and the quote-plus-marker pairs turns
                // "setup":"AB_CLASS_START{\"mobile_no\":...}AB_CLASS_END" into
                // "setup":{"mobile_no":...}, a nested object. Every backslash in the whole request
                // is removed by this step.
                requestData = requestData.Replace("\\", "").Replace("\"AB_CLASS_START", "").Replace("AB_CLASS_END\"", "");

                // postData returns the raw response body; a blank reply is reported before any
                // parsing.
                string retString = FABDataService.postData("ExpressGST_FromFentemexServer", requestData, "ABDataService", true);

                if (string.IsNullOrWhiteSpace(retString))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Blank response from ExpressGST_FromFentemexServer");
                }
                // The reply must deserialize into IntegrationRetObject; a null from JsonToClass
                // means it did not, and the raw text is put in the error.
                integrationRetObject = ABConvert.JsonToClass(typeof(IntegrationRetObject), retString) as IntegrationRetObject;
                if (integrationRetObject == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Unable to cast response in IntegrationRetObject " + retString);
                }
            }

            // The direct and relayed paths meet here, so the same credential error comes back
            // whichever route was taken.
            if (integrationRetObject.ReturnCode != Integration.IntegrationReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid login credential to Express GST: " + integrationRetObject.Message);
            }
            // The login result's JsonDataTable is copied into the original retObject, which
            // ReturnOK then turns into the reply.
            retObject.JsonDataTable = integrationRetObject.JsonDataTable;

            return AbGeneralFunction.ReturnOK(retObject);
        }

        public ABServiceRetObject ExpressGST_Signup(Integration.ExpressGSTIntegration.IntegrationSetup info, string otp, string otp_verification_id)
        {
            return ABExpressGSTIntegration.Signup(info, otp, otp_verification_id);
        }

        public ABServiceRetObject ExpressGST_GetCaptcha()
        {
            return ABExpressGSTIntegration.GetCaptcha();
        }

        /// <summary>
        /// Calls Express GST with the caller-supplied token and no context or subscription check;
        /// only ReturnCode, Message and JsonDataTable carry over into the service result.
        /// </summary>
        public ABServiceRetObject ExpressGST_GetCompanyID(string gstn_user_name, string gstn_password, string gpc_id, string captcha_text, string login_token)
        {
            IntegrationRetObject integrationRetObject = Integration.ExpressGSTIntegration.GetCompanyID(gstn_user_name, gstn_password, gpc_id, captcha_text, login_token);

            if (integrationRetObject.ReturnCode != Integration.IntegrationReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.Error, integrationRetObject.Message);
            }

            return new ABServiceRetObject(APIReturnCode.OK, ""){ JsonDataTable = integrationRetObject.JsonDataTable };
        }

        /// <summary>
        /// Same mapping as ExpressGST_GetCompanyID: a failed integration result becomes Error with
        /// its message, a success becomes OK with its JsonDataTable.
        /// </summary>
        public ABServiceRetObject ExpressGST_GetGSTInfo(string pan, string company_gst_number)
        {
            IntegrationRetObject integrationRetObject = Integration.ExpressGSTIntegration.GetGSTInfo(pan, company_gst_number);

            if (integrationRetObject.ReturnCode != Integration.IntegrationReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.Error, integrationRetObject.Message);
            }
            
            return new ABServiceRetObject(APIReturnCode.OK, "") { JsonDataTable = integrationRetObject.JsonDataTable };
        }

        /// <summary>
        /// Needs only a resolved context; building and uploading the data, including what use_iff
        /// changes, are left to ABExpressGSTIntegration.UploadGSTR1.
        /// </summary>
        public ABServiceRetObject ExpressGST_UploadGSTR1(string GSTN, int year, int month, bool use_iff)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
            if (exData == null)
            {
                return retObject;
            }

            return ABExpressGSTIntegration.UploadGSTR1(exData, GSTN, year, month, use_iff);
        }

        public ABServiceRetObject ExpressGST_UploadGSTR2(string GSTN, int year, int month)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
            if (exData == null)
            {
                return retObject;
            }

            // The stored GSTR2 report filter serves as a template; its period and GSTIN are
            // overwritten below so the data covers only the requested month and GSTN.
            retObject = FABReportService.GetReportFilter(AbMenuMaster.GSTR2);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            AbIReportFilter filter = ABConvert.JsonToClass(typeof(AbIReportFilter), retObject.JsonDataTable) as AbIReportFilter;

            // period_from is day 1 of the given month and period_to is what
            // ABConvert.ToMonthEndDate gives for the same year and month; a month outside 1 to 12
            // makes the DateTime constructor throw.
            filter.period_from.value = ABConvert.ToDateTimeString(new DateTime(year, month, 1));
            filter.period_to.value = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(year, month));
            filter.gstin.value = GSTN;

            // The report data set built from the adjusted filter is handed with exData to
            // ABExpressGSTIntegration.UploadGSTR2.
            DataSet ds = FABReportService.GetGSTR2_ExcelData(exData, filter);

            return ABExpressGSTIntegration.UploadGSTR2(exData, GSTN, year, month, ds);
        }

        /// <summary>
        /// Returns GST numbers, GSTN credentials and the Express GST company column for the
        /// caller's company; which table is read depends on the company setup.
        /// </summary>
        public ABServiceRetObject GetExpressGSTCompanyMapping()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }

                string btransLog = string.Empty;
                DataSet ds = null;
                var settings = ServerStatic.GetCompanyGeneralSetup(exData);
                // Multi-location companies keep a GST number per row in mst_location; otherwise
                // the single ent_company row is read with vat_gst_no aliased to gst_no, so both
                // queries return the same columns. Rows whose GST number is null or empty are
                // excluded.
                if (settings.is_multi_location)
                {
                    ds = FABDataService.GetMisc(exData, "Select gst_no, gstn_user_name, gstn_password, express_gst_company " +
                                                        " from mst_location " +
                                                        " where enterprise_id = '" + EscapeSqlValue(exData.enterprise_id) + "' and company_id = '" + EscapeSqlValue(exData.company_id) + "' and ifnull(gst_no, '') <> '' " +
                                                        "", DatabaseType.Online, out btransLog);
                }
                else
                {
                    ds = FABDataService.GetMisc(exData, "Select vat_gst_no as gst_no, gstn_user_name, gstn_password, express_gst_company " +
                                                        " from ent_company " +
                                                        " where enterprise_id = '" + EscapeSqlValue(exData.enterprise_id) + "' and id = '" + EscapeSqlValue(exData.company_id) + "' and ifnull(vat_gst_no, '') <> '' " +
                                                        "", DatabaseType.Online, out btransLog);
                }

                // GetMisc reports query failures through btransLog, so that is checked before the
                // data set.
                if (!string.IsNullOrWhiteSpace(btransLog))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, btransLog);
                }

                // No matching rows is not an error: the result is OK with the message No Record
                // Found and no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: GetExpressGSTCompanyMapping" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the map_common rows for the caller's company that link a Vinculum warehouse (id2)
        /// to a local warehouse ID (id1).
        /// </summary>
        public ABServiceRetObject DisplayVinculumWarehouseMapping()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }

                string btransLog = "";

                // The left outer join keeps mappings whose id1 matches no mst_warehouse row,
                // giving a null ABWarehouseName. mapping_type is compared with the enum's
                // GetHashCode(), which for an int-backed enum is its numeric value.
                DataSet ds = FABDataService.GetMisc(exData, "Select m.id2 as VinculumWarehouse, m.id1 as ABWarehouseID, mst_warehouse.name as ABWarehouseName " +
                                                            " from map_common m " +
                                                            " left outer join mst_warehouse on mst_warehouse.id = m.id1 " +
                                                            " where m.enterprise_id = '" + EscapeSqlValue(exData.enterprise_id) + "' and m.company_id = '" + EscapeSqlValue(exData.company_id) + "' and m.mapping_type = " + ABMappingType.Warehouse_Vinculum.GetHashCode() +
                                                            "", DatabaseType.Online, out btransLog);

                if (!string.IsNullOrWhiteSpace(btransLog))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, btransLog);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: DisplayVinculumWarehouseMapping" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Converts the value to a string, with null becoming empty, and escapes it with
        /// MySqlHelper.EscapeString for use inside the single-quoted literals of the queries above.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(Convert.ToString(value) ?? "");
        }
    }
}
