/*
 * Saves material adjustment and project-site material vouchers by building a list of SetDataInfo
 * statements, then handing that same list to shared validation and save helpers that add to it.
 * Each save method first sums line amounts and sets each line's receipt or issue tag from the
 * voucher type. It then fills in a missing warehouse and runs a fixed chain of checks, returning
 * the first result that is not Pass. If the checks pass, it queues a header row, one detail row
 * per line, links to parent vouchers, batch rows and the shared extra-detail, stock and
 * transaction-list saves. SaveUDF normalises date-typed user-defined fields for the header rows.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using MySql.Data.MySqlClient;
using ABGeneral;
using System.Windows.Forms;
using System.Dynamic;
using Integration;
using System.ServiceModel.Activation;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Only a field whose type is DateTime is changed: the text is parsed with
        /// ToDateTimeFromString and written back with ToDateTimeString, so every date UDF reaches
        /// the header row in the one string form that converter produces. Any other field type
        /// returns the value untouched. The caller pairs each udf_list entry with the company
        /// setup's inventory_document_udf entry at the same index.
        /// </summary>
        internal static string SaveUDF(string value, ABCustomFields field)
        {
            // The type check reads the company's field definition, not the incoming value, so a
            // date typed as free text in a non-date field is stored as given.
            if (field.field_type == ABCustomFieldValueType.DateTime)
                return ABGeneral.ABConvert.ToDateTimeString(ABGeneral.ABConvert.ToDateTimeFromString(value, ""));
            else
                return value;
        }

        /// <summary>
        /// Returns the first non-Pass result from any check or save helper. Otherwise it returns
        /// ReturnOK wrapped around the last result. Statements already added to ownsetdatainfo
        /// before an early return stay in that list. is_new_mode is passed by ref to
        /// DataValidationTransaction, and its value after that call decides whether old detail rows
        /// are deleted.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_MaterialAdjustment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIMaterialAdjustment material_adjustment)
        {
            // Only the top-level object is checked here; item_detail, warehouse, location,
            // category, udf_list and ledger_attribute_list are read later without their own null
            // checks.
            if (material_adjustment == null)
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.InvalidInput, "Invalid Input : material_adjustment");

            // mgs supplies the company default warehouse; mis supplies the five inventory document
            // UDF definitions used by SaveUDF for the header row.
            AbICompanyGeneralSetup mgs = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup mis = ServerStatic.GetCompanyInventorySetup(apiData);

            // The total is taken from the lines as received, before ChangeItemDetailForBundleCase
            // may replace the list. For example, lines of 100 and 50 send 150 to
            // DataValidationTransaction.
            double total_amount = 0;
            foreach (AbItemDetail a in material_adjustment.item_detail)
            {
                total_amount += a.amount;
                // Addition vouchers mark every line as a receipt and subtraction vouchers mark
                // every line as an issue. For any other VType, each line keeps the tag it arrived
                // with, which later decides batch direction for a plain MaterialAdjustment.
                if (VType == AbMenuMaster.MaterialAddition_Insert)
                {
                    a.ri_tag = AbReceiptIssue.Receipt;
                }
                else if (VType == AbMenuMaster.MaterialSubtraction_Insert)
                {
                    a.ri_tag = AbReceiptIssue.Issue;
                }
            }

            // A header warehouse that converts to an empty Guid is replaced by the company
            // default, so the header row, UpdateWarehouseInDetail and the batch fallback below all
            // see a real warehouse id.
            if (ABConvert.ToGuid(material_adjustment.warehouse.id) == Guid.Empty)
            {
                material_adjustment.warehouse.id = mgs.company_default_warehouse_id;
            }

            // Every helper from DataValidationTransaction to SaveTransactionList appends to this
            // one list. In this method the list is only built up; the statements are added in call
            // order.
            List<SetDataInfo> ownsetdatainfo = new List<SetDataInfo>();
            // Starts as NotApplicable and may be changed by DataValidationTransaction through ref.
            // The resulting value is written to the header and passed to SaveBatchDetail,
            // SaveStockPosting and SaveTransactionList.
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
            string MD5TAG = "NotApplicable";
            ABServiceRetObject ValidationResult;
            // Location id, MD5TAG, approval status and voucher number are passed by ref, so the
            // header and linkage rows below use whatever values this call leaves in them,
            // including a voucher number it may assign.
            ValidationResult = DataValidationTransaction(apiData, VType, ref is_new_mode, material_adjustment, material_adjustment.vdate,
                material_adjustment.id, total_amount, ref material_adjustment.location.id, "", material_adjustment.category.id, "", "", "", ref MD5TAG,
                material_adjustment.remark, material_adjustment.common_property, ref approval_status, ref material_adjustment.voucher_number, material_adjustment.attachments, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // The returned list replaces item_detail, so every later check, the detail loop and
            // the trailing save helpers work on the bundle-adjusted lines.
            material_adjustment.item_detail = ChangeItemDetailForBundleCase(apiData, material_adjustment.id, VType, material_adjustment.item_detail, ownsetdatainfo);

            // For additions the serial-based balance is checked before the parent and
            // process-quantity checks. The unconditional call further down then checks it again
            // for every voucher type.
            if (VType == AbMenuMaster.MaterialAddition_Insert)
            {
                ValidationResult = CheckSerialBasedBalance(apiData, VType, material_adjustment.id, material_adjustment.location.id, material_adjustment.warehouse.id, material_adjustment.party.id, material_adjustment.vdate, material_adjustment.item_detail);
                if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }
            }

            // NoPayment is passed here and to SaveBarcode, SaveBatchDetail and the other
            // payment-stage parameters, because these vouchers carry no payment stage.
            ValidationResult = ValidateParentAdditional(apiData, VType, material_adjustment.id, material_adjustment.item_detail, ABPaymentStageOption.NoPayment);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }

            // *** ADDITIONAL ValidationResult *** //
            ValidationResult = ValidateProcessQty(apiData, VType, material_adjustment.id, material_adjustment.item_detail, is_new_mode);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // Line properties are set after the parent and process-quantity checks but before the
            // MRP stock, duplicate-serial and balance checks, so those later checks see the
            // updated lines.
            SetItemPropertyOnSave(apiData, VType, material_adjustment.item_detail, material_adjustment.vdate, null);

            ValidationResult = CheckMRPStock(apiData, VType, material_adjustment.location.id, material_adjustment.id, material_adjustment.item_detail);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // Checks duplicate serial numbers only within this voucher's own lines; the balance
            // check after it runs with the voucher's location, warehouse, party and date.
            ValidationResult = CheckDuplicateSerialNoInCurrentVoucher(apiData, material_adjustment.item_detail);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }

            ValidationResult = CheckSerialBasedBalance(apiData, VType, material_adjustment.id, material_adjustment.location.id, material_adjustment.warehouse.id, material_adjustment.party.id, material_adjustment.vdate, material_adjustment.item_detail);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }

            // delete existing detail and set new
            if (is_new_mode == false)
            {
                // In edit mode, the delete of this voucher's existing detail rows is added to the
                // list before the header and new detail rows. This lets the loop below re-add
                // every line with fresh sequence numbers.
                ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtMaterialAdjustmentDetail, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, material_adjustment.id)));
            }

            // Header row: VType and approval_status go in as their enum integer values, and text
            // fields carry length caps (20 for prefix and suffix, 50 for number, UDFs and tally
            // id). udf_list, inventory_document_udf and ledger_attribute_list are read at indexes
            // 0 to 4, so each must hold at least five entries.
            ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMaterialAdjustment, new QueryParamML(ParamTypeML.Guid, material_adjustment.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, material_adjustment.location.id), new QueryParamML(ParamTypeML.Guid, material_adjustment.warehouse.id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()), new QueryParamML(ParamTypeML.Guid, material_adjustment.category.id),
                new QueryParamML(ParamTypeML.String, material_adjustment.voucher_number.prefix, 20), new QueryParamML(ParamTypeML.Int, material_adjustment.voucher_number.num),
                new QueryParamML(ParamTypeML.String, material_adjustment.voucher_number.suffix, 20), new QueryParamML(ParamTypeML.String, material_adjustment.voucher_number.vno, 50),
                new QueryParamML(ParamTypeML.Date, material_adjustment.vdate), new QueryParamML(ParamTypeML.String, material_adjustment.remark),
                new QueryParamML(ParamTypeML.String, SaveUDF(material_adjustment.udf_list[0], mis.inventory_document_udf[0]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(material_adjustment.udf_list[1], mis.inventory_document_udf[1]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(material_adjustment.udf_list[2], mis.inventory_document_udf[2]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(material_adjustment.udf_list[3], mis.inventory_document_udf[3]), 50),
                new QueryParamML(ParamTypeML.String, SaveUDF(material_adjustment.udf_list[4], mis.inventory_document_udf[4]), 50),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()), new QueryParamML(ParamTypeML.Guid, material_adjustment.ledger_attribute_list[0].id), new QueryParamML(ParamTypeML.Guid, material_adjustment.ledger_attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, material_adjustment.ledger_attribute_list[2].id), new QueryParamML(ParamTypeML.Guid, material_adjustment.ledger_attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, material_adjustment.ledger_attribute_list[4].id), new QueryParamML(ParamTypeML.String, material_adjustment.tally_id, 50),
                new QueryParamML(ParamTypeML.Guid, material_adjustment.party.id)
                ));

            // seq numbers the detail rows in list order: the first line gets 1, the second 2, and
            // so on. It is incremented only at the end of each loop pass.
            int seq = 1;
            // Runs before the loop with the resolved header warehouse, so the per-line warehouse
            // id written to the detail row and used for batches is already set when each line is
            // read.
            UpdateWarehouseInDetail(apiData, material_adjustment.warehouse.id, material_adjustment.item_detail);
            // for each
            foreach (AbItemDetail o in material_adjustment.item_detail)
            {
                // Defaults are applied before any field is read for the row, so the parameters and
                // effective_rate below see the cleaned values.
                o.SetDefaultValuesAndCleanData();
                // The effective rate is the line amount per unit. For example, an amount of 250
                // over a qty of 10 gives 25, which is passed on to SaveBatchDetail.
                o.effective_rate = o.amount / o.qty;
                // The print description is capped at 300 characters when isMDBDataModeforService
                // is true and 600 otherwise. The rate is sent in two parameter slots, and the
                // line's receipt or issue tag is stored as its integer value.
                ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMaterialAdjustmentDetail, new QueryParamML(ParamTypeML.Guid, o.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, material_adjustment.id), new QueryParamML(ParamTypeML.Guid, material_adjustment.location.id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()), new QueryParamML(ParamTypeML.Int, seq),
                        new QueryParamML(ParamTypeML.Guid, o.item.id), new QueryParamML(ParamTypeML.Guid, o.sub_item.id),
                        new QueryParamML(ParamTypeML.String, o.print_description, offlineparameters.isMDBDataModeforService() ? 300 : 600),
                        new QueryParamML(ParamTypeML.Guid, o.unit.id),
                        new QueryParamML(ParamTypeML.Decimal, o.qty), new QueryParamML(ParamTypeML.Guid, o.pack_unit.id), new QueryParamML(ParamTypeML.Decimal, o.pack_qty),
                        new QueryParamML(ParamTypeML.Decimal, o.rate), new QueryParamML(ParamTypeML.Decimal, o.mrp), new QueryParamML(ParamTypeML.Decimal, o.amount),
                        new QueryParamML(ParamTypeML.Decimal, o.rate),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[0].id), new QueryParamML(ParamTypeML.Guid, o.attribute_list[1].id),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[2].id), new QueryParamML(ParamTypeML.Guid, o.attribute_list[3].id),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[4].id), new QueryParamML(ParamTypeML.Guid, o.posting_gl.id),
                        new QueryParamML(ParamTypeML.String, o.remark, 250), new QueryParamML(ParamTypeML.Int, o.ri_tag.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, o.item_master_udf1, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf2, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf3, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf4, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf5, 50),
                        new QueryParamML(ParamTypeML.String, o.barcode, 45),
                        new QueryParamML(ParamTypeML.String, o.line_level_barcode, 50),
                        new QueryParamML(ParamTypeML.Decimal, o.sales_rate), new QueryParamML(ParamTypeML.Decimal, o.wholesale_rate),
                        new QueryParamML(ParamTypeML.Guid, o.grand_pack_unit.id), new QueryParamML(ParamTypeML.Decimal, o.grand_pack_qty), new QueryParamML(ParamTypeML.Decimal, o.dealer_rate), new QueryParamML(ParamTypeML.Decimal, o.markup_percentage),
                        new QueryParamML(ParamTypeML.Guid, o.bundle_parent_id), new QueryParamML(ParamTypeML.Guid, o.warehouse.id)));

                // A linkage row is queued only for a line with a parent whose vid is a non-empty
                // Guid and whose vtype is set and differs from this voucher's type. A line whose
                // parent is the same voucher type, or has vtype 0, gets no linkage.
                if (o.parent != null && ABConvert.ToGuid(o.parent.vid) != Guid.Empty)
                {
                    if (o.parent.vtype != 0 && o.parent.vtype != VType.GetHashCode())
                    {

                        // A parent date equal to DBMinimumDate is treated as unset and replaced
                        // with this voucher's date before the linkage row is built.
                        if (ABConvert.ToDateTimeFromString(o.parent.date, "") == ABConvert.DBMinimumDate)
                            o.parent.date = material_adjustment.vdate;

                        // Each linkage row gets a new Guid as its own id and records both sides:
                        // this voucher's id, number, date, type, line id and qty, and the parent's
                        // voucher, detail, reference and BOM detail ids.
                        ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLinkage, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, material_adjustment.id), new QueryParamML(ParamTypeML.String, material_adjustment.voucher_number.vno), new QueryParamML(ParamTypeML.Date, material_adjustment.vdate), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, o.id), new QueryParamML(ParamTypeML.Decimal, o.qty),
                            new QueryParamML(ParamTypeML.Guid, o.parent.vid), new QueryParamML(ParamTypeML.String, o.parent.vno), new QueryParamML(ParamTypeML.Date, o.parent.date), new QueryParamML(ParamTypeML.Int, o.parent.vtype), new QueryParamML(ParamTypeML.Guid, o.parent.detail_id),
                            new QueryParamML(ParamTypeML.String, o.parent.ref_no), new QueryParamML(ParamTypeML.Date, o.parent.ref_date), new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.MD5ID, o.parent.bom_detail_id), new QueryParamML(ParamTypeML.Int, 0)));
                    }
                }
                // Batch rows are queued for each line, using the effective_rate computed just
                // above and the same approval status as the header, in the direction the line's
                // stock takes (the voucher type's, SaveStockPosting; a material adjustment's line its
                // own tag), as the invoice save does.
                SaveBatchDetail(apiData, VType, material_adjustment.id, o.id, o.item.id, o.sub_item.id, material_adjustment.voucher_number.vno, material_adjustment.vdate, material_adjustment.location.id, ABConvert.ToGuid(o.warehouse.id) != Guid.Empty ? o.warehouse.id : material_adjustment.warehouse.id, o.batch_detail, VType == AbMenuMaster.MaterialAdjustment ? o.ri_tag : AbGeneralFunction.GetReceiptIssueMode(VType), o.free_qty, o.parent, approval_status, o.rate, o.effective_rate, ABPaymentStageOption.NoPayment, ownsetdatainfo);
                // Advances the sequence only after the line's detail, linkage and batch rows have
                // all been queued.
                seq = seq + 1;
            }

            // These trailing helpers receive the whole final item_detail list and add their rows
            // after all per-line rows. Those that return no result are not checked; the ones
            // assigned to ValidationResult stop the save on a non-Pass code.
            SaveUpdate_DocumentDetailExtin(apiData, VType, material_adjustment.id, material_adjustment.voucher_number.vno, material_adjustment.vdate, material_adjustment.item_detail, ownsetdatainfo);
            SaveDocumentBatchDetail(apiData, VType, material_adjustment.id, material_adjustment.vdate, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            SaveBarcode(apiData, VType, material_adjustment.id, material_adjustment.vdate, material_adjustment.location.id, ABPaymentStageOption.NoPayment, material_adjustment.item_detail, is_new_mode, ownsetdatainfo);
            SaveDocumentMultiDetail(apiData, VType, material_adjustment.id, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            ValidationResult = SaveDocumentMultiDetailRange(apiData, VType, material_adjustment.id, material_adjustment.vdate, material_adjustment.location.id, material_adjustment.warehouse.id, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;
            SaveDocumentDimensionDetail(apiData, VType, material_adjustment.id, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            SaveDocumentOpticalDetail(apiData, VType, material_adjustment.id, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            ValidationResult = SaveDocumentJwelleryDetail(apiData, VType, material_adjustment.id, material_adjustment.voucher_number.vno, material_adjustment.vdate, is_new_mode, material_adjustment.item_detail, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;
            // Stock posting gets the whole voucher object and the approval status from validation,
            // and runs after all detail-level saves have been added to the list.
            ValidationResult = SaveStockPosting(apiData, VType, material_adjustment.id, is_new_mode, material_adjustment, approval_status, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }
            ValidationResult = SaveTransactionList(apiData, VType, is_new_mode, material_adjustment.id, approval_status, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // ABConvert.ToString is applied before the blank test, and only a voucher whose
            // tally_id is not blank or whitespace is logged to LogImportTally.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(material_adjustment.tally_id)))
                LogImportTally(apiData, material_adjustment.id, VType, material_adjustment.tally_id);

            // The result of SaveTransactionList, which has just been checked as Pass, is the one
            // wrapped and returned.
            return AbGeneralFunction.ReturnOK(ValidationResult);
        }

        /// <summary>
        /// Follows the same steps as SaveUpdate_MaterialAdjustment, with some differences. The
        /// header also stores source and destination project, work order, site and activity. The
        /// budget check CheckProjectBudgetAtPurOrderAndMaterialIssue is added. There is no
        /// duplicate-serial check and no second balance check. Each line takes its project fields
        /// from the header, and batches always use each line's own receipt or issue tag.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_MaterialSite(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIMaterialSite info)
        {
            // Only info itself is checked; its nested members and lists are read later without
            // their own null checks.
            if (info == null)
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.InvalidInput, "Invalid Input : info");

            AbICompanyGeneralSetup mgs = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup mis = ServerStatic.GetCompanyInventorySetup(apiData);

            // Amounts are summed before bundle handling, as in the adjustment save. For example,
            // lines of 40 and 60 pass 100 to DataValidationTransaction.
            double total_amount = 0;
            foreach (AbItemDetail a in info.item_detail)
            {
                total_amount += a.amount;
                // Issue-for-site vouchers tag every line as Receipt and return-from-site vouchers
                // tag every line as Issue, exactly as written. Other voucher types keep each
                // line's incoming tag, which SaveBatchDetail uses directly.
                if (VType == AbMenuMaster.IssueForProjectSite_Insert)
                {
                    a.ri_tag = AbReceiptIssue.Receipt;
                }
                else if (VType == AbMenuMaster.ReturnFromProjectSite_Insert)
                {
                    a.ri_tag = AbReceiptIssue.Issue;
                }
            }

            // A missing header warehouse falls back to the company default before validation and
            // before the header row is built.
            if (ABConvert.ToGuid(info.warehouse.id) == Guid.Empty)
            {
                info.warehouse.id = mgs.company_default_warehouse_id;
            }

            List<SetDataInfo> ownsetdatainfo = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
            string MD5TAG = "NotApplicable";
            ABServiceRetObject ValidationResult;
            // Same ref contract as the adjustment save: location id, MD5TAG, approval status,
            // voucher number and is_new_mode may come back changed and are used from here on.
            ValidationResult = DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                info.id, total_amount, ref info.location.id, "", info.category.id, "", "", "", ref MD5TAG,
                info.remark, info.common_property, ref approval_status, ref info.voucher_number, info.attachments, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // Replaces the line list; total_amount above was already computed from the original
            // lines.
            info.item_detail = ChangeItemDetailForBundleCase(apiData, info.id, VType, info.item_detail, ownsetdatainfo);

            // Only issue-to-site vouchers check the serial-based balance, and they pass an empty
            // party because this voucher type has no party.
            if (VType == AbMenuMaster.IssueForProjectSite_Insert)
            {
                ValidationResult = CheckSerialBasedBalance(apiData, VType, info.id, info.location.id, info.warehouse.id, "", info.vdate, info.item_detail);
                if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }
            }

            ValidationResult = ValidateParentAdditional(apiData, VType, info.id, info.item_detail, ABPaymentStageOption.NoPayment);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }

            // *** ADDITIONAL ValidationResult *** //
            ValidationResult = ValidateProcessQty(apiData, VType, info.id, info.item_detail, is_new_mode);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;
            // Runs after the process-quantity check and before SetItemPropertyOnSave, so it sees
            // the bundle-adjusted lines but not the properties set on save.
            ValidationResult = CheckProjectBudgetAtPurOrderAndMaterialIssue(apiData, VType, info.id, info.item_detail);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            SetItemPropertyOnSave(apiData, VType, info.item_detail, info.vdate, null);

            // For site vouchers this is the last check before any header or detail rows are added
            // to the list.
            ValidationResult = CheckMRPStock(apiData, VType, info.location.id, info.id, info.item_detail);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // delete existing detail and set new
            if (is_new_mode == false)
            {
                // In edit mode, the existing site detail rows are queued for deletion ahead of the
                // header and the re-inserted lines.
                ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtMaterialSiteDetail, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.id)));
            }

            // Beyond the shared header fields, the site header stores the project, work order,
            // site and activity ids along with their "to_" counterparts. udf_list,
            // inventory_document_udf and ledger_attribute_list must each have at least five
            // entries.
            ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMaterialSite, new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.location.id), new QueryParamML(ParamTypeML.Guid, info.warehouse.id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()), new QueryParamML(ParamTypeML.Guid, info.category.id),
                new QueryParamML(ParamTypeML.String, info.voucher_number.prefix, 20), new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                new QueryParamML(ParamTypeML.String, info.voucher_number.suffix, 20), new QueryParamML(ParamTypeML.String, info.voucher_number.vno, 50),
                new QueryParamML(ParamTypeML.Date, info.vdate), new QueryParamML(ParamTypeML.String, info.remark),
                new QueryParamML(ParamTypeML.String, SaveUDF(info.udf_list[0], mis.inventory_document_udf[0]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(info.udf_list[1], mis.inventory_document_udf[1]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(info.udf_list[2], mis.inventory_document_udf[2]), 50), new QueryParamML(ParamTypeML.String, SaveUDF(info.udf_list[3], mis.inventory_document_udf[3]), 50),
                new QueryParamML(ParamTypeML.String, SaveUDF(info.udf_list[4], mis.inventory_document_udf[4]), 50),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()), new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[0].id), new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[2].id), new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, info.ledger_attribute_list[4].id), new QueryParamML(ParamTypeML.String, info.tally_id, 50),
                new QueryParamML(ParamTypeML.Guid, info.project.id), 
                new QueryParamML(ParamTypeML.Guid, info.work_order.id), 
                new QueryParamML(ParamTypeML.Guid, info.site.id), 
                new QueryParamML(ParamTypeML.Guid, info.to_project.id), 
                new QueryParamML(ParamTypeML.Guid, info.to_work_order.id), 
                new QueryParamML(ParamTypeML.Guid, info.to_site.id),
                new QueryParamML(ParamTypeML.Guid, info.project_activity.id),
                new QueryParamML(ParamTypeML.Guid, info.to_project_activity.id)
                ));

            // Starts the detail sequence at 1 for the first line.
            int seq = 1;
            // Sets the line warehouses before the loop, although the site detail row itself has no
            // warehouse parameter; the line warehouse is used only for the batch call.
            UpdateWarehouseInDetail(apiData, info.warehouse.id, info.item_detail);
            // for each
            foreach (AbItemDetail o in info.item_detail)
            {
                o.SetDefaultValuesAndCleanData();
                // Amount divided by qty; for example 90 over 3 gives an effective rate of 30 for
                // the batch rows.
                o.effective_rate = o.amount / o.qty;
                // Every line takes the header's project, work order, site and activity through
                // SetValue, replacing whatever the line carried, before the detail row is built.
                // The "to_" values are not copied to lines.
                o.project.SetValue(info.project);
                o.work_order.SetValue(info.work_order);
                o.site.SetValue(info.site);
                o.project_activity.SetValue(info.project_activity);

                // Built like the adjustment detail row but without a warehouse parameter, which
                // ends with the bundle parent id.
                ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMaterialSiteDetail, new QueryParamML(ParamTypeML.Guid, o.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.id), new QueryParamML(ParamTypeML.Guid, info.location.id),
                        new QueryParamML(ParamTypeML.Int, VType.GetHashCode()), new QueryParamML(ParamTypeML.Int, seq),
                        new QueryParamML(ParamTypeML.Guid, o.item.id), new QueryParamML(ParamTypeML.Guid, o.sub_item.id),
                        new QueryParamML(ParamTypeML.String, o.print_description, offlineparameters.isMDBDataModeforService() ? 300 : 600),
                        new QueryParamML(ParamTypeML.Guid, o.unit.id),
                        new QueryParamML(ParamTypeML.Decimal, o.qty), new QueryParamML(ParamTypeML.Guid, o.pack_unit.id), new QueryParamML(ParamTypeML.Decimal, o.pack_qty),
                        new QueryParamML(ParamTypeML.Decimal, o.rate), new QueryParamML(ParamTypeML.Decimal, o.mrp), new QueryParamML(ParamTypeML.Decimal, o.amount),
                        new QueryParamML(ParamTypeML.Decimal, o.rate),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[0].id), new QueryParamML(ParamTypeML.Guid, o.attribute_list[1].id),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[2].id), new QueryParamML(ParamTypeML.Guid, o.attribute_list[3].id),
                        new QueryParamML(ParamTypeML.Guid, o.attribute_list[4].id), new QueryParamML(ParamTypeML.Guid, o.posting_gl.id),
                        new QueryParamML(ParamTypeML.String, o.remark, 250), new QueryParamML(ParamTypeML.Int, o.ri_tag.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, o.item_master_udf1, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf2, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf3, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf4, 50), new QueryParamML(ParamTypeML.String, o.item_master_udf5, 50),
                        new QueryParamML(ParamTypeML.String, o.barcode, 45),
                        new QueryParamML(ParamTypeML.String, o.line_level_barcode, 50),
                        new QueryParamML(ParamTypeML.Decimal, o.sales_rate), new QueryParamML(ParamTypeML.Decimal, o.wholesale_rate),
                        new QueryParamML(ParamTypeML.Guid, o.grand_pack_unit.id), new QueryParamML(ParamTypeML.Decimal, o.grand_pack_qty), new QueryParamML(ParamTypeML.Decimal, o.dealer_rate), new QueryParamML(ParamTypeML.Decimal, o.markup_percentage),
                        new QueryParamML(ParamTypeML.Guid, o.bundle_parent_id)));

                // Linkage follows the same rule: a parent with a non-empty vid and a set vtype
                // that differs from this voucher's type.
                if (o.parent != null && ABConvert.ToGuid(o.parent.vid) != Guid.Empty)
                {
                    if (o.parent.vtype != 0 && o.parent.vtype != VType.GetHashCode())
                    {

                        // An unset parent date, equal to DBMinimumDate, is replaced with this
                        // voucher's date.
                        if (ABConvert.ToDateTimeFromString(o.parent.date, "") == ABConvert.DBMinimumDate)
                            o.parent.date = info.vdate;

                        ownsetdatainfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLinkage, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, info.id), new QueryParamML(ParamTypeML.String, info.voucher_number.vno), new QueryParamML(ParamTypeML.Date, info.vdate), new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, o.id), new QueryParamML(ParamTypeML.Decimal, o.qty),
                            new QueryParamML(ParamTypeML.Guid, o.parent.vid), new QueryParamML(ParamTypeML.String, o.parent.vno), new QueryParamML(ParamTypeML.Date, o.parent.date), new QueryParamML(ParamTypeML.Int, o.parent.vtype), new QueryParamML(ParamTypeML.Guid, o.parent.detail_id),
                            new QueryParamML(ParamTypeML.String, o.parent.ref_no), new QueryParamML(ParamTypeML.Date, o.parent.ref_date), new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.MD5ID, o.parent.bom_detail_id), new QueryParamML(ParamTypeML.Int, 0)));
                    }
                }
                // Unlike the adjustment save, the direction is always the line's own ri_tag, which
                // the first loop set for the two insert types. The warehouse is the line's own if
                // non-empty, otherwise the header's.
                SaveBatchDetail(apiData, VType, info.id, o.id, o.item.id, o.sub_item.id, info.voucher_number.vno, info.vdate, info.location.id, ABConvert.ToGuid(o.warehouse.id) != Guid.Empty ? o.warehouse.id : info.warehouse.id, o.batch_detail, o.ri_tag, o.free_qty, o.parent, approval_status, o.rate, o.effective_rate, ABPaymentStageOption.NoPayment, ownsetdatainfo);
                seq = seq + 1;
            }

            // The same trailing helpers as the adjustment save run on the final line list. Only
            // the calls assigned to ValidationResult can stop the save.
            SaveUpdate_DocumentDetailExtin(apiData, VType, info.id, info.voucher_number.vno, info.vdate, info.item_detail, ownsetdatainfo);
            SaveDocumentBatchDetail(apiData, VType, info.id, info.vdate, is_new_mode, info.item_detail, ownsetdatainfo);
            SaveBarcode(apiData, VType, info.id, info.vdate, info.location.id, ABPaymentStageOption.NoPayment, info.item_detail, is_new_mode, ownsetdatainfo);
            SaveDocumentMultiDetail(apiData, VType, info.id, is_new_mode, info.item_detail, ownsetdatainfo);
            ValidationResult = SaveDocumentMultiDetailRange(apiData, VType, info.id, info.vdate, info.location.id, info.warehouse.id, is_new_mode, info.item_detail, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;
            SaveDocumentDimensionDetail(apiData, VType, info.id, is_new_mode, info.item_detail, ownsetdatainfo);
            SaveDocumentOpticalDetail(apiData, VType, info.id, is_new_mode, info.item_detail, ownsetdatainfo);
            ValidationResult = SaveDocumentJwelleryDetail(apiData, VType, info.id, info.voucher_number.vno, info.vdate, is_new_mode, info.item_detail, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;
            // Stock is posted with the approval status from validation, after all detail-level
            // statements are in the list.
            ValidationResult = SaveStockPosting(apiData, VType, info.id, is_new_mode, info, approval_status, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) { return ValidationResult; }
            ValidationResult = SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, ownsetdatainfo);
            if (ValidationResult.ReturnCode != APIReturnCode.Pass) return ValidationResult;

            // Only a voucher with a non-blank tally_id is logged to LogImportTally.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(info.tally_id)))
                LogImportTally(apiData, info.id, VType, info.tally_id);

            // Wraps the Pass result from SaveTransactionList in ReturnOK.
            return AbGeneralFunction.ReturnOK(ValidationResult);
        }
    }
}
