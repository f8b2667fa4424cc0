/*
 * Turns loosely typed values (objects, strings, JSON, XML, data rows, images, byte arrays) into
 * typed results, and most helpers return a fallback such as 0, an empty string, null or
 * DBMinimumDate instead of throwing. DBMinimumDate is the shared "no date" value: ToDateTime and
 * ToDateTimeFromString produce it on failure, and the ToDateTimeString overloads turn it back into
 * an empty string. GetDate tries a list of patterns and formats its first match through
 * ToDateTimeString, which ToDateTimeFromString relies on as its last resort. StringEvaluation
 * substitutes named numbers into a formula and evaluates it through a DataTable expression column.
 * The private ToByteArray serves both FileToByteArray and DataSetToByteArray with a shared size
 * cap, and GetFilePath builds and creates folders below the directory that
 * GetServiceExecutionDirectory finds.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Web.Hosting;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
namespace Integration
{
	/// <summary>
	/// Derives from UriTypeConverter, but every member here is static and called through the class
	/// name, and nothing here overrides the base converter.
	/// </summary>
	public class IntegrationConvert : UriTypeConverter
	{
		/// <summary>
		/// Smallest value SQL Server's datetime accepts, used throughout as the "no date" result.
		/// It is a static field rather than readonly, so assigning it changes what every date
		/// helper treats as empty.
		/// </summary>
		public static DateTime DBMinimumDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

		public const string Currency_Credit = "Cr";
		public const string Currency_Debit = "Dr";
		/// <summary>
		/// Delimiter that ObjectToString writes between the type name, field names and field
		/// values, and that StringToObject splits on; a field value containing this text would
		/// shift every later name/value pair.
		/// </summary>
		public const string SEPERATOR = "########";
		public static string ENUM_TAG_COLUMN_NAME = "Id";
		public static string ENUM_DISPLAY_COLUMN_NAME = "Description";
		public const string SEPERATOR_PIPE = "|";
		public const string SEPERATOR_COMMA = ",";
		/// <summary>
		/// Its MD5 hash becomes the TripleDES key for both Encrypt and Decrypt, so changing it
		/// leaves earlier ciphertext unreadable, and Decrypt then hands such input back unchanged.
		/// </summary>
		public const string EncryptionKeyString = "ENCRYPTION_KEY_PLACEHOLDER";
		public const string TEXTLIST_SELECTION_CONFIG_FILE = "AbUserControlSelectionConfiguration.xml";
		public static int MaxArrayLength = 100485760;
		/// <summary>
		/// The one exact pattern ToDateTime and ToDateTimeLocal try first on strings and the
		/// pattern ToDateTimeString writes, so text produced here parses back without loss.
		/// </summary>
		public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// The zeros are not date format specifiers and are copied literally, so formatting any
		/// value with this pattern gives midnight text whatever its time of day.
		/// </summary>
		public const string DATE_FORMAT = "yyyy-MM-dd 00:00:00";

		public static string DefaultDateMask = "dd/MM/yyyy";
		public static string DefaultTimeMask = "HH:mm";

		public static string DisplayDateFormat { get; set; } = "dd MMM yyyy";

        #region To String Conversions
        /// <summary>
        /// A null argument gives an empty string rather than an exception; LeftString, RightString,
        /// IsNumeric and the formula substitution all depend on this.
        /// </summary>
        public static string ToString(object obj)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			return obj.ToString();
		}
		/// <summary>
		/// Strips double quotes and doubles single quotes, so a"b'c becomes ab''c, which matches
		/// the quote doubling used in single-quoted literals.
		/// </summary>
		public static string ToProperString(object obj)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			return obj.ToString().Replace("\"", "").Replace("'", "''");
		}
		#endregion

		#region Language Conversion Supporting

		/// <summary>
		/// Normalises separators first ('T' to a space, '-' and '.' to '/') and then tries ten
		/// exact patterns in order: day-first, month-first, two-digit years, then year-first. The
		/// first match that is not DBMinimumDate is returned as yyyy-MM-dd HH:mm:ss, and no match
		/// gives an empty string. For example, "2021-03-04T10:20:30" becomes "2021/03/04 10:20:30".
		/// Every day- and month-first pattern fails at the third character, and yyyy/MM/dd HH:mm:ss
		/// gives "2021-03-04 10:20:30". Ambiguous text such as "04/03/2021" is read day-first as 4
		/// March. ParseExact with a null provider maps '/' to the current culture's date separator.
		/// </summary>
		public static string GetDate(object objDate)
		{
			string strDate = ToString(objDate);
			if (string.IsNullOrWhiteSpace(strDate))
			{
				return "";
			}

			string actual = strDate;
			strDate = actual.Replace("T", " ");
			strDate = strDate.Replace("-", "/").Replace(".", "/");
			string Hrs = "";
			string Hrss = "";
			// Time patterns are appended only when a space is present. The second half of the list
			// accepts hours and minutes without seconds, and with no space both halves are the
			// same date-only patterns.
			if (strDate.Contains(" "))
			{
				Hrs = " HH:mm:ss";
				Hrss = " HH:mm";
			}

			List<string> lstformate = new List<string> { "dd/MM/yyyy" + Hrs, "MM/dd/yyyy" + Hrs, "dd/MM/yy" + Hrs, "MM/dd/yy" + Hrs, "yyyy/MM/dd" + Hrs
                                                        ,"dd/MM/yyyy" + Hrss, "MM/dd/yyyy" + Hrss, "dd/MM/yy" + Hrss, "MM/dd/yy" + Hrss, "yyyy/MM/dd" + Hrss};


			foreach (string dateformat in lstformate)
			{
				try
				{
					// A value equal to DBMinimumDate counts as no match, so the loop moves on to
					// the next pattern instead of returning the sentinel.
					if (DBMinimumDate != (System.DateTime.ParseExact(strDate, dateformat, null)))
					{
						return ToDateTimeString(System.DateTime.ParseExact(strDate, dateformat, null));

					}
				}
				catch
				{ }

			}
			return "";

		}
		#endregion
		/// <summary>
		/// Walks a dotted path such as "Root.Name" one level per token. At each level only the
		/// first node whose name equals the token is followed, and same-named siblings after it are
		/// ignored. When tokens run out, or the matched node has no children, the matched node's
		/// first child value is returned. For example, "Root.Name" on
		/// &lt;Root&gt;&lt;Name&gt;X&lt;/Name&gt;&lt;/Root&gt; gives "X". A missing name at any
		/// level gives an empty string.
		/// </summary>
		public static string GetXMLNodeValue(XmlNodeList nodes, string node_path)
		{
			if (nodes == null || nodes.Count <= 0)
			{
				return string.Empty;
			}
			string[] xmlTokens = node_path.Split('.');
			foreach (XmlNode node in nodes)
			{
				if (node.Name == xmlTokens[0])
				{
					if (node.HasChildNodes && xmlTokens.Length > 1)
					{
						// Rebuilds the path without its first token, so "a.b.c" becomes "b.c" for
						// the recursive call on the children.
						string childPath = "";
						for (int i = 1; i < xmlTokens.Length; i++)
						{
							childPath = childPath + xmlTokens[i] + ".";
						}
						childPath = childPath.TrimEnd('.');
						return IntegrationConvert.GetXMLNodeValue(node.ChildNodes, childPath);
					}
					else
					{
						return node.FirstChild == null ? string.Empty : node.FirstChild.Value;
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Fixed English names that do not depend on culture; any month outside 1 to 12 gives an
		/// empty string.
		/// </summary>
		public static string GetMonthName(int Month, bool ShortName = true)
		{
			switch (Month)
			{
				case 1: return ShortName ? "Jan" : "January";
				case 2: return ShortName ? "Feb" : "February";
				case 3: return ShortName ? "Mar" : "March";
				case 4: return ShortName ? "Apr" : "April";
				case 5: return ShortName ? "May" : "May";
				case 6: return ShortName ? "Jun" : "June";
				case 7: return ShortName ? "Jul" : "July";
				case 8: return ShortName ? "Aug" : "August";
				case 9: return ShortName ? "Sep" : "September";
				case 10: return ShortName ? "Oct" : "October";
				case 11: return ShortName ? "Nov" : "November";
				case 12: return ShortName ? "Dec" : "December";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Writes each UTF-16 character of the normalised word as its code in five digits,
		/// separated by spaces, so "Ab" becomes "00065 00098". The cast to short makes characters
		/// above 32767 negative, so U+FFFF is written as "-00001". A null word throws.
		/// </summary>
		public static string EncodeString(string word)
		{
			string encodedWord = string.Empty;
			foreach (char ch in word.Normalize().ToCharArray())
			{
				encodedWord += ((short)ch).ToString("00000");
				encodedWord += " ";
			}
			return encodedWord.Trim().Normalize();
		}



		#region DataRow To DataTable To Dataset Converions

		/// <summary>
		/// Null or no rows gives null, because CopyToDataTable throws on an empty source since it
		/// takes the schema from the rows.
		/// </summary>
		public static DataTable ToDataTable(DataRow[] drArray)
		{
			if (drArray == null || drArray.Length == 0)
			{
				return null;
			}
			return drArray.CopyToDataTable();
		}
		#endregion

		#region Mathematical Conversions
		/// <summary>
		/// Upper-cases the formula, replaces each key with its value, then turns every remaining
		/// run of letters and digits into 0, except IIF. The result is evaluated by EvalExpression.
		/// For example, "a*2+b" with A = 3 becomes "3*2+B", then "3*2+0", which evaluates to 6 and
		/// returns "6". A blank formula gives "0", and any evaluation failure also gives "0".
		/// </summary>
		public static string StringEvaluation(string formula, Dictionary<string, double> Values = null)
		{
			if (string.IsNullOrWhiteSpace(formula))
			{
				return "0";
			}

			formula = formula.ToUpper();

			if (Values != null && Values.Count > 0)
			{
				// Keys are substituted longest first, from five characters down to one, so with
				// keys AB and A the text AB is replaced before A can touch it. Keys longer than
				// five characters are not substituted here and are zeroed by the loop below.
				for (int i = 5; i >= 1; i--)
				{
					foreach (string key in Values.Keys)
					{
						if (key.ToUpper().Trim().Length == i)
						{
							formula = formula.Replace(key.ToUpper().Trim(), ToString(Values[key]));
						}
					}
				}
			}
			bool processNotComplete = true;
			// Each pass finds the first letter, takes the whole word that starts there and
			// rewrites the formula, then restarts the scan from the beginning. Passes continue
			// until no letter is left.
			while (processNotComplete)
			{
				processNotComplete = false;
				int iCount = 0;
				foreach (char ch in formula)
				{
					if (IsAlphabet(ch))
					{
						processNotComplete = true;
						string strWord = string.Empty;

						// The word grows while characters are letters or digits, so "X1" is taken
						// as a single word.
						for (int i = iCount; i < formula.Length; i++)
						{
							if (!IsAlphabet(formula[i]) && !char.IsDigit(formula[i]))
							{
								break;
							}
							strWord += formula[i];
						}
						if (strWord.ToUpper() == "IIF")
						{

							// "#@$" has no letters, so the masked IIF survives every later pass,
							// and it is turned back into IIF just before evaluation.
							formula = formula.Replace(strWord, "#@$");
							break;
						}

						formula = formula.Replace(strWord, "0");
						// Leaving the foreach is required because it still walks the old string
						// and iCount would no longer line up with the rewritten formula.
						break;
					}
					iCount = iCount + 1;
				}

				if (!processNotComplete)
				{
					break;
				}
			}
			object result = null;
			try
			{
				formula = formula.Replace("#@$", "IIF");
				result = EvalExpression(formula);
			}
			catch
			{
				new Exception("Incorrect Formula: " + formula);
				return "0";
			}
			if (result == null)
			{
				return string.Empty;
			}
			return result.ToString();
		}
		/// <summary>
		/// Builds a one-column table whose column is computed from the expression. Adding a row
		/// makes the DataTable evaluate it, so DataColumn expression syntax such as IIF(cond, a, b)
		/// and arithmetic works here. "3*2+0" reads back as 6.
		/// </summary>
		static double EvalExpression(string expression)
		{
			if (string.IsNullOrWhiteSpace(expression))
			{
				return 0;
			}
			DataTable table = new DataTable();
			table.Columns.Add("Expr", typeof(double), expression);
			table.Rows.Add(table.NewRow());
			return ToDouble(table.Rows[0]["Expr"]);
		}
		/// <summary>
		/// Upper-cases the character and accepts only codes 65 to 90, so ASCII letters count while
		/// digits, operators and accented letters do not.
		/// </summary>
		static bool IsAlphabet(char ch)
		{
			return (ch.ToString().ToUpper()[0] >= 65 && ch.ToString().ToUpper()[0] <= 90);
		}
		#endregion

		#region General
		/// <summary>
		/// Only the first table is checked, so a set whose first table is empty counts as empty
		/// even if a later table has rows.
		/// </summary>
		public static bool IsEmptyDataSet(DataSet dataSet)
		{
			if (dataSet == null || dataSet.Tables.Count <= 0 || dataSet.Tables[0].Rows.Count <= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The word is escaped so regex characters in it match literally, and it must stand between
		/// word boundaries, ignoring case. Replacing "rate" in "Rate*rates" changes only "Rate".
		/// ReplaceWith is not escaped, so a '$' in it is read as a substitution.
		/// </summary>
		public static string ReplaceWholeWord(string Original, string WordToFind, string ReplaceWith)
		{
			string pattern = String.Format(@"\b{0}\b", Regex.Escape(WordToFind));
			string ret = Regex.Replace(Original, pattern, ReplaceWith, RegexOptions.IgnoreCase);
			return ret;
		}


		/// <summary>
		/// Rounds to decimal_digit places with Math.Round's default round-half-to-even and then
		/// forces the last kept digit to be even. A whole result or an even last digit is returned
		/// as is. For a positive amount an odd last digit is raised by one unit: 12.37 with 2
		/// digits gives 37, which is odd, so the result is 12.38, while 12.36 stays. With 1 digit,
		/// 1.25 first rounds to 1.2, and since 2 is even it stays.
		/// </summary>
		public static double ToEvenRoundOff(double amount, int decimal_digit)
		{
			if (amount == 0)
			{
				return amount;
			}

			amount = Math.Round(amount, decimal_digit);

			double valToRoundOff = Math.Round(amount % 1, decimal_digit);
			if (valToRoundOff == 0)
				return amount;

			double factor = Math.Pow(10, decimal_digit);
			valToRoundOff = Math.Round(valToRoundOff * factor, 0);
			// separating last decimal digit to check odd (Resolving 2.855 roundoff problem)
			if ((valToRoundOff % 2) == 0)
			{
				return amount;
			}
			// Adding 1/factor moves an odd last digit to the next even one, and the second Round
			// clears binary leftovers such as 12.379999.
			amount = amount + (1 / factor);
			amount = Math.Round(amount, decimal_digit);
			return amount;
		}
        #endregion

        #region Primitive Conversions

        #region Double
        public static double ToDouble(string strInput)
		{
			double outValue = 0;
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return outValue;
			}
			try
			{
				return (Convert.ToDouble(strInput));
			}
			catch (Exception)
			{
				return outValue;
			}
		}
		/// <summary>
		/// Goes through ToString, so a DBNull value becomes an empty string and then 0, and boxed
		/// numbers pass through their culture-formatted text.
		/// </summary>
		public static double ToDouble(object objInput)
		{
			double outValue = 0;
			if (objInput == null)
			{
				return outValue;
			}
			try
			{
				return IntegrationConvert.ToDouble(objInput.ToString());
			}
			catch (Exception)
			{
				return outValue;
			}
		}
		/// <summary>
		/// An argument already typed as double binds to this overload instead of the object one and
		/// skips the text round trip.
		/// </summary>
		public static double ToDouble(double objInput)
		{
			return objInput;
		}
		#endregion

		#region Unsigned Integer
		/// <summary>
		/// Accepts integer text only, so "1.5" and "-1" both give 0, as does any value outside the
		/// uint range.
		/// </summary>
		public static uint ToUInt32(string strInput)
		{
			uint outValue = 0;
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return outValue;
			}

			try
			{
				return (Convert.ToUInt32(strInput));
			}
			catch (Exception)
			{
				return outValue;
			}
		}
		public static uint ToUInt32(object objInput)
		{
			uint outValue = 0;
			if (objInput == null)
			{
				return outValue;
			}

			try
			{
				return IntegrationConvert.ToUInt32(objInput.ToString());
			}
			catch (Exception)
			{
				return outValue;
			}
		}
        #endregion
        #region Integer
        /// <summary>
        /// Parses as a double first and then rounds to the nearest integer, with halves going to
        /// the even neighbour: "12.7" gives 13, "2.5" gives 2 and "3.5" gives 4. Values outside the
        /// int range give 0.
        /// </summary>
        public static int ToInt32(string strInput)
		{
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return 0;
			}
			try
			{
				return (Convert.ToInt32(Convert.ToDouble(strInput)));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Unlike the string overload, a boxed string must be integer text, so "12.7" gives 0,
		/// while a boxed double 12.7 is rounded to 13. Null, DBNull and blank text give 0.
		/// </summary>
		public static int ToInt32(object obj)
		{
			try
			{
				if (obj == null || string.IsNullOrWhiteSpace(obj.ToString()))
				{
					return 0;
				}
				return (Convert.ToInt32(obj));
			}
			catch (Exception)
			{
				return 0;
			}
		}
		public static int ToInt32(int obj)
		{
			return obj;
		}
        #endregion
        #region Long Integer
        /// <summary>
        /// Integer text only, so "12.7" gives 0; the object overload below converts through
        /// ToString and follows the same rule.
        /// </summary>
        public static long ToInt64(string strInput)
		{
			long outValue = 0;
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return outValue;
			}
			try
			{
				return (Convert.ToInt64(strInput));
			}
			catch (Exception)
			{
				return outValue;
			}
		}
		public static long ToInt64(object objInput)
		{
			long outValue = 0;
			if (objInput == null)
			{
				return outValue;
			}
			try
			{
				return IntegrationConvert.ToInt64(objInput.ToString());
			}
			catch (Exception)
			{
				return outValue;
			}
		}
        #endregion
        #endregion

        #region Non-Primitive Conversions
        /// <summary>
        /// Accepts only a Guid or a string. Any other runtime type falls through to Guid.Empty, and
        /// a malformed string is caught and also gives Guid.Empty.
        /// </summary>
        public static Guid ToGuid(object objGuid)
		{
			try
			{
				if (objGuid == null)
				{
					return Guid.Empty;
				}
				if (objGuid.GetType() == typeof(Guid))
				{
					return (Guid)objGuid;
				}
				else if (objGuid.GetType() == typeof(string))
				{
					if (string.IsNullOrWhiteSpace(objGuid.ToString()))
					{
						return Guid.Empty;
					}
					return new Guid(objGuid.ToString());
				}
			}
			catch (Exception)
			{
				return Guid.Empty;
			}
			return Guid.Empty;
		}
		public static Guid ToGuid(Guid objGuid)
		{
			return objGuid;
		}
		#endregion

		#region Json Conversions
		/// <summary>
		/// DataContractJsonSerializer needs a type it can serialise, for example one marked with
		/// data contract attributes. Blank input and any read failure both give null.
		/// </summary>
		public static object JsonToClass(Type type, string strInput)
		{
			String outValue = string.Empty;
			Object instance = null;
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return instance;
			}
			try
			{
				DataContractJsonSerializer ddjs = new DataContractJsonSerializer(type);
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strInput)))
				{
					instance = ddjs.ReadObject(stream);
				}
			}
			catch (Exception)
			{
				return instance;
			}
			return instance;
		}
		/// <summary>
		/// DataContractJsonSerializer writes a dictionary as an array of Key/Value objects, so {a:
		/// b} comes out as [{"Key":"a","Value":"b"}]. JsonToDictionary reads that same shape.
		/// </summary>
		public static string DictionaryToJson(Dictionary<string, string> dicInput)
		{
			if (dicInput == null)
			{
				return string.Empty;
			}
			DataContractJsonSerializer ddjs = new DataContractJsonSerializer(typeof(Dictionary<string, string>));
			string outValue = string.Empty;
			using (MemoryStream stream = new MemoryStream())
			{
				ddjs.WriteObject(stream, dicInput);
				outValue = Encoding.UTF8.GetString(stream.ToArray());
			}
			return outValue;
		}
		/// <summary>
		/// Reads the Key/Value array shape that DictionaryToJson writes; blank input and any read
		/// failure give null.
		/// </summary>
		public static Dictionary<string, string> JsonToDictionary(string strInput)
		{
			String outValue = string.Empty;
			Dictionary<string, string> instance = null;
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return instance;
			}
			try
			{
				DataContractJsonSerializer ddjs = new DataContractJsonSerializer(typeof(Dictionary<string, string>));
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strInput)))
				{
					instance = (Dictionary<string, string>)ddjs.ReadObject(stream);
				}
			}
			catch (Exception)
			{
				return null;
			}
			return instance;
		}
		/// <summary>
		/// Json.NET writes a table as an array with one object per row, keyed by column name.
		/// </summary>
		public static string DataTableToJSon(DataTable dataTable)
		{
			return (JsonConvert.SerializeObject(dataTable));
		}
		/// <summary>
		/// Untyped deserialisation returns Json.NET tokens (objects, arrays or values), which
		/// ClassToJson writes back as they stand. Only JsonException is caught, so other failures
		/// reach the caller.
		/// </summary>
		public static dynamic JsonToDynamicObject(string strJson)
		{
			if (string.IsNullOrWhiteSpace(strJson))
			{
				return null;
			}
			try
			{
				return JsonConvert.DeserializeObject(strJson);
			}
			catch (JsonException)
			{
				return null;
			}
		}
		/// <summary>
		/// Expects an array of flat row objects like the one DataTableToJSon writes, and any
		/// failure gives null.
		/// </summary>
		public static DataTable JsonToDataTable(string strJson)
		{
			if (string.IsNullOrWhiteSpace(strJson))
			{
				return null;
			}
			try
			{
				return (DataTable)JsonConvert.DeserializeObject(strJson, typeof(DataTable));
			}
			catch (Exception)
			{
				return null;
			}
		}
		#endregion

		#region Boolean Converions

		/// <summary>
		/// Accepts "true" or "false" in any case, and "1" as true; every other value, including
		/// "0", "yes" and blank text, gives false.
		/// </summary>
		public static bool ToBool(string strVal)
		{
			bool boolVal = false;
			try
			{
				if (!string.IsNullOrWhiteSpace(strVal))
				{
					if (string.Compare(strVal, bool.TrueString, true) == 0 || string.Compare(strVal, bool.FalseString, true) == 0)
					{
						boolVal = Convert.ToBoolean(strVal);
					}
					else if (string.Compare(strVal, "1", true) == 0)
					{
						boolVal = true;
					}
					else if (string.Compare(strVal, "true", true) == 0)
					{
						boolVal = true;
					}
				}
			}
			catch (Exception)
			{
				return boolVal;
			}
			return boolVal;
		}
		/// <summary>
		/// Goes through ToString, so boxed true gives "True" and the number 1 gives "1", both
		/// reading as true.
		/// </summary>
		public static bool ToBool(object obj)
		{
			bool boolVal = false;
			try
			{
				if (obj != null)
				{
					boolVal = ToBool(obj.ToString());
				}
			}
			catch (Exception)
			{
				return boolVal;
			}
			return boolVal;
		}
		#endregion


		#region DateTime Converions
		/// <summary>
		/// Only real DateTime values are formatted, as dd-MM-yyyy. Null gives the minimum date in
		/// the current culture's default format, while other types give that text with '/' replaced
		/// by '-'.
		/// </summary>
		public static string ToGSPDateTime(object objdate)
		{
			DateTime dtMinDateTime = DBMinimumDate;
			try
			{
				if (objdate == null)
				{
					return dtMinDateTime.ToString();
				}
				if (objdate.GetType() == typeof(System.DateTime))
				{
					return ToDateTime(objdate).ToString("dd-MM-yyyy");
				}
			}
			catch (Exception)
			{

			}

			return dtMinDateTime.ToString().Replace("/", "-");
		}
		/// <summary>
		/// Parses with ToDateTimeFromString, moves the value to midnight and formats it, so
		/// "2021-03-04 15:30:00" gives "2021-03-04 00:00:00". Text that cannot be parsed becomes
		/// DBMinimumDate, whose midnight is the sentinel itself, so the result is empty.
		/// </summary>
		public static string ToDateTime_DayStart(string strDateTime)
		{
			return ToDateTimeString(ToDateTime_DayStart(ToDateTimeFromString(strDateTime)));
		}

		public static string ToDateTime_DayEnd(string strDateTime)
		{
			return ToDateTimeString(ToDateTime_DayEnd(ToDateTimeFromString(strDateTime)));
		}
		/// <summary>
		/// Rebuilding from the date parts drops milliseconds and the Kind, which becomes
		/// Unspecified.
		/// </summary>
		public static DateTime ToDateTime_DayStart(DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
		}

		/// <summary>
		/// The end is 23:59:59 with no fraction, so a value at 23:59:59.5 on the same day compares
		/// later than it.
		/// </summary>
		public static DateTime ToDateTime_DayEnd(DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
		}


		/// <summary>
		/// object that contains the date , accepts object type DateTime,String
		/// </summary>
		/// <param name="utcDate"></param>
		/// <returns></returns>
		public static DateTime ToDateTime(object utcDate)
		{
			// A DateTime keeps its clock fields, is relabelled Utc without any conversion, and
			// loses its milliseconds. Strings must match yyyy-MM-dd HH:mm:ss exactly; otherwise
			// the catch retries MM/dd/yyyy HH:mm:ss, so "03/04/2021 10:00:00" becomes 4 March,
			// with Kind Unspecified. Any other type, or text matching neither pattern, gives
			// DBMinimumDate.
			DateTime dtMinDateTime = DBMinimumDate;
			try
			{

				if (utcDate == null)
				{
					return dtMinDateTime;
				}
				if (utcDate.GetType() == typeof(System.DateTime))
				{
					dtMinDateTime = ((System.DateTime)utcDate);
					dtMinDateTime = new DateTime(dtMinDateTime.Year, dtMinDateTime.Month, dtMinDateTime.Day, dtMinDateTime.Hour, dtMinDateTime.Minute, dtMinDateTime.Second, DateTimeKind.Utc);
				}
				else if (utcDate.GetType() == typeof(System.String))
				{
					dtMinDateTime = System.DateTime.ParseExact(utcDate.ToString(), DATE_TIME_FORMAT, null);
					dtMinDateTime = new DateTime(dtMinDateTime.Year, dtMinDateTime.Month, dtMinDateTime.Day, dtMinDateTime.Hour, dtMinDateTime.Minute, dtMinDateTime.Second, DateTimeKind.Utc);
				}
			}
			catch (Exception)
			{
				try
				{
					dtMinDateTime = System.DateTime.ParseExact(utcDate.ToString(), "MM/dd/yyyy HH:mm:ss", null);
				}
				catch (Exception)
				{
					return dtMinDateTime;
				}
				return dtMinDateTime;
			}
			return dtMinDateTime;
		}

		/// <summary>
		/// Same parsing order as ToDateTime, but the result is labelled Unspecified, and no time
		/// zone conversion happens either way.
		/// </summary>
		public static DateTime ToDateTimeLocal(object dtdate)
		{
			DateTime dtMinDateTime = DBMinimumDate;
			try
			{
				if (dtdate == null)
				{
					return dtMinDateTime;
				}
				if (dtdate.GetType() == typeof(System.DateTime))
				{
					dtMinDateTime = ((System.DateTime)dtdate);
					dtMinDateTime = new DateTime(dtMinDateTime.Year, dtMinDateTime.Month, dtMinDateTime.Day, dtMinDateTime.Hour, dtMinDateTime.Minute, dtMinDateTime.Second, DateTimeKind.Unspecified);
				}
				else if (dtdate.GetType() == typeof(System.String))
				{
					dtMinDateTime = System.DateTime.ParseExact(dtdate.ToString(), DATE_TIME_FORMAT, null);
					dtMinDateTime = new DateTime(dtMinDateTime.Year, dtMinDateTime.Month, dtMinDateTime.Day, dtMinDateTime.Hour, dtMinDateTime.Minute, dtMinDateTime.Second, DateTimeKind.Unspecified);
				}
			}
			catch (Exception)
			{
				try
				{
					dtMinDateTime = System.DateTime.ParseExact(dtdate.ToString(), "MM/dd/yyyy HH:mm:ss", null);
				}
				catch (Exception)
				{
					return dtMinDateTime;
				}
				return dtMinDateTime;
			}
			return dtMinDateTime;
		}


		#endregion

		#region Image-Byte Conversions
		/// <summary>
		/// Reads the whole file. A maxSize of 0 means no limit. A missing or unreadable file gives
		/// null with the flag false, while a file over the limit gives null with the flag true.
		/// </summary>
		public static byte[] FileToByteArray(string filePath, int maxSize, out bool bLengthExceeded)
		{
			return ToByteArray(null, filePath, maxSize, out bLengthExceeded);
		}
		/// <summary>
		/// When both sources are given the DataSet wins, and it is written as XML with an inline
		/// schema so ByteArrayToDataSet can rebuild the column types. With maxSize 1024, a
		/// 2000-byte result becomes null and bLengthExceeded is set. Only 0 disables the check, so
		/// a negative maxSize marks every result as exceeded.
		/// </summary>
		static byte[] ToByteArray(DataSet ds, string FilePath, int maxSize, out bool bLengthExceeded)
		{
			bLengthExceeded = false;
			if (ds == null && string.IsNullOrWhiteSpace(FilePath))
			{
				return null;
			}

			byte[] filestream = null;
			try
			{
				if (ds != null)
				{
					MemoryStream ms = new MemoryStream();
					ds.WriteXml(ms, XmlWriteMode.WriteSchema);
					filestream = ms.ToArray();
					ms.Close();
				}
				else
				{
					if (!File.Exists(FilePath))
					{
						return null;
					}
					filestream = File.ReadAllBytes(FilePath);
				}
			}
			catch (Exception)
			{
				return null;
			}

			ds = null;
			if (maxSize != 0 && filestream != null)
				if (filestream.Count() > maxSize)
				{
					bLengthExceeded = true;
					filestream = null;
				}

			return filestream;
		}


		/// <summary>
		/// Re-encodes the picture as an uncompressed BMP whatever its source format, so a JPEG
		/// grows. It also disposes the caller's image, so the caller must not use obj after this
		/// call.
		/// </summary>
		public static string ToBase64String(System.Drawing.Image obj)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			using (var stream = new MemoryStream())
			{
				Bitmap bitmap = new Bitmap(obj);
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				byte[] byteArray = stream.ToArray();
				obj.Dispose();
				obj = null;
				bitmap.Dispose();
				bitmap = null;
				return Convert.ToBase64String(byteArray);
			}
		}
		/// <summary>
		/// A byte array is encoded as is and a string through its UTF-8 bytes, so "AB" gives
		/// "QUI=". Null, DBNull and any other type give an empty string.
		/// </summary>
		public static string ToBase64String(object obj)
		{
			if (obj == null || obj == DBNull.Value)
			{
				return string.Empty;
			}
			byte[] bytes = obj as byte[];
			if (bytes == null && obj is string)
			{
				bytes = System.Text.Encoding.UTF8.GetBytes((string)obj);
			}
			if (bytes == null)
			{
				return string.Empty;
			}
			return Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// GDI+ needs the source stream to stay open for the image's lifetime, so the stream is not
		/// disposed here. Invalid Base64 or bytes that are not an image throw to the caller.
		/// </summary>
		public static System.Drawing.Image Base64ToImage(string base64String)
		{
			if (string.IsNullOrWhiteSpace(base64String))
			{
				return null;
			}
			// Convert Base64 String to byte[]
			var ms = new MemoryStream(Convert.FromBase64String(base64String));
			{
				System.Drawing.Image image = Image.FromStream(ms);
				return image;
			}
		}
		/// <summary>
		/// Saves in the image's own raw format, so a PNG stays PNG bytes instead of being
		/// converted.
		/// </summary>
		public static byte[] ImageToByteArray(System.Drawing.Image image)
		{
			if (image == null)
			{
				return null;
			}
			System.Drawing.Imaging.ImageFormat imageFormat = new System.Drawing.Imaging.ImageFormat(image.RawFormat.Guid);
			MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, imageFormat);
			return memoryStream.ToArray();
		}

		#endregion

		#region DataRow Conversions

		/// <summary>
		/// Copies only column names and types from the first row's table, not constraints, keys or
		/// expressions. ImportRow keeps each row's values and row state. The result holds one table
		/// named "Table".
		/// </summary>
		public static DataSet RowsToDataSet(DataRow[] dataRows)
		{
			if (dataRows == null || dataRows.Length == 0)
			{
				return null;
			}
			DataSet result = new DataSet("RowToDataSet");

			DataTable table = new DataTable("Table");
			foreach (DataColumn column in dataRows[0].Table.Columns)
			{
				table.Columns.Add(column.ColumnName, column.DataType);
			}
			for (int i = 0; i < dataRows.Length; i++)
			{
				table.ImportRow(dataRows[i]);
			}
			result.Tables.Add(table);
			return result;
		}
		/// <summary>
		/// Single-row form of the method above, with the same schema copy into a new table named
		/// "Table".
		/// </summary>
		public static DataSet RowsToDataSet(DataRow dataRow)
		{
			if (dataRow == null)
			{
				return null;
			}
			DataSet result = new DataSet("RowToDataSet");

			DataTable table = new DataTable("Table");
			foreach (DataColumn column in dataRow.Table.Columns)
			{
				table.Columns.Add(column.ColumnName, column.DataType);
			}
			table.ImportRow(dataRow);
			result.Tables.Add(table);
			return result;
		}
		#endregion
		/// <summary>
		/// The "N" format with grouping turned off and '.' as the decimal point gives a plain
		/// fixed-decimal string: 1234.5 with 2 gives "1234.50", and -1234.567 with 2 gives
		/// "-1234.57".
		/// </summary>
		public static string GetFormatedNumeric(double dblvalue, int decimalPadding)
		{
			string strFormattedNumber = string.Empty;

			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalDigits = decimalPadding;
			nfi.NumberGroupSeparator = string.Empty;
			nfi.NumberDecimalSeparator = ".";
			nfi.CurrencyNegativePattern = 1;


			return string.Format(nfi, "{0:N}", dblvalue);
		}
		#region New Class object

		#region Guid Operation
		/// <summary>
		/// Lower-case hyphenated 36-character form, the same layout that EmptyGuid returns.
		/// </summary>
		public static string NewGuid()
		{
			return (Guid.NewGuid().ToString().ToLower());
		}
		public static string EmptyGuid
		{
			get
			{
				Guid guidEmpty = Guid.Empty;
				return (guidEmpty.ToString().ToLower());
			}
		}
		#endregion

		#region App Common Methods
		/// <summary>
		/// Starts from en-US but swaps in a fresh culture-independent date format with day-first
		/// short dates, so parsing "04/03/2021" with it gives 4 March. The short time pattern uses
		/// the 12-hour "hh" with no AM/PM designator, so 15:30 shows as "03:30". Only the currency
		/// symbol is taken from the given format.
		/// </summary>
		public static CultureInfo GetAbCulture(NumberFormatInfo baseCurrencyFormatInfo)
		{
			CultureInfo US = new CultureInfo("en-US");
			DateTimeFormatInfo dtfiUS = new DateTimeFormatInfo();
			dtfiUS.DateSeparator = "/";
			dtfiUS.ShortDatePattern = "dd/MM/yyyy";
			dtfiUS.ShortTimePattern = "hh:mm";
			dtfiUS.LongTimePattern = "HH:mm:ss";
			dtfiUS.FullDateTimePattern = "dd/MM/yyyy HH:mm:ss";
			US.DateTimeFormat = dtfiUS;

			if (baseCurrencyFormatInfo != null)
			{
				US.NumberFormat.CurrencySymbol = baseCurrencyFormatInfo.CurrencySymbol;
			}
			return US;
		}
		/// <summary>
		/// Multiplies and rounds to five places with halves away from zero. A zero factor is
		/// treated as 1, so the value passes through: 100 with factor 0.0125 gives 1.25.
		/// </summary>
		public static double ToBaseCurrency(double Value, double ConvFactor)
		{
			if (ConvFactor == 0)
			{
				ConvFactor = 1;
			}
			return (Math.Round(Value * ConvFactor, 5, MidpointRounding.AwayFromZero));
		}
		/// <summary>
		/// Divides and rounds to five places with halves to even, unlike ToBaseCurrency. A round
		/// trip is therefore not exact: 100 with factor 3 gives 33.33333, which converts back to
		/// 99.99999.
		/// </summary>
		public static double ToDocumentCurrency(double Value, double ConvFactor)
		{
			if (ConvFactor == 0)
			{
				ConvFactor = 1;
			}

			return (Math.Round(Value / ConvFactor, 5));
		}

		#endregion

		#region Conversion to serialize DataSet and DataTable
		/// <summary>
		/// Only strings are accepted, and they are parsed with the current culture. Any other type,
		/// including a real DateTime, reaches the catch through the throw below and gives
		/// DBMinimumDate. Text that parses to DateTime.MinValue is mapped to DBMinimumDate too.
		/// </summary>
		public static DateTime ToSerializeDate(object date)
		{
			DateTime dtMinDateTime = DBMinimumDate;
			try
			{
				if (date == null || string.IsNullOrWhiteSpace(date.ToString()))
				{
					return IntegrationConvert.DBMinimumDate;
				}
				if (date.GetType() == typeof(String))
				{
					dtMinDateTime = Convert.ToDateTime(date);
					if (dtMinDateTime == DateTime.MinValue)
					{
						dtMinDateTime = DBMinimumDate;
					}
				}
				else
				{
					throw new Exception(string.Format("Object of type {0} being casted to DateTime", date.GetType()));
				}
			}
			catch (Exception)
			{
				return dtMinDateTime;
			}
			return dtMinDateTime;
		}

		#endregion

		/// <summary>
		/// Decodes the bytes and stretches them to an exact 40 by 40 thumbnail, ignoring the aspect
		/// ratio, then saves it as JPEG. Empty input or data that cannot be decoded gives null.
		/// </summary>
		public static byte[] ToImageThumbnailArray(byte[] filestream)
		{
			byte[] imageBytes = null;
			if (filestream == null || filestream.Length == 0)
			{
				return imageBytes;
			}
			using (System.IO.MemoryStream localms = new System.IO.MemoryStream())
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(filestream))
				{
					try
					{
						using (System.Drawing.Image source = System.Drawing.Image.FromStream(ms, false, false))
						using (System.Drawing.Image thumb = source.GetThumbnailImage(40, 40, null, IntPtr.Zero))
						{
							if (thumb != null)
							{
								thumb.Save(localms, System.Drawing.Imaging.ImageFormat.Jpeg);
								imageBytes = localms.ToArray();
							}
						}
					}
					catch
					{
						imageBytes = null;
					}
				}
			}
			return imageBytes;
		}
		#region DateTime Functions

		/// <summary>
		/// Same result as ToDateTime_DayStart(DateTime): midnight of the same day, with Kind
		/// Unspecified.
		/// </summary>
		public static DateTime ToDateOnly(DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
		}

		/// <summary>
		/// Tries, in order, the current culture's free parse, two exact en-US month-first patterns,
		/// and a GetDate pass over the first ten characters with midnight appended, then parses
		/// that result. Anything else gives DBMinimumDate. The last step drops any time: with a '/'
		/// date separator culture, "04.03.2021 extra" fails the first two steps, then GetDate turns
		/// "04.03.2021 00:00:00" into "2021-03-04 00:00:00", which parses.
		/// </summary>
		public static DateTime ToDateTimeFromString(string strDate)
		{
			DateTime dtMinDateTime = DBMinimumDate;
			if (string.IsNullOrWhiteSpace(strDate))
			{
				return dtMinDateTime;
			}

			//condition 1
			if (System.DateTime.TryParse(strDate, out dtMinDateTime))
			{
				return dtMinDateTime;
			}

			//condition 3
			var culture1 = new CultureInfo("en-US");
			if (System.DateTime.TryParseExact(strDate, new[] { "MM/dd/yyyy hh:mm:ss", "MM/dd/yyyy HH:mm:ss" }, culture1, DateTimeStyles.None, out dtMinDateTime))
			{
				return dtMinDateTime;
			}

			//condition 4
			string strOutput = GetDate(IntegrationConvert.LeftString(strDate, 10) + " 00:00:00");
			if (!string.IsNullOrWhiteSpace(strOutput))
			{
				strDate = strOutput;
			}

			if (System.DateTime.TryParse(strDate, out dtMinDateTime))
			{
				return dtMinDateTime;
			}
			return DBMinimumDate;
		}
		/// <summary>
		/// When the free parse succeeds and the text has three parts, the parsed value is discarded
		/// and the date is rebuilt as day/month/year from the parts. So "04/03/2021" is 4 March
		/// even in a month-first culture. LeftString keeps four year characters, so "04/03/2021
		/// 10:00" loses its time. Otherwise the parts must give day 1 to 31, month 1 to 12 and year
		/// 1950 to 2050, and impossible dates such as 31/02 are caught and give DBMinimumDate.
		/// </summary>
		public static DateTime ToDateTimeFrom_DDMMYYYY(string strDate, char Seperator = '/')
		{
			if (string.IsNullOrWhiteSpace(strDate))
			{
				return DBMinimumDate;
			}
			DateTime dtMinDateTime = DBMinimumDate;
			if (System.DateTime.TryParse(strDate, out dtMinDateTime))
			{
				string[] lstInfo = strDate.Split(Seperator);
				if (lstInfo.Length < 3)
				{
					return dtMinDateTime;
				}
				return (new DateTime(IntegrationConvert.ToInt32(IntegrationConvert.LeftString(lstInfo[2], 4)), IntegrationConvert.ToInt32(lstInfo[1]), IntegrationConvert.ToInt32(lstInfo[0])));
			}
			else
			{
				try
				{
					string[] lstInfo = strDate.Split(Seperator);
					if (lstInfo.Length >= 3)
					{
						if (IntegrationConvert.ToInt32(lstInfo[0]) >= 1 && IntegrationConvert.ToInt32(lstInfo[0]) <= 31)
						{
							if (IntegrationConvert.ToInt32(lstInfo[1]) >= 1 && IntegrationConvert.ToInt32(lstInfo[1]) <= 12)
							{
								if (IntegrationConvert.ToInt32(IntegrationConvert.LeftString(lstInfo[2], 4)) >= 1950 && IntegrationConvert.ToInt32(IntegrationConvert.LeftString(lstInfo[2], 4)) <= 2050)
								{
									return (new DateTime(IntegrationConvert.ToInt32(IntegrationConvert.LeftString(lstInfo[2], 4)), IntegrationConvert.ToInt32(lstInfo[1]), IntegrationConvert.ToInt32(lstInfo[0])));
								}
							}
						}
					}
					return DBMinimumDate;
				}
				catch (Exception)
				{
					return DBMinimumDate;

				}

			}

		}
		#endregion


		#region Date ,ToDateTime
		/// <summary>
		/// Writes family, size and the numeric style flags separated by commas, so family F at 9
		/// points in bold gives "F,9,1". The size is formatted with the current culture, and
		/// StringToFont reads it back the same way.
		/// </summary>
		public static string FontToString(Font font)
		{
			string strFont = string.Empty;
			return font.FontFamily.Name + "," + font.Size + "," + font.Style.GetHashCode();
		}

		/// <summary>
		/// Three parts give family, size and style; two parts give family and size with regular
		/// style; one part gives the family at 8 points. More parts, or a family FontFamily cannot
		/// find, give null.
		/// </summary>
		public static Font StringToFont(string fontString)
		{
			if (fontString == null)
			{
				return null;
			}
			string[] lsValues = fontString.Split(',');
			if (lsValues == null || lsValues.Length == 0)
			{
				return null;
			}
			try
			{
				if (lsValues.Length == 3)
				{
					FontFamily fm = new FontFamily(lsValues[0]);
					return new Font(fm, IntegrationConvert.Tofloat(lsValues[1]), (FontStyle)IntegrationConvert.ToInt32(lsValues[2]));
				}
				else if (lsValues.Length == 2)
				{
					return new Font(lsValues[0], IntegrationConvert.Tofloat(lsValues[1]));

				}
				else if (lsValues.Length == 1)
				{
					return new Font(lsValues[0], 8);
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;


		}

		/// <summary>
		/// Parses through ToDateTime, so strings must already be yyyy-MM-dd HH:mm:ss or MM/dd/yyyy
		/// HH:mm:ss. Both the sentinel and DateTime.MinValue give an empty string.
		/// </summary>
		public static string ToDateTimeString(object date)
		{
			if (date == null)
			{
				return string.Empty;
			}

			DateTime dtMinDateTime = ToDateTime(date);
			if (dtMinDateTime == DBMinimumDate || dtMinDateTime == DateTime.MinValue)
			{
				return string.Empty;
			}
			return dtMinDateTime.ToString(DATE_TIME_FORMAT);
		}

		/// <summary>
		/// Formats the value directly without changing its Kind; DBMinimumDate and
		/// DateTime.MinValue give an empty string.
		/// </summary>
		public static string ToDateTimeString(DateTime date)
		{

			if (date == DBMinimumDate || date == DateTime.MinValue)
			{
				return string.Empty;
			}
			return date.ToString(DATE_TIME_FORMAT);
		}

		/// <summary>
		/// Same parsing and empty rules as ToDateTimeString, but day-first with dashes, so 4 March
		/// 2021 gives "04-03-2021".
		/// </summary>
		public static string ToDateTimeStringGSTN(object date)
		{
			if (date == null)
			{
				return string.Empty;
			}

			DateTime dtMinDateTime = ToDateTime(date);
			if (dtMinDateTime == DBMinimumDate || dtMinDateTime == DateTime.MinValue)
			{
				return string.Empty;
			}
			return dtMinDateTime.ToString("dd-MM-yyyy");
		}

		/// <summary>
		/// Uses the current thread culture's short time pattern, so the same value can give "15:30"
		/// or "3:30 PM" depending on the culture.
		/// </summary>
		public static string ToTimeString(object date)
		{
			if (date == null)
			{
				return string.Empty;
			}

			DateTime dtMinDateTime = ToDateTime(date);
			if (dtMinDateTime == DBMinimumDate || dtMinDateTime == DateTime.MinValue)
			{
				return string.Empty;
			}
			return dtMinDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);

		}

		/// <summary>
		/// BinaryFormatter requires every object in the graph to be marked serializable; any
		/// failure gives null.
		/// </summary>
		public static byte[] ObjectToByteArray(Object objData)
		{
			try
			{
				if (objData == null)
				{
					return null;
				}
				BinaryFormatter bf = new BinaryFormatter();
				using (MemoryStream ms = new MemoryStream())
				{
					bf.Serialize(ms, objData);
					return ms.ToArray();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Reverses ObjectToByteArray, but deserialisation errors are not caught and reach the
		/// caller.
		/// </summary>
		public static Object ArrayToObject(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return null;
			}
			Object outputObj = null;
			using (MemoryStream bos = new MemoryStream())
			{
				BinaryFormatter bf = new BinaryFormatter();
				bos.Write(data, 0, data.Length);
				bos.Seek(0, System.IO.SeekOrigin.Begin);
				outputObj = bf.Deserialize(bos);

			}
			return outputObj;
		}

		#endregion


		#region Adding more Conversions as per Build
		/// <summary>
		/// Integer text only, so "12.7" gives 0, whereas ToInt32(string) gives 13.
		/// </summary>
		public static int ToInt(string strInput)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(strInput))
				{
					return 0;
				}
				return (Convert.ToInt32(strInput));
			}
			catch (Exception)
			{
				return 0;
			}
		}
		/// <summary>
		/// Rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; NaN or values outside the int
		/// range give 0.
		/// </summary>
		public static int ToInt(double dlbInput)
		{
			try
			{
				return (Convert.ToInt32(dlbInput));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Goes through ToString, so a boxed 12.7 becomes "12.7" and gives 0, while ToInt32(object)
		/// gives 13 for the same value.
		/// </summary>
		public static int ToInt(object dcObject)
		{
			if (dcObject != null)
			{
				return IntegrationConvert.ToInt(dcObject.ToString());
			}
			return 0;
		}

		public static int ToInt32(bool boolvalue)
		{
			if (boolvalue)
			{
				return System.Convert.ToInt32(boolvalue);
			}
			return 0;
		}
		/// <summary>
		/// Only doubles single quotes, so "it's" becomes "it''s"; unlike ToProperString, double
		/// quotes are kept.
		/// </summary>
		public static string RemoveSpecialSymbols(Object value)
		{
			return ToString(value).Replace("'", "''");
		}
		/// <summary>
		/// Boxed strings must be integer text, boxed doubles are rounded, and anything outside
		/// -32768 to 32767 gives 0.
		/// </summary>
		public static short ToInt16(object obj)
		{
			try
			{
				if (obj == null || string.IsNullOrWhiteSpace(obj.ToString()))
				{
					return 0;
				}
				return (Convert.ToInt16(obj));
			}
			catch (Exception)
			{
				return 0;
			}
		}
		/// <summary>
		/// Parsed with the current culture; a null string converts to 0 and unparsable text is
		/// caught and also gives 0.
		/// </summary>
		public static Single Tofloat(string strInput)
		{
			try
			{
				return (Convert.ToSingle(strInput));
			}
			catch (Exception)
			{
				return 0;
			}
		}
		/// <summary>
		/// A negative decimals value, the default, rounds to a whole number. Halves go away from
		/// zero, so 2.5 gives 3 and -2.5 gives -3, and 1.005m to 2 places gives 1.01.
		/// </summary>
		public static decimal ToAbRound(decimal value, int decimals = -1)
		{
			if (decimals < 0)
			{
				return Math.Round(value, MidpointRounding.AwayFromZero);
			}
			return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
		}
		/// <summary>
		/// Same rules on double, but 1.005 is stored slightly below its written value, so rounding
		/// it to 2 places can give 1.00 where the decimal overload gives 1.01.
		/// </summary>
		public static double ToAbRound(double value, int decimals = -1)
		{
			if (decimals < 0)
			{
				return Math.Round(value, MidpointRounding.AwayFromZero);
			}
			return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
		}
		/// <summary>
		/// Accepts "true" or "false" in any case, and "1" as true; every other value gives false.
		/// </summary>
		public static bool ToBoolean(string strVal)
		{
			bool boolVal = false;
			try
			{
				if (!string.IsNullOrWhiteSpace(strVal))
				{
					if (string.Compare(strVal, bool.TrueString, true) == 0 || string.Compare(strVal, bool.FalseString, true) == 0)
					{
						boolVal = Convert.ToBoolean(strVal);
					}
					else if (string.Compare(strVal, "1", true) == 0)
					{
						boolVal = true;
					}
				}
			}
			catch (Exception)
			{
				return boolVal;
			}
			return boolVal;
		}
		public static bool ToBoolean(object obj)
		{
			bool boolVal = false;
			try
			{
				if (obj != null)
				{
					boolVal = IntegrationConvert.ToBoolean(obj.ToString());
				}
			}
			catch (Exception)
			{
				return boolVal;
			}
			return boolVal;
		}
		/// <summary>
		/// Blank and null input skip the conversion and count as numeric. Otherwise a string is
		/// parsed with the current culture, so "abc" gives false and 5 gives true.
		/// </summary>
		public static bool IsNumeric(object obj)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(ToString(obj)))
				{
					Convert.ToDouble(obj);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Parses the text DataColumn.ToString returns, which is the column's expression if one is
		/// set and otherwise its name, not any row value; anything unparsable gives 0.
		/// </summary>
		public static double ToDouble(DataColumn dcInput)
		{
			try
			{
				return Convert.ToDouble(dcInput.ToString());
			}
			catch (Exception)
			{
				return 0;
			}
		}
		/// <summary>
		/// The textual "NaN" and "Infinity" are filtered to zero before conversion. Any other
		/// conversion failure, including values beyond decimal's range, also gives zero.
		/// </summary>
		public static decimal ToDecimal(object objInput)
		{
			try
			{
				if (objInput == null || string.IsNullOrWhiteSpace(objInput.ToString()) || objInput.ToString() == "NaN" || objInput.ToString() == "Infinity")
				{
					return decimal.Zero;
				}
				return (Convert.ToDecimal(objInput));
			}
			catch (Exception)
			{
				return decimal.Zero;
			}
		}

		/// <summary>
		/// Column types come from the runtime types of the first key and the first value, so later
		/// entries must convert to those types. The result holds one table named "AbDataSet" with a
		/// Key and a Value column.
		/// </summary>
		public static DataSet DictionaryToDataSet(Dictionary<object, object> dicGeneric)
		{
			DataSet ds = null;
			if (dicGeneric == null || dicGeneric.Count <= 0)
			{
				return ds;
			}
			ds = new DataSet();
			DataTable dt = new DataTable("AbDataSet");
			DataColumn dc1 = new DataColumn("Key", dicGeneric.Keys.ElementAt(0).GetType());
			DataColumn dc2 = new DataColumn("Value", dicGeneric.Values.ElementAt(0).GetType());
			dt.Columns.Add(dc1);
			dt.Columns.Add(dc2);
			foreach (var key in dicGeneric.Keys)
			{
				dt.Rows.Add(key, dicGeneric[key]);
			}
			ds.Tables.Add(dt);
			return ds;
		}
		/// <summary>
		/// Null becomes empty. A length of zero or less, or one at least the text's length, returns
		/// the whole text: ("abc", 0) gives "abc", and ("2021-03-04 10:00", 10) gives "2021-03-04".
		/// </summary>
		public static string LeftString(string stringobject, int Length)
		{
			stringobject = ToString(stringobject);
			if (Length <= 0 || Length >= IntegrationConvert.ToString(stringobject).Length)
			{
				return IntegrationConvert.ToString(stringobject);
			}
			return IntegrationConvert.ToString(stringobject).Substring(0, Length);
		}
		/// <summary>
		/// Returns the text between the first occurrence of from and the next occurrence of to
		/// after it, so ("a[b]c[d]", "[", "]") gives "b". If to appears only before from, the
		/// result is empty.
		/// </summary>
		public static string SubString(string stringobject, string from, string to)
		{
			if (!stringobject.Contains(from) || !stringobject.Contains(to))
			{
				return string.Empty;
			}
			string subOutput = stringobject.Substring(stringobject.IndexOf(from) + from.Length);
			if (!subOutput.Contains(to))
			{
				return string.Empty;
			}
			subOutput = subOutput.Substring(0, subOutput.IndexOf(to));
			return subOutput;
		}
		/// <summary>
		/// Split always yields at least one element, so an empty string gives a list with one empty
		/// entry; a null string throws.
		/// </summary>
		public static List<string> StringToList(string stringObject, char separator)
		{
			string[] strArray = stringObject.Split(separator);
			if (strArray == null || strArray.Length == 0)
			{
				return new List<string>();
			}
			return strArray.ToList();
		}
		/// <summary>
		/// Blank input is returned as it is, so null stays null, unlike LeftString. ("ABCDEF", 2)
		/// gives "EF".
		/// </summary>
		public static string RightString(string stringobject, int length)
		{
			if (string.IsNullOrWhiteSpace(stringobject))
			{
				return stringobject;
			}
			if (length <= 0 || length >= IntegrationConvert.ToString(stringobject).Length)
			{
				return IntegrationConvert.ToString(stringobject);
			}
			return IntegrationConvert.ToString(stringobject).Substring(IntegrationConvert.ToString(stringobject).Length - length);
		}
		/// <summary>
		/// Recognises these eight exact types only, so UInt16, UInt64, SByte and nullable types
		/// such as int? give false.
		/// </summary>
		public static bool IsNumberDataType(Type type)
		{
			if (type == typeof(System.Int32)
				|| type == typeof(System.Int64)
				|| type == typeof(System.Double)
				|| type == typeof(System.Single)
				|| type == typeof(System.UInt32)
				|| type == typeof(System.Int16)
				|| type == typeof(System.Byte)
				|| type == typeof(System.Decimal))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// For 2 digits the pattern is "#,###,###.00". Formatting 1234567.5 with it gives
		/// "1,234,567.50", and larger numbers still group. Because every integer digit is optional,
		/// zero shows as ".00", or as an empty string when no decimals are asked for.
		/// </summary>
		public static string GetNumericFormat(int decimalDigits)
		{
			string strValue = "#,###,###";
			if (decimalDigits > 0)
			{
				strValue += ".";
			}
			for (int i = 0; i < decimalDigits; i++)
			{
				strValue += "0";
			}
			return strValue;
		}
		/// <summary>
		/// Indented Json.NET output that leaves out nulls and default values, so a property that is
		/// legitimately 0 or false does not appear. Any failure gives an empty string.
		/// </summary>
		public static string ClassToJsonGST(object inputObject)
		{
			try
			{
				JsonSerializerSettings settings = new JsonSerializerSettings();
				settings.NullValueHandling = NullValueHandling.Ignore;
				settings.DefaultValueHandling = DefaultValueHandling.Ignore;
				return JsonConvert.SerializeObject(inputObject, Newtonsoft.Json.Formatting.Indented, settings);
			}
			catch (Exception)
			{
				return ("");
			}
		}
		public static string ClassToJson(object inputObject)
		{
			if (inputObject == null)
			{
				return string.Empty;
			}
			// A part of a provider's reply read as a dynamic JSON object is written back as it stands.
			if (inputObject is Newtonsoft.Json.Linq.JToken)
			{
				return ((Newtonsoft.Json.Linq.JToken)inputObject).ToString(Newtonsoft.Json.Formatting.None);
			}
			string strValue = string.Empty;
			try
			{
				// DataContractJsonSerializer writes the runtime type's data members and formats
				// dates as \/Date(milliseconds)\/; any failure gives an empty string.
				DataContractJsonSerializer dcm = new DataContractJsonSerializer(inputObject.GetType());
				using (MemoryStream ms = new MemoryStream())
				{
					dcm.WriteObject(ms, inputObject);
					strValue = Encoding.UTF8.GetString(ms.ToArray());
				}
			}
			catch (Exception)
			{
				return string.Empty;
			}
			return strValue;
		}
		/// <summary>
		/// XmlSerializer needs a public type with a parameterless constructor. Because the writer
		/// targets a StringWriter, the XML declaration states utf-16.
		/// </summary>
		public static string ClassToXML(object inputObject)
		{
			if (inputObject == null)
			{
				return string.Empty;
			}
			XmlSerializer xsubmit = new XmlSerializer(inputObject.GetType());
			String strValue = "";
			using (var sww = new StringWriter())
			{
				using (XmlWriter writer = XmlWriter.Create(sww))
				{
					xsubmit.Serialize(writer, inputObject);
					strValue = sww.ToString();
				}
			}
			return strValue;
		}
		/// <summary>
		/// XML with an inline schema, limited by maxSize, with 0 meaning no limit, through the
		/// shared ToByteArray.
		/// </summary>
		public static byte[] DataSetToByteArray(DataSet ds, int maxSize, out bool bLengthExceeded)
		{
			return ToByteArray(ds, string.Empty, maxSize, out bLengthExceeded);
		}
		/// <summary>
		/// Encodes as UTF-16, two bytes per character, so "abc" takes 6 bytes and with maxSize 5
		/// gives null with the flag set. Any maxSize of zero or less means no limit here.
		/// </summary>
		public static byte[] StringToByteArray(string inputString, int maxSize, out bool bLengthExceeded)
		{
			bLengthExceeded = false;
			if (string.IsNullOrWhiteSpace(inputString))
			{
				return null;
			}
			byte[] input = Encoding.Unicode.GetBytes(inputString);
			if (maxSize > 0 && input.Length > maxSize)
			{
				bLengthExceeded = true;
				return null;
			}
			return input;
		}
		/// <summary>
		/// Expects XML with an inline schema, as DataSetToByteArray writes it; malformed data
		/// throws to the caller.
		/// </summary>
		public static DataSet ByteArrayToDataSet(byte[] byteArray)
		{
			if (byteArray == null)
			{
				return null;
			}

			MemoryStream ms = new MemoryStream(byteArray);
			DataSet ds = new DataSet();
			ds.ReadXml(ms, XmlReadMode.ReadSchema);
			ms.Close();
			return ds;
		}
		/// <summary>
		/// UTF-16 decoding, the inverse of StringToByteArray.
		/// </summary>
		public static string ByteArrayToString(byte[] byteArray)
		{
			string value = string.Empty;
			if (byteArray == null)
			{
				return value;
			}
			return Encoding.Unicode.GetString(byteArray);
		}
		/// <summary>
		/// Computes a one-way SHA-1 digest and returns it as 40 lower-case hex characters.
		/// Characters outside ASCII are encoded as '?' before hashing.
		/// </summary>
		public static string EncryptString(string stringValue)
		{
			if (string.IsNullOrWhiteSpace(stringValue))
			{
				return string.Empty;
			}
			SHA1CryptoServiceProvider cryptTransformSHA1 = new SHA1CryptoServiceProvider();
			cryptTransformSHA1.ComputeHash(ASCIIEncoding.ASCII.GetBytes(stringValue));
			byte[] hash = cryptTransformSHA1.Hash;
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				builder.Append(hash[i].ToString("x2"));
			}
			return builder.ToString();
		}
		public static string EncryptPassword(string inputString)
		{
			return inputString;
		}
		/// <summary>
		/// The 16-byte MD5 hash of the key string serves as the TripleDES key, with ECB mode and
		/// PKCS7 padding. Output is padded to whole 8-byte blocks, so a 3-byte input gives 8 bytes,
		/// which is 12 Base64 characters. Null input throws.
		/// </summary>
		public static string Encrypt(string inputString)
		{
			byte[] key;

			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(inputString);

			MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
			key = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(EncryptionKeyString));
			hashmd5.Clear();

			TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = key;
			tdes.Mode = CipherMode.ECB;
			tdes.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = tdes.CreateEncryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			tdes.Clear();

			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}
		public static string DecryptPassword(string inputString)
		{
			return inputString;
		}
		/// <summary>
		/// Mirrors Encrypt with the same derived key. Any exception, such as text that is not
		/// Base64 or bad padding, returns the input unchanged, so plain text passes through.
		/// </summary>
		public static string Decrypt(string inputString)
		{
			try
			{
				byte[] key;
				byte[] toDecryptArray = Convert.FromBase64String(inputString);

				MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
				key = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(EncryptionKeyString));
				hashmd5.Clear();

				TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
				tdes.Key = key;
				tdes.Mode = CipherMode.ECB;
				tdes.Padding = PaddingMode.PKCS7;

				ICryptoTransform cTransform = tdes.CreateDecryptor();
				byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
				tdes.Clear();
				return UTF8Encoding.UTF8.GetString(resultArray);
			}
			catch (System.Exception)
			{
				return inputString;
			}
		}

		#endregion
		/// <summary>
		/// With readSchema the XML must carry an inline schema; otherwise the default mode uses a
		/// schema if one is present and infers one from the data if not. Blank input or any read
		/// failure gives null.
		/// </summary>
		public static DataSet StringToDataSet(string strInput, bool readSchema = false)
		{
			if (string.IsNullOrWhiteSpace(strInput))
			{
				return null;
			}
			DataSet ds = new DataSet();
			try
			{
				StringReader _sr = new StringReader(strInput);
				if (readSchema)
				{
					ds.ReadXml(_sr, XmlReadMode.ReadSchema);
				}
				else
				{
					ds.ReadXml(_sr);
				}
			}
			catch (Exception)
			{
				return null;

			}
			return ds;
		}

		/// <summary>
		/// Writes the runtime type's full name, then each public and non-public instance field as a
		/// name and value pair, every item followed by the separator. For an object with one field
		/// a = 5 this gives the type name, a, 5 and a trailing separator. Values are written with
		/// ToString, and null values are written as nothing.
		/// </summary>
		public static string ObjectToString(Object objInput)
		{

			StringBuilder strValue = new StringBuilder(string.Empty);
			if (objInput == null)
			{
				return strValue.ToString();
			}
			strValue.Append(objInput.GetType().FullName + SEPERATOR);
			foreach (System.Reflection.FieldInfo field in objInput.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				strValue.Append(field.Name + SEPERATOR);
				strValue.Append(field.GetValue(objInput) + SEPERATOR);
			}
			return strValue.ToString();
		}
		/// <summary>
		/// Splitting the example from ObjectToString gives four elements, the last one empty, so (4
		/// - 1) / 2 gives exactly one name/value pair. Type.GetType with a bare full name finds
		/// only types in the calling assembly or the core library, and the type needs a
		/// parameterless constructor. Values are converted from text with Convert.ChangeType, so
		/// only convertible field types round-trip. Any failure gives null for the whole object.
		/// </summary>
		public static Object StringToObject(string inputStr)
		{
			Object outputObject = null;
			if (string.IsNullOrWhiteSpace(inputStr))
			{
				return outputObject;
			}
			string[] strArray = inputStr.Split(new string[] { SEPERATOR }, StringSplitOptions.None);

			try
			{
				int count = 1;
				outputObject = Activator.CreateInstance(Type.GetType(strArray[0]));
				Type type = outputObject.GetType();
				int fldCount = (strArray.Length - 1) / 2;
				FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < fldCount; i++)
				{
					FieldInfo prop = type.GetField(strArray[count + i * 2], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
					if (prop != null)
					{
						Type t = Type.GetType(prop.FieldType.FullName);
						Object obj = Convert.ChangeType((strArray[count + i * 2 + 1]), t);
						prop.SetValue(outputObject, obj);
					}
				}

			}
			catch (Exception)
			{
				return null;

			}
			return outputObject;
		}


        #region Get File Path

        /// <summary>
        /// The ".appPath" domain data decides whether the code runs under ASP.NET. Online mode uses
        /// the application's bin folder, or the current working directory outside ASP.NET.
        /// </summary>
        internal static string GetServiceExecutionDirectory(bool offlinemode = false)
		{
			 string serviceRootExePath = string.Empty;
			 
			 if(!offlinemode)
			 {
				if (AppDomain.CurrentDomain.GetData(".appPath") != null) // hosted by ASP.NET; touching HostingEnvironment otherwise empties appSettings on Mono
				 {
					 serviceRootExePath = HostingEnvironment.ApplicationPhysicalPath + "\\bin";
				 }
				 else
				 {
					 serviceRootExePath = Directory.GetCurrentDirectory();
				 }
			 }

			 else
			 {
                // In offline mode under ASP.NET the executing assembly's own folder is used
                // instead of the application's bin folder.
                if (AppDomain.CurrentDomain.GetData(".appPath") != null)
				{
					 serviceRootExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				} 
				else
				{
					 serviceRootExePath = Directory.GetCurrentDirectory(); 
				}
			 }

			 return serviceRootExePath;
		}

		/// <summary>
		/// The base folder is always resolved in online mode, and offlinemode only changes how
		/// GetFilePath climbs from it.
		/// </summary>
		internal static string GetServiceExecutionDirectory(AbFilePath pathType, bool offlinemode = false)
		{
			string serviceRootExePath = GetServiceExecutionDirectory();
			serviceRootExePath = GetFilePath(pathType, serviceRootExePath, offlinemode);
            return serviceRootExePath;
		}

		/// <summary>
		/// Online, every type except MDBData first moves from the base folder to its parent's
		/// ServiceSupport folder. For example, X:\a\b\bin becomes X:\a\b\ServiceSupport, and
		/// Reports then gives X:\a\b\ServiceSupport\Reports. MDBData and Application add no
		/// subfolder, and WindowsTemp replaces the path with the system temp folder.
		/// </summary>
		private static string GetFilePath(AbFilePath pathType, string strPath, bool offlinemode = false)
		{
            if (!offlinemode && pathType != AbFilePath.MDBData)
			{
				strPath = Directory.GetParent(strPath).FullName;                
				strPath += "\\ServiceSupport";                
			}

			switch (pathType)
			{
				case AbFilePath.Reports:
					strPath += "\\Reports";
					break;
				case AbFilePath.docBlankFormat:
					strPath += "\\DocBlankFormat";
					break;
				case AbFilePath.DocumentAttachment:
					strPath += "\\DocumentAttachment";
					break;
				case AbFilePath.UpdateStructure:
					strPath += "\\UpdateStructure";
					break;
				case AbFilePath.GridConfig:
					strPath += "\\GridConfig";
					break;
				case AbFilePath.Resource:
					strPath += "\\Resource";
					break;
				case AbFilePath.Configuration:
					strPath += "\\Configuration";
					break;
				case AbFilePath.Users:
					strPath += "\\Users";
					break;
				case AbFilePath.Temp:
					strPath += "\\Temp";
					break;
				case AbFilePath.Synchronization:
					strPath += "\\Synchronization";
					break;
				case AbFilePath.Backup:
					strPath += "\\Backup";
					break;
				case AbFilePath.AmazonReport:
					strPath += "\\AmazonReport";
					break;
				case AbFilePath.Help:
					strPath += "\\Help";
					break;
				case AbFilePath.XMLSchema:
					strPath += "\\XMLSchema";
					break;
				case AbFilePath.ImportLog:
					strPath += "\\ImportLog";
					break;
				case AbFilePath.ServiceLog:
					strPath += "\\mllogs";
					break;
				case AbFilePath.HtmlMails:
					strPath += "\\mailhtml";
					break;
				case AbFilePath.Whatsapp:
					strPath += "\\Whatsapp";
					break;
				case AbFilePath.ImportExcelFormat:
					strPath += "\\ImportFormat";
					break;
				case AbFilePath.docLink:
					// Online, this climbs two levels from ServiceSupport, so X:\a\b\ServiceSupport
					// becomes X:\a\Solution\ABDocLink.
					if (!offlinemode)
					{
						strPath = Directory.GetParent(strPath).FullName;
						strPath = Directory.GetParent(strPath).FullName;
					}
					strPath += "\\Solution\\ABDocLink";
					break;
				case AbFilePath.GSTRFiling:
					if (!offlinemode)
					{
						strPath = Directory.GetParent(strPath).FullName;
						strPath = Directory.GetParent(strPath).FullName;
					}
					strPath += "\\Solution\\ABGSTRFiling";
					break;
				case AbFilePath.WindowsTemp:
					strPath = System.IO.Path.GetTempPath();
					break;
				case AbFilePath.Application:
					break;
			}
			// A folder that is missing is created. If creation fails the error is ignored and the
			// path is still returned, so callers may get a folder that does not exist.
			if (!Directory.Exists(strPath))
			{
				try
				{
					Directory.CreateDirectory(strPath);
				}
				catch (Exception)
				{

				}
			}
			return strPath;
		}
        #endregion
		#endregion
    }
}
