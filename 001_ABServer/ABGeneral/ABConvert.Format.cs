using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ABGeneral
{
    /// <summary>
    /// The currency and unit number formats of a company (loaded from its general setup before a
    /// report is made): currency code to its format.
    /// </summary>
    public class ABCurrencyNumberInfo
    {
        public string BaseCurrencyCode = "INR";
        public Dictionary<string, AbCurrencyFormatInfo> CurrencyFormatsDefinition = new Dictionary<string, AbCurrencyFormatInfo>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, AbItemUnitFormatInfo> ItemUnitFormatsDefinition = new Dictionary<string, AbItemUnitFormatInfo>(StringComparer.OrdinalIgnoreCase);

        public void LoadConfiguration(string base_currency_code, List<AbCurrencyFormatInfo> currency_formats, List<AbItemUnitFormatInfo> item_unit_formats)
        {
            if (!string.IsNullOrWhiteSpace(base_currency_code)) BaseCurrencyCode = base_currency_code;
            Dictionary<string, AbCurrencyFormatInfo> currencies = new Dictionary<string, AbCurrencyFormatInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (AbCurrencyFormatInfo info in currency_formats ?? new List<AbCurrencyFormatInfo>())
            {
                if (info != null && !string.IsNullOrWhiteSpace(info.code) && info.CurrencyFormatInfo != null) currencies[info.code] = info;
            }
            Dictionary<string, AbItemUnitFormatInfo> units = new Dictionary<string, AbItemUnitFormatInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (AbItemUnitFormatInfo info in item_unit_formats ?? new List<AbItemUnitFormatInfo>())
            {
                if (info != null && !string.IsNullOrWhiteSpace(info.id)) units[info.id] = info;
            }
            CurrencyFormatsDefinition = currencies;
            ItemUnitFormatsDefinition = units;
        }
    }

    public static partial class ABConvert
    {
        /// <summary>
        /// The format of a currency: the loaded company format when there is one, else the
        /// currency's usual one (INR and BDT group 3 then 2 digits, the others by 3; two decimals).
        /// </summary>
        public static AbCurrencyFormatInfo GetCurrencyInfo(string currency_code)
        {
            string code = string.IsNullOrWhiteSpace(currency_code) ? CurrencyNumberInfo.BaseCurrencyCode : currency_code.Trim().ToUpperInvariant();
            AbCurrencyFormatInfo info;
            if (CurrencyNumberInfo.CurrencyFormatsDefinition != null && CurrencyNumberInfo.CurrencyFormatsDefinition.TryGetValue(code, out info))
            {
                return info;
            }

            info = new AbCurrencyFormatInfo();
            info.code = code;
            info.CurrencyFormatInfo = new NumberFormatInfo();
            info.CurrencyFormatInfo.CurrencyDecimalDigits = 2;
            bool continental = code == "INR" || code == "BDT";
            info.currency_style = continental ? AbCurrencyStyle.CONTINENTAL : AbCurrencyStyle.WESTERN;
            info.CurrencyFormatInfo.CurrencyGroupSizes = continental ? new int[] { 3, 2 } : new int[] { 3 };
            info.CurrencyFormatInfo.CurrencySymbol = CurrencySymbol(code);
            info.HundredSymbol = code == "INR" ? "Paise" : (code == "BDT" ? "Poisha" : "Cents");
            return info;
        }

        private static string CurrencySymbol(string code)
        {
            switch (code)
            {
                case "INR": return "\u20B9";
                case "USD": return "$";
                case "EUR": return "\u20AC";
                case "GBP": return "\u00A3";
                case "JPY": return "\u00A5";
                case "BDT": return "\u09F3";
                case "NPR": return "Rs.";
                default: return code;
            }
        }

        /// <summary>
        /// An amount (given as text) written in the currency's format: its symbol, its grouping
        /// with the given separator and its decimals ("₹ 12,34,567.50").
        /// </summary>
        public static string ToCurrencyFormat(string amount, string currency_code, string group_separator)
        {
            AbCurrencyFormatInfo info = GetCurrencyInfo(currency_code);
            NumberFormatInfo nfi = (NumberFormatInfo)info.CurrencyFormatInfo.Clone();
            nfi.CurrencyGroupSeparator = string.IsNullOrEmpty(group_separator) ? "," : group_separator;
            nfi.CurrencyDecimalSeparator = group_separator == "." ? "," : ".";
            nfi.CurrencyPositivePattern = 2;
            nfi.CurrencyNegativePattern = 9;
            return ToDouble(amount).ToString("C", nfi);
        }

        // GST state codes of India, with the short names used by vehicle numbers and ERP systems.
        private static readonly Dictionary<int, string[]> GSTStates = new Dictionary<int, string[]>
        {
            { 1, new[] { "Jammu and Kashmir", "JK" } }, { 2, new[] { "Himachal Pradesh", "HP" } }, { 3, new[] { "Punjab", "PB" } },
            { 4, new[] { "Chandigarh", "CH" } }, { 5, new[] { "Uttarakhand", "UK" } }, { 6, new[] { "Haryana", "HR" } },
            { 7, new[] { "Delhi", "DL" } }, { 8, new[] { "Rajasthan", "RJ" } }, { 9, new[] { "Uttar Pradesh", "UP" } },
            { 10, new[] { "Bihar", "BR" } }, { 11, new[] { "Sikkim", "SK" } }, { 12, new[] { "Arunachal Pradesh", "AR" } },
            { 13, new[] { "Nagaland", "NL" } }, { 14, new[] { "Manipur", "MN" } }, { 15, new[] { "Mizoram", "MZ" } },
            { 16, new[] { "Tripura", "TR" } }, { 17, new[] { "Meghalaya", "ML" } }, { 18, new[] { "Assam", "AS" } },
            { 19, new[] { "West Bengal", "WB" } }, { 20, new[] { "Jharkhand", "JH" } }, { 21, new[] { "Odisha", "OD" } },
            { 22, new[] { "Chhattisgarh", "CG" } }, { 23, new[] { "Madhya Pradesh", "MP" } }, { 24, new[] { "Gujarat", "GJ" } },
            { 25, new[] { "Daman and Diu", "DD" } }, { 26, new[] { "Dadra and Nagar Haveli and Daman and Diu", "DN" } },
            { 27, new[] { "Maharashtra", "MH" } }, { 28, new[] { "Andhra Pradesh (Before Division)", "AD" } },
            { 29, new[] { "Karnataka", "KA" } }, { 30, new[] { "Goa", "GA" } }, { 31, new[] { "Lakshadweep", "LD" } },
            { 32, new[] { "Kerala", "KL" } }, { 33, new[] { "Tamil Nadu", "TN" } }, { 34, new[] { "Puducherry", "PY" } },
            { 35, new[] { "Andaman and Nicobar Islands", "AN" } }, { 36, new[] { "Telangana", "TS" } },
            { 37, new[] { "Andhra Pradesh", "AP" } }, { 38, new[] { "Ladakh", "LA" } },
            { 96, new[] { "Other Country", "OC" } }, { 97, new[] { "Other Territory", "OT" } },
        };

        /// <summary>
        /// The state of a GST state code: its full name, or its two-letter short name when
        /// full_name is false. Empty for an unknown code.
        /// </summary>
        public static string ToStateName(int state_code, bool full_name)
        {
            string[] state;
            if (!GSTStates.TryGetValue(state_code, out state)) return string.Empty;
            return full_name ? state[0] : state[1];
        }

        /// <summary>The two-digit GST code ("27") of a state given by name or short name; empty when unknown.</summary>
        public static string ToStateCode(string state_name)
        {
            if (string.IsNullOrWhiteSpace(state_name)) return string.Empty;
            string name = Normalize(state_name);
            foreach (KeyValuePair<int, string[]> kv in GSTStates)
            {
                if (Normalize(kv.Value[0]) == name || kv.Value[1].Equals(state_name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return kv.Key.ToString("00");
                }
            }
            // Older spellings.
            switch (name)
            {
                case "orissa": return "21";
                case "pondicherry": return "34";
                case "uttaranchal": return "05";
                case "dadraandnagarhaveli": return "26";
                case "newdelhi": return "07";
            }
            return string.Empty;
        }

        private static readonly string[] NepaliMonths = { "Baisakh", "Jestha", "Asar", "Shrawan", "Bhadra", "Asoj", "Kartik", "Mangsir", "Poush", "Magh", "Falgun", "Chaitra" };

        /// <summary>
        /// A date in the Nepali (Bikram Sambat) calendar, written yyyy.MM.dd as Nepal's billing
        /// system (CBMS) takes it. The month is NepaliDate's (the sun's sign); the day counts from
        /// the month's first day; the year is the AD year plus 57 from Baisakh, plus 56 before it.
        /// </summary>
        public static string EnglishToNepaliDateString(DateTime date)
        {
            if (date <= DBMinimumDate) return string.Empty;
            DateTime day = date.Date;
            string month = new NepaliDate(day).GetMonthName();
            int day_of_month = 1;
            while (day_of_month < 33 && new NepaliDate(day.AddDays(-day_of_month)).GetMonthName() == month) day_of_month++;
            int month_index = Array.IndexOf(NepaliMonths, month);
            int year = day.Year + (day.Month <= 4 && month_index >= 8 ? 56 : 57);
            return year.ToString("0000") + "." + (month_index + 1).ToString("00") + "." + day_of_month.ToString("00");
        }

        private static string Normalize(string s)
        {
            return new string(s.ToLowerInvariant().Replace("&", "and").Where(char.IsLetter).ToArray());
        }
    }
}
