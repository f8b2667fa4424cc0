/*
 * Builds a stored document of one type from its Display_X query and returns it as JSON once the
 * caller's view right is checked. Each Display_X entry point gets the request context in
 * DisplayDocument<T>, and the context overload checks the right and calls LoadDocument.
 * LoadDocument fills a new instance of the document class by reflection: FillDocumentHeader sets
 * the header, DocumentLineField picks the line list, and ReadItemLine, ReadLedgerLine or a plain
 * column copy builds each line. Item lines then get their serial numbers, barcodes, job worker
 * consumption and project data, and ledger lines get their advances. Each of these extra reads is
 * matched to a line by comparing the line id, as a GUID, with that row's detail or id column. The
 * header's conversion rate, forced to 1 when zero, is the one figure that turns an item line's
 * stored amounts into the document's currency.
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
    using GetQuerySubType = DataAccess.GetQuerySubType;

    /// <summary>
    /// The displays of documents. Each document's Display_X query (enterprise_id, company_id,
    /// id) returns its header joined with its lines, one row per line, as the given
    /// inter-company transfer reads an invoice: header columns under their own names (branch_id
    /// for the location, conv_rate for the rate, an id-value pair as x_id and x_name), line columns
    /// under theirs, with det_ before a line column whose name the header also has (det_id,
    /// det_remark, det_warehouse_id, ...). Amounts and rates kept in base currency are turned
    /// back into the document's currency.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Reading a document

        /// <summary>
        /// Lists of these element types exist on documents but are never taken as the line list.
        /// The string type is listed too, although it would already fail the
        /// parameterless-constructor test below. Value-type lists fail the IsClass test.
        /// </summary>
        private static readonly Type[] LineSkipTypes = { typeof(AbAttachment), typeof(AbIIDValue), typeof(AbIFLName), typeof(string) };

        /// <summary>
        /// The list field of a document that holds its lines: its item_detail where it has one (a
        /// production lists its finished barcodes first), else its first list of a line class.
        /// </summary>
        private static FieldInfo DocumentLineField(Type t)
        {
            // item_detail is checked before the field loop so that it wins over any other list
            // field. It must be exactly List<AbItemDetail>; a field of another type under that
            // name falls through to the loop.
            if (t.GetField("item_detail") != null && t.GetField("item_detail").FieldType == typeof(List<AbItemDetail>)) return t.GetField("item_detail");
            // "First" below means first in the order GetFields returns. .NET does not promise that
            // this is declaration order.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only a field whose type is exactly List<T> qualifies. Arrays and other
                // collection types are passed over.
                if (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
                Type item = f.FieldType.GetGenericArguments()[0];
                // A parameterless constructor is required because LoadDocument creates each line
                // of an unknown line type with Activator.CreateInstance.
                if (item.IsClass && !LineSkipTypes.Contains(item) && item.GetConstructor(Type.EmptyTypes) != null) return f;
            }
            // With null, LoadDocument builds no lines at all and leaves the document's list fields
            // as its constructor made them.
            return null;
        }

        private static AbIIDValue IDValueFrom(DataRow row, string id_column, string name_column)
        {
            // The id and the name are both read through ColumnValue, so a column the row lacks is
            // handled in the same way for both halves of the pair.
            return new AbIIDValue(ColumnValue(row, id_column), ColumnValue(row, name_column));
        }

        private static List<AbIIDValue> FiveIDValues(DataRow row, string prefix, string suffix = "_id")
        {
            List<AbIIDValue> list = new List<AbIIDValue>();
            // For the prefix "attribute" this reads attribute1_id/attribute1_name through
            // attribute5_id/attribute5_name. The list always has five entries, in order 1 to 5.
            // The suffix changes only the id column's ending.
            for (int i = 1; i <= 5; i++) list.Add(IDValueFrom(row, prefix + i + suffix, prefix + i + "_name"));
            return list;
        }

        /// <summary>
        /// The header of a document from its row: fields under their own columns, then what the
        /// row keeps under other names (location as branch, the rate as conv_rate, udf1..udf5,
        /// ledger attributes 1..5, the TDS columns, the logistic and billing columns of the
        /// header itself).
        /// </summary>
        private static void FillDocumentHeader(object doc, DataRow head)
        {
            // Fields are first copied from columns of the same name. The loop after it only fills
            // what that copy left empty or what the row keeps under another name, so this call
            // must come first.
            ColumnsToRecord(head, "", doc);
            foreach (FieldInfo f in doc.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                object value = f.GetValue(doc);
                // A pair is filled from another column only while it is null or its id is blank;
                // for example, location is read from branch_id/branch_name. party is read only
                // when a party_id column exists. Any other pair that is still null gets an empty
                // AbIIDValue, so these fields are not left null after the header is read.
                if (t == typeof(AbIIDValue) && (value == null || string.IsNullOrWhiteSpace(((AbIIDValue)value).id)))
                {
                    if (f.Name == "location") f.SetValue(doc, IDValueFrom(head, "branch_id", "branch_name"));
                    else if (f.Name == "party" && head.Table.Columns.Contains("party_id")) f.SetValue(doc, IDValueFrom(head, "party_id", "party_name"));
                    else if (f.Name == "shipping_address_master") f.SetValue(doc, IDValueFrom(head, "shipping_address_id", "shipping_address_name"));
                    else if (value == null) f.SetValue(doc, new AbIIDValue());
                }
                else if (t == typeof(string) && f.Name == "shipping_address_master" && head.Table.Columns.Contains("shipping_address_id"))
                {
                    // When shipping_address_master is a plain string, it gets only the id, not the
                    // name.
                    f.SetValue(doc, ABConvert.ToString(head["shipping_address_id"]));
                }
                else if (t == typeof(double) && f.Name == "conversion_rate")
                {
                    // The conversion_rate column is used when present, otherwise conv_rate. A zero
                    // rate becomes 1, so a document stored with 0 shows a rate of 1, and
                    // LoadDocument then reads that 1 as its conversion factor.
                    double rate = head.Table.Columns.Contains("conversion_rate") ? ABConvert.ToDouble(head["conversion_rate"]) : ABConvert.ToDouble(ColumnValue(head, "conv_rate"));
                    f.SetValue(doc, rate == 0 ? 1 : rate);
                }
                else if (t == typeof(List<string>) && f.Name == "udf_list")
                {
                    // udf_list always holds five strings, taken from udf1 to udf5 in order.
                    f.SetValue(doc, Enumerable.Range(1, 5).Select(i => ABConvert.ToString(ColumnValue(head, "udf" + i))).ToList());
                }
                else if (t == typeof(List<AbIIDValue>) && f.Name == "ledger_attribute_list")
                {
                    f.SetValue(doc, FiveIDValues(head, "ledger_attribute"));
                }
                else if (t == typeof(AbITDSInfo))
                {
                    // A new TDS record replaces whatever the document held. Each of its fields is
                    // taken from a column named tds_ followed by the field's name. The ledger and
                    // section pairs are then set separately from their own id and name columns.
                    AbITDSInfo tds = new AbITDSInfo();
                    ColumnsToRecord(head, "tds_", tds);
                    tds.ledger = IDValueFrom(head, "tds_gl_id", "tds_gl_name");
                    tds.section = IDValueFrom(head, "tds_section_id", "tds_section_name");
                    f.SetValue(doc, tds);
                }
                else if (t == typeof(AbILogistic) || t == typeof(AbIDocumentBillingCharges))
                {
                    // An existing logistic or billing object is reused, and a new one is made only
                    // when the field is null. The header columns are then copied onto it by name.
                    object nested = value ?? Activator.CreateInstance(t);
                    ColumnsToRecord(head, "", nested);
                    AbILogistic logistic = nested as AbILogistic;
                    if (logistic != null)
                    {
                        logistic.shipping_company = IDValueFrom(head, "shipping_company_id", "shipping_company_name");
                        logistic.place_of_supply = IDValueFrom(head, "place_of_supply_id", "place_of_supply_name");
                        logistic.port = IDValueFrom(head, "port_id", "port_name");
                        // The buyer's GST number falls back to e_comm_party_gst only when the copy
                        // left it blank.
                        if (string.IsNullOrWhiteSpace(logistic.buyer_gst_in)) logistic.buyer_gst_in = ABConvert.ToString(ColumnValue(head, "e_comm_party_gst"));
                    }
                    AbIDocumentBillingCharges charges = nested as AbIDocumentBillingCharges;
                    if (charges != null)
                    {
                        // The cess totals fall back to the cess_amount and state_cess_amount
                        // columns only when the copy left them at zero.
                        if (charges.cess_amount_total == 0) charges.cess_amount_total = ABConvert.ToDouble(ColumnValue(head, "cess_amount"));
                        if (charges.state_cess_amount_total == 0) charges.state_cess_amount_total = ABConvert.ToDouble(ColumnValue(head, "state_cess_amount"));
                    }
                    // The object is set back on the field because it may have been created just
                    // above.
                    f.SetValue(doc, nested);
                }
            }
        }

        /// <summary>
        /// A line of goods from its row: the columns the header does not share under their names,
        /// the others under det_; units, attributes, parent document, batch and rates as the
        /// documents keep them.
        /// </summary>
        private static AbItemDetail ReadItemLine(APIExtendedData apiData, AbMenuMaster vtype, DataRow row, double conv)
        {
            AbItemDetail line = new AbItemDetail();
            // Plain-named columns are copied first, then det_ columns over them. For a name the
            // header shares, for example remark, the line's det_remark then replaces the header's
            // value. Reversing the two calls would give every line the header's value.
            ColumnsToRecord(row, "", line);
            ColumnsToRecord(row, "det_", line);
            // The line id must come from det_id, because the plain id column in the row is the
            // header's id.
            line.id = ABConvert.ToString(ColumnValue(row, "det_id"));
            line.item = IDValueFrom(row, "item_id", "item_name");
            line.sub_item = IDValueFrom(row, "sub_item_id", "sub_item_name");
            line.unit = IDValueFrom(row, "unit_id", "unit_name");
            line.pack_unit = IDValueFrom(row, "pack_unit_id", "pack_unit_name");
            line.grand_pack_unit = IDValueFrom(row, "gpack_unit_id", "gpack_unit_name");
            // The column is gpack_qty, but the field is grand_pack_qty, so the copy by name does
            // not reach it.
            if (row.Table.Columns.Contains("gpack_qty")) line.grand_pack_qty = ABConvert.ToDouble(row["gpack_qty"]);
            line.tax = IDValueFrom(row, "tax_id", "tax_name");
            line.posting_gl = IDValueFrom(row, "posting_gl_id", "posting_gl_name");
            // The line's own det_ warehouse column is used when the query has one, otherwise the
            // plain column. The salesman below is read in the same way.
            line.warehouse = IDValueFrom(row, row.Table.Columns.Contains("det_warehouse_id") ? "det_warehouse_id" : "warehouse_id", row.Table.Columns.Contains("det_warehouse_name") ? "det_warehouse_name" : "warehouse_name");
            line.salesman = IDValueFrom(row, row.Table.Columns.Contains("det_salesman_id") ? "det_salesman_id" : "salesman_id", row.Table.Columns.Contains("det_salesman_name") ? "det_salesman_name" : "salesman_name");
            line.attribute_list = FiveIDValues(row, "attribute");
            // The parent is always a new linkage record, built from the parent_ columns that name
            // the document this line came from.
            line.parent = new AbLinkageRow();
            line.parent.vid = ABConvert.ToString(ColumnValue(row, "parent_vid"));
            line.parent.vno = ABConvert.ToString(ColumnValue(row, "parent_vno"));
            line.parent.vtype = ABConvert.ToInt32(ColumnValue(row, "parent_vtype"));
            line.parent.date = ABConvert.ToDateTimeString(ColumnValue(row, "parent_vdate"));
            line.parent.detail_id = ABConvert.ToString(ColumnValue(row, "parent_detail_id"));
            line.parent.ref_no = ABConvert.ToString(ColumnValue(row, "parent_refno"));
            line.parent.ref_date = ABConvert.ToDateTimeString(ColumnValue(row, "parent_refdate"));
            // Batch details are built only when batch_no is non-blank. Otherwise the field keeps
            // what the new AbItemDetail gave it.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(ColumnValue(row, "batch_no"))))
            {
                line.batch_detail = new AbBatchInfo();
                line.batch_detail.batch_no = ABConvert.ToString(row["batch_no"]);
                line.batch_detail.manufacturer_name = ABConvert.ToString(ColumnValue(row, "manufacturer_name"));
                line.batch_detail.manufacturing_date = ABConvert.ToDateTimeString(ColumnValue(row, "batch_mfg_date"));
                line.batch_detail.expiry_date = ABConvert.ToDateTimeString(ColumnValue(row, "batch_exp_date"));
                line.batch_detail.batch_qty = ABConvert.ToDouble(ColumnValue(row, "batch_qty"));
                line.batch_detail.batch_pack_qty = ABConvert.ToDouble(ColumnValue(row, "batch_pack_qty"));
                line.batch_detail.sale_rate = ABConvert.ToDouble(ColumnValue(row, "batch_sales_rate"));
                line.batch_detail.barcode = ABConvert.ToString(ColumnValue(row, "batch_barcode"));
                line.batch_detail.mrp = ABConvert.ToDouble(ColumnValue(row, "batch_mrp"));
                // The batch takes its item and sub-item ids from the line, which were set above.
                line.batch_detail.item_id = line.item.id;
                line.batch_detail.sub_item_id = line.sub_item.id;
            }
            // The detail_ rate columns are applied only when present, so otherwise the values from
            // the name copy stay.
            if (row.Table.Columns.Contains("detail_sales_rate")) line.sales_rate = ABConvert.ToDouble(row["detail_sales_rate"]);
            if (row.Table.Columns.Contains("detail_wholesale_rate")) line.wholesale_rate = ABConvert.ToDouble(row["detail_wholesale_rate"]);
            if (row.Table.Columns.Contains("detail_dealer_rate")) line.dealer_rate = ABConvert.ToDouble(row["detail_dealer_rate"]);
            // detail_mark_up is preferred. mark_up is used only when the query has no
            // detail_mark_up column.
            if (row.Table.Columns.Contains("detail_mark_up")) line.markup_percentage = ABConvert.ToDouble(row["detail_mark_up"]);
            else if (row.Table.Columns.Contains("mark_up")) line.markup_percentage = ABConvert.ToDouble(row["mark_up"]);
            if (row.Table.Columns.Contains("advance")) line.advance_amount = ABConvert.ToDouble(row["advance"]);
            // Kept in base currency, shown in the document's.
            line.rate = ABConvert.ToDocumentCurrency(line.rate, conv);
            // conv is the header rate as LoadDocument passes it, never zero. Every stored figure
            // is converted with that one rate.
            line.amount = ABConvert.ToDocumentCurrency(line.amount, conv);
            line.effective_rate = ABConvert.ToDocumentCurrency(line.effective_rate, conv);
            line.misc1_value = ABConvert.ToDocumentCurrency(line.misc1_value, conv);
            line.misc2_value = ABConvert.ToDocumentCurrency(line.misc2_value, conv);
            line.misc3_value = ABConvert.ToDocumentCurrency(line.misc3_value, conv);
            line.document_misc1_value = ABConvert.ToDocumentCurrency(line.document_misc1_value, conv);
            line.document_misc2_value = ABConvert.ToDocumentCurrency(line.document_misc2_value, conv);
            line.document_misc3_value = ABConvert.ToDocumentCurrency(line.document_misc3_value, conv);
            // Item info is built from this row alone. LoadDocument later calls another
            // SetItemInfoForDisplay overload for the whole list.
            line.item_info = SetItemInfoForDisplay(apiData, row, vtype);
            return line;
        }

        /// <summary>
        /// A ledger line of a voucher from its row (the ledger as gl_id, the TDS columns, the
        /// attributes 1..5).
        /// </summary>
        private static AbLedgerDetail ReadLedgerLine(DataRow row)
        {
            AbLedgerDetail line = new AbLedgerDetail();
            // Plain columns are copied first and det_ columns after, so a line's own det_ value
            // wins over the header's value for a shared name.
            ColumnsToRecord(row, "", line);
            ColumnsToRecord(row, "det_", line);
            line.id = ABConvert.ToString(ColumnValue(row, "det_id"));
            // gl_id is preferred over ledger_id. The same check on gl_id decides in LoadDocument
            // that the line rows are ledger lines.
            line.ledger = IDValueFrom(row, row.Table.Columns.Contains("gl_id") ? "gl_id" : "ledger_id", row.Table.Columns.Contains("gl_name") ? "gl_name" : "ledger_name");
            // The line's det_party columns are preferred over the header's party columns.
            line.party = IDValueFrom(row, row.Table.Columns.Contains("det_party_id") ? "det_party_id" : "party_id", row.Table.Columns.Contains("det_party_name") ? "det_party_name" : "party_name");
            line.attribute_list = FiveIDValues(row, "attribute");
            // A new TDS record is made for every line, and its fields are taken from columns named
            // tds_ followed by the field name.
            line.tds_info = new AbITDSInfo();
            ColumnsToRecord(row, "tds_", line.tds_info);
            line.tds_info.ledger = IDValueFrom(row, "tds_gl_id", "tds_gl_name");
            line.tds_info.section = IDValueFrom(row, "tds_section_id", "tds_section_name");
            // The beneficiary column is read into the field benificiery.
            if (row.Table.Columns.Contains("beneficiary")) line.benificiery = ABConvert.ToString(row["beneficiary"]);
            // conv_rate is used only when the copy left the line's rate at zero. Here a zero is
            // not turned into 1, unlike in the header.
            if (line.conversion_rate == 0) line.conversion_rate = ABConvert.ToDouble(ColumnValue(row, "conv_rate"));
            return line;
        }

        /// <summary>
        /// Reads a document into its data class: header, lines, the serial numbers, barcodes, job worker's consumption and project
        /// data of its lines, its extended data, attachments and common properties.
        /// </summary>
        internal static ABServiceRetObject LoadDocument<T>(APIExtendedData apiData, AbMenuMaster vtype, string id, GetQuerySubType query, out T doc) where T : class, new()
        {
            // doc stays null on every failing return, so callers must check the return code before
            // they use it.
            doc = null;
            string error;
            // The query's three GUID parameters are enterprise, company and document id, in that
            // order.
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            // A query error is reported before the empty check, so a failed query is never turned
            // into NoRecordFound.
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
            // UpdateTDSInfo runs on the dataset before any row is read, so any change it makes to
            // the tables reaches both the header and the lines.
            UpdateTDSInfo(apiData, ds, "tds_section_id", "", "", "tds_section_name", "");
            // Every row repeats the header columns, so the first row of the first table is enough
            // to read the header.
            DataRow head = ds.Tables[0].Rows[0];
            doc = new T();
            FillDocumentHeader(doc, head);
            FieldInfo fId = typeof(T).GetField("id");
            // The id is written in the form Guid.ToString() gives (lowercase, hyphenated),
            // whatever form the column held.
            if (fId != null && fId.FieldType == typeof(string)) fId.SetValue(doc, ABConvert.ToGuid(ColumnValue(head, "id")).ToString());
            // The rate is read back from the filled document, not from the row, so the zero-to-1
            // rule of FillDocumentHeader already applies. The check below also covers documents
            // that lack the field.
            double conv = ABConvert.ToDouble(DocumentField(doc, "conversion_rate"));
            if (conv == 0) conv = 1;

            // Line rows are gathered from every table in the dataset, keeping only rows whose
            // det_id is a valid GUID. A document without lines returns a header row with no
            // det_id, so this list is empty and no line is built from the header.
            List<DataRow> line_rows = ds.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>())
                .Where(r => r.Table.Columns.Contains("det_id") && AbValidateData.IsValidGUID(ABConvert.ToString(r["det_id"]))).ToList();
            FieldInfo fLines = DocumentLineField(typeof(T));
            // Lines on ledgers (gl_id) are the ledger lines of a document that has item lines beside them (an expense journal).
            if (line_rows.Count > 0 && line_rows[0].Table.Columns.Contains("gl_id") && typeof(T).GetField("ledger_detail") != null) fLines = typeof(T).GetField("ledger_detail");
            if (fLines != null)
            {
                Type line_type = fLines.FieldType.GetGenericArguments()[0];
                // The list is created with the field's own type, so the assignment below matches
                // it. Lines are added through IList because their type is known only at run time.
                IList lines = (IList)Activator.CreateInstance(fLines.FieldType);
                foreach (DataRow r in line_rows)
                {
                    if (line_type == typeof(AbItemDetail)) lines.Add(ReadItemLine(apiData, vtype, r, conv));
                    else if (line_type == typeof(AbLedgerDetail)) lines.Add(ReadLedgerLine(r));
                    else
                    {
                        // For any other line type, the columns are copied by name with det_ over
                        // plain, and the id is taken from det_id when the class has a string id.
                        object line = Activator.CreateInstance(line_type);
                        ColumnsToRecord(r, "", line);
                        ColumnsToRecord(r, "det_", line);
                        FieldInfo fLineId = line_type.GetField("id");
                        if (fLineId != null && fLineId.FieldType == typeof(string)) fLineId.SetValue(line, ABConvert.ToString(r["det_id"]));
                        lines.Add(line);
                    }
                }
                // The list is assigned even when empty, so a document with no line rows gets an
                // empty list rather than its earlier value.
                fLines.SetValue(doc, lines);
                // This cast succeeds only when the field is exactly List<AbItemDetail>. For other
                // line types the extra reads below are skipped.
                List<AbItemDetail> item_detail = lines as List<AbItemDetail>;
                if (item_detail != null && item_detail.Count > 0)
                {
                    // Each of these reads matches its rows to lines by line.id, so they run only
                    // after every line has its det_id. SetItemInfoForDisplay runs last, using the
                    // document's vdate and party text.
                    DisplayDocumentMultiDetail(apiData, id, item_detail);
                    DisplayDocumentBarcodeDetail(apiData, id, item_detail);
                    DisplayJobberConsumptionDetail(apiData, id, item_detail);
                    DisplayDocumentDetailExtin(apiData, id, item_detail);
                    SetItemInfoForDisplay(apiData, item_detail, null, vtype, Guid.Empty, DocumentText(doc, "vdate"), DocumentText(doc, "party"));
                }
                List<AbLedgerDetail> ledger_detail = lines as List<AbLedgerDetail>;
                // Advances are read only for a ledger line list that has at least one line.
                if (ledger_detail != null && ledger_detail.Count > 0) DisplayAdvancePaymentDetail(apiData, id, ledger_detail);
            }
            FieldInfo fTenders = typeof(T).GetField("tender_detail");
            // Tenders are set only when the field is exactly List<AbITenderDetail>. The result is
            // never null, though it may be empty.
            if (fTenders != null && fTenders.FieldType == typeof(List<AbITenderDetail>)) fTenders.SetValue(doc, DisplayTenderDetail(apiData, id));
            // This runs after FillDocumentHeader, and DisplayDocumentExtin fills only blank or
            // zero values, so header figures keep priority. A field the document lacks is passed
            // as null, and that part is skipped.
            if (typeof(T).GetField("document_extin") != null || typeof(T).GetField("logistic") != null)
            {
                DisplayDocumentExtin(apiData, id, DocumentField(doc, "document_extin") as AbIDocumentExtin, DocumentField(doc, "logistic") as AbILogistic,
                    DocumentField(doc, "document_billing_charges") as AbIDocumentBillingCharges, DocumentField(doc, "ledger_attribute_list") as List<AbIIDValue>);
            }
            FieldInfo f = typeof(T).GetField("attachments");
            if (f != null && f.FieldType == typeof(List<AbAttachment>)) f.SetValue(doc, Display_DocumentAttachmentList(apiData, id, false));
            f = typeof(T).GetField("common_property");
            if (f != null && f.FieldType == typeof(AbITransactionCommonPorperies))
            {
                AbIDocumentBillingCharges charges = DocumentField(doc, "document_billing_charges") as AbIDocumentBillingCharges;
                // The common property gets the billing charges' bill_amount when the document has
                // billing charges, else the header's amount column.
                double amount = charges != null ? charges.bill_amount : ABConvert.ToDouble(ColumnValue(head, "amount"));
                f.SetValue(doc, Display_CommonProperty(apiData, null, vtype, id, amount, head));
            }
            // Success is returned with an empty message. DisplayDocument adds the JSON itself.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The display operation of a document: context, the view right of its type, the document
        /// as JSON.
        /// </summary>
        private static ABServiceRetObject DisplayDocument<T>(string id, AbMenuMaster vtype, GetQuerySubType query) where T : class, new()
        {
            // Only a null id is rejected here. An empty or malformed id reaches the query.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }
            // ret is given to GetExtendedData and returned unchanged when no context comes back,
            // so anything set on it there reaches the caller.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                return DisplayDocument<T>(apiData, id, vtype, query);
            }
            catch (Exception ex)
            {
                // Exceptions from the permission check, the loading or the JSON conversion are all
                // caught here. The message names the document type.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display " + vtype + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// This overload has no null check and no exception handling. Callers that already hold a
        /// context, such as Display_ChequeReturn, must provide both themselves.
        /// </summary>
        private static ABServiceRetObject DisplayDocument<T>(APIExtendedData apiData, string id, AbMenuMaster vtype, GetQuerySubType query) where T : class, new()
        {
            // The view right is checked before any document query runs, so a caller without it
            // causes no database read.
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.View);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            T doc;
            ret = LoadDocument(apiData, vtype, id, query, out doc);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The whole filled document is serialised, including its lines and the extra data read
            // for them.
            ret.JsonDataTable = ABConvert.ClassToJson(doc);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// The serial numbers of a document's lines (tr_multi_detail, as SaveDocumentMultiDetail
        /// keeps them).
        /// </summary>
        private static void DisplayDocumentMultiDetail(APIExtendedData apiData, string vid, List<AbItemDetail> item_detail)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select detail_id, item_id, sub_item_id, value_1, value_2, value_3, qty, pack_qty, grand_pack_qty, mrp, sales_price, prefix, num from tr_multi_detail where company_id = @1 and vid = @2",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            // A single query reads the rows for the whole document. When it returns nothing, every
            // line's multi_details is left as it was.
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbItemDetail line in item_detail)
            {
                // Rows are matched to a line by comparing detail_id with the line id as GUIDs. A
                // line with no rows gets an empty list. The value_1 to value_3 columns become
                // imei1 to imei3.
                line.multi_details = ds.Tables[0].Rows.Cast<DataRow>().Where(r => ABConvert.ToGuid(r["detail_id"]) == ABConvert.ToGuid(line.id)).Select(r => new AbIMultiDetailRow
                {
                    item_id = ABConvert.ToString(r["item_id"]),
                    sub_item_id = ABConvert.ToString(r["sub_item_id"]),
                    imei1 = ABConvert.ToString(r["value_1"]),
                    imei2 = ABConvert.ToString(r["value_2"]),
                    imei3 = ABConvert.ToString(r["value_3"]),
                    qty = ABConvert.ToDouble(r["qty"]),
                    pack_qty = ABConvert.ToDouble(r["pack_qty"]),
                    grand_pack_qty = ABConvert.ToDouble(r["grand_pack_qty"]),
                    MRP = ABConvert.ToDouble(r["mrp"]),
                    sales_price = ABConvert.ToDouble(r["sales_price"]),
                    prefix = ABConvert.ToString(r["prefix"]),
                    num = ABConvert.ToInt32(r["num"])
                }).ToList();
            }
        }

        /// <summary>
        /// The barcodes distributed on a document's lines (et_barcode, as SaveBarcode keeps them), of the line's sign.
        /// </summary>
        private static void DisplayDocumentBarcodeDetail(APIExtendedData apiData, string vid, List<AbItemDetail> item_detail)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select detail_id, barcode, attrib_id_1 as attrib1_id, attrib_id_2 as attrib2_id, attrib_id_3 as attrib3_id, attrib_id_4 as attrib4_id, attrib_id_5 as attrib5_id, "
                + " qty, pack_qty, gpack_qty, sales_rate, wholesale_rate, dealer_rate, mrp, pur_rate, markup_per, wholesales_markup_per, dealer_markup_per from et_barcode where company_id = @1 and vid = @2",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbItemDetail line in item_detail)
            {
                // All() is true for an empty list, so a line with no barcode rows is also left
                // unchanged, as is a line whose every row carries its own trimmed
                // line_level_barcode.
                List<AbIBarcode> barcodes = ds.Tables[0].Rows.Cast<DataRow>().Where(r => ABConvert.ToGuid(r["detail_id"]) == ABConvert.ToGuid(line.id)).Select(r =>
                {
                    AbIBarcode b = new AbIBarcode();
                    ColumnsToRecord(r, "", b);
                    // Stored quantities are shown with the line's sign. For a line with qty -4, a
                    // stored barcode qty of 4 is shown as -4, and the pack and grand pack
                    // quantities are negated in the same way.
                    if (line.qty < 0) { b.qty = -b.qty; b.pack_qty = -b.pack_qty; b.gpack_qty = -b.gpack_qty; }
                    return b;
                }).ToList();
                // A line's own barcode alone is made again from the line by the save.
                if (!barcodes.All(b => b.barcode == ABConvert.ToString(line.line_level_barcode).Trim())) line.barcode_details = barcodes;
            }
        }

        /// <summary>
        /// What a job worker consumed for each line of a document (tr_jobber_consumption_detail, as
        /// SaveJobberConsumptionDetail keeps it).
        /// </summary>
        private static void DisplayJobberConsumptionDetail(APIExtendedData apiData, string vid, List<AbItemDetail> item_detail)
        {
            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, GetQuerySubType.Display_JobberConsumptionDetail, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            // This uses a named query with enterprise, company and document id, like the main
            // Display query, rather than inline SQL.
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbItemDetail line in item_detail)
            {
                line.jobber_consumption_details = ds.Tables[0].Rows.Cast<DataRow>().Where(r => ABConvert.ToGuid(r["detail_id"]) == ABConvert.ToGuid(line.id)).Select(r =>
                {
                    AbIJobberConsumptionDetailRow consumed = new AbIJobberConsumptionDetailRow();
                    ColumnsToRecord(r, "", consumed);
                    // The consumed row's attributes come from the attribute1_id to attribute5_id
                    // columns and their names, always five entries.
                    consumed.attribute_list = FiveIDValues(r, "attribute");
                    return consumed;
                }).ToList();
            }
        }

        /// <summary>
        /// The advance lines of each ledger line of a voucher (et_advance_payment, as
        /// SaveUpdate_PaymentReceiptVoucher keeps them), with their item's name and code.
        /// </summary>
        private static void DisplayAdvancePaymentDetail(APIExtendedData apiData, string vid, List<AbLedgerDetail> ledger_detail)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select a.*, i.name as item_name, i.code as item_code from et_advance_payment a left outer join mst_item i on i.id = a.item_id where a.company_id = @1 and a.vid = @2",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbLedgerDetail line in ledger_detail)
            {
                // Each ledger line gets the advance rows whose detail_id equals its id, possibly
                // none. All other columns are copied by name.
                line.advance_payment_detail = ds.Tables[0].Rows.Cast<DataRow>().Where(r => ABConvert.ToGuid(r["detail_id"]) == ABConvert.ToGuid(line.id)).Select(r =>
                {
                    AbIAdvancePayment ap = new AbIAdvancePayment();
                    ColumnsToRecord(r, "", ap);
                    return ap;
                }).ToList();
            }
        }

        /// <summary>
        /// The tenders a POS bill was paid by (et_tender, as SaveTenderDetail keeps them), with
        /// their tender type's name and kind.
        /// </summary>
        private static List<AbITenderDetail> DisplayTenderDetail(APIExtendedData apiData, string vid)
        {
            string error;
            DataSet ds = GetMiscParam(apiData, "select t.*, x.name as tender_name, x.type, (select b.name from mst_bank b where b.id = t.bank_id) as bank_name, " +
                " (select o.vno from tr_order o where o.id = t.advance_order_id) as advance_order_name from et_tender t left outer join mst_tender_type x on x.id = t.tender_id " +
                " where t.company_id = @1 and t.vid = @2", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            List<AbITenderDetail> tenders = new List<AbITenderDetail>();
            // An empty result gives an empty list, so the caller always receives a list.
            foreach (DataRow r in ABConvert.IsEmptyDataSet(ds) ? new DataRow[0] : ds.Tables[0].Rows.Cast<DataRow>().ToArray())
            {
                AbITenderDetail t = new AbITenderDetail();
                ColumnsToRecord(r, "", t);
                tenders.Add(t);
            }
            return tenders;
        }

        /// <summary>
        /// What SaveUpdate_DocumentExtin kept of a document (tr_document_extin) back into its
        /// logistic and billing figures; values the header already gave are kept.
        /// </summary>
        internal static void DisplayDocumentExtin(APIExtendedData apiData, string vid, AbIDocumentExtin document_extin, AbILogistic logistic, AbIDocumentBillingCharges billing_charges, List<AbIIDValue> ledger_attribute_list)
        {
            string error;
            // The extended row is keyed by the document id itself, and only its first row is used.
            DataSet ds = GetMiscParam(apiData, "select * from tr_document_extin where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return;
            DataRow dr = ds.Tables[0].Rows[0];
            // Both helpers keep the current value and read the column only when that value is
            // blank or zero. For example, insurance of 0 from the header and 250 stored here gives
            // 250, while 100 from the header stays 100.
            Func<string, string, string> text = (current, column) => string.IsNullOrWhiteSpace(current) ? ABConvert.ToString(ColumnValue(dr, column)) : current;
            Func<double, string, double> number = (current, column) => current == 0 ? ABConvert.ToDouble(ColumnValue(dr, column)) : current;
            if (logistic != null)
            {
                logistic.shipping_company_address = text(logistic.shipping_company_address, "shipping_company_address");
                logistic.bill_of_entry_no = text(logistic.bill_of_entry_no, "bill_of_entry_no");
                // The date goes through ToDateTimeString, so the text helper is not used for it.
                if (string.IsNullOrWhiteSpace(logistic.bill_of_entry_date)) logistic.bill_of_entry_date = ABConvert.ToDateTimeString(ColumnValue(dr, "bill_of_entry_date"));
                logistic.buyer_gst_in = text(logistic.buyer_gst_in, "buyer_gst_in");
                logistic.insurance = number(logistic.insurance, "insurance");
                logistic.loading = number(logistic.loading, "loading");
                logistic.custom_expense = number(logistic.custom_expense, "custom_expense");
                logistic.pur_handling = number(logistic.pur_handling, "pur_handling");
                logistic.pur_documentation = number(logistic.pur_documentation, "pur_documentation");
                logistic.pur_bank_charges = number(logistic.pur_bank_charges, "pur_bank_charges");
            }
            if (billing_charges != null)
            {
                billing_charges.other_cess_amount_total = number(billing_charges.other_cess_amount_total, "other_cess_amount_total");
                billing_charges.less_adv_claimed_amt = number(billing_charges.less_adv_claimed_amt, "less_adv_claimed_amt");
                billing_charges.less_ret1_claimed_amt = number(billing_charges.less_ret1_claimed_amt, "less_ret1_claimed_amt");
                billing_charges.less_ret2_claimed_amt = number(billing_charges.less_ret2_claimed_amt, "less_ret2_claimed_amt");
                billing_charges.less_ret3_claimed_amt = number(billing_charges.less_ret3_claimed_amt, "less_ret3_claimed_amt");
                // The promo_discount_total column fills the field item_PromoDiscount_total.
                billing_charges.item_PromoDiscount_total = number(billing_charges.item_PromoDiscount_total, "promo_discount_total");
            }
        }

        /// <summary>
        /// The project, work order, site and activity of each line (tr_document_extin_detail).
        /// </summary>
        internal static void DisplayDocumentDetailExtin(APIExtendedData apiData, string vid, List<AbItemDetail> item_detail)
        {
            // With no lines there is nothing to match, so the query is not run.
            if (item_detail == null || item_detail.Count == 0) return;
            string error;
            DataSet ds = GetMiscParam(apiData, "select e.id, e.project_id, p.name as project_name, e.work_order_id, w.vno as work_order_name, e.site_id, s.name as site_name, e.project_activity_id, a.name as project_activity_name "
                + " from tr_document_extin_detail e left outer join mst_work_project p on p.id = e.project_id left outer join tr_order w on w.id = e.work_order_id "
                + " left outer join mst_work_site s on s.id = e.site_id left outer join mst_item a on a.id = e.project_activity_id where e.company_id = @1 and e.vid = @2",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbItemDetail line in item_detail)
            {
                // Rows here are keyed by the line id itself in their id column, and only the first
                // match is used.
                DataRow dr = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(line.id));
                // A line with no row keeps its project, work order, site and activity as they
                // were.
                if (dr == null) continue;
                line.project = IDValueFrom(dr, "project_id", "project_name");
                line.work_order = IDValueFrom(dr, "work_order_id", "work_order_name");
                line.site = IDValueFrom(dr, "site_id", "site_name");
                line.project_activity = IDValueFrom(dr, "project_activity_id", "project_activity_name");
            }
        }

        #endregion

        #region Displays

        internal static ABServiceRetObject Display_Invoice(string id, AbMenuMaster vtype)
        {
            // What SaveUpdate_Invoice saved as a delivery or a material adjustment is shown as one.
            switch (FABUtilityService.GetTableName(vtype))
            {
                case "tr_delivery": return Display_Delivery(id, vtype);
                case "tr_material_adjustment": return Display_MaterialAdjustment(id, vtype);
            }
            return DisplayDocument<AbIInvoice>(id, vtype, GetQuerySubType.Display_Invoice);
        }
        internal static ABServiceRetObject Display_Delivery(string id, AbMenuMaster vtype) { return DisplayDocument<AbIDelivery>(id, vtype, GetQuerySubType.Display_Delivery); }
        internal static ABServiceRetObject Display_Order(string id, AbMenuMaster vtype) { return DisplayDocument<AbOrder>(id, vtype, GetQuerySubType.Display_Order); }
        internal static ABServiceRetObject Display_Estimate(string id, AbMenuMaster vtype) { return DisplayDocument<AbEstimate>(id, vtype, GetQuerySubType.Display_Estimate); }
        internal static ABServiceRetObject Display_Requisition(string id, AbMenuMaster vtype) { return DisplayDocument<AbIRequisition>(id, vtype, GetQuerySubType.Display_Requisition); }
        internal static ABServiceRetObject Display_InterBranch(string id, AbMenuMaster vtype) { return DisplayDocument<AbIInterBranch>(id, vtype, GetQuerySubType.Display_InterBranch); }
        internal static ABServiceRetObject Display_Jobwork(string id, AbMenuMaster vtype) { return DisplayDocument<AbIJobwork>(id, vtype, GetQuerySubType.Display_Jobwork); }
        internal static ABServiceRetObject Display_MaterialAdjustment(string id, AbMenuMaster vtype) { return DisplayDocument<AbIMaterialAdjustment>(id, vtype, GetQuerySubType.Display_MaterialAdjustment); }
        internal static ABServiceRetObject Display_MaterialSite(string id, AbMenuMaster vtype) { return DisplayDocument<AbIMaterialSite>(id, vtype, GetQuerySubType.Display_MaterialSite); }
        internal static ABServiceRetObject Display_ProjectMaterialBOQ(string id, AbMenuMaster vtype) { return DisplayDocument<AbIProjectMaterialBOQ>(id, vtype, GetQuerySubType.Display_ProjectMaterialBOQ); }
        internal static ABServiceRetObject Display_ProductionFloorMaterial(string id, AbMenuMaster vtype) { return DisplayDocument<AbIProductionFloorMaterial>(id, vtype, GetQuerySubType.Display_ProductionFloorMaterial); }
        internal static ABServiceRetObject Display_BOMBasedProduction(string id, AbMenuMaster vtype) { return DisplayDocument<ABIBomProduction>(id, vtype, GetQuerySubType.Display_BOMBasedProduction); }
        /// <summary>
        /// The bill of materials always uses this fixed menu type for its permission check,
        /// whatever the caller holds.
        /// </summary>
        internal static ABServiceRetObject Display_BillOfMaterial(string id) { return DisplayDocument<AbIBillOfMaterial>(id, AbMenuMaster.FormName_Display_Bill_Of_Materials, GetQuerySubType.Display_BillOfMaterial); }
        internal static ABServiceRetObject Display_InventoryToAsset(string id, AbMenuMaster vtype) { return DisplayDocument<AbIInventoryToAsset>(id, vtype, GetQuerySubType.Display_InvnetoryToAsset); }
        internal static ABServiceRetObject Display_AssetToInventory(string id, AbMenuMaster vtype) { return DisplayDocument<AbIAssetToInventory>(id, vtype, GetQuerySubType.Display_AssetToInventory); }
        internal static ABServiceRetObject Display_AssetTransfer(string id, AbMenuMaster vtype) { return DisplayDocument<AbIAssetTransfer>(id, vtype, GetQuerySubType.Display_AssetTransfer); }
        internal static ABServiceRetObject Display_JournalVoucher(string id, AbMenuMaster vtype) { return DisplayDocument<AbIJournalVoucher>(id, vtype, GetQuerySubType.Display_JournalVoucher); }
        internal static ABServiceRetObject Display_ExpenseJournalVoucher(string id, AbMenuMaster vtype) { return DisplayDocument<AbIExpenseJournalVoucher>(id, vtype, GetQuerySubType.Display_ExpenseJournalVoucher); }
        internal static ABServiceRetObject Display_TransferJournalVoucher(string id, AbMenuMaster vtype) { return DisplayDocument<AbITransferJournalVoucher>(id, vtype, GetQuerySubType.Display_TransferJournalVoucher); }
        internal static ABServiceRetObject Display_ReceiptPaymentVoucher(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPaymentVoucher>(id, vtype, GetQuerySubType.Display_PaymentVoucher); }
        internal static ABServiceRetObject Display_PartyPayment(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPartyPayment>(id, vtype, GetQuerySubType.Display_PartyPayment); }
        internal static ABServiceRetObject Display_InterBranchFundTransfer(string id, AbMenuMaster vtype) { return DisplayDocument<AbInterBranchFundTransfer>(id, vtype, GetQuerySubType.Display_InterBranchFundTransfer); }
        internal static ABServiceRetObject Display_GSTITCReverse(string id, AbMenuMaster vtype) { return DisplayDocument<AbIGSTITCReverseVoucher>(id, vtype, GetQuerySubType.Display_GSTITCReverse); }
        internal static ABServiceRetObject Display_GSTAdjustmentVoucher(string id, AbMenuMaster vtype) { return DisplayDocument<AbIGSTAdjustmentVoucher>(id, vtype, GetQuerySubType.Display_GSTAdjustmentVoucher); }
        internal static ABServiceRetObject Display_PDC(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPDC>(id, vtype, GetQuerySubType.Display_PDC); }
        internal static ABServiceRetObject Display_MYMAdjustmentEntry(string id, AbMenuMaster vtype) { return DisplayDocument<AbIMYMAdjustmentEntry>(id, vtype, GetQuerySubType.Display_MYMAdjustmentEntry); }
        /// <summary>
        /// This entry point takes vtype before id, unlike the others.
        /// </summary>
        internal static ABServiceRetObject Display_SPJournal(AbMenuMaster vtype, string id) { return DisplayDocument<AbISalesPurchaseJournal>(id, vtype, GetQuerySubType.Display_SPJournal); }
        internal static ABServiceRetObject Display_MarketPlacePayment(string id, AbMenuMaster vtype) { return DisplayDocument<AbIMarketPlacePayment>(id, vtype, GetQuerySubType.Display_MarketPlacePayment); }
        internal static ABServiceRetObject Display_POSInvoice(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSInvoice>(id, vtype, GetQuerySubType.Display_POSInvoice); }
        internal static ABServiceRetObject Display_POSOrder(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSOrder>(id, vtype, GetQuerySubType.Display_POSOrder); }
        internal static ABServiceRetObject Display_POSPaymentReceipt(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSPayment>(id, vtype, GetQuerySubType.Display_POSPaymentReceipt); }
        internal static ABServiceRetObject Display_POSTenderSettlement(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSTenderSettlement>(id, vtype, GetQuerySubType.Display_TenderSettlement); }
        internal static ABServiceRetObject Display_POSAlterationOrder(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSAlterationOrder>(id, vtype, GetQuerySubType.Display_POSAlterationOrder); }
        internal static ABServiceRetObject Display_POSAlterationDelivery(string id, AbMenuMaster vtype) { return DisplayDocument<AbIPOSAlterationDelivery>(id, vtype, GetQuerySubType.Display_POSAlterationDelivery); }
        /// <summary>
        /// Stock taking always uses this fixed menu type for its permission check.
        /// </summary>
        internal static ABServiceRetObject Display_PhysicalStockTacking(string master_id) { return DisplayDocument<AbPhysicalStockTaking>(master_id, AbMenuMaster.venture_quick_inventory, GetQuerySubType.DisplayPhysicalStockTaking); }

        internal static ABServiceRetObject Display_ChequeReturn(APIExtendedData apiData, string id)
        {
            // The null check is done here because the context overload has none. There is no
            // exception handling on this path, so exceptions reach the caller.
            if (id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            return DisplayDocument<AbChequeReturnInfo>(apiData, id, AbMenuMaster.INT_CHEQUE_RETURN, GetQuerySubType.DisplayChequeReturn);
        }

        #endregion
    }
}
