/*
 * Serves an external reporting export. It signs in a user by name and password and resolves a
 * company code to its company, enterprise and database name. It then checks that the user is
 * mapped to that company, builds one MySQL query for the requested master_type, runs it on the
 * company's online database and returns the first result table as JSON in JsonDataTable. Sign-in
 * and company lookups run against the static database with no tenant context. The final query runs
 * with the apiEData filled in along the way, so those lookups must finish first. Any failure
 * returns early with a CatchException code and a message, and exceptions are logged before the
 * same code is returned.
 */
using ABGeneral;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Runtime.Serialization.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns an ABServiceRetObject that carries either an error code with a message or, on
        /// success, the report rows serialized into JsonDataTable.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetDataForMagenta(AbMagentaDataInfo info)
        {
            // A null request is answered with CatchException, not InvalidInput, so callers see it
            // the same way as a database error.
            if (info == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.CatchException, "Invalid Input: info");
            }

            // Starts as an error result, and only its JsonDataTable is filled before it goes to
            // ReturnOK at the end; every failure path builds a new object instead of changing this
            // one.
            ABGeneral.ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.CatchException, "Error");

            try
            {
                // Collects user_id, company_id, enterprise_id and db_name as they are resolved;
                // the final GetMisc call uses it to reach the tenant's online database.
                APIExtendedData apiEData = new APIExtendedData();

                // The sign-in query gets three positional parameters in this order: user name, the
                // password as sent, and its ABConvert.EncryptPassword form.
                QueryParamML qspUserName = new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.user_name));
                QueryParamML qspPassword = new QueryParamML(ParamTypeML.String, info.password);
                QueryParamML qspEncryptedPassword = new QueryParamML(ParamTypeML.String, ABConvert.EncryptPassword(info.password));
                QueryParamML[] paramList = new QueryParamML[] { qspUserName, qspPassword, qspEncryptedPassword };

                string sqlErr = "";
                // Static database with a null context, since no company is known yet; a non-empty
                // sqlErr is returned to the caller as the message.
                DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.LoginUserCompanyID, out sqlErr, paramList);
                if (!string.IsNullOrWhiteSpace(sqlErr))
                {
                    return new ABServiceRetObject(APIReturnCode.CatchException, sqlErr);
                }

                // An empty or unusable result means no user matched, and this check keeps the
                // Rows[0] read below from running on it.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.CatchException, "Inavlid UserName or Password");
                }

                // If several rows match, only the first row's user_id is used.
                DataRow dr = ds.Tables[0].Rows[0];
                apiEData.user_id = ABConvert.ToString(dr["user_id"]);

                // The company code goes through MySqlHelper.EscapeString before it is put into the
                // literal, and a null code is searched as an empty string; only the dataset
                // validity is checked here, not sqlErr.
                ds = FABDataService.GetMisc(null, "select c.id as company_id, c.enterprise_id, e.db_name "
                    + " from ent_company c "
                    + " left outer join ent_enterprise e on e.id = c.enterprise_id "
                    + " where c.code = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(info.company_code ?? "") + "'", DatabaseType.Static, out sqlErr, true);
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.CatchException, "invalid company_code " + info.company_code);
                }

                // enterprise_id and db_name come from a left join, so a company with no enterprise
                // row still passes with those two values converted from database nulls.
                dr = ds.Tables[0].Rows[0];
                apiEData.company_id = ABConvert.ToString(dr["company_id"]);
                apiEData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                apiEData.db_name = ABConvert.ToString(dr["db_name"]);

                // Both ids are passed as Guid parameters, company first and then user, matching
                // the mapping query's expected order.
                ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.CheckUserCompanyMapping, out sqlErr, new QueryParamML(ParamTypeML.Guid, apiEData.company_id), new QueryParamML(ParamTypeML.Guid, apiEData.user_id));
                // A MapCount of zero means the user exists but is not linked to this company,
                // which is reported separately from a bad password.
                if (AbValidateData.IsNotValidDataSet(ds) || ABConvert.ToInt32(ds.Tables[0].Rows[0]["MapCount"]) == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.CatchException, "User not permitted for company_code " + info.company_code);
                }

                // The company's inventory setup is read here for its stock_valuation_method, which
                // the STOCK_DETAILS query passes to the valuation function.
                AbIInventorySetup acss = ServerStatic.GetCompanyInventorySetup(apiEData);

                bool isValidDateRange = false;
                // Both dates must parse to something other than DBMinimumDate; if either one
                // fails, neither bound is applied and isValidDateRange stays false.
                if (ABConvert.ToDateTimeFromString(info.from_date) != ABConvert.DBMinimumDate && ABConvert.ToDateTimeFromString(info.to_date) != ABConvert.DBMinimumDate)
                {
                    isValidDateRange = true;
                    // The widened values are written back into info, so every later read of
                    // from_date and to_date in the queries sees the day-start and day-end forms.
                    info.from_date = ABConvert.ToDateTime_DayStart(info.from_date);
                    info.to_date = ABConvert.ToDateTime_DayEnd(info.to_date);
                }

                string whereCondition = "";
                string sql = "";
                // Each case sets whereCondition and sql for one report shape; enum values are put
                // into the SQL through GetHashCode as numeric vtype or master_type codes.
                switch (info.master_type)
                {
                    case AbMenuMaster.Item:
                        // For this case and the other master and document cases that check it, a
                        // non-empty lastUpdatedat wins over the date range and sets a lower bound
                        // on updated_at only, for incremental pulls.
                        if (!string.IsNullOrWhiteSpace(info.lastUpdatedat))
                        {
                            whereCondition += " and i.updated_at >= '" + ABConvert.ToDateTimeFromString(info.lastUpdatedat).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        else if (isValidDateRange)
                        {
                            whereCondition += " and i.updated_at >= '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            whereCondition += " and i.updated_at <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }

                        // opening_value and opening_qty add receipts (ri_tag 0) and subtract
                        // issues for opening-stock entries; receiving 10 at 5 and issuing 4 at 5
                        // gives a value of 30 and a quantity of 6. The 0.1 literal is a decimal,
                        // so the column can hold the fractional rate that is computed after the
                        // query.
                        sql = " select i.company_id, i.id as item_id, i.name as item_name, i.code as item_alias, ent_company.company_name, '' as branch_name, mst_item_category.name as category, '' as subcategory, "
                            + " mst_item_group.name as ig_1, parent_group.name as ig_2, mst_brand.name as ig_3, '' as ig_4, '' as ig_5, '' as ig_6, '' as ig_7, '' as ig_8, '' as ig_9, '' as ig_10, "
                            + " (select sum(case when ri_tag = 0 then qty * effective_rate else -(qty * effective_rate) end) from et_stock st where item_id = i.id and st.vtype = " + AbMenuMaster.Item_OPENING.GetHashCode() + ") as opening_value, "
                            + " (select sum(case when ri_tag = 0 then qty else -qty end) from et_stock st where item_id = i.id and st.vtype = " + AbMenuMaster.Item_OPENING.GetHashCode() + ") as opening_qty, "
                            + " i.udf1 as im_1, i.udf2 as im_2, i.udf3 as im_3, i.udf4 as im_4, i.udf5 as im_5, '' as im_6, '' as im_7, '' as im_8, '' as im_9, '' as im_10, '' as im_11, '' as im_12, '' as im_13, '' as im_14, '' as im_15, "
                            + " i.updated_at as last_updated_on, i.barcode as part_no, 0.1 as opening_rate, "
                            + " (select rate from tr_invoice_detail where company_id = '" + apiEData.company_id + "' and item_id = i.id and vtype = " + AbMenuMaster.SALES_INVOICE.GetHashCode() + " order by updated_at desc limit 1) as sales_price, "
                            + " (select rate from tr_invoice_detail where company_id = '" + apiEData.company_id + "' and item_id = i.id and vtype = " + AbMenuMaster.PURCHASE_INVOICE.GetHashCode() + " order by updated_at desc limit 1) as cost_price "
                            + " from mst_item i "
                            + " left outer join mst_item_group on mst_item_group.id = i.group_id "
                            + " left outer join mst_item_group parent_group on parent_group.id = mst_item_group.parent_id "
                            + " left outer join mst_brand on mst_brand.id = i.brand_id "
                            + " left outer join mst_item_category on mst_item_category.id = i.item_category_id "
                            + " left outer join ent_company on ent_company.id = i.company_id "
                            + " where i.enterprise_id = '" + apiEData.enterprise_id + "' and i.company_id = '" + apiEData.company_id + "' "
                            + whereCondition
                            + " order by i.name ";
                        break;

                    case AbMenuMaster.Customer:
                    case AbMenuMaster.Vendor:
                        // Customers and vendors share mst_party, and this query does not filter on
                        // master_type, so both cases return every party of the company;
                        // customer_type labels each row from its own master_type.
                        if (!string.IsNullOrWhiteSpace(info.lastUpdatedat))
                        {
                            whereCondition += " and c.updated_at >= '" + ABConvert.ToDateTimeFromString(info.lastUpdatedat).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        else if (isValidDateRange)
                        {
                            whereCondition += " and c.updated_at >= '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            whereCondition += " and c.updated_at <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }

                        sql = " select c.company_id, c.id as customer_id, c.name as customer_name, c.code as customer_alias, "
                            + " (case when c.master_type = " + AbMenuMaster.Customer.GetHashCode() + " then 'Customer' when c.master_type = " + AbMenuMaster.Vendor.GetHashCode() + " then 'Vendor' else '' end) as customer_type, "
                            + " c.billing_address as address, c.billing_pin as pincode, c.billing_email as email, "
                            + " c.billing_phone as mobileno, c.billing_phone as phoneno, c.billing_phone as whatsappno, c.contact_person as owner, s.name as salesperson_name, reporting_to.name as accountmanager, c.credit_limit as creditvalue, c.max_credit_days as creditdays, "
                            + " c.gst as gstno, c.pan as panno, (select min(vdate) from tr_invoice where party_id = c.id and vtype = " + AbMenuMaster.SALES_INVOICE.GetHashCode() + ") as associationday, "
                            + " '' as branch_name, c.updated_at as last_updated_on, ent_company.company_name, c.billing_country as country, mst_state.name as state, mst_city.name as city, mst_territory.name as area, '' as district, '' as continent, '' as subcontinent,  "
                            + " c.udf1 as cm_1, c.udf2 as cm_2, c.udf3 as cm_3, c.udf4 as cm_4, c.udf5 as cm_5, '' as cm_6, '' as cm_7, '' as cm_8, '' as cm_9, '' as cm_10, '' as cm_11, '' as cm_12, '' as cm_13, '' as cm_14, '' as cm_15, "
                            + " mst_ledger.name as cg_1, mst_ledger_group.name as cg_2, g2.name as cg_3, '' as cg_4, '' as cg_5, '' as cg_6, '' as cg_7, '' as cg_8, '' as cg_9, '' as cg_10, "
                            + " (select sum(case when debit_credit = 0 then amount else -amount end) from et_transaction_master where party_id is not null and party_id = c.id and vdate < '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "') as ledgeropening, "
                            + " (select sum(case when debit_credit = 0 then amount else -amount end) from et_transaction_master where party_id is not null and party_id = c.id and vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "') as ledgerclosing "
                            + " from mst_party c "
                            + " left outer join mst_sales_executive s on s.id = c.sales_executive_id "
                            + " left outer join mst_sales_executive reporting_to on reporting_to.id = s.reporting_to_id "
                            + " left outer join mst_party_category on mst_party_category.id = c.party_category_id "
                            + " left outer join mst_territory on mst_territory.id = c.territory_id "
                            + " left outer join ent_company on ent_company.id = c.company_id "
                            + " left outer join mst_state on mst_state.id = c.billing_state_id "
                            + " left outer join mst_city on mst_city.id = c.billing_city_id "
                            + " left outer join mst_ledger on mst_ledger.id = c.under_ledger_id "
                            + " left outer join mst_ledger_group on mst_ledger_group.id = mst_ledger.under_ledger_group_id "
                            + " left outer join mst_ledger_group g2 on g2.id = mst_ledger_group.parent_id "
                            + " where c.enterprise_id = '" + apiEData.enterprise_id + "' "
                            + " and c.company_id = '" + apiEData.company_id + "'  "
                            + whereCondition
                            + " order by c.name ";
                        break;

                    case AbMenuMaster.BILL_OUTSTANDING_REPORT:
                        // Outstanding is reported as of to_date only, so just an upper bound on
                        // vdate is added, and lastUpdatedat is not used here.
                        if (isValidDateRange)
                        {
                            whereCondition += " and OS.vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }

                        // Amount_Pending is debits minus credits and Amount_Received is the
                        // credits alone, per bill; a bill with a 1000 debit and a 400 credit shows
                        // 600 pending and 400 received.
                        sql = " Select OS.company_id, OS.bill_id as MasterID, OS.bill_no as Billno, OS.bill_date as BillDate, mst_p_sp.id as CustomerID, mst_p_sp.name as customer_name, b.bill_amount as BillAmount, b.due_date as DueDate, "
                            + " Sum(Case OS.debit_credit When 0 then OS.amount Else - OS.amount End) as Amount_Pending, "
                            + " Sum(Case OS.debit_credit When 1 then OS.amount Else 0 End) as Amount_Received "
                            + " From et_bill_outstanding OS "
                            + " LEFT OUTER JOIN tr_invoice b ON b.ID = OS.bill_id "
                            + " left outer join mst_location on mst_location.id = b.branch_id "
                            + " LEFT OUTER JOIN mst_party ON mst_party.id = OS.party_id "
                            + " LEFT OUTER JOIN mst_party parent_party ON parent_party.id = mst_party.under_party_id "
                            + " LEFT OUTER JOIN mst_party mst_p_sp ON mst_p_sp.id = (case when ifnull(mst_party.is_subparty,0) = 0 then mst_party.id else parent_party.id end) "
                            + " Where OS.enterprise_id = '" + apiEData.enterprise_id + "' "
                            + " and OS.company_id = '" + apiEData.company_id + "' " + whereCondition + " "
                            + " Group by OS.company_id, OS.bill_id, OS.bill_no, OS.bill_date, mst_p_sp.id, mst_p_sp.name, b.bill_amount, b.due_date "
                            + " Order by customer_name, OS.bill_date, OS.bill_no ";
                        break;

                    case AbMenuMaster.STOCK_DETAILS:
                        // Stock is a position as of to_date, so only an upper bound applies and
                        // lastUpdatedat is ignored.
                        if (isValidDateRange)
                        {
                            whereCondition += " and st.vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        // This filter on approval_status is appended whether or not a date range
                        // was given.
                        whereCondition += " And st.approval_status IN (1) ";

                        // The outer select turns each grouped quantity into values, and a null
                        // Rate counts as 0; both value columns use the same expression, so a Qty
                        // of 12 at Rate 5 gives 60 in each.
                        sql = " select A.*, A.Qty * ifnull(A.Rate, 0) as TaxpaidValue, A.Qty * ifnull(A.Rate, 0) as TaxlessValue "
                            + " from "
                            + " (select st.company_id, st.Item_ID, mst_item.name as item_name, st.Warehouse_Id as godown_id, mst_warehouse.name as Godown_Name, "
                            + " b.batch_no as batch_id, b.batch_no as batch_name, b.expiry_date as batch_expiry, b.manufacturing_date as batch_mfg, b.batch_no as batch_tracking_no, "
                            + " sum(case when st.ri_tag = 0 then ifnull(b.qty, st.qty) else -ifnull(b.qty, st.qty) end) as Qty, "
                            + " GetStockValuationFinal('" + apiEData.enterprise_id + "', '" + apiEData.company_id + "', st.item_id, '', '', st.Warehouse_Id, '', 0, '" + Guid.Empty + "', '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "', " + acss.stock_valuation_method.GetHashCode() + ", 0, sum(case when st.ri_tag = 0 then ifnull(b.qty, st.qty) else -ifnull(b.qty, st.qty) end)) as Rate "
                            + " from et_stock st "
                            + " left outer join mst_item on mst_item.id = st.item_id "
                            + " left outer join mst_warehouse on mst_warehouse.id = st.Warehouse_Id "
                            + " left outer join et_batch b on b.detail_id = st.detail_id "
                            + " where st.enterprise_id = '" + apiEData.enterprise_id + "' and st.company_id = '" + apiEData.company_id + "' " + whereCondition
                            + " group by st.company_id, st.item_id, mst_item.name, st.Warehouse_Id, mst_warehouse.name, b.batch_no, b.expiry_date, b.manufacturing_date "
                            + " ) as A ";
                        break;

                    case AbMenuMaster.SALES_INVOICE:
                    case AbMenuMaster.SALES_INVOICE_RETURN:
                    case AbMenuMaster.SALES_CREDIT_NOTE:
                    case AbMenuMaster.SALES_DEBIT_NOTE:
                    case AbMenuMaster.PURCHASE_INVOICE:
                    case AbMenuMaster.PURCHASE_DEBIT_NOTE:
                    case AbMenuMaster.PURCHASE_CREDIT_NOTE:
                    case AbMenuMaster.PURCHASE_INVOICE_RETURN:

                        // The incremental filter uses updated_at, but the date range filters on
                        // the voucher date vdate.
                        if (!string.IsNullOrWhiteSpace(info.lastUpdatedat))
                        {
                            whereCondition += " and i.updated_at >= '" + ABConvert.ToDateTimeFromString(info.lastUpdatedat).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        else if (isValidDateRange)
                        {
                            whereCondition += " and i.vdate >= '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            whereCondition += " and i.vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }


                        // The case list covers eight document types, but the query is limited to
                        // the single vtype that was requested; codes without a label in this CASE,
                        // such as the purchase notes, get an empty document_type.
                        sql = " select i.company_id, (case i.vtype when " + AbMenuMaster.SALES_INVOICE.GetHashCode()
                            + " then 'Sales' when " + AbMenuMaster.PURCHASE_INVOICE.GetHashCode() + " then 'Purchase' when " + AbMenuMaster.SALES_CREDIT_NOTE.GetHashCode() + " then 'Credit Note' when " + AbMenuMaster.SALES_DEBIT_NOTE.GetHashCode() + " then 'Debit Note' "
                            + " when " + AbMenuMaster.SALES_INVOICE_RETURN.GetHashCode() + " then 'Sales Return' when " + AbMenuMaster.PURCHASE_INVOICE_RETURN.GetHashCode() + " then 'Purchase Return' else '' end) as document_type, "
                            + " i.vtype as voucher_type, i.id as master_id, i.vno as billno, i.vdate as billdate, i.party_id as Billto_customer_ID, i.party_id as Shipto_customer_ID, i.ref_no as referenceno, i.ref_date as reference_date, mst_party.billing_pin as Billto_Pincode, mst_party.shipping_pin as Shipto_Pincode, "
                            + " cost_center.id as costcenter_id, cost_center.name as costcenter_name, det.item_id, mst_item.name as item_name, det.qty, det.mrp, det.misc1_value as discount, i.bill_amount, "
                            + " det.amount, det.taxable as taxlessvalue, det.taxable + det.tax_amount as taxpaidvalue, det.tax_amount as tax, det.cess_rate, det.cess_amount, det.state_cess_rate, det.state_cess_amount, "
                            + " mst_sales_executive.name as inv_salesperson_name, det_sales_man.name as itm_salesperson_name, mst_location.name as branch_name, det.warehouse_id as goodwn_id, mst_warehouse.name as godown_name, i.updated_at as last_updated_on, ent_company.company_name, "
                            + " b.batch_no as batch_id, b.batch_no as batch_name, b.expiry_date as batch_expiry, b.manufacturing_date as batch_mfg, b.batch_no as batch_tracking_no, i.other_expense as expense, tr_linkage.parent_vno as so_po_number, st.cost_price as cogs, "
                            + " (select vno from tr_linkage cr_note where parent_detail_id = det.id and vtype in (" + AbMenuMaster.SALES_CREDIT_NOTE.GetHashCode() + ", " + AbMenuMaster.PURCHASE_CREDIT_NOTE.GetHashCode() + ") limit 1) as cn "
                            + " from tr_invoice i "
                            + " left outer join mst_party on mst_party.id = i.party_id "
                            + " left outer join tr_invoice_detail det on det.vid = i.id "
                            + " left outer join mst_item on mst_item.id = det.item_id "
                            + " left outer join mst_tax_code on mst_tax_code.id = det.tax_id "
                            + " left outer join mst_sales_executive on mst_sales_executive.id = i.salesman_id "
                            + " left outer join mst_sales_executive det_sales_man on det_sales_man.id = det.salesman_id "
                            + " left outer join mst_location on mst_location.id = i.branch_id "
                            + " left outer join mst_warehouse on mst_warehouse.id = det.warehouse_id "
                            + " left outer join mst_ledger_attributes cost_center on cost_center.id = i.ledger_attribute1_id "
                            + " left outer join ent_company on ent_company.id = i.company_id "
                            + " left outer join et_batch b on b.detail_id = det.id "
                            + " left outer join tr_linkage on tr_linkage.detail_id = det.id "
                            + " left outer join et_stock st on st.detail_id = det.id "
                            + " where i.enterprise_id = '" + apiEData.enterprise_id + "' and i.company_id = '" + apiEData.company_id + "' "
                            + " and i.vtype in (" + info.master_type.GetHashCode() + ") " + whereCondition
                            + " order by i.vdate, i.vno ";
                        break;

                    case AbMenuMaster.PURCHASE_ORDER:
                    case AbMenuMaster.SALES_ORDER:
                        if (!string.IsNullOrWhiteSpace(info.lastUpdatedat))
                        {
                            whereCondition += " and o.updated_at >= '" + ABConvert.ToDateTimeFromString(info.lastUpdatedat).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        else if (isValidDateRange)
                        {
                            whereCondition += " and o.vdate >= '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            whereCondition += " and o.vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }

                        // Orders return most of the invoice query's column names, with constants
                        // in the columns orders lack (cost center, godown, expense, cogs, cn),
                        // plus order_amount in place of bill_amount.
                        sql = " select o.company_id, (case o.vtype when " + AbMenuMaster.SALES_ORDER.GetHashCode() + " then 'Sales Order' when " + AbMenuMaster.PURCHASE_ORDER.GetHashCode() + " then 'Purchase Order' else '' end) as document_type, "
                            + " o.vtype as voucher_type, o.id as master_id, o.vno as billno, o.vdate as billdate, o.party_id as Billto_customer_ID, o.party_id as Shipto_customer_ID, o.ref_no as referenceno, o.ref_date as reference_date, mst_party.billing_pin as Billto_Pincode, mst_party.shipping_pin as Shipto_Pincode, "
                            + " null as costcenter_id, '' as costcenter_name, det.item_id, mst_item.name as item_name, det.qty, det.mrp, det.misc1_value as discount, det.taxable as taxlessvalue, det.taxable + det.tax_amount as taxpaidvalue, det.tax_amount as tax, "
                            + " mst_sales_executive.name as inv_salesperson_name, det_sales_man.name as itm_salesperson_name, mst_location.name as branch_name, null as goodwn_id, '' as godown_name, o.updated_at as last_updated_on, ent_company.company_name, "
                            + " b.batch_no as batch_id, b.batch_no as batch_name, b.expiry_date as batch_expiry, b.manufacturing_date as batch_mfg, b.batch_no as batch_tracking_no, 0 as expense, '' as so_po_number, 0 as cogs, '' as cn,"
                            + " o.bill_amount as order_amount, det.amount "
                            + " from tr_order o "
                            + " left outer join mst_party on mst_party.id = o.party_id "
                            + " left outer join tr_order_detail det on det.vid = o.id "
                            + " left outer join mst_item on mst_item.id = det.item_id "
                            + " left outer join mst_tax_code on mst_tax_code.id = det.tax_id "
                            + " left outer join mst_sales_executive on mst_sales_executive.id = o.salesman_id "
                            + " left outer join mst_sales_executive det_sales_man on det_sales_man.id = det.salesman_id "
                            + " left outer join mst_location on mst_location.id = o.branch_id "
                            + " left outer join ent_company on ent_company.id = o.company_id "
                            + " left outer join et_batch b on b.detail_id = det.id "
                            + " left outer join tr_linkage on tr_linkage.detail_id = det.id "
                            + " left outer join et_stock st on st.detail_id = det.id "
                            + " where o.enterprise_id = '" + apiEData.enterprise_id + "' and o.company_id = '" + apiEData.company_id + "' "
                            + " and o.vtype in (" + info.master_type.GetHashCode() + ") " + whereCondition
                            + " order by o.vdate, o.vno ";
                        break;

                    case AbMenuMaster.RECEIPT:
                    case AbMenuMaster.PAYMENT:
                        if (!string.IsNullOrWhiteSpace(info.lastUpdatedat))
                        {
                            whereCondition += " and tr_payment.updated_at >= '" + ABConvert.ToDateTimeFromString(info.lastUpdatedat).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }
                        else if (isValidDateRange)
                        {
                            whereCondition += " and tr_payment.vdate >= '" + ABConvert.ToDateTimeFromString(info.from_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            whereCondition += " and tr_payment.vdate <= '" + ABConvert.ToDateTimeFromString(info.to_date).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                        }

                        // Returns every tr_payment column plus resolved names, with one row per
                        // bill adjusted through et_bill_outstanding, or a single row with null
                        // bill columns when nothing is adjusted.
                        sql = " Select tr_payment.*, mst_location.name as branch_name, mst_document_category.name as category_name, mst_document_category.default_print_format_id, mst_party.name as party_name, mst_cash_bank.name as cash_bank_name, L1.name as ledger_attribute1_name, L2.name as ledger_attribute2_name, l3.name as ledger_attribute3_name, "
                            + " L4.name as ledger_attribute4_name, L5.name as ledger_attribute5_name, mst_bank.name as bank_ref_name, tds_ledger.name as tds_gl_name, mst_sales_executive.name as salesman_name, mst_agent_broker.name as agent_name, mst_party.tds_applicable, mst_party.gst_based_tds, "
                            + " det.cur_amount as adjust_now, det.debit_credit, "
                            + " (case when tr_invoice.id is not null then tr_invoice.vno else det.bill_no end) as bill_no, "
                            + " (case when tr_invoice.id is not null then tr_invoice.vdate else det.bill_date end) as bill_date, "
                            + " ifnull(tr_invoice.bill_amount, (select sum(amount_lc) from tr_journal_detail where vid = det.bill_id and debit_credit = 0)) as bill_amount "
                            + " From tr_payment "
                            + " LEFT OUTER JOIN mst_location on mst_location.id = tr_payment.branch_id "
                            + " LEFT OUTER JOIN mst_document_category on mst_document_category.id = tr_payment.category_id "
                            + " LEFT OUTER JOIN mst_bank on mst_bank.id = tr_payment.bank_ref_id "
                            + " LEFT OUTER JOIN mst_party on mst_party.id = tr_payment.party_id "
                            + " LEFT OUTER JOIN mst_ledger mst_cash_bank on mst_cash_bank.id = tr_payment.cash_bank_id "
                            + " LEFT OUTER JOIN mst_ledger_attributes L1 ON L1.id = tr_payment.ledger_attribute1_id "
                            + " LEFT OUTER JOIN mst_ledger_attributes L2 ON L2.id = tr_payment.ledger_attribute2_id "
                            + " LEFT OUTER JOIN mst_ledger_attributes L3 ON L3.id = tr_payment.ledger_attribute3_id "
                            + " LEFT OUTER JOIN mst_ledger_attributes L4 ON L4.id = tr_payment.ledger_attribute4_id "
                            + " LEFT OUTER JOIN mst_ledger_attributes L5 ON L5.id = tr_payment.ledger_attribute5_id "
                            + " LEFT OUTER JOIN mst_ledger tds_ledger on tds_ledger.id = tr_payment.tds_gl_id "
                            + " LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = tr_payment.salesman_id "
                            + " LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = tr_payment.agent_id "
                            + " LEFT OUTER JOIN et_bill_outstanding det on det.vid = tr_payment.id "
                            + " LEFT OUTER JOIN tr_invoice on tr_invoice.id = det.bill_id "
                            + " where tr_payment.enterprise_id = '" + apiEData.enterprise_id + "' and tr_payment.company_id = '" + apiEData.company_id + "' "
                            + " and tr_payment.vtype in (" + info.master_type.GetHashCode() + ") " + whereCondition
                            + " order by tr_payment.vdate, tr_payment.vno ";
                        break;
                }

                // This is the only query run against the online database, using apiEData so that
                // it reaches the company's own db_name.
                ds = FABDataService.GetMisc(apiEData, sql, DatabaseType.Online, out sqlErr, true);
                if (!string.IsNullOrWhiteSpace(sqlErr))
                {
                    return new ABServiceRetObject(APIReturnCode.CatchException, sqlErr);
                }

                // An empty result is still a success: it returns OK with a message and no
                // JsonDataTable.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "No result found");
                }

                // opening_rate is average cost, value divided by quantity; an opening value of 500
                // over 20 units gives 25, and zero quantity sets 0 instead of dividing.
                if (info.master_type == AbMenuMaster.Item)
                {
                    foreach (DataRow dr2 in ds.Tables[0].Rows)
                    {
                        if (ABConvert.ToDouble(dr2["opening_qty"]) != 0)
                        {
                            dr2["opening_rate"] = ABConvert.ToDouble(dr2["opening_value"]) / ABConvert.ToDouble(dr2["opening_qty"]);
                        }
                        else
                        {
                            dr2["opening_rate"] = 0;
                        }
                    }
                }

                // Only the first table of the dataset is serialized.
                result.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(result);
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method before a CatchException result
                // is returned that carries the method name and the message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.CatchException, "API: GetDataForMagenta" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
