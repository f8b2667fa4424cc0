/*
 * Saves ledger master rows and answers the lookups that go with ledgers, companies and users. A
 * ledger save runs the shared master validation, checks the ledger group against the company and
 * its parent chain, and builds one parameter list that lines up with a column list. From those it
 * writes an update or an insert, queues it with the other-language names, and runs the whole queue
 * in one SetData call. The TDS helpers read effective-dated section rows from the static database.
 * The user-access helpers either read or queue permission rows, or return SQL fragments that begin
 * with " And " to append to a WHERE clause, with an empty string meaning no restriction.
 * GetDeleteQueryType maps a menu type to its delete statement through a switch, then a search by
 * name, then a fallback by table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Ledger master, the company chain, the user's data access (what lists a user may see) and
    /// the delete statement of each master type.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Ledger

        /// <summary>
        /// Saves a ledger (mst_ledger) after the common master checks: under a ledger group of the
        /// company, optionally a sub ledger of another ledger, with its TDS, budget, attribute and
        /// loan settings and its names in other languages. The row is updated when it exists and
        /// inserted otherwise.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Ledger(APIExtendedData apiData, bool is_new_mode, AbILedgerInformation ledger)
        {
            // A null body is rejected before any default is filled in, so every later step can
            // rely on ledger itself being present.
            if (ledger == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : ledger_information");
            }
            // Empty sub-objects are created here because the parameter list below reads
            // code_config, loan_info and attribute_applicable without null checks.
            if (ledger.code_config == null) ledger.code_config = new ABMasterCodeConfig();
            if (ledger.loan_info == null) ledger.loan_info = new AbILedgerInformation.LoanInfo();
            // The next loop pads the flags to at least five entries, so attribute_applicable[0] to
            // [4] can be read below without going out of range. Extra entries beyond five are kept
            // but never stored.
            if (ledger.attribute_applicable == null) ledger.attribute_applicable = new List<bool>();
            while (ledger.attribute_applicable.Count < 5) ledger.attribute_applicable.Add(false);

            // lstSetData collects every statement of this save, including any that the validation
            // adds, and is executed only once at the end.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
            // code_config and approval_status are passed by ref, so the validation may replace the
            // code and set the approval state. Both values are written into the row below;
            // approval_status stays NotApplicable unless the validation changes it.
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.Ledger, is_new_mode, ledger, ref ledger.code_config, ref approval_status, ledger.id, ledger.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            string error;
            // The group is accepted when it belongs to this company or to any company up its
            // parent chain; the chain is built as a quoted IN list from the general setup's
            // parent_company_id.
            DataSet dsGroup = GetMiscParam(apiData, "select id, main_parent_code from mst_ledger_group where company_id in (" + GetRecursiveParentCompany(apiData, ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id) + ") and id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, ledger.under_ledger_group_id));
            // A query error is reported as it is, and is kept apart from the blank-group message
            // that follows.
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            // No matching row means the group id is empty, unknown, or belongs to a company
            // outside the chain.
            if (ABConvert.IsEmptyDataSet(dsGroup))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Ledger group cannot be left blank");
            }
            // The group's main_parent_code is copied onto the ledger row (the main_parent_code
            // column).
            string main_parent_code = ABConvert.ToString(dsGroup.Tables[0].Rows[0]["main_parent_code"]);

            if (ledger.is_subledger)
            {
                // A sub ledger needs a valid parent GUID that is not its own id.
                if (!AbValidateData.IsValidGUID(ledger.under_ledger_id) || ledger.under_ledger_id == ledger.id)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Parent ledger cannot be left blank for a sub ledger");
                }
            }
            else
            {
                // An ordinary ledger has its parent cleared, so any parent id sent in the body is
                // not saved.
                ledger.under_ledger_id = "";
            }

            // The name check runs after the group and parent checks, so those errors are reported
            // first.
            ret = FABGenericService.IsDuplicateMasterName(apiData, AbMenuMaster.Ledger, ledger.id, ledger.name, 0, "");
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // The existence check decides between the update and the insert statement below. It
            // matches on id alone, while the update also matches on company_id.
            DataSet dsExist = GetMiscParam(apiData, "select id from mst_ledger where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, ledger.id));
            bool exists = !ABConvert.IsEmptyDataSet(dsExist);

            // The order of this list must match columns exactly, because entry n becomes parameter
            // @n. For example, entry 5 (name) is @5 and entry 20 (tds_section_id) is @20. Enum
            // values are stored through GetHashCode, which gives their integer value. Strings
            // carry their column length, and the TDS section is blanked when TDS does not apply.
            List<QueryParamML> values = new List<QueryParamML> {
                new QueryParamML(ParamTypeML.Guid, ledger.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, ledger.name, 100),
                new QueryParamML(ParamTypeML.String, ledger.code_config.code, 50),
                new QueryParamML(ParamTypeML.String, ledger.code_config.code_prefix, 10),
                new QueryParamML(ParamTypeML.Int, ledger.code_config.code_no),
                new QueryParamML(ParamTypeML.Int, AbMenuMaster.Ledger.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, ledger.under_ledger_group_id),
                new QueryParamML(ParamTypeML.Bool, ledger.is_subledger),
                new QueryParamML(ParamTypeML.Guid, ledger.under_ledger_id),
                new QueryParamML(ParamTypeML.String, ledger.classification, 50),
                new QueryParamML(ParamTypeML.String, ledger.bank_acct_no, 50),
                new QueryParamML(ParamTypeML.String, ledger.rtgs_no, 50),
                new QueryParamML(ParamTypeML.Guid, ledger.acc_dep_gl_id),
                new QueryParamML(ParamTypeML.Bool, ledger.inactive),
                new QueryParamML(ParamTypeML.Bool, ledger.tds_applicable),
                new QueryParamML(ParamTypeML.Bool, ledger.check_budget),
                new QueryParamML(ParamTypeML.Guid, ledger.tds_applicable ? ledger.tds_section_id : ""),
                new QueryParamML(ParamTypeML.Bool, ledger.project_attribute_tracking),
                new QueryParamML(ParamTypeML.Bool, ledger.attribute_applicable[0]),
                new QueryParamML(ParamTypeML.Bool, ledger.attribute_applicable[1]),
                new QueryParamML(ParamTypeML.Bool, ledger.attribute_applicable[2]),
                new QueryParamML(ParamTypeML.Bool, ledger.attribute_applicable[3]),
                new QueryParamML(ParamTypeML.Bool, ledger.attribute_applicable[4]),
                new QueryParamML(ParamTypeML.Int, ledger.cash_bank_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, main_parent_code, 20),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                new QueryParamML(ParamTypeML.Bool, ledger.loan_info.is_loan_account),
                new QueryParamML(ParamTypeML.String, ledger.loan_info.address, 500),
                new QueryParamML(ParamTypeML.String, ledger.loan_info.pan, 20),
                new QueryParamML(ParamTypeML.Decimal, ledger.loan_info.roi),
                new QueryParamML(ParamTypeML.Int, ledger.loan_info.calculation.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, ledger.loan_info.compounding_on.GetHashCode()),
                new QueryParamML(ParamTypeML.String, ledger.lanreria_mdb_id, 50) };

            // Adding a column means adding its value at the same position in values; otherwise
            // every later parameter number shifts.
            string columns = "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, master_type, under_ledger_group_id, is_subledger, under_ledger_id, classification, bank_acct_no, rtgs_no, acc_dep_gl_id, inactive, tds_applicable, check_budget, tds_section_id, project_attribute_tracking, attribute1_applicable, attribute2_applicable, attribute3_applicable, attribute4_applicable, attribute5_applicable, cash_bank_type, main_parent_code, approval_status, is_loan_account, loan_address, loan_pan, loan_roi, loan_calculation, loan_compounding_on, lanreria_mdb_id";
            // The names are trimmed because Split leaves the space after each comma.
            string[] names = columns.Split(',').Select(c => c.Trim()).ToArray();
            string statement;
            // In the update, index 0 (id), 2 (enterprise_id) and 3 (company_id) are left out of
            // the set list, so updated_at gets @2, name gets @5, and so on. lanreria_mdb_id is set
            // only when the body carries one. The where clause reuses @1 (id) and @4 (company_id)
            // from the same list.
            if (exists)
            {
                // id, enterprise and company never change; predefined stays as the chart made it; the old program's id stays when
                // the body has none (Display_Ledger doesn't read it back).
                statement = "update mst_ledger set " + string.Join(", ", names.Select((c, i) => new { c, i }).Where(x => (x.i == 1 || x.i > 3)
                    && (x.c != "lanreria_mdb_id" || !string.IsNullOrEmpty(ledger.lanreria_mdb_id))).Select(x => x.c + " = @" + (x.i + 1)))
                    + " where id = @1 and company_id = @4";
            }
            else
            {
                // The insert binds all 36 columns as @1 to @36 and always stores predefined as 0.
                statement = "insert into mst_ledger (" + columns + ", predefined) values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ", 0)";
            }
            // The ledger statement is queued after any statements the validation added.
            lstSetData.Add(MiscSet(DatabaseType.Online, statement, values.ToArray()));

            // The other-language names are queued into the same list, so they are written in the
            // same SetData call as the ledger.
            SaveFLNames(ledger.fl_names, apiData.enterprise_id, apiData.company_id, ledger.id, AbMenuMaster.Ledger, lstSetData);

            // IDValue is set only on success, so callers can read back the saved ledger id.
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = ledger.id;
            return ret;
        }

        /// <summary>
        /// Marks the ledgers that have sub ledgers (is_parent), after a ledger is saved or deleted.
        /// </summary>
        internal static ABServiceRetObject Update_IsParentTag_InLedger(APIExtendedData apiData)
        {
            // Every ledger of the company is recomputed in one statement. is_parent becomes 1 when
            // at least one ledger of the same company names it in under_ledger_id, and 0
            // otherwise, so a ledger whose last sub ledger is removed goes back to 0.
            return DataAccess.SetData(apiData, new List<SetDataInfo> {
                MiscSet(DatabaseType.Online, "update mst_ledger l set l.is_parent = (case when exists (select 1 from (select under_ledger_id from mst_ledger where company_id = @1 and under_ledger_id is not null) c where c.under_ledger_id = l.id) then 1 else 0 end) where l.company_id = @1",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id)) });
        }

        /// <summary>
        /// A ledger takes parties (customers, vendors) when its nature is debtor or creditor, or when
        /// the finance setup uses it as the accounts payable or receivable control ledger.
        /// </summary>
        internal static bool IsParty(APIExtendedData apiData, AbLedgerNature nature, string ledger_id)
        {
            // Debtor and creditor natures answer true without reading the finance setup.
            if (nature == AbLedgerNature.DEBTOR || nature == AbLedgerNature.CREDITOR)
            {
                return true;
            }
            // A missing finance setup makes every other nature a non-party ledger.
            AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
            return finance_setup != null && (finance_setup.IsAccountsPayable(ledger_id) || finance_setup.IsAccountsReceivable(ledger_id));
        }

        /// <summary>
        /// The TDS sections (statutory list kept in the enterprise database) with their rate in
        /// force today.
        /// </summary>
        internal static DataSet GetAllTDSSection(APIExtendedData apiData, bool with_inactive)
        {
            string error;
            // When with_inactive is true, @1 is 1 and every row passes; otherwise only rows whose
            // inactive flag is null or 0 pass. Rows are ordered by name, and no date filter is
            // applied here.
            return GetMiscParam(apiData, "select id, name, description, rate, form_type, nature_of_payment, effective_from, inactive from mst_tds_section where (@1 = 1 or ifnull(inactive, 0) = 0) order by name",
                DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Bool, with_inactive));
        }

        /// <summary>
        /// The rate of a TDS section on a date (the latest rate effective on or before it) and its
        /// name.
        /// </summary>
        internal static AbITDSInfo GetTDSInfo(APIExtendedData apiData, string section_id, string date, out string section_name)
        {
            // On any miss (an invalid id, or no effective row) the caller gets an empty info and
            // an empty section name, not an error.
            AbITDSInfo info = new AbITDSInfo();
            section_name = string.Empty;
            if (!AbValidateData.IsValidGUID(section_id)) return info;
            // The date string is converted with ABConvert.ToDateTime before the effective-date
            // lookup.
            DataRow dr = GetTDSSectionRow(apiData, section_id, ABConvert.ToDateTime(date));
            if (dr == null) return info;
            section_name = ABConvert.ToString(dr["name"]);
            info.section.SetValue(section_id, section_name);
            info.rate = ABConvert.ToDouble(dr["rate"]);
            return info;
        }

        /// <summary>
        /// Returns the one row for the section whose effective_from is empty or not after as_on,
        /// taking the latest such start. For example, with rates starting on days A and B (A before
        /// B) and as_on between them, the row starting on A is returned. When no row qualifies, or
        /// the query fails, it returns null.
        /// </summary>
        private static DataRow GetTDSSectionRow(APIExtendedData apiData, string section_id, DateTime as_on)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select id, name, rate, form_type, nature_of_payment from mst_tds_section where id = @1 and (effective_from is null or effective_from <= @2) order by effective_from desc limit 1",
                DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Guid, section_id), new QueryParamML(ParamTypeML.Date, as_on));
            return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Fills, on every row of the first table, the TDS columns named (form type, nature of
        /// payment, section name, rate) from the section id in section_column; a column named empty
        /// is not filled, a missing one is added.
        /// </summary>
        internal static void UpdateTDSInfo(APIExtendedData apiData, DataSet ds, string section_column, string form_type_column, string nature_of_payment_column, string section_name_column, string rate_column)
        {
            // Nothing is done when the data set has no usable first table or lacks the section
            // column.
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains(section_column)) return;
            DataTable dt = ds.Tables[0];
            // Each pair maps a caller column to a source column of the section row. Pairs whose
            // caller column name is blank are dropped, so those columns are neither added nor
            // filled.
            var targets = new[] { Tuple.Create(form_type_column, "form_type"), Tuple.Create(nature_of_payment_column, "nature_of_payment"), Tuple.Create(section_name_column, "name"), Tuple.Create(rate_column, "rate") }
                .Where(t => !string.IsNullOrWhiteSpace(t.Item1)).ToList();
            foreach (var t in targets)
            {
                // A missing target column is added, typed double for the rate and string for the
                // others. ReadOnly is cleared because columns that come back from a query may be
                // read-only.
                if (!dt.Columns.Contains(t.Item1)) dt.Columns.Add(t.Item1, t.Item2 == "rate" ? typeof(double) : typeof(string));
                dt.Columns[t.Item1].ReadOnly = false;
            }
            // The cache is keyed by section id and also stores null results, so each distinct id
            // is queried once per call, even when it has no effective row.
            Dictionary<string, DataRow> sections = new Dictionary<string, DataRow>();
            foreach (DataRow dr in dt.Rows)
            {
                string id = ABConvert.ToString(dr[section_column]);
                // Rows with an invalid section id, or with no effective section, keep whatever the
                // target columns already held.
                if (!AbValidateData.IsValidGUID(id)) continue;
                // Rates are taken as of the current time, not as of any date on the row.
                if (!sections.ContainsKey(id)) sections[id] = GetTDSSectionRow(apiData, id, DateTime.Now);
                DataRow section = sections[id];
                if (section == null) continue;
                foreach (var t in targets)
                {
                    dr[t.Item1] = t.Item2 == "rate" ? (object)ABConvert.ToDouble(section["rate"]) : ABConvert.ToString(section[t.Item2]);
                }
            }
        }

        #endregion

        #region Company chain

        /// <summary>
        /// The company and its parents up the chain (a child takes its chart, items and groups from
        /// its parents), as a quoted list for an IN clause: 'company', 'parent', 'grandparent'.
        /// </summary>
        internal static string GetRecursiveParentCompany(APIExtendedData apiData, string parent_company_id)
        {
            // The list starts with the current company, and the walk starts from the given parent.
            // For example, company C with parent P, whose parent is G, whose parent is empty,
            // gives 'C', 'P', 'G'.
            List<string> ids = new List<string> { apiData.company_id };
            string next = parent_company_id;
            // The walk stops at an invalid or empty id, at an id already in the list
            // (case-insensitive), or after ten companies. A loop in the chain therefore cannot run
            // forever.
            while (AbValidateData.IsValidGUID(next) && !ids.Contains(next, StringComparer.OrdinalIgnoreCase) && ids.Count < 10)
            {
                ids.Add(next);
                string error;
                DataSet ds = GetMiscParam(apiData, "select parent_company_id from con_setup_general where company_id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, next));
                // A parent with no setup row ends the chain after that parent has been added.
                next = ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.ToString(ds.Tables[0].Rows[0]["parent_company_id"]);
            }
            // Each id goes through ABConvert.ToGuid before it is wrapped in single quotes.
            return string.Join(", ", ids.Select(i => "'" + ABConvert.ToGuid(i) + "'"));
        }

        #endregion

        #region User data access

        /// <summary>
        /// What the user is kept from in this company (con_user_permission_data_skip, one row per
        /// skipped location, territory, brand, ...) and the user's default location and counter
        /// (con_user_permission_others).
        /// </summary>
        internal static ABServiceRetObject Display_UserPermissionDataSkip(APIExtendedData apiData, string user_id)
        {
            // The info is created with an empty skip list and empty defaults. These stay empty
            // when the user has no rows.
            ABUserPermissionDataSkip info = new ABUserPermissionDataSkip();
            info.user_id = user_id;
            string error;
            DataSet ds = GetMiscParam(apiData, "select type, master_id from con_user_permission_data_skip where company_id = @1 and user_id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, user_id));
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            // Only Location and Branch rows are read into skip_location_ids; both go into the same
            // list, and rows of any other type are ignored here.
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbDataAccessRight type = (AbDataAccessRight)ABConvert.ToInt32(dr["type"]);
                    if (type == AbDataAccessRight.Location || type == AbDataAccessRight.Branch)
                        info.skip_location_ids.Add(ABConvert.ToString(dr["master_id"]));
                }
            }
            // The error of this second query is not checked, so a failure here leaves the defaults
            // empty and still returns success.
            ds = GetMiscParam(apiData, "select default_location_id, default_counter_id from con_user_permission_others where company_id = @1 and user_id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, user_id));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                info.default_location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["default_location_id"]);
                info.default_counter_id = ABConvert.ToString(ds.Tables[0].Rows[0]["default_counter_id"]);
            }
            // The result is returned as JSON in the return object, not as a data set.
            return new ABServiceRetObject(APIReturnCode.Success, "", ABConvert.ClassToJson(info));
        }

        /// <summary>
        /// Queues the user's skipped locations (replacing the old ones) and default location and
        /// counter; the cached access of the user is dropped.
        /// </summary>
        internal static ABServiceRetObject Save_UserPermissionDataSkip(APIExtendedData apiData, ABUserPermissionDataSkip info, List<SetDataInfo> lstSetData)
        {
            // Statements are only queued into lstSetData here, and nothing is executed; the caller
            // must run the list.
            if (info == null || !AbValidateData.IsValidGUID(info.user_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : user_id");
            }
            QueryParamML company = new QueryParamML(ParamTypeML.Guid, apiData.company_id);
            // The delete removes both Location and Branch rows, but the inserts below write every
            // kept id as Location. A user saved here therefore ends up with Location rows only.
            lstSetData.Add(MiscSet(DatabaseType.Online, "delete from con_user_permission_data_skip where company_id = @1 and user_id = @2 and type in (@3, @4)",
                company, new QueryParamML(ParamTypeML.Guid, info.user_id), new QueryParamML(ParamTypeML.Int, AbDataAccessRight.Location.GetHashCode()), new QueryParamML(ParamTypeML.Int, AbDataAccessRight.Branch.GetHashCode())));
            // A null list is treated as empty, and invalid GUIDs are dropped. Distinct compares
            // ids exactly, so the same GUID written in different letter case is inserted twice.
            foreach (string location_id in (info.skip_location_ids ?? new List<string>()).Where(AbValidateData.IsValidGUID).Distinct())
            {
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into con_user_permission_data_skip (id, updated_at, enterprise_id, company_id, user_id, type, master_id) values (@1, @2, @3, @4, @5, @6, @7)",
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.user_id), new QueryParamML(ParamTypeML.Int, AbDataAccessRight.Location.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, location_id)));
            }
            // The update and the conditional insert act together as an upsert, and their order
            // matters. When a row exists, the update changes it and the insert's not-exists check
            // skips it. When no row exists, the update touches nothing and the insert creates the
            // row.
            lstSetData.Add(MiscSet(DatabaseType.Online, "update con_user_permission_others set default_location_id = @3, default_counter_id = @4 where company_id = @1 and user_id = @2",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.user_id), new QueryParamML(ParamTypeML.Guid, info.default_location_id), new QueryParamML(ParamTypeML.Guid, info.default_counter_id)));
            lstSetData.Add(MiscSet(DatabaseType.Online, "insert into con_user_permission_others (id, updated_at, enterprise_id, company_id, user_id, default_location_id, default_counter_id) select @1, @2, @3, @4, @5, @6, @7 from dual where not exists (select 1 from con_user_permission_others where company_id = @4 and user_id = @5)",
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.user_id), new QueryParamML(ParamTypeML.Guid, info.default_location_id), new QueryParamML(ParamTypeML.Guid, info.default_counter_id)));
            // The cached access is dropped at queue time, before the caller runs the queued
            // statements.
            ServerStatic.ResetUserDataAccess(apiData.company_id, info.user_id);
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        private static bool SeesAllData(APIExtendedData apiData)
        {
            // A null apiData counts as seeing everything, as do super admins and company
            // administrators.
            return apiData == null || apiData.is_super_admin || FABConfigurationService.IsAdmin(apiData);
        }

        private static string SqlQuoted(string value)
        {
            // The value is wrapped in single quotes with backslashes doubled and single quotes
            // doubled, and null becomes ''. Every filter below builds its SQL from these quoted
            // values.
            return "'" + (value ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// A user who is a sales executive (the executive's phone is the user's) sees only the
        /// parties and documents of that executive; others see all.
        /// </summary>
        internal static string GetSalesmanFilter(APIExtendedData apiData, string column)
        {
            // No phone on the user means no salesman restriction, just as for administrators.
            if (SeesAllData(apiData) || string.IsNullOrWhiteSpace(apiData.user_phone_no)) return string.Empty;
            string error;
            DataSet ds = GetMiscParam(apiData, "select id from mst_sales_executive where company_id = @1 and phone = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, apiData.user_phone_no));
            // A user whose phone matches no executive sees everything. When several executives
            // share the phone, all of their ids go into the IN list.
            if (ABConvert.IsEmptyDataSet(ds)) return string.Empty;
            return " And " + column + " in (" + string.Join(", ", ds.Tables[0].Rows.Cast<DataRow>().Select(r => SqlQuoted(ABConvert.ToString(r["id"])))) + ") ";
        }

        /// <summary>
        /// An employee login (self service) sees only itself; a user who is an employee (the
        /// employee's phone is the user's) sees itself and those reporting to it; others see all.
        /// </summary>
        internal static string GetEmployeeFilter(APIExtendedData apiData, string column)
        {
            // An employee self-service login is checked before the administrator test. It is
            // matched by its own user_id, not by phone.
            if (apiData != null && apiData.master_type == AbMenuMaster.ESS_Employee)
            {
                return " And " + column + " = " + SqlQuoted(apiData.user_id) + " ";
            }
            if (SeesAllData(apiData) || string.IsNullOrWhiteSpace(apiData.user_phone_no)) return string.Empty;
            string error;
            DataSet ds = GetMiscParam(apiData, "select id from mst_employee where company_id = @1 and current_phone = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, apiData.user_phone_no));
            // Only the first employee whose current_phone matches is used. The filter keeps that
            // employee and those whose posting names that employee in reporting_to_id, which is
            // one level down only.
            if (ABConvert.IsEmptyDataSet(ds)) return string.Empty;
            string me = SqlQuoted(ABConvert.ToString(ds.Tables[0].Rows[0]["id"]));
            return " And (" + column + " = " + me + " or " + column + " in (select emp_id from mst_employee_posting where reporting_to_id = " + me + ")) ";
        }

        /// <summary>
        /// Parties of the territories the user is kept from are left out.
        /// </summary>
        internal static string GetPartySkipForTerritoryFilter(APIExtendedData apiData, string party_alias)
        {
            // This filter has no administrator exemption; only a null apiData skips it.
            if (apiData == null) return string.Empty;
            // Parties with no territory always pass; otherwise the party's territory must not
            // appear among the user's Territory skip rows for this company.
            return " And (" + party_alias + ".territory_id is null or " + party_alias + ".territory_id not in (select master_id from con_user_permission_data_skip where company_id = "
                + SqlQuoted(apiData.company_id) + " and type = " + AbDataAccessRight.Territory.GetHashCode() + " and user_id = " + SqlQuoted(apiData.user_id) + ")) ";
        }

        /// <summary>
        /// A user who is not an administrator sees only itself in user lists.
        /// </summary>
        internal static string GetUserFilter(APIExtendedData apiData, string column)
        {
            // For everyone else, the result narrows a user list to the calling user's own id.
            if (SeesAllData(apiData)) return string.Empty;
            return " And " + column + " = " + SqlQuoted(apiData.user_id) + " ";
        }

        #endregion

        #region Delete statements

        /// <summary>
        /// The delete statement of a master or document type (by enterprise, company, id and
        /// type): the SetQuerySubType named Delete_X or DeleteX after any name of the type that has
        /// a statement, or the one shared by a family of types; None when the type cannot be deleted.
        /// </summary>
        internal static DataAccess.SetQuerySubType GetDeleteQueryType(AbMenuMaster master_type)
        {
            // The explicit cases are checked first and win over the name search and table fallback
            // below. Several types share one statement, for example Customer and Vendor both use
            // DeleteParty.
            switch (master_type)
            {
                case AbMenuMaster.Customer:
                case AbMenuMaster.Vendor:
                    return DataAccess.SetQuerySubType.DeleteParty;
                case AbMenuMaster.Ledger:
                    return DataAccess.SetQuerySubType.Delete_Ledger;
                case AbMenuMaster.LedgerGroup:
                    return DataAccess.SetQuerySubType.DeleteLedgerGroup;
                case AbMenuMaster.Item:
                case AbMenuMaster.ServiceItem:
                case AbMenuMaster.FixedAsset:
                    return DataAccess.SetQuerySubType.DeleteItem;
                case AbMenuMaster.Employee:
                    return DataAccess.SetQuerySubType.Delete_EmployeeMaster;
                case AbMenuMaster.Salesman:
                    return DataAccess.SetQuerySubType.Delete_SalesExecutive;
                case AbMenuMaster.UserRoles:
                    return DataAccess.SetQuerySubType.DeleteMstUserRole;
                case AbMenuMaster.Agent:
                    return DataAccess.SetQuerySubType.DeleteAgent;
                case AbMenuMaster.Tender:
                    return DataAccess.SetQuerySubType.DeleteTenderType;
                case AbMenuMaster.Counter:
                    return DataAccess.SetQuerySubType.DeletePOSCounter;
                case AbMenuMaster.Unit:
                    return DataAccess.SetQuerySubType.Delete_ItemUnit;
                case AbMenuMaster.ItemBrand:
                    return DataAccess.SetQuerySubType.DeleteBrand;
                case AbMenuMaster.PaymentTerm:
                    return DataAccess.SetQuerySubType.DeletePaymentTerms;
                case AbMenuMaster.ProgressiveMileStone:
                    return DataAccess.SetQuerySubType.DeleteProgressMilestonePayment;
                case AbMenuMaster.ExpenseHead:
                    return DataAccess.SetQuerySubType.DeleteExpenseHeadMaster;
                case AbMenuMaster.CityDistrict:
                    return DataAccess.SetQuerySubType.DeleteCity;
                case AbMenuMaster.Department:
                    return DataAccess.SetQuerySubType.Delete_EmployeeDepartment;
                case AbMenuMaster.Designation:
                    return DataAccess.SetQuerySubType.Delete_EmployeeDesignation;
                case AbMenuMaster.SalesOrder:
                case AbMenuMaster.PurchaseOrder:
                    return DataAccess.SetQuerySubType.Delete_Order;
                case AbMenuMaster.Delivery:
                    return DataAccess.SetQuerySubType.Delete_Delivery;
                case AbMenuMaster.Currency:
                    return DataAccess.SetQuerySubType.DeleteCommon;
                case AbMenuMaster.ABCRM_TR_Task:
                    return DataAccess.SetQuerySubType.Delete_ABCRM_Task;
                case AbMenuMaster.ABCRM_TR_Appointment:
                    return DataAccess.SetQuerySubType.Delete_ABCRM_Appointment;
                case AbMenuMaster.m_abcrm_lead:
                    return DataAccess.SetQuerySubType.Delete_ABCRM_Lead;
                case AbMenuMaster.ABCRM_ABCRM_TR_CustomerCareTicket:
                    return DataAccess.SetQuerySubType.Delete_ABCRM_CustomerCareTicket;
                case AbMenuMaster.m_abcrm_contact:
                    return DataAccess.SetQuerySubType.DeleteABCRM_Contact;
                case AbMenuMaster.m_abcrm_prospect:
                    return DataAccess.SetQuerySubType.DeleteABCRM_ProspectCustomer;
                case AbMenuMaster.LateInRule:
                case AbMenuMaster.EarlyOutRule:
                    return DataAccess.SetQuerySubType.DeleteEmployeeLateEarlyRule;
                case AbMenuMaster.Attachment:
                    return DataAccess.SetQuerySubType.DeleteGeneralAttachment;
                case AbMenuMaster.Tran_Alpha_ExpenseClaim:
                    return DataAccess.SetQuerySubType.Delete_ExpenseClaim;
                case AbMenuMaster.FormEmployeeLeaveEncashment:
                    return DataAccess.SetQuerySubType.Delete_LeaveEncashment;
                case AbMenuMaster.FormEmployeeLeaveAdjustment:
                    return DataAccess.SetQuerySubType.Delete_LeaveAdjustment;
                case AbMenuMaster.FormEmployeeRemark:
                    return DataAccess.SetQuerySubType.Delete_EmployeeRemark;
                case AbMenuMaster.FormEmployeeEndOfService:
                    return DataAccess.SetQuerySubType.Delete_EndOfService;
                case AbMenuMaster.MenuOpeningBillsOutstandingCustomer:
                case AbMenuMaster.MenuOpeningBillsOutstandingSupplier:
                    return DataAccess.SetQuerySubType.DeleteEtOpeningBillsOutstanding;
            }
            // Every name the type goes by, as the enum spells them.
            foreach (string name in Enum.GetNames(typeof(AbMenuMaster)).Where(n => (AbMenuMaster)Enum.Parse(typeof(AbMenuMaster), n) == master_type))
            {
                // Each name of the type is tried in four spellings, matched case-sensitively. For
                // a name X these are Delete_X, DeleteX, Delete_ followed by X without leading
                // underscores, and DeleteMstX. The first spelling that is a defined subtype other
                // than None, and that has a statement registered in m_ListSetSubQuery, is
                // returned.
                foreach (string candidate in new[] { "Delete_" + name, "Delete" + name, "Delete_" + name.TrimStart('_'), "DeleteMst" + name })
                {
                    DataAccess.SetQuerySubType found;
                    if (Enum.TryParse(candidate, false, out found) && found != DataAccess.SetQuerySubType.None && DataAccess.m_ListSetSubQuery.ContainsKey(found)) return found;
                }
            }
            // Single-line masters (categories, stages, reasons, ...) share one table and statement.
            string table = FABUtilityService.GetTableName(master_type);
            // A type with a mapped table falls to the shared statements. Tables starting with tr_
            // use the transaction delete only when listed among the document header tables; every
            // other table uses the single-line master delete.
            if (!string.IsNullOrWhiteSpace(table))
            {
                // A document table the shared delete does not cover (the HR documents) has no delete: it would answer success and delete nothing.
                if (table.StartsWith("tr_")) return DataAccess.DocumentHeaderTables.Contains(table) ? DataAccess.SetQuerySubType.Delete_TransactionTable : DataAccess.SetQuerySubType.None;
                return DataAccess.SetQuerySubType.DeleteSingleLineMaster;
            }
            // Any other document (a sales invoice saved as SalesInvoice, ...) goes with the delete of every document table by its id.
            return ABConvertBusiness.ToWorkFlowType((int)master_type) == AbMenuWorkFlowType.Transaction ? DataAccess.SetQuerySubType.Delete_TransactionTable : DataAccess.SetQuerySubType.None;
        }

        #endregion
    }
}
