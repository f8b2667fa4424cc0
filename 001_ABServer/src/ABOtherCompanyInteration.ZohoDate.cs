/*
 * Turns a dash-separated year-month-day value into the shared date-time string format, returning
 * an empty string for blank, dashless, short or minimum-date input.
 */
using ABGeneral;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {
            private string ToDate(object objDate)
            {
                if (objDate == null || string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(objDate)))
                {
                    return string.Empty;
                }
                var dt = ABGeneral.ABConvert.ToString(objDate);
                if (!dt.Contains("-"))
                {
                    return string.Empty;
                }
                // Only the first three parts are read as year, month and day; any further parts
                // are ignored.
                var arr = dt.Split('-');
                if (arr.Length < 3)
                {
                    return string.Empty;
                }
                // Parts outside the valid calendar range, such as a month of 13, make this
                // constructor throw instead of returning empty.
                var date = new DateTime(
                    ABGeneral.ABConvert.ToInt32(arr[0]),
                    ABGeneral.ABConvert.ToInt32(arr[1]),
                    ABGeneral.ABConvert.ToInt32(arr[2]));
                if (date == ABGeneral.ABConvert.DBMinimumDate)
                {
                    return string.Empty;
                }
                return ABGeneral.ABConvert.ToDateTimeString(date);
            }
        }
    }
}
