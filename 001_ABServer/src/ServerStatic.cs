/*
 * Keeps an in-process cache of per-company settings and per-user rights, so repeated requests skip
 * the configuration service and the database. Most entries sit in dicData as JSON text, under keys
 * built from the company id, sometimes a user id or a menu type's hash code, and a fixed name.
 * Each Get method looks up its key and deserializes the text on a hit. On a miss it calls the
 * matching service or query, stores the returned JSON and returns a deserialized object. Object
 * rights are held apart in dicObjectRights as live nested dictionaries. Only the Reset methods and
 * ResetKeyContains remove entries, so changed settings show up only after one of them runs.
 */
using System;
using System.Collections.Concurrent;
using ABGeneral;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using StackExchange.Redis;

namespace ABServer
{
    #region Static dictionary holder
    /// <summary>
    /// Holds cached company setups, configurations, subscription information and user rights, keyed per company and user.
    /// </summary>
    internal static class ServerStatic
    {
        /// <summary>
        /// JSON text cache shared by all Get and Reset methods that use it, keyed by strings such
        /// as "&lt;company_id&gt;|CompanyFinanceSetup" or
        /// "&lt;company_id&gt;|&lt;user_id&gt;|GetUserPermission". Values are stored as serialized
        /// text, so each hit runs JsonToClass again. A Reset method only works if it builds exactly
        /// the same key string as its Get method.
        /// </summary>
        internal static ConcurrentDictionary<string, string> dicData = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Object rights per "&lt;company_id&gt;|&lt;user_id&gt;|GetObjectRights", kept as the
        /// built dictionaries themselves rather than JSON. Every caller of GetObjectRights for the
        /// same company and user gets the same dictionary instance back, so changing it changes the
        /// cached copy.
        /// </summary>
        internal static ConcurrentDictionary<string, Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>>> dicObjectRights = new ConcurrentDictionary<string, Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>>>();
        internal static bool is_import = false;

        /// <summary>
        /// Removes every entry from both caches whose key contains delete_key as a substring, not
        /// just equal keys. Passing a company id clears all of that company's setups and all its
        /// users' rights and permissions in one call, because every key includes the company id. A
        /// null argument makes string.Contains throw.
        /// </summary>
        internal static void ResetKeyContains(string delete_key)
        {
            // Matching keys are gathered in a list first and removed in a second pass, so removal
            // never happens while the key collection is being enumerated.
            List<string> dicKeys = new List<string>();
            foreach (string key in dicData.Keys)
            {
                if (key.Contains(delete_key))
                    dicKeys.Add(key);
            }
            foreach (string key in dicKeys)
            {
                string return_value = "";
                dicData.TryRemove(key, out return_value);
            }

            // The same two-pass removal is repeated for the object-rights cache, which has a
            // different value type and so needs its own TryRemove call.
            dicKeys = new List<string>();
            foreach (string key in dicObjectRights.Keys)
            {
                if (key.Contains(delete_key))
                    dicKeys.Add(key);
            }
            foreach (string key in dicKeys)
            {
                Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>> return_value = null;
                dicObjectRights.TryRemove(key, out return_value);
            }
        }

        /// <summary>
        /// Returns the company's general setup, reading the cache first and the configuration
        /// service on a miss. A null apiData returns null before any lookup. A failed service call
        /// returns null and stores nothing, so the next call tries the service again.
        /// </summary>
        internal static AbICompanyGeneralSetup GetCompanyGeneralSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Key is "<company_id>|CompanyGeneralSetup". ResetCompanyGeneralSetup builds the
                // same string to clear it.
                string set_id = apiData.company_id + "|CompanyGeneralSetup";

