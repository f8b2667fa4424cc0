/*
 * Builds SQL text fragments: a branch exclusion clause, quoted ID lists, date literals whose
 * format depends on the database mode, and a quoted, comma-separated list holding a ledger group's
 * id and the ids of its descendants. GetRecursiveLedgerGroupIDs loads every group of the
 * enterprise and company once, then GetRecursiveLedgerGroupChildIDs walks the parent links of that
 * table in memory.
 */
using System;
using System.Data;
using ABGeneral;
namespace ABServer
{

    internal static partial class FABDataService
    {
        private static string AddBranchCrit(string SkipBranchIDs, string branch_field)
        {
            if (SkipBranchIDs != "")
            {
                // Example: SkipBranchIDs "1, 'b'" gives " and branch_field not in ('1','b') ".
                return " and " + branch_field + " not in (" + QuoteIDList(SkipBranchIDs) + ") ";
            }
            return "";
        }
        private static string QuoteIDList(string ids)
        {
            string[] items = ids.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                // One pair of surrounding quotes is stripped so an item that is already quoted is
                // not quoted twice; inner quotes are then doubled, so 'a'b' becomes 'a''b'.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2);
                }
                items[i] = "'" + item.Replace("'", "''") + "'";
            }
            return string.Join(",", items);
        }
        private static string GetDate(string date_string)
        {
            DateTime dtResult = ABConvert.ToDateTimeFromString(date_string, "");
            // MDB mode needs the #MM/dd/yyyy# literal with invariant culture; otherwise an ISO
            // yyyy-MM-dd string in single quotes is used.
            if (offlineparameters.isMDBDataModeforService())
            {
                return "#" + dtResult.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#";
            }
            return "'" + dtResult.ToString("yyyy-MM-dd") + "'";
        }
        internal static string GetRecursiveLedgerGroupIDs(APIExtendedData apiData, string ledger_group_code)
        {
            string error;

            DataSet ds = GetMisc(apiData, "select id, code, parent_id " +
                " from mst_ledger_group  where enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' and company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "'", DatabaseType.Online, out error, true);
            DataRow[] found_rows = null;
            // Input that parses to a non-empty Guid is matched on id; anything else is matched on
            // code.
            if (ABConvert.ToGuid(ledger_group_code) != Guid.Empty)
            {
                found_rows = ds.Tables[0].Select("id = '" + ledger_group_code.Replace("'", "''") + "'");
            }
            else
            {
                found_rows = ds.Tables[0].Select("code = '" + ledger_group_code.Replace("'", "''") + "'");
            }
            if (found_rows == null || found_rows.Length == 0)
            {
                // With no match, the quoted empty Guid is returned so the result is still a
                // one-item quoted list.
                return "'" + Guid.Empty + "'";
            }
            return "'" + ABConvert.ToString(found_rows[0]["id"]) + "'" + GetRecursiveLedgerGroupChildIDs(ds.Tables[0], ABConvert.ToString(found_rows[0]["id"]), 0);

        }
        private static string GetRecursiveLedgerGroupChildIDs(DataTable dt, string parent_id, int level)
        {
            // Past level 5 the walk stops and appends the empty Guid instead, which also ends
            // recursion when parent links form a cycle.
            if (level > 5)
            {
                return ",'" + Guid.Empty + "'";
            }
            DataRow[] found_rows = dt.Select("parent_id = '" + parent_id + "'");
            string recursiveListing = "";
            foreach (DataRow dr in found_rows)
            {
                // Depth-first: each child adds ",'id'" and then its own descendants, so the result
                // joins straight onto the root id.
                recursiveListing += ",'" +
                    ABConvert.ToString(dr["id"]) + "'" +
                    GetRecursiveLedgerGroupChildIDs(dt, ABConvert.ToString(dr["id"]), level + 1);
            }
            return recursiveListing;
        }
    }
}
