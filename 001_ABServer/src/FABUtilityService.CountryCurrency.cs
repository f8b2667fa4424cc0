/*
 * Builds in-memory reference lists of currencies and countries as DataSets, each holding a single
 * table whose rows are filled one code at a time. GetAllCurrency and GetAllCountry first define
 * the columns, then call a private row helper once per hard-coded code. That helper creates a
 * detached row, writes the code into both id and code, fills the remaining columns from a per-code
 * info lookup, and only then appends the row. Nothing is cached or shared between calls, so every
 * call rebuilds its table from scratch and repeats every lookup. Row order always follows call
 * order. A flag cuts the country list down to six codes.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using MySql.Data.MySqlClient;
using System.Runtime.Serialization.Json;
using ABGeneral;
using StackExchange.Redis;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Net.Http;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        /// <summary>
        /// Returns a new DataSet with 174 currency rows, one per AddCurrency call below, in the
        /// same alphabetical order as the calls. The table sets no primary key, so a caller that
        /// needs a row by code must search the rows itself.
        /// </summary>
        internal static DataSet GetAllCurrency()
        {
            DataSet ds = new DataSet();
            // Each column is added by name only, so it takes the default string type. Numeric
            // values such as decimal_digit are therefore held as text in the rows, and a reader
            // has to parse them back.
            DataTable dt = new DataTable();
            // id and code both receive the same code string in AddCurrency, so id is the currency
            // code itself rather than a numeric key.
            dt.Columns.Add("id");
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Columns.Add("currency_symbol");
            dt.Columns.Add("decimal_digit");
            dt.Columns.Add("hundredth_name");
            // cur_style holds a number derived in AddCurrency, not the style value returned by the
            // lookup.
            dt.Columns.Add("cur_style");
            // Each call looks up one code and appends its row, and the order of these calls is the
            // row order. Inserting a code out of sequence breaks the alphabetical listing.
            // Repeating a code gives a second identical row, because nothing blocks duplicates.
            AddCurrency(dt, "AED");
            AddCurrency(dt, "AFN");
            AddCurrency(dt, "ALL");
            AddCurrency(dt, "AMD");
            AddCurrency(dt, "ANG");
            AddCurrency(dt, "AOA");
            AddCurrency(dt, "ARS");
            AddCurrency(dt, "AUD");
            AddCurrency(dt, "AWG");
            AddCurrency(dt, "AZN");
            AddCurrency(dt, "BAM");
            AddCurrency(dt, "BBD");
            AddCurrency(dt, "BDT");
            AddCurrency(dt, "BGN");
            AddCurrency(dt, "BHD");
            AddCurrency(dt, "BIF");
            AddCurrency(dt, "BMD");
            AddCurrency(dt, "BND");
            AddCurrency(dt, "BOB");
            AddCurrency(dt, "BRL");
            AddCurrency(dt, "BSD");
            AddCurrency(dt, "BTN");
            AddCurrency(dt, "BWP");
            AddCurrency(dt, "BYR");
            AddCurrency(dt, "BZD");
            AddCurrency(dt, "CAD");
            AddCurrency(dt, "CDF");
            AddCurrency(dt, "CHF");
            AddCurrency(dt, "CLP");
            AddCurrency(dt, "CNY");
            AddCurrency(dt, "COP");
            AddCurrency(dt, "CRC");
            AddCurrency(dt, "CUC");
            AddCurrency(dt, "CUP");
            AddCurrency(dt, "CVE");
            AddCurrency(dt, "CZK");
            AddCurrency(dt, "DJF");
            AddCurrency(dt, "DKK");
            AddCurrency(dt, "DOP");
            AddCurrency(dt, "DZD");
            AddCurrency(dt, "EEK");
            AddCurrency(dt, "EGP");
            AddCurrency(dt, "ERN");
            AddCurrency(dt, "ETB");
            AddCurrency(dt, "EUR");
            AddCurrency(dt, "FJD");
            AddCurrency(dt, "FKP");
            AddCurrency(dt, "GBP");
            AddCurrency(dt, "GEL");
            AddCurrency(dt, "GGP");
            AddCurrency(dt, "GHS");
            AddCurrency(dt, "GIP");
            AddCurrency(dt, "GMD");
            AddCurrency(dt, "GNF");
            AddCurrency(dt, "GTQ");
            AddCurrency(dt, "GYD");
            AddCurrency(dt, "HKD");
            AddCurrency(dt, "HNL");
            AddCurrency(dt, "HRK");
            AddCurrency(dt, "HTG");
            AddCurrency(dt, "HUF");
            AddCurrency(dt, "IDR");
            AddCurrency(dt, "ILS");
            AddCurrency(dt, "IMP");
            AddCurrency(dt, "INR");
            AddCurrency(dt, "IQD");
            AddCurrency(dt, "IRR");
            AddCurrency(dt, "ISK");
            AddCurrency(dt, "JEP");
            AddCurrency(dt, "JMD");
            AddCurrency(dt, "JOD");
            AddCurrency(dt, "JPY");
            AddCurrency(dt, "KES");
            AddCurrency(dt, "KGS");
            AddCurrency(dt, "KHR");
            AddCurrency(dt, "KMF");
            AddCurrency(dt, "KPW");
            AddCurrency(dt, "KRW");
            AddCurrency(dt, "KWD");
            AddCurrency(dt, "KYD");
            AddCurrency(dt, "KZT");
            AddCurrency(dt, "LAK");
            AddCurrency(dt, "LBP");
            AddCurrency(dt, "LKR");
            AddCurrency(dt, "LRD");
            AddCurrency(dt, "LSL");
            AddCurrency(dt, "LTL");
            AddCurrency(dt, "LVL");
            AddCurrency(dt, "LYD");
            AddCurrency(dt, "MAD");
            AddCurrency(dt, "MDL");
            AddCurrency(dt, "MGA");
            AddCurrency(dt, "MKD");
            AddCurrency(dt, "MMK");
            AddCurrency(dt, "MNT");
            AddCurrency(dt, "MOP");
            AddCurrency(dt, "MRO");
            AddCurrency(dt, "MUR");
            AddCurrency(dt, "MVR");
            AddCurrency(dt, "MWK");
            AddCurrency(dt, "MXN");
            AddCurrency(dt, "MYR");
            AddCurrency(dt, "MZN");
            AddCurrency(dt, "NAD");
            AddCurrency(dt, "NGN");
            AddCurrency(dt, "NIO");
            AddCurrency(dt, "NOK");
            AddCurrency(dt, "NPR");
            AddCurrency(dt, "NZD");
            AddCurrency(dt, "OMR");
            AddCurrency(dt, "PAB");
            AddCurrency(dt, "PEN");
            AddCurrency(dt, "PGK");
            AddCurrency(dt, "PHP");
            AddCurrency(dt, "PKR");
            AddCurrency(dt, "PLN");
            AddCurrency(dt, "PRB");
            AddCurrency(dt, "PYG");
            AddCurrency(dt, "QAR");
            AddCurrency(dt, "RON");
            AddCurrency(dt, "RSD");
            AddCurrency(dt, "RUB");
            AddCurrency(dt, "RWF");
            AddCurrency(dt, "SAR");
            AddCurrency(dt, "SBD");
            AddCurrency(dt, "SCR");
            AddCurrency(dt, "SDG");
            AddCurrency(dt, "SEK");
            AddCurrency(dt, "SGD");
            AddCurrency(dt, "SHP");
            AddCurrency(dt, "SLL");
            AddCurrency(dt, "SOS");
            AddCurrency(dt, "SRD");
            AddCurrency(dt, "SSP");
            AddCurrency(dt, "STD");
            AddCurrency(dt, "SVC");
            AddCurrency(dt, "SYP");
            AddCurrency(dt, "SZL");
            AddCurrency(dt, "THB");
            AddCurrency(dt, "TJS");
            AddCurrency(dt, "TMT");
            AddCurrency(dt, "TND");
            AddCurrency(dt, "TOP");
            AddCurrency(dt, "TRY");
            AddCurrency(dt, "TTD");
            AddCurrency(dt, "TWD");
            AddCurrency(dt, "TZS");
            AddCurrency(dt, "UAH");
            AddCurrency(dt, "UGX");
            AddCurrency(dt, "USD");
            AddCurrency(dt, "UYU");
            AddCurrency(dt, "UZS");
            AddCurrency(dt, "VEF");
            AddCurrency(dt, "VND");
            AddCurrency(dt, "VUV");
            AddCurrency(dt, "WST");
            AddCurrency(dt, "XAF");
            // Codes that begin with X go through the same helper as every other code, so each one
            // relies on GetCurrencyInfo returning fields for it.
            AddCurrency(dt, "XAG");
            AddCurrency(dt, "XAU");
            AddCurrency(dt, "XBA");
            AddCurrency(dt, "XBB");
            AddCurrency(dt, "XBC");
            AddCurrency(dt, "XBD");
            AddCurrency(dt, "XCD");
            AddCurrency(dt, "XDR");
            AddCurrency(dt, "XFU");
            AddCurrency(dt, "XOF");
            AddCurrency(dt, "XPD");
            AddCurrency(dt, "XPF");
            AddCurrency(dt, "XPT");
            AddCurrency(dt, "YER");
            AddCurrency(dt, "ZAR");
            AddCurrency(dt, "ZMW");
            AddCurrency(dt, "ZWD");
            // The table joins the DataSet only after all rows are in place. If a lookup throws
            // partway through, nothing is returned, and the partly filled table is dropped along
            // with the local variables.
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Builds one currency row from a code. The code fills id and code directly, and the other
        /// five columns come from the object that GetCurrencyInfo returns for that code.
        /// </summary>
        private static void AddCurrency(DataTable dt, string code)
        {
            // NewRow gives a row with this table's schema but detached from it. The row does not
            // appear in dt.Rows until the Add at the end.
            DataRow dr = dt.NewRow();
            dr["id"] = code;
            dr["code"] = code;
            // One lookup per row, whose fields are read below. If the lookup throws, the exception
            // leaves AddCurrency before Rows.Add, so no half-filled row enters the table.
            var info = GetCurrencyInfo(code);
            dr["name"] = info.name;
            dr["currency_symbol"] = info.currency_symbol;
            dr["decimal_digit"] = info.decimal_digit;
            dr["hundredth_name"] = info.hundredth_name;
            // The stored value is cur_style's GetHashCode(), not cur_style itself. When cur_style
            // is an enum, that hash equals its underlying integer, so a member with value 1 is
            // stored as "1". Changing cur_style's type therefore changes what this column means.
            dr["cur_style"] = info.cur_style.GetHashCode();
            // Adding the row last means it enters the table only once every column is set.
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Returns a new DataSet with one country table. By default it holds 250 rows in
        /// alphabetical code order; when GCC_Country_Only is true it holds only the six codes in
        /// the first branch, in their listed order. Both branches share the same four columns and
        /// the same row helper, so the two results differ only in which rows they contain.
        /// </summary>
        internal static DataSet GetAllCountry(bool GCC_Country_Only = false)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            // As with the currency table, these columns take the default string type, and id holds
            // the same value as code.
            dt.Columns.Add("id");
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Columns.Add("currency_code");
            // The flag chooses exactly one of the two lists. All six short-list codes also appear
            // in the full list, so the short result is a subset of the long one by code.
            if (GCC_Country_Only)
            {
                // This short list is not alphabetical, and its rows come out in exactly this
                // order: a consumer that relies on row order sees SA first and OM last.
                AddCountry(dt, "SA");  //Saudi Arabia
                AddCountry(dt, "KW");  //Kuwait
                AddCountry(dt, "AE");  //United Arab Emirates
                AddCountry(dt, "QA");  //Qatar
                AddCountry(dt, "BH");  //Bahrain
                AddCountry(dt, "OM");  //Oman
            }
            else
            {
                // The full list runs in alphabetical order by two-letter code. Each line appends
                // one row through AddCountry, so adding or removing a line moves the row count
                // away from 250.
                AddCountry(dt, "AD");
                AddCountry(dt, "AE");
                AddCountry(dt, "AF");
                AddCountry(dt, "AG");
                AddCountry(dt, "AI");
                AddCountry(dt, "AL");
                AddCountry(dt, "AM");
                AddCountry(dt, "AO");
                AddCountry(dt, "AQ");
                AddCountry(dt, "AR");
                AddCountry(dt, "AS");
                AddCountry(dt, "AT");
                AddCountry(dt, "AU");
                AddCountry(dt, "AW");
                AddCountry(dt, "AX");
                AddCountry(dt, "AZ");
                AddCountry(dt, "BA");
                AddCountry(dt, "BB");
                AddCountry(dt, "BD");
                AddCountry(dt, "BE");
                AddCountry(dt, "BF");
                AddCountry(dt, "BG");
                AddCountry(dt, "BH");
                AddCountry(dt, "BI");
                AddCountry(dt, "BJ");
                AddCountry(dt, "BL");
                AddCountry(dt, "BM");
                AddCountry(dt, "BN");
                AddCountry(dt, "BO");
                AddCountry(dt, "BQ");
                AddCountry(dt, "BR");
                AddCountry(dt, "BS");
                AddCountry(dt, "BT");
                AddCountry(dt, "BV");
                AddCountry(dt, "BW");
                AddCountry(dt, "BY");
                AddCountry(dt, "BZ");
                AddCountry(dt, "CA");
                AddCountry(dt, "CC");
                AddCountry(dt, "CD");
                AddCountry(dt, "CF");
                AddCountry(dt, "CG");
                AddCountry(dt, "CH");
                AddCountry(dt, "CI");
                AddCountry(dt, "CK");
                AddCountry(dt, "CL");
                AddCountry(dt, "CM");
                AddCountry(dt, "CN");
                AddCountry(dt, "CO");
                AddCountry(dt, "CR");
                AddCountry(dt, "CU");
                AddCountry(dt, "CV");
                AddCountry(dt, "CW");
                AddCountry(dt, "CX");
                AddCountry(dt, "CY");
                AddCountry(dt, "CZ");
                AddCountry(dt, "DE");
                AddCountry(dt, "DJ");
                AddCountry(dt, "DK");
                AddCountry(dt, "DM");
                AddCountry(dt, "DO");
                AddCountry(dt, "DZ");
                AddCountry(dt, "EC");
                AddCountry(dt, "EE");
                AddCountry(dt, "EG");
                AddCountry(dt, "EH");
                AddCountry(dt, "ER");
                AddCountry(dt, "ES");
                AddCountry(dt, "ET");
                AddCountry(dt, "FI");
                AddCountry(dt, "FJ");
                AddCountry(dt, "FK");
                AddCountry(dt, "FM");
                AddCountry(dt, "FO");
                AddCountry(dt, "FR");
                AddCountry(dt, "GA");
                AddCountry(dt, "GB");
                AddCountry(dt, "GD");
                AddCountry(dt, "GE");
                AddCountry(dt, "GF");
                AddCountry(dt, "GG");
                AddCountry(dt, "GH");
                AddCountry(dt, "GI");
                AddCountry(dt, "GL");
                AddCountry(dt, "GM");
                AddCountry(dt, "GN");
                AddCountry(dt, "GP");
                AddCountry(dt, "GQ");
                AddCountry(dt, "GR");
                AddCountry(dt, "GS");
                AddCountry(dt, "GT");
                AddCountry(dt, "GU");
                AddCountry(dt, "GW");
                AddCountry(dt, "GY");
                AddCountry(dt, "HK");
                AddCountry(dt, "HM");
                AddCountry(dt, "HN");
                AddCountry(dt, "HR");
                AddCountry(dt, "HT");
                AddCountry(dt, "HU");
                AddCountry(dt, "ID");
                AddCountry(dt, "IE");
                AddCountry(dt, "IL");
                AddCountry(dt, "IM");
                AddCountry(dt, "IN");
                AddCountry(dt, "IO");
                AddCountry(dt, "IQ");
                AddCountry(dt, "IR");
                AddCountry(dt, "IS");
                AddCountry(dt, "IT");
                AddCountry(dt, "JE");
                AddCountry(dt, "JM");
                AddCountry(dt, "JO");
                AddCountry(dt, "JP");
                AddCountry(dt, "KE");
                AddCountry(dt, "KG");
                AddCountry(dt, "KH");
                AddCountry(dt, "KI");
                AddCountry(dt, "KM");
                AddCountry(dt, "KN");
                AddCountry(dt, "KP");
                AddCountry(dt, "KR");
                AddCountry(dt, "KW");
                AddCountry(dt, "KY");
                AddCountry(dt, "KZ");
                AddCountry(dt, "LA");
                AddCountry(dt, "LB");
                AddCountry(dt, "LC");
                AddCountry(dt, "LI");
                AddCountry(dt, "LK");
                AddCountry(dt, "LR");
                AddCountry(dt, "LS");
                AddCountry(dt, "LT");
                AddCountry(dt, "LU");
                AddCountry(dt, "LV");
                AddCountry(dt, "LY");
                AddCountry(dt, "MA");
                AddCountry(dt, "MC");
                AddCountry(dt, "MD");
                AddCountry(dt, "ME");
                AddCountry(dt, "MF");
                AddCountry(dt, "MG");
                AddCountry(dt, "MH");
                AddCountry(dt, "MK");
                AddCountry(dt, "ML");
                AddCountry(dt, "MM");
                AddCountry(dt, "MN");
                AddCountry(dt, "MO");
                AddCountry(dt, "MP");
                AddCountry(dt, "MQ");
                AddCountry(dt, "MR");
                AddCountry(dt, "MS");
                AddCountry(dt, "MT");
                AddCountry(dt, "MU");
                AddCountry(dt, "MV");
                AddCountry(dt, "MW");
                AddCountry(dt, "MX");
                AddCountry(dt, "MY");
                AddCountry(dt, "MZ");
                AddCountry(dt, "NA");
                AddCountry(dt, "NC");
                AddCountry(dt, "NE");
                AddCountry(dt, "NF");
                AddCountry(dt, "NG");
                AddCountry(dt, "NI");
                AddCountry(dt, "NL");
                AddCountry(dt, "NO");
                AddCountry(dt, "NP");
                AddCountry(dt, "NR");
                AddCountry(dt, "NU");
                AddCountry(dt, "NZ");
                AddCountry(dt, "OM");
                AddCountry(dt, "PA");
                AddCountry(dt, "PE");
                AddCountry(dt, "PF");
                AddCountry(dt, "PG");
                AddCountry(dt, "PH");
                AddCountry(dt, "PK");
                AddCountry(dt, "PL");
                AddCountry(dt, "PM");
                AddCountry(dt, "PN");
                AddCountry(dt, "PR");
                AddCountry(dt, "PS");
                AddCountry(dt, "PT");
                AddCountry(dt, "PW");
                AddCountry(dt, "PY");
                AddCountry(dt, "QA");
                AddCountry(dt, "RE");
                AddCountry(dt, "RO");
                AddCountry(dt, "RS");
                AddCountry(dt, "RU");
                AddCountry(dt, "RW");
                AddCountry(dt, "SA");
                AddCountry(dt, "SB");
                AddCountry(dt, "SC");
                AddCountry(dt, "SD");
                AddCountry(dt, "SE");
                AddCountry(dt, "SG");
                AddCountry(dt, "SH");
                AddCountry(dt, "SI");
                AddCountry(dt, "SJ");
                AddCountry(dt, "SK");
                AddCountry(dt, "SL");
                AddCountry(dt, "SM");
                AddCountry(dt, "SN");
                AddCountry(dt, "SO");
                AddCountry(dt, "SR");
                AddCountry(dt, "SS");
                AddCountry(dt, "ST");
                AddCountry(dt, "SV");
                AddCountry(dt, "SX");
                AddCountry(dt, "SY");
                AddCountry(dt, "SZ");
                AddCountry(dt, "TC");
                AddCountry(dt, "TD");
                AddCountry(dt, "TF");
                AddCountry(dt, "TG");
                AddCountry(dt, "TH");
                AddCountry(dt, "TJ");
                AddCountry(dt, "TK");
                AddCountry(dt, "TL");
                AddCountry(dt, "TM");
                AddCountry(dt, "TN");
                AddCountry(dt, "TO");
                AddCountry(dt, "TR");
                AddCountry(dt, "TT");
                AddCountry(dt, "TV");
                AddCountry(dt, "TW");
                AddCountry(dt, "TZ");
                AddCountry(dt, "UA");
                AddCountry(dt, "UG");
                AddCountry(dt, "UM");
                AddCountry(dt, "US");
                AddCountry(dt, "UY");
                AddCountry(dt, "UZ");
                AddCountry(dt, "VA");
                AddCountry(dt, "VC");
                AddCountry(dt, "VE");
                AddCountry(dt, "VG");
                AddCountry(dt, "VI");
                AddCountry(dt, "VN");
                AddCountry(dt, "VU");
                AddCountry(dt, "WF");
                AddCountry(dt, "WS");
                AddCountry(dt, "XK");
                AddCountry(dt, "YE");
                AddCountry(dt, "YT");
                AddCountry(dt, "ZA");
                AddCountry(dt, "ZM");
                AddCountry(dt, "ZW");
            }
            // As for currencies, the table is attached to the DataSet only after every row has
            // been built.
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Builds one country row. The code goes into id and code, and name and currency_code come
        /// from GetCountryInfo for that code.
        /// </summary>
        private static void AddCountry(DataTable dt, string code)
        {
            // Detached row with the country schema; it joins dt only at Rows.Add below.
            var dr = dt.NewRow();
            dr["id"] = code;
            dr["code"] = code;
            // A lookup that throws leaves before Rows.Add, so no partial row reaches the table.
            var info = GetCountryInfo(code);
            dr["name"] = info.name;
            // currency_code links a country to the currency list only by value. The currency table
            // uses the code string as id, so a matching value can be found by comparing against
            // its id or code column. No relation or constraint between the two DataSets enforces
            // this link.
            dr["currency_code"] = info.currency_code;
            // Adding the row last keeps every row in the table fully populated.
            dt.Rows.Add(dr);
        }
    }
}
