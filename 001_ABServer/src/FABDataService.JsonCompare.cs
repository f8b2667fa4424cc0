/*
 * Parses two JSON texts for comparison. The first is turned into a five-column table of its
 * properties, with rows indexed by full_name in the shared dicJSONRows; the second is passed to
 * ShowSecondChildren together with a given table.
 */
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
    internal static partial class FABDataService
    {
        private static DataTable ShowFirstJSon(string json)
        {
            var ob = ABGeneral.ABConvert.JsonToDynamicObject(json);
            if (ob == null)
            { 
                return null;
            }
            Newtonsoft.Json.Linq.JObject jOb = ob as Newtonsoft.Json.Linq.JObject;
            if (jOb == null)
            {
                return null;
            }
            // This index is replaced on each call, so it only holds rows from the latest first
            // document.
            dicJSONRows = new Dictionary<string, DataRow>();
            var dts = new DataTable();
            dts.Columns.Add("name");
            dts.Columns.Add("full_name");
            dts.Columns.Add("status");
            dts.Columns.Add("old_value");
            dts.Columns.Add("new_value");

            // Both path prefixes start empty at the root object.
            ShowChildren(jOb.Children(), "",  "", dts);

            foreach (DataRow drrow in dts.Rows)
            {
                var lev = ABGeneral.ABConvert.ToString(drrow["full_name"]);
                if (!string.IsNullOrWhiteSpace(lev))
                {
                    // Rows with a blank full_name are left out; Add throws if two rows share a
                    // full_name.
                    dicJSONRows.Add(lev, drrow);
                }
            }
            return dts;
        }

        private static void ShowSecondJSon(string json, DataTable dt)
        {
            // If the parsed result is null or not a JObject, the method returns without touching
            // the table.
            var ob = ABGeneral.ABConvert.JsonToDynamicObject(json);
            if (ob == null)
            {
                return;
            }
            Newtonsoft.Json.Linq.JObject jOb = ob as Newtonsoft.Json.Linq.JObject;
            if (jOb == null)
            {
                return;
            }
            ShowSecondChildren(jOb.Children(), "", "", dt);
        }
    }
}
