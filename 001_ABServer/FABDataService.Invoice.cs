/*
 * Saves invoices of every kind by queuing parameterised writes into one list, lstSetData, in a
 * fixed order. SaveUpdate_Invoice sends types kept in the delivery or material-adjustment tables
 * to their own savers by copying the invoice through JSON; SaveInvoice handles the rest.
 * SaveInvoice fills missing parts with empty values, runs the shared transaction checks, settles
 * item properties, bundles, charges and tax, then checks stock balances and queues the header,
 * lines, links and line details. It returns at the first failed step, then queues the stock, bill,
 * TDS, financial and transaction-list postings. SaveBillOutstanding and SaveTDSPosting also serve
 * payments and vouchers: they take the document as object, choose a branch by its type, and read
 * other kinds' fields by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using Newtonsoft.Json;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// Invoices of every kind (sales, purchase, their returns, debit and credit notes, service
    /// and expense bills, proforma), saved as the given SaveUpdate_Delivery saves a delivery: the
    /// common checks, item properties and bundles, charges and taxes, the balance checks, the
    /// header and lines, the line details, then the stock, bill, TDS and financial postings.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Common

        /// <summary>
        /// Lists of five (udf values, ledger attributes, line attributes) that the positional rows
        /// read by index.
        /// </summary>
        private static void PadToFive<T>(List<T> list, Func<T> make)
        {
            while (list.Count < 5) list.Add(make());
        }

        /// <summary>
        /// Decides by the enum member's name, lower-cased and searched for "return", "credit_note",
        /// "creditnote", "debit_note" or "debitnote"; SalesReturn becomes "salesreturn" and
        /// matches, so renaming a member changes the result.
        /// </summary>
        private static bool IsReturnOrNote(AbMenuMaster VType)
        {
            // Decides by the enum member's name; SalesReturn becomes "salesreturn" and matches
            // "return". Renaming a member changes the result.
            string name = VType.ToString().ToLowerInvariant();
            return name.Contains("return") || name.Contains("credit_note") || name.Contains("creditnote") || name.Contains("debit_note") || name.Contains("debitnote");
        }

        /// <summary>
        /// The side the party of a bill stands on: a sale (or a debit note to a customer) makes the
        /// customer owe (debit); a purchase makes the company owe the vendor (credit); returns and
        /// notes turn the side of their kind round (but a credit note to a vendor, which credits it as a purchase does, and a debit note to a customer), and a stock
        /// transfer in stands the other way round from one out (as its posting).
        /// </summary>
        internal static AbDebitCredit GetPartyDebitCredit(AbMenuMaster VType)
        {
            // Purchase types start on credit; every other type, sales or neither, starts on debit.
            AbDebitCredit side = VType.GetSalesOrPurchase() == AbSalesPurchase.Purchase ? AbDebitCredit.Credit : AbDebitCredit.Debit;
            // A return or note flips the starting side, except the two note types named here.
            // SalesReturn goes from debit to credit, PurchaseCreditNote keeps purchase's credit,
            // and StockTransferIn is flipped whatever its kind.
            return (IsReturnOrNote(VType) && VType != AbMenuMaster.PurchaseCreditNote && VType != AbMenuMaster.DebitNote) || VType == AbMenuMaster.StockTransferIn ? ABConvertBusiness.ReverseDebitCredit(side) : side;
        }

        #endregion

        #region Invoice

        /// <summary>
        /// Checks and saves an invoice with all its postings in one commit. calling_method names
        /// the operation the save comes from (an import, an integration), written to the log when
        /// the save fails; nesting_level is how deep the save sits inside another document's save
        /// (0 from a client).
        /// SaveEtInvoice: id, updated_at, enterprise_id, company_id, branch_id, warehouse_id,
        /// vtype, category_id, party_id, party_email, salesman_id, prefix, num, suffix, vno,
        /// vdate, ref_no, ref_date, agent_id, billing_address, party_gst_no,
        /// party_contact_person, shipping_address, remark, destination, shipping_mode,
        /// shipping_company_id, shipping_tracking_no, shipping_date, shipping_charges,
        /// vehicle_no, shipping_charge_type, document_through, port_of_landing,
        /// port_of_discharge, no_of_packet, weight, udf1..udf5, approval_status, custom_duty,
        /// cha, freight, other_expense, place_of_supply_id, gst_type, tax_style, currency_code,
        /// conv_rate, bill_value, item_misc1_total, item_misc2_total, item_misc3_total,
        /// taxable_total, tax_amount_total, misc1_rate, misc1_value, misc2_rate, misc2_value,
        /// misc3_rate, misc3_value, round_off, bill_amount, cur_bill_amount, cess_amount_total,
        /// distance, eway_bill_no, eway_bill_date, eway_valid_upto, state_cess_amount_total,
        /// port_address, port_id, shipping_address_id, eway_cancel_date,
        /// ledger_attribute1_id..ledger_attribute5_id (the delivery's columns, in its order),
        /// then due_date, payment_term_id, cash_bank_gl_id, jobcard_id, process_id, type,
        /// payment_stage, rcm_applicable, reason_for_issue_note, ref_vno, ag_bill_no,
        /// ag_bill_date, pick_pack_id, tds_gl_id, tds_section_id, tds_rate, tds_gross_amount,
        /// tds_amount, gst_tds_taxable, gst_tds_tax_rate, gst_tds_tax_amount, tally_id.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Invoice(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIInvoice invoice, string calling_method = "", int nesting_level = 0)
        {
            // A null invoice is refused before any work, outside the exception handler.
            if (invoice == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : invoice");
            }
            try
            {
                // A document kept in tr_delivery (a challan, a GRN) is saved as the delivery it is, one kept in tr_material_adjustment
                // (a material receipt) as the material adjustment (what the body left out takes their defaults).
                if (FABUtilityService.GetTableName(VType) == "tr_delivery")
                {
                    // The invoice goes through JSON with nulls left out, so fields are matched by
                    // name and those the invoice lacks take the delivery's defaults. If the JSON
                    // does not convert, the delivery saver receives null.
                    return SaveUpdate_Delivery(apiData, VType, is_new_mode, ABConvert.JsonToClass(typeof(AbIDelivery),
                        JsonConvert.SerializeObject(invoice, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })) as AbIDelivery);
                }
                if (FABUtilityService.GetTableName(VType) == "tr_material_adjustment")
                {
                    // As with deliveries, a material adjustment is rebuilt from the invoice's JSON
                    // with nulls left out, matching fields by name.
                    return SaveUpdate_MaterialAdjustment(apiData, VType, is_new_mode, ABConvert.JsonToClass(typeof(AbIMaterialAdjustment),
                        JsonConvert.SerializeObject(invoice, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })) as AbIMaterialAdjustment);
                }
                // Everything else is saved as an invoice proper; exceptions from any of the three
                // paths are logged below.
                return SaveInvoice(apiData, VType, is_new_mode, invoice);
            }
            catch (Exception ex)
            {
                // The caller and nesting level go into the log text only when a calling method was
                // given.
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message + (string.IsNullOrWhiteSpace(calling_method) ? "" : " (from " + calling_method + ", level " + nesting_level + ")"));
                // The client sees the method name and the exception message on two lines; the
                // caller context goes only into the log.
                return new ABServiceRetObject(APIReturnCode.Error, "SaveUpdate_Invoice" + Environment.NewLine + ex.Message);
            }
        }

        private static ABServiceRetObject SaveInvoice(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIInvoice invoice)
        {
            // Read once here and used later for the default warehouse, the effective rate's tax
            // status and the batch rule.
            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInformation basic = ServerStatic.GetCompanyBasicSetup(apiData);
            // A stock-updating type still moves no stock when its enum name is Proforma, compared
            // without regard to case; this flag gates every stock check and posting below.
            bool stock_document = IsStockUpdate(apiData, VType) && !string.Equals(VType.ToString(), "Proforma", StringComparison.OrdinalIgnoreCase);
            // A line whose stock its parent posted (a bill's line made from a challan's, a challan's from a bill's) moves and checks no batch, serial or barcode either
            // (its barcodes are kept, but the balances count only those of lines that moved stock).
            Func<AbItemDetail, bool> moves_stock = row => !FABStockPosting.AvoidPosting(apiData, VType, row, ServerStatic.GetCompanySalesSetup(apiData), ServerStatic.GetCompanyPurchaseSetup(apiData),
                ServerStatic.GetDocumentSetup(apiData, VType), invoice.payment_stage);

            // Missing sub-objects are replaced with empty ones before any field of them is read or
            // passed by ref, so later steps need not test for null.
            if (invoice.location == null) invoice.location = new AbIIDValue();
            if (invoice.warehouse == null) invoice.warehouse = new AbIIDValue();
            if (invoice.party == null) invoice.party = new AbIIDValue();
            if (invoice.category == null) invoice.category = new AbIIDValue();
            if (invoice.salesman == null) invoice.salesman = new AbIIDValue();
            if (invoice.agent == null) invoice.agent = new AbIIDValue();
            if (invoice.logistic == null) invoice.logistic = new AbILogistic();
            if (invoice.document_billing_charges == null) invoice.document_billing_charges = new AbIDocumentBillingCharges();
            if (invoice.tds_info == null) invoice.tds_info = new AbITDSInfo();
            if (invoice.item_detail == null) invoice.item_detail = new List<AbItemDetail>();
            if (invoice.udf_list == null) invoice.udf_list = new List<string>();
            if (invoice.ledger_attribute_list == null) invoice.ledger_attribute_list = new List<AbIIDValue>();
            // Pads the udf and ledger-attribute lists to five entries so the header can read index
            // 0 to 4; longer lists keep their extra entries, which are not written.
            PadToFive(invoice.udf_list, () => "");
            PadToFive(invoice.ledger_attribute_list, () => new AbIIDValue());
            // A blank or invalid warehouse falls back to the company's default warehouse.
            if (ABConvert.ToGuid(invoice.warehouse.id) == Guid.Empty)
            {
                invoice.warehouse.id = general.company_default_warehouse_id;
            }
            // A zero conversion rate is taken as 1, so amounts are stored as they are in the base
            // currency.
            if (invoice.conversion_rate == 0) invoice.conversion_rate = 1;

            // Every write of this save is queued here, by this method and by each helper it passes
            // the list to, in the order queued.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Starts as Open; the shared checks may change it through ref, and the value they
            // leave is stored on the header and every posting.
            AbApprovalStatus approval_status = AbApprovalStatus.Open;
            // The shared checks may change the mode, location, currency code, approval status and
            // voucher number through ref, and they may queue writes of their own.
            ABServiceRetObject retObj = DataValidationTransaction(apiData, VType, ref is_new_mode, invoice, invoice.vdate, invoice.id, invoice.document_billing_charges.bill_amount,
                ref invoice.location.id, "", invoice.category.id, invoice.party.id, "", invoice.cash_bank_gl == null ? "" : invoice.cash_bank_gl.id, ref invoice.currency_code,
                invoice.remark, invoice.common_property, ref approval_status, ref invoice.voucher_number, invoice.attachments, lstSetData, false, invoice.salesman.id, "");
            // Any code other than OK, including Success, stops the save with that result.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // Item properties first, then bundles, then the bill-wise charges over the final
            // lines, and the tax split last (as a delivery does).
            SetItemPropertyOnSave(apiData, VType, invoice.item_detail, invoice.vdate, null);
            // Bundles may replace the line list, so every later step works on the returned list.
            invoice.item_detail = ChangeItemDetailForBundleCase(apiData, invoice.id, VType, invoice.item_detail, lstSetData);
            // Bill-wise charges and the logistic overhead are spread over the lines after bundles
            // are expanded, and before the tax split below.
            DistributeBillWiseCharges(apiData, VType, invoice.document_billing_charges.misc1_value, invoice.document_billing_charges.misc2_value, invoice.document_billing_charges.misc3_value,
                invoice.logistic.GetTotalOverhead(), invoice.item_detail);
            // Sets the tax split of each line from the location, party, place of supply, GST type
            // and date; the delivery type passed is always DineIn.
            retObj = UpdateTaxInfo(apiData, VType, invoice.location.id, invoice.party.id, invoice.logistic.place_of_supply == null ? "" : invoice.logistic.place_of_supply.id,
                invoice.gst_type, invoice.vdate, invoice.item_detail, invoice.rcm_applicable, invoice.party_gst_no, AbPOSDeliveryType.DineIn);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

            // A reference number already used for the same party and location is refused; the
            // invoice's own id is passed so an edit does not clash with itself.
            retObj = IsReferenceNoDuplicate(apiData, VType, invoice.ref_no, invoice.vdate, invoice.location.id, invoice.party.id, invoice.id);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

            // The minimum-rate rule applies only to sales that are neither returns nor notes.
            if (VType.GetSalesOrPurchase() == AbSalesPurchase.Sales && !IsReturnOrNote(VType))
            {
                retObj = MinimumRateValidation(apiData, invoice.party.id, invoice.vdate, invoice.item_detail);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }
            // Non-stock documents skip every serial, batch and MRP check.
            if (stock_document)
            {
                // Duplicates inside this voucher are refused before the balance checks, and
                // serials are generated only after the serial balance passes.
                retObj = CheckDuplicateSerialNoInCurrentVoucher(apiData, invoice.item_detail);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
                // Serial and batch balances count only lines that move stock; lines whose stock a
                // parent document posted are left out.
                retObj = CheckSerialBasedBalance(apiData, VType, invoice.id, invoice.location.id, invoice.warehouse.id, invoice.party.id, invoice.vdate, invoice.item_detail.Where(moves_stock).ToList());
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
                AutoGenerateSerialNumber(apiData, VType, invoice.item_detail);
                // Batch balances are checked over the same lines that move stock.
                retObj = CheckBatchBalance(apiData, VType, invoice.id, invoice.location.id, invoice.warehouse.id, invoice.vdate, invoice.item_detail.Where(moves_stock).ToList());
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
                // The MRP stock check is given every line, not only those that move stock.
                retObj = CheckMRPStock(apiData, VType, invoice.location.id, invoice.id, invoice.item_detail);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }
            // A payment stage of None is checked as Pay.
            retObj = ValidateParentAdditional(apiData, VType, invoice.id, invoice.item_detail, invoice.payment_stage == ABPaymentStageOption.None ? ABPaymentStageOption.Pay : invoice.payment_stage);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            // Process quantities are checked with the mode, so an edit can be told apart from a
            // new entry.
            retObj = ValidateProcessQty(apiData, VType, invoice.id, invoice.item_detail, is_new_mode);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

            // On an edit the old lines are queued for deletion before the new header and lines, so
            // the rewrite replaces them; the order in the list matters.
            if (!is_new_mode)
            {
                QueueDetailDelete(apiData, SetQuerySubType.DeleteEtInvoiceDetail, invoice.id, lstSetData);
            }

            AbIDocumentBillingCharges c = invoice.document_billing_charges;
            AbILogistic l = invoice.logistic;
            // The rate used to turn foreign amounts into base-currency columns in the header and
            // lines.
            double conv = invoice.conversion_rate;
            // The TDS ledger and section need objects because the header reads their ids.
            if (invoice.tds_info.ledger == null) invoice.tds_info.ledger = new AbIIDValue();
            if (invoice.tds_info.section == null) invoice.tds_info.section = new AbIIDValue();
            // The values are positional and must keep the column order listed in the method's
            // summary. Bill value, item misc totals, misc values, round-off and bill amount are
            // converted to base currency; rates, taxable and tax totals and cess are stored as
            // given; the bill amount is also stored unconverted as the current-currency amount;
            // and a blank due date is stored as the voucher date.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtInvoice, new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, invoice.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, invoice.location.id),
                new QueryParamML(ParamTypeML.Guid, invoice.warehouse.id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, invoice.category.id),
                new QueryParamML(ParamTypeML.Guid, invoice.party.id),
                new QueryParamML(ParamTypeML.String, invoice.party_email, 200),
                new QueryParamML(ParamTypeML.Guid, invoice.salesman.id),
                new QueryParamML(ParamTypeML.String, invoice.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, invoice.voucher_number.num),
                new QueryParamML(ParamTypeML.String, invoice.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, invoice.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date, invoice.vdate),
                new QueryParamML(ParamTypeML.String, invoice.ref_no, 50),
                new QueryParamML(ParamTypeML.Date, invoice.ref_date),
                new QueryParamML(ParamTypeML.Guid, invoice.agent.id),
                new QueryParamML(ParamTypeML.String, invoice.billing_address, 200),
                new QueryParamML(ParamTypeML.String, invoice.party_gst_no, 50),
                new QueryParamML(ParamTypeML.String, invoice.party_contact_person, 50),
                new QueryParamML(ParamTypeML.String, invoice.shipping_address, 200),
                new QueryParamML(ParamTypeML.String, invoice.remark, 250),
                new QueryParamML(ParamTypeML.String, l.destination),
                new QueryParamML(ParamTypeML.Int, l.shipping_mode),
                new QueryParamML(ParamTypeML.Guid, l.shipping_company == null ? "" : l.shipping_company.id),
                new QueryParamML(ParamTypeML.String, l.shipping_tracking_no, 20),
                new QueryParamML(ParamTypeML.Date, l.shipping_date),
                new QueryParamML(ParamTypeML.Decimal, l.shipping_charges),
                new QueryParamML(ParamTypeML.String, l.vehicle_no, 50),
                new QueryParamML(ParamTypeML.Int, l.shipping_charge_type),
                new QueryParamML(ParamTypeML.String, l.document_through, 50),
                new QueryParamML(ParamTypeML.String, l.port_of_landing, 30),
                new QueryParamML(ParamTypeML.String, l.port_of_discharge, 30),
                new QueryParamML(ParamTypeML.Int, l.no_of_packet),
                new QueryParamML(ParamTypeML.Decimal, l.weight),
                new QueryParamML(ParamTypeML.String, invoice.udf_list[0], 50),
                new QueryParamML(ParamTypeML.String, invoice.udf_list[1], 50),
                new QueryParamML(ParamTypeML.String, invoice.udf_list[2], 50),
                new QueryParamML(ParamTypeML.String, invoice.udf_list[3], 50),
                new QueryParamML(ParamTypeML.String, invoice.udf_list[4], 50),
                new QueryParamML(ParamTypeML.Int, (int)approval_status),
                new QueryParamML(ParamTypeML.Decimal, l.custom_duty),
                new QueryParamML(ParamTypeML.Decimal, l.cha),
                new QueryParamML(ParamTypeML.Decimal, l.freight),
                new QueryParamML(ParamTypeML.Decimal, l.other_expense),
                new QueryParamML(ParamTypeML.Guid, l.place_of_supply == null ? "" : l.place_of_supply.id),
                new QueryParamML(ParamTypeML.Int, invoice.gst_type),
                new QueryParamML(ParamTypeML.Int, invoice.tax_style),
                new QueryParamML(ParamTypeML.String, invoice.currency_code),
                new QueryParamML(ParamTypeML.Decimal, conv),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.bill_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.item_misc1_total, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.item_misc2_total, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.item_misc3_total, conv)),
                new QueryParamML(ParamTypeML.Decimal, c.taxable_total),
                new QueryParamML(ParamTypeML.Decimal, c.tax_amount_total),
                new QueryParamML(ParamTypeML.Decimal, c.misc1_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.misc1_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, c.misc2_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.misc2_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, c.misc3_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.misc3_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.round_off, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(c.bill_amount, conv)),
                new QueryParamML(ParamTypeML.Decimal, c.bill_amount),
                new QueryParamML(ParamTypeML.Decimal, c.cess_amount_total),
                new QueryParamML(ParamTypeML.Decimal, l.distance),
                new QueryParamML(ParamTypeML.String, l.eway_bill_no, 20),
                new QueryParamML(ParamTypeML.Date, l.eway_bill_date),
                new QueryParamML(ParamTypeML.Date, l.eway_valid_upto),
                new QueryParamML(ParamTypeML.Decimal, c.state_cess_amount_total),
                new QueryParamML(ParamTypeML.String, l.port_address, 150),
                new QueryParamML(ParamTypeML.Guid, l.port == null ? "" : l.port.id),
                new QueryParamML(ParamTypeML.Guid, invoice.shipping_address_master == null ? "" : invoice.shipping_address_master.id),
                new QueryParamML(ParamTypeML.Date, l.eway_cancel_date),
                new QueryParamML(ParamTypeML.Guid, invoice.ledger_attribute_list[0].id),
                new QueryParamML(ParamTypeML.Guid, invoice.ledger_attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, invoice.ledger_attribute_list[2].id),
                new QueryParamML(ParamTypeML.Guid, invoice.ledger_attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, invoice.ledger_attribute_list[4].id),
                new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(invoice.due_date) ? invoice.vdate : invoice.due_date),
                new QueryParamML(ParamTypeML.Guid, invoice.payment_term == null ? "" : invoice.payment_term.id),
                new QueryParamML(ParamTypeML.Guid, invoice.cash_bank_gl == null ? "" : invoice.cash_bank_gl.id),
                new QueryParamML(ParamTypeML.Guid, invoice.jobcard == null ? "" : invoice.jobcard.id),
                new QueryParamML(ParamTypeML.Guid, invoice.process == null ? "" : invoice.process.id),
                new QueryParamML(ParamTypeML.Int, invoice.type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, invoice.payment_stage.GetHashCode()),
                new QueryParamML(ParamTypeML.Bool, invoice.rcm_applicable),
                new QueryParamML(ParamTypeML.Int, invoice.reason_for_issue_note.GetHashCode()),
                new QueryParamML(ParamTypeML.String, invoice.ref_vno, 50),
                new QueryParamML(ParamTypeML.String, invoice.ag_bill_no, 50),
                new QueryParamML(ParamTypeML.Date, invoice.ag_bill_date),
                new QueryParamML(ParamTypeML.Guid, invoice.pick_pack_id),
                new QueryParamML(ParamTypeML.Guid, invoice.tds_info.ledger.id),
                new QueryParamML(ParamTypeML.Guid, invoice.tds_info.section.id),
                new QueryParamML(ParamTypeML.Decimal, invoice.tds_info.rate),
                new QueryParamML(ParamTypeML.Decimal, invoice.tds_info.gross_amount),
                new QueryParamML(ParamTypeML.Decimal, invoice.tds_info.tds_amount),
                new QueryParamML(ParamTypeML.Decimal, invoice.gst_tds_taxable),
                new QueryParamML(ParamTypeML.Decimal, invoice.gst_tds_tax_rate),
                new QueryParamML(ParamTypeML.Decimal, invoice.gst_tds_tax_amount),
                new QueryParamML(ParamTypeML.String, invoice.tally_id, 50) }));

            // Queues the extension data of the header, such as the logistic, charges and ledger
            // attributes, under the same id, number and date.
            SaveUpdate_DocumentExtin(apiData, VType, invoice.id, invoice.voucher_number.vno, invoice.vdate, invoice.document_extin, invoice.logistic,
                invoice.document_billing_charges, invoice.common_property, invoice.ledger_attribute_list, lstSetData);

            // Hands the header warehouse to the lines before the warehouse check and the batch
            // postings read it.
            UpdateWarehouseInDetail(apiData, invoice.warehouse.id, invoice.item_detail);
            if (stock_document)
            {
                // Warehouse rules apply only to stock documents, with None again read as Pay.
                retObj = ValidateForWarehouse(apiData, VType, invoice.item_detail, invoice.payment_stage == ABPaymentStageOption.None ? ABPaymentStageOption.Pay : invoice.payment_stage);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }

            // Lines are numbered from 1 in list order, after bundle expansion.
            int slno = 1;
            foreach (AbItemDetail row in invoice.item_detail)
            {
                // Batch rules apply only to batch-wise items on lines that move stock here.
                if (stock_document && row.item_info != null && row.item_info.batch_wise_inventory && moves_stock(row))
                {
                    if (row.batch_detail != null && !string.IsNullOrWhiteSpace(row.batch_detail.batch_no))
                    {
                        // A line naming a batch must carry a non-zero batch quantity.
                        if (row.batch_detail.batch_qty == 0)
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidVType, "Batch Qty cannot be zero for item " + row.item.name);
                        }
                    }
                    else if (ServerStatic.GetCompanyInventorySetup(apiData).batch_wise_inventory)
                    {
                        // A batch-wise line without a batch is refused only when batch-wise
                        // inventory is on for the company; otherwise it passes with no batch.
                        return new ABServiceRetObject(APIReturnCode.InvalidVType, "Batch detail cannot be left blank for item " + row.item.name);
                    }
                }
                // Defaults and cleanup run before the attribute padding, the effective rate and
                // the write, so all of them see the cleaned line.
                row.SetDefaultValuesAndCleanData();
                if (row.attribute_list == null) row.attribute_list = new List<AbIIDValue>();
                // Pads the line attributes to five so the line writer can read index 0 to 4.
                PadToFive(row.attribute_list, () => new AbIIDValue());
                // Sets the effective rate from both billing setups, the tax style, the conversion
                // rate, the company's VAT/GST status and the item's input-not-applicable flag.
                row.SetEffectiveRate(GetBillingSetup(apiData, VType, true), GetBillingSetup(apiData, VType, false), (ABTaxStyle)invoice.tax_style, conv,
                    basic.vat_gst_status, Get_GstInputNotApplicable(apiData, row.item.id));

                // The line write is queued for each line, stock-moving or not.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtInvoiceDetail, InvoiceDetailParams(apiData, VType, invoice.id, invoice.location.id, slno, row, conv)));
                // Queues an update of the item's stored rate from this line, using the same
                // conversion rate.
                UpdateRateInItem(apiData, VType, row, conv, lstSetData);

                // A link is written only for a parent with a document id, a non-zero type and a
                // type different from this one; a parent of the same type is not linked.
                if (row.parent != null && ABConvert.ToGuid(row.parent.vid) != Guid.Empty && row.parent.vtype != 0 && row.parent.vtype != VType.GetHashCode())
                {
                    // A parent with no usable date takes the invoice date.
                    if (ABConvert.ToDateTimeFromString(row.parent.date) == ABConvert.DBMinimumDate) row.parent.date = invoice.vdate;
                    // Each save writes a full link with a fresh id; on an edit any earlier links
                    // are left to the shared checks or postings to clear.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtLinkage, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, invoice.id),
                        new QueryParamML(ParamTypeML.String, invoice.voucher_number.vno),
                        new QueryParamML(ParamTypeML.Date, invoice.vdate),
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
                        new QueryParamML(ParamTypeML.Int, invoice.payment_stage.GetHashCode()) }));
                }
                // Batch movements go only to lines that move stock; a line without a warehouse of
                // its own uses the header's, and the line's direction decides issue or receipt.
                if (stock_document && moves_stock(row))
                {
                    SaveBatchDetail(apiData, VType, invoice.id, row.id, row.item.id, row.sub_item == null ? "" : row.sub_item.id, invoice.voucher_number.vno, invoice.vdate,
                        invoice.location.id, ABConvert.ToGuid(row.warehouse.id) != Guid.Empty ? row.warehouse.id : invoice.warehouse.id, row.batch_detail, IsIssue(VType, row) ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt, row.free_qty, row.parent, approval_status,
                        row.rate, row.effective_rate, invoice.payment_stage, lstSetData);
                }
                // The number goes up for every line, so it stays in step with the line order.
                slno++;
            }

            // Queues the extension data of each line for this document's number and date.
            SaveUpdate_DocumentDetailExtin(apiData, VType, invoice.id, invoice.voucher_number.vno, invoice.vdate, invoice.item_detail, lstSetData);
            // Installation tasks are made only for sales that are neither returns nor notes, with
            // the voucher date used for both dates.
            if (VType.GetSalesOrPurchase() == AbSalesPurchase.Sales && !IsReturnOrNote(VType))
            {
                SaveInstallationRequiredAsTask(apiData, VType, invoice.id, invoice.voucher_number.vno, invoice.vdate, invoice.vdate, invoice.location.id, invoice.item_detail, is_new_mode, lstSetData);
            }
            // These detail writers get every line and the mode, so an edit can replace what the
            // earlier save wrote.
            SaveDocumentBatchDetail(apiData, VType, invoice.id, invoice.vdate, is_new_mode, invoice.item_detail, lstSetData);
            SaveDocumentMultiDetail(apiData, VType, invoice.id, is_new_mode, invoice.item_detail, lstSetData);
            if (stock_document)
            {
                // Multi-detail ranges apply only to stock documents and only to lines that move
                // stock, and can refuse the save.
                retObj = SaveDocumentMultiDetailRange(apiData, VType, invoice.id, invoice.vdate, invoice.location.id, invoice.warehouse.id, is_new_mode, invoice.item_detail.Where(moves_stock).ToList(), lstSetData);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }
            // Dimension, optical and cashew details are queued for every line.
            SaveDocumentDimensionDetail(apiData, VType, invoice.id, is_new_mode, invoice.item_detail, lstSetData);
            SaveDocumentOpticalDetail(apiData, VType, invoice.id, is_new_mode, invoice.item_detail, lstSetData);
            SaveDocumentCashewDetail(apiData, VType, invoice.id, is_new_mode, invoice.item_detail, lstSetData);
            // Queues the jobber consumption details of the lines under this document.
            SaveJobberConsumptionDetail(apiData, VType, invoice.id, invoice.item_detail, lstSetData);
            if (stock_document)
            {
                // Barcodes are saved for all lines, but the balance that follows counts only lines
                // that move stock.
                SaveBarcode(apiData, VType, invoice.id, invoice.vdate, invoice.location.id, invoice.payment_stage, invoice.item_detail, is_new_mode, lstSetData);
                retObj = CheckBarcodeBalance(apiData, VType, invoice.id, invoice.vdate, invoice.item_detail.Where(moves_stock).ToList());
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }
            // Jewellery details can refuse the save, so their result is checked.
            retObj = SaveDocumentJwelleryDetail(apiData, VType, invoice.id, invoice.voucher_number.vno, invoice.vdate, is_new_mode, invoice.item_detail, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

            // Stock, the party's bill, TDS, then the ledgers; each is queued only after the one
            // before it passed.
            if (stock_document)
            {
                // Stock is posted first, from the same invoice object and approval status as the
                // later postings.
                retObj = SaveStockPosting(apiData, VType, invoice.id, is_new_mode, invoice, approval_status, lstSetData);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            }
            // The invoice opens its party's bill; the separate-adjustment flag is off here.
            retObj = SaveBillOutstanding(apiData, VType, invoice.id, is_new_mode, invoice, approval_status, lstSetData, false);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            // TDS is posted after the bill, which has already deducted it from the bill amount.
            retObj = SaveTDSPosting(apiData, VType, invoice.id, is_new_mode, invoice, approval_status, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
            // Ledger postings come last among the postings and use the approval status the shared
            // checks left.
            ABServiceRetObject retFin = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode, invoice.id, invoice, approval_status, lstSetData);
            if (retFin.ReturnCode != APIReturnCode.OK) return retFin;
            // Queues this document's entry in the transaction list.
            retObj = SaveTransactionList(apiData, VType, is_new_mode, invoice.id, approval_status, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

            // A Tally id is logged at once, whatever happens to the queued writes afterwards.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(invoice.tally_id)))
            {
                LogImportTally(apiData, invoice.id, VType, invoice.tally_id);
            }
            // The invoice id goes back in IDValue so the caller can reload the document.
            retObj.IDValue = invoice.id;
            // The success result is built by the shared helper from this object, which carries the
            // id.
            return AbGeneralFunction.ReturnOK(retObj);
        }

        /// <summary>
        /// SaveEtInvoiceDetail: the delivery line's columns in its order (id, updated_at,
        /// enterprise_id, company_id, vid, branch_id, vtype, sr_no, item_id, sub_item_id,
        /// print_description, unit_id, qty, pack_unit_id, pack_qty, attribute1_id..attribute5_id,
        /// service_date, service_location, remark, gross, tare, item_master_udf1..5, rate, amount,
        /// tax_id, taxable, tax_amount, tax_rate, misc1_rate, misc1_value, misc2_rate,
        /// misc2_value, misc3_rate, misc3_value, effective_rate, document_misc1_value,
        /// document_misc2_value, document_misc3_value, cgst_tax_rate, cgst_tax_amount,
        /// sgst_tax_rate, sgst_tax_amount, igst_tax_rate, igst_tax_amount, cess_rate,
        /// cess_amount, free_qty, state_cess_rate, state_cess_amount, barcode, sales_rate, mrp,
        /// wholesale_rate, gpack_unit_id, gpack_qty, einvoice_description, warehouse_id,
        /// dealer_rate, mark_up, bundle_parent_id), then posting_gl_id, salesman_id,
        /// promo_discount_qty, promo_discount_value, advance, other_cess_rate, other_cess_amount,
        /// line_level_barcode, sales_return, ri_tag.
        /// </summary>
        private static QueryParamML[] InvoiceDetailParams(APIExtendedData apiData, AbMenuMaster VType, string vid, string location_id, int slno, AbItemDetail row, double conv)
        {
            // The values are positional and follow the column list above. Rate, amount, misc
            // values, effective rate and document misc values are converted to base currency,
            // while taxable, tax and cess amounts are stored as given. The barcode column takes
            // the line-level barcode when there is one and the item barcode otherwise, and the
            // line-level barcode is also stored on its own. The description limit is 300 or 600 by
            // data mode.
            return new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, row.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, slno),
                new QueryParamML(ParamTypeML.Guid, row.item.id),
                new QueryParamML(ParamTypeML.Guid, row.sub_item == null ? "" : row.sub_item.id),
                new QueryParamML(ParamTypeML.String, row.print_description, offlineparameters.isMDBDataModeforService() ? 300 : 600),
                new QueryParamML(ParamTypeML.Guid, row.unit == null ? "" : row.unit.id),
                new QueryParamML(ParamTypeML.Decimal, row.qty),
                new QueryParamML(ParamTypeML.Guid, row.pack_unit == null ? "" : row.pack_unit.id),
                new QueryParamML(ParamTypeML.Decimal, row.pack_qty),
                new QueryParamML(ParamTypeML.Guid, row.attribute_list[0].id),
                new QueryParamML(ParamTypeML.Guid, row.attribute_list[1].id),
                new QueryParamML(ParamTypeML.Guid, row.attribute_list[2].id),
                new QueryParamML(ParamTypeML.Guid, row.attribute_list[3].id),
                new QueryParamML(ParamTypeML.Guid, row.attribute_list[4].id),
                new QueryParamML(ParamTypeML.Date, row.service_date),
                new QueryParamML(ParamTypeML.String, row.service_location, 45),
                new QueryParamML(ParamTypeML.String, row.remark, 250),
                new QueryParamML(ParamTypeML.Decimal, row.gross),
                new QueryParamML(ParamTypeML.Decimal, row.tare),
                new QueryParamML(ParamTypeML.String, row.item_master_udf1, 50),
                new QueryParamML(ParamTypeML.String, row.item_master_udf2, 50),
                new QueryParamML(ParamTypeML.String, row.item_master_udf3, 50),
                new QueryParamML(ParamTypeML.String, row.item_master_udf4, 50),
                new QueryParamML(ParamTypeML.String, row.item_master_udf5, 50),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.rate, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.amount, conv)),
                new QueryParamML(ParamTypeML.Guid, row.tax == null ? "" : row.tax.id),
                new QueryParamML(ParamTypeML.Decimal, row.taxable),
                new QueryParamML(ParamTypeML.Decimal, row.tax_amount),
                new QueryParamML(ParamTypeML.Decimal, row.tax_rate),
                new QueryParamML(ParamTypeML.Decimal, row.misc1_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.misc1_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, row.misc2_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.misc2_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, row.misc3_rate),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.misc3_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.effective_rate, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.document_misc1_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.document_misc2_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, ABConvert.ToBaseCurrency(row.document_misc3_value, conv)),
                new QueryParamML(ParamTypeML.Decimal, row.cgst_tax_rate),
                new QueryParamML(ParamTypeML.Decimal, row.cgst_tax_amount),
                new QueryParamML(ParamTypeML.Decimal, row.sgst_tax_rate),
                new QueryParamML(ParamTypeML.Decimal, row.sgst_tax_amount),
                new QueryParamML(ParamTypeML.Decimal, row.igst_tax_rate),
                new QueryParamML(ParamTypeML.Decimal, row.igst_tax_amount),
                new QueryParamML(ParamTypeML.Decimal, row.cess_rate),
                new QueryParamML(ParamTypeML.Decimal, row.cess_amount),
                new QueryParamML(ParamTypeML.Decimal, row.free_qty),
                new QueryParamML(ParamTypeML.Decimal, row.state_cess_rate),
                new QueryParamML(ParamTypeML.Decimal, row.state_cess_amount),
                new QueryParamML(ParamTypeML.String, !string.IsNullOrWhiteSpace(row.line_level_barcode) ? row.line_level_barcode : row.barcode, 50),
                new QueryParamML(ParamTypeML.Decimal, row.sales_rate),
                new QueryParamML(ParamTypeML.Decimal, row.mrp),
                new QueryParamML(ParamTypeML.Decimal, row.wholesale_rate),
                new QueryParamML(ParamTypeML.Guid, row.grand_pack_unit == null ? "" : row.grand_pack_unit.id),
                new QueryParamML(ParamTypeML.Decimal, row.grand_pack_qty),
                new QueryParamML(ParamTypeML.String, row.einvoice_description, 100),
                new QueryParamML(ParamTypeML.Guid, row.warehouse == null ? "" : row.warehouse.id),
                new QueryParamML(ParamTypeML.Decimal, row.dealer_rate),
                new QueryParamML(ParamTypeML.Decimal, row.markup_percentage),
                new QueryParamML(ParamTypeML.Guid, row.bundle_parent_id),
                new QueryParamML(ParamTypeML.Guid, row.posting_gl == null ? "" : row.posting_gl.id),
                new QueryParamML(ParamTypeML.Guid, row.salesman == null ? "" : row.salesman.id),
                new QueryParamML(ParamTypeML.Decimal, row.promo_discount_qty),
                new QueryParamML(ParamTypeML.Decimal, row.promo_discount_value),
                new QueryParamML(ParamTypeML.Decimal, row.advance_amount),
                new QueryParamML(ParamTypeML.Decimal, row.other_cess_rate),
                new QueryParamML(ParamTypeML.Decimal, row.other_cess_amount),
                new QueryParamML(ParamTypeML.String, row.line_level_barcode, 50),
                new QueryParamML(ParamTypeML.Int, row.sales_return.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, row.ri_tag.GetHashCode()) };
        }

        #endregion

        #region Bills and TDS

        /// <summary>
        /// Builds one bill-outstanding row with a fresh id each time, so an edit depends on the
        /// earlier delete to avoid duplicates.
        /// </summary>
        private static QueryParamML[] BillOutstandingParams(APIExtendedData apiData, AbMenuMaster VType, AbIBillOutstanding item, string currency_code, AbApprovalStatus approval_status)
        {
            // A due date that reads as the minimum date falls back to the bill date.
            string due_date = ABConvert.ToDateTimeFromString(item.due_date) == ABConvert.DBMinimumDate ? item.bill_date : item.due_date;
            // Amounts are taken as the row already holds them, in both local and foreign currency;
            // the currency code applies to the whole document.
            return new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, item.vid),
                new QueryParamML(ParamTypeML.Guid, item.detail_id),
                new QueryParamML(ParamTypeML.String, item.vno),
                new QueryParamML(ParamTypeML.Date, item.vdate),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, item.location_id),
                new QueryParamML(ParamTypeML.Guid, item.party_id),
                new QueryParamML(ParamTypeML.Guid, item.sub_party_id),
                new QueryParamML(ParamTypeML.Guid, item.bill_id),
                new QueryParamML(ParamTypeML.String, item.bill_no),
                new QueryParamML(ParamTypeML.Date, item.bill_date),
                new QueryParamML(ParamTypeML.Int, (int)item.debit_credit),
                new QueryParamML(ParamTypeML.Decimal, item.amount_lc),
                new QueryParamML(ParamTypeML.String, currency_code),
                new QueryParamML(ParamTypeML.Decimal, item.conversion_rate),
                new QueryParamML(ParamTypeML.Decimal, item.amount_fc),
                new QueryParamML(ParamTypeML.Decimal, item.cash_discount),
                new QueryParamML(ParamTypeML.Int, (int)item.outstanding_type),
                new QueryParamML(ParamTypeML.Decimal, item.fluctuation),
                new QueryParamML(ParamTypeML.String, item.remark, 250),
                new QueryParamML(ParamTypeML.Int, (int)approval_status),
                new QueryParamML(ParamTypeML.Int, 0),
                new QueryParamML(ParamTypeML.Guid, item.salesman_id),
                new QueryParamML(ParamTypeML.Date, due_date) };
        }

        /// <summary>What a payment (pay: its id, number and date) leaves open on itself, on account.</summary>
        private static AbIBillOutstanding OnAccount(AbIPartyPaymentDetail pay, string location_id, string party_id, double amount_fc, double conv, AbDebitCredit side)
        {
            // The payment stands as its own bill: vid and bill_id are both the payment, the line
            // id is empty, and the voucher, bill and due dates are all the payment date.
            AbIBillOutstanding open = new AbIBillOutstanding();
            open.vid = open.bill_id = pay.bill_id;
            open.vno = open.bill_no = pay.bill_no;
            open.vdate = open.bill_date = open.due_date = pay.bill_date;
            open.detail_id = Guid.Empty.ToString();
            open.location_id = location_id;
            open.party_id = party_id;
            open.sub_party_id = "";
            open.outstanding_type = AbBillOutstandingType.BillOutstanding;
            open.remark = "On Account";
            // Fills the local and foreign amounts and the side from the foreign amount and the
            // rate.
            open.SetAmount(amount_fc, conv, side);
            return open;
        }

        /// <summary>
        /// The bills a document leaves open or settles (et_bill_outstanding, in the order the
        /// adhoc adjustment writes it). An invoice opens one bill of its party for its amount,
        /// due on its due date (an invoice paid in cash at once, through its cash/bank ledger,
        /// opens none). A party payment or receipt settles each bill it names (an "against" entry
        /// of the bill) and leaves its amount on account open on itself; a marketplace settlement
        /// likewise settles the bills of the orders it pays. The party lines of a
        /// voucher (payment, receipt, journal) stay open on the voucher until settled. With
        /// as_reference_adjust_separately the open part is not kept. An edit replaces what the
        /// document wrote before.
        /// </summary>
        internal static ABServiceRetObject SaveBillOutstanding(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, object data, AbApprovalStatus approval_status,
            List<SetDataInfo> lstSetData, bool as_reference_adjust_separately)
        {
            // On an edit the document's earlier rows are queued for deletion before the new ones,
            // so they are replaced.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtBillOutstanding, vid, lstSetData);
            List<AbIBillOutstanding> bills = new List<AbIBillOutstanding>();
            string currency_code = "";

            // The document kind is chosen by type, in the order invoice, party payment,
            // marketplace settlement and voucher lines, and at most one branch runs. Voucher lines
            // are found by field name, so any document with a matching ledger_detail list takes
            // the last branch.
            AbIInvoice invoice = data as AbIInvoice;
            AbIPartyPayment party_payment = data as AbIPartyPayment;
            List<AbLedgerDetail> ledger_detail = DocumentField(data, "ledger_detail") as List<AbLedgerDetail>;
            if (invoice != null)
            {
                // An invoice settled at once through a cash or bank ledger opens no bill.
                if (invoice.cash_bank_gl != null && AbValidateData.IsValidGUID(invoice.cash_bank_gl.id)) return new ABServiceRetObject(APIReturnCode.Success, "");
                // No party, no bill.
                if (invoice.party == null || !AbValidateData.IsValidGUID(invoice.party.id)) return new ABServiceRetObject(APIReturnCode.Success, "");
                // Goods received, sent or adjusted (a GRN, a challan, a goods return note, a stock adjustment) owe nothing: the bill made from them does.
                if (ABConvertBusiness.MovesGoodsOnly(VType)) return new ABServiceRetObject(APIReturnCode.Success, "");
                // The open amount is the bill amount less TDS: a bill of 1180 with 18 deducted
                // opens 1162.
                double amount = invoice.document_billing_charges == null ? 0 : invoice.document_billing_charges.bill_amount;
                if (invoice.tds_info != null) amount -= invoice.tds_info.tds_amount;
                // A zero amount opens no row.
                if (amount == 0) return new ABServiceRetObject(APIReturnCode.Success, "");
                AbIBillOutstanding bill = new AbIBillOutstanding();
                bill.vid = bill.bill_id = invoice.id;
                bill.vno = bill.bill_no = invoice.voucher_number.vno;
                bill.vdate = bill.bill_date = invoice.vdate;
                bill.detail_id = Guid.Empty.ToString();
                bill.location_id = invoice.location.id;
                bill.party_id = invoice.party.id;
                bill.sub_party_id = "";
                bill.salesman_id = invoice.salesman == null ? "" : invoice.salesman.id;
                // The due date is kept as given; a blank one becomes the bill date when the row is
                // written.
                bill.due_date = invoice.due_date;
                bill.outstanding_type = AbBillOutstandingType.BillOutstanding;
                bill.remark = invoice.ref_no;
                // The side comes from the invoice type, so a sales return opens a credit against
                // the customer.
                bill.SetAmount(amount, invoice.conversion_rate, GetPartyDebitCredit(VType));
                bills.Add(bill);
                currency_code = invoice.currency_code;
            }
            else if (party_payment != null)
            {
                // Each bill named is settled against the payment; the rest stays open on the
                // payment itself (on account).
                currency_code = party_payment.currency_code;
                // A zero rate is read as 1; it serves the on-account part and any line without its
                // own rate.
                double conv = party_payment.conversion_rate == 0 ? 1 : party_payment.conversion_rate;
                // The side of a payment's own open amount is worked out from the payment.
                AbDebitCredit side = GetPartyPaymentSide(apiData, party_payment);
                // The payment, as a bill of its own, is what every line below settles against and
                // what any on-account part stays open on.
                AbIPartyPaymentDetail pay = new AbIPartyPaymentDetail();
                pay.bill_id = party_payment.id;
                pay.bill_no = party_payment.voucher_number.vno;
                pay.bill_date = party_payment.vdate;
                pay.debit_credit = (int)side;
                foreach (AbIPartyPaymentDetail d in party_payment.payment_detail ?? new List<AbIPartyPaymentDetail>())
                {
                    // Lines with nothing adjusted now, or with no valid bill, are skipped.
                    if (d == null || d.adjust_now == 0 || !AbValidateData.IsValidGUID(d.bill_id)) continue;
                    // The absolute adjusted amount is used, so the entry's side comes from the
                    // payment and not from the sign; a line without a rate uses the header's.
                    AbIBillOutstanding against = GetBillVsPaymentPosting(d, pay, Math.Abs(d.adjust_now), d.conv_rate == 0 ? conv : d.conv_rate, party_payment.party.id, d.sub_party_id);
                    // The settlement is filed under the bill's own location when the line gives
                    // one, and the payment's otherwise.
                    against.location_id = AbValidateData.IsValidGUID(d.bill_location_id) ? d.bill_location_id : party_payment.location.id;
                    against.cash_discount = d.cash_discount;
                    bills.Add(against);
                }
                // The on-account remainder is kept only when it is non-zero and the open part is
                // not adjusted separately.
                if (party_payment.on_account_fc != 0 && !as_reference_adjust_separately)
                {
                    AbIBillOutstanding open = OnAccount(pay, party_payment.location.id, party_payment.party.id, party_payment.on_account_fc, conv, side);
                    open.salesman_id = party_payment.salesman == null ? "" : party_payment.salesman.id;
                    bills.Add(open);
                }
            }
            else if (data is AbIMarketPlacePayment)
            {
                // A marketplace settlement settles the bill of each order it pays (the party's
                // invoice whose ref_no is the order id, as the marketplace's invoices are saved) by
                // what the line pays; the rest of the amount stays open on the settlement (on account).
                AbIMarketPlacePayment mp = (AbIMarketPlacePayment)data;
                // Marketplace amounts are in base currency, and every entry uses a rate of 1.
                currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
                AbIPartyPaymentDetail pay = new AbIPartyPaymentDetail();
                pay.bill_id = mp.id;
                pay.bill_no = mp.voucher_number.vno;
                pay.bill_date = mp.vdate;
                // The settlement credits the party, settling the debits of its invoices.
                pay.debit_credit = (int)AbDebitCredit.Credit;
                // Starts from the whole settlement; each matched order's payment is taken off, and
                // what is left stays open.
                double rest = mp.amount;
                // Only invoice lines with an order id and a non-zero amount settle a bill.
                foreach (AbIMarketPlacePaymentDetail line in (mp.item_detail ?? new List<AbIMarketPlacePaymentDetail>()).Where(l => l != null && l.fa_type == MarketPlaceFAType.AlignBooksInvoice
                    && !string.IsNullOrWhiteSpace(l.order_id) && l.settlement_amount != 0))
                {
                    string error;
                    // Finds the party's uncancelled debit bill whose own row is an invoice with
                    // the order id as its reference; if several match, the one with the earliest
                    // bill date is used.
                    DataSet ds = GetMiscParam(apiData, "select b.bill_id, b.bill_no, b.bill_date, b.location_id from et_bill_outstanding b inner join tr_invoice i on i.id = b.bill_id " +
                        " where b.company_id = @1 and b.party_id = @2 and b.vid = b.bill_id and b.debit_credit = @3 and ifnull(b.cancel_flag, 0) = 0 and i.ref_no = @4 order by b.bill_date limit 1",
                        DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, mp.party.id),
                        new QueryParamML(ParamTypeML.Int, (int)AbDebitCredit.Debit), new QueryParamML(ParamTypeML.String, line.order_id));
                    // An order with no matching bill is skipped, and its amount stays in the
                    // on-account remainder.
                    if (ABConvert.IsEmptyDataSet(ds)) continue;
                    DataRow row = ds.Tables[0].Rows[0];
                    AbIPartyPaymentDetail bill = new AbIPartyPaymentDetail();
                    bill.bill_id = ABConvert.ToString(row["bill_id"]);
                    bill.bill_no = ABConvert.ToString(row["bill_no"]);
                    bill.bill_date = ABConvert.ToDateTimeString(row["bill_date"]);
                    bill.bill_location_id = ABConvert.ToString(row["location_id"]);
                    // Each matched bill is settled by exactly what the line pays, at rate 1.
                    bills.Add(GetBillVsPaymentPosting(bill, pay, line.settlement_amount, 1, mp.party.id, ""));
                    rest -= line.settlement_amount;
                }
                // The remainder is rounded to two places first: a settlement of 100 paying orders
                // of 60 and 30 leaves 10 open on account, while 100 fully matched leaves nothing.
                if (Math.Round(rest, 2) != 0)
                {
                    // The remainder stays open on the settlement itself as a credit.
                    bills.Add(OnAccount(pay, mp.location.id, mp.party.id, rest, 1, AbDebitCredit.Credit));
                }
            }
            else if (ledger_detail != null)
            {
                // A voucher's party lines stay open on the voucher (an advance or an adjustment)
                // until a payment or bill settles them.
                currency_code = DocumentText(data, "currency_code");
                // The header rate is read by field name, as voucher types differ.
                double header_conv = ABConvert.ToDouble(DocumentField(data, "conversion_rate"));
                foreach (AbLedgerDetail ld in ledger_detail)
                {
                    // Only lines with a valid party and a non-zero amount stay open.
                    if (ld == null || ld.party == null || !AbValidateData.IsValidGUID(ld.party.id) || ld.amount_fc == 0) continue;
                    // Rates fall back from the line to the header and then to 1.
                    double conv = ld.conversion_rate != 0 ? ld.conversion_rate : (header_conv == 0 ? 1 : header_conv);
                    AbIBillOutstanding open = new AbIBillOutstanding();
                    open.vid = open.bill_id = vid;
                    open.vno = open.bill_no = DocumentText(data, "voucher_number");
                    open.vdate = open.bill_date = open.due_date = DocumentText(data, "vdate");
                    open.detail_id = ld.id;
                    open.location_id = DocumentText(data, "location");
                    open.party_id = ld.party.id;
                    open.sub_party_id = "";
                    open.outstanding_type = AbBillOutstandingType.BillOutstanding;
                    open.remark = ld.remark;
                    open.SetAmount(ld.amount_fc, conv, ld.debit_credit);
                    // The entry is built either way, but it is queued only when the open part is
                    // not adjusted separately.
                    if (!as_reference_adjust_separately) bills.Add(open);
                }
            }
            // Every entry shares the document's currency code and approval status.
            foreach (AbIBillOutstanding b in bills)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtBillOutstanding, BillOutstandingParams(apiData, VType, b, currency_code, approval_status)));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The tax deducted at source on a document (et_tds_posting: id, updated_at,
        /// enterprise_id, company_id, vid, detail_id, vtype, vno, vdate, branch_id, party_id,
        /// tds_gl_id, section_id, rate, gross_amount, tds_amount, approval_status): the invoice's
        /// own TDS, or each voucher line's. A deduction must name its section and ledger, and
        /// cannot exceed the amount it is taken from.
        /// </summary>
        internal static ABServiceRetObject SaveTDSPosting(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, object data, AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            // On an edit the earlier TDS rows are queued for deletion first, so they are replaced.
            if (!is_new_mode) QueueDetailDelete(apiData, SetQuerySubType.DeleteEtTDSPosting, vid, lstSetData);
            List<Tuple<string, string, AbITDSInfo>> rows = new List<Tuple<string, string, AbITDSInfo>>();
            string vno = "", vdate = "", location_id = "";
            AbIInvoice invoice = data as AbIInvoice;
            AbIPartyPayment party_payment = data as AbIPartyPayment;
            List<AbLedgerDetail> ledger_detail = DocumentField(data, "ledger_detail") as List<AbLedgerDetail>;
            // Number, date and location are read by field name for every kind of document.
            vno = DocumentText(data, "voucher_number"); vdate = DocumentText(data, "vdate"); location_id = DocumentText(data, "location");
            if (invoice != null)
            {
                // An invoice's TDS sits on the header, recorded with an empty line id.
                rows.Add(Tuple.Create(Guid.Empty.ToString(), invoice.party.id, invoice.tds_info));
            }
            else if (party_payment != null)
            {
                // A party payment's TDS likewise sits on the header, against its party.
                rows.Add(Tuple.Create(Guid.Empty.ToString(), party_payment.party.id, party_payment.tds_info));
            }
            else if (ledger_detail != null)
            {
                foreach (AbLedgerDetail ld in ledger_detail)
                {
                    // Voucher lines each carry their own TDS, recorded under the line's id with
                    // the line's party, if it has one.
                    if (ld != null) rows.Add(Tuple.Create(ld.id, ld.party == null ? "" : ld.party.id, ld.tds_info));
                }
            }
            else
            {
                // Any other document is searched for a header-level tds_info field.
                AbITDSInfo tds = DocumentField(data, "tds_info") as AbITDSInfo;
                if (tds != null) rows.Add(Tuple.Create(Guid.Empty.ToString(), DocumentText(data, "party"), tds));
            }
            foreach (var r in rows)
            {
                AbITDSInfo tds = r.Item3;
                // A row with no TDS, or a zero amount, writes nothing and is not checked.
                if (tds == null || tds.tds_amount == 0) continue;
                // Section, then ledger, then amount are checked; the first failing row stops the
                // save, though rows before it have already been queued.
                if (tds.section == null || !AbValidateData.IsValidGUID(tds.section.id))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "TDS section cannot be left blank");
                }
                if (tds.ledger == null || !AbValidateData.IsValidGUID(tds.ledger.id))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "TDS ledger cannot be left blank");
                }
                // A zero gross amount skips this cap; with a gross of 1000, a deduction of 1200 is
                // refused and one of 100 passes.
                if (tds.gross_amount != 0 && Math.Abs(tds.tds_amount) > Math.Abs(tds.gross_amount))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "TDS amount cannot exceed the amount it is deducted from");
                }
                // Each deduction gets a fresh id, with the document's number, date and location
                // and the row's line id and party.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveEtTDSPosting,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Guid, r.Item1),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, vno),
                    new QueryParamML(ParamTypeML.Date, vdate),
                    new QueryParamML(ParamTypeML.Guid, location_id),
                    new QueryParamML(ParamTypeML.Guid, r.Item2),
                    new QueryParamML(ParamTypeML.Guid, tds.ledger.id),
                    new QueryParamML(ParamTypeML.Guid, tds.section.id),
                    new QueryParamML(ParamTypeML.Decimal, tds.rate),
                    new QueryParamML(ParamTypeML.Decimal, tds.gross_amount),
                    new QueryParamML(ParamTypeML.Decimal, tds.tds_amount),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())));
            }
            // Success comes back whether or not any row was written.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        #endregion
    }
}
