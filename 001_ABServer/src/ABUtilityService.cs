/*
 * Splits a company's books at a date, and runs the server side of syncing with clients through the
 * log_edit table. Each service method first gets APIExtendedData from a placeholder error result
 * and returns that result unchanged when no data comes back. It then works on the online database
 * through FABDataService and turns exceptions into logged error results. The two Get...FromServer
 * methods read unsynced log_edit rows. They return, with the data, an update statement that marks
 * exactly those rows as synced, which a client can run later through UpdateSyncStateToServer.
 * DeleteVoucherOnServer applies deletions sent from the client, table by table, using schema
 * lookups.
 */
using ABGeneral;
using Integration;
using System;
using System.Net.Mail;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using MySql.Data.MySqlClient;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Validates a query-string style parameter: it must be non-blank, contain at least one
        /// '&amp;' and one '=', and its first pair must have the key URLType. Example:
        /// "URLType=3&amp;id=9" splits into "URLType=3" and "id=9", and the first segment gives key
        /// "URLType" and value "3".
        /// </summary>
        public string ProcessURL(string urlParameter)
        {
            if (string.IsNullOrWhiteSpace(urlParameter))
            {
                return "Empty URL";
            }

            // Both characters are required, so a single pair such as "URLType=3" on its own
            // returns Invalid URL.
            if (!urlParameter.Contains("&") || !urlParameter.Contains("="))
            {
                return "Invalid URL";
            }

            // ToCharArray()[0] takes the single separator character, so this acts as Split('&');
            // only the first segment is examined below.
            string[] lstParameter = urlParameter.Split("&".ToCharArray()[0]);

            string[] lstKeyValue = lstParameter[0].Split("=".ToCharArray()[0]);
            // The key comparison is exact and case-sensitive, so "urltype" or " URLType" fail
            // here.
            if (lstKeyValue[0] != "URLType")
            {
                return "Invalid URL";
            }

            mailtypes lMailType = (mailtypes)ABConvert.ToInt32(lstKeyValue[1]);

            return "Invalid URL";
        }

        /// <summary>
        /// Passes straight through to AbReportCustomFunction.RegisterReportFunction with no checks
        /// or result.
        /// </summary>
        public void RegisterReportFunction()
        {
            AbReportCustomFunction.RegisterReportFunction();
        }

        /// <summary>
        /// Splits one company at split_upto. It creates a new company from the source's basic setup
        /// and moves every dated row on or after the split date to it. Detail rows follow their
        /// vouchers, and the new company gets opening entries netted from what the source still
        /// holds. company_id is the source company, which keeps the rows before the date;
        /// lcompanyId is the new company.
        /// </summary>
        public ABServiceRetObject SplitMySQLFinancialPeriodWise(string company_id, string split_upto)
        {
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : company_id");
            }

            Guid lCompanyGuid;
            // The id must parse as a Guid, so blank or malformed text is rejected here with the
            // same message as null.
            if (!Guid.TryParse(company_id, out lCompanyGuid))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : company_id");
            }

            if (split_upto == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : split_upto");
            }

            string str_error = "";
            // Starts as an error, so any early return of this object reports failure; it is passed
            // to GetExtendedData and returned unchanged when that yields null.
            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                // Normalised to year-month-day text, so that the string comparisons against date
                // columns in the queries below use MySQL's literal date format.
                split_upto = ABConvert.ToDateTimeFromString(split_upto).ToString("yyyy-MM-dd");

                // Reads the source company's basic setup as JSON and deserialises it, so the new
                // company is created with the same basic information.
                lRetObject = FABConfigurationService.Display_CompanyBasicSetup(data, company_id);
                if (lRetObject.ReturnCode != APIReturnCode.OK)
                {
                    return lRetObject;
                }
                AbICompanyBasicInformation lCompanyBasicInformation = ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), lRetObject.JsonDataTable) as AbICompanyBasicInformation;

                // Id of the new company; every insert and update below writes this value, while
                // the source id stays in the where clauses.
                string lcompanyId = Guid.NewGuid().ToString();
                // CreateCompany and SetUserForCompany both receive this list, DataAccess.SetData
                // then applies it, and it is cleared once applied.
                List<SetDataInfo> lstSetDataInfo = new List<SetDataInfo>();

                lRetObject = FABEnterpriseService.CreateCompany(data, data.enterprise_id, lcompanyId, data.user_id, lCompanyBasicInformation, lstSetDataInfo);
                if (lRetObject.ReturnCode != APIReturnCode.OK)
                {
                    return lRetObject;
                }

                lRetObject = FABEnterpriseService.SetUserForCompany(data, data.enterprise_id, data.user_id, lcompanyId, lstSetDataInfo);
                if (lRetObject.ReturnCode != APIReturnCode.OK)
                {
                    return lRetObject;
                }

                // The company and its user link are written in one SetData call; if that fails
                // nothing below runs. The object returned at the end is this result, because the
                // later ExecuteMisc calls do not reassign lRetObject.
                lRetObject = DataAccess.SetData(data, lstSetDataInfo);
                if (lRetObject.ReturnCode != APIReturnCode.OK)
                {
                    return lRetObject;
                }
                lstSetDataInfo.Clear();

                // Sets the new company's book start to the split date.
                FABDataService.ExecuteMisc(data, "Update con_setup_general set book_start_date = '" + split_upto + "' where company_id = '" + lcompanyId + "'", DatabaseType.Online, null);

                // Finds tables that have both company_id and vdate. Grouping by table name over
                // rows for those two column names gives a count of 2 only when both columns exist;
                // a table with company_id alone counts 1 and is dropped.
                DataSet dstable = FABDataService.GetMisc(data, " select table_name " +
                                                                 " from information_schema.columns " +
                                                                 " where table_schema = '" + data.db_name + "' " +
                                                                 " and column_name in ('company_id', 'vdate') " +
                                                                 " group by table_name " +
                                                                 " having count(*) = 2 "
                                                        , DatabaseType.Online, out str_error);

                List<string> lstQuery = new List<string>();
                foreach (DataRow dr in dstable.Tables[0].Rows)
                {
                    // Moves rows dated on or after the split date; earlier rows stay with the
                    // source company and feed the opening balances built below.
                    lstQuery.Add("update " + ABConvert.ToString(dr["table_name"]) + " set company_id = '" + lcompanyId + "' where company_id = '" + company_id + "' and vdate >= '" + split_upto + "'");
                }

                // Tables whose date column is not vdate, written as table|column and split on '|'.
                // log_edit is moved here, and the vid-based step below depends on that.
                List<string> lstQuery1 = new List<string>()
                {
                    "log_edit|action_date",
                    "et_asset_depreciation|dated",
                    "shopify_order|created_at",
                    "tr_pay_attendence_daily|for_date",
                    "tr_pay_attendence_process|for_date"
                };

                foreach (string str in lstQuery1)
                {
                    string[] strr = str.Split('|');
                    string tab_name = strr[0];
                    string col_name = strr[1];
                    lstQuery.Add("update " + tab_name + " set company_id = '" + lcompanyId + "' where company_id = '" + company_id + "' and " + col_name + " >= '" + split_upto + "'");
                }

                // Both dated batches run before the detail batch, because the detail queries look
                // up vids in log_edit under the new company.
                FABDataService.ExecuteMisc(data, lstQuery, DatabaseType.Online);
                lstQuery.Clear();

                // Detail tables without a date column, each paired with the column that holds its
                // voucher key.
                List<string> lstQuery2 = new List<string>()
                {
                    "et_barcode|vid",
                    "et_order_cancellation_payment|order_id",
                    "et_order_cancellation_pickback|order_id",
                    "et_stock_multi_detail|vid",
                    "et_tender|vid",
                    "tr_bom_production_detail|vid",
                    "tr_cash_bank_detail|vid",
                    "tr_delivery_detail|vid",
                    "tr_dimension_detail|vid",
                    "tr_estimate_detail|vid",
                    "tr_expense_claim_detail|vid",
                    "tr_expense_journal_detail|vid",
                    "tr_gst_adjustment_detail|vid",
                    "tr_invoice_detail|vid",
                    "tr_invoice_gsp_response|bill_id",
                    "tr_invoice_main_item|vid",
                    "tr_jobber_consumption_detail|vid",
                    "tr_jobcard_detail|vid",
                    "tr_jobcard_material_detail|vid",
                    "tr_jobwork_detail|vid",
                    "tr_journal_detail|vid",
                    "tr_jwellery_diamond_detail|vid",
                    "tr_market_place_payment_detail|vid",
                    "tr_material_adjustment_detail|vid",
                    "tr_multi_detail|vid",
                    "tr_opening_bills_outstanding|master_id",
                    "tr_optical_detail|vid",
                    "tr_order_detail|vid",
                    "tr_order_payment|order_id",
                    "tr_pay_leave_application_detail|vid",
                    "tr_pay_leave_application_summary|vid",
                    "tr_pdc_detail|vid",
                    "tr_production_floor_material_detail|vid",
                    "tr_requisition_detail|vid",
                    "tr_timesheet_detail|vid"
                };

                foreach (string str in lstQuery2)
                {
                    string[] strr = str.Split('|');
                    string tab_name = strr[0];
                    string col_name = strr[1];
                    // For a source-company detail row whose key is a vid logged under the new
                    // company, company_id becomes the company of the log_edit row for that vid.
                    // Ordering by the boolean comparison descending puts a new-company row first,
                    // so it is chosen whenever one exists. Rows whose vid appears only under the
                    // source fail the in-list and stay where they are.
                    lstQuery.Add("update " + tab_name + " set company_id = (select company_id from log_edit where vid = " + tab_name + "." + col_name + " order by company_id = '" + lcompanyId + "' desc limit 1) where company_id = '" + company_id + "' and " + tab_name + "." + col_name + " in (select vid from log_edit where company_id = '" + lcompanyId + "') ");
                }

                FABDataService.ExecuteMisc(data, lstQuery, DatabaseType.Online);
                lstQuery.Clear();

                // One vid shared by every opening row inserted below, used as both vid and
                // detail_id, so each table receives a single opening voucher.
                Guid lvidguid = Guid.NewGuid();
                string lvid = lvidguid.ToString();

                // Nets what the source company still holds after the move, per ledger, party and
                // attribute group: debit_credit 0 adds and any other value subtracts. Groups
                // netting to zero are dropped by the having clause. Example: debits 500 and
                // credits 200 net to 300, stored as amount 300 with debit_credit 0; a net of -300
                // is stored as 300 with debit_credit 1. cur_amount is netted the same way.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_transaction_master(id,updated_at,enterprise_id,company_id,branch_id,vtype,vid,detail_id,vno,vdate,gl_id,sl_id,party_id,sub_party_id,currency_code,amount,debit_credit,remark,attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,cheque_no,clearing_date,bank_ref,beneficiary,conv_rate,cur_amount,contra_glid,contra_sl_id,contra_party_id,contra_sub_party_id,ref_doc_no,ref_doc_date,approval_status,pos_party_id,sync_state,sub_type,cancel_flag,bank_statement_id,salesman_id,agent_id) " +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "',branch_id," + (int)AbMenuMaster.OpeningEntry + ",'" + lvid + "','" + lvid + "','opening','" + split_upto + "',gl_id,sl_id,party_id,sub_party_id,currency_code, " +
                                       " abs(amount), (case when amount > 0 then 0 else 1 end),'Opening through Split',attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,'',null,'','',conv_rate,abs(cur_amount),contra_glid,contra_sl_id,contra_party_id,contra_sub_party_id, " +
                                       " '',null,1,pos_party_id,0,0,0,null,salesman_id,agent_id " +
                                       " from ( select branch_id, gl_id, sl_id, party_id, sub_party_id, currency_code, conv_rate, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, contra_glid, contra_sl_id, contra_party_id, contra_sub_party_id, pos_party_id, salesman_id, agent_id, " +
                                       " sum(case when debit_credit = 0 then amount else -amount end) as amount, " +
                                       " sum(case when debit_credit = 0 then cur_amount else -cur_amount end) as cur_amount " +
                                       " from et_transaction_master " +
                                       " where company_id = '" + company_id + "' group by branch_id, gl_id, sl_id, party_id, sub_party_id, currency_code, conv_rate, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, contra_glid, contra_sl_id, contra_party_id, contra_sub_party_id, pos_party_id, salesman_id, agent_id  having sum(case when debit_credit = 0 then amount else -amount end) <> 0 " +
                                       " ) as A ", DatabaseType.Online);

                // The same netting per bill, so each open bill carries into the new company with
                // its remaining balance. cash_discount and fluctuation use the same sign rule, are
                // stored as absolute values, and the row is typed as a normal bill.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_bill_outstanding(id,updated_at,enterprise_id,company_id,vid,detail_id,vno,vdate,vtype,location_id,party_id,bill_id,bill_no,bill_date,debit_credit,amount,cur_code,conv_rate,cur_amount,cash_discount,type,fluctuation,remark,approval_status,sync_state,cancel_flag)" +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "','" + lvid + "','" + lvid + "','opening','" + split_upto + "'," + (int)AbMenuMaster.OpeningBillOutstanding + ",location_id,party_id,bill_id,bill_no,bill_date,(case when amount > 0 then 0 else 1 end),abs(amount),cur_code,conv_rate,abs(cur_amount),abs(cash_discount),"
                                         + (int)AbBillOutstandingType.Normal + ",abs(fluctuation),'Opening through split',1,0,0 " +
                                       " from ( select location_id,party_id,bill_id,bill_no,bill_date,cur_code,conv_rate, " +
                                       " sum(case when debit_credit = 0 then amount else -amount end) as amount, " +
                                       " sum(case when debit_credit = 0 then cur_amount else -cur_amount end) as cur_amount, " +
                                       " sum(case when debit_credit = 0 then cash_discount else -cash_discount end) as cash_discount, " +
                                       " sum(case when debit_credit = 0 then fluctuation else -fluctuation end) as fluctuation " +
                                       " from et_bill_outstanding " +
                                       " where company_id = '" + company_id + "' group by location_id,party_id,bill_id,bill_no,bill_date,cur_code,conv_rate  having sum(case when debit_credit = 0 then amount else -amount end) <> 0 " +
                                       " ) as A ", DatabaseType.Online);

                // Nets stock quantity by ri_tag, where 0 adds, and excludes groups with zero net
                // quantity, which also keeps amount/qty from dividing by zero. Example: 10
                // received for 1000 and 4 issued for 400 give qty 6 and amount 600, so doc_rate
                // and effective_rate are 100, and ri_tag is 0 because the net is positive.
                // cost_price is set to 0.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_stock(id,updated_at,enterprise_id,company_id,branch_id,warehouse_id,vtype,party_id,vid,vno,vdate,item_id,unit_id,attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,qty,pack_qty,doc_rate,effective_rate,cost_price,ri_tag,remark,approval_status,sub_item_id,amount,detail_id,sync_state,with_jobber,cancel_flag,line_level_barcode,sales_rate,wholesale_rate)" +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "',branch_id,warehouse_id," + (int)AbMenuMaster.OpeningStockVoucher + ",party_id,'" + lvid + "','Opening','" + split_upto + "',item_id,unit_id,attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,abs(qty),abs(pack_qty),abs(amount/qty),abs(amount/qty),            0,(case when qty > 0 then 0 else 1 end),'Opening through split',1,sub_item_id,abs(amount),'" + lvid + "',0,with_jobber,0,line_level_barcode,sales_rate,wholesale_rate " +
                                       " from ( select branch_id,warehouse_id,party_id,item_id,unit_id,attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,sub_item_id,with_jobber,line_level_barcode,sales_rate,wholesale_rate, " +
                                       " sum(case when ri_tag = 0 then qty else -qty end) as qty, " +
                                       " sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as pack_qty, " +
                                       " sum(case when ri_tag = 0 then amount else -amount end) as amount " +
                                       " from et_stock " +
                                       " where company_id = '" + company_id + "' group by branch_id,warehouse_id,party_id,item_id,unit_id,attribute1_id,attribute2_id,attribute3_id,attribute4_id,attribute5_id,sub_item_id,with_jobber,line_level_barcode,sales_rate,wholesale_rate  having sum(case when ri_tag = 0 then qty else -qty end) <> 0 " +
                                       " ) as A ", DatabaseType.Online);

                // Must run after the et_stock insert, because stock_id is looked up among the new
                // opening stock rows for the same item and sub item. Null sub items compare as
                // empty text, so null matches null. There is no having clause here, so a group
                // netting to zero still gets a row with qty 0 and ri_tag 1.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_stock_multi_detail(id,updated_at,enterprise_id,company_id,vtype,vid,detail_id,item_id,value_1,value_2,value_3,ri_tag,qty,pack_qty,stock_id,sub_item_id,sync_state,cancel_flag)" +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "'," + (int)AbMenuMaster.OpeningStockVoucher + ",'" + lvid + "','" + lvid + "',item_id,value_1,value_2,value_3,(case when qty > 0 then 0 else 1 end),abs(qty),abs(pack_qty),stock_id,sub_item_id,0,0 " +
                                       " from ( " +
                                       " select item_id,value_1,value_2,value_3,sub_item_id, " +
                                       " (select id from et_stock where company_id = '" + lcompanyId + "' and vid = '" + lvid + "' and item_id = et_stock_multi_detail.item_id and ifnull(sub_item_id, '') = ifnull(et_stock_multi_detail.sub_item_id, '') limit 1) as stock_id, " +
                                       " sum(case when ri_tag = 0 then qty else -qty end) as qty, " +
                                       " sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as pack_qty " +
                                       " from et_stock_multi_detail " +
                                       " where company_id = '" + company_id + "' group by item_id,value_1,value_2,value_3,sub_item_id " +
                                       " ) as A ", DatabaseType.Online);

                // Rows of the opening barcode, purchase invoice and purchase challan types count
                // as incoming and every other vtype as outgoing. The net qty is stored as
                // computed, without abs, and no group is filtered out.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_barcode(id,updated_at,enterprise_id,company_id,vid,detail_id,vtype,barcode,item_id,attrib_id_1,attrib_id_2,attrib_id_3,attrib_id_4,attrib_id_5,qty,sales_rate,garment_item_type,sync_state,mrp,wholesale_rate)" +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "','" + lvid + "','" + lvid + "'," + (int)AbMenuMaster.OpeningBarcode + ",barcode,item_id,attrib_id_1,attrib_id_2,attrib_id_3,attrib_id_4,attrib_id_5,qty,sales_rate,garment_item_type,0,mrp,wholesale_rate " +
                                       " from ( " +
                                       " select barcode,item_id,attrib_id_1,attrib_id_2,attrib_id_3,attrib_id_4,attrib_id_5,sales_rate,garment_item_type,mrp,wholesale_rate," +
                                       " sum(case when vtype in (" + (int)AbMenuMaster.OpeningBarcode + ", " + (int)AbMenuMaster.PurchaseInvoice + ", " + (int)AbMenuMaster.PurchaseChallan + ") then qty else -qty end) as qty " +
                                       " from et_barcode " +
                                       " where company_id = '" + company_id + "' group by barcode,item_id,attrib_id_1,attrib_id_2,attrib_id_3,attrib_id_4,attrib_id_5,sales_rate,garment_item_type,mrp,wholesale_rate " +
                                       " ) as A ", DatabaseType.Online);

                // Batch quantity adds free_qty, with null read as 0, to qty before netting;
                // pack_qty is netted without it.
                FABDataService.ExecuteMisc(data, " INSERT INTO et_batch(id,updated_at,enterprise_id,company_id,vid,branch_id,warehouse_id,vtype,vno,vdate,item_id,batch_no,manufacturing_date,expiry_date,mrp,sales_rate,detail_id,ri_tag,qty,pack_qty,sub_item_id,sync_state,barcode)" +
                                       " select uuid(),now(),'" + data.enterprise_id + "','" + lcompanyId + "','" + lvid + "',branch_id,warehouse_id," + (int)AbMenuMaster.OpeningStockVoucher + ",'opening','" + split_upto + "',item_id,batch_no,manufacturing_date,expiry_date,mrp,sales_rate,'" + lvid + "',(case when qty > 0 then 0 else 1 end),abs(qty),abs(pack_qty),sub_item_id,0,barcode " +
                                       " from ( " +
                                       " select branch_id,warehouse_id,item_id,batch_no,manufacturing_date,expiry_date,mrp,sales_rate,sub_item_id,barcode, " +
                                       " sum(case when ri_tag = 0 then qty + ifnull(free_qty, 0) else -(qty + ifnull(free_qty, 0)) end) as qty, " +
                                       " sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as pack_qty " +
                                       " from et_batch " +
                                       " where company_id = '" + company_id + "' group by branch_id,warehouse_id,item_id,batch_no,manufacturing_date,expiry_date,mrp,sales_rate,sub_item_id,barcode " +
                                       " ) as A ", DatabaseType.Online);

                return lRetObject;
            }
            catch (Exception ex)
            {
                // Logs the exception and returns its message prefixed with the method name; this
                // handler does not undo statements that already ran.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SplitMySQLFinancialPeriodWise" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Gets the caller's extended data and hands the whole export to
        /// FABUtilityService.ExportDataForEnterprise, returning its result unchanged.
        /// </summary>
        public ABServiceRetObject GetScriptForInitializeDB(ABGenerateScriptInput input)
        {
            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                return FABUtilityService.ExportDataForEnterprise(data, input);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetScriptForInitializeDB" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns unsynced log_edit rows with action_type 2 for the requested scope, together with
        /// the statement that marks them synced.
        /// </summary>
        public ABServiceRetObject GetDeleteVouchersFromServer(SyncFor sync_for, string enterprise_id, string company_id, string branch_id)
        {
            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                string str_error = "";
                // Every scope keeps only rows whose sync_state is 0 or null. A sync_for value
                // other than the three handled below adds no scope filter, so matching rows from
                // the whole database are returned.
                string stock_cond = " and ifnull(sync_state, 0) = 0 ";
                if (sync_for == SyncFor.Company)
                {
                    stock_cond = stock_cond + " and company_id = '" + EscapeSqlValue(company_id) + "'";
                }
                else if (sync_for == SyncFor.Enterprise)
                {
                    stock_cond = stock_cond + " and enterprise_id = '" + EscapeSqlValue(enterprise_id) + "'";
                }
                else if (sync_for == SyncFor.Branch)
                {
                    stock_cond = stock_cond + " and company_id = '" + EscapeSqlValue(company_id) + "'";
                    // Branch scope is the company filter plus the vids that log_transaction
                    // records for that branch.
                    stock_cond = stock_cond + " and vid in (select vid from log_transaction where branch_id = '" + EscapeSqlValue(branch_id) + "')";
                }

                DataSet dsTable = FABDataService.GetMisc(data, "select vtype, vid, action_remark, id " +
                                                                " from log_edit " +
                                                                " where action_type = 2 " + stock_cond +
                                                                " order by vtype "
                                                            , DatabaseType.Online, out str_error);
                // A result that IsNotValidDataSet rejects is reported as success with an empty
                // message, so the caller sees nothing to apply rather than an error.
                if (dsTable.IsNotValidDataSet())
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Only the rows sent are marked taken: a deletion logged after this select waits for the next sync.
                string sent_ids = string.Join(", ", dsTable.Tables[0].Rows.Cast<DataRow>().Select(r => "'" + EscapeSqlValue(ABConvert.ToString(r["id"])) + "'"));
                // Ids are collected before the column is removed, so the client receives only
                // vtype, vid and action_remark, ordered by vtype.
                dsTable.Tables[0].Columns.Remove("id");
                lRetObject.JsonDataTable = dsTable.Tables[0].DataTableToJSon();
                // The update is returned, not executed, so the rows stay at sync_state 0 until a
                // caller runs it, for example through UpdateSyncStateToServer. Calling again
                // before then returns the same rows. The id list limits the update to the rows in
                // this response.
                lRetObject.JsonDataTableExtn = "Update log_edit set sync_state = 1 where action_type = 2 " + stock_cond + " and id in (" + sent_ids + ")";

                return lRetObject.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDeleteVouchersFromServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the same scoping for log_edit rows whose action_type is not 2, and returns either
        /// the voucher list itself or a script built by FABUtilityService.
        /// </summary>
        public ABServiceRetObject GetCreateOrEditVoucherFromServer(SyncFor sync_for, string enterprise_id, string company_id, string branch_id, bool for_mysql, bool for_transaction_only)
        {
            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                string str_error = "";
                string stock_cond = "";

                stock_cond += " and ifnull(sync_state, 0) = 0 ";
                if (sync_for == SyncFor.Company)
                {
                    stock_cond = stock_cond + " and company_id = '" + EscapeSqlValue(company_id) + "'";
                }
                else if (sync_for == SyncFor.Enterprise)
                {
                    stock_cond = stock_cond + " and enterprise_id = '" + EscapeSqlValue(enterprise_id) + "'";
                }
                else if (sync_for == SyncFor.Branch)
                {
                    stock_cond = stock_cond + " and company_id = '" + EscapeSqlValue(company_id) + "'";
                    stock_cond = stock_cond + " and vid in (select vid from log_transaction where branch_id = '" + EscapeSqlValue(branch_id) + "')";
                }

                if (for_transaction_only)
                {
                    // Narrows the rows to vtype values of at most 1000.
                    stock_cond += " and vtype <= 1000 ";
                }

                DataSet dsTable = FABDataService.GetMisc(data, "select vtype, vid, id " +
                                                                " from log_edit " +
                                                                " where action_type <> 2 " + stock_cond
                                                            , DatabaseType.Online, out str_error);
                if (dsTable.IsNotValidDataSet())
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Only the rows sent are marked taken: an edit logged after this select waits for the next sync.
                string sent_ids = string.Join(", ", dsTable.Tables[0].Rows.Cast<DataRow>().Select(r => "'" + EscapeSqlValue(ABConvert.ToString(r["id"])) + "'"));
                // Keeps distinct vtype/vid pairs: three log rows for one voucher give one row
                // here, while sent_ids still lists all three ids, so all three are marked
                // together.
                DataTable dtVouchers = dsTable.Tables[0].DefaultView.ToTable(true, "vtype", "vid");
                // Transaction-only mode returns the voucher list with the mark statement and skips
                // script generation.
                if (for_transaction_only)
                {
                    lRetObject.JsonDataTable = dtVouchers.DataTableToJSon();
                    lRetObject.JsonDataTableExtn = "Update log_edit set sync_state = 1 where action_type <> 2 " + stock_cond + " and id in (" + sent_ids + ")";

                    return lRetObject.ReturnOK();
                }

                // Otherwise a script for these vouchers is built against data.db_name, with
                // for_mysql passed through. On failure the method returns without a mark
                // statement, so the same rows are offered again next time.
                lRetObject = FABUtilityService.GenerateScriptForDatabseMySQL(data.db_name, sync_for, enterprise_id, company_id, dtVouchers, for_mysql);
                if (lRetObject.ReturnCode != APIReturnCode.OK)
                {
                    return lRetObject;
                }

                // The mark statement overwrites any JsonDataTableExtn value the script result
                // carried.
                lRetObject.JsonDataTableExtn = "Update log_edit set sync_state = 1 where action_type <> 2 " + stock_cond + " and id in (" + sent_ids + ")";

                return lRetObject;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCreateOrEditVoucherFromServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes on the server every voucher or master listed in json_table, read through its vid
        /// and vtype columns, for the given enterprise.
        /// </summary>
        public ABServiceRetObject DeleteVoucherOnServer(string enterprise_id, string json_table)
        {
            // These checks sit outside the try block, so an exception raised by them is not logged
            // by this method's handler.
            if (ABConvert.ToGuid(enterprise_id) == Guid.Empty)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: enterprise_id");
            }

            if (string.IsNullOrWhiteSpace(json_table))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: json_table");
            }

            DataTable delvid = ABConvert.JsonToDataTable(json_table);
            if (delvid == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "unable to cast in datatable");
            }

            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                string str_error = "";
                // Three schema lookups are made once and reused for every row: tables with a vid
                // column, tables with a document_status column, and base tables whose names match
                // mst_%.
                DataSet dsTableId = FABDataService.GetMisc(data, "select table_name " +
                                                                " from information_schema.columns " +
                                                                " where table_schema = '" + data.db_name + "' " +
                                                                " and column_name = 'vid'"
                                                            , DatabaseType.Online, out str_error);

                DataSet dsTableDocumentStatus = FABDataService.GetMisc(data, "select table_name " +
                                                                " from information_schema.columns " +
                                                                " where table_schema = '" + data.db_name + "' " +
                                                                " and column_name = 'document_status'"
                                                            , DatabaseType.Online, out str_error);

                DataSet dsTable = FABDataService.GetMisc(data, "select table_name " +
                                                                " from information_schema.tables " +
                                                                " where table_schema = '" + data.db_name + "' and table_type = 'BASE TABLE' and table_name like 'mst_%'"
                                                            , DatabaseType.Online, out str_error);

                List<string> lstQuery = new List<string>();
                foreach (DataRow dritem in delvid.Rows)
                {
                    // vid comes from the request JSON and is escaped before it is placed inside
                    // the quoted literals below.
                    string vid = EscapeSqlValue(ABConvert.ToString(dritem["vid"]));
                    AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(dritem["vtype"]);
                    // A fresh list for each row sends each voucher's deletes to ExecuteMisc as a
                    // separate batch; if a later batch throws, vouchers handled before it remain
                    // deleted.
                    lstQuery = new List<string>();
                    // GetHashCode on an int-based enum returns the underlying value, so this
                    // passes the numeric vtype.
                    if (ABConvertBusiness.ToWorkFlowType(vtype.GetHashCode()) == AbMenuWorkFlowType.Transaction)
                    {
                        foreach (DataRow dr in dsTableId.Tables[0].Rows)
                        {
                            lstQuery.Add("Delete From " + ABConvert.ToString(dr["table_name"]) + " where enterprise_id = '" + enterprise_id + "' and vid = '" + vid + "'");
                        }

                        // Tables that carry document_status are matched on id rather than vid,
                        // using the same value.
                        foreach (DataRow dr in dsTableDocumentStatus.Tables[0].Rows)
                        {
                            lstQuery.Add("Delete From " + ABConvert.ToString(dr["table_name"]) + " where enterprise_id = '" + enterprise_id + "' and id = '" + vid + "'");
                        }
                    }
                    else if (ABConvertBusiness.ToWorkFlowType(vtype.GetHashCode()) == AbMenuWorkFlowType.Masters)
                    {
                        // Master types are deleted by id from every mst_ table, because the
                        // voucher's own table is not looked up.
                        foreach (DataRow dr in dsTable.Tables[0].Rows)
                        {
                            lstQuery.Add("Delete From " + ABConvert.ToString(dr["table_name"]) + " where enterprise_id = '" + enterprise_id + "' and id = '" + vid + "'");
                        }
                    }

                    // A vtype whose workflow is neither Transaction nor Masters leaves the list
                    // empty, and the empty list is still passed here.
                    FABDataService.ExecuteMisc(data, lstQuery, DatabaseType.Online);
                }

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DeleteVoucherOnServer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs the supplied statements, such as those returned in JsonDataTableExtn, as one list
        /// on the online database without inspecting them.
        /// </summary>
        public ABServiceRetObject UpdateSyncStateToServer(List<string> lstUpdateQuery)
        {
            // A null or empty list is treated as an input error, not as a successful no-op.
            if (lstUpdateQuery == null || lstUpdateQuery.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: lstUpdateQuery");
            }

            ABServiceRetObject lRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(lRetObject, false);
                if (data == null)
                {
                    return lRetObject;
                }

                FABDataService.ExecuteMisc(data, lstUpdateQuery, DatabaseType.Online);

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateSyncStateToServer" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
