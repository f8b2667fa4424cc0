/*
 * Accepts POS orders, POS invoices and sales invoices from an outside caller and feeds them into
 * the general transaction import, and cancels a POS invoice by voucher number. Every entry point
 * first calls GetAPIData, which logs in with a fixed account and returns the session data that all
 * later queries and imports run under; an error from it stops the call. The save methods flatten
 * each document into one import row per detail line, repeating the header values on every row.
 * They then serialize the list to JSON and hand it to FABImportService.Import_MasterTransaction,
 * and any exception is caught and returned as an Error result.
 */
using ABGeneral;
using ABServer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    static class FABImportExternal
    {
        /// <summary>
        /// Builds session data by logging in with fixed credentials and converting the login's
        /// JsonDataTable into APIExtendedData. On failure it returns null, with error set to the
        /// login message or a cast message. A non-blank company_code is looked up in ent_company on
        /// the static database, with single quotes doubled to keep the literal intact. If a row is
        /// found, its id and the code replace the session's company; otherwise the login's company
        /// is kept.
        /// </summary>
        internal static APIExtendedData GetAPIData(string company_code, out string error)
        {
            ABServiceRetObject login_result = FABDataService.LoginUser("Test", "Test", true); ;
            if (login_result.ReturnCode != APIReturnCode.OK)
            {
                error = login_result.Message;
                return null;
            }
            APIExtendedData api_data = ABConvert.JsonToClass(typeof(APIExtendedData), login_result.JsonDataTable) as APIExtendedData;
            if (api_data == null)
            {
                error = "Unable to cast loging response";
                return null;
            }
            if (!string.IsNullOrWhiteSpace(company_code))
            {
                DataSet ds_company = FABDataService.GetMisc(null, "select id from ent_company where code = '" + company_code.Replace("'", "''") + "'", DatabaseType.Static, out error, true);
                if (!AbValidateData.IsNotValidDataSet(ds_company))
                {
                    api_data.company_code = company_code;
                    api_data.company_id = ABConvert.ToString(ds_company.Tables[0].Rows[0]["id"]);
                }
            }
            // Set last, so any error text from the company lookup is discarded; callers treat only
            // non-blank error as failure.
            error = "";
            return api_data;
        }
        /// <summary>
        /// Cancels one POS invoice once both inputs are non-blank. It finds the invoice by company,
        /// POS invoice type and voucher number, marks it Cancelled with the remark, and writes the
        /// resulting changes with SetData.
        /// </summary>
        internal static ABServiceRetObject CancelExternal_POSInvoice(string voucher_no, string remark)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(voucher_no))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid input: voucher_no");
                }
                if (string.IsNullOrWhiteSpace(remark))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid input: remark");
                }

                string error = "";
                // An empty company code keeps the login's company, so the invoice is searched
                // within that company; every caller in this class passes an empty code.
                var api_data = GetAPIData("", out error);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }

                string id = "";
                DataSet ds = FABDataService.GetMisc(api_data, "select id from tr_invoice where company_id = '" + api_data.company_id + "' and vtype = " + (int)AbMenuMaster.InvoicePOS + " and vno = '" + voucher_no.Replace("'", "''") + "'", DatabaseType.Online, out error, true);
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid voucher_no: " + voucher_no);
                }
                // If several invoices share the voucher number, the first returned row is the one
                // cancelled.
                id = ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);

                // The list starts empty and is passed to UpdateDocumentStatus and then to SetData,
                // so whatever the status update adds to it is what gets saved. A non-OK result
                // from the update is returned before anything is written.
                List<SetDataInfo> list_sample_column_templates = new List<SetDataInfo>();
                var result = FABDataService.UpdateDocumentStatus(api_data, AbMenuMaster.InvoicePOS, id, voucher_no, remark, AbDocumentStatus.Cancelled, false, list_sample_column_templates);
                if (result.ReturnCode != APIReturnCode.OK)
                {
                    return result;
                }

                return DataAccess.SetData(api_data, list_sample_column_templates);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a failed lookup or save, becomes an Error
                // result carrying only its message.
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        /// <summary>
        /// Imports POS orders by turning each ABExternalPOSOrder into one AbIPOSOrderImport row per
        /// detail line. All rows of all orders go to the importer in a single call for the OrderPOS
        /// menu.
        /// </summary>
        internal static ABServiceRetObject Save_POSOrder(List<ABExternalPOSOrder> info_list)
        {
            try
            {
                string error = "";
                // Login happens before the input is checked, so an empty list still costs a login.
                var api_data = GetAPIData("", out error);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // Null and empty lists are rejected. With null, the message ends right after the
                // prefix, because concatenating null adds nothing; with an empty list, it shows
                // the list's type name.
                if (info_list == null || info_list.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + info_list);
                }

                List<AbIPOSOrderImport> registration_list = new List<AbIPOSOrderImport>();
                // The counter always comes from the logged-in user's access settings, never from
                // the input.
                var user_data_access = ServerStatic.GetUserDataAccess(api_data, api_data.user_id);
                foreach (ABExternalPOSOrder dr_input in info_list)
                {
                    // index restarts at 1 for each order, so detail_sequence runs 1, 2, 3 within
                    // every document.
                    int index = 1;
                    foreach (ABExternalPOSOrderDetail drd in dr_input.details)
                    {
                        AbIPOSOrderImport dr = new AbIPOSOrderImport();
                        dr.prefix = dr_input.prefix;
                        dr.num = dr_input.num;
                        dr.vdate = dr_input.vdate;
                        dr.counter = user_data_access.default_counter_id;
                        dr.customer = dr_input.customer;
                        // customer_phone receives the same customer value as customer.
                        dr.customer_phone = dr_input.customer;
                        dr.salesman = dr_input.salesman;
                        dr.narration = dr_input.narration;
                        dr.ref_no = dr_input.ref_no;
                        dr.ref_date = dr_input.ref_date;
                        dr.udf1 = dr_input.udf1;
                        dr.udf2 = dr_input.udf2;
                        dr.udf3 = dr_input.udf3;
                        dr.udf4 = dr_input.udf4;
                        dr.udf5 = dr_input.udf5;

                        // The document discount is copied onto every row of the order.
                        dr.misc1_value = ABConvert.ToString(dr_input.doc_discount);

                        dr.detail_item = drd.item;
                        dr.detail_sequence = index.ToString();
                        // The item text doubles as the print description.
                        dr.detail_print_description = drd.item;
                        dr.detail_qty = ABConvert.ToString(drd.qty);
                        dr.detail_rate = ABConvert.ToString(drd.rate);
                        // The line amount is qty times rate before any discount, so qty 2 at rate
                        // 15.5 gives 31. The line discount goes separately into
                        // detail_misc1_value.
                        dr.detail_amount = ABConvert.ToString(drd.qty * drd.rate);

                        dr.detail_misc1_value = ABConvert.ToString(drd.discount);
                        dr.detail_remark = drd.remark;
                        registration_list.Add(dr);
                        ++index;
                    }
                }
                // The whole flat list is serialized once and imported in one call, with the empty
                // strings and CustomerSpecific.None passed through as given.
                string input_json = ABConvert.ClassToJson(registration_list);
                return FABImportService.Import_MasterTransaction(api_data, AbMenuMaster.OrderPOS, "", input_json, "", "", CustomerSpecific.None);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        /// <summary>
        /// Flattens POS invoices the same way as Save_POSOrder. It adds customer state, GST number,
        /// addresses, the POS delivery type, bill totals, the tender split and a unit lookup per
        /// line, and imports under InvoicePOS with CustomerSpecific.POMP.
        /// </summary>
        internal static ABServiceRetObject Save_POSInvoice(List<ABExternalPOSOrder> info_list)
        {
            try
            {
                string error = "";
                var api_data = GetAPIData("", out error);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                if (info_list == null || info_list.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + info_list);
                }

                List<AbIPOSInvoiceImport> registration_list = new List<AbIPOSInvoiceImport>();
                var user_data_access = ServerStatic.GetUserDataAccess(api_data, api_data.user_id);
                foreach (ABExternalPOSOrder dr_input in info_list)
                {
                    int index = 1;
                    // A first pass totals qty times rate over all lines of the invoice, so lines
                    // of 2 at 10 and 1 at 5 give 25. The total ignores discounts and is written as
                    // bill_value on every row, while bill_amount carries the caller's doc_amount
                    // unchanged.
                    double total_bill_value = 0;
                    foreach (ABExternalPOSOrderDetail dr in dr_input.details)
                    {
                        total_bill_value += (dr.qty * dr.rate);
                    }

                    foreach (ABExternalPOSOrderDetail drd in dr_input.details)
                    {
                        AbIPOSInvoiceImport dr = new AbIPOSInvoiceImport();
                        dr.prefix = dr_input.prefix;
                        dr.num = dr_input.num;
                        // vno is the text form of num, set alongside prefix and num.
                        dr.vno = dr_input.num.ToString();
                        dr.vdate = dr_input.vdate;
                        // As with orders, the counter comes from the user's default, not from the
                        // input.
                        dr.counter = user_data_access.default_counter_id;
                        dr.customer = dr_input.customer;
                        dr.customer_phone = dr_input.customer;
                        dr.customer_state = dr_input.state;
                        dr.pos_party_gst_no = dr_input.gst_no;
                        dr.delivery_type = AbPOSDeliveryType.POS.ToString();
                        dr.salesman = dr_input.salesman;
                        dr.narration = dr_input.narration;
                        dr.ref_no = dr_input.ref_no;
                        dr.ref_date = dr_input.ref_date;
                        dr.shipping_address = dr_input.shipping_address;
                        dr.billing_address = dr_input.billing_address;
                        dr.udf1 = dr_input.udf1;
                        dr.udf2 = dr_input.udf2;
                        dr.udf3 = dr_input.udf3;
                        dr.udf4 = dr_input.udf4;
                        dr.udf5 = dr_input.udf5;

                        dr.misc1_value = ABConvert.ToString(dr_input.doc_discount);
                        dr.bill_amount = ABConvert.ToString(dr_input.doc_amount);
                        // Encodes at most two tenders as name,amount pairs joined by a bar, so
                        // tenders Cash 100 and Card 50 give text like Cash,100|Card,50. The comma
                        // and bar are literals, so they appear even when the second tender is
                        // unused.
                        dr.tender_detail = ABConvert.ToString(dr_input.tender1_name) + "," + ABConvert.ToString(dr_input.tender1_amount) + "|" + ABConvert.ToString(dr_input.tender2_name) + "," + ABConvert.ToString(dr_input.tender2_amount);
                        dr.bill_value = total_bill_value.ToString();
                        dr.detail_item = drd.item;

                        // Resolves the item text to an id, and only when that gives a non-empty
                        // Guid are the item's stock and pack unit ids read from mst_item.
                        // Otherwise the row goes without units. The lookup runs once per line,
                        // even when lines repeat an item.
                        string item_id = FABImportService.GetID(api_data, AbMasterListType.Item, drd.item, "",true, "",null,0,"","");
                        if (ABConvert.ToGuid(item_id) != Guid.Empty)
                        {
                            DataSet ds = FABDataService.GetMisc(api_data, "select stock_unit_id, pack_unit_id from mst_item where id = '" + item_id + "'", DatabaseType.Online, out error, true);
                            if (!AbValidateData.IsNotValidDataSet(ds))
                            {
                                DataRow drs = ds.Tables[0].Rows[0];
                                dr.detail_unit = ABConvert.ToString(drs["stock_unit_id"]);
                                dr.detail_pack_unit = ABConvert.ToString(drs["pack_unit_id"]);
                            }
                        }
                        dr.detail_sequence = index.ToString();
                        dr.detail_print_description = drd.item;
                        dr.detail_qty = ABConvert.ToString(drd.qty);
                        dr.detail_rate = ABConvert.ToString(drd.rate);
                        dr.detail_amount = ABConvert.ToString(drd.qty * drd.rate);

                        dr.detail_misc1_value = ABConvert.ToString(drd.discount);
                        dr.detail_remark = drd.remark;
                        registration_list.Add(dr);
                        ++index;
                    }
                }
                string input_json = ABConvert.ClassToJson(registration_list);
                return FABImportService.Import_MasterTransaction(api_data, AbMenuMaster.InvoicePOS, "", input_json, "", "", CustomerSpecific.POMP);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        /// <summary>
        /// Imports sales invoices the same way, with party, place of supply, tax style, branch and
        /// warehouse in place of the POS fields and no tender detail. They are imported under the
        /// Invoice menu with CustomerSpecific.POMP.
        /// </summary>
        internal static ABServiceRetObject Save_Invoice(List<ABExternalInvoice> info_list)
        {
            try
            {
                string error = "";
                var api_data = GetAPIData("", out error);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                if (info_list == null || info_list.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: " + info_list);
                }

                List<AbIInvoiceImport> registration_list = new List<AbIInvoiceImport>();
                var user_data_access = ServerStatic.GetUserDataAccess(api_data, api_data.user_id);
                // Read once per call, and its base currency is applied to every row.
                var company_gs = ServerStatic.GetCompanyGeneralSetup(api_data);
                foreach (ABExternalInvoice dr_input in info_list)
                {
                    int index = 1;
                    double total_bill_value = 0;
                    // Detail lines use the POS detail type, and both the bill total and line
                    // amounts follow the same qty times rate rule as POS invoices.
                    foreach (ABExternalPOSOrderDetail dr in dr_input.details)
                    {
                        total_bill_value += (dr.qty * dr.rate);
                    }

                    foreach (ABExternalPOSOrderDetail drd in dr_input.details)
                    {
                        AbIInvoiceImport dr = new AbIInvoiceImport();
                        dr.prefix = dr_input.prefix;
                        dr.num = dr_input.num;
                        dr.vno = dr_input.num.ToString();
                        dr.vdate = dr_input.vdate;
                        // A blank location falls back to the user's default location id.
                        dr.branch = dr_input.location;
                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr.branch)))
                        {
                            dr.branch = user_data_access.default_location_id;
                        }
                        dr.warehouse = dr_input.warehouse;
                        dr.party = dr_input.customer;
                        dr.place_of_supply = dr_input.state;
                        dr.party_gst_no = dr_input.gst_no;
                        dr.tax_style = dr_input.tax_style;
                        dr.salesman = dr_input.salesman;
                        dr.narration = dr_input.narration;
                        dr.ref_no = dr_input.ref_no;
                        dr.ref_date = dr_input.ref_date;
                        dr.shipping_address = dr_input.shipping_address;
                        dr.billing_address = dr_input.billing_address;
                        dr.currency_code = company_gs.base_currency_code;
                        // The conversion rate is fixed at 1, since every row is set to the
                        // company's base currency.
                        dr.conv_rate = "1";
                        dr.udf1 = dr_input.udf1;
                        dr.udf2 = dr_input.udf2;
                        dr.udf3 = dr_input.udf3;
                        dr.udf4 = dr_input.udf4;
                        dr.udf5 = dr_input.udf5;

                        dr.misc1_value = ABConvert.ToString(dr_input.doc_discount);
                        dr.bill_amount = ABConvert.ToString(dr_input.doc_amount);
                        dr.bill_value = total_bill_value.ToString();
                        dr.detail_item = drd.item;

                        // Same per-line item and unit lookup as in Save_POSInvoice, again leaving
                        // units unset when the item does not resolve.
                        string item_id = FABImportService.GetID(api_data, AbMasterListType.Item, drd.item, "", true, "", null, 0, "","");
                        if (ABConvert.ToGuid(item_id) != Guid.Empty)
                        {
                            DataSet ds = FABDataService.GetMisc(api_data, "select stock_unit_id, pack_unit_id from mst_item where id = '" + item_id + "'", DatabaseType.Online, out error, true);
                            if (!AbValidateData.IsNotValidDataSet(ds))
                            {
                                DataRow drs = ds.Tables[0].Rows[0];
                                dr.detail_unit = ABConvert.ToString(drs["stock_unit_id"]);
                                dr.detail_pack_unit = ABConvert.ToString(drs["pack_unit_id"]);
                            }
                        }
                        dr.detail_sequence = index.ToString();
                        dr.detail_print_description = drd.item;
                        dr.detail_qty = ABConvert.ToString(drd.qty);
                        dr.detail_rate = ABConvert.ToString(drd.rate);
                        dr.detail_amount = ABConvert.ToString(drd.qty * drd.rate);

                        dr.detail_misc1_value = ABConvert.ToString(drd.discount);
                        dr.detail_remark = drd.remark;
                        registration_list.Add(dr);
                        ++index;
                    }
                }
                string input_json = ABConvert.ClassToJson(registration_list);
                return FABImportService.Import_MasterTransaction(api_data, AbMenuMaster.Invoice, "", input_json, "", "", CustomerSpecific.POMP);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
    }
}
