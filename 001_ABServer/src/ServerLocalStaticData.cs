using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using StackExchange.Redis;
using ABGeneral;

namespace ABServer
{
    #region ServerLocalStaticDataSection
    internal static class ServerLocalStaticData
    {
        internal const string LockLoggerObject = "ABServer.Logger.LockObject";
        internal const string LockServerLocalStaticDataObject = "ABServer.ServerLocalStaticData.LockObject";

        static AbRedis Redis = null;

        /// <summary>
        /// Will initialise the Redis Dictionary (if not initialised)
        /// </summary>
        internal static void InitialiseDictionary()
        {
            if (Redis == null)
            {
                Redis = new AbRedis();
            }
        }

        /// <summary>
        /// Will check whether login is requested for Query Tracing and return until tag time
        /// </summary>
        internal static string IsQueryTracing(string company_id, out DateTime ValidUpto)
        {
            InitialiseDictionary();
            ValidUpto = ABConvert.DBMinimumDate;
            string strKeyName = company_id + "|" + "QueryTracing";
            try
            {
                //Check in server------------------
                RedisValue rv = Redis.GetData(strKeyName);
                if (rv.IsNull) return string.Empty;
                //Check in server End ------------------


                string strValue = ABConvert.ToString(rv);
                if (string.IsNullOrWhiteSpace(strValue)) return string.Empty;
                string[] ar = strValue.Split('|');
                string loginTag = ar[0];
                if (ar.Length > 4)
                    ValidUpto = new DateTime(ABConvert.ToInt32(ar[1]), ABConvert.ToInt32(ar[2]), ABConvert.ToInt32(ar[3]), ABConvert.ToInt32(ar[4]), ABConvert.ToInt32(ar[5]), ABConvert.ToInt32(ar[6]));
                if (ValidUpto < DateTime.Now)
                {
                    //Delete from Server------------------
                    Redis.DeleteData(strKeyName);
                    //Delete from Server End ------------------
                    return string.Empty;
                }
                return loginTag;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Will start (for an hour) or stop the Query Tracing of a company, kept as IsQueryTracing reads it
        /// </summary>
        internal static void SetQueryTracing(string company_id, string company_code, bool start)
        {
            InitialiseDictionary();
            DateTime dt = DateTime.Now.AddHours(1);
            string strKeyName = company_id + "|" + "QueryTracing";
            if (start) Redis.SetData(strKeyName, company_code + "|" + dt.Year + "|" + dt.Month + "|" + dt.Day + "|" + dt.Hour + "|" + dt.Minute + "|" + dt.Second);
            else Redis.DeleteData(strKeyName);
        }

        #region Application Redis Setting

        /// <summary>
        /// Will delete the dictionary having key starting with given string
        /// </summary>
        internal static void DeleteAllKeysStartWith(string startwith)
        {
            InitialiseDictionary();
            //Delete from Server------------------
            Redis.DeleteAllKeysStartWith(startwith, true);
            //Delete from Server End ------------------
            ServerStatic.ResetKeyContains(startwith);
        }
        #endregion

        #region APIExtendedData
        /// <summary>
        /// Will get API Extended Data for given session
        /// </summary>
        internal static APIExtendedData GetAPIExtendedData(string company_id, string user_id)
        {
            InitialiseDictionary();
            string strKeyName = company_id + "|" + user_id + "|" + "APIExtendedData";
            try
            {
                //Check in server------------------
                RedisValue rv = Redis.GetData(strKeyName);
                if (rv.IsNull) return null;
                //Check in server End ------------------

                APIExtendedData apiData = ABConvert.JsonToClass(typeof(APIExtendedData), rv) as APIExtendedData;
                return apiData;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Will save API Extended Data for given session
        /// </summary>
        internal static void SetAPIExtendedData(string company_id, string user_id, APIExtendedData apiData)
        {
            InitialiseDictionary();
            string strKeyName = company_id + "|" + user_id + "|" + "APIExtendedData";
            try
            {
                //Set in server------------------
                RedisValue rv = ABConvert.ClassToJson(apiData);
                Redis.SetData(strKeyName, rv);
                //Set in server End ------------------
            }
            catch
            {
            }
        }

        /// <summary>
        /// Will reset API Extended Data for given session (Server)
        /// </summary>
        internal static void ResetAPIExtendedData(string company_id, string user_id)
        {
            InitialiseDictionary();

            string strKeyName = company_id + "|" + user_id + "|" + "APIExtendedData";

            //Delete from Server------------------
            Redis.DeleteData(strKeyName);
            //Delete from Server End ------------------

            DeleteAllKeysStartWith(company_id);
        }

        #endregion

        #region TaxProAccessToken
        /// <summary>
        /// Will get TaxProAccessToken for gstin & mode
        /// </summary>
        internal static string GetTaxProAccessToken(string gstin, string mode)
        {
            InitialiseDictionary();
            string strKeyName = gstin.Replace("'", "") + "|" + mode + "|" + "TaxProAccessToken";
            try
            {
                //Check in server------------------
                RedisValue rv = Redis.GetData(strKeyName);
                if (rv.IsNull) return string.Empty;
                //Check in server End ------------------

                string strValue = ABConvert.ToString(rv);
                if (string.IsNullOrWhiteSpace(strValue)) return string.Empty;
                string[] ar = strValue.Split('|');
                string AccessToken = ar[0];
                DateTime validUpto = ABConvert.DBMinimumDate;
                if (ar.Length > 4)
                    validUpto = new DateTime(ABConvert.ToInt32(ar[1]), ABConvert.ToInt32(ar[2]), ABConvert.ToInt32(ar[3]), ABConvert.ToInt32(ar[4]), ABConvert.ToInt32(ar[5]), ABConvert.ToInt32(ar[6]));
                if (validUpto < DateTime.Now)
                {
                    //Delete from Server------------------
                    Redis.DeleteData(strKeyName);
                    return string.Empty;
                }
                return AccessToken;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Will save TaxProAccessToken for given gstin & mode with specific token
        /// </summary>
        internal static void SetTaxProAccessToken(string gstin, string mode, string token)
        {
            InitialiseDictionary();

            DateTime dt = DateTime.Now.AddHours(4);
            string strKeyName = gstin.Replace("'", "") + "|" + mode + "|" + "TaxProAccessToken";
            try
            {
                //Set in server------------------
                RedisValue rv = token + "|" + dt.Year + "|" + dt.Month + "|" + dt.Day + "|" + dt.Hour + "|" + dt.Minute + "|" + dt.Second;
                Redis.SetData(strKeyName, rv);
                //Set in server End ------------------
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Will clear TaxPro Access Token for given gstin & mode
        /// </summary>
        internal static void ClearTaxProAccessToken(string gstin, string mode)
        {
            InitialiseDictionary();

            string strKeyName = gstin.Replace("'", "") + "|" + mode + "|" + "TaxProAccessToken";
            try
            {
                //Delete from Server------------------
                Redis.DeleteData(strKeyName);
                //Delete from Server End ------------------
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Report Filter
        /// <summary>
        /// Will reset Report Filter for given Report Type
        /// </summary>
        internal static void ResetReportFilter(APIExtendedData apiData, AbMenuMaster ReportType)
        {
            if (Redis == null) Redis = new AbRedis();

            string strKeyName = apiData.enterprise_id + "|" + "ReportFilter" + "|" + ReportType.GetHashCode();

            //Delete from Server------------------
            Redis.DeleteData(strKeyName);
            //Delete from Server End ------------------
        }
        #endregion

        /// <summary>
        /// Will return Report filter for given menu
        /// </summary>
        internal static List<AbIReportFilterItem> GetReportFilter(APIExtendedData apiData, AbMenuMaster ReportType)
        {
            List<AbIReportFilterItem> reportFilter = FABReportViews.GetReportFilter(apiData, ReportType);
            if (reportFilter!=null)
            {
                return reportFilter;
            }

            try
            {
                string strError = string.Empty;
                DataSet DS = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReportFilter, out strError, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, ReportType.GetHashCode())
                    });

                reportFilter = new List<AbIReportFilterItem>();

                if (!AbValidateData.IsNotValidDataSet(DS))
                {
                    foreach (DataRow dr in DS.Tables[0].Rows)
                    {
                        AbIReportFilterItem info = new AbIReportFilterItem();
                        info.applicable = true;
                        info.name = ABConvert.ToString(dr["name"]);
                        info.caption = ABConvert.ToString(dr["caption"]);
                        info.multi_select = (ABConvert.ToInt32(dr["multi_select"]) == 1);
                        info.sequence = ABConvert.ToInt32(dr["sequence"]);
                        info.master_list_type = (AbMasterListType)ABConvert.ToInt32(dr["master_list_type"]);
                        reportFilter.Add(info);
                    }
                }

                return reportFilter;
            }
            catch (Exception ex)
            {
                return new List<AbIReportFilterItem>();
            }
        }

        #region "Common Functions"
        #region CommonEditFunctions
        internal static Dictionary<string, OleDbConnection> AbDictionaryMDBConnection = new Dictionary<string, OleDbConnection>();
        #endregion

        #endregion

        #region Company of Enterprise
        internal static void ResetCompanyOfEnterprise(string enterprise_id)
        {
            InitialiseDictionary();
            Redis.DeleteData(enterprise_id + "|" + "GetCompanyOfEnterprise", true);
        }

        /// <summary>
        /// Will get all companies of given enterprise
        /// </summary>
        internal static List<AbIEnterpriseCompany> GetCompanyOfEnterprise(APIExtendedData apiData)
        {
            InitialiseDictionary();
            string strKeyName = apiData.enterprise_id + "|" + "GetCompanyOfEnterprise";
            try
            {
                //Check in server------------------
                RedisValue rv = Redis.GetData(strKeyName, true);
                //Check in server End ------------------
                if (rv.IsNull)
                {
                    rv = ABConvert.ClassToJson(FABConfigurationService.GetCompanyOfEnterprise(apiData, apiData.enterprise_id));

                    //Set in server------------------
                    Redis.SetData(strKeyName, rv, true);
                    //Set in server End ------------------
                }

                List<AbIEnterpriseCompany> lst = ABConvert.JsonToClass(typeof(List<AbIEnterpriseCompany>), rv) as List<AbIEnterpriseCompany>;
                return lst;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion

        #region  API SECURITY
        internal const int VerificationEMailLinkExpiryInHours = 24;
        internal const int VerificationResetPasswordMailLinkExpiryInHours = 2;
        internal const int IdleSessionExpiryInMinutes = 120;
        #endregion
    }
    #endregion
}
