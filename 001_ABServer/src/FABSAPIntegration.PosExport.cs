/*
 * Sends pending inter-branch stock issues and POS invoices from the database to SAP as JSON, one
 * voucher per post. Each export method runs one flat joined query that yields a row for every
 * voucher, detail and multi-detail combination. It then rebuilds each voucher by grouping rows on
 * voucher id and detail id, using seen-lists and DataTable.Select, with serial entries taken from
 * the multi-detail values. A voucher whose post comes back with "Success" gets a log entry
 * carrying the vtype and the text 'SAP POST', which the selection query's NOT IN subquery filters
 * on in later runs. A POS invoice whose customer has a tax number first posts that customer
 * through ExportToSAP_POSCustomer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;

using ABGeneral;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABSAPIntegration
    {
        /// <summary>
        /// Posts each stock-transfer-in voucher dated from from_date to to_date, both inclusive,
        /// that is not yet logged as posted. The result is SUCCESS even when every post failed;
        /// each voucher's outcome, "Success" included, goes into the JsonDataTable rows. Only
        /// WebException is caught, so a query or conversion failure reaches the caller. An
        /// exception mid-loop leaves already-posted vouchers logged and the rest pending for the
        /// next run.
        /// </summary>
        private static ABServiceRetObject ExportToSAP_InterBranchIssue(APIExtendedData apiData, DateTime from_date, DateTime to_date)
        {
            ABServiceRetObject retval = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                string strErrorExtn = "";
                // Starts with no columns; AbGeneralFunction.AddInFail fills it with one entry per
                // attempted voucher, keyed by voucher number.
                DataTable dtFail = new DataTable();

                // The left joins give one row per detail per multi-detail row, and a detail with
                // no multi-detail row still gives one row with a null value_1. A null location on
                // either side makes the <> comparison unknown, so such vouchers are dropped along
                // with same-location transfers. GetHashCode on these enums supplies the integer
                // vtype. The NOT IN subquery skips vouchers already logged with this vtype and
                // 'SAP POST'.
                DataSet ds = FABDataService.GetMisc(apiData, "select inv.id, inv.vno, inv.vdate, from_mst_location.other_license_1 as from_other_license_1, from_mst_location.other_license_2 as from_other_license_2, " +
                    " to_mst_location.other_license_2 as to_other_license_2, inv.remark as narration, " +
                    " det.id as detail_id, mst_item.barcode, mst_item.name as item_name, det.qty, det.rate, det.misc1_value, md.value_1 " +
                    " from tr_invoice inv " +
                    " left outer join mst_location from_mst_location on from_mst_location.id = inv.branch_id " +
                    " left outer join mst_location to_mst_location on to_mst_location.id = inv.to_location_id " +
                    " left outer join tr_invoice_detail det on det.vid = inv.id " +
                    " left outer join mst_item on mst_item.id = det.item_id " +
                    " left outer join tr_multi_detail md on md.detail_id = det.id " +
                    " where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "' " +
                    " and inv.vtype = " + AbMenuMaster.TR_STOCK_TRFIN.GetHashCode() +
                    " and inv.vdate >= '" + from_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and inv.vdate <= '" + to_date.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                    " and from_mst_location.id <> to_mst_location.id " +
                    " and inv.id not in (select vid from log_tally_import where vtype = " + AbMenuMaster.TR_STOCK_TRFIN.GetHashCode() + " and ifnull(tally_id, '') = 'SAP POST') ",
                    DatabaseType.Online, out strErrorExtn, true);

                // A result that fails validation ends the run with Error and a nothing-pending
                // message, not with SUCCESS.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No Inter Branch Issue Pending");
                }

                // Each flat row repeats its voucher's header, so this list lets only the first row
                // of each voucher id build and post it.
                List<string> doneList = new List<string>();
                // Overwritten for every voucher, so after the loop it holds only the last JSON
                // body sent.
                string strJSON = "";

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string j = ABConvert.ToString(dr["id"]);

                    if (!doneList.Contains(j))
                    {
                        doneList.Add(j);

                        SAPInterBranchIssueInfo oMain = new SAPInterBranchIssueInfo();

                        // The "/" in the custom format is the current culture's date separator.
                        // Month comes first, and day and year use two digits each.
                        oMain.PostingDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");
                        oMain.DocumentDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");

                        oMain.FromBranch = ABConvert.ToString(dr["from_other_license_1"]);
                        oMain.Fromwarehouse = ABConvert.ToString(dr["from_other_license_2"]);
                        oMain.Towarehouse = ABConvert.ToString(dr["to_other_license_2"]);
                        // The narration is passed through LeftString with a limit of 30 before it
                        // is sent as Remarks.
                        oMain.Remarks = ABConvert.LeftString(ABConvert.ToString(dr["narration"]), 30);

                        // Gathers every flat row of this voucher. Because rows repeat once per
                        // multi-detail entry, doneList2 keeps each detail line from being added
                        // more than once.
                        DataRow[] drDets = ds.Tables[0].Select("id = '" + j + "'");
                        List<string> doneList2 = new List<string>();

                        foreach (DataRow drDet in drDets)
                        {
                            string k = ABConvert.ToString(drDet["detail_id"]);

                            if (!doneList2.Contains(k))
                            {
                                doneList2.Add(k);

                                SAPInterBranchIssueDetailInfo oDetail = new SAPInterBranchIssueDetailInfo();

                                oDetail.ItemCode = ABConvert.ToString(drDet["barcode"]);
                                oDetail.ItemDescription = ABConvert.ToString(drDet["item_name"]);
                                oDetail.Quantity = ABConvert.ToString(drDet["qty"]);

                                // Every line repeats the header's warehouses.
                                oDetail.FromWarehouse = oMain.Fromwarehouse;
                                oDetail.ToWarehouse = oMain.Towarehouse;

                                // Example: a line with three serials appears in three rows. The
                                // first row builds the line, this Select returns all three rows
                                // and yields three serial entries, and doneList2 skips the other
                                // two rows. Blank value_1 rows, from lines without multi-detail
                                // data, add no serial.
                                DataRow[] drSers = ds.Tables[0].Select("detail_id = '" + k + "'");

                                foreach (DataRow drSer in drSers)
                                {
                                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drSer["value_1"])))
                                    {
                                        SAPIBISerialDetail oSerial = new SAPIBISerialDetail();
                                        oSerial.serialie = ABConvert.ToString(drSer["value_1"]);
                                        oDetail.SerialDic.Add(oSerial);
                                    }
                                }

                                oMain.DetailPart.Add(oDetail);
                            }
                        }

                        // The wrapper list holds just this one voucher, so each post carries a
                        // single document.
                        SAPInterBranchIssueMainInfo oSAP = new SAPInterBranchIssueMainInfo();
                        oSAP.data = new List<SAPInterBranchIssueInfo>();
                        oSAP.data.Add(oMain);

                        strJSON = ABConvert.ClassToJson(oSAP);

                        string postResult = postData(AbMenuMaster.TR_STOCK_TRFIN, strJSON);

                        // The checks run in order: an empty reply, then a reply starting with
                        // "Error" or containing "Service Unavailable", then one lacking "Success".
                        // A reply such as "Error ... Success" therefore fails here. Only a reply
                        // that passes all three checks counts as posted.
                        if (postResult == "")
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, ABConvert.ToString(dr["vno"]), "Blank response");
                        }
                        else if (postResult.StartsWith("Error") || postResult.Contains("Service Unavailable"))
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, ABConvert.ToString(dr["vno"]), postResult);
                        }
                        else if (postResult.Contains("Success") == false)
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, ABConvert.ToString(dr["vno"]), postResult);
                        }
                        else
                        {
                            // Successes are recorded too, so the returned table lists every
                            // voucher attempted, not only failures.
                            AbGeneralFunction.AddInFail(dtFail, 1, ABConvert.ToString(dr["vno"]), "Success");

                            List<SetDataInfo> slInfo = new List<SetDataInfo>();

                            // Fresh Guid, current time, enterprise, company, voucher id, then the
                            // vtype and 'SAP POST' that the selection query's NOT IN subquery
                            // filters on. The entry is written at once for each voucher, so it
                            // survives a later exception in the loop.
                            slInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UPDATE, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, j),
                            new QueryParamML(ParamTypeML.Int, AbMenuMaster.TR_STOCK_TRFIN.GetHashCode()), new QueryParamML(ParamTypeML.String, "SAP POST")));

                            DataAccess.SetData(apiData, slInfo);
                        }
                    }
                }

                // SUCCESS here only means the loop finished; per-voucher results travel in
                // JsonDataTable.
                retval = new ABServiceRetObject(APIReturnCode.SUCCESS, "");

                if (dtFail != null && dtFail.Rows.Count > 0)
                {
                    retval.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                }

                // Carries the last posted body only, not one body per voucher.
                retval.JsonDataTableExtn = strJSON;

                return retval;
            }
            catch (WebException we)
            {
                // A message mentioning "302" or "Protocol" is replaced by the WebException status
                // name; any other message is returned as it is.
                if (we.Message.Contains("302") || we.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + we.Status);
                }

                return new ABServiceRetObject(APIReturnCode.Error, we.Message);
            }
        }

        /// <summary>
        /// Posts one SAP business partner built from the customer columns of a POS invoice row. It
        /// returns SUCCESS only when the reply contains "Success". A blank or other reply returns
        /// Error, carrying the reply and the JSON that was sent.
        /// </summary>
        private static ABServiceRetObject ExportToSAP_POSCustomer(APIExtendedData apiData, DataRow dr)
        {

            ABServiceRetObject retval = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Declared outside the try so the catch block can return the body that was being sent.
            string strJSON = "";

            try
            {
                SAPPOSCustomerInfo oCust = new SAPPOSCustomerInfo();

                // The space-stripped tax number is the partner code, the same value
                // ExportToSAP_POSInvoice puts in CardCode, so the invoice refers to this partner.
                oCust.BPCode = ABConvert.ToString(dr["pos_customer_gst"]).Replace(" ", "");
                oCust.BPName = ABConvert.ToString(dr["pos_customer_name"]);
                // Series, type, group and currency are fixed constants sent for every customer.
                oCust.Series = "1";
                oCust.BPType = "C";
                oCust.BPGroup = "100";
                oCust.Currency = "INR";
                // Takes the 10 characters after the first two of the space-stripped tax number.
                // For a 15-character number, that is characters 3 to 12.
                // Numbers shorter than 12 characters leave it blank.
                string strGst = ABConvert.ToString(dr["pos_customer_gst"]).Replace(" ", "");
                oCust.PANNO = strGst.Length >= 12 ? strGst.Substring(2, 10) : "";
                oCust.MobileNo = ABConvert.ToString(dr["pos_customer_phone"]);
                oCust.EmailId = ABConvert.ToString(dr["pos_customer_email"]);
                oCust.ContactID = "";
                oCust.Name = "";
                oCust.Position = "";
                oCust.Address = "";
                oCust.EmailID = "";
                oCust.BillGstType = "1";
                // Cut with LeftString at 49, the same limit the invoice export uses for BillTO and
                // ShipTO.
                oCust.BillAddressId = ABConvert.LeftString(ABConvert.ToString(dr["pos_customer_address"]), 49);
                oCust.BillStreetPoBox = "";
                oCust.BillStreetNoBlock = "";
                oCust.BillBuildingFloorRoom = "";
                oCust.BillCity = "";
                oCust.BillZipCode = ABConvert.ToString(dr["pos_customer_pin"]);                
                // The numeric state code from the customer's state row is turned into a name by
                // ToStateName.
                oCust.BillState = ABConvert.ToStateName(ABConvert.ToInt32(dr["pos_customer_state_code"]), true);
                oCust.BillCountry = ABConvert.ToString(dr["pos_customer_country"]);
                oCust.BillGSTIN = ABConvert.ToString(dr["pos_customer_gst"]).Replace(" ", "");

                // Shipping copies each billing field, so a change to a billing value must come
                // before these lines to reach shipping.
                oCust.ShipGstType = oCust.BillGstType;
                oCust.ShipAddressId = oCust.BillAddressId;
                oCust.ShipStreetPoBox = oCust.BillStreetPoBox;
                oCust.ShipStreetNoBlock = oCust.BillStreetNoBlock;
                oCust.ShipBuildingFloorRoom = oCust.BillBuildingFloorRoom;
                oCust.ShipCity = oCust.BillCity;
                oCust.ShipZipCode = oCust.BillZipCode;
                oCust.ShipState = oCust.BillState;
                oCust.ShipCountry = oCust.BillCountry;
                oCust.ShipGSTIN = oCust.BillGSTIN;

                SAPPOSCustomerMainInfo oMain = new SAPPOSCustomerMainInfo();

                oMain.data = new List<SAPPOSCustomerInfo>();
                oMain.data.Add(oCust);

                strJSON = ABConvert.ClassToJson(oMain);

                string postResult = postData(AbMenuMaster.POS_CUSTOMER, strJSON);

                if (postResult == "")
                {
                    // Unlike the invoice paths, a reply starting with "Error" is judged only by
                    // whether it contains "Success".
                    return new ABServiceRetObject(APIReturnCode.Error, "Blank response", strJSON, "");
                }
                else if (postResult.Contains("Success") == false)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, postResult, strJSON, "");
                }
            }
            catch (WebException we)
            {
                // The 302/Protocol case returns only the status name; other failures get the
                // method name as a prefix and carry the JSON that was sent.
                if (we.Message.Contains("302") || we.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + we.Status);
                }

                return new ABServiceRetObject(APIReturnCode.Error, "ExportToSAP_POSCustomer: " + we.Message, strJSON, "");
            }

            // Reached only when the reply contains "Success".
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }

        /// <summary>
        /// Posts every POS sale dated from from_date to to_date, both inclusive, that is not yet
        /// logged as posted, leaving out detail lines flagged as sales returns. Grouping, reply
        /// checks and return value follow the inter-branch export. Log entries are collected here
        /// and written together in the finally block.
        /// </summary>
        private static ABServiceRetObject ExportToSAP_POSInvoice(APIExtendedData apiData, DateTime from_date, DateTime to_date)
        {
            ABServiceRetObject retval = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Declared outside the try so the finally block can write whatever was collected.
            List<SetDataInfo> slInfo = new List<SetDataInfo>();

            try
            {
                string strErrorExtn = "";
                DataTable dtFail = new DataTable();

                // abs() makes stored negative quantities and taxable values export as positive.
                // cash_amount sums cash tenders; bank_amount sums every other tender except
                // on-account, which appears in neither. SUM over no tenders gives null. The party
                // joined here is the branch location's own party, used when the customer has no
                // tax number. Return-flagged detail rows are filtered out one by one, so an
                // invoice made only of returns drops out entirely.
                DataSet ds = FABDataService.GetMisc(apiData, "select inv.id, inv.vno, inv.vdate, mst_party.code as party_code, " +
                    " mst_party.name as party_name, mst_party.udf3 as bank_account, mst_party.udf4 as cash_account, mst_location.other_license_1, mst_location.other_license_2, " +
                    " det.id as detail_id, inv.ref_no, inv.remark as narration, mst_item.barcode, mst_item.name as item_name, abs(det.qty) as qty, det.rate, det.misc1_value, det.misc2_value, det.misc3_value, " +
                    " det.promo_discount_value, mst_tax_code.name as tax_code_name, md.value_1, " +
                    " abs(det.taxable) as taxable, mst_pos_customer.gst_no as pos_customer_gst, mst_pos_customer.name as pos_customer_name, " +
                    " mst_pos_customer.code as pos_customer_code, mst_pos_customer.phone as pos_customer_phone, mst_pos_customer.email as pos_customer_email, mst_pos_customer.pin as pos_customer_pin, " +
                    " mst_state_location.code_no as location_state_code, mst_state.code_no as pos_customer_state_code, mst_pos_customer.country as pos_customer_country, mst_pos_customer.address as pos_customer_address, " +
                    "mst_party.billing_address, mst_party.shipping_address, " +
                    " (select sum(t.amount) from et_tender t left outer join mst_tender_type on mst_tender_type.id = t.tender_id " +
                    " where t.vid = inv.id and mst_tender_type.type = " + ABTenderType.CASH.GetHashCode() + ") as cash_amount, " +
                    " (select sum(t.amount) from et_tender t left outer join mst_tender_type on mst_tender_type.id = t.tender_id " +
                    " where t.vid = inv.id and mst_tender_type.type not in (" + ABTenderType.CASH.GetHashCode() + ", " + ABTenderType.ONACCOUNT.GetHashCode() + ")) as bank_amount " +
                    " from tr_invoice inv " +
                    " left outer join mst_location on mst_location.id = inv.branch_id " +
                    " left outer join mst_state mst_state_location on mst_state_location.id = mst_location.state_id " +
                    " left outer join mst_party on mst_party.id = mst_location.party_id " +
                    " left outer join mst_pos_customer on mst_pos_customer.id = inv.pos_customer_id " +
                    " left outer join mst_state on mst_state.id = mst_pos_customer.state_id " +
                    " left outer join tr_invoice_detail det on det.vid = inv.id " +
                    " left outer join mst_item on mst_item.id = det.item_id " +
                    " left outer join mst_tax_code on mst_tax_code.id = det.tax_id " +
                    " left outer join tr_multi_detail md on md.detail_id = det.id " +
                    " where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "' " +
                    " and inv.vtype = " + AbMenuMaster.POS.GetHashCode() +
                    " and inv.vdate >= '" + from_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and inv.vdate <= '" + to_date.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                    " and ifnull(det.sales_return, 0) = " + ABPOSSalesReturn.NO.GetHashCode() +
                    " and inv.id not in (select vid from log_tally_import where vtype = " + AbMenuMaster.POS.GetHashCode() + " and ifnull(tally_id, '') = 'SAP POST') ",
                   DatabaseType.Online, out strErrorExtn, true);

                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No POS Invoice Pending");
                }

                List<string> doneList = new List<string>();
                string strJSON = "";

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string j = ABConvert.ToString(dr["id"]);

                    if (!doneList.Contains(j))
                    {
                        doneList.Add(j);

                        SAPPOSInvoiceInfo oMain = new SAPPOSInvoiceInfo();

                        // With a tax number, the customer is both the card on the invoice and
                        // posted as a partner first. Otherwise the branch's party code and name
                        // are used. A customer with several pending invoices is posted once per
                        // invoice.
                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["pos_customer_gst"])))
                        {
                            oMain.CardCode = ABConvert.ToString(dr["pos_customer_gst"]).Replace(" ", "");
                            oMain.CardName = ABConvert.ToString(dr["pos_customer_name"]);

                            ExportToSAP_POSCustomer(apiData, dr);
                        }
                        else
                        {
                            oMain.CardCode = ABConvert.ToString(dr["party_code"]);
                            oMain.CardName = ABConvert.ToString(dr["party_name"]);
                        }

                        oMain.BRANCH = ABConvert.ToString(dr["other_license_1"]);
                        oMain.ContactPersoN = "";
                        oMain.CustomerRefNo = ABConvert.ToString(dr["vno"]);
                        oMain.Currency = "INR";
                        // The place of supply comes from the branch location's state, not the
                        // customer's.
                        oMain.PlaceofSupplY = ABConvert.ToStateName(ABConvert.ToInt32(dr["location_state_code"]), true);

                        oMain.PostingDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");
                        oMain.DueDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");
                        oMain.DocumentDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");
                        oMain.RemarkS = ABConvert.ToString(dr["narration"]);

                        // The address source follows the same choice as the card: the customer's
                        // address when a tax number exists, otherwise the party's shipping and
                        // billing addresses.
                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["pos_customer_gst"])))
                        {
                            oMain.ShipTO = ABConvert.LeftString(ABConvert.ToString(dr["pos_customer_address"]), 49);
                            oMain.BillTO = ABConvert.LeftString(ABConvert.ToString(dr["pos_customer_address"]), 49);
                        }
                        else
                        {
                            oMain.ShipTO = ABConvert.LeftString(ABConvert.ToString(dr["shipping_address"]), 49);
                            oMain.BillTO = ABConvert.LeftString(ABConvert.ToString(dr["billing_address"]), 49);
                        }

                        oMain.BankAccount = ABConvert.ToString(dr["bank_account"]);
                        // The tender subqueries give the same values on every row of a voucher, so
                        // reading them from the first row is enough.
                        oMain.BankAMOUNT = ABConvert.ToString(dr["bank_amount"]);
                        oMain.CashAmount = ABConvert.ToString(dr["cash_amount"]);
                        oMain.CashAccount = ABConvert.ToString(dr["cash_account"]);
                        oMain.TransferDate = ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yy");

                        DataRow[] drDets = ds.Tables[0].Select("id = '" + j + "'");
                        List<string> doneList2 = new List<string>();

                        foreach (DataRow drDet in drDets)
                        {
                            string k = ABConvert.ToString(drDet["detail_id"]);

                            if (!doneList2.Contains(k))
                            {
                                doneList2.Add(k);

                                SAPPOSInvoiceDetailInfo oDetail = new SAPPOSInvoiceDetailInfo();

                                oDetail.ItemCode = ABConvert.ToString(drDet["barcode"]);
                                oDetail.ItemDescription = ABConvert.ToString(drDet["item_name"]);
                                oDetail.QUANTITY = ABConvert.ToString(drDet["qty"]);
                                // Unit price is taxable divided by quantity, rounded to two
                                // places. For example, taxable 1000 and quantity 3 give 333.33.
                                // Math.Round rounds midpoints to even, so 0.125 becomes 0.12. A
                                // quantity of 0 makes the double division give Infinity or NaN
                                // rather than throw.
                                oDetail.UnitPrice = ABConvert.ToString(Math.Round(ABConvert.ToDouble(drDet["taxable"]) / ABConvert.ToDouble(drDet["qty"]), 2));
                                oDetail.Discount = "";
                                oDetail.TaxCode = "";
                                // The warehouse is the branch location's value, the same for every
                                // line.
                                oDetail.Warehouse = ABConvert.ToString(drDet["other_license_2"]);
                                oDetail.GLAccount = "";

                                // Serials are gathered as in the inter-branch export: one entry
                                // per non-blank value_1 row of this detail.
                                DataRow[] drSers = ds.Tables[0].Select("detail_id = '" + k + "'");

                                foreach (DataRow drSer in drSers)
                                {
                                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drSer["value_1"])))
                                    {
                                        SAPPOSSerialDetail oSerial = new SAPPOSSerialDetail();
                                        oSerial.serialiE = ABConvert.ToString(drSer["value_1"]);
                                        oDetail.serialDic.Add(oSerial);
                                    }
                                }

                                oMain.PaymentItems.Add(oDetail);
                            }
                        }

                        // One invoice per post, as with the inter-branch wrapper.
                        SAPPOSInvoiceMainInfo oSAP = new SAPPOSInvoiceMainInfo();
                        oSAP.data = new List<SAPPOSInvoiceInfo>();
                        oSAP.data.Add(oMain);

                        strJSON = ABConvert.ClassToJson(oSAP);

                        string postResult = postData(AbMenuMaster.POS, strJSON);

                        // Failures are keyed by CustomerRefNo, which holds the voucher number.
                        if (postResult == "")
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, oMain.CustomerRefNo, "Blank response");
                        }
                        else if (postResult.StartsWith("Error") || postResult.Contains("Service Unavailable"))
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, oMain.CustomerRefNo, postResult);
                        }
                        else if (postResult.Contains("Success") == false)
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, oMain.CustomerRefNo, postResult);
                        }
                        else
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, oMain.CustomerRefNo, "Success");

                            // Queued rather than written here, so all successes of this run reach
                            // the database in the single SetData call of the finally block.
                            slInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UPDATE, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, j),
                                new QueryParamML(ParamTypeML.Int, AbMenuMaster.POS.GetHashCode()), new QueryParamML(ParamTypeML.String, "SAP POST")));

                        }
                    }
                }

                retval = new ABServiceRetObject(APIReturnCode.SUCCESS, "");

                if (dtFail != null && dtFail.Rows.Count > 0)
                {
                    retval.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                }

                // Again only the last invoice body sent is returned.
                retval.JsonDataTableExtn = strJSON;

                return retval;
            }
            catch (WebException we)
            {
                // Same status-name handling as in the inter-branch export.
                if (we.Message.Contains("302") || we.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + we.Status);
                }
                return new ABServiceRetObject(APIReturnCode.Error, we.Message);
            }
            finally
            {
                // Writes every collected log row at once, even when the loop stops early. A list
                // is still passed when it is empty because nothing was posted.
                DataAccess.SetData(apiData, slInfo);
            }
        }

    }
}
