/*
 * Reads pending POS invoice returns and sales invoices for one enterprise and company within a
 * date window from the online database. Each voucher's flat joined rows are grouped into one
 * header with item lines and serial entries, serialised to JSON and posted to SAP through postData
 * one voucher at a time. Every response is sorted into blank, error, unsuccessful or success and
 * recorded in a per-run result table. Each accepted voucher gets a log_tally_import row marked
 * "SAP POST" under its voucher type, and both queries skip ids already marked, so accepted
 * vouchers are not selected again. The return path batches these log rows until the end, while the
 * sales invoice path writes each one right after its post.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using ABGeneral;
using Newtonsoft.Json;
using System.Net.Security;
using System.Net.Http;
using System.Net.Http.Headers;
using RestSharp;

namespace ABServer
{
    static partial class FABSAPIntegration
    {
        //************************************************************************
        //*** POS Invoice Return
        //************************************************************************
        private static ABServiceRetObject ExportToSAP_POSInvoiceReturn(APIExtendedData apiData, DateTime from_date, DateTime to_date)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Shared by the loop and the finally block; it receives one log insert for each return
            // SAP accepted and nothing for failed posts.
            List<SetDataInfo> outDataList = new List<SetDataInfo>();
            try
            {
                string error = "";

                // Result table that AddInFail fills on every post attempt, successes included; it
                // goes into the reply only when it has rows.
                DataTable dt = new DataTable();

                // Detail and multi-detail rows are left-joined, so the result has one row per
                // serial of each detail: an invoice with two items, one carrying three serials,
                // yields four rows. Only details flagged as sales returns are kept, and qty and
                // taxable are made positive with abs. Party data comes from the branch location's
                // party, not from the invoice. The date window is inclusive at both ends, compared
                // to the second.
                DataSet ds = FABDataService.GetMisc(apiData, "select inv.id, inv.vno, inv.vdate, mst_party.code as party_code, mst_party.name as party_name, mst_party.udf3 as bank_account, mst_party.udf4 as cash_account, mst_location.other_license_1, mst_location.other_license_2,  det.id as detail_id, inv.ref_no, inv.remark as narration, mst_item.barcode, mst_item.name as item_name, abs(det.qty) as qty, det.rate, det.misc1_value, det.misc2_value, det.misc3_value, det.promo_discount_value, mst_tax_code.name as tax_code_name, md.value_1,  abs(det.taxable) as taxable, mst_pos_customer.gst_no as pos_customer_gst, mst_pos_customer.name as pos_customer_name, mst_pos_customer.code as pos_customer_code, mst_pos_customer.phone as pos_customer_phone, mst_pos_customer.email as pos_customer_email, mst_pos_customer.pin as pos_customer_pin,  mst_state_location.code_no as location_state_code, mst_state.code_no as pos_customer_state_code, mst_pos_customer.country as pos_customer_country, mst_pos_customer.address as pos_customer_address, mst_party.billing_address, mst_party.shipping_address,  (select sum(t.amount) from et_tender t left outer join mst_tender_type on mst_tender_type.id = t.tender_id  where t.vid = inv.id and mst_tender_type.type = " + (int)ABTenderType.Cash + ") as cash_amount,  (select sum(t.amount) from et_tender t left outer join mst_tender_type on mst_tender_type.id = t.tender_id  where t.vid = inv.id and mst_tender_type.type not in (" + (int)ABTenderType.Cash + ", " + (int)ABTenderType.Credit + ")) as bank_amount,  (select (case when ifnull(i.ref_no, '') <> '' then i.ref_no else i.num end)  from tr_invoice i  left outer join tr_invoice_detail idet on idet.vid = i.id  left outer join tr_multi_detail imd on imd.detail_id = idet.id  where i.enterprise_id = '" + apiData.enterprise_id + "' and i.company_id = '" + apiData.company_id + "'  and i.vtype = " + (int)AbMenuMaster.POSInvoice + " and idet.item_id = det.item_id  and (imd.value_1 is null or imd.value_1 = md.value_1)  and i.id <> inv.id and i.vdate <= inv.vdate and ifnull(idet.sales_return, 0) <> " + (int)ABPOSSalesReturn.Return + "  order by i.vdate desc, imd.value_1 desc  limit 1) as OriginalRefNo,  (select (case when i.ref_date is not null then i.ref_date else i.vdate end)  from tr_invoice i  left outer join tr_invoice_detail idet on idet.vid = i.id  left outer join tr_multi_detail imd on imd.detail_id = idet.id  where i.enterprise_id = '" + apiData.enterprise_id + "' and i.company_id = '" + apiData.company_id + "'  and i.vtype = " + (int)AbMenuMaster.POSInvoice + " and idet.item_id = det.item_id  and (imd.value_1 is null or imd.value_1 = md.value_1)  and i.id <> inv.id and i.vdate <= inv.vdate and ifnull(idet.sales_return, 0) <> " + (int)ABPOSSalesReturn.Return + "  order by i.vdate desc, imd.value_1 desc  limit 1) as OriginalRefDate  from tr_invoice inv  left outer join mst_location on mst_location.id = inv.branch_id  left outer join mst_state mst_state_location on mst_state_location.id = mst_location.state_id  left outer join mst_party on mst_party.id = mst_location.party_id  left outer join mst_pos_customer on mst_pos_customer.id = inv.pos_customer_id  left outer join mst_state on mst_state.id = mst_pos_customer.state_id  left outer join tr_invoice_detail det on det.vid = inv.id  left outer join mst_item on mst_item.id = det.item_id  left outer join mst_tax_code on mst_tax_code.id = det.tax_id  left outer join tr_multi_detail md on md.detail_id = det.id  where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "'  and inv.vtype = " + (int)AbMenuMaster.POSInvoice + " and inv.vdate >= '" + from_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and inv.vdate <= '" + to_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and ifnull(det.sales_return, 0) = " + (int)ABPOSSalesReturn.Return + " and inv.id not in (select vid from log_tally_import where vtype = " + (int)AbMenuMaster.POSInvoice + " and ifnull(tally_id, '') = 'SAP POST') ", DatabaseType.Online, out error, true);
                // An empty or invalid result ends the run with an error reply; the finally block
                // still runs, with an empty list.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No POS Invoice Return Pending");
                }

                // The same voucher id repeats on every one of its detail and serial rows, so this
                // list lets each voucher be built and posted once.
                List<string> v_proc_lst = new List<string>();
                string strJson = "";
                foreach (DataRow drTmp in ds.Tables[0].Rows)
                {
                    string strVoucher = ABConvert.ToString(drTmp["id"]);
                    if (v_proc_lst.Contains(strVoucher))
                    {
                        continue;
                    }
                    v_proc_lst.Add(strVoucher);

                    //Invoice Header
                    SAPSalesReturnInfo inf = new SAPSalesReturnInfo();
                    // Header values are read from the first row met for the voucher; they come
                    // from invoice, location and party joins, so every row of one voucher carries
                    // the same values.
                    inf.Cardcode = ABConvert.ToString(drTmp["party_code"]);
                    inf.Cardname = ABConvert.ToString(drTmp["party_name"]);
                    inf.Branch = ABConvert.ToString(drTmp["other_license_1"]);
                    inf.Contactperson = "";
                    // Currency is fixed rather than read from the data.
                    inf.CurrencY = "INR";
                    // Place of supply is the branch location's state, converted from its code
                    // number to a name, not the customer's state.
                    inf.PlaceofSupplY = ABConvert.ToStateName(ABConvert.ToInt32(drTmp["location_state_code"]), true);
                    // Posting, due and document dates are all the voucher date in two-digit
                    // month/day/year form.
                    inf.Postingdate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");
                    inf.Duedate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");
                    inf.DocumenTDate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");
                    inf.RemarkS = ABConvert.ToString(drTmp["narration"]);
                    inf.Shipto = ABConvert.ToString(drTmp["shipping_address"]);
                    inf.Billto = ABConvert.ToString(drTmp["billing_address"]);

                    inf.ReasonIssuingNote = "1";
                    // The voucher number is also the key under which this return's outcome is
                    // written to the result table.
                    inf.CustomerReFNo = ABConvert.ToString(drTmp["vno"]);
                    // OriginalRefNo and OriginalRefDate come from the latest POS invoice other than
                    // the return, dated no later than it, that sold the same item with a matching
                    // serial, or none; the subquery is tied to the current row's detail, so the
                    // header takes the value from whichever row of the invoice is met first.
                    inf.OriginalRefNo = ABConvert.ToString(drTmp["OriginalRefNo"]);
                    // Formatted the same way as the header dates.
                    inf.OriginalRefDate = ABConvert.ToDateTime(drTmp["OriginalRefDate"]).ToString("MM/dd/yy");

                    //Invoice Items
                    DataRow[] drds = ds.Tables[0].Select("id = '" + strVoucher + "'");
                    // Kept per voucher so that each detail becomes exactly one item line, even
                    // though its serial rows repeat it.
                    List<string> d_proc_lst = new List<string>();
                    foreach (DataRow dr in drds)
                    {
                        string strDetails = ABConvert.ToString(dr["detail_id"]);
                        if (d_proc_lst.Contains(strDetails))
                        {
                            continue;
                        }
                        d_proc_lst.Add(strDetails);

                        //Item Detail
                        SAPSalesReturnDetailInfo idt = new SAPSalesReturnDetailInfo();
                        // The barcode is sent as the item code.
                        idt.Itemcode = ABConvert.ToString(dr["barcode"]);
                        idt.IteMDescription = ABConvert.ToString(dr["item_name"]);
                        // Quantity is already positive because the query applies abs to it.
                        idt.QuanTity = ABConvert.ToDouble(dr["qty"]);
                        idt.Unitprice = ABConvert.ToDouble(dr["rate"]);
                        // The discount sent is misc1_value alone.
                        idt.DisCount = ABConvert.ToDouble(dr["misc1_value"]);
                        idt.Taxcode = "";
                        // Warehouse comes from the location's other_license_2, while the header
                        // branch comes from other_license_1.
                        idt.WareHouse = ABConvert.ToString(dr["other_license_2"]);

                        // Each row of this detail carries at most one serial in value_1; rows
                        // where it is blank, such as an item without serials that gets null from
                        // the left join, add nothing, so such an item is sent with an empty serial
                        // list.
                        DataRow[] drs = ds.Tables[0].Select("detail_id = '" + strDetails + "'");
                        foreach (DataRow drt in drs)
                        {
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drt["value_1"])))
                            {
                                SAPSalesReturnSerialInfo s = new SAPSalesReturnSerialInfo();
                                s.SErialieS = ABConvert.ToString(drt["value_1"]);
                                idt.SerialDiC.Add(s);
                            }
                        }

                        inf.Details.Add(idt);
                    }

                    // Each voucher is wrapped alone in a one-element data list. strJson is
                    // overwritten on every pass, so after the loop it holds only the last voucher
                    // built.
                    strJson = ABConvert.ClassToJson(new SAPSalesReturnMainInfo() { data = new List<SAPSalesReturnInfo>() { inf } });

                    // Posted under the SAPSalesReturn type.
                    string strRet = postData(AbMenuMaster.SAPSalesReturn, strJson);
                    // The checks run in order: blank, then an "Error" prefix or "Service
                    // Unavailable", then anything lacking "Success". A failed voucher is skipped
                    // without a log row, so it stays pending and is selected again next run.
                    if (strRet == "")
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.CustomerReFNo, "Blank response");
                        continue;
                    }
                    if (strRet.StartsWith("Error") || strRet.Contains("Service Unavailable"))
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.CustomerReFNo, strRet);
                        continue;
                    }
                    if (!strRet.Contains("Success"))
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.CustomerReFNo, strRet);
                        continue;
                    }

                    // Reached only when the response contains "Success" and does not start with
                    // "Error" or mention "Service Unavailable"; AddInFail is used for this outcome
                    // too.
                    AbGeneralFunction.AddInFail(dt, 1, inf.CustomerReFNo, "Success");

                    // The log row holds a new id, the current time, enterprise, company, voucher
                    // id, the POSInvoice type and the "SAP POST" marker. These are the same type
                    // and marker that the query's exclusion subquery tests.
                    outDataList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.InsertInto, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, strVoucher), new QueryParamML(ParamTypeML.Any, (int)AbMenuMaster.POSInvoice), 
                        new QueryParamML(ParamTypeML.String, "SAP POST")));
                }

                // The reply is OK even when every post failed; the outcome of each voucher is in
                // the result table.
                ABServiceRetObject obj = new ABServiceRetObject(APIReturnCode.OK, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    obj.JsonDataTable = ABConvert.DataTableToJSon(dt);
                }
                obj.JsonDataTableExtn = strJson;

                return obj;
            }
            catch (WebException ex)
            {
                // A WebException whose message mentions 302 or Protocol is reported by its status
                // value, and any other by its message; exceptions of other types are not caught
                // here and pass to the caller once the finally block has run.
                if (ex.Message.Contains("302") || ex.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + ex.Status);
                }
                else
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
                }
            }
            finally
            {
                // Accepted returns are logged together once the loop ends, even when it stops
                // early, so they are not sent again on the next run.
                DataAccess.SetData(apiData, outDataList);
            }
        }

        //************************************************************************
        //*** Sales Invoice
        //************************************************************************
        private static ABServiceRetObject ExportToSAP_SalesInvoice(APIExtendedData apiData, DateTime from_date, DateTime to_date)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string error = "";

                DataTable dt = new DataTable();

                // Same shape as the return query, but for sales invoices: the party is the
                // invoice's own party, the state comes from the branch location, every detail is
                // included with no sales-return filter, qty is not made positive, and there are no
                // tender or original-reference subqueries.
                DataSet ds = FABDataService.GetMisc(apiData, "select inv.id, inv.vno, inv.vdate, mst_party.code as party_code, mst_party.name as party_name, mst_location.other_license_1, mst_location.other_license_2,  det.id as detail_id, inv.ref_no, inv.remark as narration, mst_item.barcode, mst_item.name as item_name, det.qty, det.rate, det.misc1_value, mst_tax_code.name as tax_code_name, md.value_1,  mst_party.billing_address, mst_party.shipping_address, mst_state.code_no as location_state_code  from tr_invoice inv  left outer join mst_party on mst_party.id = inv.party_id  left outer join mst_location on mst_location.id = inv.branch_id  left outer join mst_state on mst_state.id = mst_location.state_id  left outer join tr_invoice_detail det on det.vid = inv.id  left outer join mst_item on mst_item.id = det.item_id  left outer join mst_tax_code on mst_tax_code.id = det.tax_id  left outer join tr_multi_detail md on md.detail_id = det.id  where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "'  and inv.vtype = " + (int)AbMenuMaster.SalesInvoice + " and inv.vdate >= '" + from_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and inv.vdate <= '" + to_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and inv.id not in (select vid from log_tally_import where vtype = " + (int)AbMenuMaster.SalesInvoice + " and ifnull(tally_id, '') = 'SAP POST') ", DatabaseType.Online, out error, true);
                // An empty or invalid result ends the run before anything is posted or logged.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No Invoice Pending");
                }

                string strJson = "";

                // As in the return path, this list lets each voucher be built and posted once
                // despite its repeated rows.
                List<string> v_proc_lst = new List<string>();
                foreach (DataRow drTmp in ds.Tables[0].Rows)
                {
                    string strVoucher = ABConvert.ToString(drTmp["id"]);
                    if (v_proc_lst.Contains(strVoucher))
                    {
                        continue;
                    }
                    v_proc_lst.Add(strVoucher);

                    //Invoice Header
                    SAPSalesInvoiceInfo inf = new SAPSalesInvoiceInfo();
                    // Store code and name come from the invoice party.
                    inf.StoreCode = ABConvert.ToString(drTmp["party_code"]);
                    inf.StoreName = ABConvert.ToString(drTmp["party_name"]);
                    inf.Branch = ABConvert.ToString(drTmp["other_license_1"]);
                    inf.ContactPerson = "";
                    // The invoice number sent is ref_no rather than vno, and it is also the key
                    // used in the result table.
                    inf.Invoiceno = ABConvert.ToString(drTmp["ref_no"]);
                    inf.INR = "";
                    inf.PlaceofSupply = ABConvert.ToStateName(ABConvert.ToInt32(drTmp["location_state_code"]), true);
                    // The voucher date is set on three separately named properties, each formatted
                    // as two-digit month/day/year.
                    inf.VOucherDate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");
                    inf.voucherDate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");
                    inf.VoucherDate = ABConvert.ToDateTime(drTmp["vdate"]).ToString("MM/dd/yy");

                    inf.Remarks = ABConvert.ToString(drTmp["narration"]);
                    inf.ShipTo = ABConvert.ToString(drTmp["shipping_address"]);
                    inf.BillTo = ABConvert.ToString(drTmp["billing_address"]);

                    //Invoice Items
                    DataRow[] drds = ds.Tables[0].Select("id = '" + strVoucher + "'");
                    // Keeps each detail to one item line despite its repeated serial rows.
                    List<string> d_proc_lst = new List<string>();
                    foreach (DataRow dr in drds)
                    {
                        string strDetails = ABConvert.ToString(dr["detail_id"]);
                        if (d_proc_lst.Contains(strDetails))
                        {
                            continue;
                        }
                        d_proc_lst.Add(strDetails);

                        //Item Detail
                        SAPSalesInvoiceDetailInfo idt = new SAPSalesInvoiceDetailInfo();
                        idt.Barcode = ABConvert.ToString(dr["barcode"]);
                        idt.ItemDescription = ABConvert.ToString(dr["item_name"]);
                        // Quantity, price and discount are passed as strings here, unlike the
                        // return path, which converts them to doubles.
                        idt.Qty = ABConvert.ToString(dr["qty"]);
                        idt.UnitPrice = ABConvert.ToString(dr["rate"]);
                        idt.Discount = ABConvert.ToString(dr["misc1_value"]);
                        idt.TaxCode = "";
                        // Warehouse comes from the location's other_license_2, and the header
                        // branch from other_license_1.
                        idt.WarehouseCode = ABConvert.ToString(dr["other_license_2"]);
                        idt.GLAccount = "";

                        // Builds the serial list from this detail's rows, skipping blank value_1
                        // values.
                        DataRow[] drs = ds.Tables[0].Select("detail_id = '" + strDetails + "'");
                        foreach (DataRow drt in drs)
                        {
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drt["value_1"])))
                            {
                                SAPInvSerialDetail s = new SAPInvSerialDetail();
                                s.serialiEs = ABConvert.ToString(drt["value_1"]);
                                idt.serialDic.Add(s);
                            }
                        }

                        inf.Items.Add(idt);
                    }

                    // Only the current invoice is serialised and posted; strJson ends holding the
                    // last one.
                    strJson = ABConvert.ClassToJson(new SAPSalesInvoiceMainInfo() { data = new List<SAPSalesInvoiceInfo>() { inf } });

                    // Posted under the SalesInvoice type, which is also the type written to the
                    // log row below.
                    string strRet = postData(AbMenuMaster.SalesInvoice, strJson);
                    // The response is sorted the same way as for returns; a failure leaves the
                    // invoice unlogged and pending for the next run.
                    if (strRet == "")
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.Invoiceno, "Blank response");
                        continue;
                    }
                    if (strRet.StartsWith("Error") || strRet.Contains("Service Unavailable"))
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.Invoiceno, strRet);
                        continue;
                    }
                    if (!strRet.Contains("Success"))
                    {
                        AbGeneralFunction.AddInFail(dt, 1, inf.Invoiceno, strRet);
                        continue;
                    }

                    AbGeneralFunction.AddInFail(dt, 1, inf.Invoiceno, "Success");

                    // A new list is built for each accepted invoice and written at once, so
                    // invoices accepted earlier stay logged even if a later post throws.
                    List<SetDataInfo> outDataList = new List<SetDataInfo>();
                    outDataList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.InsertInto, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, strVoucher), new QueryParamML(ParamTypeML.Any, (int)AbMenuMaster.SalesInvoice),
                        new QueryParamML(ParamTypeML.String, "SAP POST")));
                    DataAccess.SetData(apiData, outDataList);
                }

                // OK is returned whatever the individual outcomes; failures appear only in the
                // result table.
                ABServiceRetObject obj = new ABServiceRetObject(APIReturnCode.OK, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    obj.JsonDataTable = ABConvert.DataTableToJSon(dt);
                }
                obj.JsonDataTableExtn = strJson;

                return obj;
            }
            catch (WebException ex)
            {
                // Maps a WebException to an error reply in the same way as the return path.
                if (ex.Message.Contains("302") || ex.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + ex.Status);
                }
                else
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
                }
            }
        }
    }
}
