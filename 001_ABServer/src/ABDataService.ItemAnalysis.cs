/*
 * Three service entry points of the partial ABDataService share the same pattern. Each first
 * obtains APIExtendedData from a return object that starts as Error "Error", and returns that
 * object unchanged when no extended data is available. GetItemAnalysis runs a main item query plus
 * optional breakdown queries, chosen by company and item settings, and flattens the results into a
 * three-column table sent back as JSON. GetLookupInfo first tries to decode a weigh-scale barcode,
 * then runs an ordered list of lookup strategies and returns the first one that fails or finds
 * data. SaveUpdate_ItemUnit only forwards to FABDataService; in all three methods, exceptions
 * raised inside the try are logged and turned into an Error result that names the method.
 */
using System;
using ABGeneral;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Builds the item analysis as rows of (group_name, description, value); the numeric prefix
        /// on each group name ("1." to "6.") keeps the groups in a fixed order. A null item_id is a
        /// validation failure, but vdate is not checked here and goes straight into the queries as
        /// a Date parameter.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetItemAnalysis(string item_id, string vdate)
        {

            if (item_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : item_id");
            }
            // An id that converts to Guid.Empty gets OK with an empty message and no
            // JsonDataTable, so callers see an empty success rather than an error.
            if (ABGeneral.ABConvert.ToGuid(item_id) == Guid.Empty)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.OK, "");
            }         

            // This object is what gets returned when extended data is missing; on success its
            // JsonDataTable is filled and it is passed to ReturnOK.
            ABGeneral.ABServiceRetObject obj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");
         
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(obj);
            if (extended_data == null)
            {
                return obj;
            }

            // Both setup objects are read outside the try block, so an exception from these calls
            // is not caught by this method's handler.
            ABGeneral.AbICompanyGeneralSetup company_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);
            ABGeneral.AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(extended_data);   

            try
            {                
                string query;
                string branch_filter;

                // The parent-company list is pasted into the main query text through a
                // ReplaceInQuery parameter, not bound as a value.
                string companies = FABDataService.GetRecursiveParentCompany(extended_data, company_setup.parent_company_id);
                
                // All three columns are untyped, so every value, numeric or not, is stored as the
                // string from ABConvert.ToString.
                DataTable dtTable = new DataTable();
                dtTable.Columns.Add("group_name");
                dtTable.Columns.Add("description");
                dtTable.Columns.Add("value");
                DataRow dr = null;               

                // GetHashCode on these enum values is what puts their numeric value into the SQL
                // text. branch_filter uses the alias st and feeds the main, location, warehouse
                // and serial queries. po_branch_filter uses the alias b and is used only by the
                // batch query.
                branch_filter = " and st.approval_status = " + ABGeneral.AbApprovalStatus.Approved.GetHashCode() + " ";
                string po_branch_filter = " and b.approval_status = " + ABGeneral.AbApprovalStatus.Approved.GetHashCode() + " ";
                // The two branches express the same "with_jobber is null or zero" test, in MySQL
                // syntax online and in Access-style syntax in MDB mode. po_branch_filter gets no
                // jobber condition at all.
                if (!ABGeneral.offlineparameters.isMDBDataModeforService())
                {
                    branch_filter += " and ifnull(st.with_jobber, 0) = 0 ";
                }
                else
                {
                    branch_filter += " and val(st.with_jobber & '') = 0 ";
                }
                // Only in multi-location mode do both filters drop branches listed for this user,
                // with the branch-wise access type, in con_user_permission_data_skip.
                if (ServerStatic.GetCompanyGeneralSetup(extended_data).is_multi_location == true)
                {
                    branch_filter = branch_filter + " and st.branch_id not in (select master_id from con_user_permission_data_skip where company_id = '" + extended_data.company_id + "' and type = " + ABGeneral.AbDataAccessRight.BranchWiseAccess.GetHashCode() + " and user_id = '" + extended_data.user_id + "') ";
                    po_branch_filter = po_branch_filter + " and b.branch_id not in (select master_id from con_user_permission_data_skip where company_id = '" + extended_data.company_id + "' and type = " + ABGeneral.AbDataAccessRight.BranchWiseAccess.GetHashCode() + " and user_id = '" + extended_data.user_id + "') ";
                }
                DataSet ds;

                // The out parameter query carries error text: a non-blank value aborts with Error
                // and that text, and a dataset with no rows gives RowNotFound.
                ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                  DataAccess.GetQuerySubType.GetItemAnalysis, out query,
                  new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                  new QueryParamML(ParamTypeML.Guid, item_id),
                  new QueryParamML(ParamTypeML.ReplaceInQuery, companies),
                  new QueryParamML(ParamTypeML.Date, vdate),
                  new QueryParamML(ParamTypeML.ReplaceInQuery, branch_filter));

                if (!string.IsNullOrWhiteSpace(query))
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, query);
                }

                if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.RowNotFound, "Item info not found");
                }

                // Only the first row of the first table is used; every later section reads its
                // item-level flags from this row.
                DataRow ITEM_ROW = ds.Tables[0].Rows[0];

                // item row 1
                ABGeneral.ABUnitOption separate_pack_unit = (ABGeneral.ABUnitOption)ABGeneral.ABConvert.ToInt32(ITEM_ROW["Separate_pack_unit"]);
                // separate_pack_unit decides how many rows group 1 has. Pack adds pack unit and
                // stock-vs-pack (5 rows), GPack adds those plus grand pack unit and pack-vs-gpack
                // (7 rows), and any other value gives only stock unit and the two last rates (3
                // rows).
                string group_nme = "1.Item Info";
                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Stock Unit";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["stock_unit_name"]);
                dtTable.Rows.Add(dr);                
                if (separate_pack_unit == ABGeneral.ABUnitOption.Pack || separate_pack_unit == ABGeneral.ABUnitOption.GPack)
                {
                    dr = dtTable.NewRow();
                    dr["group_name"] = group_nme;
                    dr["description"] = "Pack Unit";
                    dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["pack_unit_name"]);
                    dtTable.Rows.Add(dr);

                    dr = dtTable.NewRow();
                    dr["group_name"] = group_nme;
                    dr["description"] = "Stock Vs Pack";
                    dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["stock_vs_pack"]);
                    dtTable.Rows.Add(dr);
                }
                if (separate_pack_unit == ABGeneral.ABUnitOption.GPack)
                {
                    dr = dtTable.NewRow();
                    dr["group_name"] = group_nme;
                    dr["description"] = "Grand Pack Unit";
                    dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["gpack_unit_name"]);
                    dtTable.Rows.Add(dr);

                    dr = dtTable.NewRow();
                    dr["group_name"] = group_nme;
                    dr["description"] = "Pack Vs GPack";
                    dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["pack_vs_gpack"]);
                    dtTable.Rows.Add(dr);
                }
                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Last Sales Rate";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["last_sales_rate"]);
                dtTable.Rows.Add(dr);

                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Last Purchase Rate";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["last_purchase_rate"]);
                dtTable.Rows.Add(dr);

                // item row 2
                group_nme = "2.Item Balance";
                // Total in, total out and balance come straight from the main query row; this
                // method does no arithmetic on them.
                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Total In";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["total_in"]);
                dtTable.Rows.Add(dr);
                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Total Out";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["total_out"]);
                dtTable.Rows.Add(dr);
                dr = dtTable.NewRow();
                dr["group_name"] = group_nme;
                dr["description"] = "Item Balance";
                dr["value"] = ABGeneral.ABConvert.ToString(ITEM_ROW["item_balance"]);
                dtTable.Rows.Add(dr);

                // all pending orders
                ds = FABDataService.GetMisc(extended_data, "select vtype, sum(PendingQty) as PendingQty " +
                   " from (" +
                   " select det.vtype,  det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype in (" + ABGeneral.AbMenuMaster.Order.GetHashCode() + ", " + ABGeneral.AbMenuMaster.Job.GetHashCode() + ", " + ABGeneral.AbMenuMaster.LabourJob.GetHashCode() + ", " + ABGeneral.AbMenuMaster.SalesRecurringVoucher.GetHashCode() + ")),0) as PendingQty " +
                   " from tr_order_detail det " +
                   " where det.enterprise_id = '" + extended_data.enterprise_id + "'  and det.company_id = '" + extended_data.company_id + "' and det.vtype in (" + ABGeneral.AbMenuMaster.SalesOrder.GetHashCode() + ", " + ABGeneral.AbMenuMaster.PurchaseOrder.GetHashCode() + ")  and det.item_id = '" + item_id + "'  " +
                   " ) as A  Group By vtype ",
                   ABGeneral.DatabaseType.Online, out query, true);
                // The pending-order query sums, per order line, the ordered qty minus the qty
                // already linked through order, job, labour-job or sales-recurring links, grouped
                // by sales or purchase order type. For example, a sales order line of 10 with
                // links of 4 gives 6. That query applies no date or branch filter, its query text
                // is not checked, and an invalid dataset simply adds no rows.
                if ( ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false )
                {                
                    foreach (DataRow drw in ds.Tables[0].Rows)
                    {
                        dr = dtTable.NewRow();
                        dr["group_name"] = group_nme;
                        // The rows stay under "2.Item Balance" because group_nme was not changed.
                        // Any vtype other than SalesOrder is labelled "Pending PO"; the query only
                        // returns sales and purchase order types.
                        dr["description"] = ABGeneral.ABConvert.ToInt32(drw["vtype"]) == ABGeneral.AbMenuMaster.SalesOrder.GetHashCode() ? "Pending SO" : "Pending PO";
                        dr["value"] = ABGeneral.ABConvert.ToString(drw["PendingQty"]);
                        dtTable.Rows.Add(dr);
                    }
                }

                // location balance
                if (ServerStatic.GetCompanyGeneralSetup(extended_data).is_multi_location == true)
                {
                    // The location breakdown runs only for multi-location companies and reuses
                    // branch_filter; an invalid dataset adds nothing.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                      DataAccess.GetQuerySubType.GetItemAnalysis_LocationWiseBalance, out query,
                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                      new QueryParamML(ParamTypeML.Guid, item_id),
                      new QueryParamML(ParamTypeML.Date, vdate),
                      new QueryParamML(ParamTypeML.ReplaceInQuery, branch_filter));

                    if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false)
                    {                        
                        foreach (DataRow drw in ds.Tables[0].Rows)
                        {                            
                            dr = dtTable.NewRow();
                            dr["group_name"] = "3.Location wise balance";
                            dr["description"] = ABGeneral.ABConvert.ToString(drw["location_name"]);
                            dr["value"] = ABGeneral.ABConvert.ToString(drw["balance"]);
                            dtTable.Rows.Add(dr);
                        }
                    }
                }


                // warehouse wise balance
                if (inventory_setup.manage_warehouse_option != ABGeneral.ABWarehouseOption.None)
                {
                    // The warehouse breakdown runs whenever the warehouse option is anything but
                    // None.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                      DataAccess.GetQuerySubType.GetItemAnalysis_WarehouseWiseBalance, out query,
                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                      new QueryParamML(ParamTypeML.Guid, item_id),
                      new QueryParamML(ParamTypeML.Date, vdate),
                      new QueryParamML(ParamTypeML.ReplaceInQuery, branch_filter));

                    if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false)
                    {                        
                        foreach (DataRow drw in ds.Tables[0].Rows)
                        {
                          
                            dr = dtTable.NewRow();
                            dr["group_name"] = "4.Warehouse wise balance";
                            dr["description"] = ABGeneral.ABConvert.ToString(drw["warehouse_name"]);
                            dr["value"] = ABGeneral.ABConvert.ToString(drw["balance"]);
                            dtTable.Rows.Add(dr);
                        }
                    }
                }

                // batch wise balance
                if (inventory_setup.batch_wise_inventory && ABGeneral.ABConvert.ToInt32(ITEM_ROW["batch_wise_inventory"]) == 1)
                {
                    // The batch breakdown needs both the company-level batch flag and the item
                    // row's batch_wise_inventory equal to 1, and it is the only query filtered
                    // with po_branch_filter.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                      DataAccess.GetQuerySubType.GetItemAnalysis_BatchWiseBalance, out query,
                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                      new QueryParamML(ParamTypeML.Guid, item_id),
                      new QueryParamML(ParamTypeML.Date, vdate),
                      new QueryParamML(ParamTypeML.ReplaceInQuery, po_branch_filter));
                    if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false)
                    {                        
                        foreach (DataRow drw in ds.Tables[0].Rows)
                        {
                            dr = dtTable.NewRow();
                            dr["group_name"] = "5.Batch wise balance";
                            // The batch number, dates, MRP and sales rate are packed into one
                            // description string, for example "B1 - MFG: x EXP: y MRP: 50 SR: 45",
                            // while the balance goes in value.
                            dr["description"] = ABGeneral.ABConvert.ToString(drw["batch_no"]) + " - MFG: " +
                              ABGeneral.ABConvert.ToString(drw["manufacturing_date"]) + " EXP: " +
                              ABGeneral.ABConvert.ToString(drw["expiry_date"]) + " MRP: " +
                              ABGeneral.ABConvert.ToString(drw["mrp"]) + " SR: " +
                              ABGeneral.ABConvert.ToString(drw["sales_rate"]);
                            dr["value"] = ABGeneral.ABConvert.ToString(drw["balance"]);                            
                            dtTable.Rows.Add(dr);
                        }
                    }
                }

                // serial wise balance
                if (inventory_setup.item_serialno_required && ABGeneral.ABConvert.ToInt32(ITEM_ROW["serial_tracking"]) == 1)
                {
                    // The serial breakdown needs both item_serialno_required in setup and
                    // serial_tracking equal to 1 on the item row.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                      DataAccess.GetQuerySubType.GetItemAnalysis_SerialWiseBalance, out query,
                      new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                      new QueryParamML(ParamTypeML.Guid, item_id),
                      new QueryParamML(ParamTypeML.Date, vdate),
                      new QueryParamML(ParamTypeML.ReplaceInQuery, branch_filter));
                    if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false)
                    {                        
                        foreach (DataRow drw in ds.Tables[0].Rows)
                        {
                            dr = dtTable.NewRow();
                            dr["group_name"] = "6.Serial wise balance";
                            // The number of serial fields joined with " - " follows the setup: 3
                            // gives "v1 - v2 - v3", 2 gives "v1 - v2", and any other count,
                            // including 0 or more than 3, shows only value_1.
                            if (inventory_setup.no_of_serial_fields == 3)
                            {
                                dr["description"] = ABGeneral.ABConvert.ToString(drw["value_1"]) + " - " + ABGeneral.ABConvert.ToString(drw["value_2"]) + " - " + ABGeneral.ABConvert.ToString(drw["value_3"]);
                            }
                            else if (inventory_setup.no_of_serial_fields == 2)
                            {
                                dr["description"] = ABGeneral.ABConvert.ToString(drw["value_1"]) + " - " + ABGeneral.ABConvert.ToString(drw["value_2"]);
                            }
                            else
                            {
                                dr["description"] = ABGeneral.ABConvert.ToString(drw["value_1"]);
                            }
                            dr["value"] = ABGeneral.ABConvert.ToString(drw["balance"]);                            
                            dtTable.Rows.Add(dr);
                        }
                    }
                }

                // The table is serialized only after every section has run, so a failure anywhere
                // above reaches the catch and no partial table is returned.
                obj.JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(dtTable);
                return ABGeneral.AbGeneralFunction.ReturnOK(obj);                
            }
            catch (Exception ex)
            {
                // The error message is prefixed with the API name and a newline so callers can
                // tell which entry point failed.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "API: GetItemAnalysis" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves a typed or scanned value to an item. lookup_value must be non-blank, and
        /// location, warehouse, vdate and vid must be non-null, though empty strings are accepted.
        /// A null parent_document_id becomes "" and a null party_id becomes the empty Guid string,
        /// because later lookups take them as strings.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetLookupInfo(string lookup_value, int vtype, string location_id, string warehouse_id, string vdate, string vid, string party_id, bool is_return, string parent_document_id, ABGeneral.ABPaymentStageOption payment_stage)
        {
            ABGeneral.ABServiceRetObject obj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");

            if (string.IsNullOrWhiteSpace(lookup_value))
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : lookup_value");
            }
            if (location_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : location_id");
            }
            if (warehouse_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : warehouse_id");
            }
            if (vdate == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : vdate");
            }
            if (vid == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ValidationFailed, "Invalid Input : vid");
            }

            if (parent_document_id == null)
            {
                parent_document_id = "";
            }

            if (party_id == null)
            {
                party_id = Guid.Empty.ToString();
            }

            // vtype is cast straight to AbMenuMaster without a range check.
            ABGeneral.AbMenuMaster vouchertype = (ABGeneral.AbMenuMaster)vtype;
            ABGeneral.AbClauseOperations clause_opr = ABGeneral.ABConvertBusiness.ToModuleType(vouchertype);
            // A result of DonotKnow is the only case that enables the batch, multi-detail,
            // jewellery-tag and line-level barcode steps below.
            ABGeneral.AbSalesPurchase sales_purchase = ABGeneral.ABConvertBusiness.GetSalesOrPurchase(vouchertype);

            List<ABGeneral.AbIBarcode> barcode_emp_wise= new List<ABGeneral.AbIBarcode>();

            try
            {

                    
                // Unlike GetItemAnalysis, extended data and both setups are fetched inside the
                // try, so their exceptions are logged and returned as Error.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(obj);
                if (extended_data == null)
                {
                    return obj;
                }

                ABGeneral.AbICompanyGeneralSetup company_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);
                ABGeneral.AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(extended_data);

                string companies = FABDataService.GetRecursiveParentCompany(extended_data, company_setup.parent_company_id);
                // An empty-Guid location id is blanked, and any location is ignored when the
                // company is not multi-location, so later lookups get "" instead of a placeholder
                // id.
                location_id = location_id.Replace(Guid.Empty.ToString(), "");
                if ( company_setup.is_multi_location == false)
                {
                    location_id = "";
                }
                // The warehouse id is blanked the same way, and always blanked when warehouses are
                // not managed.
                warehouse_id = warehouse_id.Replace(Guid.Empty.ToString(), "");
                if (inventory_setup.manage_warehouse_option == ABGeneral.ABWarehouseOption.None)
                {
                    warehouse_id = "";
                }

                string query = string.Empty;

                // Weigh-scale decoding is tried only when all three segment lengths are non-zero
                // and the input length equals their sum. For example, lengths 5, 2 and 3 accept
                // only a 10-character value. The *_start_from positions are 1-based, hence the -1
                // before each Substring call.
                bool WS_FormatDone = false;
                double WS_TermQty = 0;
                if ((inventory_setup.weigh_scale != null) &&
                  inventory_setup.weigh_scale.code_start_length != 0 &&
                  inventory_setup.weigh_scale.integer_start_length != 0 &&
                  inventory_setup.weigh_scale.decimal_start_length != 0 &&
                  lookup_value.Length == inventory_setup.weigh_scale.code_start_length + inventory_setup.weigh_scale.integer_start_length + inventory_setup.weigh_scale.decimal_start_length)
                {
                    // incomming format is correct, next check if it exist
                    string weigh_scale_barcode = lookup_value.Substring(inventory_setup.weigh_scale.code_start_from - 1, inventory_setup.weigh_scale.code_start_length);
                    // The code segment is escaped once for MySQL and once, by doubling quotes, for
                    // the MDB form. The Query object carries both SQL texts so the data layer can
                    // run whichever matches the active mode.
                    string mysql_weigh_scale_barcode = MySql.Data.MySqlClient.MySqlHelper.EscapeString(weigh_scale_barcode);
                    string mdb_weigh_scale_barcode = weigh_scale_barcode.Replace("'", "''");
                    DataSet ds = FABDataService.GetMisc(extended_data,
                        new Query("select code from mst_item  where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "'  and ifnull(weigh_scale_barcode, '') = '" + mysql_weigh_scale_barcode + "'",
                        " select code from mst_item  where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "'  and (weigh_scale_barcode & '') = '" + mdb_weigh_scale_barcode + "'"), ABGeneral.DatabaseType.Online, out query, true);
                    if ( ABGeneral.AbValidateData.IsNotValidDataSet(ds) == false )
                    {
                        // On a match the quantity is integer part plus decimal digits over ten to
                        // the decimal length. For example, "02" and "500" with decimal length 3
                        // give 2 + 500/1000 = 2.5. lookup_value is then replaced by the item code,
                        // so the following ItemCode step searches by code.
                        WS_FormatDone = true;
                        string num = lookup_value.Substring(inventory_setup.weigh_scale.integer_start_from - 1, inventory_setup.weigh_scale.integer_start_length);
                        string deci = lookup_value.Substring(inventory_setup.weigh_scale.decimal_start_from - 1, inventory_setup.weigh_scale.decimal_start_length);
                        WS_TermQty = ABGeneral.ABConvert.ToInt32(num) + (ABGeneral.ABConvert.ToInt32(deci) / Math.Pow(10, inventory_setup.weigh_scale.decimal_start_length));
                        lookup_value = ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["code"]);
                    }
                }

                // The column order here is passed only to the ItemCode step; barcode-first mode
                // swaps it to barcode, code.
                string return_heads = " mst_item.code, mst_item.barcode ";

                // Steps are tried in list order and the first hit wins. A weigh-scale match runs
                // only the ItemCode step. A lookup_on value matching none of the five modes adds
                // no steps here, which leaves at most the line-level barcode step.
                List<DataAccess.GetQuerySubType> Steps = new List<DataAccess.GetQuerySubType>();
                if (WS_FormatDone == true)
                {
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);
                }
                else if (inventory_setup.lookup_on == ABGeneral.AbLookupOn.Code_Barcode_BatchNo_MultiDetail_JwelleryTag)
                {
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode);
                    // Batch, multi-detail and jewellery-tag searches are appended after the code
                    // and barcode searches only when sales_purchase is DonotKnow.
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag);
                    }
                }
                else if (inventory_setup.lookup_on == ABGeneral.AbLookupOn.Barcode_Code_BatchNo_MultiDetail_JwelleryTag)
                {
                    return_heads = " mst_item.barcode, mst_item.code ";
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);                    
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode);
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag);
                    }
                }
                else if (inventory_setup.lookup_on == ABGeneral.AbLookupOn.BatchNo_Code_Barcode_MultiDetail_JwelleryTag)
                {
                    // In batch-first mode the batch search leads only when allowed by
                    // sales_purchase; otherwise the list starts with the sub-item barcode.
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch);
                    }                    
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode);
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag);
                    }
                }
                else if (inventory_setup.lookup_on == ABGeneral.AbLookupOn.JwelleryTag_Code_Barcode_BatchNo_MultiDetail)
                {
                    // The jewellery-tag-first mode mirrors the batch-first mode: the tag search
                    // moves to the front and batch moves to the end of the optional group.
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag);
                    }                    
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode);
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch);
                    }
                }
                else if (inventory_setup.lookup_on == ABGeneral.AbLookupOn.MultiDetail_Code_Barcode_BatchNo_JwelleryTag)
                {
                    // The multi-detail-first mode follows the same pattern, with batch and
                    // jewellery tag trailing.
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail);
                    }                                        
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode);
                    Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode);
                    if (sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch);
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag);
                    }
                }

                // The line-level barcode search, when enabled, is always the last step and never
                // runs after a weigh-scale match.
                if (WS_FormatDone == false && sales_purchase == ABGeneral.AbSalesPurchase.DonotKnow)
                {
                    if (inventory_setup.use_line_level_barcode)
                    {
                        Steps.Add(DataAccess.GetQuerySubType.GetItemIDFromLookup_LineLevelBarcode);
                    }
                }

                // Each step replaces obj. A non-OK code stops the search at once and later steps
                // are skipped. An OK with a non-blank JsonDataTable is the hit. An OK with an
                // empty table moves on, for example from a code miss to the barcode search.
                foreach (DataAccess.GetQuerySubType query_type in Steps)
                {
                    switch (query_type)
                    {
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode:
                            obj = FABDataService.GetLookupInfo_SubItemCode(extended_data, lookup_value);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode:
                            obj = FABDataService.GetLookupInfo_ItemCode(extended_data, lookup_value, WS_FormatDone, WS_TermQty,
                                                                         vouchertype, location_id, return_heads, parent_document_id, payment_stage);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode:
                            obj = FABDataService.GetLookupInfo_ItemMappingCode(extended_data, lookup_value);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode:
                            obj = FABDataService.GetLookupInfo_Barcode(extended_data, lookup_value, vouchertype, vid, party_id, location_id, warehouse_id);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch:
                            // Only the batch step gets vdate parsed into a DateTime; the
                            // multi-detail and jewellery-tag steps receive the raw string.
                            obj = FABDataService.GetLookupInfo_Batch(extended_data, (ABGeneral.AbMenuMaster)vtype, lookup_value, location_id, warehouse_id, ABGeneral.ABConvert.ToDateTimeFromString(vdate));
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag:
                            obj = FABDataService.GetLookupInfo_JwelleryTag(extended_data, lookup_value, vdate, vid);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_LineLevelBarcode:
                            obj = FABDataService.GetLookupInfo_LineLevelBarcode(extended_data, lookup_value, party_id);
                            break;
                        case DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail:
                            obj = FABDataService.GetLookupInfo_MultiDetail(extended_data, vouchertype, lookup_value, location_id, warehouse_id, vdate, vid, is_return);
                            break;
                    }
                    if (obj.ReturnCode != ABGeneral.APIReturnCode.OK)
                    {
                        return obj;
                    }
                    if (!string.IsNullOrWhiteSpace(obj.JsonDataTable))
                    {
                        return obj;
                    }
                }


                // This is reached only when no step returned data or an error; obj is then the
                // last step's OK result, or the initial object when Steps is empty, and it gets
                // the "Item Not found" message.
                obj.Message = "Item Not found";
                return ABGeneral.AbGeneralFunction.ReturnOK(obj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "API: GetLookupInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Thin wrapper: is_new_mode and master pass unchanged to
        /// FABDataService.SaveUpdate_ItemUnit, and that call's result is returned as is.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemUnit(bool is_new_mode, ABGeneral.AbISingleLineMaster master)
        {
            ABGeneral.ABServiceRetObject obj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(obj);
                if (extended_data == null)
                {
                    return obj;
                }
                return FABDataService.SaveUpdate_ItemUnit(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                // An exception from the delegated save is logged here and returned as Error
                // prefixed with this API's name.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "API: SaveUpdate_ItemUnit" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
