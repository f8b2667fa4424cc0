namespace ABGeneral
{
    /// <summary>
    /// The process-wide settings of the server. In offline mode the server runs inside the desktop
    /// program on one machine: the headers come from headerInfo here instead of the request, the
    /// subscription from SubscriptionInformation, and with the MDB data mode the data is read from
    /// Access files under MDBPath. The hosted server runs online: offlinemode stays false (on Mono,
    /// Access through OleDb cannot run at all).
    /// </summary>
    public static class offlineparameters
    {
        public static bool offlinemode = false;

        /// <summary>In offline mode, the data is in Access (MDB/ACCDB) files instead of MySQL.</summary>
        public static bool mdb_data_mode = false;

        /// <summary>Folder of the Access files of offline mode, set by the desktop program.</summary>
        public static string MDBPath = string.Empty;

        /// <summary>The password of the Access files, set by the desktop program.</summary>
        public static string mdb_password = string.Empty;

        /// <summary>The headers of the signed-in desktop user, used for every call in offline mode.</summary>
        public static headerInfo headerInfo = new headerInfo();

        /// <summary>The subscription read from the licence in offline mode.</summary>
        public static ABSubscriptionInformation SubscriptionInformation = new ABSubscriptionInformation();

        /// <summary>The licence mode of the offline installation.</summary>
        public static ABLicenseMode license_mode = default(ABLicenseMode);

        /// <summary>
        /// Where the queries run are written as they are run (the desktop program's query window);
        /// null when nobody watches.
        /// </summary>
        public static QueryProfiler profiler_query = null;

        public static bool isMDBDataModeforService()
        {
            return offlinemode && mdb_data_mode;
        }

        public static ABLicenseMode GetLicenseMode()
        {
            // The online server has no local licence: its subscription is checked per enterprise
            // from the database.
            if (!offlinemode)
            {
                return default(ABLicenseMode);
            }
            return license_mode;
        }
    }

    /// <summary>The text a query watcher collects (offlineparameters.profiler_query).</summary>
    public class QueryProfiler
    {
        public string Text = string.Empty;
    }
}
