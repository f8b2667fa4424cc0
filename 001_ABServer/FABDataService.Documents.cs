/*
 * Saves the non-invoice documents (orders, estimates, requisitions, job work, branch transfers,
 * production, POS documents and marketplace settlements) through one shared routine,
 * SaveRecordDocument, which reads each document by reflection instead of through its type. Each
 * public SaveUpdate_ method runs its own few checks, picks the header and detail tables, and
 * chooses which postings the document makes. Some also pass an extra step that queues more
 * statements. SaveRecordDocument runs the line checks and the common voucher checks, then collects
 * every delete, insert, linkage, stock and finance statement into one local lstSetData list. It
 * hands that list to SaveTransactionList last, so any failed check returns early and the queued
 * statements are dropped with the list.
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
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// The other documents (orders, estimates, requisitions, job work, branch transfers,
    /// production and project documents, POS documents, marketplace settlements): their rows are
    /// kept field by field in their tables (a field is the column of its name, as the record
    /// mapping writes it; the logistic, billing and TDS figures of the header are columns of the
    /// header row), with the same line checks and line details as an invoice, and the stock and
    /// financial postings the kind of document makes.
    /// </summary>
    internal static partial class FABDataService
    {
        /// <summary>
        /// Bit flags combined with | and tested with &amp;: Stock gates the serial, batch and
        /// barcode checks and the stock posting (together with IsStockUpdate for the voucher type),
        /// and Finance gates SaveFinancialPosting; None queues neither.
        /// </summary>
        [Flags]
        private enum DocumentPostings
        {
            None = 0,
            Stock = 1,
            Finance = 2,
        }

        /// <summary>
        /// The lines of a document, one row per line (ids, vid, sr_no, vtype, branch, the line's
        /// fields and its five attributes as attribute1_id..attribute5_id); an edit replaces them.
        /// </summary>
        private static void QueueItemLines(APIExtendedData apiData, string detail_table, string vid, AbMenuMaster VType, string location_id, double conv, List<AbItemDetail> lines, List<SetDataInfo> lstSetData)
        {
            // Every existing line of the voucher is deleted before the inserts, so an edit never
            // leaves stale lines behind and a new voucher deletes nothing.
            lstSetData.Add(MiscSet(DatabaseType.Online, "delete from " + detail_table + " where company_id = @1 and vid = @2",
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            // sr_no counts from 1 in list order, so the saved order of the lines follows the list
            // passed in.
            int sr_no = 0;
            foreach (AbItemDetail line in lines)
            {
                sr_no++;
                Dictionary<string, QueryParamML> columns = new Dictionary<string, QueryParamML>();
                // The line's own fields are mapped first with no prefix; the explicit assignments
                // below come after, so they win over any same-named column the mapping produced.
                RecordToColumns(line, "", columns);
                // Reads attribute_list[0..4], so the list must hold at least five entries;
                // SaveRecordDocument pads it to five before these lines are queued.
                for (int i = 0; i < 5; i++)
                {
                    columns["attribute" + (i + 1) + "_id"] = new QueryParamML(ParamTypeML.Guid, line.attribute_list[i].id);
                }
                // A line with no grand pack unit stores an empty id.
                columns["gpack_unit_id"] = new QueryParamML(ParamTypeML.Guid, line.grand_pack_unit == null ? "" : line.grand_pack_unit.id);
                columns["gpack_qty"] = new QueryParamML(ParamTypeML.Decimal, line.grand_pack_qty);
                // Money fields are converted with the document's conversion rate, which
                // SaveRecordDocument sets to 1 when none is sent; quantities and the markup
                // percentage are stored as they are.
                columns["rate"] = new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(line.rate, conv));
                columns["amount"] = new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(line.amount, conv));
                columns["effective_rate"] = new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(line.effective_rate, conv));
                columns["mark_up"] = new QueryParamML(ParamTypeML.Decimal, line.markup_percentage);
                columns["id"] = new QueryParamML(ParamTypeML.Guid, line.id);
                columns["vid"] = new QueryParamML(ParamTypeML.Guid, vid);
                columns["sr_no"] = new QueryParamML(ParamTypeML.Int, sr_no);
                columns["vtype"] = new QueryParamML(ParamTypeML.Int, VType.GetHashCode());
                columns["branch_id"] = new QueryParamML(ParamTypeML.Guid, location_id);
                columns["updated_at"] = new QueryParamML(ParamTypeML.DateTime, DateTime.Now);
                columns["enterprise_id"] = new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id);
                columns["company_id"] = new QueryParamML(ParamTypeML.Guid, apiData.company_id);
                // Only names the table really has are kept, so a record field with no matching
                // column is dropped without error. The placeholders are numbered by position, e.g.
                // names [id, vid, sr_no] give "(id, vid, sr_no) values (@1, @2, @3)".
                List<string> names = columns.Keys.Where(c => HasColumn(apiData, detail_table, c)).ToList();
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into " + detail_table + " (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ")",
                    names.Select(c => columns[c]).ToArray()));
            }
        }

        /// <summary>
        /// Queues one linkage row tying a line to the parent document line it was made from.
        /// </summary>
        private static void QueueLinkage(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, string vdate, AbItemDetail row, List<SetDataInfo> lstSetData)
        {
            // No row is written when the line has no parent, when the parent's vid is empty, when
            // its vtype is 0, or when the parent is the same kind of voucher as this one.
            if (row.parent == null || ABConvert.ToGuid(row.parent.vid) == Guid.Empty || row.parent.vtype == 0 || row.parent.vtype == VType.GetHashCode()) return;
            // A parent date that parses to the database minimum date is replaced by this voucher's
            // date, both in the row and on the line itself.
            if (ABConvert.ToDateTimeFromString(row.parent.date) == ABConvert.DBMinimumDate) row.parent.date = vdate;
            // Each link gets a fresh id and is saved with LinkType.Full and the line's whole qty;
            // the stage option passed to ValidateParentAdditional (None) matches this.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtLinkage, new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.String, vno),
                new QueryParamML(ParamTypeML.Date, vdate),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, row.id),
                new QueryParamML(ParamTypeML.Decimal, row.qty),
                new QueryParamML(ParamTypeML.Guid, row.parent.vid),
                new QueryParamML(ParamTypeML.String, row.parent.vno),
                new QueryParamML(ParamTypeML.Date, row.parent.date),
                new QueryParamML(ParamTypeML.Int, row.parent.vtype),
                new QueryParamML(ParamTypeML.Guid, row.parent.detail_id),
                new QueryParamML(ParamTypeML.String, row.parent.ref_no),
                new QueryParamML(ParamTypeML.Date, row.parent.ref_date),
                new QueryParamML(ParamTypeML.Int, (int)LinkType.Full),
                new QueryParamML(ParamTypeML.MD5ID, row.parent.bom_detail_id),
                new QueryParamML(ParamTypeML.Int, 0) }));
        }

        /// <summary>
        /// Saves a document kept field by field: the line checks, the common voucher checks, the
        /// header and lines, links to parent documents, the line details, the postings its kind
        /// makes, what the caller adds (extra), then commits.
        /// </summary>
        private static ABServiceRetObject SaveRecordDocument(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, object doc, string header_table, string detail_table,
            DocumentPostings postings, Func<string, AbApprovalStatus, List<SetDataInfo>, ABServiceRetObject> extra = null)
        {
            // A null document is rejected before any reflection is attempted.
            if (doc == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : " + VType);
            }
            Type t = doc.GetType();
            // An id that is not a valid GUID makes this a new document whatever the caller passed:
            // a fresh GUID is made and written back into a string id field, so the caller's object
            // carries the saved id.
            string id = DocumentText(doc, "id");
            if (!AbValidateData.IsValidGUID(id))
            {
                id = Guid.NewGuid().ToString();
                is_new_mode = true;
                FieldInfo fId = t.GetField("id");
                if (fId != null && fId.FieldType == typeof(string)) fId.SetValue(doc, id);
            }
            // When the document has no location object, a new, detached one is used; it is written
            // back into the document after validation.
            AbIIDValue location = DocumentField(doc, "location") as AbIIDValue ?? new AbIIDValue();
            string location_id = location.id ?? "";
            // Where none is sent the document stands at the company's default location (as DataValidationTransaction fills it): the line checks look there.
            if (!AbValidateData.IsValidGUID(location_id)) location_id = ServerStatic.GetCompanyGeneralSetup(apiData).company_default_location_id;
            AbIVoucherNumbering number = DocumentField(doc, "voucher_number") as AbIVoucherNumbering ?? new AbIVoucherNumbering();
            string currency_code = DocumentText(doc, "currency_code");
            string vdate = DocumentText(doc, "vdate");
            string party_id = DocumentText(doc, "party");
            // A missing or zero conversion rate becomes 1. Without this the base-currency
            // conversion and the header's conv_rate would be built from zero.
            double conv = ABConvert.ToDouble(DocumentField(doc, "conversion_rate"));
            if (conv == 0) conv = 1;
            // The UDF and ledger-attribute lists are padded to five entries, because the header
            // loops below index positions 0..4 of each.
            foreach (string name in new[] { "udf_list" })
            {
                List<string> list = DocumentField(doc, name) as List<string>;
                if (list != null) PadToFive(list, () => "");
            }
            List<AbIIDValue> ledger_attributes = DocumentField(doc, "ledger_attribute_list") as List<AbIIDValue>;
            if (ledger_attributes != null) PadToFive(ledger_attributes, () => new AbIIDValue());
            // Stock work runs only when the caller asked for Stock and the voucher type updates
            // stock.
            bool stock = (postings & DocumentPostings.Stock) != 0 && IsStockUpdate(apiData, VType);

            ABServiceRetObject ret;
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Lines are handled only for a document whose public item_detail field holds a
            // List<AbItemDetail>; other documents go to the generic detail rows further down.
            FieldInfo fLines = t.GetField("item_detail");
            List<AbItemDetail> lines = fLines == null ? null : fLines.GetValue(doc) as List<AbItemDetail>;
            if (lines != null)
            {
                // Null entries are dropped first so none of the calls below meets a null line.
                lines.RemoveAll(l => l == null);
                SetItemPropertyOnSave(apiData, VType, lines, vdate, null);
                // The bundle step may return a different list (and may queue statements), so the
                // result is written back into the document for every later reflective read.
                lines = ChangeItemDetailForBundleCase(apiData, id, VType, lines, lstSetData);
                fLines.SetValue(doc, lines);
                foreach (AbItemDetail line in lines)
                {
                    line.SetDefaultValuesAndCleanData();
                    if (line.attribute_list == null) line.attribute_list = new List<AbIIDValue>();
                    PadToFive(line.attribute_list, () => new AbIIDValue());
                    // A missing effective rate is derived from amount and qty, e.g. amount 250 and
                    // qty 4 give 62.5; a zero-qty line keeps 0 to avoid dividing by zero.
                    if (line.effective_rate == 0 && line.qty != 0) line.effective_rate = Math.Round(line.amount / line.qty, 6);
                }
                // Tax is recalculated only when at least one line carries a valid tax id; an empty
                // place of supply is passed as "".
                if (lines.Any(l => l.tax != null && AbValidateData.IsValidGUID(l.tax.id)))
                {
                    AbILogistic logistic = DocumentField(doc, "logistic") as AbILogistic;
                    // A POS bill's customer is its pos_party, whose state IsIGSTCase reads.
                    string tax_party = DocumentText(doc, "pos_party");
                    ret = UpdateTaxInfo(apiData, VType, location_id, tax_party == "" ? party_id : tax_party, logistic == null || logistic.place_of_supply == null ? "" : logistic.place_of_supply.id,
                        ABConvert.ToInt32(DocumentField(doc, "gst_type")), vdate, lines, false, DocumentText(doc, "party_gst_no"), AbPOSDeliveryType.DineIn);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
                // Taken against the links of the same stage: QueueLinkage saves them with none.
                ret = ValidateParentAdditional(apiData, VType, id, lines, ABPaymentStageOption.None);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                ret = ValidateProcessQty(apiData, VType, id, lines, is_new_mode);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                if (stock)
                {
                    // The serial and batch balances are checked only for stock-moving vouchers,
                    // against the document's location and warehouse as they stand before
                    // DataValidationTransaction.
                    ret = CheckDuplicateSerialNoInCurrentVoucher(apiData, lines);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    ret = CheckSerialBasedBalance(apiData, VType, id, location_id, DocumentText(doc, "warehouse"), party_id, vdate, lines);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                    ret = CheckBatchBalance(apiData, VType, id, location_id, DocumentText(doc, "warehouse"), vdate, lines);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
            }
            AbIDocumentBillingCharges charges = DocumentField(doc, "document_billing_charges") as AbIDocumentBillingCharges;
            // The amount is the billing charges' bill_amount when non-zero; otherwise it is a
            // boxed double amount field (any other type is ignored); otherwise it is the sum of
            // the line amounts. E.g. no charges, no amount field and lines of 100 and 50 give 150;
            // with no lines it is 0.
            double amount = charges != null && charges.bill_amount != 0 ? charges.bill_amount
                : DocumentField(doc, "amount") is double ? (double)DocumentField(doc, "amount") : (lines == null ? 0 : lines.Sum(l => l.amount));

            AbApprovalStatus approval_status = AbApprovalStatus.NONE;
            AbITransactionCommonPorperies common = DocumentField(doc, "common_property") as AbITransactionCommonPorperies ?? new AbITransactionCommonPorperies();
            // The ref arguments (new mode, location, currency, approval status, numbering) may
            // come back changed, and the values from this call are the ones used for every row
            // queued after it.
            ret = DataValidationTransaction(apiData, VType, ref is_new_mode, doc, vdate, id, amount, ref location_id, DocumentText(doc, "counter"), DocumentText(doc, "category"), party_id,
                DocumentText(doc, "pos_party"), DocumentText(doc, "cash_bank"), ref currency_code, DocumentText(doc, "remark"), common, ref approval_status, ref number,
                DocumentField(doc, "attachments") as List<AbAttachment>, lstSetData, false, DocumentText(doc, "salesman"), "");
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The validated location id is copied into the location object and, through the checks
            // below, back into the document, so later postings that read the document see the
            // filled-in location, number and currency.
            location.id = location_id;
            // A document sent without a location stands at the one filled in: its stock and ledger postings read it from the document.
            FieldInfo f = t.GetField("location");
            // The location is written back only when the document's own one has no valid id; a
            // document that already names a location keeps its own object.
            if (f != null && f.FieldType == typeof(AbIIDValue) && !AbValidateData.IsValidGUID(DocumentText(doc, "location"))) f.SetValue(doc, location);
            f = t.GetField("voucher_number");
            if (f != null) f.SetValue(doc, number);
            f = t.GetField("currency_code");
            if (f != null && f.FieldType == typeof(string)) f.SetValue(doc, currency_code);

            // Header columns start from these fixed values; the voucher numbering, logistic and
            // billing-charge records are then mapped into the same dictionary in that order.
            Dictionary<string, QueryParamML> head = new Dictionary<string, QueryParamML> {
                { "vtype", new QueryParamML(ParamTypeML.Int, VType.GetHashCode()) },
                { "branch_id", new QueryParamML(ParamTypeML.Guid, location_id) },
                { "approval_status", new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()) },
                { "currency_code", new QueryParamML(ParamTypeML.String, currency_code) },
                { "conv_rate", new QueryParamML(ParamTypeML.Decimal, conv) },
                { "amount", new QueryParamML(ParamTypeML.Decimal, amount) },
                { "user_id", new QueryParamML(ParamTypeML.Guid, apiData.user_id) } };
            RecordToColumns(number, "", head);
            foreach (string nested in new[] { "logistic", "document_billing_charges" })
            {
                object value = DocumentField(doc, nested);
                if (value != null) RecordToColumns(value, "", head);
            }
            AbITDSInfo tds = DocumentField(doc, "tds_info") as AbITDSInfo;
            if (tds != null)
            {
                // TDS fields are stored with a tds_ prefix, and the TDS ledger goes to tds_gl_id,
                // or an empty id when there is no ledger.
                RecordToColumns(tds, "tds_", head);
                head["tds_gl_id"] = new QueryParamML(ParamTypeML.Guid, tds.ledger == null ? "" : tds.ledger.id);
            }
            List<string> udf = DocumentField(doc, "udf_list") as List<string>;
            // After padding, the five UDFs map to udf1..udf5 and the five ledger attributes map to
            // ledger_attribute1_id..ledger_attribute5_id.
            for (int i = 0; udf != null && i < 5; i++) head["udf" + (i + 1)] = new QueryParamML(ParamTypeML.String, udf[i], 50);
            for (int i = 0; ledger_attributes != null && i < 5; i++) head["ledger_attribute" + (i + 1) + "_id"] = new QueryParamML(ParamTypeML.Guid, ledger_attributes[i].id);
            // The raw bill_amount is also stored as cur_bill_amount, even when it is zero and the
            // header amount came from elsewhere.
            if (charges != null) head["cur_bill_amount"] = new QueryParamML(ParamTypeML.Decimal, charges.bill_amount);
            QueueRecordRow(apiData, header_table, doc, id, head, lstSetData);

            // Item lines need both a line list and a detail table. Without a detail table (the
            // alteration and payment documents) the lines are not stored at all.
            if (lines != null && !string.IsNullOrWhiteSpace(detail_table))
            {
                QueueItemLines(apiData, detail_table, id, VType, location_id, conv, lines, lstSetData);
                foreach (AbItemDetail line in lines)
                {
                    // Linkage rows are queued per line after the lines themselves, using the
                    // number that DataValidationTransaction returned.
                    QueueLinkage(apiData, VType, id, number.vno, vdate, line, lstSetData);
                    if (stock)
                    {
                        // The batch detail uses the line's warehouse when it is set, else the
                        // document's warehouse; IsIssue decides per line whether it is an issue or
                        // a receipt.
                        SaveBatchDetail(apiData, VType, id, line.id, line.item.id, line.sub_item == null ? "" : line.sub_item.id, number.vno, vdate, location_id,
                            ABConvert.ToGuid(line.warehouse.id) != Guid.Empty ? line.warehouse.id : DocumentText(doc, "warehouse"), line.batch_detail,
                            IsIssue(VType, line) ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt, line.free_qty, line.parent, approval_status, line.rate, line.effective_rate,
                            ABPaymentStageOption.NoPayment, lstSetData);
                    }
                }
                SaveUpdate_DocumentDetailExtin(apiData, VType, id, number.vno, vdate, lines, lstSetData);
                SaveDocumentBatchDetail(apiData, VType, id, vdate, is_new_mode, lines, lstSetData);
                SaveDocumentMultiDetail(apiData, VType, id, is_new_mode, lines, lstSetData);
                SaveDocumentDimensionDetail(apiData, VType, id, is_new_mode, lines, lstSetData);
                if (stock)
                {
                    // The barcode balance is checked after SaveBarcode has queued this voucher's
                    // barcodes, and a shortfall still aborts the whole save.
                    SaveBarcode(apiData, VType, id, vdate, location_id, ABPaymentStageOption.NoPayment, lines, is_new_mode, lstSetData);
                    ret = CheckBarcodeBalance(apiData, VType, id, vdate, lines);
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }
            }
            else if (!string.IsNullOrWhiteSpace(detail_table))
            {
                // A document without item lines but with a detail table saves whatever line list
                // DocumentLineField finds, adding vtype and vdate to each row.
                FieldInfo fDetail = DocumentLineField(t);
                if (fDetail != null) QueueDetailRows(apiData, detail_table, id, fDetail.GetValue(doc) as IList,
                    new Dictionary<string, QueryParamML> { { "vtype", new QueryParamML(ParamTypeML.Int, VType.GetHashCode()) }, { "vdate", new QueryParamML(ParamTypeML.Date, vdate) } }, lstSetData);
            }
            // The document extension is saved only when the document has a logistic block, passing
            // its extin, charges, common properties and ledger attributes.
            if (DocumentField(doc, "logistic") != null)
            {
                SaveUpdate_DocumentExtin(apiData, VType, id, number.vno, vdate, DocumentField(doc, "document_extin") as AbIDocumentExtin, DocumentField(doc, "logistic") as AbILogistic,
                    charges, common, ledger_attributes, lstSetData);
            }

            if (stock)
            {
                // The stock posting is queued after all the rows, so it reads the document with
                // its filled-in location, number and lines.
                ret = SaveStockPosting(apiData, VType, id, is_new_mode, doc, approval_status, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
            }
            if (extra != null)
            {
                // The caller's extra step gets the final id and approval status, and appends to
                // the same list; its failure aborts the save like any check.
                ret = extra(id, approval_status, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
            }
            string message = "";
            if ((postings & DocumentPostings.Finance) != 0)
            {
                // The finance posting runs after the extra step, and its message is kept so it can
                // be appended to the final result.
                ret = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode, id, doc, approval_status, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                message = ret.Message;
            }
            // SaveTransactionList gets the whole queued list. On success its message is extended
            // with the finance message, and the document id is returned in IDValue.
            ret = SaveTransactionList(apiData, VType, is_new_mode, id, approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            ret.Message += message;
            ret.IDValue = id;
            return ret;
        }

        #region Orders, estimates, requisitions

        /// <summary>A sales or purchase order (tr_order); no stock or ledger moves.</summary>
        internal static ABServiceRetObject SaveUpdate_Order(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbOrder info)
        {
            // Orders make no stock or ledger postings, so only the checks, rows, links and line
            // details are saved.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_order", "tr_order_detail", DocumentPostings.None);
        }

        /// <summary>An estimate or quotation (tr_estimate).</summary>
        internal static ABServiceRetObject SaveUpdate_Estimate(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbEstimate estimate)
        {
            return SaveRecordDocument(apiData, VType, is_new_mode, estimate, "tr_estimate", "tr_estimate_detail", DocumentPostings.None);
        }

        /// <summary>A purchase requisition (tr_requisition): items wanted, by whom.</summary>
        internal static ABServiceRetObject SaveUpdate_Requisition(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIRequisition info)
        {
            // A requisition with no lines is refused here; a null requisition goes on to
            // SaveRecordDocument, which returns InvalidInput.
            if (info != null && (info.item_detail == null || info.item_detail.Count == 0))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item detail cannot be left blank");
            }
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_requisition", "tr_requisition_detail", DocumentPostings.None);
        }

        /// <summary>
        /// A POS order (kept with the orders): with an advance taken, the advance is posted.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_POSOrder(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPOSOrder order)
        {
            // Only an order with a non-zero advance gets a financial posting; a null order passes
            // None and is rejected inside.
            return SaveRecordDocument(apiData, VType, is_new_mode, order, "tr_order", "tr_order_detail", order != null && order.advance != 0 ? DocumentPostings.Finance : DocumentPostings.None);
        }

        #endregion

        #region Stock moving documents

        /// <summary>
        /// Job work: material sent to or received from a job worker for a process (tr_jobwork); the
        /// stock moves to or from the job worker's warehouse.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Jobwork(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIJobwork info)
        {
            // Job work must name a job worker with a valid id before anything else is checked.
            if (info != null && (info.party == null || !AbValidateData.IsValidGUID(info.party.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Job worker cannot be left blank");
            }
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_jobwork", "tr_jobwork_detail", DocumentPostings.Stock | DocumentPostings.Finance);
        }

        /// <summary>
        /// Goods sent from one branch to another (tr_interbranch): an issue takes them out of this
        /// branch's warehouse, the receipt pulled from it brings them into the other's, and each
        /// posts the other branch's party.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_InterBranch(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIInterBranch ib)
        {
            // The receiving branch must be a valid id and differ from the sending location; e.g.
            // both equal to the same GUID is rejected. A missing sending location compares as an
            // empty id.
            if (ib != null && (ib.to_location == null || !AbValidateData.IsValidGUID(ib.to_location.id) || ABConvert.ToGuid(ib.to_location.id) == ABConvert.ToGuid(ib.location == null ? "" : ib.location.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "The receiving branch must be another branch");
            }
            return SaveRecordDocument(apiData, VType, is_new_mode, ib, "tr_interbranch", "tr_interbranch_detail", DocumentPostings.Stock | DocumentPostings.Finance);
        }

        /// <summary>
        /// Material issued to, returned from or consumed on a production floor
        /// (tr_production_floor_material).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ProductionFloorMaterial(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIProductionFloorMaterial info)
        {
            // A production-floor document must name its floor.
            if (info != null && (info.production_floor == null || !AbValidateData.IsValidGUID(info.production_floor.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Production floor cannot be left blank");
            }
            // An empty warehouse falls back to the company default, as in material adjustment.
            if (info != null && (info.warehouse == null || ABConvert.ToGuid(info.warehouse.id) == Guid.Empty))
                info.warehouse = new AbIIDValue(ServerStatic.GetCompanyGeneralSetup(apiData).company_default_warehouse_id, "");
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_production_floor_material", "tr_production_floor_material_detail", DocumentPostings.Stock | DocumentPostings.Finance);
        }

        /// <summary>
        /// Production by bill of materials (tr_bom_production): the raw materials of the lines are
        /// issued from the raw material warehouse and the finished item received, valued at the
        /// materials' cost plus overhead.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_BOMBasedProduction(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABIBomProduction info)
        {
            // Production checks its own fields first, so a null document never reaches the lambda
            // below, which reads info directly.
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : production");
            if (info.finish_item == null || !AbValidateData.IsValidGUID(info.finish_item.id) || info.finish_produced_qty <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Finished item and produced quantity cannot be left blank");
            }
            // The finished cost is the sum of the line amounts plus overhead, rounded to 2 places;
            // e.g. lines of 120.50 and 79.50 with overhead 30 give 230.00. Null lines count as 0.
            info.finish_cost = Math.Round((info.item_detail ?? new List<AbItemDetail>()).Sum(l => l == null ? 0 : l.amount) + info.overhead_amount, 2);
            // The extra step posts the finished item, which is not one of the document's lines, as
            // a separate stock receipt.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_bom_production", "tr_bom_production_detail", DocumentPostings.Stock | DocumentPostings.Finance,
                (vid, approval_status, lst) =>
                {
                    AbItemDetail finished = new AbItemDetail();
                    finished.id = Guid.NewGuid().ToString();
                    finished.item = info.finish_item;
                    finished.qty = info.finish_produced_qty;
                    finished.pack_qty = info.finish_produced_pack_qty;
                    finished.amount = info.finish_cost;
                    // The rate divides the cost by the produced quantity, e.g. 230.00 / 4 = 57.5;
                    // the qty check above rules out a zero divisor.
                    finished.rate = finished.effective_rate = Math.Round(info.finish_cost / info.finish_produced_qty, 6);
                    finished.warehouse = info.finish_warehouse ?? new AbIIDValue();
                    finished.batch_detail = info.finish_batch_detail;
                    finished.multi_details = info.finish_multi_details ?? new List<AbIMultiDetailRow>();
                    finished.ri_tag = AbReceiptIssue.Receipt;
                    finished.attribute_list = new List<AbIIDValue> { info.finish_attribute_1, info.finish_attribute_2, info.finish_attribute_3, info.finish_attribute_4, info.finish_attribute_5 };
                    // The finished item is the first posting, received at the full cost into the
                    // finish warehouse (empty when none is sent).
                    List<AbIStockPosting> postings = new List<AbIStockPosting> { SinglePosting(finished.id, finished.item.id, finished.warehouse.id, AbReceiptIssue.Receipt, finished.qty, finished.amount, "Production") };
                    postings[0].pack_qty = finished.pack_qty;
                    postings[0].multi_detail = finished.multi_details;
                    // The by-product made with it is received too (at no cost: the materials' cost is the finished item's).
                    if (info.byproduct_item != null && AbValidateData.IsValidGUID(info.byproduct_item.id) && info.byproduct_qty > 0)
                        postings.Add(SinglePosting(Guid.NewGuid().ToString(), info.byproduct_item.id, finished.warehouse.id, AbReceiptIssue.Receipt, info.byproduct_qty, 0, "Production"));
                    string error;
                    // The item properties for these postings are looked up first; a null result
                    // stops the save with its error.
                    DataSet dsItem = FABStockPosting.GetItemProperties(apiData, postings, info.vdate, out error);
                    if (dsItem == null) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, error);
                    // info.location is the object SaveRecordDocument wrote back when none was
                    // sent, so it holds the filled-in location here.
                    return FABStockPosting.Save(apiData, VType, info.location.id, finished.warehouse.id, vid, info.voucher_number.vno, info.vdate, "", 1, approval_status, dsItem, postings, lst,
                        "", "", null, null, ABPaymentStageOption.NoPayment);
                });
        }

        #endregion

        #region POS

        /// <summary>
        /// A POS sale (kept with the invoices): stock issued, the bill posted, the tenders it was
        /// paid by (cash, card, an order's advance, ...; what they leave is owed by the customer),
        /// and the loyalty points the customer's card earns on it and the bill redeems.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_POSInvoice(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPOSInvoice invoice)
        {
            // A null bill is rejected before its warehouse is touched.
            if (invoice == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : invoice");
            // A bill sent without a warehouse stands in its counter's, else the company's default (as an imported bill).
            if (invoice.warehouse == null || !AbValidateData.IsValidGUID(invoice.warehouse.id)) invoice.warehouse = new AbIIDValue(Display_POS_Counter(apiData, invoice.counter == null ? "" : invoice.counter.id).warehouse.id, "");
            if (!AbValidateData.IsValidGUID(invoice.warehouse.id)) invoice.warehouse.id = ServerStatic.GetCompanyGeneralSetup(apiData).company_default_warehouse_id;
            return SaveRecordDocument(apiData, VType, is_new_mode, invoice, "tr_invoice", "tr_invoice_detail", DocumentPostings.Stock | DocumentPostings.Finance,
                (vid, approval_status, lst) =>
                {
                    string error;
                    // The one-row derived table makes the query return a row even when the
                    // customer or its card is missing, with null card columns.
                    DataSet card = GetMiscParam(apiData, "select c.loyalty_card_type_id, l.per_amount, l.no_of_point, l.calculate_on, l.minimum_redeem_points from (select 1 as one) z " +
                        " left outer join mst_pos_customer c on c.id = @1 left outer join mst_loyalty_card l on l.id = c.loyalty_card_type_id", DatabaseType.Online, out error,
                        new QueryParamML(ParamTypeML.Guid, invoice.pos_party == null ? "" : invoice.pos_party.id));
                    // SaveLoyaltyPoints runs twice, with earn_redeem 0 and then 1, against the one
                    // card row.
                    if (!ABConvert.IsEmptyDataSet(card)) for (int earn_redeem = 0; earn_redeem < 2; earn_redeem++) SaveLoyaltyPoints(apiData, VType, invoice, earn_redeem, card.Tables[0].Rows[0], lst);
                    // The tender detail result becomes the extra step's result, so a tender
                    // failure aborts the save before the finance posting.
                    return SaveTenderDetail(apiData, vid, invoice.pos_party == null ? "" : invoice.pos_party.id, is_new_mode, VType, invoice.tender_detail, lst);
                });
        }

        /// <summary>An alteration taken in at the counter (tr_pos_alteration_order).</summary>
        internal static ABServiceRetObject SaveUpdate_POSAlterationOrder(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPOSAlterationOrder order)
        {
            // The quantity must be positive; with no detail table no item lines are stored.
            if (order != null && order.qty <= 0) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Qty must be more than zero");
            return SaveRecordDocument(apiData, VType, is_new_mode, order, "tr_pos_alteration_order", null, DocumentPostings.None);
        }

        /// <summary>An altered piece handed back, with its charges (tr_pos_alteration_delivery).</summary>
        internal static ABServiceRetObject SaveUpdate_POSAlterationDelivery(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPOSAlterationDelivery delivery)
        {
            // The financial posting is made only when the delivery has non-zero charges.
            return SaveRecordDocument(apiData, VType, is_new_mode, delivery, "tr_pos_alteration_delivery", null, delivery != null && delivery.charges != 0 ? DocumentPostings.Finance : DocumentPostings.None);
        }

        /// <summary>
        /// Money received from or paid to a POS customer (tr_pos_payment), posted against the cash
        /// or bank ledger.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_POSPaymentReceipt(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIPOSPayment pos_payment)
        {
            // A zero or negative amount is refused before any save.
            if (pos_payment != null && pos_payment.amount <= 0) return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Amount must be more than zero");
            return SaveRecordDocument(apiData, VType, is_new_mode, pos_payment, "tr_pos_payment", null, DocumentPostings.Finance);
        }

        #endregion

        #region Settlements

        /// <summary>
        /// A marketplace's settlement of sales (tr_market_place_payment): the amount received into
        /// the cash or bank ledger and the lines settled, each settling its order's bill (SaveBillOutstanding).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_MarketPlacePayment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIMarketPlacePayment info)
        {
            // A settlement needs a valid cash or bank ledger.
            if (info != null && (info.cash_bank_gl == null || !AbValidateData.IsValidGUID(info.cash_bank_gl.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Cash/Bank ledger cannot be left blank");
            }
            // The bill outstanding is queued in the extra step, after the header and detail rows
            // and before the finance posting.
            return SaveRecordDocument(apiData, VType, is_new_mode, info, "tr_market_place_payment", "tr_market_place_payment_detail", DocumentPostings.Finance,
                (id, approval_status, lstSetData) => SaveBillOutstanding(apiData, VType, id, is_new_mode, info, approval_status, lstSetData, false));
        }

        #endregion
    }
}
