/*
 * Builds a report subtitle from the filter: a date range or "As On" date, then a location part
 * when the company setup is multi-location, then a month and year. getStringwithQuote wraps a
 * value in single quotes after removing any quotes inside it.
 */
using System;
using System.Linq;

using ABGeneral;

namespace ABServer
{
    internal static partial class FABReportService
    {
        private static string GetReportSubTile( APIExtendedData apiData,AbIReportFilter filter_data)
        {
            string result = string.Empty;

            string str = string.Empty;
            // A range needs both ends present and applicable; otherwise an applicable period_to
            // alone gives "As On dd/MM/yyyy".
            if (filter_data != null && filter_data.period_from != null && filter_data.period_to != null && filter_data.period_from.applicable && filter_data.period_to.applicable)
            {

                str =str + "From " + ABConvert.ToDateTimeFromString(filter_data.period_from.value, "").ToString("dd/MM/yyyy") + " To " + ABConvert.ToDateTimeFromString(filter_data.period_to.value, "").ToString("dd/MM/yyyy");

            }
            else if (filter_data != null && filter_data.period_to != null && filter_data.period_to.applicable)
            {
                str = str + "As On " + ABConvert.ToDateTimeFromString(filter_data.period_to.value, "").ToString("dd/MM/yyyy");
                             
            }

            result += str;

            // As with the date checks, filter_data is null-checked before each further part.
            if (filter_data != null && ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location && filter_data.location != null && filter_data.location.applicable)
            {
                string locationPart = " - " + filter_data.location.caption;

                string wherein = filter_data.location.value;

                // Quotes are stripped before the checks. An empty value means "All", and a comma
                // means several codes ("Multiple"). Otherwise the single code is looked up, and if
                // the lookup returns null only the caption is kept.
                wherein = wherein.Replace("'", "");
                if (wherein == "")
                {
                    locationPart += " All";
                }
                else if(wherein.Contains(",") ==true)
                {
                    locationPart += " Multiple";
                }
                else
                {
                    ABNameCode masterName = FABDataService.GetMasterName(apiData, AbMenuMaster.Location, wherein);
                    if (masterName != null)
                        locationPart = locationPart + " " + masterName.name;
                }
                result += locationPart;
            }
            // Month and year must both convert to nonzero. For example, month 3 with year number 5
            // appends " Month ", the name for 3, then " - 5".
            if (filter_data != null && filter_data.month != null && filter_data.year != null && ABConvert.ToInt32(filter_data.month.value) != 0 && ABConvert.ToInt32(filter_data.year.value) != 0)
            {
                result = result + " Month " + ABConvert.GetMonthName(ABConvert.ToInt32(filter_data.month.value), true) + " - " + ABConvert.ToInt32(filter_data.year.value);
            }
            return result;
        }

        internal static string getStringwithQuote(string str)
        {
            // Blank or whitespace input comes back unchanged, unquoted.
            if(string.IsNullOrWhiteSpace(ABConvert.ToString(str)))
            {
                return str;
            }else
            {
                return "'" + str.Replace("'","") + "'";
            }
        }
    }
}
