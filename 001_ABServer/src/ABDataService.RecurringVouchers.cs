/*
 * Turns a batch of scheduled document entries into new documents and records the schedule status
 * of each entry. SaveVoucherPostRecurring walks the list in order. Entries marked for posting are
 * loaded by id through the Display_ method for their document type and deserialized from the
 * returned JSON into that type's model. They are then given fresh ids, and for most types the
 * schedule date, and saved as new through the matching SaveUpdate_ method. Entries not marked for
 * posting skip the copy step. Status updates for the handled entries are queued in one list and
 * written by a single DataAccess.SetData call after the loop. The response carries a
 * posted-versus-requested count and a JSON table of recorded failures, while one shared result
 * variable is overwritten by every load, save and write.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using ABGeneral;
using System.Web;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Save Post Voucher based on recurring.
        /// </summary>
        /// <param name="lstVoucherPostInfo">AbIVoucherPostInfo List</param>
        public ABServiceRetObject SaveVoucherPostRecurring(List<AbIVoucherPostInfo> lstVoucherPostInfo)
        {
            // A null list is rejected. An empty list gets through and returns "Posted 0 out of 0"
            // with no database write.
            if (lstVoucherPostInfo == null)
                return new ABServiceRetObject(APIReturnCode.InputParameterValidationFailed, "Invalid Input : lstVoucherPostInfo");

            // Pending schedule-status writes. Each is an UpdateScheduleDocumentStatus query with
            // six parameters in a fixed order: enterprise id, company id, type, document id,
            // schedule date and action. Entries are added in list order, at most one per input
            // item, and none reaches the database until the loop has finished.
            List<SetDataInfo> sdiAry = new List<SetDataInfo>();

            // This default is replaced by each Display/SaveUpdate result and then by the SetData
            // result, so the message at the end comes from the last call made.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            // Collects one row per document that could not be copied, built by AddInFail.
            DataTable dtFailed = new DataTable();

            // A returned failure only skips one item. An exception thrown by any item's load,
            // deserialize or save instead leaves this block for the catch below, taking every
            // later item with it.
            try
            {
                /*
                 * Header fields
                 */
                APIExtendedData extData = APIExtendedData.GetExtendedData(ret, false, "");
                // GetExtendedData fills ret with the reason when the header data is missing, so
                // ret is returned unchanged.
                if (extData == null) return ret;

                /*
                 * Validate subscription
                 */
                if (FABDataService.IsSubscriptionExpired(extData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                // recpPost counts successful saves. totalRecc counts items marked for posting.
                int recpPost = 0, totalRecc = 0;
                // Items are handled one at a time in list order, and each is independent of the
                // others, so a failed item moves on to the next without stopping the batch. If the
                // same document and schedule date appear twice with IsPost, the document is copied
                // twice, because each copy gets a fresh id, and two status updates are queued.
                foreach (ABGeneral.AbIVoucherPostInfo vinfo in lstVoucherPostInfo)
                {
                    // Only IsPost creates a new document. Any other action is recorded on the
                    // schedule without posting and is not counted in totalRecc.
                    if (vinfo.post_action != AbDocumentPostAction.IsPost) /* Print or email not supported, just mark it as schedule */
                    {
                        // The enterprise and company ids come from the request's header data, not
                        // from the item, so every status write in the batch is scoped to the
                        // caller's company. The item itself is described by its type, document id
                        // and schedule date, and the action is passed as an int through
                        // GetHashCode.
                        sdiAry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateScheduleDocumentStatus, new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, extData.company_id),
                            new QueryParamML(ParamTypeML.Int, vinfo.vtype), /* as int, to avoid any cast issues in MYSQL */
                            new QueryParamML(ParamTypeML.Guid, vinfo.vid),
                            new QueryParamML(ParamTypeML.Date, vinfo.schedule_on),
                            new QueryParamML(ParamTypeML.Int, vinfo.post_action.GetHashCode())
                        }));
                    }
                    else  /* Post transaction & proceed ahead */
                    {
                        // Counted before the copy is tried, so the total includes items that later
                        // fail. The final message compares this with recpPost.
                        totalRecc++;

                        // vtype is stored as an int and cast to the menu enum to choose how to
                        // load and save a copy. Each case loads the original, re-keys it, dates it
                        // to the schedule and saves it as new.
                        switch (((AbMenuMaster)vinfo.vtype))
                        {
                            // Eleven invoice-like types share one model, AbIInvoice, and one load
                            // and save pair. This group is the only one in the switch that
                            // recomputes due_date for the copy.
                            case AbMenuMaster.Quotation:
                            case AbMenuMaster.Invoice:
                            case AbMenuMaster.Sales:
                            case AbMenuMaster.Invoice_Nontax:
                            case AbMenuMaster.Invoice_Universal:
                            case AbMenuMaster.CreditNote:
                            case AbMenuMaster.CreditNote_Nontax:
                            case AbMenuMaster.DebitNote:
                            case AbMenuMaster.DebitNote_Nontax:
                            case AbMenuMaster.WorkOrder:
                            case AbMenuMaster.ProjectInvoice:
                                // Loads the original by vid and type. On success the document
                                // comes back as JSON in ret.JsonDataTable, and the next step
                                // deserializes it from there.
                                ret = FABDataService.Display_Invoice(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                // A null result and any code other than Success both count as a
                                // load failure. A null ret has no Message, so the failure row gets
                                // the fixed text "Error" instead.
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    // The failure is labelled with the document type's full name
                                    // and the schedule date, so the report can name which entry
                                    // failed.
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    // Moves to the next item and leaves ret holding this failed
                                    // result. If no later call replaces ret, this is the code the
                                    // caller receives.
                                    continue;
                                }

                                // The as cast yields null rather than throwing when the object
                                // returned is not an AbIInvoice, and the check below catches that.
                                // Every case follows this pattern, so each Display_ call has to be
                                // paired with the model type its JSON describes.
                                AbIInvoice inv = ABConvert.JsonToClass(typeof(ABGeneral.AbIInvoice), ret.JsonDataTable) as AbIInvoice;
                                // A result that fails to deserialize is skipped without adding a
                                // failure row.
                                if (inv == null) continue;

                                // The gap between the original's due date and document date is
                                // carried over to the copy, so payment terms stay the same. For
                                // example, a due date 30 days after the document date gives a copy
                                // due 30 days after its scheduled date. It stays 0 when there is
                                // no due date.
                                double daysDiff = 0;
                                // A due date equal to ABConvert.DBMinimumDate means none was set.
                                // In that case the copy's due date equals its new document date.
                                if (ABConvert.ToDateTimeFromString(inv.due_date) != ABConvert.DBMinimumDate)
                                {
                                    // The gap is measured on the original's own dates, before
                                    // either field is overwritten. ts.Days is the whole-day part
                                    // only, so a due date 30 days and 6 hours after the document
                                    // date gives 30. A due date 5 days before the document date
                                    // gives -5, which becomes 5.
                                    TimeSpan ts = ABConvert.ToDateTimeFromString(inv.due_date).Subtract(ABConvert.ToDateTimeFromString(inv.vdate));
                                    // Math.Abs keeps the gap positive even if the original's due
                                    // date falls before its document date, so the copy's due date
                                    // is never earlier than its scheduled date.
                                    daysDiff = Math.Abs(ts.Days);
                                }

                                // A new id, together with the flag passed to SaveUpdate, makes the
                                // save insert a new document. Reusing the loaded id would target
                                // the original document instead.
                                inv.id = Guid.NewGuid().ToString();
                                // From here the copy carries the schedule date as its document
                                // date. The original's vdate is then gone, which is why daysDiff
                                // had to be computed above, before this assignment.
                                inv.vdate = vinfo.schedule_on;
                                // This must run after inv.vdate is set to the schedule date,
                                // because the new due date is computed from that field.
                                inv.due_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(inv.vdate).AddDays(daysDiff));
                                // Detail rows get new ids too, so the copy's lines do not clash
                                // with the original's lines.
                                foreach (ABGeneral.AbItemDetail detail in inv.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                // true is passed as the new-document flag, which is the same in
                                // every case below.
                                ret = FABDataService.SaveUpdate_Invoice(extData, (AbMenuMaster)vinfo.vtype, true, inv);
                                // A save failure gets the same failure-row label as a load
                                // failure, so the report tells the two apart only by the message
                                // text.
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                // recpPost was raised just before this, and only after
                                // SaveUpdate_Invoice returned Success, so the count never includes
                                // a copy that was not saved. The break then falls through to the
                                // status queue after the switch.
                                break;
                            // The three inter-branch journal types share AbIInterBranch and their
                            // own load and save pair. Load and save failures are written to the
                            // failure table in the same way as for invoices.
                            case AbMenuMaster.InterBranchJournalVoucher:
                            case AbMenuMaster.CreditNote_InterBranchJournalVoucher:
                            case AbMenuMaster.DebitNote_InterBranchJournalVoucher:
                                ret = FABDataService.Display_InterBranch(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                // A null from the cast skips the item with no failure row and no
                                // status update, as in the invoice group.
                                AbIInterBranch ib = ABConvert.JsonToClass(typeof(ABGeneral.AbIInterBranch), ret.JsonDataTable) as AbIInterBranch;
                                if (ib == null) continue;

                                // Inter-branch vouchers keep their original due-date fields. Only
                                // the document date moves to the schedule date.
                                ib.id = Guid.NewGuid().ToString();
                                ib.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in ib.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_InterBranch(extData, (AbMenuMaster)vinfo.vtype, true, ib);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // Sales and purchase orders use AbOrder. Only the header id, vdate and
                            // item_detail ids change, and every other field of the order is saved
                            // as loaded.
                            case AbMenuMaster.SalesOrder:
                            case AbMenuMaster.PurchaseOrder:
                                ret = FABDataService.Display_Order(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                // As with the models above, a failed cast leaves the entry
                                // unposted and its schedule status untouched.
                                AbOrder ord = ABConvert.JsonToClass(typeof(ABGeneral.AbOrder), ret.JsonDataTable) as AbOrder;
                                if (ord == null) continue;

                                ord.id = Guid.NewGuid().ToString();
                                ord.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in ord.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_Order(extData, (AbMenuMaster)vinfo.vtype, true, ord);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // Requisitions follow the same load, re-key, re-date and save steps as
                            // orders, with AbIRequisition as the model. Load and save failures
                            // both add rows to the failure table.
                            case AbMenuMaster.Requisition:
                                ret = FABDataService.Display_Requisition(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                AbIRequisition req = ABConvert.JsonToClass(typeof(ABGeneral.AbIRequisition), ret.JsonDataTable) as AbIRequisition;
                                if (req == null) continue;

                                req.id = Guid.NewGuid().ToString();
                                req.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in req.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_Requisition(extData, (AbMenuMaster)vinfo.vtype, true, req);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // These four invoice-named types are not in the first group. They are
                            // loaded and saved through the delivery methods and AbIDelivery, so
                            // their copies get no due-date recalculation.
                            case AbMenuMaster.SalesInvoice:
                            case AbMenuMaster.PurchaseInvoice:
                            case AbMenuMaster.SalesPurchaseInvoice:
                            case AbMenuMaster.ProformaInvoice:
                                ret = FABDataService.Display_Delivery(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                AbIDelivery inb = ABConvert.JsonToClass(typeof(ABGeneral.AbIDelivery), ret.JsonDataTable) as AbIDelivery;
                                if (inb == null) continue;

                                inb.id = Guid.NewGuid().ToString();
                                inb.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in inb.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                // The type value used to load the original is passed unchanged to
                                // the save, as in every case, so each copy is saved under the same
                                // document type as its source.
                                ret = FABDataService.SaveUpdate_Delivery(extData, (AbMenuMaster)vinfo.vtype, true, inb);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // Five payment and receipt types share AbIPaymentVoucher. Their lines
                            // are held in ledger_detail as AbLedgerDetail, not in item_detail, and
                            // those lines are the ones that get new ids.
                            case AbMenuMaster.Payment:
                            case AbMenuMaster.Receipt:
                            case AbMenuMaster.CashPayment:
                            case AbMenuMaster.CashReceipt:
                            case AbMenuMaster.ReceiptPaymentVoucher:
                                ret = FABDataService.Display_ReceiptPaymentVoucher(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                AbIPaymentVoucher inc = ABConvert.JsonToClass(typeof(ABGeneral.AbIPaymentVoucher), ret.JsonDataTable) as AbIPaymentVoucher;
                                if (inc == null) continue;

                                // Apart from the header id, vdate and ledger line ids, every field
                                // of the payment voucher goes to the save exactly as it was
                                // loaded.
                                inc.id = Guid.NewGuid().ToString();
                                inc.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbLedgerDetail detail in inc.ledger_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_ReceiptPaymentVoucher(extData, (AbMenuMaster)vinfo.vtype, true, inc);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // Estimates use AbEstimate with the standard steps. A load or save
                            // failure adds a row to the failure table.
                            case AbMenuMaster.Estimate:
                                ret = FABDataService.Display_Estimate(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                AbEstimate ind = ABConvert.JsonToClass(typeof(ABGeneral.AbEstimate), ret.JsonDataTable) as AbEstimate;
                                if (ind == null) continue;

                                ind.id = Guid.NewGuid().ToString();
                                ind.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in ind.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_Estimate(extData, (AbMenuMaster)vinfo.vtype, true, ind);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }
                                else recpPost++;
                                break;
                            // Expense journal vouchers re-key their ledger_detail lines. This is
                            // the last case where a load failure writes a failure row, and its
                            // save failure does not write one.
                            case AbMenuMaster.ExpenseJournalVoucher:
                                ret = FABDataService.Display_ExpenseJournalVoucher(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name + " | " + vinfo.schedule_on,
                                        ret == null ? "Error" : ret.Message);
                                    continue;
                                }

                                AbIExpenseJournalVoucher ine = ABConvert.JsonToClass(typeof(ABGeneral.AbIExpenseJournalVoucher), ret.JsonDataTable)
                                    as AbIExpenseJournalVoucher;
                                // Unlike the other types, a failed deserialize here is written to
                                // the failure table.
                                if (ine == null)
                                {
                                    // ret still holds the successful load result at this point, so
                                    // the row carries the load's message and not an error from
                                    // deserializing.
                                    ABGeneral.AbGeneralFunction.AddInFail(dtFailed, 0, ABConvertBusiness.ToMenuString((AbMenuMaster)vinfo.vtype).full_name
                                       + " | " + vinfo.schedule_on, ret.Message);
                                    continue;
                                }

                                ine.id = Guid.NewGuid().ToString();
                                ine.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbLedgerDetail detail in ine.ledger_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_ExpenseJournalVoucher(extData, (AbMenuMaster)vinfo.vtype, true, ine);
                                // From here on, load and save failures skip the item without
                                // adding a failure row. Only recpPost against totalRecc reveals
                                // them.
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // ACC_JOURNAL and JournalVoucher both map to AbIJournalVoucher and
                            // re-key their ledger_detail lines.
                            case AbMenuMaster.ACC_JOURNAL:
                            case AbMenuMaster.JournalVoucher:
                                ret = FABDataService.Display_JournalVoucher(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIJournalVoucher inf = ABConvert.JsonToClass(typeof(ABGeneral.AbIJournalVoucher), ret.JsonDataTable) as AbIJournalVoucher;
                                if (inf == null) continue;

                                inf.id = Guid.NewGuid().ToString();
                                inf.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbLedgerDetail detail in inf.ledger_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_JournalVoucher(extData, (AbMenuMaster)vinfo.vtype, true, inf);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // The three material movement types share AbIMaterialAdjustment and
                            // re-key item_detail before they are saved as new.
                            case AbMenuMaster.MaterialReceipt:
                            case AbMenuMaster.MaterialIssue:
                            case AbMenuMaster.MaterialConsumption:
                                ret = FABDataService.Display_MaterialAdjustment(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIMaterialAdjustment ing = ABConvert.JsonToClass(typeof(ABGeneral.AbIMaterialAdjustment), ret.JsonDataTable) as AbIMaterialAdjustment;
                                if (ing == null) continue;

                                ing.id = Guid.NewGuid().ToString();
                                ing.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in ing.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_MaterialAdjustment(extData, (AbMenuMaster)vinfo.vtype, true, ing);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // The four site material types listed here share AbIMaterialSite and
                            // its load and save pair.
                            case AbMenuMaster.MRS:
                            case AbMenuMaster.MIS:
                            case AbMenuMaster.MTS:
                            case AbMenuMaster.MRNS:
                                ret = FABDataService.Display_MaterialSite(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIMaterialSite inh = ABConvert.JsonToClass(typeof(ABGeneral.AbIMaterialSite), ret.JsonDataTable) as AbIMaterialSite;
                                if (inh == null) continue;

                                inh.id = Guid.NewGuid().ToString();
                                inh.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in inh.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_MaterialSite(extData, (AbMenuMaster)vinfo.vtype, true, inh);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // Project material requests keep their lines in item_detail with their
                            // own detail type, AbIProjectMaterialBOQDetail. The re-keying is
                            // otherwise the same as for the other types.
                            case AbMenuMaster.ProjectMaterialRequest:
                                ret = FABDataService.Display_ProjectMaterialBOQ(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIProjectMaterialBOQ inp = ABConvert.JsonToClass(typeof(ABGeneral.AbIProjectMaterialBOQ), ret.JsonDataTable) as AbIProjectMaterialBOQ;
                                if (inp == null) continue;

                                inp.id = Guid.NewGuid().ToString();
                                inp.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbIProjectMaterialBOQDetail detail in inp.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_ProjectMaterialBOQ(extData, (AbMenuMaster)vinfo.vtype, true, inp);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // The four jobwork types share AbIJobwork and the standard re-key and
                            // re-date steps.
                            case AbMenuMaster.PurchaseJobwork:
                            case AbMenuMaster.SalesJobwork:
                            case AbMenuMaster.JobworkInProcess:
                            case AbMenuMaster.JobworkOrder:
                                ret = FABDataService.Display_Jobwork(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIJobwork inj = ABConvert.JsonToClass(typeof(ABGeneral.AbIJobwork), ret.JsonDataTable) as AbIJobwork;
                                if (inj == null) continue;

                                inj.id = Guid.NewGuid().ToString();
                                inj.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in inj.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_Jobwork(extData, (AbMenuMaster)vinfo.vtype, true, inj);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // Settlement copies differ from the rest. Besides a new header id and
                            // date, their payment_detail list is rebuilt through a filter before
                            // saving.
                            case AbMenuMaster.PaymentSettlement:
                            case AbMenuMaster.ReceiptSettlement:
                                ret = FABDataService.Display_PartyPayment(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIPartyPayment pp = ABConvert.JsonToClass(typeof(ABGeneral.AbIPartyPayment), ret.JsonDataTable) as AbIPartyPayment;
                                if (pp == null) continue;

                                pp.id = Guid.NewGuid().ToString();
                                pp.vdate = vinfo.schedule_on;

                                // Kept lines are collected into a separate list, so payment_detail
                                // is never changed while the foreach below walks it.
                                List<ABGeneral.AbIPartyPaymentDetail> lstPD = new List<AbIPartyPaymentDetail>();
                                // For example, lines with adjust_now of 100, 0 and 40 leave a copy
                                // with two lines, 100 and 40. If no line is positive, the copy is
                                // still saved, with an empty payment_detail.
                                foreach (ABGeneral.AbIPartyPaymentDetail detail in pp.payment_detail)
                                {
                                    // Only settlement lines with a positive adjust_now are copied,
                                    // and only those get new ids. Lines with zero or negative
                                    // adjustment are dropped from the copy.
                                    if (detail.adjust_now > 0)
                                    {
                                        // Dropped lines keep their old ids, but they are no longer
                                        // attached to the copy that goes to the save.
                                        detail.id = Guid.NewGuid().ToString();
                                        lstPD.Add(detail);
                                    }
                                }
                                // The filtered list replaces the loaded one, so
                                // SaveUpdate_PartyPayment only sees lines that carry a value.
                                pp.payment_detail = lstPD; /* preserving only records with value */

                                // A save failure here leaves no failure row, so it shows only as a
                                // gap between recpPost and totalRecc.
                                ret = FABDataService.SaveUpdate_PartyPayment(extData, (AbMenuMaster)vinfo.vtype, true, pp);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // Both BOM production types share ABIBomProduction and re-key their
                            // item_detail lines.
                            case AbMenuMaster.BOMBasedProductionTransfer:
                            case AbMenuMaster.BOMBasedProductionReceipt:
                                ret = FABDataService.Display_BOMBasedProduction(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABIBomProduction inq = ABConvert.JsonToClass(typeof(ABGeneral.ABIBomProduction), ret.JsonDataTable) as ABIBomProduction;
                                if (inq == null) continue;

                                inq.id = Guid.NewGuid().ToString();
                                inq.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in inq.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_BOMBasedProduction(extData, (AbMenuMaster)vinfo.vtype, true, inq);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            case AbMenuMaster.CashewProductionPlanning:
                                // Cashew production types are handled by FABCustomService rather
                                // than FABDataService.
                                ret = FABCustomService.Display_CashewProductionPlanning(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionPlanning cpp = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionPlanning), ret.JsonDataTable) as ABICashewProductionPlanning;
                                if (cpp == null) continue;

                                // The Cashew production records only get a new id. Their document
                                // date is not moved to the schedule date, unlike the other
                                // document types.
                                cpp.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionPlanning(extData, (AbMenuMaster)vinfo.vtype, true, cpp);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            // Boiling follows the planning pattern, as does every Cashew step
                            // below: load and save go through FABCustomService, the header gets a
                            // new id, and neither the schedule date nor the detail ids are
                            // changed.
                            case AbMenuMaster.CashewProductionBoiling:
                                ret = FABCustomService.Display_CashewProductionBoiling(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionBoiling cpb = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionBoiling), ret.JsonDataTable) as ABICashewProductionBoiling;
                                if (cpb == null) continue;

                                cpb.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionBoiling(extData, (AbMenuMaster)vinfo.vtype, true, cpb);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            case AbMenuMaster.CashewProductionCutting:
                                ret = FABCustomService.Display_CashewProductionCutting(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionCutting cpc = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionCutting), ret.JsonDataTable) as ABICashewProductionCutting;
                                if (cpc == null) continue;

                                cpc.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionCutting(extData, (AbMenuMaster)vinfo.vtype, true, cpc);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            case AbMenuMaster.CashewProductionHumidityBorma:
                                ret = FABCustomService.Display_CashewProductionHumidityBorma(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionHumidityBorma cphb = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionHumidityBorma), ret.JsonDataTable) as ABICashewProductionHumidityBorma;
                                if (cphb == null) continue;

                                cphb.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionHumidityBorma(extData, (AbMenuMaster)vinfo.vtype, true, cphb);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            case AbMenuMaster.CashewProductionPeeling:
                                ret = FABCustomService.Display_CashewProductionPeeling(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionPeeling cpp2 = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionPeeling), ret.JsonDataTable) as ABICashewProductionPeeling;
                                if (cpp2 == null) continue;

                                cpp2.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionPeeling(extData, (AbMenuMaster)vinfo.vtype, true, cpp2);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            case AbMenuMaster.CashewProductionNanoGrading:
                                ret = FABCustomService.Display_CashewProductionNanoGrading(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                ABICashewProductionNanoGrading cpng = ABConvert.JsonToClass(typeof(ABGeneral.ABICashewProductionNanoGrading), ret.JsonDataTable) as ABICashewProductionNanoGrading;
                                if (cpng == null) continue;

                                cpng.id = Guid.NewGuid().ToString();

                                ret = FABCustomService.SaveUpdate_CashewProductionNanoGrading(extData, (AbMenuMaster)vinfo.vtype, true, cpng);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;

                                break;
                            // The three production floor types share AbIProductionFloorMaterial
                            // and follow the standard re-key and re-date steps.
                            case AbMenuMaster.ProductionFloorTransfer:
                            case AbMenuMaster.ProductionFloorReceipt:
                            case AbMenuMaster.ProductionFloorConsumption:
                                ret = FABDataService.Display_ProductionFloorMaterial(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbIProductionFloorMaterial inu = ABConvert.JsonToClass(typeof(ABGeneral.AbIProductionFloorMaterial), ret.JsonDataTable) as AbIProductionFloorMaterial;
                                if (inu == null) continue;

                                inu.id = Guid.NewGuid().ToString();
                                inu.vdate = vinfo.schedule_on;
                                foreach (ABGeneral.AbItemDetail detail in inu.item_detail)
                                    detail.id = Guid.NewGuid().ToString();

                                ret = FABDataService.SaveUpdate_ProductionFloorMaterial(extData, (AbMenuMaster)vinfo.vtype, true, inu);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // A single type maps to AbITransferJournalVoucher with its own load
                            // and save pair.
                            case AbMenuMaster.TransferJournalVoucher:
                                ret = FABDataService.Display_TransferJournalVoucher(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                // All case sections of a switch share one declaration scope, so
                                // each case needs a local name that no other case uses. inv is
                                // already declared in the invoice group.
                                AbITransferJournalVoucher inv2 = ABConvert.JsonToClass(typeof(ABGeneral.AbITransferJournalVoucher), ret.JsonDataTable) as
                                    AbITransferJournalVoucher;
                                if (inv2 == null) continue;

                                // Transfer and fund-transfer vouchers are given the schedule date,
                                // but no detail rows are re-keyed here.
                                inv2.id = Guid.NewGuid().ToString();
                                inv2.vdate = vinfo.schedule_on;

                                ret = FABDataService.SaveUpdate_TransferJournalVoucher(extData, (AbMenuMaster)vinfo.vtype, true, inv2);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                break;
                            // InterBranchFundTransfer is the last handled type. It gets the same
                            // header-only changes as the transfer voucher above.
                            case AbMenuMaster.InterBranchFundTransfer:
                                ret = FABDataService.Display_InterBranchFundTransfer(vinfo.vid, (AbMenuMaster)vinfo.vtype);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;

                                AbInterBranchFundTransfer ibft = ABConvert.JsonToClass(typeof(ABGeneral.AbInterBranchFundTransfer), ret.JsonDataTable) as
                                    AbInterBranchFundTransfer;
                                if (ibft == null) continue;

                                ibft.id = Guid.NewGuid().ToString();
                                ibft.vdate = vinfo.schedule_on;

                                ret = FABDataService.SaveUpdate_InterBranchFundTransfer(extData, (AbMenuMaster)vinfo.vtype, true, ibft);
                                if (ret == null || ret.ReturnCode != APIReturnCode.Success) continue;
                                else recpPost++;
                                // A type that matches no case also falls out of the switch here.
                                // It counts in totalRecc and gets a status update, but it never
                                // raises recpPost, so the message shows it as not posted.
                                break;
                        }

                        // Only items that reach this point get their schedule status queued: those
                        // that posted, and those whose type matches none of the cases above. Every
                        // "continue" in the switch jumps straight to the next item and skips this,
                        // so a failed item's schedule status is left unchanged.
                        sdiAry.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateScheduleDocumentStatus, new QueryParamML[] {
                            new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, extData.company_id),
                            new QueryParamML(ParamTypeML.Int, vinfo.vtype), /* as int, to avoid any cast issues in MYSQL */
                            new QueryParamML(ParamTypeML.Guid, vinfo.vid),
                            new QueryParamML(ParamTypeML.Date, vinfo.schedule_on),
                            new QueryParamML(ParamTypeML.Int, vinfo.post_action.GetHashCode())
                        }));
                    }
                }

                // If no item reached a status update, the database is not called at all, and ret
                // still holds whatever the last item left in it.
                if (sdiAry.Count > 0)
                {
                    // All schedule status updates go to SetData in one call, after the loop. That
                    // way a document that posted but errored later in the loop still gets its
                    // status written, as long as this call runs.
                    ret = DataAccess.SetData(extData, sdiAry);

                    // If the status write fails, its result is returned as is, and the posted
                    // count and failure table are not reported.
                    if (ret.ReturnCode != APIReturnCode.Success) return ret;
                }

                // ret is null here only when SetData did not run and the last load or save
                // returned null. Otherwise it holds either SetData's Success result or the last
                // per-item result, and its ReturnCode is kept while the table and message below
                // are overwritten. With an empty list it is still the Failure default, so "Posted
                // 0 out of 0" comes back with a Failure code.
                if (ret == null) ret = new ABServiceRetObject(APIReturnCode.Failure, "Error");
                // The failure table is returned as JSON even when it has no rows. Only the cases
                // that call AddInFail add rows to it.
                ret.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
                // For example, "Posted 3 out of 5" means five items asked to post and three were
                // saved.
                ret.Message = "Posted " + recpPost + " out of " + totalRecc;

                // The caller reads the outcome from the count in Message and the rows in
                // JsonDataTable. ReturnCode alone reflects only the last call made.
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception aborts the whole batch. Status updates queued so far are not
                // written, and the posted count is lost.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // No JsonDataTable is set on this response, so the caller gets no failure rows.
                // The message is the method name followed by the exception text on a new line.
                return new ABServiceRetObject(APIReturnCode.Failure, "API: SaveVoucherPostRecurring" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