                AbICompanyGeneralSetup setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbICompanyGeneralSetup), ServerStatic.dicData[set_id]) as AbICompanyGeneralSetup;
                    // A cached entry that deserializes to null is not returned. Unlike the other
                    // Get methods, it is left in place here and removed only after a successful
                    // service call, just before the new text is added.
                    if (setup != null)
                        return setup;
                }

                // Reached on a cache miss or an unusable cached entry. The returned JsonDataTable
                // is both stored and deserialized for the caller.
                ABServiceRetObject rt = FABConfigurationService.Display_CompanyGeneralSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                // Clears any stale entry so that TryAdd can store the fresh text. TryAdd does
                // nothing if the key is still present.
                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }
                // TryAdd returns false without overwriting if another thread stored the key in
                // between. The caller still gets the object built from this call's own result.
                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbICompanyGeneralSetup), rt.JsonDataTable) as AbICompanyGeneralSetup;
            }
            catch (Exception ex)
            {
                // Any exception in the cached path is logged and the service is called again
                // directly, bypassing the cache. apiData cannot be null here because that case
                // returned before anything could throw. An exception from this second call is not
                // caught and reaches the caller.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyGeneralSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbICompanyGeneralSetup), rt.JsonDataTable) as AbICompanyGeneralSetup;
            }
        }

        /// <summary>
        /// Drops only the general setup entry for this company, so the next GetCompanyGeneralSetup
        /// reloads it from the service.
        /// </summary>
        internal static void ResetCompanyGeneralSetup(string company_id)
        {
            string set_id = company_id + "|CompanyGeneralSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the company's finance setup using the same cache-then-service flow: a null
        /// apiData gives null, a failed service call gives null with nothing cached, and an
        /// exception leads to one uncached retry.
        /// </summary>
        internal static AbIFinanceSetup GetCompanyFinanceSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|CompanyFinanceSetup";
                AbIFinanceSetup setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIFinanceSetup), ServerStatic.dicData[set_id]) as AbIFinanceSetup;
                    if (setup != null)
                        return setup;

                    // A cached entry that deserializes to null is removed at once, so the TryAdd
                    // below can store the fresh text.
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyFinanceSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                // If another thread added the key meanwhile, TryAdd keeps that entry and this
                // call's text is not stored. The returned object still comes from this call's
                // result.
                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIFinanceSetup), rt.JsonDataTable) as AbIFinanceSetup;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyFinanceSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIFinanceSetup), rt.JsonDataTable) as AbIFinanceSetup;
            }
        }

        /// <summary>
        /// Clears the cached finance setup for one company. The key must match the one built in
        /// GetCompanyFinanceSetup.
        /// </summary>
        internal static void ResetCompanyFinanceSetup(string company_id)
        {
            string set_id = company_id + "|CompanyFinanceSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the inventory setup through the same flow: cache hit, or service call, store,
        /// deserialize. A null input or failed call gives null and is not cached.
        /// </summary>
        internal static AbIInventorySetup GetCompanyInventorySetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|CompanyInventorySetup";
                AbIInventorySetup setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIInventorySetup), ServerStatic.dicData[set_id]) as AbIInventorySetup;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyInventorySetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIInventorySetup), rt.JsonDataTable) as AbIInventorySetup;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyInventorySetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIInventorySetup), rt.JsonDataTable) as AbIInventorySetup;
            }
        }

        /// <summary>
        /// Removes the cached inventory setup so the next read goes to the service.
        /// </summary>
        internal static void ResetCompanyInventorySetup(string company_id)
        {
            string set_id = company_id + "|CompanyInventorySetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the purchase setup by the shared pattern. An unusable cached entry is dropped
        /// before the service is asked again.
        /// </summary>
        internal static AbIPurchaseSetup GetCompanyPurchaseSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|CompanyPurchaseSetup";
                AbIPurchaseSetup setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIPurchaseSetup), ServerStatic.dicData[set_id]) as AbIPurchaseSetup;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyPurchaseSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIPurchaseSetup), rt.JsonDataTable) as AbIPurchaseSetup;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyPurchaseSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIPurchaseSetup), rt.JsonDataTable) as AbIPurchaseSetup;
            }
        }

        /// <summary>
        /// Removes the cached purchase setup for the given company.
        /// </summary>
        internal static void ResetCompanyPurchaseSetup(string company_id)
        {
            string set_id = company_id + "|CompanyPurchaseSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the sales setup by the shared pattern, keyed
        /// "&lt;company_id&gt;|CompanySalesSetup".
        /// </summary>
        internal static AbISalesSetup GetCompanySalesSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|CompanySalesSetup";
                AbISalesSetup setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbISalesSetup), ServerStatic.dicData[set_id]) as AbISalesSetup;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_CompanySalesSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbISalesSetup), rt.JsonDataTable) as AbISalesSetup;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanySalesSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbISalesSetup), rt.JsonDataTable) as AbISalesSetup;
            }
        }

        /// <summary>
        /// Removes the cached sales setup for the given company.
        /// </summary>
        internal static void ResetCompanySalesSetup(string company_id)
        {
            string set_id = company_id + "|CompanySalesSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the company's basic information, cached under
        /// "&lt;company_id&gt;|CompanyBasicSetup" and loaded through Display_CompanyBasicSetup on a
        /// miss.
        /// </summary>
        internal static AbICompanyBasicInformation GetCompanyBasicSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|CompanyBasicSetup";
                AbICompanyBasicInformation setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), ServerStatic.dicData[set_id]) as AbICompanyBasicInformation;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyBasicSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), rt.JsonDataTable) as AbICompanyBasicInformation;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_CompanyBasicSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), rt.JsonDataTable) as AbICompanyBasicInformation;
            }
        }

        /// <summary>
        /// Removes the cached basic information for the given company.
        /// </summary>
        internal static void ResetCompanyBasicSetup(string company_id)
        {
            string set_id = company_id + "|CompanyBasicSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the payroll statutory setup. The key has no date part, so the first load fixes
        /// the result until ResetHRPayrollStatutorySetup runs.
        /// </summary>
        internal static AbIHRPayrollStatutory GetHRPayrollStatutorySetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|HRPayrollStatutorySetup";
                AbIHRPayrollStatutory setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), ServerStatic.dicData[set_id]) as AbIHRPayrollStatutory;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                // The current time is passed as a string and the result is cached under a
                // date-free key. A setup loaded on one day is therefore returned on later days
                // too, until the entry is reset.
                ABServiceRetObject rt = FABConfigurationService.Display_HRStatutorySetup(apiData, apiData.company_id, ABConvert.ToDateTimeString(DateTime.Now));
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), rt.JsonDataTable) as AbIHRPayrollStatutory;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                // The uncached retry after an exception uses the time at the moment of the retry.
                ABServiceRetObject rt = FABConfigurationService.Display_HRStatutorySetup(apiData, apiData.company_id, ABConvert.ToDateTimeString(DateTime.Now));
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), rt.JsonDataTable) as AbIHRPayrollStatutory;
            }
        }

        /// <summary>
        /// Removes the cached statutory setup so the next read asks the service with the
        /// then-current date.
        /// </summary>
        internal static void ResetHRPayrollStatutorySetup(string company_id)
        {
            string set_id = company_id + "|HRPayrollStatutorySetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the payroll "others" setup by the shared cache-then-service pattern.
        /// </summary>
        internal static AbIHRPayrollOthers GetHRPayrollOthersSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|HRPayrollOthersSetup";
                AbIHRPayrollOthers setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIHRPayrollOthers), ServerStatic.dicData[set_id]) as AbIHRPayrollOthers;
                    if (setup != null)
                        return setup;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_HROtherSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIHRPayrollOthers), rt.JsonDataTable) as AbIHRPayrollOthers;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_HROtherSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIHRPayrollOthers), rt.JsonDataTable) as AbIHRPayrollOthers;
            }
        }

        /// <summary>
        /// Removes the cached payroll "others" setup for the given company.
        /// </summary>
        internal static void ResetHRPayrollOthersSetup(string company_id)
        {
            string set_id = company_id + "|HRPayrollOthersSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the overtime setup by the shared cache-then-service pattern.
        /// </summary>
        internal static AbIHRPayrollOvertime GetHRPayrollOvertimeSetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|HRPayrollOvertimeSetup";
                AbIHRPayrollOvertime setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIHRPayrollOvertime), ServerStatic.dicData[set_id]) as AbIHRPayrollOvertime;
                    if (setup != null)
                        return setup;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_HROvertimeSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIHRPayrollOvertime), rt.JsonDataTable) as AbIHRPayrollOvertime;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_HROvertimeSetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIHRPayrollOvertime), rt.JsonDataTable) as AbIHRPayrollOvertime;
            }
        }

        /// <summary>
        /// Removes the cached overtime setup for the given company.
        /// </summary>
        internal static void ResetHRPayrollOvertimeSetup(string company_id)
        {
            string set_id = company_id + "|HRPayrollOvertimeSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the salary setup as a list. The cached JSON holds the whole list under one
        /// company key.
        /// </summary>
        internal static List<AbIHRPayrollSalary> GetHRPayrollSalarySetup(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|HRPayrollSalarySetup";
                List<AbIHRPayrollSalary> setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    // An empty list is not null, so a cached empty list counts as a hit and is
                    // returned without calling the service.
                    setup = ABConvert.JsonToClass(typeof(List<AbIHRPayrollSalary>), ServerStatic.dicData[set_id]) as List<AbIHRPayrollSalary>;
                    if (setup != null)
                        return setup;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_HRSalarySetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(List<AbIHRPayrollSalary>), rt.JsonDataTable) as List<AbIHRPayrollSalary>;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_HRSalarySetup(apiData, apiData.company_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(List<AbIHRPayrollSalary>), rt.JsonDataTable) as List<AbIHRPayrollSalary>;
            }
        }

        /// <summary>
        /// Removes the cached salary list for the given company.
        /// </summary>
        internal static void ResetHRPayrollSalarySetup(string company_id)
        {
            string set_id = company_id + "|HRPayrollSalarySetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the document approval configuration for one menu type of the company. Each vtype
        /// gets its own cache entry.
        /// </summary>
        internal static ABDocumentApprovalConfiguration GetVoucherConfiguration(APIExtendedData apiData, AbMenuMaster vtype)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Key is "<company_id>|VoucherConfiguration|<vtype.GetHashCode()>", so two menu
                // types share an entry only if their hash codes match. ResetVoucherConfiguration
                // must produce the same hash code for the same vtype.
                string set_id = apiData.company_id + "|VoucherConfiguration|" + vtype.GetHashCode();
                ABDocumentApprovalConfiguration setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(ABDocumentApprovalConfiguration), ServerStatic.dicData[set_id]) as ABDocumentApprovalConfiguration;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                // This service receives the hash code itself, while GetMasterConfiguration passes
                // its menu type unchanged.
                ABServiceRetObject rt = FABConfigurationService.Display_DocumentApprovalSetup(apiData, vtype.GetHashCode());
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(ABDocumentApprovalConfiguration), rt.JsonDataTable) as ABDocumentApprovalConfiguration;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_DocumentApprovalSetup(apiData, vtype.GetHashCode());
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(ABDocumentApprovalConfiguration), rt.JsonDataTable) as ABDocumentApprovalConfiguration;
            }
        }

        /// <summary>
        /// Removes the approval configuration for one menu type. A null apiData throws here because
        /// there is no null check before company_id is read.
        /// </summary>
        internal static void ResetVoucherConfiguration(APIExtendedData apiData, AbMenuMaster vtype)
        {
            string set_id = apiData.company_id + "|VoucherConfiguration|" + vtype.GetHashCode();

            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the master approval configuration for one master type, cached per company and
        /// per master_type hash code.
        /// </summary>
        internal static ABMasterApprovalConfiguration GetMasterConfiguration(APIExtendedData apiData, AbMenuMaster master_type)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Key is "<company_id>|MasterConfiguration|<hash>". It differs from the voucher
                // approval key only in its fixed name, so both can be cached for the same type at
                // once.
                string set_id = apiData.company_id + "|MasterConfiguration|" + master_type.GetHashCode();
                ABMasterApprovalConfiguration setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(ABMasterApprovalConfiguration), ServerStatic.dicData[set_id]) as ABMasterApprovalConfiguration;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }
                ABServiceRetObject rt = FABConfigurationService.Display_MasterApprovalConfiguration(apiData, master_type);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(ABMasterApprovalConfiguration), rt.JsonDataTable) as ABMasterApprovalConfiguration;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_MasterApprovalConfiguration(apiData, master_type);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(ABMasterApprovalConfiguration), rt.JsonDataTable) as ABMasterApprovalConfiguration;
            }
        }

        /// <summary>
        /// Removes the master approval configuration for one master type. It needs a non-null
        /// apiData to read company_id.
        /// </summary>
        internal static void ResetMasterConfiguration(APIExtendedData apiData, AbMenuMaster master_type)
        {
            string set_id = apiData.company_id + "|MasterConfiguration|" + master_type.GetHashCode();
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the document numbering configuration for a menu type through the shared pattern.
        /// </summary>
        internal static AbIVoucherConfiguration GetVoucherNumberingSetup(APIExtendedData apiData, AbMenuMaster VType)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Unlike the other per-type keys, the hash comes before the name:
                // "<company_id>|<hash>|VoucherNumberingSetup". ResetVoucherNumberingSetup repeats
                // this exact order.
                string set_id = apiData.company_id + "|" + VType.GetHashCode() + "|" + "VoucherNumberingSetup";
                AbIVoucherConfiguration setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIVoucherConfiguration), ServerStatic.dicData[set_id]) as AbIVoucherConfiguration;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_DocumentNumberingSetup(apiData, VType);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIVoucherConfiguration), rt.JsonDataTable) as AbIVoucherConfiguration;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_DocumentNumberingSetup(apiData, VType);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIVoucherConfiguration), rt.JsonDataTable) as AbIVoucherConfiguration;
            }
        }

        /// <summary>
        /// Removes the numbering configuration for one menu type. The key format must stay in step
        /// with GetVoucherNumberingSetup.
        /// </summary>
        internal static void ResetVoucherNumberingSetup(APIExtendedData apiData, AbMenuMaster VType)
        {
            string set_id = apiData.company_id + "|" + VType.GetHashCode() + "|" + "VoucherNumberingSetup";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the general document configuration for a menu type, cached under
        /// "&lt;company_id&gt;|DocumentSetup|&lt;hash&gt;".
        /// </summary>
        internal static AbIDocumentGeneralConfiguration GetDocumentSetup(APIExtendedData apiData, AbMenuMaster VType)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|DocumentSetup|" + VType.GetHashCode();
                AbIDocumentGeneralConfiguration setup = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    setup = ABConvert.JsonToClass(typeof(AbIDocumentGeneralConfiguration), ServerStatic.dicData[set_id]) as AbIDocumentGeneralConfiguration;
                    if (setup != null)
                        return setup;
                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_DocumentGeneralSetup(apiData, VType);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;

                ServerStatic.dicData.TryAdd(set_id, rt.JsonDataTable);

                return ABConvert.JsonToClass(typeof(AbIDocumentGeneralConfiguration), rt.JsonDataTable) as AbIDocumentGeneralConfiguration;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                ABServiceRetObject rt = FABConfigurationService.Display_DocumentGeneralSetup(apiData, VType);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                return ABConvert.JsonToClass(typeof(AbIDocumentGeneralConfiguration), rt.JsonDataTable) as AbIDocumentGeneralConfiguration;
            }
        }

        /// <summary>
        /// Removes the general document configuration for one menu type of apiData's company.
        /// </summary>
        internal static void ResetDocumentSetup(APIExtendedData apiData, AbMenuMaster VType)
        {
            string set_id = apiData.company_id + "|DocumentSetup|" + VType.GetHashCode();
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Works out whether the company's subscription has expired and caches the answer as JSON.
        /// The result is computed here from dates, not fetched from the configuration service. Any
        /// exception is logged and gives null, with no retry.
        /// </summary>
        internal static ABSubscriptionInfo GetSubscriptionInfo(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                string set_id = apiData.company_id + "|GetSubscriptionInfo";
                ABSubscriptionInfo info = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    info = ABConvert.JsonToClass(typeof(ABSubscriptionInfo), ServerStatic.dicData[set_id]) as ABSubscriptionInfo;
                    if (info != null)
                        return info;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                // A fresh object is filled below. Fields not set on a branch keep their default
                // values, so subscription_from is filled only by the database branch.
                info = new ABSubscriptionInfo();

                // In offline mode the end date comes from the offline subscription parameters
                // instead of the database.
                if (offlineparameters.offlinemode)
                {
                    // Expired means the parsed to_period is earlier than now. For example, a
                    // to_period of yesterday gives true, and any later moment gives false.
                    if (ABConvert.ToDateTimeFromString(offlineparameters.SubscriptionInformation.to_period, "") < DateTime.Now)
                        info.subscription_expired = true;
                    else
                        info.subscription_expired = false;
                }
                else
                {
                    string error_string = "";
                    // Queries the static database with the enterprise id and company id. The error
                    // text returned through error_string is not checked; only whether rows came
                    // back decides the branch.
                    DataSet dsSubs = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.IsSubscriptionExpired, out error_string, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
                    if (!ABConvert.IsEmptyDataSet(dsSubs))
                    {
                        // Only the first row of the first table is read. Any further rows are
                        // ignored.
                        var row = dsSubs.Tables[0].Rows[0];

                        // The expiry is decided when this entry is built and then cached. A
                        // subscription that ends while the entry is cached still reads as not
                        // expired until ResetSubscriptionInfo or ResetKeyContains clears it.
                        if (ABConvert.ToDateTime(row["to_period"]) < DateTime.Now)
                            info.subscription_expired = true;
                        else
                            info.subscription_expired = false;

                        // The start date is converted to a DateTime and back to the shared string
                        // format before it is stored.
                        info.subscription_from = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row["from_period"]));
                    }
                    else
                    {
                        // No subscription row at all is treated as not expired.
                        info.subscription_expired = false;
                    }
                }

                // Both the offline and database results are cached, including the "no row" case.
                ServerStatic.dicData.TryAdd(set_id, ABConvert.ClassToJson(info));

                return info;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return null;
            }
        }

        /// <summary>
        /// Removes the cached subscription answer for the company so the next call recomputes
        /// expiry against the current time.
        /// </summary>
        internal static void ResetSubscriptionInfo(string company_id)
        {
            string set_id = company_id + "|GetSubscriptionInfo";

            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Builds the user's rights as menu object → right type → right info, keyed per company and
        /// user. On a cache hit the stored dictionary instance itself is returned. If the service
        /// fails, an empty dictionary is returned and not cached. An exception, including one from
        /// a null deserialized list, gives null.
        /// </summary>
        internal static Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>> GetObjectRights(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Key is "<company_id>|<user_id>|GetObjectRights". ResetObjectRights and any
                // ResetKeyContains call that matches the company or user id clear it.
                string set_id = apiData.company_id + "|" + apiData.user_id + "|GetObjectRights";
                if (dicObjectRights.ContainsKey(set_id))
                    return dicObjectRights[set_id];

                Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>> RightList = new Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>>();

                ABServiceRetObject retObject = FABConfigurationService.GetObjectRights(apiData);
                if (retObject.ReturnCode == APIReturnCode.Success)
                {
                    var data = ABConvert.JsonToClass(typeof(List<ABObjectRightInfo>), retObject.JsonDataTable) as List<ABObjectRightInfo>;
                    // Groups the flat list by ObjectID, then by RightType. Rows (M1, View, a),
                    // (M1, Edit, b), (M1, View, c) give M1 → {View: a, Edit: b}, so for a repeated
                    // pair the first row wins and later rows are dropped.
                    foreach (ABObjectRightInfo info in data)
                    {
                        if (!RightList.ContainsKey(info.ObjectID))
                            RightList.Add(info.ObjectID, new Dictionary<ABRightTypeMaster, ABObjectRightInfo>());
                        if (!RightList[info.ObjectID].ContainsKey(info.RightType))
                            RightList[info.ObjectID].Add(info.RightType, info);
                    }
                }
                // Only a successful load is cached, so a failed call leaves no empty entry behind
                // and the next request tries the service again.
                if (retObject.ReturnCode == APIReturnCode.Success)
                    dicObjectRights.TryAdd(set_id, RightList);

                return RightList;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                return null;
            }
        }

        /// <summary>
        /// Removes one user's rights for one company. Other users of the same company keep their
        /// cached rights.
        /// </summary>
        internal static void ResetObjectRights(string company_id, string user_id)
        {
            string set_id = company_id + "|" + user_id + "|GetObjectRights";
            if (dicObjectRights.ContainsKey(set_id))
            {
                Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>> return_value = null;
                dicObjectRights.TryRemove(set_id, out return_value);
            }
        }

        /// <summary>
        /// Returns the user's permission object for the company. Three outcomes depend on the
        /// service result: success gives the deserialized permission, APIInternalError gives null
        /// with nothing cached, and any other code gives a default permission. Exceptions are
        /// logged and give null.
        /// </summary>
        internal static AbIUserPermission GetUserPermission(APIExtendedData apiData)
        {
            try
            {
                if (apiData == null)
                    return null;

                // Key is "<company_id>|<user_id>|GetUserPermission", built from apiData.user_id.
                string set_id = apiData.company_id + "|" + apiData.user_id + "|GetUserPermission";
                AbIUserPermission userPermission = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    userPermission = ABConvert.JsonToClass(typeof(AbIUserPermission), ServerStatic.dicData[set_id]) as AbIUserPermission;
                    if (userPermission != null)
                        return userPermission;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABConfigurationService.Display_UserPermission(apiData, apiData.user_id, apiData.company_id);
                // APIInternalError returns before anything is cached, so the next call asks the
                // service again.
                if (rt.ReturnCode == APIReturnCode.Success)
                    userPermission = ABConvert.JsonToClass(typeof(AbIUserPermission), rt.JsonDataTable) as AbIUserPermission;
                else if (rt.ReturnCode == APIReturnCode.APIInternalError)
                    return null;
                else
                {
                    // Any return code other than Success or APIInternalError leads to a new
                    // permission on which SetAsAdministrator is called. That object is then cached
                    // like a loaded one and stays until reset.
                    userPermission = new AbIUserPermission();
                    userPermission.SetAsAdministrator();
                }

                // The permission is serialized and stored whichever of the two cached branches
                // produced it.
                ServerStatic.dicData.TryAdd(set_id, ABConvert.ClassToJson(userPermission));

                return userPermission;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                return null;
            }
        }

        /// <summary>
        /// Removes the cached permission for one user of one company.
        /// </summary>
        internal static void ResetUserPermission(string company_id, string user_id)
        {
            string set_id = company_id + "|" + user_id + "|GetUserPermission";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }

        /// <summary>
        /// Returns the user's data-skip permissions. The user_id argument is used for both the
        /// cache key and the service call, so it may differ from apiData.user_id. A failed service
        /// call gives null with nothing cached.
        /// </summary>
        internal static ABUserPermissionDataSkip GetUserDataAccess(APIExtendedData apiData, string user_id)
        {
            try
            {
                if (apiData == null)
                    return null;

                // The key takes the user from the parameter, not from apiData, so looking up
                // another user's data access within the same company gets that user's own entry.
                string set_id = apiData.company_id + "|" + user_id + "|GetUserDataAccess";
                ABUserPermissionDataSkip userDataAccess = null;

                if (ServerStatic.dicData.ContainsKey(set_id))
                {
                    userDataAccess = ABConvert.JsonToClass(typeof(ABUserPermissionDataSkip), ServerStatic.dicData[set_id]) as ABUserPermissionDataSkip;
                    if (userDataAccess != null)
                        return userDataAccess;

                    string s = "";
                    ServerStatic.dicData.TryRemove(set_id, out s);
                }

                ABServiceRetObject rt = FABDataService.Display_UserPermissionDataSkip(apiData, user_id);
                if (rt.ReturnCode != APIReturnCode.Success)
                    return null;
                if (rt.ReturnCode == APIReturnCode.Success)
                    userDataAccess = ABConvert.JsonToClass(typeof(ABUserPermissionDataSkip), rt.JsonDataTable) as ABUserPermissionDataSkip;

                // Reached when the call succeeded but the JSON did not deserialize to this type. A
                // new object with SetAsAdministrator applied takes its place and is cached.
                if (userDataAccess == null)
                {
                    userDataAccess = new ABUserPermissionDataSkip();
                    userDataAccess.SetAsAdministrator();
                }

                // If another thread stored this key first, TryAdd keeps that entry, but this call
                // still returns its own object.
                ServerStatic.dicData.TryAdd(set_id, ABConvert.ClassToJson(userDataAccess));

                return userDataAccess;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");

                return null;
            }
        }

        /// <summary>
        /// Removes the cached data access entry for one user of one company. The key must match the
        /// one in GetUserDataAccess.
        /// </summary>
        internal static void ResetUserDataAccess(string company_id, string user_id)
        {
            string set_id = company_id + "|" + user_id + "|GetUserDataAccess";
            if (ServerStatic.dicData.ContainsKey(set_id))
            {
                string s = "";
                ServerStatic.dicData.TryRemove(set_id, out s);
            }
        }
    }
    #endregion
}
