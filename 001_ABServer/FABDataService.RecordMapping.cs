/*
 * Maps data-class objects to table rows by reflection and back, and builds the saving, loading and
 * display of masters and documents on that mapping. On the write path, RecordToColumns flattens
 * public fields into a dictionary of column name to typed parameter. QueueRecordRow and
 * QueueDetailRows then turn that dictionary into insert, update and delete statements appended to
 * a list of SetDataInfo, keeping only columns the table has and binding blank id texts as NULL.
 * Nothing runs until SetData or SaveTransactionList executes the list. The save methods validate
 * first and write generated ids, codes and voucher numbers back into the object before its columns
 * are read. Reading goes the other way: ColumnsToRecord fills the object from a row, ResolveNames
 * looks up missing names, and the loaders attach names in other languages, common properties,
 * attachments and lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The row of a master or document kept field by field: each public field of the data class is
    /// the column of the same name (an id-value pair is the column name_id, with name_name read
    /// back when the query gives it; a code config is code, code_no and code_prefix; a voucher
    /// number vno, num, prefix and suffix; an address billing_address its fields as billing_x).
    /// Only columns the table has are written, so a table carries what its masters need. The
    /// first list of records of a document is its detail, one row per line in the detail table.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Field and column mapping

        /// <summary>
        /// Item types that DetailField never takes as the detail list, so lists of attachments,
        /// id-value pairs, names in other languages or strings are never read as document lines.
        /// </summary>
        private static readonly Type[] RecordSkipListTypes = { typeof(AbAttachment), typeof(AbIIDValue), typeof(AbIFLName), typeof(string) };

        /// <summary>
        /// The prefix that fields of a nested object take: "address" gives "" so its fields map
        /// straight (city), "billing_address" drops "address" and leaves "billing_", and any other
        /// name such as "contact" gives "contact_". Because the argument already carries the outer
        /// prefix, nesting adds up.
        /// </summary>
        private static string NestedPrefix(string field_name)
        {
            if (field_name == "address") return "";
            if (field_name.EndsWith("_address")) return field_name.Substring(0, field_name.Length - "address".Length);
            return field_name + "_";
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is vdate, or any name ending in _date, or a
        /// name ending in date but not in update: "mfgdate" is a date column, while "last_update"
        /// is not.
        /// </summary>
        private static bool IsDateColumn(string column)
        {
            return column == "vdate" || column.EndsWith("_date") || column.EndsWith("date") && !column.EndsWith("update");
        }

        /// <summary>
        /// The column values of an object, by the mapping above.
        /// </summary>
        internal static void RecordToColumns(object obj, string prefix, Dictionary<string, QueryParamML> columns)
        {
            // A null object adds no columns, so a null nested object leaves its columns out
            // entirely instead of writing blanks.
            if (obj == null) return;
            // Only public instance fields take part; properties are never read, and the mapping
            // relies on field names matching column names.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.GetValue(obj);
                string name = prefix + f.Name;
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    // A null string is written as empty text; the branches below then choose Date,
                    // NULL Guid or Text.
                    string s = (string)value ?? "";
                    DateTime d;
                    // Text in a date column becomes a Date parameter only when it parses under the
                    // invariant culture; text that does not parse falls through and is bound as
                    // plain Text.
                    if (IsDateColumn(name) && s.Length > 0 && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                        columns[name] = new QueryParamML(ParamTypeML.Date, d);
                    else if (string.IsNullOrWhiteSpace(s) && (name == "id" || name.EndsWith("_id") || name.EndsWith("vid")))
                        columns[name] = new QueryParamML(ParamTypeML.Guid, null);
                    else
                        columns[name] = new QueryParamML(ParamTypeML.Text, s);
                }
                else if (t == typeof(bool)) columns[name] = new QueryParamML(ParamTypeML.Bool, value);
                else if (t.IsEnum) columns[name] = new QueryParamML(ParamTypeML.Int, Convert.ToInt32(value));
                else if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)) columns[name] = new QueryParamML(ParamTypeML.Int, value);
                else if (t == typeof(double) || t == typeof(float) || t == typeof(decimal)) columns[name] = new QueryParamML(ParamTypeML.Decimal, value);
                else if (t == typeof(byte[])) columns[name] = new QueryParamML(ParamTypeML.Binary, value);
                else if (t == typeof(AbIIDValue))
                {
                    // An id-value pair writes only name_id, never name_name. A valid GUID or a
                    // blank id binds as Guid, and any other text binds as String, so a non-GUID
                    // code still reaches the column.
                    string id = value == null ? "" : ((AbIIDValue)value).id;
                    columns[name + "_id"] = AbValidateData.IsValidGUID(id) || string.IsNullOrWhiteSpace(id) ? new QueryParamML(ParamTypeML.Guid, id) : new QueryParamML(ParamTypeML.String, id);
                }
                else if (t == typeof(ABMasterCodeConfig))
                {
                    // The code columns use the prefix and not the field name, so a code config
                    // field of any name fills code, code_no and code_prefix. A null field writes
                    // the values of a fresh default instance.
                    ABMasterCodeConfig c = value as ABMasterCodeConfig ?? new ABMasterCodeConfig();
                    columns[prefix + "code"] = new QueryParamML(ParamTypeML.String, c.code);
                    columns[prefix + "code_no"] = new QueryParamML(ParamTypeML.Int, c.code_no);
                    columns[prefix + "code_prefix"] = new QueryParamML(ParamTypeML.String, c.code_prefix);
                }
                else if (t == typeof(AbIVoucherNumbering))
                {
                    // Like the code config, voucher number columns take only the prefix, and a
                    // null field writes default values.
                    AbIVoucherNumbering v = value as AbIVoucherNumbering ?? new AbIVoucherNumbering();
                    columns[prefix + "vno"] = new QueryParamML(ParamTypeML.String, v.vno);
                    columns[prefix + "num"] = new QueryParamML(ParamTypeML.Int, v.num);
                    columns[prefix + "prefix"] = new QueryParamML(ParamTypeML.String, v.prefix);
                    columns[prefix + "suffix"] = new QueryParamML(ParamTypeML.String, v.suffix);
                }
                else if (t == typeof(AbITransactionCommonPorperies))
                {
                    // From the common properties only approval_status and document_status become
                    // columns, as the GetHashCode of their enum values; a null value writes
                    // neither.
                    AbITransactionCommonPorperies c = value as AbITransactionCommonPorperies;
                    if (c == null) continue;
                    columns[prefix + "approval_status"] = new QueryParamML(ParamTypeML.Int, c.approval_status.GetHashCode());
                    columns[prefix + "document_status"] = new QueryParamML(ParamTypeML.Int, c.document_status.GetHashCode());
                }
                else if (typeof(IEnumerable).IsAssignableFrom(t)) continue;
                else if (t.IsClass && value != null) RecordToColumns(value, NestedPrefix(name), columns);
            }
        }

        /// <summary>
        /// Converts a raw cell into a field's type. Types not listed here, short and byte among
        /// them, give null, and ColumnsToRecord then leaves such fields as they are.
        /// </summary>
        private static object ColumnValue(Type t, object raw)
        {
            // A DateTime cell read into a string field goes through ABConvert.ToDateTimeString, so
            // date columns come back as text in that format.
            if (t == typeof(string)) return raw == null || raw == DBNull.Value ? "" : (raw is DateTime ? ABConvert.ToDateTimeString(raw) : ABConvert.ToString(raw));
            if (t == typeof(bool)) return ABConvert.ToBoolean(raw);
            if (t.IsEnum) return Enum.ToObject(t, ABConvert.ToInt32(raw));
            if (t == typeof(int)) return ABConvert.ToInt32(raw);
            if (t == typeof(long)) return ABConvert.ToInt64(raw);
            if (t == typeof(double)) return ABConvert.ToDouble(raw);
            if (t == typeof(float)) return (float)ABConvert.ToDouble(raw);
            if (t == typeof(decimal)) return (decimal)ABConvert.ToDouble(raw);
            if (t == typeof(byte[])) return raw as byte[];
            // A NULL date cell becomes DateTime.MinValue, so a DateTime field is always set when
            // its column exists.
            if (t == typeof(DateTime)) return raw == null || raw == DBNull.Value ? DateTime.MinValue : ABConvert.ToDateTime(raw);
            return null;
        }

        /// <summary>
        /// Fills the fields of an object from a row, by the same mapping.
        /// </summary>
        internal static void ColumnsToRecord(DataRow row, string prefix, object obj)
        {
            // A null row or object fills nothing. Only columns present in the row's table are
            // read, so fields without a matching column keep their initial values.
            if (obj == null || row == null) return;
            DataColumnCollection cols = row.Table.Columns;
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string name = prefix + f.Name;
                Type t = f.FieldType;
                if (t == typeof(AbIIDValue))
                {
                    // The pair is read only when name_id exists. The name is taken from name_name
                    // when the query returns it; otherwise it is left empty for ResolveNames to
                    // fill.
                    if (!cols.Contains(name + "_id")) continue;
                    AbIIDValue v = new AbIIDValue();
                    v.id = ABConvert.ToString(row[name + "_id"]);
                    v.name = cols.Contains(name + "_name") ? ABConvert.ToString(row[name + "_name"]) : "";
                    f.SetValue(obj, v);
                }
                else if (t == typeof(ABMasterCodeConfig))
                {
                    // Presence of the prefixed code column decides whether a code config is built;
                    // DisplayCode fills it from the row.
                    if (!cols.Contains(prefix + "code")) continue;
                    ABMasterCodeConfig c = new ABMasterCodeConfig();
                    DisplayCode(ref c, row);
                    f.SetValue(obj, c);
                }
                else if (t == typeof(AbIVoucherNumbering))
                {
                    // vno must exist for a voucher number to be built; num, prefix and suffix are
                    // each read only if present.
                    if (!cols.Contains(prefix + "vno")) continue;
                    AbIVoucherNumbering v = new AbIVoucherNumbering();
                    v.vno = ABConvert.ToString(row[prefix + "vno"]);
                    if (cols.Contains(prefix + "num")) v.num = ABConvert.ToInt32(row[prefix + "num"]);
                    if (cols.Contains(prefix + "prefix")) v.prefix = ABConvert.ToString(row[prefix + "prefix"]);
                    if (cols.Contains(prefix + "suffix")) v.suffix = ABConvert.ToString(row[prefix + "suffix"]);
                    f.SetValue(obj, v);
                }
                else if (t == typeof(AbITransactionCommonPorperies)) continue;
                else if (cols.Contains(name) && ColumnValue(t, row[name]) is object v && (t.IsValueType || t == typeof(string) || t == typeof(byte[]))) f.SetValue(obj, v);
                else if (t.IsValueType || t == typeof(string) || t == typeof(byte[]) || typeof(IEnumerable).IsAssignableFrom(t)) continue;
                else if (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    // An existing nested object is reused, otherwise one is created. It is
                    // assigned even when none of its columns exist, so nested class fields with a
                    // parameterless constructor come back non-null.
                    object nested = f.GetValue(obj) ?? Activator.CreateInstance(t);
                    ColumnsToRecord(row, NestedPrefix(name), nested);
                    f.SetValue(obj, nested);
                }
            }
        }

        /// <summary>
        /// The voucher number kept on a document row (vno, num, prefix, suffix).
        /// </summary>
        internal static void DisplayVoucherNumber(AbIVoucherNumbering voucher_number, DataRow row)
        {
            // Reads unprefixed columns, each only when present, and leaves the rest of the voucher
            // number untouched, so a caller can fill it from a row that carries only vno.
            if (voucher_number == null || row == null) return;
            DataColumnCollection cols = row.Table.Columns;
            if (cols.Contains("vno")) voucher_number.vno = ABConvert.ToString(row["vno"]);
            if (cols.Contains("num")) voucher_number.num = ABConvert.ToInt32(row["num"]);
            if (cols.Contains("prefix")) voucher_number.prefix = ABConvert.ToString(row["prefix"]);
            if (cols.Contains("suffix")) voucher_number.suffix = ABConvert.ToString(row["suffix"]);
        }

        /// <summary>
        /// The list field that holds the lines of a document (the first list of records), if any.
        /// </summary>
        private static FieldInfo DetailField(Type t)
        {
            // Returns the first public List<T> field, in the order reflection returns the fields,
            // whose item is a class with a parameterless constructor and not a skipped type. Save
            // and load both call this, so they agree on which list is the detail.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
                Type item = f.FieldType.GetGenericArguments()[0];
                if (item.IsClass && !RecordSkipListTypes.Contains(item) && item.GetConstructor(Type.EmptyTypes) != null) return f;
            }
            return null;
        }

        private static object FieldValue(object obj, string name)
        {
            // Null when the object is null or has no public instance field of that name, so
            // callers can probe fields a data class may lack.
            FieldInfo f = obj == null ? null : obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            return f == null ? null : f.GetValue(obj);
        }

        private static string FieldText(object obj, string name)
        {
            object v = FieldValue(obj, name);
            // For an id-value pair the id is the text, so FieldText(document, "party") yields the
            // party's id rather than its name.
            if (v is AbIIDValue) return ((AbIIDValue)v).id;
            return v == null ? "" : ABConvert.ToString(v);
        }

        /// <summary>
        /// An empty text bound for an id column of the table (char(36), such as state or city of an
        /// address) goes in as NULL, as RecordToColumns does for the columns named as ids.
        /// </summary>
        private static void EmptyIdsAsNull(APIExtendedData apiData, string table, Dictionary<string, QueryParamML> columns)
        {
            // Cached per database and table, so the schema query runs once per pair for the life
            // of the cache.
            string key = "IdColumns|" + (apiData == null ? "" : apiData.db_name) + "|" + table;
            if (!ServerStatic.dicData.TryGetValue(key, out string id_columns))
            {
                string error;
                // Lists the char(36) columns of the table in the current schema; these hold ids
                // even when their names do not end in _id.
                DataSet ds = GetMiscParam(apiData, "select column_name from information_schema.columns where table_schema = database() and table_name = @1 and column_type = 'char(36)'",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.String, table));
                // On a failed query the values are left unchanged and nothing is cached, so the
                // next call retries.
                if (!string.IsNullOrWhiteSpace(error)) return;
                // Names are lower-cased and wrapped in pipes so Contains matches whole names only:
                // for state_id and city the text is "|state_id|city|", which "|city|" matches but
                // "|cit|" does not. An empty result gives "||".
                id_columns = "|" + (ABConvert.IsEmptyDataSet(ds) ? "" : string.Join("|", ds.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r[0]).ToLower()))) + "|";
                // TryAdd keeps whichever list reached the cache first when two calls build it at
                // once.
                ServerStatic.dicData.TryAdd(key, id_columns);
            }
            // The keys are copied to a list because assigning to the dictionary while enumerating
            // its Keys would throw.
            foreach (string c in columns.Keys.ToList())
            {
                QueryParamML p = columns[c];
                // Only blank Text or String values change; a Guid parameter or a non-blank text
                // stays as given.
                if ((p.m_ParamType == ParamTypeML.Text || p.m_ParamType == ParamTypeML.String) && string.IsNullOrWhiteSpace(ABConvert.ToString(p.m_ParamValue))
                    && id_columns.Contains("|" + c.ToLower() + "|"))
                    columns[c] = new QueryParamML(ParamTypeML.Guid, null);
            }
        }

        #endregion

        #region Writing a row

        /// <summary>
        /// Queues the row of a record (update when the id is in the table, insert otherwise) with
        /// the standard columns (updated_at, enterprise, company) and those given in extra.
        /// </summary>
        internal static void QueueRecordRow(APIExtendedData apiData, string table, object record, string id, Dictionary<string, QueryParamML> extra, List<SetDataInfo> lstSetData)
        {
            // The order sets precedence: record fields first, then extra overrides them, then id,
            // updated_at, enterprise_id and company_id override both.
            Dictionary<string, QueryParamML> columns = new Dictionary<string, QueryParamML>();
            RecordToColumns(record, "", columns);
            if (extra != null) foreach (var kv in extra) columns[kv.Key] = kv.Value;
            columns["id"] = new QueryParamML(ParamTypeML.Guid, id);
            columns["updated_at"] = new QueryParamML(ParamTypeML.DateTime, DateTime.Now);
            columns["enterprise_id"] = new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id);
            columns["company_id"] = new QueryParamML(ParamTypeML.Guid, apiData.company_id);

            // Column names are fixed here, before the NULL step; EmptyIdsAsNull only replaces
            // values, not keys, so the names and values stay aligned.
            List<string> names = columns.Keys.Where(c => HasColumn(apiData, table, c)).ToList();
            // This must run before values are taken on the next line; otherwise the blank id texts
            // would be bound instead of NULL.
            EmptyIdsAsNull(apiData, table, columns);
            List<QueryParamML> values = names.Select(c => columns[c]).ToList();
            string error;
            // The existence check uses only the id, with no company filter. When no row is found,
            // an insert is queued.
            DataSet dsExist = GetMiscParam(apiData, "select id from " + table + " where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, id));
            string statement;
            if (!ABConvert.IsEmptyDataSet(dsExist))
            {
                // Parameter numbers follow positions in names, and values holds every name, so id,
                // enterprise_id and company_id stay bound but are left out of SET. With names
                // [name, id, updated_at, enterprise_id, company_id] this gives "set name = @1,
                // updated_at = @3 where id = @2".
                statement = "update " + table + " set " + string.Join(", ", names.Select((c, i) => new { c, i }).Where(x => x.c != "id" && x.c != "enterprise_id" && x.c != "company_id").Select(x => x.c + " = @" + (x.i + 1)))
                    + " where id = @" + (names.IndexOf("id") + 1);
            }
            else
            {
                // The insert binds @1..@n in the order of names, matching values.
                statement = "insert into " + table + " (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ")";
            }
            // The statement is only queued; it runs when the caller executes the list.
            lstSetData.Add(MiscSet(DatabaseType.Online, statement, values.ToArray()));
        }

        /// <summary>
        /// Replaces the lines of a document in its detail table: one row per line, in order
        /// (sr_no), tied to the document by vid.
        /// </summary>
        internal static void QueueDetailRows(APIExtendedData apiData, string detail_table, string vid, IList lines, Dictionary<string, QueryParamML> extra, List<SetDataInfo> lstSetData)
        {
            // All lines of the document in this company are deleted first, and the inserts follow
            // in the same list, so saving replaces the lines rather than merging them.
            lstSetData.Add(MiscSet(DatabaseType.Online, "delete from " + detail_table + " where company_id = @1 and vid = @2",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            // With no lines, only the delete is queued, so the document ends up with none.
            if (lines == null) return;
            int sr_no = 0;
            foreach (object line in lines)
            {
                // Null lines are skipped without taking a number, so sr_no stays consecutive from
                // 1: for [a, null, b], a gets 1 and b gets 2.
                if (line == null) continue;
                sr_no++;
                Dictionary<string, QueryParamML> columns = new Dictionary<string, QueryParamML>();
                RecordToColumns(line, "", columns);
                if (extra != null) foreach (var kv in extra) columns[kv.Key] = kv.Value;
                string line_id = FieldText(line, "id");
                // A line without a valid GUID id gets a new one, written back to a string id field
                // so the caller's object carries the id that was stored.
                if (!AbValidateData.IsValidGUID(line_id))
                {
                    line_id = Guid.NewGuid().ToString();
                    FieldInfo fid = line.GetType().GetField("id");
                    if (fid != null && fid.FieldType == typeof(string)) fid.SetValue(line, line_id);
                }
                // Fixed columns override both the line's fields and extra, so a line can never
                // move to another document, order or company.
                columns["id"] = new QueryParamML(ParamTypeML.Guid, line_id);
                columns["vid"] = new QueryParamML(ParamTypeML.Guid, vid);
                columns["sr_no"] = new QueryParamML(ParamTypeML.Int, sr_no);
                columns["updated_at"] = new QueryParamML(ParamTypeML.DateTime, DateTime.Now);
                columns["enterprise_id"] = new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id);
                columns["company_id"] = new QueryParamML(ParamTypeML.Guid, apiData.company_id);
                // Filtering, NULL binding and parameter numbering follow the same steps and order
                // as QueueRecordRow.
                List<string> names = columns.Keys.Where(c => HasColumn(apiData, detail_table, c)).ToList();
                EmptyIdsAsNull(apiData, detail_table, columns);
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into " + detail_table + " (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ")",
                    names.Select(c => columns[c]).ToArray()));
            }
        }

        #endregion

        #region Masters

        /// <summary>
        /// Saves a master kept in one row: the common master checks, a name unique within the
        /// type, the row and the names in other languages, in one transaction. The result carries
        /// the id.
        /// </summary>
        internal static ABServiceRetObject SaveMasterRecord(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, object master, string table, Dictionary<string, QueryParamML> extra = null, List<SetDataInfo> lstSetData = null, bool commit = true)
        {
            // A null master fails before anything is queued.
            if (master == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : " + master_type);
            }
            // A caller may pass its own list to batch this save with other statements; otherwise a
            // new list is used.
            lstSetData = lstSetData ?? new List<SetDataInfo>();
            FieldInfo fCode = master.GetType().GetField("code_config");
            // Without a code_config field, or with a null one, validation still gets a fresh
            // instance to fill.
            ABMasterCodeConfig code_config = fCode == null ? new ABMasterCodeConfig() : (fCode.GetValue(master) as ABMasterCodeConfig ?? new ABMasterCodeConfig());
            FieldInfo fId = master.GetType().GetField("id");
            string id = FieldText(master, "id");
            // A new id is made only in new mode. In edit mode an invalid id is passed on as it is,
            // for validation to judge.
            if (!AbValidateData.IsValidGUID(id) && is_new_mode && fId != null && fId.FieldType == typeof(string))
            {
                id = Guid.NewGuid().ToString();
                fId.SetValue(master, id);
            }
            string name = FieldText(master, "name");
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
            // Validation may change code_config and approval_status through ref, and may add
            // statements to the list; its failure returns before the duplicate check or any row is
            // queued.
            ABServiceRetObject ret = DataValidationMaster(apiData, master_type, is_new_mode, master, ref code_config, ref approval_status, id, name,
                FieldValue(master, "attachments") as List<AbAttachment>, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // The validated code config goes back into the master before RecordToColumns reads it,
            // so the row stores the values validation settled on.
            if (fCode != null) fCode.SetValue(master, code_config);

            // Names are checked for duplicates under the master's parent text, so the same name
            // can exist under different parents.
            ret = FABGenericService.IsDuplicateMasterName(apiData, master_type, id, name, 0, FieldText(master, "parent"));
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // When extra is given, that same dictionary is used and gets master_type and
            // approval_status added, so the caller sees these entries afterwards.
            Dictionary<string, QueryParamML> columns = extra ?? new Dictionary<string, QueryParamML>();
            // master_type is added only when extra does not give one, so a caller can store
            // another value.
            if (!columns.ContainsKey("master_type")) columns["master_type"] = new QueryParamML(ParamTypeML.Int, master_type.GetHashCode());
            columns["approval_status"] = new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode());
            // A master with no code_config field still gets its validated code columns through
            // extra; these are kept only if the table has them.
            if (fCode == null) RecordToColumns(code_config, "", columns);
            QueueRecordRow(apiData, table, master, id, columns, lstSetData);

            List<AbIFLName> fl_names = FieldValue(master, "fl_names") as List<AbIFLName>;
            // Names in other languages are saved only when the field exists and is non-null, with
            // the same list passed along.
            if (fl_names != null) SaveFLNames(fl_names, apiData.enterprise_id, apiData.company_id, id, master_type, lstSetData);

            if (!commit)
            {
                // With commit off, nothing runs; the statements stay in the caller's list and
                // IDValue is not set.
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // All queued statements run in one SetData call.
            ret = DataAccess.SetData(apiData, lstSetData);
            // IDValue is set only on success, so a caller can read the new id from the result.
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = id;
            return ret;
        }

        /// <summary>
        /// Reads a master of the company (or of a parent company whose masters it shares) into
        /// its data class; none found is NoRecordFound.
        /// </summary>
        internal static ABServiceRetObject LoadMasterRecord<T>(APIExtendedData apiData, AbMenuMaster master_type, string id, string table, out T master) where T : class, new()
        {
            // master stays null on every failure path.
            master = null;
            // Only a null id is rejected here; any other text goes on to the query.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }
            string error;
            // The row may belong to this company or to any company in the list
            // GetRecursiveParentCompany builds from the setup's parent_company_id.
            DataSet ds = GetMiscParam(apiData, "select * from " + table + " where company_id in (" + GetRecursiveParentCompany(apiData, ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id) + ") and id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, id));
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
            }
            DataRow row = ds.Tables[0].Rows[0];
            master = new T();
            ColumnsToRecord(row, "", master);
            ResolveNames(apiData, master);
            FieldInfo f = typeof(T).GetField("fl_names");
            // Names in other languages are read for the company that owns the row, which may be a
            // parent company.
            if (f != null) f.SetValue(master, GetFLNames(apiData, null, apiData.enterprise_id, ABConvert.ToString(row["company_id"]), id));
            f = typeof(T).GetField("common_property");
            // Each extra part is set only when the data class declares the field with the expected
            // type.
            if (f != null && f.FieldType == typeof(AbITransactionCommonPorperies)) f.SetValue(master, Display_CommonProperty_Master(apiData, master_type, id, row));
            f = typeof(T).GetField("attachments");
            if (f != null && f.FieldType == typeof(List<AbAttachment>)) f.SetValue(master, Display_DocumentAttachmentList(apiData, id, false));
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The display operation of a master: the caller's context, the view right and the record
        /// as JSON.
        /// </summary>
        internal static ABServiceRetObject DisplayMasterRecord<T>(AbMenuMaster master_type, string id, string table) where T : class, new()
        {
            // If GetExtendedData yields no context, this generic error result is returned.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                return DisplayMasterRecord<T>(apiData, master_type, id, table);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as an Error result carrying the message, so
                // callers get a result rather than an exception.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display " + master_type + Environment.NewLine + ex.Message);
            }
        }

        internal static ABServiceRetObject DisplayMasterRecord<T>(APIExtendedData apiData, AbMenuMaster master_type, string id, string table) where T : class, new()
        {
            // The view right is checked before any read, so a user without it gets the permission
            // result and no data.
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.View);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            T master;
            ret = LoadMasterRecord(apiData, master_type, id, table, out master);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            ret.JsonDataTable = ABConvert.ClassToJson(master);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Names of the id-value fields of a record that the row did not give: looked up in the
        /// master table the field refers to (party, ledger, item, location, ...).
        /// </summary>
        internal static void ResolveNames(APIExtendedData apiData, object record)
        {
            // Only direct fields of the record are resolved, not nested objects or lists;
            // LoadDocumentRecord calls this for each line itself.
            if (record == null) return;
            foreach (FieldInfo f in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType != typeof(AbIIDValue)) continue;
                AbIIDValue v = f.GetValue(record) as AbIIDValue;
                // A name is looked up only for a valid GUID id whose name is still blank, so names
                // already given by the row are kept and each lookup costs one query.
                if (v == null || !AbValidateData.IsValidGUID(v.id) || !string.IsNullOrWhiteSpace(v.name)) continue;
                v.name = GetNameOfID(apiData, f.Name, v.id);
            }
        }

        /// <summary>
        /// Maps the field name of an id-value pair to the master table holding its name: a field
        /// to_warehouse reads mst_warehouse.
        /// </summary>
        private static readonly Dictionary<string, string> NameTables = new Dictionary<string, string>
        {
            { "party", "mst_party" }, { "customer", "mst_party" }, { "vendor", "mst_party" }, { "supplier", "mst_party" }, { "under_party", "mst_party" }, { "transporter", "mst_transporter" },
            { "ledger", "mst_ledger" }, { "gl", "mst_ledger" }, { "under_ledger", "mst_ledger" }, { "posting_ledger", "mst_ledger" }, { "ledger_group", "mst_ledger_group" },
            { "item", "mst_item" }, { "sub_item", "mst_sub_item" }, { "item_group", "mst_item_group" }, { "item_category", "mst_item_category" }, { "unit", "mst_item_unit" }, { "brand", "mst_brand" },
            { "location", "mst_location" }, { "branch", "mst_location" }, { "to_location", "mst_location" }, { "from_location", "mst_location" }, { "warehouse", "mst_warehouse" },
            { "to_warehouse", "mst_warehouse" }, { "from_warehouse", "mst_warehouse" }, { "state", "mst_state" }, { "city", "mst_city" }, { "territory", "mst_territory" },
            { "salesman", "mst_sales_executive" }, { "sales_executive", "mst_sales_executive" }, { "agent", "mst_agent_broker" }, { "employee", "mst_employee" },
            { "category", "mst_document_category" }, { "tax_code", "mst_tax_code" }, { "gst_classification", "mst_gst_classification" }, { "payment_terms", "mst_payment_terms" },
            { "price_category", "mst_price_category" }, { "party_category", "mst_party_category" }, { "project", "mst_work_project" }, { "counter", "mst_pos_counter" },
            { "production_floor", "mst_production_floor" }, { "port", "mst_port" }, { "currency", "mst_currency" }, { "pos_party", "mst_pos_customer" }, { "tender", "mst_tender_type" }
        };

        /// <summary>
        /// The name of a master by the field that refers to it; empty when the field names no
        /// known master or the id is not found.
        /// </summary>
        internal static string GetNameOfID(APIExtendedData apiData, string field_name, string id)
        {
            string table;
            // TryGetValue leaves table null on a miss; any unmapped field ending in _ledger, such
            // as discount_ledger, falls back to mst_ledger.
            if (!NameTables.TryGetValue(field_name, out table) && field_name.EndsWith("_ledger")) table = "mst_ledger";
            // An unknown field, or a table without a name column, gives an empty name instead of a
            // query.
            if (table == null || !HasColumn(apiData, table, "name")) return string.Empty;
            string error;
            // The lookup is by id alone, with no company filter, and a missing id gives empty
            // text.
            DataSet ds = GetMiscParam(apiData, "select name from " + table + " where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, id));
            return ABConvert.IsEmptyDataSet(ds) ? string.Empty : ABConvert.ToString(ds.Tables[0].Rows[0]["name"]);
        }

        #endregion

        #region Documents

        /// <summary>
        /// Saves a document kept as a header row and line rows: the common voucher checks (number,
        /// rights, period, approval, attachments, edit log), the header, the lines, and what
        /// postings the caller adds in post, then commits through SaveTransactionList.
        /// </summary>
        internal static ABServiceRetObject SaveDocumentRecord(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, object document, double amount,
            Action<List<SetDataInfo>> post = null, string header_table = null, string detail_table = null)
        {
            // A null document fails before any table lookup.
            if (document == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : " + VType);
            }
            // Default table names come from the voucher type; passing the second argument as true
            // gives the detail table.
            header_table = header_table ?? FABUtilityService.GetTableName(VType);
            detail_table = detail_table ?? FABUtilityService.GetTableName(VType, true);
            if (string.IsNullOrWhiteSpace(header_table))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "No table for " + VType);
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            FieldInfo fId = document.GetType().GetField("id");
            string id = FieldText(document, "id");
            // A document without a valid id gets a new one and is forced into new mode, whatever
            // the caller passed.
            if (!AbValidateData.IsValidGUID(id) && fId != null && fId.FieldType == typeof(string))
            {
                id = Guid.NewGuid().ToString();
                fId.SetValue(document, id);
                is_new_mode = true;
            }
            string location_id = FieldText(document, "location");
            // The location comes from the location field, or from branch when location is blank.
            if (string.IsNullOrWhiteSpace(location_id)) location_id = FieldText(document, "branch");
            string currency_code = FieldText(document, "currency_code");
            // Without a common property field, a fresh instance stands in so the approval status
            // can still be read and set.
            AbITransactionCommonPorperies common = FieldValue(document, "common_property") as AbITransactionCommonPorperies ?? new AbITransactionCommonPorperies();
            AbApprovalStatus approval_status = common.approval_status;
            FieldInfo fNumber = document.GetType().GetField("voucher_number");
            AbIVoucherNumbering voucher_number = fNumber == null ? new AbIVoucherNumbering() : (fNumber.GetValue(document) as AbIVoucherNumbering ?? new AbIVoucherNumbering());

            // Validation may change is_new_mode, location_id, currency_code, approval_status and
            // voucher_number through ref, and may queue statements in lstSetData before the
            // header.
            ABServiceRetObject ret = DataValidationTransaction(apiData, VType, ref is_new_mode, document, FieldText(document, "vdate"), id, amount, ref location_id,
                FieldText(document, "counter"), FieldText(document, "category"), FieldText(document, "party"), FieldText(document, "pos_party"), FieldText(document, "gl"),
                ref currency_code, FieldText(document, "narration"), common, ref approval_status, ref voucher_number, FieldValue(document, "attachments") as List<AbAttachment>,
                lstSetData, false, FieldText(document, "salesman"), FieldText(document, "employee"));
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            // The validated voucher number and approval status go back into the document before
            // its columns are read, so the stored row matches what validation settled on.
            if (fNumber != null) fNumber.SetValue(document, voucher_number);
            common.approval_status = approval_status;

            // Both branch_id and location_id get the resolved location. The amount comes from the
            // parameter, not from a document field, and each entry is kept only when the header
            // table has that column.
            Dictionary<string, QueryParamML> extra = new Dictionary<string, QueryParamML>
            {
                { "vtype", new QueryParamML(ParamTypeML.Int, VType.GetHashCode()) },
                { "branch_id", new QueryParamML(ParamTypeML.Guid, location_id) },
                { "location_id", new QueryParamML(ParamTypeML.Guid, location_id) },
                { "currency_code", new QueryParamML(ParamTypeML.String, currency_code) },
                { "approval_status", new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()) },
                { "amount", new QueryParamML(ParamTypeML.Decimal, amount) },
                { "user_id", new QueryParamML(ParamTypeML.Guid, apiData.user_id) }
            };
            // The voucher number columns go into extra, so they override any the document's own
            // voucher_number field produced.
            RecordToColumns(voucher_number, "", extra);
            QueueRecordRow(apiData, header_table, document, id, extra, lstSetData);

            FieldInfo fDetail = DetailField(document.GetType());
            // Lines are written only when the data class has a detail list and a distinct detail
            // table exists; otherwise the document is saved as a header alone.
            if (fDetail != null && !string.IsNullOrWhiteSpace(detail_table) && detail_table != header_table)
            {
                // Each line also gets the document's vtype and its vdate, bound as Date from the
                // header's text.
                QueueDetailRows(apiData, detail_table, id, fDetail.GetValue(document) as IList,
                    new Dictionary<string, QueryParamML> { { "vtype", new QueryParamML(ParamTypeML.Int, VType.GetHashCode()) }, { "vdate", new QueryParamML(ParamTypeML.Date, FieldText(document, "vdate")) } }, lstSetData);
            }
            // The post callback runs after the header and lines are queued, so the postings it
            // adds come after them in the same list.
            if (post != null) post(lstSetData);
            // SaveTransactionList executes the whole list; nothing before this line has touched
            // the database.
            return SaveTransactionList(apiData, VType, is_new_mode, id, approval_status, lstSetData);
        }

        /// <summary>
        /// Reads a document (header and lines) into its data class.
        /// </summary>
        internal static ABServiceRetObject LoadDocumentRecord<T>(APIExtendedData apiData, AbMenuMaster VType, string id, out T document, out DataRow header, string header_table = null, string detail_table = null) where T : class, new()
        {
            // Both out values stay null on every failure path.
            document = null;
            header = null;
            header_table = header_table ?? FABUtilityService.GetTableName(VType);
            detail_table = detail_table ?? FABUtilityService.GetTableName(VType, true);
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }
            string error;
            // Unlike masters, documents are read only from this company.
            DataSet ds = GetMiscParam(apiData, "select * from " + header_table + " where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
            // The header row is handed back so callers can read columns the data class does not
            // map.
            header = ds.Tables[0].Rows[0];
            document = new T();
            ColumnsToRecord(header, "", document);
            ResolveNames(apiData, document);

            FieldInfo fDetail = DetailField(typeof(T));
            if (fDetail != null && !string.IsNullOrWhiteSpace(detail_table) && detail_table != header_table)
            {
                // Lines come back in sr_no order, which is the order QueueDetailRows stored them
                // in.
                DataSet dsDetail = GetMiscParam(apiData, "select * from " + detail_table + " where company_id = @1 and vid = @2 order by sr_no", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                // The list is always created, so a document with no line rows gets an empty list
                // rather than null.
                IList lines = (IList)Activator.CreateInstance(fDetail.FieldType);
                Type itemType = fDetail.FieldType.GetGenericArguments()[0];
                if (!ABConvert.IsEmptyDataSet(dsDetail))
                {
                    foreach (DataRow dr in dsDetail.Tables[0].Rows)
                    {
                        object line = Activator.CreateInstance(itemType);
                        ColumnsToRecord(dr, "", line);
                        ResolveNames(apiData, line);
                        lines.Add(line);
                    }
                }
                fDetail.SetValue(document, lines);
            }
            FieldInfo f = typeof(T).GetField("attachments");
            if (f != null && f.FieldType == typeof(List<AbAttachment>)) f.SetValue(document, Display_DocumentAttachmentList(apiData, id, false));
            f = typeof(T).GetField("common_property");
            if (f != null && f.FieldType == typeof(AbITransactionCommonPorperies))
            {
                // The amount for the common properties comes from the header's amount column, or 0
                // when the table has none.
                f.SetValue(document, Display_CommonProperty(apiData, null, VType, id, header.Table.Columns.Contains("amount") ? ABConvert.ToDouble(header["amount"]) : 0, header));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The display operation of a document: context, view right, the document as JSON.
        /// </summary>
        internal static ABServiceRetObject DisplayDocumentRecord<T>(string id, AbMenuMaster VType, string header_table = null, string detail_table = null) where T : class, new()
        {
            // The same flow as DisplayMasterRecord: context, view right, load, then JSON; any
            // exception is logged and returned as an Error result.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                ret = FABConfigurationService.CheckForUserPermission(apiData, VType, AbDocumentRightBasedAction.View);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                T document;
                DataRow header;
                ret = LoadDocumentRecord(apiData, VType, id, out document, out header, header_table, detail_table);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                ret.JsonDataTable = ABConvert.ClassToJson(document);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display " + VType + Environment.NewLine + ex.Message);
            }
        }

        #endregion
    }
}
