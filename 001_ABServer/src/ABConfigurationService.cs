/*
 * Server-side endpoints for reading and changing a company's configuration: user permissions,
 * company setup sections, integrations, HR payroll setup, document, print, schedule and approval
 * settings, menu rights and the digital signature. Almost every method first gets the request
 * context from APIExtendedData.GetExtendedData and returns its Error result when that yields null;
 * many write methods then check subscription expiry and admin rights. Most writes are queued as
 * SetDataInfo entries in a local list, by the method itself or by the FABConfigurationService
 * helper it calls, and a single DataAccess.SetData call at the end executes them. Setup updates
 * read the stored setup before that call so they can log a CompareWith difference once it
 * succeeds, and then reset the matching ServerStatic cache. Methods with a try block log
 * exceptions through ABLogger and return an Error whose message names the method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;
using System.Reflection;
using Integration;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;

namespace ABServer
{
    /// <summary>
    /// Implements IABConfigurationService with one public method per service call, each returning
    /// an ABServiceRetObject whose ReturnCode, Message and JsonDataTable carry the outcome and the
    /// JSON payload. The class holds no fields of its own. Shared state lives in the ServerStatic
    /// and ServerLocalStaticData caches, which the write methods reset after a successful save so
    /// later reads reload fresh data.
    /// </summary>
    public class ABConfigurationService : IABConfigurationService
    {

        #region User Permission

        /// <summary>
        /// Saves a user's permissions for a list of companies of the caller's enterprise. Both null
        /// checks run before any context lookup. Then only an admin may continue,
        /// FABConfigurationService.SaveUserPermission validates the input and queues the write
        /// queries into lstSetQry, and DataAccess.SetData runs them. is_new_mode and
        /// edit_company_id are handed unchanged to that helper. No subscription-expiry check is
        /// made in this method.
        /// </summary>
        public ABServiceRetObject SaveUpdate_UserPermission(bool is_new_mode, string user_id, List<string> company_id_list, string edit_company_id, AbIUserPermission user_permission)
        {
            if (user_permission == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : user_permission");
            }

            if (user_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: user_permission");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Collects every write of this request. Nothing is executed until SetData at the end,
            // so an early return on a helper failure runs none of the queued queries.
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                // GetExtendedData is handed the Error object created above. When it returns null,
                // that same object goes back to the caller, carrying whatever GetExtendedData
                // recorded in it.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                // Admin rights are judged from the request context. The enterprise passed to the
                // save helper is apiData.enterprise_id, not a value supplied by the caller.
                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                // The helper only queues queries. A non-Success result is returned as is, and the
                // queued list is dropped without being executed.
                ret = FABConfigurationService.SaveUserPermission(is_new_mode, apiData, apiData.enterprise_id, company_id_list, edit_company_id, user_id, user_permission, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;

                }

                // All queued queries go to one SetData call, whose result becomes this method's
                // result.
                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the current method and turned into an Error result
                // whose message begins with the method name, so the caller gets a return value
                // rather than a thrown exception.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_UserPermission" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Reads one user's permissions for a company by handing the request context, user_id and
        /// company_id to FABConfigurationService. This thin wrapper adds no admin check of its own.
        /// </summary>
        public ABServiceRetObject Display_UserPermission(string user_id, string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            return FABConfigurationService.Display_UserPermission(apiData, user_id, company_id);
        }

        #endregion

        #region Company Modules

        /// <summary>
        /// Lists the companies of an enterprise as a JSON table read from the Static database. A
        /// null enterprise_id is rejected before the context lookup, and the query also receives
        /// the calling user's id from the context.
        /// </summary>
        public ABServiceRetObject GetCompaniesListofEnterprise(string enterprise_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: enterprise_id");
            }

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                string errmsg = string.Empty;
                // Query parameters bind by position: the enterprise id first, then
                // apiData.user_id. Swapping them would feed the wrong ids to the query.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetCompaniesListofEnterprise,
                                                 out errmsg,
                                                 new QueryParamML(ParamTypeML.Guid, enterprise_id),//1
                                               new QueryParamML(ParamTypeML.Guid, apiData.user_id));


                // Any text in errmsg means the query itself failed. It is returned as the message
                // with an Error code, and this check comes before the empty-result check.
                if (!String.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                // An empty result gets its own return code, CompaniesListofEnterpriseNotExist, so
                // a caller can tell "nothing found" apart from a query failure.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret.ReturnCode = APIReturnCode.CompaniesListofEnterpriseNotExist;
                    ret.Message = "CompaniesListofEnterpriseNotExist";
                    return ret;
                }

                // Only the first table of the DataSet is serialised, and its rows go out as they
                // are in a JSON table.
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_UserPermission" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region User Role

        /// <summary>
        /// Returns the ten misc percentages configured for the caller's company. They are read from
        /// the Online database using the enterprise and company ids of the context. The method
        /// takes no parameters, so the result always reflects the session's company.
        /// </summary>
        public ABServiceRetObject GetSalaryComponentsPercentage()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }


                string errmsg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetSalaryComponentsPercentage,
                                                 out errmsg,
                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id));

                if (!String.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                // A missing row is not an error. The method returns Success with only a message
                // and leaves JsonDataTable unset, so callers should read an absent payload as "not
                // configured".
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "GetSalaryComponentsPercentageNotExist");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                AbISalaryComponentsPercentage SalaryComponentsPercentage = new AbISalaryComponentsPercentage();
                SalaryComponentsPercentage.misc1_per = ABConvert.ToDouble(dr["misc1_per"]);
                SalaryComponentsPercentage.misc2_per = ABConvert.ToDouble(dr["misc2_per"]);
                SalaryComponentsPercentage.misc3_per = ABConvert.ToDouble(dr["misc3_per"]);
                SalaryComponentsPercentage.misc4_per = ABConvert.ToDouble(dr["misc4_per"]);
                SalaryComponentsPercentage.misc5_per = ABConvert.ToDouble(dr["misc5_per"]);
                SalaryComponentsPercentage.misc6_per = ABConvert.ToDouble(dr["misc6_per"]);
                SalaryComponentsPercentage.misc7_per = ABConvert.ToDouble(dr["misc7_per"]);
                SalaryComponentsPercentage.misc8_per = ABConvert.ToDouble(dr["misc8_per"]);
                SalaryComponentsPercentage.misc9_per = ABConvert.ToDouble(dr["misc9_per"]);
                SalaryComponentsPercentage.misc10_per = ABConvert.ToDouble(dr["misc10_per"]);


                // The whole object is serialised, which gives the client the same shape that
                // SaveSalaryComponentsPercentage accepts.
                ret.JsonDataTable = ABConvert.ClassToJson(SalaryComponentsPercentage);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetSalaryComponentsPercentage" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the users of the given enterprise and also passes the session's company id to the
        /// query. Unlike the company list, an empty result comes back with the generic Error code
        /// and the message UserListofEnterpriseNotExist.
        /// </summary>
        public ABServiceRetObject GetUserListofEnterprise(string enterprise_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: enterprise_id");
            }

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                string errmsg = string.Empty;
                // The enterprise id comes from the argument and the company id from the context.
                // The comment marks the positional binding the query expects.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetUserListofEnterprise,
                                                 out errmsg,
                                                 new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                 new QueryParamML(ParamTypeML.Guid, apiData.company_id));//1


                if (!String.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                // An empty result is treated as a failure here: callers see ReturnCode Error, told
                // apart from a query error only by the message text.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret.ReturnCode = APIReturnCode.Error;
                    ret.Message = "UserListofEnterpriseNotExist";
                    return ret;
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetUserListofEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// A pure pass-through with no context lookup and no admin check. The password policy comes
        /// straight from FABConfigurationService.
        /// </summary>
        public ABServiceRetObject GetPasswordPolicy()
        {
            return FABConfigurationService.GetPasswordPolicy();
        }
        #endregion

        #region Company Setup

        /// <summary>
        /// Builds the company's book period and its list of accounting periods from one query.
        /// company_id must not be null. Each result row is expected to carry book_from and book_to
        /// next to a period_from and period_to pair.
        /// </summary>
        public ABServiceRetObject GetCompanyAccountingPeriod(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: company_id");
            }

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                string errmsg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyAccountingPeriod,
                                                 out errmsg,
                                                 new QueryParamML(ParamTypeML.Guid, company_id));//1


                if (!String.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                // No rows gives CompanyAccountingPeriodNotExist rather than an empty period list.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret.ReturnCode = APIReturnCode.CompanyAccountingPeriodNotExist;
                    ret.Message = "CompanyAccountingPeriodNotExist";
                    return ret;
                }

                ABCompanyAccountingPeriod info = new ABCompanyAccountingPeriod();

                // The book period comes from the first row only. The loop below then turns every
                // row, the first one included, into one accounting period. With three rows the
                // result holds one book period and three accounting periods, in the order the
                // query returned them.
                DataRow dbRow = ds.Tables[0].Rows[0];
                info.book_period.SetValue(ABConvert.ToDateTimeString(dbRow["book_from"]), ABConvert.ToDateTimeString(dbRow["book_to"]));

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIPeriod p = new AbIPeriod();
                    p.SetValue(ABConvert.ToDateTimeString(dr["period_from"]), ABConvert.ToDateTimeString(dr["period_to"]));
                    info.accounting_period.Add(p);
                }

                // The assembled ABCompanyAccountingPeriod goes out as one JSON object, with the
                // book period and the period list as its members.
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetCompanyAccountingPeriod" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the print configuration for one voucher type of the session's company. The
        /// helper's third argument is passed as null from this entry point.
        /// </summary>
        public ABServiceRetObject Display_PrintConfiguration(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_PrintConfiguration(apiData, voucher_type, null);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_PrintConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the stored schedule of one voucher, vid, of the given voucher type, in the same
        /// shape that SaveUpdate_ScheduleConfiguration accepts.
        /// </summary>
        public ABServiceRetObject Display_ScheduleConfiguration(AbMenuMaster voucher_type, string vid)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }


                string errmsg = string.Empty;
                // voucher_type is sent as its GetHashCode value, the same form
                // SaveUpdate_ScheduleConfiguration stores for vtype. This is what lets the lookup
                // find the rows saved there.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetScheduleConfiguration, out errmsg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_type.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid));


                if (!String.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                // A voucher without a schedule is not a failure. It returns Success with the
                // message ScheduleConfigurationNotExist and no JSON payload.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret.ReturnCode = APIReturnCode.Success;
                    ret.Message = "ScheduleConfigurationNotExist";
                    return ret;
                }


                AbIScheduleConfiguration config = new AbIScheduleConfiguration();

                // The save writes one row per generated date, each repeating the same settings, so
                // the first row is enough to rebuild the configuration. vid and vtype are echoed
                // from the arguments instead of being read from the row.
                DataRow dr = ds.Tables[0].Rows[0];
                config.vid = vid;
                config.vtype = voucher_type;
                config.description = ABConvert.ToString(dr["description"]);
                // The integer columns are cast back to AbScheduleInterval and DayOfWeek. These are
                // the values the save stored through GetHashCode, so the casts recover the same
                // members.
                config.interval = (AbScheduleInterval)ABConvert.ToInt32(dr["schedule_interval"]);
                config.start_date = ABConvert.ToDateTimeString(dr["start_date"]);
                config.end_date = ABConvert.ToDateTimeString(dr["end_date"]);
                config.day_of_week = (DayOfWeek)ABConvert.ToInt32(dr["day_of_week"]);
                config.day_of_month = ABConvert.ToInt32(dr["day_of_month"]);
                config.month = ABConvert.ToInt32(dr["month"]);

                ret.JsonDataTable = ABConvert.ClassToJson(config);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_ScheduleConfiguration" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Reads the company's general setup through FABConfigurationService and passes the
        /// helper's result through AbGeneralFunction.ReturnOK before returning it.
        /// </summary>
        public ABServiceRetObject Display_CompanyGeneralSetup(string enterprise_id, string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanyGeneralSetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Reads the sales setup for company_id with the session context. The result goes through
        /// ReturnOK, like the general setup reader.
        /// </summary>
        public ABServiceRetObject Display_CompanySalesSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanySalesSetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Reads the tax-code mapping list of the session's company. It takes no company argument;
        /// the company comes from the context alone.
        /// </summary>
        public ABServiceRetObject Display_GhanaTaxcodeMapping()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_GhanaTaxcodeMapping(apiData);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Reads the purchase setup for company_id. Update_CompanyPurchaseSetup calls the same
        /// helper to capture the old values it logs against.
        /// </summary>
        public ABServiceRetObject Display_CompanyPurchaseSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanyPurchaseSetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Reads the inventory setup for company_id. The same helper gives
        /// Update_CompanyInventorySetup its before-image.
        /// </summary>
        public ABServiceRetObject Display_CompanyInventorySetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanyInventorySetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Unlike most neighbouring setup readers, this method and Display_CompanyImage return the
        /// helper's result directly, without passing it through ReturnOK.
        /// </summary>
        public ABServiceRetObject Display_CompanySetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            return FABConfigurationService.Display_CompanySetup(apiData, company_id);

        }

        /// <summary>
        /// Reads the basic company information for company_id. Update_CompanyBasicSetup uses the
        /// same helper to obtain the old values for its change log.
        /// </summary>
        public ABServiceRetObject Display_CompanyBasicSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanyBasicSetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);

        }

        /// <summary>
        /// Returns the company image as produced by FABConfigurationService, unchanged.
        /// </summary>
        public ABServiceRetObject Display_CompanyImage(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            return FABConfigurationService.Display_CompanyImage(apiData, company_id);

        }

        /// <summary>
        /// Reads the finance setup for company_id. Update_CompanyFinanceSetup uses the same helper
        /// for its before-image.
        /// </summary>
        public ABServiceRetObject Display_CompanyFinanceSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            ret = FABConfigurationService.Display_CompanyFinanceSetup(apiData, company_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Looks up the income-tax rule set for the tax year that effective_from falls in, and
        /// returns it as ABHRPayrollITRules. The company's country, taken from the basic setup
        /// served by ServerStatic, decides how a date maps to a year.
        /// </summary>
        public ABServiceRetObject GetHRITRules(string effective_from)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                AbICompanyBasicInformation comp_basic = ServerStatic.GetCompanyBasicSetup(apiData);


                int termination_year = 0;

                // effective_from is parsed by ABConvert.ToDateTimeFromString, and its calendar
                // year is the default tax year.
                DateTime tmpDate = ABConvert.ToDateTimeFromString(effective_from);
                termination_year = tmpDate.Year;

                // For country code IN the tax year starts in April, so a date from January to
                // March belongs to the previous year's rules. A February date in year Y looks up
                // Y-1. An April or later date in year Y looks up Y.
                if (comp_basic.address.country == "IN")
                {
                    if (tmpDate.Month <= 3)
                        termination_year = tmpDate.Year - 1;
                }


                // The rule is fetched for that resolved year from FABHRPayroll. Its properties are
                // then copied one by one, because the client receives the differently named fields
                // of ABHRPayrollITRules.
                ABHR_ITRule rule = FABHRPayroll.GetHR_ITRule(termination_year);

                ABHRPayrollITRules info = new ABHRPayrollITRules();
                // year holds the resolved tax year, not the year of effective_from, so the client
                // can see which rule set was applied.
                info.year = termination_year;
                info.exempted_male = rule.ExemptedMale;
                info.exempted_female = rule.ExemptedFemale;
                info.exempted_tax_per = rule.ExemptedTaxPer;
                info.upto_slab1_male = rule.UptoSlab1Male;
                info.upto_Slab1_female = rule.UptoSlab1Female;
                info.upto_slab1_tax_per = rule.UptoSlab1TaxPer;
                info.upto_slab2_male = rule.UptoSlab2Male;
                info.upto_slab2_female = rule.UptoSlab2Female;
                info.upto_slab2_tax_per = rule.UptoSlab2TaxPer;
                info.upto_slab3_male = rule.UptoSlab3Male;
                info.upto_slab3_female = rule.UptoSlab3Female;
                info.upto_slab3_tax_per = rule.UptoSlab3TaxPer;
                info.exempted_medical_allowed = rule.ExemptedMedicalAllowed;
                info._80CCD_deduction_allow = rule._80CCD_DeductionAllow;
                info._80CD_deduction_allow = rule._80CDeductionAllow;
                info.conveyance_exemption = rule.ConveyanceExemption;
                info.section24_deduction = rule.Section24Deduction;
                info._87A_deduction_allow = rule._87A_DeductionAllow;
                info._87A_deduction_amount = rule._87A_DeductionAmount;

                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetHRITRules" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Changes only the lock-upto date of a company's general setup and leaves the rest of it
        /// untouched. All three arguments must be non-null. Then the context, subscription-expiry
        /// and admin checks run in that order before one update query is queued.
        /// </summary>
        public ABServiceRetObject Update_CompanyGeneralSetup_LockUpto(string enterprise_id, string company_id, string lock_upto)
        {

            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: enterprise_id");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: company_id");
            }

            if (lock_upto == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: lock_upto");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                //Save Company General Setup
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateCompanyGeneralSetupLockUpto,
                                            new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, company_id),
                                            new QueryParamML(ParamTypeML.Date, lock_upto)));


                // lock_upto is bound as a Date parameter, so it must be text the data layer can
                // read as a date. The cached general setup is reset only on success, so the next
                // read reloads the new lock date.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    ServerStatic.ResetCompanyGeneralSetup(company_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyGeneralSetup_LockUpto" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the full general setup of a company and records what changed. Four null checks
        /// come first, then the context, subscription-expiry and admin checks, before the save
        /// helper queues its queries.
        /// </summary>
        public ABServiceRetObject Update_CompanyGeneralSetup(string enterprise_id, string company_id, string country, AbICompanyGeneralSetup GeneralSetup)
        {


            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: enterprise_id");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: company_id");
            }

            if (country == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: country");
            }

            if (GeneralSetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : GeneralSetup");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                //Save Company General Setup
                ret = FABConfigurationService.SaveCompanyGeneralSetup(apiData, enterprise_id, company_id, GeneralSetup, lstSetQry);
                // The save helper validates and queues. If it fails, the method returns before the
                // old setup is read or anything is written.
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The stored setup is read here, after queuing but before SetData runs, so it
                // still holds the old values for the change log. Reading it after SetData would
                // compare the new setup with itself.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanyGeneralSetup(apiData, company_id);
                AbICompanyGeneralSetup lastGeneralSetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    // The helper returns JSON. It is turned back into AbICompanyGeneralSetup so
                    // CompareWith can compare it with the incoming object.
                    lastGeneralSetup = ABConvert.JsonToClass(typeof(AbICompanyGeneralSetup), prevDataRet.JsonDataTable) as AbICompanyGeneralSetup;
                }

                // Only now are the queued queries executed. The log and the cache resets below
                // happen only on success.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        // CompareWith produces the text that SaveMiscLog stores under
                        // CompanyGeneralSetupChanged. If the old setup could not be read, no log
                        // is written, but the save stands.
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyGeneralSetupChanged, GeneralSetup.CompareWith(lastGeneralSetup));
                    }
                    // Two caches are cleared: the company's general setup in ServerStatic and the
                    // enterprise's company data in ServerLocalStaticData. Later reads from either
                    // then see the new values.
                    ServerStatic.ResetCompanyGeneralSetup(company_id);
                    ServerLocalStaticData.ResetCompanyOfEnterprise(enterprise_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyGeneralSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the list of tax-code mappings after the context, subscription-expiry and admin
        /// checks. The helper queues the queries and SetData runs them. An empty list is accepted
        /// and passed to the helper as it is.
        /// </summary>
        public ABServiceRetObject Save_GhanaTaxcodeMapping(List<AbIGhanaTaxcodeMapping> lstMapping)
        {
            if (lstMapping == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstMapping");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "Subscription Expired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to Save this");
                }

                ret = FABConfigurationService.Save_GhanaTaxcodeMapping(apiData, lstMapping, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Save_GhanaTaxcodeMapping" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Stores default ledgers for the session's company: one insert per entry, each with a
        /// fresh id and the current time. An empty list sends SetData no queries.
        /// </summary>
        public ABServiceRetObject Update_DefaultGL(List<AbIDefaultLedger> lst_default_gl)
        {
            if (lst_default_gl == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_default_gl");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                // Each entry supplies the ledger id item.gl.id and its type as an int, so two
                // entries produce two inserts. This method queues no delete; how earlier defaults
                // are replaced rests on the query behind SaveConCompanyFinanceSetupDefaultLedger.
                foreach (AbIDefaultLedger item in lst_default_gl)
                {
                    lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedger,
                                                new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),                        //1
                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),                           //2
                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),                      //3
                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),                         //4
                                                new QueryParamML(ParamTypeML.Guid, item.gl.id),                                 //5
                                                new QueryParamML(ParamTypeML.Int, (int)item.type)));                            //6
                }

                // The ledger inserts run together in one SetData call, and the finance cache is
                // cleared only when that call reports Success.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    // The finance setup cache is cleared for the session's company id, the same
                    // company the rows were written for.
                    ServerStatic.ResetCompanyFinanceSetup(apiData.company_id);
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_DefaultGL" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the finance setup of a company, with the same read-before-write change logging as
        /// the general setup. The arguments are checked for null, then the context,
        /// subscription-expiry and admin checks run.
        /// </summary>
        public ABServiceRetObject Update_CompanyFinanceSetup(string enterprise_id, string company_id, AbIFinanceSetup FinanceSetup)
        {


            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : GeneralSetup");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }

            if (FinanceSetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : FinanceSetup");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to Update Setup";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                //save finance information
                FABConfigurationService.SaveCompanyFinanceSetup(apiData, enterprise_id, company_id, FinanceSetup, lstSetQry);

                // The previous finance setup is read after the save queries are queued and before
                // they run, so it holds the values from before this request.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanyFinanceSetup(apiData, company_id);
                AbIFinanceSetup lastFinanceSetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    // The JSON from the display helper is turned back into AbIFinanceSetup so
                    // CompareWith can compare field by field.
                    lastFinanceSetup = ABConvert.JsonToClass(typeof(AbIFinanceSetup), prevDataRet.JsonDataTable) as AbIFinanceSetup;
                }


                // After a successful write, the difference is logged under
                // CompanyFinaceSetupChanged and the finance setup cache for company_id is reset. A
                // failed write returns its result without either step.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyFinaceSetupChanged, FinanceSetup.CompareWith(lastFinanceSetup));
                    }
                    ServerStatic.ResetCompanyFinanceSetup(company_id);
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyFinanceSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the inventory setup. Its helper,
        /// FABConfigurationService.Update_CompanyInventorySetup, queues queries into lstSetQry like
        /// the other save helpers and writes nothing by itself.
        /// </summary>
        public ABServiceRetObject Update_CompanyInventorySetup(string enterprise_id, string company_id, AbIInventorySetup InventorySetup)
        {


            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : GeneralSetup");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }

            if (InventorySetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : InventorySetup");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                //Save Company Inventory Setup
                ret = FABConfigurationService.Update_CompanyInventorySetup(apiData, enterprise_id, company_id, InventorySetup, lstSetQry);
                // A failed helper ends the request before the old setup is read, so nothing is
                // logged and nothing is written.
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The before-image is captured while the new values are still only queued.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanyInventorySetup(apiData, company_id);
                AbIInventorySetup lastInventorySetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastInventorySetup = ABConvert.JsonToClass(typeof(AbIInventorySetup), prevDataRet.JsonDataTable) as AbIInventorySetup;
                }

                // On success, the change text goes to CompanyInventorySetupChanged and the
                // inventory setup cache of company_id is cleared.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyInventorySetupChanged, InventorySetup.CompareWith(lastInventorySetup));
                    }
                    ServerStatic.ResetCompanyInventorySetup(company_id);
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyInventorySetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the purchase setup, following the same order as the other setup updates: validate,
        /// queue, read the old values, write, then log and reset the cache.
        /// </summary>
        public ABServiceRetObject Update_CompanyPurchaseSetup(string enterprise_id, string company_id, AbIPurchaseSetup PurchaseSetup)
        {


            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : GeneralSetup");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }

            if (PurchaseSetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : PurchaseSetup");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                //Save Company Purchase Setup
                ret = FABConfigurationService.SaveCompanyPurchaseSetup(apiData, enterprise_id, company_id, PurchaseSetup, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // Read before SetData so the change log compares against the stored purchase setup
                // and not the one just sent.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanyPurchaseSetup(apiData, company_id);
                AbIPurchaseSetup lastPurchaseSetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastPurchaseSetup = ABConvert.JsonToClass(typeof(AbIPurchaseSetup), prevDataRet.JsonDataTable) as AbIPurchaseSetup;
                }


                // On success, the difference is logged under CompanyPurchaseSetupChanged when the
                // old setup was readable, and the purchase setup cache is cleared either way.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyPurchaseSetupChanged, PurchaseSetup.CompareWith(lastPurchaseSetup));
                    }
                    ServerStatic.ResetCompanyPurchaseSetup(company_id);
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyPurchaseSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the sales setup in the same order as the other setup updates. The admin check sets
        /// its message on the existing ret rather than creating a new result.
        /// </summary>
        public ABServiceRetObject Update_CompanySalesSetup(string enterprise_id, string company_id, AbISalesSetup SalesSetup)
        {
            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : GeneralSetup");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }

            if (SalesSetup == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : SalesSetup");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                //Save Company Sales Setup
                ret = FABConfigurationService.SaveCompanySalesSetup(apiData, enterprise_id, company_id, SalesSetup, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The old sales setup is captured before the queued queries run.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanySalesSetup(apiData, company_id);
                AbISalesSetup lastSalesSetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastSalesSetup = ABConvert.JsonToClass(typeof(AbISalesSetup), prevDataRet.JsonDataTable) as AbISalesSetup;
                }


                // Logging under CompanySalesSetupChanged and the cache reset both depend on
                // SetData reporting Success.
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanySalesSetupChanged, SalesSetup.CompareWith(lastSalesSetup));
                    }
                    ServerStatic.ResetCompanySalesSetup(company_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanySalesSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the company's basic information. The flow matches the other setup updates, and
        /// SaveUpdateCompanyBasicInformation queues the queries.
        /// </summary>
        public ABServiceRetObject Update_CompanyBasicSetup(string enterprise_id, string company_id, AbICompanyBasicInformation CompanyBasicInformation)
        {
            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : enterprise_id");
            }

            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }

            if (CompanyBasicInformation == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : CompanyBasicInformation");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                ret = FABConfigurationService.SaveUpdateCompanyBasicInformation(apiData, enterprise_id, company_id, CompanyBasicInformation, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The old basic information is read before the write, so CompareWith sees the
                // values the company had before this call.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_CompanyBasicSetup(apiData, company_id);
                AbICompanyBasicInformation lastBasicSetup = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastBasicSetup = ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), prevDataRet.JsonDataTable) as AbICompanyBasicInformation;
                }

                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    if (prevDataRet.ReturnCode == APIReturnCode.Success)
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyBasicSetupChanged, CompanyBasicInformation.CompareWith(lastBasicSetup));
                    }
                    // ResetCompanyBasicSetup clears ServerStatic's copy, so readers of the cached
                    // basic setup, such as the country check in GetHRITRules, get the new values.
                    ServerStatic.ResetCompanyBasicSetup(company_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_CompanyBasicSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Records how items of another company, from_company_id, map to items of the session's
        /// company. Only entries whose mapped_item_id is a valid GUID are queued, and existing
        /// mappings are not deleted first.
        /// </summary>
        public ABServiceRetObject SaveUnmappedItemAccrossCompany(string from_company_id, List<AbIUnmappedtemAccrossCompany> lstInfo)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

                foreach (var item in lstInfo)
                {
                    if (AbValidateData.IsValidGUID(item.mapped_item_id))
                    {
                        // from_item_id belongs to the other company and is bound as a string
                        // limited to AbLenth.id, with no GUID check. Each insert gets its own new
                        // id and timestamp.
                        lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUnmappedItemAccrossCompany,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, from_company_id),

                                new QueryParamML(ParamTypeML.String, item.from_item_id, (int)AbLenth.id),
                                new QueryParamML(ParamTypeML.Guid, item.mapped_item_id)));
                    }

                }

                // With no valid entries, SetData receives an empty list.
                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUnmappedItemAccrossCompany" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the list of other companies from which the session's company may pull data. The
        /// delete for this enterprise and company is queued first, so sending an empty list clears
        /// every authorisation.
        /// </summary>
        public ABServiceRetObject SaveAuthoriseCompanyToPullData(List<AbIIntegrationWithOtherCompany> lstInfo)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string errmsg = "";
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAuthoriseCompanyToPullData,
                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id)));


                foreach (var item in lstInfo)
                {
                    // An entry counts only with a non-blank company code and at least one of
                    // customer or vendor carrying a valid GUID. Any other entry is dropped without
                    // an error.
                    if (!string.IsNullOrWhiteSpace(item.other_company_code))
                    {
                        if (AbValidateData.IsValidGUID(item.customer.id) || AbValidateData.IsValidGUID(item.vendor.id))
                        {
                            // The other company's id is found by its code in the Static database's
                            // ent_company table. Single quotes in the code are doubled before the
                            // code is put into the SQL text.
                            DataSet ds = FABDataService.GetMisc(null, "Select id from ent_company where code = '" + item.other_company_code.Replace("'", "''") + "'", DatabaseType.Static, out errmsg, true);
                            // An unknown code returns no rows and the entry is skipped. When rows
                            // are found, only the first id is used.
                            if (!AbValidateData.IsNotValidDataSet(ds))
                            {

                                // The code is bound with a length of 10. Both the customer and the
                                // vendor id are bound, even when only one of them passed the GUID
                                // check above.
                                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAuthoriseCompanyToPullData,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, ds.Tables[0].Rows[0]["id"]),
                                        new QueryParamML(ParamTypeML.String, item.other_company_code, 10),
                                        new QueryParamML(ParamTypeML.Guid, item.customer.id),
                                        new QueryParamML(ParamTypeML.Guid, item.vendor.id)));

                            }
                        }
                    }
                }

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveAuthoriseCompanyToPullData" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the stored pull authorisations with customer and vendor names joined from
        /// mst_party. The left joins keep a row when a party id has no match, and the name then
        /// comes back empty.
        /// </summary>
        public ABServiceRetObject DisplayAuthoriseCompanyToPullData()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string errmsg = "";
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                DataSet ds = FABDataService.GetMisc(apiData, "Select m.other_company_id, m.other_company_code, m.customer_id, mst_customer.name as customer_name, m.vendor_id, mst_vendor.name as vendor_name " +
                                                                    " from con_auth_company_to_pull m " +
                                                                    " left outer join mst_party mst_customer on mst_customer.id = m.customer_id " +
                                                                    " left outer join mst_party mst_vendor on mst_vendor.id = m.vendor_id " +
                                                                    " where m.enterprise_id = '" + apiData.enterprise_id + "' and m.company_id = '" + apiData.company_id + "'"
                                                                   
                                                                    , DatabaseType.Online, out errmsg, true);

                // No rows means Success with an empty message and no JSON payload.
                if(AbValidateData.IsNotValidDataSet(ds) )
                {
                    return new ABServiceRetObject(APIReturnCode.Success,"");
                }

                List<AbIIntegrationWithOtherCompany> lstCompanies = new List<AbIIntegrationWithOtherCompany>();
                
                // Each row becomes one AbIIntegrationWithOtherCompany holding the code, customer
                // and vendor. This is the shape SaveAuthoriseCompanyToPullData takes, so the
                // client can edit the list and send it back.
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    AbIIntegrationWithOtherCompany i = new AbIIntegrationWithOtherCompany();
                    i.other_company_code = ABConvert.ToString(dr["other_company_code"]);
                    i.customer.id = ABConvert.ToString(dr["customer_id"]);
                    i.customer.name = ABConvert.ToString(dr["customer_name"]);
                    i.vendor.id = ABConvert.ToString(dr["vendor_id"]);
                    i.vendor.name = ABConvert.ToString(dr["vendor_name"]);

                    lstCompanies.Add(i);
                }


                ret.JsonDataTable = ABConvert.ClassToJson(lstCompanies);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "DisplayAuthoriseCompanyToPullData" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Replaces the mappings between child companies and customers. The delete is limited to
        /// the ChildCompanyVsCustomer mapping type, so other mapping kinds stored through
        /// SaveMapCommon stay intact.
        /// </summary>
        public ABServiceRetObject SaveChildCompanyVsCustomerMapping(List<AbIGeneralChildCompany> lstChildCompany)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

                lstSetQry.Add(new SetDataInfo(DatabaseType.Online,DataAccess.SetQuerySubType.DeleteChildCompanyVsCustomerMapping,
                                         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                         new QueryParamML(ParamTypeML.Int,(int)ABMappingType.ChildCompanyVsCustomer)));

                foreach (var item in lstChildCompany)
                {
                    // A pair is stored only when both ids are valid GUIDs. Half-filled entries are
                    // ignored.
                    if (AbValidateData.IsValidGUID(item.child_company.id) && AbValidateData.IsValidGUID(item.customer.id))
                    {
                        // SaveMapCommon stores the mapping type twice: as its int value and as its
                        // name, here ChildCompanyVsCustomer, bound with a length of 50.
                        lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMapCommon,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, item.child_company.id),
                                new QueryParamML(ParamTypeML.Guid, item.customer.id),
                                new QueryParamML(ParamTypeML.Int, (int)ABMappingType.ChildCompanyVsCustomer),
                                new QueryParamML(ParamTypeML.String, ABMappingType.ChildCompanyVsCustomer.ToString(), 50)));

                    }

                }

                ret = DataAccess.SetData(apiData, lstSetQry);
                if(ret.ReturnCode == APIReturnCode.Success)
                {
                    // On success the company's cached general setup is reset, so it is rebuilt on
                    // the next read.
                    ServerStatic.ResetCompanyGeneralSetup(apiData.company_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveChildCompanyVsCustomerMapping" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Integration Setup

        /// <summary>
        /// Completes an Amazon SP-API connection from posted JSON. The company is named by the
        /// state field, the authorisation code is exchanged for a refresh token, and the result is
        /// saved as that company's Amazon integration. The method builds its own APIExtendedData,
        /// filling company, enterprise and database name from the payload and the Static database,
        /// instead of calling GetExtendedData.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AmazonSPAPI_Integration_Config(AbIntegrationType IntType, string JSONData)
        {
            if (JSONData == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            // JSONData is parsed into a dynamic object. The fields read from it later are state,
            // spapi_oauth_code, mws_auth_token and selling_partner_id.
            dynamic jData = ABConvert.JsonToDynamicObject(JSONData);

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            string errmsg = "";
            try
            {
                APIExtendedData apiData = new APIExtendedData();
                // state carries the company id. A value that is not a valid GUID stops the method
                // before any query runs.
                apiData.company_id = ABConvert.ToString(jData.state);

                if (!AbValidateData.IsValidGUID(apiData.company_id))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid company_id");
                }

                // The enterprise id and database names come from ent_company joined to
                // ent_enterprise in the Static database. The company id is put into the SQL text
                // only after the GUID check above.
                DataSet dsTmp = FABDataService.GetMisc(null, "select ent_company.enterprise_id, offline_db_name, ent_enterprise.db_name " +
                            " from ent_company " +
                            " left outer join ent_enterprise on ent_enterprise.id = ent_company.enterprise_id " +
                            " where ent_company.id = '" + apiData.company_id + "'",
                                        DatabaseType.Static, out errmsg, true);

                if (AbValidateData.IsNotValidDataSet(dsTmp))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid company_id");
                }

                DataRow drTmp = dsTmp.Tables[0].Rows[0];
                apiData.enterprise_id = ABConvert.ToString(drTmp["enterprise_id"]);
                // Which database name gets filled depends on offlineparameters.offlinemode:
                // offline_db_name when it is set, otherwise the enterprise's db_name. The other
                // name stays unset.
                if (offlineparameters.offlinemode )
                {
                    apiData.offline_db_name = ABConvert.ToString(drTmp["offline_db_name"]);
                }
                else
                {
                    apiData.db_name = ABConvert.ToString(drTmp["db_name"]);
                }


                apiData.api_key = "<AMAZON_API_KEY>";
                IntegrationRetObject intRet = AmazonIntegrationNew.GetRefreshToken(ABConvert.ToString(jData.spapi_oauth_code), "", "");


                // A non-Success reply from the token exchange ends the method with the
                // integration's own message, before anything is queued.
                if (intRet.ReturnCode != IntegrationReturnCode.Success)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, intRet.Message);
                }

                // The refresh token arrives in the integration result's JsonDataTable and is
                // stored as auth_token_spapi, next to mws_auth_token in auth_token and
                // selling_partner_id as seller_id.
                string refresh_token = intRet.JsonDataTable;


                AmazonIntegration.IntegrationSetup info = new AmazonIntegration.IntegrationSetup();

                info.auth_token_spapi = refresh_token;
                info.auth_token = ABConvert.ToString(jData.mws_auth_token);

                info.seller_id = ABConvert.ToString(jData.selling_partner_id);


                //Find Existing party id
                AmazonIntegration.IntegrationSetup oldinfo = ABAmazonIntegration.GetSetup(apiData, out errmsg);
                // If a setup already exists, its party_id is carried over, so saving the
                // connection again keeps the linked party.
                if (oldinfo != null)
                {
                    info.party_id = oldinfo.party_id;
                }

                // The setup is saved as AbIntegrationType.Amazon with empty bank and user ids, and
                // the setup object is serialised to JSON as the integration payload.
                ret = FABConfigurationService.SaveUpdate_Integration_Config(apiData, "", "", AbIntegrationType.Amazon, ABConvert.ClassToJson(info), lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }


                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_AmazonSPAPI_Integration_Config" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the JSON configuration of an integration for the session's company, keyed by type
        /// and, where used, by bank and user id. Context and subscription expiry are checked; no
        /// admin check is made in this method.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Integration_Config(string bank_id, string user_id, AbIntegrationType IntType, string JSONData)
        {

            if (JSONData == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                ret = FABConfigurationService.SaveUpdate_Integration_Config(apiData, bank_id, user_id, IntType, JSONData, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    // After a successful save, only AttendanceDevice and Shopify integrations get
                    // an entry through SaveIntegrationLog, which records the user_id passed in.
                    if (IntType == AbIntegrationType.AttendanceDevice || IntType == AbIntegrationType.Shopify)
                    {
                        FABDataService.SaveIntegrationLog(apiData, IntType, user_id);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_Integration_Config" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sets the status of an integration configuration. bank_id must be a valid GUID and is
        /// checked before the context lookup. The status is stored by its enum name through
        /// ToString, so renaming an AbICICI_Text member changes the text written.
        /// </summary>
        public ABServiceRetObject Update_Integration_ConfigStatus(string bank_id, string user_id, AbIntegrationType IntType, AbICICI_Text status)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            if (!AbValidateData.IsValidGUID(bank_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid input : bank_id");
            }

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // The row is identified by enterprise, company, bank, user and integration type.
                // user_id is bound as a plain string without a GUID check.
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Update_Integration_ConfigStatus,
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),

                                        new QueryParamML(ParamTypeML.Guid, bank_id),
                                        new QueryParamML(ParamTypeML.String, user_id),
                                        new QueryParamML(ParamTypeML.Int, (int)IntType),
                                        new QueryParamML(ParamTypeML.String, status.ToString())));

                ret = DataAccess.SetData(apiData, lstSetQry);
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Update_Integration_ConfigStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the configuration of one integration, identified by bank, user and type, through
        /// FABConfigurationService.
        /// </summary>
        public ABServiceRetObject Display_Integration_Config(string bank_id, string user_id, AbIntegrationType IntType)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            return FABConfigurationService.Display_Integration_Config(apiData, bank_id, user_id, IntType);
        }
        #endregion

        #region HR
        /// <summary>
        /// Reads the salary component list of company_id. SaveUpdate_HRSalarySetup calls the same
        /// helper to capture the list it logs against.
        /// </summary>
        public ABServiceRetObject Display_HRSalarySetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }


            return FABConfigurationService.Display_HRSalarySetup(apiData, company_id);
        }

        /// <summary>
        /// Reads the statutory setup with the current server time, formatted by
        /// ABConvert.ToDateTimeString, as the as-of date.
        /// </summary>
        public ABServiceRetObject Display_HRStatutorySetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            return FABConfigurationService.Display_HRStatutorySetup(apiData, company_id, ABConvert.ToDateTimeString(DateTime.Now));
        }

        /// <summary>
        /// Reads the overtime setup of company_id and returns the helper's result unchanged.
        /// </summary>
        public ABServiceRetObject Display_HROvertimeSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }
            return FABConfigurationService.Display_HROvertimeSetup(apiData, company_id);
        }

        /// <summary>
        /// Reads the remaining HR settings of company_id, as stored by SaveUpdate_HROtherSetup.
        /// </summary>
        public ABServiceRetObject Display_HROtherSetup(string company_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            return FABConfigurationService.Display_HROtherSetup(apiData, company_id);
        }

        /// <summary>
        /// Saves the salary component list and logs what changed, matching old and new components
        /// by their description. The context, subscription-expiry and admin checks come before the
        /// helper queues the queries.
        /// </summary>
        public ABServiceRetObject SaveUpdate_HRSalarySetup(string enterprise_id, string company_id, List<AbIHRPayrollSalary> salary)
        {

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                ret = FABConfigurationService.SaveUpdate_HRSalarySetup(apiData, enterprise_id, company_id, salary, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;

                }

                // The previous components are read before SetData, so the log compares against the
                // stored list.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_HRSalarySetup(apiData, company_id);
                List<AbIHRPayrollSalary> lastSalary = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastSalary = ABConvert.JsonToClass(typeof(List<AbIHRPayrollSalary>), prevDataRet.JsonDataTable) as List<AbIHRPayrollSalary>;
                }


                ret = DataAccess.SetData(apiData, lstSetQry);
                // On failure, the method returns before logging and before the salary cache reset.
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;


                }


                // Three kinds of change are logged. Kept descriptions get CompareWith text, old
                // descriptions absent from the new list are logged as Deleted, and new
                // descriptions are compared with a blank component. With old Basic and HRA and new
                // Basic and Bonus, the log holds Basic's differences, then HRA Deleted, then Bonus
                // against a blank object.
                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    string log = "";

                    //find removed
                    foreach (var d in lastSalary)
                    {
                        bool isFound = false;
                        foreach (var item in salary)
                        {
                            // Matching uses exact description text, so renaming a component logs a
                            // deletion plus an addition. When descriptions repeat, only the first
                            // match is used.
                            if (d.description == item.description)
                            {
                                log = log + d.CompareWith(item);
                                isFound = true;
                                break;
                            }
                        }

                        if (isFound == false)
                        {
                            log += " " + d.description + " Deleted" + Environment.NewLine;
                        }
                    }

                    //find newly added
                    foreach (var item in salary)
                    {
                        // The second pass looks for descriptions that only the new list has.
                        bool isFound = false;
                        foreach (var d in lastSalary)
                        {
                            if (d.description == item.description)
                            {
                                isFound = true;
                                break;
                            }
                        }

                        if (isFound == false)
                        {
                            // A fresh default instance stands in for "no previous value", so
                            // CompareWith reports the new component's values as changes.
                            AbIHRPayrollSalary d = new AbIHRPayrollSalary();
                            log = log + d.CompareWith(item);
                        }
                    }

                    // The log entry is saved only when some text was produced.
                    if (!string.IsNullOrWhiteSpace(log))
                    {
                        FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyHRSalaryChanged, log);
                    }
                }
                // Reached only after a successful write, so the cached salary setup is reset
                // whether or not a log was written.
                ServerStatic.ResetHRPayrollSalarySetup(company_id);

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_HRSalarySetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the statutory payroll settings and logs how they differ from the stored values.
        /// The context, subscription-expiry and admin checks run first.
        /// </summary>
        public ABServiceRetObject SaveUpdate_HRStatutorySetup(string enterprise_id, string company_id, AbIHRPayrollStatutory statutory)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                // pf_employer_per is always recomputed from the five per-account employer rates,
                // replacing whatever the client sent. For example, 3 + 0.5 + 1 + 0.25 + 0 gives
                // 4.75.
                statutory.pf_employer_per = statutory.pf_rate_accno1_employer_per + 
                                            statutory.pf_rate_accno2_employer_per + 
                                            statutory.pf_rate_accno10_employer_per +
                                            statutory.pf_rate_accno21_employer_per +
                                            statutory.pf_rate_accno22_employer_per;



                ret = FABConfigurationService.SaveUpdate_HRStatutorySetup(apiData, enterprise_id, company_id, statutory, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }


                // The previous values are read with the current time as the as-of date, the same
                // way Display_HRStatutorySetup reads them.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_HRStatutorySetup(apiData, company_id, ABConvert.ToDateTimeString(DateTime.Now));
                AbIHRPayrollStatutory lastStatutory = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastStatutory = ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), prevDataRet.JsonDataTable) as AbIHRPayrollStatutory;
                }



                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }


                // The log is written only if the earlier read succeeded. This method resets no
                // cache after saving.
                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyHRStatutoryChanged, statutory.CompareWith(lastStatutory));
                }



                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_HRStatutorySetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the overtime setup and logs the difference from the stored overtime setup under
        /// CompanyHROvertimeChanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_HROvertimeSetup(string enterprise_id, string company_id, AbIHRPayrollOvertime overtime)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                ret = FABConfigurationService.SaveUpdate_HROvertimeSetup(apiData, enterprise_id, company_id, overtime, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The old overtime setup is captured before the queued queries run.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_HROvertimeSetup(apiData, company_id);
                AbIHRPayrollOvertime lastOvertime = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastOvertime = ABConvert.JsonToClass(typeof(AbIHRPayrollOvertime), prevDataRet.JsonDataTable) as AbIHRPayrollOvertime;
                }


                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyHROvertimeChanged, overtime.CompareWith(lastOvertime));
                }


                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_HROvertimeSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the remaining HR settings, with the same read-before-write logging under
        /// CompanyHROtherChanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_HROtherSetup(string enterprise_id, string company_id, AbIHRPayrollOthers others)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                ret = FABConfigurationService.SaveUpdate_HROtherSetup(apiData, enterprise_id, company_id, others, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // Captured before SetData so the change log holds the previous values.
                ABServiceRetObject prevDataRet = FABConfigurationService.Display_HROtherSetup(apiData, company_id);
                AbIHRPayrollOthers lastOthers = null;

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    lastOthers = ABConvert.JsonToClass(typeof(AbIHRPayrollOthers), prevDataRet.JsonDataTable) as AbIHRPayrollOthers;
                }


                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                if (prevDataRet.ReturnCode == APIReturnCode.Success)
                {
                    FABUtilityService.SaveMiscLog(apiData, AbMiscLogType.CompanyHROtherChanged, others.CompareWith(lastOthers));
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_HROtherSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion HR

        #region Document Configuration 

        /// <summary>
        /// Saves the numbering settings for one voucher type. Only admin rights are checked here;
        /// subscription expiry is not.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DocumentNumberingSetup(int voucher_type, AbIVoucherConfiguration voucher_configuration)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                // The helper validates the configuration and queues the queries, and SetData runs
                // them only when it succeeds.
                ret = FABConfigurationService.SaveUpdate_DocumentNumberingSetup(apiData, voucher_type, voucher_configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                return DataAccess.SetData(apiData, lstSetQry);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_DocumentNumberingSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves the general document settings for one voucher type. The flow is the same as
        /// numbering, plus a cache reset.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DocumentGeneralSetup(int voucher_type, AbIDocumentGeneralConfiguration general_configuration)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                ret = FABConfigurationService.SaveUpdate_DocumentGeneralSetup(apiData, voucher_type, general_configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }
                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    // After a successful write, the document setup cache for this voucher type is
                    // reset, with the int cast to AbMenuMaster to form the key.
                    ServerStatic.ResetDocumentSetup(apiData,(AbMenuMaster)voucher_type);
                }
                return ret;

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_DocumentGeneralSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the email and SMS settings. The admin check is the only gate before the helper
        /// queues the queries.
        /// </summary>
        public ABServiceRetObject SaveEmail_SMSConfiguration(AbEmail_SMSConfiguration configuration)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);


                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                // What the configuration covers, and how it is validated, is decided by
                // FABConfigurationService.SaveEmail_SMSConfiguration.
                ret = FABConfigurationService.SaveEmail_SMSConfiguration(apiData, configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveEmail_SMSConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves miscellaneous document settings. No cache is reset after this save.
        /// </summary>
        public ABServiceRetObject SaveDocumentMiscConfiguration(ABDocumentMiscConfiguration configuration)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);

                if (!FABConfigurationService.IsAdmin(apiData))
                {

                    return new ABServiceRetObject(APIReturnCode.YouAreNotAdmin, "User has no rights to apply subscription");
                }

                ret = FABConfigurationService.SaveDocumentMiscConfiguration(apiData, configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }


                ret = DataAccess.SetData(apiData, lstSetQry);

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveDocumentMiscConfiguration" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Saves the approval settings of a voucher type.
        /// </summary>
        public ABServiceRetObject SaveDocumentApprovalConfiguration(ABDocumentApprovalConfiguration configuration)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                ret = FABConfigurationService.SaveDocumentApprovalConfiguration(apiData, configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }
                ret = DataAccess.SetData(apiData, lstSetQry);
                // SetData's result is checked for null before its code is read. On Success, the
                // voucher configuration cache for configuration.vtype is reset.
                if (ret != null)
                {
                    if (ret.ReturnCode == APIReturnCode.Success)
                    {
                        ServerStatic.ResetVoucherConfiguration(apiData, (AbMenuMaster)configuration.vtype);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveDocumentApprovalConfiguration" + Environment.NewLine + ex.Message.ToString());
            }

        }
        #endregion

        #region Display Document Configuration 

        /// <summary>
        /// The int voucher type is cast to AbMenuMaster. C# enum casts do not check the range, so a
        /// value outside the enum is passed on as it is.
        /// </summary>
        public ABServiceRetObject Display_DocumentNumberingSetup(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_DocumentNumberingSetup(apiData, (AbMenuMaster)voucher_type);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_DocumentNumberingSetup" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Reads the general document settings for a voucher type, cast to AbMenuMaster. This
        /// wrapper has no try block of its own.
        /// </summary>
        public ABServiceRetObject Display_DocumentGeneralSetup(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;
            }

            return FABConfigurationService.Display_DocumentGeneralSetup(apiData, (AbMenuMaster)voucher_type);


        }

        /// <summary>
        /// Reads the email and SMS settings of a voucher type, with the helper's third argument
        /// passed as null.
        /// </summary>
        public ABServiceRetObject Display_EmailSMSSetup(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_EmailSMSSetup(apiData, voucher_type, null);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_EmailSMSSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Reads the approver and alternate approver of one master type, as stored by
        /// Save_MasterApprovalConfiguration.
        /// </summary>
        public ABServiceRetObject Display_MasterApprovalConfiguration(AbMenuMaster master_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {


                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_MasterApprovalConfiguration(apiData, master_type);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_MasterApprovalConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the approval settings of a voucher type, passing the int on without a cast.
        /// </summary>
        public ABServiceRetObject Display_DocumentApprovalSetup(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_DocumentApprovalSetup(apiData, voucher_type);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_DocumentApprovalSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the miscellaneous document settings of a voucher type.
        /// </summary>
        public ABServiceRetObject Display_DocumentMiscSetup(int voucher_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.Display_DocumentMiscSetup(apiData, voucher_type);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_DocumentMiscSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Print Configuration

        /// <summary>
        /// Saves the print layout settings for one voucher type. Beyond the null check on
        /// configuration, all validation is left to the helper. No admin or subscription check is
        /// made in this method.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PrintConfiguration(int voucher_type, AbIPrintConfiguration configuration)
        {
            if (configuration == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);


                ret = FABConfigurationService.SaveUpdate_PrintConfiguration(apiData, voucher_type, configuration, lstSetQry);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_PrintConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the schedule of one voucher. Its interval is expanded into concrete dates
        /// between start_date and end_date, and one row is stored per date. The voucher's party and
        /// amount are looked up once and copied into every row.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ScheduleConfiguration(AbIScheduleConfiguration configuration)
        {
            if (configuration == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }


                // configuration.IsValid(true) must return Success before anything is queued.
                ret = configuration.IsValid(true);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // The old schedule rows of this vid are deleted first, so saving again regenerates
                // the whole date list.
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteScheduleConfiguration,
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                   new QueryParamML(ParamTypeML.Guid, configuration.vid)));

                // Both ends are inclusive: every loop starts at fromDate and steps one day at a
                // time while the day is on or before toDate. If end_date is before start_date, no
                // dates are produced and only the delete is queued.
                List<DateTime> scheduleDate = new List<DateTime>();
                DateTime fromDate = ABConvert.ToDateTimeFromString(configuration.start_date);
                DateTime toDate = ABConvert.ToDateTimeFromString(configuration.end_date);

                switch (configuration.interval)
                {
                    // Daily takes every day in the range, so a ten-day range gives ten rows.
                    case AbScheduleInterval.Daily:
                        {
                            for (DateTime tmp = fromDate; tmp <= toDate; tmp = tmp.AddDays(1))
                            {
                                scheduleDate.Add(tmp);
                            }
                        }
                        break;
                    // Weekly takes each day whose DayOfWeek equals day_of_week, so a four-week
                    // range gives four dates.
                    case AbScheduleInterval.Weekly:
                        {
                            for (DateTime tmp = fromDate; tmp <= toDate; tmp = tmp.AddDays(1))
                            {
                                if (tmp.DayOfWeek == configuration.day_of_week)
                                {
                                    scheduleDate.Add(tmp);
                                }
                            }
                        }
                        break;
                    // A day matches when its Day equals day_of_month. A month without that day,
                    // such as a thirty-day month with day_of_month 31, adds no date.
                    case AbScheduleInterval.Monthly:
                    case AbScheduleInterval.Quarterly:
                        {
                            for (DateTime tmp = fromDate; tmp <= toDate; tmp = tmp.AddDays(1))
                            {
                                //Here 32 is for lastday of the month
                                if (configuration.day_of_month == 32)
                                {
                                    // A day is the last of its month when the next day falls in
                                    // another month. This check works for months of 28, 29, 30 and
                                    // 31 days alike.
                                    if (tmp.AddDays(1).Month != tmp.Month)
                                    {
                                        scheduleDate.Add(tmp);
                                    }
                                }
                                else if (tmp.Day == configuration.day_of_month)
                                {
                                    scheduleDate.Add(tmp);
                                }
                            }

                            // Quarterly keeps the first of every three monthly dates, at list
                            // positions 1, 4, 7, 10 and so on. Twelve monthly dates leave four.
                            // Since months without a match add nothing, the positions count only
                            // the dates actually found.
                            if (configuration.interval == AbScheduleInterval.Quarterly)
                            {
                                // The monthly list is copied before it is cleared, so the filter
                                // can read the copy while rebuilding scheduleDate.
                                List<DateTime> tmplstSchDate = new List<DateTime>(scheduleDate);
                                scheduleDate.Clear();
                                for (int i = 1; i <= tmplstSchDate.Count; i++)
                                {
                                    if ((i - 1) % 3 == 0)
                                    {
                                        scheduleDate.Add(tmplstSchDate[i - 1]);
                                    }
                                }
                            }
                        }
                        break;
                    // Yearly looks only at days in configuration.month and applies the same
                    // day_of_month rule as monthly, so a three-year range gives up to three dates.
                    case AbScheduleInterval.Yearly:
                        {
                            for (DateTime tmp = fromDate; tmp <= toDate; tmp = tmp.AddDays(1))
                            {
                                if (tmp.Month == configuration.month)
                                {
                                    //Here 32 is for lastday of the month
                                    if (configuration.day_of_month == 32)
                                    {
                                        if (tmp.AddDays(1).Month != tmp.Month)
                                        {
                                            scheduleDate.Add(tmp);
                                        }
                                    }
                                    else if (tmp.Day == configuration.day_of_month)
                                    {
                                        scheduleDate.Add(tmp);
                                    }
                                }
                            }
                        }
                        break;
                }

                string party_id;
                double amount;
                // Party and amount come from the voucher's own table. If that read fails, the rows
                // carry an empty party id and a zero amount.
                GetMiscInfoForScheduler(apiData, configuration.vid, configuration.vtype, out party_id, out amount);

                // Every row repeats the whole configuration next to its own date in parameter 16.
                // That repetition is what lets Display_ScheduleConfiguration rebuild the settings
                // from the first row.
                foreach (var item in scheduleDate)
                {
                    lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveScheduleConfiguration,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),                                 //1
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),                               //2
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),                          //3
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),                             //4
                                        new QueryParamML(ParamTypeML.Int, configuration.vtype.GetHashCode()),               //5
                                        new QueryParamML(ParamTypeML.Guid, configuration.vid),                              //6
                                        new QueryParamML(ParamTypeML.Guid, party_id),                                       //7
                                        new QueryParamML(ParamTypeML.Decimal, amount),                                      //8
                                        new QueryParamML(ParamTypeML.String, configuration.description, 50),               //9
                                        new QueryParamML(ParamTypeML.Int, configuration.interval.GetHashCode()),            //10
                                        new QueryParamML(ParamTypeML.Date, configuration.start_date),                       //11
                                        new QueryParamML(ParamTypeML.Date, configuration.end_date),                         //12
                                        new QueryParamML(ParamTypeML.Int, configuration.day_of_week.GetHashCode()),         //13
                                        new QueryParamML(ParamTypeML.Int, configuration.day_of_month),                      //14
                                        new QueryParamML(ParamTypeML.Int, configuration.month),                             //15
                                        new QueryParamML(ParamTypeML.Date, item)                                            //16
                                         ));

                

                }

                // The delete and all the inserts go to one SetData call.
                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUpdate_ScheduleConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up a voucher's party_id and amount for the scheduler. The outputs start as an
        /// empty string and zero and keep those values on any failure: no table name for the entry
        /// type, a query error, or no row.
        /// </summary>
        private void GetMiscInfoForScheduler(APIExtendedData apiData, string vid, AbMenuMaster entry_type, out string party_id, out double amount)
        {
            party_id = "";
            amount = 0;

            // FABUtilityService.GetTableName gives the table of this voucher type. A blank name
            // means there is nothing to read.
            string tableName = FABUtilityService.GetTableName(entry_type);
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return;
            }

            string errmsg = string.Empty;
            // The table name goes to the query as a string parameter, together with the voucher
            // id.
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetMiscInfoForScheduler, out errmsg,
            new QueryParamML(ParamTypeML.String, tableName),
            new QueryParamML(ParamTypeML.Guid, vid));

            if (!String.IsNullOrWhiteSpace(errmsg))
            {
                return;
            }

            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }

            // Only the first row is used.
            DataRow dr = ds.Tables[0].Rows[0];
            party_id = ABConvert.ToString(dr["party_id"]);
            amount = ABConvert.ToDouble(dr["amount"]);

        }

        #endregion

        #region ObjectRights


        /// <summary>
        /// Returns the object rights for the request context through FABConfigurationService.
        /// Errors are logged and reported with the method name.
        /// </summary>
        public ABServiceRetObject GetObjectRights()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

          
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                return FABConfigurationService.GetObjectRights(apiData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetObjectRights" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region ApprovalConfiguration


        /// <summary>
        /// Stores the approver and alternate approver of one master type. One insert with a new id
        /// is queued, with no delete before it. The master configuration cache for that type is
        /// reset when SetData reports Success.
        /// </summary>
        public ABServiceRetObject Save_MasterApprovalConfiguration(ABMasterApprovalConfiguration info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_MasterApprovalConfiguration,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),//1
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),//2
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),//3
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), //4
                                        new QueryParamML(ParamTypeML.Int, info.master_type.GetHashCode()), //5
                                        new QueryParamML(ParamTypeML.Guid, info.user.id), //6
                                        new QueryParamML(ParamTypeML.Guid, info.alternate_user.id))); //7
                
                ret =  DataAccess.SetData(apiData, lstSetQry);
                if (ret != null)
                {
                    if (ret.ReturnCode == APIReturnCode.Success)
                    {
                        ServerStatic.ResetMasterConfiguration(apiData,info.master_type);
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Save_MasterApprovalConfiguration" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Replaces the approvers of one approval level for a voucher type.
        /// </summary>
        public ABServiceRetObject Save_ApprovalAdvancement(ABApprovalAdvancement info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }


                // Rows for this vtype and level are deleted first. Other levels of the same
                // voucher type are not touched.
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_ApprovalAdvancement,
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),//1
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),//2
                                        new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode()), //3
                                        new QueryParamML(ParamTypeML.Int, info.level))); //4

                // Location-wise approval with at least one location writes one row per location,
                // each repeating the default approver next to that location's user. Three
                // locations give the delete plus three inserts.
                if (info.approval_type == AbApprovalType.LocationWise && info.locationwise_users != null && info.locationwise_users.Count > 0)
                {
                    foreach (ABApprovalAdvancementLocationInfo locinfo in info.locationwise_users)
                    {
                        lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_ApprovalAdvancement,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),//1
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),//2
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),//3
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),//4
                                        new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode()), //5
                                        new QueryParamML(ParamTypeML.Int, info.level), //6
                                        new QueryParamML(ParamTypeML.Int, info.approval_type.GetHashCode()), //7
                                        new QueryParamML(ParamTypeML.Guid, info.default_approver.id), //8
                                        new QueryParamML(ParamTypeML.Guid, locinfo.location_id), //9 
                                        new QueryParamML(ParamTypeML.Guid, locinfo.user.id))); //10
                    }

                }
                else
                {
                    // Otherwise a single row is written with a null location and user. This branch
                    // also runs for LocationWise when locationwise_users is null or empty, which
                    // stores approval_type LocationWise with no locations.
                    lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_ApprovalAdvancement,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),//1
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),//2
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),//3
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),//4
                                        new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode()), //5
                                        new QueryParamML(ParamTypeML.Int, info.level), //6
                                        new QueryParamML(ParamTypeML.Int, info.approval_type.GetHashCode()), //7
                                        new QueryParamML(ParamTypeML.Guid, info.default_approver.id), //8
                                        new QueryParamML(ParamTypeML.Guid, null), //9
                                        new QueryParamML(ParamTypeML.Guid, null))); //10
                }

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Save_ApprovalAdvancement" + Environment.NewLine + ex.Message.ToString());
            }

        }
        #endregion

        #region Payroll Configuration
        /// <summary>
        /// Stores the ten misc percentages of the session's company as one new row, with a fresh id
        /// and timestamp on every save. GetSalaryComponentsPercentage reads them back from the
        /// first returned row.
        /// </summary>
        public ABServiceRetObject SaveSalaryComponentsPercentage(AbISalaryComponentsPercentage configuration)
        {
            if (configuration == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }


                // The percentages are bound as Decimal, though the object holds doubles. Their
                // order, misc1 to misc10, is fixed by parameter position after the four leading
                // parameters.
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveSalaryComponentsPercentage,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),//1
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),//2
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),//3
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), //4
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc1_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc2_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc3_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc4_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc5_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc6_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc7_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc8_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc9_per),
                                        new QueryParamML(ParamTypeML.Decimal, configuration.misc10_per)));

                return DataAccess.SetData(apiData, lstSetQry);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveSalaryComponentsPercentage" + Environment.NewLine + ex.Message.ToString());
            }

        }
        #endregion
        #region Role Based Rights
        /// <summary>
        /// Reads the menu rights of a user or a role, as chosen by right_based_on, and passes the
        /// helper's result through ReturnOK.
        /// </summary>
        public ABServiceRetObject DisplayUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            ret = FABConfigurationService.DisplayUserMenuRights(apiData, right_based_on, user_id);

            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Saves the menu rights of a user or a role. user_id is required, lstDetail must hold at
        /// least one detail, and only an admin may save.
        /// </summary>
        public ABServiceRetObject SaveUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id, List<AbUserMenuRightDetail> lstDetail, AbMenuWorkFlowType saving_mode)
        {
            if (user_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: user_id");
            }

            if (lstDetail == null || lstDetail.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: lstDetail");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);

                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }
                // saving_mode goes to the helper, which builds the queued queries from the
                // details.
                ret = FABConfigurationService.SaveUserMenuRights(apiData, right_based_on, user_id, lstDetail, saving_mode, lstSetQry);

                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // A role's rights are cached under each of its users: the company's cached rights are reset.
                if (right_based_on != AbUserDataRightBasedOn.User) ServerStatic.ResetKeyContains(apiData.company_id); else ServerStatic.ResetObjectRights(apiData.company_id, user_id);

                // The cache reset above runs before these queries are executed, whatever SetData
                // then returns.
                return DataAccess.SetData(apiData, lstSetQry);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SaveUserMenuRights" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes the stored menu rights of one user or role. Here the admin check runs before the
        /// subscription check, the reverse of the setup updates.
        /// </summary>
        public ABServiceRetObject DeleteUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);


                if (!FABConfigurationService.IsAdmin(apiData))
                {
                    ret.Message = "User has no rights to apply subscription";
                    ret.ReturnCode = APIReturnCode.YouAreNotAdmin;
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                string strUserCName;
                // UserId selects the user_id column. Any other value, User included, filters on
                // user_role_id.
                if (right_based_on == AbUserDataRightBasedOn.UserId)
                {
                    strUserCName = "user_id";
                }
                else
                {
                    strUserCName = "user_role_id";
                }

                string replaceStr = "";
                // The filter text is spliced into the delete through a ReplaceInQuery parameter,
                // so it is built here in the dialect of the active store.
                if (offlineparameters.isMDBDataModeforService())
                {
                    // In MDB mode, concatenating with an empty string turns a null column into
                    // empty text before the comparison, and a null user_id is compared as empty
                    // text too. A quote in the id is doubled, so a'b becomes a''b.
                    replaceStr = " and (" + strUserCName + " & '') = '" + (user_id ?? "").Replace("'", "''") + "'";
                }
                else
                {
                    // In the other mode, ifnull maps a null column to the text of Guid.Empty.
                    // Backslashes are doubled first and quotes second, so a\b'c becomes a\\b''c.
                    replaceStr = " and ifnull(" + strUserCName + ", '" + Guid.Empty + "') = '" + (user_id ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
                }

                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserMenuRights,
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, replaceStr, 0)
                                            ));

                ret = DataAccess.SetData(apiData, lstSetQry);
                // Caches are reset after the delete runs, whether it succeeded or not. For a role
                // the whole company's cached keys are cleared; when right_based_on is User, only
                // that user's object rights are cleared.
                if (right_based_on != AbUserDataRightBasedOn.User) ServerStatic.ResetKeyContains(apiData.company_id); else ServerStatic.ResetObjectRights(apiData.company_id, user_id);
                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "DeleteUserMenuRights" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region attendance integration
        /// <summary>
        /// Reads the attendance device database connection settings and returns the helper's result
        /// directly.
        /// </summary>
        public ABServiceRetObject Display_AttendanceIntegrationConnection()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null)
            {
                return ret;

            }

            ret = FABConfigurationService.Display_AttendanceIntegrationConnection(apiData);


            return ret;
        }

        public ABServiceRetObject SaveUpdate_AttendanceIntegrationConnection(ABAttendanceDBConnectionInfo info)
        {
            // Any AB_FORWARD_SLASH token in server_name is turned into a backslash. This happens
            // before the context lookup.
            info.server_name = info.server_name.Replace("AB_FORWARD_SLASH", @"\");

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            
            if (apiData == null)
            {
                return ret;

            }

            // The helper saves the connection itself. No SetDataInfo list is built in this method.
            ret = FABConfigurationService.SaveUpdate_AttendanceIntegrationConnection(apiData, info);


            return ret;
        }
        #endregion

        #region Copy Company

        /// <summary>
        /// Copies company data through FABCopyCompany with a null second argument. No context
        /// lookup happens in this method.
        /// </summary>
        public ABServiceRetObject CopyCompanyData(ABCopyCompanyInfo info)
        {
            return FABCopyCompany.CopyCompanyData(info, null);
        }
        #endregion

        #region Digital Signature

        /// <summary>
        /// Returns the company's stored signing certificate as one attachment, together with its
        /// decrypted password.
        /// </summary>
        public ABServiceRetObject Display_DigitalSignatureSetup()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");


            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;

                }

                string errmsg = "";
                DataSet ds = FABDataService.GetMisc(apiData, "Select file_data, file_pass, file_path " +
                                                                    " from con_setup_digi_sign " +
                                                                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'",
                                                                    DatabaseType.Online, out errmsg, true);

                // No stored row gives Success with the message No Data found and no payload.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "No Data found");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                ABDigitalSignatureSetup info = new ABDigitalSignatureSetup();
                AbAttachment attach = new AbAttachment();

                // file_data is returned as the base64 attachment and file_path as its file name.
                // The stored password is decrypted with ABConvert.Decrypt, the counterpart of the
                // Encrypt used on save.
                attach.base64string_attachment = ABConvert.ToString(dr["file_data"]);
                attach.file_name = ABConvert.ToString(dr["file_path"]);

                info.attachments.Add(attach);
                info.password = ABConvert.Decrypt(ABConvert.ToString(dr["file_pass"]));

                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Display_DigitalSignatureSetup" + Environment.NewLine + ex.Message.ToString());
            }


        }

        /// <summary>
        /// Stores a digital-signature certificate for the session's company. The first attachment
        /// is required and must carry base64 content. Further attachments in the list are not
        /// stored.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DigitalSignatureSetup(ABDigitalSignatureSetup info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            if (info.attachments == null || info.attachments.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.attachments");
            }

            if (string.IsNullOrWhiteSpace(info.attachments[0].base64string_attachment))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.attachments[0].base64string_attachment");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetQry = new List<SetDataInfo>();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;

                }

                // The certificate content is bound as a string without a length limit and the file
                // name with a limit of 200. The password is encrypted with ABConvert.Encrypt
                // before it is stored.
                lstSetQry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_DigitalSignatureSetup,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.String, info.attachments[0].base64string_attachment),
                                        new QueryParamML(ParamTypeML.String, info.attachments[0].file_name, 200),
                                        new QueryParamML(ParamTypeML.String, ABConvert.Encrypt(info.password))));


                ret = DataAccess.SetData(apiData, lstSetQry);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    // On success, the .pfx file named after the company id in the digital_sign
                    // directory is deleted; File.Delete does nothing when that file is absent. The
                    // company's cached general setup is then reset.
                    System.IO.File.Delete(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.digital_sign)  + "\\" + apiData.company_id.ToString() + ".pfx");
                    ServerStatic.ResetCompanyGeneralSetup(apiData.company_id);
                }

                return ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "Save_DigitalSignatureSetup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
    }
}
