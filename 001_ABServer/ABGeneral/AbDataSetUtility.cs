/*
 * Reads the distinct, non-empty enterprise database names from the static database through
 * FABDataService.GetMisc and returns them as a list.
 */
using System.Collections.Generic;
using System.Data;
using ABServer;

namespace ABGeneral
{
    public static class AbDataSetUtility
    {
        /// <summary>The databases of all enterprises (ent_enterprise.db_name), each once, in name order.</summary>
        public static List<string> GetDataDBList()
        {
            List<string> list = new List<string>();
            string error;
            DataSet ds = FABDataService.GetMisc(null, "select distinct db_name from ent_enterprise where db_name is not null and db_name <> '' order by db_name", DatabaseType.Static, out error);
            // A query error or an empty result gives an empty list, not null.
            if (!string.IsNullOrWhiteSpace(error) || ABConvert.IsEmptyDataSet(ds))
            {
                return list;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string db_name = ABConvert.ToString(dr["db_name"]).Trim();
                // Trim can leave a name empty, or make two names equal that the query kept apart,
                // so both cases are checked again here.
                if (db_name.Length > 0 && !list.Contains(db_name)) list.Add(db_name);
            }
            return list;
        }
    }
}
