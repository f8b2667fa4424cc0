/*
 * Serves per-enterprise settings, lookup lists and document printing, and every endpoint returns
 * an ABServiceRetObject. Most methods follow one pattern. They check their inputs and create a
 * result preset to Error. They then resolve the caller's context through
 * APIExtendedData.GetExtendedData and return that preset result if the lookup yields null. Readers
 * fetch a DataSet and serialise its first table to JSON, while writers queue SetDataInfo entries
 * and hand the list to DataAccess.SetData in one call. Exceptions are logged through ABLogger and
 * returned as an Error result whose message starts with "API: " and the endpoint name, then a
 * newline and the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;
using System.Net.Http;
using Newtonsoft.Json;
namespace ABServer
{
    public partial class ABUtilityService: IABUtilityService
    {
        /// <summary>
        /// Runs caller-supplied text: anything starting with SELECT is read and its first table
        /// returned as JSON, and anything else is queued as a single ExecuteMisc write.
        /// EnterpriseDB true selects the Static database and false the Online one, on both paths.
        /// </summary>
        public ABServiceRetObject QueryExecute(string query, bool EnterpriseDB)
        {
            // This preset Error result is passed into GetExtendedData, and the same object is what
            // the method returns when that lookup yields null.
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                // Collapses each doubled single quote into one before the text is used, so
                // "O''Brien" becomes "O'Brien" on both the read and write paths.
                query = query.Replace("''", "'");
                string message = string.Empty;
                // Trim and ToUpper make the test ignore leading spaces and case, so " select *
                // ..." is read. Text starting with anything else, including "WITH", takes the
                // write path.
                if (query.Trim().ToUpper().StartsWith("SELECT"))
                {
                    var data_set = FABDataService.GetMisc(enterprise, query, EnterpriseDB ?
                            DatabaseType.Static : DatabaseType.Online, out message,true);
                    // A non-blank message from GetMisc counts as failure even if a data set came
                    // back, and the message is appended after a newline.
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Error in Query: " + Environment.NewLine + message);
                    }
                    // No rows is reported as Error here, unlike GetShortcutKeys, which reports
                    // Success for an empty read.
                    if (ABConvert.IsEmptyDataSet(data_set))
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "No Result for the query");
                    }
                    retobj.JsonDataTable = ABConvert.DataTableToJSon(data_set.Tables[0]);
                    // Clears the preset "Error" text before the result goes to ReturnOK.
                    retobj.Message = "";
                    return AbGeneralFunction.ReturnOK(retobj);
                }
                // Non-SELECT text travels whole as a ReplaceInQuery parameter of one ExecuteMisc
                // entry, and the SetData result is returned directly.
                var _SetData = new List<SetDataInfo>();
				_SetData.Add(new SetDataInfo(EnterpriseDB ?
                        DatabaseType.Static : DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
								new QueryParamML(ParamTypeML.ReplaceInQuery, query)
						}));
                return DataAccess.SetData(enterprise, _SetData);
            }
            catch (Exception e)
            {
                // The logger gets null as its first argument plus the current method, so the log
                // entry names QueryExecute.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: QueryExecute" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Replaces the enterprise's entire shortcut-key set within one SetData call: one delete
        /// keyed by enterprise id, then one insert per list item. An empty list therefore queues
        /// only the delete and leaves the enterprise with no keys.
        /// </summary>
        public ABServiceRetObject SaveShortcutKeys(List<ABShortcutKeyInfo> lstShortcutKey)
        {
            // Only a null list is refused; an empty list is valid and clears all keys.
            if (lstShortcutKey == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstShortcutKey");
            }
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                // The delete entry is added to the list before any insert entry, so the inserts
                // follow it in the batch passed to SetData.
                _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteShortcutKeys, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                    }));
                foreach (var item in lstShortcutKey)
                {
                    // Each row gets a fresh GUID and the current local time. The modifier and keys
                    // are stored as their GetHashCode integers, and the final parameter is always
                    // 0.
                    _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveShortcutKeys, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, item.object_id),
                        new QueryParamML(ParamTypeML.Int, item.modifier.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, item.keys.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, 0)
                    }));
                }
                return DataAccess.SetData(enterprise, _SetData);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveShortcutKeys" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Removes one favourite menu entry, matched on enterprise and company from the resolved
        /// context plus object_id and user_id. Only user_id is checked for null; object_id is used
        /// as given.
        /// </summary>
        public ABServiceRetObject DeleteFavouriteMenu(string user_id, int object_id)
        {
            if (user_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : user_id");
            }
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                // Parameter order here is enterprise, company, object, user, and it must stay
                // aligned with the DeleteFavouriteMenu query it feeds.
                _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteFavouriteMenu, new[] {
								new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, enterprise.company_id),
                                new QueryParamML(ParamTypeML.Int, object_id),
                                new QueryParamML(ParamTypeML.Guid, user_id)
						}));

                return DataAccess.SetData(enterprise, _SetData);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DeleteFavouriteMenu" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Records a default print format for one entry type of the current company. It refuses a
        /// null format_id and the ALL entry type, so only a specific type reaches the write.
        /// </summary>
        public ABServiceRetObject UpdateDefaultPrintFormat(AbMenuMaster entry_type, string format_id)
        {
            if (format_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : format_id");
            }
            if (entry_type == AbMenuMaster.ALL)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : entry_type");
            }
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                // Each call queues a new GUID as the first parameter. The entry type is sent as
                // its GetHashCode integer, alongside the enterprise and company from the context
                // and the format id.
                _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateDefaultPrintFormat, new[] {
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
								new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, enterprise.company_id),
                                new QueryParamML(ParamTypeML.Int, entry_type.GetHashCode()),
                                new QueryParamML(ParamTypeML.Guid, format_id)
						}));

                return DataAccess.SetData(enterprise, _SetData);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateDefaultPrintFormat" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Writes the user's default company to the Static database. The enterprise id sent is the
        /// one from the resolved context, paired with the user_id and company_id arguments.
        /// </summary>
        public ABServiceRetObject UpdateDefaultCompany(string enterprise_id, string user_id, string company_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }

                _SetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.UpdateDefaultCompany, new[] {
								new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, user_id),
                                new QueryParamML(ParamTypeML.Guid, company_id)
						}));

                return DataAccess.SetData(enterprise, _SetData);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateDefaultCompany" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Reads the enterprise's shortcut keys from the Online database. A read message returns
        /// the preset Error result carrying that message. An empty read returns Success with an
        /// empty message and no table, and rows come back as JSON.
        /// </summary>
        public ABServiceRetObject GetShortcutKeys()
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                string message = string.Empty;

                var data_set = DataAccess.GetData(enterprise, DatabaseType.Online, DataAccess.GetQuerySubType.GetShortcutKeys,
                        out message, new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id));
                // Unlike QueryExecute, this reuses the preset Error object and only replaces its
                // message.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    retobj.Message = message;
                    return retobj;
                }
                if (ABConvert.IsEmptyDataSet(data_set))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
                retobj.JsonDataTable = ABConvert.DataTableToJSon(data_set.Tables[0]);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetShortcutKeys" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Lists financial periods derived from a company's book start date and country, returned
        /// as a two-column table. A null enterprise_id or company_id is refused, while an empty
        /// company_id keeps the context's own company.
        /// </summary>
        public ABServiceRetObject GetFinancialPeriodList(string enterprise_id, string company_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : enterprise_id");
            }
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                // When a non-empty company_id differs from the context's company, the context is
                // switched to it, including its offline database name. The setup reads that follow
                // then describe that company: with context company A and company_id B, both setups
                // are read for B.
                if (company_id != "" && enterprise.company_id != company_id)
                {
                    enterprise.company_id = company_id;
                    enterprise.offline_db_name = FABDataService.GetOfflineDBName(company_id);
                }
                // Both setups are read after the switch above, and the order matters: reading them
                // first would return the context's original company.
                var ac_company = ServerStatic.GetCompanyGeneralSetup(enterprise);
                var basic_info = ServerStatic.GetCompanyBasicSetup(enterprise);
                // The book start date is stored as a string and parsed with ToDateTimeFromString;
                // FABUtilityService computes the period boundaries from it and the country in the
                // basic setup's address.
                var period_list = FABUtilityService.GetFinancialPeriodList(ABConvert.ToDateTimeFromString(ac_company.book_start_date), basic_info.address.country);
                // Columns added by name alone are string-typed, so each period's dates are
                // formatted with ToDateTimeString before storing. An empty period list still
                // returns OK with a header-only table.
                var _GetData = new DataTable();
                _GetData.Columns.Add("FromDate");
                _GetData.Columns.Add("ToDate");
                DataRow _DR = null;
                foreach (var item in period_list)
                {
                    _DR = _GetData.NewRow();
                    _DR["FromDate"] = ABConvert.ToDateTimeString(item.FromDate);
                    _DR["ToDate"] = ABConvert.ToDateTimeString(item.ToDate);
                    _GetData.Rows.Add(_DR);
                }
                retobj.JsonDataTable = ABConvert.DataTableToJSon(_GetData);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetFinancialPeriodList" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns every country as JSON. An enterprise context is required, but the country read
        /// itself takes only a false flag and no enterprise.
        /// </summary>
        public ABServiceRetObject GetCompleteCountryList()
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string message = string.Empty;
                var enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null)
                {
                    return retobj;
                }
                var data_set = FABUtilityService.GetAllCountry(false);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    retobj.Message = message;
                    return retobj;
                }
                // An empty country set is still Success, with the message "Data Not Exist" and no
                // table.
                if (ABConvert.IsEmptyDataSet(data_set))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                }
                retobj.JsonDataTable = ABConvert.DataTableToJSon(data_set.Tables[0]);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCompleteCountryList" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// The only reader here that does not resolve an enterprise context before fetching; an
        /// empty currency set returns Success with "Data Not Exist".
        /// </summary>
        public ABServiceRetObject GetCompleteCurrencyList()
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                var data_set = FABUtilityService.GetAllCurrency();
                if (ABConvert.IsEmptyDataSet(data_set))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                }
                retobj.JsonDataTable = ABConvert.DataTableToJSon(data_set.Tables[0]);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCompleteCurrencyList" + Environment.NewLine + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the companies a user can pick within the context's enterprise, read from the
        /// Static database. In one narrow case it appends sample company rows to that list before
        /// serialising.
        /// </summary>
        public ABServiceRetObject GetCompanySelectionList(string enterprise_id, string user_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null) {
                    return retobj;
                }
                string message = string.Empty;
                var data_set = DataAccess.GetData(enterprise, DatabaseType.Static, DataAccess.GetQuerySubType.GetCompanySelectionList,
                        out message, new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, user_id));
                if (!string.IsNullOrWhiteSpace(message))
                {
                    // A read message is returned as a new Error result rather than on the preset
                    // object.
                    return new ABServiceRetObject(APIReturnCode.Error, message);
                }
                if (ABConvert.IsEmptyDataSet(data_set))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                }
                // Sample rows are appended only when all four hold: exactly one company row, the
                // general setup's show_sample_company flag is set, the context api_key equals the
                // fixed key string, and the enterprise_id argument is a valid GUID. If any fails,
                // the single row is returned alone.
                if (data_set.Tables[0].Rows.Count == 1 
                    && ServerStatic.GetCompanyGeneralSetup(enterprise).show_sample_company && enterprise.api_key == "TEST_SERVER_API_KEY_PLACEHOLDER"
                    && AbValidateData.IsValidGUID(enterprise_id))
                {
                    // Reads the business type of the enterprise named by enterprise_id. If that
                    // read yields no row, Rows[0] throws and the catch returns Error.
                    var enterprise_set = FABDataService.GetMisc(null, "Select business_type From ent_enterprise where id = '" + enterprise_id + "'", DatabaseType.Static, out message,true);
                    // The stored business_type is converted to an int, cast to ABBusinessType and
                    // mapped to a sample company id; only a valid GUID from this mapping proceeds.
                    var sample_company_id = ABConvertBusiness.GetSampleCompany((ABBusinessType)ABConvert.ToInt32(enterprise_set.Tables[0].Rows[0]["business_type"]));
                    if (AbValidateData.IsValidGUID(sample_company_id))
                    {
                        // The sample lookup passes a fixed GUID as its first parameter and the
                        // mapped sample company id as its second.
                        var sample_set = DataAccess.GetData(enterprise, DatabaseType.Static, DataAccess.GetQuerySubType.GetSampleCompany,
                              out message, new QueryParamML(ParamTypeML.Guid, "18901e78-f539-4a80-8b2c-36690c99246a"),
                              new QueryParamML(ParamTypeML.Guid, sample_company_id));
                        if (!AbValidateData.IsNotValidDataSet(sample_set))
                        {
                            foreach (DataRow item in sample_set.Tables[0].Rows)
                            {
                                // Each sample row is copied through ItemArray into a new row of
                                // the user's company table, so both tables need a matching column
                                // layout. One own company plus two sample rows gives three rows in
                                // the JSON.
                                DataRow dr = data_set.Tables[0].NewRow();
                                dr.ItemArray = item.ItemArray;
                                data_set.Tables[0].Rows.Add(dr);
                            }
                        }
                    }
                }
                retobj.JsonDataTable = ABConvert.DataTableToJSon(data_set.Tables[0]);
                return AbGeneralFunction.ReturnOK(retobj);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCompanySelectionList" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns help text for one screen in one language as key-value pairs, without an
        /// enterprise lookup or try/catch. A null list from GetHelp means the read failed and
        /// returns Error; an empty list returns Success with "No record found".
        /// </summary>
        public ABServiceRetObject GetHelpContent(string ui_name, string language_key)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (ui_name == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : ui_name");
            }
            if (language_key == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : language_key");
            }
            List<HelpSystemConfiguration> help_text = AbHelpSystemUtility.GetHelp(ui_name, language_key);
            if (help_text == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Error in reading file");
            }
            if (help_text.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "No record found");
            }
            if (help_text != null)
            {
                // Each entry becomes one pair of its control key and help text, in the order
                // GetHelp returned them.
                foreach (var item in help_text)
                {
                    retobj.KeyValue.Add(new ABKeyValue(item.ControlKey, item.HelpText));
                }
            }
            // Success is set directly on the preset object rather than through ReturnOK.
            retobj.ReturnCode = APIReturnCode.Success;
            return retobj;
        }

        // FUNCTIONS: PRINT
        public ABServiceRetObject GetDocumentPrintData(ABPrintMenuMaster vtype, string voucher_id, int print_type, bool with_schema)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The All value is refused. Any other type with a non-null voucher_id is passed on,
            // with print_type and with_schema unchanged, after the context lookup.
            if (vtype == ABPrintMenuMaster.All)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master_type");
            }
            if (voucher_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_id");
            }
            var enterprise = APIExtendedData.GetExtendedData(retobj, false);
            if (enterprise == null) 
            {
                return retobj;
            }
            return FABUtilityService.GetDocumentPrintData(enterprise, vtype, voucher_id, print_type, with_schema);
        }

        /// <summary>
        /// Deletes one print format for the enterprise, matched on vtype and format_id in the
        /// Online database. Only format_id is checked for null.
        /// </summary>
        public ABServiceRetObject DeleteDocumentPrintFormat(int vtype, string format_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            if (format_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : format_id");
            }
            try
            {
                var enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null) 
                {
                    return retobj;
                }
                _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePrintFormat,
                            new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                            new QueryParamML(ParamTypeML.Int, vtype),
                            new QueryParamML(ParamTypeML.Guid, format_id)));
                return DataAccess.SetData(enterprise, _SetData);
            }
            catch (Exception ex) 
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DeleteDocumentPrintFormat" + Environment.NewLine + ex.Message.ToString()); 
            }
        }
        /// <summary>
        /// Saves a print format, choosing the target by its predefined flag: custom formats go to
        /// Online with the enterprise id, predefined ones to Static without it. After a successful
        /// save, every matching .repx file in the rdlc service directory is deleted.
        /// </summary>
        public ABServiceRetObject SavePrintFormat(AbPrintFormat print_format)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var _SetData = new List<SetDataInfo>();
            if (print_format == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : print_format");
            }
            // The two ids are compared as GUIDs rather than as text, and a format naming itself as
            // its next format is refused before any context lookup.
            if (ABConvert.ToGuid(print_format.next_format_id) == ABConvert.ToGuid(print_format.id))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Next format cannot be same as format itself");
            }
            try
            {
                var enterprise = APIExtendedData.GetExtendedData(retobj, false);
                if (enterprise == null) 
                {
                    return retobj;
                }
                // The format body arrives as Base64. Invalid text throws FormatException before
                // anything is queued, and the catch returns an Error result.
                var format_data = Convert.FromBase64String(print_format.format_data);
                if (!print_format.predefined)// Custom Format
                {
                    // The custom branch sends nine parameters including the enterprise id and the
                    // predefined flag. The name carries 45 as an extra argument, as in the
                    // predefined branch.
                    _SetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePrintFormat,
                                new QueryParamML(ParamTypeML.Guid, print_format.id),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise.enterprise_id),
                                new QueryParamML(ParamTypeML.String, print_format.name, 45),
                                new QueryParamML(ParamTypeML.Int, print_format.vtype),
                                new QueryParamML(ParamTypeML.Binary, format_data),
                                new QueryParamML(ParamTypeML.Bool, print_format.predefined),
                                new QueryParamML(ParamTypeML.Int, print_format.print_type),
                                new QueryParamML(ParamTypeML.Guid, print_format.next_format_id)
                        ));
                }
                else // Predefined
                {
                    // The predefined branch has seven parameters: no enterprise id and no
                    // predefined flag.
                    _SetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SavePrintFormatInEnterprise,
                                new QueryParamML(ParamTypeML.Guid, print_format.id),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.String, print_format.name, 45),
                                new QueryParamML(ParamTypeML.Int, print_format.vtype),
                                new QueryParamML(ParamTypeML.Binary, format_data),
                                new QueryParamML(ParamTypeML.Int, print_format.print_type),
                                new QueryParamML(ParamTypeML.Guid, print_format.next_format_id)
                        ));
                }
                // The SetData result replaces the preset one and is what the method returns when
                // no exception follows.
                retobj = DataAccess.SetData(enterprise, _SetData);
                if (retobj.ReturnCode == APIReturnCode.Success)
                {
                    var di = new System.IO.DirectoryInfo(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.rdlc));
                    // The pattern "*id*.repx" matches every file whose name contains the id, so
                    // all variants for that format are removed. A failure while deleting falls to
                    // the catch and returns Error even though the save already succeeded.
                    System.IO.FileInfo[] fiArr = di.GetFiles("*" + print_format.id + "*.repx");
                    if (fiArr != null && fiArr.Length > 0)
                    {
                        foreach (var _File in fiArr)
                        {
                            System.IO.File.Delete(_File.FullName);
                        }
                    }
                }
                return retobj;
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SavePrintFormat" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Checks only format_id for null, then passes vtype, vid and format_id through without an
        /// enterprise lookup.
        /// </summary>
        public ABServiceRetObject GetPrintFormatDetail(int vtype, string vid, string format_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (format_id == null){
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : format_id");
            }
            return FABUtilityService.GetPrintFormatDetail(vtype, vid, format_id);
        }
        /// <summary>
        /// Same check and pass-through as GetPrintFormatDetail, routed to the
        /// GetPrintFormatDetailNew call.
        /// </summary>
        public ABServiceRetObject GetPrintFormatDetailNew(int vtype, string vid, string format_id)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (format_id == null){
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : format_id");
            }
            return FABUtilityService.GetPrintFormatDetailNew(vtype, vid, format_id);
        }
        /// <summary>
        /// Passes an empty string and the sample rdlc directory path with a backslash appended as a
        /// single char.
        /// </summary>
        public ABServiceRetObject GetSampleDocumentPrint(){
            return FABUtilityService.GetSampleDocumentPrint(string.Empty, FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.sample_rdlc) + '\\');
        }
        /// <summary>
        /// A direct pass-through with no input checks and no enterprise lookup.
        /// </summary>
        public ABServiceRetObject GetSampleDocumentPreview(string format_id, string voucher_id, ABPrintMenuMaster vtype)
        {
            return FABUtilityService.GetSampleDocumentPreview(format_id, voucher_id, vtype);
        }

        /// <summary>
        /// Produces printable output for one or more vouchers, after limits on voucher count and
        /// copies. A successful PDF result is also recorded through LogPrint.
        /// </summary>
        public ABServiceRetObject GetDocumentPrint(string voucher_id, string format_id, ABPrintMenuMaster vtype, int copies, AbFileTypes fileType, bool digital_signature_selected)
        {
            var retobj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            var enterprise = APIExtendedData.GetExtendedData(retobj, false);
            if (enterprise == null)
            {
                return retobj;
            }
            // Counts comma-separated entries, so "a,b,c" gives 3 and 101 entries are refused. A
            // trailing comma adds an empty entry: "a,b," counts as 3.
            if (ABConvert.ToString(voucher_id).Split(',').Length > 100)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Please select maximum 100 vouchers at a time");
            }
            // Only values above 5 are refused at this point.
            if (copies > 5)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input copies - value should be b/w 1 to 5");
            }
            // The seventh argument is always false here, and digital_signature_selected goes
            // through ABConvert.ToBool before being passed.
            var ret_obj = FABUtilityService.GetDocumentPrint(enterprise, voucher_id, format_id, vtype, copies, fileType, false, ABConvert.ToBool(digital_signature_selected));
            // Logging happens only when generation succeeded and the file type is Pdf; other file
            // types are returned without a log entry.
            if (ret_obj.ReturnCode == APIReturnCode.Success && fileType == AbFileTypes.Pdf)
            {
                FABUtilityService.LogPrint(enterprise, voucher_id, format_id, vtype);
            }
            return ret_obj;
        }


    }

}
