/*
 * Gathers small helpers of FABDataService that read or write a few rows through GetMiscParam,
 * MiscSet and DataAccess.SetData, or call out over HTTP with WebClient. Several lookups return an
 * empty string, null or a fixed default when nothing is found, so callers test the value rather
 * than a return code. List builders hand back a DataTable, or JSON in an ABServiceRetObject
 * outside offline mode. The log writers return nothing, and InitiatePaymentLink hands PayTM and
 * PhonePe to their integration classes while creating and logging a RazorPay link itself.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using ABGeneral;
using Integration;

namespace ABServer
{
    /// <summary>
    /// Small lookups and services of FABDataService: databases and companies, switches, lists for
    /// the short lists, mappings, API logs, due dates, payment links.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Databases, companies, calls to the online service

        /// <summary>
        /// The database of an enterprise (ent_enterprise.db_name).
        /// </summary>
        internal static string GetDBName(APIExtendedData apiData, string enterprise_id)
        {
            string error;
            // No context is passed and the Static database is read, so this works before any
            // company context exists; no row gives an empty string.
            DataSet ds = GetMiscParam(null, "select db_name from ent_enterprise where id = @1", DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Guid, enterprise_id));
            return ABConvert.IsEmptyDataSet(ds) ? string.Empty : ABConvert.ToString(ds.Tables[0].Rows[0]["db_name"]);
        }

        /// <summary>
        /// The context of a company for work without a caller (print captions, images).
        /// </summary>
        internal static APIExtendedData GetAPIData(string company_id)
        {
            string error;
            // When no context can be built, a bare one holding only company_id is returned, never
            // null.
            return GetCompanyAPIData(company_id, out error) ?? new APIExtendedData { company_id = company_id };
        }

        /// <summary>
        /// The company's child companies and itself, quoted for an IN list (companies whose
        /// con_setup_general.parent_company_id is this one, down the chain).
        /// </summary>
        internal static string GetAllChildCompany(APIExtendedData apiData, string company_id)
        {
            List<string> ids = new List<string> { company_id };
            // Breadth-first walk: ids grows while it is read, each child found is queried in turn,
            // and the walk stops once 500 ids are held. Children already listed, compared ignoring
            // case, are skipped, which also ends the walk if parent links loop. Example: A with
            // children B and C, and B with child D, gives 'A', 'B', 'C', 'D'.
            for (int i = 0; i < ids.Count && ids.Count < 500; i++)
            {
                string error;
                DataSet ds = GetMiscParam(apiData, "select company_id from con_setup_general where parent_company_id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, ids[i]));
                // A company without children, or a failed query, adds nothing and the walk moves
                // on.
                if (ABConvert.IsEmptyDataSet(ds)) continue;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string id = ABConvert.ToString(dr["company_id"]);
                    if (AbValidateData.IsValidGUID(id) && !ids.Contains(id, StringComparer.OrdinalIgnoreCase)) ids.Add(id);
                }
            }
            return string.Join(", ", ids.Select(i => "'" + ABConvert.ToGuid(i) + "'"));
        }

        /// <summary>
        /// Calls an operation of the online service (setting service_url) with a JSON body, as the
        /// offline program does for what only the online side keeps (SMS balances, the Express GST
        /// relay); gives the reply text, empty when the call fails. The body goes as it is: the
        /// operations called read it unencrypted (the Express GST callers pass true, the others false).
        /// </summary>
        internal static string postData(string method, string data, string service, bool json)
        {
            // The address is service_url without its trailing slash, then "/", the service,
            // ".svc/" and the method; service "Sms" and method "Balance" give service_url +
            // "/Sms.svc/Balance".
            string url = ABConvert.ToString(ConfigurationManager.AppSettings["service_url"]).TrimEnd('/') + "/" + service + ".svc/" + method;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Encoding = Encoding.UTF8;
                    // UploadString posts the body as UTF-8 JSON and returns the reply body as
                    // text.
                    return client.UploadString(url, "POST", data);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a non-success HTTP status (WebClient throws on those), is
                // logged with the address and turned into an empty string.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, url);
                return string.Empty;
            }
        }

        /// <summary>
        /// Posts a statement to the LANRERIA listener and reads its result.
        /// </summary>
        internal static LANRERIAServiceRetObject postDataForLANRERIA(string url, string data)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Encoding = Encoding.UTF8;
                    string reply = client.UploadString(url, "POST", data);
                    // A reply that does not deserialize to LANRERIAServiceRetObject becomes an
                    // Error carrying the raw reply text.
                    LANRERIAServiceRetObject ret = ABConvert.JsonToClass(typeof(LANRERIAServiceRetObject), reply) as LANRERIAServiceRetObject;
                    if (ret != null) return ret;
                    return new LANRERIAServiceRetObject(LANRERIAServiceError.Error, "Invalid reply: " + reply);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are not logged; only their message travels back in the Error
                // object.
                return new LANRERIAServiceRetObject(LANRERIAServiceError.Error, ex.Message);
            }
        }

        /// <summary>
        /// Heavy operations (imports, syncs, dashboards, some reports) can be stopped for
        /// maintenance: the setting stop_advance_operation lists the stopped ones by name.
        /// </summary>
        internal static bool StopAdvanceOperation(AdvanceOperationType operation)
        {
            // Example: a setting of "OpA; OpB" stops the operations whose enum names are OpA and
            // OpB, matched ignoring case; any operation not listed runs.
            string stopped = ABConvert.ToString(ConfigurationManager.AppSettings["stop_advance_operation"]);
            return stopped.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(s => string.Equals(s.Trim(), operation.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Filters and formats

        /// <summary>
        /// The locations the user is kept from, quoted for an IN list; empty when none.
        /// </summary>
        internal static string GetSkipBranchID(APIExtendedData apiData)
        {
            ABUserPermissionDataSkip access = ServerStatic.GetUserDataAccess(apiData, apiData.user_id);
            // No data access record or no skip list means nothing is excluded.
            if (access == null || access.skip_location_ids == null) return string.Empty;
            // Entries that are not valid GUIDs are dropped, and the rest are quoted and joined
            // with ", ".
            return string.Join(", ", access.skip_location_ids.Where(AbValidateData.IsValidGUID).Select(i => "'" + ABConvert.ToGuid(i) + "'"));
        }

        /// <summary>
        /// A condition for a list of ids ("a,b" or "'a','b'"): the format with the quoted list in
        /// {0}; nothing when the list is empty.
        /// </summary>
        internal static string AddCrit(string format, string ids)
        {
            // Only commas split the list; each entry is trimmed of spaces and single quotes, and
            // empty entries are dropped.
            List<string> list = ABConvert.ToString(ids).Split(',').Select(s => s.Trim().Trim('\'').Trim()).Where(s => s.Length > 0).ToList();
            if (list.Count == 0) return string.Empty;
            // Backslashes and single quotes are doubled before quoting. Example: format "id in
            // ({0})" with ids "a, 'b'" gives "id in ('a', 'b')", while an empty list gives "".
            return string.Format(format, string.Join(", ", list.Select(s => "'" + s.Replace("\\", "\\\\").Replace("'", "''") + "'")));
        }

        /// <summary>
        /// A charge of a bill worked out from its rate, added or deducted as the billing setup of
        /// the charge says.
        /// </summary>
        internal static double GetAmountAsPerSetup(ABBillingSetup setup, double amount)
        {
            // Without a setup the amount is returned as it came, unrounded.
            if (setup == null) return amount;
            double value = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            // The sign follows the name of add_deduct: a name starting with Deduct or Less makes
            // the rounded magnitude negative (12.3456 gives -12.35); any other name keeps the
            // rounded value, sign included.
            return setup.add_deduct.ToString().StartsWith("Deduct", StringComparison.OrdinalIgnoreCase) || setup.add_deduct.ToString().StartsWith("Less", StringComparison.OrdinalIgnoreCase) ? -Math.Abs(value) : value;
        }

        /// <summary>
        /// Address lines joined: street, city, state, country and pin, the empty ones left out.
        /// </summary>
        internal static string GetCombinedAddress(string address, string country, string state, string city, string pin)
        {
            // The order is street, city, state, country, whatever order the parameters come in;
            // blank parts are skipped and the others trimmed.
            string combined = string.Join(", ", new[] { address, city, state, country }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            // The pin follows " - " only when something precedes it, so "Main St", "Pune" and
            // "411001" give "Main St, Pune - 411001", and a pin alone is returned alone.
            if (!string.IsNullOrWhiteSpace(pin)) combined += (combined.Length > 0 ? " - " : "") + pin.Trim();
            return combined;
        }

        /// <summary>
        /// An amount in thousands (K), lakhs or crores for the dashboard, by the company currency's
        /// grouping.
        /// </summary>
        internal static string GetThousandFormat(APIExtendedData apiData, double value)
        {
            string currency = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
            // Continental currencies group by lakhs and crores and the others by millions and
            // billions; thousands apply to both.
            bool continental = ABConvert.GetCurrencyInfo(currency).currency_style == AbCurrencyStyle.CONTINENTAL;
            double abs = Math.Abs(value);
            string sign = value < 0 ? "-" : "";
            if (continental)
            {
                // Example: 2,500,000 gives "25 L" for a continental currency and "2.5 M"
                // otherwise; "0.##" drops trailing zeros, so 1,200 gives "1.2 K".
                if (abs >= 10000000) return sign + (abs / 10000000).ToString("0.##") + " Cr";
                if (abs >= 100000) return sign + (abs / 100000).ToString("0.##") + " L";
            }
            else
            {
                if (abs >= 1000000000) return sign + (abs / 1000000000).ToString("0.##") + " B";
                if (abs >= 1000000) return sign + (abs / 1000000).ToString("0.##") + " M";
            }
            if (abs >= 1000) return sign + (abs / 1000).ToString("0.##") + " K";
            // Below 1,000 the value is shown as is, to at most two decimals, with the sign put
            // back in front.
            return sign + abs.ToString("0.##");
        }

        #endregion

        #region Lists

        private static DataSet EnumList(Type enumType, bool skip_none = true)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("name", typeof(string));
            // Distinct removes aliases that share one value, so each value appears once.
            foreach (object v in Enum.GetValues(enumType).Cast<object>().Distinct())
            {
                // Value 0 is skipped unless skip_none is false, as for the widget list.
                if (skip_none && Convert.ToInt32(v) == 0) continue;
                // A space is put between a lower-case letter and the capital after it, so
                // "SalesOrder" shows as "Sales Order".
                dt.Rows.Add(Convert.ToInt32(v), System.Text.RegularExpressions.Regex.Replace(v.ToString(), "(?<=[a-z])(?=[A-Z])", " "));
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        internal static DataSet GetDashboardKeyFigureGroup()
        {
            return EnumList(typeof(AbDashboardKeyFigureGroup));
        }

        internal static DataSet GetDashboardWidget()
        {
            return EnumList(typeof(AbDashboardWidgetType), false);
        }

        /// <summary>
        /// The WhatsApp message plans on sale (support database).
        /// </summary>
        internal static DataSet GetWhatsAppPlan()
        {
            string error;
            // A null inactive counts as active; plans are listed cheapest first.
            return GetMiscParam(null, "select id, name, messages, amount from ab_whatsapp_plan where ifnull(inactive, 0) = 0 order by amount", DatabaseType.Support, out error);
        }

        /// <summary>
        /// A master list as a table (id, parent_id and the rest) for walking its tree: ledger groups,
        /// item groups, the reporting hierarchy of employees, or any list the short lists give.
        /// </summary>
        internal static DataTable GetMasterList(APIExtendedData apiData, AbMasterListType master_list_type)
        {
            string error;
            string sql = null;
            // Three tree lists have their own query; for the employee hierarchy each employee's
            // reporting_to_id comes from their posting with the latest effective_from.
            if (master_list_type == AbMasterListType.mst_ledger_account_group) sql = "select id, parent_id, name, code from mst_ledger_group where company_id in (@c)";
            else if (master_list_type == AbMasterListType.mst_item_group) sql = "select id, parent_id, name, code from mst_item_group where company_id in (@c)";
            else if (master_list_type == AbMasterListType.mst_hierarchy) sql = "select e.id, p.reporting_to_id, e.name, e.code from mst_employee e left outer join mst_employee_posting p on p.id = (select id from mst_employee_posting where emp_id = e.id order by effective_from desc limit 1) where e.company_id in (@c)";
            if (sql != null)
            {
                // @c is replaced as text, not bound, by what GetRecursiveParentCompany gives for
                // the company's parent_company_id.
                DataSet ds = GetMiscParam(apiData, sql.Replace("@c", GetRecursiveParentCompany(apiData, ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id)), DatabaseType.Online, out error);
                return AbValidateData.IsNotValidDataSet(ds) ? null : ds.Tables[0];
            }
            // Any other type falls back to the short list with an empty filter; a DataTable is
            // preferred, then parsed JSON, and null when neither came back.
            ABServiceRetObject ret = GetShortList(apiData, master_list_type, "");
            if (ret.objDataTable != null) return ret.objDataTable;
            return string.IsNullOrWhiteSpace(ret.JsonDataTable) ? null : ABConvert.JsonToDataTable(ret.JsonDataTable);
        }

        /// <summary>
        /// The records a custom field of type "list of ..." offers (customers, vendors, employees,
        /// locations, projects, activities, orders, invoices, requisitions, assets), as the short
        /// lists give them: id, name and code.
        /// </summary>
        internal static ABServiceRetObject GetMasterList(APIExtendedData apiData, ABAttributeMasterType master_type, string new_id)
        {
            string sql;
            switch (master_type)
            {
                // Customers and vendors share mst_party and are told apart by master_type, the
                // menu's integer value written into the query text.
                case ABAttributeMasterType.Customer: sql = "select id, name, code from mst_party where company_id = @1 and master_type = " + AbMenuMaster.Customer.GetHashCode(); break;
                case ABAttributeMasterType.Vender: sql = "select id, name, code from mst_party where company_id = @1 and master_type = " + AbMenuMaster.Vendor.GetHashCode(); break;
                case ABAttributeMasterType.Employee: sql = "select id, name, code from mst_employee where company_id = @1"; break;
                case ABAttributeMasterType.Location: sql = "select id, name, code from mst_location where company_id = @1"; break;
                case ABAttributeMasterType.WorkProject: sql = "select id, name, code from mst_work_project where company_id = @1"; break;
                case ABAttributeMasterType.WorkActivity: sql = "select id, name, code from mst_work_activity where company_id = @1"; break;
                case ABAttributeMasterType.ReceiptFromInvoice: sql = "select id, vno as name, vno as code from tr_order where company_id = @1 and vtype = " + AbMenuMaster.CustomerPO.GetHashCode(); break;
                case ABAttributeMasterType.IssueFromInvoice:
                // IssueFromInvoice falls through to PO_INVOICE, so both list the PO orders.
                case ABAttributeMasterType.PO_INVOICE: sql = "select id, vno as name, vno as code from tr_order where company_id = @1 and vtype = " + AbMenuMaster.PO.GetHashCode(); break;
                case ABAttributeMasterType.ReceiptFromPurchase: sql = "select id, vno as name, vno as code from tr_invoice where company_id = @1 and vtype = " + AbMenuMaster.Invoice.GetHashCode(); break;
                case ABAttributeMasterType.RequisitionFromIssue: sql = "select id, vno as name, vno as code from tr_requisition where company_id = @1 and vtype = " + AbMenuMaster.Requisition.GetHashCode(); break;
                // Assets are listed by asset_no, which stands for the id, name and code alike.
                case ABAttributeMasterType.AssetFromMaintenance: sql = "select asset_no as id, asset_no as name, asset_no as code from et_asset_detail where company_id = @1"; break;
                // An unlisted type answers Success with "Data Not Exist", the same reply as an
                // empty result.
                default: return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
            }
            // The id filter is added only for a valid GUID; @2 is always passed and unused without
            // the filter.
            if (AbValidateData.IsValidGUID(new_id)) sql += " and id = @2";
            string error;
            DataSet ds = GetMiscParam(apiData, sql + " order by name", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, new_id));
            // A query error comes back as TransactionFailed, not Error.
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.TransactionFailed, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            // In offline mode the table itself is returned; otherwise it travels as JSON.
            if (offlineparameters.offlinemode) ret.objDataTable = ds.Tables[0];
            else ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// The default master of a type (mst_default_master): the one a new record takes when none
        /// is chosen.
        /// </summary>
        internal static string GetDefaultMasterID(APIExtendedData apiData, AbMenuMaster master_type)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select master_id from mst_default_master where company_id = @1 and master_type = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()));
            // Only the first row counts; no default gives an empty string.
            return ABConvert.IsEmptyDataSet(ds) ? string.Empty : ABConvert.ToString(ds.Tables[0].Rows[0]["master_id"]);
        }

        /// <summary>
        /// The second ids mapped to a first id (map_common, one mapping type), comma separated.
        /// </summary>
        internal static string GetMapCommonID2(APIExtendedData apiData, ABMappingType mapping_type, string id1)
        {
            DataTable dt = GetCommonMapping(apiData, mapping_type, id1);
            // Example: rows whose id2 values are X and Y give "X,Y"; no rows or a failed query
            // give an empty string.
            return dt == null ? string.Empty : string.Join(",", dt.Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r["id2"])));
        }

        /// <summary>
        /// The mapping rows of a first id (id1, id2, mapping type), as Save_MapCommon keeps them.
        /// </summary>
        internal static DataTable GetCommonMapping(APIExtendedData apiData, ABMappingType mapping_type, string id1)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select id, id1, id2, mapping_type from map_common where enterprise_id = @1 and company_id = @2 and mapping_type = @3 and id1 = @4",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, (int)mapping_type), new QueryParamML(ParamTypeML.Guid, id1));
            // Rows are limited to this enterprise, company and mapping type; a failed or invalid
            // result gives null.
            return AbValidateData.IsNotValidDataSet(ds) ? null : ds.Tables[0];
        }

        #endregion

        #region Logs

        /// <summary>
        /// One row per call of an import API (log_api): what document, with what outcome.
        /// </summary>
        internal static void LogAPI(APIExtendedData apiData, string api_name, string document_no, string vdate, string message, APIReturnCode return_code, AbMenuMaster vtype)
        {
            // Names and document numbers are sent with a length of 100; the outcome of the write
            // is not returned.
            DataAccess.SetData(apiData, new List<SetDataInfo> { MiscSet(DatabaseType.Online,
                "insert into log_api (id, updated_at, enterprise_id, company_id, user_id, api_name, vtype, document_no, vdate, return_code, message) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)",
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, apiData.user_id), new QueryParamML(ParamTypeML.String, api_name, 100),
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.String, document_no, 100), new QueryParamML(ParamTypeML.Date, vdate),
                new QueryParamML(ParamTypeML.Int, return_code.GetHashCode()), new QueryParamML(ParamTypeML.Text, message)) });
        }

        /// <summary>
        /// Who changed an integration setup and when (log_integration).
        /// </summary>
        internal static void SaveIntegrationLog(APIExtendedData apiData, AbIntegrationType integration_type, string user_id)
        {
            // The user recorded is the user_id argument, which need not be apiData.user_id.
            DataAccess.SetData(apiData, new List<SetDataInfo> { MiscSet(DatabaseType.Online,
                "insert into log_integration (id, updated_at, enterprise_id, company_id, integration_type, user_id) values (@1, @2, @3, @4, @5, @6)",
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, (int)integration_type), new QueryParamML(ParamTypeML.Guid, user_id)) });
        }

        /// <summary>
        /// A document imported from Tally keeps the Tally id, so a later import finds it
        /// (log_tally_import, removed with the document by DeleteLogTallyImport).
        /// </summary>
        internal static void LogImportTally(APIExtendedData apiData, string vid, AbMenuMaster VType, string tally_id)
        {
            // Without a Tally id nothing is written.
            if (string.IsNullOrWhiteSpace(tally_id)) return;
            // The delete and the insert go in one SetData list, in that order, so each document
            // keeps at most one row from this method.
            DataAccess.SetData(apiData, new List<SetDataInfo> {
                MiscSet(DatabaseType.Online, "delete from log_tally_import where company_id = @1 and vid = @2", new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)),
                MiscSet(DatabaseType.Online, "insert into log_tally_import (id, updated_at, enterprise_id, company_id, vid, vtype, tally_id) values (@1, @2, @3, @4, @5, @6, @7)",
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, tally_id, 100)) });
        }

        #endregion

        #region Document helpers

        /// <summary>
        /// A reference number may stand once per document type (and party, when given) of the
        /// company; the document itself is left out.
        /// </summary>
        internal static ABServiceRetObject IsReferenceNoDuplicate(APIExtendedData apiData, AbMenuMaster VType, string ref_no, string vdate, string location_id, string party_id, string id)
        {
            // A blank reference number is never a duplicate.
            if (string.IsNullOrWhiteSpace(ref_no)) return new ABServiceRetObject(APIReturnCode.Success, "");
            string table = FABUtilityService.GetTableName(VType);
            // A document type without a table, or whose table has no ref_no column, passes
            // unchecked.
            if (string.IsNullOrWhiteSpace(table) || !HasColumn(apiData, table, "ref_no")) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            // id <> ifnull(@4, '') leaves the document itself out, and with a null id (a new
            // document) compares against ''. The party filter is added only for a valid party
            // GUID; @5 is always passed.
            DataSet ds = GetMiscParam(apiData, "select vno from " + table + " where company_id = @1 and vtype = @2 and ref_no = @3 and id <> ifnull(@4, '')" + (AbValidateData.IsValidGUID(party_id) ? " and party_id = @5" : ""),
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.String, ref_no), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Guid, party_id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                // The message names the vno of the first matching document.
                return new ABServiceRetObject(APIReturnCode.FieldValueReapeting, "Reference No " + ref_no + " already used in " + ABConvert.ToString(ds.Tables[0].Rows[0]["vno"]));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The due date of a bill: its date plus the days of its payment term; the date in IDValue.
        /// </summary>
        internal static ABServiceRetObject GetDueDate(APIExtendedData apiData, string payment_term_id, string vdate)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select * from mst_payment_terms where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, payment_term_id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Payment term not found");
            DataRow dr = ds.Tables[0].Rows[0];
            // The first of days, credit_days and due_days that exists in the row supplies the
            // days; with none of them the due date is the bill date itself.
            string column = new[] { "days", "credit_days", "due_days" }.FirstOrDefault(c => dr.Table.Columns.Contains(c));
            int days = column == null ? 0 : ABConvert.ToInt32(dr[column]);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            // Example: a bill dated the 10th of a 31-day month with 30 days falls due on the 9th
            // of the next month; the date is given in IDValue and again as JSON.
            ret.IDValue = ABConvert.ToDateTimeString(ABConvert.ToDateTime(vdate).AddDays(days));
            ret.JsonDataTable = ABConvert.ClassToJson(ret.IDValue);
            return ret;
        }

        /// <summary>
        /// The metal rates (gold, silver) in force on a date: the latest rate effective on or
        /// before it.
        /// </summary>
        internal static ABServiceRetObject GetLatestMetalRate(string vdate)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            string error;
            // Only the latest rate effective on or before vdate is taken; none gives
            // NoRecordFound.
            DataSet ds = GetMiscParam(apiData, "select id, effective_from, gold_rate, silver_rate from mst_metal_rate where company_id = @1 and effective_from <= @2 order by effective_from desc limit 1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Date, vdate));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Metal rate not found");
            DataRow dr = ds.Tables[0].Rows[0];
            AbMetalRate info = new AbMetalRate();
            info.id = ABConvert.ToString(dr["id"]);
            info.effective_from = ABConvert.ToDateTimeString(dr["effective_from"]);
            info.gold_rate = ABConvert.ToDouble(dr["gold_rate"]);
            info.silver_rate = ABConvert.ToDouble(dr["silver_rate"]);
            ret = new ABServiceRetObject(APIReturnCode.Success, "", ABConvert.ClassToJson(info));
            return ret;
        }

        /// <summary>
        /// The integration (card machine, wallet) a tender type settles through.
        /// </summary>
        internal static AbIntegrationType GetIntegrationType(APIExtendedData apiData, string tender_id)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select integration_type from mst_tender_type where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, tender_id));
            // An unknown tender gives NotRequired; otherwise the stored integer is cast to the
            // enum.
            return ABConvert.IsEmptyDataSet(ds) ? AbIntegrationType.NotRequired : (AbIntegrationType)ABConvert.ToInt32(ds.Tables[0].Rows[0]["integration_type"]);
        }

        #endregion

        #region Payment links

        /// <summary>
        /// A payment link for a bill through the company's gateway (PayTM, PhonePe, RazorPay), for
        /// the bill's customer; the link is logged (log_payment_link) so its callback finds the bill.
        /// </summary>
        internal static ABServiceRetObject InitiatePaymentLink(APIExtendedData apiData, AbMenuMaster vtype, AbPaymentLink payment_link, string bill_id, string vno, double amount, string customer_id)
        {
            PayTMIntegration.LinkGenerationInput info = new PayTMIntegration.LinkGenerationInput();
            info.bill_id = bill_id;
            info.vtype = vtype.GetHashCode();
            info.vno = vno;
            info.amount = amount;
            info.customer_id = customer_id;
            // The link name keeps only the letters and digits of the company name.
            info.linkName = new string(ServerStatic.GetCompanyBasicSetup(apiData).company_name.Where(char.IsLetterOrDigit).ToArray());
            // The notes join company, user, database and vtype with "|", the context the link
            // carries for its callback.
            info.linkNotes = apiData.company_id + "|" + apiData.user_id + "|" + apiData.db_name + "|" + info.vtype;
            // Customer details are added only for a valid GUID that finds a party row; otherwise
            // the link goes without them.
            if (AbValidateData.IsValidGUID(customer_id))
            {
                string error;
                DataSet ds = GetMiscParam(apiData, "select name, billing_email, billing_phone from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, customer_id));
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    info.customer_name = ABConvert.ToString(ds.Tables[0].Rows[0]["name"]);
                    info.customer_email = ABConvert.ToString(ds.Tables[0].Rows[0]["billing_email"]);
                    info.customer_mobile = ABConvert.ToString(ds.Tables[0].Rows[0]["billing_phone"]);
                }
            }
            // PayTM and PhonePe are handed to their own integration classes, which build the link
            // from the same input; only RazorPay is created and logged below.
            if (payment_link == AbPaymentLink.PayTM) return ABPayTMIntegration.GeneratePayTMLink(apiData, info);
            if (payment_link == AbPaymentLink.PhonePe) return ABPhonePeIntegration.GenerateLink(apiData, info);
            if (payment_link != AbPaymentLink.RazorPay) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Payment link not supported: " + payment_link);

            ABServiceRetObject ret = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.RazorPay);
            // The stored config counts only when its reply code is OK; its config_value is then
            // parsed as the RazorPay setup.
            AbIIntegrationConfigResponse config = ret == null || ret.ReturnCode != APIReturnCode.OK ? null : ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), ret.JsonDataTable) as AbIIntegrationConfigResponse;
            RazorPayIntegration.IntegrationSetup setup = config == null ? null : ABConvert.JsonToClass(typeof(RazorPayIntegration.IntegrationSetup), config.config_value) as RazorPayIntegration.IntegrationSetup;
            // A missing config, or one that does not parse, ends with Missing_IntegrationSetup
            // before any call to RazorPay.
            if (setup == null) return new ABServiceRetObject(APIReturnCode.Missing_IntegrationSetup, "Integration Setup not found");
            IntegrationRetObject link = RazorPayIntegration.GeneratePaymentLink(info.linkNotes, setup.api_key, setup.secret_api_key, info);
            // A null or failed integration result is converted by ReturnFromIntegration and
            // nothing is logged.
            if (link == null || link.ReturnCode != IntegrationReturnCode.OK) return ReturnFromIntegration(link);
            // The log row holds the gateway, the bill (once as a GUID and once as text), the
            // amount, the customer, the link JSON and the gateway message cut to 250.
            ABServiceRetObject saved = DataAccess.SetData(apiData, new List<SetDataInfo> { new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLogPaymentLink,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, info.vtype), new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, bill_id), new QueryParamML(ParamTypeML.String, vno), new QueryParamML(ParamTypeML.Decimal, amount), new QueryParamML(ParamTypeML.Guid, customer_id),
                new QueryParamML(ParamTypeML.String, link.JsonDataTable), new QueryParamML(ParamTypeML.String, bill_id), new QueryParamML(ParamTypeML.String, link.Message, 250)) });
            // If the log write does not return OK, its result is returned instead of the link.
            if (saved.ReturnCode != APIReturnCode.OK) return saved;
            return new ABServiceRetObject(APIReturnCode.OK, "") { JsonDataTable = link.JsonDataTable };
        }

        #endregion
    }
}
