/*
 * Exercises the static converters of ABConvert and AbValidateData through xUnit facts, each
 * feeding fixed inputs and asserting the exact output. The cases cover empty and DBNull inputs,
 * parsing of numbers, booleans, GUIDs and dates, round trips of a DataTable, a class and a DataSet
 * through JSON and XML text, header and password encryption, and small text helpers. SampleTable
 * is the one shared builder and returns a new table on each call, so no state carries between
 * facts and they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The conversions the data layer depends on (ABGeneral.ABConvert, AbValidateData) and the
    /// encryption of the request headers.
    /// </summary>
    public class ConvertTests
    {
        [Fact]
        public void NullAndDBNullGiveEmptyValues()
        {
            // null and DBNull go through the same asserts because row values reach the converters
            // as either one; each converter falls back to its type's empty value instead of
            // throwing.
            foreach (object empty in new object[] { null, DBNull.Value })
            {
                Assert.Equal("", ABConvert.ToString(empty));
                Assert.Equal(0, ABConvert.ToInt32(empty));
                Assert.Equal(0d, ABConvert.ToDouble(empty));
                Assert.False(ABConvert.ToBoolean(empty));
                Assert.Equal(Guid.Empty, ABConvert.ToGuid(empty));
                // An empty date becomes ABConvert.DBMinimumDate rather than DateTime.MinValue. The
                // date string of an empty value is empty text, not that minimum date formatted.
                Assert.Equal(ABConvert.DBMinimumDate, ABConvert.ToDateTime(empty));
                Assert.Equal("", ABConvert.ToDateTimeString(empty));
                Assert.False(AbValidateData.IsValidGUID(empty));
            }
        }

        [Fact]
        public void NumbersAndBooleansFromRowValues()
        {
            Assert.Equal(12, ABConvert.ToInt32("12"));
            // The test expects 2.5 to become 3, so halves round up here rather than to the even
            // neighbour.
            Assert.Equal(3, ABConvert.ToInt32(2.5d));
            Assert.Equal(1, ABConvert.ToInt32(true));
            Assert.Equal(1234.5d, ABConvert.ToDouble("1234.5"));
            // Text that cannot be parsed gives 0 rather than an exception.
            Assert.Equal(0d, ABConvert.ToDouble("abc"));
            Assert.Equal(7d, ABConvert.ToDouble((sbyte)7));
            // Integer types of any width are accepted, so a 1 held in an sbyte or a ulong reads as
            // true. The text "0" reads as false.
            Assert.True(ABConvert.ToBoolean((sbyte)1));
            Assert.True(ABConvert.ToBoolean((ulong)1));
            Assert.True(ABConvert.ToBoolean("True"));
            Assert.False(ABConvert.ToBoolean("0"));
        }

        [Fact]
        public void GuidsAreWrittenInTheDForm()
        {
            Guid g = Guid.NewGuid();
            string d = ABConvert.ToString(g);
            // ToString of a Guid must give the hyphenated D form, which is the form the data layer
            // reads back.
            Assert.Equal(g.ToString("D"), d);
            Guid parsed;
            Assert.True(Guid.TryParseExact(d, "D", out parsed));
            Assert.Equal(g, ABConvert.ToGuid(d));
            // ToGuid also accepts the text in upper case and wrapped in single quotes.
            Assert.Equal(g, ABConvert.ToGuid("'" + d.ToUpperInvariant() + "'"));
            Assert.Equal(Guid.Empty, ABConvert.ToGuid("not a guid"));
            Assert.True(Guid.TryParseExact(ABConvert.NewGuid(), "D", out parsed));

            Assert.True(AbValidateData.IsValidGUID(d));
            // IsValidGUID rejects Guid.Empty and the N form without hyphens, so only non-empty
            // D-form text passes.
            Assert.False(AbValidateData.IsValidGUID(Guid.Empty.ToString()));
            Assert.False(AbValidateData.IsValidGUID(g.ToString("N")));
            // Anything after a valid GUID makes the whole text invalid, so the check covers the
            // full string and not just a prefix.
            Assert.False(AbValidateData.IsValidGUID(d + "' or '1'='1"));
        }

        [Fact]
        public void DatesKeepTheirClockAndAreMarkedUtc()
        {
            DateTime now = new DateTime(2024, 4, 1, 10, 30, 15, DateTimeKind.Local);
            // A local time keeps its clock reading but comes back marked Utc, with no offset
            // applied.
            DateTime dt = ABConvert.ToDateTime(now);
            Assert.Equal(DateTimeKind.Utc, dt.Kind);
            Assert.Equal("2024-04-01 10:30:15", ABConvert.ToDateTimeString(now));

            // Every form, including the ones with Z or +05:30, is expected to read as the same
            // wall-clock time marked Utc. The offset is therefore dropped, not converted.
            foreach (string text in new[] { "2024-04-01 10:30:15", "2024-04-01T10:30:15", "2024-04-01T10:30:15Z", "2024-04-01T10:30:15+05:30" })
            {
                DateTime read = ABConvert.ToDateTimeFromString(text, "");
                Assert.Equal(DateTimeKind.Utc, read.Kind);
                Assert.Equal(new DateTime(2024, 4, 1, 10, 30, 15), read);
            }
            // With an explicit format the day comes first. An empty format string lets the parser
            // choose among the forms tried above.
            Assert.Equal(new DateTime(2024, 4, 1), ABConvert.ToDateTimeFromString("01-04-2024", "dd-MM-yyyy"));
            Assert.Equal(new DateTime(2024, 4, 1), ABConvert.ToDateTimeFrom_DDMMYYYY("01/04/2024"));
            Assert.Equal(ABConvert.DBMinimumDate, ABConvert.ToDateTimeFromString("", ""));
            // Both empty text and a month of 31 give DBMinimumDate instead of throwing.
            Assert.Equal(ABConvert.DBMinimumDate, ABConvert.ToDateTimeFromString("31-31-2024", ""));

            // DayEnd takes text and returns text set to the last second of that day. DayStart
            // drops the clock part of a DateTime.
            Assert.Equal("2024-04-01 23:59:59", ABConvert.ToDateTime_DayEnd("2024-04-01 10:30:15"));
            Assert.Equal(new DateTime(2024, 4, 1), ABConvert.ToDateTime_DayStart(now));
            Assert.Equal(new DateTime(2024, 2, 29), ABConvert.ToMonthEndDate(2024, 2));
            // A month past 12 rolls into the next year: month 15 of one year gives the last day of
            // the third month of the following year.
            Assert.Equal(new DateTime(2025, 3, 31), ABConvert.ToMonthEndDate(2024, 15));
            // The GSTN form is day, month and year joined with hyphens.
            Assert.Equal("01-04-2024", ABConvert.ToDateTimeStringGSTN(now));
            Assert.Equal("2024-04-01 10:30:15", ABConvert.ToString(now));
            // ToString and ToDateTime round-trip a DateTime to the second.
            Assert.Equal(now, ABConvert.ToDateTime(ABConvert.ToString(now)));
        }

        /// <summary>
        /// Builds a new two-row table with one column of each type the JSON converters handle. The
        /// first row puts quotes and a non-ASCII character in its text; the second puts DBNull in
        /// the string and date columns.
        /// </summary>
        private static DataTable SampleTable()
        {
            DataTable dt = new DataTable("Table");
            dt.Columns.Add("id", typeof(Guid));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("qty", typeof(int));
            dt.Columns.Add("amount", typeof(double));
            dt.Columns.Add("vdate", typeof(DateTime));
            dt.Columns.Add("active", typeof(bool));
            dt.Rows.Add(Guid.NewGuid(), "Item \"A\" €", 2, 100d, new DateTime(2024, 4, 1), true);
            dt.Rows.Add(Guid.NewGuid(), DBNull.Value, 3, 10.25d, DBNull.Value, false);
            return dt;
        }

        [Fact]
        public void EmptyDataSets()
        {
            // A null DataSet, a DataSet with no tables, and one whose only table has no rows all
            // count as empty.
            Assert.True(ABConvert.IsEmptyDataSet(null));
            Assert.True(ABConvert.IsEmptyDataSet(new DataSet()));
            DataSet ds = new DataSet();
            ds.Tables.Add(new DataTable());
            Assert.True(ABConvert.IsEmptyDataSet(ds));
            Assert.True(AbValidateData.IsNotValidDataSet(ds));
            ds.Tables.Clear();
            ds.Tables.Add(SampleTable());
            Assert.False(ABConvert.IsEmptyDataSet(ds));
            // IsNotValidDataSet can also be called as an extension method on a DataSet.
            Assert.False(ds.IsNotValidDataSet());
        }

        [Fact]
        public void DataTableJsonRoundTrip()
        {
            DataTable dt = SampleTable();
            string json = ABConvert.DataTableToJSon(dt);
            DataTable back = ABConvert.JsonToDataTable(json);
            Assert.Equal(2, back.Rows.Count);
            // Values read back pass through ABConvert, so the asserts hold whatever column types
            // JsonToDataTable chooses.
            Assert.Equal(dt.Rows[0]["id"], ABConvert.ToGuid(back.Rows[0]["id"]));
            Assert.Equal("Item \"A\" €", ABConvert.ToString(back.Rows[0]["name"]));
            // A null cell comes back as DBNull, not as an empty string.
            Assert.Equal(DBNull.Value, back.Rows[1]["name"]);
            Assert.Equal(3, ABConvert.ToInt32(back.Rows[1]["qty"]));
            Assert.Equal(10.25d, ABConvert.ToDouble(back.Rows[1]["amount"]));
            Assert.Equal(100d, ABConvert.ToDouble(back.Rows[0]["amount"]));
            Assert.Equal(new DateTime(2024, 4, 1), ABConvert.ToDateTime(back.Rows[0]["vdate"]));
            Assert.True(ABConvert.ToBoolean(back.Rows[0]["active"]));
            // Text that is not JSON, and empty text, both give null rather than an empty table.
            Assert.Null(ABConvert.JsonToDataTable("not json"));
            Assert.Null(ABConvert.JsonToDataTable(""));
        }

        [Fact]
        public void ClassJsonRoundTrip()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "done", "[]", "extn");
            ret.IDValue = "id-1";
            ret.DocumentFile = new byte[] { 1, 2, 3 };
            // AddError joins the step and the message as "step: failed", which is the form the
            // Errors list is compared with below.
            ret.AddError("step", "failed");
            ABServiceRetObject back = ABConvert.JsonToClass(typeof(ABServiceRetObject), ABConvert.ClassToJson(ret)) as ABServiceRetObject;
            Assert.NotNull(back);
            Assert.Equal(APIReturnCode.OK, back.ReturnCode);
            Assert.Equal("done", back.Message);
            Assert.Equal("extn", back.JsonDataTableExtn);
            Assert.Equal("id-1", back.IDValue);
            // The byte array keeps its values through the JSON trip.
            Assert.Equal(new byte[] { 1, 2, 3 }, back.DocumentFile);
            Assert.Equal(new List<string> { "step: failed" }, back.Errors);

            DataSet ds = new DataSet();
            ds.Tables.Add(SampleTable());
            DataSet dsBack = ABConvert.JsonToClass(typeof(DataSet), ABConvert.ClassToJson(ds)) as DataSet;
            Assert.Equal(2, dsBack.Tables[0].Rows.Count);
            // Broken JSON gives null instead of throwing.
            Assert.Null(ABConvert.JsonToClass(typeof(ABServiceRetObject), "{broken"));

            // The same flag goes to DataSetToString and StringToDataSet, so the text is read the
            // way it was written.
            string xml = ABConvert.DataSetToString(ds, true);
            Assert.Equal(2, ABConvert.StringToDataSet(xml, true).Tables[0].Rows.Count);
        }

        [Fact]
        public void HeaderEncryptDecryptRoundTrip()
        {
            headerInfo header = new headerInfo
            {
                apikey = "key",
                username = "user@example.com",
                password = ABConvert.EncryptPassword("s3cret pässword"),
                enterprise_id = Guid.NewGuid().ToString(),
                company_id = Guid.NewGuid().ToString(),
                user_id = Guid.NewGuid().ToString(),
                client_date_time = "2024-04-01 10:30:15",
            };
            // The header is turned into JSON first, and that JSON is encrypted as a single token.
            // The plain user name must not appear in the token.
            string token = ABConvert.EncryptWebRequest(ABConvert.ClassToJson(header));
            Assert.DoesNotContain("user@example.com", token);
            // Two encryptions of the same JSON give different tokens, so tokens cannot be compared
            // to match headers.
            Assert.NotEqual(token, ABConvert.EncryptWebRequest(ABConvert.ClassToJson(header)));

            // DecryptWebRequest returns the JSON, and JsonToClass turns it back into a headerInfo.
            headerInfo back = ABConvert.JsonToClass(typeof(headerInfo), ABConvert.DecryptWebRequest(token)) as headerInfo;
            Assert.NotNull(back);
            Assert.Equal(header.username, back.username);
            Assert.Equal(header.company_id, back.company_id);
            Assert.Equal(header.client_date_time, back.client_date_time);
            // The password was encrypted on its own before the header was, so it still needs
            // DecryptPassword after the header is opened.
            Assert.Equal("s3cret pässword", ABConvert.DecryptPassword(back.password));

            // A URL-encoded token whose '+' came back as spaces still opens.
            Assert.Equal("abc", ABConvert.DecryptWebRequest(ABConvert.EncryptWebRequest("abc").Replace('+', ' ')));

            // One password always gives the same text, so it can be compared in SQL.
            Assert.Equal(ABConvert.EncryptPassword("pw"), ABConvert.EncryptPassword("pw"));
            Assert.NotEqual(ABConvert.EncryptPassword("pw"), ABConvert.EncryptPassword("pw2"));

            // What is no token of ours gives nothing.
            Assert.Equal("", ABConvert.DecryptPassword("plain text"));
            // An empty token gives empty text.
            Assert.Equal("", ABConvert.DecryptWebRequest(""));
            // Encrypt and Decrypt are a separate pair from the request and password methods.
            Assert.Equal("data", ABConvert.Decrypt(ABConvert.Encrypt("data")));
        }

        [Fact]
        public void TextHelpers()
        {
            // LeftString and RightString take that many characters from their own end of the text.
            // A null string gives empty text.
            Assert.Equal("ab", ABConvert.LeftString("abc", 2));
            Assert.Equal("bc", ABConvert.RightString("abc", 2));
            Assert.Equal("", ABConvert.LeftString(null, 2));
            // PadLeft fills on the right of the text and PadRight fills on the left, as these
            // asserts expect.
            Assert.Equal("ab..", ABConvert.PadLeft("ab", 4, "."));
            Assert.Equal("..ab", ABConvert.PadRight("ab", 4, "."));
            // Letters count in base 26 with A as 1, so AB is 1 × 26 + 2 = 28.
            Assert.Equal(28, ABConvert.GetExcelColumnNumber("AB"));
            Assert.Equal("Apr", ABConvert.GetMonthName(4, true));
            // State code 27 maps to that name, and the upper-case name maps back to the code as
            // text.
            Assert.Equal("Maharashtra", ABConvert.ToStateName(27, true));
            Assert.Equal("27", ABConvert.ToStateCode("MAHARASHTRA"));
            Assert.Equal(26d, ABConvert.ToDouble(ABConvert.StringEvaluation("(BASIC+DA)*10/100", new Dictionary<string, double> { { "BASIC", 200 }, { "DA", 60 } })));
            // Escape sequences in the text become the characters they encode.
            Assert.Equal("é", ABConvert.StringToUnicode("\\u00e9"));
            bool exceeded;
            byte[] bytes = new byte[] { 0, 200, 255, 65 };
            // The bytes 0 and 255 are included so the string round trip is tested at both ends of
            // the byte range.
            Assert.Equal(bytes, ABConvert.StringToByteArray(ABConvert.ByteArrayToString(bytes), 0, out exceeded));
            Assert.Equal("x", ABConvert.GZipDecompress(ABConvert.GZipCompress("x")));
        }
    }
}
