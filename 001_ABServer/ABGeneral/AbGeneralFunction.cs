using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace ABGeneral
{
    /// <summary>Helpers shared by the services: answers, lists of failed rows, progress of offline imports, files.</summary>
    public static partial class AbGeneralFunction
    {
        /// <summary>Marks the answer as succeeded and returns it (ABServiceRetObject.ReturnOK).</summary>
        public static ABServiceRetObject ReturnOK(ABServiceRetObject retObject)
        {
            if (retObject == null)
            {
                return new ABServiceRetObject(APIReturnCode.OK, string.Empty);
            }
            return retObject.ReturnOK();
        }

        /// <summary>
        /// Adds a row to the table of failed rows of an import or a batch (its columns row_no, key
        /// and message are made on first use); the table goes back to the client as JSON.
        /// </summary>
        public static void AddInFail(DataTable dtFailed, int row_no, string key, string message)
        {
            if (dtFailed == null) return;
            if (!dtFailed.Columns.Contains("row_no")) dtFailed.Columns.Add("row_no", typeof(int));
            if (!dtFailed.Columns.Contains("key")) dtFailed.Columns.Add("key", typeof(string));
            if (!dtFailed.Columns.Contains("message")) dtFailed.Columns.Add("message", typeof(string));
            DataRow dr = dtFailed.NewRow();
            dr["row_no"] = row_no;
            dr["key"] = key ?? string.Empty;
            dr["message"] = message ?? string.Empty;
            dtFailed.Rows.Add(dr);
        }

        /// <summary>Steps of the import running now, for the desktop program's progress bar (offline mode).</summary>
        public static int OfflineProgressMax;
        public static int OfflineProgressValue;

        public static void SetOfflineProgressMax(int max)
        {
            Interlocked.Exchange(ref OfflineProgressMax, Math.Max(0, max));
            Interlocked.Exchange(ref OfflineProgressValue, 0);
        }

        public static void IncreaseOfflineProgress()
        {
            Interlocked.Increment(ref OfflineProgressValue);
        }

        /// <summary>The object of an XML file written by XmlSerializer; null when it cannot be read.</summary>
        public static object ReadObjectFromFile(Type type, string path)
        {
            if (type == null || string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    return new XmlSerializer(type).Deserialize(fs);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
