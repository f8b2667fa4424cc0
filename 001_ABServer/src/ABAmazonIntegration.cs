/*
 * Loads marketplace sales reports into the amazon_report_data table and turns them into sales
 * invoices, customer credit notes, sales orders and marketplace payment vouchers. The reports come
 * from Amazon, or from Flipkart, Meesho, FirstCry and Ajio tables. Amazon reports follow a
 * three-step cycle: ReportRequest stores a Pending request row, and GetReport polls that request,
 * moves it to Processing with a report id, downloads the file and imports it through
 * SaveReportExcelInDB, then marks the row Done. The two Schedule methods drive that cycle for
 * every company that has an Amazon integration row. AmazonGenerateInvoice and
 * AmazonProcessInvoiceData read the imported rows back, and GenerateSettlementReport rows feed
 * AmazonGenerateMarketPlacePaymentVoucher. Most statements are built as text, with EscapeSql
 * quoting report values, and many branch on isMDBDataModeforService to use #-delimited dates, iif
 * and val(x & '') instead of quoted dates, case and ifnull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Integration;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// All members are static and the class declares no fields, so state is kept only in the
    /// database tables and in the static seller fields of AmazonIntegration that GetReport sets.
    /// </summary>
    internal static class ABAmazonIntegration
    {
        /// <summary>
        /// Get Setup
        /// </summary>
        internal static AmazonIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {
            // GetSetup decodes the Amazon integration setup in three steps: the configuration
            // service row, that row's JSON into AbIIntegrationConfigResponse, and the response's
            // config_value JSON into IntegrationSetup. If any step yields nothing, it returns null
            // and puts the same "Integration_Config not found" text in strError. A setup with a
            // blank seller_id or auth_token is also rejected, so a non-null result always carries
            // both values. strError is cleared first, so a successful call leaves it empty.
            strError = "";
            
            // A null reply and a reply with a non-OK code are handled the same way.
            ABServiceRetObject setupRes = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.Amazon);
            if (setupRes == null || setupRes.ReturnCode != APIReturnCode.OK)
            {
                strError = "Integration_Config not found";
                return null;
            }

            AbIIntegrationConfigResponse configRes = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), setupRes.JsonDataTable) as AbIIntegrationConfigResponse;
            if (configRes == null)
            {
                strError = "Integration_Config not found";
                return null;
            }
            
            // config_value is itself a JSON string, so the setup object is decoded a second time
            // from it.
            AmazonIntegration.IntegrationSetup setup = ABConvert.JsonToClass(typeof(AmazonIntegration.IntegrationSetup), configRes.config_value) as AmazonIntegration.IntegrationSetup;
            if (setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            if (string.IsNullOrWhiteSpace(setup.seller_id))
            {
                strError = "Seller ID not define in setup";
                return null;
            }

            if (string.IsNullOrWhiteSpace(setup.auth_token))
            {
                strError = "Auth Token not define in setup";
                return null;
            }

            return setup;
        }

        /// <summary>
        /// Turns stored report rows into sales invoices (Shipment rows) or customer credit notes
        /// (Refund rows), one voucher per invoice number. lstDetail names selected
        /// amazon_report_data ids. Every row that shares an invoice number and a transaction type
        /// with a selected row, and lies inside the selected rows' date span, is pulled in, so
        /// selecting one line of an invoice posts the whole invoice. location_id and a non-empty
        /// lstDetail are required; a null category, warehouse or party becomes an empty string and
        /// is filled later from defaults or mappings.
        /// </summary>
        internal static ABServiceRetObject AmazonGenerateInvoice(string location_id, string warehouse_id, string category_id, string party_id, List<ABMarketPlaceGenerateInvoiceDetail> lstDetail)
        {
            if (location_id == null)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: location_id");

            if (category_id == null)
                category_id = "";

            if (lstDetail == null || lstDetail.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail");

            if (warehouse_id == null)
                warehouse_id = "";

            if (party_id == null)
                party_id = "";

            // response starts as ServerError so that an early return after GetExtendedData finds
            // no API data reports an error. It is passed to GetExtendedData and returned from here
            // as it is.
            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");
            // strException gathers one line per failed invoice or item. Whether it ends up
            // non-empty decides, at the end, whether the error table goes back to the caller.
            string strException = "";

            // dtItemError receives the same messages through AmazonIntegration.AddErrorResponse
            // and is what the caller gets back as JSON when anything failed.
            DataTable dtItemError = new DataTable();
            string strError = "";

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
                if (apiData == null)
                {
                    return response;
                }

                // An expired subscription stops the call before any query or save is run.
                if (FABDataService.IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                // With no party given, the setup's party_id becomes the fallback customer for rows
                // whose Buyer_Name does not map to a customer master record.
                if (string.IsNullOrWhiteSpace(party_id))
                {
                    AmazonIntegration.IntegrationSetup setup = GetSetup(apiData, out strException);
                    party_id = setup.party_id;
                }

                string strImportID = "";

                // dic keys the selected details by id, and a repeated id in lstDetail is kept only
                // once. Later, each report row's own id is looked up in it to copy batch_detail,
                // so only rows the caller selected receive batch data.
                Dictionary<string, ABMarketPlaceGenerateInvoiceDetail> dic = new Dictionary<string, ABMarketPlaceGenerateInvoiceDetail>();
                foreach (ABMarketPlaceGenerateInvoiceDetail objDetail in lstDetail)
                {
                    if (!dic.ContainsKey(objDetail.id))
                    {
                        dic.Add(objDetail.id, objDetail);

                        strImportID += "'" + EscapeSql(objDetail.id) + "',";
                    }
                }


                // lstDetail was checked to be non-empty, so at least one id was appended and the
                // text ends with a comma. Removing the last character turns 'a1','b2', into
                // 'a1','b2' for the IN lists below.
                strImportID = strImportID.Remove(strImportID.Length - 1);

                // The earliest and latest Invoice_Date among the selected rows give the date span
                // that bounds the main query below.
                DataSet dsMM = FABDataService.GetMisc(apiData, "Select Min(Invoice_Date) as min_inv_date, Max(Invoice_Date) as max_inv_date  from amazon_report_data  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                    " and id in (" + strImportID + ") ", DatabaseType.Online, out strError);

                // If this query gives no usable data set, for example because none of the ids
                // belong to this company, the batch is rejected before any voucher is built.
                if (AbValidateData.IsNotValidDataSet(dsMM))
                    return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail 1");

                // The span is widened to whole days: a minimum at 14:30 starts at 00:00 of that
                // day, and the maximum runs to 23:59:59 of its day.
                DateTime dtMinDate = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTime(dsMM.Tables[0].Rows[0]["min_inv_date"]));
                DateTime dtMaxDate = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTime(dsMM.Tables[0].Rows[0]["max_inv_date"]));


                // The same window is written in two dialects: quoted yyyy-MM-dd literals for the
                // server database, and #MM/dd/yyyy# literals when isMDBDataModeforService is true.
                string strDateCond = "";
                if (!offlineparameters.isMDBDataModeforService())
                {
                    strDateCond += " and Invoice_Date >= '" + dtMinDate.ToString("yyyy-MM-dd 00:00:00") + "' and Invoice_Date <= '" + dtMaxDate.ToString("yyyy-MM-dd 23:59:59") + "' ";
                }
                else
                {
                    strDateCond += " and Invoice_Date >= #" + dtMinDate.ToString("MM/dd/yyyy 00:00:00") + "# and Invoice_Date <= #" + dtMaxDate.ToString("MM/dd/yyyy 23:59:59") + "# ";
                }

                // The financial period that contains the earliest date bounds the search for
                // vouchers already posted from these rows.
                ABPeriod objPeriod = FABUtilityService.GetFinancialPeriodForDate(apiData, dtMinDate);

                // Below, only entry [0] of the item-wise list and entries [0] and [1] of the
                // document-wise list are read, to decide whether the discount and the shipping
                // charge are folded into the taxable base.
                List<ABBillingSetup> lstBillingDocumentWise = ServerStatic.GetCompanySalesSetup(apiData).billing_setup_document_wise;
                List<ABBillingSetup> lstBillingItemWise = ServerStatic.GetCompanySalesSetup(apiData).billing_setup_item_wise;

                // strNarration is written to each voucher's remark. It is also the text the
                // duplicate check looks for in tr_invoice.remark, so changing it would stop
                // earlier vouchers from being recognised as existing.
                string strNarration = "Auto Invoice through Amazon ";

                // Fetches every report row of each touched invoice number, ordered by
                // Invoice_Number. Each row's bill_id is set to the id of an existing tr_invoice of
                // the matching kind: a sales invoice for Shipment, a customer credit note
                // otherwise. That voucher must lie in the same financial period, carry the Amazon
                // remark and have ref_vno equal to the row's Invoice_Number. The Query holds a
                // server form (case, ifnull, limit 1) and an MDB form (iif, Top 1, ref_vno & ''
                // and #-dates) of the same statement.
                DataSet ds = FABDataService.GetMisc(apiData, new Query("Select amazon_report_data.*, " +
                                          " (select id  from tr_invoice  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and vtype = (case when Transaction_Type = 'Shipment' then " + AbMenuMaster.Sales_Invoice.GetHashCode() + " else " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + " end) " +
                                          " and vdate >= '" + objPeriod.FromDate.ToString("yyyy-MM-dd") + "' and vdate <= '" + objPeriod.ToDate.ToString("yyyy-MM-dd") + "' "
                                          + " and remark = '" + strNarration + "' and ifnull(ref_vno, '') = amazon_report_data.Invoice_Number  limit 1) as bill_id " +
                                          " from amazon_report_data " +
                                          " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                          " And Transaction_Type in (select Transaction_Type from amazon_report_data where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id in (" + strImportID + ")) " +
                                          " And Invoice_Number In ( Select Distinct Invoice_Number from amazon_report_data  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                          " and id in (" + strImportID + ") " +
                                          " ) " + strDateCond + " Order By Invoice_Number ",
                                        " Select amazon_report_data.*, " +
                                          " (select Top 1 id  from tr_invoice  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                          " and vtype = iif(Transaction_Type = 'Shipment', " + AbMenuMaster.Sales_Invoice.GetHashCode() + ", " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + ")" +
                                          " and vdate >= #" + objPeriod.FromDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# and vdate <= #" + objPeriod.ToDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# "
                                          + " and remark = '" + strNarration + "' and (ref_vno & '') = amazon_report_data.Invoice_Number " +
                                          " ) as bill_id " +
                                          " from amazon_report_data " +
                                          " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                          " And Transaction_Type in (select Transaction_Type from amazon_report_data where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id in (" + strImportID + ")) " +
                                          " And Invoice_Number In ( Select Distinct Invoice_Number from amazon_report_data  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" +
                                          " and id in (" + strImportID + ") " +
                                          " ) " + strDateCond + " Order By Invoice_Number "), DatabaseType.Online, out strError);

                // An empty result here means the selected ids fell outside the rebuilt filters.
                // The message differs from the earlier check so the two cases can be told apart.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail 2");

                int vendor_type = ABConvert.ToInt32(ds.Tables[0].Rows[0]["vendor_type"]);

                // Maps each tax rate to a tax code id, and when several codes share a rate only
                // the first one returned is kept. If the query fails the map stays empty, and
                // every line then falls back to its item's own tax code.
                DataSet dsTaxCode = FABDataService.GetMisc(apiData, "select id, rate from mst_tax_code  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out strError);
                Dictionary<double, string> dicTax = new Dictionary<double, string>();
                if (!AbValidateData.IsNotValidDataSet(dsTaxCode))
                {
                    foreach (DataRow drTax in dsTaxCode.Tables[0].Rows)
                    {
                        double rate = ABConvert.ToDouble(drTax["rate"]);
                        if (!dicTax.ContainsKey(rate))
                        {
                            dicTax.Add(rate, ABConvert.ToString(drTax["id"]));
                        }
                    }
                }

                if (lstBillingDocumentWise != null)
                {
                    int tcsIndex = 1;
                    foreach (var setup in lstBillingDocumentWise)
                    {
                        if (ABConvert.ToString(setup.caption).ToUpper().Contains("TCS"))
                            break;
                        else
                            tcsIndex++;
                    }
                }

                // lstDoneID records invoice numbers already built. All rows of an invoice are
                // gathered through Select below, so the later rows of the same number are passed
                // over here.
                List<string> lstDoneID = new List<string>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A non-empty bill_id means a voucher with this invoice number and remark
                    // already exists in the period. Each such row is reported, so an existing
                    // invoice with three lines gives three messages.
                    if (ABConvert.ToGuid(dr["bill_id"]) != Guid.Empty)
                    {
                        strException += "Invoice Number: " + dr["Invoice_Number"] + " Error: Already exist " + Environment.NewLine;
                        Integration.AmazonIntegration.AddErrorResponse(dtItemError, "Invoice Number: " + dr["Invoice_Number"] + " Error: Already exist ");
                        continue;
                    }

                    var invNo = ABConvert.ToString(dr["Invoice_Number"]);

                    if (!lstDoneID.Contains(invNo))
                    {
                        lstDoneID.Add(invNo);

                        // add is the sign later applied to line tax amounts: +1 for a sale, and -1
                        // for a Refund row, which also switches the voucher type to
                        // Credit_Note_Customer. Any other Transaction_Type, such as MFNShipment,
                        // is posted as a sales invoice.
                        double add = 1;
                        AbMenuMaster menu_id = AbMenuMaster.Sales_Invoice;
                        if (ABConvert.ToString(dr["Transaction_Type"]) == "Refund")
                        {
                            add = -1;
                            menu_id = AbMenuMaster.Credit_Note_Customer;
                        }

                        AbIInvoice bill = new AbIInvoice();

                        bool isNewHeader = false;
                        if (ABConvert.ToGuid(dr["bill_id"]) == Guid.Empty)
                        {
                            bill.id = Guid.NewGuid().ToString();
                            isNewHeader = true;
                        }
                        else
                        {
                            bill.id = ABConvert.ToString(dr["bill_id"]);
                            isNewHeader = false;
                        }

                        bill.location.id = location_id;
                        // The report's Warehouse_Id is mapped to a warehouse master id. An
                        // unmapped value falls back to the warehouse_id argument, which may be
                        // empty.
                        bill.warehouse.id = FABImportService.GetID(apiData, AbMenuMaster.Warehouse, ABConvert.ToString(dr["Warehouse_Id"]));
                        if (ABConvert.ToGuid(bill.warehouse.id) == Guid.Empty)
                        {
                            bill.warehouse.id = warehouse_id;
                        }

                        // Buyer_Name is matched against the customer master. If it does not
                        // resolve, the argument party is used, or the setup party when no argument
                        // was given.
                        bill.party.id = FABImportService.GetID(apiData, AbMasterListType.Vendor_Customer, ABConvert.ToString(dr["Buyer_Name"]));
                        if (ABConvert.ToGuid(bill.party.id) == Guid.Empty)
                        {
                            bill.party.id = party_id;
                        }

                        // Every generated voucher is a tax invoice of the
                        // OtherTerritoryB2C_WithIGST GST type, with no payment link and no IRN
                        // needed, even though the buyer GSTIN is recorded below.
                        bill.type = AbInvoiceType.Tax_Invoice;
                        bill.payment_link = AbPaymentLink.None;
                        bill.reason_for_issue_note = ABReasonForIssueNote.No_Need_for_IRN;

                        bill.party_gst_no = ABConvert.ToString(dr["Customer_Bill_To_Gstid"]);

                        bill.gst_type = AbSalesGSTType.OtherTerritoryB2C_WithIGST.GetHashCode();

                        bill.rcm_applicable = false;
                        // An explicit category_id wins; otherwise the category master record named
                        // Default is used.
                        if (!string.IsNullOrWhiteSpace(category_id))
                        {
                            bill.category.id = category_id;
                        }
                        else
                        {
                            bill.category.id = FABImportService.GetID(apiData, AbMenuMaster.Category, "Default");
                        }

                        bill.gst_tds_tax_rate = 0;
                        bill.gst_tds_taxable = 0;
                        bill.gst_tds_tax_amount = 0;
                        // Amounts are taken in the company's base currency with a conversion rate
                        // of 1, so no currency conversion applies.
                        bill.currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
                        bill.conversion_rate = 1;
                        bill.salesman.id = "";
                        bill.payment_term.id = "";
                        bill.voucher_number = new AbIVoucherNumbering();

                        //For refund, if the credit note date falls in another month than the invoice date, take Credit_Note_Date instead of Invoice_Date

                        if (menu_id == AbMenuMaster.Credit_Note_Customer && ABConvert.ToDateTime(dr["Credit_Note_Date"]) != ABConvert.DBMinimumDate
                            && ABConvert.ToDateTime(dr["Credit_Note_Date"]).Month != ABConvert.ToDateTime(dr["Invoice_Date"]).Month 
                            )
                        {
                            // In that case the voucher takes the credit note number and date, and
                            // the original invoice number and date go into ag_bill_no and
                            // ag_bill_date. Otherwise it takes the invoice number and date. A
                            // credit note date equal to DBMinimumDate counts as absent. Example:
                            // an invoice on the 28th of one month and a credit note on the 3rd of
                            // the next have different months, so the voucher is dated on the 3rd.
                            bill.vdate = ABConvert.ToDateTimeString(dr["Credit_Note_Date"]);
                            bill.ref_vno = ABConvert.ToString(dr["Credit_Note_No"]);
                            bill.ag_bill_no = ABConvert.ToString(dr["Invoice_Number"]);
                            bill.ag_bill_date = ABConvert.ToDateTimeString(dr["Invoice_Date"]);
                        }
                        else
                        {
                            bill.vdate = ABConvert.ToDateTimeString(dr["Invoice_Date"]);
                            bill.ref_vno = ABConvert.ToString(dr["Invoice_Number"]);
                        }

                        // The order id and order date become the reference. The due date equals
                        // the voucher date, so no credit period is applied.
                        bill.ref_no = ABConvert.ToString(dr["Order_Id"]);
                        bill.ref_date = ABConvert.ToDateTimeString(dr["Order_Date"]);
                        bill.due_date = bill.vdate;

                        // Billing and shipping address are both the same ship-to text, shaped like
                        // City State - PIN Country; the report's bill-to fields are not used.
                        bill.billing_address = ABConvert.ToString(dr["Ship_To_City"]) + " " + ABConvert.ToString(dr["Ship_To_State"]) + " - " + ABConvert.ToString(dr["Ship_To_Postal_Code"]) + " " + ABConvert.ToString(dr["Ship_To_Country"]);
                        bill.shipping_address = ABConvert.ToString(dr["Ship_To_City"]) + " " + ABConvert.ToString(dr["Ship_To_State"]) + " - " + ABConvert.ToString(dr["Ship_To_Postal_Code"]) + " " + ABConvert.ToString(dr["Ship_To_Country"]);

                        // Vouchers are tax inclusive, so each line's taxable value is backed out
                        // of its amount below.
                        bill.tax_style = ABTaxStyle.TaxInclusive.GetHashCode();
                        bill.document_billing_charges = new AbIDocumentBillingCharges();

                        bill.remark = strNarration;

                        bill.logistic = new AbILogistic();

                        // Place of supply is the state master record found by the Ship_To_State
                        // name, which SaveReportExcelInDB stored after normalising it with
                        // GetABStateName.
                        bill.logistic.place_of_supply.id = FABImportService.GetID(apiData, AbMenuMaster.State, ABConvert.ToString(dr["Ship_To_State"]));
                        bill.logistic.buyer_gst_in = ABConvert.ToString(dr["Customer_Bill_To_Gstid"]);

                        
                        bill.logistic.einv_irn = ABConvert.ToString(dr["Irn_Number"]);


                        // udf_list gets five entries and ledger_attribute_list five blank values.
                        // The first user field holds the credit note number and date as
                        // No|dd/MM/yyyy.
                        bill.udf_list = new List<string>();
                        bill.udf_list.Add(ABConvert.ToString(dr["Credit_Note_No"]) + "|" + ABConvert.ToDateTime(dr["Credit_Note_Date"]).ToString("dd/MM/yyyy"));
                        bill.udf_list.Add("");
                        bill.udf_list.Add("");
                        bill.udf_list.Add("");
                        bill.udf_list.Add("");

                        bill.ledger_attribute_list = new List<AbIIDValue>();
                        bill.ledger_attribute_list.Add(new AbIIDValue());
                        bill.ledger_attribute_list.Add(new AbIIDValue());
                        bill.ledger_attribute_list.Add(new AbIIDValue());
                        bill.ledger_attribute_list.Add(new AbIIDValue());
                        bill.ledger_attribute_list.Add(new AbIIDValue());

                        bill.tds_info = new AbITDSInfo();

                        // Shipping_Amount is read from the first row of the invoice only and kept
                        // as the document charge misc2_value. It enters bill_amount and can be
                        // spread over the lines as taxable value.
                        bill.document_billing_charges.misc2_value = ABConvert.ToDouble(dr["Shipping_Amount"]);

                        bill.item_detail = new List<AbItemDetail>();
                        // All rows with this invoice number, including the current one, become its
                        // lines. EscapeFilter doubles single quotes because the number sits inside
                        // a DataTable filter literal.
                        DataRow[] drItem = ds.Tables[0].Select("Invoice_Number = '" + EscapeFilter(invNo) + "'");

                        foreach(DataRow drTmp in drItem){
                            // bill_value is the sum of the absolute Invoice_Amount over all lines,
                            // so negative refund amounts add up as positive values. It must be
                            // complete before the line loop, because each line's share of shipping
                            // is divided by it.
                            bill.document_billing_charges.bill_value += Math.Abs(ABConvert.ToDouble(ABConvert.ToDouble(drTmp["Invoice_Amount"])));
                        }

                        foreach (DataRow drTmp in drItem)
                        {
                            AbItemDetail row = new AbItemDetail();

                            // Asin is resolved to an item through GetItemID. An unmapped line is
                            // logged and listed, but the rest of the invoice still posts without
                            // it.
                            row.item.id = FABDataService.GetItemID(apiData, ABConvert.ToString(drTmp["Asin"]), "");

                            if (ABConvert.ToGuid(row.item.id) == Guid.Empty)
                            {
                                ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "PO No: " + dr["Order_Id"] + " Error: Item Not Mapped " + ABConvert.ToString(drTmp["Asin"]), "");

                                strException += "PO No: " + dr["Order_Id"] + " Error: Item Not Mapped " + ABConvert.ToString(drTmp["Asin"]) + Environment.NewLine;
                                Integration.AmazonIntegration.AddErrorResponse(dtItemError, "PO No: " + dr["Order_Id"] + " Error: Item Not Mapped " + ABConvert.ToString(drTmp["Asin"]));

                                continue;
                            }

                            // Item info is asked for with the voucher date and voucher type, and
                            // supplies the posting ledger, the MRP and the default tax code for
                            // the line.
                            ABServiceRetObject iinfores = FABDataService.GetItemInfo(apiData, row.item.id, 0, location_id, party_id, ABConvert.ToString(warehouse_id), "", bill.vdate, menu_id, "", "", 0, "", "", AbGetItemInfoCallingFrom.GenerateInvoice);
                            if (iinfores.ReturnCode != APIReturnCode.OK)
                            {
                                strException += "PO No: " + dr["Order_Id"] + " Error ItemInfo: Item Not Mapped " + ABConvert.ToString(drTmp["Asin"]) + Environment.NewLine;
                                Integration.AmazonIntegration.AddErrorResponse(dtItemError, "PO No: " + dr["Order_Id"] + " Error ItemInfo: Item Not Mapped " + ABConvert.ToString(drTmp["Asin"]));
                                continue;
                            }

                            // strSKU is the report row's own id, used only to find this row's
                            // batch_detail in dic.
                            string strSKU = ABConvert.ToString(drTmp["id"]);

                            AbIItemInfo iinfoItem = ABConvert.JsonToClass(typeof(AbIItemInfo), iinfores.JsonDataTable) as AbIItemInfo;
                            row.posting_gl.id = iinfoItem.posting_gl_id;

                            // rate is the absolute amount per unit, and amount is then |qty ×
                            // rate|, which for a non-zero quantity equals |Invoice_Amount|.
                            // Example: quantity 2 and Invoice_Amount -1180 give a rate of 590 and
                            // an amount of 1180. With quantity 0 the rate keeps the value the new
                            // row started with.
                            row.qty = ABConvert.ToDouble(drTmp["Quantity"]) ;
                            if (ABConvert.ToDouble(drTmp["Quantity"]) != 0)
                            {
                                row.rate = Math.Abs(ABConvert.ToDouble(drTmp["Invoice_Amount"]) / ABConvert.ToDouble(drTmp["Quantity"]));
                            }
                            row.mrp = iinfoItem.mrp;
                            row.amount = Math.Abs(row.qty * row.rate);

                            
                            

                            row.misc1_value = ABConvert.ToDouble(drTmp["Item_Promo_Discount_Basis"]); //Total Discount (Promotional)

                            // Report GST rates may be stored as fractions or as percentages. Their
                            // sum is multiplied by 100 and divided back when the result exceeds
                            // 100. Example: 0.09 + 0.09 gives 18, while 9 + 9 gives 1800 and then
                            // 18.
                            row.tax_rate = (ABConvert.ToDouble(drTmp["CGST_Rate"]) + ABConvert.ToDouble(drTmp["SGST_Rate"]) + ABConvert.ToDouble(drTmp["IGST_Rate"])) * 100;
                            if (row.tax_rate > 100) row.tax_rate = row.tax_rate / 100;

                            // taxable starts at the line amount. Under item-wise tax-inclusive
                            // billing, the promotional discount is added back to it.
                            double taxable = row.amount;
                            if (lstBillingItemWise != null && lstBillingItemWise.Count > 0 && lstBillingItemWise[0].tax_behaviour == ABTaxBehaviourType.Tax_Inclusive)
                            {
                                taxable = taxable + row.misc1_value;
                            }

                            if (lstBillingDocumentWise != null && lstBillingDocumentWise.Count > 0 && lstBillingDocumentWise[0].tax_behaviour == ABTaxBehaviourType.Tax_Inclusive  
                                && bill.document_billing_charges.bill_value!= 0)
                            {
                                taxable = taxable + (bill.document_billing_charges.misc1_value * (row.amount / bill.document_billing_charges.bill_value));
                            }

                            if (lstBillingDocumentWise != null && lstBillingDocumentWise.Count > 1 && lstBillingDocumentWise[1].tax_behaviour == ABTaxBehaviourType.Tax_Inclusive
                                && bill.document_billing_charges.bill_value != 0)
                            {                                
                                // When the second document-wise charge is tax inclusive, shipping
                                // is apportioned by the line's share of bill_value. Example:
                                // shipping 50 and a line of 200 in a 1000 bill add 10. The
                                // bill_value check avoids dividing by zero.
                                taxable = taxable + (bill.document_billing_charges.misc2_value * (row.amount / bill.document_billing_charges.bill_value));
                            }
                            

                            // For the inclusive style, tax is backed out and the result rounded to
                            // 2 places: a base of 1180 at 18% gives 1180 / 1.18 = 1000. A zero
                            // rate leaves the base unchanged.
                            if (row.tax_rate != 0)
                            {
                                if(bill.tax_style == ABTaxStyle.TaxInclusive.GetHashCode())
                                    row.taxable = Math.Round(taxable / (1 + (row.tax_rate / 100)), 2);
                                else
                                    row.taxable = taxable;
                            }
                            else
                            {
                                row.taxable = taxable;
                            }
                            

                            // The tax code comes from the rate map when a code with exactly this
                            // rate exists; otherwise it comes from the item's default code.
                            if (dicTax.ContainsKey(row.tax_rate))
                            {
                                row.tax.id = dicTax[row.tax_rate];
                            }

                            if (ABConvert.ToGuid(row.tax.id) == Guid.Empty)
                            {
                                row.tax.id = iinfoItem.tax_code_id;
                            }

                            // Tax is computed on the rounded taxable value and then signed. A
                            // refund line with taxable 1000 at 18% therefore carries tax -180,
                            // while its taxable value stays positive.
                            row.tax_amount = Math.Round(row.taxable * row.tax_rate / 100, 2);
                            row.tax_amount = row.tax_amount * add;

                            // A serial number in the report becomes one multi-detail row of
                            // quantity 1 on the line.
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(drTmp["Item_Serial_No"])))
                            {
                                AbIMultiDetailRow multi = new AbIMultiDetailRow();
                                multi.item_id = row.item.id;
                                multi.sub_item_id = row.sub_item.id;
                                multi.imei1 = ABConvert.ToString(drTmp["Item_Serial_No"]);
                                multi.qty = 1;

                                row.multi_details.Add(multi);
                            }

                            if (dic.ContainsKey(strSKU))
                            {
                                row.batch_detail = dic[strSKU].batch_detail;
                            }

                            // The document totals sum the line values; item_misc1_total gathers
                            // the promotional discounts of the lines.
                            bill.document_billing_charges.item_misc1_total += row.misc1_value;
                            bill.document_billing_charges.item_misc2_total += row.misc2_value;
                            bill.document_billing_charges.item_misc3_total += row.misc3_value;
                            bill.document_billing_charges.taxable_total += row.taxable;
                            bill.document_billing_charges.tax_amount_total += row.tax_amount;

                            bill.item_detail.Add(row);
                        }

                        // bill_amount = bill_value + promotional discounts + document misc1 +
                        // shipping (misc2). Example: lines worth 1000, no discount and shipping 50
                        // give 1050. For the inclusive style the tax is already inside bill_value.
                        bill.document_billing_charges.bill_amount =
                            bill.document_billing_charges.bill_value +
                            bill.document_billing_charges.item_misc1_total +
                            bill.document_billing_charges.misc1_value + 
                            bill.document_billing_charges.misc2_value;


                        if (bill.tax_style != ABTaxStyle.TaxInclusive.GetHashCode())
                        {
                            bill.document_billing_charges.bill_amount += bill.document_billing_charges.tax_amount_total;
                        }

                        // An invoice whose lines all failed mapping is reported and not saved. Its
                        // number stays in lstDoneID, so it is not retried within this call.
                        if (bill.item_detail.Count <= 0)
                        {
                            strException += "PO No: " + dr["Order_Id"] + " Error: No Item Mapped in Invoice" + Environment.NewLine;
                            Integration.AmazonIntegration.AddErrorResponse(dtItemError, "PO No: " + dr["Order_Id"] + " Error: No Item Mapped in Invoice");
                            continue;
                        }

                        // Each invoice is saved on its own. A failed save is recorded and the loop
                        // goes on, so vouchers saved earlier in the batch are not undone here.
                        response = FABDataService.SaveUpdate_Invoice(apiData, menu_id, isNewHeader, bill, "", 0);

                        if (response.ReturnCode != APIReturnCode.OK)
                        {
                            strException += "PO No: " + dr["Order_Id"] + " Error: " + response.Message + Environment.NewLine;
                            Integration.AmazonIntegration.AddErrorResponse(dtItemError, "PO No: " + dr["Order_Id"] + " Error: " + response.Message);
                            continue;
                        }
                    }
                }

                // A partial failure still returns OK: the caller gets the error table as JSON and
                // must read it to learn which invoices were skipped. A run with no messages
                // returns OK with no data.
                if (!string.IsNullOrWhiteSpace(strException))
                {
                    response = new ABServiceRetObject(APIReturnCode.OK, "");
                    response.JsonDataTable = ABConvert.DataTableToJSon(dtItemError);
                    return AbGeneralFunction.ReturnOK(response);
                }

                response = new ABServiceRetObject(APIReturnCode.OK, "");
                return response;
            }
            catch (Exception ex)
            {
                // An unexpected exception ends the whole batch with ServerError. Vouchers saved
                // before the exception are not rolled back here.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerError, "API: AmazonGenerateInvoice" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds one Delete_AmazonInvoice statement per id, each bound to the caller's enterprise
        /// and company, and sends them together in one SetData call whose result is returned. The
        /// ids travel as Guid parameters, not as concatenated text.
        /// </summary>
        internal static ABServiceRetObject AmazonDeleteInvoice(List<string> lstDetail)
        {
            if (lstDetail == null || lstDetail.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail");

            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
                if (apiData == null)
                {
                    return response;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");


                List<SetDataInfo> mpquery = new List<SetDataInfo>();

                foreach (string strBillID in lstDetail)
                {
                    //Delete Invoice

                    mpquery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AmazonInvoice, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, strBillID)}));
                }

                return DataAccess.SetData(apiData, mpquery);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerError, "API: AmazonDeleteInvoice" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Posts orders fetched from Amazon directly, without using the report table. vtype
        /// Sales_Order builds AbOrder vouchers and Sales_Invoice builds invoices, one per
        /// AmazonOrder. Unlike AmazonGenerateInvoice, all four ids must be non-null and the given
        /// customer is used for every order. Items whose ASIN has no mapping are skipped without
        /// any message, and an order left with no lines is still passed to save.
        /// </summary>
        internal static ABServiceRetObject SaveAmazonOrder(AbMenuMaster vtype, string location_id, string warehouse_id, string customer_id, List<AmazonIntegration.AmazonOrder> lstDetail)
        {
            if (vtype != AbMenuMaster.Sales_Order && vtype != AbMenuMaster.Sales_Invoice)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: vtype " + vtype.GetHashCode());

            if (location_id == null)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: location_id");

            if (warehouse_id == null)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: warehouse_id");

            if (customer_id == null)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: customer_id");



            if (lstDetail == null || lstDetail.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail" + lstDetail);

            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");
            
            string strException = "";
            
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
                if (apiData == null)
                {
                    return response;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                // Order branch: the voucher date and reference come from the purchase date and the
                // purchase order number, and every order gets a new id.
                if (vtype == AbMenuMaster.Sales_Order)
                {
                    foreach (AmazonIntegration.AmazonOrder order in lstDetail)
                    {
                        AbOrder bill = new AbOrder();
                        bill.id =  Guid.NewGuid().ToString();

                        bill.location.id = location_id;
                        bill.party.id = customer_id;                        
                        bill.category.id = FABImportService.GetID(apiData, AbMenuMaster.Category, "Default");
                        bill.currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
                        bill.conversion_rate = 1;
                        bill.voucher_number = new AbIVoucherNumbering();
                        bill.vdate = ABConvert.ToDateTimeString(order.ord.PurchaseDate);
                        bill.ref_no = ABConvert.ToString(order.ord.PurchaseOrderNumber);
                        bill.tax_style = ABTaxStyle.TaxInclusive.GetHashCode();
                        bill.item_detail = new List<AbItemDetail>();
                        bill.gst_type = AbSalesGSTType.OtherTerritoryB2C_WithIGST.GetHashCode();

                        bill.shipping_address = order.ord.ShippingAddress;

                        foreach (AmazonIntegration.AmazonOrderDetail detail in order.lstOrderItem)
                        {
                            AbItemDetail row = new AbItemDetail();

                            row.item.id = FABDataService.GetItemID(apiData, detail.ASIN, "");

                            if (ABConvert.ToGuid(row.item.id) == Guid.Empty)
                            {
                                continue;
                            }

                            ABServiceRetObject iinfores = FABDataService.GetItemInfo(apiData, row.item.id, 0, location_id, customer_id, warehouse_id, bill.id, bill.vdate, vtype, "", "", 0, "", "", AbGetItemInfoCallingFrom.GenerateInvoice);
                            AbIItemInfo iinfoItem = ABConvert.JsonToClass(typeof(AbIItemInfo), iinfores.JsonDataTable) as AbIItemInfo;
                            row.posting_gl.id = iinfoItem.posting_gl_id;

                            // The line amount is quantity shipped × item price, and the tax rate
                            // and tax code come from the item master, not from Amazon. Example: 2
                            // × 590 at 18% gives amount 1180, taxable 1000 and tax 180.
                            row.qty = detail.QuantityShipped;
                            row.rate = detail.ItemPrice;
                            row.amount = row.qty * row.rate;
                            
                            row.tax.id = iinfoItem.tax_code_id;
                            row.tax_rate = iinfoItem.tax_rate;
                            if (row.tax_rate != 0)
                            {
                                row.taxable = Math.Round(row.amount / (1 + ( row.tax_rate/ 100)), 2);
                            }
                            else
                            {
                                row.taxable = row.amount;
                            }

                            row.tax_amount = Math.Round(row.taxable * row.tax_rate / 100, 2);

                            // bill_amount and bill_value both gather the inclusive amount, so the
                            // document total equals the sum of the line amounts.
                            bill.document_billing_charges.bill_amount += row.amount;
                            bill.document_billing_charges.bill_value += row.amount;
                            bill.document_billing_charges.taxable_total += row.taxable;
                            bill.document_billing_charges.tax_amount_total += row.tax_amount;

                            bill.item_detail.Add(row);                            
                        }



                        // Every order is saved as a new voucher. A failure is recorded with its PO
                        // number and the loop continues.
                        response = FABDataService.SaveUpdate_Order(apiData, AbMenuMaster.Sales_Order, true, bill);

                        if (response.ReturnCode != APIReturnCode.OK)
                        {
                            strException += "PO No: " + order.ord.PurchaseOrderNumber + " Error: " + response.Message + Environment.NewLine;                           
                            continue;
                        }
                    }
                }
                else
                {
                    // Invoice branch: the same calculation as the order branch, plus the
                    // warehouse, reference date, RefVNo and the fixed remark text that
                    // AmazonGenerateInvoice's duplicate check looks for.
                    foreach (AmazonIntegration.AmazonOrder order in lstDetail)
                    {
                        AbIInvoice bill = new AbIInvoice();
                        bill.id = Guid.NewGuid().ToString();

                        bill.location.id = location_id;
                        bill.warehouse.id = warehouse_id;
                        bill.party.id = customer_id;

                        bill.type = AbInvoiceType.Tax_Invoice;
                        bill.payment_link = AbPaymentLink.None;
                        bill.reason_for_issue_note = ABReasonForIssueNote.No_Need_for_IRN;

                        bill.gst_type = AbSalesGSTType.OtherTerritoryB2C_WithIGST.GetHashCode();

                        bill.rcm_applicable = false;
                        bill.category.id = FABImportService.GetID(apiData, AbMenuMaster.Category, "Default");

                        bill.currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
                        bill.conversion_rate = 1;
                        bill.voucher_number = new AbIVoucherNumbering();
                        bill.vdate = ABConvert.ToDateTimeString(order.ord.PurchaseDate);
                        bill.ref_no = ABConvert.ToString(order.ord.PurchaseOrderNumber);
                        bill.ref_date = ABConvert.ToDateTimeString(order.ord.PurchaseDate);
                        bill.ref_vno = ABConvert.ToString(order.ord.RefVNo);
                        bill.due_date = bill.vdate;
                        bill.shipping_address = order.ord.ShippingAddress;
                        bill.tax_style = ABTaxStyle.TaxInclusive.GetHashCode();
                        bill.document_billing_charges = new AbIDocumentBillingCharges();
                        bill.remark = "Auto Invoice through Amazon ";

                        bill.item_detail = new List<AbItemDetail>();
                        foreach (AmazonIntegration.AmazonOrderDetail detail in order.lstOrderItem)
                        {
                            AbItemDetail row = new AbItemDetail();

                            row.item.id = FABDataService.GetItemID(apiData, detail.ASIN, "");

                            if (ABConvert.ToGuid(row.item.id) == Guid.Empty)
                            {
                                continue;
                            }

                            ABServiceRetObject iinfores = FABDataService.GetItemInfo(apiData, row.item.id, 0, location_id, customer_id, warehouse_id, bill.id, bill.vdate, vtype, "", "", 0, "", "", AbGetItemInfoCallingFrom.GenerateInvoice);
                            AbIItemInfo iinfoItem = ABConvert.JsonToClass(typeof(AbIItemInfo), iinfores.JsonDataTable) as AbIItemInfo;
                            row.posting_gl.id = iinfoItem.posting_gl_id;

                            row.qty = detail.QuantityShipped;
                            row.rate = detail.ItemPrice;
                            row.amount = row.qty * row.rate;

                            row.tax.id = iinfoItem.tax_code_id;
                            row.tax_rate = iinfoItem.tax_rate;
                            if (row.tax_rate != 0)
                            {
                                row.taxable = Math.Round(row.amount / (1 + (row.tax_rate / 100)), 2);
                            }
                            else
                            {
                                row.taxable = row.amount;
                            }

                            row.tax_amount = Math.Round(row.taxable * row.tax_rate / 100, 2);

                            bill.document_billing_charges.bill_amount += row.amount;
                            bill.document_billing_charges.bill_value += row.amount;
                            bill.document_billing_charges.taxable_total += row.taxable;
                            bill.document_billing_charges.tax_amount_total += row.tax_amount;

                            bill.item_detail.Add(row);
                        }

                        response = FABDataService.SaveUpdate_Invoice(apiData, AbMenuMaster.Sales_Invoice, true, bill, "", 0);

                        if (response.ReturnCode != APIReturnCode.OK)
                        {
                            strException += "PO No: " + order.ord.PurchaseOrderNumber + " Error: " + response.Message + Environment.NewLine;
                            continue;
                        }



                    }
                }
                // Any failed order turns the whole result into ServerError listing each failed PO
                // number, even though the other orders were saved.
                if (!string.IsNullOrWhiteSpace(strException))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, strException );                    
                }

                response = new ABServiceRetObject(APIReturnCode.OK, "");
                return response;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerError, "API: SaveAmazonOrder" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads the integration setup and passes it to AmazonIntegration.GetOrderList for orders
        /// created between the two times. The setup error text is not passed back, and the
        /// integration's reply is returned as it comes.
        /// </summary>
        internal static AmazonIntegration.AmazonOrderResp  GetOrderList(APIExtendedData apiData, DateTime CreatedAfter, DateTime CreatedBefore)
        {
            string strException = "";
            AmazonIntegration.IntegrationSetup setup = GetSetup(apiData, out strException);


            AmazonIntegration.AmazonOrderResp resp = AmazonIntegration.GetOrderList(setup, CreatedAfter, CreatedBefore);

            return resp;
        }

        /// <summary>
        /// Asks for a report of the given mode over a date range through AmazonIntegrationNew, and
        /// records the returned request id in amazon_report_request with status Pending for
        /// GetReport to poll later. A null or non-OK reply becomes ServerError with the
        /// integration's message, and an exception becomes ServerError with the exception text.
        /// </summary>
        internal static ABServiceRetObject ReportRequest(APIExtendedData apiData, AmazonIntegration.AmazonReportRequestMode mode, string from_date, string to_date)
        {
            try
            {
                string strException = "";
                GetSetup(apiData, out strException);

                IntegrationRetObject retObj = AmazonIntegrationNew.ReportRequest(mode, from_date, to_date);

                if (retObj == null)
                    return new ABServiceRetObject(APIReturnCode.ServerError, "Respons is null");

                if (retObj.ReturnCode != IntegrationReturnCode.OK)
                    return new ABServiceRetObject(APIReturnCode.ServerError, retObj.Message);

                string strReportRequestID = retObj.JsonDataTable;


                // The parameters, in order: new row id, current time, enterprise, company, request
                // id (at most 20 characters), report type for the mode (at most 45), from date, to
                // date, status Pending, and an empty final string value.
                List<SetDataInfo> query = new List<SetDataInfo>();
                query.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAmazonReportRequest, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), 
                    new QueryParamML(ParamTypeML.String, strReportRequestID, 20), new QueryParamML(ParamTypeML.String, AmazonIntegration.GetReportType(mode), 45), 
                    new QueryParamML(ParamTypeML.DateTime, from_date), new QueryParamML(ParamTypeML.DateTime, to_date),
                    new QueryParamML(ParamTypeML.String, AmazonIntegration.RequestStatus.Pending.ToString(), 20),
                    new QueryParamML(ParamTypeML.String, "", 0) }));

                DataAccess.SetData(apiData, query);

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.ServerError, "Erro in Request " + ex.Message);
            }
        }

        /// <summary>
        /// Moves stored report requests through Pending, then Processing, then Done. With a req_id,
        /// only that request is handled and an integration failure is returned at once. Without
        /// one, every request of the mode's report type that is not Done is handled, and a failure
        /// only skips that row. The method returns OK once the loop ends, whatever happened to
        /// individual rows.
        /// </summary>
        internal static ABServiceRetObject GetReport(APIExtendedData apiData, AmazonIntegration.AmazonReportRequestMode mode, string req_id)
        {
            string strException = "";
            string strException2 = "";

            AmazonIntegration.IntegrationSetup setup = GetSetup(apiData, out strException);

            // The seller id and token are written to static fields on AmazonIntegration, which
            // every caller in the process shares, and the seller id is then passed to
            // SaveReportExcelInDB. When GetSetup fails, the fields keep whatever an earlier call
            // set.
            if (setup != null)
            {
                AmazonIntegration.m_SellerID = setup.seller_id;
                AmazonIntegration.m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
            }


            string strCondition = "";
            if (!string.IsNullOrWhiteSpace(req_id))
            {
                strCondition += " and request_id = '" + EscapeSql(req_id) + "'";
            }
            else
            {
                strCondition += " and report_type = '" + AmazonIntegration.GetReportType(mode) + "'";
            }

            // Rows in every status except Done are read, including Cancel rows. Those match
            // neither status branch below, get no report id, and are passed over.
            DataSet ds = FABDataService.GetMisc(apiData, "select id, status, request_id, report_id, start_date, end_date, report_type  from amazon_report_request  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and status not in ('" + AmazonIntegration.RequestStatus.Done.ToString() + "') " + strCondition, DatabaseType.Online, out strException2, true);
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.ServerError, "Requested Report ID is not available in AlignBooks database");
            }                       

            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");
            IntegrationRetObject retObj;

            // With a req_id, the mode argument is replaced by the mode that matches the stored
            // report type, so the file is checked and stored as B2B or B2C to match the request.
            // Any other report type keeps the mode passed in.
            if (!string.IsNullOrWhiteSpace(req_id))
            {
                string report_type = ABConvert.ToString(ds.Tables[0].Rows[0]["report_type"]);
                if (report_type == "GET_GST_MTR_B2B_CUSTOM")
                    mode = AmazonIntegration.AmazonReportRequestMode.B2B;
                else if (report_type == "GET_GST_MTR_B2C_CUSTOM")
                    mode = AmazonIntegration.AmazonReportRequestMode.B2C;

            }

            retObj = new IntegrationRetObject(IntegrationReturnCode.KO, "Error");

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string status = ABConvert.ToString(dr["status"]);
                string report_id = "";
                string request_id = ABConvert.ToString(dr["request_id"]);

                if (status == AmazonIntegration.RequestStatus.Pending.ToString())
                {
                    // Pending: ask for the request's status. On success, JsonDataTable carries the
                    // report id; it is stored and the row moves to Processing in the same pass, so
                    // the download is tried at once.
                    retObj = AmazonIntegrationNew.GetRequestStatus(request_id);

                    if (retObj.ReturnCode != IntegrationReturnCode.OK)
                    {
                        // A CANCELLED message marks the row Cancel so later runs stop polling it.
                        // Any other failure leaves it Pending, to be asked again next time.
                        if (retObj.Message == "CANCELLED")
                        {
                            FABDataService.ExecuteMisc(apiData, "update amazon_report_request set status = '" + AmazonIntegration.RequestStatus.Cancel.ToString() + "' where id = '" + ABConvert.ToString(dr["id"]) + "'", DatabaseType.Online, null);
                        }

                        if (req_id != "")
                        {
                            return new ABServiceRetObject(APIReturnCode.ServerError, retObj.Message);
                        }
                        

                        continue;
                    }

                    report_id = retObj.JsonDataTable;

                    FABDataService.ExecuteMisc(apiData, "update amazon_report_request set status = '" + AmazonIntegration.RequestStatus.Processing.ToString() + "', report_id = '" + EscapeSql(report_id) + "' where id = '" + ABConvert.ToString(dr["id"]) + "'", DatabaseType.Online, null);

                    status = AmazonIntegration.RequestStatus.Processing.ToString();
                }
                else if (status == AmazonIntegration.RequestStatus.Processing.ToString())
                {
                    // Processing rows got their report id on an earlier run, and the download is
                    // tried again with it.
                    report_id = ABConvert.ToString(dr["report_id"]);
                }

                if (!string.IsNullOrWhiteSpace(report_id))
                {
                    // The report is downloaded to a file whose path comes back in JsonDataTable.
                    // It is then imported with the request's own start and end dates and the
                    // ddMMyyyy date format. The row becomes Done only when the import returns OK;
                    // otherwise it stays Processing for the next run.
                    retObj = AmazonIntegrationNew.GetReport(report_id);

                    if (retObj.ReturnCode == IntegrationReturnCode.OK)
                    {
                        string strFilePath = retObj.JsonDataTable;

                        ABServiceRetObject res = SaveReportExcelInDB(apiData, strFilePath, AbECommerceVendorType.Amazon, mode, ABConvert.ToDateTime(dr["start_date"]), ABConvert.ToDateTime(dr["end_date"]), AmazonIntegration.m_SellerID, null, "ddMMyyyy");

                        // SaveReportExcelInDB reports row insert failures only in its log, so a
                        // file that opens and passes the column check marks the request Done.
                        if (res.ReturnCode == APIReturnCode.OK)
                        {
                            FABDataService.ExecuteMisc(apiData, "update amazon_report_request set status = '" + AmazonIntegration.RequestStatus.Done.ToString() + "' where id = '" + ABConvert.ToString(dr["id"]) + "'", DatabaseType.Online, null);
                        }                        
                    }
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        private static object GetValue(DataRow dr, string column_name)
        {
            if (!dr.Table.Columns.Contains(column_name))
            {
                return null;
            }
            
            return dr[column_name];
        }

        /// <summary>
        /// Prepares text for a single-quoted SQL literal. Single quotes are doubled in every mode,
        /// so O'Neil becomes O''Neil, and outside MDB mode backslashes are doubled as well. Null is
        /// returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }

            if (!offlineparameters.isMDBDataModeforService())
            {
                value = value.Replace("\\", "\\\\");
            }

            return value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles single quotes only, for string literals inside DataTable.Select filter
        /// expressions. Null is returned unchanged.
        /// </summary>
        private static string EscapeFilter(string value)
        {
            if (value == null)
            {
                return value;
            }

            return value.Replace("'", "''");
        }

        /// <summary>
        /// Rewrites three state names written with an ampersand into their "and" spelling, so
        /// stored state names use that form. Any other name, including null, is returned unchanged.
        /// </summary>
        private static string GetABStateName(string amazon_state_name)
        {
            if (amazon_state_name == "Andaman & Nicobar Islands") return "Andaman and Nicobar Islands";
            else if (amazon_state_name == "Daman & Diu") return "Daman and Diu";
            else if (amazon_state_name == "Jammu & Kashmir") return "Jammu and Kashmir";
            return amazon_state_name;
        }

        /// <summary>
        /// Imports one marketplace report table into amazon_report_data. The vendor type picks a
        /// map from database column name to report column name, where an empty name means no source
        /// column; for non-Amazon vendors the table is first reshaped in place. Existing rows whose
        /// Invoice_Date or Credit_Note_Date lies within the dates found in the file are deleted for
        /// the same company, mode and vendor, so importing an overlapping file again replaces rows
        /// instead of adding duplicates. Each row is then inserted with its own statement; bad rows
        /// are logged and skipped, and the method still returns OK.
        /// </summary>
        internal static ABServiceRetObject SaveReportExcelInDB(APIExtendedData apiData, string ReportZipFilePath, AbECommerceVendorType vendor_type , AmazonIntegration.AmazonReportRequestMode mode, DateTime FromDate, DateTime ToDate, string SellerID, DataTable dtExcel = null, string date_format = "")
        {
            
            // An Amazon report passed without a table is read from the downloaded zip. A failure
            // to read it is, besides the two format checks, the only path that returns an error.
            if (vendor_type == AbECommerceVendorType.Amazon)
            {
                // A report downloaded from Amazon comes as its zip: the table is its CSV.
                if (dtExcel == null)
                {
                    string strZipError;
                    dtExcel = AmazonIntegration.GetExcelData(ReportZipFilePath, mode, SellerID, FromDate, ToDate, out strZipError);
                    if (dtExcel == null)
                    {
                        return new ABServiceRetObject(APIReturnCode.ServerError, strZipError);
                    }
                }
                // Double quotes are stripped from column names so they compare equal to the plain
                // names in the column map.
                foreach(DataColumn col in dtExcel.Columns)
                {
                    col.ColumnName = col.ColumnName.Replace("\"", "");
                }

                // The presence of a Buyer Name column tells B2B files from B2C files: a B2B file
                // must have it and a B2C file must not, which stops a file being stored under the
                // wrong mode.
                if (mode == AmazonIntegration.AmazonReportRequestMode.B2B)
                {
                    if (!dtExcel.Columns.Contains("Buyer Name"))
                    {
                        return new ABServiceRetObject(APIReturnCode.ServerError, "Invalid excel format for B2B");
                    }
                }
                else if (mode == AmazonIntegration.AmazonReportRequestMode.B2C)
                {
                    if (dtExcel.Columns.Contains("Buyer Name"))
                    {
                        return new ABServiceRetObject(APIReturnCode.ServerError, "Invalid excel format for B2C");
                    }
                }
            }          
            

            string strException = "";
            


            // dicColumn keys are amazon_report_data column names and its values are source column
            // names; an empty value writes NULL for that column.
            Dictionary<string, string> dicColumn = null;

            if(vendor_type == AbECommerceVendorType.Amazon)
            {
                dicColumn = AmazonIntegration.GetReportColumn(mode);
            }
            else if (vendor_type == AbECommerceVendorType.Flipkart)
            {
                // The non-Amazon vendors reshape dtExcel in place before import, adding, renaming
                // or rewriting the columns their maps refer to.
                dicColumn = GetFlipkarReportColumn();
                UpdateDatasetForFlipkart(apiData, dtExcel);
            }
            else if (vendor_type == AbECommerceVendorType.Meesho)
            {
                dicColumn = GetMeeshoReportColumn();
                UpdateDatasetForMeesho(apiData, dtExcel);
            }
            else if (vendor_type == AbECommerceVendorType.FirstCry)
            {
                dicColumn = GetFirstCryReportColumn();
                UpdateDatasetForFirstCry(apiData, dtExcel);
            }
            else if (vendor_type == AbECommerceVendorType.Ajio)
            {
                dicColumn = GetAjioReportColumn();
                UpdateDatasetForAjio(apiData, dtExcel);
            }


            // Only these two date columns drive the clean-up. Each is handled on its own, so a
            // file's invoice dates and its credit note dates each clear their own range.
            List<string> lstColumn = new List<string>();
            lstColumn.Add("Invoice_Date");
            lstColumn.Add("Credit_Note_Date");

            //Clear existing data before insert from excel
            
            foreach (string key in lstColumn)
            {
                // Skipped when the vendor map has no such key or the table lacks the mapped
                // column. For example, Flipkart maps Credit_Note_Date to an empty name, so only
                // its invoice dates clear old rows.
                if (dicColumn.ContainsKey(key) && dtExcel.Columns.Contains(dicColumn[key]))
                {
                    DateTime minDt = ABConvert.DBMinimumDate;
                    DateTime maxDt = ABConvert.DBMinimumDate;

                    // Finds the earliest and latest readable date, with DBMinimumDate marking both
                    // unreadable cells and the not-yet-set state. Example: dates on the 5th, 2nd
                    // and 9th: the 5th sets both ends, the 2nd lowers the minimum and the 9th
                    // raises the maximum.
                    foreach (DataRow dr in dtExcel.Rows)
                    {
                        DateTime colDt = AmazonIntegration.ToDateTime(dr[dicColumn[key]], date_format);
                        if (colDt == ABConvert.DBMinimumDate)
                        { 
                        }
                        else
                        {
                            if (minDt == ABConvert.DBMinimumDate)
                            {
                                minDt = colDt;
                                maxDt = colDt;
                            }
                            else
                            {
                                if (colDt < minDt)
                                {
                                    minDt = colDt;
                                }
                                else if (colDt > maxDt)
                                {
                                    maxDt = colDt;
                                }
                            }
                        }
                    }
                    // The delete covers whole days from the minimum to the maximum and is limited
                    // to this company, mode and vendor type. A row with a NULL vendor_type matches
                    // vendor value 0.
                    if (minDt != ABConvert.DBMinimumDate)
                    {
                        string cond = string.Empty;
                        
                        if (offlineparameters.isMDBDataModeforService())
                        {
                            cond += " and " + key + " >= #" + minDt.ToString("MM/dd/yyyy 00:00:00") + "# and " + key + " <= #" + maxDt.ToString("MM/dd/yyyy 23:59:59") + "# ";
                            cond += " and val(vendor_type & '') = " + vendor_type.GetHashCode();
                        }
                        else
                        {
                            cond += " and " + key + " >= '" + minDt.ToString("yyyy-MM-dd 00:00:00") + "' and " + key + " <= '" + maxDt.ToString("yyyy-MM-dd 23:59:59") + "' ";
                            cond += " and ifnull(vendor_type, 0) = " + vendor_type.GetHashCode();
                        }

                        FABDataService.ExecuteMisc(apiData, "Delete From amazon_report_data " +
                                                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                                                            " and company_id = '" + apiData.company_id + "' " +
                                                            " and mode = " + mode.GetHashCode() + "" +
                                                            cond, DatabaseType.Online, null);

                    }
                }
            }

            // The column list here and each row's value list below are built from the same
            // dictionary, which is not changed in between, so names and values stay in the same
            // order. EXCEL_VALUES is replaced by each row's values.
            string sql = "insert into amazon_report_data (id, updated_at, enterprise_id, company_id, mode, vendor_type ";

            foreach (string key in dicColumn.Keys)
            {
                sql += "," + key;
            }

            sql += ") Values (EXCEL_VALUES)";



            foreach (DataRow dr in dtExcel.Rows)
            {
                // Flipkart rows whose Event Sub Type contains Cancel are not imported.
                if (vendor_type == AbECommerceVendorType.Flipkart)
                {
                    if (ABConvert.ToString(dr["Event Sub Type"]).Contains("Cancel"))
                    {
                        continue;
                    }
                }

        
                string strError = "";

                // The first six values are a new id, the database's now(), the enterprise, the
                // company, and the integer values of mode and vendor type, matching the six fixed
                // columns.
                string strValues = "'" + Guid.NewGuid() + "', " +
                    "now(), " +
                    "'" + apiData.enterprise_id + "', " +
                    "'" + apiData.company_id + "', " +
                    mode.GetHashCode() + ", " +                    
                    vendor_type.GetHashCode();

                foreach (string key in dicColumn.Keys)
                {
                    try
                    {
                        string strExcelColumn = dicColumn[key];
                        // A key with no source column, or whose source column is missing from this
                        // file, stores NULL, and so does an empty cell.
                        if (string.IsNullOrWhiteSpace(strExcelColumn) || !dtExcel.Columns.Contains(strExcelColumn))
                        {
                            strValues += ",NULL";
                        }
                        else
                        {
                            if (dr[strExcelColumn] == null || dr[strExcelColumn] == DBNull.Value)
                            {
                                strValues += ",NULL";
                            }
                            else
                            {
                                // Date keys are parsed with date_format and written as yyyy-MM-dd
                                // HH:mm:ss in every database mode. An unreadable Invoice_Date sets
                                // strError and breaks out of the column loop, so the row is logged
                                // and not inserted; any other unreadable date becomes NULL.
                                if (key == "Invoice_Date" || key == "Shipment_Date" || key == "Order_Date" || key == "Credit_Note_Date" || key == "Irn_Date")
                                {
                                    DateTime dt = AmazonIntegration.ToDateTime(dr[strExcelColumn], date_format);
                                    if (dt == ABConvert.DBMinimumDate)
                                    {
                                        //Invoice Date must be there
                                        if (key == "Invoice_Date")
                                        {
                                            strError = "Invoice Date Null";
                                            break;
                                        }
                                        strValues += ",NULL";
                                    }
                                    else
                                    {
                                        strValues += ",'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                                    }
                                }
                                else if (key == "Item_Description")
                                {
                                    // Descriptions lose their double quotes and are cut to 200
                                    // characters before quoting.
                                    strValues += ",'" + EscapeSql(ABConvert.LeftString(ABConvert.ToString(dr[strExcelColumn]).Replace("\"", ""), 200)) + "'";
                                }
                                else if (key == "Item_Serial_No")
                                {
                                    // Serial numbers drop the text IMEI and every = sign and are
                                    // trimmed, so IMEI=123 becomes 123; the result is cut to 200
                                    // characters.
                                    strValues += ",'" + EscapeSql(ABConvert.LeftString(ABConvert.ToString(dr[strExcelColumn]).Replace("IMEI","").Replace("=", "").Trim(), 200)) + "'";
                                }
                                else if (key == "Ship_From_State" || key == "Ship_To_State" || key == "Bill_From_State" || key == "Bill_To_State")
                                {
                                    // State names pass through GetABStateName, so
                                    // AmazonGenerateInvoice can match them to the state master by
                                    // name.
                                    strValues += ",'" + EscapeSql(GetABStateName(ABConvert.ToString(dr[strExcelColumn])).Replace("\"", "")) + "'";
                                }
                                else
                                {
                                    // Every other value is stored as quoted text with its double
                                    // quotes removed.
                                    strValues += ",'" + EscapeSql(ABConvert.ToString(dr[strExcelColumn]).Replace("\"", "")) + "'";
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string str = ex.Message;

                        // A failure on one field stores NULL for that field and logs the field
                        // name; the row is still inserted.
                        strValues += ",NULL";
                        ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Amazon Sales File upload exception In Field: " + key + ", (" + ex.Message +")", "");
                        
                    }

                    
                }

                // An insert failure is only logged, and the method still ends with OK and the text
                // Success.
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Amazon Sales File upload exception : " + strError, "");
                }
                else
                {
                    ABServiceRetObject res = FABDataService.ExecuteMisc(apiData, sql.Replace("EXCEL_VALUES", strValues), DatabaseType.Online, null);

                    if (res.ReturnCode != APIReturnCode.OK)
                    {
                        ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Amazon Sales File upload exception : " + res.Message, "");
                    }
                }
            }


            return new ABServiceRetObject(APIReturnCode.OK, "Success");
        }

        /// <summary>
        /// Adds the Transaction_Type and Quantity columns the Ajio map expects. A row with any
        /// Return Date becomes a Refund, every other row a Shipment, and every row counts as
        /// quantity 1.
        /// </summary>
        private static void UpdateDatasetForAjio(APIExtendedData apiData, DataTable dtExcel)
        {
            dtExcel.Columns.Add("Transaction_Type");
            dtExcel.Columns.Add("Quantity");

            foreach (DataRow dr in dtExcel.Rows)
            {
                if(!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["Return Date"])))
                {
                    dr["Transaction_Type"] = "Refund";
                }
                else
                {
                    dr["Transaction_Type"] = "Shipment";
                }

                dr["Quantity"] = 1;
            }
        }

        /// <summary>
        /// Gives the positional columns of the FirstCry sheet (F2, F3 and so on) the names
        /// GetFirstCryReportColumn refers to, and removes the positional columns that are not used
        /// and the Tax Invoice column. If any of these columns is absent, renaming or removing it
        /// throws, so the sheet layout must match exactly.
        /// </summary>
        private static void UpdateDatasetForFirstCry(APIExtendedData apiData, DataTable dtExcel)
        {
            dtExcel.Columns["F2"].ColumnName = "Seller_Gstin";
            
            dtExcel.Columns["F3"].ColumnName = "OrderID";
            dtExcel.Columns["F5"].ColumnName = "OrderDate";

            dtExcel.Columns["F7"].ColumnName = "ShippingDate";
            dtExcel.Columns["F8"].ColumnName = "ProductID";
            dtExcel.Columns["F10"].ColumnName = "ProductName";
            dtExcel.Columns["F15"].ColumnName = "VendorStyleCode";

            dtExcel.Columns["F18"].ColumnName = "HSNCode";
            dtExcel.Columns["F20"].ColumnName = "Qty";
            dtExcel.Columns["F22"].ColumnName = "MRP";
            dtExcel.Columns["F27"].ColumnName = "Discount";
            dtExcel.Columns["F32"].ColumnName = "VendorSP";

            dtExcel.Columns["F34"].ColumnName = "BaseCost";
            dtExcel.Columns["F36"].ColumnName = "GrossAmount";
            dtExcel.Columns["F37"].ColumnName = "CGST_Per";
            dtExcel.Columns["F38"].ColumnName = "CGST_Amount";
            dtExcel.Columns["F39"].ColumnName = "SGST_Per";

            dtExcel.Columns["F40"].ColumnName = "SGST_Amount";
            dtExcel.Columns["F41"].ColumnName = "Total";

            dtExcel.Columns.Remove("Tax Invoice");
            dtExcel.Columns.Remove("F4");
            dtExcel.Columns.Remove("F6");
            dtExcel.Columns.Remove("F9");
            dtExcel.Columns.Remove("F11");

            dtExcel.Columns.Remove("F12");
            dtExcel.Columns.Remove("F13");
            dtExcel.Columns.Remove("F14");
            dtExcel.Columns.Remove("F16");
            dtExcel.Columns.Remove("F17");

            dtExcel.Columns.Remove("F19");
            dtExcel.Columns.Remove("F21");
            dtExcel.Columns.Remove("F23");
            dtExcel.Columns.Remove("F24");
            dtExcel.Columns.Remove("F25");

            dtExcel.Columns.Remove("F26");
            dtExcel.Columns.Remove("F28");
            dtExcel.Columns.Remove("F29");
            dtExcel.Columns.Remove("F30");
            dtExcel.Columns.Remove("F31");

            dtExcel.Columns.Remove("F33");
            dtExcel.Columns.Remove("F35");

            dtExcel = ABConvert.ToDataTable(dtExcel.Select("OrderID <> '' And OrderID <> 'Order Ids'"));
        }

        /// <summary>
        /// Converts Flipkart event types Sale and Return to Shipment and Refund, the values the
        /// invoice and statistics queries filter on. It also rewrites Buyer Invoice Amount (the
        /// name ends in a space, as in the map) as final amount − shipping + total discount.
        /// Example: final 1050, shipping 50 and discount 100 give 1100.
        /// </summary>
        private static void UpdateDatasetForFlipkart(APIExtendedData apiData, DataTable dtExcel)
        {
            foreach (DataRow dr in dtExcel.Rows)
            {
                if(ABConvert.ToString(dr["Event Type"]) == "Sale")
                {
                    dr["Event Type"] = "Shipment";
                }
                else if (ABConvert.ToString(dr["Event Type"]) == "Return")
                {
                    dr["Event Type"] = "Refund";
                }

                //Buyer Invoice Amount  = Final Invoice Amount (Price after discount+Shipping Charges) - Shipping Charges + Total Discount 
                dr["Buyer Invoice Amount "] = ABConvert.ToDouble(dr["Final Invoice Amount (Price after discount+Shipping Charges)"]) 
                    - ABConvert.ToDouble(dr["Shipping Charges"]) + ABConvert.ToDouble(dr["Total Discount"]);
            }
        }

        private static void UpdateDatasetForMeesho(APIExtendedData apiData, DataTable dtExcel)
        {
            //Add new Column
            dtExcel.Columns.Add("cgst_rate", typeof(double));
            // When the seller state equals the customer's state, the GST is split evenly. For
            // example, 18% and 180 become 9% and 90 for each of CGST and SGST, and gst_rate and
            // gst_amount, which feed the IGST columns, are zeroed. Rows between different states
            // keep the whole GST as IGST.
            dtExcel.Columns.Add("cgst_amount", typeof(double));
            dtExcel.Columns.Add("sgst_rate", typeof(double));
            dtExcel.Columns.Add("sgst_amount", typeof(double));
            dtExcel.Columns.Add("sku");

            string strException = "";

            // dicSKU caches the item id found for each HSN code, so each code is queried once. A
            // code with no match is not cached: it is queried again for every row that carries it,
            // and sku stays empty.
            Dictionary<string, string> dicSKU = new Dictionary<string, string>();

            foreach (DataRow dr in dtExcel.Rows)
            {

                if (ABConvert.ToString(dr["state"]) == ABConvert.ToString(dr["end_customer_state"]))
                {
                    dr["cgst_rate"] = ABConvert.ToDouble(dr["gst_rate"]) / 2;
                    dr["cgst_amount"] = ABConvert.ToDouble(dr["gst_amount"]) / 2;
                    dr["sgst_rate"] = ABConvert.ToDouble(dr["gst_rate"]) / 2;
                    dr["sgst_amount"] = ABConvert.ToDouble(dr["gst_amount"]) / 2;


                    dr["gst_rate"] = 0;
                    dr["gst_amount"] = 0;
                }

                string strHSN = ABConvert.ToString(dr["hsn_code"]);
                
                if(dicSKU.ContainsKey(strHSN))
                {
                    dr["sku"] = dicSKU[strHSN];
                }
                else
                {
                    // The item is the first one whose GST classification name equals the HSN code.
                    // Which item comes first when several share the code is left to the database.
                    DataSet dsSKU = FABDataService.GetMisc(apiData, "select i.id as item_id  from mst_item i " +
                                " left outer join mst_gst_classification on mst_gst_classification.id = i.gst_classification_id  " +
                                " where i.enterprise_id = '" + apiData.enterprise_id + "' and i.company_id = '" + apiData.company_id + "' and mst_gst_classification.name = '" + EscapeSql(strHSN) + "'", DatabaseType.Online, out strException, true);

                    if (!AbValidateData.IsNotValidDataSet(dsSKU))
                    {
                        dicSKU.Add(strHSN, ABConvert.ToString(dsSKU.Tables[0].Rows[0]["item_id"]));
                        dr["sku"] = ABConvert.ToString(dsSKU.Tables[0].Rows[0]["item_id"]);
                    }
                }
            }
        }

        /// <summary>
        /// Maps amazon_report_data columns to Meesho export columns. order_num feeds both
        /// Invoice_Number and Order_Id, order_date feeds both Invoice_Date and Order_Date, and
        /// Transaction_Type takes order_status as it is. The cgst, sgst and sku sources are the
        /// columns UpdateDatasetForMeesho adds, and entries with an empty source store NULL.
        /// </summary>
        private static Dictionary<string, string> GetMeeshoReportColumn()
        {
            return new Dictionary<string, string>()
            {
                 { "Invoice_Date", "order_date" }
                ,{ "Invoice_Number", "order_num" }
                ,{ "Quantity", "quantity"}
                ,{ "Seller_Gstin", "gstin" }
                ,{ "hsn", "hsn_code" }

                ,{ "Transaction_Type", "order_status" }
                ,{ "Order_Id", "order_num" }
                ,{ "Order_Date", "order_date" }
                ,{ "Igst_Rate", "gst_rate" }
                ,{ "Igst_Tax", "gst_amount" }

                ,{ "Cgst_Rate", "cgst_rate" }
                ,{ "Cgst_Tax", "cgst_amount" }
                ,{ "Sgst_Rate", "sgst_rate" }
                ,{ "Sgst_Tax", "sgst_amount" }
                ,{ "Bill_From_State", "state" }


                ,{ "Bill_From_Postal_Code", "pin" }
                ,{ "Ship_To_State", "end_customer_state" }
                ,{ "Ship_To_Postal_Code", "end_customer_pin"}
                ,{ "Invoice_Amount", "meesho_price" }
                ,{ "Shipping_Amount", "shipping_charges_total" }
                
                
                , { "Tcs_Igst_Amount", "tcs_taxable_amount" }
                , { "Principal_Amount", "taxable_shipping"}
                , { "sku", "sku"}



                ,{ "Item_Description", "" }
                ,{ "Item_Promo_Discount_Basis", "" }
                ,{ "Compensatory_Cess_Rate", "" }
                ,{ "Compensatory_Cess_Tax", "" }
                ,{ "Utgst_Rate", "" }


                ,{ "Utgst_Tax", "" }
                ,{ "Principal_Amount_Basis", "" }
                ,{ "Shipment_Id", "" }
                ,{ "Shipment_Date", "" }
                ,{ "Shipment_Item_Id", "" }


                ,{ "Asin", "" }
                ,{ "Item_Serial_No", "" }
                ,{ "Product_Tax_Code", "" }
                ,{ "Bill_From_City", "" }
                ,{ "Bill_From_Country", "" }


                ,{ "Ship_From_City", "" }
                ,{ "Ship_From_State", "" }
                ,{ "Ship_From_Country", "" }
                ,{ "Ship_From_Postal_Code", "" }
                ,{ "Ship_To_City", "" }


                ,{ "Ship_To_Country", "" }
                ,{ "Tax_Exclusive_Gross", "" }
                ,{ "Total_Tax_Amount", "" }
                ,{ "Shipping_Amount_Basis", "" }
                ,{ "Shipping_Cgst_Tax", "" }


                ,{ "Shipping_Sgst_Tax", "" }
                ,{ "Shipping_Utgst_Tax", "" }
                ,{ "Shipping_Igst_Tax", "" }
                ,{ "Shipping_Cess_Tax_Amount", "" }
                ,{ "Gift_Wrap_Amount", "" }


                ,{ "Gift_Wrap_Amount_Basis", "" }
                ,{ "Gift_Wrap_Cgst_Tax", "" }
                ,{ "Gift_Wrap_Sgst_Tax", "" }
                ,{ "Gift_Wrap_Utgst_Tax", "" }
                ,{ "Gift_Wrap_Igst_Tax", "" }


                ,{ "Gift_Wrap_Compensatory_Cess_Tax", "" }
                ,{ "Item_Promo_Discount", "" }
                ,{ "Item_Promo_Tax", "" }
                ,{ "Shipping_Promo_Discount", "" }
                ,{ "Shipping_Promo_Discount_Basis", "" }


                ,{ "Shipping_Promo_Tax", "" }
                ,{ "Gift_Wrap_Promo_Discount", "" }
                ,{ "Gift_Wrap_Promo_Discount_Basis", "" }
                ,{ "Gift_Wrap_Promo_Tax", "" }
                ,{ "Tcs_Cgst_Rate", "" }
                 

                ,{ "Tcs_Cgst_Amount", "" }
                ,{ "Tcs_Sgst_Rate", "" }
                ,{ "Tcs_Sgst_Amount", "" }
                ,{ "Tcs_Utgst_Rate", "" }
                ,{ "Tcs_Utgst_Amount", "" }


                ,{ "Tcs_Igst_Rate", "" }
                ,{ "Warehouse_Id", "" }
                ,{ "Fulfillment_Channel", "" }
                ,{ "Payment_Method_Code", "" }
                ,{ "Credit_Note_No", "" }


                ,{ "Credit_Note_Date", "" }
                ,{ "Irn_Number","" }
                ,{ "Irn_Filing_Status","" }
                ,{ "Irn_Date","" }
                ,{ "Irn_Error_Code","" }

                

             };
        }

        /// <summary>
        /// The source names are those UpdateDatasetForFirstCry gives the positional columns:
        /// ShippingDate becomes Invoice_Date, and ProductName feeds both sku and Item_Description.
        /// Sources such as Buyer Invoice ID, Event Type and Seller GSTIN are not among those names,
        /// so those columns store NULL unless the sheet has them.
        /// </summary>
        private static Dictionary<string, string> GetFirstCryReportColumn()
        {
            return new Dictionary<string, string>()
            {
                { "Invoice_Date", "ShippingDate"}
                ,{ "Order_Id", "OrderID" }
                ,{ "Order_Date", "OrderDate"}
                ,{ "Asin", "ProductID"} 
                ,{ "Item_Description", "ProductName"}

                ,{ "hsn", "HSNCode"}
                ,{ "Quantity", "Qty"}
                ,{ "Item_Promo_Discount_Basis", "Discount"}
                ,{ "Cgst_Rate", "CGST_Per"}
                ,{ "Cgst_Tax", "CGST_Amount"}

                ,{ "Sgst_Rate", "SGST_Per"}
                ,{ "Sgst_Tax", "SGST_Amount"}
                ,{ "sku", "ProductName"}
                ,{ "Invoice_Amount", "BaseCost"}
                ,{ "Invoice_Number", "Buyer Invoice ID" }

                ,{ "Transaction_Type", "Event Type" }
                ,{ "Seller_Gstin", "Seller GSTIN"}
                ,{ "Igst_Rate", "IGST Rate"}
                ,{ "Igst_Tax", "IGST Amount"}
                ,{ "Shipping_Amount", "Shipping Charges"}

                ,{ "Compensatory_Cess_Rate", "CST Rate"}
                ,{ "Compensatory_Cess_Tax", "CST Amount"}
                ,{ "Utgst_Rate", "TDS Rate"}
                ,{ "Utgst_Tax", "TDS Amount"}
                ,{ "Principal_Amount", "Taxable Value (Final Invoice Amount -Taxes)" }

                ,{ "Principal_Amount_Basis", "Price before discount"}
                ,{ "Shipment_Id", "" }
                ,{ "Shipment_Date", "" }
                ,{ "Shipment_Item_Id", "" }
                ,{ "Item_Serial_No", "" }
                ,{ "Product_Tax_Code", "" }
                ,{ "Bill_From_City", "" }
                ,{ "Bill_From_State", "" }
                ,{ "Bill_From_Country", "" }
                ,{ "Bill_From_Postal_Code", "" }
                ,{ "Ship_From_City", "" }
                ,{ "Ship_From_State", "" }
                ,{ "Ship_From_Country", "" }
                ,{ "Ship_From_Postal_Code", "" }
                ,{ "Ship_To_City", "" }
                ,{ "Ship_To_State", "Customer's Delivery State" }
                ,{ "Ship_To_Country", "" }
                ,{ "Ship_To_Postal_Code", "Customer's Delivery Pincode" }
                ,{ "Tax_Exclusive_Gross", "" }
                ,{ "Total_Tax_Amount", "" }
                ,{ "Shipping_Amount_Basis", "" }
                ,{ "Shipping_Cgst_Tax", "" }
                ,{ "Shipping_Sgst_Tax", "" }
                ,{ "Shipping_Utgst_Tax", "" }
                ,{ "Shipping_Igst_Tax", "" }
                ,{ "Shipping_Cess_Tax_Amount", "" }
                ,{ "Gift_Wrap_Amount", "" }
                ,{ "Gift_Wrap_Amount_Basis", "" }
                ,{ "Gift_Wrap_Cgst_Tax", "" }
                ,{ "Gift_Wrap_Sgst_Tax", "" }
                ,{ "Gift_Wrap_Utgst_Tax", "" }
                ,{ "Gift_Wrap_Igst_Tax", "" }
                ,{ "Gift_Wrap_Compensatory_Cess_Tax", "" }
                ,{ "Item_Promo_Discount", "" }
                ,{ "Item_Promo_Tax", "" }
                ,{ "Shipping_Promo_Discount", "" }
                ,{ "Shipping_Promo_Discount_Basis", "" }
                ,{ "Shipping_Promo_Tax", "" }
                ,{ "Gift_Wrap_Promo_Discount", "" }
                ,{ "Gift_Wrap_Promo_Discount_Basis", "" }
                ,{ "Gift_Wrap_Promo_Tax", "" }
                ,{ "Tcs_Cgst_Rate", "" }
                ,{ "Tcs_Cgst_Amount", "" }
                ,{ "Tcs_Sgst_Rate", "" }
                ,{ "Tcs_Sgst_Amount", "" }
                ,{ "Tcs_Utgst_Rate", "" }
                ,{ "Tcs_Utgst_Amount", "" }
                ,{ "Tcs_Igst_Rate", "" }
                ,{ "Tcs_Igst_Amount", "" }
                ,{ "Warehouse_Id", "" }
                ,{ "Fulfillment_Channel", "" }
                ,{ "Payment_Method_Code", "" }
                , { "Credit_Note_No", "" }
                , { "Credit_Note_Date", "" }
                ,{ "Irn_Number","" }
                ,{ "Irn_Filing_Status","" }
                ,{ "Irn_Date","" }
                ,{ "Irn_Error_Code","" }

             };
        }

        /// <summary>
        /// Invoice_Date comes from Invoice Created, and Order_Date from the column literally named
        /// Order Date as dd/mm/yyyy hh:MM:ss. Transaction_Type and Quantity are the columns
        /// UpdateDatasetForAjio adds. Tcs_Igst_Amount is the only TCS field filled and Irn_Number
        /// the only IRN field, and Seller_Gstin is filled from the Customer GSTIN column.
        /// </summary>
        private static Dictionary<string, string> GetAjioReportColumn()
        {
            return new Dictionary<string, string>()
            {
                { "hsn", "HSN Code"}
                ,{ "Invoice_Date", "Invoice Created" }
                ,{ "Ship_To_City", "Shipping Address City"}
                ,{ "Ship_To_State", "Shipping Address State"}
                ,{ "Ship_To_Country", "Shipping Address Country"}
                ,{ "Ship_To_Postal_Code", "Shipping Address Pincode"}
                ,{ "Invoice_Number", "Invoice Code"}
                ,{ "sku", "SKU Name"}
                ,{ "Asin", "Sale Order Item Code" }
                ,{ "Item_Description", "SKU Name"}


                ,{ "Item_Promo_Discount_Basis", "Discount" }
                ,{ "Cgst_Rate", "CGST Rate"}
                ,{ "Sgst_Rate", "SGST Rate"}
                ,{ "Igst_Rate", "IGST Rate"}
                ,{ "Cgst_Tax","CGST" }

                ,{ "Sgst_Tax","SGST" }
                ,{ "Igst_Tax", "IGST"}
                ,{ "Shipping_Amount", "Shipping Charges"}
                ,{ "Compensatory_Cess_Rate", "CESS Rate"}
                ,{ "Compensatory_Cess_Tax", "CESS"}

                ,{ "Utgst_Rate", "UTGST Rate"}
                ,{ "Utgst_Tax", "UTGST"}
                ,{ "Gift_Wrap_Amount", "Gift Wrap Charges" }
                ,{ "Order_Date", "Order Date as dd/mm/yyyy hh:MM:ss" }
                ,{ "Seller_Gstin", "Customer GSTIN"}

                ,{ "Invoice_Amount", "Selling Price"}
                ,{ "Shipment_Id", "Shipping Package Code"}
                ,{ "Shipment_Date", "Shipping Package Creation Date"}
                ,{ "Shipment_Item_Id", "Tracking Number" }
                
                ,{ "Transaction_Type", "Transaction_Type" }
                ,{ "Order_Id", "Sale Order Code" }
                ,{ "Quantity", "Quantity" }
                ,{ "Principal_Amount", "" }
                ,{ "Principal_Amount_Basis", "" }

                ,{ "Item_Serial_No", "" }
                ,{ "Product_Tax_Code", "" }
                ,{ "Bill_From_City", "" }
                ,{ "Bill_From_State", "" }
                ,{ "Bill_From_Country", "" }

                ,{ "Bill_From_Postal_Code", "" }
                ,{ "Ship_From_City", "" }
                ,{ "Ship_From_State", "" }
                ,{ "Ship_From_Country", "" }
                ,{ "Ship_From_Postal_Code", "" }

                ,{ "Tax_Exclusive_Gross", "" }
                ,{ "Total_Tax_Amount", "" }
                ,{ "Shipping_Amount_Basis", "" }
                ,{ "Shipping_Cgst_Tax", "" }
                ,{ "Shipping_Sgst_Tax", "" }

                ,{ "Shipping_Utgst_Tax", "" }
                ,{ "Shipping_Igst_Tax", "" }
                ,{ "Shipping_Cess_Tax_Amount", "" }
                ,{ "Gift_Wrap_Amount_Basis", "" }
                ,{ "Gift_Wrap_Cgst_Tax", "" }

                ,{ "Gift_Wrap_Sgst_Tax", "" }
                ,{ "Gift_Wrap_Utgst_Tax", "" }
                ,{ "Gift_Wrap_Igst_Tax", "" }
                ,{ "Gift_Wrap_Compensatory_Cess_Tax", "" }
                ,{ "Item_Promo_Discount", "" }


                ,{ "Item_Promo_Tax", "" }
                ,{ "Shipping_Promo_Discount", "" }
                ,{ "Shipping_Promo_Discount_Basis", "" }
                ,{ "Shipping_Promo_Tax", "" }
                ,{ "Gift_Wrap_Promo_Discount", "" }

                ,{ "Gift_Wrap_Promo_Discount_Basis", "" }
                ,{ "Gift_Wrap_Promo_Tax", "" }
                ,{ "Tcs_Cgst_Rate", "" }
                ,{ "Tcs_Cgst_Amount", "" }
                ,{ "Tcs_Sgst_Rate", "" }

                ,{ "Tcs_Sgst_Amount", "" }
                ,{ "Tcs_Utgst_Rate", "" }
                ,{ "Tcs_Utgst_Amount", "" }
                ,{ "Tcs_Igst_Rate", "" }
                ,{ "Tcs_Igst_Amount", "TCS Amount" }

                ,{ "Warehouse_Id", "" }
                ,{ "Fulfillment_Channel", "" }
                ,{ "Payment_Method_Code", "" }
                ,{ "Credit_Note_No", "" }
                , { "Credit_Note_Date", "" }

                ,{ "Irn_Number","IRN" }
                ,{ "Irn_Filing_Status","" }
                ,{ "Irn_Date","" }
                ,{ "Irn_Error_Code","" }

             };
        }

        /// <summary>
        /// Buyer Invoice Amount, with its trailing space, is the column UpdateDatasetForFlipkart
        /// recomputes, and Event Type carries the Shipment or Refund value it wrote. The CST and
        /// TDS columns are stored in the Compensatory_Cess and Utgst fields.
        /// </summary>
        private static Dictionary<string, string> GetFlipkarReportColumn()
        {
            return new Dictionary<string, string>()
            {
                { "Invoice_Number", "Buyer Invoice ID"}

             ,{ "Invoice_Date", "Buyer Invoice Date"}
             ,{ "Transaction_Type", "Event Type"}
             ,{ "Order_Id", "Order ID" }
             ,{ "Order_Date","Order Date"}

             ,{ "Seller_Gstin", "Seller GSTIN"}
             ,{ "hsn", "HSN Code"}
             ,{ "Asin", "FSN"}
             ,{ "Item_Description", "Product Title/Description"}
             ,{ "sku", "SKU"}

             ,{ "Quantity", "Item Quantity"}
             ,{ "Invoice_Amount", "Buyer Invoice Amount " }
             ,{ "Cgst_Rate", "CGST Rate"}
             ,{ "Sgst_Rate", "SGST Rate (or UTGST as applicable)" }
             ,{ "Igst_Rate", "IGST Rate"}

             ,{ "Cgst_Tax", "CGST Amount" }
             ,{ "Sgst_Tax", "SGST Amount (Or UTGST as applicable)" }
             ,{ "Igst_Tax", "IGST Amount" }
             ,{ "Item_Promo_Discount_Basis", "Total Discount"}
             ,{ "Shipping_Amount", "Shipping Charges"}

             ,{ "Compensatory_Cess_Rate", "CST Rate"}
             ,{ "Compensatory_Cess_Tax", "CST Amount" }
             ,{ "Utgst_Rate", "TDS Rate" }
             ,{ "Utgst_Tax", "TDS Amount" }
             ,{ "Principal_Amount", "Taxable Value (Final Invoice Amount -Taxes)" }

             ,{ "Principal_Amount_Basis", "Price before discount" }
             ,{ "Shipment_Id", "" }
             ,{ "Shipment_Date", "" }
             ,{ "Shipment_Item_Id", "" }
             ,{ "Item_Serial_No", "" }

             ,{ "Product_Tax_Code", "" }
             ,{ "Bill_From_City", "" }
             ,{ "Bill_From_State", "" }
             ,{ "Bill_From_Country", "" }
             ,{ "Bill_From_Postal_Code", "" }

             ,{ "Ship_From_City", "" }
             ,{ "Ship_From_State", "" }
             ,{ "Ship_From_Country", "" }
             ,{ "Ship_From_Postal_Code", "" }
             ,{ "Ship_To_City", "" }

             ,{ "Ship_To_State", "Customer's Delivery State" }
             ,{ "Ship_To_Country", "" }
             ,{ "Ship_To_Postal_Code", "Customer's Delivery Pincode" }
             ,{ "Tax_Exclusive_Gross", "" }
             ,{ "Total_Tax_Amount", "" }

             ,{ "Shipping_Amount_Basis", "" }
             ,{ "Shipping_Cgst_Tax", "" }
             ,{ "Shipping_Sgst_Tax", "" }
             ,{ "Shipping_Utgst_Tax", "" }
             ,{ "Shipping_Igst_Tax", "" }

             ,{ "Shipping_Cess_Tax_Amount", "" }
             ,{ "Gift_Wrap_Amount", "" }
             ,{ "Gift_Wrap_Amount_Basis", "" }
             ,{ "Gift_Wrap_Cgst_Tax", "" }
             ,{ "Gift_Wrap_Sgst_Tax", "" }

             ,{ "Gift_Wrap_Utgst_Tax", "" }
             ,{ "Gift_Wrap_Igst_Tax", "" }
             ,{ "Gift_Wrap_Compensatory_Cess_Tax", "" }
             ,{ "Item_Promo_Discount", "" }
             ,{ "Item_Promo_Tax", "" }

             ,{ "Shipping_Promo_Discount", "" }
             ,{ "Shipping_Promo_Discount_Basis", "" }
             ,{ "Shipping_Promo_Tax", "" }
             ,{ "Gift_Wrap_Promo_Discount", ""  }
             ,{ "Gift_Wrap_Promo_Discount_Basis", "" }

             ,{ "Gift_Wrap_Promo_Tax", "" }
             ,{ "Tcs_Cgst_Rate", "" }
             ,{ "Tcs_Cgst_Amount", "" }
             ,{ "Tcs_Sgst_Rate", "" }
             ,{ "Tcs_Sgst_Amount", "" }

             ,{ "Tcs_Utgst_Rate", "" }
             ,{ "Tcs_Utgst_Amount", "" }
             ,{ "Tcs_Igst_Rate", "" }
             ,{ "Tcs_Igst_Amount", "" }
             ,{ "Warehouse_Id", "" }

             ,{ "Fulfillment_Channel", "" }
             ,{ "Payment_Method_Code", "" }
             ,{ "Credit_Note_No", ""   }
             ,{ "Credit_Note_Date", "" }
             ,{ "Irn_Number","" }

             ,{ "Irn_Filing_Status","" }
             ,{ "Irn_Date","" }
             ,{ "Irn_Error_Code","" }
             
             };
        }

        /// <summary>
        /// Builds dashboard figures for one vendor over the current financial year, 1 April to 31
        /// March, so the fields named MTD receive financial-year figures. These are report totals
        /// and distinct invoice counts, and, when the vendor has marketplace parties, booked
        /// vouchers, the parties' ledger balance and settlement collections. Any query error
        /// returns ServerError with its text; an empty result leaves those figures unset.
        /// </summary>
        internal static ABServiceRetObject AmazonGetStastics(AbECommerceVendorType vendor_type)
        {
            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
            if (apiData == null)
            {
                return response;
            }

            DateTime fromDate = ABConvert.DBMinimumDate;
            DateTime toDate = ABConvert.DBMinimumDate;

            // January to March belong to the year that began the previous April. In February of
            // year Y the window is 1 April Y−1 to 31 March Y at 23:59:59; from April on it runs to
            // 31 March of Y+1.
            if (DateTime.Now.Month <= 3)
            {
                fromDate = new DateTime(DateTime.Now.Year - 1, 4, 1, 0, 0, 0);
                toDate = new DateTime(DateTime.Now.Year, 3, 31, 23, 59, 59);
            }
            else
            {
                fromDate = new DateTime(DateTime.Now.Year, 4, 1, 0, 0, 0);
                toDate = new DateTime(DateTime.Now.Year + 1, 3, 31, 23, 59, 59);
            }

            AmazonIntegration.AmazonStatstics obj = new AmazonIntegration.AmazonStatstics();

            // Date literals are #MM/dd/yyyy HH:mm:ss# in MDB mode and quoted ToDateTimeString
            // values otherwise, and both forms are reused in every query below.
            string strFromDate = offlineparameters.isMDBDataModeforService() ? "#" + fromDate.ToString("MM/dd/yyyy HH:mm:ss") + "#" : "'" + ABConvert.ToDateTimeString(fromDate) + "'";
            string strToDate = offlineparameters.isMDBDataModeforService() ? "#" + toDate.ToString("MM/dd/yyyy HH:mm:ss") + "#" : "'" + ABConvert.ToDateTimeString(toDate) + "'";
            string strException = "";

            // For Amazon_SD, amounts are summed from Principal_Amount instead of Invoice_Amount.
            string invoice_amount = "Invoice_Amount";
            if (vendor_type == AbECommerceVendorType.Amazon_SD)
            {
                invoice_amount = "Principal_Amount";
            }

            // The sales sum and count cover Shipment and MFNShipment rows dated in the window.
            // Refunds count when either their invoice date or their credit note date is in it.
            // Counts are of distinct invoice numbers; the MDB form counts them through a nested
            // select, since that dialect has no count(distinct).
            DataSet ds = FABDataService.GetMisc(apiData,
                new Query("select  " +
                " sum(case when d.Transaction_Type in ('Shipment', 'MFNShipment') then " + invoice_amount + " else 0 end) as TotalInv,  " +
                " (select count(distinct Invoice_Number) from amazon_report_data where enterprise_id = d.enterprise_id and company_id = d.company_id " +
                " and Invoice_Date >= " + strFromDate + " and Invoice_Date <= " + strToDate + " and Transaction_Type in ('Shipment', 'MFNShipment')) as TotalInv_Count,  " +
                " sum(case when d.Transaction_Type = 'Refund' then " + invoice_amount + " else 0 end) as TotalRefund,  " +
                " (select count(distinct Invoice_Number) from amazon_report_data where enterprise_id = d.enterprise_id and company_id = d.company_id " +
                " and ((Invoice_Date >= " + strFromDate + " and Invoice_Date <= " + strToDate + ") or (credit_note_date >= " + strFromDate + " and credit_note_date <= " + strToDate + ")) and Transaction_Type in ('Refund')) as TotalRefund_Count " +
                " from amazon_report_data d  " +
                " where d.enterprise_id = '" + apiData.enterprise_id + "' " +
                " and d.company_id = '" + apiData.company_id + "' " +
                " and ifnull(d.vendor_type, 0) = " + vendor_type.GetHashCode() +
                " and ((d.Invoice_Date >= " + strFromDate + " and d.Invoice_Date <= " + strToDate + ") or (d.credit_note_date >= " + strFromDate + " and d.credit_note_date <= " + strToDate + "))  " +
                " and d.Transaction_Type in ('Shipment', 'MFNShipment', 'Refund') ",
                " select  " +
                " sum(iif(d.Transaction_Type in ('Shipment', 'MFNShipment'), " + invoice_amount + ", 0)) as TotalInv,  " +
                " (select count(*) from (select distinct (Invoice_Number & '') from amazon_report_data where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                " and Invoice_Date >= " + strFromDate + " and Invoice_Date <= " + strToDate + " and Transaction_Type in ('Shipment', 'MFNShipment')) as b) as TotalInv_Count,  " +
                " sum(iif(d.Transaction_Type = 'Refund', " + invoice_amount + ", 0)) as TotalRefund,  " +
                " (Select count(*) from  " +
                " (select distinct (Invoice_Number & '') from amazon_report_data where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                " and ((Invoice_Date >= " + strFromDate + " and Invoice_Date <= " + strToDate + ") or (credit_note_date >= " + strFromDate + " and credit_note_date <= " + strToDate + ")) and Transaction_Type in ('Refund')) as a) as TotalRefund_Count " +
                " from amazon_report_data d  " +
                " where d.enterprise_id = '" + apiData.enterprise_id + "' " +
                " and d.company_id = '" + apiData.company_id + "' " +
                " and val(d.vendor_type & '') = " + vendor_type.GetHashCode() +
                " and ((d.Invoice_Date >= " + strFromDate + " and d.Invoice_Date <= " + strToDate + ") or (d.credit_note_date >= " + strFromDate + " and d.credit_note_date <= " + strToDate + "))  " +
                " and d.Transaction_Type in ('Shipment', 'MFNShipment', 'Refund') "), DatabaseType.Online, out strException);

            if (!string.IsNullOrWhiteSpace(strException))
            {
                return new ABServiceRetObject(APIReturnCode.ServerError, strException);
            }

            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                DataRow dr = ds.Tables[0].Rows[0];

                obj.TotalInvMTD_Amount = ABConvert.ToDouble(dr["TotalInv"]);
                obj.TotalInvMTD_Count = ABConvert.ToInt32(dr["TotalInv_Count"]);

                obj.TotalReturnMTD_Amount = ABConvert.ToDouble(dr["TotalRefund"]);
                obj.TotalReturnMTD_Count = ABConvert.ToInt32(dr["TotalRefund_Count"]);
            }


            // The party list is used in IN clauses after its trailing comma is trimmed. With no
            // parties, the booked, balance and collection figures are not computed.
            string strPartyConn = FABReportService.GetMarketPlaceParty(apiData, vendor_type);
            if (!string.IsNullOrWhiteSpace(strPartyConn))
            {
                strPartyConn = strPartyConn.TrimEnd(',');

                // Booked figures count and total the tr_invoice vouchers of those parties by
                // voucher date, separating sales invoices from customer credit notes.
                ds = FABDataService.GetMisc(apiData, new Query("select  " +
                    " sum(case when d.vtype = " + AbMenuMaster.Sales_Invoice.GetHashCode() + " then bill_amount else 0 end) as TotalInv,  " +
                    " sum(case when d.vtype = " + AbMenuMaster.Sales_Invoice.GetHashCode() + " then 1 else 0 end) as TotalInv_Count,  " +
                    " sum(case when d.vtype = " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + " then bill_amount else 0 end) as TotalRefund,  " +
                    " sum(case when d.vtype = " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + " then 1 else 0 end) as TotalRefund_Count  " +
                    " from tr_invoice d  " +
                    " where d.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and d.company_id = '" + apiData.company_id + "' " +
                    " and d.party_id in (" + strPartyConn + ") " +
                    " and d.vdate >= " + strFromDate + " and d.vdate <= " + strToDate + "  " +
                    " and d.vtype in (" + AbMenuMaster.Sales_Invoice.GetHashCode() + ", " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + ") ",
                    " select  " +
                    " sum(iif(d.vtype = " + AbMenuMaster.Sales_Invoice.GetHashCode() + ", bill_amount, 0)) as TotalInv,  " +
                    " sum(iif(d.vtype = " + AbMenuMaster.Sales_Invoice.GetHashCode() + ", 1, 0)) as TotalInv_Count,  " +
                    " sum(iif(d.vtype = " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + ", bill_amount, 0)) as TotalRefund,  " +
                    " sum(iif(d.vtype = " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + ", 1, 0)) as TotalRefund_Count  " +
                    " from tr_invoice d  " +
                    " where d.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and d.company_id = '" + apiData.company_id + "' " +
                    " and d.party_id in (" + strPartyConn + ") " +
                    " and d.vdate >= " + strFromDate + " and d.vdate <= " + strToDate + "  " +
                    " and d.vtype in (" + AbMenuMaster.Sales_Invoice.GetHashCode() + ", " + AbMenuMaster.Credit_Note_Customer.GetHashCode() + ") "), DatabaseType.Online, out strException);

                if (!string.IsNullOrWhiteSpace(strException))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, strException);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    obj.BookedInvMTD_Amount = ABConvert.ToDouble(dr["TotalInv"]);
                    obj.BookedInvMTD_Count = ABConvert.ToInt32(dr["TotalInv_Count"]);

                    obj.BookedReturnMTD_Amount = ABConvert.ToDouble(dr["TotalRefund"]);
                    obj.BookedReturnMTD_Count = ABConvert.ToInt32(dr["TotalRefund_Count"]);
                }

                // The balance sums every approved transaction up to the end of the window, not
                // only from its start. Amounts whose debit_credit is 0 are added and all others
                // subtracted.
                ds = FABDataService.GetMisc(apiData, new Query("select sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as balance " +
                    " from et_transaction_master tm " +
                    " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and tm.company_id = '" + apiData.company_id + "' " +
                    " and tm.party_id in (" + strPartyConn + ") and tm.party_id is not null " +
                    " and tm.vdate <= " + strToDate + " " +
                    " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode(),
                    " select sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)) as balance " +
                    " from et_transaction_master tm " +
                    " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and tm.company_id = '" + apiData.company_id + "' " +
                    " and tm.party_id in (" + strPartyConn + ") and tm.party_id is not null " +
                    " and tm.vdate <= " + strToDate + " " +
                    " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode()), DatabaseType.Online, out strException);

                if (!string.IsNullOrWhiteSpace(strException))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, strException);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    obj.PendingCollectionMTD = ABConvert.ToDouble(dr["balance"]);
                }

                // Collections, charges and TCS are summed from the detail rows of marketplace
                // payments dated in the window.
                ds = FABDataService.GetMisc(apiData,
                    new Query("select sum(det.settlement_amount) as collection, sum(det.total_charges) as charges, sum(det.tcs) as tot_tcs " +
                    " from tr_market_place_payment c " +
                    " left outer join tr_market_place_payment_detail det on det.vid = c.id " +
                    " where c.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and c.company_id = '" + apiData.company_id + "' " +
                    " and c.party_id in (" + strPartyConn + ") " +
                    " and c.vdate >= " + strFromDate + " and c.vdate <= " + strToDate + " ",

                    " select sum(det.settlement_amount) as collection, sum(det.total_charges) as charges, sum(det.tcs) as tot_tcs " +
                    " from tr_market_place_payment c " +
                    " left outer join tr_market_place_payment_detail det on det.vid = c.id " +
                    " where c.enterprise_id = '" + apiData.enterprise_id + "' " +
                    " and c.company_id = '" + apiData.company_id + "' " +
                    " and c.party_id in (" + strPartyConn + ") " +
                    " and c.vdate >= " + strFromDate + " and c.vdate <= " + strToDate + " "), DatabaseType.Online, out strException);

                if (!string.IsNullOrWhiteSpace(strException))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, strException);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    obj.CollectionMTD = ABConvert.ToDouble(dr["collection"]);
                    obj.ChargesMTD = ABConvert.ToDouble(dr["charges"]);
                    obj.TCSMTD = ABConvert.ToDouble(dr["tot_tcs"]);
                }
            }

            response.JsonDataTable = ABConvert.ClassToJson(obj);
            return AbGeneralFunction.ReturnOK(response);
        }

        /// <summary>
        /// Returns every report row of the vendor in the current financial year, the same window
        /// AmazonGetStastics uses. Sales_Invoice selects Shipment and MFNShipment rows, and any
        /// other VType selects Refund rows. No rows gives OK with no data.
        /// </summary>
        internal static ABServiceRetObject AmazonInvoiceDetail(AbMenuMaster VType, AbECommerceVendorType vendor_type)
        {
            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
            if (apiData == null)
            {
                return response;
            }

            string strException = "";

            DateTime fromDate = ABConvert.DBMinimumDate;
            DateTime toDate = ABConvert.DBMinimumDate;

            if (DateTime.Now.Month <= 3)
            {
                fromDate = new DateTime(DateTime.Now.Year - 1, 4, 1, 0, 0, 0);
                toDate = new DateTime(DateTime.Now.Year, 3, 31, 23, 59, 59);
            }
            else
            {
                fromDate = new DateTime(DateTime.Now.Year, 4, 1, 0, 0, 0);
                toDate = new DateTime(DateTime.Now.Year + 1, 3, 31, 23, 59, 59);
            }

            string strFromDate = offlineparameters.isMDBDataModeforService() ? "#" + fromDate.ToString("MM/dd/yyyy HH:mm:ss") + "#" : "'" + ABConvert.ToDateTimeString(fromDate) + "'";
            string strToDate = offlineparameters.isMDBDataModeforService() ? "#" + toDate.ToString("MM/dd/yyyy HH:mm:ss") + "#" : "'" + ABConvert.ToDateTimeString(toDate) + "'";

            string strqry = "";
            if (VType == AbMenuMaster.Sales_Invoice)
            {
                strqry += " and d.Transaction_Type in ('Shipment', 'MFNShipment') ";
            }
            else
            {
                strqry += " and d.Transaction_Type in ('Refund') ";
            }

            DataSet ds = FABDataService.GetMisc(apiData,
                "select *  " +
                " from amazon_report_data d  " +
                " where d.enterprise_id = '" + apiData.enterprise_id + "' " +
                " and d.company_id = '" + apiData.company_id + "' " +
                " and ifnull(d.vendor_type, 0) = " + vendor_type.GetHashCode() +
                " and ((d.Invoice_Date >= " + strFromDate + " and d.Invoice_Date <= " + strToDate + ") or (d.credit_note_date >= " + strFromDate + " and d.credit_note_date <= " + strToDate + "))  " +
                " " + strqry, DatabaseType.Online, out strException);

            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.OK, "");

            response.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

            return AbGeneralFunction.ReturnOK(response);
        }

        /// <summary>
        /// For every data database and every company with an Amazon integration row, files a B2B
        /// and a B2C report request covering all of yesterday, 00:00:00 to 23:59:59. One
        /// APIExtendedData per database is reused, with its enterprise and company overwritten for
        /// each row before the calls. Request results are ignored and the method always returns OK.
        /// </summary>
        internal static ABServiceRetObject AmazonScheduleReportRequest()
        {
            string strException = "";

            List<string> edid = AbDataSetUtility.GetDataDBList();
            foreach (string db_name in edid)
            {
                APIExtendedData apiData = new APIExtendedData();
                apiData.db_name = db_name;

                // con_setup_integration is read without an enterprise or company filter, which
                // gives one row per company set up for Amazon in that database.
                DataSet ds = FABDataService.GetMisc(apiData, "select enterprise_id, company_id, config_value  from con_setup_integration  where int_type = " + AbIntegrationType.Amazon.GetHashCode(), DatabaseType.Online, out strException);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    apiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                    apiData.company_id = ABConvert.ToString(dr["company_id"]);

                    DateTime dt = DateTime.Now.AddDays(-1);
                    DateTime fromDt = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                    DateTime toDt = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);

                    AmazonIntegration.AmazonReportRequestMode mode = AmazonIntegration.AmazonReportRequestMode.B2B;
                    ReportRequest(apiData, mode, ABConvert.ToDateTimeString(fromDt), ABConvert.ToDateTimeString(toDt));

                    mode = AmazonIntegration.AmazonReportRequestMode.B2C;
                    ReportRequest(apiData, mode, ABConvert.ToDateTimeString(fromDt), ABConvert.ToDateTimeString(toDt));
                }
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");            
        }

        /// <summary>
        /// Sends one SaveAmazonReportSettlement statement per settlement line, with a new id, the
        /// current time, the company, the settlement header values repeated on every line, and the
        /// vendor type as an int. The narration parameter is limited to 250 characters. All
        /// statements go to one SetData call, whose result is returned.
        /// </summary>
        internal static ABServiceRetObject GenerateSettlementReport(APIExtendedData apiData, string from_date, string to_date
            , AbECommerceVendorType vendor_type, List<AmazonIntegration.amazon_generate_settlement_response_detail> detail)
        {
            try
            {
                List<SetDataInfo> query = new List<SetDataInfo>();

                foreach (AmazonIntegration.amazon_generate_settlement_response_detail objSettlement in detail)
                {
                    query.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAmazonReportSettlement, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), 
                        new QueryParamML(ParamTypeML.String, objSettlement.settlement_id), 
                        new QueryParamML(ParamTypeML.DateTime, objSettlement.settlement_start_date), 
                        new QueryParamML(ParamTypeML.DateTime, objSettlement.settlement_end_date), 
                        new QueryParamML(ParamTypeML.DateTime, objSettlement.settlement_deposite_date), 
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.total_amount),
                        new QueryParamML(ParamTypeML.String, objSettlement.order_id),
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.amount), 
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.tcs), 
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.charges), 
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.promo), 
                        new QueryParamML(ParamTypeML.Decimal, objSettlement.net_pay), 
                        new QueryParamML(ParamTypeML.String, objSettlement.narration, 250),
                        new QueryParamML(ParamTypeML.Int, vendor_type.GetHashCode()) }));
                }

                return DataAccess.SetData(apiData, query);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.ServerError, "Error in Get Settlement " + ex.Message);
            }

        }

        /// <summary>
        /// Lists the vendor's settlements that no marketplace payment references yet by ref_no,
        /// oldest start date first. distinct collapses the per-order rows into one row per
        /// settlement as long as their header values agree. The ref_no is not null filter is needed
        /// because a NULL in a NOT IN list makes the comparison unknown, and then no settlement
        /// would be listed.
        /// </summary>
        internal static ABServiceRetObject AmazonGetPendingSettlement(AbECommerceVendorType vendor_type)
        {
            string strException = "";

            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
            if (apiData == null)
            {
                return response;
            }

            DataSet ds = FABDataService.GetMisc(apiData,
                "select distinct settlement_id, start_date, end_date, deposite_date, total_amount  " +
                " from amazon_report_settlement " +
                " where enterprise_id = '" + apiData.enterprise_id + "' " +
                " and company_id = '" + apiData.company_id + "' " +
                " and ifnull(vendor_type, 0) = " + vendor_type.GetHashCode() +
                " and settlement_id not in (select ref_no from tr_market_place_payment where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and ref_no is not null) " +
                " order by start_date", DatabaseType.Online, out strException);

            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.OK, "");

            response.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

            return AbGeneralFunction.ReturnOK(response);
        }

        /// <summary>
        /// Creates one Sales_Payment marketplace voucher per settlement id in lstDetail, for the
        /// party from the integration setup and the given cash or bank ledger. The header comes
        /// from the settlement's first row, and each row with an order id becomes a collection line
        /// against an invoice. An id repeated in lstDetail produces a voucher each time, and an id
        /// with no rows is skipped.
        /// </summary>
        internal static ABServiceRetObject AmazonGenerateMarketPlacePaymentVoucher(string location_id, string cash_bank_gl_id, List<string> lstDetail)
        {


            if (location_id == null)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: location_id");

            

            if (lstDetail == null || lstDetail.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail");


            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");
            string strException = "";
            string strException2 = "";

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
                if (apiData == null)
                {
                    return response;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                AmazonIntegration.IntegrationSetup setup = GetSetup(apiData, out strException);
                string party_id = setup.party_id;


                string strSettlementID = "";

                foreach (string id in lstDetail)
                {
                    strSettlementID += "'" + EscapeSql(id) + "',";
                }

                // lstDetail is non-empty, so the list ends with one comma to drop, as in
                // AmazonGenerateInvoice.
                strSettlementID = strSettlementID.Remove(strSettlementID.Length - 1);

                DataSet ds = FABDataService.GetMisc(apiData, "Select * from amazon_report_settlement " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                " and settlement_id in (" + strSettlementID + ") order by settlement_id ", DatabaseType.Online, out strException2);

                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail");

                //Create Merchant Payment

                foreach (string settlement_id in lstDetail)
                {
                    // Rows are filtered per settlement from the single fetch. The first row
                    // supplies the deposit date, total amount and narration for the header.
                    DataRow[] drss = ds.Tables[0].Select("settlement_id = '" + EscapeFilter(settlement_id) + "'");
                    if (drss == null || drss.Length <= 0)
                        continue;
                    DataRow drs = drss[0];

                    AbIMarketPlacePayment bill = new AbIMarketPlacePayment();

                    bill.id = Guid.NewGuid().ToString();
                    bill.location.id = location_id;
                    bill.party.id = party_id;

                    bill.vdate = ABConvert.ToDateTimeString(drs["deposite_date"]);
                    bill.voucher_number = new AbIVoucherNumbering();

                    bill.ref_no = ABConvert.ToString(drs["settlement_id"]);
                    bill.ref_date = ABConvert.ToDateTimeString(drs["deposite_date"]);

                    bill.remark = ABConvert.ToString(drs["narration"]);
                    bill.amount = ABConvert.ToDouble(drs["total_amount"]);

                    bill.cash_bank_gl.id = cash_bank_gl_id;

                    bill.item_detail = new List<AbIMarketPlacePaymentDetail>();
                    foreach (DataRow dr in drss)
                    {
                        // A row without an order id adds no line; the header amount still comes
                        // from total_amount.
                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["order_id"])))
                        {
                            continue;
                        }

                        AbIMarketPlacePaymentDetail shipment = new AbIMarketPlacePaymentDetail();
                        shipment.id = Guid.NewGuid().ToString();
                        shipment.order_id = ABConvert.ToString(dr["order_id"]);

                        shipment.payment_type = MarketPlacePaymentType.MarketPlaceCollection;
                        shipment.fa_type = MarketPlaceFAType.AlignBooksInvoice;
                        shipment.fa_fee = 0;
                        // settlement_amount = amount + charges + tcs + promo, and total_charges =
                        // charges + promo. Example: amount 900, charges 60, tcs 10 and promo 30
                        // give 1000 settled and 90 in charges.
                        shipment.settlement_amount = ABConvert.ToDouble(dr["amount"]) + ABConvert.ToDouble(dr["charges"]) + ABConvert.ToDouble(dr["tcs"]) + ABConvert.ToDouble(dr["promo"]);
                        shipment.total_charges = ABConvert.ToDouble(dr["charges"]) + ABConvert.ToDouble(dr["promo"]);
                        shipment.tcs = ABConvert.ToDouble(dr["tcs"]);
                        



                        bill.item_detail.Add(shipment);
                    }                    

                    response = FABDataService.SaveUpdate_MarketPlacePayment(apiData, AbMenuMaster.Sales_Payment, true, bill);

                    // A failed save is listed and the remaining settlements continue. Any failure
                    // makes the result ServerError, but vouchers already saved remain.
                    if (response.ReturnCode != APIReturnCode.OK)
                    {
                        strException += "Settlement No: " + drs["settlement_id"] + " Error: " + response.Message + Environment.NewLine;
                        continue;
                    }
                }

                if (!string.IsNullOrWhiteSpace(strException))
                {
                    return new ABServiceRetObject(APIReturnCode.ServerError, strException);
                }

                response = new ABServiceRetObject(APIReturnCode.OK, "");
                return response;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerError, "API: AmazonGenerateMarketPlacePaymentVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as AmazonDeleteInvoice, using the
        /// Delete_AmazonMarketPlacePaymentVoucher statement for each id.
        /// </summary>
        internal static ABServiceRetObject AmazonDeleteMarketPlacePaymentVoucher(List<string> lstDetail)
        {
            if (lstDetail == null || lstDetail.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.BadRequestParameter, "Invalid Input: lstDetail");

            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
                if (apiData == null)
                {
                    return response;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");


                List<SetDataInfo> mpquery = new List<SetDataInfo>();

                foreach (string strBillID in lstDetail)
                {
                    mpquery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AmazonMarketPlacePaymentVoucher, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, strBillID)}));
                }

                return DataAccess.SetData(apiData, mpquery);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ServerError, "API: AmazonDeleteMarketPlacePaymentVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The scheduled counterpart of AmazonScheduleReportRequest. For each company with an
        /// Amazon integration row, it runs GetReport with no request id for B2B and then for B2C,
        /// so each Pending or Processing request of either type is advanced. Results are ignored
        /// and OK is always returned.
        /// </summary>
        internal static ABServiceRetObject AmazonScheduleGetReport()
        {
            string strException = "";

            List<string> edid = AbDataSetUtility.GetDataDBList();

            foreach (string db_name in edid)
            {
                APIExtendedData apiData = new APIExtendedData();
                apiData.db_name = db_name;

                DataSet ds = FABDataService.GetMisc(apiData, "select enterprise_id, company_id, config_value  from con_setup_integration  where int_type = " + AbIntegrationType.Amazon.GetHashCode(), DatabaseType.Online, out strException);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    apiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                    apiData.company_id = ABConvert.ToString(dr["company_id"]);

                    AmazonIntegration.AmazonReportRequestMode mode = AmazonIntegration.AmazonReportRequestMode.B2B;
                    GetReport(apiData, mode, "");

                    mode = AmazonIntegration.AmazonReportRequestMode.B2C;
                    GetReport(apiData, mode, "");
                }
            }
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Returns a vendor's report rows in a date range, filtered by kind and by whether a
        /// voucher already exists, with each row's mapped item id, batch flag and serial flag
        /// added. Sales_Invoice selects Shipment and MFNShipment rows, Credit_Note_Customer selects
        /// Refund rows, and any other value selects both.
        /// </summary>
        internal static ABServiceRetObject AmazonProcessInvoiceData(string from_date, string to_date, AbMenuMaster Transaction_Type, AbPendingStatus pending_clear, AbECommerceVendorType vendor_type)
        {
            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");
            string strException = "";

            APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
            if (apiData == null)
            {
                return response;
            }

            string strqry = "";

            // from_date and to_date are parsed with an empty format and widened to whole days.
            DateTime fromDate = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTimeFromString(from_date, ""));
            DateTime toDate = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTimeFromString(to_date, ""));

            string typ_strqry = "";

            if (Transaction_Type == AbMenuMaster.Sales_Invoice)
            {
                strqry += " and Transaction_Type in ('Shipment', 'MFNShipment') ";
                typ_strqry = AbMenuMaster.Sales_Invoice.GetHashCode().ToString();
            }
            else if (Transaction_Type == AbMenuMaster.Credit_Note_Customer)
            {
                strqry += " and Transaction_Type = 'Refund'";
                typ_strqry = AbMenuMaster.Credit_Note_Customer.GetHashCode().ToString();
            }
            else
            {
                strqry += " and Transaction_Type in ('Shipment', 'Refund','MFNShipment') ";
                typ_strqry = AbMenuMaster.Sales_Invoice.GetHashCode() + ", " + AbMenuMaster.Credit_Note_Customer.GetHashCode();
            }

            // A row with a NULL vendor_type counts as vendor 0. The MDB form gets the same result
            // with val(vendor_type & '').
            if (offlineparameters.isMDBDataModeforService())
            {
                strqry += " and val(vendor_type & '') = " + vendor_type.GetHashCode();
            }
            else
            {
                strqry += " and ifnull(vendor_type, 0) = " + vendor_type.GetHashCode();
            }



            string strdatecond = string.Empty;

            if (offlineparameters.isMDBDataModeforService())
            {
                strdatecond = " and vdate >= #" + fromDate.ToString("MM/dd/yyyy 00:00:00") + "#" + " and vdate <= #" + toDate.ToString("MM/dd/yyyy 23:59:59") + "#";
            }
            else
            {
                strdatecond = " and vdate >= '" + fromDate.ToString("yyyy-MM-dd 00:00:00") + "'" + " and vdate <= '" + toDate.ToString("yyyy-MM-dd 23:59:59") + "'";
            }


            // Pending keeps invoice numbers not used as the ref_vno of any voucher of the chosen
            // types dated in the range, and Clear keeps those that are; any other status applies
            // no such filter. The ref_vno is not null guard stops NOT IN from excluding every row
            // when some voucher has no ref_vno.
            if (pending_clear == AbPendingStatus.Pending)
            {
                strqry += " and Invoice_Number not in (select ref_vno from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "'" +
                    " and company_id = '" + apiData.company_id + "' and ref_vno is not null and vtype in (" + typ_strqry + ") " + strdatecond + ")";
            }
            else if (pending_clear == AbPendingStatus.Clear)
            {
                strqry += " and Invoice_Number in (select ref_vno from tr_invoice where enterprise_id = '" + apiData.enterprise_id + "'" +
                    " and company_id = '" + apiData.company_id + "' and ref_vno is not null and vtype in (" + typ_strqry + ")" + strdatecond + ")";
            }

            // A row qualifies when its invoice date or its credit note date falls in the range, so
            // refunds of earlier sales are found by their credit note date.
            if (offlineparameters.isMDBDataModeforService())
            {
                strqry += " and ( " +
                    "       (Invoice_Date >= #" + fromDate.ToString("MM/dd/yyyy 00:00:00") + "#" +
                    " and Invoice_Date <= #" + toDate.ToString("MM/dd/yyyy 23:59:59") + "#)" +
                    "     OR " +
                    "     (Credit_Note_Date >= #" + fromDate.ToString("MM/dd/yyyy 00:00:00") + "#" +
                    " and Credit_Note_Date <= #" + toDate.ToString("MM/dd/yyyy 23:59:59") + "#)" +
                    " )";
            }
            else
            {
                strqry += " and ( " +
                    "       (Invoice_Date >= '" + fromDate.ToString("yyyy-MM-dd 00:00:00") + "' and Invoice_Date <= '" + toDate.ToString("yyyy-MM-dd 23:59:59") + "') " +
                    "       OR " +
                    "       (Credit_Note_Date >= '" + fromDate.ToString("yyyy-MM-dd 00:00:00") + "' and Credit_Note_Date <= '" + toDate.ToString("yyyy-MM-dd 23:59:59") + "') " +
                    " ) ";
            }


            DataSet ds = FABDataService.GetMisc(apiData, "select *  " +
                 " from amazon_report_data  " +
                " where enterprise_id = '" + apiData.enterprise_id + "' " +
                " and company_id = '" + apiData.company_id + "' " + strqry , DatabaseType.Online, out strException);
            
            
            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.OK, "");


            // The three added columns stay empty for rows whose Asin has no mapping code.
            ds.Tables[0].Columns.Add("item_id");
            ds.Tables[0].Columns.Add("batch_wise_inventory", typeof(int));
            ds.Tables[0].Columns.Add("serial_tracking", typeof(int));

            // Mapping codes of this company and of its parent company are both searched. When
            // several codes match, the first row returned wins.
            DataSet dsItem = FABDataService.GetMisc(apiData, "select map.item_id, map.mapping_code, mst_item.serial_tracking, mst_item.batch_wise_inventory  " +
                " from mst_item_mapping_code map" +
                " left outer join mst_item on mst_item.id = map.item_id" +
                " where map.enterprise_id = '" + apiData.enterprise_id + "' " +
                " and map.company_id in ('" + apiData.company_id + "', '" + ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id + "')", DatabaseType.Online, out strException);

            if (!AbValidateData.IsNotValidDataSet(dsItem))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    DataRow[] drTmp = dsItem.Tables[0].Select("mapping_code = '" + EscapeFilter(ABConvert.ToString(dr["Asin"])) + "'");
                    if (drTmp != null && drTmp.Length > 0)
                    {
                        dr["item_id"] = drTmp[0]["item_id"];

                        dr["batch_wise_inventory"] = ABConvert.ToInt32(drTmp[0]["batch_wise_inventory"]);
                        dr["serial_tracking"] = ABConvert.ToInt32(drTmp[0]["serial_tracking"]);
                    }
                }
            }
            response.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return AbGeneralFunction.ReturnOK(response);
        }

        /// <summary>
        /// Lists the report requests that are neither Done nor Cancel, returning request_id twice,
        /// once under the name ID. No rows gives OK with no data.
        /// </summary>
        internal static ABServiceRetObject AmazonGetPendingReportRequest()
        {
            ABServiceRetObject response = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(response, false);
            if (apiData == null)
            {
                return response;
            }

            string strException = "";

            DataSet ds = FABDataService.GetMisc(apiData, "select req.request_id as ID, req.request_id, req.report_type, req.start_date, req.end_date " +
                                " from amazon_report_request req " +
                                " where req.enterprise_id = '" + apiData.enterprise_id + "' " +
                                " and req.company_id = '" + apiData.company_id + "' " +
                                " and req.status <> '" + AmazonIntegration.RequestStatus.Done.ToString() + "' " +
                                " and req.status <> '" + AmazonIntegration.RequestStatus.Cancel.ToString() + "' ", DatabaseType.Online, out strException);

            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.OK, "");

            response.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

            return AbGeneralFunction.ReturnOK(response);
        }
    }
}
