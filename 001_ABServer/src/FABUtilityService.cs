/*
 * Sets the current thread to US English with fixed date and time patterns, and runs a maintenance
 * pass over every base table of the online MySQL database named in the request. Each table gets
 * ANALYZE; on success the server-wide fulltext flags are set and OPTIMIZE runs, then on success
 * the starting flag value is put back and CHECK runs. A failed step skips only the rest of that
 * table's steps, and the loop goes on.
 */
using System.Data;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        internal static void SetThreadCulture()
        {
            System.Globalization.CultureInfo tmpCultureInfo;
            System.Globalization.DateTimeFormatInfo tmpCultureInfoDate;
            // Both the formatting culture and the UI culture of the calling thread are replaced,
            // so later parsing and formatting on this thread use these patterns.
            tmpCultureInfo = new System.Globalization.CultureInfo("en-US");
            tmpCultureInfoDate = new System.Globalization.DateTimeFormatInfo();
            tmpCultureInfoDate.DateSeparator = "/";
            tmpCultureInfoDate.ShortDatePattern = "MM/dd/yyyy";
            tmpCultureInfoDate.ShortTimePattern = "hh:mm";
            tmpCultureInfoDate.LongTimePattern = "HH:mm:ss";
            tmpCultureInfoDate.FullDateTimePattern = "MM/dd/yyyy HH:mm:ss";
            tmpCultureInfo.DateTimeFormat = tmpCultureInfoDate;
            System.Threading.Thread.CurrentThread.CurrentCulture = tmpCultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = tmpCultureInfo;
        }

        internal static void OptimizeMySQLDatabase(APIExtendedData apiData)
        {
            List<QueryParamML> queryParams = null;
            string errorMessage = "";
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Success, "");

            // Backslashes are doubled before quotes so the added backslashes are not touched
            // again; a'b\c becomes a''b\\c inside the literal.
            string dbName = (apiData.db_name ?? "").Replace("\\", "\\\\").Replace("'", "''");
            DataSet tableNames = FABDataService.GetMisc(apiData, "select Table_Name from information_schema.tables where table_schema = '" + dbName + "' and table_type = 'Base Table' ", DatabaseType.Online, out errorMessage,true);
            if (!string.IsNullOrEmpty(errorMessage))
                throw new System.Exception(errorMessage);
            // Stays "0" if the read fails or returns no rows, since the error from this read is
            // not checked.
            string ftOnly = "0";
            DataSet ftSetting = FABDataService.GetMisc(apiData, "select @@GLOBAL.innodb_optimize_fulltext_only", DatabaseType.Online, out errorMessage, true);
            if (ftSetting != null && ftSetting.Tables.Count > 0 && ftSetting.Tables[0].Rows.Count > 0)
                ftOnly = System.Convert.ToString(ftSetting.Tables[0].Rows[0][0]) == "1" ? "1" : "0";
            foreach (DataRow tbl in tableNames.Tables[0].Rows)
            {
                // Wraps the name in backticks and doubles any inner backtick, so a`b becomes
                // `a``b`.
                string tblName = "`" + System.Convert.ToString(tbl["Table_Name"]).Replace("`", "``") + "`";
                result = FABDataService.ExecuteMisc(apiData, "ANALYZE TABLE " + tblName, DatabaseType.Online, queryParams);
                if (result.ReturnCode == APIReturnCode.Success)
                {
                    // The result of this SET is not checked, because the next call overwrites it.
                    result = FABDataService.ExecuteMisc(apiData, "SET GLOBAL innodb_optimize_fulltext_only=0, innodb_ft_num_word_optimize=2000;", DatabaseType.Online, queryParams);
                    result = FABDataService.ExecuteMisc(apiData, "OPTIMIZE TABLE " + tblName, DatabaseType.Online, queryParams);
                    if (result.ReturnCode == APIReturnCode.Success)
                    {
                        // This turns the server-wide setting back to its value from before the run
                        // before CHECK TABLE, so other sessions see it changed after each table.
                        result = FABDataService.ExecuteMisc(apiData, "SET GLOBAL innodb_optimize_fulltext_only=" + ftOnly + ";", DatabaseType.Online, queryParams);
                        result = FABDataService.ExecuteMisc(apiData, "CHECK TABLE " + tblName, DatabaseType.Online, queryParams);
                    }
                }
            }
        }
    }
}
