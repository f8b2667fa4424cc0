using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ABGeneral
{
    /// <summary>
    /// Conversions used by every layer: values read from data rows (null and DBNull give the empty
    /// value of the type), text, dates, JSON and data tables.
    ///
    /// Dates: the server keeps dates as wall-clock values (the time as written by the client or
    /// read from the database, never shifted between time zones), and hands them to DataAccess
    /// marked as UTC, the kind DataAccess.CheckAndModifyParametersForQuery accepts for DateTime
    /// parameters. A missing or unreadable date is DBMinimumDate.
    /// Guids are written in the "D" form (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx), the form the
    /// Guid parameters of DataAccess must have.
    /// </summary>
    public static partial class ABConvert
    {
        /// <summary>The smallest date the database takes (SQL Server's 1753-01-01); "no date".</summary>
        public static readonly DateTime DBMinimumDate = new DateTime(1753, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The largest binary a service answer carries (DocumentFile).</summary>
        public const int MaxArrayLength = 50 * 1024 * 1024;

        /// <summary>The currency and unit number formats of the company whose report is made.</summary>
        public static ABCurrencyNumberInfo CurrencyNumberInfo = new ABCurrencyNumberInfo();

        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly string[] DateFormats = new string[]
        {
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm",
            "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyyMMdd",
            "dd-MM-yyyy HH:mm:ss", "dd-MM-yyyy", "dd-MMM-yyyy", "dd MMM yyyy", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy",
        };

        private static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

        #region Text

        public static string ToString(object value)
        {
            if (IsNull(value)) return string.Empty;
            if (value is string) return (string)value;
            if (value is Guid) return ((Guid)value).ToString("D");
            if (value is byte[]) return Encoding.UTF8.GetString((byte[])value);
            // Dates and numbers are written the same way whatever the thread's culture, in forms
            // SQL text and ToDateTime/ToDouble read back.
            if (value is DateTime) return ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            if (value is DateTimeOffset) return ((DateTimeOffset)value).DateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            if (value is double || value is float || value is decimal) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ToString(value);
        }

        public static string LeftString(this string value, int length)
        {
            if (string.IsNullOrEmpty(value) || length <= 0) return string.Empty;
            return value.Length <= length ? value : value.Substring(0, length);
        }

        public static string RightString(string value, int length)
        {
            if (string.IsNullOrEmpty(value) || length <= 0) return string.Empty;
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// Lays out text in a column of the given width, text at the left: the rest of the width is
        /// filled with the spacer (which may be more than one character, as "&amp;nbsp;"); longer
        /// text is cut to the width.
        /// </summary>
        public static string PadLeft(string value, int width, string spacer)
        {
            string text = LeftString(value ?? string.Empty, width);
            return text + Repeat(spacer, width - text.Length);
        }

        /// <summary>As PadLeft, with the text at the right of the column (numbers).</summary>
        public static string PadRight(string value, int width, string spacer)
        {
            string text = LeftString(value ?? string.Empty, width);
            return Repeat(spacer, width - text.Length) + text;
        }

        private static string Repeat(string spacer, int count)
        {
            if (count <= 0 || string.IsNullOrEmpty(spacer)) return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++) sb.Append(spacer);
            return sb.ToString();
        }

        /// <summary>
        /// Turns \uXXXX escapes (as a client writes characters outside ASCII) back into the
        /// characters.
        /// </summary>
        public static string StringToUnicode(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? string.Empty;
            return Regex.Replace(value, @"\\u([0-9a-fA-F]{4})", m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
        }

        /// <summary>Column number (1 for A, 27 for AA) of an Excel column name; 0 when it is none.</summary>
        public static int GetExcelColumnNumber(string column_name)
        {
            if (string.IsNullOrWhiteSpace(column_name)) return 0;
            int number = 0;
            foreach (char c in column_name.Trim().ToUpperInvariant())
            {
                if (c < 'A' || c > 'Z') return 0;
                number = number * 26 + (c - 'A' + 1);
            }
            return number;
        }

        public static string GetMonthName(int month)
        {
            return GetMonthName(month, false);
        }

        /// <summary>English name of the month (1 to 12); the short form is its first three letters.</summary>
        public static string GetMonthName(int month, bool short_name)
        {
            if (month < 1 || month > 12) return string.Empty;
            DateTimeFormatInfo dtf = CultureInfo.InvariantCulture.DateTimeFormat;
            return short_name ? dtf.GetAbbreviatedMonthName(month) : dtf.GetMonthName(month);
        }

        #endregion

        #region Numbers

        public static int ToInt32(this object value)
        {
            if (IsNull(value)) return 0;
            if (value is int) return (int)value;
            if (value is bool) return (bool)value ? 1 : 0;
            if (value is Enum) return Convert.ToInt32(value);
            double d = ToDouble(value);
            if (d > int.MaxValue || d < int.MinValue) return 0;
            return (int)Math.Round(d, MidpointRounding.AwayFromZero);
        }

        public static int ToInt(object value)
        {
            return ToInt32(value);
        }

        public static long ToInt64(object value)
        {
            if (IsNull(value)) return 0;
            if (value is long) return (long)value;
            string s = ToString(value).Trim();
            long l;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            double d = ToDouble(value);
            if (d > long.MaxValue || d < long.MinValue) return 0;
            return (long)Math.Round(d, MidpointRounding.AwayFromZero);
        }

        public static double ToDouble(this object value)
        {
            if (IsNull(value)) return 0;
            if (value is double) return double.IsNaN((double)value) || double.IsInfinity((double)value) ? 0 : (double)value;
            if (value is bool) return (bool)value ? 1 : 0;
            if (value is Enum) return Convert.ToInt64(value);
            if (value is string)
            {
                string s = ((string)value).Trim();
                if (s.Length == 0) return 0;
                double d;
                if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return d;
                if (double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out d)) return d;
                return 0;
            }
            if (value is IConvertible)
            {
                try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            return ToDouble(value.ToString());
        }

        /// <summary>
        /// Boolean of a value: true, a number other than 0 (MySQL's tinyint and bit), or the texts
        /// "true", "yes", "y", "on".
        /// </summary>
        public static bool ToBoolean(object value)
        {
            if (IsNull(value)) return false;
            if (value is bool) return (bool)value;
            if (value is string)
            {
                string s = ((string)value).Trim().ToLowerInvariant();
                if (s == "true" || s == "yes" || s == "y" || s == "on") return true;
                return ToDouble(s) != 0;
            }
            if (value is byte[]) return ((byte[])value).Any(b => b != 0);
            return ToDouble(value) != 0;
        }

        public static bool ToBool(object value)
        {
            return ToBoolean(value);
        }

        /// <summary>An amount of the document's currency in the base currency (the rate is base per unit).</summary>
        public static double ToBaseCurrency(double amount, double conversion_rate)
        {
            if (conversion_rate == 0) return amount;
            return amount * conversion_rate;
        }

        /// <summary>An amount of the base currency in the document's currency.</summary>
        public static double ToDocumentCurrency(double amount, double conversion_rate)
        {
            if (conversion_rate == 0) return amount;
            return amount / conversion_rate;
        }

        /// <summary>
        /// Works out a formula written with the aliases of salary components ("(BASIC+DA)*12/100"):
        /// each alias is replaced with its value and the arithmetic computed.
        /// </summary>
        public static object StringEvaluation(string formula, Dictionary<string, double> values)
        {
            if (string.IsNullOrWhiteSpace(formula)) return 0;
            string expr = formula;
            if (values != null)
            {
                foreach (KeyValuePair<string, double> kv in values.OrderByDescending(k => k.Key.Length))
                {
                    if (string.IsNullOrWhiteSpace(kv.Key)) continue;
                    expr = Regex.Replace(expr, @"(?<![\w\.])" + Regex.Escape(kv.Key) + @"(?![\w])",
                        "(" + kv.Value.ToString("R", CultureInfo.InvariantCulture) + ")", RegexOptions.IgnoreCase);
                }
            }
            try
            {
                using (DataTable dt = new DataTable())
                {
                    dt.Locale = CultureInfo.InvariantCulture;
                    object result = dt.Compute(expr, "");
                    return IsNull(result) ? 0 : result;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #endregion

        #region Guid

        public static Guid ToGuid(this object value)
        {
            if (IsNull(value)) return Guid.Empty;
            if (value is Guid) return (Guid)value;
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                if (bytes.Length == 16) return new Guid(bytes);
                value = Encoding.ASCII.GetString(bytes);
            }
            string s = ToString(value).Replace("'", "").Trim();
            Guid g;
            return Guid.TryParse(s, out g) ? g : Guid.Empty;
        }

        /// <summary>A new id in the "D" form.</summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString("D");
        }

        #endregion

        #region Dates

        private static DateTime AsUtc(DateTime value)
        {
            return value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        /// <summary>
        /// The date of a value (a DateTime, a text in any of the forms the clients and the database
        /// use), marked as UTC with its clock unchanged; DBMinimumDate when there is none.
        /// </summary>
        public static DateTime ToDateTime(this object value)
        {
            if (IsNull(value)) return DBMinimumDate;
            if (value is DateTime) return AsUtc((DateTime)value);
            if (value is DateTimeOffset) return AsUtc(((DateTimeOffset)value).DateTime);
            return ToDateTimeFromString(ToString(value), "");
        }

        /// <summary>The same date and time marked as local time (for writers that want local dates).</summary>
        public static DateTime ToDateTimeLocal(object value)
        {
            return DateTime.SpecifyKind(ToDateTime(value), DateTimeKind.Local);
        }

        public static DateTime ToDateTimeFromString(this string value)
        {
            return ToDateTimeFromString(value, "");
        }

        /// <summary>
        /// Reads a date written as text: in the given format when there is one, else in the forms
        /// yyyy-MM-dd[ HH:mm:ss], ISO 8601 (an offset or Z is dropped, the clock kept), WCF's
        /// /Date(ms)/, dd-MM-yyyy, or the thread's culture. DBMinimumDate when it is none of them.
        /// </summary>
        public static DateTime ToDateTimeFromString(this string value, string format)
        {
            if (string.IsNullOrWhiteSpace(value)) return DBMinimumDate;
            string s = value.Trim();
            DateTime dt;
            if (!string.IsNullOrWhiteSpace(format) &&
                DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                return AsUtc(dt);
            }

            Match wcf = Regex.Match(s, @"^\\?/Date\((-?\d+)([+-]\d{4})?\)\\?/$");
            if (wcf.Success)
            {
                DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(wcf.Groups[1].Value));
                if (wcf.Groups[2].Success)
                {
                    string off = wcf.Groups[2].Value;
                    int sign = off[0] == '-' ? -1 : 1;
                    utc = utc.AddHours(sign * int.Parse(off.Substring(1, 2))).AddMinutes(sign * int.Parse(off.Substring(3, 2)));
                }
                return AsUtc(utc);
            }

            if (DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                return AsUtc(dt);
            }

            DateTimeOffset dto;
            if (Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}T") &&
                DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dto))
            {
                return AsUtc(dto.DateTime);
            }

            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt) ||
                DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                return AsUtc(dt);
            }
            return DBMinimumDate;
        }

        /// <summary>Reads dd-MM-yyyy or dd/MM/yyyy (the GST portal's and Indian spreadsheets' form).</summary>
        public static DateTime ToDateTimeFrom_DDMMYYYY(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return DBMinimumDate;
            DateTime dt;
            string[] formats = { "dd-MM-yyyy", "dd/MM/yyyy", "d-M-yyyy", "d/M/yyyy", "dd.MM.yyyy",
                                 "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy hh:mm:ss tt", "dd-MM-yyyy hh:mm:ss tt" };
            if (DateTime.TryParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                return AsUtc(dt);
            }
            return ToDateTimeFromString(value, "");
        }

        /// <summary>
        /// A date as the text the API and the SQL use: yyyy-MM-dd HH:mm:ss. Empty when there is no
        /// date (null, DBNull, unreadable text, or a date at or below DBMinimumDate).
        /// </summary>
        public static string ToDateTimeString(this object value)
        {
            if (IsNull(value)) return string.Empty;
            DateTime dt = ToDateTime(value);
            if (dt <= DBMinimumDate) return string.Empty;
            return dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>A date as the GST portal writes it: dd-MM-yyyy.</summary>
        public static string ToDateTimeStringGSTN(object value)
        {
            DateTime dt = ToDateTime(value);
            if (dt <= DBMinimumDate) return string.Empty;
            return dt.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
        }

        public static DateTime ToDateTime_DayStart(this DateTime value)
        {
            return AsUtc(value.Date);
        }

        public static DateTime ToDateTime_DayEnd(this DateTime value)
        {
            return AsUtc(value.Date.AddDays(1).AddSeconds(-1));
        }

        /// <summary>The start of the day of a date given as text, as text (yyyy-MM-dd 00:00:00).</summary>
        public static string ToDateTime_DayStart(this string value)
        {
            DateTime dt = ToDateTimeFromString(value, "");
            if (dt == DBMinimumDate) return value;
            return ToDateTime_DayStart(dt).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>The end of the day of a date given as text, as text (yyyy-MM-dd 23:59:59).</summary>
        public static string ToDateTime_DayEnd(this string value)
        {
            DateTime dt = ToDateTimeFromString(value, "");
            if (dt == DBMinimumDate) return value;
            return ToDateTime_DayEnd(dt).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>The last day of the month of a date (time 00:00:00).</summary>
        public static DateTime ToMonthEndDate(DateTime value)
        {
            return ToMonthEndDate(value.Year, value.Month);
        }

        /// <summary>The last day of a month; a month past 12 or below 1 runs into the next or last years.</summary>
        public static DateTime ToMonthEndDate(int year, int month)
        {
            DateTime first = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(month - 1);
            return first.AddMonths(1).AddDays(-1);
        }

        #endregion

        #region Data sets and JSON

        /// <summary>True when there is no data set, no table, or the first table has no row.</summary>
        public static bool IsEmptyDataSet(this DataSet ds)
        {
            return ds == null || ds.Tables.Count <= 0 || ds.Tables[0] == null || ds.Tables[0].Rows.Count <= 0;
        }

        private static JsonSerializerSettings JsonSettings()
        {
            return new JsonSerializerSettings
            {
                // Wall-clock dates: written without a zone, read without shifting.
                DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                Error = (sender, args) => { args.ErrorContext.Handled = args.CurrentObject != null && args.ErrorContext.Member != null; },
            };
        }

        /// <summary>JSON text of an object (data contracts honour their DataMember names).</summary>
        public static string ClassToJson(this object value)
        {
            if (value == null) return string.Empty;
            return JsonConvert.SerializeObject(value, JsonSettings());
        }

        /// <summary>The object of a JSON text; null when the text is empty or is not of the type.</summary>
        public static object JsonToClass(Type type, string json)
        {
            if (type == null || string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                return JsonConvert.DeserializeObject(json, type, JsonSettings());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A JSON text as dynamic objects (JObject / JArray); null when it is not JSON.</summary>
        public static dynamic JsonToDynamicObject(this string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                return JsonConvert.DeserializeObject(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The rows of a table as a JSON array of objects, one property per column.</summary>
        public static string DataTableToJSon(this DataTable dt)
        {
            if (dt == null) return string.Empty;
            return JsonConvert.SerializeObject(dt, JsonSettings());
        }

        public static DataTable JsonToDataTable(ABServiceRetObject retObject)
        {
            return retObject == null ? null : JsonToDataTable(retObject.JsonDataTable);
        }

        /// <summary>
        /// A table of a JSON array of row objects (as DataTableToJSon writes). A column's type is
        /// worked out from all its values: whole numbers give long, numbers double, true/false bool,
        /// dates DateTime, anything else (or a mix) text. Null when the text is no such array.
        /// </summary>
        public static DataTable JsonToDataTable(this string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            JToken token;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    token = JToken.ReadFrom(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
            if (token is JObject)
            {
                // A data set written by ClassToJson: its first table.
                JProperty first = ((JObject)token).Properties().FirstOrDefault(p => p.Value is JArray);
                if (first == null) return null;
                DataTable t = JsonToDataTable(first.Value.ToString(Formatting.None));
                if (t != null) t.TableName = first.Name;
                return t;
            }
            JArray rows = token as JArray;
            if (rows == null) return null;

            DataTable dt = new DataTable();
            List<string> columns = new List<string>();
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            foreach (JObject row in rows.OfType<JObject>())
            {
                foreach (JProperty p in row.Properties())
                {
                    if (!types.ContainsKey(p.Name)) { columns.Add(p.Name); types[p.Name] = null; }
                    types[p.Name] = JoinType(types[p.Name], TokenType(p.Value));
                }
            }
            foreach (string c in columns)
            {
                dt.Columns.Add(c, types[c] ?? typeof(string));
            }
            foreach (JObject row in rows.OfType<JObject>())
            {
                DataRow dr = dt.NewRow();
                foreach (JProperty p in row.Properties())
                {
                    dr[p.Name] = TokenValue(p.Value, dt.Columns[p.Name].DataType);
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private static Type TokenType(JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    return typeof(long);
                case JTokenType.Float:
                    return typeof(double);
                case JTokenType.Boolean:
                    return typeof(bool);
                case JTokenType.String:
                    string s = (string)v;
                    if (Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}[T ]\d{2}:\d{2}(:\d{2}(\.\d+)?)?$")) return typeof(DateTime);
                    return typeof(string);
                default:
                    return typeof(string);
            }
        }

        private static Type JoinType(Type a, Type b)
        {
            if (a == null) return b;
            if (b == null || a == b) return a;
            if ((a == typeof(long) && b == typeof(double)) || (a == typeof(double) && b == typeof(long))) return typeof(double);
            return typeof(string);
        }

        private static object TokenValue(JToken v, Type type)
        {
            if (v.Type == JTokenType.Null || v.Type == JTokenType.Undefined) return DBNull.Value;
            if (type == typeof(long)) return (long)v;
            if (type == typeof(double)) return (double)v;
            if (type == typeof(bool)) return (bool)v;
            if (type == typeof(DateTime)) return ToDateTimeFromString((string)v, "");
            if (v.Type == JTokenType.String) return (string)v;
            if (v.Type == JTokenType.Object || v.Type == JTokenType.Array) return v.ToString(Formatting.None);
            return ToString(((JValue)v).Value);
        }

        /// <summary>The rows as a table of their own (with the columns of their table, each taking empty values: the rows a
        /// report's shaping adds to its data set, which enforces no constraints, leave some columns out).</summary>
        public static DataTable ToDataTable(DataRow[] rows)
        {
            if (rows == null || rows.Length == 0) return new DataTable();
            DataTable dt = rows[0].Table.Clone();
            foreach (DataColumn dc in dt.Columns) dc.AllowDBNull = true;
            foreach (DataRow dr in rows) dt.ImportRow(dr);
            return dt;
        }

        /// <summary>The rows of a table that meet a filter (DataTable.Select syntax), as a new table.</summary>
        public static DataTable FilterDataTable(DataTable dt, string filter)
        {
            if (dt == null) return null;
            DataTable result = dt.Clone();
            foreach (DataRow dr in dt.Select(filter ?? string.Empty)) result.ImportRow(dr);
            return result;
        }

        /// <summary>A data set with its schema as XML text; gzip-compressed and in Base64 when compress is set.</summary>
        public static string DataSetToString(DataSet ds, bool compress)
        {
            if (ds == null) return string.Empty;
            StringWriter sw = new StringWriter();
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);
            return compress ? GZipCompress(sw.ToString()) : sw.ToString();
        }

        /// <summary>The data set of DataSetToString's text (compressed as it was written); null when it is none.</summary>
        public static DataSet StringToDataSet(string text, bool compressed)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                string xml = compressed ? GZipDecompress(text) : text;
                DataSet ds = new DataSet();
                ds.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
                return ds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Bytes and files

        /// <summary>A text gzip-compressed (UTF-8) and written in Base64.</summary>
        public static string GZipCompress(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            byte[] raw = Encoding.UTF8.GetBytes(text);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    gz.Write(raw, 0, raw.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>The text of GZipCompress's Base64.</summary>
        public static string GZipDecompress(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return string.Empty;
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(base64)))
            using (GZipStream gz = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static byte[] FileToByteArray(string path)
        {
            bool exceeded;
            return FileToByteArray(path, 0, out exceeded);
        }

        /// <summary>
        /// The bytes of a file; null when it does not exist or is larger than max_length (a
        /// max_length of 0 or less means no limit), and then is_exceeded tells which.
        /// </summary>
        public static byte[] FileToByteArray(string path, int max_length, out bool is_exceeded)
        {
            is_exceeded = false;
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
            FileInfo fi = new FileInfo(path);
            if (max_length > 0 && fi.Length > max_length)
            {
                is_exceeded = true;
                return null;
            }
            return File.ReadAllBytes(path);
        }

        public static byte[] Base64StringToByteArray(string base64)
        {
            if (string.IsNullOrWhiteSpace(base64)) return null;
            string s = base64.Trim();
            int comma = s.IndexOf(',');
            if (s.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && comma > 0) s = s.Substring(comma + 1);
            try
            {
                return Convert.FromBase64String(s);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string ToBase64String(byte[] data)
        {
            return data == null ? string.Empty : Convert.ToBase64String(data);
        }

        // One byte per character (ISO-8859-1): text and bytes turn into each other without loss,
        // so binaries (a backup file) travel in a string and come back the same.
        private static readonly Encoding ByteText = Encoding.GetEncoding(28591);

        /// <summary>The bytes of a text, one per character; is_exceeded when there are more than max_length (0: no limit).</summary>
        public static byte[] StringToByteArray(string text, int max_length, out bool is_exceeded)
        {
            byte[] bytes = ByteText.GetBytes(text ?? string.Empty);
            is_exceeded = max_length > 0 && bytes.Length > max_length;
            return bytes;
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            return bytes == null ? string.Empty : ByteText.GetString(bytes);
        }

        #endregion
    }
}
