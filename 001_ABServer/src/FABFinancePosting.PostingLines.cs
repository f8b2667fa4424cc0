/*
 * Turns invoice item lines into signed ledger amounts and target ledgers, then tidies and checks
 * the voucher's list of AbIFinancialPosting rows before it is saved. Line amounts come from the
 * item amount, adjusted by the misc charges whose billing setup has no posting ledger of its own,
 * by included tax and by promo discount; the ledger comes from contract stage, clearing setup or
 * the item's posting GL. The posting list is netted per equal posting, balanced with a round-off
 * row for small gaps, and given project and document attributes. Budget and cash balance are then
 * checked against the database. The ledger checks share one ledger DataSet, dsLedger, whose rows
 * are found by id, and each method reads company setups from ServerStatic on every call.
 */
using ABGeneral;
using Integration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using static ABGeneral.AbValidateData;
using System.Linq;

namespace ABServer
{
    static partial class FABFinancePosting
    {
        /// <summary>
        /// Starts from detail.amount and returns a signed amount. Example: amount 100, misc1 10
        /// whose setup is Deduct with an empty posting_gl gives 90, and misc2 5 as Add gives 95. An
        /// inclusive-tax line then loses its converted tax and cess, unless it is reverse charge.
        /// The promo discount moves the value toward zero. For purchase types whose item has
        /// gst_input_not_applicable, the tax and cess are added back, so an inclusive 118 with 18
        /// tax comes back to 118.
        /// </summary>
        static double GetSalesPurchaseAmount(AbMenuMaster VType, AbIInvoice invoice, AbItemDetail detail, List<ABBillingSetup> billing_setup_item_wise, List<ABBillingSetup> billing_setup_document_wise)
        {
            double amount = 0;
            // The order matters: indices 0 to 2 are item-wise misc values and 3 to 5 are document
            // misc values, matching how GetBillingSetup maps an index to a setup list.
            List<double> values = new List<double>();
            values.Add(detail.misc1_value);
            values.Add(detail.misc2_value);
            values.Add(detail.misc3_value);
            values.Add(detail.document_misc1_value);
            values.Add(detail.document_misc2_value);
            values.Add(detail.document_misc3_value);
            amount = detail.amount;
            for (int i = 0; i < 6; i++)
            {
                // Zero values are skipped without looking up a setup, so they never change the
                // amount.
                if (values.Count > i && values[i] != 0)
                {
                    // A null setup, from a missing or short list, means the value is ignored.
                    ABBillingSetup setup = GetBillingSetup(billing_setup_item_wise, billing_setup_document_wise, i);
                    // Only charges with an empty posting_gl are folded into the line amount here;
                    // a charge that names its own ledger is left out of this amount.
                    if (setup != null && ABConvert.ToGuid(setup.posting_gl) == Guid.Empty)
                    {
                        // A Deduct value is applied as its absolute value, with a sign opposite to
                        // the line's sign. For example, a line of -100 with a deduct of 10 becomes
                        // -90. An Add value is added with whatever sign it has.
                        if (setup.add_deduct == ABBillSetupAddDeduct.Deduct)
                        {
                            // When detail.amount is exactly 0, the else branch runs, so the
                            // deduction is added as a positive value.
                            if(detail.amount > 0)
                                amount += -1 * Math.Abs(values[i]);
                            else
                                amount += Math.Abs(values[i]);
                        }
                        else
                            amount += values[i];
                    }
                }
            }
            
            // With inclusive tax style, detail.amount already contains the tax, so the tax is
            // taken out below. Reverse-charge invoices keep the full amount.
            if (invoice.tax_style == ABTaxStyle.Inclusive.GetHashCode())
            {
                //do not reduce gst if purchase/sales nature is reverse charge
                if (((VType == AbMenuMaster.PurchaseInvoice || VType == AbMenuMaster.DebitNote) && (invoice.gst_type == AbPurchaseGSTType.Reverse_charge_URD.GetHashCode() || invoice.gst_type == AbPurchaseGSTType.Reverse_charge_registered.GetHashCode()))
                    || ((VType == AbMenuMaster.SalesInvoice || VType == AbMenuMaster.CreditNote) && (invoice.gst_type == AbSalesGSTType.Reverse_charge_unregistered.GetHashCode() || invoice.gst_type == AbSalesGSTType.Reverse_charge_registered.GetHashCode())))
                { }
                else
                {
                    // Tax fields are converted with invoice.conversion_rate before subtracting, so
                    // that they are in the same currency as detail.amount and the misc values.
                    amount -= ABConvert.ToDocumentCurrency(detail.tax_amount, invoice.conversion_rate);
                    amount -= ABConvert.ToDocumentCurrency(detail.cess_amount, invoice.conversion_rate);
                    amount -= ABConvert.ToDocumentCurrency(detail.state_cess_amount, invoice.conversion_rate);
                    amount -= ABConvert.ToDocumentCurrency(detail.other_cess_amount, invoice.conversion_rate);
                }
            }
            // The promo (or coupon) discount lowers the line, as it lowers the bill (BillCalulation):
            // the sales ledger takes what the customer is billed.
            amount += detail.amount > 0 ? -Math.Abs(detail.promo_discount_value) : Math.Abs(detail.promo_discount_value);
            // This type list differs from the one above: it adds ImportPurchaseInvoice and
            // PurchaseReturn and leaves out DebitNote. A purchase with inclusive style and this
            // flag therefore loses its tax and then gets it back, while an exclusive one gains the
            // tax on top of the line.
            if ((VType == AbMenuMaster.PurchaseInvoice || VType == AbMenuMaster.ImportPurchaseInvoice || VType == AbMenuMaster.PurchaseReturn)
                && detail.misc_item_properties != null && detail.misc_item_properties.gst_input_not_applicable)
            {
                amount += ABConvert.ToDocumentCurrency(detail.tax_amount, invoice.conversion_rate);
                amount += ABConvert.ToDocumentCurrency(detail.cess_amount, invoice.conversion_rate);
                amount += ABConvert.ToDocumentCurrency(detail.state_cess_amount, invoice.conversion_rate);
                amount += ABConvert.ToDocumentCurrency(detail.other_cess_amount, invoice.conversion_rate);
            }

            // The sign follows detail.amount, so return lines stay negative for the caller.
            return amount;
        }

