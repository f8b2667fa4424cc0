/*
 * Queues the line-level rows of a document save onto the caller's list of SetDataInfo commands,
 * and runs the stock checks that can refuse the save. Most save helpers first queue a delete keyed
 * by enterprise, company and voucher id on an edit, then one insert per line or per detail entry;
 * nothing is written until the caller commits the list. The check helpers read balances from other
 * vouchers up to the voucher date and return an ABServiceRetObject whose non-success code carries
 * a message. Item data copied from mst_item onto each line lets later steps, such as the serial
 * check, rely on item_info.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// The line-level parts every document save queues beside its header and lines (as the given
    /// SaveUpdate_Delivery and SaveUpdate_MaterialAdjustment call them): item properties, bundles,
    /// taxes, batches, serials and serial ranges, barcodes, dimensions, the extended header and
    /// line data, installation tasks, and the checks of stock, batch, serial, barcode and parent
    /// balances. Rows are only queued; the caller commits them with the document. Detail rows
    /// of an edited document are deleted (enterprise_id, company_id, vid) before they are queued
    /// again.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Common

        /// <summary>
        /// Quoted ids for an IN list; text that is not an id is left out.
        /// </summary>
        private static string GuidInList(IEnumerable<string> ids)
        {
            // Keeps only entries that pass IsValidGUID and runs each through ToGuid before quoting
            // it, so one id sent in upper and lower case collapses under Distinct. Example:
            // {"abc", G, G} gives "'G'", with G in the Guid's standard text form.
            List<string> list = (ids ?? Enumerable.Empty<string>()).Where(i => AbValidateData.IsValidGUID(i)).Select(i => "'" + ABConvert.ToGuid(i) + "'").Distinct().ToList();
            // An empty list yields '' so the caller's "in (...)" stays valid SQL and matches no
            // real id; inside "not in ('')" it excludes nothing, so every row meeting the other
            // conditions qualifies.
            return list.Count == 0 ? "''" : string.Join(", ", list);
        }

        /// <summary>
        /// Queues a delete subtype whose three parameters are enterprise, company and voucher id,
        /// in that order; every detail delete in this file goes through here, so a subtype passed
        /// in must take exactly those parameters. Callers add it ahead of the inserts of the same
        /// call.
        /// </summary>
        private static void QueueDetailDelete(APIExtendedData apiData, SetQuerySubType query, string vid, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, query,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid)));
        }

        /// <summary>
        /// Returns null rather than throwing when the row is null or lacks the column, so rows from
        /// queries with fewer columns can still be read; the ABConvert converter then decides the
        /// value for null.
        /// </summary>
        private static object ColumnValue(DataRow dr, string column)
        {
            // Columns.Contains looks the name up in the row's own table, so a row from a query
            // that lacks a column gives null here and does not throw.
            return dr != null && dr.Table.Columns.Contains(column) ? dr[column] : null;
        }

        /// <summary>
        /// The item rows (with the columns documents show of an item) of the items given.
        /// </summary>
        private static DataSet GetItemRowsForDocument(APIExtendedData apiData, IEnumerable<string> item_ids, out string error)
        {
            // Left outer joins keep items that have no group or no stock unit. The columns
            // GetItemInfoForDisplay adds are the ones SetItemInfoForDisplay(DataRow) reads by
            // name, and SetItemPropertyOnSave checks for item_name to tell these rows apart from
            // other item reads. An empty id list gives "in ('')" and no rows.
            return GetMisc(apiData, "select mst_item.id, mst_item.stock_unit_id, mst_item.vat_tax_id, mst_item.brand_id, mst_item.unit_option, mst_item.skip_multi_mrp, mst_item.type, "
                + DataAccess.GetItemInfoForDisplay("") + " from mst_item left outer join mst_item_group on mst_item_group.id = mst_item.group_id "
                + " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id where mst_item.id in (" + GuidInList(item_ids) + ")", DatabaseType.Online, out error);
        }

        private static bool IsIssue(AbMenuMaster VType, AbItemDetail row)
        {
            // A line is an issue in two cases: its own ri_tag is Issue, or its voucher type's mode
            // is Issue and the type is not a material adjustment. Example: a material adjustment
            // line tagged Receipt is a receipt whatever the voucher mode; a delivery line is an
            // issue when its voucher mode is Issue, whatever its own tag.
            AbReceiptIssue mode = AbGeneralFunction.GetReceiptIssueMode(VType);
            // A material adjustment's line goes by its own tag, as its stock does (FABStockPosting.AddItemDetailInPosting).
            return (row != null && row.ri_tag == AbReceiptIssue.Issue) || (mode == AbReceiptIssue.Issue && VType != AbMenuMaster.MaterialAdjustment);
        }

        #endregion

        #region Item information on lines

        /// <summary>
        /// The item information a document line shows, from a row that carries the item columns
        /// of DataAccess.GetItemInfoForDisplay (item name, code, tracking flags, units, group, cess
        /// setup); columns the row lacks are left at their defaults.
        /// </summary>
        internal static AbIItemInfoInDisplay SetItemInfoForDisplay(APIExtendedData apiData, DataRow dr, AbMenuMaster vtype)
        {
            // A null row returns this fresh object, so callers always get a non-null info, only
            // with nothing filled in.
            AbIItemInfoInDisplay info = new AbIItemInfoInDisplay();
            if (dr == null) return info;
            // Each field goes through ColumnValue, so a row from a query without, say,
            // garment_item_type still fills every other field it does carry.
            info.item_name = ABConvert.ToString(ColumnValue(dr, "item_name"));
            info.item_code = ABConvert.ToString(ColumnValue(dr, "item_code"));
            info.item_barcode = ABConvert.ToString(ColumnValue(dr, "item_barcode"));
            info.brand = ABConvert.ToString(ColumnValue(dr, "brand_id"));
            info.serial_tracking = ABConvert.ToInt32(ColumnValue(dr, "serial_tracking"));
            info.input_dimension = ABConvert.ToBoolean(ColumnValue(dr, "input_dimension"));
            info.batch_wise_inventory = ABConvert.ToBoolean(ColumnValue(dr, "batch_wise_inventory"));
            info.batch_wise_rate = ABConvert.ToBoolean(ColumnValue(dr, "batch_wise_rate"));
            info.sub_item_applicable = ABConvert.ToBoolean(ColumnValue(dr, "sub_item_applicable"));
            // Enum fields are cast straight from the stored integer with no range check, so a
            // number outside the enum is kept as that raw value.
            info.garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(ColumnValue(dr, "garment_item_type"));
            info.ask_udf_in_document = ABConvert.ToBoolean(ColumnValue(dr, "ask_udf_in_document"));
            info.skip_multi_mrp = ABConvert.ToBoolean(ColumnValue(dr, "skip_multi_mrp"));
            info.unit_option = (ABUnitOption)ABConvert.ToInt32(ColumnValue(dr, "unit_option"));
            info.stock_vs_pack = ABConvert.ToDouble(ColumnValue(dr, "stock_vs_pack"));
            info.pack_vs_gpack = ABConvert.ToDouble(ColumnValue(dr, "pack_vs_gpack"));
            info.rate_per = ABConvert.ToDouble(ColumnValue(dr, "rate_per"));
            info.minLevel = ABConvert.ToDouble(ColumnValue(dr, "minimum_level"));
            info.master_taxcode_id = ABConvert.ToString(ColumnValue(dr, "vat_tax_id"));
            // group_id and group_name are handed to AbIIDValue as raw column values; a missing
            // column passes null.
            info.item_group = new AbIIDValue(ColumnValue(dr, "group_id"), ColumnValue(dr, "group_name"));
            info.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(ColumnValue(dr, "cess_calculation"));
            info.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(ColumnValue(dr, "state_cess_calculation"));
            info.state_cess_rate = ABConvert.ToDouble(ColumnValue(dr, "state_cess_rate"));
            info.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(ColumnValue(dr, "state_cess_on"));
            // Purchase documents price per the purchase rate unit when the item has one.
            if (ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Purchase && ABConvert.ToDouble(ColumnValue(dr, "rate_per_purchase")) > 0)
            {
                // Overrides the rate unit only on purchase vouchers and only when
                // rate_per_purchase is positive; sales and other voucher types keep rate_per.
                // Example: rate_per 1 and rate_per_purchase 12 give 12 on a purchase and 1 on a
                // sale.
                info.rate_per = ABConvert.ToDouble(ColumnValue(dr, "rate_per_purchase"));
            }
            // Conversion factors and the rate unit of zero or below become 1, so an item row
            // lacking these columns, read as 0, still converts one-for-one and none of them is
            // left at zero for later quantity or rate arithmetic.
            if (info.stock_vs_pack <= 0) info.stock_vs_pack = 1;
            if (info.pack_vs_gpack <= 0) info.pack_vs_gpack = 1;
            if (info.rate_per <= 0) info.rate_per = 1;
            return info;
        }

        /// <summary>
        /// Completes the item information of displayed lines (document lines, or the lines of a CRM
        /// lead): lines whose row did not carry the item columns get them from the item, and the
        /// cess setup is the one of the item's GST classification in force on vdate.
        /// </summary>
        internal static void SetItemInfoForDisplay(APIExtendedData apiData, List<AbItemDetail> item_detail, List<ABCRMLeadDetail> lead_detail, AbMenuMaster vtype, Guid vid, string vdate, string party_id = "")
        {
            // Each entry pairs a line's item id with a getter and a setter of its item_info, so
            // document lines and CRM lead lines share the one lookup loop below without needing a
            // common type.
            List<Tuple<string, Func<AbIItemInfoInDisplay>, Action<AbIItemInfoInDisplay>>> lines = new List<Tuple<string, Func<AbIItemInfoInDisplay>, Action<AbIItemInfoInDisplay>>>();
            foreach (AbItemDetail d in item_detail ?? new List<AbItemDetail>())
            {
                // The copy into a local gives each lambda its own line to capture.
                AbItemDetail line = d;
                if (line != null && line.item != null) lines.Add(Tuple.Create<string, Func<AbIItemInfoInDisplay>, Action<AbIItemInfoInDisplay>>(line.item.id, () => line.item_info, v => line.item_info = v));
            }
            foreach (ABCRMLeadDetail d in lead_detail ?? new List<ABCRMLeadDetail>())
            {
                ABCRMLeadDetail line = d;
                if (line != null && line.item != null) lines.Add(Tuple.Create<string, Func<AbIItemInfoInDisplay>, Action<AbIItemInfoInDisplay>>(line.item.id, () => line.item_info, v => line.item_info = v));
            }
            // With no line carrying an item, no query is run at all.
            if (lines.Count == 0) return;

            string error;
            // One query covers every item on every line; ids repeated across lines collapse in
            // GuidInList.
            DataSet dsItem = GetItemRowsForDocument(apiData, lines.Select(l => l.Item1), out error);
            Dictionary<string, DataRow> items = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            if (!ABConvert.IsEmptyDataSet(dsItem))
            {
                // Keys go through ToGuid and the dictionary ignores case, so a line's item id in
                // either case or format finds its row.
                foreach (DataRow dr in dsItem.Tables[0].Rows) items[ABConvert.ToGuid(dr["id"]).ToString()] = dr;
            }
            // The cess setup of each item's classification in force on the document date.
            DataSet dsCess = GetMiscParam(apiData, "select i.id, t.cess_calculation, t.state_cess_calculation, t.state_cess_rate, t.state_cess_on from mst_item i "
                + " inner join mst_gst_tax t on t.master_id = i.gst_classification_id where i.id in (" + GuidInList(lines.Select(l => l.Item1)) + ") and t.effective_from <= @1 order by t.effective_from",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(vdate) ? ABConvert.ToDateTimeString(DateTime.Now) : vdate));
            // The cess query returns every GST rate row of each item's classification effective on
            // or before vdate (today when vdate is blank), ordered by effective_from. Each row
            // overwrites the one before under the same item id, so the dictionary keeps the latest
            // of them. Example: rows effective from two earlier days both qualify, and the later
            // one wins.
            Dictionary<string, DataRow> cess = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            if (!ABConvert.IsEmptyDataSet(dsCess))
            {
                foreach (DataRow dr in dsCess.Tables[0].Rows) cess[ABConvert.ToGuid(dr["id"]).ToString()] = dr;
            }
            // Every line is visited once; the item rows and cess rows are shared across lines with
            // the same item.
            foreach (var line in lines)
            {
                // The line's id is normalised the same way as the dictionary keys, so the two
                // lookups below match.
                string key = ABConvert.ToGuid(line.Item1).ToString();
                // Info is rebuilt only when missing or without an item name, so info a line
                // already carries, with the client's values, is kept here.
                AbIItemInfoInDisplay info = line.Item2();
                DataRow dr;
                if ((info == null || string.IsNullOrWhiteSpace(info.item_name)) && items.TryGetValue(key, out dr))
                {
                    info = SetItemInfoForDisplay(apiData, dr, vtype);
                    // The setter writes the new object back onto the line, because
                    // SetItemInfoForDisplay returns a new instance rather than filling the old
                    // one.
                    line.Item3(info);
                }
                // The cess fields are applied to every line whose item has a rate row, even when
                // its info came from the client; an item with no classification row keeps the cess
                // values it already had.
                if (info != null && cess.TryGetValue(key, out dr))
                {
                    info.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["cess_calculation"]);
                    info.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["state_cess_calculation"]);
                    info.state_cess_rate = ABConvert.ToDouble(dr["state_cess_rate"]);
                    info.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(dr["state_cess_on"]);
                }
            }
        }

        /// <summary>
        /// Before a document is saved, every line takes the properties of its item as they stand
        /// (tracking flags, units, group, cess), so the checks and postings that follow do not rely
        /// on what the client sent; a line without a unit takes the item's stock unit and one
        /// without a description the item's name. dsItem may hold the item rows already read.
        /// </summary>
        internal static void SetItemPropertyOnSave(APIExtendedData apiData, AbMenuMaster VType, List<AbItemDetail> item_detail, string vdate, DataSet dsItem)
        {
            if (item_detail == null || item_detail.Count == 0) return;
            string error;
            // A dataset the caller passes is reused only when it has the display columns; item
            // rows read elsewhere without item_name are replaced by a fresh read here.
            if (ABConvert.IsEmptyDataSet(dsItem) || !dsItem.Tables[0].Columns.Contains("item_name"))
            {
                dsItem = GetItemRowsForDocument(apiData, item_detail.Where(d => d != null && d.item != null).Select(d => d.item.id), out error);
            }
            // If the item read fails or finds nothing, the lines are left as sent and no cess
            // update runs either.
            if (ABConvert.IsEmptyDataSet(dsItem)) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines without an item cannot be matched and stay untouched.
                if (row == null || row.item == null) continue;
                // Linear search per line, comparing ids as Guids so case and format do not matter.
                // A line whose item is not found keeps its item_info as sent.
                DataRow dr = dsItem.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(row.item.id));
                if (dr == null) continue;
                // Unlike the list overload, this replaces item_info even when the line already had
                // one, so tracking flags and units sent by the client are overwritten by the
                // item's.
                row.item_info = SetItemInfoForDisplay(apiData, dr, VType);
                if (string.IsNullOrWhiteSpace(row.item.name)) row.item.name = row.item_info.item_name;
                if (row.unit == null) row.unit = new AbIIDValue();
                // A line with no valid unit id takes the item's stock unit; a valid unit the
                // client chose is kept.
                if (!AbValidateData.IsValidGUID(row.unit.id)) row.unit.id = ABConvert.ToString(dr["stock_unit_id"]);
                // A blank print description takes the item name, so printed lines are never
                // without text when the item is found.
                if (string.IsNullOrWhiteSpace(row.print_description)) row.print_description = row.item_info.item_name;
            }
            // Every line found above now has an item name, so the list overload leaves their info
            // in place and only adds the cess setup in force on vdate.
            SetItemInfoForDisplay(apiData, item_detail, null, VType, Guid.Empty, vdate);
        }

        /// <summary>
        /// When the company shows bundle details, a line of a bundle item is stored as its main
        /// line (tr_invoice_main_item: id, updated_at, enterprise_id, company_id, vid, vtype,
        /// item_id, qty, rate, amount, unit_id, sequence) and replaced in the document by the
        /// bundle's items, each pointing at the main line (bundle_parent_id), with the quantity
        /// per bundle times the bundles sold and the amount shared by the cost percentage of
        /// each item. Otherwise the lines stay as they are and the stock posting explodes the
        /// bundle.
        /// </summary>
        internal static List<AbItemDetail> ChangeItemDetailForBundleCase(APIExtendedData apiData, string vid, AbMenuMaster VType, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            // A null list returns an empty list and queues nothing, not even the delete below.
            if (item_detail == null) return new List<AbItemDetail>();
            // The old main rows of the voucher are queued for deletion whether or not bundle
            // details are shown, so an edit that no longer holds bundles leaves no main rows
            // behind.
            QueueDetailDelete(apiData, SetQuerySubType.DeleteEtInvoiceMainItem, vid, lstSetData);
            // Without show_bundle_detail the caller's own list instance is returned unchanged.
            if (!ServerStatic.GetCompanyInventorySetup(apiData).show_bundle_detail) return item_detail;

            string error;
            // Reads the components of those line items that are bundle items (item_mode
            // BundleItem), with each component's name and stock unit; GetHashCode of the enum
            // supplies its integer value for the SQL.
            DataSet dsBundle = GetMisc(apiData, "select b.master_item_id, b.item_id, b.qty, b.cost_percentage, i.name as item_name, i.stock_unit_id from mst_item_bundle b "
                + " inner join mst_item m on m.id = b.master_item_id inner join mst_item i on i.id = b.item_id where m.item_mode = " + AbItemMode.BundleItem.GetHashCode()
                + " and b.master_item_id in (" + GuidInList(item_detail.Where(d => d != null && d.item != null).Select(d => d.item.id)) + ")", DatabaseType.Online, out error);
            // No bundle components among the lines: the list is returned unchanged.
            if (ABConvert.IsEmptyDataSet(dsBundle)) return item_detail;

            List<AbItemDetail> result = new List<AbItemDetail>();
            // sequence is the 1-based position of the line in the input list, counting plain lines
            // and nulls too, and is stored on the main row.
            int sequence = 0;
            foreach (AbItemDetail row in item_detail)
            {
                sequence++;
                // A line that is null, has no item, or already points at a bundle main line
                // (bundle_parent_id set) is not exploded, so resaving lines exploded earlier
                // passes them through unchanged.
                DataRow[] children = row == null || row.item == null || !string.IsNullOrWhiteSpace(row.bundle_parent_id) ? new DataRow[0]
                    : dsBundle.Tables[0].Rows.Cast<DataRow>().Where(r => ABConvert.ToGuid(r["master_item_id"]) == ABConvert.ToGuid(row.item.id)).ToArray();
                if (children.Length == 0)
                {
                    // Non-bundle lines keep their place and their object in the result.
                    result.Add(row);
                    continue;
                }
                // The main row reuses the line's id when it is a valid Guid, so on an edit the
                // components point at the same main id as before.
                string main_id = AbValidateData.IsValidGUID(row.id) ? row.id : Guid.NewGuid().ToString();
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtInvoiceMainItem,
                    new QueryParamML(ParamTypeML.Guid, main_id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, row.item.id),
                    new QueryParamML(ParamTypeML.Decimal, row.qty),
                    new QueryParamML(ParamTypeML.Decimal, row.rate),
                    new QueryParamML(ParamTypeML.Decimal, row.amount),
                    new QueryParamML(ParamTypeML.Guid, row.unit == null ? "" : row.unit.id),
                    new QueryParamML(ParamTypeML.Int, sequence)));
                // Each component becomes one new line; the bundle line itself is not added to the
                // result, only stored as the main row above.
                foreach (DataRow child in children)
                {
                    // A deep copy through JSON, so the component line keeps every other field of
                    // the bundle line (tax, warehouse, batch and the rest) without sharing objects
                    // with it.
                    AbItemDetail line = ABConvert.JsonToClass(typeof(AbItemDetail), ABConvert.ClassToJson(row)) as AbItemDetail;
                    // cost_percentage is a percent, so 40 gives a share of 0.4.
                    double share = ABConvert.ToDouble(child["cost_percentage"]) / 100;
                    // Each component gets a fresh id, so saving the same bundle line twice makes
                    // new component ids each time.
                    line.id = Guid.NewGuid().ToString();
                    line.bundle_parent_id = main_id;
                    line.bundle_qty = ABConvert.ToDouble(child["qty"]);
                    line.item = new AbIIDValue(child["item_id"], child["item_name"]);
                    line.unit = new AbIIDValue(child["stock_unit_id"], "");
                    // The bundle's sub item does not apply to a component, so it is cleared.
                    line.sub_item = new AbIIDValue();
                    line.print_description = ABConvert.ToString(child["item_name"]);
                    // Example: 2 bundles with 3 of this component per bundle give qty 6; amount
                    // 1000 at cost_percentage 40 gives 400, and rate is 400 / 6 rounded to 4
                    // places, 66.6667. A zero qty gives rate 0 instead of a division by zero.
                    line.qty = row.qty * line.bundle_qty;
                    // pack_qty equals qty because the component is counted in the stock unit set
                    // just above.
                    line.pack_qty = line.qty;
                    line.free_qty = row.free_qty * line.bundle_qty;
                    line.amount = Math.Round(row.amount * share, 2);
                    // Taxable, tax and cess amounts are shared by the same percentage and rounded
                    // to 2 places each.
                    line.taxable = Math.Round(row.taxable * share, 2);
                    line.tax_amount = Math.Round(row.tax_amount * share, 2);
                    line.cess_amount = Math.Round(row.cess_amount * share, 2);
                    line.rate = line.qty == 0 ? 0 : Math.Round(line.amount / line.qty, 4);
                    result.Add(line);
                }
            }
            return result;
        }

        #endregion

        #region Tax

        /// <summary>
        /// Splits the tax of every line by the place of supply: inside the state into central and
        /// state halves, across states (or for an export, or when the company is not under GST)
        /// into integrated tax. A line without a rate takes the rate of its tax code. Under
        /// reverse charge the same amounts are also kept as the reverse-charge tax the buyer
        /// pays.
        /// </summary>
        internal static ABServiceRetObject UpdateTaxInfo(APIExtendedData apiData, AbMenuMaster VType, string location_id, string party_id, string place_of_supply_id, int gst_type,
            string vdate, List<AbItemDetail> item_detail, bool rcm_applicable, string gst_no, AbPOSDeliveryType delivery_type)
        {
            if (item_detail == null || item_detail.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // IsIGSTCase decides the split for all lines at once from location, party, place of
            // supply, GST type, GST number and delivery type, so every line gets the same kind of
            // split.
            bool igst = IsIGSTCase(apiData, VType, location_id, party_id, place_of_supply_id, gst_type, gst_no, delivery_type);

            string error;
            // Only tax codes named on lines are read; a read error refuses the whole update before
            // any line changes.
            DataSet dsTax = GetMisc(apiData, "select id, name, rate from mst_tax_code where id in (" + GuidInList(item_detail.Where(d => d != null && d.tax != null).Select(d => d.tax.id)) + ")", DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            foreach (AbItemDetail row in item_detail)
            {
                // Null lines are skipped; a line with no tax object gets an empty one so the
                // fields below can be set.
                if (row == null) continue;
                if (row.tax == null) row.tax = new AbIIDValue();
                // The tax code's rate is used only when the line's rate is zero and its tax id
                // valid; a nonzero rate the line already carries wins, even if it differs from the
                // code's.
                if (AbValidateData.IsValidGUID(row.tax.id) && row.tax_rate == 0 && !ABConvert.IsEmptyDataSet(dsTax))
                {
                    DataRow tax = dsTax.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(row.tax.id));
                    if (tax == null)
                    {
                        // A named tax code missing from mst_tax_code stops the update at that
                        // line; lines before it keep the values already set.
                        return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Tax code not found for item " + (row.item == null ? "" : row.item.name));
                    }
                    row.tax_rate = ABConvert.ToDouble(tax["rate"]);
                    // The amount is filled only when missing. Example: taxable 1000 at rate 18
                    // gives 180; a line whose tax_amount is already set keeps it.
                    if (row.tax_amount == 0 && row.taxable != 0) row.tax_amount = Math.Round(row.taxable * row.tax_rate / 100, 2);
                }
                if (igst)
                {
                    // Integrated case: the whole rate and amount go to IGST and the CGST and SGST
                    // fields are cleared, so a line saved earlier as intra-state does not keep old
                    // halves.
                    row.igst_tax_rate = row.tax_rate;
                    row.igst_tax_amount = row.tax_amount;
                    row.cgst_tax_rate = row.sgst_tax_rate = 0;
                    row.cgst_tax_amount = row.sgst_tax_amount = 0;
                }
                else
                {
                    row.igst_tax_rate = row.igst_tax_amount = 0;
                    // Intra-state: each half takes half the rate (18 gives 9 and 9); CGST is half
                    // the amount rounded to 2 places and SGST takes the rest, so the two add back
                    // to tax_amount with any odd cent on one side.
                    row.cgst_tax_rate = row.tax_rate / 2;
                    row.sgst_tax_rate = row.tax_rate / 2;
                    row.cgst_tax_amount = Math.Round(row.tax_amount / 2, 2);
                    row.sgst_tax_amount = Math.Round(row.tax_amount - row.cgst_tax_amount, 2);
                }
                // Reverse charge copies the split amounts; without it the reverse fields are
                // zeroed, so turning reverse charge off on an edit clears them.
                row.rev_igst_tax_amount = rcm_applicable ? row.igst_tax_amount : 0;
                row.rev_cgst_tax_amount = rcm_applicable ? row.cgst_tax_amount : 0;
                row.rev_sgst_tax_amount = rcm_applicable ? row.sgst_tax_amount : 0;
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        #endregion

        #region Batches

        /// <summary>
        /// One batch movement of a line (et_batch), in the column order the cancellation of a
        /// document copies: received or issued by the voucher's direction, with the batch's dates,
        /// prices and markups; a line without a batch number queues nothing. The line's earlier
        /// movement is replaced, unless replace is false (a further batch of the same line).
        /// </summary>
        internal static void SaveBatchDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, string detail_id, string item_id, string sub_item_id, string vno, string vdate,
            string location_id, string warehouse_id, AbBatchInfo batch, AbReceiptIssue ri_tag, double free_qty, AbLinkageRow parent, AbApprovalStatus approval_status,
            double rate, double effective_rate, ABPaymentStageOption payment_stage, List<SetDataInfo> lstSetData, bool replace = true)
        {
            // Nothing is queued, not even the delete, when batch is null or its number is blank.
            if (batch == null || string.IsNullOrWhiteSpace(batch.batch_no)) return;
            // Only uncancelled movements of this line are deleted; rows with cancel_flag set are
            // kept. Callers pass replace false for the second and later batches of one line, or
            // each call would delete the movement queued just before it.
            if (replace) lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_batch where company_id = @1 and vid = @2 and detail_id = @3 and ifnull(cancel_flag, 0) = 0",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Guid, detail_id)));
            // Quantities are stored as absolute values and the direction lives only in ri_tag, so
            // a negative batch_qty does not reverse the movement.
            double qty = Math.Abs(batch.batch_qty);
            // Parameters follow the SaveEtBatch statement's order and the literal zeros fill
            // columns this save leaves at zero. The batch's own warehouse wins over the voucher's
            // when it is a valid Guid; free quantity comes from the batch when nonzero, else from
            // the line; the remark names the parent voucher number when there is one.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtBatch,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Guid, AbValidateData.IsValidGUID(batch.warehouse_id) ? batch.warehouse_id : warehouse_id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.String, vno, 45),
                new QueryParamML(ParamTypeML.Date, vdate),
                new QueryParamML(ParamTypeML.Guid, item_id),
                new QueryParamML(ParamTypeML.Guid, sub_item_id),
                new QueryParamML(ParamTypeML.String, batch.batch_no.Trim(), 50),
                new QueryParamML(ParamTypeML.Date, batch.manufacturing_date),
                new QueryParamML(ParamTypeML.Date, batch.expiry_date),
                new QueryParamML(ParamTypeML.Decimal, batch.mrp),
                new QueryParamML(ParamTypeML.Decimal, batch.sale_rate),
                new QueryParamML(ParamTypeML.Guid, detail_id),
                new QueryParamML(ParamTypeML.Int, ri_tag.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal, qty),
                new QueryParamML(ParamTypeML.Decimal, Math.Abs(batch.batch_pack_qty)),
                new QueryParamML(ParamTypeML.String, batch.barcode, 50),
                new QueryParamML(ParamTypeML.String, batch.manufacturer_name, 50),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.String, parent != null && !string.IsNullOrWhiteSpace(parent.vno) ? "Against " + parent.vno : ""),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, Math.Abs(batch.free_qty != 0 ? batch.free_qty : free_qty)),
                new QueryParamML(ParamTypeML.Decimal, effective_rate),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal, rate),
                new QueryParamML(ParamTypeML.Int, 0),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, Math.Abs(batch.batch_gpack_qty)),
                new QueryParamML(ParamTypeML.Decimal, 0),
                new QueryParamML(ParamTypeML.Decimal, 0)));
        }

        /// <summary>
        /// The batch detail of the document's lines as shown on the document (tr_batch: id (the
        /// line), updated_at, enterprise_id, company_id, vtype, vid, vdate, item_id, sub_item_id,
        /// batch_no, manufacturer_name, manufacturing_date, expiry_date, qty, pack_qty,
        /// sales_rate, barcode, mrp). On an edit the old rows go, with the batch movements of
        /// lines no longer in the document.
        /// </summary>
        internal static void SaveDocumentBatchDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, bool is_new_mode, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            if (!is_new_mode)
            {
                // Edit only: every display batch row of the voucher is deleted, and the batch
                // movements (et_batch) of lines whose id is no longer among the document's lines;
                // movements of kept lines are not touched here.
                QueueDetailDelete(apiData, SetQuerySubType.DeleteTrBatchDetail, vid, lstSetData);
                // Line ids that are not valid Guids drop out of the list; if none is valid the
                // list is '' and every uncancelled movement of the voucher is deleted.
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_batch where company_id = @1 and vid = @2 and ifnull(cancel_flag, 0) = 0 and detail_id not in ("
                    + GuidInList((item_detail ?? new List<AbItemDetail>()).Where(d => d != null).Select(d => d.id)) + ")",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            }
            // A null list still gets the edit-mode deletes above before returning.
            if (item_detail == null) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines without a batch number store no display row.
                if (row == null || row.batch_detail == null || string.IsNullOrWhiteSpace(row.batch_detail.batch_no)) continue;
                AbBatchInfo b = row.batch_detail;
                // The row id is the line id, so there is at most one display batch per line;
                // quantities keep their sign here, unlike the absolute values in et_batch.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveTrBatch,
                    new QueryParamML(ParamTypeML.Guid, row.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Date, vdate),
                    new QueryParamML(ParamTypeML.Guid, row.item.id),
                    new QueryParamML(ParamTypeML.Guid, row.sub_item == null ? "" : row.sub_item.id),
                    new QueryParamML(ParamTypeML.String, b.batch_no.Trim(), 50),
                    new QueryParamML(ParamTypeML.String, b.manufacturer_name, 50),
                    new QueryParamML(ParamTypeML.Date, b.manufacturing_date),
                    new QueryParamML(ParamTypeML.Date, b.expiry_date),
                    new QueryParamML(ParamTypeML.Decimal, b.batch_qty),
                    new QueryParamML(ParamTypeML.Decimal, b.batch_pack_qty),
                    new QueryParamML(ParamTypeML.Decimal, b.sale_rate),
                    new QueryParamML(ParamTypeML.String, b.barcode, 50),
                    new QueryParamML(ParamTypeML.Decimal, b.mrp)));
            }
        }

        /// <summary>
        /// An issue may not take more of a batch than the batch holds at the location and
        /// warehouse on the voucher date (receipts less issues of other vouchers), when the company
        /// checks batch balances.
        /// </summary>
        internal static ABServiceRetObject CheckBatchBalance(APIExtendedData apiData, AbMenuMaster VType, string vid, string location_id, string warehouse_id, string vdate, List<AbItemDetail> item_detail)
        {
            AbIInventorySetup setup = ServerStatic.GetCompanyInventorySetup(apiData);
            // Nothing is checked for a null list, when negative stock is allowed, or when the
            // company does not check batch balances.
            if (item_detail == null || setup.allow_negative_stock || !setup.check_batch_balance)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // wanted holds the total quantity asked per key; lines keeps one line per key for the
            // message.
            Dictionary<string, double> wanted = new Dictionary<string, double>();
            Dictionary<string, AbItemDetail> lines = new Dictionary<string, AbItemDetail>();
            foreach (AbItemDetail row in item_detail)
            {
                // Receipts are skipped, as is any line without a batch number.
                if (row == null || row.batch_detail == null || string.IsNullOrWhiteSpace(row.batch_detail.batch_no) || !IsIssue(VType, row)) continue;
                // A line's batch is taken from the line's own warehouse where it names one (where warehouses are checked).
                string key = ABConvert.ToGuid(row.item.id) + "|" + row.batch_detail.batch_no.Trim().ToUpper() + "|" + (!AbValidateData.IsValidGUID(warehouse_id) ? ""
                    : ABConvert.ToGuid(row.warehouse != null && ABConvert.ToGuid(row.warehouse.id) != Guid.Empty ? row.warehouse.id : warehouse_id).ToString());
                // The key is item Guid|upper-cased trimmed batch number|warehouse, where the
                // warehouse part is empty when the voucher names no valid warehouse, otherwise the
                // line's warehouse or, failing that, the voucher's. Lines sharing a key add up,
                // free quantity included. Example: lines of batch "b1" taking 5 and "B1 " taking 3
                // plus 1 free want 9 together.
                wanted[key] = (wanted.ContainsKey(key) ? wanted[key] : 0) + Math.Abs(row.batch_detail.batch_qty) + Math.Abs(row.batch_detail.free_qty);
                // The last line per key is kept, only for its item name and batch number in the
                // message.
                lines[key] = row;
            }
            // No issue line with a batch: nothing to read.
            if (wanted.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            // Balance per item, batch and warehouse at the location up to vdate, leaving out this
            // voucher so its own movements from an earlier save do not count; rows with ri_tag 0
            // add and the rest subtract. When @3 is '' the warehouse column collapses to '', so
            // the balance spans all warehouses, matching the empty warehouse part of the key.
            DataSet ds = GetMiscParam(apiData, "select item_id, upper(batch_no) as batch_no, if(@3 = '', '', ifnull(warehouse_id, '')) as warehouse_id, sum(case when ri_tag = 0 then qty + ifnull(free_qty, 0) else -(qty + ifnull(free_qty, 0)) end) as balance from et_batch "
                + " where company_id = @1 and branch_id = @2 and vid <> @4 and vdate <= @5 and item_id in (" + GuidInList(lines.Values.Select(l => l.item.id)) + ") group by item_id, upper(batch_no), if(@3 = '', '', ifnull(warehouse_id, ''))",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.String, AbValidateData.IsValidGUID(warehouse_id) ? ABConvert.ToGuid(warehouse_id).ToString() : ""), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Date, vdate));
            // A read error refuses the save rather than passing it unchecked.
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            string message = "";
            foreach (var w in wanted)
            {
                // The row key is rebuilt the same way as the line key so the two meet; with no
                // rows at all, balance is 0 and every asked quantity fails.
                double balance = ABConvert.IsEmptyDataSet(ds) ? 0 : ds.Tables[0].Rows.Cast<DataRow>()
                    .Where(r => ABConvert.ToGuid(r["item_id"]) + "|" + ABConvert.ToString(r["batch_no"]).Trim() + "|" + (ABConvert.ToString(r["warehouse_id"]) == "" ? "" : ABConvert.ToGuid(r["warehouse_id"]).ToString()) == w.Key).Sum(r => ABConvert.ToDouble(r["balance"]));
                // Both sides are rounded to 3 places before comparing, so float noise such as
                // 5.0000001 against 5 does not fail a batch. Every short batch is listed before
                // returning.
                if (Math.Round(w.Value, 3) > Math.Round(balance, 3))
                {
                    message += "Item : " + lines[w.Key].item.name + "  Batch: " + lines[w.Key].batch_detail.batch_no + "  Voucher Qty: " + Math.Round(w.Value, 3) + "  Balance: " + Math.Round(balance, 3) + Environment.NewLine;
                }
            }
            return string.IsNullOrWhiteSpace(message) ? new ABServiceRetObject(APIReturnCode.Success, "")
                : new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, "Insufficient Batch Balance" + Environment.NewLine + Environment.NewLine + message);
        }

        #endregion

        #region Serials

        /// <summary>
        /// The serial numbers of the document's lines (tr_multi_detail: id, updated_at,
        /// enterprise_id, company_id, vtype, vid, detail_id, item_id, sub_item_id, value_1,
        /// value_2, value_3, qty, pack_qty, grand_pack_qty, mrp, sales_price, prefix, num).
        /// </summary>
        internal static void SaveDocumentMultiDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            // Edit mode removes every serial row of the voucher; the current lines then insert
            // theirs again.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtMultiDetail, vid, lstSetData);
            if (item_detail == null) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines without serial entries add nothing.
                if (row == null || row.multi_details == null) continue;
                foreach (AbIMultiDetailRow md in row.multi_details)
                {
                    // An entry with all three values blank stores nothing.
                    if (md == null || (string.IsNullOrWhiteSpace(md.imei1) && string.IsNullOrWhiteSpace(md.imei2) && string.IsNullOrWhiteSpace(md.imei3))) continue;
                    // A zero qty is stored as 1, one unit per serial; the three values are
                    // trimmed, with null turned to text by ABConvert.ToString first.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtMultiDetail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, row.id),
                        new QueryParamML(ParamTypeML.Guid, row.item.id),
                        new QueryParamML(ParamTypeML.Guid, row.sub_item == null ? "" : row.sub_item.id),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(md.imei1).Trim(), 180),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(md.imei2).Trim(), 45),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(md.imei3).Trim(), 45),
                        new QueryParamML(ParamTypeML.Decimal, md.qty == 0 ? 1 : md.qty),
                        new QueryParamML(ParamTypeML.Decimal, md.pack_qty),
                        new QueryParamML(ParamTypeML.Decimal, md.grand_pack_qty),
                        new QueryParamML(ParamTypeML.Decimal, md.MRP),
                        new QueryParamML(ParamTypeML.Decimal, md.sales_price),
                        new QueryParamML(ParamTypeML.String, md.prefix, 30),
                        new QueryParamML(ParamTypeML.Int, md.num)));
                }
            }
        }

        /// <summary>
        /// Serials numbered in runs (a prefix and consecutive numbers) are also kept as ranges
        /// (tr_multi_detail_range, the columns of the stock range rows: id, updated_at,
        /// enterprise_id, company_id, vtype, vid, detail_id, item_id, from, to, qty, ri_tag, vdate,
        /// branch_id, warehouse_id): consecutive numbers of one prefix on a line make one range,
        /// kept by its first and last number (IsSerialRangeValid reads them as numbers).
        /// A range received twice, or issued while not in stock, refuses the save.
        /// </summary>
        internal static ABServiceRetObject SaveDocumentMultiDetailRange(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, string location_id, string warehouse_id,
            bool is_new_mode, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            // Edit mode clears the voucher's ranges first, and the balance query below also leaves
            // out this voucher, so its old ranges do not count against the new ones.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtMultiDetailRange, vid, lstSetData);
            if (item_detail == null) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            foreach (AbItemDetail row in item_detail)
            {
                if (row == null || row.multi_details == null) continue;
                // One direction for the whole line, from IsIssue.
                AbReceiptIssue ri_tag = IsIssue(VType, row) ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt;
                // Only entries with a positive num take part, grouped by prefix, with a null
                // prefix joining the empty one.
                foreach (var group in row.multi_details.Where(m => m != null && m.num > 0).GroupBy(m => m.prefix ?? ""))
                {
                    // Numbers are made unique and sorted, so a number entered twice counts once.
                    List<int> numbers = group.Select(m => m.num).Distinct().OrderBy(n => n).ToList();
                    int start = 0;
                    for (int i = 1; i <= numbers.Count; i++)
                    {
                        // Walks the sorted numbers and closes a range where the next number is not
                        // one more, or at the end. Example: 5, 6, 7, 9 closes 5..7 at i=3 (count
                        // 3, start becomes 3) and 9..9 at i=4 (count 1).
                        if (i < numbers.Count && numbers[i] == numbers[i - 1] + 1) continue;
                        string from = numbers[start].ToString();
                        string to = numbers[i - 1].ToString();
                        // count is the width of the run, last minus first plus one, which equals
                        // the number of entries because the run has no gaps.
                        int count = numbers[i - 1] - numbers[start] + 1;
                        // Units of the range already in stock (received less issued) elsewhere.
                        DataSet ds = GetMiscParam(apiData, "select ifnull(sum((least(cast(`to` as signed), @5) - greatest(cast(`from` as signed), @4) + 1) * (case when ri_tag = 0 then 1 else -1 end)), 0) as balance from tr_multi_detail_range where company_id = @1 and item_id = @2 and vid <> @3" + DataAccess.NotCancelled("tr_multi_detail_range", "et_stock") + "and cast(`from` as signed) <= @5 and cast(`to` as signed) >= @4",
                            DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, row.item.id), new QueryParamML(ParamTypeML.Guid, vid),
                            new QueryParamML(ParamTypeML.Int, numbers[start]), new QueryParamML(ParamTypeML.Int, numbers[i - 1]));
                        // The query sums, over other vouchers' uncancelled ranges of this item
                        // overlapping from..to, the length of each overlap, positive for rows
                        // tagged 0 and negative otherwise. Example: checking 5..7, a stored
                        // receipt of 1..6 overlaps 5..6 and adds 2. An empty result counts as 0.
                        double balance = ABConvert.IsEmptyDataSet(ds) ? 0 : ABConvert.ToDouble(ds.Tables[0].Rows[0]["balance"]);
                        // A receipt fails if any unit of the range is already in stock and the
                        // company checks duplicate inward serials; an issue fails if fewer than
                        // count units are in stock, unless negative stock is allowed. The first
                        // failing range returns at once.
                        if (ri_tag == AbReceiptIssue.Receipt && balance > 0 && ServerStatic.GetCompanyInventorySetup(apiData).check_duplicate_serial_inward)
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Serial range " + group.Key + from + " - " + group.Key + to + " of " + row.item.name + " is already in stock");
                        }
                        if (ri_tag == AbReceiptIssue.Issue && balance < count && !ServerStatic.GetCompanyInventorySetup(apiData).allow_negative_stock)
                        {
                            return new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, "Serial range " + group.Key + from + " - " + group.Key + to + " of " + row.item.name + " is not in stock");
                        }
                        // from and to are stored as text and read back by the query above as
                        // signed numbers; count and the direction go with them.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtMultiDetailRange,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, vid),
                            new QueryParamML(ParamTypeML.Guid, row.id),
                            new QueryParamML(ParamTypeML.Guid, row.item.id),
                            new QueryParamML(ParamTypeML.String, from, 30),
                            new QueryParamML(ParamTypeML.String, to, 30),
                            new QueryParamML(ParamTypeML.Int, count),
                            new QueryParamML(ParamTypeML.Int, ri_tag.GetHashCode()),
                            new QueryParamML(ParamTypeML.DateTime, vdate),
                            new QueryParamML(ParamTypeML.Guid, location_id),
                            new QueryParamML(ParamTypeML.Guid, warehouse_id)));
                        // The next range starts at the number that broke the run.
                        start = i;
                    }
                }
            }
            // Success also covers lines whose serials had no positive numbers, which make no
            // ranges.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Serial numbers in stock: an issue may only take serials that are in stock at the
        /// location (received less issued by other vouchers, with the party for job work), and,
        /// when the company checks duplicate inward serials, a receipt may not bring in one that is
        /// already in stock. Each serial counts once per voucher.
        /// </summary>
        internal static ABServiceRetObject CheckSerialBasedBalance(APIExtendedData apiData, AbMenuMaster VType, string vid, string location_id, string warehouse_id, string party_id, string vdate, List<AbItemDetail> item_detail)
        {
            AbIInventorySetup setup = ServerStatic.GetCompanyInventorySetup(apiData);
            // With no lines, or both serial checks off, nothing is read.
            if (item_detail == null || (!setup.check_serial_balance && !setup.check_duplicate_serial_inward))
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            string message = "";
            string error;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines without serial entries or without an item are not checked.
                if (row == null || row.multi_details == null || row.multi_details.Count == 0 || row.item == null) continue;
                // Lines whose info says no serial tracking are skipped; a line without item_info
                // is checked anyway.
                if (row.item_info != null && row.item_info.serial_tracking == 0) continue;
                bool issue = IsIssue(VType, row);
                // Issues are checked only when serial balances are checked and negative stock is
                // not allowed; receipts only when duplicate inward serials are checked.
                if (issue ? (!setup.check_serial_balance || setup.allow_negative_stock) : !setup.check_duplicate_serial_inward) continue;
                // Only the first value (imei1) is checked, trimmed and made unique without regard
                // to case, so a serial listed twice on one line counts once.
                List<string> serials = row.multi_details.Where(m => m != null && !string.IsNullOrWhiteSpace(m.imei1)).Select(m => m.imei1.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                if (serials.Count == 0) continue;
                // One query per line: the balance of each serial of this item at the location up
                // to vdate, from other vouchers; the serials are joined into the IN list through
                // SqlText, the other values go as parameters.
                DataSet ds = GetMiscParam(apiData, "select md.value_1, sum(case when md.ri_tag = 0 then md.qty else -md.qty end) as balance from et_stock_multi_detail md "
                    + " inner join et_stock st on st.id = md.stock_id where st.company_id = @1 and st.item_id = @2 and st.vid <> @3 and st.branch_id = @4 and st.vdate <= @5"
                    + (AbValidateData.IsValidGUID(party_id) && issue ? "" : "")
                    + " and md.value_1 in (" + string.Join(", ", serials.Select(x => "'" + SqlText(x) + "'")) + ") group by md.value_1",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, row.item.id), new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Guid, location_id), new QueryParamML(ParamTypeML.Date, vdate));
                // A read error refuses the save at once, dropping messages gathered from earlier
                // lines.
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                Dictionary<string, double> balance = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    // Keys are trimmed and compared without case to match the line's serials.
                    foreach (DataRow dr in ds.Tables[0].Rows) balance[ABConvert.ToString(dr["value_1"]).Trim()] = ABConvert.ToDouble(dr["balance"]);
                }
                foreach (string serial in serials)
                {
                    // A serial with no stock row has balance 0. Example: balance 0 fails an issue
                    // and passes a receipt; balance 1 passes an issue and fails a receipt. Every
                    // failing serial of every line goes into one message.
                    double b = balance.ContainsKey(serial) ? balance[serial] : 0;
                    if (issue && b <= 0) message += "Item : " + row.item.name + "  Serial No. " + serial + " is not in stock" + Environment.NewLine;
                    if (!issue && b > 0) message += "Item : " + row.item.name + "  Serial No. " + serial + " is already in stock" + Environment.NewLine;
                }
            }
            return string.IsNullOrWhiteSpace(message) ? new ABServiceRetObject(APIReturnCode.Success, "")
                : new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, "Serial No. Validation" + Environment.NewLine + Environment.NewLine + message);
        }

        #endregion

        #region Barcodes and dimensions

        /// <summary>
        /// The barcodes of the document's lines (et_barcode: id, updated_at, enterprise_id,
        /// company_id, branch_id, warehouse_id, vid, detail_id, vtype, barcode, item_id,
        /// attrib_id_1..5, qty, pack_qty, gpack_qty, ri_tag, vdate, sales_rate, wholesale_rate,
        /// dealer_rate, mrp, pur_rate, markup_per, wholesales_markup_per, dealer_markup_per,
        /// payment_stage): one row per barcode distributed on a line, or the line's own barcode.
        /// </summary>
        internal static void SaveBarcode(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, string location_id, ABPaymentStageOption payment_stage,
            List<AbItemDetail> item_detail, bool is_new_mode, List<SetDataInfo> lstSetData)
        {
            // Edit mode clears the voucher's barcode rows even when the voucher type does not
            // update stock, so no old rows remain.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtBarcode, vid, lstSetData);
            // Voucher types that do not update stock (IsStockUpdate) store no barcode rows.
            if (item_detail == null || !IsStockUpdate(apiData, VType)) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines without an item are skipped.
                if (row == null || row.item == null) continue;
                AbReceiptIssue ri_tag = IsIssue(VType, row) ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt;
                // A line of negative quantity (goods taken back on a bill) moves its barcodes the other way.
                if (row.qty < 0) ri_tag = ABConvertBusiness.ReverseReceiptIssue(ri_tag);
                // Only barcode entries with text count; when none is given, the line's own barcode
                // stands in for the whole line quantity, with the line's rates.
                List<AbIBarcode> barcodes = (row.barcode_details ?? new List<AbIBarcode>()).Where(b => b != null && !string.IsNullOrWhiteSpace(b.barcode)).ToList();
                if (barcodes.Count == 0 && !string.IsNullOrWhiteSpace(row.line_level_barcode))
                {
                    AbIBarcode own = new AbIBarcode();
                    own.barcode = row.line_level_barcode;
                    // Quantities are copied with their sign; the insert below stores their
                    // absolute values.
                    own.qty = row.qty;
                    own.pack_qty = row.pack_qty;
                    own.gpack_qty = row.grand_pack_qty;
                    own.sales_rate = row.sales_rate;
                    own.wholesale_rate = row.wholesale_rate;
                    own.dealer_rate = row.dealer_rate;
                    own.mrp = row.mrp;
                    // The rate of a sale (or of goods taken back on it) is not what the barcode was bought at.
                    own.pur_rate = IsIssue(VType, row) ? 0 : row.effective_rate;
                    own.markup_per = row.markup_percentage;
                    // Up to five of the line's attributes fill attrib1 to attrib5 in order;
                    // missing ones become empty values.
                    List<AbIIDValue> a = row.attribute_list ?? new List<AbIIDValue>();
                    own.attrib1 = a.Count > 0 ? a[0] : new AbIIDValue();
                    own.attrib2 = a.Count > 1 ? a[1] : new AbIIDValue();
                    own.attrib3 = a.Count > 2 ? a[2] : new AbIIDValue();
                    own.attrib4 = a.Count > 3 ? a[3] : new AbIIDValue();
                    own.attrib5 = a.Count > 4 ? a[4] : new AbIIDValue();
                    barcodes.Add(own);
                }
                foreach (AbIBarcode b in barcodes)
                {
                    // Quantities are stored as absolute values and the direction comes from
                    // ri_tag, already reversed for negative lines. The warehouse is the line's,
                    // not the voucher's. Parameters follow the SaveEtBarcode statement's order,
                    // with the item's garment type after qty.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtBarcode,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, location_id),
                        new QueryParamML(ParamTypeML.Guid, row.warehouse == null ? "" : row.warehouse.id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, row.id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, b.barcode.Trim(), 45),
                        new QueryParamML(ParamTypeML.Guid, row.item.id),
                        new QueryParamML(ParamTypeML.Guid, b.attrib1 == null ? "" : b.attrib1.id),
                        new QueryParamML(ParamTypeML.Guid, b.attrib2 == null ? "" : b.attrib2.id),
                        new QueryParamML(ParamTypeML.Guid, b.attrib3 == null ? "" : b.attrib3.id),
                        new QueryParamML(ParamTypeML.Guid, b.attrib4 == null ? "" : b.attrib4.id),
                        new QueryParamML(ParamTypeML.Guid, b.attrib5 == null ? "" : b.attrib5.id),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(b.qty)),
                        new QueryParamML(ParamTypeML.Int, row.item_info == null ? 0 : row.item_info.garment_item_type.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, b.sales_rate),
                        new QueryParamML(ParamTypeML.Decimal, b.wholesale_rate),
                        new QueryParamML(ParamTypeML.Decimal, b.mrp),
                        new QueryParamML(ParamTypeML.Date, vdate),
                        new QueryParamML(ParamTypeML.Decimal, b.markup_per),
                        new QueryParamML(ParamTypeML.Int, ri_tag.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(b.pack_qty)),
                        new QueryParamML(ParamTypeML.Decimal, Math.Abs(b.gpack_qty)),
                        new QueryParamML(ParamTypeML.Decimal, b.dealer_rate),
                        new QueryParamML(ParamTypeML.Decimal, b.pur_rate),
                        new QueryParamML(ParamTypeML.Decimal, b.wholesales_markup_per),
                        new QueryParamML(ParamTypeML.Decimal, b.dealer_markup_per),
                        new QueryParamML(ParamTypeML.Int, payment_stage.GetHashCode())));
                }
            }
        }

        /// <summary>
        /// An issue may not take more of a barcode than is in stock under it (received less issued
        /// by other vouchers up to the voucher date), unless negative stock is allowed.
        /// </summary>
        internal static ABServiceRetObject CheckBarcodeBalance(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, List<AbItemDetail> item_detail)
        {
            // Nothing is checked for a null list, when negative stock is allowed, or for voucher
            // types that do not update stock.
            if (item_detail == null || ServerStatic.GetCompanyInventorySetup(apiData).allow_negative_stock || !IsStockUpdate(apiData, VType))
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            // Totals per barcode, compared without case.
            Dictionary<string, double> wanted = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            foreach (AbItemDetail row in item_detail)
            {
                // Only issue lines of positive quantity are checked; a negative line takes goods
                // back, and SaveBarcode reverses its direction.
                if (row == null || !IsIssue(VType, row) || row.qty < 0) continue;
                List<AbIBarcode> barcodes = (row.barcode_details ?? new List<AbIBarcode>()).Where(x => x != null && !string.IsNullOrWhiteSpace(x.barcode)).ToList();
                // A line without barcode details issues its own barcode (line_level_barcode), as SaveBarcode saves it, unless that is
                // the item's own barcode, which names the item and is no barcode-wise stock (a bill GenerateBulkDocument makes from an order carries it there).
                if (barcodes.Count == 0 && !string.IsNullOrWhiteSpace(row.line_level_barcode) && !IsItemBarcode(apiData, row)) barcodes.Add(new AbIBarcode { barcode = row.line_level_barcode, qty = row.qty });
                // Quantities of one barcode across lines add up, keyed by the trimmed text.
                // Example: two lines issuing barcode X for 2 and 3 want 5.
                foreach (AbIBarcode b in barcodes)
                {
                    wanted[b.barcode.Trim()] = (wanted.ContainsKey(b.barcode.Trim()) ? wanted[b.barcode.Trim()] : 0) + Math.Abs(b.qty);
                }
            }
            // No barcode to check: nothing is read.
            if (wanted.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
            string error;
            // Barcode balances from other vouchers up to vdate, with NotCancelled and MovedStock
            // adding their own conditions; rows tagged 0 add and the rest subtract.
            DataSet ds = GetMiscParam(apiData, "select barcode, sum(case when ri_tag = 0 then qty else -qty end) as balance from et_barcode where company_id = @1 and vid <> @2 and vdate <= @3" + DataAccess.NotCancelled("et_barcode", "et_stock") + DataAccess.MovedStock("et_barcode") + "and barcode in ("
                + string.Join(", ", wanted.Keys.Select(x => "'" + SqlText(x) + "'")) + ") group by barcode", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Date, vdate));
            // A read error refuses the save rather than letting it pass unchecked.
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            string message = "";
            foreach (var w in wanted)
            {
                // Rows are matched to keys by trimmed text without case, and their balances
                // summed; a barcode with no row has balance 0.
                double balance = ABConvert.IsEmptyDataSet(ds) ? 0 : ds.Tables[0].Rows.Cast<DataRow>().Where(r => string.Equals(ABConvert.ToString(r["barcode"]).Trim(), w.Key, StringComparison.OrdinalIgnoreCase)).Sum(r => ABConvert.ToDouble(r["balance"]));
                // Rounded to 3 places on both sides; every short barcode is listed in the one
                // message.
                if (Math.Round(w.Value, 3) > Math.Round(balance, 3))
                {
                    message += "Barcode : " + w.Key + "  Voucher Qty: " + Math.Round(w.Value, 3) + "  Balance: " + Math.Round(balance, 3) + Environment.NewLine;
                }
            }
            return string.IsNullOrWhiteSpace(message) ? new ABServiceRetObject(APIReturnCode.Success, "")
                : new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, "Insufficient Barcode Balance" + Environment.NewLine + Environment.NewLine + message);
        }

        /// <summary>Whether the line's own barcode is its item's barcode or pack barcode (mst_item) or its sub item's barcode.</summary>
        private static bool IsItemBarcode(APIExtendedData apiData, AbItemDetail row)
        {
            string error;
            // Counts the item row when the barcode equals the item's barcode, its pack barcode or
            // the barcode of the line's sub item; the left join keeps the item row when the line
            // has no sub item, whose null barcode then matches nothing. Runs once for each line
            // that reaches it.
            DataSet ds = GetMiscParam(apiData, "select count(*) from mst_item i left outer join mst_sub_item s on s.id = @3 where i.id = @1 and @2 in (i.barcode, i.packet_barcode, s.barcode)",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, row.item == null ? "" : row.item.id), new QueryParamML(ParamTypeML.String, row.line_level_barcode.Trim()),
                new QueryParamML(ParamTypeML.Guid, row.sub_item == null ? "" : row.sub_item.id));
            // True only for a count above zero; a failed or empty read gives false, so the barcode
            // is then checked as stock.
            return !ABConvert.IsEmptyDataSet(ds) && ABConvert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>
        /// The measured pieces of a line (tr_dimension_detail: id, updated_at, enterprise_id,
        /// company_id, vtype, vid, detail_id, item_id, description, length, breadth, height, nos,
        /// qty, sequence) for items that take dimensions.
        /// </summary>
        internal static void SaveDocumentDimensionDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            // Edit mode drops every dimension row of the voucher first.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtDimensionDetail, vid, lstSetData);
            if (item_detail == null) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Lines with no measured pieces store nothing.
                if (row == null || row.dimension_details == null) continue;
                // sequence restarts at 1 for each line and counts only non-null pieces, keeping
                // their order on the line.
                int sequence = 0;
                foreach (AbDimensionInfo d in row.dimension_details)
                {
                    if (d == null) continue;
                    sequence++;
                    // One row per piece; qty is stored as sent, not computed here from length,
                    // breadth, height and nos.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtDimensionDetail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Guid, row.id),
                        new QueryParamML(ParamTypeML.Guid, row.item.id),
                        new QueryParamML(ParamTypeML.String, d.description, 100),
                        new QueryParamML(ParamTypeML.Decimal, d.length),
                        new QueryParamML(ParamTypeML.Decimal, d.breadth),
                        new QueryParamML(ParamTypeML.Decimal, d.height),
                        new QueryParamML(ParamTypeML.Decimal, d.nos),
                        new QueryParamML(ParamTypeML.Decimal, d.qty),
                        new QueryParamML(ParamTypeML.Int, sequence)));
                }
            }
        }

        #endregion

        #region Extended header and line data

        /// <summary>
        /// What a document carries beyond its header table (tr_document_extin, one row per
        /// document, id = vid): the shipping company's address, the bill of entry, the importer's
        /// charges, the other cess total and the advance and retentions claimed. SaveEtDocumentExtin:
        /// id, updated_at, enterprise_id, company_id, vtype, vno, vdate,
        /// shipping_company_address, bill_of_entry_no, bill_of_entry_date, buyer_gst_in,
        /// insurance, loading, custom_expense, pur_handling, pur_documentation,
        /// pur_bank_charges, other_cess_amount_total, less_adv_claimed_amt,
        /// less_ret1_claimed_amt, less_ret2_claimed_amt, less_ret3_claimed_amt,
        /// promo_discount_total.
        /// </summary>
        internal static void SaveUpdate_DocumentExtin(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, string vdate, AbIDocumentExtin document_extin,
            AbILogistic logistic, AbIDocumentBillingCharges billing_charges, AbITransactionCommonPorperies common_property, List<AbIIDValue> ledger_attribute_list, List<SetDataInfo> lstSetData)
        {
            // A null logistic or billing charges object becomes an empty one, so its default
            // values are stored.
            if (logistic == null) logistic = new AbILogistic();
            if (billing_charges == null) billing_charges = new AbIDocumentBillingCharges();
            // Delete then insert with id = vid, on new and edited documents alike, so each save
            // leaves the document one row.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.Delete_DocumentExtin,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            // Parameters follow SaveEtDocumentExtin's order; promo_discount_total takes
            // item_PromoDiscount_total.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtDocumentExtin,
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.String, vno, 50),
                new QueryParamML(ParamTypeML.Date, vdate),
                new QueryParamML(ParamTypeML.String, logistic.shipping_company_address, 250),
                new QueryParamML(ParamTypeML.String, logistic.bill_of_entry_no, 50),
                new QueryParamML(ParamTypeML.Date, logistic.bill_of_entry_date),
                new QueryParamML(ParamTypeML.String, logistic.buyer_gst_in, 20),
                new QueryParamML(ParamTypeML.Decimal, logistic.insurance),
                new QueryParamML(ParamTypeML.Decimal, logistic.loading),
                new QueryParamML(ParamTypeML.Decimal, logistic.custom_expense),
                new QueryParamML(ParamTypeML.Decimal, logistic.pur_handling),
                new QueryParamML(ParamTypeML.Decimal, logistic.pur_documentation),
                new QueryParamML(ParamTypeML.Decimal, logistic.pur_bank_charges),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.other_cess_amount_total),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.less_adv_claimed_amt),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.less_ret1_claimed_amt),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.less_ret2_claimed_amt),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.less_ret3_claimed_amt),
                new QueryParamML(ParamTypeML.Decimal, billing_charges.item_PromoDiscount_total)));
        }

        /// <summary>
        /// The project, work order, site and activity each line is for (tr_document_extin_detail,
        /// id = the line: id, updated_at, enterprise_id, company_id, vid, vtype, vno, vdate,
        /// project_id, work_order_id, site_id, project_activity_id, salesman_id), which the project
        /// cost reports read; lines with none of them store nothing.
        /// </summary>
        internal static void SaveUpdate_DocumentDetailExtin(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, string vdate, List<AbItemDetail> item_detail, List<SetDataInfo> lstSetData)
        {
            // Deleted on every save, new or edited, so lines that lost their project data leave
            // nothing behind.
            QueueDetailDelete(apiData, SetQuerySubType.DeleteEtDocumentExtinDetail, vid, lstSetData);
            if (item_detail == null) return;
            foreach (AbItemDetail row in item_detail)
            {
                // Each missing reference below becomes an empty id.
                if (row == null) continue;
                string project = row.project == null ? "" : row.project.id;
                string work_order = row.work_order == null ? "" : row.work_order.id;
                string site = row.site == null ? "" : row.site.id;
                string activity = row.project_activity == null ? "" : row.project_activity.id;
                string salesman = row.salesman == null ? "" : row.salesman.id;
                // A line is stored only when at least one of the five ids is a valid Guid; its row
                // id is the line id, one row per line.
                if (!new[] { project, work_order, site, activity, salesman }.Any(AbValidateData.IsValidGUID)) continue;
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtDocumentExtinDetail,
                    new QueryParamML(ParamTypeML.Guid, row.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, vno, 50),
                    new QueryParamML(ParamTypeML.Date, vdate),
                    new QueryParamML(ParamTypeML.Guid, project),
                    new QueryParamML(ParamTypeML.Guid, work_order),
                    new QueryParamML(ParamTypeML.Guid, site),
                    new QueryParamML(ParamTypeML.Guid, activity),
                    new QueryParamML(ParamTypeML.Guid, salesman)));
            }
        }

        /// <summary>
        /// Items sold that need installation (mst_item.installation_required) become an
        /// installation task of the document in the CRM (one per line, due a day after the
        /// document, for the party's owner: the user saving), the CRM task row in the order the
        /// CRM saves it; an edit replaces the tasks made from the document.
        /// </summary>
        internal static void SaveInstallationRequiredAsTask(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, string vdate, string start_date, string location_id,
            List<AbItemDetail> item_detail, bool is_new_mode, List<SetDataInfo> lstSetData)
        {
            // Only on an edit are the tasks made from this voucher removed.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteTaskFromInstallation, vid, lstSetData);
            // No tasks when mst_item has no installation_required column (checked through
            // HasColumn), so databases without it still save.
            if (item_detail == null || item_detail.Count == 0 || !HasColumn(apiData, "mst_item", "installation_required")) return;
            string error;
            // One read for all line items needing installation; a failed or empty read makes no
            // tasks.
            DataSet ds = GetMisc(apiData, "select id, name from mst_item where ifnull(installation_required, 0) = 1 and id in (" + GuidInList(item_detail.Where(d => d != null && d.item != null).Select(d => d.item.id)) + ")", DatabaseType.Online, out error);
            if (ABConvert.IsEmptyDataSet(ds)) return;
            // The task starts at start_date and ends one day later; each matching line gets its
            // own task, so two lines of one item make two tasks.
            DateTime start = ABConvert.ToDateTime(start_date);
            foreach (AbItemDetail row in item_detail)
            {
                if (row == null || row.item == null) continue;
                DataRow item = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(row.item.id));
                // Lines whose item needs no installation make no task.
                if (item == null) continue;
                // Parameters follow SaveEtABCRMTask's order: a new id, the task menu type, voucher
                // number and date, a title with the item name and a description with the quantity,
                // start and end, the saving user, then this voucher's id and type with approved
                // status, and the line's project, site and activity.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtABCRMTask,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, location_id),
                    new QueryParamML(ParamTypeML.Int, AbMenuMaster.ABCRM_TR_Task.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, ""),
                    new QueryParamML(ParamTypeML.Int, 0),
                    new QueryParamML(ParamTypeML.String, ""),
                    new QueryParamML(ParamTypeML.String, vno),
                    new QueryParamML(ParamTypeML.Date, vdate),
                    new QueryParamML(ParamTypeML.String, "Installation of " + ABConvert.ToString(item["name"]), 100),
                    new QueryParamML(ParamTypeML.String, "Installation against " + vno + ", qty " + row.qty, 200),
                    new QueryParamML(ParamTypeML.Guid, ""),
                    new QueryParamML(ParamTypeML.DateTime, start),
                    new QueryParamML(ParamTypeML.DateTime, start.AddDays(1)),
                    new QueryParamML(ParamTypeML.Int, 0),
                    new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode()),
                    new QueryParamML(ParamTypeML.Int, 0),
                    new QueryParamML(ParamTypeML.Guid, row.project == null ? "" : row.project.id),
                    new QueryParamML(ParamTypeML.Guid, row.site == null ? "" : row.site.id),
                    new QueryParamML(ParamTypeML.Guid, ""),
                    new QueryParamML(ParamTypeML.Guid, row.project_activity == null ? "" : row.project_activity.id)));
            }
        }

        #endregion
    }
}
