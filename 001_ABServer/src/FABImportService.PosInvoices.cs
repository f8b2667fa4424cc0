/*
 * Turns a JSON array of spreadsheet rows into POS invoices and saves each invoice through the data
 * service. Rows are first checked and grouped by voucher number. Each group then becomes one
 * invoice: its first row supplies the header, billing charges and tenders, and every row in the
 * group becomes one item line. Masters are resolved from their text, missing tax and posting
 * ledgers are taken from item data, and document totals are summed before the save. A company
 * setting decides whether a bad row or a failed save ends the import or is written to the failure
 * table.
 */
using ABGeneral;
using Integration;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SendGrid.Helpers.Mail;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;
using System.Web;

namespace ABServer
{
    internal static partial class FABImportService
    {
        /// <summary>
        /// Returns an error object on the first blocking problem, otherwise a success object;
        /// success_count is raised once per saved invoice and adds to whatever the caller passed
        /// in. dtFrom and dtTo filter voucher dates only when neither equals the database minimum
        /// date, and date_format is used to parse every date string in the rows.
        /// </summary>
        private static ABServiceRetObject Import_POSInvoice(APIExtendedData apiData, string json_data, DataTable dtFailed, DateTime dtFrom, DateTime dtTo, ref int success_count, string date_format, CustomerSpecific customer_specific = CustomerSpecific.None)
        {
            ABServiceRetObject eRetData = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string Err = "";
            int iTask = 1;
            string vno = "";
            AbItemDetail OneItemDetail = null;
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = "";

            try
            {
                AbICompanyGeneralSetup gen_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                AbICompanyBasicSetup basic_setup = ServerStatic.GetCompanyBasicSetup(apiData);
                AbICompanyInventorySetup inv_setup = ServerStatic.GetCompanyInventorySetup(apiData);

                // A null result means the JSON did not deserialize into the row list. Only the
                // first row is checked for a missing vno, so a null there is read as the column
                // being absent from the sheet.
                List<AbIPOSInvoiceImport> list = ABConvert.JsonToClass(typeof(List<AbIPOSInvoiceImport>), json_data) as List<AbIPOSInvoiceImport>;
                if (list == null)
                    return new ABServiceRetObject(APIReturnCode.Error5002_ImportJsonDataInvalid, "Invalid excel format");
                else if (list.Count == 0)
                    return new ABServiceRetObject(APIReturnCode.Error5002_ImportJsonDataInvalid, "No row to import");
                else if (list[0].vno == null)
                    return new ABServiceRetObject(APIReturnCode.Error5002_ImportJsonDataInvalid, "vno column not define");

                //Group WRT Vno
                Dictionary<string, List<AbIPOSInvoiceImport>> dict = new Dictionary<string, List<AbIPOSInvoiceImport>>();
                // The index i is the 0-based position in the imported list, and it is the sequence
                // number written to messages and to the failure table.
                for (int i = 0; i < list.Count; i++)
                {
                    AbIPOSInvoiceImport import = list[i];
                    if (string.IsNullOrWhiteSpace(import.vno))
                    {
                        // With excel_import_stop_at_error set, the whole import ends here before
                        // any invoice is built; otherwise the row is recorded as failed and
                        // skipped.
                        if (gen_setup.excel_import_stop_at_error)
                        {
                            return new ABServiceRetObject(APIReturnCode.Error, "Seq: " + i + " Voucher Number cannot be left blank");
                        }
                        else
                        {
                            AbGeneralFunction.AddInFail(dtFailed, i, "", "Voucher Number cannot be left blank");
                            continue;
                        }
                    }
                    else
                    {
                        // The date is parsed with the caller's format, and the same parse is
                        // repeated for the header at save time.
                        DateTime vdate = ABConvert.ToDateTimeFromString(import.vdate, date_format);
                        // Both bounds must be real dates for the range check to run; if either is
                        // the database minimum, every row passes.
                        if (dtFrom != ABConvert.DBMinimumDate && dtTo != ABConvert.DBMinimumDate)
                        {
                            // The bounds are inclusive, so a voucher dated exactly dtFrom or dtTo
                            // is kept.
                            if (vdate < dtFrom || vdate > dtTo)
                            {
                                if (gen_setup.excel_import_stop_at_error)
                                {
                                    return new ABServiceRetObject(APIReturnCode.Error, "VNo: " + import.vno + " Voucher Date [" + vdate.Day.ToString("D2") + "/" + vdate.Month.ToString("D2") + "/" + vdate.Year.ToString() + "] out of Financial Period - [" + dtFrom.ToString("dd/MM/yyyy") + " - " + dtTo.ToString("dd/MM/yyyy") + "]");
                                }
                                else
                                {
                                    AbGeneralFunction.AddInFail(dtFailed, i, import.vno, "Voucher Date [" + vdate.Day.ToString("D2") + "/" + vdate.Month.ToString("D2") + "/" + vdate.Year.ToString() + "] out of Financial Period - [" + dtFrom.ToString("dd/MM/yyyy") + " - " + dtTo.ToString("dd/MM/yyyy") + "]");
                                    continue;
                                }
                            }
                        }

                        // Rows sharing a vno are merged wherever they sit in the list, not only
                        // when they are adjacent. For example, rows with vno A, B, A give two
                        // groups: A with the first and third rows, B with the second.
                        if (!dict.ContainsKey(import.vno))
                        {
                            dict.Add(import.vno, new List<AbIPOSInvoiceImport>());
                        }
                        dict[import.vno].Add(import);
                    }
                }

                // The progress maximum is the number of voucher groups, matching the single
                // increase made per group in the save loop.
                AbGeneralFunction.SetOfflineProgressMax(dict.Count);

                // Loads the tender types of the current enterprise and company; backslashes and
                // single quotes in the ids are doubled before they go into the query text.
                DataSet dsTender = FABDataService.GetMisc(apiData, " Select id, name, type from mst_tender_type where enterprise_id = '" + ("" + apiData.enterprise_id).Replace("\\", "\\\\").Replace("'", "''") + "' and company_id = '" + ("" + apiData.company_id).Replace("\\", "\\\\").Replace("'", "''") + "' ", DatabaseType.Online, out Err);
                // Without any tender rows the import stops before any invoice is built, since
                // every invoice needs at least one tender entry.
                if (AbValidateData.IsNotValidDataSet(dsTender))
                    return new ABServiceRetObject(APIReturnCode.Error, "Define at least one tender");
                // Picks tenders whose type column equals the hash code of the Cash member; the
                // first match becomes the fallback tender for blank or unknown tender names. If
                // none match, the fallback id stays empty.
                DataRow[] rows_type_cash = dsTender.Tables[0].Select("type = " + ABTenderType.Cash.GetHashCode());
                string default_tender_id = "";
                if (rows_type_cash.Length > 0)
                {
                    default_tender_id = ABConvert.ToString(rows_type_cash[0]["id"]);
                }
                foreach (string s in dict.Keys)
                {
                    // vno holds the group key currently being processed.
                    vno = s;
                    AbGeneralFunction.IncreaseOfflineProgress();
                    // Header values come only from the group's first row, so header columns that
                    // differ in later rows of the same voucher are ignored.
                    AbIPOSInvoiceImport import = dict[s][0];
                    iTask = 2;

                    AbIPOSInvoice eRecord = new AbIPOSInvoice();
                    eRecord.id = Guid.NewGuid().ToString();
                    // The stored voucher number is built from prefix and num; the vno text is used
                    // only as the grouping key and in messages.
                    eRecord.voucher_number.prefix = ABConvert.ToString(import.prefix);
                    eRecord.voucher_number.num = ABConvert.ToInt32(import.num);
                    eRecord.vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(import.vdate, date_format));
                    // The counter is looked up by its name, and the warehouse is then read from
                    // that counter's record.
                    eRecord.counter.id = GetID(apiData, AbMasterListType.SalesCounter, import.counter, "", true, "");
                    // The stock stands in the counter's warehouse, as a bill saved at the counter, else the company's default.
                    eRecord.warehouse.id = FABDataService.Display_POS_Counter(apiData, eRecord.counter.id).warehouse.id;
                    if (!AbValidateData.IsValidGUID(eRecord.warehouse.id)) eRecord.warehouse.id = GetID(apiData, AbMasterListType.Warehouse, "", "", true, "");
                    // The walk-in party is resolved from the customer name, phone and state
                    // together.
                    eRecord.pos_party.id = GetPOSPartyID(apiData, import.customer, import.customer_phone, import.customer_state);
                    eRecord.currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
                    eRecord.salesman.id = GetID(apiData, AbMasterListType.SalesMan, import.salesman, "", true, "");
                    eRecord.agent.id = GetID(apiData, AbMasterListType.Agent, import.agent, "", true, "");
                    eRecord.remark = import.narration;
                    eRecord.coupon = import.coupon;
                    eRecord.pos_party_gst_no = import.pos_party_gst_no;
                    eRecord.billing_address = import.billing_address;
                    eRecord.shipping_address = import.shipping_address;
                    eRecord.ref_no = ABConvert.ToString(import.ref_no);
                    eRecord.ref_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(import.ref_date, date_format));
                    eRecord.udf_list = new List<string>
                    {
                        ABConvert.ToString(import.udf1),
                        ABConvert.ToString(import.udf2),
                        ABConvert.ToString(import.udf3),
                        ABConvert.ToString(import.udf4),
                        ABConvert.ToString(import.udf5),
                    };
                    // The text in these columns is turned into enum values by GetComboValue and
                    // cast to each field's type.
                    eRecord.gst_type = (AbSalesGSTType)GetComboValue(import.gst_type, typeof(AbSalesGSTType));
                    eRecord.tax_style = (ABTaxStyle)GetComboValue(import.tax_style, typeof(ABTaxStyle));
                    eRecord.delivery_type = (AbPOSDeliveryType)GetComboValue(import.delivery_type, typeof(AbPOSDeliveryType));
                    iTask = 3;

                    iTask = 4;
                    // Bill amount, bill value, the three misc charges and round off are taken as
                    // imported and are not recomputed from the item lines.
                    eRecord.document_billing_charges.bill_amount = ABConvert.ToDouble(import.bill_amount);
                    eRecord.document_billing_charges.bill_value = ABConvert.ToDouble(import.bill_value);
                    eRecord.document_billing_charges.misc1_rate = ABConvert.ToDouble(import.misc1_rate);
                    eRecord.document_billing_charges.misc1_value = ABConvert.ToDouble(import.misc1_value);
                    eRecord.document_billing_charges.misc2_rate = ABConvert.ToDouble(import.misc2_rate);
                    eRecord.document_billing_charges.misc2_value = ABConvert.ToDouble(import.misc2_value);
                    eRecord.document_billing_charges.misc3_rate = ABConvert.ToDouble(import.misc3_rate);
                    eRecord.document_billing_charges.misc3_value = ABConvert.ToDouble(import.misc3_value);
                    eRecord.document_billing_charges.round_off = ABConvert.ToDouble(import.round_off);

                    eRecord.tender_detail = new List<AbITenderDetail>();
                    string tender_data = ABConvert.ToString(import.tender_detail);
                    // A blank tender column yields one cash entry for the full bill_amount, using
                    // the default cash tender found earlier.
                    if (string.IsNullOrWhiteSpace(tender_data))
                    {
                        AbITenderDetail one_record = new AbITenderDetail();
                        one_record.type = ABTenderType.Cash;
                        one_record.tender.id = default_tender_id;
                        one_record.amount = ABConvert.ToDouble(import.bill_amount);
                        eRecord.tender_detail.Add(one_record);
                    }
                    else
                    {
                        // Entries are separated by '|' and each entry is "name,amount,number". For
                        // example, "Cash,500|CHQ,2000.00,28392" gives a 500 entry on the Cash
                        // tender and a 2000 entry on the CHQ tender carrying the number 28392.
                        foreach (string s1 in tender_data.Split('|'))
                        {
                            // For DD and CHQ Stores as "CHQ,2000.00,28392" delimited by ","
                            string[] s2 = s1.Split(',');
                            AbITenderDetail one_record = new AbITenderDetail();
                            // Tender names are matched exactly against the name column; single
                            // quotes are doubled so the DataTable filter expression stays valid.
                            DataRow[] rows = dsTender.Tables[0].Select("name = '" + s2[0].Replace("'", "''") + "'");
                            // The amount and the number are optional; an entry with no amount
                            // keeps the default amount and is dropped by the positive-amount check
                            // below.
                            if (s2.Length > 1)
                                one_record.amount = ABConvert.ToDouble(s2[1]);
                            if (s2.Length > 2)
                                one_record.tender_no = s2[2];
                            if (rows != null && rows.Length > 0)
                            {
                                one_record.type = (ABTenderType)ABConvert.ToInt32(rows[0]["type"]);
                                one_record.tender.id = ABConvert.ToString(rows[0]["id"]);
                            }
                            else
                            {
                                // A name with no matching tender falls back to the cash type and
                                // the default cash tender, so the amount is kept rather than lost.
                                one_record.type = ABTenderType.Cash;
                                one_record.tender.id = default_tender_id;
                            }
                            // Only positive amounts are kept, so entries such as "Cash,0" or
                            // negative amounts add nothing to the tender list.
                            if (one_record.amount > 0)
                                eRecord.tender_detail.Add(one_record);
                        }
                    }

                    iTask = 5;
                    // Each ledger attribute is stored both as the id resolved from its text and as
                    // the raw text itself.
                    eRecord.ledger_attribute_list = new List<AbIIDValue>
                    {
                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute1Master, import.ledger_attribute1, "", true, ""), import.ledger_attribute1),
                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute2Master, import.ledger_attribute2, "", true, ""), import.ledger_attribute2),
                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute3Master, import.ledger_attribute3, "", true, ""), import.ledger_attribute3),
                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute4Master, import.ledger_attribute4, "", true, ""), import.ledger_attribute4),
                        new AbIIDValue(GetID(apiData, AbMasterListType.LedgerAttribute5Master, import.ledger_attribute5, "", true, ""), import.ledger_attribute5),
                    };

                    iTask = 6;
                    eRecord.item_detail = new List<AbItemDetail>();
                    // Every row of the group becomes an item line, the first row included, so the
                    // row that supplied the header also supplies the first line.
                    foreach (AbIPOSInvoiceImport import1 in dict[s])
                    {
                        OneItemDetail = new AbItemDetail();
                        OneItemDetail.id = Guid.NewGuid().ToString();
                        // Item and SubItem
                        OneItemDetail.item.id = GetID(apiData, AbMasterListType.Item, import1.detail_item, "", true, "");
                        // The sub-item lookup receives the item id resolved just above, so it must
                        // run after the item is resolved.
                        OneItemDetail.sub_item.id = GetID(apiData, AbMasterListType.ItemSubItemMaster, import1.detail_sub_item, OneItemDetail.item.id, true, "");
                        // Amount, Attribute
                        OneItemDetail.amount = ABConvert.ToDouble(import1.detail_amount);
                        OneItemDetail.attribute_list = new List<AbIIDValue>
                        {
                            new AbIIDValue(GetID(apiData, AbMasterListType.ItemAttribute1MasterMaster, import1.detail_attribute1, "", true, ""), import1.detail_attribute1),
                            new AbIIDValue(GetID(apiData, AbMasterListType.ItemAttribute2MasterMaster, import1.detail_attribute2, "", true, ""), import1.detail_attribute2),
                            new AbIIDValue(GetID(apiData, AbMasterListType.ItemAttribute3MasterMaster, import1.detail_attribute3, "", true, ""), import1.detail_attribute3),
                            new AbIIDValue(GetID(apiData, AbMasterListType.ItemAttribute4MasterMaster, import1.detail_attribute4, "", true, ""), import1.detail_attribute4),
                            new AbIIDValue(GetID(apiData, AbMasterListType.ItemAttribute5MasterMaster, import1.detail_attribute5, "", true, ""), import1.detail_attribute5),
                        };
                        iTask = 7;

                        // Batch details
                        OneItemDetail.batch_detail.batch_no = ABConvert.ToString(import1.detail_batch_no);
                        // Batch quantity and line quantity both come from the same detail_qty
                        // column.
                        OneItemDetail.batch_detail.batch_qty = ABConvert.ToDouble(import1.detail_qty);
                        OneItemDetail.batch_detail.sale_rate = ABConvert.ToDouble(import1.detail_batch_sale_rate);
                        OneItemDetail.batch_detail.expiry_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(import1.detail_expiry_date, date_format));
                        OneItemDetail.batch_detail.manufacturing_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(import1.detail_manufacturing_date, date_format));
                        OneItemDetail.mrp = ABConvert.ToDouble(import1.detail_mrp);
                        OneItemDetail.effective_rate = ABConvert.ToDouble(import1.detail_effective_rate);
                        OneItemDetail.misc1_rate = ABConvert.ToDouble(import1.detail_misc1_rate);
                        OneItemDetail.misc1_value = ABConvert.ToDouble(import1.detail_misc1_value);
                        OneItemDetail.misc2_rate = ABConvert.ToDouble(import1.detail_misc2_rate);
                        OneItemDetail.misc2_value = ABConvert.ToDouble(import1.detail_misc2_value);
                        OneItemDetail.misc3_rate = ABConvert.ToDouble(import1.detail_misc3_rate);
                        OneItemDetail.misc3_value = ABConvert.ToDouble(import1.detail_misc3_value);
                        OneItemDetail.pack_qty = ABConvert.ToDouble(import1.detail_pack_qty);
                        OneItemDetail.pack_unit.id = GetID(apiData, AbMasterListType.Unit, import1.detail_pack_unit, "", true, "");
                        OneItemDetail.grand_pack_unit.id = GetID(apiData, AbMasterListType.Unit, import1.detail_grand_pack_unit, "", true, "");
                        OneItemDetail.posting_gl.id = GetID(apiData, AbMasterListType.GeneralLedger, import1.detail_posting_gl, "", true, "");
                        OneItemDetail.print_description = ABConvert.ToString(import1.detail_print_description);
                        OneItemDetail.free_qty = ABConvert.ToDouble(import1.detail_free_qty);

                        // iTask marks how far the current line got; the catch block appends it to
                        // the error text so a failure can be placed at a step.
                        iTask = 8;
                        OneItemDetail.item_info = new AbIItemInfoInDisplay();
                        // The item's full master is fetched to fill item_info. If the call returns
                        // null or its JSON does not deserialize, item_info stays empty and the
                        // posting ledger is not defaulted.
                        ABServiceRetObject ib = FABDataService.Display_Item(apiData, OneItemDetail.item.id, true);
                        iTask = 9;
                        if (ib != null)
                        {
                            iTask = 10;
                            AbIItemMaster uday = ABConvert.JsonToClass(typeof(AbIItemMaster), ib.JsonDataTable) as AbIItemMaster;
                            if (uday != null)
                            {
                                iTask = 11;
                                OneItemDetail.item_info.CopyFrom(uday);
                                iTask = 12;
                                // A posting ledger that was not given or did not resolve to a GUID
                                // is replaced by the item's sales ledger.
                                if (ABConvert.ToGuid(OneItemDetail.posting_gl.id) == Guid.Empty)
                                {
                                    iTask = 13;
                                    OneItemDetail.posting_gl.id = ABConvert.ToString(uday.sales_gl_id);
                                }
                            }
                        }
                        iTask = 14;

                        OneItemDetail.item_master_udf1 = ABConvert.ToString(import1.item_master_udf1);
                        OneItemDetail.item_master_udf2 = ABConvert.ToString(import1.item_master_udf2);
                        OneItemDetail.item_master_udf3 = ABConvert.ToString(import1.item_master_udf3);
                        OneItemDetail.item_master_udf4 = ABConvert.ToString(import1.item_master_udf4);
                        OneItemDetail.item_master_udf5 = ABConvert.ToString(import1.item_master_udf5);

                        OneItemDetail.qty = ABConvert.ToDouble(import1.detail_qty);
                        OneItemDetail.rate = ABConvert.ToDouble(import1.detail_rate);
                        OneItemDetail.remark = ABConvert.ToString(import1.detail_remark);
                        OneItemDetail.service_date = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(import1.detail_service_date, date_format));
                        OneItemDetail.service_location = import1.detail_service_location;
                        OneItemDetail.tax.id = GetID(apiData, AbMasterListType.TaxMaster, import1.detail_tax, "", true, "");
                        OneItemDetail.taxable = ABConvert.ToDouble(import1.detail_taxable);
                        OneItemDetail.tax_amount = ABConvert.ToDouble(import1.detail_tax_amount);
                        OneItemDetail.tax_rate = ABConvert.ToDouble(import1.detail_tax_rate);
                        // When no tax code resolves from the row, tax code and rate come from the
                        // item info lookup, and taxable and tax amount are recalculated, replacing
                        // the imported values. If that lookup does not succeed, the imported
                        // taxable and tax amount are kept.
                        if (ABConvert.ToGuid(OneItemDetail.tax.id) == Guid.Empty)
                        {
                            ABServiceRetObject item_info_ret = FABDataService.GetItemInfo(apiData, OneItemDetail.item.id, 0, eRecord.location.id, eRecord.party.id, "", "", eRecord.vdate, AbMenuMaster.POSInvoice, "", eRecord.pos_party.id);
                            if (item_info_ret.ReturnCode == APIReturnCode.Success)
                            {
                                AbIItemInfo item_info = ABConvert.JsonToClass(typeof(AbIItemInfo), item_info_ret.JsonDataTable) as AbIItemInfo;
                                OneItemDetail.tax.id = item_info.tax_code_id;
                                OneItemDetail.tax_rate = item_info.tax_rate;
                                // For inclusive tax, amount less the three misc values is divided
                                // by 1 plus the rate over 100: 1180 at 18% gives taxable 1000 and
                                // tax 180. For exclusive tax, 1000 at 18% gives taxable 1000 and
                                // tax 180.
                                if (eRecord.tax_style == ABTaxStyle.Inclusive)
                                    OneItemDetail.taxable = (OneItemDetail.amount - OneItemDetail.misc1_value - OneItemDetail.misc2_value - OneItemDetail.misc3_value) / ((100.0 + OneItemDetail.tax_rate) / 100.0);
                                else
                                    OneItemDetail.taxable = OneItemDetail.amount - OneItemDetail.misc1_value - OneItemDetail.misc2_value - OneItemDetail.misc3_value;
                                OneItemDetail.tax_amount = OneItemDetail.taxable * (item_info.tax_rate / 100.0);
                            }
                        }
                        OneItemDetail.unit.id = GetID(apiData, AbMasterListType.Unit, import1.detail_unit, "", true, "");

                        iTask = 15;
                        // Only the central cess is imported; state and other cess are set to zero
                        // whatever the row holds.
                        OneItemDetail.cess_amount = ABConvert.ToDouble(import1.detail_cess_amount);
                        OneItemDetail.cess_rate = ABConvert.ToDouble(import1.detail_cess_rate);
                        OneItemDetail.state_cess_amount = 0;
                        OneItemDetail.state_cess_rate = 0;
                        OneItemDetail.other_cess_amount = 0;
                        OneItemDetail.other_cess_rate = 0;

                        iTask = 16;
                        // The serial column is handed to SetMultiDetail together with the resolved
                        // item and sub-item ids.
                        OneItemDetail.multi_details = SetMultiDetail(OneItemDetail.item.id, OneItemDetail.sub_item.id, import1.serial_detail);
                        eRecord.item_detail.Add(OneItemDetail);
                    }

                    iTask = 17;
                    // The record is flagged as import mode before it is saved.
                    eRecord.common_property.is_import_mode = true;
                    // Per-line misc, taxable and tax values are summed into the document totals
                    // after all lines are built; each sum is added onto whatever value the new
                    // record already holds.
                    foreach (AbItemDetail item_detail in eRecord.item_detail)
                    {
                        eRecord.document_billing_charges.item_misc1_total += ABConvert.ToDouble(item_detail.misc1_value);
                        eRecord.document_billing_charges.item_misc2_total += ABConvert.ToDouble(item_detail.misc2_value);
                        eRecord.document_billing_charges.item_misc3_total += ABConvert.ToDouble(item_detail.misc3_value);
                        eRecord.document_billing_charges.taxable_total += ABConvert.ToDouble(item_detail.taxable);
                        eRecord.document_billing_charges.tax_amount_total += ABConvert.ToDouble(item_detail.tax_amount);
                    }

                    // Each invoice is saved on its own inside the loop, so if a later group fails
                    // and ends the import, this method does not undo invoices saved before it.
                    ABServiceRetObject eInvRetData = FABDataService.SaveUpdate_POSInvoice(apiData, AbMenuMaster.POSInvoice, true, eRecord);
                    iTask = 18;
                    if (eInvRetData == null || eInvRetData.ReturnCode != APIReturnCode.Success)
                    {
                        // With stop-at-error set, a failed save ends the whole import; otherwise
                        // the failure is recorded with sequence 0 and the voucher number, and the
                        // next group is processed.
                        if (gen_setup.excel_import_stop_at_error)
                        {
                            return new ABServiceRetObject(APIReturnCode.Error, "VNo: " + import.vno + " " + eInvRetData.Message);
                        }
                        else
                        {
                            AbGeneralFunction.AddInFail(dtFailed, 0, import.vno, eInvRetData == null ? "" : eInvRetData.Message);
                            continue;
                        }
                    }
                    else
                    {
                        // For BrisaTix, a PDF print of the saved invoice is generated, and its link
                        // goes in the return value. Each successful invoice overwrites the link,
                        // so only the last one is returned.
                        if (customer_specific == CustomerSpecific.BrisaTix)
                        {
                            ABServiceRetObject eServRetData1 = FABUtilityService.GetDocumentPrint(apiData, eRecord.id, "", ABPrintMenuMaster.POSInvoice, 1, AbFileTypes.PDF, false, false);
                            // A print that fails or returns no file name leaves the link
                            // unchanged, and the invoice still counts as saved.
                            if (eServRetData1 != null && eServRetData1.ReturnCode == APIReturnCode.Success && !string.IsNullOrWhiteSpace(eServRetData1.IDValue))
                            {
                                string pdfName = eServRetData1.IDValue;
                                // The link is a fixed base path followed by the returned file
                                // name.
                                ret.JsonDataTable = "https://docs.example/ABDocLink/" + pdfName;
                            }
                        }
                        success_count++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole import, even when stop-at-error is off, and its
                // message is returned with the step marker appended.
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message + " " + iTask);
            }
            // JsonDataTable is empty unless the customer-specific print step set a link; failed
            // rows and groups are reported only through dtFailed.
            return ret;
        }
    }
}