        /// <summary>
        /// Picks the ledger, and for some cases the party, that a sales or purchase line posts to.
        /// The first matching rule wins. Contract payment stages use stage-specific default
        /// ledgers. Next, purchase invoices with stock posted on GRN and sales invoices with stock
        /// posted on delivery note use the party not-invoiced ledgers when that document's clearing
        /// option applies. Every other case uses detail.posting_gl with no party.
        /// </summary>
        static LedgerParty GetSalesPurchaseGL(APIExtendedData apiData, AbMenuMaster VType, AbIInvoice invoice, AbItemDetail detail)
        {            
            // The party stays empty unless a contract or clearing branch sets it.
            LedgerParty result = new LedgerParty();
            AbISalesSetup salesSetup = ServerStatic.GetCompanySalesSetup(apiData);
            AbIPurchaseSetup purchaseSetup = ServerStatic.GetCompanyPurchaseSetup(apiData);
            AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            // Contract handling runs only when the sales setup does not Skip contract invoices and
            // the invoice has a payment stage.
            if (VType == AbMenuMaster.SalesInvoice && salesSetup.sales_invoice_against_contract != ABInvoiceAgainstContract.Skip && invoice.payment_stage != ABPaymentStageOption.None)
            {
                // If payment_stage is none of the four stages listed, no ledger is set, yet the
                // party below is still set.
                if (invoice.payment_stage == ABPaymentStageOption.Advance)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyContractAdv));
                else if (invoice.payment_stage == ABPaymentStageOption.LessAdvance)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyContractprenLess));
                else if (invoice.payment_stage == ABPaymentStageOption.Additional)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyContractAdditionalBill));
                else if (invoice.payment_stage == ABPaymentStageOption.Retention)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyContractRetention));

                // The party is set for every contract stage, so these default ledgers are posted
                // with a party.
                result.party.SetValue(invoice.party);
            }
            else if (VType == AbMenuMaster.PurchaseInvoice && purchaseSetup.purchase_invoice_against_contract != ABInvoiceAgainstContract.Skip && invoice.payment_stage != ABPaymentStageOption.None)
            {
                // This mirrors the sales branch, using the supplier contract default ledgers.
                if (invoice.payment_stage == ABPaymentStageOption.Advance)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.SupplierContractAdv));
                else if (invoice.payment_stage == ABPaymentStageOption.LessAdvance)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.SupplierContractprenLess));
                else if (invoice.payment_stage == ABPaymentStageOption.Additional)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.SupplierContractAdditionalBill));
                else if (invoice.payment_stage == ABPaymentStageOption.Retention)
                    result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.SupplierContractRetention));

                // As on the sales side, the invoice party goes with the contract ledger.
                result.party.SetValue(invoice.party);
            }
            else if (VType == AbMenuMaster.PurchaseInvoice && invoice.payment_stage == ABPaymentStageOption.None && purchaseSetup.stock_posting == ABPurchaseStockPostingOn.GRN &&
                ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.GRN).IsApplicable(ABAdditionalFinancialPosting.ClearingNotUpdated))
            {
                //grn for party instead of goods in transit
                result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyGrnNotInvoiced));
                // The GRN clearing option is read from the GRN document setup, not from the
                // purchase invoice setup.
                result.party.SetValue(invoice.party);
            }
            else if (VType == AbMenuMaster.SalesInvoice && invoice.payment_stage == ABPaymentStageOption.None && salesSetup.stock_posting == ABSalesStockPostingOn.DeliveryNote &&
                ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.DeliveryNote).IsApplicable(ABAdditionalFinancialPosting.DispatchClearingNotUpdated))
            {
                //delivery note for party instead of goods dispatched but not yet invoice
                result.ledger.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.PartyDeliveryNoteNotInvoiced));
                // The delivery note document setup decides this case, and its rule applies only to
                // invoices without a payment stage.
                result.party.SetValue(invoice.party);
            }
            else
                result.ledger.SetValue(detail.posting_gl);

            // The caller gets a fresh LedgerParty each time, so changing it does not touch any
            // setup object.
            return result;
        }

        /// <summary>
        /// Merges postings that Equals reports as equal, unless either posting has
        /// always_seperate_row set. Amounts on the same side are added and amounts on the opposite
        /// side are subtracted. Example: Debit 100 and Credit 30 become Debit 70, while Debit 30
        /// and Credit 100 net to -70 and become Credit 70. A net amount of 0 drops the row. The
        /// input list is not changed, because each result is a new posting filled by CopyFrom.
        /// </summary>
        static List<AbIFinancialPosting> ClubSameLedger(List<AbIFinancialPosting> lstPosting)
        {
            List<AbIFinancialPosting> lstNewPosting = new List<AbIFinancialPosting>();
            // Holds the indices already merged or emitted, so that each input posting counts
            // toward exactly one result row.
            List<int> processedIndex = new List<int>();
            try
            {
                for (int i = 0; i < lstPosting.Count; i++)
                {
                    if (!processedIndex.Contains(i))
                    {
                        AbIFinancialPosting posting = new AbIFinancialPosting();
                        posting.CopyFrom(lstPosting[i]);
                        processedIndex.Add(i);
                        // The inner loop starts at 0 but skips processed indices, which include i
                        // itself, so earlier unmatched rows are already excluded.
                        for (int j = 0; j < lstPosting.Count; j++)
                        {
                            // Equality is checked against the original posting at i, not against
                            // the running total, so every member of a group must be equal to that
                            // first row.
                            if (!processedIndex.Contains(j) && lstPosting[i].Equals(lstPosting[j]) && !lstPosting[i].always_seperate_row && !lstPosting[j].always_seperate_row)
                            {
                                // The side is compared with the running posting, whose side stays
                                // that of row i until the flip after the loop.
                                if (posting.debit_credit == lstPosting[j].debit_credit)
                                {
                                    posting.amount += lstPosting[j].amount;
                                    posting.cur_amount += lstPosting[j].cur_amount;
                                }
                                else
                                {
                                    posting.amount -= lstPosting[j].amount;
                                    posting.cur_amount -= lstPosting[j].cur_amount;
                                }
                                processedIndex.Add(j);
                            }
                        }
                        // Only amount decides whether a row is dropped, so a row whose amount nets
                        // to 0 is dropped whatever its cur_amount.
                        if(posting.amount != 0)
                        {
                            // A negative net means the other side won. The side is reversed and
                            // both amounts are made positive, so every returned row has a
                            // non-negative amount.
                            if(posting.amount < 0)
                            {
                                posting.debit_credit = ABConvertBusiness.ReverseDebitCredit(posting.debit_credit);
                                posting.amount = Math.Abs(posting.amount);
                                posting.cur_amount = Math.Abs(posting.cur_amount);
                            }
                            lstNewPosting.Add(posting);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // On any exception the error is logged and null is returned instead of a list, so
                // callers must check for null.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return null;
            }
            return lstNewPosting;
        }

        //add round off to balance the debit and credit
        static ABServiceRetObject AddRoundOff(APIExtendedData apiData, AbMenuMaster vtype, List<AbIFinancialPosting> lstPosting)
        {
            // Each posting is rounded to 3 decimals before it is summed, so sub-thousandth
            // differences never count as an imbalance.
            double debit = 0, credit = 0;
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            switch (vtype)
            {
                // Stock transfer, production, issue and break bulk vouchers skip the balance check
                // entirely and always return OK.
                case AbMenuMaster.StockTransferOut:
                case AbMenuMaster.StockTransferIn:
                case AbMenuMaster.Production:
                case AbMenuMaster.Issue:
                case AbMenuMaster.BreakBulk:
                    break;
                default:
                    foreach (AbIFinancialPosting posting in lstPosting)
                    {
                        if (posting.debit_credit == AbDebitCredit.Debit)
                            debit += Math.Round(posting.amount, 3);
                        else
                            credit += Math.Round(posting.amount, 3);
                    }
                    // A positive diff means debits exceed credits.
                    double diff = Math.Round(debit - credit, 3);
                    if (diff != 0)
                    {
                        // A gap of 1 or more is treated as a real imbalance and returns an error
                        // that shows both totals, without adding any row.
                        if (Math.Round(Math.Abs(diff), 3) >= 1)
                        {
                            string message = "Debit credit not equal [DebitTotal : " + debit + ", CreditTotal : " + credit + "]";
                            return new ABServiceRetObject(APIReturnCode.ERROR, message);
                        }
                        else
                        {
                            // For a smaller gap, one round-off posting closes it. Example: debits
                            // 100.40 and credits 100.00 give diff 0.4, which becomes a 0.4 credit
                            // to the RoundOff default ledger. A negative diff is passed to
                            // SetAmount as it is, with the Credit side.
                            AbIFinancialPosting posting = new AbIFinancialPosting();
                            posting.gl.id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.RoundOff).id;
                            // lstPosting cannot be empty here, because a non-zero diff needs at
                            // least one posting, so index 0 exists.
                            posting.contra_glid = lstPosting[0].gl.id;
                            posting.SetAmount(diff, 1, AbDebitCredit.Credit, ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code);
                            // If no RoundOff default ledger is set, its id is not a valid GUID, so
                            // the row is not added and OK is still returned.
                            if (AbValidateData.IsValidGUID(posting.gl.id))
                                lstPosting.Add(posting);
                        }
                    }
                    break;
            }
            // OK is returned with an empty message, both after a round-off row is added and when
            // no row was needed.
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        //to add attribute values in posting
        static ABServiceRetObject CheckAttributeLedger(APIExtendedData apiData, List<AbIFinancialPosting> lstPosting, List<AbIIDValue> lstAttributes, DataSet dsLedger, List<AbItemDetail> item_detail)
        {
            // With no document attributes at all, nothing is checked or cleared, not even required
            // ones.
            if (lstAttributes == null || lstAttributes.Count <= 0 || lstPosting == null || lstPosting.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.OK, "");//we do not have any attributes

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbIInventorySetup inventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);
            // Postings are changed in place. If one posting fails, the method returns at once, and
            // the postings before it keep their new values.
            foreach (AbIFinancialPosting posting in lstPosting)
            {
                // The ledger row is looked up by gl id in dsLedger, and only the first match is
                // used.
                DataRow[] dr = dsLedger.Tables[0].Select("id = '" + posting.gl.id + "'");
                // If the ledger does not track project attributes, all four project ids are
                // cleared, so none are stored against it.
                if (!ABConvert.ToBool(dr[0]["project_attribute_tracking"]))
                {
                    posting.project_id = "";
                    posting.work_order_id = "";
                    posting.site_id = "";
                    posting.project_activity_id = "";
                }
                else
                {
                    //project
                    if (ABConvert.ToGuid(posting.project_id) == Guid.Empty)
                    {
                        // lstAttributes is positional: entries 0 to 4 are the five document
                        // attributes, and 5, 6, 7 and 8 are project, work order, site and project
                        // activity. A shorter list simply gives no value for that slot.
                        if (lstAttributes.Count >= 6)
                            posting.project_id = lstAttributes[5].id;
                        // Fallback for non-inventory postings: the first item line that has a
                        // project supplies it. Inventory postings never take a project from the
                        // item lines.
                        if (ABConvert.ToGuid(posting.project_id) == Guid.Empty && item_detail != null && !posting.inventory_item)
                        {
                            foreach (AbItemDetail detail in item_detail)
                            {
                                if (ABConvert.ToGuid(detail.project.id) != Guid.Empty)
                                {
                                    posting.project_id = detail.project.id;
                                    break;
                                }
                            }
                        }
                        // A ledger that tracks projects cannot be posted without a project, so the
                        // whole check fails here.
                        if (ABConvert.ToGuid(posting.project_id) == Guid.Empty)
                            return new ABServiceRetObject(APIReturnCode.LEDGER_ATTRIBUTE_MISSING, posting.gl.name + " Ledger required Project Attribute missing ");
                    }
                    //work order
                    if (!inventorySetup.IsApplicable(AbProjectMaterialCostTracking.Work_order))
                        posting.work_order_id = "";
                    else if (ABConvert.ToGuid(posting.work_order_id) == Guid.Empty)
                    {
                        // A work order is required only when the inventory setup applies work
                        // order tracking; otherwise the id was just cleared. The fill order is the
                        // same as for project: document slot 6, then the first item line.
                        if (lstAttributes.Count >= 7)
                            posting.work_order_id = lstAttributes[6].id;
                        if (ABConvert.ToGuid(posting.work_order_id) == Guid.Empty && item_detail != null && !posting.inventory_item)
                        {
                            foreach (AbItemDetail detail in item_detail)
                            {
                                if (ABConvert.ToGuid(detail.work_order.id) != Guid.Empty)
                                {
                                    posting.work_order_id = detail.work_order.id;
                                    break;
                                }
                            }
                        }
                        // This error is reached only when work order tracking applies and neither
                        // source gave a value.
                        if (ABConvert.ToGuid(posting.work_order_id) == Guid.Empty)
                            return new ABServiceRetObject(APIReturnCode.LEDGER_ATTRIBUTE_MISSING, posting.gl.name + " Ledger required Work Order Attribute missing ");
                    }

                    //site
                    if (!inventorySetup.IsApplicable(AbProjectMaterialCostTracking.Site))
                        posting.site_id = "";
                    else if (ABConvert.ToGuid(posting.site_id) == Guid.Empty)
                    {
                        // Site follows the same order, with document slot 7 and then the first
                        // item line that has a site.
                        if (lstAttributes.Count >= 8)
                            posting.site_id = lstAttributes[7].id;
                        if (ABConvert.ToGuid(posting.site_id) == Guid.Empty && item_detail != null && !posting.inventory_item)
                        {
                            foreach (AbItemDetail detail in item_detail)
                            {
                                if (ABConvert.ToGuid(detail.site.id) != Guid.Empty)
                                {
                                    posting.site_id = detail.site.id;
                                    break;
                                }
                            }
                        }
                        // This error is reached only when site tracking applies and no site was
                        // found.
                        if (ABConvert.ToGuid(posting.site_id) == Guid.Empty)
                            return new ABServiceRetObject(APIReturnCode.LEDGER_ATTRIBUTE_MISSING, posting.gl.name + " Ledger required Site Attribute missing ");
                    }

                    //project activity
                    if (!inventorySetup.IsApplicable(AbProjectMaterialCostTracking.Project_activity))
                        posting.project_activity_id = "";
                    else if (ABConvert.ToGuid(posting.project_activity_id) == Guid.Empty)
                    {
                        // Project activity uses document slot 8, then the first item line that has
                        // one.
                        if (lstAttributes.Count >= 9)
                            posting.project_activity_id = lstAttributes[8].id;
                        if (ABConvert.ToGuid(posting.project_activity_id) == Guid.Empty && item_detail != null && !posting.inventory_item)
                        {
                            foreach (AbItemDetail detail in item_detail)
                            {
                                if (ABConvert.ToGuid(detail.project_activity.id) != Guid.Empty)
                                {
                                    posting.project_activity_id = detail.project_activity.id;
                                    break;
                                }
                            }
                        }
                        // This error is reached only when project activity tracking applies and
                        // none was found.
                        if (ABConvert.ToGuid(posting.project_activity_id) == Guid.Empty)
                            return new ABServiceRetObject(APIReturnCode.LEDGER_ATTRIBUTE_MISSING, posting.gl.name + " Ledger required Project Activity Attribute missing ");
                    }
                }

                //attribute
                for (int i = 1; i <= 5; i++)
                {
                    // Attribute i is filled only when the finance setup enables it, the ledger row
                    // marks attributeN_applicable, the posting has that slot and the slot is still
                    // empty. Values already on the posting are never overwritten.
                    if (financeSetup.ledger_document_attribute != null && financeSetup.ledger_document_attribute.Count >= i && financeSetup.ledger_document_attribute[i - 1].is_applicable
                        && ABConvert.ToBool(dr[0]["attribute" + i + "_applicable"]) && posting.attributes.Count >= i && ABConvert.ToGuid(posting.attributes[i-1].id) == Guid.Empty)
                    {
                        //not blank
                        if (!financeSetup.ledger_document_attribute[i - 1].allow_blank)
                        {
                            // For an attribute that does not allow blanks, a missing or empty
                            // document value fails the whole voucher.
                            if (lstAttributes.Count < i || ABConvert.ToGuid(lstAttributes[i - 1].id) == Guid.Empty)
                                return new ABServiceRetObject(APIReturnCode.LEDGER_ATTRIBUTE_MISSING, posting.gl.name + " Ledger required attribute missing ");
                        }
                        // When blank is allowed, lstAttributes may hold fewer than i entries, and
                        // the attribute is then left blank.
                        if (lstAttributes.Count >= i)
                            posting.attributes[i - 1].SetValue(lstAttributes[i - 1]);
                    }
                }
            }

            // OK is returned only after every posting has passed the checks.
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        //used to check if budget is exceeded
        static ABServiceRetObject CheckBudget(APIExtendedData apiData, List<AbIFinancialPosting> lstPosting, DataSet dsLedger, string location_id, string vdate, string vid)
        {
            // An empty or null posting list passes, and no setup is read.
            if(lstPosting == null || lstPosting.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.OK, ""); //we do not have any posting
            AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            // The whole check is skipped when the finance setup does not require budgets.
            if (!financeSetup.IsBudgetRequired())
                return new ABServiceRetObject(APIReturnCode.OK, ""); //budget not required
            string query = "";
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            AbIInventorySetup inventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);
            AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            // In warning mode, messages are built up here and returned with an OK code.
            string ret = "";
            foreach (AbIFinancialPosting posting in lstPosting)
            {
                if (posting.debit_credit != AbDebitCredit.Debit) //balancesheet and other credit ledger no head only debit for expense
                    continue;
                DataSet ds = null;
                // Postings whose ledger is not found in dsLedger are skipped rather than failed.
                DataRow[] foundRows = dsLedger.Tables[0].Select("id = '" + posting.gl.id + "'");
                if (foundRows == null || foundRows.Length <= 0)
                    continue;
                DataRow dr = foundRows[0];
                // Only ledgers flagged with check_budget are checked.
                if (ABConvert.ToInt32(dr["check_budget"]) == 0)
                    continue;
                // Company mode: the budget is the sum of allocations for this ledger whose from
                // and to dates cover the voucher date, narrowed to the branch when the company is
                // multi-location. The balance is the net debit of approved transactions up to that
                // date, leaving out this voucher's own vid, so that editing it does not count it
                // twice.
                if (financeSetup.budget_exceed_control == ABBudgetExceedControl.Company)
                {
                    string branch = "";
                    if (generalSetup.is_multi_location && ABConvert.ToGuid(location_id) != Guid.Empty)
                        branch = " and branch_id = '" + ABConvert.ToGuid(location_id) +"'";
                    // The date literal is quoted as yyyy-MM-dd, or written as #MM/dd/yyyy# in
                    // invariant culture when the service runs in MDB mode.
                    string dateString = "'" + ABConvert.ToDateTimeFromString(vdate).ToString("yyyy-MM-dd") + "'";
                    if (offlineparameters.isMDBDataModeforService()) dateString = "#" + ABConvert.ToDateTimeFromString(vdate).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#";
                    ds = FABDataService.GetMisc(apiData, "select " +
                    " (select sum(amount) from con_budget_allocation where gl_id = L.id " + branch + " and from_date <= " + dateString + " and to_date >= " + dateString + ") as budget, " +
                    " (select sum(case when debit_credit = " + ((int)AbDebitCredit.Debit).ToString() + " then amount else -amount end) from et_transaction_master tm where tm.gl_id = L.id " + branch + " and vdate <= " + dateString + " and vid <> '" + ABConvert.ToGuid(vid) + "' and ifnull(tm.approval_status,0) = 1) as balance " +
                        " from mst_ledger l " +
                        " where l.enterprise_id = '" + apiData.enterprise_id + "' and l.company_id = '" + apiData.company_id + "' and l.id = '" + ABConvert.ToGuid(posting.gl.id) + "' "
                        , DatabaseType.Online, out query, true);
                }
                else if (financeSetup.budget_exceed_control == ABBudgetExceedControl.Group || financeSetup.budget_exceed_control == ABBudgetExceedControl.Project_Site)
                {
                    // Group and Project_Site modes compare budgets by ledger group and project, so
                    // ledgers without project tracking are skipped.
                    if (ABConvert.ToInt32(dr["project_attribute_tracking"]) == 0)
                        continue; //this ledger does not have project attributes
                    string attributeCond = "";
                    // The project filter always applies. The site filter is added only in
                    // Project_Site mode, and only when site tracking applies.
                    attributeCond += " and ifnull(project_id, '') = '" + ABConvert.ToGuid(posting.project_id) + "'";
                    if (inventorySetup.IsApplicable(AbProjectMaterialCostTracking.Site) && financeSetup.budget_exceed_control == ABBudgetExceedControl.Project_Site)
                        attributeCond += " and ifnull(site_id, '') = '" + ABConvert.ToGuid(posting.site_id) + "'";
                    // Here the budget is the allocation held on the ledger's parent group, not on
                    // the ledger itself. The balance adds up approved transactions of all ledgers
                    // in that group, with no date limit, again leaving out this voucher.
                    ds = FABDataService.GetMisc(apiData, "select " +
                        " (select amount from con_budget_allocation where gl_id = l.under_ledger_group_id " + attributeCond + ") as budget, " +
                        " (select sum(case when debit_credit = " + ((int)AbDebitCredit.Debit).ToString() + " then amount else -amount end) from et_transaction_master tm left outer join mst_ledger on mst_ledger.id = tm.gl_id where mst_ledger.under_ledger_group_id = L.under_ledger_group_id " + attributeCond + " and vid <> '" + ABConvert.ToGuid(vid) + "' and ifnull(tm.approval_status,0) = 1) as balance " +
                            " from mst_ledger l " +
                            " where l.enterprise_id = '" + apiData.enterprise_id + "' and l.company_id = '" + apiData.company_id + "' and l.id = '" + ABConvert.ToGuid(posting.gl.id) + "' "
                            , DatabaseType.Online, out query, true);
                }
                // When budget_exceed_control matches neither mode, ds stays null, and no
                // comparison is made unless the check below accepts it.
                if (!IsNotValidDataSet(ds))
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    // Exceeded means budget > 0 and budget < balance + posting amount. Example:
                    // budget 1000, balance 950 and posting 80 give 1030, which is over. A budget
                    // of 0 or a missing budget means no limit.
                    if (ABConvert.ToDouble(row["budget"]) > 0 && ABConvert.ToDouble(row["budget"]) < ABConvert.ToDouble(row["balance"]) + posting.amount)
                    {
                        // Prohibit mode fails at the first ledger that goes over. Other modes
                        // append the message with no separator and go on.
                        if (financeSetup.budget_action == ABBudgetActionType.Prohibit)
                            return new ABServiceRetObject(APIReturnCode.ERROR, ABConvert.ToString(dr["name"]) + " Ledger going beyond budget " + ABConvert.ToDouble(row["budget"]));
                        else
                            ret += (ABConvert.ToString(dr["name"]) + " Ledger going beyond budget " + ABConvert.ToDouble(row["budget"]));
                    }
                }
            }
            // The code is OK even when ret holds warnings, so callers must read the message to see
            // them.
            return new ABServiceRetObject(APIReturnCode.OK, ret);
        }

        //prohibit negative cash
        static ABServiceRetObject CheckForNegativeCash(APIExtendedData apiData, List<AbIFinancialPosting> lstPosting, string cash_gl_ids, string vid)
        {
            // With no cash ledgers configured, the check passes at once.
            if (string.IsNullOrWhiteSpace(cash_gl_ids))
                return new ABServiceRetObject(APIReturnCode.OK, "");//no cash gl

            //find the gl amount affected in this invoice
            Dictionary<string, double> dicToCheckAmount = new Dictionary<string, double>();
            AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            foreach (AbIFinancialPosting posting in lstPosting)
            {
                // cash_gl_ids is one string, and membership is a substring match on the ledger id.
                // Only non-debit postings, which reduce cash, are summed per ledger.
                if (cash_gl_ids.Contains(posting.gl.id) && posting.debit_credit != AbDebitCredit.Debit)
                {
                    if (!dicToCheckAmount.ContainsKey(posting.gl.id))
                        dicToCheckAmount.Add(posting.gl.id, 0);
                    dicToCheckAmount[posting.gl.id] += posting.amount;
                }
            }
            // A voucher that credits no cash ledger needs no database query.
            if (dicToCheckAmount.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.OK, "");//no cash gl

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
            string query = string.Empty;
            // The cash id string is put into the query text as it is. The parent company chain is
            // passed too, and vid leaves this voucher out of the balance.
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCashLedgerBalance, out query,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, cash_gl_ids),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.ReplaceInQuery, FABDataService.GetRecursiveParentCompany(apiData, generalSetup.parent_company_id))
            );
            // An empty result is treated as a negative balance, not as a pass.
            if (ABConvert.IsEmptyDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.ERROR, "Cash balance going negative");
            foreach (string gl_id in dicToCheckAmount.Keys)
            {
                // Each credited ledger is compared with the first balance row for its gl_id.
                DataRow dr = ds.Tables[0].Select("gl_id = '" + gl_id + "'")[0];
                // The check fails only when this voucher's credits are greater than the debit
                // balance. Example: a balance of 500 with credits of 600 fails, while credits of
                // exactly 500 pass.
                if (dicToCheckAmount[gl_id] > ABConvert.ToDouble(dr["debit_balance"]))
                    return new ABServiceRetObject(APIReturnCode.ERROR, "Cash balance " + ABConvert.ToDouble(dr["debit_balance"]) + " for ledger: "+ ABConvert.ToString(dr["gl_name"]) + ", now going negative");
            }
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Returns five flags, one per document attribute of the ledger. All five stay false when
        /// dsLedger is invalid or has no row for gl_id, and a flag is true only when its column
        /// value is exactly 1.
        /// </summary>
        static List<bool> GetAttributeApplicable(string gl_id, DataSet dsLedger)
        {
            List<bool> ret = new List<bool> { false, false, false, false, false };
            if (!IsNotValidDataSet(dsLedger))
            {
                DataRow[] ledgerRows = dsLedger.Tables[0].Select("ID = '" + gl_id + "'");
                if (ledgerRows != null && ledgerRows.Length > 0)
                {
                    ret[0] = ABConvert.ToInt32(ledgerRows[0]["attribute1_applicable"]) == 1;
                    ret[1] = ABConvert.ToInt32(ledgerRows[0]["attribute2_applicable"]) == 1;
                    ret[2] = ABConvert.ToInt32(ledgerRows[0]["attribute3_applicable"]) == 1;
                    ret[3] = ABConvert.ToInt32(ledgerRows[0]["attribute4_applicable"]) == 1;
                    ret[4] = ABConvert.ToInt32(ledgerRows[0]["attribute5_applicable"]) == 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps one of the six misc indices to its setup: 0 to 2 read the item-wise list at i, and
        /// 3 to 5 read the document-wise list at i-3. For example, i = 4 returns document-wise
        /// entry 1. A null or short list gives null.
        /// </summary>
        static ABBillingSetup GetBillingSetup(List<ABBillingSetup> billing_setup_item_wise, List<ABBillingSetup> billing_setup_document_wise, int i)
        {
            if (i < 3)
            {
                if (billing_setup_item_wise == null || billing_setup_item_wise.Count <= i)
                    return null;
                return billing_setup_item_wise[i];
            }
            else
            {
                if (billing_setup_document_wise == null || billing_setup_document_wise.Count <= i-3)
                    return null;
                return billing_setup_document_wise[i - 3];
            }
        }

        /// <summary>
        /// Returns the rate from currency_code to the parent company's base currency for
        /// consolidation. The rate is 1 when the chart of accounts is not taken from a parent, when
        /// there is no parent, or when the currencies match. The lookups run in order: the parent's
        /// own rate table for effective_from, then the static currency_rate table for that exact
        /// day in either direction, then the CurrencyConv lookup.
        /// </summary>
        static double GetConsolidateConversionRate(APIExtendedData apiData, string currency_code, string effective_from)
        {
            AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            if (!generalSetup.coa_from_parent_company || ABConvert.ToGuid(generalSetup.parent_company_id) == Guid.Empty)
                return 1;
            string query = "";
            DataSet ds = FABDataService.GetMisc(apiData, "select base_currency_code from con_setup_general " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + generalSetup.parent_company_id + "'", DatabaseType.Online, out query, true);
            // If the parent's general setup cannot be read, the rate is 1.
            if (IsNotValidDataSet(ds))
                return 1;
            string parent_cur_code = ABConvert.ToString(ds.Tables[0].Rows[0]["base_currency_code"]);
            // An empty parent currency, or the same code as currency_code, needs no conversion.
            if (string.IsNullOrWhiteSpace(parent_cur_code) || parent_cur_code == currency_code)
                return 1;
            ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCurrencyConversionRate, out query,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, generalSetup.parent_company_id),
                new QueryParamML(ParamTypeML.Date, effective_from),
                new QueryParamML(ParamTypeML.String, currency_code));
            if (!IsNotValidDataSet(ds))
            {
                double ret = ABConvert.ToDouble(ds.Tables[0].Rows[0]["rate"]);
                // A stored rate of 0 counts as missing, so the search goes on to the static table.
                if (ret != 0)
                    return ret;
            }
            string from_cur_code = currency_code;
            string to_cur_code = parent_cur_code;
            // Quotes are doubled so that the codes stay inside their SQL string literals.
            string from_cur_sql = (from_cur_code ?? "").Replace("'", "''");
            string to_cur_sql = (to_cur_code ?? "").Replace("'", "''");
            //get this date currency conversion
            DateTime dt = ABConvert.ToDateTimeFromString(effective_from);
            // The static table is read with no apiData, and the day is matched through its year,
            // month and day parts.
            ds = FABDataService.GetMisc(null, "select from_cur_code, to_cur_code, rate " +
                " from currency_rate " +
                " where year(dated) = " + dt.Year + " and month(dated) = " + dt.Month + " and day(dated) = " + dt.Day +
                " and ((from_cur_code = '" + from_cur_sql + "' and to_cur_code = '" + to_cur_sql + "') OR (from_cur_code = '" + to_cur_sql + "' and to_cur_code = '" + from_cur_sql + "')) "
                , DatabaseType.Static, out query, true);
            if (!IsNotValidDataSet(ds))
            {
                DataRow dr = ds.Tables[0].Rows[0];
                // A row stored in the requested direction is used as it is; a reversed row gives
                // the reciprocal. Example: a stored USD to INR rate of 80, asked as INR to USD,
                // gives 1/80 = 0.0125.
                if (ABConvert.ToString(dr["from_cur_code"]) == from_cur_code)
                    return ABConvert.ToDouble(dr["rate"]);
                return 1 / ABConvert.ToDouble(dr["rate"]);
            }
            //check internet
            double rate = CurrencyConv.GetCurrencyConversion(from_cur_code, to_cur_code);
            // Only a rate other than 1 is saved in the static table, dated effective_from. The
            // next lookup for that day then finds it there, while a result of exactly 1 is fetched
            // again each time.
            if (rate != 1)
            {
                //save the rate for next use
                List<SetDataInfo> lstQueries = new List<SetDataInfo>();
                lstQueries.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveCurrencyRateInEnterprise,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.String, from_cur_code, 5),
                    new QueryParamML(ParamTypeML.String, to_cur_code, 5),
                    new QueryParamML(ParamTypeML.DateTime, effective_from),
                    new QueryParamML(ParamTypeML.Decimal, rate)
                ));
                // The save runs without apiData on the static database, and the fetched rate is
                // returned either way.
                DataAccess.SetData(null, lstQueries);
            }
            return rate;
        }
    }
}
