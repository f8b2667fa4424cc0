/*
 * Joins this server's company records to the GSP integration layer for taxpayer search and for
 * GSTR2A/GSTR2B downloads. GetABUserInfo resolves the GSTN user name and e-way credentials for a
 * GSTIN. The token helpers look for a token in three places: an otp of the form "TOKEN=...", then
 * a per-GSTIN cache in ServerLocalStaticData (key "gstn" or "gstn_gstr2b"), and only then a call
 * to the integration service, whose result is cached. GetGstr2A feeds UpdateGSTR2A, which replaces
 * the stored rows for a period. For GSTR2B, GenerateOTPGSTR2B should run before GetGstr2B; when a
 * token is already cached it returns "TOKEN=..." in IDValue, which can be passed back as the otp.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.IO;
using System.Reflection;
using RestSharp;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Authentication;
using static Integration.GSPIntegrationService;
using Integration;

namespace ABServer
{
    static partial class ABGSPIntegrationService
    {
        /// <summary>
        /// Carries the credentials GetABUserInfo resolves; a fresh instance has all three fields
        /// null until filled.
        /// </summary>
        class UserInfo
        {
            internal string GSTNUserName, UserName, UserPassword;
        }
        /// <summary>
        /// Picks credentials by company mode. Single-location companies always use the company
        /// setup. Multi-location companies use the location row that matches the GSTIN, and can
        /// fall back to company e-way credentials. A null apiData gives a UserInfo with every field
        /// null.
        /// </summary>
        static UserInfo GetABUserInfo(APIExtendedData apiData, string GSTN)
        {
            if (apiData == null)
                return new UserInfo();

            UserInfo ret = new UserInfo();

            var companySetup = ServerStatic.GetCompanyBasicSetup(apiData);
            var companyGeneral = ServerStatic.GetCompanyGeneralSetup(apiData);

            // Both setups are loaded above because companySetup is also read by the multi-location
            // fallback.
            if (!companyGeneral.is_multi_location)
            {
                ret.GSTNUserName = companySetup.gstn_user_name;
                ret.UserName = companySetup.eway_user_name;
                ret.UserPassword = companySetup.eway_password;
            }
            else
            {
                string errorString = string.Empty;

                // Quotes are stripped from the GSTIN before it is used as the location lookup key,
                // the same way the other methods here clean gstin values.
                var userDataOfLocation = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetGSTNInfoFromLocation, out errorString,
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, GSTN.Replace("'", "")));

                // Only the first matching row is read; any further locations with the same GSTIN
                // are ignored.
                if (!ABConvert.IsEmptyDataSet(userDataOfLocation))
                {
                    ret.GSTNUserName = ABConvert.ToString(userDataOfLocation.Tables[0].Rows[0]["gstn_user_name"]);
                    ret.UserName = ABConvert.ToString(userDataOfLocation.Tables[0].Rows[0]["eway_user_name"]);
                    ret.UserPassword = ABConvert.ToString(userDataOfLocation.Tables[0].Rows[0]["eway_password"]);
                }

                // Falls back to the company's own e-way credentials only when the location gave no
                // user name and the company's GST number equals the GSTIN exactly. GSTNUserName is
                // not filled by this fallback, so it stays as the location row left it.
                if (string.IsNullOrWhiteSpace(ret.UserName) && !string.IsNullOrWhiteSpace(companySetup.eway_user_name) &&
                    companySetup.vat_gst_no == GSTN)
                {
                    ret.UserName = companySetup.eway_user_name;
                    ret.UserPassword = companySetup.eway_password;
                }
            }

            return ret;
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a quoted SQL literal,
        /// e.g. O'Neil\ becomes O''Neil\\. A null value gives "".
        /// </summary>
        static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Records one filing per enterprise, company, filing type, GSTIN and period. If a matching
        /// row exists, only its updated_at is touched; otherwise a new row is inserted. The JSON is
        /// then written to a file named after the row id, so a repeat filing for the same period
        /// overwrites the earlier JSON file. A null apiData does nothing, and no file is written.
        /// </summary>
        internal static void SaveGSTRFilingLog(APIExtendedData apiData, GSTRFilingType FilingType, string GSTN, DateTime FromDate, DateTime ToDate, string JsonData)
        {
            string errorString = "";

            if (apiData == null)
                return;

            // GSTN is pasted into the lookup text below and also stored, so quotes are removed
            // once here.
            GSTN = GSTN.Replace("'", "");

            // Dates are matched by day, month and year, so the time of day is ignored: a FromDate
            // at 10:30 matches a from_date stored at midnight on that day.
            // FilingType.GetHashCode() is the numeric type here and in the insert below, so the
            // two must use the same expression.
            var inpDataSet = FABDataService.GetMisc(apiData, "Select ID from gstr_filing " +
                                                                   " where enterprise_id = '" + apiData.enterprise_id + "' " +
                                                                   " and company_id = '" + apiData.company_id + "'" +
                                                                   " and filing_type = " + FilingType.GetHashCode() +
                                                                   " and gstn = '" + GSTN + "'" +
                                                                   " and day(from_date) = " + FromDate.Day +
                                                                   " and month(from_date) = " + FromDate.Month +
                                                                   " and year(from_date) = " + FromDate.Year +
                                                                   " and day(to_date) = " + ToDate.Day +
                                                                   " and month(to_date) = " + ToDate.Month +
                                                                   " and year(to_date) = " + ToDate.Year,
                                                                    DatabaseType.Online,
                                                                     out errorString,
                                                                    true);

            List<SetDataInfo> setData = new List<SetDataInfo>();

            Guid GuidID = Guid.Empty;

            // A valid data set means a filing row already exists; its id is reused so the JSON
            // file name stays stable.
            if (!AbValidateData.IsNotValidDataSet(inpDataSet))
            {
                GuidID = ABConvert.ToGuid(inpDataSet.Tables[0].Rows[0]["id"]);
                setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                new QueryParamML(ParamTypeML.ReplaceInQuery," update gstr_filing set updated_at = now() where id = '"+GuidID+"' ")));
            }
            else
            {
                GuidID = Guid.NewGuid();
                // Parameter order must match the SaveGSTRFiling query: id, created time,
                // enterprise, company, type, from, to, GSTN.
                setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveGSTRFiling,
                                new QueryParamML(ParamTypeML.Guid, GuidID),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, FilingType.GetHashCode()),
                                new QueryParamML(ParamTypeML.Date, FromDate),
                                new QueryParamML(ParamTypeML.Date, ToDate),
                                new QueryParamML(ParamTypeML.String, GSTN, (int)AbLengthMaster.String45)
                                ));
            }

            // The file write that follows does not look at the result of SetData.
            DataAccess.SetData(apiData, setData);

            // The path is built with a backslash separator under the GSTR service subdirectory.
            File.WriteAllText(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.GSTR) + @"\" + GuidID + ".json", JsonData);
        }

        internal partial class TaxPro
        {
            /// <summary>
            /// Looks up a taxpayer through the integration service, then maps the result onto this
            /// company's masters before returning it. The state code becomes a StateMaster id. The
            /// pincode gives a city name, which becomes a city id; a new city is created when the
            /// name is not on file. The enriched object replaces JsonDataTableExtn.
            /// </summary>
            internal static ABServiceRetObject SearchTaxPayer(APIExtendedData apiData, string gst_no)
            {
                IntegrationRetObject integrationRetObject = Integration.GSPIntegrationService.TaxPro.SearchTaxPayer(gst_no);

                // Failures, including a null result, are passed straight through without any
                // lookup.
                if (integrationRetObject == null || integrationRetObject.ReturnCode != IntegrationReturnCode.Success)
                    return FABDataService.ReturnFromIntegration(integrationRetObject);

                Integration.GSPIntegrationService.SearchTaxPayerResponse tempObj = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.SearchTaxPayerResponse),
                                                                                                        integrationRetObject.JsonDataTableExtn) as Integration.GSPIntegrationService.SearchTaxPayerResponse;

                // The state code is turned into an int and padded to four digits before lookup,
                // e.g. "7" becomes 7 and then "0007", and "27" becomes "0027".
                tempObj.state_id =  FABImportService.GetID(apiData, AbMenuMaster.StateMaster, string.Format("{0:D4}", ABConvert.ToInt32(tempObj.state_code)));

                string errorString = "";

                // The empty city_id column is a placeholder so that the city id found next can be
                // written into the same row.
                var dataSet = FABDataService.GetMisc(apiData, new Query(" select p.city, '' as city_id  from ab_pincode p " + " where p.pincode = '" + EscapeSqlLiteral(tempObj.pincode) + "'"),
                                                                                DatabaseType.Static, out errorString, true);

                if (!AbValidateData.IsNotValidDataSet(dataSet))
                {
                    // City names are matched exactly within the current company only.
                    var cityDataSet = FABDataService.GetMisc(apiData, "select id from mst_city " +
                                                                            " where company_id = '" + apiData.company_id + "' and name = '" + EscapeSqlLiteral(ABConvert.ToString(dataSet.Tables[0].Rows[0]["city"])) + "' ",
                                                                                DatabaseType.Online, out errorString, true);

                    if (!AbValidateData.IsNotValidDataSet(cityDataSet))
                    {
                        dataSet.Tables[0].Rows[0]["city_id"] = cityDataSet.Tables[0].Rows[0]["id"];
                    }
                }

                // errorString holds only the error from the most recent GetMisc call, so if the
                // city lookup ran, its error replaces the one from the pincode lookup.
                if (!string.IsNullOrWhiteSpace(errorString))
                    return new ABServiceRetObject(APIReturnCode.DataBaseError, errorString);

                // When the pincode is not found, tempObj.city is left as the integration service
                // returned it.
                if (!AbValidateData.IsNotValidDataSet(dataSet))
                {
                    DataRow pincodeRow = dataSet.Tables[0].Rows[0];

                    // A city id that does not convert to a non-empty Guid means the city is
                    // missing, so a new city master is saved under the resolved state and its new
                    // id is used.
                    if (ABConvert.ToGuid(pincodeRow["city_id"]) == Guid.Empty)
                    {
                        var addGSTINJson = new AbISingleLineMaster();
                        addGSTINJson.code_config = new ABMasterCodeConfig();
                        addGSTINJson.id = Guid.NewGuid().ToString();
                        addGSTINJson.inactive = false;
                        addGSTINJson.master_type = AbMenuMaster.CityMaster;
                        addGSTINJson.name = ABConvert.ToString(pincodeRow["city"]);
                        addGSTINJson.parent = tempObj.state_id;

                        FABDataService.SaveUpdate_City(apiData, true, addGSTINJson);

                        tempObj.city = addGSTINJson.id;
                    }
                    else
                    {
                        tempObj.city = ABConvert.ToString(pincodeRow["city_id"]);
                    }
                }

                // The enriched object is serialized back so callers see the state_id and city
                // values set above.
                integrationRetObject.JsonDataTableExtn = ABConvert.ClassToJson(tempObj);

                return FABDataService.ReturnFromIntegration(integrationRetObject);
            }

            /// <summary>
            /// Returns a token in the Message of a success result, trying three sources in turn. An
            /// otp starting with "TOKEN=" is returned directly after the prefix is removed. Next
            /// comes a cached token for the GSTIN under key "gstn". Last, a new token is requested
            /// with the otp and GSTN user name, and the returned Message is cached for later calls.
            /// </summary>
            static ABServiceRetObject GetToken(APIExtendedData apiData, string gstin, string otp, string gstn_user_name = "")
            {
                if (otp.StartsWith("TOKEN="))
                {
                    return new ABServiceRetObject (APIReturnCode.Success, otp.Replace("TOKEN=", ""));
                }

                // Quotes are stripped before the cache lookup, so cache keys and the integration
                // call both use the cleaned GSTIN.
                gstin = gstin.Replace("'", "");

                string access_token = ServerLocalStaticData.GetTaxProAccessToken(gstin, "gstn");

                if (!string.IsNullOrWhiteSpace(access_token))
                {
                    return new ABServiceRetObject (APIReturnCode.Success, access_token);
                }

                // The user name is resolved only when the caller gave none and company data is
                // available.
                if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                {
                    gstn_user_name = GetABUserInfo(apiData, gstin).GSTNUserName;
                }

                IntegrationRetObject integrationRetObject = Integration.GSPIntegrationService.TaxPro.GetToken(gstin, otp, gstn_user_name);

                if (integrationRetObject == null || integrationRetObject.ReturnCode != IntegrationReturnCode.Success)
                {
                    return FABDataService.ReturnFromIntegration(integrationRetObject);
                }

                // Only a successful integration result is cached; failures leave the cache
                // untouched, so the next call asks again.
                ServerLocalStaticData.SetTaxProAccessToken(gstin, "gstn", integrationRetObject.Message);

                return FABDataService.ReturnFromIntegration(integrationRetObject);
            }

            [System.Runtime.Serialization.DataContract]
            internal class GSTR2A
            {
                /// <summary>
                /// Gets a token, then downloads GSTR2A for the month and year. The response carries
                /// two JSON strings: the main data goes to JsonDataTable and the CDN data to
                /// JsonDataTableExtn, which is how UpdateGSTR2A reads them. Both strings are logged
                /// with the "GSTR2A_" prefix.
                /// </summary>
                internal static ABServiceRetObject GetGstr2A(APIExtendedData apiData, string gst_no, int month, int year, string otp, string gstn_user_name = "")
                {
                    // Resolving the user name here means GetToken receives it already filled and
                    // does not look it up again.
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gst_no).GSTNUserName;
                    }

                    var tokenInfo = GetToken(apiData, gst_no, otp, gstn_user_name);

                    if (tokenInfo.ReturnCode != APIReturnCode.Success)
                    {
                        return tokenInfo;
                    }

                    // Both the token and the original otp are passed on to the integration call.
                    IntegrationRetObject integrationRetObject = Integration.GSPIntegrationService.TaxPro.GSTR2A.GetGstr2A(gst_no, month, year, tokenInfo.Message, otp, gstn_user_name);

                    if (integrationRetObject == null || integrationRetObject.ReturnCode != IntegrationReturnCode.Success)
                        return FABDataService.ReturnFromIntegration(integrationRetObject);

                    var tempObj = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.TaxPro.GSTR2A.GSTR2AResponse), integrationRetObject.Message) as Integration.GSPIntegrationService.TaxPro.GSTR2A.GSTR2AResponse;

                    ABServiceRetObject abServiceRetObject = new ABServiceRetObject(APIReturnCode.Success, "");

                    abServiceRetObject.JsonDataTable = tempObj.str_resp_gstr2a;
                    abServiceRetObject.JsonDataTableExtn = tempObj.str_resp_gstr2a_cdn;

                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "gst_no: " + gst_no + ", month: " + month + ", year: " + year +
                                    Environment.NewLine + "main: " + tempObj.str_resp_gstr2a + Environment.NewLine +
                                    "cdn: " + tempObj.str_resp_gstr2a_cdn, "GSTR2A_");

                    return abServiceRetObject;
                }

                /// <summary>
                /// Replaces the stored GSTR2A rows for this company, GSTIN, month and year. The
                /// delete goes first in the batch, followed by one insert per item line. For
                /// example, two suppliers each with three invoices of two items give a delete plus
                /// twelve inserts. Everything runs in a single SetData call, whose result is
                /// returned.
                /// </summary>
                internal static ABServiceRetObject UpdateGSTR2A(APIExtendedData apiData, string gstin, int month, int year, string otp)
                {
                    var ABRetObj = GetGstr2A(apiData, gstin, month, year, otp);

                    // A null result from GetGstr2A becomes an Error result with its own message.
                    if (ABRetObj == null || ABRetObj.ReturnCode != APIReturnCode.Success)
                        return ABRetObj ?? new ABServiceRetObject(APIReturnCode.Error, "GSTR2A not received");

                    List<SetDataInfo> setData = new List<SetDataInfo>();

                    setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteTaxproGSTR2A,
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.String, gstin.Replace("'", "")),
                                        new QueryParamML(ParamTypeML.Int, month),
                                        new QueryParamML(ParamTypeML.Int, year)
                                        ));

                    // Main data that is missing or has no b2b entries adds no rows, but the delete
                    // still runs.
                    var main = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.TaxPro.GSTR2A.MainData), ABRetObj.JsonDataTable) as Integration.GSPIntegrationService.TaxPro.GSTR2A.MainData;

                    if (main != null && main.b2b != null && main.b2b.Count > 0)
                    {
                        foreach (var b2bRow in main.b2b)
                        {
                            foreach (var invRow in b2bRow.inv)
                            {
                                foreach (var itmRow in invRow.itms)
                                {
                                    // Each row copies invoice-level fields (value, type, place,
                                    // date, number, checksum) onto every item of that invoice. The
                                    // parameter order must match the SaveTaxproGSTR2A query.
                                    setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTaxproGSTR2A,
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.String, gstin.Replace("'", ""), (int)AbLengthMaster.String45),
                                            new QueryParamML(ParamTypeML.Int, month),
                                            new QueryParamML(ParamTypeML.Int, year),
                                            new QueryParamML(ParamTypeML.String, b2bRow.ctin, (int)AbLengthMaster.String50),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.csamt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.samt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.rt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.txval),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.camt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.iamt),
                                            new QueryParamML(ParamTypeML.Decimal, invRow.val),
                                            new QueryParamML(ParamTypeML.String, invRow.inv_typ),
                                            new QueryParamML(ParamTypeML.String, invRow.pos),
                                            new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(invRow.idt)),
                                            new QueryParamML(ParamTypeML.String, invRow.rchrg),
                                            new QueryParamML(ParamTypeML.String, invRow.inum, (int)AbLengthMaster.String50),
                                            new QueryParamML(ParamTypeML.String, invRow.chksum, (int)AbLengthMaster.String70)

                                        ));
                                }
                            }
                        }
                    }

                    // CDN notes go into the same table with the same parameter order: the note
                    // type takes the invoice-type slot, the place slot is left empty, and the note
                    // date and number take the invoice date and number slots.
                    var mainCDN = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.TaxPro.GSTR2A.MainDataCDN), ABRetObj.JsonDataTableExtn) as Integration.GSPIntegrationService.TaxPro.GSTR2A.MainDataCDN;

                    if (mainCDN != null && mainCDN.cdn != null && mainCDN.cdn.Count > 0)
                    {
                        foreach (var cdnRow in mainCDN.cdn)
                        {
                            foreach (var invRow in cdnRow.nt)
                            {
                                foreach (var itmRow in invRow.itms)
                                {
                                    setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTaxproGSTR2A,
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.String, gstin.Replace("'", ""), (int)AbLengthMaster.String45),
                                            new QueryParamML(ParamTypeML.Int, month),
                                            new QueryParamML(ParamTypeML.Int, year),
                                            new QueryParamML(ParamTypeML.String, cdnRow.ctin, (int)AbLengthMaster.String50),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.csamt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.samt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.rt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.txval),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.camt),
                                            new QueryParamML(ParamTypeML.Decimal, itmRow.itm_det.iamt),
                                            new QueryParamML(ParamTypeML.Decimal, invRow.val),
                                            new QueryParamML(ParamTypeML.String, invRow.ntty),
                                            new QueryParamML(ParamTypeML.String, ""),
                                            new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(invRow.nt_dt)),
                                            new QueryParamML(ParamTypeML.String, invRow.rchrg),
                                            new QueryParamML(ParamTypeML.String, invRow.nt_num, (int)AbLengthMaster.String50),
                                            new QueryParamML(ParamTypeML.String, invRow.chksum, (int)AbLengthMaster.String70)

                                        ));
                                }
                            }
                        }
                    }

                    // Because the delete is in the same list, running the method again for a
                    // period replaces the data rather than duplicating it.
                    return DataAccess.SetData(apiData, setData);
                }
            }

            [System.Runtime.Serialization.DataContract]
            internal partial class GSTR2B
            {
                /// <summary>
                /// Works like TaxPro.GetToken but uses the separate cache key "gstn_gstr2b" and the
                /// GSTR2B token endpoint, so GSTR2A and GSTR2B tokens are kept apart. The gstin is
                /// used as passed, without quotes being stripped.
                /// </summary>
                private static ABServiceRetObject GetToken(APIExtendedData apiData, string gstin, string otp, string gstn_user_name = "")
                {
                    if (otp.StartsWith("TOKEN="))
                    {
                        return new ABServiceRetObject (APIReturnCode.Success, otp.Replace("TOKEN=", ""));
                    }

                    string access_token = ServerLocalStaticData.GetTaxProAccessToken(gstin, "gstn_gstr2b");

                    if (!string.IsNullOrWhiteSpace(access_token))
                    {
                        return new ABServiceRetObject (APIReturnCode.Success, access_token);
                    }

                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gstin).GSTNUserName;
                    }

                    IntegrationRetObject integrationRetObject = Integration.GSPIntegrationService.TaxPro.GSTR2B.GetToken(gstin, otp, gstn_user_name);

                    if (integrationRetObject == null || integrationRetObject.ReturnCode != IntegrationReturnCode.Success)
                    {
                        return FABDataService.ReturnFromIntegration(integrationRetObject);
                    }

                    ServerLocalStaticData.SetTaxProAccessToken(gstin, "gstn_gstr2b", integrationRetObject.Message);

                    return FABDataService.ReturnFromIntegration(integrationRetObject);
                }

                /// <summary>
                /// When a GSTR2B token is already cached, no OTP is requested; the result is
                /// Success with IDValue set to "TOKEN=" plus the token, and the Message stays
                /// "Error". Passing that IDValue as the otp to GetGstr2B makes GetToken use the
                /// token directly. Otherwise the integration service is asked to send an OTP.
                /// </summary>
                internal static ABServiceRetObject GenerateOTPGSTR2B(APIExtendedData apiData, string gstin, string gstn_user_name = "")
                {
                    string access_token = ServerLocalStaticData.GetTaxProAccessToken(gstin, "gstn_gstr2b");

                    ABServiceRetObject retObj = new ABServiceRetObject (APIReturnCode.DataBaseError, "Error");

                    if (!string.IsNullOrWhiteSpace(access_token))
                    {
                        retObj.ReturnCode = APIReturnCode.Success;
                        retObj.IDValue = "TOKEN="+access_token;
                        return retObj;
                    }

                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gstin).GSTNUserName;
                    }

                    return FABDataService.ReturnFromIntegration(Integration.GSPIntegrationService.TaxPro.GSTR2B.GenerateOTPGSTR2B(gstin, gstn_user_name));
                }

                /// <summary>
                /// Resolves the user name, gets a GSTR2B token, and downloads the month. Unlike
                /// GetGstr2A, nothing is parsed, logged or stored here; the integration result is
                /// returned unchanged on both success and failure.
                /// </summary>
                internal static ABServiceRetObject GetGstr2B(APIExtendedData apiData, string gst_no, int month, int year, string otp, string gstn_user_name = "")
                {
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gst_no).GSTNUserName;
                    }

                    var tokenInfo = GetToken(apiData, gst_no, otp, gstn_user_name);

                    // A failed token step is returned as it stands, so its error message reaches
                    // the caller.
                    if (tokenInfo.ReturnCode != APIReturnCode.Success)
                    {
                        return tokenInfo;
                    }

                    IntegrationRetObject integrationRetObject = Integration.GSPIntegrationService.TaxPro.GSTR2B.GetGstr2B(gst_no, tokenInfo.Message, month, year, otp, gstn_user_name);

                    if (integrationRetObject == null || integrationRetObject.ReturnCode != IntegrationReturnCode.Success)
                        return FABDataService.ReturnFromIntegration(integrationRetObject);

                    return FABDataService.ReturnFromIntegration(integrationRetObject);
                }

            }
        }

    }
}
