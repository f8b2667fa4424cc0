/*
 * Enriches a new CRM account and queues its insert in a caller-owned batch. SaveAB_Accounts fills
 * empty location fields from an IP lookup of the current request. It then fills empty UTM tags
 * from the first source that matches: a landing-page visit from the same IP, an existing account
 * with the same phone number, or an account whose code equals a "#"-prefixed partner code. It
 * rejects an email that is already stored and derives a flag from certain UTM combinations. It
 * writes nothing itself; it appends one or two SetDataInfo entries to lstSetData and returns
 * Success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Timers;
using System.Runtime.Serialization.Json;
using System.Net;

using System.Xml.XPath;
using Newtonsoft.Json;
using RestSharp;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {

         #region SaveAB_Accounts
        /// <summary>
        /// Changes account in place as it fills gaps, so the caller's object is changed even when a
        /// duplicate email makes the method return code 5000 without adding anything to lstSetData.
        /// A null account returns InvalidData at once. partner_id is passed as a Guid parameter of
        /// the insert.
        /// </summary>
        internal static ABServiceRetObject SaveAB_Accounts(string partner_id, ABAccountsInfo account, List<SetDataInfo> lstSetData) {
            ABServiceRetObject serRetObj = new ABServiceRetObject((APIReturnCode)5000, "Error");

            if (account == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: account");
            }

            
            // recordedIP takes the out value of every GetMisc call below. leadPageVisitorId stays
            // empty unless a visit row is found, and it is sent as the Guid parameter for the
            // visit.
            string recordedIP = "";
            string leadPageVisitorId = "";

            // Any exception from the HTTP call, the JSON parse or the visit query is swallowed.
            // Account creation then goes on without location or visit data.
            try
            {
                string value = FABUtilityService.GetIPAddressString();

                 
                string result = string.Empty;
                // When no IP string is available, both the IP lookup and the visit lookup are
                // skipped.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    WebClient web = new WebClient();
                    // The IP is appended as a path segment to ServiceBaseURL.IPInfo. Only the
                    // city, region and postal fields of the JSON reply are read.
                    result = web.DownloadString(ServiceBaseURL.IPInfo + "/" + value);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        dynamic objIPDetails = ABConvert.JsonToDynamicObject(result);

                        // Only empty fields are filled. For example, an empty account.city and a
                        // reply city of "Pune" give account.city = "Pune", while a city supplied
                        // by the caller is kept.
                        if (string.IsNullOrWhiteSpace(account.city) && string.IsNullOrWhiteSpace(ABConvert.ToString(objIPDetails.city)) == false)
                        {
                            account.city = ABConvert.ToString(objIPDetails.city);
                        }

                        if (string.IsNullOrWhiteSpace(account.state) && string.IsNullOrWhiteSpace(ABConvert.ToString(objIPDetails.region)) == false)
                        {
                            account.state = ABConvert.ToString(objIPDetails.region);
                        }

                        // The postal code goes into account.address, and only when address is
                        // empty.
                        if (string.IsNullOrWhiteSpace(account.address) && string.IsNullOrWhiteSpace(ABConvert.ToString(objIPDetails.postal)) == false)
                        {
                            account.address = ABConvert.ToString(objIPDetails.postal);
                        }
                    }

                    // Fetches at most 10 visits for this IP, ordered by updated_at ascending, so
                    // row 0 is the oldest of them.
                    DataSet dsVisitData = FABDataService.GetMisc(null, "select id,utm_source,utm_medium,utm_campaign,utm_creative from ab_lending_page_visit where ip_address = '" + MySqlHelper.EscapeString(value) + "' order by updated_at limit 10", DatabaseType.Support, out recordedIP);
                    // The visit data is used only when fewer than 5 rows come back. For example, 3
                    // visits use row 0, while 5 or more give neither a visitor id nor tags.
                    if (!AbValidateData.IsNotValidDataSet(dsVisitData) && dsVisitData.Tables[0].Rows.Count < 5)
                    {
                        // The visitor id is kept even when the account already has UTM tags.
                        leadPageVisitorId = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["id"]);
                        // All four tags are overwritten together, and only when both utm_source
                        // and utm_medium are empty.
                        if (string.IsNullOrWhiteSpace(account.utm_source) && string.IsNullOrWhiteSpace(account.utm_medium))
                        {
                            account.utm_source = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_source"]);
                            account.utm_medium = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_medium"]);
                            account.utm_creative = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_creative"]);
                            account.utm_campaign = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_campaign"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }


            // Second fallback: copy tags from any existing account with the same phone number that
            // has a non-empty utm_source. An account without a phone number is not matched.
            if (string.IsNullOrWhiteSpace(account.utm_source) && string.IsNullOrWhiteSpace(account.utm_medium) && !string.IsNullOrWhiteSpace(account.phone_no))
            {
                DataSet dsVisitData = FABDataService.GetMisc(null, "select utm_source,utm_medium,utm_campaign,utm_creative from ab_accounts where ifnull(utm_source,'') <>'' and phone_no = '" + MySqlHelper.EscapeString(account.phone_no ?? "") + "' ", DatabaseType.Support, out recordedIP);
                // The query has no ORDER BY, so when several accounts share the phone number, the
                // database decides which row comes first.
                if (!AbValidateData.IsNotValidDataSet(dsVisitData))
                {
                    account.utm_source = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_source"]);
                    account.utm_medium = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_medium"]);
                    account.utm_creative = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_creative"]);
                    account.utm_campaign = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_campaign"]);
                }
            }

            // This fallback runs only if the tags are still empty. For example, partner_code
            // "#AB123" looks up the account whose code is "AB123". ABConvert.ToString keeps a null
            // partner_code from failing the StartsWith check.
            if (string.IsNullOrWhiteSpace(account.utm_source) && string.IsNullOrWhiteSpace(account.utm_medium) && ABConvert.ToString(account.partner_code).StartsWith("#"))
            {
                DataSet dsVisitData = FABDataService.GetMisc(null, "select utm_source,utm_medium,utm_campaign,utm_creative from ab_accounts where ifnull(utm_source,'') <>'' and code = '" + MySqlHelper.EscapeString(account.partner_code.Replace("#","")) + "'", DatabaseType.Support, out recordedIP);
                if (!AbValidateData.IsNotValidDataSet(dsVisitData))
                {
                    account.utm_source = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_source"]);
                    account.utm_medium = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_medium"]);
                    account.utm_creative = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_creative"]);
                    account.utm_campaign = ABConvert.ToString(dsVisitData.Tables[0].Rows[0]["utm_campaign"]);
                }

                // A "#" code is cleared whether or not a matching account was found. A "#" code is
                // kept as sent only when UTM tags were already filled earlier.
                account.partner_code = "";
            }

            // The email check runs after enrichment and is skipped for an empty email. A match
            // returns code 5000 before anything is queued.
            if (!string.IsNullOrWhiteSpace(account.email_id) && !AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(null, "select code from ab_accounts where email_id = '" + MySqlHelper.EscapeString(account.email_id) + "' ", DatabaseType.Support, out recordedIP)))
            {
                return new ABServiceRetObject((APIReturnCode)5000, "Email already exist");
            }

            // The matches are exact and case-sensitive. For example, utm_source "sms" with
            // campaign "Partnerdata" leaves the flag false. The flag is sent as 1 or 0 in the last
            // insert parameter.
            bool garud_flag = false;
            if ((account.utm_source == "SMS" && account.utm_campaign == "Partnerdata") ||
                (account.utm_source == "google" && account.utm_medium == "display" && account.utm_campaign == "remarketing") ||
                account.utm_campaign == "partner_network_only" || account.utm_campaign == "lead-gen-partner")
            {
                garud_flag = true;
            }

            // An empty email selects SaveAccount, and any other email selects
            // SaveAccountWithEmail. The parameter order must match the query for that subtype.
            // Enum fields go through GetHashCode, which for int-backed enums gives their numeric
            // value, and status is sent both as a number and as its name. The closure text is sent
            // only for a Closed status: it is closure_remark if present, otherwise the
            // closure_reason name, and an empty string for any other status.
            lstSetData.Add(new SetDataInfo(DatabaseType.Support,
                                            (string.IsNullOrWhiteSpace(account.email_id) ? DataAccess.SetQuerySubType.SaveAccount : DataAccess.SetQuerySubType.SaveAccountWithEmail),
                                            new QueryParamML[]{
                                                        new QueryParamML(ParamTypeML.TimeStamp, DateTime.Now),
                                                        new QueryParamML(ParamTypeML.Date,account.dated),
                                                        new QueryParamML(ParamTypeML.String,account.company_name,100),
                                                        new QueryParamML(ParamTypeML.String,account.title,45),
                                                        new QueryParamML(ParamTypeML.String,account.first_name,45),
                                                        new QueryParamML(ParamTypeML.String, account.last_name, 45),
                                                        new QueryParamML(ParamTypeML.String,account.phone_no,100),
                                                        new QueryParamML(ParamTypeML.String,account.email_id,100),
                                                        new QueryParamML(ParamTypeML.String,account.address,200),
                                                        new QueryParamML(ParamTypeML.String, account.city, 45),
                                                        new QueryParamML(ParamTypeML.String, account.state, 45),
                                                        new QueryParamML(ParamTypeML.String, account.country, 45),
                                                        new QueryParamML(ParamTypeML.Guid,account.enterprise_id),
                                                        new QueryParamML(ParamTypeML.Int,account.business_type.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.Int,account.industry.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.String,account.industry_name,100),
                                                        new QueryParamML(ParamTypeML.Int,account.current_solution.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.String,account.current_solution_name,100),
                                                        new QueryParamML(ParamTypeML.Int,account.source.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.String,account.source_name,45),
                                                        new QueryParamML(ParamTypeML.Guid, account.source_emp_id),
                                                        new QueryParamML(ParamTypeML.Guid, partner_id),
                                                        new QueryParamML(ParamTypeML.String,account.partner_code,45),
                                                        new QueryParamML(ParamTypeML.Int,account.status.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.String,account.status.ToString(),0),
                                                        new QueryParamML(ParamTypeML.String, account.status == ABAccountsStatus.Closed?(string.IsNullOrWhiteSpace(account.closure_remark)?(account.closure_reason.ToString()):(account.closure_remark)):"", 200),
                                                        new QueryParamML(ParamTypeML.Int,account.closure_reason.GetHashCode()),
                                                        new QueryParamML(ParamTypeML.Guid, account.accounts_manager_id),
                                                        new QueryParamML(ParamTypeML.String,account.utm_source,50),
                                                        new QueryParamML(ParamTypeML.String,account.utm_medium,50),
                                                        new QueryParamML(ParamTypeML.String,account.utm_campaign,50),
                                                        new QueryParamML(ParamTypeML.String, account.utm_creative,50),
                                                        new QueryParamML(ParamTypeML.Guid, leadPageVisitorId),
                                                        new QueryParamML(ParamTypeML.Int, (garud_flag?1:0))
                                            }));

            // The remark entry is added after the account entry and is keyed by email_id and
            // source_emp_id rather than by an account id. An empty remark adds no entry.
            if (!string.IsNullOrWhiteSpace(account.remark))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveAccountRemarkFromAccountCreation,
                                                new QueryParamML[]{
                                                        new QueryParamML(ParamTypeML.String,account.email_id),
                                                        new QueryParamML(ParamTypeML.Guid, account.source_emp_id),
                                                        new QueryParamML(ParamTypeML.String,account.remark, 200)}));
            }

            // Success means only that the entries were queued in lstSetData.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        #endregion

    }
}
