using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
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
        public static void AddInFail(this DataTable dtFailed, int row_no, string key, string message)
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

        /// <summary>
        /// The stock direction of a document: the purchase side receives (its returns and debit
        /// notes issue), the sales side issues (its returns and credit notes receive); other
        /// documents by their words (issue, consumption, out; or receipt, receive, in, opening, production).
        /// The lines of a production by bill of materials are its materials, issued (the finished
        /// item is received beside them). Material returned from the production floor comes back
        /// into the warehouse. A goods return note sends goods back to the supplier, as a purchase return.
        /// </summary>
        public static AbReceiptIssue GetReceiptIssueMode(AbMenuMaster vtype)
        {
            if (vtype == AbMenuMaster.BomProduction || vtype == AbMenuMaster.GOOD_RETURN_NOTES) return AbReceiptIssue.Issue;
            if (vtype == AbMenuMaster.ProductionFloorReturn) return AbReceiptIssue.Receipt;
            // Goods received back from a job order or job work come in (their words, order and challan, would read them as sales and issue).
            if (vtype == AbMenuMaster.JOB_ORDER_RECEIPT || vtype == AbMenuMaster.JobWorkChallanReceipt) return AbReceiptIssue.Receipt;
            HashSet<string> w = ABConvertBusiness.WordsOf(vtype);
            bool reverse = w.Contains("return") || w.Contains("returns");
            switch (ABConvertBusiness.GetSalesOrPurchase(vtype))
            {
                case AbSalesPurchase.Purchase:
                    return reverse || w.Contains("debit") ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt;
                case AbSalesPurchase.Sales:
                    return reverse || w.Contains("credit") ? AbReceiptIssue.Receipt : AbReceiptIssue.Issue;
            }
            foreach (string issue in new[] { "issue", "issues", "consumption", "out", "outward", "wastage", "scrap" })
            {
                if (w.Contains(issue)) return AbReceiptIssue.Issue;
            }
            foreach (string receipt in new[] { "receipt", "receipts", "receive", "received", "in", "inward", "opening", "production", "addition", "arrival", "stock" })
            {
                if (w.Contains(receipt)) return reverse ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt;
            }
            return reverse ? AbReceiptIssue.Receipt : AbReceiptIssue.Issue;
        }

        /// <summary>
        /// Goods coming back from a jobber (a jobber challan's return, a job order's receipt) record
        /// what the jobber consumed: the goods the challan or the issue put at the jobber leave his stock.
        /// </summary>
        public static bool IsJobberConsumptionPanelRequired(AbMenuMaster vtype, ABIssueToProdFloorTreatAs issue_to_floor_treat_as)
        {
            return vtype == AbMenuMaster.JOBBER_CHALLAN_RETURN || vtype == AbMenuMaster.JOB_ORDER_RECEIPT;
        }

        /// <summary>
        /// The tables of the company database that hold rows of each company (those with a
        /// company_id column), read from the schema of the reference database "demo" (as
        /// GetTableNameForSync reads its table list); ent_company itself is left out.
        /// </summary>
        public static List<string> GetTableListWithCompanyID()
        {
            return TablesWithColumn("company_id").Where(t => t != "ent_company").ToList();
        }

        /// <summary>The tables of the company database whose rows are dated (those with a vdate column).</summary>
        public static List<string> GetTableListWithVDate()
        {
            return TablesWithColumn("vdate");
        }

        private static List<string> TablesWithColumn(string column)
        {
            ABServer.APIExtendedData ext_data = new ABServer.APIExtendedData();
            ext_data.db_name = "demo";
            string error;
            DataSet ds = ABServer.FABDataService.GetMisc(ext_data, "select distinct lower(c.table_name) as table_name from information_schema.columns c " +
                " join information_schema.tables t on t.table_schema = c.table_schema and t.table_name = c.table_name and t.table_type = 'BASE TABLE' " +
                " where c.table_schema = database() and lower(c.column_name) = '" + column.ToLowerInvariant() + "' order by 1", DatabaseType.Online, out error, true);
            List<string> tables = new List<string>();
            if (ABConvert.IsEmptyDataSet(ds)) return tables;
            foreach (DataRow dr in ds.Tables[0].Rows) tables.Add(ABConvert.ToString(dr["table_name"]));
            return tables;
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
