/*
 * Imports sales or purchase invoice-style vouchers from a JSON array of spreadsheet rows. Rows are
 * first checked as a batch, then filtered one by one (blank voucher number, date outside the
 * period) and grouped by voucher number. Each group becomes one AbIInvoice: its first row supplies
 * the header fields and every row supplies one item line, with names resolved to ids through
 * GetID. Each invoice is saved through FABDataService.SaveUpdate_Invoice. The company setting
 * excel_import_stop_at_error decides whether an error ends the whole import or is written to
 * dtFailed while the rest go on; party and item lookups are cached across vouchers within one
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ABGeneral;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// for Imports used
    /// </summary>
    internal static partial class FABImportService
    {
        /// <summary>
        /// Returns Success once every group has been tried, even when some were logged to dtFailed.
        /// The caller reads dtFailed and success_count, which grows by one per saved voucher, to
        /// learn the outcome. With stop-at-error on, the first error returns GENERAL_ERROR, and
        /// nothing in this method undoes vouchers saved before it. dtFrom and dtTo bound the
        /// voucher date only when both are set. date_format is used to parse every date string in
        /// the rows, header and detail alike.
        /// </summary>
        static ABServiceRetObject Import_Invoice(APIExtendedData apiData, AbMenuMaster master_type, string format, string json_data, DateTime dtFrom, DateTime dtTo, DataTable dtFailed ,ref int success_count,string date_format)
        {

            // A null result means the JSON could not be read as a list of import rows, so nothing
            // is processed and the caller gets InValidJsonFormat.
            List<AbIInvoiceImport> ls = ABConvert.JsonToClass(typeof(List<AbIInvoiceImport>), json_data) as List<AbIInvoiceImport>;
            if (ls == null)
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "Invalid excel format");

            if (ls.Count == 0)
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "No row to import");

            // Batch cap: 5000 rows pass and 5001 are rejected before any grouping or lookup work
            // starts.
            if (ls.Count > 5000)
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "No Allowed more than 5000 rows in one excel");

            // Only row 0 is checked, and a null vno there is taken to mean the column is absent
            // from the sheet. Blank or null values on later rows are left to the per-row check in
            // the loop below.
            if (ls[0].vno == null)
                return new ABServiceRetObject(APIReturnCode.InValidJsonFormat, "vno column not define");

            // Keys are the exact vno strings (default, case-sensitive comparer), so rows sharing a
            // vno form one voucher even if they are not next to each other in the sheet. Within a
            // voucher the rows keep their input order.
            Dictionary<string, List<AbIInvoiceImport>> voucher_wise_data = new Dictionary<string, List<AbIInvoiceImport>>();
            // modules is used below with master_type to choose sales-side or purchase-side masters
            // for category, party and GST type.
            AbModules modules = ABConvertBusiness.ToModuleType(master_type);
            // general is read only for excel_import_stop_at_error, which every error branch in
            // this method checks.
            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicSetup   basic   = ServerStatic.GetCompanyBasicSetup(apiData);
            AbICompanyInventorySetup inventory = ServerStatic.GetCompanyInventorySetup(apiData);

            for (int i = 0; i < ls.Count; i++)
            {
                AbIInvoiceImport row = ls[i];
                // In stop mode the message is prefixed with the zero-based row index, so the
                // fourth row reads "(3) Voucher Number cannot be left blank". Otherwise the row is
                // logged with its index and an empty voucher number and left out of every group.
                if (string.IsNullOrWhiteSpace(row.vno) == true)
                {
                    if (general.excel_import_stop_at_error == true)
                        return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "(" + i + ") Voucher Number cannot be left blank");
                    else
                    {
                        AbGeneralFunction.AddInFail(dtFailed, i, "", "Voucher Number cannot be left blank");
                        continue;
                    }
                }

                // The parsed date is used only for the period check here; the header date on the
                // invoice is parsed again from the group's first row.
                DateTime vdate = ABConvert.ToDateTimeFromString(row.vdate, date_format);
                // The period check is off if either bound equals ABConvert.DBMinimumDate. When it
                // is on, the comparison is inclusive, so a voucher dated exactly on dtFrom or dtTo
                // passes.
                if (dtFrom != ABConvert.DBMinimumDate && dtTo != ABConvert.DBMinimumDate)
                {
                    if (vdate < dtFrom || vdate > dtTo)
                    {
                        // The voucher date is written as two-digit day, two-digit month and
                        // four-digit year, while the period bounds use DateTime's default string
                        // form, so the two halves of the message may look different.
                        if (general.excel_import_stop_at_error == true)
                            return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "(" + row.vno + ") Voucher Date [" + vdate.Day.ToString("D2") + "/" + vdate.Month.ToString("D2") + "/" + vdate.Year.ToString() + "] out of Financial Period - [" + dtFrom + " - " + dtTo + "]");
                        else
                        {
                            AbGeneralFunction.AddInFail(dtFailed, i, row.vno, "Voucher Date [" + vdate.Day.ToString("D2") + "/" + vdate.Month.ToString("D2") + "/" + vdate.Year.ToString() + "] out of Financial Period - [" + dtFrom + " - " + dtTo + "]");
                            continue;
                        }
                    }
                }

                //Voucher Number
                if (!voucher_wise_data.ContainsKey(row.vno))
                {
                    // The first row seen for a voucher number creates its list; later rows with
                    // the same number are appended to it.
                    voucher_wise_data.Add(row.vno, new List<AbIInvoiceImport>());
                }
                voucher_wise_data[row.vno].Add(row);

            }

            // The progress maximum counts distinct vouchers, not rows, so it matches the one
            // increment per loop pass below.
            AbGeneralFunction.SetOfflineProgressMax(voucher_wise_data.Count);

            // Party details are cached by party id, so vouchers for the same party fetch them once
            // per import call.
            Dictionary<string, AbIPartyInfo> dict_party = new Dictionary<string, AbIPartyInfo>();
            // dict_item is handed to UpdateItemInfo for every item line, so item data looked up
            // for one voucher is reused by later ones.
            Dictionary<string, AbIItemMasterExcelInfo> dict_item = new Dictionary<string, AbIItemMasterExcelInfo>();
            // The barcode table is fetched once for the whole import; when it is null, the barcode
            // matching per item line is skipped.
            DataTable barcode_table = GetBarcodeTable(apiData, master_type);
            foreach (string voucher_number in voucher_wise_data.Keys)
            {
                // Progress advances at the start of each voucher, including vouchers later skipped
                // for errors, so the counter still reaches the maximum.
                AbGeneralFunction.IncreaseOfflineProgress();
                // Header fields come only from the group's first row; header columns filled on its
                // other rows are not read.
                AbIInvoiceImport voucher_item_data = voucher_wise_data[voucher_number][0];

                AbIInvoice inv = new AbIInvoice();
                // Each invoice and each item line gets a new GUID, so importing the same sheet
                // twice yields different ids.
                inv.id = Guid.NewGuid().ToString();
                inv.voucher_number.prefix = ABConvert.ToString(voucher_item_data.prefix);
                inv.voucher_number.num    = ABConvert.ToInt32(voucher_item_data.num);
                inv.vdate          = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.vdate,date_format));
                inv.location.id    = GetID(apiData, AbMasterListType.SYSTEM, voucher_item_data.branch, "", true, "", null, 0, "", "");
                inv.warehouse.id   = GetID(apiData, AbMasterListType.Warehouse, voucher_item_data.warehouse, "", true, "", null, 0, "", "");
                // A null cctype defaults to "Credit". This also writes into the row object, which
                // is the same instance the item loop reads as the first line.
                if (voucher_item_data.cctype == null)
                    voucher_item_data.cctype = "Credit";
                // GetComboValue turns the sheet text into a numeric value, which is cast to
                // AbInvoiceType here.
                inv.type = (AbInvoiceType)GetComboValue(voucher_item_data.cctype, typeof(AbInvoiceType));
                // For credit notes, the reason is read from return_reason and the type is forced
                // to ReturnNote, replacing whatever cctype gave.
                if (master_type == AbMenuMaster.CreditNote)
                {
                    inv.reason_for_issue_note = (ABReasonForIssueNote)GetComboValue(voucher_item_data.return_reason, typeof(ABReasonForIssueNote));
                    inv.type = AbInvoiceType.ReturnNote;
                }

                // Sales vouchers and credit notes (a customer's) resolve the category, party and GST type against sales masters,
                // and all other modules use purchase masters. The party lookup also receives the
                // row and master_type.
                if (modules == AbModules.Sales || master_type == AbMenuMaster.CreditNote)
                {
                    inv.category.id     = GetID(apiData, AbMasterListType.SalesCategory, voucher_item_data.category, "", true, "", null, 0, "", "");
                    inv.party.id        = GetID(apiData, AbMasterListType.SalesParty, voucher_item_data.party, "", true, "", voucher_item_data, master_type, "", "");
                    // gst_type stays numeric and is passed later to UpdateItemInfo for every item
                    // line of this voucher.
                    inv.gst_type        = GetComboValue(voucher_item_data.gst_type, typeof(AbSalesGSTType));
                }
                else
                {
                    inv.category.id     = GetID(apiData, AbMasterListType.PurchaseCategory, voucher_item_data.category, "", true, "", null, 0, "", "");
                    inv.party.id        = GetID(apiData, AbMasterListType.Vendor, voucher_item_data.party, "", true, "", voucher_item_data, master_type, "", "");
                    inv.gst_type        = GetComboValue(voucher_item_data.gst_type, typeof(AbPurchaseGSTType));
                }
                // The process is resolved for every voucher, whichever branch was taken above.
                inv.process.id = GetID(apiData, AbMasterListType.System_Process, voucher_item_data.process, "", true, "", null, 0, "", "");

                //party input changed
                if (!AbValidateData.IsValidGUID(inv.party.id))
                {
                    // The voucher is skipped before any item lines are built. The failure row is
                    // logged with index 0 and the label "VNo: " plus the voucher number, so the
                    // spreadsheet row position is not recorded.
                    if (general.excel_import_stop_at_error == true)
                        return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "VNo: " + voucher_number + " Party id missing");
                    else
                    {
                        AbGeneralFunction.AddInFail(dtFailed, 0, "VNo: " + voucher_number, "Party id missing");
                        continue;
                    }
                }
                // The cash/bank ledger is resolved only after the party check, so a voucher
                // dropped for a missing party makes no further lookups.
                inv.cash_bank_gl.id = GetID(apiData, AbMasterListType.CashBank, voucher_item_data.cash_bank_gl, "", true, "", null, 0, "", "");

                AbIPartyInfo fp = null;
                // fp is looked up in the cache first and fetched only on a miss. Its fields then
                // fill the email, address, GST, contact and place-of-supply fallbacks below.
                if (dict_party.ContainsKey(inv.party.id) == true)
                {
                    fp = dict_party[inv.party.id];
                }
                else
                {
                    fp = FABDataService.GetPartyInfoInImport(apiData, inv.party.id);
                    dict_party.Add(inv.party.id, fp);
                }
                //party emails input here
                inv.party_email = ABConvert.ToString(voucher_item_data.party_email);
                // A blank email in the sheet falls back to the party's billing email. Address, GST
                // number, contact person and shipping address below follow the same pattern: the
                // sheet value wins, and the party value is used only when the sheet cell is blank
                // or whitespace.
                if (string.IsNullOrWhiteSpace(inv.party_email))
                    inv.party_email = fp.billing_email;

                //tally id input here
                inv.tally_id = ABConvert.ToString(voucher_item_data.tally_id);

                //ref vno input here
                inv.ref_vno = ABConvert.ToString(voucher_item_data.ref_vno);
                inv.billing_address = ABConvert.ToString(voucher_item_data.billing_address);
                if (string.IsNullOrWhiteSpace(inv.billing_address))
                    inv.billing_address = fp.billing_address;

                inv.party_gst_no = ABConvert.ToString(voucher_item_data.party_gst_no);
                if (string.IsNullOrWhiteSpace(inv.party_gst_no))
                    inv.party_gst_no = fp.gst;

                inv.party_contact_person = ABConvert.ToString(voucher_item_data.party_contact_person);
                if (string.IsNullOrWhiteSpace(inv.party_contact_person))
                    inv.party_contact_person = fp.contact_person;

                inv.shipping_address = ABConvert.ToString(voucher_item_data.shipping_address);
                if (string.IsNullOrWhiteSpace(inv.shipping_address))
                    inv.shipping_address = fp.shipping_address;
                // Currency is stored as the id string itself; there is no nested .id here as in
                // the other masters.
                inv.currency_code       = GetID(apiData, AbMasterListType.Currency, voucher_item_data.currency_code, "", true, "", null, 0, "", "");
                inv.conversion_rate     = ABConvert.ToDouble(voucher_item_data.conv_rate);
                // A zero conversion rate becomes 1, so a blank rate cell leaves amounts in the
                // base currency unchanged.
                if (inv.conversion_rate == 0)
                    inv.conversion_rate = 1;

                inv.salesman.id         = GetID(apiData, AbMasterListType.Salesman, voucher_item_data.salesman, "", true, "", null, 0, "", "");
                inv.payment_term.id     = GetID(apiData, AbMasterListType.PaymentTerm, voucher_item_data.payment_term, "", true, "", null, 0, "", "");

                inv.ref_no          = ABConvert.ToString(voucher_item_data.ref_no);
                // Reference, agent bill, due and logistics dates are all parsed with the same
                // date_format and stored as date-time strings.
                inv.ref_date        = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.ref_date, date_format));

                inv.ag_bill_no      = ABConvert.ToString(voucher_item_data.ag_bill_no);
                inv.ag_bill_date    = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.ag_bill_date, date_format));
                inv.agent.id        = GetID(apiData, AbMasterListType.Agent, voucher_item_data.agent, "", true, "", null, 0, "", "");
                inv.due_date        = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.due_date, date_format));

                // tax_style holds the numeric ABTaxStyle value; the tax fallback for item lines
                // compares it against Inclusive.
                inv.tax_style               = GetComboValue(voucher_item_data.tax_style, typeof(ABTaxStyle));
                // For GST TDS voucher types, the tax amount is computed rather than read: taxable
                // 10000 at rate 2 gives 10000 × 2 / 100 = 200.
                if (ABConvertBusiness.IsGSTTDSVoucher(master_type) == true)
                {
                    inv.gst_tds_taxable         = ABConvert.ToDouble(voucher_item_data.gst_tds_taxable);
                    inv.gst_tds_tax_rate        = ABConvert.ToDouble(voucher_item_data.gst_tds_tax_rate);
                    inv.gst_tds_tax_amount      = inv.gst_tds_taxable * inv.gst_tds_tax_rate / 100;
                }

                inv.remark                  = ABConvert.ToString(voucher_item_data.narration);
                inv.logistic.destination = ABConvert.ToString(voucher_item_data.destination);
                inv.logistic.document_through = ABConvert.ToString(voucher_item_data.document_through);
                inv.logistic.no_of_packet = ABConvert.ToInt32(voucher_item_data.no_of_packet);
                inv.logistic.port_of_discharge = ABConvert.ToString(voucher_item_data.port_of_discharge);
                inv.logistic.port_of_landing = ABConvert.ToString(voucher_item_data.port_of_landing);
                inv.logistic.buyer_gst_in = ABConvert.ToString(voucher_item_data.buyer_gst_in);
                inv.logistic.shipping_charges = ABConvert.ToDouble(voucher_item_data.shipping_charges);
                inv.logistic.shipping_charge_type = GetComboValue(voucher_item_data.shipping_charge_type, typeof(AbTransportationCharges));
                inv.logistic.shipping_company.id = GetID(apiData, AbMasterListType.Shipper, voucher_item_data.shipping_company, "", true, "", null, 0, "", "");
                // A blank place of supply takes the party's state id. Otherwise the text is
                // resolved against the country-state master.
                if (string.IsNullOrWhiteSpace(voucher_item_data.place_of_supply) == true)
                    inv.logistic.place_of_supply.id = fp.state.id;
                else
                    inv.logistic.place_of_supply.id = GetID(apiData, AbMasterListType.CountryState, voucher_item_data.place_of_supply, "", true, "", null, 0, "", "");

                inv.logistic.shipping_mode = GetComboValue(voucher_item_data.shipping_mode, typeof(AbShippingMode));
                inv.logistic.shipping_tracking_no = ABConvert.ToString(voucher_item_data.shipping_tracking_no);
                inv.logistic.shipping_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.shipping_date, date_format));
                inv.logistic.bill_of_entry_no = ABConvert.ToString(voucher_item_data.bill_of_entry_no);
                inv.logistic.bill_of_entry_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.bill_of_entry_date, date_format));
                inv.logistic.vehicle_no = ABConvert.ToString(voucher_item_data.vehicle_no);
                inv.logistic.weight = ABConvert.ToDouble(voucher_item_data.weight);
                inv.logistic.cha = ABConvert.ToDouble(voucher_item_data.cha);
                inv.logistic.custom_duty = ABConvert.ToDouble(voucher_item_data.custom_duty);
                inv.logistic.freight = ABConvert.ToDouble(voucher_item_data.freight);
                inv.logistic.other_expense = ABConvert.ToDouble(voucher_item_data.other_overhead_exp);
                inv.logistic.einv_ack_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.einv_ack_date, date_format));
                inv.logistic.einv_ack_no = ABConvert.ToString(voucher_item_data.einv_ack_no);
                inv.logistic.einv_cancel_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.einv_cancel_date, date_format));
                inv.logistic.einv_cancel_reason = ABConvert.ToString(voucher_item_data.einv_cancel_reason);
                inv.logistic.einv_irn = ABConvert.ToString(voucher_item_data.einv_irn);
                inv.logistic.eway_bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.eway_bill_date, date_format));
                inv.logistic.eway_valid_upto = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(voucher_item_data.eway_valid_upto, date_format));
                inv.logistic.eway_bill_no = ABConvert.ToString(voucher_item_data.eway_bill_no);

                // The list always has five entries in udf1 to udf5 order, even when the cells are
                // empty.
                inv.udf_list = new List<string>() {     ABConvert.ToString(voucher_item_data.udf1),
                                                        ABConvert.ToString(voucher_item_data.udf2),
                                                        ABConvert.ToString(voucher_item_data.udf3),
                                                        ABConvert.ToString(voucher_item_data.udf4),
                                                        ABConvert.ToString(voucher_item_data.udf5)
                };

                //Ledger Attributes Update
                inv.ledger_attribute_list = new List<AbIIDValue>() {    new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute1, voucher_item_data.ledger_attribute1, "", true, "", null, 0, "", ""),voucher_item_data.ledger_attribute1),
                                                                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute2, voucher_item_data.ledger_attribute2, "", true, "", null, 0, "", ""),voucher_item_data.ledger_attribute2),
                                                                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute3, voucher_item_data.ledger_attribute3, "", true, "", null, 0, "", ""),voucher_item_data.ledger_attribute3),
                                                                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute4, voucher_item_data.ledger_attribute4, "", true, "", null, 0, "", ""),voucher_item_data.ledger_attribute4),
                                                                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute5, voucher_item_data.ledger_attribute5, "", true, "", null, 0, "", ""),voucher_item_data.ledger_attribute5)
                };

                //TDS data updation
                inv.tds_info.gross_amount   = ABConvert.ToDouble(voucher_item_data.tds_gross_amount);
                // The TDS fields are copied as given. tds_amount is read from the sheet and is not
                // derived from gross_amount and rate.
                inv.tds_info.ledger.id      = GetID(apiData, AbMasterListType.LEDGERMASTER, voucher_item_data.tds_gl, "", true, "", null, 0, "", "");
                inv.tds_info.rate           = ABConvert.ToDouble(voucher_item_data.tds_rate);
                inv.tds_info.section.id     = GetID(apiData, AbMasterListType.TDSSection, voucher_item_data.tds_section, "", true, "", null, 0, "", "");
                inv.tds_info.tds_amount     = ABConvert.ToDouble(voucher_item_data.tds_amount);



                // Item lines start empty and are filled from every row in the group, including the
                // first row that also supplied the header.
                inv.item_detail = new List<AbItemDetail>();

                foreach (AbIInvoiceImport detail_item_data in voucher_wise_data[voucher_number])
                {
                    AbItemDetail idtl = new AbItemDetail();
                    idtl.id                 = Guid.NewGuid().ToString();
                    // The item lookup also gets the whole row and master_type, unlike most lookups
                    // here, which pass null and 0.
                    idtl.item.id                = GetID(apiData, AbMasterListType.STOCKITEM, detail_item_data.detail_item, "", true, "", detail_item_data, master_type, "", "");
                    // An empty item GUID drops only this line in non-stop mode. The voucher
                    // continues with its other lines and adds nothing from this row to the totals.
                    if (ABConvert.ToGuid(idtl.item.id) == Guid.Empty)
                    {
                        if (general.excel_import_stop_at_error == true)
                            return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "VNo: " + voucher_item_data.vno + " Not able to create item with name: " + detail_item_data.detail_item);
                        else
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, voucher_item_data.vno, "Not able to create item with name: " + detail_item_data.detail_item);
                            continue;
                        }
                    }

                    // The sub-item is resolved with the item id as its parent argument, which is
                    // why this comes after the item check.
                    idtl.sub_item.id            = GetID(apiData, AbMasterListType.STOCKITEM_SUB, detail_item_data.detail_sub_item, idtl.item.id, true, "", null, 0, "", "");
                    // Attribute positions 0 to 4 match PurchaseAttribute1 to 5, and the apparel
                    // barcode below reads them by those indexes.
                    idtl.attribute_list = new List<AbIIDValue>() {  new AbIIDValue(GetID(apiData, AbMasterListType.PurchaseAttribute1,  detail_item_data.detail_attribute1, "", true, "", null, 0, "", ""), detail_item_data.detail_attribute1),
                                                                    new AbIIDValue(GetID(apiData, AbMasterListType.PurchaseAttribute2,  detail_item_data.detail_attribute2, "", true, "", null, 0, "", ""), detail_item_data.detail_attribute2),
                                                                    new AbIIDValue(GetID(apiData, AbMasterListType.PurchaseAttribute3,  detail_item_data.detail_attribute3, "", true, "", null, 0, "", ""), detail_item_data.detail_attribute3),
                                                                    new AbIIDValue(GetID(apiData, AbMasterListType.PurchaseAttribute4,  detail_item_data.detail_attribute4, "", true, "", null, 0, "", ""), detail_item_data.detail_attribute4),
                                                                    new AbIIDValue(GetID(apiData, AbMasterListType.PurchaseAttribute5,  detail_item_data.detail_attribute5, "", true, "", null, 0, "", ""), detail_item_data.detail_attribute5),
                };
                    idtl.batch_detail.batch_no = ABConvert.ToString(detail_item_data.detail_batch_no);
                    // The batch quantity is the same detail_qty cell that later sets the line
                    // quantity.
                    idtl.batch_detail.batch_qty = ABConvert.ToDouble(detail_item_data.detail_qty);
                    idtl.batch_detail.sale_rate = ABConvert.ToDouble(detail_item_data.detail_batch_sale_rate);
                    idtl.batch_detail.expiry_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(detail_item_data.detail_expiry_date, date_format));
                    idtl.batch_detail.manufacturing_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(detail_item_data.detail_manufacturing_date, date_format));
                    idtl.mrp                    = ABConvert.ToDouble(detail_item_data.detail_mrp);
                    idtl.effective_rate         = ABConvert.ToDouble(detail_item_data.detail_effective_rate);
                    idtl.misc1_rate             = ABConvert.ToDouble(detail_item_data.detail_misc1_rate);
                    idtl.misc1_value            = ABConvert.ToDouble(detail_item_data.detail_misc1_value);
                    idtl.misc2_rate             = ABConvert.ToDouble(detail_item_data.detail_misc2_rate);
                    idtl.misc2_value            = ABConvert.ToDouble(detail_item_data.detail_misc2_value);
                    idtl.misc3_rate             = ABConvert.ToDouble(detail_item_data.detail_misc3_rate);
                    idtl.misc3_value            = ABConvert.ToDouble(detail_item_data.detail_misc3_value);
                    idtl.pack_qty               = ABConvert.ToDouble(detail_item_data.detail_pack_qty);

                    idtl.unit.id                = GetID(apiData, AbMasterListType.UNIT, detail_item_data.detail_unit, "", true, "", null, 0, "", "");
                    idtl.pack_unit.id           = GetID(apiData, AbMasterListType.UNIT, detail_item_data.detail_pack_unit, "", true, "", null, 0, "", "");
                    idtl.grand_pack_qty         = ABConvert.ToDouble(detail_item_data.detail_gpack_qty);
                    idtl.grand_pack_unit.id     = GetID(apiData, AbMasterListType.UNIT, detail_item_data.detail_grand_pack_unit, "", true, "", null, 0, "", "");
                    idtl.project.id             = GetID(apiData, AbMasterListType.Projects, detail_item_data.detail_project, "", true, "", null, 0, "", "");
                    idtl.work_order.id          = GetID(apiData, AbMasterListType.WorkOrder, detail_item_data.detail_work_order, "", true, "", null, 0, "", "");
                    idtl.site.id                = GetID(apiData, AbMasterListType.SiteMaster, detail_item_data.detail_site, "", true, "", null, 0, "", "");
                    idtl.project_activity.id    = GetID(apiData, AbMasterListType.System_Process, detail_item_data.detail_project_activity, "", true, "", null, 0, "", "");
                    idtl.posting_gl.id          = GetID(apiData, AbMasterListType.LEDGERMASTER, detail_item_data.detail_posting_gl, "", true, "", null, 0, "", "");
                    idtl.salesman.id            = GetID(apiData, AbMasterListType.Salesman, detail_item_data.detail_salesman, "", true, "", null, 0, "", "");
                    idtl.print_description      = ABConvert.ToString(detail_item_data.detail_print_description);
                    idtl.free_qty               = ABConvert.ToDouble(detail_item_data.detail_free_qty);



                    idtl.gross                  = ABConvert.ToDouble(detail_item_data.detail_gross);
                    idtl.tare                   = ABConvert.ToDouble(detail_item_data.detail_tare);
                    idtl.line_level_barcode     = ABConvert.ToString(detail_item_data.detail_line_level_barcode);
                    // "AUTO" is matched in any letter case, and only for sales-side master types.
                    // If the barcode service does not return Success, the literal text "AUTO"
                    // stays on the line.
                    if ((ABConvert.ToString(idtl.line_level_barcode)).ToUpper().Equals("AUTO") == true && ABConvertBusiness.GetSalesOrPurchase(master_type) == AbSalesPurchase.Sales)
                    {
                        // The generated barcode is taken from the JsonDataTable of the returned
                        // object.
                        ABServiceRetObject ret_line_level_barcode = FABDataService.GetLineLevelBarcode(apiData, idtl.item.id);
                        if (ret_line_level_barcode.ReturnCode == APIReturnCode.Success)
                            idtl.line_level_barcode = ret_line_level_barcode.JsonDataTable;
                    }


                    idtl.sales_rate                 = ABConvert.ToDouble(detail_item_data.detail_sales_rate);
                    idtl.wholesale_rate             = ABConvert.ToDouble(detail_item_data.detail_wholesale_rate);
                    idtl.dealer_rate                = ABConvert.ToDouble(detail_item_data.detail_dealer_rate);
                    idtl.einvoice_description       = ABConvert.ToString(detail_item_data.einvoice_description);

                    // UpdateItemInfo fills idtl.item_info, which the apparel check on the next
                    // line reads, so this call must come before that check. It uses the shared
                    // item cache, the HSN code, the invoice date and the GST type.
                    UpdateItemInfo(apiData, master_type, idtl,dict_item,detail_item_data.detail_hsn_code, inv.vdate, inv.gst_type);

                    if (idtl.item_info.garment_item_type == ABBusinessItemType.Apparels)
                    {
                        // Apparel items on local purchase invoices and challans get one barcode
                        // entry built from this row. Its purchase rate is detail_rate and its
                        // sales rate is detail_mrp.
                        if (master_type == AbMenuMaster.PurchaseLocalInvoice || master_type == AbMenuMaster.PurchaseLocalChallan)
                        {
                            AbIBarcode ibarcode = new AbIBarcode();
                            ibarcode.qty        = ABConvert.ToDouble(detail_item_data.detail_qty);
                            ibarcode.pack_qty   = ABConvert.ToDouble(detail_item_data.detail_pack_qty);
                            ibarcode.gpack_qty  = ABConvert.ToDouble(detail_item_data.detail_gpack_qty);
                            ibarcode.barcode    = ABConvert.ToString(detail_item_data.detail_attribute_barcode);
                            ibarcode.attrib1.SetValue(idtl.attribute_list[0]);
                            ibarcode.attrib2.SetValue(idtl.attribute_list[1]);
                            ibarcode.attrib3.SetValue(idtl.attribute_list[2]);
                            ibarcode.attrib4.SetValue(idtl.attribute_list[3]);
                            ibarcode.attrib5.SetValue(idtl.attribute_list[4]);
                            ibarcode.pur_rate   = ABConvert.ToDouble(detail_item_data.detail_rate);
                            ibarcode.sales_rate = ABConvert.ToDouble(detail_item_data.detail_mrp);
                            idtl.barcode_details = new List<AbIBarcode>() { ibarcode };
                        }
                    }

                    // Matches from the barcode table replace barcode_details entirely, including
                    // any apparel entry built just above.
                    if (barcode_table != null)
                    {
                        // Single quotes are doubled so the values stay valid inside the DataTable
                        // filter expression; an item named O'Neil becomes 'O''Neil'. Rows must
                        // match both ref_no and detail_item.
                        DataRow[] barcode_rows = barcode_table.Select("ref_no = '" + ABConvert.ToString(detail_item_data.ref_no).Replace("'", "''") + "' And detail_item = '" + ABConvert.ToString(detail_item_data.detail_item).Replace("'", "''") + "'");
                        if (barcode_rows != null && barcode_rows.Length > 0)
                        {
                            idtl.barcode_details = new List<AbIBarcode>();
                            foreach (DataRow row in barcode_rows)
                            {
                                AbIBarcode ibar = new AbIBarcode();
                                ibar.barcode = ABConvert.ToString(row["Barcode"]);
                                ibar.attrib1.id = GetID(apiData, AbMasterListType.PurchaseAttribute1, ABConvert.ToString(row["Attribute1"]), "", true, "", null, 0, "", "");
                                ibar.attrib2.id = GetID(apiData, AbMasterListType.PurchaseAttribute2, ABConvert.ToString(row["Attribute2"]), "", true, "", null, 0, "", "");
                                ibar.attrib3.id = GetID(apiData, AbMasterListType.PurchaseAttribute3, ABConvert.ToString(row["Attribute3"]), "", true, "", null, 0, "", "");
                                ibar.attrib4.id = GetID(apiData, AbMasterListType.PurchaseAttribute4, ABConvert.ToString(row["Attribute4"]), "", true, "", null, 0, "", "");
                                ibar.attrib5.id = GetID(apiData, AbMasterListType.PurchaseAttribute5, ABConvert.ToString(row["Attribute5"]), "", true, "", null, 0, "", "");
                                // Every barcode row adds one entry, so a line can carry several
                                // barcodes with their own quantities and attributes.
                                ibar.qty = ABConvert.ToDouble(row["Qty"]);
                                // The one MarkupPer column feeds the retail, wholesale and dealer
                                // markups alike.
                                ibar.markup_per = ABConvert.ToDouble(row["MarkupPer"]);
                                ibar.wholesales_markup_per = ABConvert.ToDouble(row["MarkupPer"]);
                                ibar.dealer_markup_per = ABConvert.ToDouble(row["MarkupPer"]);
                                ibar.sales_rate = ABConvert.ToDouble(row["SalesRate"]);
                                ibar.wholesale_rate = ABConvert.ToDouble(row["WholesaleRate"]);
                                ibar.mrp = ABConvert.ToDouble(row["MRP"]);
                                ibar.pack_qty = ABConvert.ToDouble(row["pack_qty"]);
                                ibar.gpack_qty = ABConvert.ToDouble(row["gpack_qty"]);
                                ibar.pur_rate = ABConvert.ToDouble(row["pur_rate"]);
                                idtl.barcode_details.Add(ibar);
                            }
                        }
                    }

                    // The five item-master UDF cells are copied through as text on each line.
                    idtl.item_master_udf1   = ABConvert.ToString(detail_item_data.item_master_udf1);
                    idtl.item_master_udf2   = ABConvert.ToString(detail_item_data.item_master_udf2);
                    idtl.item_master_udf3   = ABConvert.ToString(detail_item_data.item_master_udf3);
                    idtl.item_master_udf4   = ABConvert.ToString(detail_item_data.item_master_udf4);
                    idtl.item_master_udf5   = ABConvert.ToString(detail_item_data.item_master_udf5);

                    idtl.qty                = ABConvert.ToDouble(detail_item_data.detail_qty);
                    idtl.rate               = ABConvert.ToDouble(detail_item_data.detail_rate);
                    // A nonzero amount from the sheet wins. Otherwise the amount is qty × rate, so
                    // 4 × 25.5 gives 102.
                    if (ABConvert.ToDouble(detail_item_data.detail_amount) != 0)
                        idtl.amount = ABConvert.ToDouble(detail_item_data.detail_amount);
                    else
                        idtl.amount = idtl.qty * idtl.rate;

                    idtl.remark             = ABConvert.ToString(detail_item_data.detail_remark);
                    idtl.service_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(detail_item_data.detail_service_date, date_format));

                    // The service location is assigned as it is, without the ABConvert step used
                    // for the other text cells.
                    idtl.service_location   = detail_item_data.detail_service_location;
                    idtl.tax.id               = GetID(apiData, AbMasterListType.TAX, detail_item_data.detail_tax, "", true, "", null, 0, "", "");
                    idtl.taxable            = ABConvert.ToDouble(detail_item_data.detail_taxable);
                    idtl.tax_amount         = ABConvert.ToDouble(detail_item_data.detail_tax_amount);
                    idtl.tax_rate           = ABConvert.ToDouble(detail_item_data.detail_tax_rate);
                    // When no tax master is resolved, the tax code and rate come from the item's
                    // own settings. Taxable and tax amount are then recomputed, overwriting the
                    // sheet values; if the lookup fails, the sheet values stay.
                    if (ABConvert.ToGuid(idtl.tax.id) == Guid.Empty)
                    {
                        //tax rate changes according to item level master
                        ABServiceRetObject ret = FABDataService.GetItemInfo(apiData, idtl.item.id, 0, inv.location.id, inv.party.id, inv.warehouse.id, "",
                                                    inv.vdate, master_type, "", "", 0, "", "", AbGetItemInfoCallingFrom.None);
                        if (ret.ReturnCode == APIReturnCode.Success)
                        {
                            AbIItemInfo item_info = ABConvert.JsonToClass(typeof(AbIItemInfo), ret.JsonDataTable) as AbIItemInfo;
                            idtl.tax.id = item_info.tax_code_id;
                            idtl.tax_rate = item_info.tax_rate;
                            // Inclusive style takes tax out of the amount. Amount 1180 with no
                            // misc and rate 18 gives 1180 / 1.18 = 1000 taxable and 180 tax.
                            // Exclusive style uses the amount less misc as taxable, so 1000 at 18
                            // gives 180 tax.
                            if (inv.tax_style == ABTaxStyle.Inclusive.GetHashCode())
                                idtl.taxable = (idtl.amount - idtl.misc1_value - idtl.misc2_value - idtl.misc3_value) / ((100 + idtl.tax_rate) / 100);
                            else
                                idtl.taxable = idtl.amount - idtl.misc1_value - idtl.misc2_value - idtl.misc3_value;

                            idtl.tax_amount = idtl.taxable * (item_info.tax_rate / 100);
                        }
                    }

                    // Only the central cess comes from the sheet; state and other cess are always
                    // zeroed on imported lines.
                    idtl.cess_amount        = ABConvert.ToDouble(detail_item_data.detail_cess_amount);
                    idtl.cess_rate          = ABConvert.ToDouble(detail_item_data.detail_cess_rate);
                    idtl.state_cess_amount  = 0;
                    idtl.state_cess_rate    = 0;

                    idtl.other_cess_amount  = 0;
                    idtl.other_cess_rate    = 0;
                    // Serial details are built from the row's serial_detail text for this item and
                    // sub-item.
                    idtl.multi_details      = SetMultiDetail(idtl.item.id, idtl.sub_item.id, detail_item_data.serial_detail);

                    // Document totals grow only for lines that reach this point, so lines dropped
                    // for a missing item add nothing. taxable_total uses the post-misc taxable
                    // value computed above.
                    inv.document_billing_charges.item_misc1_total   += idtl.misc1_value;
                    inv.document_billing_charges.item_misc2_total   += idtl.misc2_value;
                    inv.document_billing_charges.item_misc3_total   += idtl.misc3_value;
                    inv.document_billing_charges.taxable_total      += idtl.taxable; //after item misc added
                    inv.document_billing_charges.tax_amount_total   += idtl.tax_amount;
                    inv.document_billing_charges.bill_value         += idtl.amount;

                    inv.item_detail.Add(idtl);
                }


                // Header-level misc charges, bill amount and round-off come from the group's first
                // row. bill_amount is taken as given and is not checked against the bill_value
                // summed from the lines.
                inv.document_billing_charges.misc1_rate     = ABConvert.ToDouble(voucher_item_data.misc1_rate);
                inv.document_billing_charges.misc1_value    = ABConvert.ToDouble(voucher_item_data.misc1_value);
                inv.document_billing_charges.misc2_rate     = ABConvert.ToDouble(voucher_item_data.misc2_rate);
                inv.document_billing_charges.misc2_value    = ABConvert.ToDouble(voucher_item_data.misc2_value);
                inv.document_billing_charges.misc3_rate     = ABConvert.ToDouble(voucher_item_data.misc3_rate);
                inv.document_billing_charges.misc3_value    = ABConvert.ToDouble(voucher_item_data.misc3_value);
                inv.document_billing_charges.bill_amount    = ABConvert.ToDouble(voucher_item_data.bill_amount);
                inv.document_billing_charges.round_off      = ABConvert.ToDouble(voucher_item_data.round_off);

                // The import-mode flag is set on the invoice before it goes to the save call.
                inv.common_property.is_import_mode          = true;
                // Each voucher is saved on its own, so a later failure does not affect vouchers
                // already saved.
                ABServiceRetObject ret_save = FABDataService.SaveUpdate_Invoice(apiData, master_type, true, inv, "",0);
                // A null result counts as a failure with an empty message, so the log or error
                // text still names the voucher.
                if (ret_save == null || ret_save.ReturnCode != APIReturnCode.Success)
                {
                    string save_message = ret_save == null ? "" : ret_save.Message;
                    if (general.excel_import_stop_at_error == true)
                        return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "VNo: " + voucher_item_data.vno + " " + save_message);
                    else
                    {
                        AbGeneralFunction.AddInFail(dtFailed, 0, voucher_item_data.vno, save_message);
                        continue;
                    }

                }
                else
                {
                    // Only successfully saved vouchers are counted; skipped and failed ones appear
                    // only in dtFailed.
                    success_count += 1;
                }

            }

            // Reached only in non-stop mode or when every voucher succeeded; partial failures show
            // up only in dtFailed and success_count.
            return new ABServiceRetObject(APIReturnCode.Success, "");


        }

       
    }




    
}
