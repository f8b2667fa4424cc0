/*
 * Formats a " - year" suffix for a month, using last year for months not yet reached.
 */
namespace ABServer {
    internal static partial class FABReportViews {
        private static string GetYear(int for_month) {
            // For example, in March month 11 gives the previous year, while month 3 gives the
            // current year.
            return
                for_month > System.DateTime.Now.Month
                    ? $" - {System.DateTime.Now.Year - 1}"
                    : $" - {System.DateTime.Now.Year}";
        }
    }
}
