/*
 * Looks up currencies and their rates, lists bank-ledger entries for reconciliation, detects loops
 * in parent trees, finds the custom fields that draw on a master's records, and applies bulk edits
 * to saved masters. Rate lookups share one query, CurrencyRates, which returns for each currency
 * the latest rate on or before a date; the all-currency and one-currency entry points differ only
 * in the filter and in how they report an empty result. Bulk updates go through BulkUpdate for
 * each record: the caller's display delegate loads it, SetFieldByName changes its fields by name
 * through reflection, and the caller's save delegate writes it. The per-type entry points only
 * choose the record type, the load and save calls, and an optional map from client field names to
 * record fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Currency rates, bank reconciliation, company trees, custom-field sources, bulk updates of
    /// item masters and a few lists.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Currencies

        /// <summary>
        /// A currency as the enterprise knows it (name, symbol, decimals), for the company's list of
        /// currencies.
        /// </summary>
        internal static AbCurrency GetCurrencyDetailFromEnterprise(ABServiceRetObject retObject, string code)
        {
            // The caller always gets a currency object back; a blank code gives an empty one
            // without a lookup and without an error.
            AbCurrency currency = new AbCurrency();
            if (string.IsNullOrWhiteSpace(code)) return currency;
            // The code is trimmed and upper-cased before the lookup, so " usd" and "USD" find the
            // same currency.
            AbCurrencyInfo info = FABUtilityService.GetCurrencyInfo(code.Trim().ToUpperInvariant());
            // An unknown code adds an error only when retObject is given, and still returns the
            // empty currency, so callers must check the code or the error list.
            if (info == null || string.IsNullOrWhiteSpace(info.code))
            {
                if (retObject != null) retObject.AddError("GetCurrencyDetailFromEnterprise", "Unknown currency " + code);
                return currency;
            }
            currency.code = info.code;
            currency.name = info.name;
            currency.currency_symbol = info.currency_symbol;
            currency.decimal_digit = info.decimal_digit;
            return currency;
        }

        private static DataSet CurrencyRates(APIExtendedData apiData, string effective_from, string currency_code, out string error)
        {
            return GetMiscParam(apiData, "select r.currency_code, r.rate, r.effective_from from mst_currency_conv_rate r where r.company_id = @1 and r.effective_from = (select max(x.effective_from) from mst_currency_conv_rate x where x.company_id = r.company_id and x.currency_code = r.currency_code and x.effective_from <= @2)"
                + (string.IsNullOrWhiteSpace(currency_code) ? "" : " and r.currency_code = @3") + " order by r.currency_code",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Date, effective_from), new QueryParamML(ParamTypeML.String, currency_code));
        }

        /// <summary>
        /// The rate of every currency in force on a date (its latest rate on or before it).
        /// </summary>
        internal static ABServiceRetObject GetLatestCurrencyConversionRate(string effective_from)
        {
            // This error object is returned as it stands when no request context can be obtained.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            string error;
            // An empty currency code leaves out the currency filter, so every currency's rate in
            // force is returned.
            DataSet ds = CurrencyRates(apiData, effective_from, "", out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            // No rates at all counts as success here, unlike the one-currency call, which answers
            // NoRecordFound.
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
            ret = new ABServiceRetObject(APIReturnCode.OK, "", ABConvert.DataTableToJSon(ds.Tables[0]));
            return ret;
        }

        /// <summary>
        /// The rate of one currency in force on a date; the base currency is 1. The rate in IDValue.
        /// </summary>
        internal static ABServiceRetObject GetCurrencyConversionRate(string currency_code, string effective_from)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            // The base currency is matched without regard to case and answered with a rate of 1
            // without querying the rate table.
            if (string.Equals(currency_code, ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code, StringComparison.OrdinalIgnoreCase))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "") { IDValue = "1" };
            }
            string error;
            DataSet ds = CurrencyRates(apiData, effective_from, currency_code, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            // A currency with no rate on or before the date is an error result, so callers can
            // tell it apart from a real rate.
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No rate of " + currency_code + " on " + effective_from);
            ret = new ABServiceRetObject(APIReturnCode.OK, "", ABConvert.DataTableToJSon(ds.Tables[0]));
            // The rate also goes into IDValue as text, after a round trip through double, so
            // callers need not parse the JSON table; it is taken from the first row.
            ret.IDValue = ABConvert.ToString(ABConvert.ToDouble(ds.Tables[0].Rows[0]["rate"]));
            return ret;
        }

        #endregion

        #region Bank reconciliation

        /// <summary>
        /// The entries of a bank ledger for reconciliation: reconciled ones (a clearing date),
        /// pending ones, or both (pending_type 0, 1, 2), by voucher date or clearing date
        /// (date_filter_on 0, 1), optionally of one location; SNO numbers them for matching with the
        /// statement lines. Entries waiting for approval or rejected are left out (vouchers are
        /// posted as not applicable, invoices as open).
        /// </summary>
        internal static DataTable GetBankReconciliation(APIExtendedData apiData, string bank_gl_id, string from_date, string to_date, int pending_type, int date_filter_on, string branch_id)
        {
            // A date_filter_on of 1 filters on the clearing date; any other value filters on the
            // voucher date.
            string date_column = date_filter_on == 1 ? "tm.clearing_date" : "tm.vdate";
            // A pending_type of 0 keeps cleared entries, 1 keeps uncleared ones, and any other
            // value keeps both.
            string pending = pending_type == 0 ? " and tm.clearing_date is not null" : (pending_type == 1 ? " and tm.clearing_date is null" : "");
            string error;
            // Amounts are split into debit and credit columns by the stored side. A row whose
            // filter date is null passes the date range, so when filtering on clearing date every
            // uncleared entry appears whatever the range. A null approval status counts as 0, and
            // the branch filter is added only for a valid GUID.
            DataSet ds = GetMiscParam(apiData, "select 0 as SNO, tm.id, tm.vtype, tm.vid, tm.vno, tm.vdate, p.name as party_name, l.name as contra_name, tm.cheque_no, tm.bank_ref, tm.beneficiary, tm.remark, "
                + "(case when tm.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then tm.amount else 0 end) as debit, (case when tm.debit_credit = " + AbDebitCredit.Credit.GetHashCode() + " then tm.amount else 0 end) as credit, "
                + "tm.clearing_date, tm.bank_statement_id from et_transaction_master tm left outer join mst_party p on p.id = tm.party_id left outer join mst_ledger l on l.id = tm.contra_glid "
                + "where tm.company_id = @1 and tm.gl_id = @2 and ifnull(tm.approval_status, 0) not in (" + AbApprovalStatus.Pending.GetHashCode() + ", " + AbApprovalStatus.REJECTED.GetHashCode() + ") and (" + date_column + " is null or (" + date_column + " >= @3 and " + date_column + " <= @4))"
                + pending + (AbValidateData.IsValidGUID(branch_id) ? " and tm.branch_id = @5" : "") + " order by tm.vdate, tm.vno",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, bank_gl_id),
                new QueryParamML(ParamTypeML.Date, from_date), new QueryParamML(ParamTypeML.Date, to_date), new QueryParamML(ParamTypeML.Guid, branch_id));
            // An unusable result gives null rather than an empty table, so callers must check for
            // null.
            if (AbValidateData.IsNotValidDataSet(ds)) return null;
            DataTable dt = ds.Tables[0];
            // SNO comes from a constant in the select and the column may arrive read-only; it is
            // unlocked before numbering.
            dt.Columns["SNO"].ReadOnly = false;
            int sno = 1;
            // Rows are numbered 1, 2, 3 in voucher date and number order, the order of the query.
            foreach (DataRow dr in dt.Rows) dr["SNO"] = sno++;
            return dt;
        }

        #endregion

        #region Trees and custom fields

        /// <summary>
        /// True when the parent chosen for a record lies below the record (making the tree a loop):
        /// walking up from the parent reaches the record. Companies by their parent company, other
        /// masters by the parent_id of their table.
        /// </summary>
        internal static bool IsParentExistInChild(APIExtendedData apiData, AbMenuMaster master_type, string parent_id, string child_id)
        {
            // Without two valid ids there is nothing to walk, so no loop is reported.
            if (!AbValidateData.IsValidGUID(parent_id) || !AbValidateData.IsValidGUID(child_id)) return false;
            // Companies keep their parent in the company setup keyed by company_id; other masters
            // keep parent_id on their own table keyed by id.
            string sql = master_type == AbMenuMaster.ConCompany ? "select parent_company_id as parent_id from con_setup_general where company_id = @1"
                : "select parent_id from " + FABUtilityService.GetTableName(master_type) + " where id = @1";
            // The walk climbs from the proposed parent toward the root. With child C and proposed
            // parent P whose own parent is C, the first pass reads P's parent C, and the second
            // pass matches C and returns true. A parent equal to the child matches at once.
            string next = parent_id;
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The set of ids already visited ends the walk if the stored tree already has a cycle,
            // and a blank or invalid parent id ends it at the root.
            while (AbValidateData.IsValidGUID(next) && seen.Add(next))
            {
                if (string.Equals(next, child_id, StringComparison.OrdinalIgnoreCase)) return true;
                string error;
                DataSet ds = GetMiscParam(apiData, sql, DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, next));
                // A missing row (or a failed query, whose error is not checked) yields an empty
                // id, which ends the loop as if the root had been reached.
                next = ABConvert.IsEmptyDataSet(ds) ? "" : ABConvert.ToString(ds.Tables[0].Rows[0]["parent_id"]);
            }
            return false;
        }

        /// <summary>
        /// The custom fields (of any kind) that offer records of the master's type as their list:
        /// such records may not be deleted while the fields use them.
        /// </summary>
        internal static List<ABCustomFields> GetApplicableAttribute(APIExtendedData apiData, AbMenuMaster master_type)
        {
            // A master type that no custom field can list gives an empty list without reading any
            // configuration.
            List<ABCustomFields> lst = new List<ABCustomFields>();
            List<ABAttributeMasterType> sources = AttributeSources(master_type);
            if (sources.Count == 0) return lst;
            // Distinct lets each numeric field type be fetched once even if the enum gives one
            // value more than one name.
            foreach (ABCustomFieldsType type in Enum.GetValues(typeof(ABCustomFieldsType)).Cast<ABCustomFieldsType>().Distinct())
            {
                List<ABCustomFields> fields = FABConfigurationService.GetCustomField(apiData, null, apiData.company_id, type);
                // Only fields marked applicable whose list source is one of the master's sources
                // are kept; a null list for a type is skipped.
                if (fields != null) lst.AddRange(fields.Where(f => f.is_applicable && sources.Contains(f.field_master_type)));
            }
            return lst;
        }

        /// <summary>
        /// Maps a master type to the attribute sources that list its records; every type not named
        /// here maps to an empty list.
        /// </summary>
        private static List<ABAttributeMasterType> AttributeSources(AbMenuMaster VType)
        {
            List<ABAttributeMasterType> sources = new List<ABAttributeMasterType>();
            if (VType == AbMenuMaster.Customer) sources.Add(ABAttributeMasterType.Customer);
            else if (VType == AbMenuMaster.Vendor) sources.Add(ABAttributeMasterType.Vender);
            else if (VType == AbMenuMaster.Employee) sources.Add(ABAttributeMasterType.Employee);
            else if (VType == AbMenuMaster.LocationAttribute) sources.Add(ABAttributeMasterType.Location);
            else if (VType == AbMenuMaster.WorkProject) sources.Add(ABAttributeMasterType.WorkProject);
            else if (VType == AbMenuMaster.WorkActivity) sources.Add(ABAttributeMasterType.WorkActivity);
            return sources;
        }

        /// <summary>
        /// The miscellaneous (common) masters of the company, all kinds, or one.
        /// </summary>
        internal static DataSet GetAllMiscMasters(APIExtendedData apiData, string master_id)
        {
            string error;
            // An invalid or blank master_id returns all of the company's common masters, sorted by
            // master type and then name.
            return GetMiscParam(apiData, "select id, name, code, master_type, inactive from mst_common where company_id = @1" + (AbValidateData.IsValidGUID(master_id) ? " and id = @2" : "") + " order by master_type, name",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master_id));
        }

        #endregion

        #region Bulk updates of masters

        /// <summary>
        /// Sets a field of a record from a bulk-update value: the field named (nested address
        /// fields as billing_address_city, list entries as udf_list_1), converted to its type.
        /// </summary>
        private static bool SetFieldByName(object record, string name, string value)
        {
            // Only public instance fields are matched, not properties, and the name is
            // case-sensitive.
            FieldInfo f = record.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (f != null)
            {
                Type t = f.FieldType;
                // An id-and-name field takes the value as its id, with an empty name.
                if (t == typeof(AbIIDValue)) { f.SetValue(record, new AbIIDValue(value, "")); return true; }
                object v = ColumnValue(t, value);
                // A value that cannot be converted for a non-string field fails the set; a string
                // field accepts a null conversion.
                if (v == null && t != typeof(string)) return false;
                f.SetValue(record, v);
                return true;
            }
            // With no exact match, the name is split at underscores from the right into a field
            // and a rest: billing_address_city tries billing_address with city, and udf_list_1
            // tries udf_list with index 1.
            int cut = name.LastIndexOf('_');
            while (cut > 0)
            {
                string head = name.Substring(0, cut), tail = name.Substring(cut + 1);
                FieldInfo nested = record.GetType().GetField(head, BindingFlags.Public | BindingFlags.Instance);
                if (nested != null)
                {
                    object inner = nested.GetValue(record);
                    int index;
                    if (inner is IList && int.TryParse(tail, out index))
                    {
                        IList list = (IList)inner;
                        // List indexes are 1-based, so udf_list_1 writes element 0. An
                        // out-of-range index fails, and a string or empty slot takes the raw text
                        // while any other slot converts it to the type of the value already there.
                        if (index >= 1 && index <= list.Count) { list[index - 1] = list[index - 1] is string || list[index - 1] == null ? (object)value : ColumnValue(list[index - 1].GetType(), value); return true; }
                        return false;
                    }
                    // A non-list nested object is searched again with the rest of the name, so
                    // names may nest more than one level.
                    if (inner != null && !(inner is IList)) return SetFieldByName(inner, tail, value) || SetFieldByName(inner, name.Substring(cut + 1), value);
                }
                // The split point moves to the next underscore to the left, so for a_b_c the head
                // a_b is tried before a; a head field that is null, or a list with a non-numeric
                // rest, falls through to this step.
                cut = name.LastIndexOf('_', cut - 1);
            }
            return false;
        }

        /// <summary>
        /// The fields of an item record the bulk-update fields (ABBulkUpdateItemMaster names, as
        /// GetBulkUpdateFieldList offers them) stand for, where the names differ.
        /// </summary>
        private static readonly Dictionary<string, string> ItemBulkFields = new Dictionary<string, string>
        {
            { "group", "item_group_id" }, { "item_category", "item_category_id" }, { "stock_unit", "stock_unit_id" }, { "pack_unit", "pack_unit_id" },
            { "gst_classification", "gst_classification_id" }, { "sales_account_name", "sales_gl_id" }, { "purchase_account_name", "purchase_gl_id" },
            { "inventory_account_name", "inventory_gl_id" }, { "sales_misc_charges_per_unit_1", "sales_misc_1" }, { "sales_misc_charges_per_unit_2", "sales_misc_2" },
            { "sales_misc_charges_per_unit_3", "sales_misc_3" }, { "purchase_misc_charges_per_unit_1", "purchase_misc_1" }, { "purchase_misc_charges_per_unit_2", "purchase_misc_2" },
            { "purchase_misc_charges_per_unit_3", "purchase_misc_3" }, { "is_batchwise", "batch_wise_inventory" }, { "Skip_Multi_MRP_ConcurrentStock", "skip_multi_mrp" },
            { "Serial_Tracking", "serial_tracking" }, { "PrintBarcode", "print_barcode" }, { "udf_1", "udf_list_1" }, { "udf_2", "udf_list_2" }, { "udf_3", "udf_list_3" },
            { "udf_4", "udf_list_4" }, { "udf_5", "udf_list_5" }, { "stock_2_pack", "stock_vs_pack" }, { "batchwise_rate", "batch_wise_rate" },
            { "subitem_applicable", "sub_item_applicable" }, { "ratePer", "rate_per" }, { "IGSTInputNotApplicable", "gst_input_not_applicable" },
            { "AskUDF", "ask_udf_in_document" }, { "GarItem_Type", "garment_item_type" }, { "VAT_TaxCode", "vat_tax_id" }, { "MRP", "mrp" },
            { "Markup_Percentage", "markup_percentage" }, { "brand", "brand_id" }, { "pack_barcode", "packet_barcode" }, { "Weigh_Scale_barcode", "weigh_scale_barcode" },
            { "attribute_1", "attribute1_id" }, { "attribute_2", "attribute2_id" }, { "attribute_3", "attribute3_id" }, { "attribute_4", "attribute4_id" }, { "attribute_5", "attribute5_id" },
            { "ratePerPur", "rate_per_purchase" }, { "separate_pack_unit", "unit_option" }, { "is_rm_item", "rm_item_id" },
        };

        /// <summary>
        /// Bulk-update names for sub-items that differ from the sub-item's field names; names not
        /// listed here are used as field names unchanged.
        /// </summary>
        private static readonly Dictionary<string, string> SubItemBulkFields = new Dictionary<string, string>
        {
            { "MRP", "mrp" }, { "attribute_1", "attribute1_id" }, { "attribute_2", "attribute2_id" }, { "attribute_3", "attribute3_id" }, { "attribute_4", "attribute4_id" }, { "attribute_5", "attribute5_id" },
        };

        /// <summary>
        /// Loads, changes and saves the records one at a time and stops at the first failure;
        /// records earlier in the list have already gone through save by then.
        /// </summary>
        private static ABServiceRetObject BulkUpdate<T>(List<AbBulkUpdate> lstDetail, Func<string, ABServiceRetObject> display, Func<T, ABServiceRetObject> save,
            Dictionary<string, string> fields = null) where T : class
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            // A null list counts as success with nothing done.
            if (lstDetail == null) return ret;
            foreach (AbBulkUpdate row in lstDetail)
            {
                ret = display(row.id);
                // Loading must return Success; any other code, including a missing record, stops
                // the whole run with that result.
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                // The record is rebuilt from the JSON of the display result, so the save receives
                // the stored values apart from the fields changed here.
                T record = ABConvert.JsonToClass(typeof(T), ret.JsonDataTable) as T;
                if (record == null) return new ABServiceRetObject(APIReturnCode.Error, "Record " + row.id + " could not be read");
                foreach (AbIIDValue change in row.updated_values ?? new List<AbIIDValue>())
                {
                    // A name found in the map is replaced by the record field it stands for; any
                    // other name is tried as a field name as it stands.
                    string field = fields != null && change.id != null && fields.ContainsKey(change.id) ? fields[change.id] : change.id;
                    // One unknown or unconvertible field rejects the record before its save; the
                    // message quotes the name as the client sent it.
                    if (!SetFieldByName(record, field, change.name)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Unknown field " + change.id);
                }
                ret = save(record);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
            }
            // A fresh result is returned, so the last save's data and IDValue are not passed on.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        internal static ABServiceRetObject MasterBulkUpdate_Item(APIExtendedData apiData, AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
        {
            // Items are loaded with the flag false and saved in edit mode, with the item name map.
            return BulkUpdate<AbIItemMaster>(lstDetail, id => Display_Item(apiData, id, false), r => SaveUpdate_Item(apiData, master_type, false, r), ItemBulkFields);
        }

        internal static ABServiceRetObject MasterBulkUpdate_SubItem(APIExtendedData apiData, AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
        {
            // Sub-items are saved in edit mode with the sub-item name map.
            return BulkUpdate<ABSubItem>(lstDetail, id => Display_SubItem(apiData, id), r => SaveUpdate_SubItem(apiData, master_type, false, r), SubItemBulkFields);
        }

        internal static ABServiceRetObject MasterBulkUpdate_POSCustomer(APIExtendedData apiData, AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
        {
            // POS customers have no name map, so each name must be a field name of the record or
            // one that SetFieldByName can split.
            return BulkUpdate<AbIPOSCustomerMaster>(lstDetail, id => Display_POS_Customer(apiData, id), r => SaveUpdate_POS_Customer(apiData, false, r));
        }

        #endregion
    }
}
