/*
 * Copies one company's setup, masters, opening balances and transactions into the caller's current
 * company. Before copying it checks admin rights, the source user's login and company mapping, and
 * the source subscription. CopyCompanyData picks which of the Setup, Master, Opening and
 * Transaction steps run, always in that order, and stops at the first step that returns a non-OK
 * result. All steps share one dictionary from source ids to target ids: GenerateID fills it for
 * master rows and records it in log_copy_company, and later steps read and extend it as they
 * rewrite foreign keys. Generic copying builds one INSERT per source row through
 * GetInsertIntoValues.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    /// <summary>
    /// All members are static and keep no state between calls; the id dictionary lives only for one
    /// CopyCompanyData call and is passed down to each step explicitly.
    /// </summary>
    internal static class FABCopyCompany
    {
        /// <summary>
        /// apiData describes the target company, which is the caller's own session. info names the
        /// source company by code and carries a user name and password valid for it. The method
        /// builds a second APIExtendedData for the source, runs the guards below and returns the
        /// first failing ABServiceRetObject, or OK. Any exception is logged and returned as
        /// DataAccessError with its message appended.
        /// </summary>
        internal static ABServiceRetObject CopyCompanyData(ABCopyCompanyInfo info, APIExtendedData apiData)
        {
            // A null info is rejected before Validate is reached, because Validate is called on
            // the instance.
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: info");
            // The result of Validate is kept. When it is OK, it is also what GetExtendedData
            // receives if no apiData was passed.
            ABServiceRetObject retObject = info.Validate();
            if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
            string error_info = "";
            try
            {
                // With no apiData supplied, the session data is rebuilt from the validation
                // result, so the target company is whatever that result carries.
                if (apiData == null) apiData = APIExtendedData.GetExtendedData(retObject);
                // Only an admin of the target may copy; this check runs before any source lookup
                // is made.
                if (!FABConfigurationService.IsAdmin(apiData)) return new ABServiceRetObject(APIReturnCode.UserRightsError, "User has no rights to Copy company Data. Only admin can do that");
                // Copying a company onto itself is refused by comparing the requested source code
                // with the session's company code.
                if (info.company_code == apiData.company_code) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: From and To Company are same");
                // A trial target may receive only the invoice setup; every other mode needs a
                // product type other than Trial.
                if(info.copy_mode != AbCopyCompanyMode.InvoiceSetupOnly && apiData.product_type == ABSubscriptionProductType.Trial) return new ABServiceRetObject(APIReturnCode.InvalidData, "To company is in Trial Period, Cannot copy");
                APIExtendedData apiDataFrom = new APIExtendedData();
                // Reads the source company's id, offline database name, enterprise database name,
                // enterprise id and subscription product type from the Static database by company
                // code. The Query holds two texts of the same statement: the first doubles
                // backslashes as well as single quotes, the second only doubles quotes and wraps
                // the joins in parentheses. The left joins keep the company row even when it has
                // no enterprise or subscription row.
                DataSet ds = FABDataService.GetMisc(null, new Query("Select c.id as company_id, c.offline_db_name, ent_enterprise.db_name, c.enterprise_id, ent_subscription.product_type " 
                  + "  from ent_company c " 
                  + " left outer join ent_enterprise on ent_enterprise.id = c.enterprise_id " 
                  + " left outer join ent_subscription on ent_subscription.company_id = c.id " 
                  + " where c.code = '" + ABConvert.ToString(info.company_code).Replace("\\", "\\\\").Replace("'", "''") + "'", " Select c.id as company_id, c.offline_db_name, ent_enterprise.db_name, c.enterprise_id, ent_subscription.product_type "
                  + "  from ((ent_company c "
                  + " left outer join ent_enterprise on ent_enterprise.id = c.enterprise_id) " 
                  + " left outer join ent_subscription on ent_subscription.company_id = c.id) " 
                  + " where c.code = '" + ABConvert.ToString(info.company_code).Replace("'", "''") + "'"), DatabaseType.Static, out error_info, true);
                // An invalid data set here means the code matched no company, so the code itself
                // is reported as invalid.
                if (AbValidateData.IsNotValidDataSet(ds)) return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: info.company_code");
                // Only the first row is used. A company joined to several subscription rows yields
                // several rows, and the rest are ignored.
                DataRow dr = ds.Tables[0].Rows[0];
                // The source session borrows the caller's api_key and master_type, while company,
                // databases and enterprise come from the looked-up row; user_id is filled after
                // the login check.
                apiDataFrom.api_key = apiData.api_key;
                apiDataFrom.company_id = ABConvert.ToString(dr["company_id"]);
                apiDataFrom.db_name = ABConvert.ToString(dr["db_name"]);
                apiDataFrom.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                apiDataFrom.master_type = apiData.master_type;
                apiDataFrom.offline_db_name = ABConvert.ToString(dr["offline_db_name"]);
                // Both the decrypted password and the password as given are passed to the
                // LoginUserCompanyID query, after the user name; the query decides which one
                // matches.
                string encr_pass = ABConvert.DecryptPassword(info.password);
                ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.LoginUserCompanyID, out error_info, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.user_name)), new QueryParamML(ParamTypeML.String, encr_pass),
                    new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.password))
                });
                // A data access error is checked before emptiness, so a failed query is not
                // reported as a wrong password.
                if (!string.IsNullOrWhiteSpace(error_info)) return new ABServiceRetObject(APIReturnCode.DataAccessError, error_info);
                // An empty login result means the name and password matched no user, reported as
                // InvalidUser.
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.InvalidUser, "Invalid User Name Or Password");
                dr = ds.Tables[0].Rows[0];
                apiDataFrom.user_id = ABConvert.ToString(dr["user_id"]);
                // username keeps the caller-supplied name rather than a value read back from the
                // login row.
                apiDataFrom.username = info.user_name;
                // The source user must have an active mapping to the source company; a null
                // is_active counts as inactive through ifnull(is_active, 0).
                ds = FABDataService.GetMisc(null, "Select id  " 
                  + " from ent_user_company_mapping " 
                  + " where company_id = '" + apiDataFrom.company_id + "' and user_id = '" + apiDataFrom.user_id + "' and ifnull(is_active, 0) = 1 ",
                  DatabaseType.Static, out error_info, true);
                // The code in the message is the source company code as the caller gave it.
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.InvalidUser, "User Not permitted for company: " + info.company_code);

                // In offline mode the subscription end comes from offlineparameters rather than a
                // query, and only that period is compared with the current time.
                if (offlineparameters.offlinemode)
                {
                    if (ABConvert.ToDateTimeFromString(offlineparameters.SubscriptionInformation.to_period) < DateTime.Now)
                    {
                        return new ABServiceRetObject(APIReturnCode.DataAccessError, "Subscription expired for company: " + info.company_code);
                    }
                }
                else
                {
                    // Online, the subscription of the source enterprise and company is fetched,
                    // with both ids passed as Guid parameters.
                    ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.IsSubscriptionExpired, out error_info, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, apiDataFrom.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiDataFrom.company_id)
                    });
                    if (!string.IsNullOrWhiteSpace(error_info)) return new ABServiceRetObject(APIReturnCode.DataAccessError, error_info);
                    // A missing row counts as expired, just like a to_period already in the past.
                    // The message gets " on " and the date in dd/MM/yyyy form only when a row
                    // exists, because the empty case has no date to show.
                    if (ABConvert.IsEmptyDataSet(ds) || ABConvert.ToDateTime(ds.Tables[0].Rows[0]["to_period"]) < DateTime.Now)
                    {
                        return new ABServiceRetObject(APIReturnCode.DataAccessError, "Subscription expired for company: " + info.company_code
                            + (ABConvert.IsEmptyDataSet(ds) ? "" : " on " + ABConvert.ToDateTime(ds.Tables[0].Rows[0]["to_period"]).ToString("dd/MM/yyyy")));
                    }
                }

                // Maps each source row id, as a string, to the id the copy uses in the target.
                // Every step below adds to it, so a key added by one step is seen by every later
                // step.
                Dictionary<string, string> dicMasterIDs = new Dictionary<string, string>();
                // InvoiceSetupOnly skips GenerateID, so only ids created inside
                // CopyCompanyData_Setup are in the dictionary. Guid columns in setup tables that
                // point at other rows are then written as null.
                if (info.copy_mode != AbCopyCompanyMode.InvoiceSetupOnly)
                {
                    retObject = GenerateID(apiData, apiDataFrom, dicMasterIDs);
                    // A failing GenerateID stops the copy before any target company table has been
                    // deleted or written.
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }

                // Each mode runs its steps in a fixed order: Setup, then Master, then Opening,
                // then Transaction. Setup gets SetupOnlyMode true only for InvoiceSetupOnly, which
                // leaves out con_setup_def_ledger. A copy_mode not listed here runs no step and
                // still returns OK.
                switch (info.copy_mode)
                {
                    case AbCopyCompanyMode.InvoiceSetupOnly:
                        retObject = CopyCompanyData_Setup(apiData, apiDataFrom, dicMasterIDs, true);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        break;
                    case AbCopyCompanyMode.InvoiceMasterOnly:
                        retObject = CopyCompanyData_Setup(apiData, apiDataFrom, dicMasterIDs, false);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        // Master runs after Setup, so ids that Setup placed in the dictionary are
                        // already known. Master clears the target's transactions and masters
                        // before inserting.
                        retObject = CopyCompanyData_Master(apiData, apiDataFrom, dicMasterIDs);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        break;
                    case AbCopyCompanyMode.InvoiceMasterAndTransaction:
                        retObject = CopyCompanyData_Setup(apiData, apiDataFrom, dicMasterIDs, false);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        retObject = CopyCompanyData_Master(apiData, apiDataFrom, dicMasterIDs);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        // from_date and to_date bound the copied transactions; a blank from_date
                        // copies every date.
                        retObject = CopyCompanyData_Transaction(apiData, apiDataFrom, dicMasterIDs, info.from_date, info.to_date);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        break;
                    case AbCopyCompanyMode.InvoiceMasterAndOpening:
                        retObject = CopyCompanyData_Setup(apiData, apiDataFrom, dicMasterIDs, false);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        retObject = CopyCompanyData_Master(apiData, apiDataFrom, dicMasterIDs);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        // Opening receives only to_date: balances are summed up to the end of that
                        // day.
                        retObject = CopyCompanyData_Opening(apiData, apiDataFrom, dicMasterIDs, info.to_date);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        break;
                    case AbCopyCompanyMode.InvoiceMasterTransactionAndOpening:
                        retObject = CopyCompanyData_Setup(apiData, apiDataFrom, dicMasterIDs, false);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        retObject = CopyCompanyData_Master(apiData, apiDataFrom, dicMasterIDs);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        // Here Opening runs before Transaction, so the summarized opening rows are
                        // written first. The period's transactions are then inserted with the same
                        // dictionary.
                        retObject = CopyCompanyData_Opening(apiData, apiDataFrom, dicMasterIDs, info.to_date);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        retObject = CopyCompanyData_Transaction(apiData, apiDataFrom, dicMasterIDs, info.from_date, info.to_date);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        break;
                }

                // Reaching this line means every step of the chosen mode returned OK. Errors that
                // the steps only recorded with AddError are not carried into this new object.
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method. Its message is then returned
                // after a fixed prefix and a newline.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.DataAccessError, "API: CopyCompanyData" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Copies enterprise-wide print formats, grid layouts, report views and report view
        /// columns, then replaces the company's rows in a fixed list of configuration tables. The
        /// first four kinds are written through DataAccess.SetData batches, and a failed batch
        /// returns at once. The configuration tables are copied row by row, and failures there are
        /// only recorded with AddError. The method ends with OK whenever no batch failed.
        /// </summary>
        internal static ABServiceRetObject CopyCompanyData_Setup(APIExtendedData apiData, APIExtendedData apiDataFrom, Dictionary<string, string> dicMasterIDs, bool SetupOnlyMode)
        {
            // Starts as DataAccessError. Each SetData batch overwrites it, AddError failures
            // accumulate on it, and it is set to OK before the final return.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.DataAccessError, "Error");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            string error_info = "";

            // Print formats are selected by enterprise only, not by company.
            DataSet dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from ab_print_format where enterprise_id = '" + apiDataFrom.enterprise_id + "'", DatabaseType.Online, out error_info, true);
            if (!AbValidateData.IsNotValidDataSet(dsFrom))
            {
                // The target's existing formats are loaded once, so each source format can be
                // matched by name and vtype.
                DataSet dsTo = FABDataService.GetMisc(apiData, "select * from ab_print_format where enterprise_id = '" + apiData.enterprise_id + "' ", DatabaseType.Online, out error_info, true);
                // The list is cleared at the start of each block so entries from an earlier block
                // are never sent twice.
                lstSetData.Clear();
                // This first pass gives every source format a target id before any parameter is
                // built. That way next_format_id resolves even when a format points to one later
                // in the rows. A source format whose name and vtype already exist in the target
                // reuses that target id, so saving overwrites it instead of adding a duplicate.
                // Example: source A links to B; B gets its id in this pass, and A's link maps to
                // it in the second pass.
                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    string newId = Guid.NewGuid().ToString();
                    if (!AbValidateData.IsNotValidDataSet(dsTo))
                    {
                        DataRow[] drS = dsTo.Tables[0].Select("name = '" + ABConvert.ToString(dr["name"]).Replace("'", "''") + "' and vtype = " + ABConvert.ToInt32(dr["vtype"]));
                        if (drS != null && drS.Length > 0) newId = ABConvert.ToString(drS[0]["id"]);
                    }
                    // Dictionary.Add throws ArgumentException when the key already exists. Such an
                    // exception leaves this method and is caught by CopyCompanyData as a
                    // DataAccessError.
                    dicMasterIDs.Add(ABConvert.ToString(dr["id"]), newId);
                }
                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    // The name and vtype lookup is repeated and yields the same target id that the
                    // first pass stored, so toId equals the mapped value.
                    string toId = dicMasterIDs[ABConvert.ToString(dr["id"])];
                    if (!AbValidateData.IsNotValidDataSet(dsTo))
                    {
                        DataRow[] drS = dsTo.Tables[0].Select("name = '" + ABConvert.ToString(dr["name"]).Replace("'", "''") + "' and vtype = " + ABConvert.ToInt32(dr["vtype"]));
                        if (drS != null && drS.Length > 0) toId = ABConvert.ToString(drS[0]["id"]);
                    }
                    // Each format is saved under the target enterprise with a fresh timestamp.
                    // predefined is passed as a Bool parameter holding an Int value.
                    // next_format_id goes through GetValue, so an unknown or empty link becomes an
                    // empty string.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePrintFormat, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, toId), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 45), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"])),
                        new QueryParamML(ParamTypeML.Binary, dr["format_data"] as byte[]), new QueryParamML(ParamTypeML.Bool, ABConvert.ToInt32(dr["predefined"])),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_type"])),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["next_format_id"])))
                    }));
                }
                // All formats go in one SetData call, and a failure returns before grids or report
                // views are touched.
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Grid configurations are also enterprise-wide. Their rows are grouped by vtype so
            // each vtype is cleared in the target before its rows are written.
            dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from con_grid where enterprise_id = '" + apiDataFrom.enterprise_id + "'", DatabaseType.Online, out error_info, true);
            if (!AbValidateData.IsNotValidDataSet(dsFrom))
            {
                lstSetData.Clear();
                // Collects distinct vtypes in first-seen order by list lookup; for example, rows
                // with vtypes 5, 3, 5 give the list 5, 3.
                List<int> lstVType = new List<int>();
                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    int vtype = ABConvert.ToInt32(dr["vtype"]);
                    if (!lstVType.Contains(vtype)) lstVType.Add(vtype);
                }
                foreach (int vtype in lstVType)
                {
                    // Two deletes run per vtype, one with a final parameter of 0 and one with 1,
                    // so both values are cleared. They sit in the same batch, ahead of that
                    // vtype's saves.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_GridConfig, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, vtype), new QueryParamML(ParamTypeML.Int, 0)
                    }));
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_GridConfig, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, vtype), new QueryParamML(ParamTypeML.Int, 1)
                    }));
                    foreach (DataRow dr in dsFrom.Tables[0].Select("vtype = " + vtype))
                    {
                        // Each grid row gets a new id. config_value is copied as text, and
                        // web_desktop is passed as an Int parameter holding the column's string
                        // form.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_GridConfig, new QueryParamML[]
                        {
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Int, vtype), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["config_value"])),
                            new QueryParamML(ParamTypeML.Int, ABConvert.ToString(dr["web_desktop"]))
                        }));
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Only report views with type 2 are copied. Each gets a new id stored in the
            // dictionary, so the column copy below can rewrite view_id.
            dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from con_report_view where enterprise_id = '" + apiDataFrom.enterprise_id + "' And type = 2", DatabaseType.Online, out error_info, true);
            if (!AbValidateData.IsNotValidDataSet(dsFrom))
            {
                lstSetData.Clear();
                List<int> lstReportType = new List<int>();
                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    // Add throws on a duplicate key, which would end the whole copy through the
                    // outer handler.
                    dicMasterIDs.Add(ABConvert.ToString(dr["id"]), Guid.NewGuid().ToString());
                    if (!lstReportType.Contains(ABConvert.ToInt32(dr["report_type"]))) lstReportType.Add(ABConvert.ToInt32(dr["report_type"]));
                }
                foreach (int reportType in lstReportType)
                {
                    // The target's type-2 columns and views of this report_type are removed by raw
                    // SQL passed in a ReplaceInQuery parameter. Columns are deleted before views,
                    // and both run ahead of the saves in the same batch.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.ReplaceInQuery, " Delete From con_report_view_column where enterprise_id = '" + apiData.enterprise_id + "' and report_type = " + reportType + " and type = 2; "
                            + " Delete From con_report_view where enterprise_id = '" + apiData.enterprise_id + "' and report_type = " + reportType + " and type = 2; ")
                    }));
                    foreach (DataRow dr in dsFrom.Tables[0].Select("report_type = " + reportType))
                    {
                        // The view id comes straight from the dictionary entry added above, so
                        // every row selected here has one.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportView, new QueryParamML[]
                        {
                            new QueryParamML(ParamTypeML.Guid, dicMasterIDs[ABConvert.ToString(dr["id"])]), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 50),
                            new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["title"]), 50), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_company_name"])),
                            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_date_time"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_user_name"])),
                            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_page_no"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["report_type"])),
                            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["is_default"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["type"]))
                        }));
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Column rows are read separately and grouped by report_type in first-seen order. The
            // views for these report types were already replaced above, so columns are only
            // inserted here.
            dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from con_report_view_column where enterprise_id = '" + apiDataFrom.enterprise_id + "' And type = 2", DatabaseType.Online, out error_info, true);
            if (!AbValidateData.IsNotValidDataSet(dsFrom))
            {
                lstSetData.Clear();
                List<int> lstReportType = new List<int>();
                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    if (!lstReportType.Contains(ABConvert.ToInt32(dr["report_type"]))) lstReportType.Add(ABConvert.ToInt32(dr["report_type"]));
                }
                foreach (int reportType in lstReportType)
                {
                    foreach (DataRow dr in dsFrom.Tables[0].Select("report_type = " + reportType))
                    {
                        // An exception while reading a column's values skips that row without
                        // recording an error; the other rows are still saved.
                        try
                        {
                            // view_id is rewritten through GetValue to the new view id, or to an
                            // empty string when the column's view was not copied. type is written
                            // as the constant 2 to match the filter.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportColumn, new QueryParamML[]
                            {
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Int, reportType), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["view_name"]), 50),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 50), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["band_caption"]), 50),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["caption"]), 50), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sequence"])),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["width"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["total_type"])),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["group_index"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["wrap"])),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sort_index"])), new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["view_id"]))),
                                new QueryParamML(ParamTypeML.Int, 2), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["visible"])),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["decimal_digit"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["column_type"])),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["merge"])), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["merge_on"]), 50),
                                new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["specific_column"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["sort_descending"]))
                            }));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // These configuration tables are copied row by row for the target company. In
            // SetupOnlyMode con_setup_def_ledger is left out, so the target's own rows in that
            // table stay untouched.
            List<string> lstTable = new List<string>();
            lstTable.Add("con_custom_report");
            lstTable.Add("con_print_configuration");
            lstTable.Add("con_salary_component");
            lstTable.Add("con_setup_general");
            lstTable.Add("con_setup_finance");
            if (!SetupOnlyMode) lstTable.Add("con_setup_def_ledger");
            lstTable.Add("con_setup_sales");
            lstTable.Add("con_setup_purchase");
            lstTable.Add("con_setup_inventory");
            lstTable.Add("con_setup_custom_fields");
            lstTable.Add("con_setup_billing");
            lstTable.Add("con_setup_depericiation");
            lstTable.Add("con_setup_email_sms_template");
            lstTable.Add("con_setup_hr_att_int");
            lstTable.Add("con_setup_hr_others");
            lstTable.Add("con_setup_hr_overtime");
            lstTable.Add("con_setup_hr_salary");
            lstTable.Add("con_setup_hr_statutory");
            lstTable.Add("con_setup_marketplace");
            lstTable.Add("con_uisetup_approval");
            lstTable.Add("con_uisetup_approval_adv");
            lstTable.Add("con_uisetup_email_sms");
            lstTable.Add("con_uisetup_general");
            lstTable.Add("con_uisetup_numbering");

            foreach (string tableName in lstTable)
            {
                // Source rows are chosen by both enterprise and company.
                dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from " + tableName + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "'",
                    DatabaseType.Online, out error_info, true);
                // A table with no source rows is skipped before the delete, so the target keeps
                // its own rows in that table.
                if (AbValidateData.IsNotValidDataSet(dsFrom)) continue;
                // Target rows are removed by company_id alone, and the result of this delete is
                // not checked before inserting.
                FABDataService.ExecuteMisc(apiData, "Delete from " + tableName + " where company_id = '" + apiData.company_id + "'", DatabaseType.Online, null);

                // The column list is taken from the source DataTable. GetInsertIntoValues walks
                // the same columns in the same order, so values line up with names.
                string intoStartString = "Insert Into " + tableName + "(";
                foreach (DataColumn dc in dsFrom.Tables[0].Columns)
                {
                    intoStartString += dc.ColumnName + ", ";
                }
                // Drops the trailing comma and space left by the loop.
                intoStartString = intoStartString.Remove(intoStartString.Length - 2);
                intoStartString += ") Values (";

                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    string fromId = ABConvert.ToString(dr["id"]);
                    // A row id seen for the first time gets a new target id here.
                    // GetInsertIntoValues then writes a mapped id, and later tables can point at
                    // this row.
                    if (!dicMasterIDs.ContainsKey(fromId)) dicMasterIDs.Add(fromId, Guid.NewGuid().ToString());
                    // Each row gets a new parameter list, because GetInsertIntoValues numbers its
                    // @ placeholders from 1 on every call.
                    List<QueryParamML> lstBinaryData = new List<QueryParamML>();
                    string valueString = GetInsertIntoValues(apiData, tableName, dr, dicMasterIDs, lstBinaryData);
                    // Each row becomes its own INSERT statement, executed separately.
                    string insertString = intoStartString + valueString + ")";
                    ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, insertString, DatabaseType.Online, lstBinaryData);
                    // A failed insert is recorded and the loop moves on to the next row.
                    if (ret.ReturnCode != APIReturnCode.OK) retObject.AddError("CopyCompanyData_Setup", ret.Message);
                }
            }
            // The method reports OK after the table loop whatever AddError collected; only a
            // failed SetData batch earlier makes it return a failure.
            retObject.Message = "";
            retObject.ReturnCode = APIReturnCode.OK;
            return retObject;
        }

        /// <summary>
        /// Replaces all masters of the target company with the source's. It refuses when the target
        /// already holds more than 1000 transaction master rows. Otherwise it deletes the target's
        /// transactions and masters, then copies each master table through CopyMaster in
        /// GetMasterTables order. Per-row insert failures are only recorded with AddError, and the
        /// method returns OK unless the guard stops it.
        /// </summary>
        internal static ABServiceRetObject CopyCompanyData_Master(APIExtendedData apiData, APIExtendedData apiDataFrom, Dictionary<string, string> dicIDs)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.DataAccessError, "Error");
            string error_info = "";
            // The count is taken from the target, filtered by its enterprise and company.
            DataSet ds = FABDataService.GetMisc(apiData, "Select count(*) as trans_count "
                + " from et_transaction_master "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out error_info, true);
            // A count of exactly 1000 still passes and 1001 is refused. An invalid data set skips
            // the guard.
            if (!AbValidateData.IsNotValidDataSet(ds) && ABConvert.ToInt32(ds.Tables[0].Rows[0]["trans_count"]) > 1000)
            {
                return new ABServiceRetObject(APIReturnCode.DataAccessError, "Transaction count more than 1000, cannot overwrite, pls do manually or contact system administrator");
            }
            // Transactions are deleted before masters, each list in reverse order, so rows that
            // refer to masters go before the masters themselves.
            DeleteTransaction(apiData, apiDataFrom);
            DeleteMaster(apiData);
            foreach (string tableName in GetMasterTables())
            {
                string crit = "";
                // For mst_item_mapping_code only rows whose item_id appears in mst_item are
                // copied.
                if (tableName == "mst_item_mapping_code") crit += " and item_id in (select id from mst_item) ";
                // The return value is not used, because CopyMaster records failures on the same
                // retObject it is handed.
                CopyMaster(apiData, apiDataFrom, tableName, crit, dicIDs, retObject);
            }
            retObject.Message = "";
            retObject.ReturnCode = APIReturnCode.OK;
            return retObject;
        }

        /// <summary>
        /// Turns the source's history up to as_on into summarized opening entries in the target. It
        /// covers stock, multi details, batches, barcodes, balances of ledgers whose code starts
        /// with 1 or 2, and bill outstandings. For each kind it reads the source totals, deletes
        /// the target's rows dated up to as_on, then writes the totals dated the day before as_on
        /// in batches of 100. Rows whose item has no mapped target id are skipped. A failed batch
        /// returns at once; the deletes' results are not checked.
        /// </summary>
        internal static ABServiceRetObject CopyCompanyData_Opening(APIExtendedData apiData, APIExtendedData apiDataFrom, Dictionary<string, string> dicMasterIDs, string as_on)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.DataAccessError, "Error");
            // as_on is moved to the end of its day and formatted as yyyy-MM-dd HH:mm:ss for the
            // SQL comparisons, and the opening date is one day earlier. Example: for an as_on on
            // day D, rows up to the last second of D are summed and written dated D minus one.
            as_on = ABConvert.ToDateTime_DayEnd(as_on);
            string as_on_date = ABConvert.ToDateTimeFromString(as_on).ToString("yyyy-MM-dd HH:mm:ss");
            DateTime opening_date = ABConvert.ToDateTimeFromString(as_on).AddDays(-1);
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            string error_info = "";
            // One voucher id per kind of opening entry. It is regenerated before each block, so
            // every row of a block shares it.
            Guid vid;

            // Nets stock up to as_on: receipts (ri_tag 0) add and every other tag subtracts.
            // party_id is kept only for jobber stock and is null otherwise, so non-jobber stock of
            // different parties merges into one group. HAVING drops groups whose net quantity is
            // zero, which keeps the later division by qty away from zero.
            DataSet dsStock = FABDataService.GetMisc(apiDataFrom, "select branch_id, warehouse_id, (case when ifnull(with_jobber, 0) = 1 then party_id else null end) as party_id, item_id, sub_item_id, unit_id, "
                + "attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, ifnull(with_jobber, 0) as with_jobber, project_id, work_order_id, site_id, project_activity_id, "
                + " sum(case when ri_tag = 0 then qty else -qty end) as qty, "
                + " sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as pack_qty, "
                + " sum(case when ri_tag = 0 then gpack_qty else -gpack_qty end) as gpack_qty, "
                + " sum(case when ri_tag = 0 then amount else -amount end) as amount "
                + " from et_stock st "
                + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' "
                + " and vdate <= '" + as_on_date + "' group by branch_id, warehouse_id, (case when ifnull(with_jobber, 0) = 1 then party_id else null end), item_id, sub_item_id, unit_id, "
                + "attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, ifnull(with_jobber, 0), project_id, work_order_id, site_id, project_activity_id "
                + " having sum(case when ri_tag = 0 then qty else -qty end) <> 0 ", DatabaseType.Online, out error_info, true);

            // Multi detail rows are netted per item, sub item and the three values. MRP and
            // sales_price are summed as price times quantity, so dividing by net quantity later
            // gives a weighted price. Example: 2 received at 100 and 3 at 110 give an MRP sum of
            // 530 over qty 5, which is 106. Only rows whose stock row is dated up to as_on count.
            DataSet dsMultiDetail = FABDataService.GetMisc(apiDataFrom, "select md.item_id, md.sub_item_id, md.value_1, md.value_2, md.value_3,  "
                + " sum(case when md.ri_tag = 0 then md.qty else -md.qty end) as qty, "
                + " sum(case when md.ri_tag = 0 then md.pack_qty else -md.pack_qty end) as pack_qty, "
                + " sum(case when md.ri_tag = 0 then md.grand_pack_qty else -md.grand_pack_qty end) as g_pack_qty, "
                + " sum(case when md.ri_tag = 0 then (md.MRP * md.qty) else -(md.MRP * md.qty) end) as MRP, "
                + " sum(case when md.ri_tag = 0 then (md.sales_price * md.qty) else -(md.sales_price * md.qty) end) as sales_price "
                + " from et_stock_multi_detail md "
                + " left outer join et_stock st on st.id = md.stock_id "
                + " where md.enterprise_id = '" + apiDataFrom.enterprise_id + "' and md.company_id = '" + apiDataFrom.company_id + "' "
                + " and st.vdate <= '" + as_on_date + "' group by md.item_id, md.sub_item_id, md.value_1, md.value_2, md.value_3 "
                + " having sum(case when md.ri_tag = 0 then md.qty else -md.qty end) <> 0 ", DatabaseType.Online, out error_info, true);

            // Multi details are deleted before et_stock because they are found through a subquery
            // on et_stock; deleting stock first would leave that subquery empty.
            FABDataService.ExecuteMisc(apiData, "Delete from et_stock_multi_detail "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and stock_id in (select id from et_stock where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vdate <= '" + as_on_date + "') ",
                DatabaseType.Online, null);
            FABDataService.ExecuteMisc(apiData, "Delete from et_stock "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and vdate <= '" + as_on_date + "' ", DatabaseType.Online, null);

            // Holds one stock id per item and sub item pair, shared by the stock, multi detail and
            // batch rows written below so they link to each other. Example: item X with no sub
            // item has the key "X|".
            Dictionary<string, string> dicStockIDs = new Dictionary<string, string>();
            if (!AbValidateData.IsNotValidDataSet(dsStock))
            {
                lstSetData = new List<SetDataInfo>();
                // A single voucher id ties all opening stock rows together.
                vid = Guid.NewGuid();
                foreach (DataRow dr in dsStock.Tables[0].Rows)
                {
                    // GetValue returns an empty string for an unmapped item, and the row is
                    // skipped when that value converts to Guid.Empty.
                    string itemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["item_id"]));
                    if (ABConvert.ToGuid(itemId) == Guid.Empty) continue;
                    string subItemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["sub_item_id"]));
                    string stockKey = itemId + "|" + subItemId;
                    string stockId = string.Empty;
                    if (dicStockIDs.ContainsKey(stockKey))
                    {
                        stockId = dicStockIDs[stockKey];
                    }
                    else
                    {
                        stockId = Guid.NewGuid().ToString();
                        dicStockIDs.Add(stockKey, stockId);
                    }
                    // The sign of qty decides receipt or issue, while quantity, pack quantity and
                    // amount are written as absolute values. Example: net qty -4 and amount -200
                    // give an Issue of 4 at rate 50 with amount 200.
                    double qty = ABConvert.ToDouble(dr["qty"]);
                    double amount = Math.Abs(ABConvert.ToDouble(dr["amount"]));
                    // rate is the absolute amount divided by the absolute qty. qty is nonzero
                    // because the query dropped zero totals. The same rate fills three price
                    // parameters.
                    double rate = amount / Math.Abs(qty);
                    // Every stock row gets a fresh id but shares the voucher id, the voucher
                    // number "Opening/001" and the opening date. Foreign keys such as branch,
                    // warehouse, unit and attributes go through GetValue and become empty strings
                    // when unmapped.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveStock, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["branch_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["warehouse_id"]))),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.OpeningStock.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["party_id"]))),
                        new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.String, "Opening/001"),
                        new QueryParamML(ParamTypeML.Date, opening_date), new QueryParamML(ParamTypeML.Guid, itemId),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["unit_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute1_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute2_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute3_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute4_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute5_id"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(qty)), new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["pack_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, rate), new QueryParamML(ParamTypeML.Decimal, rate), new QueryParamML(ParamTypeML.Decimal, rate),
                        new QueryParamML(ParamTypeML.Int, qty > 0 ? AbReceiptIssue.Receipt.GetHashCode() : AbReceiptIssue.Issue.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, "Opening Stock"), new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, subItemId), new QueryParamML(ParamTypeML.Decimal, amount), new QueryParamML(ParamTypeML.Guid, stockId),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["with_jobber"])), new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.String, ""), new QueryParamML(ParamTypeML.Decimal, 0), new QueryParamML(ParamTypeML.Decimal, 0),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["gpack_qty"]))), new QueryParamML(ParamTypeML.Decimal, 0),
                        new QueryParamML(ParamTypeML.String, "Opening/001"), new QueryParamML(ParamTypeML.Date, opening_date), new QueryParamML(ParamTypeML.Decimal, 0),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["project_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["work_order_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["site_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["project_activity_id"])))
                    }));
                    // Sends a batch every 100 entries and then clears it. For example, 250 rows
                    // are sent as 100, then 100, then the 50 left after the loop.
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        lstSetData.Clear();
                    }
                }
                // Sends whatever did not fill a batch of 100.
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }
            // Balances are refreshed after all stock is written. The method receives whatever
            // lstSetData still holds: the last batch of fewer than 100 entries, or an empty list
            // when there were no rows or the rows filled batches exactly.
            FABStockPosting.UpdateAllStockBalance(apiData, lstSetData);

            if (!AbValidateData.IsNotValidDataSet(dsMultiDetail))
            {
                // A new voucher id and a single detail id serve every multi detail row of this
                // block.
                lstSetData = new List<SetDataInfo>();
                vid = Guid.NewGuid();
                Guid detailId = Guid.NewGuid();
                foreach (DataRow dr in dsMultiDetail.Tables[0].Rows)
                {
                    string itemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["item_id"]));
                    if (ABConvert.ToGuid(itemId) == Guid.Empty) continue;
                    string subItemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["sub_item_id"]));
                    // The key uses mapped ids, so a multi detail row reuses the stock id of the
                    // same item and sub item from the stock block, or creates a new one.
                    string stockKey = itemId + "|" + subItemId;
                    string stockId = string.Empty;
                    if (dicStockIDs.ContainsKey(stockKey))
                    {
                        stockId = dicStockIDs[stockKey];
                    }
                    else
                    {
                        stockId = Guid.NewGuid().ToString();
                        dicStockIDs.Add(stockKey, stockId);
                    }
                    // The signed MRP and sales price sums are divided by this signed net qty to
                    // give per-unit prices, as in the 530 over 5 example above.
                    double qty = ABConvert.ToDouble(dr["qty"]);
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveStockMultiDetail, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.OpeningStock.GetHashCode()), new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, stockId), new QueryParamML(ParamTypeML.Guid, itemId), new QueryParamML(ParamTypeML.Guid, subItemId),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_1"]).Trim(), 180),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_2"]).Trim(), 45),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_3"]).Trim(), 45),
                        new QueryParamML(ParamTypeML.Int, qty > 0 ? AbReceiptIssue.Receipt.GetHashCode() : AbReceiptIssue.Issue.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(qty)), new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["pack_qty"]))),
                        new QueryParamML(ParamTypeML.Guid, detailId), new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["g_pack_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["MRP"]) / qty),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["sales_price"]) / qty)
                    }));
                    // The same 100-entry batching as the stock block.
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        lstSetData.Clear();
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // The inner query A nets batches per branch, warehouse, item, sub item, batch number
            // and MRP. Each group is then joined to one et_batch row with matching keys (limit 1)
            // to take descriptive fields such as dates, rates and markups. The ifnull comparisons
            // let a null warehouse or sub item match another null.
            DataSet ds = FABDataService.GetMisc(apiDataFrom, " select A.*, b.manufacturing_date, b.expiry_date, b.sales_rate, b.barcode, b.manufacturer_name, b.retailer_markup, b.wholesale_markup, "
                + "b.wholesale_rate, b.dealer_markup, b.dealer_rate, b.remark, b.scheme_on, b.scheme_free_qty, b.free_qty, b.free_pack_qty, b.cost_price, b.pur_price, b.free_gpack_qty "
                + " from "
                + " (select branch_id, warehouse_id, item_id, sub_item_id, batch_no, mrp, "
                + " sum(case when ri_tag = 0 then qty else -qty end) as qty, "
                + " sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as pack_qty, "
                + " sum(case when ri_tag = 0 then gpack_qty else -gpack_qty end) as gpack_qty "
                + " from et_batch "
                + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' "
                + " and vdate <= '" + as_on_date + "' group by branch_id, warehouse_id, item_id, sub_item_id, batch_no, mrp "
                + " having sum(case when ri_tag = 0 then qty else -qty end) <> 0 "
                + " ) as A "
                + " left outer join et_batch b on b.id = (select id from et_batch where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' "
                + "and branch_id = A.branch_id and ifnull(warehouse_id, '') = ifnull(A.warehouse_id, '') and item_id = A.item_id and ifnull(sub_item_id, '') = ifnull(A.sub_item_id, '') "
                + "and batch_no = A.batch_no limit 1) ", DatabaseType.Online, out error_info, true);
            // The target's batch rows dated up to as_on are removed after the source totals have
            // been read.
            FABDataService.ExecuteMisc(apiData, "Delete from et_batch "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and vdate <= '" + as_on_date + "' ", DatabaseType.Online, null);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                lstSetData = new List<SetDataInfo>();
                vid = Guid.NewGuid();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string itemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["item_id"]));
                    if (ABConvert.ToGuid(itemId) == Guid.Empty) continue;
                    string subItemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["sub_item_id"]));
                    string stockKey = itemId + "|" + subItemId;
                    string stockId = "";
                    if (dicStockIDs.ContainsKey(stockKey))
                    {
                        stockId = dicStockIDs[stockKey];
                    }
                    else
                    {
                        stockId = Guid.NewGuid().ToString();
                        dicStockIDs.Add(stockKey, stockId);
                    }
                    double qty = ABConvert.ToDouble(dr["qty"]);
                    // Batch rows reuse the stock id for the same item and sub item. Most quantity
                    // and rate fields are written as absolute values, with receipt or issue taken
                    // from the sign of the net qty.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveBatch, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["branch_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["warehouse_id"]))),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.OpeningStock.GetHashCode()), new QueryParamML(ParamTypeML.String, "Opening/001"),
                        new QueryParamML(ParamTypeML.Date, opening_date), new QueryParamML(ParamTypeML.Guid, itemId), new QueryParamML(ParamTypeML.Guid, subItemId),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["batch_no"]), 50),
                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTime(dr["manufacturing_date"])),
                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTime(dr["expiry_date"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["mrp"])), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["sales_rate"])),
                        new QueryParamML(ParamTypeML.Guid, stockId),
                        new QueryParamML(ParamTypeML.Int, qty > 0 ? AbReceiptIssue.Receipt.GetHashCode() : AbReceiptIssue.Issue.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(qty)), new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["pack_qty"]))),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["barcode"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["manufacturer_name"]), 50),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["retailer_markup"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["wholesale_markup"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["wholesale_rate"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["dealer_markup"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["dealer_rate"]))),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["remark"]), 100),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["scheme_on"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["free_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["cost_price"]))),
                        new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["pur_price"]))), new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["free_pack_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["gpack_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["free_gpack_qty"]))),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(ABConvert.ToDouble(dr["scheme_free_qty"])))
                    }));
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        lstSetData.Clear();
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Barcodes are netted through the stock row that shares their detail_id, using that
            // stock row's ri_tag for the sign; stock rows with ri_tag 2 are excluded.
            ds = FABDataService.GetMisc(apiDataFrom, "select b.barcode, b.item_id, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5, b.sales_rate, b.garment_item_type, b.mrp, "
                + "b.wholesale_rate, b.dealer_rate, b.markup_per, b.pur_rate, b.branch_id, b.warehouse_id, b.wholesales_markup_per, b.dealer_markup_per, "
                + " sum(case when st.ri_tag = 0 then b.qty else -b.qty end) as qty, "
                + " sum(case when st.ri_tag = 0 then b.pack_qty else -b.pack_qty end) as pack_qty, "
                + " sum(case when st.ri_tag = 0 then b.gpack_qty else -b.gpack_qty end) as gpack_qty "
                + " from et_barcode b "
                + " left outer join et_stock st on st.detail_id = b.detail_id "
                + " where b.enterprise_id = '" + apiDataFrom.enterprise_id + "' and b.company_id = '" + apiDataFrom.company_id + "' "
                + " and st.ri_tag <> 2 and b.vdate <= '" + as_on_date + "' group by b.barcode, b.item_id, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5, "
                + "b.sales_rate, b.garment_item_type, b.mrp, b.wholesale_rate, b.markup_per, b.pur_rate, b.branch_id, b.warehouse_id, b.wholesales_markup_per, b.dealer_markup_per "
                + " having sum(case when st.ri_tag = 0 then b.qty else -b.qty end) <> 0 ", DatabaseType.Online, out error_info, true);
            FABDataService.ExecuteMisc(apiData, "Delete from et_barcode "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and vdate <= '" + as_on_date + "' ", DatabaseType.Online, null);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                lstSetData = new List<SetDataInfo>();
                vid = Guid.NewGuid();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string itemId = GetValue(dicMasterIDs, ABConvert.ToString(dr["item_id"]));
                    if (ABConvert.ToGuid(itemId) == Guid.Empty) continue;
                    // Unlike the other blocks, barcode quantities and rates are written with their
                    // sign. The voucher id is passed twice, and the menu code is OpeningBarcode.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveBarcode, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["branch_id"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["warehouse_id"]))),
                        new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.OpeningBarcode.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["barcode"]), 45), new QueryParamML(ParamTypeML.Guid, itemId),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attrib_id_1"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attrib_id_2"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attrib_id_3"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attrib_id_4"]))),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attrib_id_5"]))),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["qty"])), new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["garment_item_type"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["sales_rate"])), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["wholesale_rate"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["mrp"])), new QueryParamML(ParamTypeML.DateTime, opening_date),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["markup_per"])), new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["pack_qty"])), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["gpack_qty"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["dealer_rate"])), new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["pur_rate"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["wholesales_markup_per"])),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["dealer_markup_per"]))
                    }));
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        lstSetData.Clear();
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Sums the source's ledger entries up to as_on per ledger, sub ledger, party,
            // currency, contra accounts and dimensions, only for ledgers whose code begins with 1
            // or 2. debit_credit 0 adds, the other value subtracts, and zero nets are dropped.
            ds = FABDataService.GetMisc(apiDataFrom, "select branch_id, gl_id, sl_id, party_id, sub_party_id, currency_code, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, "
                + "contra_glid, contra_sl_id, contra_party_id, contra_sub_party_id, pos_party_id, salesman_id, agent_id, tm.project_id, tm.work_order_id, tm.site_id, tm.project_activity_id, "
                + " sum(case when debit_credit = 0 then amount else -amount end) as amount, "
                + " sum(case when debit_credit = 0 then cur_amount else -cur_amount end) as cur_amount "
                + " from et_transaction_master tm "
                + " left outer join mst_ledger on mst_ledger.id = tm.gl_id "
                + " where tm.enterprise_id = '" + apiDataFrom.enterprise_id + "' and tm.company_id = '" + apiDataFrom.company_id + "' "
                + " and tm.vdate <= '" + as_on_date + "' and (mst_ledger.code like '1%' or mst_ledger.code like '2%') "
                + " group by branch_id, gl_id, sl_id, party_id, sub_party_id, currency_code, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, "
                + "contra_glid, contra_sl_id, contra_party_id, contra_sub_party_id, pos_party_id, salesman_id, agent_id, tm.project_id, tm.work_order_id, tm.site_id, tm.project_activity_id "
                + " having sum(case when debit_credit = 0 then amount else -amount end) <> 0 ", DatabaseType.Online, out error_info, true);
            // The target's entries are deleted only for its own ledgers with such codes, so
            // entries of other ledgers dated up to as_on stay.
            FABDataService.ExecuteMisc(apiData, "Delete from et_transaction_master "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and vdate <= '" + as_on_date + "' "
                + " and gl_id in (select id from mst_ledger where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and (code like '1%' or code like '2%')) ",
                DatabaseType.Online, null);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                lstSetData = new List<SetDataInfo>();
                vid = Guid.NewGuid();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Amount and currency amount are written as absolute values, with direction
                    // chosen below. Example: a net of -500 with a currency net of -10 gives a
                    // Credit of 500, a currency amount of 10 and a rate of 0.02.
                    double amount = ABConvert.ToDouble(dr["amount"]);
                    double curAmount = ABConvert.ToDouble(dr["cur_amount"]);
                    List<QueryParamML> lstParam = new List<QueryParamML>();
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()));
                    lstParam.Add(new QueryParamML(ParamTypeML.DateTime, DateTime.Now));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, apiData.company_id));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["branch_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Int, AbMenuMaster.OpeningBalance.GetHashCode()));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, vid));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, vid));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, "Opening/001"));
                    lstParam.Add(new QueryParamML(ParamTypeML.DateTime, opening_date));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["gl_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["sl_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["party_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["sub_party_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["currency_code"])));
                    lstParam.Add(new QueryParamML(ParamTypeML.Decimal, Math.Abs(amount)));
                    // A positive net, where debit_credit-0 amounts outweigh the rest, is written
                    // as Debit; zero or negative is written as Credit.
                    lstParam.Add(new QueryParamML(ParamTypeML.Int, amount > 0 ? AbDebitCredit.Debit.GetHashCode() : AbDebitCredit.Credit.GetHashCode()));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, "Opening"));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute1_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute2_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute3_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute4_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["attribute5_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, ""));
                    lstParam.Add(new QueryParamML(ParamTypeML.Date, null));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, ""));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, ""));
                    // The rate is the absolute currency amount over the absolute amount; amount
                    // cannot be zero here because HAVING removed zero nets.
                    lstParam.Add(new QueryParamML(ParamTypeML.Decimal, Math.Abs(curAmount) / Math.Abs(amount)));
                    lstParam.Add(new QueryParamML(ParamTypeML.Decimal, Math.Abs(curAmount)));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["contra_glid"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["contra_sl_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["contra_party_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["contra_sub_party_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.String, ""));
                    lstParam.Add(new QueryParamML(ParamTypeML.Date, null));
                    lstParam.Add(new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["pos_party_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Int, 0));
                    lstParam.Add(new QueryParamML(ParamTypeML.Int, 0));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, null));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["salesman_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["agent_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["project_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["work_order_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["site_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["project_activity_id"]))));
                    lstParam.Add(new QueryParamML(ParamTypeML.Decimal, 1));
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTransactionMaster, lstParam.ToArray()));
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        // Replacing the list has the same effect as clearing it, because SetData
                        // has already received the full batch.
                        lstSetData = new List<SetDataInfo>();
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }

            // Bill outstandings are netted per bill, keeping location, party, currency, salesman
            // and due date. The party's master_type, joined from mst_party, decides receivable or
            // payable below.
            ds = FABDataService.GetMisc(apiDataFrom, "select location_id, party_id, bill_id, bill_no, bill_date, cur_code, mst_party.master_type, salesman_id, due_date, "
                + " sum(case when debit_credit = 0 then amount else -amount end) as amount, "
                + " sum(case when debit_credit = 0 then cur_amount else -cur_amount end) as cur_amount "
                + " from et_bill_outstanding os "
                + " left outer join mst_party on mst_party.id = os.party_id "
                + " where os.enterprise_id = '" + apiDataFrom.enterprise_id + "' and os.company_id = '" + apiDataFrom.company_id + "' "
                + " and os.vdate <= '" + as_on_date + "' group by location_id, party_id, bill_id, bill_no, bill_date, cur_code, mst_party.master_type, salesman_id, due_date "
                + " having sum(case when debit_credit = 0 then amount else -amount end) <> 0 ", DatabaseType.Online, out error_info, true);
            // Deletes the target's bill outstandings dated up to as_on; unlike the ledger block,
            // this delete has no further filter.
            FABDataService.ExecuteMisc(apiData, "Delete from et_bill_outstanding "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                + " and vdate <= '" + as_on_date + "' ", DatabaseType.Online, null);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                lstSetData = new List<SetDataInfo>();
                vid = Guid.NewGuid();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The mapped party id is split into party and sub party by
                    // FABDataService.PartySubParty, and those two values are written instead of
                    // the raw id.
                    FABDataService.PartySubParty party = new FABDataService.PartySubParty(apiData, GetValue(dicMasterIDs, ABConvert.ToString(dr["party_id"])));
                    int debitCredit = 0;
                    double amount = ABConvert.ToDouble(dr["amount"]);
                    double curAmount = ABConvert.ToDouble(dr["cur_amount"]);
                    // A negative net flips to credit (1) and both amounts become positive, so the
                    // rate curAmount / amount is unchanged. Example: amount -1200 and currency
                    // amount -1200 give a credit of 1200 at rate 1.
                    if (amount < 0)
                    {
                        debitCredit = 1;
                        amount = -1 * amount;
                        curAmount = -1 * curAmount;
                    }
                    DateTime dueDate = ABConvert.ToDateTime(dr["due_date"]);
                    // A due date equal to ABConvert.DBMinimumDate is replaced by the bill date.
                    if (dueDate == ABConvert.DBMinimumDate) dueDate = ABConvert.ToDateTime(dr["bill_date"]);
                    // Customers get OpeningReceivable. Every other master type gets
                    // OpeningPayable, including a party with no mst_party row.
                    int menuId = ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.Customer.GetHashCode()
                        ? AbMenuMaster.OpeningReceivable.GetHashCode() : AbMenuMaster.OpeningPayable.GetHashCode();
                    // bill_id and salesman_id are converted with ToGuid straight from the source
                    // row rather than through the dictionary.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveBillOutstanding, new QueryParamML[]
                    {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.String, "Opening"),
                        new QueryParamML(ParamTypeML.Date, opening_date), new QueryParamML(ParamTypeML.Int, menuId),
                        new QueryParamML(ParamTypeML.Guid, GetValue(dicMasterIDs, ABConvert.ToString(dr["location_id"]))),
                        new QueryParamML(ParamTypeML.Guid, party.party_id), new QueryParamML(ParamTypeML.Guid, party.sub_party_id),
                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(dr["bill_id"])), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["bill_no"])),
                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTime(dr["bill_date"])), new QueryParamML(ParamTypeML.Int, debitCredit),
                        new QueryParamML(ParamTypeML.Decimal, amount), new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["cur_code"])),
                        new QueryParamML(ParamTypeML.Decimal, curAmount / amount), new QueryParamML(ParamTypeML.Decimal, curAmount),
                        new QueryParamML(ParamTypeML.Decimal, 0), new QueryParamML(ParamTypeML.Int, AbBillOutstandingType.Bill.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, 0), new QueryParamML(ParamTypeML.String, "Opening"),
                        new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()), new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(dr["salesman_id"])), new QueryParamML(ParamTypeML.Date, dueDate)
                    }));
                    if (lstSetData.Count == 100)
                    {
                        retObject = DataAccess.SetData(apiData, lstSetData);
                        if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                        lstSetData = new List<SetDataInfo>();
                    }
                }
                if (lstSetData.Count > 0)
                {
                    retObject = DataAccess.SetData(apiData, lstSetData);
                    if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                }
            }
            retObject.Message = "";
            retObject.ReturnCode = APIReturnCode.OK;
            return retObject;
        }

        /// <summary>
        /// Copies the source's transaction rows that fall between from_date and to_date into the
        /// target, table by table from GetTransactionTable. It deletes nothing itself; when it runs
        /// after CopyCompanyData_Master, the target's transactions were already removed there.
        /// Insert failures are recorded with AddError, and the method returns OK.
        /// </summary>
        internal static ABServiceRetObject CopyCompanyData_Transaction(APIExtendedData apiData, APIExtendedData apiDataFrom, Dictionary<string, string> dicMasterIDs, string from_date, string to_date)
        {
            // Each value is the extra WHERE text for its table: a date range, a parent-id
            // subquery, or nothing.
            Dictionary<string, string> dicTables = GetTransactionTable(apiData, apiDataFrom, from_date, to_date);
            string error_info = "";
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.DataAccessError, "Error");
            // Each key is a table name, and its value is appended after the company filter.
            foreach (string tableName in dicTables.Keys)
            {
                DataSet dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from " + tableName + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' " + dicTables[tableName],
                    DatabaseType.Online, out error_info, true);
                // A table with no matching source rows is skipped.
                if (AbValidateData.IsNotValidDataSet(dsFrom)) continue;

                // As in the setup copy, column names come from the source table and values are
                // built in the same column order.
                string intoStartString = "Insert Into " + tableName + "(";
                foreach (DataColumn dc in dsFrom.Tables[0].Columns)
                {
                    intoStartString += dc.ColumnName + ", ";
                }
                intoStartString = intoStartString.Remove(intoStartString.Length - 2);
                intoStartString += ") Values (";

                foreach (DataRow dr in dsFrom.Tables[0].Rows)
                {
                    string fromId = ABConvert.ToString(dr["id"]);
                    // New row ids are registered before the values are built, so later tables can
                    // resolve references to this row. Parent tables are listed before their detail
                    // tables, so a detail row's vid finds its parent's new id. Any other unmapped
                    // Guid column is written as null.
                    if (!dicMasterIDs.ContainsKey(fromId)) dicMasterIDs.Add(fromId, Guid.NewGuid().ToString());
                    List<QueryParamML> lstBinaryData = new List<QueryParamML>();
                    string valueString = GetInsertIntoValues(apiData, tableName, dr, dicMasterIDs, lstBinaryData);
                    // Each row is its own INSERT, so rows inserted before a failure stay in place.
                    string insertString = intoStartString + valueString + ")";
                    ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, insertString, DatabaseType.Online, lstBinaryData);
                    // A failed insert is recorded and the loop continues with the next row.
                    if (ret.ReturnCode != APIReturnCode.OK) retObject.AddError("CopyCompanyData_Transaction", ret.Message);
                }
            }
            retObject.Message = "";
            retObject.ReturnCode = APIReturnCode.OK;
            return retObject;
        }

        /// <summary>
        /// Fills dicMasterIDs for every row of every master table of the source. Mappings from
        /// earlier copies between the same two companies are first loaded from log_copy_company, so
        /// a repeated copy reuses the same target ids. Unmapped rows of mst_ledger, mst_warehouse
        /// and mst_location are matched to target rows by code; other unmapped ids get new GUIDs.
        /// Only mappings created in this call are written back to the log.
        /// </summary>
        internal static ABServiceRetObject GenerateID(APIExtendedData apiData, APIExtendedData apiDataFrom, Dictionary<string, string> dicMasterIDs)
        {
            string error_info = "";
            List<string> tables = GetMasterTables();            

            // The log lives in the Static database and is keyed by the source and target company
            // ids.
            DataSet ds = FABDataService.GetMisc(null, "select * from log_copy_company where from_company_id = '" + apiDataFrom.company_id + "' and to_company_id = '" + apiData.company_id + "' "
                , DatabaseType.Static, out error_info, true);
            Dictionary<string, string> dicMasterIDs_New = new Dictionary<string, string>();
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string from_data_id = ABConvert.ToString(dr["from_company_data_id"]);
                    // An id already in the dictionary keeps its value; the log entry does not
                    // replace it.
                    if (!dicMasterIDs.ContainsKey(from_data_id)) dicMasterIDs.Add(from_data_id, ABConvert.ToString(dr["to_company_data_id"]));
                }
            }

            foreach (string tableName in tables)
            {
                // Every row of the source table is read, with no date or extra filter.
                DataSet dsoFrom = FABDataService.GetMisc(apiDataFrom, "select * from " + tableName + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' ",
                  DatabaseType.Online, out error_info, true);
                // A table with no rows adds no mappings.
                if (AbValidateData.IsNotValidDataSet(dsoFrom)) continue;
                List<string> additionIDList = new List<string>();
                // Rows of these tables also hold an id in master_id, and mst_item_bundle rows hold
                // one in master_item_id. Those values get mappings too, so references through
                // these columns can be rewritten even when the value never appears as a row id.
                if (tableName == "mst_itemset_template" || tableName == "mst_language_description" || tableName == "mst_partywise_charges" || tableName == "mst_pick_pack"
                    || tableName == "mst_rate" || tableName == "tr_bom")
                {
                    additionIDList.Add("master_id");
                }
                else if (tableName == "mst_item_bundle")
                {
                    additionIDList.Add("master_item_id");
                }
                // For these three tables, an existing target row with the same code keeps its id,
                // and the source row maps onto it. Example: a source ledger with code C maps to
                // the target ledger with code C; if no such ledger exists, it gets a new GUID.
                if (tableName == "mst_ledger" || tableName == "mst_warehouse" || tableName == "mst_location")
                {
                    // Target rows of the same table are read once per table for the code match.
                    DataSet dso = FABDataService.GetMisc(apiData, "select id, code from " + tableName + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                      , DatabaseType.Online, out error_info, true);
                    foreach (DataRow dr in dsoFrom.Tables[0].Rows)
                    {
                        if (!dicMasterIDs.ContainsKey(ABConvert.ToString(dr["id"])))
                        {
                            string toId = Guid.NewGuid().ToString();
                            // Single quotes are doubled for the DataTable.Select filter, and only
                            // the first match is used.
                            DataRow[] drS = dso.Tables[0].Select("code = '" + ABConvert.ToString(dr["code"]).Replace("'", "''") + "'");
                            if (drS != null && drS.Length > 0) toId = ABConvert.ToString(drS[0]["id"]);
                            dicMasterIDs.Add(ABConvert.ToString(dr["id"]), toId);
                            dicMasterIDs_New.Add(ABConvert.ToString(dr["id"]), toId);
                        }
                    }

                }
                else
                {
                    foreach (DataRow dr in dsoFrom.Tables[0].Rows)
                    {
                        if (!dicMasterIDs.ContainsKey(ABConvert.ToString(dr["id"])))
                        {
                            string toId = Guid.NewGuid().ToString();
                            dicMasterIDs.Add(ABConvert.ToString(dr["id"]), toId);
                            dicMasterIDs_New.Add(ABConvert.ToString(dr["id"]), toId);
                        }
                    }
                }
                
                // Values from the extra columns get mappings after the table's row ids, so an id
                // that is both keeps its row mapping.
                if (additionIDList != null && additionIDList.Count > 0)
                {
                    foreach (string id in additionIDList)
                    {
                        foreach (DataRow dr in dsoFrom.Tables[0].Rows)
                        {
                            if (!dicMasterIDs.ContainsKey(ABConvert.ToString(dr[id])))
                            {
                                string toId = Guid.NewGuid().ToString();
                                dicMasterIDs.Add(ABConvert.ToString(dr[id]), toId);
                                dicMasterIDs_New.Add(ABConvert.ToString(dr[id]), toId);
                            }
                        }
                    }
                }
            }

            // Each new mapping is logged with a separate insert whose result is not checked.
            if (dicMasterIDs_New.Count > 0)
            {
                foreach (string keyS in dicMasterIDs_New.Keys)
                {
                    FABDataService.ExecuteMisc(null, "Insert Into log_copy_company(from_company_data_id, to_company_data_id, from_company_id, to_company_id) "                       
                        + " Values ('" + keyS + "', '" + dicMasterIDs_New[keyS] + "', '" + apiDataFrom.company_id + "', '" + apiData.company_id + "') ",
                        DatabaseType.Static, null);
                }
            }
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Deletes every row of the target company from each transaction table, in reverse of
        /// GetTransactionTable's order so detail tables go before their parents. Empty dates mean
        /// no date filter is built. Failed deletes are retried through ExecuteFailedQuery.
        /// </summary>
        private static void DeleteTransaction(APIExtendedData apiData, APIExtendedData apiDataFrom)
        {
            List<string> lstTable = new List<string>(GetTransactionTable(apiData, apiDataFrom, "", "").Keys);
            List<string> lstFailedQuery = new List<string>();
            // Runs from the last table back to the first.
            for (int index = lstTable.Count - 1; index >= 0; index--)
            {
                string tableName = lstTable[index];
                // Only company_id filters this delete; the per-table criteria from
                // GetTransactionTable are not used here.
                string query = "Delete from " + tableName + " where company_id = '" + apiData.company_id + "' ";

                ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, query, DatabaseType.Online, null);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    lstFailedQuery.Add(query);
                }
            }
            ExecuteFailedQuery(apiData, lstFailedQuery);
        }

        /// <summary>
        /// Deletes the target's rows from every master table, filtered by enterprise and company,
        /// in reverse of GetMasterTables' order so tables listed later go first. Failures are
        /// retried.
        /// </summary>
        private static void DeleteMaster(APIExtendedData apiData)
        {
            List<string> lstTable = GetMasterTables();
            List<string> lstFailedQuery = new List<string>();
            for (int index = lstTable.Count - 1; index >=0; index--)
            {
                string tableName = lstTable[index];
                string query = "Delete from " + tableName + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'";
                ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, query, DatabaseType.Online, null);
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    lstFailedQuery.Add(query);
                }
            }
            ExecuteFailedQuery(apiData, lstFailedQuery); 
        }

        /// <summary>
        /// Re-runs failed statements in passes until all succeed or a pass clears none. A statement
        /// that succeeds in one pass can let a dependent one succeed in the next. Example: 5
        /// failures; pass one clears 3 and 2 remain; pass two clears neither, the counts match and
        /// the loop stops.
        /// </summary>
        private static void ExecuteFailedQuery(APIExtendedData apiData, List<string> lstFailedQuery)
        {
            while (lstFailedQuery.Count > 0)
            {
                // The pass works on a copy, so this pass's failures can be collected into the
                // cleared list.
                List<string> lstTemp = new List<string>(lstFailedQuery);
                lstFailedQuery.Clear();
                foreach (string query in lstTemp)
                {
                    // Runs the same text again, with no parameters.
                    ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, query, DatabaseType.Online, null);
                    if (ret.ReturnCode != APIReturnCode.OK)
                    {
                        lstFailedQuery.Add(query);
                    }
                }
                // Stops when nothing is left or when no statement succeeded in this pass, so the
                // loop always ends.
                if (lstFailedQuery.Count == 0 || lstTemp.Count == lstFailedQuery.Count) break;
            }
        }

        /// <summary>
        /// Lists the transaction tables with the extra WHERE text used to select their rows. With a
        /// non-blank from_date, the text limits vdate from the start of from_date's day to the end
        /// of to_date's day; otherwise it is empty. Detail tables are filtered by parent ids from
        /// either company, because the same list serves reading the source and deleting from the
        /// target. The order of the adds places each parent before its details.
        /// </summary>
        private static Dictionary<string, string> GetTransactionTable(APIExtendedData apiData, APIExtendedData apiDataFrom, string from_date, string to_date)
        {
            string crit = "";
            // A blank from_date means no date filter, even when to_date is set.
            if (!string.IsNullOrWhiteSpace(from_date))
            {
                from_date = ABConvert.ToDateTime_DayStart(from_date);
                to_date = ABConvert.ToDateTime_DayEnd(to_date);
                // Example: from_date on day A and to_date on day B give vdate from A 00:00:00 to
                // the last second of B, both as quoted literals.
                crit = " and vdate >= '" + ABConvert.ToDateTimeFromString(from_date).ToString("yyyy-MM-dd HH:mm:ss")
                    + "' and vdate <= '" + ABConvert.ToDateTimeFromString(to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("tr_asset_to_inventory", crit);
            dic.Add("tr_asset_transfer", crit);
            dic.Add("tr_bom_production", crit);
            // The subquery takes ids from tr_bom_production rows of either the target or the
            // source company, under the same date filter.
            dic.Add("tr_bom_production_detail", " and vid in (select id from tr_bom_production where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_cash_bank", crit);
            dic.Add("tr_cash_bank_detail", " and vid in (select id from tr_cash_bank where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_delivery", crit);
            dic.Add("tr_delivery_detail", " and vid in (select id from tr_delivery where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_estimate", crit);
            dic.Add("tr_estimate_detail", " and vid in (select id from tr_estimate where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_expense_claim", crit);
            dic.Add("tr_expense_claim_detail", " and vid in (select id from tr_expense_claim where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_expense_journal", crit);
            dic.Add("tr_expense_journal_detail", " and vid in (select id from tr_expense_journal where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_gst_adjustment", crit);
            dic.Add("tr_gst_adjustment_detail", " and vid in (select id from tr_gst_adjustment where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_gst_itc_reverse", crit);
            dic.Add("tr_inventory_to_asset", crit);
            dic.Add("tr_inventory_to_asset_detail", crit);
            dic.Add("tr_invoice", crit);
            dic.Add("tr_invoice_detail", " and vid in (select id from tr_invoice where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_invoice_gsp_response", " and bill_id in (select id from tr_invoice where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_invoice_main_item", " and vid in (select id from tr_invoice where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_jobcard", crit);
            dic.Add("tr_jobcard_detail", " and vid in (select id from tr_jobcard where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_jobcard_material", crit);
            dic.Add("tr_jobcard_material_detail", " and vid in (select id from tr_jobcard_material where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_jobwork", crit);
            dic.Add("tr_jobwork_detail", " and vid in (select id from tr_jobwork where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_journal", crit);
            dic.Add("tr_journal_detail", " and vid in (select id from tr_journal where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_jwellery_detail", crit);
            dic.Add("tr_jwellery_diamond_detail", " and vid in (select vid from tr_jwellery_detail where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_linkage", crit);
            dic.Add("tr_market_place_payment", crit);
            dic.Add("tr_market_place_payment_detail", " and vid in (select id from tr_market_place_payment where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_material_adjustment", crit);
            dic.Add("tr_material_adjustment_detail", " and vid in (select id from tr_material_adjustment where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            // These detail tables take their vid from log_transaction ids rather than from a
            // specific parent table.
            dic.Add("tr_multi_detail", " and vid in (select id from log_transaction where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_batch", crit);
            dic.Add("tr_optical_detail", " and vid in (select id from log_transaction where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_jobber_consumption_detail", " and vid in (select id from log_transaction where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_dimension_detail", " and vid in (select id from log_transaction where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_order", crit);
            dic.Add("tr_order_detail", " and vid in (select id from tr_order where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_order_payment", " and order_id in (select id from tr_order where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            // Attendance tables are filtered on for_date instead of vdate, by replacing the column
            // name in the text.
            dic.Add("tr_pay_attendence_daily", crit.Replace("vdate", "for_date"));
            // Tables with an empty value are selected by company alone, whatever the date range.
            dic.Add("tr_pay_attendence_monthly", "");
            dic.Add("tr_pay_attendence_process", crit.Replace("vdate", "for_date"));
            dic.Add("tr_pay_employee_remark", crit);
            dic.Add("tr_pay_end_of_service", crit);
            dic.Add("tr_pay_leave_adjustment", crit);
            dic.Add("tr_pay_leave_application", crit);
            dic.Add("tr_pay_leave_application_detail", " and vid in (select id from tr_pay_leave_application where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_pay_leave_application_summary", " and vid in (select id from tr_pay_leave_application where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_pay_leave_encashment", crit);
            dic.Add("tr_pay_process", "");
            dic.Add("tr_payment", crit);
            dic.Add("tr_pdc", crit);
            dic.Add("tr_pdc_detail", " and vid in (select id from tr_pdc where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_pos_alteration_delivery", crit);
            dic.Add("tr_pos_alteration_order", crit);
            dic.Add("tr_pos_payment", crit);
            dic.Add("tr_production_floor_material", crit);
            dic.Add("tr_production_floor_material_detail", " and vid in (select id from tr_production_floor_material where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_requisition", crit);
            dic.Add("tr_requisition_detail", " and vid in (select id from tr_requisition where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_timesheet", crit);
            dic.Add("tr_timesheet_detail", " and vid in (select id from tr_timesheet where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("tr_transfer_journal", crit);
            dic.Add("map_common", "");
            dic.Add("et_advance_payment", crit);
            dic.Add("et_asset_hand_position", crit);
            dic.Add("et_asset_depreciation", " and vid in (select vid from et_asset_hand_position where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_asset_detail", crit);
            dic.Add("et_stock", crit);
            dic.Add("et_barcode", " and vid in (select id from log_transaction where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_batch", crit);
            dic.Add("et_bill_outstanding", crit);
            dic.Add("et_coupon_transaction", crit);
            dic.Add("et_document_attachment", crit);
            dic.Add("et_investment", crit);
            dic.Add("et_leave_transaction", crit);
            dic.Add("et_loyalty_point", crit);
            dic.Add("et_order_cancellation_payment", " and order_id in (select id from tr_order where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_order_cancellation_pickback", " and order_id in (select id from tr_order where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_stock_multi_detail", " and vid in (select vid from et_stock where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_tds", crit);
            dic.Add("et_tender", " and vid in (select id from tr_invoice where company_id in ('" + apiData.company_id + "', '" + apiDataFrom.company_id + "') " + crit + ") ");
            dic.Add("et_transaction_master", crit);
            // log_transaction is added last, so DeleteTransaction deletes it first.
            dic.Add("log_transaction", crit);
            return dic;
        }

        /// <summary>
        /// Looks up a mapped id. It returns an empty string for a null dictionary, a blank key or
        /// an unmapped key, so callers can pass any source column value.
        /// </summary>
        private static string GetValue(Dictionary<string, string> dicMasterIDs, string key)
        {
            // A key holding only whitespace counts as blank.
            if (dicMasterIDs == null || string.IsNullOrWhiteSpace(key) || !dicMasterIDs.ContainsKey(key)) return string.Empty;
            return dicMasterIDs[key];
        }

        /// <summary>
        /// Master tables in the order they are copied; DeleteMaster walks the list backwards.
        /// tr_bom is included with the masters, and GenerateID assigns ids for every table listed.
        /// </summary>
        private static List<string> GetMasterTables()
        {
            return new List<string>() { "mst_agent_broker", "mst_bank", "mst_sales_executive", "mst_brand", "mst_city", "mst_common", "mst_coupon", "mst_currency", "mst_currency_conv_rate", "mst_document_category", "mst_employee", "mst_employee_category", "mst_employee_department", "mst_employee_designation", "mst_employee_experience", "mst_employee_late_early_rule", "mst_employee_leave", "mst_employee_leave_applicable", "mst_employee_posting", "mst_employee_qualification", "mst_employee_salary", "mst_employee_shift", "mst_expense_head", "mst_fixed_asset_attributes", "mst_free_item_template", "mst_gst_classification", "mst_gst_tax", "mst_holidays", "mst_holidays_detail", "mst_investment", "mst_item_unit", "mst_item_group", "mst_item_category", "mst_item", "mst_itemset_template", "mst_item_attributes", "mst_item_bundle", "mst_item_mapping_code", "mst_item_master_attributes", "mst_item_specification_group", "mst_item_specification_mapping", "mst_item_specification_template", "mst_item_specification_type", "mst_item_specification_value", "mst_jobcard_service_item", "mst_jobwork_rate", "mst_language_description", "mst_ledger", "mst_ledger_attributes", "mst_ledger_extention", "mst_ledger_group", "mst_location", "mst_loyalty_card", "mst_mapping_code_master", "mst_metal_rate", "mst_party", "mst_partywise_charges", "mst_party_category", "mst_payment_terms", "mst_pick_pack", "mst_port", "mst_pos_counter", "mst_pos_customer", "mst_pos_promotion", "mst_pos_promotion_item", "mst_pos_promotion_skip_location", "mst_prefix", "mst_price_category", "mst_production_floor", "mst_rate", "mst_rate_slab", "mst_roster_holidays", "mst_similar_item_template", "mst_skill_set", "mst_state", "mst_sub_item", "mst_sub_item_master_attributes", "mst_suggested_item_template", "mst_tax_code", "mst_tender_type", "mst_territory", "mst_timesheet_attributes", "mst_transporter", "mst_warehouse", "mst_work_activity", "mst_work_project", "tr_bom" };
        }

        private static string GetInsertIntoValues(APIExtendedData apiData, string table_name, DataRow dr, Dictionary<string, string> dicIDs, List<QueryParamML> lstBinaryData)
        {
            string valueString = "";
            int bindata_index = 1;
            foreach (DataColumn dc in dr.Table.Columns)
            {
                // Column names are compared in lower case here and in most branches.
                if (dc.ColumnName.ToLower() == "id")
                {
                    // The mapping is looked up by the row's id as a string, the same form used for
                    // keys everywhere.
                    if (dicIDs.ContainsKey(ABConvert.ToString(dr["id"])))
                    {
                        valueString += "'" + dicIDs[ABConvert.ToString(dr["id"])] + "', ";
                    }
                    else
                    {
                        // An id with no mapping gets a new GUID that is not stored in the
                        // dictionary, so no later row can refer to it.
                        valueString += "'" + Guid.NewGuid() + "', ";
                    }
                }
                else if (dc.ColumnName.ToLower() == "enterprise_id")
                    valueString += "'" + apiData.enterprise_id + "', ";
                else if (dc.ColumnName.ToLower() == "company_id")
                    valueString += "'" + apiData.company_id + "', ";
                else if (dr[dc.ColumnName] == null || dr[dc.ColumnName] == DBNull.Value)
                    valueString += "null, ";
                else if (dc.ColumnName.ToLower().StartsWith("user_id") || dc.ColumnName.ToLower() == "default_approver_id" || dc.ColumnName.ToLower() == "location_user_id")
                    valueString += "'" + apiData.user_id + "', ";
                else if (dc.ColumnName.ToLower() == "sync_state")
                    valueString += "null, ";
                else if (dc.ColumnName.ToLower() == "updated_at")
                    valueString += "now(), ";
                else if (dc.ColumnName.ToLower() == "tds_section_id")
                {
                    // The earlier branches run only for non-null values. Columns starting with
                    // user_id, plus default_approver_id and location_user_id, take the target user
                    // id; sync_state becomes null; updated_at becomes now(). tds_section_id is
                    // written as its raw text without mapping, because this branch comes before
                    // the Guid branch.
                    valueString += "'" + ABConvert.ToString(dr[dc.ColumnName]) + "', ";
                }
                else if (table_name == "con_setup_general" && dc.ColumnName == "email_password")
                    valueString += "'', ";
                else if (dc.DataType == typeof(int) || dc.DataType == typeof(sbyte) || dc.DataType == typeof(bool))
                    valueString += ABConvert.ToInt32(dr[dc.ColumnName]) + ", ";
                else if (dc.DataType == typeof(double) || dc.DataType == typeof(float))
                    valueString += ABConvert.ToDouble(dr[dc.ColumnName]) + ", ";
                else if (dc.DataType == typeof(string))
                {
                    // Strings go in as parameters, and the placeholder number advances with the
                    // list, so @n is the n-th entry of lstBinaryData. Before this branch,
                    // email_password in con_setup_general is written as an empty string; that name
                    // is compared with exact case.
                    valueString += "@" + bindata_index + ", ";
                    lstBinaryData.Add(new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr[dc.ColumnName])));
                    bindata_index++;
                }
                else if (dc.DataType == typeof(Guid))
                {
                    // Guid columns are rewritten through the dictionary; default_format_id keeps
                    // its source value when it is unmapped.
                    if (dicIDs.ContainsKey(ABConvert.ToString(dr[dc.ColumnName])))
                        valueString += "'" + dicIDs[ABConvert.ToString(dr[dc.ColumnName])] + "', ";
                    else if (dc.ColumnName.ToLower() == "default_format_id")
                        valueString += "'" + ABConvert.ToString(dr[dc.ColumnName]) + "', ";
                    else
                    {
                        // An unmapped vid in et_transaction_master or et_stock gets a new GUID, so
                        // those rows still have a voucher id; any other unmapped Guid becomes
                        // null.
                        if (dc.ColumnName.ToLower() == "vid" && (table_name == "et_transaction_master" || table_name == "et_stock"))
                        {
                            valueString += "'" + Guid.NewGuid() + "', ";
                        }
                        else
                            valueString += "null, ";
                    }
                }
                else if (dc.DataType == typeof(DateTime))
                    valueString += "'" + ABConvert.ToDateTime(dr[dc.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss") + "', ";
                else if (dc.DataType == typeof(byte[]))
                {
                    // Byte arrays share the numbering with strings. Example: a string, a byte
                    // array and a string give @1, @2 and @3.
                    valueString += "@" + bindata_index + ", ";
                    // The raw column value is passed as is.
                    lstBinaryData.Add(new QueryParamML(ParamTypeML.Binary, dr[dc.ColumnName]));
                    bindata_index++;
                }
                else
                    valueString += "'" + ABConvert.ToString(dr[dc.ColumnName]) + "', ";
            }
            // Drops the trailing comma and space.
            valueString = valueString.Remove(valueString.Length - 2);
            return valueString;
        }

        /// <summary>
        /// Builds a target lookup for one source row by master_type and code, in two texts like the
        /// company lookup: one also doubles backslashes, the other only doubles quotes. The row
        /// must have master_type and code columns, because the DataRow indexer throws for a missing
        /// column.
        /// </summary>
        private static Query GetMasterCodeQuery(APIExtendedData apiData, string table_name, DataRow dr)
        {
            string baseQuery = "select id "
                + " from " + table_name + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and master_type = " + ABConvert.ToInt32(dr["master_type"])
                + " and code = '";
            string code = ABConvert.ToString(dr["code"]);
            return new Query(baseQuery + code.Replace("\\", "\\\\").Replace("'", "''") + "'", baseQuery + code.Replace("'", "''") + "'");
        }

        /// <summary>
        /// Copies one master table from source to target with generic INSERTs. For mst_ledger,
        /// mst_location, mst_warehouse and mst_party, a row whose code and master_type already
        /// exist in the target is skipped. Failures go onto the caller's retObject through
        /// AddError, and that object is then set to OK and returned. An empty source returns a
        /// separate OK object instead.
        /// </summary>
        private static ABServiceRetObject CopyMaster(APIExtendedData apiData, APIExtendedData apiDataFrom, string table_name, string crit, Dictionary<string, string> dicIDs, ABServiceRetObject retObject)
        {
            string error_info = "";
            DataSet dsFrom = FABDataService.GetMisc(apiDataFrom, "select * from " + table_name + " where enterprise_id = '" + apiDataFrom.enterprise_id + "' and company_id = '" + apiDataFrom.company_id + "' " + crit, 
                DatabaseType.Online, out error_info, true);
            // The new OK object leaves the caller's retObject unchanged.
            if (AbValidateData.IsNotValidDataSet(dsFrom)) return new ABServiceRetObject(APIReturnCode.OK, "");

            string intoStartString = "Insert Into " + table_name + "(";
            foreach (DataColumn dc in dsFrom.Tables[0].Columns)
            {
                intoStartString += dc.ColumnName + ", ";
            }
            // Trims the trailing comma and space, as in the other copy loops.
            intoStartString = intoStartString.Remove(intoStartString.Length - 2);
            intoStartString += ") Values (";

            foreach (DataRow dr in dsFrom.Tables[0].Rows)
            {
                // The existence check sends one query per row to the target. It runs after
                // CopyCompanyData_Master has deleted the target's masters.
                if ((table_name == "mst_ledger" || table_name == "mst_location" || table_name == "mst_warehouse" || table_name == "mst_party") && (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData,
                    GetMasterCodeQuery(apiData, table_name, dr), DatabaseType.Online, out error_info, true))))
                {
                    continue;
                }
                List<QueryParamML> lstBinaryData = new List<QueryParamML>();
                // Values follow the column order used for intoStartString, with placeholders
                // numbered afresh for this row.
                string valueString = GetInsertIntoValues(apiData, table_name, dr, dicIDs, lstBinaryData);
                string insertString = intoStartString + valueString + ")";

                // Each row is a separate statement, so rows inserted before a failure stay in
                // place.
                ABServiceRetObject ret = FABDataService.ExecuteMisc(apiData, insertString, DatabaseType.Online, lstBinaryData);
                if (ret.ReturnCode != APIReturnCode.OK) retObject.AddError("CopyMaster", ret.Message);
            }
            retObject.Message = "";
            retObject.ReturnCode = APIReturnCode.OK;
            return retObject;
        }
    }
}
