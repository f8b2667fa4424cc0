/*
 * Authenticates each incoming service call and builds the caller context that the service's
 * operations run under: user, enterprise, company, database names, product type, subscription
 * limits and login flags. GetExtendedData reads the caller's header from one of three sources: the
 * offline parameters, an encrypted ab_token header or individual HTTP headers. It then either logs
 * the user in by username and password or validates the supplied ids, checks them against the
 * static and company databases, and applies access, subscription, hour and weekday rules before
 * verifying non-built-in API keys. Any failure returns null and leaves its reason on the passed
 * ABServiceRetObject. Contexts for non-login calls are cached per company and user in
 * ServerLocalStaticData, and a login clears that entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Every field is a DataMember, so the whole context can travel through the data-contract
    /// serializer. String fields start empty rather than null.
    /// </summary>
    [DataContract]
    public class APIExtendedData
    {
        /// <summary>
        /// Set from the user row's login_name for Accounts users, and from the header's username
        /// for every other master type.
        /// </summary>
        [DataMember]
        internal string username = string.Empty;
        /// <summary>
        /// Compared as a string with the header's enterprise_id, both on a cache hit and in the
        /// enterprise mismatch check, so it must keep the same text form the client sends.
        /// </summary>
        [DataMember]
        internal string enterprise_id = string.Empty;
        [DataMember]
        internal string company_id = string.Empty;
        [DataMember]
        internal string partner_code = string.Empty;
        [DataMember]
        internal string user_id = string.Empty;
        [DataMember]
        internal string user_role_id = string.Empty;
        /// <summary>
        /// Company database name read from the user, employee or company row. It is assigned before
        /// this object is passed to any query against DatabaseType.Online.
        /// </summary>
        [DataMember]
        internal string db_name = string.Empty;
        [DataMember]
        internal string company_code = string.Empty;
        /// <summary>
        /// Filled by FABDataService.GetOfflineDBName in GetExtendedData, but read straight from the
        /// company row in GetAPIDataForLoginCVSS.
        /// </summary>
        [DataMember]
        internal string offline_db_name = string.Empty;
        /// <summary>
        /// The raw key the client sent. It is part of the cache hit test and the only input
        /// GetClientType looks at.
        /// </summary>
        [DataMember]
        internal string api_key = string.Empty;

        /// <summary>
        /// Set only for non-guest Accounts users, from the is_super_admin column of the user's
        /// role. It stays false when the role row is missing.
        /// </summary>
        [DataMember]
        internal bool is_super_admin = false;
        /// <summary>
        /// The client's clock as parsed from the header. It is refreshed on every call, cache hits
        /// included, and falls back to server time when the plain header carries no valid date.
        /// </summary>
        [DataMember]
        internal DateTime client_date_time;
        /// <summary>
        /// Like user_phone_no and otp_based_login below, this is filled only by the data-database
        /// check for non-guest Accounts users. It stays empty for every other caller.
        /// </summary>
        [DataMember]
        internal string default_location_id = "";
        [DataMember]
        internal string user_phone_no = "";
        /// <summary>
        /// The constructor gives every instance an empty limits object. It is replaced only when a
        /// subscription row is found, so callers can read the limits without a null check on
        /// contexts built here.
        /// </summary>
        [DataMember]
        internal ABSubscriptionAllowed SubscriptionAllowed = null;
        /// <summary>
        /// A None value coming from the header is replaced by Accounts before it is stored here.
        /// </summary>
        [DataMember]
        internal AbMenuMaster master_type = AbMenuMaster.None;
        /// <summary>
        /// Set only on the login path: from the access row for normal users, or to CVSSMobile for
        /// employee logins.
        /// </summary>
        [DataMember]
        internal AbMobileDashBoardType mobile_dashboard_type = AbMobileDashBoardType.None;
        [DataMember]
        internal bool otp_based_login = false;
        /// <summary>
        /// Guest Accounts users skip the data-database user and company check.
        /// </summary>
        [DataMember]
        internal bool is_guest = false;
        [DataMember]
        internal string subscription_from = string.Empty;
        /// <summary>
        /// Comes from the subscription row when online and from the license mode when offline.
        /// Otherwise it keeps the enum default.
        /// </summary>
        [DataMember]
        internal ABSubscriptionProductType product_type;
        [DataMember]
        internal ABClientType client_type = ABClientType.Other;
        [DataMember]
        internal bool is_import = false;
        [DataMember]
        internal bool subscription_expired = false;
        [DataMember]
        internal AbIUserPermission userpermission = null;

        /// <summary>
        /// Creates the empty subscription limits object so that SubscriptionAllowed is never null
        /// on a fresh instance.
        /// </summary>
        public APIExtendedData()
        {
            SubscriptionAllowed = new ABSubscriptionAllowed();
        }

        /// <summary>
        /// Maps the stored key by exact, case-sensitive string comparison: the desktop key gives
        /// Desktop and the mobile key gives Mobile. Any other key, including the web and
        /// marketplace keys, gives Other.
        /// </summary>
        internal ABClientType GetClientType()
        {
            if (this.api_key == "DESKTOP-API-KEY-PLACEHOLDER")
            {
                return ABClientType.Desktop;
            }
            else if (this.api_key == "MOBILE-API-KEY-PLACEHOLDER")
            {
                return ABClientType.Mobile;
            }
            else
            {
                return ABClientType.Other;
            }
        }

        /// <summary>
        /// 1. Cehck All Info in HEader
        /// 2. Check APIKey is valid
        /// 3. Check User Id and Company Id are in proper Format
        /// 4. Check user Id is valid, -> Get All UserDetails
        /// 5. Check EnterpriseMismatch - Header - User Id is registered for this enterprise Id.
        /// 6. Check UserMismatch - Header - Company Id is registered for this User Id
        /// 7. Check UserCompanyMapping Exists in mst_user_company_mapped - In Master DB not in Database
        /// 8  Check User Exists in Database mst_user_login
        /// 9 Check Company Exists in Database mst_company
        /// 10 Compare Header and the Database.
        /// </summary>
        internal static APIExtendedData GetExtendedData(ABServiceRetObject retObject, bool isLoginAPI = false, string changed_company_id = "")
        {
            // Holds the API call-log write. It is sent in a single SetData call only when a
            // non-built-in key passes validation.
            List<SetDataInfo> sqllist = new List<SetDataInfo>();
            // Fresh header that the individual HTTP headers fill. A field whose header is missing
            // or invalid keeps the type's default.
            headerInfo headerInfo = new headerInfo();
            APIExtendedData aPIExtendedData = null;
            // Accumulates the API name so the exception log can show which endpoint failed.
            string mlMessage = "";

            try
            {
                #region 1-1. READ HEADER - IF OFFLINE MODE True - HEADER SHOULD BE COPIED FROM OfflineParameter
                // In offline mode the shared header object from offlineparameters is used
                // directly, with its client time first overwritten by server time. Because
                // headerInfo then refers to that shared object, later writes in this method also
                // change the shared offline header: the company override, the login ids and the
                // master type default.
                if (offlineparameters.offlinemode)
                {
                    offlineparameters.headerInfo.client_date_time = ABConvert.ToDateTimeString(DateTime.Now);
                    headerInfo = offlineparameters.headerInfo;

                }
                else if (WebOperationContext.Current != null)
                {
                    // Outside a WCF web call nothing is read here, and the header keeps its
                    // defaults.
                    System.ServiceModel.Web.IncomingWebRequestContext x = WebOperationContext.Current.IncomingRequest;
                    System.Net.WebHeaderCollection headers = x.Headers;

                    // The matched URI template's Data becomes the API name. It is kept even when
                    // ab_token supplies the rest of the header, and it is written to the call log.
                    headerInfo.apiname = ABConvert.ToString(x.UriTemplateMatch.Data);
                    mlMessage += " API Name: " + ABConvert.ToString(x.UriTemplateMatch.Data);

                    // A non-blank ab_token is decrypted and parsed as JSON, and it replaces all
                    // individual headers. Unlike the plain-header route, its eight fields are
                    // copied without GUID or date checks, and a missing client time gets no
                    // server-time fallback.
                    if (headers.AllKeys.Contains("ab_token") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["ab_token"])))
                    {
                        string decListString = ABConvert.DecryptWebRequest(ABConvert.ToString(headers["ab_token"]));
                        headerInfo clientHeader = ABConvert.JsonToClass(typeof(headerInfo), decListString) as headerInfo;

                        headerInfo.username = clientHeader.username;
                        headerInfo.company_id = clientHeader.company_id;
                        headerInfo.enterprise_id = clientHeader.enterprise_id;
                        headerInfo.user_id = clientHeader.user_id;
                        headerInfo.apikey = clientHeader.apikey;
                        headerInfo.password = clientHeader.password;
                        headerInfo.master_type = clientHeader.master_type;
                        headerInfo.client_date_time = clientHeader.client_date_time;
                    }
                    else
                    {
                        #region HEADER
                        // Each plain header is copied only when present and non-blank.
                        if (headers.AllKeys.Contains("username") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["username"])))
                        {
                            headerInfo.username = ABConvert.ToString(headers["username"]);
                        }

                        // GUID headers are kept only when they parse to a non-empty GUID. A
                        // malformed or all-zero id leaves the default in place, so the non-login
                        // format checks below reject it.
                        if (headers.AllKeys.Contains("company_id") && ABConvert.ToGuid(headers["company_id"]) != Guid.Empty)
                        {
                            headerInfo.company_id = ABConvert.ToString(headers["company_id"]);
                        }

                        if (headers.AllKeys.Contains("enterprise_id") && ABConvert.ToGuid(headers["enterprise_id"]) != Guid.Empty)
                        {
                            headerInfo.enterprise_id = ABConvert.ToString(headers["enterprise_id"]);
                        }

                        if (headers.AllKeys.Contains("user_id") && ABConvert.ToGuid(headers["user_id"]) != Guid.Empty)
                        {
                            headerInfo.user_id = ABConvert.ToString(headers["user_id"]);
                        }

                        if (headers.AllKeys.Contains("apikey") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["apikey"])))
                        {
                            headerInfo.apikey = ABConvert.ToString(headers["apikey"]);
                        }

                        if (headers.AllKeys.Contains("password") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["password"])))
                        {
                            headerInfo.password = ABConvert.ToString(headers["password"]);
                        }

                        // The master type is taken whenever the key is present, cast from an
                        // integer to the enum without a range check.
                        if (headers.AllKeys.Contains("master_type"))
                        {
                            headerInfo.master_type = (AbMenuMaster)ABConvert.ToInt32(headers["master_type"]);
                        }


                        // A client date is accepted only when it parses to something other than
                        // DBMinimumDate. Otherwise the server's current time is stored as a string
                        // instead.
                        if (headers.AllKeys.Contains("client_date_time") && ABConvert.ToDateTimeFromString(ABConvert.ToString(headers["client_date_time"])) != ABConvert.DBMinimumDate)
                        {
                            headerInfo.client_date_time = ABConvert.ToString(headers["client_date_time"]);
                        }
                        else
                        {
                            headerInfo.client_date_time = ABConvert.ToDateTimeString(DateTime.Now);
                        }
                        #endregion
                    }
                }
                #endregion 1-2. READ HEADER - In ONLINE MODE - Header is readToHeaderInfo

                // The company switch is applied after every header source and before validation,
                // so the new company goes through the same checks as a client-sent id. On the
                // login path it is later overwritten by the user's default company.
                if (!string.IsNullOrWhiteSpace(changed_company_id))
                {
                    headerInfo.company_id = changed_company_id;
                }

                #region 2. CHECK APIKEY IS PRESNT even OFFLINE, BECAUSE THAT WILL ALSO BE AUTHENTICATED
                // The key must be present even offline. Only its presence is checked here; whether
                // it is valid is decided at the end of the method.
                if (string.IsNullOrWhiteSpace(headerInfo.apikey))
                {
                    retObject.Message = "InvalidHeader - apikey";
                    retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                    return null;
                }
                #endregion 2. Check APIKEY - is valid Format and EXIST IN Database
                #region 3. CHECK USER ID and COMPANY ID are Valid Format
                string error = string.Empty;
                DataSet ds = null;
                DataRow data_row = null;
                // The login query receives the username, the decrypted password and the raw header
                // password.
                string encDecPassword = ABConvert.DecryptPassword(headerInfo.password);
                bool isValidESSlogin = false;

                if (isLoginAPI)
                {
                    // Login path: looks the user up in the static database by credentials. An
                    // error from the query ends the call with only the message set.
                    ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.LoginUserCompanyID, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.username)), new QueryParamML(ParamTypeML.String, encDecPassword), new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.password)) });
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        retObject.Message = error;
                        return null;
                    }
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        // When no login user matches, an online call falls back to the employee
                        // table, matched by phone number and decrypted password. Offline calls go
                        // straight to the rejection below.
                        if (!offlineparameters.offlinemode)
                        {
                            String strSql = "select id as user_id, enterprise_id, company_id as DefCompanyID, name, db_name " +
                                " from ent_user_employee " +
                                " where phone_no = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(headerInfo.username)) + "' And login_password = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(encDecPassword)) + "'";
                            ds = FABDataService.GetMisc(null, strSql, DatabaseType.Static, out error, true);
                            if (!string.IsNullOrWhiteSpace(error))
                            {
                                retObject.Message = error;
                                return null;
                            }
                            if (!ABConvert.IsEmptyDataSet(ds))
                            {
                                // An employee match is accepted only with the mobile key. Any
                                // other key is rejected as invalid credentials.
                                if (headerInfo.apikey != "MOBILE-API-KEY-PLACEHOLDER")
                                {
                                    retObject.Message = "ESS User allowed to Login through Mobile app only";
                                    retObject.ReturnCode = APIReturnCode.P012_InValidUserNameOrPassword;
                                    return null;
                                }
                                else
                                {
                                    // This flag drives the rest of the employee login: db_name
                                    // comes from the employee row, the access-type check is
                                    // skipped and the dashboard is fixed to CVSSMobile.
                                    isValidESSlogin = true;
                                    headerInfo.master_type = AbMenuMaster.ESS_Employee;
                                    headerInfo.enterprise_id = ABConvert.ToString(ds.Tables[0].Rows[0]["enterprise_id"]);
                                }
                            }
                        }
                        // No login user and no accepted employee means the credentials are
                        // invalid.
                        if (!isValidESSlogin)
                        {
                            retObject.Message = "Invalid User Name Or Password";
                            retObject.ReturnCode = APIReturnCode.P012_InValidUserNameOrPassword;
                            return null;
                        }
                    }
                    // Row zero of either query works here, because the employee query aliases id
                    // and company_id to user_id and DefCompanyID.
                    data_row = ds.Tables[0].Rows[0];
                    if (ABConvert.ToGuid(data_row["DefCompanyID"]) == Guid.Empty)
                    {
                        retObject.Message = "Default Company Not Set For The User";
                        retObject.ReturnCode = APIReturnCode.P011_CompanyNotSetForTheUser;
                        return null;
                    }
                    headerInfo.user_id = ABConvert.ToString(data_row["user_id"]);
                    headerInfo.company_id = ABConvert.ToString(data_row["DefCompanyID"]);
                    // Clears any cached context for this company and user, so the next non-login
                    // call rebuilds it from the database.
                    ServerLocalStaticData.ResetAPIExtendedData(headerInfo.company_id, headerInfo.user_id);
                }
                else
                {
                    // Non-login calls must carry a username and three well-formed GUIDs. Each
                    // failure returns P004 without touching the cache.
                    if (string.IsNullOrWhiteSpace(headerInfo.username))
                    {
                        retObject.Message = "Invalid Header - username";
                        retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                        return null;
                    }

                    if (!AbValidateData.IsValidGUID(headerInfo.company_id))
                    {
                        retObject.Message = "Invalid Header - company_id";
                        retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                        // No Loggin - inform user to logout immediately
                        return null;
                    }

                    if (!AbValidateData.IsValidGUID(headerInfo.enterprise_id))
                    {
                        retObject.Message = "Invalid Header - enterprise_id";
                        retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                        return null;
                        // No Loggin - inform user to logout immediately
                    }

                    if (!AbValidateData.IsValidGUID(headerInfo.user_id))
                    {
                        retObject.Message = "Invalid Header - user_id";
                        retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                        // No Loggin - inform user to logout immediately
                        return null;
                    }
                    #endregion 3. Check User ID and Company ID
                    #region 4. CACHE - Get All UserDetails
                    // A cached context is reused only when both the enterprise id and the key
                    // match the header. A different key or enterprise for the same company and
                    // user rebuilds the context and overwrites the cache at the end. On a hit only
                    // the client time is refreshed, and none of the later checks run:
                    // subscription, hours, weekdays and key logging.
                    aPIExtendedData = ServerLocalStaticData.GetAPIExtendedData(headerInfo.company_id, headerInfo.user_id);
                    if (aPIExtendedData != null && aPIExtendedData.enterprise_id == ABConvert.ToString(headerInfo.enterprise_id) && aPIExtendedData.api_key == ABConvert.ToString(headerInfo.apikey))
                    {
                        aPIExtendedData.api_key = ABConvert.ToString(headerInfo.apikey);
                        aPIExtendedData.client_date_time = ABConvert.ToDateTimeFromString(headerInfo.client_date_time);
                        return aPIExtendedData;
                    }
                }
                #endregion 4. CACHE - Get All UserDetails
                #region 4. FIRST TIME - Get All UserDetails
                // First-time or login build: the context is assembled from scratch from here on.
                aPIExtendedData = new APIExtendedData();

                aPIExtendedData.api_key = ABConvert.ToString(headerInfo.apikey);
                aPIExtendedData.client_date_time = ABConvert.ToDateTimeFromString(headerInfo.client_date_time);

                if (headerInfo.master_type == AbMenuMaster.None)
                {
                    // Master Type is not Present. so, It is from Desktop - the default is accounts Only
                    headerInfo.master_type = AbMenuMaster.Accounts;
                }

                // For an employee login, the row from the employee lookup supplies the company
                // database name.
                if (isValidESSlogin)
                {
                    aPIExtendedData.db_name = ABConvert.ToString(data_row["db_name"]);
                }

                if (headerInfo.master_type == AbMenuMaster.Accounts)
                {
                    // Accounts users are read from the static database by company and user id. No
                    // row ends the call with P068.
                    ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.LoginUserNew, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, headerInfo.company_id), new QueryParamML(ParamTypeML.Guid, headerInfo.user_id) });
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        // User Does not Exist so Inform User to logout
                        retObject.Message = "User not Valid";
                        retObject.ReturnCode = APIReturnCode.P068_UserNotValid;
                        // No Loggin - inform user to logout immediately
                        return null;
                    }
                    data_row = ds.Tables[0].Rows[0];

                    // An unverified email blocks the call. The message differs only in whether the
                    // user is a guest.
                    if (ABConvert.ToInt32(data_row["email_verified"]) == 0)
                    {
                        if (ABConvert.ToInt32(data_row["is_guest"]) == 1)
                        {
                            retObject.Message = "Email verification pending from guest user";
                        }
                        else
                        {
                            retObject.Message = "Enterprise Registration not verified";
                        }
                        retObject.ReturnCode = APIReturnCode.P068_UserNotValid;
                        return null;
                    }

                    aPIExtendedData.is_guest = ABConvert.ToInt32(data_row["is_guest"]) == 1 ? true : false;
                    aPIExtendedData.username = ABConvert.ToString(data_row["login_name"]);
                    aPIExtendedData.enterprise_id = ABConvert.ToString(data_row["enterprise_id"]);
                    //Company Id is Checked for Below
                    aPIExtendedData.db_name = ABConvert.ToString(data_row["db_name"]);
                    aPIExtendedData.company_code = ABConvert.ToString(data_row["company_code"]);
                    aPIExtendedData.partner_code = ABConvert.ToString(data_row["partner_code"]);
                }
                else if (isValidESSlogin)
                {
                    // Reachable only on login, because isValidESSlogin is set nowhere else. The
                    // employee must exist in the company database for this company and id.
                    string strSql = "select id, left_date " +
                       " from mst_employee " +
                       " where company_id = '" + headerInfo.company_id + "' and id = '" + headerInfo.user_id + "'";
                    ds = FABDataService.GetMisc(aPIExtendedData, strSql, DatabaseType.Online, out error, true);
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        retObject.Message = "Employee not available in database";
                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                        return null;
                    }
                    DataRow row = ds.Tables[0].Rows[0];
                    // A left_date equal to DBMinimumDate means no leaving date. Only a leaving
                    // date already in the past blocks the call; a future date still admits the
                    // employee.
                    if (ABConvert.ToDateTime(row["left_date"]) != ABConvert.DBMinimumDate && ABConvert.ToDateTime(row["left_date"]) < DateTime.Now)
                    {
                        retObject.Message = "Employee is Left";
                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                        return null;
                    }

                    aPIExtendedData.is_guest = false;
                    aPIExtendedData.username = headerInfo.username;
                    aPIExtendedData.enterprise_id = headerInfo.enterprise_id;
                    aPIExtendedData.partner_code = string.Empty;
                }
                else
                {
                    // Any other master type reads the company row by company id and takes the
                    // username from the header, not from the database.
                    ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetcompanyInfoInLoginCVSS, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, headerInfo.company_id) });
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        // User Does not Exist so Inform User to logout
                        retObject.Message = "Invalid Company_id";
                        retObject.ReturnCode = APIReturnCode.P068_UserNotValid;
                        return null;
                    }
                    data_row = ds.Tables[0].Rows[0];

                    aPIExtendedData.is_guest = false;
                    aPIExtendedData.username = headerInfo.username;
                    aPIExtendedData.enterprise_id = ABConvert.ToString(data_row["enterprise_id"]);
                    aPIExtendedData.db_name = ABConvert.ToString(data_row["db_name"]);
                    aPIExtendedData.partner_code = string.Empty;
                }

                // These three values always come from the header, after any login or
                // company-switch overrides have been applied.
                aPIExtendedData.user_id = headerInfo.user_id;
                aPIExtendedData.master_type = headerInfo.master_type;
                aPIExtendedData.company_id = headerInfo.company_id;
                aPIExtendedData.offline_db_name = FABDataService.GetOfflineDBName(headerInfo.company_id);
                #endregion 5. Get All UserDetails
                #region 5-1. Is Access Valid For Login : is_allowed_for_mysuite
                // Login-only access check, skipped for employee logins.
                if (isLoginAPI)
                {
                    if (!isValidESSlogin)
                    {
                        // The access type passed is MarketPlace for the marketplace key and Manual
                        // for every other key. An empty result means the user may not log in that
                        // way.
                        ds = DataAccess.GetData(aPIExtendedData, DatabaseType.Online, DataAccess.GetQuerySubType.ValidateAccessType, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.company_id)), new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.user_id)), new QueryParamML(ParamTypeML.Int, headerInfo.apikey == "MARKETPLACE-API-KEY-PLACEHOLDER" ? (int)AbUserAccessType.MarketPlace : (int)AbUserAccessType.Manual) });
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            retObject.Message = "Error in Query: ValidateAccessType : " + error;
                            retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                            return null;
                        }

                        if (ABConvert.IsEmptyDataSet(ds))
                        {
                            retObject.Message = "User not permitted to login in " + (headerInfo.apikey == "MARKETPLACE-API-KEY-PLACEHOLDER" ? "Market Place" : "Calveria");
                            retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                            return null;
                        }

                        data_row = ds.Tables[0].Rows[0];

                        // Each per-client flag blocks only its own key when set to 1: desktop,
                        // either web key, or mobile. The marketplace key and unknown keys have no
                        // flag here.
                        if (ABConvert.ToString(headerInfo.apikey) == "DESKTOP-API-KEY-PLACEHOLDER" && ABConvert.ToInt32(data_row["disallow_desktop_access"]) == 1)
                        {
                            retObject.Message = "User not permitted to login in Desktop Applicatioin";
                            retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                            return null;
                        }

                        if (ABConvert.ToString(headerInfo.apikey) == "WEB-API-KEY-PLACEHOLDER" || ABConvert.ToString(headerInfo.apikey) == "WEB-V2-API-KEY-PLACEHOLDER")
                        {
                            if (ABConvert.ToInt32(data_row["disallow_web_access"]) == 1)
                            {
                                retObject.Message = "User not permitted to login in Web Applicatioin";
                                retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                                return null;
                            }
                        }

                        if (ABConvert.ToString(headerInfo.apikey) == "MOBILE-API-KEY-PLACEHOLDER" && ABConvert.ToInt32(data_row["disallow_mobile_access"]) == 1)
                        {
                            retObject.Message = "User not permitted to login in Mobile Applicatioin";
                            retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                            return null;
                        }
                        // The dashboard type is taken from the same access row that passed the
                        // checks.
                        aPIExtendedData.mobile_dashboard_type = (AbMobileDashBoardType)ABConvert.ToInt32(ds.Tables[0].Rows[0]["mobile_dashboard_type"]);
                    }
                    else
                    {
                        aPIExtendedData.mobile_dashboard_type = AbMobileDashBoardType.CVSSMobile;
                    }
                }
                #endregion
                else
                {
                    #region 5. Compare Header and database

                    // On non-login calls the header must match what the database returned. For
                    // Accounts users the enterprise comes from the user row; for other master
                    // types it comes from the company row.
                    if (aPIExtendedData.enterprise_id != ABConvert.ToString(headerInfo.enterprise_id))
                    {
                        retObject.Message = "EnterpriseMismatch";
                        retObject.ReturnCode = APIReturnCode.P015_EnterpriseMismatch;
                        return null;
                    }

                    if (aPIExtendedData.user_id != ABConvert.ToString(headerInfo.user_id))
                    {
                        retObject.Message = "UserMismatch";
                        retObject.ReturnCode = APIReturnCode.P016_UserMismatch;
                        // No Loggin - inform user to logout immediately
                        return null;
                    }
                    #endregion 5. Compare Header and database

                    #region 7. Check UserCompanyMapping exists
                    // Accounts users also need at least one company mapping. Either an empty
                    // result or a MapCount of zero is rejected with P014.
                    if (headerInfo.master_type == AbMenuMaster.Accounts)
                    {
                        ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.CheckUserCompanyMapping, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, headerInfo.company_id), new QueryParamML(ParamTypeML.Guid, headerInfo.user_id) });
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            retObject.Message = error;
                            return null;
                        }
                        if (ABConvert.IsEmptyDataSet(ds) || ABConvert.ToInt32(ds.Tables[0].Rows[0]["MapCount"]) == 0)
                        {
                            // There is no Company Mapped to the USer
                            retObject.Message = "No Company Allocated to User";
                            retObject.ReturnCode = APIReturnCode.P014_NoCompanyAllocatedToUser;
                            return null;
                        }
                    }
                    #endregion

                    // Offline, the product type follows the license mode.
                    if (offlineparameters.offlinemode)
                    {
                        ABLicenseMode lic_mode = offlineparameters.GetLicenseMode();
                        switch (lic_mode)
                        {
                            case ABLicenseMode.CVSS:
                                aPIExtendedData.product_type = ABSubscriptionProductType.ABCVSS;
                                break;
                            case ABLicenseMode.CVSSPOS:
                                aPIExtendedData.product_type = ABSubscriptionProductType.ABCVSSPOS;
                                break;
                            case ABLicenseMode.Executive:
                                aPIExtendedData.product_type = ABSubscriptionProductType.ABExecutive;
                                break;
                            case ABLicenseMode.Boss:
                                aPIExtendedData.product_type = ABSubscriptionProductType.ABBoss;
                                break;
                            case ABLicenseMode.POS:
                                aPIExtendedData.product_type = ABSubscriptionProductType.ABPOS;
                                break;
                            default:
                                // A mode with no case above changes product_type only when it
                                // equals the enum's default. In that case the offline subscription
                                // information supplies the product type.
                                if (lic_mode == default(ABLicenseMode))
                                {
                                    aPIExtendedData.product_type = offlineparameters.SubscriptionInformation.product_type;
                                }
                                break;
                        }

                    }
                    else
                    {
                        #region Is Valid Subscription - DEActivate user
                        //Subscription No Need to Login normally
                        ds = DataAccess.GetData(aPIExtendedData, DatabaseType.Static, DataAccess.GetQuerySubType.IsSubscriptionExpired, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, aPIExtendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, headerInfo.company_id) });
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            retObject.Message = error;
                            return null;
                        }
                        if (!ABConvert.IsEmptyDataSet(ds))
                        {
                            data_row = ds.Tables[0].Rows[0];
                            aPIExtendedData.product_type = (ABSubscriptionProductType)ABConvert.ToInt32(data_row["product_type"]);

                            aPIExtendedData.SubscriptionAllowed = new ABSubscriptionAllowed();
                            aPIExtendedData.SubscriptionAllowed.allowed_b2b = ABConvert.ToInt32(data_row["allowed_invoice"]);
                            aPIExtendedData.SubscriptionAllowed.allowed_item = ABConvert.ToInt32(data_row["allowed_item"]);
                            aPIExtendedData.SubscriptionAllowed.allowed_customer = ABConvert.ToInt32(data_row["allowed_customer"]);
                            aPIExtendedData.SubscriptionAllowed.allowed_b2c = ABConvert.ToInt32(data_row["allowed_pos_invoice"]);
                            aPIExtendedData.SubscriptionAllowed.allowed_employee = ABConvert.ToInt32(data_row["allowed_employee"]);
                            aPIExtendedData.SubscriptionAllowed.allowed_location = ABConvert.ToInt32(data_row["allowed_location"]);

                            ServerStatic.ResetSubscriptionInfo(headerInfo.company_id);
                        }
                        #endregion
                    }

                    // Hour and weekday rules apply only on non-login calls and only to these four
                    // master types. A null permission object means no restriction.
                    if (headerInfo.master_type == AbMenuMaster.Accounts || headerInfo.master_type == AbMenuMaster.CVSS || headerInfo.master_type == AbMenuMaster.CVSS_Boss || headerInfo.master_type == AbMenuMaster.ESS_Employee)
                    {
                        #region restrict time
                        AbIUserPermission perm = ServerStatic.GetUserPermission(aPIExtendedData);
                        if (perm != null)
                        {
                            if (perm.restrict_for_timing)
                            {
                                // An hour value of zero means that bound is unset. With from 9 and
                                // up to 18, 08:59 is rejected, 17:30 is allowed and 18:00 is
                                // rejected. The rule uses the server's clock, not
                                // client_date_time.
                                if (perm.allowed_from_hour != 0 && perm.allowed_upto_hour != 0)
                                {
                                    if (DateTime.Now.Hour < perm.allowed_from_hour || DateTime.Now.Hour >= perm.allowed_upto_hour)
                                    {

                                        retObject.Message = "User is only Allowed between " + perm.allowed_from_hour + " hour to " + perm.allowed_upto_hour + " hour";
                                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                                        return null;
                                    }
                                }
                                else if (perm.allowed_from_hour != 0)
                                {
                                    if (DateTime.Now.Hour < perm.allowed_from_hour)
                                    {
                                        retObject.Message = "User is only Allowed after " + perm.allowed_from_hour + " hour";
                                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                                        return null;
                                    }
                                }
                                else if (perm.allowed_upto_hour != 0)
                                {
                                    if (DateTime.Now.Hour >= perm.allowed_upto_hour)
                                    {
                                        retObject.Message = "User is only Allowed before " + perm.allowed_upto_hour + " hour";
                                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                                        return null;
                                    }
                                }
                            }

                            // Weekdays are enforced only when the list has exactly seven entries
                            // and at least one of them is true. A list of another length, or seven
                            // false entries, leaves every day allowed.
                            if (perm.allowed_weekdays != null && perm.allowed_weekdays.Count > 0)
                            {
                                bool is_restrict_days = true;

                                if (perm.allowed_weekdays.Count == 7)
                                {
                                    foreach (var item in perm.allowed_weekdays)
                                    {
                                        if (item)
                                        {
                                            is_restrict_days = false;
                                            break;
                                        }
                                    }
                                }

                                if (!is_restrict_days)
                                {
                                    // The list is indexed by the weekday's numeric value, Sunday
                                    // being 0; on a Monday index 1 is read.
                                    if (perm.allowed_weekdays[DateTime.Now.DayOfWeek.GetHashCode()] == false)
                                    {
                                        retObject.Message = "User is Not Allowed for " + DateTime.Now.DayOfWeek.ToString();
                                        retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                                        return null;
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }

                #region Check in the Database
                // Runs on both login and non-login builds for non-guest Accounts users. The user
                // must exist in the company database.
                if (headerInfo.master_type == AbMenuMaster.Accounts && !aPIExtendedData.is_guest)
                {
                    #region --10 Check USER and company Id is in DB
                    ds = DataAccess.GetData(aPIExtendedData, DatabaseType.Online, DataAccess.GetQuerySubType.CheckUserInDataDB, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, headerInfo.company_id), new QueryParamML(ParamTypeML.String, aPIExtendedData.user_id) });
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        retObject.Message = error;
                        return null;
                    }
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        retObject.Message = "User Not Saved In Database";
                        retObject.ReturnCode = APIReturnCode.P013_UserNotSavedInDatabase;
                        return null;
                    }
                    // A user row with a CompanyCount of zero means the company itself is missing,
                    // and it is reported with the same P013 code.
                    if (ABConvert.ToInt32(ds.Tables[0].Rows[0]["CompanyCount"]) == 0)
                    {
                        retObject.Message = "Company Not Saved In Database";
                        retObject.ReturnCode = APIReturnCode.P013_UserNotSavedInDatabase;
                        return null;
                    }
                    aPIExtendedData.default_location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["default_location_id"]);
                    aPIExtendedData.otp_based_login = ABConvert.ToInt32(ds.Tables[0].Rows[0]["otp_based_login"]) == 1 ? true : false;
                    aPIExtendedData.user_phone_no = ABConvert.ToString(ds.Tables[0].Rows[0]["phone_no"]);
                    aPIExtendedData.user_role_id = ABConvert.ToString(ds.Tables[0].Rows[0]["user_role_id"]);

                    // The role's flag is looked up separately. A missing role row leaves
                    // is_super_admin false.
                    DataSet is_super_admin = FABDataService.GetMisc(aPIExtendedData, "select is_super_admin from mst_user_role where id = '" + aPIExtendedData.user_role_id + "'", DatabaseType.Online, out error, true);
                    if (!AbValidateData.IsNotValidDataSet(is_super_admin))
                    {
                        aPIExtendedData.is_super_admin = ABConvert.ToInt32(is_super_admin.Tables[0].Rows[0]["is_super_admin"]) == 1 ? true : false;
                    }
                    #endregion
                }

                #endregion

                // The five built-in keys skip database validation and logging. Any other key must
                // be registered for the enterprise.
                if (ABConvert.ToString(headerInfo.apikey) != "DESKTOP-API-KEY-PLACEHOLDER" && ABConvert.ToString(headerInfo.apikey) != "MOBILE-API-KEY-PLACEHOLDER"
                    && ABConvert.ToString(headerInfo.apikey) != "WEB-API-KEY-PLACEHOLDER" && ABConvert.ToString(headerInfo.apikey) != "WEB-V2-API-KEY-PLACEHOLDER"
                    && ABConvert.ToString(headerInfo.apikey) != "MARKETPLACE-API-KEY-PLACEHOLDER")
                {
                    #region --1 Check API KEY
                    ds = DataAccess.GetData(aPIExtendedData, DatabaseType.Static, DataAccess.GetQuerySubType.IsValidAPIKey, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.apikey)), new QueryParamML(ParamTypeML.Guid, aPIExtendedData.enterprise_id) });
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        retObject.Message = error;
                        return null;
                    }
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        retObject.Message = "InvalidHeader - apikey";
                        retObject.ReturnCode = APIReturnCode.P004_InValidHeader;
                        // No Loggin - inform user to logout immediately
                        return null;
                    }
                    // Each accepted external-key call writes one log row: a new id, server time,
                    // enterprise, company, key and API name.
                    sqllist.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveAPICallLog,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, aPIExtendedData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, headerInfo.company_id),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(headerInfo.apikey), 36),
                        new QueryParamML(ParamTypeML.String, headerInfo.apiname, 50)));
                    DataAccess.SetData(null, sqllist);
                    #endregion
                }
            }
            catch (Exception e)
            {
                // The log entry carries the accumulated API name. The caller gets P000 with the
                // exception's message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message + " " + mlMessage);
                retObject.ReturnCode = APIReturnCode.P000_GeneralError;
                retObject.Message = e.Message;
                return null;
            }

            // Only non-login contexts are cached. A login result is returned uncached, and its
            // entry was cleared earlier.
            if (!isLoginAPI)
            {
                ServerLocalStaticData.SetAPIExtendedData(headerInfo.company_id, headerInfo.user_id, aPIExtendedData);
            }

            return aPIExtendedData;
        }

        /// <summary>
        /// Builds a CVSS context from a company code alone, without user credentials, and reports
        /// failure through the error argument. Unlike GetExtendedData, it sets no return code,
        /// caches nothing and applies no hour, weekday or access rules.
        /// </summary>
        internal static APIExtendedData GetAPIDataForLoginCVSS(string company_code, out string error)
        {
            error = string.Empty;

            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetcompanyInfoInLoginCVSS, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, company_code) });
            // An empty lookup replaces any query error with the invalid-input message.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                error = "Invalid Input : company_code";
                return null;
            }
            DataRow data_row = ds.Tables[0].Rows[0];

            APIExtendedData aPIExtendedData = new APIExtendedData();
            aPIExtendedData.company_id = ABConvert.ToString(data_row["company_id"]);
            aPIExtendedData.db_name = ABConvert.ToString(data_row["db_name"]);
            aPIExtendedData.enterprise_id = ABConvert.ToString(data_row["enterprise_id"]);
            aPIExtendedData.offline_db_name = ABConvert.ToString(data_row["offline_db_name"]);

            aPIExtendedData.master_type = AbMenuMaster.CVSS;

            // The user id is the company's default mobile user from the general setup. A missing
            // setup row leaves user_id empty and does not reject the call.
            String strSql = "select mobile_default_cvess_user_id " +
                " from con_setup_general " +
                " where enterprise_id = '" + aPIExtendedData.enterprise_id + "' and company_id = '" + aPIExtendedData.company_id + "'";
            ds = FABDataService.GetMisc(aPIExtendedData, strSql, DatabaseType.Online, out error, true);
            if (!string.IsNullOrWhiteSpace(error))
            {
                return null;
            }
            String user_id = "";
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                user_id = ABConvert.ToString(ds.Tables[0].Rows[0]["mobile_default_cvess_user_id"]);
            }
            aPIExtendedData.user_id = user_id;

            // The same subscription lookup as the login flow, except that the company's
            // subscription cache is not reset here.
            ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.IsSubscriptionExpired, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, aPIExtendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, aPIExtendedData.company_id) });
            if (!string.IsNullOrWhiteSpace(error))
            {
                return null;
            }
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                data_row = ds.Tables[0].Rows[0];
                aPIExtendedData.product_type = (ABSubscriptionProductType)ABConvert.ToInt32(data_row["product_type"]);

                aPIExtendedData.SubscriptionAllowed = new ABSubscriptionAllowed();
                aPIExtendedData.SubscriptionAllowed.allowed_b2b = ABConvert.ToInt32(data_row["allowed_invoice"]);
                aPIExtendedData.SubscriptionAllowed.allowed_item = ABConvert.ToInt32(data_row["allowed_item"]);
                aPIExtendedData.SubscriptionAllowed.allowed_customer = ABConvert.ToInt32(data_row["allowed_customer"]);
                aPIExtendedData.SubscriptionAllowed.allowed_b2c = ABConvert.ToInt32(data_row["allowed_pos_invoice"]);
                aPIExtendedData.SubscriptionAllowed.allowed_employee = ABConvert.ToInt32(data_row["allowed_employee"]);
                aPIExtendedData.SubscriptionAllowed.allowed_location = ABConvert.ToInt32(data_row["allowed_location"]);
            }

            #region 10 read_header
            // The key is read only after the database lookups. The token's key wins over the plain
            // apikey header, and with no web context the key stays empty and the method fails.
            string apikey = "";

            if (WebOperationContext.Current != null)
            {
                System.ServiceModel.Web.IncomingWebRequestContext x = WebOperationContext.Current.IncomingRequest;
                System.Net.WebHeaderCollection headers = x.Headers;

                if (headers.AllKeys.Contains("ab_token") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["ab_token"])))
                {
                    string decListString = ABConvert.DecryptWebRequest(ABConvert.ToString(headers["ab_token"]));
                    headerInfo clientHeader = ABConvert.JsonToClass(typeof(headerInfo), decListString) as headerInfo;

                    apikey = clientHeader.apikey;
                }
                else
                {
                    if (headers.AllKeys.Contains("apikey") && !string.IsNullOrWhiteSpace(ABConvert.ToString(headers["apikey"])))
                    {
                        apikey = ABConvert.ToString(headers["apikey"]);
                    }
                }
            }
            #endregion
            // The key is stored before the blank check, but a blank key still makes the method
            // return null.
            aPIExtendedData.api_key = apikey;
            if (string.IsNullOrWhiteSpace(apikey))
            {
                error = "InvalidHeader - apikey";
                return null;
            }

            #region --1 Check API KEY
            // Non-built-in keys must be registered for the company's enterprise. No call-log row
            // is written on this path.
            if (apikey != "DESKTOP-API-KEY-PLACEHOLDER" && apikey != "MOBILE-API-KEY-PLACEHOLDER" &&
                apikey != "WEB-API-KEY-PLACEHOLDER" && apikey != "WEB-V2-API-KEY-PLACEHOLDER"
                && apikey != "MARKETPLACE-API-KEY-PLACEHOLDER")
            {
                ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.IsValidAPIKey, out error, new QueryParamML[] { new QueryParamML(ParamTypeML.String, ABConvert.ToString(apikey)), new QueryParamML(ParamTypeML.Guid, aPIExtendedData.enterprise_id) });
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return null;
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    error = "InvalidHeader - apikey.";
                    // No Loggin - inform user to logout immediately
                    return null;
                }
            }
            #endregion
            return aPIExtendedData;
        }
    }
}
